/*
 * Manages per-turn and per-battle combat state: matching ships by type and capture, resetting
 * counters at the start of each turn, setting debris radii from the starting radius, and limiting
 * how many non-player flagships are shown. The flagship limiter groups each non-player side's lead
 * flagships into reusable scratch lists in workingFlagshipSides. It then computes a cap that never
 * falls below the value stored from the previous call, and hides or unhides ships by setting
 * IsCompletelyHiddenAndDisabled. Normal and Obscura flagships are handled by separate calls, and
 * each keeps its own stored cap.
 */
using System.Collections.Generic;

public partial class CombatEncounter
{
	#region Overall High Level
	/// <summary>
	/// Returns false whenever TypeToMatch is None; otherwise returns whether "a matching ship
	/// exists" equals mustFindOne, so mustFindOne=false succeeds only when no ship matches.
	/// </summary>
	private bool ShipConditionMatchSuccess(ShipType TypeToMatch, bool mustBeCaptured, bool mustFindOne)
	{
		if (TypeToMatch != ShipType.None)
		{
			bool foundOne = false;
			DoForShips(delegate(Ship drone)
			{
				// The flag is already set, so later ships are skipped inside the delegate.
				if(foundOne)return;
				if (drone.Design.TypeData.Type == TypeToMatch)
				{
					if (!(mustBeCaptured && !drone.IsCaptured))
					{
						foundOne = true;
					}
				}
			});
			if (foundOne == mustFindOne)
				return true;
		}
		return false;
	}
	#endregion
	#region Start of Combat Step
	#region Step 2.
	public void DoBeforeTurnLogic()
	{
		// These per-turn counters start each turn at zero, before ships run their own before-turn
		// logic.
		NonSimWithdrawTurnsAddedLastTurn = 0;
		NonSimDockingTurnsAddedLastTurn_FromAbilityUse = 0;
		NonSimDockingTurnsAddedLastTurn_FromDMG = 0;
		DoForShips(delegate(Ship ship)
		{
			ship.DoShipBeforeTurnLogic();
		});
		// Clears each shot's fired-this-turn flag so only shots fired in the new turn are marked.
		for (int i = 0; i < Shots.Count; i++)
			Shots[i].WasFiredThisTurnNonSim = false;
		World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn = 2.5f;
		World.Instance.CurrentCombat.CurrentTurn++;
	}
	#endregion
	#region Step 3.
	public int GetEffective_CombatDebrisSpawnRadius()
	{
		// All three debris radii are fixed offsets from OverallRadiusAtStart; with a start radius
		// of 1000 they are 2700, 3100 and 3200, so despawning begins beyond the spawn ring.
		return 1700 + OverallRadiusAtStart;
	}
	public int GetEffective_CombatDebrisDespawnSpawnStartRadius()
	{
		return 2100 + OverallRadiusAtStart;
	}
	public int GetEffective_CombatDebrisDespawnSpawnEndRadius()
	{
		return 2200 + OverallRadiusAtStart;
	}
	#endregion
	#region Step 11.
	public void CalculateShowingAndHidingOfExcessFlagships(bool IsCallFromStartOfBattle,bool IsForObscura)
	{
		// The lists are scratch storage kept between calls; they are cleared here and again at the
		// end, and reused by index rather than rebuilt.
		for (int i = 0; i < workingFlagshipSides.Count; i++)
			workingFlagshipSides[i].Clear();

		int visibleFlagships = 0;
		int totalVissibleNumberNotDisabledAndHidden = 0;
		int totalVissibleNumberDisabledAndHidden = 0;

		int currentIndex = -1;

		//first generate a list of flagships for each group to which they belong.
		int mostFlagshipsInAGroup = 0;

        for (int i = 0; i < Sides.Count; i++)
        {
            var side = Sides[i];

            if(side.SideType == CombatSideType.Player)
            {
                continue;
            }

			bool isAFirstFlagshipForSide = true;
			for (int j = 0; j < side.Flocks.Count; j++)
			{
				var flock = side.Flocks[j];
				if (flock == null)
                {
                    continue;
                }
				Ship currentFlagship = flock.GetLeadShip();
				if (currentFlagship == null || currentFlagship.Design.TypeData.IsFlagshipType == false)
					continue;

				if ((currentFlagship.Design.TypeData.IsCenterpieceForShipGroup == ShipGroup.Obscura) != IsForObscura)
					continue;

				// currentIndex advances once per side with at least one qualifying flagship, so
				// each non-player side gets its own list.
				if (isAFirstFlagshipForSide)
				{
					isAFirstFlagshipForSide = false;
					currentIndex++;

					// This counts sides that have qualifying flagships, not flagships within one
					// side.
					mostFlagshipsInAGroup++;
					if (workingFlagshipSides.Count <= currentIndex)
						workingFlagshipSides.Add(new List<Ship>());
				}

				visibleFlagships++;
				if (currentFlagship.IsCompletelyHiddenAndDisabled)
					totalVissibleNumberDisabledAndHidden++;
				else
					totalVissibleNumberNotDisabledAndHidden++;

                
				workingFlagshipSides[currentIndex].Add(currentFlagship);
				//take note that this flock belonged to this current, and that the index is valid
				//also increment the most flagships in a group counter
			}
		}

        if (mostFlagshipsInAGroup > 5)
            mostFlagshipsInAGroup = 5;

        // Example: 7 qualifying sides are capped to 5, giving 15, which the normal minimum then
        // raises to 18; 2 Obscura sides give 6.
        int MaximumShowingForThisBattle = mostFlagshipsInAGroup * 3;

        if (IsForObscura)
        {
            //make sure obscura have minimum 4
            if (MaximumShowingForThisBattle < 4)
                MaximumShowingForThisBattle = 4;

            // The cap only ratchets upward across calls, so ships shown earlier in the battle are
            // not later hidden by a smaller cap.
            if (MaximumShowingForThisBattle < LastCalculatedEffectiveMaxObscuraFlagships)
                MaximumShowingForThisBattle = LastCalculatedEffectiveMaxObscuraFlagships;

            LastCalculatedEffectiveMaxObscuraFlagships = MaximumShowingForThisBattle;
        }
        else
        {
            //make sure normal have minimum value of 18
            if (MaximumShowingForThisBattle < 18)
                MaximumShowingForThisBattle = 18;

            if (MaximumShowingForThisBattle < LastCalculatedEffectiveMaxNormalFlagships)
                MaximumShowingForThisBattle = LastCalculatedEffectiveMaxNormalFlagships;

            LastCalculatedEffectiveMaxNormalFlagships = MaximumShowingForThisBattle;
        }


        // Everything fits under the cap, so every ship hidden earlier is shown again.
        if (visibleFlagships <= MaximumShowingForThisBattle)
		{
			if (totalVissibleNumberDisabledAndHidden > 0)
			{
				for (int i = 0; i < workingFlagshipSides.Count; i++)
				{
					var ships = workingFlagshipSides[i];
					for (int j = 0; j < ships.Count; j++)
						ships[j].IsCompletelyHiddenAndDisabled = false;
				}
			}
		}
		else if (totalVissibleNumberNotDisabledAndHidden > MaximumShowingForThisBattle)
		{
			// Hiding happens only at battle start; later calls with too many visible ships leave
			// the visibility flags unchanged.
			if (IsCallFromStartOfBattle)
			{

				var debug_doLimiter = 0;
				// Each pass hides at most one visible ship per side, round-robin, so a pass can go
				// below the cap; at most 40 passes run.
				while (totalVissibleNumberNotDisabledAndHidden > MaximumShowingForThisBattle && debug_doLimiter < 40)
				{
					//Hide some til we get it down to right values
					for (int i = 0; i < workingFlagshipSides.Count; i++)
					{
						var ships = workingFlagshipSides[i];
						for (int j = 0; j < ships.Count; j++)
						{
							var ship = ships[j];
							if (ship.IsCompletelyHiddenAndDisabled == false)
							{
								ship.IsCompletelyHiddenAndDisabled = true;
								totalVissibleNumberDisabledAndHidden++;
								totalVissibleNumberNotDisabledAndHidden--;
								// Leaves only the inner loop, moving on to the next side.
								break;
							}
						}
					}

					debug_doLimiter++;
				}
			}
		}
		else if (totalVissibleNumberDisabledAndHidden > 0 && totalVissibleNumberNotDisabledAndHidden < MaximumShowingForThisBattle)
		{
			//Show some til we get it down to right values
			//find a good type that has the "smallest" visible from its set
			int indexOfTypeSmallestVisible = 0;
			// Sentinel larger than any side's visible count, so the first non-empty side always
			// sets the minimum.
			int minvalueVisibleForATypeFound = 100000; //quick dirty
			int sizeOfThisType;

			//find the set with the least visible & unhidden
			for (int i = 0; i < workingFlagshipSides.Count; i++)
			{
				var ships = workingFlagshipSides[i];
				if (ships.Count == 0)
					continue;

				sizeOfThisType = 0;
				for (int j = 0; j < ships.Count; j++)
				{
					var ship = ships[j];
					if (ship.IsCompletelyHiddenAndDisabled == false)
						sizeOfThisType++;
				}
				// Strict less-than means ties go to the lowest index; visible counts of 3,1,1 pick
				// index 1.
				if (sizeOfThisType < minvalueVisibleForATypeFound)
				{
					minvalueVisibleForATypeFound = sizeOfThisType;
					indexOfTypeSmallestVisible = i;
				}
			}

			//unhide one from the least visible & unhidden
			var typeSet = workingFlagshipSides[indexOfTypeSmallestVisible];
			sizeOfThisType = 0;
			// Unhides at most one ship per call; if the chosen side has none hidden, nothing
			// changes.
			for (int i = 0; i < typeSet.Count; i++)
			{
				var ship = typeSet[i];
				if (ship.IsCompletelyHiddenAndDisabled == true)
				{
					ship.IsCompletelyHiddenAndDisabled = false;
					totalVissibleNumberDisabledAndHidden--;
					totalVissibleNumberNotDisabledAndHidden++;
					break;
				}
			}
		}




		//always do this last:
		for (int i = 0; i < workingFlagshipSides.Count; i++)
		{
			var set = workingFlagshipSides[i];

			//if we only show 1 of 4 flagships for some other player... then that other player cannot tell the player
//has more.we therefore show minimum 2 of anything. do this after all tricky logic above
			int visibleNumberInSet = 0;
			int hiddenNumberInSet = 0;
			for (int j = 0; j < set.Count; j++)
			{
				if (set[j].IsCompletelyHiddenAndDisabled)
					hiddenNumberInSet++;
				else
					visibleNumberInSet++;
			}

			// Runs after the cap logic and can push the total above the cap: any side with hidden
			// ships gets unhidden in list order until two are visible.
			if (hiddenNumberInSet > 0 && visibleNumberInSet < 2)
			{
				for (int j = 0; j < set.Count; j++)
				{
					if (visibleNumberInSet >= 2)
						break;
					else if (set[j].IsCompletelyHiddenAndDisabled)
					{
						visibleNumberInSet++;
						set[j].IsCompletelyHiddenAndDisabled = false;
					}
				}
			}
		}

        // Releases the ship references so the scratch lists hold nothing between calls.
        for (int i = 0; i < workingFlagshipSides.Count; i++)
            workingFlagshipSides[i].Clear();
    }
    #endregion
    #endregion
}
