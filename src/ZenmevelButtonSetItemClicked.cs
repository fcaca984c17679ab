/// <summary>
/// Called when an item of a button set is clicked.
/// </summary>
public delegate void ZenmevelButtonSetItemClicked<T>( T Item, bool IsDoubleClick, bool IsRightClick );
