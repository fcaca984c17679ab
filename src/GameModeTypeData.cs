using System;
using System.Collections.Generic;

/// <summary>
/// Per-value data for GameModeType: the endings each mode adds to the standard ones.
/// </summary>
public class GameModeTypeData
{
    public readonly GameModeType Type;

    public static GameModeTypeData[] Lookup = new GameModeTypeData[(int)GameModeType.Length];
    private static bool HasInitialized = false;
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;

        for ( GameModeType i = GameModeType.None; i < GameModeType.Length; i++ )
            { Lookup[(int)i] = new GameModeTypeData(i); }
    }

    public GameModeTypeData(GameModeType Type)
    {
        this.Type = Type;

        switch ( this.Type )
        {
            case GameModeType.None:
            case GameModeType.Length:
            case GameModeType.Standard:
            case GameModeType.Betrayal_EXP1:
            case GameModeType.Invasion_EXP1:
            case GameModeType.TechRace_EXP2:
                break;
            default:
                throw new Exception("GameModeTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!");
        }
    }

    /// <summary>
    /// Checks the win and loss conditions of this mode, and ends the campaign when one is met.
    /// Returns true when the campaign has ended. The standard mode has no endings of its own.
    /// </summary>
    public bool CheckForModeSpecificVictoryOrLossConditions()
    {
        World world = World.Instance;
        switch ( this.Type )
        {
            case GameModeType.Betrayal_EXP1:
                {
                    // The player's chosen race is lost: game over. It holds every planet: won.
                    RaceState chosen = world.PlayerRace.GetData().State;
                    if ( !chosen.GetIsStillAlive( false ) )
                    {
                        EndCampaign( false, null );
                        NotificationTypeData.Hook_GameLostViaChosenRaceDestroyed_BetrayalMode();
                        return true;
                    }
                    if ( !world.GetDoesAnyRaceMeet( ( state ) => state != chosen && state.GetIsStillAlive( false ) ) )
                    {
                        EndCampaign( true, NotificationTypeData.Hook_GameWon_BetrayalMode() );
                        return true;
                    }
                }
                break;
            case GameModeType.Invasion_EXP1:
                {
                    // No race outside the Obscura's is left: game over. The Obscura's race has no
                    // planet left: won.
                    if ( !world.GetDoesAnyRaceMeet( ( state ) => !state.IsObscuraInvadedRace && state.GetIsStillAlive( false ) ) )
                    {
                        EndCampaign( false, null );
                        NotificationTypeData.Hook_GameLostViaObscuraTookAllPlanets_InvasionMode();
                        return true;
                    }
                    if ( !world.GetDoesAnyRaceMeet( ( state ) => state.IsObscuraInvadedRace && state.GetIsStillAlive( false ) ) )
                    {
                        EndCampaign( true, NotificationTypeData.Hook_GameWon_InvasionMode() );
                        return true;
                    }
                }
                break;
            case GameModeType.TechRace_EXP2:
                {
                    // The player (RaceType.None) knows every tech the race needs: won. Another race
                    // gets there first, or is the only race left alive: game over.
                    RaceState player = RaceType.None.GetData().State;
                    if ( player.GetTechnologyKnownCount_ForTechRace_EXP2() >= player.GetTechnologyNeededCount_ForTechRace_EXP2() )
                    {
                        EndCampaign( true, NotificationTypeData.Hook_GameWon_TechRaceMode() );
                        return true;
                    }
                    RaceState lastAlive = null;
                    int aliveCount = 0;
                    for ( int i = 0; i < world.Races.Count; i++ )
                    {
                        RaceState state = world.Races[i];
                        if ( !state.GetIsStillAlive( false ) )
                            continue;
                        if ( state.GetTechnologyKnownCount_ForTechRace_EXP2() >= state.GetTechnologyNeededCount_ForTechRace_EXP2() )
                        {
                            EndCampaign( false, null );
                            NotificationTypeData.Hook_GameLostViaAnotherRaceWinningTechRace_TechRaceMode( state.TypeData.Type );
                            return true;
                        }
                        lastAlive = state;
                        aliveCount++;
                    }
                    if ( aliveCount == 1 )
                    {
                        EndCampaign( false, null );
                        NotificationTypeData.Hook_GameLostViaOneRaceTookAllPlanets_TechRaceMode( lastAlive.TypeData.Type );
                        return true;
                    }
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Records the result once per game in the profile and clears the game, as the standard
    /// endings in World do. The win pages are fetched by the caller before the clear and queued
    /// after it; a loss queues its pages through its hook after this returns.
    /// </summary>
    private static void EndCampaign( bool Won, List<NarrativePage> PagesToShow )
    {
        World world = World.Instance;
        List<string> identifiers;
        if ( Won )
        {
            world.ConclusionType = CampaignConclusionType.Won;
            identifiers = Game.Instance.CurrentLocalPlayerProfile.UniqueFullGameIdentifiersWon;
        }
        else
        {
            world.ConclusionType = CampaignConclusionType.Lost;
            identifiers = Game.Instance.CurrentLocalPlayerProfile.UniqueFullGameIdentifiersLost;
        }
        if ( !identifiers.Contains( world.UniqueGameIdentifier ) )
        {
            identifiers.Add( world.UniqueGameIdentifier );
            Game.Instance.CurrentLocalPlayerProfile.SaveToDisk();
        }
        if ( Won )
            Achievement.CheckUpon_GameWin();

        Game.Instance.ClearAllTraceOfExistingGame();
        Game.Instance.CancelAllQueuedAbilityUses();
        Game.Instance.SetRunStatus( RunStatus.GameStart );
        if ( PagesToShow != null )
        {
            for ( int i = 0; i < PagesToShow.Count; i++ )
                World.Instance.QueueNarrativePage( PagesToShow[i], true );
        }
    }
}
