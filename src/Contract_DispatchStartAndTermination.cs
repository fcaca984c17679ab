/*
 * Starts and ends a contract's dispatch phase. DoDispatchStartLogic clears every planet and
 * outpost's attack-notification date. For construction and research contracts it also sets the
 * goons to spend, resumes from any stored partial progress, charges construction resources only on
 * a fresh start, and runs DoDispatchDayLogic ahead by a tick count taken from the expected
 * duration. It then clamps the elapsed months and records them as the starting point.
 * DispatchCheckForTermination then reports whether the dispatch is won, over without result, or
 * still running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public partial class Contract {
  public void DoDispatchStartLogic() {
    // Reset to 0 on every planet and outpost, whatever the contract type.
    World.Instance.DoForPlanetsAndOutposts(delegate (MetaMapNode node) {
      node.LastDateOfAttackDuringDispatchNotification = 0f;
    });

    // Starts at 0 so types not handled below (space junk, land area, RCI, attitude, ground
    // support) begin with no elapsed time; the handled cases overwrite it with stored progress.
    DispatchMonthsElapsed = 0;
    switch ( TypeData.Type ) {
      case ContractType.CooperativeSpaceOutpostDevelopment:
        // Progress is tested before it is copied into DispatchMonthsElapsed so the resource charge
        // below happens only when nothing was stored; a resumed outpost is not charged twice.
        bool IsAlreadyStarted = ParentNode.Owner.State.PartialOutpostDispatchProgress[RelatedNodeType] > 0f;
        float DispatchOutpostCost, DispatchOutpostDuration;
        // The boolean is false here and true in both personal outpost cases; the goon cost and
        // duration come back through the out parameters.
        RelatedNodeType.GetData().GetExpectedBuildingDispatchDurationWithConstructionWorkers(ParentNode, false, out DispatchOutpostCost, out DispatchOutpostDuration);
        DispatchGoonsToSpend = DispatchOutpostCost;
        DispatchMonthsElapsed = ParentNode.Owner.State.PartialOutpostDispatchProgress[RelatedNodeType];
        if ( !IsAlreadyStarted )
          ParentNode.AddToStoredResourceAmount( RelatedNodeType.GetData().ResourceTypeRequiredForPaidConstruction, -RelatedNodeType.GetData().ResourceCountRequiredForPaidConstruction_Player );

        // The duration is scaled by 20 and rounded up to a tick count, e.g. 2.3 gives 46 calls and
        // 2.31 gives CeilToInt(46.2) = 47; each call runs DoDispatchDayLogic(true) immediately.
        int DispatchOutpostTicksInDaysFormat = Mathf.CeilToInt( DispatchOutpostDuration * 20f );
        for ( int i = 0; i < DispatchOutpostTicksInDaysFormat; i++ )
          DoDispatchDayLogic( true );

        break;
      // Like the cooperative case but passes true and never deducts construction resources from
      // the parent node.
      case ContractType.PersonalSpaceOutpostDevelopment_BlackMarket:
        bool IsAlreadyStartedForOutpost = ParentNode.Owner.State.PartialOutpostDispatchProgress[RelatedNodeType] > 0f;
        float DispatchOutpostCostForBlackMarketBill, DispatchOutpostDurationForBlackMarketBill;
        RelatedNodeType.GetData().GetExpectedBuildingDispatchDurationWithConstructionWorkers(ParentNode, true, out DispatchOutpostCostForBlackMarketBill, out DispatchOutpostDurationForBlackMarketBill);
        DispatchGoonsToSpend = DispatchOutpostCostForBlackMarketBill;
        DispatchMonthsElapsed = ParentNode.Owner.State.PartialOutpostDispatchProgress[RelatedNodeType];

        int DispatchOutpostTicksInDaysFormatForBlackMarketsBill = Mathf.CeilToInt( DispatchOutpostDurationForBlackMarketBill * 20f );
        for ( int i = 0; i < DispatchOutpostTicksInDaysFormatForBlackMarketsBill; i++ )
          DoDispatchDayLogic( true );
        break;
      // Like the cooperative case but passes true; resources are still deducted when no progress
      // was stored.
      case ContractType.PersonalSpaceOutpostDevelopment_AtMyPlanet:
        bool IsAlreadyStartedForOutpostAtMyPlanet = ParentNode.Owner.State.PartialOutpostDispatchProgress[RelatedNodeType] > 0f;
        float DispatchOutpostCostForPlayerConstructionAtMyPlanet, DispatchOutpostDurationForPlayerConstructionAtMyPlanet;
        RelatedNodeType.GetData().GetExpectedBuildingDispatchDurationWithConstructionWorkers(ParentNode, true, out DispatchOutpostCostForPlayerConstructionAtMyPlanet, out DispatchOutpostDurationForPlayerConstructionAtMyPlanet);
        DispatchGoonsToSpend = DispatchOutpostCostForPlayerConstructionAtMyPlanet;
        DispatchMonthsElapsed = ParentNode.Owner.State.PartialOutpostDispatchProgress[RelatedNodeType];
        if ( !IsAlreadyStartedForOutpostAtMyPlanet )
          ParentNode.AddToStoredResourceAmount( RelatedNodeType.GetData().ResourceTypeRequiredForPaidConstruction, -RelatedNodeType.GetData().ResourceCountRequiredForPaidConstruction_Player );
        
        int DispatchOutpostTicksInDaysFormatForPlayerConstructionAtMyPlanet = Mathf.CeilToInt( DispatchOutpostDurationForPlayerConstructionAtMyPlanet * 20f );
        for ( int i = 0; i < DispatchOutpostTicksInDaysFormatForPlayerConstructionAtMyPlanet; i++ )
          DoDispatchDayLogic( true );
        break;
      case ContractType.PropertyDevelopment_NotPlayerOwned:
      case ContractType.PropertyDevelopment_PlayerOwned:
        // Property development keeps progress per building type on the node itself rather than in
        // the owner's state, and uses the building overload that takes no boolean.
        bool IsAlreadyStartedForDevelopment = ParentNode.PartialConstructionDispatchProgress[RelatedBuildingType] > 0f;
        float DispatchDevelopmentCost, DispatchDevelopmentDuration;
        RelatedBuildingType.GetData().GetExpectedBuildingDispatchDurationWithConstructionWorkers( ParentNode, out DispatchDevelopmentCost, out DispatchDevelopmentDuration );
        DispatchGoonsToSpend = DispatchDevelopmentCost;
        DispatchMonthsElapsed = ParentNode.PartialConstructionDispatchProgress[RelatedBuildingType];
        if ( !IsAlreadyStartedForDevelopment )
          ParentNode.AddToStoredResourceAmount( RelatedBuildingType.GetData().ResourceTypeRequiredForPaidConstruction, -RelatedBuildingType.GetData().ResourceCountRequiredForPaidConstruction_Player );

        int DispatchDevelopmentTicksInDaysFormat = Mathf.CeilToInt( DispatchDevelopmentDuration * 20f );
        for ( int i = 0; i < DispatchDevelopmentTicksInDaysFormat; i++ )
          DoDispatchDayLogic( true );
        break;
      case ContractType.CooperativeResearchTechnology:
      case ContractType.PersonalResearchTechnology_BlackMarket:
      case ContractType.LearnTechnologyFromRace:
      case ContractType.PersonalResearchTechnology_AtMyPlanet:
        float scientistsrequired, duration;
        // Research progress is read from the world-wide PartialTechDispatchProgress rather than
        // from the node or owner, no resources are charged, and the required scientists become the
        // goons to spend.
        RelatedTechType.GetData().GetExpectedTechDispatchDurationWithScientists( ParentNode.Owner.Type, ParentNode.TypeData.Type, out scientistsrequired, out duration, null );
        DispatchGoonsToSpend = scientistsrequired;
        DispatchMonthsElapsed = World.Instance.PartialTechDispatchProgress[RelatedTechType];
        int ticks = Mathf.CeilToInt( duration * 20f );
        for ( int i = 0; i < ticks; i++ )
          DoDispatchDayLogic( true );
        break;
      // Nothing is set up for these types, so DispatchMonthsElapsed stays 0 and no day logic runs
      // ahead.
      case ContractType.HarvestSpaceJunk_NotPlayerOwned:
      case ContractType.HarvestSpaceJunk_PlayerOwned:
      break;
      case ContractType.ExpandUsableLandArea_NotPlayerOwned:
      case ContractType.ExpandUsableLandArea_PlayerOwned:
        break;
    }

    // A negative duration skips the clamp. If stored progress already reaches the duration it is
    // pulled one month short, e.g. duration 6 with 7 elapsed becomes 5, so the first check in
    // DispatchCheckForTermination does not end the dispatch at once.
    float DispatchDuration = this.GetDispatchDurationInMonths();
    if ( DispatchDuration >= 0f ) {
      if ( DispatchMonthsElapsed > 0f )  if ( DispatchMonthsElapsed >= DispatchDuration )
          DispatchMonthsElapsed = DispatchDuration - 1f;
    }
    // Snapshot taken after resuming and clamping, so it includes stored progress.
    this.DispatchMonthsAlreadyElapsedAtBeginningOfDispatch = this.DispatchMonthsElapsed;
  }
  /// <summary>
  /// Checks run in order and the first match wins: duration reached, credit exhausted, then
  /// per-type conditions, then cancellation. A type-specific result therefore takes precedence over
  /// a cancelled flag.
  /// </summary>
  public ContractConclusionType DispatchCheckForTermination() {
    if ( this.GetDispatchDurationInMonths() >= 0f && this.DispatchMonthsElapsed >= this.GetDispatchDurationInMonths() )
      return ContractConclusionType.Won;
    // Applies only to types with a negative per-day credit minimum; they end once world credit is
    // 0 or below.
    if ( TypeData.Dispatch_CreditMinToGainPerDay < 0f )
      if ( World.Instance.Credit <= 0 )
        return ContractConclusionType.OverButInconclusive;
    switch ( TypeData.Type ) {
      case ContractType.CooperativeResearchTechnology:
        // Cooperative research ends without result once the owner already has the tech.
        if ( ParentNode.Owner.State.ResearchedTechs[this.RelatedTechType] == true )
          return ContractConclusionType.OverButInconclusive;
        break;
      case ContractType.PersonalResearchTechnology_BlackMarket:
      case ContractType.PersonalResearchTechnology_AtMyPlanet:
        break;
      case ContractType.LearnTechnologyFromRace:
        // The reverse test: learning from a race ends without result while the owner does not have
        // the tech.
        if ( ParentNode.Owner.State.ResearchedTechs[this.RelatedTechType] == false)
          return ContractConclusionType.OverButInconclusive;
        break;
      case ContractType.HarvestSpaceJunk_NotPlayerOwned:
      case ContractType.HarvestSpaceJunk_PlayerOwned:
        // Below 50 buildup there is too little junk left, so the dispatch ends without result.
        if ( ParentNode.SpaceJunkBuildup < 50 )
          return ContractConclusionType.OverButInconclusive;
        break;
      case ContractType.ExpandUsableLandArea_NotPlayerOwned:
      case ContractType.ExpandUsableLandArea_PlayerOwned:
        // Land expansion counts as won once unusable land falls below 50.
        if ( ParentNode.UnusableLandArea < 50 )
          return ContractConclusionType.Won;
        break;
      case ContractType.RCIDispatch_Economy_Positive:
      case ContractType.RCIDispatch_Environment_Positive:
      case ContractType.RCIDispatch_Medical_Positive:
      case ContractType.RCIDispatch_PublicOrder_Positive:
        // Won at an impact of 2000 or more. On player-owned nodes it also ends as won when the
        // spent resource drops below 2, e.g. 1 unit left.
        if ( ParentNode.GetRCIImpact( this.TypeData.RelatedRCIType, RCIImpact.RCIDispatchPermission ) >= 2000f )
          return ContractConclusionType.Won;
        if ( ParentNode.GetIsPlayerOwned( true ) && this.TypeData.SpendsResourceType != PlanetRawResourceType.None )
          if ( ParentNode.GetStoredResourceAmount( this.TypeData.SpendsResourceType ) < 2 )
            return ContractConclusionType.Won;
        break;
      case ContractType.RCIDispatch_Economy_Negative:
      case ContractType.RCIDispatch_Environment_Negative:
      case ContractType.RCIDispatch_Medical_Negative:
      case ContractType.RCIDispatch_PublicOrder_Negative:
        // Mirror of the positive case, won at -2000 or lower.
        if ( ParentNode.GetRCIImpact( this.TypeData.RelatedRCIType, RCIImpact.RCIDispatchPermission ) <= -2000f )
          return ContractConclusionType.Won;
        break;
      case ContractType.AttitudeDispatch_Increase:
        // Ends without result only when both sides are too low to raise. This is tested before the
        // maxed-out check, so it wins if both hold.
        if ( ParentNode.Owner.State.GetIsAttitudeSoLowCannotBeIncreased( this.RelatedFirstRace ) &&
             this.RelatedFirstRace.GetData().State.GetIsAttitudeSoLowCannotBeIncreased( ParentNode.Owner.Type ) )
          return ContractConclusionType.OverButInconclusive;
        if ( ParentNode.Owner.State.GetIsAttitudeFactorMaxedOut( this.RelatedFirstRace, AttitudeFactorType.PersuasionFromPlayerPositive ) &&
             this.RelatedFirstRace.GetData().State.GetIsAttitudeFactorMaxedOut( ParentNode.Owner.Type, AttitudeFactorType.PersuasionFromPlayerPositive ) )
          return ContractConclusionType.Won;
        break;
      case ContractType.AttitudeDispatch_Decrease:
        // The decrease case uses the same cannot-be-increased test as the increase case.
        if ( ParentNode.Owner.State.GetIsAttitudeSoLowCannotBeIncreased( this.RelatedFirstRace ) &&
             this.RelatedFirstRace.GetData().State.GetIsAttitudeSoLowCannotBeIncreased( ParentNode.Owner.Type ) )
          return ContractConclusionType.OverButInconclusive;
        if ( ParentNode.Owner.State.GetIsAttitudeFactorMaxedOut( this.RelatedFirstRace, AttitudeFactorType.PersuasionFromPlayerNegative ) &&
             this.RelatedFirstRace.GetData().State.GetIsAttitudeFactorMaxedOut( ParentNode.Owner.Type, AttitudeFactorType.PersuasionFromPlayerNegative ) )
          return ContractConclusionType.Won;
        break;
      case ContractType.SupportGroundDefense:
      case ContractType.SupportGroundInvasion_PlayerTroops:
        // Won once no invading ground troops remain on the node.
        if ( ParentNode.GetTotalMinorityPopulation( MinorityPopulationType.InvadingGroundTroop ) <= 0 )
          return ContractConclusionType.Won;
        break;
      case ContractType.SupportGroundInvasion_NotPlayerTroops:
        if ( ParentNode.GetTotalMinorityPopulation( MinorityPopulationType.InvadingGroundTroop ) <= 0 )
          return ContractConclusionType.Won;
        break;
      case ContractType.TacticalSupportForResistanceFighters:
        // Won once no resistance fighters remain on the node.
        if ( ParentNode.GetTotalMinorityPopulation( MinorityPopulationType.ResistanceFighter ) <= 0 )
          return ContractConclusionType.Won;
        break;
      case ContractType.MineUncolonizedMoon_AtMyPlanet:
      case ContractType.PersonalSpaceOutpostDevelopment_AtMyPlanet:
      case ContractType.PersonalSpaceOutpostDevelopment_BlackMarket:
        break;
    }

    // Tested last, after all win and per-type checks.
    if ( DispatchHasBeenCancelled )
      return ContractConclusionType.OverButInconclusive;


    return ContractConclusionType.NotConcluded;
  }

  /// <summary>
  /// Falls back to the parent node owner's race when no client race is set.
  /// </summary>
  public RaceType GetClientOrParentNodeRace() {
    if ( ClientRace != RaceType.None )
      return ClientRace;
    return ParentNode.Owner.Type;
  }

  /// <summary>
  /// Static, so one list is shared by all contracts.
  /// </summary>
  public static readonly List<Consequence> LastCompletionLogicCall_Consequences = new List<Consequence>();
  /// <summary>
  /// Forwards the contract's related node, building, tech and race plus the influence required for
  /// ClientRace to TypeData, with false as the final argument.
  /// </summary>
  public void WriteInvalidityReasonsToBuffer(ZenmevelCharacterBuffer buffer, ContractCategory InterfaceCategoryIfAny, List<AbilityUseResultType> invalidityReasons ) {
    this.TypeData.WriteInvalidityReasonsToBuffer( this.ParentNode, this.RelatedNodeType, this.RelatedBuildingType, this.RelatedTechType, this.RelatedFirstRace, buffer, InterfaceCategoryIfAny, this.GetInfluenceRequired( ClientRace ), invalidityReasons, false );
  }

}
