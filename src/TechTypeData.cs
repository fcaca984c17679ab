using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static data for one technology, built once per enum value by Initialize and read through
/// Lookup: how it is researched, who may research it, what it gives, and its localized Name and
/// Description. The unnamed values below Length are unused slots: deprecated, never researched.
/// </summary>
public class TechTypeData
{
    public readonly TechType Type;
    public readonly string Name = "";
    public readonly string Description = "";

    #region Research
    public readonly TechResearchCategory ResearchCategory = TechResearchCategory.None;
    public readonly TechnologyPriorityType PriorityGroup = TechnologyPriorityType.None;
    public readonly DisplayOnlySortGroup SortGroup = DisplayOnlySortGroup.None;
    public readonly Expansion expansion = Expansion.None;
    /// <summary>
    /// Base months of research, before the science multiplier divides them.
    /// </summary>
    public readonly int MonthsRequiredForDispatchResearch = 24;
    public readonly bool CanBeDirectlyResearched = false;
    public readonly bool RacesWillNotChooseToResearchOnTheirOwn = false;
    public readonly bool IsDeprecated = false;
    /// <summary>
    /// Hidden techs are found (see World.FindHiddenTech), not researched; until then they are left
    /// out of AbsolutelyAll and SortedByGameMode.
    /// </summary>
    public readonly bool HiddenUntilUnlocked = false;
    public readonly float MinYearForResearchStart = 0;
    public readonly int RequiredPreviousTechCount = 0;
    /// <summary>
    /// Every tech that must be known first, prerequisites of prerequisites included.
    /// </summary>
    public readonly List<TechType> AllPrerequisites = new List<TechType>();
    public readonly bool IsBarredFromBetrayalMode = false;
    public readonly bool IsBarredFromInvasionMode = false;
    public readonly bool ShowsInBetrayalModeOnly = false;
    public readonly bool NotRequiredForTechRace = false;
    /// <summary>
    /// Whether knowledge of this tech passes between allied races in the monthly sharing. No tech
    /// clears it.
    /// </summary>
    public readonly bool MayBeSharedOffline = true;
    /// <summary>
    /// None means every race may research the tech; otherwise only this race.
    /// </summary>
    private readonly RaceType OnlyForRace = RaceType.None;
    #endregion

    #region Effects
    public readonly float SpaceCombatAddition = 0;
    public readonly float GroundCombatAddition = 0;
    public readonly float ScientificResearchAddition = 0;
    public readonly float ScienceOutpostBenefitAddition = 0;
    public readonly float ManufacturingSpeedAddition = 0;
    public readonly float OrbitalBombardmentAddition = 0;
    public readonly float BirthRateMultiplier = 1f;
    public readonly float DeathRateMultiplier = 1f;
    public readonly float EquilibriumPopulationModifier = 1f;
    public readonly int MinimumCreditForPlayer = 0;
    public readonly int IncreasesBetrayalControlledRaceArmadaCap = 0;
    public readonly ZenmevelEnumIndexedArray_RCIBarType<float> RCIMonthlyGain = new ZenmevelEnumIndexedArray_RCIBarType<float>( RCIBarType.Length );
    public readonly RCIBarType DoublesPositiveTrends = RCIBarType.None;
    public readonly ZenmevelEnumIndexedArray_RCIBarType<bool> HalvesNegativeTrendsOfThis = new ZenmevelEnumIndexedArray_RCIBarType<bool>( RCIBarType.Length );
    /// <summary>
    /// Null for techs without a combat special.
    /// </summary>
    public readonly TechSpecial specialAbility = null;
    /// <summary>
    /// The ship type whose ships this tech's deals count in combat; None counts none.
    /// </summary>
    public readonly ShipType ExtraShipShapingConstraint = ShipType.None;
    /// <summary>
    /// Indexed by race: what this tech adds to the cost multiplier of deals priced by it for that
    /// race. The deals sum these and floor the sum at 1, so 0 leaves the price alone.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_RaceType<float> CostPerLevelMulitpliers = new ZenmevelEnumIndexedArray_RaceType<float>( RaceType.Length );
    #endregion

    public static readonly TechTypeData[] Lookup = new TechTypeData[(int)TechType.Length];
    /// <summary>
    /// Every tech that is not hidden, in enum order.
    /// </summary>
    public static readonly List<TechTypeData> AbsolutelyAll = new List<TechTypeData>();
    /// <summary>
    /// Indexed by (int)GameModeType: the techs not hidden and not barred from that mode, sorted by
    /// sort group and then name.
    /// </summary>
    public static readonly List<TechTypeData>[] SortedByGameMode = new List<TechTypeData>[(int)GameModeType.Length];
    public static readonly List<TechTypeData> HiddenTechs = new List<TechTypeData>();
    public static readonly List<TechTypeData> RaceSpecialTechs = new List<TechTypeData>();
    private static bool HasInitialized = false;
    /// <summary>
    /// Runs once. Needs Language.Current; later calls do nothing.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;

        for ( GameModeType mode = GameModeType.None; mode < GameModeType.Length; mode++ )
            SortedByGameMode[(int)mode] = new List<TechTypeData>();
        for ( TechType type = TechType.None; type < TechType.Length; type++ )
        {
            TechTypeData data = new TechTypeData( type );
            Lookup[(int)type] = data;
            if ( type == TechType.None || data.IsDeprecated )
                continue;
            if ( data.ResearchCategory == TechResearchCategory.RaceSpecials )
                RaceSpecialTechs.Add( data );
            if ( data.HiddenUntilUnlocked )
                HiddenTechs.Add( data );
            else
                AddToShownLists( data );
        }
    }

    private static void AddToShownLists( TechTypeData data )
    {
        if ( !AbsolutelyAll.Contains( data ) )
            AbsolutelyAll.Add( data );
        for ( GameModeType mode = GameModeType.None; mode < GameModeType.Length; mode++ )
        {
            if ( !data.GetIsAllowedInGameMode( mode ) )
                continue;
            List<TechTypeData> list = SortedByGameMode[(int)mode];
            if ( list.Contains( data ) )
                continue;
            list.Add( data );
            list.Sort( delegate ( TechTypeData Left, TechTypeData Right )
            {
                int bySortGroup = Left.SortGroup.CompareTo( Right.SortGroup );
                if ( bySortGroup != 0 )
                    return bySortGroup;
                return string.Compare( Left.Name, Right.Name );
            } );
        }
    }

    private bool GetIsAllowedInGameMode( GameModeType Mode )
    {
        if ( this.IsBarredFromBetrayalMode && Mode == GameModeType.Betrayal_EXP1 )
            return false;
        if ( this.IsBarredFromInvasionMode && Mode == GameModeType.Invasion_EXP1 )
            return false;
        if ( this.ShowsInBetrayalModeOnly && Mode != GameModeType.Betrayal_EXP1 )
            return false;
        return true;
    }

    public TechTypeData( TechType Type )
    {
        this.Type = Type;

        bool proceed = true;
        switch ( this.Type )
        {
            case TechType.None:
                proceed = false;
                break;
            // These techs give their building, or act through a rule of their own.
            case TechType.SolettaArray:
            case TechType.AutomatedPersonalVehicles:
            case TechType.DrugRehabilitationProgram:
            case TechType.EcologicalEngineering:
            case TechType.PassificationGas:
            case TechType.PlanetCoreCooling:
            case TechType.PressureDoors:
            case TechType.SaferNuclearPowerGeneration:
            case TechType.SolarShield:
            case TechType.SpaceJunkCleaning:
            case TechType.VirtualReality:
                ResearchCategory = TechResearchCategory.Normal;
                CanBeDirectlyResearched = true;
                break;
            // Their buildings (meat vats, compact housing) grow the population.
            case TechType.LabgrownMeat:
            case TechType.MoreCompactLivingQuarters:
                ResearchCategory = TechResearchCategory.Normal;
                CanBeDirectlyResearched = true;
                PriorityGroup = TechnologyPriorityType.PopulationGrowth;
                break;
            case TechType.GeneSplicing:
            case TechType.SuperSplicing:
                ResearchCategory = TechResearchCategory.Normal;
                CanBeDirectlyResearched = true;
                PriorityGroup = TechnologyPriorityType.PopulationGrowth;
                BirthRateMultiplier = 1.2f;
                if ( this.Type == TechType.SuperSplicing )
                    AllPrerequisites.Add( TechType.GeneSplicing );
                break;
            case TechType.IndustrialAutomation:
            case TechType.IndustrialTractorBeams:
            case TechType.SpaceElevator:
                ResearchCategory = TechResearchCategory.Normal;
                CanBeDirectlyResearched = true;
                PriorityGroup = TechnologyPriorityType.Manufacturing;
                ManufacturingSpeedAddition = 0.2f;
                break;
            // Their buildings defend a planet against invaders, ships in orbit or bombs.
            case TechType.BombShelter:
            case TechType.PlanetaryIonCannon:
            case TechType.UndergroundTunnels:
                ResearchCategory = TechResearchCategory.Normal;
                CanBeDirectlyResearched = true;
                PriorityGroup = TechnologyPriorityType.GroundMilitaryAndOrbitalBombardment;
                break;
            case TechType.AntiGravSuit:
            case TechType.PersonalJetPacks:
            case TechType.WarzoneGroundWeaponry:
                ResearchCategory = TechResearchCategory.Normal;
                CanBeDirectlyResearched = true;
                PriorityGroup = TechnologyPriorityType.GroundMilitaryAndOrbitalBombardment;
                GroundCombatAddition = 0.5f;
                break;
            // The bombardment addition counts as the power of half a full armada in orbit.
            case TechType.Firebombs:
            case TechType.GroundShockBombs:
            case TechType.HighAltitudeAreaExplosives:
                ResearchCategory = TechResearchCategory.BombingUpgrades;
                CanBeDirectlyResearched = true;
                PriorityGroup = TechnologyPriorityType.GroundMilitaryAndOrbitalBombardment;
                OrbitalBombardmentAddition = 50;
                break;
            // The space combat techs: each special's value is read by its rule in combat (the
            // missile jamming and the shields read it unchecked), and its autoresolve boost counts
            // in fights resolved off screen. The value is turns of missile jamming at a fight's
            // start for the first two; the share of its maximum hull that an undamaged ship repairs
            // each turn for the repair techs; for PhotonMechanics, lasers put half as much again of
            // what passes the shields onto the hull; for the rest, the share the tech adds to a
            // ship's speed, turning, shield recharge, gravity damage, gravity or laser range, shot
            // speed or shields, or takes from the hull damage of ballistic and flak shots.
            case TechType.AntiMeteorSystem:
            case TechType.AnticipatoryCombat:
            case TechType.NanoRepairBots:
            case TechType.WeldingDrones:
            case TechType.PhotonMechanics:
            case TechType.BeamRifles:
            case TechType.GravitonGun:
            case TechType.GravityManipulation:
            case TechType.HardenedHullArmor:
            case TechType.MatterTransmission:
            case TechType.NonLinearMathematics:
            case TechType.NuclearFusion:
            case TechType.QuantumPower:
            case TechType.RegionalBlastShield:
                ResearchCategory = TechResearchCategory.SpaceCombat;
                CanBeDirectlyResearched = true;
                PriorityGroup = TechnologyPriorityType.SpaceMilitaryPower;
                SpaceCombatAddition = 0.2f;
                float specialValue = this.Type == TechType.AntiMeteorSystem || this.Type == TechType.AnticipatoryCombat ? 5 :
                    this.Type == TechType.NanoRepairBots || this.Type == TechType.WeldingDrones ? 0.02f : this.Type == TechType.PhotonMechanics ? 0.5f : 0.2f;
                specialAbility = new TechSpecial( Language.Current.GetValue( "TechType_Special_" + this.Type ), specialValue, 0.1f, Expansion.None );
                break;
            // The race specials of the second expansion go to their race on their own; their sort
            // group is that race's group, which is how World maps them back to the race.
            case TechType.Exp2_Acutian_BullMarket:
            case TechType.Exp2_Acutian_FavorableTradeDeal:
                ResearchCategory = TechResearchCategory.RaceSpecials;
                SortGroup = DisplayOnlySortGroup.AcutianEcon;
                OnlyForRace = RaceType.Acutian;
                RacesWillNotChooseToResearchOnTheirOwn = true;
                expansion = Expansion.LostTechnologies;
                break;
            case TechType.Exp2_Andor_AndorianEfficiency:
            case TechType.Exp2_Andor_RedundantSafety:
            case TechType.Exp2_Andor_ConsortiumIndustriousness:
                ResearchCategory = TechResearchCategory.RaceSpecials;
                SortGroup = DisplayOnlySortGroup.AndorEfficiency;
                OnlyForRace = RaceType.Andor;
                RacesWillNotChooseToResearchOnTheirOwn = true;
                expansion = Expansion.LostTechnologies;
                // Redundant safety acts through a rule of its own; the other two speed the
                // manufacturing of the Andors and of their allies.
                if ( this.Type != TechType.Exp2_Andor_RedundantSafety )
                    ManufacturingSpeedAddition = 0.2f;
                break;
            case TechType.Exp2_Skylaxian_Conviction:
                ResearchCategory = TechResearchCategory.RaceSpecials;
                SortGroup = DisplayOnlySortGroup.SkylaxianMorals;
                OnlyForRace = RaceType.Skylaxian;
                RacesWillNotChooseToResearchOnTheirOwn = true;
                expansion = Expansion.LostTechnologies;
                break;
            // The Hydral techs are relics the player finds; only the player's techs are read for
            // them.
            case TechType.Exp2_Hydral_ContractNegotiation:
            case TechType.Exp2_Hydral_EscapePod:
            case TechType.Exp2_Hydral_Moxie:
            case TechType.Exp2_Hydral_ResourceDiversion:
                ResearchCategory = TechResearchCategory.Normal;
                SortGroup = DisplayOnlySortGroup.HydralRelic;
                HiddenUntilUnlocked = true;
                RacesWillNotChooseToResearchOnTheirOwn = true;
                expansion = Expansion.LostTechnologies;
                break;
            // Each disease's vaccine, its PreventedBy: a race gains it from an outbreak's vaccine
            // event, the player's vaccine deals or another race, never by research of its own.
            case TechType.Vaccine_MaggotPox:
            case TechType.Vaccine_Teethworms:
            case TechType.Vaccine_BlackBubbles:
            case TechType.Vaccine_Redrash:
            case TechType.Vaccine_PlumpingTubers:
            case TechType.Vaccine_i42:
            case TechType.Vaccine_LxA:
            case TechType.Vaccine_Adai4870:
            case TechType.Vaccine_TheFuzz:
                ResearchCategory = TechResearchCategory.Normal;
                SortGroup = DisplayOnlySortGroup.Vaccines;
                RacesWillNotChooseToResearchOnTheirOwn = true;
                break;
            default:
                // An unnamed value below Length is an unused slot.
                if ( Enum.IsDefined( typeof( TechType ), this.Type ) )
                    throw new Exception( "TechTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
                IsDeprecated = true;
                RacesWillNotChooseToResearchOnTheirOwn = true;
                proceed = false;
                break;
        }

        if ( proceed )
        {
            Name = Language.Current.GetValue( "TechType_Name_" + this.Type );
            Description = Language.Current.GetValue( "TechType_Desc_" + this.Type );
        }
    }

    #region Eligibility
    /// <summary>
    /// RaceType.None stands for the player.
    /// </summary>
    public bool GetIsRaceEligible( RaceType Race )
    {
        if ( this.IsDeprecated || this.Type == TechType.None )
            return false;
        if ( this.OnlyForRace != RaceType.None && this.OnlyForRace != Race )
            return false;
        return true;
    }

    /// <summary>
    /// Whether the race could ever come to know this tech, whatever it knows now. With
    /// IsGainedWithoutResearch (gifts, theft) a tech that cannot be researched directly still
    /// counts.
    /// </summary>
    public bool GetMayEverBeResearchedBy( RaceState Race, bool IsGainedWithoutResearch )
    {
        if ( !GetIsRaceEligible( Race.TypeData.Type ) )
            return false;
        if ( !World.Instance.GetIsExpansionEnabled( this.expansion ) )
            return false;
        if ( !GetIsAllowedInGameMode( World.Instance.GameMode ) )
            return false;
        if ( !IsGainedWithoutResearch && !this.CanBeDirectlyResearched )
            return false;
        return true;
    }

    public bool GetDoesPlayerHavePrerequisites()
    {
        for ( int i = 0; i < this.AllPrerequisites.Count; i++ )
        {
            if ( !World.Instance.PlayerTechs[this.AllPrerequisites[i]] )
                return false;
        }
        if ( this.RequiredPreviousTechCount > World.Instance.GetNumberOfPlayerTechs() )
            return false;
        return true;
    }

    private bool GetDoesRaceHavePrerequisites( RaceState Race )
    {
        for ( int i = 0; i < this.AllPrerequisites.Count; i++ )
        {
            if ( !Race.ResearchedTechs[this.AllPrerequisites[i]] )
                return false;
        }
        return true;
    }

    public List<AbilityUseResultType> CheckForInvalidatingReasonsForDirectResearchBy( RaceState Race, bool IsGainedWithoutResearch, TechResearchKind Kind )
    {
        return CheckForInvalidatingReasonsForDirectResearchBy( Race, IsGainedWithoutResearch, Kind, false );
    }
    private static readonly List<AbilityUseResultType> tempStatic_CheckForInvalidatingReasons = new List<AbilityUseResultType>();
    /// <summary>
    /// Lists every reason the tech cannot be researched the given way right now; empty means it
    /// can. IsGainedWithoutResearch skips the research-only checks (direct research and start
    /// year), for gifts and theft. IgnorePlayerRequirements skips the player's prerequisites.
    /// Returns a shared list that the next call overwrites.
    /// </summary>
    public List<AbilityUseResultType> CheckForInvalidatingReasonsForDirectResearchBy( RaceState Race, bool IsGainedWithoutResearch, TechResearchKind Kind, bool IgnorePlayerRequirements )
    {
        List<AbilityUseResultType> list = tempStatic_CheckForInvalidatingReasons;
        list.Clear();

        if ( !IsGainedWithoutResearch )
        {
            if ( !this.CanBeDirectlyResearched )
                list.Add( AbilityUseResultType.CV_TechCannotBeDirectlyResearched );
            if ( this.MinYearForResearchStart > Configuration.GetYearsForSolarMonths( World.Instance.SolarMonths ) )
                list.Add( AbilityUseResultType.CV_TechCannotBeResearchedUntilLaterSolarYear );
        }
        if ( World.Instance.GameMode == GameModeType.Betrayal_EXP1 && this.IsBarredFromBetrayalMode )
            list.Add( AbilityUseResultType.CV_TechBarredFromBetrayalMode );
        if ( World.Instance.GameMode == GameModeType.Invasion_EXP1 && this.IsBarredFromInvasionMode )
            list.Add( AbilityUseResultType.CV_TechBarredFromInvasionMode );
        if ( this.ShowsInBetrayalModeOnly && !Race.IsBetrayalControlledRace )
            list.Add( AbilityUseResultType.CV_TechRequiresBetrayalControlledRace );

        bool raceTakesPart = Kind != TechResearchKind.PlayerAlone;
        bool playerTakesPart = Kind != TechResearchKind.RaceAlone && !IgnorePlayerRequirements;
        if ( raceTakesPart && !GetIsRaceEligible( Race.TypeData.Type ) )
            list.Add( AbilityUseResultType.CV_TechNotValidForThisRace );
        switch ( Kind )
        {
            case TechResearchKind.PlayerLearningFromRace:
                // The race teaches what it knows, so its prerequisites are already met.
                if ( !Race.ResearchedTechs[this.Type] )
                    list.Add( AbilityUseResultType.CV_TechNotHeldByRaceBlocking );
                break;
            case TechResearchKind.PlayerAlone:
                if ( Race.ResearchedTechs[this.Type] )
                    list.Add( AbilityUseResultType.CV_TechAlreadyHeldByRaceNotBlocking );
                break;
            default:
                if ( Race.ResearchedTechs[this.Type] )
                    list.Add( AbilityUseResultType.CV_TechAlreadyHeldByRaceBlocking );
                if ( !GetDoesRaceHavePrerequisites( Race ) )
                    list.Add( AbilityUseResultType.CV_TechMissingPrerequisite_Race );
                if ( this.RequiredPreviousTechCount > Race.GetNumberOfResearchedTechs() )
                    list.Add( AbilityUseResultType.CV_TechRequiresPreviousTechCount_Race );
                break;
        }
        if ( playerTakesPart )
        {
            for ( int i = 0; i < this.AllPrerequisites.Count; i++ )
            {
                if ( World.Instance.PlayerTechs[this.AllPrerequisites[i]] )
                    continue;
                list.Add( AbilityUseResultType.CV_TechMissingPrerequisite_Player );
                break;
            }
            if ( this.RequiredPreviousTechCount > World.Instance.GetNumberOfPlayerTechs() )
                list.Add( AbilityUseResultType.CV_TechRequiresPreviousTechCount_Player );
        }
        return list;
    }

    /// <summary>
    /// The prerequisites the race does not know yet, in the order they are listed; the out value
    /// is how many there are.
    /// </summary>
    public List<TechType> GetAllPrereqsNeededBy( RaceState Race, out int CountOfPrereqsNeeded )
    {
        List<TechType> result = new List<TechType>();
        for ( int i = 0; i < this.AllPrerequisites.Count; i++ )
        {
            if ( Race.ResearchedTechs[this.AllPrerequisites[i]] )
                continue;
            result.Add( this.AllPrerequisites[i] );
        }
        CountOfPrereqsNeeded = result.Count;
        return result;
    }
    #endregion

    #region Dispatch durations
    /// <summary>
    /// Ratio of nominal research months to months after the player's science techs, as
    /// NodeBuildingTypeData does for building. The result is 1 when either value is 0 or less, or
    /// when they are equal.
    /// </summary>
    public float GetEffectiveRewardMultiplierPerMonth()
    {
        int newTime = World.Instance.GetScienceEffectiveMonths( MonthsRequiredForDispatchResearch, World.Instance.PlayerTechs, RaceType.None );
        if ( newTime <= 0 || MonthsRequiredForDispatchResearch <= 0 ) return 1;
        if ( newTime == MonthsRequiredForDispatchResearch ) return 1;
        return ( (float)MonthsRequiredForDispatchResearch / (float)newTime );
    }

    /// <summary>
    /// Research months with the player's techs at the given race's science rate. The node type
    /// does not change the result.
    /// </summary>
    public float GetEffectiveDispatchDurationToResearchWithRace( RaceType Race, MetaMapNodeType NodeType )
    {
        return GetEffectiveDispatchDurationToResearchWithRace( Race, NodeType, null );
    }
    public float GetEffectiveDispatchDurationToResearchWithRace( RaceType Race, MetaMapNodeType NodeType, ZenmevelCharacterBuffer LogTarget )
    {
        return World.Instance.GetScienceEffectiveMonths( MonthsRequiredForDispatchResearch, World.Instance.PlayerTechs, Race, LogTarget );
    }

    public float GetExpectedTechDispatchDurationWithScientists( RaceType Race, MetaMapNodeType NodeType )
    {
        return GetExpectedTechDispatchDurationWithScientists( Race, NodeType, null );
    }
    public float GetExpectedTechDispatchDurationWithScientists( RaceType Race, MetaMapNodeType NodeType, ZenmevelCharacterBuffer LogTarget )
    {
        float dummy, dummy2;
        return GetExpectedTechDispatchDurationWithScientists( Race, NodeType, out dummy, out dummy2, LogTarget );
    }
    public float GetExpectedTechDispatchDurationWithScientists( RaceType Race, MetaMapNodeType NodeType, out float NumberOfScientistsThatWouldBeConsumed )
    {
        float dummy2;
        return GetExpectedTechDispatchDurationWithScientists( Race, NodeType, out NumberOfScientistsThatWouldBeConsumed, out dummy2, null );
    }
    public float GetExpectedTechDispatchDurationWithScientists( RaceType Race, MetaMapNodeType NodeType, out float NumberOfScientistsThatWouldBeConsumed, out float MonthsThatWouldBeSaved )
    {
        return GetExpectedTechDispatchDurationWithScientists( Race, NodeType, out NumberOfScientistsThatWouldBeConsumed, out MonthsThatWouldBeSaved, null );
    }
    /// <summary>
    /// Months still needed, after the shared partial progress and the contracted scientists, as
    /// NodeBuildingTypeData does with construction workers: each scientist saves
    /// GetMonthsSavedPerScientist months, but never on the last month.
    /// </summary>
    public float GetExpectedTechDispatchDurationWithScientists( RaceType Race, MetaMapNodeType NodeType, out float NumberOfScientistsThatWouldBeConsumed, out float MonthsThatWouldBeSaved, ZenmevelCharacterBuffer LogTarget )
    {
        float timeWeWouldStillNeed = Mathf.CeilToInt( GetEffectiveDispatchDurationToResearchWithRace( Race, NodeType, LogTarget ) - World.Instance.PartialTechDispatchProgress[Type] );
        if ( timeWeWouldStillNeed > 1 )
        {
            float timeWeCanActuallyApplyAssistance = timeWeWouldStillNeed - 1;
            float timeEachScientistSavesUs = GetMonthsSavedPerScientist();
            float numberOfScientistsWeWouldNeed = timeWeCanActuallyApplyAssistance / timeEachScientistSavesUs;
            NumberOfScientistsThatWouldBeConsumed = Math.Min( numberOfScientistsWeWouldNeed, World.Instance.PlayerContractedScientists );
            MonthsThatWouldBeSaved = NumberOfScientistsThatWouldBeConsumed * timeEachScientistSavesUs;
            if ( MonthsThatWouldBeSaved > timeWeCanActuallyApplyAssistance ) MonthsThatWouldBeSaved = timeWeCanActuallyApplyAssistance;
            timeWeWouldStillNeed -= MonthsThatWouldBeSaved;
        }
        else
        {
            NumberOfScientistsThatWouldBeConsumed = 0;
            MonthsThatWouldBeSaved = 0;
        }
        return timeWeWouldStillNeed;
    }

    /// <summary>
    /// The scientist maths above divides by this value, so it must stay non-zero.
    /// </summary>
    public static float GetMonthsSavedPerScientist()
    {
        return 1;
    }
    #endregion

    #region Hidden techs
    /// <summary>
    /// Puts a found hidden tech back into AbsolutelyAll and SortedByGameMode.
    /// </summary>
    public static void RevealHiddenTech( TechType Tech )
    {
        AddToShownLists( Tech.GetData() );
    }

    /// <summary>
    /// Gives a hidden tech to a race, or to the player for RaceType.None, and reveals it.
    /// </summary>
    public static void UnlockHiddenTechForRace( RaceType Race, TechType Tech )
    {
        HiddenTechs.Remove( Tech.GetData() );
        RevealHiddenTech( Tech );
        if ( Race == RaceType.None )
        {
            World.Instance.PlayerTechs[Tech] = true;
            RaceType.None.GetData().State.RecalculateHullAndShieldMultipliers( false );
        }
        else
            Race.GetData().State.UnlockTech( Tech );
    }
    #endregion

    /// <summary>
    /// No tech has monthly planet logic of its own; the monthly RCI gains are applied by the
    /// caller.
    /// </summary>
    public void DoTechMonthLogic( MetaMapNode Node, int Month )
    {
    }
}
