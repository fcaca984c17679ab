/// <summary>
/// Called when a button is clicked; WasRightClick is true for the right mouse button.
/// </summary>
public delegate void ZenmevelButtonClickDelegate( bool WasRightClick );
