/*
 * Turns the stored value of one of a map node's bars into a number for a requested kind of impact,
 * and reports through an out parameter how that number is meant to be combined: None, Boolean,
 * Additive or Multiplicative. The main overload picks a branch by RCIImpact; for EventLikelihood
 * it picks again by the related NodeEventType, so one event's chance can draw on several bars,
 * each asked for separately. The short overload forwards to the main one and drops the result
 * kind. A global conduct check comes first and short-circuits every impact to 0. Some branches
 * read multipliers from RCIRangeTypeData ranges or properties of Owner instead of computing from
 * the bar value alone.
 */
using UnityEngine;
using System;

public partial class MetaMapNode {
	
	/// <summary>
	/// For callers that need only the number. It passes NodeEventType.None, so an EventLikelihood
	/// request falls through to the inner default case and yields 0, and the result kind is
	/// discarded.
	/// </summary>
	public float GetRCIImpact(RCIBarType Bar, RCIImpact Impact){
		RCIImpactResult ignored;
		return GetRCIImpact(Bar, Impact, NodeEventType.None, out ignored);
	}
	
	/// <summary>
	/// Every branch assigns both ImpactResult and ReturnValue, as the out parameter and definite
	/// assignment require, so a new case must set both. Additive branches give 0 and Multiplicative
	/// branches give 1 for bars they do not use, which leaves a sum or product unchanged.
	/// </summary>
	public float GetRCIImpact(RCIBarType Bar, RCIImpact Impact, NodeEventType RelatedEventType, out RCIImpactResult ImpactResult){
		float BarValue;
		float ReturnValue;
		// With the DisableRCICompletely conduct active, every impact returns 0 with kind None.
		// This happens before the bar value is read and before the default case can throw for an
		// unhandled impact.
		if(World.Instance.EnabledConducts.Contains(ConductType.DisableRCICompletely)){
			ImpactResult = RCIImpactResult.None;
			ReturnValue = 0;
		} else {
			// Every branch below works from this one value of the requested bar and never reads
			// the other bars.
			BarValue = doNotDirectlyReference_RCIValues[Bar];
		
			switch(Impact){
			//These impacts are usually used by other properties of the game to get specific values.
			case RCIImpact.DisplayOnly_LiteralValue:
			case RCIImpact.QuestEligibilityOnly_LiteralValue:
			case RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue:
				ImpactResult = RCIImpactResult.None;
				ReturnValue = BarValue;
				break;
			case RCIImpact.TooNicheToCareAboutIndividuallyReporting_CompatibilityValue:
				ImpactResult = RCIImpactResult.None;
				
				// Finds the range the value falls in and returns that range's weak positive
				// multiplier. The bar itself is not checked, so this works for any bar.
				ReturnValue = RCIRangeTypeData.GetRangeFor( BarValue ).GetData().EffectivenessMultiplier_Pos_Weak;
				break;
			//HIGH LEVEL RCI SUMMARIES (DESIGNED TO BE DISPLAYED DIRECTLY IN THE UI)
			case RCIImpact.RedrashPublicOrderCap:
				ImpactResult = RCIImpactResult.Boolean;
				// The braceless ifs pair so that the inner else belongs to the 500 test and the
				// outer else to the bar test. Any bar other than PublicOrder gives 1; PublicOrder
				// gives 1 below 500 and 0 from 500 up.
				if(Bar == RCIBarType.PublicOrder)
					if(BarValue < 500f)
						ReturnValue = 1; //always 1 if B_PublicOrder is lower than 500
					else
						ReturnValue = 0;
				else ReturnValue = 1;
				
				break;
			// Each event case mostly follows one pattern: only the bars it names contribute, and
			// the rest add 0. When a named bar is on the side that rules the event out, many cases
			// switch the kind from Additive to Boolean with value 0. Otherwise the case returns a
			// whole number, usually from Mathf.CeilToInt, stored as a float.
			case RCIImpact.EventLikelihood:
				switch(RelatedEventType){
				// Example: PublicOrder -105 gives ceil(10.5) = 11. Any value from -100 up gives
				// Boolean 0.
				case NodeEventType.SoldiersStrike:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.PublicOrder)
						if(BarValue >= -100){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						ReturnValue = Mathf.CeilToInt(-0.1f * BarValue);
					else ReturnValue = 0;
					break;
				// PublicOrder down to -300 adds 0. At -400 the value is ceil(200) = 200. Unlike
				// the strike case, the kind stays Additive when the bar is above the threshold.
				case NodeEventType.SplinterFactionsAttacking:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.PublicOrder)
						if(BarValue >= -300)
						ReturnValue = 0;
					else
						ReturnValue = Mathf.CeilToInt(-0.5f * BarValue);
					else ReturnValue = 0;
					break;
				// The threshold is -500 here. PublicOrder -600 gives ceil(300) = 300.
				case NodeEventType.CitizensTurnAgainstSoldiers:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.PublicOrder)
						if(BarValue >= -500)
						ReturnValue = 0;
					else
						ReturnValue = Mathf.CeilToInt(-0.5f * BarValue);
					else ReturnValue = 0;
					break;
				// Reads the Economic bar, not PublicOrder. Economic -600 gives 300.
				case NodeEventType.Coup:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Economic)
						if(BarValue >= -500)
						ReturnValue = 0;
					else
						ReturnValue = Mathf.CeilToInt(-0.5f * BarValue);
					else ReturnValue = 0;
					break;
				// Reads the Medical bar with a -1000 threshold and a quarter slope. Medical -1200
				// gives 300.
				case NodeEventType.WorkersTurnAgainstTheQueen:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Medical)
						if(BarValue >= -1000)
						ReturnValue = 0;
					else
						ReturnValue = Mathf.CeilToInt(-0.25f * BarValue);
					else ReturnValue = 0;
					break;
				// The same threshold and slope as the previous case, but on the Economic bar.
				case NodeEventType.SoldierInfightingBrawl:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Economic)
						if(BarValue >= -1000)
						ReturnValue = 0;
					else
						ReturnValue = Mathf.CeilToInt(-0.25f * BarValue);
					else ReturnValue = 0;
					break;
				// Only the part of Economic above 25 counts. 78 gives ceil(0.2 * 53) = ceil(10.6)
				// = 11.
				case NodeEventType.StockMarketBoom:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Economic)
						if(BarValue <= 25){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						
						ReturnValue = Mathf.CeilToInt(0.2f * (BarValue - 25)); 
					else ReturnValue = 0;
					break;
				// Combines two terms. A linear term grows as Economic falls below 50, and a second
				// term is added once the bar is negative. Economic 10 gives ceil(8) = 8; Economic
				// -20 gives ceil(14) + ceil(5) = 19.
				case NodeEventType.StockMarketCrash:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Economic)
						if(BarValue >= 50){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else {
						float Output = Mathf.CeilToInt(0.2f * (50 - BarValue));
						if(BarValue < 0) Output += Mathf.CeilToInt(-0.25f * BarValue);
						ReturnValue = Output;
					}
					else ReturnValue = 0;
					break;
				// The same shape as the stock market boom, at half the slope. Economic 78 gives
				// ceil(5.3) = 6.
				case NodeEventType.AgroSharesBoom:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Economic)
						if(BarValue <= 25){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						
						ReturnValue = Mathf.CeilToInt(0.1f * (BarValue - 25)); 
					else ReturnValue = 0;
					break;
				// The same two-term formula as StockMarketCrash.
				case NodeEventType.AgroSharesCrash:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Economic)
						if(BarValue >= 50){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else {
						float Output = Mathf.CeilToInt(0.2f * (50 - BarValue));
						if(BarValue < 0) Output += Mathf.CeilToInt(-0.25f * BarValue);
						ReturnValue = Output;
					}
					else ReturnValue = 0;
					break;
				// Uses a slope of 0.083 above 25. Economic 125 gives ceil(8.3) = 9.
				case NodeEventType.CasinoProfiteeringBoom:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Economic)
						if(BarValue <= 25){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						
						ReturnValue = Mathf.CeilToInt(0.083f * (BarValue - 25)); 
					else ReturnValue = 0;
					break;
				// The same two-term formula as StockMarketCrash.
				case NodeEventType.BacklashAgainstCasinos:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Economic)
						if(BarValue >= 50){
						ImpactResult = RCIImpactResult.Boolean;
						ReturnValue = 0f;
					} else {
						float Output = Mathf.CeilToInt(0.2f * (50 - BarValue));
						if(BarValue < 0) Output += Mathf.CeilToInt(-0.25f * BarValue);
						ReturnValue = Output;
					}
					else ReturnValue = 0;
					break;
				// Economic -310 gives ceil(15.5) = 16. Zero and above give Boolean 0.
				case NodeEventType.LargeScaleBankingFailure:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Economic)
						if(BarValue >= 0){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						ReturnValue = Mathf.CeilToInt(-0.05f * BarValue);
					else ReturnValue = 0;
					break;
				// Only the part of Economic below -25 counts. -75 gives ceil(-0.2 * -50) = 10.
				case NodeEventType.BlueCollarWorkersWidespreadStrike:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Economic)
						if(BarValue >= -25){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						ReturnValue = Mathf.CeilToInt(-0.2f * (BarValue + 25f));
					else ReturnValue = 0;
					break;
				// Both Economic and Environmental contribute. A non-negative Economic value stays
				// Additive 0, while a non-negative Environmental value switches to Boolean 0. -55
				// on either bar gives ceil(5.5) = 6.
				case NodeEventType.PlagueOfLocusts:
					ImpactResult = RCIImpactResult.Additive;
					switch(Bar){
					case RCIBarType.Economic:
						if(BarValue >= 0) ReturnValue = 0;
						else ReturnValue = Mathf.CeilToInt(-0.1f * BarValue);
						break;
					case RCIBarType.Environmental:
						if(BarValue >= 0){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						ReturnValue = Mathf.CeilToInt(-0.1f * BarValue);
						break;
					default:
						ReturnValue = 0;
						break;
					}
					break;
				// Economic, Environmental and PublicOrder share one rule: Boolean 0 up to 200,
				// then ceil of 30% of the whole value, not just the excess.
				case NodeEventType.PlanetBecomesRecognizedAsTourismHotSpot:
					ImpactResult = RCIImpactResult.Additive;
					switch(Bar){
					case RCIBarType.Economic:
					case RCIBarType.Environmental:
					case RCIBarType.PublicOrder:
						if(BarValue <= 200){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						ReturnValue = Mathf.CeilToInt(0.3f * BarValue);
						break;
					default:
						ReturnValue = 0;
						break;
					}
					break;
				// Both named bars return 0 on every path; only the result kind depends on whether
				// the value is at or below -25.
				case NodeEventType.HousingBoom:
					ImpactResult = RCIImpactResult.Additive;
					switch(Bar){
					case RCIBarType.Economic:
					case RCIBarType.PublicOrder:
						if(BarValue <= -25){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						ReturnValue = 0;
						break;
					default:
						ReturnValue = 0;
						break;
					}
					break;
				// Economic and PublicOrder behave as in HousingBoom. Medical adds ceil(0.2 *
				// value) when positive, so 12 gives ceil(2.4) = 3.
				case NodeEventType.BabyBoom:
					ImpactResult = RCIImpactResult.Additive;
					switch(Bar){
					case RCIBarType.Economic:
					case RCIBarType.PublicOrder:
						if(BarValue <= -25){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						ReturnValue = 0;
						break;
					case RCIBarType.Medical:
						if(BarValue <= 0){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						ReturnValue = Mathf.CeilToInt(0.2f * BarValue);
						break;
					default:
						ReturnValue = 0;
						break;
					}
					break;
				// Only a negative Medical value adds anything. -35 gives ceil(3.5) = 4, and zero
				// or above stays Additive 0.
				case NodeEventType.SuddenDropInBirthRate:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Medical)
						if(BarValue >= 0)
						ReturnValue = 0;
					else
						ReturnValue = Mathf.CeilToInt(-0.1f * BarValue);
					else ReturnValue = 0;
					break;
				// The same rule as SuddenDropInBirthRate, on the Medical bar.
				case NodeEventType.GlobalFactoryMalfunction:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Medical)
						if(BarValue >= 0)
						ReturnValue = 0;
					else
						ReturnValue = Mathf.CeilToInt(-0.1f * BarValue);
					else ReturnValue = 0;
					break;
				// Environmental down to -200 adds 0. -250 gives ceil(100) = 100.
				case NodeEventType.NuclearPlantAccident:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Environmental)
						if(BarValue >= -200)
						ReturnValue = 0;
					else
						ReturnValue = Mathf.CeilToInt(-0.4f * BarValue);
					else ReturnValue = 0;
					break;
				// Medical, Environmental and PublicOrder share one rule. Below -100 the kind
				// becomes Boolean 0; otherwise the value is ceil(-0.05 * value).
				case NodeEventType.BiologicalWeaponTestGoneWrong:
					ImpactResult = RCIImpactResult.Additive;
					switch(Bar){
					case RCIBarType.Medical:
					case RCIBarType.Environmental:
					case RCIBarType.PublicOrder:
						if(BarValue < -100){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						ReturnValue = Mathf.CeilToInt(-0.05f * BarValue);
						break;
						default:
						ReturnValue = 0;
						break;
					}
					break;
				// Economic has three bands: Boolean 0 from 50 up, Additive 0 from 0 to 50, and
				// ceil(-0.034 * value) below 0, so -100 gives 4. PublicOrder adds ceil(-0.1 *
				// value) when negative.
				case NodeEventType.RevoltAgainstTheAristocracy:
					ImpactResult = RCIImpactResult.Additive;
					switch(Bar){
					case RCIBarType.Economic:
						if(BarValue >= 50){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						if(BarValue < 0) ReturnValue = Mathf.CeilToInt(-0.034f * BarValue);
						else ReturnValue = 0;
						break;
					case RCIBarType.PublicOrder:
						if(BarValue < 0) ReturnValue = Mathf.CeilToInt(-0.1f * BarValue);
						else ReturnValue = 0;
						break;
					default:
						ReturnValue = 0;
						break;
					}
					break;
				// There are three bands on Economic and Environmental: Boolean 0 from 0 up,
				// Additive 0 between -200 and 0, and ceil(-0.2 * value) below -200. So -250 gives
				// 50.
				case NodeEventType.FarmersMassSuicide:
					ImpactResult = RCIImpactResult.Additive;
					switch(Bar){
					case RCIBarType.Economic:
					case RCIBarType.Environmental:
						if(BarValue >= 0){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						if(BarValue < -200) ReturnValue = Mathf.CeilToInt(-0.2f * BarValue);
						else ReturnValue = 0;
						break;
					default:
						ReturnValue = 0;
						break;
					}
					break;
				// Uses the same three-band shape as FarmersMassSuicide, but with a -800 cut and
				// 0.1 slope for Economic, and a -200 cut and 0.4 slope for Environmental. Economic
				// -1000 gives 100.
				case NodeEventType.PeltianFarmersMassSuicide:
					ImpactResult = RCIImpactResult.Additive;
					switch(Bar){
					case RCIBarType.Economic:
						if(BarValue >= 0){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						if(BarValue < -800) ReturnValue = Mathf.CeilToInt(-0.1f * BarValue);
						else ReturnValue = 0;
						break;
					case RCIBarType.Environmental:
						if(BarValue >= 0){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						 if(BarValue < -200) ReturnValue = Mathf.CeilToInt(-0.4f * BarValue);
						else ReturnValue = 0;
						break;
					default:
						ReturnValue = 0;
						break;
					}
					break;
				// A negative Medical value adds ceil(-0.2 * value). -12 gives ceil(2.4) = 3.
				case NodeEventType.RepairPartsShortage:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Medical)
						if(BarValue >= 0)
						ReturnValue = 0;
					else
						ReturnValue = Mathf.CeilToInt(-0.2f * BarValue);
					else ReturnValue = 0;
					break;
				// The same slope as RepairPartsShortage, applied to the Economic bar; MassRiots
				// below does the same on PublicOrder.
				case NodeEventType.GeneralRiseInSuicideRate:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Economic)
						if(BarValue >= 0)
						ReturnValue = 0;
					else
						ReturnValue = Mathf.CeilToInt(-0.2f * BarValue);
					else ReturnValue = 0;
					break;
				case NodeEventType.MassRiots:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.PublicOrder)
						if(BarValue >= 0)
						ReturnValue = 0;
					else
						ReturnValue = Mathf.CeilToInt(-0.2f * BarValue);
					else ReturnValue = 0;
					break;
				// Like GeneralRiseInSuicideRate on Economic, except that a non-negative value
				// switches to Boolean 0.
				case NodeEventType.MassBrawls:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Economic)
						if(BarValue >= 0){
						ImpactResult = RCIImpactResult.Boolean;
						ReturnValue = 0f;
						} else
						ReturnValue = Mathf.CeilToInt(-0.2f * BarValue);
					else ReturnValue = 0;
					break;
				// Uses the two-term shape with a 0.1 slope below 50 and a 0.33 slope on the
				// negative part. Medical 20 gives ceil(3) = 3; Medical -30 gives ceil(8) +
				// ceil(9.9) = 18.
				case NodeEventType.DiseaseAppears:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Medical)
						if(BarValue >= 50){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else {
							float Output = Mathf.CeilToInt(0.1f * (50 - BarValue));
							if(BarValue < 0) Output += Mathf.CeilToInt(-0.33f * BarValue);
							ReturnValue = Output;
						}
					else ReturnValue = 0;
					break;
				// Multiplies a positive Medical value by ten. 1.25 gives ceil(12.5) = 13.
				case NodeEventType.PlanetGainsVaccineForDisease:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Medical)
						if(BarValue <= 0){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						ReturnValue = Mathf.CeilToInt(10f * BarValue);
					else ReturnValue = 0;
					break;
				// A non-positive Medical value stays Additive 0 rather than switching to Boolean.
				// A positive value is scaled by 30, so 0.5 gives 15.
				case NodeEventType.MedicalDoctorsToTheRescue:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Medical){
						if(BarValue <= 0)
							ReturnValue = 0f;
						else
						ReturnValue = Mathf.CeilToInt(30f * BarValue);
					}
					else {
						// For MedicalDoctorsToTheRescue, any bar other than Medical adds a
						// neutral 0, as in most other events.
						ImpactResult = RCIImpactResult.Additive;
						ReturnValue = 0;
					}
					break;
				// Rounds rather than takes the ceiling. Medical -12.4 gives 12.
				case NodeEventType.DiseaseRelapse:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Medical)
						if(BarValue >= 0){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						ReturnValue = Mathf.RoundToInt(-BarValue);
					else ReturnValue = 0;
					break;
				// Economic -20 gives ceil(2.5) = 3.
				case NodeEventType.TechnologyResearchStagnation:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Economic)
						if(BarValue >= 0)
						ReturnValue = 0;
					else
						ReturnValue = Mathf.CeilToInt(-0.125f * BarValue);
					else ReturnValue = 0;
					break;
				// This rule is shared by several weather and geology events. Environmental above
				// 50 gives Boolean 0, 0 through 50 gives a flat 1, and a negative value gives
				// ceil(-value / 20). So -45 gives ceil(2.25) = 3.
				case NodeEventType.Wildfires:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Environmental)
						if(BarValue > 50){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else {
							if(BarValue >= 0) ReturnValue = 1;
							else ReturnValue = Mathf.CeilToInt(BarValue * (-(1 / 20f)));
						}
					else ReturnValue = 0;
					break;
				// This rule is the mirror of Wildfires. Below -50 gives Boolean 0, -50 up to 0
				// gives a flat 2, and from 0 up the value is ceil(value / 20). So 0 gives 0 and 30
				// gives ceil(1.5) = 2.
				case NodeEventType.SmallCreatureBeginsToOverReproduce:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Environmental)
						if(BarValue < -50){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else {
							if(BarValue < 0) ReturnValue = 2;
							else ReturnValue = Mathf.CeilToInt(BarValue * ((1 / 20f)));
						}
					else ReturnValue = 0;
					break;
				// The same rule as Wildfires.
				case NodeEventType.SeaLevelDropping:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Environmental)
						if(BarValue > 50){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else {
							if(BarValue >= 0) ReturnValue = 1;
							else ReturnValue = Mathf.CeilToInt(BarValue * (-(1 / 20f)));
						}
					else ReturnValue = 0;
					break;
				// The same rule as SmallCreatureBeginsToOverReproduce.
				case NodeEventType.PlantlifeIsSurging:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Environmental)
						if(BarValue < -50){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else {
							if(BarValue < 0) ReturnValue = 2;
							else ReturnValue = Mathf.CeilToInt(BarValue * ((1 / 20f)));
						}
					else ReturnValue = 0;
					break;
				// Reads the Economic bar and divides by 15 instead of 20. Economic -40 gives
				// ceil(2.67) = 3.
				case NodeEventType.DisappearingRainforest:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Economic)
						if(BarValue > 50){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else {
							if(BarValue >= 0) ReturnValue = 1;
							else ReturnValue = Mathf.CeilToInt(BarValue * (-(1 / 15f)));
						}
					else ReturnValue = 0;
					break;
				// The same rule as Wildfires; GlobalWarming and Typhoon below repeat it.
				case NodeEventType.GlobalCooling:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Environmental)
						if(BarValue > 50){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else {
							if(BarValue >= 0) ReturnValue = 1;
							else ReturnValue = Mathf.CeilToInt(BarValue * (-(1 / 20f)));
						}
					else ReturnValue = 0;
					break;
				case NodeEventType.GlobalWarming:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Environmental)
						if(BarValue > 50){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else {
							if(BarValue >= 0) ReturnValue = 1;
							else ReturnValue = Mathf.CeilToInt(BarValue * (-(1 / 20f)));
						}
					else ReturnValue = 0;
					break;
				case NodeEventType.Typhoon:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Environmental)
						if(BarValue > 50){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else {
							if(BarValue >= 0) ReturnValue = 1;
							else ReturnValue = Mathf.CeilToInt(BarValue * (-(1 / 20f)));
						}
					else ReturnValue = 0;
					break;
				// Above 200 gives Boolean 0. At -100 or lower the value is 1 plus the rounded
				// number of 50-point steps beyond -100, so -300 gives 1 + 4 = 5. In between it is
				// ceil(value / 20), so 100 gives 5.
				case NodeEventType.MassInsanityHitsThePlanet:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Medical)
						if(BarValue > 200){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						if(BarValue <= -100) { 
							int i = Mathf.RoundToInt((-BarValue - 100) / 50); if(i < 0)i = -i;
							ReturnValue = 1 + i; 
						} else
							ReturnValue = Mathf.CeilToInt(BarValue * (1f / 20f)); 
					else ReturnValue = 0;
					break;
				// Medical below 25 gives Boolean 0. Above that, the excess is divided by 5, so 40
				// gives ceil(3) = 3.
				case NodeEventType.GeneticTestingLeadsToASuperBreed:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Medical)
						if(BarValue < 25){
						ImpactResult = RCIImpactResult.Boolean;
						ReturnValue = 0f;
					} else
						ReturnValue = Mathf.CeilToInt((BarValue - 25) * (1f / 5f)); 
					else ReturnValue = 0;
					break;
				// The same rule as Wildfires.
				case NodeEventType.WidespreadFlooding:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Environmental)
						if(BarValue > 50){
						ImpactResult = RCIImpactResult.Boolean;
						ReturnValue = 0f;
					} else {
						if(BarValue >= 0) ReturnValue = 1;
						else ReturnValue = Mathf.CeilToInt(BarValue * (-(1 / 20f)));
					}
					else ReturnValue = 0;
					break;
				// Economic below 40 gives Boolean 0. Above that, the excess is divided by 10, so
				// 65 gives ceil(2.5) = 3.
				case NodeEventType.ScientificBreakthrough:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Economic)
						if(BarValue < 40){
						ImpactResult = RCIImpactResult.Boolean;
						ReturnValue = 0f;
					} else
						ReturnValue = Mathf.CeilToInt((BarValue - 40) * (1f / 10f)); 
					else ReturnValue = 0;
					break;
				// A positive Environmental value adds ceil(value / 10), so 35 gives 4. Zero or
				// below gives Boolean 0.
				case NodeEventType.ResourceMotherloadFound:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Environmental)
						if(BarValue <= 0){
						ImpactResult = RCIImpactResult.Boolean;
						ReturnValue = 0f;
					} else
						ReturnValue = Mathf.CeilToInt(BarValue * (1f / 10f)); 
					else ReturnValue = 0;
					break;
				// The divisor shrinks as pollution deepens: 10 down to -20, 7 down to -70, then 5.
				// So -50 gives ceil(7.14) = 8 and -100 gives 20.
				case NodeEventType.PollutionOvertakesPlanet:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Environmental)
						if(BarValue >= 0){
						ImpactResult = RCIImpactResult.Boolean;
						ReturnValue = 0f;
					} else
						if(BarValue >= -20) ReturnValue = Mathf.CeilToInt(BarValue * (-(1f / 10f))); 	//rarest between -20 and 0, very change to not to occur
							else
						if(BarValue >= -70) ReturnValue = Mathf.CeilToInt(BarValue * (-(1f / 7f))); //rare between -70 and -21
							else
						ReturnValue = Mathf.CeilToInt(BarValue * (-(1f / 5f))); //every other bit, reasonable chance.
					else ReturnValue = 0;
					break;
				// A positive Medical value adds ceil(value / 5), so 12 gives ceil(2.4) = 3.
				case NodeEventType.SignificantMedicalBreakthrough:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Medical)
						if(BarValue <= 0){
						ImpactResult = RCIImpactResult.Boolean;
						ReturnValue = 0f;
					} else
						ReturnValue = Mathf.CeilToInt(BarValue * (1f / 5f)); 
					else ReturnValue = 0;
					break;
				// The same rule as Wildfires.
				case NodeEventType.IncreasedVolcanicActivity:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Environmental)
						if(BarValue > 50){
						ImpactResult = RCIImpactResult.Boolean;
						ReturnValue = 0f;
					} else {
						if(BarValue >= 0) ReturnValue = 1;
						else ReturnValue = Mathf.CeilToInt(BarValue * (-(1 / 20f)));
					}
					else ReturnValue = 0;
					break;
				// Reads the Economic bar and rises with it. -22 gives ceil(28 / 5) = ceil(5.6) =
				// 6. At -50 or below the result is Boolean 0.
				case NodeEventType.ShortageOfDoctors:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Economic)
						if(BarValue <= -50){
						ImpactResult = RCIImpactResult.Boolean;
						ReturnValue = 0f;
					} else
						ReturnValue = Mathf.CeilToInt(((BarValue + 50) * (1f / 5f))); 
					else ReturnValue = 0;
					break;
				// Positive Economic or Environmental values add ceil(value / 12), so 30 gives
				// ceil(2.5) = 3. This case never switches to Boolean.
				case NodeEventType.DrugResearchGoneBadKillsMillions:
					ImpactResult = RCIImpactResult.Additive;
					switch(Bar){
					case RCIBarType.Economic:
					case RCIBarType.Environmental:
						if(BarValue <= 0) ReturnValue = 0;
						else ReturnValue = Mathf.CeilToInt(BarValue * (1f / 12f));
						break;
						default:
						ReturnValue = 0;
						break;
					}
					break;
				// Medical above 20 counts its excess over 20 divided by 8, so 40 gives ceil(2.5) =
				// 3.
				case NodeEventType.DrugResearchBreakthrough:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Medical)
						if(BarValue <= 20){
							ImpactResult = RCIImpactResult.Boolean;
							ReturnValue = 0f;
						} else
						ReturnValue = Mathf.CeilToInt((BarValue - 20) * (1f / 8f)); 
					else ReturnValue = 0;
					break;
				// The same rule as Wildfires.
				case NodeEventType.Drought:
					ImpactResult = RCIImpactResult.Additive;
					if(Bar == RCIBarType.Environmental)
						if(BarValue > 50){
						ImpactResult = RCIImpactResult.Boolean;
						ReturnValue = 0f;
						} else {
							if(BarValue >= 0) ReturnValue = 1;
							else ReturnValue = Mathf.CeilToInt(BarValue * (-(1 / 20f)));
						}
					else ReturnValue = 0;
					break;
				// This is also where NodeEventType.None from the short overload ends up.
				default:
						ImpactResult = RCIImpactResult.None;
						ReturnValue = 0;
						break;
				}
				break;
			// Flagged Boolean, yet it returns the raw bar value unchanged.
			case RCIImpact.RCIDispatchPermission:
				ImpactResult = RCIImpactResult.Boolean;
				ReturnValue = BarValue;
				
				break;
			// Applies to any bar: 1 below 2000 and 0 from 2000 up.
			case RCIImpact.BuildingAndTechBoostPermission:
				ImpactResult = RCIImpactResult.Boolean;
				if(BarValue >= 2000f)
					ReturnValue = 0;
				else
						ReturnValue = 1;
				break;
			// The opposite direction on any bar: 0 below 2300 and 1 from 2300 up.
			case RCIImpact.AutomaticReductionPermission:
				ImpactResult = RCIImpactResult.Boolean;
				if(BarValue < 2300f)
					ReturnValue = 0;
				else
					ReturnValue = 1;
				break;
			// Applies to any bar, in stepped tiers checked from the lowest up. -800 falls in the
			// -750 tier and gives 3, -100 gives 0.5, and -99 gives 0.
			case RCIImpact.LowValueBoostFromBeingInFederation:
				ImpactResult = RCIImpactResult.Additive;
				if(BarValue <= -2000f){ 
					ReturnValue = 6f;
				} else
				if(BarValue <= -1500f){ 
					ReturnValue = 5f;
				} else
				if(BarValue <= -1000f){ 
					ReturnValue = 4f;
				} else
				if(BarValue <= -750f){ 
					ReturnValue = 3f;
				} else
				if(BarValue <= -500f){ 
					ReturnValue = 2f;
				} else
				if(BarValue <= -250f){ 
					ReturnValue = 1f;
				} else
				if(BarValue <= -100f){ 
					ReturnValue = 0.5f;
				}
				else ReturnValue = 0;
				break;
			// Continuous and not rounded. PublicOrder -100 gives 5.
			case RCIImpact.AFAGrowth:
				ImpactResult = RCIImpactResult.Additive;
				if(Bar == RCIBarType.PublicOrder)
					if(BarValue >= 0)
						ReturnValue = 0;
					else
						ReturnValue = BarValue / -20f;
				else ReturnValue = 0;
				break;
			// PublicOrder -100 gives 25.
			case RCIImpact.ChanceToDamageOrbitingArmadas:
				ImpactResult = RCIImpactResult.Additive;
				if(Bar == RCIBarType.PublicOrder)
					if(BarValue >= 0)
						ReturnValue = 0;
					else
						ReturnValue = BarValue / -4f;
				else ReturnValue = 0;
				break;
			// Only the part of PublicOrder below -50 counts. -200 gives -150 / -150 = 1.
			case RCIImpact.ReducesNeighborAttitude:
				ImpactResult = RCIImpactResult.Additive;
				if(Bar == RCIBarType.PublicOrder)
					if(BarValue >= -50)
						ReturnValue = 0;
					else
						ReturnValue = (BarValue + 50f) / -150f;
				else ReturnValue = 0;
				break;
			// Applies to any bar. Below 5 the multiplier rises from 1/3 to 1 as the value falls
			// past -25 and -50. From 5 up it shrinks through tiers, so 120 gives 1/30 and 200 or
			// more gives 1/280.
			case RCIImpact.TrendingPositiveRateMultiplier:
				ImpactResult = RCIImpactResult.Multiplicative;
				if(BarValue < 5){
					if(BarValue >= -25) ReturnValue = 1f / 3f;
					else if(BarValue > -50) ReturnValue = 1f / 2f;
					else ReturnValue = 1;
				} else {
					if(BarValue < 25) ReturnValue = 1f / 5f;
					else if(BarValue < 50) ReturnValue = 1f / 7f;
					else if(BarValue < 75) ReturnValue = 1f / 7f;
					else if(BarValue < 100) ReturnValue = 1f / 10f;
					else if(BarValue < 150) ReturnValue = 1f / 30f;
					else if(BarValue < 200) ReturnValue = 1f / 90f;
					else ReturnValue = 1f / 280f;
				}
				break;
			// Mirrors the positive multiplier around zero. Above -5 it rises from 1/3 to 1 as the
			// value passes 25 and 50. From -5 down it shrinks, so -120 gives 1/30.
			case RCIImpact.TrendingNegativeRateMultiplier:
				ImpactResult = RCIImpactResult.Multiplicative;
				if(BarValue > -5){
					if(BarValue <= 25) ReturnValue = 1f / 3f;
					else if(BarValue < 50) ReturnValue = 1f / 2f;
					else ReturnValue = 1;
				} else {
					if(BarValue > -25) ReturnValue = 1f / 5f;
					else if(BarValue > -50) ReturnValue = 1f / 7f;
					else if(BarValue > -75) ReturnValue = 1f / 7f;
					else if(BarValue > -100) ReturnValue = 1f / 10f;
					else if(BarValue > -150) ReturnValue = 1f / 30f;
					else if(BarValue > -200) ReturnValue = 1f / 90f;
					else ReturnValue = 1f / 280f;
				}
				break;
			// Also reads Owner's SmugglerProductionMultiplier. With PublicOrder -300 and a
			// multiplier of 1, the first step gives 0.1 and the second scales it to 0.02.
			case RCIImpact.SmugglerGrowth:
				ImpactResult = RCIImpactResult.Additive;
				if(Bar == RCIBarType.PublicOrder)
					if(BarValue >= 0)
						ReturnValue = 0;
					else {
						ReturnValue = -BarValue * Owner.SmugglerProductionMultiplier / 3000f; //By default, this is approximately 30% of the BECU's value, which is above and beyond the "rebellious spirit" portion (which is 20% of the Smuggler growth) for clamping down on smuggling, meaning that by default it gives 50% (because 30% + 20% = 50%) of the growth that would be established by the BECU's growth.
						ReturnValue *= 0.2f; //Apply just the "smuggler spirit" portion.
					}
				else ReturnValue = 0;
				break;
			// These three cases return 1 when their named bar is negative and 0 otherwise,
			// including for every other bar.
			case RCIImpact.ProvokesRegentPriority_Population:
				ImpactResult = RCIImpactResult.Boolean;
				if(Bar == RCIBarType.Medical)
					if(BarValue >= 0)
						ReturnValue = 0;
					else
						ReturnValue = 1;
				else ReturnValue = 0;
				break;
			case RCIImpact.ProvokesRegentPriority_Economy:
				ImpactResult = RCIImpactResult.Boolean;
				if(Bar == RCIBarType.Economic)
					if(BarValue >= 0)
						ReturnValue = 0;
					else
						ReturnValue = 1;
				else ReturnValue = 0;
				break;
			case RCIImpact.ProvokesRegentPriority_Infighting:
				ImpactResult = RCIImpactResult.Boolean;
				if(Bar == RCIBarType.PublicOrder)
					if(BarValue >= 0)
						ReturnValue = 0;
					else
						ReturnValue = 1;
				else ReturnValue = 0;
				break;
			// Medical uses the strong positive multiplier of its range; other bars give the
			// neutral 1.
			case RCIImpact.BirthRate:
				ImpactResult = RCIImpactResult.Multiplicative;
				if(Bar == RCIBarType.Medical)
					ReturnValue = RCIRangeTypeData.GetRangeFor( BarValue ).GetData().EffectivenessMultiplier_Pos_Strong;
				else ReturnValue = 1;
				break;
			// Only a negative Medical or PublicOrder value draws the strong negative multiplier
			// from its range. Zero or above stays 1.
			case RCIImpact.DeathRateNatural:
				ImpactResult = RCIImpactResult.Multiplicative;
				switch(Bar){
				case RCIBarType.Medical:
					if(BarValue >= 0) ReturnValue = 1;
					else {
						ReturnValue = RCIRangeTypeData.GetRangeFor( BarValue ).GetData().EffectivenessMultiplier_Neg_Strong;
					}
					break;
					case RCIBarType.PublicOrder:
					if(BarValue >= 0) ReturnValue = 1;
					else {
						ReturnValue = RCIRangeTypeData.GetRangeFor( BarValue ).GetData().EffectivenessMultiplier_Neg_Strong;
					}
					break;
				default:
					ReturnValue = 1;
					break;
				}
				break;
			// PublicOrder -100 gives round(2.13) = 2.
			case RCIImpact.DeathRateArtificial:
				ImpactResult = RCIImpactResult.Additive;
				if(Bar == RCIBarType.PublicOrder)
					if(BarValue < 0)
						ReturnValue = Mathf.RoundToInt(-BarValue/47f);
					else
						ReturnValue = 0;
				else ReturnValue = 0;
				break;
			// The slope differs by sign, so the value can be negative. Economic 150 gives 2, and
			// -120 gives -2.
			case RCIImpact.ManufacturingImprovement:
				ImpactResult = RCIImpactResult.Additive;
				if(Bar == RCIBarType.Economic)
					if(BarValue > 0)
					ReturnValue = BarValue / 75f;
					else
					ReturnValue = BarValue / 60f;
				else ReturnValue = 0;
				break;
			// A positive Medical value gives value / 75, so 150 gives 2.
			case RCIImpact.ScienceImprovement:
				ImpactResult = RCIImpactResult.Additive;
				if(Bar == RCIBarType.Medical)
					if(BarValue <= 0)
					ReturnValue = 0;
					else
					ReturnValue = BarValue / 75f;
				else ReturnValue = 0;
				break;
			// PublicOrder above 50 raises the multiplier by 0.01 per point, capped at 1.5. So 80
			// gives 1.3, and 100 or more gives 1.5.
			case RCIImpact.BuildingConstruction:
				ImpactResult = RCIImpactResult.Multiplicative;
				if(Bar == RCIBarType.PublicOrder)
				if(BarValue <= 50){
					ReturnValue = 1f;
				} else {
					ReturnValue = Math.Min(1.50f,1f+(BarValue-50f) * 0.01f); //allow the faster construction during riots, but allow rebellions to break the back of that advantage
				}
				else ReturnValue = 1;
				break;
			// Applies to any bar and keeps the sign, so 400 gives 0.5 and -400 gives -0.5.
			case RCIImpact.WellbeingMultiplier:
				ImpactResult = RCIImpactResult.Additive;
				
				ReturnValue = BarValue / 800f;
				break;
			// A negative Economic or Environmental value gives a tenth of its size, so -30 gives
			// 3.
			case RCIImpact.ProvokesHiveQueenMood_Defensive:
				ImpactResult = RCIImpactResult.Additive;
				switch (Bar){
					case RCIBarType.Economic:
					case RCIBarType.Environmental:
						if(BarValue >= 0) ReturnValue = 0;
						else ReturnValue = BarValue * -0.1f;
						break;
					default:
						ReturnValue = 0;
						break;
				}
				break;
			// BarValue is a float, so the integer divisor still yields a fraction. Environmental
			// -12 gives 2.4. AntiTax below divides by 3 instead, so Economic -12 gives 4.
			case RCIImpact.ProvokesSenateIssue_ProInfrastructure:
				ImpactResult = RCIImpactResult.Additive;
				if(Bar == RCIBarType.Environmental)
					if(BarValue >= 0) 
						ReturnValue = 0;
					else
						ReturnValue = -BarValue / 5;
				else ReturnValue = 0;
				break;
			case RCIImpact.ProvokesSenateIssue_AntiTax:
				ImpactResult = RCIImpactResult.Additive;
				if(Bar == RCIBarType.Economic)
					if(BarValue >= 0)
						ReturnValue = 0;
					else
						ReturnValue = -BarValue / 3;
				else ReturnValue = 0;
				break;
			case RCIImpact.ProvokesSenateIssue_AntiCrime:
				ImpactResult = RCIImpactResult.Additive;
				if (Bar == RCIBarType.PublicOrder)
					if (BarValue >= 0)
						ReturnValue = 0;
					else
						ReturnValue = -BarValue / 5;
				else ReturnValue = 0;
				break;
			case RCIImpact.ProvokesSenateIssue_ProEnvironment:
				ImpactResult = RCIImpactResult.Additive;
				if (Bar == RCIBarType.Environmental)
					if (BarValue >= 0)
						ReturnValue = 0;
					else
						ReturnValue = -BarValue / 5;
				else ReturnValue = 0;
				break;
			case RCIImpact.ProvokesSenateIssue_ProHealthcare:
				ImpactResult = RCIImpactResult.Additive;
				if(Bar == RCIBarType.Medical)
					if (BarValue >= 0)
						ReturnValue = 0;
					else
						ReturnValue = -BarValue / 5;
				else ReturnValue = 0;
				break;
			
			// Uses the weak positive multiplier of PublicOrder's range; other bars give 1.
			case RCIImpact.SkirmisherProduction:
				ImpactResult = RCIImpactResult.Multiplicative;
				if(Bar == RCIBarType.PublicOrder)
					ReturnValue = RCIRangeTypeData.GetRangeFor( BarValue ).GetData().EffectivenessMultiplier_Pos_Weak;
				else ReturnValue = 1;
				break;
			// The same lookup as SkirmisherProduction, on the Environmental bar.
			case RCIImpact.UnusableLandConversion:
				ImpactResult = RCIImpactResult.Multiplicative;
				if(Bar == RCIBarType.Environmental)
					ReturnValue = RCIRangeTypeData.GetRangeFor( BarValue ).GetData().EffectivenessMultiplier_Pos_Weak;
				else ReturnValue = 1;
				break;
			// A positive PublicOrder value gives 1. At zero or below, the range's weak multiplier
			// is used for a warlike Owner and the strong one for any other.
			case RCIImpact.GroundCombat:
				ImpactResult = RCIImpactResult.Multiplicative;
				if(Bar == RCIBarType.PublicOrder)
					if(BarValue > 0)
						ReturnValue = 1;
					else if (Owner.IsWarlikeRace)
						ReturnValue = RCIRangeTypeData.GetRangeFor( BarValue ).GetData().EffectivenessMultiplier_Pos_Weak;
					else
						ReturnValue = RCIRangeTypeData.GetRangeFor( BarValue ).GetData().EffectivenessMultiplier_Pos_Strong;
				else ReturnValue = 1;
				break;
			// Environmental scores 0 from 0 to 50, rises above 50 and falls below 0. So 100 gives
			// 1 and -25 gives -0.5.
			case RCIImpact.Compatibility:
				ImpactResult = RCIImpactResult.Additive;
				if(Bar == RCIBarType.Environmental){
					if(BarValue > 50)
						ReturnValue = (BarValue - 50f) / 50f;
					else if(BarValue < 0)
						ReturnValue = BarValue / 50f;
					else ReturnValue = 0;
				}
				else ReturnValue = 0;
				break;
			// Kind None and applies to any bar. The value steps up as the bar falls, so -50 gives
			// 1.4, 10 gives 1.1 and 25 or more gives 1. The -0 test behaves the same as 0.
			case RCIImpact.TechRaceSelfManagementPositive:
				ImpactResult = RCIImpactResult.None;
				if(BarValue < -100){ 
					ReturnValue = 2f;
				} else
				if(BarValue < -25){ 
					ReturnValue = 1.4f;
				} else
				if(BarValue < -0){ 
					ReturnValue = 1.2f;
				} else
				if(BarValue < 25){ 
					ReturnValue = 1.1f;
				}
				else ReturnValue = 1;
				break;
			// Steps down as the bar falls, mirroring the positive version. -50 gives 0.7 and 25 or
			// more gives 1.
			case RCIImpact.TechRaceSelfManagementNegative:
				ImpactResult = RCIImpactResult.None;
				if(BarValue < -100){ 
					ReturnValue = 0.5f;
				} else
				if(BarValue < -25){ 
					ReturnValue = 0.7f;
				} else
				if(BarValue < -0){ 
					ReturnValue = 0.8f;
				} else
				if(BarValue < 25){ 
					ReturnValue = 0.9f;
				}
				else ReturnValue = 1;
				break;
			// Reached only for an impact with no case above, and only when the disabling conduct
			// is off.
			default:
				throw new Exception("GetRCIImpact has no switch case defined for RCIImpact." + Impact.ToString() + "!");
			}
		}
		// Both paths, the conduct short-circuit and the switch, meet here.
		return ReturnValue;
	}
}
