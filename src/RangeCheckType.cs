/// <summary>
/// Six kinds of range check, numbered 0 to 5 in declaration order, with no Length member.
/// </summary>
public enum RangeCheckType
{
    ChoosingWhenToFire,
    BulletLifespan,
    ChaseLogic,
    Display,
    ActuallyFindTarget,
    CanILiterallyHitThis
}
