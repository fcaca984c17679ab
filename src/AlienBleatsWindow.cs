/*
 * Shows a scrollable list of bleats, newest-indexed first: either every bleat, or only the racial
 * bleats written by one alien. Show stores the alien and the tab it was opened from, rebuilds the
 * list through PopulateData and marks the window for drawing. Each frame, DoNonGUIRenderStuff
 * draws the header and a close button. Cancel, that button, or a left click far enough from the
 * screen centre all call Close. Close sends the user back to AliensWindow on the stored tab only
 * when an alien was set, then clears that state.
 */
using System;
using UnityEngine;


public class AlienBleatsWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Null means no filter: every bleat is listed and the header uses the no-alien text. Show sets
    /// it and SubclassReinitializeForNewGame clears it.
    /// </summary>
    private Alien RelatedAlien = null;
    /// <summary>
    /// AliensWindow tab that Close reopens, so the user returns to the race filter they came from.
    /// </summary>
    private AliensWindow.AliensWindowTab FromTab = AliensWindow.AliensWindowTab.All;

    /// <summary>
    /// Created in SubclassInit, so PopulateData and HandleMouseWheel need Init to have run first.
    /// </summary>
    private ZenmevelFlowButtons log = null;

    /// <summary>
    /// Private constructor; the static Instance field holds the single window.
    /// </summary>
    private AlienBleatsWindow() : base()
    {
        this.AllowsDragging = false;
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.ToolbarTextCharacterSize = 14f;
        this.ToolbarTextFont = BitmapFontType.ZektonWhiteBold;

        this.ShouldDrawUnderlyingBox = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.RelatedAlien = null;
        this.FromTab = AliensWindow.AliensWindowTab.All;
    }

    protected override void SubclassInit()
    {
        const int LOG_WIDTH = 720;
        const int LOG_HEIGHT = 600;

        this.log = this.AddFlowButtons( LOG_WIDTH, LOG_HEIGHT, LOG_WIDTH, 64 );
        this.log.ImageScale = .5f;
        this.log.CenterTextHorizontally = false;
        // Text is left-aligned and starts 70 units in, beside the half-scale portrait that
        // PopulateData sets on racial items.
        this.log.TextOffset.X = 70;

        this.SetFromControls();
        this.CenterWindow();
    }

    public void Close()
    {
        // ReinitializeForNewGame below clears RelatedAlien, so a second Close call, or a close
        // after opening with a null alien, does not reopen AliensWindow.
        if( this.ShouldBeDrawnNextGUIFrame && this.RelatedAlien != null )
        {
            AliensWindow.Instance.Show( this.FromTab );
        }

        this.ShouldBeDrawnNextGUIFrame = false;
        this.ReinitializeForNewGame();
    }

    protected override bool SubclassPreRender()
    {
        // A negative index means no background has been chosen yet. One is picked once from 0 to
        // Length-1 and then kept.
        if( this.DrawLightBackgroundIndex < 0 && Game.LightStarfieldMenus != null )
            this.DrawLightBackgroundIndex = Configuration.FrivolousRandom.Next( 0, Game.LightStarfieldMenus.Length );

        this.CenterWindow();

        return base.SubclassPreRender();
    }

    public void Show( Alien RelatedAlien, AliensWindow.AliensWindowTab FromTab )
    {
        // Init runs lazily here so that log exists before PopulateData uses it.
        if( !this.HasInitialized )
            this.Init();

        this.RelatedAlien = RelatedAlien;
        this.FromTab = FromTab;

        // RelatedAlien must be stored before this call, because the filter in PopulateData reads
        // it.
        this.PopulateData();
        this.ShouldBeDrawnNextGUIFrame = true;

        Game.Instance.PlayRandomSound( SoundType.Interface, Configuration.InterfaceSounds_ChatterOpen );
    }

    private void PopulateData()
    {
        // The list is rebuilt from scratch on every call, so nothing from an earlier alien or
        // filter remains.
        this.log.ClearItems();

        BitmapFontType font = BitmapFontType.ZektonWhiteBoldForParagraphs;
        float fontSize = 12f;
        Color fontColor = ColorMath.White;

        // Walking backwards puts the last entry of AllBleatsEver at the top of the list.
        for( int i = World.Instance.AllBleatsEver.Count - 1; i >= 0; i-- )
        {
            IBleat bleat = World.Instance.AllBleatsEver[i];

            GameImage image = null;
            RacialBleat racialBleat;
            // With an alien set, only racial bleats whose Author is that alien pass, and all other
            // bleats are skipped. With a null alien everything passes, and only racial bleats get
            // a portrait. Example: for [racial by A, plain, racial by B] and alien A, one item is
            // added.
            if( bleat is RacialBleat )
            {
                racialBleat = (RacialBleat)bleat;
                if( this.RelatedAlien != null && this.RelatedAlien != racialBleat.Author )
                    continue;

                RaceTypeData author = racialBleat.Author.Race.GetData();
                image = author.Portrait;
            }
            else
            {
                if( this.RelatedAlien != null )
                    continue;
            }

            TextLine tl = new TextLine( bleat.GetWrappedText(), font, fontSize, fontColor );
            tl.Image = image;
            log.AddItem( tl );
        }
    }

    public void HandleNotificationOfChangeFromAbilityProcessing()
    {
        // Rebuilds the whole list so bleats added by ability processing appear.
        this.PopulateData();
    }

    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        switch( Bind )
        {
            case KeyBind.Cancel:
            {
                this.Close();
                return true;
            }
        }
        return false;
    }

    public void HandleMouseWheel( float Delta )
    {
        // The log is null before Init, so wheel input before the first Show is ignored.
        if( this.HasInitialized == false )
            return;

        this.log.HandleMouseWheel( Delta );
    }

    public override void DoNonGUIRenderStuff( UnityRenderer R )
    {
        string bleatsFor = "";
        if (RelatedAlien == null)
            bleatsFor = string.Format(Language.Current.GetValue("AlienBleatsWindow_Header_NullAlien"));
        else
            bleatsFor = string.Format(Language.Current.GetValue("AlienBleatsWindow_Header"), RelatedAlien.Name);

        // Point (512, 5) is the top centre of the 1024x720 layout, mapped to the actual screen.
        ZenmevelPoint topCenter = Game.Instance.GetOffsetBasedOn1024x720Display_Inner( 512, 5 );
        //center text
        R.DrawSpriteTextAutosized( bleatsFor,
                                   topCenter.X, topCenter.Y, 1000,
                                   0,0,
                                   AnchorLocation.Center,
                                   ColorMath.White, BitmapFontType.EarthADGradientColored, 18f,
                                   DrawIn.ScreenUnits,
                                   NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff );

        ZenmevelPoint minChatDimensions = Game.Instance.GetOffsetBasedOn1024x720Display_Inner( 977, -1 );
        Game.Instance.EnableStandardCloseButton( R,
                                                 minChatDimensions.X, minChatDimensions.Y,
                                                 delegate( ZenmevelMouseInput input )
        {
            Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
            // This handler returns true for every input, so the button zone consumes events. It
            // closes only on the first unhandled left-button-down event.
            if( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
            {
                this.Close();
                return true;
            }
            return true;
        },
        delegate( ZenmevelMouseInput input )
        {
            if( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
            {
                // 512 and 360 are half of the 1024x720 content area. Example: on a 1920-wide
                // screen, a click at x 300 is 660 from centre, which is more than 512, so the
                // window closes.
                int xDistanceFromNonContentCenter = Math.Abs( Game.Instance.ActualWidth / 2 - input.ScreenPoint.X );
                if( xDistanceFromNonContentCenter > 512 )
                {
                    this.Close();
                    return true;
                }
                int yDistanceFromContentCenter = Math.Abs( Game.Instance.ActualHeight / 2 - input.ScreenPoint.Y );
                if( yDistanceFromContentCenter > 360 )
                {
                    this.Close();
                    return true;
                }
            }
            return true;
        }
                                                  );
    }

    public static AlienBleatsWindow Instance = new AlienBleatsWindow();
}
