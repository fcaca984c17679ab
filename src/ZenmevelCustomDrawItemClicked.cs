/// <summary>
/// Called when an item of a custom-drawn button set is clicked.
/// </summary>
public delegate void ZenmevelCustomDrawItemClicked<T>( T Item, ZenmevelRectangle ScreenDrawRect, ZenmevelPoint ClickPoint, bool IsDoubleClick, bool IsRightClick );
