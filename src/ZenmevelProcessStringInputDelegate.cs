/// <summary>
/// Handles submitted text; returning true accepts it.
/// </summary>
public delegate bool ZenmevelProcessStringInputDelegate( string Input );
