using System;
using System.Collections.Generic;

public partial class World
{
    private sealed partial class ThoraxianEligibilityCounter
    {
        public bool thoraxiansFound;
        public int numberOfEligiblePlanets;
        public int numberOfDistinctRaces;
    }

    #region Clearing
    /// <summary>
    /// Puts the singleton back into the state of a world with no game in it: every list is emptied
    /// and every value gets its initializer default, so GenerateNewGame or
    /// DeserializeWorldMetadataFrom can fill it from scratch. The session opt-outs are kept.
    /// </summary>
    public void ClearAllState()
    {
        if ( this.CurrentCombat != null )
            this.CurrentCombat.UnloadTextures();
        this.CurrentCombat = null;
        this.ClearAllLocalCombatUIData( true );

        this.PlayerRace = RaceType.None;
        this.DifficultyStrategic = null;
        this.DifficultyCombat = null;
        this.GravityModifier = 800;
        this.MapRandomSeed = 0;
        this.SolarMapRelativeSeconds = 0;
        this.SolarMapRelativeSecondPartial = 0;
        this.CampaignRealSecondsPlayed = 0;
        this.CampaignRealSecondPartial = 0;
        this.NextCombatSeed = Configuration.PermanentRandom.Next();

        this.PotentialPirateSpawnPoints.Clear();
        this.RacesPlayerHasMadeOfficialContactWith.Clear();
        this.Races.Clear();
        this.PlayerState = null;
        this.SecondsUntilNextBlackMarketSpawn = -1;
        this.PirateBases.Clear();
        this.EventSlotCooldowns.Clear();
        this.TradeRoutes.Clear();
        this.ResourcesPresentAtAll.Clear();
        for ( PlanetRawResourceType resource = PlanetRawResourceType.None; resource < PlanetRawResourceType.Length; resource++ )
            this.PlayerResourceCargo[resource] = 0;
        for ( TechType tech = TechType.None; tech < TechType.Length; tech++ )
        {
            this.PlayerTechs[tech] = false;
            this.PartialTechDispatchProgress[tech] = 0;
        }

        this.AllAliensEver.Clear();
        this.AllBleatsEver.Clear();
        this.BleatScrollQueue.Clear();
        this.BleatNewsTicker.Clear();
        this.BleatNewsTickerXOffsetOfLeftmostItem = 0f;
        this.SkylaxianSpeakerForTheSenate = null;
        this.EvuckCouncilMembers.Clear();
        this.NumberOfEvuckCouncilDeaths = 0;
        this.NumberOfEvuckCouncilAssassinations = 0;
        for ( BribeType bribe = BribeType.None; bribe < BribeType.Length; bribe++ )
            this.PlayerBribeItems[bribe] = 0;
        this.AndorPartySpeakers.Clear();
        for ( AndorPartyType party = AndorPartyType.None; party < AndorPartyType.Length; party++ )
            this.AndorParliament[party] = 0;
        this._AndorRulingParty = AndorPartyType.None;
        this.NumberOfAssassinatedBoarineRegents = 0;
        for ( EvidenceType evidence = EvidenceType.None; evidence < EvidenceType.Length; evidence++ )
            this.PlayerEvidenceItems[evidence] = 0;
        this.DeadBurlustWarlordsFactor = 0;
        this.NumberOfPrimeWarlordsKilledByPlayerInDuels = 0;

        // The graph lists made by the constructor are kept and only emptied.
        for ( FleetGraphWindowDisplayType fgwdt = FleetGraphWindowDisplayType.EffectivePower; fgwdt < FleetGraphWindowDisplayType.Length; fgwdt++ )
        {
            this.HistoricalPlayerShipsData[fgwdt].Clear();
            this.HistoricalPirateShipsData[fgwdt].Clear();
        }
        this.PirateShipPowerGrowth = 0;
        this.ObscuraPowerGrowth = 0;
        this.OtherPlayerShips.Clear();
        this.CombatSpeedRequestedByPlayer = 1f;
        this.SimulationSpeedSetByPlayer = 1f;
        this._Credit = 0;
        this.ConclusionType = CampaignConclusionType.None;
        this.CurrentOverlay = default( OverlayType );
        this.HasPlayerOpenedBlackMarketMercScreen = false;
        this.PlayerContractedScientists = 0;
        this.PlayerContractedConstructionWorkers = 0;
        this.PlayerContractedSecurity = 0;
        this.PlayerBossesDirectlyKilled = 0;
        this.MetaMapType = MetaMapType.Default;
        this.SolarMapBackground = SolarMapBackgroundType.Standard;
        this.GameMode = GameModeType.Standard;
        this.UniqueGameIdentifier = "";
        this.SolarMonths = 0;
        this.RemainingMonthsToSuperFastForwardAfterContract = 0;
        this.RemainingMonthsUntilNextAFAAttack = 0;
        this.MonthsUntilNextHydralTechSignal = 0;
        this.MonthsUntilNextHomeworldSignal = 0;
        this.RemainingHydralTechSignals = 0;
        this.RemainingHomeworldSignals = 0;
        this.RemainingMonthsUntilNextAssassinAttack = 0;
        this.RemainingMonthsUntilNextAssassinsFromHostileInfluenceAttack = 0;
        this.RemainingMonthsUntilNextThoraxianHunterAttack = 0;
        this.MonthsUntilNextPirateConvoySignal = 0;
        this.RemainingPirateConvoySignals = 0;
        this.PlayerMustFight_Contract = null;
        this.PlayerUnlockedSpecialAbilities.Clear();

        this.GlobalLastPlayerPrimaryKeyID = -1;
        this.GlobalLastMetaMapNodePrimaryKeyID = -1;
        this.GlobalLastShipPrimaryKeyID = -1;
        this.GlobalLastContractPrimaryKeyID = -1;
        this.GlobalLastLoanPrimaryKeyID = -1;
        this.GlobalLastAlienPrimaryKeyID = -1;

        this.AllowHoveringOverArmadas = true;
        this.AllowClickToAttackArmadas = false;
        for ( ContractDivision division = ContractDivision.None; division < ContractDivision.Length; division++ )
            this.HasPlayerOpenedContractsScreen[division] = false;

        this.HasFederationFormed = false;
        this.HasSolarAxisPactFormed = false;
        this.HasSolarAxisPactDissolved = false;
        this.HasTOSFormed = false;
        this.HasTOSDissolved = false;
        this.HasSOGPFormed = false;
        this.HasSOGPDissolved = false;
        this.HasUtopiaFormed = false;
        this.HasUtopiaDissolved = false;
        this.HasUISFormed = false;
        this.HasUISDissovled = false;
        this.HasThoraxianProtectorateFormed = false;
        this.HasThoraxianProtectorateDissolved = false;
        this.HaveObscuraCapturedPlanet = false;
        this.ObscuraMultiplier = 0;
        this.ObscuraMaxPlanetsHeld = 0;
        this.HydralMaxPlanetsHeld = 0;
        this.PirateEmpireExists = false;
        this.FirstPirateBaseFoundedInMonth = 0;
        this.HiveQueenGlobalAssassinations = 0;

        this.InGameStatistics = new StatisticSet( StatisticsSetType.PerWorld );
        this.PlayerNotes = "";
        this.IsIronman = false;
        this.AutosaveIronmanName = "IronmanSave";
        this.LogBookPages.Clear();
        this.IsMultiplayer = false;

        Array.Clear( this.Mechanics_CombatWins, 0, this.Mechanics_CombatWins.Length );
        Array.Clear( this.Mechanics_ContractsDone, 0, this.Mechanics_ContractsDone.Length );
        Array.Clear( this.Mechanics_Enabled, 0, this.Mechanics_Enabled.Length );
        this.EnabledConducts.Clear();
        this.EnabledExpansions.Clear();
        this.AlreadyExplained.Clear();
        Array.Clear( this.ExplanationTypes_SolarMonthExplained, 0, this.ExplanationTypes_SolarMonthExplained.Length );
        Array.Clear( this.Quests_TimeRemainingUntilCanBeTakenAgain_AtAll, 0, this.Quests_TimeRemainingUntilCanBeTakenAgain_AtAll.Length );
        // The per-race rows are made on first use, so they go back to null.
        Array.Clear( this.Quests_TimeRemainingUntilCanBeTakenAgain_ForClientRace, 0, this.Quests_TimeRemainingUntilCanBeTakenAgain_ForClientRace.Length );
        this.CurrentQuests.Clear();
        this.QueuedNarrativePages.Clear();
        this.NarrativePageLog.Clear();
        this.StartedPlayingAt = DateTime.MinValue;

        this.AllPlayerAccounts.Clear();
        this.HomeFleet = null;
        for ( ShipType ship = ShipType.None; ship < ShipType.Length; ship++ )
            this.PlayerDesigns_DoNotDirectlyReference[ship] = null;
        this.LastCombatPracticeQuantities.Clear();
        this.LastCombatPracticeShipTypes.Clear();
        this.SidebarNotifications.Clear();
        this.AllNotifications.Clear();
        this.NotificationQueueChangedSinceLastDraw = true;

        this.AllMetaMapNodes.Clear();
        this.AllPlanets.Clear();
        this.PauseAfterAnimationOfPlayerMovement = false;
        this.AnimatingMetamapMovement_Origin = ZenmevelPoint.Zero;
        this.AnimatingMetamapMovement_Target = ZenmevelPoint.Zero;
        this.AnimatingMetamapMovement_DistanceRemaining = 0;
        this.OrdersChangeRound = 0;
        this.OrdersChangedThisRound = 0;
        this.IsCurrentlyInNonPrimarySimStep = false;
        this.DoHandlingOfPrimarySimPerTurnStuff = false;
        this.LastGameSecondNewDayLogicWasRun = 0;
        this.ScienceMultiplierParts = "";
        this.ManufacturingMultiplierParts = "";
    }

    /// <summary>
    /// Drops what this machine shows of a combat: the ship selection, floating texts and debris.
    /// The three effect lists also hold solar map particles, so they are emptied only when
    /// AlsoClearSolarMapEffects is set.
    /// </summary>
    public void ClearAllLocalCombatUIData( bool AlsoClearSolarMapEffects )
    {
        Game.Instance.SelectedShipIDs.Clear();
        Game.Instance.NonSimFloatingTexts.Clear();
        Game.Instance.NonSimDebris.Clear();
        Game.Instance.NonSimPointsLoggedRecently.Clear();
        if ( AlsoClearSolarMapEffects )
        {
            Game.Instance.NonSimEffectsBackground.Clear();
            Game.Instance.NonSimEffectsPreCentral.Clear();
            Game.Instance.NonSimEffectsPreForeground.Clear();
        }
    }

    /// <summary>
    /// A world counts as loaded once it holds races, which GenerateNewGame and the loader both add.
    /// </summary>
    public bool GetIsLoaded()
    {
        return this.Races.Count > 0;
    }
    #endregion

    #region Lookups by ID
    public MetaMapNode FindMetaMapNodeByID( int PrimaryKeyID )
    {
        if ( PrimaryKeyID < 0 )
            return null;
        for ( int i = 0; i < this.AllMetaMapNodes.Count; i++ )
        {
            if ( this.AllMetaMapNodes[i].PrimaryKeyID == PrimaryKeyID )
                return this.AllMetaMapNodes[i];
        }
        return null;
    }

    public Alien FindAlienByID( int PrimaryKeyID )
    {
        if ( PrimaryKeyID < 0 )
            return null;
        for ( int i = 0; i < this.AllAliensEver.Count; i++ )
        {
            if ( this.AllAliensEver[i].PrimaryKeyID == PrimaryKeyID )
                return this.AllAliensEver[i];
        }
        return null;
    }

    /// <summary>
    /// Accounts are known by their username, which is the profile name the player logs in with.
    /// </summary>
    public PlayerAccount FindPlayerAccountByCustomerIDAndUsername( string Username )
    {
        for ( int i = 0; i < this.AllPlayerAccounts.Count; i++ )
        {
            if ( this.AllPlayerAccounts[i].Username == Username )
                return this.AllPlayerAccounts[i];
        }
        return null;
    }

    public PlayerAccount GetPlayerAccountByPrimaryID( int PlayerPrimaryKeyID )
    {
        for ( int i = 0; i < this.AllPlayerAccounts.Count; i++ )
        {
            if ( this.AllPlayerAccounts[i].PlayerPrimaryKeyID == PlayerPrimaryKeyID )
                return this.AllPlayerAccounts[i];
        }
        return null;
    }

    /// <summary>
    /// -1 is the index of no connection, so it never matches.
    /// </summary>
    public PlayerAccount GetPlayerAccountByConnectionIndex( int ConnectionIndex )
    {
        if ( ConnectionIndex < 0 )
            return null;
        for ( int i = 0; i < this.AllPlayerAccounts.Count; i++ )
        {
            if ( this.AllPlayerAccounts[i].CurrentConnectionIndex == ConnectionIndex )
                return this.AllPlayerAccounts[i];
        }
        return null;
    }

    public PlayerAccount GetPlayerAccountBySlotOnServer( int SlotOnServer )
    {
        if ( SlotOnServer < 0 )
            return null;
        for ( int i = 0; i < this.AllPlayerAccounts.Count; i++ )
        {
            if ( this.AllPlayerAccounts[i].SlotOnServer == SlotOnServer )
                return this.AllPlayerAccounts[i];
        }
        return null;
    }
    #endregion

    #region Primary keys
    /// <summary>
    /// Each counter holds the last key handed out (or loaded), starting at -1, so the first key is
    /// 0.
    /// </summary>
    public int GetNextPlayerPrimaryKeyID()
    {
        return ++this.GlobalLastPlayerPrimaryKeyID;
    }

    public int GetNextMetaMapNodePrimaryKeyID()
    {
        return ++this.GlobalLastMetaMapNodePrimaryKeyID;
    }

    public int GetNextShipPrimaryKeyID()
    {
        return ++this.GlobalLastShipPrimaryKeyID;
    }

    public int GetNextContractPrimaryKeyID()
    {
        return ++this.GlobalLastContractPrimaryKeyID;
    }

    public int GetNextAlienPrimaryKeyID()
    {
        return ++this.GlobalLastAlienPrimaryKeyID;
    }
    #endregion

    #region Races and bleats
    /// <summary>
    /// In Betrayal the player's own race stands in for the Hydral; in other modes no race does.
    /// </summary>
    public RaceType HydralRace
    {
        get
        {
            if ( this.GameMode != GameModeType.Betrayal_EXP1 )
                return RaceType.None;
            return this.PlayerRace;
        }
    }

    /// <summary>
    /// The largest combat power of any race armada on the map; 0 when there is none.
    /// </summary>
    public float MaxFleetStrength
    {
        get
        {
            int strongest = 0;
            for ( int i = 0; i < this.Races.Count; i++ )
            {
                this.Races[i].DoForArmadas( delegate( Armada Fleet )
                {
                    if ( Fleet.CombatPower > strongest )
                        strongest = Fleet.CombatPower;
                } );
            }
            return strongest;
        }
    }

    /// <summary>
    /// A living alien of Race speaks for it, one based at Node when there is such. A race with no
    /// living alien gets a new one at Node.
    /// </summary>
    public Alien GetBleaterFor( RaceType Race, MetaMapNode Node )
    {
        tempStatic_GetBleaterFor.Clear();
        if ( Node != null )
        {
            for ( int i = 0; i < this.AllAliensEver.Count; i++ )
            {
                Alien alien = this.AllAliensEver[i];
                if ( alien.Race == Race && !alien.IsDead && alien.ParentNodeID == Node.PrimaryKeyID )
                    tempStatic_GetBleaterFor.Add( alien );
            }
        }
        if ( tempStatic_GetBleaterFor.Count == 0 )
        {
            for ( int i = 0; i < this.AllAliensEver.Count; i++ )
            {
                Alien alien = this.AllAliensEver[i];
                if ( alien.Race == Race && !alien.IsDead )
                    tempStatic_GetBleaterFor.Add( alien );
            }
        }
        if ( tempStatic_GetBleaterFor.Count == 0 )
            return Alien.CreateNewOnServerOnly( Race, Node );
        return tempStatic_GetBleaterFor[Configuration.PermanentRandom.Next( 0, tempStatic_GetBleaterFor.Count )];
    }
    #endregion

    #region Home fleet
    /// <summary>
    /// The home fleet is an HQ node, so it jumps to Destination at once. With AnimateMovement an
    /// armada icon then travels the path on the solar map, and PauseAfterAnimation pauses the game
    /// when it arrives. CenterViewOnFleet moves the view to the fleet's new place.
    /// </summary>
    public void MoveHomeFleet( MetaMapNode Destination, bool PauseAfterAnimation, bool AnimateMovement, bool CenterViewOnFleet )
    {
        MetaMapNode homeFleet = this.GetHomeFleet();
        if ( homeFleet == null || Destination == null )
            return;
        ZenmevelPoint origin = ZenmevelPoint.FromUnityVector2( homeFleet.Location );
        homeFleet.SetDestination( Destination );
        ZenmevelPoint target = ZenmevelPoint.FromUnityVector2( homeFleet.Location );

        if ( AnimateMovement )
        {
            this.AnimatingMetamapMovement_Origin = origin;
            this.AnimatingMetamapMovement_Target = target;
            this.AnimatingMetamapMovement_DistanceRemaining = Mat.DistanceBetweenPoints( origin, target );
            this.PauseAfterAnimationOfPlayerMovement = PauseAfterAnimation && this.AnimatingMetamapMovement_DistanceRemaining > 0;
        }
        else
        {
            this.AnimatingMetamapMovement_DistanceRemaining = 0;
            this.PauseAfterAnimationOfPlayerMovement = false;
        }

        if ( CenterViewOnFleet )
            Game.Instance.CenterOnPlayerFlagship();
    }
    #endregion

    #region Per-frame and saving
    /// <summary>
    /// The visual-only step of the map nodes and, during a combat, of its ships, their systems,
    /// shots and debris. It runs every frame on every machine and changes no simulation state.
    /// </summary>
    public void ProcessNonSimStepOsOnAllMachines()
    {
        for ( int i = 0; i < this.AllMetaMapNodes.Count; i++ )
            this.AllMetaMapNodes[i].UpdateNonFixedAnimations();

        if ( !this.GetIsInNonSimulationCombat() )
            return;
        this.CurrentCombat.DoForShips( delegate( Ship ship )
        {
            ship.UpdateNonFixedAnimations();
            for ( int i = 0; i < ship.Systems.Count; i++ )
            {
                if ( ship.Systems[i] != null )
                    ship.Systems[i].UpdateNonFixedAnimations();
            }
        } );
        for ( int i = 0; i < this.CurrentCombat.Shots.Count; i++ )
            this.CurrentCombat.Shots[i].UpdateNonFixedAnimations();
        for ( int i = 0; i < this.CurrentCombat.DebrisObjects.Count; i++ )
            this.CurrentCombat.DebrisObjects[i].UpdateNonFixedAnimations();
    }

    /// <summary>
    /// Writes the world under SaveName and the local profile with it, so the profile's record of
    /// this game matches the save.
    /// </summary>
    public void SaveEverythingRightNow( string SaveName )
    {
        this.SaveWorldToDisk( SaveName );
        if ( Game.Instance.CurrentLocalPlayerProfile != null )
            Game.Instance.CurrentLocalPlayerProfile.SaveToDisk();
    }

    /// <summary>
    /// Saves from before the expansion list was stored carry none, so they get the expansions
    /// installed now, as a new game does.
    /// </summary>
    private void UpgradeOldWorlds( WorldSerializationVersion LoadedVersion )
    {
        if ( LoadedVersion < WorldSerializationVersion._102_Completely_Blanked_Out_Reset_Old_Saves && this.EnabledExpansions.Count == 0 )
        {
            for ( Expansion expansion = Expansion.BetrayedHope; expansion < Expansion.Length; expansion++ )
            {
                if ( Game.Instance.GetExpansionStatus( expansion ) == ExpansionsStatus.Installed )
                    this.EnabledExpansions.Add( expansion );
            }
        }
    }
    #endregion

    #region Multiplayer
    /// <summary>
    /// A host listens only while its world is a multiplayer one; otherwise a running server is shut
    /// down.
    /// </summary>
    public void CheckForStartOrStopServerListening()
    {
        bool shouldListen = Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost && this.IsMultiplayer;
        if ( shouldListen )
        {
            if ( !NetworkServerWrapper.Instance.IsServerRunning )
                NetworkServerWrapper.Instance.StartServer();
        }
        else if ( NetworkServerWrapper.Instance.IsServerRunning )
            NetworkServerWrapper.Instance.ShutDown( false );
    }

    /// <summary>
    /// Sends to every connected account but the host's own, which has already handled the message
    /// locally.
    /// </summary>
    public void ServerOnlySendToAllPlayers( NetworkMessageType Type, ZenmevelSerializationBuffer Buffer )
    {
        this.ServerOnlySendToAllPlayersExcept( Type, Buffer, null );
    }

    /// <summary>
    /// As ServerOnlySendToAllPlayers, skipping the accounts on the listed connection indexes.
    /// </summary>
    public void ServerOnlySendToAllPlayersExcept( NetworkMessageType Type, ZenmevelSerializationBuffer Buffer, int[] ConnectionIndexesToSkip )
    {
        for ( int i = 0; i < this.AllPlayerAccounts.Count; i++ )
        {
            PlayerAccount account = this.AllPlayerAccounts[i];
            if ( account.CurrentConnectionIndex < 0 )
                continue;
            if ( account == Game.Instance.LocalPlayerAccount )
                continue;
            if ( ConnectionIndexesToSkip != null && Array.IndexOf( ConnectionIndexesToSkip, account.CurrentConnectionIndex ) >= 0 )
                continue;
            account.ServerOnlySendMessageToThisAccount( Type, Buffer );
        }
    }
    #endregion

    #region Race relations
    /// <summary>
    /// The index of the first Hostile entry in Relations (as RaceState.RelationStatusTowardsAllRaces
    /// lists them, by index in Races), or -1 when there is none.
    /// </summary>
    public int Tally_GetHostileWarIndexForRelations( List<WarState> Relations )
    {
        for ( int i = 0; i < Relations.Count; i++ )
        {
            if ( Relations[i] == WarState.Hostile )
                return i;
        }
        return -1;
    }

    /// <summary>
    /// The highest effective power level among the armadas of the player's race that are at one of
    /// Race's planets, attacking it or helping to defend it; 0 when there is none.
    /// </summary>
    public int GetHighestOwnedRSEInPlayerControlledArmadasInRange( RaceState Race )
    {
        int highest = 0;
        Race.DoForPlanets( delegate( MetaMapNode planet )
        {
            List<Armada> armadasHere = new List<Armada>( planet.CurrentlyUnderAttackBy_Armadas );
            armadasHere.AddRange( planet.CurrentlyDefendedByAllies_Armadas );
            for ( int i = 0; i < armadasHere.Count; i++ )
            {
                Armada armada = armadasHere[i];
                if ( armada.ParentNode == null || armada.ParentNode.Owner == null || armada.ParentNode.Owner.Type != this.PlayerRace )
                    continue;
                int power = armada.GetEffectivePowerLevel();
                if ( power > highest )
                    highest = power;
            }
        } );
        return highest;
    }
    #endregion
}
