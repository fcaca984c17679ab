/*
 * Handles the combat and diplomacy checks for one map node: orbital bombardment, ground invasion,
 * surrender and the capture of planets, plus friendliness and spy-target tests, population-trend
 * changes, event endings and picking a random armada. The daily bombardment and ground-invasion
 * steps reduce population through the Autoresolve damage helpers. When a target's population runs
 * out, they call FlipPlanet, which picks the capturing race and logs the capture for both sides.
 * Ground combat keeps its state on the node between days: invading troops and resistance fighters
 * per race in MinorityPopulation, and a fractional prisoner accumulator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class MetaMapNode
{
    /// <summary>
    /// Allows the equilibrium population plus 5%, rounded up, unless the owner's equilibrium state
    /// is Crowded, in which case the cap is the equilibrium itself. For example, an equilibrium of
    /// 200 gives 210 and 201 gives 212.
    /// </summary>
    private int GetMaxPopulation()
    {
        int max = this.GetEquilibriumPopulation();
        if (this.Owner.State.EqulibriumConsequenceState != RaceStatus.Crowded)
        {
            max = Mathf.CeilToInt((float)max * 1.05f);
        }
        return max;
    }

    /// <summary>
    /// Adds up the power of the finished defense armadas, adds flat tech bonuses only if that sum
    /// is positive, and scales the total down by 70*30*20 = 42000. For example, a single armada
    /// worth 840 after multipliers gives 0.02.
    /// </summary>
    private float GetOrbitalBombardmentStrength()
    {
        float strength = 0;
        for (int index = 0; index < this.DefenseArmadas.Count; index++) {
            Armada armada = DefenseArmadas[index];
            // Armadas that still have construction left do not count toward bombardment.
            if (armada.PlayerOnly_PortionConstructionRemaining > 0) continue;
            float power = armada.BasePowerLevel*Owner.State.GetShipAutoResolveMultiplier(armada.IsConsideredShipGroup);
            strength += power;
        }
        // With no usable armada the result is zero, so researched techs cannot produce bombardment
        // on their own.
        if (strength <= 0) return 0;
        // Only techs from SolettaArray up to the end of the enum are checked, and only those with
        // a positive bombardment addition are added.
        for (TechType techTypeData = TechType.SolettaArray; techTypeData < TechType.Length; techTypeData++) {
            if (!this.Owner.State.ResearchedTechs[techTypeData]) continue;
            if (techTypeData.GetData().OrbitalBombardmentAddition <= 0) continue;
            strength += techTypeData.GetData().OrbitalBombardmentAddition;
        }
        strength /= 70f;
        strength /= 30f;
        strength /= 20f;
        return strength;
    }

    /// <summary>
    /// Decides whether this node must treat Other as friendly, testing the cases in a fixed order
    /// where the first rule that applies decides. Those cases are Obscura invasion, pirates in
    /// Betrayal mode, player-owned nodes scaled by the player's outpost count and this owner's
    /// influence, and finally race-level friendship, attitude and war state.
    /// </summary>
    public bool GetMustBeFriendlyTowards(MetaMapNode Other) {
        if (this.Owner.State.IsObscuraInvadedRace || Other.Owner.State.IsObscuraInvadedRace) {
            // An Obscura-invaded owner is friendly to minor dockable nodes. Otherwise, when either
            // side is Obscura-invaded, nodes of different races are never friendly.
            if (this.Owner.State.IsObscuraInvadedRace && Other.TypeData.IsDockableNode && !Other.TypeData.IsMajorDockableNode) return true;
            if (this.Owner.Type != Other.Owner.Type) return false;
        }
        // In Betrayal mode a pirate fleet is friendly to every race that is not
        // Betrayal-controlled, and only to those.
        if (World.Instance.GameMode == GameModeType.Betrayal_EXP1) {
            if (this.TypeData.IsPirateFleet) return !Other.Owner.State.IsBetrayalControlledRace;
            if (Other.TypeData.IsPirateFleet) return !this.Owner.State.IsBetrayalControlledRace;
        }
        // A recently and successfully defended player outpost gets a grace period: friendliness is
        // forced while the last defense date is later than the current month minus the
        // difficulty's minimum gap.
        if (Other.GetIsPlayerOwned(true) && World.Instance.GameMode != GameModeType.Betrayal_EXP1) {
            if (Other.LastDateSuccessfullyDefendedByPlayer > 0 && Other.LastDateSuccessfullyDefendedByPlayer > World.Instance.SolarMonths - World.Instance.DifficultyStrategic.MinMonthsBetweenPlayerOutpostDefenseAndNextAttack) return true;
            int cnt = World.Instance.GetNumberOfPlayerOwnedOutposts();
            // With more than four player outposts, pirates and owners with zero or negative
            // influence are never friendly. Any owner that gets past this check has positive
            // influence, so the -20 threshold below always returns true.
            if (cnt > 4) {
                if (this.TypeData.IsPirateFleet) return false;
                if (this.Owner.State.Influence <= 0) return false;
            }
            bool isFriendly;
            // The threshold rises as the player owns more outposts. For example, with 2 outposts
            // and influence -80, -80 <= -75 sets isFriendly, so the method returns false. At
            // influence -70 it returns true.
            switch (cnt) {
                case 0: isFriendly = this.Owner.State.Influence <= -90; break;
                case 1: isFriendly = this.Owner.State.Influence <= -90; break;
                case 2: isFriendly = this.Owner.State.Influence <= -75; break;
                case 3: isFriendly = this.Owner.State.Influence <= -50; break;
                default:
                case 4: isFriendly = this.Owner.State.Influence <= -20; break;
            }
            return !isFriendly;
        }
        // For two non-pirate nodes, a Betrayal-controlled side is friendly only to its own race.
        // After that, any of the following makes them friendly: race-level friendship, an attitude
        // above -10 toward an outpost, a trade fleet heading to this owner, or a non-fleet node
        // with no attack in either direction. Two pirate fleets are always friendly to each other.
        if (!Other.TypeData.IsPirateFleet && !this.TypeData.IsPirateFleet) {
            if (this.Owner.State.IsBetrayalControlledRace || Other.Owner.State.IsBetrayalControlledRace) {
                if (this.Owner.Type != Other.Owner.Type) return false;
            }
            if (this.Owner.State.GetMustBeFriendlyTowards(Other.Owner.Type)) return true;
            if (Other.TypeData.IsOutpost && this.Owner.State.GetAttitude(Other.Owner.Type) > -10) return true;
            if (Other.TypeData.Type == MetaMapNodeType.TradeFleet && Other.Destination != null && Other.Destination.Owner.Type == this.Owner.Type) return true;
            if (!Other.TypeData.IsFleetNode && !this.Owner.State.GetIsAttacking(Other.Owner.State) && !Other.Owner.State.GetIsAttacking(this.Owner.State)) return true;
        } else if (Other.TypeData.IsPirateFleet && this.TypeData.IsPirateFleet) return true;
        return false;
    }

    /// <summary>
    /// A race cannot spy on itself or on an alliance partner, and Evuck may spy on everyone else.
    /// Other races may spy only while their attitude toward the owner is below the requirement:
    /// below 0 for honorable races and below 50 for the rest.
    /// </summary>
    public bool GetIsValidSpyTarget(RaceType SpyingRace) {
        if (SpyingRace == this.Owner.Type) return false;
        if (SpyingRace.GetData().State.CurrentAlliance != AllianceType.None && SpyingRace.GetData().State.CurrentAlliance == this.Owner.State.CurrentAlliance) return false;
        if (SpyingRace == RaceType.Evuck) return true;
        float attitudeRequired;
        if (SpyingRace.GetData().IsHonorable) attitudeRequired = 0; else attitudeRequired = 50;
        if (SpyingRace.GetData().State.GetAttitude(this.Owner.Type) >= attitudeRequired) return false;
        return true;
    }

    /// <summary>
    /// Gives +1 power to one randomly chosen defense armada whose base power is under the owner's
    /// average plus 5. For example, with an average of 20, only armadas below 25 can be picked.
    /// Nothing happens if there are no armadas or none are weak enough.
    /// </summary>
    private void DoArmadaImprovement() {
        if (this.DefenseArmadas.Count <= 0) return;

          int averageArmadaLevel = this.Owner.State.GetAverageBaseArmadaPower();
          int threshold = averageArmadaLevel + 5;
          List<Armada> armadasWeakerThanAverage = new List<Armada>();
          for (int i = 0; i < this.DefenseArmadas.Count; i++)
          {
            if (this.DefenseArmadas[i].BasePowerLevel >= threshold) continue;
            armadasWeakerThanAverage.Add(this.DefenseArmadas[i]);
          }
          if (armadasWeakerThanAverage.Count <= 0) { return; }

          Armada theArmadaToImprove = armadasWeakerThanAverage[Configuration.PermanentRandom.Next(0, armadasWeakerThanAverage.Count)];
          theArmadaToImprove.AddPower(1);  //add one power
          // Consistency checks run right after the power change so that values derived from power
          // stay in step with it.
          theArmadaToImprove.DoConsistencyChecks();
    }

    /// <summary>
    /// Replaces this node's population trend with trendType in the given direction. An active trend
    /// of a different type first gets an ending consequence. Consequences are always added, but in
    /// prediction mode the node's trend fields are left untouched, so the same call can preview the
    /// outcome.
    /// </summary>
    public void ImmediatelyChangeRCITrend(RCIBarType trendType, bool trendDirection, bool DoPredictionOnly)
    {
        if (this.Owner.State.IsBetrayalControlledRace) return;
        // A call with the same type as the running trend does not produce an end message, even if
        // the direction flips.
        if (this.TrendingRCIValue != trendType && this.TrendingRCIValue != RCIBarType.None)
        {
            float thisTrendValueToDisplay = this.GetRCIImpact(this.TrendingRCIValue, RCIImpact.DisplayOnly_LiteralValue);
            if (this.TrendingPositive) Contract.AddConsequence(ConsequenceType.RCITrendEnd_Positive, DoPredictionOnly, this.IndividualName, this.TrendingRCIValue.GetData().Name, thisTrendValueToDisplay.ToString(), RCIRangeTypeData.GetRangeFor(thisTrendValueToDisplay).GetData().Name);
            else Contract.AddConsequence(ConsequenceType.RCITrendEnd_Negative, DoPredictionOnly, this.IndividualName, this.TrendingRCIValue.GetData().Name, thisTrendValueToDisplay.ToString(), RCIRangeTypeData.GetRangeFor(thisTrendValueToDisplay).GetData().Name);
        }

        if (! DoPredictionOnly)
        {
            this.TrendingRCIValue = trendType;
            this.TrendingPositive = trendDirection;
            // The duration is a random draw between 3 and 15, divided by 0.1 and rounded up, which
            // gives roughly 30 to 150 months.
            this.TrendRemainingMonths = Mathf.CeilToInt(Configuration.PermanentRandom.NextInclus(3, 15) / 0.1f);
        }
        float trendValueToDisplay = this.GetRCIImpact(trendType, RCIImpact.DisplayOnly_LiteralValue);
        if (trendDirection) Contract.AddConsequence(ConsequenceType.ImmediatelyChangeRCITrend_Positive, DoPredictionOnly, this.IndividualName, trendType.GetData().Name, trendValueToDisplay.ToString(), RCIRangeTypeData.GetRangeFor(trendValueToDisplay).GetData().Name);
        else Contract.AddConsequence(ConsequenceType.ImmediatelyChangeRCITrend_Negative, DoPredictionOnly, this.IndividualName, trendType.GetData().Name, trendValueToDisplay.ToString(), RCIRangeTypeData.GetRangeFor(trendValueToDisplay).GetData().Name);
    }

    /// <summary>
    /// Returns the reason trends cannot start on this planet, or Unknown when nothing blocks them.
    /// Betrayal control and the DisableRCITrends conduct are checked first. After that, the last of
    /// the owner's actions that halts trends decides the reason.
    /// </summary>
    public AbilityUseResultType GetHasTrendStopper()
    {
        if (this.Owner.State.IsBetrayalControlledRace) return AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow_Betrayal;

        if (World.Instance.EnabledConducts.Contains(ConductType.DisableRCITrends)) return AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow_RCITrendsDisabled;

        AbilityUseResultType stoppingReason = AbilityUseResultType.Unknown;
        this.Owner.State.DoForActions(action => 
        {
            if (action.TypeData.HaltsRCITrendsWith != AbilityUseResultType.Unknown) {
                stoppingReason = action.TypeData.HaltsRCITrendsWith;
            }
        });
        if (stoppingReason != AbilityUseResultType.Unknown) return stoppingReason;

        return AbilityUseResultType.Unknown;
    }

    /// <summary>
    /// The event's end logic runs before the event is cleared, so that logic still sees this node
    /// with its event set. Afterwards a random cooldown is queued on the world's event slots, but
    /// only when the draw is above zero.
    /// </summary>
    public void EndCurrentEvent(bool FromNormalExpiration)
    {
        if (this.CurrentEvent == null) return;
        this.CurrentEvent.Type.GetData().DoEventEndLogic(this, FromNormalExpiration);
        this.CurrentEvent.EndingDate = (float)World.Instance.SolarMonths;
        this.CurrentEvent = null;
        int newSlot = Configuration.PermanentRandom.NextInclus(World.Instance.DifficultyStrategic.EventSlotCooldownMin, World.Instance.DifficultyStrategic.EventSlotCooldownMax);
        if (newSlot > 0) World.Instance.EventSlotCooldowns.Add(newSlot);
    }

    /// <summary>
    /// Pools this node's defense armadas with those of every other node docked here, except the
    /// home fleet, and returns one at random. It returns null when the pool is empty.
    /// </summary>
    public Armada GetRandomNonPlayerShipInOrbit()
    {
        List<Armada> eligibleTargets = new List<Armada>();
        eligibleTargets.AddRange(this.DefenseArmadas);

        World.Instance.DoForNodesMeeting(node => {
            if (node.GetNodeIsDockedAt(false, false) != this) return false;
            // This node's own armadas were already added above, so skipping it avoids counting
            // them twice.
            if (node == this) return false;  //don't need to double-up
            if (node.TypeData.Type == MetaMapNodeType.HomeFleet) return false;
            return true;
        }, node => {
            eligibleTargets.AddRange(node.DefenseArmadas);
        });

        Armada toReturn = null;
        if (eligibleTargets.Count > 0) toReturn = eligibleTargets[Configuration.PermanentRandom.Next(0, eligibleTargets.Count)];
        return toReturn;
    }

    /// <summary>
    /// The per-race minority array is created on first use, so callers can add to any race and
    /// minority type without setting it up first.
    /// </summary>
    public void AddMinorityPopulation(RaceType Race, MinorityPopulationType Minority, int Amount) {
        if (this.MinorityPopulation[Race] == null) this.MinorityPopulation[Race] = new ZenmevelEnumIndexedArray_MinorityPopulationType<int>(MinorityPopulationType.Length);
        this.MinorityPopulation[Race][Minority] += Amount;
    }

    /// <summary>
    /// Only major dockable nodes can surrender, and only when the population is at or below the
    /// owner's surrender threshold and the attacker accepts surrender. An attacker that prefers a
    /// truce records the truce start month for both races and the planet is not taken. Otherwise
    /// the planet changes hands and true is returned.
    /// </summary>
    public bool CheckForSurrender(MetaMapNode Attacker) {
        if (!this.TypeData.IsMajorDockableNode) return false;
        int popTotal = this.GetTotalPopulation(false);
        if (popTotal > this.Owner.SurrenderThreshold) return false; //this means that the people won't surrender, even if their troops are non-existent

        if (Attacker.Owner.NeverAllowsSurrender) return false; //this means that the attacker won't ever stop attacking just because you're below the surrender threshold

        if (Attacker.Owner.DoesTruceInsteadOfSurrender) {
            Attacker.Owner.State.MonthTruceStartedTowardsRace[this.Owner.Type] = (float)World.Instance.SolarMonths;
            this.Owner.State.MonthTruceStartedTowardsRace[Attacker.Owner.Type] = (float)World.Instance.SolarMonths;
            return false;
        }

        // Between 75% and 90% of the population becomes prisoners and the rest becomes resistance.
        // For example, 100 people with a draw of 0.8 give 80 prisoners and 20 resistance fighters,
        // both recorded under the losing race.
        int prisoners = Mathf.RoundToInt(Configuration.PermanentRandom.NextFloat(
            0.75f,
            0.9f) * popTotal);
        int resistance = popTotal - prisoners;
        this.MinorityPopulation[this.Owner.Type][MinorityPopulationType.Prisoner] += prisoners;
        this.MinorityPopulation[this.Owner.Type][MinorityPopulationType.ResistanceFighter] += resistance;
        // The whole population is killed after it has been moved into the minority counts, so the
        // new owner starts with no regular population.
        this.KillPopulation(popTotal, true, true, false, false);
        // The losing race is saved before the takeover, since the takeover changes this.Owner.
        RaceType losingRace = this.Owner.Type;
        DoActualPlanetTakeoverLogic(Attacker.Owner.Type, losingRace, this);

        RaceAction action = RaceAction.Create(losingRace.GetData().State, RaceActionType.SurrenderedPlanet);
        action.TargetNode = this;
        action.RelatedRaceType = Attacker.Owner.Type;
        losingRace.GetData().State.PassiveLogAction(action);
        action = RaceAction.Create(Attacker.Owner.State, RaceActionType.CapturedPlanet);
        action.TargetNode = this;
        action.RelatedRaceType = losingRace;
        Attacker.Owner.State.PassiveLogAction(action);
        return true;
    }

    /// <summary>
    /// Runs one day of this node's bombardment against Target and returns true only if the target
    /// was captured. Attackers that never capture planets and invincible targets stop at once.
    /// Honorable attackers skip the damage but still capture a target whose population is already
    /// at 1 or less. Log output is only written when the target is the node the home fleet is
    /// docked at.
    /// </summary>
    private bool DoOneDayOfOrbitalBombardment(MetaMapNode Target)
    {
        bool Logging = Configuration.GetShouldLog(LoggingType.GroundCombatAndOrbitalBombardment) && Target == World.Instance.GetHomeFleetDockedNode(false, false);
        if (Logging) { loggingBuffer.Clear(); loggingBuffer.Add("DoOneDayOfOrbitalBombardment"); }
        if (this.Owner.WillNotCapturePlanets)
        {
            if (Logging) { loggingBuffer.Add(Environment.NewLine).Add("we're sissy utopian robots, NO we're not going to bombard or invade a planet.  We're just going to fly around up here and get shot at.  Done here"); ZenmevelDebugging.ZenmevelDebugLog(loggingBuffer.ToString(), Verbosity.Silent); loggingBuffer.Clear(); }
            return false;
        }
        if (Target.GetIsInvincible())
        {
            if (Logging) { loggingBuffer.Add(Environment.NewLine).Add("planet is invincible, done here"); ZenmevelDebugging.ZenmevelDebugLog(loggingBuffer.ToString(), Verbosity.Silent); loggingBuffer.Clear(); }
            return false;
        }
        else
        {
            if (this.Owner.IsHonorable)
            {
                this.MostRecentDay_NPCCombatRecord.RecordHonorableAttackerRefrainedFromOrbitalBombardment(this, Target);
                if (Logging)
                {
                    loggingBuffer.Add(Environment.NewLine).Add("Skipping orbital bombardment check because we (")
                                                               .Add(this.Owner.Type.ToString())
                                                               .Add(") are too honorable to bombard an inhabited planet.");
                }
            }
            else
            {
                if (World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StartRecordingAgainstSample("Orbital Bombardment");
                double rawStrength = this.GetOrbitalBombardmentStrength();
                double divisor = World.Instance.DifficultyStrategic.AutoresolveRateOfChangeDivisor_Bombing;
                // The effective daily strength is the raw strength times the owner's bombing
                // speed, divided by the difficulty divisor and then by the target's protection
                // multiplier. For example, raw 0.5, speed 1, divisor 5 and protection 2 give 0.05.
                double orbitalBombardmentStrength = rawStrength * this.Owner.BombingSpeedMultiplier / divisor;
                if (Logging)
                {
                    loggingBuffer.Add(Environment.NewLine).Add("Doing Orbital Bombardment Check")
                                                               .Add(Environment.NewLine).Add("Target:").Add(Target.TypeData.Type.ToString()).Add(Target.IndividualName)
                                                               .Add(Environment.NewLine).Add("rawStrength = this.GetOrbitalBombardmentStrength() = ").Add(rawStrength.ToString())
                                                               .Add(Environment.NewLine).Add("divisor = World.Instance.DifficultyStrategic.AutoresolveRateOfChangeDivisor_Bombing = ").Add(divisor.ToString())
                                                               .Add(Environment.NewLine).Add("orbitalBombardmentStrength = rawStrength / divisor = ").Add(orbitalBombardmentStrength.ToString());
                }
                double resistance = Target.GetAntiBombingProtectionMultiplier_Population();
                orbitalBombardmentStrength /= resistance;
                if (Logging)
                {
                    loggingBuffer.Add(Environment.NewLine).Add("resistance = Target.GetAntiBombingProtectionMultiplier_Population() = ").Add(resistance.ToString())
                                                               .Add(Environment.NewLine).Add("orbitalBombardmentStrength /= resistance = ").Add(orbitalBombardmentStrength.ToString());
                }
                Target.Autoresolve_TakePartialPopulationDamageFromOrbitalBombardment(orbitalBombardmentStrength, this);
                if (World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("Orbital Bombardment");
            }

            // A population of one or less counts as empty here, so bombardment alone can capture a
            // planet once the pilots land.
            if (Target.GetTotalPopulation(false) <= 1 && !this.Owner.WillNotCapturePlanets)
            {
                FlipPlanet(Owner.Type, this, Target, true);
                if (Logging) { loggingBuffer.Add(Environment.NewLine).Add("checked for bombardment and flipping-by-landing-pilots, flipped!  Done here"); ZenmevelDebugging.ZenmevelDebugLog(loggingBuffer.ToString(), Verbosity.Silent); loggingBuffer.Clear(); }
                return true;
            }
            else
            {
                if (Logging) { loggingBuffer.Add(Environment.NewLine).Add("checked for bombardment and flipping-by-landing-pilots, no flip done here"); ZenmevelDebugging.ZenmevelDebugLog(loggingBuffer.ToString(), Verbosity.Silent); loggingBuffer.Clear(); }
                return false;
            }
        }
    }
    /// <summary>
    /// Captures Target and logs the result for both races. Ground forces of each race other than
    /// the current owner are weighed to choose the new owner. The original owner wins if an
    /// honorable race on the ground has a non-negative attitude toward it in both directions, or if
    /// it has ground strength of its own. Failing that, the strongest ground race wins, and with no
    /// ground forces the attacker takes the planet.
    /// </summary>
    private static void FlipPlanet(RaceType AttackingRace, MetaMapNode OriginNodeOrNull, MetaMapNode Target, bool isDroppingShipCrews)
    {
        RaceType originalOwner = Target.OriginalOwner;

        RaceType capturingRace;
        ZenmevelEnumIndexedArray_RaceType<int> groundStrength = new ZenmevelEnumIndexedArray_RaceType<int>(RaceType.Length);
        bool haveAllyWithOriginalAttitude = false;
        RaceType strongestGroundRace = RaceType.None;
        int strongestGroundStrength = 0;
        // Only races from Acutian up to the end of the enum are scanned.
        for (RaceType type = RaceType.Acutian; type < RaceType.Length; type++)
        {
            if (type == Target.Owner.Type) continue;
            int total = Target.MinorityPopulation[type][MinorityPopulationType.ResistanceFighter] + Target.MinorityPopulation[type][MinorityPopulationType.InvadingGroundTroop];
            if (total <= 0) continue;
            // Ground strength is resistance fighters plus invading troops, times the race's ground
            // multiplier, rounded up. For example, 7 troops at 1.5 give 11.
            groundStrength[type] = Mathf.CeilToInt((float)total * type.GetData().State.GetGlobalGroundCombatMultiplier());
            if (type.GetData().IsHonorable && originalOwner != RaceType.None && 
             type.GetData().State.GetAttitude(originalOwner) >= 0 &&
             originalOwner.GetData().State.GetAttitude(type) >= 0)
            {
                haveAllyWithOriginalAttitude = true;
            }
            // The strict comparison means that on a tie the race reached first in enum order stays
            // strongest.
            if (strongestGroundRace == RaceType.None || strongestGroundStrength < groundStrength[type])
            {
                strongestGroundRace = type;
                strongestGroundStrength = groundStrength[type];
            }
        }

        if (originalOwner != RaceType.None &&
            originalOwner != Target.Owner.Type &&
            haveAllyWithOriginalAttitude)
        {
            capturingRace = originalOwner;
        }
        else if (originalOwner != RaceType.None &&
            originalOwner != Target.Owner.Type &&
            groundStrength[originalOwner] > 0)
        {
            capturingRace = originalOwner;
        }
        else if (strongestGroundRace != RaceType.None &&
            strongestGroundRace != Target.Owner.Type)
        {
            capturingRace = strongestGroundRace;
        }
        else
        {
            capturingRace = AttackingRace;
        }
        RaceType battledFor = Target.Owner.Type;

        DoActualPlanetTakeoverLogic(capturingRace, battledFor, Target);

        // When pilots landed from an orbiting fleet, the first armada of that fleet pays 10 power.
        if (isDroppingShipCrews && OriginNodeOrNull != null && OriginNodeOrNull.DefenseArmadas.Count > 0)
        {
            OriginNodeOrNull.DefenseArmadas[0].LosePower(10);
        }

        RaceActionType capturerType = RaceActionType.CapturedPlanet;
        RaceActionType defenderType = RaceActionType.WentDownFightingOnPlanet;
        // Thoraxians (unless Betrayal-controlled) and Obscura-invaded races log the capture as
        // scouring the population rather than a plain capture.
        if (capturingRace == RaceType.Thoraxian && !capturingRace.GetData().State.IsBetrayalControlledRace) capturerType = RaceActionType.ScouredPopulationAndCapturedPlanet;
        if (capturingRace.GetData().State.IsObscuraInvadedRace) capturerType = RaceActionType.ScouredPopulationAndCapturedPlanet;
        RaceAction action = RaceAction.Create(capturingRace.GetData().State, capturerType);
        action.TargetNode = Target;
        action.RelatedRaceType = battledFor;
        capturingRace.GetData().State.PassiveLogAction(action);
        action = RaceAction.Create(battledFor.GetData().State, defenderType);
        action.TargetNode = Target;
        action.RelatedRaceType = capturingRace;
        battledFor.GetData().State.PassiveLogAction(action);
    }

    /// <summary>
    /// Resolves the day's ground combat for these two parties, also processed the capture if population runs out
    /// </summary>
    private bool CheckForGroundAttackBy(RaceType AttackingRace)
    {
        // RaceState is the attacker's state and OtherRaceState is the defending owner's state.
        RaceState RaceState = RaceTypeExtensionMethods.GetData(AttackingRace).State;
        RaceState OtherRaceState = this.Owner.State;

        // A Betrayal-controlled attacker with an attack beacon on an undefended planet gets
        // automatic reinforcements when its landed troops are weaker than the local ground power.
        // Each of its planets with at least 11 ground soldiers sends one soldier this day.
        if (RaceState != OtherRaceState && RaceState.IsBetrayalControlledRace && this.HasPlayerAttackBeacon && this.DefenseArmadas.Count <= 0 && this.CurrentlyDefendedByAllies_Armadas.Count <= 0)
        {
            float CarriedTroops = this.MinorityPopulation[AttackingRace][MinorityPopulationType.InvadingGroundTroop] * RaceState.GetGlobalGroundCombatMultiplier();
            double DefensePower = this.GetEffectiveLocalGroundPower(true, false);

            if (CarriedTroops < DefensePower) { //If the planet can out-ground-power the carried troops...
                RaceState.DoForPlanets(attackingPlanet => {
                    if (attackingPlanet.Population[ProfessionType.GroundSoldiers] < 11) return;
                    if (attackingPlanet.CurrentDisease != DiseaseType.None && attackingPlanet.Stockpile[StockpileItemType.InfectedPopulation] >= 1 && attackingPlanet.CurrentDisease.GetData().GetIsEligibleFor(this, true)) {//If we have a disease, and transports have been infected by such a disease...
                        //This might be a little complicated, but this applies a disease to the planet under attack if there's already a disease on it...
                        if (this.CurrentDisease == attackingPlanet.CurrentDisease)
                            //Either from the didease already on the planet...
                            this.Stockpile[StockpileItemType.InfectedPopulation] += 1;
                        else
                            //Or with a new disease being applied to the planet
                            attackingPlanet.CurrentDisease.GetData().DoDiseaseStartLogic(this);
                    }
                    // The soldier is removed at home whether or not it is added as a troop. A
                    // Peltian sender kills one person on this planet instead of adding an invading
                    // troop.
                    attackingPlanet.KillPopulation(ProfessionType.GroundSoldiers, 1, false, true, false, false);
                    if (attackingPlanet.Owner.Type == RaceType.Peltian) {
                        this.KillPopulation(1, true, true, true, true); //Kill the infected population...
                    } else {
                        this.MinorityPopulation[AttackingRace][MinorityPopulationType.InvadingGroundTroop] += 1;
                    }
                });
            }
        }

        // If the two races are now in the same alliance, the attacker's landed troops and
        // resistance fighters become expatriates and no combat happens.
        if (RaceState.CurrentAlliance != AllianceType.None && RaceState.CurrentAlliance == OtherRaceState.CurrentAlliance)
        { //if an invading force has become friendly...
            if (this.MinorityPopulation[AttackingRace][MinorityPopulationType.InvadingGroundTroop] > 0) { //Add allies to planet population...
                this.MinorityPopulation[AttackingRace][MinorityPopulationType.Expatriate] += this.MinorityPopulation[AttackingRace][MinorityPopulationType.InvadingGroundTroop];
                this.MinorityPopulation[AttackingRace][MinorityPopulationType.InvadingGroundTroop] = 0;
            }
            if (this.MinorityPopulation[AttackingRace][MinorityPopulationType.ResistanceFighter] > 0) { //Add allies to planet population...
                this.MinorityPopulation[AttackingRace][MinorityPopulationType.Expatriate] += this.MinorityPopulation[AttackingRace][MinorityPopulationType.ResistanceFighter];
                this.MinorityPopulation[AttackingRace][MinorityPopulationType.ResistanceFighter] = 0;
            }
            return false;
        }
        else
        {
            if (this.CanTroopsLandHere)
            {
                if (RaceTypeExtensionMethods.GetData(AttackingRace).WillNotCapturePlanets)
                {
                    if (CurrentlyUnderGroundInvasiontBy_ArmadaCount[AttackingRace] > 0 && this.MinorityPopulation[AttackingRace][MinorityPopulationType.ResistanceFighter] <= 0)
                    {
                        MostRecentDay_NPCCombatRecord.RecordAndorAttackerRefrainedFromInvasion(AttackingRace, this);
                    }
                }
                else
                    {
                    // Each invading armada supports up to 10 troops. For example, 2 armadas and 14
                    // troops on the ground allow up to 6 more. Each one costs a personnel
                    // transport and a soldier from the attacker's planet with the most soldiers
                    // above 10.
                    int maxNumberOfInvadersHere = CurrentlyUnderGroundInvasiontBy_ArmadaCount[AttackingRace] * 10;
                    int numberNeeded = maxNumberOfInvadersHere - this.MinorityPopulation[AttackingRace][MinorityPopulationType.InvadingGroundTroop];
                    if (World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StartRecordingAgainstSample("Troop/Transport Supply");
                    // The loop variable is the troop count itself, so every pass adds one troop.
                    // It stops early when no planet can supply one.
                    for (; this.MinorityPopulation[AttackingRace][MinorityPopulationType.InvadingGroundTroop] < maxNumberOfInvadersHere; this.MinorityPopulation[AttackingRace][MinorityPopulationType.InvadingGroundTroop] += 1)
                    {
                        MetaMapNode bestPlanetToDrawFrom = null;
                        RaceState.DoForPlanets(planet => { //Find a planet to pull ground forces from...
                            if (planet.Population[ProfessionType.GroundSoldiers] <= 10) return;
                            if (planet.Stockpile[StockpileItemType.PersonnelTransports] < 1) return;
                            if (bestPlanetToDrawFrom != null && bestPlanetToDrawFrom.Population[ProfessionType.GroundSoldiers] >= planet.Population[ProfessionType.GroundSoldiers]) return;
                            bestPlanetToDrawFrom = planet;
                        });
                        if (bestPlanetToDrawFrom == null) break; //No available planets to draw from...
                        bestPlanetToDrawFrom.Stockpile[StockpileItemType.PersonnelTransports] -= 1;
                        if (bestPlanetToDrawFrom.CurrentDisease != DiseaseType.None && bestPlanetToDrawFrom.Stockpile[StockpileItemType.InfectedPopulation] >= 1 && bestPlanetToDrawFrom.CurrentDisease.GetData().GetIsEligibleFor(this, true)) {//If we have a disease, and transports have been infected by such a disease...
                            //This might be a little complicated, but this applies a disease to the planet under attack if there's already a disease on it...
                            if (this.CurrentDisease == bestPlanetToDrawFrom.CurrentDisease)
                                //Either from the didease already on the planet...
                                this.Stockpile[StockpileItemType.InfectedPopulation] += 1;
                            else
                                //Or with a new disease being applied to the planet
                                bestPlanetToDrawFrom.CurrentDisease.GetData().DoDiseaseStartLogic(this);
                        }
                        bestPlanetToDrawFrom.KillPopulation(ProfessionType.GroundSoldiers, 1, false, true, false, false); //Fery them in using a single personnel transport, for each point of shortage...
                        // Peltian suppliers kill one defender and end the resupply at once. The
                        // loop increment still adds one troop before it exits.
                        if (bestPlanetToDrawFrom.Owner.Type == RaceType.Peltian){ //Kill the infected Peltian...
                            this.KillPopulation(1, true, true, true, true);
                            break;
                        }
                    }
                    if (World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("Troop/Transport Supply");
                }
            }
            // An attacker that must now be friendly with the owner withdraws. Its troops join the
            // soldiers of its most compatible planet, or are dropped if it has no planet.
            if (this.MinorityPopulation[AttackingRace][MinorityPopulationType.InvadingGroundTroop] > 0) {
                if (RaceState.GetMustBeFriendlyTowards(this.Owner.Type)) {
                    MetaMapNode targetPlanet = RaceState.GetMostCompatibleOwnedPlanet();
                    if (targetPlanet != null) targetPlanet.Population[ProfessionType.GroundSoldiers] += this.MinorityPopulation[AttackingRace][MinorityPopulationType.InvadingGroundTroop];
                    this.MinorityPopulation[AttackingRace][MinorityPopulationType.InvadingGroundTroop] = 0;
                }
            }
            // Combat strength is landed troops plus resistance fighters. Below 1 there is no fight
            // this day.
            float value = this.MinorityPopulation[AttackingRace][MinorityPopulationType.InvadingGroundTroop] + this.MinorityPopulation[AttackingRace][MinorityPopulationType.ResistanceFighter];
            if (value < 1) return false;

            bool Logging = Configuration.GetShouldLog(LoggingType.GroundCombatAndOrbitalBombardment) && this == World.Instance.GetHomeFleetDockedNode(false, false);
            if (Logging)
            {
                loggingBuffer.Clear();
                loggingBuffer.Add(Environment.NewLine).Add("Doing Invasion Check for ").Add(this.IndividualName)
                                                        .Add(" (owner=").Add(this.Owner.Type.ToString())
                                                        .Add(") by attacker ").Add(AttackingRace.ToString());
            }
            if (World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StartRecordingAgainstSample("Ground Invasion");
            if (this.MinorityPopulation[AttackingRace][MinorityPopulationType.InvadingGroundTroop] > 0)
            {
                this.SolarDateOfLastGroundAttack = (float)World.Instance.SolarMonths;
                // Being invaded lowers the owner's attitude toward the attacker, but only while
                // that attitude is still above -50.
                if (this.Owner.State.GetAttitude(AttackingRace) > -50) this.Owner.State.ShiftAttitude(AttackingRace, AttitudeFactorType.InvadedOurPlanet, 0.3f, false);
            }

            // Every daily loss below is scaled by this difficulty divisor.
            value /= World.Instance.DifficultyStrategic.AutoresolveRateOfChangeDivisor_GroundCombat;

            // A player contract on this node doubles the attacker's effect when supporting the
            // invasion and halves it when supporting the defense.
            float currentContractBonusMulti = 1;
            if (World.Instance.PlayerMustFight_Contract != null && World.Instance.PlayerMustFight_Contract.ParentNode == this)
            {
                switch (World.Instance.PlayerMustFight_Contract.TypeData.Type)
                {
                    case ContractType.SupportGroundInvasion_NotPlayerTroops:
                    case ContractType.SupportGroundInvasion_PlayerTroops:
                        currentContractBonusMulti *= 2f;
                        break;
                    case ContractType.SupportGroundDefense:
                        currentContractBonusMulti *= 0.5f;
                        break;
                }
            }
            // Races that use pods as a direct attack deal the boosted value straight to the
            // population, and lose the same unboosted value from their own forces.
            if (RaceState.TypeData.UsesPodsAsDirectAttack)
            {
                this.Autoresolve_TakePartialPopulationDamageFromPeltianQuoteInvasionUnquote(value * currentContractBonusMulti, AttackingRace);
                this.Autoresolve_TakePartialPopulationDamageAsInvasionAggressor(value, AttackingRace);
            }
            else
            {
                float attackerBonus = 1;
                float defenderBonus = 1;

                // Attackers gain +1 per armada by which they outnumber the defenders, capped at 3.
                // For example, 4 attacking armadas against 1 defending give 1+3 = 4, capped to 3.
                int numberOfAttackersDifferenceFromDefenders = this.CurrentlyUnderAttackBy_Armadas.Count - this.DefenseArmadas.Count;
                if (numberOfAttackersDifferenceFromDefenders > 0)
                {
                    attackerBonus += numberOfAttackersDifferenceFromDefenders;
                    if (attackerBonus > 3f) attackerBonus = 3f;
                }
                else if (numberOfAttackersDifferenceFromDefenders < 0)
                {
                    defenderBonus += -numberOfAttackersDifferenceFromDefenders;
                    if (defenderBonus > 10f) defenderBonus = 10f;
                }
                attackerBonus *= currentContractBonusMulti;

                float firePowerOfArea = attackerBonus * RaceState.GetGlobalGroundCombatMultiplier();
                float firePowerOfPlanet = this.GetLocalGroundCombatMultiplier(true, false);

                //how many can we kill from our current forces?
                float ourForcesKillsPlanetRawValue = firePowerOfArea / firePowerOfPlanet;
                float ourForcesKillsPlanet = ourForcesKillsPlanetRawValue * value;

                int localGroundSoldiers = this.Population[ProfessionType.GroundSoldiers];
                if (ourForcesKillsPlanet > localGroundSoldiers) ourForcesKillsPlanet = localGroundSoldiers;
                float localProfChangeToOurAggressor = ourForcesKillsPlanet / ourForcesKillsPlanetRawValue;
                if (localProfChangeToOurAggressor > value) localProfChangeToOurAggressor = value;
                if (localProfChangeToOurAggressor < 0) localProfChangeToOurAggressor = 0;
                this.Autoresolve_TakePartialPopulationDamageAsInvasionAggressor(localProfChangeToOurAggressor, AttackingRace);
                value -= localProfChangeToOurAggressor;
                this.Autoresolve_TakePartialPopulationDamageAsInvasionDefender(ourForcesKillsPlanet, AttackingRace);

                //how many can our local defenders kill?
                float localForcesKillAggressorsRawValue = 10f * firePowerOfArea / firePowerOfPlanet;
                float localForcesKillAggressors = localForcesKillAggressorsRawValue * value;

                int totalLocalPopulation = this.GetTotalPopulation(false);
                if (localForcesKillAggressors > totalLocalPopulation) localForcesKillAggressors = totalLocalPopulation;
                float localChangeToOurAggressor = localForcesKillAggressors / localForcesKillAggressorsRawValue;
                if (localChangeToOurAggressor > value) localChangeToOurAggressor = value;
                if (localChangeToOurAggressor < 0) localChangeToOurAggressor = 0;
                this.Autoresolve_TakePartialPopulationDamageAsInvasionAggressor(localChangeToOurAggressor, AttackingRace);
                value -= localChangeToOurAggressor;

                // Prisoner production is accumulated as a fraction across days. The whole part is
                // taken each time and the remainder carries over. For example, 0.4 carried plus 40
                // * 0.05 gives 2.4, so 2 prisoners and 0.4 kept.
                this.RemainingCiviliansLeftToKillBeforePOW += localForcesKillAggressors * RaceState.TypeData.PrisonerTakingRatio;
                int prisonersProducedThisTick = 0;
                if (this.RemainingCiviliansLeftToKillBeforePOW >= 1)
                    prisonersProducedThisTick = Mathf.FloorToInt(this.RemainingCiviliansLeftToKillBeforePOW);
                this.RemainingCiviliansLeftToKillBeforePOW -= prisonersProducedThisTick;
                this.Autoresolve_TakePartialPopulationDamageAsInvasionDefender(localForcesKillAggressors, AttackingRace);
                // Prisoners are recorded under the owner's race in the minority counts, not in the
                // regular population.
                this.MinorityPopulation[this.Owner.Type][MinorityPopulationType.Prisoner] += prisonersProducedThisTick;
            }

            bool planetFlipped = false;
            // Unlike bombardment, ground combat captures the planet only at zero population. No
            // fleet pays crew power here because no origin node is given.
            if (this.GetTotalPopulation(false) <= 0)
            {
                FlipPlanet(AttackingRace, null, this, false);
                planetFlipped = true;
            }

            if (World.DoProfilingLevel >= ProfilingLevel.AdvancedPerNodeOrPerShipStuff) World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample("Ground Invasion");
            if (Logging)
            {
                loggingBuffer.Add(Environment.NewLine).Add("done checking ground attack, planetFlipped = ").Add(planetFlipped);
                ZenmevelDebugging.ZenmevelDebugLog(loggingBuffer.ToString(), Verbosity.Silent);
                loggingBuffer.Clear();
            }
            return planetFlipped;
        }
    }
    /// <summary>
    /// The inner helper turns the fractional loss into a whole number of casualties. These come
    /// from invading troops first, then from resistance fighters. Any remainder beyond both is
    /// dropped.
    /// </summary>
    private void Autoresolve_TakePartialPopulationDamageAsInvasionAggressor(float amountToLose, RaceType Attacker)
    {
        int armiesRequired = this.Inner_PartialResistanceFighterAndGroundTroopDamage(amountToLose, true, Attacker);
        if (armiesRequired > 0)
        {
            if (this.MinorityPopulation[Attacker][MinorityPopulationType.InvadingGroundTroop] > 0)
            {
                int invasionSoldierLoss = armiesRequired;
                if (invasionSoldierLoss > this.MinorityPopulation[Attacker][MinorityPopulationType.InvadingGroundTroop])
                    invasionSoldierLoss = this.MinorityPopulation[Attacker][MinorityPopulationType.InvadingGroundTroop];

                this.MinorityPopulation[Attacker][MinorityPopulationType.InvadingGroundTroop] -= invasionSoldierLoss;
                armiesRequired -= invasionSoldierLoss;
            }
            if (armiesRequired > 0)
            {
                int captiveSoldierLoss = armiesRequired;
                if (captiveSoldierLoss > this.MinorityPopulation[Attacker][MinorityPopulationType.ResistanceFighter])
                    captiveSoldierLoss = this.MinorityPopulation[Attacker][MinorityPopulationType.ResistanceFighter];

                this.MinorityPopulation[Attacker][MinorityPopulationType.ResistanceFighter] -= captiveSoldierLoss;
                armiesRequired -= captiveSoldierLoss;
            }
        }
    }
    /// <summary>
    /// The inner helper turns the fractional loss into a whole number of casualties among the
    /// defender's population.
    /// </summary>
    private void Autoresolve_TakePartialPopulationDamageAsInvasionDefender(float amountToLose, RaceType Attacker)
    {
        int totalPopulation = this.Inner_PartialPopDamage(amountToLose, false, false, null, Attacker, false);
        if (totalPopulation > 0)
        {
            // Defender losses come from soldiers first; any loss beyond the remaining soldiers
            // falls on the rest of the population.
            if (this.Population[ProfessionType.GroundSoldiers] > 0)
            {
                int soldierLoss = Math.Min(totalPopulation, this.Population[ProfessionType.GroundSoldiers]);
                this.Population[ProfessionType.GroundSoldiers] -= soldierLoss;
                totalPopulation -= soldierLoss;
            }
            // Deaths beyond the ground soldiers go through KillPopulation, which spreads them over
            // the rest of the population.
            if (totalPopulation > 0) this.KillPopulation(totalPopulation, true, true, false, true);
        }
    }
}
