using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static data for one race, built once per enum value by Initialize and read through Lookup:
/// its names and images, how it grows, fights, researches and behaves, and the link to its
/// current RaceState. RaceType.None stands for the player: it has names and a state but no images.
/// Where nothing in the game says a race's value, every race gets the same plain one, chosen so
/// that the rule reading it acts.
/// </summary>
public class RaceTypeData
{
    public readonly RaceType Type;

    #region Names and looks
    public readonly string Name = "";
    public readonly string NamePlural = "";
    public readonly string NamePosessive = "";
    /// <summary>
    /// The race's own name, also where Name is used for another side.
    /// </summary>
    public readonly string BaseName = "";
    public readonly string BaseNamePlural = "";
    public readonly string Description = "";
    public readonly string ShipNamePrefixAcronym = "";
    /// <summary>
    /// The colour tag put before the race's name in text; text after it is closed with white.
    /// </summary>
    public readonly string ColorHex = "[#ffffff]";
    public readonly Color Color = ColorMath.White;
    public readonly float ShipHueShift = 0f;
    public readonly GameImage Icon;
    public readonly GameImage BaseIcon;
    public readonly GameImage Portrait;
    /// <summary>
    /// Null for the player, whose window uses the Hydral half background instead.
    /// </summary>
    public readonly GameImage HalfBackground;
    public readonly GameImage BackgroundImage;
    /// <summary>
    /// Drawn under the race's panel in the Federation window.
    /// </summary>
    public readonly GameImage FederationUnderlay;
    public readonly MusicType MusicType = MusicType.None;
    /// <summary>
    /// Name parts for GenerateNewName, read from the Configuration folder. The races that build
    /// names from them need at least two distinct first parts.
    /// </summary>
    public readonly List<string> FirstNamePartList = new List<string>();
    public readonly List<string> SecondNamePartList = new List<string>();
    /// <summary>
    /// Set by ShipTypeData.Initialize to the race's player flagship type.
    /// </summary>
    public ShipType ShipForFlagshipDisplay = ShipType.None;
    public readonly ShipType SpyProbeType = ShipType.None;
    #endregion

    #region Politics
    /// <summary>
    /// The political deal categories of the contracts this race may offer; built from
    /// ContractTypeData, which is initialized first.
    /// </summary>
    public readonly List<ContractCategory> PoliticalDealCategories = new List<ContractCategory>();
    /// <summary>
    /// Indexed by (int)RaceType of a Federation member: extra influence this race needs to join.
    /// </summary>
    public readonly int[] InfluenceAdjustmentsToJoiningFedBasedOnOtherRacesInFed = new int[(int)RaceType.Length];
    /// <summary>
    /// Indexed by (int)RaceType of the race granted spacefaring: influence this race shifts over it.
    /// </summary>
    public readonly float[] AngerAtGrantingSpacefaringToOtherRacesByRace = new float[(int)RaceType.Length];
    public readonly int InfluenceRequiredToLearnTechnologyFrom = 0;
    public readonly int BetrayalFromWithinAmount = 10;
    public readonly int FederationPointsGainedPerMonthAfterSpacefaring = 1;
    public readonly int CreditIncreasePerTechTheft = 50;
    public readonly int BaseChanceOfFallingForFalseEvidenceOfConspiracies = 50;
    public readonly int AmountOfReductionOfFallingForFalseEvidenceOfConspiraciesAfterAttempt = 25;
    public readonly float MonthlyReductionOfReductionOfFallingForFalseEvidenceOfConspiracies = 10;
    public readonly int MinimumRacesToLike = 1;
    public readonly int MaximumRacesToLike = 3;
    public readonly int MinimumStartingAttitudeTowardsLike = 25;
    public readonly int MaximumStartingAttitudeTowardsLike = 75;
    public readonly int MinimumStartingAttitudeTowardsDislike = 25;
    public readonly int MaximumStartingAttitudeTowardsDislike = 75;
    public readonly bool IsHonorable = false;
    public readonly bool IsWarlikeRace = false;
    public readonly bool IsNotPiratical = false;
    public readonly bool IsAntiTrade = false;
    public readonly bool InvertedPity = false;
    public readonly bool NobodyPitiesMe = false;
    public readonly bool IsSusceptibleToSofteningByRacesLikingUs = false;
    public readonly bool ImmuneToAFA = false;
    public readonly NodeBuildingType ScaredOfFederationBuilding = NodeBuildingType.None;
    public readonly bool IsMajorNeutralRace = false;
    public readonly bool SuppressesBarbarianBehavior = false;
    public readonly bool LikesAndor = false;
    public readonly bool DoesNotMindAtAll = false;
    public readonly bool IsUnintimidatable = false;
    #endregion

    #region Population and economy
    /// <summary>
    /// Chances in percent that a crowded race stays at equilibrium or falls into internal war;
    /// the rest become warlike.
    /// </summary>
    public readonly int ChanceToStayAtEquilibrium = 30;
    public readonly int ChanceToInternalWar = 20;
    public readonly float EquilibriumPopulationDensity = 1f;
    /// <summary>
    /// Starting population is capped at half the planet's equilibrium, so these start every
    /// planet at that cap.
    /// </summary>
    public readonly int MinimumStartingPopulation = 1000000;
    public readonly int MaximumStartingPopulation = 1000000;
    public readonly float MinimumBirthRate = 0f;
    public readonly float MaximumBirthRate = 500f;
    public readonly float MinimumDeathRate = 10f;
    public readonly float MaximumDeathRate = 50f;
    public readonly bool IsRobotic = false;
    /// <summary>
    /// How well the race lives on each planet type, read by GetRawCompatibility; 1 is plainly
    /// compatible. The same for every race: the living worlds, where the plant and wildlife events
    /// happen, suit a race best (1.3); the hot worlds that the Solar Shield is built for and the
    /// cold ones that the Soletta Array is built for suit it worst (0.6).
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_PlanetType<float> Compatibility = new ZenmevelEnumIndexedArray_PlanetType<float>( PlanetType.Length );
    public readonly bool IsImmuneToDiseases = false;
    public readonly float ManufacturingSpeed = 1f;
    public readonly float MiningSpeed = 1f;
    public readonly float SmugglerProductionMultiplier = 1f;
    public readonly float SpyDroneProductionMultiplier = 1f;
    public readonly float TechnicalProwessMultiplier = 1f;
    /// <summary>
    /// The race's science multiplier starts from the skill rolled between these, around the 9.6
    /// that GetScienceMultiplier gives when there is no race, so each race learns techs of its own
    /// within a few years, some faster than others.
    /// </summary>
    public readonly float MinTechnicalStartingSkill = 7.2f;
    public readonly float MaxTechnicalStartingSkill = 12f;
    /// <summary>
    /// The upper bound is exclusive: a race starts with 2 to 5 techs.
    /// </summary>
    public readonly int MinStartingTechs = 2;
    public readonly int MaxStartingTechs = 6;
    public readonly NodeBuildingType TerraformingKit = NodeBuildingType.None;
    public readonly List<RCIBarType> BaseRCIImmuneToNegative = new List<RCIBarType>();
    public readonly List<RCIBarType> BaseRCIImmuneToPositive = new List<RCIBarType>();
    public readonly int DesiredMilitaryOutposts = 1;
    public readonly int DesiredScienceOutposts = 1;
    public readonly int DesiredManufacturingOutposts = 1;
    /// <summary>
    /// A missing desired outpost weighs this much against the 1 of an outpost type not wanted.
    /// </summary>
    public readonly int DesiredMilitaryOutpostsMultiplier = 30;
    public readonly int DesiredScienceOutpostsMultiplier = 30;
    public readonly int DesiredManufacturingOutpostsMultiplier = 30;
    #endregion

    #region Military
    /// <summary>
    /// The armada cap is rolled between these; this high it leaves the population rule to decide.
    /// </summary>
    public readonly int MinimumMaxArmadas = 10000;
    public readonly int MaximumMaxArmadas = 10000;
    public readonly float PopulationUnitsRequiredToSupportOneArmada = 12f;
    public readonly float SpaceCombatMultiplier = 1f;
    public readonly float SpaceCombatStartingSkill = 1f;
    public readonly float GroundCombatMultiplier = 1f;
    public readonly float GroundCombatStartingSkill = 1f;
    public readonly float BombingSpeedMultiplier = 1f;
    public readonly float CowardiceMultiplier = 1f;
    public readonly float DesiredGroundSoldierPercentage = 0.1f;
    public readonly float PrisonerTakingRatio = 1f;
    public readonly float SkirmisherAndPirateFrequencyMultiplier = 1f;
    /// <summary>
    /// A planet whose population is at or below this may surrender to its attacker.
    /// </summary>
    public readonly int SurrenderThreshold = 5;
    /// <summary>
    /// Scales the race's own power: a target stronger than this share of it is skipped.
    /// </summary>
    public readonly float AttacksOfOpportunity_MustOutnumberBy = 0.5f;
    public readonly int AttacksOfOpportunity_AttitudeCannotBeHigherThan = 0;
    public readonly int DesiredAttackSquadronsAgainstPlayer = 3;
    public readonly int DesiredAttackSquadronsAgainstOtherEnemies = 2;
    public readonly int MinimumSquadronAttackThreshold = 0;
    public readonly int MaximumSquadronAttackThreshold = 0;
    public readonly bool NeverRaid = false;
    public readonly bool NeverAllowsSurrender = false;
    public readonly bool DoesTruceInsteadOfSurrender = false;
    public readonly bool WillNotCapturePlanets = false;
    public readonly bool WillAttackCriticallyWeakPlanets = false;
    public readonly bool UsesPodsAsDirectAttack = false;
    public readonly bool FlocksGoOnAttackIfFiredUpon = false;
    /// <summary>
    /// Chances out of 1000 per check that one prisoner of this race escapes or dies.
    /// </summary>
    public readonly int ChanceOutOf1000OfPOWEscape = 50;
    public readonly int ChanceOutOf1000OfPOWDying = 20;
    #endregion

    /// <summary>
    /// The race's state in the current game, kept in World.Races; the player's (None) is kept in
    /// World.PlayerState instead. A race without one gets a new state there on first use.
    /// </summary>
    public RaceState State
    {
        get
        {
            RaceState state = GetStateButDoNotCreate();
            if ( state == null )
            {
                state = RaceState.Create( this );
                if ( this.Type == RaceType.None )
                    World.Instance.PlayerState = state;
                else
                    World.Instance.Races.Add( state );
            }
            return state;
        }
    }

    /// <summary>
    /// The race's state in the current game, or null when it has none yet.
    /// </summary>
    public RaceState GetStateButDoNotCreate()
    {
        if ( this.Type == RaceType.None )
            return World.Instance.PlayerState;
        List<RaceState> races = World.Instance.Races;
        for ( int i = 0; i < races.Count; i++ )
        {
            if ( races[i].TypeData == this )
                return races[i];
        }
        return null;
    }

    /// <summary>
    /// Races have no difficulty of their own; this is the game's strategic difficulty.
    /// </summary>
    public StrategicDifficultyType DifficultyLevel
    {
        get { return World.Instance.DifficultyStrategic.Difficulty; }
    }

    /// <summary>
    /// The flagship the player starts with when playing this race.
    /// </summary>
    public ShipType GetRacialFlagshipTypeForPlayer()
    {
        return this.ShipForFlagshipDisplay;
    }

    public static readonly RaceTypeData[] Lookup = new RaceTypeData[(int)RaceType.Length];
    /// <summary>
    /// Every entry of Lookup, None included, in enum order.
    /// </summary>
    public static readonly List<RaceTypeData> List = new List<RaceTypeData>();
    private static bool HasInitialized = false;
    /// <summary>
    /// Runs once, after ContractTypeData.Initialize; later calls do nothing.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;

        for ( RaceType i = RaceType.None; i < RaceType.Length; i++ )
        {
            Lookup[(int)i] = new RaceTypeData( i );
            List.Add( Lookup[(int)i] );
        }
    }

    public RaceTypeData( RaceType Type )
    {
        this.Type = Type;

        bool isRace = true;
        switch ( this.Type )
        {
            case RaceType.None:
                isRace = false;
                break;
            case RaceType.Acutian:
                MusicType = MusicType.Acutians;
                TerraformingKit = NodeBuildingType.TerraformingKit_Acutian;
                SpyProbeType = ShipType.SpyProbe_Acutian;
                ScaredOfFederationBuilding = NodeBuildingType.AcutianWarFactory;
                // The Andor deals for "the other robotic race" require the Acutians alive.
                IsRobotic = true;
                break;
            case RaceType.Andor:
                MusicType = MusicType.Andors;
                TerraformingKit = NodeBuildingType.TerraformingKit_Andor;
                SpyProbeType = ShipType.SpyProbe_Andor;
                ScaredOfFederationBuilding = NodeBuildingType.AndorAssemblyLine;
                IsRobotic = true;
                // The utopian robots neither bombard nor invade, so a planet cannot surrender to
                // them. Honorable, they lower their attitude by 2 towards any race that starts an
                // attack, may join the war on it, and spare a planet's population when they attack.
                WillNotCapturePlanets = true;
                DoesTruceInsteadOfSurrender = true;
                IsHonorable = true;
                break;
            case RaceType.Boarine:
                MusicType = MusicType.Boarines;
                TerraformingKit = NodeBuildingType.TerraformingKit_Boarine;
                SpyProbeType = ShipType.SpyProbe_Boarine;
                ScaredOfFederationBuilding = NodeBuildingType.BoarineFoundry;
                break;
            case RaceType.Burlust:
                MusicType = MusicType.Burlusts;
                TerraformingKit = NodeBuildingType.TerraformingKit_Burlust;
                SpyProbeType = ShipType.SpyProbe_Burlust;
                ScaredOfFederationBuilding = NodeBuildingType.BurlustWarIncubator;
                // The warlords are the barbarians that other races truce with.
                IsWarlikeRace = true;
                SuppressesBarbarianBehavior = true;
                break;
            case RaceType.Evuck:
                MusicType = MusicType.Evucks;
                TerraformingKit = NodeBuildingType.TerraformingKit_Evuck;
                SpyProbeType = ShipType.SpyProbe_Evuck;
                ScaredOfFederationBuilding = NodeBuildingType.EvuckCrystalCity;
                break;
            case RaceType.Peltian:
                MusicType = MusicType.Peltians;
                TerraformingKit = NodeBuildingType.TerraformingKit_Peltian;
                SpyProbeType = ShipType.SpyProbe_Peltian;
                ScaredOfFederationBuilding = NodeBuildingType.PeltianSuperBreeder;
                // Peltians take the Andors' side, and invade with pods.
                LikesAndor = true;
                UsesPodsAsDirectAttack = true;
                break;
            case RaceType.Skylaxian:
                MusicType = MusicType.Skylaxians;
                TerraformingKit = NodeBuildingType.TerraformingKit_Skylaxian;
                SpyProbeType = ShipType.SpyProbe_Skylaxian;
                ScaredOfFederationBuilding = NodeBuildingType.SkylaxianArmory;
                // Honorable, as the Andors: they lower their attitude by 2 towards any race that
                // starts an attack, may join the war on it, and spare a planet's population when
                // they attack.
                IsHonorable = true;
                break;
            case RaceType.Thoraxian:
                MusicType = MusicType.Thoraxians;
                TerraformingKit = NodeBuildingType.TerraformingKit_Thoraxian;
                SpyProbeType = ShipType.SpyProbe_Thoraxian;
                ScaredOfFederationBuilding = NodeBuildingType.ThoraxianDeepTunnels;
                // Thoraxians scour the population of the planets they take.
                WillAttackCriticallyWeakPlanets = true;
                NeverAllowsSurrender = true;
                break;
            default:
                throw new Exception( "RaceTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
        }

        for ( PlanetType planet = PlanetType.Terrestrial; planet < PlanetType.Length; planet++ )
        {
            switch ( planet )
            {
                case PlanetType.Terrestrial:
                case PlanetType.OverIndustrialized:
                case PlanetType.RingWorld:
                    Compatibility[planet] = 1.3f;
                    break;
                case PlanetType.HeliosalDesert:
                case PlanetType.Molten:
                case PlanetType.IceDwarf:
                case PlanetType.DenseTurbulent:
                    Compatibility[planet] = 0.6f;
                    break;
                default:
                    Compatibility[planet] = 1f;
                    break;
            }
        }
        // Each Federation member makes joining it dearer. Granting a race spacefaring lowers the
        // player's influence with each other spacefaring race by 10, scaled by difficulty:
        // ShiftInfluence drops the sign of -10f; DisseminationOfSpacefaringTech is negative.
        for ( int i = 0; i < (int)RaceType.Length; i++ )
        {
            InfluenceAdjustmentsToJoiningFedBasedOnOtherRacesInFed[i] = 10;
            AngerAtGrantingSpacefaringToOtherRacesByRace[i] = -10f;
        }

        // The player (None) needs its names too: player-owned nodes use its possessive.
        BaseName = Language.Current.GetValue( "RaceType_Name_" + this.Type );
        BaseNamePlural = Language.Current.GetValue( "RaceType_NamePlural_" + this.Type );
        Name = BaseName;
        NamePlural = BaseNamePlural;
        NamePosessive = Language.Current.GetValue( "RaceType_NamePosessive_" + this.Type );
        Description = Language.Current.GetValue( "RaceType_Desc_" + this.Type );
        ShipNamePrefixAcronym = Language.Current.GetValue( "Ship_Prefix_" + this.Type );

        if ( isRace )
        {
            // The enum name is part of every image path, so renaming a value needs matching
            // asset renames.
            Icon = Game.Instance.LoadImage( "Aliens/Icons/" + this.Type, 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
            BaseIcon = Icon;
            Portrait = Game.Instance.LoadImage( "Aliens/Portraits/" + this.Type, 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
            HalfBackground = Game.Instance.LoadImage( "Aliens/HalfBackgrounds/" + this.Type, 960, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
            BackgroundImage = Game.Instance.LoadImage( "Aliens/Backgrounds/" + this.Type, 1024, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
            FederationUnderlay = Game.Instance.LoadImage( "Aliens/FederationUnderlays/" + this.Type, 512, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );

            World.Instance.ReadNameParts( FirstNamePartList, "Configuration/RaceNames_" + this.Type + "_First.txt" );
            World.Instance.ReadNameParts( SecondNamePartList, "Configuration/RaceNames_" + this.Type + "_Second.txt" );

            // A race deals in the political categories of every contract it may offer.
            for ( int i = 0; i < ContractTypeData.Lookup.Length; i++ )
            {
                ContractTypeData contract = ContractTypeData.Lookup[i];
                if ( contract == null )
                    continue;
                if ( !contract.Category.ToString().StartsWith( "Political_" ) )
                    continue;
                if ( contract.RequiresRace.Count > 0 && !contract.RequiresRace.Contains( this.Type ) )
                    continue;
                if ( !PoliticalDealCategories.Contains( contract.Category ) )
                    PoliticalDealCategories.Add( contract.Category );
            }
        }
    }

    /// <summary>
    /// How well the race lives on the given planet type; 1 is plainly compatible.
    /// </summary>
    public float GetRawCompatibility( PlanetType Planet )
    {
        return this.Compatibility[Planet];
    }

    /// <summary>
    /// A race is friendly towards itself and towards the members of its own alliance.
    /// </summary>
    public bool GetIsFriendlyTowards( RaceType Other )
    {
        if ( Other == this.Type )
            return true;
        RaceState mine = this.State;
        RaceState theirs = Other.GetData().State;
        if ( mine == null || theirs == null )
            return false;
        return mine.CurrentAlliance != AllianceType.None && mine.CurrentAlliance == theirs.CurrentAlliance;
    }

    /// <summary>
    /// True when this race's armadas are weaker in total than the other race's.
    /// </summary>
    public bool IsWeakerForceStrength( RaceTypeData Other )
    {
        return this.State.GetTotalEffectiveArmadaPower() < Other.State.GetTotalEffectiveArmadaPower();
    }

    public string GetPoliticalSystemExplanationString()
    {
        return Language.Current.GetValue( "RaceType_PoliticalSystem_" + this.Type );
    }

    #region Combat context
    // Inside combat a side is named and tinted by its race like anywhere else.
    public string GetName_ForCombatContext()
    {
        return this.Name;
    }
    public string GetNamePlural_ForCombatContext()
    {
        return this.NamePlural;
    }
    public string GetColorHex_ForCombatContext()
    {
        return this.ColorHex;
    }
    public float GetShipHueShift_ForCombatContext()
    {
        return this.ShipHueShift;
    }
    public GameImage GetIcon_ForCombatContext()
    {
        return this.Icon;
    }
    #endregion
}
