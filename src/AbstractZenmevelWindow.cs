using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every window the GUI manager draws. A window keeps its controls in the order they were
/// added, lays them out as they are added (rows, columns, vertical groups and unioned areas), draws
/// them through their own RenderNonGUI and Render methods, and takes the mouse clicks that land on
/// its box but on none of its controls.
/// Bounds is the window itself: a toolbar strip of ToolbarHeight at the top, then the controls,
/// whose childBounds are relative to the point just below the toolbar. windowBoxBounds is the box
/// drawn around it, WINDOW_BOX_PADDING larger on every side.
/// </summary>
public abstract class AbstractZenmevelWindow
{
    public const int WINDOW_BOX_PADDING = 12;
    public const int TOOLBAR_HEIGHT = 30;

    #region Flags set by the windows
    public bool AllowsDragging = true;
    /// <summary>
    /// Closed by ZenmevelGUIManager.HideAllWindows unless that is forced.
    /// </summary>
    public bool CanBeAutoClosed = true;
    public bool IsPaletteStyleWindow = false;
    public bool IsTooltipStyleWindow = false;
    public bool IsInterruptWindow = false;
    public bool IsPopupAndShouldPreventOtherInput = false;
    public bool AllowsKeyboardNavigation = false;
    public bool AllowsTitleScreenWindowOpeningButtons = false;
    public bool AllowsSettingsButton = false;
    public bool SuppressesGameHUD = false;
    public bool ShowEvenDuringCutscene = false;
    public bool ShowsEvenWhenHasInterruptWindow = false;
    /// <summary>
    /// Other windows (the main menu) ignore this one when deciding whether they are covered.
    /// </summary>
    public bool DoesNotImpactOtherWindows = false;
    public bool ShouldConsumeMouseClicksWithinThemBeforeGameDoes = true;
    /// <summary>
    /// False makes the window ignore the mouse entirely: it can be neither dragged nor clicked.
    /// </summary>
    public bool CanReceiveMouseInput = true;
    public bool ShouldDrawUnderlyingBox = true;
    /// <summary>
    /// Darkens the whole screen behind the window.
    /// </summary>
    public bool ShouldDrawUnderlyingDarkness = false;
    /// <summary>
    /// Set by menus whose background (the menu scenery) is drawn by the game around them.
    /// </summary>
    public bool IsWindowBackgroundDrawn = false;
    /// <summary>
    /// Index into Game.LightStarfieldMenus drawn behind a blocking window; negative when the window
    /// draws its own background.
    /// </summary>
    public int DrawLightBackgroundIndex = -1;
    public DrawLayer DrawLayer = DrawLayer.GUI_MainWindowsUnsorted;
    /// <summary>
    /// The box style; null uses Game.defPanel.
    /// </summary>
    public Sprite9PartMeshDefinition OverrideBackgroundStyle = null;
    public string ToolbarText = "";
    public BitmapFontType ToolbarTextFont = BitmapFontType.EarthADGradient;
    public float ToolbarTextCharacterSize = 16f;
    /// <summary>
    /// Opacity of the window, 0 to 1. It rises at FadeInSpeed per second while the window shows;
    /// with a FadeInSpeed of 0 the window never fades.
    /// </summary>
    public float FadeInAmount = 1f;
    public float FadeInSpeed = 0f;
    public WindowKeyNavigationMap KeyboardNavigationMap = null;
    #endregion

    #region State
    public bool HasInitialized = false;
    public bool NeedsPreShow = false;
    public bool ContainsTextbox = false;
    public bool ContainsDropdown = false;
    public bool WasDrawnLastNonInterruptRepaint = false;
    public Rect windowBoxBounds = new Rect( 0, 0, 0, 0 );

    private Rect bounds = new Rect( 0, 0, 0, 0 );
    public Rect Bounds
    {
        get { return this.bounds; }
    }

    /// <summary>
    /// Every control of the window, in the order added; drawn in this order.
    /// </summary>
    protected readonly List<AbstractZenmevelControl> Controls = new List<AbstractZenmevelControl>();

    private bool shouldBeDrawnNextGUIFrame = false;
    private bool renderedSinceLastUpdate = false;
    private bool isBeingDragged = false;
    private Vector2 dragOffset = Vector2.zero;
    #endregion

    #region Layout state
    private float layoutSectionTop = 0;
    private float layoutSectionLeft = 0;
    private float layoutSectionMaxY = 0;
    private float layoutColumnX = 0;
    private float layoutColumnMaxX = 0;
    private float layoutNextY = 0;

    private bool layoutIsInRow = false;
    private float layoutRowY = 0;
    private float layoutRowNextX = 0;
    private float layoutRowMaxHeight = 0;

    private bool layoutIsInVerticalGroup = false;
    private float layoutGroupX = 0;
    private float layoutGroupNextY = 0;
    private float layoutGroupMaxWidth = 0;

    private bool layoutIsInUnionedArea = false;
    private float layoutUnionTop = 0;
    private float layoutUnionLeft = 0;
    private float layoutUnionMaxY = 0;
    private float layoutUnionMaxX = 0;
    #endregion

    protected AbstractZenmevelWindow()
    {
        ZenmevelGUIManager.Instance.AllWindows.Add( this );
    }

    /// <summary>
    /// Showing a window (false to true) makes it run PreShow before it is next drawn; hiding it
    /// closes a dropdown or text box of its own.
    /// </summary>
    public bool ShouldBeDrawnNextGUIFrame
    {
        get { return this.shouldBeDrawnNextGUIFrame; }
        set
        {
            if ( this.shouldBeDrawnNextGUIFrame == value )
                return;
            this.shouldBeDrawnNextGUIFrame = value;
            if ( value )
            {
                this.NeedsPreShow = true;
                // Palette and tooltip windows come and go on their own, so only real windows delay
                // the Cancel key.
                if ( !this.IsPaletteStyleWindow && !this.IsTooltipStyleWindow )
                    Game.Instance.LastTimeWindowOpened = DateTime.Now;
            }
            else
            {
                this.isBeingDragged = false;
                ZenmevelGUIManager manager = ZenmevelGUIManager.Instance;
                if ( ( manager.ExpandedDropdown != null && manager.ExpandedDropdown.LastDrawnInWindow == this ) ||
                     ( manager.ActiveTextbox != null && manager.ActiveTextbox.LastDrawnInWindow == this ) )
                    manager.CloseExpandedDropdownAndActiveTextbox();
            }
        }
    }

    public int ToolbarHeight
    {
        get { return string.IsNullOrEmpty( this.ToolbarText ) ? 0 : TOOLBAR_HEIGHT; }
    }

    #region Subclass hooks
    protected abstract void SubclassReinitializeForNewGame();
    /// <summary>
    /// Adds the controls; runs once, before the window is first drawn.
    /// </summary>
    protected abstract void SubclassInit();
    /// <summary>
    /// Runs each time the window is shown, after SubclassInit.
    /// </summary>
    protected virtual void SubclassPreShow()
    {
    }
    /// <summary>
    /// Runs once per drawn frame before the window is drawn: the place for positioning. Returning
    /// false skips the drawing of this frame.
    /// </summary>
    protected virtual bool SubclassPreRender()
    {
        return true;
    }
    protected virtual void SubclassCustomRender( UnityRenderer R )
    {
    }
    protected virtual void SubclassPostRender()
    {
    }
    public virtual void SubclassUpdateNonSim( bool ShouldBeDrawnNextGUIFrame )
    {
    }
    /// <summary>
    /// Offered each key bind before the keyboard navigation map; returning true consumes it.
    /// </summary>
    protected virtual bool CustomHandleKeyboard( KeyBind Bind )
    {
        return false;
    }
    /// <summary>
    /// Called by the GUI manager on the windows that decide their own visibility, once per repaint.
    /// </summary>
    public virtual void PerformPreGUILogic()
    {
    }
    /// <summary>
    /// Extra drawing the game asks of every shown window while a blocking window is open.
    /// </summary>
    public virtual void DoNonGUIRenderStuff( UnityRenderer R )
    {
    }
    /// <summary>
    /// Draws the background of a blocking window; the result says whether the light background
    /// goes on fading in.
    /// </summary>
    public virtual bool DoBlockingWindowNonGUIRenderLogic( UnityRenderer R )
    {
        return false;
    }
    public virtual bool GetShouldSuppressBoundingBox()
    {
        return false;
    }
    #endregion

    #region Lifecycle
    public void Init()
    {
        if ( this.HasInitialized )
            return;
        // Marked first, so a SubclassInit that shows the window does not start a second Init.
        this.HasInitialized = true;
        this.SubclassInit();
    }

    public void PreShow()
    {
        if ( !this.HasInitialized )
            this.Init();
        this.NeedsPreShow = false;
        for ( int i = 0; i < this.Controls.Count; i++ )
            this.Controls[i].OnPreShow();
        this.SubclassPreShow();
    }

    public void ReinitializeForNewGame()
    {
        this.isBeingDragged = false;
        this.SubclassReinitializeForNewGame();
    }

    /// <summary>
    /// Called every game update for every window; moves the fade-in along.
    /// </summary>
    public void UpdateNonSim()
    {
        if ( this.FadeInSpeed > 0f )
        {
            if ( this.ShouldBeDrawnNextGUIFrame || this.renderedSinceLastUpdate )
            {
                if ( this.FadeInAmount < 1f )
                {
                    this.FadeInAmount += this.FadeInSpeed * World.Instance.GetGameDeltaTime( false );
                    if ( this.FadeInAmount > 1f )
                        this.FadeInAmount = 1f;
                }
            }
            else
                this.FadeInAmount = 0f;
        }
        this.renderedSinceLastUpdate = false;
        this.SubclassUpdateNonSim( this.ShouldBeDrawnNextGUIFrame );
    }

    /// <summary>
    /// Runs before the window is drawn each frame: completes PreShow and Init when due, then asks
    /// the window whether to draw. False for a hidden window.
    /// </summary>
    public bool SubclassAlwaysRunThisBeforeAnyRenderCall_MayDecideNotToRender()
    {
        if ( !this.ShouldBeDrawnNextGUIFrame )
            return false;
        if ( this.NeedsPreShow )
            this.PreShow();
        if ( !this.HasInitialized )
            this.Init();
        if ( !this.ShouldBeDrawnNextGUIFrame )
            return false;
        return this.SubclassPreRender();
    }
    #endregion

    #region Rendering
    /// <summary>
    /// The area the controls' childBounds are relative to.
    /// </summary>
    private Rect GetContentBounds()
    {
        return new Rect( this.bounds.x, this.bounds.y + this.ToolbarHeight, this.bounds.width, this.bounds.height - this.ToolbarHeight );
    }

    private void UpdateWindowBoxBounds()
    {
        this.windowBoxBounds = new Rect( this.bounds.x - WINDOW_BOX_PADDING, this.bounds.y - WINDOW_BOX_PADDING,
            this.bounds.width + WINDOW_BOX_PADDING + WINDOW_BOX_PADDING, this.bounds.height + WINDOW_BOX_PADDING + WINDOW_BOX_PADDING );
    }

    /// <summary>
    /// The drawing pass: the box, the toolbar text and every visible control, in the order added.
    /// The window registers for mouse input in its layer, behind its controls.
    /// </summary>
    public void Render( UnityRenderer R )
    {
        this.renderedSinceLastUpdate = true;
        this.UpdateWindowBoxBounds();

        Color drawColor = ColorMath.FromAlphaAndColor( ColorMath.White, this.FadeInAmount );
        DelayedRenderer.RegisterControlForInputInLayer( this.DrawLayer, this );

        if ( this.ShouldDrawUnderlyingDarkness )
            R.Draw9PartSprite( Game.defPanelDarkness, 0, 0, Game.Instance.ActualWidth, Game.Instance.ActualHeight, false, DrawIn.ScreenUnits, drawColor, this.DrawLayer );

        if ( this.ShouldDrawUnderlyingBox )
        {
            Sprite9PartMeshDefinition style = this.OverrideBackgroundStyle != null ? this.OverrideBackgroundStyle : Game.defPanel;
            R.Draw9PartSprite( style, Mathf.RoundToInt( this.windowBoxBounds.x ), Mathf.RoundToInt( this.windowBoxBounds.y ),
                Mathf.RoundToInt( this.windowBoxBounds.width ), Mathf.RoundToInt( this.windowBoxBounds.height ), true, DrawIn.ScreenUnits, drawColor, this.DrawLayer );
        }

        if ( !string.IsNullOrEmpty( this.ToolbarText ) )
            R.DrawSpriteText( this.ToolbarText, Mathf.RoundToInt( this.bounds.x ), Mathf.RoundToInt( this.bounds.y ), this.ToolbarTextCharacterSize,
                ColorMath.MenuTextColor * drawColor, this.ToolbarTextFont, DrawIn.ScreenUnits, this.DrawLayer );

        Rect contentBounds = this.GetContentBounds();
        Vector3 mousePosition = new Vector3( ZenmevelMouseInput.Instance.ScreenPoint.X, ZenmevelMouseInput.Instance.ScreenPoint.Y, 0 );
        AbstractZenmevelControl control;
        for ( int i = 0; i < this.Controls.Count; i++ )
        {
            control = this.Controls[i];
            if ( !control.IsVisible )
                continue;
            control.LastDrawnInWindow = this;
            control.RenderNonGUI( R, this.DrawLayer, drawColor, contentBounds, Vector2.zero, mousePosition );
        }

        this.SubclassCustomRender( R );
        this.SubclassPostRender();
    }

    /// <summary>
    /// The OnGUI pass: controls that use Unity's own GUI (text boxes) draw here.
    /// </summary>
    public void Render( Vector3 MousePositionFromTopLeft )
    {
        Rect contentBounds = this.GetContentBounds();
        AbstractZenmevelControl control;
        for ( int i = 0; i < this.Controls.Count; i++ )
        {
            control = this.Controls[i];
            if ( !control.IsVisible )
                continue;
            control.LastDrawnInWindow = this;
            control.Render( contentBounds, Vector2.zero, MousePositionFromTopLeft );
        }

        if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.Repaint && !ZenmevelGUIManager.Instance.GetHasOpenInterruptWindow() )
            this.WasDrawnLastNonInterruptRepaint = true;
    }
    #endregion

    #region Input
    /// <summary>
    /// Mouse input that none of the window's controls took: a press on the box starts a drag
    /// (when allowed) and is consumed so the game beneath does not get it.
    /// </summary>
    public void OnInput( Vector3 MousePositionFromTopLeft )
    {
        if ( !this.ShouldBeDrawnNextGUIFrame || !this.CanReceiveMouseInput )
            return;

        Event currentEvent = ZenmevelMouseInput.Instance.ExtendedUseEvent;
        if ( this.isBeingDragged )
        {
            if ( currentEvent.type == EventType.MouseUp )
                this.isBeingDragged = false;
            else if ( currentEvent.type == EventType.MouseDrag )
                this.SetPosition( MousePositionFromTopLeft.x - this.dragOffset.x, MousePositionFromTopLeft.y - this.dragOffset.y );
            return;
        }

        if ( !currentEvent.isMouse || currentEvent.type != EventType.MouseDown || !this.windowBoxBounds.Contains( MousePositionFromTopLeft ) )
            return;

        if ( this.AllowsDragging && ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Left )
        {
            this.isBeingDragged = true;
            this.dragOffset = new Vector2( MousePositionFromTopLeft.x - this.bounds.x, MousePositionFromTopLeft.y - this.bounds.y );
        }
        if ( this.ShouldConsumeMouseClicksWithinThemBeforeGameDoes )
            ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
    }

    /// <summary>
    /// Offers the mouse wheel to the controls; true when one of them scrolled.
    /// </summary>
    public bool TryHandleMouseWheelInternal( float MouseWheelDelta )
    {
        Vector2 mousePosition = ZenmevelMouseInput.Instance.ScreenPoint.ToVector2();
        AbstractZenmevelControl control;
        for ( int i = 0; i < this.Controls.Count; i++ )
        {
            control = this.Controls[i];
            if ( !control.IsVisible )
                continue;
            if ( control.HandleMouseWheel( MouseWheelDelta, mousePosition ) )
                return true;
        }
        return false;
    }

    /// <summary>
    /// A key bind aimed at this window: first the window's own handling, then the keyboard
    /// navigation map (the viewport keys move the selection, confirm presses the selected
    /// control). True when the bind was used.
    /// </summary>
    public bool HandleKeyboardNavigation( KeyBind Bind )
    {
        if ( !this.HasInitialized )
            return false;
        if ( this.CustomHandleKeyboard( Bind ) )
            return true;
        if ( !this.AllowsKeyboardNavigation || this.KeyboardNavigationMap == null )
            return false;
        switch ( Bind )
        {
            case KeyBind.Ingame_MoveViewportLeft:
                return this.KeyboardNavigationMap.MoveLeft();
            case KeyBind.Ingame_MoveViewportRight:
                return this.KeyboardNavigationMap.MoveRight();
            case KeyBind.Ingame_MoveViewportUp:
                return this.KeyboardNavigationMap.MoveUp();
            case KeyBind.Ingame_MoveViewportDown:
                return this.KeyboardNavigationMap.MoveDown();
            case KeyBind.Ingame_ConfirmOrAction:
                {
                    AbstractZenmevelControl control = this.KeyboardNavigationMap.GetCurrentControl();
                    if ( control == null )
                        return false;
                    ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = control;
                    return true;
                }
        }
        return false;
    }

    /// <summary>
    /// A key pressed while the GUI has the event. For the window taking keyboard input, the
    /// keyboard bindings of that key (with their modifiers held) are handled as key binds; each
    /// bind is handled once, whether it arrives here or through InputBindings.CheckKeys.
    /// </summary>
    public void HandleKeyDown( KeyCode Key, EventModifiers Modifiers )
    {
        if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type != EventType.KeyDown )
            return;
        if ( ZenmevelGUIManager.Instance.WindowTakingKeyboardInput != this )
            return;
        // Keys typed into a text box are text, not commands.
        if ( ZenmevelGUIManager.Instance.ActiveTextbox != null )
            return;
        if ( Game.Instance.GameSettings == null || Game.Instance.GameSettings.Bindings == null )
            return;

        foreach ( KeyValuePair<KeyBind, InputBindings.InputKeyBinding> kvp in Game.Instance.GameSettings.Bindings.Bindings )
        {
            InputBindings.InputKeyBinding binding = kvp.Value;
            if ( binding == null )
                continue;
            if ( binding.KeyboardKey1 != Key && binding.KeyboardKey2 != Key )
                continue;
            if ( !InputBindings.GetIsModifierHeld( binding.KeyboardModifierKey1, Modifiers ) || !InputBindings.GetIsModifierHeld( binding.KeyboardModifierKey2, Modifiers ) )
                continue;
            if ( Game.Instance.KeyBindsActivatedByGUIAliasLastFrame.Contains( kvp.Key ) || InputBindings.CheckKeys_keyboardBindingsToFire.Contains( kvp.Key ) )
                continue;
            Game.Instance.KeyBindsActivatedByGUIAliasLastFrame.Add( kvp.Key );
            if ( this.HandleKeyboardNavigation( kvp.Key ) )
                return;
        }
    }

    /// <summary>
    /// Makes this window the one taking keyboard input until the GUI manager next decides it.
    /// </summary>
    public void SetFocus()
    {
        ZenmevelGUIManager.Instance.WindowTakingKeyboardInput = this;
    }
    #endregion

    #region Position and size
    public void SetX( int X )
    {
        this.bounds.x = X;
        this.UpdateWindowBoxBounds();
    }
    public void SetY( int Y )
    {
        this.bounds.y = Y;
        this.UpdateWindowBoxBounds();
    }
    public void SetPosition( float X, float Y )
    {
        this.SetX( Mathf.RoundToInt( X ) );
        this.SetY( Mathf.RoundToInt( Y ) );
    }
    public void SetWidth( int Width )
    {
        this.bounds.width = Width;
        this.UpdateWindowBoxBounds();
    }
    public void SetHeight( int Height )
    {
        this.bounds.height = Height;
        this.UpdateWindowBoxBounds();
    }

    public void SetSize( int Width, int Height )
    {
        this.bounds.width = Width;
        this.bounds.height = Height;
        this.UpdateWindowBoxBounds();
    }

    public void SetFromControls()
    {
        this.SetFromControls( 0, 0, false );
    }
    /// <summary>
    /// Sizes the window to reach the right and bottom edges of its controls, plus the padding;
    /// with OnlyVisibleControls, hidden controls do not count.
    /// </summary>
    public void SetFromControls( int PaddingX, int PaddingY, bool OnlyVisibleControls )
    {
        float maxX = 0;
        float maxY = 0;
        AbstractZenmevelControl control;
        for ( int i = 0; i < this.Controls.Count; i++ )
        {
            control = this.Controls[i];
            if ( OnlyVisibleControls && !control.IsVisible )
                continue;
            if ( control.childBounds.xMax > maxX )
                maxX = control.childBounds.xMax;
            if ( control.childBounds.yMax > maxY )
                maxY = control.childBounds.yMax;
        }
        if ( !string.IsNullOrEmpty( this.ToolbarText ) )
        {
            int toolbarTextWidth = Game.Instance.renderer.MeasureSpriteText( this.ToolbarText, this.ToolbarTextFont, this.ToolbarTextCharacterSize ).Width;
            if ( toolbarTextWidth > maxX )
                maxX = toolbarTextWidth;
        }
        this.bounds.width = Mathf.CeilToInt( maxX ) + PaddingX;
        this.bounds.height = this.ToolbarHeight + Mathf.CeilToInt( maxY ) + PaddingY;
        this.UpdateWindowBoxBounds();
    }

    public void CenterWindow()
    {
        this.SetX( Mathf.RoundToInt( ( Game.Instance.ActualWidth - this.bounds.width ) / 2f ) );
        this.SetY( Mathf.RoundToInt( ( Game.Instance.ActualHeight - this.bounds.height ) / 2f ) );
    }
    /// <summary>
    /// Puts the box's right edge OffsetX from the screen's right and its top OffsetY from the top.
    /// </summary>
    public void CenterTopRightWindow( int OffsetX, int OffsetY )
    {
        this.SetX( Mathf.RoundToInt( Game.Instance.ActualWidth - OffsetX - WINDOW_BOX_PADDING - this.bounds.width ) );
        this.SetY( OffsetY + WINDOW_BOX_PADDING );
    }
    /// <summary>
    /// Puts the box's left edge OffsetX from the screen's left, centred vertically.
    /// </summary>
    public void CenterLeftWindow( int OffsetX )
    {
        this.SetX( OffsetX + WINDOW_BOX_PADDING );
        this.SetY( Mathf.RoundToInt( ( Game.Instance.ActualHeight - this.bounds.height ) / 2f ) );
    }
    /// <summary>
    /// Puts the box's left edge OffsetX from the screen's left and its bottom OffsetY from the
    /// bottom.
    /// </summary>
    public void CenterBottomLeftWindow( int OffsetX, int OffsetY )
    {
        this.SetX( OffsetX + WINDOW_BOX_PADDING );
        this.SetY( Mathf.RoundToInt( Game.Instance.ActualHeight - OffsetY - WINDOW_BOX_PADDING - this.bounds.height ) );
    }
    #endregion

    #region Layout
    /// <summary>
    /// Places a new control at the layout's next spot and advances the layout past it.
    /// </summary>
    private void PlaceNextControl( AbstractZenmevelControl Control )
    {
        float width = Control.childBounds.width;
        float height = Control.childBounds.height;
        float x, y;
        if ( this.layoutIsInVerticalGroup )
        {
            x = this.layoutGroupX;
            y = this.layoutGroupNextY;
            this.layoutGroupNextY += height;
            if ( width > this.layoutGroupMaxWidth )
                this.layoutGroupMaxWidth = width;
        }
        else if ( this.layoutIsInRow )
        {
            x = this.layoutRowNextX;
            y = this.layoutRowY;
            this.layoutRowNextX += width;
            if ( height > this.layoutRowMaxHeight )
                this.layoutRowMaxHeight = height;
        }
        else
        {
            x = this.layoutColumnX;
            y = this.layoutNextY;
            this.layoutNextY += height;
        }
        Control.childBounds.x = x;
        Control.childBounds.y = y;
        if ( x + width > this.layoutColumnMaxX )
            this.layoutColumnMaxX = x + width;
        if ( y + height > this.layoutSectionMaxY )
            this.layoutSectionMaxY = y + height;
    }

    private T AddControl<T>( T Control, float Width, float Height ) where T : AbstractZenmevelControl
    {
        Control.childBounds = new Rect( 0, 0, Width, Height );
        this.PlaceNextControl( Control );
        this.Controls.Add( Control );
        return Control;
    }

    /// <summary>
    /// Controls added until EndRow go left to right; the row is as tall as its tallest control.
    /// </summary>
    public void BeginRow()
    {
        if ( this.layoutIsInRow )
            this.EndRow();
        this.layoutIsInRow = true;
        this.layoutRowY = this.layoutNextY;
        this.layoutRowNextX = this.layoutColumnX;
        this.layoutRowMaxHeight = 0;
    }
    public void EndRow()
    {
        if ( this.layoutIsInVerticalGroup )
            this.EndVerticalGroupWithinRow();
        if ( !this.layoutIsInRow )
            return;
        this.layoutIsInRow = false;
        this.layoutNextY = this.layoutRowY + this.layoutRowMaxHeight;
    }
    /// <summary>
    /// Controls added until EndVerticalGroupWithinRow stack downwards, taking one place in the row.
    /// </summary>
    public void BeginVerticalGroupWithinRow()
    {
        if ( !this.layoutIsInRow )
            this.BeginRow();
        this.layoutIsInVerticalGroup = true;
        this.layoutGroupX = this.layoutRowNextX;
        this.layoutGroupNextY = this.layoutRowY;
        this.layoutGroupMaxWidth = 0;
    }
    public void EndVerticalGroupWithinRow()
    {
        if ( !this.layoutIsInVerticalGroup )
            return;
        this.layoutIsInVerticalGroup = false;
        this.layoutRowNextX = this.layoutGroupX + this.layoutGroupMaxWidth;
        if ( this.layoutGroupNextY - this.layoutRowY > this.layoutRowMaxHeight )
            this.layoutRowMaxHeight = this.layoutGroupNextY - this.layoutRowY;
    }
    /// <summary>
    /// The next controls start a new column at the top of the current section, right of the
    /// widest control so far.
    /// </summary>
    public void EndLayoutColumnAndStartAnother()
    {
        this.EndRow();
        this.layoutColumnX = this.layoutColumnMaxX;
        this.layoutNextY = this.layoutSectionTop;
    }
    /// <summary>
    /// The next controls start at the left, below everything of the current section.
    /// </summary>
    public void EndLayoutHorizontalSectionAndStartAnother()
    {
        this.EndRow();
        this.layoutSectionTop = this.layoutSectionMaxY;
        this.layoutNextY = this.layoutSectionTop;
        this.layoutColumnX = this.layoutSectionLeft;
        this.layoutColumnMaxX = this.layoutColumnX;
    }
    /// <summary>
    /// A unioned area holds alternate contents (such as tabs) that all start at the same spot;
    /// after EndUnionedArea the layout goes on below the tallest of them.
    /// </summary>
    public void BeginUnionedArea()
    {
        this.EndRow();
        this.layoutIsInUnionedArea = true;
        this.layoutUnionTop = this.layoutNextY;
        this.layoutUnionLeft = this.layoutColumnX;
        this.layoutUnionMaxY = this.layoutNextY;
        this.layoutUnionMaxX = this.layoutColumnX;
        this.layoutSectionTop = this.layoutUnionTop;
        this.layoutSectionLeft = this.layoutUnionLeft;
        this.layoutSectionMaxY = this.layoutUnionTop;
        this.layoutColumnMaxX = this.layoutColumnX;
    }
    public void StartNewAlternateContentForUnionedArea()
    {
        this.EndRow();
        if ( !this.layoutIsInUnionedArea )
            return;
        this.RecordUnionedAreaExtents();
        this.layoutNextY = this.layoutUnionTop;
        this.layoutColumnX = this.layoutUnionLeft;
        this.layoutColumnMaxX = this.layoutUnionLeft;
        this.layoutSectionTop = this.layoutUnionTop;
        this.layoutSectionMaxY = this.layoutUnionTop;
    }
    public void EndUnionedArea()
    {
        this.EndRow();
        if ( !this.layoutIsInUnionedArea )
            return;
        this.RecordUnionedAreaExtents();
        this.layoutIsInUnionedArea = false;
        this.layoutNextY = this.layoutUnionMaxY;
        this.layoutColumnX = this.layoutUnionLeft;
        this.layoutColumnMaxX = this.layoutUnionMaxX;
        this.layoutSectionLeft = this.layoutUnionLeft;
        this.layoutSectionTop = this.layoutUnionTop;
        this.layoutSectionMaxY = this.layoutUnionMaxY;
    }
    private void RecordUnionedAreaExtents()
    {
        if ( this.layoutSectionMaxY > this.layoutUnionMaxY )
            this.layoutUnionMaxY = this.layoutSectionMaxY;
        if ( this.layoutNextY > this.layoutUnionMaxY )
            this.layoutUnionMaxY = this.layoutNextY;
        if ( this.layoutColumnMaxX > this.layoutUnionMaxX )
            this.layoutUnionMaxX = this.layoutColumnMaxX;
    }
    /// <summary>
    /// The next controls start no higher than Y.
    /// </summary>
    public void KerningAdjustNextRowOfControlsYMin( int Y )
    {
        if ( this.layoutNextY < Y )
            this.layoutNextY = Y;
    }
    /// <summary>
    /// Removes every control and starts the layout again at the top left.
    /// </summary>
    public void ClearAndResetWindowContent()
    {
        ZenmevelGUIManager manager = ZenmevelGUIManager.Instance;
        if ( ( manager.ExpandedDropdown != null && this.Controls.Contains( manager.ExpandedDropdown ) ) ||
             ( manager.ActiveTextbox != null && this.Controls.Contains( manager.ActiveTextbox ) ) )
            manager.CloseExpandedDropdownAndActiveTextbox();
        this.Controls.Clear();
        this.ContainsTextbox = false;
        this.ContainsDropdown = false;

        this.layoutSectionTop = 0;
        this.layoutSectionLeft = 0;
        this.layoutSectionMaxY = 0;
        this.layoutColumnX = 0;
        this.layoutColumnMaxX = 0;
        this.layoutNextY = 0;
        this.layoutIsInRow = false;
        this.layoutIsInVerticalGroup = false;
        this.layoutIsInUnionedArea = false;
    }
    #endregion

    #region Adding controls
    public ZenmevelLabel AddLabel( float Width, float Height, string Text )
    {
        ZenmevelLabel label = new ZenmevelLabel();
        label.SetText( Text );
        return this.AddControl( label, Width, Height );
    }
    public ZenmevelLabel AddLabel( float Width, float Height, string Text, BitmapFontType FontType, float CharacterSize )
    {
        ZenmevelLabel label = new ZenmevelLabel();
        label.SetText( Text, FontType, CharacterSize );
        return this.AddControl( label, Width, Height );
    }
    public ZenmevelLabel AddLabel( float Width, float Height, string Text, BitmapFontType FontType, float CharacterSize, bool CenterHorizontally )
    {
        ZenmevelLabel label = this.AddLabel( Width, Height, Text, FontType, CharacterSize );
        label.CenterHorizontally = CenterHorizontally;
        return label;
    }
    /// <summary>
    /// A label exactly as wide as its text, which is not wrapped.
    /// </summary>
    public ZenmevelLabel AddAutosizedOneLineLabel( float Height, string Text, BitmapFontType FontType, float CharacterSize )
    {
        int width = Game.Instance.renderer.MeasureSpriteText( Text, FontType, CharacterSize ).Width;
        ZenmevelLabel label = this.AddLabel( width, Height, Text, FontType, CharacterSize );
        label.AllowedOverflowWidthBuffer = 0;
        return label;
    }

    public ZenmevelButton AddButton( float Width, float Height, string Text, ZenmevelButtonClickDelegate ClickDelegate )
    {
        ZenmevelButton button = new ZenmevelButton();
        button.SetText( Text );
        button.SetClickDelegate( ClickDelegate );
        return this.AddControl( button, Width, Height );
    }
    public ZenmevelButton AddButton( float Width, float Height, string Text, BitmapFontType FontType, ZenmevelButtonClickDelegate ClickDelegate )
    {
        ZenmevelButton button = this.AddButton( Width, Height, Text, ClickDelegate );
        button.SetFont( FontType, button.CharacterSize );
        return button;
    }

    public ZenmevelToggle AddToggle( float Width, float Height, string LabelText )
    {
        ZenmevelToggle toggle = new ZenmevelToggle();
        toggle.SetLabelText( LabelText );
        return this.AddControl( toggle, Width, Height );
    }
    public ZenmevelToggle AddToggle( float Width, float Height, string LabelText, ZenmevelToggleChangedDelegate ChangedDelegate )
    {
        ZenmevelToggle toggle = this.AddToggle( Width, Height, LabelText );
        toggle.SetChangedDelegate( ChangedDelegate );
        return toggle;
    }

    public ZenmevelTextbox AddTextbox( float Width, float Height, string Text )
    {
        ZenmevelTextbox textbox = new ZenmevelTextbox();
        textbox.SetText( Text );
        this.ContainsTextbox = true;
        return this.AddControl( textbox, Width, Height );
    }

    public ZenmevelSingleSelectDropdown<T> AddSingleSelect<T>( float Width, float Height, IEnumerable<T> Items )
    {
        return this.AddSingleSelect<T>( Width, Height, Items, null, null );
    }
    public ZenmevelSingleSelectDropdown<T> AddSingleSelect<T>( float Width, float Height, IEnumerable<T> Items, ZenmevelSingleSelectSelectionChangedDelegate<T> SelectionChangedDelegate )
    {
        ZenmevelSingleSelectDropdown<T> dropdown = this.AddSingleSelect<T>( Width, Height, Items );
        dropdown.SetSelectionChangedDelegate( SelectionChangedDelegate );
        return dropdown;
    }
    /// <summary>
    /// ItemDelegate gives what is shown for an item, both in the closed dropdown and in its list.
    /// Each row of the list is as high as the dropdown.
    /// </summary>
    public ZenmevelSingleSelectDropdown<T> AddSingleSelect<T>( float Width, float Height, IEnumerable<T> Items, ZenmevelSingleSelectSelectionChangedDelegate<T> SelectionChangedDelegate, ZenmevelSingleSelectItemDelegate<T> ItemDelegate )
    {
        ZenmevelSingleSelectDropdown<T> dropdown = new ZenmevelSingleSelectDropdown<T>();
        // The item delegate is set before the items, so a dropdown that sizes itself to its items
        // measures what it will show.
        dropdown.SetItemDelegateMain( ItemDelegate );
        dropdown.SetItemDelegatePopup( ItemDelegate );
        dropdown.SetItems( Items );
        dropdown.SetSelectionChangedDelegate( SelectionChangedDelegate );
        dropdown.SetHeightPerItemMain( (int)Height );
        dropdown.SetHeightPerItemPopup( (int)Height );
        this.ContainsDropdown = true;
        return this.AddControl( dropdown, Width, Height );
    }

    public ZenmevelGrid AddZenmevelGrid( float Width, float Height )
    {
        return this.AddControl( new ZenmevelGrid(), Width, Height );
    }

    /// <summary>
    /// Tooltip, when not null, is shown while the mouse is over the control.
    /// </summary>
    public ZenmevelCustomDrawButtons<T> AddCustomDrawButtons<T>( float Width, float Height, int ItemWidth, int ItemHeight, string Tooltip,
        ZenmevelCustomDrawItemClicked<T> ItemClickedDelegate, ZenmevelButtonSetItemMouseoverDelegate<T> ItemMouseoverDelegate, ZenmevelCustomDrawItemDelegate<T> ItemDrawDelegate )
    {
        ZenmevelCustomDrawButtons<T> buttons = new ZenmevelCustomDrawButtons<T>();
        buttons.ItemWidth = ItemWidth;
        buttons.ItemHeight = ItemHeight;
        buttons.SetItemClickedDelegate( ItemClickedDelegate );
        buttons.SetItemMouseoverDelegate( ItemMouseoverDelegate );
        buttons.SetItemDrawDelegate( ItemDrawDelegate );
        SetTooltip( buttons, Tooltip );
        return this.AddControl( buttons, Width, Height );
    }

    public ZenmevelCustomDrawLabel AddCustomDrawLabel( float Width, float Height )
    {
        return this.AddControl( new ZenmevelCustomDrawLabel(), Width, Height );
    }

    public ZenmevelFlowButtons AddFlowButtons( float Width, float Height, int ItemWidth, int ItemHeight )
    {
        return this.AddFlowButtons( Width, Height, ItemWidth, ItemHeight, null, null, null );
    }
    public ZenmevelFlowButtons AddFlowButtons( float Width, float Height, int ItemWidth, int ItemHeight, string Tooltip, ZenmevelButtonSetItemClicked<TextLine> ItemClickedDelegate )
    {
        return this.AddFlowButtons( Width, Height, ItemWidth, ItemHeight, Tooltip, ItemClickedDelegate, null );
    }
    /// <summary>
    /// Tooltip, when not null, is shown while the mouse is over the control.
    /// </summary>
    public ZenmevelFlowButtons AddFlowButtons( float Width, float Height, int ItemWidth, int ItemHeight, string Tooltip,
        ZenmevelButtonSetItemClicked<TextLine> ItemClickedDelegate, ZenmevelButtonSetItemMouseoverDelegate<TextLine> ItemMouseoverDelegate )
    {
        ZenmevelFlowButtons buttons = new ZenmevelFlowButtons();
        buttons.ItemWidth = ItemWidth;
        buttons.ItemHeight = ItemHeight;
        buttons.SetItemClickedDelegate( ItemClickedDelegate );
        buttons.SetItemMouseoverDelegate( ItemMouseoverDelegate );
        SetTooltip( buttons, Tooltip );
        return this.AddControl( buttons, Width, Height );
    }

    public ZenmevelButtonToggleSet<T> AddButtonToggleSet<T>( float Width, float Height, ZenmevelSize SizePerItem,
        ZenmevelButtonSetItemMouseoverDelegate<T> ItemMouseoverDelegate, ZenmevelButtonSetItemClicked<T> ItemClickedDelegate )
    {
        ZenmevelButtonToggleSet<T> set = new ZenmevelButtonToggleSet<T>();
        set.SetSizePerItem( SizePerItem );
        set.SetItemMouseoverDelegate( ItemMouseoverDelegate );
        set.SetItemClickedDelegate( ItemClickedDelegate );
        return this.AddControl( set, Width, Height );
    }
    public ZenmevelButtonToggleSet<T> AddButtonToggleSet<T>( float Width, float Height, ZenmevelSize SizePerItem,
        ZenmevelButtonSetItemMouseoverDelegate<T> ItemMouseoverDelegate, ZenmevelButtonSetItemClicked<T> ItemClickedDelegate, ZenmevelButtonSetItemToGUIContentDelegate<T> ItemToGUIContentDelegate )
    {
        ZenmevelButtonToggleSet<T> set = this.AddButtonToggleSet<T>( Width, Height, SizePerItem, ItemMouseoverDelegate, ItemClickedDelegate );
        set.SetItemToGUIContentDelegate( ItemToGUIContentDelegate );
        return set;
    }

    public ZenmevelButtonFileDataSet AddButtonFileDataSet( float Width, float Height, ZenmevelSize SizePerItem,
        ZenmevelButtonSetItemMouseoverDelegate<ZenmevelButtonFileDataSet.FileData> ItemMouseoverDelegate, ZenmevelButtonSetItemClicked<ZenmevelButtonFileDataSet.FileData> ItemClickedDelegate )
    {
        ZenmevelButtonFileDataSet set = new ZenmevelButtonFileDataSet();
        set.SetSizePerItem( SizePerItem );
        set.SetItemMouseoverDelegate( ItemMouseoverDelegate );
        set.SetItemClickedDelegate( ItemClickedDelegate );
        return this.AddControl( set, Width, Height );
    }

    /// <summary>
    /// ValueTextWidth is the room kept right of the slider for the selected item's text; 0 shows
    /// no text.
    /// </summary>
    public ZenmevelHorizontalSlider<T> AddHorizontalSlider<T>( float Width, float Height, int ValueTextWidth, IEnumerable<T> Items,
        ZenmevelHorizontalSliderSelectionChangedDelegate<T> SelectionChangedDelegate )
    {
        ZenmevelHorizontalSlider<T> slider = new ZenmevelHorizontalSlider<T>();
        slider.ValueTextWidth = ValueTextWidth;
        slider.SetItems( Items );
        slider.SetSelectionChangedDelegate( SelectionChangedDelegate );
        return this.AddControl( slider, Width, Height );
    }
    public ZenmevelHorizontalSlider<T> AddHorizontalSlider<T>( float Width, float Height, int ValueTextWidth, IEnumerable<T> Items,
        ZenmevelHorizontalSliderSelectionChangedDelegate<T> SelectionChangedDelegate, ZenmevelHorizontalSliderItemDelegate<T> ItemDelegate )
    {
        ZenmevelHorizontalSlider<T> slider = this.AddHorizontalSlider<T>( Width, Height, ValueTextWidth, Items, SelectionChangedDelegate );
        slider.SetItemDelegate( ItemDelegate );
        return slider;
    }

    /// <summary>
    /// ItemMouseoverDelegate is called for the line under the mouse.
    /// </summary>
    public ZenmevelButtonTextlineSet AddButtonTextlineSet( float Width, float Height, ZenmevelButtonSetItemDelegate<TextLine> ItemMouseoverDelegate, ZenmevelButtonSetItemClicked<TextLine> ItemClickedDelegate )
    {
        ZenmevelButtonTextlineSet set = new ZenmevelButtonTextlineSet();
        if ( ItemMouseoverDelegate != null )
            set.SetItemMouseoverDelegate( new ZenmevelButtonSetItemMouseoverDelegate<TextLine>( ItemMouseoverDelegate ) );
        set.SetItemClickedDelegate( ItemClickedDelegate );
        return this.AddControl( set, Width, Height );
    }

    public ZenmevelHorizontalBarGraph AddHorizontalBarGraph( float Width, float Height )
    {
        return this.AddControl( new ZenmevelHorizontalBarGraph(), Width, Height );
    }

    private static void SetTooltip( AbstractZenmevelControl Control, string Tooltip )
    {
        if ( string.IsNullOrEmpty( Tooltip ) )
            return;
        Control.SetMouseoverDelegate( delegate
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Tooltip, TooltipLinePriorityType.Normal );
        } );
    }
    #endregion
}
