using UnityEngine;

/// <summary>
/// Pretty much everything related to cleanly handling mouse input is done here. GUIs + centrally in Game.Update
/// </summary>
public class ZenmevelMouseInput
{
    //we update it from whatever method handles the input.
    public static readonly ZenmevelMouseInput Instance = new ZenmevelMouseInput();

    private ZenmevelMouseInput()
    {
    }

    public float SecondsSinceLastLeftClick;
    public bool IsLeftDoubleClick;
    public float SecondsSinceLastRightClick;
    public bool IsRightDoubleClick;

    /// <summary>
    /// Be careful with this when away from the OnGUI pass; generally speaking, it is not safe to use the Event.current object from main Update
    /// However, all of the raw data it holds is available through the main variables
    /// </summary>
    private Event OriginalEvent= null;
    /// <summary>
    /// Be careful with this when away from the OnGUI pass; it could contain data from the last mouse event to have happened during a loop like (Event.current != null)
    /// </summary>
    public EventType OriginalEventType = EventType.Ignore;
    /// <summary>
    /// Be careful with this when away from the OnGUI pass; it could contain data from the last mouse event to have happened during a loop like (Event.current != null)
    /// </summary>
    public Event ExtendedUseEvent
    {
        get
        {
            // Outside an OnGUI pass Event.current can be null. The stored copy of the last event
            // is returned, or a fresh Event if there is none, so callers never have to check for null.
            if ( Event.current == null )
                return this.extendedUseEvent ?? new Event();
            return Event.current; 
        }
    }
    private Event extendedUseEvent = null;
    private float lastClickTimerTime = 0f;

    /// <summary>
    /// Unlike OriginalEvent.button, this is always what you want; the corresponding button for the left action, the corresponding action for the right button, or the middle button
    /// </summary>
    public ClickType GetOriginalEventClickType()
    {
        // Any binding other than None for the left click button is treated as the buttons being
        // swapped. In that case, physical button 0 reports Right and button 1 reports Left.
        if ( Game.Instance.ActiveKeyBinds[(int) RawInputValue.LeftClickButton] != (ushort) KeyCode.None )
        {
            switch ( this.OriginalEvent.button )
            {
                case 0:
                    return ClickType.Right;
                case 1:
                    return ClickType.Left;
                case 2:
                    return ClickType.Middle;
            }
        }
        else
        {
            switch ( this.OriginalEvent.button )
            {
                case 0:
                    return ClickType.Left;
                case 1:
                    return ClickType.Right;
                case 2:
                    return ClickType.Middle;
            }
        }
        // Buttons other than 0 to 2 report Unrecognized.
        return ClickType.Unrecognized;
    }

	/// <summary>
	/// Always in SCREEN coordinates, counted from the top left of the game window
	/// </summary>
	public ZenmevelPoint ScreenPoint = ZenmevelPoint.Create( 0, 0 );
	/// <summary>
	/// Always in WORLD coordinates
	/// </summary>
	public ZenmevelPoint WorldPoint = ZenmevelPoint.Create( 0, 0 );

    public AbstractZenmevelWindow WindowIAmInside = null;

    /// <summary>
    /// Whether or not the mouse is considered to be overtop of the GUI
    /// </summary>
    public bool InsideGUIWindow = false;

    /// <summary>
    /// Whether or not the mouse is within the general window (but not necessarily within the GUI area)
    /// </summary>
    public bool InsideGameWindow = false;


    /// <summary>
    /// A mouse down event, *which has never been handled before*, which just landed on the world window if there were not a GUI
    /// </summary>
    public bool RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent = false;

    /// <summary>
    /// A mouse down event, *which has never been handled before*, which just landed on the world window if there were not a GUI
    /// </summary>
    public bool RawZoneOnly_IsUnhandledRightMouseDownFirstEvent = false;
    /// <summary>
    /// A mouse down event, *which has never been handled before*
    /// </summary>
    public bool IsUnhandledLeftMouseDownFirstEvent = false;
    /// <summary>
    /// A mouse down event, *which may or may not have been handled*
    /// </summary>
    public bool IsUnhandledLeftMouseDownOngoingEvent = false;
    /// <summary>
    /// A mouse down event, *which has never been handled before*
    /// </summary>
    public bool IsUnhandledRightMouseDownFirstEvent = false;
    /// <summary>
    /// A mouse down event, *which may or may not have been handled*
    /// </summary>
    public bool IsUnhandledRightMouseDownOngoingEvent = false;

    public bool IsMouseUpEvent = false;
    /// <summary>
    /// Not really courting these.
    /// </summary>
    public bool LeftBeingHeldDown = false;
    /// <summary>
    /// Not really courting these.
    /// </summary>
    public bool RightBeingHeldDown = false;
    /// <summary>
    /// Not really courting these.
    /// </summary>
    public bool MiddleBeingHeldDown = false;

    /// <summary>
    /// GUI only; call this instead of .current.Use() so that we don't get event spam messages in the log
    /// </summary>
    public void ConsumeMouseDownEvent()
    {
        this.ConsumeMouseDownEvent( true, true );
    }

    /// <summary>
    /// GUI only; call this instead of .current.Use() so that we don't get event spam messages in the log.
    /// This one gives more fine-tuned control over how it behaves.
    /// </summary>
    public void ConsumeMouseDownEvent( bool SetIsInsideGUIWindow, bool ConsumeOngoing )
    {
        if ( Event.current != null )
        {
            // Only a MouseDown is marked Used. Other event types pass through untouched.
            if ( Event.current.type == EventType.MouseDown )
                Event.current.type = EventType.Used;
        }
        // Clears the manager's copy as well, so code that checks InitialEventType later in the
        // same pass also sees the press as handled.
        if ( ZenmevelGUIManager.Instance.InitialEventType == EventType.MouseDown )
            ZenmevelGUIManager.Instance.InitialEventType = EventType.Used;
        if ( SetIsInsideGUIWindow )
            this.InsideGUIWindow = true;
        this.IsUnhandledLeftMouseDownFirstEvent = false;
        if ( !SetIsInsideGUIWindow )
        {
            this.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent = false;
            this.RawZoneOnly_IsUnhandledRightMouseDownFirstEvent = false;
        }
        if ( ConsumeOngoing )
            this.IsUnhandledLeftMouseDownOngoingEvent = false;
        this.IsUnhandledRightMouseDownFirstEvent = false;
        if ( ConsumeOngoing )
            this.IsUnhandledRightMouseDownOngoingEvent = false;
    }

    /// <summary>
    /// Unlike OriginalEvent.button, this is always what you want; the corresponding button for the left action, the corresponding action for the right button, or the middle button
    /// ONLY USE THIS DURING GUI UPDATES
    /// </summary>
    public ClickType ForGUI_GetClickType()
    {
        if ( Game.Instance.ActiveKeyBinds[(int) RawInputValue.LeftClickButton] != (ushort) KeyCode.None )
        {
            // Reads Event.current without a null check, so calling it outside OnGUI can throw.
            switch ( Event.current.button )
            {
                case 0:
                    return ClickType.Right;
                case 1:
                    return ClickType.Left;
                case 2:
                    return ClickType.Middle;
            }
        }
        else
        {
            switch ( Event.current.button )
            {
                case 0:
                    return ClickType.Left;
                case 1:
                    return ClickType.Right;
                case 2:
                    return ClickType.Middle;
            }
        }
        return ClickType.Unrecognized;
    }

    public void UpdateWorldPointFromScreenPoint()
    {
        this.WorldPoint = Game.Instance.PointFromCursor( this.ScreenPoint );
    }


	public void UpdateMouseLocationFromUpdate()
	{
		int ScreenX = Mathf.RoundToInt( Input.mousePosition.x );
		// Unity measures the mouse from the bottom of the screen. Subtracting from ActualHeight
		// gives a top-left origin, for example y=0 on a 768-high window becomes 768.
		int ScreenY = Game.Instance.ActualHeight - Mathf.RoundToInt( Input.mousePosition.y );

        switch ( Configuration.GetApplicationPlatform() )
        {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.OSXDashboardPlayer:
                // On the macOS platforms listed, a reading of exactly (0,0) is ignored and the
                // previous position is kept.
                if ( ScreenX == 0 && ScreenY == 0 )
                    return;
                break;
        }

		// A negative Y, above the window, keeps the previous Y.
		if ( ScreenY < 0 )
		    ScreenY = this.ScreenPoint.Y;

		this.ScreenPoint.X = ScreenX;
		this.ScreenPoint.Y = ScreenY;
		this.WorldPoint = Game.Instance.PointFromCursor( this.ScreenPoint );

		this.InsideGUIWindow = false;
		this.WindowIAmInside = null;
		if ( ZenmevelGUIManager.Instance.GetIsZenmevelPointWithinAShownWindow( this.ScreenPoint ) )
			this.InsideGUIWindow = true;

		this.InsideGameWindow = true;
		// The edges ActualWidth and ActualHeight still count as inside, because only values
		// greater than them are outside.
		if ( this.ScreenPoint.X < 0 || this.ScreenPoint.Y < 0 || this.ScreenPoint.X > Game.Instance.ActualWidth || this.ScreenPoint.Y > Game.Instance.ActualHeight )
		{
			this.InsideGameWindow = false;
			this.WindowIAmInside = null;
		}
	}


    /// <summary>
    /// ONLY CALL THIS FROM THE OnGUI! Not from the standard game update timer!
    /// </summary>
    public void UpdateMouseLocationFromGUI()
    {
        //assuming this is on the OnGUI call list
        this.OriginalEvent = new Event( Event.current );
        // Copies of the event are taken, so the code below keeps the original type even if
        // Event.current is marked Used during this pass.
        this.OriginalEventType = this.OriginalEvent.type;
        this.extendedUseEvent = new Event( Event.current );

        this.UpdateMouseLocationFromUpdate();

        // The click timers advance by the time since the last GUI event, so the several GUI
        // events of one frame add that frame's time only once.
        float clickTimerNow = Time.time;
        float clickTimerElapsed = clickTimerNow - this.lastClickTimerTime;
        this.lastClickTimerTime = clickTimerNow;
        this.SecondsSinceLastLeftClick += clickTimerElapsed;
        this.SecondsSinceLastRightClick += clickTimerElapsed;

        this.IsLeftDoubleClick = false;
        this.IsRightDoubleClick = false;
        // The first-event flags are cleared on every GUI event, so each is true for exactly one
        // event. The ongoing flags are cleared only on mouse up or when the event is consumed.
        this.IsUnhandledLeftMouseDownFirstEvent = false;
        this.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent = false;
        this.RawZoneOnly_IsUnhandledRightMouseDownFirstEvent = false;
        this.IsUnhandledRightMouseDownFirstEvent = false;
        this.IsMouseUpEvent = false;
        switch ( this.OriginalEventType )
        {
            case EventType.MouseDown:
                // These blocks check the physical button, ignoring any swap, while the held-down
                // flags below use the swap-aware click type.
                if ( this.OriginalEvent.button == 0 )
                {
                    this.IsUnhandledLeftMouseDownFirstEvent = true;
                    this.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent = true;
                    this.IsUnhandledLeftMouseDownOngoingEvent = true;
                    // A double click means the previous press was less than
                    // DoubleClickMilliseconds ago. For example, 250 ms gives 0.25 s. The timer is
                    // reset on every press, so a third quick press also counts as a double.
                    if ( this.SecondsSinceLastLeftClick < Game.Instance.GameSettings.DoubleClickMilliseconds / 1000f )
                        this.IsLeftDoubleClick = true;
                    this.SecondsSinceLastLeftClick = 0f;
                }
                if ( this.OriginalEvent.button == 1 )
                {
                    this.IsUnhandledRightMouseDownFirstEvent = true;
                    this.IsUnhandledRightMouseDownOngoingEvent = true;
                    this.RawZoneOnly_IsUnhandledRightMouseDownFirstEvent = true;
                    // The right button uses the DoubleTapMilliseconds setting, not
                    // DoubleClickMilliseconds.
                    if ( this.SecondsSinceLastRightClick < Game.Instance.GameSettings.DoubleTapMilliseconds / 1000f )
                        this.IsRightDoubleClick = true;
                    this.SecondsSinceLastRightClick = 0f;
                }
                switch ( ZenmevelMouseInput.Instance.ForGUI_GetClickType() )
                {
                    case ClickType.Left:
                        ZenmevelMouseInput.Instance.LeftBeingHeldDown = true;
                        break;
                    case ClickType.Right:
                        ZenmevelMouseInput.Instance.RightBeingHeldDown = true;
                        break;
                    case ClickType.Middle:
                        ZenmevelMouseInput.Instance.MiddleBeingHeldDown = true;
                        break;
                }
                break;
            case EventType.MouseUp:
                this.IsMouseUpEvent = true;
                if ( this.OriginalEvent.button == 0 )
                    this.IsUnhandledLeftMouseDownOngoingEvent = false;
                if ( this.OriginalEvent.button == 1 )
                    this.IsUnhandledRightMouseDownOngoingEvent = false;
                switch ( ZenmevelMouseInput.Instance.ForGUI_GetClickType() )
                {
                    case ClickType.Left:
                        ZenmevelMouseInput.Instance.LeftBeingHeldDown = false;
                        break;
                    case ClickType.Right:
                        ZenmevelMouseInput.Instance.RightBeingHeldDown = false;
                        break;
                    case ClickType.Middle:
                        ZenmevelMouseInput.Instance.MiddleBeingHeldDown = false;
                        break;
                }
                break;
        }
    }

    public override string ToString()
    {
        return "ScreenPoint: " + this.ScreenPoint + "\nWorldPoint: " + this.WorldPoint;
    }
}
