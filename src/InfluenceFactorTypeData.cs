/// <summary>
/// This class holds the static description of one influence factor type: its sign, how it is
/// scaled and spread to other races, and localized name and descriptions per game mode and race.
/// </summary>
public class InfluenceFactorTypeData {
    /// <summary>
    /// Also the index of this entry in Lookup, since Initialize stores each entry at (int)Type.
    /// </summary>
    public readonly InfluenceFactorType Type;
    /// <summary>
    /// Negative factors lower the race's influence with the player; the others raise it.
    /// </summary>
    public readonly bool IsNegative;
    /// <summary>
    /// Negative factors set here are scaled by the strategic difficulty's multiplier.
    /// </summary>
    public readonly bool IsMultipliedByDifficulty;
    public readonly bool IsDisabledOnEasyMode;
    /// <summary>
    /// Acts of force against the race: races that dislike it gain EnemyOfMyEnemy, races that like
    /// it gain HarmingMyFriends.
    /// </summary>
    public readonly bool AllowsEnemyOfMyEnemy;
    /// <summary>
    /// Every case that sets this also sets AllowsEnemyOfMyEnemy and IsNegative, and no case sets
    /// only one of the two spread flags.
    /// </summary>
    public readonly bool AllowsHarmingMyFriends;
    /// <summary>
    /// Help given to a race in a hostile alliance is booked as
    /// HelpedUsDespiteOurBeingInAHostileAlliance instead.
    /// </summary>
    public readonly bool AllowsSwappingToHelpedUsDespiteOurBeingInAHostileAlliance;
    /// <summary>
    /// Stays empty for None and Length, which load no localized text.
    /// </summary>
    public readonly string Name = "";
    /// <summary>
    /// The outer index is the game mode; the RaceType.None slot holds the general description.
    /// Left null for None and Length.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_GameModeType<ZenmevelEnumIndexedArray_RaceType<string>> ModeAndRaceSpecificDescription = new ZenmevelEnumIndexedArray_GameModeType<ZenmevelEnumIndexedArray_RaceType<string>>(GameModeType.Length);
    /// <summary>
    /// Every type except None and Length reads Language.Current, so the language must be loaded
    /// before this runs. Flags a case does not set stay false.
    /// </summary>
    public InfluenceFactorTypeData( InfluenceFactorType Type ) {
        this.Type = Type;
        bool CreateLocalizableTexts = true;
        switch ( this.Type ) {//include all enum values
            // Any enum value without a case throws here, so a new InfluenceFactorType needs its
            // own case or Initialize fails on it.
            default: throw new System.Exception( "InfluenceFactorTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
            // No text is loaded for these, so Name stays empty and every game-mode slot of
            // ModeAndRaceSpecificDescription stays null.
            case InfluenceFactorType.None: CreateLocalizableTexts = false; break;//this is a fake
            case InfluenceFactorType.Length: CreateLocalizableTexts = false; break;//this is a fake
            case InfluenceFactorType.HatredFromFirstRace: break;
            case InfluenceFactorType.HydralOppression: break;
            // IsMultipliedByDifficulty is only ever set together with IsNegative.
            // FederationBeforeSpacefaring and ObscuraHatred are the only negative cases that leave
            // it off.
            case InfluenceFactorType.AttacksAgainstOurShips: IsNegative = true; IsMultipliedByDifficulty = true; AllowsEnemyOfMyEnemy = true; AllowsHarmingMyFriends = true; break;
            case InfluenceFactorType.CapturedOurOutposts: IsNegative = true; IsMultipliedByDifficulty = true; AllowsEnemyOfMyEnemy = true; AllowsHarmingMyFriends = true; break;
            // The swap flag is set only on positive cases.
            case InfluenceFactorType.CameToOurDefense: AllowsSwappingToHelpedUsDespiteOurBeingInAHostileAlliance = true; break;
            case InfluenceFactorType.ActsOfTerrorism: IsNegative = true; IsMultipliedByDifficulty = true; AllowsEnemyOfMyEnemy = true; AllowsHarmingMyFriends = true; break;
            case InfluenceFactorType.GiftOfSpacefaringTech: break;
            case InfluenceFactorType.DisseminationOfSpacefaringTech: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.StoleOurTechnology: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.StoleOurRawResources: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.BenevolentDiplomacy: AllowsSwappingToHelpedUsDespiteOurBeingInAHostileAlliance = true; break;
            case InfluenceFactorType.Gifts: AllowsSwappingToHelpedUsDespiteOurBeingInAHostileAlliance = true; break;
            case InfluenceFactorType.OutsourcingHelp: AllowsSwappingToHelpedUsDespiteOurBeingInAHostileAlliance = true; break;
            case InfluenceFactorType.Cheat_Positive: break;
            // This is the target of AllowsEnemyOfMyEnemy. It is positive and sets no spread flag
            // of its own.
            case InfluenceFactorType.EnemyOfMyEnemy: break;
            case InfluenceFactorType.HostileAlliance_SolarAxisPact: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.TheGreatPeacebroker: break;
            case InfluenceFactorType.MyFavoriteWarmonger: break;
            case InfluenceFactorType.TradeBroker: break;
            case InfluenceFactorType.AskingForFavors: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.GoodAdvisor: break;
            case InfluenceFactorType.PoliticalMeddler: break;
            case InfluenceFactorType.AbettingTheEnemy: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.FoundingPartner: break;
            // This is the target of AllowsHarmingMyFriends. It is negative and difficulty-scaled,
            // but sets no spread flag of its own.
            case InfluenceFactorType.HarmingMyFriends: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.FriendInNeed: AllowsSwappingToHelpedUsDespiteOurBeingInAHostileAlliance = true; break;
            case InfluenceFactorType.ExcellentBribes: break;
            case InfluenceFactorType.BackhandedDiplomacy: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.HatesWimps: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.FearsBullies: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.TerrorizedOurEnemies: break;
            case InfluenceFactorType.ExcellentFighter: break;
            case InfluenceFactorType.AidedAResistanceAgainstUs: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.UsageOfNuclearWeaponsInOrbit: IsNegative = true; IsMultipliedByDifficulty = true; AllowsEnemyOfMyEnemy = true; AllowsHarmingMyFriends = true; break;
            case InfluenceFactorType.BombedUsFromOrbit: IsNegative = true; IsMultipliedByDifficulty = true; AllowsEnemyOfMyEnemy = true; AllowsHarmingMyFriends = true; break;
            case InfluenceFactorType.FailedToLiveUpToYourEndOfAContract: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.DisgruntledAtLackOfAttention: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.HelpedAttackOurEnemies: break;
            case InfluenceFactorType.IntimidatedByExtremeViolence: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.YouRanFromTheAFA: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.YouRanFromOurAssassins: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.ActsOfCowardice: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.BetrayedUsDuringCombat: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.BrokeNeutralityDuringCombat: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.DestroyingOurSatellites: IsNegative = true; IsMultipliedByDifficulty = true; AllowsEnemyOfMyEnemy = true; AllowsHarmingMyFriends = true; break;
            case InfluenceFactorType.AidedUsInWar: AllowsSwappingToHelpedUsDespiteOurBeingInAHostileAlliance = true; break;
            case InfluenceFactorType.OpposedUsInWar: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.BetrayalFromWithinFederation_AttackingUs: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.DestroyingOurOrbitalMilitaryFacilities: IsNegative = true; IsMultipliedByDifficulty = true; AllowsEnemyOfMyEnemy = true; AllowsHarmingMyFriends = true; break;
            case InfluenceFactorType.DestroyingOurOrbitalCivilianFacilities: IsNegative = true; IsMultipliedByDifficulty = true; AllowsEnemyOfMyEnemy = true; AllowsHarmingMyFriends = true; break;
            case InfluenceFactorType.DispersalOfPoisonsIntoOurAtmosphere: IsNegative = true; IsMultipliedByDifficulty = true; AllowsEnemyOfMyEnemy = true; AllowsHarmingMyFriends = true; break;
            case InfluenceFactorType.CollateralDamageAgainstOurShips: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.HelpingUsCleanUpAntiFederationScum: break;
            case InfluenceFactorType.AttackedOurAntiFederationPopulace: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.MistrustDespiteExtremeBrutality: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.LoathingFromExtremeBrutality: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.MercenaryScum: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.GotInOurWay: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.HelpedWithInternalMatters: AllowsSwappingToHelpedUsDespiteOurBeingInAHostileAlliance = true; break;
            case InfluenceFactorType.KillingOurQueens: IsNegative = true; IsMultipliedByDifficulty = true; AllowsEnemyOfMyEnemy = true; AllowsHarmingMyFriends = true; break;
            case InfluenceFactorType.KillingOurCouncilMembers: IsNegative = true; IsMultipliedByDifficulty = true; AllowsEnemyOfMyEnemy = true; AllowsHarmingMyFriends = true; break;
            case InfluenceFactorType.KillingOurRegents: IsNegative = true; IsMultipliedByDifficulty = true; AllowsEnemyOfMyEnemy = true; AllowsHarmingMyFriends = true; break;
            case InfluenceFactorType.KillingOurWarlords: IsNegative = true; IsMultipliedByDifficulty = true; AllowsEnemyOfMyEnemy = true; AllowsHarmingMyFriends = true; break;
            case InfluenceFactorType.AttackingOurSenate: IsNegative = true; IsMultipliedByDifficulty = true; AllowsEnemyOfMyEnemy = true; AllowsHarmingMyFriends = true; break;
            case InfluenceFactorType.AttackingOurParliament: IsNegative = true; IsMultipliedByDifficulty = true; AllowsEnemyOfMyEnemy = true; AllowsHarmingMyFriends = true; break;
            case InfluenceFactorType.ScaryMurderer: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.ImpressiveMurderer: break;
            case InfluenceFactorType.DuellingOurWarlords: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.HelpingUsCleanUpPirateScum: break;
            case InfluenceFactorType.SlaveTrader_LikesIt: break;
            case InfluenceFactorType.SlaveTrader_Negative: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.ReturnedOurPilots: break;
            case InfluenceFactorType.SlaveTrader_FearsIt: break;
            case InfluenceFactorType.FirstMissionGaveTech: break;
            case InfluenceFactorType.ProtectingOurCivilians: break;
            case InfluenceFactorType.AnsweredOurCallForHelp: AllowsSwappingToHelpedUsDespiteOurBeingInAHostileAlliance = true; break;
            case InfluenceFactorType.RefusedOurCallForHelp: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.RCIDispatchesForTheEnemy: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.HelpedUsImproveOurWorld: AllowsSwappingToHelpedUsDespiteOurBeingInAHostileAlliance = true; break;
            case InfluenceFactorType.HorribleBeing_Negative: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.HorribleBeing_PositiveLikesIt: break;
            case InfluenceFactorType.HorribleBeing_PositiveScaredOf: break;
            case InfluenceFactorType.Thief: IsNegative = true; IsMultipliedByDifficulty = true; break;
            // This is the target of the swap flag, and it does not set the swap flag itself.
            case InfluenceFactorType.HelpedUsDespiteOurBeingInAHostileAlliance: break;
            // Negative, but not scaled by difficulty.
            case InfluenceFactorType.FederationBeforeSpacefaring: IsNegative = true; break;
            case InfluenceFactorType.WarinessFromFearEmpire: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.AtWarWithFederation: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.FeelingsOfDiscontentTowardsFederation_ToFormTrifecta: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.DislikeOfOtherMembersOfUnionOfIndependentStates: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.DislikeOfOtherMembersOfTrifectaOfSuperiority: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.DislikeOfOtherMembersOfSolarAxisPact: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.MistrustSpreadFromEvucks: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.FearSpreadFromThoraxians: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.CalmSpreadFromPeltians: break;
            case InfluenceFactorType.HostileAlliance_ThoraxianProtectorate: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.HostileAlliance_UnionOfIndependentStates: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.HostileAlliance_TrifectaOfSuperiority: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.BetrayalFromWithinFederation_GrumbleAboutHydral: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.AngerAtTransferRCI_Economic: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.AngerAtTransferRCI_Medical: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.AngerAtTransferRCI_Environmental: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.AngerAtTransferRCI_PublicOrder: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.BetrayalFromWithinFederation_HostileActsAgainstUs: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.EnabledAttacksAgainstUs: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.Disillusionment: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.War: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.ShipKillOutsideWar: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.Warmonger: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.PlanetEnvy: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.Weakling: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.DeclarationOfWar: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.ResentfulOfIntrusionIntoLocalSpace: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.DestroyedOurSpaceInstallations: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.AngryAtPOWDeaths: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.DisgustedAtWarCrimes: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.ImpressedByWarCrimes: break;
            case InfluenceFactorType.InvadedOurPlanet: IsNegative = true; IsMultipliedByDifficulty = true; AllowsEnemyOfMyEnemy = true; AllowsHarmingMyFriends = true; break;
            case InfluenceFactorType.HateSpreadFromBurlusts: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.DiscontentFromHavingOnePlanet: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.JealousyOfHavingMultiplePlanets: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.AngerAtHavingMultiplePlanets: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.ShockAtMurderOfFirstRace_Negative: IsNegative = true; IsMultipliedByDifficulty = true; break;
            // Negative but not scaled by difficulty, like FederationBeforeSpacefaring.
            case InfluenceFactorType.ObscuraHatred: IsNegative = true; break;
            case InfluenceFactorType.RCIDispatchesForUs: break;
            case InfluenceFactorType.RCIDispatchesAgainstUs: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.RCIDispatchesAgainstMyFriends: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.HydralCapturedAPlanet_Negative: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.FearOfHydralEmpire_Negative: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.HydralCapturedAPlanet_Positive: break;
            case InfluenceFactorType.ImpressedWithHydralEmpire_Positive: break;
            case InfluenceFactorType.AmusementAtMurderOfFirstRace_Positive: break;
            case InfluenceFactorType.HydralCapturedAPlanetFromUs: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.DislikeOfOtherMembersOfSocietyOfGentlepersons: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.WarinessFromTechnocracy: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.TechRaceAheadOfMe: IsNegative = true; IsMultipliedByDifficulty = true; break;
            case InfluenceFactorType.BetrayalOfOurUnwrittenRules: IsNegative = true; IsMultipliedByDifficulty = true; break;
        }
        if ( CreateLocalizableTexts ) {
            // The name and the Standard general description are read with GetValue. Every other
            // key goes through GetValueIfExists and may be absent. Keys are built from enum names:
            // for Gifts the name key is "InfluenceFactorType_Name_Gifts".
            Name = Language.Current.GetValue( "InfluenceFactorType_Name_" + this.Type );
            // Every game mode, including None and modes that never get text, receives a race
            // array. For real types no outer slot is null, so the null checks in
            // GetRaceSpecificDescription only matter for None and Length.
            for ( GameModeType gameMode = GameModeType.None; gameMode < GameModeType.Length; gameMode++ )
                ModeAndRaceSpecificDescription[gameMode] = new ZenmevelEnumIndexedArray_RaceType<string>( RaceType.Length );
            // The RaceType.None slot holds the general text. For Gifts the key is
            // "InfluenceFactorType_Desc_Gifts".
            ModeAndRaceSpecificDescription[ GameModeType.Standard ][ RaceType.None ] = Language.Current.GetValue( "InfluenceFactorType_Desc_" + this.Type );
            // Starts at Acutian so the general text in the None slot is not overwritten. An
            // example key is "InfluenceFactorType_Desc_Gifts_Acutian".
            for ( RaceType race = RaceType.Acutian; race < RaceType.Length; race++ )
                ModeAndRaceSpecificDescription[ GameModeType.Standard ][ race ] = Language.Current.GetValueIfExists( "InfluenceFactorType_Desc_" + this.Type + "_" + race );
            // Only modes from Betrayal_EXP1 onward look up overrides. Any other mode apart from
            // Standard keeps a race array of nulls and falls back to Standard when read.
            for ( GameModeType gameMode = GameModeType.Betrayal_EXP1; gameMode < GameModeType.Length; gameMode++ ) {
                // For Gifts the key is "InfluenceFactorType_Desc_Gifts_Betrayal_EXP1".
                ModeAndRaceSpecificDescription[ gameMode ][ RaceType.None ] = Language.Current.GetValueIfExists( "InfluenceFactorType_Desc_" + this.Type + "_" + gameMode );
                // An example key is "InfluenceFactorType_Desc_Gifts_Betrayal_EXP1_Acutian".
                for ( RaceType race = RaceType.Acutian; race < RaceType.Length; race++ )
                    ModeAndRaceSpecificDescription[ gameMode ][ race ] = Language.Current.GetValueIfExists( "InfluenceFactorType_Desc_" + this.Type + "_" + gameMode + "_" + race );
            }
        }
    }
    /// <summary>
    /// Guards Initialize so that repeated calls neither rebuild Lookup nor reload texts.
    /// </summary>
    private static bool HasInitialized = false;
    /// <summary>
    /// This must run before GetData is used, because until then every Lookup slot is null.
    /// </summary>
    public static void Initialize() {
        if ( HasInitialized )
            return;
        // The flag is set before the loop. If a constructor throws, later calls return at once and
        // Lookup stays partly filled.
        HasInitialized = true;
        // None also gets an entry, one without text. Length gets no slot, since Lookup holds
        // exactly (int)Length entries.
        for ( InfluenceFactorType type = InfluenceFactorType.None; type < InfluenceFactorType.Length; type++ )
            Lookup[ (int)type ] = new InfluenceFactorTypeData( type );
    }

    /// <summary>
    /// Indexed by (int)InfluenceFactorType and filled only by Initialize.
    /// </summary>
    public static InfluenceFactorTypeData[] Lookup = new InfluenceFactorTypeData[(int)InfluenceFactorType.Length];

    /// <summary>
    /// Lookup order is: current mode and race, current mode general, Standard and race, Standard
    /// general, then "". Null and empty strings both count as missing.
    /// </summary>
    public string GetRaceSpecificDescription( RaceType Race ) {
        // Race must be below RaceType.Length, the size every race array is built with.
        string localized;
        // This is null only for the None and Length entries, whose outer slots are never filled.
        if ( ModeAndRaceSpecificDescription[World.Instance.GameMode] != null ) {
            localized = ModeAndRaceSpecificDescription[World.Instance.GameMode][Race];
            if ( localized != null && localized.Length > 0 )
                return localized;
            localized = ModeAndRaceSpecificDescription[World.Instance.GameMode][RaceType.None];
            if ( localized != null && localized.Length > 0 )
                return localized;
        }
        // When the current mode is Standard this repeats the lookups above, so it only matters as
        // the fallback for other modes.
        if ( ModeAndRaceSpecificDescription[GameModeType.Standard] != null ) {
            localized = ModeAndRaceSpecificDescription[GameModeType.Standard][Race];
            if ( localized != null && localized.Length > 0 )
                return localized;
            localized = ModeAndRaceSpecificDescription[GameModeType.Standard][RaceType.None];
            if ( localized != null && localized.Length > 0 )
                return localized;
        }
        // Reached for None and Length, and whenever no slot holds non-empty text.
        return "";
    }
}
