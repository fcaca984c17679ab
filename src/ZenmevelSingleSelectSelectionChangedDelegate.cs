/// <summary>
/// Called with the newly selected item of a dropdown.
/// </summary>
public delegate void ZenmevelSingleSelectSelectionChangedDelegate<T>( T NewItem );
