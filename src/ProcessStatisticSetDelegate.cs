/// <summary>
/// Callback that receives one StatisticSet and returns nothing.
/// </summary>
public delegate void ProcessStatisticSetDelegate(StatisticSet Stats);
