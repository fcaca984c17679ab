public partial class ContractTypeData
{
	/// <summary>
	/// Contract kind this data describes. In this method it matters only for
	/// CV_TechRequiresRacialWellbeingThatIsLower: CooperativeResearchTechnology keeps the contract
	/// listed with an explanation, and every other type hides it. Because the field is readonly, it
	/// is fixed once the instance is built, so that reason always gets the same answer for a given
	/// instance.
	/// </summary>
	public  readonly ContractType Type;
	/// <summary>
	/// Read only for CV_RequiresValidRaceSelection, and nowhere else in this method. It is readonly
	/// like Type, so it is set per instance at construction and cannot flip between calls. That
	/// makes the visibility of that one reason a fixed property of each contract type's data.
	/// </summary>
	public  readonly bool ShouldShowDespiteLackOfVisibleFirstRelatedRaceOptions;

	/// <summary>
	/// Decides, for one reason a contract is currently invalid, whether the contract is hidden
	/// entirely (true) or still listed with an explanation of why it cannot be used (false). The
	/// answer comes only from the case label the reason falls under, plus the two fields above for
	/// two special reasons. The only outside call is the localization lookup, so the method changes
	/// no state. PopulateExplanation lets a caller that needs only the boolean skip that lookup,
	/// and the out string then keeps its starting text.
	/// </summary>
	public bool GetShouldInvalidatingReasonPreventDisplayAtAll(AbilityUseResultType InvalidatingReason, bool PopulateExplanation, out string InvalidatingReasonExplanation)
	{
		// An out parameter must be assigned on every path, so a fallback is set before the switch.
		// Concatenating the enum inserts its name: for example, CV_NoDisease gives "ERROR: Should
		// Not Be Shown (CV_NoDisease)". This text survives on every path that returns true, on the
		// default path, and on any path taken with PopulateExplanation false. A localized
		// explanation is therefore present only after a false result from one of the listed shown
		// cases with PopulateExplanation set.
		InvalidatingReasonExplanation = "ERROR: Should Not Be Shown (" + InvalidatingReason + ")"; //paranoia, should never happen

        // C# rejects duplicate case labels, so each enum value sits in exactly one group. Moving a
        // reason between the shown and hidden groups means deleting it from one list and adding it
        // to the other. Case order carries no meaning. The groups are: the two unspecified
        // reasons, the large shown-with-explanation run, two conditional reasons, the hidden run,
        // and the default.
        switch (InvalidatingReason)
        {
			// Generic non-blocking reason. The contract stays listed, but the explanation is
			// cleared to empty rather than looked up, so this value never uses a localization key.
			// With PopulateExplanation false it keeps the fallback like every other path.
			case AbilityUseResultType.CV_Unspecified:
				if (PopulateExplanation)
					InvalidatingReasonExplanation = "";
				return false;

			// Generic blocking reason. The contract is hidden at once, and the explanation is left
			// at the fallback text whatever PopulateExplanation says.
			case AbilityUseResultType.CV_UnspecifiedBlocking:
				return true;

			// Every label in this long stacked run shares the one body at the end. The contract
			// remains listed, and the explanation is fetched by key. NodeOwnerIsAtWar is the only
			// label here without the CV_ prefix, so its key becomes
			// "ContractInvalidatingReason_NodeOwnerIsAtWar", while CV_NoDisease becomes
			// "ContractInvalidatingReason_CV_NoDisease". Renaming an enum member changes its key,
			// so the localization entry has to change with it.
			case AbilityUseResultType.NodeOwnerIsAtWar:
			case AbilityUseResultType.CV_BirthRateAlreadyIncreased:
			case AbilityUseResultType.CV_BoarinesWillNotEncourageRelationsWhenDefensive:
			case AbilityUseResultType.CV_BoarinesWillNotSubvertRelationsWhenSolarUnity:
			case AbilityUseResultType.CV_BurlustsNotImpressedEnoughToJoinFederation:
			case AbilityUseResultType.CV_CannotBuyGossipFromBurlustsInFederation:
			case AbilityUseResultType.CV_CannotCaptureDerelict:
			case AbilityUseResultType.CV_CannotGiftOutsourcedOutpost:
			case AbilityUseResultType.CV_CannotJoinFederation:
			case AbilityUseResultType.CV_CannotPacifyPirates:
			case AbilityUseResultType.CV_CannotRaidDerelict:
			case AbilityUseResultType.CV_CargoSpaceAtMax:
			case AbilityUseResultType.CV_ClientAlreadyHasVaccine:
			case AbilityUseResultType.CV_ClientAlreadyHasTech:
			case AbilityUseResultType.CV_ClientHasVaccine:
			case AbilityUseResultType.CV_ClientRaceAlreadyHasTech:
			case AbilityUseResultType.CV_EvucksDontHateBurlustsEnoughToSellBlackmail:
			case AbilityUseResultType.CV_EvucksInAllianceWithBurlustsAndCannotSellBlackmail:
			case AbilityUseResultType.CV_InObserverMode:
			// The influence reasons are separate enum members: _0 here, and _90, _General,
			// _Category and _Negative25 further down. Each needs its own localization entry, even
			// though all of them share this branch and this visibility.
			case AbilityUseResultType.CV_InsufficientInfluence_0:
			case AbilityUseResultType.CV_InsufficientLeverage:
			case AbilityUseResultType.CV_InsufficientVotingProxies:
			case AbilityUseResultType.CV_NoBoarineRegentToAssassinate:
			case AbilityUseResultType.CV_NoBuildingsLeftToBuild:
			case AbilityUseResultType.CV_NoBuildingsToSabotage:
			case AbilityUseResultType.CV_NoBurlustWarlordsPresent:
			case AbilityUseResultType.CV_NoColonizedMoonsToSabotage:
			case AbilityUseResultType.CV_NoDemonstrators:
			case AbilityUseResultType.CV_NoDisease:
			case AbilityUseResultType.CV_NoExistingTariffedTradeRoutes:
			case AbilityUseResultType.CV_NoExistingTradeRoutes:
			case AbilityUseResultType.CV_NoExistingUntariffedTradeRoutes:
			case AbilityUseResultType.CV_NoHiveQueenToAssassinate:
			case AbilityUseResultType.CV_NoInsurgents:
			case AbilityUseResultType.CV_NoMoonsToColonize:
			case AbilityUseResultType.CV_NoPirateBasesLeft:
			case AbilityUseResultType.CV_NoPossibleTradeRoutes:
			case AbilityUseResultType.CV_NoRaidingShips:
			case AbilityUseResultType.CV_NoTechToSteal:
			case AbilityUseResultType.CV_NoRawResourcesToSteal:
			case AbilityUseResultType.CV_NoValidTargetsToAttackToHelpAcutianWarEffort:
			case AbilityUseResultType.CV_NotEnoughRacesEligibleForEncouragement:
			case AbilityUseResultType.CV_NotEnoughRacesEligibleForSubversion:
			case AbilityUseResultType.CV_RaceHasToLittleArmadaPowerToBeWillingToAttackPirateBase:
			case AbilityUseResultType.CV_NoOneWillingToListen:
			case AbilityUseResultType.CV_NotInFederation:
			case AbilityUseResultType.CV_OutpostDoesNotNeedRepairs:
			case AbilityUseResultType.CV_PlanetAlreadyHasThatTrend:
			case AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow:
			case AbilityUseResultType.CV_RaceHasToLittleArmadaPowerToBeWillingToSendAfterPirates:
			case AbilityUseResultType.CV_RaceIsNotInFederation:
			case AbilityUseResultType.CV_RaceUnableOrUnwillingToPerformAttackAction:
			case AbilityUseResultType.CV_RaidBehaviorAlreadySuppressed:
			case AbilityUseResultType.CV_RequiresAbsencesOfDefenseShips:
			case AbilityUseResultType.CV_RequiresBothAcutianAndBoarine:
			case AbilityUseResultType.CV_RequiresBothAndorAndSkylaxian:
			case AbilityUseResultType.CV_RequiresDefenseShips:
			case AbilityUseResultType.CV_RequiresDifferentMood:
			case AbilityUseResultType.CV_RequiresSpecificShipType:
			case AbilityUseResultType.CV_RequiresValidDiseaseSelection:
			case AbilityUseResultType.CV_RequiresValidEvidenceSelection:
			case AbilityUseResultType.CV_RequiresValidPilotSelection:
			case AbilityUseResultType.CV_RequiresValidPlanetSelection:
			case AbilityUseResultType.CV_RequiresValidShipDesignSelection:
			case AbilityUseResultType.CV_RequiresValidShipTypeSelection:
			case AbilityUseResultType.CV_SpecialBuildingProjectAlreadyUnderway:
			case AbilityUseResultType.CV_ThatOutsourcingNeedIsAlreadyBeingMet:
			case AbilityUseResultType.CV_WarshipMobilizationIsAlreadyAccelerated:
			case AbilityUseResultType.CV_YouHaveNoTechToGift:
			case AbilityUseResultType.CV_YouHaveNoRawResourcesToGift:
			case AbilityUseResultType.CV_InsufficientCredit:
			case AbilityUseResultType.CV_NoPirateBasesOfOtherRaces:
			case AbilityUseResultType.CV_InsufficientInfluence_90:
			case AbilityUseResultType.CV_InsufficientInfluence_General:
			case AbilityUseResultType.CV_InsufficientInfluence_Category:
			case AbilityUseResultType.CV_NoUncolonizedMoonsToStrapRocketsTo:
			case AbilityUseResultType.CV_RequiresValidBribeItemSelection:
			case AbilityUseResultType.CV_RequiresValidResourceSelection:
			case AbilityUseResultType.CV_WrongAndorPoliticalParty:
			case AbilityUseResultType.CV_TechMissingPrerequisite_Race:
			case AbilityUseResultType.CV_TechMissingPrerequisite_Player:
			case AbilityUseResultType.CV_TechRequiresPreviousTechCount_Race:
			case AbilityUseResultType.CV_TechRequiresPreviousTechCount_Player:
			case AbilityUseResultType.CV_TechRequiresValidPlanetTypeForResultantBuildings:
			case AbilityUseResultType.CV_TechRequiresNearlyFullEquilibriumPlanet:
			case AbilityUseResultType.CV_RequiresValidNumberSelection:
			// The opposite RCI thresholds (above and below) both keep the contract listed. Each
			// gets its own text through its own key.
			case AbilityUseResultType.CV_RCIAlreadyAbove20000:
			case AbilityUseResultType.CV_RCIAlreadyBelow20000:
			// The NotBlocking variant sits in this shown group, while
			// CV_TechAlreadyHeldByRaceBlocking is in the hidden group further down. The group
			// membership, not the name, is what decides visibility for these two.
			case AbilityUseResultType.CV_TechAlreadyHeldByRaceNotBlocking:
			case AbilityUseResultType.CV_RacesHaveIrreconcilableDifferencesAndCannotImprove:
			case AbilityUseResultType.CV_RequiresValidTechSelection:
			case AbilityUseResultType.CV_RequiresValidBuildingSelection:
			case AbilityUseResultType.CV_InsufficientPlanetResourceForThatChoice:
			case AbilityUseResultType.CV_RaceIsAlreadyAtMaxOutposts:
			case AbilityUseResultType.CV_PlanetSuppressed:
			case AbilityUseResultType.CV_RequiresValidNodeTypeSelection:
			case AbilityUseResultType.CV_NoUnlockableSpecialAbilitiesLeft:
			case AbilityUseResultType.CV_ProjectTooLong:
			case AbilityUseResultType.CV_NoUnlockableSpecialAbilitiesLeftOfType:
			case AbilityUseResultType.CV_NoUnlockableSpecialAbilitiesAvailableNowButMoreLater:
			case AbilityUseResultType.CV_CannotJoinFedBecause_QueenlessPlanet:
			case AbilityUseResultType.CV_CannotJoinFedBecause_InAntiFederationAlliance:
			case AbilityUseResultType.CV_RaceAttitudeTowardOtherTooLowForFederationInvitation:
			case AbilityUseResultType.CV_OtherAttitudeTowardRaceTooLowForFederationInvitation:
			case AbilityUseResultType.CV_RaceChoiceInvalidBecause_NotSpacefaring:
			case AbilityUseResultType.CV_NoSuitableAcutianCEOInPowerOnPlanet:
			case AbilityUseResultType.CV_NoBoarineRegentWithSuitablePriority:
			case AbilityUseResultType.CV_RequiresNegativeRCIValue:
			case AbilityUseResultType.CV_InsufficientInfluence_Negative25:
			case AbilityUseResultType.CV_RacesAlreadyHaveIrreconcilableDifferences:
			case AbilityUseResultType.CV_RacesWillNotListenToFurtherNegativeTalk:
			case AbilityUseResultType.CV_RacesWillNotListenToFurtherPositiveTalk:
			case AbilityUseResultType.CV_CannotDuelDuringTurmoil:
			case AbilityUseResultType.CV_CannotStopAttackingDuringTurmoil:
			case AbilityUseResultType.CV_InsufficientFederationPoints:
			case AbilityUseResultType.CV_RequiresOverwhelmingAttackAnywhere:
			case AbilityUseResultType.CV_CannotJoinFedBecause_IsAtWarWithFed:
			case AbilityUseResultType.CV_RequiresPlanetWithAtMost_RCI_Economic:
			case AbilityUseResultType.CV_RequiresPlanetWithAtMost_RCI_Environmental:
			case AbilityUseResultType.CV_RequiresPlanetWithAtMost_RCI_PublicOrder:
			case AbilityUseResultType.CV_RequiresPlanetWithAtMost_RCI_Medical:
			case AbilityUseResultType.CV_RequiresThisPlanetAtLeast_RCI_Economic:
			case AbilityUseResultType.CV_RequiresThisPlanetAtLeast_RCI_Environmental:
			case AbilityUseResultType.CV_RequiresThisPlanetAtLeast_RCI_PublicOrder:
			case AbilityUseResultType.CV_RequiresThisPlanetAtLeast_RCI_Medical:
			// The CV_Action_ reasons from here on behave exactly like the rest of this group.
			// Being listed here is what makes them show with a localized explanation. An unlisted
			// member would fall through to default and keep the fallback text.
			case AbilityUseResultType.CV_Action_IsInvalid:
			case AbilityUseResultType.CV_Action_PassiveLoggedOnly:
			case AbilityUseResultType.CV_Action_RequiresSpacefaring:
			case AbilityUseResultType.CV_Action_RequiresNotSpacefaring:
			case AbilityUseResultType.CV_Action_InvalidUntilGameSecond:
			case AbilityUseResultType.CV_Action_RequiredRaceStatus:
			case AbilityUseResultType.CV_Action_RequiresRobotic:
			case AbilityUseResultType.CV_Action_RequiredNonRobotic:
			case AbilityUseResultType.CV_Action_RequiresResource:
			case AbilityUseResultType.CV_Action_RequiresUnderAttackFromFarSuperiorFoe:
			case AbilityUseResultType.CV_Action_RequiresNotUnderAttack:
			case AbilityUseResultType.CV_Action_RequiresRace:
			case AbilityUseResultType.CV_Action_ExcludesRace:
			case AbilityUseResultType.CV_Action_RequiresPlanetType:
			case AbilityUseResultType.CV_Action_NoPlanets:
			case AbilityUseResultType.CV_Action_RequiresEventType:
			case AbilityUseResultType.CV_Action_RequiresInFederation:
			case AbilityUseResultType.CV_Action_ConstructsOutOfMoon:
			case AbilityUseResultType.CV_GoToWar_InternalWar:
			case AbilityUseResultType.CV_GoToWar_Truce:
			case AbilityUseResultType.CV_GoToWar_TheFUZZ:
			case AbilityUseResultType.CV_MustBeFriendlyTowards_TargetIsNone:
			case AbilityUseResultType.CV_MustBeFriendlyTowards_TargetIsNotSpacefaring:
			case AbilityUseResultType.CV_MustBeFriendlyTowards_IAmNotSpacefaring:
			case AbilityUseResultType.CV_MustBeFriendlyTowards_MonthsBeforeSpacefaringRaceMayBeInvolvedInAWar_Me:
			case AbilityUseResultType.CV_MustBeFriendlyTowards_MonthsBeforeSpacefaringRaceMayBeInvolvedInAWar_Target:
			case AbilityUseResultType.CV_MustBeFriendlyTowards_ForcedTruce:
			case AbilityUseResultType.CV_MustBeFriendlyTowards_MutualAttitudeTooHigh:
			case AbilityUseResultType.CV_MustBeFriendlyTowards_InSameAlliance:
			case AbilityUseResultType.CV_CanDeclareWarOn_TargetIsInFederation:
			case AbilityUseResultType.CV_CanDeclareWarOn_AlreadyAttackingTarget:
			case AbilityUseResultType.CV_BoarineSubversion_SameAllianceAsBoarine:
			case AbilityUseResultType.CV_BoarineEncouragement_AtWarWithBoarines:
			case AbilityUseResultType.CV_PlantFalseEvidenceOfInternationalConspiracy_SameAlliance:
			case AbilityUseResultType.CV_ShareTechWithOtherRace_NoValidTechs:
			case AbilityUseResultType.CV_SendWarshipEngineers_TargetHasBetterMilitaryThanMoreThanFourOtherRaces:
			case AbilityUseResultType.CV_SpeakOnYourBehalf_YourInfluenceWithTargetIs25OrHigher:
			case AbilityUseResultType.CV_SpeakOnYourBehalf_YourInfluenceWithTargetIsNegative90OrLower:
			case AbilityUseResultType.CV_SootheWarlust_TargetHasBetterMilitaryThanFewerThanFourOtherRaces:
			case AbilityUseResultType.CV_BrokerTruce_BurlustTurmoil:
			case AbilityUseResultType.CV_SmuggleInResistanceFighters_NoPirateBasesOfTargetRace:
			case AbilityUseResultType.CV_SmuggleInResistanceFighters_TargetAttitudeTowardsClientIsHigherThanNegative75:
			case AbilityUseResultType.CV_InciteResistance_NoExpatriateOrRefugeePopulationOfTargetRaceHere:
			case AbilityUseResultType.CV_InciteResistance_TargetAttitudeTowardsClientIsHigherThanNegative75:
			case AbilityUseResultType.CV_PrisonBreak_NoPrisonerPopulationOfTargetRaceHere:
			case AbilityUseResultType.CV_PrisonBreak_TargetAttitudeTowardsClientIsHigherThan0:
			case AbilityUseResultType.CV_AttackPlanetaryDefensiveArmadasWithHelp_TargetIsInSameAllianceAsClient:
			case AbilityUseResultType.CV_AttackPlanetaryDefensiveArmadasWithHelp_TargetAttitudeTowardsClientIsHigherThanNegative50:
			case AbilityUseResultType.CV_AssistOrbitalBombardment_TargetIsInSameAllianceAsClient:
			case AbilityUseResultType.CV_AssistOrbitalBombardment_TargetIsHonorable:
			case AbilityUseResultType.CV_AssistOrbitalBombardment_TargetAttitudeTowardsClientIsHigherThanNegative25:
			case AbilityUseResultType.CV_SellPrisoners_TargetRaceCannotBeSold:
			case AbilityUseResultType.CV_AttitudeDispatch_Increase_MutualAttitudeIs50OrHigher:
			case AbilityUseResultType.CV_AttitudeDispatch_Increase_ClientAttitudeTowardsTargetIsNegative50OrLower:
			case AbilityUseResultType.CV_AttitudeDispatch_Increase_TargetAttitudeTowardsClientIsNegative50OrLower:
			case AbilityUseResultType.CV_AttitudeDispatch_Increase_TargetIsInDifferentAllianceThanClient:
			case AbilityUseResultType.CV_AttitudeDispatch_Decrease_MutualAttitudeIsNegative75OrLower:
			case AbilityUseResultType.CV_AttitudeDispatch_Decrease_ClientAttitudeTowardsTargetIs75OrHigher:
			case AbilityUseResultType.CV_AttitudeDispatch_Decrease_TargetAttitudeTowardsClientIs75OrHigher:
			case AbilityUseResultType.CV_AttitudeDispatch_Decrease_TargetIsInSameAllianceAsClient:
			case AbilityUseResultType.CV_Action_RequiresOnlyOnePlanetHeld:
			case AbilityUseResultType.CV_AttitudeMustBeNegative:
			case AbilityUseResultType.CV_AttitudeMustBePositive:
			case AbilityUseResultType.CV_RaceAttitudeTowardOtherTooLowForFederationCreation:
			case AbilityUseResultType.CV_OtherAttitudeTowardRaceTooLowForFederationCreation:
			case AbilityUseResultType.CV_RaceAverageAttitudeTowardOtherTooLowForFederationInvitation_Base:
			case AbilityUseResultType.CV_OtherAverageAttitudeTowardRaceTooLowForFederationInvitation_Base:
			case AbilityUseResultType.CV_RaceAverageAttitudeTowardOtherTooLowForFederationInvitation_Desperation:
			case AbilityUseResultType.CV_OtherAverageAttitudeTowardRaceTooLowForFederationInvitation_Desperation:
			case AbilityUseResultType.CV_MustBeFriendlyTowards_FederationControlsAtLeastHalfOfSolarSystem:
			case AbilityUseResultType.CV_MustHaveArmadaPower10xLargerThanAnyOtherRace:
			case AbilityUseResultType.CV_RaceAverageAttitudeTowardOtherTooLowForFederationInvitation_Smug:
			case AbilityUseResultType.CV_OtherAverageAttitudeTowardRaceTooLowForFederationInvitation_Smug:
			case AbilityUseResultType.CV_MustHaveArmadaPowerOfAtLeast10000:
			case AbilityUseResultType.CV_MustBeFriendlyTowards_FearEmpireExists:
			case AbilityUseResultType.CV_ThoraxiansWillNotFormFederation:
			// The _ButShows form belongs to this visible group, and
			// CV_RequiresNotBetrayalMode_AndHides is listed with the hidden reasons. The behaviour
			// each suffix names holds only while both stay in their respective groups.
			case AbilityUseResultType.CV_RequiresNotBetrayalMode_ButShows:
			case AbilityUseResultType.CV_InsufficientCentralPlayerResourceForThatChoice:
			case AbilityUseResultType.CV_RaceIsAtArmadaCap:
			case AbilityUseResultType.CV_YouCannotMakeTheBurlustsOrThoraxiansLikeTheAndorsOrPeltiansBetter:
			case AbilityUseResultType.CV_YouCannotMakeTheEvucksLikeAnyoneBetterIfTheirAttitudeIsAlreadyTooLow:
			case AbilityUseResultType.CV_YouCannotMakeTheAndorsPeltiansSklaxiansLikeEachOtherLess:
			case AbilityUseResultType.CV_YouCannotMakeTheBurlustsAcutiansThoraxiansLikeEachOtherLessWhenTheyAlreadyLikeEachOtherThatMuch:
			case AbilityUseResultType.CV_Trade_FirstRaceAntiTrade:
			case AbilityUseResultType.CV_Trade_SecondRaceAntiTrade:
			case AbilityUseResultType.CV_Trade_RacesAreAtWar:
			case AbilityUseResultType.CV_Trade_FirstPlanetNothingToTradeAway:
			case AbilityUseResultType.CV_Trade_OtherPlanetNothingToTradeAway:
			case AbilityUseResultType.CV_Trade_NoEligibleTrades:
			case AbilityUseResultType.CV_NoOtherRoboticRacesAlive:
			// Each trend-blocking cause is its own member with its own key, such as betrayal,
			// disabled RCI trends, privateering or martial law. The explanation can then name the
			// specific cause instead of the generic CV_PlanetCannotHaveTrendsRightNow text listed
			// earlier.
			case AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow_Betrayal:
			case AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow_RCITrendsDisabled:
			case AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow_Privateering:
			case AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow_ReinvestmentPeriod:
			case AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow_MassDieOff:
			case AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow_ChopShopping:
			case AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow_SwordsToNeedles:
			case AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow_GreenRevolution:
			case AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow_MartialLaw:
			case AbilityUseResultType.CV_CannotJoinFedBecause_NoPrimeWarlordsSuccessfulyDueled:
			case AbilityUseResultType.CV_MustBeFriendlyTowards_ObscuraAreGathering:
			case AbilityUseResultType.CV_WillNotDeliverSpacefaringTechInBetrayalMode:
			case AbilityUseResultType.CV_RCIIncreaseBlockedByEvent:
				// The lookup runs only when requested; otherwise the fallback assigned at the
				// start is returned unchanged. The key is the fixed prefix joined to the enum
				// member's name, so all the labels above resolve through one line.
				if (PopulateExplanation)
					InvalidatingReasonExplanation = Language.Current.GetValue("ContractInvalidatingReason_" + InvalidatingReason);
				// False means the reason does not keep the contract off the list. Among the
				// reasons in this group, only the explanation text differs.
				return false;

			// Visibility here depends on the contract's Type, not only on the reason.
			// CooperativeResearchTechnology keeps the contract listed with the localized text, and
			// any other type returns true, hiding it with the fallback explanation left untouched.
			case AbilityUseResultType.CV_TechRequiresRacialWellbeingThatIsLower:
				if (Type == ContractType.CooperativeResearchTechnology) //we don't record a reason...the standard one is rather strange as is
				{
					// Same lookup and key rule as the shared branch above, reached only for the
					// cooperative research type.
					if (PopulateExplanation)
						InvalidatingReasonExplanation = Language.Current.GetValue("ContractInvalidatingReason_" + InvalidatingReason);
					return false;
				}
				else
					return true;

			// The outcome follows ShouldShowDespiteLackOfVisibleFirstRelatedRaceOptions. When it
			// is true, the contract stays listed with the localized text for this reason. When it
			// is false, the method returns true and the contract is hidden, with the fallback
			// explanation.
			case AbilityUseResultType.CV_RequiresValidRaceSelection: //we only record such a reason if there are races to pick
				if (ShouldShowDespiteLackOfVisibleFirstRelatedRaceOptions)
				{
					// Skipped when PopulateExplanation is false, as in the other shown branches.
					if (PopulateExplanation)
						InvalidatingReasonExplanation = Language.Current.GetValue("ContractInvalidatingReason_" + InvalidatingReason);
					return false;
				}
				else
					return true;

			// Every reason from here down to the shared return true hides the contract outright.
			// None of them reads PopulateExplanation, so the out value is always the fallback text
			// for them. Adding a reason to this run removes the contract from display whenever
			// that reason is reported for it.
			case AbilityUseResultType.CV_AlreadyHaveContractOfThatType:
			case AbilityUseResultType.CV_AlreadyInFederation:
			case AbilityUseResultType.CV_CanOnlyStealFromMilitaryOutpost:
			case AbilityUseResultType.CV_FederationAlreadyExists:
			case AbilityUseResultType.CV_FederationDoesNotExist:
			case AbilityUseResultType.CV_IneligibleForBlackMarket:
			case AbilityUseResultType.CV_RequiresAnotherMetaMapNodeType:
			case AbilityUseResultType.CV_RequiresFederationNode:
			case AbilityUseResultType.CV_RequiresNonFederationNode:
			// Placed with the hidden reasons, so a contract reporting this value is hidden and
			// never gets a localized explanation.
			case AbilityUseResultType.CV_NeverShownOnContractsWindow:
			case AbilityUseResultType.CV_NoAttackingFleet:
			case AbilityUseResultType.CV_NoOngoingGeneralConstructionProject:
			case AbilityUseResultType.CV_NoPotentialPirates:
			case AbilityUseResultType.CV_NoTechEventPresent:
			case AbilityUseResultType.CV_RequiresAlly:
			case AbilityUseResultType.CV_RequiresAsteroidBelt:
			case AbilityUseResultType.CV_RequiresDifferentRace:
			case AbilityUseResultType.CV_RequiresEitherAcutianOrThoraxian:
			case AbilityUseResultType.CV_RequiresIceBelt:
			case AbilityUseResultType.CV_RequiresLocalInformant:
			case AbilityUseResultType.CV_RequiresLocalOverwhelmingAttack:
			case AbilityUseResultType.CV_RequiresNonAlly:
			case AbilityUseResultType.CV_RequiresNonSpacefaring:
			case AbilityUseResultType.CV_RequiresNotPlayerOwned:
			case AbilityUseResultType.CV_RequiresOutpost:
			case AbilityUseResultType.CV_RequiresOutsourceablePlayerOutpost:
			case AbilityUseResultType.CV_RequiresPlanet:
			case AbilityUseResultType.CV_RequiresPlayerOwned:
			case AbilityUseResultType.CV_RequiresSpacefaring:
			case AbilityUseResultType.CV_RequiresSpecificEvent:
			case AbilityUseResultType.CV_ThisTypeOfOutpostCanOnlyBeCapturedNotDestroyed:
			case AbilityUseResultType.CV_ThisTypeOfOutpostCanOnlyBeDestroyedNotCaptured:
			case AbilityUseResultType.CV_NodeHasInformant:
			case AbilityUseResultType.CV_BlockedByAndorUtopia:
			case AbilityUseResultType.CV_BlockedByThoraxianHivemind:
			case AbilityUseResultType.CV_RequiresSpyProbes:
			case AbilityUseResultType.CV_RequiresSmugglers:
			case AbilityUseResultType.CV_RequriesPiraticalRace:
			case AbilityUseResultType.CV_TechNotValidForThisRace:
			case AbilityUseResultType.CV_TechCannotBeDirectlyResearched:
			// The blocking tech-holding variants hide the contract, unlike
			// CV_TechAlreadyHeldByRaceNotBlocking in the visible group.
			case AbilityUseResultType.CV_TechNotHeldByRaceBlocking:
			case AbilityUseResultType.CV_TechAlreadyHeldByRaceBlocking:
			case AbilityUseResultType.CV_NoMoonsToMine:
			case AbilityUseResultType.CV_PlanetLacksResistance:
			case AbilityUseResultType.CV_InsufficientSpaceJunk:
			case AbilityUseResultType.CV_InsufficientUnusableLand:
			case AbilityUseResultType.CV_DestroyedPlanet:
			case AbilityUseResultType.CV_NoPrisonersOfThatRace:
			case AbilityUseResultType.CV_RequiredGameMechanicTypeNotUnlocked:
			case AbilityUseResultType.CV_TechCannotBeResearchedUntilLaterSolarYear:
			// Race-choice reasons split across the groups: Dead and Obscura hide the contract
			// here, while CV_RaceChoiceInvalidBecause_NotSpacefaring in the visible group keeps it
			// listed with an explanation.
			case AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead:
			case AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura:
			case AbilityUseResultType.CV_CannotInviteSelf:
			case AbilityUseResultType.CV_AndorCannotInviteThoraxianOrBurlust:
			case AbilityUseResultType.CV_AcutianCanOnlyInviteThoraxianOrBurlust:
			case AbilityUseResultType.CV_RequiresHigherSolarMonth:
			case AbilityUseResultType.CV_RequiresHydralTechSignal:
			case AbilityUseResultType.CV_RequiresPirateConvoySignal:
			case AbilityUseResultType.CV_RequiresNoMoreThanOneNonStrongRaceInFederation:
			case AbilityUseResultType.CV_RaceAlreadyHasDiplomat:
			case AbilityUseResultType.CV_RaceAlreadyHasNoDiplomat:
			case AbilityUseResultType.CV_MustBeFriendlyTowards_TargetIsSameRace:
			case AbilityUseResultType.CV_CanDeclareWarOn_TargetHasNoPlanets:
			case AbilityUseResultType.CV_NoGroundInvasionToSupport:
			case AbilityUseResultType.CV_BetrayalModePreventsFederationDeals:
			case AbilityUseResultType.CV_CannotCaptureOutpostYourRaceAlreadyOwnsInBetrayalMode:
			case AbilityUseResultType.CV_TechRequiresBetrayalControlledRace:
			// Counterpart of CV_RequiresNotBetrayalMode_ButShows, which sits in the visible group
			// and gets a localized explanation instead.
			case AbilityUseResultType.CV_RequiresNotBetrayalMode_AndHides:
			case AbilityUseResultType.CV_Trade_CannotTradeWithSelf:
			case AbilityUseResultType.CV_Trade_CannotTradeWithDestroyedOrObscura:
			case AbilityUseResultType.CV_InvalidForThisGameMode:
			case AbilityUseResultType.CV_PlanetAlreadyHasAttackBeacon:
			case AbilityUseResultType.CV_PlanetAlreadyHasNoAttackBeacon:
			case AbilityUseResultType.CV_TechBarredFromBetrayalMode:
			case AbilityUseResultType.CV_TechBarredFromInvasionMode:
			case AbilityUseResultType.CV_NoGroundInvasionInProgress:
			case AbilityUseResultType.CV_CannotOutsourceToHydralsOrObscura:
			case AbilityUseResultType.CV_GroundInvasionIsPurelyYourOwnTroops:
			case AbilityUseResultType.CV_NoGroundInvasionByYourOwnTroops:
				// The single return shared by the whole hidden run. The caller receives true
				// together with the fallback explanation naming the reason.
				return true;

        	// Any enum value not named in a case lands here and is treated as visible. No lookup
        	// is done, so even with PopulateExplanation true the explanation stays as the fallback
        	// text naming the value. A newly added AbilityUseResultType member without its own
        	// case label therefore takes this path until it is placed in one of the groups above.
        	default:
				return false;
        }
	}
}
