/*
 * Returns the type's Lookup entry, which is null until Initialize has filled it.
 */
using System;
using System.Linq;

public static class ProfessionTypeExtensionMethods
{
	public static ProfessionTypeData GetData(this ProfessionType Type)
	{
		return ProfessionTypeData.Lookup[(int)Type];
	}
}
