public partial class World {
    /// <summary>
    /// Replaces the Skylaxian senate speaker with a newly created alien and announces it through
    /// AddNewBleat, so the bleat is kept only if its author passes the race checks there. The
    /// retirement and cleanup pass below runs only when there was a previous speaker, so the first
    /// election ever kills no one.
    /// </summary>
    public void ElectNewSkylaxianSpeaker() {
        Alien oldSpeaker = SkylaxianSpeakerForTheSenate;
        SkylaxianSpeakerForTheSenate = Alien.CreateNewOnServerOnly(RaceType.Skylaxian, null);
        RacialBleat bleat = RacialBleat.Create(BleatType.NewSkylaxianSenateSpeaker, RaceType.Skylaxian, null);
        Instance.AddNewBleat(bleat);
        if (oldSpeaker != null) {
            // The old speaker is not killed now but given a death month 180 solar months ahead.
            // Because SolarMonths is below that value, the sweep below also skips the old speaker.
            oldSpeaker.SolarMonthWillDieOn = (float)SolarMonths + 180f;
            // Sweeps every alien ever created and kills the living Skylaxians whose scheduled
            // death month has arrived, sparing the new speaker.
            for (int i = 0; i < AllAliensEver.Count; i++) {
                Alien alien = AllAliensEver[i];
                if (alien.Race != RaceType.Skylaxian) continue;
                if (alien.IsDead) continue;
                if (object.ReferenceEquals(alien, SkylaxianSpeakerForTheSenate)) continue;
                // Only aliens that are due are killed. For example, with SolarMonths at 50, an
                // alien due at 40 dies here, while one due at 230 survives.
                if (SolarMonths < alien.SolarMonthWillDieOn) continue;
                alien.EnsureIsDead();
            }
        }
    }
    /// <summary>
    /// Tops the Evuck council up to seven members, each created on the current homeworld. Nothing
    /// happens if the Evuck race is no longer alive or no homeworld can be found, so the council
    /// may stay below seven.
    /// </summary>
    public void RepopulateEvuckCouncilMembers() {
        if (!RaceTypeExtensionMethods.GetData(RaceType.Evuck).State.GetIsStillAlive(true)) return;
        MetaMapNode homeworld = FindEvuckHomeworld_SettingItIfNecessary();
        if (homeworld == null) return;
        while (EvuckCouncilMembers.Count < 7) EvuckCouncilMembers.Add(Alien.CreateNewOnServerOnly(RaceType.Evuck, homeworld));
    }
    /// <summary>
    /// Looks up the Evuck homeworld by its stored ID. If that node is missing or no longer owned by
    /// the Evuck, it falls back to their most compatible owned planet and stores that planet's ID
    /// so later lookups find it directly. If no fallback exists, the stored ID is left unchanged
    /// and null is returned.
    /// </summary>
    public MetaMapNode FindEvuckHomeworld_SettingItIfNecessary() {
        MetaMapNode homeworld = Instance.FindMetaMapNodeByID(RaceTypeExtensionMethods.GetData(RaceType.Evuck).State.CurrentHomeworldID);
        if (homeworld == null || !(homeworld.Owner.Type == RaceType.Evuck)) {
            homeworld = RaceTypeExtensionMethods.GetData(RaceType.Evuck).State.GetMostCompatibleOwnedPlanet();
            if (homeworld != null) RaceTypeExtensionMethods.GetData(RaceType.Evuck).State.CurrentHomeworldID = homeworld.PrimaryKeyID;
        }
        return homeworld;
    }
    /// <summary>
    /// In prediction mode this only records a consequence under a generic localized name and passes
    /// the flag on to the influence, murderer and attitude calls. Otherwise it kills a random
    /// member, counts the assassination and refills the council.
    /// </summary>
    public void DoEvuckCouncilMemberAssassinationLogic(bool DoPredictionOnly) {
        // An empty council returns at once in both modes, so no consequence is recorded or
        // predicted.
        if (!(EvuckCouncilMembers.Count > 0)) return;
        if (!DoPredictionOnly) {
            // Next's upper bound is exclusive, so the index always falls inside the council list.
            Alien victim = EvuckCouncilMembers[Configuration.PermanentRandom.Next(0, EvuckCouncilMembers.Count)];
            Contract.AddConsequence(ConsequenceType.AlienDied, DoPredictionOnly, victim.Name);
            victim.EnsureIsDead();
            Instance.NumberOfEvuckCouncilAssassinations++;
            // The victim must leave the list before repopulating, so the count drops below seven
            // and exactly one replacement is created.
            EvuckCouncilMembers.Remove(victim);
            RepopulateEvuckCouncilMembers();
        } else Contract.AddConsequence(ConsequenceType.AlienDied, DoPredictionOnly, Language.Current.GetValue("AnEvuckCouncilMember"));
        // Shifts Evuck influence by 200 for the killing, and this also happens in prediction mode
        // with the flag passed through.
        RaceTypeExtensionMethods.GetData(RaceType.Evuck).State.ShiftInfluence(InfluenceFactorType.KillingOurCouncilMembers, 200f, DoPredictionOnly);
        Instance.DoScaryMurdererAndImpressiveMurdererLogic(RaceType.Evuck, DoPredictionOnly);
        // Raises Evuck suspicion by 10 toward every other race that is still alive, whether or not
        // it was involved in the killing.
        Instance.DoForRacesMeeting(null, (RaceState race) => {
            if (race.TypeData.Type == RaceType.Evuck) return;
            if (!race.GetIsStillAlive(true)) return;
            RaceTypeExtensionMethods.GetData(RaceType.Evuck).State.ShiftAttitude(race.TypeData.Type, AttitudeFactorType.SuspicionAfterCouncilMemberKilled, 10f, DoPredictionOnly);
        } );
    }
    /// <summary>
    /// A bleat with a null author is never stored. An authored bleat is dropped if its race is
    /// Obscura-invaded or betrayal-controlled, and otherwise kept only if that race is spacefaring.
    /// </summary>
    public void AddNewBleat(RacialBleat FullyPopulatedBleat) {
        if (FullyPopulatedBleat.Author != null && RaceTypeExtensionMethods.GetData(FullyPopulatedBleat.Author.Race).State.IsObscuraInvadedRace) return;
        if (FullyPopulatedBleat.Author != null && RaceTypeExtensionMethods.GetData(FullyPopulatedBleat.Author.Race).State.IsBetrayalControlledRace) return;
        if (FullyPopulatedBleat.Author != null && RaceTypeExtensionMethods.GetData(FullyPopulatedBleat.Author.Race).State.IsSpacefaring) {
            // The same bleat object goes into both the permanent history and the scroll queue.
            AllBleatsEver.Add(FullyPopulatedBleat);
            BleatScrollQueue.Add(FullyPopulatedBleat);
        }
    }
    /// <summary>
    /// This text-only overload skips all race filtering, so its bleat is always recorded. The
    /// created bleat is returned so the caller can keep a reference to it.
    /// </summary>
    public TextOnlyBleat AddNewBleat(string Text) {
        TextOnlyBleat bleat = TextOnlyBleat.Create(Text);
        AllBleatsEver.Add(bleat);
        BleatScrollQueue.Add(bleat);
        return bleat;
    }
    /// <summary>
    /// Counts council members with the given disposition in a linear scan and returns 0 for an
    /// empty council.
    /// </summary>
    public int GetNumberOfEvuckCouncilMembersWithDisposition(EvuckCouncilMemberDisposition Disposition) {
        int count = 0;
        int i = 0;
        while (i < Instance.EvuckCouncilMembers.Count) {
            Alien member = Instance.EvuckCouncilMembers[i];
            if (member.EvuckDisposition == Disposition) count++;
            i++;
        }
        return count;
    }
    /// <summary>
    /// Maps a race to its Evuck psyops tower building. GetRaceForEvucksTower is the exact inverse,
    /// so a new race added here needs the matching case there. Evuck and any unlisted race map to
    /// None.
    /// </summary>
    public NodeBuildingType GetEvucksTowerFor(RaceType Race) {
        switch (Race) {
        case RaceType.Acutian:
            return NodeBuildingType.EvucksPsyopsBroadcastTower_Acutian;
        case RaceType.Andor:
            return NodeBuildingType.EvucksPsyopsBroadcastTower_Andor;
        case RaceType.Boarine:
            return NodeBuildingType.EvucksPsyopsBroadcastTower_Boarine;
        case RaceType.Burlust:
            return NodeBuildingType.EvucksPsyopsBroadcastTower_Burlust;
        case RaceType.Peltian:
            return NodeBuildingType.EvucksPsyopsBroadcastTower_Peltian;
        case RaceType.Skylaxian:
            return NodeBuildingType.EvucksPsyopsBroadcastTower_Skylaxian;
        case RaceType.Thoraxian:
            return NodeBuildingType.EvucksPsyopsBroadcastTower_Thoraxian;
        default:
            return NodeBuildingType.None;
        }
    }
    /// <summary>
    /// Inverse of GetEvucksTowerFor. Any building that is not one of the seven towers maps to
    /// RaceType.None.
    /// </summary>
    public RaceType GetRaceForEvucksTower(NodeBuildingType BuildingType) {
        switch (BuildingType) {
        case NodeBuildingType.EvucksPsyopsBroadcastTower_Acutian:
            return RaceType.Acutian;
        case NodeBuildingType.EvucksPsyopsBroadcastTower_Andor:
            return RaceType.Andor;
        case NodeBuildingType.EvucksPsyopsBroadcastTower_Boarine:
            return RaceType.Boarine;
        case NodeBuildingType.EvucksPsyopsBroadcastTower_Burlust:
            return RaceType.Burlust;
        case NodeBuildingType.EvucksPsyopsBroadcastTower_Peltian:
            return RaceType.Peltian;
        case NodeBuildingType.EvucksPsyopsBroadcastTower_Skylaxian:
            return RaceType.Skylaxian;
        case NodeBuildingType.EvucksPsyopsBroadcastTower_Thoraxian:
            return RaceType.Thoraxian;
        default:
            return RaceType.None;
        }
    }
    /// <summary>
    /// Passes false, so a virus development center still under construction does not count; only a
    /// completed one anywhere makes this true.
    /// </summary>
    public bool GetHasEveryoneGoneStarkRavingMad() {
        return Instance.GetBuildingExistsOrIsUnderConstructionAnywhere(NodeBuildingType.BurlustPsyopsVirusDevelopmentCenter, false);
    }
    /// <summary>
    /// Checks whether any armada of the race already uses this exact name. The comparison is
    /// ordinal and case-sensitive.
    /// </summary>
    public bool GetHasArmadaNameAlready(RaceType Race, string Name) {
        bool foundMatch;
        // The "???" name short-circuits to false, so it is never reported as a duplicate no matter
        // how many nodes carry it.
        if (Name == "???") return false; else {
            foundMatch = false;
            // The flag only makes later callbacks return early. The iteration itself still visits
            // every armada of the race.
            DoForArmadasOfRace(Race, (MetaMapNode Node) => {
                if (foundMatch) return;
                if (Node.IndividualName == Name) foundMatch = true;
            } );
            return foundMatch;
        }
    }
    /// <summary>
    /// Same check as GetHasArmadaNameAlready, but across all planets and outposts regardless of
    /// owner. "???" is again never a duplicate.
    /// </summary>
    public bool GetHasPlanetOrOutpostNameAlready(string Name) {
        bool foundMatch;
        if (Name == "???") return false; else {
            foundMatch = false;
            DoForPlanetsAndOutposts((MetaMapNode Node) => {
                if (foundMatch) return;
                if (Node.IndividualName == Name) foundMatch = true;
            } );
            return foundMatch;
        }
    }
    /// <summary>
    /// Appends every non-blank, trimmed line of the file to the caller's list without clearing it
    /// first. The path is plain string concatenation, and no separator is inserted between the
    /// folder and the filename.
    /// </summary>
    public void ReadNameParts(System.Collections.Generic.List<string> list, string filename) {
        string path = Configuration.GetLocalApplicationDataFolder() + filename;
        if (System.IO.File.Exists(path)) {
            try {
                string[] lines = System.IO.File.ReadAllLines(path);
                int i = 0;
                while (i < lines.Length) {
                    string line = lines[i].Trim();
                    if (line.Length > 0) list.Add(line);
                    i++;
                }
            } catch (System.Exception ex) {
                ZenmevelDebugging.ZenmevelDebugLog(ex);
            }
        }
        // The warning looks at the whole list, including entries that were there before the call.
        // A caller passing a non-empty list therefore gets no warning even when the file is
        // missing.
        if (!(list.Count > 0)) ZenmevelDebugging.ZenmevelDebugLogSingleLine("Warning: ReadNameParts unable to get any valid entries from " + filename, Verbosity.Displayed);
    }
    /// <summary>
    /// Returns true as soon as any planet has at least one completed building of the type. With
    /// IncludeUnderConstruction set, a planet whose normal or extra construction project is that
    /// type also counts.
    /// </summary>
    public bool GetBuildingExistsOrIsUnderConstructionAnywhere(NodeBuildingType BuildingType, bool IncludeUnderConstruction = false) {
        bool foundIt = false;
        DoForPlanets((MetaMapNode planet) => {
            if (foundIt) return;
            if (planet.Buildings[BuildingType] > 0) foundIt = true; else if (IncludeUnderConstruction && planet.NormalConstructionProjectType == BuildingType) foundIt = true; else if (IncludeUnderConstruction && planet.ExtraConstructionProjectType == BuildingType) foundIt = true;
        } );
        return foundIt;
    }
    /// <summary>
    /// Picks a random race that is spacefaring and not marked non-piratical, or returns None when
    /// there is none. It uses a shared scratch list that is cleared before filling and again after
    /// the pick.
    /// </summary>
    public RaceType GetRandomPirateRace() {
        tempList_GetRandomPirateRace.Clear();
        DoForRacesMeeting(null, (RaceState race) => {
            if (race.TypeData.IsNotPiratical) return;
            if (race.IsNotSpacefaring) return;
            tempList_GetRandomPirateRace.Add(race.TypeData.Type);
        } );
        if (!(tempList_GetRandomPirateRace.Count > 0)) return RaceType.None; else {
            RaceType pirateRace = tempList_GetRandomPirateRace[Configuration.PermanentRandom.Next(0, tempList_GetRandomPirateRace.Count)];
            tempList_GetRandomPirateRace.Clear();
            return pirateRace;
        }
    }
    /// <summary>
    /// Chooses the party with the most seats and ignores parties with zero seats. Because the
    /// comparison is strict, a tie keeps the party met first in enum order. For example, if two
    /// parties both hold 80 seats, the earlier one wins. When all counts are zero the ruling party
    /// becomes None. The result is written straight to the backing field.
    /// </summary>
    public void CheckForAndorRulingPartyChange() {
        AndorPartyType largestParty = AndorPartyType.None;
        for (AndorPartyType party = AndorPartyType.Roboticists; party < AndorPartyType.Length; party++) {
            if (!(AndorParliament[party] > 0)) continue;
            if (largestParty == AndorPartyType.None || AndorParliament[largestParty] < AndorParliament[party]) largestParty = party;
        }
        _AndorRulingParty = largestParty;
    }
    /// <summary>
    /// Uses the same mapping as GetAndorPartyForContractCategory. Categories that are not
    /// Andor-party categories give None.
    /// </summary>
    public AndorPartyType GetRequiredAndorRulingPartyForContractCategory(ContractCategory Category) {
        switch (Category) {
        case ContractCategory.Political_AndorParty_Abstainers:
            return AndorPartyType.Abstainers;
        case ContractCategory.Political_AndorParty_Criminologists:
            return AndorPartyType.Criminologists;
        case ContractCategory.Political_AndorParty_Economists:
            return AndorPartyType.Economists;
        case ContractCategory.Political_AndorParty_Environmentalists:
            return AndorPartyType.Environmentalists;
        case ContractCategory.Political_AndorParty_Federationists:
            return AndorPartyType.Federationists;
        case ContractCategory.Political_AndorParty_Pacifiers:
            return AndorPartyType.Pacifiers;
        case ContractCategory.Political_AndorParty_Peacebrokers:
            return AndorPartyType.Peacebrokers;
        case ContractCategory.Political_AndorParty_Pharmacists:
            return AndorPartyType.Pharmacists;
        case ContractCategory.Political_AndorParty_Pluralists:
            return AndorPartyType.Pluralists;
        case ContractCategory.Political_AndorParty_Roboticists:
            return AndorPartyType.Roboticists;
        case ContractCategory.Political_AndorParty_Samaritans:
            return AndorPartyType.Samaritans;
        case ContractCategory.Political_AndorParty_Technologists:
            return AndorPartyType.Technologists;
        case ContractCategory.Political_AndorParty_TradeUnion:
            return AndorPartyType.TradeUnion;
        default:
            return AndorPartyType.None;
        }
    }
    /// <summary>
    /// A category tied to no party can always be done; a party category needs that party to be
    /// ruling right now.
    /// </summary>
    public bool GetCanAndorContractCategoryBeDone(ContractCategory Category) {
        AndorPartyType requiredParty = GetRequiredAndorRulingPartyForContractCategory(Category);
        if (requiredParty == AndorPartyType.None) return true; else return Instance.AndorRulingParty == requiredParty;
    }
    /// <summary>
    /// Moves one seat: a random party with more than 20 seats loses one, then a random party that
    /// still holds seats gains one. This can be the same party. The total stays constant, and
    /// parties with zero seats never gain.
    /// </summary>
    public void KillRandomAndorParliamentMember() {
        tempStatic_KillRandomAndorParliamentMember.Clear();
        AndorPartyType losingParty, gainingParty;
        for (AndorPartyType party = AndorPartyType.Roboticists; party < AndorPartyType.Length; party++) {
            if (AndorParliament[party] > 20) tempStatic_KillRandomAndorParliamentMember.Add(party);
        }
        // If no party has more than 20 seats, nothing changes at all.
        if (!(tempStatic_KillRandomAndorParliamentMember.Count > 0)) return;
        losingParty = tempStatic_KillRandomAndorParliamentMember[Configuration.PermanentRandom.Next(0, tempStatic_KillRandomAndorParliamentMember.Count)];
        AndorParliament[losingParty]--;
        tempStatic_KillRandomAndorParliamentMember.Clear();
        // The losing party still holds at least 20 seats after the decrement, so this candidate
        // list always has at least one entry.
        for (AndorPartyType party = AndorPartyType.Roboticists; party < AndorPartyType.Length; party++) {
            if (AndorParliament[party] > 0) tempStatic_KillRandomAndorParliamentMember.Add(party);
        }
        if (!(tempStatic_KillRandomAndorParliamentMember.Count > 0)) return;
        gainingParty = tempStatic_KillRandomAndorParliamentMember[Configuration.PermanentRandom.Next(0, tempStatic_KillRandomAndorParliamentMember.Count)];
        AndorParliament[gainingParty]++;
    }
    /// <summary>
    /// Maps an Acutian industry to its political contract category.
    /// GetAcutianIndustryTypeForContractCategory is the inverse, and both switches must list the
    /// same seventeen pairs.
    /// </summary>
    public ContractCategory GetContractCategoryForAcutianIndustry(AcutianIndustryType Type) {
        switch (Type) {
        case AcutianIndustryType.Arts:
            return ContractCategory.Political_Acutian_Arts;
        case AcutianIndustryType.Communications:
            return ContractCategory.Political_Acutian_Communications;
        case AcutianIndustryType.Construction:
            return ContractCategory.Political_Acutian_Construction;
        case AcutianIndustryType.Defense:
            return ContractCategory.Political_Acutian_Defense;
        case AcutianIndustryType.Entertainment:
            return ContractCategory.Political_Acutian_Entertainment;
        case AcutianIndustryType.Finance:
            return ContractCategory.Political_Acutian_Finance;
        case AcutianIndustryType.Insurance:
            return ContractCategory.Political_Acutian_Insurance;
        case AcutianIndustryType.Mining:
            return ContractCategory.Political_Acutian_Mining;
        case AcutianIndustryType.PublicUtilities:
            return ContractCategory.Political_Acutian_PublicUtilities;
        case AcutianIndustryType.RealEstate:
            return ContractCategory.Political_Acutian_RealEstate;
        case AcutianIndustryType.RetailTrade:
            return ContractCategory.Political_Acutian_RetailTrade;
        case AcutianIndustryType.Scientific:
            return ContractCategory.Political_Acutian_Scientific;
        case AcutianIndustryType.Services:
            return ContractCategory.Political_Acutian_Services;
        case AcutianIndustryType.Technical:
            return ContractCategory.Political_Acutian_Technical;
        case AcutianIndustryType.Transportation:
            return ContractCategory.Political_Acutian_Transportation;
        case AcutianIndustryType.WasteManagement:
            return ContractCategory.Political_Acutian_WasteManagement;
        case AcutianIndustryType.WholesaleTrade:
            return ContractCategory.Political_Acutian_WholesaleTrade;
        default:
            return ContractCategory.None;
        }
    }
    /// <summary>
    /// Inverse of GetContractCategoryForAcutianIndustry. Any category outside the Acutian set gives
    /// None.
    /// </summary>
    public AcutianIndustryType GetAcutianIndustryTypeForContractCategory(ContractCategory Category) {
        switch (Category) {
        case ContractCategory.Political_Acutian_Arts:
            return AcutianIndustryType.Arts;
        case ContractCategory.Political_Acutian_Communications:
            return AcutianIndustryType.Communications;
        case ContractCategory.Political_Acutian_Construction:
            return AcutianIndustryType.Construction;
        case ContractCategory.Political_Acutian_Defense:
            return AcutianIndustryType.Defense;
        case ContractCategory.Political_Acutian_Entertainment:
            return AcutianIndustryType.Entertainment;
        case ContractCategory.Political_Acutian_Finance:
            return AcutianIndustryType.Finance;
        case ContractCategory.Political_Acutian_Insurance:
            return AcutianIndustryType.Insurance;
        case ContractCategory.Political_Acutian_Mining:
            return AcutianIndustryType.Mining;
        case ContractCategory.Political_Acutian_PublicUtilities:
            return AcutianIndustryType.PublicUtilities;
        case ContractCategory.Political_Acutian_RealEstate:
            return AcutianIndustryType.RealEstate;
        case ContractCategory.Political_Acutian_RetailTrade:
            return AcutianIndustryType.RetailTrade;
        case ContractCategory.Political_Acutian_Scientific:
            return AcutianIndustryType.Scientific;
        case ContractCategory.Political_Acutian_Services:
            return AcutianIndustryType.Services;
        case ContractCategory.Political_Acutian_Technical:
            return AcutianIndustryType.Technical;
        case ContractCategory.Political_Acutian_Transportation:
            return AcutianIndustryType.Transportation;
        case ContractCategory.Political_Acutian_WasteManagement:
            return AcutianIndustryType.WasteManagement;
        case ContractCategory.Political_Acutian_WholesaleTrade:
            return AcutianIndustryType.WholesaleTrade;
        default:
            return AcutianIndustryType.None;
        }
    }
    /// <summary>
    /// Maps an Andor party to its contract category. GetAndorPartyForContractCategory and
    /// GetRequiredAndorRulingPartyForContractCategory hold the reverse mapping.
    /// </summary>
    public ContractCategory GetContractCategoryForAndorParty(AndorPartyType Type) {
        switch (Type) {
        case AndorPartyType.Abstainers:
            return ContractCategory.Political_AndorParty_Abstainers;
        case AndorPartyType.Criminologists:
            return ContractCategory.Political_AndorParty_Criminologists;
        case AndorPartyType.Economists:
            return ContractCategory.Political_AndorParty_Economists;
        case AndorPartyType.Environmentalists:
            return ContractCategory.Political_AndorParty_Environmentalists;
        case AndorPartyType.Federationists:
            return ContractCategory.Political_AndorParty_Federationists;
        case AndorPartyType.Pacifiers:
            return ContractCategory.Political_AndorParty_Pacifiers;
        case AndorPartyType.Peacebrokers:
            return ContractCategory.Political_AndorParty_Peacebrokers;
        case AndorPartyType.Pharmacists:
            return ContractCategory.Political_AndorParty_Pharmacists;
        case AndorPartyType.Pluralists:
            return ContractCategory.Political_AndorParty_Pluralists;
        case AndorPartyType.Roboticists:
            return ContractCategory.Political_AndorParty_Roboticists;
        case AndorPartyType.Samaritans:
            return ContractCategory.Political_AndorParty_Samaritans;
        case AndorPartyType.Technologists:
            return ContractCategory.Political_AndorParty_Technologists;
        case AndorPartyType.TradeUnion:
            return ContractCategory.Political_AndorParty_TradeUnion;
        default:
            return ContractCategory.None;
        }
    }
    /// <summary>
    /// Reverse of GetContractCategoryForAndorParty, with a case list identical to
    /// GetRequiredAndorRulingPartyForContractCategory.
    /// </summary>
    public AndorPartyType GetAndorPartyForContractCategory(ContractCategory Type) {
        switch (Type) {
        case ContractCategory.Political_AndorParty_Abstainers:
            return AndorPartyType.Abstainers;
        case ContractCategory.Political_AndorParty_Criminologists:
            return AndorPartyType.Criminologists;
        case ContractCategory.Political_AndorParty_Economists:
            return AndorPartyType.Economists;
        case ContractCategory.Political_AndorParty_Environmentalists:
            return AndorPartyType.Environmentalists;
        case ContractCategory.Political_AndorParty_Federationists:
            return AndorPartyType.Federationists;
        case ContractCategory.Political_AndorParty_Pacifiers:
            return AndorPartyType.Pacifiers;
        case ContractCategory.Political_AndorParty_Peacebrokers:
            return AndorPartyType.Peacebrokers;
        case ContractCategory.Political_AndorParty_Pharmacists:
            return AndorPartyType.Pharmacists;
        case ContractCategory.Political_AndorParty_Pluralists:
            return AndorPartyType.Pluralists;
        case ContractCategory.Political_AndorParty_Roboticists:
            return AndorPartyType.Roboticists;
        case ContractCategory.Political_AndorParty_Samaritans:
            return AndorPartyType.Samaritans;
        case ContractCategory.Political_AndorParty_Technologists:
            return AndorPartyType.Technologists;
        case ContractCategory.Political_AndorParty_TradeUnion:
            return AndorPartyType.TradeUnion;
        default:
            return AndorPartyType.None;
        }
    }
    /// <summary>
    /// Draws distinct parties from a bag, without replacement, until there are six speakers. Each
    /// drawn party gets 30 seats and an Andor speaker created on Andor's most compatible owned
    /// planet. The rest of the 400 seats are then dealt one at a time to random speaker parties.
    /// </summary>
    public void DoInitialAndorParliamentSetup() {
        ZenmevelRandomDrawBag<AndorPartyType> partyBag = ZenmevelRandomDrawBag<AndorPartyType>.Create();
        int seatsPerSpeakerParty, remainingSeats;
        for (AndorPartyType party = AndorPartyType.Roboticists; party < AndorPartyType.Length; party++) {
            switch (Instance.GameMode) {
            case GameModeType.Betrayal_EXP1:
            case GameModeType.Invasion_EXP1:
            case GameModeType.TechRace_EXP2:
                if (party == AndorPartyType.Federationists) {
                    // This continue applies to the for loop and skips AddItem, so Federationists
                    // cannot be drawn in these three modes. The break below only leaves the
                    // switch.
                    continue;
                }
                break;
            }
            partyBag.AddItem(party, 1);
        }
        seatsPerSpeakerParty = 30;
        // The loop runs until the list reaches six, so speakers already in the list reduce how
        // many new parties are drawn.
        while (AndorPartySpeakers.Count < 6) {
            AndorPartyType party = partyBag.PickRandomItemAndDoNotReplace(Configuration.PermanentRandom);
            AndorParliament[party] = seatsPerSpeakerParty;
            Alien speaker = Alien.CreateNewOnServerOnly(RaceType.Andor, RaceTypeExtensionMethods.GetData(RaceType.Andor).State.GetMostCompatibleOwnedPlanet());
            speaker.AndorIsSpeakerFor = party;
            AndorPartySpeakers.Add(speaker);
        }
        // With six speakers, 30 × 6 = 180 seats are fixed and 220 are handed out at random, for
        // 400 seats in total.
        remainingSeats = 400 - seatsPerSpeakerParty * AndorPartySpeakers.Count;
        for (int i = 0; i < remainingSeats; i++) AndorParliament[AndorPartySpeakers[Configuration.PermanentRandom.Next(0, AndorPartySpeakers.Count)].AndorIsSpeakerFor]++;
    }
    /// <summary>
    /// Returns the parties that hold seats, largest first, since Right is compared to Left. The
    /// shared scratch list is returned, so the next call overwrites it, and List.Sort does not keep
    /// any order among parties of equal size.
    /// </summary>
    public System.Collections.Generic.List<AndorPartyType> GetAndorPartiesSortedBySize() {
        tempStatic_GetAndorPartiesSortedBySize.Clear();
        for (AndorPartyType party = AndorPartyType.Roboticists; party < AndorPartyType.Length; party++) if (AndorParliament[party] > 0) tempStatic_GetAndorPartiesSortedBySize.Add(party);
        tempStatic_GetAndorPartiesSortedBySize.Sort(new System.Comparison<AndorPartyType>((AndorPartyType Left, AndorPartyType Right) => {
            return AndorParliament[Right].CompareTo(AndorParliament[Left]);
        } ));
        return tempStatic_GetAndorPartiesSortedBySize;
    }
    public void RecordHistoricalData() {
        // Each call appends the fixed values 10, 10 and 1 to the player series.
        HistoricalPlayerShipsData[FleetGraphWindowDisplayType.EffectivePower].Add(HistoricalDataPoint.Create(10));
        HistoricalPlayerShipsData[FleetGraphWindowDisplayType.BasePower].Add(HistoricalDataPoint.Create(10));
        HistoricalPlayerShipsData[FleetGraphWindowDisplayType.ArmadaCount].Add(HistoricalDataPoint.Create(1));
        // Each player series is trimmed from the front so that at most the newest 3000 points
        // remain.
        for (FleetGraphWindowDisplayType displayType = FleetGraphWindowDisplayType.EffectivePower; displayType < FleetGraphWindowDisplayType.Length; displayType++) {
            while (HistoricalPlayerShipsData[displayType].Count > 3000) HistoricalPlayerShipsData[displayType].RemoveAt(0);
        }
        ZenmevelEnumIndexedArray_FleetGraphWindowDisplayType<int> shipsByScale = new ZenmevelEnumIndexedArray_FleetGraphWindowDisplayType<int>(FleetGraphWindowDisplayType.Length);
        // Sums over the defense armadas of every pirate fleet node. For example, two armadas with
        // base power 5 and 7 give a BasePower point of 12 and an ArmadaCount point of 2.
        DoForNodesMeeting(null, (MetaMapNode node) => {
            if (!(node.TypeData.Type == MetaMapNodeType.PirateFleet)) return;
            for (int i = 0; i < node.DefenseArmadas.Count; i++) {
                Armada armada = node.DefenseArmadas[i];
                shipsByScale[FleetGraphWindowDisplayType.EffectivePower] += armada.GetEffectivePowerLevel();
                shipsByScale[FleetGraphWindowDisplayType.BasePower] += armada.BasePowerLevel;
                shipsByScale[FleetGraphWindowDisplayType.ArmadaCount]++;
            }
        } );
        // Appends one pirate point per display type, then trims that series to its newest 3000
        // points, the same cap as the player data.
        for (FleetGraphWindowDisplayType displayType = FleetGraphWindowDisplayType.EffectivePower; displayType < FleetGraphWindowDisplayType.Length; displayType++) {
            HistoricalPirateShipsData[displayType].Add(HistoricalDataPoint.Create(shipsByScale[displayType]));
            while (HistoricalPirateShipsData[displayType].Count > 3000) HistoricalPirateShipsData[displayType].RemoveAt(0);
        }
    }
    /// <summary>
    /// Counts the races passed by DoForRacesMeeting that are spacefaring.
    /// </summary>
    public int GetNumberOfSpacefaringRaces() {
        int result = 0;
        DoForRacesMeeting(null, (RaceState race) => {
            if (race.IsNotSpacefaring) return;
            result++;
        } );
        return result;
    }
    /// <summary>
    /// Each side starts at strength 1, scaled by a random factor between 0.8 and 1.2 unless
    /// SuppressRandom is set. With SuppressRandom both strengths stay exactly 1, so the tie branch
    /// gives both outcomes 0.
    /// </summary>
    public void Helper_DoAutoResolveSingleRound(bool SuppressRandom, ShipDesign Left, PilotType LeftPilot, int LeftHullLost, ShipDesign Right, PilotType RightPilot, int RightHullLost, out float LeftOutcome, out float RightOutcome) {
        float leftBase = 1f;
        float rightBase = 1f;
        float leftStrength = leftBase;
        if (!SuppressRandom) leftStrength *= Configuration.PermanentRandom.NextFloat(0.8f, 1.2f);
        float rightStrength = rightBase;
        if (!SuppressRandom) rightStrength *= Configuration.PermanentRandom.NextFloat(0.8f, 1.2f);
        // Each share is a side's fraction of the combined strength. For example, left 1.1 and
        // right 0.9 give leftShare 0.55 and rightShare 0.45.
        float leftShare = leftStrength / (leftStrength + rightStrength);
        float rightShare = rightStrength / (leftStrength + rightStrength);
        // Only the weaker side takes a loss, and that loss equals the stronger side's share
        // subtracted from 1. In the example above, the right side gets 0.45 and the left side 0.
        // An exact tie gives both sides 0.
        if (leftStrength == rightStrength) {
            LeftOutcome = 0f;
            RightOutcome = 0f;
        } else if (leftStrength > rightStrength) {
            LeftOutcome = 0f;
            RightOutcome = 1f - leftShare;
        } else {
            RightOutcome = 0f;
            LeftOutcome = 1f - rightShare;
        }
    }
    /// <summary>
    /// Does nothing when no forced-fight contract is set. Otherwise it optionally shows a "got
    /// away" popup, with the reason placed after a blank line and the [#999999] colour tag, and
    /// then clears the contract.
    /// </summary>
    public void ClearMustFightNodeAndContract(bool ShouldCheckForGotAwayMessage, string reason) {
        if (Instance.PlayerMustFight_Contract == null) return;
        // The debug line is written only when QuestTypeData.DID_FORCE_ANY_ON_OR_OFF is set.
        if (QuestTypeData.DID_FORCE_ANY_ON_OR_OFF) ZenmevelDebugging.ZenmevelDebugLog("Cleared?? " + reason, Verbosity.Displayed);
        if (ShouldCheckForGotAwayMessage) {
            Popup.Instance.Show(Language.Current.GetValue("TheyGotAway_Header"), Language.Current.GetValue("TheyGotAway_Body") + "\n\n[#999999]" + reason, false, OptOutType.None);
        }
        Instance.PlayerMustFight_Contract = null;
    }
    /// <summary>
    /// Forwards each page in order with the same log flag, so opted-out pages are skipped one by
    /// one.
    /// </summary>
    public void QueueNarrativePages(System.Collections.Generic.List<NarrativePage> Pages, bool AlsoAddToPermanentLog) {
        for (int i = 0; i < Pages.Count; i++) QueueNarrativePage(Pages[i], AlsoAddToPermanentLog);
    }
    /// <summary>
    /// A page the player has opted out of is dropped completely, neither queued nor logged.
    /// </summary>
    public void QueueNarrativePage(NarrativePage Page, bool AlsoAddToPermanentLog) {
        if (Page.OptOutType != OptOutType.None && Instance.GetOptOut(Page.OptOutType)) return;
        Page.ResetNonsimStuff();
        QueuedNarrativePages.Add(Page);
        // The same page object goes into both the queue and the permanent log. Consecutive pages
        // of one group share a log entry, so pages A and B of group X followed by C of group Y
        // give two entries: X holding A and B, and Y holding C.
        if (AlsoAddToPermanentLog) {
            NarrativePageGroupEntry newEntry;
            if (NarrativePageLog.Count > 0) {
                NarrativePageGroupEntry lastEntry = NarrativePageLog[NarrativePageLog.Count - 1];
                if (lastEntry.Group == Page.Group) {
                    lastEntry.Pages.Add(Page);
                    // Returning here skips creating a new entry, because the page has already
                    // joined the last entry of the same group.
                    return;
                }
            }
            // A new group entry is stamped with the current solar month.
            newEntry = new NarrativePageGroupEntry(Page.Group, (float)SolarMonths);
            newEntry.Pages.Add(Page);
            NarrativePageLog.Add(newEntry);
        }
    }
}
