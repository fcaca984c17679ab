using UnityEngine;
using Xunit;

/// <summary>
/// The consequences a contract lists, as the contracts window shows them in a quick-start game:
/// each numbered line carries the values of its consequence.
/// </summary>
public class ConsequenceTextTests : IDisposable
{
    /// <summary>Other test classes expect the main menu.</summary>
    public void Dispose()
    {
        NewGame.QuitToMainMenu();
    }

    [Fact]
    public void ContractsWindowShowsTheCreditCostOfHiringADiplomatInItsNumberedLines()
    {
        NewGame.StartQuickGameToTheSolarMap();
        MetaMapNode home = World.Instance.AllPlanets.Single( n => n.TypeData.Type == MetaMapNodeType.RacialHomeworld && n.Owner.Type == World.Instance.PlayerRace );
        Game.Instance.Inner_DoSetHomeFleetDestinationTo( home );
        for ( int i = 0; i < 600 && World.Instance.GetHomeFleetDockedNode( false, false ) != home; i++ )
        {
            NewGame.DismissWindows();
            GameSession.RunFrames( 1 );
        }
        ContractsOrPoliticalDealsWindow window = ContractsOrPoliticalDealsWindow.Instance;
        window.Show( ContractCategory.Normal, ContractDivision.AssistLocals, true );
        GameSession.RunFrames( 3 );

        // Hiring a diplomat with the planet's race, clicked in the window's list.
        ZenmevelCustomDrawButtons<ContractDisplayLineItem> list = GameSession.Field<ZenmevelCustomDrawButtons<ContractDisplayLineItem>>( window, "ContractButtons" );
        int index = list.GetItems().FindIndex( line => line.C.TypeData.Type == ContractType.HireDiplomat );
        Rect bounds = GameSession.Field<List<Rect>>( list, "lastAdjustedScreenBoundsPerItem" )[index];
        Program.Click( GameSession.Logic, new Vector2( bounds.x + bounds.width / 2, bounds.y + bounds.height / 2 ) );
        GameSession.RunFrames( 2 );

        // Its numbered lines of what it brings: one gives its credit cost.
        List<string> numbered = GameSession.Field<ZenmevelButtonTextlineSet>( window, "SelectedContractInfoLines" ).GetItems()
            .Select( line => line.DrawnText ).Where( text => text.StartsWith( "[#999999]" ) ).ToList();
        Assert.NotEmpty( numbered );
        string cost = list.GetItems()[index].C.GetCreditCost().ToString( "#,##0" );
        Assert.True( numbered.Exists( text => text.Contains( cost ) ), cost + " is not in: " + string.Join( " / ", numbered ) );
        Assert.DoesNotContain( numbered, text => text.Contains( "ERROR" ) );
        window.Close( true );
    }
}
