/*
 * Builds and prices the game's contract types. Initialize runs once and creates one instance per
 * contract type: each goes into Lookup by its enum value, and each except None goes into Sorted.
 * GetCreditCost starts from the base credit cost and passes it through a fixed sequence of steps:
 * owner-race adjustments, influence and rage multipliers, race-specific issue, disposition or
 * priority terms, happy, mad and wellbeing factors, then one contract-specific rule. After that
 * come the hive queen factor, the minimum clamp, the meddling surcharge, a deferred Boarine
 * factor, and a cap before rounding. GetCostInVotingProxies applies a shorter version of the same
 * idea, and the two CheckForBlockingReasons overloads reduce a list of invalidating reasons to one
 * yes/no answer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class ContractTypeData {
    #region Data model and loader
    /// <summary>
    /// Starts from the base duration and applies the science reduction, then the manufacturing
    /// reduction. When both flags are set, the manufacturing step receives the already
    /// science-reduced value, so the two reductions compound. Both steps use the player's techs
    /// with RaceType.None as the race argument.
    /// </summary>
    public int GetEffectiveOutSourcingMonths() {
        int Result = BaseOutsourcingDurationInMonths;
        if ( IsOutsourcingDurationReducedByPlayerScience ) Result = World.Instance.GetScienceEffectiveMonths( Result, World.Instance.PlayerTechs, RaceType.None );
        if ( IsOutsourcingDurationReducedByPlayerManufacturing ) Result = World.Instance.GetManufacturingEffectiveMonths( Result, World.Instance.PlayerTechs, RaceType.None );
        return Result;
    }
    /// <summary>
    /// Removes all races except for the one given in the case of RequiresRace
    /// </summary>
    /// <param name="types"></param>
    private void SetRaceRequiredToExclude(params RaceType[] types) {
        //so, this will check if it is not in this permit list passed in, then add it if it's not in RequiresRace
        for ( RaceType type = RaceType.Acutian; type < RaceType.Length; type++ ) {
            // Walks every race value from Acutian up to Length, and values below Acutian are never
            // visited. Any race not found in the permitted list is added to RequiresRace. For
            // example, passing only Evuck adds every other visited race, while Evuck itself is
            // never added by this call.
            if ( !ZenmevelArrayMethods.Contains( types, type ) ) {
                // The membership check keeps RequiresRace free of duplicates when this is called
                // more than once or when a race was already present.
                if ( !RequiresRace.Contains( type ) ) {
                    RequiresRace.Add( type );
                }
            }
        }
    }

    /// <summary>
    /// When not empty, these replace the scenario's allegiance rules in this contract's combats.
    /// </summary>
    public readonly List<AllegianceRule> AllegianceRules_OverridesScenarioRules = new List<AllegianceRule>();
    /// <summary>
    /// Rules are appended in call order with no duplicate check, so adding the same source, target
    /// and result twice stores two entries.
    /// </summary>
    public void AddAllegianceRule( AllegianceRuleGroup Source, AllegianceRuleGroup Target, AllegianceRuleResult Result ) {
        AllegianceRule rule = new AllegianceRule( Source, Target, Result );

        AllegianceRules_OverridesScenarioRules.Add( rule );
    }
    public static void Initialize() {
        // The flag is set before any data is built, so a second call returns at once even if the
        // first call has not finished.
        if ( HasInitialized ) return; //no double initializing
        HasInitialized = true;

        ContractTypeData data;
        // None is included so that Lookup has an entry at index 0. Lookup must therefore hold at
        // least ContractType.Length slots. None is left out of Sorted, so it never appears in
        // ordered listings.
        for ( ContractType type = ContractType.None; type < ContractType.Length; type++ ) {
            data = new ContractTypeData( type );
            Lookup[(int)type] = data;
            if ( type != ContractType.None )
                Sorted.Add( data );
        }

        // Orders by SortAndDisplay first and uses Name only to break ties. Two types with the same
        // SortAndDisplay and the same Name compare as equal, and List.Sort does not promise to
        // keep them in their original order.
        Sorted.Sort( delegate( ContractTypeData s1, ContractTypeData s2 ) {
            //always sort by the enumeration first
            int result = s1.SortAndDisplay.CompareTo( s2.SortAndDisplay );
            if ( result != 0 ) return result;

            //Then by name
            result = s1.Name.CompareTo( s2.Name );

            return result;
        } );
    }
    public void PreloadAllImages() {
    }
    #endregion

    #region General Getters
    /// <summary>
    /// Gets the cost in Credits for a Node in particular.  The Node is required for almost all contracts, as it will need to be the destination of the contract
    /// </summary>
    /// <param name="Node"></param>
    /// <returns></returns>
    public int GetCreditCost( MetaMapNode Node, RaceType RelatedFirstRace, RaceType RelatedSecondRace, int RelatedNodeID, AndorPartyType RelatedParty, TechType RelatedTech, ZenmevelCharacterBuffer LogTarget ) {
        // An ownerless or missing node returns before any logging, so LogTarget receives nothing
        // in that case.
        if ( Node == null || Node.Owner == null ) return 0; //no free deals

        // Each log line records the operation applied and the running value after it, so the trace
        // can be read top to bottom to see how the final figure was reached.
        if ( LogTarget != null ) {
            LogTarget.Add( Environment.NewLine + "result = this.CreditCost = " ).Add( CreditCost );
        }

        RaceState raceData = Node.Owner.State;

        // The running value is kept as a double through every step and only rounded at the very
        // end, so intermediate fractions are not lost.
        double result = CreditCost;
        //acutians use their own effective cost for anything that is not a normal contract
        if ( Node.Owner.Type == RaceType.Acutian && Category != ContractCategory.Normal ) {
            result = GetEffectiveCreditCostForAcutian( Node );
            if ( LogTarget != null ) {
                LogTarget.Add( Environment.NewLine + "result = this.GetEffectiveCreditCostForAcutian( Node ) = " ).Add( result );
            }
        }

        // The theft surcharge is added before the influence, rage and other multipliers, so it is
        // scaled by them too. For example, CreditCost 100, surcharge 50 and an influence
        // multiplier of 2 give 300, not 250.
        if ( UsesCreditIncreasesFromPriorTechs ) {
            if ( raceData.CreditCostFromPriorTechThefts > 0 ) {
                result += raceData.CreditCostFromPriorTechThefts;
                if ( LogTarget != null ) {
                    LogTarget.Add( Environment.NewLine + "result += raceData.CreditCostFromPriorTechThefts = " ).Add( result );
                }
            }
        }
        // The influence and bad-influence multipliers are independent checks, so a type with both
        // flags set is multiplied by both.
        if ( UsesInfluenceMultiplier ) {
            result *= raceData.GetInfluenceMultiplier();
            if ( LogTarget != null ) {
                LogTarget.Add( Environment.NewLine + "result *= raceData.GetInfluenceMultiplier() = " ).Add( result );
            }
        }
        if ( UsesBadInfluenceMultiplier ) {
            result *= raceData.GetBadInfluenceMultiplier();
            if ( LogTarget != null ) {
                LogTarget.Add( Environment.NewLine + "result *= raceData.GetBadInfluenceMultiplier() = " ).Add( result );
            }
        }

        // When RageMomentum is zero this whole block is skipped. If a type sets both the increase
        // and decrease flags, the two steps cancel out. With RageMomentum 0.5, the increase step
        // multiplies by 1.5 and the decrease step divides by 1.5.
        if ( raceData.RageMomentum != 0 ) {
            if ( IncreasesWithRageMomentum ) {
                result *= ( 1 + raceData.RageMomentum );
                if ( LogTarget != null ) {
                    LogTarget.Add( Environment.NewLine + "result *= ( 1f + raceData.RageMomentum ) = " ).Add( result );
                }
            }
            if ( DecreasesWithRageMomentum ) {
                result /= ( 1 + raceData.RageMomentum );
                if ( LogTarget != null ) {
                    LogTarget.Add( Environment.NewLine + "result /= ( 1f + raceData.RageMomentum ) = " ).Add( result );
                }
            }
        }

        #region issue support/disposition stuff
        // Only the owner race's own term is applied here. Races without a case in this switch get
        // no issue or disposition adjustment.
        switch ( Node.Owner.Type ) {
            #region skylx
            case RaceType.Skylaxian:
                // Each political issue is checked on its own, so several issues can stack. With a
                // favor value of 0.3, the decrease flag multiplies by 0.7 and the increase flag
                // multiplies by 0.3. An issue with both flags set multiplies by 0.21.
                for ( PoliticalIssueType i = PoliticalIssueType.ProWar; i < PoliticalIssueType.Length; i++ ) {
                    if ( CreditCostDecreasesWithIssueSupport[i] ) {
                        result *= ( 1 - raceData.GetPercentFavorFor( i ) );
                        if ( LogTarget != null ) {
                            LogTarget.Add( Environment.NewLine + "since decreases with skylaxian support for issue " ).Add( i.ToString() ).Add(", result *= ( 1f - raceData.GetPercentFavorFor( i ) ) = " ).Add( result );
                        }
                    }
                    if ( CreditCostIncreasesWithIssueSupport[i] ) {
                        result *= raceData.GetPercentFavorFor( i );
                        if ( LogTarget != null ) {
                            LogTarget.Add( Environment.NewLine + "since increases with skylaxian support for issue " ).Add( i.ToString() ).Add(", result *= raceData.GetPercentFavorFor( i ) = " ).Add( result );
                        }
                    }
                }
                break;
            #endregion

            #region evuck
            case RaceType.Evuck:
                for ( EvuckCouncilMemberDisposition i = EvuckCouncilMemberDisposition.Warmonger; i < EvuckCouncilMemberDisposition.Length; i++ ) {
                    // Evuck terms are additive, not multiplicative: each disposition adds its
                    // weight times the number of council members holding it. A weight of -20 with
                    // 3 such members lowers the cost by 60. Zero weights are skipped, so they
                    // produce no log line either.
                    if ( CreditCostChangesWithEvuckDisposition[i] == 0 ) continue;
                    result += CreditCostChangesWithEvuckDisposition[i] * World.Instance.GetNumberOfEvuckCouncilMembersWithDisposition( i );
                    if ( LogTarget != null ) {
                        LogTarget.Add( Environment.NewLine + "since decreases with evuck disposition " ).Add( i.ToString() ).Add( ", result += this.CreditCostChangesWithEvuckDisposition[i] * World.Instance.GetNumberOfEvuckCouncilMembersWithDisposition( i ) = " ).Add( result );
                    }
                }
                break;
            #endregion

            #region boarine
            case RaceType.Boarine:
                // When the priority is marked for after the minimum, nothing happens here, and the
                // same factor is applied instead after the CreditMinimum clamp and the meddling
                // surcharge further down.
                if ( AppliesBoarinePriorityAfterMin ) break; //Defer to the min being applied
                if ( Node.BoarineRegent != null ) {
                    // The loop only acts on the regent's current priority, so at most one factor
                    // applies. A stored factor of 0 means no change rather than zeroing the cost.
                    for ( BoarineRegentPriority i = BoarineRegentPriority.Defense; i < BoarineRegentPriority.MAX; i++ ) {
                        if ( Node.BoarineRegent.BoarinePriority != i ) continue;
                        if ( CreditCostChangesWithBoarinePriority[i] == 0 ) continue;
                        result *= CreditCostChangesWithBoarinePriority[i];
                        if ( LogTarget != null ) {
                            LogTarget.Add( Environment.NewLine + "since changes with boarine priority ").Add( i.ToString() ).Add(", result *= this.CreditCostChangesWithBoarinePriority[i] = ").Add( result );
                        }
                    }
                }
                break;
            #endregion
        }
        #endregion

        #region race happies and mades
        // The value of UsesHappyAgainstRaceMultiplier is both the on-switch and the strength
        // passed to the multiplier. The first factor comes from RelatedFirstRace when it is set.
        // Otherwise it comes from the owner of the node with RelatedNodeID, and it is skipped when
        // no such node is found. RelatedSecondRace then adds a further factor of its own.
        if ( UsesHappyAgainstRaceMultiplier > 0 ) {
            if ( RelatedFirstRace != RaceType.None ) {
                result *= raceData.GetHappyMultiplierAgainstRace( RelatedFirstRace, UsesHappyAgainstRaceMultiplier );
                if ( LogTarget != null ) {
                    LogTarget.Add( Environment.NewLine + "since UsesHappyAgainstRaceMultiplier = " ).Add( UsesHappyAgainstRaceMultiplier ).Add( " and RelatedFirstRace = " ).Add( RelatedFirstRace.ToString() ).Add( ", result *= raceData.GetHappyMultiplierAgainstRace( RelatedFirstRace, this.UsesHappyAgainstRaceMultiplier ) = " ).Add( result );
                }
            } else {
                MetaMapNode otherPlanet = World.Instance.FindMetaMapNodeByID( RelatedNodeID );
                if ( otherPlanet != null ) {
                    result *= raceData.GetHappyMultiplierAgainstRace( otherPlanet.Owner.Type, UsesHappyAgainstRaceMultiplier );
                    if ( LogTarget != null ) {
                        LogTarget.Add( Environment.NewLine + "since UsesHappyAgainstRaceMultiplier = " ).Add( UsesHappyAgainstRaceMultiplier ).Add( " and Related node owner = " ).Add( otherPlanet.Owner.Type.ToString() ).Add( ", result *= raceData.GetHappyMultiplierAgainstRace( otherPlanet.Owner.Type, this.UsesHappyAgainstRaceMultiplier ) = " ).Add( result );
                    }
                }
            }
            if ( RelatedSecondRace != RaceType.None ) {
                result *= raceData.GetHappyMultiplierAgainstRace( RelatedSecondRace, UsesHappyAgainstRaceMultiplier );
                if ( LogTarget != null ) {
                    LogTarget.Add( Environment.NewLine + "since UsesHappyAgainstRaceMultiplier = " ).Add( UsesHappyAgainstRaceMultiplier ).Add( " and RelatedSecondRace = " ).Add( RelatedSecondRace.ToString() ).Add( ", result *= raceData.GetHappyMultiplierAgainstRace( RelatedSecondRace, this.UsesHappyAgainstRaceMultiplier ) = " ).Add( result );
                }
            }
        }

        // This follows the same fallback pattern as the happy block above. Both blocks can apply
        // to the same contract, so a related race can contribute a happy factor and a mad factor.
        if ( UsesMadAgainstRaceMultiplier > 0 ) {
            if ( RelatedFirstRace != RaceType.None ) {
                result *= raceData.GetMadMultiplierAgainstRace( RelatedFirstRace, UsesMadAgainstRaceMultiplier );
                if ( LogTarget != null ) {
                    LogTarget.Add( Environment.NewLine + "since UsesMadAgainstRaceMultiplier = " ).Add( UsesMadAgainstRaceMultiplier ).Add( " and RelatedFirstRace = " ).Add( RelatedFirstRace.ToString() ).Add( ", result *= raceData.GetMadMultiplierAgainstRace( RelatedFirstRace, this.UsesMadAgainstRaceMultiplier ) = " ).Add( result );
                }
            } else {
                MetaMapNode otherPlanet = World.Instance.FindMetaMapNodeByID( RelatedNodeID );
                if ( otherPlanet != null ) {
                    result *= raceData.GetMadMultiplierAgainstRace( otherPlanet.Owner.Type, UsesMadAgainstRaceMultiplier );
                    if ( LogTarget != null ) {
                        LogTarget.Add( Environment.NewLine + "since UsesMadAgainstRaceMultiplier = " ).Add( UsesMadAgainstRaceMultiplier ).Add( " and Related node owner = " ).Add( otherPlanet.Owner.Type.ToString() ).Add( ", result *= raceData.GetMadMultiplierAgainstRace( otherPlanet.Owner.Type, this.UsesMadAgainstRaceMultiplier ) = " ).Add( result );
                    }
                }
            }
            if ( RelatedSecondRace != RaceType.None ) {
                result *= raceData.GetMadMultiplierAgainstRace( RelatedSecondRace, UsesMadAgainstRaceMultiplier );
                if ( LogTarget != null ) {
                    LogTarget.Add( Environment.NewLine + "since UsesMadAgainstRaceMultiplier = " ).Add( UsesMadAgainstRaceMultiplier ).Add( " and RelatedSecondRace = " ).Add( RelatedSecondRace.ToString() ).Add( ", result *= raceData.GetMadMultiplierAgainstRace( RelatedSecondRace, this.UsesMadAgainstRaceMultiplier ) = " ).Add( result );
                }
            }
        }
        #endregion
        #region racial happiness
        // The wellbeing factor is applied after the happy and mad factors and before the
        // contract-specific rules.
        if ( UsesRacialWellbeingMulitplier ) {
            result *= raceData.GetRacialWellbeingMultiplier();
            if ( LogTarget != null ) {
                LogTarget.Add( Environment.NewLine + "since UsesRacialWellbeingMulitplier" ).Add( ", result *= raceData.GetRacialWellbeingMultiplier() = " ).Add( result );
            }
        }
        #endregion

        #region specific contract rules
        // At most one contract-specific rule runs, chosen by this instance's Type. Some rules
        // scale the running value, some add to it, and a few overwrite it entirely.
        switch ( Type ) {
            #region Same cost, type-specific
            case ContractType.Skylaxian_PacifyAFADemonstrators:
            case ContractType.Evuck_PacifyAFADemonstrators:
            case ContractType.Boarine_PacifyAFADemonstrators:
            case ContractType.Acutian_PacifyAFADemonstrators:
                // The cost scales with the total of demonstrators plus insurgents on the node. An
                // empty stockpile drives the value to 0, which the CreditMinimum clamp later
                // raises.
                result *= Node.Stockpile[StockpileItemType.AntiFederationDemonstrators] + Node.Stockpile[StockpileItemType.AntiFederationInsurgents];
                break;
            #endregion
            #region Custom patches
            #region Thoraxian_RecallRaidShips
            case ContractType.Thoraxian_RecallRaidShips: {
                //cost is based on how many Raiders they have on the map.
                int raiderCount = 0;
                // Counts raiding-role ships on every Thoraxian-owned armada that has raiders among
                // those visited by the owner's DoForArmadas. With no raiders the cost becomes 0
                // until the minimum clamp.
                raceData.DoForArmadas( delegate( Armada armada ) {
                    if ( armada.Owner.Type == RaceType.Thoraxian &&
                        armada.HasRaiderShips() ) {
                        raiderCount += armada.GetCountOfShipsWithRole( ShipPriorityType.Raiding );
                    }
                } );
                result *= raiderCount;
                break;
            }
            #endregion
            #region Thoraxian_JoinExistingFederation
            // First scales by the number of owned planets, using the true argument. It then
            // multiplies by the average strength-20 mad factor toward every met Federation race.
            // The average is skipped when no Federation race was met, which avoids dividing by
            // zero. A Cooperative hive mood halves the result and a Warlike mood doubles it.
            case ContractType.Thoraxian_JoinExistingFederation: {
                //cost is based on number of planets, and average MAD against 
                result *= raceData.GetNumberOfOwnedPlanets( true );
                float totalMadMult = 0;
                int madMultCount = 0;
                World.Instance.DoForRacesMeeting( null, delegate( RaceState state ) {
                    if ( state.CurrentAlliance == AllianceType.Federation ) {
                        madMultCount++;
                        totalMadMult += raceData.GetMadMultiplierAgainstRace( state.TypeData.Type, 20 );
                    }
                } );
                if ( madMultCount > 0 ) result *= ( totalMadMult / madMultCount );

                //and hive modifiers
                if ( Node.HiveQueenMood == ThoraxianHiveQueenMood.Cooperative ) result *= 0.5f;
                else if ( Node.HiveQueenMood == ThoraxianHiveQueenMood.Warlike ) result *= 2f;
                break;
            }
            #endregion
            #region Evuck_VoteToJoinExistingFederation
            // This adjustment is additive. The owner's own entry is skipped by comparing TypeData
            // with Node.Owner. Attitude toward Federation races is subtracted and attitude toward
            // every other race is added. For example, attitude 30 toward one Federation race and
            // 10 toward one non-Federation race lowers the cost by 20.
            case ContractType.Evuck_VoteToJoinExistingFederation: {
                //cost goes down with attitude toward federation races, and up with attitude toward the others
                for ( int i = 0; i < World.Instance.Races.Count; i++ ) {
                    RaceState state = World.Instance.Races[i];
                    if ( state.TypeData == Node.Owner ) {
                        //skip things we are part of
                    } else if ( state.CurrentAlliance == AllianceType.Federation ) {
                        result -= raceData.GetAttitude( state.TypeData.Type );
                    } else {
                        result += raceData.GetAttitude( state.TypeData.Type );
                    }
                }
                break;
            }
            #endregion
            #region MakeXSpeechForParty
            // Overwrites everything computed so far, including the happy, mad and wellbeing
            // factors, with a fixed price chosen by the party's rank in the size-sorted list. Rank
            // 0 is the first entry. A party missing from the list gives IndexOf -1, and that or
            // any rank above 5 leaves the running value untouched. The hive queen factor, minimum
            // and meddling steps still apply afterwards.
            case ContractType.MakeImpassionedSpeechForParty: {
                List<AndorPartyType> partiesBySize = World.Instance.GetAndorPartiesSortedBySize();
                switch ( partiesBySize.IndexOf( RelatedParty ) ) {
                    case 5:
                        result = 300;
                        break;
                    case 4:
                        result = 400;
                        break;
                    case 3:
                        result = 300;
                        break;
                    case 2:
                        result = 400;
                        break;
                    case 1:
                        result = 600;
                        break;
                    case 0:
                        result = 1000;
                        break;
                }
                break;
            }
            // Works the same way as the speech case, with its own price for each rank, and it also
            // overwrites the earlier modifiers.
            case ContractType.MakeConvincingArgumentsAgainstParty: {
                List<AndorPartyType> partiesBySize = World.Instance.GetAndorPartiesSortedBySize();
                switch ( partiesBySize.IndexOf( RelatedParty ) ) {
                    case 5:
                        result = 1000;
                        break;
                    case 4:
                        result = 800;
                        break;
                    case 3:
                        result = 600;
                        break;
                    case 2:
                        result = 400;
                        break;
                    case 1:
                        result = 1000;
                        break;
                    case 0:
                        result = 1500;
                        break;
                }
                break;
            }
            #endregion
            #region Acutian Economy
            // Uses Acutian planet count plus one, so the cost never collapses to zero here. For
            // example, 3 Acutian planets multiply the cost by 4. The false argument is passed to
            // the planet count in every Acutian case.
            case ContractType.IndustrializeAllRobots: {
                //cost goes up with each acutian planet
                result *= 1 + RaceType.Acutian.GetData().State.GetNumberOfOwnedPlanets( false );
                break;
            }
            // Unlike the neighbouring cases there is no plus one, so with no Acutian planets the
            // value becomes 0 and is later raised to CreditMinimum.
            case ContractType.HelpAcutiansSolveCrime: {
                //cost goes up with each acutian planet
                result *= RaceType.Acutian.GetData().State.GetNumberOfOwnedPlanets( false );
                break;
            }
            case ContractType.AccelerateMechanizedWarshipMobilization: {
                //cost goes up with each acutian planet
                result *= 1 + RaceType.Acutian.GetData().State.GetNumberOfOwnedPlanets( false );
                break;
            }
            case ContractType.InvestInMechanizedInfrastructure: {
                //cost goes up with each acutian planet
                result *= 1 + RaceType.Acutian.GetData().State.GetNumberOfOwnedPlanets( false );
                break;
            }
            #endregion
            #region War
            // Sums, over every met race, the Acutian per-level cost multiplier of that race's
            // planet-size tech. The total is held at 1 or more, so this case can raise the cost
            // but never lower it.
            case ContractType.HelpAcutianWarEffort: {
                float sumOfMulitpliers = 0;
                World.Instance.DoForRacesMeeting( null, delegate( RaceState state ) {
                    TechType acutianSizeTech = TechTypeExtensionMethods.GetPlanetSizeTechTypeFor( state.Type );
                    sumOfMulitpliers += TechTypeExtensionMethods.GetData( acutianSizeTech ).CostPerLevelMulitpliers[RaceType.Acutian];
                } );
                if ( sumOfMulitpliers < 1 ) sumOfMulitpliers = 1; //don't go below 100%
                result *= sumOfMulitpliers;
                break;
            }
            #endregion

            #region Send Aid
            // The receiving race's wellbeing only matters above 0.5, where the cost is scaled by
            // 20 × (wellbeing − 0.5). A value of 0.6 doubles the cost, 0.55 leaves it unchanged,
            // 0.52 cuts it to 0.4 times, and anything at or below 0.5 is left alone. Nothing
            // happens when no related race is given.
            case ContractType.SendEnvironmentalAid:
            case ContractType.SendEconomicAid:
            case ContractType.SendMedicalAid:
            case ContractType.SendPeacekeepers: {
                //for these contracts, the relative racial happiness of the aid-receiving race indicates how much it costs
                if ( RelatedFirstRace != RaceType.None ) {
                    float relationHealth = RelatedFirstRace.GetData().State.GetRacialWellbeingMultiplier();
                    if ( relationHealth > 0.5f ) result *= 20 * ( relationHealth - 0.5f );
                }
                break;
            }
            #endregion
            #region SendWarshipEngineers
            // When the client outranks 3 other races militarily, the cost is multiplied by 6, and
            // no outranking skips that factor. The planet-count factor applies either way, so a
            // client with no planets drives the value to 0 before the minimum clamp.
            case ContractType.SendWarshipEngineers: {
                //for this, the base cost is set by how far ahead the client race is militarily
                if ( RelatedFirstRace != RaceType.None ) {
                    int moreThan = RelatedFirstRace.GetData().State.GetNumberOfRacesIHaveMoreMilitaryThan();
                    if ( moreThan > 0 ) result *= 2 * moreThan;
                    //and it is affected by their size
                    result *= RelatedFirstRace.GetData().State.GetNumberOfOwnedPlanets( false );
                }
                break;
            }
            #endregion
            #region Offer Trade Fleets
            // The mad factor is applied only when the other planet exists and has a different
            // owner than the target node. Trade between planets of the same owner gets no extra
            // factor.
            case ContractType.BoostTradeFleetsBetweenPlanets: {
                MetaMapNode otherPlanet = World.Instance.FindMetaMapNodeByID( RelatedNodeID );
                if ( otherPlanet != null && otherPlanet.Owner != Node.Owner ) {
                    //madier the other guy is, the more it costs to piss them off by sending ships to them
                    result *= raceData.GetMadMultiplierAgainstRace( otherPlanet.Owner.Type, 20 );
                }
                break;
            }
            #endregion
            #region Research
            // Scales the cost by the research time of the chosen tech. With TechType.None the cost
            // is left unchanged.
            case ContractType.ResearchSpecificTechnology:
                //so, for this we need to pull the data for the related tech, so we can multiply by the relative cost
                if ( RelatedTech != TechType.None ) {
                    result *= RelatedTech.GetData().MonthsRequiredForDispatchResearch;
                }
                break;
            #endregion
            #region Distribute Aid
            // Sums every met race's mad factor toward the node owner's race at strength -80. The
            // sum is used only when it is positive, so a total of zero or below leaves the cost
            // unchanged.
            case ContractType.DistributeEnvironmentalBoosters:
            case ContractType.DistributeFinancialAid:
            case ContractType.DistributeMedicalTechnicians:
            case ContractType.DistributeEntertainmentPackages: {
                //for these contracts, the MADness of all races indicates how much it costs

                float sumOfMadMultipliers = 0;
                World.Instance.DoForRacesMeeting( null, delegate( RaceState state ) {
                    sumOfMadMultipliers += state.GetMadMultiplierAgainstRace( raceData.TypeData.Type, -80 ); //all races hate this, so have the signum always be negative
                } );
                if ( sumOfMadMultipliers > 0 ) result *= sumOfMadMultipliers;
                break;
            }
            #endregion
			#region Stymie All Warshipp Production
            // Sums every met race's happy factor toward the owner's race at strength 80, and
            // applies it only when the total is positive. The break sits after the brace block but
            // still ends this case.
            case ContractType.StymieAllWarshipProduction: {
                //Cost is based on how happy everyone is with the jamming meta policy.
                float sumOfHappyMult = 0;
                World.Instance.DoForRacesMeeting( null, delegate( RaceState state ) {
                    sumOfHappyMult += state.GetHappyMultiplierAgainstRace( raceData.TypeData.Type, 80 );
                } );
                if ( sumOfHappyMult > 0 ) result *= sumOfHappyMult;
            }
			break;
            #endregion
            #region Pacify AFA Demonstrators on Other Planet
            // Uses the other planet's stockpile, not the target node's. It then multiplies by how
            // mad that planet's owner is at the target node's owner, at strength 10. When the node
            // ID matches nothing, the cost is left as is.
            case ContractType.PacifyDistantAFADemonstrators: {
                MetaMapNode otherPlanet = World.Instance.FindMetaMapNodeByID( RelatedNodeID );
                if ( otherPlanet != null ) {
                    //The cost is Mad for the owner of the affected planet.
                    result *= otherPlanet.Stockpile[StockpileItemType.AntiFederationDemonstrators] + otherPlanet.Stockpile[StockpileItemType.AntiFederationInsurgents];
					result *= otherPlanet.Owner.State.GetMadMultiplierAgainstRace( Node.Owner.Type, 10 );
                }
                break;
            }
            #endregion
            #region SpeakOnYourBehalf
            // Each point of influence below 50 adds a tenth to the multiplier. Influence 30 gives
            // ×3 and influence 0 gives ×6, while 50 or more leaves the cost unchanged.
            case ContractType.SpeakOnYourBehalf: {
                //Gets more expensive the further influence is below 50.
                float bestInfluence = raceData.Influence;
                if ( bestInfluence < 50 ) result *= 1f + ( ( 50 - bestInfluence ) / 10f );
                break;
            }
            #endregion
            #region SootheWarlust
            // Both factors apply only when a related race is given. A related race with no planets
            // drives the value to 0 before the minimum clamp.
            case ContractType.SootheWarlust: {
                //cost is based on how mad a race is against you, and how much bigger they are than you
                if ( RelatedFirstRace != RaceType.None ) {
                    result *= RelatedFirstRace.GetData().State.GetMadMultiplierAgainstRace( Node.Owner.Type, 50 );
                    result *= RelatedFirstRace.GetData().State.GetNumberOfOwnedPlanets( false );
                }

                break;
            }
            #endregion
            #region BrokerTruce
            // Each related race adds its madness at the node owner. When both are given, their
            // madness at each other in both directions is also applied, for up to four factors in
            // total.
            case ContractType.BrokerTruce: {
                if ( RelatedFirstRace != RaceType.None ) result *= RelatedFirstRace.GetData().State.GetMadMultiplierAgainstRace( Node.Owner.Type, 50 );
                if ( RelatedSecondRace != RaceType.None ) result *= RelatedSecondRace.GetData().State.GetMadMultiplierAgainstRace( Node.Owner.Type, 50 );
                if ( RelatedFirstRace != RaceType.None && RelatedSecondRace != RaceType.None ) {
                    result *= RelatedFirstRace.GetData().State.GetMadMultiplierAgainstRace( RelatedSecondRace, 50 );
                    result *= RelatedSecondRace.GetData().State.GetMadMultiplierAgainstRace( RelatedFirstRace, 50 ); ;
                }
                break;
            }
            #endregion
            #endregion
            default:
                //don't fuss
                break;
        }
        // Written once after the switch, so the trace shows the combined effect of the
        // contract-specific rule and not each step inside it.
        if ( LogTarget != null ) {
            LogTarget.Add( Environment.NewLine + "after contract-specific rules, result = " ).Add( result );
        }
        #endregion

        #region hive queen
        if ( Node.HiveQueen != null ) {
            // The node's per-contract-type multiplier is used only while a hive queen is present.
            result *= Node.HiveQueenDealCostMultipliers[Type];
            if ( LogTarget != null ) {
                LogTarget.Add( Environment.NewLine + "since hive queen present" ).Add(", result *= Node.HiveQueenDealCostMultipliers[this.Type] = ").Add( result );
            }
        }
        #endregion

        #region post-global modifiers
        // The floor is applied after every multiplier, so zero counts or zero sums from the rules
        // above end at CreditMinimum. Because this comes before the meddling surcharge, that
        // surcharge always sits on top of the floor.
        if ( result < CreditMinimum ) {
            result = CreditMinimum;
            if ( LogTarget != null ) {
                LogTarget.Add( Environment.NewLine + "result = Max(result,this.CreditMinimum) = " ).Add( result );
            }
        }

        // Normal contracts never pay the meddling surcharge. Every other category pays it whenever
        // it is positive.
        if ( raceData.CreditCostFromPriorMeddling > 0 && Category != ContractCategory.Normal ) {
            result += raceData.CreditCostFromPriorMeddling;
            if ( LogTarget != null ) {
                LogTarget.Add( Environment.NewLine + "result += raceData.CreditCostFromPriorMeddling = " ).Add( result );
            }
        }

        // The deferred Boarine factor runs after the clamp, so a factor below 1 can take the final
        // cost below CreditMinimum.
        switch ( Node.Owner.Type ) {
            #region boarine
            case RaceType.Boarine:
                if ( !AppliesBoarinePriorityAfterMin ) break;
                if ( Node.BoarineRegent != null ) {
                    for ( BoarineRegentPriority i = BoarineRegentPriority.Defense; i < BoarineRegentPriority.MAX; i++ ) {
                        if ( Node.BoarineRegent.BoarinePriority != i ) continue;
                        if ( CreditCostChangesWithBoarinePriority[i] == 0 ) continue;
                        result *= CreditCostChangesWithBoarinePriority[i];
                        if ( LogTarget != null ) {
                            LogTarget.Add( Environment.NewLine + "since changes with boarine priority " ).Add( i.ToString() ).Add( ", result *= this.CreditCostChangesWithBoarinePriority[i] = " ).Add( result );
                        }
                    }
                }
                break;
            #endregion
        }
        // The cap is the last adjustment. The double is then narrowed to float and rounded to the
        // nearest integer.
        if ( result >= 27000000 ) //cap the final cost
            result = 27000000;
        return Mathf.RoundToInt( (float)result );
        #endregion
    }
    /// <summary>
    /// Gets the cost in Proxies for a Node in particular.  The Node is required for almost all contracts, as it will need to be the destination of the contract
    /// </summary>
    /// <param name="Node"></param>
    /// <returns></returns>
    public int GetCostInVotingProxies( MetaMapNode Node, RaceType ClientRace, RaceType RaceToAnger ) {
        // Unlike GetCreditCost, which returns 0 here, a missing node or owner yields a large fixed
        // number instead of a usable price.
        if ( Node == null || Node.Owner == null ) return 10000052; //no free deals

        RaceType raceType;
        // The client race is used when it is set and differs from the node's owner. Otherwise
        // RaceToAnger is used, and it may itself be None. For example, a client equal to the owner
        // falls back to RaceToAnger.
        if ( ClientRace != RaceType.None && ClientRace != Node.Owner.Type ) {
            raceType = ClientRace;
        } else {
            raceType = RaceToAnger;
        }

        // As with credits, each usage field is both an on-switch and the strength passed to the
        // multiplier.
        float result = CostInVotingProxies;
        if ( UsesHappyAgainstRaceMultiplier > 0 ) result *= Node.Owner.State.GetHappyMultiplierAgainstRace( raceType, UsesHappyAgainstRaceMultiplier );
        if ( UsesMadAgainstRaceMultiplier > 0 ) result *= Node.Owner.State.GetMadMultiplierAgainstRace( raceType, UsesMadAgainstRaceMultiplier );
        //so, modifiers could make things cheaper than 5, but we don't want that
        if ( CostInVotingProxies > 0 && result < 5 ) result = 5;

        // This rule runs after the floor, so its halving and scaling can bring the cost below 5,
        // or to 0 when the stockpile is empty.
        switch ( Type ) {
            case ContractType.Peltian_PacifyAFADemonstrators:
                //this one is special, as it allows scaling costs
                result /= 2;
                result *= Node.Stockpile[StockpileItemType.AntiFederationDemonstrators] + Node.Stockpile[StockpileItemType.AntiFederationInsurgents];
                result *= Node.Owner.State.GetInfluenceMultiplier();
                break;
        }

        // Rounds up, so any fraction costs a whole extra proxy: 2.1 becomes 3.
        return Mathf.CeilToInt( result );
    }

    /// <summary>
    /// Checks for blocking reasons for this contract, given the conditions from a Node and the required influence for the current owner.
    /// 
    /// Returns true if you cannot do it for any current reason.
    /// </summary>
    /// <param name="Node"></param>
    /// <param name="InfluenceRequired"></param>
    /// <param name="IsForAddingToContractsWindow"></param>
    /// <returns></returns>
    public bool CheckForBlockingReasons( MetaMapNode Node, int InfluenceRequired, bool IsForAddingToContractsWindow ) {
        // Debug hints are written only when outputHints is set to true.
        bool outputHints = false;
        // Placeholder arguments stand in for the related races, node, party and bribe: None values
        // and -1 for the node ID. Only the node, the influence requirement and the
        // contracts-window flag come from the caller.
        List<AbilityUseResultType> invalidatingReasons = CheckForInvalidatingReasons( Node, RaceType.None, RaceType.None, -1, AndorPartyType.None, InfluenceRequired, BribeType.None, IsForAddingToContractsWindow );
        // Returns on the first reason that GetShouldInvalidatingReasonPreventDisplayAtAll flags.
        // Reasons it does not flag do not block, and an empty list returns false.
        for ( int i = 0; i < invalidatingReasons.Count; i++ ) {
            if ( GetShouldInvalidatingReasonPreventDisplayAtAll( invalidatingReasons[i] ) ) {
                if ( outputHints ) ZenmevelDebugging.ZenmevelDebugLog( "Contract " + Type + " blocked on " + Node.IndividualName + " because " + invalidatingReasons[i], Verbosity.Displayed );
                return true;
            }
        }
        if ( outputHints ) ZenmevelDebugging.ZenmevelDebugLog( "Contract " + Type + " not blocked on " + Node.IndividualName, Verbosity.Displayed );
        return false;
    }

    /// <summary>
    /// Checks the given invalidating reasons for any that should block this contract.
    /// 
    /// Returns true if you cannot do it for any current reason.
    /// </summary>
    /// <param name="invalidatingReasons"></param>
    /// <returns></returns>
    public bool CheckForBlockingReasons( List<AbilityUseResultType> invalidatingReasons ) {
        // Applies the same display filter as the overload above to a reason list the caller
        // already has, without computing the reasons again. An empty list returns false.
        for ( int i = 0; i < invalidatingReasons.Count; i++ ) {
            if ( GetShouldInvalidatingReasonPreventDisplayAtAll( invalidatingReasons[i] ) ) {
                return true;
            }
        }
        return false;
    }
    #endregion
}
