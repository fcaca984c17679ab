using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps every KeyBind to the keys that trigger it: two keyboard keys (each with up to two
/// modifier keys), a mouse button, a joystick button and a joystick axis. CheckKeys polls them
/// once per update and reports the binds pressed to the game; while CurrentMapping is set it
/// instead waits for the next key of the kind CurrentMappingType asks for and stores it.
/// </summary>
public class InputBindings
{
    /// <summary>
    /// One flag per InputBindingContext, rebuilt each update by Game.CheckInput.
    /// </summary>
    public static readonly bool[] ActiveInputContexts = new bool[5];
    /// <summary>
    /// The keyboard binds whose keys were down in the last CheckKeys.
    /// </summary>
    public static readonly List<KeyBind> CheckKeys_keyboardBindingsToFire = new List<KeyBind>();
    /// <summary>
    /// Keyboard binds held back in the last CheckKeys because a bind on the same key with more
    /// modifiers was also down.
    /// </summary>
    public static readonly List<KeyBind> CheckKeys_keyBindsSuppressedByOverridingSpecificityOrContextBindingThisCall = new List<KeyBind>();
    /// <summary>
    /// The binds reassigned since the buffer was last cleared; their keys are not taken away by
    /// later reassignments.
    /// </summary>
    public static readonly List<KeyBind> tempReassignBindingBuffer = new List<KeyBind>();
    /// <summary>
    /// Shows joystick buttons and axes with the names printed on an XBox 360 pad.
    /// </summary>
    public static bool IsCurrentlyXBox360LabelMode = false;

    /// <summary>
    /// This is cached once because Enum.GetValues allocates. The values come sorted ascending, so
    /// CheckForKeyToMap takes the lowest-numbered key that went down.
    /// </summary>
    private static readonly KeyCode[] allKeyCodes = (KeyCode[])Enum.GetValues( typeof( KeyCode ) );

    /// <summary>
    /// This holds one entry per KeyBind except None and Length. CheckKeys indexes it directly with
    /// binds taken from it.
    /// </summary>
    public readonly Dictionary<KeyBind, InputKeyBinding> Bindings = new Dictionary<KeyBind, InputKeyBinding>();
    /// <summary>
    /// The bindings listed on each tab of the bindings menu, in KeyBind order.
    /// </summary>
    public readonly Dictionary<InputVisibleContext, List<InputKeyBinding>> BindingsByVisibleContext = new Dictionary<InputVisibleContext, List<InputKeyBinding>>();

    /// <summary>
    /// The binding waiting for a key, or null.
    /// </summary>
    public InputKeyBinding CurrentMapping = null;
    /// <summary>
    /// With None, no key passes GetIsKeyOfCurrentMappingType and CheckForKeyToMap returns without
    /// finishing, so the mapping stays pending.
    /// </summary>
    public KeyBindMappingType CurrentMappingType = KeyBindMappingType.None;

    /// <summary>
    /// The keys of one KeyBind.
    /// </summary>
    public class InputKeyBinding
    {
        public readonly KeyBind Bind;
        public InputContext InputContext;
        public InputVisibleContext VisibleContext;
        public KeyCode KeyboardKey1 = KeyCode.None;
        public KeyCode KeyboardKey2 = KeyCode.None;
        public KeyCode KeyboardModifierKey1 = KeyCode.None;
        public KeyCode KeyboardModifierKey2 = KeyCode.None;
        public KeyCode MouseKey = KeyCode.None;
        public KeyCode JoystickKey = KeyCode.None;
        public CustomAxis Axis = CustomAxis.None;
        /// <summary>
        /// The axis dead zone in steps of 0.05: 4 ignores values up to 0.2.
        /// </summary>
        public int AxisNoiseCancelingIndex = 4;
        /// <summary>
        /// ReassignBinding honours these two flags by dropping the forbidden keys before it stores
        /// anything.
        /// </summary>
        public bool PreventMouseBinding = false;
        public bool PreventNonMouseBinding = false;

        public InputKeyBinding( KeyBind Bind, InputContext InputContext, InputVisibleContext VisibleContext )
        {
            this.Bind = Bind;
            this.InputContext = InputContext;
            this.VisibleContext = VisibleContext;
        }

        /// <summary>
        /// The keys of the binding, joined with commas; keys set to None are left out.
        /// OnlyFirstEntry gives just the first of them, MouseOnly just the mouse button and
        /// KeyboardOnly just the keyboard keys. SecondaryKeyboardDisplay describes the alternate
        /// keyboard key instead of both.
        /// </summary>
        public string GetHumanReadableDescription( bool OnlyFirstEntry, bool MouseOnly, BindingDisplayPurpose DisplayPurpose, bool KeyboardOnly, ResponseType ResponseType )
        {
            // Parts are gathered in the order keyboard, mouse, joystick, axis, so OnlyFirstEntry
            // returns the earliest one present.
            List<string> parts = new List<string>();
            if ( !MouseOnly )
            {
                // The secondary display describes only the alternate key, so KeyboardKey1 is
                // skipped.
                if ( DisplayPurpose != BindingDisplayPurpose.SecondaryKeyboardDisplay )
                    this.AddKeyboardKeyDescription( parts, this.KeyboardKey1 );
                this.AddKeyboardKeyDescription( parts, this.KeyboardKey2 );
            }
            if ( !KeyboardOnly )
            {
                if ( this.MouseKey != KeyCode.None )
                    parts.Add( GetKeyCodeText( this.MouseKey ) );
                if ( !MouseOnly )
                {
                    if ( this.JoystickKey != KeyCode.None )
                        parts.Add( GetKeyCodeText( this.JoystickKey ) );
                    // An axis without a usable Lookup entry is left out of the text rather than
                    // throwing.
                    if ( this.Axis != CustomAxis.None && CustomAxisData.Lookup != null && (int)this.Axis < CustomAxisData.Lookup.Length && CustomAxisData.Lookup[(int)this.Axis] != null )
                        parts.Add( CustomAxisData.Lookup[(int)this.Axis].GetName( ResponseType ) );
                }
            }
            // If nothing is bound, or everything is filtered out, the result is "" rather than a
            // lone separator.
            if ( parts.Count == 0 )
                return "";
            if ( OnlyFirstEntry )
                return parts[0];
            return string.Join( ", ", parts.ToArray() );
        }

        private void AddKeyboardKeyDescription( List<string> Parts, KeyCode Key )
        {
            if ( Key == KeyCode.None )
                return;
            string text = GetKeyCodeText( Key );
            // Modifier2 is prefixed first and Modifier1 in front of it, so LeftControl, LeftShift
            // and S read "LeftControl+LeftShift+S". Both keyboard keys get the same modifiers.
            if ( this.KeyboardModifierKey2 != KeyCode.None )
                text = GetKeyCodeText( this.KeyboardModifierKey2 ) + "+" + text;
            if ( this.KeyboardModifierKey1 != KeyCode.None )
                text = GetKeyCodeText( this.KeyboardModifierKey1 ) + "+" + text;
            Parts.Add( text );
        }

        /// <summary>
        /// The keyboard key that is down with both modifiers, or None.
        /// </summary>
        internal KeyCode GetHeldKeyboardKey()
        {
            // An unset modifier counts as held. Extra keys are not checked, so a plain S bind also
            // matches while Ctrl+S is down; CheckKeys sorts that out by modifier count.
            if ( this.KeyboardModifierKey1 != KeyCode.None && !Input.GetKey( this.KeyboardModifierKey1 ) )
                return KeyCode.None;
            if ( this.KeyboardModifierKey2 != KeyCode.None && !Input.GetKey( this.KeyboardModifierKey2 ) )
                return KeyCode.None;
            // KeyboardKey1 wins when both keys are down.
            if ( this.KeyboardKey1 != KeyCode.None && Input.GetKey( this.KeyboardKey1 ) )
                return this.KeyboardKey1;
            if ( this.KeyboardKey2 != KeyCode.None && Input.GetKey( this.KeyboardKey2 ) )
                return this.KeyboardKey2;
            return KeyCode.None;
        }

        /// <summary>
        /// The result ranges from 0 to 2. CheckKeys lets the bind with more modifiers win on a
        /// shared key.
        /// </summary>
        internal int GetModifierCount()
        {
            return ( this.KeyboardModifierKey1 != KeyCode.None ? 1 : 0 ) + ( this.KeyboardModifierKey2 != KeyCode.None ? 1 : 0 );
        }
    }

    /// <summary>
    /// Instances come only from CreateDefaultInputBindings.
    /// </summary>
    private InputBindings()
    {
    }

    #region Defaults
    /// <summary>
    /// A binding for every KeyBind with its default keys.
    /// </summary>
    public static InputBindings CreateDefaultInputBindings()
    {
        InputBindings toReturn = new InputBindings();
        foreach ( KeyBind bind in Enum.GetValues( typeof( KeyBind ) ) )
        {
            // None and Length are not real binds and get no entry.
            if ( bind == KeyBind.None || bind == KeyBind.Length )
                continue;
            // Enum.GetValues returns one entry per name, so an aliased value would otherwise be
            // added twice.
            if ( toReturn.Bindings.ContainsKey( bind ) )
                continue;
            InputKeyBinding binding = CreateDefaultBinding( bind );
            toReturn.Bindings[bind] = binding;
            List<InputKeyBinding> list;
            // GetValues yields binds by ascending value, so each tab's list ends up in KeyBind
            // order.
            if ( !toReturn.BindingsByVisibleContext.TryGetValue( binding.VisibleContext, out list ) )
            {
                list = new List<InputKeyBinding>();
                toReturn.BindingsByVisibleContext[binding.VisibleContext] = list;
            }
            list.Add( binding );
        }
        return toReturn;
    }

    private static InputKeyBinding CreateDefaultBinding( KeyBind Bind )
    {
        InputKeyBinding b;
        switch ( Bind )
        {
            case KeyBind.TakeScreenshot:
                b = new InputKeyBinding( Bind, InputContext.UtilityAnytime, InputVisibleContext.UtilityAnytime );
                b.KeyboardKey1 = KeyCode.F12;
                b.KeyboardKey2 = KeyCode.Print;
                return b;
            case KeyBind.MarkAllLocalMessagesAsNew:
                b = new InputKeyBinding( Bind, InputContext.UtilityAnytime, InputVisibleContext.UtilityAnytime );
                b.KeyboardKey1 = KeyCode.F8;
                return b;
            case KeyBind.Cancel:
                b = new InputKeyBinding( Bind, InputContext.UtilityAnytime, InputVisibleContext.UtilityAnytime );
                b.KeyboardKey1 = KeyCode.Escape;
                return b;
            case KeyBind.OpenMenu:
                b = new InputKeyBinding( Bind, InputContext.UtilityAnytime, InputVisibleContext.UtilityAnytime );
                b.KeyboardKey1 = KeyCode.F10;
                return b;
            case KeyBind.ToggleGUI:
                b = new InputKeyBinding( Bind, InputContext.UtilityAnytime, InputVisibleContext.UtilityAnytime );
                b.KeyboardKey1 = KeyCode.F9;
                return b;
            case KeyBind.Ingame_ConfirmOrAction:
                b = new InputKeyBinding( Bind, InputContext.InGameEvenWhileOnKeyboardNavigableMenu, InputVisibleContext.InGameBasics );
                b.KeyboardKey1 = KeyCode.Return;
                b.KeyboardKey2 = KeyCode.KeypadEnter;
                return b;
            case KeyBind.Ingame_MoveViewportLeft:
                b = new InputKeyBinding( Bind, InputContext.InGameEvenWhileOnKeyboardNavigableMenu, InputVisibleContext.InGameBasics );
                b.KeyboardKey1 = KeyCode.LeftArrow;
                b.KeyboardKey2 = KeyCode.A;
                return b;
            case KeyBind.Ingame_MoveViewportRight:
                b = new InputKeyBinding( Bind, InputContext.InGameEvenWhileOnKeyboardNavigableMenu, InputVisibleContext.InGameBasics );
                b.KeyboardKey1 = KeyCode.RightArrow;
                b.KeyboardKey2 = KeyCode.D;
                return b;
            case KeyBind.Ingame_MoveViewportDown:
                b = new InputKeyBinding( Bind, InputContext.InGameEvenWhileOnKeyboardNavigableMenu, InputVisibleContext.InGameBasics );
                b.KeyboardKey1 = KeyCode.DownArrow;
                b.KeyboardKey2 = KeyCode.S;
                return b;
            case KeyBind.Ingame_MoveViewportUp:
                b = new InputKeyBinding( Bind, InputContext.InGameEvenWhileOnKeyboardNavigableMenu, InputVisibleContext.InGameBasics );
                b.KeyboardKey1 = KeyCode.UpArrow;
                b.KeyboardKey2 = KeyCode.W;
                return b;
            case KeyBind.SmoothZoomIn:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameBasics );
                b.KeyboardKey1 = KeyCode.KeypadPlus;
                b.KeyboardKey2 = KeyCode.Equals;
                return b;
            case KeyBind.SmoothZoomOut:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameBasics );
                b.KeyboardKey1 = KeyCode.KeypadMinus;
                b.KeyboardKey2 = KeyCode.Minus;
                return b;
            case KeyBind.ZoomAtDoubleSpeed:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameBasics );
                b.KeyboardKey1 = KeyCode.LeftShift;
                return b;
            case KeyBind.HoldToPanViaMouse:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameBasics );
                b.MouseKey = KeyCode.Mouse2;
                // This keeps ReassignBinding from giving this bind keyboard, joystick or axis
                // input.
                b.PreventNonMouseBinding = true;
                return b;
            case KeyBind.Pause_UKB3:
                b = new InputKeyBinding( Bind, InputContext.InGameOrOnMultiplayerServer, InputVisibleContext.InGameBasics );
                b.KeyboardKey1 = KeyCode.Space;
                b.KeyboardKey2 = KeyCode.Pause;
                return b;
            case KeyBind.OpenChatPopup_UKB3:
                b = new InputKeyBinding( Bind, InputContext.InGameOrOnMultiplayerServer, InputVisibleContext.InGameBasics );
                b.KeyboardKey1 = KeyCode.T;
                return b;
            case KeyBind.ToggleMinimapSize:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameBasics );
                b.KeyboardKey1 = KeyCode.M;
                return b;
            case KeyBind.ToggleMinimapMode:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameBasics );
                b.KeyboardKey1 = KeyCode.N;
                return b;

            case KeyBind.SolarMap_TogglePlanetOverlays:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameSolarMap );
                b.KeyboardKey1 = KeyCode.O;
                return b;
            case KeyBind.SolarMap_TogglePlanetSidebar:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameSolarMap );
                b.KeyboardKey1 = KeyCode.P;
                return b;
            case KeyBind.FastForward_SolarMap_UKB1:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameSolarMap );
                b.KeyboardKey1 = KeyCode.F;
                return b;
            case KeyBind.SuperFastForward_SolarMap_UKB1:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameSolarMap );
                b.KeyboardKey1 = KeyCode.V;
                return b;

            case KeyBind.CenterOnFlagship:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameCombat );
                b.KeyboardKey1 = KeyCode.C;
                return b;
            case KeyBind.ShowShipDetailedStats:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameCombat );
                b.KeyboardKey1 = KeyCode.Tab;
                return b;
            case KeyBind.DecreaseSpeed_Combat_UKB2:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameCombat );
                b.KeyboardKey1 = KeyCode.Comma;
                return b;
            case KeyBind.IncreaseSpeed_Combat_UKB2:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameCombat );
                b.KeyboardKey1 = KeyCode.Period;
                return b;
            case KeyBind.PlayerAttackMode_SelectedTargets_Combat_UKB1:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameCombat );
                b.KeyboardKey1 = KeyCode.Q;
                return b;
            case KeyBind.PlayerAttackMode_TargetPoint_Combat_UKB1:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameCombat );
                b.KeyboardKey1 = KeyCode.E;
                return b;
            case KeyBind.PlayerAttackMode_Autofire_Combat_UKB1:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameCombat );
                b.KeyboardKey1 = KeyCode.R;
                return b;
            case KeyBind.SelecteTargets_SelectMoreThanOne_Combat:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameCombat );
                b.KeyboardKey1 = KeyCode.LeftControl;
                return b;
            case KeyBind.SelectedTargets_ClearAll_Combat:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameCombat );
                b.KeyboardKey1 = KeyCode.X;
                return b;
            case KeyBind.SelectedTargets_SelectAllInRange_Combat:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameCombat );
                b.KeyboardKey1 = KeyCode.Z;
                return b;
            case KeyBind.SkipMovementOrAttack_Combat:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameCombat );
                b.KeyboardKey1 = KeyCode.Backspace;
                return b;
            case KeyBind.UseSpecialAbility1_UKB1:
            case KeyBind.UseSpecialAbility2_UKB1:
            case KeyBind.UseSpecialAbility3_UKB1:
            case KeyBind.UseSpecialAbility4_UKB1:
            case KeyBind.UseSpecialAbility5_UKB1:
            case KeyBind.UseSpecialAbility6_UKB1:
            case KeyBind.UseSpecialAbility7:
            case KeyBind.UseSpecialAbility8_UKB1:
            case KeyBind.UseSpecialAbility9_UKB1:
                // The nine ability binds are consecutive, and so are the number keys 1 to 9.
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameCombat );
                // For UseSpecialAbility4 the offset is 3, giving Alpha4 and Keypad4. Reordering
                // either enum shifts every key.
                b.KeyboardKey1 = KeyCode.Alpha1 + ( Bind - KeyBind.UseSpecialAbility1_UKB1 );
                b.KeyboardKey2 = KeyCode.Keypad1 + ( Bind - KeyBind.UseSpecialAbility1_UKB1 );
                return b;
            case KeyBind.IncreaseWeaponSystemPower:
            case KeyBind.DecreaseWeaponSystemPower:
            case KeyBind.IncreaseShieldPower:
            case KeyBind.DecreaseShieldPower:
            case KeyBind.IncreaseEnginePower:
            case KeyBind.DecreaseEnginePower:
                // The six power binds are consecutive and take F1 to F6.
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameCombat );
                // DecreaseEnginePower sits at offset 5, so it gets F6.
                b.KeyboardKey1 = KeyCode.F1 + ( Bind - KeyBind.IncreaseWeaponSystemPower );
                return b;
            case KeyBind.ShowRanges_UKB1:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameCombat );
                b.KeyboardKey1 = KeyCode.G;
                return b;
            case KeyBind.AddMovementWayPoints:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameCombat );
                b.KeyboardKey1 = KeyCode.LeftAlt;
                return b;
            case KeyBind.CycleWeaponLeft_UKB1:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameCombat );
                b.KeyboardKey1 = KeyCode.LeftBracket;
                return b;
            case KeyBind.CycleWeaponRight_UKB1:
                b = new InputKeyBinding( Bind, InputContext.InGame, InputVisibleContext.InGameCombat );
                b.KeyboardKey1 = KeyCode.RightBracket;
                return b;
        }
        // Debugging and developer binds start unbound and are not listed in the menu.
        return new InputKeyBinding( Bind, InputContext.UtilityAnytime, InputVisibleContext.CurrentlyHidden );
    }
    #endregion

    #region Lookups and changes
    public CustomAxis GetCustomAxisForBinding( KeyBind Bind )
    {
        InputKeyBinding binding;
        // An unknown or null binding reports no axis instead of throwing.
        if ( !this.Bindings.TryGetValue( Bind, out binding ) || binding == null )
            return CustomAxis.None;
        return binding.Axis;
    }

    public int GetCustomAxisNoiseCancelingIndexForBinding( KeyBind Bind )
    {
        InputKeyBinding binding;
        // An unknown bind gets index 0, not the default 4.
        if ( !this.Bindings.TryGetValue( Bind, out binding ) || binding == null )
            return 0;
        return binding.AxisNoiseCancelingIndex;
    }

    /// <summary>
    /// Gives the bind new keys (mouse keys are dropped for binds that forbid them, and the other
    /// keys for mouse-only binds). A keyboard key taken this way is removed from the other binds of
    /// the same context that use it with the same modifiers, unless those were themselves
    /// reassigned since tempReassignBindingBuffer was cleared.
    /// </summary>
    public void ReassignBinding( KeyBind Bind, KeyCode KeyboardKey1, KeyCode KeyboardKey2, KeyCode KeyboardModifierKey1, KeyCode KeyboardModifierKey2,
        KeyCode MouseKey, KeyCode JoystickKey, CustomAxis Axis, int AxisNoiseCancelingIndex )
    {
        InputKeyBinding binding;
        if ( !this.Bindings.TryGetValue( Bind, out binding ) || binding == null )
            return;
        // A mouse-only bind loses every input except the mouse button.
        if ( binding.PreventNonMouseBinding )
        {
            KeyboardKey1 = KeyCode.None;
            KeyboardKey2 = KeyCode.None;
            KeyboardModifierKey1 = KeyCode.None;
            KeyboardModifierKey2 = KeyCode.None;
            JoystickKey = KeyCode.None;
            Axis = CustomAxis.None;
        }
        if ( binding.PreventMouseBinding )
            MouseKey = KeyCode.None;

        // AxisNoiseCancelingIndex is stored without any range check.
        binding.KeyboardKey1 = KeyboardKey1;
        binding.KeyboardKey2 = KeyboardKey2;
        binding.KeyboardModifierKey1 = KeyboardModifierKey1;
        binding.KeyboardModifierKey2 = KeyboardModifierKey2;
        binding.MouseKey = MouseKey;
        binding.JoystickKey = JoystickKey;
        binding.Axis = Axis;
        binding.AxisNoiseCancelingIndex = AxisNoiseCancelingIndex;

        // Only fields of the values change, never the dictionary itself, so the enumeration stays
        // valid.
        foreach ( InputKeyBinding other in this.Bindings.Values )
        {
            // Binds of other contexts may keep sharing the key.
            if ( other == null || other == binding || other.InputContext != binding.InputContext )
                continue;
            // A bind reassigned earlier in the same batch keeps its keys, so one batch can leave
            // two binds on the same key.
            if ( tempReassignBindingBuffer.Contains( other.Bind ) )
                continue;
            // Modifiers must match slot for slot. S stays on its bind when Ctrl+S is assigned, and
            // Ctrl in slot 1 does not match Ctrl in slot 2.
            if ( other.KeyboardModifierKey1 != KeyboardModifierKey1 || other.KeyboardModifierKey2 != KeyboardModifierKey2 )
                continue;
            // A taken key is cleared from whichever slot of the other bind holds it. Mouse,
            // joystick and axis inputs are never taken away.
            if ( other.KeyboardKey1 != KeyCode.None && ( other.KeyboardKey1 == KeyboardKey1 || other.KeyboardKey1 == KeyboardKey2 ) )
                other.KeyboardKey1 = KeyCode.None;
            if ( other.KeyboardKey2 != KeyCode.None && ( other.KeyboardKey2 == KeyboardKey1 || other.KeyboardKey2 == KeyboardKey2 ) )
                other.KeyboardKey2 = KeyCode.None;
        }
        // The bind is added even if it is already listed; Contains checks are unaffected by the
        // duplicate.
        tempReassignBindingBuffer.Add( Bind );
    }

    /// <summary>
    /// The name a key is shown with; "" for None.
    /// </summary>
    public static string GetKeyCodeText( KeyCode Key )
    {
        if ( Key == KeyCode.None )
            return "";
        // Alpha7 reads "7" and Keypad3 reads "Num 3".
        if ( Key >= KeyCode.Alpha0 && Key <= KeyCode.Alpha9 )
            return ( (int)( Key - KeyCode.Alpha0 ) ).ToString();
        if ( Key >= KeyCode.Keypad0 && Key <= KeyCode.Keypad9 )
            return "Num " + ( (int)( Key - KeyCode.Keypad0 ) ).ToString();
        switch ( Key )
        {
            case KeyCode.Mouse0:
                return "Left Mouse";
            case KeyCode.Mouse1:
                return "Right Mouse";
            case KeyCode.Mouse2:
                return "Middle Mouse";
        }
        // Mouse0 counts as button 1, so Mouse3 reads "Mouse 4".
        if ( Key >= KeyCode.Mouse3 && Key <= KeyCode.Mouse6 )
            return "Mouse " + ( (int)( Key - KeyCode.Mouse0 ) + 1 ).ToString();
        // Only the first eight generic joystick buttons are renamed. Higher buttons and
        // per-joystick codes keep their enum names.
        if ( IsCurrentlyXBox360LabelMode && Key >= KeyCode.JoystickButton0 && Key <= KeyCode.JoystickButton7 )
        {
            switch ( Key )
            {
                case KeyCode.JoystickButton0: return "A";
                case KeyCode.JoystickButton1: return "B";
                case KeyCode.JoystickButton2: return "X";
                case KeyCode.JoystickButton3: return "Y";
                case KeyCode.JoystickButton4: return "LB";
                case KeyCode.JoystickButton5: return "RB";
                case KeyCode.JoystickButton6: return "Back";
                case KeyCode.JoystickButton7: return "Start";
            }
        }
        // Any other key shows its enum name, such as "LeftShift".
        return Key.ToString();
    }

    /// <summary>
    /// Whether a GUI key event's modifier flags hold ModifierKey; None is always held.
    /// </summary>
    public static bool GetIsModifierHeld( KeyCode ModifierKey, EventModifiers Modifiers )
    {
        // Either side's key matches the shared flag, and the Windows keys map to Command. A
        // non-modifier key never counts as held, so a bind with a letter as its modifier never
        // matches a GUI event.
        switch ( ModifierKey )
        {
            case KeyCode.None:
                return true;
            case KeyCode.LeftShift:
            case KeyCode.RightShift:
                return ( Modifiers & EventModifiers.Shift ) != 0;
            case KeyCode.LeftControl:
            case KeyCode.RightControl:
                return ( Modifiers & EventModifiers.Control ) != 0;
            case KeyCode.LeftAlt:
            case KeyCode.RightAlt:
            case KeyCode.AltGr:
                return ( Modifiers & EventModifiers.Alt ) != 0;
            case KeyCode.LeftCommand:
            case KeyCode.RightCommand:
            case KeyCode.LeftWindows:
            case KeyCode.RightWindows:
                return ( Modifiers & EventModifiers.Command ) != 0;
        }
        return false;
    }
    #endregion

    #region Polling
    /// <summary>
    /// Whether binds of the context may fire, from the contexts Game.CheckInput set this update.
    /// </summary>
    private static bool GetIsContextActive( InputContext Context )
    {
        // A context not listed here is never active.
        switch ( Context )
        {
            case InputContext.UtilityAnytime:
                return ActiveInputContexts[(int)InputBindingContext.Global];
            case InputContext.InGame:
                return ActiveInputContexts[(int)InputBindingContext.PossibleMenuCommandIfNothingElseOnScreen];
            case InputContext.InGameEvenWhileOnKeyboardNavigableMenu:
                // This context is active while the game runs or while a menu takes keyboard input.
                return ActiveInputContexts[(int)InputBindingContext.RunningState] || ActiveInputContexts[(int)InputBindingContext.HasSomethingOtherThanGlobalContextKeyboardInput];
            case InputContext.OnKeyboardNavigableMenu:
                return ActiveInputContexts[(int)InputBindingContext.HasSomethingOtherThanGlobalContextKeyboardInput];
            case InputContext.InGameOrOnMultiplayerServer:
                return ActiveInputContexts[(int)InputBindingContext.RunningState];
        }
        return false;
    }

    /// <summary>
    /// Once per update: reports every bind whose keys are down (OnKeyDownFirst on the press,
    /// LogKeyDown while held) or, while a binding is being mapped, waits for its new key.
    /// </summary>
    public void CheckKeys()
    {
        // The lists are static and shared by all instances, so they describe only the latest call.
        CheckKeys_keyboardBindingsToFire.Clear();
        CheckKeys_keyBindsSuppressedByOverridingSpecificityOrContextBindingThisCall.Clear();

        // While a binding is being mapped, no bind fires this update.
        if ( this.CurrentMapping != null )
        {
            this.CheckForKeyToMap();
            // This list is cleared here too, so GUI aliases from the mapping updates cannot hold
            // back presses once mapping ends.
            Game.Instance.KeyBindsActivatedByGUIAliasLastFrame.Clear();
            return;
        }

        foreach ( InputKeyBinding binding in this.Bindings.Values )
        {
            if ( binding == null || !GetIsContextActive( binding.InputContext ) )
                continue;

            // Keyboard binds are only collected here; they fire after the suppression pass below.
            KeyCode heldKey = binding.GetHeldKeyboardKey();
            if ( heldKey != KeyCode.None )
            {
                CheckKeys_keyboardBindingsToFire.Add( binding.Bind );
                // The key is marked even when its bind is suppressed below. Codes past the end of
                // the array are not recorded.
                if ( (int)heldKey < Game.Instance.ActiveKeyboardKeyCodes.Length )
                    Game.Instance.ActiveKeyboardKeyCodes[(int)heldKey] = true;
            }

            // Mouse and joystick presses fire at once and are never suppressed by modifiers.
            if ( binding.MouseKey != KeyCode.None && Input.GetKey( binding.MouseKey ) )
            {
                if ( Input.GetKeyDown( binding.MouseKey ) )
                    Game.Instance.OnKeyDownFirst( binding.Bind, InputSource.Mouse );
                // LogKeyDown runs on every held update, the first one included, always at strength
                // 1.
                Game.Instance.LogKeyDown( binding.Bind, InputSource.Mouse, 1f );
            }
            if ( binding.JoystickKey != KeyCode.None && Input.GetKey( binding.JoystickKey ) )
            {
                if ( Input.GetKeyDown( binding.JoystickKey ) )
                    Game.Instance.OnKeyDownFirst( binding.Bind, InputSource.Gamepad );
                Game.Instance.LogKeyDown( binding.Bind, InputSource.Gamepad, 1f );
            }
            if ( binding.Axis != CustomAxis.None )
                CustomAxisData.CheckStatusForKeyBind( binding.Axis, binding.Bind, binding.AxisNoiseCancelingIndex );
        }

        // A bind on a key is held back while a bind on the same key with more modifiers is down,
        // so Ctrl+S does not also fire S.
        for ( int i = 0; i < CheckKeys_keyboardBindingsToFire.Count; i++ )
        {
            // Every listed bind came from Bindings, so the indexer cannot miss.
            InputKeyBinding binding = this.Bindings[CheckKeys_keyboardBindingsToFire[i]];
            KeyCode heldKey = binding.GetHeldKeyboardKey();
            for ( int j = 0; j < CheckKeys_keyboardBindingsToFire.Count; j++ )
            {
                InputKeyBinding other = this.Bindings[CheckKeys_keyboardBindingsToFire[j]];
                // Only strictly more modifiers suppress a bind. With S, Ctrl+S and Ctrl+Shift+S
                // all held, only Ctrl+Shift+S fires. Two binds with equal counts on one key both
                // fire.
                if ( other == binding || other.GetModifierCount() <= binding.GetModifierCount() )
                    continue;
                if ( other.GetHeldKeyboardKey() == heldKey )
                {
                    CheckKeys_keyBindsSuppressedByOverridingSpecificityOrContextBindingThisCall.Add( binding.Bind );
                    break;
                }
            }
        }

        for ( int i = 0; i < CheckKeys_keyboardBindingsToFire.Count; i++ )
        {
            KeyBind bind = CheckKeys_keyboardBindingsToFire[i];
            if ( CheckKeys_keyBindsSuppressedByOverridingSpecificityOrContextBindingThisCall.Contains( bind ) )
                continue;
            InputKeyBinding binding = this.Bindings[bind];
            KeyCode heldKey = binding.GetHeldKeyboardKey();
            // A press the GUI already handled through its key event is not reported twice.
            if ( Input.GetKeyDown( heldKey ) && !Game.Instance.KeyBindsActivatedByGUIAliasLastFrame.Contains( bind ) )
                Game.Instance.OnKeyDownFirst( bind, InputSource.Keyboard );
            Game.Instance.LogKeyDown( bind, InputSource.Keyboard, 1f );
        }
        // The list is cleared every update, so an alias shields only the next CheckKeys.
        Game.Instance.KeyBindsActivatedByGUIAliasLastFrame.Clear();
    }

    /// <summary>
    /// Stores the first key of the kind being mapped that went down this update, then ends the
    /// mapping.
    /// </summary>
    private void CheckForKeyToMap()
    {
        InputKeyBinding binding = this.CurrentMapping;
        KeyCode pressed = KeyCode.None;
        // Only keys that went down during this very update count, and the lowest-numbered match
        // wins.
        for ( int i = 0; i < allKeyCodes.Length; i++ )
        {
            KeyCode key = allKeyCodes[i];
            if ( key == KeyCode.None || !this.GetIsKeyOfCurrentMappingType( key ) )
                continue;
            if ( Input.GetKeyDown( key ) )
            {
                pressed = key;
                break;
            }
        }

        // Until a suitable key goes down, each update returns early and the mapping stays pending.
        switch ( this.CurrentMappingType )
        {
            case KeyBindMappingType.Keyboard1:
                if ( pressed == KeyCode.None ) return;
                // The slot is set directly, so other binds using the same key keep it.
                binding.KeyboardKey1 = pressed;
                break;
            case KeyBindMappingType.Keyboard2:
                if ( pressed == KeyCode.None ) return;
                binding.KeyboardKey2 = pressed;
                break;
            case KeyBindMappingType.KeyboardModifier1:
                if ( pressed == KeyCode.None ) return;
                // Any keyboard key may become a modifier; GetHeldKeyboardKey only needs it held.
                binding.KeyboardModifierKey1 = pressed;
                break;
            case KeyBindMappingType.KeyboardModifier2:
                if ( pressed == KeyCode.None ) return;
                binding.KeyboardModifierKey2 = pressed;
                break;
            case KeyBindMappingType.Mouse:
                if ( pressed == KeyCode.None ) return;
                binding.MouseKey = pressed;
                break;
            case KeyBindMappingType.JoystickOrAxis:
                // A button wins over an axis in the same update, and storing one clears the other.
                if ( pressed != KeyCode.None )
                {
                    binding.JoystickKey = pressed;
                    binding.Axis = CustomAxis.None;
                    break;
                }
                // An axis pushed well past its dead zone maps the axis instead.
                if ( CustomAxisData.Lookup == null )
                    return;
                CustomAxis movedAxis = CustomAxis.None;
                // Index 0 is never picked. The 0.5 threshold ignores the binding's own dead zone.
                for ( int i = 1; i < CustomAxisData.Lookup.Length; i++ )
                {
                    if ( CustomAxisData.Lookup[i] != null && CustomAxisData.Lookup[i].GetIsCurrentlyActivated( 0.5f ) )
                    {
                        movedAxis = (CustomAxis)i;
                        break;
                    }
                }
                if ( movedAxis == CustomAxis.None )
                    return;
                binding.Axis = movedAxis;
                binding.JoystickKey = KeyCode.None;
                break;
            default:
                return;
        }
        // This is reached only after a slot was stored.
        EditInputBindingWindow.Instance.FinishMappingSelection();
    }

    private bool GetIsKeyOfCurrentMappingType( KeyCode Key )
    {
        switch ( this.CurrentMappingType )
        {
            case KeyBindMappingType.Keyboard1:
            case KeyBindMappingType.Keyboard2:
            case KeyBindMappingType.KeyboardModifier1:
            case KeyBindMappingType.KeyboardModifier2:
                // This relies on KeyCode placing keyboard keys below Mouse0 and joystick codes
                // above Mouse6.
                return Key < KeyCode.Mouse0;
            case KeyBindMappingType.Mouse:
                return Key >= KeyCode.Mouse0 && Key <= KeyCode.Mouse6;
            case KeyBindMappingType.JoystickOrAxis:
                // This includes the per-joystick button codes as well as the generic ones.
                return Key >= KeyCode.JoystickButton0;
        }
        return false;
    }
    #endregion
}
