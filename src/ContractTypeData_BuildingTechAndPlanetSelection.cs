/*
 * Answers, for each contract's BaseType, which techs, buildings, outpost types, raw resources and
 * target planets a contract's selection list offers, how each choice is labelled, and why a choice
 * is blocked, plus the Acutian credit cost. The display checks return a bool. The execution and
 * planet checks instead clear and fill the list held in tempStatic_GetIsSelectionValidForExecution
 * and return that same list object, where an empty list means no blocking reason. Because each of
 * those calls clears the list first, a caller must read or copy the result before calling another
 * of them. Contract types a switch does not name get the plain label, are shown, and get no
 * reasons.
 */
#pragma warning disable 0219
using System.Collections.Generic;
using System;

public partial class ContractTypeData {
	#region GetEffectiveCreditCostForAcutian

	/// <summary>
	/// Returns the lowest bribe-discounted cost among the planet's CEOs whose industry has a
	/// positive base cost for this contract. It returns 0 when the planet has no CEOs or none of
	/// their industries can take the contract.
	/// </summary>
	public int GetEffectiveCreditCostForAcutian( MetaMapNode Planet ) {

        //we want the CHEAPEST positive cost among a set of them for the given planet
        int lowest_cost_found = 0;

        // When Planet has no CEOs the loop does not run and the method returns 0.
        for( int i = 0; i < Planet.AcutianCEOs.Count; i++ ) {
            Alien ceo = Planet.AcutianCEOs[i];
            // The CEO's industry picks which entry of AcutianBaseCreditCosts applies, so CEOs
            // sharing an industry share a base cost.
            int cost_this_time = AcutianBaseCreditCosts[ ceo.AcutianCEOIndustry ];

            if ( cost_this_time <= 0 ) continue; //negatives mean that they are not able to be told to do that contract, so they have no cost w/r/t that one
                                                 //that's cool, we'll just let the others in this set have their way

            //see if the CEO has any discount
            cost_this_time -= UnityEngine.Mathf.RoundToInt( cost_this_time * ( ceo.BribePoints / 2000f ) );

            // A lowest_cost_found of 0 or less means no eligible CEO has been seen yet, so the
            // first eligible CEO always sets it. Example: bases 1000 and 600 with 400 and 0 bribe
            // points give 1000 - 200 = 800 and 600, so 600 wins.
            if ( lowest_cost_found <= 0 || lowest_cost_found > cost_this_time ) {
                lowest_cost_found = cost_this_time;
            }
        }

		// The result is 0 when no CEO's industry has a positive base cost for this contract.
		return lowest_cost_found;
	}

	#endregion

	#region GetDropdownString

	/// <summary>
	/// Builds the label for one tech in the contract's dropdown. Some contract types add a suffix
	/// to Item.Name, and the rest use the name alone.
	/// </summary>
	public string GetDropdownStringForTechSelection( MetaMapNode ParentNode, TechTypeData Item ) {
        switch( BaseType ) {
            case ContractType.RaidPlanetForTechnology:
                // Only raids flag missing prerequisites here, using the player's prerequisites
                // rather than the owning race's.
                if ( !Item.GetDoesPlayerHavePrerequisites() ) {
                    return Item.Name + " " + Language.Current.GetValue( "PrerequisitesNotMet" );
                }
                break;
            case ContractType.GiftTechnology:
                { //GiftTechnology has the "free" prereqs
                    int free_prereqs;
                    // Counts the prerequisites the owning race would still need, with free_prereqs
                    // filled through the out parameter.
                    List<TechType> prereqs_needed = Item.GetAllPrereqsNeededBy( ParentNode.Owner.State, out free_prereqs );
                    if ( prereqs_needed.Count > 0 || free_prereqs > 0 ) {
                        // Shows the larger of the two counts. Example: 2 needed and 3 free gives
                        // the PlusPrereqs format filled with 3.
                        return Item.Name + " " + string.Format( Language.Current.GetValue( "PlusPrereqs" ), Math.Max( prereqs_needed.Count, free_prereqs ) );
                    }
                }
                break;
            case ContractType.CooperativeResearchTechnology: //for some reason, we don't show prereqs for others
            case ContractType.LearnTechnologyFromRace:
            case ContractType.PersonalResearchTechnology_BlackMarket:
            case ContractType.PersonalResearchTechnology_AtMyPlanet: {
                    // The duration depends on the owner's race type and the planet's type. "0.##"
                    // prints at most two decimals, so 4.0 shows as "4" and 3.456 as "3.46".
                    float duration = Item.GetExpectedTechDispatchDurationWithScientists( ParentNode.Owner.Type, ParentNode.TypeData.Type );
                    return Item.Name + string.Format( Language.Current.GetValue( "DispatchDurationDropdownSuffix" ), duration.ToString( "0.##" ) );
                }
            default: break;
        }
        // Raids with met prerequisites, gifts with nothing to add, and all other contract types
        // use the bare name.
        return Item.Name;
    }

    /// <summary>
    /// Labels an outpost type choice. The two development paths differ only in the bool passed to
    /// the duration estimate.
    /// </summary>
    public string GetDropdownStringForNodeTypeSelection( MetaMapNode ParentNode, MetaMapNodeTypeData Item ) {
        switch ( BaseType ) {
            case ContractType.CooperativeSpaceOutpostDevelopment: {
                    float duration = Item.GetExpectedBuildingDispatchDurationWithConstructionWorkers( ParentNode, false );
					return MetaMapNodeTypeData.GetName( Item ) + string.Format( Language.Current.GetValue( "DispatchDurationDropdownSuffix" ), duration.ToString( "0.##" ) );
                }
            case ContractType.PersonalSpaceOutpostDevelopment_BlackMarket:
            case ContractType.PersonalSpaceOutpostDevelopment_AtMyPlanet: {
                    float duration = Item.GetExpectedBuildingDispatchDurationWithConstructionWorkers( ParentNode, true );
                    return MetaMapNodeTypeData.GetName( Item ) + string.Format( Language.Current.GetValue( "DispatchDurationDropdownSuffix" ), duration.ToString( "0.##" ) );
                }
        }
		// Other contract types show only the localized type name.
		return MetaMapNodeTypeData.GetName( Item );
	}

    /// <summary>
    /// Labels a building as its localized sort-group text, then colorPrefix and the name. Some
    /// contracts append, in gray, how many of that building the planet has.
    /// </summary>
    public string GetDropdownStringForBuildingSelection( string colorPrefix, MetaMapNode ParentNode, NodeBuildingTypeData Item ) {
        switch ( BaseType ) {
            case ContractType.HireSaboteurs:
                // Saboteur targets show the planet's current count of that building, so the player
                // can see how many exist.
                return Language.Current.GetValue( "BuildingSortGroup_" + Item.SortGroup ) + colorPrefix + Item.Name + ColorMath.GrayString + " (" + ParentNode.Buildings[Item.Type] + ")" + ColorMath.WhiteString;
            case ContractType.PropertyDevelopment_NotPlayerOwned:
            case ContractType.PropertyDevelopment_PlayerOwned: {
                    float duration = Item.GetExpectedBuildingDispatchDurationWithConstructionWorkers(ParentNode);
                    // Development choices show the count and then the expected dispatch duration,
                    // formatted as in the tech dropdown.
                    return Language.Current.GetValue( "BuildingSortGroup_" + Item.SortGroup ) + colorPrefix + Item.Name + ColorMath.GrayString + " (" + ParentNode.Buildings[Item.Type] + ") " + ColorMath.WhiteString
                        + string.Format( Language.Current.GetValue( "DispatchDurationDropdownSuffix" ), duration.ToString( "0.##" ) );
                }
        }
		// Other contract types skip the count and the duration.
		return Language.Current.GetValue( "BuildingSortGroup_" + Item.SortGroup ) + colorPrefix + Item.Name;
    }

    /// <summary>
    /// Decides whether a building type appears in the dropdown at all. Contract types the switch
    /// does not name show every building.
    /// </summary>
    public bool GetIsBuildingTypeSelectionValidForDisplay( MetaMapNode ParentNode, NodeBuildingTypeData Item ) {
        switch( BaseType ) {
            case ContractType.HireSaboteurs: {
                    // Sabotage needs at least one such building on the planet and a type flagged
                    // as sabotageable.
                    if ( ParentNode.Buildings[Item.Type] <= 0 ) return false;
                    if ( !Item.CanBeSabotaged ) return false;
                }
                break;
            case ContractType.PropertyDevelopment_NotPlayerOwned:
            case ContractType.PropertyDevelopment_PlayerOwned: {
                    if ( Item.NotEligibleForPlayerInitiatedPaidConstruction ) return false;
                    //note: we pass in false false true here so that for already-existing buildings, they will still show
                    if ( !Item.GetIsValidFor( ParentNode, false, false, true ) ) return false;
                    // The attitude array is indexed by the owner's race type cast to int. Any
                    // negative monthly change for that race hides the building.
                    if ( Item.AttitudeChangesMonthlyForNonOwnerRaces[(int)ParentNode.Owner.Type] < 0 ) return false; //don't build things that make folks unhappy
                    
                    return true;
                }
        }
        // Contract types not named above impose no display rule.
        return true;
    }

    /// <summary>
    /// Lists the reasons a chosen building cannot be ordered right now. Other contract types always
    /// get an empty list.
    /// </summary>
    public List<AbilityUseResultType> GetIsBuildingTypeSelectionValidForExecution( MetaMapNode ParentNode, NodeBuildingTypeData Item ) {
        List<AbilityUseResultType> list = tempStatic_GetIsSelectionValidForExecution;
        list.Clear();
        switch( BaseType ) {
			case ContractType.PropertyDevelopment_NotPlayerOwned: {
					// Existing partial progress on this building skips the resource test. Example:
					// progress 0, stock 50 and a cost of 100 adds the reason, but any progress
					// above 0 adds nothing.
					if ( ParentNode.PartialConstructionDispatchProgress[Item.Type] <= 0
                         && ParentNode.GetStoredResourceAmount( Item.ResourceTypeRequiredForPaidConstruction ) < Item.ResourceCountRequiredForPaidConstruction_Player ) {
                        // The two PropertyDevelopment branches run the same planet-stock test and
                        // differ only in the reason code they add.
                        list.Add( AbilityUseResultType.CV_InsufficientPlanetResourceForThatChoice );
                    }
                }
                break;
            case ContractType.PropertyDevelopment_PlayerOwned: {
					if ( ParentNode.PartialConstructionDispatchProgress[Item.Type] <= 0
                         && ParentNode.GetStoredResourceAmount( Item.ResourceTypeRequiredForPaidConstruction ) < Item.ResourceCountRequiredForPaidConstruction_Player ) {
                        list.Add( AbilityUseResultType.CV_InsufficientCentralPlayerResourceForThatChoice );
                    }
                }
                break;
        }
        return list;
    }

    /// <summary>
    /// Lists the reasons a chosen tech cannot be started. Each research contract passes a different
    /// TechResearchKind to the same check.
    /// </summary>
    public List<AbilityUseResultType> GetIsTechSelectionValidForExecution( MetaMapNode ParentNode, TechTypeData Item ) {
        List<AbilityUseResultType> list = tempStatic_GetIsSelectionValidForExecution;
        list.Clear();
        switch( BaseType ) {
            case ContractType.RaidPlanetForTechnology: {
                    // A raid fails only when the player lacks the tech's prerequisites. The owning
                    // race's state is not consulted.
                    if ( !Item.GetDoesPlayerHavePrerequisites() ) list.Add( AbilityUseResultType.CV_TechMissingPrerequisite_Player );
                }
                break;
            case ContractType.CooperativeResearchTechnology: {
                    // The reasons from CheckForInvalidatingReasonsForDirectResearchBy are copied
                    // into the shared list, so they survive its next use only until the next
                    // clear.
                    list.AddRange( Item.CheckForInvalidatingReasonsForDirectResearchBy( ParentNode.Owner.State, false, TechResearchKind.RaceAndPlayer, false ) );
                }
                break;
            case ContractType.PersonalResearchTechnology_BlackMarket:
            case ContractType.PersonalResearchTechnology_AtMyPlanet: {
                    list.AddRange( Item.CheckForInvalidatingReasonsForDirectResearchBy( ParentNode.Owner.State, false, TechResearchKind.PlayerAlone, false ) );
                }
                break;
            case ContractType.LearnTechnologyFromRace: {
                    list.AddRange( Item.CheckForInvalidatingReasonsForDirectResearchBy( ParentNode.Owner.State, false, TechResearchKind.PlayerLearningFromRace, false ) );
                }
                break;
        }
        return list;
    }

    /// <summary>
    /// Filters which techs a contract's dropdown lists, using the planet owner's race state and,
    /// for sharing, an optional second race.
    /// </summary>
    public bool GetIsTechSelectionValidForDisplay( MetaMapNode ParentNode, RaceType RelatedFirstRace, TechTypeData Item ) {
        RaceState ownerState = ParentNode.Owner.State;
        switch( BaseType ) {
            // Sharing needs the owner to have researched the tech. When RelatedFirstRace is None,
            // the gift check against the other race is skipped.
            case ContractType.Skylaxian_ShareTechWithOtherRace: {
                    if ( !ownerState.ResearchedTechs[Item.Type] ) return false;
                    if ( RelatedFirstRace != RaceType.None ) {
                        RaceState otherState = RelatedFirstRace.GetData().State;
                        if ( !ownerState.GetCanGiftTech( Item.Type, otherState ) ) return false;
                    }
                }
                break;
            case ContractType.RaidPlanetForTechnology: {
                    if ( !ownerState.ResearchedTechs[Item.Type] ) return false;
                    // Techs the player already holds are hidden, since raiding them gains nothing.
                    if ( World.Instance.PlayerTechs[Item.Type] ) return false;
                }
                break;
            case ContractType.GiftTechnology: {
                    if ( !ownerState.GetCanPlayerGift( Item.Type ) ) return false;
                }
                break;
            case ContractType.ResearchSpecificTechnology: {
                    // This is the only display check that passes true as the last argument. Any
                    // returned reason at all hides the tech.
                    if ( ParentNode.Owner.State.ResearchedTechs[Item.Type] ) return false;
                    if ( Item.CheckForInvalidatingReasonsForDirectResearchBy( ParentNode.Owner.State, false, TechResearchKind.RaceAndPlayer, true ).Count > 0 ) return false;
                }
                break;
            case ContractType.CooperativeResearchTechnology: {
                    if ( World.Instance.PlayerTechs[Item.Type] ) return false;
                    if ( ownerState.ResearchedTechs[Item.Type] ) return false;
                    // Unlike ResearchSpecificTechnology, the reasons go through
                    // CheckForBlockingReasons instead of a count test, so the reasons that check
                    // passes over leave the tech visible.
                    if ( CheckForBlockingReasons( Item.CheckForInvalidatingReasonsForDirectResearchBy( ParentNode.Owner.State, false, TechResearchKind.RaceAndPlayer, false ) ) ) return false;
                }
                break;
            case ContractType.PersonalResearchTechnology_BlackMarket:
            case ContractType.PersonalResearchTechnology_AtMyPlanet: {
                    if ( World.Instance.PlayerTechs[Item.Type] ) return false;
                    if ( CheckForBlockingReasons( Item.CheckForInvalidatingReasonsForDirectResearchBy( ParentNode.Owner.State, false, TechResearchKind.PlayerAlone, false ) ) ) return false;
                }
                break;
            case ContractType.LearnTechnologyFromRace: {
                    if ( World.Instance.PlayerTechs[Item.Type] ) return false;
                    // Learning from a race needs that race to already know the tech while the
                    // player does not.
                    if ( !ownerState.ResearchedTechs[Item.Type] ) return false;
                    if ( CheckForBlockingReasons( Item.CheckForInvalidatingReasonsForDirectResearchBy( ParentNode.Owner.State, false, TechResearchKind.PlayerLearningFromRace, false ) ) ) return false;
                }
                break;
        }
        return true;
    }

    /// <summary>
    /// Lists the reasons an outpost type cannot be ordered. The resource and cap tests are
    /// independent, so both reasons can appear together.
    /// </summary>
    public List<AbilityUseResultType> GetIsNodeTypeSelectionValidForExecution( MetaMapNode ParentNode, MetaMapNodeTypeData Item ) {
        List<AbilityUseResultType> list = tempStatic_GetIsSelectionValidForExecution;
        list.Clear();
        switch ( BaseType ) {
            case ContractType.CooperativeSpaceOutpostDevelopment: {
                    // Progress here comes from the race's per-outpost-type record, not the
                    // planet's building progress. Any progress above 0 skips the resource test.
                    if ( ParentNode.Owner.State.PartialOutpostDispatchProgress[Item.Type] <= 0
                         && ParentNode.GetStoredResourceAmount( Item.ResourceTypeRequiredForPaidConstruction ) < Item.ResourceCountRequiredForPaidConstruction_Player ) {
                        list.Add( AbilityUseResultType.CV_InsufficientPlanetResourceForThatChoice );
                    }
                    // The race must be strictly below its cap. Example: 3 current against a max of
                    // 3 adds CV_RaceIsAlreadyAtMaxOutposts.
                    if ( !(ParentNode.Owner.State.GetCurrentNumberOfOutpostType( Item.Type ) < ParentNode.Owner.State.GetMaxNumberOfOutpostType( Item.Type ) ) ) {
                        list.Add(AbilityUseResultType.CV_RaceIsAlreadyAtMaxOutposts);
                    }
                }
                break;
            // The black-market path checks only the outpost cap, not stored resources.
            case ContractType.PersonalSpaceOutpostDevelopment_BlackMarket: {
                    if ( !( ParentNode.Owner.State.GetCurrentNumberOfOutpostType( Item.Type ) < ParentNode.Owner.State.GetMaxNumberOfOutpostType( Item.Type ) ) ) {
                        list.Add( AbilityUseResultType.CV_RaceIsAlreadyAtMaxOutposts );
                    }
                }
                break;
            case ContractType.PersonalSpaceOutpostDevelopment_AtMyPlanet: {
                    if ( ParentNode.Owner.State.PartialOutpostDispatchProgress[Item.Type] <= 0
                         && ParentNode.GetStoredResourceAmount( Item.ResourceTypeRequiredForPaidConstruction ) < Item.ResourceCountRequiredForPaidConstruction_Player ) {
                        // Same planet-stock test as the cooperative branch, but it reports the
                        // central-player reason code.
                        list.Add( AbilityUseResultType.CV_InsufficientCentralPlayerResourceForThatChoice );
                    }
                    if ( !( ParentNode.Owner.State.GetCurrentNumberOfOutpostType( Item.Type ) < ParentNode.Owner.State.GetMaxNumberOfOutpostType( Item.Type ) ) ) {
                        list.Add( AbilityUseResultType.CV_RaceIsAlreadyAtMaxOutposts );
                    }
                }
                break;
		}
        return list;
    }

    /// <summary>
    /// Limits which outpost types appear. Contract types the switch does not name show every node
    /// type.
    /// </summary>
    public bool GetIsNodeTypeSelectionValidForDisplay( MetaMapNode ParentNode, MetaMapNodeTypeData Item ) {
		switch( BaseType ) {
			case ContractType.CooperativeSpaceOutpostDevelopment:
			case ContractType.PersonalSpaceOutpostDevelopment_AtMyPlanet:
				// Cooperative and at-my-planet development offer military, science and
				// manufacturing outposts only.
				switch( Item.Type ) {
					case MetaMapNodeType.MilitaryOutpost:
					case MetaMapNodeType.ScienceOutpost:
					case MetaMapNodeType.ManufacturingOutpost:
						return true;
					default: //anything else should not be shown 
						return false;
				}
            // The black market leaves out military outposts and offers only science and
            // manufacturing.
            case ContractType.PersonalSpaceOutpostDevelopment_BlackMarket: {
                    switch (Item.Type)
                    {
                        case MetaMapNodeType.ScienceOutpost:
                        case MetaMapNodeType.ManufacturingOutpost:
                            return true;
                        default: //anything else should not be shown 
                            return false;
                    }
                }
        }
		return true;
    }

    #endregion

    #region GetIsSelectionValidForDisplay

    /// <summary>
    /// Hides raw resources below fixed thresholds. Example: a planet storing 799 of a resource is
    /// not offered for a trader-convoy raid, while 800 is.
    /// </summary>
    public bool GetIsResourceSelectionValidForDisplay( MetaMapNode ParentNode, PlanetRawResourceTypeData Item ) {
		switch( BaseType ) {
			case ContractType.HireSaboteursAgainstMoonColony: {
					if ( ParentNode.ColonizedMoonsForResources[Item.Type] <= 0 ) return false;
				}
                break;
			case ContractType.RaidTraderConvoy: {
					if ( ParentNode.GetStoredResourceAmount( Item.Type ) < 800 ) return false;
                }
				break;
            case ContractType.GiftRawResources:
            case ContractType.SellRawResources: {
					// These two thresholds read the player's cargo, not the planet's stock.
					if ( World.Instance.PlayerResourceCargo[Item.Type] < 100 ) return false;
                }
                break;
			case ContractType.MineUncolonizedMoon_NotPlayerOwned:
			case ContractType.MineUncolonizedMoon_AtMyPlanet: {
					// Mining needs the planet to generate at least 200 of the resource per month.
					if ( ParentNode.ResourceGenerationPerMonth[Item.Type] < 200 ) return false;
                }
				break;
		}

		return true; //no special rules by default
	}

	/// <summary>
	/// Despite the name, returns the shared reason list. An empty list means the target planet may
	/// be chosen.
	/// </summary>
	public List<AbilityUseResultType> GetIsPlanetSelectionValidForDisplay( MetaMapNode ParentNode, MetaMapNode planet ) {
        List<AbilityUseResultType> list = tempStatic_GetIsSelectionValidForExecution;
        list.Clear();
        bool reverseMod = false;

        // Both null guards return a single reason before any Owner access, so the later code can
        // assume both nodes exist.
        if ( ParentNode == null ) { //no parent node
            list.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
            return list;
        }

        if ( planet == null ) { //the planet wasn't found, somehow?!?
            list.Add ( AbilityUseResultType.CV_UnspecifiedBlocking );
            return list;
        }

        // The spacefaring reason is added first and the switch still runs, so a planet can carry
        // several reasons at once.
        if( !planet.Owner.State.IsSpacefaring ) //always applies
            list.Add( AbilityUseResultType.CV_RequiresSpacefaring );

		switch( BaseType ) {

            #region trade routes
            case ContractType.Skylaxian_BrokerTradeRoute: {
					// Owners are compared by reference here. Obscura-invaded races and destroyed
					// planets add a further reason.
					if ( ParentNode.Owner == planet.Owner ) list.Add( AbilityUseResultType.CV_UnspecifiedBlocking );
					if ( planet.Owner.State.IsObscuraInvadedRace || planet.TypeData.IsDestroyedPlanet ) list.Add( AbilityUseResultType.CV_UnspecifiedBlocking );

					// The trade-route rules come from GetMayFormTradeRouteWith, and its reasons
					// are appended after the checks above.
					list.AddRange( ParentNode.GetMayFormTradeRouteWith( planet ) );
				}
				break;
            case ContractType.Skylaxian_BreakOffTradeRoute: {
					if ( !ParentNode.GetMayBreakTradeRouteWith( planet ) ) list.Add( AbilityUseResultType.CV_UnspecifiedBlocking );
				}
				break;
            case ContractType.Skylaxian_EliminateTariffAgainstPlanet: {
					if ( !ParentNode.GetMayLiftTariffAgainst( planet ) ) list.Add( AbilityUseResultType.CV_UnspecifiedBlocking );
				}
				break;
			case ContractType.Skylaxian_ImposeTariffAgainstPlanet: {
					if ( !ParentNode.GetMayAddTariffAgainst( planet ) ) list.Add( AbilityUseResultType.CV_UnspecifiedBlocking );
				}
				break;
			case ContractType.DumpToxicWasteOnPlanet: {
					if ( planet.Owner == ParentNode.Owner ) list.Add( AbilityUseResultType.CV_UnspecifiedBlocking );
					// A race with no alliance never counts as sharing one with the contract's
					// owner.
					if ( planet.Owner.State.CurrentAlliance != AllianceType.None //value-checked, rather than reference-checked
                         && planet.Owner.State.CurrentAlliance == ParentNode.Owner.State.CurrentAlliance ) {
                        list.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
                    }
                }
                break;
			case ContractType.BoostTradeFleetsBetweenPlanets: {
					bool anyFound = false;
					// Looks for a route whose tripled rate is not running. Break stops at the
					// first one found. A planet with no routes, or with every route already
					// tripled, leaves anyFound false and is blocked.
					planet.DoForTradeRoutes( delegate( TradeRoute Route, MetaMapNode other, PlanetRawResourceType dummy1, PlanetRawResourceType dummy2 ) {
						if ( Route.RateTripledForXMonths > 0 ) return ProcessorDelegateReturnType.Continue; //there's already one in play
                        anyFound = true;
                        return ProcessorDelegateReturnType.Break;
					} );
                    if ( !anyFound ) list.Add( AbilityUseResultType.CV_UnspecifiedBlocking );
				}
                break;
            #endregion
            #region colonizing and density
            case ContractType.AidOtherPlanetInColonizingMoon: {
					// This check compares the owners' race types, while most other cases compare
					// the Owner objects.
					if ( planet.Owner.Type == ParentNode.Owner.Type ) list.Add( AbilityUseResultType.CV_UnspecifiedBlocking );
					if ( planet.Stockpile[ StockpileItemType.UncolonizedMoons ] <= 0 ) list.Add( AbilityUseResultType.CV_UnspecifiedBlocking );
				}
				break;
			case ContractType.PacifyDistantAFADemonstrators: {
					if ( planet.Owner == ParentNode.Owner ) list.Add( AbilityUseResultType.CV_UnspecifiedBlocking );
					// Pacifying is blocked only when both stockpiles are 0 or less. Either
					// insurgents or demonstrators alone are enough.
					if ( planet.Stockpile[ StockpileItemType.AntiFederationInsurgents ] <= 0 &&
						 planet.Stockpile[ StockpileItemType.AntiFederationDemonstrators ] <= 0 ) list.Add( AbilityUseResultType.CV_UnspecifiedBlocking );
                }
                break;
            #endregion

            #region destructive
            // All six sabotage contracts share one rule: the target must belong to a different
            // owner and not share a non-None alliance with this owner.
            case ContractType.UseSpyProbesToEcologicallyDamagePlanet:
            case ContractType.UseSpyProbesToUnderminePlanetEconomy:
            case ContractType.UseSpyProbesToPoisonPopulation:
            case ContractType.UseSpyProbesToDisruptShipbuilding:
            case ContractType.UndermineRivalEconomy:
            case ContractType.UseSpyProbesToCausePlanetaryUnrest: {
					if ( planet.Owner == ParentNode.Owner ) list.Add( AbilityUseResultType.CV_UnspecifiedBlocking );
					if ( planet.Owner.State.CurrentAlliance != AllianceType.None //value-checked, rather than reference-checked
                         && planet.Owner.State.CurrentAlliance == ParentNode.Owner.State.CurrentAlliance ) {
                        list.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
                    }
                }
                break;
            case ContractType.LaunchPlanetcrackerAtPlanet: {
					if ( planet.Owner == ParentNode.Owner ) list.Add( AbilityUseResultType.CV_UnspecifiedBlocking );
					if ( planet.Owner.State.CurrentAlliance != AllianceType.None //value-checked, rather than reference-checked
                         && planet.Owner.State.CurrentAlliance == ParentNode.Owner.State.CurrentAlliance ) {
                        list.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
                    }
                }
                break;
            case ContractType.DeployTerraformingKit: {
                    // A compatibility of 4 or more blocks the kit, but the building loop below
                    // still runs.
                    if( planet.Owner.State.GetCompatibilityFor( planet ) >= 4 ) list.Add( AbilityUseResultType.CV_UnspecifiedBlocking );
                    NodeBuildingType typeCanBeBuilt = planet.Owner.TerraformingKit;
                    // Walks building types from SolarShield up to, but not including, Length.
                    // Types declared before SolarShield are never examined.
                    for( NodeBuildingType t = NodeBuildingType.SolarShield; t < NodeBuildingType.Length; t++ ) {
                        NodeBuildingTypeData dataForBuilding = t.GetData();
                        if( dataForBuilding.IsTerraformingKit == false ) continue; //only care about terraforming kits
                        if( planet.Buildings[t] <= 0 ) continue; //only care about the ones we possess
                        // A kit already present 10 or more times blocks the choice. Break stops
                        // the loop, so the loop adds at most one reason.
                        if ( planet.Buildings[t] >= 10 ) {
                            list.Add( AbilityUseResultType.CV_UnspecifiedBlocking ); //already at max
                            break;
                        }
                        // Any kit the planet already holds that differs from the owner's
                        // TerraformingKit blocks it. Example: 3 of another kit on the planet
                        // blocks deployment.
                        if ( t != typeCanBeBuilt ) {
                            list.Add( AbilityUseResultType.CV_UnspecifiedBlocking ); //not compatible
                            break;
                        }
                    }

                }
                break;
            #endregion

        }

        // Writes the planet's name, the reason count and each reason to the debug log, one per
        // line, only when reverseMod is true.
        if ( reverseMod ) { //debug logging
            ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
            buffer.Add( "GetIsPlanetSelectionValidForDisplay:" + planet.IndividualName + ":" + list.Count );
            for( int i = 0; i < list.Count; i++ )
                buffer.Add( "\n" ).Add( list[i].ToString() );
            ZenmevelDebugging.ZenmevelDebugLog( buffer.ToString() );
        }
        // The returned object is the shared list, so the next selection check clears it.
        return list;
	}

    #endregion
}
