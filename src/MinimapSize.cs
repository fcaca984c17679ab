/// <summary>
/// Three minimap sizes: Small (0), Medium (1) and Large (2).
/// </summary>
public enum MinimapSize
{
    Small,
    Medium,
    Large
}
