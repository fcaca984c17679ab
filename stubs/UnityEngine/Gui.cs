// Stand-in for the Unity engine's immediate-mode GUI and events (UnityEngine namespace): not the
// engine; it draws nothing. Event.current is set by the host (or a test) before each OnGUI call.
// Text fields keep focus and cursor state and apply the KeyDown events the host feeds them, so
// typing reaches the game; skins and styles only keep what is set on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only some of Unity's event types are defined; the drag-and-drop, context-click and command
    /// types are missing.
    /// </summary>
    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseMove = 2,
        MouseDrag = 3,
        KeyDown = 4,
        KeyUp = 5,
        ScrollWheel = 6,
        Repaint = 7,
        Layout = 8,
        Ignore = 11,
        Used = 12,
        mouseDown = 0,
        mouseUp = 1
    }

    [Flags]
    public enum EventModifiers
    {
        None = 0,
        Shift = 1,
        Control = 2,
        Alt = 4,
        Command = 8
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Exclaim = 33,
        DoubleQuote = 34,
        Hash = 35,
        Dollar = 36,
        Ampersand = 38,
        Quote = 39,
        LeftParen = 40,
        RightParen = 41,
        Asterisk = 42,
        Plus = 43,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        Colon = 58,
        Semicolon = 59,
        Less = 60,
        Equals = 61,
        Greater = 62,
        Question = 63,
        At = 64,
        LeftBracket = 91,
        Backslash = 92,
        RightBracket = 93,
        Caret = 94,
        Underscore = 95,
        BackQuote = 96,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        KeypadPeriod = 266,
        KeypadDivide = 267,
        KeypadMultiply = 268,
        KeypadMinus = 269,
        KeypadPlus = 270,
        KeypadEnter = 271,
        KeypadEquals = 272,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        F13 = 294,
        F14 = 295,
        F15 = 296,
        Numlock = 300,
        CapsLock = 301,
        ScrollLock = 302,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        RightApple = 309,
        RightCommand = 309,
        LeftApple = 310,
        LeftCommand = 310,
        LeftWindows = 311,
        RightWindows = 312,
        AltGr = 313,
        Help = 315,
        Print = 316,
        SysReq = 317,
        Break = 318,
        Menu = 319,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        Mouse3 = 326,
        Mouse4 = 327,
        Mouse5 = 328,
        Mouse6 = 329,
        JoystickButton0 = 330,
        JoystickButton1 = 331,
        JoystickButton2 = 332,
        JoystickButton3 = 333,
        JoystickButton4 = 334,
        JoystickButton5 = 335,
        JoystickButton6 = 336,
        JoystickButton7 = 337,
        JoystickButton8 = 338,
        JoystickButton9 = 339,
        JoystickButton10 = 340,
        JoystickButton11 = 341,
        JoystickButton12 = 342,
        JoystickButton13 = 343,
        JoystickButton14 = 344,
        JoystickButton15 = 345,
        JoystickButton16 = 346,
        JoystickButton17 = 347,
        JoystickButton18 = 348,
        JoystickButton19 = 349,
        Joystick1Button0 = 350,
        Joystick1Button1 = 351,
        Joystick1Button2 = 352,
        Joystick1Button3 = 353,
        Joystick1Button4 = 354,
        Joystick1Button5 = 355,
        Joystick1Button6 = 356,
        Joystick1Button7 = 357,
        Joystick1Button8 = 358,
        Joystick1Button9 = 359,
        Joystick1Button10 = 360,
        Joystick1Button11 = 361,
        Joystick1Button12 = 362,
        Joystick1Button13 = 363,
        Joystick1Button14 = 364,
        Joystick1Button15 = 365,
        Joystick1Button16 = 366,
        Joystick1Button17 = 367,
        Joystick1Button18 = 368,
        Joystick1Button19 = 369,
        Joystick2Button0 = 370,
        Joystick2Button1 = 371,
        Joystick2Button2 = 372,
        Joystick2Button3 = 373,
        Joystick2Button4 = 374,
        Joystick2Button5 = 375,
        Joystick2Button6 = 376,
        Joystick2Button7 = 377,
        Joystick2Button8 = 378,
        Joystick2Button9 = 379,
        Joystick2Button10 = 380,
        Joystick2Button11 = 381,
        Joystick2Button12 = 382,
        Joystick2Button13 = 383,
        Joystick2Button14 = 384,
        Joystick2Button15 = 385,
        Joystick2Button16 = 386,
        Joystick2Button17 = 387,
        Joystick2Button18 = 388,
        Joystick2Button19 = 389,
        Joystick3Button0 = 390,
        Joystick3Button1 = 391,
        Joystick3Button2 = 392,
        Joystick3Button3 = 393,
        Joystick3Button4 = 394,
        Joystick3Button5 = 395,
        Joystick3Button6 = 396,
        Joystick3Button7 = 397,
        Joystick3Button8 = 398,
        Joystick3Button9 = 399,
        Joystick3Button10 = 400,
        Joystick3Button11 = 401,
        Joystick3Button12 = 402,
        Joystick3Button13 = 403,
        Joystick3Button14 = 404,
        Joystick3Button15 = 405,
        Joystick3Button16 = 406,
        Joystick3Button17 = 407,
        Joystick3Button18 = 408,
        Joystick3Button19 = 409
    }

    public sealed class Event
    {
        private EventType eventType;
        private EventType originalType;

        /// <summary>Set by the host before each OnGUI call.</summary>
        public static Event current;

        /// <summary>Which mouse button (0 left, 1 right, 2 middle).</summary>
        public int button;
        public KeyCode keyCode;
        /// <summary>The typed character of a KeyDown, or '\0'.</summary>
        public char character;
        public EventModifiers modifiers;
        /// <summary>Scroll wheel movement (y: positive is down), or mouse movement of a drag.</summary>
        public Vector2 delta;
        /// <summary>Position in GUI pixels, origin at the top left.</summary>
        public Vector2 mousePosition;

        public Event() { }

        public Event( Event other )
        {
            eventType = other.eventType;
            originalType = other.originalType;
            button = other.button;
            keyCode = other.keyCode;
            character = other.character;
            modifiers = other.modifiers;
            delta = other.delta;
            mousePosition = other.mousePosition;
        }

        public EventType type
        {
            get { return eventType; }
            set
            {
                eventType = value;
                if ( value != EventType.Used && value != EventType.Ignore )
                    originalType = value;
            }
        }

        /// <summary>The type before the event was used or ignored.</summary>
        public EventType rawType { get { return originalType; } }

        public bool isMouse
        {
            get { return eventType == EventType.MouseDown || eventType == EventType.MouseUp || eventType == EventType.MouseMove || eventType == EventType.MouseDrag; }
        }
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public GUIStyleState focused = new GUIStyleState();
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle textField = new GUIStyle();
        public GUIStyle[] customStyles = new GUIStyle[0];
    }

    /// <summary>The editing state of a text field: its cursor.</summary>
    public class TextEditor
    {
        internal string text = "";
        public int pos;

        public void MoveTextEnd() { pos = text.Length; }
    }

    public static class GUIUtility
    {
        private static readonly Dictionary<int, object> states = new Dictionary<int, object>();

        /// <summary>The id of the control holding keyboard focus, 0 for none.</summary>
        public static int keyboardControl;

        /// <summary>The state object of that type kept for the control (made on first use).</summary>
        public static object GetStateObject( Type t, int controlID )
        {
            object state;
            if ( !states.TryGetValue( controlID, out state ) || state.GetType() != t )
            {
                state = Activator.CreateInstance( t );
                states[controlID] = state;
            }
            return state;
        }

        internal static bool HasState( int controlID ) { return states.ContainsKey( controlID ); }

        /// <summary>Gives keyboard focus to the control, with a fresh editing state.</summary>
        internal static void Focus( int controlID )
        {
            if ( keyboardControl != controlID )
                states.Remove( controlID );
            keyboardControl = controlID;
        }
    }

    public static class GUI
    {
        private static string nextControlName;
        private static string focusedControlName;

        /// <summary>
        /// Null until the host assigns a skin; in Unity, GUI.skin inside OnGUI gives the built-in
        /// skin when none was set.
        /// </summary>
        public static GUISkin skin;
        public static int depth;

        public static void SetNextControlName( string name ) { nextControlName = name; }

        public static string GetNameOfFocusedControl() { return focusedControlName ?? ""; }

        public static void FocusControl( string name )
        {
            focusedControlName = name;
            GUIUtility.Focus( string.IsNullOrEmpty( name ) ? 0 : ControlIdOf( name, new Rect() ) );
        }

        public static string TextField( Rect position, string text ) { return EditText( position, text, false ); }

        public static string TextArea( Rect position, string text ) { return EditText( position, text, true ); }

        /// <summary>Edits like TextField; the masking only matters for drawing, which does not happen here.</summary>
        public static string PasswordField( Rect position, string password, char maskChar ) { return EditText( position, password, false ); }

        /// <summary>
        /// Ids come from the control name, or from the rectangle's text for unnamed fields, so two
        /// unnamed fields with the same rect share focus and cursor; Unity numbers controls in call
        /// order.
        /// </summary>
        private static int ControlIdOf( string name, Rect position )
        {
            int id = ( name ?? position.ToString() ).GetHashCode() & 0x7FFFFFFF;
            return id == 0 ? 1 : id;
        }

        /// <summary>
        /// A click inside the field gives it focus. While focused, the current KeyDown event edits
        /// the text at the cursor (typed character, Backspace, Delete, arrows, Home, End) and is used.
        /// </summary>
        private static string EditText( Rect position, string text, bool multiline )
        {
            string name = nextControlName;
            nextControlName = null;
            int id = ControlIdOf( name, position );
            if ( text == null )
                text = "";
            Event e = Event.current;
            if ( e == null )
                return text;

            if ( e.type == EventType.MouseDown && position.Contains( e.mousePosition ) )
            {
                focusedControlName = name;
                // The cursor starts at the end of the text, not at the clicked character as in
                // Unity.
                GUIUtility.Focus( id );
            }
            if ( GUIUtility.keyboardControl != id )
                return text;

            // A field that has just gained focus starts with the cursor at the end.
            bool fresh = !GUIUtility.HasState( id );
            TextEditor editor = (TextEditor)GUIUtility.GetStateObject( typeof( TextEditor ), id );
            editor.text = text;
            if ( fresh || editor.pos > text.Length || editor.pos < 0 )
                editor.pos = text.Length;
            if ( e.type != EventType.KeyDown )
                return text;
            // Modifiers are not read, so there is no selection with Shift and no copy or paste,
            // which Unity's text fields have.
            switch ( e.keyCode )
            {
                case KeyCode.Backspace:
                    if ( editor.pos > 0 )
                    {
                        text = text.Remove( editor.pos - 1, 1 );
                        editor.pos--;
                    }
                    break;
                case KeyCode.Delete:
                    if ( editor.pos < text.Length )
                        text = text.Remove( editor.pos, 1 );
                    break;
                case KeyCode.LeftArrow:
                    if ( editor.pos > 0 ) editor.pos--;
                    break;
                case KeyCode.RightArrow:
                    if ( editor.pos < text.Length ) editor.pos++;
                    break;
                case KeyCode.Home:
                    editor.pos = 0;
                    break;
                case KeyCode.End:
                    editor.pos = text.Length;
                    break;
                default:
                    char c = e.character;
                    if ( c == '\r' )
                        c = '\n';
                    if ( c == '\0' || ( c == '\n' && !multiline ) || ( char.IsControl( c ) && c != '\n' ) )
                        return text;
                    text = text.Insert( editor.pos, c.ToString() );
                    editor.pos++;
                    break;
            }
            editor.text = text;
            e.type = EventType.Used;
            return text;
        }
    }
}
