/*
 * Holds the tuning values for each combat difficulty and builds them once into a static table
 * indexed by CombatDifficultyType, along with two sorted lists of enabled difficulties, one for
 * quick start and one for advanced start. Initialize constructs one entry per difficulty. The
 * constructor sets numeric values through a switch on the difficulty, then a sort order through a
 * second switch, and finally localized name and description text. GetData reads the table, so
 * Initialize must run first or it returns null. A small generic wrapper gives arrays indexed
 * directly by the enum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class CombatDifficultyExtensionMethods
{
  /// <summary>
  /// Indexes the table by the enum's integer value; before Initialize the slot is null, and a value
  /// outside the array throws.
  /// </summary>
  public static CombatDifficultyTypeData GetData(this CombatDifficultyType Type)
  {
    return CombatDifficultyTypeData.Lookup[(int)Type];
  }
}
/// <summary>
/// Fixed-size array sized from the integer value of the enum passed in; the indexer casts keys to
/// int, unset slots hold default(T), and keys at or past that size throw.
/// </summary>
public class ZenmevelEnumIndexedArray_CombatDifficultyType<T>
{
  readonly T[] internalArray = null;
  public ZenmevelEnumIndexedArray_CombatDifficultyType(CombatDifficultyType Length)
  {
    internalArray = new T[(int)Length];
  }
  public T this[CombatDifficultyType key]
  {
    get
    {
      return this.internalArray[(int)key];
    }
    set
    {
      this.internalArray[(int)key] = value;
    }
  }
}//End enum indexed array type
public class CombatDifficultyTypeData
{
  /// <summary>
  /// Filled by Initialize; a slot stays null for any value it doesn't construct.
  /// </summary>
  public static CombatDifficultyTypeData[] Lookup = new CombatDifficultyTypeData[(int)CombatDifficultyType.Length];
  static bool HasInitialized = false;
  public readonly CombatDifficultyType Difficulty;
  public readonly string JustTheName = "";
  public readonly string Description = "";
  /// <summary>
  /// Defaults to 10 and each defined difficulty overrides it, rising 10, 20, 20, 30, 40, 50 from
  /// YouAreSoOP to Misery.
  /// </summary>
  public readonly int FirstBattlePower = 10;
  /// <summary>
  /// One list entry per squadron, so repeated types count separately; the six defined difficulties
  /// add 2, 2, 4, 6, 6 and 6 entries.
  /// </summary>
  public readonly List<ShipType> FirstBattleEnemySqaudrons = new List<ShipType>();
  /// <summary>
  /// Min and max bounds come in pairs, and every defined difficulty sets the min below the max, for
  /// example 60 and 75 from LowerNormal upward.
  /// </summary>
  public readonly int MinAFAAttackCheckInterval;
  public readonly int MaxAFAAttackCheckInterval;
  public readonly int MinAssassinAttackCheckInterval;
  public readonly int MaxAssassinAttackCheckInterval;
  public readonly int FleetTechCeiling;
  public readonly int NumberOfSpyDronesPerRaceForDeliverSpacefaring;
  public readonly int NumberOfSpyDronesForSmuggleResistance;
  public readonly float ExtraFleetBasedSpyDronesForSmuggleResistanceMultiplier;
  /// <summary>
  /// Multipliers default to 1.0 so a difficulty that never sets one leaves that quantity unscaled;
  /// Easy never sets EveryoneDeploymentSpeedMultiplier, so it stays 1.0 while YouAreSoOP halves it
  /// with .5.
  /// </summary>
  public readonly float PlayerDirectDamageMultiplier = 1.0f;
  public readonly float AnythingButPlayerFlagshipRangeMultiplier = 1.0f;
  public readonly float AnythingButPlayerFlagshipShotSpeedMultiplier = 1.0f;
  public readonly float EveryoneDeploymentSpeedMultiplier = 1.0f;
  public readonly int SquadronsPerSpyDrone = 3;
  public readonly int SquadronsPerSecurityStation = 1;
  /// <summary>
  /// Integer; Hard and Misery never assign it, so they keep 1 while the easier levels use 4, 3, 2
  /// and 2.
  /// </summary>
  public readonly int PlayerSquadronSizeMultiplier = 1;
  public readonly float PlayerFlagshipHealthMultiplier = 1.0f;
  public readonly float EnemyFlagshipHealthMultiplier = 1.0f;
  public readonly float PlayerFlagshipHealthinessMultiplierForAutoresolve = 1.0f;
  public readonly int MinGameSolarYearForAssassinOrAFAAttacks;
  public readonly float InescapeableBattleEnemySpeedMultipliers = 1.0f;
  /// <summary>
  /// Never assigned in the constructor, so every constructed difficulty counts as enabled in
  /// Initialize.
  /// </summary>
  public readonly bool IsEnabled = true;
  /// <summary>
  /// Each defined difficulty sets its own value, which is also shown in the description with two
  /// decimals.
  /// </summary>
  public readonly float HydralSpaceGrowth_NotBetrayal = .4f;

  public static void Initialize()
  {
    // Later calls return at once, so the table and sorted lists are built only once and the lists
    // never gain duplicates.
    if (HasInitialized)
      return;
    HasInitialized = true;

    // Entries are built for values from YouAreSoOP up to but excluding Length; any value below
    // YouAreSoOP gets no entry.
    for ( CombatDifficultyType type = CombatDifficultyType.YouAreSoOP; type < CombatDifficultyType.Length; type++ )
    {
      CombatDifficultyTypeData data = new CombatDifficultyTypeData(type);
      Lookup[(int)type] = data;

      if ( data != null && data.IsEnabled )
      {
        SortedAdvancedStart.Add( data );
        // Quick start takes sort orders in the half-open range [1, 6): Misery, with sort order 6,
        // fails 6 < 6 and appears only in the advanced list, as does any difficulty left at sort
        // order 0.
        if ( data.SortOrder >= MIN_SORT_ORDER_FOR_QUICK_START && data.SortOrder < MAX_SORT_ORDER_FOR_QUICK_START )
          SortedQuickStart.Add( data );
      }
    }

    // List.Sort is not stable, so ties on SortOrder fall back to enum order to keep the result
    // deterministic.
    SortedAdvancedStart.Sort( (r1, r2) =>
    {
      int comparison = r1.SortOrder.CompareTo( r2.SortOrder );
      if ( comparison == 0 )
        comparison = r1.Difficulty.CompareTo( r2.Difficulty );
      return comparison;
    } );
    
    SortedQuickStart.Sort( (r1, r2) =>
    {
      int comparison = r1.SortOrder.CompareTo( r2.SortOrder );
      if ( comparison == 0 )
        comparison = r1.Difficulty.CompareTo( r2.Difficulty );
      return comparison;
    } );
  }

  /// <summary>
  /// Static field initializers run before any static method, so these lists exist by the time
  /// Initialize adds to them even though they are declared after it.
  /// </summary>
  public static List<CombatDifficultyTypeData> SortedQuickStart = new List<CombatDifficultyTypeData>();
  public static List<CombatDifficultyTypeData> SortedAdvancedStart = new List<CombatDifficultyTypeData>();
  /// <summary>
  /// Stays 0 for a difficulty with no case in the sort-order switch, which keeps it out of quick
  /// start.
  /// </summary>
  public readonly int SortOrder = 0;
  public const int MIN_SORT_ORDER_FOR_QUICK_START = 1;
  public const int MAX_SORT_ORDER_FOR_QUICK_START = 6;

  /// <summary>
  /// Length and any difficulty without a case in the first switch return early, leaving the field
  /// defaults, SortOrder 0 and an empty name and description.
  /// </summary>
  public CombatDifficultyTypeData( CombatDifficultyType Difficulty )
  {
    this.Difficulty = Difficulty;

    //! NOTE !
    // YOU MUST UPDATE THE NUMERIC SWITCH BELOW WHEN ADDING OR REMOVING ANY DIFFICULTY LEVELS

    switch ( this.Difficulty )
    {
      case CombatDifficultyType.Length:
        return; // Must Never happen
      case CombatDifficultyType.YouAreSoOP:
        // Compared with harder levels, YouAreSoOP and Easy use longer attack-check intervals (81
        // to 96 rather than 60 to 75) and later first assassin or AFA attacks, and the player
        // flagship health multiplier falls 8, 4, 2, 1.5, 1, .5 across the six levels.
        this.MinAFAAttackCheckInterval = 81;
        this.MaxAFAAttackCheckInterval = 96;
        this.MinAssassinAttackCheckInterval = 100;
        this.MaxAssassinAttackCheckInterval = 120;
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateInterceptor );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateCutter );
        this.FirstBattlePower = 10;
        this.FleetTechCeiling = 15;
        this.NumberOfSpyDronesPerRaceForDeliverSpacefaring = 3;
        this.NumberOfSpyDronesForSmuggleResistance = 1;
        this.ExtraFleetBasedSpyDronesForSmuggleResistanceMultiplier = .14f;
        this.PlayerDirectDamageMultiplier = 3;
        this.AnythingButPlayerFlagshipRangeMultiplier = 1.5f;
        this.PlayerSquadronSizeMultiplier = 4;
        this.PlayerFlagshipHealthMultiplier = 8;
        this.SquadronsPerSpyDrone = 2;
        this.SquadronsPerSecurityStation = 1;
        this.EveryoneDeploymentSpeedMultiplier = .5f;
        this.PlayerFlagshipHealthinessMultiplierForAutoresolve = 20;
        this.MinGameSolarYearForAssassinOrAFAAttacks = 36; //36 years
        this.HydralSpaceGrowth_NotBetrayal = 1.3f;
        break;

      case CombatDifficultyType.Easy:
        this.MinAFAAttackCheckInterval = 81;
        this.MaxAFAAttackCheckInterval = 96;
        this.MinAssassinAttackCheckInterval = 100;
        this.MaxAssassinAttackCheckInterval = 120;
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateInterceptor );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateCutter );
        this.FirstBattlePower = 20;
        this.FleetTechCeiling = 15;
        this.NumberOfSpyDronesPerRaceForDeliverSpacefaring = 4;
        this.NumberOfSpyDronesForSmuggleResistance = 3;
        this.ExtraFleetBasedSpyDronesForSmuggleResistanceMultiplier = .34f;
        this.AnythingButPlayerFlagshipRangeMultiplier = 1.5f;
        this.PlayerSquadronSizeMultiplier = 3;
        this.PlayerFlagshipHealthMultiplier = 4;
        this.PlayerDirectDamageMultiplier = 1.5f;
        this.SquadronsPerSpyDrone = 4;
        this.SquadronsPerSecurityStation = 2;
        this.PlayerFlagshipHealthinessMultiplierForAutoresolve = 15;
        this.MinGameSolarYearForAssassinOrAFAAttacks = 18; //18 years
        this.HydralSpaceGrowth_NotBetrayal = 1.1f;
        break;

      case CombatDifficultyType.LowerNormal:
        this.MinAFAAttackCheckInterval = 60;
        this.MaxAFAAttackCheckInterval = 75;
        this.MinAssassinAttackCheckInterval = 80;
        this.MaxAssassinAttackCheckInterval = 100;
        this.FirstBattlePower = 20;
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateInterceptor );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateInterceptor );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateCutter );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateCutter );
        this.FleetTechCeiling = 25;
        this.NumberOfSpyDronesPerRaceForDeliverSpacefaring = 4;
        this.NumberOfSpyDronesForSmuggleResistance = 5;
        this.ExtraFleetBasedSpyDronesForSmuggleResistanceMultiplier = .67f;
        this.SquadronsPerSecurityStation = 3;
        this.AnythingButPlayerFlagshipRangeMultiplier = 2;
        this.PlayerSquadronSizeMultiplier = 2;
        this.PlayerFlagshipHealthMultiplier = 2;
        this.PlayerDirectDamageMultiplier = 1;
        this.EnemyFlagshipHealthMultiplier = 1;
        this.SquadronsPerSpyDrone = 8;
        this.PlayerFlagshipHealthinessMultiplierForAutoresolve = 12;
        this.MinGameSolarYearForAssassinOrAFAAttacks = 9; //9 years
        this.HydralSpaceGrowth_NotBetrayal = .6f;
        break;

      case CombatDifficultyType.UpperNormal:
        this.MinAFAAttackCheckInterval = 60;
        this.MaxAFAAttackCheckInterval = 75;
        this.MinAssassinAttackCheckInterval = 80;
        this.MaxAssassinAttackCheckInterval = 100;
        this.FirstBattlePower = 30;
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateInterceptor );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateInterceptor );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateCutter );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateCutter );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateInterceptor );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateCutter );
        this.FleetTechCeiling = 25;
        this.NumberOfSpyDronesPerRaceForDeliverSpacefaring = 5;
        this.NumberOfSpyDronesForSmuggleResistance = 5;
        this.ExtraFleetBasedSpyDronesForSmuggleResistanceMultiplier = .8f;
        this.SquadronsPerSecurityStation = 4;
        // Only UpperNormal and above set this (1.75, 2.5, 4.0); easier levels keep 1.0.
        this.InescapeableBattleEnemySpeedMultipliers = 1.75f;
        this.AnythingButPlayerFlagshipRangeMultiplier = 2.5f;
        this.EveryoneDeploymentSpeedMultiplier = 1.25f;
        this.AnythingButPlayerFlagshipShotSpeedMultiplier = 1.15f;
        this.PlayerSquadronSizeMultiplier = 2;
        this.PlayerFlagshipHealthMultiplier = 1.5f;
        this.PlayerDirectDamageMultiplier = 1.0f;
        this.EnemyFlagshipHealthMultiplier = 1.2f;
        this.SquadronsPerSpyDrone = 10;
        this.PlayerFlagshipHealthinessMultiplierForAutoresolve = 8;
        this.MinGameSolarYearForAssassinOrAFAAttacks = 7; //7 years
        this.HydralSpaceGrowth_NotBetrayal = .4f;
        break;

      case CombatDifficultyType.Hard:
        this.MinAFAAttackCheckInterval = 60;
        this.MaxAFAAttackCheckInterval = 75;
        this.MinAssassinAttackCheckInterval = 80;
        this.MaxAssassinAttackCheckInterval = 100;
        this.FirstBattlePower = 40;
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateInterceptor );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateInterceptor );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateCutter );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateCutter );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateInterceptor );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateCutter );
        this.FleetTechCeiling = 30;
        this.NumberOfSpyDronesPerRaceForDeliverSpacefaring = 5;
        this.NumberOfSpyDronesForSmuggleResistance = 6;
        this.ExtraFleetBasedSpyDronesForSmuggleResistanceMultiplier = 1.0f;
        this.SquadronsPerSecurityStation = 5;
        this.InescapeableBattleEnemySpeedMultipliers = 2.5f;
        this.AnythingButPlayerFlagshipRangeMultiplier = 3.0f;
        this.EveryoneDeploymentSpeedMultiplier = 1.5f;
        this.AnythingButPlayerFlagshipShotSpeedMultiplier = 1.3f;
        this.EnemyFlagshipHealthMultiplier = 1.4f;
        this.PlayerFlagshipHealthMultiplier = 1.0f;
        this.PlayerDirectDamageMultiplier = .9f;
        this.SquadronsPerSpyDrone = 12;
        this.PlayerFlagshipHealthinessMultiplierForAutoresolve = 6;
        this.MinGameSolarYearForAssassinOrAFAAttacks = 5; //5 years
        this.HydralSpaceGrowth_NotBetrayal = .2f;
        break;

      case CombatDifficultyType.Misery:
        this.MinAFAAttackCheckInterval = 60;
        this.MaxAFAAttackCheckInterval = 75;
        this.MinAssassinAttackCheckInterval = 80;
        this.MaxAssassinAttackCheckInterval = 100;
        this.FirstBattlePower = 50;
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateInterceptor );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateInterceptor );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateCutter );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateCutter );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateInterceptor );
        this.FirstBattleEnemySqaudrons.Add( ShipType.PirateCutter );
        this.FleetTechCeiling = 30;
        this.NumberOfSpyDronesPerRaceForDeliverSpacefaring = 5;
        this.NumberOfSpyDronesForSmuggleResistance = 7;
        this.ExtraFleetBasedSpyDronesForSmuggleResistanceMultiplier = 1.0f;
        this.SquadronsPerSecurityStation = 7;
        this.InescapeableBattleEnemySpeedMultipliers = 4.0f;
        this.AnythingButPlayerFlagshipRangeMultiplier = 3.5f;
        this.EveryoneDeploymentSpeedMultiplier = 2.0f;
        this.AnythingButPlayerFlagshipShotSpeedMultiplier = 1.6f;
        this.EnemyFlagshipHealthMultiplier = 1.8f;
        this.PlayerFlagshipHealthMultiplier = .5f;
        this.PlayerDirectDamageMultiplier = .75f;
        this.SquadronsPerSpyDrone = 12;
        this.PlayerFlagshipHealthinessMultiplierForAutoresolve = 4;
        this.MinGameSolarYearForAssassinOrAFAAttacks = 3; //3 years
        this.HydralSpaceGrowth_NotBetrayal = .08f;
        break;

      default:
        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Missing definitions for CombatDifficulty " + this.Difficulty, Verbosity.Displayed );
        return;
    }

    // Sort order follows increasing difficulty from 1 to 6; a difficulty with no case here keeps 0
    // and is left out of quick start.
    switch ( this.Difficulty )
    {
      case CombatDifficultyType.YouAreSoOP:
        this.SortOrder = 1;
        break;
      case CombatDifficultyType.Easy:
        this.SortOrder = 2;
        break;
      case CombatDifficultyType.LowerNormal:
        this.SortOrder = 3;
        break;
      case CombatDifficultyType.UpperNormal:
        this.SortOrder = 4;
        break;
      case CombatDifficultyType.Hard:
        this.SortOrder = 5;
        break;
      case CombatDifficultyType.Misery:
        this.SortOrder = 6;
        break;
      default:
        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Missing sort order for CombatDifficulty " + this.Difficulty, Verbosity.Displayed );
        break;
    }

    // Language keys are built from the enum name, so Easy reads CombatDifficulty_JustTheName_Easy
    // and CombatDifficulty_Easy.
    this.JustTheName = Language.Current.GetValue( "CombatDifficulty_JustTheName_" + this.Difficulty );
    this.Description = Language.Current.GetValue( "CombatDifficulty_" + this.Difficulty );
    // The growth value is formatted with two decimals into a localized template and appended to
    // the description; for example 1.3 becomes 1.30 and .08 becomes 0.08.
    this.Description += string.Format( Language.Current.GetValue( "CombatDifficulty_HydralSpaceGrowth_NotBetrayal" ), this.HydralSpaceGrowth_NotBetrayal.ToString( "0.00" ) );
  }

}//End class difficulty type data
