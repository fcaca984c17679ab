using System;
using System.Collections.Generic;

public partial class RaceState
{
    public RaceType Type { get { return this.TypeData.Type; } }

    /// <summary>
    /// The same status as CurrentState, read only.
    /// </summary>
    public RaceStatus currentState { get { return this.CurrentState; } }

    /// <summary>
    /// The first running action of that type, civic then military then special; null when none.
    /// </summary>
    public RaceAction GetAction( RaceActionType ActionType )
    {
        for ( int i = 0; i < this.CurrentCivicActions.Count; i++ )
            if ( this.CurrentCivicActions[i].TypeData.Type == ActionType )
                return this.CurrentCivicActions[i];
        for ( int i = 0; i < this.CurrentMilitaryActions.Count; i++ )
            if ( this.CurrentMilitaryActions[i].TypeData.Type == ActionType )
                return this.CurrentMilitaryActions[i];
        for ( int i = 0; i < this.CurrentSpecialActions.Count; i++ )
            if ( this.CurrentSpecialActions[i].TypeData.Type == ActionType )
                return this.CurrentSpecialActions[i];
        return null;
    }

    /// <summary>
    /// True while the race has any base armada power, the power GetTotalBaseArmadaPower counts.
    /// </summary>
    public bool GetAnyBaseMilitaryExists()
    {
        return this.GetTotalBaseArmadaPower() > 0;
    }

    /// <summary>
    /// The most planets the race has held at once: the peak of its recorded planet history, or
    /// the current count if that is higher.
    /// </summary>
    public int GetNumberOfMaximumOwnedPlanetsEver()
    {
        int most = this.GetNumberOfOwnedPlanets( true );
        List<HistoricalDataPoint> history = this.HistoricalPopulationGraphData[PopulationGraphWindowDisplayType.Planets];
        for ( int i = 0; i < history.Count; i++ )
        {
            if ( history[i].Value > most )
                most = history[i].Value;
        }
        return most;
    }

    /// <summary>
    /// True when this race's attitude towards the other is above 0.
    /// </summary>
    public bool DoesLikeAttitude( RaceType OtherType )
    {
        return this.GetAttitude( OtherType ) > 0f;
    }

    /// <summary>
    /// A living race that stands outside the Federation and is free to join other alliances
    /// (not under Betrayal control, not invaded, no action barring alliances).
    /// </summary>
    public bool IsIndependent()
    {
        if ( !this.GetIsStillAlive( true ) )
            return false;
        if ( this.CurrentAlliance == AllianceType.Federation )
            return false;
        if ( this.GetShouldGetKickedOutOfAnyNonSoloAlliance() )
            return false;
        return true;
    }

    /// <summary>
    /// Whether this race could be chosen as the first race of a contract of that type at Node,
    /// judged with the type's base influence requirement.
    /// </summary>
    public bool GetIsContractFirstRaceValid( ContractType ContractType, MetaMapNode Node )
    {
        ContractTypeData data = ContractType.GetData();
        return data.GetIsFirstRaceSelectionValidForDisplay( Node, this.TypeData, data.BaseRequiresInfluence ).Count == 0;
    }

    /// <summary>
    /// Hands the other race the cure for Disease: its outbreaks of it end and it gets the same
    /// temporary cure a stolen cure gives. A race already safe from the disease needs nothing.
    /// </summary>
    public void FloodOtherRaceWithSharedDisease( RaceState Other, DiseaseType Disease, bool DoPredictionOnly )
    {
        if ( Other == null || Other == this || Disease == DiseaseType.None )
            return;
        if ( Other.GetIsCurrentlySafeFromThisDisease( Disease ) )
            return;
        int amountOfTimesToCure = 140;
        if ( !DoPredictionOnly )
        {
            Other.DoForPlanets( delegate( MetaMapNode planet )
            {
                if ( planet.CurrentDisease == Disease )
                    Disease.GetData().DoDiseaseEndLogic( planet );
            } );
            Other.TemporaryCures[Disease] = amountOfTimesToCure;
        }
        Contract.AddConsequence( ConsequenceType.TemporaryCureAdded, DoPredictionOnly, Other.TypeData.Name, Disease.GetData().Name, amountOfTimesToCure.ToString() );
    }

    #region Foreign technology
    /// <summary>
    /// How far this race knows each tech of other races, by tech. Every entry starts at 0 and only
    /// the alliance tech sharing of the monthly logic raises it. Not saved.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_TechType<int> ForeignTechnologyAwarenesses = new ZenmevelEnumIndexedArray_TechType<int>( TechType.Length );
    /// <summary>
    /// Padding this race holds towards each tech, kept and shared like ForeignTechnologyAwarenesses.
    /// Not saved.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_TechType<int> TechnologyPaddings = new ZenmevelEnumIndexedArray_TechType<int>( TechType.Length );

    /// <summary>
    /// The foreign tech awarenesses this race could pass on to Receiver: each tech it knows further
    /// than Receiver does, with this race's value.
    /// </summary>
    public List<KeyValuePair<TechType, int>> GetForeignTechnologicalKnowledges( RaceType Receiver )
    {
        return GetEntriesAbove( this.ForeignTechnologyAwarenesses, Receiver.GetData().State.ForeignTechnologyAwarenesses );
    }

    /// <summary>
    /// As GetForeignTechnologicalKnowledges, for the tech paddings.
    /// </summary>
    public List<KeyValuePair<TechType, int>> GetForeignTechnologicalPadding( RaceType Receiver )
    {
        return GetEntriesAbove( this.TechnologyPaddings, Receiver.GetData().State.TechnologyPaddings );
    }

    private static List<KeyValuePair<TechType, int>> GetEntriesAbove( ZenmevelEnumIndexedArray_TechType<int> Mine, ZenmevelEnumIndexedArray_TechType<int> Theirs )
    {
        List<KeyValuePair<TechType, int>> result = new List<KeyValuePair<TechType, int>>();
        for ( TechType tech = TechType.None; tech < TechType.Length; tech++ )
        {
            if ( Mine[tech] > Theirs[tech] )
                result.Add( new KeyValuePair<TechType, int>( tech, Mine[tech] ) );
        }
        return result;
    }
    #endregion

    #region Influence with credits and truces
    /// <summary>
    /// Credits this race holds for the moment to buy goodwill with. No line grants any, so it stays
    /// 0 unless one does. Not saved.
    /// </summary>
    public float TemporaryCredits;

    /// <summary>
    /// Spends all of this race's temporary credits on Other's goodwill: Other's attitude towards
    /// this race rises by the credits spent, as a commerce partner's would. Without credits nothing
    /// happens.
    /// </summary>
    public void MakeAttemptToInfluenceOtherRace( RaceType Other )
    {
        if ( this.TemporaryCredits <= 0 || Other == this.Type )
            return;
        Other.GetData().State.ShiftAttitude( this.Type, AttitudeFactorType.CommercePartner, this.TemporaryCredits, false );
        this.TemporaryCredits = 0;
    }

    /// <summary>
    /// Starts an action of that type aimed at Other, as the monthly logic starts its own, and with
    /// it the bonus of a truce: each side's truce towards the other starts this month, as a brokered
    /// truce's does.
    /// </summary>
    public void StartNewRaceActionWithBonus( RaceActionType ActionType, RaceType Other )
    {
        RaceAction action = RaceAction.Create( this, ActionType );
        action.OtherType = Other;
        this.StartNewAction( action, BleatType.None );
        action.DoActionJustChosenLogic();
        this.MonthTruceStartedTowardsRace[Other] = (float)World.Instance.SolarMonths;
        Other.GetData().State.MonthTruceStartedTowardsRace[this.Type] = (float)World.Instance.SolarMonths;
    }
    #endregion

    #region Relations
    /// <summary>
    /// Hostile while either race is attacking the other, otherwise Peaceful; a race is never
    /// hostile towards itself.
    /// </summary>
    public WarState GetRelationIndex( RaceType Other )
    {
        RaceState other = Other.GetData().State;
        if ( other == this )
            return WarState.Peaceful;
        if ( this.GetIsAttacking( other ) || other.GetIsAttacking( this ) )
            return WarState.Hostile;
        return WarState.Peaceful;
    }

    /// <summary>
    /// GetRelationIndex towards every race, in the order of World.Races, so an index in it is an
    /// index in that list.
    /// </summary>
    public List<WarState> RelationStatusTowardsAllRaces
    {
        get
        {
            List<WarState> result = new List<WarState>( World.Instance.Races.Count );
            for ( int i = 0; i < World.Instance.Races.Count; i++ )
                result.Add( this.GetRelationIndex( World.Instance.Races[i].TypeData.Type ) );
            return result;
        }
    }

    /// <summary>
    /// The indexes in World.Races of the other races that meet Evaluator.
    /// </summary>
    public void GetSpecificRacesMeetingEvaluatorDelegate( out List<int> RaceIndexes, EvaluatorDelegate Evaluator )
    {
        RaceIndexes = new List<int>();
        for ( int i = 0; i < World.Instance.Races.Count; i++ )
        {
            RaceState race = World.Instance.Races[i];
            if ( race == this )
                continue;
            if ( Evaluator( race ) )
                RaceIndexes.Add( i );
        }
    }

    /// <summary>
    /// Nothing in the game splinters a race off through a familial snub, so no race is.
    /// </summary>
    public bool IsSplinteredThroughFamilialSnub()
    {
        return false;
    }

    /// <summary>
    /// Whether this race bars Traveller from its space: while either attacks the other (only
    /// Traveller's attacks on us with OnlyCountsIfTheyAreAttackingMe), or while this race runs a
    /// quarantine. IgnoreWar and IgnoreQuarantine leave out the matching reason.
    /// </summary>
    public bool GetIsTravelProhibited( RaceType Traveller, bool OnlyCountsIfTheyAreAttackingMe, bool IgnoreWar, bool IgnoreQuarantine )
    {
        RaceState traveller = Traveller.GetData().State;
        if ( traveller == this )
            return false;
        if ( !IgnoreWar )
        {
            if ( traveller.GetIsAttacking( this ) )
                return true;
            if ( !OnlyCountsIfTheyAreAttackingMe && this.GetIsAttacking( traveller ) )
                return true;
        }
        if ( !IgnoreQuarantine )
        {
            bool foundQuarantine = false;
            this.DoForActions( delegate( RaceAction action )
            {
                if ( action.TypeData.HasQuarantineEffect )
                    foundQuarantine = true;
            } );
            if ( foundQuarantine )
                return true;
        }
        return false;
    }
    #endregion

    #region Intimidation
    /// <summary>
    /// Ends this race's running intimidations that carry Factor, given the strongest player armada
    /// power in range, and tells whether any ended. No action type is an intimidation, so a race
    /// never has one running and this ends none.
    /// </summary>
    public bool RemoveActiveIntimidationActionsContainingInfluence( int PlayerArmadaPowerInRange, InfluenceFactorType Factor )
    {
        return false;
    }

    /// <summary>
    /// As RemoveActiveIntimidationActionsContainingInfluence, for the intimidations that carry a
    /// resource consequence; there are none either.
    /// </summary>
    public bool RemoveActiveIntimidationActionsWithResourceConsequence( int PlayerArmadaPowerInRange )
    {
        return false;
    }

    /// <summary>
    /// Told of every contract that checks for intimidation once it ends. A race keeps nothing about
    /// such contracts, so nothing changes.
    /// </summary>
    public void NoteContractCompleted( bool Won, bool WasForThisRace )
    {
    }

    /// <summary>
    /// Told of every combat once it ends. A race keeps nothing about finished combats (the armada
    /// losses are settled elsewhere), so nothing changes.
    /// </summary>
    public void NoteCombatFinished( ScenarioType Scenario )
    {
    }
    #endregion

    /// <summary>
    /// Value raised to a whole power by repeated multiplying; a power of 0 or less gives 1. The
    /// sign of Value is kept for odd powers.
    /// </summary>
    private static float self_power( float Value, int Power )
    {
        float result = 1f;
        for ( int i = 0; i < Power; i++ )
            result *= Value;
        return result;
    }
}
