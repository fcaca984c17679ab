/// <summary>
/// The five input contexts rebuilt every frame in Game.CheckInput; InputBindings.ActiveInputContexts
/// is indexed by these values.
/// </summary>
public enum InputBindingContext
{
    Global,
    HasSomethingOtherThanGlobalContextKeyboardInput,
    RunningState,
    PossibleMenuCommandIfNothingElseOnScreen,
    PossibleMenuCommandIfNothingElseOnScreenOrReturnPressed
}
