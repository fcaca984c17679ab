/// <summary>
/// None describes the primary keys; SecondaryKeyboardDisplay describes the alternate keyboard key.
/// </summary>
public enum BindingDisplayPurpose
{
    None,
    SecondaryKeyboardDisplay
}
