/*
 * Computes a race's birth and death rates on a map node as whole-number minimum and maximum
 * bounds, and can also build a localized breakdown of every factor in BirthDeathRateParts. The
 * public rate methods round the results of two private float pipelines, one for births and one for
 * deaths. Each pipeline takes a base rate from the race data, applies boosting multipliers, clamps
 * to a per-node cap, applies reducing multipliers, then clamps again. A pipeline asked to write
 * clears BirthDeathRateParts first, so the last writing call decides what the breakdown shows. The
 * pipelines also feed each other: a recently assaulted node's births equal its minimum death rate,
 * and during internal war deaths come from the birth pipeline.
 */
using System;
using UnityEngine;

    public partial class MetaMapNode
    {
        /// <summary>
        /// A rise in the bar is blocked when the node's current event lists the bar in
        /// PreventsRise; otherwise the owning empire's state decides, so Owner must be set.
        /// </summary>
        public bool GetImmuneToRCIPositive(RCIBarType Bar)
        {
            if (this.CurrentEvent != null && this.CurrentEvent.Type.GetData().PreventsRise.Contains(Bar))
                return true;
            return Owner.State.GetImmuneToRCIPositive(Bar);
        }
        /// <summary>
        /// Mirrors GetImmuneToRCIPositive for declines, checking the event's PreventsDecline list
        /// before falling back to the owner's state.
        /// </summary>
        public bool GetImmuneToRCINegative(RCIBarType Bar)
        {
            if (this.CurrentEvent != null && this.CurrentEvent.Type.GetData().PreventsDecline.Contains(Bar))
                return true;
            return Owner.State.GetImmuneToRCINegative(Bar);
        }
        public void SetRCIValue(RCIBarType Bar, float NewValue, bool DoPredictionOnly)
        {
            // Turns the absolute target into a delta from the stored value so the change goes
            // through ShiftRCIValue like any other shift; a stored 40 with a target of 55 shifts
            // by +15.
            ShiftRCIValue(Bar, (NewValue - doNotDirectlyReference_RCIValues[Bar]), DoPredictionOnly);
        }
        public double GetEffectiveAveragePopulationGrowth(RaceType Race)
        {
            // Birth bounds here include the display-only cloning bonus (last argument true), while
            // deaths have no such extra; every call passes WriteString false, so
            // BirthDeathRateParts is left untouched.
            double averageBirthRate = (CalculateMinimumBirthRate(Race, false, true)
                                        + CalculateMaximumBirthRate(Race, false, true))
                                       / 2.0;
            double averageDeathRate = (CalculateMinimumDeathRate(Race, false)
                                        + CalculateMaximumDeathRate(Race, false))
                                       / 2.0;
            // Example: births 10 and 25 average 17.5 and deaths 4 and 7 average 5.5, giving 12.0;
            // the result goes negative when average deaths outweigh average births.
            double averagePopulationChange = averageBirthRate - averageDeathRate;
            return averagePopulationChange;
        }
        public int CalculateMaximumBirthRate(RaceType RaceType, bool WriteString, bool IncludesNonLiteralFactorsUsuallyDisplayOnly)
        {
            // The minimum runs first with WriteString false; the maximum runs second with the
            // caller's WriteString, so its reset and lines are what the breakdown keeps.
            int minBirths = Mathf.RoundToInt(CalculateInnerBirthRateFloat(RaceType, false, false, true, false));
            int maxBirths = Mathf.RoundToInt(CalculateInnerBirthRateFloat(RaceType, false, false, false, WriteString));
            // Differing rounding or factors can leave the maximum under the minimum, so it is
            // raised to the minimum before the growth rule below.
            if (maxBirths < minBirths)
                maxBirths = minBirths;
            // After the clamp above this only fires when both are equal and positive: a minimum
            // and maximum of 5 become 5 and 6, while 0 and 0 stay 0.
            if (maxBirths > 0 && maxBirths < minBirths + 1)
                maxBirths = minBirths + 1; //always have the potential for something to positively have growth.  otherwise it is very hard to ever combat deaths.
            // The cloning bonus is added after the +1 rule, so it scales the already adjusted
            // maximum.
            if ( IncludesNonLiteralFactorsUsuallyDisplayOnly )
                maxBirths = this.AddOnDisplayOnlyBirthRateStuff(maxBirths, RaceType, WriteString);
            return maxBirths;
        }
        public int CalculateMinimumBirthRate(RaceType RaceType, bool WriteString, bool IncludesNonLiteralFactorsUsuallyDisplayOnly)
        {
            // A single pipeline run, so with WriteString the breakdown lists the minimum's
            // factors, followed by any cloning lines.
            int minBirths = Mathf.RoundToInt(CalculateInnerBirthRateFloat(RaceType, false, false, true, WriteString));
            if ( IncludesNonLiteralFactorsUsuallyDisplayOnly )
                minBirths = this.AddOnDisplayOnlyBirthRateStuff(minBirths, RaceType, WriteString);
            return minBirths;
        }
        /// <summary>
        /// Adds a bonus for each empire action with a positive CloningRate, each being CloningRate
        /// times the unchanged BaseValue and capped at 300, so several actions add up rather than
        /// compound. Example: BaseValue 120 with one action at rate 2 gives 240 and a second at
        /// rate 3 gives 360, capped to 300, for a result of 660.
        /// </summary>
        private int AddOnDisplayOnlyBirthRateStuff(int BaseValue, RaceType RaceType, bool WriteString)
        {
            int endValue = BaseValue;
            RaceState state = RaceType.GetData().State;
            this.Owner.State.DoForActions((RaceAction action) =>
            {
                // Actions with a zero or negative rate add nothing and write no line.
                if (action.TypeData.CloningRate <= 0)
                    return;

                int bonus = action.TypeData.CloningRate * BaseValue;
                // The cap limits each action's bonus, not the sum across actions.
                if (bonus > 300)
                    bonus = 300; //cap at 300 bonus
                endValue += bonus;
                // Appends without clearing, so these lines follow whatever the inner pipeline just
                // wrote.
                if (WriteString)
                    this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_BirthClones"), bonus.ToString("#,##0"), action.TypeData.Name);
            });
            return endValue;
        }
        //keeping this as a float as really it is impossible for their to be a rounding issue in the middle of a multiplication chain
        private float CalculateInnerBirthRateFloat(RaceType RaceType, bool IsForDeathRateCheck, bool IsForDeathFromInternalWarCheck, bool IsForMin, bool WriteString)
        {
            // IsForDeathRateCheck skips the hive queen, internal war and bombing exits below;
            // IsForDeathFromInternalWarCheck skips event, building, technology and disease
            // factors, the medical and compatibility reductions, and the doubling, but still
            // applies the base, the boosts from medical and compatibility, actions and both caps.
            if (WriteString)
                this.BirthDeathRateParts = "";
            // No births at all while a hive queen is still months away; the death pipeline
            // bypasses this by passing IsForDeathRateCheck true.
            if (!IsForDeathRateCheck && this.MonthsUntilNextHiveQueen > 0)
            {
                if (WriteString)
                    this.BirthDeathRateParts += "\n" + Language.Current.GetValue("BirthDeath_BirthsBlockedByLackOfHiveQueen");
                return 0f;
            }

            // Missing race data or race state yields 0 with no breakdown line.
            RaceTypeData typeData = RaceType.GetData();
            if (typeData == null)
                return 0f;
            RaceState state = typeData.State;
            if (state == null)
                return 0f;
            
            // A race in internal war has no births from this path; its deaths are instead derived
            // from this method by the death pipeline.
            if (!IsForDeathRateCheck && state.CurrentState == RaceStatus.InternalWar)
            {
                if (WriteString)
                    this.BirthDeathRateParts += "\n" + Language.Current.GetValue("BirthDeath_BirthsBlockedByInternalWar");
                return 0f;
            }

            float finalValue = 0f;
            float workingValue = 0f;
            // A SolarDateOfLastGroundAttack of 0 or less counts as no attack. Example: a limit of
            // 6 months, an attack at month 100 and the current month 103 gives 3 < 6, so births
            // are pinned and the breakdown shows 3 months left.
            if ( !IsForDeathRateCheck && this.SolarDateOfLastGroundAttack > 0 && 
                 World.Instance.SolarMonths - this.SolarDateOfLastGroundAttack < World.Instance.DifficultyStrategic.MonthsBeforeAssaultedPlanetCanHaveBetPositiveBirthRate)
            {
                // Births are set to the rounded minimum death rate; WriteString is false here so
                // the death call cannot clear the breakdown being built.
                workingValue = CalculateMinimumDeathRate(RaceType, false);
                finalValue = workingValue;
                if (WriteString)
                    this.BirthDeathRateParts += "\n" + string.Format( Language.Current.GetValue("BirthDeath_BirthsBlockedByBombing"), workingValue.ToString("#,##0"),
                                                            World.Instance.DifficultyStrategic.MonthsBeforeAssaultedPlanetCanHaveBetPositiveBirthRate.ToString("#,##0"),
                                                            (World.Instance.DifficultyStrategic.MonthsBeforeAssaultedPlanetCanHaveBetPositiveBirthRate - (World.Instance.SolarMonths - SolarDateOfLastGroundAttack)).ToString("#,##0.##"));
                return finalValue;
            }

            #region Minimum Or Maximum Base
            // The base is a fifth of the race's listed rate; a MaximumBirthRate of 50 gives 10.
            float naturalBaseRateMultiplier = 0.2f;
            if (IsForMin)
            {
                workingValue = typeData.MinimumBirthRate * naturalBaseRateMultiplier;
                finalValue += workingValue;
                if (WriteString)
                    this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_BirthBaseMinimum"), workingValue.ToString("#,##0"));
            }
            else
            {
                workingValue = typeData.MaximumBirthRate * naturalBaseRateMultiplier;
                finalValue += workingValue;
                if (WriteString)
                    this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_BirthBaseMaximum"), workingValue.ToString("#,##0"));
            }
            #endregion

            #region RCI / Compat Multipliers
            // Example: a base of 10 with medical 1.5 and compatibility 2 becomes 30 before the
            // cap, while a compatibility of 0.5 would be applied only after the cap.
            float routineBirthPlanetMultiplier = GetRCIImpact(RCIBarType.Medical, RCIImpact.BirthRate);
            // For births the compatibility figure is used as a multiplier directly; the death
            // pipeline inverts the same figure.
            float routineCompatMultiplier = state.GetQuarterCompatibilityFor(this);

            //if this is less than 1, moving down with it
            //if it is more than 1, keep it here for now so other multipliers can sit in the middle
            if (routineBirthPlanetMultiplier > 1)
            {
                workingValue = routineBirthPlanetMultiplier;
                finalValue *= workingValue;
                if (WriteString)
                    this.BirthDeathRateParts += "\n" + string.Format( Language.Current.GetValue("BirthDeath_MultiplierFromMedical"),
                                                                     workingValue.ToString("#,##0.###"));
            }
            if (routineCompatMultiplier > 1)
            {
                workingValue = routineCompatMultiplier;
                finalValue *= workingValue;
                if (WriteString)
                    this.BirthDeathRateParts += "\n" + string.Format( Language.Current.GetValue("BirthDeath_MultiplierFromCompatibility"),
                                                                     workingValue.ToString("#,##0.###"));
            }
            #endregion

            #region Multipliers From Buildings
            // Event and building boosts are left out when this run stands in for internal-war
            // deaths.
            if (!IsForDeathFromInternalWarCheck)
            {
                NodeEventTypeData eventData = this.CurrentEvent != null ? this.CurrentEvent.Type.GetData() : null;
                // Only event multipliers above 1 apply here; those below 1 are applied after the
                // first cap.
                if (eventData != null && eventData.BirthRateMultiplier > 1)
                {
                    workingValue = eventData.BirthRateMultiplier;
                    finalValue *= workingValue;
                    if (WriteString)
                        this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromEvent"),
                                                                 workingValue.ToString("#,##0.###"), this.CurrentEvent.Type.GetData().Name);
                }

                // Robotic races read RoboticAssemblyMultiplier and others
                // NonRoboticBirthMultiplier; both loops otherwise work alike over building types
                // from SolarShield up to Length.
                if (!typeData.IsRobotic)
                {
                    for (NodeBuildingType thisBuildingType = NodeBuildingType.SolarShield;
                        thisBuildingType < NodeBuildingType.Length;
                        thisBuildingType++)
                    {
                        // Building types with no count are skipped, and multipliers of 1 or less
                        // are left for the reduction pass after the cap.
                        if (this.Buildings[thisBuildingType] <= 0)
                            continue;
                        if (thisBuildingType.GetData().NonRoboticBirthMultiplier <= 1.0f)
                            continue;

                        workingValue = 1f;
                        // The multiplier compounds once per building: three buildings at 1.1 give
                        // 1.331.
                        for (int i = 0; i < this.Buildings[thisBuildingType]; i++)
                            workingValue *= thisBuildingType.GetData().NonRoboticBirthMultiplier;

                        finalValue *= workingValue;
                        if (WriteString)
                            this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromBuildings"),
                                                                             workingValue.ToString("#,##0.###"),
                                                                             thisBuildingType.GetData().Name,
                                                                             this.Buildings[thisBuildingType].ToString("#,##0"));
                    }
                }
                else
                {
                    for (NodeBuildingType thisBuildingType = NodeBuildingType.SolarShield;
                        thisBuildingType < NodeBuildingType.Length;
                        thisBuildingType++)
                    {
                        if (this.Buildings[thisBuildingType] <= 0)
                            continue;
                        if (thisBuildingType.GetData().RoboticAssemblyMultiplier <= 1.0f)
                            continue;

                        workingValue = 1f;
                        for (int i = 0; i < this.Buildings[thisBuildingType]; i++)
                            workingValue *= thisBuildingType.GetData().RoboticAssemblyMultiplier;

                        finalValue *= workingValue;
                        if (WriteString)
                            this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromBuildings"),
                                                                             workingValue.ToString("#,##0.###"),
                                                                             thisBuildingType.GetData().Name,
                                                                             this.Buildings[thisBuildingType].ToString("#,##0"));
                    }
                }
            }
            #endregion

            #region Multipliers From Technologies
            if (!IsForDeathFromInternalWarCheck)
            {
                // Unlike the other factors, researched tech multipliers above and below 1 are both
                // applied here, before the cap; only exactly 1.0 is skipped.
                for (TechType thisTech = TechType.SolettaArray; thisTech < TechType.Length; thisTech++)
                {
                    if (!typeData.State.ResearchedTechs[thisTech])
                        continue;
                    if ( thisTech.GetData().BirthRateMultiplier == 1.0f )
                        continue;
                    
                    workingValue = thisTech.GetData().BirthRateMultiplier;
                    finalValue *= workingValue;
                    if (WriteString)
                        this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromTech"),
                                                                         workingValue.ToString("#,##0.###"),
                                                                         thisTech.GetData().Name);
                }
            }
            #endregion

            #region Maximum & Minimum and Final Clean Up
            // The cap varies by node and owner: for the minimum, PrimaryKeyID 12 and an owner type
            // value of 3 give 8000 - 12 - 3 = 7985.
            float maxBirthCount = (IsForMin ? 8000 : 8100) - this.PrimaryKeyID - (int)this.Owner.Type;
            // A positive medical literal value raises the birth cap by that amount; zero or
            // negative leaves it unchanged.
            float bioToxinAfflictionBirthReducer = GetRCIImpact(RCIBarType.Medical, RCIImpact.DisplayOnly_LiteralValue);
            if (bioToxinAfflictionBirthReducer > 0)
                maxBirthCount += bioToxinAfflictionBirthReducer;

            // Values above the cap and values below zero are both replaced by the cap.
            if (finalValue > maxBirthCount || finalValue < 0)
            {
                finalValue = maxBirthCount;
                if (WriteString)
                    this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_Cap"), maxBirthCount.ToString("#,##0.###"));
            }

            if (!IsForDeathFromInternalWarCheck)
            {
                NodeEventTypeData eventData = this.CurrentEvent != null ? this.CurrentEvent.Type.GetData() : null;
                if (eventData != null && eventData.BirthRateMultiplier < 1)
                {
                    workingValue = eventData.BirthRateMultiplier;
                    finalValue *= workingValue;
                    if (WriteString)
                        this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromEvent"),
                                                                 workingValue.ToString("#,##0.###"), this.CurrentEvent.Type.GetData().Name);
                }

                if (!typeData.IsRobotic)
                {
                    for (NodeBuildingType thisBuildingType = NodeBuildingType.SolarShield;
                        thisBuildingType < NodeBuildingType.Length;
                        thisBuildingType++)
                    {
                        if (this.Buildings[thisBuildingType] <= 0)
                            continue;
                        // Counterpart of the earlier building loop: only multipliers below 1 apply
                        // here, so a multiplier of exactly 1 is used in neither loop.
                        if (thisBuildingType.GetData().NonRoboticBirthMultiplier >= 1.0f)
                            continue;

                        workingValue = 1f;
                        for (int i = 0; i < this.Buildings[thisBuildingType]; i++)
                            workingValue *= thisBuildingType.GetData().NonRoboticBirthMultiplier;

                        finalValue *= workingValue;
                        if (WriteString)
                            this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromBuildings"),
                                                                             workingValue.ToString("#,##0.###"),
                                                                             thisBuildingType.GetData().Name,
                                                                             this.Buildings[thisBuildingType].ToString("#,##0"));
                    }
                }
                else
                {
                    for (NodeBuildingType thisBuildingType = NodeBuildingType.SolarShield;
                        thisBuildingType < NodeBuildingType.Length;
                        thisBuildingType++)
                    {
                        if (this.Buildings[thisBuildingType] <= 0)
                            continue;
                        if (thisBuildingType.GetData().RoboticAssemblyMultiplier >= 1.0f)
                            continue;

                        workingValue = 1f;
                        for (int i = 0; i < this.Buildings[thisBuildingType]; i++)
                            workingValue *= thisBuildingType.GetData().RoboticAssemblyMultiplier;

                        finalValue *= workingValue;
                        if (WriteString)
                            this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromBuildings"),
                                                                             workingValue.ToString("#,##0.###"),
                                                                             thisBuildingType.GetData().Name,
                                                                             this.Buildings[thisBuildingType].ToString("#,##0"));
                    }
                }
                
                // Medical and compatibility values held back before the cap are applied here when
                // below 1.
                if (routineBirthPlanetMultiplier < 1)
                {
                    workingValue = routineBirthPlanetMultiplier;
                    finalValue *= workingValue;
                    if (WriteString)
                        this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromMedical"),
                                                                         workingValue.ToString("#,##0.###"));
                }
                if (routineCompatMultiplier < 1)
                {
                    workingValue = routineCompatMultiplier;
                    finalValue *= workingValue;
                    if (WriteString)
                        this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromCompatibility"),
                                                                         workingValue.ToString("#,##0.###"));
                }
                // Only diseases flagged ReducesBirthRate matter; the multiplier is 1 minus the
                // infection magnitude, so 0.25 gives 0.75, while a magnitude of 0 gives 1 and adds
                // no line.
                if (this.CurrentDisease != DiseaseType.None && this.CurrentDisease.GetData().ReducesBirthRate)
                {
                    float magnitude = GetInfectionMagnitude(true);
                    workingValue = 1f - magnitude;
                    if (workingValue < 1f)
                    {
                        finalValue *= workingValue;
                        if (WriteString)
                            this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromDisease"),
                                                                             workingValue.ToString("#,##0.###"),
                                                                             this.CurrentDisease.GetData().Name, (magnitude * 100f).ToString("0.##"));
                    }
                }
            }

            var empire = this.Owner;
            if (empire != null && empire.State != null )
            {
                empire.State.DoForActions((RaceAction action) =>
                {
                    if (action == null)
                        return;
                    
                    if (action.TypeData.BirthRateMultiplierDelta > 0)
                    {
                        workingValue = action.TypeData.BirthRateMultiplierDelta;
                        finalValue *= workingValue;
                        if (WriteString)
                            this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromAction"),
                                                                             workingValue.ToString("#,##0.###"), action.TypeData.Name);
                    }
                });
            }
            if (this.BirthRateDoubledForXMonths > 0 && !IsForDeathFromInternalWarCheck )
            {
                finalValue *= 2.0f;
                if (WriteString)
                    this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_Doubled"), this.BirthRateDoubledForXMonths.ToString());
            }

            // Actions and the doubling can push the value past the cap again, so the same clamp
            // runs a second time.
            if (finalValue > maxBirthCount || finalValue < 0)
            {
                finalValue = maxBirthCount;
                if (WriteString)
                    this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_Cap"), maxBirthCount.ToString("#,##0.###"));
            }
            return finalValue;
            #endregion
        }

        #region Meta Map Node Death Calc
        /// <summary>
        /// Follows the same two-run pattern as CalculateMaximumBirthRate, without any display-only
        /// extra.
        /// </summary>
        public int CalculateMaximumDeathRate(RaceType RaceType, bool WriteString)
        {
            // The minimum runs without writing and the maximum runs last with WriteString, so the
            // breakdown describes the maximum.
            int minDeaths = Mathf.RoundToInt(CalculateInnerDeathRateFloat(RaceType, true, false));
            int maxDeaths = Mathf.RoundToInt(CalculateInnerDeathRateFloat(RaceType, false, WriteString));
            if (maxDeaths < minDeaths)
                maxDeaths = minDeaths;
            // Equal positive bounds are split by one: 3 and 3 become 3 and 4; zero bounds stay
            // zero.
            if (maxDeaths > 0 && maxDeaths < minDeaths + 1)
                maxDeaths = minDeaths + 1;
            return maxDeaths;
        }
        public int CalculateMinimumDeathRate(RaceType RaceType, bool WriteString)
        {
            int minDeaths = Mathf.RoundToInt(CalculateInnerDeathRateFloat(RaceType, true, WriteString));
            return minDeaths;
        }
        private float CalculateInnerDeathRateFloat(RaceType RaceType, bool IsForMin, bool WriteString)
        {
            // Clears the breakdown so the text below describes only this death calculation.
            if (WriteString)
                this.BirthDeathRateParts = "";

            // Missing race data or race state yields 0 with no breakdown line.
            RaceTypeData typeData = RaceType.GetData();
            if (typeData == null)
                return 0f;
            RaceState state = typeData.State;
            if (state == null)
                return 0f;
            
            if (state.CurrentState == RaceStatus.InternalWar)
            {
                // During internal war the death rate is the births-based figure, which is also
                // written to the breakdown. Passing IsForDeathRateCheck true skips the hive queen,
                // internal war and bombing early exits that would otherwise return 0 before any
                // multiplier runs.
                float cheatedBirths = this.CalculateInnerBirthRateFloat(RaceType, true, true, IsForMin, false) * 10.0f;
                // Ten times the borrowed births: 12.5 becomes 125; since the borrowed run does not
                // write, this is the only line after the reset.
                if (WriteString)
                    this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_DeathsFromInternalWar"), cheatedBirths.ToString("#,##0"));
                return cheatedBirths;
            }

            // Two totals run side by side: the natural one grows from the race's base rate, and
            // the artificial one is used instead when the race has no natural deaths.
            float finalNaturalValue = 0f;
            float finalArtificialValue = 0f;
            float workingValue = 0f;
            bool usesArtificialValue = false;

            // The base is a fifth of the race's rate; a MinimumDeathRate of 20 gives 4, and a zero
            // base writes no base line.
            if (IsForMin)
            {
                workingValue = typeData.MinimumDeathRate * 0.2f;
                finalNaturalValue += workingValue;
                if (WriteString && finalNaturalValue > 0)
                    this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_DeathBaseMinimum"), workingValue.ToString("#,##0"));
            }
            else
            {
                workingValue = typeData.MaximumDeathRate * 0.2f;
                finalNaturalValue += workingValue;
                if (WriteString && finalNaturalValue > 0)
                    this.BirthDeathRateParts += "\n" + string.Format( Language.Current.GetValue("BirthDeath_DeathBaseMaximum"), workingValue.ToString("#,##0"));
            }

            // A base of zero or less switches to the artificial total; from here natural factors
            // are skipped with a note or have no effect, because the result is read from
            // finalArtificialValue.
            if (finalNaturalValue <= 0)
            {
                usesArtificialValue = true; //using an artificial death rate now, so do NOT apply the base rates
            }

            if (WriteString && usesArtificialValue)
                this.BirthDeathRateParts += "\n" + Language.Current.GetValue("BirthDeath_NoNaturalDeaths");

            //if this is more than 1, it is more deaths, which is bad
            //if this is less than 1, it is decreasing deaths, which is good.  And we check negative later
            //OPPOSITE OF BIRTH RATES
            float baseRoutineDeathRate = GetRCIImpact(RCIBarType.Medical, RCIImpact.DeathRateNatural);
            // Compatibility works inversely for deaths: its reciprocal is the multiplier further
            // down.
            float routineDeathMultiplierCompat = state.GetQuarterCompatibilityFor(this);
            // Medical values above 1 raise natural deaths before the cap; values below 1 are
            // applied after it.
            if (baseRoutineDeathRate > 1.0f)
            {
                if ( usesArtificialValue )
                {
                    if (WriteString)
                        this.BirthDeathRateParts += "\n" + Language.Current.GetValue("BirthDeath_NoNaturalDeathsFromMedical");
                }
                else
                {
                    workingValue = baseRoutineDeathRate;
                    finalNaturalValue *= workingValue;
                    if (WriteString)
                        this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromMedical"), workingValue.ToString("#,##0.###"));
                }
            }
            // On the artificial path public order adds an absolute amount instead of a multiplier;
            // on the natural path it multiplies only when above 1.
            if (usesArtificialValue)
            {
                float publicOrderArtificialDeathRate = GetRCIImpact(RCIBarType.PublicOrder, RCIImpact.DeathRateArtificial);
                finalArtificialValue += publicOrderArtificialDeathRate;
                if (WriteString)
                    this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromPublicOrder_Artificial"), publicOrderArtificialDeathRate.ToString("#,##0.###"));
            }
            else
            {
                float routineDeathMultiplierPublicOrder = GetRCIImpact(RCIBarType.PublicOrder, RCIImpact.DeathRateNatural);
                if (routineDeathMultiplierPublicOrder > 1.0f)
                {
                    workingValue = routineDeathMultiplierPublicOrder;
                    finalNaturalValue *= workingValue;
                    if (WriteString)
                        this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromPublicOrder_Natural"), workingValue.ToString("#,##0.###"));
                }
            }
            // A compatibility below 1 raises deaths before the cap through its reciprocal: 0.5
            // gives x2 and 0.8 gives x1.25.
            if (routineDeathMultiplierCompat < 1.0f)
            {
                if ( usesArtificialValue)
                {
                    if (WriteString)
                        this.BirthDeathRateParts += "\n" + Language.Current.GetValue("BirthDeath_NoNaturalDeathsFromCompatibility");
                }
                else
                {
                    workingValue = 1.0f / routineDeathMultiplierCompat;
                    finalNaturalValue *= workingValue;
                    if (WriteString)
                        this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromCompatibility"), workingValue.ToString("#,##0.###"));
                }
            }
            
            // The event data is read once and used again for the reductions after the cap.
            NodeEventTypeData eventData = this.CurrentEvent != null ? this.CurrentEvent.Type.GetData() : null;
            // Event multipliers above 1 apply to the natural total before the cap.
            if (eventData != null && eventData.DeathRateNaturalMultiplier > 1)
            {
                workingValue = eventData.DeathRateNaturalMultiplier;
                finalNaturalValue *= workingValue;
                if (WriteString)
                {
                    this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromEvent"),
                                                             workingValue.ToString("#,##0.###"), this.CurrentEvent.Type.GetData().Name);
                }
            }
            // A positive additive goes into both totals so it counts whichever one is chosen at
            // the end; negative additives are handled after the cap.
            if (eventData != null && eventData.DeathRateAdditive > 0)
            {
                workingValue = eventData.DeathRateAdditive;
                finalArtificialValue += workingValue;
                finalNaturalValue += workingValue;
                if (WriteString)
                {
                    this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_AdditiveFromEvent"),
                                                             (workingValue > 0? "+": "") + workingValue.ToString("#,##0.###"),
                                                             this.CurrentEvent.Type.GetData().Name);
                }
            }
            // Only diseases flagged IncreasesDeathRate, and only on the natural path.
            if (this.CurrentDisease != DiseaseType.None && this.CurrentDisease.GetData().IncreasesDeathRate && !usesArtificialValue)
            {
                float magnitude = GetInfectionMagnitude(true);
                // The multiplier is (1 + 3m) to the fourth power: a magnitude of 0.1 gives 1.3^4 =
                // 2.8561.
                workingValue = 1f + ( magnitude + magnitude + magnitude);
                workingValue *= workingValue;
                workingValue *= workingValue;
                // Anything above 10 keeps only a tenth of its excess: a magnitude of 0.5 gives
                // 2.5^4 = 39.0625, which becomes 10 + 29.0625 / 10 = 12.90625.
                if (workingValue > 10f)
                {
                    workingValue -= 10f;
                    workingValue /= 10f;
                    workingValue += 10f;
                }
                if (workingValue > 1f)
                {
                    finalNaturalValue *= workingValue;
                    if (WriteString)
                        this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromDisease"),
                                                                         workingValue.ToString("#,##0.###"),
                                                                         this.CurrentDisease.GetData().Name, (magnitude * 100f).ToString("0.##"));
                }
            }
            // On the artificial path tech multipliers do not apply; with WriteString each
            // researched tech with a non-1 multiplier is only listed as not applying.
            if ( usesArtificialValue )
            {
                if (WriteString)
                {
                    for (TechType thisTechType = TechType.SolettaArray;
                            thisTechType < TechType.Length;
                            thisTechType++)
                    {
                        if (!typeData.State.ResearchedTechs[thisTechType])
                            continue;
                        if (thisTechType.GetData().DeathRateMultiplier == 1.0f)
                            continue;

                        this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromTech_DoesNotApply"), thisTechType.GetData().Name);
                    }
                }
            }
            else
            {
                // On the natural path every researched tech multiplier except exactly 1.0 applies
                // before the cap, whether it raises or lowers deaths.
                for (TechType thisTechType = TechType.SolettaArray;
                        thisTechType < TechType.Length;
                        thisTechType++)
                {
                    if (!typeData.State.ResearchedTechs[thisTechType])
                        continue;
                    if (thisTechType.GetData().DeathRateMultiplier == 1.0f)
                        continue;

                    workingValue = thisTechType.GetData().DeathRateMultiplier;
                    finalNaturalValue *= workingValue;
                    if (WriteString)
                        this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromTech"),
                                                                         workingValue.ToString("#,##0.###"), thisTechType.GetData().Name);
                }
            }
            
            // A per-node cap: for the minimum, PrimaryKeyID 12 and an owner type value of 3 give
            // 9133 - 12 - 3 = 9118.
            float maxDeathCount = (IsForMin ? 9133 : 9335) - this.PrimaryKeyID - (int)this.Owner.Type;
            // The sign test is the reverse of the birth cap's: a negative medical literal value
            // lowers the death cap, so -500 turns 9118 into 8618.
            float bioToxinAfflictionFatalityBonus = GetRCIImpact(RCIBarType.Medical, RCIImpact.DisplayOnly_LiteralValue);
            if (bioToxinAfflictionFatalityBonus < 0 )
                maxDeathCount += bioToxinAfflictionFatalityBonus;
            // Values above the cap and values below zero are both replaced by the cap.
            if (finalNaturalValue > maxDeathCount || finalNaturalValue < 0)
            {
                finalNaturalValue = maxDeathCount;
                if (WriteString)
                    this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_Cap"), maxDeathCount.ToString("#,##0.###"));
            }
            // The artificial total is clamped only when it will be the result.
            if ( usesArtificialValue )
            {
                if (finalArtificialValue > maxDeathCount || finalArtificialValue < 0)
                {
                    finalArtificialValue = maxDeathCount;
                    if (WriteString)
                        this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_Cap"), maxDeathCount.ToString("#,##0.###"));
                }
            }

            // Event multipliers below 1 reduce natural deaths after the cap.
            if (eventData != null && eventData.DeathRateNaturalMultiplier < 1)
            {
                workingValue = eventData.DeathRateNaturalMultiplier;
                finalNaturalValue *= workingValue;
                if (WriteString)
                {
                    this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromEvent"),
                                                             workingValue.ToString("#,##0.###"), this.CurrentEvent.Type.GetData().Name);
                }
            }
            // A negative additive lowers both totals after the cap; the final clamp replaces a
            // total pushed below zero with the cap.
            if (eventData != null && eventData.DeathRateAdditive < 0)
            {
                workingValue = eventData.DeathRateAdditive;
                finalArtificialValue += workingValue;
                finalNaturalValue += workingValue;
                if (WriteString)
                {
                    this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_AdditiveFromEvent"),
                                                             (workingValue > 0? "+": "") + workingValue.ToString("#,##0.###"),
                                                             this.CurrentEvent.Type.GetData().Name);
                }
            }

            // Medical values below 1 lower natural deaths after the cap; the artificial path only
            // notes that they do not apply.
            if (baseRoutineDeathRate < 1.0f )
            {
                if (usesArtificialValue)
                {
                    if (WriteString)
                        this.BirthDeathRateParts += "\n" + Language.Current.GetValue("BirthDeath_NoNaturalDeathsFromMedical");
                }
                else
                {
                    workingValue = baseRoutineDeathRate;
                    finalNaturalValue *= workingValue;
                    if (WriteString)
                        this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromMedical"), workingValue.ToString("#,##0.###"));
                }
            }
            // A compatibility above 1 lowers deaths through its reciprocal, applied after the cap:
            // 2 gives x0.5.
            if (routineDeathMultiplierCompat > 1.0f)
            {
                if (usesArtificialValue)
                {
                    if (WriteString)
                        this.BirthDeathRateParts += "\n" + Language.Current.GetValue("BirthDeath_NoNaturalDeathsFromCompatibility");
                }
                else
                {
                    workingValue = 1.0f / routineDeathMultiplierCompat;
                    finalNaturalValue *= workingValue;
                    if (WriteString)
                        this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromCompatibility"), workingValue.ToString("#,##0.###"));
                }
            }
            // Each action with a positive DeathRateMultiplier multiplies the natural total after
            // the cap; on the artificial path actions are ignored.
            var empire = this.Owner;
            if (empire != null && empire.State != null)
            {
                empire.State.DoForActions((RaceAction action) =>
                {
                    if (action == null)
                        return;

                    if (usesArtificialValue)//if you're artificial, then actions don't do anything...
                        return;

                    if (action.TypeData.DeathRateMultiplier > 0)
                    {
                        workingValue = action.TypeData.DeathRateMultiplier;
                        finalNaturalValue *= workingValue;
                        if (WriteString)
                            this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_MultiplierFromAction"),
                                                                         workingValue.ToString("#,##0.###"), action.TypeData.Name);
                    }
                });
            }
            // The artificial flag chosen from the base rate decides which total is returned.
            float finalValue;
            if (usesArtificialValue)
                finalValue = finalArtificialValue;
            else
                finalValue = finalNaturalValue;
            // Additives and action multipliers after the first cap can leave the chosen total out
            // of range, so it is clamped once more.
            if (finalValue > maxDeathCount || finalValue < 0)
            {
                finalValue = maxDeathCount;
                if (WriteString)
                    this.BirthDeathRateParts += "\n" + string.Format(Language.Current.GetValue("BirthDeath_Cap"), maxDeathCount.ToString("#,##0.###"));
            }
            return finalValue;
        }
        #endregion
    }
