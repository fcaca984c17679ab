/*
 * Returns the type's Lookup entry, which is null until Initialize has run.
 */
using System;
using System.Linq;

public static class PoliticalIssueTypeExtensionMethods
{
	public static PoliticalIssueTypeData GetData(this PoliticalIssueType Type)
	{
		return PoliticalIssueTypeData.Lookup[(int)Type];
	}
}
