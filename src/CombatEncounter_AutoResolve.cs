using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

    #region CombatEncounter
    public partial class CombatEncounter
    {
        #region AutoResolveCode
        /// <summary>
        /// Returns a progress multiplier from 0.1 to 1.0 for secondary goals (deliveries,
        /// loitering, key targets), based on the live strength of the player's side against the
        /// hostile sides. Sides at zero or less strength are left out.
        /// </summary>
        private double AutoResolve_GetSecondaryGoalMultiplierFromPlayerToEnemyForcesPowerRatio( List<CombatSide> sortedSides )
        {
            double playerSideRemainingStrength = 0.0;
            double enemySideRemainingStrength = 0.0;
            CombatSide Side;
            for ( int i = 0; i < sortedSides.Count; i++ )
            {
                Side = sortedSides[i];
                if ( Side.AutoResolve_FightingStrengthRemaining <= 0 )
                    continue;
                if ( Side.GetIsHostileTowardsPlayer() )
                    enemySideRemainingStrength += Side.AutoResolve_FightingStrengthRemaining;
                else
                    playerSideRemainingStrength += Side.AutoResolve_FightingStrengthRemaining;
            }
            // Doubling enemy strength means the player needs twice the enemy's strength to reach
            // 1.0. For example, player 50 and enemy 100 becomes 50 against 200, giving 0.1 + 0.9 *
            // 0.25 = 0.325.
            enemySideRemainingStrength += enemySideRemainingStrength;//basically, this boosts things so that if the enemy is twice the player, the lower bound is 50% and otherwise it goes up linearly from there
            double result = 0.1;
            // This also covers both totals being zero (0 >= 0 gives 1.0), so the division below
            // never runs with a zero enemy total.
            if ( playerSideRemainingStrength >= enemySideRemainingStrength )
                result = 1.0;
            else
                result += 0.9 * ( playerSideRemainingStrength / enemySideRemainingStrength );
            if ( result < 0.1 )//just in case somehow we go way lower than intended
                result = 0.1;

            return result;
        }

        /// <summary>
        /// Settles the combat without simulating it. With DoPredictionOnly it only forecasts and
        /// builds a report. Otherwise it applies the results to turns, stats, ships, credits,
        /// influence and alerts. CanBeDone is false when auto-resolve is refused; the returned text
        /// then explains why, or is empty.
        /// </summary>
        public string CalculateAutoResolveResultsNonSim( bool DoPredictionOnly, out bool CanBeDone )
        {
            // A combat that already has a conclusion must not be resolved a second time.
            if ( GetCombatConclusion() != ContractConclusionType.NotConcluded )
            {//this means the combat encounter has already been concluded, since it is in the wrong state. Should really never happen.
                CanBeDone = false;
                return Language.Current.GetValue( "AutoResolve_CombatAlreadyComplete" );
            }
            // The first-encounter scenario cannot be auto-resolved unless the conduct that enables
            // all mechanics from the start is active.
            if ( Scenario == ScenarioType.FirstEncounter && !World.Instance.EnabledConducts.Contains( ConductType.AllGameMechanicsOnFromStart ) )
            {
                CanBeDone = false;
                return Language.Current.GetValue( "AutoResolve_FirstMission" );
            }
            if ( !DoPredictionOnly )
            {
                // A real run always makes a prediction pass first, so every refusal, including the
                // 1000-round limit, is checked before any state changes. The prediction pass runs
                // the whole calculation once more without applying results.
                CalculateAutoResolveResultsNonSim( true, out CanBeDone );
                if ( !CanBeDone )
                    return "";//just return, since we have already shown a warning on a previous iteration of the function
            }
            string ResultsReport = "";
            int PotentialBoosts = 0;
            // Prediction collects consequences in the shared contract list, so the list is cleared
            // first. The real run adds the report header instead.
            if ( DoPredictionOnly )
                Contract.LastCompletionLogicCall_Consequences.Clear();
            else
                ResultsReport = string.Format( Language.Current.GetValue( "AutoResolve_ResultsHeader" ), CurrentTurn ) + "\n\n";
            List<Ship> shipsToSlowlyDestroy = new List<Ship>();//this will be populated by sides as they go by, and have values set
            List<Ship> deliveriesToSlowlyAlertProbesAbout = new List<Ship>();
            List<CombatSide> sortedSides = new List<CombatSide>();
            CombatSide Side;
            for ( int i = 0; i < Sides.Count; i++ )
            {
                Side = Sides[i];
                // This resets each side's auto-resolve values and may add ships to the two shared
                // lists. Only sides that start with strength above zero take part in the fight
                // below.
                Side.SetAutoResolveStartingValuesNonSim( shipsToSlowlyDestroy, deliveriesToSlowlyAlertProbesAbout );
                if ( Side.AutoResolve_FightingStrengthRemaining > 0 )
                {
                    sortedSides.Add( Side );
                    // Each non-player side that is not hostile to the player counts as a boost.
                    // Boosts lower the flagship kill chance further down.
                    if ( Side.SideType != CombatSideType.Player && !Side.GetIsHostileTowardsPlayer() )
                        PotentialBoosts++;//increment the count of boost sides by one, to avoid ganging up against the player
                }
            }
            // The order matters because sides act in this order each round. Player first, then
            // hostile sides, then friendly ones, then by plural race name.
            sortedSides.Sort(
            delegate ( CombatSide s1, CombatSide s2 )
            {
                //first: player side always goes first, if they are there
                int Result = ( s2.SideType == CombatSideType.Player ).CompareTo( s1.SideType == CombatSideType.Player );
                if ( Result != 0 )
                    return Result;

                //second: next, it sorts by whether is hostile to player
                Result = s2.GetIsHostileTowardsPlayer().CompareTo( s1.GetIsHostileTowardsPlayer() );
                if ( Result != 0 )
                    return Result;

                //third: by whether or not it is friendly (Omega comes first, like first in the queue)
                Result = s2.GetIsFriendlyTowardsPlayer().CompareTo( s1.GetIsFriendlyTowardsPlayer() );
                if ( Result != 0 )
                    return Result;

                //finally, whichever has the lower name goes first
                Result = s1.Race.GetData().GetNamePlural_ForCombatContext().CompareTo( s2.Race.GetData().GetNamePlural_ForCombatContext() );

                return Result;
            } );
            
            ResultsReport += Language.Current.GetValue( "AutoResolve_StartingForces" );
                
            ResultsReport = ResultsReport + "\n" + string.Format( Language.Current.GetValue( "AutoResolve_StartingTurn" ), CurrentTurn );
            for ( int i = 0; i < sortedSides.Count; i++ )
            {
                Side = sortedSides[i];
                if ( Side.SideType == CombatSideType.Player )
                {
                    ResultsReport = ResultsReport + "\n" + string.Format( Language.Current.GetValue( "AutoResolve_StartingForces_Player" ), Side.AutoResolve_FullStrengthMultiplier.ToString( "#,##0.#" ), Side.AutoResolve_FightingStrengthRemaining.ToString( "#,##0.#" ) );
                }
                else
                {
                    ResultsReport = ResultsReport + "\n" + string.Format( Language.Current.GetValue( "AutoResolve_StartingForces_Enemy" ), Side.AutoResolve_FullStrengthMultiplier.ToString( "#,##0.#" ), Side.AutoResolve_FightingStrengthRemaining.ToString( "#,##0.#" ), Side.GetSideName() + Side.GetAutoResolveStanceName(), Side.AutoResolve_TotalInvolvedShips_Literal.ToString( "#,##0" ) );
                }
            }

            // The delivery count shown in the report and added to DeliveriesMade comes from the
            // scenario. It is separate from the 20 delivery steps simulated below.
            int DeliveryCount = Scenario.GetData().AutoResolve_GetNumberOfDeliveriesToLog();
            int DeliveryRemaining = 0;
            int LoiteringRemaining = 0;
            bool WeNeedToWithdraw = false;
            int NumberOfSilentTurns = 0;
            switch ( Scenario.GetData().AutoResolveRules )
            {
                // Unknown rules are treated like the withdraw rule, so a beaten player withdraws
                // instead of fighting on.
                case AutoResolveRules.Unknown:
                case AutoResolveRules.KillEnemiesAndWithdrawIfGoingToDie:
                    WeNeedToWithdraw = true;
                    break;
                case AutoResolveRules.KillEnemiesToAndPastDeath:
                    //nothing to set, really.
                    break;
                case AutoResolveRules.DestroySpecificTargets:
                    // Only ships whose design inherits from a type named in an AbsenceOfShipType
                    // condition become key targets. They wear down the opposing side during the
                    // loop and are destroyed at the end.
                    NumberOfSilentTurns = 2;
                    for ( int condIndex = 0; condIndex < Scenario.GetData().StandardVictoryConditions.Count; condIndex++ )
                    {//look at the special ships, and do AI logic for how the combat will play out
                        ScenarioCondition cond = Scenario.GetData().StandardVictoryConditions[condIndex];
                        if ( cond.Type != ScenarioConditionType.AbsenceOfShipType )
                            continue;
                        if ( cond.RelatedShipTypes == null )
                            continue;
                        //okay, this is a specific type of ship, now. Let's look for it
                        DoForShips(
                        delegate ( Ship S )
                        {
                            bool matches = false;
                            for ( int i = 0; i < cond.RelatedShipTypes.Length; i++ )
                            {
                                if ( cond.RelatedShipTypes[i] == S.Design.InheritsFrom )
                                {
                                    matches = true;
                                    break;
                                }
                            }
                            if ( !matches )
                                return;//don't cover it

                            shipsToSlowlyDestroy.Add( S );
                        } );
                    }
                    break;
                case AutoResolveRules.Docking:
                    DeliveryRemaining = 20;
                    // A silent-turn count of N means player-involved fighting happens on one round
                    // in every N + 1. Here that is one round in five.
                    NumberOfSilentTurns = 4;//will add one turn every five rounds
                    break;
                case AutoResolveRules.LoiterACertainAmountOfTime:
                    LoiteringRemaining = Scenario.GetData().AutoResolve_GetNumberOfTurnsHasToLoiter();
                    NumberOfSilentTurns = 20;
                    break;
            }
            
            //before we do the calculations, we need to set a few numbers!
            int CreditRateFromContractType = RelatedContract.TypeData.GainCreditFriendlyStyle;
            // The higher of the friendly and hostile credit rates is used.
            if ( CreditRateFromContractType < RelatedContract.TypeData.GainCreditHostileStyle )
                CreditRateFromContractType = RelatedContract.TypeData.GainCreditHostileStyle;

            double DeliveryFrac = (double)DeliveryRemaining;
            double LoiteringTurnFrac = (double)LoiteringRemaining;
            double CreditsToAdd = 0.0;
            int SuccessfulRounds = 0;
            int ReducedSuccessfulRounds = 0;
            bool Won = false;
            int SilentCounter = NumberOfSilentTurns;
            double DifficultyFactor = 1.0;
            double ProbeDifficultyFactor = 1.0;
            bool AnyGoalMet = false;
            //ok, now that all ships are levelled and base ship fighting strengths are set, let's get in a really basic loop just to get the base mechanism of what we need to do working
            int TellMeTheSystemBeSafe = 0;
            // A hard cap of 10,000 iterations, so the loop ends even if no exit condition is ever
            // reached.
            for ( ; TellMeTheSystemBeSafe < 10000; TellMeTheSystemBeSafe ++ )
            {
                if ( Won )
                    break;
                AnyGoalMet = false;
                // Each round adds 2 turns while within the scenario's turn limit. Past the limit,
                // no turns are added. Instead the player takes 1% more losses per round, and the
                // credit factor drops to a fifth each round.
                if ( SuccessfulRounds <= Scenario.GetData().MaxTurnsCanTake )
                {
                    SuccessfulRounds += 2;
                    if ( !DoPredictionOnly )
                        CurrentTurn += 2;
                }
                else
                {//it is taking too long
                    DifficultyFactor *= 1.01;
                    ProbeDifficultyFactor *= 0.2;
                }

                // The counter counts down and reloads on reaching 0. When NumberOfSilentTurns is
                // 0, the counter stays 0 and every round fights.
                if ( SilentCounter == 0 )
                    SilentCounter = NumberOfSilentTurns;
                else
                    SilentCounter--;
                for ( int a = 0; a < sortedSides.Count; a ++ )
                {
                    Side = sortedSides[a];
                    // Dead non-player sides skip their action. A dead player side still acts, so
                    // the withdraw or fight-on rule can run.
                    if ( Side.AutoResolve_FightingStrengthRemaining <= 0 &&
                        Side.SideType != CombatSideType.Player )
                        continue;//this side is already done
                    if ( Side.SideType == CombatSideType.Player && Side.AutoResolve_FightingStrengthRemaining <= 0 )
                    {//ok, player is dead...
                        // Won is set true here to mean "withdrew". The end of the method turns it
                        // into OverButInconclusive and sets IsPlayerWithdrawing.
                        if ( WeNeedToWithdraw )
                        {//...but that's not a fail condition! seems weird to have this massive gap in the middle of the code given the context, but yeah (heavily indented this way for visibility)
                            //first off, quit right here.
                            Won = true;
                            //now, the next step is to figure out how long it takes for us to make it to safety
                            float MaxRoundsToSafety = 30;//just a hard requirement of 30 rounds to get anywhere... that works, right? That's the equivalent of 30 lightyears
                            // Retreat time is 30 rounds plus 1/60 of each live enemy's strength.
                            // For example, enemies at 600 and 300 give 30 + 10 + 5 = 45 rounds.
                            for ( int j = 0 ; j < sortedSides.Count ; j ++ )
                            {
                                if ( a == j )
                                    continue;//skip player
                                CombatSide Other = sortedSides[j];
                                if ( Other.AutoResolve_FightingStrengthRemaining <= 0 ||
                                    Other.SideType == CombatSideType.Player )
                                    continue;//this one doesn't matter, since it's done
                                //if only Side was the player, I know.
                                if ( !Side.GetIsHostileTowards( Other ) )
                                    continue;//not an enemy, not counting it
                                //ok, we know that Side is the player, is still alive, and Other is not dead, and is an enemy.
                                //That means that player has a decent chance of killing enemies before the player runs. 
                                //That too should not be considered a fail.
                                //let's just figure out how long it would take to run away before it kills the player.
                                //let's just arbitrarily call it 1/60th of all the things attacking the player
                                MaxRoundsToSafety += (float)Other.AutoResolve_FightingStrengthRemaining / 60f;
                            }
                            SuccessfulRounds += UnityEngine.Mathf.RoundToInt( MaxRoundsToSafety );
                            if ( !DoPredictionOnly )
                                CurrentTurn += UnityEngine.Mathf.RoundToInt( MaxRoundsToSafety );
                            break;//break out of the round early
                        }
                        else
                        {//...but do add clock time
                            // Without withdrawal, a beaten player keeps fighting at a growing
                            // penalty. Overmatched rounds are counted in ReducedSuccessfulRounds,
                            // which also stops pilot rescue.
                            DifficultyFactor *= 1.01;
                            ProbeDifficultyFactor *= 0.2;
                            if ( SuccessfulRounds <= Scenario.GetData().MaxTurnsCanTake )//the player needs to keep on fighting! This is a defensive silent turn
                            {
                                ReducedSuccessfulRounds += 2;
                                SuccessfulRounds++;
                                if ( !DoPredictionOnly )
                                    CurrentTurn++;
                            }
                        }
                    }
                    // Every live, hostile pair fights once per acting side. A hostile pair
                    // therefore trades blows from both directions within one round.
                    for ( int j = 0 ; j < sortedSides.Count ; j ++ )
                    {
                        if ( a == j )
                            continue;
                        CombatSide Other = sortedSides[j];
                        if ( Other.AutoResolve_FightingStrengthRemaining <= 0 &&
                            Other.SideType != CombatSideType.Player )
                            continue;
                        if ( !Side.GetIsHostileTowards( Other ) )
                            continue;//not an enemy, not counting it
                        if ( Other.SideType == CombatSideType.Player &&
                            Other.AutoResolve_FightingStrengthRemaining <= 0 )
                        {//ok, player is dead...
                            if ( WeNeedToWithdraw )
                                continue;//...no more turns needed
                            else
                            {//...but do add clock time
                                if ( SuccessfulRounds <= Scenario.GetData().MaxTurnsCanTake ) //the player needs to keep on fighting! This is a defensive silent turn
                                {
                                    ReducedSuccessfulRounds++;
                                    SuccessfulRounds++;
                                    if ( !DoPredictionOnly )
                                        CurrentTurn++;
                                }
                            }
                        }
                        // During silent rounds, only pairs that do not involve the player fight.
                        if ( SilentCounter > 0 && //if this is a silent tick
                            ( Other.SideType == CombatSideType.Player || Side.SideType == CombatSideType.Player ) ) //AND the player is involved
                        {//no fighting happens during this phase
                        }
                        else
                        {
                            double AttackerShipsKilled = AUTORESOLVE_AMOUNT_TO_REMOVE_VIA_ATTACKER;
                            double DefenderShipsKilled = AUTORESOLVE_AMOUNT_TO_REMOVE_VIA_DEFENDER;
                            // The difficulty factor raises only the damage taken by the player's
                            // side.
                            if ( Side.SideType == CombatSideType.Player )
                                AttackerShipsKilled *= DifficultyFactor;
                            if ( Other.SideType == CombatSideType.Player )
                                DefenderShipsKilled *= DifficultyFactor;
                            // The stronger side multiplies its damage by the strength ratio. For
                            // example, 300 against 100 makes the weaker side lose 3 times the base
                            // amount, while the stronger side loses the base amount.
                            double TotalOtherFactorMod = 1.0;
                            if ( Side.AutoResolve_FightingStrengthRemaining > Other.AutoResolve_FightingStrengthRemaining )
                                TotalOtherFactorMod *= Side.AutoResolve_FightingStrengthRemaining / Other.AutoResolve_FightingStrengthRemaining;
                            double TotalSideFactorMod = 1.0;
                            if ( Other.AutoResolve_FightingStrengthRemaining > Side.AutoResolve_FightingStrengthRemaining )
                                TotalSideFactorMod *= Other.AutoResolve_FightingStrengthRemaining / Side.AutoResolve_FightingStrengthRemaining;
                            Other.AutoResolve_FightingStrengthRemaining -= AttackerShipsKilled * TotalOtherFactorMod;
                            Side.AutoResolve_FightingStrengthRemaining -= DefenderShipsKilled * TotalSideFactorMod;
                            double PrevOtherCount = Other.AutoResolve_TotalKillsByThisSide;
                            double PrevSideCount = Side.AutoResolve_TotalKillsByThisSide;

                            //ok, generate the actual deltas for AutoResolve_TotalKillsByThisSide
                            if ( Side.AutoResolve_CountOfShipsRemaining > 0 )
                            {
                                double OtherKilled = AttackerShipsKilled * TotalOtherFactorMod * Side.AutoResolve_ShipKillFactor;
                                if ( OtherKilled > Side.AutoResolve_CountOfShipsRemaining )//has a floor of 0
                                    OtherKilled = Side.AutoResolve_CountOfShipsRemaining;
                                Other.AutoResolve_TotalKillsByThisSide += OtherKilled;
                                Side.AutoResolve_CountOfShipsRemaining -= OtherKilled;
                            }
                            if ( Other.AutoResolve_CountOfShipsRemaining > 0 )
                            {
                                double SideKilled = DefenderShipsKilled * Other.AutoResolve_ShipKillFactor * TotalSideFactorMod;
                                if ( SideKilled > Other.AutoResolve_CountOfShipsRemaining )//has a floor of 0
                                    SideKilled = Other.AutoResolve_CountOfShipsRemaining;
                                Side.AutoResolve_TotalKillsByThisSide += SideKilled;
                                Other.AutoResolve_CountOfShipsRemaining -= SideKilled;
                            }

                            #region Per-Pilot-Possession Code
                            if ( Side.SideType == CombatSideType.Player )
                            {//credits/lost influence code
                                // Credits and influence loss are applied only when the kill total
                                // passes a whole number. For example, going from 2.7 to 3.1 kills
                                // counts as 1.
                                if ( Math.Floor( PrevSideCount ) < Math.Floor( Side.AutoResolve_TotalKillsByThisSide ) )
                                {
                                    double difference = Math.Floor( Side.AutoResolve_TotalKillsByThisSide ) - Math.Floor( PrevSideCount );
                                    // Dividing by the kill factor turns the counted kills back
                                    // into strength units, which is the scale the influence factor
                                    // uses.
                                    difference /= Other.AutoResolve_ShipKillFactor;//just because this was done above, but we desire it to be anno scale
                                    if ( CreditRateFromContractType > 0 )
                                        CreditsToAdd += AUTORESOLVE_CREDITS_AMOUNT_TO_GAIN_WHEN_PLAYER_KILLS_SHIP * TotalOtherFactorMod * CreditRateFromContractType * ProbeDifficultyFactor;
                                    if ( Other.AutoResolve_InfluenceLossFactor > 0 )
                                        Other.AutoResolve_TotalInfluencePlayerHasLostViaAutoResolve += difference * Other.AutoResolve_InfluenceLossFactor;
                                }
                            }
                            if ( Other.SideType == CombatSideType.Player )
                            {//credits/lost influence code
                                if ( Math.Floor( PrevOtherCount ) < Math.Floor( Other.AutoResolve_TotalKillsByThisSide ) )
                                {
                                    double difference = Math.Floor( Other.AutoResolve_TotalKillsByThisSide ) - Math.Floor( PrevOtherCount );
                                    difference /= Side.AutoResolve_ShipKillFactor;//just because this was done above, but we desire it to be anno scale
                                    if ( CreditRateFromContractType > 0 )
                                        CreditsToAdd += AUTORESOLVE_CREDITS_AMOUNT_TO_GAIN_WHEN_PLAYER_KILLS_SHIP * TotalSideFactorMod * CreditRateFromContractType * ProbeDifficultyFactor;
                                    if ( Side.AutoResolve_InfluenceLossFactor > 0 )
                                        Side.AutoResolve_TotalInfluencePlayerHasLostViaAutoResolve += difference * Side.AutoResolve_InfluenceLossFactor;
                                }
                            }

                            //if the scenario even allows you to grab rescue pilots, do this code
                            if ( Scenario.GetData().AllowedToRescuePilotsDuringAutoResolve &&
                                ReducedSuccessfulRounds <= 0 )
                            {
                                //okay, for each one we need to see if it has lost enough to grab a pilot
                                if ( Other.SideType != CombatSideType.Player && !Other.Race.GetData().State.IsObscuraInvadedRace )
                                {
                                    if ( Math.Floor( PrevSideCount ) < Math.Floor( Side.AutoResolve_TotalKillsByThisSide ) )
                                    {//we gained at least one...
                                        double difference = Math.Floor( Side.AutoResolve_TotalKillsByThisSide ) - Math.Floor( PrevSideCount );
                                        difference /= Other.AutoResolve_ShipKillFactor;//just because this was done above, but we desire it to be anno scale
                                        Other.AutoResolve_ProgressTowardGrantedPilot += difference;
                                        // Leftover progress carries over. At most one pilot is
                                        // granted per pairing, even when progress passes several
                                        // thresholds at once.
                                        if ( Other.AutoResolve_ProgressTowardGrantedPilot >= Other.AutoResolve_PilotGrantedEvery )
                                        {
                                            Other.AutoResolve_ProgressTowardGrantedPilot -= Other.AutoResolve_PilotGrantedEvery;
                                            Other.AutoResolve_CountOfRescuedPilots++;
                                            if ( !DoPredictionOnly )
                                                PlayerRescuedPilotsByRace[Other.Race]++;
                                        }
                                    }
                                }
                                if ( Side.SideType != CombatSideType.Player && !Side.Race.GetData().State.IsObscuraInvadedRace )
                                {
                                    if ( Math.Floor( PrevOtherCount ) < Math.Floor( Other.AutoResolve_TotalKillsByThisSide ) )
                                    {//we gained at least one...
                                        double difference = Math.Floor( Other.AutoResolve_TotalKillsByThisSide ) - Math.Floor( PrevOtherCount );
                                        difference /= Side.AutoResolve_ShipKillFactor;//just because this was done above, but we desire it to be anno scale
                                        Side.AutoResolve_ProgressTowardGrantedPilot += difference;
                                        if ( Side.AutoResolve_ProgressTowardGrantedPilot >= Side.AutoResolve_PilotGrantedEvery )
                                        {
                                            Side.AutoResolve_ProgressTowardGrantedPilot -= Side.AutoResolve_PilotGrantedEvery;
                                            Side.AutoResolve_CountOfRescuedPilots++;
                                            if ( !DoPredictionOnly )
                                                PlayerRescuedPilotsByRace[Side.Race]++;
                                        }
                                    }
                                }
                            }
                            #endregion

                        }

                        // While any key target is alive, the opposing side loses strength scaled
                        // by the power ratio. Once all key targets are dead, the inner pair loop
                        // is left.
                        if ( shipsToSlowlyDestroy.Count > 0 )
                        {
                            bool Reduced = true;
                            for ( int counter = 0; counter < shipsToSlowlyDestroy.Count; counter++ )
                            {
                                if ( shipsToSlowlyDestroy[counter].AutoResolve_FightingStrengthRemaining <= 0 )
                                    continue;

                                //remove one run per go through
                                Other.AutoResolve_FightingStrengthRemaining -= AUTORESOLVE_AMOUNT_TO_REMOVE_VIA_ATTACKER * AutoResolve_GetSecondaryGoalMultiplierFromPlayerToEnemyForcesPowerRatio( sortedSides );
                                Reduced = false;//wasn't about to be, since it already found at least one thing that was still alive
                                break;
                            }
                            if ( Reduced )
                            {
                                break;
                            }
                        }
                        
                        //this populates at the start of combat
                        if ( DeliveryRemaining > 0 )//if we are making deliveries
                        {
                            // Each pairing uses up one ratio-scaled step of the delivery or
                            // loitering work. For example, 20 deliveries at a multiplier of 0.325
                            // take about 62 pairings.
                            DeliveryFrac -= AutoResolve_GetSecondaryGoalMultiplierFromPlayerToEnemyForcesPowerRatio( sortedSides );
                            if ( DeliveryFrac <= 0 )
                            {
                                break;//exits combat
                            }
                        }
                        
                        //this populates at the start of combat
                        if ( LoiteringRemaining > 0 )//if we have turns we need to complete before it will all end
                        {
                            LoiteringTurnFrac -= AutoResolve_GetSecondaryGoalMultiplierFromPlayerToEnemyForcesPowerRatio( sortedSides );
                            if ( LoiteringTurnFrac <= 0 )
                            {
                                break;//exits combat
                            }
                        }
                        // This is reached only when a pairing finishes without breaking out of the
                        // inner loop. If no pairing in a round gets here, the simulation ends.
                        AnyGoalMet = true;
                    }
                }
                
                if ( !AnyGoalMet )
                    break;//calculation is done
            }//and then once the actual combat math is done, we switch gears and include all the diplomatic, influence, tech, etc stuff

            ResultsReport = ResultsReport + "\n\n" + Language.Current.GetValue( "AutoResolve_EndResults" );
            //stats here
            if ( SuccessfulRounds < 3 )
            {
                // Every auto-resolve counts as at least 3 turns.
                SuccessfulRounds += 3;//a minimum of three
                if ( !DoPredictionOnly )
                    CurrentTurn += 3;
            }
            if ( ReducedSuccessfulRounds > 0 )
                ResultsReport = ResultsReport + "\n" + string.Format( Language.Current.GetValue( "AutoResolve_TurnsTaken_Overmatched" ), ( SuccessfulRounds ).ToString( "#,##0.#" ), ReducedSuccessfulRounds.ToString( "#,##0" ) );
            else
            {
                ResultsReport = ResultsReport + "\n" + string.Format( Language.Current.GetValue( "AutoResolve_TurnsTaken" ), ( SuccessfulRounds ).ToString( "#,##0.#" ) );
                if ( Won )
                    ResultsReport = ResultsReport + "   " + Language.Current.GetValue( "AutoResolve_HadToWithdraw" );
            }

            int DisplayTurns;
            // A prediction does not advance CurrentTurn, so the forecast final turn adds the
            // simulated rounds to it.
            if ( DoPredictionOnly )
                DisplayTurns = SuccessfulRounds + CurrentTurn;//if prediction, we need to add SuccessfulRounds here Yeah, I know the math is backwards, but you need to think of it as the project game vs. current game subtraction
            else
                DisplayTurns = CurrentTurn;
            float days = GetDaysSpentInCombat( DisplayTurns );
            // 20 days are counted as one month here.
            float months = days / 20;
            ResultsReport = ResultsReport + "\n" + string.Format( Language.Current.GetValue( "AutoResolve_FinalTurn" ), ( DisplayTurns ).ToString( "#,##0.#" ), months.ToString( "0.##" ), Configuration.ToHoursAndMinutesString( UnityEngine.Mathf.RoundToInt( Configuration.GetSecondsForSolarMonths( months ) ) ) );

            if ( DeliveryCount > 0 )
            {
                ResultsReport = ResultsReport + "\n" + string.Format( Language.Current.GetValue( "AutoResolve_Deliveries" ), DeliveryCount.ToString( "#,##0.#" ) );
                if ( !DoPredictionOnly )
                    DeliveriesMade += DeliveryCount;
            }
            // Each boosting ally removes 10 from the kill chance, with a floor of 55. For example,
            // 3 boosts give 70.
            int FlagshipKillChance = 100 - 10 * PotentialBoosts;
            if ( FlagshipKillChance < 55 )//hard floor: 45% survival chance, at least.
                FlagshipKillChance = 55;
            if ( shipsToSlowlyDestroy.Count > 0 )
            {
                ResultsReport += "\n" + string.Format( Language.Current.GetValue( "AutoResolve_KeyTargetsDestroyed" ), shipsToSlowlyDestroy.Count.ToString( "#,##0.#" ) );
                for ( int counter = 0; counter < shipsToSlowlyDestroy.Count; counter++ )
                {
                    if ( !DoPredictionOnly )
                    {
                        // Hull lost is set above the maximum, so the ship counts as destroyed.
                        // Player damage is the kill chance's share of the maximum hull.
                        shipsToSlowlyDestroy[counter].HullStrengthLost = shipsToSlowlyDestroy[counter].GetMaxHullStrength() + 10;
                        shipsToSlowlyDestroy[counter].DamageDoneByPlayer = shipsToSlowlyDestroy[counter].GetMaxHullStrength() * FlagshipKillChance / 100;
                    }
                    // The death logic runs in both modes, with the prediction flag passed through.
                    shipsToSlowlyDestroy[counter].DoOnDeathInCombatLogic( null, DoPredictionOnly );
                }
            }
            // DeliveryRemaining is never changed inside the loop, so this runs for every docking
            // scenario. Only capturable designs are marked captured.
            if ( DeliveryRemaining > 0 )
            {
                ResultsReport += "\n" + Language.Current.GetValue( "AutoResolve_DockingSuccess" );
                if ( !DoPredictionOnly )
                {
                    DoForShips(
                    delegate ( Ship S )
                    {
                        if ( !S.Design.TypeData.IsCapturable )
                            return;
                        S.IsCaptured = true;
                    } );
                }
            }

            double CreditsGained = CreditsToAdd;
            if ( CreditsGained > 0 )
            {
                double cap = 0;
                for ( int i = 0; i < sortedSides.Count; i++ )
                {
                    Side = sortedSides[i];
                    if ( !Side.GetIsHostileTowardsPlayer() )
                        continue;//ignore non hostile sides
                    cap += Side.AutoResolve_Reference_CreditsWouldHaveIf100PercentKilledAll;
                }
                // Credits can never exceed three quarters of what killing every hostile side would
                // have paid.
                if ( CreditsGained > cap * 3 / 4 )
                    CreditsGained = cap * 3 / 4; //hard cap you just can't get closer to

                if ( !DoPredictionOnly )
                    CreditGainedInCombat += CreditsGained;
                // The report shows the stored credit value multiplied by the contract's credit
                // rate.
                ResultsReport = ResultsReport + "\n" + string.Format( Language.Current.GetValue( "AutoResolve_CreditsGained" ), ( CreditsGained * CreditRateFromContractType ).ToString( "#,##0" ) );
                if ( Game.Instance.IsDeveloperMode )
                    ResultsReport += "   WHB: " + cap.ToString( "#,##0" );
            }
            
            for ( int a = 0; a < sortedSides.Count; a ++ )
            {
                Side = sortedSides[a];
                // Kill counts are floored before they go into the stats and the report. Stats
                // change only on a real run.
                int DisplayKillCount = (int)Math.Floor( Side.AutoResolve_TotalKillsByThisSide );
                if ( DisplayKillCount > 0 && !DoPredictionOnly )
                {
                    if ( Side.SideType == CombatSideType.Player )
                        Stats_KillsByPlayerSide += DisplayKillCount;
                    else if ( Side.GetIsHostileTowardsPlayer() )
                        Stats_KillsByHostileSides += DisplayKillCount;
                    else
                        Stats_KillsByNonHostileSides += DisplayKillCount;
                }
                if ( Side.SideType == CombatSideType.Player )
                {
                    ResultsReport = ResultsReport + "\n" + string.Format( Language.Current.GetValue( "AutoResolve_KillsBy_Player" ), DisplayKillCount.ToString( "#,##0" ) );
                    continue;
                }
                ResultsReport = ResultsReport + "\n" + string.Format( Language.Current.GetValue( "AutoResolve_KillsBy_Enemy" ), DisplayKillCount.ToString( "#,##0" ), Side.GetSideName() + Side.GetAutoResolveStanceName() );
            }
            
            int RemainingNonFlagshipPower;//the actual power
            int RemainingTotalPower;//the actual power, with multiplier
            //ok, and now flagship kills and the main accounting of the setup
            for ( int a = 0; a < sortedSides.Count; a ++ )
            {
                Side = sortedSides[a];
                if ( Side.SideType == CombatSideType.Player )
                    continue;
                int StartingFlagshipCount = 0;
                RemainingNonFlagshipPower = 0;
                RemainingTotalPower = 0;

                for ( int counter = 0; counter < Side.AutoResolve_ReferencedArmadas.Count; counter++ )
                {
                    Armada arm = Side.AutoResolve_ReferencedArmadas[counter];
                    StartingFlagshipCount++;

                    RemainingNonFlagshipPower += arm.BasePowerLevel - UnityEngine.Mathf.CeilToInt( arm.LostInThisCombat_NonFlagshipPower );
                    RemainingTotalPower += UnityEngine.Mathf.RoundToInt( ( arm.BasePowerLevel - UnityEngine.Mathf.CeilToInt( arm.LostInThisCombat_NonFlagshipPower ) ) * arm.GetEffectivePowerMultiplier() );
                }
                // The lost share of each side is 1 minus remaining strength over starting
                // strength. The share is kept between 0 and 1, and a side that lost nothing is
                // skipped.
                double ratio = 0;
                if ( Side.AutoResolve_FightingStrengthRemaining > 0 && Side.AutoResolve_FightingStrengthAtStart > 0 )
                    ratio = Side.AutoResolve_FightingStrengthRemaining / Side.AutoResolve_FightingStrengthAtStart;
                if ( ratio < 0 )
                    ratio = 0;
                if ( ratio >= 1 )
                    continue;//no flagship killing to do here. Next!
                
                double ratioLost = 1.0 - ratio;
                int NonFlagshipPowerLost = (int)Math.Ceiling( RemainingNonFlagshipPower * ratioLost );
                int TotalPowerLost = (int)Math.Ceiling( RemainingTotalPower * ratioLost );
                if ( NonFlagshipPowerLost > RemainingNonFlagshipPower )
                    NonFlagshipPowerLost = RemainingNonFlagshipPower;
                if ( TotalPowerLost > RemainingTotalPower )
                    TotalPowerLost = RemainingTotalPower;

                //this is the power that actually goes to kill flagships, they are in descending order
                int RemainingLostPower = NonFlagshipPowerLost;
                int NonFlagshipLossCount = 0;
                for ( int counter = 0; counter < Side.AutoResolve_ReferencedArmadas.Count; counter++ )
                {
                    Armada arm = Side.AutoResolve_ReferencedArmadas[counter];
                    float thisArmadaLostNonFlagshipPower = 0f;
                    int remainingPow = arm.BasePowerLevel - UnityEngine.Mathf.CeilToInt( arm.LostInThisCombat_NonFlagshipPower );
                    if ( remainingPow > RemainingLostPower )
                    {//the armada doesn't kill the flagship, even
                        thisArmadaLostNonFlagshipPower += RemainingLostPower;
                        RemainingLostPower = 0;
                    }
                    else
                    {//it kills the flagship, and probably has some overkill
                        thisArmadaLostNonFlagshipPower += remainingPow;
                        RemainingLostPower -= remainingPow;
                    }
                    // One flagship is lost per 10 points, rounded up, capped at the armada's
                    // flagship count. For example, 25 lost points give 3 kills.
                    int FlagshipKills = UnityEngine.Mathf.CeilToInt( thisArmadaLostNonFlagshipPower / 10 );
                    int MaxFlagshipKills = GetCountOfFlagshipsRelatedToArmada( arm );
                    if ( FlagshipKills > MaxFlagshipKills )
                        FlagshipKills = MaxFlagshipKills;
                    
                    // An armada whose whole base power is gone loses all of its flagships and
                    // counts as wiped out.
                    if ( arm.BasePowerLevel <= thisArmadaLostNonFlagshipPower + arm.LostInThisCombat_NonFlagshipPower )
                    {
                        NonFlagshipLossCount++;
                        FlagshipKills = MaxFlagshipKills;//overkill cap
                    }
                    if ( !DoPredictionOnly )
                    {
                        NumberOfMainShipKillsAttributedToPlayer += FlagshipKills;

                        arm.LostInThisCombat_Flagships += FlagshipKills;
                        arm.LostInThisCombat_NonFlagshipPower += thisArmadaLostNonFlagshipPower;
                    }
                }
                ResultsReport = ResultsReport + "\n" + string.Format( Language.Current.GetValue( "AutoResolve_EnemyLosses" ), Side.Race.GetData().GetColorHex_ForCombatContext() + Side.Race.GetData().GetName_ForCombatContext(), NonFlagshipLossCount.ToString( "#,##0" ), StartingFlagshipCount.ToString( "#,##0" ), NonFlagshipPowerLost.ToString( "#,##0" ), RemainingNonFlagshipPower.ToString( "#,##0" ), TotalPowerLost.ToString( "#,##0" ), RemainingTotalPower.ToString( "#,##0" ) );
            }

            //apply influence deltas
            for ( int a = 0; a < sortedSides.Count; a ++ )
            {
                Side = sortedSides[a];
                if ( Side.SideType == CombatSideType.Player )
                    continue;
                if ( Side.AutoResolve_TotalInfluencePlayerHasLostViaAutoResolve > 0 )
                {//scale influence here, so we don't lose too much
                    // The influence loss is capped by the race's scaled figure for what shooting
                    // everything would have cost.
                    float maxAmount = Side.Race.GetData().State.ScaleInfluenceShiftAccordingToCircumstances( true, (float)Side.AutoResolve_TotalInfluencePlayerWouldLoseByShootingStuff );
                    if ( Side.AutoResolve_TotalInfluencePlayerHasLostViaAutoResolve > maxAmount )
                        Side.AutoResolve_TotalInfluencePlayerHasLostViaAutoResolve = maxAmount;

                    if ( !DoPredictionOnly )
                        InfluenceLossFromShootingStuffByRace[Side.Race] += (float)Side.AutoResolve_TotalInfluencePlayerHasLostViaAutoResolve;

                    ResultsReport = ResultsReport + "\n" + string.Format( Language.Current.GetValue( "AutoResolve_LostInfluenceWithRace" ), Side.Race.GetData().State.ScaleInfluenceShiftAccordingToCircumstances( true, (float)Side.AutoResolve_TotalInfluencePlayerHasLostViaAutoResolve ).ToString( "#,##0.##" ), Side.Race.GetData().GetColorHex_ForCombatContext() + Side.Race.GetData().GetNamePlural_ForCombatContext() );
                    if ( Game.Instance.IsDeveloperMode )
                        ResultsReport += "   WHB: " + maxAmount.ToString( "#,##0.##" );
                }
            }

            if ( Scenario.GetData().IsSpyProbeAlertRun )
            {
                // Alerts are counted per race, using the race value as an index into 9 slots. Each
                // race gets a third of its deliveries, with at least 1. For example, 7 deliveries
                // give 2 alerts and 2 give 1.
                int[] AddForRace = new int[9];
                for ( int deliveryIndex = 0; deliveryIndex < deliveriesToSlowlyAlertProbesAbout.Count; deliveryIndex++ )
                {
                    AddForRace[(int)deliveriesToSlowlyAlertProbesAbout[deliveryIndex].Side.Race]++;
                }
                for ( int i = 0; i < AddForRace.Length; i++ )
                {
                    if ( AddForRace[i] <= 0 )
                        continue;
                    AddForRace[i] = AddForRace[i] / 3;
                    if ( AddForRace[i] < 1 )
                        AddForRace[i] = 1;
                }
                for ( int i = 0; i < AddForRace.Length; i ++ )
                {
                    if ( AddForRace[i] <= 0 )
                        continue;
                    if ( DoPredictionOnly )
                    {
                        //nothing
                    }
                    else
                    {
                        RaceAlertedCounts[i] += AddForRace[i];
                    }
                }

                // This influence shift runs only in the prediction pass.
                if ( RelatedContract.IsInfluenceLostWithAllSpacefaring && DoPredictionOnly )
                {
                    for ( int i = 0; i < AddForRace.Length; i ++ )
                    {
                        if ( AddForRace[i] <= 0 )
                            continue;
                        RaceState state = ( (RaceType)i ).GetData().State;
                        state.ShiftInfluence( InfluenceFactorType.DisseminationOfSpacefaringTech, state.TypeData.AngerAtGrantingSpacefaringToOtherRacesByRace[ (int)RelatedContract.ClientRace ] * AddForRace[i], true, true );
                    }
                }
            }

            if ( DoPredictionOnly )
            {//finalize stuff again, since we wrote as we went along
                // In prediction, consequences gathered during the pass are finalized and listed,
                // followed by the rescued pilots per race. A real run records the whole report as
                // one AutoResolved consequence.
                Contract.FinalizeEntries();
                Consequence consequenceForPrediction;
                for ( int counter = 0; counter < Contract.LastCompletionLogicCall_Consequences.Count; counter++ )
                {
                    consequenceForPrediction = Contract.LastCompletionLogicCall_Consequences[counter];
                    ResultsReport = ResultsReport + "\n" + consequenceForPrediction.GetPredictionString();
                }
                for ( int a = 0; a < sortedSides.Count; a ++ )
                {
                    Side = sortedSides[a];
                    if ( Side.SideType == CombatSideType.Player )
                        continue;
                    if ( Side.AutoResolve_CountOfRescuedPilots <= 0 )
                        continue;
                    ResultsReport = ResultsReport + "\n" + string.Format( Language.Current.GetValue( "AutoResolve_RescuedPilotsOfRace" ), Side.AutoResolve_CountOfRescuedPilots, Side.Race.GetData().GetName_ForCombatContext() );
                }
            }
            else
            {
                ResultsReport += "\n";
                Contract.AddConsequence( ConsequenceType.AutoResolved, DoPredictionOnly, ResultsReport );
            }

            //we need to be shit sure that we clear out AutoResolve_ReferencedArmadas from all sides
            for ( int i = 0; i < sortedSides.Count; i ++ )
            {
                CombatSide s = sortedSides[i];
                s.AutoResolve_ReferencedArmadas.Clear();
            }

            if ( !DoPredictionOnly )
            {
                //this will add an entry to the UI of what we will do plus start the appropriate hooks for clean up
                QueuedAbilityUse questionmark = QueuedAbilityUse.Create( AbilityType.EndCombat );
                questionmark.RelatedBool = CurrentTurn <= 1;
                Game.Instance.QueueAbilityUse( questionmark );
            }

            // Forecasts longer than 1000 rounds are refused. The real run sees this refusal
            // through its prediction pass and stops before changing anything.
            if ( SuccessfulRounds > 1000 && DoPredictionOnly )
            {//this would take forever, so lets not
                CanBeDone = false;
                ResultsReport = string.Format( Language.Current.GetValue( "AutoResolve_WouldTakeTooManyTurns" ), SuccessfulRounds.ToString("#,##0"), "1,000" );
                return ResultsReport;
            }
            CanBeDone = true;
            if ( CanBeDone && !DoPredictionOnly )
            {
                // Withdrawal ends as inconclusive. Every other completed run is recorded as a win.
                if ( Won )
                {
                    AutoResolveResult = ContractConclusionType.OverButInconclusive;
                    IsPlayerWithdrawing = true;
                }
                else
                    AutoResolveResult = ContractConclusionType.Won;
            }

            //yay! Results!
            return ResultsReport;
        }//end AutoResolveNonSim
        #endregion
    }//end class CombatEncounter
    #endregion
