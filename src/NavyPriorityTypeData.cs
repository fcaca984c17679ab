using System;
using System.Collections.Generic;

/// <summary>
/// Per-value data for NavyPriorityType: how a race's free armadas are shared out between the ship
/// priorities while this navy priority is in force.
/// </summary>
public class NavyPriorityTypeData
{
    public readonly NavyPriorityType Type;
    /// <summary>
    /// Whole percents from 0 to 100 of the free armadas that get each ship priority.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_ShipPriorityType<int> Percents = new ZenmevelEnumIndexedArray_ShipPriorityType<int>( ShipPriorityType.Length );
    /// <summary>
    /// Peacetime priorities are the ones a race picks at random when no war is going on; the
    /// others are set directly by the war checks.
    /// </summary>
    public readonly bool IsPeacetimeType = false;

    public static NavyPriorityTypeData[] Lookup = new NavyPriorityTypeData[(int)NavyPriorityType.Length];
    public static readonly List<NavyPriorityTypeData> PeacetimeTypes = new List<NavyPriorityTypeData>();
    private static bool HasInitialized = false;
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;

        for ( NavyPriorityType i = NavyPriorityType.None; i < NavyPriorityType.Length; i++ )
        {
            Lookup[(int)i] = new NavyPriorityTypeData( i );
            if ( Lookup[(int)i].IsPeacetimeType )
                PeacetimeTypes.Add( Lookup[(int)i] );
        }
    }

    public NavyPriorityTypeData( NavyPriorityType Type )
    {
        this.Type = Type;

        switch ( this.Type )
        {
            case NavyPriorityType.None:
            case NavyPriorityType.Length:
                break;
            case NavyPriorityType.PreAgitated:
                Percents[ShipPriorityType.PeacefulPatrolling] = 100;
                break;
            case NavyPriorityType.DefendPlanets:
                Percents[ShipPriorityType.DefendPlanet] = 100;
                break;
            case NavyPriorityType.DefendEverything:
                Percents[ShipPriorityType.DefendPlanet] = 50;
                Percents[ShipPriorityType.DefendOutpost] = 50;
                break;
            case NavyPriorityType.Picket:
                IsPeacetimeType = true;
                Percents[ShipPriorityType.Picket] = 100;
                break;
            case NavyPriorityType.Raid:
                IsPeacetimeType = true;
                Percents[ShipPriorityType.Raiding] = 100;
                break;
            case NavyPriorityType.Suppress:
                IsPeacetimeType = true;
                Percents[ShipPriorityType.Suppressing] = 100;
                break;
            case NavyPriorityType.FullAttack:
                Percents[ShipPriorityType.Raiding] = 100;
                break;
            case NavyPriorityType.HalfAttack:
                Percents[ShipPriorityType.DefendPlanet] = 50;
                Percents[ShipPriorityType.Raiding] = 50;
                break;
            case NavyPriorityType.DefendAlliedPlanets:
                Percents[ShipPriorityType.DefendPlanet] = 50;
                Percents[ShipPriorityType.DefendAlliedPlanet] = 50;
                break;
            default:
                throw new Exception( "NavyPriorityTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
        }
    }
}
