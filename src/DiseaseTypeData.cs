using System;
using System.Collections.Generic;

/// <summary>
/// Per-value data for DiseaseType: the localized texts, what the disease does to a planet, the
/// tech that protects a race from it, and its start, month and end logic.
/// </summary>
public class DiseaseTypeData
{
    public readonly DiseaseType Type;
    public readonly string Name = "";
    public readonly string Description = "";
    /// <summary>
    /// A race with this disease on any planet is pacifist.
    /// </summary>
    public readonly bool CausesPacifism = false;
    /// <summary>
    /// Each of these scales the planet's rate or equilibrium by its infection magnitude.
    /// </summary>
    public readonly bool IncreasesDeathRate = false;
    public readonly bool ReducesBirthRate = false;
    public readonly bool ReducesEquilibriumPopulation = false;
    public readonly bool ReducesManufacturingRate = false;
    public readonly bool ReducesGroundCombatEffectiveness = false;
    /// <summary>
    /// The vaccine tech; a race that has researched it is safe from the disease. None means no
    /// vaccine exists.
    /// </summary>
    public readonly TechType PreventedBy = TechType.None;

    public static DiseaseTypeData[] Lookup = new DiseaseTypeData[(int)DiseaseType.Length];
    private static bool HasInitialized = false;
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;

        for ( DiseaseType i = DiseaseType.None; i < DiseaseType.Length; i++ )
            { Lookup[(int)i] = new DiseaseTypeData(i); }
    }

    public DiseaseTypeData(DiseaseType Type)
    {
        this.Type = Type;

        bool proceed = true;
        switch ( this.Type )
        {
            case DiseaseType.None:
            case DiseaseType.Length:
                proceed = false;
                break;
            case DiseaseType.MaggotPox:
                IncreasesDeathRate = true;
                PreventedBy = TechType.Vaccine_MaggotPox;
                break;
            case DiseaseType.Teethworms:
                ReducesManufacturingRate = true;
                PreventedBy = TechType.Vaccine_Teethworms;
                break;
            case DiseaseType.BlackBubbles:
                IncreasesDeathRate = true;
                ReducesEquilibriumPopulation = true;
                PreventedBy = TechType.Vaccine_BlackBubbles;
                break;
            case DiseaseType.Redrash:
                ReducesGroundCombatEffectiveness = true;
                PreventedBy = TechType.Vaccine_Redrash;
                break;
            case DiseaseType.PlumpingTubers:
                ReducesEquilibriumPopulation = true;
                PreventedBy = TechType.Vaccine_PlumpingTubers;
                break;
            case DiseaseType.i42:
                ReducesBirthRate = true;
                PreventedBy = TechType.Vaccine_i42;
                break;
            case DiseaseType.LxA:
                ReducesManufacturingRate = true;
                ReducesGroundCombatEffectiveness = true;
                PreventedBy = TechType.Vaccine_LxA;
                break;
            case DiseaseType.Adai4870:
                IncreasesDeathRate = true;
                ReducesBirthRate = true;
                PreventedBy = TechType.Vaccine_Adai4870;
                break;
            case DiseaseType.TheFuzz:
                // The fuzzy pacifism disease; it also triples the race's cowardice.
                CausesPacifism = true;
                ReducesGroundCombatEffectiveness = true;
                PreventedBy = TechType.Vaccine_TheFuzz;
                break;
            default:
                throw new Exception("DiseaseTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!");
        }

        if ( proceed )
        {
            Name = Language.Current.GetValue("DiseaseType_Name_" + this.Type);
            Description = Language.Current.GetValue("DiseaseType_Desc_" + this.Type);
        }
    }

    /// <summary>
    /// A populated planet of a race that is not safe from this disease can catch it. A planet that
    /// already has a disease can only when AllowIfNodeAlreadyHasADisease is set.
    /// </summary>
    public bool GetIsEligibleFor( MetaMapNode Node, bool AllowIfNodeAlreadyHasADisease = false )
    {
        if ( this.Type == DiseaseType.None )
            return false;
        if ( !Node.TypeData.IsMajorDockableNode )
            return false;
        if ( Node.Owner == null || Node.Owner.Type == RaceType.None )
            return false;
        if ( !AllowIfNodeAlreadyHasADisease && Node.CurrentDisease != DiseaseType.None )
            return false;
        if ( Node.GetTotalPopulation( false ) <= 0 )
            return false;
        if ( Node.Owner.State.GetIsCurrentlySafeFromThisDisease( this.Type ) )
            return false;
        return true;
    }

    /// <summary>
    /// Infects the planet with this disease: one infected to start with, the month count reset,
    /// the disease remembered for later relapses and counted in the game's statistics.
    /// </summary>
    public void DoDiseaseStartLogic( MetaMapNode Node )
    {
        Node.CurrentDisease = this.Type;
        Node.DiseaseIsInRemission = false;
        Node.MonthsSinceDiseaseBegan = 0;
        if ( Node.Stockpile[StockpileItemType.InfectedPopulation] < 1 )
            Node.Stockpile[StockpileItemType.InfectedPopulation] = 1;
        if ( !Node.HasHadDiseases.Contains( this.Type ) )
            Node.HasHadDiseases.Add( this.Type );
        StatisticSet.RecordDiseaseStarted( this.Type );
        NotificationTypeData.Hook_DiseaseStarts( Node.Owner.Type, this.Type, Node );
    }

    /// <summary>
    /// Counts the months of the disease and spreads it: the infected grow while the race is not
    /// safe from it and shrink once it is, and an outbreak left with fewer than 1 infected ends. A
    /// disease that has ended stays the planet's current one until this next month step, where it
    /// is cleared.
    /// </summary>
    public void DoDiseaseMonthLogic( MetaMapNode Node, int Month )
    {
        if ( Node.DiseaseIsInRemission )
        {
            Node.CurrentDisease = DiseaseType.None;
            Node.DiseaseIsInRemission = false;
            Node.MonthsSinceDiseaseBegan = 0;
            return;
        }
        Node.MonthsSinceDiseaseBegan++;
        // Unchecked, half again are infected each month: more than the deaths take (up to a fifth
        // of a young planet a month), while a quarantine or doctors still stamp out a small
        // outbreak. Once the race is safe, half are cured a month, rounded up, so it ends.
        Node.SpreadInfection( Node.Owner.State.GetIsCurrentlySafeFromThisDisease( this.Type ) ? -0.5f : 0.5f );
    }

    /// <summary>
    /// Ends the disease on the planet: no one stays infected and the disease goes into remission.
    /// CurrentDisease keeps its value until the next month step, so callers can still read which
    /// disease it was.
    /// </summary>
    public void DoDiseaseEndLogic( MetaMapNode Node )
    {
        Node.Stockpile[StockpileItemType.InfectedPopulation] = 0;
        Node.DiseaseIsInRemission = true;
    }
}
