/// <summary>
/// Sprite dictionary kinds, numbered 0 to 21 in declaration order rather than by name; None is 0
/// and there is no Length member.
/// </summary>
public enum SpriteDict
{
    None,
    d512,
    d512_512,
    d1024,
    d1024_1024,
    d1024_1024_512,
    d1024_512,
    d1024_1024_1024_1024,
    d1024_1024_256,
    d1024_1024_1024,
    d128_128,
    d64,
    d128,
    d32,
    d256,
    d2048,
    d2048_512,
    d2048_1024,
    d2048_2048,
    d16,
    d2048_2048_2048,
    d2048_2048_2048_2048
}
