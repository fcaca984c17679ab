/*
 * Builds the player-facing explanation of why a contract cannot be taken, appending it to a
 * character buffer as an optional red header followed by one numbered line per reason. For each
 * reason code, a template string is obtained through
 * GetShouldInvalidatingReasonPreventDisplayAtAll. Empty templates are skipped. The remaining
 * templates get their placeholders filled with String.Format, using live values from the planet
 * node, its owning race's state, the related node, building, tech or race types, and world-wide
 * state. The class also holds a per-contract-type lookup array, a sorted list and static scratch
 * lists of reason codes.
 */
using System;
using System.Collections.Generic;

public partial class ContractTypeData {
	/// <summary>
	/// Holds one slot per ContractType value, indexed by casting the enum to int, so its length
	/// follows ContractType.Length.
	/// </summary>
	public static ContractTypeData[] Lookup = new ContractTypeData[(int)ContractType.Length];
	public static List<ContractTypeData> Sorted = new List<ContractTypeData>();
	private static bool HasInitialized = false;

	/// <summary>
	/// Walks invalidityReasons in order and adds one line for each reason whose template is not
	/// empty. Each line is numbered with its index in the list plus one, not with a running count
	/// of printed lines. For example, reasons [A, X, B], where X has an empty template, print as
	/// "1." and "3.". The Related* parameters and InfluenceRequired are read only by the reason
	/// cases that need them.
	/// </summary>
	public void WriteInvalidityReasonsToBuffer( MetaMapNode ParentNode,
												MetaMapNodeType RelatedNodeType,
												NodeBuildingType RelatedBuildingType,
												TechType RelatedTechType,
												RaceType RelatedFirstRaceType,
												ZenmevelCharacterBuffer buffer,
												ContractCategory InterfaceCategoryIfAny,
												int InfluenceRequired,
												List<AbilityUseResultType> invalidityReasons,
												bool SuppressHeader )
	{
		if ( !SuppressHeader ) {
			// The blank-line separator is added only when something is already in the buffer, so a
			// fresh buffer does not start with empty lines.
			if ( !buffer.GetIsEmpty() )
				buffer.Add( "\n\n" );
			// The header is wrapped in a red color tag and then reset to white, so the reasons
			// that follow are not tinted.
			buffer.Add( "[#ff3d3d]" ).Add( Language.Current.GetValue( "InvalidityReasonsHeader" ) ).Add( "[#ffffff]" );
		}
		// These flags make each missing-prerequisite list print at most once per call, even if the
		// same reason code appears several times in the list.
		bool DoneWithMultiScience_Race = false;
		bool DoneWithMultiScience_Player = false;
		for ( int i = 0; i < invalidityReasons.Count; i++ ) {
			AbilityUseResultType thisType = invalidityReasons[i];
			string InvalidityReason;
			// Only the out template is used here; the returned value is ignored. The template
			// holds String.Format placeholders that the switch below fills in.
			GetShouldInvalidatingReasonPreventDisplayAtAll( thisType, true, out InvalidityReason );
			if ( InvalidityReason == "" )
				continue;

			// Each case supplies the arguments its template expects. Reason codes without a case
			// are printed with their template left unformatted.
			switch ( invalidityReasons[i] ) {
				case AbilityUseResultType.CV_InsufficientSpaceJunk: {
					InvalidityReason = String.Format( InvalidityReason, ParentNode.SpaceJunkBuildup );
					break;
				}
				case AbilityUseResultType.CV_InsufficientPlanetResourceForThatChoice:
				case AbilityUseResultType.CV_InsufficientCentralPlayerResourceForThatChoice: {
					// The required count and resource come from the related node type for outpost
					// contracts and from the related building type for property development. Both
					// are shown against the amount this node has stored.
					switch ( BaseType ) {
						case ContractType.CooperativeSpaceOutpostDevelopment:
						case ContractType.PersonalSpaceOutpostDevelopment_AtMyPlanet: {
							InvalidityReason = String.Format( InvalidityReason, RelatedNodeType.GetData().ResourceCountRequiredForPaidConstruction_Player, RelatedNodeType.GetData().ResourceTypeRequiredForPaidConstruction.GetData().Name, ParentNode.GetStoredResourceAmount( RelatedNodeType.GetData().ResourceTypeRequiredForPaidConstruction ) );
							break;
						}
						case ContractType.PropertyDevelopment_NotPlayerOwned:
						case ContractType.PropertyDevelopment_PlayerOwned: {
							InvalidityReason = String.Format( InvalidityReason, RelatedBuildingType.GetData().ResourceCountRequiredForPaidConstruction_Player, RelatedBuildingType.GetData().ResourceTypeRequiredForPaidConstruction.GetData().Name, ParentNode.GetStoredResourceAmount( RelatedBuildingType.GetData().ResourceTypeRequiredForPaidConstruction ) );
							break;
						}
						default: {
							// Other contract types pass a literal count of 2. When
							// SpendsResourceType is None, no arguments are supplied and the
							// template stays as it is.
							if (SpendsResourceType != PlanetRawResourceType.None) //assume 2
								InvalidityReason = String.Format( InvalidityReason, 2, SpendsResourceType.GetData().Name, ParentNode.GetStoredResourceAmount( SpendsResourceType ) );
							break;
						}
					}
					break;
				}
				case AbilityUseResultType.CV_RaceAttitudeTowardOtherTooLowForFederationInvitation: {
					// The "#.##" format prints at most two decimals and drops the leading zero, so
					// 1.256 shows as "1.26" and 0.5 as ".5"; a value of exactly 0 prints as an
					// empty string.
					InvalidityReason = String.Format( InvalidityReason, ParentNode.Owner.State.GetAttitude( RelatedFirstRaceType ).ToString( "#.##" ) );
					break;
				}
				case AbilityUseResultType.CV_OtherAttitudeTowardRaceTooLowForFederationInvitation: {
					// This case reverses the direction: it reads the related race's attitude
					// toward the owner's race, not the owner's attitude toward it.
					InvalidityReason = String.Format( InvalidityReason, RelatedFirstRaceType.GetData().State.GetAttitude( ParentNode.Owner.Type ).ToString( "#.##" ) );
					break;
				}
				case AbilityUseResultType.CV_RaceAttitudeTowardOtherTooLowForFederationCreation: {
					InvalidityReason = String.Format( InvalidityReason, ParentNode.Owner.State.GetAttitude( RelatedFirstRaceType ).ToString( "#.##" ) );
					break;
				}
				case AbilityUseResultType.CV_OtherAttitudeTowardRaceTooLowForFederationCreation: {
					InvalidityReason = String.Format( InvalidityReason, RelatedFirstRaceType.GetData().State.GetAttitude( ParentNode.Owner.Type ).ToString( "#.##" ) );
					break;
				}
				case AbilityUseResultType.CV_RaceAverageAttitudeTowardOtherTooLowForFederationInvitation_Base:
				case AbilityUseResultType.CV_RaceAverageAttitudeTowardOtherTooLowForFederationInvitation_Desperation:
				case AbilityUseResultType.CV_RaceAverageAttitudeTowardOtherTooLowForFederationInvitation_Smug: {
					InvalidityReason = String.Format( InvalidityReason, ParentNode.Owner.State.GetAverageAttitudeTowardFederationRaces().ToString( "#.##" ) ); 
					break;
				}
				case AbilityUseResultType.CV_OtherAverageAttitudeTowardRaceTooLowForFederationInvitation_Base:
				case AbilityUseResultType.CV_OtherAverageAttitudeTowardRaceTooLowForFederationInvitation_Desperation:
				case AbilityUseResultType.CV_OtherAverageAttitudeTowardRaceTooLowForFederationInvitation_Smug: {
					InvalidityReason = String.Format( InvalidityReason, ParentNode.Owner.State.GetAverageAttitudeFromFederationRaces().ToString( "#.##" ) );
					break;
				}
				case AbilityUseResultType.CV_InsufficientInfluence_General: {
					// This is the only case that uses the InfluenceRequired argument, and it shows
					// the requirement next to the owner's current influence.
					InvalidityReason = String.Format( InvalidityReason, InfluenceRequired, ParentNode.Owner.State.Influence.ToString( "#.##" ) );
					break;
				}
				case AbilityUseResultType.CV_RequiresPlanetWithAtMost_RCI_Economic: {
					// The threshold is compared against the lowest value on any of the owner's
					// planets, formatted with thousands separators and one decimal, e.g. 1234.56
					// becomes "1,234.6".
					InvalidityReason = String.Format( InvalidityReason, RequiresPlanetWithAtMost_RCI_Economic, ParentNode.Owner.State.GetLowestOfAnyPlanet(RCIBarType.Economic, RCIImpact.DisplayOnly_LiteralValue).ToString("#,##0.0") );
					break;
				}
				case AbilityUseResultType.CV_RequiresPlanetWithAtMost_RCI_Environmental: {
					InvalidityReason = String.Format( InvalidityReason, RequiresPlanetWithAtMost_RCI_Environmental, ParentNode.Owner.State.GetLowestOfAnyPlanet(RCIBarType.Environmental, RCIImpact.DisplayOnly_LiteralValue).ToString("#,##0.0") );
					break;
				}
				case AbilityUseResultType.CV_RequiresPlanetWithAtMost_RCI_PublicOrder: {
					InvalidityReason = String.Format( InvalidityReason, RequiresPlanetWithAtMost_RCI_PublicOrder, ParentNode.Owner.State.GetLowestOfAnyPlanet(RCIBarType.PublicOrder, RCIImpact.DisplayOnly_LiteralValue).ToString("#,##0.0") );
					break;
				}
				case AbilityUseResultType.CV_RequiresPlanetWithAtMost_RCI_Medical: {
					InvalidityReason = String.Format( InvalidityReason, RequiresPlanetWithAtMost_RCI_Medical, ParentNode.Owner.State.GetLowestOfAnyPlanet(RCIBarType.Medical, RCIImpact.DisplayOnly_LiteralValue).ToString("#,##0.0") );
					break;
				}
				case AbilityUseResultType.CV_RequiresThisPlanetAtLeast_RCI_Economic: {
					// The "AtLeast" cases read this node's own value, while the "AtMost" cases
					// above look across all of the owner's planets.
					InvalidityReason = String.Format( InvalidityReason, RequiresThisPlanetAtLeast_RCI_Economic, ParentNode.GetRCIImpact(RCIBarType.Economic, RCIImpact.DisplayOnly_LiteralValue).ToString("#,##0.0") );
					break;
				}
				case AbilityUseResultType.CV_RequiresThisPlanetAtLeast_RCI_Environmental: {
					InvalidityReason = String.Format( InvalidityReason, RequiresThisPlanetAtLeast_RCI_Environmental, ParentNode.GetRCIImpact(RCIBarType.Environmental, RCIImpact.DisplayOnly_LiteralValue).ToString("#,##0.0") );
					break;
				}
				case AbilityUseResultType.CV_RequiresThisPlanetAtLeast_RCI_PublicOrder: {
					InvalidityReason = String.Format( InvalidityReason, RequiresThisPlanetAtLeast_RCI_PublicOrder, ParentNode.GetRCIImpact(RCIBarType.PublicOrder, RCIImpact.DisplayOnly_LiteralValue).ToString("#,##0.0") );
					break;
				}
				case AbilityUseResultType.CV_RequiresThisPlanetAtLeast_RCI_Medical: {
					InvalidityReason = String.Format( InvalidityReason, RequiresThisPlanetAtLeast_RCI_Medical, ParentNode.GetRCIImpact(RCIBarType.Medical, RCIImpact.DisplayOnly_LiteralValue).ToString("#,##0.0") );
					break;
				}
				case AbilityUseResultType.CV_TechRequiresPreviousTechCount_Race: {
					// The race variant counts techs the owning race has researched; the player
					// variant below counts world-wide player techs.
					InvalidityReason = String.Format( InvalidityReason, RelatedTechType.GetData().RequiredPreviousTechCount, ParentNode.Owner.State.GetNumberOfResearchedTechs() );
					break;
				}
				case AbilityUseResultType.CV_TechRequiresPreviousTechCount_Player: {
					InvalidityReason = String.Format( InvalidityReason, RelatedTechType.GetData().RequiredPreviousTechCount, World.Instance.GetNumberOfPlayerTechs() );
					break;
				}
				case AbilityUseResultType.CV_TechMissingPrerequisite_Race: {
					// Only the first occurrence builds the list. Any later occurrence skips the
					// whole loop iteration, so no numbered line is printed for it.
					if ( DoneWithMultiScience_Race )
						continue;
					DoneWithMultiScience_Race = true;
					string prereqs = "";
					// Lists only the prerequisites the owning race has not yet researched, joined
					// with ", ", e.g. "A, B".
					for (int j = 0; j < RelatedTechType.GetData().AllPrerequisites.Count; j++) {
						if ( !ParentNode.Owner.State.ResearchedTechs[ RelatedTechType.GetData().AllPrerequisites[j] ] ) {
							if ( prereqs != "" )
								prereqs += ", ";
							prereqs += RelatedTechType.GetData().AllPrerequisites[j].GetData().Name;
						}                        
					}
					InvalidityReason = String.Format( InvalidityReason, prereqs );
					break;
				}
				case AbilityUseResultType.CV_TechMissingPrerequisite_Player: {
					if ( DoneWithMultiScience_Player )
						continue;
					DoneWithMultiScience_Player = true;
					String prereqs = "";
					for (int j = 0; j < RelatedTechType.GetData().AllPrerequisites.Count; j++) {
						// Same as the race variant, but prerequisites are checked against
						// World.Instance.PlayerTechs.
						if ( !World.Instance.PlayerTechs[ RelatedTechType.GetData().AllPrerequisites[j] ] ) {
							if ( prereqs != "" )
								prereqs += ", ";
							prereqs += RelatedTechType.GetData().AllPrerequisites[j].GetData().Name;
						}
					}
					InvalidityReason = String.Format( InvalidityReason, prereqs );
					break;
				}
				case AbilityUseResultType.CV_Action_RequiredRaceStatus: {
					// The localization key is built from the current state's text form appended to
					// "RaceState_".
					InvalidityReason = String.Format( InvalidityReason, Language.Current.GetValue( "RaceState_" + ParentNode.Owner.State.CurrentState ) ); 
					break;
				}
				case AbilityUseResultType.CV_InsufficientInfluence_0:
				case AbilityUseResultType.CV_InsufficientInfluence_90:
				case AbilityUseResultType.CV_InsufficientInfluence_Negative25: {
					InvalidityReason = String.Format( InvalidityReason, ParentNode.Owner.State.Influence.ToString( "#.##" ) );
					break;
				}
				case AbilityUseResultType.CV_InsufficientFederationPoints: {
					InvalidityReason = String.Format( InvalidityReason, ParentNode.Owner.State.CurrentFederationPoints );
					break;
				}
				case AbilityUseResultType.CV_CannotDuelDuringTurmoil: {
					// The "0.#" format keeps at most one decimal, so 3 prints as "3" and 1.5 as
					// "1.5".
					InvalidityReason = String.Format( InvalidityReason, ParentNode.Owner.State.RemainingMonthsOfBurlustTurmoil.ToString("0.#") );
					break;
				}
				case AbilityUseResultType.CV_CannotStopAttackingDuringTurmoil: {
					string enemyWarlordName = "";
					// If the node has no warlord for this contract's category, the name
					// placeholder is filled with an empty string.
					Alien warlordSelected = ParentNode.GetWarlordForCategory( Category );
					if (warlordSelected != null)
						enemyWarlordName = warlordSelected.Name;
					InvalidityReason = String.Format( InvalidityReason, enemyWarlordName, ParentNode.Owner.State.RemainingMonthsOfBurlustTurmoil.ToString("0.#") );
					break;
				}
				case AbilityUseResultType.CV_MustHaveArmadaPower10xLargerThanAnyOtherRace: {
					int highestEffectivePower =0;
					RaceType highestEffectivePowerRace = RaceType.None;
					// Finds the non-owner race with the greatest total effective armada power. A
					// race replaces the current best only when its power is strictly greater, so
					// on ties the first race visited is kept.
					World.Instance.DoForRacesMeeting(null, delegate( RaceState race ) {
						if ( ParentNode.Owner.State == race )
							return;
						int effectivePowerForRace = race.GetTotalEffectiveArmadaPower();
						if ( effectivePowerForRace <= highestEffectivePower )
							return;
						highestEffectivePower = effectivePowerForRace;
						highestEffectivePowerRace = race.TypeData.Type;
					});
					// The ratio of the owner's power to the strongest rival's is shown to three
					// decimals, e.g. 5000 against 2000 gives "2.5".
					float mult = (float)ParentNode.Owner.State.GetTotalEffectiveArmadaPower() / (float)highestEffectivePower;
					InvalidityReason = String.Format( InvalidityReason, highestEffectivePowerRace.GetData().NamePlural, mult.ToString( "0.###" ) );
					break;
				}
				case AbilityUseResultType.CV_MustHaveArmadaPowerOfAtLeast10000: {
					InvalidityReason = String.Format( InvalidityReason, ParentNode.Owner.State.GetTotalEffectiveArmadaPower().ToString( "#,##0" ) );
					break;
				}
				case AbilityUseResultType.CV_WrongAndorPoliticalParty: {
					// The required party comes from the world for the interface category. If that
					// gives None, the first entry of RequiredParties is used when the list has any
					// entries.
					AndorPartyType party = World.Instance.GetRequiredAndorRulingPartyForContractCategory( InterfaceCategoryIfAny );
					if ( party == AndorPartyType.None && RequiredParties.Count > 0 )
						party = RequiredParties[0];
					// The first placeholder gets the current ruling party and the second gets the
					// required one, both as localized names.
					InvalidityReason = String.Format( InvalidityReason, Language.Current.GetValue( "AndorPartyType_" + World.Instance.AndorRulingParty ), Language.Current.GetValue( "AndorPartyType_" + party ) );
					break;
				}
				case AbilityUseResultType.CV_NoBoarineRegentWithSuitablePriority: {
					List<BoarineRegentPriority> possibleOnes = new List<BoarineRegentPriority>();
					// Priorities run from Defense up to, but not including, CreditsPerArmada. Only
					// those whose credit cost change is nonzero are offered as suitable.
					for ( BoarineRegentPriority prio = BoarineRegentPriority.Defense; prio < BoarineRegentPriority.CreditsPerArmada; prio++ ) {
						if ( CreditCostChangesWithBoarinePriority[prio] == 0 )
							continue;
						possibleOnes.Add( prio );
					}
					String onesText = "";
					// Joins the names as natural language with a localized "or" before the last
					// one. One item gives "A", two give "A or B", and three give "A, B, or C",
					// because the comma before "or" is added only when j is greater than 1.
					for ( int j = 0; j < possibleOnes.Count; j++ ) {
						if ( j > 0 ) {
							if ( j == possibleOnes.Count - 1 ) {
								if ( j > 1 )
									onesText += ", ";
								else
									onesText += " ";
								onesText += Language.Current.GetValue("or") + " ";
							} else {
								onesText += ", ";
							}
						}
						onesText += Language.Current.GetValue( "BoarineRegentPriority_" + possibleOnes[j] );
					}

					InvalidityReason = String.Format( InvalidityReason, onesText );
					break;
				}
				case AbilityUseResultType.CV_NoSuitableAcutianCEOInPowerOnPlanet: {
					List<AcutianIndustryType> possibleOnes = new List<AcutianIndustryType>();
					// Industries run from Transportation up to Length, and an industry is kept
					// only if its base credit cost is nonzero. The names are then joined the same
					// way as the Boarine list.
					for ( AcutianIndustryType ind = AcutianIndustryType.Transportation; ind < AcutianIndustryType.Length; ind++ ) {
						if ( AcutianBaseCreditCosts[ind] == 0 )
							continue;
						possibleOnes.Add( ind );
					}
					String onesText = "";
					for ( int j = 0; j < possibleOnes.Count; j++ ) {
						if ( j > 0 ) {
							if ( j == possibleOnes.Count - 1 ) {
								if ( j > 1 )
									onesText += ", ";
								else
									onesText += " ";
								onesText += Language.Current.GetValue( "or" ) + " ";
							} else {
								onesText += ", ";
							}
						}
						onesText += Language.Current.GetValue( "AcutianIndustryType_" + possibleOnes[j] );
					}

					InvalidityReason = String.Format( InvalidityReason, onesText );
					break;
				}
			}
			// Each line starts with the number in gray and resets to white before the reason text.
			buffer.Add( "\n[#999999]" ).Add( ( i + 1 ).ToString() ).Add( ".[#ffffff] " ).Add( InvalidityReason );
			// In developer mode with debug output on, the raw reason code name is appended for
			// identification.
			if ( Game.Instance.IsDeveloperMode && Game.Instance.DebugOutputOn )
				buffer.Add( " (" ).Add( invalidityReasons[i].ToString() ).Add( ")" );
		}
	}
	/// <summary>
	/// These lists are static, so a single instance of each is shared by every ContractTypeData and
	/// every caller. Readonly fixes only the reference, not the contents.
	/// </summary>
	readonly static List<AbilityUseResultType> tempStatic_WhyThisIsInvalidList = new List<AbilityUseResultType>();

	/// <summary>
	/// Unlike the lists around it, this one is not readonly, so its reference can be reassigned.
	/// </summary>
	static List<AbilityUseResultType> tempStatic_GetIsSelectionValidForExecution = new List<AbilityUseResultType>();
	readonly static List<AbilityUseResultType> tempStatic_InvalidityReasons_Planet = new List<AbilityUseResultType>();
	readonly static List<AbilityUseResultType> tempStatic_InvalidityReasons_FirstRelatedRace = new List<AbilityUseResultType>();
}
