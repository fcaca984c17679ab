/// <summary>
/// Four ship groups; Unknown is 0, so an unset ShipGroup reads as Unknown.
/// </summary>
public enum ShipGroup
{
    Unknown,
    Normal,
    Pirate,
    Obscura
}
