/// <summary>
/// Whether an image's texture is compressed once loaded: never, when the settings allow it, or
/// always. None is 0.
/// </summary>
public enum CompressionType
{
    None,
    OptionalCompressed,
    AlwaysCompressed
}
