/// <summary>
/// None is 0 and means the node has no hive queen. The mood swing loop runs from Warlike to Count.
/// </summary>
public enum ThoraxianHiveQueenMood
{
    None,
    Warlike,
    Neutral,
    Cooperative,
    Defensive,
    Brooding,
    Contemplative,
    Count
}
