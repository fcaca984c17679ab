/*
 * Writes a World's whole campaign state into a ZenmevelSerializationBuffer as one flat, ordered
 * run of items. It starts with the game version string and world version, then writes scalar
 * counters, timers and flags. After those come the races, aliens and map nodes, a second pass over
 * races for their current actions, the player accounts, and a long series of lists and enum-keyed
 * tables that ends with the statistics text. Each list is written as a count followed by its
 * elements, and each optional object as a bool followed by its data only when true. The stream can
 * therefore be read back only by taking items in this exact order and shape. The
 * IsForSendingOverNetwork flag is passed unchanged into every nested SerializeTo call.
 */
using System.Collections.Generic;

public partial class World {
    /// <summary>
    /// Appends items only and keeps no state of its own. Inserting, removing or reordering any
    /// AddItem call shifts every later item, so the reading side has to change in step with it.
    /// </summary>
    public void SerializeWorldMetadataTo(ZenmevelSerializationBuffer OutputBuffer, bool IsForSendingOverNetwork) {
		// The game version string and world version come before all world data, so they sit at a
		// fixed position at the very front of the stream.
		OutputBuffer.AddItem(Game._GameVersion.ToString());
		OutputBuffer.AddItem((int) Configuration.GetCurrentWorldVersion());
		// These last-used primary key counters travel with the world. Later items refer to aliens
		// and map nodes by PrimaryKeyID, as the Senate speaker, council members, party speakers
		// and the contract's parent node do below.
		OutputBuffer.AddItem(GlobalLastPlayerPrimaryKeyID);
		OutputBuffer.AddItem(GlobalLastMetaMapNodePrimaryKeyID);
		OutputBuffer.AddItem(GlobalLastShipPrimaryKeyID);
		OutputBuffer.AddItem(GlobalLastContractPrimaryKeyID);
		OutputBuffer.AddItem(GlobalLastLoanPrimaryKeyID);
		OutputBuffer.AddItem(GlobalLastAlienPrimaryKeyID);
		// Enums are written as their int values. Reordering or inserting enum members therefore
		// changes what an already written number maps back to.
		OutputBuffer.AddItem((int)this.MetaMapType);
		OutputBuffer.AddItem((int)this.SolarMapBackground);
        OutputBuffer.AddItem((int)this.GameMode);
        OutputBuffer.AddItem(this.UniqueGameIdentifier);
        OutputBuffer.AddItem(this.Credit);
        OutputBuffer.AddItem(this.NextCombatSeed);
		// Explicit float casts decide which item type the buffer receives here, and the reading
		// side must take a float at these positions.
		OutputBuffer.AddItem((float)this.SolarMonths);
        OutputBuffer.AddItem((float)this.RemainingMonthsToSuperFastForwardAfterContract);
        OutputBuffer.AddItem(this.RemainingMonthsUntilNextAFAAttack);
        OutputBuffer.AddItem(this.RemainingMonthsUntilNextAssassinAttack);
        OutputBuffer.AddItem(this.RemainingMonthsUntilNextAssassinsFromHostileInfluenceAttack);
        OutputBuffer.AddItem(this.HasFederationFormed);
        OutputBuffer.AddItem(this.HasSolarAxisPactFormed);
        OutputBuffer.AddItem(this.HasSolarAxisPactDissolved);
        OutputBuffer.AddItem(this.HasUISFormed);
        OutputBuffer.AddItem(this.HasUISDissovled);
        OutputBuffer.AddItem(this.HasThoraxianProtectorateFormed);
        OutputBuffer.AddItem(this.HasThoraxianProtectorateDissolved);
        OutputBuffer.AddItem(this.HaveObscuraCapturedPlanet);
        OutputBuffer.AddItem ( this.ObscuraMultiplier );
        OutputBuffer.AddItem(this.ObscuraMaxPlanetsHeld);
        OutputBuffer.AddItem(this.HydralMaxPlanetsHeld);
        OutputBuffer.AddItem(this.HasTOSFormed);
        OutputBuffer.AddItem(this.HasTOSDissolved);
        OutputBuffer.AddItem(this.HasSOGPFormed);
        OutputBuffer.AddItem(this.HasSOGPDissolved);
        OutputBuffer.AddItem(this.HasUtopiaFormed);
        OutputBuffer.AddItem(this.HasUtopiaDissolved);
        OutputBuffer.AddItem(this.PirateEmpireExists);
        OutputBuffer.AddItem(this.FirstPirateBaseFoundedInMonth);
        OutputBuffer.AddItem(this.SecondsUntilNextBlackMarketSpawn);
        OutputBuffer.AddItem(this.HiveQueenGlobalAssassinations);
        OutputBuffer.AddItem(this.BleatNewsTickerXOffsetOfLeftmostItem);
        OutputBuffer.AddItem(this.NumberOfEvuckCouncilDeaths);
        OutputBuffer.AddItem(this.NumberOfEvuckCouncilAssassinations);
        OutputBuffer.AddItem(this.NumberOfPrimeWarlordsKilledByPlayerInDuels);
        OutputBuffer.AddItem((int)this._AndorRulingParty);
        OutputBuffer.AddItem(this.NumberOfAssassinatedBoarineRegents);
        OutputBuffer.AddItem(this.DeadBurlustWarlordsFactor);
        OutputBuffer.AddItem((int)this.ConclusionType);
        OutputBuffer.AddItem(this.PirateShipPowerGrowth);
        OutputBuffer.AddItem(this.ObscuraPowerGrowth);
        OutputBuffer.AddItem((int)this.CurrentOverlay);
        OutputBuffer.AddItem(this.AllowHoveringOverArmadas);
        OutputBuffer.AddItem(this.AllowClickToAttackArmadas);
        OutputBuffer.AddItem(this.HasPlayerOpenedBlackMarketMercScreen);
        OutputBuffer.AddItem(this.GravityModifier);
        OutputBuffer.AddItem(this.PlayerContractedScientists);
        OutputBuffer.AddItem(this.PlayerContractedConstructionWorkers);
        OutputBuffer.AddItem(this.PlayerContractedSecurity);
        OutputBuffer.AddItem(this.MonthsUntilNextHydralTechSignal);
        OutputBuffer.AddItem(this.RemainingHydralTechSignals);
        OutputBuffer.AddItem(this.MonthsUntilNextHomeworldSignal);
        OutputBuffer.AddItem(this.RemainingHomeworldSignals);
        OutputBuffer.AddItem(this.MonthsUntilNextPirateConvoySignal);
        OutputBuffer.AddItem(this.RemainingPirateConvoySignals);
        OutputBuffer.AddItem(this.LastGameSecondNewDayLogicWasRun);
        OutputBuffer.AddItem(this.PlayerBossesDirectlyKilled);
        OutputBuffer.AddItem(this.PlayerNotes);
        OutputBuffer.AddItem(this.RemainingMonthsUntilNextThoraxianHunterAttack);
        // When no difficulty object is set, a default is written instead: LowerNormal for combat
        // and Normal for strategic. A missing setting round-trips as that value instead of failing
        // on a null dereference.
        OutputBuffer.AddItem((int)(DifficultyCombat == null ? CombatDifficultyType.LowerNormal : (DifficultyCombat.Difficulty)));
        OutputBuffer.AddItem((int)(DifficultyStrategic == null ? StrategicDifficultyType.Normal : (DifficultyStrategic.Difficulty)));
        // The player's state is written after the races and read back apart from them.
        OutputBuffer.AddItem(Races.Count + 1);
        for (int i = 0; i < Races.Count; i++)
            Races[i].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        // This is the extra record counted by Races.Count + 1: the state held on RaceType.None's
        // data, written after every race in Races. For example, with 5 races the header is 6 and
        // six race records follow.
        RaceType.None.GetData().State.SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        // Aliens and map nodes are written as counted lists. Each element writes itself, so their
        // inner layout lives in their own SerializeTo methods.
        OutputBuffer.AddItem(AllAliensEver.Count);
        for (int i = 0; i < AllAliensEver.Count; i++)
            AllAliensEver[i].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        OutputBuffer.AddItem(AllMetaMapNodes.Count);
        for (int i = 0; i < AllMetaMapNodes.Count; i++)
            AllMetaMapNodes[i].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        // This second pass over Races writes only the current actions. For each race it writes the
        // race type int, then three counted lists in a fixed order: civic, military and special.
        OutputBuffer.AddItem(Races.Count);
        for (int i = 0; i < Races.Count; i++) {
            RaceState R = Races[i];
            OutputBuffer.AddItem((int)R.TypeData.Type);
            OutputBuffer.AddItem(R.CurrentCivicActions.Count);
            for (int j = 0; j < R.CurrentCivicActions.Count; j++)
                R.CurrentCivicActions[j].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
            OutputBuffer.AddItem(R.CurrentMilitaryActions.Count);
            for (int j = 0; j < R.CurrentMilitaryActions.Count; j++)
                R.CurrentMilitaryActions[j].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
            OutputBuffer.AddItem(R.CurrentSpecialActions.Count);
            for (int j = 0; j < R.CurrentSpecialActions.Count; j++)
                R.CurrentSpecialActions[j].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        }
        // Player accounts, then the map seed and the clocks, follow the per-race actions.
        OutputBuffer.AddItem(AllPlayerAccounts.Count);
        for (int i = 0; i < AllPlayerAccounts.Count; i++)
            AllPlayerAccounts[i].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        OutputBuffer.AddItem(this.MapRandomSeed);
        OutputBuffer.AddItem(this.SolarMapRelativeSeconds);
        OutputBuffer.AddItem(CampaignRealSecondsPlayed);
        // Conducts and expansions are written as a count, then one enum int per entry.
        OutputBuffer.AddItem(EnabledConducts.Count);
        for (int i = 0; i < EnabledConducts.Count; i++)
            OutputBuffer.AddItem((int)EnabledConducts[i]);
        OutputBuffer.AddItem(EnabledExpansions.Count);
        for (int i = 0; i < EnabledExpansions.Count; i++)
            OutputBuffer.AddItem((int)EnabledExpansions[i]);
        // Queued pages, the page log, sidebar notifications and all notifications are four
        // separate counted lists. An item that sits in more than one list is written once per
        // list.
        OutputBuffer.AddItem(QueuedNarrativePages.Count);
        for (int i = 0; i < QueuedNarrativePages.Count; i++)
            QueuedNarrativePages[i].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        OutputBuffer.AddItem(NarrativePageLog.Count);
        for (int i = 0; i < NarrativePageLog.Count; i++)
            NarrativePageLog[i].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        OutputBuffer.AddItem(SidebarNotifications.Count);
        for (int i = 0; i < SidebarNotifications.Count; i++)
            SidebarNotifications[i].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        OutputBuffer.AddItem(AllNotifications.Count);
        for (int i = 0; i < AllNotifications.Count; i++)
            AllNotifications[i].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        OutputBuffer.AddItem(this.IsIronman);
        OutputBuffer.AddItem(AutosaveIronmanName);
        OutputBuffer.AddItem(this.IsMultiplayer);
        OutputBuffer.AddItem(SimulationSpeedSetByPlayer);
        OutputBuffer.AddItem(this.CombatSpeedRequestedByPlayer);
        // A presence flag comes before the home fleet, and the fleet data follows only when the
        // flag is true, so a null fleet costs one bool.
        OutputBuffer.AddItem(this.HomeFleet != null);
        if ( this.HomeFleet != null ) 
            this.HomeFleet.SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        // The flag and the branch below each call GetIsInNonSimulationCombat. Both calls have to
        // return the same value, or the flag would not match whether combat data follows.
        OutputBuffer.AddItem(this.GetIsInNonSimulationCombat());
        if ( this.GetIsInNonSimulationCombat()) 
            this.CurrentCombat.SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        // Each spawn point is written as two items, X then Y. A count of 3 is followed by six
        // coordinate items.
        OutputBuffer.AddItem(PotentialPirateSpawnPoints.Count);
        for (int i = 0; i < PotentialPirateSpawnPoints.Count; i++) {
            OutputBuffer.AddItem(PotentialPirateSpawnPoints[i].X);
            OutputBuffer.AddItem(PotentialPirateSpawnPoints[i].Y);
        }
        OutputBuffer.AddItem(RacesPlayerHasMadeOfficialContactWith.Count);
        for (int i = 0; i < RacesPlayerHasMadeOfficialContactWith.Count; i++)
            OutputBuffer.AddItem((int)RacesPlayerHasMadeOfficialContactWith[i]);
        // The player's race is written as an enum int, after the list of races the player has
        // contacted.
        OutputBuffer.AddItem((int)this.PlayerRace);
        OutputBuffer.AddItem(PirateBases.Count);
        for (int i = 0; i < PirateBases.Count; i++)
            PirateBases[i].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        // Both the contract and its ParentNode must be non-null to write true. The parent node's
        // PrimaryKeyID then comes before the contract data, and a contract without a parent node
        // is recorded as absent.
        OutputBuffer.AddItem(this.PlayerMustFight_Contract != null && this.PlayerMustFight_Contract.ParentNode != null);
        if ( this.PlayerMustFight_Contract != null && this.PlayerMustFight_Contract.ParentNode != null ) {
            OutputBuffer.AddItem(this.PlayerMustFight_Contract.ParentNode.PrimaryKeyID);
            this.PlayerMustFight_Contract.SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        }
        // Event slot cooldowns and the resources present in the world are plain counted lists of
        // values.
        OutputBuffer.AddItem(EventSlotCooldowns.Count);
        for (int i = 0; i < EventSlotCooldowns.Count; i++)
            OutputBuffer.AddItem(EventSlotCooldowns[i]);
        OutputBuffer.AddItem(ResourcesPresentAtAll.Count);
        for (int i = 0; i < ResourcesPresentAtAll.Count; i++)
            OutputBuffer.AddItem((int)ResourcesPresentAtAll[i]);
        OutputBuffer.AddItem(TradeRoutes.Count);
        for (int i = 0; i < TradeRoutes.Count; i++ )
            TradeRoutes[i].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        // Enum-keyed tables use the enum's Length as their header, then write one entry per value
        // from None up to but not including Length.
        OutputBuffer.AddItem((int)PlanetRawResourceType.Length);
        for (PlanetRawResourceType R = PlanetRawResourceType.None; R < PlanetRawResourceType.Length; R++) 
            OutputBuffer.AddItem(PlayerResourceCargo[R]);
        // The header comes from GetNumberOfPlayerTechs, but entries are written only for types
        // from SolettaArray onward whose PlayerTechs flag is true. The header must equal that
        // number of true entries, or the stream and its count disagree.
        OutputBuffer.AddItem(this.GetNumberOfPlayerTechs());
        for (TechType Type = TechType.SolettaArray; Type < TechType.Length; Type++) 
            if ( PlayerTechs[Type] )
                OutputBuffer.AddItem((int)Type);
        // Only RacialBleat instances are written from each bleat list, so a first pass counts them
        // because the count has to come before the records. For example, 4 bleats of which 3 are
        // racial give a header of 3 followed by 3 records.
        int numRacialBleatsEverToSend = 0;
        for (int i = 0; i < AllBleatsEver.Count; i++ )
            if ( AllBleatsEver[i] is RacialBleat )
                numRacialBleatsEverToSend++;
        OutputBuffer.AddItem(numRacialBleatsEverToSend);
        for (int i = 0; i < AllBleatsEver.Count; i++ )
            if ( AllBleatsEver[i] is RacialBleat)
                ((RacialBleat)AllBleatsEver[i]).SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        // The same counter is reset and reused for the scroll queue, with the same
        // count-then-write pattern.
        numRacialBleatsEverToSend = 0;
        for (int i = 0; i < BleatScrollQueue.Count; i++)
            if (BleatScrollQueue[i] is RacialBleat)
                numRacialBleatsEverToSend++;
        OutputBuffer.AddItem(numRacialBleatsEverToSend);
        for (int i = 0; i < BleatScrollQueue.Count; i++)
            if (BleatScrollQueue[i] is RacialBleat)
                ((RacialBleat)BleatScrollQueue[i]).SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        // The news ticker follows the same pattern. A racial bleat held in several of these lists
        // is written once in each of them.
        numRacialBleatsEverToSend = 0;
        for (int i = 0; i < BleatNewsTicker.Count; i++)
            if (BleatNewsTicker[i] is RacialBleat)
                numRacialBleatsEverToSend++;
        OutputBuffer.AddItem(numRacialBleatsEverToSend);
        for (int i = 0; i < BleatNewsTicker.Count; i++)
            if (BleatNewsTicker[i] is RacialBleat)
                ((RacialBleat)BleatNewsTicker[i]).SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        // The Senate speaker is written as a PrimaryKeyID, with -1 standing for no speaker.
        OutputBuffer.AddItem(SkylaxianSpeakerForTheSenate != null ? SkylaxianSpeakerForTheSenate.PrimaryKeyID : -1);
        // Council members and party speakers are stored by PrimaryKeyID only. The objects they
        // refer to are written elsewhere, among the aliens.
        OutputBuffer.AddItem(EvuckCouncilMembers.Count);
        for (int i = 0; i < EvuckCouncilMembers.Count; i++) 
            OutputBuffer.AddItem(EvuckCouncilMembers[i].PrimaryKeyID);
        OutputBuffer.AddItem((int)BribeType.Length);
        for (BribeType R = BribeType.None; R < BribeType.Length; R++) 
            OutputBuffer.AddItem(PlayerBribeItems[R]);
        OutputBuffer.AddItem(AndorPartySpeakers.Count);
        for (int i = 0; i < AndorPartySpeakers.Count; i++)
            OutputBuffer.AddItem(AndorPartySpeakers[i].PrimaryKeyID);
        // The parliament table is written with its enum Length header, like the bribe and evidence
        // tables around it.
        OutputBuffer.AddItem((int)AndorPartyType.Length);
        for (AndorPartyType R = AndorPartyType.None; R < AndorPartyType.Length; R++) 
            OutputBuffer.AddItem(AndorParliament[R]);
        OutputBuffer.AddItem((int)EvidenceType.Length);
        for (EvidenceType R = EvidenceType.None; R < EvidenceType.Length; R++) 
            OutputBuffer.AddItem(PlayerEvidenceItems[R]);
        // The header is FleetGraphWindowDisplayType.Length, but the loop starts at EffectivePower.
        // For each display type, a counted list of historical data points follows.
        OutputBuffer.AddItem((int)FleetGraphWindowDisplayType.Length);
        for (FleetGraphWindowDisplayType R = FleetGraphWindowDisplayType.EffectivePower; R < FleetGraphWindowDisplayType.Length; R++) {
            List<HistoricalDataPoint> list = HistoricalPlayerShipsData[R];
            OutputBuffer.AddItem(list.Count);
            for (int i = 0; i < list.Count; i++) 
                list[i].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        }
        // Pirate ship history repeats the exact layout of the player ship history above.
        OutputBuffer.AddItem((int)FleetGraphWindowDisplayType.Length);
        for (FleetGraphWindowDisplayType R = FleetGraphWindowDisplayType.EffectivePower; R < FleetGraphWindowDisplayType.Length; R++) {
            List<HistoricalDataPoint> list = HistoricalPirateShipsData[R];
            OutputBuffer.AddItem(list.Count);
            for (int i = 0; i < list.Count; i++) 
                list[i].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        }
        // Other player ships and unlocked special abilities are written as counted lists of enum
        // ints.
        OutputBuffer.AddItem(OtherPlayerShips.Count);
        for (int i = 0; i < OtherPlayerShips.Count; i++) 
            OutputBuffer.AddItem((int)OtherPlayerShips[i]);
        OutputBuffer.AddItem(PlayerUnlockedSpecialAbilities.Count);
        for (int i = 0; i < PlayerUnlockedSpecialAbilities.Count; i++) 
            OutputBuffer.AddItem((int)PlayerUnlockedSpecialAbilities[i]);
        // There is one opened-screen flag per contract division, and one partial dispatch progress
        // value per tech from None to Length.
        OutputBuffer.AddItem((int)ContractDivision.Length);
        for (ContractDivision R = ContractDivision.None; R < ContractDivision.Length; R++) 
            OutputBuffer.AddItem(HasPlayerOpenedContractsScreen[R]);
        OutputBuffer.AddItem((int)TechType.Length);
        for (TechType R = TechType.None; R < TechType.Length; R++) 
            OutputBuffer.AddItem(PartialTechDispatchProgress[R]);
        OutputBuffer.AddItem(LogBookPages.Count);
        for (int i = 0; i < LogBookPages.Count; i++)
            LogBookPages[i].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        // Fixed arrays are written with their own Length as the header. Resizing an array changes
        // the stream length, and the reading side takes the new size from this header.
        OutputBuffer.AddItem(this.Mechanics_CombatWins.Length);
        for (int i = 0; i < Mechanics_CombatWins.Length; i++) 
            OutputBuffer.AddItem(Mechanics_CombatWins[i]);
        OutputBuffer.AddItem(this.Mechanics_ContractsDone.Length);
        for (int i = 0; i < Mechanics_ContractsDone.Length; i++) 
            OutputBuffer.AddItem(Mechanics_ContractsDone[i]);
        OutputBuffer.AddItem(this.Mechanics_Enabled.Length);
        for (int i = 0; i < Mechanics_Enabled.Length; i++) 
            OutputBuffer.AddItem(Mechanics_Enabled[i]);
        // The already explained types are a counted list of enum ints. The per-type solar month
        // array follows as a length-prefixed array.
        OutputBuffer.AddItem(AlreadyExplained.Count);
        for (int i = 0; i < AlreadyExplained.Count; i++) 
            OutputBuffer.AddItem((int)AlreadyExplained[i]);
        OutputBuffer.AddItem(this.ExplanationTypes_SolarMonthExplained.Length);
        for (int i = 0; i < ExplanationTypes_SolarMonthExplained.Length; i++) 
            OutputBuffer.AddItem(ExplanationTypes_SolarMonthExplained[i]);
        OutputBuffer.AddItem(this.Quests_TimeRemainingUntilCanBeTakenAgain_AtAll.Length);
        for (int i = 0; i < Quests_TimeRemainingUntilCanBeTakenAgain_AtAll.Length; i++) 
            OutputBuffer.AddItem(Quests_TimeRemainingUntilCanBeTakenAgain_AtAll[i]);
        OutputBuffer.AddItem(this.Quests_TimeRemainingUntilCanBeTakenAgain_ForClientRace.Length);
        // This is a jagged array where each row is written as its length and then its floats. A
        // null row is written as length 0, so after reading it cannot be told apart from an empty
        // row.
        for (int i = 0; i < Quests_TimeRemainingUntilCanBeTakenAgain_ForClientRace.Length; i++) {
            if ( Quests_TimeRemainingUntilCanBeTakenAgain_ForClientRace[i] == null )
                OutputBuffer.AddItem(0);
            else {
                float[] floats = Quests_TimeRemainingUntilCanBeTakenAgain_ForClientRace[i];
                OutputBuffer.AddItem(floats.Length);
                for (int j = 0; j < floats.Length; j++ )
                    OutputBuffer.AddItem(floats[j]);
            }
        }
        // Current quests write themselves, and the last combat practice quantities and ship types
        // follow as two parallel counted lists.
        OutputBuffer.AddItem(CurrentQuests.Count);
        for (int i = 0; i < CurrentQuests.Count; i++)
            CurrentQuests[i].SerializeTo(OutputBuffer, IsForSendingOverNetwork);
        OutputBuffer.AddItem(LastCombatPracticeQuantities.Count);
        for (int i = 0; i < LastCombatPracticeQuantities.Count; i++) 
            OutputBuffer.AddItem(LastCombatPracticeQuantities[i]);
        OutputBuffer.AddItem(LastCombatPracticeShipTypes.Count);
        for (int i = 0; i < LastCombatPracticeShipTypes.Count; i++) 
            OutputBuffer.AddItem((int)LastCombatPracticeShipTypes[i]);

        // The in-game statistics are first written as text into a StringBuilder under the "InGame"
        // prefix, then added as a single string item. That string is the last item in the stream.
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        this.InGameStatistics.SerializeToStringBuilder(stringBuilder, "InGame");
        OutputBuffer.AddItem(stringBuilder.ToString());
	}
}
