using System;
using System.Collections.Generic;

public partial class ContractTypeData {
    #region Per-type data
    /// <summary>
    /// A format string; Contract.GetPrimaryDescription fills in the contract's related parameter.
    /// </summary>
    public readonly string Name = "";
    public readonly string Description = "";
    /// <summary>
    /// Stays Unknown unless a name check or a per-type case sets it. GetSortAndDisplayForRacialDeal
    /// returns Unknown for deal names it does not know.
    /// </summary>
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
    /// <summary>
    /// The constructor sets at most one issue per deal, in either this array or the decreasing one.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_PoliticalIssueType<bool> CreditCostIncreasesWithIssueSupport = new ZenmevelEnumIndexedArray_PoliticalIssueType<bool>( PoliticalIssueType.Length );

    /// <summary>
    /// How starting this deal plays out, in the same order Ability decides it: a dispatch, then
    /// outsourcing to an outpost, then an immediate result, otherwise a fight.
    /// </summary>
    public ContractDealExecutionType DealExecutionType {
        // A political deal reads Immediate unless it is a Burlust duel, which clears
        // IsNonCombatMission and so reads Combat.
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

    /// <summary>
    /// Racial deals whose Skylaxian twin goes by another name: the Thoraxian hive joins, looks
    /// after its workers and expands its infrastructure where the senate votes, invests in medicine
    /// and in infrastructure, and the Burlust prisoner exchange is held with one of its warlords.
    /// </summary>
    private static ContractType GetRenamedSharedBase( ContractType Type ) {
        // Consulted only for race-prefixed types. All three Burlust prisoner exchanges share one
        // Skylaxian base.
        switch ( Type ) {
            case ContractType.Thoraxian_JoinExistingFederation: return ContractType.Skylaxian_VoteToJoinExistingFederation;
            case ContractType.Thoraxian_PrioritizeWorkerHealth: return ContractType.Skylaxian_InvestInMedicine;
            case ContractType.Thoraxian_PrioritizeInfrastructureExpansion: return ContractType.Skylaxian_InvestInInfrastructure;
            case ContractType.Burlust_PrisonerExchange_PrimeWarlord:
            case ContractType.Burlust_PrisonerExchange_FirstNonPrimeWarlord:
            case ContractType.Burlust_PrisonerExchange_SecondNonPrimeWarlord:
                return ContractType.Skylaxian_PrisonerExchange;
        }
        // None tells the caller to try "Skylaxian_" plus the deal name instead.
        return ContractType.None;
    }

    #region The plain values
    // Nothing in the code fixes these numbers, so one plain value stands for each whole group: what
    // a paid contract or deal costs (before the race's own multipliers) and its floor, the Peltian
    // voting proxies and the Burlust warlord leverage a deal costs instead, the surcharge each deal
    // leaves on the race's later deals, the months an outpost works on an outsourced contract, a
    // dispatch's daily credit and influence, the counts and amounts offered, and how low a
    // "desperate" RCI bar has fallen.
    private const int PlainCreditCost = 500;
    private const int PlainCreditMinimum = 100;
    private const int PlainVotingProxyCost = 10;
    private const int PlainLeverageCost = 20;
    private const int PlainMeddlingSurcharge = 50;
    private const int PlainOutsourcingMonths = 6;
    private const float PlainDispatchCreditMin = 5f;
    private const float PlainDispatchCreditMax = 10f;
    private const float PlainDispatchInfluence = 0.25f;
    private const int PlainCountMaximum = 10;
    private const int PlainResourceStep = 100;
    /// <summary>
    /// With PlainResourceStep, the amount choices run from 100 to 1000.
    /// </summary>
    private const int PlainResourceMaximum = 1000;
    private const int PlainDesperateRCI = -1000;
    private const float PlainEvuckDispositionShift = 50f;
    #endregion

    /// <summary>
    /// Steps run in a fixed order: base type and sort from the name, shared flags, race additions,
    /// the political defaults, per-type rules, then the race's costs. Later steps read or override
    /// earlier ones, so they cannot be reordered freely.
    /// </summary>
    public ContractTypeData( ContractType Type ) {
        this.Type = Type;
        // Every type starts as its own base. Only race-prefixed names can be given another base
        // below.
        this.BaseType = Type;

        string typeName = Type.ToString();
        // Stays the full type name unless a race prefix is stripped below. The Acutian and
        // Skylaxian lookups match on it.
        string dealName = typeName;
        // IndexOf gives -1 for a name with no underscore and 0 for a leading one. Both skip the
        // race branch.
        int split = typeName.IndexOf( '_' );
        RaceType prefixRace;
        // The range check keeps None and Length from counting as races.
        if ( split > 0 && Enum.TryParse( typeName.Substring( 0, split ), out prefixRace ) &&
             prefixRace > RaceType.None && prefixRace < RaceType.Length ) {
            dealName = typeName.Substring( split + 1 );
            RequiresRace.Add( prefixRace );
            ContractType sharedBase;
            // Renamed twins are checked first because no Skylaxian_ member carries their deal
            // name. Otherwise a non-Skylaxian deal outside VariantsWithTheirOwnRules takes
            // Skylaxian_ plus its deal name when that exists: Andor_BrokerTradeRoute takes
            // Skylaxian_BrokerTradeRoute.
            if ( GetRenamedSharedBase( Type ) != ContractType.None )
                this.BaseType = GetRenamedSharedBase( Type );
            else if ( prefixRace != RaceType.Skylaxian &&
                 Array.IndexOf( VariantsWithTheirOwnRules, Type ) < 0 &&
                 Enum.TryParse( "Skylaxian_" + dealName, out sharedBase ) )
                this.BaseType = sharedBase;
            else {
                // A deal no Skylaxian holds is shared with the first race that offers it, which is
                // the one the rules name (JoinFederationDueToDesperate...).
                for ( ContractType other = ContractType.SurpriseAttackFleet; other < Type; other++ ) {
                    // Only members declared before Type are scanned, so the result depends on
                    // ContractType's order. The first earlier member with the same text after its
                    // first underscore becomes the base, whatever its prefix is. Skylaxian deals
                    // also reach this loop, because the branch above skips them.
                    string otherName = other.ToString();
                    int otherSplit = otherName.IndexOf( '_' );
                    if ( otherSplit > 0 && otherName.Substring( otherSplit + 1 ) == dealName &&
                         Array.IndexOf( VariantsWithTheirOwnRules, Type ) < 0 ) {
                        this.BaseType = other;
                        break;
                    }
                }
            }
            // Derived from the deal name; cases in the per-type switch may replace it.
            this.SortAndDisplay = GetSortAndDisplayForRacialDeal( dealName );
        }
        else if ( typeName.StartsWith( "BuyBribeItem_" ) )
            this.SortAndDisplay = ContractSortAndDisplayCategory.BribePurchasing;
        else if ( typeName.StartsWith( "Quest_" ) ) {
            this.SortAndDisplay = ContractSortAndDisplayCategory.EventBased;
            // Quests hand out their own contracts (Quest), so the contracts window never lists them.
            this.IsNeverOnContractsWindow = true;
        }

        // A name containing "Deprecated" anywhere is flagged.
        this.IsDeprecated = typeName.Contains( "Deprecated" );

        // None and Length skip the lookup and keep Name and Description as "".
        if ( Type != ContractType.None && Type != ContractType.Length ) {
            this.Name = Language.Current.GetValue( "ContractType_Name_" + typeName );
            this.Description = Language.Current.GetValue( "ContractType_Desc_" + typeName );
        }

        // Keyed on BaseType, so racial twins inherit these flags. Thoraxian_JoinExistingFederation
        // has Skylaxian_VoteToJoinExistingFederation as its base and so also becomes a direct
        // player action.
        switch ( this.BaseType ) {
            #region the player asks the race straight out to join the Federation
            case ContractType.Skylaxian_VoteToJoinExistingFederation:
            case ContractType.Skylaxian_PressureToJoinFederationDueToOverwhelmingAttacks:
            case ContractType.Skylaxian_JoinFederationDueToDesperatePublicOrder:
            case ContractType.Acutian_JoinFederationDueToDesperateEconomy:
            case ContractType.Andor_JoinFederationDueToDesperateEnvironmental:
            case ContractType.Evuck_JoinFederationDueToDesperateMedical:
            case ContractType.Skylaxian_InviteIntoFederationWhenMilitarilySupreme:
            case ContractType.Evuck_InviteIntoFederationWhenMilitarilySupreme:
            case ContractType.Acutian_InviteIntoFederationWhenMilitarilySupreme:
            case ContractType.Boarine_InviteIntoFederationWhenMilitarilySupreme:
            case ContractType.Andor_InviteIntoFederationWhenMilitarilySupreme:
            case ContractType.Peltian_InviteIntoFederationWhenMilitarilySupreme:
            case ContractType.Burlust_ConvinceToJoinStrongFederation:
            case ContractType.Burlust_PressureToJoinFederation:
                // IsDirectPlayerAction also lifts the Acutian industry and Boarine priority
                // restrictions in the cost block.
                IsDirectPlayerAction = true;
                IsFederationJoinExistingDeal = true;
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

        #region Deals of the Andors and Boarines that carry no race prefix
        // Switches on Type and must run before dealRace is read. Subvert and Encourage carry no
        // prefix, and only this gives them a race for the Boarine category and pricing below. The
        // Contains check keeps a prefixed Andor_ deal, whose race is already added, at a single
        // entry.
        switch ( Type ) {
            case ContractType.SubvertRelationsBetweenRaces:
            case ContractType.EncourageRelationsBetweenRaces:
                RequiresRace.Add( RaceType.Boarine );
                // Set before the political block, so GetPoliticalCategory and the Boarine
                // priorities see Political_Diplomacy.
                this.SortAndDisplay = ContractSortAndDisplayCategory.Political_Diplomacy;
                break;
            default:
                // A deal with an Andor party, or a speech, requires the Andor race even when its
                // name has no prefix.
                if ( GetAndorPartyForDeal( Type ) != AndorPartyType.None || Type == ContractType.MakeImpassionedSpeechForParty || Type == ContractType.MakeConvincingArgumentsAgainstParty )
                    if ( !RequiresRace.Contains( RaceType.Andor ) )
                        RequiresRace.Add( RaceType.Andor );
                break;
        }
        #endregion

        // The race whose planets offer this deal or contract, if only one does.
        RaceType dealRace = RequiresRace.Count == 1 ? RequiresRace[0] : RaceType.None;
        // dealRace reads RequiresRace as it stands here. Races that the per-type switch adds
        // later, for the assassinations, bribe items and the Acutian building, are not seen by it
        // or by the political blocks.
        bool isPoliticalDeal = GetIsPoliticalDeal( Type, dealRace );

        #region Political deals: what every deal shares
        if ( isPoliticalDeal ) {
            // A deal is struck with the race of the planet the home fleet is docked at, through
            // its politics window, and takes effect at once (a duel is fought instead).
            this.Division = ContractDivision.None;
            // Category is fixed from SortAndDisplay as it stands now. A SortAndDisplay set later
            // in the per-type switch changes the listing but never the category.
            this.Category = GetPoliticalCategory( dealRace, Type, this.SortAndDisplay );
            // Every Andor deal except the speeches is offered only while its own party rules. The
            // speeches pick a party instead, through RequiresAndorPartySelection.
            if ( dealRace == RaceType.Andor && this.Category != ContractCategory.Political_Speeches )
                RequiredParties.Add( GetAndorPartyForDeal( Type ) );
            // Every political deal starts out immediate. The duel case in the per-type switch
            // clears this again, which works only because that switch runs after this block.
            this.IsNonCombatMission = true;
            this.RequiresMajorDockableNode = true;
            this.NeverForDestroyedPlanets = true;
            this.RequiresSpacefaring = true;
            this.RequiresNotPlayerOwned = true;
            this.RequiresNonObscuraNonBetrayal = true;
            this.UsesInfluenceMultiplier = true;
            // 50 credits are added to the race's later deals for every deal struck.
            this.AddedCreditCostFromMeddling = PlainMeddlingSurcharge;
        }
        #endregion

        #region Per-type rules, grouped by base type
        // Runs after the shared political block, so a field set in both ends with the value set
        // here, such as a duel's IsNonCombatMission or a deal's SortAndDisplay. Category stays as
        // the political block fixed it.
        switch ( this.BaseType ) {
            #region attacks on a race's space forces and outposts (hostile, fought)
            case ContractType.AttackScienceOutpostDefensiveArmadas:
            case ContractType.AttackManufacturingOutpostDefensiveArmadas:
            case ContractType.AttackMilitaryOutpostArmadas:
            case ContractType.CaptureScienceOutpost:
            case ContractType.CaptureManufacturingOutpost:
            case ContractType.DestroyMilitaryOutpost:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.HinderLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.AttackLocalSpaceForces;
                // A destroyed planet docks like an outpost but is none.
                this.RequiresOutpost = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresNotPlayerOwned = true;
                // The default covers both military outpost cases.
                switch ( this.BaseType ) {
                    case ContractType.AttackScienceOutpostDefensiveArmadas:
                    case ContractType.CaptureScienceOutpost:
                        this.RequiresMetaMapNodeType = MetaMapNodeType.ScienceOutpost;
                        break;
                    case ContractType.AttackManufacturingOutpostDefensiveArmadas:
                    case ContractType.CaptureManufacturingOutpost:
                        this.RequiresMetaMapNodeType = MetaMapNodeType.ManufacturingOutpost;
                        break;
                    default:
                        this.RequiresMetaMapNodeType = MetaMapNodeType.MilitaryOutpost;
                        break;
                }
                // Only the outpost attacks, the planetary attacks and the tech raid launch
                // reserves.
                this.ParentNodeLaunchesEmergencyReserveSquadronsIfNoDefenseArmada = true;
                this.GainCreditHostileStyle = 1;
                // Fought contracts set one month of fast-forward after a withdrawal. The immediate
                // acts that set any use NumberOfMonthsToSuperFastForwardAfterContractComplete
                // instead.
                this.NumberOfExtraMonthsToSuperFastForwardAfterIfWithdrawFromContract = 1;
                break;
            case ContractType.AttackPlanetaryDefensiveArmadasWithHelp:
            case ContractType.AttackPlanetaryDefensiveArmadasOnYourOwn:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.HinderLocals;
                // WithHelp is listed as a joint mission, OnYourOwn as an attack on local forces.
                this.SortAndDisplay = this.BaseType == ContractType.AttackPlanetaryDefensiveArmadasWithHelp ? ContractSortAndDisplayCategory.JointMission : ContractSortAndDisplayCategory.AttackLocalSpaceForces;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresNotPlayerOwned = true;
                this.RequiresSpacefaring = true;
                // The race that helps is chosen (and rewarded with influence when it is won).
                this.RequiresFirstRaceSelection = this.BaseType == ContractType.AttackPlanetaryDefensiveArmadasWithHelp;
                this.ParentNodeLaunchesEmergencyReserveSquadronsIfNoDefenseArmada = true;
                this.GainCreditHostileStyle = 1;
                this.NumberOfExtraMonthsToSuperFastForwardAfterIfWithdrawFromContract = 1;
                break;
            case ContractType.RaidTraderConvoy:
            case ContractType.RaidPlanetForTechnology:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.HinderLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.SpaceBasedRaid;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresNotPlayerOwned = true;
                this.RequiresSpacefaring = true;
                if ( this.BaseType == ContractType.RaidTraderConvoy )
                    this.RequiresResourceSelection = true;
                else {
                    this.RequiresTechSelection = true;
                    // Each theft makes the race's later prices dearer (CreditCostFromPriorTechThefts).
                    this.UsesCreditIncreasesFromPriorTechs = true;
                    this.ParentNodeLaunchesEmergencyReserveSquadronsIfNoDefenseArmada = true;
                }
                this.GainCreditHostileStyle = 1;
                this.NumberOfExtraMonthsToSuperFastForwardAfterIfWithdrawFromContract = 1;
                break;
            case ContractType.HelpInvaderArmadasWithAttack:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.HinderLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.HostileIntervention;
                this.RequiresMajorDockableNode = true;
                this.RequiresNotPlayerOwned = true;
                this.GainCreditHostileStyle = 1;
                this.NumberOfExtraMonthsToSuperFastForwardAfterIfWithdrawFromContract = 1;
                break;
            case ContractType.SmuggleInResistanceFighters:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.HinderLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.HostileIntervention;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresNotPlayerOwned = true;
                this.RequiresFirstRaceSelection = true;
                this.GainCreditHostileStyle = 1;
                this.NumberOfExtraMonthsToSuperFastForwardAfterIfWithdrawFromContract = 1;
                break;
            case ContractType.SearchHydralHomeworld:
            case ContractType.SearchHydralHomeworldFriendly:
                this.Category = ContractCategory.Normal;
                // Division and credit style switch together: AssistLocals with friendly credit, or
                // HinderLocals with hostile credit.
                this.Division = this.BaseType == ContractType.SearchHydralHomeworldFriendly ? ContractDivision.AssistLocals : ContractDivision.HinderLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.HydralTech;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresNotPlayerOwned = true;
                if ( this.BaseType == ContractType.SearchHydralHomeworldFriendly )
                    this.GainCreditFriendlyStyle = 1;
                else
                    this.GainCreditHostileStyle = 1;
                this.NumberOfExtraMonthsToSuperFastForwardAfterIfWithdrawFromContract = 1;
                break;
            #endregion

            #region fights for the locals
            case ContractType.DeliverSpacefaringTech:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.FriendlyIntervention;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresNonSpacefaring = true;
                this.RequiresNotPlayerOwned = true;
                this.NumberOfExtraMonthsToSuperFastForwardAfterIfWithdrawFromContract = 1;
                break;
            // No kill credit or withdraw fast-forward is set here. The ActuallyAttackPirateBase
            // and ActualFight_ cases below set both.
            case ContractType.FindAndDestroyPirateBaseWithHelp:
            case ContractType.RaidPirateConvoyForLootWithHelp:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.JointMission;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresSpacefaring = true;
                break;
            case ContractType.AttackAFAOnFederationPlanet:
            case ContractType.AttackAFAOnNonFederationPlanet:
                this.Category = ContractCategory.Normal;
                // The Federation's own planets want their anti-Federation insurgents gone; the
                // others count it as an attack on their populace.
                this.Division = this.BaseType == ContractType.AttackAFAOnFederationPlanet ? ContractDivision.AssistLocals : ContractDivision.HinderLocals;
                this.SortAndDisplay = this.BaseType == ContractType.AttackAFAOnFederationPlanet ? ContractSortAndDisplayCategory.FriendlyIntervention : ContractSortAndDisplayCategory.HostileIntervention;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                // Exactly one of the two is true, chosen by BaseType.
                this.RequiresFederationNode = this.BaseType == ContractType.AttackAFAOnFederationPlanet;
                this.RequiresNonFederationNode = this.BaseType == ContractType.AttackAFAOnNonFederationPlanet;
                break;
            case ContractType.HelpDefendAgainstInvaderArmadas_NonPlayerPlanet:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.FriendlyIntervention;
                this.RequiresMajorDockableNode = true;
                this.RequiresNotPlayerOwned = true;
                this.GainCreditFriendlyStyle = 1;
                this.NumberOfExtraMonthsToSuperFastForwardAfterIfWithdrawFromContract = 1;
                break;
            case ContractType.HelpDefendAgainstInvaderArmadas_PlayerPlanet:
            case ContractType.DefendOutpost:
            case ContractType.HoldOffOverwhelmingAttack:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.LoneDefense;
                // DefendOutpost needs an outpost; the other two need a major node.
                if ( this.BaseType == ContractType.DefendOutpost )
                    this.RequiresOutpost = true;
                else
                    this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                // Only the player-planet variant restricts ownership; the other two take any
                // owner.
                if ( this.BaseType == ContractType.HelpDefendAgainstInvaderArmadas_PlayerPlanet )
                    this.RequiresPlayerOwned = true;
                if ( this.BaseType == ContractType.HoldOffOverwhelmingAttack )
                    this.RequiresLocalOverwhelmingAttack = true;
                // On the player's own node the player's side stands where the defenders would.
                this.TreatPlayerSideAsFirstAISideForAllegianceRulesIfParentNodeIsPlayerOwned = true;
                this.GainCreditFriendlyStyle = 1;
                this.NumberOfExtraMonthsToSuperFastForwardAfterIfWithdrawFromContract = 1;
                break;
            case ContractType.DefendPlanetFromSplinterFaction:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.EventBased;
                this.RequiresMajorDockableNode = true;
                // Beyond the major node, only the splinter-faction event limits where this
                // appears.
                this.RequiresEventType = NodeEventType.SplinterFactionsAttacking;
                this.GainCreditFriendlyStyle = 1;
                this.NumberOfExtraMonthsToSuperFastForwardAfterIfWithdrawFromContract = 1;
                break;
            case ContractType.AssistOrbitalBombardment:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.JointMission;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresNotPlayerOwned = true;
                this.RequiresSpacefaring = true;
                // The race whose planet is bombarded.
                this.RequiresFirstRaceSelection = true;
                this.GainCreditFriendlyStyle = 1;
                this.NumberOfExtraMonthsToSuperFastForwardAfterIfWithdrawFromContract = 1;
                break;
            case ContractType.DestroySpyProbes:
            case ContractType.AttackSmugglers:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.AttackLocalSpaceForces;
                // Exactly one of these is true. Credit is hostile-style even though the division
                // assists the locals.
                this.RequiresLocalSpyProbes = this.BaseType == ContractType.DestroySpyProbes;
                this.RequiresLocalSmugglers = this.BaseType == ContractType.AttackSmugglers;
                this.GainCreditHostileStyle = 1;
                this.NumberOfExtraMonthsToSuperFastForwardAfterIfWithdrawFromContract = 1;
                break;
            // No node, ownership or credit rule is set here. The ActualFight_ search types below
            // carry the kill credit.
            case ContractType.SearchNearbyIceBeltForHydralTechnology:
            case ContractType.SearchNearbyAsteroidBeltForHydralTechnology:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.HydralTech;
                break;
            // These types are also in the never-listed group above. No Division is set here.
            case ContractType.ActuallyAttackPirateBase:
            case ContractType.ActualFight_RaidPirateConvoyForLootWithHelp:
            case ContractType.ActualFight_AttackAFA:
            case ContractType.ActualFight_SearchNearbyIceBeltForHydralTechnology:
            case ContractType.ActualFight_SearchNearbyAsteroidBeltForHydralTechnology:
                // The fight another contract opens pays for each kill like any raid.
                this.Category = ContractCategory.Normal;
                this.GainCreditHostileStyle = 1;
                this.NumberOfExtraMonthsToSuperFastForwardAfterIfWithdrawFromContract = 1;
                break;
            #endregion

            #region covert and hostile acts done at once
            case ContractType.BuyInformant:
            case ContractType.HireBioTerrorists:
            case ContractType.HireSaboteurs:
            case ContractType.HireSaboteursAgainstMoonColony:
            case ContractType.PlantFalseEvidenceOfInternationalConspiracy:
            case ContractType.AssassinateHiveQueen:
            case ContractType.AssassinateEvuckCouncilMember:
            case ContractType.AssassinateBoarineRegent:
            case ContractType.AttackSkylaxianSenate:
            case ContractType.AttackAndorParliament:
            case ContractType.Burlust_AssassinatePrimeWarlord:
            case ContractType.Burlust_AssassinateFirstNonPrimeWarlord:
            case ContractType.Burlust_AssassinateSecondNonPrimeWarlord:
            case ContractType.InciteResistance:
            case ContractType.PrisonBreak:
            case ContractType.DropOffResistanceFighters:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.HinderLocals;
                this.IsNonCombatMission = true;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresNotPlayerOwned = true;
                // Hostile acts use UsesBadInfluenceMultiplier, where friendly paid acts use
                // UsesInfluenceMultiplier.
                this.UsesBadInfluenceMultiplier = true;
                this.NumberOfMonthsToSuperFastForwardAfterContractComplete = 1;
                // The default covers PlantFalseEvidence, the assassinations and the attacks on the
                // senate and parliament. All of them need an informant.
                switch ( this.BaseType ) {
                    case ContractType.BuyInformant:
                        this.SortAndDisplay = ContractSortAndDisplayCategory.CriminalActivity;
                        break;
                    case ContractType.HireBioTerrorists:
                    case ContractType.HireSaboteurs:
                    case ContractType.HireSaboteursAgainstMoonColony:
                        this.SortAndDisplay = ContractSortAndDisplayCategory.DamagePlanet;
                        // Saboteurs need the informant that BuyInformant places.
                        this.RequiresLocalInformant = true;
                        // Only HireSaboteurs picks a building and a count. The moon-colony job
                        // picks a resource, and the bio-terrorists pick nothing.
                        this.RequiresBuildingTypeSelection = this.BaseType == ContractType.HireSaboteurs;
                        this.RequiresNumberSelection = this.BaseType == ContractType.HireSaboteurs;
                        this.RequiresResourceSelection = this.BaseType == ContractType.HireSaboteursAgainstMoonColony;
                        break;
                    case ContractType.InciteResistance:
                    case ContractType.PrisonBreak:
                    case ContractType.DropOffResistanceFighters:
                        this.SortAndDisplay = this.BaseType == ContractType.DropOffResistanceFighters ? ContractSortAndDisplayCategory.InventoryTransfer : ContractSortAndDisplayCategory.HostileIntervention;
                        // The race whose people rise up (or are dropped off).
                        this.RequiresFirstRaceSelection = true;
                        break;
                    default:
                        this.SortAndDisplay = ContractSortAndDisplayCategory.CriminalActivity;
                        this.RequiresLocalInformant = true;
                        this.RequiresFirstRaceSelection = this.BaseType == ContractType.PlantFalseEvidenceOfInternationalConspiracy;
                        break;
                }
                // Added after dealRace was read, so the political blocks never see these races.
                // The Burlust assassinations already have Burlust from their prefix.
                switch ( this.BaseType ) {
                    case ContractType.AssassinateHiveQueen: this.RequiresRace.Add( RaceType.Thoraxian ); break;
                    case ContractType.AssassinateEvuckCouncilMember: this.RequiresRace.Add( RaceType.Evuck ); break;
                    case ContractType.AssassinateBoarineRegent: this.RequiresRace.Add( RaceType.Boarine ); break;
                    case ContractType.AttackSkylaxianSenate: this.RequiresRace.Add( RaceType.Skylaxian ); break;
                    case ContractType.AttackAndorParliament: this.RequiresRace.Add( RaceType.Andor ); break;
                }
                // Dropping off one's prisoners costs nothing; every other act is paid for.
                if ( this.BaseType != ContractType.DropOffResistanceFighters ) {
                    this.CreditCost = PlainCreditCost;
                    this.CreditMinimum = PlainCreditMinimum;
                }
                break;
            #endregion

            #region the locals pay for harm done to a rival planet
            case ContractType.DumpToxicWasteOnPlanet:
            case ContractType.UndermineRivalEconomy:
            case ContractType.UseSpyProbesToEcologicallyDamagePlanet:
            case ContractType.UseSpyProbesToUnderminePlanetEconomy:
            case ContractType.UseSpyProbesToCausePlanetaryUnrest:
            case ContractType.UseSpyProbesToPoisonPopulation:
            case ContractType.UseSpyProbesToDisruptShipbuilding:
            case ContractType.LaunchPlanetcrackerAtPlanet:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.DamagePlanet;
                this.IsNonCombatMission = true;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresNotPlayerOwned = true;
                this.RequiresSpacefaring = true;
                // The planet picked here is the one harmed.
                this.RequiresPlanetSelection = true;
                this.CreditCost = PlainCreditCost;
                this.CreditMinimum = PlainCreditMinimum;
                this.UsesInfluenceMultiplier = true;
                this.NumberOfMonthsToSuperFastForwardAfterContractComplete = 1;
                break;
            #endregion

            #region friendly acts done at once
            // Needs an outpost the player owns, unlike the other gifts, which need a node the
            // player does not own.
            case ContractType.GiftOutpost:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.Diplomacy;
                this.IsNonCombatMission = true;
                this.RequiresOutpost = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresPlayerOwned = true;
                // The race that receives it.
                this.RequiresFirstRaceSelection = true;
                break;
            case ContractType.GiftTechnology:
            case ContractType.GiftRawResources:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = this.BaseType == ContractType.GiftTechnology ? ContractSortAndDisplayCategory.Diplomacy : ContractSortAndDisplayCategory.RawResources;
                this.IsNonCombatMission = true;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresNotPlayerOwned = true;
                if ( this.BaseType == ContractType.GiftTechnology )
                    this.RequiresTechSelection = true;
                else {
                    this.RequiresResourceSelection = true;
                    this.RequiresNumberSelection = true;
                    // The choices run 100, 200, up to 1000: ten options.
                    this.NumberSelectionMinimum = PlainResourceStep;
                    this.NumberSelectionMaximum = PlainResourceMaximum;
                    this.NumberSelectionStep = PlainResourceStep;
                }
                break;
            case ContractType.HireDiplomat:
            case ContractType.FireDiplomat:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.Diplomacy;
                this.IsNonCombatMission = true;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresNotPlayerOwned = true;
                this.RequiresSpacefaring = true;
                // Only hiring costs credits; firing is free.
                if ( this.BaseType == ContractType.HireDiplomat ) {
                    this.CreditCost = PlainCreditCost;
                    this.CreditMinimum = PlainCreditMinimum;
                    this.UsesInfluenceMultiplier = true;
                }
                break;
            // No ownership rule applies, so any outpost can be repaired for 500 credits.
            case ContractType.RepairOutpost:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.Diplomacy;
                this.IsNonCombatMission = true;
                this.RequiresOutpost = true;
                this.NeverForDestroyedPlanets = true;
                this.CreditCost = PlainCreditCost;
                this.CreditMinimum = PlainCreditMinimum;
                this.NumberOfMonthsToSuperFastForwardAfterContractComplete = 1;
                break;
            case ContractType.DropOffExpatriates:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.InventoryTransfer;
                this.IsNonCombatMission = true;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresNotPlayerOwned = true;
                this.RequiresFirstRaceSelection = true;
                break;
            case ContractType.PlaceAttackBeacon:
            case ContractType.RemoveAttackBeacon:
                // Betrayal mode only: the beacon sends the player's own race against this planet.
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.HinderLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.HostileIntervention;
                this.IsNonCombatMission = true;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresNotPlayerOwned = true;
                break;
            // SortAndDisplay stays BribePurchasing from the name check above. The race is added
            // after dealRace was read, so these deals are never political.
            case ContractType.BuyBribeItem_Acutians:
            case ContractType.BuyBribeItem_Boarines:
            case ContractType.BuyBribeItem_Burlusts:
            case ContractType.BuyBribeItem_Evucks:
            case ContractType.BuyBribeItem_Peltians:
            case ContractType.BuyBribeItem_Thoraxians:
            case ContractType.BuyBribeItem_Skylaxians:
                // Each race sells its bribe items at its own planets; the price is the item's
                // BuyPrice times the number bought, paid when the purchase goes through.
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.IsNonCombatMission = true;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresSpacefaring = true;
                this.RequiresBribeItemSelection = true;
                this.RequiresNumberSelection = true;
                this.NumberSelectionMinimum = 1;
                this.NumberSelectionMaximum = PlainCountMaximum;
                switch ( this.BaseType ) {
                    case ContractType.BuyBribeItem_Acutians: this.RequiresRace.Add( RaceType.Acutian ); break;
                    case ContractType.BuyBribeItem_Boarines: this.RequiresRace.Add( RaceType.Boarine ); break;
                    case ContractType.BuyBribeItem_Burlusts: this.RequiresRace.Add( RaceType.Burlust ); break;
                    case ContractType.BuyBribeItem_Evucks: this.RequiresRace.Add( RaceType.Evuck ); break;
                    case ContractType.BuyBribeItem_Peltians: this.RequiresRace.Add( RaceType.Peltian ); break;
                    case ContractType.BuyBribeItem_Thoraxians: this.RequiresRace.Add( RaceType.Thoraxian ); break;
                    case ContractType.BuyBribeItem_Skylaxians: this.RequiresRace.Add( RaceType.Skylaxian ); break;
                }
                break;
            // These carry a race prefix but are excluded by GetIsPoliticalDeal, so they cost a
            // flat 500 with a 100 floor, like the other purchases.
            case ContractType.Evuck_BuyBlackmailAgainstBurlusts:
            case ContractType.Burlust_BuyGossip:
            case ContractType.Burlust_HireBurlustSpies:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.CriminalActivity;
                this.IsNonCombatMission = true;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresNotPlayerOwned = true;
                this.CreditCost = PlainCreditCost;
                this.CreditMinimum = PlainCreditMinimum;
                break;
            case ContractType.HireScientists_AtPlanet:
            case ContractType.HireConstructionWorkers_AtPlanet:
            case ContractType.HireSecurity_AtMyOutpost:
                // Paid per head when hired (the count chosen times the going rate).
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.ContractorsNotAtBlackMarket;
                this.IsNonCombatMission = true;
                // Security goes to the player's own outpost; scientists and workers go to any
                // major node.
                if ( this.BaseType == ContractType.HireSecurity_AtMyOutpost ) {
                    this.RequiresOutpost = true;
                    this.NeverForDestroyedPlanets = true;
                    this.RequiresPlayerOwned = true;
                } else {
                    this.RequiresMajorDockableNode = true;
                    this.NeverForDestroyedPlanets = true;
                }
                this.RequiresNumberSelection = true;
                this.NumberSelectionMinimum = 1;
                this.NumberSelectionMaximum = PlainCountMaximum;
                break;
            #endregion

            #region the black market
            case ContractType.HireSecurity_AtBlackMarket:
            case ContractType.HireScientists_AtBlackMarket:
            case ContractType.HireConstructionWorkers_AtBlackMarket:
            case ContractType.BuyHydralTech:
            case ContractType.BuyHydralTech_Weapons:
            case ContractType.BuyHydralTech_Offensive:
            case ContractType.BuyHydralTech_Operations:
            case ContractType.BuyHydralTech_SpecialAbility:
            case ContractType.SellBribeItem:
            case ContractType.SellRawResources:
            case ContractType.SellPrisoners:
                // Bought or sold by the piece at the price the completion names.
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.BlackMarket;
                this.IsNonCombatMission = true;
                this.RequiresMetaMapNodeType = MetaMapNodeType.BlackMarket;
                this.RequiresNumberSelection = true;
                this.NumberSelectionMinimum = 1;
                this.NumberSelectionMaximum = PlainCountMaximum;
                // The BuyHydralTech_ subtypes fall to the default and are listed as
                // HydralTechSubgroup.
                switch ( this.BaseType ) {
                    case ContractType.HireSecurity_AtBlackMarket:
                    case ContractType.HireScientists_AtBlackMarket:
                    case ContractType.HireConstructionWorkers_AtBlackMarket:
                        this.SortAndDisplay = ContractSortAndDisplayCategory.ContractorsAtBlackMarket;
                        break;
                    case ContractType.BuyHydralTech:
                        this.SortAndDisplay = ContractSortAndDisplayCategory.HydralTech;
                        break;
                    case ContractType.SellBribeItem:
                        this.SortAndDisplay = ContractSortAndDisplayCategory.BlackMarketSales;
                        this.RequiresBribeItemSelection = true;
                        break;
                    case ContractType.SellRawResources:
                        this.SortAndDisplay = ContractSortAndDisplayCategory.BlackMarketSales;
                        this.RequiresResourceSelection = true;
                        // Replaces the 1-10 range set above with 100-1000 in steps of 100.
                        this.NumberSelectionMinimum = PlainResourceStep;
                        this.NumberSelectionMaximum = PlainResourceMaximum;
                        this.NumberSelectionStep = PlainResourceStep;
                        break;
                    case ContractType.SellPrisoners:
                        this.SortAndDisplay = ContractSortAndDisplayCategory.BlackMarketSales;
                        // The race whose pilots are sold.
                        this.RequiresFirstRaceSelection = true;
                        break;
                    default:
                        this.SortAndDisplay = ContractSortAndDisplayCategory.HydralTechSubgroup;
                        break;
                }
                break;
            #endregion

            #region outsourced to one of the player's outposts
            case ContractType.HelpResearchVaccine:
            case ContractType.BoostScientificResearch:
            case ContractType.BoostOutpostAndBuildingConstruction:
            case ContractType.HelpConstructAcutianIndustrialBuilding:
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.Outsourcing;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresNotPlayerOwned = true;
                this.RequiresSpacefaring = true;
                // Six months before the outpost player's science or manufacturing shortens it.
                this.BaseOutsourcingDurationInMonths = PlainOutsourcingMonths;
                // Research goes to a science outpost, building work to a manufacturing outpost,
                // whose player's science or manufacturing shortens it.
                if ( this.BaseType == ContractType.HelpResearchVaccine || this.BaseType == ContractType.BoostScientificResearch ) {
                    this.RequiresOutsourcingType = MetaMapNodeType.ScienceOutpost;
                    this.IsOutsourcingDurationReducedByPlayerScience = true;
                } else {
                    this.RequiresOutsourcingType = MetaMapNodeType.ManufacturingOutpost;
                    this.IsOutsourcingDurationReducedByPlayerManufacturing = true;
                }
                if ( this.BaseType == ContractType.HelpConstructAcutianIndustrialBuilding ) {
                    // Added after dealRace was read, so this Acutian-only deal stays
                    // non-political.
                    this.RequiresRace.Add( RaceType.Acutian );
                    this.RequiresAcutianIndustrySelection = true;
                }
                break;
            #endregion

            #region dispatches: the home fleet stays on the job, day by day
            case ContractType.CooperativeResearchTechnology:
            case ContractType.CooperativeSpaceOutpostDevelopment:
            case ContractType.PropertyDevelopment_NotPlayerOwned:
            case ContractType.HarvestSpaceJunk_NotPlayerOwned:
            case ContractType.ExpandUsableLandArea_NotPlayerOwned:
            case ContractType.MineUncolonizedMoon_NotPlayerOwned:
            case ContractType.AssistWithArmadaConstruction:
            case ContractType.SupportGroundDefense:
            case ContractType.RCIDispatch_Economy_Positive:
            case ContractType.RCIDispatch_Environment_Positive:
            case ContractType.RCIDispatch_Medical_Positive:
            case ContractType.RCIDispatch_PublicOrder_Positive:
            case ContractType.AttitudeDispatch_Increase:
            case ContractType.AttitudeDispatch_Decrease:
                // The locals pay a daily wage and think the better of the player for the work.
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.PaidDispatch;
                this.IsDispatch = true;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                // Every dispatch here earns 5 to 10 credits and 0.25 influence a day unless a case
                // below changes it.
                this.Dispatch_CreditMinToGainPerDay = PlainDispatchCreditMin;
                this.Dispatch_CreditMaxToGainPerDay = PlainDispatchCreditMax;
                this.Dispatch_InfluenceToGainPerDay = PlainDispatchInfluence;
                switch ( this.BaseType ) {
                    case ContractType.CooperativeResearchTechnology:
                        this.RequiresTechSelection = true;
                        this.Dispatch_InfluenceTypeToGain = InfluenceFactorType.OutsourcingHelp;
                        break;
                    case ContractType.CooperativeSpaceOutpostDevelopment:
                        this.RequiresNodeTypeSelection = true;
                        this.Dispatch_InfluenceTypeToGain = InfluenceFactorType.OutsourcingHelp;
                        break;
                    case ContractType.PropertyDevelopment_NotPlayerOwned:
                        this.RequiresBuildingTypeSelection = true;
                        this.Dispatch_InfluenceTypeToGain = InfluenceFactorType.OutsourcingHelp;
                        break;
                    case ContractType.MineUncolonizedMoon_NotPlayerOwned:
                        // The client is paid in ore rather than the player in credits, and the
                        // mining goes on until called off.
                        this.RequiresResourceSelection = true;
                        this.IsEternalDispatch = true;
                        // Overrides the 5-10 daily wage set above, so it must stay after those
                        // lines.
                        this.Dispatch_CreditMinToGainPerDay = 0;
                        this.Dispatch_CreditMaxToGainPerDay = 0;
                        this.Dispatch_InfluenceTypeToGain = InfluenceFactorType.HelpedUsImproveOurWorld;
                        break;
                    case ContractType.AssistWithArmadaConstruction:
                        this.IsEternalDispatch = true;
                        this.Dispatch_InfluenceTypeToGain = InfluenceFactorType.OutsourcingHelp;
                        break;
                    case ContractType.SupportGroundDefense:
                        this.SortAndDisplay = ContractSortAndDisplayCategory.FriendlyIntervention;
                        this.Dispatch_InfluenceTypeToGain = InfluenceFactorType.ProtectingOurCivilians;
                        break;
                    case ContractType.AttitudeDispatch_Increase:
                        this.SortAndDisplay = ContractSortAndDisplayCategory.Diplomacy;
                        this.RequiresFirstRaceSelection = true;
                        this.Dispatch_InfluenceTypeToGain = InfluenceFactorType.BenevolentDiplomacy;
                        break;
                    case ContractType.AttitudeDispatch_Decrease:
                        this.SortAndDisplay = ContractSortAndDisplayCategory.Diplomacy;
                        this.RequiresFirstRaceSelection = true;
                        this.Dispatch_InfluenceTypeToGain = InfluenceFactorType.BackhandedDiplomacy;
                        break;
                    case ContractType.RCIDispatch_Economy_Positive:
                    case ContractType.RCIDispatch_Environment_Positive:
                    case ContractType.RCIDispatch_Medical_Positive:
                    case ContractType.RCIDispatch_PublicOrder_Positive:
                        // Set only here, inside the switch. The ownership rule just after the
                        // switch reads RelatedRCIType to leave these four dispatches open to the
                        // player's own planets.
                        this.RelatedRCIType = GetRCIBarForDispatch( this.BaseType );
                        this.Dispatch_InfluenceTypeToGain = InfluenceFactorType.RCIDispatchesForUs;
                        break;
                    default:
                        this.Dispatch_InfluenceTypeToGain = InfluenceFactorType.HelpedUsImproveOurWorld;
                        break;
                }
                // The positive RCI dispatches may be run at one's own planets too; the rest serve
                // a race's planet.
                if ( this.RelatedRCIType == RCIBarType.None )
                    this.RequiresNotPlayerOwned = true;
                // Spacefaring is required only for the attitude and cooperative dispatches.
                if ( this.BaseType == ContractType.AttitudeDispatch_Increase || this.BaseType == ContractType.AttitudeDispatch_Decrease ||
                     this.BaseType == ContractType.CooperativeResearchTechnology || this.BaseType == ContractType.CooperativeSpaceOutpostDevelopment )
                    this.RequiresSpacefaring = true;
                break;
            case ContractType.RCIDispatch_Economy_Negative:
            case ContractType.RCIDispatch_Environment_Negative:
            case ContractType.RCIDispatch_Medical_Negative:
            case ContractType.RCIDispatch_PublicOrder_Negative:
            case ContractType.OrbitalBombing:
            case ContractType.TacticalSupportForResistanceFighters:
            case ContractType.SupportGroundInvasion_NotPlayerTroops:
            case ContractType.SupportGroundInvasion_PlayerTroops:
                // Paid by whoever wants the planet harmed; its owners think the worse of the player
                // each day.
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.HinderLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.HostileIntervention;
                this.IsDispatch = true;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresNotPlayerOwned = true;
                this.Dispatch_InfluenceToGainPerDay = PlainDispatchInfluence;
                // The player's own troops get no wage.
                if ( this.BaseType != ContractType.SupportGroundInvasion_PlayerTroops ) {
                    this.Dispatch_CreditMinToGainPerDay = PlainDispatchCreditMin;
                    this.Dispatch_CreditMaxToGainPerDay = PlainDispatchCreditMax;
                }
                switch ( this.BaseType ) {
                    case ContractType.OrbitalBombing:
                        this.SortAndDisplay = ContractSortAndDisplayCategory.DamagePlanet;
                        this.IsEternalDispatch = true;
                        // Runs until called off, like the moon mining, and its daily wage grows
                        // with the defender's base power.
                        this.DispatchCreditMagnitudeIncreasesWithDefenderBasePower = true;
                        this.Dispatch_InfluenceTypeToGain = InfluenceFactorType.BombedUsFromOrbit;
                        break;
                    case ContractType.TacticalSupportForResistanceFighters:
                        this.Dispatch_InfluenceTypeToGain = InfluenceFactorType.AidedAResistanceAgainstUs;
                        break;
                    case ContractType.SupportGroundInvasion_NotPlayerTroops:
                    case ContractType.SupportGroundInvasion_PlayerTroops:
                        this.Dispatch_InfluenceTypeToGain = InfluenceFactorType.InvadedOurPlanet;
                        break;
                    default:
                        // The four negative RCI dispatches take their bar from the name and are
                        // listed as planet damage.
                        this.RelatedRCIType = GetRCIBarForDispatch( this.BaseType );
                        this.SortAndDisplay = ContractSortAndDisplayCategory.DamagePlanet;
                        this.Dispatch_InfluenceTypeToGain = InfluenceFactorType.RCIDispatchesAgainstUs;
                        break;
                }
                break;
            case ContractType.PropertyDevelopment_PlayerOwned:
            case ContractType.HarvestSpaceJunk_PlayerOwned:
            case ContractType.ExpandUsableLandArea_PlayerOwned:
            case ContractType.PersonalResearchTechnology_AtMyPlanet:
            case ContractType.PersonalSpaceOutpostDevelopment_AtMyPlanet:
            case ContractType.MineUncolonizedMoon_AtMyPlanet:
                // Work at the player's own planet: no wage and no one to impress.
                this.Category = ContractCategory.Normal;
                this.Division = ContractDivision.AssistLocals;
                this.SortAndDisplay = ContractSortAndDisplayCategory.PersonalDispatch;
                this.IsDispatch = true;
                this.RequiresMajorDockableNode = true;
                this.NeverForDestroyedPlanets = true;
                this.RequiresPlayerOwned = true;
                // Each selection flag is true for exactly one type. Harvest and land expansion
                // pick nothing.
                this.RequiresBuildingTypeSelection = this.BaseType == ContractType.PropertyDevelopment_PlayerOwned;
                this.RequiresTechSelection = this.BaseType == ContractType.PersonalResearchTechnology_AtMyPlanet;
                this.RequiresNodeTypeSelection = this.BaseType == ContractType.PersonalSpaceOutpostDevelopment_AtMyPlanet;
                this.RequiresResourceSelection = this.BaseType == ContractType.MineUncolonizedMoon_AtMyPlanet;
                this.IsEternalDispatch = this.BaseType == ContractType.MineUncolonizedMoon_AtMyPlanet;
                break;
            case ContractType.PersonalResearchTechnology_BlackMarket:
            case ContractType.PersonalSpaceOutpostDevelopment_BlackMarket:
            case ContractType.LearnTechnologyFromRace:
                // The player pays by the day: the black market's hired hands, or the race that
                // teaches.
                this.Category = ContractCategory.Normal;
                this.SortAndDisplay = ContractSortAndDisplayCategory.ExpenseDispatch;
                this.IsDispatch = true;
                // Negated and swapped so that Min stays below Max: the player pays 5 to 10 credits
                // a day, stored as -10 to -5.
                this.Dispatch_CreditMinToGainPerDay = -PlainDispatchCreditMax;
                this.Dispatch_CreditMaxToGainPerDay = -PlainDispatchCreditMin;
                if ( this.BaseType == ContractType.LearnTechnologyFromRace ) {
                    this.Division = ContractDivision.AssistLocals;
                    this.RequiresMajorDockableNode = true;
                    this.NeverForDestroyedPlanets = true;
                    this.RequiresNotPlayerOwned = true;
                    this.RequiresSpacefaring = true;
                } else {
                    this.Division = ContractDivision.BlackMarket;
                    this.RequiresMetaMapNodeType = MetaMapNodeType.BlackMarket;
                }
                // Every type except the outpost development picks a technology; the outpost
                // development picks a node type instead.
                this.RequiresTechSelection = this.BaseType != ContractType.PersonalSpaceOutpostDevelopment_BlackMarket;
                this.RequiresNodeTypeSelection = this.BaseType == ContractType.PersonalSpaceOutpostDevelopment_BlackMarket;
                break;
            #endregion

            #region political deals
            case ContractType.Skylaxian_AttackAnotherRace:
            case ContractType.Skylaxian_StopAttacking:
                // The race to attack, or to leave alone.
                this.RequiresFirstRaceSelection = true;
                break;
            case ContractType.Skylaxian_ConvinceOtherRaceToJoinFederation:
            case ContractType.Acutian_ConvinceOtherRaceToJoinFederation:
                // The member race talks another into the Federation.
                this.RequiresFirstRaceSelection = true;
                this.IsFederationJoinExistingDeal = true;
                this.ShouldShowDespiteLackOfVisibleFirstRelatedRaceOptions = true;
                this.ShouldShowFirstRelatedRaceOptionsIfInvalidButNotBlocking = true;
                break;
            case ContractType.Skylaxian_CreateFederationWithOtherRace:
                // The race to found the Federation with.
                this.RequiresFirstRaceSelection = true;
                this.IsFederationCreateNewDeal = true;
                this.ShouldShowDespiteLackOfVisibleFirstRelatedRaceOptions = true;
                this.ShouldShowFirstRelatedRaceOptionsIfInvalidButNotBlocking = true;
                break;
            case ContractType.Burlust_CreateStrongFederation:
            case ContractType.Peltian_CreateFederationForSafety:
                this.IsFederationCreateNewDeal = true;
                break;
            case ContractType.Skylaxian_ShareTechWithOtherRace:
                this.RequiresFirstRaceSelection = true;
                this.RequiresTechSelection = true;
                break;
            case ContractType.Skylaxian_DenounceRace:
            case ContractType.Skylaxian_LaudRace:
                this.RequiresFirstRaceSelection = true;
                break;
            case ContractType.Skylaxian_BrokerTradeRoute:
            case ContractType.Skylaxian_BreakOffTradeRoute:
            case ContractType.Skylaxian_ImposeTariffAgainstPlanet:
            case ContractType.Skylaxian_EliminateTariffAgainstPlanet:
                // The other planet of the trade route.
                this.RequiresPlanetSelection = true;
                break;
            case ContractType.Skylaxian_PrisonerExchange:
            case ContractType.Skylaxian_ReleasePrisoners:
                // The count of the race's pilots the home fleet hands back.
                this.RequiresNumberSelection = true;
                this.NumberSelectionMinimum = 1;
                this.NumberSelectionMaximum = PlainCountMaximum;
                break;
            case ContractType.Skylaxian_PressureToJoinFederationDueToOverwhelmingAttacks:
                this.RequiresOverwhelmingAttackAnywhere = true;
                break;
            case ContractType.Skylaxian_JoinFederationDueToDesperatePublicOrder:
                // -1000 replaces the 10000 that meant no limit.
                this.RequiresPlanetWithAtMost_RCI_PublicOrder = PlainDesperateRCI;
                break;
            case ContractType.Acutian_JoinFederationDueToDesperateEconomy:
                this.RequiresPlanetWithAtMost_RCI_Economic = PlainDesperateRCI;
                break;
            case ContractType.Andor_JoinFederationDueToDesperateEnvironmental:
                this.RequiresPlanetWithAtMost_RCI_Environmental = PlainDesperateRCI;
                break;
            case ContractType.Evuck_JoinFederationDueToDesperateMedical:
                this.RequiresPlanetWithAtMost_RCI_Medical = PlainDesperateRCI;
                break;
            case ContractType.SubvertRelationsBetweenRaces:
            case ContractType.EncourageRelationsBetweenRaces:
            case ContractType.BrokerTruce:
                // The two races whose relations are worked on.
                this.RequiresFirstRaceSelection = true;
                this.RequiresSecondRaceSelection = true;
                break;
            case ContractType.Burlust_ChallengePrimeWarlordToDuel:
            case ContractType.Burlust_ChallengeFirstNonPrimeWarlordToDuel:
            case ContractType.Burlust_ChallengeSecondNonPrimeWarlordToDuel:
                // A duel is fought, not struck.
                this.IsNonCombatMission = false;
                // With IsNonCombatMission cleared, DealExecutionType reads Combat for the duels,
                // as it does for the other fights.
                this.GainCreditHostileStyle = 1;
                this.NumberOfExtraMonthsToSuperFastForwardAfterIfWithdrawFromContract = 1;
                break;
            case ContractType.Burlust_BlackmailPrimaryWarlord:
            case ContractType.Burlust_BlackmailFirstNonPrimeWarlord:
            case ContractType.Burlust_BlackmailSecondNonPrimeWarlord:
            case ContractType.Burlust_HandOverIncriminatingEvidenceToPrimeWarlord:
            case ContractType.Burlust_HandOverIncriminatingEvidenceToFirstNonPrimeWarlord:
            case ContractType.Burlust_HandOverIncriminatingEvidenceToSecondNonPrimeWarlord:
                this.RequiresEvidenceSelection = true;
                // Set after Category was fixed, so it changes only the listing. A Burlust deal's
                // category comes from the warlord named in it.
                this.SortAndDisplay = ContractSortAndDisplayCategory.Political_Blackmail;
                break;
            case ContractType.Burlust_PutInAWordWithYourBossFirstNonPrime:
            case ContractType.Burlust_PutInAWordWithYourBossSecondNonPrime:
                this.SortAndDisplay = ContractSortAndDisplayCategory.Political_Diplomacy;
                break;
            case ContractType.MakeImpassionedSpeechForParty:
            case ContractType.MakeConvincingArgumentsAgainstParty:
                // Speeches carry no RequiredParties from the political block; the party is picked
                // instead.
                this.RequiresAndorPartySelection = true;
                this.SortAndDisplay = ContractSortAndDisplayCategory.Political_Elections;
                break;
            // GetAndorPartyForDeal also gives these deals to the Roboticists.
            case ContractType.IndustrializeAllRobots:
            case ContractType.HelpAcutiansSolveCrime:
            case ContractType.AccelerateMechanizedWarshipMobilization:
            case ContractType.InvestInMechanizedInfrastructure:
            case ContractType.HelpAcutianWarEffort:
                // For the other robotic race.
                this.RequiresOtherRaceStillAlive = RaceType.Acutian;
                this.SortAndDisplay = ContractSortAndDisplayCategory.Political_ForeignAid;
                break;
            case ContractType.SendEnvironmentalAid:
            case ContractType.SendEconomicAid:
            case ContractType.SendMedicalAid:
            case ContractType.SendPeacekeepers:
            case ContractType.SendWarshipEngineers:
            case ContractType.SootheWarlust:
            case ContractType.SpeakOnYourBehalf:
                // The race that receives the aid or the attention.
                this.RequiresFirstRaceSelection = true;
                // SpeakOnYourBehalf is diplomacy, SootheWarlust is war, and the five aid deals are
                // foreign aid.
                this.SortAndDisplay = this.BaseType == ContractType.SpeakOnYourBehalf ? ContractSortAndDisplayCategory.Political_Diplomacy :
                    this.BaseType == ContractType.SootheWarlust ? ContractSortAndDisplayCategory.Political_War : ContractSortAndDisplayCategory.Political_ForeignAid;
                break;
            case ContractType.BoostTradeFleetsBetweenPlanets:
            case ContractType.AidOtherPlanetInColonizingMoon:
            case ContractType.PacifyDistantAFADemonstrators:
            case ContractType.DeployTerraformingKit:
                // The planet that is helped.
                this.RequiresPlanetSelection = true;
                // Trade fleets are trade and AFA pacifying is AFA; moon colonizing and
                // terraforming are foreign aid.
                this.SortAndDisplay = this.BaseType == ContractType.BoostTradeFleetsBetweenPlanets ? ContractSortAndDisplayCategory.Political_Trade :
                    this.BaseType == ContractType.PacifyDistantAFADemonstrators ? ContractSortAndDisplayCategory.Political_AFA : ContractSortAndDisplayCategory.Political_ForeignAid;
                break;
            case ContractType.ResearchSpecificTechnology:
                this.RequiresTechSelection = true;
                this.SortAndDisplay = ContractSortAndDisplayCategory.Political_PlanetaryAdvice;
                break;
            case ContractType.ReserarchAndDistributeVaccine:
                this.RequiresDiseaseSelection = true;
                this.SortAndDisplay = ContractSortAndDisplayCategory.Political_ForeignAid;
                break;
            case ContractType.DistributeEnvironmentalBoosters:
            case ContractType.DistributeFinancialAid:
            case ContractType.DistributeMedicalTechnicians:
            case ContractType.DistributeEntertainmentPackages:
                this.SortAndDisplay = ContractSortAndDisplayCategory.Political_ForeignAid;
                break;
            case ContractType.StymieAllWarshipProduction:
            case ContractType.PacifyPirateBase:
                this.SortAndDisplay = this.BaseType == ContractType.PacifyPirateBase ? ContractSortAndDisplayCategory.Political_Pirates : ContractSortAndDisplayCategory.Political_War;
                break;
            #endregion
        }
        #endregion

        #region Political deals: what each race asks in return
        if ( isPoliticalDeal ) {
            // Deals that hand the race something back (pilots, evidence, leverage) or end in a
            // duel cost nothing of their own.
            bool isFreeOfCost = false;
            switch ( this.BaseType ) {
                case ContractType.Skylaxian_PrisonerExchange:
                case ContractType.Skylaxian_ReleasePrisoners:
                case ContractType.Burlust_BlackmailPrimaryWarlord:
                case ContractType.Burlust_BlackmailFirstNonPrimeWarlord:
                case ContractType.Burlust_BlackmailSecondNonPrimeWarlord:
                case ContractType.Burlust_HandOverIncriminatingEvidenceToPrimeWarlord:
                case ContractType.Burlust_HandOverIncriminatingEvidenceToFirstNonPrimeWarlord:
                case ContractType.Burlust_HandOverIncriminatingEvidenceToSecondNonPrimeWarlord:
                case ContractType.Burlust_PutInAWordWithYourBossFirstNonPrime:
                case ContractType.Burlust_PutInAWordWithYourBossSecondNonPrime:
                case ContractType.Burlust_ChallengePrimeWarlordToDuel:
                case ContractType.Burlust_ChallengeFirstNonPrimeWarlordToDuel:
                case ContractType.Burlust_ChallengeSecondNonPrimeWarlordToDuel:
                    isFreeOfCost = true;
                    break;
            }
            // Read after the per-type switch, so the unprefixed Andor deals are priced by the
            // SortAndDisplay they were given there, not the Unknown they had before.
            ContractSortAndDisplayCategory group = this.SortAndDisplay;
            switch ( dealRace ) {
                // The Peltians pay 10 voting proxies, and this block sets them no credit cost.
                case RaceType.Peltian:
                    // The Peltians deal in voting proxies.
                    if ( !isFreeOfCost )
                        this.CostInVotingProxies = PlainVotingProxyCost;
                    break;
                // The Burlusts pay 20 leverage, with no credit cost and no floor.
                case RaceType.Burlust:
                    // The Burlusts deal in their warlords' leverage.
                    if ( !isFreeOfCost )
                        this.CostInLeverage = PlainLeverageCost;
                    break;
                case RaceType.Acutian:
                    // The Acutians deal through the CEOs of the industries a deal concerns.
                    if ( !isFreeOfCost ) {
                        AcutianIndustryType[] industries = GetAcutianIndustriesFor( group, dealName );
                        // Each listed industry gets a base cost of 500. The others stay at 0,
                        // which the field reads as a CEO who cannot take the deal; "LaudRace", for
                        // example, is open to Entertainment, Arts and Communications.
                        for ( int i = 0; i < industries.Length; i++ )
                            this.AcutianBaseCreditCosts[industries[i]] = PlainCreditCost;
                    }
                    // Set even for free Acutian deals. This constructor sets no CreditCost for
                    // Acutian deals, so they are charged only through AcutianBaseCreditCosts.
                    this.CreditMinimum = PlainCreditMinimum;
                    break;
                // Everyone else pays 500 credits with a 100 floor, or nothing for a free deal.
                default:
                    if ( !isFreeOfCost ) {
                        this.CreditCost = PlainCreditCost;
                        this.CreditMinimum = PlainCreditMinimum;
                    }
                    break;
            }
            // A Skylaxian deal is cheaper the more the senate backs its issue (dearer, for the
            // deals that go against it).
            if ( dealRace == RaceType.Skylaxian ) {
                // A deal flags at most one issue, in one array or the other.
                // Skylaxian_StopAttacking sorts as war, so its cost rises with ProWar support.
                PoliticalIssueType issue = GetSkylaxianIssueFor( group, dealName );
                if ( issue != PoliticalIssueType.None ) {
                    if ( GetIsAgainstItsIssue( dealName ) )
                        this.CreditCostIncreasesWithIssueSupport[issue] = true;
                    else
                        this.CreditCostDecreasesWithIssueSupport[issue] = true;
                }
            }
            // An Evuck deal gets cheaper for each council member of the dispositions that lower
            // the influence the council asks for deals of its category (RaceState).
            if ( dealRace == RaceType.Evuck ) {
                // Switches on Category, not SortAndDisplay. GetPoliticalCategory files every Evuck
                // deal that isn't advice, elections, war, pirates, Federation or AFA under
                // Political_Trade, so Evuck diplomacy deals take the trade discounts. Three
                // matching members take 150 off the 500.
                switch ( this.Category ) {
                    case ContractCategory.Political_LocalPlanetIssues:
                        this.CreditCostChangesWithEvuckDisposition[EvuckCouncilMemberDisposition.Peaceable] = -PlainEvuckDispositionShift;
                        this.CreditCostChangesWithEvuckDisposition[EvuckCouncilMemberDisposition.Isolationist] = -PlainEvuckDispositionShift;
                        break;
                    case ContractCategory.Political_Military:
                        this.CreditCostChangesWithEvuckDisposition[EvuckCouncilMemberDisposition.Warmonger] = -PlainEvuckDispositionShift;
                        this.CreditCostChangesWithEvuckDisposition[EvuckCouncilMemberDisposition.Defensive] = -PlainEvuckDispositionShift;
                        break;
                    case ContractCategory.Political_Trade:
                        this.CreditCostChangesWithEvuckDisposition[EvuckCouncilMemberDisposition.Peaceable] = -PlainEvuckDispositionShift;
                        this.CreditCostChangesWithEvuckDisposition[EvuckCouncilMemberDisposition.BusinessMinded] = -PlainEvuckDispositionShift;
                        break;
                    case ContractCategory.Political_Federation:
                        this.CreditCostChangesWithEvuckDisposition[EvuckCouncilMemberDisposition.Peaceable] = -PlainEvuckDispositionShift;
                        break;
                }
            }
            // A Boarine regent only deals in what its priority is about; the cost is unchanged
            // (1) under a fitting priority and the deal is refused under any other (0).
            if ( dealRace == RaceType.Boarine ) {
                // Special cases are matched on BaseType, so twins based on Skylaxian_StopAttacking
                // get SolarUnity as well.
                BoarineRegentPriority[] priorities = GetBoarinePrioritiesFor( group, this.BaseType );
                for ( int i = 0; i < priorities.Length; i++ )
                    this.CreditCostChangesWithBoarinePriority[priorities[i]] = 1f;
            }
            // Joining or founding the Federation, and the deals the player asks for straight out,
            // are the whole race's to decide, not a CEO's or a regent's to refuse.
            if ( this.IsDirectPlayerAction || this.IsFederationCreateNewDeal || this.IsFederationJoinExistingDeal ) {
                // Communications also gets 500, so a direct or Federation deal always has at least
                // one industry priced above 0.
                this.IgnoresAcutianIndustryAndBoarinePriorityRestrictions = true;
                if ( dealRace == RaceType.Acutian )
                    this.AcutianBaseCreditCosts[AcutianIndustryType.Communications] = PlainCreditCost;
            }
            // Deals with no standard case of their own (CheckForAddingContracts) earn the usual
            // point of influence with the race.
            if ( !GetHasOwnContractSetup( this.BaseType ) )
                this.GrantsStandardClientInfluence = GetStandardInfluenceFor( group );
        }
        #endregion
    }

    /// <summary>
    /// The fights whose scenario carries the deal's own name.
    /// </summary>
    private void AddScenariosFor( ContractType ForType ) {
        // The caller passes BaseType, so racial twins share their base's scenario. A type not
        // listed gets none, which Scenarios reads as an exposed conflict. The method is called
        // once per instance, so each list holds at most one entry.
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
        // Order matters. "ConvinceOtherRaceToJoinFederation" contains both "Federation" and "Race"
        // and sorts by the earlier Federation test. "AttackAnotherRace" is matched by exact name
        // before the "Race" test could make it diplomacy. Unmatched names such as
        // "PutInAWordWithYourBossFirstNonPrime" return Unknown, and the per-type switch sets their
        // SortAndDisplay.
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

    #region Helpers of the constructor
    /// <summary>
    /// A political deal is struck with a race through its politics window: every "Race_Deal"
    /// except the hostile acts and purchases that carry a race prefix only because one race's
    /// planets offer them, plus the Andor and Boarine deals that carry no prefix.
    /// </summary>
    private static bool GetIsPoliticalDeal( ContractType Type, RaceType DealRace ) {
        // These carry a race prefix but are bought or done rather than struck, so they must be
        // caught before the prefix rule below.
        switch ( Type ) {
            case ContractType.Burlust_AssassinatePrimeWarlord:
            case ContractType.Burlust_AssassinateFirstNonPrimeWarlord:
            case ContractType.Burlust_AssassinateSecondNonPrimeWarlord:
            case ContractType.Burlust_BuyGossip:
            case ContractType.Burlust_HireBurlustSpies:
            case ContractType.Evuck_BuyBlackmailAgainstBurlusts:
                return false;
            case ContractType.SubvertRelationsBetweenRaces:
            case ContractType.EncourageRelationsBetweenRaces:
            case ContractType.MakeImpassionedSpeechForParty:
            case ContractType.MakeConvincingArgumentsAgainstParty:
                return true;
        }
        // An Andor party deal is political whatever its name is.
        if ( GetAndorPartyForDeal( Type ) != AndorPartyType.None )
            return true;
        string typeName = Type.ToString();
        int split = typeName.IndexOf( '_' );
        RaceType prefixRace;
        // Also false when RequiresRace holds other than exactly one race, since DealRace is then
        // None. Prefixes such as "BuyBribeItem" or "Quest" fail the parse.
        return split > 0 && Enum.TryParse( typeName.Substring( 0, split ), out prefixRace ) &&
               prefixRace > RaceType.None && prefixRace < RaceType.Length && prefixRace == DealRace;
    }

    /// <summary>
    /// The category a race lists a deal under (RaceState.GetInfluenceRequiredToDoContractsOf names
    /// each race's own): the Acutians put every deal on their general agenda for the CEOs to take up,
    /// the Andors have a party behind each one, the Burlusts go through one of their warlords, and
    /// the Thoraxians and Boarines keep their dealings with other races under interplanetary
    /// relations where the others speak of trade and of the Federation.
    /// </summary>
    private static ContractCategory GetPoliticalCategory( RaceType Race, ContractType Type, ContractSortAndDisplayCategory Group ) {
        switch ( Race ) {
            case RaceType.Acutian:
                return ContractCategory.Political_GeneralAgenda;
            case RaceType.Andor:
                if ( Type == ContractType.MakeImpassionedSpeechForParty || Type == ContractType.MakeConvincingArgumentsAgainstParty )
                    return ContractCategory.Political_Speeches;
                // ContractCategory needs a member named "Political_AndorParty_" plus each party's
                // name. Enum.Parse throws ArgumentException when none matches, so renaming a party
                // or a category breaks every Andor deal of that party.
                return (ContractCategory)Enum.Parse( typeof( ContractCategory ), "Political_AndorParty_" + GetAndorPartyForDeal( Type ) );
            case RaceType.Burlust: {
                    string typeName = Type.ToString();
                    // "FirstNonPrime" and "SecondNonPrime" must be tested before "PrimeWarlord",
                    // because names such as Burlust_BlackmailFirstNonPrimeWarlord contain
                    // "PrimeWarlord" too. "PrimaryWarlord" catches
                    // Burlust_BlackmailPrimaryWarlord.
                    if ( typeName.Contains( "FirstNonPrime" ) )
                        return ContractCategory.Political_FirstNonPrimeWarlord;
                    if ( typeName.Contains( "SecondNonPrime" ) )
                        return ContractCategory.Political_SecondNonPrimeWarlord;
                    if ( typeName.Contains( "PrimeWarlord" ) || typeName.Contains( "PrimaryWarlord" ) )
                        return ContractCategory.Political_PrimeWarlord;
                    if ( Group == ContractSortAndDisplayCategory.Political_FederationMembership )
                        return ContractCategory.Political_Federation;
                    return ContractCategory.Political_MilitaryIndustrialComplex;
                }
        }
        // Advice, election, war and pirate deals are sorted here, before the Thoraxian and Boarine
        // rule, so those races still file them under local issues or military.
        switch ( Group ) {
            case ContractSortAndDisplayCategory.Political_PlanetaryAdvice:
            case ContractSortAndDisplayCategory.Political_Elections:
                return ContractCategory.Political_LocalPlanetIssues;
            case ContractSortAndDisplayCategory.Political_War:
            case ContractSortAndDisplayCategory.Political_Pirates:
                return ContractCategory.Political_Military;
        }
        // The Thoraxians and Boarines file everything else, Federation and AFA deals included,
        // under interplanetary relations.
        if ( Race == RaceType.Thoraxian || Race == RaceType.Boarine )
            return ContractCategory.Political_InterplanetaryRelations;
        switch ( Group ) {
            case ContractSortAndDisplayCategory.Political_FederationMembership:
            case ContractSortAndDisplayCategory.Political_AFA:
                return ContractCategory.Political_Federation;
        }
        // Everything left lands here, including diplomacy, blackmail, duels and Unknown.
        return ContractCategory.Political_Trade;
    }

    /// <summary>
    /// The Andor party that puts a deal before parliament, by what the party's name says it stands
    /// for; None for every deal that is not the Andors'.
    /// </summary>
    private static AndorPartyType GetAndorPartyForDeal( ContractType Type ) {
        switch ( Type ) {
            case ContractType.IndustrializeAllRobots:
            case ContractType.HelpAcutiansSolveCrime:
            case ContractType.AccelerateMechanizedWarshipMobilization:
            case ContractType.InvestInMechanizedInfrastructure:
            case ContractType.HelpAcutianWarEffort:
                return AndorPartyType.Roboticists;
            case ContractType.SendEnvironmentalAid:
            case ContractType.SendEconomicAid:
            case ContractType.SendMedicalAid:
            case ContractType.SendPeacekeepers:
            case ContractType.SendWarshipEngineers:
                return AndorPartyType.Samaritans;
            case ContractType.BoostTradeFleetsBetweenPlanets:
            case ContractType.Andor_BrokerTradeRoute:
            case ContractType.Andor_BreakOffTradeRoute:
                return AndorPartyType.TradeUnion;
            case ContractType.ResearchSpecificTechnology:
            case ContractType.Andor_ShareTechWithOtherRace:
                return AndorPartyType.Technologists;
            case ContractType.AidOtherPlanetInColonizingMoon:
            case ContractType.Andor_ColonizeMoon:
            case ContractType.SpeakOnYourBehalf:
            case ContractType.Andor_DenounceRace:
            case ContractType.Andor_LaudRace:
                return AndorPartyType.Pluralists;
            case ContractType.Andor_CreateFederationWithOtherRace:
            case ContractType.Andor_VoteToJoinExistingFederation:
            case ContractType.Andor_ConvinceOtherRaceToJoinFederation:
            case ContractType.Andor_PressureToJoinFederationDueToOverwhelmingAttacks:
            case ContractType.Andor_JoinFederationDueToDesperateEnvironmental:
            case ContractType.Andor_InviteIntoFederationWhenMilitarilySupreme:
            case ContractType.PacifyDistantAFADemonstrators:
                return AndorPartyType.Federationists;
            case ContractType.StymieAllWarshipProduction:
            case ContractType.PacifyPirateBase:
            case ContractType.Andor_DestroyAPirateBase:
            case ContractType.Andor_AccelerateWarshipMobilization:
                return AndorPartyType.Pacifiers;
            case ContractType.Andor_PrioritizeTheEnvironment:
            case ContractType.DistributeEnvironmentalBoosters:
            case ContractType.DeployTerraformingKit:
                return AndorPartyType.Environmentalists;
            case ContractType.Andor_Industrialize:
            case ContractType.Andor_InvestInInfrastructure:
            case ContractType.DistributeFinancialAid:
                return AndorPartyType.Economists;
            case ContractType.DistributeEntertainmentPackages:
            case ContractType.Andor_PrisonerExchange:
            case ContractType.Andor_ReleasePrisoners:
                return AndorPartyType.Criminologists;
            case ContractType.Andor_InvestInMedicine:
            case ContractType.DistributeMedicalTechnicians:
            case ContractType.ReserarchAndDistributeVaccine:
                return AndorPartyType.Pharmacists;
            case ContractType.SootheWarlust:
            case ContractType.BrokerTruce:
            case ContractType.Andor_StopAttacking:
                return AndorPartyType.Peacebrokers;
        }
        return AndorPartyType.None;
    }

    /// <summary>
    /// The industries whose Acutian CEOs take up a deal, by what the deal is about.
    /// </summary>
    private static AcutianIndustryType[] GetAcutianIndustriesFor( ContractSortAndDisplayCategory Group, string DealName ) {
        // Names are checked before the group, so a named deal never falls back to its group's
        // industries. Unnamed advice deals go to Defense, and anything unmatched goes to
        // Communications.
        switch ( DealName ) {
            case "PrioritizeTheEnvironment": return new[] { AcutianIndustryType.WasteManagement };
            case "Industrialize": return new[] { AcutianIndustryType.Mining, AcutianIndustryType.Construction };
            case "InvestInMedicine": return new[] { AcutianIndustryType.Scientific, AcutianIndustryType.Insurance };
            case "CrackDownOnCrime": return new[] { AcutianIndustryType.Insurance, AcutianIndustryType.Defense };
            case "HugeTaxBreaks": return new[] { AcutianIndustryType.Finance };
            case "ColonizeMoon": return new[] { AcutianIndustryType.Mining, AcutianIndustryType.RealEstate };
            case "InvestInInfrastructure": return new[] { AcutianIndustryType.Construction, AcutianIndustryType.PublicUtilities };
            case "ShareTechWithOtherRace": return new[] { AcutianIndustryType.Technical, AcutianIndustryType.Scientific };
            case "DenounceRace":
            case "LaudRace": return new[] { AcutianIndustryType.Entertainment, AcutianIndustryType.Arts, AcutianIndustryType.Communications };
            case "PrisonerExchange":
            case "ReleasePrisoners": return new[] { AcutianIndustryType.Services };
        }
        switch ( Group ) {
            case ContractSortAndDisplayCategory.Political_War:
            case ContractSortAndDisplayCategory.Political_Pirates:
            case ContractSortAndDisplayCategory.Political_PlanetaryAdvice:
                return new[] { AcutianIndustryType.Defense };
            case ContractSortAndDisplayCategory.Political_Trade:
                return new[] { AcutianIndustryType.WholesaleTrade, AcutianIndustryType.RetailTrade, AcutianIndustryType.Transportation };
        }
        return new[] { AcutianIndustryType.Communications };
    }

    /// <summary>
    /// The senate issue a Skylaxian deal is about; None when it touches none.
    /// </summary>
    private static PoliticalIssueType GetSkylaxianIssueFor( ContractSortAndDisplayCategory Group, string DealName ) {
        switch ( DealName ) {
            case "ShareTechWithOtherRace": return PoliticalIssueType.ProTechnologySpread;
            case "InvestInInfrastructure":
            case "ColonizeMoon": return PoliticalIssueType.ProInfrastructure;
            case "HugeTaxBreaks": return PoliticalIssueType.AntiTax;
            case "CrackDownOnCrime": return PoliticalIssueType.AntiCrime;
            case "PrioritizeTheEnvironment":
            case "Industrialize": return PoliticalIssueType.ProEnvironment;
            case "InvestInMedicine": return PoliticalIssueType.ProHealthcare;
        }
        switch ( Group ) {
            case ContractSortAndDisplayCategory.Political_War:
            case ContractSortAndDisplayCategory.Political_Pirates:
            case ContractSortAndDisplayCategory.Political_PlanetaryAdvice:
                // Within planetary advice, only "AccelerateWarshipMobilization" is a war issue.
                // Every war or pirate deal is ProWar.
                return DealName == "AccelerateWarshipMobilization" || Group != ContractSortAndDisplayCategory.Political_PlanetaryAdvice ? PoliticalIssueType.ProWar : PoliticalIssueType.None;
            case ContractSortAndDisplayCategory.Political_Trade:
                return PoliticalIssueType.ProTrade;
            case ContractSortAndDisplayCategory.Political_FederationMembership:
            case ContractSortAndDisplayCategory.Political_AFA:
                return PoliticalIssueType.ProFederation;
        }
        return PoliticalIssueType.None;
    }

    /// <summary>
    /// The deals that go against the issue they touch: stopping a war, cutting trade, and
    /// industry at the environment's expense.
    /// </summary>
    private static bool GetIsAgainstItsIssue( string DealName ) {
        // Matches exact names only. Industrialize is filed under ProEnvironment by
        // GetSkylaxianIssueFor and listed here, so its cost rises with pro-environment support.
        switch ( DealName ) {
            case "StopAttacking":
            case "BreakOffTradeRoute":
            case "ImposeTariffAgainstPlanet":
            case "Industrialize":
                return true;
        }
        return false;
    }

    /// <summary>
    /// The Boarine regent priorities under which a deal is taken up.
    /// </summary>
    private static BoarineRegentPriority[] GetBoarinePrioritiesFor( ContractSortAndDisplayCategory Group, ContractType BaseType ) {
        // The BaseType cases come before the group and replace its priorities entirely.
        switch ( BaseType ) {
            case ContractType.SubvertRelationsBetweenRaces: return new[] { BoarineRegentPriority.Infighting, BoarineRegentPriority.Defense };
            case ContractType.EncourageRelationsBetweenRaces: return new[] { BoarineRegentPriority.SolarUnity, BoarineRegentPriority.Economy };
            case ContractType.Skylaxian_StopAttacking: return new[] { BoarineRegentPriority.SolarUnity };
        }
        switch ( Group ) {
            case ContractSortAndDisplayCategory.Political_PlanetaryAdvice:
                return new[] { BoarineRegentPriority.Population, BoarineRegentPriority.Economy };
            case ContractSortAndDisplayCategory.Political_War:
            case ContractSortAndDisplayCategory.Political_Pirates:
                return new[] { BoarineRegentPriority.Defense, BoarineRegentPriority.Infighting };
            case ContractSortAndDisplayCategory.Political_Trade:
                return new[] { BoarineRegentPriority.Economy };
        }
        return new[] { BoarineRegentPriority.SolarUnity };
    }

    /// <summary>
    /// False for the political deals CheckForAddingContracts has no case of its own for, which it
    /// offers through GrantsStandardClientInfluence instead.
    /// </summary>
    private static bool GetHasOwnContractSetup( ContractType BaseType ) {
        switch ( BaseType ) {
            case ContractType.Acutian_PacifyAFADemonstrators:
            case ContractType.Acutian_ConvinceOtherRaceToJoinFederation:
            case ContractType.Andor_DestroyAPirateBase:
            case ContractType.Burlust_PutInAWordWithYourBossFirstNonPrime:
            case ContractType.Burlust_PutInAWordWithYourBossSecondNonPrime:
            case ContractType.MakeImpassionedSpeechForParty:
            case ContractType.MakeConvincingArgumentsAgainstParty:
                return false;
        }
        // Every Andor party deal counts as lacking its own setup. Any other deal has one unless it
        // is listed above.
        return GetAndorPartyForDeal( BaseType ) == AndorPartyType.None;
    }

    /// <summary>
    /// The kind of goodwill a deal of this kind earns with the race that asked for it.
    /// </summary>
    private static InfluenceFactorType GetStandardInfluenceFor( ContractSortAndDisplayCategory Group ) {
        // Anything other than advice, elections, pirates, war or trade earns BenevolentDiplomacy.
        switch ( Group ) {
            case ContractSortAndDisplayCategory.Political_PlanetaryAdvice:
            case ContractSortAndDisplayCategory.Political_Elections:
            case ContractSortAndDisplayCategory.Political_Pirates:
                return InfluenceFactorType.GoodAdvisor;
            case ContractSortAndDisplayCategory.Political_War:
                return InfluenceFactorType.TheGreatPeacebroker;
            case ContractSortAndDisplayCategory.Political_Trade:
                return InfluenceFactorType.TradeBroker;
        }
        return InfluenceFactorType.BenevolentDiplomacy;
    }

    /// <summary>
    /// The RCI bar an RCI dispatch works on, named in the middle of its name.
    /// </summary>
    private static RCIBarType GetRCIBarForDispatch( ContractType Type ) {
        string typeName = Type.ToString();
        // The underscores on both sides tie the match to the middle part of the name. Any other
        // type returns None.
        if ( typeName.Contains( "_Economy_" ) ) return RCIBarType.Economic;
        if ( typeName.Contains( "_Environment_" ) ) return RCIBarType.Environmental;
        if ( typeName.Contains( "_Medical_" ) ) return RCIBarType.Medical;
        if ( typeName.Contains( "_PublicOrder_" ) ) return RCIBarType.PublicOrder;
        return RCIBarType.None;
    }
    #endregion
}
