/// <summary>
/// Asked before an item is toggled to NewState; returning false leaves the item as it is.
/// </summary>
public delegate bool ZenmevelButtonSetItemClickedReversible<T>( T Item, bool NewState );
