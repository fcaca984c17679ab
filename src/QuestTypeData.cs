using System;
using System.Collections.Generic;

/// <summary>
/// Per-value data for QuestType: which races may offer the quest and when, its texts, its rewards
/// and penalties, and how long it and its cooldowns last.
/// </summary>
public class QuestTypeData
{
    public readonly QuestType Type;

    #region Texts
    /// <summary>
    /// Format strings; {0} is the client alien, {1} the client race, {2} the antagonists and {3}
    /// the related node.
    /// </summary>
    public readonly string BaseName = "";
    /// <summary>
    /// Indexed by (int)RaceType of the client; filled for every valid client race.
    /// </summary>
    public readonly string[] BaseDescriptions = new string[(int)RaceType.Length];
    public readonly string BaseExpiredText = "";
    public readonly string BaseFailedText = "";
    public readonly string BaseOptionNotChosenText = "";
    #endregion

    #region Client requirements
    public readonly List<RaceType> ValidClientRaces = new List<RaceType>();
    public readonly bool ClientRaceMustBeSpacefaring = false;
    public readonly bool ClientRaceMustBeNonSpacefaringToStart = false;
    public readonly bool ClientRaceMustBeNonSpacefaringEntireTime = false;
    /// <summary>
    /// Zero means no requirement.
    /// </summary>
    public readonly float ClientRaceMustHaveAtLeastXMonthsUntilSpacefaring = 0;
    public readonly bool ClientMustBeInFederation = false;
    public readonly bool RequiresNonHostileAllianceRaceClient = false;
    public readonly bool RequiresRaceWithDisease = false;
    public readonly bool ClientRaceShouldHaveBestPossibleRacialCompatibilityToStart = false;
    public readonly bool ClientRaceShouldHaveWorstPossibleRacialCompatibilityToStart = false;
    /// <summary>
    /// Indexed by (int)RCIBarType. Above 1000 in the at-most table, or below -1000 in the
    /// at-least table, means no requirement for that bar.
    /// </summary>
    public readonly float[] MustHavePlanetWithRCIValueAtMostToStart = new float[(int)RCIBarType.Length];
    public readonly float[] MustHavePlanetWithRCIValueAtLeastToStart = new float[(int)RCIBarType.Length];
    #endregion

    #region Antagonist requirements
    public readonly bool RequiresNonFederationRaceTarget = false;
    public readonly bool RequiresNonObscuraRaceTarget = false;
    #endregion

    #region Outcomes
    /// <summary>
    /// A quest is the client race's call for help: a win pays as much credit as fighting off an
    /// AFA or assassin fleet (2300 to 3095), the client's thanks (the 10 the bioterrorist quest
    /// pays of its own) and Federation points (five months' worth); refusing, ignoring or failing
    /// it costs half that thanks.
    /// </summary>
    public readonly int CreditToGainOnWin = 2500;
    public readonly int FederationPointsToGainWithClientRace = 5;
    public readonly int InfluenceToGainWithClientRaceOnWin = 10;
    public readonly InfluenceFactorType InfluenceTypeToGainWithClientRaceOnWin = InfluenceFactorType.AnsweredOurCallForHelp;
    public readonly int InfluenceToLoseWithClientRaceOnLoss = 5;
    public readonly InfluenceFactorType InfluenceTypeToLoseWithClientRaceOnLoss = InfluenceFactorType.RefusedOurCallForHelp;
    /// <summary>
    /// Indexed by (int)RCIBarType; each nonzero entry shifts that bar on all the client's planets
    /// when the quest fails.
    /// </summary>
    public readonly int[] RCIChangeOnAllRacePlanetsIfFailed = new int[(int)RCIBarType.Length];
    /// <summary>
    /// 12 is the same cap the combat seeding already applies on its own, so it limits nothing more.
    /// </summary>
    public readonly int MaxFlagshipsPerSide = 12;
    #endregion

    #region Timing
    public readonly float MinSolarMonthsForQuestToLast = 3;
    public readonly float MaxSolarMonthsForQuestToLast = 3;
    public readonly float MinSolarMonthsBetweenCanHappenAgain = 3;
    public readonly float MaxSolarMonthsBetweenCanHappenAgain = 3;
    /// <summary>
    /// Quests that also go on cooldown when this one starts; null for none.
    /// </summary>
    public readonly QuestType[] RelatedQuestTypesForTimeBetweenTakenAgainTimings = null;
    #endregion

    #region Testing
    /// <summary>
    /// Testing switches: force the quest to be allowed (looser checks) or never allowed, or force
    /// its client race. All off in normal play.
    /// </summary>
    public readonly bool DEBUG_FORCETESTIS_ALLOWED = false;
    public readonly bool DEBUG_FORCETESTIS_NOTALLOWED = false;
    public readonly RaceType DEBUG_FORCETESTWITH_RACETYPE = RaceType.None;
    /// <summary>
    /// True when any quest type has one of the testing switches set.
    /// </summary>
    public static bool DID_FORCE_ANY_ON_OR_OFF = false;
    #endregion

    public static QuestTypeData[] Lookup = new QuestTypeData[(int)QuestType.Length];
    private static bool HasInitialized = false;
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;

        for ( QuestType i = QuestType.None; i < QuestType.Length; i++ )
        {
            QuestTypeData data = new QuestTypeData( i );
            Lookup[(int)i] = data;
            if ( data.DEBUG_FORCETESTIS_ALLOWED || data.DEBUG_FORCETESTIS_NOTALLOWED || data.DEBUG_FORCETESTWITH_RACETYPE != RaceType.None )
                DID_FORCE_ANY_ON_OR_OFF = true;
        }
    }

    private static readonly QuestType[] TransferRCIQuests = new QuestType[] { QuestType.TransferRCI_Economic, QuestType.TransferRCI_Medical, QuestType.TransferRCI_Environmental, QuestType.TransferRCI_PublicOrder };
    /// <summary>
    /// What each of the client's planets loses on the bar the goods were for when the Obscura keep
    /// them: the 20 that distributing boosters, aid, technicians or entertainment adds to every
    /// planet's bar.
    /// </summary>
    private const int RCILostWhenTheObscuraKeepTheGoods = -20;
    private static readonly QuestType[] StealQuests = new QuestType[] { QuestType.StealCureFromObscuraHideout, QuestType.StealGreatWealthFromObscuraHideout, QuestType.StealMedicalMarvelFromObscuraHideout, QuestType.StealEnvironmentalPurifierFromObscuraHideout, QuestType.StealEuphoriaSerumFromObscuraHideout };

    public QuestTypeData( QuestType Type )
    {
        this.Type = Type;
        for ( int i = 0; i < (int)RCIBarType.Length; i++ )
        {
            MustHavePlanetWithRCIValueAtMostToStart[i] = 1000000;
            MustHavePlanetWithRCIValueAtLeastToStart[i] = -1000000;
        }

        bool proceed = true;
        switch ( this.Type )
        {
            case QuestType.None:
            case QuestType.Length:
                proceed = false;
                break;
            case QuestType.FreighterDistressCall:
            case QuestType.ExamineHydralTechToGainNewTech:
            case QuestType.DeliverTerraformingSpecs:
            case QuestType.JointBombingRun:
            case QuestType.JointGroundInvasion:
                break;
            case QuestType.ScientistDefection:
                // The scientist defects from the client race, which loses its techs: no thanks,
                // and no grudge when the player leaves the scientist be.
                FederationPointsToGainWithClientRace = 0;
                InfluenceToGainWithClientRaceOnWin = 0;
                InfluenceToLoseWithClientRaceOnLoss = 0;
                break;
            case QuestType.BioTerroristPlottingEscapeAndAttack:
                // Its win pays the client's thanks of its own.
                InfluenceToGainWithClientRaceOnWin = 0;
                break;
            case QuestType.SpacefaringThroughDestruction:
                ClientRaceMustBeNonSpacefaringEntireTime = true;
                break;
            case QuestType.TransferRCI_Economic:
            case QuestType.TransferRCI_Medical:
            case QuestType.TransferRCI_Environmental:
            case QuestType.TransferRCI_PublicOrder:
                RelatedQuestTypesForTimeBetweenTakenAgainTimings = TransferRCIQuests;
                break;
            case QuestType.StealCureFromObscuraHideout:
                // The cure is stored against the diseases on the client's planets.
                RequiresRaceWithDisease = true;
                RelatedQuestTypesForTimeBetweenTakenAgainTimings = StealQuests;
                RCIChangeOnAllRacePlanetsIfFailed[(int)RCIBarType.Medical] = RCILostWhenTheObscuraKeepTheGoods;
                break;
            case QuestType.StealGreatWealthFromObscuraHideout:
            case QuestType.StealMedicalMarvelFromObscuraHideout:
            case QuestType.StealEnvironmentalPurifierFromObscuraHideout:
            case QuestType.StealEuphoriaSerumFromObscuraHideout:
                RelatedQuestTypesForTimeBetweenTakenAgainTimings = StealQuests;
                // The bar the stolen goods would raise.
                RCIBarType bar = this.Type == QuestType.StealGreatWealthFromObscuraHideout ? RCIBarType.Economic :
                    this.Type == QuestType.StealMedicalMarvelFromObscuraHideout ? RCIBarType.Medical :
                    this.Type == QuestType.StealEnvironmentalPurifierFromObscuraHideout ? RCIBarType.Environmental : RCIBarType.PublicOrder;
                RCIChangeOnAllRacePlanetsIfFailed[(int)bar] = RCILostWhenTheObscuraKeepTheGoods;
                break;
            default:
                throw new Exception( "QuestTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
        }

        if ( proceed )
        {
            for ( RaceType race = RaceType.Acutian; race < RaceType.Length; race++ )
                ValidClientRaces.Add( race );

            BaseName = Language.Current.GetValue( "QuestType_Name_" + this.Type );
            BaseExpiredText = Language.Current.GetValue( "QuestType_Expired_" + this.Type );
            BaseFailedText = Language.Current.GetValue( "QuestType_Failed_" + this.Type );
            BaseOptionNotChosenText = Language.Current.GetValue( "QuestType_OptionNotChosen_" + this.Type );
            // A race-specific description wins over the general one.
            string general = Language.Current.GetValue( "QuestType_Desc_" + this.Type );
            for ( int i = 0; i < ValidClientRaces.Count; i++ )
            {
                string specific = Language.Current.GetValueIfExists( "QuestType_Desc_" + this.Type + "_" + ValidClientRaces[i] );
                BaseDescriptions[(int)ValidClientRaces[i]] = specific.Length > 0 ? specific : general;
            }
        }
    }

    private static readonly List<QuestType> workingQuestTypes = new List<QuestType>();
    /// <summary>
    /// Picks one quest type at random among those off cooldown and tries to build a quest of it.
    /// Returns null when no type is available or the chosen one cannot be built right now.
    /// </summary>
    public static Quest TryToBlindlyCreateAQuest()
    {
        workingQuestTypes.Clear();
        for ( QuestType type = QuestType.FreighterDistressCall; type < QuestType.Length; type++ )
        {
            if ( Lookup[(int)type].DEBUG_FORCETESTIS_NOTALLOWED )
                continue;
            if ( World.Instance.Quests_TimeRemainingUntilCanBeTakenAgain_AtAll[(int)type] > 0 )
                continue;
            workingQuestTypes.Add( type );
        }
        if ( workingQuestTypes.Count == 0 )
            return null;
        QuestType chosen = workingQuestTypes[Configuration.PermanentRandom.Next( 0, workingQuestTypes.Count )];
        workingQuestTypes.Clear();
        return Quest.TryToBlindlyCreate( chosen );
    }
}
