/*
 * Decides which races, diseases, evidence items and bribe items a contract may offer as choices,
 * by checking game state against the contract's base type. The first-race check collects every
 * reason a candidate race fails into one list of AbilityUseResultType values, so a caller can tell
 * both whether the race is usable and why not; the other checks return only a bool. The
 * second-race check depends on the first pick and returns false until one exists. State is read
 * from the parent node, its owning race, the candidate's race state and the World.Instance
 * singleton.
 */
using System.Collections.Generic;


public partial class ContractTypeData
{
	/// <summary>
	/// Builds the list of reasons that rule out Item as the first race for this contract. It does
	/// not stop at the first failure: every failing check appends its reason, so several reasons,
	/// or the same one twice, can appear together. InfluenceRequired is only passed through to the
	/// federation checks, and ParentNode supplies the client race (its Owner) and the local
	/// minority populations.
	/// </summary>
	public List<AbilityUseResultType> GetIsFirstRaceSelectionValidForDisplay(MetaMapNode ParentNode, RaceTypeData Item, int InfluenceRequired)
	{
		// The same list object held in a field is cleared and returned on every call, so each call
		// overwrites the previous result; a caller must read or copy the list before calling
		// again.
		tempStatic_InvalidityReasons_FirstRelatedRace.Clear();
		var ret = tempStatic_InvalidityReasons_FirstRelatedRace;

		ContractType baseType = this.BaseType;
		// Applies to every contract type, before the per-type switch: a race that is not
		// spacefaring is rejected unless it is the player's own race.
		if (!Item.State.IsSpacefaring && Item.Type != World.Instance.PlayerRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_NotSpacefaring);
		// The switch uses BaseType, so variants sharing a base type get the same rules; base types
		// with no case here get only the spacefaring check above.
		switch (baseType)
		{
			case ContractType.GiftOutpost:
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				break;
			case ContractType.PlantFalseEvidenceOfInternationalConspiracy:
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				if (ParentNode.Owner.Type == Item.Type) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				// Both sides must be in a real alliance for this to fire; two races with
				// AllianceType.None are not treated as allies.
				if (ParentNode.Owner.State.CurrentAlliance != AllianceType.None && ParentNode.Owner.State.CurrentAlliance == Item.State.CurrentAlliance) ret.Add(AbilityUseResultType.CV_PlantFalseEvidenceOfInternationalConspiracy_SameAlliance);
				break;
			case ContractType.Skylaxian_AttackAnotherRace:
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item == ParentNode.Owner) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				List<AbilityUseResultType> invalidityReasons;
				// The war check fills its own reason list, which is appended only when it reports
				// that war cannot be declared, so its specific reasons reach the display.
				if (!ParentNode.Owner.State.GetCanDeclareWarOn(Item.State, true, out invalidityReasons)) ret.AddRange(invalidityReasons);
				break;
			case ContractType.Skylaxian_StopAttacking:
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				if (Item == ParentNode.Owner) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				// Only races the client is currently attacking can be picked; this can add a
				// second CV_UnspecifiedBlocking alongside the self check above.
				if (!ParentNode.Owner.State.GetIsAttacking(Item.State)) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				break;
			case ContractType.Skylaxian_ConvinceOtherRaceToJoinFederation:
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				if (Item == ParentNode.Owner) ret.Add(AbilityUseResultType.CV_CannotInviteSelf);
				// The shared ret list is passed in, so the federation check can add its reasons to
				// the same list rather than returning them.
				ParentNode.Owner.State.GetCanInviteIntoFederationOrCreateWith(Item.State, ret, InfluenceRequired, FederationCheckKind.JoinByOtherRaceConvincing, this.IsDirectPlayerAction);
				// andor can't invite thoraxians or burlust
				if (this.RequiresRace[0] == RaceType.Andor)
				{
					switch (Item.Type)
					{
						case RaceType.Burlust:
						case RaceType.Thoraxian:
							ret.Add(AbilityUseResultType.CV_AndorCannotInviteThoraxianOrBurlust);
							break;
					}
				}
				break;

			case ContractType.Skylaxian_ShareTechWithOtherRace:
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				if (Item == ParentNode.Owner) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				if (!ParentNode.Owner.State.GetCanGiftAnyTech(Item.State)) ret.Add(AbilityUseResultType.CV_ShareTechWithOtherRace_NoValidTechs);
				break;

			case ContractType.Skylaxian_CreateFederationWithOtherRace:
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				if (Item == ParentNode.Owner) ret.Add(AbilityUseResultType.CV_CannotInviteSelf);
				// Creating a federation runs two checks in turn: whether the client itself may
				// join a federation, then whether it may form one with the target using the
				// Creation check kind.
				ParentNode.Owner.State.GetCanJoinFederation(ret, InfluenceRequired, this.IsDirectPlayerAction);
				ParentNode.Owner.State.GetCanInviteIntoFederationOrCreateWith(Item.State, ret, InfluenceRequired, FederationCheckKind.Creation, this.IsDirectPlayerAction);
				break;
			case ContractType.SubvertRelationsBetweenRaces:
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				List<AbilityUseResultType> subvertInvalidityReasons;
				if (!Item.State.GetIsEligibleForBoarineSubvertRelations(out subvertInvalidityReasons)) ret.AddRange(subvertInvalidityReasons);
				break;
			case ContractType.EncourageRelationsBetweenRaces:
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				List<AbilityUseResultType> encourageInvalidityReasons;
				if (!Item.State.GetIsEligibleForBoarineEncourageRelations(out encourageInvalidityReasons)) ret.AddRange(encourageInvalidityReasons);
				break;

			case ContractType.Acutian_ConvinceOtherRaceToJoinFederation:
				// The federation check runs first here, then the race filter below allows only
				// Burlust or Thoraxian targets, the reverse of the Andor rule in the Skylaxian
				// invitation case.
				ParentNode.Owner.State.GetCanInviteIntoFederationOrCreateWith(Item.State, ret, InfluenceRequired, FederationCheckKind.JoinByOtherRaceConvincing, this.IsDirectPlayerAction);
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				switch (Item.Type)
				{
					case RaceType.Burlust:
					case RaceType.Thoraxian:
						break;
					default:
						ret.Add(AbilityUseResultType.CV_AcutianCanOnlyInviteThoraxianOrBurlust);
						break;
				}
				break;
			case ContractType.SendEnvironmentalAid:
			case ContractType.SendEconomicAid:
			case ContractType.SendMedicalAid:
			case ContractType.SendPeacekeepers:
				if (Item.Type == ParentNode.Owner.Type) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				// These aid contracts call the overload of GetIsStillAlive that takes false, not
				// the parameterless form used by most other cases.
				if (!Item.State.GetIsStillAlive(false)) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				if (Item == ParentNode.Owner) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				break;
			case ContractType.SendWarshipEngineers:
				if (Item.Type == ParentNode.Owner.Type) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				if (!Item.State.GetIsStillAlive(false)) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				if (Item == ParentNode.Owner) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				// The target is rejected once it out-muscles more than four races: a count of 4
				// passes, 5 is blocked.
				int numRacesIHaveMoreMilitaryThan = Item.State.GetNumberOfRacesIHaveMoreMilitaryThan();
				if (numRacesIHaveMoreMilitaryThan > 4) ret.Add(AbilityUseResultType.CV_SendWarshipEngineers_TargetHasBetterMilitaryThanMoreThanFourOtherRaces);
				break;

			case ContractType.SpeakOnYourBehalf:
				if (Item.Type == ParentNode.Owner.Type) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				// Influence is read from the target's own state; it must lie strictly between -90
				// and 25, so 24.9 passes while 25 or -90 is blocked.
				float influence = Item.State.Influence;
				if (influence >= 25f) ret.Add(AbilityUseResultType.CV_SpeakOnYourBehalf_YourInfluenceWithTargetIs25OrHigher);
				if (influence <= -90f) ret.Add(AbilityUseResultType.CV_SpeakOnYourBehalf_YourInfluenceWithTargetIsNegative90OrLower);
				break;

			case ContractType.SootheWarlust:
				if (Item.Type == ParentNode.Owner.Type) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				// The opposite test to the warship engineers case: the target must outrank at
				// least four races, so a count of 3 is blocked and 4 passes.
				int numRacesIHaveMoreMilitaryThan2 = Item.State.GetNumberOfRacesIHaveMoreMilitaryThan();
				if (numRacesIHaveMoreMilitaryThan2 < 4) ret.Add(AbilityUseResultType.CV_SootheWarlust_TargetHasBetterMilitaryThanFewerThanFourOtherRaces);
				break;

			case ContractType.BrokerTruce:
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				// A truce needs a conflict: the target must be attacking someone or be under
				// attack.
				if (!Item.State.GetIsAttackingAny() && !Item.State.GetIsUnderAttack()) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				// Any remaining months of Burlust turmoil block the pick, even one.
				if (Item.State.RemainingMonthsOfBurlustTurmoil > 0) ret.Add(AbilityUseResultType.CV_BrokerTruce_BurlustTurmoil);
				break;

			case ContractType.Skylaxian_DenounceRace:
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				if (Item == ParentNode.Owner) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				if (ParentNode.Owner.State.CurrentAlliance != AllianceType.None && ParentNode.Owner.State.CurrentAlliance == Item.State.CurrentAlliance) ret.Add(AbilityUseResultType.CV_MustBeFriendlyTowards_InSameAlliance);
				// Denouncing needs the client's attitude toward the target to be zero or below,
				// and lauding needs it zero or above, so an attitude of exactly 0 allows both.
				if (ParentNode.Owner.State.GetAttitude(Item.Type) > 0f) ret.Add(AbilityUseResultType.CV_AttitudeMustBeNegative);
				break;
			case ContractType.Skylaxian_LaudRace:
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				if (Item == ParentNode.Owner) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				if (ParentNode.Owner.State.GetAttitude(Item.Type) < 0f) ret.Add(AbilityUseResultType.CV_AttitudeMustBePositive);
				break;

			case ContractType.SmuggleInResistanceFighters:
				// No alive check here, so a race with no planets left can still be chosen if a
				// pirate base of its race exists.
				if (Item == ParentNode.Owner) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				// The pirate base can be anywhere in the world, not only at this node.
				if (!World.Instance.GetHasPirateBaseOfRace(Item.Type)) ret.Add(AbilityUseResultType.CV_SmuggleInResistanceFighters_NoPirateBasesOfTargetRace);
				// The attitude bar applies only while the target still owns planets, counting
				// destroyed ones; a race with none skips it entirely.
				if (Item.State.GetNumberOfOwnedPlanets(true) > 0 && Item.State.GetAttitude(ParentNode.Owner.Type) > -75f) ret.Add(AbilityUseResultType.CV_SmuggleInResistanceFighters_TargetAttitudeTowardsClientIsHigherThanNegative75);
				break;
			case ContractType.InciteResistance:
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				if (Item == ParentNode.Owner) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				// The population counts are for this node only; either a positive expatriate or a
				// positive refugee count of the target race is enough.
				if (ParentNode.MinorityPopulation[Item.Type][MinorityPopulationType.Expatriate] <= 0 && ParentNode.MinorityPopulation[Item.Type][MinorityPopulationType.Refugee] <= 0) ret.Add(AbilityUseResultType.CV_InciteResistance_NoExpatriateOrRefugeePopulationOfTargetRaceHere);
				// Same planet-gated attitude bar as the smuggling case: an attitude of -75 passes
				// because the test is strictly greater, while -74 is blocked.
				if (Item.State.GetNumberOfOwnedPlanets(true) > 0 && Item.State.GetAttitude(ParentNode.Owner.Type) > -75f) ret.Add(AbilityUseResultType.CV_InciteResistance_TargetAttitudeTowardsClientIsHigherThanNegative75);
				break;
			case ContractType.PrisonBreak:
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				if (Item == ParentNode.Owner) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				// Requires a positive prisoner population of the target race at this node.
				if (ParentNode.MinorityPopulation[Item.Type][MinorityPopulationType.Prisoner] <= 0) ret.Add(AbilityUseResultType.CV_PrisonBreak_NoPrisonerPopulationOfTargetRaceHere);
				// The bar here is 0, not -75: an owning target with attitude 0 toward the client
				// passes, 0.5 is blocked.
				if (Item.State.GetNumberOfOwnedPlanets(true) > 0 && Item.State.GetAttitude(ParentNode.Owner.Type) > 0f) ret.Add(AbilityUseResultType.CV_PrisonBreak_TargetAttitudeTowardsClientIsHigherThan0);
				break;
			case ContractType.AttackPlanetaryDefensiveArmadasWithHelp:
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				if (Item == ParentNode.Owner) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				if (ParentNode.Owner.State.CurrentAlliance != AllianceType.None && ParentNode.Owner.State.CurrentAlliance == Item.State.CurrentAlliance) ret.Add(AbilityUseResultType.CV_AttackPlanetaryDefensiveArmadasWithHelp_TargetIsInSameAllianceAsClient);
				// Unlike the resistance cases, this attitude test is not gated on planet
				// ownership, so it always applies; the target must be at -50 or lower toward the
				// client.
				if (Item.State.GetAttitude(ParentNode.Owner.Type) > -50f) ret.Add(AbilityUseResultType.CV_AttackPlanetaryDefensiveArmadasWithHelp_TargetAttitudeTowardsClientIsHigherThanNegative50);
				break;
			case ContractType.AssistOrbitalBombardment:
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				if (Item == ParentNode.Owner) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				if (ParentNode.Owner.State.CurrentAlliance != AllianceType.None && ParentNode.Owner.State.CurrentAlliance == Item.State.CurrentAlliance) ret.Add(AbilityUseResultType.CV_AssistOrbitalBombardment_TargetIsInSameAllianceAsClient);
				// An honorable target is always excluded here, whatever its attitude; the attitude
				// bar below is -25.
				if (Item.IsHonorable) ret.Add(AbilityUseResultType.CV_AssistOrbitalBombardment_TargetIsHonorable);
				if (Item.State.GetAttitude(ParentNode.Owner.Type) > -25f) ret.Add(AbilityUseResultType.CV_AssistOrbitalBombardment_TargetAttitudeTowardsClientIsHigherThanNegative25);
				break;
			case ContractType.SellPrisoners:
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				// The home fleet must hold at least one pilot of the target race.
				if (World.Instance.HomeFleet.CurrentlyHeldPilotsByRace[Item.Type] <= 0) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				// Peltian and Thoraxian prisoners are refused outright, on top of any other reason
				// above.
				switch (Item.Type)
				{
					case RaceType.Peltian:
					case RaceType.Thoraxian:
						ret.Add(AbilityUseResultType.CV_SellPrisoners_TargetRaceCannotBeSold);
						break;
				}
				break;
			case ContractType.DropOffExpatriates:
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				// Needs at least 100 held pilots of the race (100 passes, 99 is blocked).
				if (World.Instance.HomeFleet.CurrentlyHeldPilotsByRace[Item.Type] < 100) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				if (Item == ParentNode.Owner) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				// Attitude must be non-negative in both directions, target toward client and
				// client toward target.
				if (Item.State.GetAttitude(ParentNode.Owner.Type) < 0f) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				if (ParentNode.Owner.State.GetAttitude(Item.Type) < 0f) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				break;
			case ContractType.DropOffResistanceFighters:
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				// Here the bar is strictly above 100, so 100 held pilots is blocked and 101
				// passes.
				if (World.Instance.HomeFleet.CurrentlyHeldPilotsByRace[Item.Type] <= 100) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				if (Item == ParentNode.Owner) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				// Both directions must be hostile: each attitude has to be -50 or lower, so -50
				// passes and -49 is blocked.
				if (Item.State.GetAttitude(ParentNode.Owner.Type) > -50f) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				if (ParentNode.Owner.State.GetAttitude(Item.Type) > -50f) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				break;
			case ContractType.AttitudeDispatch_Increase:
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsBetrayalControlledRace || Item.State.IsObscuraInvadedRace) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				if (ParentNode.Owner.Type == Item.Type) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				// Extra limits depend on the client race: Burlust or Thoraxian clients cannot be
				// made to like Andor or Peltian more, and an Evuck client at -100 or below toward
				// the target cannot be raised.
				switch (ParentNode.Owner.Type)
				{
					case RaceType.Burlust:
					case RaceType.Thoraxian:
						switch (Item.Type)
						{
							case RaceType.Andor:
							case RaceType.Peltian:
								ret.Add(AbilityUseResultType.CV_YouCannotMakeTheBurlustsOrThoraxiansLikeTheAndorsOrPeltiansBetter);
								break;
						}
						break;
					case RaceType.Evuck:
						if (ParentNode.Owner.State.GetAttitude(Item.Type) <= -100f)
						{
							ret.Add(AbilityUseResultType.CV_YouCannotMakeTheEvucksLikeAnyoneBetterIfTheirAttitudeIsAlreadyTooLow);
						}
						break;
				}
				// Blocks only when both races belong to alliances and those alliances differ; if
				// either has no alliance this check never fires.
				if (ParentNode.Owner.State.CurrentAlliance != AllianceType.None && Item.State.CurrentAlliance != AllianceType.None && ParentNode.Owner.State.CurrentAlliance != Item.State.CurrentAlliance) ret.Add(AbilityUseResultType.CV_AttitudeDispatch_Increase_TargetIsInDifferentAllianceThanClient);
				break;
			case ContractType.AttitudeDispatch_Decrease:
				if (!Item.State.GetIsStillAlive()) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Dead);
				if (Item.State.IsObscuraInvadedRace || Item.State.IsBetrayalControlledRace ) ret.Add(AbilityUseResultType.CV_RaceChoiceInvalidBecause_Obscura);
				if (ParentNode.Owner.Type == Item.Type) ret.Add(AbilityUseResultType.CV_UnspecifiedBlocking);
				// Andor, Peltian and Skylaxian clients cannot be turned against any of those
				// three; among Acutian, Burlust and Thoraxian the decrease is blocked only when
				// the client's attitude is already 100 or more.
				switch (ParentNode.Owner.Type)
				{
					case RaceType.Andor:
					case RaceType.Peltian:
					case RaceType.Skylaxian:
						switch (Item.Type)
						{
							case RaceType.Andor:
							case RaceType.Peltian:
							case RaceType.Skylaxian:
								ret.Add(AbilityUseResultType.CV_YouCannotMakeTheAndorsPeltiansSklaxiansLikeEachOtherLess);
								break;
						}
						break;
					case RaceType.Acutian:
					case RaceType.Burlust:
					case RaceType.Thoraxian:
						switch (Item.Type)
						{
							case RaceType.Acutian:
							case RaceType.Burlust:
							case RaceType.Thoraxian:
								if (ParentNode.Owner.State.GetAttitude(Item.Type) >= 100f)
								{
									ret.Add(AbilityUseResultType.CV_YouCannotMakeTheBurlustsAcutiansThoraxiansLikeEachOtherLessWhenTheyAlreadyLikeEachOtherThatMuch);
								}
								break;
						}
						break;
				}
				// The reverse of the increase case: lowering attitude is blocked when both share a
				// real alliance.
				if (ParentNode.Owner.State.CurrentAlliance != AllianceType.None && ParentNode.Owner.State.CurrentAlliance == Item.State.CurrentAlliance) ret.Add(AbilityUseResultType.CV_AttitudeDispatch_Decrease_TargetIsInSameAllianceAsClient);
				break;
		}

		// An empty list means no check found a reason to reject the race.
		return ret;
	}

	/// <summary>
	/// Returns only true or false, with no reasons. Every contract type requires a first pick and a
	/// living, spacefaring second race, with no exemption for the player's race; only three base
	/// types add further checks, and any other type accepts such a race.
	/// </summary>
	public bool GetIsSecondRaceSelectionValidForDisplay(MetaMapNode ParentNode, RaceTypeData Item, RaceTypeData FirstSelection)
	{
		if (FirstSelection == null) return false;
		if (!Item.State.GetIsStillAlive() || !Item.State.IsSpacefaring) return false;
		switch (this.BaseType)
		{
			case ContractType.SubvertRelationsBetweenRaces:
				// The same race cannot fill both slots.
				if (Item == FirstSelection) return false;
				if (!Item.State.GetIsEligibleForBoarineSubvertRelations()) return false;
				break;
			case ContractType.EncourageRelationsBetweenRaces:
				if (Item == FirstSelection) return false;
				if (!Item.State.GetIsEligibleForBoarineEncourageRelations()) return false;
				break;
			case ContractType.BrokerTruce:
				if (Item == FirstSelection) return false;
				if (!Item.State.GetIsStillAlive()) return false;
				// A truce is possible only if the two picks are at war in either direction;
				// neither attacking the other means there is nothing to broker.
				if (!Item.State.GetIsAttacking(FirstSelection.State) && !FirstSelection.State.GetIsAttacking(Item.State)) return false;
				if (Item.State.RemainingMonthsOfBurlustTurmoil > 0) return false;
				break;
		}
		return true;
	}

	/// <summary>
	/// Only the vaccine contract filters diseases; every other contract type accepts any disease.
	/// </summary>
	public bool GetIsDiseaseSelectionValidForDisplay(MetaMapNode ParentNode, DiseaseTypeData Item)
	{
		switch (this.BaseType)
		{
			case ContractType.ReserarchAndDistributeVaccine:
				// A disease with no preventing tech cannot be vaccinated against, so it is
				// excluded before the planet scan.
				if (Item.PreventedBy == TechType.None) return false;
				bool foundIt = false;
				// The callback only sets the captured flag and never stops the iteration, so the
				// flag ends up true if any visited planet currently carries this disease.
				World.Instance.DoForPlanets(delegate(MetaMapNode planet)
				{
					if (planet.CurrentDisease == Item.Type)
					{
						foundIt = true;
					}
				});
				if (!foundIt) return false;
				break;
		}
		return true;
	}

	/// <summary>
	/// Blackmail contracts filter on the evidence's BlackmailType and hand-over contracts on its
	/// JudgeType; both require the player to hold at least one of the item, and other contract
	/// types accept any evidence.
	/// </summary>
	public bool GetIsEvidenceSelectionValidForDisplay(MetaMapNode ParentNode, EvidenceTypeData Item)
	{
		switch (this.BaseType)
		{
			case ContractType.Burlust_BlackmailPrimaryWarlord:
			case ContractType.Burlust_BlackmailFirstNonPrimeWarlord:
			case ContractType.Burlust_BlackmailSecondNonPrimeWarlord:
				// A stored count of zero or less means the player has none of this evidence, so it
				// is not offered.
				if (World.Instance.PlayerEvidenceItems[Item.Type] <= 0) return false;
				switch (Item.BlackmailType)
				{
					case EvidenceBlackmailType.None:
						return false;
					case EvidenceBlackmailType.AnyWarlord:
						break;
					case EvidenceBlackmailType.PrimeWarlord:
						// The outer switch groups by BaseType, but the specific Type decides which
						// warlord is targeted: prime-only evidence fits only the primary blackmail
						// contract, so it returns false for the first non-prime one.
						if (this.Type != ContractType.Burlust_BlackmailPrimaryWarlord) return false;
						break;
					case EvidenceBlackmailType.NonPrimeWarlord:
						// Non-prime evidence is the mirror case: accepted for either non-prime
						// contract, rejected for the primary one.
						if (this.Type == ContractType.Burlust_BlackmailPrimaryWarlord) return false;
						break;
				}
				break;
			case ContractType.Burlust_HandOverIncriminatingEvidenceToPrimeWarlord:
			case ContractType.Burlust_HandOverIncriminatingEvidenceToFirstNonPrimeWarlord:
			case ContractType.Burlust_HandOverIncriminatingEvidenceToSecondNonPrimeWarlord:
				if (World.Instance.PlayerEvidenceItems[Item.Type] <= 0) return false;
				switch (Item.JudgeType)
				{
					case EvidenceJudgeType.None:
						return false;
					case EvidenceJudgeType.AnyWarlord:
						break;
					case EvidenceJudgeType.PrimeWarlord:
						// Same prime versus non-prime split as blackmail, keyed to the
						// hand-over-to-prime contract type.
						if (this.Type != ContractType.Burlust_HandOverIncriminatingEvidenceToPrimeWarlord) return false;
						break;
					case EvidenceJudgeType.NonPrimeWarlord:
						if (this.Type == ContractType.Burlust_HandOverIncriminatingEvidenceToPrimeWarlord) return false;
						break;
				}
				break;
		}
		return true;
	}

	/// <summary>
	/// Buy contracts for any of the seven races share one rule on price; the sell contract needs a
	/// held item; other contract types accept any bribe item.
	/// </summary>
	public bool GetIsBribeItemSelectionValidForDisplay(MetaMapNode ParentNode, BribeTypeData Item)
	{
		switch (this.BaseType)
		{
			case ContractType.BuyBribeItem_Acutians:
			case ContractType.BuyBribeItem_Boarines:
			case ContractType.BuyBribeItem_Burlusts:
			case ContractType.BuyBribeItem_Evucks:
			case ContractType.BuyBribeItem_Peltians:
			case ContractType.BuyBribeItem_Thoraxians:
			case ContractType.BuyBribeItem_Skylaxians:
				// A negative buy price marks an item that cannot be bought; a price of 0 is still
				// offered.
				if (Item.BuyPrice < 0) return false;
				break;
			case ContractType.SellBribeItem:
				// Only items the player holds at least one of can be sold.
				if (World.Instance.PlayerBribeItems[Item.Type] <= 0) return false;
				break;
		}
		return true;
	}
}
