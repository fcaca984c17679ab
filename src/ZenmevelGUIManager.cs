/*
 * Keeps one shared instance that holds the list of game windows, the floating controls and the
 * tooltip, text-entry and dropdown state, and drives them through three passes. DrawGUI runs
 * during each immediate-mode GUI call: it captures the current event, gives input to the floating
 * controls and windows, shows, initialises, clamps and renders each window that is set to be
 * drawn, and works out where the tooltip goes. Render then draws the windows, the fading central
 * screen message and that tooltip through the renderer, and UpdateNonSim ticks the windows and the
 * message timer. Tooltip lines gathered by AddLineToNextTooltip during one GUI call are moved into
 * the "Current" fields at the end of DrawGUI and drawn by the next Render. A queued click delegate
 * also runs at the end of DrawGUI. The many Get… queries scan AllWindows for windows whose
 * ShouldBeDrawnNextGUIFrame flag is set, together with other flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ZenmevelGUIManager
{
    public const int SCROLLBAR_INNER_PADDING = 6; //if you change any of these, check globalgui.cs too!
    public const int SCROLLBAR_INNER_WIDTH = 14; // 6 pad - 14 base - 6 pad
    public const int SCROLLBAR_FULL_WIDTH = SCROLLBAR_INNER_PADDING + SCROLLBAR_INNER_WIDTH + SCROLLBAR_INNER_PADDING; //26
    /// <summary>
    /// Also pads the black band behind the central screen message in Render, making the band 20
    /// pixels taller than the measured text.
    /// </summary>
    public const int SCROLLBAR_HEIGHT = 20;             // checked
    /// <summary>
    /// Used in Render as the extra height added below the tooltip background. When dropdown tooltip
    /// snapping is on, DrawGUI also uses it as the gap kept from the screen edge.
    /// </summary>
    public const int NECESSARY_SPACE_BETWEEN_SCREEN_EDGE_AND_WINDOW = 10;
    /// <summary>
    /// Render uses this as the margin added on both the left and right of the tooltip background.
    /// The box is shifted 15 pixels left and made 30 pixels wider than the wrapped text.
    /// </summary>
    public const int NECESSARY_SPACE_BETWEEN_WINDOWS = 15; //hopefully we shouldn't need to change this!

    /// <summary>
    /// DrawGUI sets this back to zero on the last GUI call before an actual repaint.
    /// </summary>
    public float DeltaTimeSinceLastRepaint = 0f;
    public AbstractZenmevelWindow LastShownWindow = null;

    /// <summary>
    /// Screen area of the open dropdown list. GetIsPointWithinAShownWindow uses it to count the
    /// point as inside the GUI while ExpandedDropdown is set. DrawGUI uses it for dropdown tooltip
    /// placement.
    /// </summary>
    public Rect ExpandedDropdownWindowBounds = new Rect();
    private static bool DISABLE_DROPDOWN_TOOLTIP_SNAPPING = true; //for some reason I don't understand the dropdown tooltips are doing bad stuff, quickly disabled this
    private const BitmapFontType DefaultTooltipFont = BitmapFontType.ZektonWhiteBoldForParagraphs;
    private const float DefaultTooltipCharacterSize = 13f;
    /// <summary>
    /// Wrapped size of the current tooltip text, worked out in DrawGUI and used to size
    /// tooltipWindowBoxBounds.
    /// </summary>
    private ZenmevelSize tooltipSize = new ZenmevelSize();

    /// <summary>
    /// Controls drawn over the whole screen rather than inside a window. DrawGUI gives them input
    /// and renders them, and they count as GUI area for hit tests, but only while
    /// shouldShowFloatingControls is set.
    /// </summary>
    public List<AbstractZenmevelControl> FloatingControls = new List<AbstractZenmevelControl>();

    /// <summary>
    /// Despite the names, these three constants style any central screen message drawn by Render,
    /// whatever text StartCentralScreenMessage was given.
    /// </summary>
    public const float CRAFTING_SUCCESSFUL_MESSAGE_TIME = 3f;
    public const BitmapFontType CRAFTING_SUCCESSFUL_MESSAGE_FONT_TYPE = BitmapFontType.UnispaceWhite;
    public const float CRAFTING_SUCCESSFUL_MESSAGE_FONT_SIZE = 32f;

    /// <summary>
    /// Every managed window. Every visibility query, DrawGUI, Render, UpdateNonSim and
    /// ReinitializeForNewGame walk this list in index order, so list order decides draw order and
    /// which window wins where the first match counts.
    /// </summary>
    public List<AbstractZenmevelWindow> AllWindows = new List<AbstractZenmevelWindow>();
    /// <summary>
    /// Caches the skin last given to EnsureSkinIsSet.
    /// </summary>
    private GUISkin lastSkinSet = null;

    /// <summary>
    /// Snapshot of the windows that were showing when PushCurrentVisibleWindowSet ran. It holds one
    /// level only: each push replaces it and each pop empties it.
    /// </summary>
    private readonly List<AbstractZenmevelWindow> lastPushedWindowSet = new List<AbstractZenmevelWindow>();

    public bool ShouldRenderAnyGUI = true;
    /// <summary>
    /// Cleared by HideFloatingControls. While false, DrawGUI skips the floating controls and hit
    /// tests ignore their bounds.
    /// </summary>
    private bool shouldShowFloatingControls = true;
    
    /// <summary>
    /// Updated by CloseExpandedDropdownAndActiveTextbox whenever an open dropdown is closed through
    /// it.
    /// </summary>
    public DateTime LastDropdownExpandedChangedTime = DateTime.Now;

    /// <summary>
    /// Set to null by DrawGUI when the window this textbox was last drawn in is no longer set to be
    /// drawn, and by CloseExpandedDropdownAndActiveTextbox.
    /// </summary>
    public AbstractZenmevelControl ActiveTextbox = null;
    public AbstractZenmevelControl ExpandedDropdown = null;
    public bool RenderedExpandedDropdownLastFrame = false; //so we know if we can safely show the pre-dialog tooltip;;    

    /// <summary>
    /// The "Next" tooltip fields collect lines during the current GUI call. DrawGUI copies them
    /// into the matching "Current" fields and then empties NextToolTipText, so each GUI call starts
    /// with an empty tooltip.
    /// </summary>
    private string NextToolTipText = "";
    private BitmapFontType NextToolTipFont = BitmapFontType.ZektonWhiteBoldForParagraphs;
    private float NextToolTipCharacterSize = 13f;
    private Color NextToolTipColor = ColorMath.White;
    private TooltipAnchoringType NextTooltipAnchoringType = TooltipAnchoringType.None;
    private int NextToolTipAnchorX = 0;
    private int NextToolTipAnchorY = 0;
    /// <summary>
    /// A value of zero or less means no caller-given width. DrawGUI then works out the wrap width
    /// from the anchor or the mouse position.
    /// </summary>
    private int NextToolTipMaximumWidth = 0;

    private string CurrentToolTipText = "";
    /// <summary>
    /// Copy of CurrentToolTipText with the line breaks added by word wrapping. Render draws this
    /// copy, and the unwrapped text is kept so it can be wrapped again at a wider width.
    /// </summary>
    private string CurrentWrappedToolTipText = "";
    private BitmapFontType CurrentToolTipFont = BitmapFontType.ZektonWhiteBoldForParagraphs;
    private float CurrentToolTipCharacterSize = 13f;
    private Color CurrentToolTipColor = ColorMath.White;
    private TooltipAnchoringType CurrentTooltipAnchoringType = TooltipAnchoringType.None;
    /// <summary>
    /// An anchor of (0, 0) means no anchor was given. DrawGUI then places the tooltip relative to
    /// the mouse.
    /// </summary>
    private int CurrentToolTipAnchorX = 0;
    private int CurrentToolTipAnchorY = 0;
    private int CurrentToolTipMaximumWidth = 0;

    private Rect tooltipWindowBoxBounds = new Rect(-1, -1, -1, -1); //-1 covers hte unset condition
    /// <summary>
    /// Set by DrawGUI when a tooltip is laid out, and read by Render to decide whether to draw it.
    /// </summary>
    private bool shouldDrawTooltip = false;
    /// <summary>
    /// Render sets this after drawing the tooltip. The next DrawGUI then clears shouldDrawTooltip,
    /// so a laid-out tooltip is drawn until DrawGUI lays out or withholds the next one.
    /// </summary>
    private bool haveActuallyDrawnTooltipSinceLastTimeItWasDecidedToDoSo = true;

    /// <summary>
    /// Counts down in UpdateNonSim. Render divides it by the total to get the fade alpha, going
    /// from 1 when the message starts to 0 when it ends.
    /// </summary>
    private float CentralScreenMessageRemainingSeconds = 0f;
    private float CentralScreenMessageTotalSeconds = 0f;
    private string CentralScreenMessage = "";

    /// <summary>
    /// An always-zero scroll offset passed to every floating control's Render call.
    /// </summary>
    private readonly Vector2 FloatingControlsScrollArea = new Vector2();

    /// <summary>
    /// The type, key and character of the event, captured at the start of each DrawGUI.
    /// </summary>
    public EventType InitialEventType = EventType.Ignore;
    public KeyCode InitialKeyCode = KeyCode.None;
    public char InitialCharacter = NoCharacterReceived;
    /// <summary>
    /// The null character, used to mean that the event carried no typed character.
    /// </summary>
    public const char NoCharacterReceived = (char)0;
    /// <summary>
    /// Refreshed by DrawGUI from GetWindowThatIsTakingKeyboardInput except during cutscenes, when
    /// it keeps its last value. GetDoesThisControlHaveKeyboardFocus reads it.
    /// </summary>
    public AbstractZenmevelWindow WindowTakingKeyboardInput = null;
    public AbstractZenmevelControl ControlLastReceivingKeyboardConfirmPress = null;

    public MessageLogScale CurrentMessageLogScale = MessageLogScale.Disappears;
    /// <summary>
    /// Newest message first, because AddLocalMessage inserts at index 0. Trimming keeps the list at
    /// no more than 201 entries.
    /// </summary>
    public readonly List<TextLine> LocalMessages = new List<TextLine>();

    /// <summary>
    /// At most one queued click handler. Each SetClickDelegateToBeCalled replaces it. It runs near
    /// the end of a DrawGUI that is not in a cutscene, and any DrawGUI that gets past its first two
    /// checks clears it.
    /// </summary>
    private ZenmevelQueuedClickDelegate queuedClickDelegate = null;

    /// <summary>
    /// Starts one second in the past, so the 500 ms grace period in
    /// GetShouldBlockInteractionWithGame has already run out when the game starts.
    /// </summary>
    private DateTime lastTimeShouldBlockInteractionWithGame = DateTime.Now.AddSeconds( -1 );

    /// <summary>
    /// Private so that the static Instance at the bottom of the class is the only object made here.
    /// </summary>
    private ZenmevelGUIManager()
    {
    }
    /// <summary>
    /// Assigns the skin when it differs from the one last set here. It also assigns it when
    /// GUI.skin no longer matches, which covers other code having changed GUI.skin in the meantime.
    /// </summary>
    public void EnsureSkinIsSet( GUISkin Skin )
    {
        if ( lastSkinSet != Skin || GUI.skin != Skin )
        {
            GUI.skin = Skin;
            this.lastSkinSet = Skin;
        }
    }
    /// <summary>
    /// Only marks the window to be drawn. PreShow, Init and rendering happen in the next DrawGUI. A
    /// null window is ignored.
    /// </summary>
    public void ShowWindow( AbstractZenmevelWindow Window )
    {
        if ( Window == null )
            return;
        Window.ShouldBeDrawnNextGUIFrame = true;
    }
    /// <summary>
    /// Falls back to Window only while LastShownWindow is null. This method does not check Window
    /// for null.
    /// </summary>
    public void ShowLastShownWindowOrThis( AbstractZenmevelWindow Window )
    {
        if ( LastShownWindow != null )
            LastShownWindow.ShouldBeDrawnNextGUIFrame = true;
        else
            Window.ShouldBeDrawnNextGUIFrame = true;
    }
    /// <summary>
    /// Records every window currently set to be drawn, replacing any earlier snapshot. Use it with
    /// PopAndShowLastPushedWindowSet to restore a set of windows after a temporary screen.
    /// </summary>
    public void PushCurrentVisibleWindowSet()
    {
        lastPushedWindowSet.Clear();
        AbstractZenmevelWindow window;
        for ( int i = 0; i < AllWindows.Count; i++ ) //need continue to properly handle missing windows in a test build
        {
            window = AllWindows[ i ];

            if ( window.ShouldBeDrawnNextGUIFrame )
                lastPushedWindowSet.Add( window );
        }
    }
    /// <summary>
    /// Shows each snapshotted window again through ShowWindow and then empties the snapshot.
    /// Windows opened after the push are not hidden here, so they stay open next to the restored
    /// ones.
    /// </summary>
    public void PopAndShowLastPushedWindowSet()
    {
        AbstractZenmevelWindow window;
        for ( int i = 0; i < lastPushedWindowSet.Count; i++ ) //need continue to properly handle missing windows in a test build
        {
            window = lastPushedWindowSet[ i ];
            this.ShowWindow( window );
        }

        lastPushedWindowSet.Clear();
    }
    public void HideAllWindows()
    {
        HideAllWindows( false );
    }
    /// <summary>
    /// Windows with CanBeAutoClosed off stay open unless ReallyForceCloseEverything is true. In
    /// either case any expanded dropdown and active textbox are dropped as well.
    /// </summary>
    public void HideAllWindows( bool ReallyForceCloseEverything )
    {
        AbstractZenmevelWindow window;
        for ( int i = 0; i < AllWindows.Count; i++ ) //need continue to properly handle missing windows in a test build
        {
            window = AllWindows[ i ];

            if ( window.ShouldBeDrawnNextGUIFrame && ( window.CanBeAutoClosed || ReallyForceCloseEverything ) )
                window.ShouldBeDrawnNextGUIFrame = false;
        }
        CloseExpandedDropdownAndActiveTextbox();
    }
    /// <summary>
    /// Hides only windows flagged IsInterruptWindow and leaves every other window as it is. Unlike
    /// HideAllWindows, it does not close the dropdown or the textbox.
    /// </summary>
    public void HideAnyVisibleInterruptWindows()
    {
        AbstractZenmevelWindow window;
        for ( int i = 0; i < AllWindows.Count; i++ ) //need continue to properly handle missing windows in a test build
        {
            window = AllWindows[ i ];

            if ( window.ShouldBeDrawnNextGUIFrame && window.IsInterruptWindow )
                window.ShouldBeDrawnNextGUIFrame = false;
        }
    }
    /// <summary>
    /// True as soon as one shown window has IsPopupAndShouldPreventOtherInput set.
    /// </summary>
    public bool GetIsPopupBlockingOtherInput()
    {
        AbstractZenmevelWindow window;
        for ( int i = 0; i < AllWindows.Count; i++ ) //need continue to properly handle missing windows in a test build
        {
            window = AllWindows[ i ];

            if ( window.ShouldBeDrawnNextGUIFrame && window.IsPopupAndShouldPreventOtherInput )
                return true;
        }
        return false;
    }
    /// <summary>
    /// Picks from the shown windows that allow keyboard navigation. The first one in list order is
    /// taken, but the first interrupt window replaces a non-interrupt pick, and later windows never
    /// replace an interrupt pick. Example: list order A (normal), B (interrupt), C (interrupt)
    /// gives A, then B, and stays on B. Returns null when no such window is shown.
    /// </summary>
    public AbstractZenmevelWindow GetWindowThatIsTakingKeyboardInput()
    {
        AbstractZenmevelWindow ToReturn = null;
        AbstractZenmevelWindow window;
        for ( int i = 0; i < AllWindows.Count; i++ ) //need continue to properly handle missing windows in a test build
        {
            window = AllWindows[ i ];

            if ( window.ShouldBeDrawnNextGUIFrame && window.AllowsKeyboardNavigation )
            {
                if ( ToReturn == null || ( !ToReturn.IsInterruptWindow && window.IsInterruptWindow ) )
                {
                    ToReturn = window;
                }
                else if ( ToReturn != null && ToReturn.IsInterruptWindow && !window.IsInterruptWindow )
                {
                    continue;
                }
                else
                {
                    continue;
                }
            }
        }
        return ToReturn;
    }
    /// <summary>
    /// A control has focus only when it is the current control in the keyboard navigation map of
    /// the window taking input. A window without a map is logged and treated as having no focused
    /// control.
    /// </summary>
    public bool GetDoesThisControlHaveKeyboardFocus( AbstractZenmevelControl Control )
    {
        if ( this.WindowTakingKeyboardInput == null )
            return false;
        else
        {
            WindowKeyNavigationMap map = this.WindowTakingKeyboardInput.KeyboardNavigationMap;
            if ( map == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Missing keyboard navigation map! " + this.WindowTakingKeyboardInput.GetType().ToString(), Verbosity.Displayed );
                return false;
            }
            return map.GetCurrentControl() == Control;
        }
    }
    public void HideFloatingControls()
    {
        this.shouldShowFloatingControls = false;
    }
    public void ShowFloatingControls()
    {
        this.shouldShowFloatingControls = true;
    }
    /// <summary>
    /// Tooltip-style windows never count. Each Include… flag, when false, leaves out windows that
    /// have the matching property. Example: GetHasOpenWindow(false, true, true) ignores
    /// palette-style windows but counts title-screen-button and settings-button windows.
    /// </summary>
    public bool GetHasOpenWindow( bool IncludePaletteStyleWindows, bool IncludeWindowsThatAllowTitleScreenWindowOpeningButtons, bool IncludeWindwosThatAllowSettingsButton )
    {
        AbstractZenmevelWindow window;
        for ( int i = 0; i < AllWindows.Count; i++ ) //need continue to properly handle missing windows in a test build
        {
            window = AllWindows[ i ];

            if ( window.ShouldBeDrawnNextGUIFrame && !window.IsTooltipStyleWindow && 
                ( IncludePaletteStyleWindows || !window.IsPaletteStyleWindow ) &&
                ( IncludeWindowsThatAllowTitleScreenWindowOpeningButtons || !window.AllowsTitleScreenWindowOpeningButtons ) &&
                ( IncludeWindwosThatAllowSettingsButton || !window.AllowsSettingsButton )
                )
                return true;
        }
        return false;
    }
    public bool GetHasOpenInterruptWindow()
    {
        AbstractZenmevelWindow window;
        for ( int i = 0; i < AllWindows.Count; i++ ) //need continue to properly handle missing windows in a test build
        {
            window = AllWindows[ i ];
            
            if ( window.ShouldBeDrawnNextGUIFrame && window.IsInterruptWindow )
                return true;
        }
        return false;
    }
    public bool GetHasOpenTextboxWindow()
    {
        AbstractZenmevelWindow window;
        for ( int i = 0; i < AllWindows.Count; i++ ) //need continue to properly handle missing windows in a test build
        {
            window = AllWindows[ i ];
            
            if ( window.ShouldBeDrawnNextGUIFrame && window.ContainsTextbox )
                return true;
        }
        return false;
    }
    /// <summary>
    /// Counts a shown window when it contains either a textbox or a dropdown.
    /// </summary>
    public bool GetHasOpenTextboxOrDropdownWindow()
    {
        AbstractZenmevelWindow window;
        for ( int i = 0; i < AllWindows.Count; i++ ) //need continue to properly handle missing windows in a test build
        {
            window = AllWindows[ i ];

            if ( window.ShouldBeDrawnNextGUIFrame && ( window.ContainsTextbox || window.ContainsDropdown ) )
                return true;
        }
        return false;
    }
    public bool GetHasOpenGameHUDSuppressingWindow()
    {
        AbstractZenmevelWindow window;
        for ( int i = 0; i < AllWindows.Count; i++ ) //need continue to properly handle missing windows in a test build
        {
            window = AllWindows[ i ];

            if ( window.ShouldBeDrawnNextGUIFrame && window.SuppressesGameHUD )
                return true;
        }
        return false;
    }
    /// <summary>
    /// Writes false and then true for each window currently set to be drawn, so every open window
    /// goes through the ShouldBeDrawnNextGUIFrame setter twice. The flag ends where it started, and
    /// windows that are not shown are not touched.
    /// </summary>
    public void ReOpenOpenWindows()
    {
        AbstractZenmevelWindow window;
        for ( int i = 0; i < AllWindows.Count; i++ ) //need continue to properly handle missing windows in a test build
        {
            window = AllWindows[ i ];

            if ( window.ShouldBeDrawnNextGUIFrame )
            {
                window.ShouldBeDrawnNextGUIFrame = false;
                window.ShouldBeDrawnNextGUIFrame = true;
            }
        }
    }

    /// <summary>
    /// Tells whether a screen point belongs to the GUI. It checks shown click-consuming windows
    /// first, then the open dropdown, the visible floating controls (only while they are shown),
    /// and last the mouse-blocking zones and mouse zones listed by the game for this frame. With
    /// GUI rendering off, or the GUI disabled, nothing counts.
    /// </summary>
    public bool GetIsPointWithinAShownWindow( Vector2 Point )
    {
        if ( !ShouldRenderAnyGUI )
            return false;

        if ( Game.Instance.DisableGUI )
            return false;

        AbstractZenmevelWindow window;
        for ( int i = 0; i < AllWindows.Count; i++ ) //need continue to properly handle missing windows in a test build
        {
            window = AllWindows[ i ];

            if ( !window.ShouldBeDrawnNextGUIFrame || !window.ShouldConsumeMouseClicksWithinThemBeforeGameDoes )
                continue;

            // Each window's bounds grow by 30 pixels on every side before the test. Example: a
            // window at (100, 100) sized 200×150 is tested as (70, 70) sized 260×210, so the point
            // (75, 80) counts as inside it.
            Rect bounds = window.Bounds;
            bounds.x -= 30;
            bounds.y -= 30;
            bounds.width += 60;
            bounds.height += 60;

            if ( bounds.Contains( Point ) )
            {
                // Only the first matching window in list order is recorded for the mouse input
                // code. Hits on the dropdown, floating controls or zones do not change this
                // record.
                ZenmevelMouseInput.Instance.WindowIAmInside = window;
                return true;
            }
        }

        if ( this.ExpandedDropdown != null && this.ExpandedDropdownWindowBounds.Contains( Point ) )
        {
            return true;
        }

        if ( !this.shouldShowFloatingControls )
            return false;

        AbstractZenmevelControl floatingControl;
        for ( int i = 0; i < FloatingControls.Count; i++ )
        {
            floatingControl = FloatingControls[ i ];
            if ( !floatingControl.IsVisible )
                continue;
            if ( floatingControl.childBounds.Contains( Point ) )
                return true;
        }
        ZenmevelRawGUIActiveScreenZone zone;
        for ( int i = 0; i < Game.Instance.MouseBlockingZones_ThisFrameOnly.Count; i++ )
        {
            zone = Game.Instance.MouseBlockingZones_ThisFrameOnly[ i ];
            if ( zone.ScreenRectangle.ContainsPoint( Point ) )
                return true;
        }
        for ( int i = 0; i < Game.Instance.MouseZones_ThisFrameOnly.Count; i++ )
        {
            zone = Game.Instance.MouseZones_ThisFrameOnly[ i ];
            if ( zone.ScreenRectangle.ContainsPoint( Point ) )
                return true;
        }
        return false;
    }
    /// <summary>
    /// Converts the integer point to a Vector2 and applies the same checks.
    /// </summary>
    public bool GetIsZenmevelPointWithinAShownWindow( ZenmevelPoint ZenmevelPoint )
    {
        return GetIsPointWithinAShownWindow( new Vector2( ZenmevelPoint.X, ZenmevelPoint.Y ) );
    }
    public void CloseExpandedDropdownAndActiveTextbox()
    {
        // The change time is stamped only when a dropdown was actually open, so clearing an
        // already closed dropdown leaves LastDropdownExpandedChangedTime as it was.
        if ( this.ExpandedDropdown != null )
            Instance.LastDropdownExpandedChangedTime = System.DateTime.Now;
        this.ExpandedDropdown = null;
        this.ActiveTextbox = null;
    }
    /// <summary>
    /// Every public overload forwards to the private method below. Unless a value is given, the
    /// font is DefaultTooltipFont at size 13, the colour is white, there is no anchor (0, 0) and no
    /// anchoring type, and the maximum width is 500.
    /// </summary>
    public void AddLineToNextTooltip( string Line, TooltipLinePriorityType PriorityType = TooltipLinePriorityType.Normal )
    {
        AddLineToNextTooltip( Line, DefaultTooltipFont, DefaultTooltipCharacterSize, ColorMath.White, PriorityType, 0, 0, TooltipAnchoringType.None, 500 );
    }
    public void AddLineToNextTooltip( string Line, TooltipLinePriorityType PriorityType, TooltipAnchoringType AnchorType )
    {
        AddLineToNextTooltip( Line, DefaultTooltipFont, DefaultTooltipCharacterSize, ColorMath.White, PriorityType, 0, 0, AnchorType, 500 );
    }
    public void AddLineToNextTooltip( string Line, TooltipLinePriorityType PriorityType, int MaximumWidth )
    {
        AddLineToNextTooltip( Line, DefaultTooltipFont, DefaultTooltipCharacterSize, ColorMath.White, PriorityType, 0, 0, TooltipAnchoringType.None, MaximumWidth );
    }
    public void AddLineToNextTooltip( string Line, TooltipLinePriorityType PriorityType, int AnchorX, int AnchorY)
    {
        AddLineToNextTooltip( Line, DefaultTooltipFont, DefaultTooltipCharacterSize, ColorMath.White, PriorityType, AnchorX, AnchorY, TooltipAnchoringType.None, 500 );
    }
    public void AddLineToNextTooltip( string Line, TooltipLinePriorityType PriorityType, int AnchorX, int AnchorY, TooltipAnchoringType AnchorType )
    {
        AddLineToNextTooltip( Line, DefaultTooltipFont, DefaultTooltipCharacterSize, ColorMath.White, PriorityType, AnchorX, AnchorY, AnchorType, 500 );
    }
    public void AddLineToNextTooltip( string Line, TooltipLinePriorityType PriorityType, int AnchorX, int AnchorY, TooltipAnchoringType AnchorType, int MaximumWidth )
    {
        AddLineToNextTooltip( Line, DefaultTooltipFont, DefaultTooltipCharacterSize, ColorMath.White, PriorityType, AnchorX, AnchorY, AnchorType, MaximumWidth );
    }
    public void AddLineToNextTooltip( string Line, Color Color, TooltipLinePriorityType PriorityType )
    {
        AddLineToNextTooltip( Line, DefaultTooltipFont, DefaultTooltipCharacterSize, Color, PriorityType, 0, 0, TooltipAnchoringType.None, 500 );
    }
    public void AddLineToNextTooltip( string Line, BitmapFontType Font, float CharacterSize, TooltipLinePriorityType PriorityType )
    {
        AddLineToNextTooltip( Line, Font, CharacterSize, ColorMath.White, PriorityType, 0, 0, TooltipAnchoringType.None, 500 );
    }
    public void AddLineToNextTooltip( string Line, BitmapFontType Font, float CharacterSize, TooltipLinePriorityType PriorityType, TooltipAnchoringType AnchoringType )
    {
        AddLineToNextTooltip( Line, Font, CharacterSize, ColorMath.White, PriorityType, 0, 0, AnchoringType, 500 );
    }
    public void AddLineToNextTooltip( string Line, BitmapFontType Font, float CharacterSize, TooltipLinePriorityType PriorityType, int AnchorX, int AnchorY, TooltipAnchoringType AnchoringType, int MaximumWidth )
    {
        AddLineToNextTooltip( Line, Font, CharacterSize, ColorMath.White, PriorityType, AnchorX, AnchorY, AnchoringType, MaximumWidth );
    }
    /// <summary>
    /// Only the first non-dropdown line in a GUI call is kept: later ones are dropped once
    /// NextToolTipText has text. Non-dropdown lines are also dropped while a dropdown was rendered
    /// in the last DrawGUI, so the dropdown's own item tooltips take priority. DropdownItem lines
    /// are appended after a newline. Each accepted line replaces the font, colour, anchor and width
    /// settings for the whole tooltip. Example: item lines "A" then "B" give "A\nB" in the style
    /// passed with "B".
    /// </summary>
    private void AddLineToNextTooltip( string Line, BitmapFontType Font, float CharacterSize, Color Color, TooltipLinePriorityType PriorityType, int AnchorX, int AnchorY, TooltipAnchoringType AnchoringType, int MaximumWidth )
    {
        if ( PriorityType != TooltipLinePriorityType.DropdownItem && NextToolTipText != null && NextToolTipText != "" )
            return;

        if ( PriorityType != TooltipLinePriorityType.DropdownItem && this.RenderedExpandedDropdownLastFrame )
            return;

        if ( Line == "" )
            return;

        NextToolTipFont = Font;
        NextToolTipCharacterSize = CharacterSize;
        NextToolTipColor = Color;
        NextTooltipAnchoringType = AnchoringType;
        NextToolTipAnchorX = AnchorX;
        NextToolTipAnchorY = AnchorY;
        NextToolTipMaximumWidth = MaximumWidth;

        if ( NextToolTipText == null || NextToolTipText.Length == 0 )
        {
            NextToolTipText = Line;
        }
        else
        {
            NextToolTipText = NextToolTipText + '\n' + Line;
        }
    }
    /// <summary>
    /// Treats only space, newline and tab as blank, so text holding any other character, "\r"
    /// included, counts as content. Example: " \n\t" gives false. It reads Length right away, so
    /// callers check for null first.
    /// </summary>
    private bool ContainsNonWhitespace( string text )
    {
        for ( int i = 0; i < text.Length; i++ )
        {
            switch ( text[ i ] )
            {
                case ' ':
                case '\n':
                case '\t':
                    continue;
                default:
                    return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Stops the message at once. Render only draws while both the remaining and total seconds are
    /// above zero.
    /// </summary>
    public void ClearCentralScreenMessage()
    {
        CentralScreenMessageRemainingSeconds = 0;
        CentralScreenMessageTotalSeconds = 0;
        CentralScreenMessage = "";
    }
    /// <summary>
    /// Uses the menu text colour when none is given.
    /// </summary>
    public ZenmevelRectangle DrawSpriteTextViaRenderer( Rect Bounds, string Text, BitmapFontType FontType, float CharacterSize, bool CenterHorizontally, bool CenterVertically, DrawLayer Layer )
    {
        return DrawSpriteTextViaRenderer( Bounds, Text, FontType, CharacterSize, CenterHorizontally, CenterVertically, ColorMath.MenuTextColor, Layer );
    }
    public ZenmevelRectangle DrawSpriteTextViaRenderer( Rect Bounds, string Text, BitmapFontType FontType, float CharacterSize, bool CenterHorizontally, bool CenterVertically, Color Inner, DrawLayer Layer )
    {
        // Wraps a local copy of Text to the bounds width, so the text drawn below carries the
        // added line breaks and the caller's string is not changed.
        ZenmevelSize Size = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref Text, Mathf.RoundToInt( Bounds.width ), FontType, CharacterSize );
        int X, Y;
        // Centring uses the wrapped size. Example: bounds starting at x 100 with width 300 and
        // wrapped text 120 wide give X = 100 + (300 − 120) / 2 = 190. The rectangle returned is
        // the spot and size actually used.
        if ( CenterHorizontally )
            X = (int)Mathf.Round( Bounds.x + ( Bounds.width - Size.Width ) / 2f );
        else
            X = (int)Mathf.Round( Bounds.x );
        if ( CenterVertically )
            Y = (int)Mathf.Round( Bounds.y + ( Bounds.height - Size.Height ) / 2f );
        else
            Y = (int)Mathf.Round( Bounds.y );

        ZenmevelRectangle ToReturn = new ZenmevelRectangle();
        ToReturn.X = X;
        ToReturn.Y = Y;
        ToReturn.Width = Size.Width;
        ToReturn.Height = Size.Height;

        Game.Instance.renderer.DrawSpriteText(Text, X, Y, Mathf.RoundToInt(Bounds.width)+100, Mathf.RoundToInt(Bounds.height), CharacterSize, Inner, FontType, SpriteText.Alignment_Type.Left, DrawIn.ScreenUnits, Layer);

        return ToReturn;
    }
    public void DrawSpriteTextNowrapViaRenderer( Rect Bounds, string Text, BitmapFontType FontType, float CharacterSize, bool CenterHorizontally, bool CenterVertically, DrawLayer Layer )
    {
        DrawSpriteTextNowrapViaRenderer( Bounds, Text, FontType, CharacterSize, CenterHorizontally, CenterVertically, ColorMath.MenuTextColor, Layer );
    }
    public void DrawSpriteTextNowrapViaRenderer( Rect Bounds, string Text, BitmapFontType FontType, float CharacterSize, bool CenterHorizontally, bool CenterVertically, Color Inner, DrawLayer Layer )
    {
        // Measured without wrapping, so text wider than Bounds is positioned as one line and can
        // run past the centred position.
        ZenmevelSize Size = Game.Instance.renderer.MeasureSpriteText( Text, FontType, CharacterSize );
        int X, Y;
        if ( CenterHorizontally )
            X = (int)Mathf.Round( Bounds.x + ( Bounds.width - Size.Width ) / 2f );
        else
            X = (int)Mathf.Round( Bounds.x );
        if ( CenterVertically )
            Y = (int)Mathf.Round( Bounds.y + ( Bounds.height - Size.Height ) / 2f );
        else
            Y = (int)Mathf.Round( Bounds.y );

        Game.Instance.renderer.DrawSpriteText(Text, X, Y, Mathf.RoundToInt(Bounds.width), Mathf.RoundToInt(Bounds.height), CharacterSize, Inner, FontType, SpriteText.Alignment_Type.Left, DrawIn.ScreenUnits, Layer);
    }
    public void DrawSpriteTextNowrapViaRenderer( int X, int Y, string Text, BitmapFontType FontType, float CharacterSize, bool CenterHorizontally, bool CenterVertically, DrawLayer Layer )
    {
        DrawSpriteTextNowrapViaRenderer( X, Y, Text, FontType, CharacterSize, CenterHorizontally, CenterVertically, ColorMath.MenuTextColor, Layer );
    }
    /// <summary>
    /// Here X and Y are the centre point when centring is on, and integer halving rounds down.
    /// Example: text 75 wide centred at X 400 starts at 400 − 37 = 363. The 999999 sizes are passed
    /// as the box in place of real bounds.
    /// </summary>
    public void DrawSpriteTextNowrapViaRenderer( int X, int Y, string Text, BitmapFontType FontType, float CharacterSize, bool CenterHorizontally, bool CenterVertically, Color Inner, DrawLayer Layer )
    {
        ZenmevelSize Size = Game.Instance.renderer.MeasureSpriteText( Text, FontType, CharacterSize );
        int newX, newY;
        if ( CenterHorizontally )
            newX = X - Size.Width / 2;
        else
            newX = X;
        if ( CenterVertically )
            newY = Y - Size.Height / 2;
        else
            newY = Y;

        Game.Instance.renderer.DrawSpriteText(Text, newX, newY, 999999, 999999, CharacterSize, Inner, FontType, SpriteText.Alignment_Type.Left, DrawIn.ScreenUnits, Layer);
    }
    public ZenmevelSize MeasureSpriteTextViaRenderer( string Text, BitmapFontType FontType, float CharacterSize )
    {
        return Game.Instance.renderer.MeasureSpriteText(Text, FontType, CharacterSize);
    }
    /// <summary>
    /// Text is passed by reference, so on return the caller's string holds the wrapped text.
    /// </summary>
    public ZenmevelSize MeasureAndWordWrapSpriteTextViaRenderer( ref string Text, BitmapFontType FontType, float CharacterSize, int MaxWidth )
    {
        return Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref Text, MaxWidth, FontType, CharacterSize );
    }

    /// <summary>
    /// Called for each immediate-mode GUI call, so it can run several times per frame. Code that
    /// must run once per frame is keyed to IsFirstOnGUICallOfGUIFrame or
    /// IsLastOnGUICallBeforeActualRepaint. It returns before doing anything while GUI rendering is
    /// off or the GUI is disabled.
    /// </summary>
    public void DrawGUI()
    {
        if ( !this.ShouldRenderAnyGUI )
            return;

        if ( Game.Instance.DisableGUI )
            return;

        bool isCutsceneActive = Game.Instance.GetIsCutsceneOrNarrativeActive();

        if ( !isCutsceneActive )
        {
            // A textbox whose window was closed gives up text entry here, so keys stop going to a
            // control that is no longer drawn.
            if ( this.ActiveTextbox != null && this.ActiveTextbox.LastDrawnInWindow != null && !this.ActiveTextbox.LastDrawnInWindow.ShouldBeDrawnNextGUIFrame )
                this.ActiveTextbox = null;
        }

        InitialEventType = ZenmevelMouseInput.Instance.ExtendedUseEvent.type;
        InitialKeyCode = ZenmevelMouseInput.Instance.ExtendedUseEvent.keyCode;
        InitialCharacter = ZenmevelMouseInput.Instance.ExtendedUseEvent.character;

        if ( !isCutsceneActive )
        {
            WindowTakingKeyboardInput = this.GetWindowThatIsTakingKeyboardInput();
        }

        // A tooltip that Render has already drawn is switched off here. The layout at the end of
        // this method decides again whether to show one.
        if ( this.haveActuallyDrawnTooltipSinceLastTimeItWasDecidedToDoSo )
            this.shouldDrawTooltip = false;

        Vector3 mousePosition = (Vector3) ZenmevelMouseInput.Instance.ExtendedUseEvent.mousePosition;

        bool haveInterruptWindow = GetHasOpenInterruptWindow();

        // Floating controls get no input and are not rendered while any interrupt window is open,
        // which leaves input to that window.
        if ( this.shouldShowFloatingControls && !haveInterruptWindow )
        {
            Rect floatingControlArea = new Rect(0, 0, Game.Instance.ActualWidth, Game.Instance.ActualHeight);
            for ( int i = 0; i < this.FloatingControls.Count; i++ )
            {
                AbstractZenmevelControl floatingControl = this.FloatingControls[i];
                if ( !floatingControl.IsVisible )
                    continue;
                floatingControl.OnInput( mousePosition );
                floatingControl.Render( floatingControlArea, FloatingControlsScrollArea, mousePosition );
            }
        }

        // Pre-GUI logic runs once per frame, on the last GUI call before the repaint. Outside a
        // cutscene, only the narrative window's step runs alongside the rest.
        if ( Game.IsLastOnGUICallBeforeActualRepaint )
        {
            NarrativeWindow.Instance.PerformPreGUILogic();
            if ( !isCutsceneActive )
            {
                LoadingWindow.Instance.PerformPreGUILogic();
                MessagesWindow.Instance.PerformPreGUILogic();
                ManagePlayersMenu.Instance.PerformPreGUILogic();
                HueShiftingWindow.Instance.PerformPreGUILogic();
                NotificationSidebar.Instance.PerformPreGUILogic();
                AdvancedNodeDetailsSidebar.Instance.PerformPreGUILogic();
                CombatSpeedTinyWindow.Instance.PerformPreGUILogic();
                MainMenu.Instance.PerformPreGUILogic();
            }
        }

        AbstractZenmevelWindow window;
        for ( int i = 0; i < AllWindows.Count; i++ ) //need continue to properly handle missing windows in a test build
        {
            window = AllWindows[ i ];

            if ( !window.ShowEvenDuringCutscene && isCutsceneActive )
                continue;

            // The once-per-frame reset of WasDrawnLastNonInterruptRepaint happens only while no
            // interrupt window is open, so the values from before the interrupt opened are kept.
            if ( Game.IsFirstOnGUICallOfGUIFrame )
            {
                if ( !haveInterruptWindow )
                    window.WasDrawnLastNonInterruptRepaint = false;
            }

            if ( window.ShouldBeDrawnNextGUIFrame )
            {
                // PreShow runs only when the window asks for it, and Init runs only once, before
                // the window's first render.
                if ( window.NeedsPreShow )
                    window.PreShow();
                if ( !window.HasInitialized )
                    window.Init();

                // Keeps the window's top-left corner on screen with at least 30 pixels to spare,
                // so it stays reachable. Example: on a 1080-pixel-high screen, y = −20 becomes 0
                // and y = 1070 becomes 1050.
                if ( window.Bounds.y < 0 )
                    window.SetY(0);
                else if ( window.Bounds.y > Game.Instance.ActualHeight - 30 )
                    window.SetY(Game.Instance.ActualHeight-30);

                if ( window.Bounds.x < 0 )
                    window.SetX(0);
                else if ( window.Bounds.x > Game.Instance.ActualWidth - 30 )
                    window.SetX(Game.Instance.ActualWidth - 30);

                // Each shown window renders even under an interrupt window. Only keyboard handling
                // is skipped below for windows that are neither the interrupt nor marked to show
                // alongside one.
                window.Render( mousePosition );
                if ( haveInterruptWindow && !window.IsInterruptWindow && !window.ShowsEvenWhenHasInterruptWindow )
                    continue;

                if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.keyCode != KeyCode.None )
                {
                    window.HandleKeyDown( ZenmevelMouseInput.Instance.ExtendedUseEvent.keyCode, ZenmevelMouseInput.Instance.ExtendedUseEvent.modifiers );
                }   
            }
        }

        if ( !isCutsceneActive )
        {
            // A dropdown counts only while no interrupt window is open, or when the dropdown was
            // drawn inside an interrupt window. The flag set from it makes AddLineToNextTooltip
            // drop non-dropdown lines during the next GUI call.
            bool hasRealExpandedDropdown = this.ExpandedDropdown != null && ( !haveInterruptWindow || this.ExpandedDropdown.LastDrawnInWindow.IsInterruptWindow );

            bool displayTooltip = this.NextToolTipText != null && this.ContainsNonWhitespace( this.NextToolTipText );

            if ( hasRealExpandedDropdown )
            {
                this.RenderedExpandedDropdownLastFrame = true;
            }
            else
            {
                this.RenderedExpandedDropdownLastFrame = false;
            }

            // No tooltip is laid out while any of the three popup windows is shown.
            if ( Popup.Instance.ShouldBeDrawnNextGUIFrame || ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame || TriConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame )
                displayTooltip = false;

            if ( displayTooltip )
            {
                // The pending tooltip becomes the current one, so text gathered during this GUI
                // call is what Render will draw.
                this.CurrentToolTipText = this.NextToolTipText;
                this.CurrentToolTipFont = this.NextToolTipFont;
                this.CurrentToolTipCharacterSize = this.NextToolTipCharacterSize;
                this.CurrentToolTipColor = this.NextToolTipColor;
                this.CurrentTooltipAnchoringType = this.NextTooltipAnchoringType;
                this.CurrentToolTipAnchorX = this.NextToolTipAnchorX;
                this.CurrentToolTipAnchorY = this.NextToolTipAnchorY;
                this.CurrentToolTipMaximumWidth = this.NextToolTipMaximumWidth;

                // A renderer is created here if none exists, because the text measurement below
                // needs one.
                if ( Game.Instance.renderer == null )
                    Game.Instance.renderer = new UnityRenderer();

                bool hasSpecifiedTooltipAnchor = CurrentToolTipAnchorX != 0 || CurrentToolTipAnchorY != 0;

                // Anchored tooltips sit to the left of the anchor (the backside case) for every
                // anchoring type except TopLeftAlign and BottomLeftAlign, which start at the
                // anchor's X instead.
                bool isBacksideCase = true;
                int distanceLimitInCaseOfBackSide = -1; //if positive, this limits the width of the tooltip so it is guaranteed not to show in front of the dropdown
                if ( this.CurrentTooltipAnchoringType == TooltipAnchoringType.TopLeftAlign ) //adjust accordingly for this case
                    isBacksideCase = false;
                if ( this.CurrentTooltipAnchoringType == TooltipAnchoringType.BottomLeftAlign )
                {
                    isBacksideCase = false;
                    this.tooltipWindowBoxBounds.x = CurrentToolTipAnchorX;
                }

                // With no anchor given and the mouse over an open dropdown, snapping would put the
                // tooltip beside the dropdown on the side with more room and keep it within that
                // space. DISABLE_DROPDOWN_TOOLTIP_SNAPPING stops handledSpecially from being set.
                if ( !hasSpecifiedTooltipAnchor )
                {
                    bool handledSpecially = false;
                    Rect specialSafeArea = ZenmevelRectangle.UnityRect_Empty;
                    if ( this.ExpandedDropdown != null && this.ExpandedDropdownWindowBounds.Contains( mousePosition ) )
                    {
                        if ( !DISABLE_DROPDOWN_TOOLTIP_SNAPPING )
                        {
                            handledSpecially = true;
                            specialSafeArea = this.ExpandedDropdownWindowBounds;
                        }
                    }

                    if ( handledSpecially )
                    {
                        hasSpecifiedTooltipAnchor = true;
                        int spaceOnOurLeft = (int)specialSafeArea.x - NECESSARY_SPACE_BETWEEN_SCREEN_EDGE_AND_WINDOW;
                        int spaceOnOurRight = Game.Instance.ActualWidth - NECESSARY_SPACE_BETWEEN_SCREEN_EDGE_AND_WINDOW - (int)specialSafeArea.xMax;
                        if ( spaceOnOurRight > spaceOnOurLeft )
                        {
                            CurrentToolTipAnchorX = (int)specialSafeArea.xMax+5;
                            isBacksideCase = false;
                            distanceLimitInCaseOfBackSide = spaceOnOurRight;
                        }
                        else
                        {
                            CurrentToolTipAnchorX = (int)specialSafeArea.x-5;
                            isBacksideCase = true;
                            distanceLimitInCaseOfBackSide = spaceOnOurLeft;
                        }
                        CurrentToolTipAnchorY = (int)mousePosition.y;
                    }
                }
                int maxWidthForThis;
                // An anchored tooltip starts 30 pixels below the anchor and wraps at 250 pixels.
                // In the backside case it is first placed 256 pixels left of the anchor, before
                // its real width is known.
                if (hasSpecifiedTooltipAnchor)
                {
                    if ( isBacksideCase )
                        tooltipWindowBoxBounds.x = CurrentToolTipAnchorX - 250 - 6;
                    else
                        tooltipWindowBoxBounds.x = CurrentToolTipAnchorX;

                    tooltipWindowBoxBounds.y = CurrentToolTipAnchorY + 30;
                    maxWidthForThis = 250;
                    if ( distanceLimitInCaseOfBackSide >= 0 && maxWidthForThis > distanceLimitInCaseOfBackSide )
                        maxWidthForThis = distanceLimitInCaseOfBackSide;
                }
                else
                {
                    // An unanchored tooltip starts 30 pixels below the mouse and 6 pixels left of
                    // it, and may use the room to the right edge less 12 pixels, but never less
                    // than 250. Example: on a 1920-wide screen, mouse x 900 gives x 894 and width
                    // 1014; mouse x 1800 gives 114, raised to 250.
                    tooltipWindowBoxBounds.x = mousePosition.x - 6;
                    tooltipWindowBoxBounds.y = mousePosition.y + 30;

                    maxWidthForThis = Game.Instance.ActualWidth - Mathf.RoundToInt( tooltipWindowBoxBounds.x ) - 6 - 6;
                    if ( maxWidthForThis < 250 )
                        maxWidthForThis = 250;
                }

                // A width given by the caller overrides both calculations and also turns off the
                // widening step below.
                if ( CurrentToolTipMaximumWidth > 0 )
                    maxWidthForThis = CurrentToolTipMaximumWidth;

                this.CurrentWrappedToolTipText = this.CurrentToolTipText;
                this.tooltipSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref CurrentWrappedToolTipText, maxWidthForThis, this.CurrentToolTipFont, this.CurrentToolTipCharacterSize);

                // A wrap that comes out very tall is wrapped again wider, trying 500, then 400,
                // then 300, and only widening when the new width is larger and fits any side
                // limit. Example: an anchored 250-wide tooltip 350 pixels tall fails the 500 and
                // 400 tests (height too small) and is rewrapped at 300.
                if ( CurrentToolTipMaximumWidth <= 0 )
                {
                    if ( this.tooltipSize.Height > 500 && maxWidthForThis < 500 && ( distanceLimitInCaseOfBackSide < 0 || distanceLimitInCaseOfBackSide >= 500 ) )
                    {
                        maxWidthForThis = 500;
                        this.CurrentWrappedToolTipText = this.CurrentToolTipText;
                        this.tooltipSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref CurrentWrappedToolTipText, maxWidthForThis, this.CurrentToolTipFont, this.CurrentToolTipCharacterSize );
                    }
                    else if ( this.tooltipSize.Height > 400 && maxWidthForThis < 400 && ( distanceLimitInCaseOfBackSide < 0 || distanceLimitInCaseOfBackSide >= 400 ) )
                    {
                        maxWidthForThis = 400;
                        this.CurrentWrappedToolTipText = this.CurrentToolTipText;
                        this.tooltipSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref CurrentWrappedToolTipText, maxWidthForThis, this.CurrentToolTipFont, this.CurrentToolTipCharacterSize );
                    }
                    else if ( this.tooltipSize.Height > 300 && maxWidthForThis < 300 && ( distanceLimitInCaseOfBackSide < 0 || distanceLimitInCaseOfBackSide >= 300 ) )
                    {
                        maxWidthForThis = 300;
                        this.CurrentWrappedToolTipText = this.CurrentToolTipText;
                        this.tooltipSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref CurrentWrappedToolTipText, maxWidthForThis, this.CurrentToolTipFont, this.CurrentToolTipCharacterSize );
                    }
                }

                tooltipWindowBoxBounds.width = tooltipSize.Width;
                tooltipWindowBoxBounds.height = tooltipSize.Height;
                if ( hasSpecifiedTooltipAnchor )
                {
                    // Once the width is known, a backside tooltip that would overlap the anchor is
                    // pulled left so its right edge sits on it. Example: anchor X 800 with a
                    // 300-wide box starts at 544, ends at 844, and moves to 500.
                    if ( isBacksideCase )
                    { //there won't always be room for this, so don't try to fit it on screen
                        if ( this.tooltipWindowBoxBounds.xMax > this.CurrentToolTipAnchorX )
                            tooltipWindowBoxBounds.x = this.CurrentToolTipAnchorX - tooltipWindowBoxBounds.width;
                    }
                    else
                    { //there won't always be room for this, so don't try to fit it on screen

                    }
                    // Up and BottomLeftAlign both place the box above the anchor with a 30-pixel
                    // gap. Anchored boxes are then kept 23 pixels inside the right screen edge.
                    if ( this.CurrentTooltipAnchoringType == TooltipAnchoringType.Up )
                        tooltipWindowBoxBounds.y = this.CurrentToolTipAnchorY - 30 - tooltipWindowBoxBounds.height;
                    if ( this.CurrentTooltipAnchoringType == TooltipAnchoringType.BottomLeftAlign )
                        tooltipWindowBoxBounds.y = this.CurrentToolTipAnchorY - 30 - tooltipWindowBoxBounds.height;

                    if ( tooltipWindowBoxBounds.xMax + 0+ 23 > Game.Instance.ActualWidth )
                        tooltipWindowBoxBounds.x = Game.Instance.ActualWidth -0- 23 - tooltipWindowBoxBounds.width;
                }
                else
                {
                    // Unanchored boxes are kept 50 pixels inside the right edge. Example: a
                    // 250-wide box at x 1794 on a 1920 screen moves to 1620. With Up anchoring the
                    // box then ends at the mouse row rather than starting 30 pixels below it.
                    if ( tooltipWindowBoxBounds.xMax + 50f > Game.Instance.ActualWidth )
                        tooltipWindowBoxBounds.x = Game.Instance.ActualWidth - 50 - tooltipWindowBoxBounds.width;

                    if ( this.CurrentTooltipAnchoringType == TooltipAnchoringType.Up )
                        tooltipWindowBoxBounds.y -= tooltipWindowBoxBounds.height + 30f;
                }

                // The box is kept 10 pixels above the bottom edge and never above the top. An
                // unanchored box forced up over the cursor row is then flipped to sit 30 pixels
                // above the mouse, or at the top when there is no room.
                if ( tooltipWindowBoxBounds.yMax + 10f > Game.Instance.ActualHeight )
                    tooltipWindowBoxBounds.y = Game.Instance.ActualHeight - tooltipWindowBoxBounds.height - 10f;
                if ( tooltipWindowBoxBounds.y < 0f )
                    tooltipWindowBoxBounds.y = 0f;
                if ( tooltipWindowBoxBounds.y < mousePosition.y + 30f && this.CurrentTooltipAnchoringType == TooltipAnchoringType.None )
                {
                    float shiftedTooltipY = mousePosition.y - 30f - tooltipWindowBoxBounds.height;
                    if ( shiftedTooltipY > 0f )
                        tooltipWindowBoxBounds.y = shiftedTooltipY;
                    else
                        tooltipWindowBoxBounds.y = 0f;
                }

                // This anchoring type ignores every earlier placement and puts the box against the
                // right edge, centred vertically. Example: a 200-high box on a 1080 screen gets y
                // = 540 − 100 = 440.
                if ( CurrentTooltipAnchoringType == TooltipAnchoringType.RightEdgeOfTheScreenCenteredVertically )
                {
                    tooltipWindowBoxBounds.x = Game.Instance.ActualWidth - tooltipWindowBoxBounds.width;
                    tooltipWindowBoxBounds.y = ((int)Game.Instance.ActualHeight >> 1) - (tooltipWindowBoxBounds.height / 2f);
                }
            }
            // Emptied on every call that gets past the cutscene check, so tooltip lines must be
            // added again for each GUI call.
            this.NextToolTipText = "";
            if ( displayTooltip )
            {
                this.shouldDrawTooltip = true;
                this.haveActuallyDrawnTooltipSinceLastTimeItWasDecidedToDoSo = false;
            }
            
            //dumb reset of this every GUI frame, even ones without dialogs
            if ( Game.IsLastOnGUICallBeforeActualRepaint )
                this.DeltaTimeSinceLastRepaint = 0f;

            // The queued click runs only after all windows have been processed. It is cleared
            // right after, so it runs at most once.
            if ( this.queuedClickDelegate != null )
                queuedClickDelegate.Execute();
        }
        this.ClearQueuedDelegates();
    }
    /// <summary>
    /// Each window's UpdateNonSim runs except for windows hidden by a cutscene. The central message
    /// timer only counts down outside cutscenes, using the game's delta time, and clears the
    /// message once it reaches zero.
    /// </summary>
    public void UpdateNonSim()
    {
        bool isCutsceneActive = Game.Instance.GetIsCutsceneOrNarrativeActive();
        
        AbstractZenmevelWindow window;

        for ( int i = 0; i < AllWindows.Count; i++ ) //need continue to properly handle missing windows in a test build
        {
            window = AllWindows[ i ];

            if ( !window.ShowEvenDuringCutscene && isCutsceneActive )
                continue;

            window.UpdateNonSim();
        }

        if ( !isCutsceneActive )
        {
            if ( CentralScreenMessageRemainingSeconds > 0 )
            {
                CentralScreenMessageRemainingSeconds -= World.Instance.GetGameDeltaTime( false );
                if ( CentralScreenMessageRemainingSeconds <= 0 )
                {
                    CentralScreenMessageRemainingSeconds = 0;
                    CentralScreenMessageTotalSeconds = 0;
                    CentralScreenMessage = "";
                }
            }
        }
    }
    /// <summary>
    /// Draws in list order. Each window's pre-render hook runs before its visibility check, so it
    /// runs even for windows that are not shown, and it can stop the window from rendering.
    /// </summary>
    public void Render ( UnityRenderer R )
    {
        if ( Game.Instance.DisableGUI )
            return;

        bool isCutsceneActive = Game.Instance.GetIsCutsceneOrNarrativeActive();

        AbstractZenmevelWindow window;
        for ( int i = 0; i < AllWindows.Count; i++ ) //need continue to properly handle missing windows in a test build
        {
            window = AllWindows[ i ];

            if ( !window.ShowEvenDuringCutscene && isCutsceneActive )
                continue;

            if ( !window.SubclassAlwaysRunThisBeforeAnyRenderCall_MayDecideNotToRender() )
                continue;

            if ( window.ShouldBeDrawnNextGUIFrame )
                window.Render( R );
        }

        if ( !isCutsceneActive )
        {
            if ( CentralScreenMessageRemainingSeconds > 0 && CentralScreenMessageTotalSeconds > 0f )
            {
                // Alpha goes from 1 down to 0 over the message's lifetime. Example: 1.5 seconds
                // left of 3 gives half opacity for both the band and the text.
                float progress = CentralScreenMessageRemainingSeconds / CentralScreenMessageTotalSeconds;
                string text = CentralScreenMessage;
                ZenmevelSize Size = Game.Instance.renderer.MeasureSpriteText(text, CRAFTING_SUCCESSFUL_MESSAGE_FONT_TYPE, CRAFTING_SUCCESSFUL_MESSAGE_FONT_SIZE);
                ZenmevelRectangle textBox;
                // The text is centred horizontally at y 100. The black band starts 10 pixels off
                // the left edge, is 20 pixels wider than the screen, and is 20 pixels taller than
                // the text, centred on the text's vertical centre.
                textBox.X = (int)Game.Instance.ActualWidth >> 1;
                textBox.X = textBox.X - ( Size.Width >> 1 );
                textBox.Y = 100;
                textBox.Width = Size.Width;
                textBox.Height = Size.Height;

                ZenmevelRectangle blackBox;
                blackBox.X = -10;
                blackBox.Width = Game.Instance.ActualWidth - ( blackBox.X << 1 );
                blackBox.Height = textBox.Height + ZenmevelGUIManager.SCROLLBAR_HEIGHT;
                blackBox.Y = textBox.CenterY - ( blackBox.Height >> 1 );

                Game.Instance.renderer.DrawLineHorizontal(blackBox.Left, blackBox.Right, blackBox.CenterY, ZenmevelLineType.Normal, blackBox.Height >> 1, ColorMath.FromAlphaAndColor(ColorMath.Black, progress), DrawIn.ScreenUnits, DrawLayer.GUI_CentralScreenMessage);

                Game.Instance.renderer.DrawSpriteText(text, textBox.X, textBox.Y, CRAFTING_SUCCESSFUL_MESSAGE_FONT_SIZE, ColorMath.FromAlphaAndColor(ColorMath.White, progress), CRAFTING_SUCCESSFUL_MESSAGE_FONT_TYPE, DrawIn.ScreenUnits, DrawLayer.GUI_CentralScreenMessage);
            }

            if ( this.shouldDrawTooltip )
            {
                // The background extends 15 pixels beyond the text on the left and right and 10
                // pixels below it, and starts at the text's top.
                int newTopMargin = NECESSARY_SPACE_BETWEEN_WINDOWS;
                int newNeededBottomMarginToDrawTopMarginFully = NECESSARY_SPACE_BETWEEN_SCREEN_EDGE_AND_WINDOW;

                R.Draw9PartSprite(
                    Game.defButtonBlack,
                    Mathf.RoundToInt(this.tooltipWindowBoxBounds.x) - newTopMargin,
                    Mathf.RoundToInt(this.tooltipWindowBoxBounds.y),
                    Mathf.RoundToInt(this.tooltipWindowBoxBounds.width) + newTopMargin+ newTopMargin,
                    Mathf.RoundToInt(this.tooltipWindowBoxBounds.height) + newNeededBottomMarginToDrawTopMarginFully,
                    true,
                    DrawIn.ScreenUnits,
                    ColorMath.White,
                    DrawLayer.GUI_TooltipWindows
                    );

                // The text is drawn only when it holds something other than spaces, newlines and
                // tabs. The background has already been drawn either way.
                if ( this.CurrentToolTipText != null && this.CurrentToolTipText != "" && this.ContainsNonWhitespace( this.CurrentToolTipText ) )
                {

                    Game.Instance.renderer.DrawSpriteText(this.CurrentWrappedToolTipText, Mathf.RoundToInt(this.tooltipWindowBoxBounds.x), Mathf.RoundToInt(this.tooltipWindowBoxBounds.y), this.CurrentToolTipCharacterSize, this.CurrentToolTipColor, this.CurrentToolTipFont, DrawIn.ScreenUnits, DrawLayer.GUI_TooltipWindows);
                }
                this.haveActuallyDrawnTooltipSinceLastTimeItWasDecidedToDoSo = true;
            }
        }
    }
    /// <summary>
    /// Clears the message log, and resets and hides every window, including ones that
    /// HideAllWindows would leave open. Any open dropdown and active textbox are dropped as well.
    /// </summary>
    public void ReinitializeForNewGame()
    {
        LocalMessages.Clear();

        AbstractZenmevelWindow window;
        for ( int i = 0; i < AllWindows.Count; i++ ) //need continue to properly handle missing windows in a test build
        {
            window = AllWindows[ i ];

            window.ReinitializeForNewGame();
            window.ShouldBeDrawnNextGUIFrame = false;
        }
        CloseExpandedDropdownAndActiveTextbox();
    }
    /// <summary>
    /// True while any stored line still has IsNew set. AddLocalMessage sets IsNew on every line it
    /// adds.
    /// </summary>
    public bool HasNewMessage
    {
        get
        {
            TextLine line;
            for ( int i = 0; i < LocalMessages.Count; i++ )
            {
                line = LocalMessages[ i ];
                if ( line.IsNew )
                    return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Trims from the end (the oldest lines) while there are more than 200, and then inserts.
    /// Example: with 201 stored lines, one is removed and the new one added, leaving 201 with the
    /// new line at index 0.
    /// </summary>
    public void AddLocalMessage( TextLine MessageTextLine )
    {
        MessageTextLine.IsNew = true;
        while ( LocalMessages.Count > 200 )
            LocalMessages.RemoveAt( LocalMessages.Count - 1 );
        LocalMessages.Insert( 0, MessageTextLine );
    }
    /// <summary>
    /// Null or empty text is ignored. Other text is prefixed with the current time in grey and then
    /// switched to white markup before being stored in the list.
    /// </summary>
    public void AddLocalMessage( string MessageText, Color TextColor )
    {
        if ( MessageText == "" || MessageText == null )
            return;
        TextLine line = new TextLine("[#999999]" + Configuration.ToTimeWithSecondsString(DateTime.Now) + ":[#ffffff] " + MessageText, BitmapFontType.ZektonWhiteBoldForParagraphs, 14f, TextColor);
        this.AddLocalMessage( line );
    }
    /// <summary>
    /// Each overload replaces any click already queued, so only the last handler set before the end
    /// of DrawGUI runs.
    /// </summary>
    public void SetClickDelegateToBeCalled( ZenmevelButtonClickDelegate Delegate, bool WasRightClick )
    {
        this.ClearQueuedDelegates();
        queuedClickDelegate = new ZenmevelQueuedButtonClickDelegate( Delegate, WasRightClick );
    }
    public void SetClickDelegateToBeCalled<T>( ZenmevelButtonSetItemClicked<T> Delegate, T Item, bool IsDoubleClick, bool IsRightClick )
    {
        this.ClearQueuedDelegates();
        queuedClickDelegate = new ZenmevelQueuedButtonSetItemClickDelegate<T>( Delegate, Item, IsDoubleClick, IsRightClick );
    }
    public void SetClickDelegateToBeCalled<T>( ZenmevelCustomDrawItemClicked<T> Delegate, T Item, ZenmevelRectangle ScreenDrawRect, ZenmevelPoint ClickPoint, bool IsDoubleClick, bool IsRightClick )
    {
        this.ClearQueuedDelegates();
        queuedClickDelegate = new ZenmevelQueuedCustomDrawItemClickedDelegate<T>( Delegate, Item, ScreenDrawRect, ClickPoint, IsDoubleClick, IsRightClick );
    }
    public void SetClickDelegateToBeCalled<T>( ZenmevelSingleSelectSelectionChangedDelegate<T> Delegate, T Item )
    {
        this.ClearQueuedDelegates();
        queuedClickDelegate = new ZenmevelQueuedSingleSelectItemClickDelegate<T>( Delegate, Item );
    }
    private void ClearQueuedDelegates()
    {
        queuedClickDelegate = null;
    }
    /// <summary>
    /// Replaces any message already showing and restarts both the remaining and total time, so the
    /// fade starts again at full opacity.
    /// </summary>
    public void StartCentralScreenMessage( string Message, float SecondsToShow )
    {
        CentralScreenMessage = Message;
        CentralScreenMessageTotalSeconds = CentralScreenMessageRemainingSeconds = SecondsToShow;
    }
    
    /// <summary>
    /// Stays true for 500 ms after the last popup closes, which stops that same click or key from
    /// reaching the game. Example: a popup closed at time t still blocks at t + 0.3 s and not at t
    /// + 0.6 s. Each call while a popup is open moves the time mark forward.
    /// </summary>
    public bool GetShouldBlockInteractionWithGame()
    {
        bool isBlockingPopupOpen = ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame || Popup.Instance.ShouldBeDrawnNextGUIFrame || TriConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame;
        if ( isBlockingPopupOpen )
        {
            lastTimeShouldBlockInteractionWithGame = DateTime.Now;
            return true;
        }
        else if ( DateTime.Now.AddMilliseconds(-500) <= lastTimeShouldBlockInteractionWithGame )
                return true;

        return false;
    }
    /// <summary>
    /// True if interaction is blocked, a cutscene or narrative is active, or any of the listed
    /// windows is set to be drawn. The popup check comes first, so each call while a popup is open
    /// also refreshes its 500 ms grace period.
    /// </summary>
    public bool GetIsSimSuppressingWindowShowing()
    {
        if ( GetShouldBlockInteractionWithGame() )
            return true;
        if ( EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( SaveGameWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( EditInputBindingWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( AchievementsWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( LoadGameMenu.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( Game.Instance.GetIsCutsceneOrNarrativeActive() )
            return true;
        if ( ContractsOrPoliticalDealsWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( FlagshipCustomizationWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( CombatPracticeWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( LogbookWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( AdviserWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( FederationWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( NotificationHistoryWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( NodeSummaryWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( PoliticsWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( AlienBleatsWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( AliensWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( BribesWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( RaceRelationsWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( RaceAttitudeBarGraphWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( PostContractResultsWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( PopulationGraphWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( FleetGraphWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( TechnologyWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( InventoryWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( PlanetaryHealthGraphWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( ShipTypeDetailsWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( TipsWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( RacialPowerGridWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        if ( ArmadaManagementWindow.Instance.ShouldBeDrawnNextGUIFrame )
            return true;
        return false;
    }

    /// <summary>
    /// The single shared instance, created when the class is first used.
    /// </summary>
    public static ZenmevelGUIManager Instance = new ZenmevelGUIManager();
}
