/// <summary>
/// Two values held by reference, so a pair stored in a list or lookup can be changed in place.
/// </summary>
public class RefPair<L, R>
{
    public L LeftItem;
    public R RightItem;

    public static RefPair<L, R> Create( L LeftItem, R RightItem )
    {
        RefPair<L, R> result = new RefPair<L, R>();
        result.LeftItem = LeftItem;
        result.RightItem = RightItem;
        return result;
    }
}
