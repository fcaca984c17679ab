/// <summary>
/// Five system categories, starting with None at 0; Length, at 5, counts them all.
/// </summary>
public enum ShipSystemCategory
{
    None,
    Weapon,
    DroneBay,
    DirectUseSystem,
    PlayerDirectedWeapon,
    Length
}
