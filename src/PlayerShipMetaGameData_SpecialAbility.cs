/*
 * Stores one ability slot of a player ship: which ship system occupies it and how much of its ammo
 * has been lost. Instances come only from Create or DeserializeFrom. SerializeTo writes SystemType
 * as an int and then LostAmmo, the order DeserializeFrom reads back.
 */
using System;
using System.Xml.Serialization;

public class PlayerShipMetaGameData_SpecialAbility
{
	public ShipSystemType SystemType;

	/// <summary>
	/// Reset to 0 by PlayerShipMetaGameData.DoAllRepairs and set through SetLostAmmoForAbility.
	/// </summary>
	public int LostAmmo;

	private PlayerShipMetaGameData_SpecialAbility()
	{
	}

	public static PlayerShipMetaGameData_SpecialAbility Create(ShipSystemType SystemType)
	{
		PlayerShipMetaGameData_SpecialAbility PlayerShipMetaGameData_SpecialAbility = new PlayerShipMetaGameData_SpecialAbility();
		PlayerShipMetaGameData_SpecialAbility.SystemType = SystemType;

		return PlayerShipMetaGameData_SpecialAbility;
	}

	public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
	{
		Buffer.AddItem((int)this.SystemType).AddItem(this.LostAmmo);
	}

	public static PlayerShipMetaGameData_SpecialAbility DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion)
	{
		PlayerShipMetaGameData_SpecialAbility PlayerShipMetaGameData_SpecialAbility = new PlayerShipMetaGameData_SpecialAbility();
		PlayerShipMetaGameData_SpecialAbility.SystemType = (ShipSystemType)InputBuffer.ReadInt32();
		PlayerShipMetaGameData_SpecialAbility.LostAmmo = InputBuffer.ReadInt32();

		return PlayerShipMetaGameData_SpecialAbility;
	}
}
