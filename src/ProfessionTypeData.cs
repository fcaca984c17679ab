/*
 * Builds one descriptor per ProfessionType holding its localized name. Each is stored in the
 * static Lookup array by enum value and read through ProfessionTypeExtensionMethods.GetData.
 */
using System;
using System.Linq;
using UnityEngine;

public class ProfessionTypeData
{
	public readonly ProfessionType Type;

	public readonly string Name = "";

	public static ProfessionTypeData[] Lookup;

	private static bool HasInitialized;

	static ProfessionTypeData()
	{
		ProfessionTypeData.Lookup = new ProfessionTypeData[(int)ProfessionType.Length];
		ProfessionTypeData.HasInitialized = false;
	}

	/// <summary>
	/// Unlike the planet and issue tables, None and Length also get a Name lookup here. Any value
	/// without a case throws.
	/// </summary>
	public ProfessionTypeData(ProfessionType Type)
	{
		this.Type = Type;
		switch (this.Type)
		{
			case ProfessionType.None:
			case ProfessionType.Length:
			{
				break;
			}
			case ProfessionType.Children1:
			case ProfessionType.GroundSoldiers:
			case ProfessionType.Civilians:
			case ProfessionType.Children2:
			case ProfessionType.Children3:
			case ProfessionType.Children4:
			case ProfessionType.Children5:
			case ProfessionType.Children6:
			case ProfessionType.Children7:
			case ProfessionType.Children8:
			case ProfessionType.Children9:
			{
				break;
			}
			default:
			{
				throw new Exception(string.Concat("ProfessionTypeData.ctor: no switch case defined for '", this.Type.ToString(), "'!"));
			}
		}
		this.Name = Language.Current.GetValue(string.Concat("ProfessionType_Name_", this.Type));
	}

	public static void Initialize()
	{
		if (ProfessionTypeData.HasInitialized)
		{
			return;
		}
		ProfessionTypeData.HasInitialized = true;
		// Starts at Children1, so Lookup slots for any values below it stay null, and GetData
		// returns null for them.
		for (ProfessionType i = ProfessionType.Children1; i < ProfessionType.Length; i = (ProfessionType)((int)i + 1))
		{
			ProfessionTypeData.Lookup[(int)i] = new ProfessionTypeData(i);
		}
	}

	public void PreloadAllImages()
	{
	}
}
