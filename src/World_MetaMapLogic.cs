/*
 * The World partial class runs the strategic month tick and provides a few pirate-related lookups.
 * DoWorldMonthLogic does the following in order: it draws a combat seed and advances three signal
 * countdowns, then runs month logic for races, nodes and trade routes. Next it grows pirate (and
 * in Invasion mode Obscura) power inside a band and spawns pirate, skirmisher, Thoraxian hunter,
 * AFA and assassin fleets from timers. After that it spreads tech prerequisites, starts node
 * events and checks whether special alliances form. It ends by recording history. State is read
 * through both this and World.Instance, and random draws come from Configuration.PermanentRandom.
 */
using UnityEngine;
using System;
using System.IO;

public partial class World
{
    /// <summary>
    /// Counts planets visited by DoForPlanets whose owner's state reports the given alliance, and
    /// returns 0 when none match.
    /// </summary>
    public int GetNumberOfPlanetsInAlliance( AllianceType Alliance )
    {
        int result = 0;
        // The delegate runs once per planet and adds to the captured local result, which is
        // returned after the walk finishes.
        this.DoForPlanets( delegate( MetaMapNode node )
        {
            // Unowned planets, and owners without a State, are skipped before CurrentAlliance is
            // read, so they never count toward any alliance.
            if ( node.Owner == null )
                return;
            if ( node.Owner.State == null )
                return;
            
            if ( node.Owner.State.CurrentAlliance != Alliance )
                return;
            result += 1;
        } );
        return result;
    }
    
    /// <summary>
    /// One month of world simulation. Month is used for the every-30th and every-3rd month checks
    /// and is passed on to race, node and trade route month logic. Later steps read values that
    /// earlier steps changed this month, such as pirate power growth and event cooldowns.
    /// </summary>
    private void DoWorldMonthLogic( int Month )
    {
        // A fresh combat seed is drawn at the very start of each month, before any other random
        // draw here.
        World.Instance.NextCombatSeed = Configuration.PermanentRandom.Next();
        
        float minPower, maxPower;
        

        // Multipliers are recalculated for every race before any spawning or combat-related logic
        // below reads them.
        for ( int i = 0; i < this.Races.Count; i++ )
            this.Races[i].RecalculateHullAndShieldMultipliers( false );

        // The countdown only ticks while positive. When it reaches zero, a signal is granted only
        // if the unlockable special-abilities bag has items, so with nothing left to unlock the
        // month passes silently.
        if ( this.MonthsUntilNextHydralTechSignal > 0 )
        {
            this.MonthsUntilNextHydralTechSignal--;
            if ( this.MonthsUntilNextHydralTechSignal <= 0 )
            {
                ZenmevelRandomDrawBag<ShipSystemType> Bag = this.GetUnlockableSpecialAbilitiesBag( PlayerFlagshipAbilityType.None, true, true );
                if ( Bag.GetHasItems() )
                {
                    this.RemainingHydralTechSignals++;
                    // The log entry goes to one random living normal race; if none exists the
                    // signal is still counted but not logged.
                    RaceType race = GetRandomLivingNormalRace( false );
                    if ( race != RaceType.None )
                        race.GetData().State.PassiveLogAction( RaceActionType.NewHydralSignal );
                }
            }
        }
        // Any countdown at or below zero is rerolled here. That includes one that just fired, and
        // also one that entered the month already at zero, which gets scheduled without firing.
        if ( this.MonthsUntilNextHydralTechSignal <= 0 )
            this.MonthsUntilNextHydralTechSignal = Configuration.PermanentRandom.Next( DifficultyStrategic.MinMonthsBetweenHydralTechnologySignals, DifficultyStrategic.MaxMonthsBetweenHydralTechnologySignals );
        
        // Homeworld signals follow the same countdown-then-bag-check pattern as Hydral tech
        // signals above.
        if ( this.MonthsUntilNextHomeworldSignal > 0 )
        {
            this.MonthsUntilNextHomeworldSignal--;
            if ( this.MonthsUntilNextHomeworldSignal <= 0 )
            {
                ZenmevelRandomDrawBag<ShipSystemType> Bag = this.GetUnlockableSpecialAbilitiesBag( PlayerFlagshipAbilityType.None, true, true );
                if ( Bag.GetHasItems() )
                {
                    this.RemainingHomeworldSignals++;
                    // The returned node is either a destroyed Hydral planet or a black market.
                    // Only the first kind is logged, under its owner race.
                    MetaMapNode destroyedNode = this.GetDestroyedHydralPlanetOrBlackMarket();
                    if ( destroyedNode.TypeData.Type == MetaMapNodeType.DestroyedHydralPlanet )
                    {
                        RaceType race = destroyedNode.Owner.Type;
                        race.GetData().State.PassiveLogAction( RaceActionType.NewHomeworldSignal );
                    }
                }
            }
        }
        // This countdown is rescheduled only when the LostTechnologies expansion is on. Otherwise
        // it stays at or below zero, and the block above never runs again. The range reused here
        // is the Hydral technology signal range.
        if ( this.MonthsUntilNextHomeworldSignal <= 0 &&
            World.Instance.GetIsExpansionEnabled( Expansion.LostTechnologies ) )
            this.MonthsUntilNextHomeworldSignal = Configuration.PermanentRandom.Next( DifficultyStrategic.MinMonthsBetweenHydralTechnologySignals, DifficultyStrategic.MaxMonthsBetweenHydralTechnologySignals ); 
        
        // Pirate convoy signals only count down while at least one pirate base exists. There is no
        // ability-bag check, and any living race (not only normal ones) may receive the log entry.
        if ( this.MonthsUntilNextPirateConvoySignal > 0 && this.PirateBases.Count > 0 )
        {
            this.MonthsUntilNextPirateConvoySignal--;
            if ( this.MonthsUntilNextPirateConvoySignal <= 0 )
            {
                this.RemainingPirateConvoySignals++;
                RaceType race = GetRandomLivingRace( false );
                if ( race != RaceType.None )
                    race.GetData().State.PassiveLogAction( RaceActionType.NewPirateConvoySignal );
            }
        }
        // Rescheduled whether or not pirate bases exist, using the same Hydral signal month range.
        if ( this.MonthsUntilNextPirateConvoySignal <= 0 )
            this.MonthsUntilNextPirateConvoySignal = Configuration.PermanentRandom.Next( DifficultyStrategic.MinMonthsBetweenHydralTechnologySignals, DifficultyStrategic.MaxMonthsBetweenHydralTechnologySignals ); 

        // Per-entity month logic runs in a fixed order: all races, then all nodes, then trade
        // routes.
        for ( int i = 0; i < World.Instance.Races.Count; i++ )
            World.Instance.Races[i].DoRaceMonthLogic( Month );

        for ( int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++ )
            World.Instance.AllMetaMapNodes[i].DoNodeMonthLogic( Month );

        for ( int i = 0; i < World.Instance.TradeRoutes.Count; i++ )
        {
            // A true return marks the trade route as finished. The i-- after RemoveAt keeps the
            // loop from skipping the element that slides into slot i.
            if ( World.Instance.TradeRoutes[i].DoTradeRouteMonthLogic( Month ) )
                World.Instance.TradeRoutes.RemoveAt(i--);
        }

        // Pirate power is held inside a band that scales with elapsed solar months. For example,
        // with SolarMonths 12, min 2 and max 5 the band is 24..60. A value of 20 snaps up to 24, a
        // value of 70 snaps down to 60, and anything inside gains a random 2..5. That gain can
        // push it past the top, which the next month corrects.
        minPower = (float)this.SolarMonths * World.Instance.DifficultyStrategic.MonthlyPiratePowerMin;
        maxPower = (float)this.SolarMonths * World.Instance.DifficultyStrategic.MonthlyPiratePowerMax;
        if ( this.PirateShipPowerGrowth < minPower )
            this.PirateShipPowerGrowth = minPower;
        else if ( this.PirateShipPowerGrowth > maxPower )
            this.PirateShipPowerGrowth = maxPower;
        else
            this.PirateShipPowerGrowth += Configuration.PermanentRandom.NextFloat( World.Instance.DifficultyStrategic.MonthlyPiratePowerMin, Instance.DifficultyStrategic.MonthlyPiratePowerMax );

        // Invasion mode only: Obscura power uses the same band-and-grow rule with its own monthly
        // min and max.
        if ( GameMode == GameModeType.Invasion_EXP1 )
        {
            float minObscuraPower = (float)this.SolarMonths * World.Instance.DifficultyStrategic.MonthlyObscuraPowerMin;
            float maxObscuraPower = (float)this.SolarMonths * World.Instance.DifficultyStrategic.MonthlyObscuraPowerMax;
            if ( this.ObscuraPowerGrowth < minObscuraPower )
                this.ObscuraPowerGrowth = minObscuraPower;
            else if ( this.ObscuraPowerGrowth > maxObscuraPower )
                this.ObscuraPowerGrowth = maxObscuraPower;
            else
                this.ObscuraPowerGrowth += Configuration.PermanentRandom.NextFloat(Instance.DifficultyStrategic.MonthlyObscuraPowerMin, Instance.DifficultyStrategic.MonthlyObscuraPowerMax);

            // Only races flagged as Obscura-invaded get their multipliers recalculated again,
            // after this month's Obscura growth update.
            foreach ( RaceState race in Races )
            {
                if ( race.IsObscuraInvadedRace )
                    race.RecalculateHullAndShieldMultipliers( false );
            }
        }
        // Pirate bases spawn fleets only while the total pirate fleet power is small compared with
        // empire power.
        if ( World.Instance.PirateBases.Count > 0 )
        {
            int ctPirates = 0, ctEmpires = 0;
            for ( int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++ )
            {
                MetaMapNode node = World.Instance.AllMetaMapNodes[i];
                // Pirate fleets count on the pirate side. Attack fleets and any dockable node
                // count on the empire side. All other node types are ignored.
                if ( node.TypeData.Type == MetaMapNodeType.PirateFleet )
                    ctPirates += node.GetTotalEffectiveDefensiveArmadaPower();
                else if ( node.TypeData.Type == MetaMapNodeType.AttackFleet ||
                    node.TypeData.IsDockableNode )
                    ctEmpires += node.GetTotalEffectiveDefensiveArmadaPower();
            }
            // The guard keeps the ratio below from dividing by zero. When no empire power exists,
            // no pirate timers advance.
            if ( ctEmpires > 0 )
            {
                // For example, pirate power 20 against empire power 100 gives 0.2. That is below
                // the 0.3 threshold, so timers advance. With a pirate empire the threshold becomes
                // 0.6.
                float fillPercent = (float)ctPirates / (float)ctEmpires;
                float fillPercentThreshold = 0.3f;
                if ( World.Instance.PirateEmpireExists )
                    fillPercentThreshold *= 2;
                if ( fillPercent < fillPercentThreshold )
                {
                    // Each base timer loses 2 seconds per month, or 4 with a pirate empire, scaled
                    // by its race's skirmisher-and-pirate frequency multiplier.
                    float speed = 2.0f;
                    if ( World.Instance.PirateEmpireExists )
                        speed *= 2;
                    for ( int i = 0; i < World.Instance.PirateBases.Count; i++ )
                    {
                        PirateBaseData data = World.Instance.PirateBases[i];
                        data.SecondsLeftUntilNextSpawn -= speed * data.Race.GetData().SkirmisherAndPirateFrequencyMultiplier;
                        // A while loop, so a large decrement can trigger several spawns in one
                        // month. The timer is refilled even when no target exists, so a missed
                        // spawn is consumed rather than retried.
                        while ( data.SecondsLeftUntilNextSpawn <= 0 )
                        {
                            data.SecondsLeftUntilNextSpawn += Configuration.PermanentRandom.Next( Instance.DifficultyStrategic.MinSecondsPerPirateSpawnSet, Instance.DifficultyStrategic.MaxSecondsPerPirateSpawnSet );
                            if ( World.Instance.GetTargetForSkirmisher( data.Race, MetaMapNodeType.PirateFleet ) != null )
                            {
                                // The new pirate fleet appears at a random entry of
                                // PotentialPirateSpawnPoints, not at the base, and belongs to the
                                // base's race.
                                MetaMapNode node = MetaMapNode.CreateNewOnServerOnly( MetaMapNodeType.PirateFleet, this.PotentialPirateSpawnPoints[Configuration.PermanentRandom.Next( 0, this.PotentialPirateSpawnPoints.Count )].ToVector2(), data.Race.GetData() );
                                node.PopulateAsPirateEsqueFleet( 1, 10 );
                            }
                        }
                    }
                }
            }
        }

        // fleetRate is the per-month decrement applied to each node's skirmisher timer before the
        // frequency and compatibility multipliers.
        float fleetRate = 1;
        this.DoForPlanetsAndOutposts( delegate( MetaMapNode node )
        {
            // Nodes that build no defense ships, and nodes owned by a betrayal-controlled race,
            // never spawn skirmishers.
            if ( node.GetDefenseShipConstructionMultiplier( false ) <= 0 )
                return;
            if ( node.Owner.State.IsBetrayalControlledRace )
                return;
            float baseCompatibilityValue;
            // A major dockable node uses its own public-order impact. Anything else uses the
            // average over its owner's planets, and stays 0 when the owner has none.
            if ( node.TypeData.IsMajorDockableNode )
            {
                baseCompatibilityValue = node.GetRCIImpact( RCIBarType.PublicOrder, RCIImpact.SkirmisherProduction );
            }
            else
            {
                baseCompatibilityValue = 0;
                int count = 0;
                node.Owner.State.DoForPlanets( delegate( MetaMapNode Planet )
                {
                    count++;
                    baseCompatibilityValue += Planet.GetRCIImpact(RCIBarType.PublicOrder, RCIImpact.SkirmisherProduction);
                } );
                if ( count > 0 )
                    baseCompatibilityValue /= count;
            }
            float compatibilityMultiplier;
            // The public-order value is softened toward 1. Below 1 it moves 75% of the way to 1:
            // 0.6 becomes 0.9, and 0 becomes 0.75. Above 1 only 35% of the excess is kept: 1.4
            // becomes 1.14. The result is capped at 2, which is reached only near 3.86.
            if ( baseCompatibilityValue < 1 )
                compatibilityMultiplier = Math.Min( 1, baseCompatibilityValue + ( 1 - baseCompatibilityValue ) * 0.75f );
            else if ( baseCompatibilityValue > 1 )
                compatibilityMultiplier = Math.Min( 2, 1 + ( baseCompatibilityValue - 1 ) * 0.35f );
            else
                compatibilityMultiplier = 1;
            node.SecondsUntilNextSkirmisherSpawn -= fleetRate * node.Owner.SkirmisherAndPirateFrequencyMultiplier * compatibilityMultiplier;
            // Like the pirate loop, several skirmishers can spawn in one month. The refill happens
            // even when no target exists.
            while ( node.SecondsUntilNextSkirmisherSpawn <= 0 )
            {
                node.SecondsUntilNextSkirmisherSpawn += Configuration.PermanentRandom.Next( Instance.DifficultyStrategic.MinSecondsPerSkirmisherSpawnSet, Instance.DifficultyStrategic.MaxSecondsPerSkirmisherSpawnSet );
                if ( World.Instance.GetTargetForSkirmisher( node.Owner.Type, MetaMapNodeType.SkirmisherFleet ) != null )
                {
                    // Skirmishers also use the shared pirate spawn points, and each is given one
                    // new armada from its owner race.
                    MetaMapNode newSkirmisher = MetaMapNode.CreateNewOnServerOnly( MetaMapNodeType.SkirmisherFleet, this.PotentialPirateSpawnPoints[Configuration.PermanentRandom.Next( 0, this.PotentialPirateSpawnPoints.Count )].ToVector2(), node.Owner );
                    newSkirmisher.AddDefenseArmada( node.Owner.State.CreateNewRaceArmada() );
                }
            }

        } );
        
        // Thoraxian hunters are considered only on every 30th month, outside Betrayal and Invasion
        // modes, once their countdown has elapsed. That countdown is only decremented in the block
        // further down.
        if ( Month % 30 == 0 && Instance.GameMode != GameModeType.Betrayal_EXP1 && Instance.GameMode != GameModeType.Invasion_EXP1 &&
            World.Instance.RemainingMonthsUntilNextThoraxianHunterAttack <= 0 )
        {
            RaceState thorData = RaceType.Thoraxian.GetData().State;
            // Hunters appear only after Thoraxian influence has fallen to -500 or lower.
            if ( thorData.Influence <= -500 )
            {
                int hunterPower = 3;
                MetaMapNode nodeWithMostReserves = null;
                // Picks the Thoraxian major dockable planet with the most emergency reserves,
                // requiring at least 3. Ties keep the first planet found because the comparison is
                // strict.
                thorData.DoForPlanets( delegate( MetaMapNode Node )
                {
                    if ( !Node.TypeData.IsMajorDockableNode )
                        return;
                    if ( Node.EmergencyReserveSquadrons < hunterPower )
                        return;
                    if ( nodeWithMostReserves == null )
                        nodeWithMostReserves = Node;
                    else if ( nodeWithMostReserves.EmergencyReserveSquadrons < Node.EmergencyReserveSquadrons )
                        nodeWithMostReserves = Node;
                } );
                if ( nodeWithMostReserves != null &&
                    nodeWithMostReserves.EmergencyReserveSquadrons >= hunterPower )
                {
                    // Hunter strength is the floor of the reserves, capped at 10. Reserves of 7.6
                    // give 7 and leave 0.6. Reserves of 12.5 give 10 and leave 2.5.
                    hunterPower = Mathf.FloorToInt( nodeWithMostReserves.EmergencyReserveSquadrons );
                    if ( hunterPower > 10 )
                        hunterPower = 10;
                    MetaMapNode node = MetaMapNode.CreateNewOnServerOnly( MetaMapNodeType.ThoraxianHunterFleet, nodeWithMostReserves.Location, thorData.TypeData );
                    node.AddDefenseArmada( Armada.Create( hunterPower ) );
                    nodeWithMostReserves.EmergencyReserveSquadrons -= hunterPower;
                    // The clamp keeps reserves from going negative after the subtraction.
                    if ( nodeWithMostReserves.EmergencyReserveSquadrons < 0 )
                        nodeWithMostReserves.EmergencyReserveSquadrons = 0;
                    // The next hunter check is scheduled using the assassin attack interval range.
                    World.Instance.RemainingMonthsUntilNextThoraxianHunterAttack = Configuration.PermanentRandom.Next( DifficultyCombat.MinAssassinAttackCheckInterval, DifficultyCombat.MaxAssassinAttackCheckInterval );
                }
            }
        }

        // In Betrayal mode, every planet's player credit income is added to Credit each month.
        if ( GameMode == GameModeType.Betrayal_EXP1 )
        {
            this.DoForPlanets( delegate( MetaMapNode planet )
            {
                Instance.Credit += planet.GetCreditIncomeForPlayer();
            } );
        }

        // Each owned player tech with a positive credit floor raises Credit to at least that
        // floor. With several such techs, the largest floor wins. Enum values before SolettaArray
        // are not visited.
        for (TechType type = TechType.SolettaArray; type < TechType.Length; type++)
        {
            if ( !World.Instance.PlayerTechs[type] )
                continue;

            if ( type.GetData().MinimumCreditForPlayer > 0 )
            {
                if ( Credit < type.GetData().MinimumCreditForPlayer )
                    Credit = type.GetData().MinimumCreditForPlayer;
            }
        }

        // The elapsed time in years is computed once and reused for the attack gates and for the
        // race tech unlock years below.
        float years = Configuration.GetYearsForSolarMonths( World.Instance.SolarMonths );
        // Attack countdowns pause during post-contract fast-forward. While the player is in
        // dispatch they tick only every third month, so they run at a third of the normal rate.
        if ( World.Instance.RemainingMonthsToSuperFastForwardAfterContract <= 0f && ( !World.Instance.PlayerIsInDispatch || Month % 3 == 0 ) )
        {
            if ( World.Instance.RemainingMonthsUntilNextAFAAttack > 0 )
                World.Instance.RemainingMonthsUntilNextAFAAttack -= 1;
            if ( World.Instance.RemainingMonthsUntilNextAssassinAttack > 0 )
                World.Instance.RemainingMonthsUntilNextAssassinAttack -= 1;
            if ( World.Instance.RemainingMonthsUntilNextAssassinsFromHostileInfluenceAttack > 0 )
                World.Instance.RemainingMonthsUntilNextAssassinsFromHostileInfluenceAttack -= 1;
            if ( World.Instance.RemainingMonthsUntilNextThoraxianHunterAttack > 0 )
                World.Instance.RemainingMonthsUntilNextThoraxianHunterAttack -= 1;
            
            // AFA and assassin attacks happen only in Standard mode, outside dispatch, and without
            // the ObserverMode conduct.
            if ( World.Instance.RemainingMonthsToSuperFastForwardAfterContract <= 0 && !World.Instance.PlayerIsInDispatch && !World.Instance.EnabledConducts.Contains( ConductType.ObserverMode  )&& World.Instance.GameMode == GameModeType.Standard )
            {
                if ( World.Instance.RemainingMonthsUntilNextAFAAttack <= 0 && years >= World.Instance.DifficultyCombat.MinGameSolarYearForAssassinOrAFAAttacks )
                {
                    // Finds the major dockable planet nearest the home fleet, skipping
                    // non-spacefaring, Obscura-invaded and betrayal-controlled owners. Because the
                    // comparison is <=, a tie keeps the earlier planet.
                    MetaMapNode homeFleet = this.GetHomeFleet();
                    MetaMapNode closest = null;
                    int shortestDist = 0;
                    for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
                    {
                        MetaMapNode node = World.Instance.AllPlanets[i];
                        if ( !node.TypeData.IsMajorDockableNode )
                            continue;
                        if ( node.Owner.State.IsNotSpacefaring )
                            continue;
                        if ( node.Owner.State.IsObscuraInvadedRace ||
                            node.Owner.State.IsBetrayalControlledRace )
                            continue;
                        int newDist = Mat.ApproxDistanceBetweenPointsFast( ZenmevelPoint.FromUnityVector2( homeFleet.Location ), ZenmevelPoint.FromUnityVector2( node.Location ), -1 );
                        if ( closest != null &&
                            shortestDist <= newDist )
                            continue;
                        closest = node;
                        shortestDist = newDist;
                    }
                    if ( closest != null )
                    {
                        // The chance is the insurgent share of the population as a percent. For
                        // example, 6 insurgents in a population of 200 gives a 3% chance this
                        // month.
                        int percentChance = Mathf.RoundToInt( closest.Stockpile[StockpileItemType.AntiFederationInsurgents] * 100 / closest.GetTotalPopulation( false ) );
                        if ( Configuration.PermanentRandom.Next( 0, 100 ) < percentChance )
                        {
                            MetaMapNode afa = MetaMapNode.CreateNewOnServerOnly( MetaMapNodeType.AFAFleet, closest.Location, closest.Owner );
                            afa.PopulateAsPirateEsqueFleet( 1, 10 );
                            // The countdown is reset only when a fleet spawns. A failed roll
                            // leaves it at zero, so the check repeats at the next eligible month.
                            World.Instance.RemainingMonthsUntilNextAFAAttack = Configuration.PermanentRandom.Next( DifficultyCombat.MinAFAAttackCheckInterval, DifficultyCombat.MaxAFAAttackCheckInterval );
                        }
                    }
                }
                // Planets are tried in AllPlanets order. Andor, Federation members,
                // non-spacefaring races and invaded or betrayal-controlled races are never
                // targeted.
                if ( World.Instance.RemainingMonthsUntilNextAssassinAttack <= 0 && years >= World.Instance.DifficultyCombat.MinGameSolarYearForAssassinOrAFAAttacks )
                {
                    for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
                    {
                        MetaMapNode node = World.Instance.AllPlanets[i];
                        if ( !node.TypeData.IsMajorDockableNode )
                            continue;
                        if ( node.Owner.Type == RaceType.Andor )
                            continue;
                        if ( node.Owner.State.IsNotSpacefaring )
                            continue;
                        if ( node.Owner.State.CurrentAlliance == AllianceType.Federation )
                            continue;
                        if ( node.Owner.State.IsObscuraInvadedRace ||
                            node.Owner.State.IsBetrayalControlledRace )
                            continue;
                        float influence = (float)node.Owner.State.Influence;
                        int influencePercent = -20;
                        if ( node.Owner.Type == RaceType.Thoraxian )
                            influencePercent += World.Instance.HiveQueenGlobalAssassinations;
                        // The chance grows as influence drops below the base of -20, which is
                        // raised by HiveQueenGlobalAssassinations for Thoraxians. Influence -50
                        // gives 30%. Influence -10 gives -10 and is skipped.
                        float percentChance = influencePercent - influence;
                        if ( percentChance < 0 )
                            continue;
                        int randomPercent = Configuration.PermanentRandom.Next( 0, 100 );
                        if ( randomPercent < percentChance )
                        {
                            MetaMapNode skirmisher = MetaMapNode.CreateNewOnServerOnly( MetaMapNodeType.AssassinFleet, node.Location, node.Owner );
                            skirmisher.PopulateAsPirateEsqueFleet( 1, 10 );
                            World.Instance.RemainingMonthsUntilNextAssassinAttack = Configuration.PermanentRandom.Next( DifficultyCombat.MinAssassinAttackCheckInterval, DifficultyCombat.MaxAssassinAttackCheckInterval );
                            // The break stops after the first successful spawn, so at most one
                            // assassin fleet appears per month. A month where every roll fails
                            // leaves the countdown at zero.
                            break;
                        }
                    }
                }
            }
        }


        // This pass skips techs from disabled expansions, auto-grants race special techs by year,
        // and gives the player every prerequisite of each owned tech.
        for ( TechType type = TechType.SolettaArray; type < TechType.Length; type++ )
        {
            TechTypeData data = type.GetData();
            if ( !World.Instance.GetIsExpansionEnabled( data.expansion ) )
                continue;

            if ( data.ResearchCategory == TechResearchCategory.RaceSpecials && data.MinYearForResearchStart <= years )
            {
                // The race index is the tech's sort group minus 13. For example, sort group value
                // 15 maps to Races[2]. Only indexes 0..7 are granted.
                int raceIndex = ( (int)data.SortGroup ) - 13;
                if ( raceIndex >= 0 && raceIndex < 8 )
                {
                    World.Instance.Races[raceIndex].ResearchedTechs[type] = true;
                }
            }

            // These two techs go to the race at Races[6] once the year requirement is met.
            if ( ( type == TechType.GroundShockBombs || type == TechType.HighAltitudeAreaExplosives ) && data.MinYearForResearchStart <= years )
            {
                World.Instance.Races[6].ResearchedTechs[type] = true;
            }

            if ( !this.PlayerTechs[type] )
                continue;

            for ( int i = 0; i < data.AllPrerequisites.Count; i++ )
            {
                TechType requiredType = data.AllPrerequisites[i];
                if ( PlayerTechs[requiredType] )
                    continue;
                // Prerequisites of a player-owned tech are set directly in PlayerTechs, without
                // any unlock call.
                PlayerTechs[requiredType] = true;
            }
        }

        // Races get missing prerequisites of their researched techs through UnlockTech rather than
        // by setting the flag.
        this.DoForRacesMeeting( null, delegate( RaceState race )
        {
            for ( TechType type = TechType.SolettaArray; type < TechType.Length; type++ )
            {
                if ( !race.ResearchedTechs[type] )
                    continue;
                TechTypeData data = type.GetData();
                for ( int i = 0; i < data.AllPrerequisites.Count; i++ )
                {
                    TechType requiredType = data.AllPrerequisites[i];
                    if ( race.ResearchedTechs[requiredType] )
                        continue;
                    race.UnlockTech(requiredType);
                }
            }
        } );

        {
            // The cooldown count is captured before expired entries are removed below. A slot
            // whose cooldown ends this month still blocks a new event until next month.
            int eventSlotCooldownCount = World.Instance.EventSlotCooldowns.Count;
            for ( int i = 0; i < World.Instance.EventSlotCooldowns.Count; i++ )
            {
                World.Instance.EventSlotCooldowns[i]--;
                // The i-- after RemoveAt keeps the next cooldown entry from being skipped.
                if ( World.Instance.EventSlotCooldowns[i] <= 0 )
                    World.Instance.EventSlotCooldowns.RemoveAt( i-- );
            }
            int currentEventCount = 0;
            int currentEventCap, spacefaringPlanetCount = 0;
            bool foundOutpostWithEvent = false;
            // One pass counts spacefaring planets and active events, and notes whether any
            // non-major-dockable node already has an event.
            this.DoForPlanetsAndOutposts( delegate( MetaMapNode node )
            {
                if ( node.PlanetTypeData != null && node.PlanetTypeData.Type != PlanetType.None && node.Owner.State.IsSpacefaring)
                    spacefaringPlanetCount++;
                if ( node.CurrentEvent == null )
                    return;
                currentEventCount++;
                if ( !node.TypeData.IsMajorDockableNode )
                    foundOutpostWithEvent = true;
            } );

            // The cap is the larger of half the spacefaring planets and whole game hours, plus
            // ExtraEvents, limited by MaxCurrentEvents. For example, 9 planets give 4 and 18000
            // seconds give 5, so the cap is 5. Adding ExtraEvents 1 makes 6, which a maximum of 5
            // cuts back to 5.
            currentEventCap = spacefaringPlanetCount / 2;
            int cap = this.GetGameSecond() / 3600; // 1 max event per hour
            if ( currentEventCap < cap )
                currentEventCap = cap;
            currentEventCap += World.Instance.DifficultyStrategic.ExtraEvents;

            if ( currentEventCap > World.Instance.DifficultyStrategic.MaxCurrentEvents )
                currentEventCap = World.Instance.DifficultyStrategic.MaxCurrentEvents;


            // Active events and cooling slots both count against the cap. With 2 active, 1 cooling
            // and a cap of 5, up to 2 events start this month.
            for ( int i = currentEventCount + eventSlotCooldownCount; i < currentEventCap; i++ )
            {
                // The bag is rebuilt for each new event, so a node given an event on an earlier
                // pass is excluded by its CurrentEvent check.
                ZenmevelRandomDrawBag<RefPair<MetaMapNode, NodeEventType>> eventBag = ZenmevelRandomDrawBag<RefPair<MetaMapNode, NodeEventType>>.Create();
                this.DoForPlanetsAndOutposts( delegate( MetaMapNode node )
                {
                    if ( node.CurrentEvent != null )
                        return;
                    if ( !node.TypeData.IsMajorDockableNode && foundOutpostWithEvent )
                        return; //only one outpost based event at a time
                    if ( node.TypeData.IsDestroyedPlanet )
                        return;
                    // Every node-and-event pair with a positive likelihood becomes a weighted
                    // entry. Destroyed planets and nodes with an event get none.
                    for ( NodeEventType type = NodeEventType.PatritotismRises; type < NodeEventType.Length; type++ )
                    {
                        int likelihood = type.GetData().GetLikelihoodFor( node );
                        if ( likelihood <= 0 )
                            continue;
                        eventBag.AddItem( RefPair<MetaMapNode, NodeEventType>.Create( node, type ), likelihood );
                    }

                } );
                // The loop stops early when no node can take any event, even if the cap is not
                // reached.
                if ( !eventBag.GetHasItems() )
                    break;
                RefPair<MetaMapNode, NodeEventType> pair = eventBag.PickRandomItemAndReplace( Configuration.PermanentRandom );
                // The inclusive random duration is stretched by 1/0.8 and rounded up. For example,
                // 10 becomes 12.5, which becomes 13.
                int duration = Configuration.PermanentRandom.NextInclus( DifficultyStrategic.EventMinDuration, DifficultyStrategic.EventMaxDuration );
                duration = Mathf.CeilToInt(duration / 0.8f);
                // The event is attached first, then its start logic runs on the node, then the
                // notification is raised, so both see the new event.
                pair.LeftItem.CurrentEvent = NodeEvent.Create( pair.RightItem, duration);
                pair.LeftItem.CurrentEvent.Type.GetData().DoEventStartLogic( pair.LeftItem );

                NotificationTypeData.Hook_EventStarted( pair.LeftItem.CurrentEvent, pair.LeftItem );
            }

            // The three-race alliance can form only once, and never in Invasion mode.
            if ( !this.HasTOSFormed && !(World.Instance.GameMode == GameModeType.Invasion_EXP1) )
            {
                bool foundNonTOSRaceInFederation = false, foundTOSRaceOutsideFederation = false;
                this.DoForRacesMeeting( null, delegate( RaceState race )
                {
                    switch ( race.TypeData.Type )
                    {
                        case RaceType.Acutian:
                        case RaceType.Burlust:
                        case RaceType.Thoraxian:
                            // A trio race blocks formation if it is outside the Federation or its
                            // dislike of the other trio members has reached 100.
                            if ( race.CurrentAlliance != AllianceType.Federation || race.InfluenceFactors[InfluenceFactorType.DislikeOfOtherMembersOfTrifectaOfSuperiority] >= 100 )
                                foundTOSRaceOutsideFederation = true;
                            break;
                        default:
                            if ( race.CurrentAlliance == AllianceType.Federation )
                                foundNonTOSRaceInFederation = true;
                            break;
                    }
                } );
                // Discontent builds only in months when no other race is in the Federation and
                // each trio race is in it without strong dislike.
                if ( !foundNonTOSRaceInFederation && !foundTOSRaceOutsideFederation )
                {
                    //the three are the only ones in the federation, so their discontent towards it grows;
                    //once any of them has enough, form the TOS
                    bool hasOneOver100 = false;
                    this.DoForRacesMeeting( null, delegate( RaceState race )
                    {
                        switch ( race.TypeData.Type )
                        {
                            case RaceType.Acutian:
                            case RaceType.Burlust:
                            case RaceType.Thoraxian:
                                // Each qualifying month shifts discontent by 1 for every trio
                                // race. The first one to reach 100 triggers formation for all
                                // three.
                                race.ShiftInfluence( InfluenceFactorType.FeelingsOfDiscontentTowardsFederation_ToFormTrifecta, 1, false );
                                if ( race.InfluenceFactors[InfluenceFactorType.FeelingsOfDiscontentTowardsFederation_ToFormTrifecta] >= 100 )
                                    hasOneOver100 = true;
                                break;
                        }
                    } );
                    if ( hasOneOver100 )
                    {
                        this.DoForRacesMeeting( null, delegate( RaceState race )
                        {
                            switch ( race.TypeData.Type )
                            {
                                case RaceType.Acutian:
                                case RaceType.Burlust:
                                case RaceType.Thoraxian:
                                    race.CurrentAlliance = AllianceType.TrifectaOfSuperiority;
                                    break;
                            }
                        } );
                        // Formation moves all three races to the new alliance and clears
                        // HasFederationFormed.
                        this.HasFederationFormed = false;
                        this.HasTOSFormed = true;
                        NotificationTypeData.Hook_BadAllianceFormed( AllianceType.TrifectaOfSuperiority, RaceType.Acutian, RaceType.Burlust, RaceType.Thoraxian );
                    }
                }
            }
            // The society alliance can form only once, and never in Invasion mode.
            if ( !this.HasSOGPFormed && !(World.Instance.GameMode == GameModeType.Invasion_EXP1) )
            {
                bool foundSOGPRaceWithoutRequisites = false;
                this.DoForRacesMeeting( null, delegate( RaceState race )
                {
                    // Once any blocker is found, later races return immediately.
                    if ( foundSOGPRaceWithoutRequisites )
                        return;
                    switch ( race.TypeData.Type )
                    {
                        case RaceType.Andor:
                        case RaceType.Peltian:
                        case RaceType.Skylaxian:
                            // A member race blocks formation if it is dead, already allied,
                            // dislikes the other members at 100 or more, or lacks any race special
                            // tech it is eligible for.
                            if ( !race.GetIsStillAlive( false ) )
                                foundSOGPRaceWithoutRequisites = true;
                            if ( race.CurrentAlliance != AllianceType.None )
                                foundSOGPRaceWithoutRequisites = true;
                            if ( race.InfluenceFactors[InfluenceFactorType.DislikeOfOtherMembersOfSocietyOfGentlepersons] >= 100 )
                                foundSOGPRaceWithoutRequisites = true;
                            for ( int i = 0; i < TechTypeData.RaceSpecialTechs.Count; i++ )
                            {
                                TechTypeData techData = TechTypeData.RaceSpecialTechs[i];
                                if ( techData.GetIsRaceEligible( race.TypeData.Type ) )
                                {
                                    if ( !race.ResearchedTechs[techData.Type] )
                                    {
                                        foundSOGPRaceWithoutRequisites = true;
                                        break; //stop looking for techs
                                    }
                                }
                            }
                            break;
                    }
                } );
                // With no blocker found, all three member races join at once and the flag prevents
                // a second check.
                if ( !foundSOGPRaceWithoutRequisites )
                {
                    //all are alive, unallied, feeling pretty alright and have all their techs
                    this.DoForRacesMeeting( null, delegate( RaceState race )
                    {
                        switch ( race.TypeData.Type )
                        {
                            case RaceType.Andor:
                            case RaceType.Peltian:
                            case RaceType.Skylaxian:
                                race.CurrentAlliance = AllianceType.SocietyOfGentlepersons;
                                break;
                        }
                    } );
                    HasSOGPFormed = true;
                    NotificationTypeData.Hook_BadAllianceFormed( AllianceType.SocietyOfGentlepersons, RaceType.Andor, RaceType.Peltian, RaceType.Skylaxian );
                }
            }

            if ( !(World.Instance.GameMode == GameModeType.Invasion_EXP1) )
            {
                // Utopia joining is attempted only while at least one living race is outside
                // PerfectUtopia.
                if ( this.GetDoesAnyRaceMeet( delegate( RaceState Race )
                {
                    if ( Race.CurrentAlliance == AllianceType.PerfectUtopia )
                        return false;
                    if ( !Race.GetIsStillAlive( true ) )
                        return false;
                    return true;
                } ) )
                {
                    // At most one race joins per month: the first unallied,
                    // non-betrayal-controlled race whose planets are utopian.
                    RaceState perfectiveRace = this.GetFirstRaceThatMeets( delegate( RaceState Race )
                    {
                        if ( Race.CurrentAlliance != AllianceType.None )
                            return false;
                        if ( !Race.GetIfPlanetsUtopian() )
                            return false;
                        if ( Race.IsBetrayalControlledRace )
                            return false;
                        return true;
                    } );
                    if ( perfectiveRace != null )
                    {
                        perfectiveRace.CurrentAlliance = AllianceType.PerfectUtopia;
                        // The notification fires only for the first race ever to join. Later
                        // joiners switch alliance silently.
                        if ( !this.HasUtopiaFormed )
                        {
                            HasUtopiaFormed = true;
                            NotificationTypeData.Hook_BadAllianceFormed( AllianceType.PerfectUtopia, perfectiveRace.TypeData.Type );
                        }
                    }
                }
            }

            // History is recorded last in the month, after spawns, events and alliance changes. It
            // covers major dockable nodes and destroyed planets, then every race the helper
            // visits.
            this.DoForNodesMeeting( null, delegate( MetaMapNode node )
            {
                if ( !node.TypeData.IsMajorDockableNode && !node.TypeData.IsDestroyedPlanet )
                    return;
                node.RecordHistoricalData( );
            } );
            
            this.DoForRacesMeeting( null, delegate( RaceState race )
            {
                race.RecordHistoricalData();
            } );
        }
    }
    public void GetStandardPirateArmadaPower( out int piratePowerLevel )
    {
        // Uses the current game second.
        this.GetStandardPirateArmadaPower( out piratePowerLevel, World.Instance.GetGameSecond() );
    }
    /// <summary>
    /// A step table from game seconds to pirate power, with inclusive upper bounds. Exactly 600
    /// gives 10, 2500 gives 30, and anything over 18000 gives 60.
    /// </summary>
    public void GetStandardPirateArmadaPower( out int piratePowerLevel, int GameSecondToUse )
    {
        if ( GameSecondToUse <= 600 )
            piratePowerLevel = 10; //10 minutes
        else if ( GameSecondToUse <= 1800 )
            piratePowerLevel = 20; //30
        else if ( GameSecondToUse <= 3600 )
            piratePowerLevel = 30; //1 hour
        else if ( GameSecondToUse <= 7200 )
            piratePowerLevel = 35; //2 hours
        else if ( GameSecondToUse <= 10800 )
            piratePowerLevel = 40; //3 hours
        else if ( GameSecondToUse <= 14400 )
            piratePowerLevel = 45; //4 hours
        else if ( GameSecondToUse <= 18000 )
            piratePowerLevel = 50; //5 hours
        else
            piratePowerLevel = 60;
    }
    /// <summary>
    /// Returns a random pirate base race other than the excluded one, or None. A race with several
    /// bases appears once per base, so it is proportionally more likely.
    /// </summary>
    public RaceType GetRandomPirateBaseRace( RaceType RaceTypeNotToMatch )
    {
        if ( World.Instance.PirateBases.Count <= 0 )
            return RaceType.None;
        // workingRaceTypes is shared list storage. It is cleared before use and again before
        // returning.
        workingRaceTypes.Clear();
        RaceType raceType;
        for ( int i = 0; i < World.Instance.PirateBases.Count; i++ )
        {
            raceType = World.Instance.PirateBases[i].Race;
            if ( raceType != RaceTypeNotToMatch )
                workingRaceTypes.Add( raceType );
        }
        if ( workingRaceTypes.Count <= 0 )
            return RaceType.None;
        raceType = workingRaceTypes[Configuration.PermanentRandom.Next( 0, workingRaceTypes.Count )];
        workingRaceTypes.Clear();
        return raceType;
    }
    /// <summary>
    /// Returns the first base in PirateBases order whose race matches, or null when none does.
    /// </summary>
    public PirateBaseData GetFirstPirateBaseForRace( RaceType RaceTypeOfPirateBase )
    {
        if ( World.Instance.PirateBases.Count <= 0 )
            return null;
        for ( int i = 0; i < World.Instance.PirateBases.Count; i++ )
        {
            if ( World.Instance.PirateBases[i].Race == RaceTypeOfPirateBase )
                return World.Instance.PirateBases[i];
        }
        return null;
    }
    /// <summary>
    /// Picks a random piratical, spacefaring race other than the excluded one, preferring races
    /// that own pirate bases. A race with several bases is weighted by its base count.
    /// </summary>
    public RaceType GetRandomSpacefaringPotentialPiraticalRace( RaceType RaceTypeNotToMatch )
    {
        // The shared list is cleared on entry only, so it still holds this call's candidates
        // afterwards.
        tempStatic_GetRandomSpacefaringPotentialPiraticalRace.Clear();
        for ( int i = 0; i < World.Instance.PirateBases.Count; i++ )
        {
            RaceType type = World.Instance.PirateBases[i].Race;
            if ( type.GetData().IsNotPiratical )
                continue;
            if ( type == RaceTypeNotToMatch )
                continue;
            if ( type.GetData().State.IsNotSpacefaring )
                continue;
            tempStatic_GetRandomSpacefaringPotentialPiraticalRace.Add( type );
        }
        // When no base race qualifies, every race type from Acutian up to Length is tried with the
        // same filters. None is returned if that also yields nothing.
        if ( tempStatic_GetRandomSpacefaringPotentialPiraticalRace.Count <= 0 )
        {
            for ( RaceType type = RaceType.Acutian; type < RaceType.Length; type++ )
            {
                if ( type.GetData().IsNotPiratical )
                    continue;
                if ( type == RaceTypeNotToMatch )
                    continue;
                if ( type.GetData().State.IsNotSpacefaring )
                    continue;
                tempStatic_GetRandomSpacefaringPotentialPiraticalRace.Add( type );
            }
        }
        if ( tempStatic_GetRandomSpacefaringPotentialPiraticalRace.Count <= 0 )
            return RaceType.None;
        return tempStatic_GetRandomSpacefaringPotentialPiraticalRace[Configuration.PermanentRandom.Next( 0, tempStatic_GetRandomSpacefaringPotentialPiraticalRace.Count )];
    }
}
