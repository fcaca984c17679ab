/// <summary>
/// Six scenario groups, numbered from VeryBasic at 0 to BlahCombat at 5, in declaration order.
/// </summary>
public enum ScenarioGroupForOrder
{
    VeryBasic,
    Unusual,
    Attacked,
    Outposts,
    Quests,
    BlahCombat
}
