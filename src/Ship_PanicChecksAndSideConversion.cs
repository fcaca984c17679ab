using UnityEngine;
using System;
using System.Collections.Generic;

public partial class Ship
{
    static readonly ZenmevelCharacterBuffer loggingBuffer = new ZenmevelCharacterBuffer();
    static readonly List<ShipSystem> tempStatic_DisableableSystems = new List<ShipSystem>();
    static List<ZenmevelPoint> workingMovementPoints = new List<ZenmevelPoint>();
    public static readonly MersenneTwister anglePickingRandom = new MersenneTwister( 1 );
    static readonly List<int> tempStatic_RenderAttackRange = new List<int>();
    static List<Ship> tempStatic_GetNearestUnBuddiedBuddyable = new List<Ship>();
    static readonly ZenmevelRandomDrawBag<ShipType> tempStatic_CheckForAIDeploymentChange = new ZenmevelRandomDrawBag<ShipType>();

    public delegate bool EvaluatorDelegate( Ship Item );
    public delegate void ProcessorDelegate( Ship Item );

    /// <summary>
    /// Chance is a percent on a 0-100 scale; Unique and Boss ships never panic from this trigger,
    /// and any unlisted scale falls through with 0, which InnerPanicCheck rejects.
    /// </summary>
    public void PanicCheck_FiredOnByDecloakingShip( Ship TriggeredByShip )
    {
        float Chance = 0;
        switch ( Design.TypeData.Scale )
        {
            case ShipScale.Small: Chance = 20f; break; //this is pretty frequent, so I went lower than normal panic chances
            case ShipScale.Medium: Chance = (10f); break; //this is pretty frequent, so I went lower than normal panic chances
            case ShipScale.Large: Chance = 1f; break; //this is pretty frequent, so I went lower than normal panic chances
            case ShipScale.Giant: Chance = 0.001f; break; //this is pretty frequent, so I went lower than normal panic chances
            case ShipScale.Unique:
            case ShipScale.Boss:
                return;
        }
        InnerPanicCheck( Chance, TriggeredByShip );
    }
    /// <summary>
    /// Shared roll for all panic triggers. The base chance is scaled by the race's cowardice
    /// multiplier, so a multiplier of 0 makes the race immune; e.g. base 20 with multiplier 0.5
    /// gives a 10% chance.
    /// </summary>
    void InnerPanicCheck( float baseChance, Ship TriggeredByShip )
    {
        if ( GetIsImmuneToCowardlyFlight() ) return;
        // A ship already fleeing is not re-triggered, so GoIntoCowardlyFlightMode runs at most
        // once per flight.
        if ( this.Flock.Behavior == FlockBehaviorType.CowardlyFlight ) return;

        float Chance = baseChance * Side.Race.GetData().State.GetCowardiceMultiplier_ForCombatContext();
        if ( Chance <= 0 ) return;
        
        // The roll is uniform over 0..100, so the ship panics when the roll lands at or under
        // Chance.
        if ( World.Instance.CombatRandom.NextFloat( 0, 100 ) > Chance ) return;

        GoIntoCowardlyFlightMode( TriggeredByShip );
    }
    public void PanicCheck_NearbyIonCannonOrGolemHitOnAlliedShip( Ship TriggeredByShip )
    {
        float Chance = 0;
        switch ( Design.TypeData.Scale )
        {
            case ShipScale.Small: Chance = 2f; break; //this is pretty frequent, so I went lower than normal panic chances
            case ShipScale.Medium: Chance = (.5f); break; //this is pretty frequent, so I went lower than normal panic chances
            case ShipScale.Large: Chance = 0.001f; break; //this is pretty frequent, so I went lower than normal panic chances
            case ShipScale.Giant: return;
            case ShipScale.Unique:
            case ShipScale.Boss:
                return;
        }
        InnerPanicCheck( Chance, TriggeredByShip );
    }
    /// <summary>
    /// Unlike the other panic checks, Unique and Boss break instead of returning, so they reach
    /// InnerPanicCheck with Chance 0 and are rejected there.
    /// </summary>
    public void PanicCheck_NeabyNukeDetonation( Ship TriggeredByShip )
    {
        float Chance = 0;
        switch ( Design.TypeData.Scale )
        {
            case ShipScale.Small: Chance = 5f; break;
            case ShipScale.Medium: Chance = (2f); break;
            case ShipScale.Large: Chance = 0.01f; break;
            case ShipScale.Giant: Chance = 0.001f; break;
            case ShipScale.Unique:
            case ShipScale.Boss:
                break;
        }
        InnerPanicCheck( Chance, TriggeredByShip );
    }

    public void PanicCheck_DamagedByShadowShip( Ship TriggeredByShip )
    {
        float Chance = 0;
        switch ( Design.TypeData.Scale )
        {
            case ShipScale.Small: Chance = 1f; break; //this is pretty frequent, so I went lower than normal panic chances
            case ShipScale.Medium: Chance = (.25f); break; //this is pretty frequent, so I went lower than normal panic chances
            case ShipScale.Large: Chance = 0.001f; break; //this is pretty frequent, so I went lower than normal panic chances
            case ShipScale.Giant: return;
            case ShipScale.Unique:
            case ShipScale.Boss:
                return;
        }
        InnerPanicCheck( Chance, TriggeredByShip );
    }

    /// <summary>
    /// A ship that was destroyed or is fleeing is reported to the side with true; a plain removal
    /// passes false.
    /// </summary>
    public void RemoveFromGame()
    {
        this.Side.RemoveShip( this, GetHasBeenDestroyed() || this.Flock.Behavior == FlockBehaviorType.CowardlyFlight );
        // Each pass removes index i and steps i back, so index 0 is removed every time until the
        // list is empty.
        for ( int i = 0; i < PartitionsIAmCurrentlyWithin.Count; i++ )
        {
            PartitionsIAmCurrentlyWithin[i].Ships.Remove( this );
            PartitionsIAmCurrentlyWithin.RemoveAt( i-- );
        }
    }

    /// <summary>
    /// Turret-seeded ships and ships that cannot move are left out of combat stats.
    /// </summary>
    public bool GetCountsForCombatStats()
    {
        return this.Design.TypeData.MinSpeedMultiplier > 0 && this.Design.TypeData.TurretWithSeedingFrequency <= 0;
    }

    public void ConvertToSide( CombatSide ToSide )
    {
        ConvertToSide( null, ToSide, ShipSystemType.None, -1 );
    }

    /// <summary>
    /// Detaches the ship from its old flock and side before joining the new one. The given flock is
    /// reused only when its lead ship has the same type as this ship; otherwise a fresh flock is
    /// made on the target side. Returns the flock joined so callers can pass it back in for the
    /// next converted ship.
    /// </summary>
    public Flock ConvertToSide( Flock OverrideFlockOrNull, CombatSide ToSide, ShipSystemType ConvertingSystemType, int ConvertingShipID ) 
    {
        this.Flock.RemoveShip( this );
        this.Side.RemoveShip( this, true );
        // Squadron and deployer links belong to the old side, so they are cleared.
        this.SquadronIndex = -1;
        this.DeployedByShipID = -1;
        if ( OverrideFlockOrNull == null ||
            OverrideFlockOrNull.GetLeadShip().Design.TypeData.Type != this.Design.TypeData.Type )
        {
            OverrideFlockOrNull = ToSide.GetNewFlock();
            // Fresh flocks from reprogrammed turrets keep the default behaviour; every other
            // conversion makes a ring of buddies tied to the converting ship.
            if ( ConvertingSystemType != ShipSystemType.ReprogramTurrets )
            {
                OverrideFlockOrNull.Behavior = FlockBehaviorType.Buddy;
                OverrideFlockOrNull.AIRelatedShipID = ConvertingShipID;
                OverrideFlockOrNull.Formation = FlockFormationType.Ring;
            }
        }
        OverrideFlockOrNull.AddShip( this );
        return OverrideFlockOrNull;
    }

    public void AddSquadron( Squadron squadron )
    {
        if ( this.Design.TypeData.ShipGroup == ShipGroup.Obscura ) return; //obscuras don't get squadrons!
        if ( Combat.Scenario == ScenarioType.CombatPractice ) return; //ditto
        Squadrons.Add( squadron );
    }

    /// <summary>
    /// The strength comes from the player ship's original healthiness, not this ship's, scaled by
    /// this side's full-strength multiplier. It does nothing when there is no combat or player
    /// ship. The ref outputs are discarded.
    /// </summary>
    public void SetAutoResolveStartingValuesNonSim_OnlyForTargetShipsToDestroy()
    {
        if ( World.Instance.CurrentCombat == null || World.Instance.CurrentCombat.PlayerShip == null ) return;
        AutoResolve_FightingStrengthRemaining = 0;
        int shipCounterPointlessHere = 0;
        double remainingHealthPointlessHere = 0, currentHealthinessPointless = 0, maxHealthinessPointlessHere = 0, remainingShieldsPointlessHere = 0;
        AutoResolve_FightingStrengthRemaining = CombatSide.AutoResolve_GetOriginalHealthinessForShip( World.Instance.CurrentCombat.PlayerShip, ref shipCounterPointlessHere, ref remainingHealthPointlessHere, ref currentHealthinessPointless, ref maxHealthinessPointlessHere, ref remainingShieldsPointlessHere );
        AutoResolve_FightingStrengthRemaining *= Side.AutoResolve_FullStrengthMultiplier;
    }

    #region Audio
    static string[] playerFlagshipWasHitWithoutShields = new string[] { "TakeHit1", "TakeHit2", "TakeHit3", "TakeHit4" };
    static string[] playerFlagshipWasHitWithShields = new string[] { }; //empty because the sounds they were replaced with are just too dang long
    static string[] playerFlagshipWasDestroyed = new string[] { "ExplosionMagicHuge1", "ExplosionMagicHuge2", "ExplosionMagicHuge3", "ExplosionMagicHuge4" };
    static string[] otherGiantShipWasDestroyed = new string[] { "ExplosionMagicHuge1", "ExplosionMagicHuge2", "ExplosionMagicHuge3", "ExplosionMagicHuge4" };
    static string[] regularShipWasDestroyed = new string[] { "Explosion4" };
    #endregion

}
