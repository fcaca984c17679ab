/// <summary>
/// Returns the text shown beside a slider for its selected item.
/// </summary>
public delegate string ZenmevelHorizontalSliderItemDelegate<T>( T Item );
