/// <summary>
/// Bronze is 0, so a new Achievement defaults to Bronze.
/// </summary>
public enum AchievementLevel
{
    Bronze,
    Silver,
    Gold
}
