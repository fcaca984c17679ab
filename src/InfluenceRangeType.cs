/// <summary>
/// Fifteen influence bands, from Hate7 (1) through Neutral (8) to Love7 (15); Length equals 16.
/// </summary>
public enum InfluenceRangeType
{
    None,
    Hate7,
    Hate6,
    Hate5,
    Hate4,
    Hate3,
    Hate2,
    Hate1,
    Neutral,
    Love1,
    Love2,
    Love3,
    Love4,
    Love5,
    Love6,
    Love7,

    Length
}
