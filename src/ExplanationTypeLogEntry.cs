/*
 * Log book line for an explanation type, holding the solar month that ShowIfNoHasAlreadyBeenShown
 * stamped for that type when it was created.
 */
using System;

/// <summary>
/// ExplanationTypeLogEntry is a simple line in the log
/// </summary>
public class ExplanationTypeLogEntry : ILogBookLineItem
{
    public ExplanationType Type;
    public float SolarMonth;

    private ExplanationTypeLogEntry()
    {
    }

    public ExplanationTypeLogEntry( ExplanationType Type )
    {
        this.Type = Type;
        // The month is copied at construction, so later changes to the world array do not reach
        // this entry.
        this.SolarMonth = World.Instance.ExplanationTypes_SolarMonthExplained[(int)Type];
    }

    #region Implements ILogBookLineItem
    public float GetSolarMonth()
    {
        return SolarMonth;
    }
    #endregion
}
