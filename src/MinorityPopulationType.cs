/*
 * Minority population kinds after None, at values 1 to 5; Length equals 6.
 */
using UnityEngine;

public enum MinorityPopulationType
{
	None,
	Expatriate,
	Refugee,
	Prisoner,
	ResistanceFighter,
	InvadingGroundTroop,
	Length
}
