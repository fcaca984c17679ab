/*
 * Lists the kinds of attitude factor as fixed integer values and builds one descriptor per kind.
 * Each descriptor records whether the factor is negative, an optional matching influence factor, a
 * localized name, and descriptions keyed by game mode and race. Initialize fills the static Lookup
 * table once, and GetData reads from it afterwards. GetRaceSpecificDescription picks the most
 * specific description available for the current mode and race, falling back to more general ones.
 */
using UnityEngine;

//This enum is actually only used for getting descriptions of factor types, and not the factors themselves, which are completely variable
public enum AttitudeFactorType : int {
    /// <summary>
    /// Sentinel value; its descriptor gets no localized text.
    /// </summary>
    None = 0,
    OriginalInherentDislike = 1,
    OriginalInherentLike = 2,
    ObscuraHatred = 3,
    War = 4,
    PirateAttack = 5,
    ShipKillOutsideWar = 6,
    Pity = 7,
    InvertedPity = 8,
    PoorPublicOrder = 9,
    OurCoupPositive = 10,
    OurCoupNegative = 11,
    Warmonger = 12,
    PlanetEnvy = 13,
    WellbeingAdmiration = 14,
    Weakling = 15,
    DeclarationOfWar = 16,
    EnemyOfMyEnemy = 17,
    FriendOfMyFriend = 18,
    GratefulForTechnology = 19,
    CommercePartner = 20,
    FoundingPartner = 21,
    FuzzyPacifism = 22,
    TheQueenIsDead = 23,
    SuspicionOfConspiracy = 24,
    HatesWimps = 25,
    FearsBullies = 26,
    HappyToAssist = 27,
    GratefulForAssistance = 28,
    ResentfulOfAssistance = 29,
    ResentfulOfIntrusionIntoLocalSpace = 30,
    DestroyedOurSpaceInstallations = 31,
    HeardRumorsNegative = 32,
    HeardRumorsPositive = 33,
    ActsOfTerrorism = 34,
    AnnoyedAtEscapingPOWs = 35,
    ImpressedByEscapingPOWs = 36,
    AngryAtPOWDeaths = 37,
    DisgustedAtWarCrimes = 38,
    ImpressedByWarCrimes = 39,
    TheyHateUs = 40,
    TheyLikeUs = 41,
    GasGiantIgnitionAttempt = 42,
    FearEmpire = 43,
    SmugglerEmpire = 44,
    BetrayedByFederation = 45,
    JointFederationMembership = 46,
    WeNeedToStickTogether = 47,
    SuspicionAfterCouncilMemberKilled = 48,
    InvadedOurPlanet = 49,
    /// <summary>
    /// Values must stay contiguous, because Initialize iterates by incrementing from None up to
    /// Length and Lookup is indexed by the integer value.
    /// </summary>
    PersuasionFromPlayerPositive = 50,//the persuasion attempt worked
    PersuasionFromPlayerNegative = 51,//which form of attitude boosting we use in this direction depends on the reward given
    FederationBeforeSpacefaring = 52,
    WarinessFromFearEmpire = 53,
    AtWarWithFederation = 54,
    AtWarWithUnionOfIndependentStates = 55,
    AtWarWithTrifectaOfSuperiority = 56,
    AtWarWithSocietyOfGentlepersons = 57,
    AtWarWithPerfectUtopia = 58,
    AtWarWithThoraxianProtectorate = 59,
    AtWarWithSolarAxisPact = 60,
    OurKindOfLiveEntertainment = 61,
    WonderfulSpotsToVisit = 62,
    ExportsFoodThatWeLike = 63,
    ExportsEquipmentThatWeLike = 64,
    ExcellentAttentionToAcademia = 65,
    ExcellentAttentionPreservationOfLife = 66,
    ProducesHologramChannelsThatWeLike = 67,
    ProducesHologramChannelsThatWeDisike = 68,
    DisgustingAbuseOfSentientLife = 69,
    SloppySentimentalism = 70,
    Bookishness = 71,
    ExportsFoodsWeDisagreeWith = 72,
    ExportsEquipmentWeDisagreeWith = 73,
    HateSpreadFromBurlusts = 74,
    LoveSpreadFromAndors = 75,
    MistrustSpreadFromEvucks = 76,
    FearSpreadFromThoraxians = 77,
    CalmSpreadFromPeltians = 78,
    DiscontentFromHavingOnePlanet = 79,
    JealousyOfHavingMultiplePlanets = 80,
    AngerAtHavingMultiplePlanets = 81,
    AngerAtTransferRCI_Economic = 82,
    AngerAtTransferRCI_Medical = 83,
    AngerAtTransferRCI_Environmental = 84,
    AngerAtTransferRCI_PublicOrder = 85,
    JointOperationAgainstMutualEnemy = 86,
    GangingUpOnMe = 87,
    GangingUpOnMyFriends = 88,
    ThoraxiansWillKillUsAll = 89,
    BurlustsWillKillUsAll = 90,
    EvucksWillKillUsAll = 91,
    AcutiansWillKillUsAll = 92,
    PeltiansWillKillUsAll = 93,
    SkylaxiansWillKillUsAll = 94,
    AndorsWillKillUsAll = 95,
    BoarinesWillKillUsAll = 96,
    TheyWillKillUsAll = 97,
    LovesYourTourism = 98,
    Technocracy = 99,
    WarinessFromTechnocracy = 100,
    LosingTechRace = 101,
    HasBetrayedUs = 102,
    WeAreDppressingOurOwnPeople = 103,
    AndorDecency = 104,
    SkylaxianDecency = 105,
    AndorsAreSafeAndProsperous = 106,
    TargetToPeltiansAndTheirFriends = 107,
    /// <summary>
    /// Count of kinds, used to size Lookup and to bound loops; it has to stay last.
    /// </summary>
    Length = 108,
}

/// <summary>
/// Read-only descriptor for one attitude factor kind. Lookup holds one for every enum value,
/// including None and Length.
/// </summary>
public class AttitudeFactorTypeData {
    public readonly AttitudeFactorType Type;
    public readonly bool IsNegative;
    /// <summary>
    /// Remains None unless the switch maps this kind to an influence factor.
    /// </summary>
    public readonly InfluenceFactorType TranslatesToInfluenceType = InfluenceFactorType.None;
    public readonly string Name = "";
    /// <summary>
    /// The outer array is sized per game mode. Its inner per-race arrays are created only when
    /// localized text is built, so they stay null for None and Length.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_GameModeType<ZenmevelEnumIndexedArray_RaceType<string>> ModeAndRaceSpecificDescription = new ZenmevelEnumIndexedArray_GameModeType<ZenmevelEnumIndexedArray_RaceType<string>>(GameModeType.Length);
    public AttitudeFactorTypeData( AttitudeFactorType Type ) {
        this.Type = Type;
        bool CreateLocalizableTexts = true;
        switch ( this.Type ) {//include all enum values
            // Adding an enum value without a case here makes Initialize throw for that value.
            default: throw new System.Exception( "AttitudeFactorTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
            // None and Length are not real factors, so they get neither a negativity flag nor
            // text.
            case AttitudeFactorType.None: CreateLocalizableTexts = false; break;//this is a fake
            case AttitudeFactorType.Length: CreateLocalizableTexts = false; break;//this is a fake
            case AttitudeFactorType.OriginalInherentDislike: IsNegative = true; break;
            case AttitudeFactorType.OriginalInherentLike: IsNegative = false; break;
            case AttitudeFactorType.ObscuraHatred: IsNegative = true; break;
            case AttitudeFactorType.War: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.War; break;
            case AttitudeFactorType.PirateAttack: IsNegative = true; break;
            case AttitudeFactorType.ShipKillOutsideWar: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.ShipKillOutsideWar; break;
            case AttitudeFactorType.Pity: IsNegative = false; break;
            case AttitudeFactorType.InvertedPity: IsNegative = true; break;
            case AttitudeFactorType.PoorPublicOrder: IsNegative = true; break;
            case AttitudeFactorType.OurCoupPositive: IsNegative = false; break;
            case AttitudeFactorType.OurCoupNegative: IsNegative = true; break;
            case AttitudeFactorType.Warmonger: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.Warmonger; break;
            case AttitudeFactorType.PlanetEnvy: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.PlanetEnvy; break;
            case AttitudeFactorType.WellbeingAdmiration: IsNegative = false; break;
            case AttitudeFactorType.Weakling: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.Weakling; break;
            case AttitudeFactorType.DeclarationOfWar: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.DeclarationOfWar; break;
            case AttitudeFactorType.EnemyOfMyEnemy: IsNegative = false; TranslatesToInfluenceType = InfluenceFactorType.EnemyOfMyEnemy; break;
            case AttitudeFactorType.FriendOfMyFriend: IsNegative = false; break;
            case AttitudeFactorType.GratefulForTechnology: IsNegative = false; break;
            case AttitudeFactorType.CommercePartner: IsNegative = false; break;
            case AttitudeFactorType.FoundingPartner: IsNegative = false; break;
            case AttitudeFactorType.FuzzyPacifism: IsNegative = false; break;
            case AttitudeFactorType.TheQueenIsDead: IsNegative = true; break;
            case AttitudeFactorType.SuspicionOfConspiracy: IsNegative = true; break;
            case AttitudeFactorType.HatesWimps: IsNegative = true; break;
            case AttitudeFactorType.FearsBullies: IsNegative = true; break;
            case AttitudeFactorType.HappyToAssist: IsNegative = false; break;
            case AttitudeFactorType.GratefulForAssistance: IsNegative = false; break;
            case AttitudeFactorType.ResentfulOfAssistance: IsNegative = true; break;
            case AttitudeFactorType.ResentfulOfIntrusionIntoLocalSpace: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.ResentfulOfIntrusionIntoLocalSpace; break;
            case AttitudeFactorType.DestroyedOurSpaceInstallations: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.DestroyedOurSpaceInstallations; break;
            case AttitudeFactorType.HeardRumorsNegative: IsNegative = true; break;
            case AttitudeFactorType.HeardRumorsPositive: IsNegative = false; break;
            case AttitudeFactorType.ActsOfTerrorism: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.ActsOfTerrorism; break;
            case AttitudeFactorType.AnnoyedAtEscapingPOWs: IsNegative = true; break;
            case AttitudeFactorType.ImpressedByEscapingPOWs: IsNegative = false; break;
            case AttitudeFactorType.AngryAtPOWDeaths: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.AngryAtPOWDeaths; break;
            case AttitudeFactorType.DisgustedAtWarCrimes: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.DisgustedAtWarCrimes; break;
            case AttitudeFactorType.ImpressedByWarCrimes: IsNegative = false; TranslatesToInfluenceType = InfluenceFactorType.ImpressedByWarCrimes; break;
            case AttitudeFactorType.TheyHateUs: IsNegative = true; break;
            case AttitudeFactorType.TheyLikeUs: IsNegative = false; break;
            case AttitudeFactorType.GasGiantIgnitionAttempt: IsNegative = true; break;
            case AttitudeFactorType.FearEmpire: IsNegative = true; break;
            case AttitudeFactorType.SmugglerEmpire: IsNegative = true; break;
            case AttitudeFactorType.BetrayedByFederation: IsNegative = true; break;
            case AttitudeFactorType.JointFederationMembership: IsNegative = false; break;
            case AttitudeFactorType.WeNeedToStickTogether: IsNegative = false; break;
            case AttitudeFactorType.SuspicionAfterCouncilMemberKilled: IsNegative = true; break;
            case AttitudeFactorType.InvadedOurPlanet: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.InvadedOurPlanet; break;
            case AttitudeFactorType.PersuasionFromPlayerPositive: IsNegative = false; break;
            case AttitudeFactorType.PersuasionFromPlayerNegative: IsNegative = true; break;
            case AttitudeFactorType.FederationBeforeSpacefaring: IsNegative = true; break;
            case AttitudeFactorType.WarinessFromFearEmpire: IsNegative = true; break;
            case AttitudeFactorType.AtWarWithFederation: IsNegative = true; break;
            case AttitudeFactorType.AtWarWithUnionOfIndependentStates: IsNegative = true; break;
            case AttitudeFactorType.AtWarWithTrifectaOfSuperiority: IsNegative = true; break;
            case AttitudeFactorType.AtWarWithSocietyOfGentlepersons: IsNegative = true; break;
            case AttitudeFactorType.AtWarWithPerfectUtopia: IsNegative = true; break;
            case AttitudeFactorType.AtWarWithThoraxianProtectorate: IsNegative = true; break;
            case AttitudeFactorType.AtWarWithSolarAxisPact: IsNegative = true; break;
            case AttitudeFactorType.OurKindOfLiveEntertainment: IsNegative = false; break;
            case AttitudeFactorType.WonderfulSpotsToVisit: IsNegative = false; break;
            case AttitudeFactorType.ExportsFoodThatWeLike: IsNegative = false; break;
            case AttitudeFactorType.ExportsEquipmentThatWeLike: IsNegative = false; break;
            case AttitudeFactorType.ExcellentAttentionToAcademia: IsNegative = false; break;
            case AttitudeFactorType.ExcellentAttentionPreservationOfLife: IsNegative = false; break;
            case AttitudeFactorType.ProducesHologramChannelsThatWeLike: IsNegative = false; break;
            case AttitudeFactorType.ProducesHologramChannelsThatWeDisike: IsNegative = true; break;
            case AttitudeFactorType.DisgustingAbuseOfSentientLife: IsNegative = true; break;
            case AttitudeFactorType.SloppySentimentalism: IsNegative = true; break;
            case AttitudeFactorType.Bookishness: IsNegative = true; break;
            case AttitudeFactorType.ExportsFoodsWeDisagreeWith: IsNegative = true; break;
            case AttitudeFactorType.ExportsEquipmentWeDisagreeWith: IsNegative = true; break;
            case AttitudeFactorType.HateSpreadFromBurlusts: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.HateSpreadFromBurlusts; break;
            case AttitudeFactorType.LoveSpreadFromAndors: IsNegative = false; break;
            case AttitudeFactorType.MistrustSpreadFromEvucks: IsNegative = true; break;
            case AttitudeFactorType.FearSpreadFromThoraxians: IsNegative = true; break;
            case AttitudeFactorType.CalmSpreadFromPeltians: IsNegative = false; break;
            case AttitudeFactorType.DiscontentFromHavingOnePlanet: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.DiscontentFromHavingOnePlanet; break;
            case AttitudeFactorType.JealousyOfHavingMultiplePlanets: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.JealousyOfHavingMultiplePlanets; break;
            case AttitudeFactorType.AngerAtHavingMultiplePlanets: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.AngerAtHavingMultiplePlanets; break;
            case AttitudeFactorType.AngerAtTransferRCI_Economic: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.AngerAtTransferRCI_Economic; break;
            case AttitudeFactorType.AngerAtTransferRCI_Medical: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.AngerAtTransferRCI_Medical; break;
            case AttitudeFactorType.AngerAtTransferRCI_Environmental: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.AngerAtTransferRCI_Environmental; break;
            case AttitudeFactorType.AngerAtTransferRCI_PublicOrder: IsNegative = true; TranslatesToInfluenceType = InfluenceFactorType.AngerAtTransferRCI_PublicOrder; break;
            case AttitudeFactorType.JointOperationAgainstMutualEnemy: IsNegative = false; break;
            case AttitudeFactorType.GangingUpOnMe: IsNegative = true; break;
            case AttitudeFactorType.GangingUpOnMyFriends: IsNegative = true; break;
            // These race-specific "kill us all" factors share one case and are not negative,
            // unlike the general TheyWillKillUsAll below.
            case AttitudeFactorType.ThoraxiansWillKillUsAll:
            case AttitudeFactorType.BurlustsWillKillUsAll:
            case AttitudeFactorType.EvucksWillKillUsAll:
            case AttitudeFactorType.AcutiansWillKillUsAll:
            case AttitudeFactorType.PeltiansWillKillUsAll:
            case AttitudeFactorType.SkylaxiansWillKillUsAll:
            case AttitudeFactorType.AndorsWillKillUsAll:
            case AttitudeFactorType.BoarinesWillKillUsAll: IsNegative = false; break;
            case AttitudeFactorType.TheyWillKillUsAll: IsNegative = true; break;
            case AttitudeFactorType.LovesYourTourism: IsNegative = false; break;
            case AttitudeFactorType.Technocracy: IsNegative = true; break;
            case AttitudeFactorType.WarinessFromTechnocracy: IsNegative = true; break;
            case AttitudeFactorType.LosingTechRace: IsNegative = true; break;
            case AttitudeFactorType.HasBetrayedUs: IsNegative = true; break;
            case AttitudeFactorType.WeAreDppressingOurOwnPeople: IsNegative = true; break;
            case AttitudeFactorType.AndorDecency: IsNegative = false; break;
            case AttitudeFactorType.SkylaxianDecency: IsNegative = false; break;
            case AttitudeFactorType.AndorsAreSafeAndProsperous: IsNegative = false; break;
            case AttitudeFactorType.TargetToPeltiansAndTheirFriends: IsNegative = true; break;
        }
        if ( CreateLocalizableTexts ) {
            // Keys are built from the enum member's name, for example
            // "AttitudeFactorType_Name_War".
            Name = Language.Current.GetValue( "AttitudeFactorType_Name_" + this.Type );
            // Every game mode gets a per-race array, even modes that end up with no text.
            for ( GameModeType gameMode = GameModeType.None; gameMode < GameModeType.Length; gameMode++ )
                ModeAndRaceSpecificDescription[gameMode] = new ZenmevelEnumIndexedArray_RaceType<string>( RaceType.Length ); //adds unnecessary amounts of memory
            // Only this Standard, race-neutral description is fetched with GetValue; every other
            // lookup uses GetValueIfExists, so those entries may be empty.
            ModeAndRaceSpecificDescription[ GameModeType.Standard ][ RaceType.None ] = Language.Current.GetValue( "AttitudeFactorType_Desc_" + this.Type );
            for ( RaceType race = RaceType.Acutian; race < RaceType.Length; race++ )
                ModeAndRaceSpecificDescription[ GameModeType.Standard ][ race ] = Language.Current.GetValueIfExists( "AttitudeFactorType_Desc_" + this.Type + "_" + race );
            // Mode-specific keys add the mode name, and race-specific keys append the race name
            // after it.
            for ( GameModeType gameMode = GameModeType.Betrayal_EXP1; gameMode < GameModeType.Length; gameMode++ ) {
                ModeAndRaceSpecificDescription[ gameMode ][ RaceType.None ] = Language.Current.GetValueIfExists( "AttitudeFactorType_Desc_" + this.Type + "_" + gameMode );
                for ( RaceType race = RaceType.Acutian; race < RaceType.Length; race++ )
                    ModeAndRaceSpecificDescription[ gameMode ][ race ] = Language.Current.GetValueIfExists( "AttitudeFactorType_Desc_" + this.Type + "_" + gameMode + "_" + race );
            }
        }
    }
    /// <summary>
    /// Makes repeated Initialize calls no-ops.
    /// </summary>
    private static bool HasInitialized = false;
    public static void Initialize() {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        for ( AttitudeFactorType type = AttitudeFactorType.None; type < AttitudeFactorType.Length; type++ )
            Lookup[ (int)type ] = new AttitudeFactorTypeData( type );
    }

    /// <summary>
    /// Sized to Length. Entries stay null until Initialize runs, so GetData returns null before
    /// then.
    /// </summary>
    public static AttitudeFactorTypeData[] Lookup = new AttitudeFactorTypeData[(int)AttitudeFactorType.Length];

    /// <summary>
    /// Tries the current mode with this race, then the current mode race-neutral, then Standard
    /// with this race, then Standard race-neutral. Null or empty entries are skipped, and an empty
    /// string is returned when nothing matches.
    /// </summary>
    public string GetRaceSpecificDescription( RaceType Race ) {
        string localized;
        // The mode arrays are null for the None and Length descriptors, which this check handles.
        if ( ModeAndRaceSpecificDescription[World.Instance.GameMode] != null ) {
            localized = ModeAndRaceSpecificDescription[World.Instance.GameMode][Race];
            if ( localized != null && localized.Length > 0 )
                return localized;
            localized = ModeAndRaceSpecificDescription[World.Instance.GameMode][RaceType.None];
            if ( localized != null && localized.Length > 0 )
                return localized;
        }
        if ( ModeAndRaceSpecificDescription[GameModeType.Standard] != null ) {
            localized = ModeAndRaceSpecificDescription[GameModeType.Standard][Race];
            if ( localized != null && localized.Length > 0 )
                return localized;
            localized = ModeAndRaceSpecificDescription[GameModeType.Standard][RaceType.None];
            if ( localized != null && localized.Length > 0 )
                return localized;
        }
        return "";
    }
}
