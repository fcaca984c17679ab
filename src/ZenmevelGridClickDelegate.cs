/// <summary>
/// Called when a grid cell without its own click delegate is clicked.
/// </summary>
public delegate void ZenmevelGridClickDelegate( int RowIndex, int ColumnIndex );
