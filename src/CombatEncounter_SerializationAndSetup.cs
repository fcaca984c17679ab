using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CombatEncounter
{
    #region Serialization and Deserialization

    /// <summary>
    /// Writes the encounter's state in a fixed order that DeserializeFrom reads back; any change
    /// must be mirrored there. The player ship is written before the sides, because the sides'
    /// flocks look their ships up by ID, the player ship included. Shots and the lists of ships
    /// being fired at are written after the sides, since they refer to ships by ID as well.
    /// The related contract is saved by its key; the contract itself is saved with its node.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        Buffer.AddItem( this.BackgroundImageName );
        Buffer.AddItem( this.RelatedContract != null ? this.RelatedContract.PrimaryKeyID : -1 );
        Buffer.AddItem( (int)this.Scenario );
        Buffer.AddItem( (int)this.Location );
        Buffer.AddItem( this.SpaceJunkSeverity );
        Buffer.AddItem( this.SecondsLeftUntilNextSpaceJunkSpawn );
        Buffer.AddItem( this.CurrentTurn );
        Buffer.AddItem( this.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn );
        Buffer.AddItem( this._IsPlayerWithdrawing );
        Buffer.AddItem( this.WasPlayerSavedByNonPermadeath );
        Buffer.AddItem( this.TurnsLeftUntilWithdrawSuccessful );
        Buffer.AddItem( this.DeliveriesMade );

        Buffer.AddItem( this.RaceAlertedCounts.Length );
        for ( int i = 0; i < this.RaceAlertedCounts.Length; i++ )
            Buffer.AddItem( this.RaceAlertedCounts[i] );

        Buffer.AddItem( this.EnemyShipHasDirectlyFiredOnPlayerShip );
        Buffer.AddItem( this.TotalFullSecondsElapsedSinceLastSquadronDeployment );
        Buffer.AddItem( this.EMPTurnsRemaining );
        Buffer.AddItem( this.IceChunkLevel );
        Buffer.AddItem( this.SecondsUntilNextIceChunkSpawn );

        Buffer.AddItem( this.OtherInvolvedNodeIDs.Count );
        for ( int i = 0; i < this.OtherInvolvedNodeIDs.Count; i++ )
            Buffer.AddItem( this.OtherInvolvedNodeIDs[i] );

        Buffer.AddItem( this.OverallRadiusAtStart );

        Buffer.AddItem( this.RoamingFlagshipStoogingPoints.Count );
        for ( int i = 0; i < this.RoamingFlagshipStoogingPoints.Count; i++ )
        {
            Buffer.AddItem( this.RoamingFlagshipStoogingPoints[i].X );
            Buffer.AddItem( this.RoamingFlagshipStoogingPoints[i].Y );
        }

        // The buffer holds no doubles, so the credit total is narrowed to float here.
        Buffer.AddItem( (float)this.CreditGainedInCombat );
        Buffer.AddItem( this.NumberOfMainShipKillsAttributedToPlayer );

        Buffer.AddItem( (int)this.PlayerCurrentAttackMode );
        Buffer.AddItem( this.PlayerCurrentAttackAngleDegrees );
        Buffer.AddItem( this.PlayerCurrentlyDirectFiringAt.X );
        Buffer.AddItem( this.PlayerCurrentlyDirectFiringAt.Y );
        Buffer.AddItem( this.PlayerCurrentFiringAtShip_Index );

        Buffer.AddItem( this.PlayerSpecialAbilitiesAlreadyHeldThisCombat.Count );
        for ( int i = 0; i < this.PlayerSpecialAbilitiesAlreadyHeldThisCombat.Count; i++ )
            Buffer.AddItem( (int)this.PlayerSpecialAbilitiesAlreadyHeldThisCombat[i] );

        Buffer.AddItem( this.AbilityExplosion_Radius );
        Buffer.AddItem( this.AbilityExplosion_CurrentTimeRemaining );
        Buffer.AddItem( this.AbilityExplosion_Alpha );

        Buffer.AddItem( this.Stats_PlayerShieldDamageTaken );
        Buffer.AddItem( this.Stats_PlayerHullDamageTaken );
        Buffer.AddItem( this.Stats_HostileShipsSpawned );
        Buffer.AddItem( this.Stats_NonHostileShipsSpawned );
        Buffer.AddItem( this.Stats_KillsByPlayerSide );
        Buffer.AddItem( this.Stats_KillsByNonHostileSides );
        Buffer.AddItem( this.Stats_KillsByHostileSides );
        Buffer.AddItem( this.Stats_CowardlyRetreatsByHostileSides );

        Buffer.AddItem( this.AllShipNamesChosenThisBattle.Count );
        for ( int i = 0; i < this.AllShipNamesChosenThisBattle.Count; i++ )
            Buffer.AddItem( this.AllShipNamesChosenThisBattle[i] );

        // Enum-indexed tables write their enum Length first, so a reader can tell how many
        // entries the file holds.
        Buffer.AddItem( (int)RaceType.Length );
        for ( RaceType race = RaceType.None; race < RaceType.Length; race++ )
        {
            Buffer.AddItem( this.PlayerRescuedPilotsByRace[race] );
            Buffer.AddItem( this.PlayerKilledPilotsByRace[race] );
            Buffer.AddItem( this.InfluenceLossFromShootingStuffByRace[race] );
        }

        Buffer.AddItem( this.TurnProgressTowardReplacingAbility.Length );
        for ( int i = 0; i < this.TurnProgressTowardReplacingAbility.Length; i++ )
            Buffer.AddItem( this.TurnProgressTowardReplacingAbility[i] );

        Buffer.AddItem( this.MidCombatConsequences.Count );
        for ( int i = 0; i < this.MidCombatConsequences.Count; i++ )
            this.MidCombatConsequences[i].SerializeTo( Buffer, IsForSendingOverNetwork );

        Buffer.AddItem( (int)ShipSystemType.Length );
        for ( ShipSystemType type = ShipSystemType.None; type < ShipSystemType.Length; type++ )
            Buffer.AddItem( this.Stats_SpecialAbilityUsesByType[type] );

        Buffer.AddItem( (int)this.AutoResolveResult );

        Buffer.AddItem( this.TemporaryModifiers.Count );
        for ( int i = 0; i < this.TemporaryModifiers.Count; i++ )
            this.TemporaryModifiers[i].SerializeTo( Buffer, IsForSendingOverNetwork );

        Buffer.AddItem( this.hasAlreadySeededBoss );
        Buffer.AddItem( this.hasAlreadySeededObscuraDisc );

        Buffer.AddItem( this.NextTurn_HasSetMovement );
        Buffer.AddItem( this.NextTurn_HasSetAttack );
        Buffer.AddItem( this.NextTurn_TargetMovementLocations.Count );
        for ( int i = 0; i < this.NextTurn_TargetMovementLocations.Count; i++ )
        {
            Buffer.AddItem( this.NextTurn_TargetMovementLocations[i].X );
            Buffer.AddItem( this.NextTurn_TargetMovementLocations[i].Y );
        }
        Buffer.AddItem( this.NextTurn_TargetAttackPoint.X );
        Buffer.AddItem( this.NextTurn_TargetAttackPoint.Y );
        Buffer.AddItem( (int)this.NextTurn_PlayerAttackMode );
        Buffer.AddItem( this.NextTurn_PlayerAttackAngleDegrees );

        Buffer.AddItem( this.PlayerShip != null );
        if ( this.PlayerShip != null )
            this.PlayerShip.SerializeTo( Buffer, IsForSendingOverNetwork );

        Buffer.AddItem( this.Sides.Count );
        for ( int i = 0; i < this.Sides.Count; i++ )
            this.Sides[i].SerializeTo( Buffer, IsForSendingOverNetwork );

        Helper_SerializeShipIDs( Buffer, this.PlayerCurrentlyFiringAtShips );
        Helper_SerializeShipIDs( Buffer, this.NextTurn_PlayerFiringAtShips );

        Buffer.AddItem( this.Shots.Count );
        for ( int i = 0; i < this.Shots.Count; i++ )
            this.Shots[i].SerializeTo( Buffer, IsForSendingOverNetwork );

        Buffer.AddItem( this.DebrisObjects.Count );
        for ( int i = 0; i < this.DebrisObjects.Count; i++ )
            this.DebrisObjects[i].SerializeTo( Buffer, IsForSendingOverNetwork );

        Buffer.AddItem( this.Constellations.Count );
        for ( int i = 0; i < this.Constellations.Count; i++ )
            this.Constellations[i].SerializeTo( Buffer, IsForSendingOverNetwork );
    }

    private static void Helper_SerializeShipIDs( ZenmevelSerializationBuffer Buffer, List<Ship> ShipList )
    {
        // Null entries are skipped, so the count is taken from the ships actually written.
        int count = 0;
        for ( int i = 0; i < ShipList.Count; i++ )
            if ( ShipList[i] != null ) count++;
        Buffer.AddItem( count );
        for ( int i = 0; i < ShipList.Count; i++ )
            if ( ShipList[i] != null ) Buffer.AddItem( ShipList[i].PrimaryKeyID );
    }

    /// <summary>
    /// Reads an encounter in the order SerializeTo writes it and makes it the world's current
    /// combat before any side or ship is read, because those add themselves to it and look each
    /// other up through it. The player ship is read before the sides exist, so it has no side
    /// until the sides are in; it and its squadrons are then given the player side. Ships that
    /// can no longer be found are dropped from the firing lists.
    /// </summary>
    public static CombatEncounter DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
    {
        // The constructor resets the player's speed for a new battle; a loaded battle keeps the
        // speed the world was saved with.
        float savedSimulationSpeed = World.Instance.SimulationSpeedSetByPlayer;
        CombatEncounter result = new CombatEncounter();
        World.Instance.SimulationSpeedSetByPlayer = savedSimulationSpeed;
        World.Instance.CurrentCombat = result;

        result.BackgroundImageName = InputBuffer.ReadString();
        int relatedContractID = InputBuffer.ReadInt32();
        // A contract that cannot be found leaves this null; the world's loader then drops the
        // combat with a warning.
        if ( relatedContractID >= 0 )
            result.RelatedContract = World.Instance.FindContractByID( relatedContractID );
        result.Scenario = (ScenarioType)InputBuffer.ReadInt32();
        result.Location = (CombatLocationType)InputBuffer.ReadInt32();
        result.SpaceJunkSeverity = InputBuffer.ReadInt32();
        result.SecondsLeftUntilNextSpaceJunkSpawn = InputBuffer.ReadFloat();
        result.CurrentTurn = InputBuffer.ReadInt32();
        result.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn = InputBuffer.ReadFloat();
        result._IsPlayerWithdrawing = InputBuffer.ReadBool();
        result.WasPlayerSavedByNonPermadeath = InputBuffer.ReadBool();
        result.TurnsLeftUntilWithdrawSuccessful = InputBuffer.ReadInt32();
        result.DeliveriesMade = InputBuffer.ReadInt32();

        // Entries past the fixed array size are read and dropped so later reads stay aligned.
        int count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
        {
            int value = InputBuffer.ReadInt32();
            if ( i < result.RaceAlertedCounts.Length ) result.RaceAlertedCounts[i] = value;
        }

        result.EnemyShipHasDirectlyFiredOnPlayerShip = InputBuffer.ReadBool();
        result.TotalFullSecondsElapsedSinceLastSquadronDeployment = InputBuffer.ReadInt32();
        result.EMPTurnsRemaining = InputBuffer.ReadInt32();
        result.IceChunkLevel = InputBuffer.ReadInt32();
        result.SecondsUntilNextIceChunkSpawn = InputBuffer.ReadFloat();

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            result.OtherInvolvedNodeIDs.Add( InputBuffer.ReadInt32() );

        result.OverallRadiusAtStart = InputBuffer.ReadInt32();

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            result.RoamingFlagshipStoogingPoints.Add( ZenmevelPoint.Create( InputBuffer.ReadInt32(), InputBuffer.ReadInt32() ) );

        result.CreditGainedInCombat = (double)InputBuffer.ReadFloat();
        result.NumberOfMainShipKillsAttributedToPlayer = InputBuffer.ReadInt32();

        result.PlayerCurrentAttackMode = (PlayerAttackMode)InputBuffer.ReadInt32();
        result.PlayerCurrentAttackAngleDegrees = InputBuffer.ReadFloat();
        result.PlayerCurrentlyDirectFiringAt.X = InputBuffer.ReadInt32();
        result.PlayerCurrentlyDirectFiringAt.Y = InputBuffer.ReadInt32();
        result.PlayerCurrentFiringAtShip_Index = InputBuffer.ReadInt32();

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            result.PlayerSpecialAbilitiesAlreadyHeldThisCombat.Add( (ShipSystemType)InputBuffer.ReadInt32() );

        result.AbilityExplosion_Radius = InputBuffer.ReadFloat();
        result.AbilityExplosion_CurrentTimeRemaining = InputBuffer.ReadFloat();
        result.AbilityExplosion_Alpha = InputBuffer.ReadFloat();

        result.Stats_PlayerShieldDamageTaken = InputBuffer.ReadInt32();
        result.Stats_PlayerHullDamageTaken = InputBuffer.ReadInt32();
        result.Stats_HostileShipsSpawned = InputBuffer.ReadInt32();
        result.Stats_NonHostileShipsSpawned = InputBuffer.ReadInt32();
        result.Stats_KillsByPlayerSide = InputBuffer.ReadInt32();
        result.Stats_KillsByNonHostileSides = InputBuffer.ReadInt32();
        result.Stats_KillsByHostileSides = InputBuffer.ReadInt32();
        result.Stats_CowardlyRetreatsByHostileSides = InputBuffer.ReadInt32();

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            result.AllShipNamesChosenThisBattle.Add( InputBuffer.ReadString() );

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
        {
            int rescued = InputBuffer.ReadInt32();
            int killed = InputBuffer.ReadInt32();
            float influenceLoss = InputBuffer.ReadFloat();
            if ( i >= (int)RaceType.Length ) continue;
            result.PlayerRescuedPilotsByRace[(RaceType)i] = rescued;
            result.PlayerKilledPilotsByRace[(RaceType)i] = killed;
            result.InfluenceLossFromShootingStuffByRace[(RaceType)i] = influenceLoss;
        }

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
        {
            int value = InputBuffer.ReadInt32();
            if ( i < result.TurnProgressTowardReplacingAbility.Length ) result.TurnProgressTowardReplacingAbility[i] = value;
        }

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            result.MidCombatConsequences.Add( Consequence.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion ) );

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
        {
            int value = InputBuffer.ReadInt32();
            if ( i < (int)ShipSystemType.Length ) result.Stats_SpecialAbilityUsesByType[(ShipSystemType)i] = value;
        }

        result.AutoResolveResult = (ContractConclusionType)InputBuffer.ReadInt32();

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            result.TemporaryModifiers.Add( TemporaryCombatModifierEntry.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion ) );

        result.hasAlreadySeededBoss = InputBuffer.ReadBool();
        result.hasAlreadySeededObscuraDisc = InputBuffer.ReadBool();

        result.NextTurn_HasSetMovement = InputBuffer.ReadBool();
        result.NextTurn_HasSetAttack = InputBuffer.ReadBool();
        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            result.NextTurn_TargetMovementLocations.Add( ZenmevelPoint.Create( InputBuffer.ReadInt32(), InputBuffer.ReadInt32() ) );
        result.NextTurn_TargetAttackPoint.X = InputBuffer.ReadInt32();
        result.NextTurn_TargetAttackPoint.Y = InputBuffer.ReadInt32();
        result.NextTurn_PlayerAttackMode = (PlayerAttackMode)InputBuffer.ReadInt32();
        result.NextTurn_PlayerAttackAngleDegrees = InputBuffer.ReadFloat();

        if ( InputBuffer.ReadBool() )
            result.PlayerShip = Ship.DeserializeFrom( null, InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion );

        // Each side adds itself to this encounter as it is read.
        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            CombatSide.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion );

        if ( result.PlayerShip != null )
        {
            CombatSide playerSide = result.GetPlayerSide();
            result.PlayerShip.Side = playerSide;
            for ( int i = 0; i < result.PlayerShip.Squadrons.Count; i++ )
                result.PlayerShip.Squadrons[i].Side = playerSide;
        }

        Helper_DeserializeShipIDs( result, InputBuffer, result.PlayerCurrentlyFiringAtShips );
        Helper_DeserializeShipIDs( result, InputBuffer, result.NextTurn_PlayerFiringAtShips );

        // A shot still in flight from a ship that has since been destroyed is saved, but its
        // firing system cannot be found again, and the shot step needs it, so it is dropped.
        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
        {
            Shot shot = Shot.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion );
            if ( shot.Origin != null )
                result.Shots.Add( shot );
        }

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            result.DebrisObjects.Add( Debris.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion ) );

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            result.Constellations.Add( Constellation.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion ) );

        result.SetBackgroundImage();
        result.PreloadAllImages();
        return result;
    }

    private static void Helper_DeserializeShipIDs( CombatEncounter Combat, ZenmevelDeserializationBuffer InputBuffer, List<Ship> ShipList )
    {
        ShipList.Clear();
        int count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
        {
            Ship ship = Combat.GetShipByID( InputBuffer.ReadInt32() );
            if ( ship != null )
                ShipList.Add( ship );
        }
    }

    #endregion Serialization and Deserialization

    #region Lookups

    /// <summary>
    /// Searches every side in order, the player ship included; spawners and protection objectives
    /// count as ships here. Returns null when no ship has that ID.
    /// </summary>
    public Ship GetShipByID( int ID )
    {
        if ( this.PlayerShip != null && this.PlayerShip.PrimaryKeyID == ID )
            return this.PlayerShip;
        for ( int i = 0; i < this.Sides.Count; i++ )
        {
            Ship ship = this.Sides[i].GetShipByID( ID );
            if ( ship != null )
                return ship;
        }
        return null;
    }

    /// <summary>
    /// The scenario decides how the fight has gone; NotConcluded while it is still going.
    /// </summary>
    public ContractConclusionType GetCombatConclusion()
    {
        return this.Scenario.GetData().GetCombatConclusion();
    }

    /// <summary>
    /// Picks a random special ability of the given flagship ability type for a spent or unusable
    /// slot: one the player has unlocked, that this scenario allows, and that the player has not
    /// already held in this combat, so a replacement never repeats. Returns None when there is
    /// none left. The draw uses the combat's random stream.
    /// </summary>
    public ShipSystemType GetRandomValidReplacementShipSpecialAbilityType( PlayerFlagshipAbilityType FlagshipAbilityType )
    {
        workingPotentialSpecialAbilities.Clear();
        for ( int i = 0; i < World.Instance.PlayerUnlockedSpecialAbilities.Count; i++ )
        {
            ShipSystemType type = World.Instance.PlayerUnlockedSpecialAbilities[i];
            ShipSystemTypeData data = type.GetData();
            if ( data.FlagshipAbilityType != FlagshipAbilityType )
                continue;
            if ( !World.Instance.GetIsExpansionEnabled( data.AssociatedExpansion ) )
                continue;
            if ( data.GetReasonInvalidForCombatScenario( this, null ) != AbilityUseResultType.Unknown )
                continue;
            if ( this.PlayerSpecialAbilitiesAlreadyHeldThisCombat.Contains( type ) )
                continue;
            if ( workingPotentialSpecialAbilities.Contains( type ) )
                continue;
            workingPotentialSpecialAbilities.Add( type );
        }
        if ( workingPotentialSpecialAbilities.Count <= 0 )
            return ShipSystemType.None;
        return workingPotentialSpecialAbilities[World.Instance.CombatRandom.Next( 0, workingPotentialSpecialAbilities.Count )];
    }

    #endregion Lookups

    #region Turn handling

    /// <summary>
    /// Used when the player spends the turn on an ability instead of moving and firing. Outside a
    /// playing turn, the player ship's queued moves and targets are dropped, the given attack
    /// mode is set and the power levels are locked in; then the turn starts playing, exactly as
    /// a committed move-and-attack order does. During a playing turn nothing changes.
    /// </summary>
    public void ClearCurrentPlayerShipOrdersAndSetAttackModeIfNotDuringTurnAndSetNextTurnTime( PlayerAttackMode AttackMode )
    {
        if ( this.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn > 0 )
            return;

        if ( this.PlayerShip != null && this.PlayerShip.Flock != null )
            this.PlayerShip.Flock.ClearOrders();
        this.PlayerCurrentlyFiringAtShips.Clear();
        this.PlayerCurrentlyDirectFiringAt = ZenmevelPoint.ZeroZeroPoint;
        this.PlayerCurrentAttackAngleDegrees = -1f;
        this.PlayerCurrentAttackMode = AttackMode;

        this.NextTurn_HasSetMovement = false;
        this.NextTurn_HasSetAttack = false;
        this.NextTurn_TargetMovementLocations.Clear();

        this.SetPlayerPowerLevelsForThisTurnAndAdjustBasedOnActivity();
        this.DoBeforeTurnLogic();
    }

    /// <summary>
    /// Starts the blast that grows out of the player ship when an ability is used. The combat step
    /// grows it over 1.8 seconds, and the ship's rendering fades it out.
    /// </summary>
    public void StartAbilityExplosion()
    {
        this.AbilityExplosion_CurrentTimeRemaining = 1.8f;
        this.AbilityExplosion_Radius = 0f;
        this.AbilityExplosion_Alpha = 1f;
    }

    /// <summary>
    /// Locks in the flagship's power levels for the turn about to play: the levels the player set
    /// for next turn become the ones in effect. Each system keeps between 1 and 8 units and all
    /// three share at most 12, the limits the power bars enforce, so a level the player could not
    /// have set is cut back, engines first, then weapons, then shields. Without the power
    /// management mechanic, every system runs at the neutral level of 4.
    /// </summary>
    public void SetPlayerPowerLevelsForThisTurnAndAdjustBasedOnActivity()
    {
        PlayerShipMetaGameData fleet = World.Instance.HomeFleet;
        if ( fleet == null )
            return;

        if ( !GameMechanicType.FlagshipPowerManagement.GetData().GetIsEnabled() )
        {
            fleet.LastPowerLevel_Weapons = 4;
            fleet.LastPowerLevel_Shields = 4;
            fleet.LastPowerLevel_Engines = 4;
            return;
        }

        int weapons = Mathf.Clamp( fleet.NextPowerLevel_Weapons, 1, 8 );
        int shields = Mathf.Clamp( fleet.NextPowerLevel_Shields, 1, 8 );
        int engines = Mathf.Clamp( fleet.NextPowerLevel_Engines, 1, 8 );
        while ( weapons + shields + engines > 12 )
        {
            if ( engines > 1 ) engines--;
            else if ( weapons > 1 ) weapons--;
            else shields--;
        }
        fleet.NextPowerLevel_Weapons = weapons;
        fleet.NextPowerLevel_Shields = shields;
        fleet.NextPowerLevel_Engines = engines;
        fleet.LastPowerLevel_Weapons = weapons;
        fleet.LastPowerLevel_Shields = shields;
        fleet.LastPowerLevel_Engines = engines;
    }

    #endregion Turn handling

    #region Setup

    /// <summary>
    /// Runs once every ship and piece of debris is in place: each ship gets its start-of-combat
    /// state, then excess flagships beyond what the battle shows are hidden, for the normal and
    /// the Obscura groups alike.
    /// </summary>
    public void DoBeginningOfCombatLogic()
    {
        this.DoForShips( delegate ( Ship ship )
        {
            ship.DoBeginningOfCombatLogic();
        } );
        this.CalculateShowingAndHidingOfExcessFlagships( true, false );
        this.CalculateShowingAndHidingOfExcessFlagships( true, true );
    }

    /// <summary>
    /// Loads the background named by BackgroundImageName from the battle backgrounds folder. An
    /// empty name leaves the background unset.
    /// </summary>
    public void SetBackgroundImage()
    {
        if ( this.BackgroundImageName == null || this.BackgroundImageName.Length <= 0 )
            return;
        this.BackgroundImage = Game.Instance.LoadImage( "BattleBackgrounds/" + this.BackgroundImageName, 1920,
            CompressionType.AlwaysCompressed, TextureWrapMode.Clamp );
    }

    /// <summary>
    /// Asks every ship, shot and piece of debris in the fight to preload its images.
    /// </summary>
    public void PreloadAllImages()
    {
        this.DoForShips( delegate ( Ship ship )
        {
            ship.PreloadAllImages();
        } );
        for ( int i = 0; i < this.Shots.Count; i++ )
            this.Shots[i].PreloadAllImages();
        for ( int i = 0; i < this.DebrisObjects.Count; i++ )
            this.DebrisObjects[i].TypeData.PreloadAllImages();
    }

    #endregion Setup
}
