/*
 * Resolves combat between map nodes without a tactical battle by trading fractional power damage
 * between paired armadas, and also holds helpers for moving population, area destruction and
 * picking fleet destination offsets. ScheduleAutoResolveCombatAgainst records the opponent and its
 * timers. DoOneDayOfAutoresolveCombatAgainst repeatedly pairs an unfired armada of this node with
 * the opponent's least-engaged armada, own or allied. It scales each side's shots by engagement
 * count and owner multipliers, then applies them through Autoresolve_TakePartialPowerDamage, which
 * turns accumulated fractions into whole power losses. Armada round counters are only incremented
 * in this code and decide which armadas can still be picked.
 */
using System;

using UnityEngine;

public partial class MetaMapNode
{
    #region AI Autoresolve
    /// <summary>
    /// Timers are reset to the current game second only when the opponent differs from the one
    /// already scheduled, so repeat calls against the same node keep the original start and
    /// next-step seconds.
    /// </summary>
    public void ScheduleAutoResolveCombatAgainst( MetaMapNode Opponent )
    {
        if ( this.ScheduledAutoResolveCombatWithNodeID != Opponent.PrimaryKeyID )
        {
            this.ScheduledAutoResolveCombatWithNodeID = Opponent.PrimaryKeyID;
            this.ScheduledAutoResovleDoNextStepAfterGameSecond = World.Instance.GetGameSecond();
            this.ScheduledAutoResovleStartedOnGameSecond = World.Instance.GetGameSecond();
        }
        // The opponent is flagged as blocking movement on every call, not only when a new schedule
        // begins.
        Opponent.ScheduledAutoResolveCombatBlockingMovement = true;
        return;
    }

    /// <summary>
    /// Only the target ID (to -1) and the next-step second (to 0) are cleared; the start second and
    /// the opponent's movement-blocking flag are left as they are.
    /// </summary>
    public void DisengageFromScheduledAutoResolve()
    {
        this.ScheduledAutoResolveCombatWithNodeID = -1;
        this.ScheduledAutoResovleDoNextStepAfterGameSecond = 0;
    }
    /// <summary>
    /// Returns TRUE if combat is over, and there is a clear winner
    /// </summary>
    private bool DoOneDayOfAutoresolveCombatAgainst( MetaMapNode Opponent )
    {
        // With no armadas of its own, this node reports no clear winner (false) and fights
        // nothing.
        if ( DefenseArmadas.Count <= 0 )
            return false;

        // An opponent with no defending armadas, as counted by
        // GetTotalAutoresolveDefendingArmadaCount, means this side has already won.
        if ( Opponent.GetTotalAutoresolveDefendingArmadaCount() <= 0 )
            return true;

        // The log is only built when this log type is on and one side is the node the home fleet
        // is docked at, so other fights skip all the string work.
        bool logging = Configuration.GetShouldLog( LoggingType.NPCFleetCombat ) && ( this == World.Instance.GetHomeFleetDockedNode( false, false ) || Opponent == World.Instance.GetHomeFleetDockedNode( false, false ) );
        if ( logging )
        {
            loggingBuffer.Clear();
            loggingBuffer.Add( "* DoOneDayOfAutoresolveCombatAgainst called by " ).Add( Environment.NewLine ) ;
            loggingBuffer.Add( Owner.Type.ToString() ).Add( " " ).Add( TypeData.Type.ToString() );
            loggingBuffer.Add( " Armadas: " ).Add( DefenseArmadas.Count );
            loggingBuffer.Add( " Base Power: " ).Add( GetTotalBaseDefensiveArmadaPower() );
            loggingBuffer.Add( " Effective Power: " ).Add(  GetTotalEffectiveDefensiveArmadaPower() );
            loggingBuffer.Add( Environment.NewLine );
            loggingBuffer.Add( "Against " ).Add( Opponent.Owner.Type.ToString() ).Add( " " ).Add( Opponent.TypeData.Type.ToString() );
            loggingBuffer.Add( " Armadas: " ).Add( Opponent.GetTotalAutoresolveDefendingArmadaCount() );
            loggingBuffer.Add( " Base Power: " ).Add( Opponent.GetTotalBaseDefensiveArmadaPower() + Opponent.CurrentlyDefendedByAllies_ArmadaBasePower );
            loggingBuffer.Add( " Effective Power: " ).Add( Opponent.GetTotalEffectiveDefensiveArmadaPower() + Opponent.CurrentlyDefendedByAllies_ArmadaEffectivePower );
        }

        // The node that collects space junk is this node if it is a major dockable node, else the
        // opponent, else whatever this node or then the opponent is docked at. It may stay null,
        // and then no junk is added.
        MetaMapNode majorParent = null;
        if ( TypeData.IsMajorDockableNode )
            majorParent = this;
        else if ( Opponent.TypeData.IsMajorDockableNode )
            majorParent = Opponent;
        else
        {
            MetaMapNode test = this.GetNodeIsDockedAt( true, false );
            if ( test != null )
                majorParent = test;
            else
            {
                test = Opponent.GetNodeIsDockedAt( true, false );
                if ( test != null )
                    majorParent = test;
            }
        }

        // Each shot costs a fixed fraction of one power point; for example a divisor of 50 gives
        // 0.02 per shot, so 50 shots remove one power.
        float amountToLosePerShot = 1f / World.Instance.DifficultyStrategic.AutoresolveRateOfChangeDivisor_Armada;
        if ( logging )
        {
            loggingBuffer.Add( Environment.NewLine ).Add( "amountToLosePerShot = 1f / World.Instance.DifficultyStrategic.AutoresolveRateOfChangeDivisor_Armada = " ).Add( amountToLosePerShot.ToString() );
        }
        // totalDamageReceived sums whole power points lost by both sides; brackets is the round
        // index passed on as the animation slot.
        int totalDamageReceived = 0;
        int brackets = 0;
        bool keepGoing = false;
        // Each pass pairs one armada of this node with one opponent armada; the loop also ends
        // early when either side has no eligible armada left.
        while ( DefenseArmadas.Count > 0 && Opponent.GetTotalAutoresolveDefendingArmadaCount() > 0 )
        {
            //we keep track of who has fired first to avoid there being clustered firing that gets unfair results
            Armada myArmada = this.GetFirstArmadaThatHasNotFiredUponAnNPCFleetInAutoresolveCombatThisFrame();
            // An armada's counter becomes nonzero once it is picked, so each of this node's
            // armadas fires at most once while counters stay as they are.
            if ( myArmada == null ) break;

            myArmada.NumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame++;

            // A non-fleet opponent armada stays eligible while its count is at most 2, so it can
            // be engaged up to three times; fleet opponents get 9999, so one huge fleet keeps
            // absorbing attackers.
            int maxNumberOfPreviousRoundsForOpponent = 2;
            if ( Opponent.TypeData.IsFleetNode )
                maxNumberOfPreviousRoundsForOpponent = 9999; //we want the really huge fleets to not form a blockade, so the player has to fight at least one of them
            Armada opponentArmada = Opponent.GetArmadaWithLowestNumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame( maxNumberOfPreviousRoundsForOpponent );
            // keepGoing is set only after a real pairing, so a call in which no pair forms ends
            // with keepGoing false and returns true.
            if ( opponentArmada == null ) break;

            keepGoing = true;
            opponentArmada.NumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame++;

            //if the enemy's fired at a lot, new ships do get more damage
            float attackerDivisorFromRepeatedDefenderEngagements = 1f;
            float defenderDivisorFromRepeatedDefenderEngagements = 1f;
            // Both divisors grow geometrically with the opponent armada's count after its
            // increment: at count 1 they are 1.15 and 1.40, at count 3 about 1.52 and 2.74, so a
            // repeatedly engaged armada fires back much less while incoming fire drops only
            // slowly.
            for ( int i = 0; i < opponentArmada.NumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame; i++ )
            {
                attackerDivisorFromRepeatedDefenderEngagements *= 1.15f;
                defenderDivisorFromRepeatedDefenderEngagements *= 1.40f;
            }

            float myArmadaStrength = myArmada.GetCurrentStrengthForAutoresolve();
            float opponentArmadaStrength = opponentArmada.GetCurrentStrengthForAutoresolve();

            // An armada with construction still remaining fires no shots but still takes damage.
            float shotsForOpponentToFire = opponentArmadaStrength / defenderDivisorFromRepeatedDefenderEngagements;
            if ( opponentArmada.PlayerOnly_PortionConstructionRemaining > 0)
                shotsForOpponentToFire = 0;
            float shotsForMeToFire = myArmadaStrength / attackerDivisorFromRepeatedDefenderEngagements;
            if ( myArmada.PlayerOnly_PortionConstructionRemaining > 0 )
                shotsForMeToFire = 0;


            //mod in for the defenses

            float myArmadaAutoresolveDefensiveMultiplier = myArmada.ParentNode.Owner.State.GetShipAutoResolveMultiplier( myArmada.IsConsideredShipGroup );
            float opponentArmadaAutoresolveDefensiveMultiplier = opponentArmada.ParentNode.Owner.State.GetShipAutoResolveMultiplier( opponentArmada.IsConsideredShipGroup );

            float damageForMeToTake = ( shotsForOpponentToFire * amountToLosePerShot ) / myArmadaAutoresolveDefensiveMultiplier;
            float damageForOpponentToTake = ( shotsForMeToFire * amountToLosePerShot ) / opponentArmadaAutoresolveDefensiveMultiplier;


            if ( logging )
            {
                loggingBuffer.Add( Environment.NewLine ).Add( "myArmada selected, base power: " ).Add( myArmada.BasePowerLevel );
                loggingBuffer.Add( Environment.NewLine ).Add( "opponentArmada selected, base power: " ).Add( opponentArmada.BasePowerLevel ).Add( " NumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame: " ).Add( opponentArmada.NumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame );
                loggingBuffer.Add( Environment.NewLine ).Add( "defenderDivisorFromRepeatedDefenderEngagements = 1.4 ^ opponentArmada.NumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame = " ).Add( defenderDivisorFromRepeatedDefenderEngagements );
                loggingBuffer.Add( Environment.NewLine ).Add( "shotsForOpponentToFire = opponentArmada.GetCurrentStrengthForAutoresolve() / defenderDivisorFromRepeatedDefenderEngagements = " ).Add( shotsForOpponentToFire.ToString("0.##") ); ;
                loggingBuffer.Add( Environment.NewLine ).Add( "myArmadaAutoresolveDefensiveMultiplier = myArmada.ParentNode.Owner.State.GetShipAutoResolveMultiplier( myArmada.IsConsideredShipGroup ) = " ).Add( myArmadaAutoresolveDefensiveMultiplier.ToString( "0.##" ) );
                loggingBuffer.Add( Environment.NewLine ).Add( "damageForMeToTake = ( shotsForOpponentToFire * amountToLosePerShot ) / myArmadaAutoresolveMultiplier = " ).Add( damageForMeToTake );

                loggingBuffer.Add( Environment.NewLine ).Add( "attackerDivisorFromRepeatedDefenderEngagements = 1.15 ^ opponentArmada.NumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame = " ).Add( attackerDivisorFromRepeatedDefenderEngagements );
                loggingBuffer.Add( Environment.NewLine ).Add( "shotsForMeToFire = myArmada.GetCurrentStrengthForAutoresolve() / attackerDivisorFromRepeatedDefenderEngagements= " ).Add( shotsForMeToFire.ToString( "0.##" ) );
                loggingBuffer.Add( Environment.NewLine ).Add( "opponentArmadaAutoresolveDefensiveMultiplier = opponentArmada.ParentNode.Owner.State.GetShipAutoResolveMultiplier( opponentArmada.IsConsideredShipGroup ) = " ).Add( opponentArmadaAutoresolveDefensiveMultiplier.ToString( "0.##" ) );
                loggingBuffer.Add( Environment.NewLine ).Add( "damageForOpponentToTake = ( shotsForMeToFire * amountToLosePerShot ) / opponentArmadaAutoresolveMultiplier = " ).Add( damageForOpponentToTake ); ;
            }

            // Both damages were computed from strengths taken before either side is hit, so the
            // exchange is simultaneous and the order of these two calls does not change the
            // amounts.
            totalDamageReceived += Autoresolve_TakePartialPowerDamage( damageForMeToTake, brackets, myArmada, opponentArmada, null );
            totalDamageReceived += Opponent.Autoresolve_TakePartialPowerDamage( damageForOpponentToTake, brackets, opponentArmada, myArmada, null );
            brackets++;

            if ( logging )
            {
                loggingBuffer.Add( Environment.NewLine ).Add( "*** myArmada post-firing, base power: " ).Add( myArmada.BasePowerLevel );
                loggingBuffer.Add( Environment.NewLine ).Add( "*** opponentArmada post-firing, base power: " ).Add( opponentArmada.BasePowerLevel );
            }

            // For dockable opponents only, the drop in this node's armada strength is recorded as
            // damage taken from the defending fleet, and the drop in the opponent armada's
            // strength as damage done to it.
            if (Opponent.TypeData.IsDockableNode)
            {
                Opponent.MostRecentDay_NPCCombatRecord.RecordDamageTakenFromDefendingFleet(myArmada, opponentArmada, myArmadaStrength-myArmada.GetCurrentStrengthForAutoresolve());
                Opponent.MostRecentDay_NPCCombatRecord.RecordDamageDoneToDefendingFleet(myArmada, opponentArmada, opponentArmadaStrength - opponentArmada.GetCurrentStrengthForAutoresolve());
            }
        }
        // The junk added is the total of whole power points lost on both sides during this call.
        if ( majorParent != null )
            majorParent.SpaceJunkBuildup += totalDamageReceived;

        if ( logging )
        {
            ZenmevelDebugging.ZenmevelDebugLog( loggingBuffer.ToString(), Verbosity.Silent );
            loggingBuffer.Clear();
        }

        // Any pairing makes this return false; true comes only from the early opponent check or a
        // call in which no pair formed.
        return !keepGoing;
    }

    /// <summary>
    /// Returns the first armada in list order with a zero round counter, or null when every armada
    /// has fought.
    /// </summary>
    private Armada GetFirstArmadaThatHasNotFiredUponAnNPCFleetInAutoresolveCombatThisFrame()
    {
        for ( int i = 0; i < DefenseArmadas.Count; i++ )
        {
            Armada armada = DefenseArmadas[i];
            if ( armada.NumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame > 0 )
                continue;
            return armada;
        }
        return null;
    }
    
    /// <summary>
    /// Any armada with zero rounds is returned at once, own list before allied. Otherwise the
    /// lowest counter not above MaxAllowedPreviousRounds wins, with ties going to the first found,
    /// own before allied. Returns null when all exceed the limit or both lists are empty.
    /// </summary>
    private Armada GetArmadaWithLowestNumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame( int MaxAllowedPreviousRounds )
    {
        Armada fallback = null;
        for ( int i = 0; i < DefenseArmadas.Count; i++ )
        {
            Armada armada = DefenseArmadas[i];
            if ( armada.NumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame <= 0 )
                return armada;
            if ( armada.NumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame > MaxAllowedPreviousRounds )
                continue;
            if ( fallback != null && fallback.NumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame <= armada.NumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame )
                continue;
            fallback = armada;
        }

        for ( int i = 0; i < CurrentlyDefendedByAllies_Armadas.Count; i++ )
        {
            Armada armada = CurrentlyDefendedByAllies_Armadas[i];
            if ( armada.NumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame <= 0 )
                return armada;
            if ( armada.NumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame > MaxAllowedPreviousRounds )
                continue;
            if ( fallback != null && fallback.NumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame <= armada.NumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame )
                continue;
            fallback = armada;
        }
        return fallback;
    }

    /// <summary>
    /// Returns the number of powered ships destroyed
    /// </summary>
    private int Autoresolve_TakePartialPowerDamage( float amountToLose, int FiringIndex, Armada ToArmada, Armada FromArmada, MetaMapNode FromNode)
    {
        // With no own or allied armadas there is nothing to damage, so no power is lost.
        if ( DefenseArmadas.Count <= 0 && CurrentlyDefendedByAllies_Armadas.Count <= 0 ) return 0;

        // A target that has left both this node's own and allied lists is replaced by the first
        // own armada (or the first allied one if there are none), so damage is never applied to
        // an armada that is gone.
        if ( ToArmada != null && !DefenseArmadas.Contains( ToArmada ) && !CurrentlyDefendedByAllies_Armadas.Contains( ToArmada ) ) ToArmada = null;

        // A missing target falls back to the first own armada, or the first allied one when this
        // node has none.
        if ( ToArmada == null ) ToArmada = DefenseArmadas.Count > 0 ? DefenseArmadas[0] : CurrentlyDefendedByAllies_Armadas[0];

        // Round indexes beyond the animation array share its last slot.
        if ( FiringIndex >= NextMetaMapRemainingForActualShotAnimations.Length )
            FiringIndex = NextMetaMapRemainingForActualShotAnimations.Length - 1;


        int powerLost = 0;
        // Fractional damage accumulates on the target armada across calls; only whole points
        // become actual power loss below.
        ToArmada.AutoresolveProgressTowardsTakingPowerDamage += amountToLose;

        // Each slot counts down by the damage dealt. When it crosses zero, one shot effect plays
        // and the slot resets to a small random threshold, so the number of visual shots follows
        // damage rather than rounds.
        NextMetaMapRemainingForActualShotAnimations[FiringIndex] -= amountToLose;
        if ( NextMetaMapRemainingForActualShotAnimations[FiringIndex] <= 0 )
        {
            //reset it
            NextMetaMapRemainingForActualShotAnimations[FiringIndex] = Configuration.FrivolousRandom.NextFloat( 0.0025f, 0.00875f );
            if ( FromArmada != null )
                FromArmada.DoFiringOnArmadaParticles( ToArmada );
            else if (FromNode != null )
                ToArmada.DoBeingFiredOnByNodeParticles( FromNode );
        }

        // Whole points are peeled off the progress: 0.7 carried plus 1.6 new gives 2.3, losing 2
        // power and keeping 0.3. Stopping at zero base power leaves any remainder in the progress
        // value.
        while ( ToArmada.AutoresolveProgressTowardsTakingPowerDamage >= 1 )
        {
            ToArmada.AutoresolveProgressTowardsTakingPowerDamage--;
            ToArmada.LosePower( 1 );
            powerLost++;

            if ( ToArmada.BasePowerLevel <= 0 ) break;
        }

        return powerLost;
    }
    #endregion


    #region Helper Stuffz
    /// <summary>
    /// Every profession from Children1 up and every stockpile item from UncolonizedMoons up is
    /// added to Other and zeroed here, so nothing is counted twice.
    /// </summary>
    public void TransferAllPopulationAndStockpileTo( MetaMapNode Other )
    {
        // Every profession from Children1 and every stockpile item from UncolonizedMoons is
        // moved; the source is zeroed so nothing is counted twice.
        for ( ProfessionType type = ProfessionType.Children1; type < ProfessionType.Length; type++ )
        {
            Other.Population[type] += this.Population[type];
            this.Population[type] = 0;
        }
        for ( StockpileItemType type = StockpileItemType.UncolonizedMoons; type < StockpileItemType.Length; type++ )
        {
            Other.Stockpile[type] += this.Stockpile[type];
            this.Stockpile[type] = 0;
        }
    }

    /// <summary>
    /// Marks every node within Distance, including this node at distance zero and nodes exactly at
    /// Distance. Planet crackers are skipped, as is the home fleet in observer mode or while the
    /// player is in dispatch. Major dockable nodes run their destroyed logic before being marked.
    /// </summary>
    public void DestroyAllNodesWithin( int Distance )
    {
        for ( int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++ )
        {
            MetaMapNode node = World.Instance.AllMetaMapNodes[i];
            if ( Mat.ApproxDistanceBetweenPointsFast( ZenmevelPoint.FromUnityVector2( this.Location ), ZenmevelPoint.FromUnityVector2( node.Location ), -1 ) > Distance )
                continue;
            if ( node.TypeData.Type == MetaMapNodeType.PlanetCracker ) continue;
            if ( node.TypeData.Type == MetaMapNodeType.HomeFleet )
            {
                if ( World.Instance.ObserverMode ) continue;
                if ( World.Instance.PlayerIsInDispatch ) continue;
            }
            if ( node.TypeData.IsMajorDockableNode )
                node.DoPlanetOnDestroyedLogic();
            node.HasBeenDestroyedByMetaMapAOE = true;
        }
    }

    /// <summary>
    /// The destination must be set first because the offset is picked around this.Destination.
    /// </summary>
    private void GetNewFleetDestination()
    {
        this.SetDestination( this.InnerGetNewFleetDestination() );
        this.PickRandomDestinationOffset();
    }

    /// <summary>
    /// The offset lies on a ring at the destination's radius plus a random extra spacing. Up to
    /// five redraws avoid landing within 30 units on both axes of another node's nonzero offset for
    /// the same destination, and the fifth redraw is kept without being checked.
    /// </summary>
    private void PickRandomDestinationOffset()
    {
        Vector2 possibleOffset = new Vector2();
        if ( this.Destination != null && this.Destination.GetEffectiveRadius() > 0 && !TypeData.UsesCollisionInsteadDockingLogic )
        {
            int spaceForRCIText = SPACING_FOR_RCI_TEXT;
            int radius = this.Destination.GetEffectiveRadius();
            float angleInRadians = Configuration.PermanentRandom.NextFloat( 0, ( float ) ( Math.PI * 2 ) );

            // The extra distance is drawn between 0 and SPACING_FOR_RCI_TEXT and added to the
            // radius before projecting along the random angle.
            float minDistance = Configuration.PermanentRandom.Next( 0, spaceForRCIText );
            possibleOffset.x = (float)Math.Cos( angleInRadians ) * ( minDistance + radius );
            possibleOffset.y = ( float ) Math.Sin( angleInRadians ) * ( minDistance + radius );

            for ( int i = 0; i < 5; i++ )
            {
                bool foundCollision = false;
                World.Instance.DoForNodesMeeting( null, delegate( MetaMapNode node )
                {
                    if ( foundCollision )
                        return;
                    if ( node.Destination != this.Destination )
                        return;
                    if ( node == this )
                        return;
                    if ( node.DestinationOffset.x == 0 && node.DestinationOffset.y == 0 )
                        return;

                    if ( Math.Abs( node.DestinationOffset.x - possibleOffset.x ) >= 30f )
                        return;
                    if ( Math.Abs( node.DestinationOffset.y - possibleOffset.y ) >= 30f )
                        return;

                    foundCollision = true;
                } );

                if ( foundCollision )
                {
                    angleInRadians = Configuration.PermanentRandom.NextFloat( 0, ( float ) ( Math.PI * 2 ) );


                    minDistance = Configuration.PermanentRandom.Next( 0, spaceForRCIText );
                    possibleOffset.x = (float) Math.Cos( angleInRadians ) * ( minDistance + radius );
                    possibleOffset.y = (float) Math.Sin( angleInRadians ) * ( minDistance + radius );

                    continue;
                }
                else
                {
                    //great!
                    break;
                }
            }

            this.DestinationOffset = possibleOffset;
        }
        else
        {
            // Without a destination of positive radius, or for collision-based node types, the
            // offset is zero, and zero offsets are also skipped by other nodes' collision checks.
            this.SetDestinationOffset( 0, 0 );
        }
    }
    #endregion
}
