/*
 * Advances a dockable map node through one simulation step and computes the construction-speed
 * multipliers that this step and the interface both read. The step method first fixes ownership,
 * then returns early for non-dockable or market nodes. It then runs, in order: defense-armada and
 * armada-improvement timers, personnel-transport stockpiling, building projects, Acutian industry,
 * the shared map-movement animation, the current event, decorations and reserve squadrons. Each
 * timer counts down by a step-scaled multiplier and restarts or clears on reaching zero. Any
 * finished building sets a flag, so the owner's per-cycle values and hull multipliers are
 * recalculated once at the end.
 */
using System;

public partial class MetaMapNode
  {
    #region DoNodeStepLogic_PlanetsAndOutposts

    /// <summary>
    /// All countdowns here scale with effectiveDeltaTime. IsFirstLoop only gates the decoration
    /// animation, so calls with it false still run every timer.
    /// </summary>
    public void DoNodeStepLogic_PlanetsAndOutposts(float effectiveDeltaTime, bool IsFirstLoop)
    {
        // A player-owned node left without an owner race falls back to Acutian ownership before
        // any owner-dependent check below reads Owner.State.
        if (this.GetIsPlayerOwned(true) && this.Owner.Type == RaceType.None)
            this.Owner = RaceType.Acutian.GetData();

        // In Betrayal mode, a node flagged as base player-owned is handed to the player's race
        // once. Clearing the flag stops the handover from repeating on later steps.
        if ( World.Instance.GameMode == GameModeType.Betrayal_EXP1 )
        {
            if ( this.BaseIsPlayerOwned )
            {
                this.Owner = World.Instance.PlayerRace.GetData();
                this.BaseIsPlayerOwned = false;
            }
        }

        // The ownership fixes above run for every node; only non-market dockable nodes continue
        // past these two returns.
        if (!this.TypeData.IsDockableNode) return;
        
        if (this.TypeData.IsMarketDockable) return;

        Boolean needToRecalculateHulls = false;

        // An unowned destroyed planet is claimed by the owner of the nearest owned, spacefaring
        // planet. Distance ties keep the first planet visited, because the test is strictly
        // greater-than; no candidate leaves it unowned.
        if (this.TypeData.IsDestroyedPlanet && this.Owner.Type == RaceType.None)
        {
            //see if someone is now closest
            MetaMapNode bestPlanet = null;
            Int32 bestDistance = -1;
            World.Instance.DoForPlanets(delegate(MetaMapNode planet)
            {
                if (planet.Owner.Type == RaceType.None)
                    return;
                if (planet.Owner.State.IsNotSpacefaring)
                    return;
                Int32 dist = this.GetDistanceTo(planet, false);
                if (bestPlanet == null || bestDistance > dist)
                {
                    bestPlanet = planet;
                    bestDistance = dist;
                }
            });
            if (bestPlanet != null)
                this.SwitchOwnerTo(bestPlanet.Owner.Type);
        }

        // Armada work needs a positive multiplier, a spacefaring owner and permission to
        // reinforce. A blocked node gets 0 here and skips the whole block.
        Single defenseShipConstructionMultiplier = this.GetDefenseShipConstructionMultiplier(false);
        if (defenseShipConstructionMultiplier > 0 && this.Owner.State.IsSpacefaring && this.GetMayBeReinforced(false))
        {
            // Unlike building construction, this multiplier is not divided into solar months; it
            // is raw step time times the defense multiplier.
            Double multiplier = effectiveDeltaTime;
            multiplier *= defenseShipConstructionMultiplier;
            // Dividing the budget share by 0.2 makes a 20% allocation the neutral rate. For
            // example, 10% gives half speed and 40% gives double speed.
            Double doubleAImultiplier = multiplier * (this.GetEffectiveBudgetPercentage(PlanetaryBudgetCategory.ArmadaImprovement) / 0.2f);
            if (doubleAImultiplier > 0)
            {
                // The improvement fires only when a running timer crosses zero. A timer that was
                // already at or below zero is just restarted below, without an improvement.
                if (this.ArmadaImprovementMonthsRemaining > 0)
                {
                    this.ArmadaImprovementMonthsRemaining -= (Single)doubleAImultiplier;
                    if (this.ArmadaImprovementMonthsRemaining <= 0)
                    {
                        this.DoArmadaImprovement();
                    }
                }
                if (this.ArmadaImprovementMonthsRemaining <= 0)
                {
                    // Every restart sets both remaining and total to 50, so progress displays read
                    // total minus remaining. The clamp below keeps the remaining value from ever
                    // exceeding that total.
                    this.ArmadaImprovementMonthsRemaining = 50f;
                    this.ArmadaImprovementMonthsTotalMonthsRequired = this.ArmadaImprovementMonthsRemaining;
                }
                if (this.ArmadaImprovementMonthsRemaining > 50f)
                    this.ArmadaImprovementMonthsRemaining = 50f;
            }

            // Logging is limited to the node currently hovered on the map, so only one node writes
            // to the shared buffer per step.
            Boolean loggingArmadaConstruction = Configuration.GetShouldLog(LoggingType.ArmadaConstruction) && this == Game.Instance.MetaMapNodeBeingHoveredOver_DockableOnly;
            if (loggingArmadaConstruction)
            {
                loggingBuffer.Clear();
                loggingBuffer.Add("Regular-Economy Armada Construction for ").Add(this.IndividualName);
            }

            Double rawArmadaConstructionMultiplier = multiplier * (this.GetEffectiveBudgetPercentage(PlanetaryBudgetCategory.ArmadaConstruction) / 0.2f);
            if (loggingArmadaConstruction)
            {
                loggingBuffer.Add(Environment.NewLine).Add("multiplier *= ( this.GetEffectiveBudgetPercentage( PlanetaryBudgetCategory.ArmadaConstruction ) / 0.2f ) = ").Add(rawArmadaConstructionMultiplier.ToString());
            }
            if (rawArmadaConstructionMultiplier > 0)
            {
                if (this.ArmadaConstructionMonthsRemaining > 0)
                {
                    if (loggingArmadaConstruction)
                    {
                        loggingBuffer.Add(Environment.NewLine).Add("for reference, original ArmadaConstructionMonthsTotalMonthsRequired: ").Add(this.ArmadaConstructionMonthsRemaining.ToString());
                    }
                    // Like armada improvement, this subtracts the budget-scaled multiplier, which
                    // already includes effectiveDeltaTime. For example, a step of 0.5, a construction
                    // multiplier of 1 and a 20% budget give 0.5 * 1 * 1 = 0.5 months per step.
                    this.ArmadaConstructionMonthsRemaining -= (Single)rawArmadaConstructionMultiplier;
                    if (this.ArmadaConstructionMonthsRemaining <= 0)
                    {
                        // On completion the owner builds a new defense armada if its race may have
                        // more. Otherwise the finished cycle is spent on an armada improvement
                        // instead. Either way, the timer restarts at 225 below.
                        Boolean shouldMakeNewArmada = this.Owner.State.GetMayBuildMoreArmadas();
                        if (shouldMakeNewArmada)
                        {
                            Armada newArmada = this.Owner.State.CreateNewRaceArmada();
                            this.AddDefenseArmada(newArmada);
                            // Adding an armada marks the owner race for a fleet-priority
                            // recalculation rather than doing it here.
                            this.Owner.State.WantsFleetPriorityRecalculation = true;
                        }
                        else
                        {
                            this.DoArmadaImprovement();
                        }
                    }
                }
                if (this.ArmadaConstructionMonthsRemaining <= 0)
                {
                    // With the 0.5-per-step rate from the example above, a restarted 225-month
                    // cycle takes 450 steps to finish.
                    this.ArmadaConstructionMonthsRemaining = 225f;
                    this.ArmadaConstructionMonthsTotalMonthsRequired = this.ArmadaConstructionMonthsRemaining;
                }
                if (this.ArmadaConstructionMonthsRemaining > 225f)
                    this.ArmadaConstructionMonthsRemaining = 225f;
            }
            if (loggingArmadaConstruction)
            {
                ZenmevelDebugging.ZenmevelDebugLog(loggingBuffer.ToString());
                loggingBuffer.Clear();
            }
        }

        Single constructPTs = this.GetEffectiveBudgetPercentage(PlanetaryBudgetCategory.PersonnelTransportConstruction);
        if (constructPTs > 0)
        {
            // At a 20% budget, the per-step gain is 4 * 0.2 * 0.1 / 20 = 0.004 times
            // effectiveDeltaTime.
            Double currStockpilePTAdd = 4 * this.GetEffectiveBudgetPercentage(PlanetaryBudgetCategory.PersonnelTransportConstruction) * 0.1f;
            currStockpilePTAdd /= 20;
            currStockpilePTAdd *= effectiveDeltaTime;
            if (this.Stockpile[StockpileItemType.PersonnelTransports] > 40) //we gradually dwindle away if we have more than the desired minimum of PTs
            {
                // The gain is divided by stock / 40. For example, at 80 transports it is halved
                // and at 120 it is cut to a third, while at or below 40 it is unchanged.
                currStockpilePTAdd /= (this.Stockpile[StockpileItemType.PersonnelTransports] / 40);
            }
            this.Stockpile[StockpileItemType.PersonnelTransports] = (Single)(this.Stockpile[StockpileItemType.PersonnelTransports] + currStockpilePTAdd);
        }


        // Building construction runs only on major dockable nodes whose owner is not a
        // non-independent, betrayal-controlled race.
        if (this.TypeData.IsMajorDockableNode && !this.Owner.State.GetIsNonIndepdendentBetrayalControlledRace() )
        {
            // Building logging is limited to the node where the home fleet is docked.
            Boolean loggingBuildingConstruction = Configuration.GetShouldLog(LoggingType.BuildingConstruction) &&
                                                  this == World.Instance.GetHomeFleetDockedNode(false, false);
            if ( loggingBuildingConstruction )
            {
            loggingBuffer.Clear();
            loggingBuffer.Add("Regular-Economy Building Construction for ").Add(this.IndividualName);
            }
           
            // A queued normal project that no longer passes its validity check is cancelled before
            // any progress is applied, so it can never complete.
            if ( this.NormalConstructionProjectType != NodeBuildingType.None &&
                !NodeBuildingTypeExtensionMethods.GetData( this.NormalConstructionProjectType ).GetIsValidFor( this, true, false, false ) )
            {
                if ( loggingBuildingConstruction )
                {
                  loggingBuffer.Add( Environment.NewLine ).Add("cancelling now-invalid normal-project construction of " ).Add( this.NormalConstructionProjectType.ToString() );
                }
              
                this.NormalConstructionProjectType = NodeBuildingType.None;
                this.NormalConstructionProjectMonthsRemaining = 0;
            }
            
            // This converts the step into solar months.
            Double multiplier = effectiveDeltaTime / (double)Configuration.SECONDS_PER_SOLAR_MONTH;
            if ( loggingBuildingConstruction )
            {
              loggingBuffer.Add( Environment.NewLine ).Add("multiplier = effectiveDeltaTime / Configuration.SECONDS_PER_SOLAR_MONTH = " ).Add(multiplier.ToString());
            }
            
            // GetBuildingConstructionMultiplier floors its result at 0.001, so this factor never
            // zeroes progress; only a zero budget or a zero step stops it.
            multiplier *= this.GetBuildingConstructionMultiplier(false);
            if ( loggingBuildingConstruction )
            {
              loggingBuffer.Add( Environment.NewLine ).Add("multiplier *= this.Owner.State.GetQuarterCompatibilityFor( RCIBarType.Economic, this ) = " ).Add(multiplier.ToString());
            }
            
            // This budget-scaled rate drives both the normal and the extra project below.
            Double regularProjectMultiplier = multiplier * (this.GetEffectiveBudgetPercentage(PlanetaryBudgetCategory.BuildingConstruction) / 0.2f);
            if ( loggingBuildingConstruction )
            {
              loggingBuffer.Add( Environment.NewLine ).Add("multiplier *= ( this.GetEffectiveBudgetPercentage( PlanetaryBudgetCategory.BuildingConstruction ) / 0.2f ) = ").Add(regularProjectMultiplier.ToString());
            }
            if (regularProjectMultiplier > 0)
            {
                if (this.NormalConstructionProjectMonthsRemaining > 0)
                {
                    this.NormalConstructionProjectMonthsRemaining -= (Single)regularProjectMultiplier;

                    // A completed normal project adds one building of its type and clears itself.
                    // No replacement is picked in this method, so the slot stays empty until
                    // something else assigns one.
                    if (this.NormalConstructionProjectMonthsRemaining <= 0 &&
                        this.NormalConstructionProjectType != NodeBuildingType.None)
                    {
                        this.Buildings[this.NormalConstructionProjectType]++;
                        needToRecalculateHulls = true;
                    }
                    if ( this.NormalConstructionProjectMonthsRemaining <= 0 )
                    {
                    this.NormalConstructionProjectType = NodeBuildingType.None;
                    this.NormalConstructionProjectMonthsRemaining = 0;
                    }
                }
            }

            if ( this.ExtraConstructionProjectType != NodeBuildingType.None &&
                !NodeBuildingTypeExtensionMethods.GetData( this.ExtraConstructionProjectType ).GetIsValidFor( this, true, false, false ) )
            {
                if ( loggingBuildingConstruction )
                {
                  loggingBuffer.Add( Environment.NewLine ).Add("cancelling now-invalid extra-project construction of " ).Add( this.ExtraConstructionProjectType.ToString() );
                }
                this.ClearExtraConstructionProject();
            }
            
            if (regularProjectMultiplier > 0)
            {
                if (this.ExtraConstructionProjectMonthsRemaining > 0)
                {
                    this.ExtraConstructionProjectMonthsRemaining -= (Single)regularProjectMultiplier;

                    // The extra project rechecks validity at the moment it finishes, so a project
                    // that became invalid in the same step completes without granting a building.
                    if (this.ExtraConstructionProjectMonthsRemaining <= 0 && NodeBuildingTypeExtensionMethods.GetData( this.ExtraConstructionProjectType ).GetIsValidFor( this, true, false, false ) )
                    {
                        this.Buildings[this.ExtraConstructionProjectType]++;
                        needToRecalculateHulls = true;
                    }
                }
                // This also clears an idle extra slot whose timer was already at or below zero,
                // keeping its type, remaining and total fields consistent.
                if (this.ExtraConstructionProjectMonthsRemaining <= 0)
                {
                    this.ClearExtraConstructionProject();
                }
            }

            if ( loggingBuildingConstruction )
            {
                ZenmevelDebugging.ZenmevelDebugLog( loggingBuffer.ToString(), Verbosity.Silent );
            }
            if (this.Owner.Type == RaceType.Acutian && !this.Owner.State.IsBetrayalControlledRace && !this.Owner.State.IsObscuraInvadedRace ) //no need for manufacturing control stuff here
            {
                // Acutian industry uses the same month conversion and construction multiplier but
                // ignores the building budget, so it advances even at zero budget.
                Double acutianmultiplier = effectiveDeltaTime / (double)Configuration.SECONDS_PER_SOLAR_MONTH;
                acutianmultiplier *= this.GetBuildingConstructionMultiplier( false );
                if (acutianmultiplier > 0)
                {
                    if (this.NormalAcutianIndustrialBuildingMonthsRemaining > 0)
                    {
                        this.NormalAcutianIndustrialBuildingMonthsRemaining -= (Single)acutianmultiplier;
                        if (this.NormalAcutianIndustrialBuildingMonthsRemaining <= 0)
                        {
                            this.Buildings[this.NormalAcutianIndustrialBuildingUnderConstruction]++;
                            needToRecalculateHulls = true;
                        }
                    }
                    // When the normal industrial timer is done or idle, the next building is
                    // chosen at once. If none is returned, the timer stays at zero and the pick is
                    // retried on the next step.
                    if (this.NormalAcutianIndustrialBuildingMonthsRemaining <= 0)
                    {
                        this.NormalAcutianIndustrialBuildingUnderConstruction = this.GetAcutianIndustryBuildingToBuild();
                        if (this.NormalAcutianIndustrialBuildingUnderConstruction != NodeBuildingType.None)
                        {
                            // Duration is (1 + industryValue / 3) / 0.05 months. For example, an
                            // industry value of 0 gives 20, and a value of 3 gives 2 / 0.05 = 40.
                            this.NormalAcutianIndustrialBuildingMonthsRemaining = (1+(this.GetAcutianIndustryValue(NodeBuildingTypeExtensionMethods.GetData( this.NormalAcutianIndustrialBuildingUnderConstruction ).RelatedAcutianIndustry) / 3f)) / 0.05f;
                            this.NormalAcutianIndustrialBuildingTotalMonthsRequired = this.NormalAcutianIndustrialBuildingMonthsRemaining;
                        }
                    }
                    // The extra industrial building only counts down and completes here. Once
                    // done, its type is cleared and no new one is assigned.
                    if (this.ExtraAcutianIndustrialBuildingMonthsRemaining > 0)
                    {
                        this.ExtraAcutianIndustrialBuildingMonthsRemaining -= (Single)acutianmultiplier;
                        if (this.ExtraAcutianIndustrialBuildingMonthsRemaining <= 0)
                        {
                            this.Buildings[this.ExtraAcutianIndustrialBuildingUnderConstruction]++;
                            needToRecalculateHulls = true;
                        }
                    }
                    if (this.ExtraAcutianIndustrialBuildingMonthsRemaining <= 0)
                        this.ExtraAcutianIndustrialBuildingUnderConstruction = NodeBuildingType.None;
                }
            }
        }
        
        if (World.Instance.AnimatingMetamapMovement_DistanceRemaining > 0)
        {
            // The world-wide movement animation shrinks by 200 per unit of step time. When it runs
            // out, a pending pause request sets the simulation speed to 0, and the request is
            // cleared either way.
            World.Instance.AnimatingMetamapMovement_DistanceRemaining -= effectiveDeltaTime * 200;
            if (World.Instance.AnimatingMetamapMovement_DistanceRemaining <= 0)
            {
                if (World.Instance.PauseAfterAnimationOfPlayerMovement)
                    World.Instance.SimulationSpeedSetByPlayer = 0;
                World.Instance.PauseAfterAnimationOfPlayerMovement = false;
            }
        }

        if (this.CurrentEvent != null)
        {
            // The event's step logic returns true when the event is over, which ends it here.
            if(this.CurrentEvent.Type.GetData().DoEventStepLogic(this))
                this.EndCurrentEvent(false);
        }

        // Decorations for satellites, defense armadas and allied defenders animate only when
        // IsFirstLoop is true. The armada and allied loops pass the same two values.
        if (IsFirstLoop)
        {
            for (Int32 i = 0; i < this.SatelliteDecorations.Count; i++)
                this.SatelliteDecorations[i].DoDecorationStep(effectiveDeltaTime, 20f, 1.0471976f, true);

            for (Int32 i = 0; i < this.DefenseArmadas.Count; i++)
                this.DefenseArmadas[i].Decoration.DoDecorationStep(effectiveDeltaTime, 30f, 1.5707964f, true);
            
            for (Int32 i = 0; i < this.CurrentlyDefendedByAllies_Armadas.Count; i++)
                this.CurrentlyDefendedByAllies_Armadas[i].Decoration.DoDecorationStep(effectiveDeltaTime, 30f, 1.5707964f, true);
        }

        if (this.Owner.State.IsSpacefaring)
        {
            Single replacementRate = 1;
            
            // Reserves grow by one fifth of effectiveDeltaTime and cap at 25. For example,
            // starting from 0 at a step of 1, the cap is reached after 125 steps.
            this.EmergencyReserveSquadrons += (replacementRate * effectiveDeltaTime) /
                5f; //(0.2 replacement/sec)
            if (this.EmergencyReserveSquadrons > 25f)
                this.EmergencyReserveSquadrons = 25f;
        }


        // Any building completed above changes the owner's values, so the owner race recalculates
        // its per-cycle values and hull and shield multipliers once for all of them.
        if (needToRecalculateHulls)
        {
            this.Owner.State.RecalculatePreCyclePerCycleStuff();
            this.Owner.State.RecalculateHullAndShieldMultipliers(false);
        }
    }

    /// <summary>
    /// Resetting all three fields together lets an empty extra slot be detected by its type or by a
    /// non-positive remaining value.
    /// </summary>
    private void ClearExtraConstructionProject()
    {
        this.ExtraConstructionProjectType = NodeBuildingType.None;
        this.ExtraConstructionProjectMonthsRemaining = 0;
        this.ExtraConstructionProjectTotalMonthsRequired = 0;
    }
    
    /// <summary>
    /// Picks a random buildable building for the normal slot. Its duration is MonthsToBuild_AI /
    /// 0.05, so for example 3 gives 60 months. Nodes of non-independent, betrayal-controlled owners
    /// keep their current slot.
    /// </summary>
    private void PickNewNormalConstructionProject()
    {
        if ( this.Owner.State.GetIsNonIndepdendentBetrayalControlledRace() ) return;
        
        this.NormalConstructionProjectType = this.GetRandomBuildableBuilding( true, false );

        if (this.NormalConstructionProjectType != NodeBuildingType.None)
        {
            this.NormalConstructionProjectMonthsRemaining = this.NormalConstructionProjectType.GetData().MonthsToBuild_AI / 0.05f;
            this.NormalConstructionProjectTotalMonthsRequired = this.NormalConstructionProjectMonthsRemaining;
        }
    }
    #endregion DoNodeStepLogic_PlanetsAndOutposts

    #region CalculateConstructionMultipliersForRendering
    /// <summary>
    /// Checks run in a fixed order, and the first that fails decides the result. When WriteString
    /// is set, that check also stores the localized reason, so only one reason is ever written. A
    /// passing result leaves the stored reason untouched.
    /// </summary>
    public Boolean GetIsDefenseShipProductionCompletelyBlocked(Boolean WriteString)
    {
        if (this.AllShipProductionShutDownForXMonths > 0)
        {
            if (WriteString)
                this.IsDefenseShipProductionCompletelyBlockedReason = string.Format(Language.Current.GetValue("DefenseShipBlocked_AllShipProductionShutDownForXMonths"), this.AllShipProductionShutDownForXMonths);
            return true;
        }
        if (!this.Owner.State.IsSpacefaring)
        {
            if (WriteString)
                this.IsDefenseShipProductionCompletelyBlockedReason = Language.Current.GetValue("DefenseShipBlocked_NotYetSpacefaring");
            return true;
        }
        if (this.GetCountOfActiveModifiersOfType(MetagameModifierType.ShutDownAllFunctions) > 0)
        {
            if (WriteString)
                this.IsDefenseShipProductionCompletelyBlockedReason = Language.Current.GetValue("DefenseShipBlocked_ShutDownAllFunctions");
            return true;
        }
        //no failing checks
        return false;
    }
    
    /// <summary>
    /// The result is the manufacturing multiplier times the public-order impact times the owner's
    /// compatibility, floored at 0.001. For example, 1.5 * 0.8 * 1.2 = 1.44. When WriteString is
    /// set, each factor is appended as a line of BuildingConstructionMultiplierParts.
    /// </summary>
    public Single GetBuildingConstructionMultiplier(Boolean WriteString)
    {
      if ( WriteString )
        this.BuildingConstructionMultiplierParts = "";

      Single retVal;
      
      Single mult = World.Instance.GetManufacturingMultiplier(this.Owner.State.ResearchedTechs, this.Owner.Type, WriteString);
			retVal = mult;
      // This copies the parts text that the manufacturing call just left on World, so it must
      // directly follow that call.
      if ( WriteString )
        this.BuildingConstructionMultiplierParts += World.Instance.ManufacturingMultiplierParts;

      Single publicOrderAdjustment = this.GetRCIImpact( RCIBarType.PublicOrder, RCIImpact.BuildingConstruction );
      if ( publicOrderAdjustment != 1 )
        {
        retVal *= publicOrderAdjustment;
        
        if (WriteString) this.BuildingConstructionMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_HighPublicOrder"), publicOrderAdjustment.ToString("#,##0.##"));
        }
      
      
      mult = this.Owner.State.GetQuarterCompatibilityFor( this );
			retVal *= mult;
      if ( WriteString )
        this.BuildingConstructionMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_RacialCompatibility"), mult.ToString("#,##0.##"));
      
      
			// The floor keeps construction from stalling completely even when public order or
			// compatibility drive the product to zero.
			if (retVal < .001f)
			  retVal = .001f;
			return retVal;
      }
    
    /// <summary>
    /// Blocked production returns exactly 0, before the floor is applied, which lets the step logic
    /// skip armada work entirely. Otherwise the base rate is adjusted in order by additions,
    /// penalties, contract, event and timed local factors, then floored at 0.001.
    /// </summary>
    public Single GetDefenseShipConstructionMultiplier(Boolean WriteString)
    {
        if (WriteString)
            this.DefenseConstructionMultiplierParts = "";

        Single retVal;
        Single mult;
        if (this.GetIsDefenseShipProductionCompletelyBlocked(WriteString))
        {
            if (WriteString)
                this.DefenseConstructionMultiplierParts += this.IsDefenseShipProductionCompletelyBlockedReason;
            //just zero it all out
            return 0;
        }

        // Player-owned nodes use the player's technologies with no race, while other nodes use
        // their owner race's researched technologies.
        if (this.GetIsPlayerOwned(true))
            mult = World.Instance.GetManufacturingMultiplier(World.Instance.PlayerTechs, RaceType.None, WriteString);
        else
            mult = World.Instance.GetManufacturingMultiplier(this.Owner.State.ResearchedTechs, this.Owner.Type, WriteString);
        retVal = mult;
        if (WriteString)
            this.DefenseConstructionMultiplierParts = World.Instance.ManufacturingMultiplierParts;
        if (this.TypeData.DefenseShipSpeedAddition > 0) //not multiplies, though I could do it this way
        {
            mult = this.TypeData.DefenseShipSpeedAddition;
            // For example, a base of 1 with an addition of 0.5 gives 1.5, and every later factor
            // multiplies that sum.
            retVal += mult;
            if (WriteString)
                this.DefenseConstructionMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_DefenseShipSpeedAddition"), mult.ToString("#,##0.##"));
        }

        Single shipProdSpeedChange = 1;
        // Each active penalty modifier halves the rate again, so two of them give 0.25.
        Int32 quarterSpeedCount = this.GetCountOfActiveModifiersOfType(MetagameModifierType.ShipProductionSpeed_Penalty_50);
        for (Int32 i = 0; i < quarterSpeedCount; i++)//(cumulative)
            shipProdSpeedChange *= .5f; //pointless if we check for >1 first, but... extensible
        if (shipProdSpeedChange != 1)
        {
            mult = shipProdSpeedChange;
            retVal *= mult;
            if (WriteString)
                this.DefenseConstructionMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_ShipProductionSpeed_Penalty_50"), mult.ToString("#,##0.##"));
        }
        if (World.Instance.PlayerMustFight_Contract != null &&
            World.Instance.PlayerMustFight_Contract.ParentNode == this)
        {
            // Only the contract whose parent node is this node applies. Armada-construction
            // assistance multiplies by 20. Junk harvesting multiplies by 4 times the player's
            // manufacturing multiplier.
            switch (World.Instance.PlayerMustFight_Contract.TypeData.Type)
            {
                case ContractType.AssistWithArmadaConstruction:
                  mult = 20f;
                    retVal *= mult;
                    if (WriteString)
                        this.DefenseConstructionMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_PlayerDispatch"), mult.ToString("#,##0.##"));
                    break;
                case ContractType.HarvestSpaceJunk_NotPlayerOwned:
                    mult = 4 * World.Instance.GetManufacturingMultiplier(World.Instance.PlayerTechs, RaceType.None, false);
                    retVal *= mult;
                    if (WriteString)
                        this.DefenseConstructionMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_PlayerDispatch"), mult.ToString("#,##0.##"));
                    break;
            }
        }
        // The event's manufacturing factor and the half-effectiveness flag combine into one
        // factor. For example, a factor of 0.8 with the flag set gives 0.4, shown as a single
        // event line.
        if (this.CurrentEvent != null)
        {
            //2 events might potentially stack here, the 50% effect comes in later
            Single adj = this.CurrentEvent.Type.GetData().ManufacturingMultiplier;
            mult = 1;
            if (adj != 1)
            {
                mult *= adj;
            }
            //this only gets found by the hydral GivingUp event, and would otherwise not be checked here, else would force another adj being multiplied in
            //above this.  Never going to see it in any other case, thus an honorable hack  :(
            if (this.CurrentEvent.Type.GetData().MakesOutpostHalfAsEffective)
            {
                mult *= .5f;
            }

            if (mult != 1)
            {
                retVal *= mult;
                if (WriteString) this.DefenseConstructionMultiplierParts +=
                "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_Event"), mult.ToString("#,##0.##"), this.CurrentEvent.Type.GetData().Name);
            }
        }
        // The timed doubling, tripling, halting and quartering factors stack. For example, doubled
        // and quartered together give 0.5.
        if (this.HasDoubledShipConstructionRateForXMonths > 0)
        {
            mult = 2;
            retVal *= mult;
            if (WriteString)
                this.DefenseConstructionMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_LocalMultiplierForMonths"), mult.ToString("#,##0.##"), this.HasDoubledShipConstructionRateForXMonths);
        }
        if (this.HasTripledShipConstructionRateForXMonthsOutOfFearOfHydral > 0)
        {
            mult = 3;
            retVal *= mult;
            if (WriteString)
                this.DefenseConstructionMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_LocalMultiplierForMonthsOutOfFearOfGrowingHydralEmpire"), mult.ToString("#,##0.##"), this.HasTripledShipConstructionRateForXMonthsOutOfFearOfHydral);
        }
        if (this.HasHaltedShipConstructionRateForXMonths > 0)
        {
            mult = 0;
            // A halt multiplies the rate by zero, but the floor below still returns 0.001, not 0.
            retVal *= mult;
            if (WriteString)
                this.DefenseConstructionMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_LocalMultiplierForMonths"), mult.ToString("#,##0.##"), this.HasHaltedShipConstructionRateForXMonths);
        }
        if (this.ShipConstructionSpeedQuarteredForXMonths > 0)
        {
            mult = .25f;
            retVal *= mult;
            if (WriteString)
                this.DefenseConstructionMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_LocalMultiplierForMonths"), mult.ToString("#,##0.##"), this.ShipConstructionSpeedQuarteredForXMonths);
        }
        if (retVal < .001f)
            retVal = .001f;
        return retVal;
    }
    #endregion CalculateConstructionMultipliersForRendering
  }
