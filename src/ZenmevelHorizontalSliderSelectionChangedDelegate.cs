/// <summary>
/// Called with the newly selected item when the slider moves.
/// </summary>
public delegate void ZenmevelHorizontalSliderSelectionChangedDelegate<T>( T NewItem );
