/*
 * Helper objects for World that keep state across repeated calls, one item per call. One counts
 * Federation races that qualify for the Thoraxian protectorate, one moves qualifying races into it
 * and records the founders that are not Thoraxian, one tests for living members while noting
 * whether any are Thoraxian, and one finds the hive queen with the smallest SolarMonthAdded.
 * foundingRaces must be set before JoinProtectorate is called.
 */
using System;
using System.Collections.Generic;

public partial class World
{
	private sealed partial class ThoraxianEligibilityCounter
	{
		/// <summary>
		/// Counts only living Federation members of the five listed races that may join the
		/// protectorate; Thoraxians count as found only with two or more planets that are not destroyed.
		/// </summary>
		internal void CountEligibleRace(RaceState race)
		{
			switch (race.TypeData.Type)
			{
			case RaceType.Andor:
			case RaceType.Boarine:
			case RaceType.Evuck:
			case RaceType.Peltian:
			case RaceType.Thoraxian:
				if (race.CurrentAlliance == AllianceType.Federation && race.GetIsStillAlive(true) && race.GetCanJoinNonFederationAlliance(AllianceType.ThoraxianProtectorate))
				{
					if (race.TypeData.Type == RaceType.Thoraxian && race.GetNumberOfOwnedPlanets(false) >= 2)
					{
						thoraxiansFound = true;
					}
					// Thoraxians also add their planets and count as a race. For example,
					// Thoraxians with 3 planets and Andor with 1 give 4 planets, 2 races and
					// thoraxiansFound set.
					numberOfEligiblePlanets += race.GetNumberOfOwnedPlanets(false);
					numberOfDistinctRaces++;
				}
				break;
			}
		}
	}

	private sealed class ThoraxianProtectorateFounder
	{
		public List<RaceState> foundingRaces;

		/// <summary>
		/// Uses the same entry test as CountEligibleRace but has no planet minimum. Thoraxians
		/// change alliance but are not added to foundingRaces.
		/// </summary>
		internal void JoinProtectorate(RaceState race)
		{
			switch (race.TypeData.Type)
			{
			case RaceType.Andor:
			case RaceType.Boarine:
			case RaceType.Evuck:
			case RaceType.Peltian:
			case RaceType.Thoraxian:
				if (race.CurrentAlliance == AllianceType.Federation && race.GetIsStillAlive(true) && race.GetCanJoinNonFederationAlliance(AllianceType.ThoraxianProtectorate))
				{
					race.CurrentAlliance = AllianceType.ThoraxianProtectorate;
					if (race.TypeData.Type != RaceType.Thoraxian)
					{
						foundingRaces.Add(race);
					}
				}
				break;
			}
		}
	}

	private sealed class ThoraxianProtectorateMemberCheck
	{
		public bool foundThoraxians;

		/// <summary>
		/// foundThoraxians is only ever set to true, so the flag carries over to later calls on the
		/// same instance.
		/// </summary>
		internal bool IsLivingProtectorateMember(RaceState Item)
		{
			if (Item.CurrentAlliance != AllianceType.ThoraxianProtectorate || !Item.GetIsStillAlive(true))
			{
				return false;
			}
			if (Item.TypeData.Type == RaceType.Thoraxian)
			{
				foundThoraxians = true;
			}
			return true;
		}
	}

	private sealed class OldestQueenFinder
	{
		public Alien oldestQueen;

		/// <summary>
		/// Planets without a queen are skipped. The test uses a strict greater-than, so when two
		/// queens have the same month, the one checked first is kept.
		/// </summary>
		internal void CheckPlanetQueen(MetaMapNode planet)
		{
			if (planet.HiveQueen != null && (oldestQueen == null || oldestQueen.SolarMonthAdded > planet.HiveQueen.SolarMonthAdded))
			{
				oldestQueen = planet.HiveQueen;
			}
		}
	}
}
