/// <summary>
/// Receives the text a web service answered with.
/// </summary>
public delegate void ZenmevelHandleWebServiceResultDelegate( string Result );
