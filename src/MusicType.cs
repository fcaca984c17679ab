using UnityEngine;
public enum MusicType
{
    None,
    TitleTheme,

    Acutians,
    Andors,
    Burlusts,
    Boarines,
    Evucks,
    Peltians,
    Thoraxians,
    Skylaxians,

    GeneralCombatMusic,

    BlackMarket,
    Outpost,
    VictoryEntireGame,
    DefeatEntireGame,

    //if issues loading a file, just be sure the name here matches the filename and has the .ogg extension
    VictoryBattle,
    BurlustsBattleTheme,

    /// <summary>
    /// Length is 17, one past BurlustsBattleTheme; new tracks go above it.
    /// </summary>
    Length
}
