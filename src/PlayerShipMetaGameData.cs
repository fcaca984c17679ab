/*
 * Holds a player ship's saved state: hull damage, an ordered list of special abilities with lost
 * ammo, last and next weapon and power-level choices, per-race pilot counts and per-system swap-in
 * bans. SerializeTo writes the fields in a fixed order and DeserializeFrom reads them back in that
 * order, skipping groups the saved world version predates so older saves keep defaults. Power
 * levels feed lookup tables that turn a level into combat multipliers, with 4 as the neutral
 * level. Ability slots are filled by matching each index to a flagship ability type from the ship
 * design and picking the first unlocked system of that type not already in use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

public class PlayerShipMetaGameData
{
	public ShipType ShipType;

	/// <summary>
	/// Zeroed by DoAllRepairs.
	/// </summary>
	public int LostHullHealth;

	/// <summary>
	/// List position is the slot index; GetPlayerFlagshipAbilityTypeForIndex gives the ability type
	/// expected at each position.
	/// </summary>
	public readonly List<PlayerShipMetaGameData_SpecialAbility> SpecialAbilities = new List<PlayerShipMetaGameData_SpecialAbility>();

	public int LastDirectFireWeaponIndex;

	public int NextDirectFireWeaponIndex;

	/// <summary>
	/// Every power level starts at 4. At that level each multiplier method below returns 1, and the
	/// turning radius uses the 0.75 to 2.5 range.
	/// </summary>
	public int LastPowerLevel_Weapons = 4;

	public int LastPowerLevel_Shields = 4;

	public int LastPowerLevel_Engines = 4;

	public int NextPowerLevel_Weapons = 4;

	public int NextPowerLevel_Shields = 4;

	public int NextPowerLevel_Engines = 4;

	/// <summary>
	/// Each race table has RaceType.Length slots indexed by race, all 0 at creation.
	/// </summary>
	public readonly ZenmevelEnumIndexedArray_RaceType<int> CurrentlyHeldPilotsByRace = new ZenmevelEnumIndexedArray_RaceType<int>(RaceType.Length);

	public readonly ZenmevelEnumIndexedArray_RaceType<int> RescuedPilotsByRace = new ZenmevelEnumIndexedArray_RaceType<int>(RaceType.Length);

	public readonly ZenmevelEnumIndexedArray_RaceType<int> KilledPilotsByRace = new ZenmevelEnumIndexedArray_RaceType<int>(RaceType.Length);

	public readonly ZenmevelEnumIndexedArray_ShipSystemType<bool> DisallowedForSwapIn = new ZenmevelEnumIndexedArray_ShipSystemType<bool>(ShipSystemType.Length);

	/// <summary>
	/// Private, so instances come only from Create or DeserializeFrom.
	/// </summary>
	private PlayerShipMetaGameData()
	{
	}

	public static PlayerShipMetaGameData Create(ShipType ShipType)
	{
		PlayerShipMetaGameData PlayerShipMetaGameData = new PlayerShipMetaGameData();
		PlayerShipMetaGameData.ShipType = ShipType;

		return PlayerShipMetaGameData;
	}

	/// <summary>
	/// The field order here must match DeserializeFrom exactly. Each enum-indexed table goes out as
	/// a count followed by its values.
	/// </summary>
	public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
	{
		Buffer.AddItem((int)this.ShipType).AddItem(this.LostHullHealth).AddItem(this.LastDirectFireWeaponIndex).AddItem(this.NextDirectFireWeaponIndex).AddItem(this.LastPowerLevel_Weapons).AddItem(this.LastPowerLevel_Shields).AddItem(this.LastPowerLevel_Engines).AddItem(this.NextPowerLevel_Weapons).AddItem(this.NextPowerLevel_Shields).AddItem(this.NextPowerLevel_Engines);
		// Abilities go out as a count followed by each entry's own fields, so list order, and with
		// it slot positions, survives a round trip.
		Buffer.AddItem(this.SpecialAbilities.Count);
		for (int i = 0; i < this.SpecialAbilities.Count; i++)
		{
			this.SpecialAbilities[i].SerializeTo(Buffer, IsForSendingOverNetwork);
		}
		Buffer.AddItem(9);
		for (RaceType j = RaceType.None; j < RaceType.Length; j++)
		{
			Buffer.AddItem(this.CurrentlyHeldPilotsByRace[j]);
		}
		Buffer.AddItem(9);
		for (RaceType k = RaceType.None; k < RaceType.Length; k++)
		{
			Buffer.AddItem(this.RescuedPilotsByRace[k]);
		}
		Buffer.AddItem(9);
		for (RaceType l = RaceType.None; l < RaceType.Length; l++)
		{
			Buffer.AddItem(this.KilledPilotsByRace[l]);
		}
		Buffer.AddItem(187);
		for (ShipSystemType j = ShipSystemType.None; j < ShipSystemType.Length; j++)
		{
			Buffer.AddItem(this.DisallowedForSwapIn[j]);
		}
	}

	/// <summary>
	/// Reads fields in SerializeTo's order. Groups newer than DeserializingWorldVersion are not
	/// read and keep constructor defaults: before PlayerStarships the weapon indices stay 0 and
	/// power levels 4, before PlayerStarshipsFleshedOut the pilot tables stay 0, and before
	/// PlayerStarships_ShipSystemSwapDisablements no system is disallowed.
	/// </summary>
	public static PlayerShipMetaGameData DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion)
	{
		PlayerShipMetaGameData PlayerShipMetaGameData = new PlayerShipMetaGameData();
		PlayerShipMetaGameData.ShipType = (ShipType)InputBuffer.ReadInt32();
		PlayerShipMetaGameData.LostHullHealth = InputBuffer.ReadInt32();
		if (DeserializingWorldVersion >= WorldSerializationVersion.PlayerStarships)
		{
			PlayerShipMetaGameData.LastDirectFireWeaponIndex = InputBuffer.ReadInt32();
			PlayerShipMetaGameData.NextDirectFireWeaponIndex = InputBuffer.ReadInt32();
			PlayerShipMetaGameData.LastPowerLevel_Weapons = InputBuffer.ReadInt32();
			PlayerShipMetaGameData.LastPowerLevel_Shields = InputBuffer.ReadInt32();
			PlayerShipMetaGameData.LastPowerLevel_Engines = InputBuffer.ReadInt32();
			PlayerShipMetaGameData.NextPowerLevel_Weapons = InputBuffer.ReadInt32();
			PlayerShipMetaGameData.NextPowerLevel_Shields = InputBuffer.ReadInt32();
			PlayerShipMetaGameData.NextPowerLevel_Engines = InputBuffer.ReadInt32();
		}

		// The ability count is read for every version, right after the optional weapon and
		// power-level group.
		int Count = InputBuffer.ReadInt32();
		for (int i = 0; i < Count; i++)
		{
			PlayerShipMetaGameData.SpecialAbilities.Add(PlayerShipMetaGameData_SpecialAbility.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion));
		}
		if (DeserializingWorldVersion >= WorldSerializationVersion.PlayerStarshipsFleshedOut)
		{
			Count = InputBuffer.ReadInt32();
			for (int i = 0; i < Count; i++)
			{
				int Value = InputBuffer.ReadInt32();
				// Values past the current RaceType.Length are still read to keep the buffer
				// position right, but they are dropped; a shorter saved count leaves the higher
				// races at 0.
				if (i < (int)RaceType.Length)
				{
					PlayerShipMetaGameData.CurrentlyHeldPilotsByRace[(RaceType)i] = Value;
				}
			}
			Count = InputBuffer.ReadInt32();
			for (int i = 0; i < Count; i++)
			{
				int Value = InputBuffer.ReadInt32();
				if (i < (int)RaceType.Length)
				{
					PlayerShipMetaGameData.RescuedPilotsByRace[(RaceType)i] = Value;
				}
			}
			Count = InputBuffer.ReadInt32();
			for (int i = 0; i < Count; i++)
			{
				int Value = InputBuffer.ReadInt32();
				if (i < (int)RaceType.Length)
				{
					PlayerShipMetaGameData.KilledPilotsByRace[(RaceType)i] = Value;
				}
			}
		}
		if (DeserializingWorldVersion >= WorldSerializationVersion.PlayerStarships_ShipSystemSwapDisablements)
		{
			Count = InputBuffer.ReadInt32();
			for (int i = 0; i < Count; i++)
			{
				bool Value = InputBuffer.ReadBool();
				// Same rule as the race tables: extra flags are read and dropped, and missing ones
				// stay false.
				if (i < (int)ShipSystemType.Length)
				{
					PlayerShipMetaGameData.DisallowedForSwapIn[(ShipSystemType)i] = Value;
				}
			}
		}
		return PlayerShipMetaGameData;
	}

	/// <summary>
	/// Can be null when World has no design for this ShipType; GetPlayerFlagshipAbilityTypeForIndex
	/// reads it for slots 3 to 8.
	/// </summary>
	public ShipDesign Design
	{
		get
		{
			return World.Instance.GetDesignOrNull(this.ShipType, RaceType.None);
		}
	}

	/// <summary>
	/// Counts every flagship ability, the direct-fire weapons of slots 0 to 2 included, the way
	/// Ship.GetNthSpecialAbility numbers the slots, so n is the slot index the customization window
	/// shows; returns None when fewer than n+1 exist.
	/// </summary>
	public ShipSystemType GetNthSpecialAbility(int n)
	{
		int specialAbilityCount = 0;

		for (int i = 0; i < this.SpecialAbilities.Count; i++)
		{
			ShipSystemType SystemType = this.SpecialAbilities[i].SystemType;
			// Entries whose system has FlagshipAbilityType None are skipped and not counted. For
			// example, with types [None, X, Y], n = 0 returns the second entry and n = 1 the
			// third.
			if (SystemType.GetData().FlagshipAbilityType != PlayerFlagshipAbilityType.None)
			{
				if (specialAbilityCount == n)
				{
					return SystemType;
				}
				specialAbilityCount++;
			}
		}
		return ShipSystemType.None;
	}

	/// <summary>
	/// Levels 2 to 8 have entries; any other value, including 0, 1 or anything above 8, takes the
	/// default. For example, level 6 doubles recharge and level 1 gives 0.1.
	/// </summary>
	public float GetShieldRechargeMultiplierFromPowerLevel(int Value)
	{
		switch (Value)
		{
			case 8:
				return 3f;
			case 7:
				return 2.5f;
			case 6:
				return 2f;
			case 5:
				return 1.5f;
			case 4:
				return 1f;
			case 3:
				return 0.75f;
			case 2:
				return 0.5f;
			default:
				return 0.1f;
		}
	}

	/// <summary>
	/// Runs opposite to power: level 8 takes 0.6 of incoming damage, while levels outside 2 to 8
	/// take 1.3.
	/// </summary>
	public float GetShieldIncomingDamageMultiplierFromPowerLevel(int Value)
	{
		switch (Value)
		{
			case 8:
				return 0.6f;
			case 7:
				return 0.7f;
			case 6:
				return 0.8f;
			case 5:
				return 0.9f;
			case 4:
				return 1f;
			case 3:
				return 1.1f;
			case 2:
				return 1.2f;
			default:
				return 1.3f;
		}
	}

	/// <summary>
	/// Level 8 gives 1.8 and levels outside 2 to 8 give 0.3.
	/// </summary>
	public float GetAttackPowerMultiplierFromPowerLevel(int Value)
	{
		switch (Value)
		{
			case 8:
				return 1.8f;
			case 7:
				return 1.6f;
			case 6:
				return 1.4f;
			case 5:
				return 1.2f;
			case 4:
				return 1f;
			case 3:
				return 0.85f;
			case 2:
				return 0.65f;
			default:
				return 0.3f;
		}
	}

	/// <summary>
	/// The narrowest table, spanning 0.9 to 1.12 across the levels.
	/// </summary>
	public float GetAttackRangeMultiplierFromPowerLevel(int Value)
	{
		switch (Value)
		{
			case 8:
				return 1.12f;
			case 7:
				return 1.09f;
			case 6:
				return 1.06f;
			case 5:
				return 1.03f;
			case 4:
				return 1f;
			case 3:
				return 0.96f;
			case 2:
				return 0.93f;
			default:
				return 0.9f;
		}
	}

	/// <summary>
	/// Levels outside 2 to 8 halve the move speed.
	/// </summary>
	public float GetMoveSpeedMultiplierFromPowerLevel(int Value)
	{
		switch (Value)
		{
			case 8:
				return 1.8f;
			case 7:
				return 1.6f;
			case 6:
				return 1.3f;
			case 5:
				return 1.15f;
			case 4:
				return 1f;
			case 3:
				return 0.8f;
			case 2:
				return 0.65f;
			default:
				return 0.5f;
		}
	}

	/// <summary>
	/// Each level sets a radius range, using 3 to 4.75 for levels outside 2 to 8. SpeedPercent
	/// interpolates from the minimum (at 0) to the maximum (at 1), and the result is π divided by
	/// that radius, so higher levels and lower speeds give larger values. For example, level 4 at
	/// 0.5 gives 0.75 + 1.75 × 0.5 = 1.625, and π / 1.625 ≈ 1.93.
	/// </summary>
	public float GetExactTurningRadiusPowerLevel(int Value, float SpeedPercent)
	{
		float TurningRadMaxAdjustForValue = 4.75f;
		float TurningRadMinAdjustForValue = 3f;
		switch (Value)
		{
			case 8:
				TurningRadMaxAdjustForValue = 1.15f;
				TurningRadMinAdjustForValue = 0.25f;
				break;
			case 7:
				TurningRadMaxAdjustForValue = 1.45f;
				TurningRadMinAdjustForValue = 0.35f;
				break;
			case 6:
				TurningRadMaxAdjustForValue = 1.8f;
				TurningRadMinAdjustForValue = 0.55f;
				break;
			case 5:
				TurningRadMaxAdjustForValue = 2.15f;
				TurningRadMinAdjustForValue = 0.65f;
				break;
			case 4:
				TurningRadMaxAdjustForValue = 2.5f;
				TurningRadMinAdjustForValue = 0.75f;
				break;
			case 3:
				TurningRadMaxAdjustForValue = 3.25f;
				TurningRadMinAdjustForValue = 2f;
				break;
			case 2:
				TurningRadMaxAdjustForValue = 4f;
				TurningRadMinAdjustForValue = 2.5f;
				break;
		}
		float TurningRadTarget = TurningRadMinAdjustForValue + (TurningRadMaxAdjustForValue - TurningRadMinAdjustForValue) * SpeedPercent;
		return (float)(Math.PI / TurningRadTarget);
	}

	/// <summary>
	/// Makes the slot at SpecialAbilityIndex hold a system of the type that slot expects.
	/// </summary>
	public void ReplaceWithProperSpecialAbilityOfTypeIfNotPresent(int SpecialAbilityIndex)
	{
		// Past the end, one entry is appended at position Count, so it lands at
		// SpecialAbilityIndex only when the index equals Count. The appended system is None when
		// no unlocked candidate exists.
		if (SpecialAbilityIndex >= this.SpecialAbilities.Count)
		{
			this.SpecialAbilities.Add(PlayerShipMetaGameData_SpecialAbility.Create(this.FindFirstNonDuplicateSpecialAbilityOfTypeForIndex(SpecialAbilityIndex)));
			return;
		}

		//We will do nothing if the ability already has the right type
		if (this.SpecialAbilities[SpecialAbilityIndex].SystemType.GetData().FlagshipAbilityType == GetPlayerFlagshipAbilityTypeForIndex(SpecialAbilityIndex))
			return;

		//If we are invalid, swap the weapon with something that is valid
		this.SpecialAbilities.RemoveAt(SpecialAbilityIndex);
		// RemoveAt runs before the search in Insert's argument, so the removed system no longer
		// counts as a duplicate. The slot becomes None if nothing matches.
		this.SpecialAbilities.Insert(SpecialAbilityIndex, PlayerShipMetaGameData_SpecialAbility.Create(this.FindFirstNonDuplicateSpecialAbilityOfTypeForIndex(SpecialAbilityIndex)));
	}

	/// <summary>
	/// Slots 3 to 8 map to the design's AbilityType4 to AbilityType9; slots 0 to 2 and any other
	/// index expect DirectFireWeapon.
	/// </summary>
	private PlayerFlagshipAbilityType GetPlayerFlagshipAbilityTypeForIndex(int SpecialAbilityIndex)
	{
		PlayerFlagshipAbilityType TypeToLookFor = PlayerFlagshipAbilityType.DirectFireWeapon;
		switch (SpecialAbilityIndex)
		{
			case 3:
				TypeToLookFor = this.Design.TypeData.AbilityType4;
				break;
			case 4:
				TypeToLookFor = this.Design.TypeData.AbilityType5;
				break;
			case 5:
				TypeToLookFor = this.Design.TypeData.AbilityType6;
				break;
			case 6:
				TypeToLookFor = this.Design.TypeData.AbilityType7;
				break;
			case 7:
				TypeToLookFor = this.Design.TypeData.AbilityType8;
				break;
			case 8:
				TypeToLookFor = this.Design.TypeData.AbilityType9;
				break;
		}
		return TypeToLookFor;
	}

	/// <summary>
	/// Scans unlocked abilities in World order and returns the first one of the slot's type that no
	/// entry in SpecialAbilities already uses, or None. For example, with unlocked [X, Y] of the
	/// right type and X already in slot 0, Y is returned.
	/// </summary>
	private ShipSystemType FindFirstNonDuplicateSpecialAbilityOfTypeForIndex(int SpecialAbilityIndex)
	{
		PlayerFlagshipAbilityType TypeToLookFor = this.GetPlayerFlagshipAbilityTypeForIndex(SpecialAbilityIndex);
		for (int i = 0; i < World.Instance.PlayerUnlockedSpecialAbilities.Count; i++)
		{
			ShipSystemType SystemType = World.Instance.PlayerUnlockedSpecialAbilities[i];
			if (SystemType.GetData().FlagshipAbilityType != TypeToLookFor)
				continue;

			bool SkipBecauseDuplicate = false;
			for (int j = 0; j < this.SpecialAbilities.Count; j++)
			{
				if (this.SpecialAbilities[j].SystemType != SystemType)
					continue;

				SkipBecauseDuplicate = true;
				break;
			}
			if (SkipBecauseDuplicate)
				continue;

			return SystemType;
		}
		return ShipSystemType.None;
	}

	/// <summary>
	/// Reports HomeFleetNotDocked when no docked home-fleet node is found; otherwise returns
	/// Unknown unless the Result check below applies.
	/// </summary>
	public AbilityUseResultType GetCanDoRepair(AbilityUseResult Result)
	{
		if (World.Instance.GetHomeFleetDockedNode(true, false) == null)
		{
			return AbilityUseResultType.HomeFleetNotDocked;
		}
		// A Result not marked as generated by this process keeps its HomeFleetNotDocked outcome
		// even when the local docking check passed.
		if (Result != null && !Result.IsBeingGeneratedByThisProcess && Result.ResultType == AbilityUseResultType.HomeFleetNotDocked)
		{
			return AbilityUseResultType.HomeFleetNotDocked;
		}
		return AbilityUseResultType.Unknown;
	}

	public int GetTotalRepairCost()
	{
		return this.InnerGetTotalRepairCost(null);
	}

	private int InnerGetTotalRepairCost(ZenmevelCharacterBuffer tempBuffer)
	{
		int TotalCost = 0;

		return TotalCost;
	}

	public void WriteRepairBillToBuffer(ZenmevelCharacterBuffer tempBuffer)
	{
		this.InnerGetTotalRepairCost(tempBuffer);
	}

	/// <summary>
	/// Clears hull loss and every ability's LostAmmo; power levels, pilot counts and swap bans are
	/// left unchanged.
	/// </summary>
	public void DoAllRepairs()
	{
		this.LostHullHealth = 0;
		for (int i = 0; i < this.SpecialAbilities.Count; i++)
		{
			PlayerShipMetaGameData_SpecialAbility SpecialAbility = this.SpecialAbilities[i];
			SpecialAbility.LostAmmo = 0;
		}
	}

	/// <summary>
	/// Updates every entry with that SystemType, duplicates included, and does nothing when none
	/// matches.
	/// </summary>
	public void SetLostAmmoForAbility(ShipSystemType SystemType, int LostAmmo)
	{
		for (int i = 0; i < this.SpecialAbilities.Count; i++)
		{
			if (this.SpecialAbilities[i].SystemType == SystemType)
				this.SpecialAbilities[i].LostAmmo = LostAmmo;
		}
	}
}
