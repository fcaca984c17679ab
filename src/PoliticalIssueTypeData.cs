/*
 * Builds one descriptor per PoliticalIssueType, holding only its localized name, and stores it in
 * the static Lookup array by the enum's integer value. Initialize constructs entries for None
 * through Length - 1 once, and PoliticalIssueTypeExtensionMethods.GetData reads them.
 */
using System;
using System.Linq;
using UnityEngine;

public class PoliticalIssueTypeData
{
	public readonly PoliticalIssueType Type;

	public readonly string Name = "";

	public static PoliticalIssueTypeData[] Lookup;

	private static bool HasInitialized;

	static PoliticalIssueTypeData()
	{
		PoliticalIssueTypeData.Lookup = new PoliticalIssueTypeData[(int)PoliticalIssueType.Length];
		PoliticalIssueTypeData.HasInitialized = false;
	}

	/// <summary>
	/// Each listed issue has an empty case. None and Length skip the name lookup and keep an empty
	/// Name, and any unlisted value throws, so a new issue type needs a case here.
	/// </summary>
	public PoliticalIssueTypeData(PoliticalIssueType Type)
	{
		this.Type = Type;
		bool useDecompiledCode = true;
		switch (this.Type)
		{
			case PoliticalIssueType.None:
			case PoliticalIssueType.Length:
			{
				useDecompiledCode = false;
				break;
			}
			case PoliticalIssueType.ProWar:
			{
				break;
			}
			case PoliticalIssueType.ProTechnologySpread:
			{
				break;
			}
			case PoliticalIssueType.ProTrade:
			{
				break;
			}
			case PoliticalIssueType.ProFederation:
			{
				break;
			}
			case PoliticalIssueType.ProInfrastructure:
			{
				break;
			}
			case PoliticalIssueType.AntiTax:
			{
				break;
			}
			case PoliticalIssueType.AntiCrime:
			{
				break;
			}
			case PoliticalIssueType.ProEnvironment:
			{
				break;
			}
			case PoliticalIssueType.ProHealthcare:
			{
				break;
			}
			default:
			{
				throw new Exception(string.Concat("PoliticalIssueTypeData.ctor: no switch case defined for '", this.Type.ToString(), "'!"));
			}
		}
		if (useDecompiledCode)
		{
			this.Name = Language.Current.GetValue(string.Concat("PoliticalIssueType_Name_", this.Type));
		}
	}

	public static void Initialize()
	{
		if (PoliticalIssueTypeData.HasInitialized)
		{
			return;
		}
		// Set before the loop, so a throwing constructor leaves the later slots null and blocks
		// any retry.
		PoliticalIssueTypeData.HasInitialized = true;
		for (PoliticalIssueType i = PoliticalIssueType.None; i < PoliticalIssueType.Length; i = (PoliticalIssueType)((int)i + 1))
		{
			PoliticalIssueTypeData.Lookup[(int)i] = new PoliticalIssueTypeData(i);
		}
	}

	public void PreloadAllImages()
	{
	}
}
