/*
 * Builds one read-only set of tuning values for each strategic difficulty level and keeps them in
 * two static collections. Each constructor call starts from the field initializers and overwrites
 * them from a switch on the level. It then gives the level a sort rank and reads its localized
 * name and description. Initialize must be called before Lookup or Sorted is read. It fills
 * Lookup, indexed by the level's integer value, and Sorted, ordered by rank, and it does its work
 * only on the first call.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
			
/// <summary>
/// Every tuning field is readonly, so a level's values can change only by editing the constructor
/// or the initializers. A field that a branch skips keeps its initializer for that level.
/// </summary>
public class StrategicDifficultyTypeData
{
  /// <summary>
  /// The level this instance describes. All three switches in the constructor read it, and the sort
  /// in Initialize uses it to break ties.
  /// </summary>
  public readonly StrategicDifficultyType Difficulty;
  /// <summary>
  /// Set by the first Initialize call so that later calls return at once. Without it, each call
  /// would append a second copy of every level to Sorted, because List.Add does not check for
  /// duplicates.
  /// </summary>
  private static bool HasInitialized = false;
  /// <summary>
  /// Indexed by the integer value of StrategicDifficultyType. The size of 5 matches the loop bound
  /// in Initialize, so each level the loop visits has a slot. Slots hold null until Initialize
  /// runs.
  /// </summary>
  public static StrategicDifficultyTypeData[] Lookup = new StrategicDifficultyTypeData[ 5 ];
  /// <summary>
  /// Holds the same instances as Lookup, ordered by ascending SortOrder. Once filled, the order is
  /// Easy, Normal, Hardest, Harder, Nightmare.
  /// </summary>
  public static List<StrategicDifficultyTypeData> Sorted = new List<StrategicDifficultyTypeData>();

  /// <summary>
  /// Localized text is filled at the end of the constructor. It stays empty for Length and for
  /// levels that reach the first switch's default branch, because both paths return before the text
  /// is read.
  /// </summary>
  public readonly string JustTheName = "";
  public readonly string Description = "";
  /// <summary>
  /// Rank used to order Sorted. It stays 0 for levels that return early or that the second switch
  /// does not list.
  /// </summary>
  public readonly int SortOrder = 0;

  /// <summary>
  /// These stay 0 for levels where the constructor returns before setting them.
  /// </summary>
  public readonly int StartingPirateBases = 0;
  public readonly int PirateEmpireBaseThreshold = 0;
  public readonly int MaxCurrentEvents = 0;
  public readonly int ExtraEvents = 0;
  public readonly int EventMinDuration = 0;
  public readonly int EventMaxDuration = 0;
  public readonly int EventSlotCooldownMin = 0;
  public readonly int EventSlotCooldownMax = 0;
  public readonly int MinSecondsPerPirateSpawnSet = 0;
  public readonly int MaxSecondsPerPirateSpawnSet = 0;
  public readonly int MinSecondsPerSkirmisherSpawnSet = 0;
  public readonly int MaxSecondsPerSkirmisherSpawnSet = 0;
  public readonly int BetrayalFromWithinDefectionThreshold = 0;
  public readonly int MinMonthsBetweenPlayerOutpostDefenseAndNextAttack = 0;
  public readonly int MinArmadasToAttackPlayerOutpost = 0;
  public readonly int AutoresolveDaysUntilMajorChangesCanStart = 0;
  public readonly int MonthsBeforeAssaultedPlanetCanHaveBetPositiveBirthRate = 0;
  public readonly int MonthsBeforeAttackActionInfluencesFleetBehavior = 0;
  public readonly int MonthsBeforeSpacefaringRaceMayBeInvolvedInAWar = 0;
  public readonly float AutoresolveRateOfChangeDivisor_Armada = 0;
  public readonly float AutoresolveRateOfChangeDivisor_Bombing = 0;
  public readonly float AutoresolveRateOfChangeDivisor_GroundCombat = 0;
  public readonly int MinMonthsBetweenHydralTechnologySignals = 0;
  public readonly int MaxMonthsBetweenHydralTechnologySignals = 0;
  public readonly int MonthsToLoseWhenDying = 0;

  /// <summary>
  /// Easy and Normal never assign this, so they keep 1. Hardest sets 3, Harder 4 and Nightmare 5.
  /// </summary>
  public readonly int SpacefaringSpeedDivisor = 1;
  /// <summary>
  /// These initializers equal the Normal values. The three hardest levels never assign
  /// LostInfluencePerMonthWhenFederationExistsAndNotYetSpacefaring, so they keep 0.3, like Normal,
  /// while Easy lowers it to 0.1.
  /// </summary>
  public readonly float LostInfluencePerMonthWhenFederationExistsAndNotYetSpacefaring = 0.3f;
  public readonly float LostAttitudeWithFederationRacesPerMonthWhenFederationExistsAndNotYetSpacefaring = 0.6f;
  public readonly float LostInfluencePerMonthFromFearEmpireAndNotInAlliance = 0.3f;
  public readonly float LostAttitudePerMonthFromFearEmpireAndNotInAlliance = 0.6f;
  /// <summary>
  /// No branch assigns this, so every level uses 0.06.
  /// </summary>
  public readonly float LostAttitudePerMonthFromBehindInTechRacePerPercent = 0.06f;
  public readonly float LostInfluencePerMonthFromWarWithFederation = 0.6f;
  public readonly float LostAttitudePerMonthFromWarWithFederation = 1.2f;
  public readonly float LostInfluencePerMonthFromWarWithHostileAlliance = 0.3f;

  /// <summary>
  /// Only the three hardest levels assign the multiplier (1.2, 2.0 and 4.0), so Easy and Normal
  /// keep 1.0. SomeoneElseWillKillUsAllMonthlyGain falls as difficulty rises: 2.0, 1.0, 0.5, 0.25,
  /// then 0.05.
  /// </summary>
  public readonly float MultiplierOfNegativeInfluenceGains = 1.0f;
  public readonly float SomeoneElseWillKillUsAllMonthlyGain = 1.0f;

  /// <summary>
  /// The attitude a race must hold towards an ally before it takes on the tech knowledge that ally
  /// was gifted. No level sets it, so it stays at the neutral attitude of 0.
  /// </summary>
  public readonly float MinimumAcceptedAttitudeForGivingTech_Human = 0f;
  /// <summary>
  /// A weak warlike barbarian is forced into a truce only when its ships times this, and its
  /// ground troops times the ground value, stay below our thresholds. No level sets them, and at 1
  /// they add nothing to the thresholds.
  /// </summary>
  public readonly float MaxDiffAtWhichTruceIsAvoided = 1f;
  public readonly float MaxDiffAtWhichTruceIsAvoided_ForGroundDifference = 1f;

  /// <summary>
  /// Each level sets these min and max pairs, and the Easy values repeat these initializers. At
  /// every level the min stays below the max; for example, Nightmare pirate power runs from 0.007
  /// to 0.012.
  /// </summary>
  public readonly float MonthlyPiratePowerMin = 0.001f;
  public readonly float MonthlyPiratePowerMax = 0.002f;
  public readonly float MonthlyObscuraPowerMin = 0.008f;
  public readonly float MonthlyObscuraPowerMax = 0.014f;

  /// <summary>
  /// Per-planet power and the science boost rise with difficulty, while Hydral growth and starting
  /// credit fall. For example, Easy gives growth 1.3 and 100000 credits, while Nightmare gives
  /// growth 0.4 and 20000 credits.
  /// </summary>
  public readonly float PerPlanetBetrayalPowerAgainstHydral = 1.0f;
  public readonly float TemporaryScienceBoostBetrayalAfterScienceCapture = 1.0f;
  public readonly float HydralSpaceGrowth_Betrayal = 0.4f;

  public readonly int PlayerStartingCredit_Betrayal = 0;

  /// <summary>
  /// Fills the instance in three passes: tuning values, then sort rank, then localized text. A new
  /// field must be set in every branch where its initializer is not the wanted value.
  /// </summary>
  public StrategicDifficultyTypeData( StrategicDifficultyType Difficulty )
  {
    this.Difficulty = Difficulty;

    switch ( this.Difficulty )
    {
      // Length gets no values, rank or text. It returns with every field at its initializer and
      // both names empty.
      case StrategicDifficultyType.Length:
        return;
      // Easy has the longest event durations (45 to 90), slot cooldowns (15 to 60 months) and
      // pirate spawn intervals (300 to 600 seconds). It also has the highest defection threshold
      // (600) and the most starting credit.
      case StrategicDifficultyType.Easy:
        StartingPirateBases = 1;
        PirateEmpireBaseThreshold = 30;//the number of included planets in a member race before pirates even TRY to build a base there
        MaxCurrentEvents = 3;
        ExtraEvents = 0;//number of event slots beyond the current number of players allowed...makes the game have multiple events in the air at once
        EventMinDuration = 45;
        EventMaxDuration = 90;
        EventSlotCooldownMin = 15;//	months
        EventSlotCooldownMax = 60;//	months
        MinSecondsPerPirateSpawnSet = 300;
        MaxSecondsPerPirateSpawnSet = 600;
        MinSecondsPerSkirmisherSpawnSet = 500;
        MaxSecondsPerSkirmisherSpawnSet = 800;
        BetrayalFromWithinDefectionThreshold = 600;//defections do not count for enough until/unless you're quite elevated
        MinMonthsBetweenPlayerOutpostDefenseAndNextAttack = 360;
        MinArmadasToAttackPlayerOutpost = 1;
        AutoresolveDaysUntilMajorChangesCanStart = 50;
        MonthsBeforeAssaultedPlanetCanHaveBetPositiveBirthRate = 1;
        MonthsBeforeAttackActionInfluencesFleetBehavior = 12;
        MonthsBeforeSpacefaringRaceMayBeInvolvedInAWar = 60;
        AutoresolveRateOfChangeDivisor_Armada = 750f;
        AutoresolveRateOfChangeDivisor_Bombing = 70f;
        AutoresolveRateOfChangeDivisor_GroundCombat = 50f;
        MinMonthsBetweenHydralTechnologySignals = 20;
        MaxMonthsBetweenHydralTechnologySignals = 60;
        MonthsToLoseWhenDying = 6;

        LostInfluencePerMonthWhenFederationExistsAndNotYetSpacefaring = 0.1f;
        LostAttitudeWithFederationRacesPerMonthWhenFederationExistsAndNotYetSpacefaring = 0.2f;
        LostInfluencePerMonthFromFearEmpireAndNotInAlliance = 0.1f;
        LostAttitudePerMonthFromFearEmpireAndNotInAlliance = 0.2f;
        LostInfluencePerMonthFromWarWithFederation = 0.2f;
        LostAttitudePerMonthFromWarWithFederation = 0.4f;
        LostInfluencePerMonthFromWarWithHostileAlliance = 0.2f;

        SomeoneElseWillKillUsAllMonthlyGain = 2.0f;

        MonthlyPiratePowerMin = 0.001f;
        MonthlyPiratePowerMax = 0.002f;
        MonthlyObscuraPowerMin = 0.008f;
        MonthlyObscuraPowerMax = 0.014f;

        PerPlanetBetrayalPowerAgainstHydral = 1.0f;
        TemporaryScienceBoostBetrayalAfterScienceCapture = 2.5f;
        HydralSpaceGrowth_Betrayal = 1.3f;
        PlayerStartingCredit_Betrayal = 100000;
        break;
      // Normal's influence and attitude loss rates repeat the field initializers exactly. Its
      // timing, pirate and betrayal values differ from Easy's.
      case StrategicDifficultyType.Normal:
        StartingPirateBases = 2;
        PirateEmpireBaseThreshold = 30;//the number of included planets in a member race before pirates even TRY to build a base there
        MaxCurrentEvents = 4;
        ExtraEvents = 0;//number of event slots beyond the current number of players allowed...makes the game have multiple events in the air at once
        EventMinDuration = 27;
        EventMaxDuration = 54;
        EventSlotCooldownMin = 5;//	months
        EventSlotCooldownMax = 45;//	months
        MinSecondsPerPirateSpawnSet = 200;
        MaxSecondsPerPirateSpawnSet = 400;
        MinSecondsPerSkirmisherSpawnSet = 400;
        MaxSecondsPerSkirmisherSpawnSet = 600;
        BetrayalFromWithinDefectionThreshold = 300;
        MinMonthsBetweenPlayerOutpostDefenseAndNextAttack = 180;
        MinArmadasToAttackPlayerOutpost = 1;
        AutoresolveDaysUntilMajorChangesCanStart = 50;
        MonthsBeforeAssaultedPlanetCanHaveBetPositiveBirthRate = 2;
        MonthsBeforeAttackActionInfluencesFleetBehavior = 9;
        MonthsBeforeSpacefaringRaceMayBeInvolvedInAWar = 60;
        AutoresolveRateOfChangeDivisor_Armada = 750f;
        AutoresolveRateOfChangeDivisor_Bombing = 50f;
        AutoresolveRateOfChangeDivisor_GroundCombat = 35f;
        MinMonthsBetweenHydralTechnologySignals = 60;
        MaxMonthsBetweenHydralTechnologySignals = 120;
        MonthsToLoseWhenDying = 12;

        LostInfluencePerMonthWhenFederationExistsAndNotYetSpacefaring = 0.3f;
        LostAttitudeWithFederationRacesPerMonthWhenFederationExistsAndNotYetSpacefaring = 0.6f;
        LostInfluencePerMonthFromFearEmpireAndNotInAlliance = 0.3f;
        LostAttitudePerMonthFromFearEmpireAndNotInAlliance = 0.6f;
        LostInfluencePerMonthFromWarWithFederation = 0.6f;
        LostAttitudePerMonthFromWarWithFederation = 1.2f;
        LostInfluencePerMonthFromWarWithHostileAlliance = 0.3f;

        SomeoneElseWillKillUsAllMonthlyGain = 1.0f;

        MonthlyPiratePowerMin = 0.002f;
        MonthlyPiratePowerMax = 0.005f;
        MonthlyObscuraPowerMin = 0.012f;
        MonthlyObscuraPowerMax = 0.019f;

        PerPlanetBetrayalPowerAgainstHydral = 2.0f;
        TemporaryScienceBoostBetrayalAfterScienceCapture = 5.0f;
        HydralSpaceGrowth_Betrayal = 1.1f;
        PlayerStartingCredit_Betrayal = 50000;
        break;
      // All three labels fall into this shared block, which sets the timing, spawn, outpost and
      // autoresolve values the three levels have in common. An EventSlotCooldownMin of 0 lets a
      // slot's cooldown range start at zero months.
      case StrategicDifficultyType.Hardest:
      case StrategicDifficultyType.Harder:
      case StrategicDifficultyType.Nightmare:
        EventMinDuration = 18;
        EventMaxDuration = 45;
        EventSlotCooldownMin = 0;
        EventSlotCooldownMax = 25;
        MinSecondsPerPirateSpawnSet = 150;
        MaxSecondsPerPirateSpawnSet = 300;
        MinSecondsPerSkirmisherSpawnSet = 350;
        MaxSecondsPerSkirmisherSpawnSet = 500;
        MinMonthsBetweenPlayerOutpostDefenseAndNextAttack = 120;
        MinArmadasToAttackPlayerOutpost = 2;
        MonthsBeforeAttackActionInfluencesFleetBehavior = 5;
        MonthsBeforeSpacefaringRaceMayBeInvolvedInAWar = 20;
        AutoresolveRateOfChangeDivisor_Armada = 500f;
        AutoresolveRateOfChangeDivisor_Bombing = 40f;
        AutoresolveRateOfChangeDivisor_GroundCombat = 25f;
        MinMonthsBetweenHydralTechnologySignals = 80;
        MaxMonthsBetweenHydralTechnologySignals = 160;
        MonthsToLoseWhenDying = 20;

        // A second switch on the same level adds the values that differ among the three. Hardest
        // ranks below Harder (SortOrder 3 against 4) and gets milder numbers here, such as 4
        // starting pirate bases against 5 and a divisor of 3 against 4.
        switch ( this.Difficulty )
        {
          case StrategicDifficultyType.Hardest:
            StartingPirateBases = 4;
            PirateEmpireBaseThreshold = 20;//the number of included planets in a member race before pirates even TRY to build a base there
            MaxCurrentEvents = 4;
            ExtraEvents = 1;//number of event slots beyond the current number of players allowed...makes the game have multiple events in the air at once
            SpacefaringSpeedDivisor = 3;
            MultiplierOfNegativeInfluenceGains = 1.2f;
            BetrayalFromWithinDefectionThreshold = 80;
            AutoresolveDaysUntilMajorChangesCanStart = 30;
            MonthsBeforeAssaultedPlanetCanHaveBetPositiveBirthRate = 6;

            LostAttitudeWithFederationRacesPerMonthWhenFederationExistsAndNotYetSpacefaring = 1.2f;
            LostInfluencePerMonthFromFearEmpireAndNotInAlliance = 0.6f;
            LostAttitudePerMonthFromFearEmpireAndNotInAlliance = 1.2f;
            LostInfluencePerMonthFromWarWithFederation = 1.2f;
            LostAttitudePerMonthFromWarWithFederation = 1.8f;
            LostInfluencePerMonthFromWarWithHostileAlliance = 0.6f;

            SomeoneElseWillKillUsAllMonthlyGain = 0.5f;

            MonthlyPiratePowerMin = 0.003f;
            MonthlyPiratePowerMax = 0.006f;
            MonthlyObscuraPowerMin = 0.014f;
            MonthlyObscuraPowerMax = 0.023f;

            PerPlanetBetrayalPowerAgainstHydral = 3.0f;
            TemporaryScienceBoostBetrayalAfterScienceCapture = 6.0f;
            HydralSpaceGrowth_Betrayal = 0.8f;
            PlayerStartingCredit_Betrayal = 40000;
            break;
          case StrategicDifficultyType.Harder:
            StartingPirateBases = 5;
            PirateEmpireBaseThreshold = 20;//the number of included planets in a member race before pirates even TRY to build a base there
            MaxCurrentEvents = 5;
            ExtraEvents = 2;//number of event slots beyond the current number of players allowed...makes the game have multiple events in the air at once
            SpacefaringSpeedDivisor = 4;
            MultiplierOfNegativeInfluenceGains = 2.0f;
            BetrayalFromWithinDefectionThreshold = 60;
            AutoresolveDaysUntilMajorChangesCanStart = 20;
            MonthsBeforeAssaultedPlanetCanHaveBetPositiveBirthRate = 5;

            LostAttitudeWithFederationRacesPerMonthWhenFederationExistsAndNotYetSpacefaring = 1.6f;
            LostInfluencePerMonthFromFearEmpireAndNotInAlliance = 0.8f;
            LostAttitudePerMonthFromFearEmpireAndNotInAlliance = 1.4f;
            LostInfluencePerMonthFromWarWithFederation = 1.4f;
            LostAttitudePerMonthFromWarWithFederation = 2.2f;
            LostInfluencePerMonthFromWarWithHostileAlliance = 0.8f;

            SomeoneElseWillKillUsAllMonthlyGain = 0.25f;

            MonthlyPiratePowerMin = 0.004f;
            MonthlyPiratePowerMax = 0.009f;
            MonthlyObscuraPowerMin = 0.017f;
            MonthlyObscuraPowerMax = 0.027f;

            PerPlanetBetrayalPowerAgainstHydral = 4.0f;
            TemporaryScienceBoostBetrayalAfterScienceCapture = 7.0f;
            HydralSpaceGrowth_Betrayal = 0.6f;
            PlayerStartingCredit_Betrayal = 30000;
            break;
          case StrategicDifficultyType.Nightmare:
            StartingPirateBases = 6;
            PirateEmpireBaseThreshold = 15;//the number of included planets in a member race before pirates even TRY to build a base there
            MaxCurrentEvents = 6;
            ExtraEvents = 3;//number of event slots beyond the current number of players allowed...makes the game have multiple events in the air at once
            SpacefaringSpeedDivisor = 5;
            MultiplierOfNegativeInfluenceGains = 4.0f;
            BetrayalFromWithinDefectionThreshold = 40;
            AutoresolveDaysUntilMajorChangesCanStart = 10;
            MonthsBeforeAssaultedPlanetCanHaveBetPositiveBirthRate = 4;

            LostAttitudeWithFederationRacesPerMonthWhenFederationExistsAndNotYetSpacefaring = 2.0f;
            LostInfluencePerMonthFromFearEmpireAndNotInAlliance = 1.0f;
            LostAttitudePerMonthFromFearEmpireAndNotInAlliance = 1.6f;
            LostInfluencePerMonthFromWarWithFederation = 1.6f;
            LostAttitudePerMonthFromWarWithFederation = 2.4f;
            LostInfluencePerMonthFromWarWithHostileAlliance = 1.0f;

            SomeoneElseWillKillUsAllMonthlyGain = 0.05f;

            MonthlyPiratePowerMin = 0.007f;
            MonthlyPiratePowerMax = 0.012f;
            MonthlyObscuraPowerMin = 0.022f;
            MonthlyObscuraPowerMax = 0.038f;

            PerPlanetBetrayalPowerAgainstHydral = 5.0f;
            TemporaryScienceBoostBetrayalAfterScienceCapture = 8.0f;
            HydralSpaceGrowth_Betrayal = 0.4f;
            PlayerStartingCredit_Betrayal = 20000;
            break;
        }
        break;
      // An unlisted level logs a message and returns before its rank and text are set. It keeps
      // rank 0, empty names and every initializer.
      default: ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Missing definitions for StrategicDifficulty " + this.Difficulty, Verbosity.Displayed ); return;
    }

    // Ranks run from 1 to 5. A level not listed here keeps 0 and therefore comes first in Sorted.
    switch ( this.Difficulty )
    {
      case StrategicDifficultyType.Easy: SortOrder = 1; break;
      case StrategicDifficultyType.Normal: SortOrder = 2; break;
      case StrategicDifficultyType.Hardest: SortOrder = 3; break;
      case StrategicDifficultyType.Harder: SortOrder = 4; break;
      case StrategicDifficultyType.Nightmare: SortOrder = 5; break;
      // Unlike the first switch, this one logs and carries on, so the localized text below is
      // still loaded.
      default: ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Missing sort order for StrategicDifficulty " + this.Difficulty, Verbosity.Displayed ); break;
    }

    // Keys are built from the enum name. For example, Easy reads
    // StrategicDifficulty_JustTheName_Easy and StrategicDifficulty_Easy.
    JustTheName = Language.Current.GetValue( "StrategicDifficulty_JustTheName_" + this.Difficulty );
    Description = Language.Current.GetValue( "StrategicDifficulty_" + this.Difficulty );
    // Inserts HydralSpaceGrowth_Betrayal, with two decimals, into the localized template and
    // appends the result. Easy's 1.3 shows as 1.30 and Nightmare's 0.4 as 0.40. This must run
    // after the switches, because it reads that field's final value.
    Description += string.Format( Language.Current.GetValue( "StrategicDifficulty_HydralSpaceGrowth_Betrayal" ), HydralSpaceGrowth_Betrayal.ToString( "0.00" ) );
  }

	/// <summary>
	/// Creates every level's instance once and stores it in both static collections. Both
	/// collections stay empty, or hold null slots, until this runs.
	/// </summary>
	public static void Initialize()
	{
		if ( HasInitialized )
			return;
		HasInitialized = true;
		
    StrategicDifficultyTypeData data;
		// Steps through the levels from Easy up to integer value 4, matching the array size. A
		// value in that range that the constructor's switch does not name takes the default branch
		// and yields an entry with empty text and rank 0.
		for ( StrategicDifficultyType id = StrategicDifficultyType.Easy; (int)id < 5; id++ ) 
		{
			data =  new StrategicDifficultyTypeData( id );
      // Stored by integer value, so callers can read Lookup[(int)level] directly.
      Lookup[(int)id] = data;
      if ( data != null )
        Sorted.Add( data );
		}
    // Orders by SortOrder and, when ranks tie, by the enum's integer order. Ties can only occur
    // between entries that kept rank 0. The second key makes the order fixed, since List.Sort is
    // not stable.
    Sorted.Sort( delegate( StrategicDifficultyTypeData r1, StrategicDifficultyTypeData r2 )
		{
      int retVal = r1.SortOrder.CompareTo( r2.SortOrder );
      if ( retVal == 0 )
        retVal = r1.Difficulty.CompareTo( r2.Difficulty );
      return retVal;
		});
	}

}
