using Xunit;

/// <summary>
/// Game mechanics that unlock as a game goes on, each announced by its pages when it does.
/// </summary>
public class GameMechanicTests : IDisposable
{
    /// <summary>Each test leaves the game back at the main menu, as it found it.</summary>
    public void Dispose()
    {
        NewGame.QuitToMainMenu();
    }

    [Fact]
    public void FlagshipPowerUnlockedInTheFirstBattleShowsItsPage()
    {
        GameSession.StartToMainMenu();
        // Below Misery the first battle hands over power management at its twelfth turn; a world
        // whose first battle lasts past it.
        GameSession.SeedRandom( 1 );
        Game.Instance.GameSettings.LastCombatDifficulty_MainGame = CombatDifficultyType.LowerNormal;
        MainMenu.Instance.DoStartNewWorldPopup( false );
        NewGameQuickStart.Instance.StartGame();
        GameMechanicTypeData power = GameMechanicType.FlagshipPowerManagement.GetData();
        Assert.False( power.GetIsEnabled() );

        NewGame.PlayFirstBattle( () => power.GetIsEnabled() );
        Assert.True( power.GetIsEnabled() );
        Assert.True( World.Instance.CurrentCombat.CurrentTurn >= 12 );
        NarrativePage page = World.Instance.QueuedNarrativePages.Find( p => p.Group == NarrativePageGroup.Mechanic_FlagshipPowerManagement );
        Assert.True( page != null, "no page queued for the mechanic" );
        Assert.Equal( Language.Current.GetValue( "GameMechanicType_Page_FlagshipPowerManagement_1" ), page.Text );

        GameSession.RunFrames( 2 );
        Assert.Same( page, World.Instance.QueuedNarrativePages[0] );
        Assert.True( GameSession.IsDrawn( NarrativeWindow.Instance ) );
    }
}
