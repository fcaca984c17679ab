/// <summary>
/// Children1 is 1, but Children2 to Children9 take 4 to 11 because GroundSoldiers and Civilians sit
/// at 2 and 3. Length is 12.
/// </summary>
public enum ProfessionType
{
    None = 0,
    Children1 = 1,
    GroundSoldiers = 2,
    Civilians = 3,
    Children2 = 4,
    Children3 = 5,
    Children4 = 6,
    Children5 = 7,
    Children6 = 8,
    Children7 = 9,
    Children8 = 10,
    Children9 = 11,
    Length = 12
}
