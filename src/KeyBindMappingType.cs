/*
 * Slots a key binding can map: two keys, two modifiers, a mouse, or a joystick axis.
 */
using UnityEngine;

public enum KeyBindMappingType
{
    None,
    Keyboard1,
    Keyboard2,
    KeyboardModifier1,
    KeyboardModifier2,
    Mouse,
    JoystickOrAxis,
}
