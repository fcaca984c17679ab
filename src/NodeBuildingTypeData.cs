/*
 * Defines the fixed rules for each planetary building type and keeps static tables built from
 * them. The constructor first sets per-type values in a large switch. For types that are shown to
 * players, it then adjusts build times and costs, rescales monthly RCI gains and attitude effects,
 * and assembles a localized description. Initialize must run before any table is read: it
 * constructs a record for each enum value from None up to, but not including, Length, and files
 * each record into Lookup, the sorted list, the per-effect lists and the per-resource cost maxima.
 * At run time, GetReasonIsNotValidFor gates construction on a node, DoBuildingMonthLogic applies
 * ongoing effects, DoSabotageConsequences applies sabotage, and the duration helpers turn build
 * months into estimates that account for construction workers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Ionic.Zlib;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Holds one building type's rules; Initialize builds one per type and stores it in Lookup by type.
/// Most fields are readonly and set in the constructor, but the arrays behind RCIMonthlyGain and
/// AttitudeChangesMonthlyForNonOwnerRaces are rescaled in place while the description is built.
/// </summary>
public class NodeBuildingTypeData
{
    /// <summary>
    /// The type this record describes; the constructor switches on it, and the validity, monthly
    /// and sabotage methods switch on it again for type-specific rules.
    /// </summary>
    public readonly NodeBuildingType Type;
    /// <summary>
    /// Stays empty for types whose case turns findImages off, and Initialize relies on that to
    /// leave them out of ListByAlpha. Otherwise it holds the localized text for the key
    /// NodeBuildingType_Name_ followed by the type.
    /// </summary>
    public readonly String Name = "";
    /// <summary>
    /// Stays empty unless findImages is on; then it holds the assembled rules text, which can
    /// contain color tags such as [#cccccc] as well as newline characters.
    /// </summary>
    public readonly String Description = "";
    /// <summary>
    /// Keeps the enum's default when a case does not set it. GetReasonIsNotValidFor skips the
    /// research check when it equals TechType.None and rejects the type outright when it equals
    /// TechType.Length.
    /// </summary>
    public readonly TechType TechPrereq;
    /// <summary>
    /// Of these three flags, GetReasonIsNotValidFor reads only NotEligibleForRandomConstruction,
    /// and only for random builds; the AI and player flags decide which paid-cost consistency log
    /// the constructor writes.
    /// </summary>
    public readonly bool NotEligibleForRandomConstruction;
    public readonly bool NotEligibleForAIInitiatedPaidConstruction;
    public readonly bool NotEligibleForPlayerInitiatedPaidConstruction;
    /// <summary>
    /// Cases set a base value, then the findImages block may override it: terraforming kits get
    /// 150, Acutian industry entries get their benefit with a floor of 20, mines get 100 and
    /// processing plants 150. A value still zero after that is logged.
    /// </summary>
    public readonly int MonthsToBuild_AI;
    /// <summary>
    /// Cases may set this, but for displayed types the findImages block overwrites it with
    /// MonthsToBuild_AI raised to at least 18, so AI 10 gives player 18 and AI 30 gives player 30.
    /// Types with findImages off keep zero.
    /// </summary>
    public readonly int MonthsToBuild_Player;
    /// <summary>
    /// Defaults to 400 when a case does not set it. GetReasonIsNotValidFor treats zero or less as
    /// no limit; otherwise it rejects once the node's count reaches this value, where recently
    /// destroyed buildings also count on nodes the player does not own.
    /// </summary>
    public readonly int MaxPerPlanet = 400;
    /// <summary>
    /// GetInfluenceLostWhenSabotaged returns this unchanged, except for the solar shield and
    /// soletta array on an already compatible planet. It is multiplied by the sabotage quantity,
    /// and the description shows it only when it is above zero.
    /// </summary>
    public readonly int InfluenceLostWhenSabotaged;
    /// <summary>
    /// Per-bar monthly RCI change. The case values are multiplied by 0.8 in place while the
    /// description is built, so the QuantumPowerPlants entries of 0.33 are stored and shown as
    /// 0.264.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_RCIBarType<float> RCIMonthlyGain = new ZenmevelEnumIndexedArray_RCIBarType<float>(RCIBarType.Length);
    /// <summary>
    /// Set only by the solar shield and soletta array; it adds the compatibility adjuster line to
    /// their description.
    /// </summary>
    public readonly bool IsCompatibilityAdjuster;
    /// <summary>
    /// Defaults to 1. The description shows it only when it is above 1, so CompactHousing's 1.2
    /// appears while a value of 1 or below never does.
    /// </summary>
    public readonly float EquilibriumPopulationMultiplier = 1f;
    /// <summary>
    /// Compared with RCIBarType.None before the description mentions it. Only NuclearFusionPlants
    /// sets it, to Environmental, and here it adds text only.
    /// </summary>
    public readonly RCIBarType HalvesNegativeTrendsOfThis;
    /// <summary>
    /// An empty list means any planet type. When filled, GetReasonIsNotValidFor requires the node's
    /// planet type to be in the list, and the description joins the names with commas.
    /// </summary>
    public readonly List<PlanetType> RequiresPlanetType = new List<PlanetType>();
    /// <summary>
    /// Whole-number loss per bar when sabotaged. DoSabotageConsequences subtracts each non-zero
    /// entry times the quantity, and the description lists the non-zero entries in bar order.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_RCIBarType<int> RCILostOnSabotage = new ZenmevelEnumIndexedArray_RCIBarType<int>(RCIBarType.Length);
    public readonly BuildingPriority Priority = BuildingPriority.Normal;
    /// <summary>
    /// An empty list means any owner race. When filled, the owner's race must be in the list and
    /// the owner must be neither betrayal-controlled nor Obscura-invaded. Terraforming kits also
    /// use index 0 as the race named in their description.
    /// </summary>
    public readonly List<RaceType> RequiredRaces = new List<RaceType>();
    /// <summary>
    /// Defaults to true. Several unique and special cases turn it off, and AndorAssemblyLine turns
    /// it back on inside the shared megastructure case. No method in this class reads it.
    /// </summary>
    public readonly bool CanBeSabotaged = true;
    /// <summary>
    /// Only PlanetaryIonCannon sets this; its 0.06666667 is shown as 0.067 by the three-decimal
    /// format.
    /// </summary>
    public readonly float DamageDoneToLocalEnemyArmadasEveryDay;
    public readonly float LocalCitizenBombingResistance_Addition;
    public readonly float LocalBuildingBombingResistance_Addition;
    public readonly float LocalGroundCombat_Addition;
    public readonly float SystemWideGroundCombatAddition;
    public readonly float SystemWideShipAttackAddition;

    public readonly float ManufacturingSpeedAddition;
    public readonly float ScientificResearchAddition;

    /// <summary>
    /// The first flag picks between the destroyed and the retained wording of the required-race
    /// line in the description. The second is set by the unique structures and by the attitude
    /// buildings.
    /// </summary>
    public readonly bool DestroyedOnCaptureByRaceWhichCannotBuildIt;
    public readonly bool DestroyedOnCaptureByAnyRace;
    /// <summary>
    /// Names a building whose count on the node must stay strictly above this type's count;
    /// processing plants point at the mine for the same resource. None turns the check off.
    /// </summary>
    public readonly NodeBuildingType RequiresMoreOfTypeThanMe = NodeBuildingType.None;

    /// <summary>
    /// Game second before which the type cannot be built. The description divides it by 400 to show
    /// months, so 7200 shows as 18, 3600 as 9 and 18000 as 45.
    /// </summary>
    public readonly int RequiresGameSecond;
    /// <summary>
    /// Set only by the shared mine and processing-plant case; nothing in this class reads it.
    /// </summary>
    public readonly bool RequiresRawResourcesMechanicFORDISPLAY;
    /// <summary>
    /// Stays None unless SetResourcesRequiredForPaidConstruction or the Acutian industry block sets
    /// it. Initialize uses it as the index into MaxBuildingCostPerResource_AI.
    /// </summary>
    public PlanetRawResourceType ResourceTypeRequiredForPaidConstruction = PlanetRawResourceType.None;
    /// <summary>
    /// -1 marks an unset cost, and every check here tests for greater than zero. Acutian industry
    /// entries set only the AI count, so their player count stays -1 and the description leaves out
    /// their cost line.
    /// </summary>
    public int ResourceCountRequiredForPaidConstruction_AI = -1;
    public int ResourceCountRequiredForPaidConstruction_Player = -1;

    /// <summary>
    /// The resource that a mine or processing plant raises. Initialize indexes ResourceMines and
    /// ResourceProcessingPlants by it, and random construction skips the building once the node
    /// already earns 4000 or more of that resource per month.
    /// </summary>
    public readonly PlanetRawResourceType BoostsResource = PlanetRawResourceType.None;

    /// <summary>
    /// Limits the type to one in the world: GetReasonIsNotValidFor rejects it if one exists or is
    /// being built anywhere, and the description shows the unique line in place of MaxPerPlanet. It
    /// is separate from the constructor's local isUnique, which only adds the unique description
    /// text.
    /// </summary>
    public readonly bool IsUnique = false;
    /// <summary>
    /// Blocks construction while the owner's current alliance is the Federation.
    /// </summary>
    public readonly bool RequiresNonFederation = false;
    /// <summary>
    /// When not None, the constructor takes the Acutian path for build times, cost and description,
    /// and sabotage uses chance rolls instead of the flat influence loss. Betrayal-controlled or
    /// Obscura-invaded owners cannot build these types.
    /// </summary>
    public readonly AcutianIndustryType RelatedAcutianIndustry;
    /// <summary>
    /// Set to 25, 50 or 100 here. It becomes the AI build months with a floor of 20 and, times
    /// 11.47 and rounded, the AI resource cost. A benefit of 100 therefore gives 100 months and
    /// 1147 resources, and 25 gives 20 months and 287 resources.
    /// </summary>
    public readonly int AcutianIndustryBenefit = 0;
    /// <summary>
    /// Makes the findImages block bar the kit from random and AI-paid construction and set its AI
    /// build time to 150 months.
    /// </summary>
    public readonly bool IsTerraformingKit = false;

    /// <summary>
    /// In these multipliers 1 means no effect. The description shows each one only when it differs
    /// from 1, so TheMire's 0.4 appears as well as the Ark's 7.
    /// </summary>
    public readonly float NonRoboticBirthMultiplier = 1f;
    public readonly float RoboticAssemblyMultiplier = 1f;

    /// <summary>
    /// -1 marks no penalty, and every check tests for greater than zero. Only TheMire sets these,
    /// and Initialize then files it into the penalty lists.
    /// </summary>
    public readonly float ScientificResearchPenalty_Multiplier = -1f;
    public readonly float ManufacturingSpeedPenalty_Multiplier = -1f;
    public readonly float LocalGroundCombatPenalty_Multiplier = -1f;

    /// <summary>
    /// Display group. A value of None is logged as missing, and Initialize orders ListByAlpha by
    /// this value before the name.
    /// </summary>
    public BuildingDisplayOnlySortGroup SortGroup = BuildingDisplayOnlySortGroup.None;

    /// <summary>
    /// Indexed by (int)RaceType. Attitude buildings fill the entries from six tiers, and the
    /// description step multiplies each non-zero entry by 1.2 in place, so a bigLike of 0.3 is
    /// stored as about 0.36.
    /// </summary>
    public readonly float[] AttitudeChangesMonthlyForNonOwnerRaces = new float[(int)RaceType.Length];
    /// <summary>
    /// Factor kinds for the positive and negative attitude entries. A non-None value also stops
    /// betrayal-controlled or Obscura-invaded owners from building the type.
    /// </summary>
    public AttitudeFactorType AttitudeChangesMonthlyForNonOwnerRace_Type_Pos = AttitudeFactorType.None;
    public AttitudeFactorType AttitudeChangesMonthlyForNonOwnerRace_Type_Neg = AttitudeFactorType.None;

    /// <summary>
    /// The resource case sets one of these flags on each mine and each plant. Initialize uses them
    /// to fill ResourceProcessingPlants and ResourceMines, and the findImages block sets the AI
    /// build months to 150 for plants and 100 for mines.
    /// </summary>
    public readonly bool IsResourceProcessingPlant = false;
    public readonly bool IsResourceMine = false;

    /// <summary>
    /// A mind controller on any of a race's planets throws that race into internal war. A large one
    /// flagged OnlyActivatedAtNight does not. No building type sets these yet, so the lists they
    /// fill in Initialize stay empty.
    /// </summary>
    public readonly bool IsSmallMindController = false;
    public readonly bool IsLargeMindController = false;
    public readonly bool OnlyActivatedAtNight = false;

    /// <summary>
    /// Fills the record in three stages: the switch sets per-type values, the findImages block
    /// adjusts times and costs and logs inconsistencies, and the description is built from the
    /// final values. The description must stay after the adjustments because it reads them. A type
    /// with no case throws, so every new enum value needs a case.
    /// </summary>
    public NodeBuildingTypeData(NodeBuildingType Type)
    {
        this.Type = Type;
        // A local flag, separate from the IsUnique field: it only adds the
        // NodeBuilding_DescUnique_ text, so a type can carry that text without being limited to
        // one in the world.
        bool isUnique = false;
        // Turned off for placeholder types. When it is false, the constructor skips every
        // adjustment and the description, which leaves Name and Description empty and the build
        // times as the case set them.
        bool findImages = true;
        switch (this.Type)
        {
            // The enum bounds get a record with no name, so Initialize keeps a None entry in
            // Lookup but leaves it out of ListByAlpha.
            case NodeBuildingType.None:
            case NodeBuildingType.Length:
                findImages = false;
                break;

            // Handled like the bounds: it gets a Lookup entry with an empty Name and Description,
            // no build time and no cost.
            case NodeBuildingType.ThoraxianSearchAndDestroyCommandCenter:
                findImages = false;
                break;

            #region rci_baseline
            // Both solar structures are limited to two planet types each and cost 60000 Perovskite
            // for the AI and 30000 for the player. Their sabotage and influence handling changes
            // when the owner is already fully compatible with the planet.
            case NodeBuildingType.SolarShield:
                MaxPerPlanet = 1;
                TechPrereq = TechType.SolarShield;
                MonthsToBuild_AI = 30;
                InfluenceLostWhenSabotaged = 100;
                IsCompatibilityAdjuster = true;
                RequiresPlanetType.Add(PlanetType.HeliosalDesert);
                RequiresPlanetType.Add(PlanetType.Molten);
                RCILostOnSabotage[RCIBarType.Economic] = 50;
                RCILostOnSabotage[RCIBarType.PublicOrder] = 50;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Perovskite, 60000);
                SortGroup = BuildingDisplayOnlySortGroup.MajorStructures;
                break;
            case NodeBuildingType.SolettaArray:
                MaxPerPlanet = 1;
                TechPrereq = TechType.SolettaArray;
                MonthsToBuild_AI = 30;
                InfluenceLostWhenSabotaged = 100;
                IsCompatibilityAdjuster = true;
                RequiresPlanetType.Add(PlanetType.IceDwarf);
                RequiresPlanetType.Add(PlanetType.DenseTurbulent);
                RCILostOnSabotage[RCIBarType.Economic] = 50;
                RCILostOnSabotage[RCIBarType.PublicOrder] = 50;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Perovskite, 60000);
                SortGroup = BuildingDisplayOnlySortGroup.MajorStructures;
                break;
            // The HalvesNegativeTrendsOfThis entry only adds description text; the environmental
            // push itself comes from DoBuildingMonthLogic once every nine months.
            case NodeBuildingType.NuclearFusionPlants:
                MaxPerPlanet = 1;
                TechPrereq = TechType.NuclearFusion;
                MonthsToBuild_AI = 10;
                InfluenceLostWhenSabotaged = 10;
                HalvesNegativeTrendsOfThis = RCIBarType.Environmental;
                RCILostOnSabotage[RCIBarType.Environmental] = 20;
                RCILostOnSabotage[RCIBarType.Economic] = 10;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Uranium, 5000);
                SortGroup = BuildingDisplayOnlySortGroup.RCI;
                break;
            case NodeBuildingType.MeatVats:
                MaxPerPlanet = 1;
                TechPrereq = TechType.LabgrownMeat;
                MonthsToBuild_AI = 10;
                InfluenceLostWhenSabotaged = 10;
                NonRoboticBirthMultiplier = 1.4f;
                RCILostOnSabotage[RCIBarType.Medical] = 20;
                RCILostOnSabotage[RCIBarType.Economic] = 10;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Molybdenum, 5000);
                SortGroup = BuildingDisplayOnlySortGroup.Population;
                break;
            case NodeBuildingType.CompactHousing:
                MaxPerPlanet = 1;
                TechPrereq = TechType.MoreCompactLivingQuarters;
                MonthsToBuild_AI = 10;
                InfluenceLostWhenSabotaged = 10;
                EquilibriumPopulationMultiplier = 1.2f;
                RCILostOnSabotage[RCIBarType.PublicOrder] = 30;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Xenotime, 5000);
                SortGroup = BuildingDisplayOnlySortGroup.Population;
                break;
            // Sets only the local isUnique, so the unique description text is added while
            // MaxPerPlanet of 1 still sets how many can be built.
            case NodeBuildingType.VirtualRealityCenters:
                MaxPerPlanet = 1;
                TechPrereq = TechType.VirtualReality;
                MonthsToBuild_AI = 5;
                InfluenceLostWhenSabotaged = 5;
                RCILostOnSabotage[RCIBarType.PublicOrder] = 20;
                RCILostOnSabotage[RCIBarType.Economic] = 5;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Xenotime, 5000);
                SortGroup = BuildingDisplayOnlySortGroup.Safety;
                isUnique = true;
                break;
            case NodeBuildingType.CoreCoolers:
                MaxPerPlanet = 1;
                TechPrereq = TechType.PlanetCoreCooling;
                MonthsToBuild_AI = 10;
                InfluenceLostWhenSabotaged = 10;
                RCILostOnSabotage[RCIBarType.PublicOrder] = 20;
                RCILostOnSabotage[RCIBarType.Economic] = 5;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Cesium, 5000);
                SortGroup = BuildingDisplayOnlySortGroup.Safety;
                isUnique = true;
                break;
            // A monthly gain of 0.01 is stored and shown as 0.008 after the 0.8 scaling.
            case NodeBuildingType.AutomatedTransitSystem:
                MaxPerPlanet = 5;
                TechPrereq = TechType.AutomatedPersonalVehicles;
                MonthsToBuild_AI = 10;
                InfluenceLostWhenSabotaged = 5;
                RCILostOnSabotage[RCIBarType.PublicOrder] = 10;
                RCILostOnSabotage[RCIBarType.Economic] = 10;
                RCIMonthlyGain[RCIBarType.Economic] = .01f;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Terbium, 5000);
                SortGroup = BuildingDisplayOnlySortGroup.RCI;
                break;
            case NodeBuildingType.EcologyStation:
                MaxPerPlanet = 5;
                TechPrereq = TechType.EcologicalEngineering;
                MonthsToBuild_AI = 10;
                InfluenceLostWhenSabotaged = 5;
                RCILostOnSabotage[RCIBarType.Environmental] = 20;
                RCILostOnSabotage[RCIBarType.Economic] = 10;
                RCIMonthlyGain[RCIBarType.Environmental] = .01f;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Molybdenum, 5000);
                SortGroup = BuildingDisplayOnlySortGroup.RCI;
                break;
            case NodeBuildingType.AutomatedFactory:
                MaxPerPlanet = 5;
                TechPrereq = TechType.IndustrialAutomation;
                MonthsToBuild_AI = 10;
                InfluenceLostWhenSabotaged = 5;
                RCILostOnSabotage[RCIBarType.PublicOrder] = 10;
                RCILostOnSabotage[RCIBarType.Economic] = 10;
                RCIMonthlyGain[RCIBarType.Economic] = .01f;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Perovskite, 5000);
                SortGroup = BuildingDisplayOnlySortGroup.RCI;
                break;
            case NodeBuildingType.QuantumPowerPlants:
                MaxPerPlanet = 1;
                TechPrereq = TechType.QuantumPower;
                MonthsToBuild_AI = 20;
                InfluenceLostWhenSabotaged = 10;
                RCILostOnSabotage[RCIBarType.Economic] = 20;
                RCILostOnSabotage[RCIBarType.Environmental] = 20;
                RCIMonthlyGain[RCIBarType.Economic] = .33f;
                RCIMonthlyGain[RCIBarType.Environmental] = .33f;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Uranium, 8000);
                SortGroup = BuildingDisplayOnlySortGroup.RCI;
                break;
            // No TechPrereq is assigned here, so the field keeps its default value.
            case NodeBuildingType.SportsComplex:
                MaxPerPlanet = 3;
                MonthsToBuild_AI = 15;
                InfluenceLostWhenSabotaged = 5;
                RCILostOnSabotage[RCIBarType.PublicOrder] = 5;
                RCILostOnSabotage[RCIBarType.Economic] = 1;
                Priority = BuildingPriority.Normal;
                RCIMonthlyGain[RCIBarType.Economic] = .02f;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Perovskite, 5000);
                SortGroup = BuildingDisplayOnlySortGroup.RCI;
                break;
            #endregion
            // Sets only the local isUnique, so the unique text appears but the world-wide
            // uniqueness check does not apply. Both paid-construction flags are on, so no resource
            // cost is set and the consistency check writes no log.
            case NodeBuildingType.PeltianAsteroidPerturber:
                MaxPerPlanet = 1;
                MonthsToBuild_AI = 180;
                InfluenceLostWhenSabotaged = 100;
                Priority = BuildingPriority.High;
                RequiredRaces.Add(RaceType.Peltian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                RequiresGameSecond = 7200;
                NotEligibleForAIInitiatedPaidConstruction = true;
                NotEligibleForPlayerInitiatedPaidConstruction = true;
                isUnique = true;
                SortGroup = BuildingDisplayOnlySortGroup.Ultimate;
                break;
            #region evuck building
            // All seven towers share these values. GetReasonIsNotValidFor later asks World which
            // race each tower targets, and DoBuildingMonthLogic has no case for them.
            case NodeBuildingType.EvucksPsyopsBroadcastTower_Acutian:
            case NodeBuildingType.EvucksPsyopsBroadcastTower_Andor:
            case NodeBuildingType.EvucksPsyopsBroadcastTower_Boarine:
            case NodeBuildingType.EvucksPsyopsBroadcastTower_Burlust:
            case NodeBuildingType.EvucksPsyopsBroadcastTower_Skylaxian:
            case NodeBuildingType.EvucksPsyopsBroadcastTower_Thoraxian:
            case NodeBuildingType.EvucksPsyopsBroadcastTower_Peltian:
                MaxPerPlanet = 1;
                MonthsToBuild_AI = 240;
                InfluenceLostWhenSabotaged = 100;
                Priority = BuildingPriority.High;
                RequiredRaces.Add(RaceType.Evuck);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                RequiresGameSecond = 3600;
                IsUnique = true;
                NotEligibleForAIInitiatedPaidConstruction = true;
                NotEligibleForPlayerInitiatedPaidConstruction = true;
                isUnique = true;
                SortGroup = BuildingDisplayOnlySortGroup.Ultimate;
                break;
            #endregion
            #region burlust building
            case NodeBuildingType.BurlustPsyopsVirusDevelopmentCenter:
                MaxPerPlanet = 1;
                MonthsToBuild_AI = 180;
                InfluenceLostWhenSabotaged = 100;
                Priority = BuildingPriority.High;
                RequiredRaces.Add(RaceType.Burlust);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                RequiresGameSecond = 18000;
                IsUnique = true;
                RequiresNonFederation = true;
                NotEligibleForAIInitiatedPaidConstruction = true;
                NotEligibleForPlayerInitiatedPaidConstruction = true;
                isUnique = true;
                SortGroup = BuildingDisplayOnlySortGroup.Ultimate;
                break;
            #endregion
            #region skylaxian building
            case NodeBuildingType.SkylaxianCyberwarfareFacility:
                MaxPerPlanet = 1;
                MonthsToBuild_AI = 180;
                InfluenceLostWhenSabotaged = 100;
                Priority = BuildingPriority.High;
                RequiredRaces.Add(RaceType.Skylaxian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                RequiresGameSecond = 7200;
                IsUnique = true;
                NotEligibleForAIInitiatedPaidConstruction = true;
                NotEligibleForPlayerInitiatedPaidConstruction = true;
                isUnique = true;
                SortGroup = BuildingDisplayOnlySortGroup.Ultimate;
                break;
            #endregion
            #region acutian bulding
            case NodeBuildingType.AcutianIndustrialSabotageLaunchpad:
                MaxPerPlanet = 1;
                MonthsToBuild_AI = 180;
                InfluenceLostWhenSabotaged = 100;
                Priority = BuildingPriority.High;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                RequiresGameSecond = 18000;
                RequiresNonFederation = true;
                NotEligibleForAIInitiatedPaidConstruction = true;
                NotEligibleForPlayerInitiatedPaidConstruction = true;
                isUnique = true;
                SortGroup = BuildingDisplayOnlySortGroup.Ultimate;
                break;

            #endregion
            #region boarine building
            // Valid only when some race that has been met is rated -50 or lower by the owner; see
            // the special-case switch in GetReasonIsNotValidFor.
            case NodeBuildingType.BoarineIsolationShield:
                MaxPerPlanet = 1;
                MonthsToBuild_AI = 180;
                InfluenceLostWhenSabotaged = 500;
                RCILostOnSabotage[RCIBarType.PublicOrder] = 100;
                Priority = BuildingPriority.High;
                RequiredRaces.Add(RaceType.Boarine);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                RequiresGameSecond = 18000;
                RequiresNonFederation = true;
                NotEligibleForAIInitiatedPaidConstruction = true;
                NotEligibleForPlayerInitiatedPaidConstruction = true;
                isUnique = true;
                SortGroup = BuildingDisplayOnlySortGroup.Ultimate;
                break;
            #endregion
            #region general buildings
            case NodeBuildingType.HotelAndCasinoComplex:
                MaxPerPlanet = 2;
                MonthsToBuild_AI = 20;
                InfluenceLostWhenSabotaged = 5;
                RCILostOnSabotage[RCIBarType.PublicOrder] = 5;
                RCILostOnSabotage[RCIBarType.Economic] = 2;
                Priority = BuildingPriority.Normal;
                RCIMonthlyGain[RCIBarType.Economic] = .02f;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Xenotime, 5000);
                SortGroup = BuildingDisplayOnlySortGroup.RCI;
                break;
            case NodeBuildingType.SpaceElevator:
                MaxPerPlanet = 4;
                MonthsToBuild_AI = 40;
                InfluenceLostWhenSabotaged = 40;
                RCILostOnSabotage[RCIBarType.Economic] = 20;
                RCILostOnSabotage[RCIBarType.Environmental] = 10;
                Priority = BuildingPriority.Normal;
                TechPrereq = TechType.SpaceElevator;
                ManufacturingSpeedAddition = .1f;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Terbium, 5000);
                SortGroup = BuildingDisplayOnlySortGroup.ShipConstruction;
                break;
            // Its daily damage to enemy armadas is shown with three decimals, as 0.067.
            case NodeBuildingType.PlanetaryIonCannon:
                MaxPerPlanet = 5;
                MonthsToBuild_AI = 200;
                InfluenceLostWhenSabotaged = 100;
                Priority = BuildingPriority.High;
                TechPrereq = TechType.PlanetaryIonCannon;
                DamageDoneToLocalEnemyArmadasEveryDay = 0.06666667f;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Xenotime, 50000);
                SortGroup = BuildingDisplayOnlySortGroup.Defense;
                break;
            case NodeBuildingType.RegionalBlastShield:
                MaxPerPlanet = 3;
                MonthsToBuild_AI = 250;
                InfluenceLostWhenSabotaged = 100;
                Priority = BuildingPriority.High;
                TechPrereq = TechType.RegionalBlastShield;
                LocalCitizenBombingResistance_Addition = 8f;
                LocalBuildingBombingResistance_Addition = 8f;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Xenotime, 50000);
                SortGroup = BuildingDisplayOnlySortGroup.Defense;
                break;
            // CanBeSabotaged is false and the influence loss is zero. The description reports
            // bombing resistance of 40 for both citizens and buildings and a ground combat
            // addition of 16, and only Thoraxian owners can build it.
            case NodeBuildingType.UndergroundTunnels:
                MaxPerPlanet = 1;
                MonthsToBuild_AI = 300;
                InfluenceLostWhenSabotaged = 0;
                CanBeSabotaged = false;
                Priority = BuildingPriority.High;
                TechPrereq = TechType.UndergroundTunnels;
                LocalCitizenBombingResistance_Addition = 40f;
                LocalBuildingBombingResistance_Addition = 40f;
                LocalGroundCombat_Addition = 16f;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Uranium, 50000);
                SortGroup = BuildingDisplayOnlySortGroup.Defense;
                RequiredRaces.Add(RaceType.Thoraxian);
                break;
            case NodeBuildingType.WarzoneGroundWeaponry:
                MaxPerPlanet = 1;
                MonthsToBuild_AI = 200;
                CanBeSabotaged = false;
                InfluenceLostWhenSabotaged = 0;
                Priority = BuildingPriority.High;
                TechPrereq = TechType.WarzoneGroundWeaponry;
                LocalGroundCombat_Addition = 12f;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Uranium, 30000);
                SortGroup = BuildingDisplayOnlySortGroup.Defense;
                RequiredRaces.Add(RaceType.Burlust);
                break;
            #endregion
            #region unique structures
            // The case sets player months to 1, but the findImages block later raises
            // MonthsToBuild_Player to 18 while MonthsToBuild_AI stays 1.
            case NodeBuildingType.FederationMinistry:
                MaxPerPlanet = 1;
                InfluenceLostWhenSabotaged = 0;
                NotEligibleForAIInitiatedPaidConstruction = true;
                NotEligibleForPlayerInitiatedPaidConstruction = true;
                NotEligibleForRandomConstruction = true;
                CanBeSabotaged = false;
                SortGroup = BuildingDisplayOnlySortGroup.MajorStructures;
                isUnique = true;
                MonthsToBuild_AI = 1;
                MonthsToBuild_Player = 1;
                break;
            // The two Ark variants differ only in ScientificResearchAddition, 15.6 against 5.2.
            case NodeBuildingType.TheArk:
                MaxPerPlanet = 1;
                InfluenceLostWhenSabotaged = 0;
                NotEligibleForAIInitiatedPaidConstruction = true;
                NotEligibleForPlayerInitiatedPaidConstruction = true;
                NotEligibleForRandomConstruction = true;
                CanBeSabotaged = false;
                SortGroup = BuildingDisplayOnlySortGroup.Unique;
                MonthsToBuild_AI = 1;
                MonthsToBuild_Player = 1;
                LocalGroundCombat_Addition = 5f;
                ManufacturingSpeedAddition = 1.8f;
                ScientificResearchAddition = 15.6f;
                DestroyedOnCaptureByAnyRace = true;
                NonRoboticBirthMultiplier = 7f;
                RoboticAssemblyMultiplier = 7f;
                EquilibriumPopulationMultiplier = 2f;
                RCIMonthlyGain[RCIBarType.Environmental] = .09f;
                RCIMonthlyGain[RCIBarType.Medical] = .09f;
                break;
            case NodeBuildingType.TheArk_TechRace:
                MaxPerPlanet = 1;
                InfluenceLostWhenSabotaged = 0;
                NotEligibleForAIInitiatedPaidConstruction = true;
                NotEligibleForPlayerInitiatedPaidConstruction = true;
                NotEligibleForRandomConstruction = true;
                CanBeSabotaged = false;
                SortGroup = BuildingDisplayOnlySortGroup.Unique;
                MonthsToBuild_AI = 1;
                MonthsToBuild_Player = 1;
                LocalGroundCombat_Addition = 5f;
                ManufacturingSpeedAddition = 1.8f;
                ScientificResearchAddition = 5.2f;
                DestroyedOnCaptureByAnyRace = true;
                NonRoboticBirthMultiplier = 7f;
                RoboticAssemblyMultiplier = 7f;
                EquilibriumPopulationMultiplier = 2f;
                RCIMonthlyGain[RCIBarType.Environmental] = .09f;
                RCIMonthlyGain[RCIBarType.Medical] = .09f;
                break;
            // The only case that sets the three penalty multipliers and negative monthly gains;
            // after the 0.8 scaling, its public order and medical gains are stored as -0.072.
            case NodeBuildingType.TheMire:
                MaxPerPlanet = 1;
                InfluenceLostWhenSabotaged = 0;
                NotEligibleForAIInitiatedPaidConstruction = true;
                NotEligibleForPlayerInitiatedPaidConstruction = true;
                NotEligibleForRandomConstruction = true;
                CanBeSabotaged = false;
                SortGroup = BuildingDisplayOnlySortGroup.Unique;
                MonthsToBuild_AI = 1;
                MonthsToBuild_Player = 1;
                ScientificResearchPenalty_Multiplier = .3f;
                ManufacturingSpeedPenalty_Multiplier = .7f;
                LocalGroundCombatPenalty_Multiplier = .5f;
                DestroyedOnCaptureByAnyRace = true;
                NonRoboticBirthMultiplier = .4f;
                RoboticAssemblyMultiplier = .4f;
                RCIMonthlyGain[RCIBarType.PublicOrder] = -.09f;
                RCIMonthlyGain[RCIBarType.Medical] = -.09f;
                break;
            // These three small race buildings allow up to 500 per planet, and the inner switch
            // gives each its own sort group and one small addition.
            case NodeBuildingType.SkylaxianMicroLab:
            case NodeBuildingType.AcutianMicroFactory:
            case NodeBuildingType.BoarineGroundDefenseTurret:
                MaxPerPlanet = 500;
                InfluenceLostWhenSabotaged = 0;
                NotEligibleForAIInitiatedPaidConstruction = true;
                NotEligibleForPlayerInitiatedPaidConstruction = true;
                NotEligibleForRandomConstruction = true;
                CanBeSabotaged = false;
                MonthsToBuild_AI = 1;
                MonthsToBuild_Player = 1;
                switch (this.Type)
                {
                    case NodeBuildingType.SkylaxianMicroLab:
                        SortGroup = BuildingDisplayOnlySortGroup.Science;
                        ScientificResearchAddition = .05f;
                        break;
                    case NodeBuildingType.AcutianMicroFactory:
                        SortGroup = BuildingDisplayOnlySortGroup.ShipConstruction;
                        ManufacturingSpeedAddition = .003f;
                        break;
                    case NodeBuildingType.BoarineGroundDefenseTurret:
                        SortGroup = BuildingDisplayOnlySortGroup.Defense;
                        LocalGroundCombat_Addition = .003f;
                        break;
                }
                break;
            case NodeBuildingType.ObscuraParticleCache:
                MaxPerPlanet = 1;
                InfluenceLostWhenSabotaged = 0;
                NotEligibleForAIInitiatedPaidConstruction = true;
                NotEligibleForPlayerInitiatedPaidConstruction = true;
                NotEligibleForRandomConstruction = true;
                CanBeSabotaged = false;
                SortGroup = BuildingDisplayOnlySortGroup.Unique;
                isUnique = true;
                MonthsToBuild_AI = 1;
                MonthsToBuild_Player = 1;
                ManufacturingSpeedAddition = .3f;
                LocalGroundCombat_Addition = 60f;
                LocalCitizenBombingResistance_Addition = 200f;
                LocalBuildingBombingResistance_Addition = 200f;
                break;
            // Eight race megastructures share these outer settings, then the inner switch adds
            // each race requirement and bonus. Each sets only the local isUnique, allows 7 per
            // planet, and is destroyed when captured by a race outside RequiredRaces.
            case NodeBuildingType.AcutianWarFactory:
            case NodeBuildingType.AndorAssemblyLine:
            case NodeBuildingType.BoarineFoundry:
            case NodeBuildingType.BurlustWarIncubator:
            case NodeBuildingType.EvuckCrystalCity:
            case NodeBuildingType.PeltianSuperBreeder:
            case NodeBuildingType.ThoraxianDeepTunnels:
            case NodeBuildingType.SkylaxianArmory:
                MaxPerPlanet = 7;
                InfluenceLostWhenSabotaged = 0;
                NotEligibleForAIInitiatedPaidConstruction = true;
                NotEligibleForPlayerInitiatedPaidConstruction = true;
                NotEligibleForRandomConstruction = true;
                CanBeSabotaged = false;
                SortGroup = BuildingDisplayOnlySortGroup.Unique;
                isUnique = true;
                MonthsToBuild_AI = 1;
                MonthsToBuild_Player = 1;
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                switch (this.Type)
                {
                    case NodeBuildingType.AcutianWarFactory:
                        RequiredRaces.Add(RaceType.Acutian);
                        ManufacturingSpeedAddition = .3f;
                        SystemWideGroundCombatAddition = .7f;
                        break;
                    case NodeBuildingType.AndorAssemblyLine:
                        RequiredRaces.Add(RaceType.Andor);
                        ManufacturingSpeedAddition = .3f;
                        RoboticAssemblyMultiplier = 3f;
                        // Overrides the shared false above, so this is the only megastructure that
                        // can be sabotaged.
                        CanBeSabotaged = true;
                        break;
                    case NodeBuildingType.BoarineFoundry:
                        RequiredRaces.Add(RaceType.Boarine);
                        ManufacturingSpeedAddition = .1f;
                        SystemWideShipAttackAddition = .4f;
                        break;
                    case NodeBuildingType.BurlustWarIncubator:
                        RequiredRaces.Add(RaceType.Burlust);
                        SystemWideGroundCombatAddition = 4f;
                        SystemWideShipAttackAddition = .6f;
                        NonRoboticBirthMultiplier = 1.6f;
                        break;
                    case NodeBuildingType.EvuckCrystalCity:
                        RequiredRaces.Add(RaceType.Evuck);
                        LocalGroundCombat_Addition = 5f;
                        LocalCitizenBombingResistance_Addition = 2f;
                        LocalBuildingBombingResistance_Addition = 2f;
                        break;
                    case NodeBuildingType.PeltianSuperBreeder:
                        RequiredRaces.Add(RaceType.Peltian);
                        NonRoboticBirthMultiplier = 5f;
                        LocalGroundCombat_Addition = .1f;
                        ManufacturingSpeedAddition = .1f;
                        break;
                    case NodeBuildingType.ThoraxianDeepTunnels:
                        RequiredRaces.Add(RaceType.Thoraxian);
                        LocalCitizenBombingResistance_Addition = 5f;
                        LocalBuildingBombingResistance_Addition = 5f;
                        LocalGroundCombat_Addition = 4f;
                        break;
                    case NodeBuildingType.SkylaxianArmory:
                        RequiredRaces.Add(RaceType.Skylaxian);
                        SystemWideGroundCombatAddition = .7f;
                        SystemWideShipAttackAddition = .6f;
                        break;
                }
                break;
            #endregion
            #region more general buildings
            case NodeBuildingType.BombShelter:
                MaxPerPlanet = 10;
                MonthsToBuild_AI = 250;
                InfluenceLostWhenSabotaged = 100;
                Priority = BuildingPriority.Normal;
                TechPrereq = TechType.BombShelter;
                LocalCitizenBombingResistance_Addition = .16f;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Xenotime, 5000);
                SortGroup = BuildingDisplayOnlySortGroup.Defense;
                break;
            case NodeBuildingType.AIEnhancedResearchCenter:
                MaxPerPlanet = 3;
                MonthsToBuild_AI = 50;
                InfluenceLostWhenSabotaged = 50;
                RCILostOnSabotage[RCIBarType.PublicOrder] = 10;
                RCILostOnSabotage[RCIBarType.Economic] = 2;
                Priority = BuildingPriority.Normal;
                ScientificResearchAddition = 1.4f;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Perovskite, 10000);
                SortGroup = BuildingDisplayOnlySortGroup.Science;
                break;
            case NodeBuildingType.WirelessCommunicationsInfrastructure:
                MaxPerPlanet = 1;
                MonthsToBuild_AI = 40;
                InfluenceLostWhenSabotaged = 200;
                RCILostOnSabotage[RCIBarType.Economic] = 5;
                RCILostOnSabotage[RCIBarType.PublicOrder] = 15;
                Priority = BuildingPriority.Normal;
                RCIMonthlyGain[RCIBarType.Economic] = .01f;
                // Burlust and Thoraxian are not in this list, so owners of those races cannot
                // build it; the description names the six races in this order.
                RequiredRaces.AddRange(new RaceType[] { RaceType.Acutian, RaceType.Andor, RaceType.Boarine, RaceType.Evuck, RaceType.Peltian, RaceType.Skylaxian });
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Perovskite, 8000);
                SortGroup = BuildingDisplayOnlySortGroup.RCI;
                break;
            case NodeBuildingType.ExoZoologicalPark:
                MaxPerPlanet = 1;
                MonthsToBuild_AI = 40;
                InfluenceLostWhenSabotaged = 100;
                RCILostOnSabotage[RCIBarType.PublicOrder] = 5;
                RCILostOnSabotage[RCIBarType.Environmental] = 5;
                Priority = BuildingPriority.Normal;
                RCIMonthlyGain[RCIBarType.PublicOrder] = .01f;
                RCIMonthlyGain[RCIBarType.Environmental] = .02f;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Molybdenum, 8000);
                SortGroup = BuildingDisplayOnlySortGroup.RCI;
                break;
            case NodeBuildingType.TeachingHospital:
                MaxPerPlanet = 4;
                MonthsToBuild_AI = 35;
                InfluenceLostWhenSabotaged = 75;
                RCILostOnSabotage[RCIBarType.Medical] = 5;
                RCILostOnSabotage[RCIBarType.Environmental] = 5;
                Priority = BuildingPriority.Normal;
                RCIMonthlyGain[RCIBarType.Medical] = .02f;
                RequiredRaces.AddRange(new RaceType[] { RaceType.Boarine, RaceType.Evuck, RaceType.Peltian, RaceType.Skylaxian });
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Cesium, 8000);
                SortGroup = BuildingDisplayOnlySortGroup.RCI;
                break;
            case NodeBuildingType.PlanetaryHistoryMuseum:
                MaxPerPlanet = 1;
                MonthsToBuild_AI = 14;
                InfluenceLostWhenSabotaged = 30;
                RCILostOnSabotage[RCIBarType.PublicOrder] = 5;
                RCILostOnSabotage[RCIBarType.Economic] = 1;
                Priority = BuildingPriority.Normal;
                RCIMonthlyGain[RCIBarType.Medical] = .02f;
                RCIMonthlyGain[RCIBarType.Economic] = .02f;
                RCIMonthlyGain[RCIBarType.Environmental] = .02f;
                RCIMonthlyGain[RCIBarType.PublicOrder] = .02f;
                RequiredRaces.AddRange(new RaceType[] { RaceType.Boarine, RaceType.Burlust, RaceType.Evuck, RaceType.Peltian, RaceType.Skylaxian });
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Xenotime, 8000);
                SortGroup = BuildingDisplayOnlySortGroup.RCI;
                break;
            case NodeBuildingType.University:
                MaxPerPlanet = 3;
                MonthsToBuild_AI = 18;
                InfluenceLostWhenSabotaged = 100;
                RCILostOnSabotage[RCIBarType.PublicOrder] = 10;
                Priority = BuildingPriority.Normal;
                RCIMonthlyGain[RCIBarType.Medical] = .02f;
                RCIMonthlyGain[RCIBarType.Economic] = .02f;
                RCIMonthlyGain[RCIBarType.Environmental] = .02f;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Cesium, 8000);
                SortGroup = BuildingDisplayOnlySortGroup.RCI;
                break;
            case NodeBuildingType.SpaceBasedTelescope:
                MaxPerPlanet = 2;
                MonthsToBuild_AI = 25;
                InfluenceLostWhenSabotaged = 30;
                RCILostOnSabotage[RCIBarType.PublicOrder] = 3;
                Priority = BuildingPriority.Normal;
                ScientificResearchAddition = .4f;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Perovskite, 8000);
                SortGroup = BuildingDisplayOnlySortGroup.Science;
                break;
            #endregion
            #region resource buildings
            // Twelve resource cases share these settings. The first inner switch maps each mine
            // and plant to its resource, and the second marks it as a mine or a plant and sets its
            // cost.
            case NodeBuildingType.CesiumProcessingPlant:
            case NodeBuildingType.MolybdenumProcessingPlant:
            case NodeBuildingType.PerovskiteProcessingPlant:
            case NodeBuildingType.TerbiumProcessingPlant:
            case NodeBuildingType.UraniumProcessingPlant:
            case NodeBuildingType.XenotimeProcessingPlant:
            case NodeBuildingType.CesiumMine:
            case NodeBuildingType.MolybdenumMine:
            case NodeBuildingType.PerovskiteMine:
            case NodeBuildingType.TerbiumMine:
            case NodeBuildingType.UraniumMine:
            case NodeBuildingType.XenotimeMine:
                RequiresRawResourcesMechanicFORDISPLAY = true;
                InfluenceLostWhenSabotaged = 3;
                MaxPerPlanet = 45;
                RCILostOnSabotage[RCIBarType.Economic] = 3;
                SortGroup = BuildingDisplayOnlySortGroup.Resources;
                switch (this.Type)
                {
                    case NodeBuildingType.CesiumProcessingPlant:
                    case NodeBuildingType.CesiumMine:
                        BoostsResource = PlanetRawResourceType.Cesium;
                        break;
                    case NodeBuildingType.MolybdenumProcessingPlant:
                    case NodeBuildingType.MolybdenumMine:
                        BoostsResource = PlanetRawResourceType.Molybdenum;
                        break;
                    case NodeBuildingType.PerovskiteProcessingPlant:
                    case NodeBuildingType.PerovskiteMine:
                        BoostsResource = PlanetRawResourceType.Perovskite;
                        break;
                    case NodeBuildingType.TerbiumProcessingPlant:
                    case NodeBuildingType.TerbiumMine:
                        BoostsResource = PlanetRawResourceType.Terbium;
                        break;
                    case NodeBuildingType.UraniumProcessingPlant:
                    case NodeBuildingType.UraniumMine:
                        BoostsResource = PlanetRawResourceType.Uranium;
                        break;
                    case NodeBuildingType.XenotimeProcessingPlant:
                    case NodeBuildingType.XenotimeMine:
                        BoostsResource = PlanetRawResourceType.Xenotime;
                        break;
                }
                // Plants need strictly more mines of the same resource on the node than plants
                // already there: with 2 mines and 1 plant a second plant is allowed, with 2 and 2
                // it is not.
                switch (this.Type)
                {
                    case NodeBuildingType.CesiumProcessingPlant:
                        IsResourceProcessingPlant = true;
                        RequiresMoreOfTypeThanMe = NodeBuildingType.CesiumMine;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Cesium, 50000);
                        break;
                    case NodeBuildingType.MolybdenumProcessingPlant:
                        IsResourceProcessingPlant = true;
                        RequiresMoreOfTypeThanMe = NodeBuildingType.MolybdenumMine;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Cesium, 50000);
                        break;
                    case NodeBuildingType.PerovskiteProcessingPlant:
                        IsResourceProcessingPlant = true;
                        RequiresMoreOfTypeThanMe = NodeBuildingType.PerovskiteMine;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Cesium, 50000);
                        break;
                    case NodeBuildingType.TerbiumProcessingPlant:
                        IsResourceProcessingPlant = true;
                        RequiresMoreOfTypeThanMe = NodeBuildingType.TerbiumMine;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Cesium, 50000);
                        break;
                    case NodeBuildingType.UraniumProcessingPlant:
                        IsResourceProcessingPlant = true;
                        RequiresMoreOfTypeThanMe = NodeBuildingType.UraniumMine;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Cesium, 50000);
                        break;
                    case NodeBuildingType.XenotimeProcessingPlant:
                        IsResourceProcessingPlant = true;
                        RequiresMoreOfTypeThanMe = NodeBuildingType.XenotimeMine;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Cesium, 50000);
                        break;
                    case NodeBuildingType.CesiumMine:
                    case NodeBuildingType.MolybdenumMine:
                    case NodeBuildingType.PerovskiteMine:
                    case NodeBuildingType.TerbiumMine:
                    case NodeBuildingType.UraniumMine:
                    case NodeBuildingType.XenotimeMine:
                        IsResourceMine = true;
                        // Mines cost 15000 for the AI and 7500 for the player. Their AI build time
                        // becomes 100 months in the findImages block, whatever the case sets.
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Cesium, 15000);
                        break;
                }
                break;
            #endregion
            #region terraforming kits
            // Kits set only race, cost and sort group here. The findImages block adds the random
            // and AI-paid exclusions and 150 AI months, and the player months then become 150 as
            // well.
            case NodeBuildingType.TerraformingKit_Acutian:
                RequiredRaces.Add(RaceType.Acutian);
                IsTerraformingKit = true;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Perovskite, 50000);
                SortGroup = BuildingDisplayOnlySortGroup.Terraforming;
                break;
            case NodeBuildingType.TerraformingKit_Andor:
                RequiredRaces.Add(RaceType.Andor);
                IsTerraformingKit = true;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Perovskite, 30000);
                SortGroup = BuildingDisplayOnlySortGroup.Terraforming;
                break;
            case NodeBuildingType.TerraformingKit_Boarine:
                RequiredRaces.Add(RaceType.Boarine);
                IsTerraformingKit = true;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Terbium, 50000);
                SortGroup = BuildingDisplayOnlySortGroup.Terraforming;
                break;
            case NodeBuildingType.TerraformingKit_Burlust:
                RequiredRaces.Add(RaceType.Burlust);
                IsTerraformingKit = true;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Uranium, 50000);
                SortGroup = BuildingDisplayOnlySortGroup.Terraforming;
                break;
            case NodeBuildingType.TerraformingKit_Evuck:
                RequiredRaces.Add(RaceType.Evuck);
                IsTerraformingKit = true;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Xenotime, 50000);
                SortGroup = BuildingDisplayOnlySortGroup.Terraforming;
                break;
            case NodeBuildingType.TerraformingKit_Peltian:
                RequiredRaces.Add(RaceType.Peltian);
                IsTerraformingKit = true;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Molybdenum, 25000);
                SortGroup = BuildingDisplayOnlySortGroup.Terraforming;
                break;
            case NodeBuildingType.TerraformingKit_Thoraxian:
                RequiredRaces.Add(RaceType.Thoraxian);
                IsTerraformingKit = true;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Molybdenum, 50000);
                SortGroup = BuildingDisplayOnlySortGroup.Terraforming;
                break;
            case NodeBuildingType.TerraformingKit_Skylaxian:
                RequiredRaces.Add(RaceType.Skylaxian);
                IsTerraformingKit = true;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Terbium, 50000);
                SortGroup = BuildingDisplayOnlySortGroup.Terraforming;
                break;
            #endregion
            #region acutian industry
            // Acutian industry cases set only the industry, the benefit, the race and the sort
            // group. The build times, resource type and AI cost are derived later from
            // RelatedAcutianIndustry and AcutianIndustryBenefit.
            case NodeBuildingType.AcutianIndustry_DroneServiceStation:
                RelatedAcutianIndustry = AcutianIndustryType.Transportation;
                AcutianIndustryBenefit = 100;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_GPSSatellite:
                RelatedAcutianIndustry = AcutianIndustryType.Transportation;
                AcutianIndustryBenefit = 25;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_SubwayDepot:
                RelatedAcutianIndustry = AcutianIndustryType.Transportation;
                AcutianIndustryBenefit = 50;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_SwitchingStation:
                RelatedAcutianIndustry = AcutianIndustryType.Communications;
                AcutianIndustryBenefit = 50;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_CommTower:
                RelatedAcutianIndustry = AcutianIndustryType.Communications;
                AcutianIndustryBenefit = 20;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_BroadcastStation:
                RelatedAcutianIndustry = AcutianIndustryType.Communications;
                AcutianIndustryBenefit = 100;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_ElectricSubStation:
                RelatedAcutianIndustry = AcutianIndustryType.PublicUtilities;
                AcutianIndustryBenefit = 100;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_OilPumps:
                RelatedAcutianIndustry = AcutianIndustryType.PublicUtilities;
                AcutianIndustryBenefit = 50;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_OilTreatmentsystem:
                RelatedAcutianIndustry = AcutianIndustryType.PublicUtilities;
                AcutianIndustryBenefit = 25;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_Mine:
                RelatedAcutianIndustry = AcutianIndustryType.Mining;
                AcutianIndustryBenefit = 100;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_OreTreatmentPlant:
                RelatedAcutianIndustry = AcutianIndustryType.Mining;
                AcutianIndustryBenefit = 50;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_Foundry:
                RelatedAcutianIndustry = AcutianIndustryType.Mining;
                AcutianIndustryBenefit = 25;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_MunicipalSupplyStation:
                RelatedAcutianIndustry = AcutianIndustryType.Services;
                AcutianIndustryBenefit = 100;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_RechargeStation:
                RelatedAcutianIndustry = AcutianIndustryType.Services;
                AcutianIndustryBenefit = 25;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_TuneUpShop:
                RelatedAcutianIndustry = AcutianIndustryType.Services;
                AcutianIndustryBenefit = 50;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_DistributionCenter:
                RelatedAcutianIndustry = AcutianIndustryType.WholesaleTrade;
                AcutianIndustryBenefit = 100;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_Warehouse:
                RelatedAcutianIndustry = AcutianIndustryType.WholesaleTrade;
                AcutianIndustryBenefit = 50;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_TransportTruck:
                RelatedAcutianIndustry = AcutianIndustryType.WholesaleTrade;
                AcutianIndustryBenefit = 25;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_Bank:
                RelatedAcutianIndustry = AcutianIndustryType.Finance;
                AcutianIndustryBenefit = 25;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_StockExchange:
                RelatedAcutianIndustry = AcutianIndustryType.Finance;
                AcutianIndustryBenefit = 50;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_CurrencyMint:
                RelatedAcutianIndustry = AcutianIndustryType.Finance;
                AcutianIndustryBenefit = 100;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_AgentsOffice:
                RelatedAcutianIndustry = AcutianIndustryType.Insurance;
                AcutianIndustryBenefit = 100;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_ClaimsBuilding:
                RelatedAcutianIndustry = AcutianIndustryType.Insurance;
                AcutianIndustryBenefit = 50;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_PayoutsOffice:
                RelatedAcutianIndustry = AcutianIndustryType.Insurance;
                AcutianIndustryBenefit = 25;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_RealtorsStation:
                RelatedAcutianIndustry = AcutianIndustryType.RealEstate;
                AcutianIndustryBenefit = 50;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_SurveyorsPost:
                RelatedAcutianIndustry = AcutianIndustryType.RealEstate;
                AcutianIndustryBenefit = 25;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_ArchitectsOffice:
                RelatedAcutianIndustry = AcutianIndustryType.RealEstate;
                AcutianIndustryBenefit = 100;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_PartsFactory:
                RelatedAcutianIndustry = AcutianIndustryType.Construction;
                AcutianIndustryBenefit = 50;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_AssemblyLine:
                RelatedAcutianIndustry = AcutianIndustryType.Construction;
                AcutianIndustryBenefit = 100;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_EngineeringOffice:
                RelatedAcutianIndustry = AcutianIndustryType.Construction;
                AcutianIndustryBenefit = 25;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_Store:
                RelatedAcutianIndustry = AcutianIndustryType.RetailTrade;
                AcutianIndustryBenefit = 25;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_ShoppingMall:
                RelatedAcutianIndustry = AcutianIndustryType.RetailTrade;
                AcutianIndustryBenefit = 100;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_UpgradeShop:
                RelatedAcutianIndustry = AcutianIndustryType.RetailTrade;
                AcutianIndustryBenefit = 50;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_TargetRange:
                RelatedAcutianIndustry = AcutianIndustryType.Entertainment;
                AcutianIndustryBenefit = 25;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_DigitalLibrary:
                RelatedAcutianIndustry = AcutianIndustryType.Entertainment;
                AcutianIndustryBenefit = 100;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_ZooofBreathers:
                RelatedAcutianIndustry = AcutianIndustryType.Entertainment;
                AcutianIndustryBenefit = 50;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_BinaryPoetryNook:
                RelatedAcutianIndustry = AcutianIndustryType.Arts;
                AcutianIndustryBenefit = 25;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_DigitalOrchestraHall:
                RelatedAcutianIndustry = AcutianIndustryType.Arts;
                AcutianIndustryBenefit = 100;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_HolographicArtMuseum:
                RelatedAcutianIndustry = AcutianIndustryType.Arts;
                AcutianIndustryBenefit = 50;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_Laboratory:
                RelatedAcutianIndustry = AcutianIndustryType.Scientific;
                AcutianIndustryBenefit = 50;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_Telescope:
                RelatedAcutianIndustry = AcutianIndustryType.Scientific;
                AcutianIndustryBenefit = 25;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_DataCenter:
                RelatedAcutianIndustry = AcutianIndustryType.Scientific;
                AcutianIndustryBenefit = 100;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_ComputationalComplex:
                RelatedAcutianIndustry = AcutianIndustryType.Technical;
                AcutianIndustryBenefit = 100;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_TechincalSupportCenter:
                RelatedAcutianIndustry = AcutianIndustryType.Technical;
                AcutianIndustryBenefit = 50;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_RepairDrone:
                RelatedAcutianIndustry = AcutianIndustryType.Technical;
                AcutianIndustryBenefit = 25;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_RecyclingCenter:
                RelatedAcutianIndustry = AcutianIndustryType.WasteManagement;
                AcutianIndustryBenefit = 25;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_DisassemblyPlant:
                RelatedAcutianIndustry = AcutianIndustryType.WasteManagement;
                AcutianIndustryBenefit = 100;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_ChemicalTreatmentFacility:
                RelatedAcutianIndustry = AcutianIndustryType.WasteManagement;
                AcutianIndustryBenefit = 50;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_SpySatellite:
                RelatedAcutianIndustry = AcutianIndustryType.Defense;
                AcutianIndustryBenefit = 25;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_Weaponsmith:
                RelatedAcutianIndustry = AcutianIndustryType.Defense;
                AcutianIndustryBenefit = 50;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            case NodeBuildingType.AcutianIndustry_TrainingFacility:
                RelatedAcutianIndustry = AcutianIndustryType.Defense;
                AcutianIndustryBenefit = 100;
                RequiredRaces.Add(RaceType.Acutian);
                DestroyedOnCaptureByRaceWhichCannotBuildIt = true;
                SortGroup = BuildingDisplayOnlySortGroup.AcutianIndustry;
                break;
            #endregion
            #region attitude buildings
            // Fifteen attitude buildings share these settings: the player may pay for them, but
            // the AI and random construction may not. The player months of 30 are later replaced
            // by 40, taken from MonthsToBuild_AI.
            case NodeBuildingType.GladitorialArena:
            case NodeBuildingType.PastoralHideaway:
            case NodeBuildingType.InteractiveTeachingMuseum:
            case NodeBuildingType.HydroponicsPlant:
            case NodeBuildingType.ProteinVats:
            case NodeBuildingType.ArmsDealer:
            case NodeBuildingType.Confectionary:
            case NodeBuildingType.PhilosophicAcademy:
            case NodeBuildingType.CryoStorageWarren:
            case NodeBuildingType.HologramChannel_Documentaries:
            case NodeBuildingType.HologramChannel_Sports:
            case NodeBuildingType.HologramChannel_RealityProgramming:
            case NodeBuildingType.HologramChannel_InappropriateContent:
            case NodeBuildingType.HologramChannel_FamilyStories:
            case NodeBuildingType.HologramChannel_Adventure:
                InfluenceLostWhenSabotaged = 10;
                MaxPerPlanet = 3;
                NotEligibleForRandomConstruction = true;
                NotEligibleForAIInitiatedPaidConstruction = true;
                MonthsToBuild_Player = 30;
                DestroyedOnCaptureByAnyRace = true;
                SortGroup = BuildingDisplayOnlySortGroup.Attitude;
                MonthsToBuild_AI = 40;
                // Six tiers for the monthly attitude change per race. After the 1.2 scaling they
                // become about -0.36, -0.18, -0.06, 0.06, 0.18 and 0.36.
                float bigDislike = -.3f;
                float mediumDislike = -.15f;
                float smallDislike = -.05f;
                float smallLike = .05f;
                float mediumLike = .15f;
                float bigLike = .3f;
                switch (this.Type)
                {
                    // Each attitude case writes all eight listed races, using 0 for indifference,
                    // and names one positive and one negative factor type for the labels.
                    case NodeBuildingType.GladitorialArena:
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Acutian] = mediumLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Andor] = mediumDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Boarine] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Burlust] = bigLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Evuck] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Peltian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Thoraxian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Skylaxian] = bigDislike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Pos = AttitudeFactorType.OurKindOfLiveEntertainment;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Neg = AttitudeFactorType.DisgustingAbuseOfSentientLife;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Xenotime, 10000);
                        break;
                    case NodeBuildingType.PastoralHideaway:
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Acutian] = bigDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Andor] = smallLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Boarine] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Burlust] = mediumDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Evuck] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Peltian] = bigLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Thoraxian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Skylaxian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Pos = AttitudeFactorType.WonderfulSpotsToVisit;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Neg = AttitudeFactorType.SloppySentimentalism;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Molybdenum, 10000);
                        break;
                    case NodeBuildingType.InteractiveTeachingMuseum:
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Acutian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Andor] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Boarine] = smallLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Burlust] = smallDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Evuck] = mediumLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Peltian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Thoraxian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Skylaxian] = bigLike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Pos = AttitudeFactorType.ExcellentAttentionToAcademia;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Neg = AttitudeFactorType.Bookishness;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Perovskite, 10000);
                        break;
                    case NodeBuildingType.HydroponicsPlant:
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Acutian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Andor] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Boarine] = bigLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Burlust] = bigDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Evuck] = smallLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Peltian] = smallDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Thoraxian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Skylaxian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Pos = AttitudeFactorType.ExportsFoodThatWeLike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Neg = AttitudeFactorType.ExportsFoodsWeDisagreeWith;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Molybdenum, 10000);
                        break;
                    case NodeBuildingType.ProteinVats:
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Acutian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Andor] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Boarine] = mediumLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Burlust] = mediumDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Evuck] = bigLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Peltian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Thoraxian] = bigDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Skylaxian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Pos = AttitudeFactorType.ExportsFoodThatWeLike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Neg = AttitudeFactorType.ExportsFoodsWeDisagreeWith;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Molybdenum, 10000);
                        break;
                    case NodeBuildingType.ArmsDealer:
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Acutian] = mediumLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Andor] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Boarine] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Burlust] = bigLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Evuck] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Peltian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Thoraxian] = bigDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Skylaxian] = mediumDislike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Pos = AttitudeFactorType.ExportsEquipmentThatWeLike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Neg = AttitudeFactorType.ExportsEquipmentWeDisagreeWith;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Uranium, 10000);
                        break;
                    case NodeBuildingType.Confectionary:
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Acutian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Andor] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Boarine] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Burlust] = bigLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Evuck] = bigDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Peltian] = mediumLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Thoraxian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Skylaxian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Pos = AttitudeFactorType.ExportsFoodThatWeLike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Neg = AttitudeFactorType.ExportsFoodsWeDisagreeWith;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Cesium, 10000);
                        break;
                    case NodeBuildingType.PhilosophicAcademy:
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Acutian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Andor] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Boarine] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Burlust] = smallDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Evuck] = bigLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Peltian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Thoraxian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Skylaxian] = mediumLike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Pos = AttitudeFactorType.ExcellentAttentionToAcademia;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Neg = AttitudeFactorType.Bookishness;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Perovskite, 10000);
                        break;
                    case NodeBuildingType.CryoStorageWarren:
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Acutian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Andor] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Boarine] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Burlust] = mediumDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Evuck] = mediumLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Peltian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Thoraxian] = bigDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Skylaxian] = bigLike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Pos = AttitudeFactorType.ExcellentAttentionPreservationOfLife;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Neg = AttitudeFactorType.SloppySentimentalism;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Terbium, 10000);
                        break;
                    case NodeBuildingType.HologramChannel_Documentaries:
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Acutian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Andor] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Boarine] = mediumDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Burlust] = bigDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Evuck] = bigLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Peltian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Thoraxian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Skylaxian] = mediumLike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Pos = AttitudeFactorType.ProducesHologramChannelsThatWeLike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Neg = AttitudeFactorType.ProducesHologramChannelsThatWeDisike;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Perovskite, 10000);
                        break;
                    case NodeBuildingType.HologramChannel_Sports:
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Acutian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Andor] = bigLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Boarine] = mediumDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Burlust] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Evuck] = bigDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Peltian] = mediumLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Thoraxian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Skylaxian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Pos = AttitudeFactorType.ProducesHologramChannelsThatWeLike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Neg = AttitudeFactorType.ProducesHologramChannelsThatWeDisike;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Perovskite, 10000);
                        break;
                    case NodeBuildingType.HologramChannel_RealityProgramming:
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Acutian] = bigLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Andor] = bigDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Boarine] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Burlust] = mediumLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Evuck] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Peltian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Thoraxian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Skylaxian] = mediumDislike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Pos = AttitudeFactorType.ProducesHologramChannelsThatWeLike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Neg = AttitudeFactorType.ProducesHologramChannelsThatWeDisike;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Perovskite, 10000);
                        break;
                    case NodeBuildingType.HologramChannel_InappropriateContent:
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Acutian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Andor] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Boarine] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Burlust] = bigLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Evuck] = bigLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Peltian] = smallDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Thoraxian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Skylaxian] = bigDislike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Pos = AttitudeFactorType.ProducesHologramChannelsThatWeLike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Neg = AttitudeFactorType.ProducesHologramChannelsThatWeDisike;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Perovskite, 10000);
                        break;
                    case NodeBuildingType.HologramChannel_FamilyStories:
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Acutian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Andor] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Boarine] = bigDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Burlust] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Evuck] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Peltian] = bigLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Thoraxian] = mediumDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Skylaxian] = mediumLike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Pos = AttitudeFactorType.ProducesHologramChannelsThatWeLike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Neg = AttitudeFactorType.ProducesHologramChannelsThatWeDisike;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Perovskite, 10000);
                        break;
                    case NodeBuildingType.HologramChannel_Adventure:
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Acutian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Andor] = bigDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Boarine] = bigLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Burlust] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Evuck] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Peltian] = bigDislike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Thoraxian] = mediumLike;
                        AttitudeChangesMonthlyForNonOwnerRaces[(int)RaceType.Skylaxian] = 0f;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Pos = AttitudeFactorType.ProducesHologramChannelsThatWeLike;
                        AttitudeChangesMonthlyForNonOwnerRace_Type_Neg = AttitudeFactorType.ProducesHologramChannelsThatWeDisike;
                        SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Perovskite, 10000);
                        break;
                }
                break;
            #endregion
            // Its ongoing effect on space junk is applied in DoBuildingMonthLogic.
            case NodeBuildingType.SpaceJunkCleaner:
                TechPrereq = TechType.SpaceJunkCleaning;
                MaxPerPlanet = 5;
                MonthsToBuild_AI = 12;
                Priority = BuildingPriority.Normal;
                SortGroup = BuildingDisplayOnlySortGroup.Safety;
                SetResourcesRequiredForPaidConstruction(PlanetRawResourceType.Cesium, 8000);
                break;
            // Reached by any enum value without a case, which makes Initialize throw on its first
            // pass.
            default:
                throw new Exception("NodeBuildingTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!");
        }
        // Everything below runs only for displayed types. It must follow the switch because it
        // reads and overrides the values the cases set.
        if (findImages)
        {
            // Kits are barred from random and AI-paid construction here rather than in each kit
            // case.
            if (IsTerraformingKit)
            {
                NotEligibleForRandomConstruction = true;
                NotEligibleForAIInitiatedPaidConstruction = true;
                MonthsToBuild_AI = 150;

            }
            // Acutian industry entries get their build time and cost from the benefit: 25 gives 20
            // months after the floor, 50 gives 50 months, and 100 gives 100 months.
            if (RelatedAcutianIndustry != AcutianIndustryType.None)
            {
                NotEligibleForAIInitiatedPaidConstruction = true;
                NotEligibleForRandomConstruction = true;
                MonthsToBuild_AI = AcutianIndustryBenefit;
                if (MonthsToBuild_AI < 20) MonthsToBuild_AI = 20;
                // Only the AI count is set, from the benefit times 11.47 rounded to the nearest
                // integer, so 100 gives 1147. The player count keeps its -1 default.
                ResourceCountRequiredForPaidConstruction_AI = Mathf.RoundToInt(AcutianIndustryBenefit * 11.47f);
                // Maps each industry to the resource that pays for it; an industry without a case
                // keeps the resource type None.
                switch(RelatedAcutianIndustry)
                {
                    #region perovskite
                    case AcutianIndustryType.Communications:
                    case AcutianIndustryType.Entertainment:
                    case AcutianIndustryType.Arts:
                        ResourceTypeRequiredForPaidConstruction = PlanetRawResourceType.Perovskite;
                        break;
                    #endregion
                    #region cesium
                    case AcutianIndustryType.Mining:
                    case AcutianIndustryType.Finance:
                    case AcutianIndustryType.Insurance:
                    case AcutianIndustryType.Construction:
                        ResourceTypeRequiredForPaidConstruction = PlanetRawResourceType.Cesium;
                        break;
                    #endregion
                    #region uranium
                    case AcutianIndustryType.Defense:
                        ResourceTypeRequiredForPaidConstruction = PlanetRawResourceType.Uranium;
                        break;
                    #endregion
                    #region terbium
                    case AcutianIndustryType.PublicUtilities:
                    case AcutianIndustryType.RealEstate:
                    case AcutianIndustryType.Scientific:
                        ResourceTypeRequiredForPaidConstruction = PlanetRawResourceType.Terbium;
                        break;
                    #endregion
                    #region molybdenum
                    case AcutianIndustryType.Services:
                    case AcutianIndustryType.WholesaleTrade:
                    case AcutianIndustryType.RetailTrade:
                    case AcutianIndustryType.WasteManagement:
                        ResourceTypeRequiredForPaidConstruction = PlanetRawResourceType.Molybdenum;
                        break;
                    #endregion
                    #region xenotime
                    case AcutianIndustryType.Transportation:
                    case AcutianIndustryType.Technical:
                        ResourceTypeRequiredForPaidConstruction = PlanetRawResourceType.Xenotime;
                        break;
                        #endregion
                }
            }
            // These come after the kit and Acutian overrides, so for mines and plants these values
            // win.
            if (IsResourceMine) MonthsToBuild_AI = 100;
            if (IsResourceProcessingPlant) MonthsToBuild_AI = 150;
            // A zero here means neither a case nor an override set a build time; the code only
            // logs it.
            if (MonthsToBuild_AI == 0) ZenmevelDebugging.ZenmevelDebugLogSingleLine("No MonthsToBuild_AI for " + Type, Verbosity.Displayed);
            MonthsToBuild_Player = MonthsToBuild_AI;
            if (MonthsToBuild_Player < 18) MonthsToBuild_Player = 18;
            // If either paid path is open, a resource type and a positive AI count must exist; if
            // both are closed, neither should be set. A mismatch only writes a log line.
            if (!NotEligibleForAIInitiatedPaidConstruction || !NotEligibleForPlayerInitiatedPaidConstruction)
            {
                if (ResourceTypeRequiredForPaidConstruction == 0 || ResourceCountRequiredForPaidConstruction_AI <= 0) ZenmevelDebugging.ZenmevelDebugLogSingleLine("No ResourceTypeRequiredForPaidConstruction defined for " + Type, Verbosity.Displayed);
            }
            else
            {
                if (ResourceTypeRequiredForPaidConstruction != 0 || ResourceCountRequiredForPaidConstruction_AI > 0) ZenmevelDebugging.ZenmevelDebugLogSingleLine("ResourceTypeRequiredForPaidConstruction defined for " + Type + " and should not be!", Verbosity.Displayed);
            }
            if (SortGroup == BuildingDisplayOnlySortGroup.None) ZenmevelDebugging.ZenmevelDebugLogSingleLine("SortGroup not defined for " + Type + "!", Verbosity.Displayed);

            // The name is looked up here, after the switch, so types with findImages off keep the
            // empty default.
            Name = Language.Current.GetValue("NodeBuildingType_Name_" + this.Type);
            // The description is built in this buffer. Acutian industry entries get only the
            // industry line, other types get one line for each effect that is not at its default,
            // and both then get the shared cost, time, limit and requirement lines.
            ZenmevelCharacterBuffer cb = new ZenmevelCharacterBuffer();
            if (RelatedAcutianIndustry != AcutianIndustryType.None)
            {
                // The format receives the industry's localized name and the benefit number.
                cb.Add(string.Format(Language.Current.GetValue("NodeBuildingType_AcutianDesc"), Language.Current.GetValue("AcutianIndustryType_" + RelatedAcutianIndustry), AcutianIndustryBenefit));
            }
            else
            {
                if (isUnique)
                {
                    cb.Add(Language.Current.GetValue("NodeBuilding_DescUnique_" + this.Type));
                    cb.Add("\n");
                }
                if (IsCompatibilityAdjuster)
                {
                    cb.Add(Language.Current.GetValue("NodeBuilding_IsCompatibilityAdjuster"));
                    cb.Add("\n");
                }
                // Scales each non-zero monthly gain by 0.8 in place before it is shown, so the
                // stored gain matches the shown gain.
                for (int i = 0; i < RCIMonthlyGain.Length; i++)
                {
                    if (RCIMonthlyGain[(RCIBarType)i] != 0) RCIMonthlyGain[(RCIBarType)i] *= .8f;
                }
                bool foundRCI = false;
                for (int i = 0; i < RCIMonthlyGain.Length; i++)
                {
                    if (RCIMonthlyGain[(RCIBarType)i] != 0)
                    {
                        foundRCI = true;
                        // Each gain uses a per-bar format key and is printed with up to three
                        // decimals, for example 0.264 for a 0.33 entry.
                        cb.Add(string.Format(Language.Current.GetValue("TechType_Part_RCIMonthlyGain_" + (RCIBarType)i), RCIMonthlyGain[(RCIBarType)i].ToString("0.###")));
                    }
                }
                // A single newline closes the RCI group, and only when at least one gain was
                // printed.
                if (foundRCI) cb.Add("\n");
                for (int i = 0; i < AttitudeChangesMonthlyForNonOwnerRaces.Length; i++)
                {
                    // The 1.2 scaling is written back into the array, so later readers of
                    // AttitudeChangesMonthlyForNonOwnerRaces see the scaled values.
                    if (AttitudeChangesMonthlyForNonOwnerRaces[i] != 0) AttitudeChangesMonthlyForNonOwnerRaces[i] *= 1.2f;
                }
                // The list is created only when needed, so a type with no attitude effects
                // allocates nothing and skips the whole attitude section.
                List<RefPair<RaceType, float>> unsorted = null;
                for (int i = 0; i < AttitudeChangesMonthlyForNonOwnerRaces.Length; i++)
                {
                    if (AttitudeChangesMonthlyForNonOwnerRaces[i] != 0)
                    {
                        if (unsorted == null) unsorted = new List<RefPair<RaceType, float>>();
                        unsorted.Add(RefPair<RaceType, float>.Create((RaceType)i, AttitudeChangesMonthlyForNonOwnerRaces[i]));
                    }
                }
                if (unsorted != null)
                {
                    // Sorts by change from largest to smallest and breaks ties by race name.
                    // GladitorialArena therefore lists Burlust 0.36, Acutian 0.18, Andor -0.18 and
                    // Skylaxian -0.36.
                    unsorted.Sort(delegate (RefPair<RaceType, float> Left, RefPair<RaceType, float> Right)
                    {
                        int result = Right.RightItem.CompareTo(Left.RightItem);
                        if (result != 0) return result;
                        return Left.LeftItem.GetData().Name.CompareTo(Right.LeftItem.GetData().Name);
                    });
                    bool foundAttitude = false;
                    for (int i = 0; i < unsorted.Count; i++)
                    {
                        // The opening text comes before the first entry. Each later entry is
                        // preceded by a comma colored #cccccc, which replaces the color tag of the
                        // race before it.
                        if (!foundAttitude) cb.Add(Language.Current.GetValue("TechType_Part_AttitudeChangesMonthly_Start"));
                        if (foundAttitude) cb.Add("[#cccccc], ");
                        foundAttitude = true;
                        // Positive values use the Up format and negative ones the Down format.
                        // Both receive the value with up to two decimals and the race's plural
                        // name, prefixed by its color hex.
                        if (unsorted[i].RightItem > 0) cb.Add(string.Format(Language.Current.GetValue("TechType_Part_AttitudeChangesMonthly_Up"), unsorted[i].RightItem.ToString("0.##"), unsorted[i].LeftItem.GetData().ColorHex + unsorted[i].LeftItem.GetData().NamePlural));
                        else cb.Add(string.Format(Language.Current.GetValue("TechType_Part_AttitudeChangesMonthly_Down"), unsorted[i].RightItem.ToString("0.##"), unsorted[i].LeftItem.GetData().ColorHex + unsorted[i].LeftItem.GetData().NamePlural));
                    }
                    if (foundAttitude)
                    {
                        // Resets the color to white after the last race.
                        cb.Add("[#ffffff]");
                        cb.Add("\n");
                    }
                }
                // Only NuclearFusionPlants reaches this, with the environmental bar's name.
                if (HalvesNegativeTrendsOfThis != RCIBarType.None)
                {
                    cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_HalvesNegativeTrendsOfThis"), HalvesNegativeTrendsOfThis.GetData().Name));
                    cb.Add("\n");
                }
                if (EquilibriumPopulationMultiplier > 1)
                {
                    cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_EquilibriumPopulationMultiplier"), EquilibriumPopulationMultiplier.ToString("0.0#")));
                    cb.Add("\n");
                }
                if (IsTerraformingKit)
                {
                    // Uses only the first required race; each kit case adds exactly one race.
                    cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_IsTerraformingKit"), RequiredRaces[0].GetData().NamePlural));
                    cb.Add("\n");
                }
                // When only citizens are protected, the shorter citizens-only text is used;
                // BombShelter, with 0.16 for citizens and nothing for buildings, takes that path.
                if (LocalCitizenBombingResistance_Addition > 0 || LocalBuildingBombingResistance_Addition > 0)
                {
                    if (LocalBuildingBombingResistance_Addition <= 0) cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_BombingProtection_CitizensOnly"), LocalCitizenBombingResistance_Addition.ToString("0.0#")));
                    else cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_BombingProtection"), LocalCitizenBombingResistance_Addition.ToString("0.0#"), LocalBuildingBombingResistance_Addition.ToString("0.0#")));
                    cb.Add("\n");
                }
                if (DamageDoneToLocalEnemyArmadasEveryDay > 0)
                {
                    cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_DamageDoneToLocalEnemyArmadasEveryDay"), DamageDoneToLocalEnemyArmadasEveryDay.ToString("0.0##")));
                    cb.Add("\n");
                }
                // Shown whenever the value differs from 1, so reductions such as TheMire's 0.4
                // appear too.
                if (NonRoboticBirthMultiplier != 1)
                {
                    cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_NonRoboticBirthMultiplier"), NonRoboticBirthMultiplier.ToString("0.0##")));
                    cb.Add("\n");
                }
                if (RoboticAssemblyMultiplier != 1)
                {
                    cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_RoboticAssemblyMultiplier"), RoboticAssemblyMultiplier.ToString("0.0##")));
                    cb.Add("\n");
                }
                if (ManufacturingSpeedAddition > 0)
                {
                    cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_ManufacturingSpeedAddition"), ManufacturingSpeedAddition.ToString("0.0##")));
                    cb.Add("\n");
                }
                // Penalty multipliers are shown only when positive, because -1 marks that they are
                // absent.
                if (ManufacturingSpeedPenalty_Multiplier > 0)
                {
                    cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_ManufacturingSpeedPenalty_Multiplier"), ManufacturingSpeedPenalty_Multiplier.ToString("0.0##")));
                    cb.Add("\n");
                }
                if (LocalGroundCombat_Addition > 0)
                {
                    cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_LocalGroundCombatAddition"), LocalGroundCombat_Addition.ToString("0.0##")));
                    cb.Add("\n");
                }
                if (LocalGroundCombatPenalty_Multiplier > 0)
                {
                    cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_LocalGroundCombatPenalty_Multiplier"), LocalGroundCombatPenalty_Multiplier.ToString("0.0##")));
                    cb.Add("\n");
                }
                if (SystemWideGroundCombatAddition > 0)
                {
                    cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_SystemWideGroundCombatAddition"), SystemWideGroundCombatAddition.ToString("0.0##")));
                    cb.Add("\n");
                }
                if (SystemWideShipAttackAddition > 0)
                {
                    cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_SystemWideShipAttackAddition"), SystemWideShipAttackAddition.ToString("0.0##")));
                    cb.Add("\n");
                }
                if (ScientificResearchAddition > 0)
                {
                    cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_ScientificResearchAddition"), ScientificResearchAddition.ToString("0.0##")));
                    cb.Add("\n");
                }
                if (ScientificResearchPenalty_Multiplier > 0)
                {
                    cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_ScientificResearchPenalty_Multiplier"), ScientificResearchPenalty_Multiplier.ToString("0.0##")));
                    cb.Add("\n");
                }
                // Mines and plants name the boosted resource through its data's Name.
                if (IsResourceMine)
                {
                    cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_IsResourceMine"), BoostsResource.GetData().Name));
                    cb.Add("\n");
                }
                if (IsResourceProcessingPlant)
                {
                    cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_IsResourceProcessingPlant"), BoostsResource.GetData().Name));
                    cb.Add("\n");
                }
            }
            // All three cost parts must be set. Acutian industry entries fail the player-count
            // test and get no cost line, while a typical 5000 AI cost is shown next to a 2500
            // player cost.
            if (ResourceCountRequiredForPaidConstruction_AI > 0 && ResourceCountRequiredForPaidConstruction_Player > 0 && ResourceTypeRequiredForPaidConstruction != PlanetRawResourceType.None)
            {
                cb.Add("\n");
                cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_ResourceCosts"), ResourceCountRequiredForPaidConstruction_AI, ResourceCountRequiredForPaidConstruction_Player, ResourceTypeRequiredForPaidConstruction.GetData().Name));
            }
            cb.Add("\n");
            // Shows the final AI and player months after every override.
            cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_MonthsToBuild"), MonthsToBuild_AI, MonthsToBuild_Player));
            if (RequiresNonFederation) cb.Add("    ").Add(Language.Current.GetValue("NodeBuilding_RequiresNonFederation"));
            // IsUnique replaces the per-planet limit text rather than adding to it.
            if (IsUnique) cb.Add("    ").Add(Language.Current.GetValue("NodeBuilding_IsUnique"));
            else cb.Add("    ").Add(string.Format(Language.Current.GetValue("NodeBuilding_MaxPerPlanet"), MaxPerPlanet));
            cb.Add("\n");
            if (InfluenceLostWhenSabotaged > 0) cb.Add("    ").Add(string.Format(Language.Current.GetValue("NodeBuilding_InfluenceLostWhenSabotaged"), InfluenceLostWhenSabotaged));
            // Sabotage losses are joined in a separate buffer so they end up on one line in bar
            // order; the solar shield, for example, gives two entries of 50 separated by a comma.
            ZenmevelCharacterBuffer cbRCI = new ZenmevelCharacterBuffer();
            bool foundRCIOnSabotage = false;
            for (int i = 0; i < RCILostOnSabotage.Length; i++)
            {
                if (RCILostOnSabotage[(RCIBarType)i] != 0)
                {
                    if (foundRCIOnSabotage) cbRCI.Add(", ");
                    foundRCIOnSabotage = true;
                    cbRCI.Add(RCILostOnSabotage[(RCIBarType)i] + " " + ((RCIBarType)i).GetData().Name);
                }
            }
            if (foundRCIOnSabotage)
            {
                cb.Add(string.Format(Language.Current.GetValue("NodeBuilding_RCILostWhenSabotaged"), cbRCI.ToString()));
                cb.Add("\n");
            }
            // Planet type names are joined with commas in the order the case added them.
            if (RequiresPlanetType.Count > 0)
            {
                ZenmevelCharacterBuffer cbInner = new ZenmevelCharacterBuffer();
                bool foundInner = false;
                for (int i = 0; i < RequiresPlanetType.Count; i++)
                {
                    if (foundInner) cbInner.Add(", ");
                    foundInner = true;
                    cbInner.Add(RequiresPlanetType[i].GetData().Name);
                }
                cb.Add("    ").Add(string.Format(Language.Current.GetValue("NodeBuilding_RequiresPlanetType"), cbInner.ToString()));
            }
            if (RequiredRaces.Count > 0)
            {
                ZenmevelCharacterBuffer cbInner = new ZenmevelCharacterBuffer();
                bool foundInner = false;
                for (int i = 0; i < RequiredRaces.Count; i++)
                {
                    if (foundInner) cbInner.Add(", ");
                    foundInner = true;
                    cbInner.Add(RequiredRaces[i].GetData().Name);
                }
                // The wording of the race line depends on
                // DestroyedOnCaptureByRaceWhichCannotBuildIt.
                cb.Add("    ").Add(string.Format(Language.Current.GetValue(DestroyedOnCaptureByRaceWhichCannotBuildIt ? "NodeBuilding_RequiresRaceType_Destroyed" : "NodeBuilding_RequiresRaceType_Retained"), cbInner.ToString()));
            }
            if (RequiresGameSecond > 0)
            {
                // 400 game seconds count as one month here, so 18000 shows as 45 with the
                // one-decimal format.
                float months = RequiresGameSecond / 400f;
                cb.Add("\n").Add(string.Format(Language.Current.GetValue("NodeBuilding_RequiresGameSecond"), months.ToString("0.#")));
            }
            // Description is assigned once, at the end, so it reflects every adjustment made
            // above.
            Description = cb.ToString();
        }
    }
    /// <summary>
    /// Lets Initialize run only once; a second call leaves all tables untouched.
    /// </summary>
    private static bool HasInitialized = false;
    /// <summary>
    /// Indexed by (int)NodeBuildingType; it holds one record for each value from None up to, but
    /// not including, Length, placeholder types included.
    /// </summary>
    public static readonly NodeBuildingTypeData[] Lookup = new NodeBuildingTypeData[(int)NodeBuildingType.Length];
    /// <summary>
    /// Ordered by SortGroup first and Name second. Only records with a non-empty Name are included.
    /// </summary>
    public static readonly List<NodeBuildingTypeData> ListByAlpha = new List<NodeBuildingTypeData>();
    /// <summary>
    /// Highest AI paid-construction count for each resource across all types; for Perovskite that
    /// is 60000, from the solar shield and soletta array.
    /// </summary>
    public static readonly int[] MaxBuildingCostPerResource_AI = new int[(int)PlanetRawResourceType.Length];
    /// <summary>
    /// Indexed by resource. Each slot holds the plant or mine that boosts that resource, and slots
    /// for resources without one stay null.
    /// </summary>
    public static readonly NodeBuildingTypeData[] ResourceProcessingPlants = new NodeBuildingTypeData[(int)PlanetRawResourceType.Length];
    public static readonly NodeBuildingTypeData[] ResourceMines = new NodeBuildingTypeData[(int)PlanetRawResourceType.Length];
    /// <summary>
    /// Each effect list holds the records whose matching field is above zero, in enum order, so
    /// callers can go through only the buildings that matter for that effect.
    /// </summary>
    public static readonly List<NodeBuildingTypeData> LocalGroundCombatBoosts = new List<NodeBuildingTypeData>();
    public static readonly List<NodeBuildingTypeData> LocalGroundCombatPenalties = new List<NodeBuildingTypeData>();
    public static readonly List<NodeBuildingTypeData> SystemWideGroundCombatBoosts = new List<NodeBuildingTypeData>();
    public static readonly List<NodeBuildingTypeData> SystemWideShipAttackBoosts = new List<NodeBuildingTypeData>();
    public static readonly List<NodeBuildingTypeData> ScienceBoosts = new List<NodeBuildingTypeData>();
    public static readonly List<NodeBuildingTypeData> SciencePenalties = new List<NodeBuildingTypeData>();
    public static readonly List<NodeBuildingTypeData> ManufacturingSpeedBoosts = new List<NodeBuildingTypeData>();
    public static readonly List<NodeBuildingTypeData> ManufacturingSpeedPenalties = new List<NodeBuildingTypeData>();
    public static readonly List<NodeBuildingTypeData> SmallMindControllers = new List<NodeBuildingTypeData>();
    public static readonly List<NodeBuildingTypeData> LargeMindControllers = new List<NodeBuildingTypeData>();
    /// <summary>
    /// Sets the resource and the AI count and derives the player count as half, rounded up. Every
    /// case with a resource cost goes through here; Acutian industry entries instead get their cost
    /// in the findImages block.
    /// </summary>
    public void SetResourcesRequiredForPaidConstruction(PlanetRawResourceType ResourceType, int Count)
    {
        ResourceTypeRequiredForPaidConstruction = ResourceType;
        ResourceCountRequiredForPaidConstruction_AI = Count;
        // Half rounded up: 5000 gives 2500, and an odd 15001 would give 7501.
        ResourceCountRequiredForPaidConstruction_Player = Mathf.CeilToInt(Count / 2f);
    }
    /// <summary>
    /// Builds every record and all derived tables in one pass. It must run before Lookup or any
    /// list is read, and the constructors it calls read Language.Current for names and
    /// descriptions.
    /// </summary>
    public static void Initialize()
    {
        if (HasInitialized) return;
        HasInitialized = true;
        // Iterates by enum value and so constructs None too; the switch therefore needs its None
        // case to avoid the default exception.
        for (NodeBuildingType i = NodeBuildingType.None; i < NodeBuildingType.Length; i++)
        {
            NodeBuildingTypeData data = new NodeBuildingTypeData(i);
            Lookup[(int)i] = data;
            // Empty names come from types with findImages off, which keeps them out of the sorted
            // list.
            if (data.Name.Length > 0) ListByAlpha.Add(data);
            if (data.ResourceTypeRequiredForPaidConstruction != PlanetRawResourceType.None)
            {
                // Keeps a running maximum; the array starts at zero, so a resource that no type
                // pays with stays 0.
                if (MaxBuildingCostPerResource_AI[(int)data.ResourceTypeRequiredForPaidConstruction] < data.ResourceCountRequiredForPaidConstruction_AI) MaxBuildingCostPerResource_AI[(int)data.ResourceTypeRequiredForPaidConstruction] = data.ResourceCountRequiredForPaidConstruction_AI;
            }
            if (data.BoostsResource != PlanetRawResourceType.None)
            {
                if (data.IsResourceProcessingPlant) ResourceProcessingPlants[(int)data.BoostsResource] = data;
                if (data.IsResourceMine) ResourceMines[(int)data.BoostsResource] = data;
            }
            if (data.LocalGroundCombat_Addition > 0) LocalGroundCombatBoosts.Add(data);
            if (data.LocalGroundCombatPenalty_Multiplier > 0) LocalGroundCombatPenalties.Add(data);
            if (data.ScientificResearchAddition > 0) ScienceBoosts.Add(data);
            if (data.ScientificResearchPenalty_Multiplier > 0) SciencePenalties.Add(data);
            if (data.ManufacturingSpeedAddition > 0) ManufacturingSpeedBoosts.Add(data);
            if (data.ManufacturingSpeedPenalty_Multiplier > 0) ManufacturingSpeedPenalties.Add(data);
            if (data.SystemWideGroundCombatAddition > 0) SystemWideGroundCombatBoosts.Add(data);
            if (data.SystemWideShipAttackAddition > 0) SystemWideShipAttackBoosts.Add(data);
            if (data.IsSmallMindController) SmallMindControllers.Add(data);
            if (data.IsLargeMindController) LargeMindControllers.Add(data);
        }
        // The sort runs once all records exist. Names are compared with string.CompareTo, which
        // depends on the current culture.
        ListByAlpha.Sort(delegate (NodeBuildingTypeData Left, NodeBuildingTypeData Right)
        {
            int result = Left.SortGroup.CompareTo(Right.SortGroup);
            if (result != 0) return result;
            return Left.Name.CompareTo(Right.Name);
        });
    }
    public void PreloadAllImages()
    {
    }
    /// <summary>
    /// A type is valid when GetReasonIsNotValidFor returns Unknown, the value that method uses to
    /// mean every check passed.
    /// </summary>
    public bool GetIsValidFor(MetaMapNode Node, bool IsForRandomConstruction, bool IgnoreTechRequirements, bool IsForPlayerAssistance)
    {
        AbilityUseResultType result = GetReasonIsNotValidFor(Node, IsForRandomConstruction, IgnoreTechRequirements, IsForPlayerAssistance);
        return (result == AbilityUseResultType.Unknown);
    }
    /// <summary>
    /// Runs the checks in a fixed order and returns the first failure, so when several apply the
    /// caller sees only the earliest one. Unknown comes back only when every check passes.
    /// </summary>
    public AbilityUseResultType GetReasonIsNotValidFor(MetaMapNode Node, bool IsForRandomConstruction, bool IgnoreTechRequirements, bool IsForPlayerAssistance)
    {
        // A TechPrereq equal to Length is rejected before the node is read.
        if (TechPrereq == TechType.Length) return AbilityUseResultType.BuildingNotValid_TechPrereqIsLength;
        int buildingCount = Node.Buildings[Type];
        // On nodes the player does not own, recently destroyed buildings still count toward the
        // limit unless this is for player assistance; with 1 built, 1 recently destroyed and
        // MaxPerPlanet 2, the type is rejected.
        if (!Node.GetIsPlayerOwned(true) && !IsForPlayerAssistance) buildingCount += Node.GetRecentlyDestroyedBuildingCount(Type);
        if (MaxPerPlanet > 0 && MaxPerPlanet <= buildingCount) return AbilityUseResultType.BuildingNotValid_MaxPerPlanet;
        if (!IgnoreTechRequirements)
        {
            // The tech is checked against the node owner's researched techs and is skipped
            // entirely when IgnoreTechRequirements is set.
            if (TechPrereq != TechType.None && !Node.Owner.State.ResearchedTechs[TechPrereq]) return AbilityUseResultType.BuildingNotValid_TechPrereq;
        }
        if (RequiresPlanetType.Count > 0 && !RequiresPlanetType.Contains(Node.PlanetTypeData.Type)) return AbilityUseResultType.BuildingNotValid_RequiresPlanetType;
        if (RequiredRaces.Count > 0)
        {
            // Being in the list is not enough: betrayal-controlled and Obscura-invaded owners are
            // rejected as well.
            if (!RequiredRaces.Contains(Node.Owner.Type) || Node.Owner.State.IsBetrayalControlledRace || Node.Owner.State.IsObscuraInvadedRace) return AbilityUseResultType.BuildingNotValid_RequiredRaces;
        }
        // Compares the world's current game second with RequiresGameSecond; with 7200 the type is
        // unavailable before that second.
        if (RequiresGameSecond > 0 && World.Instance.GetGameSecond() < RequiresGameSecond) return AbilityUseResultType.BuildingNotValid_RequiresGameSecond;
        // Checks the whole world, not just this node, for an existing building or one under
        // construction.
        if (IsUnique && World.Instance.GetBuildingExistsOrIsUnderConstructionAnywhere(Type, false)) return AbilityUseResultType.BuildingNotValid_IsUnique;
        if (RequiresNonFederation && Node.Owner.State.CurrentAlliance == AllianceType.Federation) return AbilityUseResultType.BuildingNotValid_RequiresNonFederation;
        // Applies only when the caller marks the build as random; this method does not check the
        // AI and player paid flags.
        if (NotEligibleForRandomConstruction && IsForRandomConstruction) return AbilityUseResultType.BuildingNotValid_NotEligibleForRandomConstruction;
        // For betrayal-controlled or Obscura-invaded owners, types tied to Acutian industry or to
        // attitude effects are refused even when the race check passed; the returned reason says
        // which kind applied.
        if (Node.Owner.State.IsBetrayalControlledRace || Node.Owner.State.IsObscuraInvadedRace)
        {
            if (RelatedAcutianIndustry != AcutianIndustryType.None) return AbilityUseResultType.BuildingNotValid_NotReallyThatRace_RelatedAcutianIndustry;
            if (AttitudeChangesMonthlyForNonOwnerRace_Type_Neg != AttitudeFactorType.None) return AbilityUseResultType.BuildingNotValid_NotReallyThatRace_AttitudeChangesNegative;
            if (AttitudeChangesMonthlyForNonOwnerRace_Type_Pos != AttitudeFactorType.None) return AbilityUseResultType.BuildingNotValid_NotReallyThatRace_AttitudeChangesPositive;
        }
        if (RequiresMoreOfTypeThanMe != NodeBuildingType.None)
        {
            // Strictly more is required: 3 mines and 3 plants fail, 3 mines and 2 plants pass.
            if (Node.Buildings[RequiresMoreOfTypeThanMe] <= Node.Buildings[Type]) return AbilityUseResultType.BuildingNotValid_RequiresMoreOfTypeThanMe;
        }
        if (BoostsResource != PlanetRawResourceType.None && IsForRandomConstruction)
        {
            // Only random construction avoids boosting a resource that the node already earns 4000
            // or more of per month.
            if (Node.GetMonthlyDirectResourceIncome(BoostsResource) >= 4000) return AbilityUseResultType.BuildingNotValid_BoostsResource;
        }
        switch (Type)
        {
            case NodeBuildingType.SolarShield:
            case NodeBuildingType.SolettaArray:
                // The solar structures are rejected where the owner's raw compatibility with the
                // planet type is already 1 or more.
                if (Node.Owner.GetRawCompatibility(Node.PlanetTypeData.Type) >= 1f) return AbilityUseResultType.BuildingNotValid_SolarShield;
                break;
            case NodeBuildingType.PeltianAsteroidPerturber:
                // The perturber needs its owner to be attacking someone or under attack, and needs
                // environmental compatibility of at least 1 on this node.
                if (!Node.Owner.State.GetIsAttackingAny() && !Node.Owner.State.GetIsUnderAttack()) return AbilityUseResultType.BuildingNotValid_PeltianAsteroidPerturber_NotAtWar;
                if (Node.Owner.State.GetCompatibilityForEventWeightingOnly(RCIBarType.Environmental, Node, RCIImpact.TooNicheToCareAboutIndividuallyReporting_CompatibilityValue) < 1f) return AbilityUseResultType.BuildingNotValid_PeltianAsteroidPerturber_Compat;
                break;
            case NodeBuildingType.EvucksPsyopsBroadcastTower_Acutian:
            case NodeBuildingType.EvucksPsyopsBroadcastTower_Andor:
            case NodeBuildingType.EvucksPsyopsBroadcastTower_Boarine:
            case NodeBuildingType.EvucksPsyopsBroadcastTower_Burlust:
            case NodeBuildingType.EvucksPsyopsBroadcastTower_Skylaxian:
            case NodeBuildingType.EvucksPsyopsBroadcastTower_Thoraxian:
            case NodeBuildingType.EvucksPsyopsBroadcastTower_Peltian:
                // Each tower targets the race that World maps to its tower type, and the owner's
                // attitude toward that race must be -100 or lower.
                RaceType targetRace = World.Instance.GetRaceForEvucksTower(Type);
                if (Node.Owner.State.GetAttitude(targetRace) > -100) return AbilityUseResultType.BuildingNotValid_EvucksPsyops;
                break;
            case NodeBuildingType.SkylaxianCyberwarfareFacility:
                bool foundEligibleTarget = false;
                // Looks among the races met for one that is robotic, not in the owner's alliance
                // (no alliance counts as not shared) and rated -100 or lower; the early return
                // stops the work once one is found.
                World.Instance.DoForRacesMeeting(null, delegate (RaceState race) 
                {
                    if (foundEligibleTarget) return;
                    if (!race.TypeData.IsRobotic) return;
                    if (race.CurrentAlliance != AllianceType.None && race.CurrentAlliance == Node.Owner.State.CurrentAlliance) return;
                    if (Node.Owner.State.GetAttitude(race.TypeData.Type) > -100) return;
                    foundEligibleTarget = true;
                });
                if (!foundEligibleTarget) return AbilityUseResultType.BuildingNotValid_SkylaxianCyberwarefare;
                break;

            case NodeBuildingType.AcutianIndustrialSabotageLaunchpad:
                bool foundBadEconPlanet = false;
                // Needs at least one of the owner's planets to have a negative economic RCI
                // impact.
                Node.Owner.State.DoForPlanets(delegate (MetaMapNode planet)
                {
                    if (foundBadEconPlanet) return;
                    if (planet.GetRCIImpact(RCIBarType.Economic, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) >= 0) return;
                    foundBadEconPlanet = true;
                });
                if (!foundBadEconPlanet) return AbilityUseResultType.BuildingNotValid_AcutialIndustrialSabotageLaunchpad;
                
                break;
            case NodeBuildingType.BoarineIsolationShield:
                bool foundTroll = false;
                // Any race met that the owner rates at -50 or lower qualifies.
                World.Instance.DoForRacesMeeting(null, delegate (RaceState race)
                {
                    if (foundTroll) return;
                    if (Node.Owner.State.GetAttitude(race.TypeData.Type) > -50) return;
                    foundTroll = true;
                });
                if (!foundTroll) return AbilityUseResultType.BuildingNotValid_BoarineIsolationShield;
                break;
        }
        // Unknown means the building is valid here.
        return AbilityUseResultType.Unknown;
    }
    //for buildings that are only active while they exist, and don't have just a one time thing (for example, the evuck towers drain attitude while they exist, but a rogue asteroid is created just once for the Perturber)
    public void DoBuildingMonthLogic(MetaMapNode Node, int Month)
    {
        // Only six types have monthly effects, and every other type falls through with no change.
        // The periodic cases use modulo tests on Month.
        switch (Type)
        {
            case NodeBuildingType.NuclearFusionPlants:
                // In months whose number divides by 9, a node with negative environmental impact
                // is shifted up by 5; months 9, 18 and 27 fire, month 10 does not.
                if (Month % 9 == 0)
                {
                    if (Node.GetRCIImpact(RCIBarType.Environmental, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) < 0) Node.ShiftRCIValue(RCIBarType.Environmental, 5);
                }
                break;
            case NodeBuildingType.VirtualRealityCenters:
                if (Month % 6 == 0)
                {
                    // Same pattern for public order every sixth month, with a shift of 1.
                    if (Node.GetRCIImpact(RCIBarType.PublicOrder, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) < 0) Node.ShiftRCIValue(RCIBarType.PublicOrder, 1);
                }
                break;
            case NodeBuildingType.PeltianAsteroidPerturber:
                // The countdown lives on the node. At zero it is reset from NextInclus(30, 90);
                // otherwise it counts down and spawns a rogue asteroid on reaching zero, so the
                // following month resets it. After a reset to 30, the asteroid appears 30 months
                // later.
                if (Node.MonthsUntilNextRogueAsteroidOrThoraxianHunter == 0) Node.MonthsUntilNextRogueAsteroidOrThoraxianHunter = Configuration.PermanentRandom.NextInclus(30, 90);
                else
                {
                    Node.MonthsUntilNextRogueAsteroidOrThoraxianHunter--;
                    if (Node.MonthsUntilNextRogueAsteroidOrThoraxianHunter == 0)
                    {
                        // The asteroid is given to the node owner at a spawn point picked by index
                        // from PotentialPirateSpawnPoints, so the list needs at least one entry.
                        MetaMapNode.CreateNewOnServerOnly(MetaMapNodeType.RogueAsteroid, World.Instance.PotentialPirateSpawnPoints[Configuration.PermanentRandom.Next(0, World.Instance.PotentialPirateSpawnPoints.Count)].ToVector2(), Node.Owner);
                    }
                }
                break;
            case NodeBuildingType.AcutianIndustrialSabotageLaunchpad:
                // Each month, every planet with a different owner that does not share a non-None
                // alliance with this owner loses 1 economic RCI.
                World.Instance.DoForPlanets(delegate (MetaMapNode planet)
                {
                    if (planet.Owner == Node.Owner) return;
                    if (planet.Owner.State.CurrentAlliance != AllianceType.None && planet.Owner.State.CurrentAlliance == Node.Owner.State.CurrentAlliance) return;
                    planet.ShiftRCIValue(RCIBarType.Economic, -1);
                });
                break;
            case NodeBuildingType.WirelessCommunicationsInfrastructure:
                // Fires in months whose number divides by 20, such as 20, 40 and 60.
                if (Month % 20 == 0) //any month (but do it at regular intervals so the player has some idea of what's happening)
                {
                    Node.ShiftRCIValue(RCIBarType.PublicOrder, 1);
                }
                break;
            case NodeBuildingType.SpaceJunkCleaner:
                if (Node.SpaceJunkBuildup > 50)
                {
                    // Removal is one unit per 500 of buildup, rounded up and capped at 5: 60
                    // removes 1, 1200 removes 3, and 3000 would give 6 but is capped to 5. At 50
                    // or below nothing is removed.
                    int reduceAmount = Mathf.CeilToInt(Node.SpaceJunkBuildup / 500f); //ie, the more junk, the faster the foster
                    if (reduceAmount > 5) reduceAmount = 5;
                    Node.SpaceJunkBuildup -= reduceAmount;
                }
                break;
        }
    }
    /// <summary>
    /// Applies the influence and RCI effects of losing Quantity buildings. DoPredictionOnly is
    /// passed on to ShiftInfluence and ShiftRCIValue, but LastDateSabotaged is written either way.
    /// </summary>
    public void DoSabotageConsequences(MetaMapNode Node, bool FromPlayerSabotage, bool DoPredictionOnly, int Quantity)
    {
        Node.LastDateSabotaged = (float)World.Instance.SolarMonths;
        if (FromPlayerSabotage)
        {
            // Acutian industry buildings use chance rolls scaled by the node's industry value
            // instead of the flat influence loss.
            if (RelatedAcutianIndustry != AcutianIndustryType.None)
            {
                float industryValue = Node.GetAcutianIndustryValue(RelatedAcutianIndustry);
                // First roll: a Next(0, 100) result at or below the industry value lets any
                // influence effect happen, so higher values make effects likelier.
                if (Configuration.PermanentRandom.Next(0, 100) <= industryValue)
                {
                    if (Node.GetHasAcutianCEOForIndustry(RelatedAcutianIndustry))
                    {
                        // With a CEO present, a roll below 75% of the value shifts ActsOfTerrorism
                        // by the value over 10, rounded up, per building; a value of 45 gives 5.
                        if (Configuration.PermanentRandom.Next(0, 100) < (industryValue * 0.75f))
                        {
                            int influenceChange = Mathf.CeilToInt(industryValue / 10) * Quantity; //up to 10
                            Node.Owner.State.ShiftInfluence(InfluenceFactorType.ActsOfTerrorism, influenceChange, DoPredictionOnly);
                            Node.InfluenceChangeFromAcutianBuildingsDestroyed += influenceChange;
                        }
                    }
                    else
                    {
                        // Without a CEO, a roll below 25% of the value gives value/20 rounded up
                        // as ActsOfTerrorism; otherwise a new roll below 15% gives value/25
                        // rounded up as BackhandedDiplomacy. At a value of 45 those are 3 and 2
                        // per building.
                        if (Configuration.PermanentRandom.Next(0, 100) < (industryValue * 0.25f))
                        {
                            int influenceChange = Mathf.CeilToInt(industryValue / 20) * Quantity; //up to 5
                            Node.Owner.State.ShiftInfluence(InfluenceFactorType.ActsOfTerrorism, influenceChange, DoPredictionOnly);
                            Node.InfluenceChangeFromAcutianBuildingsDestroyed += influenceChange;
                        }
                        else if (Configuration.PermanentRandom.Next(0, 100) < (industryValue * 0.15f))
                        {
                            int influenceChange = Mathf.CeilToInt(industryValue / 25) * Quantity; //up to 4
                            Node.Owner.State.ShiftInfluence(InfluenceFactorType.BackhandedDiplomacy, influenceChange, DoPredictionOnly);
                            Node.InfluenceChangeFromAcutianBuildingsDestroyed += influenceChange;
                        }
                    }
                }
            }
            else
            {
                // Other types shift ActsOfTerrorism by the node's influence value times Quantity,
                // so two solar shields sabotaged on a planet where the owner's raw compatibility
                // is below 1 give 200.
                Node.Owner.State.ShiftInfluence(InfluenceFactorType.ActsOfTerrorism, GetInfluenceLostWhenSabotaged(Node) * Quantity, DoPredictionOnly);
            }
        }
        switch (Type)
        {
            case NodeBuildingType.SolarShield:
            case NodeBuildingType.SolettaArray:
                // Where the owner already fits the planet, the solar structures give 40 medical
                // RCI per building instead and return before the usual RCI losses.
                if (Node.Owner.GetRawCompatibility(Node.PlanetTypeData.Type) >= 1f)
                {
                    Node.ShiftRCIValue(RCIBarType.Medical, 40 * Quantity, DoPredictionOnly);
                    //instead of the usual, we simply give small midligable stuff back for the incompatible planet
                    return;
                }
                break;
        }
        // Default loss: each non-zero entry is subtracted times Quantity, so one sabotaged
        // SolarShield removes 50 economic and 50 public order.
        for (RCIBarType i = RCIBarType.Economic; i < RCIBarType.Length; i++) if (RCILostOnSabotage[i] != 0) Node.ShiftRCIValue(i, -RCILostOnSabotage[i] * Quantity, DoPredictionOnly);
    }
    /// <summary>
    /// Influence used for player sabotage; only the solar structures vary it by node.
    /// </summary>
    public int GetInfluenceLostWhenSabotaged(MetaMapNode Node)
    {
        switch (Type)
        {
            case NodeBuildingType.SolarShield:
            case NodeBuildingType.SolettaArray:
                // On a planet the owner already fits, they return -5 instead of the stored 100.
                if (Node.Owner.GetRawCompatibility(Node.PlanetTypeData.Type) >= 1f) return -5;//lower for these
                break;
        }
        return InfluenceLostWhenSabotaged;
    }
    public float GetEffectiveRewardMultiplierPerMonth() //due to the amount of technology the player has, it might be cheaper in terms of resources for the player to build something, so we use this to calc the money that the player pays on each progress month
    {
        // Asks World for the effective months of the player build time, given the player's techs.
        int newTime = World.Instance.GetManufacturingEffectiveMonths(MonthsToBuild_Player, World.Instance.PlayerTechs, RaceType.None);
        // A non-positive time or an unchanged time gives 1; otherwise the result is base months
        // over effective months, so 30 base months cut to 20 gives 1.5.
        if (newTime <= 0 || MonthsToBuild_Player <= 0) return 1;
        if (newTime == MonthsToBuild_Player) return 1;
        return ((float)MonthsToBuild_Player / (float)newTime);
    }
    public int GetEffectiveDispatchDurationToBuild()
    {
        // The same effective months as the reward multiplier uses, returned without the ratio.
        return World.Instance.GetManufacturingEffectiveMonths(MonthsToBuild_Player, World.Instance.PlayerTechs, RaceType.None);
    }
    public float GetExpectedBuildingDispatchDurationWithConstructionWorkers(MetaMapNode Node)
    {
        float dummy;
        // Overload that discards the worker count.
        return GetExpectedBuildingDispatchDurationWithConstructionWorkers(Node, out dummy);
    }
    //this doesn't change the effective turns, really, but just how much work we do contributed from them in terms of pure cash
    public float GetExpectedBuildingDispatchDurationWithConstructionWorkers(MetaMapNode Node, out float NumberOfWorkersThatWouldBeConsumed)
    {
        // Overload that discards the months saved.
        float dummy2;
        return GetExpectedBuildingDispatchDurationWithConstructionWorkers(Node, out NumberOfWorkersThatWouldBeConsumed, out dummy2);
    }
    //this doesn't change the effective turns, really, but just how much work we do contributed from them in terms of pure cash
    public float GetExpectedBuildingDispatchDurationWithConstructionWorkers(MetaMapNode Node, out float NumberOfWorkersThatWouldBeConsumed, out float MonthsThatWouldBeSaved)
    {
        // Remaining months are the effective build time minus this type's partial progress on the
        // node, rounded up: 18 effective months with 5.5 done leave 13.
        float timeWeWouldStillNeed = Mathf.CeilToInt(GetEffectiveDispatchDurationToBuild() - Node.PartialConstructionDispatchProgress[Type]);
        if (timeWeWouldStillNeed > 1) //must have at least one turn left for it to matter
        {
            float timeWeCanActuallyApplyAssistance = timeWeWouldStillNeed - 1; //can't do the last turn, because that is our turn where we actually DO the work itself
            float timeEachWorkerSavesUs = GetMonthsSavedPerConstructionWorker();
            // Each worker saves one month, so the workers needed equal the months that can be
            // assisted; the count is capped at the player's contracted workers.
            float numberOfWorkersWeWouldNeed = timeWeCanActuallyApplyAssistance / timeEachWorkerSavesUs;
            NumberOfWorkersThatWouldBeConsumed = Math.Min(numberOfWorkersWeWouldNeed, World.Instance.PlayerContractedConstructionWorkers);
            MonthsThatWouldBeSaved = NumberOfWorkersThatWouldBeConsumed * timeEachWorkerSavesUs;
            // The saving is capped at the months that can be assisted, so at least one month
            // always remains. With 13 months left and 4 workers, 4 are consumed and 9 months
            // remain; with 20 workers, 12 are consumed and 1 month remains.
            if (MonthsThatWouldBeSaved > timeWeCanActuallyApplyAssistance) MonthsThatWouldBeSaved = timeWeCanActuallyApplyAssistance;
            timeWeWouldStillNeed -= MonthsThatWouldBeSaved;
        }
        else
        {
            // With one month or less left, workers cannot help and none are consumed.
            NumberOfWorkersThatWouldBeConsumed = 0;
            MonthsThatWouldBeSaved = 0;
        }
        return timeWeWouldStillNeed;
    }
    /// <summary>
    /// Fixed at one month per worker; the duration estimate divides and multiplies by this value,
    /// so changing it changes how many workers are consumed.
    /// </summary>
    public static float GetMonthsSavedPerConstructionWorker()
    {
        return 1;//each full turn of work completed with a construction worker saves us exactly one full turn
    }
}
