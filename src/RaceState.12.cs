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
