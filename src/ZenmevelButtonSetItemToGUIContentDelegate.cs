/// <summary>
/// Returns what to draw for an item of a button set.
/// </summary>
public delegate ZenmevelGUIContent ZenmevelButtonSetItemToGUIContentDelegate<T>( T Item );
