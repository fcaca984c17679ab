/*
 * Input contexts numbered from UtilityAnytime = 0; Length equals 5.
 */
using UnityEngine;

public enum InputContext
{
    UtilityAnytime = 0,
    InGame,
    InGameEvenWhileOnKeyboardNavigableMenu,
    OnKeyboardNavigableMenu,
    InGameOrOnMultiplayerServer,
    Length
}
