/// <summary>
/// Called while the mouse is over an item of a dropdown.
/// </summary>
public delegate void ZenmevelSingleSelectItemMouseoverDelegate<T>( T Item );
