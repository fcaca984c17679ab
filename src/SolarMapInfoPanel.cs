/// <summary>
/// Two info panels; BasicInfo is 0, so it is the default panel value.
/// </summary>
public enum SolarMapInfoPanel
{
    BasicInfo,
    DetailedIntel
}
