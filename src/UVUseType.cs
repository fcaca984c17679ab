/// <summary>
/// How a sprite's UVs are set: None uses the whole image, Basic adds flipping and sprite-sheet
/// cells, ExtendedTiled repeats the image over the draw size and ExtendedStretched stretches it.
/// </summary>
public enum UVUseType
{
    None,
    Basic,
    ExtendedTiled,
    ExtendedStretched
}
