using CombatSideType = CombatSide.CombatSideType;
using UnityEngine;
using Xunit;

/// <summary>
/// Combat as the player reaches it: a quick-start game (whose first fight is fought through), then
/// combat practice, its window opened as its solar map button does. Orders are given with the keys
/// the game binds: R twice a turn (stay in place, autofire, commit), 1 to 3 to pick the direct-fire
/// weapon, 4 to 9 for the other flagship abilities, the period key for combat speed and Escape to
/// leave a concluded fight.
/// </summary>
public class CombatTests : IClassFixture<CombatTests.BackToMainMenu>
{
    /// <summary>Other test classes expect the main menu: the game is quit to it after these tests.</summary>
    public class BackToMainMenu : IDisposable
    {
        public void Dispose()
        {
            if ( GameSession.Logic == null || Game.Instance.RunStatus == RunStatus.GameStart )
                return;
            Game.Instance.CancelAllQueuedAbilityUses();
            Game.Instance.QueueAbilityUse( QueuedAbilityUse.Create( AbilityType.QuitGame ) );
            for ( int i = 0; i < 600 && Game.Instance.RunStatus != RunStatus.GameStart; i++ )
                Program.RunFrame( GameSession.Logic );
            GameSession.RunFrames( 10 );
        }
    }

    [Fact]
    public void PracticeBattleIsFoughtToAConclusionAndTheGameReturnsToTheSolarMap()
    {
        MetaMapNode dockedAt = ReachTheSolarMap();
        string errorsBefore = LoggedErrors();

        // Three Claymores alone may all be shot down before one of their shots arrives, or before
        // turn 3, by a flagship whose random loadout outranges them. The pirate flagship Raven is
        // fast and heavily hulled: it reaches the flagship by turn 3 and lasts past it.
        CombatEncounter combat = StartPractice( ( ShipType.Claymore, 3 ), ( ShipType.PirateFlagshipRaven, 1 ) );
        Assert.Equal( ScenarioType.CombatPractice, combat.Scenario );
        Assert.Equal( CombatSideType.Player, combat.PlayerShip.Side.SideType );
        CombatSide enemies = combat.Sides.Find( side => side.SideType != CombatSideType.Player );
        Assert.Equal( 3, enemies.GetCountOfShipsMatching( ship => ship.Design.TypeData.Type == ShipType.Claymore ) );
        Assert.Equal( 1, enemies.GetCountOfShipsMatching( ship => ship.Design.TypeData.Type == ShipType.PirateFlagshipRaven ) );
        Assert.True( enemies.GetIsHostileTowardsPlayer() );
        int enemyHullAtStart = EnemyHull( combat );
        Dictionary<int, Vector2> enemyStart = new Dictionary<int, Vector2>();
        enemies.DoForShips( ship => enemyStart[ship.PrimaryKeyID] = ship.WorldLocation );

        bool sawShots = false;
        bool enemiesMoved = false;
        bool pickedWeapon = false;
        FightUntil( () =>
        {
            sawShots |= combat.Shots.Count > 0;
            enemies.DoForShips( ship => enemiesMoved |= ship.WorldLocation != enemyStart[ship.PrimaryKeyID] );
            if ( combat.CurrentTurn == 3 && !pickedWeapon )
            {
                pickedWeapon = true;
                GameSession.PressKey( KeyCode.Alpha2 );
            }
            return combat.GetCombatConclusion() != ContractConclusionType.NotConcluded;
        } );

        Assert.Equal( 2f, World.Instance.CombatSpeedRequestedByPlayer );
        Assert.True( sawShots );
        Assert.True( enemiesMoved );
        Assert.True( combat.Stats_PlayerShieldDamageTaken + combat.Stats_PlayerHullDamageTaken > 0 );
        Assert.True( combat.CurrentTurn > 3 );
        Assert.Equal( 1, World.Instance.HomeFleet.LastDirectFireWeaponIndex );
        Assert.True( EnemyHull( combat ) < enemyHullAtStart );
        Assert.Equal( ContractConclusionType.Won, combat.GetCombatConclusion() );
        Assert.Equal( 0, enemies.GetCountOfShipsMatching( ship => ship.GetCurrentHullStrength() > 0 ) );

        PressEscape();
        GameSession.RunFrames( 30 );
        Assert.Null( World.Instance.CurrentCombat );
        Assert.Same( dockedAt, World.Instance.GetHomeFleetDockedNode( false, false ) );
        Assert.Equal( errorsBefore, LoggedErrors() );
    }

    [Fact]
    public void ShipThatMayBeBoardedForABribeItemIsStillSoAfterTheBattleIsSavedAndLoaded()
    {
        ReachTheSolarMap();
        CombatEncounter combat = StartPractice( ( ShipType.Claymore, 2 ) );
        // One is marked as a pirate convoy's freighters are when their fight is set up.
        Ship marked = combat.GetFirstShipMatching( ship => ship.Design.TypeData.Type == ShipType.Claymore );
        marked.PlayerMayBoardToStealBribeItem = true;

        CombatEncounter loaded = Deserialize( Serialize( combat ) );
        Assert.True( loaded.GetShipByID( marked.PrimaryKeyID ).PlayerMayBoardToStealBribeItem );
        Assert.Equal( 1, loaded.GetCountOfShipsMatching( ship => ship.PlayerMayBoardToStealBribeItem ) );

        FightUntil( () => loaded.GetCombatConclusion() != ContractConclusionType.NotConcluded );
        PressEscape();
        GameSession.RunFrames( 30 );
        Assert.Null( World.Instance.CurrentCombat );
    }

    [Fact]
    public void PracticeOffersEveryShipThatCanFightAndNoPlayerOnlyOrPowerupShip()
    {
        ReachTheSolarMap();
        CombatPracticeWindow.Instance.Show();
        GameSession.RunFrames( 2 );
        List<ShipType> offered = CombatPracticeWindow.Instance.ShipTypeDropdowns[0].GetItems();
        CombatPracticeWindow.Instance.CombatPracticeWindow_Cancel( false );
        GameSession.RunFrames( 2 );

        Assert.Equal( ShipType.None, offered[0] );
        Assert.Contains( ShipType.AcutianExecutor, offered );
        Assert.DoesNotContain( ShipType.AcutianExecutor_PlayerVersion, offered );
        for ( ShipType type = ShipType.SpyProbe_Acutian; type < ShipType.Length; type++ )
        {
            ShipTypeData data = type.GetData();
            if ( data.MinSpeedMultiplier <= 0 || data.IsInvalidForCombatPractice || data.CanOnlyBePlayerShip || data.IsPowerup )
                Assert.DoesNotContain( type, offered );
        }
        List<string> names = offered.GetRange( 1, offered.Count - 1 ).ConvertAll( type => type.GetData().Name );
        List<string> sorted = new List<string>( names );
        sorted.Sort( ( left, right ) => left.CompareTo( right ) );
        Assert.Equal( sorted, names );
        Assert.Null( World.Instance.CurrentCombat );
    }

    [Fact]
    public void ShipsThatKeepOthersAtADistanceStartApartFromEachOther()
    {
        ReachTheSolarMap();
        // Practice ships are seeded at random 1000 to 2000 units out: some of twenty troop ships
        // land within the 300 units each keeps every other ship at, and are moved apart. Those
        // then within their weapon range of the flagship are pushed out to it, which may bring
        // them together again: only the others are compared, where the first turn began.
        CombatEncounter combat = StartPractice( ( ShipType.TroopShip, 20 ) );
        List<Ship> troopShips = new List<Ship>();
        combat.DoForShips( ship => { if ( ship.Design.TypeData.Type == ShipType.TroopShip ) troopShips.Add( ship ); } );
        Assert.Equal( 20, troopShips.Count );
        List<Ship> notPushed = troopShips.FindAll( ship => ship.OriginalLocationThisTurn.GetDistanceTo( combat.PlayerShip.OriginalLocationThisTurn, true ) > ship.GetLargestWeaponAttackRange() + 101 );
        Assert.True( notPushed.Count > 5 );
        int keepAway = ShipType.TroopShip.GetData().AllOtherShipsMustStartAtLeastThisFarFromHere;
        for ( int i = 0; i < notPushed.Count; i++ )
            for ( int j = i + 1; j < notPushed.Count; j++ )
                Assert.True( Mat.ApproxDistanceBetweenPointsFast( notPushed[i].OriginalLocationThisTurn, notPushed[j].OriginalLocationThisTurn, keepAway ) >= keepAway, "ship " + notPushed[i].PrimaryKeyID + " starts on ship " + notPushed[j].PrimaryKeyID );

        troopShips.ForEach( ship => ship.TakeDamage( ship.GetCurrentHullStrength(), null, null, true, false ) );
        FightUntil( () => combat.GetCombatConclusion() != ContractConclusionType.NotConcluded );
        PressEscape();
        GameSession.RunFrames( 30 );
        Assert.Null( World.Instance.CurrentCombat );
    }

    [Fact]
    public void BattleSavedWithAShotOfADestroyedShipInFlightLoadsAndIsFoughtOn()
    {
        ReachTheSolarMap();
        string errorsBefore = LoggedErrors();
        CombatEncounter combat = StartPractice( ( ShipType.Claymore, 3 ) );
        Shot orphan = null;
        FightUntil( () =>
        {
            orphan = combat.Shots.Find( shot => shot.Origin.ParentShip.Side.SideType != CombatSideType.Player );
            return orphan != null;
        } );
        Ship firedBy = orphan.Origin.ParentShip;
        firedBy.TakeDamage( firedBy.GetCurrentHullStrength(), null, null, true, false );
        firedBy.Side.CheckForRemovedOrDestroyedObjects();
        Assert.Null( combat.GetShipByID( firedBy.PrimaryKeyID ) );

        int shotsOfShipsInPlay = combat.Shots.FindAll( shot => combat.GetShipByID( shot.Origin.ParentShip.PrimaryKeyID ) != null ).Count;
        Assert.True( shotsOfShipsInPlay < combat.Shots.Count );
        string saved = Serialize( combat );
        CombatEncounter loaded = Deserialize( saved );

        Assert.Same( loaded, World.Instance.CurrentCombat );
        Assert.Equal( combat.Scenario, loaded.Scenario );
        Assert.Equal( combat.CurrentTurn, loaded.CurrentTurn );
        Assert.Equal( combat.PlayerShip.PrimaryKeyID, loaded.PlayerShip.PrimaryKeyID );
        Assert.Equal( combat.PlayerShip.GetCurrentHullStrength(), loaded.PlayerShip.GetCurrentHullStrength() );
        for ( int i = 0; i < combat.Sides.Count; i++ )
            Assert.Equal( HullsByShipID( combat.Sides[i] ), HullsByShipID( loaded.Sides[i] ) );
        Assert.Equal( shotsOfShipsInPlay, loaded.Shots.Count );
        Assert.All( loaded.Shots, shot => Assert.Same( shot.Origin.ParentShip, loaded.GetShipByID( shot.Origin.ParentShip.PrimaryKeyID ) ) );
        string resaved = Serialize( loaded );
        Deserialize( resaved );
        Assert.Equal( resaved, Serialize( World.Instance.CurrentCombat ) );

        CombatEncounter reloaded = World.Instance.CurrentCombat;
        FightUntil( () => reloaded.GetCombatConclusion() != ContractConclusionType.NotConcluded );
        PressEscape();
        GameSession.RunFrames( 30 );
        Assert.Null( World.Instance.CurrentCombat );
        Assert.Equal( errorsBefore, LoggedErrors() );
    }

    [Fact]
    public void EnemyFireTakesTheFlagshipsShieldsFirstAndTheFlagshipIsSavedFromDeathWhichEndsPracticeUndecided()
    {
        ReachTheSolarMap();
        CombatEncounter combat = StartPractice( ( ShipType.Claymore, 1 ) );
        Ship flagship = combat.PlayerShip;
        ShipSystem gun = combat.GetFirstShipMatching( ship => ship.Design.TypeData.Type == ShipType.Claymore ).Systems
            .Find( system => system.TypeData.Category == ShipSystemCategory.Weapon );
        int shields = flagship.GetCurrentShieldStrength();
        int hull = flagship.GetCurrentHullStrength();
        Assert.True( shields > 2 );

        flagship.TakeDamage( shields / 2, gun, null, true, true );
        Assert.InRange( flagship.GetCurrentShieldStrength(), 1, shields - 1 );
        Assert.Equal( hull, flagship.GetCurrentHullStrength() );

        flagship.TakeDamage( shields + hull, gun, null, true, true );
        Assert.Equal( 0, flagship.GetCurrentShieldStrength() );
        Assert.Equal( 1, flagship.GetCurrentHullStrength() );
        Assert.True( combat.WasPlayerSavedByNonPermadeath );
        // The saving hit starts the withdrawal and adds a turn to it: the fight ends once that
        // turn has been played.
        Assert.Equal( 1, combat.TurnsLeftUntilWithdrawSuccessful );
        Assert.Equal( ContractConclusionType.NotConcluded, combat.GetCombatConclusion() );
        // Meanwhile the flagship holds its fire (Backspace: stay, hold fire, commit), so the fight
        // is not won instead.
        FightUntil( () =>
        {
            for ( int i = 0; i < 3 && combat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0 && !combat.NextTurn_HasSetAttack; i++ )
                GameSession.PressKey( KeyCode.Backspace );
            return combat.GetCombatConclusion() != ContractConclusionType.NotConcluded;
        } );
        Assert.Equal( ContractConclusionType.OverButInconclusive, combat.GetCombatConclusion() );

        PressEscape();
        GameSession.RunFrames( 30 );
        Assert.Null( World.Instance.CurrentCombat );
    }

    [Fact]
    public void AnInterceptorDeflectsMoreOfAHitTheFasterItFlies()
    {
        ReachTheSolarMap();
        CombatEncounter combat = StartPractice( ( ShipType.Interceptor, 1 ) );
        Ship interceptor = combat.GetFirstShipMatching( ship => ship.Design.TypeData.Type == ShipType.Interceptor );
        Assert.Equal( 0.5f, interceptor.Design.TypeData.DeflectionAtSpeedFactor );
        CombatSide player = combat.PlayerShip.Side;
        ShipSystemTypeData gun = combat.PlayerShip.Systems.Find( system => system.TypeData.Category == ShipSystemCategory.Weapon
            && system.TypeData.ApplyShipSpecificMultipliersToAttackPower( player, interceptor, 1000 ) > 0 ).TypeData;
        float HitAt( float ShareOfTopSpeed )
        {
            interceptor.LastEffectiveSpeed = ShareOfTopSpeed * interceptor.GetMaxVelocity( false, false );
            return gun.ApplyShipSpecificMultipliersToAttackPower( player, interceptor, 1000 );
        }

        float still = HitAt( 0 );
        // At a tenth of its top speed it turns a twentieth of the hit aside, at top speed half.
        Assert.Equal( still * 0.95f, HitAt( 0.1f ), still * 0.01f );
        Assert.Equal( still * 0.5f, HitAt( 1 ), still * 0.01f );

        FightUntil( () => combat.GetCombatConclusion() != ContractConclusionType.NotConcluded );
        PressEscape();
        GameSession.RunFrames( 30 );
        Assert.Null( World.Instance.CurrentCombat );
    }

    [Fact]
    public void FlagshipAbilityKeyUsesTheAbilityAndPlaysTheTurn()
    {
        ReachTheSolarMap();
        GameMechanicType.CombatSpecialAbilitiesAndFlagshipCustomization.GetData().ForceEnableOfGameMechanicIfNotAlreadyEnabled();
        ReachTheSolarMap();
        // The random loadout's abilities may find nothing to act on (no target in range, no enemy
        // gravity weapon) and are then not spent; a drone bay deploys whenever it is charged. One
        // that needs no gravity well is fitted through the customization window.
        FlagshipCustomizationWindow.Instance.Show();
        GameSession.RunFrames( 2 );
        List<ZenmevelSingleSelectDropdown<ShipSystemType>> slots = FlagshipCustomizationWindow.Instance.SpecialAbilityDropdowns;
        int slot = 3;
        ShipSystemType droneBay = ShipSystemType.None;
        for ( ; slot < 9; slot++ )
        {
            droneBay = slots[slot].GetItems().Find( type => type.GetData().Category == ShipSystemCategory.DroneBay && !type.GetData().RequiresGravityWell );
            if ( droneBay != ShipSystemType.None )
                break;
        }
        Assert.True( slot < 9, "no drone bay is unlocked for slots 4 to 9" );
        slots[slot].SetSelectedItem( droneBay );
        FlagshipCustomizationWindow.Instance.FlagshipCustomizationWindow_OK( false );
        GameSession.RunFrames( 2 );

        CombatEncounter combat = StartPractice( ( ShipType.Claymore, 3 ) );
        ShipSystem ability = combat.PlayerShip.GetNthSpecialAbility( slot );
        Assert.Equal( droneBay, ability.TypeData.Type );
        FightUntil( () => combat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0 && ability.GetCanDoDeployDrone( null ) == AbilityUseResultType.Unknown );
        int turn = combat.CurrentTurn;

        GameSession.PressKey( KeyCode.Alpha1 + slot );
        GameSession.RunFrames( 1 );

        Assert.Equal( 1, combat.Stats_SpecialAbilityUsesByType[ability.TypeData.Type] );
        Assert.Equal( turn + 1, combat.CurrentTurn );
        Assert.True( combat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn > 0 );
        Assert.Equal( PlayerAttackMode.HoldFire, combat.PlayerCurrentAttackMode );
        FightUntil( () => combat.GetCombatConclusion() != ContractConclusionType.NotConcluded );
        PressEscape();
        GameSession.RunFrames( 30 );
        Assert.Null( World.Instance.CurrentCombat );
    }

    [Fact]
    public void FlagshipCustomizationShowsTheLoadoutAndKeepsItButForTheSlotChanged()
    {
        ReachTheSolarMap();
        GameMechanicType.CombatSpecialAbilitiesAndFlagshipCustomization.GetData().ForceEnableOfGameMechanicIfNotAlreadyEnabled();
        ReachTheSolarMap();
        List<ShipSystemType> before = World.Instance.HomeFleet.SpecialAbilities.ConvertAll( ability => ability.SystemType );
        Assert.Equal( 9, before.Count );

        FlagshipCustomizationWindow.Instance.Show();
        GameSession.RunFrames( 2 );
        Assert.True( GameSession.IsDrawn( FlagshipCustomizationWindow.Instance ) );
        List<ZenmevelSingleSelectDropdown<ShipSystemType>> slots = FlagshipCustomizationWindow.Instance.SpecialAbilityDropdowns;
        Assert.Equal( before, slots.ConvertAll( slot => slot.GetSelectedItem() ) );

        ShipSystemType other = slots[3].GetItems().Find( type => type != before[3] );
        Assert.NotEqual( ShipSystemType.None, other );
        ClickRow( slots[3], other );
        Assert.Equal( other, slots[3].GetSelectedItem() );
        FlagshipCustomizationWindow.Instance.FlagshipCustomizationWindow_OK( false );
        GameSession.RunFrames( 2 );

        before[3] = other;
        Assert.Equal( before, World.Instance.HomeFleet.SpecialAbilities.ConvertAll( ability => ability.SystemType ) );
        Assert.False( GameSession.IsDrawn( FlagshipCustomizationWindow.Instance ) );
    }

    /// <summary>
    /// Starts a quick-start game if none is running, then plays on (reading narrative pages,
    /// closing popups, result screens and windows left open, fighting any combat) until the fleet
    /// is docked on the solar map with nothing open. Returns the node the fleet is docked at.
    /// </summary>
    private static MetaMapNode ReachTheSolarMap()
    {
        // The tests of this class go on in one game, which its fixture quits at the end.
        if ( GameSession.Logic == null || Game.Instance.RunStatus == RunStatus.GameStart )
        {
            GameSession.StartToMainMenu();
            // One world in every run: how long the practice fights last depends on it.
            GameSession.SeedRandom( 1 );
            NewGameQuickStart.Instance.StartGame();
        }
        // Frames the popup guard holds are not counted.
        int quietFrames = 0;
        for ( int i = 0; i < 6000 && quietFrames < 30; i += GameSession.PopupGuardHolds() ? 0 : 1 )
        {
            bool busy = true;
            if ( World.Instance.QueuedNarrativePages.Count > 0 )
                NarrativeWindow.Instance.DoOKButtonClickBehavior();
            else if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
                Popup.Instance.HandleOKClick( false );
            else if ( PostContractResultsWindow.Instance.ShouldBeDrawnNextGUIFrame )
                PostContractResultsWindow.Instance.Close();
            else if ( CombatPracticeWindow.Instance.ShouldBeDrawnNextGUIFrame )
                CombatPracticeWindow.Instance.Close();
            else if ( FlagshipCustomizationWindow.Instance.ShouldBeDrawnNextGUIFrame )
                FlagshipCustomizationWindow.Instance.Close();
            else if ( World.Instance.CurrentCombat != null )
                GiveOrders( World.Instance.CurrentCombat, true );
            else
                busy = false;
            quietFrames = busy ? 0 : quietFrames + 1;
            Program.RunFrame( GameSession.Logic );
        }
        MetaMapNode docked = World.Instance.GetHomeFleetDockedNode( false, false );
        Assert.NotNull( docked );
        return docked;
    }

    /// <summary>Picks the ships in the first rows of the practice window and presses its OK.</summary>
    internal static CombatEncounter StartPractice( params (ShipType Type, int Count)[] Rows )
    {
        CombatPracticeWindow.Instance.Show();
        GameSession.RunFrames( 2 );
        Assert.True( GameSession.IsDrawn( CombatPracticeWindow.Instance ) );
        for ( int row = 0; row < CombatPracticeWindow.Instance.ShipTypeDropdowns.Count; row++ )
        {
            CombatPracticeWindow.Instance.QuantityDropdowns[row].SetSelectedItem( row < Rows.Length ? Rows[row].Count : 0 );
            CombatPracticeWindow.Instance.ShipTypeDropdowns[row].SetSelectedItem( row < Rows.Length ? Rows[row].Type : ShipType.None );
        }
        CombatPracticeWindow.Instance.CombatPracticeWindow_OK( false );
        GameSession.RunFrames( 2 );
        Assert.NotNull( World.Instance.CurrentCombat );
        Assert.NotNull( World.Instance.CurrentCombat.PlayerShip );
        return World.Instance.CurrentCombat;
    }

    /// <summary>Opens the dropdown with a click, then clicks the row of Item in its list.</summary>
    private static void ClickRow<T>( ZenmevelSingleSelectDropdown<T> Dropdown, T Item )
    {
        Rect box = GameSession.Field<Rect>( Dropdown, "lastAdjustedScreenBounds" );
        Program.Click( GameSession.Logic, new Vector2( box.x + box.width / 2, box.y + box.height / 2 ) );
        GameSession.RunFrames( 1 );
        Rect row = GameSession.Field<List<Rect>>( GameSession.Field<object>( Dropdown, "Popup" ), "itemLastRects" )[Dropdown.GetItems().IndexOf( Item )];
        Program.Click( GameSession.Logic, new Vector2( row.x + row.width / 2, row.y + row.height / 2 ) );
        GameSession.RunFrames( 1 );
    }

    /// <summary>
    /// Runs frames, giving the flagship its orders each turn, until Done says so. Frames the popup
    /// guard holds are not counted.
    /// </summary>
    private static void FightUntil( Func<bool> Done )
    {
        for ( int i = 0; i < 6000; )
        {
            if ( Done() )
                return;
            if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
                Popup.Instance.HandleOKClick( false );
            GiveOrders( World.Instance.CurrentCombat, false );
            i += GameSession.PopupGuardHolds() ? 0 : 1;
            Program.RunFrame( GameSession.Logic );
        }
        Assert.Fail( "the fight did not get there" );
    }

    /// <summary>
    /// The period key raises the combat speed to its top of 2. Between turns: R sets the flagship
    /// to stay and autofire, R again commits the turn. A concluded combat is left with Escape when
    /// LeaveWhenOver is set.
    /// </summary>
    private static void GiveOrders( CombatEncounter Combat, bool LeaveWhenOver )
    {
        if ( Combat.GetCombatConclusion() != ContractConclusionType.NotConcluded )
        {
            if ( LeaveWhenOver && leftCombat != Combat )
            {
                leftCombat = Combat;
                PressEscape();
            }
            return;
        }
        if ( World.Instance.CombatSpeedRequestedByPlayer < 2f )
            GameSession.PressKey( KeyCode.Period );
        if ( Combat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0 && !Combat.NextTurn_HasSetAttack )
            GameSession.PressKey( KeyCode.R );
    }

    private static CombatEncounter leftCombat;

    /// <summary>
    /// The game ignores Escape for 200 ms (by the clock) after a window opens, so that the press
    /// which opened it does not close it: a fight over within 200 ms of the practice window's OK
    /// would not be left. That time is waited out first.
    /// </summary>
    private static void PressEscape()
    {
        TimeSpan wait = Game.Instance.LastTimeWindowOpened.AddMilliseconds( 201 ) - DateTime.Now;
        if ( wait > TimeSpan.Zero )
            Thread.Sleep( wait );
        GameSession.PressKey( KeyCode.Escape );
    }

    private static int EnemyHull( CombatEncounter Combat )
    {
        int hull = 0;
        Combat.DoForSides( side =>
        {
            if ( side.SideType != CombatSideType.Player )
                side.DoForShips( ship => hull += ship.GetCurrentHullStrength() );
        } );
        return hull;
    }

    private static List<string> HullsByShipID( CombatSide Side )
    {
        List<string> hulls = new List<string>();
        Side.DoForShips( ship => hulls.Add( ship.PrimaryKeyID + ":" + ship.GetCurrentHullStrength() ) );
        return hulls;
    }

    private static string Serialize( CombatEncounter Combat )
    {
        ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer();
        Combat.SerializeTo( buffer, false );
        return buffer.ToString();
    }

    private static CombatEncounter Deserialize( string Saved )
    {
        return CombatEncounter.DeserializeFrom( ZenmevelDeserializationBuffer.Create( Saved ), false, Configuration.GetCurrentWorldVersion() );
    }

    /// <summary>The exceptions logged so far in the game's error files (not its notes of missing art).</summary>
    private static string LoggedErrors()
    {
        string text = "";
        foreach ( string file in new[] { "UnhandledErrors.txt", "MysteryErrors.txt" } )
        {
            string path = Configuration.CurrentDirectory + file;
            if ( File.Exists( path ) )
                text += string.Join( "\n", File.ReadAllLines( path ).Where( line => line.Contains( "Exception" ) ) );
        }
        return text;
    }
}
