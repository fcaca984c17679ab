/// <summary>
/// Models one offer a client race makes to the player, from picking its client and antagonist races
/// through to applying, or only predicting, what happens when it is won, lost, ignored, rejected or
/// cancelled. TryToBlindlyCreate builds a candidate with SetRandomClientRace, adds antagonists for
/// its type and keeps it only if GetIsStillValid passes. StartCombatFromQuest turns an accepted
/// quest into a Contract at a chosen map node, removes the quest from World.Instance.CurrentQuests
/// and keeps it reachable through the contract's RelatedQuest. FinishCombatFromQuest and
/// DoExpiredOrFailedLogic either change world state or, with DoPredictionOnly, only add entries to
/// Contract's shared consequence list, which GetQuestDescription reads to list the outcomes of
/// winning and losing. Per-type, per-client-race cooldowns kept in World.Instance decide which
/// races can be offered the same quest type again.
/// </summary>
public class Quest
{
    /// <summary>
    /// Scratch list used only by SetRandomClientRace and shared by every instance. A race can
    /// appear in it several times, since repeats raise its chance of being picked. It is cleared on
    /// entry and again before a successful return.
    /// </summary>
    private static System.Collections.Generic.List<RaceType> workingRaceTypes = new System.Collections.Generic.List<RaceType>();
    /// <summary>
    /// Scratch list for the joint bombing and ground invasion win logic in FinishCombatFromQuest.
    /// It holds the client race first, then each other race that joins in, and it is cleared before
    /// each use.
    /// </summary>
    private static System.Collections.Generic.List<RaceType> workingRaces = new System.Collections.Generic.List<RaceType>();
    /// <summary>
    /// Selects the QuestTypeData row and the branch taken in every per-type switch below. It is
    /// saved as its int value.
    /// </summary>
    public QuestType Type;
    public RaceType ClientRace;
    /// <summary>
    /// Rolled once in TryToBlindlyCreate, between the type's minimum and maximum solar months, and
    /// carried through serialization.
    /// </summary>
    public float SolarMonthsRemainingForQuest;
    /// <summary>
    /// Generated by the client race's state when the quest is created. Every text wraps it in the
    /// race's colour code.
    /// </summary>
    public string ClientAlienName = "";
    /// <summary>
    /// Empty means no stored node. CalcRelatedNodeName looks this ID up when its type gives no live
    /// target, and the bioterrorist failure branch sets it to the planet that was attacked.
    /// </summary>
    public string RelatedMetaMapNodeID = "";
    /// <summary>
    /// How many entries each type needs: FreighterDistressCall and ExamineHydralTechToGainNewTech
    /// need exactly one, the TransferRCI and Joint types need at least one and use only index 0,
    /// SpacefaringThroughDestruction can hold many, and the other types leave it empty.
    /// </summary>
    public System.Collections.Generic.List<RaceType> AntagonistRaces = new System.Collections.Generic.List<RaceType>();
    /// <summary>
    /// Reason text that the validity checks write only when WriteInvalidString is true.
    /// DoCanceledLogic puts it into the cancellation log entry. It is not serialized.
    /// </summary>
    private string invalidString = "";
    /// <summary>
    /// Overwritten on every GetQuestName call, so it only holds the latest result and never acts as
    /// a cache.
    /// </summary>
    private string _calcedName = "";
    /// <summary>
    /// Rebuilt from scratch on every GetQuestDescription call.
    /// </summary>
    private string _calcedDesc = "";
    /// <summary>
    /// This field and the two below act as caches: each is filled on the first call to its getter
    /// and returned as-is afterwards. None of them is serialized, so a loaded quest builds them
    /// again.
    /// </summary>
    private string _calcedExpiredText = "";
    private string _calcedOptionNotChosenText = "";
    private string _calcedFailedText = "";
    /// <summary>
    /// Private, so instances can only come from TryToBlindlyCreate or DeserializeFrom.
    /// </summary>
    private Quest()
    {
    }

    /// <summary>
    /// Writes the persistent fields in a fixed order, and DeserializeFrom must read them back in
    /// exactly that order. Cached texts and invalidString are not written.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
    {
        // The enums are stored as their int values, so reordering the members of QuestType or
        // RaceType changes what existing saved data means.
        Buffer.AddItem((int)this.Type).AddItem((int)this.ClientRace).AddItem(this.ClientAlienName).AddItem(this.SolarMonthsRemainingForQuest).AddItem(this.RelatedMetaMapNodeID);
        // The count goes first so the reader knows how many race ints follow. For example, two
        // antagonists are written as 2 followed by two ints.
        Buffer.AddItem(this.AntagonistRaces.Count);
        for (int index = 0; index < this.AntagonistRaces.Count; ++index)
            Buffer.AddItem((int)this.AntagonistRaces[index]);
    }

    /// <summary>
    /// Mirrors SerializeTo field by field and builds the instance directly, without running any
    /// validity check. The caches and invalidString start empty and are filled again on demand.
    /// </summary>
    public static Quest DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion)
    {
        Quest quest = new Quest();
        quest.Type = (QuestType)InputBuffer.ReadInt32();
        quest.ClientRace = (RaceType)InputBuffer.ReadInt32();
        quest.ClientAlienName = InputBuffer.ReadString();
        quest.SolarMonthsRemainingForQuest = InputBuffer.ReadFloat();
        quest.RelatedMetaMapNodeID = InputBuffer.ReadString();
        // A count of zero or less leaves the loop unrun, giving an empty antagonist list.
        int antagonistCount = InputBuffer.ReadInt32();
        for (int index = 0; index < antagonistCount; ++index)
            quest.AntagonistRaces.Add((RaceType)InputBuffer.ReadInt32());
        return quest;
    }

    /// <summary>
    /// Returns null at the first failed step. The steps run in order: pick a client race, add
    /// antagonists for the type, then run GetIsStillValid. Only a candidate that passes all of them
    /// gets its random duration and a new client name, so rejected candidates never call
    /// GenerateNewName.
    /// </summary>
    public static Quest TryToBlindlyCreate(QuestType Type)
    {
        Quest quest = new Quest();
        quest.Type = Type;
        // False here means no race passed the client eligibility filter for this type.
        if (!quest.SetRandomClientRace() || quest.ClientRace == RaceType.None)
            return null;
        QuestTypeData data = QuestTypeExtensionMethods.GetData(Type);
        // When this flag is set, the antagonist searches below use looser numeric arguments, and
        // the validity checks pass or relax their thresholds.
        bool filesTestisAllowed = QuestTypeExtensionMethods.GetData(Type).DEBUG_FORCETESTIS_ALLOWED;
        switch (Type)
        {
            case QuestType.FreighterDistressCall:
                // The pirate base race must exist and must be a different race from the client,
                // since the client's own fleet fights it.
                RaceType randomPirateBaseRace = World.Instance.GetRandomPirateBaseRace(quest.ClientRace);
                if (randomPirateBaseRace == RaceType.None || randomPirateBaseRace == quest.ClientRace)
                    return null;
                quest.AntagonistRaces.Add(randomPirateBaseRace);
                break;
            case QuestType.ExamineHydralTechToGainNewTech:
                // The two numeric arguments are 1000 and 1 when the flag is set and -50 and 10
                // otherwise. The federation and Obscura requirements come from the type data. The
                // race it returns must also have an armada that can be taken or split for the
                // quest.
                RaceType randomAntagonistRace1 = World.Instance.GetRandomAntagonistRace(quest.ClientRace, filesTestisAllowed ? 1000 : -50, filesTestisAllowed ? 1 : 10, QuestTypeExtensionMethods.GetData(quest.Type).RequiresNonFederationRaceTarget, QuestTypeExtensionMethods.GetData(quest.Type).RequiresNonObscuraRaceTarget);
                if (randomAntagonistRace1 == RaceType.None || randomAntagonistRace1 == quest.ClientRace || !RaceTypeExtensionMethods.GetData(randomAntagonistRace1).State.GetHasAnyArmadasThatCanBeYoinkedOrSplitForQuest())
                    return null;
                quest.AntagonistRaces.Add(randomAntagonistRace1);
                break;
            case QuestType.TransferRCI_Economic:
            case QuestType.TransferRCI_Medical:
            case QuestType.TransferRCI_Environmental:
            case QuestType.TransferRCI_PublicOrder:
                // Environmental is only a starting value; each of the four cases below overwrites
                // it with its matching bar.
                RCIBarType rciBarType = RCIBarType.Environmental;
                switch (Type)
                {
                    case QuestType.TransferRCI_Economic:
                        rciBarType = RCIBarType.Economic;
                        break;
                    case QuestType.TransferRCI_Medical:
                        rciBarType = RCIBarType.Medical;
                        break;
                    case QuestType.TransferRCI_Environmental:
                        rciBarType = RCIBarType.Environmental;
                        break;
                    case QuestType.TransferRCI_PublicOrder:
                        rciBarType = RCIBarType.PublicOrder;
                        break;
                }
                // First attempt, using -50 and 100 for the looser numbers when the flag is unset.
                RaceType AntagonistRace = World.Instance.GetRandomAntagonistRaceWithRCIAtLeastThatCanBeReduced(quest.ClientRace, filesTestisAllowed ? 1000 : -50, filesTestisAllowed ? 1 : 10, rciBarType, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue, filesTestisAllowed ? 10 : 100, QuestTypeExtensionMethods.GetData(quest.Type).RequiresNonFederationRaceTarget, QuestTypeExtensionMethods.GetData(quest.Type).RequiresNonObscuraRaceTarget);
                // Second attempt, made only when the first failed one of the three checks. Without
                // the flag it uses 0 and 200 in place of -50 and 100. With the flag it repeats the
                // first call's arguments.
                if (AntagonistRace == RaceType.None || AntagonistRace == quest.ClientRace || !RaceTypeExtensionMethods.GetData(AntagonistRace).State.GetHasAnyArmadasThatCanBeYoinkedOrSplitForQuest())
                    AntagonistRace = World.Instance.GetRandomAntagonistRaceWithRCIAtLeastThatCanBeReduced(quest.ClientRace, filesTestisAllowed ? 1000 : 0, filesTestisAllowed ? 1 : 10, rciBarType, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue, filesTestisAllowed ? 10 : 200, QuestTypeExtensionMethods.GetData(quest.Type).RequiresNonFederationRaceTarget, QuestTypeExtensionMethods.GetData(quest.Type).RequiresNonObscuraRaceTarget);
                // The same three checks again; if the second attempt also fails, no quest is made.
                if (AntagonistRace == RaceType.None || AntagonistRace == quest.ClientRace || !RaceTypeExtensionMethods.GetData(AntagonistRace).State.GetHasAnyArmadasThatCanBeYoinkedOrSplitForQuest())
                    return null;
                quest.AntagonistRaces.Add(AntagonistRace);
                break;
            case QuestType.JointBombingRun:
            case QuestType.JointGroundInvasion:
                // Joint operations use -200 without the flag and 1 as the second number in both
                // cases.
                RaceType randomAntagonistRace2 = World.Instance.GetRandomAntagonistRace(quest.ClientRace, filesTestisAllowed ? 1000 : -200, 1, QuestTypeExtensionMethods.GetData(quest.Type).RequiresNonFederationRaceTarget, QuestTypeExtensionMethods.GetData(quest.Type).RequiresNonObscuraRaceTarget);
                if (randomAntagonistRace2 == RaceType.None || randomAntagonistRace2 == quest.ClientRace || !RaceTypeExtensionMethods.GetData(randomAntagonistRace2).State.GetHasAnyArmadasThatCanBeYoinkedOrSplitForQuest())
                    return null;
                quest.AntagonistRaces.Add(randomAntagonistRace2);
                break;
            case QuestType.SpacefaringThroughDestruction:
                // Adds every other spacefaring race that has an armada to take or split for the
                // quest. The list can end up empty, and GetIsStillValid then rejects the quest for
                // having no antagonists.
                int index1 = 0;
                while (index1 < World.Instance.Races.Count)
                {
                    RaceState race = World.Instance.Races[index1];
                    if (race.TypeData.Type != quest.ClientRace && race.IsSpacefaring && race.GetHasAnyArmadasThatCanBeYoinkedOrSplitForQuest())
                        quest.AntagonistRaces.Add(race.TypeData.Type);
                    ++index1;
                }
                break;
            // These types need no antagonist, so only the client checks and GetIsStillValid decide
            // whether they are made.
            case QuestType.DeliverTerraformingSpecs:
                break;
            case QuestType.ScientistDefection:
                break;
            case QuestType.BioTerroristPlottingEscapeAndAttack:
                break;
            case QuestType.StealCureFromObscuraHideout:
            case QuestType.StealGreatWealthFromObscuraHideout:
            case QuestType.StealMedicalMarvelFromObscuraHideout:
            case QuestType.StealEnvironmentalPurifierFromObscuraHideout:
            case QuestType.StealEuphoriaSerumFromObscuraHideout:
                break;
            // An unlisted type is logged and rejected. Adding a QuestType therefore needs a case
            // here and in each switch below.
            default:
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("QuestType.TryToBlindlyCreate: no switch case defined for '" + Type.ToString() + "'!", Verbosity.Displayed);
                return null;
        }
        // Called with false because a rejected candidate is thrown away, so no reason text is
        // needed.
        if (!quest.GetIsStillValid(false))
            return null;
        quest.SolarMonthsRemainingForQuest = Configuration.PermanentRandom.NextFloat(data.MinSolarMonthsForQuestToLast, data.MaxSolarMonthsForQuestToLast);
        quest.ClientAlienName = RaceTypeExtensionMethods.GetData(quest.ClientRace).State.GenerateNewName();
        return quest;
    }

    /// <summary>
    /// Chooses the client race for this.Type. It builds a weighted list of eligible races, then
    /// takes the best compatibility, the worst compatibility or a random entry, depending on the
    /// type data. It returns false when no race is eligible.
    /// </summary>
    private bool SetRandomClientRace()
    {
        Quest.workingRaceTypes.Clear();
        QuestTypeData data = QuestTypeExtensionMethods.GetData(this.Type);
        // A forced test race skips every eligibility rule below.
        if (data.DEBUG_FORCETESTWITH_RACETYPE != RaceType.None)
        {
            this.ClientRace = data.DEBUG_FORCETESTWITH_RACETYPE;
            return true;
        }
        for (int index = 0; index < data.ValidClientRaces.Count; ++index)
        {
            RaceState state = RaceTypeExtensionMethods.GetData(data.ValidClientRaces[index]).State;
            // A race qualifies only if all of these hold. It is not Obscura-invaded and is alive.
            // It is spacefaring when the type requires that. It is not spacefaring when the type
            // requires a non-spacefaring client at the start or for the whole quest. It has at
            // least the required time left before spacefaring, when that requirement is above
            // zero. It is in the Federation when required. It is not in an alliance hostile to the
            // player when that is required. It passes the start-time checks in
            // GetIsClientRaceStillValid. Its cooldown slot for this type is missing or at most
            // zero.
            if (!state.IsObscuraInvadedRace && state.GetIsStillAlive(true) && (state.IsSpacefaring || !data.ClientRaceMustBeSpacefaring) && (!state.IsSpacefaring || !data.ClientRaceMustBeNonSpacefaringToStart && !data.ClientRaceMustBeNonSpacefaringEntireTime) && (data.ClientRaceMustHaveAtLeastXMonthsUntilSpacefaring <= 0 || state.GetSecondsRemainingUntilSpacefaringDisplayOnly() >= data.ClientRaceMustHaveAtLeastXMonthsUntilSpacefaring) && ((data.DEBUG_FORCETESTIS_ALLOWED || !data.ClientMustBeInFederation || state.CurrentAlliance == AllianceType.Federation) && ((data.DEBUG_FORCETESTIS_ALLOWED || !data.RequiresNonHostileAllianceRaceClient || state.CurrentAlliance == AllianceType.None || !AllianceTypeExtensionMethods.GetData(state.CurrentAlliance).IsHostileToPlayer) && (this.GetIsClientRaceStillValid(state.TypeData.Type, true, false) && (World.Instance.Quests_TimeRemainingUntilCanBeTakenAgain_ForClientRace[(int)data.Type] == null || World.Instance.Quests_TimeRemainingUntilCanBeTakenAgain_ForClientRace[(int)data.Type][(int)state.TypeData.Type] <= 0.0)))))
            {
                // Gives races with a player diplomat ten entries against one for others. For
                // example, race A with a diplomat and race B without give eleven entries, so the
                // random branch picks A ten times in eleven.
                if (state.TypeData.State.HasPlayerDiplomat)
                {
                    for (int index2 = 0; index2 < 10; ++index2)
                        Quest.workingRaceTypes.Add(state.TypeData.Type);
                }
                else
                    Quest.workingRaceTypes.Add(state.TypeData.Type);
            }
        }
        if (Quest.workingRaceTypes.Count == 0)
            return false;
        // Repeated entries do not change this result, because only a strictly higher score
        // replaces the current pick, so on a tie the earliest entry wins.
        if (data.ClientRaceShouldHaveBestPossibleRacialCompatibilityToStart)
        {
            RaceType raceType1 = RaceType.None;
            for (int index = 0; index < Quest.workingRaceTypes.Count; ++index)
            {
                // The first entry becomes the pick to compare against.
                if (raceType1 == RaceType.None)
                    raceType1 = Quest.workingRaceTypes[index];
                else if ((double)RaceTypeExtensionMethods.GetData(Quest.workingRaceTypes[index]).State.GetCombinedCompatibilityForAllPlanetsWithDiplomatFactor(3f) > (double)RaceTypeExtensionMethods.GetData(raceType1).State.GetCombinedCompatibilityForAllPlanetsWithDiplomatFactor(3f))
                    raceType1 = Quest.workingRaceTypes[index];
            }
            this.ClientRace = raceType1;
        }
        else if (data.ClientRaceShouldHaveWorstPossibleRacialCompatibilityToStart)
        {
            RaceType raceType2 = RaceType.None;
            for (int index = 0; index < Quest.workingRaceTypes.Count; ++index)
            {
                if (raceType2 == RaceType.None)
                    raceType2 = Quest.workingRaceTypes[index];
                else if ((double)RaceTypeExtensionMethods.GetData(Quest.workingRaceTypes[index]).State.GetCombinedCompatibilityForAllPlanetsWithDiplomatFactor(-3f) < (double)RaceTypeExtensionMethods.GetData(raceType2).State.GetCombinedCompatibilityForAllPlanetsWithDiplomatFactor(-3f))
                    raceType2 = Quest.workingRaceTypes[index];
            }
            this.ClientRace = raceType2;
        }
        else
        {
            // Shuffles the list, then draws a random index from it, so the weighting from repeated
            // entries carries into the choice.
            Configuration.Randomize<RaceType>(Quest.workingRaceTypes, Configuration.PermanentRandom);
            this.ClientRace = Quest.workingRaceTypes[Configuration.PermanentRandom.Next(0, Quest.workingRaceTypes.Count)];
        }
        // Emptied so the shared static list holds no stale entries for the next caller.
        Quest.workingRaceTypes.Clear();
        return true;
    }

    /// <summary>
    /// Client-race checks shared by selection and revalidation. With IsForStarting true it also
    /// checks per-bar RCI requirements and disease, which only matter when a quest is first
    /// offered. Later checks only look at hostile alliance membership and the non-spacefaring rule.
    /// When the type's DEBUG_FORCETESTIS_ALLOWED flag is set, it returns true at once.
    /// </summary>
    private bool GetIsClientRaceStillValid(RaceType TheoreticalRace, bool IsForStarting, bool WriteInvalidString)
    {
        bool filesTestisAllowed = QuestTypeExtensionMethods.GetData(this.Type).DEBUG_FORCETESTIS_ALLOWED;
        if (filesTestisAllowed)
        {
            if (WriteInvalidString)
                this.invalidString = "DEBUG_FORCETESTIS_NOTALLOWED";
            return true;
        }
        QuestTypeData data = QuestTypeExtensionMethods.GetData(this.Type);
        if (IsForStarting && !filesTestisAllowed)
        {
            // The requirement arrays are indexed by RCIBarType. A bar only counts when its entry
            // is 1000 or less. For example, an entry of 1001 is skipped, while an entry of 300
            // requires the race to have a planet that passes GetHasPlanetWithRCILowEnoughForQuest
            // for that bar.
            for (int index = 0; index < data.MustHavePlanetWithRCIValueAtMostToStart.Length; ++index)
            {
                if (data.MustHavePlanetWithRCIValueAtMostToStart[index] <= 1000 && !RaceTypeExtensionMethods.GetData(TheoreticalRace).State.GetHasPlanetWithRCILowEnoughForQuest((RCIBarType)index, this.Type))
                {
                    if (WriteInvalidString)
                        this.invalidString = Language.Current.GetValue("QuestCanceled_MustHavePlanetWithRCIValueAtMostToStart");
                    return false;
                }
            }
            // The matching lower-bound requirement: a bar only counts when its entry is -1000 or
            // more.
            for (int index = 0; index < data.MustHavePlanetWithRCIValueAtLeastToStart.Length; ++index)
            {
                if (data.MustHavePlanetWithRCIValueAtLeastToStart[index] >= -1000 && !RaceTypeExtensionMethods.GetData(TheoreticalRace).State.GetHasPlanetWithRCIHighEnoughForQuest((RCIBarType)index, this.Type))
                {
                    if (WriteInvalidString)
                        this.invalidString = Language.Current.GetValue("QuestCanceled_MustHavePlanetWithRCIValueAtLeastToStart");
                    return false;
                }
            }
            // Fails without writing any reason text, even when WriteInvalidString is true.
            if (data.RequiresRaceWithDisease && !RaceTypeExtensionMethods.GetData(TheoreticalRace).State.GetHasAnyDiseaseAnywhere(true))
                return false;
        }
        // A client that has since joined an alliance hostile to the player stops being valid. This
        // check runs at start and on every later revalidation.
        if (!data.DEBUG_FORCETESTIS_ALLOWED && data.RequiresNonHostileAllianceRaceClient && RaceTypeExtensionMethods.GetData(TheoreticalRace).State.CurrentAlliance != AllianceType.None && AllianceTypeExtensionMethods.GetData(RaceTypeExtensionMethods.GetData(TheoreticalRace).State.CurrentAlliance).IsHostileToPlayer)
            return false;
        // Passes unless the type needs the client to stay non-spacefaring for the whole quest and
        // the client has become spacefaring.
        if (!data.ClientRaceMustBeNonSpacefaringEntireTime || !RaceTypeExtensionMethods.GetData(TheoreticalRace).State.IsSpacefaring)
            return true;
        if (WriteInvalidString)
            this.invalidString = Language.Current.GetValue("QuestCanceled_ClientRaceMustBeNonSpacefaringEntireTime");
        return false;
    }

    /// <summary>
    /// Full validity check, run when a quest is created (with false) and, with true, to record in
    /// invalidString why a quest is being cancelled. It checks the debug block first, then the
    /// client race, then the rules for the quest's type. Each failure returns false at once, so
    /// only the first failing reason is recorded.
    /// </summary>
    public bool GetIsStillValid(bool WriteInvalidString)
    {
        if (QuestTypeExtensionMethods.GetData(this.Type).DEBUG_FORCETESTIS_NOTALLOWED)
        {
            if (WriteInvalidString)
                this.invalidString = "DEBUG_FORCETESTIS_NOTALLOWED";
            return false;
        }
        if (!this.GetIsClientRaceStillValid(this.ClientRace, false, WriteInvalidString))
            return false;
        bool filesTestisAllowed = QuestTypeExtensionMethods.GetData(this.Type).DEBUG_FORCETESTIS_ALLOWED;
        switch (this.Type)
        {
            case QuestType.FreighterDistressCall:
                // Exactly one pirate-base race is expected, matching what TryToBlindlyCreate adds.
                if (this.AntagonistRaces.Count != 1)
                {
                    if (WriteInvalidString)
                        this.invalidString = Language.Current.GetValue("QuestCanceled_NoAntagonistPirateBases");
                    return false;
                }
                // The antagonist's pirate base must still exist when this check runs.
                if (World.Instance.GetFirstPirateBaseForRace(this.AntagonistRaces[0]) == null)
                {
                    if (WriteInvalidString)
                        this.invalidString = Language.Current.GetValue("QuestCanceled_NoAntagonistPirateBases");
                    return false;
                }
                break;
            case QuestType.ExamineHydralTechToGainNewTech:
                if (this.AntagonistRaces.Count != 1)
                {
                    if (WriteInvalidString)
                        this.invalidString = Language.Current.GetValue("QuestCanceled_NoAntagonists");
                    return false;
                }
                // Fails when the client and the player no longer have any technology they could
                // learn together, which the win reward depends on.
                if (RaceTypeExtensionMethods.GetData(this.ClientRace).State.GetRandomTechTypeThatPlayerAndRaceCouldLearnTogether() == TechType.None)
                {
                    if (WriteInvalidString)
                        this.invalidString = Language.Current.GetValue("QuestCanceled_NoRandomTechTypeThatPlayerAndRaceCouldLearnTogether");
                    return false;
                }
                break;
            case QuestType.TransferRCI_Economic:
            case QuestType.TransferRCI_Medical:
            case QuestType.TransferRCI_Environmental:
            case QuestType.TransferRCI_PublicOrder:
                // Only AntagonistRaces[0] is used from here on, but the list must not be empty.
                if (this.AntagonistRaces.Count < 1)
                {
                    if (WriteInvalidString)
                        this.invalidString = Language.Current.GetValue("QuestCanceled_NoTargetAntagonistsToPunchPast");
                    return false;
                }
                RCIBarType rciBarType1 = RCIBarType.Environmental;
                switch (this.Type)
                {
                    case QuestType.TransferRCI_Economic:
                        rciBarType1 = RCIBarType.Economic;
                        break;
                    case QuestType.TransferRCI_Medical:
                        rciBarType1 = RCIBarType.Medical;
                        break;
                    case QuestType.TransferRCI_Environmental:
                        rciBarType1 = RCIBarType.Environmental;
                        break;
                    case QuestType.TransferRCI_PublicOrder:
                        rciBarType1 = RCIBarType.PublicOrder;
                        break;
                }
                MetaMapNode thatCanBeReduced = RaceTypeExtensionMethods.GetData(this.AntagonistRaces[0]).State.GetPlanetWithHighestThatCanBeReduced(rciBarType1, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue);
                // The antagonist's best planet to take from must have an impact of at least 50 on
                // this bar, or 4 under the test flag. For example, an impact of 40 fails normally
                // but passes with the flag.
                if (thatCanBeReduced == null || (double)thatCanBeReduced.GetRCIImpact(rciBarType1, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) < (filesTestisAllowed ? 4 : 50))
                {
                    if (WriteInvalidString)
                        this.invalidString = Language.Current.GetValue("QuestCanceled_NoTargetPlanetToStealRCIFrom");
                    return false;
                }
                // The client needs a planet able to receive the transfer.
                MetaMapNode that = RaceTypeExtensionMethods.GetData(this.ClientRace).State.GetPlanetWithLowestThatCanBeIncreased(rciBarType1, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue);
                if (that == null)
                {
                    if (WriteInvalidString)
                        this.invalidString = Language.Current.GetValue("QuestCanceled_LostContactWithClientPlanet");
                    return false;
                }
                break;
            case QuestType.JointBombingRun:
            case QuestType.JointGroundInvasion:
                if (this.AntagonistRaces.Count < 1)
                {
                    if (WriteInvalidString)
                        this.invalidString = Language.Current.GetValue("QuestCanceled_NoTargetAntagonistsToPunchPast");
                    return false;
                }
                // The target race must still own at least one planet to attack.
                if (RaceTypeExtensionMethods.GetData(this.AntagonistRaces[0]).State.GetNumberOfOwnedPlanets(true) <= 0)
                {
                    if (WriteInvalidString)
                        this.invalidString = Language.Current.GetValue("QuestCanceled_NoTargetPlanetToAttack");
                    return false;
                }
                break;
            case QuestType.SpacefaringThroughDestruction:
                // The quest is about the client becoming spacefaring, so it is invalid once the
                // client already is.
                if (RaceTypeExtensionMethods.GetData(this.ClientRace).State.IsSpacefaring)
                {
                    if (WriteInvalidString)
                        this.invalidString = Language.Current.GetValue("QuestCanceled_ClientRaceMustBeNonSpacefaringEntireTime");
                    return false;
                }
                // Catches the empty antagonist list that TryToBlindlyCreate can produce for this
                // type.
                if (this.AntagonistRaces.Count <= 0)
                {
                    if (WriteInvalidString)
                        this.invalidString = Language.Current.GetValue("QuestCanceled_NoAntagonists");
                    return false;
                }
                break;
            case QuestType.DeliverTerraformingSpecs:
                break;
            case QuestType.ScientistDefection:
                // The defection reward needs at least one technology the player could steal from
                // the client.
                if (RaceTypeExtensionMethods.GetData(this.ClientRace).State.GetTechsPlayerCouldStealFromMe().Count <= 0)
                {
                    if (WriteInvalidString)
                        this.invalidString = Language.Current.GetValue("QuestCanceled_NoTechTypeThatPlayerCouldSteal");
                    return false;
                }
                break;
            case QuestType.BioTerroristPlottingEscapeAndAttack:
                break;
            case QuestType.StealCureFromObscuraHideout:
            case QuestType.StealGreatWealthFromObscuraHideout:
            case QuestType.StealMedicalMarvelFromObscuraHideout:
            case QuestType.StealEnvironmentalPurifierFromObscuraHideout:
            case QuestType.StealEuphoriaSerumFromObscuraHideout:
                break;
            // Unlisted types are logged and treated as invalid.
            default:
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("QuestType.GetIsStillValid: no switch case defined for '" + this.Type.ToString() + "'!", Verbosity.Displayed);
                return false;
        }
        return true;
    }

    /// <summary>
    /// Fills the type's name template. {0} is the coloured client name, {1} the coloured race name,
    /// {2} the antagonist list and {3} the related node name. Each coloured piece ends with a white
    /// colour code so the text after it is not tinted.
    /// </summary>
    public string GetQuestName()
    {
        this._calcedName = string.Format(QuestTypeExtensionMethods.GetData(this.Type).BaseName, (RaceTypeExtensionMethods.GetData(this.ClientRace).ColorHex + this.ClientAlienName + "[#ffffff]"), (RaceTypeExtensionMethods.GetData(this.ClientRace).ColorHex + RaceTypeExtensionMethods.GetData(this.ClientRace).Name + "[#ffffff]"), this.CalcAntagonistList(), this.CalcRelatedNodeName());
        return this._calcedName;
    }

    public string GetQuestDescription()
    {
        // Descriptions are chosen per client race; a missing entry becomes an error marker that
        // names the race and the type.
        string str = QuestTypeExtensionMethods.GetData(this.Type).BaseDescriptions[(int)this.ClientRace];
        if (str == null)
            str = "???ERROR" + this.ClientRace + " " + this.Type;
        this._calcedDesc = string.Format(str, (RaceTypeExtensionMethods.GetData(this.ClientRace).ColorHex + this.ClientAlienName + "[#ffffff]"), (RaceTypeExtensionMethods.GetData(this.ClientRace).ColorHex + RaceTypeExtensionMethods.GetData(this.ClientRace).Name + "[#ffffff]"), this.CalcAntagonistList(), this.CalcRelatedNodeName());
        this._calcedDesc += "\n";
        // Lists what winning would do by running the win logic in prediction mode. The shared
        // consequence list is cleared first, filled by the call, finalized, read, and cleared
        // again. Prediction mode is what lets null combat and contract arguments pass the guard at
        // the top of FinishCombatFromQuest.
        Contract.LastCompletionLogicCall_Consequences.Clear();
        // CanClearOtherQuests is false, so the prediction leaves out what would happen to other
        // offered quests.
        this.FinishCombatFromQuest(null, null, ContractConclusionType.Won, QuestEndType.Failed, true, false);
        this._calcedDesc += Language.Current.GetValue("QuestDesc_IfWon");
        Contract.FinalizeEntries();
        // Numbers each entry from 1, for example "1. …" and then "2. …", with the number greyed
        // out.
        for (int index = 0; index < Contract.LastCompletionLogicCall_Consequences.Count; ++index)
            this._calcedDesc = this._calcedDesc + "\n[#999999]" + (index + 1) + ".[#ffffff] " + Contract.LastCompletionLogicCall_Consequences[index].GetPredictionString();
        // An empty prediction still shows one line saying that nothing happens.
        if (Contract.LastCompletionLogicCall_Consequences.Count <= 0)
            this._calcedDesc = this._calcedDesc + "\n[#999999]1.[#ffffff] " + Language.Current.GetValue("QuestDesc_NothingHappens");
        this._calcedDesc += "\n";
        Contract.LastCompletionLogicCall_Consequences.Clear();
        // A Lost conclusion sends FinishCombatFromQuest straight into the failure logic, so this
        // second list shows the consequences of failing.
        this.FinishCombatFromQuest(null, null, ContractConclusionType.Lost, QuestEndType.OptionNotChosen, true, false);
        this._calcedDesc += Language.Current.GetValue("QuestDesc_IfLostOrIgnored");
        Contract.FinalizeEntries();
        for (int index = 0; index < Contract.LastCompletionLogicCall_Consequences.Count; ++index)
            this._calcedDesc = this._calcedDesc + "\n[#999999]" + (index + 1) + ".[#ffffff] " + Contract.LastCompletionLogicCall_Consequences[index].GetPredictionString();
        if (Contract.LastCompletionLogicCall_Consequences.Count <= 0)
            this._calcedDesc = this._calcedDesc + "\n[#999999]1.[#ffffff] " + Language.Current.GetValue("QuestDesc_NothingHappens");
        // Leaves the shared static list empty for the next user.
        Contract.LastCompletionLogicCall_Consequences.Clear();
        return this._calcedDesc;
    }

    /// <summary>
    /// Built once on the first call and returned from the cache afterwards.
    /// </summary>
    public string GetQuestExpiredText()
    {
        if (this._calcedExpiredText != "")
            return this._calcedExpiredText;
        this._calcedExpiredText = string.Format(QuestTypeExtensionMethods.GetData(this.Type).BaseExpiredText, (RaceTypeExtensionMethods.GetData(this.ClientRace).ColorHex + this.ClientAlienName + "[#ffffff]"), (RaceTypeExtensionMethods.GetData(this.ClientRace).ColorHex + RaceTypeExtensionMethods.GetData(this.ClientRace).Name + "[#ffffff]"), this.CalcAntagonistList(), this.CalcRelatedNodeName());
        return this._calcedExpiredText;
    }

    /// <summary>
    /// Same caching as GetQuestExpiredText, using the type's not-chosen template.
    /// </summary>
    public string GetQuestOptionNotChosenText()
    {
        if (this._calcedOptionNotChosenText != "")
            return this._calcedOptionNotChosenText;
        this._calcedOptionNotChosenText = string.Format(QuestTypeExtensionMethods.GetData(this.Type).BaseOptionNotChosenText, (RaceTypeExtensionMethods.GetData(this.ClientRace).ColorHex + this.ClientAlienName + "[#ffffff]"), (RaceTypeExtensionMethods.GetData(this.ClientRace).ColorHex + RaceTypeExtensionMethods.GetData(this.ClientRace).Name + "[#ffffff]"), this.CalcAntagonistList(), this.CalcRelatedNodeName());
        return this._calcedOptionNotChosenText;
    }

    /// <summary>
    /// Same caching, using the type's failed template.
    /// </summary>
    public string GetQuestFailedText()
    {
        if (this._calcedFailedText != "")
            return this._calcedFailedText;
        this._calcedFailedText = string.Format(QuestTypeExtensionMethods.GetData(this.Type).BaseFailedText, (RaceTypeExtensionMethods.GetData(this.ClientRace).ColorHex + this.ClientAlienName + "[#ffffff]"), (RaceTypeExtensionMethods.GetData(this.ClientRace).ColorHex + RaceTypeExtensionMethods.GetData(this.ClientRace).Name + "[#ffffff]"), this.CalcAntagonistList(), this.CalcRelatedNodeName());
        return this._calcedFailedText;
    }

    /// <summary>
    /// Joins the coloured plural names with commas and puts "and" before the last one. For example,
    /// [A] gives "A", [A, B] gives "A, and B", [A, B, C] gives "A, B, and C", and an empty list
    /// gives an empty string.
    /// </summary>
    private string CalcAntagonistList()
    {
        string str = "";
        for (int index = 0; index < this.AntagonistRaces.Count; ++index)
        {
            if (str != "")
            {
                if (index == this.AntagonistRaces.Count - 1)
                    str += ", and ";
                else
                    str += ", ";
            }
            str = str + RaceTypeExtensionMethods.GetData(this.AntagonistRaces[index]).ColorHex + RaceTypeExtensionMethods.GetData(this.AntagonistRaces[index]).NamePlural + "[#ffffff]";
        }
        return str;
    }

    /// <summary>
    /// Finds a place name for the texts. TransferRCI types name the antagonist planet the transfer
    /// takes from, and Joint types name the antagonist's least-populated planet, both looked up
    /// live. Everything else, or a live lookup that finds nothing, falls back to
    /// RelatedMetaMapNodeID.
    /// </summary>
    private string CalcRelatedNodeName()
    {
        switch (this.Type)
        {
            case QuestType.TransferRCI_Economic:
            case QuestType.TransferRCI_Medical:
            case QuestType.TransferRCI_Environmental:
            case QuestType.TransferRCI_PublicOrder:
                // Without an antagonist, control goes to the stored-ID fallback below.
                if (this.AntagonistRaces.Count > 0)
                {
                    RCIBarType rciBarType = RCIBarType.Environmental;
                    switch (this.Type)
                    {
                        case QuestType.TransferRCI_Economic:
                            rciBarType = RCIBarType.Economic;
                            break;
                        case QuestType.TransferRCI_Medical:
                            rciBarType = RCIBarType.Medical;
                            break;
                        case QuestType.TransferRCI_Environmental:
                            rciBarType = RCIBarType.Environmental;
                            break;
                        case QuestType.TransferRCI_PublicOrder:
                            rciBarType = RCIBarType.PublicOrder;
                            break;
                    }
                    MetaMapNode thatCanBeReduced = RaceTypeExtensionMethods.GetData(this.AntagonistRaces[0]).State.GetPlanetWithHighestThatCanBeReduced(rciBarType, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue);
                    if (thatCanBeReduced != null)
                    {
                        // Planets are named by their own name; other node kinds get the generic
                        // name from MetaMapNodeTypeData.
                        if (thatCanBeReduced.PlanetTypeData != null && thatCanBeReduced.PlanetTypeData.Type != PlanetType.None)
                            return thatCanBeReduced.IndividualName;
                        return MetaMapNodeTypeData.GetName(thatCanBeReduced, true, true);
                    }
                    break;
                }
                break;
            case QuestType.JointBombingRun:
            case QuestType.JointGroundInvasion:
                // The same least-populated planet that StartCombatFromQuest and the joint win
                // logic use, so the text names the planet the operation is aimed at.
                MetaMapNode lowestPopulation = RaceTypeExtensionMethods.GetData(this.AntagonistRaces[0]).State.GetPlanetWithLowestPopulation();
                if (lowestPopulation != null)
                {
                    if (lowestPopulation.PlanetTypeData != null && lowestPopulation.PlanetTypeData.Type != PlanetType.None)
                        return lowestPopulation.IndividualName;
                    return MetaMapNodeTypeData.GetName(lowestPopulation, true, true);
                }
                break;
        }
        // No stored node gives an empty name.
        if (this.RelatedMetaMapNodeID == "")
            return "";
        MetaMapNode nodeById = World.Instance.GetNodeByID(this.RelatedMetaMapNodeID);
        // A stored ID whose node no longer exists also gives an empty name.
        if (nodeById == null)
            return "";
        if (nodeById.PlanetTypeData != null && nodeById.PlanetTypeData.Type != PlanetType.None)
            return nodeById.IndividualName;
        return MetaMapNodeTypeData.GetName(nodeById, true, true);
    }

    /// <summary>
    /// Starts an accepted quest. For each type it picks a map node, moves the player's home fleet
    /// there, creates a Contract holding the client race and this quest, removes the quest from
    /// CurrentQuests and marks the contract as the one the player must fight. Each false return
    /// happens before the fleet is moved or a contract is created.
    /// </summary>
    public bool StartCombatFromQuest()
    {
        float yearsForSolarMonths = Configuration.GetYearsForSolarMonths(World.Instance.SolarMonths);
        switch (this.Type)
        {
            case QuestType.FreighterDistressCall:
                // Both fleets spawn at one randomly chosen pirate spawn point.
                UnityEngine.Vector2 spawnLocation = World.Instance.PotentialPirateSpawnPoints[Configuration.PermanentRandom.Next(0, World.Instance.PotentialPirateSpawnPoints.Count)].ToVector2();
                // The client's freighter fleet and the antagonist's pirate fleet are new nodes.
                // The antagonist is scheduled to auto-resolve combat against the client fleet, and
                // the player's home fleet is moved onto the client fleet.
                MetaMapNode clientFleet = MetaMapNode.CreateNewOnServerOnly(MetaMapNodeType.PirateBaseFleet, spawnLocation, RaceTypeExtensionMethods.GetData(this.ClientRace));
                MetaMapNode antagonistFleet = MetaMapNode.CreateNewOnServerOnly(MetaMapNodeType.PirateBaseFleet, spawnLocation, RaceTypeExtensionMethods.GetData(this.AntagonistRaces[0]));
                antagonistFleet.ScheduleAutoResolveCombatAgainst(clientFleet);
                World.Instance.MoveHomeFleet(clientFleet, false, false, true);
                int amount;
                // Asks for the standard pirate armada strength at a fixed offset ahead of the
                // current game second, then raises it to at least 30. For example, a returned 22
                // becomes 30.
                World.Instance.GetStandardPirateArmadaPower(out amount, World.Instance.GetGameSecond() + 10800);
                if (amount < 30)
                    amount = 30;
                // Both sides get an armada of the same strength.
                antagonistFleet.AddDefenseArmada(World.Instance.CreateNewPirateArmada(amount));
                clientFleet.AddDefenseArmada(World.Instance.CreateNewPirateArmada(amount));
                ContractType Type1 = ContractType.Quest_FreighterDistressCall;
                Contract contract1 = Contract.CreateNewOnServerOnly(clientFleet, Type1, null);
                contract1.ClientRace = this.ClientRace;
                contract1.RelatedQuest = this;
                // The quest leaves the offered list but stays reachable through
                // contract1.RelatedQuest, which FinishCombatFromQuest later runs on.
                World.Instance.CurrentQuests.Remove(this);
                // Both temporary fleets are tied to the contract's ID for removal once that
                // contract is gone.
                antagonistFleet.ShouldBeRemovedWhenContractIDNoLongerPresent = contract1.PrimaryKeyID;
                clientFleet.ShouldBeRemovedWhenContractIDNoLongerPresent = contract1.PrimaryKeyID;
                World.Instance.PlayerMustFight_Contract = contract1;
                break;
            case QuestType.ExamineHydralTechToGainNewTech:
                // The encounter takes place at the client's planet with the highest Medical value.
                MetaMapNode highest1 = RaceTypeExtensionMethods.GetData(this.ClientRace).State.GetPlanetWithHighest(RCIBarType.Medical, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue);
                if (highest1 == null || this.AntagonistRaces.Count < 1)
                    return false;
                World.Instance.MoveHomeFleet(highest1, false, true, true);
                ContractType Type2 = ContractType.Quest_ExamineHydralTechToGainNewTech;
                Contract contract2 = Contract.CreateNewOnServerOnly(highest1, Type2, null);
                contract2.ClientRace = this.ClientRace;
                contract2.RelatedQuest = this;
                World.Instance.CurrentQuests.Remove(this);
                World.Instance.PlayerMustFight_Contract = contract2;
                break;
            case QuestType.TransferRCI_Economic:
            case QuestType.TransferRCI_Medical:
            case QuestType.TransferRCI_Environmental:
            case QuestType.TransferRCI_PublicOrder:
                // Both defaults are overwritten by the matching case below.
                ContractType Type3 = ContractType.Quest_TransferRCI_Environmental;
                RCIBarType rciBarType1 = RCIBarType.Environmental;
                switch (this.Type)
                {
                    case QuestType.TransferRCI_Economic:
                        Type3 = ContractType.Quest_TransferRCI_Economic;
                        rciBarType1 = RCIBarType.Economic;
                        break;
                    case QuestType.TransferRCI_Medical:
                        Type3 = ContractType.Quest_TransferRCI_Medical;
                        rciBarType1 = RCIBarType.Medical;
                        break;
                    case QuestType.TransferRCI_Environmental:
                        Type3 = ContractType.Quest_TransferRCI_Environmental;
                        rciBarType1 = RCIBarType.Environmental;
                        break;
                    case QuestType.TransferRCI_PublicOrder:
                        Type3 = ContractType.Quest_TransferRCI_PublicOrder;
                        rciBarType1 = RCIBarType.PublicOrder;
                        break;
                }
                if (this.AntagonistRaces.Count < 1)
                    return false;
                // The encounter is at the antagonist's planet with the highest value on this
                // quest's bar.
                MetaMapNode highest2 = RaceTypeExtensionMethods.GetData(this.AntagonistRaces[0]).State.GetPlanetWithHighest(rciBarType1, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue);
                if (highest2 == null)
                    return false;
                World.Instance.MoveHomeFleet(highest2, false, true, true);
                Contract contract3 = Contract.CreateNewOnServerOnly(highest2, Type3, null);
                contract3.ClientRace = this.ClientRace;
                contract3.RelatedQuest = this;
                World.Instance.CurrentQuests.Remove(this);
                World.Instance.PlayerMustFight_Contract = contract3;
                break;
            case QuestType.JointBombingRun:
            case QuestType.JointGroundInvasion:
                // The starting value is overwritten by both Joint cases.
                ContractType Type4 = ContractType.Quest_TransferRCI_Environmental;
                switch (this.Type)
                {
                    case QuestType.JointBombingRun:
                        Type4 = ContractType.Quest_JointBombingRun;
                        break;
                    case QuestType.JointGroundInvasion:
                        Type4 = ContractType.Quest_JointGroundInvasion;
                        break;
                }
                if (this.AntagonistRaces.Count < 1)
                    return false;
                // The same least-populated antagonist planet that CalcRelatedNodeName names and
                // the win logic attacks.
                MetaMapNode lowestPopulation = RaceTypeExtensionMethods.GetData(this.AntagonistRaces[0]).State.GetPlanetWithLowestPopulation();
                if (lowestPopulation == null)
                    return false;
                World.Instance.MoveHomeFleet(lowestPopulation, false, true, true);
                Contract contract4 = Contract.CreateNewOnServerOnly(lowestPopulation, Type4, null);
                contract4.ClientRace = this.ClientRace;
                contract4.RelatedQuest = this;
                World.Instance.CurrentQuests.Remove(this);
                World.Instance.PlayerMustFight_Contract = contract4;
                break;
            case QuestType.SpacefaringThroughDestruction:
                MetaMapNode randomPlanet1 = RaceTypeExtensionMethods.GetData(this.ClientRace).State.GetRandomPlanet();
                if (randomPlanet1 == null || this.AntagonistRaces.Count < 1)
                    return false;
                World.Instance.MoveHomeFleet(randomPlanet1, false, true, true);
                ContractType Type5 = ContractType.Quest_SpacefaringThroughDestruction;
                Contract contract5 = Contract.CreateNewOnServerOnly(randomPlanet1, Type5, null);
                contract5.ClientRace = this.ClientRace;
                contract5.RelatedQuest = this;
                World.Instance.CurrentQuests.Remove(this);
                World.Instance.PlayerMustFight_Contract = contract5;
                break;
            case QuestType.DeliverTerraformingSpecs:
                MetaMapNode randomPlanet2 = RaceTypeExtensionMethods.GetData(this.ClientRace).State.GetRandomPlanet();
                if (randomPlanet2 == null)
                    return false;
                World.Instance.MoveHomeFleet(randomPlanet2, false, true, true);
                ContractType Type6 = ContractType.Quest_DeliverTerraformingSpecs;
                // The contract starts with a DropZone armada raised by 10 power.
                Contract contract6 = Contract.CreateNewOnServerOnly(randomPlanet2, Type6, Armada.Create(ShipType.DropZone));
                contract6.ClientRace = this.ClientRace;
                contract6.EnemyArmada.AddPower(10);
                contract6.RelatedQuest = this;
                World.Instance.CurrentQuests.Remove(this);
                World.Instance.PlayerMustFight_Contract = contract6;
                break;
            case QuestType.ScientistDefection:
                // Defection happens at the client's planet with the lowest Economic value.
                MetaMapNode lowest1 = RaceTypeExtensionMethods.GetData(this.ClientRace).State.GetPlanetWithLowest(RCIBarType.Economic, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue);
                if (lowest1 == null)
                    return false;
                World.Instance.MoveHomeFleet(lowest1, false, true, true);
                ContractType Type7 = ContractType.Quest_ScientistDefection;
                Contract contract7 = Contract.CreateNewOnServerOnly(lowest1, Type7, null);
                contract7.ClientRace = this.ClientRace;
                contract7.RelatedQuest = this;
                World.Instance.CurrentQuests.Remove(this);
                World.Instance.PlayerMustFight_Contract = contract7;
                break;
            case QuestType.BioTerroristPlottingEscapeAndAttack:
                // The client's planet with the lowest PublicOrder value, the same planet the
                // failure logic in DoExpiredOrFailedLogic attacks.
                MetaMapNode lowest2 = RaceTypeExtensionMethods.GetData(this.ClientRace).State.GetPlanetWithLowest(RCIBarType.PublicOrder, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue);
                if (lowest2 == null)
                    return false;
                World.Instance.MoveHomeFleet(lowest2, false, true, true);
                ContractType Type8 = ContractType.Quest_AttackDetentionFacility;
                Contract contract8 = Contract.CreateNewOnServerOnly(lowest2, Type8, null);
                contract8.ClientRace = this.ClientRace;
                contract8.RelatedQuest = this;
                World.Instance.CurrentQuests.Remove(this);
                World.Instance.PlayerMustFight_Contract = contract8;
                break;
            case QuestType.StealCureFromObscuraHideout:
            case QuestType.StealGreatWealthFromObscuraHideout:
            case QuestType.StealMedicalMarvelFromObscuraHideout:
            case QuestType.StealEnvironmentalPurifierFromObscuraHideout:
            case QuestType.StealEuphoriaSerumFromObscuraHideout:
                MetaMapNode spawnPoint2 = RaceTypeExtensionMethods.GetData(this.ClientRace).State.GetRandomPlanet();
                if (spawnPoint2 == null)
                    return false;
                World.Instance.MoveHomeFleet(spawnPoint2, false, true, true);
                ContractType contractType;
                switch (this.Type)
                {
                    case QuestType.StealCureFromObscuraHideout:
                        contractType = ContractType.Quest_StealCureFromObscuraHideout;
                        break;
                    case QuestType.StealGreatWealthFromObscuraHideout:
                        contractType = ContractType.Quest_StealGreatWealthFromObscuraHideout;
                        break;
                    case QuestType.StealMedicalMarvelFromObscuraHideout:
                        contractType = ContractType.Quest_StealMedicalMarvelFromObscuraHideout;
                        break;
                    case QuestType.StealEnvironmentalPurifierFromObscuraHideout:
                        contractType = ContractType.Quest_StealEnvironmentalPurifierFromObscuraHideout;
                        break;
                    case QuestType.StealEuphoriaSerumFromObscuraHideout:
                        contractType = ContractType.Quest_StealEuphoriaSerumFromObscuraHideout;
                        break;
                    default:
                        contractType = ContractType.None;
                        break;
                }
                if (contractType != ContractType.None)
                {
                    // The pirate armada is 30 or 40 power, chosen by a coin flip.
                    int armadaPower = 30;
                    if (Configuration.PermanentRandom.NextBool())
                        armadaPower += 10;
                    Contract contract9 = Contract.CreateNewOnServerOnly(spawnPoint2, contractType, World.Instance.CreateNewPirateArmada(armadaPower));
                    contract9.ClientRace = this.ClientRace;
                    contract9.RelatedQuest = this;
                    World.Instance.CurrentQuests.Remove(this);
                    World.Instance.PlayerMustFight_Contract = contract9;
                    break;
                }
                break;
            default:
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("QuestType.StartCombatFromQuest: no switch case defined for '" + this.Type.ToString() + "'!", Verbosity.Displayed);
                return false;
        }
        return true;
    }

    /// <summary>
    /// Applies a finished quest, or with DoPredictionOnly only records what it would do. A real run
    /// needs both Combat and RelatedContract, otherwise it does nothing. Any conclusion other than
    /// Won runs the failure logic. A win applies the common rewards and then the branch for its
    /// type. Finally, if CanClearOtherQuests is set, every other offered quest is ended as not
    /// chosen.
    /// </summary>
    public void FinishCombatFromQuest(CombatEncounter Combat, Contract RelatedContract, ContractConclusionType Conclusion, QuestEndType EndType, bool DoPredictionOnly, bool CanClearOtherQuests)
    {
        if (!DoPredictionOnly && (Combat == null || RelatedContract == null))
            return;
        float yearsForSolarMonths = Configuration.GetYearsForSolarMonths(World.Instance.SolarMonths);
        // Always runs the failure branch with Failed, whatever EndType was passed in.
        if (Conclusion != ContractConclusionType.Won)
            this.DoExpiredOrFailedLogic(DoPredictionOnly, QuestEndType.Failed);
        if (Conclusion == ContractConclusionType.Won)
        {
            // Federation points and the win cooldown are only applied in real runs. The multiplier
            // 1 is the smallest used in this class: expiring or not being chosen uses 2,
            // cancelling 4, failing 5 and rejecting 100.
            if (!DoPredictionOnly)
            {
                if (QuestTypeExtensionMethods.GetData(this.Type).FederationPointsToGainWithClientRace > 0)
                    RaceTypeExtensionMethods.GetData(this.ClientRace).State.ShiftFederationPoints(QuestTypeExtensionMethods.GetData(this.Type).FederationPointsToGainWithClientRace, DoPredictionOnly);
                this.SetMonthsUntilCanBeTakenAgainForClientRace(1);
            }
            if (QuestTypeExtensionMethods.GetData(this.Type).InfluenceToGainWithClientRaceOnWin > 0)
                RaceTypeExtensionMethods.GetData(this.ClientRace).State.ShiftInfluence(QuestTypeExtensionMethods.GetData(this.Type).InfluenceTypeToGainWithClientRaceOnWin, QuestTypeExtensionMethods.GetData(this.Type).InfluenceToGainWithClientRaceOnWin, DoPredictionOnly);
            if (QuestTypeExtensionMethods.GetData(this.Type).CreditToGainOnWin > 0)
            {
                // The credit consequence is recorded in both modes; the credit itself is added
                // only in a real run.
                Contract.AddConsequence(ConsequenceType.CreditReward, DoPredictionOnly, QuestTypeExtensionMethods.GetData(this.Type).CreditToGainOnWin.ToString());
                if (!DoPredictionOnly)
                    World.Instance.Credit += QuestTypeExtensionMethods.GetData(this.Type).CreditToGainOnWin;
            }
            switch (this.Type)
            {
                case QuestType.FreighterDistressCall:
                    // A prediction reports the 250–375 gift range once. A real run gives one gift
                    // per freighter counted in the combat, each with its own resource type and
                    // amount. For example, three freighters give three separate gift consequences.
                    int minGiftPerFreighter = 250;
                    int maxGiftPerFreighter = 375;
                    if (DoPredictionOnly)
                    {
                        Contract.AddConsequence(ConsequenceType.ResourceGiftedFromGratefulFreighter, DoPredictionOnly, minGiftPerFreighter.ToString("#,##0"), maxGiftPerFreighter.ToString("#,##0"));
                        break;
                    }
                    int countOfShipsOfTypes = Combat.GetCountOfShipsOfTypes(ShipType.Freighter);
                    for (int index = 0; index < countOfShipsOfTypes; ++index)
                    {
                        PlanetRawResourceType key = (PlanetRawResourceType)Configuration.PermanentRandom.Next(1, 7);
                        int gift = Configuration.PermanentRandom.NextInclus(minGiftPerFreighter, maxGiftPerFreighter);
                        Contract.AddConsequence(ConsequenceType.ResourceGiftedFromGratefulFreighter, DoPredictionOnly, gift.ToString("#,##0"), PlanetRawResourceTypeExtensionMethods.GetData(key).Name);
                        if (!DoPredictionOnly)
                            World.Instance.PlayerResourceCargo[key] += gift;
                    }
                    break;
                case QuestType.ExamineHydralTechToGainNewTech:
                    // The shared technology is drawn again here, so it is not necessarily the one
                    // seen when the quest was validated.
                    TechType randomTechTypeThatPlayerAndRaceCouldLearnTogether = RaceTypeExtensionMethods.GetData(this.ClientRace).State.GetRandomTechTypeThatPlayerAndRaceCouldLearnTogether();
                    if (randomTechTypeThatPlayerAndRaceCouldLearnTogether != TechType.None)
                    {
                        Contract.AddConsequence(ConsequenceType.HelpResearchByShowingHydralTech, DoPredictionOnly, RaceTypeExtensionMethods.GetData(this.ClientRace).ColorHex + RaceTypeExtensionMethods.GetData(this.ClientRace).NamePlural, TechTypeExtensionMethods.GetData(randomTechTypeThatPlayerAndRaceCouldLearnTogether).Name);
                        if (!DoPredictionOnly)
                        {
                            // The research log entry is written only if the client did not already
                            // have the technology, and it is logged on the owner of the client's
                            // most compatible planet. This check must come before UnlockTech,
                            // which comes next.
                            if (!RaceTypeExtensionMethods.GetData(this.ClientRace).State.ResearchedTechs[randomTechTypeThatPlayerAndRaceCouldLearnTogether])
                            {
                                MetaMapNode mostCompatibleOwnedPlanet = RaceTypeExtensionMethods.GetData(this.ClientRace).State.GetMostCompatibleOwnedPlanet();
                                if (mostCompatibleOwnedPlanet != null)
                                {
                                    RaceAction raceAction = RaceAction.Create(RaceTypeExtensionMethods.GetData(this.ClientRace).State, RaceActionType.TechnologyHasBeenResearchedWithPlayer);
                                    raceAction.RelatedTechType = randomTechTypeThatPlayerAndRaceCouldLearnTogether;
                                    mostCompatibleOwnedPlanet.Owner.State.PassiveLogAction(raceAction);
                                }
                            }
                            RaceTypeExtensionMethods.GetData(this.ClientRace).State.UnlockTech(randomTechTypeThatPlayerAndRaceCouldLearnTogether);
                            // The player gets the technology only if they lack it and meet its
                            // prerequisites, after which the multipliers of the state looked up
                            // for RaceType.None are recalculated.
                            if (!World.Instance.PlayerTechs[randomTechTypeThatPlayerAndRaceCouldLearnTogether] && TechTypeExtensionMethods.GetData(randomTechTypeThatPlayerAndRaceCouldLearnTogether).GetDoesPlayerHavePrerequisites())
                            {
                                World.Instance.PlayerTechs[randomTechTypeThatPlayerAndRaceCouldLearnTogether] = true;
                                RaceTypeExtensionMethods.GetData(RaceType.None).State.RecalculateHullAndShieldMultipliers(false);
                                break;
                            }
                            break;
                        }
                        break;
                    }
                    break;
                case QuestType.TransferRCI_Economic:
                case QuestType.TransferRCI_Medical:
                case QuestType.TransferRCI_Environmental:
                case QuestType.TransferRCI_PublicOrder:
                    RCIBarType rciBarType1 = RCIBarType.Environmental;
                    AttitudeFactorType attitudeFactorType = AttitudeFactorType.AngerAtTransferRCI_Environmental;
                    InfluenceFactorType influenceFactorType = InfluenceFactorType.AngerAtTransferRCI_Environmental;
                    switch (this.Type)
                    {
                        case QuestType.TransferRCI_Economic:
                            rciBarType1 = RCIBarType.Economic;
                            attitudeFactorType = AttitudeFactorType.AngerAtTransferRCI_Economic;
                            influenceFactorType = InfluenceFactorType.AngerAtTransferRCI_Economic;
                            break;
                        case QuestType.TransferRCI_Medical:
                            rciBarType1 = RCIBarType.Medical;
                            attitudeFactorType = AttitudeFactorType.AngerAtTransferRCI_Medical;
                            influenceFactorType = InfluenceFactorType.AngerAtTransferRCI_Medical;
                            break;
                        case QuestType.TransferRCI_Environmental:
                            rciBarType1 = RCIBarType.Environmental;
                            attitudeFactorType = AttitudeFactorType.AngerAtTransferRCI_Environmental;
                            influenceFactorType = InfluenceFactorType.AngerAtTransferRCI_Environmental;
                            break;
                        case QuestType.TransferRCI_PublicOrder:
                            rciBarType1 = RCIBarType.PublicOrder;
                            attitudeFactorType = AttitudeFactorType.AngerAtTransferRCI_PublicOrder;
                            influenceFactorType = InfluenceFactorType.AngerAtTransferRCI_PublicOrder;
                            break;
                    }
                    // Uses the same lookups as the validity check: the antagonist's best planet to
                    // take from and the client's best planet to give to.
                    MetaMapNode thatCanBeReduced = RaceTypeExtensionMethods.GetData(this.AntagonistRaces[0]).State.GetPlanetWithHighestThatCanBeReduced(rciBarType1, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue);
                    MetaMapNode increased = RaceTypeExtensionMethods.GetData(this.ClientRace).State.GetPlanetWithLowestThatCanBeIncreased(rciBarType1, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue);
                    // A transfer needs a source impact above 10. It moves half that impact, up to
                    // 200. For example, 300 moves 150, 500 moves 200 and 8 moves nothing.
                    if (thatCanBeReduced != null && (double)thatCanBeReduced.GetRCIImpact(rciBarType1, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) > 10.0 && increased != null)
                    {
                        float transferAmount = thatCanBeReduced.GetRCIImpact(rciBarType1, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) / 2f;
                        if ((double)transferAmount > 200.0)
                            transferAmount = 200f;
                        increased.ShiftRCIValue(rciBarType1, transferAmount, DoPredictionOnly);
                        thatCanBeReduced.ShiftRCIValue(rciBarType1, -transferAmount, DoPredictionOnly);
                        // The losing race gains 24 attitude toward the receiving owner and 24
                        // influence of the anger type for this bar. A Federation member also takes
                        // its betrayal amount.
                        thatCanBeReduced.Owner.State.ShiftAttitude(increased.Owner.Type, attitudeFactorType, 24f, DoPredictionOnly);
                        thatCanBeReduced.Owner.State.ShiftInfluence(influenceFactorType, 24f, DoPredictionOnly);
                        if (thatCanBeReduced.Owner.State.CurrentAlliance == AllianceType.Federation)
                        {
                            thatCanBeReduced.Owner.State.ShiftInfluence(InfluenceFactorType.BetrayalFromWithinFederation_HostileActsAgainstUs, thatCanBeReduced.Owner.BetrayalFromWithinAmount, DoPredictionOnly);
                            break;
                        }
                        break;
                    }
                    break;
                case QuestType.JointBombingRun:
                case QuestType.JointGroundInvasion:
                    if (this.AntagonistRaces.Count <= 0)
                        break;
                    MetaMapNode lowestPopulation = RaceTypeExtensionMethods.GetData(this.AntagonistRaces[0]).State.GetPlanetWithLowestPopulation();
                    if (lowestPopulation == null)
                        break;
                    // The joint force is the client plus each other race that is alive,
                    // spacefaring, neither the client nor the target owner, listed as a valid
                    // client for this type, and holding an attitude of -200 or lower toward the
                    // target owner.
                    Quest.workingRaces.Clear();
                    Quest.workingRaces.Add(this.ClientRace);
                    for (int index1 = 0; index1 < World.Instance.Races.Count; ++index1)
                    {
                        RaceState race = World.Instance.Races[index1];
                        if (race.GetIsStillAlive(true) && race.IsSpacefaring && race.TypeData.Type != this.ClientRace && race.TypeData.Type != lowestPopulation.Owner.Type && QuestTypeExtensionMethods.GetData(this.Type).ValidClientRaces.Contains(race.TypeData.Type) && (double)race.GetAttitude(lowestPopulation.Owner.Type) <= -200.0)
                            Quest.workingRaces.Add(race.TypeData.Type);
                    }
                    for (int index1 = 0; index1 < Quest.workingRaces.Count; ++index1)
                    {
                        RaceType raceType = Quest.workingRaces[index1];
                        switch (this.Type)
                        {
                            case QuestType.JointBombingRun:
                                // Bombing does nothing once the target planet has no population.
                                if (lowestPopulation.GetTotalPopulation(false) <= 0)
                                    break;
                                MetaMapNode highest1 = RaceTypeExtensionMethods.GetData(raceType).State.GetPlanetWithMostEmergencyReserveSquadrons();
                                if (highest1 == null)
                                    break;
                                // Each joining race spends all the emergency reserves on its
                                // planet with the most of them and kills one more than that
                                // rounded figure. For example, 4.6 reserves round to 5 and kill 6.
                                int amountToKill = 1 + UnityEngine.Mathf.RoundToInt(highest1.EmergencyReserveSquadrons);
                                Contract.AddConsequence(ConsequenceType.BombPlanetWithEmergencyReserves, DoPredictionOnly, RaceTypeExtensionMethods.GetData(raceType).ColorHex + RaceTypeExtensionMethods.GetData(raceType).Name, UnityEngine.Mathf.RoundToInt(highest1.EmergencyReserveSquadrons).ToString("#,##0"), highest1.IndividualName, lowestPopulation.Owner.ColorHex + lowestPopulation.Owner.NamePlural, amountToKill.ToString("#,##0"), lowestPopulation.IndividualName);
                                if (!DoPredictionOnly)
                                {
                                    lowestPopulation.KillPopulation(amountToKill, true, true, true, true);
                                    highest1.EmergencyReserveSquadrons = 0.0f;
                                }
                                break;
                            case QuestType.JointGroundInvasion:
                                MetaMapNode highestPopulation = RaceTypeExtensionMethods.GetData(raceType).State.GetPlanetWithMostSoldiers();
                                if (highestPopulation == null)
                                    break;
                                // Each race lands up to 50 ground soldiers from its planet with
                                // the most, keeping one back. For example, 20 soldiers send 19 and
                                // 200 send 50. The landed troops become resistance-fighter
                                // minorities on the target.
                                int amount = 50;
                                if (amount > highestPopulation.Population[ProfessionType.GroundSoldiers] - 1)
                                    amount = highestPopulation.Population[ProfessionType.GroundSoldiers] - 1;
                                Contract.AddConsequence(ConsequenceType.LandGroundTroopsAsResistanceFighters, DoPredictionOnly, RaceTypeExtensionMethods.GetData(raceType).ColorHex + RaceTypeExtensionMethods.GetData(raceType).Name, amount.ToString("#,##0"), highestPopulation.IndividualName, lowestPopulation.Owner.ColorHex + lowestPopulation.Owner.Name, lowestPopulation.IndividualName);
                                if (!DoPredictionOnly)
                                {
                                    highestPopulation.Population[ProfessionType.GroundSoldiers] -= amount;
                                    lowestPopulation.AddMinorityPopulation(highestPopulation.Owner.Type, MinorityPopulationType.ResistanceFighter, amount);
                                    break;
                                }
                                break;
                        }
                    }
                    // Gives +40 attitude both ways for each unordered pair of participants, using
                    // index2 > index1 so each pair is handled once. For example, three
                    // participants make three pairs and six shifts.
                    for (int index1 = 0; index1 < Quest.workingRaces.Count; ++index1)
                    {
                        RaceType raceType1 = Quest.workingRaces[index1];
                        for (int index2 = 0; index2 < Quest.workingRaces.Count; ++index2)
                        {
                            if (index2 > index1)
                            {
                                RaceType raceType2 = Quest.workingRaces[index2];
                                RaceTypeExtensionMethods.GetData(raceType1).State.ShiftAttitude(raceType2, AttitudeFactorType.JointOperationAgainstMutualEnemy, 40f, DoPredictionOnly);
                                RaceTypeExtensionMethods.GetData(raceType2).State.ShiftAttitude(raceType1, AttitudeFactorType.JointOperationAgainstMutualEnemy, 40f, DoPredictionOnly);
                            }
                        }
                    }
                    // The target owner takes 40 influence and 150 attitude against each
                    // participant. Any other living race with an attitude of 50 or more toward the
                    // target takes 15 influence and 110 attitude against each participant.
                    for (int index1 = 0; index1 < World.Instance.Races.Count; ++index1)
                    {
                        RaceState race = World.Instance.Races[index1];
                        if (race.GetIsStillAlive(true))
                        {
                            if (race.TypeData.Type == lowestPopulation.Owner.Type)
                            {
                                race.ShiftInfluence(InfluenceFactorType.EnabledAttacksAgainstUs, 40f, DoPredictionOnly);
                                for (int index2 = 0; index2 < Quest.workingRaces.Count; ++index2)
                                {
                                    RaceType raceType = Quest.workingRaces[index2];
                                    race.ShiftAttitude(raceType, AttitudeFactorType.GangingUpOnMe, 150f, DoPredictionOnly);
                                }
                            }
                            else if ((double)race.GetAttitude(lowestPopulation.Owner.Type) >= 50.0)
                            {
                                race.ShiftInfluence(InfluenceFactorType.HarmingMyFriends, 15f, DoPredictionOnly);
                                for (int index2 = 0; index2 < Quest.workingRaces.Count; ++index2)
                                {
                                    RaceType raceType = Quest.workingRaces[index2];
                                    race.ShiftAttitude(raceType, AttitudeFactorType.GangingUpOnMyFriends, 110f, DoPredictionOnly);
                                }
                            }
                        }
                    }
                    // A Federation target also takes its betrayal amount once per participant. For
                    // example, three participants give three times that amount.
                    if (lowestPopulation.Owner.State.CurrentAlliance != AllianceType.Federation)
                        break;
                    lowestPopulation.Owner.State.ShiftInfluence(InfluenceFactorType.BetrayalFromWithinFederation_HostileActsAgainstUs, lowestPopulation.Owner.BetrayalFromWithinAmount * Quest.workingRaces.Count, DoPredictionOnly);
                    break;
                case QuestType.SpacefaringThroughDestruction:
                    // A prediction only reports the bonus. A real run with no main-ship kills
                    // credited to the player runs the failure logic and returns at once, which
                    // also skips clearing the other quests.
                    if (DoPredictionOnly)
                    {
                        Contract.AddConsequence(ConsequenceType.BonusHydralTechFromKillingAllMainShips, DoPredictionOnly);
                    }
                    else
                    {
                        if (Combat.NumberOfMainShipKillsAttributedToPlayer <= 0)
                        {
                            this.DoExpiredOrFailedLogic(false, QuestEndType.Failed);
                            return;
                        }
                        // A Hydral ability is unlocked only when this scenario condition count is
                        // zero or less. A direct-fire ability is tried first, then any type.
                        if (ScenarioCondition.GetCountOfShipsForThis(ScenarioConditionType.OnlyMainShipsRemainingAreAlliedOrNeutral, false, null) <= 0)
                        {
                            ShipSystemType ShipSystemTypeToUnlock = World.Instance.UnlockRandomSpecialAbility(PlayerFlagshipAbilityType.DirectFireWeapon, false);
                            if (ShipSystemTypeToUnlock == ShipSystemType.None)
                                ShipSystemTypeToUnlock = World.Instance.UnlockRandomSpecialAbility(PlayerFlagshipAbilityType.None, false);
                            Contract.AddConsequence(ConsequenceType.BonusHydralTechFromKillingAllMainShips, DoPredictionOnly, ShipSystemTypeExtensionMethods.GetData(ShipSystemTypeToUnlock).Name);
                        }
                    }
                    RaceState state1 = RaceTypeExtensionMethods.GetData(this.ClientRace).State;
                    // A client that is not yet spacefaring becomes spacefaring, logs how, and has
                    // its current civic and military action lists emptied.
                    if (state1.IsNotSpacefaring)
                    {
                        Contract.AddConsequence(ConsequenceType.BecameSpacefaring, DoPredictionOnly, state1.TypeData.Name);
                        if (!DoPredictionOnly)
                        {
                            state1.DoGainedSpacefaringLogic(false, false, true);
                            RaceAction action = RaceAction.Create(state1, RaceActionType.BecomeSpacefaringViaSmuggling);
                            state1.PassiveLogAction(action);
                            state1.CurrentCivicActions.Clear();
                            state1.CurrentMilitaryActions.Clear();
                            break;
                        }
                        break;
                    }
                    break;
                case QuestType.DeliverTerraformingSpecs:
                    // Adds 5 of the client's terraforming-kit building to one random client
                    // planet. Nothing happens without a planet or a kit. Each call draws its own
                    // random planet.
                    NodeBuildingType terraformingKit = RaceTypeExtensionMethods.GetData(this.ClientRace).TerraformingKit;
                    MetaMapNode randomPlanet = RaceTypeExtensionMethods.GetData(this.ClientRace).State.GetRandomPlanet();
                    if (randomPlanet == null || terraformingKit == NodeBuildingType.None)
                        break;
                    Contract.AddConsequence(ConsequenceType.ConstructionFromSpecs, DoPredictionOnly, randomPlanet.IndividualName, NodeBuildingTypeExtensionMethods.GetData(terraformingKit).Name, "5");
                    if (DoPredictionOnly)
                        break;
                    randomPlanet.Buildings[terraformingKit] += 5;
                    randomPlanet.Owner.State.RecalculatePreCyclePerCycleStuff();
                    randomPlanet.Owner.State.RecalculateHullAndShieldMultipliers(false);
                    break;
                case QuestType.ScientistDefection:
                    // Takes up to two stealable technologies and adds 15 influence for each. For
                    // example, one stealable technology gives one technology and 15 influence. One
                    // scientist is also hired.
                    System.Collections.Generic.List<TechType> techsPlayerCouldStealFromMe = RaceTypeExtensionMethods.GetData(this.ClientRace).State.GetTechsPlayerCouldStealFromMe();
                    int techsToTake = 2;
                    if (techsToTake > techsPlayerCouldStealFromMe.Count)
                        techsToTake = techsPlayerCouldStealFromMe.Count;
                    RaceTypeExtensionMethods.GetData(this.ClientRace).State.ShiftInfluence(InfluenceFactorType.StoleOurTechnology, 15 * techsToTake, DoPredictionOnly);
                    Contract.AddConsequence(ConsequenceType.HireScientists, DoPredictionOnly, "1", TechTypeData.GetMonthsSavedPerScientist().ToString("0.#"));
                    if (DoPredictionOnly)
                    {
                        Contract.AddConsequence(ConsequenceType.ScientistDefectsWithTechnology, DoPredictionOnly, RaceTypeExtensionMethods.GetData(this.ClientRace).Name, techsToTake.ToString(), techsPlayerCouldStealFromMe.Count.ToString());
                        break;
                    }
                    ++World.Instance.PlayerContractedScientists;
                    // Each stolen technology is removed from the local list after it is granted,
                    // so the same technology is never drawn twice.
                    for (int index = 0; index < techsToTake; ++index)
                    {
                        if (techsPlayerCouldStealFromMe.Count <= 0)
                            break;
                        int index1 = Configuration.PermanentRandom.Next(0, techsPlayerCouldStealFromMe.Count);
                        Contract.AddConsequence(ConsequenceType.ScientistDefectsWithTechnology, DoPredictionOnly, RaceTypeExtensionMethods.GetData(this.ClientRace).Name, TechTypeExtensionMethods.GetData(techsPlayerCouldStealFromMe[index1]).Name);
                        World.Instance.PlayerTechs[techsPlayerCouldStealFromMe[index1]] = true;
                        techsPlayerCouldStealFromMe.RemoveAt(index1);
                    }
                    RaceTypeExtensionMethods.GetData(RaceType.None).State.RecalculateHullAndShieldMultipliers(false);
                    break;
                case QuestType.BioTerroristPlottingEscapeAndAttack:
                    // Winning this quest gives only an influence gain with the client.
                    RaceTypeExtensionMethods.GetData(this.ClientRace).State.ShiftInfluence(InfluenceFactorType.AnsweredOurCallForHelp, 10f, DoPredictionOnly);
                    break;
                case QuestType.StealCureFromObscuraHideout:
                case QuestType.StealGreatWealthFromObscuraHideout:
                case QuestType.StealMedicalMarvelFromObscuraHideout:
                case QuestType.StealEnvironmentalPurifierFromObscuraHideout:
                case QuestType.StealEuphoriaSerumFromObscuraHideout:
                    switch (this.Type)
                    {
                        case QuestType.StealCureFromObscuraHideout:
                            if (RaceTypeExtensionMethods.GetData(this.ClientRace).State != null)
                            {
                                // For each diseased client planet, runs the disease's end logic
                                // and sets a temporary cure count of 140 for that disease. The
                                // consequence is recorded in both modes.
                                RaceTypeExtensionMethods.GetData(this.ClientRace).State.DoForPlanets(planet =>
                                {
                                    if (planet.CurrentDisease == DiseaseType.None)
                                        return;
                                    int amountOfTimesToCure = 140;
                                    if (!DoPredictionOnly)
                                    {
                                        DiseaseTypeExtensionMethods.GetData(planet.CurrentDisease).DoDiseaseEndLogic(planet);
                                        RaceTypeExtensionMethods.GetData(this.ClientRace).State.TemporaryCures[planet.CurrentDisease] = amountOfTimesToCure;
                                    }
                                    Contract.AddConsequence(ConsequenceType.TemporaryCureAdded, DoPredictionOnly, RaceTypeExtensionMethods.GetData(this.ClientRace).Name, DiseaseTypeExtensionMethods.GetData(planet.CurrentDisease).Name, amountOfTimesToCure.ToString());
                                });
                                break;
                            }
                            break;
                        case QuestType.StealGreatWealthFromObscuraHideout:
                        case QuestType.StealMedicalMarvelFromObscuraHideout:
                        case QuestType.StealEnvironmentalPurifierFromObscuraHideout:
                        case QuestType.StealEuphoriaSerumFromObscuraHideout:
                            if (RaceTypeExtensionMethods.GetData(this.ClientRace).State != null)
                            {
                                RCIBarType rciBarType2;
                                switch (this.Type)
                                {
                                    case QuestType.StealGreatWealthFromObscuraHideout:
                                        rciBarType2 = RCIBarType.Economic;
                                        break;
                                    case QuestType.StealMedicalMarvelFromObscuraHideout:
                                        rciBarType2 = RCIBarType.Medical;
                                        break;
                                    case QuestType.StealEnvironmentalPurifierFromObscuraHideout:
                                        rciBarType2 = RCIBarType.Environmental;
                                        break;
                                    case QuestType.StealEuphoriaSerumFromObscuraHideout:
                                        rciBarType2 = RCIBarType.PublicOrder;
                                        break;
                                    default:
                                        rciBarType2 = RCIBarType.None;
                                        break;
                                }
                                if (rciBarType2 != RCIBarType.None)
                                {
                                    MetaMapNode lowest = RaceTypeExtensionMethods.GetData(this.ClientRace).State.GetPlanetWithLowest(rciBarType2, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue);
                                    if (lowest != null)
                                    {
                                        // Raises the client's lowest planet on the bar toward
                                        // -500, by at least 50 and at most 1000. For example,
                                        // -2000 rises by 1000 to -1000, -800 rises by 300 to -500,
                                        // and -520 would rise by 20, which is raised to the
                                        // minimum of 50.
                                        float currentValue = lowest.GetRCIImpact(rciBarType2, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue);
                                        float raise = 1000f;
                                        if ((double)currentValue + (double)raise > -500.0)
                                            raise = -500f - currentValue;
                                        if ((double)raise < 50.0)
                                            raise = 50f;
                                        lowest.ShiftRCIValue(rciBarType2, raise, DoPredictionOnly);
                                        break;
                                    }
                                    break;
                                }
                                break;
                            }
                            break;
                    }
                    // A real run rolls for a 15 percent chance of a random Hydral ability and
                    // records it only if one was unlocked. A prediction reports the percentage.
                    int chancePercent = 15;
                    if (!DoPredictionOnly)
                    {
                        if (Configuration.PermanentRandom.Next(0, 100) < chancePercent)
                        {
                            ShipSystemType AbilityTypeToAvoidDupe = World.Instance.UnlockRandomSpecialAbility(PlayerFlagshipAbilityType.None, false);
                            if (AbilityTypeToAvoidDupe != ShipSystemType.None)
                                Contract.AddConsequence(ConsequenceType.ChanceToAcquireHydralTechnology, DoPredictionOnly, ShipSystemTypeExtensionMethods.GetData(AbilityTypeToAvoidDupe).Name);
                            break;
                        }
                        break;
                    }
                    Contract.AddConsequence(ConsequenceType.ChanceToAcquireHydralTechnology, DoPredictionOnly, chancePercent.ToString());
                    break;
                default:
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine("QuestType.FinishCombatFromQuest: no switch case defined for '" + this.Type.ToString() + "'!", Verbosity.Displayed);
                    return;
            }
        }
        // The clearing below only runs when the caller allows it, and GetQuestDescription never
        // does.
        if (!CanClearOtherQuests)
            return;
        // Walks backwards over the offered quests and ends every other one as not chosen, unless
        // this quest itself ended that way.
        for (int index = World.Instance.CurrentQuests.Count - 1; index >= 0; --index)
        {
            if (World.Instance.CurrentQuests[index] != this && EndType != QuestEndType.OptionNotChosen)
                World.Instance.CurrentQuests[index].DoExpiredOrFailedLogic(DoPredictionOnly, QuestEndType.OptionNotChosen);
        }
        if (DoPredictionOnly)
            return;
        // A real run then empties the offered list completely.
        World.Instance.CurrentQuests.Clear();
    }

    /// <summary>
    /// Ends a quest without success. For OptionNotChosen it first records a header consequence and
    /// remembers the list length. It applies the type's per-bar RCI changes on all client planets,
    /// any influence loss, and the bioterrorist attack. In real runs it also logs the ending and
    /// sets the cooldown. Finally, an ignored quest that produced no further entries gets a
    /// "nothing happens" entry.
    /// </summary>
    public void DoExpiredOrFailedLogic(bool DoPredictionOnly, QuestEndType EndType)
    {
        int consequenceCountAfterHeader = -1;
        if (EndType == QuestEndType.OptionNotChosen)
        {
            Contract.AddConsequence(ConsequenceType.QuestNotChosen, DoPredictionOnly, this.GetQuestName());
            consequenceCountAfterHeader = Contract.LastCompletionLogicCall_Consequences.Count;
        }
        float yearsForSolarMonths = Configuration.GetYearsForSolarMonths(World.Instance.SolarMonths);
        QuestTypeData data = QuestTypeExtensionMethods.GetData(this.Type);
        // The array is indexed by RCIBarType, and zero entries are skipped. For example, -20 at
        // the Medical index shifts Medical by -20 on every client planet.
        for (int i = 0; i < data.RCIChangeOnAllRacePlanetsIfFailed.Length; ++i)
        {
            if (data.RCIChangeOnAllRacePlanetsIfFailed[i] != 0)
            {
                // Copied to locals so that each lambda keeps its own bar and amount.
                RCIBarType barType = (RCIBarType)i;
                int amountToChange = data.RCIChangeOnAllRacePlanetsIfFailed[i];
                RaceTypeExtensionMethods.GetData(this.ClientRace).State.DoForPlanets(planet => planet.ShiftRCIValue(barType, amountToChange, DoPredictionOnly));
            }
        }
        if (QuestTypeExtensionMethods.GetData(this.Type).InfluenceToLoseWithClientRaceOnLoss > 0)
            RaceTypeExtensionMethods.GetData(this.ClientRace).State.ShiftInfluence(QuestTypeExtensionMethods.GetData(this.Type).InfluenceTypeToLoseWithClientRaceOnLoss, QuestTypeExtensionMethods.GetData(this.Type).InfluenceToLoseWithClientRaceOnLoss, DoPredictionOnly);
        // Only the bioterrorist type has a failure effect of its own. An unlisted type logs and
        // returns before any logging or cooldown.
        switch (this.Type)
        {
            case QuestType.FreighterDistressCall:
            case QuestType.ExamineHydralTechToGainNewTech:
            case QuestType.ScientistDefection:
            case QuestType.SpacefaringThroughDestruction:
            case QuestType.DeliverTerraformingSpecs:
            case QuestType.TransferRCI_Economic:
            case QuestType.TransferRCI_Medical:
            case QuestType.TransferRCI_Environmental:
            case QuestType.TransferRCI_PublicOrder:
            case QuestType.JointBombingRun:
            case QuestType.JointGroundInvasion:
            case QuestType.StealCureFromObscuraHideout:
            case QuestType.StealGreatWealthFromObscuraHideout:
            case QuestType.StealMedicalMarvelFromObscuraHideout:
            case QuestType.StealEnvironmentalPurifierFromObscuraHideout:
            case QuestType.StealEuphoriaSerumFromObscuraHideout:
                break;
            case QuestType.BioTerroristPlottingEscapeAndAttack:
                MetaMapNode lowest = RaceTypeExtensionMethods.GetData(this.ClientRace).State.GetPlanetWithLowest(RCIBarType.PublicOrder, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue);
                if (lowest == null)
                    break;
                // Stored even in prediction so the texts name this planet. Half the population is
                // killed with integer division, so 1001 loses 500.
                this.RelatedMetaMapNodeID = lowest.NodeID;
                int amount = lowest.GetTotalPopulation(true);
                int amountToKill = amount / 2;
                Contract.AddConsequence(ConsequenceType.PopulationDiesInTerroristAttack, DoPredictionOnly, amountToKill.ToString("#,##0"), lowest.IndividualName);
                if (DoPredictionOnly)
                    break;
                lowest.KillPopulation(amountToKill, false, true, true, false);
                break;
            default:
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("QuestType.FinishCombatFromQuest: no switch case defined for '" + this.Type.ToString() + "'!", Verbosity.Displayed);
                return;
        }
        if (!DoPredictionOnly)
        {
            // Logs the ending on the client race, then sets its cooldown: multiplier 100 for
            // rejected, 2 for expired or not chosen, and 5 for failed.
            switch (EndType)
            {
                case QuestEndType.Rejected:
                    RaceTypeExtensionMethods.GetData(this.ClientRace).State.PassiveLogAction(RaceActionType.QuestRejected, this.GetQuestName(), Language.Current.GetValue("QuestRejected"));
                    this.SetMonthsUntilCanBeTakenAgainForClientRace(100);
                    break;
                case QuestEndType.Expired:
                    RaceTypeExtensionMethods.GetData(this.ClientRace).State.PassiveLogAction(RaceActionType.QuestIgnored, this.GetQuestName(), this.GetQuestExpiredText());
                    this.SetMonthsUntilCanBeTakenAgainForClientRace(2);
                    break;
                case QuestEndType.OptionNotChosen:
                    RaceTypeExtensionMethods.GetData(this.ClientRace).State.PassiveLogAction(RaceActionType.QuestIgnored, this.GetQuestName(), this.GetQuestOptionNotChosenText());
                    this.SetMonthsUntilCanBeTakenAgainForClientRace(2);
                    break;
                case QuestEndType.Failed:
                    RaceTypeExtensionMethods.GetData(this.ClientRace).State.PassiveLogAction(RaceActionType.FailedQuest, this.GetQuestName(), this.GetQuestFailedText());
                    this.SetMonthsUntilCanBeTakenAgainForClientRace(5);
                    break;
            }
        }
        // Adds the "nothing happens" entry only for OptionNotChosen and only when nothing was
        // added after the header.
        if (EndType != QuestEndType.OptionNotChosen || consequenceCountAfterHeader != Contract.LastCompletionLogicCall_Consequences.Count)
            return;
        Contract.AddConsequence(ConsequenceType.NothingHappens, DoPredictionOnly);
    }

    /// <summary>
    /// Logs the cancellation with the reason left in invalidString, which only
    /// GetIsStillValid(true) fills. It divides the type's global cooldown by 25, so 50 becomes 2,
    /// and sets this client's cooldown with multiplier 4.
    /// </summary>
    public void DoCanceledLogic()
    {
        RaceTypeExtensionMethods.GetData(this.ClientRace).State.PassiveLogAction(RaceActionType.QuestCanceled, this.GetQuestName(), string.Format(Language.Current.GetValue("QuestCanceled"), this.invalidString));
        World.Instance.Quests_TimeRemainingUntilCanBeTakenAgain_AtAll[(int)this.Type] /= 25f;
        this.SetMonthsUntilCanBeTakenAgainForClientRace(4);
    }

    public void SetMonthsUntilCanBeTakenAgainForClientRace(int Multiplier)
    {
        // The per-type array is created lazily with one slot per RaceType and indexed by it.
        if (World.Instance.Quests_TimeRemainingUntilCanBeTakenAgain_ForClientRace[(int)this.Type] == null)
            World.Instance.Quests_TimeRemainingUntilCanBeTakenAgain_ForClientRace[(int)this.Type] = new float[(int)RaceType.Length];
        // Overwrites any time left with a random value between the type's minimum and maximum
        // months, times Multiplier. For example, 3 to 6 months with multiplier 5 gives 15 to 30.
        // SetRandomClientRace skips the race while this value is above zero.
        World.Instance.Quests_TimeRemainingUntilCanBeTakenAgain_ForClientRace[(int)this.Type][(int)this.ClientRace] = Configuration.PermanentRandom.NextFloat(QuestTypeExtensionMethods.GetData(this.Type).MinSolarMonthsBetweenCanHappenAgain, QuestTypeExtensionMethods.GetData(this.Type).MaxSolarMonthsBetweenCanHappenAgain) * Multiplier;
    }
}
