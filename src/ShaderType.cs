/// <summary>
/// Sixteen shader types, numbered 0 to 15; Invalid is 0, so an unset ShaderType reads as Invalid
/// rather than Normal.
/// </summary>
public enum ShaderType
{
    Invalid,
    Normal,
    Additive,
    PartialBlend,
    Multiplicative,
    InverseAdditive,
    InverseAdditiveWithAlpha,
    AdditiveAffectsLighting,
    Experimental,
    ExperimentalCutoff,
    NormalAffectsLighting,
    HSV,
    HSVAdditive,
    NormalImmuneToDiffuseOffsets,
    InvisibleAffectsLighting,
    InverseSubtractive
}
