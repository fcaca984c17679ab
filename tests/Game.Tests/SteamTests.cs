using System.Reflection;
using Xunit;

public class SteamTests
{
    /// <summary>
    /// Steam never starts here, so achievements could only be kept in the local settings; and the
    /// game grants none in trial mode, so an unlock leaves both the local record and Steam's untouched.
    /// </summary>
    [Fact]
    public void SteamStaysOffAndTrialModeGrantsNoAchievement()
    {
        GameSession.StartToMainMenu();
        Type controller = typeof( Game ).Assembly.GetType( "SteamworksController" );
        Assert.False( (bool)controller.GetField( "IsRunning", BindingFlags.Static | BindingFlags.Public ).GetValue( null ) );
        Assert.False( (bool)controller.GetProperty( "IsRunningAchievements", BindingFlags.Static | BindingFlags.Public ).GetValue( null ) );

        Achievement.ImmediatelyMarkComplete( AchievementType.EasyStrategyDifficulty );

        Assert.False( Achievement.GetIsAlreadyComplete( AchievementType.EasyStrategyDifficulty ) );
        Assert.Empty( Achievement.RecentlyUnlockedAchievements );
        Assert.Empty( Game.Instance.GameSettings.CompletedAchievementsSteam );
    }
}
