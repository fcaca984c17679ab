using System;
using System.Collections.Generic;

public partial class ContractTypeData {
    #region Per-type data
    /// <summary>
    /// A format string; Contract.GetPrimaryDescription fills in the contract's related parameter.
    /// </summary>
    public readonly string Name = "";
    public readonly string Description = "";
    public readonly ContractSortAndDisplayCategory SortAndDisplay = ContractSortAndDisplayCategory.Unknown;

    /// <summary>
    /// An empty list allows any owner race. The race-specific variants of a deal list their race
    /// here, and the rules keyed on a shared BaseType read RequiresRace[0] to tell them apart.
    /// </summary>
    public readonly List<RaceType> RequiresRace = new List<RaceType>();
    /// <summary>
    /// An empty list allows any hive queen mood; otherwise the node needs a hive queen in one of them.
    /// </summary>
    public readonly List<ThoraxianHiveQueenMood> RequiredMoods = new List<ThoraxianHiveQueenMood>();
    /// <summary>
    /// An empty list allows any ruling Andor party.
    /// </summary>
    public readonly List<AndorPartyType> RequiredParties = new List<AndorPartyType>();
    /// <summary>
    /// The combat scenarios the fight for this contract is drawn from; empty means an exposed
    /// conflict.
    /// </summary>
    public readonly List<ScenarioType> Scenarios = new List<ScenarioType>();

    public readonly bool RequiresSpacefaring;
    public readonly bool NeverForDestroyedPlanets;
    /// <summary>
    /// The player is asking the node's race straight out to join the Federation, so the influence
    /// needed grows with the races already in it.
    /// </summary>
    public readonly bool IsDirectPlayerAction;
    /// <summary>
    /// Influence gained with the client is shared with races hostile to those it is at war with.
    /// </summary>
    public readonly bool AbettingTheEnemyIsAllowed;

    /// <summary>
    /// -10000 is the "no influence requirement" value.
    /// </summary>
    public readonly int BaseRequiresInfluence = -10000;
    /// <summary>
    /// 0 never holds the contract back.
    /// </summary>
    public readonly int MustBeAtLeastSolarMonthBeforeShows = 0;
    /// <summary>
    /// The number choices run from NumberSelectionMinimum to NumberSelectionMaximum in these steps,
    /// so it must stay positive.
    /// </summary>
    public readonly int NumberSelectionStep = 1;
    public readonly string NumberSelectionSuffix = "";

    /// <summary>
    /// The cap passed to the owner's happy or mad multiplier against the related race; 0 leaves
    /// the cost alone.
    /// </summary>
    public readonly int UsesHappyAgainstRaceMultiplier;
    public readonly int UsesMadAgainstRaceMultiplier;

    /// <summary>
    /// 10000 means no limit for the at-most thresholds, and -10000 no minimum for the at-least ones.
    /// </summary>
    public readonly int RequiresPlanetWithAtMost_RCI_Economic = 10000;
    public readonly int RequiresPlanetWithAtMost_RCI_Environmental = 10000;
    public readonly int RequiresPlanetWithAtMost_RCI_Medical = 10000;
    public readonly int RequiresPlanetWithAtMost_RCI_PublicOrder = 10000;
    public readonly int RequiresThisPlanetAtLeast_RCI_Economic = -10000;
    public readonly int RequiresThisPlanetAtLeast_RCI_Environmental = -10000;
    public readonly int RequiresThisPlanetAtLeast_RCI_Medical = -10000;
    public readonly int RequiresThisPlanetAtLeast_RCI_PublicOrder = -10000;

    /// <summary>
    /// Base credit cost of this contract through an Acutian CEO of each industry; 0 or less means a
    /// CEO of that industry cannot take it.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_AcutianIndustryType<int> AcutianBaseCreditCosts = new ZenmevelEnumIndexedArray_AcutianIndustryType<int>( AcutianIndustryType.Length );
    /// <summary>
    /// Cost factor under a Boarine regent with each priority; 0 means no change.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_BoarineRegentPriority<float> CreditCostChangesWithBoarinePriority = new ZenmevelEnumIndexedArray_BoarineRegentPriority<float>( BoarineRegentPriority.MAX );
    /// <summary>
    /// Credits added per Evuck council member of each disposition; negative lowers the cost.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_EvuckCouncilMemberDisposition<float> CreditCostChangesWithEvuckDisposition = new ZenmevelEnumIndexedArray_EvuckCouncilMemberDisposition<float>( EvuckCouncilMemberDisposition.Length );
    /// <summary>
    /// Skylaxian costs shrink or grow with the senate's support for each flagged issue.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_PoliticalIssueType<bool> CreditCostDecreasesWithIssueSupport = new ZenmevelEnumIndexedArray_PoliticalIssueType<bool>( PoliticalIssueType.Length );
    public readonly ZenmevelEnumIndexedArray_PoliticalIssueType<bool> CreditCostIncreasesWithIssueSupport = new ZenmevelEnumIndexedArray_PoliticalIssueType<bool>( PoliticalIssueType.Length );

    /// <summary>
    /// How starting this deal plays out, in the same order Ability decides it: a dispatch, then
    /// outsourcing to an outpost, then an immediate result, otherwise a fight.
    /// </summary>
    public ContractDealExecutionType DealExecutionType {
        get {
            if ( IsDispatch ) return ContractDealExecutionType.Dispatch;
            if ( RequiresOutsourcingType != MetaMapNodeType.None ) return ContractDealExecutionType.Outsourcing;
            if ( IsNonCombatMission ) return ContractDealExecutionType.Immediate;
            return ContractDealExecutionType.Combat;
        }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Race-specific deals are named "Race_Deal". Such a deal requires that race, and when a
    /// Skylaxian_Deal exists it takes that as its BaseType so it shares the Skylaxian rules; the
    /// variants the rules handle on their own keep themselves as base.
    /// </summary>
    private static readonly ContractType[] VariantsWithTheirOwnRules = {
        ContractType.Acutian_PacifyAFADemonstrators,
        ContractType.Acutian_ConvinceOtherRaceToJoinFederation,
        ContractType.Evuck_InviteIntoFederationWhenMilitarilySupreme,
        ContractType.Acutian_InviteIntoFederationWhenMilitarilySupreme,
        ContractType.Boarine_InviteIntoFederationWhenMilitarilySupreme,
        ContractType.Andor_InviteIntoFederationWhenMilitarilySupreme,
        ContractType.Peltian_InviteIntoFederationWhenMilitarilySupreme,
    };

    public ContractTypeData( ContractType Type ) {
        this.Type = Type;
        this.BaseType = Type;

        string typeName = Type.ToString();
        string dealName = typeName;
        int split = typeName.IndexOf( '_' );
        RaceType prefixRace;
        if ( split > 0 && Enum.TryParse( typeName.Substring( 0, split ), out prefixRace ) &&
             prefixRace > RaceType.None && prefixRace < RaceType.Length ) {
            dealName = typeName.Substring( split + 1 );
            RequiresRace.Add( prefixRace );
            ContractType sharedBase;
            if ( prefixRace != RaceType.Skylaxian &&
                 Array.IndexOf( VariantsWithTheirOwnRules, Type ) < 0 &&
                 Enum.TryParse( "Skylaxian_" + dealName, out sharedBase ) )
                this.BaseType = sharedBase;
            this.SortAndDisplay = GetSortAndDisplayForRacialDeal( dealName );
        }
        else if ( typeName.StartsWith( "BuyBribeItem_" ) )
            this.SortAndDisplay = ContractSortAndDisplayCategory.BribePurchasing;
        else if ( typeName.StartsWith( "Quest_" ) ) {
            this.SortAndDisplay = ContractSortAndDisplayCategory.EventBased;
            // Quests hand out their own contracts (Quest), so the contracts window never lists them.
            this.IsNeverOnContractsWindow = true;
        }

        this.IsDeprecated = typeName.Contains( "Deprecated" );

        if ( Type != ContractType.None && Type != ContractType.Length ) {
            this.Name = Language.Current.GetValue( "ContractType_Name_" + typeName );
            this.Description = Language.Current.GetValue( "ContractType_Desc_" + typeName );
        }

        switch ( this.BaseType ) {
            #region the player asks the race straight out to join the Federation
            case ContractType.Skylaxian_VoteToJoinExistingFederation:
            case ContractType.Thoraxian_JoinExistingFederation:
            case ContractType.Skylaxian_PressureToJoinFederationDueToOverwhelmingAttacks:
            case ContractType.Skylaxian_JoinFederationDueToDesperatePublicOrder:
            case ContractType.Acutian_JoinFederationDueToDesperateEconomy:
            case ContractType.Burlust_JoinFederationDueToDesperateEconomy:
            case ContractType.Andor_JoinFederationDueToDesperateEnvironmental:
            case ContractType.Boarine_JoinFederationDueToDesperateEnvironmental:
            case ContractType.Evuck_JoinFederationDueToDesperateMedical:
            case ContractType.Thoraxian_JoinFederationDueToDesperateMedical:
            case ContractType.Skylaxian_InviteIntoFederationWhenMilitarilySupreme:
            case ContractType.Evuck_InviteIntoFederationWhenMilitarilySupreme:
            case ContractType.Acutian_InviteIntoFederationWhenMilitarilySupreme:
            case ContractType.Boarine_InviteIntoFederationWhenMilitarilySupreme:
            case ContractType.Andor_InviteIntoFederationWhenMilitarilySupreme:
            case ContractType.Peltian_InviteIntoFederationWhenMilitarilySupreme:
            case ContractType.Burlust_ConvinceToJoinStrongFederation:
            case ContractType.Burlust_PressureToJoinFederation:
                IsDirectPlayerAction = true;
                break;
            #endregion
            #region helping a race's land grow helps those it is at war with less
            case ContractType.ExpandUsableLandArea_NotPlayerOwned:
            case ContractType.ExpandUsableLandArea_PlayerOwned:
                AbettingTheEnemyIsAllowed = true;
                break;
            #endregion
            #region fights the game opens itself (new game, practice, attackers, a clicked-on fleet, the fight after a search or hunt)
            case ContractType.FirstBattle:
            case ContractType.SurpriseAttackFleet:
            case ContractType.CombatPractice:
            case ContractType.DefendYourselfFromAFAFleet:
            case ContractType.DefendYourselfFromAssassinFleet:
            case ContractType.ActuallyAttackPirateBase:
            case ContractType.ActualFight_AttackAFA:
            case ContractType.ActualFight_RaidPirateConvoyForLootWithHelp:
            case ContractType.ActualFight_SearchNearbyIceBeltForHydralTechnology:
            case ContractType.ActualFight_SearchNearbyAsteroidBeltForHydralTechnology:
                IsNeverOnContractsWindow = true;
                break;
            #endregion
        }

        AddScenariosFor( this.BaseType );
    }

    /// <summary>
    /// The fights whose scenario carries the deal's own name.
    /// </summary>
    private void AddScenariosFor( ContractType ForType ) {
        switch ( ForType ) {
            case ContractType.AttackScienceOutpostDefensiveArmadas:
            case ContractType.AttackManufacturingOutpostDefensiveArmadas:
                Scenarios.Add( ScenarioType.AttackCivilianOutpostDefensiveArmadas );
                break;
            case ContractType.AttackMilitaryOutpostArmadas:
                Scenarios.Add( ScenarioType.AttackMilitaryOutpostDefensiveArmadas );
                break;
            case ContractType.CaptureScienceOutpost:
            case ContractType.CaptureManufacturingOutpost:
                Scenarios.Add( ScenarioType.CaptureCivilianOutpost );
                break;
            case ContractType.DestroyMilitaryOutpost:
                Scenarios.Add( ScenarioType.DestroyMilitaryOutpost );
                break;
            case ContractType.DeliverSpacefaringTech:
                Scenarios.Add( ScenarioType.DeliverSpacefaringTech );
                break;
            case ContractType.DefendYourselfFromAFAFleet:
                Scenarios.Add( ScenarioType.AttackedByAFA );
                break;
            case ContractType.DefendYourselfFromAssassinFleet:
                Scenarios.Add( ScenarioType.AttackedByAssassins );
                break;
            case ContractType.FindAndDestroyPirateBaseWithHelp:
                Scenarios.Add( ScenarioType.ApproachingPirateBase );
                break;
            case ContractType.ActuallyAttackPirateBase:
                Scenarios.Add( ScenarioType.DestroyPirateBase );
                break;
            case ContractType.ActualFight_RaidPirateConvoyForLootWithHelp:
                Scenarios.Add( ScenarioType.RaidPirateConvoy );
                break;
            case ContractType.RaidTraderConvoy:
                Scenarios.Add( ScenarioType.FreighterConvoy );
                break;
            case ContractType.RaidPlanetForTechnology:
                Scenarios.Add( ScenarioType.CaptureTechnology );
                break;
            case ContractType.SmuggleInResistanceFighters:
                Scenarios.Add( ScenarioType.SmuggleInResistanceFighters );
                break;
            case ContractType.Burlust_ChallengePrimeWarlordToDuel:
            case ContractType.Burlust_ChallengeFirstNonPrimeWarlordToDuel:
            case ContractType.Burlust_ChallengeSecondNonPrimeWarlordToDuel:
                Scenarios.Add( ScenarioType.DuelingBurlustWarlord );
                break;
            case ContractType.ActualFight_SearchNearbyIceBeltForHydralTechnology:
            case ContractType.ActualFight_SearchNearbyAsteroidBeltForHydralTechnology:
                Scenarios.Add( ScenarioType.RaidHydralTechnologyLab );
                break;
            case ContractType.AttackPlanetaryDefensiveArmadasWithHelp:
                Scenarios.Add( ScenarioType.AttackPlanetaryDefensiveArmadas );
                break;
            case ContractType.AttackPlanetaryDefensiveArmadasOnYourOwn:
                Scenarios.Add( ScenarioType.AttackPlanetaryDefensiveArmadasOnYourOwn );
                break;
            case ContractType.FirstBattle:
                Scenarios.Add( ScenarioType.FirstEncounter );
                break;
            case ContractType.HoldOffOverwhelmingAttack:
                Scenarios.Add( ScenarioType.HoldOffOverwhelmingAttack );
                break;
            case ContractType.AssistOrbitalBombardment:
                Scenarios.Add( ScenarioType.AssistOrbitalBombardment );
                break;
            case ContractType.ActualFight_AttackAFA:
                Scenarios.Add( ScenarioType.CleaningUpAFA );
                break;
            case ContractType.DestroySpyProbes:
                Scenarios.Add( ScenarioType.AttackLocalSpyProbes );
                break;
            case ContractType.AttackSmugglers:
                Scenarios.Add( ScenarioType.AttackLocalSmugglers );
                break;
            case ContractType.Quest_FreighterDistressCall:
                Scenarios.Add( ScenarioType.Quest_FreighterDistressCall );
                break;
            case ContractType.Quest_ScientistDefection:
                Scenarios.Add( ScenarioType.Quest_ScientistDefection );
                break;
            case ContractType.Quest_AttackDetentionFacility:
                Scenarios.Add( ScenarioType.Quest_AttackDetentionFacility );
                break;
            case ContractType.CombatPractice:
                Scenarios.Add( ScenarioType.CombatPractice );
                break;
            case ContractType.SearchHydralHomeworld:
            case ContractType.SearchHydralHomeworldFriendly:
                Scenarios.Add( ScenarioType.SearchHydralHomeworldForTech );
                break;
        }
    }

    /// <summary>
    /// Sorts a race's political deal ("Race_Deal") by what the deal is about.
    /// </summary>
    private static ContractSortAndDisplayCategory GetSortAndDisplayForRacialDeal( string DealName ) {
        if ( DealName.StartsWith( "Prioritize" ) || DealName.StartsWith( "InvestIn" ) ||
             DealName == "Industrialize" || DealName == "CrackDownOnCrime" || DealName == "HugeTaxBreaks" ||
             DealName == "AccelerateWarshipMobilization" || DealName == "ColonizeMoon" )
            return ContractSortAndDisplayCategory.Political_PlanetaryAdvice;
        if ( DealName == "AttackAnotherRace" || DealName.StartsWith( "StopAttacking" ) )
            return ContractSortAndDisplayCategory.Political_War;
        if ( DealName.Contains( "PirateBase" ) || DealName == "RecallRaidShips" )
            return ContractSortAndDisplayCategory.Political_Pirates;
        if ( DealName.Contains( "AFA" ) )
            return ContractSortAndDisplayCategory.Political_AFA;
        if ( DealName.Contains( "Federation" ) )
            return ContractSortAndDisplayCategory.Political_FederationMembership;
        if ( DealName.Contains( "TradeRoute" ) || DealName.Contains( "Tariff" ) )
            return ContractSortAndDisplayCategory.Political_Trade;
        if ( DealName.Contains( "Election" ) )
            return ContractSortAndDisplayCategory.Political_Elections;
        if ( DealName.Contains( "Duel" ) )
            return ContractSortAndDisplayCategory.Political_Duel;
        if ( DealName.Contains( "Blackmail" ) )
            return ContractSortAndDisplayCategory.Political_Blackmail;
        if ( DealName.Contains( "Race" ) || DealName.Contains( "Prisoner" ) || DealName.Contains( "ShareTech" ) )
            return ContractSortAndDisplayCategory.Political_Diplomacy;
        return ContractSortAndDisplayCategory.Unknown;
    }
    #endregion
}
