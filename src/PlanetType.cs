/// <summary>
/// The names match the NodeImageType image families, but the numbering is different.
/// </summary>
public enum PlanetType
{
    None = 0,
    Terrestrial = 1,
    OverIndustrialized = 2,
    TransitionDesert = 3,
    IceDwarf = 4,
    DenseTurbulent = 5,
    HeliosalDesert = 6,
    IronSilicate = 7,
    Molten = 8,
    HypertonicGasGiant = 9,
    GaussGasGiant = 10,
    EquatorialRing = 11,
    RingWorld = 12,
    Length = 13
}

#region Extension Methods and Helper Classes
public static class PlanetTypeExtensionMethods
{
    public static PlanetTypeData GetData( this PlanetType Type )
    {
        return PlanetTypeData.Lookup[(int)Type];
    }
}
/// <summary>
/// Array indexed directly by the enum value; pass Length as the size so every entry including None
/// fits.
/// </summary>
public class ZenmevelEnumIndexedArray_PlanetType<T>
{
    private readonly T[] internalArray = null;
    /// <summary>
    /// Do not use PlanetType.Length for the array size!  Use PlanetType.Length-1 instead... the reason
    /// is that Length is considered a keyword in Visual Studio, so has a different color.  I didn't want to name the type Length,
    /// nor did I feel that something so late in the enum should be even, but PlanetType.Length is the statement that means
    /// "last entry in the enum"... meaning that -1 is the actual length of the array, if you were to use Length as the length.  Relying
    /// on people to remember all that each time was ugly, so this array now just takes Length as the size, and sized itself appropriately.
    /// </summary>
    public ZenmevelEnumIndexedArray_PlanetType( PlanetType Length )
    {
        internalArray = new T[(int)Length];
    }

    public T this[PlanetType key]
    {
        get { return internalArray[(int)key]; }
        set { internalArray[(int)key] = value; }
    }
}
#endregion
