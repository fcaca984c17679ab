/// <summary>
/// Returns what to show for an item of a dropdown: a string, a GameImage, a GameImage[] or a Texture2D.
/// </summary>
public delegate object ZenmevelSingleSelectItemDelegate<T>( T Item );
