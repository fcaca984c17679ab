/*
 * Lists every entry of World.Instance.AllBleatsEver as a text line in a scrolling flow list inside
 * a centered popup, starting from the end of that list. Show initializes on first use,
 * repopulates, makes the window visible and plays an interface sound. Close hides it and calls
 * ReinitializeForNewGame. Each frame draws the header and a close button; a left press on the
 * button, or outside the central area, closes the window.
 */
using System;

public class TipsWindow : AbstractZenmevelWindow
{
    public static TipsWindow Instance = new TipsWindow();

    /// <summary>
    /// Created in SubclassInit and null before it; HandleMouseWheel checks HasInitialized for that
    /// reason.
    /// </summary>
    private ZenmevelFlowButtons log = null;

    private TipsWindow() : base()
    {
        this.AllowsDragging = false;
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.ToolbarTextCharacterSize = 14;
        this.ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
        this.ShouldDrawUnderlyingBox = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        {
            this.log = this.AddFlowButtons(820, 600, 820, 86, null, null, null);
            // Text is left-aligned and inset 10 pixels instead of centered.
            this.log.CenterTextHorizontally = false;
            this.log.TextOffset.X = 10;

            this.SetFromControls();
            this.CenterWindow();
        }
    }

    public void Close()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
        // Also runs ReinitializeForNewGame, whose subclass hook here does nothing.
        this.ReinitializeForNewGame();
    }

    protected override bool SubclassPreRender()
    {
        if (this.DrawLightBackgroundIndex < 0 && Game.LightStarfieldMenus != null) this.DrawLightBackgroundIndex = Configuration.FrivolousRandom.Next(0, Game.LightStarfieldMenus.Length);
        this.CenterWindow();
        return base.SubclassPreRender();
    }

    public void Show()
    {
        // Unlike the tech window, this repopulates and plays the sound on every call, even while
        // already visible.
        if (!this.HasInitialized) this.Init();
        this.PopulateData();
        this.ShouldBeDrawnNextGUIFrame = true;
        Game.Instance.PlayRandomSound(SoundType.Interface, Configuration.InterfaceSounds_ChatterOpen);
    }

    private void PopulateData()
    {
        this.log.ClearItems();
        {
            BitmapFontType font = BitmapFontType.ZektonWhiteBoldForParagraphsTight;
            float size = 12.5f;
            UnityEngine.Color color = ColorMath.White;
            // Walks the list backwards, so its last entries appear at the top.
            for (int i = (World.Instance.AllBleatsEver.Count - 1); i >= 0; i--)
            {
                IBleat bleat = World.Instance.AllBleatsEver[i];
                GameImage icon = null;
                TextLine line = new TextLine(bleat.GetWrappedText(), font, size, color, -1);
                line.Image = icon;
                this.log.AddItem(line);
            }
        }
    }

    public void HandleNotificationOfChangeFromAbilityProcessing()
    {
        this.PopulateData();
    }

    /// <summary>
    /// Cancel closes the window and reports the key handled; other keys return false.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch (Bind)
        {
            case KeyBind.Cancel:
                this.Close();
                return true;
            default:
                break;
        }
        return false;
    }

    public void HandleMouseWheel(float Delta)
    {
        if (!this.HasInitialized) return;
        this.log.HandleMouseWheel(Delta);
    }

    public override void DoNonGUIRenderStuff(UnityRenderer R)
    {
        ZenmevelPoint point;
        {
            ZenmevelPoint offset = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 5);
            R.DrawSpriteTextAutosized(Language.Current.GetValue("TipsWindow_Header"), offset.X, offset.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.EarthADGradientColored, 18.0f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff);
        }
        point = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(977, -1);
        Game.Instance.EnableStandardCloseButton(R, point.X, point.Y, delegate (ZenmevelMouseInput input)
        {
            Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                this.Close();
                return true;
            }
            else
                return true;
        }, delegate (ZenmevelMouseInput input)
        {
            // A left press more than 512 pixels horizontally or 360 vertically from the screen
            // center closes the window; the input is reported handled either way.
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                int xDiff = Math.Abs(Game.Instance.ActualWidth / 2 - input.ScreenPoint.X);
                if (xDiff > 512)
                {
                    this.Close();
                    return true;
                }
                int yDiff = Math.Abs(Game.Instance.ActualHeight / 2 - input.ScreenPoint.Y);
                if (yDiff > 360)
                {
                    this.Close();
                    return true;
                }
            }
            return true;
        });

    }


}
