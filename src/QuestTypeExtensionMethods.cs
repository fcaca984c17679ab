/*
 * Indexes QuestTypeData.Lookup by the quest type's integer value.
 */
using System;
using System.Linq;

public static class QuestTypeExtensionMethods
{
	public static QuestTypeData GetData(this QuestType Type)
	{
		return QuestTypeData.Lookup[(int)Type];
	}
}
