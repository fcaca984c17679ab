/*
 * Splits an RCI pressure value into nineteen signed tiers, from Bad9 for the most negative values
 * to Good10 for the most positive. Each tier gets a localized name and four effectiveness
 * multipliers. Initialize builds one record per enum value into the static Lookup table, and
 * GetData reads that table, so Initialize must run before GetData or GetRangeFor. GetRangeFor
 * turns a raw value into a tier by scanning the tiers in order and testing each record's inclusive
 * bounds. The generic wrapper gives arrays indexed by the same enum.
 */
#pragma warning disable 1591

/// <summary>
/// Used to track the ranges of RCI pressures, including the colors in the UI
/// </summary>
public enum RCIRangeType : int
{
    None,

    Bad9,
    Bad8,
    Bad7,
    Bad6,
    Bad5,
    Bad4,
    Bad3,
    Bad2,
    Bad1,
    Good1,
    Good2,
    Good3,
    Good4,
    Good5,
    Good6,
    Good7,
    Good8,
    Good9,
    Good10,

    /// <summary>
    /// Length (20) is a count, not a tier. It sizes Lookup and ends both loops, so new tiers go
    /// above it, and their order matters to GetRangeFor.
    /// </summary>
    Length
}

/// <summary>
/// Accessor extension method wrapper for RCIRangeTypeData
/// </summary>
public static class RCIRangeTypeExtensionMethods
{
    public static RCIRangeTypeData GetData( this RCIRangeType Type )
    {
        return RCIRangeTypeData.Lookup[(int)Type];
    }
}

/// <summary>
/// Type-safe array wrapper for RCIRangeTypeData
/// </summary>
public class ZenmevelEnumIndexedArray_RCIRangeType<T>
{
    private readonly T[] internalArray = null;

    /// <summary>
    /// Passing RCIRangeType.Length gives 20 slots, one for each value from None to Good10.
    /// </summary>
    public ZenmevelEnumIndexedArray_RCIRangeType( RCIRangeType Length )
    {
        internalArray = new T[(int)Length];
    }

    /// <summary>
    /// Type-safe accessor for the array elements
    /// </summary>
    public T this[RCIRangeType key]
    {
        get
        {
            return internalArray[(int)key];
        }
        set
        {
            internalArray[(int)key] = value;
        }
    }
}

/// <summary>
/// A pre-instantiated piece of data, meant to be easily accessible by any script
/// </summary>
public class RCIRangeTypeData
{
    public readonly RCIRangeType Type;
    /// <summary>
    /// Both bounds are inclusive, and neighbouring tiers share a bound (Bad8 ends at -800 where
    /// Bad7 starts). A boundary value therefore fits two tiers, and the scan order in GetRangeFor
    /// decides which one it gets.
    /// </summary>
    public readonly int MinimumValue = 0;
    public readonly int MaximumValue = 0;
    public readonly string Name = "";
    /// <summary>
    /// In every Bad tier both Pos multipliers are below 1 and both Neg multipliers are above 1; in
    /// every Good tier it is the other way round. Strong always lies further from 1 than Weak, and
    /// all four move further from 1 with each step away from Bad1 and Good1.
    /// </summary>
    public readonly float EffectivenessMultiplier_Pos_Weak = 1f;
    public readonly float EffectivenessMultiplier_Pos_Strong = 1f;
    public readonly float EffectivenessMultiplier_Neg_Weak = 1f;
    public readonly float EffectivenessMultiplier_Neg_Strong = 1f;

    public RCIRangeTypeData( RCIRangeType Type )
    {
        this.Type = Type;
        bool ShouldLoadImage = true;
        switch ( this.Type )
        {
            // The sentinels keep bounds of 0 and multipliers of 1 and get no name. GetRangeFor
            // never tests them, so their 0 bounds do not overlap Good1.
            case RCIRangeType.None:
            case RCIRangeType.Length:
                ShouldLoadImage = false;
                break;
            // -10000000 here and 10000000 in Good10 are the outer limits. A value beyond either
            // fits no tier, and GetRangeFor then returns Good1.
            case RCIRangeType.Bad9:
                MinimumValue = -10000000;
                MaximumValue = -2000;
                EffectivenessMultiplier_Pos_Weak = 0.2f;
                EffectivenessMultiplier_Pos_Strong = 0.05f;
                EffectivenessMultiplier_Neg_Weak = 1.75f;
                EffectivenessMultiplier_Neg_Strong = 3f;
                break;
            case RCIRangeType.Bad8:
                MinimumValue = -2000;
                MaximumValue = -800;
                EffectivenessMultiplier_Pos_Weak = 0.3f;
                EffectivenessMultiplier_Pos_Strong = 0.1f;
                EffectivenessMultiplier_Neg_Weak = 1.5f;
                EffectivenessMultiplier_Neg_Strong = 2.75f;
                break;
            case RCIRangeType.Bad7:
                MinimumValue = -800;
                MaximumValue = -500;
                EffectivenessMultiplier_Pos_Weak = 0.4f;
                EffectivenessMultiplier_Pos_Strong = 0.15f;
                EffectivenessMultiplier_Neg_Weak = 1.4f;
                EffectivenessMultiplier_Neg_Strong = 2.5f;
                break;
            case RCIRangeType.Bad6:
                MinimumValue = -500;
                MaximumValue = -200;
                EffectivenessMultiplier_Pos_Weak = 0.5f;
                EffectivenessMultiplier_Pos_Strong = 0.2f;
                EffectivenessMultiplier_Neg_Weak = 1.35f;
                EffectivenessMultiplier_Neg_Strong = 2.25f;
                break;
            case RCIRangeType.Bad5:
                MinimumValue = -200;
                MaximumValue = -100;
                EffectivenessMultiplier_Pos_Weak = 0.6f;
                EffectivenessMultiplier_Pos_Strong = 0.3f;
                EffectivenessMultiplier_Neg_Weak = 1.3f;
                EffectivenessMultiplier_Neg_Strong = 2.0f;
                break;
            case RCIRangeType.Bad4:
                MinimumValue = -100;
                MaximumValue = -75;
                EffectivenessMultiplier_Pos_Weak = 0.7f;
                EffectivenessMultiplier_Pos_Strong = 0.45f;
                EffectivenessMultiplier_Neg_Weak = 1.25f;
                EffectivenessMultiplier_Neg_Strong = 1.75f;
                break;
            case RCIRangeType.Bad3:
                MinimumValue = -75;
                MaximumValue = -50;
                EffectivenessMultiplier_Pos_Weak = 0.8f;
                EffectivenessMultiplier_Pos_Strong = 0.6f;
                EffectivenessMultiplier_Neg_Weak = 1.2f;
                EffectivenessMultiplier_Neg_Strong = 1.6f;
                break;
            case RCIRangeType.Bad2:
                MinimumValue = -50;
                MaximumValue = -25;
                EffectivenessMultiplier_Pos_Weak = 0.9f;
                EffectivenessMultiplier_Pos_Strong = 0.75f;
                EffectivenessMultiplier_Neg_Weak = 1.15f;
                EffectivenessMultiplier_Neg_Strong = 1.4f;
                break;
            // Bad1 ends at -1 and Good1 starts at 0, so a fractional value such as -0.5 lies
            // between them and takes the Good1 fallback.
            case RCIRangeType.Bad1:
                MinimumValue = -25;
                MaximumValue = -1;
                EffectivenessMultiplier_Pos_Weak = 0.99f;
                EffectivenessMultiplier_Pos_Strong = 0.9f;
                EffectivenessMultiplier_Neg_Weak = 1.1f;
                EffectivenessMultiplier_Neg_Strong = 1.2f;
                break;
            case RCIRangeType.Good1:
                MinimumValue = 0;
                MaximumValue = 25;
                EffectivenessMultiplier_Pos_Weak = 1.01f;
                EffectivenessMultiplier_Pos_Strong = 1.2f;
                EffectivenessMultiplier_Neg_Weak = 0.99f;
                EffectivenessMultiplier_Neg_Strong = 0.9f;
                break;
            case RCIRangeType.Good2:
                MinimumValue = 25;
                MaximumValue = 50;
                EffectivenessMultiplier_Pos_Weak = 1.1f;
                EffectivenessMultiplier_Pos_Strong = 1.4f;
                EffectivenessMultiplier_Neg_Weak = 0.9f;
                EffectivenessMultiplier_Neg_Strong = 0.75f;
                break;
            case RCIRangeType.Good3:
                MinimumValue = 50;
                MaximumValue = 75;
                EffectivenessMultiplier_Pos_Weak = 1.15f;
                EffectivenessMultiplier_Pos_Strong = 1.6f;
                EffectivenessMultiplier_Neg_Weak = 0.8f;
                EffectivenessMultiplier_Neg_Strong = 0.6f;
                break;
            case RCIRangeType.Good4:
                MinimumValue = 75;
                MaximumValue = 100;
                EffectivenessMultiplier_Pos_Weak = 1.2f;
                EffectivenessMultiplier_Pos_Strong = 1.75f;
                EffectivenessMultiplier_Neg_Weak = 0.7f;
                EffectivenessMultiplier_Neg_Strong = 0.45f;
                break;
            case RCIRangeType.Good5:
                MinimumValue = 100;
                MaximumValue = 250;
                EffectivenessMultiplier_Pos_Weak = 1.25f;
                EffectivenessMultiplier_Pos_Strong = 2.0f;
                EffectivenessMultiplier_Neg_Weak = 0.6f;
                EffectivenessMultiplier_Neg_Strong = 0.3f;
                break;
            case RCIRangeType.Good6:
                MinimumValue = 250;
                MaximumValue = 500;
                EffectivenessMultiplier_Pos_Weak = 1.3f;
                EffectivenessMultiplier_Pos_Strong = 2.25f;
                EffectivenessMultiplier_Neg_Weak = 0.5f;
                EffectivenessMultiplier_Neg_Strong = 0.2f;
                break;
            case RCIRangeType.Good7:
                MinimumValue = 500;
                MaximumValue = 1000;
                EffectivenessMultiplier_Pos_Weak = 1.35f;
                EffectivenessMultiplier_Pos_Strong = 2.5f;
                EffectivenessMultiplier_Neg_Weak = 0.4f;
                EffectivenessMultiplier_Neg_Strong = 0.15f;
                break;
            case RCIRangeType.Good8:
                MinimumValue = 1000;
                MaximumValue = 5000;
                EffectivenessMultiplier_Pos_Weak = 1.4f;
                EffectivenessMultiplier_Pos_Strong = 2.75f;
                EffectivenessMultiplier_Neg_Weak = 0.3f;
                EffectivenessMultiplier_Neg_Strong = 0.1f;
                break;
            case RCIRangeType.Good9:
                MinimumValue = 5000;
                MaximumValue = 10000;
                EffectivenessMultiplier_Pos_Weak = 1.5f;
                EffectivenessMultiplier_Pos_Strong = 3.0f;
                EffectivenessMultiplier_Neg_Weak = 0.2f;
                EffectivenessMultiplier_Neg_Strong = 0.05f;
                break;
            case RCIRangeType.Good10:
                MinimumValue = 10000;
                MaximumValue = 10000000;
                EffectivenessMultiplier_Pos_Weak = 1.75f;
                EffectivenessMultiplier_Pos_Strong = 3.25f;
                EffectivenessMultiplier_Neg_Weak = 0.15f;
                EffectivenessMultiplier_Neg_Strong = 0.01f;
                break;

            // Only reached by an int cast to RCIRangeType outside the named values, since each
            // named value has a case.
            default:
                throw new System.Exception( "RCIRangeTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );

        }

        if ( ShouldLoadImage )
        {
            // The key is the enum name after the prefix, e.g. RCIRangeType_Bad3.
            this.Name = Language.Current.GetValue( "RCIRangeType_" + this.Type );
        }

    }

    public static RCIRangeTypeData[] Lookup = new RCIRangeTypeData[(int)RCIRangeType.Length];
    private static bool HasInitialized = false;
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        // The flag is set before the loop, so a repeat call returns at once, even if an earlier
        // constructor threw and left Lookup partly filled.
        HasInitialized = true;
        for ( RCIRangeType type = RCIRangeType.None; type < RCIRangeType.Length; type++ )
            Lookup[(int)type] = new RCIRangeTypeData( type );
    }

    /// <summary>
    /// Returns the first tier, in enum order from Bad9 to Good10, whose bounds contain the value.
    /// Example: 60 is above the maximum of every tier up to Good2, which ends at 50, so it matches
    /// Good3 (50 to 75).
    /// </summary>
    public static RCIRangeType GetRangeFor( float Value )
    {
        for( RCIRangeType i = RCIRangeType.Bad9; i < RCIRangeType.Length; i++ )
        {
            // Each test reads Lookup through GetData, so calling this before Initialize fails on a
            // null record.
            if ( i.GetData().MinimumValue > Value )
                continue;
            if ( i.GetData().MaximumValue < Value )
                continue;
            // Because the scan runs upward, a shared bound goes to the lower tier: -2000 returns
            // Bad9, and 25 returns Good1 rather than Good2.
            return i;
        }
        //fallback, for values that fall into a gap between ranges
        return RCIRangeType.Good1;
    }
}
