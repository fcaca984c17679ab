public partial class Ship
{
    /// <summary>
    /// The ship type whose markings this ship flies, which is the type its design was made from.
    /// Contract resolution compares it against a tech's ExtraShipShapingConstraint to pick out its
    /// own ships in a fight.
    /// </summary>
    public ShipType MyColors
    {
        get
        {
            if ( this.Design == null )
                return ShipType.None;
            return this.Design.InheritsFrom;
        }
    }
}
