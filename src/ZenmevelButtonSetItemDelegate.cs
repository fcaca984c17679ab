/// <summary>
/// Called for an item of a button set while the mouse is over it.
/// </summary>
public delegate void ZenmevelButtonSetItemDelegate<T>( T Item );
