using System;

/// <summary>
/// A fixed-point number: RawValue holds the value times 4096 (12 fraction bits), so the same
/// arithmetic gives the same result on every machine. The NonSim conversions go through floating
/// point and are meant for display and other non-simulation use only.
/// </summary>
public struct FInt
{
    public long RawValue;

    private const int SHIFT_AMOUNT = 12;
    private const long ONE = 1L << SHIFT_AMOUNT;

    /// <summary>
    /// The smallest positive value, 1/4096.
    /// </summary>
    public static readonly FInt Smallest = FInt.Create( 1, false );

    /// <summary>
    /// With UseMultiple the value is a whole number (5 gives 5.0); without it, it is taken as the
    /// raw value (12868 gives 12868/4096, about 3.1416).
    /// </summary>
    public static FInt Create( long Value, bool UseMultiple )
    {
        FInt result;
        result.RawValue = UseMultiple ? Value << SHIFT_AMOUNT : Value;
        return result;
    }

    /// <summary>
    /// Whole part plus thousandths: FromParts(0, 400) is 0.4 and FromParts(1, 5) is 1.005. The
    /// fraction takes the sign of the whole part.
    /// </summary>
    public static FInt FromParts( int PreDecimal, int PostDecimalThousandths )
    {
        FInt result = FInt.Create( PreDecimal, true );
        long fraction = ( (long)PostDecimalThousandths << SHIFT_AMOUNT ) / 1000;
        result.RawValue += PreDecimal < 0 ? -fraction : fraction;
        return result;
    }

    /// <summary>
    /// Rounds to the nearest 1/4096.
    /// </summary>
    public static FInt CreateFromDoubleNonSim( double Value )
    {
        FInt result;
        result.RawValue = (long)Math.Round( Value * ONE );
        return result;
    }

    /// <summary>
    /// The whole part, dropping the fraction toward zero: 2.75 gives 2 and -2.75 gives -2.
    /// </summary>
    public int IntValue
    {
        get { return (int)( RawValue / ONE ); }
    }

    public float ToFloatNonSim()
    {
        return (float)RawValue / ONE;
    }

    public double ToDoubleNonSim()
    {
        return (double)RawValue / ONE;
    }

    public static explicit operator FInt( int Value )
    {
        return FInt.Create( Value, true );
    }

    #region Arithmetic
    public static FInt operator +( FInt One, FInt Other )
    {
        FInt result;
        result.RawValue = One.RawValue + Other.RawValue;
        return result;
    }
    public static FInt operator +( FInt One, int Other )
    {
        return One + (FInt)Other;
    }

    public static FInt operator -( FInt One, FInt Other )
    {
        FInt result;
        result.RawValue = One.RawValue - Other.RawValue;
        return result;
    }
    public static FInt operator -( FInt One, int Other )
    {
        return One - (FInt)Other;
    }
    public static FInt operator -( FInt Value )
    {
        FInt result;
        result.RawValue = -Value.RawValue;
        return result;
    }

    public static FInt operator *( FInt One, FInt Other )
    {
        FInt result;
        result.RawValue = ( One.RawValue * Other.RawValue ) >> SHIFT_AMOUNT;
        return result;
    }
    public static FInt operator *( FInt One, int Other )
    {
        FInt result;
        result.RawValue = One.RawValue * Other;
        return result;
    }

    public static FInt operator /( FInt One, FInt Other )
    {
        FInt result;
        result.RawValue = ( One.RawValue << SHIFT_AMOUNT ) / Other.RawValue;
        return result;
    }
    public static FInt operator /( FInt One, int Divisor )
    {
        FInt result;
        result.RawValue = One.RawValue / Divisor;
        return result;
    }
    #endregion

    #region Comparison
    public static bool operator ==( FInt One, FInt Other ) { return One.RawValue == Other.RawValue; }
    public static bool operator !=( FInt One, FInt Other ) { return One.RawValue != Other.RawValue; }
    public static bool operator >( FInt One, FInt Other ) { return One.RawValue > Other.RawValue; }
    public static bool operator <( FInt One, FInt Other ) { return One.RawValue < Other.RawValue; }
    public static bool operator >=( FInt One, FInt Other ) { return One.RawValue >= Other.RawValue; }
    public static bool operator <=( FInt One, FInt Other ) { return One.RawValue <= Other.RawValue; }

    public static bool operator ==( FInt One, int Other ) { return One == (FInt)Other; }
    public static bool operator !=( FInt One, int Other ) { return One != (FInt)Other; }
    public static bool operator >( FInt One, int Other ) { return One > (FInt)Other; }
    public static bool operator <( FInt One, int Other ) { return One < (FInt)Other; }
    public static bool operator >=( FInt One, int Other ) { return One >= (FInt)Other; }
    public static bool operator <=( FInt One, int Other ) { return One <= (FInt)Other; }

    public override bool Equals( object obj )
    {
        return obj is FInt && ( (FInt)obj ).RawValue == this.RawValue;
    }
    public override int GetHashCode()
    {
        return RawValue.GetHashCode();
    }
    #endregion

    public override string ToString()
    {
        return ToDoubleNonSim().ToString();
    }
}
