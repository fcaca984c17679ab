/*
 * Runs one month of diplomatic, military and political upkeep for a single race, as part of
 * RaceState. Each step reads or shifts this race's influence factors, attitude factors, alliance
 * or state, and many steps also shift other races' attitudes toward it, so their order matters.
 * Alliance exits run before the dominance check, forced states are set before the
 * population-driven state machine, and truce counters tick down only after they have forced this
 * month's state. Cross-race work walks World.Instance.Races or uses DoForRacesMeeting. New actions
 * go through RaceAction.Create, then StartNewAction, then DoActionJustChosenLogic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Steamworks;

public partial class RaceState {

	/// <summary>
	/// stillHasPlanets gates only spy-probe production, and Month drives the every-second and
	/// every-third month checks further down as well as CheckForPoliticalChanges. The method
	/// returns nothing; every effect is a change to this race, to other races or to World.Instance.
	/// </summary>
	private void DoRaceMonthLogic_Spacefaring(bool stillHasPlanets, int Month){

		// An Obscura-invaded race has every researched tech cleared each month it runs, so any
		// tech it gains is lost again at the next monthly pass.
		if (IsObscuraInvadedRace){
			for(TechType tech = TechType.None; tech < TechType.Length; tech++){
				ResearchedTechs[tech] = false;
			}
		}

		// Only unaligned races gain federation points here; joining any alliance stops the monthly
		// gain.
		if(CurrentAlliance == AllianceType.None){
			ShiftFederationPoints(TypeData.FederationPointsGainedPerMonthAfterSpacefaring, false);
		}

		if(HasBoostedScienceRateForXMonthsOutOfFearOfHydral > 0){
			HasBoostedScienceRateForXMonthsOutOfFearOfHydral--;
		}

		// A member loses influence only while its Influence is strictly above the alliance's
		// LosesInfluenceIfGreaterThan value, so influence drifts down toward that value and then
		// stops. Example: with a value of 20 and Influence 25, the race loses 0.3 of the
		// alliance's loss factor each month until Influence is 20 or lower.
		if(CurrentAlliance != AllianceType.None && CurrentAlliance.GetData().HostileAllianceInfluenceLossType != InfluenceFactorType.None){
			int requiredToLosePoints = CurrentAlliance.GetData().LosesInfluenceIfGreaterThan;
			if(Influence > requiredToLosePoints){
				ShiftInfluence(CurrentAlliance.GetData().HostileAllianceInfluenceLossType, 0.3f, false);
			}
		}

		// Unaligned races that are not yet spacefaring lose influence once the federation has
		// formed. They also lose attitude toward every Federation member, using the strategic
		// difficulty's per-month amounts.
		if(CurrentAlliance == AllianceType.None && IsSpacefaring == false && World.Instance.HasFederationFormed){
			ShiftInfluence(InfluenceFactorType.FederationBeforeSpacefaring, World.Instance.DifficultyStrategic.LostInfluencePerMonthWhenFederationExistsAndNotYetSpacefaring, false);
			for(int i = 0; i < World.Instance.Races.Count; i++){
				RaceState rs = World.Instance.Races[i];
				if(rs.CurrentAlliance == AllianceType.Federation){
					ShiftAttitude(rs.TypeData.Type, AttitudeFactorType.FederationBeforeSpacefaring, World.Instance.DifficultyStrategic.LostAttitudeWithFederationRacesPerMonthWhenFederationExistsAndNotYetSpacefaring, false);
				}
			}
		}

		// The presence of a FearEmpire alliance pushes unaligned races down in influence. It also
		// lowers their attitude toward members of both the Federation and the FearEmpire.
		if(CurrentAlliance == AllianceType.None && World.Instance.GetDoesAllianceExist(AllianceType.FearEmpire)){
			ShiftInfluence(InfluenceFactorType.WarinessFromFearEmpire, World.Instance.DifficultyStrategic.LostInfluencePerMonthFromFearEmpireAndNotInAlliance, false);
			for(int i = 0; i < World.Instance.Races.Count; i++){
				RaceState rs = World.Instance.Races[i];
				if(rs.CurrentAlliance == AllianceType.Federation || rs.CurrentAlliance == AllianceType.FearEmpire){
					ShiftAttitude(rs.TypeData.Type, AttitudeFactorType.WarinessFromFearEmpire, World.Instance.DifficultyStrategic.LostAttitudePerMonthFromFearEmpireAndNotInAlliance, false);
				}
			}
		}

		// The same wariness applies when a Technocracy exists, this time aimed at Federation and
		// Technocracy members.
		if(CurrentAlliance == AllianceType.None && World.Instance.GetDoesAllianceExist(AllianceType.Technocracy)){
			ShiftInfluence(InfluenceFactorType.WarinessFromTechnocracy, World.Instance.DifficultyStrategic.LostInfluencePerMonthFromFearEmpireAndNotInAlliance, false);
			for(int i = 0; i < World.Instance.Races.Count; i++){
				RaceState rs = World.Instance.Races[i];
				if(rs.CurrentAlliance == AllianceType.Federation || rs.CurrentAlliance == AllianceType.Technocracy){
					ShiftAttitude(rs.TypeData.Type, AttitudeFactorType.WarinessFromTechnocracy, World.Instance.DifficultyStrategic.LostAttitudePerMonthFromFearEmpireAndNotInAlliance, false);
				}
			}
		}

		// In the tech-race mode, progress is the fraction of needed technologies already known.
		// Races that own no planets count as behind or dead.
		if(World.Instance.GameMode == GameModeType.TechRace_EXP2){
			int numBehindOrDead = 0;
			float AIScore = (float)GetTechnologyKnownCount_ForTechRace_EXP2() / (float)GetTechnologyNeededCount_ForTechRace_EXP2();

			for(int i = 0; i < World.Instance.Races.Count; i++){
				RaceState rs = World.Instance.Races[i];
				if(rs.GetNumberOfOwnedPlanets(false) > 0){
					float opponentScore = (float)rs.GetTechnologyKnownCount_ForTechRace_EXP2() / (float)rs.GetTechnologyNeededCount_ForTechRace_EXP2();
					// A rival counts as ahead only when it leads by more than 5 percentage points.
					// The attitude penalty scales with the gap in percent. Example: own score 0.40
					// and rival 0.50 give a 10-point gap, so the shift is ten times
					// LostAttitudePerMonthFromBehindInTechRacePerPercent.
					if(opponentScore > AIScore + 0.05f){
						ShiftAttitude(rs.TypeData.Type, AttitudeFactorType.LosingTechRace, World.Instance.DifficultyStrategic.LostAttitudePerMonthFromBehindInTechRacePerPercent * (opponentScore - AIScore) * 100f, false);
						numBehindOrDead++;
					}
					else{
						// we're no longer behind them in science, so we can decrease the attitude
						if(AttitudeFactors[rs.TypeData.Type][AttitudeFactorType.LosingTechRace] > 0f){
							// Once no longer behind, the LosingTechRace factor recovers by ten
							// per-percent steps each month and is clamped so it never goes below
							// zero.
							AttitudeFactors[rs.TypeData.Type][AttitudeFactorType.LosingTechRace] -= World.Instance.DifficultyStrategic.LostAttitudePerMonthFromBehindInTechRacePerPercent * 10f;
							if(AttitudeFactors[rs.TypeData.Type][AttitudeFactorType.LosingTechRace] < 0){
								AttitudeFactors[rs.TypeData.Type][AttitudeFactorType.LosingTechRace] = 0;
							}
						}
					}
				}
				else{
					numBehindOrDead++;
				}
			}
			// If this race already holds a ResearchScramble_TechRace action among those
			// DoForActions visits, the count is reset so a second scramble cannot start.
			DoForActions(delegate(RaceAction a)
			{
				if (a.Type == RaceActionType.ResearchScramble_TechRace){
					numBehindOrDead = 0;
				}
			});

			// do research scramble, if at least half (arbitrarily) of the rest of the game has fallen behind or been killed
			if(numBehindOrDead >= 6){
				if(GetMonthsSinceActionLastUsed(RaceActionType.ResearchScramble_TechRace) > 24){
					RaceAction action = RaceAction.Create(this, RaceActionType.ResearchScramble_TechRace);
					MetaMapNode bestNode = null;
					float bestValue = 0f;
					// Only major dockable nodes are scored. Science-boost buildings add building
					// count times ScientificResearchAddition, and each penalty building present
					// then multiplies the running total. Example: two buildings adding 5 give 10,
					// and one penalty building with multiplier 0.5 brings that to 5. A node must
					// score above zero to be chosen, so bestNode stays null when none does.
					for(int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++){
						MetaMapNode mmn = World.Instance.AllMetaMapNodes[i];
						float thisValue = 0f;
						float boost = mmn.GetRCIImpact(RCIBarType.Medical, RCIImpact.ScienceImprovement);
						if(mmn.TypeData.IsMajorDockableNode){
							// pumped up by science cap-raising buildings
							for(int v = 0; v < NodeBuildingTypeData.ScienceBoosts.Count; v++){
								if(mmn.Buildings[NodeBuildingTypeData.ScienceBoosts[v].Type] > 0){
									boost = mmn.Buildings[NodeBuildingTypeData.ScienceBoosts[v].Type] * NodeBuildingTypeData.ScienceBoosts[v].ScientificResearchAddition;
									thisValue += boost;
								}
							}
							// dragged down by science cap-lowering buildings
							for(int v = 0; v < NodeBuildingTypeData.SciencePenalties.Count; v++){
								if(mmn.Buildings[NodeBuildingTypeData.SciencePenalties[v].Type] > 0){
									boost = mmn.Buildings[NodeBuildingTypeData.SciencePenalties[v].Type] * NodeBuildingTypeData.SciencePenalties[v].ScientificResearchPenalty_Multiplier;
									thisValue *= boost;
								}
							}

							// finalize
							if(thisValue > bestValue){
								bestValue = thisValue;
								bestNode = mmn;
							}
						}
					}
					// The target node is set before the action is started, and
					// DoActionJustChosenLogic runs only after StartNewAction has registered it.
					action.TargetNode = bestNode;
					StartNewAction(action, BleatType.None);
					action.DoActionJustChosenLogic();
				}
			}
		}
		else{
			int numBehindOrDead = 0;
			// Outside the tech-race mode, races are compared by their science multiplier rather
			// than by the share of techs known.
			float AISpeed = World.Instance.GetScienceMultiplier(ResearchedTechs, TypeData.Type, false);

			for(int i = 0; i < World.Instance.Races.Count; i++){
				RaceState rs = World.Instance.Races[i];
				if(rs.GetNumberOfOwnedPlanets(false) > 0){
					float opponentSpeed;
					opponentSpeed = World.Instance.GetScienceMultiplier(rs.ResearchedTechs, rs.TypeData.Type, false);

					// This copies tech knowledge from another race's alliance tech-gift actions.
					// Each entry only ever rises to the larger value, so repeated sharing is
					// harmless. The giver is the action's RelatedRaceType.
					rs.DoForActions(delegate(RaceAction a)
					{
						if (a.Type == RaceActionType.TechnologyHasBeenGiftedBecauseOfAlliance)
						{						
							RaceState otherRace = a.RelatedRaceType.GetData().State;

							// Tech knowledge from a gift action is copied only when this race's
							// attitude toward the giving race meets the difficulty's minimum. Only
							// techs flagged MayBeSharedOffline are copied, both for awareness and
							// for padding.
							if (GetAttitude(otherRace.Type) >= World.Instance.DifficultyStrategic.MinimumAcceptedAttitudeForGivingTech_Human){

								foreach (KeyValuePair<TechType, int> pair in otherRace.GetForeignTechnologicalKnowledges(Type))
								{
									if (pair.Key.GetData().MayBeSharedOffline)
									{
										if (pair.Value > ForeignTechnologyAwarenesses[pair.Key])
										{
											ForeignTechnologyAwarenesses[pair.Key] = pair.Value;
										}
									}
								}
								foreach (KeyValuePair<TechType, int> pair in otherRace.GetForeignTechnologicalPadding(Type))
								{
									if (pair.Key.GetData().MayBeSharedOffline)
									{
										if (pair.Value > TechnologyPaddings[pair.Key])
										{
											TechnologyPaddings[pair.Key] = pair.Value;
										}
									}
								}
							}
						}
					});

					// if we're more than 30% behind them in science
					if(opponentSpeed > AISpeed + 30f){
						numBehindOrDead++;
					}
				}
				else{
					numBehindOrDead++;
				}
			}
			// An existing scramble of either type blocks a new ResearchScramble here.
			DoForActions(delegate(RaceAction a)
			{
				if (a.Type == RaceActionType.ResearchScramble || a.Type == RaceActionType.ResearchScramble_TechRace){
					numBehindOrDead = 0;
				}
			});

			// do research scramble, if at least half (arbitrarily) of the rest of the game has fallen behind or been killed
			if(numBehindOrDead >= 6){
				if(GetMonthsSinceActionLastUsed(RaceActionType.ResearchScramble) > 24){
					RaceAction action = RaceAction.Create(this, RaceActionType.ResearchScramble);
					MetaMapNode bestNode = null;
					float bestValue = 0f;
					for(int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++){
						MetaMapNode mmn = World.Instance.AllMetaMapNodes[i];
						float thisValue = 0f;
						float boost = mmn.GetRCIImpact(RCIBarType.Medical, RCIImpact.ScienceImprovement);
						if(mmn.TypeData.IsMajorDockableNode){
							// pumped up by science cap-raising buildings
							for(int v = 0; v < NodeBuildingTypeData.ScienceBoosts.Count; v++){
								if(mmn.Buildings[NodeBuildingTypeData.ScienceBoosts[v].Type] > 0){
									boost = mmn.Buildings[NodeBuildingTypeData.ScienceBoosts[v].Type] * NodeBuildingTypeData.ScienceBoosts[v].ScientificResearchAddition;
									thisValue += boost;
								}
							}
							// dragged down by science cap-lowering buildings
							for(int v = 0; v < NodeBuildingTypeData.SciencePenalties.Count; v++){
								if(mmn.Buildings[NodeBuildingTypeData.SciencePenalties[v].Type] > 0){
									boost = mmn.Buildings[NodeBuildingTypeData.SciencePenalties[v].Type] * NodeBuildingTypeData.SciencePenalties[v].ScientificResearchPenalty_Multiplier;
									thisValue *= boost;
								}
							}

							// finalize
							if(thisValue > bestValue){
								bestValue = thisValue;
								bestNode = mmn;
							}
						}
					}
					action.TargetNode = bestNode;
					StartNewAction(action, BleatType.None);
					action.DoActionJustChosenLogic();
				}
			}
		}

		// Fear of Hydral Empire, Negative
		if(World.Instance.GameMode == GameModeType.Betrayal_EXP1 && !IsBetrayalControlledRace){
			// In the Betrayal mode, races not under betrayal control fear the player race's
			// empire. Planets beyond the third each add one unit of influence loss. Example: 5
			// planets give a loss of 2 × LostInfluencePerMonthFromFearEmpireAndNotInAlliance.
			RaceState hydralPlayer = World.Instance.PlayerRace.GetData().State;
			int hydralCount = hydralPlayer.GetNumberOfOwnedPlanets(true);
			// don't count the first 3 planets
			if(hydralCount >= 4){
				ShiftInfluence(InfluenceFactorType.FearOfHydralEmpire_Negative, World.Instance.DifficultyStrategic.LostInfluencePerMonthFromFearEmpireAndNotInAlliance * (hydralCount - 3), false);
			}

			// keep track of the largest this empire has ever been
			if(hydralCount > World.Instance.HydralMaxPlanetsHeld){
				World.Instance.HydralMaxPlanetsHeld = hydralCount;
			}
		}

		// they hate the federation
		if(CurrentAlliance != AllianceType.Federation){
			// A race outside the Federation that is at war with it loses influence, and loses
			// attitude toward each Federation member. For every race's SurrenderedPlanet actions,
			// the counter priority is also zeroed when the receiving race is in the Federation.
			if(GetIsAtWarWithAlliance(AllianceType.Federation, true) == true){
				ShiftInfluence(InfluenceFactorType.AtWarWithFederation, World.Instance.DifficultyStrategic.LostInfluencePerMonthFromWarWithFederation, false);
				for(int i = 0; i < World.Instance.Races.Count; i++){
					RaceState rs = World.Instance.Races[i];
					if(rs.CurrentAlliance == AllianceType.Federation){
						ShiftAttitude(rs.TypeData.Type, AttitudeFactorType.AtWarWithFederation, World.Instance.DifficultyStrategic.LostAttitudePerMonthFromWarWithFederation, false);
					}
					rs.DoForActions(delegate(RaceAction a){
						if(a.Type == RaceActionType.SurrenderedPlanet){
							// The planet went to the race in RelatedRaceType, so the surrender is to
							// that race's alliance.
							if(a.OtherType != null && a.RelatedRaceType.GetData().State.CurrentAlliance == AllianceType.Federation){
								a.CounterActionPriority = 0;
							}
						}
					});
				}
			}
		}

		// they hate the solar axis pact
		if(CurrentAlliance != AllianceType.SolarAxisPact){
			// Wars with the other named alliances cost attitude toward their members but, unlike
			// the Federation case, no influence. Each block is skipped for members of that same
			// alliance.
			if(GetIsAtWarWithAlliance(AllianceType.SolarAxisPact, true) == true){
				for(int i = 0; i < World.Instance.Races.Count; i++){
					RaceState rs = World.Instance.Races[i];
					if(rs.CurrentAlliance == AllianceType.SolarAxisPact){
						ShiftAttitude(rs.TypeData.Type, AttitudeFactorType.AtWarWithSolarAxisPact, World.Instance.DifficultyStrategic.LostInfluencePerMonthFromWarWithHostileAlliance, false);
					}
				}
			}
		}
		if(CurrentAlliance != AllianceType.ThoraxianProtectorate){
			if(GetIsAtWarWithAlliance(AllianceType.ThoraxianProtectorate, true) == true){
				for(int i = 0; i < World.Instance.Races.Count; i++){
					RaceState rs = World.Instance.Races[i];
					if(rs.CurrentAlliance == AllianceType.ThoraxianProtectorate){
						ShiftAttitude(rs.TypeData.Type, AttitudeFactorType.AtWarWithThoraxianProtectorate, World.Instance.DifficultyStrategic.LostInfluencePerMonthFromWarWithHostileAlliance, false);
					}
				}
			}
		}
		if(CurrentAlliance != AllianceType.TrifectaOfSuperiority){
			if(GetIsAtWarWithAlliance(AllianceType.TrifectaOfSuperiority, true) == true){
				for(int i = 0; i < World.Instance.Races.Count; i++){
					RaceState rs = World.Instance.Races[i];
					if(rs.CurrentAlliance == AllianceType.TrifectaOfSuperiority){
						ShiftAttitude(rs.TypeData.Type, AttitudeFactorType.AtWarWithTrifectaOfSuperiority, World.Instance.DifficultyStrategic.LostInfluencePerMonthFromWarWithHostileAlliance, false);
					}
				}
			}
		}
		if(CurrentAlliance != AllianceType.SocietyOfGentlepersons){
			if(GetIsAtWarWithAlliance(AllianceType.SocietyOfGentlepersons, true) == true){
				for(int i = 0; i < World.Instance.Races.Count; i++){
					RaceState rs = World.Instance.Races[i];
					if(rs.CurrentAlliance == AllianceType.SocietyOfGentlepersons){
						ShiftAttitude(rs.TypeData.Type, AttitudeFactorType.AtWarWithSocietyOfGentlepersons, World.Instance.DifficultyStrategic.LostInfluencePerMonthFromWarWithHostileAlliance, false);
					}
				}
			}
		}
		if(CurrentAlliance != AllianceType.PerfectUtopia){
			if(GetIsAtWarWithAlliance(AllianceType.PerfectUtopia, true) == true){
				for(int i = 0; i < World.Instance.Races.Count; i++){
					RaceState rs = World.Instance.Races[i];
					if(rs.CurrentAlliance == AllianceType.PerfectUtopia){
						ShiftAttitude(rs.TypeData.Type, AttitudeFactorType.AtWarWithPerfectUtopia, World.Instance.DifficultyStrategic.LostInfluencePerMonthFromWarWithHostileAlliance, false);
					}
				}
			}
		}
		if(CurrentAlliance != AllianceType.UnionOfIndependentStates){
			if(GetIsAtWarWithAlliance(AllianceType.UnionOfIndependentStates, true) == true){
				for(int i = 0; i < World.Instance.Races.Count; i++){
					RaceState rs = World.Instance.Races[i];
					if(rs.CurrentAlliance == AllianceType.UnionOfIndependentStates){
						ShiftAttitude(rs.TypeData.Type, AttitudeFactorType.AtWarWithUnionOfIndependentStates, World.Instance.DifficultyStrategic.LostInfluencePerMonthFromWarWithHostileAlliance, false);
					}
				}
			}
		}

		// things that build up if they have only one planet
		switch(TypeData.Type){
		case RaceType.Andor:
		case RaceType.Skylaxian:
			if(GetNumberOfOwnedPlanets(false) == 1){
				for(int i = 0; i < World.Instance.Races.Count; i++){
					RaceState rs = World.Instance.Races[i];
					if(rs.TypeData.Type != TypeData.Type){
						int numPlanets = rs.GetNumberOfOwnedPlanets(false);
						if(numPlanets > 1){
							ShiftAttitude(rs.TypeData.Type, AttitudeFactorType.AngerAtHavingMultiplePlanets, 0.01f * numPlanets, false);
						}
					}
				}
			}
			break;
		}
		switch(TypeData.Type){
		// Burlust and Thoraxian races with a single planet build jealousy by the same per-planet
		// rule.
		case RaceType.Burlust:
		case RaceType.Thoraxian:
			if(GetNumberOfOwnedPlanets(false) == 1){
				for(int i = 0; i < World.Instance.Races.Count; i++){
					RaceState rs = World.Instance.Races[i];
					if(rs.TypeData.Type != TypeData.Type){
						int numPlanets = rs.GetNumberOfOwnedPlanets(false);
						if(numPlanets > 1){
							ShiftAttitude(rs.TypeData.Type, AttitudeFactorType.JealousyOfHavingMultiplePlanets, 0.01f * numPlanets, false);
						}
					}
				}
			}
			break;
		}

		// things that build up if they have only one planet (after more than nine years)
		float years = Configuration.GetYearsForSolarMonths(World.Instance.SolarMonths);

		// After more than nine game years, single-planet Burlust and Thoraxian races also grow
		// discontent toward any race with at least one planet, not only toward those with several.
		if(years > 9f){
			switch(TypeData.Type){
			case RaceType.Burlust:
			case RaceType.Thoraxian:
				if(GetNumberOfOwnedPlanets(false) == 1){
					for(int i = 0; i < World.Instance.Races.Count; i++){
						RaceState rs = World.Instance.Races[i];
						if(rs.TypeData.Type != TypeData.Type){
							int numPlanets = rs.GetNumberOfOwnedPlanets(false);
							if(numPlanets > 0){
								ShiftAttitude(rs.TypeData.Type, AttitudeFactorType.DiscontentFromHavingOnePlanet, 0.01f * numPlanets, false);
							}
						}
					}
				}
				break;
			}
		}

		// alliances

		// Extra Dangerous Alliances Conduct: disable kicking out of alliances for low attitude
		if(!World.Instance.EnabledConducts.Contains(ConductType.ExtraDangerousAlliances)){
			// Kicked out of Solar Axis Pact due to low attitude
			if (CurrentAlliance == AllianceType.SolarAxisPact)
			{
				for (int i = 0; i < World.Instance.Races.Count; i++)
				{
					RaceState otherRace = World.Instance.Races[i];
					// Only living fellow members of the same alliance, other than this race,
					// contribute dislike.
					if (otherRace.TypeData.Type == TypeData.Type || otherRace.CurrentAlliance != CurrentAlliance || !otherRace.GetIsStillAlive(false))
					{
						continue;
					}

					float attitude = GetAttitude(otherRace.TypeData.Type);
					if (attitude > -50)
					{
						continue;
					}

					// Dislike starts below an attitude of -50 and grows by one third of the
					// excess. Example: an attitude of -80 gives (80 - 50) / 3 = 10 influence shift
					// for that member this month.
					float influenceLossDueToThisMember = -attitude - 50;
					influenceLossDueToThisMember /= 3f;
					if (influenceLossDueToThisMember < 0)
					{
						continue;
					}

					ShiftInfluence(InfluenceFactorType.DislikeOfOtherMembersOfSolarAxisPact, influenceLossDueToThisMember, false);
				}
				// Once the accumulated dislike factor reaches 100, the race logs leaving and drops
				// to no alliance. Because the following alliance checks compare CurrentAlliance
				// again, none of them applies to the same race in that month.
				if (InfluenceFactors[InfluenceFactorType.DislikeOfOtherMembersOfSolarAxisPact] >= 100)
				{
					RaceAction leaving = RaceAction.Create(this, RaceActionType.LeftSolarAxisPact);
					PassiveLogAction(leaving);
					CurrentAlliance = AllianceType.None;
				}
			}
			// Kicked out of Trifecta of Superiority due to low attitude
			if (CurrentAlliance == AllianceType.TrifectaOfSuperiority)
			{
				for (int i = 0; i < World.Instance.Races.Count; i++)
				{
					RaceState otherRace = World.Instance.Races[i];
					if (otherRace.TypeData.Type == TypeData.Type || otherRace.CurrentAlliance != CurrentAlliance || !otherRace.GetIsStillAlive(false))
					{
						continue;
					}

					float attitude = GetAttitude(otherRace.TypeData.Type);
					if (attitude > -50)
					{
						continue;
					}

					float influenceLossDueToThisMember = -attitude - 50;
					influenceLossDueToThisMember /= 3f;
					if (influenceLossDueToThisMember < 0)
					{
						continue;
					}

					ShiftInfluence(InfluenceFactorType.DislikeOfOtherMembersOfTrifectaOfSuperiority, influenceLossDueToThisMember, false);
				}
				if (InfluenceFactors[InfluenceFactorType.DislikeOfOtherMembersOfTrifectaOfSuperiority] >= 100)
				{
					RaceAction leaving = RaceAction.Create(this, RaceActionType.LeftTrifectaOfSuperiority);
					PassiveLogAction(leaving);
					CurrentAlliance = AllianceType.None;
				}
			}
			// Kicked out of Society of Gentlepersons due to low attitude
			if(CurrentAlliance == AllianceType.SocietyOfGentlepersons){
				for(int i = 0; i < World.Instance.Races.Count; i++){
					RaceState otherRace = World.Instance.Races[i];
					if (otherRace.TypeData.Type == TypeData.Type || otherRace.CurrentAlliance != CurrentAlliance || !otherRace.GetIsStillAlive(false))
					{
						continue;
					}

					float attitude = GetAttitude(otherRace.TypeData.Type);
					if (attitude > -50)
					{
						continue;
					}

					float influenceLossDueToThisMember = -attitude - 50;
					influenceLossDueToThisMember /= 3f;
					if (influenceLossDueToThisMember < 0)
					{
						continue;
					}

					ShiftInfluence(InfluenceFactorType.DislikeOfOtherMembersOfSocietyOfGentlepersons, influenceLossDueToThisMember, false);
				}
				if(InfluenceFactors[InfluenceFactorType.DislikeOfOtherMembersOfSocietyOfGentlepersons] >= 100){
					RaceAction leaving = RaceAction.Create(this, RaceActionType.LeftSocietyOfGentlepersons);
					PassiveLogAction(leaving);
					CurrentAlliance = AllianceType.None;
				}
			}
			// Kicked out of Perfect Utopia when no longer utopian
			if(CurrentAlliance == AllianceType.PerfectUtopia){
				// Perfect Utopia membership is not tied to attitude; it ends as soon as
				// GetIfStillUtopian reports false.
				if(!GetIfStillUtopian()){
					RaceAction leaving = RaceAction.Create(this, RaceActionType.LeftPerfectUtopia);
					PassiveLogAction(leaving);
					CurrentAlliance = AllianceType.None;
				}
			}
			// Kicked out of Union of Independent States due to low attitude
			if(CurrentAlliance == AllianceType.UnionOfIndependentStates){
				for(int i = 0; i < World.Instance.Races.Count; i++){
					RaceState otherRace = World.Instance.Races[i];
					if (otherRace.TypeData.Type == TypeData.Type || otherRace.CurrentAlliance != CurrentAlliance || !otherRace.GetIsStillAlive(false))
					{
						continue;
					}

					float attitude = GetAttitude(otherRace.TypeData.Type);
					if (attitude > -50)
					{
						continue;
					}

					float influenceLossDueToThisMember = -attitude - 50;
					influenceLossDueToThisMember /= 3f;
					if (influenceLossDueToThisMember < 0)
					{
						continue;
					}

					ShiftInfluence(InfluenceFactorType.DislikeOfOtherMembersOfUnionOfIndependentStates, influenceLossDueToThisMember, false);
				}
				if(InfluenceFactors[InfluenceFactorType.DislikeOfOtherMembersOfUnionOfIndependentStates] >= 100){
					RaceAction leaving = RaceAction.Create(this, RaceActionType.LeftUnionOfIndependentStates);
					PassiveLogAction(leaving);
					CurrentAlliance = AllianceType.None;
				}
			}
		}

		// TheyWillKillUsAll faction mechanic: all races turn against any race that becomes too strong

		// only once this race has a ground power above 4 million or an armada power above 500000
		double powerLimit = GetEffectiveTotalGroundPower();
		float armadaLimit = GetTotalEffectiveArmadaPower();
		if (powerLimit > 4000000 || armadaLimit > 500000)
		{
			double numberNotMeArmy = 0;
			float numberNotMeArmada = 0;
			for (int i = 0; i < World.Instance.Races.Count; i++)
			{
				RaceState otherRace = World.Instance.Races[i];
				// Rivals exclude this race, dead races and, when this race is in an alliance, its
				// fellow members; an unaligned race counts everyone else.
				if (otherRace.TypeData.Type == TypeData.Type || (CurrentAlliance != AllianceType.None && otherRace.CurrentAlliance == CurrentAlliance) || !otherRace.GetIsStillAlive(false))
				{
					continue;
				}

				numberNotMeArmy = numberNotMeArmy + otherRace.GetEffectiveTotalGroundPower();
				numberNotMeArmada = numberNotMeArmada + otherRace.GetTotalEffectiveArmadaPower();
			}

			// The race counts as dominant when its armada exceeds four times the rivals' combined
			// armada. It also counts when its ground power exceeds twelve times theirs and its
			// armada is at least a third of theirs. Example: rivals with 100,000 armada in total
			// make a 450,000 armada dominant, since 450,000 > 400,000.
			if (armadaLimit > numberNotMeArmada * 4 || (powerLimit > numberNotMeArmy * 12 && armadaLimit >= numberNotMeArmada / 3))
			{
				AttitudeFactorType antagonizeFactor = AttitudeFactorType.None;
				// Each listed race maps to its own WillKillUsAll attitude factor; any other race
				// type leaves the factor as None.
				switch (TypeData.Type)
				{
					case RaceType.Acutian: 		antagonizeFactor = AttitudeFactorType.AcutiansWillKillUsAll;		break;
					case RaceType.Andor: 		antagonizeFactor = AttitudeFactorType.AndorsWillKillUsAll;			break;
					case RaceType.Boarine: 		antagonizeFactor = AttitudeFactorType.BoarinesWillKillUsAll;		break;
					case RaceType.Burlust: 		antagonizeFactor = AttitudeFactorType.BurlustsWillKillUsAll;		break;
					case RaceType.Evuck: 		antagonizeFactor = AttitudeFactorType.EvucksWillKillUsAll;			break;
					case RaceType.Peltian: 		antagonizeFactor = AttitudeFactorType.PeltiansWillKillUsAll;		break;
					case RaceType.Skylaxian: 	antagonizeFactor = AttitudeFactorType.SkylaxiansWillKillUsAll;		break;
					case RaceType.Thoraxian: 	antagonizeFactor = AttitudeFactorType.ThoraxiansWillKillUsAll;		break;
				}

				for (int i = 0; i < World.Instance.Races.Count; i++)
				{
					RaceState otherRace = World.Instance.Races[i];
					if (otherRace.TypeData.Type == TypeData.Type || (CurrentAlliance != AllianceType.None && otherRace.CurrentAlliance == CurrentAlliance) || !otherRace.GetIsStillAlive(true))
					{
						continue;
					}

					// Every non-allied living rival gains one point of TheyWillKillUsAll toward
					// the dominant race. Each pair of such rivals then raises the race-specific
					// factor toward each other, but only while that factor is still below 200.
					// Each pair is visited in both orders, so each direction can receive the gain
					// twice in a month.
					otherRace.ShiftAttitude(this.TypeData.Type, AttitudeFactorType.TheyWillKillUsAll, 1, false);
					for(int j = 0; j < World.Instance.Races.Count; j++)
					{
						RaceState victim = World.Instance.Races[j];
						if (victim.TypeData.Type == TypeData.Type || otherRace.TypeData.Type == victim.TypeData.Type || (CurrentAlliance != AllianceType.None && victim.CurrentAlliance == CurrentAlliance) || !victim.GetIsStillAlive(true))
						{
							continue;
						}

						if(otherRace.AttitudeFactors[victim.TypeData.Type][antagonizeFactor] < 200)
						{
							otherRace.ShiftAttitude(victim.TypeData.Type, antagonizeFactor, World.Instance.DifficultyStrategic.SomeoneElseWillKillUsAllMonthlyGain, false);
						}
						if (victim.AttitudeFactors[otherRace.TypeData.Type][antagonizeFactor] < 200)
						{
							victim.ShiftAttitude(otherRace.TypeData.Type, antagonizeFactor, World.Instance.DifficultyStrategic.SomeoneElseWillKillUsAllMonthlyGain, false);
						}
					}
				}
			}
		}

		// A race that is attacking while its base armada power is zero or less considers ending
		// its wars with other races.
		if(GetIsAttackingAny()){
			if(GetTotalBaseArmadaPower() <= 0){
				World.Instance.DoForRacesMeeting(null, delegate(RaceState rs){
					if(rs.Type != this.TypeData.Type){
						bool cancelWar = false;
						// A war is dropped against a race that has recorded this race's betrayal
						// at 1 or more, or that has gone 18 or more months without a contract done
						// for it.
						if(rs.AttitudeFactors[TypeData.Type][AttitudeFactorType.HasBetrayedUs] >= 1f){
							cancelWar = true;
						}
						if(rs.MonthsSinceContractLastDoneForUs >= 18){
							cancelWar = true;
						}
						if(cancelWar){
							RaceAction a1 = GetAction(RaceActionType.AttackPlanetV2);
							if(a1 != null){
								// Only an AttackPlanetV2 action aimed at that race qualifies. So
								// does one with no specific target, when both races share a
								// non-empty alliance.
								if(a1.OtherType == rs.Type || (a1.OtherType == null && CurrentAlliance != AllianceType.None && rs.CurrentAlliance == CurrentAlliance)){
									// stop attacking
									RaceAction a = RaceAction.Create(this, RaceActionType.EndWar_RecoverAction);
									a.OtherType = rs.Type;
									StartNewAction(a, BleatType.None);
									a.DoActionJustChosenLogic();
								}
							}
						}
					}
				});
			}
		}

		// try to make peace
		int largestFleet = 0;
		if(ForcedIntoUneasyTruceForXMonths <= 0){
			if(GetIsAttackingAny()){
				int myNumberOfShips = GetTotalEffectiveArmadaPower();
				World.Instance.DoForRacesMeeting(null, delegate(RaceState rs){
					if(rs.Type != this.TypeData.Type){
						if(rs.GetAnyBaseMilitaryExists()){
							if(rs.TypeData.SuppressesBarbarianBehavior == false){
								if(rs.GetIsAttacking(this)){
									int count = rs.GetTotalEffectiveArmadaPower();
									if(count > largestFleet){
										largestFleet = count;
									}
								}
							}
						}
					}
				});
			}
		}

		// force a truce on barbarians that are weak enough
		if(!GetIsUnderAttack() && !GetIsAttackingAny() && GetMayGoToWar(false) && IsSpacefaring){
			float mySmallShipThreshold = Mathf.CeilToInt(GetTotalEffectiveArmadaPower() * 0.8f);
			double myGroundTroupThreshold = GetEffectiveTotalGroundPower() * 0.9;
			bool foundMatch = false;
			World.Instance.DoForRacesMeeting(null, delegate(RaceState rs){
				if(rs.Type != TypeData.Type){
					if(rs.TypeData.SuppressesBarbarianBehavior){
						if(rs.currentState == RaceStatus.Warlike){
							float theirShips = rs.GetTotalEffectiveArmadaPower();
							double theirTroops = rs.GetEffectiveTotalGroundPower();
							if(theirShips <= mySmallShipThreshold && theirTroops <= myGroundTroupThreshold){
								if(theirShips * World.Instance.DifficultyStrategic.MaxDiffAtWhichTruceIsAvoided < mySmallShipThreshold && theirTroops * World.Instance.DifficultyStrategic.MaxDiffAtWhichTruceIsAvoided_ForGroundDifference < myGroundTroupThreshold){
									StartNewRaceActionWithBonus(RaceActionType.Truceek, rs.Type);
									foundMatch = true;
								}
							}
						}
					}
				}
			});
		}

		// protector races truce with the Barbarians
		if(TypeData.Type != RaceType.Andor && TypeData.Type != RaceType.Boarine && !GetIsUnderAttack() && !GetIsAttackingAny() && GetMayGoToWar(false)){
			float myShipThreshold = GetTotalEffectiveArmadaPower();
			bool foundMatch = false;
			World.Instance.DoForRacesMeeting(null, delegate(RaceState barb){
				if(barb.Type != TypeData.Type){
					if(barb.TypeData.SuppressesBarbarianBehavior){
						if(barb.currentState == RaceStatus.Warlike){
							float theirShips = barb.GetTotalEffectiveArmadaPower();
							if(myShipThreshold > theirShips){
								StartNewRaceActionWithBonus(RaceActionType.Truceek, barb.Type);
								foundMatch = true;
							}
						}
					}
				}
			});
		}

		// Later assignments override earlier ones. The Evucks tower, cyberwarfare, madness and
		// truce checks form a single else-if chain; mind controllers, mutual war, betrayal control
		// and Obscura invasion each assign afterwards, and Obscura's Warlike wins last.
		bool stateForced = false;

		// override state values

		NodeBuildingType requiredbuildingToAvoidInternalWar = World.Instance.GetEvucksTowerFor(TypeData.Type);
		// If the Evucks tower tied to this race type exists or is being built anywhere, the race
		// is forced into internal war.
		if(requiredbuildingToAvoidInternalWar != NodeBuildingType.None && World.Instance.GetBuildingExistsOrIsUnderConstructionAnywhere(requiredbuildingToAvoidInternalWar) == true)
		{
			stateForced = true;
			CurrentState = RaceStatus.InternalWar;
		}
		else if(TypeData.IsRobotic && World.Instance.GetBuildingExistsOrIsUnderConstructionAnywhere(NodeBuildingType.SkylaxianCyberwarfareFacility) == true && (CurrentAlliance == AllianceType.None || CurrentAlliance != RaceType.Skylaxian.GetData().State.CurrentAlliance)){
				stateForced = true;
				CurrentState = RaceStatus.InternalWar;
		}
		else if(World.Instance.GetHasEveryoneGoneStarkRavingMad()){
			stateForced = true;
			CurrentState = RaceStatus.Warlike;
		}
		else if(ForcedIntoUneasyTruceForXMonths > 0){
			stateForced = true;
			CurrentState = RaceStatus.UneasyTruce;
		}
		else if(ForcedIntoTruceForXMonths > 0){
			stateForced = true;
			CurrentState = RaceStatus.Truce;
		}
		// Any owned planet with a small mind controller, or a large one not limited to night
		// activation, forces internal war.
		DoForPlanets(delegate(MetaMapNode mmn){
			for(int j = 0; j < NodeBuildingTypeData.SmallMindControllers.Count; j++){
				if(mmn.Buildings[NodeBuildingTypeData.SmallMindControllers[j].Type] > 0){
					stateForced = true;
					CurrentState = RaceStatus.InternalWar;
				}
			}
			for(int j = 0; j < NodeBuildingTypeData.LargeMindControllers.Count; j++){
				if(mmn.Buildings[NodeBuildingTypeData.LargeMindControllers[j].Type] > 0){
					if(!NodeBuildingTypeData.LargeMindControllers[j].OnlyActivatedAtNight){
						stateForced = true;
						CurrentState = RaceStatus.InternalWar;
					}
				}
			}
		});
		// alliances that force mutual war go to war when another such alliance exists
		if(CurrentAlliance != AllianceType.None){
			// Alliances flagged ForceMutualWar turn their members warlike whenever some race sits
			// in a different alliance that is also flagged.
			if(CurrentAlliance.GetData().ForceMutualWar){
				if(World.Instance.GetDoesAnyRaceMeet(delegate(RaceState rs){
					return rs.CurrentAlliance != CurrentAlliance && rs.CurrentAlliance.GetData().ForceMutualWar;
				}) == true){
					stateForced = true;
					CurrentState = RaceStatus.Warlike;
				}
			}
		}

		if (IsBetrayalControlledRace){
			CurrentState = RaceStatus.Normal;
			stateForced = true;
		}
		if (IsObscuraInvadedRace){
			CurrentState = RaceStatus.Warlike;
			stateForced = true;
		}

		// Unforced states follow population. Normal becomes Crowded (Federation members) or
		// EqulibriumConsequenceState once population reaches equilibrium, and each other state
		// returns to Normal below a lower threshold. Example: with an equilibrium of 1,000,
		// Crowded ends below 900, InternalWar below 333 and Warlike below 500.
		if(!stateForced){
			switch(CurrentState){
			case RaceStatus.Normal:
				if(GetSystemWideTotalPopulation(true) >= GetSystemWideEquilibriumPopulation()){
					if(CurrentAlliance == AllianceType.Federation){
						CurrentState = RaceStatus.Crowded;
					}
					else{
						CurrentState = EqulibriumConsequenceState;
					}
				}
				break;
			case RaceStatus.Crowded:
				if(GetSystemWideTotalPopulation(true) < Mathf.FloorToInt(GetSystemWideEquilibriumPopulation() * 0.9f)){
					CurrentState = RaceStatus.Normal;
				}
				break;
			case RaceStatus.InternalWar:
				if(GetSystemWideTotalPopulation(true) < Mathf.FloorToInt(GetSystemWideEquilibriumPopulation() / 3f)){
					CurrentState = RaceStatus.Normal;
				}
				break;
			case RaceStatus.Warlike:
				if(GetSystemWideTotalPopulation(true) < Mathf.FloorToInt(GetSystemWideEquilibriumPopulation() / 2f)){
					CurrentState = RaceStatus.Normal;
				}
				break;
			}
		}

		// The truce counters tick down after they have forced the state, so a counter of 1 still
		// forces the state for this month.
		if(ForcedIntoUneasyTruceForXMonths > 0){
			ForcedIntoUneasyTruceForXMonths--;
		}
		if(ForcedIntoTruceForXMonths > 0){
			ForcedIntoTruceForXMonths--;
		}

        if(stillHasPlanets){
			// Probe progress grows by 0.05 times the race's production multiplier and is capped at
			// 24. A probe is tried every month at the cap, and progress resets only when one is
			// actually sent. Example: with a multiplier of 1, the cap is reached after 480 months.
			ProgressTowardsNextSpyProbe += TypeData.SpyDroneProductionMultiplier * 0.05f;
			if(ProgressTowardsNextSpyProbe >= 24f){
				ProgressTowardsNextSpyProbe = 24;
				if(SendSpyProbeToRandomValidTarget()){
					ProgressTowardsNextSpyProbe = 0;
				}
			}
		}


		// Each temporary cure counts down one month and stops at zero.
		for(DiseaseType dt = DiseaseType.None; dt < DiseaseType.Length; dt++){
			if(TemporaryCures[dt] > 0){
				TemporaryCures[dt]--;
			}
		}
		CheckForPoliticalChanges(Month);

		// Burlust try to buy influence with other races
		if(TypeData.Type == RaceType.Burlust){
			int myThreshold = Mathf.CeilToInt(GetTotalEffectiveArmadaPower() * 0.8f);
			World.Instance.DoForRacesMeeting(null, delegate(RaceState rs){
				if(rs.Type == this.TypeData.Type){
					// can't buy ourselves
					return;
				}
				if(rs.TypeData.SuppressesBarbarianBehavior){
					return;
				}
				if(rs.currentState == RaceStatus.Warlike || rs.currentState == RaceStatus.InternalWar){
					// nobody to buy!
					return;
				}
				if(rs.GetNumberOfOwnedPlanets(false) <= 0){
					// nobody to buy!
					return;
				}

				// The Burlust try to sway only peaceful, planet-holding, non-barbarian races that
				// hold temporary credits and toward whom the Burlust attitude is not a liking one.
				if(rs.TemporaryCredits > 0 && !DoesLikeAttitude(rs.Type)){
					// credits will help convince for support
					MakeAttemptToInfluenceOtherRace(rs.Type);
				}
			});
		}

		// everyone else can influence pacifists
		if(GetIsPacifist()){
			// For a pacifist race, every other peaceful race that holds planets attempts to
			// influence it.
			World.Instance.DoForRacesMeeting(null, delegate(RaceState rs){
				if(rs.Type == this.TypeData.Type){
					return;
				}
				if(rs.currentState == RaceStatus.Warlike || rs.currentState == RaceStatus.InternalWar){
					// nobody to buy!
					return;
				}
				if(rs.GetNumberOfOwnedPlanets(false) <= 0){
					// nobody to buy!
					return;
				}

				// just be sure you have a lot of credits and that'll be effective
				rs.MakeAttemptToInfluenceOtherRace(this.TypeData.Type);
			});
		}

		// dishonorable races that oppress their own people lose attitude with others
		if(Month % 3 == 0){
			if(!TypeData.IsHonorable){
				bool foundNegativeCompatAndWellbeing = false;
				DoForPlanets(delegate(MetaMapNode mmn){
					// Wellbeing is neutral at 0.5 and compatibility at 1; both must be below it.
					if(mmn.GetWellbeingMultiplier() < 0.5f && GetCompatibilityFor(mmn) < 1f){
						foundNegativeCompatAndWellbeing = true;
					}
				});
				if(foundNegativeCompatAndWellbeing){
					World.Instance.DoForRacesMeeting(null, delegate(RaceState rs){
						if(rs.Type != TypeData.Type){
							rs.ShiftAttitude(TypeData.Type, AttitudeFactorType.WeAreDppressingOurOwnPeople, -4, false);
						}
					});
				}
			}
		}

		// everyone else up their attitudes for Andor and Skylaxian after the 12th month
		if(Month % 2 == 0){
			World.Instance.DoForRacesMeeting(null, delegate(RaceState rs){
				if(rs.Type == TypeData.Type){
					return;
				}
				if(TypeData.Type == RaceType.Andor){
					if(Month >= 12){
						rs.ShiftAttitude(TypeData.Type, AttitudeFactorType.AndorDecency, 0.10f, false);
					}
					return;
				}
				if(TypeData.Type == RaceType.Skylaxian){
					if(Month >= 12){
						rs.ShiftAttitude(TypeData.Type, AttitudeFactorType.SkylaxianDecency, 0.10f, false);
					}
					return;
				}
			});
		}

		// and Andor
		if(Month % 2 == 0){
			World.Instance.DoForRacesMeeting(null, delegate(RaceState rs){
				if(rs.Type == TypeData.Type){
					return;
				}
				// Every second month, this race warms by 0.0625 toward each other race whose data
				// marks it as liking Andor.
				if(rs.TypeData.LikesAndor){
					ShiftAttitude(rs.TypeData.Type, AttitudeFactorType.AndorsAreSafeAndProsperous, 0.0625f, false);
				}
			});
		}

		// Peltians get mad when people are mean to Andor if they're not mean to Peltians
		if(Month % 3 == 0){
			World.Instance.DoForRacesMeeting(null, delegate(RaceState rs){
				bool targetFound = false;
				MetaMapNode target = null;
				if(rs.Type == RaceType.Andor){
					if(rs.currentState == RaceStatus.Warlike || rs.currentState == RaceStatus.InternalWar){
						return;
					}
					// The Andor race is looked for among this race's planets through their
					// PlayerRaceState. When it is found, each Peltian-held planet of the Andor
					// lowers the Peltians' attitude toward this race by 3.
					DoForPlanets(delegate(MetaMapNode mmn){
						if(mmn.PlayerRaceState.Type == rs.Type){
							targetFound = true;
							target = mmn;
						}
					});
					if(targetFound){
						rs.DoForPlanets(delegate(MetaMapNode mmn){
							if(mmn.PlayerRaceState.Type == RaceType.Peltian){
									mmn.PlayerRaceState.ShiftAttitude(TypeData.Type, AttitudeFactorType.TargetToPeltiansAndTheirFriends, -3, false);
							}
						});
					}
				}
			});
		}

		// Thoraxians have moments of pride when Hydral has less than 1/3rd of its planets
		if(TypeData.Type == RaceType.Thoraxian || TypeData.Type == RaceType.Burlust){
			if(World.Instance.HasFederationFormed){
				bool anyFound = false;
				World.Instance.DoForRacesMeeting(null, delegate(RaceState rs){
					if(rs.Type != TypeData.Type){
						if(rs.GetNumberOfOwnedPlanets(true) > 0){
							// A race counts as weakened when it still holds planets but no more
							// than a third of its peak. Example: a peak of 12 and 4 planets now
							// gives 12 ≤ 12, which counts.
							if(rs.GetNumberOfOwnedPlanets(true) * 3 <= rs.GetNumberOfMaximumOwnedPlanetsEver()){
								anyFound = true;
							}
						}
					}
				});
				// When no other race is weakened and Influence is above -25, the Thoraxian or
				// Burlust race gains 0.1 HatesWimps influence, and every other race loses 4
				// attitude toward it.
				if(!anyFound && Influence > -25){
					ShiftInfluence(InfluenceFactorType.HatesWimps, 0.1f, false);
					World.Instance.DoForRacesMeeting(null, delegate(RaceState rs){
						if(rs.Type != TypeData.Type){
							rs.ShiftAttitude(TypeData.Type, AttitudeFactorType.HatesWimps, -4f, false);
						}
					});
				}
			}
		}

		// Peltian and Andors have moments of pride when no enemy has more than 20 planets
		if(TypeData.Type == RaceType.Peltian || TypeData.Type == RaceType.Andor){
			if(World.Instance.HasFederationFormed){
				bool anyFound = false;
				World.Instance.DoForRacesMeeting(null, delegate(RaceState rs){
					if(rs.Type != TypeData.Type){
						// The Peltian or Andor pride effect is blocked by any other race holding
						// more than 20 planets.
						if(rs.GetNumberOfOwnedPlanets(true) > 20){
							anyFound = true;
						}
					}
				});
				if(!anyFound && Influence > -25){
					ShiftInfluence(InfluenceFactorType.FearsBullies, 0.1f, false);
					World.Instance.DoForRacesMeeting(null, delegate(RaceState rs){
						if(rs.Type != TypeData.Type){
							rs.ShiftAttitude(TypeData.Type, AttitudeFactorType.FearsBullies, -4f, false);
						}
					});
				}
			}
		}

		if(SuppressRaidBehaviorForXMonths > 0){
			SuppressRaidBehaviorForXMonths--;
		}

		// Outstanding meddling cost falls each month by a third of positive Influence, rounded up
		// and limited to what remains. Example: Influence 10 gives ceil(3.33) = 4, so a remaining
		// cost of 3 drops straight to 0.
		if(CreditCostFromPriorMeddling > 0){
			float credits = Influence;
			if(credits > 0){
				int dropCost = Mathf.CeilToInt(credits / 3f);
				if(dropCost > CreditCostFromPriorMeddling){
					dropCost = CreditCostFromPriorMeddling;
				}
				CreditCostFromPriorMeddling -= dropCost;
			}
		}

		if(RemainingMonthsOfBurlustTurmoil > 0){
			RemainingMonthsOfBurlustTurmoil--;
		}

		// The reduced chance decays by the race's monthly rate and is clamped at zero.
		if(ReducedChanceOfFallingForFalseEvidenceOfConspiracies > 0f){
			ReducedChanceOfFallingForFalseEvidenceOfConspiracies -= TypeData.MonthlyReductionOfReductionOfFallingForFalseEvidenceOfConspiracies;
			if(ReducedChanceOfFallingForFalseEvidenceOfConspiracies <= 0f){
				ReducedChanceOfFallingForFalseEvidenceOfConspiracies = 0f;
			}
		}

		// Boarine rage
        if (TypeData.Type == RaceType.Boarine && !IsObscuraInvadedRace && !IsBetrayalControlledRace){
			// Boarine rage grows while at war, faster (0.004) in a non-Federation alliance than
			// otherwise (0.002), but only while it is below 0.7. In peace it decays, faster inside
			// the Federation. The final clamp catches a step that pushes it past 0.7, such as
			// 0.698 + 0.004.
			if(GetIsAttackingAny() || GetIsUnderAttack()){
				if(RageMomentum < 0.7f){
					if(CurrentAlliance != AllianceType.None && CurrentAlliance != AllianceType.Federation){
						RageMomentum += 0.004f;
					}
					else{
						RageMomentum += 0.002f;
					}
				}
			}
			else{
				if(CurrentAlliance == AllianceType.Federation){
					RageMomentum -= 0.004f;
				}
				else{
					RageMomentum -= 0.002f;
				}
				if(RageMomentum < 0f){
					RageMomentum = 0;
				}
			}
			if(RageMomentum > 0.7f){
				RageMomentum = 0.7f;
			}
		}

		// always roll the Andor doom dice
		if(TypeData.Type == RaceType.Andor){
			World.Instance.KillRandomAndorParliamentMember();
		}

		// always check if anyone has more
		int highestEffectivePower = 0;
		World.Instance.DoForRacesMeeting(null, delegate(RaceState rs){
			if(rs.Type != TypeData.Type){
				int otherEffectivePower = rs.GetTotalEffectiveArmadaPower();
				if(otherEffectivePower > highestEffectivePower){
					highestEffectivePower = otherEffectivePower;
				}
			}
		});

		// The LargestMilitary bleat is raised only when this race's armada is strictly larger than
		// every other visited race's. It also needs no such bleat within the recent window of 300
		// and not as the most recent bleat.
		if(highestEffectivePower < GetTotalEffectiveArmadaPower()){
			if(!GetHasBleatedRecently(BleatType.LargestMilitary, 300) && !GetWasMostRecentBleat(BleatType.LargestMilitary)){
				RacialBleat bleat = RacialBleat.Create(BleatType.LargestMilitary, TypeData.Type, null);
				World.Instance.AddNewBleat(bleat);
			}
		}

		// Being in an alliance or having Influence of 10 or less resets the contract counter. That
		// keeps the 18-month war-cancel check from firing against this race.
		if(CurrentAlliance != AllianceType.None || Influence <= 10){
			MonthsSinceContractLastDoneForUs = 0;
		}

		// Each modifier loses one month and is removed at zero or below. The index steps back
		// after RemoveAt so that the element shifted into this slot is not skipped.
		for(int i = 0; i < Modifiers.Count; i++){
			Modifiers[i].RemainingMonths--;
			if(Modifiers[i].RemainingMonths > 0){
				continue;
			}
			Modifiers.RemoveAt(i);
			i--;
		}

		// Hull and shield multipliers are recalculated after this month's modifier removals have
		// taken effect.
		RecalculateHullAndShieldMultipliers(false);

		if(WantsFleetPriorityRecalculation){
			ReevaluateAllArmadaPriorities();
		}
	}

}
