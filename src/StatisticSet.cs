/*
 * Tracks play statistics and achievement unlocks in two StatisticSet instances: an all-time set in
 * the game settings and a per-game set on the World. Gameplay code calls the static Record
 * methods, which mostly update the per-game set by setting once-only flags, counting or raising
 * high-water marks, mark achievements when thresholds are reached, and then call a throttled check
 * that saves the game settings when 58 seconds have passed. Each set writes itself as 'Name:value'
 * text lines framed by begin and end markers, and ReadFromStringArray parses them back from a
 * shared line array while advancing the caller's index.
 */
using System;
using System.Text;
using System.Collections.Generic;

public class StatisticSet
{
  public StatisticsSetType Type = StatisticsSetType.PerInstallation;
  /// <summary>
  /// Created only for PerInstallation sets and null otherwise, so every use checks Type or null
  /// first.
  /// </summary>
  public readonly Dictionary<AchievementType, DateTime> Achievements;
  public bool LostAContract;
  public bool UnlockedHydralTechAfterGameStart;
  public bool PirateBaseWasDestroyed;
  public bool PlanetEverChangedHands;
  public int CowardlyFlightTriggersFromPlayerAction;
  public int MostArmadasControlledByPlayer;
  public bool DidPlayerLoseAnyPlanets;
  public bool DidPlayerLoseAnyOutposts;
  public bool DidPlayerUseCreditsToCreateOrUpgradeArmadas;
  public bool DidObscuraCapturePlanet;
  public bool DidObscuraCaptureOutpost;
  public int MostPlanetsControlledByObscura;
  public bool DidRingWorldGetDestroyed;
  public int HydralTechItemsFound;

  
  public int YearCreated = 0;
  public int DayOfYearCreated = 0;
  /// <summary>
  /// Incremented in both sets by RecordSecondPlayed.
  /// </summary>
  public int SecondsPlayed = 0;

  /// <summary>
  /// Holds each disease at most once, because RecordDiseaseStarted checks before adding.
  /// </summary>
  public readonly List<DiseaseType> DiseasesStarted = new List<DiseaseType>();
  /// <summary>
  /// Attempt and win counts indexed by contract type, sized to the enum's Length sentinel.
  /// </summary>
  public readonly ZenmevelEnumIndexedArray_ContractType<int> ContractsAttemptedByType = new ZenmevelEnumIndexedArray_ContractType<int>(ContractType.Length);
  public readonly ZenmevelEnumIndexedArray_ContractType<int> ContractsWonByType = new ZenmevelEnumIndexedArray_ContractType<int>(ContractType.Length);
  /// <summary>
  /// One list of race values per alliance; the constructor fills every slot from None up to Length,
  /// so lookups never return null.
  /// </summary>
  public readonly ZenmevelEnumIndexedArray_AllianceType<List<RaceType>> AllianceRacePairsThatEverOccurred = new ZenmevelEnumIndexedArray_AllianceType<List<RaceType>>(AllianceType.Length);

  /// <summary>
  /// Stamps the creation date from the local clock; loaded sets overwrite it with the stored
  /// values.
  /// </summary>
  public StatisticSet(StatisticsSetType Type)
  {
    YearCreated = System.DateTime.Now.Year;
    DayOfYearCreated = System.DateTime.Now.DayOfYear;
    this.Type = Type;
    if (Type == StatisticsSetType.PerInstallation)
    {
      Achievements = new Dictionary<AchievementType, DateTime>();
    }
    for (AllianceType AllianceType = AllianceType.None; AllianceType < AllianceType.Length; AllianceType++)
      AllianceRacePairsThatEverOccurred[AllianceType] = new List<RaceType>();
  }

  #region Gameplay Use - Call into Statistics

  /// <summary>
  /// Adds to both sets through DoForStatisticSets, unlike most Record methods, which touch only the
  /// per-game set.
  /// </summary>
  public static void RecordSecondPlayed(int Seconds)
  {
    DoForStatisticSets(delegate(StatisticSet Stats)
      {
        Stats.SecondsPlayed += Seconds;
      }
    );
    // Most Record methods end with this throttled check, so saving rides on ordinary gameplay
    // reporting instead of a separate timer.
    CheckForNeedingToSaveStatisticsToDisk();
  }
  public static void RecordDiseaseStarted(DiseaseType Disease)
  {
    // Repeats are ignored and do not trigger the save check.
    if (World.Instance.InGameStatistics.DiseasesStarted.Contains(Disease))
      return;
    World.Instance.InGameStatistics.DiseasesStarted.Add(Disease);
    // Counts distinct diseases: the eighth new one marks the achievement, and each new one beyond
    // that marks it again.
    if (World.Instance.InGameStatistics.DiseasesStarted.Count >= 8)
      Achievement.ImmediatelyMarkComplete(AchievementType.EightDiseasesIn1game);    
    CheckForNeedingToSaveStatisticsToDisk();
  }

  /// <summary>
  /// Every conclusion counts as an attempt for its type, whatever its outcome; only Won and Lost
  /// change anything else.
  /// </summary>
  public static void RecordContractConclusion(ContractType ContractType, ContractConclusionType ConclusionType)
  {
    switch (ConclusionType)
    {
      case ContractConclusionType.Won:
        // Incremented before the duel check below, so the win being recorded already counts toward
        // the total.
        World.Instance.InGameStatistics.ContractsWonByType[ContractType]++;
        switch (ContractType)
        {
          case ContractType.Burlust_ChallengePrimeWarlordToDuel:
          case ContractType.Burlust_ChallengeFirstNonPrimeWarlordToDuel:
          case ContractType.Burlust_ChallengeSecondNonPrimeWarlordToDuel:
            // Wins are summed across the three duel contracts, so 2 prime wins plus 1 each of the
            // others reaches 4 and marks the achievement.
            if ((World.Instance.InGameStatistics.ContractsWonByType[ContractType.Burlust_ChallengePrimeWarlordToDuel] +
                World.Instance.InGameStatistics.ContractsWonByType[ContractType.Burlust_ChallengeFirstNonPrimeWarlordToDuel] +
                World.Instance.InGameStatistics.ContractsWonByType[ContractType.Burlust_ChallengeSecondNonPrimeWarlordToDuel])
              >= 4)
                Achievement.ImmediatelyMarkComplete(AchievementType.Defeat4Burlust);
            break;
        }
        break;
      case ContractConclusionType.Lost:
        // A single lost contract sets this for the rest of the game; nothing here clears it.
        World.Instance.InGameStatistics.LostAContract = true;
        break;
    }

    World.Instance.InGameStatistics.ContractsAttemptedByType[ContractType]++;
    CheckForNeedingToSaveStatisticsToDisk();
  }
  public static void RecordActionEndedPrematurely(RaceActionType ActionType)
  {
    switch (ActionType)
    {
      case RaceActionType.EvuckGasGiantIgnition:
        Achievement.ImmediatelyMarkComplete(AchievementType.PreventGasPlanetIgnition); 
        break;
      // Other action types return here and skip the save check.
      default:
        return;
    }
    CheckForNeedingToSaveStatisticsToDisk();
  }
  public static void RecordUnlockedHydralTech(ShipSystemType SystemType)
  {
    // Once-only flag: after the first call this returns before the save check, as do the other
    // flag recorders below.
    if (World.Instance.InGameStatistics.UnlockedHydralTechAfterGameStart) return;
    World.Instance.InGameStatistics.UnlockedHydralTechAfterGameStart = true;
    CheckForNeedingToSaveStatisticsToDisk();
  }
  public static void RecordRaceJoiningAlliance(RaceType Race, AllianceType Alliance)
  {
    // Records each race once per alliance, so a race rejoining the same alliance is ignored.
    if (World.Instance.InGameStatistics.AllianceRacePairsThatEverOccurred[Alliance].Contains(Race))
      return;
    World.Instance.InGameStatistics.AllianceRacePairsThatEverOccurred[Alliance].Add(Race);
    CheckForNeedingToSaveStatisticsToDisk();
  }
  public static void RecordPirateBaseDestroyed()
  {
    if (World.Instance.InGameStatistics.PirateBaseWasDestroyed) return;
    World.Instance.InGameStatistics.PirateBaseWasDestroyed = true;
    CheckForNeedingToSaveStatisticsToDisk();
  }
  public static void RecordRingWorldDestroyed()
  {
    if (World.Instance.InGameStatistics.DidRingWorldGetDestroyed) return;
    World.Instance.InGameStatistics.DidRingWorldGetDestroyed = true;
    CheckForNeedingToSaveStatisticsToDisk();
  }
  public static void RecordHydralTechFound()
  {
    // Counts every call, with no duplicate check.
    World.Instance.InGameStatistics.HydralTechItemsFound++;
    CheckForNeedingToSaveStatisticsToDisk();
  }
  public static void RecordPlanetTakeover()
  {
    if (World.Instance.InGameStatistics.PlanetEverChangedHands) return;
    World.Instance.InGameStatistics.PlanetEverChangedHands = true;
    CheckForNeedingToSaveStatisticsToDisk();
  }
  public static void RecordCowardlyFlightTriggeredByPlayer()
  {
    // Kept in the all-time set only, so the 10000 threshold accumulates across games; every call
    // at or past it marks the achievement again.
    Game.Instance.GameSettings.AllTimeStatistics.CowardlyFlightTriggersFromPlayerAction++;
    if (Game.Instance.GameSettings.AllTimeStatistics.CowardlyFlightTriggersFromPlayerAction >= 10000)
      Achievement.ImmediatelyMarkComplete(AchievementType.TenThousandCowards);
    CheckForNeedingToSaveStatisticsToDisk();
  }
  public static void RecordDiedInCombat()
  {
    // Marks the achievement directly without storing any statistic.
    Achievement.ImmediatelyMarkComplete(AchievementType.Die);
    CheckForNeedingToSaveStatisticsToDisk();
  }
  public static void RecordArmadaCountControlledByPlayer(int Amount)
  {
    // High-water mark: with 5 stored, a call with 3 changes nothing and returns before the save
    // check, while 7 replaces it.
    if (World.Instance.InGameStatistics.MostArmadasControlledByPlayer >= Amount) return;
    World.Instance.InGameStatistics.MostArmadasControlledByPlayer = Amount;
    CheckForNeedingToSaveStatisticsToDisk();
  }
  public static void RecordPlayerLostPlanet()
  {
    if (World.Instance.InGameStatistics.DidPlayerLoseAnyPlanets) return;
    World.Instance.InGameStatistics.DidPlayerLoseAnyPlanets = true;
    CheckForNeedingToSaveStatisticsToDisk();
  }
  public static void RecordPlayerLostOutpost()
  {
    if (World.Instance.InGameStatistics.DidPlayerLoseAnyOutposts) return;
    World.Instance.InGameStatistics.DidPlayerLoseAnyOutposts = true;
    CheckForNeedingToSaveStatisticsToDisk();
  }
  public static void RecordPlayerUsedCreditsToCreateOrUpgradeArmada()
  {
    if (World.Instance.InGameStatistics.DidPlayerUseCreditsToCreateOrUpgradeArmadas) return;
    World.Instance.InGameStatistics.DidPlayerUseCreditsToCreateOrUpgradeArmadas = true;
    CheckForNeedingToSaveStatisticsToDisk();
  }
  public static void RecordObscuraCapturedPlanet()
  {
    if (World.Instance.InGameStatistics.DidObscuraCapturePlanet) return;
    World.Instance.InGameStatistics.DidObscuraCapturePlanet = true;
    CheckForNeedingToSaveStatisticsToDisk();
  }
  public static void RecordObscuraCapturedOutpost()
  {
    if (World.Instance.InGameStatistics.DidObscuraCaptureOutpost) return;
    World.Instance.InGameStatistics.DidObscuraCaptureOutpost = true;
    CheckForNeedingToSaveStatisticsToDisk();
  }
  public static void RecordPlanetsControlledByObscuraCount(int Amount)
  {
    // Same high-water rule as the armada count.
    if (World.Instance.InGameStatistics.MostPlanetsControlledByObscura >= Amount) return;
    World.Instance.InGameStatistics.MostPlanetsControlledByObscura = Amount;
    CheckForNeedingToSaveStatisticsToDisk();
  }

  /// <summary>
  /// Starts at type initialization, so the first throttled save waits 58 seconds from then.
  /// </summary>
  public static DateTime TimeOfLastSaveAllSetsToDisk = DateTime.Now;
  private static void CheckForNeedingToSaveStatisticsToDisk()
  {
    // Saves only when at least 58 seconds have passed since the last save; a report 30 seconds
    // after a save does nothing.
    if ((DateTime.Now - TimeOfLastSaveAllSetsToDisk).TotalSeconds >= 58)
      SaveAllSetsToDisk();
  }
  public static void SaveAllSetsToDisk()
  {
    // Writes the whole game settings, then restarts the throttle window from now.
    Game.Instance.GameSettings.SaveToDisk();
    TimeOfLastSaveAllSetsToDisk = DateTime.Now;
  }


  /// <summary>
  /// Always targets the all-time set; the returned flag is discarded.
  /// </summary>
  public static void AddAchievement(AchievementType AchievementType)
  {
      Game.Instance.GameSettings.AllTimeStatistics.AddAchievement_Instance(AchievementType);
  }

  public static void ClearAllAchievements()
  {
      // Does nothing when either the all-time set or its dictionary is null; clearing does not
      // save by itself.
      if (Game.Instance.GameSettings.AllTimeStatistics != null && Game.Instance.GameSettings.AllTimeStatistics.Achievements!=null)
      {
          Game.Instance.GameSettings.AllTimeStatistics.Achievements.Clear();
          // Posts the localized confirmation only when a dictionary existed to clear.
          ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("ClearedAllLocalAchievements"), ColorMath.White);
      }
  }

  /// <summary>
  /// Returns true only on the first unlock for a PerInstallation set and keeps that original
  /// timestamp; repeats and other set types return false.
  /// </summary>
  private bool AddAchievement_Instance(AchievementType AchievementType)
  {
    if (Type == StatisticsSetType.PerInstallation &&
        !Achievements.ContainsKey(AchievementType))
    {
        Achievements[AchievementType] = DateTime.Now;
        return true;
    }
    return false;
  }

  #endregion

  #region Saving and Loading to Disk
  private const int STATS_VERSION = 1;
  /// <summary>
  /// Writes one 'Name:value' line per field between the begin and end markers that
  /// ReadFromStringArray looks for; keys must match the reader's case labels exactly.
  /// </summary>
  public void SerializeToStringBuilder(StringBuilder Builder, string StatisticSetName)
  {
    Builder.Append("BeginningOfStatisticSet:").AppendLine(StatisticSetName);
    Builder.Append("StatsVersion:").AppendLine(STATS_VERSION.ToString());
    SerializeIntToStringBuilder(Builder, "YearCreated:", YearCreated);
    SerializeIntToStringBuilder(Builder, "DayOfYearCreated:", DayOfYearCreated);
    SerializeIntToStringBuilder(Builder, "SecondsPlayed:", SecondsPlayed);
    // Skipped when empty, and for non-PerInstallation sets, whose dictionary is null.
    if (this.Type == StatisticsSetType.PerInstallation &&
        this.Achievements.Count > 0)
      SerializeIntToDateTimeDictionaryToStringBuilder(Builder, "Achievements", Achievements);
    // Diseases go on one comma-separated line, e.g. 'DiseasesStarted:3,7'; the line is omitted
    // when none were started.
    if (DiseasesStarted.Count > 0)
    {
      Builder.Append("DiseasesStarted:");
      for (int i = 0; i < DiseasesStarted.Count; i++)
      {
        if (i > 0) Builder.Append(",");
        Builder.Append((int)DiseasesStarted[i]);
      }
      Builder.AppendLine();
    }
    // Only positive counts are written, as 'type,count' pairs joined by semicolons, e.g.
    // 'ContractsStartedByType:2,5;4,1'; isFirst both writes the key once and decides whether the
    // line needs ending.
    bool isFirst = true;
    for (ContractType ContractType = ContractType.SurpriseAttackFleet; ContractType < ContractType.Length; ContractType++)
    {
      int value = ContractsAttemptedByType[ContractType];
      if (value <= 0) continue;
      if (isFirst)
      {
        // The key on disk is ContractsStartedByType although the field is
        // ContractsAttemptedByType; the reader expects this key.
        Builder.Append("ContractsStartedByType:");
        isFirst = false;
      }
      else
        Builder.Append(";");
      Builder.Append((int)ContractType).Append(",").Append(value);
    }
    if (!isFirst)
      Builder.AppendLine();
    // Reset so the won counts get their own key and line.
    isFirst = true;
    for (ContractType ContractType = ContractType.SurpriseAttackFleet; ContractType < ContractType.Length; ContractType++)
    {
      int value = ContractsWonByType[ContractType];
      if (value <= 0) continue;
      if (isFirst)
      {
        Builder.Append("ContractsWonByType:");
        isFirst = false;
      }
      else
        Builder.Append(";");
      Builder.Append((int)ContractType).Append(",").Append(value);
    }
    if (!isFirst)
      Builder.AppendLine();
    // Flags are written through Configuration.WriteBool and read back with Configuration.ReadBool,
    // so the two must stay paired.
    Builder.Append("LostAContract:").Append(Configuration.WriteBool(LostAContract)).AppendLine();
    Builder.Append("UnlockedHydralTechAfterGameStart:").Append(Configuration.WriteBool(UnlockedHydralTechAfterGameStart)).AppendLine();
    // Each alliance becomes its number followed by its race numbers, e.g. '1,3,5;2,4' for two
    // alliances; empty lists are left out.
    isFirst = true;
    for (AllianceType AllianceType = AllianceType.Federation; AllianceType < AllianceType.Length; AllianceType++)
    {
      List<RaceType> list = AllianceRacePairsThatEverOccurred[AllianceType];
      if (list.Count <= 0) continue;
      if (isFirst)
      {
        Builder.Append("AllianceRacePairsThatEverOccurred:");
           isFirst = false;
      }
      else
        Builder.Append(";");
      Builder.Append((int)AllianceType);
      for (int i = 0; i < list.Count; i++)
        Builder.Append(",").Append((int)list[i]);
    }
    if (!isFirst)
      Builder.AppendLine();

    // Field order here matters only to a human reader, since the reader matches each line by its
    // key name.
    Builder.Append("PirateBaseWasDestroyed:").Append(Configuration.WriteBool(PirateBaseWasDestroyed)).AppendLine();
    Builder.Append("PlanetEverChangedHands:").Append(Configuration.WriteBool(PlanetEverChangedHands)).AppendLine();
    SerializeIntToStringBuilder(Builder, "CowardlyFlightTriggersFromPlayerAction:", CowardlyFlightTriggersFromPlayerAction);
    SerializeIntToStringBuilder(Builder, "MostArmadasControlledByPlayer:", MostArmadasControlledByPlayer);
    Builder.Append("DidPlayerLoseAnyPlanets:").Append(Configuration.WriteBool(DidPlayerLoseAnyPlanets)).AppendLine();
    Builder.Append("DidPlayerLoseAnyOutposts:").Append(Configuration.WriteBool(DidPlayerLoseAnyOutposts)).AppendLine();
    Builder.Append("DidPlayerUseCreditsToCreateOrUpgradeArmadas:").Append(Configuration.WriteBool(DidPlayerUseCreditsToCreateOrUpgradeArmadas)).AppendLine();
    Builder.Append("DidObscuraCapturePlanet:").Append(Configuration.WriteBool(DidObscuraCapturePlanet)).AppendLine();
    Builder.Append("DidObscuraCaptureOutpost:").Append(Configuration.WriteBool(DidObscuraCaptureOutpost)).AppendLine();
    Builder.Append("DidRingWorldGetDestroyed:").Append(Configuration.WriteBool(DidRingWorldGetDestroyed)).AppendLine();
    SerializeIntToStringBuilder(Builder, "HydralTechItemsFound:", HydralTechItemsFound);
    SerializeIntToStringBuilder(Builder, "MostPlanetsControlledByObscura:", MostPlanetsControlledByObscura);

    // The reader returns when it meets this key, so anything after it belongs to the next block.
    Builder.AppendLine("EndOfStatisticSet:1");
  }
  private void SerializeIntToStringBuilder(StringBuilder Builder, string IntName, int Int)
  {
    Builder.Append(IntName).Append(Int).AppendLine();
  }
  private void SerializeIntArrayToStringBuilder(StringBuilder Builder, string ArrayName, int[] Array)
  {
    Builder.Append(ArrayName).Append(":");
    bool isFirst = true;
    for (int i = 0; i < Array.Length; i++)
    {
      if (isFirst)
        isFirst = false;
      else
        Builder.Append(";");
      Builder.Append(i).Append(",").Append(Array[i]);
    }
    Builder.AppendLine();
  }
  private void SerializeLongToStringBuilder(StringBuilder Builder, string LongName, long Long)
  {
    Builder.Append(LongName).Append(Long).AppendLine();
  }
  private void SerializeLongArrayToStringBuilder(StringBuilder Builder, string ArrayName, long[] Array)
  {
    Builder.Append(ArrayName).Append(":");
    bool isFirst = true;
    for (int i = 0; i < Array.Length; i++)
    {
      if (isFirst)
        isFirst = false;
      else
        Builder.Append(";");
      Builder.Append(i).Append(",").Append(Array[i]);
    }
    Builder.AppendLine();
  }
  /// <summary>
  /// Each achievement is stored as 'type,binary' using DateTime.ToBinary, which DateTime.FromBinary
  /// in the matching reader restores.
  /// </summary>
  private void SerializeIntToDateTimeDictionaryToStringBuilder(StringBuilder Builder, string ArrayName, Dictionary<AchievementType, DateTime> Dictionary)
  {
    Builder.Append(ArrayName).Append(":");
    bool isFirst = true;
    foreach (var KP in Dictionary)
    {
      if (isFirst)
        isFirst = false;
      else
        Builder.Append(";");
      Builder.Append((int)KP.Key).Append(",").Append(KP.Value.ToBinary().ToString());
    }
    Builder.AppendLine();
  }

  /// <summary>
  /// Parses lines from CurrentLineIndex onward and returns on the EndOfStatisticSet line with the
  /// index still on that line, so the caller resumes from there; without an end line it reads to
  /// the end of the array and returns whatever it gathered.
  /// </summary>
  public static StatisticSet ReadFromStringArray(string[] Lines, ref int CurrentLineIndex, StatisticsSetType Type)
  {
    // Constructing first gives defaults for any key absent from the text, including a fresh
    // creation date.
    StatisticSet toReturn = new StatisticSet(Type);
    int StatsVersion = 1;

    for (; CurrentLineIndex >= 0 && CurrentLineIndex < Lines.Length; CurrentLineIndex++)
    {
      string line = Lines[CurrentLineIndex];
      // Only the first two ':' pieces matter; lines without a ':', such as blank ones, are
      // skipped.
      string[] splitLine = line.Split(new char[] { ':' });
      if (splitLine.Length < 2) { continue; }
      string lineName = splitLine[0];
      string lineValue = splitLine[1];
      switch (lineName)
      {
        case "EndOfStatisticSet": return toReturn;
        case "BeginningOfStatisticSet": break; //ignore, this is just for loading the whole savegame into notepad
        case "StatsVersion":
          StatsVersion = Convert.ToInt32(lineValue); 
          break;
        case "YearCreated": toReturn.YearCreated = Convert.ToInt32(lineValue); break;
        case "DayOfYearCreated": toReturn.DayOfYearCreated = Convert.ToInt32(lineValue); break;
        case "SecondsPlayed": toReturn.SecondsPlayed = Convert.ToInt32(lineValue); break;
        case "Achievements":
          // Achievement lines in non-PerInstallation sets are ignored, since those sets have no
          // dictionary.
          if (toReturn.Type == StatisticsSetType.PerInstallation)
            DeserializeSemicolonDelimitedListOfCommaDelimitedPairsIntoIntToDateTimeDictionary(lineValue, toReturn.Achievements);
          break;
        case "DiseasesStarted":
          // An empty value leaves the list empty instead of failing to parse a blank number.
          if (lineValue.Length <= 0) break;
          // Convert.ToInt32 throws on a piece that is not a number, which aborts the whole read.
          string[] diseasePieces = lineValue.Split(new char[] { ',' });
          for (int i = 0; i < diseasePieces.Length; i++)
            toReturn.DiseasesStarted.Add((DiseaseType)Convert.ToInt32(diseasePieces[i]));
          break;
        case "ContractsStartedByType":
          if (lineValue.Length <= 0) break;
          string[] ContractsAttemptedPerType = lineValue.Split(new char[] { ';' });
          for (int i = 0; i < ContractsAttemptedPerType.Length; i++)
          {
            string[] subPieces = ContractsAttemptedPerType[i].Split(new char[] { ',' });
            // Each piece is 'type,count', e.g. '2,5' sets type 2's attempts to 5; pieces missing a
            // count are skipped.
            if (subPieces.Length < 2) continue;
            toReturn.ContractsAttemptedByType[(ContractType)Convert.ToInt32(subPieces[0])] = Convert.ToInt32(subPieces[1]);
          }
          break;
        case "ContractsWonByType":
          if (lineValue.Length <= 0) break;
          string[] ContractsWonPerType = lineValue.Split(new char[] { ';' });
          for (int i = 0; i < ContractsWonPerType.Length; i++)
          {
            string[] subPieces = ContractsWonPerType[i].Split(new char[] { ',' });
            if (subPieces.Length < 2) continue;
            // Same layout as the attempt counts, filling the win counts instead.
            toReturn.ContractsWonByType[(ContractType)Convert.ToInt32(subPieces[0])] = Convert.ToInt32(subPieces[1]);
          }
          break;
        case "LostAContract":
          toReturn.LostAContract = Configuration.ReadBool(lineValue); break;
        case "UnlockedHydralTechAfterGameStart":
          toReturn.UnlockedHydralTechAfterGameStart = Configuration.ReadBool(lineValue); break;
        case "PirateBaseWasDestroyed":
          toReturn.PirateBaseWasDestroyed = Configuration.ReadBool(lineValue); break;
        case "PlanetEverChangedHands":
          toReturn.PlanetEverChangedHands = Configuration.ReadBool(lineValue); break;
        case "AllianceRacePairsThatEverOccurred":
          if (lineValue.Length <= 0) break;
          string[] AllianceRacePairPieces = lineValue.Split(new char[] { ';' });
          for (int i = 0; i < AllianceRacePairPieces.Length; i++)
          {
            string[] subPieces = AllianceRacePairPieces[i].Split(new char[] { ',' });
            // The first piece is the alliance and the rest are races, appended to that alliance's
            // list without a duplicate check.
            AllianceType AllianceType = (AllianceType)Convert.ToInt32(subPieces[0]);
            for (int j = 1; j < subPieces.Length; j++)
              toReturn.AllianceRacePairsThatEverOccurred[AllianceType].Add((RaceType)Convert.ToInt32(subPieces[j]));
          }
          break;
        case "CowardlyFlightTriggersFromPlayerAction":
          toReturn.CowardlyFlightTriggersFromPlayerAction = Convert.ToInt32(lineValue);
          break;
        case "MostArmadasControlledByPlayer":
          toReturn.MostArmadasControlledByPlayer = Convert.ToInt32(lineValue);
          break;
        case "DidPlayerLoseAnyPlanets": toReturn.DidPlayerLoseAnyPlanets = Configuration.ReadBool(lineValue); break;
        case "DidPlayerLoseAnyOutposts": toReturn.DidPlayerLoseAnyOutposts = Configuration.ReadBool(lineValue); break;
        case "DidPlayerUseCreditsToCreateOrUpgradeArmadas": toReturn.DidPlayerUseCreditsToCreateOrUpgradeArmadas = Configuration.ReadBool(lineValue); break;
        case "DidObscuraCapturePlanet": toReturn.DidObscuraCapturePlanet = Configuration.ReadBool(lineValue); break;
        case "DidObscuraCaptureOutpost": toReturn.DidObscuraCaptureOutpost = Configuration.ReadBool(lineValue); break;
        case "MostPlanetsControlledByObscura": toReturn.MostPlanetsControlledByObscura = Convert.ToInt32(lineValue); break;
        case "DidRingWorldGetDestroyed": toReturn.DidRingWorldGetDestroyed = Configuration.ReadBool(lineValue); break;
        case "HydralTechItemsFound": toReturn.HydralTechItemsFound = Convert.ToInt32(lineValue); break;
        // Unknown keys are logged silently and skipped, so extra lines do not stop loading.
        default:
          ZenmevelDebugging.ZenmevelDebugLog("Warning Only: Unrecognized lineName in reading statistics:" + Environment.NewLine + lineName + Environment.NewLine + line, Verbosity.Silent);
          break;
      }
    }
    return toReturn;
  }
  private static void DeserializeSemicolonDelimitedListOfCommaDelimitedPairsIntoIntArray(string String, int[] Array)
  {
    string[] SemicolonSplits = String.Split(new char[] { ';' });
    foreach (string SemicolonSplit in SemicolonSplits)
    {
      string[] CommaSplits = SemicolonSplit.Split(new char[] { ',' });
      int Index = Convert.ToInt32(CommaSplits[0]);
      if (Index > 0 && Index < Array.Length)
        Array[Index] = Convert.ToInt32(CommaSplits[1]);
    }
  }
  private static void DeserializeSemicolonDelimitedListOfCommaDelimitedPairsIntoLongArray(string String, long[] Array)
  {
    string[] SemicolonSplits = String.Split(new char[] { ';' });
    foreach (string SemicolonSplit in SemicolonSplits)
    {
      string[] CommaSplits = SemicolonSplit.Split(new char[] { ',' });
      int Index = Convert.ToInt32(CommaSplits[0]);
      if (Index > 0 && Index < Array.Length)
        Array[Index] = Convert.ToInt64(CommaSplits[1]);
    }
  }
    /// <summary>
    /// Later entries for the same achievement overwrite earlier ones; the second piece is the
    /// ToBinary value.
    /// </summary>
    private static void DeserializeSemicolonDelimitedListOfCommaDelimitedPairsIntoIntToDateTimeDictionary(string String, Dictionary<AchievementType, DateTime> Dictionary)
    {
      string[] SemicolonSplits = String.Split(new char[] { ';' });
      foreach (string SemicolonSplit in SemicolonSplits)
      {
        // Each piece must hold both parts, or indexing the split throws and aborts loading.
        string[] CommaSplits = SemicolonSplit.Split(new char[] { ',' });
        int Index = Convert.ToInt32(CommaSplits[0]);
        long Year = Convert.ToInt64(CommaSplits[1]);
        Dictionary[(AchievementType)Index] = DateTime.FromBinary(Year);
      }
    }
  #endregion

  #region Handling Massively Repetitive Code
  /// <summary>
  /// Runs the processor on the all-time set first, then on the per-game set.
  /// </summary>
  public static void DoForStatisticSets(ProcessStatisticSetDelegate Processor)
  {
    Processor.Invoke(Game.Instance.GameSettings.AllTimeStatistics);
    Processor.Invoke(World.Instance.InGameStatistics);
  }
  #endregion
}
