/// <summary>
/// NONE accepts any text; INTEGER accepts whole numbers only; SERIALIZATION_SAFE_TEXT accepts
/// letters, digits, space, hyphen and underscore.
/// </summary>
public enum ZenmevelTextboxValidationType
{
    NONE,
    INTEGER,
    SERIALIZATION_SAFE_TEXT
}
