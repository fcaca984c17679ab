/// <summary>
/// Callback that receives a string value before and after a change and returns nothing.
/// </summary>
public delegate void OnChangeDelegate(string OldValue, string NewValue);
