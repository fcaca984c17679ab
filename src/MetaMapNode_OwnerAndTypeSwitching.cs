using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


public partial class MetaMapNode {

    /// <summary>
    /// Changes the owner in place. Statistics are recorded only when the owner really changes to a
    /// real race, but the dispatch, cleanup and ownership steps run on every call, including the
    /// RaceType.None call made by DoPreTypeSwitchStateClear.
    /// </summary>
    public void SwitchOwnerTo( RaceType NewOwnerType ) {
        //This is the function that a planet calls when it's being invaded and switches hands, without the whole planet blowing up. 
        RaceTypeData oldOwner = Owner;

        // A release to RaceType.None or a reassignment to the same race records no takeover
        // statistics.
        if (NewOwnerType != RaceType.None && NewOwnerType != oldOwner.Type) {
            // Major dockable nodes feed the planet counters; every other node feeds the outpost
            // counters.
            if (this.TypeData.IsMajorDockableNode) {
                StatisticSet.RecordPlanetTakeover();
                if (oldOwner.Type == World.Instance.PlayerRace)
                    StatisticSet.RecordPlayerLostPlanet();
                // In Invasion_EXP1 mode, a capture by the player's race counts as an Obscura
                // capture.
                if (World.Instance.GameMode == GameModeType.Invasion_EXP1 &&
                    (NewOwnerType == World.Instance.PlayerRace)) {


                    StatisticSet.RecordObscuraCapturedPlanet();

                    // Ownership has not switched yet at this point, so the count excludes this
                    // planet and one is added; e.g. 4 planets owned before the capture records 5.
                    int howManyPlanetsObscuraOwns = World.Instance.PlayerRace.GetData().State.GetNumberOfOwnedPlanets(false);
                    StatisticSet.RecordPlanetsControlledByObscuraCount(howManyPlanetsObscuraOwns + 1);
                }
            } else {
                if (oldOwner.Type == World.Instance.PlayerRace)
                    StatisticSet.RecordPlayerLostOutpost();
                if (World.Instance.GameMode == GameModeType.Invasion_EXP1 &&
                    (NewOwnerType == World.Instance.PlayerRace)) {
                    StatisticSet.RecordObscuraCapturedOutpost();
                }
            }
        }
        // If the player is dispatched to a contract on this node that was not already cancelled,
        // the dispatch is ended as inconclusive after a popup. The flag is set first so this block
        // cannot run twice for the same contract.
        if ( World.Instance.PlayerIsInDispatch &&
            World.Instance.PlayerMustFight_Contract.ParentNode == this &&
            !World.Instance.PlayerMustFight_Contract.DispatchHasBeenCancelled ) {
            Popup.Instance.Show(
                Language.Current.GetValue("DispatchCancelledFromPlanetOwnershipChange_Header"),
                Language.Current.GetValue("DispatchCancelledFromPlanetOwnershipChange_Body"), false, OptOutType.None);
            World.Instance.PlayerMustFight_Contract.DispatchHasBeenCancelled = true;
            World.Instance.PlayerMustFight_Contract.DoCompletionLogic(ContractConclusionType.OverButInconclusive, false, false, ConsequenceType.None);
            // ParentNode is this node here, so this removes the contract from this node's own
            // Contracts list before the world's must-fight state is cleared.
            World.Instance.PlayerMustFight_Contract.ParentNode.Contracts.Remove(World.Instance.PlayerMustFight_Contract);
            World.Instance.ClearMustFightNodeAndContract(false, "(Owner Switch)");
        }
        // Any change of a real planet into a race marked as Obscura-invaded sets the world flag;
        // nothing in this method resets it.
        if ( PlanetTypeData != null && this.PlanetTypeData.Type != PlanetType.None &&
            oldOwner.Type != NewOwnerType &&
            NewOwnerType.GetData().State.IsObscuraInvadedRace )
            World.Instance.HaveObscuraCapturedPlanet = true;
        // Set only when the Evuck homeworld falls; the council is refilled later, after the pirate
        // and notification logic.
        bool mustRepopulateEvuckCouncil = false;
        // For major dockable nodes the per-owner state is reset: covert stockpiles, infected
        // population, construction queues and both Acutian industrial projects are dropped so the
        // new owner starts with nothing in progress.
        if ( this.TypeData.IsMajorDockableNode ) {
            InfluenceChangeFromAcutianBuildingsDestroyed = 0;
            Stockpile[StockpileItemType.Smugglers] = 0;
            Stockpile[StockpileItemType.AntiFederationDemonstrators] = 0;
            Stockpile[StockpileItemType.AntiFederationInsurgents] = 0;
            Stockpile[StockpileItemType.InfectedPopulation] = 0;
            Stockpile[StockpileItemType.PersonnelTransports] = 0;
            ArmadaConstructionMonthsRemaining = 0f;
            ArmadaImprovementMonthsRemaining = 0f;
            NormalConstructionProjectType = NodeBuildingType.None;
            NormalConstructionProjectMonthsRemaining = 0f;
            this.ClearExtraConstructionProject();

            NormalAcutianIndustrialBuildingUnderConstruction = NodeBuildingType.None;
            NormalAcutianIndustrialBuildingMonthsRemaining = 0f;
            NormalAcutianIndustrialBuildingTotalMonthsRequired = 0f;

            ExtraAcutianIndustrialBuildingUnderConstruction = NodeBuildingType.None;
            ExtraAcutianIndustrialBuildingMonthsRemaining = 0f;
            ExtraAcutianIndustrialBuildingTotalMonthsRequired = 0f;

            // Each raw resource keeps one tenth of its store, e.g. 120 becomes 12, and any
            // negative result is clamped to zero.
            for ( PlanetRawResourceType check = PlanetRawResourceType.None ; check < PlanetRawResourceType.Length ; check++ ) {
                this.ResourceStoresInternal[ check ] = this.ResourceStoresInternal[ check ] / 10; //one tenth
                if ( this.ResourceStoresInternal[ check ] < 0 )
                    this.ResourceStoresInternal[ check ] = 0;
            }
            // Leaders tied to the node die with the handover; each death routine runs only when
            // its leader or leader group is present.
            if ( HiveQueen != null  ) DoHiveQueenDeathLogic(false, false);
            if (Spokespeltian != null) DoSpokespeltianDeathLogic();
            if (BoarineRegent != null) DoBoarineRegentDeathLogic(false, false);
            if (BurlustWarlords.Count > 0) DoBurlustWarlordTrioDeathLogic();
            if ( this.AcutianCEOs.Count > 0 ) DoAcutianCEOTrioDeathLogic();
            // A real old owner counts a lost planet, and a real new owner is marked as having
            // taken a planet from it.
            if ( oldOwner.Type != RaceType.None ) {
                oldOwner.State.NumberOfTimesLostAPlanet ++;
                if ( NewOwnerType != RaceType.None ) {
                    NewOwnerType.GetData().State.HasEverTakenPlanetFrom[ oldOwner.Type ] = true;
                }
            }

            // Losing the Evuck homeworld resets the homeworld ID to -1 and kills every council
            // member. For each member killed, Evuck suspicion toward every other living race rises
            // by 10, so with three members each such race gains 30.
            if ( oldOwner.Type == RaceType.Evuck &&
                oldOwner.State.CurrentHomeworldID == this.PrimaryKeyID ) {
                oldOwner.State.CurrentHomeworldID = -1;
                for ( int i = 0 ; i < World.Instance.EvuckCouncilMembers.Count ; i++ ) {
                    Alien member = World.Instance.EvuckCouncilMembers[i];
                    member.EnsureIsDead();
                    World.Instance.DoForRacesMeeting( null, delegate( RaceState race ) {
                        if ( race.TypeData.Type == RaceType.Evuck ) return; //but not ourselves
                        if ( !race.GetIsStillAlive( true ) ) return; //That's a dead race
                        RaceType.Evuck.GetData().State.ShiftAttitude( race.TypeData.Type,
                            AttitudeFactorType.SuspicionAfterCouncilMemberKilled, 10f, false );
                    } );
                }
                World.Instance.EvuckCouncilMembers.Clear();
                mustRepopulateEvuckCouncil = true;
            }
            // Andor party speakers all die whenever Andor loses any major dockable node, not only
            // its homeworld.
            if ( oldOwner.Type == RaceType.Andor ) {
                for ( int i = 0 ; i < World.Instance.AndorPartySpeakers.Count ; i++ )
                    World.Instance.AndorPartySpeakers[ i ].EnsureIsDead();
                World.Instance.AndorPartySpeakers.Clear();
            }
            
        }
        // From here Owner holds the new race, while oldOwner still refers to the previous one for
        // the cleanup below.
        this.Owner = NewOwnerType.GetData();
        // Both sides re-plan their armadas; RaceType.None is skipped on either side.
        if ( oldOwner.Type != RaceType.None)
            oldOwner.State.ReevaluateAllArmadaPriorities();
        if ( this.Owner.Type != RaceType.None )
            this.Owner.State.ReevaluateAllArmadaPriorities();

        // All contracts on the node are dropped, whatever the node type.
        this.Contracts.Clear();

        // Owners flagged as Obscura-invaded or betrayal-controlled get no racial leaders installed
        // below.
        bool isObscuraOrBetrayalControlled = NewOwnerType.GetData().State.IsObscuraInvadedRace ||
            NewOwnerType.GetData().State.IsBetrayalControlledRace;

        if ( this.TypeData.IsMajorDockableNode ) {
            // Routes that start or end here are removed; the i-- after RemoveAt keeps the index on
            // the route that shifted into the removed slot, so none is skipped.
            for ( int i = 0 ; i < World.Instance.TradeRoutes.Count ; i++ ) {
                TradeRoute candidate = World.Instance.TradeRoutes[ i ];
                if ( candidate.OriginPlanet != this &&
                    candidate.DestinationPlanet != this ) continue;
                World.Instance.TradeRoutes.RemoveAt( i-- ); //because race isn't there anymore
            }
            this.TariffedPlanetIDs.Clear();

            // A running disease and the current event both end with the handover.
            if ( this.CurrentDisease != DiseaseType.None ) {
                this.CurrentDisease.GetData().DoDiseaseEndLogic( this );
            }
            if ( this.CurrentEvent != null ) this.EndCurrentEvent(false);

            // Only a regular owner of the matching race runs that race's installation routine;
            // e.g. a Thoraxian owner triggers DoHiveQueenInstallationLogic, an Acutian owner both
            // the takeover and the industry quorum.
            if ( !isObscuraOrBetrayalControlled ) {
                if ( Owner.Type == RaceType.Thoraxian )
                    this.DoHiveQueenInstallationLogic();
                if ( Owner.Type == RaceType.Peltian )
                    this.DoSpokespeltianInstallationLogic();
                if ( Owner.Type == RaceType.Boarine )
                    this.DoBoarineRegentInstallationLogic();
                if ( Owner.Type == RaceType.Burlust )
                    this.DoBurlustWarlordTrioInstallationLogic();
                if ( Owner.Type == RaceType.Acutian ) {
                    this.DoAcutianTakeoverLogic();
                    this.DoAcutianIndustryQuorum();
                }

            }

            //If the master race was slain, then ensure that all of its stuff are destroyed as well
            if ( oldOwner.Type != RaceType.None && !oldOwner.State.GetIsStillAlive(false) ) {
                // Aliveness is checked after Owner has changed, so it already reflects the loss of
                // this node. The conquering race is recorded, then every non-rogue fleet node of
                // the dead race is flagged as destroyed.
                oldOwner.State.RaceThatTookOurLastPlanet = NewOwnerType;
                World.Instance.DoForNodesMeeting( null, delegate( MetaMapNode node ) {
                    if ( node.Owner.Type != oldOwner.Type ) return;
                    if ( !node.TypeData.IsFleetNode ) return;
                    if ( node.TypeData.IsRogueFleet ) return;
                    node.HasBeenDestroyedByMetaMapAOE = true;
                } );
                // Outposts on destroyed planets pass to the conqueror through a recursive
                // SwitchOwnerTo; all other outposts are flagged as destroyed and counted for the
                // pirate rolls below.
                int outpostsScrapped = 0;
                oldOwner.State.DoForOutposts( delegate( MetaMapNode outpost ) {
                    if ( outpost.TypeData.IsDestroyedPlanet ) {
                        outpost.SwitchOwnerTo( NewOwnerType );
                    } else {
                        outpost.HasBeenDestroyedByMetaMapAOE = true;
                        outpostsScrapped++;
                    }
                } );

                //Only prates outside of themselves, and only for the major races, or younger evuck
                if ( !oldOwner.IsNotPiratical && oldOwner.State.IsSpacefaring &&
                    this.TypeData.IsMajorDockableNode ) {
                    // A dying spacefaring race that can turn pirate always founds one base, plus a
                    // roll of Next(0,100) < 50 (a 50 in 100 chance) for each scrapped outpost;
                    // e.g. 4 scrapped outposts give 1 base plus about 2 more on average.
                    World.Instance.AddNewPirateBase( oldOwner.Type,
                        RaceActionType.PirateBaseFormed_DyingRace );
                    for ( int i = 0 ; i < outpostsScrapped ; i++ ) {
                        if ( Configuration.PermanentRandom.Next( 0, 100 ) < 50 )
                            World.Instance.AddNewPirateBase( oldOwner.Type,
                                RaceActionType.PirateBaseFormed_DyingRaceEscapesOutposts );
                    }
                }

                // Re-planned again now that the dead race's fleets and outposts are flagged as
                // destroyed.
                oldOwner.State.ReevaluateAllArmadaPriorities();

                // The last-planet notification replaces the ordinary lost-planet notification used
                // in the else branch.
                NotificationTypeData.Hook_RaceLostLastPlanet( oldOwner.Type, Owner.Type, this );
                // When the Skylaxians lose their last planet, the senate speaker is killed and the
                // world reference cleared.
                if ( oldOwner.Type == RaceType.Skylaxian ) {
                    if ( World.Instance.SkylaxianSpeakerForTheSenate != null ) {
                        World.Instance.SkylaxianSpeakerForTheSenate.EnsureIsDead();
                        World.Instance.SkylaxianSpeakerForTheSenate = null;
                    }
                }
            } else {
                //Only prates outside of themselves, and only for the major races, or younger evuck
                if ( !oldOwner.IsNotPiratical && oldOwner.State.IsSpacefaring &&
                    this.TypeData.IsMajorDockableNode ) {
                    // Escapee pirate bases depend on how many already exist: with 0 to 2 bases one
                    // always forms, with 3 to 6 there is a 20 in 100 chance, and above 6 none
                    // forms.
                    if ( World.Instance.PirateBases.Count <= 2 ) {
                        //always
                        World.Instance.AddNewPirateBase( oldOwner.Type,
                            RaceActionType.PirateBaseFormed_PlanetEscapees );
                    } else if ( World.Instance.PirateBases.Count <= 6 ) {
                        //just a chance
                        if ( Configuration.PermanentRandom.Next( 0, 100 ) < 20 )
                            World.Instance.AddNewPirateBase( oldOwner.Type,
                                RaceActionType.PirateBaseFormed_PlanetEscapees );
                    }
                }

                NotificationTypeData.Hook_RaceLostPlanet( oldOwner.Type, Owner.Type, this );
            }
            // Refills the Evuck council emptied above, after the homeworld was cleared.
            if ( mustRepopulateEvuckCouncil ) World.Instance.RepopulateEvuckCouncilMembers();
            this.PeltianVotingProxies = 0;
            // Every building type from SolarShield up is checked. Types flagged
            // DestroyedOnCaptureByAnyRace are removed outright, and losing TheArk or TheMire also
            // logs a loss action on the new owner's state.
            for ( NodeBuildingType i = NodeBuildingType.SolarShield ; i < NodeBuildingType.Length ; i++ ) {
                if ( this.Buildings[ i ] <= 0 ) continue;
                if (i.GetData().DestroyedOnCaptureByAnyRace) {
                    switch (i) {
                        case NodeBuildingType.TheArk:
                        case NodeBuildingType.TheArk_TechRace:
                            RaceAction action = RaceAction.Create(this.Owner.State, RaceActionType.TheArkLost);
                            action.RelatedRaceType = this.Owner.Type;
                            this.Owner.State.PassiveLogAction(action);
                            break;
                        case NodeBuildingType.TheMire:
                            RaceAction action2 = RaceAction.Create(this.Owner.State, RaceActionType.TheMireLost);
                            action2.RelatedRaceType = this.Owner.Type;
                            this.Owner.State.PassiveLogAction(action2);
                            break;
                    }
                    this.Buildings[i] = 0;
                } else if (i.GetData().DestroyedOnCaptureByRaceWhichCannotBuildIt) {
                    if (i.GetData().RequiredRaces.Count <= 0) continue;
                    if (this.Owner.State.IsBetrayalControlledRace || this.Owner.State.IsObscuraInvadedRace || !i.GetData().RequiredRaces.Contains(this.Owner.Type)) {
                        this.Buildings[i] = 0;
                    }
                }
            }
            this.MonthsUntilNextRogueAsteroidOrThoraxianHunter = 0;

            // A wiped-out old owner also produces a RaceWipesOutAnother bleat from the new owner
            // that names the old race.
            if ( !oldOwner.State.GetIsStillAlive( false ) ) {
                    RacialBleat bleat = RacialBleat.Create( BleatType.RaceWipesOutAnother, Owner.Type, this );
                    bleat.RelatedRace = oldOwner.Type;
                    World.Instance.AddNewBleat( bleat );
            }

            //release any captured folks
            this.RemainingCiviliansLeftToKillBeforePOW = 0;
            // Members of the new owner's own race held here as prisoners or resistance fighters
            // rejoin the population.
            FreeAllPrisonersAndResistanceFightersOfTheOwningRace();
        }
        // Every node with an auto-resolve combat scheduled against this node restarts its timer at
        // the current game second, whatever this node's type.
        World.Instance.DoForNodesMeeting( null, delegate( MetaMapNode node ) {
            if ( node.ScheduledAutoResolveCombatWithNodeID != this.PrimaryKeyID ) return;
            //we captured it, so that re-resolves now
            node.ScheduledAutoResovleStartedOnGameSecond = World.Instance.GetGameSecond();
        } );
    }

    /// <summary>
    /// Zeroes the owning race's resistance fighters and prisoners and adds their sum back to the
    /// population: to ground soldiers when DesiredGroundSoldierPercentage is at least 1, otherwise
    /// to civilians. E.g. 30 fighters and 20 prisoners add 50. Reads Owner, so callers must call it
    /// after the owner has been set.
    /// </summary>
    void FreeAllPrisonersAndResistanceFightersOfTheOwningRace() {
        int releasedPeople =
            this.MinorityPopulation[ this.Owner.Type ][ MinorityPopulationType.ResistanceFighter ] +
            this.MinorityPopulation[ this.Owner.Type ][ MinorityPopulationType.Prisoner ];
        this.MinorityPopulation[ this.Owner.Type ][ MinorityPopulationType.ResistanceFighter ] = 0;
        this.MinorityPopulation[ this.Owner.Type ][ MinorityPopulationType.Prisoner ] = 0;
        if ( releasedPeople <= 0 ) return;
        if ( this.Owner.DesiredGroundSoldierPercentage >= 1f )
            this.Population[ ProfessionType.GroundSoldiers ] += releasedPeople;
        else
            this.Population[ ProfessionType.Civilians ] += releasedPeople;
    }


    /// <summary>
    /// A conversion is refused with a debug log if either the current or the new type is a fleet.
    /// The state is cleared while the old TypeData is still in place, so the SwitchOwnerTo call
    /// inside the clear sees the old type, and bounds are recomputed for the new type.
    /// </summary>
    public void SwitchNonFleetTypeTo( MetaMapNodeType NewType ) {
        if ( this.TypeData.IsFleetNode || NewType.GetData().IsFleetNode ) {
            ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to convert a " + this.TypeData.Type + " to a " + NewType,
                Verbosity.Displayed );
            return;
        }
        this.DoPreTypeSwitchStateClear();
        this.TypeData = NewType.GetData();
        SetMetaMapBounds();
    }

    /// <summary>
    /// Fleet counterpart: both types must be fleets, and it only clears the destination, keeping
    /// the rest of the node's state.
    /// </summary>
    public void SwitchFleetTypeTo( MetaMapNodeType NewType ) {
        if ( !this.TypeData.IsFleetNode || !NewType.GetData().IsFleetNode ) {
            ZenmevelDebugging.ZenmevelDebugLog( "Error: tried to convert a " + this.TypeData.Type + " to a " + NewType,
                Verbosity.Displayed );
            return;
        }
        this.SetDestination( null );
        this.TypeData = NewType.GetData();
        SetMetaMapBounds();
    }

    /// <summary>
    /// Returns the PotentialOutpostLocation node nearest to this node among those with no dockable
    /// node closer than 130 distance units, or null if none qualifies. Every candidate is checked
    /// against all nodes, so the cost grows with the square of the node count.
    /// </summary>
    public MetaMapNode GetNearbyNodeToBuildNewOutpost() {
        List<MetaMapNode> eligible = new List<MetaMapNode>();
        for ( int i = 0 ; i < World.Instance.AllMetaMapNodes.Count ; i++ ) {
            MetaMapNode candidate = World.Instance.AllMetaMapNodes[ i ];
            if ( candidate.TypeData.Type != MetaMapNodeType.PotentialOutpostLocation ) continue;
            bool conflict = false;
            for ( int j = 0 ; j < World.Instance.AllMetaMapNodes.Count ; j++ ) {
                if ( i == j ) continue;
                MetaMapNode neighbor = World.Instance.AllMetaMapNodes[ j ];
                if ( !neighbor.TypeData.IsDockableNode ) continue;
                int Distance = Mat.ApproxDistanceBetweenPointsFast( ZenmevelPoint.FromUnityVector2( candidate.Location ), ZenmevelPoint.FromUnityVector2( neighbor.Location ), -1 );
                // A neighbour at 130 or more is far enough; a single closer dockable neighbour
                // rules the candidate out.
                if ( Distance >= 130 ) continue; //not too close
                conflict = true;
                break;
            }
            if ( conflict ) continue;
            eligible.Add( candidate );
        }
        if ( eligible.Count > 0 ) {
            // Sorts ascending by approximate distance from this node's Location, so index 0 is the
            // nearest; both distances are recomputed on every comparison.
            eligible.Sort( delegate( MetaMapNode Left, MetaMapNode Right ) {
                int Distance = Mat.ApproxDistanceBetweenPointsFast(
                    ZenmevelPoint.FromUnityVector2( Location ), ZenmevelPoint.FromUnityVector2( Left.Location ), -1 );
                int d2 = Mat.ApproxDistanceBetweenPointsFast(
                    ZenmevelPoint.FromUnityVector2( Location ), ZenmevelPoint.FromUnityVector2( Right.Location ), -1 );
            

                return Distance.CompareTo( d2 );
            } );
            return eligible[ 0 ];
        }
        return null;
    }

    /// <summary>
    /// Returns 0 for every ability type.
    /// </summary>
    public int GetCostOfMiscAction( AbilityType abilityType ) {
        return 0;
    }

    /// <summary>
    /// If the player's dispatch contract is on this node, it is completed as Won with the
    /// PlanetBlewUp consequence, or the moon-mining variant for the two MineUncolonizedMoon
    /// contract types, before the node is changed.
    /// </summary>
    public void DoPlanetOnDestroyedLogic() {
        if ( World.Instance.PlayerIsInDispatch &&
            World.Instance.PlayerMustFight_Contract.ParentNode == this ) {
            ConsequenceType type = ConsequenceType.PlanetBlewUp;
            switch ( World.Instance.PlayerMustFight_Contract.TypeData.Type ) {
                case ContractType.MineUncolonizedMoon_NotPlayerOwned:
                case ContractType.MineUncolonizedMoon_AtMyPlanet:
                    type = ConsequenceType.PlanetBlewUp_MineUncolonizedMoon;
                    break;
            }

            World.Instance.PlayerMustFight_Contract.DoCompletionLogic(ContractConclusionType.Won, false, false, type );
        }
        // Read before the type switch, which resets PlanetTypeData to the first lookup entry, so
        // checking afterwards would read the reset data instead.
        bool wasRingWorld = this.PlanetTypeData.Type == PlanetType.RingWorld;
        // The three-second whiteout is skipped when the player has ReduceVisualStimulation turned
        // on.
        if ( !Game.Instance.GameSettings.ReduceVisualStimulation )
            Game.Instance.WhiteoutSeconds = 3f;
        // Next(0, Count) picks uniformly among all entries of DestroyedTypes.
        this.SwitchNonFleetTypeTo( 
            MetaMapNodeTypeData.DestroyedTypes[
                Configuration.PermanentRandom.Next( 0, MetaMapNodeTypeData.DestroyedTypes.Count )
            ].Type );

        if (wasRingWorld)
        {
            StatisticSet.RecordRingWorldDestroyed();
        }
        
    }

    /// <summary>
    /// Resets nearly all node state to defaults, including budgets, buildings, population,
    /// minorities, stockpiles, leaders, disease, construction and imagery. Deal cost multipliers go
    /// back to 1 and OverrideImageWidth to -1 rather than zero. Leaders and CEO and warlord lists
    /// are emptied before the final SwitchOwnerTo(RaceType.None), so its leader death routines are
    /// skipped.
    /// </summary>
    public void DoPreTypeSwitchStateClear() {
        this.SetDestination( null );
        _hasPlayerInformant = false;
        AllShipProductionShutDownForXMonths = 0;
        this.ArmadaConstructionMonthsRemaining = 0;
        this.ArmadaImprovementMonthsRemaining = 0;
        this.BirthRateDoubledForXMonths = 0;
        this.AcutianCEOs.Clear();
        this.BoarineRegent = null;
        for ( PlanetaryBudgetCategory check = PlanetaryBudgetCategory.None ; check < PlanetaryBudgetCategory.Length ; check++ ) {
            this.BudgetPercentages[ check ] = 0;
            this.BudgetPriorities[ check ] = PlanetaryBudgetPriority.None;
        }
        for ( NodeBuildingType check = NodeBuildingType.None ; check < NodeBuildingType.Length ; check++ )
            this.Buildings[ check ] = 0;
        this.BurlustWarlords.Clear();
        for ( PlanetRawResourceType check = PlanetRawResourceType.None ; check < PlanetRawResourceType.Length ; check++ )
            this.ColonizedMoonsForResources[ check ] = 0;
        for ( RaceType check = RaceType.None ; check < RaceType.Length ; check++ )
            this.SpyProbesByRace[ check ] = 0;
        this.Contracts.Clear();
        this.CurrentAngleRadians = 0;
        this.CurrentDisease = DiseaseType.None;
        this.CurrentEvent = null;
        this.DefenseArmadas.Clear();
        this.DiseaseIsInRemission = false;
        this.ExtraAcutianIndustrialBuildingMonthsRemaining = 0;
        this.ExtraAcutianIndustrialBuildingUnderConstruction = NodeBuildingType.None;
        this.ExtraConstructionProjectMonthsRemaining = 0;
        this.ExtraConstructionProjectType = NodeBuildingType.None;
        this.HasDoubledShipConstructionRateForXMonths = 0;
        this.HasHaltedShipConstructionRateForXMonths = 0;
        this.HasHadDiseases.Clear();
        this.HiveQueen = null;
        for ( ContractType check = ContractType.None ; check < ContractType.Length ; check++ )
            this.HiveQueenDealCostMultipliers[ check ] = 1;
        this.HiveQueenLocalAssassinations = 0;
        this.HiveQueenMonthsUntilNextMoodSwing = 0;
        this.HiveQueenMood = ThoraxianHiveQueenMood.None;
        this.IsDerelict = false;
        this.BaseIsPlayerOwned = false;
        this.LastDX = 0;
        this.LastDY = 0;
        for ( RaceType check = RaceType.None ; check < RaceType.Length ; check++ ) {
            for ( MinorityPopulationType check2 = MinorityPopulationType.None ; check2 < MinorityPopulationType.Length ; check2++ )
                this.MinorityPopulation[ check ][ check2 ] = 0;
        }
        this.MonthsSinceDiseaseBegan = 0;
        this.MonthsUntilNextAcutianIndustryQuorum = 0;
        this.MonthsUntilNextHiveQueen = 0;
        this.MonthsUntilNextRogueAsteroidOrThoraxianHunter = 0;
        this.NormalAcutianIndustrialBuildingMonthsRemaining = 0;
        this.NormalAcutianIndustrialBuildingUnderConstruction = NodeBuildingType.None;
        this.NormalConstructionProjectMonthsRemaining = 0;
        this.NormalConstructionProjectType = NodeBuildingType.None;
        this.OutpostTypeToConstruct = MetaMapNodeType.None;
        this.OutsourcedContract = null;
        this.OutsourcedContractRemainingTime = 0;
        this.OverrideImage = null;
        this.OverrideImageType = NodeImageType.None;
        this.OverrideImageWidth = -1;
        this.PeltianVotingProxies = 0;
        for ( ProfessionType check = ProfessionType.Children1 ; check < ProfessionType.Length ; check++ )
            this.Population[ check ] = 0;
        this.ProgressTowardsNextUnitOfUsableLand = 0;
        for ( RCIBarType check = RCIBarType.Economic ; check < RCIBarType.Length ; check++ )
            this.doNotDirectlyReference_RCIValues[ check ] = 0;
        this.RemainingCiviliansLeftToKillBeforePOW = 0;
        this.SatelliteDecorations.Clear();
        this.ShipConstructionSpeedQuarteredForXMonths = 0;
        this.SolarDateOfLastGroundAttack = 0;
        this.SpaceJunkBuildup = 0;
        this.SpecialImageType = NodeImageType.None;
        this.Spokespeltian = null;
        for ( StockpileItemType check = StockpileItemType.UncolonizedMoons ; check < StockpileItemType.Length ; check++ )
            this.Stockpile[ check ] = 0;
        this.TrendingPositive = false;
        this.TrendingRCIValue = RCIBarType.None;
        this.TrendRemainingMonths = 0;
        this.UnusableLandArea = 0;
        this.UsableLandArea = 0;
        this.WasUnderOverwhelmingAttackOnLastCheck = false;
        this.EmergencyReserveSquadrons = 0;
        this.PlanetTypeData = global::PlanetTypeData.Lookup[ 0 ];

        // Runs the ownership cleanup last, after the state above is already zeroed, and leaves the
        // node owned by RaceType.None.
        this.SwitchOwnerTo( RaceType.None );
    }

    /// <summary>
    /// A positive Ratio adds Ratio times the current infected, and a negative one cures that share,
    /// rounded up. E.g. with 200 infected, 0.1 adds 20, while -0.126 gives 25.2 and cures 26.
    /// </summary>
    public void SpreadInfection( float Ratio ) {
        if ( Ratio >= 0 )
            IncreaseInfectedCount( Ratio * Stockpile[ StockpileItemType.InfectedPopulation ] );
        else
            CureInfected( Mathf.CeilToInt( -Ratio * Stockpile[ StockpileItemType.InfectedPopulation ] ) );
    }
    /// <summary>
    /// Does nothing while the owner is safe from the current disease. The added amount is capped at
    /// the uninfected population, e.g. 1000 people with 990 infected and 50 added gives only 10. A
    /// result below one infected is set to zero and ends the disease.
    /// </summary>
    public void IncreaseInfectedCount( float amountToAdd ) {
        if ( this.Owner.State.GetIsCurrentlySafeFromThisDisease( this.CurrentDisease ) ) return; //quarantine in place
        float NotInfected = GetTotalPopulation( false ) - Stockpile[ StockpileItemType.InfectedPopulation ];
        if ( amountToAdd > NotInfected ) amountToAdd = NotInfected;
        Stockpile[ StockpileItemType.InfectedPopulation ] += amountToAdd;
        if ( Stockpile[ StockpileItemType.InfectedPopulation ] < 1 ) {
            Stockpile[ StockpileItemType.InfectedPopulation ] = 0;
            this.CurrentDisease.GetData().DoDiseaseEndLogic( this );
        }
    }
    /// <summary>
    /// A negative infected count is treated as zero, and the cure is capped at the current
    /// infected. E.g. 5.5 infected with 5 cured leaves 0.5, which is below one, so it is zeroed and
    /// the disease ends.
    /// </summary>
    public void CureInfected( float numberToCure ) {
        float previousInfected = Stockpile[ StockpileItemType.InfectedPopulation ];
        if ( previousInfected < 0 ) previousInfected = 0;
        if ( numberToCure > previousInfected ) numberToCure = previousInfected;
        Stockpile[ StockpileItemType.InfectedPopulation ] -= numberToCure;
        if ( Stockpile[ StockpileItemType.InfectedPopulation ] < 1 ) {
            Stockpile[ StockpileItemType.InfectedPopulation ] = 0;
            this.CurrentDisease.GetData().DoDiseaseEndLogic( this );
        }

    }
    /// <summary>
    /// Infected share of the total population, clamped to 0..1 and optionally capped at 0.1; e.g.
    /// 150 of 1000 gives 0.15, or 0.1 when capped. An empty population returns 0.
    /// </summary>
    public float GetInfectionMagnitude( bool CapAt10Percent ) {
        int total = GetTotalPopulation( false );
        if ( total <= 0 ) return 0;
        float retVal = Stockpile[ StockpileItemType.InfectedPopulation ] / total;
        if ( retVal < 0 ) retVal = 0;
        if ( retVal > 1 ) retVal = 1;
        if (CapAt10Percent && retVal > 0.1f ) retVal = 0.1f;
        return retVal;
    }

    /// <summary>
    /// Fills and returns a shared static list that the next call clears, so callers must copy it if
    /// they need it longer. Checks diseases from MaggotPox upward and, when asked, keeps only those
    /// the node has had before.
    /// </summary>
    public List<DiseaseType> GetEligibleDiseases( bool RequireHasHadDiseasePreviously ) {
        tempStatic_GetEligibleDiseases.Clear();
        for ( DiseaseType check = DiseaseType.MaggotPox ; check < DiseaseType.Length ; check++ ) {
            if ( !check.GetData().GetIsEligibleFor( this ) ) continue;
            if (RequireHasHadDiseasePreviously &&
			  !this.HasHadDiseases.Contains(check) )
                continue;
            tempStatic_GetEligibleDiseases.Add( check );
        }
        return tempStatic_GetEligibleDiseases;
    }

    /// <summary>
    /// Picks uniformly among all eligible diseases, runs its start logic on this node and returns
    /// it, or returns DiseaseType.None when no disease is eligible.
    /// </summary>
    public DiseaseType InfectWithRandomEligibleDisease() {
        List<DiseaseType> eligibleDiseases = this.GetEligibleDiseases( false );
        if ( eligibleDiseases.Count > 0 ) {
            DiseaseType selection = eligibleDiseases[ Configuration.PermanentRandom.Next( 0, eligibleDiseases.Count ) ];
            selection.GetData().DoDiseaseStartLogic( this );
            return selection; //the disease which hit
        }
        return DiseaseType.None; //could happen on desolation, or instantly befrore the epidemic is eradicated
    }

    /// <summary>
    /// True if any action of the owning race has a quarantine effect; every action is visited
    /// because the callback cannot stop early.
    /// </summary>
    public bool GetHasQuarantineInEffect() {
        bool foundQuarantine = false;
        this.Owner.State.DoForActions( delegate( RaceAction action ) {
            if ( action.TypeData.HasQuarantineEffect )
                foundQuarantine = true;
        } );
        return foundQuarantine;
    }

    /// <summary>
    /// Starts at 0.5 and adds each RCI bar's wellbeing impact without clamping; e.g. impacts of
    /// +0.2, -0.1 and 0 give 0.6.
    /// </summary>
    public float GetWellbeingMultiplier() {
        float multi = 0.5f;
        //System: represents reword/punishment feedback loops in event results that are too complicated to convey with strings
        for ( RCIBarType type = RCIBarType.Economic ; type < RCIBarType.Length ; type++ ) {
            multi += this.GetRCIImpact( type, RCIImpact.WellbeingMultiplier );
        }
        return multi;
    }

    /// <summary>
    /// Collects every building valid for this node, tracks the highest priority seen, drops those
    /// below it and picks uniformly among the rest. E.g. priorities 2, 3 and 3 leave a choice
    /// between the two at 3. Uses the shared static eligibleBuildingTypes list.
    /// </summary>
    public NodeBuildingType GetRandomBuildableBuilding( bool IsForRandomBuildingConstruction,
        bool IsForPlayerAssistance ) {
        eligibleBuildingTypes.Clear();
        BuildingPriority bestPriorityAvailable = BuildingPriority.None;
        for ( NodeBuildingType check = NodeBuildingType.SolarShield ;
            check < NodeBuildingType.Length ; check++ ) {
            if ( !check.GetData().GetIsValidFor( this, IsForRandomBuildingConstruction, false,
                IsForPlayerAssistance ) ) continue;
            MetaMapNode.eligibleBuildingTypes.Add( check );
            if ( bestPriorityAvailable < check.GetData().Priority )
                bestPriorityAvailable = check.GetData().Priority;
        }
        // Returns None before filtering if nothing is valid; the RemoveAt(i--) loop that follows
        // keeps the index on the shifted entry.
        if ( eligibleBuildingTypes.Count <= 0 ) return NodeBuildingType.None;
        //remove all ones below that threshold
        for ( int i = 0 ; i < MetaMapNode.eligibleBuildingTypes.Count ; i++ )
            if ( eligibleBuildingTypes[ i ].GetData().Priority < bestPriorityAvailable )
                eligibleBuildingTypes.RemoveAt( i-- );

        return MetaMapNode.eligibleBuildingTypes[ Configuration.PermanentRandom.Next( 0, MetaMapNode.eligibleBuildingTypes.Count ) ];
    }

    /// <summary>
    /// Returns None unless the stored amount of Resource reaches the AI cost cap for that resource.
    /// Otherwise it picks uniformly, with no priority filter, among AI-eligible buildings paid with
    /// that resource and valid here.
    /// </summary>
    public NodeBuildingType GetRandomBuyableBuildingForAI( PlanetRawResourceType Resource, bool IsForPlayerAssistance ) {
        if ( GetStoredResourceAmount( Resource ) < NodeBuildingTypeData.MaxBuildingCostPerResource_AI[ (int)Resource ] )
            return NodeBuildingType.None;
        eligibleBuildingTypes.Clear();
        for ( NodeBuildingType check = NodeBuildingType.SolarShield ;
            check < NodeBuildingType.Length ; check++ ) {
            if ( check.GetData().NotEligibleForAIInitiatedPaidConstruction ) continue;
            if ( check.GetData().ResourceTypeRequiredForPaidConstruction != Resource ) continue;
            if ( !check.GetData().GetIsValidFor( this, false, false, IsForPlayerAssistance ) ) continue;
            MetaMapNode.eligibleBuildingTypes.Add( check );
        }
        if ( eligibleBuildingTypes.Count <= 0 ) return NodeBuildingType.None;
        return MetaMapNode.eligibleBuildingTypes[ Configuration.PermanentRandom.Next( 0, MetaMapNode.eligibleBuildingTypes.Count ) ];
    }

    /// <summary>
    /// Builds a weighted pool: each Acutian industry that has buildings adds one random building,
    /// plus one more for each CEO on this node in that industry. E.g. with four such industries and
    /// two Transportation CEOs, Transportation fills 3 of 6 entries and is picked half the time.
    /// </summary>
    public NodeBuildingType GetAcutianIndustryBuildingToBuild() {
        eligibleBuildingTypes.Clear();
        for ( AcutianIndustryType industryCheck = AcutianIndustryType.Transportation ;
            industryCheck < AcutianIndustryType.Length ; industryCheck++ ) {
            MetaMapNode.tempStatic_GetAcutianIndustryBuildingToBuild.Clear();
            for ( NodeBuildingType check = NodeBuildingType.SolarShield ;
                check < NodeBuildingType.Length ; check++ ) {
                if ( check.GetData().RelatedAcutianIndustry != industryCheck ) continue;
                MetaMapNode.tempStatic_GetAcutianIndustryBuildingToBuild.Add( check );
            }
            if ( tempStatic_GetAcutianIndustryBuildingToBuild.Count <= 0 ) continue;
            //if we don't have an owner with a stake in that industry, give you a small chance of getting it anyway
            MetaMapNode.eligibleBuildingTypes.Add( tempStatic_GetAcutianIndustryBuildingToBuild[
                Configuration.PermanentRandom.Next( 0,
                tempStatic_GetAcutianIndustryBuildingToBuild.Count )
            ] );
            //now give CEOs a better chance at directing you to their area
            for ( int i = 0 ; i < this.AcutianCEOs.Count ; i++ ) {
                if ( this.AcutianCEOs[ i ].AcutianCEOIndustry != industryCheck ) continue;
                eligibleBuildingTypes.Add( tempStatic_GetAcutianIndustryBuildingToBuild[
                    Configuration.PermanentRandom.Next( 0,
                    MetaMapNode.tempStatic_GetAcutianIndustryBuildingToBuild.Count )
                ] );
            }
        }
        return eligibleBuildingTypes[ Configuration.PermanentRandom.Next( 0, eligibleBuildingTypes.Count ) ];
    }

    /// <summary>
    /// Ignored when the type cannot be sabotaged or none is present. The quantity is capped at the
    /// current count, e.g. 5 requested with 2 present loses 2, and that capped number is logged and
    /// passed to the consequences before the owner's per-cycle values and hull and shield
    /// multipliers are recalculated.
    /// </summary>
    public void LoseBuildingToSabotage( NodeBuildingType buildingType, int Quantity ) {
        if ( !buildingType.GetData().CanBeSabotaged ) return; //can't lose it
        if ( this.Buildings[ buildingType ] <= 0 ) return; //we already lost it
        if ( Quantity > Buildings[ buildingType ] )
            Quantity = Buildings[ buildingType ];
        this.Buildings[ buildingType ] -= Quantity;
        RecentBuildingDestructions.Add( Pair<NodeBuildingType, float>.Create( buildingType, (float)World.Instance.SolarMonths ) );
        buildingType.GetData().DoSabotageConsequences( this, true, false, Quantity );
        this.Owner.State.RecalculatePreCyclePerCycleStuff();
        this.Owner.State.RecalculateHullAndShieldMultipliers( false );
    }

    /// <summary>
    /// The processor receives the route, the node at the other end, the other end's resource and
    /// then this node's resource, whichever end of the route this node is on.
    /// </summary>
    public delegate ProcessorDelegateReturnType TradeRouteProcessorDelegate( TradeRoute route,
        MetaMapNode relatedNode, PlanetRawResourceType resourceType, PlanetRawResourceType sendResourceTypeToRelatedNode );
    /// <summary>
    /// Calls the processor for each world trade route touching this node. Break stops the walk,
    /// RemoveAndBreak removes the route and stops, and any other result continues. A route with
    /// this node at both ends is processed twice, and only the second result is acted on.
    /// </summary>
    public void DoForTradeRoutes( TradeRouteProcessorDelegate Processor ) {
        for ( int i = 0 ; i < World.Instance.TradeRoutes.Count ; i++ ) {
            TradeRoute route = World.Instance.TradeRoutes[ i ];
            ProcessorDelegateReturnType retVal = ProcessorDelegateReturnType.Continue;
            if ( route.OriginPlanet == this )
                retVal = Processor( route, route.DestinationPlanet, route.DestinationResource, route.OriginResource );
            if ( route.DestinationPlanet == this )
                retVal = Processor( route, route.OriginPlanet, route.OriginResource, route.DestinationResource );
            switch ( retVal ) {
                case ProcessorDelegateReturnType.RemoveAndBreak:
                    // The i-- keeps the index aligned after removal, though the walk returns right
                    // after.
                    World.Instance.TradeRoutes.RemoveAt( i-- );
                    break;
            }
            if ( retVal == ProcessorDelegateReturnType.Break ||
                retVal == ProcessorDelegateReturnType.RemoveAndBreak )
                return;
        }
    }
}
