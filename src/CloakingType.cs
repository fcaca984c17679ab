/// <summary>
/// None is 0, so a ship is uncloaked unless set otherwise. Saved as an int.
/// </summary>
public enum CloakingType
{
    None,
    Cloaking,
    Shadow
}
