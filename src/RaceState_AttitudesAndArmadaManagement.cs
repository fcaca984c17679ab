using System;
using System.Collections.Generic;

public partial class RaceState
{
    public bool GetHasBleatedRecently( BleatType BleatType, int Timeframe )
    {
        // Bleats are scanned newest-first on the assumption that AllBleatsEver is in chronological
        // order. The first racial bleat older than the window ends the search, and non-racial ones
        // are skipped without checking their month.
        float leastCountedSolarMonth = (float)(World.Instance.SolarMonths - Timeframe);
        for ( int i = World.Instance.AllBleatsEver.Count - 1; i >= 0; i-- )
        {
            IBleat check = World.Instance.AllBleatsEver[i];
            if ( check is RacialBleat ) // in other words, if it's also a player bleat
            {
                RacialBleat rBleat = (RacialBleat)check;
                if ( rBleat.SolarMonth < leastCountedSolarMonth )
                    break;

                if ( rBleat.TypeData.Type == BleatType
                    && rBleat.Author.Race == this.TypeData.Type )
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// If there is no recency requirement, use this one.  Otherwise, GetHasBleatedRecently is better.
    /// </summary>
    public bool GetWasMostRecentBleat( BleatType BleatType )
    {
        for ( int i = World.Instance.AllBleatsEver.Count - 1; i >= 0; i-- )
        {
            IBleat check = World.Instance.AllBleatsEver[i];
            if ( check is RacialBleat ) // in other words, if it's also a player bleat
            {
                RacialBleat rBleat = (RacialBleat)check;
                // Only this race's single latest racial bleat is compared. An older matching bleat
                // does not count.
                if ( rBleat.Author.Race == this.TypeData.Type )
                    return rBleat.TypeData.Type == BleatType;
            }
        }
        return false;
    }
    public bool GetMayGoToWar( bool IsAtBehestOfPlayerOrIsHonorResponse )
    {
        List<AbilityUseResultType> discard;
        return this.GetMayGoToWar( out discard, IsAtBehestOfPlayerOrIsHonorResponse );
    }
    public bool GetMayGoToWar( out List<AbilityUseResultType> WhyThisIsInvalidList,
                              bool IsAtBehestOfPlayerOrIsHonorResponse )
    {
        // The returned list is a shared static buffer that is cleared on every call. Callers must
        // read it before calling this method again.
        tempStatic_GetMayGoToWar.Clear();
        WhyThisIsInvalidList = tempStatic_GetMayGoToWar;
        // Turmoil overrides everything, even Truce and pacifism. In that case the reason list
        // comes back empty.
        if ( RemainingMonthsOfBurlustTurmoil > 0 )
            return true; //always allow war during a burklust turmoil

        switch ( this.CurrentState )
        {
            case RaceStatus.InternalWar: //internal war means that we dare not attack anyone else until we are done with our war
                WhyThisIsInvalidList.Add( AbilityUseResultType.CV_GoToWar_InternalWar );
                break;
            // A full Truce returns false with an empty reason list, so callers cannot show a
            // reason for it.
            case RaceStatus.Truce: //during true truce you need a huge event to get any kind of hostility
                return false;
            case RaceStatus.UneasyTruce: //during uneasy truce, you cannot start things unless you're doing it at the behest of the player, or because someone is attacking someone else, or out of honor
                if ( !IsAtBehestOfPlayerOrIsHonorResponse )
                    WhyThisIsInvalidList.Add( AbilityUseResultType.CV_GoToWar_Truce );
                break;
        }

        if ( GetIsPacifist() )
            WhyThisIsInvalidList.Add( AbilityUseResultType.CV_GoToWar_TheFUZZ );

        // Several reasons can build up, for example internal war plus pacifist. War is allowed
        // only when none apply.
        return WhyThisIsInvalidList.Count <= 0;
    }

    #region Factors

    #region Attitude Factors
    public bool GetIsAttitudeFactorMaxedOut( RaceType OtherType, AttitudeFactorType FactorType )
    {
        return this.AttitudeFactors[OtherType][FactorType] >= MAX_ATTITUDE_PER_FACTOR;
    }

    public bool GetIsAttitudeSoLowCannotBeIncreased( RaceType OtherType )
    {
        return this.GetAttitude( OtherType ) <= MIN_ATTITUDE_BELOW_WHICH_NEVER_INCREASES;
    }

    public float ShiftAttitude( RaceType OtherType, AttitudeFactorType FactorType, float Delta,
                                bool DoPredictionOnly = false )
    {
        if ( this.TypeData.Type == OtherType )
            return 0f; //nobody can shift their attitude towards themselves

        // Only positive factors are blocked once attitude is at -1000 or below. Negative factors
        // can still push it lower.
        if ( !FactorType.GetData().IsNegative && this.GetIsAttitudeSoLowCannotBeIncreased( OtherType ) )
        {
            Contract.AddConsequence( ConsequenceType.UnableToImproveAttitude, DoPredictionOnly,
                                     this.TypeData.ColorHex + this.TypeData.NamePlural,
                                     OtherType.GetData().ColorHex + OtherType.GetData().NamePlural,
                                     MIN_ATTITUDE_BELOW_WHICH_NEVER_INCREASES.ToString("#,##0") );
            return 0f;
        }
        else if ( World.Instance.GameMode == GameModeType.Betrayal_EXP1
                 && OtherType == World.Instance.PlayerRace )
        {
            //in betrayal mode, only some attitudes shift other influence levels
            if ( FactorType.GetData().TranslatesToInfluenceType != InfluenceFactorType.None )
                this.ShiftInfluence( FactorType.GetData().TranslatesToInfluenceType, Delta, DoPredictionOnly );
            return 0f;
        }
        else
        {
            if ( !this.GetIsStillAlive( true ) || !OtherType.GetData().State.GetIsStillAlive( true ) )
                return 0f; //no need to bother, the attitudes will get reset when this race finally comes back from the dead

            if ( this.IsObscuraInvadedRace )
                return 0f; //no diplomatic shifts while we're being invaded, doesn't matter

            bool preventAttitudeChanges = false;
            // Any single owned planet with an event that blocks changes freezes all attitude
            // shifts for this race.
            this.DoForPlanets( delegate(MetaMapNode planet)
            {
                if ( planet.CurrentEvent == null )
                    return;
                if ( !planet.CurrentEvent.Type.GetData().PreventAttitudeChanges )
                    return;
                preventAttitudeChanges = true;
            });
            if ( preventAttitudeChanges )
                return 0f;

            // Delta is always made positive, so each factor only grows. A factor's sign comes from
            // its IsNegative flag, not from the delta.
            if ( Delta < 0f ) Delta = -Delta;

            float oldValue = this.AttitudeFactors[OtherType][FactorType];
            float newValue = oldValue + Delta;
            // Guards against float wraparound. Each factor is then kept between 0 and 10000, and
            // the returned delta is what was actually applied. For example, 9950 plus 100 stores
            // 10000 and returns 50.
            if ( Delta > 0f && newValue < oldValue )
                newValue = oldValue; //negative overflow
            if ( newValue < 0f )
                newValue = 0f;
            if ( newValue > MAX_ATTITUDE_PER_FACTOR )
                newValue = MAX_ATTITUDE_PER_FACTOR;
            float actualDelta = (newValue - oldValue);

            // The log call runs before the write or after it, depending on the detailed-entries
            // setting, presumably so the logged state reflects the chosen mode.
            if ( !Game.Instance.GameSettings.ShowDetailedAttitudeEntries )
                this.LogAttitudeConsequence(OtherType, FactorType, actualDelta, DoPredictionOnly);

            if ( !DoPredictionOnly )
                this.AttitudeFactors[OtherType][FactorType] = newValue;

            if ( Game.Instance.GameSettings.ShowDetailedAttitudeEntries )
                this.LogAttitudeConsequence(OtherType, FactorType, actualDelta, DoPredictionOnly);

            return actualDelta;
        }
    }
    #endregion

    #region Influence Factors
    public bool GetIsInfluenceFactorMaxedOut(InfluenceFactorType Factor)
    {
        return this.InfluenceFactors[Factor] >= MAX_INFLUENCE_PER_FACTOR;
    }

    public bool GetIsInfluenceSoLowCannotBeIncreased()
    {
        return this.Influence <= MIN_INFLUENCE_BELOW_WHICH_NEVER_INCREASES;
    }

    public float ShiftInfluence( InfluenceFactorType Factor, float Amount, bool DoPredictionOnly = false )
    {
        return this.ShiftInfluence( Factor, Amount, DoPredictionOnly, false );
    }
    #endregion


    /// <summary>
    /// Always includes attitude factors, but not influence factors, as those are completely separate things...
    /// </summary>
    public float GetAttitude( RaceType OtherType )
    {
        float attitude = 0f;
        // The loop starts at OriginalInherentDislike, so None and any entries before it are not
        // counted.
        for ( AttitudeFactorType i = AttitudeFactorType.OriginalInherentDislike; i < AttitudeFactorType.Length; i++ )
        {
            if ( i.GetData().IsNegative )
                attitude -= this.AttitudeFactors[OtherType][i];
            else
                attitude += this.AttitudeFactors[OtherType][i];
        }

        return attitude;
    }

    public AttitudeFactorType GetMostSignificantAttitudeFactorTowards( RaceType OtherType )
    {
        bool isNegativeAttitude = this.GetAttitude( OtherType ) < 0f;

        AttitudeFactorType bestFactor = AttitudeFactorType.None;
        for ( AttitudeFactorType i = AttitudeFactorType.OriginalInherentDislike; i < AttitudeFactorType.Length; i++ )
        {
            if ( i.GetData().IsNegative != isNegativeAttitude )
                continue;

            // The largest factor whose sign matches the overall attitude wins, and ties keep the
            // earlier factor. An attitude of exactly 0 counts as positive.
            if ( bestFactor == AttitudeFactorType.None )
                bestFactor = i;
            else if ( this.AttitudeFactors[OtherType][i] > this.AttitudeFactors[OtherType][bestFactor] )
                bestFactor = i;
        }
        return bestFactor;
    }
    
    /// <summary>
    /// Always includes attitude factors, but not influence factors, as those are completely separate things...
    /// </summary>
    public float GetAverageAttitudeTowardFederationRaces()
    {
        int numberOfRaces = 0;
        float attitude = 0f;
        for ( int i = 0; i < World.Instance.Races.Count; i++ )
        {
            RaceState otherRace = World.Instance.Races[i];
            if ( otherRace.TypeData.Type == this.TypeData.Type || otherRace.CurrentAlliance != AllianceType.Federation )
                continue;
            numberOfRaces++;
            attitude += this.GetAttitude( otherRace.TypeData.Type );
        }

        // -999 is returned when there are no other Federation members. It means "none", not an
        // actual average.
        if ( numberOfRaces == 0 )
            return -999f;
        return attitude / numberOfRaces;
    }
    public float GetAverageAttitudeFromFederationRaces()
    {
        int numberOfRaces = 0;
        float attitude = 0f;
        for ( int i = 0; i < World.Instance.Races.Count; i++ )
        {
            RaceState otherRace = World.Instance.Races[i];
            if ( otherRace.TypeData.Type == this.TypeData.Type || otherRace.CurrentAlliance != AllianceType.Federation )
                continue;
            numberOfRaces++;
            attitude += otherRace.GetAttitude( this.TypeData.Type );
        }

        if ( numberOfRaces == 0 )
            return -999f;
        return attitude / numberOfRaces;
    }
    #endregion

    #region Miscellaneous Ratings and Limits Checks
    public bool GetIsStillAlive(bool CanIncludeSecondaryFactors = false)
    {
        if ( CanIncludeSecondaryFactors )
        {
            if ( this.IsBetrayalControlledRace ) //only extant within EXP1 anyway
                return false;
        }

        //iterate over the planets, as if they own any planets they're still alive
        for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
        {
            MetaMapNode node = World.Instance.AllPlanets[i];
            // Only major dockable nodes count toward being alive. A race that holds only outposts
            // counts as dead.
            if ( !node.TypeData.IsMajorDockableNode )
                continue; //don't include outposts, as they are allowed to come and go without this mattering
            if ( node.Owner.Type != this.TypeData.Type )
                continue; //other race
            return true; //found a planet of theirs
        }
        return false; //no planets, so no longer alive (presumably due to planet loss in a bloody war)
    }

    public int GetTechnologyNeededCount_ForTechRace_EXP2()
    {
        int toReturn = 0;
        for ( int i = 0; i < TechTypeData.AbsolutelyAll.Count; i++ )
        {
            TechTypeData techData = TechTypeData.AbsolutelyAll[i];
            if ( techData == null )
                continue;
            if ( !techData.CanBeDirectlyResearched )
                continue;
            if ( techData.ShowsInBetrayalModeOnly )
                continue;
            if ( techData.NotRequiredForTechRace )
                continue;
            // RaceType.None stands for the player. For the player no race eligibility filter
            // applies, and known techs are counted from PlayerTechs.
            if ( this.TypeData.Type != RaceType.None )
            {
                //race specific
                if ( !techData.GetIsRaceEligible( this.TypeData.Type ) )
                    continue;
            }
            if ( !World.Instance.GetIsExpansionEnabled( techData.expansion ) )
                continue;
            toReturn++;
        }

        return toReturn;
    }

    public int GetTechnologyKnownCount_ForTechRace_EXP2()
    {
        int toReturn = 0;
        for ( int i = 0; i < TechTypeData.AbsolutelyAll.Count; i++ )
        {
            TechTypeData techData = TechTypeData.AbsolutelyAll[i];
            if ( techData == null )
                continue;
            if ( !techData.CanBeDirectlyResearched )
                continue;
            if ( techData.ShowsInBetrayalModeOnly )
                continue;
            if ( techData.NotRequiredForTechRace )
                continue;
            if ( this.TypeData.Type != RaceType.None )
            {
                if ( !techData.GetIsRaceEligible( this.TypeData.Type ) )
                    continue;

                if ( !this.ResearchedTechs[techData.Type] )
                    continue;
            }
            else
            {
                if ( !World.Instance.PlayerTechs[techData.Type] )
                    continue;
            }
            toReturn++;
        }
        return toReturn;
    }
    #endregion

    /// <summary>
    /// Special rule for betrayal: others get all your researched techs whenever they have a chance to do so.
    /// </summary>
    public void MutuallyShareAllTechsWithPlayer()
    {
        bool gainedSome = false;
        // Starts at SolettaArray, so any tech types before it are never shared. Sharing goes both
        // ways, and the player's multipliers are recalculated only when the player gains a tech.
        for ( TechType type = TechType.SolettaArray; type < TechType.Length; type++ )
        {
            if ( this.ResearchedTechs[type] )
            {
                if ( !World.Instance.PlayerTechs[type] )
                {
                    World.Instance.PlayerTechs[type] = true;
                    gainedSome = true;
                }
            }
            else
            {
                if ( World.Instance.PlayerTechs[type] )
                {
                    this.UnlockTech( type );
                }
            }
        }

        if ( gainedSome )
            RaceType.None.GetData().State.RecalculateHullAndShieldMultipliers( false );
    }

    public void DoRaceStepLogic( float effectiveDeltaTime )
    {
        if ( this.IsBetrayalControlledRace )
        {
            //real quick: mutually share all techs with the player
            this.MutuallyShareAllTechsWithPlayer();
        }

        MetaMapNode ourPlanet = this.GetMostCompatibleOwnedPlanet();
        // With no compatible planet the race runs no actions. Its queues are dropped so stale
        // actions do not linger.
        if ( ourPlanet == null )
        {
            this.CurrentCivicActions.Clear(); //just to get 'em outta here, cuz it could cause issues for some people
            this.CurrentMilitaryActions.Clear(); //just to get 'em outta here, cuz it could cause issues for some people
            this.CurrentSpecialActions.Clear(); //just to get 'em outta here, cuz it could cause issues for some people
        }
        else
        {
            //we've gotta a valid planet to do stuff from, let's go for it!
            if ( !this.GetIsStillAlive( true ) )
                return;

            if ( this.IsObscuraInvadedRace )
            {
                //overwrite all the factors to max values
                for ( InfluenceFactorType type = InfluenceFactorType.None; type < InfluenceFactorType.Length; type++ )
                {
                    if ( type == InfluenceFactorType.ObscuraHatred )
                        this.InfluenceFactors[type] = 3000f;
                    else
                        this.InfluenceFactors[type] = 0;
                }
                for ( AttitudeFactorType type = AttitudeFactorType.None; type < AttitudeFactorType.Length; type++ )
                {
                    for ( RaceType race = RaceType.None; race < RaceType.Length; race++ )
                    {
                        if ( type == AttitudeFactorType.ObscuraHatred )
                            this.AttitudeFactors[race][type] = 3000f;
                        else
                            this.AttitudeFactors[race][type] = 0;
                    }
                }
            }
            
            for ( int i = 0; i < this.CurrentCivicActions.Count; i++ )
            {
                RaceAction actionInSlot = this.CurrentCivicActions[i];

                if ( !actionInSlot.GetIsValid(true) )
                {
                    // EndAction returns true when it removed the slot. Only then is the index
                    // stepped back so the action that shifted down isn't skipped.
                    if ( this.EndAction( i, RaceActionSlot.Civic, false ) )
                        i--;
                }
                else if ( actionInSlot.DoActionStepLogic( effectiveDeltaTime ) )
                {
                    if ( this.EndAction( i, RaceActionSlot.Civic, false ) )
                    {
                        i--;
                        // EndTime is set after removal, and only for actions that completed, not
                        // for ones ended as invalid.
                        actionInSlot.EndTime = (float)World.Instance.SolarMonths;
                    }
                }
                else
                {
                    //just keep going!
                }
            }

            for ( int i = 0; i < this.CurrentMilitaryActions.Count; i++ )
            {
                RaceAction actionInSlot = this.CurrentMilitaryActions[i];

                if ( !actionInSlot.GetIsValid(true) )
                {
                    if ( this.EndAction( i, RaceActionSlot.Military, false ) )
                        i--;
                }
                else if ( actionInSlot.DoActionStepLogic( effectiveDeltaTime ) )
                {
                    if ( this.EndAction( i, RaceActionSlot.Military, false ) )
                    {
                        i--;
                        actionInSlot.EndTime = (float)World.Instance.SolarMonths;
                    }
                }
                else
                {
                    //just keep going!
                }
            }

            for ( int i = 0; i < this.CurrentSpecialActions.Count; i++ )
            {
                RaceAction actionInSlot = this.CurrentSpecialActions[i];

                if ( !actionInSlot.GetIsValid(true) )
                {
                    if ( this.EndAction( i, RaceActionSlot.Special, false ) )
                        i--;
                }
                else if ( actionInSlot.DoActionStepLogic( effectiveDeltaTime ) )
                {
                    if ( this.EndAction( i, RaceActionSlot.Special, false ) )
                    {
                        i--;
                        actionInSlot.EndTime = (float)World.Instance.SolarMonths;
                    }
                }
                else
                {
                    //just keep going!
                }
            }

            if ( this.IsSpacefaring )
            {
                //navy pics
                if ( this.GetIsUnderAttackFromFarSuperiorFoe() )
                {
                    this.CurrentNavalPriority = NavyPriorityType.DefendPlanets;
                }
                else if ( this.GetIsAttackingAny() )
                {
                    if ( this.GetIsUnderAttack() )
                        this.CurrentNavalPriority = NavyPriorityType.HalfAttack;
                    else
                        this.CurrentNavalPriority = NavyPriorityType.FullAttack;
                }
                else if ( this.GetIsUnderAttack() )
                    this.CurrentNavalPriority = NavyPriorityType.DefendEverything;
                else if ( this.GetIsAnyAllyUnderAttack() )
                    this.CurrentNavalPriority = NavyPriorityType.DefendAlliedPlanets;
                else
                {
                    // The peacetime priority is re-rolled only when leaving a wartime priority. An
                    // existing peacetime choice stays fixed.
                    if ( !this.CurrentNavalPriority.GetData().IsPeacetimeType )
                        this.SetPeacetimeNavyPriorityType();
                }
            }
        }
    }

    public void SetPeacetimeNavyPriorityType()
    {
        workingNavyPriorityTypes.Clear();
        for ( int i = 0; i < NavyPriorityTypeData.PeacetimeTypes.Count; i++ )
        {
            NavyPriorityTypeData data = NavyPriorityTypeData.PeacetimeTypes[ i ];
            if ( data.Type == NavyPriorityType.Raid
                  && this.TypeData.NeverRaid )
                continue; //races that do not raid don't use this
            workingNavyPriorityTypes.Add( data );
        }
        // Races marked NeverRaid never get Raid. If no peacetime types remain, the current
        // priority is left unchanged.
        if ( workingNavyPriorityTypes.Count > 0 )
            this.CurrentNavalPriority
                = workingNavyPriorityTypes[Configuration.PermanentRandom.Next( 0,
                                                                      workingNavyPriorityTypes.Count )].Type;
        workingNavyPriorityTypes.Clear();
    }


    #region Armada Management
    public void ReevaluateAllArmadaPriorities()
    {
        //don't touch these while under the Obscura
        if ( this.IsBetrayalControlledRace )
            return;

        // The flag is cleared up front, so a recalculation requested while this runs is not lost.
        this.WantsFleetPriorityRecalculation = false;
        //this is a pretty complicated method

        //a quick initial step: clear all WorkingHaveAlreadyAssignedPriorityThisCycle
        this.DoForArmadas( delegate(Armada armada)
        {
            armada.WorkingHaveAlreadyAssignedPriorityThisCycle = false;
        } );

        //first step: ensure all of our planets have planet defense!
        this.DoForPlanets(delegate(MetaMapNode planet)
            {
                //always have a default fleet defending stationary
                if ( planet.DefenseArmadas.Count > 0 )
                {
                    // The first stationed armada always becomes the planet's fixed defender,
                    // regardless of its strength.
                    Armada bestCandidate = planet.DefenseArmadas[0];
                    bestCandidate.CurrentPriority = ShipPriorityType.DefendPlanet;
                    bestCandidate.DoOnPriorityChangeLogic( planet, false );
                    bestCandidate.WorkingHaveAlreadyAssignedPriorityThisCycle = true; //prevent second processing
                }
                else
                {
                    //someone is flying to defend it? great, we're done
                    bool foundIncomingDefenseFleet = false;
                    // If a fleet is already flying here with DefendPlanet, nothing more is sent.
                    // This stops each pass from dispatching another defender to the same planet.
                    this.DoForArmadas( delegate (Armada armada) {
                        if ( foundIncomingDefenseFleet )
                            return;

                        if ( !armada.ParentNode.TypeData.IsFleetNode )
                            return;
                        if ( armada.ParentNode.Destination != planet )
                            return;

                        if ( armada.CurrentPriority != ShipPriorityType.DefendPlanet )
                            return;

                        foundIncomingDefenseFleet = true;
                    } );
                    if ( foundIncomingDefenseFleet )
                        return;

                    Armada foundArmada = null;
                    // Only armadas in flight (fleet nodes) can be picked, except those already
                    // flying to defend somewhere.
                    this.DoForArmadas( delegate(Armada armada)
                    {
                        if ( foundArmada != null )
                            return;
                        if ( armada.WorkingHaveAlreadyAssignedPriorityThisCycle )
                            return;
                        if ( !armada.ParentNode.TypeData.IsFleetNode )
                            return;

                        if ( armada.ParentNode.Destination != null
                            && armada.CurrentPriority == ShipPriorityType.DefendPlanet )
                            return;

                        foundArmada = armada;
                    } );

                    if ( foundArmada == null )
                    {
                        //none of our armadas are available, so instead let's take one from an already-ours planet that has multiple!
                        MetaMapNode bestPlanetToBorrowFrom = null;
                        this.DoForPlanets(delegate(MetaMapNode otherPlanet)
                            {
                                // Borrowing is only from planets with at least two defenders, so
                                // the donor keeps one. The planet with the most defenders wins,
                                // and ties keep the earlier one.
                                if ( otherPlanet.DefenseArmadas.Count <= 1 )
                                    return;

                                if ( bestPlanetToBorrowFrom != null
                                    && bestPlanetToBorrowFrom.DefenseArmadas.Count >= otherPlanet.DefenseArmadas.Count )
                                    return;

                                bestPlanetToBorrowFrom = otherPlanet;
                            } );
                        if ( bestPlanetToBorrowFrom != null )
                            foundArmada = bestPlanetToBorrowFrom.DefenseArmadas[0];
                    }
                    if ( foundArmada == null )
                    {
                        //ugh, none of THEIR planets have possibilities... let's borrow one from an outpost!
                        MetaMapNode bestOutpostToBorrowFrom = null;
                        // Outposts can be stripped down to zero defenders, unlike planets.
                        this.DoForOutposts(delegate(MetaMapNode outpost)
                            {
                                if ( outpost.DefenseArmadas.Count <= 0 )
                                    return;

                                if ( bestOutpostToBorrowFrom != null
                                    && bestOutpostToBorrowFrom.DefenseArmadas.Count >= outpost.DefenseArmadas.Count )
                                    return;

                                bestOutpostToBorrowFrom = outpost;
                            } );
                        if ( bestOutpostToBorrowFrom != null )
                            foundArmada = bestOutpostToBorrowFrom.DefenseArmadas[0];
                    }
                    if ( foundArmada != null )
                    {
                        //now we're guaranteed to have found one
                        foundArmada.CurrentPriority = ShipPriorityType.DefendPlanet;
                        // Passing true detaches the armada, and the returned node is what gets
                        // sent toward the planet. This step assumes the returned node is non-null.
                        MetaMapNode previousNode = foundArmada.DoOnPriorityChangeLogic( foundArmada.ParentNode, true );

                        previousNode.SetDestination( planet );

                        foundArmada.WorkingHaveAlreadyAssignedPriorityThisCycle = true; //prevent second processing
                    }
                }
            });

        ZenmevelEnumIndexedArray_ShipPriorityType<int> workingCurrentCounts = tempStatic_ReevaluateAllShipPriorities_Current,
                                                    desiredCounts = tempStatic_ReevaluateAllShipPriorities_Desired;
        List<int> priorityRaidingTargetIDs = tempStatic_priorityRaidingTargetIDs;
        int actualArmadaCount;

        //now we're guaranteed to have default planet defenders, so we can do our base-level calculations now
        for ( ShipPriorityType type = ShipPriorityType.DefendPlanet; type < ShipPriorityType.Length; type++ )
        {
            workingCurrentCounts[type] = 0;
            desiredCounts[type] = 0;
        }
        priorityRaidingTargetIDs.Clear();
        actualArmadaCount = 0;
        // Armadas already fixed as default defenders earlier in this pass are left out, so quotas
        // are computed only over the free armadas.
        for ( int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++ )
        {
            MetaMapNode planet = World.Instance.AllMetaMapNodes[ i ];
            if ( planet.Owner != this.TypeData )
                continue;
            if ( planet.GetHasBeenDestroyed() )
                continue;
            if ( planet.TypeData.IsRogueFleet )
                continue;

            for ( int j = 0; j < planet.DefenseArmadas.Count; j++ )
            {
                Armada armada = planet.DefenseArmadas[ j ];
                if ( armada.WorkingHaveAlreadyAssignedPriorityThisCycle )
                    continue;

                workingCurrentCounts[armada.CurrentPriority]++;
                actualArmadaCount++;
            }
        }

        // Called with false so the Obscura check is skipped. The race has no major planet left,
        // only outposts and fleets, and all its free armadas are set to raid.
        if ( !this.GetIsStillAlive( false ) )
        {
            //if that's all that remains to us, then they're all on eradication now...
            desiredCounts[ShipPriorityType.Raiding] = actualArmadaCount;

            //remember who killed our last planet, so we can target them specifically
            if ( this.RaceThatTookOurLastPlanet != RaceType.None )
            {
                // Only the planets of the race that took the last planet are targeted. If that
                // race is None, the list stays empty and raiders get no forced destination.
                this.RaceThatTookOurLastPlanet.GetData().State.DoForPlanets( delegate ( MetaMapNode planet )
                {
                    priorityRaidingTargetIDs.Add( planet.PrimaryKeyID );
                } );
            }
        }
        else
        {
            //don't forget to add all of our actions to the priorityRaidingTargetIDs list!
            bool haveFoundRaidingTarget = false;
            for ( int i = 0; i < this.CurrentMilitaryActions.Count; i++ )
            {
                RaceAction ra = this.CurrentMilitaryActions[ i ];
                if ( !ra.TypeData.IsAttackAction )
                    continue;
                if ( ra.TargetNode == null )
                    continue;
                if ( ra.GetNeedsToWaitMoreBeforeAttacking() )
                    continue;
                priorityRaidingTargetIDs.Add( ra.TargetNode.PrimaryKeyID );
                haveFoundRaidingTarget = true;
            }
            for ( int i = 0; i < this.CurrentCivicActions.Count; i++ )
            {
                RaceAction ra = this.CurrentCivicActions[ i ];
                if ( !ra.TypeData.IsAttackAction )
                    continue;
                if ( ra.TargetNode == null )
                    continue;
                if ( ra.GetNeedsToWaitMoreBeforeAttacking() )
                    continue;
                priorityRaidingTargetIDs.Add( ra.TargetNode.PrimaryKeyID );
                haveFoundRaidingTarget = true;
            }

            if ( !haveFoundRaidingTarget )
            {
                World.Instance.DoForRacesMeeting( null, delegate ( RaceState Other )
                {
                    if ( Other == this )
                        return; //you can't attack yourself
                    if ( Other.CurrentAlliance != AllianceType.None
                        && Other.CurrentAlliance == this.CurrentAlliance )
                        return; //or someone of your own alliance
                    // Only races that own outposts are considered, because the targets added are
                    // their outposts, not their planets.
                    int otherOutpostCount = Other.GetNumberOfOwnedOutposts();
                    if ( otherOutpostCount <= 0 )
                        return;

                    bool attackingThem = false;
                    if ( this.GetIsAttacking( Other ) ) //if you're attacking them, a lot of suprise can be had (or often you can take their planet, which is nice)
                        attackingThem = true;
                    else if ( Other.GetIsAttacking( this ) ) //same thing if they're attacking you
                        attackingThem = true;
                    else if ( this.GetAttitude( Other.TypeData.Type ) <= -90f )
                        attackingThem = true; //this is a race that hates 'em, so attack!
                    else if ( otherOutpostCount >= 3
                             && this.GetAttitude( Other.TypeData.Type ) <= -25f )
                        attackingThem = true; //this is a LONG race

                    if ( attackingThem )
                    {
                        Other.DoForOutposts( delegate ( MetaMapNode outpost )
                        {
                            priorityRaidingTargetIDs.Add( outpost.PrimaryKeyID );
                        } );
                    }
                } );

                //if you're not allied to the federation, you will aggressively target the player when your influence with them is low
                if ( this.CurrentAlliance != AllianceType.Federation )
                {
                    bool attackingThem = false;
                    // Toward the player, Influence stands in for attitude, with the same -90 and
                    // -25 thresholds. The three-outpost count here includes every player-owned
                    // dockable node.
                    if ( this.Influence <= -90f )
                        attackingThem = true; //this is a race that hates 'em, so attack!
                    else if ( this.Influence <= -25f )
                    {
                        //this is a LONG race
                        int playerOutpostCount = 0;
                        World.Instance.DoForNodesMeeting( null, delegate ( MetaMapNode node )
                        {
                            if ( !node.GetIsPlayerOwned( true ) )
                                return; //wrong owner, keep going
                            if ( !node.TypeData.IsDockableNode )
                                return; //incorrect type for these purposes, toss it
                            playerOutpostCount++;
                        } );
                        if ( playerOutpostCount >= 3 )
                            attackingThem = true;
                    }

                    //aggro on the players!
                    if ( attackingThem )
                        World.Instance.DoForNodesMeeting( null, delegate ( MetaMapNode node )
                        {
                            if ( !node.GetIsPlayerOwned( true ) )
                                return; //wrong owner, keep going
                            if ( !node.TypeData.IsDockableNode )
                                return; //incorrect type for these purposes, toss it
                            priorityRaidingTargetIDs.Add( node.PrimaryKeyID );
                        } );
                }
            }

            //now use that to help calculate the numbers
            bool haveRaidSomething = (priorityRaidingTargetIDs.Count > 0) || this.GetHasCurrentActionOfType( RaceActionType.Privateering );
            NavyPriorityTypeData priorityType = this.CurrentNavalPriority.GetData();
            // Percents are whole numbers from 0 to 100, and the integer division truncates. With 7
            // armadas at 30%, that gives 30*7/100 = 2. Rounding losses mean the desired counts can
            // add up to less than actualArmadaCount.
            for ( ShipPriorityType type = ShipPriorityType.DefendPlanet; type < ShipPriorityType.Length; type++ )
            {
                // When any raid target exists, every non-DefendPlanet share is redirected into
                // Raiding. Stationary planet defence stays at its own percentage.
                if ( haveRaidSomething && type != ShipPriorityType.DefendPlanet )
                    desiredCounts[ShipPriorityType.Raiding] += priorityType.Percents[type] * actualArmadaCount / 100;
                else
                    desiredCounts[type] += priorityType.Percents[type] * actualArmadaCount / 100;
            }
        }

        //now, systematically go through and handle each one... 
        for ( int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++ )
        {
            MetaMapNode planet = World.Instance.AllMetaMapNodes[ i ];
            if ( planet.Owner != this.TypeData )
                continue;
            if ( planet.GetHasBeenDestroyed() )
                continue;
            if ( planet.TypeData.IsRogueFleet )
                continue;

            for ( int j = 0; j < planet.DefenseArmadas.Count; j++ )
            {
                Armada armada = planet.DefenseArmadas[ j ];

                if ( armada.WorkingHaveAlreadyAssignedPriorityThisCycle )
                    continue;

                //first: ensure that this armada has sufficient room to be itself
                if ( workingCurrentCounts[armada.CurrentPriority] > desiredCounts[armada.CurrentPriority] )
                {
                    //currently in a slot we shouldn't be in... try to fix that.
                    ShipPriorityType bestReplacement = ShipPriorityType.None;
                    for ( ShipPriorityType type = ShipPriorityType.DefendPlanet; type < ShipPriorityType.Length; type++ )
                    {
                        if ( workingCurrentCounts[type] >= desiredCounts[type] )
                            continue; //don't want more of these
                        bestReplacement = type;
                    }
                    if ( bestReplacement != ShipPriorityType.None )
                    {
                        // The working counts are decremented and incremented around the change so
                        // later armadas in this pass see the updated tallies.
                        workingCurrentCounts[armada.CurrentPriority]--;
                        armada.CurrentPriority = bestReplacement;
                        workingCurrentCounts[armada.CurrentPriority]++;
                    }
                }

                //now something that is going to be more interesting: will it move?
                MetaMapNode newDestination = armada.DoOnPriorityChangeLogic( planet, false );
                if ( armada.CurrentPriority == ShipPriorityType.Raiding
                    && newDestination != null && newDestination.TypeData.IsFleetNode
                    && priorityRaidingTargetIDs.Count > 0 )
                {
                    // Picks one target at random from the pooled IDs, so a node listed twice (say,
                    // both an action target and a hated race's outpost) is twice as likely to be
                    // chosen. Targets are stored by ID and looked up again, which is why a null
                    // result has to be tolerated.
                    MetaMapNode targetPlanet = World.Instance.FindMetaMapNodeByID( priorityRaidingTargetIDs[ Configuration.PermanentRandom.Next( 0, priorityRaidingTargetIDs.Count ) ] );
                    if ( targetPlanet != null ) //might have been destroyed since being put in
                        newDestination.SetDestination( targetPlanet );
                }

                // DoOnPriorityChangeLogic can move the armada off this planet's DefenseArmadas
                // list. When that happens the next armada slides into slot j, so j is stepped back
                // to avoid skipping it.
                if ( !planet.DefenseArmadas.Contains( armada ) ) //gone between steps
                    j--;
            }
            // Same guard one level up: if the node left AllMetaMapNodes during this pass, the
            // index is stepped back so the node that shifted into slot i still gets processed.
            if ( !World.Instance.AllMetaMapNodes.Contains( planet ) ) //gone between steps
                i--;
        }
    }
    #endregion

    public float GetDesiredGroundSoldierPercentage()
    {
        float toReturn = this.TypeData.DesiredGroundSoldierPercentage;
        // A base value of 0 is never raised. Other values below 0.5 are lifted to 0.5 while the
        // race is warlike or under attack.
        if ( toReturn == 0f )
            return toReturn; //it's maxed out, no point to anything else

        if ( toReturn < 0.5f && ( this.CurrentState == RaceStatus.Warlike
                                 || this.GetIsUnderAttack() ) )
            toReturn = 0.5f; //if they're warlike or under attack, get more soldiers!
        return toReturn;
    }
}
