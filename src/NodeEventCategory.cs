/// <summary>
/// None is 0 so that a default or unset event has no category.
/// </summary>
public enum NodeEventCategory
{
    None = 0,
    /// <summary>
    /// Military events.
    /// </summary>
    Military = 1,
    /// <summary>
    /// Commercial Events
    /// </summary>
    Commercial = 2,
    /// <summary>
    /// Residential Events.
    /// </summary>
    Residential = 3,
    /// <summary>
    /// Industrial Events.
    /// </summary>
    Industrial = 4,
    /// <summary>
    /// Medical Events.
    /// </summary>
    Medical = 5,
    /// <summary>
    /// Environmental Events.
    /// </summary>
    Environmental = 6,
    /// <summary>
    /// Space Installation Based Events.
    /// </summary>
    SpaceInstallationBased = 7
}
