/// <summary>
/// Lists the keyboard and gamepad control modes and fetches a mode's display name or description
/// from the current language, keyed by a prefix plus the enum name.
/// </summary>
public static class ControlModeExtensionMethods
{
    public static ControlMode[] AllControlModes = new ControlMode[] { ControlMode.KeyboardAction, ControlMode.GamepadAction };

	public static string GetDisplayName(this ControlMode ControlMode)
	{
        return Language.Current.GetValue("ControlMode_Name_" + ControlMode);
	}

	public static string GetDescription(this ControlMode ControlMode)
	{
		return Language.Current.GetValue("ControlMode_Description_" + ControlMode);
    }
}
