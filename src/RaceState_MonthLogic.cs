/*
 * Runs one race's monthly upkeep and answers one alliance-war question. DoRaceMonthLogic first
 * advances every current civic, military and special action, runs spacefaring logic when
 * applicable, then ages the per-action cooldown counters and refreshes those for actions still in
 * progress. Only races owning at least one planet go on to choose new actions, check whether a
 * smuggler alliance has run dry, adjust attitudes toward each other live race based on mutual
 * feelings and alliances, and advance research in each tech category. GetIsAtWarWithAlliance scans
 * all races for living members of a given alliance that are fighting this race.
 */
using System;
using System.IO;

public partial class RaceState
{
    /// <summary>
    /// This is a per-month think cycle, that deals with taking minor actions of all sorts, and has race-specific things as well.
    /// </summary>
    public void DoRaceMonthLogic(int Month)
    {
        // Captured once, before any action logic runs; a race counts as live here only if it owns
        // at least one planet, and this value gates everything from ChooseActions onward.
        bool isAPlayer = this.GetNumberOfOwnedPlanets(true) > 0;

        // Actions advance in a fixed order: civic, then military, then special.
        for (int b = 0; b < CurrentCivicActions.Count; b++)
        {
            CurrentCivicActions[b].DoActionMonthLogic(Month);
        }
        for (int b = 0; b < CurrentMilitaryActions.Count; b++)
        {
            CurrentMilitaryActions[b].DoActionMonthLogic(Month);
        }
        for (int b = 0; b < CurrentSpecialActions.Count; b++)
        {
            CurrentSpecialActions[b].DoActionMonthLogic(Month);
        }

        if (IsSpacefaring)
            DoRaceMonthLogic_Spacefaring(isAPlayer, Month);

        // Counters drop by one per month and stop at zero; for example 3 becomes 2, while 0 stays
        // 0.
        for (int b = 0; b < MonthsSinceActionLastUsedInvertedInternal.Length; b++)
            if (MonthsSinceActionLastUsedInvertedInternal[b] > 0)
                MonthsSinceActionLastUsedInvertedInternal[b]--;

        // This runs after the decrement, so any action type still in progress ends the month
        // refreshed by SetMonthsSinceActionLastUsedToCurrent rather than aged.
        for (int b = 0; b < CurrentCivicActions.Count; b++)
            this.SetMonthsSinceActionLastUsedToCurrent(CurrentCivicActions[b].TypeData.Type);
        for (int b = 0; b < CurrentMilitaryActions.Count; b++)
            this.SetMonthsSinceActionLastUsedToCurrent(CurrentMilitaryActions[b].TypeData.Type);
        for (int b = 0; b < CurrentSpecialActions.Count; b++)
            this.SetMonthsSinceActionLastUsedToCurrent(CurrentSpecialActions[b].TypeData.Type);

        if (isAPlayer)
        {
            ChooseActions(); //only live races matter, can save a little time this way without affecting the game

            #region Smuggler alliance status check

            // A smuggler empire holds only while the race's smuggler stockpile is above zero; at
            // zero or below the race drops to no alliance and a popup names it by its plural name.
            if (this.CurrentAlliance == AllianceType.SmugglerEmpire)
            {
                float stockpileCountOfSmugglers = this.GetTotalStockpileOfResource(StockpileItemType.Smugglers);
                if (stockpileCountOfSmugglers <= 0) //ok, they've blown their entire wad, time to bounce!
                {
                    this.CurrentAlliance = AllianceType.None;

                    Popup.Instance.Show(Language.Current.GetValue("SmugglerEmpireDissolved_Header"), 
                                         String.Format(Language.Current.GetValue("SmugglerEmpireDissolved_Body"), this.TypeData.NamePlural), false, OptOutType.None);
                }
            }

            #endregion

            #region Alliance-related attitudes

            // This first pass only asks whether any other live race belongs to an alliance flagged
            // IsScaryNonSoloAlliance, and stops at the first hit.
            bool anyScaryNonSoloAlliance = false;
            for (int a = 0; a < World.Instance.Races.Count; a++)
            {
                RaceState race = World.Instance.Races[a];

                // The None placeholder, this race itself and races with no planets are skipped, in
                // both loops.
                if (race.TypeData.Type == RaceType.None)
                    continue;
                if (race.TypeData.Type == this.TypeData.Type)
                    continue;
                if (race.GetNumberOfOwnedPlanets(true) <= 0)
                    continue;

                if (race.CurrentAlliance.GetData().IsScaryNonSoloAlliance)
                {
                    anyScaryNonSoloAlliance = true;
                    break;
                }
            }

            for (int a = 0; a < World.Instance.Races.Count; a++)
            {
                RaceState race = World.Instance.Races[a];

                if (race.TypeData.Type == RaceType.None)
                    continue;
                if (race.TypeData.Type == this.TypeData.Type)
                    continue;
                if (race.GetNumberOfOwnedPlanets(true) <= 0)
                    continue;

                float thisToOtherAttitude = this.GetAttitude(race.TypeData.Type);
                float otherToThisAttitude = race.GetAttitude(this.TypeData.Type);

                // The three reactions are exclusive and tested in order. A race at -1000 or below
                // toward us, while we are still above -1000, gives a TheyHateUs shift of -100.
                // Failing that, dislike of -25 or below toward us while we sit above 10 gives a
                // TheyHateUs shift of 0.2. Only susceptible races get the TheyLikeUs softening,
                // and only from a neutral band between -25 and 20.
                if (otherToThisAttitude <= -1000 &&
                    thisToOtherAttitude > -1000)
                {
                    this.ShiftAttitude(race.TypeData.Type, AttitudeFactorType.TheyHateUs, -100);
                }
                else if (otherToThisAttitude <= -25 &&
                    thisToOtherAttitude > 10)
                {
                    this.ShiftAttitude(race.TypeData.Type, AttitudeFactorType.TheyHateUs, 0.2f);
                }
                else if (this.TypeData.IsSusceptibleToSofteningByRacesLikingUs &&
                         otherToThisAttitude >= 50 &&
                         thisToOtherAttitude > -25 && thisToOtherAttitude < 20)
                {
                    this.ShiftAttitude(race.TypeData.Type, AttitudeFactorType.TheyLikeUs, 0.1f);
                }

                // Attitude is re-read after each shift so the later thresholds see the updated
                // value.
                thisToOtherAttitude = this.GetAttitude(race.TypeData.Type);

                // Alliance-driven shifts apply only while this race's attitude is above -100.
                if (thisToOtherAttitude > -100)
                {
                    switch (race.CurrentAlliance)
                    {
                        case AllianceType.FearEmpire:
                            this.ShiftAttitude(race.TypeData.Type, AttitudeFactorType.FearEmpire, 1.5f);
                            break;
                        case AllianceType.SmugglerEmpire:
                            // Races that are themselves in the smuggler empire get no shift from
                            // its members.
                            if (this.CurrentAlliance != AllianceType.SmugglerEmpire)
                                this.ShiftAttitude(race.TypeData.Type, AttitudeFactorType.SmugglerEmpire, 0.5f); //nah, if you're not on board, maybe treat you worse
                            break;
                        case AllianceType.Federation:
                            // Federation members shift attitude only for races in TheBetrayed.
                            if (this.CurrentAlliance == AllianceType.TheBetrayed)
                                this.ShiftAttitude(race.TypeData.Type, AttitudeFactorType.BetrayedByFederation, 1.0f);
                            break;
                        case AllianceType.Technocracy:
                            this.ShiftAttitude(race.TypeData.Type, AttitudeFactorType.Technocracy, 1.5f);
                            break;
                    }

                    thisToOtherAttitude = this.GetAttitude(race.TypeData.Type);
                    // The stick-together shift needs a scary alliance to exist somewhere, an
                    // attitude in the range from -20 up to but not including 10, and both races to
                    // be unallied.
                    if (anyScaryNonSoloAlliance &&
                        thisToOtherAttitude >= -20 && thisToOtherAttitude < 10)
                    {
                        if (this.CurrentAlliance == AllianceType.None && race.CurrentAlliance == AllianceType.None)
                            this.ShiftAttitude(race.TypeData.Type, AttitudeFactorType.WeNeedToStickTogether, 0.1f);
                    }
                }

                // This check sits outside the -100 gate, so fellow Federation members below -10
                // still get the 0.5 shift even when deeply hostile.
                thisToOtherAttitude = this.GetAttitude(race.TypeData.Type);
                if (thisToOtherAttitude < -10)
                {
                    if (this.CurrentAlliance == AllianceType.Federation &&
                        race.CurrentAlliance == AllianceType.Federation)
                        this.ShiftAttitude(race.TypeData.Type, AttitudeFactorType.JointFederationMembership, 0.5f);
                }
            }

            #endregion

            // Races flagged by this check skip research entirely.
            if (GetIsNonIndepdendentBetrayalControlledRace())
            {
                //can't research, is sub-human
            }
            else
            {
                float scienceMultiplier = World.Instance.GetScienceMultiplier(this.ResearchedTechs, this.TypeData.Type, false);
                // A multiplier of zero or less stops all research progress this month.
                if (scienceMultiplier <= 0)
                {
                    //can't do anything, doesn't have the basic tech
                }
                else
                {
                    // The Normal category is only researched in TechRace_EXP2 mode; the other
                    // categories up to Length are always tried.
                    for (TechResearchCategory category = TechResearchCategory.Normal; category < TechResearchCategory.Length; category++)
                    {
                        if (category == TechResearchCategory.Normal &&
                            World.Instance.GameMode != GameModeType.TechRace_EXP2)
                            continue;

                        // A new target is picked when there is none or when the current one is
                        // already researched.
                        if (TechnologyCurrentlyBeingResearched[category] == TechType.None ||
                            this.ResearchedTechs[TechnologyCurrentlyBeingResearched[category]]) //re-roll this if we've got
                            this.TechnologyCurrentlyBeingResearched[category] = GetRandomResearchableTechAndTryAgainIfBlankInPriorityGroup(this.GetEffectiveTechnologyPreference(), category);
                        // If the prioritised pick found nothing, this fallback picks with no
                        // priority and no category restriction.
                        if (category == TechResearchCategory.Normal &&
                            World.Instance.GameMode == GameModeType.TechRace_EXP2 &&
                                this.TechnologyCurrentlyBeingResearched[category] == TechType.None)
                        {
                            //this happens, where a race gets all of the basic techs, but nothing else
                            this.TechnologyCurrentlyBeingResearched[category] = this.GetRandomResearchableTechAndTryAgainIfBlankInPriorityGroup(TechnologyPriorityType.None, TechResearchCategory.None);
                        }
                        if (this.TechnologyCurrentlyBeingResearched[category] != TechType.None)
                        {
                            // Progress grows by 0.05 per unit of multiplier each month; with a
                            // multiplier of 2 it gains 0.1 per month, so a tech needing 3
                            // completes after 30 months.
                            ProgressTowardsCurrentTechnology[category] += scienceMultiplier * 0.05f;
                            if (ProgressTowardsCurrentTechnology[category] >= this.TechnologyCurrentlyBeingResearched[category].GetData().MonthsRequiredForDispatchResearch)
                            {
                                UnlockTech(this.TechnologyCurrentlyBeingResearched[category]);

                                // The completion notice is logged through the owner of the most
                                // compatible owned planet; with no such planet the tech still
                                // unlocks, just without the log entry.
                                MetaMapNode mmn = this.GetMostCompatibleOwnedPlanet();
                                if (mmn != null)
                                {
                                    RaceAction action = RaceAction.Create(this, RaceActionType.TechnologyHasBeenResearched);
                                    action.RelatedTechType = this.TechnologyCurrentlyBeingResearched[category];
                                    mmn.Owner.State.PassiveLogAction(action);
                                }

                                // Progress and target are cleared so next month picks a fresh tech
                                // for this category.
                                ProgressTowardsCurrentTechnology[category] = 0;
                                this.TechnologyCurrentlyBeingResearched[category] = TechType.None;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// With the flag set, only members attacking this race count; without it, attacks in either
    /// direction count. Asking about this race's own alliance always returns false.
    /// </summary>
    public bool GetIsAtWarWithAlliance(AllianceType Alliance, bool OnlyCountsIfAllianceIsAttackingMe)
    {
        if (this.CurrentAlliance == Alliance)
        {
            //we're on the same team! So no
            return false;
        }
        RaceState race;
        for (int a = 0; a < World.Instance.Races.Count; a++)
        {
            race = World.Instance.Races[a];
            if (race.CurrentAlliance == Alliance &&
                race.GetIsStillAlive(false))
            {
                if (OnlyCountsIfAllianceIsAttackingMe)
                {
                    if (race.GetIsAttacking(this))
                        return true;
                }
                else
                {
                    if (race.GetIsAttacking(this) ||
                        this.GetIsAttacking(race))
                        return true;
                }
            }
        }
        // No living member of that alliance met the attack test.
        return false;
    }
}
