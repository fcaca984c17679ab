/*
 * Runs the daily work of a dispatched contract and reports on it. Each call to DoDispatchDayLogic
 * applies the contract type's effect to the world, the node or the player's stores, adds to the
 * Dispatch* running totals, pays credits and influence, and advances DispatchMonthsElapsed.
 * GetDispatchDetailsString builds its localized progress lines from those same totals, so a total
 * written in one must be read in the other. GetDispatchDurationInMonths gives the expected length
 * of the progress-based types. Helper_AddConsequence_AddToList folds a new consequence into a
 * matching list entry instead of appending a duplicate.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq.Expressions;
using UnityEngine;

public partial class Contract
{
    /// <summary>
    /// True when the node is player-owned or its owner race is betrayal-controlled. In either case
    /// the client-facing influence and resource lines are left out of the report, and the matching
    /// totals are zeroed after each daily step.
    /// </summary>
    public bool IsContractingForSelf { get { return ParentNode.GetIsPlayerOwned( true ) || ParentNode.Owner.State.IsBetrayalControlledRace; } }

    #region GetDispatchDetailsString
    /// <summary>
    /// Builds the report only from the running Dispatch* totals and live attitudes; nothing is
    /// recomputed from the contract's rules. Each part starts with a newline, so a non-empty result
    /// begins with one. Types in the last case group, and any unlisted type, return a fallback
    /// message instead, dropping the credit and influence lines already built.
    /// </summary>
    public string GetDispatchDetailsString()
    {
        string BodyText = "";
        bool IsSelfContract = IsContractingForSelf;

        // The credit line appears only once some credit has been paid, so types with no credit
        // income never show it.
        if ( DispatchCreditGained > 0 )
            BodyText += "\n" + String.Format( Language.Current.GetValue( "DispatchProgressPart_CreditGain" ),
                DispatchCreditGained.ToString( "#,##0.#" ) );
        // For contracts with another client, this block is shown whenever the type names an
        // influence factor, even while DispatchInfluenceGained is still zero.
        if ( !IsSelfContract && ( TypeData.Dispatch_InfluenceTypeToGain != InfluenceFactorType.None || DispatchInfluenceGained > 0 ) )
        {
            // The sign prefix comes from the factor's IsNegative flag, not from the sign of the
            // running total.
            BodyText += "\n" + String.Format( Language.Current.GetValue( "DispatchProgressPart_Influence" ),
                ( TypeData.Dispatch_InfluenceTypeToGain.GetData().IsNegative ? "-" : "+" ) + DispatchInfluenceGained.ToString( "#,##0.#" ) );
            // The low-influence and maxed-out notes are added under the influence line. They are
            // checked against the owner's current state, not stored with the contract.
            if ( ParentNode.Owner.State.GetIsInfluenceSoLowCannotBeIncreased() )
                BodyText += "\n" + Language.Current.GetValue( "DispatchProgressPart_InfluenceSoLow" );
            if ( ParentNode.Owner.State.GetIsInfluenceFactorMaxedOut( TypeData.Dispatch_InfluenceTypeToGain ) )
                BodyText += "\n" + Language.Current.GetValue( "DispatchProgressPart_InfluenceMaxed" );
        }

        switch ( TypeData.Type )
        {
            // Both mining types show the player's share. The client's share is added only when the
            // player is not the client.
            case ContractType.MineUncolonizedMoon_AtMyPlanet:
            case ContractType.MineUncolonizedMoon_NotPlayerOwned:
                BodyText += "\n" + String.Format( Language.Current.GetValue( "DispatchProgressPart_YouResource" ),
                    DispatchPlayerResourcesChange.ToString( "#,##0" ),
                    RelatedResourceType.GetData().Name );
                if ( !IsSelfContract )
                    BodyText += "\n" + String.Format( Language.Current.GetValue( "DispatchProgressPart_ClientResource" ),
                        DispatchClientResourcesGained.ToString( "#,##0" ),
                        RelatedResourceType.GetData().Name );
                break;
            case ContractType.RCIDispatch_Economy_Positive:
            case ContractType.RCIDispatch_Environment_Positive:
            case ContractType.RCIDispatch_Medical_Positive:
            case ContractType.RCIDispatch_PublicOrder_Positive:
                BodyText += "\n" + String.Format( Language.Current.GetValue( "DispatchProgressPart_RCIDispatch_Positive" ),
                    ParentNode.IndividualName,
                    TypeData.RelatedRCIType.GetData().Name,
                    DispatchRCIGained.ToString( "#,##0.#" ) );
                // The spent-resources line is limited to player-owned nodes, matching the daily
                // step, which only draws on the node store there.
                if ( ParentNode.GetIsPlayerOwned( true ) )
                    BodyText += "\n" + String.Format( Language.Current.GetValue( "DispatchProgressPart_SpentResources" ),
                        DispatchPlayerResourcesChange.ToString( "#,##0" ),
                        TypeData.SpendsResourceType.GetData().Name );
                break;
            case ContractType.RCIDispatch_Economy_Negative:
            case ContractType.RCIDispatch_Environment_Negative:
            case ContractType.RCIDispatch_Medical_Negative:
            case ContractType.RCIDispatch_PublicOrder_Negative:
                // Negative RCI contracts get no spending line because their daily step spends
                // nothing.
                BodyText += "\n" + String.Format( Language.Current.GetValue( "DispatchProgressPart_RCIDispatch_Negative" ),
                    ParentNode.IndividualName,
                    TypeData.RelatedRCIType.GetData().Name,
                    DispatchRCIGained.ToString( "#,##0.#" ) );

                break;

            case ContractType.AttitudeDispatch_Increase:
                {
                    // Both attitudes are read live in each direction, while the two shift values
                    // are totals built up by the daily step. Each live attitude is also mapped to
                    // its named range for display.
                    float CurrentRelationFromMeToTarget = ParentNode.Owner.State.GetAttitude( RelatedFirstRace );
                    float CurrentRelationFromTargetToMe = RelatedFirstRace.GetData().State.GetAttitude( ParentNode.Owner.Type );

                    BodyText += "\n" + String.Format( Language.Current.GetValue( "DispatchProgressPart_RelationsDispatch_Positive" ),
                        ParentNode.Owner.Name,
                        RelatedFirstRace.GetData().NamePlural,
                        DispatchAttitudeShiftFromClientToRelated.ToString( "0.#" ),
                        DispatchAttitudeShiftFromRelatedToClient.ToString( "0.#" ),
                        CurrentRelationFromMeToTarget.ToString( "0.##" ),
                        CurrentRelationFromTargetToMe.ToString( "0.##" ),
                        AttitudeRangeTypeData.GetRangeFor( CurrentRelationFromMeToTarget ).GetData().Name,
                        AttitudeRangeTypeData.GetRangeFor( CurrentRelationFromTargetToMe ).GetData().Name );
                }
                break;
            case ContractType.AttitudeDispatch_Decrease:
                {
                    // Same layout as the increase case, using the negative text key.
                    float CurrentRelationFromMeToTarget = ParentNode.Owner.State.GetAttitude( RelatedFirstRace );
                    float CurrentRelationFromTargetToMe = RelatedFirstRace.GetData().State.GetAttitude( ParentNode.Owner.Type );

                    BodyText += "\n" + String.Format( Language.Current.GetValue( "DispatchProgressPart_RelationsDispatch_Negative" ),
                        ParentNode.Owner.Name,
                        RelatedFirstRace.GetData().NamePlural,
                        DispatchAttitudeShiftFromClientToRelated.ToString( "0.#" ),
                        DispatchAttitudeShiftFromRelatedToClient.ToString( "0.#" ),
                        CurrentRelationFromMeToTarget.ToString( "0.##" ),
                        CurrentRelationFromTargetToMe.ToString( "0.##" ),
                        AttitudeRangeTypeData.GetRangeFor( CurrentRelationFromMeToTarget ).GetData().Name,
                        AttitudeRangeTypeData.GetRangeFor( CurrentRelationFromTargetToMe ).GetData().Name );
                }
                break;

            case ContractType.AssistWithArmadaConstruction:
                {
                    // Each percentage starts at 100 and is scaled by the completed fraction only
                    // when a total is set. A node that requires no months therefore reads as 100
                    // percent, and no division by zero occurs.
                    float DispatchConstructionAsPercent = 100;
                    if ( ParentNode.ArmadaConstructionMonthsTotalMonthsRequired > 0 )
                        DispatchConstructionAsPercent *= ( ParentNode.ArmadaConstructionMonthsTotalMonthsRequired - ParentNode.ArmadaConstructionMonthsRemaining ) / ParentNode.ArmadaConstructionMonthsTotalMonthsRequired;
                    float DispatchImprovementAsPercent = 100;
                    if ( ParentNode.ArmadaImprovementMonthsTotalMonthsRequired > 0 )
                        DispatchImprovementAsPercent *= ( ParentNode.ArmadaImprovementMonthsTotalMonthsRequired - ParentNode.ArmadaImprovementMonthsRemaining ) / ParentNode.ArmadaImprovementMonthsTotalMonthsRequired;
                    BodyText += "\n" + String.Format( Language.Current.GetValue( "DispatchProgressPart_AssistWithArmadaConstruction" ),
                        (int)Mathf.FloorToInt( DispatchConstructionAsPercent ),
                        (int)Mathf.FloorToInt( DispatchImprovementAsPercent ) );
                }
                break;
            // Progress-based types add no line of their own; their report is just the credit and
            // influence lines above.
            case ContractType.CooperativeResearchTechnology:
            case ContractType.CooperativeSpaceOutpostDevelopment:
            case ContractType.PersonalSpaceOutpostDevelopment_BlackMarket:
            case ContractType.PersonalSpaceOutpostDevelopment_AtMyPlanet:
            case ContractType.PersonalResearchTechnology_BlackMarket:
            case ContractType.LearnTechnologyFromRace:
            case ContractType.PersonalResearchTechnology_AtMyPlanet:
            case ContractType.PropertyDevelopment_NotPlayerOwned:
            case ContractType.PropertyDevelopment_PlayerOwned:
                break;
            case ContractType.SupportGroundInvasion_NotPlayerTroops:
            case ContractType.SupportGroundInvasion_PlayerTroops:
                BodyText += "\n" + Language.Current.GetValue( "DispatchProgressPart_GroundInvasionSupport" );
                break;
            case ContractType.SupportGroundDefense:
                BodyText += "\n" + Language.Current.GetValue( "DispatchProgressPart_GroundDefenseSupport" );
                break;
            case ContractType.OrbitalBombing:
                {
                    int AmountBuilt = 0;
                    // AmountBuilt sums every count in DispatchBuildingsDestroyed, giving the total
                    // buildings destroyed across all building types.
                    for ( int i = 0; i < DispatchBuildingsDestroyed.GetPairCount(); i++ )
                        AmountBuilt += DispatchBuildingsDestroyed.GetPairByIndex( i ).Value;
                    BodyText += "\n" + String.Format( Language.Current.GetValue( "DispatchProgressPart_OrbitalBombing" ),
                        Mathf.FloorToInt( DispatchPopulationKilled ).ToString( "#,##0" ),
                        AmountBuilt.ToString( "#,##0" ) );
                }
                break;
            case ContractType.HarvestSpaceJunk_NotPlayerOwned:
            case ContractType.HarvestSpaceJunk_PlayerOwned:
                BodyText += "\n" + String.Format( Language.Current.GetValue( "DispatchProgressPart_HarvestSpaceJunk" ),
                    DispatchSpaceJunkRemoved );
                break;
            case ContractType.ExpandUsableLandArea_NotPlayerOwned:
            case ContractType.ExpandUsableLandArea_PlayerOwned:
                BodyText += "\n" + String.Format( Language.Current.GetValue( "DispatchProgressPart_ExpandUsableLandArea" ),
                    DispatchUnusableLandConverted );
                break;
            case ContractType.TacticalSupportForResistanceFighters:
                BodyText += "\n" + Language.Current.GetValue( "DispatchProgressPart_GroundInvasionSupport" );
                break;
            // These listed types and any type not handled above return only a fallback message
            // naming the type.
            case ContractType.Quest_StealCureFromObscuraHideout:
            case ContractType.Quest_StealGreatWealthFromObscuraHideout:
            case ContractType.Quest_StealMedicalMarvelFromObscuraHideout:
            case ContractType.Quest_StealEnvironmentalPurifierFromObscuraHideout:
            case ContractType.Quest_StealEuphoriaSerumFromObscuraHideout:
            case ContractType.Quest_SpacefaringThroughDestruction:
            case ContractType.Quest_DeliverTerraformingSpecs:
            case ContractType.DropOffExpatriates:
            case ContractType.DropOffResistanceFighters:
            case ContractType.CombatPractice:
            case ContractType.PlaceAttackBeacon:
            case ContractType.RemoveAttackBeacon:
            default:
                return "No GetDispatchDetailsString defined for " + TypeData.Type;
        }
        return BodyText;
    }
    #endregion GetDispatchDetailsString

    #region DoDispatchDayLogic
    /// <summary>
    /// Advances the contract by one step. Once DispatchCheckForTermination reports a conclusion, it
    /// returns at once without touching anything, not even elapsed time. Otherwise it applies the
    /// type's effect, then pays credits and influence unless ShouldEndASAP was set, then clears
    /// client-only totals for self contracts and adds 0.05 months. IsFromGoons only suppresses the
    /// credit payment.
    /// </summary>
    public void DoDispatchDayLogic( bool IsFromGoons )
    {
        if ( DispatchCheckForTermination() != ContractConclusionType.NotConcluded )
            return;

        bool ShouldEndASAP = false;

        // Cooperative research on a tech the owner already knows is flagged so no further credit
        // or influence is paid. The switch below still adds research progress for it.
        if ( TypeData.Type == ContractType.CooperativeResearchTechnology && ParentNode.Owner.State.ResearchedTechs[RelatedTechType] )
            ShouldEndASAP = true;

        // Scales this step's credit and influence. Progress types set it to the reward multiplier
        // of what is being built, and land expansion sets it to the manufacturing multiplier; it
        // stays 1 for every other type.
        float ImportanceAdjusterByTechAmount = 1;

        switch ( TypeData.Type )
        {
            case ContractType.MineUncolonizedMoon_AtMyPlanet:
                {
                    // Player-owned mining sends all 6 units to the player's cargo and counts all
                    // of them in the player total.
                    int AmountToGain = 6;
                    World.Instance.PlayerResourceCargo[RelatedResourceType] += AmountToGain;
                    DispatchPlayerResourcesChange += AmountToGain;
                }
                break;
            case ContractType.MineUncolonizedMoon_NotPlayerOwned:
                {
                    // Mining for another owner adds 5 to the node store and gives the player 1.
                    // With the ResourceDiversion tech the player gets 2 and the client total
                    // records 4 instead of 5.
                    int ForTheClient = 5;
                    ParentNode.AddToStoredResourceAmount( RelatedResourceType, ForTheClient );
                    int ForMe = 1;
                    if ( World.Instance.PlayerTechs[TechType.Exp2_Hydral_ResourceDiversion] )
                    {
                        ForTheClient--;
                        ForMe++;
                    }
                    World.Instance.PlayerResourceCargo[RelatedResourceType] += ForMe;
                    DispatchPlayerResourcesChange += ForMe;
                    DispatchClientResourcesGained += ForTheClient;
                }
                break;
            case ContractType.RCIDispatch_Economy_Positive:
            case ContractType.RCIDispatch_Environment_Positive:
            case ContractType.RCIDispatch_Medical_Positive:
            case ContractType.RCIDispatch_PublicOrder_Positive:
                // A false result from the RCI step stops payouts. When the step succeeds at a
                // player-owned node that spends a resource, 2 units leave the node store and
                // DispatchPlayerResourcesChange records them as a positive amount spent.
                if ( !Helper_DoRCIDispatchStep( 1, true, false ) )
                    ShouldEndASAP = true;
                else
                    if ( ParentNode.GetIsPlayerOwned( true ) && TypeData.SpendsResourceType != PlanetRawResourceType.None )
                {
                    ParentNode.AddToStoredResourceAmount( TypeData.SpendsResourceType, -2 );
                    DispatchPlayerResourcesChange += 2;
                }
                break;
            case ContractType.RCIDispatch_Economy_Negative:
            case ContractType.RCIDispatch_Environment_Negative:
            case ContractType.RCIDispatch_Medical_Negative:
            case ContractType.RCIDispatch_PublicOrder_Negative:
                // Negative RCI contracts spend no resources; only the step's success decides
                // whether payouts continue.
                if ( !Helper_DoRCIDispatchStep( 1, false, false ) )
                    ShouldEndASAP = true;
                break;
            case ContractType.AttitudeDispatch_Increase:
                // A false return from the relations step withholds this step's payouts.
                if ( !Helper_DoRelationsDispatchStep( 1, false ) )
                    ShouldEndASAP = true;
                break;
            case ContractType.AttitudeDispatch_Decrease:
                if ( !Helper_DoRelationsDispatchStep( 1, false ) )
                    ShouldEndASAP = true;
                break;
            case ContractType.CooperativeResearchTechnology:
            case ContractType.PersonalResearchTechnology_BlackMarket:
            case ContractType.LearnTechnologyFromRace:
            case ContractType.PersonalResearchTechnology_AtMyPlanet:
                // Each step adds 0.05 to the world-wide progress for the tech, so 20 steps add a
                // full 1.0. The tech's per-month reward multiplier then scales today's payout.
                World.Instance.PartialTechDispatchProgress[RelatedTechType] += 0.05f;
                ImportanceAdjusterByTechAmount = RelatedTechType.GetData().GetEffectiveRewardMultiplierPerMonth();
                break;
            case ContractType.CooperativeSpaceOutpostDevelopment:
            case ContractType.PersonalSpaceOutpostDevelopment_BlackMarket:
            case ContractType.PersonalSpaceOutpostDevelopment_AtMyPlanet:
                // Outpost progress is kept on the owner race's state rather than on the world,
                // keyed by node type.
                ParentNode.Owner.State.PartialOutpostDispatchProgress[RelatedNodeType] += 0.05f;
                ImportanceAdjusterByTechAmount = RelatedNodeType.GetData().GetEffectiveRewardMultiplierPerMonth();
                break;
            case ContractType.PropertyDevelopment_NotPlayerOwned:
            case ContractType.PropertyDevelopment_PlayerOwned:
                // Building progress is kept on the node itself, keyed by building type.
                ParentNode.PartialConstructionDispatchProgress[RelatedBuildingType] += 0.05f;
                ImportanceAdjusterByTechAmount = RelatedBuildingType.GetData().GetEffectiveRewardMultiplierPerMonth();
                break;
            case ContractType.HarvestSpaceJunk_NotPlayerOwned:
            case ContractType.HarvestSpaceJunk_PlayerOwned:
                {
                    // Base removal is 2, or RoundToInt(2 * 1.5) = 3 with IndustrialTractorBeams,
                    // then capped at the junk left. With 1 unit of buildup only 1 is removed, and
                    // at 0 the step removes nothing.
                    int SpaceJunkRemoved = 2;
                    if ( World.Instance.PlayerTechs[TechType.IndustrialTractorBeams] )
                        SpaceJunkRemoved = Mathf.RoundToInt( SpaceJunkRemoved * 1.5f );
                    if ( SpaceJunkRemoved > ParentNode.SpaceJunkBuildup )
                        SpaceJunkRemoved = ParentNode.SpaceJunkBuildup;
                    ParentNode.SpaceJunkBuildup -= SpaceJunkRemoved;
                    DispatchSpaceJunkRemoved += SpaceJunkRemoved;
                }
                break;
            case ContractType.ExpandUsableLandArea_NotPlayerOwned:
            case ContractType.ExpandUsableLandArea_PlayerOwned:
                // The same manufacturing multiplier sizes the land converted and scales this
                // step's payout.
                ImportanceAdjusterByTechAmount = World.Instance.GetManufacturingMultiplier( World.Instance.PlayerTechs, RaceType.None, false );
                // The amount is capped at the remaining unusable land and moved to usable land, so
                // total land is unchanged. At 0 unusable land the step converts nothing.
                int AmountOfLand = Helper_GetDailyAmountForExpandUsableLandArea();
                if ( AmountOfLand > ParentNode.UnusableLandArea )
                    AmountOfLand = ParentNode.UnusableLandArea;
                ParentNode.UnusableLandArea -= AmountOfLand;
                ParentNode.UsableLandArea += AmountOfLand;
                DispatchUnusableLandConverted += AmountOfLand;
                //abet the enemy
                if ( TypeData.AbettingTheEnemyIsAllowed && !ParentNode.GetIsPlayerOwned( true ) )
                    ClientRace.GetData().State.CheckForAbettingTheEnemyCascadeInfluence( TypeData.Dispatch_InfluenceToGainPerDay, false );
                break;
            case ContractType.OrbitalBombing:
                {
                    // DispatchPopulationKilled is a float that carries fractional kills from step
                    // to step, and only whole units crossed in this step are killed. Example: 2.7
                    // plus an effect of 0.6 gives 3.3; the floors are 2 and 3, so 1 is killed.
                    int PopBeforeAnyKill = Mathf.FloorToInt( DispatchPopulationKilled );
                    DispatchPopulationKilled += GetDispatchBombingEffect();
                    int PopThisIterationShouldKill = Mathf.FloorToInt( DispatchPopulationKilled ) - PopBeforeAnyKill;
                    if ( PopThisIterationShouldKill > 0 )
                    {
                        // When KillPopulation reports fewer deaths than asked, the shortfall is
                        // subtracted from the total so it matches the deaths actually applied
                        // while keeping the fraction.
                        int Killed = ParentNode.KillPopulation( PopThisIterationShouldKill, false, true, true, true );
                        if ( Killed < PopThisIterationShouldKill )
                            DispatchPopulationKilled -= ( PopThisIterationShouldKill - Killed );
                    }
                    // The building chance is the node's percent chance times the defender
                    // multiplier, floored to a whole number and compared against a CombatRandom
                    // roll.
                    int Chance = Mathf.FloorToInt( ParentNode.GetPercentChanceToBombBuilding() * GetDefenderMultiplierForDispatchBombingEffect() );
                    if ( World.Instance.CombatRandom.Next( 0, 100 ) <= Chance )
                    {
                        NodeBuildingType TypeBroke = ParentNode.DestroyRandomBuilding();
                        // None means no building was destroyed, so nothing is counted.
                        if ( TypeBroke != NodeBuildingType.None )
                            DispatchBuildingsDestroyed[TypeBroke]++;
                    }
                }
                break;
            // Resistance support has no daily effect here; it still receives the payouts below.
            case ContractType.TacticalSupportForResistanceFighters:
                break;
            // Quest and single-action types have no daily effect here; they still receive the
            // credit and influence payouts below.
            case ContractType.Quest_StealCureFromObscuraHideout:
            case ContractType.Quest_StealGreatWealthFromObscuraHideout:
            case ContractType.Quest_StealMedicalMarvelFromObscuraHideout:
            case ContractType.Quest_StealEnvironmentalPurifierFromObscuraHideout:
            case ContractType.Quest_StealEuphoriaSerumFromObscuraHideout:
            case ContractType.Quest_SpacefaringThroughDestruction:
            case ContractType.Quest_DeliverTerraformingSpecs:
            case ContractType.DropOffExpatriates:
            case ContractType.DropOffResistanceFighters:
            case ContractType.CombatPractice:
            case ContractType.PlaceAttackBeacon:
            case ContractType.RemoveAttackBeacon:
                break;
            default:
                break;
        }
        // ShouldEndASAP withholds both payouts for this step, but elapsed time still advances at
        // the end.
        if ( !ShouldEndASAP )
        {
            if ( !IsFromGoons )
            {
                // A per-day maximum of 0 marks a type with no credit income, so no random draw is
                // made.
                if ( TypeData.Dispatch_CreditMaxToGainPerDay == 0 )
                {
                }
                else
                {
                    // Credits are drawn between the effective minimum and maximum, then multiplied
                    // by the importance adjuster. The result is added both to the world's credit
                    // and to the contract's running total.
                    float CreditsPreMult = Configuration.PermanentRandom.NextFloat( GetEffectiveDispatchCreditsMinToGainPerDay(), GetEffectiveDispatchCreditsMaxToGainPerDay() );
                    float CreditsPostMult = CreditsPreMult * ImportanceAdjusterByTechAmount;
                    World.Instance.Credit += CreditsPostMult;
                    DispatchCreditGained += CreditsPostMult;
                }
            }
            // Influence is paid only when the type has positive influence per day, names a factor
            // and the node is not player-owned.
            if ( TypeData.Dispatch_InfluenceToGainPerDay > 0 && TypeData.Dispatch_InfluenceTypeToGain != InfluenceFactorType.None && !ParentNode.GetIsPlayerOwned( true ) )
            {
                // Example: 2 per day with an adjuster of 1.5 gives 3, and the Moxie tech raises
                // that to 3.3.
                float Influence = TypeData.Dispatch_InfluenceToGainPerDay * ImportanceAdjusterByTechAmount;
                if ( World.Instance.PlayerTechs[TechType.Exp2_Hydral_Moxie] )
                {
                    Influence *= 1.1f;
                }
                // The total grows by the value ShiftInfluence returns rather than by Influence
                // itself. The factor is stored alongside it.
                DispatchInfluenceGained += ParentNode.Owner.State.ShiftInfluence( TypeData.Dispatch_InfluenceTypeToGain, Influence, false );
                DispatchInfluenceFactor = TypeData.Dispatch_InfluenceTypeToGain;
            }
        }

        // Self contracts keep no client-side totals; they are zeroed after every step, matching
        // the report, which leaves those lines out.
        if ( IsContractingForSelf )
        {
            DispatchInfluenceGained = 0;
            DispatchClientResourcesGained = 0;
        }
        // Each step counts as a twentieth of a month, so 20 steps make 1.0 elapsed month.
        DispatchMonthsElapsed += 0.05f;
    }
    /// <summary>
    /// Daily land conversion is 2.5 times the manufacturing multiplier, rounded up. A multiplier of
    /// 1 gives ceil(2.5) = 3, and 1.5 gives ceil(3.75) = 4.
    /// </summary>
    private static int Helper_GetDailyAmountForExpandUsableLandArea()
    {
        return Mathf.CeilToInt( 2.5f * World.Instance.GetManufacturingMultiplier( World.Instance.PlayerTechs, RaceType.None, false ) );
    }
    #endregion DoDispatchDayLogic

    #region GetDispatchDurationInMonths
    /// <summary>
    /// Gives the expected length in months for research, outpost and building contracts from the
    /// related type's data. It returns 0 when no related type is set and -1 for every other
    /// contract type.
    /// </summary>
    public float GetDispatchDurationInMonths()
    {
        switch ( TypeData.Type )
        {
            case ContractType.CooperativeResearchTechnology:
            case ContractType.PersonalResearchTechnology_BlackMarket:
            case ContractType.LearnTechnologyFromRace:
            case ContractType.PersonalResearchTechnology_AtMyPlanet:
                if ( RelatedTechType != TechType.None )
                    return RelatedTechType.GetData().GetEffectiveDispatchDurationToResearchWithRace( ParentNode.Owner.Type, ParentNode.TypeData.Type );
                else
                    return 0;
            case ContractType.CooperativeSpaceOutpostDevelopment:
                // Cooperative outpost development passes false to the build-duration query, and
                // the two personal variants pass true.
                if ( RelatedNodeType != MetaMapNodeType.None )
                    return RelatedNodeType.GetData().GetEffectiveDispatchDurationToBuild( false );
                else
                    return 0;
            case ContractType.PersonalSpaceOutpostDevelopment_BlackMarket:
            case ContractType.PersonalSpaceOutpostDevelopment_AtMyPlanet:
                if ( RelatedNodeType != MetaMapNodeType.None )
                    return RelatedNodeType.GetData().GetEffectiveDispatchDurationToBuild( true );
                else
                    return 0;
            case ContractType.PropertyDevelopment_NotPlayerOwned:
            case ContractType.PropertyDevelopment_PlayerOwned:
                if ( RelatedBuildingType != NodeBuildingType.None )
                    return RelatedBuildingType.GetData().GetEffectiveDispatchDurationToBuild();
                else
                    return 0;
            // These two explicitly return -1, the same value every unlisted type gets from the
            // line after the switch.
            case ContractType.HarvestSpaceJunk_PlayerOwned:
            case ContractType.ExpandUsableLandArea_PlayerOwned:
                return -1;
        }
        return -1;
    }
    #endregion GetDispatchDurationInMonths

    #region Consequences Init and Logic
    /// <summary>
    /// Adds a consequence to the list, or folds it into a matching entry of the same type and
    /// returns that entry instead. Merged entries are changed in place, so any holder of the
    /// returned reference sees the combined values. The switch picks at most one mode; types in no
    /// group are always appended.
    /// </summary>
    private static Consequence Helper_AddConsequence_AddToList( ConsequenceType Type, string[] FormatParameters, List<Consequence> consequencesList, bool IsOnlyForPrediction )
    {
        bool HandleByReplacingNumbers = false;
        bool HandleByNoActuallyJustNoThisisGarbage = false;
        bool HandleByOnlyAllowingOneChange = false;
        switch ( Type )
        {
            case ConsequenceType.PeltianVotingProxies:
            case ConsequenceType.GainedInfluence:
            case ConsequenceType.LostInfluence:
            case ConsequenceType.PredictionOnly_LostInfluenceFromDisseminationOfSpacefaringTech:
                // These types merge when every non-numeric parameter matches exactly, and their
                // numeric parameters are then summed.
                HandleByReplacingNumbers = true;
                break;
            case ConsequenceType.InfluenceChanges:
            case ConsequenceType.AttitudeChanges:
            case ConsequenceType.BetrayalAmountChange:
                // These types merge on their leading parameters and rebuild derived values at
                // fixed indexes.
                HandleByNoActuallyJustNoThisisGarbage = true;
                break;
            case ConsequenceType.UnableToImproveAttitude:
            case ConsequenceType.UnableToImproveInfluence:
                // These types are deduplicated: an identical existing entry is returned unchanged
                // and nothing is added.
                HandleByOnlyAllowingOneChange = true;
                break;
        }
        // An entry matches only if both parameter arrays exist, have the same length and are equal
        // slot by slot, with null matching only null. Without a match, control falls through to
        // append a new entry.
        if ( HandleByOnlyAllowingOneChange )
        {
            for ( int i = 0; i < consequencesList.Count; i++ )
            {
                Consequence con = consequencesList[i];
                if ( con.TypeData.Type != Type )
                    continue;
                if ( con.FormatParameters != null && FormatParameters != null )
                {
                    if ( con.FormatParameters.Length != FormatParameters.Length )
                        continue;
                    bool Unequal = false;
                    for ( int p = 0; p < con.FormatParameters.Length; p++ )
                    {
                        if ( con.FormatParameters[p] == null && FormatParameters[p] == null )
                            continue;
                        if ( con.FormatParameters[p] == null || FormatParameters[p] == null )
                        {
                            Unequal = true;
                            break;
                        }
                        if ( con.FormatParameters[p] != FormatParameters[p] )
                        {
                            Unequal = true;
                            break;
                        }
                    }
                    if ( Unequal )
                        continue;
                }
                else
                    continue;
                return con;
            }
        }
        // Here any two slots that both parse as integers count as equal, so "5" and "12" match.
        // Other slots must be identical character by character, and a null array on either side
        // never matches.
        if ( HandleByReplacingNumbers )
        {
            for ( int i = 0; i < consequencesList.Count; i++ )
            {
                Consequence con = consequencesList[i];
                if ( con.TypeData.Type != Type )
                    continue;
                if ( con.FormatParameters != null && FormatParameters != null )
                {
                    if ( con.FormatParameters.Length != FormatParameters.Length )
                        continue;
                    bool Unequal = false;
                    for ( int p = 0; p < con.FormatParameters.Length; p++ )
                    {
                        if ( con.FormatParameters[p] == null && FormatParameters[p] == null )
                            continue;
                        if ( con.FormatParameters[p] == null || FormatParameters[p] == null )
                        {
                            Unequal = true;
                            break;
                        }
                        int NumOnly0, NumOnly1;
                        if ( Int32.TryParse( con.FormatParameters[p], out NumOnly0 ) && Int32.TryParse( FormatParameters[p], out NumOnly1 ) )
                            continue;
                        if ( con.FormatParameters[p].Length != FormatParameters[p].Length )
                        {
                            Unequal = true;
                            break;
                        }
                        for ( int i2 = 0; i2 < con.FormatParameters[p].Length; i2++ )
                        {
                            if ( con.FormatParameters[p][i2] == FormatParameters[p][i2] )
                                continue;
                            Unequal = true;
                            break;
                        }
                        if ( Unequal )
                            break;
                    }
                    if ( Unequal )
                        continue;
                    // After a match, the influence types overwrite slots 3 and 4 with the new
                    // values. Every other slot where both values parse as integers is summed, so
                    // "5" and "3" become "8". Non-numeric slots keep the existing text.
                    for ( int p = 0; p < con.FormatParameters.Length; p++ )
                    {
                        if ( con.FormatParameters[p] == null || FormatParameters[p] == null )
                            continue;
                        switch ( Type )
                        {
                            case ConsequenceType.GainedInfluence:
                            case ConsequenceType.LostInfluence:
                            case ConsequenceType.PredictionOnly_LostInfluenceFromDisseminationOfSpacefaringTech:
                                if ( p == 3 || p == 4 )
                                {
                                    con.FormatParameters[p] = FormatParameters[p];
                                    continue;
                                }
                                break;
                        }
                        int Num0, Num1;
                        if ( !Int32.TryParse( con.FormatParameters[p], out Num0 ) )
                            continue;
                        if ( !Int32.TryParse( FormatParameters[p], out Num1 ) )
                            continue;
                        string Combo = ( Num0 + Num1 ).ToString();
                        con.FormatParameters[p] = Combo;
                    }
                }
                else
                    continue;
                return con;
            }
        }
        else if ( HandleByNoActuallyJustNoThisisGarbage )
        {
            // A null array or a length mismatch skips an entry. Otherwise a type-specific check on
            // the leading parameters decides the match, and a failed check moves on to the next
            // entry.
            for ( int i = 0; i < consequencesList.Count; i++ )
            {
                Consequence con = consequencesList[i];
                if ( con.TypeData.Type != Type )
                    continue;
                if ( con.FormatParameters != null && FormatParameters != null )
                {
                    if ( con.FormatParameters.Length != FormatParameters.Length )
                        continue;
                    switch ( Type )
                    {
                        case ConsequenceType.InfluenceChanges:
                            // In prediction, slot 3 accumulates the new slot 1 and slot 5 is
                            // re-derived from it; otherwise slots 3 and 5 are copied from the new
                            // entry. Slot 1 is then recomputed as slot 3 minus slot 2. Example in
                            // prediction: with existing slots 2 and 3 at 10 and 12 and a new slot
                            // 1 of 3, slot 3 becomes 15 and slot 1 becomes 5.
                            if ( DoParametersMatchBefore( con.FormatParameters, FormatParameters, 1 ) )
                            {
                                if ( IsOnlyForPrediction )
                                {
                                    con.FormatParameters[3] = ( ParseDoubleAtIndex( con.FormatParameters, 3 ) + ParseDoubleAtIndex( FormatParameters, 1 ) ).ToString( "#,##0.##" );
                                    con.FormatParameters[5] = InfluenceRangeTypeData.GetRangeFor( (float)ParseDoubleAtIndex( con.FormatParameters, 3 ) ).GetData().Name;
                                }
                                else
                                {
                                    con.FormatParameters[3] = FormatParameters[3];
                                    con.FormatParameters[5] = FormatParameters[5];
                                }
                                con.FormatParameters[1] = ( ParseDoubleAtIndex( con.FormatParameters, 3 ) - ParseDoubleAtIndex( con.FormatParameters, 2 ) ).ToString( "#,##0.##" );
                                return con;
                            }
                            break;
                        case ConsequenceType.AttitudeChanges:
                            // Slots 2 and 3 are combined from both entries. Slots 6 and 7 are then
                            // rebuilt from slots 2 and 4 and from slots 3 and 5 of the merged
                            // entry. The range names in slots 10 and 11 are re-derived from slots
                            // 4 and 5, which the merge leaves as they were.
                            if ( DoParametersMatchBefore( con.FormatParameters, FormatParameters, 2 ) )
                            {
                                con.FormatParameters[2] = AddDoubleAtIndex( con.FormatParameters, FormatParameters, 2 );
                                con.FormatParameters[3] = AddDoubleAtIndex( con.FormatParameters, FormatParameters, 3 );
                                con.FormatParameters[6] = AddDoublesAtIndexes( con.FormatParameters, 2, 4 );
                                con.FormatParameters[7] = AddDoublesAtIndexes( con.FormatParameters, 3, 5 );

                                con.FormatParameters[10] = AttitudeRangeTypeData.GetRangeFor( (float)ParseDoubleAtIndex( con.FormatParameters, 4 ) ).GetData().Name;
                                con.FormatParameters[11] = AttitudeRangeTypeData.GetRangeFor( (float)ParseDoubleAtIndex( con.FormatParameters, 5 ) ).GetData().Name;
                                return con;
                            }
                            break;
                        case ConsequenceType.BetrayalAmountChange:
                            // Slot 1 is combined from both entries, then slot 3 is rebuilt from
                            // slots 1 and 2 of the merged entry.
                            if ( DoParametersMatchBefore( con.FormatParameters, FormatParameters, 1 ) )
                            {
                                con.FormatParameters[1] = AddDoubleAtIndex( con.FormatParameters, FormatParameters, 1 );
                                con.FormatParameters[3] = AddDoublesAtIndexes( con.FormatParameters, 1, 2 );
                                return con;
                            }
                            break;
                    }
                }
            }
        }
        
        // Reached when no mode found a match or the type is in no group. The new consequence is
        // appended and returned.
        Consequence toReturn = Consequence.Create( Type, FormatParameters );
        consequencesList.Add( toReturn );
        return toReturn;
    }
    #endregion Consequences Init and Logic
}
