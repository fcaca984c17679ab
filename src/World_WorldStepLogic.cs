/*
 * Advances the simulated world by one step and reports whether that step ended the game. Nodes,
 * races and fleets each get their per-step update in a fixed order, and day-start node logic runs
 * once the game second moves past its stored value. After that come player defense construction
 * and upgrades, removal of destroyed or contract-bound nodes, and the alliance checks, which are
 * skipped in Invasion_EXP1. The step then does alliance tech sharing, the black market timer,
 * quest cooldowns and spawning, and a mode-specific ending check. The loss, win and mode-ending
 * branches return early, so every section after them is skipped that step.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

    public partial class World
    {
        /// <summary>
        /// Runs one world step. effectiveDeltaTime drives the construction, upgrade, black market
        /// and quest timers here and is passed to the node, race and fleet updates; IsFirstLoop is
        /// only passed on to the planet/outpost and fleet node logic. Returns true on the
        /// flagship-loss, federation-loss and federation-win branches and when the game mode's own
        /// check reports an ending. Returns false when paused or after an ordinary step.
        /// </summary>
        private bool DoWorldStepLogic( float effectiveDeltaTime, bool IsFirstLoop )
        {
            // This prefix runs even while the simulation is paused, because the pause check only
            // comes after it. Texture unloading and each race's pre-cycle recalculation therefore
            // still happen every call.
            if ( DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff )
                ProfilingStopwatchSet.StartRecordingAgainstSample( "World:Prefix" );
            // The flags passed to GetHasOpenWindow decide which open windows count. While any
            // counted window is open, excess textures stay loaded for this call.
            if(!ZenmevelGUIManager.Instance.GetHasOpenWindow( false, true, true ) ) //no window open means we can safely do full unloading logic
                Instance.UnloadExcessTextures();
            // Every race recalculates its pre-cycle values before any node, race or fleet logic
            // below reads them this step.
            for (int i = 0; i < Races.Count; i++)
                Races[i].RecalculatePreCyclePerCycleStuff();

            if(DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "World:Prefix" );

            // A paused simulation stops here with false, so no game time-dependent logic, counter
            // or timer below advances.
            if ( Instance.IsSimulationPaused )
                return false;


            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StartRecordingAgainstSample( "World:DoNodePerStep" );
            // Every node gets its per-step update before the day-start check, so day-start logic
            // sees nodes already advanced for this step.
            for ( int i = 0; i < Instance.AllMetaMapNodes.Count; i++ )
                Instance.AllMetaMapNodes[i].DoNodePerStep();
            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "World:DoNodePerStep" );

            // Day-start logic fires whenever GetGameSecond() is greater than the value stored at
            // its last run. The stored value is refreshed at the end of the block, so it fires at
            // most once for each increase of that value.
            if ( GetGameSecond() > LastGameSecondNewDayLogicWasRun )
            {
                // Dispatch day logic runs before the nodes' day-start logic, and only while the
                // player is in dispatch.
                if (PlayerIsInDispatch)
                    PlayerMustFight_Contract.DoDispatchDayLogic( false );

                if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                    ProfilingStopwatchSet.StartRecordingAgainstSample( "World:DoNodeDayStartLogic" );
                for ( int i = 0; i < Instance.AllMetaMapNodes.Count; i++ )
                    Instance.AllMetaMapNodes[i].DoNodeDayStartLogic();
                if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                    ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "World:DoNodeDayStartLogic" );

                // Stored after all nodes have run, so a second call during the same game second
                // does not fire the block again.
                LastGameSecondNewDayLogicWasRun = GetGameSecond();
            }

            // OrdersChangeRound advances only on a step in which no orders changed since the last
            // reset. Example: 10000 becomes 10001, which is over the limit, so it wraps to 0.
            if ( OrdersChangedThisRound == 0 )
            {
                OrdersChangeRound++;
                if ( OrdersChangeRound > 10000 )
                    OrdersChangeRound = 0;
            }
            // The reset happens on every unpaused step, after the check. Changes counted while
            // paused therefore carry into the next unpaused step's check.
            OrdersChangedThisRound = 0;

            if ( Instance.PlayerTechs[TechType.None] ) //this was added earlier as a sanity check for earlier versions, but which we probably don't really need in the current format 
                Instance.PlayerTechs[TechType.None] = false;

            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StartRecordingAgainstSample( "DoNodeStepLogic_PlanetsAndOutposts" );
            // Planets and outposts are updated on every node before player defenses and races act,
            // and IsFirstLoop is forwarded.
            for ( int i = 0; i < Instance.AllMetaMapNodes.Count; i++ )
                Instance.AllMetaMapNodes[i].DoNodeStepLogic_PlanetsAndOutposts( effectiveDeltaTime, IsFirstLoop );
            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "DoNodeStepLogic_PlanetsAndOutposts" );

            // The multiplier is computed once from the player's techs, with RaceType.None, and is
            // shared by both the construction and the upgrade rate below.
            float ManufacturingMulti = GetManufacturingMultiplier( PlayerTechs, RaceType.None, false );
            //player-specific completion of defenses, which only happens here
            for ( int i = 0; i < Instance.AllMetaMapNodes.Count; i++ )
            {
                MetaMapNode node = Instance.AllMetaMapNodes[i];
                // Only nodes for which GetIsPlayerOwned(true) holds get defense progress; armadas
                // on other nodes are left untouched.
                if ( !node.GetIsPlayerOwned( true ) )
                    continue;
                for ( int j = 0; j < node.DefenseArmadas.Count; j++ )
                {
                    Armada armada = node.DefenseArmadas[j];
                    // Construction shrinks by effectiveDeltaTime × ManufacturingMulti × 0.1 / 20,
                    // which is 0.005 per unit of time at a multiplier of 1. Example: with a
                    // multiplier of 2 and a delta of 5, the remaining portion drops by 0.05.
                    if ( armada.PlayerOnly_PortionConstructionRemaining > 0 )
                    {
                        armada.PlayerOnly_PortionConstructionRemaining -=
                            effectiveDeltaTime *
                            ManufacturingMulti *
                            0.1 / 20d;
                        // Clamped at 0 so the remaining portion never goes negative; once it
                        // reaches 0 the test above stops further subtraction.
                        if ( armada.PlayerOnly_PortionConstructionRemaining < 0 )
                            armada.PlayerOnly_PortionConstructionRemaining = 0;
                    }
                    // Upgrade progress is independent of construction. An armada still under
                    // construction also advances its queued upgrades in the same step.
                    if ( armada.PlayerOnly_QueuedUpgrades > 0 )
                    {
                        // The rate is effectiveDeltaTime × ManufacturingMulti × 3 / 20, or 0.15
                        // per unit of time at a multiplier of 1. Example: a delta of 10 adds 1.5
                        // points of progress.
                        double upgradeRate = effectiveDeltaTime *
                            ManufacturingMulti *
                            3d / 20d;
                        armada.PlayerOnly_ProgressTowardsNextUpgradePoint += upgradeRate;

                        // Each whole point of progress becomes one power and uses up one queued
                        // upgrade. Example: progress 2.7 with 1 queued gives one power and leaves
                        // 1.7 progress with 0 queued. That leftover stays stored, because progress
                        // is only added while upgrades are queued.
                        while ( armada.PlayerOnly_ProgressTowardsNextUpgradePoint >= 1 &&
                             armada.PlayerOnly_QueuedUpgrades > 0 )
                        {
                            armada.PlayerOnly_ProgressTowardsNextUpgradePoint -= 1;
                            armada.AddPower( 1 );
                            armada.PlayerOnly_QueuedUpgrades--;
                        }
                    }
                }
            }

            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StartRecordingAgainstSample( "Advance Race Actions" );
            // Races act after nodes and player defenses and before fleets move, so fleet movement
            // sees this step's race decisions.
            for ( int i = 0; i < Instance.Races.Count; i++ )
            {
                RaceState race = Instance.Races[i];
                race.DoRaceStepLogic( effectiveDeltaTime );
            }
            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "Advance Race Actions" );

            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StartRecordingAgainstSample( "Move Fleets" );
            // Fleets on every node move after the races have acted; IsFirstLoop is forwarded.
            for ( int i = 0; i < Instance.AllMetaMapNodes.Count; i++ )
                Instance.AllMetaMapNodes[i].DoNodeStepLogic_Fleets( effectiveDeltaTime, IsFirstLoop );
            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "Move Fleets" );


            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StartRecordingAgainstSample( "World: Fleet Cleanup" );
            Instance.CleanUpShipLists( false ); //do this before other logic
            // RemoveNode(i--) passes the current index and then steps i back by one. The loop's
            // increment therefore revisits the same index, which holds the next node once the
            // entry at i is removed.
            for ( int i = 0; i < Instance.AllMetaMapNodes.Count; i++ )
            {
                MetaMapNode node = Instance.AllMetaMapNodes[i];
                if ( Instance.AllMetaMapNodes[i].GetHasBeenDestroyed() )
                {
                    // A destroyed HomeFleet node ends the campaign as a loss. The narrative pages
                    // are fetched from the hook before ClearAllTraceOfExistingGame runs and are
                    // queued only after the run status has been set to GameStart.
                    if (node.TypeData.Type == MetaMapNodeType.HomeFleet)
                    {
                        Instance.ConclusionType = CampaignConclusionType.Lost;
                        StatisticSet.RecordDiedInCombat();
                        // The Contains check records this game's identifier, and saves the
                        // profile, only the first time the game is lost.
                        if ( !Game.Instance.CurrentLocalPlayerProfile.UniqueFullGameIdentifiersLost.Contains( Instance.UniqueGameIdentifier ) )
                        {
                            Game.Instance.CurrentLocalPlayerProfile.UniqueFullGameIdentifiersLost.Add( Instance.UniqueGameIdentifier );
                            Game.Instance.CurrentLocalPlayerProfile.SaveToDisk();
                        }
                        List<NarrativePage> pagesToShow = NotificationTypeData.Hook_GameLostViaFlagshipDeath();
                        Game.Instance.ClearAllTraceOfExistingGame();
                        Game.Instance.CancelAllQueuedAbilityUses();
                        Game.Instance.SetRunStatus( RunStatus.GameStart );
                        for ( int j = 0; j < pagesToShow.Count; j++ )
                            Instance.QueueNarrativePage( pagesToShow[j], true );
                        // Returning here skips all remaining nodes and every later section of the
                        // step.
                        return true;
                    }
                    // Any other destroyed node is removed only when Die() returns true; otherwise
                    // it stays in the list for this step.
                    if (node.Die())
                        Instance.RemoveNode(i--);
                }
            }
            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "World: Fleet Cleanup" );
            
            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StartRecordingAgainstSample( "ShouldBeRemovedWhenContractIDNoLongerPresent" );
            for ( int i = 0; i < Instance.AllMetaMapNodes.Count; i++ )
            {
                MetaMapNode node = Instance.AllMetaMapNodes[i];
                // A negative value means the node is not tied to a contract. Any other value is a
                // contract ID, and the node is removed as soon as FindContractByID no longer finds
                // that contract.
                if ( node.ShouldBeRemovedWhenContractIDNoLongerPresent < 0 )
                    continue;
                if ( Instance.FindContractByID( node.ShouldBeRemovedWhenContractIDNoLongerPresent ) == null )
                    Instance.RemoveNode( i-- );
            }
            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "ShouldBeRemovedWhenContractIDNoLongerPresent" );

            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StartRecordingAgainstSample( "Check for Alliance-esque changes" );
            // Every alliance formation, dissolution and pirate empire check in this block is
            // skipped in Invasion_EXP1 mode.
            if ( GameMode != GameModeType.Invasion_EXP1 )
            {
                //betrayal of the federation if anyone is at war with an allied member of the federation
                DoForRacesMeeting( null, ( state ) =>
                {
                    // A race with no hostile war index (-1) is skipped. Otherwise the first
                    // Federation race that this race's relation index marks as Hostile is switched
                    // to TheBetrayed, and the break limits that to one race per visited race per
                    // step.
                    if ( Tally_GetHostileWarIndexForRelations( state.RelationStatusTowardsAllRaces ) == -1 )
                        return; //not at war with anyone, so no worries

                    List<int> racesAlignedWithHostileRace;
                    // The collected values are used as indices into Instance.Races, and the
                    // predicate keeps only races whose CurrentAlliance is Federation.
                    state.GetSpecificRacesMeetingEvaluatorDelegate( out racesAlignedWithHostileRace, ( getRace ) =>
                    {
                        return getRace.CurrentAlliance == AllianceType.Federation;
                    } );
                    for ( int i = 0; i < racesAlignedWithHostileRace.Count; i++ )
                    {
                        RaceState getRace = Instance.Races[racesAlignedWithHostileRace[i]];
                        if ( state.GetRelationIndex( getRace.TypeData.Type ) == WarState.Hostile )
                        {
                            getRace.CurrentAlliance = AllianceType.TheBetrayed;
                            break;
                        }
                    }
                } );

                //anyone joining this may be part of an existing alliance
                QuickList<RaceState> racesToJoin = null;
                // Set when any visited race is already TheBetrayed, either as the visited race
                // itself or as a candidate alliance in the scan below. It is what decides whether
                // the formation notification fires.
                bool anyExistingBetrayed = false;
                DoForRacesMeeting( null, ( getRace ) =>
                {
                    // Races splintered through a familial snub are never considered for joining.
                    if ( getRace.IsSplinteredThroughFamilialSnub() )
                    {
                        return;
                    }
                    if ( getRace.CurrentAlliance == AllianceType.TheBetrayed )
                    {
                        anyExistingBetrayed = true;
                        return;
                    }

                    // For an independent race, every other race is checked as the representative
                    // of an alliance. Races with no alliance, TheBetrayed races and races that
                    // prohibit travel by this race are skipped.
                    if ( getRace.IsIndependent() )
                    {
                        RaceType typeToJoin = RaceType.None;

                        float mostNegativeProgress = 0;

                        for ( int i = 0; i < Races.Count; i++ )
                        {
                            RaceState state = Races[i];
                            if ( state == getRace )
                                continue;
                            if ( state.CurrentAlliance == AllianceType.None )
                                continue;
                            if ( state.CurrentAlliance == AllianceType.TheBetrayed )
                            {
                                anyExistingBetrayed = true;
                                continue;
                            }
                            if ( state.GetIsTravelProhibited( getRace.TypeData.Type, false, false, false ) )
                                continue;

                            float sum = 0;
                            int count = 0;
                            // Sums this independent race's attitude toward every race j, other
                            // than the representative itself, whose alliance matches the
                            // representative's alliance.
                            for ( int j = 0; j < Races.Count; j++ )
                            {
                                if ( i == j )
                                    continue;
                                RaceState second = Races[j];
                                if ( second.CurrentAlliance != state.CurrentAlliance )
                                    continue;
                                sum += getRace.GetAttitude( second.TypeData.Type );
                                count++;
                            }
                            //don't average this, because we want the whole federation to have to work to bring this into the fold
                            float progress = ( sum ) / ( AllianceTypeExtensionMethods.GetData( state.CurrentAlliance ).MustBeAttitude );

                            //that should be negative! and it now represents "how close you are to joing the federation"
                            //this is how attitudes are compared for the new races
                            if ( progress < mostNegativeProgress )
                            {
                                // Only a progress strictly below the running minimum, which starts
                                // at 0, is taken. Example: a sum of -30 over a MustBeAttitude of
                                // 60 gives -0.5, which replaces an earlier -0.2.
                                mostNegativeProgress = progress;
                                typeToJoin = state.TypeData.Type;
                            }
                        }
                        // Only whether some alliance produced negative progress matters here.
                        // Every collected race is later given TheBetrayed, whichever alliance
                        // scored lowest.
                        if ( typeToJoin != RaceType.None )
                        {
                            if ( racesToJoin == null )
                                racesToJoin = new QuickList<RaceState>( 128 );
                            racesToJoin.Add( getRace );
                        }
                    }
                } );

                if ( racesToJoin != null )
                {
                    List<RaceType> racesThatJoined = new List<RaceType>();
                    for ( int i = 0; i < racesToJoin.Count; i++ )
                    {
                        // Each collected race is set to TheBetrayed, added to the notification
                        // list and logs BetrayedAndLeftTheFederation.
                        racesToJoin[i].CurrentAlliance = AllianceType.TheBetrayed;
                        racesThatJoined.Add( racesToJoin[i].TypeData.Type );
                        racesToJoin[i].PassiveLogAction( RaceActionType.BetrayedAndLeftTheFederation );
                    }
                    // The notification fires only when no race was already TheBetrayed. A newly
                    // formed group is announced, while additions to an existing one are not.
                    if ( !anyExistingBetrayed )
                        NotificationTypeData.Hook_BadAllianceFormed( AllianceType.TheBetrayed, racesThatJoined.ToArray() );
                }

                //smuggler empire formation - check for whether the smuggler empire already exists
                bool hasSmugglerEmpireCurrentlyFormed = false;
                // Walks every RaceType value from None up to Length and reads each state through
                // GetData, stopping at the first race already in the SmugglerEmpire.
                for ( RaceType race = RaceType.None; race < RaceType.Length; race++ )
                {
                    if ( RaceTypeExtensionMethods.GetData( race ).State.CurrentAlliance == AllianceType.SmugglerEmpire )
                    {
                        hasSmugglerEmpireCurrentlyFormed = true;
                        break;
                    }
                }

                //got to do this before the fear empire, so it doesn't join that one first
                bool smugglerEmpireJustFormed = false;
                // Only races currently in None, FearEmpire or Technocracy are candidates. The
                // continue inside the switch moves the for loop on to the next race.
                for ( RaceType race = RaceType.None; race < RaceType.Length && !smugglerEmpireJustFormed; race++ )
                {
                    switch ( RaceTypeExtensionMethods.GetData(race).State.CurrentAlliance )
                    {
                        case AllianceType.None:
                        case AllianceType.FearEmpire:
                        case AllianceType.Technocracy:
                            if ( !RaceTypeExtensionMethods.GetData(race).State.GetCanJoinNonFederationAlliance( AllianceType.SmugglerEmpire ) )
                                continue;
                            float smugglers = RaceTypeExtensionMethods.GetData(race).State.GetTotalStockpileOfResource( StockpileItemType.Smugglers );
                            // A race needs a Smugglers stockpile of at least 100 to join; 99.5 is
                            // skipped.
                            if ( smugglers < 100 )
                                continue;
                            RaceTypeExtensionMethods.GetData(race).State.CurrentAlliance = AllianceType.SmugglerEmpire;
                            // When the empire did not exist before, the first joiner triggers the
                            // notification and the flag stops the loop, so only one founder joins
                            // that step. When it already exists, every qualifying race may join in
                            // the same step.
                            if ( !hasSmugglerEmpireCurrentlyFormed )
                            {
                                NotificationTypeData.Hook_BadAllianceFormed( AllianceType.SmugglerEmpire, race );
                                smugglerEmpireJustFormed = true;
                            }
                            break;
                    }
                }

                // Federation-based win and loss checks apply only outside Betrayal_EXP1 and only
                // after the Federation has formed.
                if(GameMode != GameModeType.Betrayal_EXP1 )
                {
                    if (HasFederationFormed)
                    {
                        // Outside observer mode, the campaign is lost once no race is both in the
                        // Federation and alive by GetIsStillAlive(false). Unlike the flagship
                        // loss, the loss hook here is called after the reset and queues no pages.
                        if ( !Instance.ObserverMode &&
                             !GetDoesAnyRaceMeet( ( state ) =>
                           {
                               return state.CurrentAlliance == AllianceType.Federation &&
                                  state.GetIsStillAlive( false );
                           } ) )
                        {
                            //the federation is extinct!
                            Instance.ConclusionType = CampaignConclusionType.Lost;
                            // The identifier is added and the profile saved only the first time
                            // this game is lost.
                            if ( !Game.Instance.CurrentLocalPlayerProfile.UniqueFullGameIdentifiersLost.Contains( Instance.UniqueGameIdentifier ) )
                            {
                                Game.Instance.CurrentLocalPlayerProfile.UniqueFullGameIdentifiersLost.Add( Instance.UniqueGameIdentifier );
                                Game.Instance.CurrentLocalPlayerProfile.SaveToDisk();
                            }
                            Game.Instance.ClearAllTraceOfExistingGame();
                            Game.Instance.CancelAllQueuedAbilityUses();
                            Game.Instance.SetRunStatus( RunStatus.GameStart );

                            NotificationTypeData.Hook_GameLostViaFederationFall();

                            return true;
                        }
                        // Once no living race stands outside the Federation, the game is won. This
                        // runs only after the loss check above has confirmed that at least one
                        // member is alive.
                        if ( !GetDoesAnyRaceMeet( ( state ) =>
                        {
                            return state.CurrentAlliance != AllianceType.Federation &&
                               state.GetIsStillAlive( false );
                        } ) )
                        {
                            // On a win, the identifier is recorded and saved once. The pages and
                            // the achievement check both run before ClearAllTraceOfExistingGame.
                            Instance.ConclusionType = CampaignConclusionType.Won;

                            if ( !Game.Instance.CurrentLocalPlayerProfile.UniqueFullGameIdentifiersWon.Contains( Instance.UniqueGameIdentifier ) )
                            {
                                Game.Instance.CurrentLocalPlayerProfile.UniqueFullGameIdentifiersWon.Add( Instance.UniqueGameIdentifier );
                                Game.Instance.CurrentLocalPlayerProfile.SaveToDisk();
                            }
                            List<NarrativePage> pagesToShow = NotificationTypeData.Hook_GameWon();

                            Achievement.CheckUpon_GameWin();

                            Game.Instance.ClearAllTraceOfExistingGame();
                            Game.Instance.CancelAllQueuedAbilityUses();
                            Game.Instance.SetRunStatus( RunStatus.GameStart );
                            // Pages are queued after the reset to GameStart, and only when the
                            // hook returned a list.
                            if ( pagesToShow != null )
                            {
                                for ( int i = 0; i < pagesToShow.Count; i++ )
                                    Instance.QueueNarrativePage( pagesToShow[i], true );
                            }
                            return true;
                        }
                    }
                }

                // Each pact block checks again whether a popup is pending for the next GUI frame
                // and skips itself if so. Its formation or dissolution is thereby put off to a
                // later step.
                if ( !Popup.Instance.ShouldBeDrawnNextGUIFrame )
                {
                    //solar axis pact - multiple races, not borring, strongly positive
                    if ( !HasSolarAxisPactFormed )
                    {
                        // The pact forms at most once. The first race with no alliance, at least 2
                        // owned planets, eligibility and life is paired with the first other race
                        // with no alliance, at least 2 planets, eligibility and attitude of at
                        // least 0 in both directions.
                        for ( int i = 0; i < Races.Count; i++ )
                        {
                            RaceState first = Races[i];
                            if ( first.CurrentAlliance != AllianceType.None )
                                continue;

                            if ( first.GetNumberOfOwnedPlanets( false ) < 2 )
                                continue; //must have more than 1

                            if ( !first.GetCanJoinNonFederationAlliance( AllianceType.SolarAxisPact ) )
                                continue;

                            if ( !first.GetIsStillAlive( true ) )
                                continue;

                            bool formed = false;
                            for ( int j = 0; j < Races.Count; j++ )
                            {
                                if ( i == j )
                                    continue;

                                RaceState second = Races[j];
                                if ( second.CurrentAlliance != AllianceType.None )
                                    continue;

                                if ( !first.GetIsStillAlive( true ) )
                                    continue;

                                if ( second.GetNumberOfOwnedPlanets( false ) < 2 )
                                    continue; //must have more than 1

                                // An attitude of exactly 0 passes; only a negative attitude in
                                // either direction blocks the pairing.
                                if ( second.GetAttitude( first.TypeData.Type ) < 0 )
                                    continue;
                                if ( first.GetAttitude( second.TypeData.Type ) < 0 )
                                    continue;

                                if ( !second.GetCanJoinNonFederationAlliance( AllianceType.SolarAxisPact ) )
                                    continue;

                                formed = true;
                                // With HasSolarAxisPactFormed set, later steps take the
                                // dissolution branch instead, so the pact can never re-form.
                                HasSolarAxisPactFormed = true;
                                first.CurrentAlliance = AllianceType.SolarAxisPact;
                                second.CurrentAlliance = AllianceType.SolarAxisPact;


                                NotificationTypeData.Hook_BadAllianceFormed( AllianceType.SolarAxisPact, first.TypeData.Type, second.TypeData.Type );
                                break;
                            }
                            // Once one pair has formed, the outer loop stops too, so a single step
                            // founds the pact with exactly two races.
                            if ( formed )
                                break;
                        }

                    }
                    //solar axis pact - dissolve once only a single race meets the criteria
                    else if ( !HasSolarAxisPactDissolved )
                    {
                        // Members that can no longer be in the pact leave it first.
                        DoForRacesMeeting( ( state ) =>
                        {
                            // First, members that are no longer eligible drop back to no alliance.
                            return state.CurrentAlliance == AllianceType.SolarAxisPact && !state.GetCanJoinNonFederationAlliance( AllianceType.SolarAxisPact );
                        }, ( state ) =>
                        {
                            state.CurrentAlliance = AllianceType.None;
                        } );
                        // Counts every race that passes the eligibility check, members or not.
                        // Example: 3 eligible races keep the pact; 1 or 0 dissolve it.
                        int countRacesMeeting = GetCountOfRacesMeeting(
                            ( state ) =>
                            {
                                return state.GetCanJoinNonFederationAlliance( AllianceType.SolarAxisPact );
                            } );
                        if ( countRacesMeeting < 2 ) //covers == 1
                        {
                            // On dissolution, every race that passes the eligibility check has its
                            // alliance cleared to None, whatever alliance it is in.
                            DoForRacesMeeting(
                                ( state ) =>
                                {
                                    return state.GetCanJoinNonFederationAlliance( AllianceType.SolarAxisPact );
                                },
                                ( state ) =>
                                {
                                    state.CurrentAlliance = AllianceType.None;
                                } );
                            // Once set, this branch is never entered again, and with
                            // HasSolarAxisPactFormed still true the pact never re-forms.
                            HasSolarAxisPactDissolved = true;
                            Popup.Instance.Show( Language.Current.GetValue( "SolarAxisPactDissolved_Header" ),
                                    string.Format( Language.Current.GetValue( "SolarAxisPactDissolved_Body" ) ), false, OptOutType.None );
                        }
                    }
                }

                //fear empire formation and dissolution
                if ( !GetDoesAnyRaceMeet( ( state ) =>
                  {
                      return state.CurrentAlliance == AllianceType.FearEmpire;
                  } ) )
                {
                    // With no FearEmpire member, the first race that meets the eligibility check
                    // founds it alone, and the notification names that single race.
                    RaceState winner = GetFirstRaceThatMeets( ( state ) =>
                    {
                        return state.GetCanJoinNonFederationAlliance( AllianceType.FearEmpire );
                    } );
                    if ( winner != null )
                    {
                        winner.CurrentAlliance = AllianceType.FearEmpire;
                        NotificationTypeData.Hook_BadAllianceFormed( AllianceType.FearEmpire, winner.TypeData.Type );
                    }
                }
                // Each FearEmpire race with no owned planets logs FearEmpireHasFallen and returns
                // to no alliance. A founder from just above that owns no planets is dropped in
                // this same step.
                for ( RaceType race = RaceType.None; race < RaceType.Length; race++ )
                {
                    if ( RaceTypeExtensionMethods.GetData(race).State.CurrentAlliance != AllianceType.FearEmpire )
                        continue;
                    //they dissolve as soon as they try to add something they should be able to, even before adding it
                    if ( RaceTypeExtensionMethods.GetData(race).State.GetNumberOfOwnedPlanets( false ) > 0 )
                        continue;
                    RaceAction actionObj = RaceAction.Create( RaceTypeExtensionMethods.GetData(race).State, RaceActionType.FearEmpireHasFallen );
                    RaceTypeExtensionMethods.GetData(race).State.PassiveLogAction( actionObj );
                    RaceTypeExtensionMethods.GetData(race).State.CurrentAlliance = AllianceType.None;
                }
                if ( !Popup.Instance.ShouldBeDrawnNextGUIFrame )
                {
                    //UIS Formation
                    if ( !HasUISFormed )
                    {
                        if ( GetNumberOfPlanetsInAlliance( AllianceType.Federation ) >= 4 ) //have to be at least one planet from each race to join a federation
                        {
                            // UIS formation counts races with no alliance that are independent. A
                            // race adds its planets to the total and counts as distinct only if it
                            // owns at least one planet.
                            int numberOfEligiblePlanets = 0;
                            int numberOfDistinctRaces = 0;
                            DoForRacesMeeting( null, ( state ) =>
                            {
                                if ( state.CurrentAlliance != AllianceType.None )
                                    return;
                                if ( state.IsIndependent() )
                                {
                                    numberOfEligiblePlanets += state.GetNumberOfOwnedPlanets( false );
                                    if ( state.GetNumberOfOwnedPlanets( false ) > 0 )
                                        numberOfDistinctRaces++;
                                }
                            } );
                            // Needs at least 2 distinct races and 3 planets. Example: independents
                            // owning 2 and 1 planets form it, while ones owning 3 and 0 do not
                            // (only one distinct race).
                            if ( numberOfDistinctRaces >= 2 && numberOfEligiblePlanets >= 3 )
                            {
                                HasUISFormed = true;
                                List<RaceState> foundingRaces = new List<RaceState>();
                                // Every independent race with no alliance becomes a founder,
                                // including those owning no planets, and every founder is named in
                                // the notification.
                                DoForRacesMeeting( null, ( state ) =>
                                {
                                    if ( state.CurrentAlliance != AllianceType.None )
                                        return;
                                    if ( state.IsIndependent() )
                                    {
                                        state.CurrentAlliance = AllianceType.UnionOfIndependentStates;
                                        foundingRaces.Add( state );
                                    }
                                } );
                                RaceType[] typesArray = new RaceType[foundingRaces.Count];
                                for ( int i = 0; i < foundingRaces.Count; i++ )
                                    typesArray[i] = foundingRaces[i].TypeData.Type;
                                NotificationTypeData.Hook_BadAllianceFormed( AllianceType.UnionOfIndependentStates, typesArray );
                            }
                        }
                    }
                    else if ( !HasUISDissovled )
                    {
                        // Dissolution counts independent races regardless of their alliance. Below
                        // 2, only the independent races currently in the UIS are reset, and the
                        // flag stops any later formation or dissolution check.
                        int countRacesMeeting = GetCountOfRacesMeeting(
                            ( state ) =>
                            {
                                return state.IsIndependent();
                            } );
                        if ( countRacesMeeting < 2 ) //covers == 1
                        {
                            DoForRacesMeeting(
                                ( state ) =>
                                {
                                    return state.IsIndependent();
                                },
                                ( state ) =>
                                {
                                    if ( state.CurrentAlliance == AllianceType.UnionOfIndependentStates )
                                        state.CurrentAlliance = AllianceType.None;
                                } );
                            HasUISDissovled = true;
                            Popup.Instance.Show( Language.Current.GetValue( "UISDissolved_Header" ),
                                    string.Format( Language.Current.GetValue( "UISDissolved_Body" ) ), false, OptOutType.None );
                        }
                    }
                }
                if (!Popup.Instance.ShouldBeDrawnNextGUIFrame)
                {
                    //Thoraxian formation
                    if (!HasThoraxianProtectorateFormed)
                    {
                        if (GetNumberOfPlanetsInAlliance(AllianceType.Federation) >= 4) //have to be at least one planet from each race to join a federation
                        {
                            int numberOfEligiblePlanets = 0;
                            int numberOfDistinctRaces = 0;
                            bool thoraxiansFound = false;
                            DoForRacesMeeting(null, (state) =>
                            {
                                // Races in None, TheBetrayed, Technocracy or FearEmpire count as
                                // available; all other alliances are skipped before any counting.
                                if ( state.CurrentAlliance != AllianceType.None &&
                                     state.CurrentAlliance != AllianceType.TheBetrayed && //you can rejoin the Thorxian Union
                                     state.CurrentAlliance != AllianceType.Technocracy && //they must have fallen first
                                     state.CurrentAlliance != AllianceType.FearEmpire )
                                    return;

                                // A Thoraxian race in one of those alliances sets the flag even
                                // when it is not independent.
                                if (state.TypeData.Type == RaceType.Thoraxian)
                                    thoraxiansFound = true;

                                if (state.IsIndependent())
                                {
                                    numberOfEligiblePlanets += state.GetNumberOfOwnedPlanets(false);
                                    if (state.GetNumberOfOwnedPlanets(false) > 0)
                                        numberOfDistinctRaces++;
                                }
                            });
                            // Formation needs an available Thoraxian race plus at least 2 distinct
                            // independent races with planets and at least 3 planets in total.
                            if (thoraxiansFound &&
                                numberOfDistinctRaces >= 2 && numberOfEligiblePlanets >= 3)
                            {
                                HasThoraxianProtectorateFormed = true;
                                List<RaceState> foundingRaces = new List<RaceState>();
                                DoForRacesMeeting(null, (state) =>
                                {
                                    if (state.CurrentAlliance != AllianceType.None &&
                                     state.CurrentAlliance != AllianceType.TheBetrayed && //you can rejoin the Thorxian Union
                                     state.CurrentAlliance != AllianceType.Technocracy && //they must have fallen first
                                     state.CurrentAlliance != AllianceType.FearEmpire )
                                        return;
                                    // Only independent races join, so the Thoraxian race becomes a
                                    // member only if it is independent itself.
                                    if (state.IsIndependent())
                                    {
                                        state.CurrentAlliance = AllianceType.ThoraxianProtectorate;
                                        foundingRaces.Add(state);
                                    }
                                });
                                RaceType[] typesArray = new RaceType[foundingRaces.Count];
                                for (int i = 0; i < foundingRaces.Count; i++)
                                    typesArray[i] = foundingRaces[i].TypeData.Type;
                                NotificationTypeData.Hook_BadAllianceFormed(AllianceType.ThoraxianProtectorate, typesArray);
                            }
                        }
                    }
                    else if (!HasThoraxianProtectorateDissolved)
                    {
                        bool foundThoraxians = false;
                        // foundThoraxians is set as a side effect whenever the counting predicate
                        // is called for the Thoraxian race, independent or not.
                        int countRacesMeeting = GetCountOfRacesMeeting(
                            ( state ) =>
                            {
                                if(state.TypeData.Type == RaceType.Thoraxian )
                                    foundThoraxians = true;
                                return state.IsIndependent();
                            } );
                        // Dissolves when no Thoraxian race was seen or fewer than 2 races are
                        // independent. Only independent members are reset, and the flag makes this
                        // a one-time event.
                        if (!foundThoraxians || countRacesMeeting < 2)
                        {
                            DoForRacesMeeting(
                                (state) =>
                                {
                                    return state.IsIndependent();
                                },
                                (state) =>
                                {
                                    if (state.CurrentAlliance == AllianceType.ThoraxianProtectorate)
                                        state.CurrentAlliance = AllianceType.None;
                                });
                            HasThoraxianProtectorateDissolved = true;
                            Popup.Instance.Show(Language.Current.GetValue("ThoraxianProtectorateDissolved_Header"),
                                    string.Format(Language.Current.GetValue("ThoraxianProtectorateDissolved_Body")), false, OptOutType.None);
                        }
                    }
                }

                if (!Popup.Instance.ShouldBeDrawnNextGUIFrame)
                {
                    // Only dissolution is handled here. The Trifecta breaks up once fewer than 2
                    // races remain in it, and its members are reset before the popup is shown.
                    if ( HasTOSFormed && !HasTOSDissolved )
                    {
                        if ( GetCountOfRacesMeeting( ( state ) =>
                        {
                            return state.CurrentAlliance == AllianceType.TrifectaOfSuperiority;
                        } ) < 2 )
                        {
                            HasTOSDissolved = true;
                            DoForRacesMeeting(
                                ( state ) =>
                                {
                                    return state.CurrentAlliance == AllianceType.TrifectaOfSuperiority;
                                },
                                ( state ) =>
                                {
                                    state.CurrentAlliance = AllianceType.None;
                                } );

                            Popup.Instance.Show( Language.Current.GetValue( "TOSDissolved_Header" ),
                                                 string.Format( Language.Current.GetValue( "TOSDissolved_Body" ) ), false, OptOutType.None );
                        }
                    }
                }
                if (!Popup.Instance.ShouldBeDrawnNextGUIFrame)
                {
                    // Same rule as the Trifecta: fewer than 2 members sets the dissolved flag,
                    // resets the remaining members to no alliance and shows the popup.
                    if ( HasSOGPFormed && !HasSOGPDissolved )
                    {
                        if ( GetCountOfRacesMeeting( ( state ) =>
                        {
                            return state.CurrentAlliance == AllianceType.SocietyOfGentlepersons;
                        } ) < 2 )
                        {
                            HasSOGPDissolved = true;
                            DoForRacesMeeting(
                                ( state ) =>
                                {
                                    return state.CurrentAlliance == AllianceType.SocietyOfGentlepersons;
                                },
                                ( state ) =>
                                {
                                    state.CurrentAlliance = AllianceType.None;
                                } );

                            Popup.Instance.Show( Language.Current.GetValue( "SOGPDissolved_Header" ),
                                                 string.Format( Language.Current.GetValue( "SOGPDissolved_Body" ) ), false, OptOutType.None );
                        }
                    }
                }
                if (!Popup.Instance.ShouldBeDrawnNextGUIFrame)
                {
                    if ( HasUtopiaFormed && !HasUtopiaDissolved )
                    {
                        // The Utopia dissolves only when no race is left in it, so the reset below
                        // finds no member and the effect is the flag and the popup.
                        if ( GetCountOfRacesMeeting( ( state ) =>
                        {
                            return state.CurrentAlliance == AllianceType.PerfectUtopia;
                        } ) < 1 )
                        {
                            HasUtopiaDissolved = true;
                            DoForRacesMeeting(
                                ( state ) =>
                                {
                                    return state.CurrentAlliance == AllianceType.PerfectUtopia;
                                },
                                ( state ) =>
                                {
                                    state.CurrentAlliance = AllianceType.None;
                                } );

                            Popup.Instance.Show( Language.Current.GetValue( "UtopiaDissolved_Header" ),
                                                 string.Format( Language.Current.GetValue( "UtopiaDissolved_Body" ) ), false, OptOutType.None );
                        }
                    }
                }


                //Technocracy formation - top tech among all technologically factions
                //not both people, not required to be in that empire, just anyone with any
                if(!GetDoesAnyRaceMeet( ( state ) => { return state.CurrentAlliance == AllianceType.Technocracy; } ))
                {
                    // Both thresholds start at 50, so only races whose science multiplier exceeds
                    // 50 count. The scan starts at Acutian, so RaceType values before it are never
                    // candidates.
                    float highestTech = 50;
                    float highestTechOfSecond = 50;
                    RaceType highestRace = RaceType.None;
                    RaceType secondRace = RaceType.None;
                    for ( RaceType race = RaceType.Acutian; race < RaceType.Length; race++ )
                    {
                        float tech = Instance.GetScienceMultiplier( RaceTypeExtensionMethods.GetData(race).State.ResearchedTechs, race, false );
                        // Only living races are ranked. A new leader pushes the old leader down to
                        // second place, and a race that does not lead can still take second place.
                        if ( tech > highestTech && RaceTypeExtensionMethods.GetData(race).State.GetIsStillAlive( true ) ) //must not be extinct
                        {
                            highestTechOfSecond = highestTech;
                            secondRace = highestRace;
                            highestTech = tech;
                            highestRace = race;
                        }
                        else if ( tech > highestTechOfSecond && RaceTypeExtensionMethods.GetData(race).State.GetIsStillAlive( true ) )
                        {
                            highestTechOfSecond = tech;
                            secondRace = race;
                        }
                    }

                    RaceState stateToJoin = null;
                    // The leader must be at least twice the runner-up. Example: 120 against 55
                    // qualifies, since 120 ≥ 110. A lone race above 50 is compared with the floor
                    // of 50, so it needs at least 100.
                    if ( highestRace != RaceType.None && highestTech >= highestTechOfSecond * 2 ) //they have to be 2x as advanced as anyone else
                    {
                        stateToJoin = RaceTypeExtensionMethods.GetData(highestRace).State;
                    }
                    // A qualifying leader in the Federation or TheBetrayed is not made a
                    // Technocracy, and the Technocracy then stays unformed this step.
                    if ( stateToJoin != null && stateToJoin.CurrentAlliance != AllianceType.Technocracy && 
                        stateToJoin.CurrentAlliance != AllianceType.Federation &&
                        stateToJoin.CurrentAlliance != AllianceType.TheBetrayed )
                    {
                        stateToJoin.CurrentAlliance = AllianceType.Technocracy;
                        NotificationTypeData.Hook_BadAllianceFormed( AllianceType.Technocracy, stateToJoin.TypeData.Type );
                    }
                }
                //and technocracy needs to dissovle too!
                for (RaceType race = RaceType.None; race < RaceType.Length; race++ )
                {
                    // Each Technocracy member re-runs the leader scan, this time without the
                    // twice-as-advanced rule.
                    if ( RaceTypeExtensionMethods.GetData(race).State.CurrentAlliance != AllianceType.Technocracy )
                        continue;

                    float highestTech = 50;
                    float highestTechOfSecond = 50;
                    RaceType highestRace = RaceType.None;
                    RaceType secondRace = RaceType.None;
                    for ( RaceType otherRace = RaceType.Acutian; otherRace < RaceType.Length; otherRace++ )
                    {
                        float tech = Instance.GetScienceMultiplier( RaceTypeExtensionMethods.GetData(otherRace).State.ResearchedTechs, otherRace, false );
                        if ( tech > highestTech && RaceTypeExtensionMethods.GetData(otherRace).State.GetIsStillAlive( true ) ) //must not be extinct
                        {
                            highestTechOfSecond = highestTech;
                            secondRace = highestRace;
                            highestTech = tech;
                            highestRace = otherRace;
                        }
                    }

                    // A member keeps its place only while it is still the top living race above 50
                    // and owns at least one planet. If no race exceeds 50, highestRace stays None
                    // and every member falls.
                    if ( highestRace == race && RaceTypeExtensionMethods.GetData( race ).State.GetNumberOfOwnedPlanets( false ) > 0 )
                        continue;

                    // A fallen member logs TechnocracyHasFallen and then returns to no alliance.
                    RaceAction actionObj = RaceAction.Create( RaceTypeExtensionMethods.GetData( race ).State, RaceActionType.TechnocracyHasFallen );
                    RaceTypeExtensionMethods.GetData(race).State.PassiveLogAction( actionObj );
                    RaceTypeExtensionMethods.GetData(race).State.CurrentAlliance = AllianceType.None;
                }

                if ( PirateEmpireExists )
                {
                    // An existing pirate empire dissolves once no pirate bases remain, and shows a
                    // popup.
                    if ( PirateBases.Count <= 0 ) //they're dissolved! 
                    {
                        PirateEmpireExists = false;
                        Popup.Instance.Show( Language.Current.GetValue( "PirateEmpireDissolved_Header" ),
                            string.Format( Language.Current.GetValue( "PirateEmpireDissolved_Body" ) ), false, OptOutType.None );
                    }
                }
                else //see if the should get to existing
                {
                    // The empire forms once the base count reaches the strategic difficulty's
                    // PirateEmpireBaseThreshold.
                    if ( PirateBases.Count >= Instance.DifficultyStrategic.PirateEmpireBaseThreshold )
                    {
                        PirateEmpireExists = true;
                        Popup.Instance.Show( Language.Current.GetValue( "PirateEmpireFormed_Header" ),
                            string.Format( Language.Current.GetValue( "PirateEmpireFormed_Body" ) ), false, OptOutType.None );
                        // The start index is evaluated once, before the loop, and AddNewPirateBase
                        // is called with each base's race.
                        for ( int i = Instance.PirateBases.Count - 1; i >= 0; i-- ) //go through descending to make the order overall ascending
                            AddNewPirateBase( Instance.PirateBases[i].Race, RaceActionType.PirateBaseFormed_PirateEmpire );
                    }
                }
            }

            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "Check for Alliance-esque changes" );

            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StartRecordingAgainstSample( "Check for intra-alliance tech sharing" );
            for ( int i = 0; i < Instance.Races.Count; i++ )
            {
                RaceState first = Instance.Races[i];
                // Tech sharing runs for every ordered pair of different races in the same
                // alliance, both spacefaring. The first race is the receiver and the second is the
                // giver.
                if ( first.CurrentAlliance == AllianceType.None )
                    continue;
                if ( first.IsNotSpacefaring )
                    continue;
                for ( int j = 0; j < Instance.Races.Count; j++ )
                {
                    if ( i == j )
                        continue;
                    RaceState second = Instance.Races[j];
                    // Evuck races are skipped in the second slot, the race whose techs are copied.
                    if ( second.TypeData.Type == RaceType.Evuck )
                        continue; //do NOT allow them to give tech to evuck. Evuck is meant to grow on its own surprisingly
                    if ( second.CurrentAlliance != first.CurrentAlliance )
                        continue;
                    if ( second.IsNotSpacefaring )
                        continue;

                    // Both directions of attitude must reach the alliance's
                    // TechSharingMutualAttitudeThreshold.
                    if ( first.GetAttitude( second.TypeData.Type ) < AllianceTypeExtensionMethods.GetData(second.CurrentAlliance).TechSharingMutualAttitudeThreshold )
                        continue;
                    if ( second.GetAttitude( first.TypeData.Type ) < AllianceTypeExtensionMethods.GetData(second.CurrentAlliance).TechSharingMutualAttitudeThreshold )
                        continue;

                    // Every tech from SolettaArray up to Length that the giver has and the
                    // receiver lacks is unlocked, unless any invalidating reason is reported for
                    // direct research by the receiver. Because pairs run in order, a tech received
                    // early in the step can be passed on again by that receiver later in the same
                    // step.
                    for ( TechType type = TechType.SolettaArray; type < TechType.Length; type++ )
                    {
                        //skipping tech caring checks since races already know it
                        if ( !second.ResearchedTechs[type] )
                            continue;
                        if ( first.ResearchedTechs[type] )
                            continue;
                        if ( TechTypeExtensionMethods.GetData(type).CheckForInvalidatingReasonsForDirectResearchBy( first, true,
                            TechResearchKind.RaceAlone, true ).Count > 0 )
                            continue;
                        first.UnlockTech( type );

                        // The log entry goes to the owner of the receiver's most compatible owned
                        // planet. A receiver with no owned planet still gets the tech but logs
                        // nothing.
                        MetaMapNode node = first.GetMostCompatibleOwnedPlanet();
                        if ( node != null )
                        {
                            RaceAction action = RaceAction.Create( first, RaceActionType.TechnologyHasBeenGiftedBecauseOfAlliance );
                            action.RelatedTechType = type;
                            action.RelatedRaceType = second.TypeData.Type;
                            node.Owner.State.PassiveLogAction( action );
                        }
                    }
                }
            }
            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "Check for intra-alliance tech sharing" );

            // While any black market planet exists, the timer is parked at -1, and a negative
            // value means it is not counting down.
            if ( GetDoesAnyNodeMeet( ( node ) => { return node.IsBlackMarketPlanet; } ) )
                SecondsUntilNextBlackMarketSpawn = -1;
            else
            {
                // With no black market, a parked timer is armed at 1800 and then counts down by
                // effectiveDeltaTime on later steps. Example: a delta of 1 per step seeds after
                // 1800 steps.
                if ( SecondsUntilNextBlackMarketSpawn < 0 )
                    SecondsUntilNextBlackMarketSpawn = 1800; //30m to spawn the first one
                else
                {
                    SecondsUntilNextBlackMarketSpawn -= effectiveDeltaTime;
                    if ( SecondsUntilNextBlackMarketSpawn <= 0 )
                    {
                        Instance.SeedBlackMarket( Configuration.PermanentRandom, false );
                        // The timer is parked again after seeding; if no black market planet
                        // results, the next step re-arms it at 1800.
                        SecondsUntilNextBlackMarketSpawn = -1;
                    }
                }
            }

            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StartRecordingAgainstSample( "Quests" );
            // Quest timers run in solar months of 20 time units each. Example: a delta of 10 is
            // 0.5 months.
            float deltaTimeInSolarMonths = effectiveDeltaTime / 20;
            for ( int i = 0; i < Quests_TimeRemainingUntilCanBeTakenAgain_AtAll.Length; i++ )
            {
                // Cooldowns decrease only while positive, so the last decrement may leave a value
                // slightly below zero.
                if ( Quests_TimeRemainingUntilCanBeTakenAgain_AtAll[i] > 0 )
                    Quests_TimeRemainingUntilCanBeTakenAgain_AtAll[i] -= deltaTimeInSolarMonths;
            }
            for ( int i = 0; i < Quests_TimeRemainingUntilCanBeTakenAgain_ForClientRace.Length; i++ )
            {
                float[] array = Quests_TimeRemainingUntilCanBeTakenAgain_ForClientRace[i];
                // A client race may have no cooldown array, which is stored as null and skipped.
                if ( array == null )
                    continue;
                for ( int j = 0; j < array.Length; j++ )
                {
                    if ( array[j] > 0 )
                        array[j] -= deltaTimeInSolarMonths;
                }
            }

            // The loop runs backwards so that RemoveAt does not skip the next quest. Expiry is
            // checked first, so an expired quest gets expiry logic even if it is also no longer
            // valid.
            for ( int i = CurrentQuests.Count - 1; i >= 0; i-- )
            {
                CurrentQuests[i].SolarMonthsRemainingForQuest -= deltaTimeInSolarMonths;
                if ( CurrentQuests[i].SolarMonthsRemainingForQuest <= 0 )
                {
                    CurrentQuests[i].DoExpiredOrFailedLogic( false, QuestEndType.Expired );
                    CurrentQuests.RemoveAt( i );
                }
                else if ( !CurrentQuests[i].GetIsStillValid( true ) )
                {
                    CurrentQuests[i].DoCanceledLogic();
                    CurrentQuests.RemoveAt( i );
                }
            }
            // At most one quest is created per step, and only while fewer than 2 are active.
            if ( CurrentQuests.Count < 2 )
            {
                Quest newQuest = QuestTypeData.TryToBlindlyCreateAQuest();
                if(newQuest != null)
                {
                    // The cooldown is drawn between the quest type's Min and Max
                    // SolarMonthsBetweenCanHappenAgain. In TechRace_EXP2, a ScientistDefection
                    // quest uses a third of that, through the 0.3333 factor.
                    float secondsBeforeCanComeAgain =
                        Configuration.PermanentRandom.NextFloat(
                            newQuest.Type.GetData().MinSolarMonthsBetweenCanHappenAgain,
                            newQuest.Type.GetData().MaxSolarMonthsBetweenCanHappenAgain );
                    if ( Instance.GameMode == GameModeType.TechRace_EXP2 && newQuest.Type == QuestType.ScientistDefection )
                    {
                        secondsBeforeCanComeAgain = secondsBeforeCanComeAgain * 0.3333f;
                    }
                    // A cooldown is only ever raised here, never shortened. Example: an existing 5
                    // stays when the new roll is 3.
                    if ( Quests_TimeRemainingUntilCanBeTakenAgain_AtAll[(int)newQuest.Type] < secondsBeforeCanComeAgain )
                        Quests_TimeRemainingUntilCanBeTakenAgain_AtAll[(int)newQuest.Type] = secondsBeforeCanComeAgain;
                    if ( newQuest.Type.GetData().RelatedQuestTypesForTimeBetweenTakenAgainTimings != null )
                    {
                        for ( int i = 0; i < newQuest.Type.GetData().RelatedQuestTypesForTimeBetweenTakenAgainTimings.Length; i++ )
                        {
                            QuestType relatedType = newQuest.Type.GetData().RelatedQuestTypesForTimeBetweenTakenAgainTimings[i];
                            if ( relatedType == newQuest.Type )
                                continue; //skip it based on the above as well
                            // Each related type gets a fresh roll from the new quest's own range,
                            // divided by 3. Example: a roll of 9 gives 3 months, again only
                            // raising the stored value.
                            float secondsBeforeCanComeAgainRelatedType =
                                Configuration.PermanentRandom.NextFloat(
                                    newQuest.Type.GetData().MinSolarMonthsBetweenCanHappenAgain,
                                    newQuest.Type.GetData().MaxSolarMonthsBetweenCanHappenAgain );
                            secondsBeforeCanComeAgainRelatedType /= 3f;
                            if ( Quests_TimeRemainingUntilCanBeTakenAgain_AtAll[(int)relatedType] < secondsBeforeCanComeAgainRelatedType )
                                Quests_TimeRemainingUntilCanBeTakenAgain_AtAll[(int)relatedType] = secondsBeforeCanComeAgainRelatedType;
                        }
                    }

                    // The client race logs the new quest's name and description before the quest
                    // joins the active list.
                    RaceTypeExtensionMethods.GetData(newQuest.ClientRace).State.PassiveLogAction( RaceActionType.NewQuest, newQuest.GetQuestName(), newQuest.GetQuestDescription() );
                    CurrentQuests.Add( newQuest );
                }
            }
            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "Quests" );

            if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                ProfilingStopwatchSet.StartRecordingAgainstSample( "CheckForModeSpecificVictoryOrLossConditions" );

            // When the mode reports its own ending, the step returns true right after stopping its
            // profiling sample, and the under-attack update is skipped.
            if ( Instance.GameMode.GetData().CheckForModeSpecificVictoryOrLossConditions() )
            {
                if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                    ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "CheckForModeSpecificVictoryOrLossConditions" );
                return true; //mode combination has its own ending
            }

                if (DoProfilingLevel >= ProfilingLevel.BasicPerStepStuff)
                    ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "CheckForModeSpecificVictoryOrLossConditions" );


            // Under-attack values are refreshed last, after all node, fleet and alliance changes
            // of this step, and only on steps that did not end the game.
            Instance.UpdateAllCurrentlyUnderAttackValues();

            return false;
        }
    }
