public partial class Ship
{
    /// <summary>
    /// Returns the influence fraction lost for hitting minor civilian goods, and applies war,
    /// betrayal and on-death influence shifts. When DoPredictionOnly is true, the loss is not added
    /// to the combat's per-race total, and the flag is passed to every ShiftInfluence call.
    /// </summary>
    public static float ApplyInfluenceLosses(CombatSide Side, Armada ArmadaToRecordAgainst, ShipType ShipType, int EffectiveDamageFromPlayer, int MaxHullStrength, bool DoPredictionOnly)
    {
        if (Side == null || Combat == null)
        {
            return 0;
        }
        if (EffectiveDamageFromPlayer <= 0)
        {
            return 0;
        }
        float AmountLostFromAttackingMinorCivGoods = 0;
        // A hit counts as significant at 10% or more of max hull. For example, 10 damage against
        // 100 hull gives 0.1 and qualifies, while 9 does not, which leaves the return value at 0.
        bool bSignificantDamage = (float)EffectiveDamageFromPlayer / (float)MaxHullStrength >= 0.1f;
        if (bSignificantDamage)
        {
            bool bMinorCivilianGoods = false;
            // The minor-goods penalty applies only when an armada is given and the damaged side is
            // a main government side.
            if (ArmadaToRecordAgainst != null)
            {
                if (Side.SideType == CombatSideType.MainGovernment)
                {
                    bMinorCivilianGoods = true;
                }
            }
            if (bMinorCivilianGoods)
            {
                if (ShipType == ShipType.SmugglerFreighter && Combat.Scenario == ScenarioType.AttackLocalSmugglers)
                {
                    AmountLostFromAttackingMinorCivGoods = 0.5f;
                }
                else if (Combat.Scenario == ScenarioType.AttackLocalSpyProbes && ShipType.GetData().IsSpyProbe)
                {
                    AmountLostFromAttackingMinorCivGoods = 0.5f;
                }
                else if (!ShipType.GetData().IsNonDeployable)
                {
                    switch (ShipType.GetData().Scale)
                    {
                        case ShipScale.Small:
                            AmountLostFromAttackingMinorCivGoods = 0.005f;
                            break;
                        case ShipScale.Medium:
                            AmountLostFromAttackingMinorCivGoods = 0.015f;
                            break;
                        case ShipScale.Large:
                            AmountLostFromAttackingMinorCivGoods = 0.03f;
                            break;
                        case ShipScale.Giant:
                        case ShipScale.Unique:
                        case ShipScale.Boss:
                            AmountLostFromAttackingMinorCivGoods = 0.06f;
                            break;
                    }
                }
                else if (ShipType.GetData().MayBeCenterpiece)
                {
                    AmountLostFromAttackingMinorCivGoods = 0.5f;
                }
                else if (ShipType.GetData().IsCivilianGoodie || ShipType.GetData().IsDefensiveGoodie)
                {
                    AmountLostFromAttackingMinorCivGoods = 0.125f;
                }
                // The base amount is scaled by twice the damage fraction. For example, a Medium
                // ship (0.015) taking 30 of 100 hull gives 0.015 × 0.3 × 2 = 0.009.
                AmountLostFromAttackingMinorCivGoods *= ((float)EffectiveDamageFromPlayer / (float)MaxHullStrength) * 2;
                // A prediction still returns the computed amount but leaves the combat's recorded
                // losses unchanged.
                if (AmountLostFromAttackingMinorCivGoods > 0 && DoPredictionOnly == false)
                {
                    Combat.InfluenceLossFromShootingStuffByRace[Side.Race] += AmountLostFromAttackingMinorCivGoods;
                }
            }
        }
        // Outside prediction, these shifts need damage above a quarter of max hull, using integer
        // division. With 100 hull the quarter is 25, so at least 26 damage is required.
        if (DoPredictionOnly ||
            EffectiveDamageFromPlayer > MaxHullStrength / 4)
        {
            if (ShipType.GetData().HasStandardWarInfluences)
            {
                bool foundRaceAtWarWith = false;
                // Each race that the damaged side's race is at war with gains AidedUsInWar by 1,
                // and the flag records that at least one such race exists.
                Side.Race.GetData().State.DoForRacesIAmAtWarWith((RaceState race) =>
                {
                    foundRaceAtWarWith = true;
                    race.ShiftInfluence(InfluenceFactorType.AidedUsInWar, 1, DoPredictionOnly);
                });
                if (foundRaceAtWarWith)
                {
                    // Only when such a war exists do the damaged race and each of its allies get
                    // OpposedUsInWar by 2.
                    Side.Race.GetData().State.ShiftInfluence(InfluenceFactorType.OpposedUsInWar, 2, DoPredictionOnly);
                    Side.Race.GetData().State.DoForRacesIAmAlliedWith((RaceState race) =>
                    {
                        race.ShiftInfluence(InfluenceFactorType.OpposedUsInWar, 2, DoPredictionOnly);
                    });
                }
            }

            if (ShipType.GetData().HasStandardFedBetrayalInfluences &&
                Side.Race.GetData().State.CurrentAlliance == AllianceType.Federation)
            {
                Side.Race.GetData().State.ShiftInfluence(InfluenceFactorType.BetrayalFromWithinFederation_AttackingUs,
                    Side.Race.GetData().BetrayalFromWithinAmount, DoPredictionOnly);
            }
            if (ShipType.GetData().OnDeath_InfluenceType != InfluenceFactorType.None)
            {
                // The on-death influence goes to the owner of the node that the combat's contract
                // belongs to, not to the damaged side's race.
                Combat.RelatedContract.ParentNode.Owner.State.ShiftInfluence(ShipType.GetData().OnDeath_InfluenceType, ShipType.GetData().OnDeath_InfluenceMagnitude, DoPredictionOnly);
            }
        }
        return AmountLostFromAttackingMinorCivGoods;
    }

    /// <summary>
    /// Adds this ship's loss to its armada's tallies, if it has an armada. A flagship counts as one
    /// whole flagship. A deployable non-flagship adds one fifth of a squadron's share: with 5 ships
    /// per squadron each adds 0.04, so a full squadron adds 0.2.
    /// </summary>
    public void RecordLossAgainstArmadaIfAny()
    {

        Armada ArmadaToRecordAgainst = GetArmadaIfAny();
        if (ArmadaToRecordAgainst != null)
        {
            if (Design.TypeData.IsFlagshipType)
            {
                ArmadaToRecordAgainst.LostInThisCombat_Flagships++;
            }
            else if (!Design.TypeData.IsNonDeployable)
            {
                // This guard keeps a zero squadron size from reaching the division.
                if (Design.TypeData.BaseShipsPerSquadron > 0)
                {
                    ArmadaToRecordAgainst.LostInThisCombat_NonFlagshipPower += 1.0f / 5 * (1f / Design.TypeData.BaseShipsPerSquadron);
                }
            }
        }
    }

    public void TakeHealing(int Healing)
    {
        // The amount is clamped so that healing cannot push HullStrengthLost below zero. For
        // example, healing 50 with 20 lost removes only 20.
        if (Healing > HullStrengthLost)
        {
            Healing = HullStrengthLost;
        }
        HullStrengthLost -= Healing;
    }

    /// <summary>
    /// Returns the damage the shields absorb, and reports any excess as BleedThroughDamage for the
    /// caller to apply elsewhere. In the three early exits both values are 0, so the hit is dropped
    /// entirely rather than passed through.
    /// </summary>
    public int TakeShieldDamage(int BaseDamage, ShipSystem FiringSystem, out int BleedThroughDamage)
    {
        if (IsCompletelyHiddenAndDisabled)
        {
            BleedThroughDamage = 0;
            return 0;
        }
        BleedThroughDamage = 0;
        if (Design.TypeData.ImmuneToAllDamage)
        {
            return 0;
        }
        if (CloakingType == CloakingType.Shadow)
        {
            return 0;
        }
        // Hits from player flagship abilities are scaled by the combat difficulty multiplier,
        // unless the target is a type nobody ever auto-targets.
        if (FiringSystem != null)
        {
            if (FiringSystem.TypeData.FlagshipAbilityType != PlayerFlagshipAbilityType.None)
            {
                if (Design.TypeData.NobodyEverAutoTargets == false)
                {
                    BaseDamage = UnityEngine.Mathf.RoundToInt(BaseDamage * World.Instance.DifficultyCombat.PlayerDirectDamageMultiplier);
                }
            }
        }
        int ShieldStrength = GetCurrentShieldStrength();
        // Excess over current shields becomes bleed-through. For example, 100 damage against 40
        // shields gives 60 bleed-through and 40 absorbed.
        if (BaseDamage > ShieldStrength)
        {
            BleedThroughDamage = BaseDamage - ShieldStrength;
            BaseDamage = ShieldStrength;
        }
        // On the player's ship, the absorbed portion is scaled by the home fleet's shield
        // power-level multiplier and then clamped again. Bleed-through was computed before this
        // step and is not scaled.
        if (ReferenceEquals(this, World.Instance.CurrentCombat.PlayerShip))
        {
            BaseDamage = UnityEngine.Mathf.RoundToInt(BaseDamage * World.Instance.HomeFleet.GetShieldIncomingDamageMultiplierFromPowerLevel
                (World.Instance.HomeFleet.LastPowerLevel_Shields));
            if (BaseDamage > ShieldStrength)
            {
                BaseDamage = ShieldStrength;
            }
        }
        ShieldStrengthLost += BaseDamage;
        // Allegiance consequences and the shields-down explanation fire only when the shields
        // actually took damage.
        if (BaseDamage > 0)
        {
            Helper_CheckForAllegianceConsequencesFromDamage(false, FiringSystem);
            int CurrentShieldStrength = GetCurrentShieldStrength();
            // The explanation is shown only when shields went from positive to zero or below on
            // this hit, so ships with no shields do not trigger it.
            if (ShieldStrength > 0)
            {
                if (CurrentShieldStrength <= 0)
                {
                    if (Side.GetIsHostileTowardsPlayer())
                    {
                        ExplanationType.FirstTimeEnemyShieldsDown.GetData().ShowIfNoHasAlreadyBeenShown();
                    }
                }
            }
        }
        return BaseDamage;
    }
    /// <summary>
    /// Only hits fired by the player can change allegiances. The chance comes from a 0–99 roll
    /// against the threshold: 1% per ordinary hit and 40% when the hit killed the ship.
    /// </summary>
    public void Helper_CheckForAllegianceConsequencesFromDamage(bool ShipDiedFromHit, ShipSystem FiringSystem)
    {
        if (FiringSystem != null)
        {
            if (FiringSystem.ParentShip.Side.SideType == CombatSideType.Player)
            {
                if (Side.GetIsFriendlyTowards(FiringSystem.ParentShip.Side))
                {
                    int Threshold = 1;
                    if (ShipDiedFromHit)
                    {
                        Threshold = 40;
                    }
                    if (World.Instance.CombatRandom.Next(0, 100) < Threshold)
                    {
                        // If the victim was friendly, each side friendly to the victim that is not
                        // already hostile to the player turns hostile. Main government sides among
                        // them also log BetrayedUsDuringCombat with magnitude 8.
                        Combat.DoForSides((CombatSide side) =>
                        {
                            if (side.GetIsFriendlyTowards(Side) &&
                                !side.GetIsHostileTowards(FiringSystem.ParentShip.Side))
                            {
                                side.MakeHostileTo(FiringSystem.ParentShip.Side, SideAllegianceChangeReason.DamageDoneDuringCombat);
                                if (FiringSystem.ParentShip.Side.SideType == CombatSideType.Player &&
                                    side.SideType == CombatSideType.MainGovernment)
                                {
                                    side.Race.GetData().State.ShiftInfluence(InfluenceFactorType.BetrayedUsDuringCombat, 8, false);
                                }
                            }
                        });
                    }
                }
                else if (Side.GetIsNeutralTowards(FiringSystem.ParentShip.Side))
                {
                    int Threshold = 1;
                    if (ShipDiedFromHit)
                    {
                        Threshold = 40;
                    }
                    if (World.Instance.CombatRandom.Next(0, 100) < Threshold)
                    {
                        // Against a neutral victim, only the victim's own side turns hostile. If
                        // it is a main government side, it logs BrokeNeutralityDuringCombat with
                        // magnitude 5.
                        Side.MakeHostileTo(FiringSystem.ParentShip.Side, SideAllegianceChangeReason.DamageDoneDuringCombat);
                        if (FiringSystem.ParentShip.Side.SideType == CombatSideType.Player &&
                                Side.SideType == CombatSideType.MainGovernment)
                        {
                            Side.Race.GetData().State.ShiftInfluence(InfluenceFactorType.BrokeNeutralityDuringCombat, 5, false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets useHSV and nextHueShift for ship tinting. Types that never hue-shift turn HSV off
    /// unless the caller overrides this.
    /// </summary>
    public void SetHueVariables(bool OverridesNeverHueShifts)
    {
        if (Design.TypeData.NeverHueShifts && OverridesNeverHueShifts == false)
        {
            useHSV = false;
            return;
        }

        // Outside combat the mode stays Normal regardless of the minimap setting. Any mode without
        // a case below leaves both fields unchanged.
        MinimapMode mode = MinimapMode.Normal;
        if (World.Instance.CurrentCombat != null)
        {
            mode = Game.Instance.GameSettings.MinimapMode;
        }
        switch(mode)
        {
            case MinimapMode.Normal:
                useHSV = true;
                // The player's ships always get the fixed 0.35 shift in both modes.
                if (Side.SideType == CombatSideType.Player)
                {
                    nextHueShift = 0.35f;
                }
                else if (Side.Race != RaceType.None)
                {
                    nextHueShift = Side.Race.GetData().GetShipHueShift_ForCombatContext();
                }
                else
                {
                    // A side with no race borrows the Acutian race's hue.
                    nextHueShift = RaceType.Acutian.GetData().GetShipHueShift_ForCombatContext();
                }
                // A negative hue from the race data disables HSV. This check exists only in Normal
                // mode.
                if (nextHueShift < 0)
                {
                    useHSV = false;
                }
                break;
            case MinimapMode.ColorByTeams:
                useHSV = true;
                if (Side.SideType == CombatSideType.Player)
                {
                    nextHueShift = 0.35f;
                }
                else if (Side.GetIsHostileTowardsPlayer())
                {
                    // In team mode, hostile ships take the Boarine hue and all other non-player
                    // ships take the Andor hue.
                    nextHueShift = RaceType.Boarine.GetData().GetShipHueShift_ForCombatContext();
                }
                else
                {
                    nextHueShift = RaceType.Andor.GetData().GetShipHueShift_ForCombatContext();
                }
                break;
        }
    }

    #region Calculation

    /// <summary>
    /// Converts max velocity into whole tiles per turn at 2.5 tiles per velocity unit, rounded. For
    /// example, a velocity of 3.2 gives 8 tiles.
    /// </summary>
    public int CalculateDistanceCanMovePerTurn(bool IsForPrediction)
    {
        int tilesPerTurn;
        tilesPerTurn = UnityEngine.Mathf.RoundToInt(GetMaxVelocity(IsForPrediction, false) * 2.5f);
        return tilesPerTurn;
    }

    #endregion

    /// <summary>
    /// Image preloading is handed to the ship's type data.
    /// </summary>
    public void PreloadAllImages()
    {
        Design.TypeData.PreloadAllImages();
    }
}
