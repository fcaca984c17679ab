/*
 * Holds the combat state of one ship: its hull and shield losses, movement, cloaking, weapon
 * systems, squadrons and temporary modifiers. Ships on the server get a fresh key ID from World,
 * are built through CreateNewWithExistingID, get one system for each design weapon and, inside a
 * combat, a prefixed name not yet used in that battle. SerializeTo writes fields in a fixed order,
 * and DeserializeFrom reads them back in that order, with version checks for older saves. Current
 * hull and shield strength are derived as maximum minus amount lost, floored at zero. Position
 * writes go through SetWorldLocation so the combat's spatial partitions follow the ship.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Ship
{
    /// <summary>
    /// Set only by the private constructor; DeserializeFrom also raises
    /// World.Instance.GlobalLastShipPrimaryKeyID to at least this value.
    /// </summary>
    public readonly int PrimaryKeyID;

    /// <summary>
    /// Read from World on every access rather than cached, so it is null whenever no combat is
    /// current.
    /// </summary>
    private static CombatEncounter Combat { get { return World.Instance.CurrentCombat; } }

    public ShipDesign Design;
    public string Name = "";
    public string LastUsedNamePrefix = "";
    /// <summary>
    /// Public, but position changes belong in SetWorldLocation, which also updates the combat
    /// partitions; reads go through WorldLocation.
    /// </summary>
    public Vector2 neverWriteDirectly_worldLocation;
    /// <summary>
    /// Saves older than _41 lack this field, so loading copies the world location into it.
    /// </summary>
    public Vector2 OriginalLocationThisTurn;
    /// <summary>
    /// Damage is stored as a loss from the maximum: with max 300 and 120 lost,
    /// GetCurrentHullStrength gives 180, and a larger loss than max still reads 0.
    /// </summary>
    public int HullStrengthLost = 0;
    /// <summary>
    /// Works like HullStrengthLost, against GetMaxShieldStrength.
    /// </summary>
    public int ShieldStrengthLost = 0;
    public float PartialShieldRechargeCounter = 0f;
    public float RemainingShieldBoostCooldown = 0f;
    public float RemainingStrafingTime = 0f;
    public float RemainingFadeInTime = 0f;
    public ZenmevelPoint FadingInFromOffset;
    /// <summary>
    /// Kept as a double in memory but written as a float, so a save round trip drops precision.
    /// </summary>
    public double CurrentAngleRadians = -1;
    public double CurrentTurningVelocityMultiplier = 1;
    public float CurrentVelocity = 0f;
    public Vector2 CurrentVector = Vector2.zero;
    public bool IsInContactWithDebris = false;
    /// <summary>
    /// At creation holds one entry per design weapon in weapon-index order; entries may be null,
    /// and SerializeTo writes a presence flag for each one.
    /// </summary>
    public readonly List<ShipSystem> Systems = new List<ShipSystem>();
    public readonly List<Squadron> Squadrons = new List<Squadron>();
    public int SquadronIndex = -1;
    public PilotType PilotType;
    public readonly List<TemporaryShipModifierEntry> TemporaryModifiers = new List<TemporaryShipModifierEntry>();
    public float TimeSpentRedocking = 0f;
    public float TimeSpentChargingDeployment = 0f;
    public float LastEffectiveSpeed = 0f;
    public int DeployedByShipID = -1;
    public float SecondsSinceLastJinkChange = 0f;
    public CloakingType CloakingType;
    public CombatSide Side;
    public bool IsCaptured = false;
    public Flock Flock;
    public bool AIGuardTarget;
    public bool AIAttackTarget;
    public bool PlayerNotAllowedToShoot;
    public bool PlayerMayBoardToStealRawResources;
    public bool PlayerMayBoardToStealBribeItem;
    public int DamageDoneByPlayer;
    /// <summary>
    /// Set only when the source armada is found in its parent node's DefenseArmadas; otherwise
    /// stays -1.
    /// </summary>
    public int OriginNodeID = -1;
    public int OriginArmadaIndex = -1;
    public int CurrentAnyTypeCloakTurns = 0;
    public bool HasBeenDamagedThisTurn = false;
    public bool IsCompletelyHiddenAndDisabled = false;
    public ZenmevelPoint AttackTargetOffset;
    public float TimeUntilNextAttackTargetOffset = 0f;
    public int NumberOfConsumedLaserHits = 0;
    public int DeployedOnTurn = -1;

    /// <summary>
    /// Keyed by side index; saved as a pair count followed by key/value pairs, and loaded only from
    /// _112 saves onward.
    /// </summary>
    public ZenmevelSparseLookup<int, int> ReclamationDamageTakenBySideIndex = new ZenmevelSparseLookup<int, int>();

    /// <summary>
    /// Both escape-pod flags are set true at creation for the player ship when the
    /// Exp2_Hydral_EscapePod tech is in PlayerTechs.
    /// </summary>
    protected bool escapePodsAvailable = false;
    protected bool escapePodsAvailableAtStart = false;

    /// <summary>
    /// Optional; the save format writes a presence bool before it.
    /// </summary>
    public ShipSystem flagshipAbility = null;

    public OtherAnimator LitAnimator;

    private bool hasAlreadyDoneOnDeath = false;

    public double AutoResolve_FightingStrengthRemaining = 0d;

    /// <summary>
    /// Only assigns the ID; all other state is filled by the factory methods or by DeserializeFrom.
    /// </summary>
    private Ship(int PrimaryKeyID)
    {
        this.PrimaryKeyID = PrimaryKeyID;
    }

    /// <summary>
    /// Convenience overload that creates a non-player ship.
    /// </summary>
    public static Ship CreateNewOnServerOnly(Flock Flock, ShipType Type, PilotType PilotType = PilotType.None, Armada FromArmada = null)
    {
        return CreateNewOnServerOnly(Flock, Type, PilotType, FromArmada, false);
    }

    public static Ship CreateNewOnServerOnly(Flock Flock, ShipType Type, PilotType PilotType, Armada FromArmada, bool IsPlayerShip)
    {
        // Only the server or single-player process may allocate key IDs and build ships this way.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
            throw new Exception("CreateNewOnServerOnly called on client!");

        //First, we want to get a permanent index.
        int NextIndex = World.Instance.GetNextShipPrimaryKeyID();
        // Adds the ship to its flock, resolves its design and handles player and stats setup
        // before systems are added.
        Ship ToReturn = CreateNewWithExistingID(Flock, NextIndex, Type, PilotType, FromArmada, IsPlayerShip);

        // One system per design weapon, in index order; the weapon type chosen for each index
        // depends on the pilot type.
        for (int i = 0; i < ToReturn.Design.GetWeaponCount(); i++)
        {
            ToReturn.Systems.Add(ShipSystem.Create(ToReturn, ToReturn.Design.GetWeaponTypeByIndex(PilotType, i)));
        }
        
        // Only ships that may be a centerpiece and that render get a generated name.
        if (ToReturn.Design.TypeData.MayBeCenterpiece && !ToReturn.Design.TypeData.NeverRenders)
        {
            ToReturn.Name = World.Instance.AllPossibleShipBaseNames[Configuration.PermanentRandom.Next(0, World.Instance.AllPossibleShipBaseNames.Count)];
            
            // The prefix comes either from the flock side's race or from the ship type's own
            // acronym.
            if (ToReturn.Design.TypeData.UsesRaceBasedShipPrefix)
            {
                ToReturn.LastUsedNamePrefix = Flock.Side.Race.GetData().ShipNamePrefixAcronym;
            }
            else
            {
                ToReturn.LastUsedNamePrefix = ToReturn.Design.TypeData.ShipNamePrefixAcronym;
            }
            string Combo = ToReturn.LastUsedNamePrefix + " " + ToReturn.Name;
            // Counts name draws made so far; the loop below stops redrawing once this passes 100.
            int totalAttemptsToNameShip = 1;
            // The uniqueness check and the prefix join happen only inside a combat; without one,
            // Name keeps the bare base name.
            if (World.Instance.CurrentCombat != null)
            {
                while (World.Instance.CurrentCombat.AllShipNamesChosenThisBattle.Contains(Combo))
                {
                    if (totalAttemptsToNameShip > 100)
                    {
                        ToReturn.Name = ToReturn.Name + " " + ToReturn.PrimaryKeyID;
                        break;
                    }
                    else
                    {
                        totalAttemptsToNameShip++;
                        ToReturn.Name = World.Instance.AllPossibleShipBaseNames[Configuration.PermanentRandom.Next(0, World.Instance.AllPossibleShipBaseNames.Count)];
                        Combo = ToReturn.LastUsedNamePrefix + " " + ToReturn.Name;
                    }
                }
                    
                // Name becomes the full prefix-plus-base string, which is also recorded as taken
                // for this battle.
                ToReturn.Name = Combo;
                World.Instance.CurrentCombat.AllShipNamesChosenThisBattle.Add(ToReturn.Name);
            }
        }
        ToReturn.PreloadAllImages();
        return ToReturn;
    }

    /// <summary>
    /// Builds a ship with a known ID without adding systems or a name. Flock.AddShip runs before
    /// the design lookup and the stats branch, which read Side and flock data.
    /// </summary>
    public static Ship CreateNewWithExistingID(Flock Flock, int PrimaryKeyID, ShipType Type, PilotType PilotType, Armada FromArmada, bool IsPlayerShip)
    {
        Ship ToReturn = new Ship(PrimaryKeyID);
        // The player ship is registered as the current combat's PlayerShip, so a combat must exist
        // on this path.
        if (IsPlayerShip)
        {
            if (World.Instance.PlayerTechs[TechType.Exp2_Hydral_EscapePod])
            {
                ToReturn.escapePodsAvailableAtStart = ToReturn.escapePodsAvailable = true;
            }
            World.Instance.CurrentCombat.PlayerShip = ToReturn;
        }
        Flock.AddShip(ToReturn);
        ToReturn.Design = World.Instance.GetDesignOrNull(Type, Flock.Side.Race);
        // Player-side ships are not counted here; other ships count as hostile or non-hostile
        // depending on their side's stance toward the player side.
        if (ToReturn.GetCountsForCombatStats())
        {
            if (ToReturn.Side.SideType == CombatSideType.Player)
            {
                //Handled elsewhere
            }
            else if (ToReturn.Side.GetIsHostileTowards(Combat.GetPlayerSide()))
            {
                Combat.Stats_HostileShipsSpawned++;
            }
            else
            {
                Combat.Stats_NonHostileShipsSpawned++;
            }
        }

        // Each ship copies the type's animator from a random frame, so ships of one type do not
        // animate in step.
        if (ToReturn.Design.TypeData.LitAnimatorToCopy != null)
            ToReturn.LitAnimator = ToReturn.Design.TypeData.LitAnimatorToCopy.CreateCopyStartingOnRandomFrame();
        ToReturn.PilotType = PilotType;
        // Records where the ship came from, so it can be traced back to a node's defense armada by
        // node ID and list index.
        if (FromArmada != null && FromArmada.ParentNode != null)
        {
            ToReturn.OriginArmadaIndex = FromArmada.ParentNode.DefenseArmadas.IndexOf(FromArmada);
            if (ToReturn.OriginArmadaIndex >= 0)
                ToReturn.OriginNodeID = FromArmada.ParentNode.PrimaryKeyID;
        }
        // Cosmetic values from FrivolousRandom: opacity in 0.25 to 1, a random count direction and
        // a 0 to 359 degree underlay angle. They are not saved and are re-rolled on load.
        ToReturn.FiringConeOpacity = Configuration.FrivolousRandom.NextFloat(0.25f, 1f);
        ToReturn.FiringConeOpacityIsCountingUp = Configuration.FrivolousRandom.NextBool();
        ToReturn.SpinningUnderlayRotationDegrees = Configuration.FrivolousRandom.Next(0, 360);
        ToReturn.PreloadAllImages();
        return ToReturn;
    }

    /// <summary>
    /// The write order here is the save and network format; DeserializeFrom must read in exactly
    /// this order, and new fields go at the end behind a version check on the read side.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
    {
        Buffer.AddItem(this.PrimaryKeyID);
        // Type and creating race are stored so loading can look the design up again rather than
        // storing it.
        Buffer.AddItem((int)this.Design.TypeData.Type);
        Buffer.AddItem((int)this.Design.CreatedByRace);
        Buffer.AddItem(this.WorldLocation.x); Buffer.AddItem(this.WorldLocation.y);
        Buffer.AddItem(this.OriginalLocationThisTurn.x); Buffer.AddItem(this.OriginalLocationThisTurn.y);
        Buffer.AddItem(this.HullStrengthLost);
        Buffer.AddItem(this.ShieldStrengthLost);
        Buffer.AddItem(this.PartialShieldRechargeCounter);
        Buffer.AddItem(this.RemainingShieldBoostCooldown);
        Buffer.AddItem(this.RemainingFadeInTime);
        Buffer.AddItem(this.FadingInFromOffset.X);
        Buffer.AddItem(this.FadingInFromOffset.Y);
        Buffer.AddItem(this.Name);
        Buffer.AddItem(this.LastUsedNamePrefix);
        // The double angle is narrowed to a float for storage.
        Buffer.AddItem((float)this.CurrentAngleRadians);
        Buffer.AddItem(this.CurrentVelocity);
        Buffer.AddItem(this.CurrentVector.x); Buffer.AddItem(this.CurrentVector.y);
        Buffer.AddItem(this.SquadronIndex);
        Buffer.AddItem(this.IsInContactWithDebris);
        Buffer.AddItem((int)this.PilotType);
        Buffer.AddItem(this.TimeSpentRedocking);
        Buffer.AddItem(this.TimeSpentChargingDeployment);
        Buffer.AddItem(this.LastEffectiveSpeed);
        Buffer.AddItem(this.SecondsSinceLastJinkChange);
        Buffer.AddItem((int)this.CloakingType);
        Buffer.AddItem(this.DeployedByShipID);
        Buffer.AddItem(this.IsCaptured);
        Buffer.AddItem(this.AIGuardTarget);
        Buffer.AddItem(this.AIAttackTarget);
        Buffer.AddItem(this.PlayerNotAllowedToShoot);
        Buffer.AddItem(this.PlayerMayBoardToStealRawResources);
        Buffer.AddItem(this.DamageDoneByPlayer);
        Buffer.AddItem(this.OriginNodeID);
        Buffer.AddItem(this.OriginArmadaIndex);
        Buffer.AddItem(this.CurrentAnyTypeCloakTurns);
        Buffer.AddItem(this.HasBeenDamagedThisTurn);
        Buffer.AddItem(this.IsCompletelyHiddenAndDisabled);
        Buffer.AddItem(this.AttackTargetOffset.X);
        Buffer.AddItem(this.AttackTargetOffset.Y);
        Buffer.AddItem(this.TimeUntilNextAttackTargetOffset);
        Buffer.AddItem(this.DeployedOnTurn);
        Buffer.AddItem(this.NumberOfConsumedLaserHits);
        Buffer.AddItem(this.escapePodsAvailable);
        Buffer.AddItem(this.escapePodsAvailableAtStart);
        // Presence flag first, so the reader knows whether an ability record follows.
        Buffer.AddItem(this.flagshipAbility != null);
        if (this.flagshipAbility != null) this.flagshipAbility.SerializeTo(Buffer, IsForSendingOverNetwork);
        // Count, then per entry a presence bool, with the system's data only when it is non-null.
        Buffer.AddItem(this.Systems.Count);
        for (int i = 0; i < this.Systems.Count; i++)
        {
            ShipSystem System = this.Systems[i];
            Buffer.AddItem(System != null);
            if (System != null)
                System.SerializeTo(Buffer, IsForSendingOverNetwork);
        }
        Buffer.AddItem(this.Squadrons.Count);
        for (int i = 0; i < this.Squadrons.Count; i++)
            this.Squadrons[i].SerializeTo(Buffer, IsForSendingOverNetwork);
        Buffer.AddItem(this.TemporaryModifiers.Count);
        for (int i = 0; i < this.TemporaryModifiers.Count; i++)
            this.TemporaryModifiers[i].SerializeTo(Buffer, IsForSendingOverNetwork);

        // Count followed by each key and value as ints, matching the reader's loop.
        Buffer.AddItem(this.ReclamationDamageTakenBySideIndex.GetPairCount());
        for (int i = 0; i < this.ReclamationDamageTakenBySideIndex.GetPairCount(); i++)
        {
            Buffer.AddItem(this.ReclamationDamageTakenBySideIndex.GetPairByIndex(i).Key);
            Buffer.AddItem(this.ReclamationDamageTakenBySideIndex.GetPairByIndex(i).Value);
        }
        // Last field written; read back only for _164_BribeItemBoarding saves and later.
        Buffer.AddItem(this.PlayerMayBoardToStealBribeItem);
    }

    /// <summary>
    /// Side is assigned directly and the flock is not set here. Fields absent from older saves keep
    /// their constructor defaults, and fields dropped from the format are read and discarded.
    /// </summary>
    public static Ship DeserializeFrom(CombatSide Side, ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion)
    {
        int PrimaryKeyID = InputBuffer.ReadInt32();
        Ship ToReturn = new Ship(PrimaryKeyID);
        ToReturn.Side = Side;
        ShipType ShipType = (ShipType)InputBuffer.ReadInt32();
        RaceType RaceType = (RaceType)InputBuffer.ReadInt32();
        ToReturn.Design = World.Instance.GetDesignOrNull(ShipType, RaceType);
        // C# evaluates arguments left to right, so x is read before y. A stored position of
        // exactly (0,0) equals the default and returns early in SetWorldLocation.
        ToReturn.SetWorldLocation(InputBuffer.ReadFloat(), InputBuffer.ReadFloat());
        if (DeserializingWorldVersion >= WorldSerializationVersion._41)
        {
            ToReturn.OriginalLocationThisTurn.x = InputBuffer.ReadFloat();
            ToReturn.OriginalLocationThisTurn.y = InputBuffer.ReadFloat();
        }
        else
        {
            ToReturn.OriginalLocationThisTurn.x = ToReturn.WorldLocation.x;
            ToReturn.OriginalLocationThisTurn.y = ToReturn.WorldLocation.y;
        }
        ToReturn.HullStrengthLost = InputBuffer.ReadInt32();
        ToReturn.ShieldStrengthLost = InputBuffer.ReadInt32();
        ToReturn.PartialShieldRechargeCounter = InputBuffer.ReadFloat();
        ToReturn.RemainingShieldBoostCooldown = InputBuffer.ReadFloat();
        // Older saves carried an extra float here, which is consumed so the following reads stay
        // aligned.
        if (DeserializingWorldVersion < WorldSerializationVersion._29)
            InputBuffer.ReadFloat(); //used to have remainingshieldfadeouttime, also disabledduration and so on
        ToReturn.RemainingFadeInTime = InputBuffer.ReadFloat();
        ToReturn.FadingInFromOffset.X = InputBuffer.ReadInt32();
        ToReturn.FadingInFromOffset.Y = InputBuffer.ReadInt32();
        ToReturn.Name = InputBuffer.ReadString();
        ToReturn.LastUsedNamePrefix = InputBuffer.ReadString();
        ToReturn.CurrentAngleRadians = InputBuffer.ReadFloat();
        ToReturn.CurrentVelocity = InputBuffer.ReadFloat();
        ToReturn.CurrentVector.x = InputBuffer.ReadFloat();
        ToReturn.CurrentVector.y = InputBuffer.ReadFloat();
        ToReturn.SquadronIndex = InputBuffer.ReadInt32();
        ToReturn.IsInContactWithDebris = InputBuffer.ReadBool();
        ToReturn.PilotType = (PilotType)InputBuffer.ReadInt32();
        ToReturn.TimeSpentRedocking = InputBuffer.ReadFloat();
        ToReturn.TimeSpentChargingDeployment = InputBuffer.ReadFloat();
        ToReturn.LastEffectiveSpeed = InputBuffer.ReadFloat();
        // Two floats present only before _11 are read and discarded for the same alignment reason.
        if (DeserializingWorldVersion < WorldSerializationVersion._11)
        {
            InputBuffer.ReadFloat(); //positive value of last turn max velocity
            InputBuffer.ReadFloat(); //negative value of last turn max velocity
        }
        ToReturn.SecondsSinceLastJinkChange = InputBuffer.ReadFloat();
        ToReturn.CloakingType = (CloakingType)InputBuffer.ReadInt32();
        ToReturn.DeployedByShipID = InputBuffer.ReadInt32();
        ToReturn.IsCaptured = InputBuffer.ReadBool();
        ToReturn.AIGuardTarget = InputBuffer.ReadBool();
        ToReturn.AIAttackTarget = InputBuffer.ReadBool();
        ToReturn.PlayerNotAllowedToShoot = InputBuffer.ReadBool();
        ToReturn.PlayerMayBoardToStealRawResources = InputBuffer.ReadBool();
        ToReturn.DamageDoneByPlayer = InputBuffer.ReadInt32();
        ToReturn.OriginNodeID = InputBuffer.ReadInt32();
        ToReturn.OriginArmadaIndex = InputBuffer.ReadInt32();
        ToReturn.CurrentAnyTypeCloakTurns = InputBuffer.ReadInt32();
        if (DeserializingWorldVersion >= WorldSerializationVersion._52)
            ToReturn.HasBeenDamagedThisTurn = InputBuffer.ReadBool();
        if (DeserializingWorldVersion >= WorldSerializationVersion._56)
            ToReturn.IsCompletelyHiddenAndDisabled = InputBuffer.ReadBool();
        if (DeserializingWorldVersion >= WorldSerializationVersion._60)
        {
            ToReturn.AttackTargetOffset.X = InputBuffer.ReadInt32();
            ToReturn.AttackTargetOffset.Y = InputBuffer.ReadInt32();
            ToReturn.TimeUntilNextAttackTargetOffset = InputBuffer.ReadFloat();
        }
        if (DeserializingWorldVersion >= WorldSerializationVersion._83)
            ToReturn.DeployedOnTurn = InputBuffer.ReadInt32();
        if (DeserializingWorldVersion >= WorldSerializationVersion._107)
            ToReturn.NumberOfConsumedLaserHits = InputBuffer.ReadInt32();
        if (DeserializingWorldVersion >= WorldSerializationVersion._138)
        {
            ToReturn.escapePodsAvailable = InputBuffer.ReadBool();
            ToReturn.escapePodsAvailableAtStart = InputBuffer.ReadBool();
        }
        if (DeserializingWorldVersion >= WorldSerializationVersion._140)
        {
            if (InputBuffer.ReadBool())
            {
                ToReturn.flagshipAbility = ShipSystem.DeserializeFrom(ToReturn, InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion);
            }
        }
        // Mirrors the writer: a false presence flag restores a null slot, keeping system indexes
        // unchanged.
        int Count = InputBuffer.ReadInt32();
        for (int i = 0; i < Count; i++)
        {
            if (!InputBuffer.ReadBool())
                ToReturn.Systems.Add(null);
            else
                ToReturn.Systems.Add(ShipSystem.DeserializeFrom(ToReturn, InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion));
        }
        Count = InputBuffer.ReadInt32();
        for (int i = 0; i < Count; i++)
            ToReturn.Squadrons.Add(Squadron.DeserializeFrom(Side, InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion));
        Count = InputBuffer.ReadInt32();
        for (int i = 0; i < Count; i++)
            ToReturn.TemporaryModifiers.Add(TemporaryShipModifierEntry.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion));
        if (DeserializingWorldVersion >= WorldSerializationVersion._112)
        {
            Count = InputBuffer.ReadInt32();
            for (int i = 0; i < Count; i++)
            {
                // The indexer argument is evaluated before the right-hand side, so the key is read
                // before its value, matching the write order.
                ToReturn.ReclamationDamageTakenBySideIndex[InputBuffer.ReadInt32()] = InputBuffer.ReadInt32();
            }
        }
        if (DeserializingWorldVersion >= WorldSerializationVersion._164_BribeItemBoarding)
            ToReturn.PlayerMayBoardToStealBribeItem = InputBuffer.ReadBool();

        // Keeps the global ID counter at or above every loaded ID.
        if (ToReturn.PrimaryKeyID > World.Instance.GlobalLastShipPrimaryKeyID)
            World.Instance.GlobalLastShipPrimaryKeyID = ToReturn.PrimaryKeyID;

        // Cosmetic state is rebuilt rather than loaded, as in CreateNewWithExistingID.
        if (ToReturn.Design.TypeData.LitAnimatorToCopy != null)
            ToReturn.LitAnimator = ToReturn.Design.TypeData.LitAnimatorToCopy.CreateCopyStartingOnRandomFrame();
        ToReturn.FiringConeOpacity = Configuration.FrivolousRandom.NextFloat(0.25f, 1f);        
        ToReturn.FiringConeOpacityIsCountingUp = Configuration.FrivolousRandom.NextBool();
        ToReturn.SpinningUnderlayRotationDegrees = Configuration.FrivolousRandom.Next(0, 360);
        ToReturn.PreloadAllImages();
        return ToReturn;
    }

    /// <summary>
    /// Falls back to 100 when no design resolved.
    /// </summary>
    public int GetMaxHullStrength()
    {
        if (this.Design == null)
            return 100;

        return this.Design.GetMaxHullStrength(this.Side, this.PilotType);
    }

    public int GetCurrentHullStrength()
    {
        int ToReturn = GetMaxHullStrength() - HullStrengthLost;
        if (ToReturn < 0)
            ToReturn = 0;
        return ToReturn;
    }

    /// <summary>
    /// Destroyed once the loss reaches the maximum, for example 300 lost against a max of 300.
    /// </summary>
    public bool GetHasBeenDestroyed()
    {
        return this.GetCurrentHullStrength() <= 0;
    }

    /// <summary>
    /// A chain of multipliers on the design's base speed, clamped at zero and rounded. For example,
    /// base 100 with a Speed magnitude of 0.2 gives 120, and CowardlyFlight raises that to 480.
    /// Engine power levels affect only the current combat's player ship: IsForPrediction picks the
    /// next level over the last, and IgnorePowerLevels skips the step.
    /// </summary>
    public int GetMaxVelocity(bool IsForPrediction, bool IgnorePowerLevels)
    {
        float ToReturn = Design.GetBaseSpeed(Side, this.PilotType);

        ToReturn *= 1f + GetEffectMagnitude(ShipModifierEffectType.Speed);

        if (this.Flock.Behavior == FlockBehaviorType.CowardlyFlight)
            ToReturn *= 4f;

        // Applies only when the type's multiplier exceeds 1 and the flock is not in Wanderer mode.
        if (this.Design.TypeData.SpeedMultiplierWhenNotInWandererMode > 1f && this.Flock.Behavior != FlockBehaviorType.Wanderer)
            ToReturn *= this.Design.TypeData.SpeedMultiplierWhenNotInWandererMode;

        if (World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.Scenario.GetData().IsInescapeableBattle && this.Side.GetIsHostileTowardsPlayer())
            ToReturn *= World.Instance.DifficultyCombat.InescapeableBattleEnemySpeedMultipliers;

        if (!IgnorePowerLevels && World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.PlayerShip == this)
        {
            ToReturn *= World.Instance.HomeFleet.GetMoveSpeedMultiplierFromPowerLevel(IsForPrediction ? World.Instance.HomeFleet.NextPowerLevel_Engines : World.Instance.HomeFleet.LastPowerLevel_Engines);
        }

        // The clamp comes before the PowerBoost and QuantumPower factors, which multiply the
        // already clamped value.
        if (ToReturn < 0)
            ToReturn = 0;

        if (this.GetHasEffect(ShipModifierEffectType.PowerBoost))
        {
            // Each unit of PowerBoost magnitude adds 15%: magnitude 2 gives a factor of 1.3.
            ToReturn *= 1f + (0.15f * this.GetEffectMagnitude(ShipModifierEffectType.PowerBoost));
        }

        TechType QuantumPowerTech = TechType.QuantumPower;
        TechSpecial QuantumPowerSpecial = QuantumPowerTech.GetData().specialAbility;
        // Applies if the side's race has researched the tech, or if the side is the player's and
        // PlayerTechs has it.
        if (QuantumPowerSpecial != null && QuantumPowerSpecial.isEnabled() && (this.Side.Race.GetData().State.ResearchedTechs[QuantumPowerTech] || this.Side.SideType == CombatSideType.Player && World.Instance.PlayerTechs[QuantumPowerTech]))
        {
            ToReturn *= 1f + QuantumPowerSpecial.value;
        }

        return Mathf.RoundToInt(ToReturn);
    }

    /// <summary>
    /// Starts from the design's multiplier for this damage type, given the current shields.
    /// Modifier and armor adjustments apply only while shields are at zero.
    /// </summary>
    public float GetIncomingHullDamageMultiplier(DamageType DamageType)
    {
        float CurrentShieldStrength = GetCurrentShieldStrength();
        float ToReturn = Design.GetIncomingHullDamageMultiplier(Side, this.PilotType, DamageType, CurrentShieldStrength);
        if (CurrentShieldStrength <= 0)
        {
            this.DoForModifiers(delegate (ShipModifierTypeData modifier)
            {
                if (modifier.EffectType != ShipModifierEffectType.IncomingDamage)
                    return;

                // A modifier that lists damage types is skipped for types it does not list.
                if (modifier.DamageModifierByShotType.GetHasAnyKeys())
                {
                    if (!modifier.DamageModifierByShotType.GetHasKey(DamageType))
                        return;
                }
                // Negative entries, which reduce damage, are ignored while ResistanceSuppressed is
                // active.
                if (modifier.DamageModifierByShotType[DamageType] < 0f && this.GetHasEffect(ShipModifierEffectType.ResistanceSuppressed))
                    return;

                // An entry e scales damage by 1+e, so -0.25 gives a factor of 0.75.
                ToReturn *= modifier.DamageModifierByShotType[DamageType] + 1f;
            });

            TechType HardenedHullTech = TechType.HardenedHullArmor;
            TechSpecial HardenedHullAbility = HardenedHullTech.GetData().specialAbility;
            if (HardenedHullAbility != null && HardenedHullAbility.isEnabled() && (this.Side.Race.GetData().State.ResearchedTechs[HardenedHullTech] || this.Side.SideType == CombatSideType.Player && World.Instance.PlayerTechs[HardenedHullTech]))
            {
                if (DamageType == DamageType.Ballistic || DamageType == DamageType.Flak)
                {
                    // Cuts only ballistic and flak damage; a value of 0.2 gives a factor of 0.8.
                    ToReturn *= 1 - HardenedHullAbility.value;
                }
            }
        }

        if (ToReturn < 0)
            ToReturn = 0;

        return ToReturn;
    }

    /// <summary>
    /// -1 means no bonus has been cached; until the tech is found, the check repeats on every call,
    /// and Mathf.Max turns the -1 into a bonus of zero.
    /// </summary>
    private int bonusShieldsFromTech = -1;
    public int GetMaxShieldStrength()
    {
        int From = Design.GetMaxShieldStrength(Side, this.PilotType);

        if (bonusShieldsFromTech < 0)
        {
            TechType RegionalBlastShieldTech = TechType.RegionalBlastShield;
            TechSpecial Ability = RegionalBlastShieldTech.GetData().specialAbility;
            // Checks only the side race's researched techs, not PlayerTechs as the other tech
            // checks here do.
            if (this.Side.Race.GetData().State.ResearchedTechs[RegionalBlastShieldTech] && Ability.isEnabled())
            {
                // The bonus is From*value, which is added on top of From. For example, base
                // 100 with value 0.2 gives a bonus of 20 and a total of 120. It is cached once,
                // so later changes to the base are not reflected.
                this.bonusShieldsFromTech = Mathf.RoundToInt(From * Ability.value);
            }
        }

        return From + Mathf.Max(0, this.bonusShieldsFromTech);
    }

    /// <summary>
    /// For example, max 120 with 150 lost gives 0, not -30.
    /// </summary>
    public int GetCurrentShieldStrength()
    {
        int ToReturn = GetMaxShieldStrength() - ShieldStrengthLost;
        if (ToReturn < 0)
            ToReturn = 0;
        return ToReturn;
    }

    /// <summary>
    /// Returns null for an out-of-range index as well as for a null slot.
    /// </summary>
    public ShipSystem GetSystemByIndex(int Index)
    {
        if (Index < 0 || Index >= Systems.Count)
            return null;
        else
            return Systems[Index];
    }

    /// <summary>
    /// Index counts only direct-fire weapons: for systems [direct, other, direct], index 1 returns
    /// the third entry.
    /// </summary>
    public ShipSystem GetDirectFireWeaponByIndex(int Index)
    {
        int Count = 0;
        for (int b = 0; b < Systems.Count; b++)
        {
            ShipSystem S = Systems[b];
            if (S.TypeData.FlagshipAbilityType == PlayerFlagshipAbilityType.DirectFireWeapon)
            {
                if (Count == Index)
                    return S;
                else
                    Count++;
            }
        }
        return null;
    }

    /// <summary>
    /// Inverse of GetDirectFireWeaponByIndex; returns -1 when the system is not found among the
    /// direct-fire weapons.
    /// </summary>
    public int GetIndexOfDirectFireWeapon(ShipSystem System)
    {
        int Count = 0;
        for (int b = 0; b < Systems.Count; b++)
        {
            ShipSystem S = Systems[b];
            if (S.TypeData.FlagshipAbilityType == PlayerFlagshipAbilityType.DirectFireWeapon)
            {
                if (S == System)
                    return Count;
                else
                    Count++;
            }
        }
        return -1;
    }

    public Vector2 WorldLocation
    {
        get
        {
            return this.neverWriteDirectly_worldLocation;
        }
    }

    /// <summary>
    /// Skipping unchanged positions avoids a partition update; otherwise partitions are refreshed
    /// using the type's CollisionRadiusMouse.
    /// </summary>
    public void SetWorldLocation(float x, float y)
    {
        if (x == this.neverWriteDirectly_worldLocation.x && y == this.neverWriteDirectly_worldLocation.y)
            return;

        this.neverWriteDirectly_worldLocation.x = x;
        this.neverWriteDirectly_worldLocation.y = y;
        Combat.PartitionedSpace.UpdatePartitioningFor(PartitionsIAmCurrentlyWithin, this.WorldLocation.ToZenmevelPoint(), Design.TypeData.CollisionRadiusMouse, this, null, null);
    }
    public void SetWorldLocation(Vector2 point)
    {
        SetWorldLocation(point.x, point.y);
    }

    /// <summary>
    /// Forwards to the five-argument overload, passing null and false in the two added positions.
    /// </summary>
    public void TakeDamage(int OriginalDamage, ShipSystem FiringSystem, bool AllowHittingShield)
    {
        TakeDamage(OriginalDamage, FiringSystem, null, false, AllowHittingShield);
    }

    /// <summary>
    /// Passed to UpdatePartitioningFor on each position change, so it tracks which partitions the
    /// ship is in.
    /// </summary>
    public List<PartitionedSpace.Partition> PartitionsIAmCurrentlyWithin = new List<PartitionedSpace.Partition>();

    public List<string> ModifiersTriggeredByPlayerNonSim = new List<string>();

    public bool useHSV = false;
    public float nextHueShift = -1f;
    public readonly NonSimNodeDecoration DockedDecoration = new NonSimNodeDecoration();
    private float TimeSinceLitAnimatorWasNotDesiredToBeDrawn = 0f;

    public bool IsShipTryingToMoveNonSim = false;
    private float accumulatedOnMovementSeconds = 0f;

    private float workingLastShieldFadeOutTime = 0f;
    private float workingLastShieldFadeInTime = 0f;
    private float workingLastShieldValue = 0f;
    private float workingTimeAtLightspeed = 0f;

    /// <summary>
    /// Starts at 1, but both creation paths overwrite it with a random value from 0.25 to 1.
    /// </summary>
    public float FiringConeOpacity = 1f;
    //Things below here aren't actually serialized, by design! they are only for rendering I think
    public bool FiringConeOpacityIsCountingUp = false;
    public float SpinningUnderlayRotationDegrees = 0;

    public float CurrentRedockingCountdownThreshold;

    public int WorkingInt;
    public float WorkingFloat;
    public bool ToBeRemovedAtEndOfThisFrame;

    public int BuddyFlockCount;
    public int AttackerFlockCount;

    public float LastActualDX;
    public float LastActualDY;
    public Vector2 CurrentRedockingTargetCenter;
    public Ship CurrentRedockingTarget;

    public float RemainingRecentlyHitShieldsEffectNonSim;
    public float RemainingRecentlyHitHullEffectNonSim;
    public int HullDamageDoneToOrByPlayerThisTurnNonSim;
    public int ShieldDamageDoneToOrByPlayerThisTurnNonSim;
}
