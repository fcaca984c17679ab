using UnityEngine;

/// <summary>
/// Values are ordinals in declaration order, not the digits in the names: None is 0 and _0600 is 4.
/// Ordering comparisons match release order only while entries stay in sequence, so never insert or
/// reorder earlier entries, or every later value would shift.
/// </summary>
public enum GameVersion
{
    None,
    _0100,
    _0101,
    _0102,
    _0600,
    _0601,
    _0700,
    _0701,
    _0702,
    _0800,
    _0801,
    _0802,
    _0803,
    _0804,
    _0805,
    _0806,
    _0807,
    _0808,
    _0809,
    _0810, //UI/HAM

    _0811, //Consolidation (no additions)

    _0812, //Being Start
    _0813,
    _0814, //Being
    _0815, //Being
    _0816, //Being
    _0817, //Being
    _0818, //Being
    _0819, //Being
    _0820, //Being, consolidation + first reports from people of issues

    //0.82 onwards are the #v recalcitrant changes, and RTS/combat leftover from 0.56
    _0850,
    _0851,
    _0852,
    _0853,
    _0854,
    _0855,
    _0856,
    _0857,
    _0858,
    _0859,
    _0860,
    _0861,
    _0862,
    _0900,
    _0901,
    _0902,
    _0903,
    _0904,
    _0905,
    _0906, 
    _0990, //Consolidation period (no additions)

    //0.90 comes first, because that included all 0.82-0.90 changes below
    //1.00x was the task tree and the combat of 0.057,
    //1.01x are the standard improement
    //1.02x are the mission system (and generic stuff on top)
    _1000,
    _1001,
    _1002,
    _1003,
    _1004,
    _1005,
    _1006,
    _1007,
    _1008,
    _1009,
    _1010,
    _1011,
    _1012,
    _1013,
    _1014,
    _1015, //0.56....a ton of the boredom mode...PAIN?

    _1016, //Start
    _1017,
    _1018,
    _1019, //actual start
    _1020,
    _1021,
    _1022, //actual work begins Sep 18!
    _1023,
    _1024, //Actual Work
    _1025, //Actual work
    _1026, //Actual work
    _1027, //Actual work
    _1028, //Actual work

    _1029, //Consolidation ( no major additions except tooltips, but minor stuff), Sep 18

    _1030, //Stabilizing for Password system and post-spacefaring play
    _1031,

    _1032, //Password System...BIG umbrella over a bunch of stuff

    _1033, //Password + indirect fixes
    _1034,
    _1035,
    _1036,
    _1037,

    _1038, //Consolidation + Compscan (no additions)

    _1039, //Exp1: Betrayal
    _1040,
    _1041, //consolidation...of sorts
    _1042,
    _1043, //Exp1: invasion
    _1044, //consolidation + full mod support v1

    _1500, //OFFICIAL 15!!
    _1501, //not hell bent on including some minor things though...give myself some flex for this version
    _1502, //minor ham change, and that's it. Very small release.

    _1600,
    _1601,
    _1602,
    _1603,
    _1604,
    _1605, //TechRace Expansion improvements (QoL, AI, big balance)

    _1606, //Small improvements/fixes
    _1607, //Small improvements/fixes + my next PC
    _1608,
    _1609,
    _1610, //More fixes
    _1611, //A few more fixes we were hoping for


    _1700, //Final version of 16, including several QoL, bug fixes, and FTL buff edits
    _1701,
    _1702,


    _1900, //Exp2: TechRace, meant to celebrate new content mostly. Lots of new ship designs
    _1901,


    _2000, //Language translation pass, and Spanish edition of the game (independent of expansions I think?)
    _2001,
    _2002,
    _2003,
    _2004,
    _2005,
    _2006,
    _2007,
    _2008,
    _2009,
    _2010,
    _2011,
    _2012,
    _2013,
    _2014,
    _2015,
    _2016,
    _2017,
    _2018,
    _2019,
    _2020,
    _2021,
    _2022, //non-EXP balance tweaks

    /// <summary>
    /// Gaps in the names leave no gaps in the values, so _2022 and _3000 are neighbours.
    /// </summary>
    _3000,
    _3001,
    _3002,
    _3003,
    _3004,
    _3005,

    /// <summary>
    /// Next stays last and is one past the newest version; new versions go directly above it.
    /// </summary>
    Next
}
