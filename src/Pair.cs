/// <summary>
/// Two values held by value; RefPair is the by-reference version.
/// </summary>
public struct Pair<L, R>
{
    public L LeftItem;
    public R RightItem;

    //returns a copy
    public static Pair<L, R> Create( L LeftItem, R RightItem )
    {
        Pair<L, R> result;
        result.LeftItem = LeftItem;
        result.RightItem = RightItem;
        return result;
    }
}
