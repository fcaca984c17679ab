/*
 * Resolves one contract conclusion in a single long pass that either changes the world, the parent
 * node and the race states or, when the prediction flag is set, only records what those changes
 * would be. Effects are reported as consequence lines through AddConsequence and the race-state
 * logging calls, which receive the same prediction flag, so one code path serves both the preview
 * and the real result. The pass covers, in order: dispatch totals, preview estimates, combat
 * credit, ship consumption and fast-forward; then costs and per-type effects for wins and
 * penalties for losses; then effects that apply to every outcome, such as meddling costs, spent
 * staff, anger, intimidation and rescued pilots. A real resolution ends by adding a log book page,
 * showing the results window and, for a win, running the after-success logic. Many branches read
 * World.Instance.CurrentCombat, so whether a combat is running changes both the amounts and which
 * lines appear.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


    public partial class Contract
    {
        #region DoCompletionLogic
        /// <summary>
        /// Resolves one contract outcome: when DoPredictionOnly is true it only lists the
        /// consequences it would cause, otherwise it applies them to world state and then logs the
        /// result and shows the results window. Nothing guards against being called twice for the
        /// same contract, so every non-prediction call credits rewards and costs again.
        /// </summary>
        public void DoCompletionLogic( ContractConclusionType ConclusionType, bool wasWithdraw, bool DoPredictionOnly, ConsequenceType InitialConsequence )
        {
            //IIRC sometimes this can get called multiple times, and that will double credit rewards, etc
            //For instance, if there is an existing CombatZone object, then reexiting combat will fire this again

            if ( !DoPredictionOnly )
                StatisticSet.RecordContractConclusion( this.TypeData.Type, ConclusionType );

            //NOTE: setting the last completion consequences list now, while things like adding consequences
            //can still mangle it later on
            LastCompletionLogicCall_Consequences.Clear();
            // Mid-combat consequences are copied in only on a real resolution, so a preview list
            // never carries entries from the current battle.
            if( !DoPredictionOnly && World.Instance.CurrentCombat != null )
                LastCompletionLogicCall_Consequences.AddRange( World.Instance.CurrentCombat.MidCombatConsequences );
        
            // Only a real resolution pauses the simulation at this point. The speed is set to zero
            // a second time at the very end of the method, after every change has been applied, so
            // a preview never touches the speed the player has chosen.
            if ( !DoPredictionOnly )
                World.Instance.SimulationSpeedSetByPlayer = 0f; //stop the sim, since something interesting happened (a battle, or whatever)

            // The caller's initial consequence is added first, so it is listed ahead of every
            // reward and cost below.
            if ( InitialConsequence != ConsequenceType.None )
                Contract.AddConsequence( InitialConsequence, DoPredictionOnly );
            // A dispatch states how long it ran. The elapsed figure comes from
            // GetDispatchMonthsElapsedDuringThisSpecificContract and is shown with no decimals.
            // The same span is also converted to seconds through
            // Configuration.GetSecondsForSolarMonths, rounded to whole seconds and shown as an
            // hours-and-minutes string, so the player sees both the game months and the real time
            // that passed.
            if ( this.TypeData.IsDispatch )
            {
                // An eternal dispatch shows no elapsed-time line in a preview, because it has no
                // fixed end to count towards.
                if ( !TypeData.IsEternalDispatch || !DoPredictionOnly )
                    Contract.AddConsequence( ConsequenceType.DispatchTimerPassed, DoPredictionOnly, this.GetDispatchMonthsElapsedDuringThisSpecificContract().ToString( "#,##0" ), Configuration.ToHoursAndMinutesString( Mathf.RoundToInt( Configuration.GetSecondsForSolarMonths( this.GetDispatchMonthsElapsedDuringThisSpecificContract() ) ) ) );
            }
            // Accumulated dispatch totals are only reported on a real resolution; a preview works
            // out its own estimates further down instead.
            if ( this.TypeData.IsDispatch && !DoPredictionOnly )
            {
                // A zero credit balance adds neither a reward line nor a spent line.
                if ( DispatchCreditGained > 0 )
                    Contract.AddConsequence( ConsequenceType.CreditReward, DoPredictionOnly, DispatchCreditGained.ToString( "#,##0.#" ) );
                else
                if ( DispatchCreditGained < 0 )
                    Contract.AddConsequence( ConsequenceType.CreditSpent, DoPredictionOnly, DispatchCreditGained.ToString( "#,##0.#" ) );

                // Influence gained by a dispatch is not added here with AddConsequence. It is
                // handed to the owner race's state through LogInfluenceConsequence, together with
                // the dispatch's own influence factor and the prediction flag. A total of zero or
                // less logs nothing at all, and in that case no Peltian proxy line can appear
                // either.
                if ( DispatchInfluenceGained > 0 )
                {
                    // The owner race's state does the logging for this line, so its wording and
                    // any side effects belong to RaceState rather than to this method.
                    this.ParentNode.Owner.State.LogInfluenceConsequence( this.DispatchInfluenceFactor, this.DispatchInfluenceGained, DoPredictionOnly );

                    // For a Peltian owner, one voting proxy is reported per ten influence gained,
                    // for example 25 influence shows as 2.5 proxies.
                    if ( ParentNode.Owner.Type == RaceType.Peltian )
                        Contract.AddConsequence( ConsequenceType.PeltianVotingProxies, DoPredictionOnly, ( DispatchInfluenceGained / 10f ).ToString( "#,##0.##" ) );
                }

                // The loop starts at Acutian and stops before MAX, so RaceType.None is never
                // charged influence here.
                for ( RaceType type = RaceType.Acutian; type < RaceType.Length; type++ )
                    if ( DispatchInfluenceLostWithOtherRaces[ type ] > 0 )
                        type.GetData().State.LogInfluenceConsequence( DispatchInfluenceLostWithOtherRacesFactor, this.DispatchInfluenceLostWithOtherRaces[ type ], DoPredictionOnly );

                // Raw resources gained by the client planet are listed with the parent node's
                // name, the unformatted amount and the display name of RelatedResourceType. A
                // total of zero or below adds no line.
                if ( this.DispatchClientResourcesGained > 0 )
                {
                    // The amount uses plain ToString with no format pattern, unlike the credit
                    // lines above, so it shows no thousands separator.
                    AddConsequence( ConsequenceType.PlanetGainedRawResources, DoPredictionOnly, this.ParentNode.IndividualName, this.DispatchClientResourcesGained.ToString(), this.RelatedResourceType.GetData().Name );
                }

                // An RCI gain is passed to the parent node together with the contract type's
                // RelatedRCIType. The node does its own logging, so no AddConsequence call appears
                // in this method for it.
                if ( this.DispatchRCIGained > 0 )
                    this.ParentNode.LogRCIShift( this.TypeData.RelatedRCIType, DispatchRCIGained, DoPredictionOnly );

                // Either direction of attitude shift is enough to enter this block. Inside, each
                // direction is tested again on its own, so a shift that only goes one way logs
                // exactly one line.
                if ( this.DispatchAttitudeShiftFromClientToRelated > 0 ||
                        this.DispatchAttitudeShiftFromRelatedToClient > 0 )
                {
                    // An Increase dispatch logs the shift as positive persuasion, and every other
                    // attitude dispatch logs it as negative persuasion.
                    AttitudeFactorType attFactor = ( TypeData.Type == ContractType.AttitudeDispatch_Increase ? AttitudeFactorType.PersuasionFromPlayerPositive : AttitudeFactorType.PersuasionFromPlayerNegative );
                    // The node owner's race state records its changed attitude towards
                    // RelatedFirstRace, using the persuasion factor picked just above.
                    if ( DispatchAttitudeShiftFromClientToRelated > 0 )
                        this.ParentNode.Owner.State.LogAttitudeConsequence( this.RelatedFirstRace, attFactor, this.DispatchAttitudeShiftFromClientToRelated, DoPredictionOnly );

                    // The reverse line is logged by RelatedFirstRace's own state about the node
                    // owner's race, with the same persuasion factor and its own amount.
                    if ( DispatchAttitudeShiftFromRelatedToClient > 0 )
                        this.RelatedFirstRace.GetData().State.LogAttitudeConsequence( this.ParentNode.Owner.Type, attFactor, this.DispatchAttitudeShiftFromRelatedToClient, DoPredictionOnly );
                }

                // Only a positive change of the player's resources is reported. Which of the two
                // messages is used depends on whether the contract type spends a resource, not on
                // the sign of the change, since the sign is always positive here.
                if ( DispatchPlayerResourcesChange > 0 )
                {
                    // A dispatch that spends a resource reports the loss along with what is still
                    // stored on the node; one that spends nothing reports a gain of the related
                    // resource instead.
                    if ( this.TypeData.SpendsResourceType != PlanetRawResourceType.None )
                        Contract.AddConsequence( ConsequenceType.PlayerLostRawResources, DoPredictionOnly, DispatchPlayerResourcesChange.ToString(), this.TypeData.SpendsResourceType.GetData().Name, this.ParentNode.GetStoredResourceAmount( this.TypeData.SpendsResourceType ).ToString( "#,##0" ) );
                    else
                        Contract.AddConsequence( ConsequenceType.PlayerGainedRawResources, DoPredictionOnly, DispatchPlayerResourcesChange.ToString(), this.RelatedResourceType.GetData().Name );
                }

                // Space junk removed is reported with the parent node's name and the raw count. A
                // count of zero adds no line.
                if ( this.DispatchSpaceJunkRemoved > 0 )
                    Contract.AddConsequence( ConsequenceType.PlanetSpaceJunkRemoved, DoPredictionOnly, this.ParentNode.IndividualName, this.DispatchSpaceJunkRemoved.ToString() );

                // Converted unusable land follows the same rule as space junk: the node name and
                // raw count, and nothing at all when the count is zero.
                if ( this.DispatchUnusableLandConverted > 0 )
                    Contract.AddConsequence( ConsequenceType.PlanetUnusableLandConverted, DoPredictionOnly, this.ParentNode.IndividualName, this.DispatchUnusableLandConverted.ToString() );

                // Fewer than one whole kill is not reported, and the count shown is floored.
                if ( this.DispatchPopulationKilled >= 1 )
                    Contract.AddConsequence( ConsequenceType.OrbitalBombing_PopulationKilled, DoPredictionOnly, this.ParentNode.Owner.NamePlural, Mathf.FloorToInt( this.DispatchPopulationKilled ).ToString( "#,##0" ) );

                // DispatchBuildingsDestroyed is walked by pair index rather than over every
                // building type, so only entries that are actually present in the pair list are
                // visited. Each amount is then read back through the indexer using the pair's key.
                for ( int i = 0; i < this.DispatchBuildingsDestroyed.GetPairCount(); i++ )
                {
                    // Only the key of each pair is taken here; the amount is looked up again
                    // through the indexer two lines further down.
                    NodeBuildingType buildingType = this.DispatchBuildingsDestroyed.GetPairByIndex( i ).Key;
                    // The None key is skipped so that an unset entry in the pair list never
                    // produces a bombing line.
                    if ( buildingType == NodeBuildingType.None )
                        continue;

                    // The indexer is read with the building type taken from the pair, so the
                    // amount matches the key that was just checked against None.
                    int amountDestroyed = this.DispatchBuildingsDestroyed[ buildingType ];
                    // Entries with a count of zero or less are skipped, so only buildings that
                    // were actually destroyed produce a bombing line.
                    if ( amountDestroyed <= 0 )
                        continue;

                    // This line passes false instead of DoPredictionOnly, but it only runs on a
                    // real resolution because the enclosing block already excludes previews.
                    Contract.AddConsequence( ConsequenceType.OrbitalBombing, false, amountDestroyed.ToString(), buildingType.GetData().Name );
                }
            }


            // Preview-only estimates. monthsUntilEffectComplete scales the per-day rates below and
            // stays at 1 for contract types that are not listed in the switch.
            if ( DoPredictionOnly )
            {
                // capturedAlready marks a tech that the owner race already has. It starts as false
                // and only the four tech cases below can set it, so every other contract type goes
                // straight on to the credit and influence estimates.
                bool capturedAlready = false;
                // This default of 1 means that the per-day rates are used unscaled for any
                // contract type that the switch does not list, for example an RCI dispatch.
                float monthsUntilEffectComplete = 1f;
                // The start delay stays at 0 unless one of the duration lookups below fills it.
                // With 0, the influence total adds no extra time and the timed credit line shows
                // 0.
                float extraDaysUntilEffectStarts = 0f;
                // expectedDuration only exists so that the duration lookups have somewhere to
                // write their first out value. Nothing in this block reads it afterwards.
                float expectedDuration;
                // This switch uses TypeData.Type, while the win-only switch further down uses
                // TypeData.BaseType. Because of that, a variant type whose Type is not listed here
                // falls through and keeps the default scale of 1.
                switch ( this.TypeData.Type )
                {
                    case ContractType.CooperativeResearchTechnology:
                    case ContractType.PersonalResearchTechnology_BlackMarket:
                    case ContractType.LearnTechnologyFromRace:
                    case ContractType.PersonalResearchTechnology_AtMyPlanet:
                        // If the owner already knows the tech, capturedAlready suppresses the
                        // credit and influence estimates below.
                        if ( ParentNode.Owner.State.ResearchedTechs[ this.RelatedTechType ] ) capturedAlready = true;
                        // For tech contracts the scale is the tech's effective reward multiplier
                        // per month, and it multiplies both the credit range and the influence
                        // rate further down.
                        monthsUntilEffectComplete = this.RelatedTechType.GetData().GetEffectiveRewardMultiplierPerMonth();
                        // The lookup fills in the expected duration and the start delay. It is
                        // given the owner race and the parent node's type, so the same tech can
                        // show a different delay on different nodes.
                        this.RelatedTechType.GetData().GetExpectedTechDispatchDurationWithScientists( this.ParentNode.Owner.Type, this.ParentNode.TypeData.Type, out expectedDuration, out extraDaysUntilEffectStarts );
                        break;
                    case ContractType.ExpandUsableLandArea_NotPlayerOwned:
                    case ContractType.ExpandUsableLandArea_PlayerOwned:
                        // Land expansion uses the manufacturing multiplier built from the player's
                        // techs as its scale. It sets no delay, so extraDaysUntilEffectStarts
                        // stays at 0 for these two types.
                        monthsUntilEffectComplete = World.Instance.GetManufacturingMultiplier( World.Instance.PlayerTechs, RaceType.None, false );
                        break;
                    case ContractType.PropertyDevelopment_NotPlayerOwned:
                    case ContractType.PropertyDevelopment_PlayerOwned:
                        // Property development takes its scale from the building type's effective
                        // reward multiplier per month.
                        monthsUntilEffectComplete = this.RelatedBuildingType.GetData().GetEffectiveRewardMultiplierPerMonth();
                        // The building lookup is given the parent node itself and writes out the
                        // expected duration and the start delay.
                        this.RelatedBuildingType.GetData().GetExpectedBuildingDispatchDurationWithConstructionWorkers( this.ParentNode, out expectedDuration, out extraDaysUntilEffectStarts );
                        break;
                    case ContractType.CooperativeSpaceOutpostDevelopment:
                        // The cooperative outpost takes its scale from the related node type's
                        // data rather than from a building type.
                        monthsUntilEffectComplete = this.RelatedNodeType.GetData().GetEffectiveRewardMultiplierPerMonth();
                        // The false argument is the only difference from the personal outpost
                        // cases below, which pass true to the same lookup.
                        this.RelatedNodeType.GetData().GetExpectedBuildingDispatchDurationWithConstructionWorkers( this.ParentNode, false, out expectedDuration, out extraDaysUntilEffectStarts );
                        break;
                    case ContractType.PersonalSpaceOutpostDevelopment_BlackMarket:
                    case ContractType.PersonalSpaceOutpostDevelopment_AtMyPlanet:
                        // The personal outpost cases take their scale the same way as the
                        // cooperative one.
                        monthsUntilEffectComplete = this.RelatedNodeType.GetData().GetEffectiveRewardMultiplierPerMonth();
                        // These cases pass true to the outpost duration lookup, while the
                        // cooperative case passes false.
                        this.RelatedNodeType.GetData().GetExpectedBuildingDispatchDurationWithConstructionWorkers( this.ParentNode, true, out expectedDuration, out extraDaysUntilEffectStarts );
                        break;
                    case ContractType.OrbitalBombing:
                        // A bombing preview lists the expected deaths from
                        // GetDispatchBombingEffect with up to two decimals, whereas a real
                        // resolution floors the count and shows no decimals.
                        Contract.AddConsequence( ConsequenceType.OrbitalBombing_PopulationKilled, DoPredictionOnly, this.ParentNode.Owner.NamePlural, this.GetDispatchBombingEffect().ToString( "#,##0.##" ) );
                        // The bombing chance is floored to a whole percent after the defender
                        // multiplier is applied.
                        int chanceToSabotage = Mathf.FloorToInt( this.ParentNode.GetPercentChanceToBombBuilding() * this.GetDefenderMultiplierForDispatchBombingEffect() );
                        // The preview bombing line carries only the chance as a whole percent. The
                        // real bombing lines earlier pass a destroyed count and a building name
                        // instead.
                        Contract.AddConsequence( ConsequenceType.OrbitalBombing, DoPredictionOnly, chanceToSabotage.ToString() );
                        break;
                }
                // Because capturedAlready is only ever set for the tech cases, every other
                // contract type always reaches these estimates.
                if ( !capturedAlready )
                {
                    // A configured maximum of exactly zero skips the credit estimate entirely. The
                    // sign of that raw maximum, not the sign of the computed rates, later decides
                    // whether the line reads as a gain or as spending.
                    if ( TypeData.Dispatch_CreditMaxToGainPerDay != 0 )
                    {
                        // The elapsed months from the same getter used for the timer line are
                        // stored here and later multiply the monthly range to give the running
                        // totals in the timed message.
                        float currentDaysPassed = this.GetDispatchMonthsElapsedDuringThisSpecificContract();

                        // Both ends of the range come from the effective per-day getters and are
                        // then scaled by monthsUntilEffectComplete. For example, a minimum of 2
                        // per day with a scale of 1.5 becomes 3 before the monthly multiplication
                        // below.
                        float creditMin = this.GetEffectiveDispatchCreditsMinToGainPerDay();
                        creditMin *= monthsUntilEffectComplete;
                        // The maximum is scaled in the same way as the minimum, so the two ends
                        // always keep their ratio.
                        float creditMax = this.GetEffectiveDispatchCreditsMaxToGainPerDay();
                        creditMax *= monthsUntilEffectComplete;

                        // The per-day rates are multiplied by 20 to get monthly figures, on the
                        // basis of 20 days per month. For example, a daily 3 to 5 becomes 60 to
                        // 100.
                        creditMin *= 20; //multiply out to the actual value
                        // Both ends are multiplied by the same factor of 20, so a range of 3 to 5
                        // becomes 60 to 100 as the comment above describes.
                        creditMax *= 20;

                        // isCreditReward is read from the raw configured maximum, so no scale or
                        // multiplier applied above can turn a reward into a cost or a cost into a
                        // reward.
                        bool isCreditReward = TypeData.Dispatch_CreditMaxToGainPerDay > 0;

                        // A negative configured maximum means this contract costs credit, so both
                        // ends of the range are negated and shown as spending.
                        if ( !isCreditReward )
                        {
                            // Negating the two figures leaves them in the same order, so a daily
                            // -3 to -5 that became -60 to -100 is shown as 60 to 100 of spending.
                            creditMin = -creditMin;
                            creditMax = -creditMax;
                        }

                        // An eternal dispatch shows only the range, with up to two decimals. A
                        // timed dispatch also shows elapsed months, the running totals and the
                        // start delay, all with no decimals except the delay.
                        if ( this.TypeData.IsEternalDispatch )
                            AddConsequence( isCreditReward ? ConsequenceType.GainCreditWorldMap_Eternal : ConsequenceType.SpendCreditWorldMap_Eternal,
                                DoPredictionOnly,
                                creditMin.ToString( "#,##0.##" ),
                                creditMax.ToString( "#,##0.##" ) );
                        else
                            AddConsequence( isCreditReward ? ConsequenceType.GainCreditWorldMap : ConsequenceType.SpendCreditWorldMap,
                                DoPredictionOnly,
                                this.GetDispatchMonthsElapsedDuringThisSpecificContract().ToString( "#,##0" ),
                                creditMin.ToString( "#,##0" ),
                                creditMax.ToString( "#,##0" ),
                                ( currentDaysPassed * creditMin ).ToString( "#,##0" ), //Based off 20 days per month
                                ( currentDaysPassed * creditMax ).ToString( "#,##0" ),
                                extraDaysUntilEffectStarts.ToString( "0.##" ) );
                    }

                    // No influence estimate is shown for planets the player owns.
                    if ( TypeData.Dispatch_InfluenceToGainPerDay != 0 && !ParentNode.GetIsPlayerOwned( true ) )
                    {
                        // Elapsed months are read again here instead of reusing currentDaysPassed,
                        // because that variable only exists inside the credit block above and
                        // cannot be used outside it.
                        float influenceCurrentDaysPassed = this.GetDispatchMonthsElapsedDuringThisSpecificContract();
                        // Days still to wait before the effect starts are added to the elapsed
                        // months, so the expected total covers them too.
                        influenceCurrentDaysPassed += extraDaysUntilEffectStarts;
                        // The daily rate starts from the contract type's configured value, before
                        // the tech bonus, the scale from the switch or the circumstance scaling
                        // are applied.
                        float influenceCurrentDaily = TypeData.Dispatch_InfluenceToGainPerDay;
                        // The Moxie tech raises the daily influence rate by 10% before it is
                        // scaled by circumstances.
                        if ( World.Instance.PlayerTechs[ TechType.Exp2_Hydral_Moxie ] )
                        {
                            influenceCurrentDaily *= 1.1f;
                        }
                        // The scale from the switch is applied after the Moxie bonus. For example,
                        // 2 per day with Moxie and a scale of 1.5 gives 2 × 1.1 × 1.5 = 3.3.
                        influenceCurrentDaily *= monthsUntilEffectComplete;

                        // The owner race's state then rescales the rate for its current
                        // circumstances. It is told whether the influence type being gained is a
                        // negative one, so the same rate may come back changed differently for the
                        // two kinds.
                        influenceCurrentDaily = this.ParentNode.Owner.State.ScaleInfluenceShiftAccordingToCircumstances( TypeData.Dispatch_InfluenceTypeToGain.GetData().IsNegative, influenceCurrentDaily );

                        // Eternal dispatches keep the per-day figure here, because the eternal
                        // message below does its own multiplication by 20.
                        if ( !TypeData.IsEternalDispatch )
                            influenceCurrentDaily *= 20;

                        // influenceToGainExpected starts as the monthly rate. For a timed dispatch
                        // it is then multiplied by elapsed months plus the start delay, for
                        // example a monthly 6 over 3 months with 2 more to wait gives 30.
                        float influenceToGainExpected = influenceCurrentDaily;
                        // An eternal dispatch has no fixed end, so its expected figure is never
                        // multiplied and simply stays equal to the rate.
                        if ( !TypeData.IsEternalDispatch )
                            influenceToGainExpected *= influenceCurrentDaysPassed;
                        // A rate that has been scaled down to zero or below shows nothing, even
                        // when the contract is of an influence-losing type.
                        if ( influenceCurrentDaily > 0 &&
                            TypeData.Dispatch_InfluenceTypeToGain != InfluenceFactorType.None &&
                            !capturedAlready )
                        {
                            // Eternal and timed dispatches use different message pairs with
                            // different argument lists. In both, the influence factor's IsNegative
                            // flag chooses between the lost and gained messages.
                            if ( TypeData.IsEternalDispatch )
                            {
                                // consequence is assigned on both branches of the following test,
                                // so it always holds one of the two eternal messages when it is
                                // used.
                                ConsequenceType consequence;
                                if ( TypeData.Dispatch_InfluenceTypeToGain.GetData().IsNegative )
                                    consequence = ConsequenceType.DispatchInfluenceLost_Eternal;
                                else
                                    consequence = ConsequenceType.DispatchInfluenceGained_Eternal;

                                // The eternal line shows the per-day rate times 20, the owner's
                                // plural name, its current influence with up to two decimals and
                                // the name of the influence range that value falls in.
                                Contract.AddConsequence( consequence,
                                    DoPredictionOnly,
                                    ( influenceCurrentDaily * 20 ).ToString( "0.###" ),
                                    this.ParentNode.Owner.NamePlural,
                                    ( this.ParentNode.Owner.State.Influence ).ToString( "#.##" ),
                                    InfluenceRangeTypeData.GetRangeFor( this.ParentNode.Owner.State.Influence ).GetData().Name );
                            }
                            else
                            {
                                // As in the eternal branch, consequence is always set by one of
                                // the two branches that follow.
                                ConsequenceType consequence;
                                if ( TypeData.Dispatch_InfluenceTypeToGain.GetData().IsNegative )
                                    consequence = ConsequenceType.DispatchInfluenceLost;
                                else
                                    consequence = ConsequenceType.DispatchInfluenceGained;

                                // The timed line passes, in order: elapsed months, the monthly
                                // rate, the expected total, current influence, the owner's plural
                                // name, the range name and the raw start delay, which is formatted
                                // with no pattern.
                                Contract.AddConsequence( consequence,
                                    DoPredictionOnly,
                                    this.GetDispatchMonthsElapsedDuringThisSpecificContract().ToString( "#,##0" ),
                                    influenceCurrentDaily.ToString( "0.###" ),
                                    influenceToGainExpected.ToString( "#,##0" ),
                                    this.ParentNode.Owner.State.Influence.ToString( "#.##" ),
                                    this.ParentNode.Owner.NamePlural,
                                    InfluenceRangeTypeData.GetRangeFor( this.ParentNode.Owner.State.Influence ).GetData().Name,
                                    extraDaysUntilEffectStarts.ToString() );
                            }
                        }
                    }
                }
            }
            // Hostile-style credit takes priority: when it is set, friendly-style credit is never
            // checked.
            if ( TypeData.GainCreditHostileStyle > 0 )
            {
                // creditGainedFromThis is an int, so combat credit times the multiplier is
                // floored. For example 150 × 1.5 = 225 exactly, while 101 × 0.5 = 50.5 becomes 50.
                int creditGainedFromThis = 0;
                // Outside combat the payout is 0, but the consequence line is still added.
                if ( World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.CreditGainedInCombat > 0 )
                    creditGainedFromThis = (int)Math.Floor( World.Instance.CurrentCombat.CreditGainedInCombat * TypeData.GainCreditHostileStyle );

                // The multiplier note is only shown when the multiplier is above 1.
                string typeMultiplierNote = TypeData.GainCreditHostileStyle > 1 ? string.Format(Language.Current.GetValue("GainCreditAtMultiplierOfUsualRate"), TypeData.GainCreditHostileStyle) : "";

                // Credit only changes on a real resolution, but a preview still shows the same
                // floored figure, so both report the same amount.
                if ( !DoPredictionOnly )
                    World.Instance.Credit += creditGainedFromThis;

                // The line is added even when the payout is zero. The note argument is an empty
                // string whenever the multiplier is 1 or less.
                AddConsequence( ConsequenceType.GainCreditHostileStyle, DoPredictionOnly, creditGainedFromThis.ToString(), typeMultiplierNote );
            }
            else if ( TypeData.GainCreditFriendlyStyle > 0 )
            {
                // Friendly-style credit starts at zero and uses the same combat check and the same
                // flooring as the hostile branch above.
                int creditGainedFromThis = 0;
                // With no combat running, or with no combat credit gained, the payout stays at
                // zero before the win bonus below, and doubling zero still gives zero.
                if( World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.CreditGainedInCombat > 0 )
                    creditGainedFromThis = (int)Math.Floor( World.Instance.CurrentCombat.CreditGainedInCombat * TypeData.GainCreditFriendlyStyle );

                // The multiplier note is built in the same way as in the hostile branch and stays
                // empty at a multiplier of 1 or less.
                string typeMultiplierNote = TypeData.GainCreditFriendlyStyle > 1 ? string.Format(Language.Current.GetValue("GainCreditAtMultiplierOfUsualRate"), TypeData.GainCreditFriendlyStyle) : "";

                // A win before the scenario's turn limit doubles the friendly payout, and this
                // happens after flooring. For example, floor(150 × 1.5) = 225 becomes 450.
                if ( ConclusionType == ContractConclusionType.Won &&
                     World.Instance.CurrentCombat != null &&
                     World.Instance.CurrentCombat.CurrentTurn < World.Instance.CurrentCombat.Scenario.GetData().MaxTurnsInBattleBeforeFail )
                    creditGainedFromThis *= 2;
                
                // The doubling happens before credit is added, so the amount added to the world
                // and the amount shown in the line are the same doubled figure.
                if ( !DoPredictionOnly )
                    World.Instance.Credit += creditGainedFromThis;

                // The friendly line is added even when the payout ended up as zero, so a
                // friendly-style contract always lists one credit line.
                AddConsequence( ConsequenceType.GainCreditFriendlyStyle, DoPredictionOnly, creditGainedFromThis.ToString(), typeMultiplierNote );
            }

            // On a real resolution during combat, each race state visited by DoForRacesMeeting is
            // told that the current combat's scenario has finished.
            if ( World.Instance.CurrentCombat != null && !DoPredictionOnly )
                World.Instance.DoForRacesMeeting( null, delegate ( RaceState State )
            {
                // Dead races are skipped, so they never receive a combat-finished note.
                if ( !State.GetIsStillAlive( false ) ) return;
                State.NoteCombatFinished( World.Instance.CurrentCombat.Scenario );
            } );

            // Only the first matching ship is consumed; the break stops the search right after it
            // is removed, so the index shifted by RemoveAt is never used.
            if ( TypeData.ConsumesShipType != ShipType.None )
            {
                // The list of other player ships is scanned from the front, so the earliest
                // matching entry is the one that gets consumed.
                for ( int i = 0; i < World.Instance.OtherPlayerShips.Count; i++ )
                {
                    // Entries are ship types rather than ship objects, so any entry equal to the
                    // consumed type is enough to match.
                    ShipType type = World.Instance.OtherPlayerShips[ i ];
                    if ( type != TypeData.ConsumesShipType ) continue;

                    // A preview finds the same ship but leaves the list unchanged, so repeated
                    // previews keep reporting the same consumption.
                    if ( !DoPredictionOnly )
                        World.Instance.OtherPlayerShips.RemoveAt( i );

                    // If no matching ship exists, the loop finishes without adding a line, so
                    // neither a preview nor a real resolution reports a consumed ship in that
                    // case.
                    AddConsequence( ConsequenceType.ConsumesShipType, DoPredictionOnly, type.GetData().Name );
                    break;
                }
            }

            // A real resolution of a combat fast-forwards by the combat's actual length at 20 days
            // per month, for example 30 days becomes 1.5 months. This only reports the value and
            // does not add to RemainingMonthsToSuperFastForwardAfterContract.
            if ( !DoPredictionOnly && World.Instance.CurrentCombat != null )
            {
                // The combat's actual length in days is used, so a longer fight fast-forwards
                // further.
                float days = World.Instance.CurrentCombat.GetDaysSpentInThisCombat();
                // The division uses float arithmetic, so a part month is kept, for example 25 days
                // gives 1.25.
                float months = (float)days / 20f;
                // The months figure is shown with up to two decimals, and also as an
                // hours-and-minutes string made from the configured seconds per solar month,
                // rounded to whole seconds.
                AddConsequence( ConsequenceType.NumberOfMonthsToSuperFastForward, DoPredictionOnly, months.ToString("0.##"), Configuration.ToHoursAndMinutesString( Mathf.RoundToInt( Configuration.GetSecondsForSolarMonths( months ) ) ) );
            }
            else if ( this.TypeData.NumberOfMonthsToSuperFastForwardAfterContractComplete > 0 && this.GetIsNonCombatMission() )
            {
                // A non-combat mission takes its fast-forward length from the contract type's
                // setting, in whole months.
                int months = this.TypeData.NumberOfMonthsToSuperFastForwardAfterContractComplete;
                // Only HireSaboteurs changes the configured count; every other type in this branch
                // keeps it as it is.
                switch ( this.TypeData.Type )
                {
                    case ContractType.HireSaboteurs:
                        // The saboteur fast-forward scales with the number hired, for example 2
                        // months × 3 gives 6.
                        months *= this.RelatedNumber1;
                        // The result stays an int, so the months remain whole numbers after the
                        // multiplication.
                        break;
                }
                
                    // The same message as in the combat branch is used, but here the whole-month
                    // count is shown with no format pattern.
                    AddConsequence( ConsequenceType.NumberOfMonthsToSuperFastForward, DoPredictionOnly, months.ToString(), Configuration.ToHoursAndMinutesString( Mathf.RoundToInt( Configuration.GetSecondsForSolarMonths( months ) ) ) );
                // Only this non-combat branch adds to
                // RemainingMonthsToSuperFastForwardAfterContract, and only on a real resolution;
                // the months are added to whatever is already pending rather than replacing it.
                if ( !DoPredictionOnly )
                    World.Instance.RemainingMonthsToSuperFastForwardAfterContract += months;
            }

            // Win-only effects follow: costs are paid, then the per-type results are applied.
            if ( ConclusionType == ContractConclusionType.Won )
            {
                // A cost of zero or less adds no line and charges nothing. GetCreditCost is read
                // again for the message and for the charge, so all three reads are expected to
                // agree.
                if ( this.GetCreditCost() > 0 )
                {
                    Contract.AddConsequence( ConsequenceType.CreditCost, DoPredictionOnly, this.GetCreditCost().ToString( "#,##0" ) );
                    // Credit is charged only on a real win, with the same figure that the line
                    // shows.
                    if ( !DoPredictionOnly )
                        World.Instance.Credit -= this.GetCreditCost();
                }

                // Voting proxies are a cost paid from the parent node's own count rather than from
                // a race, and they are charged only on a real win.
                if ( GetCostInVotingProxies() > 0 )
                {
                    Contract.AddConsequence( ConsequenceType.PeltianVotingProxiesCost, DoPredictionOnly, this.GetCostInVotingProxies().ToString( "#,##0" ) );
                    if ( !DoPredictionOnly )
                        this.ParentNode.PeltianVotingProxies -= this.GetCostInVotingProxies();
                }

                // The leverage cost is passed to the warlord as a negative shift together with the
                // prediction flag, so the warlord decides how to report it.
                if ( GetCostInLeverage() > 0 )
                {
                    // A leverage cost is silently skipped when the category has no warlord.
                    Alien warlord = this.ParentNode.GetWarlordForCategory( this.TypeData.Category );
                    // The warlord is looked up by the contract type's category, so each category
                    // can charge a different warlord on the same node.
                    if ( warlord != null ) warlord.ShiftLeverage( -this.GetCostInLeverage(), DoPredictionOnly );
                }

                // The client race's months-since-last-contract counter is reset to 0 only on a
                // real win and only when a client race exists.
                if ( !DoPredictionOnly && this.ClientRace != RaceType.None )
                    this.ClientRace.GetData().State.MonthsSinceContractLastDoneForUs = 0;

                // This switch uses TypeData.BaseType, so variant types that share a base type run
                // the same case.
                switch ( this.TypeData.BaseType )
                {
                    // All three attack cases record the current solar month on the parent node as
                    // the date of the last successful player attack.
                    case ContractType.AttackScienceOutpostDefensiveArmadas:
                    case ContractType.AttackManufacturingOutpostDefensiveArmadas:
                    case ContractType.AttackMilitaryOutpostArmadas:
                        // The float cast turns the world's solar month count into the float the
                        // node stores.
                        if ( !DoPredictionOnly )
                            this.ParentNode.LastDateSuccessfullyAttackedByPlayer = (float)World.Instance.SolarMonths;
                        break;
                    // Unlike the attack cases, a defence date is only stamped when the node is
                    // still the player's after the fight.
                    case ContractType.DefendOutpost:
                        if ( !DoPredictionOnly )
                        {
                            // A defence only counts once no attacking fleet is left, and it never
                            // counts in Betrayal mode.
                            if( this.ParentNode.GetIsPlayerOwned(true) &&
                                this.ParentNode.GetFirstAttackingFleet() == null &&
                                World.Instance.GameMode != GameModeType.Betrayal_EXP1 )
                                this.ParentNode.LastDateSuccessfullyDefendedByPlayer = (float)World.Instance.SolarMonths;
                        }
                        // A preview of a defence adds no line at all from this case.
                        break;
                    case ContractType.MineUncolonizedMoon_NotPlayerOwned:
                        // Mining a moon only adds preview lines; on a real win this case changes
                        // nothing.
                        if ( DoPredictionOnly )
                        {
                            // These are fixed amounts: with the ResourceDiversion tech 4 resources
                            // produce 2, and without it 5 produce 1.
                            if ( World.Instance.PlayerTechs[ TechType.Exp2_Hydral_ResourceDiversion ] )
                            {
                                Contract.AddConsequence( ConsequenceType.MinedResourceRequirements, DoPredictionOnly, ParentNode.IndividualName, 4.ToString(), this.RelatedResourceType.GetData().Name );
                                Contract.AddConsequence( ConsequenceType.MinedResourcesProduced, DoPredictionOnly, 2.ToString(), this.RelatedResourceType.GetData().Name );
                            }
                            else
                            {
                                Contract.AddConsequence( ConsequenceType.MinedResourceRequirements, DoPredictionOnly, ParentNode.IndividualName, 5.ToString(), this.RelatedResourceType.GetData().Name );
                                Contract.AddConsequence( ConsequenceType.MinedResourcesProduced, DoPredictionOnly, 1.ToString(), this.RelatedResourceType.GetData().Name );
                            }
                        }
                        break;
                    // At the player's own planet the preview shows a fixed output of 6 and no
                    // requirement line.
                    case ContractType.MineUncolonizedMoon_AtMyPlanet:
                        if ( DoPredictionOnly )
                        {
                            Contract.AddConsequence( ConsequenceType.MinedResourcesProduced, DoPredictionOnly, 6.ToString(), this.RelatedResourceType.GetData().Name );
                        }
                        break;
                    // Land expansion also only adds a preview line here.
                    case ContractType.ExpandUsableLandArea_NotPlayerOwned:
                    case ContractType.ExpandUsableLandArea_PlayerOwned:
                        // The preview names the parent node and the daily amount from
                        // Helper_GetDailyAmountForExpandUsableLandArea, shown with no decimals.
                        if ( DoPredictionOnly )
                            Contract.AddConsequence( ConsequenceType.ExpandUsableLandArea, DoPredictionOnly, ParentNode.IndividualName, Contract.Helper_GetDailyAmountForExpandUsableLandArea().ToString( "#,##0" ) );
                        break;
                    // The four positive RCI dispatches share one preview path, and on a real win
                    // this case does nothing.
                    case ContractType.RCIDispatch_Economy_Positive:
                    case ContractType.RCIDispatch_Environment_Positive:
                    case ContractType.RCIDispatch_Medical_Positive:
                    case ContractType.RCIDispatch_PublicOrder_Positive:
                        if ( DoPredictionOnly )
                        {
                            // The RCI preview shows a single step, and for player-owned planets a
                            // fixed 2 units of spent resource.
                            Helper_DoRCIDispatchStep( 1, true, DoPredictionOnly );
                            // The resource line needs both a player-owned node and a contract type
                            // that spends some resource. Either condition failing leaves only the
                            // RCI step.
                            if ( ParentNode.GetIsPlayerOwned( true ) && TypeData.SpendsResourceType != PlanetRawResourceType.None )
                                AddConsequence( ConsequenceType.PlayerLostRawResources, DoPredictionOnly, 2.ToString(), TypeData.SpendsResourceType.GetData().Name, ParentNode.GetStoredResourceAmount(TypeData.SpendsResourceType).ToString( "#,##0" ) );
                        }
                        break;
                    case ContractType.RCIDispatch_Economy_Negative:
                    case ContractType.RCIDispatch_Environment_Negative:
                    case ContractType.RCIDispatch_Medical_Negative:
                    case ContractType.RCIDispatch_PublicOrder_Negative:
                        // The negative RCI preview runs a single step with the positive flag set
                        // to false and never shows a resource line.
                        if ( DoPredictionOnly )
                        {
                            Helper_DoRCIDispatchStep( 1, false, DoPredictionOnly );
                        }
                        break;
                    // Both attitude dispatch types share one preview step, and on a real win this
                    // case does nothing.
                    case ContractType.AttitudeDispatch_Increase:
                    case ContractType.AttitudeDispatch_Decrease:
                        if ( DoPredictionOnly )
                        {
                            //shift 1% when finished
                            this.Helper_DoRelationsDispatchStep( 1, DoPredictionOnly );
                        }
                        break;
                    // Attacking with help is applied on previews too. RelatedFirstRace gains 5
                    // HelpedAttackOurEnemies influence, the node owner shifts by 6
                    // AttacksAgainstOurShips, and the owner's attitude towards the helper shifts
                    // by 1.
                    case ContractType.AttackPlanetaryDefensiveArmadasWithHelp:
                        RelatedFirstRace.GetData().State.ShiftInfluence( InfluenceFactorType.HelpedAttackOurEnemies, 5, DoPredictionOnly );
                        ParentNode.Owner.State.ShiftInfluence( InfluenceFactorType.AttacksAgainstOurShips, 6, DoPredictionOnly );
                        ParentNode.Owner.State.ShiftAttitude( RelatedFirstRace, AttitudeFactorType.ShipKillOutsideWar, 1, DoPredictionOnly );
                        break;
                    // Attacking alone only shifts the node owner's influence by 6, with no helper
                    // and no attitude change.
                    case ContractType.AttackPlanetaryDefensiveArmadasOnYourOwn:
                        ParentNode.Owner.State.ShiftInfluence( InfluenceFactorType.AttacksAgainstOurShips, 6, DoPredictionOnly );
                        break;
                    case ContractType.BuyHydralTech:
                    case ContractType.BuyHydralTech_Weapons:
                    case ContractType.BuyHydralTech_Offensive:
                    case ContractType.BuyHydralTech_Operations:
                    case ContractType.BuyHydralTech_SpecialAbility:
                        {
                            // The large starting value only remains if the base type matches none
                            // of the cases below.
                            int creditCost = 100000000;
                            // abilityType stays None for the plain BuyHydralTech case, and None is
                            // passed on to UnlockRandomSpecialAbility as it is.
                            PlayerFlagshipAbilityType abilityType = PlayerFlagshipAbilityType.None;
                            // The inner switch repeats the outer case labels to pick the price per
                            // ability and its category: 10000 for the plain kind, 18000 for
                            // weapons and 13500 for each of the other three.
                            switch ( this.TypeData.BaseType )
                            {
                                case ContractType.BuyHydralTech:
                                    creditCost = 10000;
                                    break;
                                case ContractType.BuyHydralTech_Weapons:
                                    creditCost = 18000;
                                    abilityType = PlayerFlagshipAbilityType.DirectFireWeapon;
                                    break;
                                case ContractType.BuyHydralTech_Offensive:
                                    creditCost = 13500;
                                    abilityType = PlayerFlagshipAbilityType.Offensive;
                                    break;
                                case ContractType.BuyHydralTech_Operations:
                                    creditCost = 13500;
                                    abilityType = PlayerFlagshipAbilityType.Operations;
                                    break;
                                case ContractType.BuyHydralTech_SpecialAbility:
                                    creditCost = 13500;
                                    abilityType = PlayerFlagshipAbilityType.Specialty;
                                    break;
                            }
                            // The preview charges for every requested ability, while a real
                            // resolution only charges for the ones actually unlocked, since the
                            // loop stops once no abilities are left.
                            int predictionAmount = this.RelatedNumber1;
                            if ( !DoPredictionOnly )
                            {
                                // numberReceived counts only the abilities that were actually
                                // unlocked. A None result ends the loop before any line is added
                                // for it.
                                int numberReceived = 0;
                                for ( int i = 0; i < RelatedNumber1; i++ )
                                {
                                    // Each pass asks the world for one random ability of the
                                    // chosen category. The second argument is false on every call
                                    // in this method.
                                    ShipSystemType ability = World.Instance.UnlockRandomSpecialAbility( abilityType, false );

                                    if ( ability == ShipSystemType.None )
                                        break; //out of ship abilities, done here
                                    else
                                        numberReceived++;

                                    // Each unlocked ability is listed by name as soon as it is
                                    // granted, so the lines appear in the order of the unlocks.
                                    Contract.AddConsequence( ConsequenceType.SearchForHydralTechnology, DoPredictionOnly, ability.GetData().Name );
                                }

                                // The charge is the price times the abilities received. For
                                // example, 3 weapons requested with only 2 left costs 2 × 18000 =
                                // 36000.
                                creditCost *= numberReceived;
                                Contract.AddConsequence( ConsequenceType.CreditCost, DoPredictionOnly, creditCost.ToString() );
                                // Credit is reduced by the final charge, which is zero when no
                                // ability could be unlocked.
                                World.Instance.Credit -= creditCost;
                            }
                            else
                            {
                                // The preview multiplies the requested count by the price, for
                                // example 2 operations abilities show 2 × 13500 = 27000.
                                predictionAmount *= creditCost;
                                Contract.AddConsequence( ConsequenceType.CreditCost, DoPredictionOnly, predictionAmount.ToString() );
                                // The preview search line carries the requested count, while a
                                // real win lists one line per ability name.
                                Contract.AddConsequence( ConsequenceType.SearchForHydralTechnology, DoPredictionOnly, RelatedNumber1.ToString() );
                            }
                        }
                        break;
                    case ContractType.FindAndDestroyPirateBaseWithHelp:
                    case ContractType.ActuallyAttackPirateBase:
                        // The helper race gains 5 HelpingUsCleanUpPirateScum influence, on
                        // previews as well as real wins.
                        RelatedFirstRace.GetData().State.ShiftInfluence( InfluenceFactorType.HelpingUsCleanUpPirateScum, 5, DoPredictionOnly );
                        World.Instance.DoForRacesMeeting( null, delegate ( RaceState State )
                        {
                            // The WithHelp variant angers every race it meets; the solo attack
                            // only angers the Hydral race.
                            if ( this.TypeData.BaseType == ContractType.FindAndDestroyPirateBaseWithHelp || State.Type == World.Instance.HydralRace )
                                State.ShiftInfluence( InfluenceFactorType.BetrayalOfOurUnwrittenRules, 20, DoPredictionOnly );
                        } );
                        // The preview shows a generic pirate name, because the owner's name is
                        // only used on a real resolution.
                        Contract.AddConsequence( ConsequenceType.PirateBaseDestroyed, DoPredictionOnly, DoPredictionOnly ? Language.Current.GetValue("APirate") : ParentNode.Owner.Name );
                        // On a real win the pirate base belonging to the node owner's race is
                        // removed from the world.
                        if ( !DoPredictionOnly )
                            World.Instance.RemovePirateBaseOfRace( ParentNode.Owner.Type );
                        break;
                    case ContractType.SearchNearbyIceBeltForHydralTechnology:
                    case ContractType.ActualFight_SearchNearbyIceBeltForHydralTechnology:
                    case ContractType.SearchNearbyAsteroidBeltForHydralTechnology:
                    case ContractType.ActualFight_SearchNearbyAsteroidBeltForHydralTechnology:
                        // Only the ActualFight variants use up a signal and grant two random
                        // abilities; the search variants report a possible war declaration
                        // instead.
                        if ( !DoPredictionOnly && (this.TypeData.BaseType == ContractType.ActualFight_SearchNearbyAsteroidBeltForHydralTechnology || this.TypeData.BaseType == ContractType.ActualFight_SearchNearbyIceBeltForHydralTechnology ) )
                        {
                            World.Instance.RemainingHydralTechSignals--;
                            // The signal counter is clamped so it never drops below zero.
                            if ( World.Instance.RemainingHydralTechSignals < 0 )
                                World.Instance.RemainingHydralTechSignals = 0;
                            // Two separate unlock attempts are made with the None category. Each
                            // one adds a line only if it returned an ability, so zero, one or two
                            // lines may appear.
                            ShipSystemType extra = World.Instance.UnlockRandomSpecialAbility( PlayerFlagshipAbilityType.None, false );
                            if ( extra != ShipSystemType.None )
                            {
                                AddConsequence( ConsequenceType.SearchForHydralTechnology, DoPredictionOnly, extra.GetData().Name );
                            }
                            // The second attempt reuses the same variable; its result is checked
                            // again on its own.
                            extra = World.Instance.UnlockRandomSpecialAbility( PlayerFlagshipAbilityType.None, false );
                            if ( extra != ShipSystemType.None )
                            {
                                AddConsequence( ConsequenceType.SearchForHydralTechnology, DoPredictionOnly, extra.GetData().Name );
                            }
                        }
                        else
                        {
                            // The search variants, and every preview of all four types, add only
                            // this line, with a fixed argument of 2.
                            AddConsequence( ConsequenceType.WarDeclarationDependingOnPlayerResponse, DoPredictionOnly, 2.ToString() );
                        }
                        break;
                    case ContractType.SearchHydralHomeworld:
                    case ContractType.SearchHydralHomeworldFriendly:
                        // A real homeworld search uses up one homeworld signal, clamped at zero in
                        // the same way as the tech signals, and tries to unlock one hidden
                        // technology.
                        if (!DoPredictionOnly)
                        {
                            World.Instance.RemainingHomeworldSignals--;
                            if (World.Instance.RemainingHomeworldSignals < 0)
                                World.Instance.RemainingHomeworldSignals = 0;
                            // When no hidden technology is returned, no line is added, but the
                            // oppression influence below is still applied.
                            var tech = World.Instance.UnlockRandomHiddenTechnology();
                            if ( tech != null )
                                AddConsequence( ConsequenceType.SearchHydralHomeworld, DoPredictionOnly, tech.Name );
                            // HydralOppression influence shifts by 5 on the real branch, and the
                            // preview branch applies the same shift, so both report the same
                            // change.
                            ParentNode.Owner.State.ShiftInfluence(InfluenceFactorType.HydralOppression, 5f, DoPredictionOnly);
                        }
                        else
                        {
                            // The preview shows a fixed 1 technology instead of a name, since no
                            // tech has been picked yet.
                            AddConsequence( ConsequenceType.TechnologyOfTheHydrals, DoPredictionOnly, 1.ToString() );
                            ParentNode.Owner.State.ShiftInfluence(InfluenceFactorType.HydralOppression, 5f, DoPredictionOnly);
                        }
                        break;
                    case ContractType.GiftOutpost:
                        {
                            // The gift line gives the outpost's generic type name and the
                            // receiving race's name.
                            Contract.AddConsequence( ConsequenceType.GaveOutpost, DoPredictionOnly, ParentNode.TypeData.NonRaceSpecificName, RelatedFirstRace.GetData().Name );
                            if ( !DoPredictionOnly )
                            {
                                // The player flag is cleared before the owner is switched, so the
                                // node no longer counts as the player's once the new race takes
                                // it.
                                ParentNode.BaseIsPlayerOwned = false;
                                ParentNode.SwitchOwnerTo( RelatedFirstRace );
                            }
                            // The receiving race gains 20 Gifts influence on previews as well as
                            // real wins.
                            RelatedFirstRace.GetData().State.ShiftInfluence( InfluenceFactorType.Gifts, 20, DoPredictionOnly );
                        }
                        break;
                    case ContractType.CaptureScienceOutpost:
                    case ContractType.CaptureManufacturingOutpost:
                        // The captured outpost is named through MetaMapNodeTypeData.GetName using
                        // the node itself, with both flags set to true.
                        Contract.AddConsequence( ConsequenceType.CapturedOutpost,
                            DoPredictionOnly,
                            MetaMapNodeTypeData.GetName( this.ParentNode, true, true ) );
                        if ( !DoPredictionOnly )
                        {
                            // In Betrayal mode a captured outpost becomes the player race's own;
                            // in other modes it only gets the player flag.
                            if ( World.Instance.GameMode == GameModeType.Betrayal_EXP1 )
                                ParentNode.SwitchOwnerTo( World.Instance.PlayerRace );
                            else
                                ParentNode.BaseIsPlayerOwned = true;
                        }
                        break;
                    case ContractType.DestroyMilitaryOutpost:
                        // The destroyed outpost is named in the same way as a captured one.
                        Contract.AddConsequence( ConsequenceType.DestroyedOutpost,
                            DoPredictionOnly,
                            MetaMapNodeTypeData.GetName( this.ParentNode, true, true ) );
                        // A destroyed military outpost is only flagged here; the node is not
                        // removed by this method.
                        if ( !DoPredictionOnly )
                            ParentNode.HasBeenDestroyedByMetaMapAOE = true;
                        break;
                    case ContractType.Skylaxian_PacifyAFADemonstrators:
                        // The demonstrator count is floored for display and then cleared to zero
                        // on a real win.
                        AddConsequence( ConsequenceType.BattledAFADemonstrators,
                            DoPredictionOnly,
                            ParentNode.IndividualName,
                            Mathf.FloorToInt( ParentNode.Stockpile[ StockpileItemType.AntiFederationDemonstrators ] ).ToString() );
                        if ( !DoPredictionOnly )
                            ParentNode.Stockpile[ StockpileItemType.AntiFederationDemonstrators ] = 0;
                        break;
                    // These two base types have their own labels but no effect.
                    case ContractType.RaidPlanetForShipDesign_DeprecatedDoNotRemove: break;
                    case ContractType.GiftShipDesign_DeprecatedDoNotRemove: break;
                    // Buying an informant names the parent node and, on a real win, sets the
                    // node's informant flag.
                    case ContractType.BuyInformant:
                        AddConsequence( ConsequenceType.BuyInformant,
                            DoPredictionOnly,
                            ParentNode.IndividualName );
                        if ( !DoPredictionOnly )
                            ParentNode._hasPlayerInformant = true;
                        break;
                    // Hiring a diplomat sets a flag on the owner race's state, so it applies to
                    // that race as a whole rather than to one node.
                    case ContractType.HireDiplomat:
                        AddConsequence( ConsequenceType.HireDiplomat,
                            DoPredictionOnly,
                            ParentNode.Owner.NamePlural );
                        if ( !DoPredictionOnly )
                            ParentNode.Owner.State.HasPlayerDiplomat = true;
                        break;
                    // Firing a diplomat clears the same race-wide flag that hiring sets.
                    case ContractType.FireDiplomat:
                        AddConsequence( ConsequenceType.FireDiplomat,
                            DoPredictionOnly,
                            ParentNode.Owner.NamePlural );
                        if ( !DoPredictionOnly )
                            ParentNode.Owner.State.HasPlayerDiplomat = false;
                        break;
                    // The attack beacon flag is stored on the parent node itself.
                    case ContractType.PlaceAttackBeacon:
                        AddConsequence( ConsequenceType.PlaceAttackBeacon,
                            DoPredictionOnly,
                            ParentNode.IndividualName );
                        if ( !DoPredictionOnly )
                            ParentNode.HasPlayerAttackBeacon = true;
                        break;
                    // Removing the beacon clears the same node flag that placing it sets.
                    case ContractType.RemoveAttackBeacon:
                        AddConsequence( ConsequenceType.RemoveAttackBeacon,
                            DoPredictionOnly,
                            ParentNode.IndividualName );
                        if ( !DoPredictionOnly )
                            ParentNode.HasPlayerAttackBeacon = false;
                        break;
                    case ContractType.CooperativeResearchTechnology:
                        // The message depends on whether the owner already knows the tech. This is
                        // checked before UnlockTech runs below, otherwise it would always report
                        // piggybacking.
                        if ( ParentNode.Owner.State.ResearchedTechs[ this.RelatedTechType ] )
                            AddConsequence( ConsequenceType.PiggybackResearch, DoPredictionOnly, ParentNode.Owner.NamePlural, RelatedTechType.GetData().Name );
                        else
                            AddConsequence( ConsequenceType.HelpResearch, DoPredictionOnly, ParentNode.Owner.Name, RelatedTechType.GetData().Name );
                        if ( !DoPredictionOnly )
                        {
                            // The notice is logged before the unlock so it only fires for a tech
                            // the race did not already have.
                            if ( !ParentNode.Owner.State.ResearchedTechs[ this.RelatedTechType ] )
                            {
                                // The notice is created on the owner's state and logged through
                                // the owner of that race's most compatible owned planet. With no
                                // such planet, no notice is logged, but the unlock below still
                                // runs.
                                MetaMapNode nearby = ParentNode.Owner.State.GetMostCompatibleOwnedPlanet();
                                if ( nearby != null )
                                {
                                    RaceAction notice = RaceAction.Create( ParentNode.Owner.State, RaceActionType.TechnologyHasBeenResearchedWithPlayer );
                                    notice.RelatedTechType = this.RelatedTechType;
                                    nearby.Owner.State.PassiveLogAction( notice );
                                }
                            }
                            // UnlockTech is called even if the race already has the tech, since
                            // the test above only decides whether a notice is logged.
                            ParentNode.Owner.State.UnlockTech( this.RelatedTechType );

                            // The player only gets the tech if they meet its prerequisites, and
                            // the hull and shield cache is only refreshed when it was actually
                            // newly granted.
                            if ( !World.Instance.PlayerTechs[ this.RelatedTechType ]
                                && this.RelatedTechType.GetData().GetDoesPlayerHavePrerequisites() )
                            {
                                World.Instance.PlayerTechs[ this.RelatedTechType ] = true;
                                RaceType.None.GetData().State.RecalculateHullAndShieldMultipliers( false );//need to recache just player race, for stuff like new buildings, etc
                            }
                        }
                        break;
                    case ContractType.LearnTechnologyFromRace:
                        // Learning from a race always reports piggybacking. It can only grant the
                        // tech to the player and leaves the owner race's own techs untouched.
                        AddConsequence( ConsequenceType.PiggybackResearch, DoPredictionOnly, ParentNode.Owner.NamePlural, RelatedTechType.GetData().Name );
                        if ( !DoPredictionOnly )
                            if ( !World.Instance.PlayerTechs[ this.RelatedTechType ]
                            && this.RelatedTechType.GetData().GetDoesPlayerHavePrerequisites() )
                            {
                                World.Instance.PlayerTechs[ RelatedTechType ] = true;
                                RaceType.None.GetData().State.RecalculateHullAndShieldMultipliers( false );//need to recache just player race, for stuff like new buildings, etc
                            }
                        break;
                    case ContractType.PersonalResearchTechnology_BlackMarket:
                    case ContractType.PersonalResearchTechnology_AtMyPlanet:
                        // Personal research reports lone research and, like learning, changes only
                        // the player's techs, after the same prerequisite check.
                        AddConsequence( ConsequenceType.LoneResearch, DoPredictionOnly, RelatedTechType.GetData().Name );
                        if ( !DoPredictionOnly )
                            if ( !World.Instance.PlayerTechs[ RelatedTechType ]
                            && RelatedTechType.GetData().GetDoesPlayerHavePrerequisites() )
                            {
                                World.Instance.PlayerTechs[ RelatedTechType ] = true;
                                RaceType.None.GetData().State.RecalculateHullAndShieldMultipliers( false );//need to recache just player race, for stuff like new buildings, etc
                            }
                        break;

                    case ContractType.HelpResearchVaccine:
                        // The vaccine case works on the client race instead of the node owner, and
                        // always reports helping research.
                        AddConsequence( ConsequenceType.HelpResearch, DoPredictionOnly, ClientRace.GetData().Name, RelatedTechType.GetData().Name );
                        if ( !DoPredictionOnly )
                        {
                            // As in the cooperative case, the notice is only logged when the
                            // client race did not already have the tech.
                            if ( !ClientRace.GetData().State.ResearchedTechs[ this.RelatedTechType ] )
                            {
                                MetaMapNode nearby = ClientRace.GetData().State.GetMostCompatibleOwnedPlanet();
                                if ( nearby != null )
                                {
                                    RaceAction notice = RaceAction.Create( ClientRace.GetData().State, RaceActionType.TechnologyHasBeenResearchedWithPlayer );
                                    notice.RelatedTechType = this.RelatedTechType;

                                    nearby.Owner.State.PassiveLogAction( notice );
                                }
                            }
                            // The client race unlocks the tech whether or not it already had it.
                            ClientRace.GetData().State.UnlockTech( this.RelatedTechType );

                            // Unlike the other research cases, the vaccine is granted to the
                            // player without any prerequisite check.
                            if ( !World.Instance.PlayerTechs[ this.RelatedTechType ] )
                            {
                                World.Instance.PlayerTechs[ this.RelatedTechType ] = true;
                                RaceType.None.GetData().State.RecalculateHullAndShieldMultipliers( false );//need to recache just player race, for stuff like new buildings, etc
                            }
                        }
                        break;
                    case ContractType.HireBioTerrorists:
                        if ( !DoPredictionOnly )
                        {
                            float maxKillableByThisContract = ParentNode.Stockpile[ StockpileItemType.InfectedPopulation ];
                            // At most 10 infected are killed. The reported number is the drop
                            // actually seen in the stockpile, so it can come out lower than 10.
                            if ( maxKillableByThisContract > 10 ) maxKillableByThisContract = 10;
                            float infectedCountBeforeKilling = ParentNode.Stockpile[ StockpileItemType.InfectedPopulation ];
                            // The infected count is reduced through IncreaseInfectedCount with a
                            // negative amount, and the stockpile is then read again to measure the
                            // drop that actually happened.
                            ParentNode.IncreaseInfectedCount( -maxKillableByThisContract );
                            // The drop is floored to whole deaths, for example 9.6 infected
                            // removed reports 9.
                            int totalKilled = Mathf.FloorToInt( infectedCountBeforeKilling - ParentNode.Stockpile[ StockpileItemType.InfectedPopulation ] );

                            AddConsequence( ConsequenceType.HireBioTerrorists, DoPredictionOnly, ParentNode.Owner.Name, totalKilled.ToString() );
                        }
                        else
                        {
                            // The preview names the planet and a fixed 10, while the real line
                            // names the owner race and the measured drop.
                            AddConsequence( ConsequenceType.HireBioTerrorists, DoPredictionOnly, ParentNode.IndividualName, 10.ToString() );
                        }
                        break;
                    case ContractType.PlantFalseEvidenceOfInternationalConspiracy:
                        // The chance of falling for the evidence is a whole percent taken from the
                        // owner race's state.
                        int chanceToFall = ParentNode.Owner.State.GetCurrentChanceOfFallingForFalseEvidenceOfConspiracies();
                        // The resistance added per attempt comes from the owner's data, not from
                        // its state, so it is the same on every attempt.
                        int reductionOfChanceToFall = ParentNode.Owner.AmountOfReductionOfFallingForFalseEvidenceOfConspiraciesAfterAttempt;

                        // Months until the resistance wears off are rounded up, for example a
                        // reduction of 25 at 10 per month takes 3 months.
                        int monthsUntilReductionGone = Mathf.CeilToInt( (float)reductionOfChanceToFall / (float)ParentNode.Owner.MonthlyReductionOfReductionOfFallingForFalseEvidenceOfConspiracies );
                        if ( !DoPredictionOnly )
                        {
                            // A roll above the fall chance is a failure. The resistance is added
                            // whether the attempt succeeds or fails.
                            if ( Configuration.PermanentRandom.Next( 0, 100 ) > chanceToFall )
                            {
                                // Rolls from 0 up to and including chanceToFall succeed. For
                                // example, a chance of 40 succeeds on 41 of the 100 possible
                                // values.
                                AddConsequence( ConsequenceType.PlantFalseEvidenceOfInternationalConspiracy_Failure, DoPredictionOnly );

                                // A failure shifts ActsOfTerrorism influence by 5 with the node
                                // owner.
                                ParentNode.Owner.State.ShiftInfluence( InfluenceFactorType.ActsOfTerrorism, 5, DoPredictionOnly );

                                // The same shift of 5 is applied with RelatedFirstRace as well.
                                RelatedFirstRace.GetData().State.ShiftInfluence( InfluenceFactorType.ActsOfTerrorism, 5, DoPredictionOnly );
                            }
                            else
                            {
                                AddConsequence( ConsequenceType.PlantFalseEvidenceOfInternationalConspiracy_Success, DoPredictionOnly );

                                // A success shifts the owner's attitude towards RelatedFirstRace
                                // by 30 under SuspicionOfConspiracy.
                                ParentNode.Owner.State.ShiftAttitude( RelatedFirstRace, AttitudeFactorType.SuspicionOfConspiracy, 30, DoPredictionOnly );
                            }

                            // The resistance is added to the owner state's total rather than
                            // replacing it, so repeated attempts stack.
                            ParentNode.Owner.State.ReducedChanceOfFallingForFalseEvidenceOfConspiracies += reductionOfChanceToFall;
                        }
                        else
                            AddConsequence( ConsequenceType.PlantFalseEvidenceOfInternationalConspiracy, DoPredictionOnly, chanceToFall.ToString() );

                        // The resistance line appears in both the preview and the real resolution,
                        // after the outcome line.
                        AddConsequence( ConsequenceType.ResistanceToFurtherFalseEvidenceOfInternationalConspiracy,
                            DoPredictionOnly,
                            reductionOfChanceToFall.ToString(),
                            monthsUntilReductionGone.ToString() );
                        break;
                    case ContractType.DefendPlanetFromSplinterFaction:
                        // This only does something while the event the contract requires is still
                        // running on the node.
                        if ( ParentNode.CurrentEvent != null && ParentNode.CurrentEvent.Type == this.TypeData.RequiresEventType )
                        {
                            AddConsequence( ConsequenceType.DefendPlanetFromSplinterFaction, DoPredictionOnly );
                            // Setting the remaining months to 0 ends the event's countdown on a
                            // real win; the event object itself stays on the node in this method.
                            if ( !DoPredictionOnly )
                                ParentNode.CurrentEvent.CurrentEventRemainingMonths = 0;
                        }
                        break;
                    case ContractType.Skylaxian_VoteToJoinExistingFederation:
                    case ContractType.Burlust_ConvinceToJoinStrongFederation:
                    case ContractType.Burlust_PressureToJoinFederation:
                    case ContractType.Skylaxian_PressureToJoinFederationDueToOverwhelmingAttacks:
                    case ContractType.Skylaxian_JoinFederationDueToDesperatePublicOrder:
                    case ContractType.Acutian_JoinFederationDueToDesperateEconomy:
                    case ContractType.Andor_JoinFederationDueToDesperateEnvironmental:
                    case ContractType.Evuck_JoinFederationDueToDesperateMedical:
                    case ContractType.Evuck_InviteIntoFederationWhenMilitarilySupreme:
                    case ContractType.Acutian_InviteIntoFederationWhenMilitarilySupreme:
                    case ContractType.Boarine_InviteIntoFederationWhenMilitarilySupreme:
                    case ContractType.Skylaxian_InviteIntoFederationWhenMilitarilySupreme:
                    case ContractType.Andor_InviteIntoFederationWhenMilitarilySupreme:
                    case ContractType.Peltian_InviteIntoFederationWhenMilitarilySupreme:
                        // All of these federation types report the node owner's name and, on a
                        // real win, call JoinFederation on the owner's state.
                        AddConsequence( ConsequenceType.JoinFederation, DoPredictionOnly, ParentNode.Owner.Name );
                        if ( !DoPredictionOnly )
                            ParentNode.Owner.State.JoinFederation();
                        break;
                    case ContractType.Skylaxian_AttackAnotherRace:
                        // The attack line is left out when no target race is set.
                        if ( RelatedFirstRace != RaceType.None )
                            AddConsequence( ConsequenceType.AttackAnotherRace, DoPredictionOnly, ParentNode.Owner.Name, RelatedFirstRace.GetData().Name );
                        if ( !DoPredictionOnly )
                        {
                            // The oldest military actions are ended until fewer than two remain;
                            // if an end is refused, the loop stops so it cannot spin forever.
                            while ( ParentNode.Owner.State.CurrentMilitaryActions.Count >= 2 )
                            {
                                if ( !ParentNode.Owner.State.EndAction( 0, RaceActionSlot.Military, false ) )
                                    break;
                            }
                            // A new action is only started if the count did drop below two; if an
                            // end was refused, nothing new is added.
                            if ( ParentNode.Owner.State.CurrentMilitaryActions.Count < 2 )
                            { //if we have less than 2 actions, start a new one
                                // The truce countdown towards the target race is reset before the
                                // attack action is created.
                                ParentNode.Owner.State.MonthTruceStartedTowardsRace[ RelatedFirstRace ] = 0; //reset the truce countdown
                                RaceAction attackAction = RaceAction.Create( ParentNode.Owner.State, RaceActionType.Attack_HydralRequest );
                                // The new action is created on the owner's state with the
                                // Attack_HydralRequest type and aimed at RelatedFirstRace.
                                ParentNode.Owner.State.TryToAddNewAction( attackAction, RelatedFirstRace );

                                // The forced-war start month is written after the add attempt,
                                // whatever its result.
                                ParentNode.Owner.State.MonthForcedWarStartedTowardsRace[ this.RelatedFirstRace ] = (float)World.Instance.SolarMonths;

                            }
                        }
                        break;
                    case ContractType.Skylaxian_StopAttacking:
                        AddConsequence( ConsequenceType.StopAttacking, DoPredictionOnly, ParentNode.Owner.Name, RelatedFirstRace.GetData().Name );
                        if ( !DoPredictionOnly )
                        {
                            // The forced-war month towards the target is zeroed before any of its
                            // attack actions are ended.
                            ParentNode.Owner.State.MonthForcedWarStartedTowardsRace[ RelatedFirstRace ] = 0;
                            
                            //military priority actions
                            for ( int i = 0; i < ParentNode.Owner.State.CurrentMilitaryActions.Count; i++ )
                            {
                                RaceAction action = ParentNode.Owner.State.CurrentMilitaryActions[i];
                                // Only attack actions count; other military actions are left in
                                // place.
                                if( !action.TypeData.IsAttackAction )
                                    continue;
                                // Actions with no target node, or aimed at a node owned by some
                                // other race, are left running.
                                if( action.TargetNode == null ||
                                    action.TargetNode.Owner.Type != RelatedFirstRace )
                                    continue;

                                // Stepping the index back after a successful removal keeps the
                                // next action from being skipped.
                                if ( ParentNode.Owner.State.EndAction( i, RaceActionSlot.Military, true ) )
                                    i -= 1;
                            }

                            //civic priority actions
                            for ( int i = 0; i < ParentNode.Owner.State.CurrentCivicActions.Count; i++ )
                            {
                                // The civic list is scanned with the same rules as the military
                                // list.
                                RaceAction action = ParentNode.Owner.State.CurrentCivicActions[i];
                                if( !action.TypeData.IsAttackAction )
                                    continue;
                                if( action.TargetNode == null ||
                                    action.TargetNode.Owner.Type != RelatedFirstRace )
                                    continue;

                                if ( ParentNode.Owner.State.EndAction( i, RaceActionSlot.Civic, true ) )
                                    i -= 1;
                            }

                            // The truce month is set to the current solar month only after both
                            // lists have been cleared of matching actions.
                            ParentNode.Owner.State.MonthTruceStartedTowardsRace[ RelatedFirstRace ] = (float)World.Instance.SolarMonths;
                        }
                        // RelatedFirstRace gains 20 TheGreatPeacebroker influence on previews as
                        // well as real wins.
                        RelatedFirstRace.GetData().State.ShiftInfluence( InfluenceFactorType.TheGreatPeacebroker, 20f, DoPredictionOnly );
                        break;
                    case ContractType.Skylaxian_DestroyPirateBase:
                        {
                            List<Armada> eligibleTargets = new List<Armada>();
                            ParentNode.Owner.State.DoForArmadas( delegate ( Armada Fleet )
                            {
                                // Only fleets that are idle, out of combat and at least a quarter
                                // of the maximum strength can be picked, so an empty list means no
                                // ship is lost and no base is destroyed.
                                if ( Fleet.CurrentCombatZone != null ||
                                        Fleet.TypeData.MyForceStrength < World.Instance.MaxFleetStrength * 0.25f ||
                                       Fleet.CombatPower < World.Instance.MaxFleetStrength * 0.25f ||
                                       Fleet.GetIsReadyForCombat( false, false ) )
                                    return;
                                eligibleTargets.Add( Fleet );
                            } );
                            // The lost-ship line and the pirate line both depend on the same list
                            // in the preview and in the real resolution, so a preview with no
                            // eligible fleet shows neither.
                            if ( eligibleTargets.Count > 0 )
                            {
                                if ( !DoPredictionOnly )
                                {
                                    // One eligible fleet is picked uniformly at random and loses
                                    // 10 power.
                                    Armada target = eligibleTargets[ Configuration.PermanentRandom.Next( 0, eligibleTargets.Count ) ];
                                    target.LosePower( 10 );
                                }
                                // The lost-ship line passes an empty string as its second
                                // argument.
                                AddConsequence( ConsequenceType.LostShip, DoPredictionOnly, ParentNode.Owner.Name, "" );
                                // A base is only destroyed when at least one remains in the world
                                // list.
                                if ( World.Instance.PirateBases.Count > 0 )
                                {
                                    if ( !DoPredictionOnly )
                                    {
                                        // A random base is chosen, named in the line and then
                                        // removed, so the line names the base that is taken away.
                                        int index = Configuration.PermanentRandom.Next( 0, World.Instance.PirateBases.Count );
                                        AddConsequence( ConsequenceType.PirateBaseDestroyed, DoPredictionOnly, World.Instance.PirateBases[ index ].Race.GetData().Name );
                                        World.Instance.PirateBases.RemoveAt( index );
                                        // Each base destroyed this way is recorded in the
                                        // statistics.
                                        StatisticSet.RecordPirateBaseDestroyed();
                                    }
                                    else
                                        AddConsequence( ConsequenceType.PirateBaseDestroyed, DoPredictionOnly );
                                }
                            }
                        }
                        break;
                    case ContractType.Skylaxian_ConvinceOtherRaceToJoinFederation:
                        if ( RelatedFirstRace != RaceType.None )
                        {
                            // Nothing happens when no race is set; otherwise the race is named
                            // and, on a real win, joins the federation.
                            AddConsequence( ConsequenceType.JoinFederation, DoPredictionOnly, RelatedFirstRace.GetData().Name );
                            if ( !DoPredictionOnly )
                                RelatedFirstRace.GetData().State.JoinFederation();
                            // The race gains 30 BenevolentDiplomacy influence on previews as well
                            // as real wins.
                            RelatedFirstRace.GetData().State.ShiftInfluence( InfluenceFactorType.BenevolentDiplomacy, 30f, DoPredictionOnly );
                        }
                        break;
                    case ContractType.Skylaxian_SenatorialElectionRecall:
                        AddConsequence( ConsequenceType.SenatorialElectionRecall, DoPredictionOnly );
                        if ( !DoPredictionOnly )
                        {
                            //This will actually cycle the government of the room over to naturally get fixed, more much more
                            //quickly than the normal monthly change
                            ParentNode.Owner.State.DoSkylaxianElection();
                            // The election is run before the political-change check so the check
                            // sees the new senate.
                            ParentNode.Owner.State.CheckForPoliticalChanges( -1 );
                        }
                        break;
                    case ContractType.Skylaxian_AccelerateWarshipMobilization:
                        // The line names the owner race and the parent node.
                        AddConsequence( ConsequenceType.AccelerateWarshipMobilization, DoPredictionOnly, ParentNode.Owner.Name, ParentNode.IndividualName );
                        if ( !DoPredictionOnly )
                            ParentNode.HasDoubledShipConstructionRateForXMonths += 30;
                        // The hive queen or council reaction check also runs on previews, here and
                        // for each of the Skylaxian domestic orders below.
                        Helper_CheckForHiveQueenOrEvuckCouncilReaction( DoPredictionOnly );
                        break;
                    case ContractType.Skylaxian_PrioritizeTheEnvironment:
                        ParentNode.ImmediatelyChangeRCITrend( RCIBarType.Environmental, true, DoPredictionOnly ); //makes it to +1x strength, with a little boost from existing stuff
                        Helper_CheckForHiveQueenOrEvuckCouncilReaction( DoPredictionOnly );
                        break;
                    case ContractType.Skylaxian_Industrialize:
                        ParentNode.ImmediatelyChangeRCITrend( RCIBarType.Economic, true, DoPredictionOnly ); //makes it to +1x strength, with a little boost from existing stuff
                        Helper_CheckForHiveQueenOrEvuckCouncilReaction( DoPredictionOnly );
                        break;
                    case ContractType.Skylaxian_InvestInMedicine:
                        ParentNode.ImmediatelyChangeRCITrend( RCIBarType.Medical, true, DoPredictionOnly ); //makes it to +1x strength, with a little boost from existing stuff
                        Helper_CheckForHiveQueenOrEvuckCouncilReaction( DoPredictionOnly );
                        break;
                    case ContractType.Skylaxian_CrackDownOnCrime:
                        ParentNode.ImmediatelyChangeRCITrend( RCIBarType.PublicOrder, true, DoPredictionOnly ); //makes it to +1x strength, with a little boost from existing stuff
                        Helper_CheckForHiveQueenOrEvuckCouncilReaction( DoPredictionOnly );
                        break;
                    case ContractType.Skylaxian_HugeTaxBreaks:
                        ParentNode.ImmediatelyChangeRCITrend( RCIBarType.Economic, true, DoPredictionOnly ); //makes it to +1x strength, with a little boost from existing stuff
                        // Tax breaks raise the economic trend, then shift the economic bar by +50
                        // and the environmental and medical bars by -40 each.
                        ParentNode.ShiftRCIValue( RCIBarType.Economic, 50, DoPredictionOnly );
                        ParentNode.ShiftRCIValue( RCIBarType.Environmental, -40, DoPredictionOnly );
                        ParentNode.ShiftRCIValue( RCIBarType.Medical, -40, DoPredictionOnly );
                        Helper_CheckForHiveQueenOrEvuckCouncilReaction( DoPredictionOnly );
                        break;
                    case ContractType.Skylaxian_ShareTechWithOtherRace:
                        // The share line names the giving race, the receiving race and the tech.
                        AddConsequence( ConsequenceType.ShareTechWithOtherRace, DoPredictionOnly, ParentNode.Owner.Name, RelatedFirstRace.GetData().Name, RelatedTechType.GetData().Name );

                        if ( !DoPredictionOnly )
                        {
                            // The receiving race unlocks the tech before the notice is built,
                            // whether or not it had it already.
                            RelatedFirstRace.GetData().State.UnlockTech( this.RelatedTechType );
                            //This does tell them someone gave them the tech
                            MetaMapNode nearby = RelatedFirstRace.GetData().State.GetMostCompatibleOwnedPlanet();
                            if ( nearby != null )
                            {
                                RaceAction notice = RaceAction.Create( RelatedFirstRace.GetData().State, RaceActionType.TechnologyHasBeenGifted );
                                notice.RelatedTechType = this.RelatedTechType;
                                // The notice also records which race gave the tech, namely the
                                // node owner's race.
                                notice.RelatedRaceType = ParentNode.Owner.Type;
                                nearby.Owner.State.PassiveLogAction( notice );
                            }
                        }
                        // The attitude shift of 2 and the influence shift of 1 are applied on
                        // previews as well.
                        RelatedFirstRace.GetData().State.ShiftAttitude( ParentNode.Owner.Type, AttitudeFactorType.GratefulForTechnology, 2f, DoPredictionOnly );
                        RelatedFirstRace.GetData().State.ShiftInfluence( InfluenceFactorType.TradeBroker, 1f, DoPredictionOnly );
                        break;
                    case ContractType.Burlust_BlackmailPrimaryWarlord:
                    case ContractType.Burlust_BlackmailFirstNonPrimeWarlord:
                    case ContractType.Burlust_BlackmailSecondNonPrimeWarlord:
                        // Blackmail raises the category warlord's leverage by the evidence type's
                        // BlackmailValue.
                        ParentNode.GetWarlordForCategory( this.TypeData.Category ).ShiftLeverage( this.RelatedEvidenceType.GetData().BlackmailValue, DoPredictionOnly );
                        // One evidence item of that type is used up only on a real win.
                        if ( !DoPredictionOnly )
                            World.Instance.PlayerEvidenceItems[ this.RelatedEvidenceType ]--;
                        break;
                    case ContractType.Burlust_HandOverIncriminatingEvidenceToPrimeWarlord:
                    case ContractType.Burlust_HandOverIncriminatingEvidenceToFirstNonPrimeWarlord:
                    case ContractType.Burlust_HandOverIncriminatingEvidenceToSecondNonPrimeWarlord:
                        // Turning in evidence hands the whole outcome to the evidence type's data,
                        // passing the category warlord and the node together with the prediction
                        // flag.
                        this.RelatedEvidenceType.GetData().DoResultOfTurningInEvidence( ParentNode.GetWarlordForCategory( this.TypeData.Category ), ParentNode, DoPredictionOnly );
                        // One evidence item is used up only on a real win, after the evidence's
                        // own logic has run.
                        if ( !DoPredictionOnly )
                            World.Instance.PlayerEvidenceItems[ this.RelatedEvidenceType ]--;
                        break;
                    case ContractType.Burlust_PutInAWordWithYourBossFirstNonPrime:
                    case ContractType.Burlust_PutInAWordWithYourBossSecondNonPrime:
                        // The non-prime warlord's leverage is moved to the prime warlord before it
                        // is cleared; reversing the order would pass on zero.
                        ParentNode.GetPrimeBurlustWarlord().ShiftLeverage( ParentNode.GetWarlordForCategory( this.TypeData.Category ).Leverage, DoPredictionOnly );
                        // Clearing also receives the prediction flag, so a preview reports the
                        // clear without doing it.
                        ParentNode.GetWarlordForCategory( this.TypeData.Category ).ClearLeverage( DoPredictionOnly );
                        break;
                    case ContractType.HelpConstructAcutianIndustrialBuilding:
                        if ( !DoPredictionOnly )
                        {
                            // The building is placed on the node named by RelatedNodeID, which can
                            // differ from the parent node; an unknown ID adds no line and builds
                            // nothing.
                            MetaMapNode node = World.Instance.FindMetaMapNodeByID( this.RelatedNodeID );
                            if ( node != null )
                            {
                                List<NodeBuildingType> possible = new List<NodeBuildingType>();
                                // Candidates are all building types from SolarShield up to but not
                                // including Length whose Acutian industry matches the contract's.
                                for ( NodeBuildingType type = NodeBuildingType.SolarShield; type < NodeBuildingType.Length; type++ )
                                    if ( type.GetData().RelatedAcutianIndustry == this.RelatedAcutianIndustry )
                                        possible.Add( type );

                                // This assumes at least one building type matches the industry,
                                // because Next(0, 0) would index an empty list.
                                int index = Configuration.PermanentRandom.Next( 0, possible.Count );

                                // The line names the target node and the building chosen.
                                AddConsequence( ConsequenceType.BuiltBuilding, DoPredictionOnly, node.IndividualName, possible[ index ].GetData().Name );
                                // The count of the chosen building goes up by one, and then the
                                // owner's per-cycle values and its hull and shield multipliers are
                                // recalculated.
                                node.Buildings[ possible[ index ] ]++;
                                node.Owner.State.RecalculatePreCyclePerCycleStuff();
                                node.Owner.State.RecalculateHullAndShieldMultipliers( false );
                            }
                        }
                        else
                            AddConsequence( ConsequenceType.BuiltBuilding, DoPredictionOnly, Language.Current.GetValue("AcutianIndustryType_" + RelatedAcutianIndustry) );
                        break;
                    case ContractType.PropertyDevelopment_NotPlayerOwned:
                    case ContractType.PropertyDevelopment_PlayerOwned:
                        // The property line names the parent node and the building in both modes.
                        AddConsequence( ConsequenceType.BuiltBuilding, DoPredictionOnly, ParentNode.IndividualName, RelatedBuildingType.GetData().Name );

                        if ( !DoPredictionOnly )
                        {
                            // The count of RelatedBuildingType on the parent node goes up by one
                            // on a real win.
                            ParentNode.Buildings[ this.RelatedBuildingType ]++;
                            // Partial construction progress is reset so the next dispatch for this
                            // building starts again from zero.
                            ParentNode.PartialConstructionDispatchProgress[RelatedBuildingType] = 0;
                            // The owner's per-cycle values and multipliers are recalculated after
                            // the count has changed.
                            ParentNode.Owner.State.RecalculatePreCyclePerCycleStuff();
                            ParentNode.Owner.State.RecalculateHullAndShieldMultipliers( false );
                        }
                        break;
                    case ContractType.HireSaboteurs:
                        // The sabotage line gives the building's name, its description and
                        // RelatedNumber1 as the count.
                        AddConsequence( ConsequenceType.HireSaboteurs, DoPredictionOnly, 
                            this.RelatedBuildingType.GetData().Name,
                            this.RelatedBuildingType.GetData().Description,
                            this.RelatedNumber1.ToString() );

                        // On a real win the node removes RelatedNumber1 of that building through
                        // its own sabotage logic.
                        if ( !DoPredictionOnly )
                            ParentNode.LoseBuildingToSabotage( RelatedBuildingType, RelatedNumber1 );
                        break;
                    case ContractType.InciteResistance:
                        // Both expatriates and refugees become resistance fighters, and the owner
                        // loses one influence for each one moved.
                        int transferred = this.ParentNode.MinorityPopulation[ RelatedFirstRace ][ MinorityPopulationType.Expatriate ] + ParentNode.MinorityPopulation[ RelatedFirstRace ][ MinorityPopulationType.Refugee ];

                        // The same sum is shown in the line and used as the influence amount.
                        AddConsequence( ConsequenceType.InciteResistance,
                            DoPredictionOnly,
                            transferred.ToString() );
                        // The owner's influence shifts by the moved count, so 3 expatriates and 4
                        // refugees shift it by 7, on previews too.
                        this.ParentNode.Owner.State.ShiftInfluence( InfluenceFactorType.AidedAResistanceAgainstUs, transferred, DoPredictionOnly );
                        if ( !DoPredictionOnly )
                        {
                            // Both source groups are set to zero and their sum is added to the
                            // resistance fighters, so the total minority count stays the same.
                            this.ParentNode.MinorityPopulation[ RelatedFirstRace ][ MinorityPopulationType.Expatriate ] = 0;
                            this.ParentNode.MinorityPopulation[ RelatedFirstRace ][ MinorityPopulationType.Refugee ] = 0;
                            this.ParentNode.MinorityPopulation[ RelatedFirstRace ][ MinorityPopulationType.ResistanceFighter ] += transferred;
                        }
                        break;
                    case ContractType.PrisonBreak:
                        // A prison break moves only prisoners, using the same pattern as inciting
                        // resistance.
                        int transferred2 = this.ParentNode.MinorityPopulation[ RelatedFirstRace ][ MinorityPopulationType.Prisoner ];

                        AddConsequence( ConsequenceType.PrisonBreak,
                            DoPredictionOnly,
                            transferred2.ToString() );
                        // The influence shift equals the number of prisoners freed.
                        this.ParentNode.Owner.State.ShiftInfluence( InfluenceFactorType.AidedAResistanceAgainstUs, transferred2, DoPredictionOnly );

                        if ( !DoPredictionOnly )
                        {
                            // Prisoners are set to zero and the same number is added to the
                            // resistance fighters.
                            this.ParentNode.MinorityPopulation[ RelatedFirstRace ][ MinorityPopulationType.Prisoner ] = 0;
                            this.ParentNode.MinorityPopulation[ RelatedFirstRace ][ MinorityPopulationType.ResistanceFighter ] += transferred2;
                        }
                        break;
                    case ContractType.RepairOutpost:
                        AddConsequence( ConsequenceType.RepairOutpost, DoPredictionOnly );

                        if ( !DoPredictionOnly )
                        {
                            // Repair clears the derelict flag and gives the node to the player
                            // through BaseIsPlayerOwned.
                            this.ParentNode.IsDerelict = false;
                            this.ParentNode.BaseIsPlayerOwned = true;
                        }
                        break;
                    case ContractType.HireSaboteursAgainstMoonColony:
                        // A moon colony is only sabotaged when there is at least one for the
                        // related resource; otherwise no line appears.
                        if ( this.ParentNode.ColonizedMoonsForResources[ this.RelatedResourceType ] > 0 )
                        {
                            AddConsequence( ConsequenceType.HireSaboteursAgainstMoonColony, DoPredictionOnly, this.RelatedResourceType.GetData().Name );

                            if ( !DoPredictionOnly )
                            {
                                // The colony count for that resource drops by one on a real win.
                                this.ParentNode.ColonizedMoonsForResources[ this.RelatedResourceType ]--;
                            }
                        }
                        break;
                    case ContractType.Skylaxian_ColonizeMoon:
                        // Colonizing needs at least one uncolonized moon in the stockpile.
                        if ( ParentNode.Stockpile[ StockpileItemType.UncolonizedMoons ] >= 1 )
                            ParentNode.DoColonizeMoon( DoPredictionOnly );

                        // The reaction check runs whether or not a moon was colonized.
                        Helper_CheckForHiveQueenOrEvuckCouncilReaction( DoPredictionOnly );
                        break;
                    case ContractType.Skylaxian_BrokerTradeRoute:
                        {
                            // The destination is looked up by RelatedNodeID, and a missing node
                            // ends the case with no line.
                            MetaMapNode destinationPlanet = World.Instance.FindMetaMapNodeByID( this.RelatedNodeID );
                            if ( destinationPlanet == null ) break;

                            PlanetRawResourceType firstToTrade, secondToTrade;
                            // The route is only formed when the check returns no blocking reasons,
                            // so a non-empty list cancels it.
                            if ( ParentNode.GetMayFormTradeRouteWith( destinationPlanet, out firstToTrade, out secondToTrade ).Count > 0 ) break;

                            // The parent node is paired with secondToTrade and the destination
                            // with firstToTrade in the new route.
                            if ( !DoPredictionOnly )
                                World.Instance.TradeRoutes.Add( TradeRoute.Create( ParentNode, secondToTrade, destinationPlanet, firstToTrade ) );

                            // The count shown comes from GetNumberOfTradeRoutesWith, which is read
                            // after the route has been added on a real win.
                            AddConsequence( ConsequenceType.BrokerTradeRoute, DoPredictionOnly,
                                ParentNode.IndividualName, secondToTrade.GetData().Name,
                                destinationPlanet.IndividualName, firstToTrade.GetData().Name,
                                ParentNode.GetNumberOfTradeRoutesWith( destinationPlanet ).ToString() );
                        } break;
                    case ContractType.Skylaxian_BreakOffTradeRoute:
                        {
                            // A missing related planet ends the case with no line.
                            MetaMapNode relatedPlanet = World.Instance.FindMetaMapNodeByID( this.RelatedNodeID );
                            if ( relatedPlanet == null ) break;

                            AddConsequence( ConsequenceType.BreakOffTradeRoute, DoPredictionOnly, ParentNode.IndividualName, relatedPlanet.IndividualName );
                            if ( !DoPredictionOnly )
                                ParentNode.DoForTradeRoutes( delegate( TradeRoute Route, MetaMapNode Other, PlanetRawResourceType Incoming, PlanetRawResourceType Outgoing )
                                {
                                    // Every route of the parent node with the related planet at
                                    // either end is set to start closing; the routes are not
                                    // removed here.
                                    if ( Route.DestinationPlanet == relatedPlanet || Route.OriginPlanet == relatedPlanet )
                                        Route.StartClosing();
                                    // Continue is returned for every route, so all routes are
                                    // visited.
                                    return ProcessorDelegateReturnType.Continue;
                                } );
                        } break;
                    case ContractType.Skylaxian_ImposeTariffAgainstPlanet:
                        {
                            MetaMapNode relatedPlanet = World.Instance.FindMetaMapNodeByID( this.RelatedNodeID );
                            if ( relatedPlanet == null ) break;

                            // Tariffs are stored by the related planet's PrimaryKeyID, and an
                            // existing tariff gives no line and no change.
                            if ( !ParentNode.TariffedPlanetIDs.Contains( relatedPlanet.PrimaryKeyID ) )
                            {
                                AddConsequence( ConsequenceType.ImposeTariffAgainstPlanet, DoPredictionOnly, ParentNode.IndividualName, relatedPlanet.IndividualName );
                                if ( !DoPredictionOnly )
                                    ParentNode.TariffedPlanetIDs.Add( relatedPlanet.PrimaryKeyID );
                            }
                        } break;
                    case ContractType.Skylaxian_EliminateTariffAgainstPlanet:
                        {
                            MetaMapNode relatedPlanet = World.Instance.FindMetaMapNodeByID( this.RelatedNodeID );
                            if ( relatedPlanet == null ) break;

                            // Eliminating works only when a tariff for that ID exists, and then
                            // removes it.
                            if ( ParentNode.TariffedPlanetIDs.Contains( relatedPlanet.PrimaryKeyID ) )
                            {
                                AddConsequence( ConsequenceType.EliminateTariffAgainstPlanet, DoPredictionOnly, ParentNode.IndividualName, relatedPlanet.IndividualName );
                                if ( !DoPredictionOnly )
                                    ParentNode.TariffedPlanetIDs.Remove( relatedPlanet.PrimaryKeyID );
                            }
                        } break;
                    case ContractType.Skylaxian_CreateFederationWithOtherRace:
                        {
                            if ( RelatedFirstRace != RaceType.None )
                            {
                                // A two-race list with the owner first is handed to
                                // DoFederationFormationLogic, which receives the prediction flag
                                // as well.
                                List<RaceState> raceList = new List<RaceState>();
                                raceList.Add( ParentNode.Owner.State );
                                raceList.Add( RelatedFirstRace.GetData().State );

                                World.Instance.DoFederationFormationLogic( raceList, DoPredictionOnly );
                            }
                        } break;
                    case ContractType.Burlust_CreateStrongFederation:
                        {
                            List<RaceState> raceList = new List<RaceState>();
                            raceList.Add( ParentNode.Owner.State );
                            // The strong federation adds the Acutian and Boarine races only if
                            // they are still alive.
                            if ( RaceType.Acutian.GetData().State.GetIsStillAlive( true ) )
                                raceList.Add( RaceType.Acutian.GetData().State );
                            if ( RaceType.Boarine.GetData().State.GetIsStillAlive( true ) )
                                raceList.Add( RaceType.Boarine.GetData().State );

                            World.Instance.DoFederationFormationLogic( raceList, DoPredictionOnly );
                        } break;
                    case ContractType.Peltian_CreateFederationForSafety:
                        {
                            List<RaceState> raceList = new List<RaceState>();
                            raceList.Add( ParentNode.Owner.State );
                            // Andor joins only if alive and if the attitude is at least 90 in both
                            // directions.
                            if ( RaceType.Andor.GetData().State.GetIsStillAlive( true ) &&
                                 ParentNode.Owner.State.GetAttitude( RaceType.Andor ) >= 90 &&
                                 RaceType.Andor.GetData().State.GetAttitude( ParentNode.Owner.Type ) >= 90 )
                                raceList.Add( RaceType.Andor.GetData().State );
                            // Skylaxian joins on the same double attitude test of at least 90.
                            if ( RaceType.Skylaxian.GetData().State.GetIsStillAlive( true ) &&
                                 ParentNode.Owner.State.GetAttitude( RaceType.Skylaxian ) >= 90 &&
                                 RaceType.Skylaxian.GetData().State.GetAttitude( ParentNode.Owner.Type ) >= 90 )
                                raceList.Add( RaceType.Skylaxian.GetData().State );

                            World.Instance.DoFederationFormationLogic( raceList, DoPredictionOnly );
                        } break;
                    case ContractType.Skylaxian_InvestInInfrastructure:
                        // A new project only starts when none is running, which is when the
                        // remaining months are 0 or less; otherwise no line is added.
                        if ( ParentNode.ExtraConstructionProjectMonthsRemaining <= 0 )
                        {
                            if ( !DoPredictionOnly )
                            {
                                // A random buildable building is chosen. It may come back as None,
                                // in which case the line still appears but no months are set.
                                ParentNode.ExtraConstructionProjectType = ParentNode.GetRandomBuildableBuilding( true, false );

                                AddConsequence( ConsequenceType.InvestInInfrastructure, DoPredictionOnly, ParentNode.IndividualName, ParentNode.ExtraConstructionProjectType.GetData().Name );

                                if ( ParentNode.ExtraConstructionProjectType != NodeBuildingType.None )
                                {
                                    // Dividing by 0.1 makes the project take ten times the AI
                                    // build time, for example 3 months becomes 30.
                                    ParentNode.ExtraConstructionProjectMonthsRemaining = ParentNode.ExtraConstructionProjectType.GetData().MonthsToBuild_AI / 0.1f;
                                    // The total is set equal to the starting remainder, so the
                                    // project starts at zero progress.
                                    ParentNode.ExtraConstructionProjectTotalMonthsRequired = ParentNode.ExtraConstructionProjectMonthsRemaining;
                                }
                            }
                            else
                            {
                                // The preview names only the planet.
                                AddConsequence( ConsequenceType.InvestInInfrastructure, DoPredictionOnly, ParentNode.IndividualName ); //No building name for this because it varies from game to game
                            }
                        }
                        break;
                    case ContractType.Skylaxian_DenounceRace:
                        // Denouncing reads the client race's attitude towards RelatedFirstRace; an
                        // attitude of zero or above does nothing.
                        float targetedAttitude = this.ClientRace.GetData().State.GetAttitude( RelatedFirstRace );

                        if ( targetedAttitude < 0f )
                        {
                            // Only an existing dislike is used. It is flipped to positive at 75%
                            // and capped at 30, for example -20 becomes 15.
                            targetedAttitude *= -0.75f; //75% as much original attitude change
                            // The cap is applied after the flip, so -50 becomes 37.5 and is then
                            // capped at 30.
                            if ( targetedAttitude > 30f )
                                targetedAttitude = 30f;
                            // The meddler influence is half of the flipped attitude, for example
                            // 15 gives 7.5.
                            float localInfluenceGain = targetedAttitude * 0.5f;


                            // Disillusionment is 20% of the client's influence, capped at 80,
                            // minus the meddler gain; it is only applied if the result is still
                            // positive.
                            float disillusionment = this.ClientRace.GetData().State.Influence * .2f;
                            // With 300 influence, 20% is 60, below the cap of 80; subtracting 7.5
                            // leaves a disillusionment of 52.5.
                            if ( disillusionment > 80f ) disillusionment = 80f;
                            disillusionment -= localInfluenceGain;

                            // The meddler influence is applied even when disillusionment ends up
                            // at zero or below.
                            this.ClientRace.GetData().State.ShiftInfluence( InfluenceFactorType.PoliticalMeddler, localInfluenceGain, DoPredictionOnly );
                            if ( disillusionment > 0f )
                                this.ClientRace.GetData().State.ShiftInfluence( InfluenceFactorType.Disillusionment, disillusionment, DoPredictionOnly );

                            // Every other living race that does not dislike the client hears
                            // negative rumours about RelatedFirstRace, by the flipped and capped
                            // amount.
                            for ( int i = 0; i < World.Instance.Races.Count; i++ )
                            {
                                RaceState state = World.Instance.Races[ i ];
                                if ( !state.GetIsStillAlive( true ) ||
                                     state.TypeData.Type == this.ClientRace ||
                                     state.TypeData.Type == this.RelatedFirstRace ||
                                     state.GetAttitude( this.ClientRace ) < 0f ) //do not go lower than 0 here
                                    continue;

                                state.ShiftAttitude( this.RelatedFirstRace, AttitudeFactorType.HeardRumorsNegative, targetedAttitude, DoPredictionOnly );
                            }
                        }
                        break;
                    case ContractType.Skylaxian_LaudRace:
                        // Lauding reads the same attitude and does nothing when it is zero or
                        // below.
                        float targetedAttitudePositive = this.ClientRace.GetData().State.GetAttitude( RelatedFirstRace );

                        if ( targetedAttitudePositive > 0f )
                        {
                            // This mirrors Denounce: only an existing positive attitude is used,
                            // at 75% and capped at 30.
                            targetedAttitudePositive *= 0.75f; //75% as much original attitude change

                            // The cap of 30 is the same as in Denounce.
                            if ( targetedAttitudePositive > 30 )
                                targetedAttitudePositive = 30f;

                            // Here distaste holds the PoliticalMeddler amount and
                            // localInfluenceGain the Disillusionment amount, the reverse of the
                            // names used in Denounce.
                            float distaste = targetedAttitudePositive * 0.5f;

                            float localInfluenceGain = this.ClientRace.GetData().State.Influence * .2f;
                            // The client's influence is taken at 20% and capped at 80, as in
                            // Denounce.
                            if ( localInfluenceGain > 80f ) localInfluenceGain = 80f;
                            localInfluenceGain -= distaste;

                            this.ClientRace.GetData().State.ShiftInfluence( InfluenceFactorType.PoliticalMeddler, distaste, DoPredictionOnly );
                            if ( localInfluenceGain > 0f )
                                this.ClientRace.GetData().State.ShiftInfluence( InfluenceFactorType.Disillusionment, localInfluenceGain, DoPredictionOnly );

                            for ( int i = 0; i < World.Instance.Races.Count; i++ )
                            {
                                RaceState state = World.Instance.Races[ i ];
                                if ( !state.GetIsStillAlive( true ) ||
                                    state.TypeData.Type == this.ClientRace ||
                                    state.TypeData.Type == this.RelatedFirstRace ||
                                    state.GetAttitude( this.ClientRace ) < 0f ) //do not let them go lower than 0 here
                                    continue;

                                // Each eligible race shifts its attitude towards RelatedFirstRace
                                // by the capped positive amount.
                                state.ShiftAttitude( this.RelatedFirstRace, AttitudeFactorType.HeardRumorsPositive, targetedAttitudePositive, DoPredictionOnly );
                            }
                        }
                        break;
                    case ContractType.RaidTraderConvoy:
                        // creditGainedFromThis holds a resource amount in this case: a fixed 800
                        // units of RelatedResourceType go into the player's cargo, not into
                        // credit.
                        int creditGainedFromThis = 800;
                        AddConsequence( ConsequenceType.RaidTraderConvoy, DoPredictionOnly, creditGainedFromThis.ToString(), this.RelatedResourceType.GetData().Name );
                        if ( !DoPredictionOnly )
                            World.Instance.PlayerResourceCargo[ this.RelatedResourceType ] += creditGainedFromThis;

                        // Thieving influence against the owner uses 0.25 with the third argument
                        // false.
                        DoInfluenceFromThieving( this.ParentNode.Owner.Type, .25f, false, DoPredictionOnly );
                        break;
                    case ContractType.GiftRawResources:
                        int amountAbleToGift = this.RelatedNumber1;
                        // The gift is capped at what the player carries, for example 500 requested
                        // with 320 held gives 320.
                        if ( World.Instance.PlayerResourceCargo[ this.RelatedResourceType ] < amountAbleToGift )
                            amountAbleToGift = World.Instance.PlayerResourceCargo[ this.RelatedResourceType ];
                        // The line shows the capped amount with thousands separators.
                        AddConsequence( ConsequenceType.GiftRawResources, DoPredictionOnly, this.RelatedResourceType.GetData().Name, amountAbleToGift.ToString( "#,##0" ) );
                        // Gift influence is one point per 100 units given, rounded up, for example
                        // 250 gives 3.
                        this.ParentNode.Owner.State.ShiftInfluence( InfluenceFactorType.Gifts, Mathf.CeilToInt( (float)amountAbleToGift / 100f ), DoPredictionOnly );
                        // Cargo is reduced by the capped amount, so it never goes below zero
                        // through this case.
                        if ( !DoPredictionOnly )
                            World.Instance.PlayerResourceCargo[ this.RelatedResourceType ] -= amountAbleToGift;

                        // The node's given-resource logic runs on previews too, with the capped
                        // amount.
                        this.ParentNode.DoGivenResourceLogic( this.RelatedResourceType, amountAbleToGift, DoPredictionOnly );
                        break;
                    case ContractType.SellRawResources:
                        int amountToSell = this.RelatedNumber1;
                        // The resource sells at half a credit per unit using integer division, for
                        // example 75 units give 37. Betrayal mode then divides the result by 200
                        // again.
                        int creditToGain = ( amountToSell * 50 ) / 100;
                        // The division is integer division, so Betrayal mode gives zero for any
                        // sale under 400 units.
                        if ( World.Instance.GameMode == GameModeType.Betrayal_EXP1 )
                            creditToGain /= 200;
                        AddConsequence( ConsequenceType.SellRawResources, DoPredictionOnly, this.RelatedResourceType.GetData().Name, amountToSell.ToString() );
                        AddConsequence( ConsequenceType.CreditReward, DoPredictionOnly, creditToGain.ToString() );
                        if ( !DoPredictionOnly )
                        {
                            // The requested amount is taken from cargo as it is, with the credit
                            // worked out above.
                            World.Instance.PlayerResourceCargo[ this.RelatedResourceType ] -= amountToSell;
                            World.Instance.Credit += creditToGain;
                        }
                        break;
                    case ContractType.BuyBribeItem_Acutians:
                    case ContractType.BuyBribeItem_Boarines:
                    case ContractType.BuyBribeItem_Burlusts:
                    case ContractType.BuyBribeItem_Evucks:
                    case ContractType.BuyBribeItem_Peltians:
                    case ContractType.BuyBribeItem_Thoraxians:
                    case ContractType.BuyBribeItem_Skylaxians:
                        int numberOfItemToBuy = this.RelatedNumber1;
                        // The full cost is the count times the bribe's buy price; for example 4
                        // items at 300 each with 1000 credit: 1200 is over 1000, so one item is
                        // dropped, leaving 900.
                        int costOfBribes = numberOfItemToBuy * this.RelatedBribeType.GetData().BuyPrice;
                        // The quantity is cut down until the cost fits the credit available; once
                        // it reaches zero both values are pinned at 0, so the loop ends as long as
                        // the credit is not negative.
                        while ( costOfBribes > World.Instance.Credit )
                        {
                            // Each pass removes one item and its price together, so the cost
                            // always matches the count.
                            numberOfItemToBuy--;
                            costOfBribes -= this.RelatedBribeType.GetData().BuyPrice;

                            if ( numberOfItemToBuy <= 0 )
                            {
                                numberOfItemToBuy = 0;
                                costOfBribes = 0;
                            }
                        }

                        // The cost and count lines show the reduced figures.
                        AddConsequence( ConsequenceType.CreditCost, DoPredictionOnly, costOfBribes.ToString() );
                        AddConsequence( ConsequenceType.BuyBribeItem, DoPredictionOnly, this.RelatedBribeType.GetData().Name, numberOfItemToBuy.ToString() );
                        if ( !DoPredictionOnly )
                        {
                            // The reduced cost is charged and the reduced count is added to the
                            // player's bribe items.
                            World.Instance.Credit -= costOfBribes;
                            World.Instance.PlayerBribeItems[ this.RelatedBribeType ] += numberOfItemToBuy;
                        }
                        break;
                    case ContractType.SellBribeItem:
                        int numberOfItemToSell = this.RelatedNumber1;
                        // Sales are capped at the number of items held.
                        if ( numberOfItemToSell > World.Instance.PlayerBribeItems[ this.RelatedBribeType ] )
                            numberOfItemToSell = World.Instance.PlayerBribeItems[ this.RelatedBribeType ];

                        // For example, 5 requested with 3 held at a sell price of 200 gives 600.
                        int creditReceived = numberOfItemToSell * this.RelatedBribeType.GetData().SellPrice;

                        AddConsequence( ConsequenceType.SellBribeItem, DoPredictionOnly, this.RelatedBribeType.GetData().Name, numberOfItemToSell.ToString() );
                        AddConsequence( ConsequenceType.CreditReward, DoPredictionOnly, creditReceived.ToString() );
                        if ( !DoPredictionOnly )
                        {
                            World.Instance.PlayerBribeItems[ this.RelatedBribeType ] -= numberOfItemToSell;
                            World.Instance.Credit += creditReceived;
                        }
                        break;
                    case ContractType.HireSecurity_AtBlackMarket:
                    case ContractType.HireSecurity_AtMyOutpost:
                        int numberToContract = this.RelatedNumber1;
                        // Security costs 400 credit each, for example 3 cost 1200.
                        int creditToSpend = numberToContract * 400;

                        AddConsequence( ConsequenceType.CreditCost, DoPredictionOnly, creditToSpend.ToString() );
                        AddConsequence( ConsequenceType.HireSecurity, DoPredictionOnly, this.RelatedNumber1.ToString() );
                        if ( !DoPredictionOnly )
                        {
                            World.Instance.Credit -= creditToSpend;
                            // The hired count is added to the player's contracted security.
                            World.Instance.PlayerContractedSecurity += this.RelatedNumber1;
                        }
                        break;
                    case ContractType.HireScientists_AtBlackMarket:
                    case ContractType.HireScientists_AtPlanet:
                        int numberToContractScientists = this.RelatedNumber1;
                        // Scientists cost 1000 credit each.
                        int creditToSpendScientists = numberToContractScientists * 1000;

                        AddConsequence( ConsequenceType.CreditCost, DoPredictionOnly, creditToSpendScientists.ToString() );
                        // The line also shows the months saved per scientist with one decimal.
                        AddConsequence( ConsequenceType.HireScientists, DoPredictionOnly, this.RelatedNumber1.ToString(), TechTypeData.GetMonthsSavedPerScientist().ToString( "0.#" ) );
                        if ( !DoPredictionOnly )
                        {
                            World.Instance.Credit -= creditToSpendScientists;
                            World.Instance.PlayerContractedScientists += this.RelatedNumber1;
                        }
                        break;
                    case ContractType.HireConstructionWorkers_AtBlackMarket:
                    case ContractType.HireConstructionWorkers_AtPlanet:
                        int numberToContractWorkers = this.RelatedNumber1;
                        // Construction workers cost 600 credit each.
                        int creditToSpendWorkers = numberToContractWorkers * 600;

                        AddConsequence( ConsequenceType.CreditCost, DoPredictionOnly, creditToSpendWorkers.ToString() );
                        // The line also shows the months saved per worker with one decimal.
                        AddConsequence( ConsequenceType.HireConstructionWorkers, DoPredictionOnly, this.RelatedNumber1.ToString(), NodeBuildingTypeData.GetMonthsSavedPerConstructionWorker().ToString( "0.#" ) );
                        if ( !DoPredictionOnly )
                        {
                            World.Instance.Credit -= creditToSpendWorkers;
                            World.Instance.PlayerContractedConstructionWorkers += this.RelatedNumber1;
                        }
                        break;
                    case ContractType.SellPrisoners:
                    case ContractType.Skylaxian_PrisonerExchange:
                    case ContractType.Skylaxian_ReleasePrisoners:
                        {
                            RaceType pilotRace = this.RelatedFirstRace;
                            // When no race is named, the prisoners sold are of the node owner's
                            // race.
                            if ( pilotRace == RaceType.None )
                                pilotRace = ParentNode.Owner.Type;
                            int numberToActuallySell = this.RelatedNumber1;
                            // Sales are capped at the number of pilots of that race actually held.
                            if ( numberToActuallySell > World.Instance.HomeFleet.CurrentlyHeldPilotsByRace[ pilotRace ] )
                                numberToActuallySell = World.Instance.HomeFleet.CurrentlyHeldPilotsByRace[ pilotRace ];

                            AddConsequence( ConsequenceType.GivePrisoner, DoPredictionOnly, pilotRace.GetData().Name, numberToActuallySell.ToString() );
                            if ( !DoPredictionOnly )
                                World.Instance.HomeFleet.CurrentlyHeldPilotsByRace[ pilotRace ] -= numberToActuallySell;

                            // Each of the three base types is paid out differently after the
                            // prisoners have been taken.
                            switch ( this.TypeData.BaseType )
                            {
                                case ContractType.SellPrisoners:
                                    // Selling pays 500 credit per pilot, for example 4 pilots give
                                    // 2000.
                                    int reward = numberToActuallySell * 500;
                                    AddConsequence( ConsequenceType.CreditReward, DoPredictionOnly, reward.ToString() );
                                    if ( !DoPredictionOnly )
                                        World.Instance.Credit += reward;
                                    // Living Skylaxian and Burlust races shift by 3
                                    // ActsOfCowardice influence, on previews too.
                                    World.Instance.DoForRacesMeeting( null, delegate ( RaceState State )
                                    {
                                        if ( !State.GetIsStillAlive( false ) ) return;
                                        if ( State.Type == RaceType.Skylaxian || State.Type == RaceType.Burlust )
                                            State.ShiftInfluence( InfluenceFactorType.ActsOfCowardice, 3, DoPredictionOnly );
                                    } );
                                    break;
                                case ContractType.Skylaxian_PrisonerExchange:
                                    // What a prisoner exchange pays depends on the contract's
                                    // first required race: proxies for Peltians, 10 leverage per
                                    // pilot for Burlusts, and 100 credit per pilot otherwise.
                                    switch ( TypeData.RequiresRace[ 0 ] )
                                    { 
                                        // Peltians receive the pilot count as voting proxies on
                                        // the parent node.
                                        case RaceType.Peltian:
                                            AddConsequence( ConsequenceType.PeltianVotingProxies, DoPredictionOnly, numberToActuallySell.ToString() );
                                            if ( !DoPredictionOnly )
                                                this.ParentNode.PeltianVotingProxies += numberToActuallySell;
                                            break;
                                        case RaceType.Burlust:
                                            // Burlusts receive 10 leverage per pilot on the
                                            // category warlord, for example 3 pilots give 30.
                                            int leverage = 10 * numberToActuallySell;
                                            ParentNode.GetWarlordForCategory( TypeData.Category ).ShiftLeverage( leverage, DoPredictionOnly );
                                            break;
                                        default:
                                            int reward2 = numberToActuallySell * 100;
                                            AddConsequence( ConsequenceType.CreditReward, DoPredictionOnly, reward2.ToString() );
                                            if ( !DoPredictionOnly )
                                                World.Instance.Credit += reward2;
                                            break;
                                    } break;
                                case ContractType.Skylaxian_ReleasePrisoners:
                                    // Releasing prisoners gives one third of an influence point
                                    // per pilot, for example 6 pilots give 2; releasing none gives
                                    // nothing.
                                    float propaganda = numberToActuallySell / 3f;
                                    if( propaganda > 0 )
                                        this.ParentNode.Owner.State.ShiftInfluence(InfluenceFactorType.ReturnedOurPilots, propaganda, DoPredictionOnly);
                                    break;
                            }

                        } break;
                    case ContractType.DropOffExpatriates:
                    case ContractType.DropOffResistanceFighters:
                        ConsequenceType consequenceType = ConsequenceType.None;
                        MinorityPopulationType transferredType = MinorityPopulationType.None;
                        // consequenceType and transferredType are always set here, since the outer
                        // case labels only allow these two base types.
                        switch ( TypeData.BaseType )
                        {
                            case ContractType.DropOffExpatriates:
                                consequenceType = ConsequenceType.DropOffExpatriates;
                                transferredType = MinorityPopulationType.Expatriate;
                                break;
                            case ContractType.DropOffResistanceFighters:
                                consequenceType = ConsequenceType.DropOffResistanceFighters;
                                transferredType = MinorityPopulationType.ResistanceFighter;
                                break;
                        }
                        if ( !DoPredictionOnly )
                        {
                            // The minority population goes up by one while 100 held pilots are
                            // removed, so one minority unit stands for 100 pilots.
                            int numMoved = 1;
                            // The line passes a fixed 100 in both modes.
                            AddConsequence( consequenceType, DoPredictionOnly, RelatedFirstRace.GetData().Name, 100.ToString() );
                            // The one minority unit is added to the race's chosen group on the
                            // parent node.
                            this.ParentNode.MinorityPopulation[ RelatedFirstRace ][ transferredType ] += numMoved;
                            // 100 held pilots of RelatedFirstRace are removed on a real win.
                            World.Instance.HomeFleet.CurrentlyHeldPilotsByRace[ RelatedFirstRace ] -= 100;
                        }
                        else
                        {
                            AddConsequence( consequenceType, DoPredictionOnly, RelatedFirstRace.GetData().Name, 100.ToString() );
                        }
                        break;
                    case ContractType.SmuggleInResistanceFighters:
                        if ( !DoPredictionOnly )
                        {
                            // The pirate base of RelatedFirstRace is removed before the fighters
                            // are counted.
                            World.Instance.RemovePirateBaseOfRace( this.RelatedFirstRace );

                            int predictionAmount = 10;
                            // In combat, the number of fighters smuggled in is the count of
                            // deliveries actually made; otherwise it falls back to 10.
                            if ( World.Instance.CurrentCombat != null )
                                predictionAmount = World.Instance.CurrentCombat.DeliveriesMade;
                            // The line names the race and the number of fighters that the parent
                            // node receives.
                            AddConsequence( ConsequenceType.SmuggleInResistanceFighters, DoPredictionOnly, RelatedFirstRace.GetData().Name, predictionAmount.ToString() );
                            // The fighters are added to RelatedFirstRace's resistance fighters on
                            // the parent node.
                            this.ParentNode.MinorityPopulation[ RelatedFirstRace ][ MinorityPopulationType.ResistanceFighter ] += predictionAmount;

                        }
                        else
                            AddConsequence( ConsequenceType.SmuggleInResistanceFighters, DoPredictionOnly, RelatedFirstRace.GetData().Name );
                        break;
                    case ContractType.RaidPlanetForTechnology:
                        // The raid only has an effect when the player lacks the tech and has its
                        // prerequisites; otherwise it adds no line and changes no influence.
                        if ( !World.Instance.PlayerTechs[ RelatedTechType ] && RelatedTechType.GetData().GetDoesPlayerHavePrerequisites() )
                        {
                            AddConsequence( ConsequenceType.RaidPlanetForTechnology, DoPredictionOnly, RelatedTechType.GetData().Name );
                            // The owner shifts by 20 StoleOurTechnology influence, on previews
                            // too.
                            ParentNode.Owner.State.ShiftInfluence( InfluenceFactorType.StoleOurTechnology, 20, DoPredictionOnly );
                            if ( !DoPredictionOnly )
                            {
                                World.Instance.PlayerTechs[ RelatedTechType ] = true;
                                RaceType.None.GetData().State.RecalculateHullAndShieldMultipliers( false );//need to recache just player race, for stuff like new buildings, etc
                            }
                            // An owner that is a federation member shifts by another 20 under the
                            // betrayal factor.
                            if ( ParentNode.Owner.State.CurrentAlliance == AllianceType.Federation )
                                ParentNode.Owner.State.ShiftInfluence( InfluenceFactorType.BetrayalFromWithinFederation_HostileActsAgainstUs, 20, DoPredictionOnly );

                            // Thieving influence uses 0.5 with the flag true, against 0.25 with
                            // false for convoy raids.
                            DoInfluenceFromThieving( this.ParentNode.Owner.Type, .5f, true, DoPredictionOnly );
                        }
                        break;
                    case ContractType.GiftTechnology:
                        int additionalCreditCost;
                        // The lookup returns the prerequisites the owner still lacks and writes an
                        // additional cost to the out value.
                        List<TechType> prereqs = RelatedTechType.GetData().GetAllPrereqsNeededBy( ParentNode.Owner.State, out additionalCreditCost );
                        // The count of prerequisites is subtracted from the additional cost
                        // returned by the lookup.
                        additionalCreditCost -= prereqs.Count;
                        // countGranted goes up for every listed prerequisite on previews as well,
                        // so the influence total is the same in both modes.
                        int countGranted = 0;
                        for ( int i = 0; i < prereqs.Count; i++ )
                        {
                            AddConsequence( ConsequenceType.GiftTechnology, DoPredictionOnly, prereqs[ i ].GetData().Name );
                            if ( !DoPredictionOnly )
                            {
                                // A notice is only logged for a prerequisite that the owner
                                // lacked.
                                if ( !ParentNode.Owner.State.ResearchedTechs[ prereqs[ i ] ] )
                                {
                                    MetaMapNode nearby = ParentNode.Owner.State.GetMostCompatibleOwnedPlanet();
                                    if ( nearby != null )
                                    {
                                        RaceAction notice = RaceAction.Create( ParentNode.Owner.State, RaceActionType.TechnologyGiftedFromPlayer );
                                        notice.RelatedTechType = prereqs[ i ];
                                        nearby.Owner.State.PassiveLogAction( notice );
                                    }
                                }
                                // Each prerequisite is unlocked on the owner in list order before
                                // the target tech.
                                ParentNode.Owner.State.UnlockTech( prereqs[ i ] );
                            }
                            countGranted++;
                        }
                        // The target tech is listed after all of its prerequisites.
                        AddConsequence( ConsequenceType.GiftTechnology, DoPredictionOnly, RelatedTechType.GetData().Name );
                        if ( !DoPredictionOnly )
                        {
                            if ( !ParentNode.Owner.State.ResearchedTechs[ RelatedTechType ] )
                            {
                                MetaMapNode nearby = ParentNode.Owner.State.GetMostCompatibleOwnedPlanet();
                                if ( nearby != null )
                                {
                                    RaceAction notice = RaceAction.Create( ParentNode.Owner.State, RaceActionType.TechnologyGiftedFromPlayer );
                                    notice.RelatedTechType = RelatedTechType;
                                    nearby.Owner.State.PassiveLogAction( notice );
                                }
                            }
                            ParentNode.Owner.State.UnlockTech( RelatedTechType );
                        }
                        countGranted++;
                        // Client influence is 6 for each tech granted, including the target tech,
                        // for example 2 prerequisites give 18.
                        InfluenceToGainWithClient = countGranted * 6;
                        break;
                    case ContractType.AssassinateHiveQueen:
                        // Assassinations hand off to the node's death logic; the hive queen case
                        // passes true.
                        ParentNode.DoHiveQueenDeathLogic( true, DoPredictionOnly );
                        break;
                    case ContractType.Burlust_AssassinatePrimeWarlord:
                        // All three warlord assassinations pass true and then false, false to the
                        // same death logic.
                        ParentNode.DoBurlustWarlordDeathLogic( ParentNode.GetPrimeBurlustWarlord(), true, false, false, DoPredictionOnly );
                        break;
                    case ContractType.Burlust_AssassinateFirstNonPrimeWarlord:
                        ParentNode.DoBurlustWarlordDeathLogic( ParentNode.GetFirstNonPrimeBurlustWarlord(), true, false, false, DoPredictionOnly );
                        break;
                    case ContractType.Burlust_AssassinateSecondNonPrimeWarlord:
                        ParentNode.DoBurlustWarlordDeathLogic( ParentNode.GetSecondNonPrimeBurlustWarlord(), true, false, false, DoPredictionOnly );
                        break;
                    case ContractType.AttackSkylaxianSenate:
                        if ( !DoPredictionOnly )
                        {
                            // The count of senators is drawn from NextInclus with 10 and 30.
                            int numberOfSenatorsToKill = Configuration.PermanentRandom.NextInclus( 10, 30 );
                            // The line reports the drawn count, even if fewer positions exist to
                            // remove.
                            AddConsequence( ConsequenceType.AttackSkylaxianSenate, DoPredictionOnly, numberOfSenatorsToKill.ToString() );
                            for ( int i = 0; i < numberOfSenatorsToKill; i++ )
                            {
                                // Senators are removed at random until the count is reached or
                                // none are left.
                                if ( ParentNode.Owner.State.PolitcalPowerBlockPositions.Count <= 0 )
                                    break; //no point in continuing

                                ParentNode.Owner.State.PolitcalPowerBlockPositions.RemoveAt( Configuration.PermanentRandom.Next( 0, ParentNode.Owner.State.PolitcalPowerBlockPositions.Count ) ); //blow away some of the politicians
                            }
                            // Political changes are checked once, after all removals, with -1 as
                            // in the senate recall case.
                            ParentNode.Owner.State.CheckForPoliticalChanges( -1 );
                            // Next(0, 3) gives 0 one time in three, so the speaker, when there is
                            // one, is killed on roughly a third of real wins and a new one is then
                            // elected.
                            if ( World.Instance.SkylaxianSpeakerForTheSenate != null && Configuration.PermanentRandom.Next( 0, 3 ) == 0 )
                            {
                                AddConsequence( ConsequenceType.AttackSkylaxianSenate_Speaker, DoPredictionOnly, World.Instance.SkylaxianSpeakerForTheSenate.Name );
                                World.Instance.SkylaxianSpeakerForTheSenate.EnsureIsDead();
                                World.Instance.ElectNewSkylaxianSpeaker();
                            }
                        }
                        else
                        {
                            AddConsequence( ConsequenceType.AttackSkylaxianSenate, DoPredictionOnly );
                            // The preview lists the speaker line whenever a speaker exists,
                            // without the one-in-three roll.
                            if ( World.Instance.SkylaxianSpeakerForTheSenate != null )
                                AddConsequence( ConsequenceType.AttackSkylaxianSenate_Speaker, DoPredictionOnly, World.Instance.SkylaxianSpeakerForTheSenate.Name );
                        }

                        // Living Burlusts that dislike the owner gain 38 TerrorizedOurEnemies
                        // influence.
                        if ( RaceType.Burlust.GetData().State.GetIsStillAlive( true ) &&
                            RaceType.Burlust.GetData().State.GetAttitude( ParentNode.Owner.Type ) < 0 ) //only if the Burlust actually hate them
                            RaceType.Burlust.GetData().State.ShiftInfluence( InfluenceFactorType.TerrorizedOurEnemies, 38, DoPredictionOnly );
                        break;
                    case ContractType.AttackAndorParliament:
                        if ( !DoPredictionOnly )
                        {
                            // The number of parliament members killed is drawn from NextInclus
                            // with 60 and 350.
                            int numberOfSenatorsToKill = Configuration.PermanentRandom.NextInclus( 60, 350 );
                            AddConsequence( ConsequenceType.AttackAndorParliament, DoPredictionOnly, numberOfSenatorsToKill.ToString() );
                            // Members are killed one at a time through
                            // KillRandomAndorParliamentMember.
                            for ( int i = 0; i < numberOfSenatorsToKill; i++ )
                                World.Instance.KillRandomAndorParliamentMember();

                            // count is read before the loop, so it bounds the loop even as
                            // speakers are removed and added.
                            int count = World.Instance.AndorPartySpeakers.Count;
                            for ( int i = 0; i < count; i++ )
                            {
                                // Each party speaker has a 15% chance of dying and is replaced by
                                // a new speaker for the same party.
                                if ( Configuration.PermanentRandom.Next( 0, 100 ) >= 15 )
                                    continue;
                                Alien Speaker = World.Instance.AndorPartySpeakers[ i ];
                                // The party name is looked up with the key prefix and the party
                                // the speaker represented.
                                AddConsequence( ConsequenceType.AttackAndorParliament_PartyLeader, DoPredictionOnly, Speaker.Name, Language.Current.GetValue("AndorPartyType_" + Speaker.AndorIsSpeakerFor) );
                                Speaker.EnsureIsDead();
                                World.Instance.AndorPartySpeakers.RemoveAt( i );
                                // Stepping the index back after RemoveAt keeps the next speaker
                                // from being skipped. The replacement is appended at the end and
                                // its index lies at or beyond the loop's fixed count, so it is
                                // never rolled.
                                i -= 1;

                                //put a new one in to take their place
                                Alien newParty = Alien.CreateNewOnServerOnly( RaceType.Andor, World.Instance.FindMetaMapNodeByID( Speaker.ParentNodeID ) );
                                // The replacement takes over the dead speaker's party and is
                                // created at the dead speaker's node.
                                newParty.AndorIsSpeakerFor = Speaker.AndorIsSpeakerFor;
                                World.Instance.AndorPartySpeakers.Add( newParty );
                            }

                            // The ruling party is checked once after every death and replacement.
                            World.Instance.CheckForAndorRulingPartyChange();
                        }
                        else
                        {
                            // The preview lists both lines with no names or counts.
                            AddConsequence( ConsequenceType.AttackAndorParliament, DoPredictionOnly );
                            AddConsequence( ConsequenceType.AttackAndorParliament_PartyLeader, DoPredictionOnly );
                        }
                        
                        // Living Burlusts that dislike the owner gain 58 here.
                        if ( RaceType.Burlust.GetData().State.GetIsStillAlive( true ) &&
                            RaceType.Burlust.GetData().State.GetAttitude( ParentNode.Owner.Type ) < 0 ) //only if the Burlust actually hate them
                            RaceType.Burlust.GetData().State.ShiftInfluence( InfluenceFactorType.TerrorizedOurEnemies, 58, DoPredictionOnly );
                        break;
                    case ContractType.AssassinateBoarineRegent:
                        // Installing the new regent only happens on a real resolution, after the
                        // death logic has run.
                        ParentNode.DoBoarineRegentDeathLogic( true, DoPredictionOnly );
                        if ( !DoPredictionOnly )
                            ParentNode.DoBoarineRegentInstallationLogic();

                        // bestTargetSoFar ends up as the weakest living race, by
                        // IsWeakerForceStrength, among those attacking the owner.
                        RaceState bestTargetSoFar = null;
                        World.Instance.DoForRacesMeeting( null, delegate ( RaceState State )
                        {
                            if ( !State.GetIsStillAlive( false ) ) return;

                            if ( State.GetIsAttacking( ParentNode.Owner.State ) )
                                if ( bestTargetSoFar == null || State.TypeData.IsWeakerForceStrength( bestTargetSoFar.TypeData ) )
                                    bestTargetSoFar = State;
                        } );

                        if ( bestTargetSoFar != null )
                        { //if they're attacking the boarines, target their attention
                            // The owner is turned against that race, with a line in both modes and
                            // a new action only on a real win.
                            AddConsequence( ConsequenceType.AttackAnotherRace, DoPredictionOnly, ParentNode.Owner.Name, bestTargetSoFar.TypeData.Name );

                            if ( !DoPredictionOnly )
                            {
                                RaceAction attackAction = RaceAction.Create( ParentNode.Owner.State, RaceActionType.Attack_BoarineBacklashAfterAssassination );
                                ParentNode.Owner.State.TryToAddNewAction( attackAction, bestTargetSoFar.TypeData.Type );
                            }
                        }
                        // Living Burlusts that dislike the owner gain 34 here.
                        if ( RaceType.Burlust.GetData().State.GetIsStillAlive( true ) &&
                            RaceType.Burlust.GetData().State.GetAttitude( ParentNode.Owner.Type ) < 0 ) //only if the Burlust actually hate them
                            RaceType.Burlust.GetData().State.ShiftInfluence( InfluenceFactorType.TerrorizedOurEnemies, 34, DoPredictionOnly );
                        break;
                    case ContractType.AssassinateEvuckCouncilMember:
                        // The council assassination is handled entirely by the world, with the
                        // prediction flag passed on.
                        World.Instance.DoEvuckCouncilMemberAssassinationLogic( DoPredictionOnly );
                        break;
                    case ContractType.Evuck_BuyBlackmailAgainstBurlusts:
                        if ( !DoPredictionOnly )
                        {
                            int random = Configuration.PermanentRandom.Next( 0, 100 );
                            EvidenceType type;
                            // The roll is in 0..99 and the thresholds are inclusive, so the
                            // chances are 11%, 20%, 25% and 44%.
                            if ( random <= 10 )
                                type = EvidenceType.WidespreadConspiracy;
                            else if ( random <= 30 )
                                type = EvidenceType.EvidenceOfBetrayal;
                            else if ( random <= 55 )
                                type = EvidenceType.MurderCoverup;
                            else
                                type = EvidenceType.MateBetrayal;

                            AddConsequence( ConsequenceType.BuyBlackmailAgainstBurlusts, DoPredictionOnly, type.GetData().Name );
                            // One evidence item of the rolled type is added, and a popup shows its
                            // name and description.
                            World.Instance.PlayerEvidenceItems[ type ]++;
                            Popup.Instance.Show( type.GetData().Name, type.GetData().Description, false, OptOutType.None );
                        }
                        else
                            AddConsequence( ConsequenceType.BuyBlackmailAgainstBurlusts, DoPredictionOnly );
                        break;
                    case ContractType.Burlust_BuyGossip:
                        if ( !DoPredictionOnly )
                        {
                            int random = Configuration.PermanentRandom.Next( 0, 100 );
                            EvidenceType type;
                            // With inclusive thresholds on a 0..99 roll the chances are 6%, 15%,
                            // 20%, 40% and 19%.
                            if ( random <= 5 )
                                type = EvidenceType.WidespreadConspiracy;
                            else if ( random <= 20 )
                                type = EvidenceType.EvidenceOfBetrayal;
                            else if ( random <= 40 )
                                type = EvidenceType.MurderCoverup;
                            else if ( random <= 80 )
                                type = EvidenceType.MateBetrayal;
                            else
                                type = EvidenceType.MinorGossip;

                            // The gossip roll adds one item and shows a popup in the same way.
                            AddConsequence( ConsequenceType.BuyBlackmailAgainstBurlusts, DoPredictionOnly, type.GetData().Name );
                            World.Instance.PlayerEvidenceItems[ type ]++;
                            Popup.Instance.Show( type.GetData().Name, type.GetData().Description, false, OptOutType.None );
                        }
                        else
                            AddConsequence( ConsequenceType.BuyBlackmailAgainstBurlusts, DoPredictionOnly );
                        break;
                    case ContractType.Burlust_HireBurlustSpies:
                        if ( !DoPredictionOnly )
                        {
                            int random = Configuration.PermanentRandom.Next( 0, 100 );
                            EvidenceType type;
                            // With inclusive thresholds on a 0..99 roll the chances are 26%, 25%,
                            // 25% and 24%.
                            if ( random <= 25 )
                                type = EvidenceType.WidespreadConspiracy;
                            else if ( random <= 50 )
                                type = EvidenceType.EvidenceOfBetrayal;
                            else if ( random <= 75 )
                                type = EvidenceType.MurderCoverup;
                            else
                                type = EvidenceType.MateBetrayal;

                            // The spies roll adds one item and shows a popup in the same way.
                            AddConsequence( ConsequenceType.BuyBlackmailAgainstBurlusts, DoPredictionOnly, type.GetData().Name );
                            World.Instance.PlayerEvidenceItems[ type ]++;
                            Popup.Instance.Show( type.GetData().Name, type.GetData().Description, false, OptOutType.None );

                            // With a spacefaring owner there is a further 10% chance, rolls 0 to
                            // 9, that an assassin fleet appears at the parent node's location.
                            if ( ParentNode.Owner.State.IsSpacefaring &&
                                Configuration.PermanentRandom.Next( 0, 100 ) < 10 )
                            {
                                AddConsequence( ConsequenceType.HireBurlustSpies, DoPredictionOnly );

                                MetaMapNode node = MetaMapNode.CreateNewOnServerOnly( MetaMapNodeType.AssassinFleet, this.ParentNode.Location, this.ParentNode.Owner );
                                // The new fleet is filled through PopulateAsPirateEsqueFleet with
                                // 1 and 10.
                                node.PopulateAsPirateEsqueFleet( 1, 10 );
                            }
                        }
                        else
                        {
                            AddConsequence( ConsequenceType.BuyBlackmailAgainstBurlusts, DoPredictionOnly );
                            AddConsequence( ConsequenceType.HireBurlustSpies, DoPredictionOnly );
                        }
                        break;
                    case ContractType.Thoraxian_PrioritizeProductionOfWorkers:
                        AddConsequence( ConsequenceType.PrioritizeProductionOfWorkers, DoPredictionOnly );
                        if ( !DoPredictionOnly )
                            ParentNode.BirthRateDoubledForXMonths = 30;
                        break;
                    case ContractType.Thoraxian_RecallRaidShips:
                        AddConsequence( ConsequenceType.RecallRaidShips, DoPredictionOnly );
                        if( !DoPredictionOnly )
                            ParentNode.Owner.State.SuppressRaidBehaviorForXMonths = 80;
                        break;
                    case ContractType.RaidPirateConvoyForLootWithHelp:
                    case ContractType.ActualFight_RaidPirateConvoyForLootWithHelp:
                        if( !DoPredictionOnly )
                        {
                            // A real raid uses up one convoy signal, clamped at zero, and always
                            // grants a bribe item.
                            World.Instance.RemainingPirateConvoySignals--;
                            if ( World.Instance.RemainingPirateConvoySignals < 0 )
                                World.Instance.RemainingPirateConvoySignals = 0;
                            BribeType foundBribeItem = World.Instance.GrantBribeItem();
                            // The bribe item granted is named in the line.
                            AddConsequence( ConsequenceType.RaidPirateConvoyForLootWithHelp, DoPredictionOnly, foundBribeItem.GetData().Name );
                        }
                        else
                        {
                            // The preview passes 100, while the AFA cases below pass 30.
                            AddConsequence( ConsequenceType.PirateConvoyRandomlyStoles, DoPredictionOnly, 100.ToString() );
                        }
                        break;
                    case ContractType.DefendYourselfFromAFAFleet:
                    case ContractType.AttackAFAOnFederationPlanet:
                    case ContractType.AttackAFAOnNonFederationPlanet:
                    case ContractType.DefendYourselfFromAssassinFleet:
                    case ContractType.ActualFight_AttackAFA:
                        if ( !DoPredictionOnly )
                        {
                            // There is a 30% chance of a bribe item, which matches the 30 shown in
                            // the preview.
                            if ( Configuration.PermanentRandom.Next( 0, 100 ) < 30 )
                            {
                                // The item is granted and named in the same way as in the convoy
                                // raid.
                                BribeType foundBribeItem = World.Instance.GrantBribeItem();
                                AddConsequence( ConsequenceType.RaidPirateConvoyForLootWithHelp, DoPredictionOnly, foundBribeItem.GetData().Name );
                            }
                        }
                        else
                        {
                            AddConsequence( ConsequenceType.PirateConvoyRandomlyStoles, DoPredictionOnly, 30.ToString() );
                        }

                        switch ( this.TypeData.BaseType )
                        {
                            case ContractType.AttackAFAOnFederationPlanet:
                            case ContractType.AttackAFAOnNonFederationPlanet:
                            case ContractType.ActualFight_AttackAFA:
                                // Only the attack variants shift the owner's influence by 2, with
                                // the factor chosen by whether the owner is in the federation.
                                if ( ParentNode.Owner.State.CurrentAlliance == AllianceType.Federation )
                                {
                                    ParentNode.Owner.State.ShiftInfluence( InfluenceFactorType.HelpingUsCleanUpAntiFederationScum, 2, DoPredictionOnly );
                                }
                                else
                                {
                                    ParentNode.Owner.State.ShiftInfluence( InfluenceFactorType.AttackedOurAntiFederationPopulace, 2, DoPredictionOnly );
                                }
                                break;
                        }
                        break;
                    case ContractType.SubvertRelationsBetweenRaces:
                        // Subverting shifts both races' attitudes towards each other by 25 as
                        // negative rumours.
                        RelatedFirstRace.GetData().State.ShiftAttitude( RelatedSecondRace, AttitudeFactorType.HeardRumorsNegative, 25, DoPredictionOnly );
                        RelatedSecondRace.GetData().State.ShiftAttitude( RelatedFirstRace, AttitudeFactorType.HeardRumorsNegative, 25, DoPredictionOnly );
                        break;
                    case ContractType.EncourageRelationsBetweenRaces:
                        // Encouraging shifts both directions by 14 as positive rumours.
                        RelatedFirstRace.GetData().State.ShiftAttitude( RelatedSecondRace, AttitudeFactorType.HeardRumorsPositive, 14, DoPredictionOnly );
                        RelatedSecondRace.GetData().State.ShiftAttitude( RelatedFirstRace, AttitudeFactorType.HeardRumorsPositive, 14, DoPredictionOnly );
                        break;
                    case ContractType.DumpToxicWasteOnPlanet:
                        // A missing related planet ends the case with no effect.
                        MetaMapNode dumpPlanet = World.Instance.FindMetaMapNodeByID( this.RelatedNodeID );
                        if ( dumpPlanet != null )
                        {
                            // Dumping lowers the target's environmental bar by 150 and shifts its
                            // owner's attitude towards the node owner by 75.
                            dumpPlanet.ShiftRCIValue( RCIBarType.Environmental, -150, DoPredictionOnly );
                            dumpPlanet.Owner.State.ShiftAttitude( ParentNode.Owner.Type, AttitudeFactorType.ActsOfTerrorism, 75, DoPredictionOnly );
                            // Horrible-decision influence is applied against the target's owner at
                            // 50; undermining uses 10.
                            this.DoInfluenceFromHorribleDecisions( dumpPlanet.Owner.Type, 50, DoPredictionOnly );
                        }
                        break;
                    case ContractType.UndermineRivalEconomy:
                        MetaMapNode undermine = World.Instance.FindMetaMapNodeByID( this.RelatedNodeID );
                        if ( undermine != null )
                        {
                            // Undermining lowers the economic bar by 150 with the same attitude
                            // shift of 75.
                            undermine.ShiftRCIValue( RCIBarType.Economic, -150, DoPredictionOnly );
                            undermine.Owner.State.ShiftAttitude( ParentNode.Owner.Type, AttitudeFactorType.ActsOfTerrorism, 75, DoPredictionOnly );
                            this.DoInfluenceFromHorribleDecisions( undermine.Owner.Type, 10, DoPredictionOnly );
                        }
                        break;
                    case ContractType.UseSpyProbesToEcologicallyDamagePlanet:
                    case ContractType.UseSpyProbesToUnderminePlanetEconomy:
                    case ContractType.UseSpyProbesToCausePlanetaryUnrest:
                    case ContractType.UseSpyProbesToPoisonPopulation:
                    case ContractType.UseSpyProbesToDisruptShipbuilding:
                        MetaMapNode probePlanet = World.Instance.FindMetaMapNodeByID( this.RelatedNodeID );
                        if ( probePlanet != null )
                        {
                            //Detection-related changes
                            int detectionNumber = probePlanet.SpyProbesByRace[ ClientRace ] + 1; //A little tweak, so that it's never 0, even with only 1 probe
                            // The chances line shows the raw probe count, without the added one.
                            AddConsequence( ConsequenceType.GotSpyProbeChances, DoPredictionOnly, probePlanet.SpyProbesByRace[ ClientRace ].ToString("#,##0") );

                            switch ( this.TypeData.BaseType )
                            {
                                case ContractType.UseSpyProbesToEcologicallyDamagePlanet:
                                    // For example, 3 probes give a detectionNumber of 4, so the
                                    // bar shifts by -40 and the attitude by 20.
                                    probePlanet.ShiftRCIValue( RCIBarType.Environmental, -( detectionNumber * 10 ), DoPredictionOnly );
                                    probePlanet.Owner.State.ShiftAttitude( ParentNode.Owner.Type, AttitudeFactorType.ActsOfTerrorism, detectionNumber * 5, DoPredictionOnly );
                                    this.DoInfluenceFromHorribleDecisions( probePlanet.Owner.Type, detectionNumber, DoPredictionOnly );
                                    break;
                                case ContractType.UseSpyProbesToUnderminePlanetEconomy:
                                    probePlanet.ShiftRCIValue( RCIBarType.Economic, -( detectionNumber * 10 ), DoPredictionOnly );
                                    probePlanet.Owner.State.ShiftAttitude( ParentNode.Owner.Type, AttitudeFactorType.ActsOfTerrorism, detectionNumber * 5, DoPredictionOnly );
                                    this.DoInfluenceFromHorribleDecisions( probePlanet.Owner.Type, detectionNumber, DoPredictionOnly );
                                    break;
                                case ContractType.UseSpyProbesToCausePlanetaryUnrest:
                                    probePlanet.ShiftRCIValue( RCIBarType.PublicOrder, -( detectionNumber * 10 ), DoPredictionOnly );
                                    probePlanet.Owner.State.ShiftAttitude( ParentNode.Owner.Type, AttitudeFactorType.ActsOfTerrorism, detectionNumber * 5, DoPredictionOnly );
                                    this.DoInfluenceFromHorribleDecisions( probePlanet.Owner.Type, detectionNumber, DoPredictionOnly );
                                    break;
                                case ContractType.UseSpyProbesToPoisonPopulation:
                                    probePlanet.ShiftRCIValue( RCIBarType.Medical, -( detectionNumber * 10 ), DoPredictionOnly );
                                    probePlanet.Owner.State.ShiftAttitude( ParentNode.Owner.Type, AttitudeFactorType.ActsOfTerrorism, detectionNumber * 5, DoPredictionOnly );
                                    this.DoInfluenceFromHorribleDecisions( probePlanet.Owner.Type, detectionNumber, DoPredictionOnly );
                                    break;
                                case ContractType.UseSpyProbesToDisruptShipbuilding:
                                    // Disrupting halts ship construction for detectionNumber × 2,
                                    // for example 8 with 3 probes.
                                    AddConsequence( ConsequenceType.HaltedShipConstruction, DoPredictionOnly, probePlanet.Owner.Name, probePlanet.IndividualName, ( detectionNumber * 2 ).ToString() );
                                    
                                    if( !DoPredictionOnly )
                                        probePlanet.HasHaltedShipConstructionRateForXMonths += detectionNumber*2;

                                    this.DoInfluenceFromHorribleDecisions( probePlanet.Owner.Type, detectionNumber*2, DoPredictionOnly );
                                    break;
                            }
                        }
                        break;
                    case ContractType.LaunchPlanetcrackerAtPlanet:
                        // The planetcracker case stops at once when there is no parent node.
                        if ( ParentNode == null )
                            break;
                        // A missing target planet adds no line and no anger.
                        MetaMapNode destroyPlanet = World.Instance.FindMetaMapNodeByID( this.RelatedNodeID );
                        if ( destroyPlanet != null )
                        {
                            if ( !DoPredictionOnly )
                            {
                                MetaMapNode selfForLambdaUsage = ParentNode;
                                MetaMapNode cracker = MetaMapNode.CreateNewOnServerOnly( MetaMapNodeType.PlanetCracker, selfForLambdaUsage.Location, selfForLambdaUsage.Owner );
                                // When creation returns null, the case ends before a moon is spent
                                // or any line is added.
                                if ( cracker == null )
                                    break;
                                // The new planetcracker node is sent towards the target planet.
                                cracker.SetDestination( destroyPlanet );
                                // The moon is taken from the stockpile before the message is
                                // built, so a real resolution reports one less than a preview
                                // would.
                                ParentNode.Stockpile[ StockpileItemType.UncolonizedMoons ] -= 1;
                            }
                            Contract.AddConsequence( ConsequenceType.LaunchPlanetcrackerAtPlanet, DoPredictionOnly, (ParentNode.Stockpile[ StockpileItemType.UncolonizedMoons] - 1).ToString() );

                            // The target's owner shifts attitude by 200 and brutality influence is
                            // applied at 100, on previews too.
                            destroyPlanet.Owner.State.ShiftAttitude( ParentNode.Owner.Type, AttitudeFactorType.ActsOfTerrorism, 200, DoPredictionOnly );
                            this.DoInfluenceFromExtremeBrutality( destroyPlanet.Owner.Type, 100, DoPredictionOnly );
                        }
                        break;
                    case ContractType.MakeImpassionedSpeechForParty:
                        if ( !DoPredictionOnly )
                        {
                            // Next has an exclusive upper bound, so between 5 and 14 members are
                            // reassigned.
                            int numberOfReassignments = Configuration.PermanentRandom.Next( 5, 15 );
                            // The candidate list is reused and cleared each round.
                            List<AndorPartyType> possibleTargets = new List<AndorPartyType>();
                            int actualAmountReassigned = 0;
                            for ( int i = 0; i < numberOfReassignments; i++ )
                            {
                                possibleTargets.Clear();
                                // Sources are rebuilt each round from Roboticists up to Length, so
                                // a party that has dropped to 20 stops being a source.
                                for ( AndorPartyType type = AndorPartyType.Roboticists; type < AndorPartyType.Length; type++ )
                                {
                                    // Parties with 20 or fewer members are never drawn from.
                                    if ( World.Instance.AndorParliament[ type ] <= 20 ) continue; //can't go below 20, to avoid parties getting reduced to 0
                                    if ( type == this.RelatedAndorParty ) continue; //you can't switch to the same party

                                    possibleTargets.Add( type );
                                }
                                // When no party other than the favoured one has more than 20
                                // members, the loop stops early and fewer are moved.
                                if ( possibleTargets.Count <= 0 )
                                    break;

                                actualAmountReassigned++;

                                // One member moves from a random source party to
                                // RelatedAndorParty.
                                World.Instance.AndorParliament[ possibleTargets[ Configuration.PermanentRandom.Next( 0, possibleTargets.Count ) ] ]--;
                                World.Instance.AndorParliament[ RelatedAndorParty ]++;
                            }
                            // The line reports the number actually moved and the favoured party's
                            // new size.
                            AddConsequence( ConsequenceType.RhetoricalWinAndorParty, DoPredictionOnly, Language.Current.GetValue( "AndorPartyType_" + RelatedAndorParty ), actualAmountReassigned.ToString(), World.Instance.AndorParliament[ RelatedAndorParty ].ToString() );
                        }
                        else
                        {
                            // The preview shows a fixed 15 and the party's current size.
                            AddConsequence( ConsequenceType.RhetoricalWinAndorParty, DoPredictionOnly, Language.Current.GetValue( "AndorPartyType_" + RelatedAndorParty ), 15.ToString(), World.Instance.AndorParliament[ RelatedAndorParty ].ToString() );
                        }
                        break;
                    case ContractType.MakeConvincingArgumentsAgainstParty:
                        if ( !DoPredictionOnly )
                        {
                            int numberOfReassignments = Configuration.PermanentRandom.Next( 5, 15 );
                            List<AndorPartyType> possibleTargets = new List<AndorPartyType>();
                            int actualAmountTaken = 0;
                            for ( int i = 0; i < numberOfReassignments; i++ )
                            {
                                // The target party always keeps at least one member.
                                if ( World.Instance.AndorParliament[ RelatedAndorParty ] <= 1 ) break; //can't go below 1, to avoid parties getting reduced to 0

                                possibleTargets.Clear();
                                for ( AndorPartyType type = AndorPartyType.Roboticists; type < AndorPartyType.Length; type++ )
                                {
                                    // Only parties with at least one member can receive members,
                                    // so an empty party never regains one here.
                                    if ( World.Instance.AndorParliament[ type ] <= 0 ) continue;
                                    if ( type == this.RelatedAndorParty ) continue; //you can't switch to the same party

                                    possibleTargets.Add( type );
                                }
                                if ( possibleTargets.Count <= 0 )
                                    break;

                                actualAmountTaken++;

                                // One member leaves RelatedAndorParty for a random receiving
                                // party.
                                World.Instance.AndorParliament[ RelatedAndorParty ]--;
                                World.Instance.AndorParliament[ possibleTargets[ Configuration.PermanentRandom.Next( 0, possibleTargets.Count ) ] ]++;
                            }
                            // The line reports the number actually taken and the party's remaining
                            // size.
                            AddConsequence( ConsequenceType.ConvinceAndorPartyMembersReassigned, DoPredictionOnly, Language.Current.GetValue( "AndorPartyType_" + RelatedAndorParty ), actualAmountTaken.ToString(), World.Instance.AndorParliament[ RelatedAndorParty ].ToString() );
                        }
                        else
                        {
                            // The preview expects every member but one to leave, capped at 15.
                            int expectedAmountTaken = World.Instance.AndorParliament[ RelatedAndorParty ] - 1;
                            if ( expectedAmountTaken > 15 ) expectedAmountTaken = 15;
                            AddConsequence( ConsequenceType.ConvinceAndorPartyMembersReassigned, DoPredictionOnly, Language.Current.GetValue( "AndorPartyType_" + RelatedAndorParty ), expectedAmountTaken.ToString(), World.Instance.AndorParliament[ RelatedAndorParty ].ToString() );
                        }
                        break;
                    case ContractType.IndustrializeAllRobots:
                    case ContractType.HelpAcutiansSolveCrime:
                        //get all andor planets
                        RCIBarType targetBarType = RCIBarType.None;
                        // The base type picks the bar: economic for industrializing, public order
                        // for crime.
                        switch ( this.TypeData.BaseType )
                        {
                            case ContractType.IndustrializeAllRobots:
                                targetBarType = RCIBarType.Economic; break;
                            case ContractType.HelpAcutiansSolveCrime:
                                targetBarType = RCIBarType.PublicOrder; break;
                        }

                        // Planets are collected into a list first and changed afterwards, outside
                        // the DoForPlanets callback.
                        List<MetaMapNode> nodes = new List<MetaMapNode>();
                        World.Instance.DoForPlanets( delegate ( MetaMapNode Node )
                    {
                        if ( Node.Owner.Type != RaceType.Andor ) return;
                        nodes.Add( Node );
                    } );

                        for ( int i = 0; i < nodes.Count; i++ )
                        {
                            // Each Andor planet has its trend raised and foreign-aid attitude
                            // applied at 1.
                            nodes[ i ].ImmediatelyChangeRCITrend( targetBarType, true, DoPredictionOnly );
                            DoAttitudeForAndorStyleForeignAid( nodes[ i ].Owner.Type, 1f, DoPredictionOnly );
                        }
                        break;
                    case ContractType.AccelerateMechanizedWarshipMobilization:
                        List<MetaMapNode> nodes2 = new List<MetaMapNode>();
                        World.Instance.DoForPlanets( delegate ( MetaMapNode Node )
                    {
                        if ( Node.Owner.Type != RaceType.Andor ) return;
                        nodes2.Add( Node );
                    } );

                        for ( int i = 0; i < nodes2.Count; i++ )
                        {
                            AddConsequence( ConsequenceType.AccelerateWarshipMobilization, DoPredictionOnly, nodes2[ i ].Owner.Name, nodes2[ i ].IndividualName );
                            if ( !DoPredictionOnly )
                                nodes2[ i ].HasDoubledShipConstructionRateForXMonths = 30;

                            DoAttitudeForAndorStyleForeignAid( nodes2[ i ].Owner.Type, 1f, DoPredictionOnly );
                        }
                        break;
                    case ContractType.InvestInMechanizedInfrastructure:
                        List<MetaMapNode> nodes3 = new List<MetaMapNode>();
                        World.Instance.DoForPlanets( delegate ( MetaMapNode Node )
                    {
                        if ( Node.Owner.Type != RaceType.Andor ) return;
                        nodes3.Add( Node );
                    } );

                        for ( int i = 0; i < nodes3.Count; i++ )
                        {
                            if ( !DoPredictionOnly )
                            {
                                // Unlike the Skylaxian project, this one starts on every Andor
                                // planet without checking whether a project is already running.
                                nodes3[ i ].ExtraConstructionProjectType = nodes3[ i ].GetRandomBuildableBuilding( true, false );

                                Contract.AddConsequence( ConsequenceType.InvestInInfrastructure, DoPredictionOnly, nodes3[ i ].IndividualName, nodes3[ i ].ExtraConstructionProjectType.GetData().Name );

                                if ( nodes3[ i ].ExtraConstructionProjectType != NodeBuildingType.None )
                                {
                                    // Dividing by 0.05 makes the project take twenty times the AI
                                    // build time.
                                    nodes3[ i ].ExtraConstructionProjectMonthsRemaining = nodes3[ i ].ExtraConstructionProjectType.GetData().MonthsToBuild_AI / 0.05f;
                                    nodes3[ i ].ExtraConstructionProjectTotalMonthsRequired = nodes3[ i ].ExtraConstructionProjectMonthsRemaining;
                                }
                            }
                            else
                            {
                                Contract.AddConsequence( ConsequenceType.InvestInInfrastructure, DoPredictionOnly, nodes3[ i ].IndividualName ); //No building name for this because it varies from game to game
                            }

                            DoAttitudeForAndorStyleForeignAid( nodes3[ i ].Owner.Type, 1f, DoPredictionOnly );
                        }
                        break;
                    case ContractType.HelpAcutianWarEffort:
                        for ( int i = 0; i < World.Instance.Races.Count; i++ )
                        {
                            RaceState otherRace = World.Instance.Races[ i ];
                            // Races failing the HelpAcutianWarEffort target check are skipped.
                            if ( !ContractTypeData.Helper_GetIsValidTargetForHelpAcutianWarEffort( otherRace ) )
                                continue;

                            AddConsequence( ConsequenceType.AttackAnotherRace, DoPredictionOnly, ParentNode.Owner.Name, otherRace.TypeData.Name );
                            // On a real win the owner declares war using the Attack_HydralRequest
                            // action type.
                            if ( !DoPredictionOnly )
                                ParentNode.Owner.State.DeclareWarOn( otherRace, RaceActionType.Attack_HydralRequest );

                            // Foreign-aid attitude is applied at 2 for each target.
                            DoAttitudeForAndorStyleForeignAid( otherRace.TypeData.Type, 2f, DoPredictionOnly );
                        }
                        break;
                    case ContractType.SendEnvironmentalAid:
                    case ContractType.SendEconomicAid:
                    case ContractType.SendMedicalAid:
                    case ContractType.SendPeacekeepers:
                        List<MetaMapNode> nodes4 = new List<MetaMapNode>();
                        RCIBarType targetBarType4 = RCIBarType.None;
                        // Each aid type maps to one of the four RCI bars.
                        switch ( this.TypeData.BaseType )
                        {
                            case ContractType.SendEnvironmentalAid:
                                targetBarType4 = RCIBarType.Environmental; break;
                            case ContractType.SendEconomicAid:
                                targetBarType4 = RCIBarType.Economic; break;
                            case ContractType.SendMedicalAid:
                                targetBarType4 = RCIBarType.Medical; break;
                            case ContractType.SendPeacekeepers:
                                targetBarType4 = RCIBarType.PublicOrder; break;
                        }
                        RelatedFirstRace.GetData().State.DoForPlanets( delegate ( MetaMapNode Node )
                    {
                        nodes4.Add( Node );
                    } );

                        for ( int i = 0; i < nodes4.Count; i++ )
                        {
                            // Every planet of RelatedFirstRace gets that trend raised, with aid
                            // attitude at 1.
                            nodes4[ i ].ImmediatelyChangeRCITrend( targetBarType4, true, DoPredictionOnly );
                            DoAttitudeForAndorStyleForeignAid( nodes4[ i ].Owner.Type, 1f, DoPredictionOnly );
                        }
                        break;
                    case ContractType.SendWarshipEngineers:
                        List<MetaMapNode> nodes5 = new List<MetaMapNode>();
                        RelatedFirstRace.GetData().State.DoForPlanets( delegate ( MetaMapNode Node )
                    {
                        nodes5.Add( Node );
                    } );

                        for ( int i = 0; i < nodes5.Count; i++ )
                        {
                            AddConsequence( ConsequenceType.AccelerateWarshipMobilization, DoPredictionOnly, nodes5[ i ].Owner.Name, nodes5[ i ].IndividualName );
                            if ( !DoPredictionOnly )
                                nodes5[ i ].HasDoubledShipConstructionRateForXMonths += 30;

                            DoAttitudeForAndorStyleForeignAid( nodes5[ i ].Owner.Type, 1.4f, DoPredictionOnly );
                        }
                        break;
                    case ContractType.BoostTradeFleetsBetweenPlanets:
                        MetaMapNode routePlanet = World.Instance.FindMetaMapNodeByID( this.RelatedNodeID );
                        if ( routePlanet != null )
                        {
                            // The boost line is added once, even if no route touches the planet.
                            AddConsequence( ConsequenceType.BoostTradeFleetsBetweenPlanets, DoPredictionOnly, routePlanet.IndividualName );
                            for ( int i = 0; i < World.Instance.TradeRoutes.Count; i++ )
                            {
                                TradeRoute route = World.Instance.TradeRoutes[ i ];
                                if ( route.OriginPlanet != routePlanet && route.DestinationPlanet != routePlanet )
                                    continue;

                                if ( !DoPredictionOnly )
                                    route.RateTripledForXMonths = 40;

                                // Both ends' owners get aid attitude at 0.8 for each matching
                                // route.
                                DoAttitudeForAndorStyleForeignAid( route.OriginPlanet.Owner.Type, 0.8f, DoPredictionOnly );

                                DoAttitudeForAndorStyleForeignAid( route.DestinationPlanet.Owner.Type, 0.8f, DoPredictionOnly );
                            }
                        }
                        break;
                    case ContractType.AidOtherPlanetInColonizingMoon:
                        MetaMapNode otherPlanet = World.Instance.FindMetaMapNodeByID( this.RelatedNodeID );
                        if ( otherPlanet != null )
                        {
                            // Colonizing is done by the other planet through its own logic; no
                            // stockpile check is made here, unlike the Skylaxian colonize case.
                            otherPlanet.DoColonizeMoon( DoPredictionOnly );
                            this.DoAttitudeForAndorStyleForeignAid( otherPlanet.Owner.Type, 1f, DoPredictionOnly );
                        }
                        break;
                    case ContractType.ResearchSpecificTechnology:
                        // The line names the owner race and the tech.
                        AddConsequence( ConsequenceType.ResearchSpecificTechnology, DoPredictionOnly, ParentNode.Owner.Name, this.RelatedTechType.GetData().Name );

                        if ( !DoPredictionOnly )
                        {
                            if ( !ParentNode.Owner.State.ResearchedTechs[ this.RelatedTechType ] )
                            {
                                MetaMapNode nearby = ParentNode.Owner.State.GetMostCompatibleOwnedPlanet();
                                if ( nearby != null )
                                {
                                    RaceAction notice = RaceAction.Create( ParentNode.Owner.State, RaceActionType.TechnologyHasBeenResearchedWithPlayer );
                                    notice.RelatedTechType = this.RelatedTechType;
                                    nearby.Owner.State.PassiveLogAction( notice );
                                }
                            }
                            ParentNode.Owner.State.UnlockTech( this.RelatedTechType );
                            // The player receives the tech with no prerequisite check and no hull
                            // and shield recalculation.
                            if ( !World.Instance.PlayerTechs[ this.RelatedTechType ] )
                                World.Instance.PlayerTechs[ this.RelatedTechType ] = true;
                        }
                        break;
                    case ContractType.DistributeEnvironmentalBoosters:
                    case ContractType.DistributeFinancialAid:
                    case ContractType.DistributeMedicalTechnicians:
                    case ContractType.DistributeEntertainmentPackages:
                        RCIBarType targetedBarType = RCIBarType.None;
                        switch ( this.TypeData.BaseType )
                        {
                            case ContractType.DistributeEnvironmentalBoosters:
                                targetedBarType = RCIBarType.Environmental;
                                break;
                            case ContractType.DistributeFinancialAid:
                                targetedBarType = RCIBarType.Economic;
                                break;
                            case ContractType.DistributeMedicalTechnicians:
                                targetedBarType = RCIBarType.Medical;
                                break;
                            case ContractType.DistributeEntertainmentPackages:
                                targetedBarType = RCIBarType.PublicOrder;
                                break;
                        }

                        List<MetaMapNode> nodes6 = new List<MetaMapNode>();
                        World.Instance.DoForPlanets( delegate ( MetaMapNode Node )
                     {
                         // Only planets whose owner race is not None are collected.
                         if ( Node.Owner.Type == RaceType.None ) return;
                         nodes6.Add( Node );

                     } );

                        for ( int i = 0; i < nodes6.Count; i++ )
                        {
                            // The chosen bar rises by 20 on each collected planet, with aid
                            // attitude at 1.
                            nodes6[ i ].ShiftRCIValue( targetedBarType, 20, DoPredictionOnly );
                            DoAttitudeForAndorStyleForeignAid( nodes6[ i ].Owner.Type, 1f, DoPredictionOnly );
                        }
                        break;
                    case ContractType.StymieAllWarshipProduction:
                        List<MetaMapNode> nodes7 = new List<MetaMapNode>();
                        World.Instance.DoForPlanets( delegate ( MetaMapNode Node )
                    {
                        // Every planet is collected, including unowned ones.
                        nodes7.Add( Node );
                    } );

                        for ( int i = 0; i < nodes7.Count; i++ )
                        {
                            AddConsequence( ConsequenceType.StymieAllWarshipProduction, DoPredictionOnly, nodes7[ i ].IndividualName );
                            if ( !DoPredictionOnly )
                                nodes7[ i ].AllShipProductionShutDownForXMonths = 60;
                        }
                        break;
                    case ContractType.PacifyDistantAFADemonstrators:
                        MetaMapNode demonstratorPlanet = World.Instance.FindMetaMapNodeByID( this.RelatedNodeID );
                        if ( demonstratorPlanet != null )
                        {
                            // The demonstrator count is rounded by the "0" format, whereas the
                            // Skylaxian version floors it.
                            AddConsequence( ConsequenceType.BattledAFADemonstrators, DoPredictionOnly, demonstratorPlanet.IndividualName, demonstratorPlanet.Stockpile[ StockpileItemType.AntiFederationDemonstrators ].ToString("0") );
                            if ( !DoPredictionOnly )
                                demonstratorPlanet.Stockpile[ StockpileItemType.AntiFederationDemonstrators ] = 0;
                        }
                        break;
                    case ContractType.SpeakOnYourBehalf:
                        // Speaking on the player's behalf gives RelatedFirstRace 10
                        // BenevolentDiplomacy influence.
                        RelatedFirstRace.GetData().State.ShiftInfluence( InfluenceFactorType.BenevolentDiplomacy, 10f, DoPredictionOnly );
                        break;
                    case ContractType.SootheWarlust:
                        List<MetaMapNode> nodes8 = new List<MetaMapNode>();
                        RelatedFirstRace.GetData().State.DoForPlanets( delegate ( MetaMapNode Node )
                    {
                        nodes8.Add( Node );
                    } );

                        for ( int i = 0; i < nodes8.Count; i++ )
                        {
                            AddConsequence( ConsequenceType.SootheWarlust, DoPredictionOnly, nodes8[ i ].IndividualName );
                            if ( !DoPredictionOnly )
                                nodes8[ i ].ShipConstructionSpeedQuarteredForXMonths = 60;
                        }
                        break;
                    case ContractType.BrokerTruce:
                        // Two stop lines, one per direction, are added only when both races are
                        // set.
                        if ( this.RelatedFirstRace != RaceType.None && this.RelatedSecondRace != RaceType.None )
                        {
                            AddConsequence( ConsequenceType.StopAttacking, DoPredictionOnly, RelatedFirstRace.GetData().Name, RelatedSecondRace.GetData().Name );
                            AddConsequence( ConsequenceType.StopAttacking, DoPredictionOnly, RelatedSecondRace.GetData().Name, RelatedFirstRace.GetData().Name );
                        }

                        if ( !DoPredictionOnly )
                        {
                            // The forced-war months are zeroed both ways before any attack action
                            // is ended.
                            this.RelatedFirstRace.GetData().State.MonthForcedWarStartedTowardsRace[ this.RelatedSecondRace ] = 0;
                            this.RelatedSecondRace.GetData().State.MonthForcedWarStartedTowardsRace[ this.RelatedFirstRace ] = 0;

                            //military priority actions
                            for ( int i = 0; i < this.RelatedFirstRace.GetData().State.CurrentMilitaryActions.Count; i++ )
                            {
                                RaceAction actionToScan = this.RelatedFirstRace.GetData().State.CurrentMilitaryActions[ i ];
                                if ( !actionToScan.TypeData.IsAttackAction )
                                    continue;
                                // The target's node owner is read with no null check on the node.
                                if ( actionToScan.TargetNode.Owner.Type != this.RelatedSecondRace )
                                    continue;

                                // The index is stepped back after every end call whether or not it
                                // succeeds, unlike the loops above which only step back on
                                // success.
                                this.RelatedFirstRace.GetData().State.EndAction( i--, RaceActionSlot.Military, true );
                            }

                            //civic priority actions
                            for ( int i = 0; i < this.RelatedFirstRace.GetData().State.CurrentCivicActions.Count; i++ )
                            {
                                RaceAction actionToScan = this.RelatedFirstRace.GetData().State.CurrentCivicActions[ i ];
                                if ( !actionToScan.TypeData.IsAttackAction )
                                    continue;
                                if ( actionToScan.TargetNode.Owner.Type != this.RelatedSecondRace )
                                    continue;

                                this.RelatedFirstRace.GetData().State.EndAction( i--, RaceActionSlot.Civic, true );
                            }

                            //military priority actions
                            for ( int i = 0; i < this.RelatedSecondRace.GetData().State.CurrentMilitaryActions.Count; i++ )
                            {
                                RaceAction actionToScan = this.RelatedSecondRace.GetData().State.CurrentMilitaryActions[ i ];
                                if ( !actionToScan.TypeData.IsAttackAction )
                                    continue;
                                if ( actionToScan.TargetNode.Owner.Type != this.RelatedFirstRace )
                                    continue;

                                this.RelatedSecondRace.GetData().State.EndAction( i--, RaceActionSlot.Military, true );
                            }

                            //civic priority actions
                            for ( int i = 0; i < this.RelatedSecondRace.GetData().State.CurrentCivicActions.Count; i++ )
                            {
                                RaceAction actionToScan = this.RelatedSecondRace.GetData().State.CurrentCivicActions[ i ];
                                if ( !actionToScan.TypeData.IsAttackAction )
                                    continue;
                                if ( actionToScan.TargetNode.Owner.Type != this.RelatedFirstRace )
                                    continue;

                                this.RelatedSecondRace.GetData().State.EndAction( i--, RaceActionSlot.Civic, true );
                            }

                            // Both truce months are set to the current solar month last.
                            this.RelatedFirstRace.GetData().State.MonthTruceStartedTowardsRace[ this.RelatedSecondRace ] = (float)World.Instance.SolarMonths;
                            this.RelatedSecondRace.GetData().State.MonthTruceStartedTowardsRace[ this.RelatedFirstRace ] = (float)World.Instance.SolarMonths;
                        }
                        break;
                    case ContractType.PacifyPirateBase:
                        // Pacifying is handed to the owner's state first.
                        ParentNode.Owner.State.DoPacifyPirateBase( DoPredictionOnly );

                        //Attempt to stop the attack by searching for a given force
                        bool foundOne = false;
                        this.ParentNode.Owner.State.DoForArmadas( delegate ( Armada Fleet )
                        {
                            // foundOne limits this to the first eligible fleet, which must be
                            // idle, out of combat and at least 66% of maximum strength.
                            if ( foundOne ||
                                 Fleet.CurrentCombatZone != null ||
                                 Fleet.TypeData.MyForceStrength < World.Instance.MaxFleetStrength * 0.66f ||
                                 Fleet.CombatPower < World.Instance.MaxFleetStrength * 0.66f ||
                                 Fleet.GetIsReadyForCombat( false, false ) )
                                return;

                            // The chosen fleet is given a forced movement resolution of
                            // Attack_HydralRequest only on a real win.
                            if ( !DoPredictionOnly )
                                Fleet.ForceFleetMovementContractResolution = RaceActionType.Attack_HydralRequest;

                            // foundOne is set even on a preview, so only one fleet is considered
                            // there too.
                            foundOne = true;
                        } );
                        break;
                    case ContractType.DeployTerraformingKit:
                        MetaMapNode planet = World.Instance.FindMetaMapNodeByID( this.RelatedNodeID );
                        if ( planet != null )
                        {
                            AddConsequence( ConsequenceType.DeployTerraformingKit, DoPredictionOnly, planet.Owner.Name, planet.IndividualName );
                            if ( !DoPredictionOnly )
                            {
                                // The terraforming kit building type comes from the planet owner's
                                // data, and its count goes up by one.
                                planet.Buildings[ planet.Owner.TerraformingKit ]++;
                                planet.Owner.State.RecalculatePreCyclePerCycleStuff();
                                planet.Owner.State.RecalculateHullAndShieldMultipliers( false );
                            }
                            // Aid attitude is applied at 2 whether or not the kit is added.
                            DoAttitudeForAndorStyleForeignAid( planet.Owner.Type, 2f, DoPredictionOnly );
                        }
                        break;
                    case ContractType.Andor_DestroyAPirateBase:
                        if ( World.Instance.PirateBases.Count > 0 )
                        {
                            // The first pirate base in the list, not a random one, is destroyed.
                            PirateBaseData pirate = World.Instance.PirateBases[ 0 ];
                            AddConsequence( ConsequenceType.PirateBaseDestroyed, DoPredictionOnly, pirate.Race.GetData().Name );
                            if ( !DoPredictionOnly )
                            {
                                World.Instance.PirateBases.RemoveAt( 0 );
                                // The destruction is recorded in the statistics on a real win.
                                StatisticSet.RecordPirateBaseDestroyed();
                            }

                            //Attempt to stop the attack by getting two forces on their way to eliminate them
                            int numberLeftToKill = 2;
                            this.ParentNode.Owner.State.DoForArmadas( delegate ( Armada Fleet )
                            {
                                // At most two fleets are sent, and fleets that already have a
                                // movement target are skipped.
                                if ( numberLeftToKill <= 0 ||
                                     Fleet.CurrentCombatZone != null ||
                                     Fleet.TypeData.MyForceStrength < World.Instance.MaxFleetStrength * .66f ||
                                     Fleet.CombatPower < World.Instance.MaxFleetStrength * 0.66f ||
                                     Fleet.TargetedNodeForFleetMovement != null ||
                                     Fleet.GetIsReadyForCombat( false, false ) )
                                    return;

                                if ( !DoPredictionOnly )
                                    Fleet.ForceFleetMovementContractResolution = RaceActionType.Attack_HydralRequest;

                                // numberLeftToKill is lowered on previews too, so at most two
                                // fleets are considered.
                                numberLeftToKill--;
                            } );
                        }
                        break;
                    case ContractType.ReserarchAndDistributeVaccine:
                        // The vaccine is the tech that prevents RelatedDisease.
                        TechType vaccine = this.RelatedDisease.GetData().PreventedBy;
                        if ( !DoPredictionOnly )
                        {
                            if ( !ClientRace.GetData().State.ResearchedTechs[ vaccine ] )
                            {
                                // The client unlocks the vaccine before the notice is built,
                                // unlike the other research cases.
                                ClientRace.GetData().State.UnlockTech( vaccine );
                                MetaMapNode nearby = ClientRace.GetData().State.GetMostCompatibleOwnedPlanet();
                                if ( nearby != null )
                                {
                                    RaceAction notice = RaceAction.Create( ClientRace.GetData().State, RaceActionType.TechnologyHasBeenResearchedWithPlayer );
                                    notice.RelatedTechType = vaccine;
                                    nearby.Owner.State.PassiveLogAction( notice );
                                }
                            }

                            // The player receives the vaccine with no prerequisite check.
                            if ( !World.Instance.PlayerTechs[ vaccine ] )
                                World.Instance.PlayerTechs[ vaccine ] = true;
                        }

                        World.Instance.DoForRacesMeeting( null, delegate ( RaceState State )
                        {
                            //you don't ever lose influence with your client race
                            if ( State.TypeData.Type == ClientRace ) return;

                            // Each other race has the disease shared by the client through
                            // FloodOtherRaceWithSharedDisease, on previews too.
                            ClientRace.GetData().State.FloodOtherRaceWithSharedDisease( State, this.RelatedDisease, DoPredictionOnly );
                        } );
                        break;
                    case ContractType.Burlust_ChallengePrimeWarlordToDuel:
                    case ContractType.Burlust_ChallengeFirstNonPrimeWarlordToDuel:
                    case ContractType.Burlust_ChallengeSecondNonPrimeWarlordToDuel:
                        switch ( this.TypeData.Type )
                        {
                            case ContractType.Burlust_ChallengePrimeWarlordToDuel:
                                {
                                    // The prime duel line is added before its influence gain.
                                    AddConsequence( ConsequenceType.ChallengePrimeWarlordToDuel, DoPredictionOnly );

                                    float gainPrimeInfluence = 30f;
                                    // The duel gain is capped so influence does not go past 50,
                                    // but at least 1 is always gained. For example, at 35
                                    // influence the gain is 15.
                                    float dueltoFarInfluenceGain = 50f - ParentNode.Owner.State.Influence;
                                    // This floor of 1 applies when influence is already at or
                                    // above 50, so the gain never drops to zero.
                                    if ( dueltoFarInfluenceGain < 1f ) dueltoFarInfluenceGain = 1f;

                                    if ( gainPrimeInfluence > dueltoFarInfluenceGain ) gainPrimeInfluence = dueltoFarInfluenceGain;

                                    // The owner gains ExcellentFighter influence by the capped
                                    // amount.
                                    ParentNode.Owner.State.ShiftInfluence( InfluenceFactorType.ExcellentFighter, gainPrimeInfluence, DoPredictionOnly );
                                } break;
                            case ContractType.Burlust_ChallengeFirstNonPrimeWarlordToDuel:
                            case ContractType.Burlust_ChallengeSecondNonPrimeWarlordToDuel:
                                {
                                    AddConsequence( ConsequenceType.ChallengeNonPrimeWarlordToDuel, DoPredictionOnly );
                                    
                                    float pettyInfluence = 10f;
                                    // Non-prime duels cap influence at 25, with a gain of 10 and
                                    // never less than 1.
                                    float dueltoFarInfluenceGain = 25f - ParentNode.Owner.State.Influence;
                                    // For example, at 20 influence the cap is 5, so the gain is 5
                                    // instead of 10.
                                    if ( dueltoFarInfluenceGain < 1f ) dueltoFarInfluenceGain = 1f;

                                    if ( pettyInfluence > dueltoFarInfluenceGain ) pettyInfluence = dueltoFarInfluenceGain;

                                    ParentNode.Owner.State.ShiftInfluence( InfluenceFactorType.ExcellentFighter, pettyInfluence, DoPredictionOnly );
                                } break;
                        }
                        

                        // The death logic is called for the category warlord with false and then
                        // true, unlike assassinations, which pass true and then false.
                        ParentNode.DoBurlustWarlordDeathLogic( ParentNode.GetWarlordForCategory( this.TypeData.Category ), false, true, false, DoPredictionOnly );
                        // A second switch on the same type shifts the warlords' leverage after the
                        // death, with the new warlord's boost shown as a line only in previews.
                        switch ( this.TypeData.Type )
                        {
                            case ContractType.Burlust_ChallengePrimeWarlordToDuel:
                                if ( DoPredictionOnly )
                                {
                                    AddConsequence( ConsequenceType.DuelWarlord_Resolution, DoPredictionOnly, Language.Current.GetValue("Contract_NewPrime"), 3000.ToString() );
                                }
                                else
                                    ParentNode.GetPrimeBurlustWarlord().ShiftLeverage( 3000, DoPredictionOnly ); //move the new prime up to being dominant!
                                // Both non-prime warlords gain 300 leverage.
                                ParentNode.GetFirstNonPrimeBurlustWarlord().ShiftLeverage( 300, DoPredictionOnly ); //keep them maintaining their position
                                ParentNode.GetSecondNonPrimeBurlustWarlord().ShiftLeverage( 300, DoPredictionOnly ); //same deal
                                // The first-prime flag is checked against the count before it is
                                // incremented.
                                if ( World.Instance.NumberOfPrimeWarlordsKilledByPlayerInDuels < 1 && World.Instance.GameMode != GameModeType.Invasion_EXP1 && World.Instance.GameMode != GameModeType.Betrayal_EXP1 && World.Instance.GameMode != GameModeType.TechRace_EXP2 ) //if this is the first prime dueled, put out a flag for the end of the duel
                                    AddConsequence( ConsequenceType.FirstBurlustPrimeWarlordDueled, DoPredictionOnly );
                                // The count of prime duels only rises on a real win.
                                if ( !DoPredictionOnly )
                                    World.Instance.NumberOfPrimeWarlordsKilledByPlayerInDuels++;
                                break;
                            case ContractType.Burlust_ChallengeFirstNonPrimeWarlordToDuel:
                                // The prime gains 100, the first non-prime gains 800 on a real win
                                // or a line in a preview, and the second gains 800.
                                ParentNode.GetPrimeBurlustWarlord().ShiftLeverage( 100, DoPredictionOnly );
                                if ( DoPredictionOnly )
                                {
                                    AddConsequence( ConsequenceType.DuelWarlord_Resolution, DoPredictionOnly, Language.Current.GetValue("Contract_NewWarlord"), 800.ToString() );
                                }
                                else
                                    ParentNode.GetFirstNonPrimeBurlustWarlord().ShiftLeverage( 800, DoPredictionOnly );//increase the minor warlord floor
                                ParentNode.GetSecondNonPrimeBurlustWarlord().ShiftLeverage( 800, DoPredictionOnly ); //keep them where they are so we don't lose the new added spread
                                break;
                            case ContractType.Burlust_ChallengeSecondNonPrimeWarlordToDuel:
                                // The mirror case gives the prime 100 and the first non-prime 800.
                                ParentNode.GetPrimeBurlustWarlord().ShiftLeverage( 100, DoPredictionOnly );
                                ParentNode.GetFirstNonPrimeBurlustWarlord().ShiftLeverage( 800, DoPredictionOnly ); //keep them where they are so we don't lose the new added spread
                                if ( DoPredictionOnly )
                                {
                                    AddConsequence( ConsequenceType.DuelWarlord_Resolution, DoPredictionOnly, Language.Current.GetValue("Contract_NewWarlord"), 800.ToString() );
                                }
                                else
                                    ParentNode.GetSecondNonPrimeBurlustWarlord().ShiftLeverage( 800, DoPredictionOnly );//increase the minor warlord floor
                                break;
                        }
                        break;
                    case ContractType.CooperativeSpaceOutpostDevelopment:
                        // The cooperative outpost is named with the owner race, while the personal
                        // version passes RaceType.None.
                        AddConsequence( ConsequenceType.NewOutpostConstructed, DoPredictionOnly, MetaMapNodeTypeData.GetName( RelatedNodeType.GetData(), ParentNode.Owner.Type ) );
                        if ( !DoPredictionOnly )
                        {
                            // A nearby node is turned into the outpost type and given to the
                            // owner; when none is found, nothing is built.
                            MetaMapNode node = ParentNode.GetNearbyNodeToBuildNewOutpost();
                            if ( node != null )
                            {
                                node.SwitchNonFleetTypeTo( RelatedNodeType );
                                node.SwitchOwnerTo( ParentNode.Owner.Type );
                                // The owner's armada priorities are re-evaluated after it has
                                // gained the node.
                                ParentNode.Owner.State.ReevaluateAllArmadaPriorities();
                                // The home fleet is moved to the new outpost's location, and its
                                // map bounds are recomputed.
                                MetaMapNode homefleet = World.Instance.GetHomeFleet();
                                homefleet.Location = node.Location;
                                homefleet.SetMetaMapBounds();
                            }
                            // Partial outpost progress is reset even if there was no nearby node
                            // to build on.
                            ParentNode.Owner.State.PartialOutpostDispatchProgress[ RelatedNodeType ] = 0;
                        }
                        break;
                    case ContractType.PersonalSpaceOutpostDevelopment_BlackMarket:
                    case ContractType.PersonalSpaceOutpostDevelopment_AtMyPlanet:
                        AddConsequence( ConsequenceType.NewOutpostConstructed, DoPredictionOnly, MetaMapNodeTypeData.GetName( RelatedNodeType.GetData(), RaceType.None ) );
                        if ( !DoPredictionOnly )
                        {
                            MetaMapNode node = ParentNode.GetNearbyNodeToBuildNewOutpost();
                            if ( node != null )
                            {
                                node.SwitchNonFleetTypeTo( RelatedNodeType );
                                node.SwitchOwnerTo( ParentNode.Owner.Type );
                                // Personal outposts are also marked as player owned.
                                node.BaseIsPlayerOwned = true;
                                // A node left without an owner is given to the Acutian data so
                                // that Owner is never a None race.
                                if ( node.Owner.Type == RaceType.None )
                                    node.Owner = RaceType.Acutian.GetData();

                                MetaMapNode homefleet = World.Instance.GetHomeFleet();
                                homefleet.Location = node.Location;
                                homefleet.SetMetaMapBounds();
                            }
                            // Partial progress is reset here as well, even when no node was found.
                            ParentNode.Owner.State.PartialOutpostDispatchProgress[ RelatedNodeType ] = 0;
                        }
                        break;
                }

                // The test is on the raw CreditReward being non-zero, but the amount added and
                // shown comes from GetCreditRewardAfterCommission.
                if ( CreditReward != 0 )
                {
                    int value = GetCreditRewardAfterCommission();
                    if ( !DoPredictionOnly )
                    {
                        World.Instance.Credit += value;
                    }
                    AddConsequence( ConsequenceType.CreditReward, DoPredictionOnly, value.ToString() );
                }

                if ( this.ClientRace != RaceType.None )
                {
                    if ( InfluenceToGainWithClient != 0 )
                    {
                        // The client's influence shifts by InfluenceToGainWithClient under
                        // ClientRaceInfluenceType, on previews too.
                        ClientRace.GetData().State.ShiftInfluence( ClientRaceInfluenceType, InfluenceToGainWithClient, DoPredictionOnly );
                        // The abetting cascade only runs for contract types that allow it, with
                        // the same influence amount.
                        if ( this.TypeData.AbettingTheEnemyIsAllowed )
                            ClientRace.GetData().State.CheckForAbettingTheEnemyCascadeInfluence( InfluenceToGainWithClient, DoPredictionOnly );

                        // A Peltian client on a Peltian node also receives voting proxies equal to
                        // the influence gained.
                        if ( InfluenceToGainWithClient > 0 ) 
                        {
                            //Peltians vote with property owning, so...
                            if ( this.ClientRace == RaceType.Peltian &&
                                 this.ParentNode.Owner.Type == RaceType.Peltian )
                            {
                                // The proxies equal the influence gained, for example 6 influence
                                // gives 6 proxies.
                                AddConsequence( ConsequenceType.PeltianVotingProxies, DoPredictionOnly, InfluenceToGainWithClient.ToString() );
                                if ( !DoPredictionOnly )
                                    this.ParentNode.PeltianVotingProxies += InfluenceToGainWithClient;
                            }
                        }
                    }
                    // Federation points are only given to clients that are not in any alliance.
                    if ( this.TypeData.FederationPointsToGainWithClientRace > 0 &&
                         ClientRace.GetData().State.CurrentAlliance == AllianceType.None )
                        ClientRace.GetData().State.ShiftFederationPoints( this.TypeData.FederationPointsToGainWithClientRace, DoPredictionOnly );
                }

                // Federation points are taken from the node owner only while the owner is outside
                // the federation.
                if ( this.TypeData.FederationPointsToLoseWithNodeOwnerRace > 0 &&
                     ParentNode.Owner.State.CurrentAlliance != AllianceType.Federation )
                    ParentNode.Owner.State.ShiftFederationPoints( -this.TypeData.FederationPointsToLoseWithNodeOwnerRace, DoPredictionOnly );

                // Negative and positive values run the same loop, and zero runs neither; living,
                // spacefaring, non-federation races receive the value as it is.
                if ( this.TypeData.FederationPointsToGainOrLoseWithAllNonFederationSpacefaringRaces < 0 )
                {
                    World.Instance.DoForRacesMeeting( null, delegate( RaceState State )
                        {
                            if ( !State.GetIsStillAlive( false ) ) return;
                            if ( !State.IsSpacefaring ) return;
                            if ( State.CurrentAlliance == AllianceType.Federation ) return;

                            State.ShiftFederationPoints( this.TypeData.FederationPointsToGainOrLoseWithAllNonFederationSpacefaringRaces, DoPredictionOnly );
                        } );
                }
                // The positive branch is identical to the negative one.
                if ( this.TypeData.FederationPointsToGainOrLoseWithAllNonFederationSpacefaringRaces > 0 )
                {
                    World.Instance.DoForRacesMeeting( null, delegate( RaceState State )
                        {
                            if ( !State.GetIsStillAlive( false ) ) return;
                            if ( !State.IsSpacefaring ) return;
                            if ( State.CurrentAlliance == AllianceType.Federation ) return;

                            State.ShiftFederationPoints( this.TypeData.FederationPointsToGainOrLoseWithAllNonFederationSpacefaringRaces, DoPredictionOnly );
                        } );
                }

                if ( this.RaceToAnger != RaceType.None &&
                     this.InfluenceToGainWithEnemiesOfAngered != 0 )
                {
                    // Every race other than the angered and client races is checked.
                    for ( int i = 0; i < World.Instance.Races.Count; i++ )
                    {
                        RaceState state = World.Instance.Races[ i ];
                        if ( state.TypeData.Type == RaceToAnger ) continue;
                        if ( state.TypeData.Type == ClientRace ) continue;
                        // Only races at war with the angered race in either direction gain
                        // influence. Honourable races are skipped whenever there is an honourable
                        // penalty.
                        if ( !state.GetIsAttacking( this.RaceToAnger.GetData().State ) &&
                             !this.RaceToAnger.GetData().State.GetIsAttacking( state ) )
                            continue;
                        if ( this.InfluenceToLoseWithHonorable > 0 &&
                             state.TypeData.IsHonorable )
                            continue;

                        // Each qualifying race gains EnemyOfMyEnemy influence by the contract's
                        // amount.
                        state.ShiftInfluence( InfluenceFactorType.EnemyOfMyEnemy, this.InfluenceToGainWithEnemiesOfAngered, DoPredictionOnly );
                    }
                }

                if ( this.TypeData.Type == ContractType.DeliverSpacefaringTech )
                {
                    // Delivering spacefaring tech only has an effect when the client is still not
                    // spacefaring.
                    RaceState clientState = ClientRace.GetData().State;
                    if ( clientState.IsNotSpacefaring )
                    {
                        AddConsequence( ConsequenceType.BecameSpacefaring, DoPredictionOnly, clientState.TypeData.Name );
                        if ( !DoPredictionOnly )
                        {
                            // The race gains spacefaring on a real win, and the change is logged
                            // as a passive action.
                            clientState.DoGainedSpacefaringLogic( false, false, true );
                            RaceAction action = RaceAction.Create( clientState, RaceActionType.BecomeSpacefaringViaSmuggling );
                            clientState.PassiveLogAction( action );
                            // Pending actions are cleared so that the newly spacefaring race does
                            // not start on wars it had built up before.
                            clientState.CurrentMilitaryActions.Clear();//clean these all out, lest we make them hate the player, especially if they have a stored-up war
                            clientState.CurrentCivicActions.Clear();
                        }
                    }
                }

                // IsInfluenceLostWithAllSpacefaring is read from this contract, not from the type
                // data.
                if ( IsInfluenceLostWithAllSpacefaring )
                {
                    if ( DoPredictionOnly )
                    {
                        // The preview applies the full anger once per race, while a real
                        // resolution multiplies it by how many times each race was alerted in
                        // combat.
                        for ( int i = 0; i < World.Instance.Races.Count; i++ )
                        {
                            // The anger amount comes from the other race's
                            // AngerAtGrantingSpacefaringToOtherRacesByRace, indexed by the client
                            // race.
                            RaceState state = World.Instance.Races[ i ];
                            if ( state.IsNotSpacefaring ||
                                 state.TypeData.Type == this.ClientRace ) continue;

                            state.ShiftInfluence( InfluenceFactorType.DisseminationOfSpacefaringTech, state.TypeData.AngerAtGrantingSpacefaringToOtherRacesByRace[ (int)ClientRace ], DoPredictionOnly );
                        }
                    }
                    else
                    {
                        for ( int i = 0; i < World.Instance.Races.Count; i++ )
                        {
                            // The client race and non-spacefaring races are skipped, as in the
                            // preview.
                            RaceState state = World.Instance.Races[ i ];
                            if ( state.IsNotSpacefaring ||
                                 state.TypeData.Type == this.ClientRace ) continue;

                            //only do it to the races that they were at the combat with
                            if ( World.Instance.CurrentCombat != null &&
                                 World.Instance.CurrentCombat.RaceAlertedCounts[ (int)state.TypeData.Type ] <= 0 )
                                continue;

                            // For example, a race alerted 3 times gets three times its listed
                            // anger, while races never alerted are skipped.
                            state.ShiftInfluence( InfluenceFactorType.DisseminationOfSpacefaringTech, state.TypeData.AngerAtGrantingSpacefaringToOtherRacesByRace[ (int)ClientRace ] * World.Instance.CurrentCombat.RaceAlertedCounts[ (int)state.TypeData.Type ], DoPredictionOnly );
                        }
                    }
                }

                if ( !DoPredictionOnly )
                {
                    // The contract is removed from its node only on a real win.
                    if ( ParentNode.Contracts.Contains( this ) )
                        ParentNode.Contracts.Remove( this );
                }
            }
            else if ( ConclusionType == ContractConclusionType.Lost )
            {
                // A lost contract shifts the client's influence by 1 under
                // FailedToLiveUpToYourEndOfAContract, on previews too.
                if ( this.ClientRace != RaceType.None )
                    this.ClientRace.GetData().State.ShiftInfluence( InfluenceFactorType.FailedToLiveUpToYourEndOfAContract, 1f, DoPredictionOnly );

                switch ( this.TypeData.BaseType )
                {
                    case ContractType.DefendYourselfFromAssassinFleet:
                        // Withdrawing from the assassin fleet shifts living Burlusts by 3
                        // ActsOfCowardice.
                        if ( wasWithdraw )
                        {
                            World.Instance.DoForRacesMeeting( null, delegate( RaceState State )
                            {
                                if ( !State.GetIsStillAlive( false ) ) return;
                                if ( State.Type == RaceType.Burlust )
                                    State.ShiftInfluence( InfluenceFactorType.ActsOfCowardice, 3, DoPredictionOnly );
                            } );
                        }
                        break;
                    case ContractType.DefendYourselfFromAFAFleet:
                    case ContractType.ActualFight_AttackAFA:
                        // Withdrawing from an AFA fight shifts four living races by 3 each.
                        if ( wasWithdraw )
                        {
                            World.Instance.DoForRacesMeeting( null, delegate( RaceState State )
                            {
                                if ( !State.GetIsStillAlive( false ) ) return;
                                if ( State.Type == RaceType.Skylaxian || State.Type == RaceType.Andor || State.Type == RaceType.Peltian ||
                                     State.Type == RaceType.Acutian )
                                    State.ShiftInfluence( InfluenceFactorType.ActsOfCowardice, 3, DoPredictionOnly );
                            } );
                        }
                        break;
                    case ContractType.SmuggleInResistanceFighters:
                        if ( wasWithdraw )
                        {
                            // Transports are counted as ships whose MyColors equals the tech's
                            // ExtraShipShapingConstraint.
                            int numberOfTroopTransports = 0;
                            if ( World.Instance.CurrentCombat != null )
                            {
                                World.Instance.CurrentCombat.DoForShips( delegate ( Ship TheShip )
                                {
                                    if ( TheShip.MyColors != this.RelatedTechType.GetData().ExtraShipShapingConstraint )
                                        return; //we should be VERY certain this is the right ship, or we might get too strongly penalized by accident!
                                    numberOfTroopTransports++;
                                } );
                            }
                            if ( numberOfTroopTransports <= 0 ) //null case - nothing found at the combat
                                numberOfTroopTransports = 8; //pretty good punishment, but not crazy
                            // The shift is 5 per transport, for example the fallback of 8 gives
                            // 40.
                            ParentNode.Owner.State.ShiftInfluence( InfluenceFactorType.AidedAResistanceAgainstUs, numberOfTroopTransports * 5, DoPredictionOnly ); //pay for your mistakes
                        }
                        break;
                }

                if ( wasWithdraw )
                {
                    // A withdrawal costs influence with these three races even if they are dead.
                    RaceType.Burlust.GetData().State.ShiftInfluence( InfluenceFactorType.ActsOfCowardice, 10, DoPredictionOnly );
                    // The Thoraxian and Skylaxian shifts are 7 and 4, after the Burlust shift of
                    // 10.
                    RaceType.Thoraxian.GetData().State.ShiftInfluence( InfluenceFactorType.ActsOfCowardice, 7, DoPredictionOnly );
                    RaceType.Skylaxian.GetData().State.ShiftInfluence( InfluenceFactorType.ActsOfCowardice, 4, DoPredictionOnly );
                }
            }

            // This and the rest of the method run for every conclusion type, not only wins.
            if ( this.TypeData.AddedCreditCostFromMeddling > 0 )
            {
                // The added meddling cost is stacked onto the owner state's total on every real
                // call.
                Contract.AddConsequence( ConsequenceType.AddedCreditCostFromMeddling, DoPredictionOnly, this.ParentNode.Owner.NamePlural, this.TypeData.AddedCreditCostFromMeddling.ToString() );
                if ( !DoPredictionOnly )
                    this.ParentNode.Owner.State.CreditCostFromPriorMeddling += this.TypeData.AddedCreditCostFromMeddling;
            }
            if ( this.TypeData.UsesCreditIncreasesFromPriorTechs )
            {
                // Each tech-theft contract adds the owner's per-theft increase to the state's
                // total.
                Contract.AddConsequence( ConsequenceType.CreditIncreaseFromPriorTechThefts, DoPredictionOnly, this.ParentNode.Owner.NamePlural, this.ParentNode.Owner.CreditIncreasePerTechTheft.ToString() );
                if ( !DoPredictionOnly )
                    this.ParentNode.Owner.State.CreditCostFromPriorTechThefts += this.ParentNode.Owner.CreditIncreasePerTechTheft;
            }

            // This switch charges hired staff for dispatch types, on wins and losses alike.
            switch ( this.TypeData.BaseType )
            {
                case ContractType.CooperativeResearchTechnology:
                case ContractType.PersonalResearchTechnology_BlackMarket:
                case ContractType.LearnTechnologyFromRace:
                case ContractType.PersonalResearchTechnology_AtMyPlanet:
                    // A real resolution spends the smaller of staff and allotment, for example 5
                    // hired and 3 allotted spends 3; a preview shows the expected duration from
                    // the tech data.
                    float length;
                    // A real resolution spends the smaller of the scientists hired and the
                    // dispatch's allotment, so the count never goes below zero.
                    if ( !DoPredictionOnly )
                        length = Math.Min( World.Instance.PlayerContractedScientists, this.DispatchGoonsToSpend );
                    else
                        this.RelatedTechType.GetData().GetExpectedTechDispatchDurationWithScientists( this.ParentNode.Owner.Type, this.ParentNode.TypeData.Type, out length );
                    // A zero amount adds no line, though the subtraction below still runs.
                    if ( length > 0 )
                        Contract.AddConsequence( ConsequenceType.SpentScientists, DoPredictionOnly, length.ToString( "0.##" ) );
                    if ( !DoPredictionOnly )
                        World.Instance.PlayerContractedScientists -= length;
                    break;
                case ContractType.PropertyDevelopment_NotPlayerOwned:
                case ContractType.PropertyDevelopment_PlayerOwned:
                    // Construction workers are spent by the same rule as scientists.
                    float length2;
                    if ( !DoPredictionOnly )
                        length2 = Math.Min( World.Instance.PlayerContractedConstructionWorkers, this.DispatchGoonsToSpend );
                    else
                        this.RelatedBuildingType.GetData().GetExpectedBuildingDispatchDurationWithConstructionWorkers( this.ParentNode, out length2 );
                    if ( length2 > 0 )
                        Contract.AddConsequence( ConsequenceType.SpentConstructionWorkers, DoPredictionOnly, length2.ToString( "0.##" ) );
                    if ( !DoPredictionOnly )
                        World.Instance.PlayerContractedConstructionWorkers -= length2;
                    break;
                case ContractType.CooperativeSpaceOutpostDevelopment:
                    float length3;
                    if ( !DoPredictionOnly )
                        length3 = Math.Min( World.Instance.PlayerContractedConstructionWorkers, this.DispatchGoonsToSpend );
                    else
                        this.RelatedNodeType.GetData().GetExpectedBuildingDispatchDurationWithConstructionWorkers( this.ParentNode, false, out length3 );
                    if ( length3 > 0 )
                        Contract.AddConsequence( ConsequenceType.SpentConstructionWorkers, DoPredictionOnly, length3.ToString( "0.##" ) );
                    if ( !DoPredictionOnly )
                        World.Instance.PlayerContractedConstructionWorkers -= length3;
                    break;
                case ContractType.PersonalSpaceOutpostDevelopment_BlackMarket:
                case ContractType.PersonalSpaceOutpostDevelopment_AtMyPlanet:
                    float length4;
                    if ( !DoPredictionOnly )
                        length4 = Math.Min( World.Instance.PlayerContractedConstructionWorkers, this.DispatchGoonsToSpend );
                    else
                        this.RelatedNodeType.GetData().GetExpectedBuildingDispatchDurationWithConstructionWorkers( this.ParentNode, true, out length4 );
                    if ( length4 > 0 )
                        Contract.AddConsequence( ConsequenceType.SpentConstructionWorkers, DoPredictionOnly, length4.ToString( "0.##" ) );
                    if ( !DoPredictionOnly )
                        World.Instance.PlayerContractedConstructionWorkers -= length4;
                    break;
                // These two types are matched with no staff charge.
                case ContractType.HarvestSpaceJunk_PlayerOwned:
                    break;
                case ContractType.ExpandUsableLandArea_PlayerOwned:
                    break;
            }

            // Anger with RaceToAnger is applied for every conclusion type, using the contract's
            // own influence type and amount.
            if ( this.RaceToAnger != RaceType.None &&
                 this.InfluenceToLoseWithAngered != 0 )
                this.RaceToAnger.GetData().State.ShiftInfluence( this.RaceToAngerInfluenceType, this.InfluenceToLoseWithAngered, DoPredictionOnly );
            // Honourable races other than the angered and client races take the honourable loss as
            // ActsOfTerrorism.
            if ( this.InfluenceToLoseWithHonorable != 0 )
            {
                for ( int i = 0; i < World.Instance.Races.Count; i++ )
                {
                    RaceState state = World.Instance.Races[ i ];
                    if ( state.TypeData.Type == this.RaceToAnger ) continue;
                    if ( state.TypeData.Type == this.ClientRace ) continue;
                    if ( !state.TypeData.IsHonorable ) continue;

                    state.ShiftInfluence( InfluenceFactorType.ActsOfTerrorism, this.InfluenceToLoseWithHonorable, DoPredictionOnly );
                }
            }

            if ( this.TypeData.ChecksForDisgruntledAtLackOfAttention )
            {
                bool enoughRngForJerk = false;
                // An AbettingTheEnemy loss that was already recorded prevents the general penalty,
                // so it is not charged twice.
                for ( int index = 0; index < LastCompletionLogicCall_Consequences.Count; index++ )
                {
                    // A match must be a LostInfluence consequence whose first format parameter
                    // equals the AbettingTheEnemy factor's display name.
                    Consequence consequence = LastCompletionLogicCall_Consequences[ index ];
                    if ( consequence.TypeData.Type != ConsequenceType.LostInfluence )
                        continue;
                    if ( consequence.FormatParameters.Length == 0 )
                        continue;
                    if ( consequence.FormatParameters[ 0 ] != InfluenceFactorType.AbettingTheEnemy.GetData().Name )
                        continue;

                    enoughRngForJerk = true;
                    break;
                }

                if ( !enoughRngForJerk )
                {
                    World.Instance.DoForRacesMeeting( null, delegate( RaceState State )
                        {
                            if ( !State.GetIsStillAlive( false ) ) return;

                            // Non-spacefaring races and races that do not mind at all are skipped.
                            if ( State.IsNotSpacefaring ) return;
                            if ( State.TypeData.DoesNotMindAtAll ) return;

                            // Races that cannot be intimidated lose 15 here and the rest lose 10.
                            State.ShiftInfluence( InfluenceFactorType.AbettingTheEnemy,
                                                  State.TypeData.IsUnintimidatable ? 15 : 10,
                                                  DoPredictionOnly );
                        } );
                }
            }

            if ( this.TypeData.ChecksForIntimidation )
            {
                // Each living spacefaring race is checked; a win removes intimidation actions tied
                // to RelatedWinInfluenceFactor, and any other outcome removes those with a
                // resource consequence.
                World.Instance.DoForRacesMeeting( null, delegate( RaceState State )
                {
                    if ( !State.GetIsStillAlive( false ) ) return;
                    if ( State.IsNotSpacefaring ) return;
                    if ( ConclusionType == ContractConclusionType.Won )
                    {
                        if ( this.RelatedWinInfluenceFactor != InfluenceFactorType.None )
                        {
                            if ( State.RemoveActiveIntimidationActionsContainingInfluence( World.Instance.GetHighestOwnedRSEInPlayerControlledArmadasInRange( State ), this.RelatedWinInfluenceFactor ) )
                                AddConsequence( ConsequenceType.WaningFear, DoPredictionOnly, this.RelatedWinInfluenceFactor.GetData().Name );
                        }
                    }
                    else
                    {
                        if ( State.RemoveActiveIntimidationActionsWithResourceConsequence( World.Instance.GetHighestOwnedRSEInPlayerControlledArmadasInRange( State ) ) )
                            AddConsequence( ConsequenceType.RevealingIntimidationIsLame, DoPredictionOnly );
                    }

                    // Each such race then notes the completion, with won set only for a Won
                    // conclusion.
                    State.NoteContractCompleted( ConclusionType == ContractConclusionType.Won, false );
                } );
            }

            // This is captured before any later step can end the combat, and is passed on to the
            // post-success logic.
            bool wasCombat = World.Instance.CurrentCombat != null;
            if ( World.Instance.CurrentCombat != null && !DoPredictionOnly )
            {
                // Unlike the influence loop earlier, this loop starts at RaceType.None, so pilots
                // with no race are counted too.
                for ( RaceType type = RaceType.None; type < RaceType.Length; type++ )
                {
                    int amt = World.Instance.CurrentCombat.PlayerRescuedPilotsByRace[ type ];
                    if ( amt <= 0 ) continue;
                    // Pilots of betrayal-controlled races and Obscura-invaded races are not
                    // counted as rescued.
                    if ( type.GetData().State.IsBetrayalControlledRace ) continue;
                    if ( type.GetData().State.IsObscuraInvadedRace ) continue;

                    Contract.AddConsequence( ConsequenceType.RescuedAndOrKilledPilotsOfRace, DoPredictionOnly, amt.ToString(), type.GetData().Name );
                    // Without a home fleet, the rescued line is still listed, but nothing is
                    // recorded or recruited.
                    if ( World.Instance.HomeFleet != null )
                    {
                        int willJoinSecurity = 0;
                        int willJoinScientists = 0;
                        int willJoinConstructionWorkers = 0;
                        // The join chance is influence/20 percent, capped at 5, for example 60
                        // influence gives 3%. The check runs once per pilot.
                        if ( type != RaceType.Thoraxian && type.GetData().State.Influence >= 20 )
                        {//so, 5% chance at 100 influence, 1% chance at 20% influence
                            float joinPercentage = type.GetData().State.Influence / 20f;
                            if ( joinPercentage > 5 )
                                joinPercentage = 5;

                            for ( int i = 0; i < amt; i++ )
                            {
                                // Next(0, 100) returns whole numbers, so at 3% only rolls 0, 1 and
                                // 2 pass, and at 2.5% the same three rolls pass.
                                if ( Configuration.PermanentRandom.Next( 0, 100 ) >= joinPercentage ) continue;

                                // Races not listed in this switch roll but never join.
                                switch ( type )
                                {
                                    case RaceType.Acutian:
                                    case RaceType.Burlust:
                                        // Acutian and Burlust recruits never join in Betrayal
                                        // mode; otherwise they become security when the player
                                        // owns an outpost, and construction workers when they do
                                        // not.
                                        if ( World.Instance.GameMode != GameModeType.Betrayal_EXP1 )
                                        {
                                            if ( World.Instance.GetNumberOfPlayerOwnedOutposts() > 0 )
                                                willJoinSecurity++;
                                            else
                                                willJoinConstructionWorkers++;
                                        }
                                        break;
                                    case RaceType.Boarine:
                                    case RaceType.Peltian:
                                        willJoinConstructionWorkers++;
                                        break;
                                    case RaceType.Andor:
                                    case RaceType.Evuck:
                                    case RaceType.Skylaxian:
                                        willJoinScientists++;
                                        break;
                                }
                            }
                        }

                        // Pilots who joined as staff are not kept as prisoners, but every rescued
                        // pilot still counts towards the rescued total.
                        World.Instance.HomeFleet.CurrentlyHeldPilotsByRace[ type ] += amt - ( willJoinSecurity + willJoinScientists + willJoinConstructionWorkers );
                        World.Instance.HomeFleet.RescuedPilotsByRace[ type ] += amt;

                        if ( willJoinSecurity > 0 )
                        {
                            Contract.AddConsequence( ConsequenceType.RescuedPilotsJoinedAsSecurity, DoPredictionOnly, willJoinSecurity.ToString(), type.GetData().Name );
                            // Staff joins are added straight to the player's contracted totals,
                            // since this block only runs on a real resolution.
                            World.Instance.PlayerContractedSecurity += willJoinSecurity;
                        }
                        if ( willJoinScientists > 0 )
                        {
                            Contract.AddConsequence( ConsequenceType.RescuedPilotsJoinedAsScientists, DoPredictionOnly, willJoinScientists.ToString(), type.GetData().Name );
                            World.Instance.PlayerContractedScientists += willJoinScientists;
                        }
                        if ( willJoinConstructionWorkers > 0 )
                        {
                            Contract.AddConsequence( ConsequenceType.RescuedPilotsJoinedAsConstructionWorkers, DoPredictionOnly, willJoinConstructionWorkers.ToString(), type.GetData().Name );
                            World.Instance.PlayerContractedConstructionWorkers += willJoinConstructionWorkers;
                        }
                    }
                }
            }

            if ( this.RelatedQuest != null )
            {//do it without needing to worry about the null CurrentCombat stuff
                // The quest always receives QuestEndType.Failed here, together with the actual
                // conclusion type.
                this.RelatedQuest.FinishCombatFromQuest( World.Instance.CurrentCombat, this, ConclusionType, QuestEndType.Failed, DoPredictionOnly, true );
            }

            if ( !DoPredictionOnly )
            {
                RaceType clientRace = this.ClientRace;
                // When there is no client, the log entry is credited to the node owner.
                if ( clientRace == RaceType.None ) clientRace = ParentNode.Owner.Type;
                // isBlackMarket marks log pages for contracts taken at a black market node.
                bool isBlackMarket = ParentNode.TypeData.Type == MetaMapNodeType.BlackMarket;

                // The log page gets the primary description, the chosen race, the black market
                // flag and the conclusion type.
                World.Instance.LogBookPages.Add( LogBookPage.Create( GetPrimaryDescription(), clientRace, isBlackMarket, ConclusionType ) );

                // The results window is shown for every real resolution, whatever the outcome.
                PostContractResultsWindow.Instance.Show( this );
                // The simulation is paused again after every change has been applied.
                World.Instance.SimulationSpeedSetByPlayer = 0f; //stop the sim, since something interesting happened (a battle, or whatever)
                if ( ConclusionType == ContractConclusionType.Won )
                {
					// Only wins run the after-success logic, which is told whether a combat was
					// running and whether the contract is a dispatch.
					GameMechanicTypeData.DoAfterContractSucccessLogic( wasCombat, TypeData.IsDispatch );
                }
            }
        }
        #endregion
    }
