/*
 * Finds a race for helping the Acutian war effort: the finder keeps the first race from
 * World.Instance.DoForRacesMeeting that passes the public check, or returns null if none passes.
 */
using System;

public partial class ContractTypeData
{
	private static RaceState Helper_GetValidTargetForHelpAcutianWarEffort()
	{
		RaceState foundItem = null;

		World.Instance.DoForRacesMeeting(null, delegate(RaceState race)
		{
			// Once a match is stored, later races are skipped, so the first valid race wins.
			if (foundItem != null)
			{
				return;
			}

			if (!Helper_GetIsValidTargetForHelpAcutianWarEffort(race))
			{
				return;
			}

			foundItem = race;
		});

		return foundItem;
	}

	public static bool Helper_GetIsValidTargetForHelpAcutianWarEffort(RaceState race)
	{
		if (race.TypeData.Type == RaceType.Andor)
		{
			return false;
		}

		if (race.CurrentAlliance == AllianceType.Federation)
		{
			return false;
		}

		// Two races that are both at AllianceType.None are not treated as allied with Andor.
		if (race.CurrentAlliance != AllianceType.None && race.CurrentAlliance == RaceType.Andor.GetData().State.CurrentAlliance)
		{
			return false;
		}

		// Hostility with the Acutians counts in either direction: either side attacking is enough.
		if (!RaceType.Acutian.GetData().State.GetIsAttacking(race) && !race.GetIsAttacking(RaceType.Acutian.GetData().State))
		{
			return false;
		}

		if (race.GetIsAttacking(RaceType.Andor.GetData().State) || RaceType.Andor.GetData().State.GetIsAttacking(race))
		{
			return false;
		}

		if (RaceType.Andor.GetData().State.GetMustBeFriendlyTowards(race.TypeData.Type))
		{
			return false;
		}

		return true;
	}
}
