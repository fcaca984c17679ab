/// <summary>
/// Pi constants in the precisions the angle helpers in Mat need.
/// </summary>
public static class MathG
{
    public const float PI = (float)System.Math.PI;
    public const double PIdouble = System.Math.PI;
    public const double TwoPID = System.Math.PI * 2;
}
