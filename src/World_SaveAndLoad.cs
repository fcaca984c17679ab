/*
 * Loads and saves the whole world state as one ordered stream of values. SaveWorldToDisk
 * serializes through SerializeWorldMetadataTo, GZip-compresses the text and writes it as a .save
 * file under the Save folder, first copying any earlier file to .bak. LoadWorldFromDisk reverses
 * this: it decompresses, calls DeserializeWorldMetadataFrom, then
 * PerformPostWorldDeserializationDataPatchup, UpgradeOldWorlds and
 * PerformPostWorldDeserializationRepair, in that order. Reading must follow the exact write order,
 * and every optional field is gated on the WorldSerializationVersion stored in the stream, so
 * older saves skip fields or discard ones that no longer exist. Many references are stored as IDs
 * and resolved through World.Instance lookups, so sections written earlier must be read before the
 * sections that refer to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Ionic.Zip;

    public partial class World
    {
        /// <summary>
        /// Reads the world from InputBuffer in the same order SerializeWorldMetadataTo writes it.
        /// Any change in order, or in the kind of read at one step, shifts every later read out of
        /// step. It returns the stream's WorldSerializationVersion, or None after showing a popup
        /// when the save's game version can't be parsed, is newer than this build, or is older than
        /// Game.OldestSupportedGameVersion. Most collections are filled with Add rather than
        /// replaced, so LoadWorldFromDisk calls Game.Instance.ClearAllTraceOfExistingGame before
        /// calling this.
        /// </summary>
        public WorldSerializationVersion DeserializeWorldMetadataFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsFromTheNetwork )
        {
            // The game version is stored as the name of a GameVersion member. If Enum.Parse
            // throws, for example on a name this build doesn't have, the empty catch leaves
            // loadedVersionIsNotTooHigh false, and the save is rejected below as a later version,
            // with the raw string shown in the message.
            string gameVersionString = InputBuffer.ReadString();
            GameVersion loadedVersion = GameVersion.None;
            bool loadedVersionIsNotTooHigh = false;
            try
            {
                loadedVersion = (GameVersion)Enum.Parse(typeof(GameVersion), gameVersionString);
                loadedVersionIsNotTooHigh = loadedVersion <= Game._GameVersion;
                // This runs only after a successful parse, so the popup below shows the configured
                // display form of the version rather than the enum name.
                gameVersionString = Configuration.GetStringForGameVersion(loadedVersion);
            }
            catch
            {
            }

            // A false flag covers two cases: a version that failed to parse, and a version that
            // parsed but is above Game._GameVersion. Both lead to the same "later version" message
            // and a None result.
            if (!loadedVersionIsNotTooHigh)
            {
                Popup.Instance.Show("", string.Format(Language.Current.GetValue("CannotLoadLaterVersionSave"), gameVersionString, Game.GameVersionString), false, OptOutType.None );
                return WorldSerializationVersion.None;
            }
            // Both rejection paths return before anything else is read, so the buffer is left
            // partly consumed and no world fields have been touched yet.
            if (loadedVersion < Game.OldestSupportedGameVersion)
            {
                Popup.Instance.Show("", Language.Current.GetValue("CannotLoadTooOldVersionSave"), false, OptOutType.None );
                return WorldSerializationVersion.None;
            }

            // This serialization version is separate from the game version. From here on, it alone
            // decides which conditional reads and discards happen.
            WorldSerializationVersion worldSerializationVersion = (WorldSerializationVersion)InputBuffer.ReadInt32();
            // Example: a save whose game version has enum value 48 or more and whose stored
            // version is _066_Added_Contract_Experts is treated as _105. Credit is then read with
            // ReadFloat, the _102 block below reads SolarMapBackground and GameMode, and the
            // contractor counts at 148 are read as floats.
            if ((int)loadedVersion >= 48 &&
                worldSerializationVersion <= WorldSerializationVersion._074_Removed_Contract_Experts)
                worldSerializationVersion = WorldSerializationVersion._105_Removed_HasOptedIntoActionMode; //ugh, there was a broken set of wrong version numbers between 0.48 and 0.66, so balls to the walls go right to 0.105 for safety

            // These six primary-key counters and MetaMapType are always present, whatever the
            // version, and must stay in this order.
            this.GlobalLastPlayerPrimaryKeyID = InputBuffer.ReadInt32();
            this.GlobalLastMetaMapNodePrimaryKeyID = InputBuffer.ReadInt32();
            this.GlobalLastShipPrimaryKeyID = InputBuffer.ReadInt32();
            this.GlobalLastContractPrimaryKeyID = InputBuffer.ReadInt32();
            this.GlobalLastLoanPrimaryKeyID = InputBuffer.ReadInt32();
            this.GlobalLastAlienPrimaryKeyID = InputBuffer.ReadInt32();
            this.MetaMapType = (MetaMapType)InputBuffer.ReadInt32();
            // Streams before _102 hold neither value, so the else branch supplies Standard for
            // both and the next read is UniqueGameIdentifier.
            if ( worldSerializationVersion >= WorldSerializationVersion._102_Completely_Blanked_Out_Reset_Old_Saves )
            {
                this.SolarMapBackground = (SolarMapBackgroundType)InputBuffer.ReadInt32();
                this.GameMode = (GameModeType)InputBuffer.ReadInt32();
            }
            else //put in defaults
            {
                this.SolarMapBackground = SolarMapBackgroundType.Standard;
                this.GameMode = GameModeType.Standard;
            }
            this.UniqueGameIdentifier = InputBuffer.ReadString();
            // Credit changed from int to float at _105. The read must match what was written, or
            // every later field is read out of step.
            if (worldSerializationVersion < WorldSerializationVersion._105_Removed_HasOptedIntoActionMode )
                this.Credit = InputBuffer.ReadInt32();
            else
                this.Credit = InputBuffer.ReadFloat();
            // Before _098 there is no seed in the stream, and NextCombatSeed keeps whatever value
            // it already had.
            if (worldSerializationVersion >= WorldSerializationVersion._098_Added_NextCombatSeed)
                this.NextCombatSeed = InputBuffer.ReadInt32();
            this.SolarMonths = InputBuffer.ReadFloat();
            // Streams before _004 lack all four timers, so they are zeroed instead of being left
            // at earlier values.
            if (worldSerializationVersion >= WorldSerializationVersion._004_Race_Aggression_Player_Loans)
            {
                this.RemainingMonthsToSuperFastForwardAfterContract = InputBuffer.ReadFloat();
                this.RemainingMonthsUntilNextAFAAttack = InputBuffer.ReadInt32();
                this.RemainingMonthsUntilNextAssassinAttack = InputBuffer.ReadInt32();
                this.RemainingMonthsUntilNextAssassinsFromHostileInfluenceAttack = InputBuffer.ReadInt32();
            }
            else
            {
                this.RemainingMonthsToSuperFastForwardAfterContract = 0;
                this.RemainingMonthsUntilNextAFAAttack = 0;
                this.RemainingMonthsUntilNextAssassinAttack = 0;
                this.RemainingMonthsUntilNextAssassinsFromHostileInfluenceAttack = 0;
            }
            // Two ints written by versions before _103 are read and thrown away only to keep the
            // buffer aligned.
            if (worldSerializationVersion < WorldSerializationVersion._103_Removed_CachedSolarEvents )
            {
                InputBuffer.ReadInt32();
                InputBuffer.ReadInt32();
            }
            this.HasFederationFormed = InputBuffer.ReadBool();
            this.HasSolarAxisPactFormed = InputBuffer.ReadBool();
            this.HasSolarAxisPactDissolved = InputBuffer.ReadBool();
            this.HasUISFormed = InputBuffer.ReadBool();
            this.HasUISDissovled = InputBuffer.ReadBool();
            this.HasThoraxianProtectorateFormed = InputBuffer.ReadBool();
            this.HasThoraxianProtectorateDissolved = InputBuffer.ReadBool();
            // Fields gated at _133, _134 and _136 are simply not assigned for older saves, so they
            // keep their current values.
            if ( worldSerializationVersion >= WorldSerializationVersion._133_ObscuraMaxPlanets )
                this.HaveObscuraCapturedPlanet = InputBuffer.ReadBool();
            if ( worldSerializationVersion >= WorldSerializationVersion._134_ExpansionPlanning )
            {
                this.ObscuraMultiplier = InputBuffer.ReadFloat();
                this.ObscuraMaxPlanetsHeld = InputBuffer.ReadInt32();
            }
            if ( worldSerializationVersion >= WorldSerializationVersion._136_HydralMaxPlanets )
                this.HydralMaxPlanetsHeld = InputBuffer.ReadInt32();
            this.HasTOSFormed = InputBuffer.ReadBool();
            this.HasTOSDissolved = InputBuffer.ReadBool();
            if (worldSerializationVersion >= WorldSerializationVersion._139_NewSOGPLogic )
            {
                this.HasSOGPFormed = InputBuffer.ReadBool();
                this.HasSOGPDissolved = InputBuffer.ReadBool();
            }
            if ( worldSerializationVersion >= WorldSerializationVersion._141_Utopia )
            {
                this.HasUtopiaFormed = InputBuffer.ReadBool();
                this.HasUtopiaDissolved = InputBuffer.ReadBool();
            }
            this.PirateEmpireExists = InputBuffer.ReadBool();
            this.FirstPirateBaseFoundedInMonth = InputBuffer.ReadInt32();
            this.SecondsUntilNextBlackMarketSpawn = InputBuffer.ReadFloat();
            this.HiveQueenGlobalAssassinations = InputBuffer.ReadInt32();
            this.BleatNewsTickerXOffsetOfLeftmostItem = InputBuffer.ReadFloat();
            this.NumberOfEvuckCouncilDeaths = InputBuffer.ReadInt32();
            this.NumberOfEvuckCouncilAssassinations = InputBuffer.ReadInt32();
            if (worldSerializationVersion >= WorldSerializationVersion._132_BurlustWarlord )
                this.NumberOfPrimeWarlordsKilledByPlayerInDuels = InputBuffer.ReadInt32();
            else
                this.NumberOfPrimeWarlordsKilledByPlayerInDuels = 0;
            // Before _139 one int sat here. It is skipped so that _AndorRulingParty reads the
            // right value.
            if ( worldSerializationVersion < WorldSerializationVersion._139_NewSOGPLogic )
                InputBuffer.ReadInt32();
            this._AndorRulingParty = (AndorPartyType)InputBuffer.ReadInt32();
            this.NumberOfAssassinatedBoarineRegents = InputBuffer.ReadInt32();
            this.DeadBurlustWarlordsFactor = InputBuffer.ReadInt32();
            this.ConclusionType = (CampaignConclusionType)InputBuffer.ReadInt32();
            // Versions before _098 wrote a bool at this point. It is consumed and ignored.
            if (worldSerializationVersion < WorldSerializationVersion._098_Added_NextCombatSeed)
                InputBuffer.ReadBool();
            // Before _103 the stream holds a single int here, which is discarded. From _103 on,
            // two floats take its place: the pirate and Obscura growth values.
            if ( worldSerializationVersion < WorldSerializationVersion._103_Removed_CachedSolarEvents )
                InputBuffer.ReadInt32();
            else
            {
                this.PirateShipPowerGrowth = InputBuffer.ReadFloat();
                this.ObscuraPowerGrowth = InputBuffer.ReadFloat();
            }
            this.CurrentOverlay = (OverlayType)InputBuffer.ReadInt32();
            if ( worldSerializationVersion >= WorldSerializationVersion._039_Added_SetEnemyToRevengeMode )
                this.AllowHoveringOverArmadas = InputBuffer.ReadBool();
            if ( worldSerializationVersion >= WorldSerializationVersion._042_Added_GlobalClickToAttackArmadas)
                this.AllowClickToAttackArmadas = InputBuffer.ReadBool();
            this.HasPlayerOpenedBlackMarketMercScreen = InputBuffer.ReadBool();
            this.GravityModifier = InputBuffer.ReadInt32();
            // The contract block exists from _021. The two worker counts switch from int to float
            // at _105. A further int exists only for versions from _066 up to, but not including,
            // _074, and it is read and dropped.
            if ( worldSerializationVersion >= WorldSerializationVersion._021_Added_Contracts_Loans )
            {
                if ( worldSerializationVersion < WorldSerializationVersion._105_Removed_HasOptedIntoActionMode )
                {
                    this.PlayerContractedScientists = InputBuffer.ReadInt32();
                    this.PlayerContractedConstructionWorkers = InputBuffer.ReadInt32();
                }
                else
                {
                    this.PlayerContractedScientists = InputBuffer.ReadFloat();
                    this.PlayerContractedConstructionWorkers = InputBuffer.ReadFloat();
                }
                this.PlayerContractedSecurity = InputBuffer.ReadInt32();
                if (worldSerializationVersion >= WorldSerializationVersion._066_Added_Contract_Experts &&
                    worldSerializationVersion < WorldSerializationVersion._074_Removed_Contract_Experts )
                    InputBuffer.ReadInt32();
            }
            if ( worldSerializationVersion >= WorldSerializationVersion._073_HydralTechObscuraSignals )
            {
                this.MonthsUntilNextHydralTechSignal = InputBuffer.ReadInt32();
                this.RemainingHydralTechSignals = InputBuffer.ReadInt32();
            }
            if (worldSerializationVersion >= WorldSerializationVersion._138_SignalsRefreshWorld)
            {
                this.MonthsUntilNextHomeworldSignal = InputBuffer.ReadInt32();
                this.RemainingHomeworldSignals = InputBuffer.ReadInt32();
            }
            if ( worldSerializationVersion >= WorldSerializationVersion._086_PirateConvoySignals )
            {
                this.MonthsUntilNextPirateConvoySignal = InputBuffer.ReadInt32();
                this.RemainingPirateConvoySignals = InputBuffer.ReadInt32();
            }
            if ( worldSerializationVersion >= WorldSerializationVersion._092_PerCycle )
                this.LastGameSecondNewDayLogicWasRun = InputBuffer.ReadInt32();
            if ( worldSerializationVersion >= WorldSerializationVersion._119_BossRoleDispatches )
                this.PlayerBossesDirectlyKilled = InputBuffer.ReadInt32();
            if (worldSerializationVersion >= WorldSerializationVersion._120_PersistentNotes)
                this.PlayerNotes = InputBuffer.ReadString();
            if (worldSerializationVersion >= WorldSerializationVersion._135_ThoraxianHunter)
                this.RemainingMonthsUntilNextThoraxianHunterAttack = InputBuffer.ReadInt32();


            // The stored ints index the Lookup tables directly. An index that lands on a null
            // entry falls back below, to LowerNormal combat and Normal strategic difficulty.
            this.DifficultyCombat = CombatDifficultyTypeData.Lookup[InputBuffer.ReadInt32()];
            this.DifficultyStrategic = StrategicDifficultyTypeData.Lookup[InputBuffer.ReadInt32()];

            if (this.DifficultyCombat == null)
                this.DifficultyCombat = CombatDifficultyType.LowerNormal.GetData( );
            if (this.DifficultyStrategic == null)
                this.DifficultyStrategic = StrategicDifficultyType.Normal.GetData( );

            // Race states come next. The entry whose type is RaceType.None is the player's own
            // state: it goes to PlayerState and is kept out of Races.
            int count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
            {
                RaceState race = RaceState.DeserializeFrom( InputBuffer, IsFromTheNetwork, worldSerializationVersion );
                if ( race.TypeData.Type == RaceType.None )
                    this.PlayerState = race;
                else
                    this.Races.Add( race );
            }
            
            //old saves will have ship blueprints
            if (worldSerializationVersion < WorldSerializationVersion._103_Removed_CachedSolarEvents)
            {
                // Saves before _103 carry a list of old ship blueprints, each slot prefixed by a
                // bool saying whether it exists. Present designs are read to advance the buffer,
                // and the return value is not kept.
                count = InputBuffer.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    bool exists = InputBuffer.ReadBool();
                    if ( !exists ) continue;
                    ShipDesign.DeserializeFromOld( InputBuffer, IsFromTheNetwork, worldSerializationVersion );
                }
            }

            // Aliens are read before nodes and before the later ID lookups such as FindAlienByID,
            // which resolve against aliens read here.
            count = InputBuffer.ReadInt32();
            for (int i = 0; i < count; i++)
                this.AllAliensEver.Add(Alien.DeserializeFrom(InputBuffer, IsFromTheNetwork, worldSerializationVersion));
            count = InputBuffer.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                MetaMapNode node = MetaMapNode.DeserializeFrom( InputBuffer, IsFromTheNetwork, worldSerializationVersion );
                this.AddNode(node);
            }

            // For each race, actions attach to the state returned by race.GetData().State. The
            // lists come in order: civic actions; military actions from _095; special actions from
            // _121; and, before _048, an orbital list that is read and discarded.
            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
            {
                RaceType race = (RaceType)InputBuffer.ReadInt32();
                RaceState raceState = race.GetData().State;
                int count2 = InputBuffer.ReadInt32();
                for ( int j = 0; j < count2; j++ )
                    raceState.CurrentCivicActions.Add( RaceAction.DeserializeFrom( raceState, InputBuffer, IsFromTheNetwork, worldSerializationVersion ) );
                if ( worldSerializationVersion >= WorldSerializationVersion._095_Added_MilitaryActions )
                {
                    count2 = InputBuffer.ReadInt32();
                    for ( int j = 0; j < count2; j++ )
                        raceState.CurrentMilitaryActions.Add( RaceAction.DeserializeFrom( raceState, InputBuffer, IsFromTheNetwork, worldSerializationVersion ) );
                }
                if (worldSerializationVersion >= WorldSerializationVersion._121_SpecialActions)
                {
                    count2 = InputBuffer.ReadInt32();
                    for ( int j = 0; j < count2; j++ )
                        raceState.CurrentSpecialActions.Add( RaceAction.DeserializeFrom( raceState, InputBuffer, IsFromTheNetwork, worldSerializationVersion ) );
                }
                if ( worldSerializationVersion < WorldSerializationVersion._048_OldOrbitals )
                {
                    count2 = InputBuffer.ReadInt32(); //not used any longer - we used to have orbitals
                    for ( int j = 0; j < count2; j++ )
                        RaceAction.DeserializeFrom( raceState, InputBuffer, IsFromTheNetwork, worldSerializationVersion );
                }
            }

            // Player accounts are the one reader here that also receives the game version
            // (loadedVersion), not only the serialization version.
            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.AllPlayerAccounts.Add(PlayerAccount.DeserializeFrom(InputBuffer, worldSerializationVersion, IsFromTheNetwork, loadedVersion));


            this.MapRandomSeed = InputBuffer.ReadInt32();
            this.SolarMapRelativeSeconds = InputBuffer.ReadInt64();
            this.CampaignRealSecondsPlayed = InputBuffer.ReadInt64();

            // Conducts are always present. Expansions follow only from _102 on.
            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.EnabledConducts.Add((ConductType)InputBuffer.ReadInt32());
            if ( worldSerializationVersion >= WorldSerializationVersion._102_Completely_Blanked_Out_Reset_Old_Saves )
            {
                count = InputBuffer.ReadInt32();
                for (int i = 0; i < count; i++)
                    this.EnabledExpansions.Add((Expansion)InputBuffer.ReadInt32());
            }

            // Queued narrative pages are always present. The page log at 278 exists only from
            // _045.
            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                QueuedNarrativePages.Add( NarrativePage.DeserializeFrom( InputBuffer, IsFromTheNetwork, worldSerializationVersion ) );
            if (worldSerializationVersion >= WorldSerializationVersion._045_Added_NarrativePageLog)
            {
                count = InputBuffer.ReadInt32();
                for (int i = 0; i < count; i++)
                    NarrativePageLog.Add( NarrativePageGroupEntry.DeserializeFrom( InputBuffer, IsFromTheNetwork, worldSerializationVersion ) );
            }



            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                SidebarNotifications.Add( Notification.DeserializeFrom( InputBuffer, IsFromTheNetwork, worldSerializationVersion ) );
            // For saves before _047 there is no AllNotifications list. The sidebar notifications
            // just read are cleared as well, so such saves start with no notifications.
            if ( worldSerializationVersion >= WorldSerializationVersion._047_Added_AllNotifications ) //for very old saves from when we had some fast and loose notifications stuff went on
            {
                count = InputBuffer.ReadInt32();
                for ( int i = 0; i < count; i++ )
                    AllNotifications.Add( Notification.DeserializeFrom( InputBuffer, IsFromTheNetwork, worldSerializationVersion ) );
            }
            else
                SidebarNotifications.Clear();


            this.IsIronman = InputBuffer.ReadBool();
            this.AutosaveIronmanName = InputBuffer.ReadString();
            this.IsMultiplayer = InputBuffer.ReadBool();
            this.SimulationSpeedSetByPlayer = InputBuffer.ReadFloat();
            // The combat speed request did not exist before _061 and defaults to 1.
            if ( worldSerializationVersion >= WorldSerializationVersion._061_CombatSpeedAdjustment )
                this.CombatSpeedRequestedByPlayer = InputBuffer.ReadFloat();
            else
                this.CombatSpeedRequestedByPlayer = 1;


            // A leading bool marks whether a home fleet was written. When false, nothing follows,
            // and HomeFleet keeps its current value.
            if ( InputBuffer.ReadBool() )
                this.HomeFleet = PlayerShipMetaGameData.DeserializeFrom( InputBuffer, IsFromTheNetwork, worldSerializationVersion );

            // The result of CombatEncounter.DeserializeFrom is not assigned here. The next line
            // reads World.Instance.CurrentCombat, which depends on that call having set it.
            if ( InputBuffer.ReadBool() )
            {
                CombatEncounter.DeserializeFrom( InputBuffer, IsFromTheNetwork, worldSerializationVersion );
                World.Instance.CurrentCombat.PlayerShip.Side = World.Instance.CurrentCombat.GetPlayerSide();
            }

            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.PotentialPirateSpawnPoints.Add( ZenmevelPoint.Create( InputBuffer.ReadInt32(), InputBuffer.ReadInt32() ) );

            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.RacesPlayerHasMadeOfficialContactWith.Add( ((RaceType)InputBuffer.ReadInt32()) );
            this.PlayerRace = (RaceType)InputBuffer.ReadInt32();
            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.PirateBases.Add( PirateBaseData.DeserializeFrom( InputBuffer, IsFromTheNetwork, worldSerializationVersion ) );
            // The contract the player must fight is stored with its node ID first, and is
            // deserialized against that node. If the world already holds a contract with the same
            // primary key, that existing instance is used. Otherwise the loaded copy is added to
            // the node. If the node can't be found, PlayerMustFight_Contract stays null.
            if (InputBuffer.ReadBool())
            {
                int contractMapNodeID = InputBuffer.ReadInt32();
                MetaMapNode node = World.Instance.FindMetaMapNodeByID(contractMapNodeID);
                Contract loadedContract = Contract.DeserializeFrom(node, InputBuffer, IsFromTheNetwork, worldSerializationVersion);
                this.PlayerMustFight_Contract = World.Instance.FindContractByID(loadedContract.PrimaryKeyID);
                if (this.PlayerMustFight_Contract == null)
                {
                    if (node != null)
                    {
                        node.Contracts.Add(loadedContract);
                        this.PlayerMustFight_Contract = loadedContract;
                    }
                }
            }
            // A restored combat with no RelatedContract can't be resumed. Its textures are
            // unloaded, and both the combat and the must-fight contract are cleared. Note that a
            // combat can be dropped here even when a must-fight contract was found.
            if (World.Instance.CurrentCombat != null &&
                World.Instance.CurrentCombat.RelatedContract == null)
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Warning: was unable to recover combat state because the contract for the combat was not found in the savegame.  If the save was from version 0.703 or later, please report this to the developers and let them konw what kind of contract you were doing, etc.", Verbosity.Displayed);
                if (World.Instance.CurrentCombat != null)
                    World.Instance.CurrentCombat.UnloadTextures();
                World.Instance.CurrentCombat = null;
                this.PlayerMustFight_Contract = null;
            }
            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.EventSlotCooldowns.Add( InputBuffer.ReadInt32() );

            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.ResourcesPresentAtAll.Add( (PlanetRawResourceType)InputBuffer.ReadInt32() );

            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.TradeRoutes.Add( TradeRoute.DeserializeFrom( InputBuffer, IsFromTheNetwork, worldSerializationVersion ) );

            // In this and similar dictionary sections, the position i in the stream is the enum
            // value used as the key. The order of enum members must therefore match the order they
            // were written in.
            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.PlayerResourceCargo[(PlanetRawResourceType)i] = InputBuffer.ReadInt32();

            // Only techs that are listed are set to true. Techs not listed keep whatever value
            // PlayerTechs already held.
            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
            {
                TechType tech = (TechType)InputBuffer.ReadInt32();
                this.PlayerTechs[tech] = true;
            }

            // Walks tech values from None up to 251 and syncs the static TechTypeData collections
            // with this save. A hidden tech the player owns is revealed and removed from
            // HiddenTechs. A hidden tech the player lacks is added to HiddenTechs once, and
            // removed from every per-game-mode sorted list and from AbsolutelyAll.
            for ( TechType tech = TechType.None; (int)tech < 252; tech++ )
            {
                if ( tech.GetData().HiddenUntilUnlocked )
                {
                    if ( this.PlayerTechs[tech] )
                    {
                        TechTypeData.RevealHiddenTech( tech );
                        TechTypeData.HiddenTechs.Remove( tech.GetData() );
                    }
                    else
                    {
                        if ( !TechTypeData.HiddenTechs.Contains( tech.GetData() ) )
                        {
                            TechTypeData.HiddenTechs.Add( tech.GetData() );
                        }
                        for ( int modeCycles = 0; modeCycles < TechTypeData.SortedByGameMode.Length; modeCycles++ )
                        {
                            TechTypeData.SortedByGameMode[modeCycles].Remove( tech.GetData() );
                        }
                        TechTypeData.AbsolutelyAll.Remove(tech.GetData( ) );
                    }
                }
            }

            // Three bleat lists follow: all bleats, the scroll queue and the news ticker. Each is
            // a count followed by RacialBleat entries cast to IBleat.
            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.AllBleatsEver.Add( (IBleat)RacialBleat.DeserializeFrom( InputBuffer, IsFromTheNetwork, worldSerializationVersion ) );

            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.BleatScrollQueue.Add( (IBleat)RacialBleat.DeserializeFrom( InputBuffer, IsFromTheNetwork, worldSerializationVersion ) );

            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.BleatNewsTicker.Add( (IBleat)RacialBleat.DeserializeFrom( InputBuffer, IsFromTheNetwork, worldSerializationVersion ) );

            // The speaker, council members and party speakers are stored as alien IDs, and are
            // resolved with FindAlienByID against the aliens read earlier.
            this.SkylaxianSpeakerForTheSenate = World.Instance.FindAlienByID(InputBuffer.ReadInt32());

            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.EvuckCouncilMembers.Add(World.Instance.FindAlienByID(InputBuffer.ReadInt32()));

            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.PlayerBribeItems[((BribeType)i)] = InputBuffer.ReadInt32();
            // Saves before _030 hold a list of strings that no longer has any use. Each string is
            // read only to skip it.
            if ( worldSerializationVersion < WorldSerializationVersion._030_Alien_UA_Morphing )
            {
                count = InputBuffer.ReadInt32(); //not used anymore, we now use the ability code; ugh
                for ( int i = 0; i < count; i++ )
                    InputBuffer.ReadString();
            }

            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.AndorPartySpeakers.Add(World.Instance.FindAlienByID(InputBuffer.ReadInt32()));

            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.AndorParliament[((AndorPartyType)i)] = InputBuffer.ReadInt32();

            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.PlayerEvidenceItems[(EvidenceType)i] = InputBuffer.ReadInt32();
            // Two string lists from versions before _044 are skipped the same way, one string at a
            // time.
            if ( worldSerializationVersion < WorldSerializationVersion._044_Added_CachedDeclaredSubplots )
            {
                count = InputBuffer.ReadInt32(); //not used anymore
                for ( int i = 0; i < count; i++ )
                    InputBuffer.ReadString();
                count = InputBuffer.ReadInt32(); //not used anymore
                for ( int i = 0; i < count; i++ )
                    InputBuffer.ReadString();
            }


            // For each graph display type, the points are appended to the list already held in
            // HistoricalPlayerShipsData, so every key up to count must already be present in that
            // dictionary. The pirate section at 460 works the same way.
            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
            {
                FleetGraphWindowDisplayType key = (FleetGraphWindowDisplayType)i;
                List<HistoricalDataPoint> list = HistoricalPlayerShipsData[key];
                int countHistoric = InputBuffer.ReadInt32();
                for ( int j = 0; j < countHistoric; j++ )
                    list.Add( HistoricalDataPoint.DeserializeFrom( InputBuffer, IsFromTheNetwork, worldSerializationVersion ) );
            }
            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
            {
                FleetGraphWindowDisplayType key = (FleetGraphWindowDisplayType)i;
                List<HistoricalDataPoint> list = HistoricalPirateShipsData[key];
                int countHistoric = InputBuffer.ReadInt32();
                for ( int j = 0; j < countHistoric; j++ )
                    list.Add( HistoricalDataPoint.DeserializeFrom( InputBuffer, IsFromTheNetwork, worldSerializationVersion ) );
            }
            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.OtherPlayerShips.Add((ShipType)InputBuffer.ReadInt32());

            //0.44 and later don't need this
            if ( worldSerializationVersion < WorldSerializationVersion._044_Added_CachedDeclaredSubplots )
            {
                count = InputBuffer.ReadInt32(); //no longer needed
                for (int i = 0; i < count; i++)
                    InputBuffer.ReadInt32();
            }
            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.PlayerUnlockedSpecialAbilities.Add((ShipSystemType)InputBuffer.ReadInt32());
            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                this.HasPlayerOpenedContractsScreen[((ContractDivision)i)] = InputBuffer.ReadBool();
            
            // Partial tech dispatch progress exists from _016. The key is the stream position as a
            // TechType. Values were ints before _105 and are converted to float.
            if ( worldSerializationVersion >= WorldSerializationVersion._016_DispatchesTweakedAndPartialDispatches )
            {
                count = InputBuffer.ReadInt32();
                for ( int i = 0; i < count; i++ )
                    if ( worldSerializationVersion < WorldSerializationVersion._105_Removed_HasOptedIntoActionMode )
                        PartialTechDispatchProgress[(TechType)i] = (float)InputBuffer.ReadInt32();
                    else
                        PartialTechDispatchProgress[(TechType)i] = InputBuffer.ReadFloat();
            }

            // Log book pages are in the stream from _031. Pages from versions _031 up to _040 are
            // still read to stay aligned, but are not kept.
            if ( worldSerializationVersion >= WorldSerializationVersion._031_JournalSerializationFixed )
            {
                count = InputBuffer.ReadInt32();
                for ( int i = 0; i < count; i++ )
                {
                    LogBookPage entry = LogBookPage.DeserializeFrom( InputBuffer, IsFromTheNetwork, worldSerializationVersion );
                    if ( worldSerializationVersion >= WorldSerializationVersion._040_JournalCanBeUpdated )
                        this.LogBookPages.Add( entry );
                }
            }

            // From _044 the three mechanics arrays are filled by index. Older saves have none of
            // them, and instead get the AllGameMechanicsOnFromStart conduct, added only if it
            // isn't already enabled.
            if ( worldSerializationVersion >= WorldSerializationVersion._044_Added_CachedDeclaredSubplots )
            {
                count = InputBuffer.ReadInt32();
                for ( int i = 0; i < count; i++ )
                    Mechanics_CombatWins[i] = InputBuffer.ReadInt32();
                count = InputBuffer.ReadInt32();
                for ( int i = 0; i < count; i++ )
                    Mechanics_ContractsDone[i] = InputBuffer.ReadInt32();
                count = InputBuffer.ReadInt32();
                for ( int i = 0; i < count; i++ )
                    Mechanics_Enabled[i] = InputBuffer.ReadBool( );
            }
            else
            {
                if ( !this.EnabledConducts.Contains( ConductType.AllGameMechanicsOnFromStart ) )
                    this.EnabledConducts.Add( ConductType.AllGameMechanicsOnFromStart );
            }

            // The tutorial data exists from _049: explained types, then one float per index for
            // the solar month it was explained in.
            if ( worldSerializationVersion >= WorldSerializationVersion._049_Tutorialization )
            {
                count = InputBuffer.ReadInt32();
                for ( int i = 0; i < count; i++ )
                    AlreadyExplained.Add( (ExplanationType)InputBuffer.ReadInt32() );
                count = InputBuffer.ReadInt32();
                for (int i = 0; i < count; i++)
                    this.ExplanationTypes_SolarMonthExplained[i] = InputBuffer.ReadFloat( );
            }
            if ( worldSerializationVersion >= WorldSerializationVersion._054_Quests )
            {
                count = InputBuffer.ReadInt32();
                for (int i = 0; i < count; i++)
                    Quests_TimeRemainingUntilCanBeTakenAgain_AtAll[i] = InputBuffer.ReadFloat();


                // Per-client-race quest cooldowns exist from _093. A count of zero leaves that
                // race's entry untouched. A null entry is given a new array of 9 floats before
                // filling.
                if ( worldSerializationVersion >= WorldSerializationVersion._093_FinalNeedBasedQuests )
                {
                    count = InputBuffer.ReadInt32();
                    for ( int i = 0; i < count; i++ )
                    {
                        int count2 = InputBuffer.ReadInt32();
                        if ( count2 > 0 )
                        {
                            float[] floats = Quests_TimeRemainingUntilCanBeTakenAgain_ForClientRace[i];
                            if ( floats == null )
                                floats = Quests_TimeRemainingUntilCanBeTakenAgain_ForClientRace[i] = new float[9];
                            for ( int j = 0; j < count2; j++ )
                                floats[j] = InputBuffer.ReadFloat(  );
                        }
                    }
                }
                count = InputBuffer.ReadInt32();
                for (int i = 0; i < count; i++)
                    CurrentQuests.Add( Quest.DeserializeFrom( InputBuffer, IsFromTheNetwork, worldSerializationVersion ) );
            }

            // The two combat-practice lists, quantities and ship types, were written from _113 and
            // are read in that order.
            if ( worldSerializationVersion >= WorldSerializationVersion._113_CombatPractice)
            {
                count = InputBuffer.ReadInt32(  );
                for ( int i = 0; i < count; i++ )
                    LastCombatPracticeQuantities.Add( InputBuffer.ReadInt32(  ) );

                count = InputBuffer.ReadInt32(  );
                for ( int i = 0; i < count; i++ )
                    LastCombatPracticeShipTypes.Add( (ShipType)InputBuffer.ReadInt32( ) );
            }
            if ( worldSerializationVersion >= WorldSerializationVersion._079_Added_Statistics )
            {
                // Statistics are stored as one text block. It is split on '\n' and any trailing
                // '\r' is trimmed, so "a\r\nb" and "a\nb" both give the lines "a" and "b" for
                // StatisticSet.ReadFromStringArray.
                string statisticsText = InputBuffer.ReadString();
                string[] lines = statisticsText.Split( '\n' );
                for ( int i = 0; i < lines.Length; i++ )
                {
                    if ( lines[i].EndsWith( "\r" ) )
                        lines[i] = lines[i].Substring( 0, lines[i].Length - 1 );
                }
                int lineIndex = 0;
                this.InGameStatistics = StatisticSet.ReadFromStringArray( lines, ref lineIndex, StatisticsSetType.PerWorld );
            }

            if (this.CurrentCombat == null)
            {
                this.SimulationSpeedSetByPlayer = 0; //failsafes so we don't walk outside of combat at full speed
            }

            //edge cases where these may be null
            for ( int i = 0; i < AllMetaMapNodes.Count; i++ )
                AllMetaMapNodes[i].AssignNameIfHasNone();


            // Callers pass this version on to UpgradeOldWorlds and
            // PerformPostWorldDeserializationRepair, so the version survives the remap made near
            // the top.
            return worldSerializationVersion;
        }
        /// <summary>
        /// A per-session opt-out takes priority. Only when it is false is the persistent setting in
        /// Game.Instance.GameSettings consulted. Both arrays are indexed by the enum's int value.
        /// </summary>
        public bool GetOptOut( OptOutType optOutType )
        {
            if ( ThisSessionOptOutStatuses[(int)optOutType] )
                return true;
            return Game.Instance.GameSettings.OptOutStatuses[(int)optOutType];
        }

        /// <summary>
        /// Recomputes values derived from the loaded races: hull and shield multipliers, and
        /// per-cycle data for each entry in Races. It then recomputes multipliers for the player's
        /// None-type state, which is absent from Races, and finally the under-attack values.
        /// LoadWorldFromDisk runs this right after deserialization and before UpgradeOldWorlds.
        /// </summary>
        public void PerformPostWorldDeserializationDataPatchup()
        {
            for ( int i = 0; i < Races.Count; i++ )
            {
                this.Races[i].RecalculateHullAndShieldMultipliers( false );
                this.Races[i].RecalculatePreCyclePerCycleStuff(  );
            }
            RaceType.None.GetData().State.RecalculateHullAndShieldMultipliers( false );
            Instance.UpdateAllCurrentlyUnderAttackValues();
        }
        /// <summary>
        /// Runs last during load and corrects state that older saves can hold. The checks are: a
        /// missing federation flag, a background image that needs loading, tech sharing in the
        /// Betrayal mode, and a combat whose ships lack designs.
        /// </summary>
        private void PerformPostWorldDeserializationRepair( WorldSerializationVersion LoadedWorldSerializationVersion )
        {
            //See if there's any federation races that aren't actually a federation race
            //If so, set the bool - needed to fix saves from the 0.68x era
            bool foundAnyFed = false;
            // A race counts only if its alliance is Federation and GetIsStillAlive(true) returns
            // true. One such race is enough to set the flag.
            DoForRacesMeeting( null, delegate( RaceState race )
            {
                if ( race.CurrentAlliance != AllianceType.Federation ) return;
                if (!race.GetIsStillAlive(  true ))
                    return;
                foundAnyFed = true;
            } );

            // The flag is only ever switched on here, never cleared.
            if ( foundAnyFed ) HasFederationFormed = true;

            //handle screwies with stars displaying
            GameImage image = Instance.SolarMapBackground.GetData( ).Image;
            // The background type's Image can be null, and in that case no load check is made.
            if ( image != null )
                image.CheckIfNeedsToLoad();

            // For the Betrayal_EXP1 mode, all techs are shared mutually between the player race's
            // state and the player.
            if ( Instance.GameMode == GameModeType.Betrayal_EXP1 )
            {
                //this is the mode they are playing, which means the tech mechanics were different when this game was being played
                //So we will need to flood all alien tech knowledge to make the player happy
                Instance.PlayerRace.GetData( ).State.MutuallyShareAllTechsWithPlayer();
            }

            // If any ship in the restored combat has a null Design, the whole combat is dropped
            // and the local combat UI data is cleared.
            if ( this.CurrentCombat != null )
            {
                bool isBadCombat = false;
                this.CurrentCombat.DoForShips( delegate( Ship S )
                {
                    //if the design of a ship from an older save is not serialize-able for some reason, the combat can't be used
                    if ( S.Design == null )
                        isBadCombat = true;
                } );
                if ( isBadCombat )
                {
                    Instance.CurrentCombat = null;
                    Instance.ClearAllLocalCombatUIData( false );
                }
            }
        }

        /// <summary>
        /// Writes the world to Save/&lt;SaveName&gt;.save. A multiplayer client returns at once
        /// without writing. Failures are logged and reported as a local message, not thrown.
        /// </summary>
        public void SaveWorldToDisk( string SaveName )
        {
            if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient ) return; //no saving as the client!

            //even on really beefy computers, sometimes this needed to be called when opening a save, which takes forever to save, too...
            if ( GC.GetTotalMemory( false ) > 419430400 )
                GC.Collect();
            // The Save folder is created on demand under Configuration.CurrentDirectory. The same
            // path is built again in LoadWorldFromDisk.
            string directory = Configuration.CurrentDirectory + "Save/";
            if ( !Directory.Exists( directory ) )
                Directory.CreateDirectory( directory );

            // Serialization happens in full before any file is touched, so an exception here
            // leaves the existing save and backup as they were.
            ZenmevelSerializationBuffer b = new ZenmevelSerializationBuffer();
            this.SerializeWorldMetadataTo( b, false );
            
            bool hadExisting = false;
            string backupPath = "";
            string path = directory + SaveName + ".save";
            // Any existing save is first copied over the previous .bak. If that copy fails, the
            // method returns before deleting anything, so the old save survives.
            if ( File.Exists( path ) )
            {
                hadExisting = true;
                backupPath = directory + SaveName + ".bak";
                try
                {
                    File.Copy( path, backupPath, true );
                }
                catch ( Exception e )
                {
                    backupPath = "";
                    ZenmevelDebugging.ZenmevelDebugLog( e );
                    ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "CouldNotCreateBackup" ), ColorMath.LightRed );
                    return;
                }
                // The old file is deleted so that AppendTextToFile starts a new file instead of
                // adding text after the previous save.
                File.Delete( path );
            }

            try
            {
                // The whole serialized text is GZip-compressed by Compressor, and the result is
                // written as text.
                Configuration.AppendTextToFile( path, Compressor.CompressStringGZip( b.ToString( ), true ) );
            }
            catch ( Exception e )
            {
                bool isInNoHopeState = !hadExisting;
                if ( hadExisting && backupPath != "" )
                {
                    try
                    {
                        // When the write fails and a backup was made, the backup is copied back
                        // over the save path. Any error from this copy is swallowed.
                        File.Copy( backupPath, path, true );
                        isInNoHopeState = true;
                    }
                    catch { } //no biggy, probably HDD stuffs
                }
                ZenmevelDebugging.ZenmevelDebugLog( e );
                ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( isInNoHopeState ? "CouldNotSave" : "CouldNotSave_DeletedExistingAndCouldNotRecoverBackup" ), ColorMath.LightRed );
                return;
            }
        }
        /// <summary>
        /// Returns false, leaving the current game in place, when the Save folder or the named file
        /// is missing. Past those checks the current game is cleared first, so a later false from a
        /// rejected version leaves no game loaded.
        /// </summary>
        public bool LoadWorldFromDisk( string SaveName )
        {
            string directory = Configuration.CurrentDirectory + "Save/";
            if ( !Directory.Exists( directory ) ) return false;
            string path = directory + SaveName + ".save";
            if ( !File.Exists( path ) ) return false;

            //This happens at the precise opposite time from the app initialize...
            Game.Instance.ClearAllTraceOfExistingGame( );

            string saveText = File.ReadAllText( path );
            try
            {
                // If decompression throws, the empty catch keeps the text exactly as read from
                // disk and passes it to the buffer.
                saveText = Compressor.DecompressStringGZip( saveText, true );
            }
            catch { }

            ZenmevelDeserializationBuffer b = ZenmevelDeserializationBuffer.Create( saveText );

            // None signals a rejected version. A popup has already been shown, and the patchup,
            // upgrade and repair steps are skipped.
            WorldSerializationVersion loadedVersion = this.DeserializeWorldMetadataFrom( b, false );
            if ( loadedVersion == WorldSerializationVersion.None ) return false;
            this.PerformPostWorldDeserializationDataPatchup();

            //Upgrade old worlds to the new deal
            this.UpgradeOldWorlds( loadedVersion );
            this.PerformPostWorldDeserializationRepair( loadedVersion );

            // For an ironman game, the autosave name is pointed at the name the save was just
            // loaded from.
            if ( World.Instance.IsIronman )
                World.Instance.AutosaveIronmanName = SaveName;
            return true;
        }
    }
