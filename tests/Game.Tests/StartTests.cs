using Xunit;

public class StartTests
{
    [Fact]
    public void StartReachesTheMainMenuInTrialMode()
    {
        // Every assertion below reads state this call leaves behind, so it runs first.
        GameSession.StartToMainMenu();
        Assert.True( Game.Instance.HasFinishedInit );
        Assert.NotNull( Game.Instance.CurrentLocalPlayerProfile );
        Assert.True( GameSession.IsDrawn( MainMenu.Instance ) );
        Assert.True( Game.Instance.IsTrialModeBaseGame );
    }
}
