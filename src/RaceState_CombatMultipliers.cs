/*
 * Computes a race's combat multipliers and answers questions about its planets, actions, tech gaps
 * and status, using its owned planets, researched techs, active actions, modifiers and the world's
 * game mode. The ground and space combat routines share one pattern: they first add up a base
 * (starting skill, techs, buildings, outposts) and then multiply it by factors. When WriteString
 * is true, each contribution also appends a localized line to a breakdown string.
 * RecalculatePreCyclePerCycleStuff stores the ground result. RecalculateHullAndShieldMultipliers
 * writes four precalculated space fields and, in Betrayal mode, equalizes them between the
 * RaceType.None state and the player race's state through MutuallyShareAutoResolveWithOtherRace.
 * The other members check quest eligibility, pick a technology preference, look up current actions
 * and planets, and lazily build ship designs.
 */
using System;
using UnityEngine;

public partial class RaceState
{
    /// <summary>
    /// Scans this race's planets for any whose literal RCI value on BarType is strictly below the
    /// quest's start threshold for that bar, indexed by the bar's enum value. The delegate cannot
    /// break out of DoForPlanets, so foundIt both carries the answer out and makes later calls
    /// return at once. Returns false when DoForPlanets visits no planets.
    /// </summary>
    public bool GetHasPlanetWithRCILowEnoughForQuest(RCIBarType BarType, QuestType Quest)
    {
        bool foundIt = false;
        DoForPlanets(delegate(MetaMapNode node) {
            if (foundIt)
                return;
            if (node.GetRCIImpact(BarType, RCIImpact.QuestEligibilityOnly_LiteralValue) < Quest.GetData().MustHavePlanetWithRCIValueAtMostToStart[(int)BarType])
                foundIt = true;
        });
        return foundIt;
    }

    /// <summary>
    /// Mirror of the low check: true once any planet's literal RCI value on BarType is strictly
    /// above the quest's at-least threshold for that bar. It uses the same early-out flag.
    /// </summary>
    public bool GetHasPlanetWithRCIHighEnoughForQuest(RCIBarType BarType, QuestType Quest)
    {
        bool foundIt = false;
        DoForPlanets(delegate (MetaMapNode node) {
            if (foundIt)
                return;
            if (node.GetRCIImpact(BarType, RCIImpact.QuestEligibilityOnly_LiteralValue) > Quest.GetData().MustHavePlanetWithRCIValueAtLeastToStart[(int)BarType])
                foundIt = true;
        });
        return foundIt;
    }

    /// <summary>
    /// Base chance minus the reduction rounded up, floored at zero. Example: base 30 with a
    /// reduction of 12.2 gives 30 − 13 = 17, while a reduction of 35 gives −5, which is returned as
    /// 0.
    /// </summary>
    public int GetCurrentChanceOfFallingForFalseEvidenceOfConspiracies()
    {
        int amount = TypeData.BaseChanceOfFallingForFalseEvidenceOfConspiracies - 
                Mathf.CeilToInt( ReducedChanceOfFallingForFalseEvidenceOfConspiracies);
        if (amount < 0)
            return 0;
        return amount;
    }

    /// <summary>
    /// Lazily creates and caches this race's design for a ship type, and returns a cached design
    /// without any expansion check. When nothing is cached and the ship's expansion is off, it logs
    /// and returns null without storing anything, so a later call builds the design once the
    /// expansion is enabled.
    /// </summary>
    public ShipDesign GetDesignOrNull(ShipType Type)
    {
        if (Designs_DoNotDirectlyReference[Type] != null)
            return Designs_DoNotDirectlyReference[Type];

        if (!World.Instance.GetIsExpansionEnabled(Type.GetData().RelatedExpansion))
        {
            Debug.Log(Type.GetData().RelatedExpansion + " not enabled");
            return null; //not available
            
        }
        // The chained assignment puts the new design in the cache before the random rolls. The
        // rolls therefore land on the cached instance and are not repeated by later calls, which
        // take the early return.
        ShipDesign createdDesign = Designs_DoNotDirectlyReference[Type] = ShipDesign.Create(Type.GetData(), TypeData.Type);
        createdDesign.DoRandomRolls( TypeData.Type );
        return createdDesign;
    }

    #region SetILastUsed
    /// <summary>
    /// Stores the inverse constant rather than zero. The getter subtracts the stored value from
    /// that same constant, so right after this call it reports 0 months.
    /// </summary>
    public void SetMonthsSinceActionLastUsedToCurrent(RaceActionType ActionType)
    {
        MonthsSinceActionLastUsedInvertedInternal[(int) ActionType] = MONTHS_SINCE_ACTION_INVERSE;
    }

    public int GetMonthsSinceActionLastUsed(RaceActionType ActionType)
    {
        // Example: with the constant C and a stored value of C − 3, this returns 3 months.
        return MONTHS_SINCE_ACTION_INVERSE - MonthsSinceActionLastUsedInvertedInternal[(int)ActionType];
    }
    #endregion

    #region PreCycle PerCycle Stuff
    /// <summary>
    /// Caches the ground multiplier for later reads, passing false so no breakdown text is built
    /// during recalculation.
    /// </summary>
    public void RecalculatePreCyclePerCycleStuff()
    {
        PrecalculatedGlobalGroundCombatMultiplier = CalculateGroundCombatMultiplier(false); 
    }

    /// <summary>
    /// Builds the total in two phases: additions (starting skill, Obscura growth, techs, buildings,
    /// outposts), then multiplications (rage, turmoil, temporary penalties, disease, actions,
    /// public order). Because the additions feed the product, moving an addition below a multiplier
    /// changes the result. When WriteString is true, GroundCombatMultiplierParts is reset here and
    /// gets one line per contribution.
    /// </summary>
    public float CalculateGroundCombatMultiplier(bool WriteString)
    {
        //result: no multiplier would be '1.0'.  above 1.0 means better than average, below means worse.  0.5 would be literally half as powerful.  This can never go to zero, because there's always at least a little bit of defense
        if (WriteString)
            GroundCombatMultiplierParts = "";
        // Both locals are captured by the anonymous delegates below, so the planet and outpost
        // scans accumulate into this same running total.
        float finalResult = 0f;
        float workingResult = 0f; 

        workingResult = TypeData.GroundCombatStartingSkill;
        finalResult += workingResult;
        if (WriteString)
            GroundCombatMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_GroundCombatStartingSkill"), workingResult.ToString("#,##0.##"));

        switch (World.Instance.GameMode)
        {
            // Only Obscura-invaded races in Invasion mode gain the accumulated Obscura growth,
            // scaled by 14 for ground combat. Example: a growth of 0.05 adds 0.7. The breakdown
            // line shows the monthly minimum and maximum scaled the same way.
            case GameModeType.Invasion_EXP1:
                if (IsObscuraInvadedRace)
                {
                    const int numResearchableTechs = 14;
                    workingResult = World.Instance.ObscuraPowerGrowth * numResearchableTechs;
                    finalResult += workingResult;
                    if (WriteString)
                        GroundCombatMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_ObscuraGrowth"), workingResult.ToString("#,##0.##"),
                            (World.Instance.DifficultyStrategic.MonthlyObscuraPowerMin * numResearchableTechs).ToString("#,##0.####"),
                            (World.Instance.DifficultyStrategic.MonthlyObscuraPowerMax * numResearchableTechs).ToString("#,##0.####"));
                }
                break;
                
        }
        
        // Ground prowess scales each tech addition below but not the starting skill. Its own
        // breakdown line appears only when it differs from 1.
        float ourCombatSkill = TypeData.GroundCombatMultiplier;
        if (WriteString && ourCombatSkill != 1f)
            GroundCombatMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_OwnerGroundCombatProwess"), ourCombatSkill.ToString("#,##0.##"));

        // Walks tech enum values from SolettaArray up to but not including Length. Each researched
        // tech with a positive ground addition adds that addition times prowess. Example: an
        // addition of 0.2 with prowess 1.5 adds 0.3.
        for (TechType type = TechType.SolettaArray; type < TechType.Length; type++)
        {
            if (!ResearchedTechs[type])
                continue;

            if (type.GetData().GroundCombatAddition <= 0)
                continue;
            workingResult = type.GetData().GroundCombatAddition * ourCombatSkill;
            finalResult += workingResult;
            if (WriteString)
                GroundCombatMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_Tech"), workingResult.ToString("#,##0.##"), type.GetData().Name);
        }
        
        // For each planet, every building type in the system-wide ground boost list adds its count
        // on that planet times its per-building addition, and zero counts are skipped. Example: 3
        // buildings at 0.1 each add 0.3.
        DoForPlanets(delegate (MetaMapNode P)
        {
            foreach (NodeBuildingTypeData buildingType in NodeBuildingTypeData.SystemWideGroundCombatBoosts) {
                int amount = P.Buildings[buildingType.Type];
                if (amount <= 0)
                    continue;
                workingResult = amount * buildingType.SystemWideGroundCombatAddition;
                finalResult += workingResult;
                if (WriteString)
                    GroundCombatMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_Building"), workingResult.ToString("#,##0.##"), buildingType.Name, amount);
            }
        });

        // Scans all planets and outposts in the world and filters ownership per node. Nodes with
        // an outsourced contract never count. A Betrayal-controlled race counts every node owned
        // by its type. The RaceType.None race counts only player-owned nodes. Any other race
        // counts its own nodes that are not player-owned.
        World.Instance.DoForPlanetsAndOutposts(delegate (MetaMapNode node)
        {
            if (node.TypeData.AdditionToGroundCombatMultiplier <= 0)
                return;
            if (node.OutsourcedContract != null)
                return;//manual
            if (node.Owner.Type == TypeData.Type && node.Owner.State.IsBetrayalControlledRace) { }//in betrayal mode, the Hydraliskians also get bonus from player ones
            else //normal, or the player is us, and we only want the player's outposts
            {
                if (TypeData.Type == RaceType.None)
                {
                    if (!node.GetIsPlayerOwned(true))
                        return;
                }
                else
                {
                    if (node.Owner.Type != TypeData.Type)
                        return; //for non player races, only count their competitive outposts, not the ones the player owns
                    if (node.GetIsPlayerOwned(true))
                        return; //this is so you don't have them piling on the strength of their space helpers into the ground combat side
                }
            }
            // The node's addition passes through AdjustSeverityAround1Float with severity 4. The
            // result is halved when the node's current event is flagged to make outposts half as
            // effective.
            workingResult = Mat.AdjustSeverityAround1Float(node.TypeData.AdditionToGroundCombatMultiplier, 4);
            if (node.CurrentEvent != null && node.CurrentEvent.Type.GetData().MakesOutpostHalfAsEffective)
                workingResult /= 2;
            finalResult += workingResult;
            if (WriteString)
                GroundCombatMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_Outpost"), workingResult.ToString("#,##0.##"), node.TypeData.NonRaceSpecificName);
        });

        // From here on, most contributions multiply the running total. A rage momentum of 0.25
        // multiplies it by 1.25, and a momentum of −0.2 multiplies it by 0.8.
        if (RageMomentum != 0)
        {
            workingResult = 1 + RageMomentum;
            finalResult *= workingResult;
            if (WriteString)
                GroundCombatMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_GroundCombatRageMomentum"), workingResult.ToString("#,##0.##"));
        }

        // Races not under betrayal control gain an additive bonus in Betrayal mode once the Hydral
        // peak planet count exceeds 1: (peak − 1) times PerPlanetBetrayalPowerAgainstHydral
        // divided by 8. Example: a peak of 5 gives 4 × value / 8. It comes after the rage
        // multiplier, so rage does not scale it.
        if (World.Instance.GameMode == GameModeType.Betrayal_EXP1 && World.Instance.HydralMaxPlanetsHeld > 1 && !IsBetrayalControlledRace)
        {
            workingResult = (World.Instance.HydralMaxPlanetsHeld - 1) * (World.Instance.DifficultyStrategic.PerPlanetBetrayalPowerAgainstHydral / 8);
            finalResult += workingResult;
            if (WriteString)
                GroundCombatMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_FearOfGrowingHydralEmpire"), workingResult.ToString("#,##0.##")); 
        }

        // Any remaining turmoil months double the total, however many months are left.
        if (RemainingMonthsOfBurlustTurmoil > 0)
        {
            workingResult = 2;
            finalResult *= workingResult;
            if (WriteString)
                GroundCombatMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_GroundCombatBurlustTurmoil"), workingResult.ToString("#,##0.##"));
        }

        // Each active penalty modifier compounds a 10% cut. Two modifiers multiply by 0.9 × 0.9 =
        // 0.81, and three by about 0.729.
        int numWithAbility = GetCountOfActiveModifiersOfType(MetagameModifierType.GroundSoldierEffectiveness_Penalty_10);
        if (numWithAbility > 0)
        {
            workingResult = 1;
            for (int i = 0; i < numWithAbility; i++)
                workingResult *= 0.9f;
            finalResult *= workingResult;
            if (WriteString)
                GroundCombatMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_TemporaryPenalties"), workingResult.ToString("#,##0.##"), numWithAbility);
        }

        // Each major dockable node owned by this race, with a disease that reduces ground combat,
        // multiplies the total by 1 minus its infection magnitude, floored at 0.4. Example: a
        // magnitude of 0.3 gives 0.7, while 0.8 gives 0.2, which is raised to 0.4. Several
        // diseased planets compound.
        World.Instance.DoForPlanetsAndOutposts(delegate (MetaMapNode node)
        {
            if (node.TypeData.IsMajorDockableNode && node.Owner.Type == TypeData.Type)
            {
                if (node.CurrentDisease != DiseaseType.None)
                {
                    if (node.CurrentDisease.GetData().ReducesGroundCombatEffectiveness)
                    {
                        float magnitude = 1f - node.GetInfectionMagnitude(true);
                        if (magnitude < 0.4f)
                            magnitude = 0.4f;
                        workingResult = magnitude;
                        finalResult *= workingResult;
                        if (WriteString)
                            GroundCombatMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_Disease"), workingResult.ToString("#,##0.##"), node.CurrentDisease.GetData().Name, node.IndividualName);
                    }
                }
            }
        }); 

        // Every current action with a positive ground power multiplier multiplies the total. Zero
        // or negative values are skipped rather than applied.
        DoForActions(delegate (RaceAction action)
        {
            if (action.TypeData.GroundPowerMultiplier > 0)
            {
                workingResult = action.TypeData.GroundPowerMultiplier;
                finalResult *= workingResult;

                if (WriteString)
                    GroundCombatMultiplierParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromAction"), workingResult.ToString("#,##0.###"), action.TypeData.Name);

            }
        });

        // Each owned planet's public order impact on ground combat multiplies the total. A value
        // of exactly 1 is treated as neutral and left out of the breakdown.
        DoForPlanets(delegate (MetaMapNode P)
        {
            workingResult = P.GetRCIImpact(RCIBarType.PublicOrder, RCIImpact.GroundCombat);
            if (workingResult != 1f)
            {
                finalResult *= workingResult;
                if (WriteString)
                    GroundCombatMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_PublicOrder"), workingResult.ToString("#,##0.##"), P.IndividualName,
                        P.GetRCIImpact(RCIBarType.PublicOrder, RCIImpact.DisplayOnly_LiteralValue).ToString("#,##0")); 
            }
        });

        // A zero or negative total becomes 0.1, so callers get a positive multiplier. Positive
        // results below 0.1 are returned unchanged.
        if (finalResult <= 0)
            finalResult = 0.1f;
        return finalResult;
    }

    /// <summary>
    /// Uses the same additions-then-multiplications pattern as the ground version, but stores its
    /// results instead of returning them: the autoresolve, ship attack, hull and shield
    /// multipliers, with HullAndShieldMultiplierParts as the breakdown string.
    /// </summary>
    public void RecalculateHullAndShieldMultipliers(bool WriteString)
    {
        if (WriteString)
            HullAndShieldMultiplierParts = "";
        float finalResult = 0f;
        float workingResult = 0f;

        float autoresolvePowerAdder = 0;
        float autoresolvePowerMultiplier = 0;
        // weaponDamageMultiplier scales tech additions and tech special autoresolve boosts. For
        // Betrayal-controlled races it is replaced by a difficulty growth value, chosen by whether
        // the game is in Betrayal mode.
        float weaponDamageMultiplier = TypeData.SpaceCombatMultiplier;
        //result: no multiplier would be '1.0'.  above 1.0 means better than average, below means worse.  0.5 would be literally half as powerful.  This can never go to zero, because there's always at least a little bit of defense
        if (!IsBetrayalControlledRace)
        {
            workingResult = TypeData.SpaceCombatStartingSkill;
            finalResult += workingResult;
            if (WriteString)
                HullAndShieldMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_SpaceCombatStartingSkill"), workingResult.ToString("#,##0.##"));

        }
        else
        {
            // Betrayal-controlled races start from a fixed 0.2 instead of their type's starting
            // skill. They also skip the own-tech and building additions below.
            workingResult = 0.2f;
            finalResult += workingResult;
            if (WriteString)
                HullAndShieldMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_SpaceCombatStartingSkill"), workingResult.ToString("#,##0.##"));

            if (World.Instance.GameMode == GameModeType.Betrayal_EXP1)
                weaponDamageMultiplier = World.Instance.DifficultyStrategic.HydralSpaceGrowth_Betrayal;
            else
                weaponDamageMultiplier = World.Instance.DifficultyCombat.HydralSpaceGrowth_NotBetrayal;
        }

        switch (World.Instance.GameMode)
        {
            case GameModeType.Invasion_EXP1:
                if (IsObscuraInvadedRace)
                {
                    // Obscura-invaded races add the raw Obscura growth here, unscaled, where the
                    // ground version multiplies it by 14.
                    workingResult = World.Instance.ObscuraPowerGrowth;
                    finalResult += workingResult;
                    if (WriteString)
                        HullAndShieldMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_ObscuraGrowth"), workingResult.ToString("#,##0.##"),
                           World.Instance.DifficultyStrategic.MonthlyObscuraPowerMin.ToString("#,##0.####"),
                           World.Instance.DifficultyStrategic.MonthlyObscuraPowerMax.ToString("#,##0.####"));
                }
                break;
        }


        // For Betrayal-controlled races, this prowess line reports the difficulty growth value
        // chosen above.
        if (WriteString && weaponDamageMultiplier != 1f)
            HullAndShieldMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_OwnerSpaceCombatProwess"), weaponDamageMultiplier.ToString("#,##0.##"));

        // Only races not under betrayal control add their own researched techs and system-wide
        // ship attack buildings.
        if (!IsBetrayalControlledRace)
        {
            for (TechType type = TechType.SolettaArray; type < TechType.Length; type++)
            {
                if (!ResearchedTechs[type])
                    continue;
                TechTypeData techData = type.GetData();
                if (techData.SpaceCombatAddition > 0)
                {
                    workingResult = techData.SpaceCombatAddition * weaponDamageMultiplier;
                    finalResult += workingResult;

                    if (WriteString)
                        HullAndShieldMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_Tech"), workingResult.ToString("#,##0.##"), techData.Name);

                    // An enabled special ability adds its autoresolve boost times
                    // weaponDamageMultiplier to a separate adder. That adder feeds only the
                    // autoresolve multiplier, not attack, hull or shield. It is reached only for
                    // researched techs whose space addition is positive.
                    TechSpecial special = techData.specialAbility;
                    if (special != null && special.isEnabled())
                    {
                        autoresolvePowerMultiplier = special.autoresolveBoost * weaponDamageMultiplier;
                        autoresolvePowerAdder += autoresolvePowerMultiplier;
                        if (WriteString)
                            HullAndShieldMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_TechSpecial"), autoresolvePowerMultiplier.ToString("#,##0.##"), techData.Name);
                    }
                }
            }

            // Planets add each ship attack boost building's count times its addition, as in the
            // ground version.
            DoForPlanets(delegate (MetaMapNode P)
            {
                foreach (NodeBuildingTypeData buildingType in NodeBuildingTypeData.SystemWideShipAttackBoosts)
                {
                    int amount = P.Buildings[buildingType.Type];
                    if (amount <= 0)
                        continue;
                    workingResult = amount * buildingType.SystemWideShipAttackAddition;
                    finalResult += workingResult;
                    if (WriteString)
                        HullAndShieldMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_Building"), workingResult.ToString("#,##0.##"), buildingType.Name, amount);
                }
            });
        }
        // Uses the same ownership filter, contract skip, severity-4 adjustment and event halving
        // as the ground outposts, with the space addition in place of the ground one.
        World.Instance.DoForPlanetsAndOutposts(delegate (MetaMapNode node)
        {
            if (node.TypeData.AdditionToSpaceCombatMultiplier <= 0)
                return;
            if (node.OutsourcedContract != null)
                return; //manual
            if (node.Owner.Type == TypeData.Type && node.Owner.State.IsBetrayalControlledRace) { }//in betrayal mode, the Hydraliskians also get bonus from player ones
            else //normal, or the player is us, and we only want the player's outposts
            {
                if (TypeData.Type == RaceType.None)
                {
                    if (!node.GetIsPlayerOwned(true))
                        return;
                }
                else
                {
                    if (node.Owner.Type != TypeData.Type)
                        return; //for non player races, only count their competitive outposts, not the ones the player owns
                    if (node.GetIsPlayerOwned(true))
                        return; //this is so you don't have them piling on the strength of their space helpers into the ground combat side
                }
            }
            workingResult = Mat.AdjustSeverityAround1Float(node.TypeData.AdditionToSpaceCombatMultiplier, 4);
            if (node.CurrentEvent != null && node.CurrentEvent.Type.GetData().MakesOutpostHalfAsEffective)
                workingResult /= 2;
            finalResult += workingResult;
            if (WriteString)
                HullAndShieldMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_Outpost"), workingResult.ToString("#,##0.##"), node.TypeData.NonRaceSpecificName);
        });


        // The RaceType.None race also adds techs from World.Instance.PlayerTechs, flagship
        // abilities and boss kills.
        if (TypeData.Type == RaceType.None)
        {
            for (TechType type = TechType.SolettaArray; type < TechType.Length; type++)
            {
                if (!World.Instance.PlayerTechs[type])
                    continue;
                if (type.GetData().SpaceCombatAddition > 0)
                {
                    workingResult = type.GetData().SpaceCombatAddition * weaponDamageMultiplier; 
                    finalResult += workingResult;
                    if (WriteString)
                        HullAndShieldMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_Tech"), workingResult.ToString("#,##0.##"), type.GetData().Name);
                }
            }

            // The counts are used only in the breakdown lines. The bonuses go into the total.
            int fireWeaponCount = 0;
            int offenseCount = 0;
            int ownOpsCount = 0;
            int specCount = 0;
            float fireWeaponBonus = 0;
            float offenseBonus = 0;
            float ownOpsBonus = 0;
            float specBonus = 0;

            // Each unlocked flagship ability adds a fixed amount by category: 0.30 for direct
            // fire, 0.09 for offensive, 0.08 for operations and 0.07 for specialty. Other
            // categories add nothing. Example: two direct fire and one offensive ability give 0.60
            // and 0.09.
            for (int i = 0; i < World.Instance.PlayerUnlockedSpecialAbilities.Count; i++)
            {
                switch ((World.Instance.PlayerUnlockedSpecialAbilities[i]).GetData().FlagshipAbilityType)
                {
                    case PlayerFlagshipAbilityType.DirectFireWeapon:
                        fireWeaponBonus += .30f; 
                        fireWeaponCount++;
                        break;
                    case PlayerFlagshipAbilityType.Offensive:
                        offenseBonus += .09f;
                        offenseCount++;
                        break;
                    case PlayerFlagshipAbilityType.Operations:
                        ownOpsBonus += .08f;
                        ownOpsCount++;
                        break;
                    case PlayerFlagshipAbilityType.Specialty:
                        specBonus += .07f;
                        specCount++;
                        break;
                }
            }
            // All four category lines are written even when their count is zero. Adding 0 leaves
            // the total unchanged.
            finalResult += fireWeaponBonus;
            if (WriteString)
                HullAndShieldMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_FromDirectFireWeapons"), fireWeaponBonus.ToString("#,##0.##"), fireWeaponCount);
            finalResult += offenseBonus;
            if (WriteString)
                HullAndShieldMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_FromOffensiveAbilities"), offenseBonus.ToString("#,##0.##"), offenseCount);
            finalResult += ownOpsBonus;
            if (WriteString)
                HullAndShieldMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_FromOperationsAbilities"), ownOpsBonus.ToString("#,##0.##"), ownOpsCount);
            finalResult += specBonus;
            if (WriteString)
                HullAndShieldMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_FromSpecialtyAbilities"), specBonus.ToString("#,##0.##"), specCount);
            
            // Each directly killed boss adds 0.1, so 3 kills add 0.3.
            if (World.Instance.PlayerBossesDirectlyKilled > 0)
            {
                workingResult = World.Instance.PlayerBossesDirectlyKilled * 0.1f;
                finalResult += workingResult;
                if (WriteString)
                    HullAndShieldMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_FromBossKills"), workingResult.ToString("#,##0.##"), World.Instance.PlayerBossesDirectlyKilled);
            }
        }

        // This multiplier block applies only to races not under betrayal control that
        // GetIsStillAlive(true) reports as alive.
        if (!IsBetrayalControlledRace && GetIsStillAlive(true))
        {
            if (RageMomentum != 0)
            {
                workingResult = 1 + RageMomentum;
                finalResult *= workingResult;
                if (WriteString)
                    HullAndShieldMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_GroundCombatRageMomentum"), workingResult.ToString("#,##0.##"));
            }

            if (World.Instance.GameMode == GameModeType.Betrayal_EXP1 && World.Instance.HydralMaxPlanetsHeld > 1 && !IsBetrayalControlledRace)
            {
                workingResult = (World.Instance.HydralMaxPlanetsHeld - 1) * World.Instance.DifficultyStrategic.PerPlanetBetrayalPowerAgainstHydral;
                if (WriteString)
                    HullAndShieldMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_FearOfGrowingHydralEmpire"), workingResult.ToString("#,##0.##"));
            }

            // Turmoil doubles the space total, the same way it doubles the ground one.
            if (RemainingMonthsOfBurlustTurmoil > 0)
            {
                workingResult = 2;
                finalResult *= workingResult;
                if (WriteString)
                    HullAndShieldMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_GroundCombatBurlustTurmoil"), workingResult.ToString("#,##0.##"));
            }

            // Actions with a positive space power multiplier compound into the total, and others
            // are skipped.
            DoForActions(delegate (RaceAction action)
            {
                if (action.TypeData.SpacePowerMultiplier > 0)
                {
                    workingResult = action.TypeData.SpacePowerMultiplier;
                    finalResult *= workingResult;

                    if (WriteString)
                        HullAndShieldMultiplierParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromAction"), workingResult.ToString("#,##0.###"), action.TypeData.Name);

                }
            });
        }

        // The player race (RaceType.None) and Betrayal-controlled races get the split that raises
        // ship attack. All others get the split that raises hull and shields.
        bool shipsAlwaysDoMoreDamage = TypeData.Type == RaceType.None;
        if (IsBetrayalControlledRace)
            shipsAlwaysDoMoreDamage = true;
        
        // The autoresolve multiplier is the total plus the tech special adder, taken before the
        // split below.
        PrecalculatedAutoresolveAttackPowerMultiplier = finalResult + autoresolvePowerAdder;

        if (shipsAlwaysDoMoreDamage)
        {
            //ships do more damage, GC attacks do less
            PrecalculatedShipAttackMultiplier = Mat.AdjustSeverityAround1Float(finalResult, 10);
            PrecalculatedShipHullMultiplier = finalResult;
            PrecalculatedShipShieldMultiplier = Mat.AdjustSeverityAround1Float(finalResult, 2); //increase by 2x what the multiplier is, basically
        }
        else
        {
            //ships do less damage, GC attacks do more
            PrecalculatedShipAttackMultiplier = finalResult;
            PrecalculatedShipHullMultiplier = Mat.AdjustSeverityAround1Float(finalResult, 10); //increase by 10x what the multiplier is, basically
            PrecalculatedShipShieldMultiplier = Mat.AdjustSeverityAround1Float(finalResult, 20); //increase by 20x what the multiplier is, basically
        }

        // In Betrayal mode, the RaceType.None state and the state of World.Instance.PlayerRace
        // each push into the other. After either one recalculates, both hold the larger value of
        // each pair. A null state is ignored by the share method.
        switch(World.Instance.GameMode)
        {
            case GameModeType.Betrayal_EXP1:
                if (TypeData.Type == RaceType.None)
                    MutuallyShareAutoResolveWithOtherRace(World.Instance.PlayerRace.GetData().GetStateButDoNotCreate());
                else if (TypeData.Type == World.Instance.PlayerRace)
                    MutuallyShareAutoResolveWithOtherRace(RaceType.None.GetData().GetStateButDoNotCreate());
                break;
        }
    }
    #endregion

    /// <summary>
    /// Raises the lower value of each pair to the higher, separately for autoresolve, attack, hull
    /// and shield, so afterwards both races hold the per-field maximum. Example: this race has 1.2
    /// attack and 0.9 hull, the other has 1.0 attack and 1.5 hull, and both end with 1.2 attack and
    /// 1.5 hull. A null or self argument does nothing.
    /// </summary>
    public void MutuallyShareAutoResolveWithOtherRace(RaceState Other)
    {
        if (Other == null)
            return;
        if (Other == this)
            return;

        if (Other.PrecalculatedAutoresolveAttackPowerMultiplier > PrecalculatedAutoresolveAttackPowerMultiplier)
            PrecalculatedAutoresolveAttackPowerMultiplier = Other.PrecalculatedAutoresolveAttackPowerMultiplier;
        else if (PrecalculatedAutoresolveAttackPowerMultiplier > Other.PrecalculatedAutoresolveAttackPowerMultiplier)
            Other.PrecalculatedAutoresolveAttackPowerMultiplier = PrecalculatedAutoresolveAttackPowerMultiplier;

        if (Other.PrecalculatedShipAttackMultiplier > PrecalculatedShipAttackMultiplier)
            PrecalculatedShipAttackMultiplier = Other.PrecalculatedShipAttackMultiplier;
        else if (PrecalculatedShipAttackMultiplier > Other.PrecalculatedShipAttackMultiplier)
            Other.PrecalculatedShipAttackMultiplier = PrecalculatedShipAttackMultiplier;

        if (Other.PrecalculatedShipHullMultiplier > PrecalculatedShipHullMultiplier)
            PrecalculatedShipHullMultiplier = Other.PrecalculatedShipHullMultiplier;
        else if (PrecalculatedShipHullMultiplier > Other.PrecalculatedShipHullMultiplier)
            Other.PrecalculatedShipHullMultiplier = PrecalculatedShipHullMultiplier;

        if (Other.PrecalculatedShipShieldMultiplier > PrecalculatedShipShieldMultiplier)
            PrecalculatedShipShieldMultiplier = Other.PrecalculatedShipShieldMultiplier;
        else if (PrecalculatedShipShieldMultiplier > Other.PrecalculatedShipShieldMultiplier)
            Other.PrecalculatedShipShieldMultiplier = PrecalculatedShipShieldMultiplier;
    }

    /// <summary>
    /// The setter fixes the status by race role. Betrayal-controlled races stay Normal and
    /// Obscura-invaded races stay Warlike whatever value is assigned, and no bleat is raised for
    /// them.
    /// </summary>
    public RaceStatus CurrentState
    {
        get
        {
            return _currentState;
        }
        set
        {
            if (IsBetrayalControlledRace)
            {
                _currentState = RaceStatus.Normal;
            }
            else if (IsObscuraInvadedRace)
            {
                _currentState = RaceStatus.Warlike;
            }
            else
            {
                // Reassigning the current status returns early, so the internal war bleat is
                // raised only on the change into InternalWar, not on repeats.
                if (_currentState == value)
                    return;
                if (value == RaceStatus.InternalWar)
                {
                    RacialBleat bleat = RacialBleat.Create(BleatType.InternalWarStarts, TypeData.Type, null);
                    World.Instance.AddNewBleat(bleat);
                }
                _currentState = value;
            }
        }
    }

    /// <summary>
    /// Picks a tech priority in this order. First, PiteousPlight selects population growth while
    /// such a tech is still missing. Next, an earlier other race with a scariness score of at least
    /// 100 toward this race selects space military, then manufacturing, then ground military,
    /// whichever still has a missing tech. Otherwise it returns the base preference.
    /// </summary>
    public TechnologyPriorityType GetEffectiveTechnologyPreference()
    {
        if (GetHasCurrentActionOfType(RaceActionType.PiteousPlight))
        {
            if (GetIsMissingAnyTechsOfPriorityType(TechnologyPriorityType.PopulationGrowth))
                return TechnologyPriorityType.PopulationGrowth;
        }

        for (int i = 0; i < World.Instance.Races.Count; i++)
        {
            RaceState otherRace = World.Instance.Races[i];
            if (otherRace.TypeData.Type == TypeData.Type)
                continue;
            if (otherRace.GetScarinessScore( this ) >= 100)
            {
                if (GetIsMissingAnyTechsOfPriorityType(TechnologyPriorityType.SpaceMilitaryPower))
                    return TechnologyPriorityType.SpaceMilitaryPower;
                if (GetIsMissingAnyTechsOfPriorityType(TechnologyPriorityType.Manufacturing))
                    return TechnologyPriorityType.Manufacturing;
                if (GetIsMissingAnyTechsOfPriorityType(TechnologyPriorityType.GroundMilitaryAndOrbitalBombardment))
                    return TechnologyPriorityType.GroundMilitaryAndOrbitalBombardment;
                // Only the first race meeting the scariness threshold is checked. If none of its
                // three groups has a missing tech, the loop stops and the base preference is
                // returned.
                break;
            }
        }

            return BaseTechnologyPreference;
    }

    /// <summary>
    /// Returns true on the first tech in the group that this race has not researched. It skips
    /// techs races will not choose on their own, techs this race may never research, and techs
    /// whose minimum start year exceeds the years elapsed from World.Instance.SolarMonths. A group
    /// with no such unresearched tech returns false.
    /// </summary>
    public bool GetIsMissingAnyTechsOfPriorityType(TechnologyPriorityType PriorityGroup)
    {
        float yearsWeveBeenAlive = Configuration.GetYearsForSolarMonths(World.Instance.SolarMonths);
        for (TechType tech = TechType.SolettaArray; tech < TechType.Length; tech++)
        {
            if (tech.GetData().PriorityGroup != PriorityGroup || tech.GetData().RacesWillNotChooseToResearchOnTheirOwn)
                continue;

            if (!tech.GetData().GetMayEverBeResearchedBy(this,false))
                continue; //obviously we can't research this then

            if (tech.GetData().MinYearForResearchStart > yearsWeveBeenAlive)
                continue;

            if (!ResearchedTechs[tech])
                return true; //you keep missing it still, so you can keep going
        }
        return false;
    }

    /// <summary>
    /// Searches civic, then military, then special actions for any action of the given type,
    /// whatever its target.
    /// </summary>
    public bool GetHasCurrentActionOfType(RaceActionType Type)
    {

        for (int i = 0; i < CurrentCivicActions.Count; i++)
            if (CurrentCivicActions[i].TypeData.Type == Type)
                return true;
        
        for (int i = 0; i < CurrentMilitaryActions.Count; i++)
            if (CurrentMilitaryActions[i].TypeData.Type == Type)
                return true;
        
        for (int i = 0; i < CurrentSpecialActions.Count; i++)
            if (CurrentSpecialActions[i].TypeData.Type == Type)
                return true;
        return false;
    }
    

    /// <summary>
    /// Reports an existing action whose TargetNode equals Target and that either has the same type
    /// or, when Type is an attack, is any attack. So a second attack on a node is reported even
    /// when the attack types differ.
    /// </summary>
    public bool GetHasCurrentActionOfType(RaceActionType Type, MetaMapNode Target)
    {
        bool isAttack = Type.GetData().IsAttackAction;

        for (int i = 0; i < CurrentCivicActions.Count; i++)
        {
            RaceAction otherAction = CurrentCivicActions[i];
            //either the same type, or two attacks (can't stack multiple attacks on a single target)
            if ( !(isAttack && otherAction.TypeData.IsAttackAction) &&
                    otherAction.TypeData.Type != Type )
                    continue;
            //must have the same target
            if (otherAction.TargetNode != Target)
                continue;

            return true;
        }

        for (int i = 0; i < CurrentMilitaryActions.Count; i++)
        {
            RaceAction otherAction = CurrentMilitaryActions[i];
            //either the same type, or two attacks (can't stack multiple attacks on a single target)
            if (!(isAttack && otherAction.TypeData.IsAttackAction) &&
                    otherAction.TypeData.Type != Type)
                continue;
            //must have the same target
            if (otherAction.TargetNode != Target)
                continue;

            return true;
        }

        for (int i = 0; i < CurrentSpecialActions.Count; i++)
        {
            RaceAction otherAction = CurrentSpecialActions[i];
            //either the same type, or two attacks (can't stack multiple attacks on a single target)
            if (!(isAttack && otherAction.TypeData.IsAttackAction) &&
                    otherAction.TypeData.Type != Type)
                continue;
            //must have the same target
            if (otherAction.TargetNode != Target)
                continue;

            return true;
        }
        return false;
    }

    /// <summary>
    /// Scans every planet in the world, keeping only major dockable nodes owned by this race's
    /// type. Nodes without PlanetTypeData never match.
    /// </summary>
    public bool GetHasPlanetOfType(PlanetType Type)
    {
        for (int i = 0; i < World.Instance.AllPlanets.Count; i++)
        {
            MetaMapNode planet = World.Instance.AllPlanets[i];
            if (!planet.TypeData.IsMajorDockableNode)
                continue;
            if (planet.Owner.Type != TypeData.Type)
                continue;
            if (planet.PlanetTypeData != null && planet.PlanetTypeData.Type == Type)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Sums GetCompatibilityFor over the same owned major dockable nodes, and returns 0 when the
    /// race holds none.
    /// </summary>
    public float GetTotalOwnedPlanetCompatibility()
    {
        float output = 0;
        for (int i = 0; i < World.Instance.AllPlanets.Count; i++)
        {
            MetaMapNode planet = World.Instance.AllPlanets[i];
            if (!planet.TypeData.IsMajorDockableNode)
                continue;
            if (planet.Owner.Type != TypeData.Type)
                continue;

            output += GetCompatibilityFor(planet);
        }
        return output;
    }

    /// <summary>
    /// Returns the owned major dockable node with the highest compatibility, or null when none is
    /// owned.
    /// </summary>
    public MetaMapNode GetMostCompatibleOwnedPlanet()
    {
        MetaMapNode best = null;
        for (int i = 0; i < World.Instance.AllPlanets.Count; i++)
        {
            MetaMapNode planet = World.Instance.AllPlanets[i];
            if (!planet.TypeData.IsMajorDockableNode)
                continue;
            if (planet.Owner.Type != TypeData.Type)
                continue;

            // The strict comparison keeps the earlier node on ties. The best node's compatibility
            // is recomputed at each comparison rather than stored.
            if (best == null || GetCompatibilityFor(planet) > GetCompatibilityFor(best))
                best = planet;
        }
        return best;
    }
}
