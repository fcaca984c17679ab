/// <summary>
/// Normal lines only take the tooltip when nothing else has; dropdown items always append.
/// </summary>
public enum TooltipLinePriorityType
{
    Normal,
    DropdownItem
}
