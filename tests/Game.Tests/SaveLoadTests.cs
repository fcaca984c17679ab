/*
 * Drives a running game through its own windows and menus to save and load, and checks what comes
 * back. World.Instance and Game.Instance are shared by every step, and Dispose returns to the main
 * menu after each test. Most tests take a snapshot with SerializeWorld, and sometimes WorldState,
 * before the world is saved or moved on, then compare it with the same snapshot after a load. The
 * serialized text catches anything the save writes, and WorldState catches what the loader
 * rebuilds. Save files live under Configuration.CurrentDirectory + "Save/" with the name built by
 * SavePath.
 */
using System.Reflection;
using System.Text;
using Xunit;

/// <summary>
/// Saving a world in progress and loading it back, as the escape menu's save window and the load
/// menu do it, and the rules beneath: the player profile and statistics written with it, ironman
/// saves, version checks, damaged saves, the save list, and the compressed text of a save.
/// </summary>
public class SaveLoadTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterwards, so every test ends on
    /// the main menu, whatever it left open.
    /// </summary>
    public void Dispose()
    {
        NewGame.QuitToMainMenu();
    }

    [Fact]
    public void GameSavedFromTheSaveWindowLoadsFromTheLoadMenuAsItWasAndPlaysOn()
    {
        NewGame.StartQuickGameToTheSolarMap();
        // This is the baseline for the last assertion: any unhandled error logged while saving,
        // loading or playing on fails the test.
        long unhandledErrors = NewGame.UnhandledErrorsLength();
        Pause();
        // The player's notes are written as they are typed, separators and all.
        World.Instance.PlayerNotes = "Zoë's plan: take Nørd, then ☄ Ω;\nsi3,i-1,b1";
        // Both snapshots are taken while paused, so the frames run to draw the save window and
        // click it do not move the world past what was captured.
        string savedWorld = SerializeWorld();
        List<string> savedState = WorldState();

        SaveGameWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        // Two frames let the window be drawn before its textbox is read and its button is clicked.
        GameSession.RunFrames( 2 );
        GameSession.Field<ZenmevelTextbox>( SaveGameWindow.Instance, "saveNameTextbox" ).SetText( "Midgame" );
        GameSession.ClickButton( SaveGameWindow.Instance, "Save" );
        Assert.False( GameSession.IsDrawn( SaveGameWindow.Instance ) );
        Assert.True( File.Exists( SavePath( "Midgame" ) ) );
        Assert.Equal( "Midgame", Game.Instance.GameSettings.LastSavegame );
        // An automatic save, as before a contract, is written without becoming the last save.
        SaveGameWindow.Instance.DoSave( World.AutosavePreContractName, true, false );
        Assert.True( File.Exists( SavePath( World.AutosavePreContractName ) ) );
        Assert.Equal( "Midgame", Game.Instance.GameSettings.LastSavegame );

        // The world moves on, then the escape menu's load brings the saved one back.
        NewGame.RunMonths( 1 );
        // This proves the month changed the world; otherwise the equality after the load would
        // pass without anything being restored.
        Assert.NotEqual( savedState, WorldState() );
        LoadFromTheLoadMenu( "Midgame" );

        Assert.Equal( RunStatus.Running, Game.Instance.RunStatus );
        Assert.Equal( savedState, WorldState() );
        // The text matches only if the notes' commas, semicolon, newline and non-ASCII letters
        // come back unchanged.
        Assert.Equal( savedWorld, SerializeWorld() );
        // The quick game fought its first battle once before the save, and the load must neither
        // drop nor repeat that count.
        Assert.Equal( 1, World.Instance.InGameStatistics.ContractsAttemptedByType[ContractType.FirstBattle] );
        int month = (int)World.Instance.SolarMonths;
        NewGame.RunMonths( 1 );
        // The check uses >= because running a month may carry the clock a little beyond one month.
        Assert.True( World.Instance.SolarMonths >= month + 1 );
        Assert.Equal( unhandledErrors, NewGame.UnhandledErrorsLength() );
    }

    [Fact]
    public void BattleSavedMidwayLoadsAsItWasAndIsFoughtToItsEnd()
    {
        // The world is started through the popup and the quick start rather than
        // StartQuickGameToTheSolarMap, which leaves it inside its opening combat for the loop
        // below to read.
        GameSession.StartToMainMenu();
        MainMenu.Instance.DoStartNewWorldPopup( false );
        NewGameQuickStart.Instance.StartGame();
        long unhandledErrors = NewGame.UnhandledErrorsLength();
        // The loop runs at most 1000 frames. Autofire is pressed only when no narrative is
        // waiting, no ability uses are queued and the previous turn's action display has run out.
        for ( int i = 0; i < 1000 && World.Instance.CurrentCombat.CurrentTurn < 2; i++ )
        {
            GameSession.RunFrames( 1 );
            NewGame.DismissWindows();
            if ( !NarrativeWindow.Instance.ShouldBeDrawnNextGUIFrame && !Game.Instance.GetHasQueuedAbilityUses()
                && World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0 )
                NewGame.Press( KeyBind.PlayerAttackMode_Autofire_Combat_UKB1 );
        }
        Assert.Equal( 2, World.Instance.CurrentCombat.CurrentTurn );
        SaveGameWindow.Instance.DoSave( "Battle", false, false );
        string savedWorld = SerializeWorld();
        NewGame.QuitToMainMenu();

        // This load starts from the main menu, unlike the first test, which loads from inside a
        // running game.
        MainMenu.Instance.LoadGame( "Battle" );
        Assert.Equal( savedWorld, SerializeWorld() );
        CombatEncounter combat = World.Instance.CurrentCombat;
        // Assert.Same checks object identity: after the load, the combat's player side and the
        // ship's side must be one object, not two equal ones.
        Assert.Same( combat.GetPlayerSide(), combat.PlayerShip.Side );
        NewGame.PlayFirstBattle();
        Assert.Null( World.Instance.CurrentCombat );
        // Finishing the battle after the load must leave the attempt count at one.
        Assert.Equal( 1, World.Instance.InGameStatistics.ContractsAttemptedByType[ContractType.FirstBattle] );
        Assert.Equal( unhandledErrors, NewGame.UnhandledErrorsLength() );
    }

    [Fact]
    public void ProfileAndStatisticsAreSavedWithTheGameAndReadBack()
    {
        NewGame.StartObserverGame();
        PlayerProfile profile = Game.Instance.CurrentLocalPlayerProfile;
        long secondsPlayed = profile.TotalGameSecondsPlayed;
        // Play time is real time, counted while the map runs with no window open.
        NewGame.RunMonths( 1 );
        // The loop runs up to 600 frames, stopping as soon as the profile's seconds counter moves.
        for ( int i = 0; i < 600 && profile.TotalGameSecondsPlayed == secondsPlayed; i++ )
        {
            NewGame.DismissWindows();
            GameSession.RunFrames( 1 );
        }
        Assert.True( profile.TotalGameSecondsPlayed > secondsPlayed );
        Assert.Equal( World.Instance.CampaignRealSecondsPlayed, World.Instance.InGameStatistics.SecondsPlayed );
        Assert.Contains( World.Instance.UniqueGameIdentifier, profile.UniqueFullGameIdentifiersPlayed );
        // Trial mode earns no achievement; what the statistics hold of one is kept with its date.
        Achievement.ImmediatelyMarkComplete( AchievementType.EightDiseasesIn1game );
        // In trial mode the call above must leave the achievement unmarked.
        Assert.False( Achievement.GetIsAlreadyComplete( AchievementType.EightDiseasesIn1game ) );
        StatisticSet.AddAchievement( AchievementType.Defeat4Burlust );
        // The date is kept so it can be compared with what is read back from disk.
        DateTime earned = Game.Instance.GameSettings.AllTimeStatistics.Achievements[AchievementType.Defeat4Burlust];

        // A disease that breaks out is counted in the game's statistics.
        DiseaseType disease = World.Instance.AllPlanets.Select( n => n.InfectWithRandomEligibleDisease() ).First( d => d != DiseaseType.None );
        Assert.Contains( disease, World.Instance.InGameStatistics.DiseasesStarted );

        SaveGameWindow.Instance.DoSave( "Profiled", false, false );
        string savedProfile = SerializeProfile( profile );
        string savedWorldStatistics = SerializeStatistics( World.Instance.InGameStatistics );
        // The key must be present in the statistics text, so dropping that field from
        // serialization fails here.
        Assert.Contains( "AllianceRacePairsThatEverOccurred:", savedWorldStatistics );
        string savedAllTimeStatistics = SerializeStatistics( Game.Instance.GameSettings.AllTimeStatistics );
        NewGame.QuitToMainMenu();

        ProfileStatisticsWindow.Instance.Show();
        GameSession.RunFrames( 2 );
        GameSession.ClickButton( ProfileStatisticsWindow.Instance, "ViewAllProfiles" );
        ZenmevelButtonToggleSet<string> profiles = GameSession.Field<ZenmevelButtonToggleSet<string>>( LoadProfileWindow.Instance, "profileToggleSet" );
        profiles.AddSelectedItem( profile.ProfileName );
        GameSession.ClickButton( LoadProfileWindow.Instance, "Load" );
        // The profile is read anew from disk, so it must be a different object with the same
        // serialized text.
        Assert.NotSame( profile, Game.Instance.CurrentLocalPlayerProfile );
        Assert.Equal( savedProfile, SerializeProfile( Game.Instance.CurrentLocalPlayerProfile ) );
        GameSession.ClickButton( ProfileStatisticsWindow.Instance, "Close" );

        // The settings are read from disk rather than from Game.Instance, so the all-time
        // statistics are checked as stored.
        StatisticSet allTime = GameSettings.LoadFromDisk().AllTimeStatistics;
        Assert.Equal( savedAllTimeStatistics, SerializeStatistics( allTime ) );
        Assert.Equal( earned, allTime.Achievements[AchievementType.Defeat4Burlust] );
        // The achievement refused in trial mode must not reach the all-time statistics either.
        Assert.False( allTime.Achievements.ContainsKey( AchievementType.EightDiseasesIn1game ) );
        MainMenu.Instance.LoadGame( "Profiled" );
        Assert.Equal( savedWorldStatistics, SerializeStatistics( World.Instance.InGameStatistics ) );
    }

    [Fact]
    public void IronmanSavesUnderItsOwnNameFromTheEscapeMenuAndQuits()
    {
        GameSession.StartToMainMenu();
        // Ironman games take the first free name: Ironman_1 is held by an earlier game.
        Directory.CreateDirectory( Configuration.CurrentDirectory + "Save/" );
        // An empty file is enough to take the name. Ironman_2 is deleted below so a file left by
        // an earlier run does not take it too.
        File.WriteAllText( SavePath( "Ironman_1" ), "" );
        File.Delete( SavePath( "Ironman_2" ) );
        GameSettings settings = Game.Instance.GameSettings;
        // These settings feed the advanced start: no starting years, observer mode as the only
        // conduct, and ironman on.
        settings.LastStartingYearsIntoGame = 0;
        settings.LastConducts.Clear();
        settings.LastConducts.Add( ConductType.ObserverMode );
        settings.LastIronman = true;
        MainMenu.Instance.DoStartNewWorldPopup( true );
        NewGameAdvancedStart.Instance.StartGame();
        // The setting is reset at once so later games do not start as ironman; the world keeps its
        // own flag, as the next assertion shows.
        settings.LastIronman = false;
        Assert.True( World.Instance.IsIronman );
        Assert.Equal( "Ironman_2", World.Instance.AutosaveIronmanName );
        NewGame.RunMonths( 1 );
        Pause();
        string unique = World.Instance.UniqueGameIdentifier;
        float month = (float)World.Instance.SolarMonths;

        // The escape menu's save and quit asks for no name.
        EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        GameSession.RunFrames( 2 );
        GameSession.ClickButton( EscapeMenu.Instance, "EscapeMen_SaveAndQuit" );
        // The loop waits up to 600 frames for the save and quit to reach the main menu, whose run
        // status is GameStart.
        for ( int i = 0; i < 600 && !GameSession.IsDrawn( MainMenu.Instance ); i++ )
            GameSession.RunFrames( 1 );
        Assert.Equal( RunStatus.GameStart, Game.Instance.RunStatus );
        Assert.False( GameSession.IsDrawn( SaveGameWindow.Instance ) );
        Assert.True( File.Exists( SavePath( "Ironman_2" ) ) );
        Assert.Equal( "Ironman_2", settings.LastSavegame );

        // The main menu offers the last save to quick load; this is what its button does.
        Assert.True( MainMenu.Instance.lastSavegameExisted );
        MainMenu.Instance.LoadGame( settings.LastSavegame );
        Assert.Equal( RunStatus.Running, Game.Instance.RunStatus );
        Assert.Equal( unique, World.Instance.UniqueGameIdentifier );
        // Both sides are cast to float, so the loaded month must match to float precision.
        Assert.Equal( month, (float)World.Instance.SolarMonths );
        Assert.True( World.Instance.IsIronman );
        Assert.Equal( "Ironman_2", World.Instance.AutosaveIronmanName );
    }

    [Theory]
    [InlineData( "_9999", "CannotLoadLaterVersionSave" )]
    [InlineData( "Next", "CannotLoadLaterVersionSave" )]
    [InlineData( "_0100", "CannotLoadTooOldVersionSave" )]
    public void SaveOfAnotherVersionIsRefused( string GameVersionName, string MessageKey )
    {
        GameSession.StartToMainMenu();
        ZenmevelSerializationBuffer header = new ZenmevelSerializationBuffer();
        // The header holds only a version name and the current world version, so the version name
        // alone decides which refusal each case expects.
        header.AddItem( GameVersionName );
        header.AddItem( (int)Configuration.GetCurrentWorldVersion() );
        Directory.CreateDirectory( Configuration.CurrentDirectory + "Save/" );
        File.WriteAllText( SavePath( "OtherVersion" ), Compressor.CompressStringGZip( header.ToString(), true ) );

        MainMenu.Instance.LoadGame( "OtherVersion" );

        string expected = Language.Current.GetValue( MessageKey );
        // Only the later-version message is formatted, with the save's version name and the
        // running game's version string. The too-old message is compared as it stands.
        if ( MessageKey == "CannotLoadLaterVersionSave" )
            expected = string.Format( expected, GameVersionName, Game.GameVersionString );
        Assert.Equal( expected, GameSession.Field<string>( Popup.Instance, "content" ) );
        Assert.Equal( RunStatus.GameStart, Game.Instance.RunStatus );
        // The popup is closed so the next test does not start with it open.
        Popup.Instance.Close( false );
    }

    [Fact]
    public void SaveCutShortStartsNoGameAndLeavesNothingInTheNextLoad()
    {
        NewGame.StartObserverGame();
        NewGame.RunMonths( 1 );
        SaveGameWindow.Instance.DoSave( "Whole", false, false );
        NewGame.QuitToMainMenu();
        // The reference is a loaded world, so the last assertion compares two loads of the same
        // file.
        LoadFromTheLoadMenu( "Whole" );
        string loadedWorld = SerializeWorld();
        NewGame.QuitToMainMenu();
        // A save's text need not be compressed: the loader reads text it cannot decompress as it is.
        string text = Compressor.DecompressStringGZip( File.ReadAllText( SavePath( "Whole" ) ), true );
        // The first half of the decompressed text is written uncompressed; for example, 10,000
        // characters leave 5,000.
        File.WriteAllText( SavePath( "CutShort" ), text.Substring( 0, text.Length / 2 ) );
        long unhandledErrors = NewGame.UnhandledErrorsLength();

        // Half the world is read before the reader runs out of items and throws: the error is
        // logged and no game starts.
        LoadFromTheLoadMenu( "CutShort" );
        Assert.True( NewGame.UnhandledErrorsLength() > unhandledErrors );
        Assert.Equal( RunStatus.GameStart, Game.Instance.RunStatus );
        // The failed load must leave the world's race list filled, not emptied.
        Assert.NotEmpty( World.Instance.Races );

        // The next load starts from a cleared world, not from the half-read one.
        LoadFromTheLoadMenu( "Whole" );
        Assert.Equal( RunStatus.Running, Game.Instance.RunStatus );
        Assert.Equal( loadedWorld, SerializeWorld() );
    }

    [Fact]
    public void LoadMenuSortsSavesNewestFirstAndDeletesOnlyASingleSelectedOne()
    {
        GameSession.StartToMainMenu();
        string folder = Configuration.CurrentDirectory + "Save/";
        Directory.CreateDirectory( folder );
        // Every existing save is deleted so the list holds exactly the four written below.
        foreach ( string file in Directory.GetFiles( folder, "*.save" ) )
            File.Delete( file );
        DateTime now = DateTime.Now;
        // Bravo and Delta share a write time, to test how ties are ordered.
        foreach ( (string name, int minutesAgo) in new[] { ( "Alpha", 30 ), ( "Bravo", 10 ), ( "Delta", 10 ), ( "Charlie", 20 ) } )
        {
            File.WriteAllText( SavePath( name ), "" );
            File.SetLastWriteTime( SavePath( name ), now.AddMinutes( -minutesAgo ) );
        }
        // A file with another extension must stay out of the list.
        File.WriteAllText( folder + "Bravo.bak", "" );
        // Name order is set first so the SortByDate click switches to date order, as the flag
        // check shows.
        Game.Instance.GameSettings.LastShowSaveLoadByDate = false;
        LoadGameMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        GameSession.RunFrames( 2 );
        ZenmevelButtonFileDataSet list = GameSession.Field<ZenmevelButtonFileDataSet>( LoadGameMenu.Instance, "saveGameToggleSet" );
        // The names are sorted here so this check does not depend on the list's first order.
        Assert.Equal( new[] { "Alpha", "Bravo", "Charlie", "Delta" }, list.GetItems().Select( f => f.Filename ).OrderBy( n => n ) );

        // Newest first; saves written at the same time go by name.
        GameSession.ClickButton( LoadGameMenu.Instance, "SortByDate" );
        Assert.True( Game.Instance.GameSettings.LastShowSaveLoadByDate );
        // The saves were written 10, 10, 20 and 30 minutes ago, giving Bravo and Delta (tied, by
        // name), then Charlie, then Alpha.
        Assert.Equal( new[] { "Bravo", "Delta", "Charlie", "Alpha" }, list.GetItems().Select( f => f.Filename ) );

        // Two selected: nothing is deleted, the player is told to pick one.
        list.AddSelectedItem( list.GetItems()[0] );
        list.AddSelectedItem( list.GetItems()[1] );
        GameSession.ClickButton( LoadGameMenu.Instance, "Delete" );
        Assert.Equal( Language.Current.GetValue( "DeleteNoSaveSelected" ), GameSession.Field<string>( Popup.Instance, "content" ) );
        Popup.Instance.Close( false );
        // Four files remain, so the refused delete removed nothing.
        Assert.Equal( 4, Directory.GetFiles( folder, "*.save" ).Length );

        list.ClearSelection();
        list.AddSelectedItem( list.GetItems().Single( f => f.Filename == "Charlie" ) );
        GameSession.ClickButton( LoadGameMenu.Instance, "Delete" );
        ConfirmPopup.Instance.HandleConfirmClick( false );
        GameSession.RunFrames( 2 );
        Assert.False( File.Exists( SavePath( "Charlie" ) ) );
        // Only Charlie leaves the list, and the others keep their date order.
        Assert.Equal( new[] { "Bravo", "Delta", "Alpha" }, list.GetItems().Select( f => f.Filename ) );
        GameSession.ClickButton( LoadGameMenu.Instance, "Cancel" );
    }

    [Theory]
    [InlineData( 10, true )]
    [InlineData( 3000, true )]
    [InlineData( 3000, false )]
    public void CompressedTextComesBackWhole( int Repeats, bool IsOptional )
    {
        StringBuilder text = new StringBuilder();
        for ( int i = 0; i < Repeats; i++ )
            text.Append( "Zoë ☄ Ω 日本 " ).Append( i ).Append( ",;\n" );
        string compressed = Compressor.CompressStringGZip( text.ToString(), IsOptional );
        Assert.Equal( text.ToString(), Compressor.DecompressStringGZip( compressed, IsOptional ) );
        // Optional compression leaves short text as it is, behind a 0.
        if ( IsOptional )
            Assert.Equal( text.Length < 2000 ? '0' : '1', compressed[0] );
    }

    /// <summary>
    /// Pauses the solar map, as the pause button does, once the fast forward that follows a
    /// contract has run out (it runs on through a pause); a loaded world starts paused. Frames the
    /// popup guard holds are not counted.
    /// </summary>
    private static void Pause()
    {
        // The counter stands still while the popup guard holds, so the 3000-frame limit counts
        // only frames the guard lets through.
        for ( int i = 0; i < 3000 && !World.Instance.IsSimulationPaused; i += GameSession.PopupGuardHolds() ? 0 : 1 )
        {
            NewGame.DismissWindows();
            // The pause button logic is called only while the player's speed is non-zero and no
            // ability uses are queued. The loop goes on until the world reports it is paused.
            if ( World.Instance.SimulationSpeedSetByPlayer != 0 && !Game.Instance.GetHasQueuedAbilityUses() )
                Game.Instance.DoPauseButtonLogic();
            GameSession.RunFrames( 1 );
        }
        Assert.True( World.Instance.IsSimulationPaused );
    }

    /// <summary>
    /// Single throws unless exactly one listed save has the name. ClearSelection comes first so an
    /// earlier selection is not loaded as well.
    /// </summary>
    private static void LoadFromTheLoadMenu( string Name )
    {
        LoadGameMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        GameSession.RunFrames( 2 );
        ZenmevelButtonFileDataSet list = GameSession.Field<ZenmevelButtonFileDataSet>( LoadGameMenu.Instance, "saveGameToggleSet" );
        list.ClearSelection();
        list.AddSelectedItem( list.GetItems().Single( f => f.Filename == Name ) );
        GameSession.ClickButton( LoadGameMenu.Instance, "Load" );
    }

    /// <summary>The world as a save holds it, but for the news ticker's offset, which scrolls every frame.</summary>
    private static string SerializeWorld()
    {
        // The offset is zeroed only while serializing and is then restored, so two snapshots taken
        // frames apart can match and the ticker continues from where it was.
        float tickerOffset = World.Instance.BleatNewsTickerXOffsetOfLeftmostItem;
        World.Instance.BleatNewsTickerXOffsetOfLeftmostItem = 0;
        ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer();
        World.Instance.SerializeWorldMetadataTo( buffer, false );
        World.Instance.BleatNewsTickerXOffsetOfLeftmostItem = tickerOffset;
        return buffer.ToString();
    }

    /// <summary>
    /// What the player sees of the world, including what the loader rebuilds rather than reads:
    /// the month, credit and techs, each race's standing, each node's owner, people, contracts and
    /// armadas, and the player's fleet.
    /// </summary>
    private static List<string> WorldState()
    {
        // Each race and node gives one line. A "!" marks a contract or armada whose ParentNode is
        // not the node listing it, so a loader that links it to the wrong parent changes the text.
        // Month and attitudes are rounded to three and one decimals.
        World w = World.Instance;
        List<string> state = new List<string>
        {
            "month " + w.SolarMonths.ToString( "0.000" ) + " credit " + w.Credit + " race " + w.PlayerRace + " planets " + w.AllPlanets.Count,
            "techs " + string.Join( ",", Enumerable.Range( 0, (int)TechType.Length ).Where( t => w.PlayerTechs[(TechType)t] ) ),
            "fleet " + w.GetHomeFleet().PrimaryKeyID + " at " + w.GetHomeFleet().Location + " ship " + w.HomeFleet.ShipType + " lost hull " + w.HomeFleet.LostHullHealth,
        };
        foreach ( RaceState race in w.Races )
            state.Add( race.Type + " alive " + race.GetIsStillAlive( false ) + " " + race.CurrentAlliance + " population " + race.GetSystemWideTotalPopulation( true )
                + " attitudes " + string.Join( ",", w.Races.Select( r => race.GetAttitude( r.Type ).ToString( "0.0" ) ) )
                + " relations " + string.Join( ",", race.RelationStatusTowardsAllRaces ) );
        foreach ( MetaMapNode node in w.AllMetaMapNodes )
            state.Add( node.PrimaryKeyID + " " + node.TypeData.Type + " " + node.Owner.Type + " at " + node.Location + " population " + node.GetTotalPopulation( true )
                + " contracts " + string.Join( ",", node.Contracts.Select( c => c.TypeData.Type + "#" + c.PrimaryKeyID + ( c.ParentNode == node ? "" : "!" ) ) )
                + " armadas " + string.Join( ",", node.DefenseArmadas.Select( a => a.CurrentPriority + ":" + a.GetEffectivePowerLevel() + ( a.ParentNode == node ? "" : "!" ) ) )
                + " attacked by " + node.CurrentlyUnderAttackBy_Armadas.Count );
        return state;
    }

    private static string SerializeProfile( PlayerProfile Profile )
    {
        ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer();
        Profile.SerializePlayerProfileMetadataTo( buffer );
        return buffer.ToString();
    }

    private static string SerializeStatistics( StatisticSet Statistics )
    {
        StringBuilder builder = new StringBuilder();
        Statistics.SerializeToStringBuilder( builder, "Check" );
        return builder.ToString();
    }

    /// <summary>
    /// For example, "Midgame" becomes CurrentDirectory + "Save/Midgame.save".
    /// </summary>
    private static string SavePath( string Name )
    {
        return Configuration.CurrentDirectory + "Save/" + Name + ".save";
    }
}
