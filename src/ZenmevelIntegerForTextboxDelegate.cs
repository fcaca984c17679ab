/// <summary>
/// Returns a limit for an integer text box.
/// </summary>
public delegate int ZenmevelIntegerForTextboxDelegate( ZenmevelTextbox Textbox );
