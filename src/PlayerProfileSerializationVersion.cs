/// <summary>
/// Next, at 3, sits one past the highest numbered version, _2_GoodbyCombatPractice at 2.
/// </summary>
public enum PlayerProfileSerializationVersion
{
    None = 0,
    _1 = 1,
    _2_GoodbyCombatPractice = 2,
    Next = 3,
}
