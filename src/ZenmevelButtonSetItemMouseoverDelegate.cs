/// <summary>
/// Called while the mouse is over an item of a button set.
/// </summary>
public delegate void ZenmevelButtonSetItemMouseoverDelegate<T>( T Item );
