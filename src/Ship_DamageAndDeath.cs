/*
 * Applies incoming damage to a ship and runs everything that follows from its destruction in
 * combat. TakeDamage filters out ships that cannot be hurt and scales the damage by the firing
 * system. It lets shields absorb part of the hit, then removes hull strength while recording
 * per-turn stats, reclamation damage by side and player-facing modifier labels. When hull strength
 * drops to zero on that hit, it calls DoOnDeathInCombatLogic, which may convert the ship to the
 * side that dealt the most reclamation damage; otherwise it fires death-only systems, spawns junk
 * and escape pods, applies type-specific consequences and pays out credit through
 * ApplyAmountOfCreditToGain. The death logic also has a prediction mode, in which most state
 * changes are skipped and the flag is passed to every consequence and influence call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Ship
{
    #region SHIP STUFF
    /// <summary>
    /// DisallowModifiers skips the immunity and shadow-cloak checks and the firing system's
    /// multiplier step. AllowHittingShields set to false sends the whole hit to the hull.
    /// FiringSystem and ShotThatHit may be null, for damage with no weapon or no projectile behind
    /// it; every use of them below is guarded for that.
    /// </summary>
    public void TakeDamage(int OriginalDamage, ShipSystem FiringSystem, Shot ShotThatHit, bool DisallowModifiers, bool AllowHittingShields)
    {
        if (IsCompletelyHiddenAndDisabled) return;
        // Immunity and shadow cloak can be bypassed by DisallowModifiers, but hidden-and-disabled
        // ships and ships that never render are exempt from damage in every case.
        if (Design.TypeData.ImmuneToAllDamage && !DisallowModifiers) return;
        if (CloakingType == CloakingType.Shadow && !DisallowModifiers) return;
        if (Design.TypeData.NeverRenders) return;

        //apply damage amount modifiers
        if (!DisallowModifiers && FiringSystem != null) OriginalDamage = Mathf.RoundToInt(FiringSystem.TypeData.ApplyShipSpecificMultipliersToAttackPower(FiringSystem.ParentShip.Side, this, OriginalDamage));

        // IsAttackerPlayerSide is true when this ship, the one being hit, is on the player side,
        // and IsDefenderPlayerSide is true when the firing ship is; either one makes the hit count
        // toward the per-turn player damage totals below.
        bool IsAttackerPlayerSide = this.Side.SideType == CombatSideType.Player;
        bool IsDefenderPlayerSide = FiringSystem != null && FiringSystem.ParentShip.Side.SideType == CombatSideType.Player;
        // With no shield in the way every point reaches the hull; the shield branch resets this to
        // zero and rebuilds it from the pass-through and leftover amounts.
        int amount_from_hull = OriginalDamage;
        // Lets the no-hull-damage branch at the end skip debris effects when shield effects were
        // already shown for this hit.
        bool hasEmittedHitShieldFX = false;
        //do shield damage
        if (AllowHittingShields &&
            this.GetCurrentShieldStrength() > 0 &&
            (FiringSystem == null || !FiringSystem.TypeData.IgnoresShields))
        {
            // Behind an active shield, hull damage is only what the firing system's through-shield
            // multiplier lets pass plus whatever the shield could not absorb; with a null
            // FiringSystem only the leftover gets through.
            amount_from_hull = 0;
            int leftover_damage;
            // The return value is what the shield absorbed; the part it could not take comes back
            // through leftover_damage.
            int hit_shield = TakeShieldDamage(OriginalDamage, FiringSystem, out leftover_damage);
            if (hit_shield > 0)
            {
                if (this == Combat.PlayerShip) Combat.Stats_PlayerShieldDamageTaken += hit_shield;
                // The shield flash runs for 0.4, and the boost cooldown is raised to at least 0.25
                // but never shortened if already longer.
                RemainingRecentlyHitShieldsEffectNonSim = 0.4f;
                if (RemainingShieldBoostCooldown < 0.25f) RemainingShieldBoostCooldown = 0.25f;
                if (ShotThatHit != null) ShotThatHit.EmitOnHitShieldParticleEffects(this);
                hasEmittedHitShieldFX = true;
            }
            if (FiringSystem != null)
            {
                float extraMultiplierWithTechs = 1f;

                // Laser fire gains the PhotonMechanics special value as an additive multiplier
                // when this ship's race has researched it, or when this ship is on the player side
                // and the player has; the special must also be enabled.
                TechType type = TechType.PhotonMechanics;
                //check for reasearched tech bonuses

                //everyone gets this
                if (FiringSystem.TypeData.DamageType == DamageType.Laser &&
                    ((Side != null && Side.Race.GetData().State.ResearchedTechs[type]) || (Side.SideType == CombatSideType.Player && World.Instance.PlayerTechs[type])))
                {
                    TechSpecial special = type.GetData().specialAbility;
                    if (special != null)
                    {
                        if (special.isEnabled())
                        {
                            extraMultiplierWithTechs += special.value;
                        }
                    }
                }

                // For example, 100 damage with a through-shield multiplier of 0.2 and a tech value
                // of 0.5 gives round(100 × 0.2 × 1.5) = 30 hull damage before any leftover is
                // added.
                amount_from_hull = Mathf.RoundToInt(OriginalDamage * FiringSystem.TypeData.DamageThroughShieldsMultiplier* extraMultiplierWithTechs);
            }
            // Leftover is added after the multiplier, so damage the shield could not absorb always
            // reaches the hull in full.
            if (leftover_damage > 0) amount_from_hull += leftover_damage;
            if (IsAttackerPlayerSide || IsDefenderPlayerSide)
            {
                // Counts what the shield absorbed, not the original damage.
                ShieldDamageDoneToOrByPlayerThisTurnNonSim += hit_shield;
                //only count low damage multipliers for the player inflicting stuff
                if (IsDefenderPlayerSide &&
                    FiringSystem != null &&
                    FiringSystem.TypeData.FlagshipAbilityType != PlayerFlagshipAbilityType.None &&
                    ShotThatHit != null && ShotThatHit.WasFiredThisTurnNonSim)
                {
                    if (FiringSystem.TypeData.DamageMultiplierVsShields < 0)
                    {
                        String val = Language.Current.GetValue("LowDamageMultiplierVsShields").ToString();
                        if (!ModifiersTriggeredByPlayerNonSim.Contains(val)) ModifiersTriggeredByPlayerNonSim.Add(val);
                    }
                }
            }
        }

        // Plays on any shot that hits the player flagship, even one fully absorbed by shields; the
        // hull-specific sound further down needs actual hull damage.
        if (ShotThatHit != null && this == World.Instance.CurrentCombat.PlayerShip)
        {
            Game.Instance.PlayRandomSound(SoundType.GeneralSound, Configuration.CombatSounds_OurFlagshipTakesAnyDamage);
        }


        //do hull damage
        HasBeenDamagedThisTurn = true;
        if (amount_from_hull > 0)
        {
            int old_hull_strength = GetCurrentHullStrength();
            // Loss is clamped to what remains, so a 50-point hit on a ship with 20 left adds 20,
            // and reclamation, stats and player credit all use the clamped value.
            if (amount_from_hull > old_hull_strength) amount_from_hull = old_hull_strength;

            // Read before the loss is applied, so the death logic below runs only on the hit that
            // takes the ship from alive to zero, never again on later hits to a dead hull.
            bool was_not_already_dead = GetCurrentHullStrength() > 0;

            HullStrengthLost += amount_from_hull;

            // Reclamation damage is tallied per attacking side index and read by
            // DoOnDeathInCombatLogic to decide whether the ship changes sides; outposts, flagship
            // types, centerpieces, minor flagship-like ships and civilian goodies never collect
            // it.
            if (FiringSystem != null && FiringSystem.TypeData.DoesReclamationDamage &&
                !Design.TypeData.IsOutpostCategory &&
                !Design.TypeData.IsFlagshipType &&
                !Design.TypeData.MayBeCenterpiece &&
                !Design.TypeData.IsMinorFlagshipLikeThing &&
                !Design.TypeData.IsCivilianGoodie)
            {
                int fromSide = FiringSystem.ParentShip.Side.GetSideIndex();
                ReclamationDamageTakenBySideIndex[fromSide] += amount_from_hull;
            }

            if (this == Combat.PlayerShip)
            {
                Combat.Stats_PlayerHullDamageTaken += amount_from_hull;

                //capping removal if necessary
                if (GetCurrentHullStrength() <= 1)
                {
                    // The escape pods leave the flagship with about 5% of max hull (max 1000 gives
                    // a loss of 950) and are used up once, clearing both the local flag and the
                    // player tech.
                    if (escapePodsAvailable)
                    {
                        HullStrengthLost = Mathf.RoundToInt(GetMaxHullStrength()*0.95f);
                        escapePodsAvailable = false;
                        World.Instance.PlayerTechs[TechType.Exp2_Hydral_EscapePod] = false;
                        World.Instance.CurrentCombat.StartAbilityExplosion();
                    }
                    else if (!World.Instance.EnabledConducts.Contains(ConductType.Permadeath))
                    {
                        HullStrengthLost = GetMaxHullStrength() - 1;
                        World.Instance.CurrentCombat.IsPlayerWithdrawing = true;
                        World.Instance.CurrentCombat.WasPlayerSavedByNonPermadeath = true;
                    }
                }

            }

            if (ShotThatHit != null && this == World.Instance.CurrentCombat.PlayerShip)
            {
                Game.Instance.PlayRandomSound(SoundType.GeneralSound, Configuration.CombatSounds_OurFlagshipTakesHullSpecificDamage);
            }


            if (IsAttackerPlayerSide || IsDefenderPlayerSide)
            {
                HullDamageDoneToOrByPlayerThisTurnNonSim += amount_from_hull;
                //only count low damage multipliers for the player inflicting stuff
                if (IsDefenderPlayerSide &&
                    FiringSystem != null &&
                    FiringSystem.TypeData.FlagshipAbilityType != PlayerFlagshipAbilityType.None &&
                    ShotThatHit != null && ShotThatHit.WasFiredThisTurnNonSim)
                {
                    if (FiringSystem.TypeData.DamageMultiplierVsHull < 0)
                    {
                        String val = Language.Current.GetValue("LowDamageMultiplierVsHull").ToString();
                        if (!ModifiersTriggeredByPlayerNonSim.Contains(val)) ModifiersTriggeredByPlayerNonSim.Add(val);
                    }
                    // The shot's effective damage type replaces the system's type whenever there
                    // is a shot, and a type of None skips the resistance labels.
                    DamageType firingDamage = FiringSystem.TypeData.DamageType;
                    if (ShotThatHit != null) firingDamage = ShotThatHit.GetEffectiveDamageType();

                    if (firingDamage != DamageType.None)
                    {
                        // Scans this ship's modifiers; an IncomingDamage modifier whose table has
                        // keys but not this damage type is skipped, and a negative entry adds a
                        // label keyed by the damage type name unless resistance is suppressed.
                        DoForModifiers(delegate (ShipModifierTypeData modifier)
                        {
                            if (modifier.EffectType != ShipModifierEffectType.IncomingDamage) return;
                            if (modifier.DamageModifierByShotType.GetHasAnyKeys())
                            {
                                if (!modifier.DamageModifierByShotType.GetHasKey(firingDamage)) return;
                            }
                            if(modifier.DamageModifierByShotType[firingDamage]< 0)
                            {
                                if (GetHasEffect(ShipModifierEffectType.ResistanceSuppressed)) return;
                                String val = Language.Current.GetValue("LowDamageMultiplier_" + firingDamage).ToString();
                                if (!ModifiersTriggeredByPlayerNonSim.Contains(val)) ModifiersTriggeredByPlayerNonSim.Add(val);
                            }
                        });
                    }

                }
            }

            // Same timers as the shield branch: a 0.4 hull flash and a boost cooldown raised to at
            // least 0.25.
            RemainingRecentlyHitHullEffectNonSim = 0.4f;
            if (RemainingShieldBoostCooldown < 0.25f) RemainingShieldBoostCooldown = 0.25f;

            if (ShotThatHit != null) ShotThatHit.EmitOnHitHullParticleEffects(this);
            if (amount_from_hull > 0)
            {
                // Player damage is tallied on the target and later sets credit and influence in
                // DoOnDeathInCombatLogic.
                if (FiringSystem != null && FiringSystem.ParentShip.Side.SideType == CombatSideType.Player) DamageDoneByPlayer += amount_from_hull;
                // The first argument is true only when this hit took the ship from above zero hull
                // to zero or below.
                Helper_CheckForAllegianceConsequencesFromDamage(was_not_already_dead && !(GetCurrentHullStrength() > 0), FiringSystem);
                // Both timer helpers return at once unless this is the player flagship, so every
                // hull hit can call them.
                Helper_CheckForWithdrawTimerIncrease();
                Helper_CheckForCaptureTimerIncrease(false);
                if (GetCurrentHullStrength() <= 0)
                {
                    // Combat can be null here, and then no death logic runs even though the hull
                    // reached zero.
                    if (was_not_already_dead && Combat != null)
                    {
                        DoOnDeathInCombatLogic(FiringSystem, false);
                    }
                }
            }
        }
        else
        {
            // With no hull damage, debris effects appear only when the hit did not already show
            // shield effects.
            if (!hasEmittedHitShieldFX && ShotThatHit != null) ShotThatHit.EmitOnHitDebrisParticleEffects();
        }

    }

    /// <summary>
    /// While the player is withdrawing, each hull hit on the player flagship pushes the withdraw
    /// countdown back by one turn; powerups and protection objectives are exempt.
    /// </summary>
    void Helper_CheckForWithdrawTimerIncrease()
    {
        if (!Combat.IsPlayerWithdrawing) return;

        if (this != World.Instance.CurrentCombat.PlayerShip)
            return;
        if (Design.TypeData.IsPowerup) return;
        if (GetIsProtectionObjective()) return;


        int wasAt = Combat.TurnsLeftUntilWithdrawSuccessful;
        // The countdown moves up by one and is kept at 0 or above. The clamp means a hit can never
        // leave the counter below zero.
        Combat.TurnsLeftUntilWithdrawSuccessful = Math.Max(0, Combat.TurnsLeftUntilWithdrawSuccessful+1);
        // Only the amount actually added is recorded, as the difference from the old value.
        if(wasAt < Combat.TurnsLeftUntilWithdrawSuccessful) Combat.NonSimWithdrawTurnsAddedLastTurn += Combat.TurnsLeftUntilWithdrawSuccessful - wasAt;
    }

    /// <summary>
    /// Each call removes 2.5 of redocking progress and counts the remaining time in whole turns by
    /// dividing by 2.5 and rounding up. With threshold 10 and progress 6, wasAt is ceil(4 / 2.5) =
    /// 2; after the hit progress is 3.5, so isAt is ceil(6.5 / 2.5) = 3 and one turn is recorded,
    /// under ability use or damage according to IsFromAbilityUse.
    /// </summary>
    public void Helper_CheckForCaptureTimerIncrease(bool IsFromAbilityUse)
    {
        if (this != World.Instance.CurrentCombat.PlayerShip)
            return;
        // No redocking in progress means there is nothing to push back.
        if (TimeSpentRedocking <= 0) return;

        int wasAt = Mathf.CeilToInt((CurrentRedockingCountdownThreshold - TimeSpentRedocking) / 2.5f);
        TimeSpentRedocking -= 2.5f;
        // Progress is floored at zero, so a hit near the start of redocking cannot push the
        // countdown past the threshold.
        if (TimeSpentRedocking < 0) TimeSpentRedocking = 0;
        int isAt = Mathf.CeilToInt((CurrentRedockingCountdownThreshold - TimeSpentRedocking) / 2.5f);
        // Only an increase in whole turns is recorded, so a hit that stays within the same 2.5
        // band adds nothing.
        if (wasAt < isAt && isAt > 0)
        {
            if(IsFromAbilityUse) Combat.NonSimDockingTurnsAddedLastTurn_FromAbilityUse += isAt - wasAt;
            else Combat.NonSimDockingTurnsAddedLastTurn_FromDMG += isAt - wasAt;
        }
    }

    public bool GetIsProtectionObjective()
    {
        return Side.GetIsProtectionObjective(this);
    }

    /// <summary>
    /// With DoPredictionOnly true this takes the same decision path to list consequences for a
    /// preview. It skips reclamation conversion, the once-only guard, death-fire salvos, debris,
    /// escape pods and particle effects, but the kill stats still change and the prediction flag is
    /// passed to every consequence, influence and RCI call.
    /// </summary>
    public void DoOnDeathInCombatLogic(ShipSystem FiringSystem, bool DoPredictionOnly)
    {
        bool IsAutoCombatPractice = World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.Scenario == ScenarioType.CombatPractice;
        // IsAutoCombat is true when the scenario does not allow rescuing pilots during
        // auto-resolve, and it blocks escape pods below.
        bool IsAutoCombat = World.Instance.CurrentCombat != null && !World.Instance.CurrentCombat.Scenario.GetData().AllowedToRescuePilotsDuringAutoResolve;
        if (!DoPredictionOnly && World.Instance.CurrentCombat != null)
        {
            int totalDamage = 0;
            int maxSide = -1;

            // Sums reclamation damage from every side, this ship's own included, and picks the
            // other side with the highest tally; on a tie the side seen first is kept.
            for (int i = 0; i < ReclamationDamageTakenBySideIndex.GetPairCount(); i++)
            {
                int val = ReclamationDamageTakenBySideIndex.GetPairByIndex(i).Value;
                totalDamage += val;
                int key = ReclamationDamageTakenBySideIndex.GetPairByIndex(i).Key;
                if (key != Side.GetSideIndex())
                {
                    if (maxSide == -1 || ReclamationDamageTakenBySideIndex[maxSide] < ReclamationDamageTakenBySideIndex[key]) maxSide = key;
                }
            }

            // With max hull 200, tallies of 60 from side 1 and 50 from side 2 reach the 100
            // threshold, so the ship joins side 1, is fully repaired and has its tallies cleared,
            // and the rest of the death logic is skipped.
            if (totalDamage >= GetMaxHullStrength() * 0.5f &&
                maxSide >= 0 &&
                maxSide < World.Instance.CurrentCombat.Sides.Count)
            {
                CombatSide convertToThis = World.Instance.CurrentCombat.Sides[maxSide];
                if (convertToThis != null)
                {
                    ConvertToSide(convertToThis);
                    HullStrengthLost = 0;
                    ReclamationDamageTakenBySideIndex.Clear();
                    return;
                }
            }
        }


        if (!DoPredictionOnly)
        {
            // Guards the real run so death effects and consequences happen at most once per ship;
            // a prediction neither checks nor sets the flag.
            if (hasAlreadyDoneOnDeath)
            {
                ZenmevelDebugging.ZenmevelDebugLog("Already done ondeath once!" + Design.TypeData.Type, Verbosity.Displayed);
                return;
            }
            hasAlreadyDoneOnDeath = true;
        }

        // Kills are credited to the player side, to sides hostile to the player, or to all other
        // sides, by the firing ship's side.
        if (GetCountsForCombatStats() && FiringSystem != null)
        {
            if (FiringSystem.ParentShip.Side.SideType == CombatSideType.Player)
            {
                Combat.Stats_KillsByPlayerSide++;
            }
            else if (FiringSystem.ParentShip.Side.GetIsHostileTowards(Combat.GetPlayerSide()))
            {
                Combat.Stats_KillsByHostileSides++;
            }
            else
            {
                Combat.Stats_KillsByNonHostileSides++;
            }
        }
        if (!DoPredictionOnly)
        {
            // Systems that only fire on death each fire one salvo here.
            for (int i = 0; i < Systems.Count; i++)
            {
                ShipSystem system = Systems[i];
                if (!system.TypeData.OnlyFiresOnDeath) continue;

                system.ActuallyFireSalvo(false, null);
            }
        }
        if (!IsAutoCombatPractice)
        {
            // Junk buildup is added to the home fleet's docked node only when the combat location
            // has a gravity well.
            if (Design.TypeData.SpaceJunkBuildupOnDeath > 0 && !DoPredictionOnly)
            {
                if (Combat.Location.GetData().GravWellIntensity > 0)
                {
                    MetaMapNode dockedNode = World.Instance.GetHomeFleetDockedNode(true, false);
                    if (dockedNode != null) dockedNode.SpaceJunkBuildup += Design.TypeData.SpaceJunkBuildupOnDeath;
                }
            }

            if (Design.TypeData.SpaceJunkSizeOnDeath > 0)
            {
                if (!DoPredictionOnly)
                {
                    // Drops three debris pieces, each a random type of the design's junk size, at
                    // random offsets around the ship.
                    for (int i = 0; i < 3; i++)
                    {
                        DebrisTypeData type = DebrisTypeData.SpaceJunksBySize[Design.TypeData.SpaceJunkSizeOnDeath][World.Instance.CombatRandom.Next(0, DebrisTypeData.SpaceJunksBySize[Design.TypeData.SpaceJunkSizeOnDeath].Count)];
                        Debris junk = Debris.Create(type.Type, WorldLocation.ToZenmevelPoint().Offset(World.Instance.CombatRandom.Next(-30, 30), World.Instance.CombatRandom.Next(-30, 30)), this, false);
                    }
                }
            }
        }

        // Escape pods need a real run, a race that is neither betrayal-controlled nor
        // Obscura-invaded, a scenario that allows rescues, and a random roll below 60.
        if (!IsAutoCombatPractice &&
            Design.TypeData.LetsOffEscapePods &&
            !DoPredictionOnly &&
            Side.Race != RaceType.None &&
            !Side.Race.GetData().State.IsBetrayalControlledRace &&
            !Side.Race.GetData().State.IsObscuraInvadedRace &&
            !IsAutoCombat &&
            Configuration.PermanentRandom.Next(0 , 100) < 60)
        {
            bool isSmallCraft = Design.TypeData.Scale < ShipScale.Large;
            // Base count is 1, 3 for centerpieces and flagship types, and 5 for civilian goodies,
            // which takes precedence; a random amount from -2 to 1 is then added, so a base of 1
            // can give zero or fewer pods and the loop creates none. Small craft are capped at
            // one.
            int quantity = 1;
            if (Design.TypeData.MayBeCenterpiece || Design.TypeData.IsFlagshipType) quantity = 3;
            if (Design.TypeData.IsCivilianGoodie) quantity = 5;

            quantity += Configuration.PermanentRandom.NextInclus(-2, 1);
            if (isSmallCraft && quantity > 1) quantity = 1;

            for (int i = 0; i < quantity; i++)
            {
                DebrisTypeData type = null;
                // Pod debris is looked up by race index; a race with no pod type creates nothing,
                // and each pod disappears after 3 turns.
                if (isSmallCraft) type = DebrisTypeData.EscapePodsSingle[(int)Side.Race];
                else                type = DebrisTypeData.EscapePods[(int)Side.Race];
                if (type != null)
                {
                    Debris junk = Debris.Create(type.Type, WorldLocation.ToZenmevelPoint().Offset(World.Instance.CombatRandom.Next(-30, 30), World.Instance.CombatRandom.Next(-30, 30)), this, false);
                    junk.TurnsRemainingBeforeDisappear = 3;
                }
            }
        }
        if (!IsAutoCombatPractice && Design.TypeData.Scale == ShipScale.Boss && !Side.GetIsFriendlyTowardsPlayer())
        {
            // The preview uses the count this kill would make, while only a real run increments
            // it; the third boss shows 3 and an influence figure of 0.3.
            int numberOfBossesDirectlyKilled = World.Instance.PlayerBossesDirectlyKilled+1;
            if (!DoPredictionOnly) World.Instance.PlayerBossesDirectlyKilled++;
            Contract.AddConsequence(ConsequenceType.InfluenceForBossKilled, DoPredictionOnly, Design.TypeData.Name, numberOfBossesDirectlyKilled.ToString("#,##0"), (numberOfBossesDirectlyKilled * 0.1f).ToString("#,##0.##"), (0.1f).ToString("#,##0.##"));
        }

        switch (Design.TypeData.Type)
        {
            case ShipType.SpyProbe_Acutian:
            case ShipType.SpyProbe_Andor:
            case ShipType.SpyProbe_Boarine:
            case ShipType.SpyProbe_Burlust:
            case ShipType.SpyProbe_Evuck:
            case ShipType.SpyProbe_Peltian:
            case ShipType.SpyProbe_Skylaxian:
            case ShipType.SpyProbe_Thoraxian:
                // Spy probe kills in a spy-probe contract at a major node help the node owner's
                // influence when the probe is from another race, cost the probe's race influence,
                // and lower that race's probe count, never below zero.
                if (Combat.Scenario == ScenarioType.AttackLocalSpyProbes &&
                    Combat.RelatedContract.ParentNode.TypeData.IsMajorDockableNode)
                {
                    if (Side.Race != Combat.RelatedContract.ParentNode.Owner.Type)
                    {
                        Combat.RelatedContract.ParentNode.Owner.State.ShiftInfluence(InfluenceFactorType.CameToOurDefense, 5, DoPredictionOnly);
                    }
                    Side.Race.GetData().State.ShiftInfluence(InfluenceFactorType.GotInOurWay, 5, DoPredictionOnly);
                    if (!DoPredictionOnly)
                    {
                        if (Combat.RelatedContract.ParentNode.SpyProbesByRace[Side.Race] > 0) Combat.RelatedContract.ParentNode.SpyProbesByRace[Side.Race]--;
                    }
                }
                break;
            case ShipType.ChemicalStorage:
                if (Combat.RelatedContract.ParentNode.TypeData.IsMajorDockableNode)
                {
                    Combat.RelatedContract.ParentNode.ShiftRCIValue(RCIBarType.Environmental, -20, DoPredictionOnly);
                    // The player must have dealt more than a quarter of max hull, using integer
                    // division, for the owner's influence to drop.
                    if (DamageDoneByPlayer > GetMaxHullStrength() / 4) Combat.RelatedContract.ParentNode.Owner.State.ShiftInfluence(InfluenceFactorType.DispersalOfPoisonsIntoOurAtmosphere, 4, DoPredictionOnly);
                }
                break;
            case ShipType.SmugglerFreighter:
                if (Combat.Scenario == ScenarioType.AttackLocalSmugglers &&
                    Combat.RelatedContract.ParentNode.TypeData.IsMajorDockableNode)
                {
                    Combat.RelatedContract.ParentNode.Owner.State.ShiftInfluence(InfluenceFactorType.HelpedWithInternalMatters, 5, DoPredictionOnly);
                    Combat.RelatedContract.ParentNode.ShiftRCIValue(RCIBarType.PublicOrder, 2, DoPredictionOnly);
                    if (!DoPredictionOnly)
                    {
                        // The smuggler stockpile drops by one per kill and is held at zero or
                        // above.
                        Combat.RelatedContract.ParentNode.Stockpile[StockpileItemType.Smugglers]--;
                        if (Combat.RelatedContract.ParentNode.Stockpile[StockpileItemType.Smugglers] < 0) Combat.RelatedContract.ParentNode.Stockpile[StockpileItemType.Smugglers] = 0;
                    }
                }
                break;
            case ShipType.ZeroGravHospital:
                if (!DoPredictionOnly)
                {
                    // Destroying the hospital fully restores the player flagship's hull and
                    // shields.
                    Combat.PlayerShip.HullStrengthLost = 0;
                    Combat.PlayerShip.ShieldStrengthLost = 0;
                }
                break;
            case ShipType.SecurityStation:
                if (!DoPredictionOnly)
                {
                    // Squadrons use a random pilot type for the race that created the station and
                    // are deployed straight away.
                    PilotType pilot = PilotTypeData.GetRandomPilotTypeForRace(Design.CreatedByRace);
                    CombatEncounter.AddSquadronsToCenterpiece(this, World.Instance.DifficultyCombat.SquadronsPerSecurityStation, pilot, false, true);
                    DeploySquadrons();
                }
                break;
            case ShipType.RadialScanner:
                if (!DoPredictionOnly)
                {
                    // No eligible race leaves the switch without spawning anything.
                    List<RaceType> racesEligibleForPirateSpawn = Combat.GetRacesEligibleForRadialScannerPirateSpawn();
                    if (racesEligibleForPirateSpawn.Count <= 0) break;
                    RaceType pirates = racesEligibleForPirateSpawn[World.Instance.CombatRandom.Next(0, racesEligibleForPirateSpawn.Count)];
                    CombatSide pirateSide = CombatSide.Create(CombatSideType.Pirates, pirates);
                    Combat.Sides.Add(pirateSide);
                    // The new pirate side and every existing side are made hostile to each other
                    // in both directions.
                    Combat.DoForSides(delegate (CombatSide side)
                    {
                        if (side == pirateSide) return;
                        side.MakeHostileTo(pirateSide, SideAllegianceChangeReason.RadialScannerPirateSpawn);
                        pirateSide.MakeHostileTo(side, SideAllegianceChangeReason.RadialScannerPirateSpawn);
                    });
                    Armada newPirateArmada = World.Instance.CreateNewPirateArmada(10);
                    // The pirate armada is seeded within 7000 of the player flagship, and two more
                    // pirate fleet nodes are created to auto-resolve against the contract node.
                    ZenmevelPoint location = Combat.PlayerShip.WorldLocation.GetRandomPointWithinDistance(World.Instance.CombatRandom, 7000, 7000);
                    Combat.SeedArmada(location, newPirateArmada, pirateSide, pirates, PilotType.None, false);
                    for (int i = 0; i < 2; i++)
                    {
                        MetaMapNode newNode = MetaMapNode.CreateNewOnServerOnly(MetaMapNodeType.PirateFleet, Combat.RelatedContract.ParentNode.Location, pirates.GetData());
                        newNode.PopulateAsPirateEsqueFleet(1, 10);
                        newNode.ScheduleAutoResolveCombatAgainst(Combat.RelatedContract.ParentNode);
                    }
                }
                break;
        }
        
        // Credit is paid only for real runs in which the player did damage; influence losses below
        // run in both modes.
        if (DamageDoneByPlayer > 0 && !DoPredictionOnly) ApplyAmountOfCreditToGain(Side, Design.TypeData.Type, DamageDoneByPlayer, GetMaxHullStrength(), DoPredictionOnly);

        ApplyInfluenceLosses(Side, GetArmadaIfAny(), Design.TypeData.Type, DamageDoneByPlayer, GetMaxHullStrength(), DoPredictionOnly);

        if (!DoPredictionOnly)
        {
            RecordLossAgainstArmadaIfAny();
        }
        if(Design.TypeData.OnDeath_RCIType != RCIBarType.None && Combat.RelatedContract.ParentNode.TypeData.IsMajorDockableNode) Combat.RelatedContract.ParentNode.ShiftRCIValue(Design.TypeData.OnDeath_RCIType, Design.TypeData.OnDeath_RCIMagnitude, DoPredictionOnly);
        if (Design.TypeData.OnDeath_KillsPopulationType != ProfessionType.None)
        {
            // A preview reports the configured quantity, while a real run reports the number
            // actually killed, and only when it is above zero.
            if (DoPredictionOnly)
            {
                Contract.AddConsequence(ConsequenceType.LosePopulation, DoPredictionOnly, Design.TypeData.OnDeath_KillsPopulationType.GetData().Name, Design.TypeData.OnDeath_KillsPopulationQuantity.ToString());
            }
            else
            {
                int amount = Combat.RelatedContract.ParentNode.KillPopulation( Design.TypeData.OnDeath_KillsPopulationType, Design.TypeData.OnDeath_KillsPopulationQuantity,false, true, false, false);
                if (amount > 0) Contract.AddConsequence(ConsequenceType.PopulationKilled, DoPredictionOnly, Design.TypeData.OnDeath_KillsPopulationType.GetData().Name, amount.ToString());
            }
        }
        if (Design.TypeData.OnDeath_RemovesStockpileType != StockpileItemType.None)
        {
            MetaMapNode nodeToUse = Combat.RelatedContract.ParentNode;
            // A node that cannot be docked at hands the stockpile loss to the node it is docked
            // at, and nothing happens if there is none.
            if (!nodeToUse.TypeData.IsDockableNode) nodeToUse = nodeToUse.GetNodeIsDockedAt(false, false);
            if (nodeToUse != null)
            {
                if (DoPredictionOnly)
                {
                    Contract.AddConsequence(ConsequenceType.LoseStockpile, DoPredictionOnly, Design.TypeData.OnDeath_RemovesStockpileType.GetData().Name, Design.TypeData.OnDeath_RemovesStockpileAmount.ToString());
                }
                else
                {
                    // The removed amount is clamped between zero and what is in stock, so removing
                    // 50 from a stock of 30 takes 30 and reports 30.
                    float out_amount = Design.TypeData.OnDeath_RemovesStockpileAmount;
                    if (out_amount > nodeToUse.Stockpile[Design.TypeData.OnDeath_RemovesStockpileType]) out_amount = nodeToUse.Stockpile[Design.TypeData.OnDeath_RemovesStockpileType];
                    if (out_amount < 0) out_amount = 0;

                    nodeToUse.Stockpile[Design.TypeData.OnDeath_RemovesStockpileType] -= out_amount;

                    // For insurgents and demonstrators population is also killed, and the reported
                    // amount is capped at the number killed.
                    if (Design.TypeData.OnDeath_RemovesStockpileType == StockpileItemType.AntiFederationInsurgents ||
                        Design.TypeData.OnDeath_RemovesStockpileType == StockpileItemType.AntiFederationDemonstrators)
                    {
                        int amountPopKilled = nodeToUse.KillPopulation( Design.TypeData.OnDeath_KillsPopulationType, Design.TypeData.OnDeath_RemovesStockpileAmount, false, false, false, false);
                        if (out_amount > amountPopKilled) out_amount = amountPopKilled;
                    }
                    Contract.AddConsequence(ConsequenceType.StockpileDestroyed, DoPredictionOnly, Design.TypeData.OnDeath_RemovesStockpileType.GetData().Name, out_amount.ToString("0"));
                }
            }
        }
        if (Design.TypeData.OnDeath_NodeModifierType != MetagameModifierType.None)
        {
            if (DoPredictionOnly)
            {
                // Duration is shown in whole units of one twentieth, rounded down, so a duration
                // of 130 shows as 6.
                Contract.AddConsequence(ConsequenceType.GainRCIModifier, DoPredictionOnly, Design.TypeData.OnDeath_NodeModifierType.GetData().Name, Mathf.FloorToInt(Design.TypeData.OnDeath_NodeModifierDuration / 20f).ToString());
            }else Combat.RelatedContract.ParentNode.Modifiers.Add(MetagameModifier.Create(Design.TypeData.OnDeath_NodeModifierType, Design.TypeData.OnDeath_NodeModifierDuration));
        }

        if (Design.TypeData.OnDeath_RaceModifierType != MetagameModifierType.None)
        {
            if (DoPredictionOnly)
            {
                Contract.AddConsequence(ConsequenceType.GainRCIModifier, DoPredictionOnly, Design.TypeData.OnDeath_RaceModifierType.GetData().Name, Mathf.FloorToInt(Design.TypeData.OnDeath_RaceModifierDuration / 20f).ToString());
            }
            else Combat.RelatedContract.ParentNode.Owner.State.Modifiers.Add(MetagameModifier.Create(Design.TypeData.OnDeath_RaceModifierType, Design.TypeData.OnDeath_RaceModifierDuration));
        }

        if (!DoPredictionOnly) EmitOnDeathParticleEffects();
    }
    #endregion
    #region CREDIT AND INFLUENCE STUFF

    /// <summary>
    /// Returns the credit for a kill and, on a real run, adds it to the combat's total. The ratio
    /// is player damage over max hull, capped at 1. Smugglers and spy probes in their own scenarios
    /// pay 400 at 10%; deployable ships pay by scale; non-deployable centerpieces and goodies pay
    /// in 25% steps. Every award is then divided by 8, so a centerpiece at a ratio of 0.6 yields
    /// 192 / 8 = 24 and a large ship at 0.8 yields 6 / 8 = 0.75.
    /// </summary>
    public static double ApplyAmountOfCreditToGain(CombatSide Side, ShipType ShipType, int EffectiveDamageFromPlayer, int MaxHullStrength, bool DoPredictionOnly)
    {
        // No credit when there is no side or combat, or when the side does not grant credit for
        // kills against it.
        if (Side == null || Combat == null) return 0;
        else if (!Side.GetShouldShipKillsAgainsMeGrantCredit()) return 0;

        double creditGained = 0;
        float ratio = (float)EffectiveDamageFromPlayer / (float)MaxHullStrength;
        if (ratio > 1) ratio = 1;
        if (ShipType == ShipType.SmugglerFreighter && 
            Combat.Scenario == ScenarioType.AttackLocalSmugglers)
        {
            if (ratio >= 0.1f) creditGained = 400f;
        }
        else if (Combat.Scenario == ScenarioType.AttackLocalSpyProbes &&
            ShipType.GetData().IsSpyProbe)
        {
            if (ratio >= 0.1f) creditGained = 400f;
        }
        else if (!ShipType.GetData().IsNonDeployable)
        {
            switch (ShipType.GetData().Scale)
            {
                // Medium ships need the full hull from the player, large ships 75% and giant,
                // unique or boss ships 50%; other scales earn nothing.
                case ShipScale.Medium: if (ratio >= 1) creditGained = 3; break;
                case ShipScale.Large: if (ratio >= 0.75f) creditGained = 6; break;
                case ShipScale.Giant:
                case ShipScale.Unique:
                case ShipScale.Boss: if (ratio >= 0.50f) creditGained = 12; break;
            }
        }
        else if (ShipType.GetData().MayBeCenterpiece)
        {
            // The centerpiece kill is counted for the player on a real run whatever the ratio,
            // even when no credit results.
            if (!DoPredictionOnly) Combat.NumberOfMainShipKillsAttributedToPlayer++;
            if(ratio >= 1) creditGained = Mathf.RoundToInt(400f);
            else if (ratio >= 0.75f) creditGained = Mathf.RoundToInt(288f);
            else if (ratio >= 0.50f) creditGained = Mathf.RoundToInt(192f);
            else if (ratio >= 0.25f) creditGained = Mathf.RoundToInt(80f);

            if (ratio >= 0.25f && creditGained < 20) creditGained = 20;
        }
        else if (ShipType.GetData().IsCivilianGoodie || ShipType.GetData().IsDefensiveGoodie)
        {
            if (ratio >= 1) creditGained = 90;
            else if (ratio >= 0.75f) creditGained = 50;
            else if (ratio >= 0.50f) creditGained = 30;
            else if (ratio >= 0.25f) creditGained = 10;
        }

        creditGained = creditGained / 8d;
        if(creditGained > 0 && !DoPredictionOnly)Combat.CreditGainedInCombat += creditGained;
        return creditGained;
    }

#endregion
}
