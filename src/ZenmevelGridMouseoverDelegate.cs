/// <summary>
/// Called while the mouse is over a grid cell.
/// </summary>
public delegate void ZenmevelGridMouseoverDelegate( int RowIndex, int ColumnIndex );
