/// <summary>
/// Twelve final-draw shader modes, from DontDrawAtAll (0) to InverseSubtractive (11), with no
/// Length entry.
/// </summary>
public enum FinalShaderType
{
    DontDrawAtAll,
    Normal,
    Additive,
    Experimental,
    ExperimentalCutoff,
    InverseAdditive,
    InverseAdditiveWithAlpha,
    Multiplicative,
    HSV,
    HSVAdditive,
    PartialBlend,
    InverseSubtractive,
}
