using UnityEngine;
using Xunit;

/// <summary>
/// Controls that answer a player's click only: the main menu's advert and the combat HUD's
/// ship-list button, both raw screen zones.
/// </summary>
public class ControlsTests
{
    [Fact]
    public void MainMenuAdvertOpensTheProjectWindow()
    {
        GameSession.StartToMainMenu();
        // Laid out above the profile panel, at the size of its image.
        MainMenuTests.ClickMainMenuZone( 383, -252 );
        Assert.True( GameSession.IsDrawn( NewZenmevelProjectWindow.Instance ) );
        GameSession.Click( GameSession.Field<ZenmevelButton>( NewZenmevelProjectWindow.Instance, "backButton" ) );
        GameSession.RunFrames( 2 );
        Assert.False( GameSession.IsDrawn( NewZenmevelProjectWindow.Instance ) );
    }

    [Fact]
    public void ShipListButtonOfTheCombatHUDOpensTheShipDetails()
    {
        GameSession.StartToMainMenu();
        MainMenu.Instance.DoStartNewWorldPopup( false );
        NewGameQuickStart.Instance.StartGame();
        Assert.NotNull( World.Instance.CurrentCombat );
        // The rightmost of the withdraw, pause and ship-list buttons, found once the story pages
        // are read and the HUD takes the mouse again (the frames the popup guard holds not counted).
        int x = 585 + 68 + 68 + 42;
        int y = Game.Instance.ActualHeight - 63 + 20;
        ZenmevelRawGUIActiveScreenZone zone = null;
        for ( int i = 0; i < 3000 && zone == null; i += GameSession.PopupGuardHolds() ? 0 : 1 )
        {
            NewGame.DismissWindows();
            GameSession.RunFrames( 1 );
            if ( !NarrativeWindow.Instance.ShouldBeDrawnNextGUIFrame && !Popup.Instance.ShouldBeDrawnNextGUIFrame )
                zone = Game.Instance.MouseZones_ThisFrameOnly.Find( z => z.ScreenRectangle.X == x && z.ScreenRectangle.Y == y );
        }
        Assert.NotNull( zone );

        Program.Click( GameSession.Logic, new Vector2( x + zone.ScreenRectangle.Width / 2, y + zone.ScreenRectangle.Height / 2 ) );
        GameSession.RunFrames( 2 );
        Assert.True( GameSession.IsDrawn( ShipTypeDetailsWindow.Instance ) );
        NewGame.QuitToMainMenu();
    }
}
