/// <summary>
/// Gives the reverse of a four-way direction and the next direction a quarter turn on, going North
/// to East to South to West and back to North. It also tells whether a direction is North or South.
/// Any value outside the four is returned unchanged by both switch-based methods.
/// </summary>
public static class FourDirectionExtensionMethods
{
    public static FourDirection GetOpposite( this FourDirection Direction )
    {
        switch ( Direction )
        {
            case FourDirection.North:
                return FourDirection.South;
            case FourDirection.East:
                return FourDirection.West;
            case FourDirection.South:
                return FourDirection.North;
            case FourDirection.West:
                return FourDirection.East;
        }

        return Direction;
    }

    public static FourDirection GetDirectionAt90Degrees( this FourDirection Direction )
    {
        switch ( Direction )
        {
            case FourDirection.North:
                return FourDirection.East;
            case FourDirection.East:
                return FourDirection.South;
            case FourDirection.South:
                return FourDirection.West;
            case FourDirection.West:
                return FourDirection.North;
        }

        return Direction;
    }

    public static bool GetIsVertical( this FourDirection Direction )
    {
        return ( Direction == FourDirection.North || Direction == FourDirection.South );
    }
}
