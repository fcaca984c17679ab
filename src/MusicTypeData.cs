/*
 * Builds, for each music category, the list of .ogg file paths that may play for it, rooted at
 * Configuration.CurrentDirectory. The constructor picks paths by category and adds extra tracks
 * from the expansion folder whenever that expansion is not reported missing. The general combat
 * category instead scans folders for every .ogg file. Initialize fills the static Lookup table
 * once, with one entry per enum value below Length, so Game.Instance must already be able to
 * report expansion status when it runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class MusicTypeData
{
    public MusicType Type;
    /// <summary>
    /// Filled only by the constructor; readonly fixes the list reference, not its contents.
    /// </summary>
    public readonly List<String> MusicListFull = new List<String>();
    public readonly List<String> MusicListWorking = new List<string>();
    public MusicTypeData( MusicType Type )
    {
        this.Type = Type;
        switch ( this.Type )
        {
            case MusicType.None:
                break;
            case MusicType.TitleTheme:
                MusicListFull.Add(Configuration.CurrentDirectory + "Music/TitleTheme.ogg");
                break;
            case MusicType.VictoryBattle:
                MusicListFull.Add(Configuration.CurrentDirectory + "Music/Ingame/Victory.ogg");
                break;
            case MusicType.VictoryEntireGame:
                MusicListFull.Add(Configuration.CurrentDirectory + "Music/LayDownYourArms.ogg");
                break;
            case MusicType.Burlusts:
            case MusicType.Evucks:
            case MusicType.Peltians:
            case MusicType.Thoraxians:
            case MusicType.Skylaxians:
                // The file name comes from the enum name, so Peltians gives
                // "Music/Ingame/Peltians.ogg" and, with the expansion,
                // "Expansions/1/Music/Ingame/Peltians2.ogg".
                MusicListFull.Add(Configuration.CurrentDirectory + "Music/Ingame/" + this.Type.ToString() + ".ogg");
                if (Game.Instance.GetExpansionStatus( Expansion.BetrayedHope ) != ExpansionsStatus.Missing )
                    MusicListFull.Add(Configuration.CurrentDirectory + "Expansions/1/Music/Ingame/" + this.Type.ToString() + "2.ogg");
                break;
            case MusicType.Acutians:
            case MusicType.Andors:
            case MusicType.Boarines:
                MusicListFull.Add(Configuration.CurrentDirectory + "Music/Ingame/" + this.Type.ToString() + ".ogg");
                if ( Game.Instance.GetExpansionStatus( Expansion.BetrayedHope ) != ExpansionsStatus.Missing )
                {
                    MusicListFull.Add(Configuration.CurrentDirectory + "Expansions/1/Music/Ingame/" + this.Type.ToString() + "2.ogg");
                    MusicListFull.Add(Configuration.CurrentDirectory + "Expansions/1/Music/Ingame/" + this.Type.ToString() + "3.ogg");
                }
                break;
            case MusicType.BlackMarket:
            case MusicType.DefeatEntireGame:
            case MusicType.BurlustsBattleTheme:
                MusicListFull.Add(Configuration.CurrentDirectory + "Music/Ingame/" + this.Type.ToString() + ".ogg");
                break;
            case MusicType.Outpost:
                // Outpost reuses the black market track rather than a file named after itself.
                MusicListFull.Add(Configuration.CurrentDirectory + "Music/Ingame/BlackMarket.ogg");
                break;
            case MusicType.GeneralCombatMusic:
                // Takes every .ogg in the folder; if the folder does not exist, Directory.GetFiles
                // throws and construction fails.
                String[] combatFiles = Directory.GetFiles(Configuration.CurrentDirectory + "Music/Ingame/Combat/", "*.ogg");
                for ( int i = 0; i < combatFiles.Length; i++ )
                    MusicListFull.Add( combatFiles[i] );
                if ( Game.Instance.GetExpansionStatus( Expansion.BetrayedHope ) != ExpansionsStatus.Missing )
                {
                    combatFiles = Directory.GetFiles(Configuration.CurrentDirectory + "Expansions/1/Music/Ingame/Combat/", "*.ogg");
                    for (int i = 0; i < combatFiles.Length; i++)
                        MusicListFull.Add(combatFiles[i]);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Indexed by (int)MusicType, with one slot for each value below Length; entries stay null
    /// until Initialize runs.
    /// </summary>
    public static MusicTypeData[] Lookup = new MusicTypeData[ (int)MusicType.Length ];
    private static bool HasInitialized = false;
    public static void Initialize()
    {
        if ( HasInitialized )
            return;

        // The flag is set before the loop, so if a constructor throws partway, later slots stay
        // null and a second call returns at once.
        HasInitialized = true;
        for (MusicType i = MusicType.None; i < MusicType.Length; i++)
            Lookup[ (int)i ] = new MusicTypeData( i );
    }
}
