using System;
using UnityEngine;

/* Instance of a Contract */
public partial class Contract
{
	#region Logic
	private void DoAttitudeForAndorStyleForeignAid( RaceType TargetRace,
		float Multiplier,
		bool DoForPredictionOnly )
	{
		// Aid to the client's own race has no attitude effect, so it returns before any shift.
		if ( ClientRace == TargetRace )
			return; //would be nothing

		//the client race always becomes happier with the assistance
		ClientRace.GetData().State.ShiftAttitude( TargetRace,
			AttitudeFactorType.HappyToAssist,
			5f * Multiplier,
			DoForPredictionOnly );

		//but the target race may or may not be happy
		switch ( TargetRace )
		{
			// Peltian and Skylaxian targets are grateful at 8x, the three races below resent it at
			// 5x, and every other race is mildly grateful at 2x.
			case RaceType.Peltian:
			case RaceType.Skylaxian:
				TargetRace.GetData().State.ShiftAttitude( ClientRace,
					AttitudeFactorType.GratefulForAssistance,
					8f * Multiplier,
					DoForPredictionOnly );
				break;
			case RaceType.Boarine:
			case RaceType.Burlust:
			case RaceType.Evuck:
				TargetRace.GetData().State.ShiftAttitude( ClientRace,
					AttitudeFactorType.ResentfulOfAssistance,
					5f * Multiplier,
					DoForPredictionOnly );
				break;
			default:
				TargetRace.GetData().State.ShiftAttitude( ClientRace,
					AttitudeFactorType.GratefulForAssistance,
					2f * Multiplier,
					DoForPredictionOnly );
				break;
		}
	}

	/// <summary>
	/// OneThirdAmount is the unit every factor is scaled from: x5 for a federation target, x3 for
	/// general loathing, x1 for the races that approve.
	/// </summary>
	private void DoInfluenceFromExtremeBrutality(RaceType TargetRace, int OneThirdAmount, bool DoPredictionOnly)
	{
		for (int i = 0; i < World.Instance.Races.Count; i++) //base amount of influence is shifted with everyone depending on how much they hate brutality
		{                                                   //then we go back and do extra logic depending on their attitude if we're in a federation together
			RaceState state = World.Instance.Races[i];
			// The target race always gets the loathing shift, alive or not, while other races are
			// skipped unless alive and spacefaring.
			if (TargetRace == state.TypeData.Type)
			{
				if ( state.CurrentAlliance == AllianceType.Federation )
					state.ShiftInfluence( InfluenceFactorType.BetrayalFromWithinFederation_AttackingUs, OneThirdAmount * 5, DoPredictionOnly ); //if we've just hit a fellow federation member with the horrible hidden laser of doom,
																																				//then that conconstitutes extremely hostile betrayal from within the fed
				state.ShiftInfluence( InfluenceFactorType.LoathingFromExtremeBrutality, OneThirdAmount * 3, DoPredictionOnly ); //and they hate that we did this, too
			}
			else
			{
				if ( !state.GetIsStillAlive( true ) || !state.IsSpacefaring ) continue;
				switch ( state.TypeData.Type )
				{
					case RaceType.Acutian:
					case RaceType.Burlust:
					case RaceType.Thoraxian:
						state.ShiftInfluence( InfluenceFactorType.MistrustDespiteExtremeBrutality, OneThirdAmount, DoPredictionOnly ); //these races see your brutality.  you're part of the totally ruthless club now.  welcome
						break;
					default:
						state.ShiftInfluence( InfluenceFactorType.LoathingFromExtremeBrutality, OneThirdAmount * 3, DoPredictionOnly ); //standard hate of brutality for everyone else
						break;
				}

				// Bystander federation members add betrayal only when the target is also in the
				// federation.
				if ( state.CurrentAlliance == AllianceType.Federation &&
					TargetRace.GetData().State.CurrentAlliance == AllianceType.Federation ) //if we're killing another race, and YOU'RE ALSO IN A FED, extra downvote from within it because the FED SHOULDN'T HATE EACH OTHER
					state.ShiftInfluence( InfluenceFactorType.BetrayalFromWithinFederation_AttackingUs, OneThirdAmount * 3, DoPredictionOnly );
			}
		}
	}

	/// <summary>
	/// Same shape as DoInfluenceFromExtremeBrutality, with Peltians reacting out of fear and
	/// Thoraxians falling into the default branch.
	/// </summary>
	private void DoInfluenceFromHorribleDecisions( RaceType TargetRace,
		int OneThirdAmount,
		bool DoPredictionOnly )
	{
		for ( int i=0; i<World.Instance.Races.Count; i++ ) //base amount of influence is shifted with everyone depending on how much they hate brutality
		{                                   //then we go back and do extra logic depending on their attitude if we're in a federation together
			RaceState state = World.Instance.Races[i];
			if ( TargetRace == state.TypeData.Type )
			{
				if ( state.CurrentAlliance == AllianceType.Federation )
					state.ShiftInfluence( InfluenceFactorType.BetrayalFromWithinFederation_HostileActsAgainstUs,
						OneThirdAmount * 5,
						DoPredictionOnly ); //if we've just hit a fellow federation member with the horrible hidden laser of doom,
											//then that conconstitutes extremely hostile betrayal from within the fed
				state.ShiftInfluence( InfluenceFactorType.HorribleBeing_Negative,
					OneThirdAmount * 3,
					DoPredictionOnly ); //and they hate that we did this, too
			}
			else
			{
				if ( !state.GetIsStillAlive( true ) || !state.IsSpacefaring ) continue;
				switch ( state.TypeData.Type )
				{
					case RaceType.Acutian:
					case RaceType.Burlust:
						state.ShiftInfluence( InfluenceFactorType.HorribleBeing_PositiveLikesIt,
							OneThirdAmount,
							DoPredictionOnly ); //these races see your brutality.  you're part of the totally ruthless club now.  welcome
						break;
					case RaceType.Peltian:
						state.ShiftInfluence( InfluenceFactorType.HorribleBeing_PositiveScaredOf,
							OneThirdAmount,
							DoPredictionOnly );
						break;
					default:
						state.ShiftInfluence( InfluenceFactorType.HorribleBeing_Negative,
							OneThirdAmount * 3,
							DoPredictionOnly ); //standard hate for everyone else
						break;
				}
				
				if ( state.CurrentAlliance == AllianceType.Federation &&
					TargetRace.GetData().State.CurrentAlliance == AllianceType.Federation ) //if we're killing another race, and YOU'RE ALSO IN A FED, extra downvote from within it because the FED SHOULDN'T HATE EACH OTHER
					state.ShiftInfluence( InfluenceFactorType.BetrayalFromWithinFederation_HostileActsAgainstUs,
						OneThirdAmount * 3,
						DoPredictionOnly );
			}
		}
	}

	private void DoInfluenceFromThieving( RaceType TargetRace,
		float OneThirdAmount,
		bool SkipAnythingForTargetRace,
		bool DoPredictionOnly )
	{
		for ( int i=0; i<World.Instance.Races.Count; i++ ) //base amount of influence is shifted with everyone depending on how much they hate thievery
		{                                   //then we go back and do extra logic depending on their attitude if we're in a federation together
			RaceState state = World.Instance.Races[i];
			if ( TargetRace == state.TypeData.Type )
			{
				// Lets a caller spare the target race while still applying the reaction of all
				// other races.
				if ( SkipAnythingForTargetRace ) continue;

				if ( state.CurrentAlliance == AllianceType.Federation )
					state.ShiftInfluence( InfluenceFactorType.BetrayalFromWithinFederation_HostileActsAgainstUs,
						OneThirdAmount * 10,
						DoPredictionOnly ); //stealing from a fellow federation member is a betrayal from within the fed

				state.ShiftInfluence( InfluenceFactorType.Thief,
					OneThirdAmount * 6,
					DoPredictionOnly ); //and they hate that we did this, too
			}
			else
			{
				if ( !state.GetIsStillAlive( true ) || !state.IsSpacefaring ) continue;
				// Races fighting the target, or being fought by it, are skipped entirely,
				// including the federation betrayal below.
				if ( state.GetIsAttacking( TargetRace.GetData().State )
					|| TargetRace.GetData().State.GetIsAttacking( state ) )
					continue; //they don't care about the thievery because it's enabling them in a fight of some kind

				switch (state.TypeData.Type)
				{
					case RaceType.Acutian:
					case RaceType.Burlust:
					case RaceType.Thoraxian:
						// These races only react when they share an alliance state with the
						// target; otherwise they add nothing before the federation check.
						if ( state.CurrentAlliance == TargetRace.GetData().State.CurrentAlliance ) //this being an if check rather than an else check was deliberate.  it is by design that the acutia will get more mad if you steal from their *friend*, than from their *enemy*
							state.ShiftInfluence( InfluenceFactorType.Thief,
								OneThirdAmount * 2,
								DoPredictionOnly );
						break;
					default:
						state.ShiftInfluence( InfluenceFactorType.Thief,
							OneThirdAmount * 3,
							DoPredictionOnly ); //standard hate for everyone else
						break;
				}

				if ( state.CurrentAlliance == AllianceType.Federation &&
					TargetRace.GetData().State.CurrentAlliance == AllianceType.Federation ) //if we're stealing from another race, and YOU'RE ALSO IN A FED, extra downvote from within it because the FED SHOULDN'T HATE EACH OTHER
					state.ShiftInfluence( InfluenceFactorType.BetrayalFromWithinFederation_HostileActsAgainstUs,
						OneThirdAmount * 3,
						DoPredictionOnly );
			}
		}
	}

	private bool Helper_DoRelationsDispatchStep(int Days, bool DoPredictionOnly)
	{
		if ( RelatedFirstRace == RaceType.None ) return false; //no data yet

		// In prediction mode the amount is the whole 20-day period (Days*6); in live mode it is
		// one twentieth of that per tick. Example: Days=20 gives 120 predicted, 6 per live step.
		float relationsShiftAmount = Days * 6f / ( DoPredictionOnly ? 1 : 20 ); //period is 20.  It does that many times more in the full period than a single day

		float actualShiftAmount = Helper_RelationsDispatch_SingleSide( DoPredictionOnly,
			relationsShiftAmount,
			ParentNode.Owner.Type,
			RelatedFirstRace );
		// Only positive shifts are tallied into the running dispatch total, so a zero or negative
		// return leaves the total untouched.
		if ( !DoPredictionOnly && actualShiftAmount > 0f )
			DispatchAttitudeShiftFromClientToRelated += actualShiftAmount;
		bool hasWorkBeenDone = actualShiftAmount != 0f;

		bool isPositive;
		if ( TypeData.Type == ContractType.AttitudeDispatch_Increase )
			isPositive = true;
		else
			isPositive = false;

		if ( DoPredictionOnly )
			AddConsequence( ConsequenceType.AttitudeChangePerMonth,
				DoPredictionOnly,
				(isPositive ? "+" : "-") + actualShiftAmount.ToString( "#,##0.##" ),
				//one of these will be the client, who's happy about it, and one of them will be the target race
				ParentNode.Owner.ColorHex + ParentNode.Owner.Name,
				RelatedFirstRace.GetData().ColorHex + RelatedFirstRace.GetData().NamePlural );

		// The same amount is applied in the other direction, related race toward client, so both
		// sides move each step.
		actualShiftAmount = Helper_RelationsDispatch_SingleSide( DoPredictionOnly,
			relationsShiftAmount,
			RelatedFirstRace,
			ParentNode.Owner.Type );
		if ( !DoPredictionOnly && actualShiftAmount > 0f )
			DispatchAttitudeShiftFromRelatedToClient += actualShiftAmount;
		// Work counts as done if either direction moved, so the step reports true when only one
		// side changed.
		if ( !hasWorkBeenDone ) hasWorkBeenDone = actualShiftAmount != 0f;

		if ( DoPredictionOnly )
			AddConsequence( ConsequenceType.AttitudeChangePerMonth,
				DoPredictionOnly,
				(isPositive ? "+" : "-") + actualShiftAmount.ToString( "#,##0.##" ),
				//one of these will be the client, who's happy about it, and one of them will be the target race
				RelatedFirstRace.GetData().ColorHex + RelatedFirstRace.GetData().Name,
				ParentNode.Owner.ColorHex + ParentNode.Owner.NamePlural );

		return hasWorkBeenDone;
	}

	private float Helper_RelationsDispatch_SingleSide(bool DoPredictionOnly, float relationsShiftAmount, RaceType firstRace, RaceType secondRace)
	{
		float actualShiftAmount = relationsShiftAmount;
		AttitudeFactorType attitudeFactor;
		if ( TypeData.Type == ContractType.AttitudeDispatch_Increase )
			attitudeFactor = AttitudeFactorType.PersuasionFromPlayerPositive;
		else
			attitudeFactor = AttitudeFactorType.PersuasionFromPlayerNegative;

		// The attitude is only really shifted outside prediction; a prediction returns the
		// requested amount unchanged so the preview shows the full figure.
		if ( actualShiftAmount > 0 && !DoPredictionOnly )
			actualShiftAmount = firstRace.GetData().State.ShiftAttitude( secondRace, attitudeFactor, actualShiftAmount, DoPredictionOnly );
		return actualShiftAmount;
	}

	private bool Helper_DoRCIDispatchStep(int Days, bool IsPositive, bool DoPredictionOnly)
	{
		// Scales so a full 20-day dispatch shifts the RCI value by 10. Example: Days=4 gives 2.
		float mult = Days / 20f * 10f; //since it's a 20 day dispatch
		if ( !IsPositive ) mult = -mult; //flip the sign if it's a negative form of this dispatch

		float gained = ParentNode.ShiftRCIValue( TypeData.RelatedRCIType, mult, DoPredictionOnly );

		// An RCI shift of zero ends the step early, so no other race loses influence for a
		// dispatch that did nothing.
		if ( gained == 0 ) return false; //didn't do any work this dispatch

		if ( !DoPredictionOnly )
			DispatchRCIGained += gained; //just so we can track how much this one dispatch has been increased by

		World.Instance.DoForRacesMeeting( null, delegate( RaceState race )
			{
				if ( !race.GetIsStillAlive(true) ) return;
				if ( race.TypeData.Type == ParentNode.Owner.Type ) return; //no need to hurt their own opinion

				float attitude = race.GetAttitude( ParentNode.Owner.Type );
		
				if ( IsPositive ) //they gain reputation
				{
					// Positive dispatches only cost influence with races whose attitude toward the
					// owner is -25 or lower; the rate grows at -50 and -75. Example: attitude -80
					// over 20 days loses (0.001+0.005+0.005)*20 = 0.22, or 0.242 with the tech.
					if ( attitude > -25 )
						return; //nothing happens if their opinion isn't bad enough

					float mult2 = 0.001f;
					if ( attitude <= -50 ) mult2 += 0.005f;
					if ( attitude <= -75 ) mult2 += 0.005f;

					float influenceToLose = mult2 * (float)Days;
					if ( World.Instance.PlayerTechs[TechType.Exp2_Hydral_Moxie] )
					{
						influenceToLose *= 1.1f;
					}
					InfluenceFactorType factorType = InfluenceFactorType.RCIDispatchesForTheEnemy;

					float gained2 = race.ShiftInfluence( factorType,
						influenceToLose,
						DoPredictionOnly );
					if ( !DoPredictionOnly )
					{
						DispatchInfluenceLostWithOtherRaces[race.TypeData.Type] += gained2;
						// Only the factor of the latest race handled is kept, so all entries in
						// the per-race tally share one factor label.
						DispatchInfluenceLostWithOtherRacesFactor = factorType;
					}
				}
				else //they lose reputation
				{
					// Mirror of the positive case: only races with attitude 25 or higher object,
					// with the same steps at 50 and 75.
					if ( attitude < 25 )
						return; //nothing happens if their opinion isn't good enough

					float mult2 = 0.001f;
					if ( attitude >= 50 ) mult2 += 0.005f;
					if ( attitude >= 75 ) mult2 += 0.005f;

					float influenceToLose = mult2 * (float)Days;
					if ( World.Instance.PlayerTechs[TechType.Exp2_Hydral_Moxie] )
					{
						influenceToLose *= 1.1f;
					}
					InfluenceFactorType factorType = InfluenceFactorType.RCIDispatchesAgainstMyFriends;

					float gained2 = race.ShiftInfluence( factorType,
						influenceToLose,
						DoPredictionOnly );
					if ( !DoPredictionOnly )
					{
						DispatchInfluenceLostWithOtherRaces[race.TypeData.Type] += gained2;
						DispatchInfluenceLostWithOtherRacesFactor = factorType;
					}
				}
			} );

		return true;
	}
	#endregion

	#region Views and queries
	public float GetDispatchMonthsElapsedDuringThisSpecificContract()
	{
		return DispatchMonthsElapsed - DispatchMonthsAlreadyElapsedAtBeginningOfDispatch;
	}
	public void GetPossibleRangeOfCreditCost( int InfluenceRequired, out int minCost, out int maxCost )
	{
		// Both outputs stay -1 when the contract needs no race selection or no race is valid;
		// callers treat -1 as no range.
		minCost = -1;
		maxCost = -1;
		if ( TypeData.RequiresFirstRaceSelection )
		{
			// RelatedFirstRace and RelatedSecondRace are overwritten while each pairing is priced
			// and restored after the loop, because GetCreditCost reads them from the instance.
			RaceType oldFirstTarget = RelatedFirstRace;
			for ( RaceType firstRace = RaceType.Acutian; firstRace < RaceType.Length; firstRace++)
			{
				// A non-empty list from the display check means the race is not valid for
				// selection, so it is skipped.
				if ( TypeData.GetIsFirstRaceSelectionValidForDisplay( ParentNode,
					firstRace.GetData(),
					InfluenceRequired ).Count > 0 )
					continue;
				RelatedFirstRace = firstRace;
				if ( TypeData.RequiresSecondRaceSelection )
				{
					RaceType oldSecondTarget = RelatedSecondRace;
					for ( RaceType secondRace = RaceType.Acutian; secondRace < RaceType.Length; secondRace++ )
					{
						if ( !TypeData.GetIsSecondRaceSelectionValidForDisplay( ParentNode,
							secondRace.GetData(),
							RelatedFirstRace.GetData() ) )
							continue;
						RelatedSecondRace = secondRace;
						
						int creditCost = GetCreditCost();
						// -1 marks "not yet set", so the first cost found always fills both
						// bounds.
						if ( minCost == -1 || minCost > creditCost ) minCost = creditCost;
						if ( maxCost == -1 || maxCost < creditCost ) maxCost = creditCost;
					}
					RelatedSecondRace = oldSecondTarget;
				}
				else
				{
					int creditCost = GetCreditCost();
					if ( minCost == -1 || minCost > creditCost ) minCost = creditCost;
					if ( maxCost == -1 || maxCost < creditCost ) maxCost = creditCost;
				}
			}
			RelatedFirstRace = oldFirstTarget;
		}
	}


	private void Helper_CheckForHiveQueenOrEvuckCouncilReaction( bool DoPredictionOnly )
	{
		if ( ParentNode.HiveQueen != null )
			switch (ParentNode.HiveQueenMood)
			{
				case ThoraxianHiveQueenMood.Cooperative:
				case ThoraxianHiveQueenMood.Contemplative:
					ParentNode.Owner.State.ShiftInfluence( InfluenceFactorType.GoodAdvisor,
						1,
						DoPredictionOnly );
					break;
				default:
					ParentNode.Owner.State.ShiftInfluence( InfluenceFactorType.PoliticalMeddler,
						2,
						DoPredictionOnly );
					break;
			}
		else if ( ParentNode.Owner.Type == RaceType.Evuck )
		{
			// Influence of zero or less on the Evuck state counts as Evucks being outside, which
			// draws the meddler penalty instead of the advisor bonus.
			bool anyEvucksOutside = RaceType.Evuck.GetData().State.Influence <= 0;
			if ( anyEvucksOutside )
				ParentNode.Owner.State.ShiftInfluence( InfluenceFactorType.PoliticalMeddler,
					2,
					DoPredictionOnly );
			else
				ParentNode.Owner.State.ShiftInfluence( InfluenceFactorType.GoodAdvisor,
					1,
					DoPredictionOnly );
		}
	}

	public bool GetIsNonCombatMission()
	{
		if ( TypeData.IsNonCombatMission ) return true;
		// A contract that is non-combat only without defenders turns into a combat mission as soon
		// as an AI-side armada is present.
		if ( TypeData.IsNonCombatMissionIfNoDefenders && GetFirstAISideArmada() == null ) return true;
		return false;
	}

	public void DoContractsWindowMouseover()
	{
		//no-op for base version
	}
	public string GetPrimaryDescription()
	{
		string retVal;
		
		//basic construction
		string client = ClientRace == RaceType.None
			? ""
			: ClientRace.GetData().Name;
		string relatedParameter;
		switch ( TypeData.BaseType )
		{
			case ContractType.Skylaxian_ConvinceOtherRaceToJoinFederation:
			case ContractType.Skylaxian_CreateFederationWithOtherRace:
			{
				if ( RelatedFirstRace != RaceType.None )
					relatedParameter = RelatedFirstRace.GetData().NamePlural;
				else
					relatedParameter = Language.Current.GetValue( "OtherRace" );
				break;
			}
			default:
				relatedParameter = client;
				break;
		}
		retVal = string.Format( TypeData.Name, relatedParameter );
		
		return retVal;
	}

	public string GetPrimaryDescription_CreditSegment()
	{
		string retVal = "";

		int influenceCost = GetInfluenceRequired( ClientRace );

		//do we hit the race-specific influence gate?
		if ( influenceCost > -10000 ) //contract has an influence requirement
		    if ( influenceCost > ParentNode.Owner.State.Influence ) //shortfall
            	retVal += string.Format( Language.Current.GetValue("ContractPrimaryDescription_InfluenceRequired"), influenceCost );

		//for contracts tagged as Junior, and for Civilian Government Hydrals, we're going to be writing voting proxies instead of credits
		if ( TypeData.Category != ContractCategory.Normal
			&& ParentNode.Owner.Type == RaceType.Peltian ) //junior
		{
			// The cost is negated so that positive means proxies gained; the same sign rule
			// applies to leverage below.
			int votingProxies = -GetCostInVotingProxies();

			if ( votingProxies > 0 ) //outright gaining proxies
			{
				if ( retVal.Length > 0 ) retVal += " ";
				retVal += string.Format( Language.Current.GetValue("ContractPrimaryDescription_ProxyGain"), votingProxies);
			}
			else if ( votingProxies < 0 ) //have to pay proxies
			{
				if ( retVal.Length > 0 ) retVal += " ";
				retVal += string.Format( Language.Current.GetValue("ContractPrimaryDescription_ProxyCost"), -votingProxies);
			}
		}
		else if ( TypeData.Category != ContractCategory.Normal
			&& ParentNode.Owner.Type == RaceType.Burlust ) //junior
		{
			int leverage = -GetCostInLeverage();

			if ( leverage > 0 ) //outright gaining leverage
			{
				if ( retVal.Length > 0 ) retVal += " ";
				retVal += string.Format( Language.Current.GetValue("ContractPrimaryDescription_LeverageGain"), leverage );
			}
			else if ( leverage < 0 ) //have to pay leverage
			{
				if ( retVal.Length > 0 ) retVal += " ";
				retVal += string.Format( Language.Current.GetValue("ContractPrimaryDescription_LeverageCost"), -leverage );
			}
		}
		else //standard case: credits
		{
			int credits = GetCreditRewardAfterCommission() - GetCreditCost();

			if ( credits > 0 ) //outright gaining credits
			{
				if ( retVal.Length > 0 ) retVal += " ";
				retVal += string.Format( Language.Current.GetValue("ContractPrimaryDescription_CreditGain"), credits );
			}
			else if ( credits < 0 ) //have to pay credits
			{
				if ( retVal.Length > 0 ) retVal += " ";
				bool handled = false;
				int minCreditCost, maxCreditCost;
				GetPossibleRangeOfCreditCost( GetInfluenceRequired( ClientRace ), out minCreditCost, out maxCreditCost );
				// When a range of cost across race choices exists it replaces the single cost;
				// otherwise the net shortfall is shown.
				if ( minCreditCost != -1 && maxCreditCost != -1 )
				{
					handled = true;
					if ( minCreditCost != maxCreditCost )
						retVal += string.Format( Language.Current.GetValue("ContractVariableCreditCost"), minCreditCost.ToString( "#,##0" ), maxCreditCost.ToString( "#,##0" ) );
					else
						retVal += string.Format( Language.Current.GetValue("ContractPrimaryDescription_CreditCost"), minCreditCost.ToString( "#,##0" ) );
				}
				if ( !handled )
					retVal += string.Format( Language.Current.GetValue("ContractPrimaryDescription_CreditCost"), (-credits).ToString( "#,##0" ) );
			}
			else if (TypeData.GainCreditFriendlyStyle > 0 || TypeData.GainCreditHostileStyle > 0) //ship kill dependent
			{
				if ( retVal.Length > 0 ) retVal += " ";
				retVal += Language.Current.GetValue( "ContractPrimaryDescription_CreditGainByShipKills" );
			}
			else if ( TypeData.IsDispatch && TypeData.Dispatch_CreditMaxToGainPerDay > 0 ) //dispatch gaining credits
			{
				if ( retVal.Length > 0 ) retVal += " ";
				// Per-day figures are multiplied by 20 to show the amount for a 20-day dispatch.
				retVal += string.Format( Language.Current.GetValue("ContractPrimaryDescription_CreditGainByMonthsDispatched"),
					(GetEffectiveDispatchCreditsMinToGainPerDay() * 20).ToString("0"),
					(GetEffectiveDispatchCreditsMaxToGainPerDay() * 20).ToString("0") );
			}
			else if ( TypeData.IsDispatch && TypeData.Dispatch_CreditMaxToGainPerDay < 0 ) //dispatch costing credits
			{
				if ( retVal.Length > 0 ) retVal += " ";
				retVal += string.Format( Language.Current.GetValue("ContractPrimaryDescription_CreditSpendByMonthsDispatched"),
					(-GetEffectiveDispatchCreditsMinToGainPerDay() * 20).ToString("0"),
					(-GetEffectiveDispatchCreditsMaxToGainPerDay() * 20).ToString("0") );
			}
		}

		return retVal;
	}

	public float GetDispatchBombingEffect()
	{
		float multiplier = 6;

		multiplier *= GetDefenderMultiplierForDispatchBombingEffect();

		return multiplier;
	}
	private float GetDefenderMultiplierForDispatchBombingEffect()
	{
		float defenders = ParentNode.GetTotalBaseDefensiveArmadaPower();
		// Six or more defensive power hits the cap of 95% reduction. Example: power 3 gives 0.5,
		// power 10 gives 0.05.
		float retVal = 1f - Math.Min( defenders / 6f, 0.95f ); //more defenders reduce the effect, capped at a 95% reduction

		if ( ParentNode.Owner.State.IsObscuraInvadedRace )
			retVal *= 0.05f; //a further 95% reduction for obscura-invaded races

		return retVal;
	}
	private float GetDefenderMultiplierForDispatchCredit()
	{
		float defenders = ParentNode.GetTotalBaseDefensiveArmadaPower();
		// Credit grows by 1% per point of defender power. Example: power 50 gives 1.5, or 6 for an
		// obscura-invaded race.
		float retVal = 1f + (defenders / 100);

		if ( ParentNode.Owner.State.IsObscuraInvadedRace )
			retVal *= 4f; //four times as much for obscura-invaded races

		return retVal;
	}
	public float GetEffectiveDispatchCreditsMinToGainPerDay()
	{
		float coreAmount = TypeData.Dispatch_CreditMinToGainPerDay;

		if ( TypeData.DispatchCreditMagnitudeIncreasesWithDefenderBasePower )
			coreAmount *= GetDefenderMultiplierForDispatchCredit();

		// The tech bonus only raises gains; negative per-day values, which are costs, are not
		// scaled.
		if ( coreAmount > 0 && World.Instance.PlayerTechs[TechType.Exp2_Hydral_ContractNegotiation] )
			coreAmount *= 1.1f;

		return coreAmount;
	}
	public float GetEffectiveDispatchCreditsMaxToGainPerDay()
	{
		float coreAmount = TypeData.Dispatch_CreditMaxToGainPerDay;

		if ( TypeData.DispatchCreditMagnitudeIncreasesWithDefenderBasePower )
			coreAmount *= GetDefenderMultiplierForDispatchCredit();

		if ( coreAmount > 0 && World.Instance.PlayerTechs[TechType.Exp2_Hydral_ContractNegotiation] )
			coreAmount *= 1.1f;

		return coreAmount;
	}

	public string GetSecondaryDescription()
	{
		ZenmevelCharacterBuffer retString = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
		try
		{
			if ( TypeData.RequiresOutsourcingType != MetaMapNodeType.None && !TypeData.IsDispatch ) //try to keep the text from becoming awful due to double dispatches and such
				retString.Add( "\n" ).Add( string.Format( Language.Current.GetValue("ContractOutsourcingLine"),
					TypeData.RequiresOutsourcingType.GetData().NonRaceSpecificName,
					TypeData.GetEffectiveOutSourcingMonths() ) );
			if ( TypeData.RequiresRace.Count > 0 && TypeData.RequiresRace[0] == RaceType.Acutian ) //OFFER ME BUSINESS
			{
				retString.Add( "\n" ).Add( Language.Current.GetValue( "ContractIndustryHeader" ) );
				bool first = true;
				for ( AcutianIndustryType industry = AcutianIndustryType.Transportation; industry < AcutianIndustryType.Length; industry++ )
				{
					if ( TypeData.AcutianBaseCreditCosts[industry] <= 0 )
						continue;
					if ( first )
						first = false;
					else
						retString.Add( ", " );
					
					//Translation cache: AcutianIndustryType_
					retString.Add( string.Format( Language.Current.GetValue("ContractIndustryLine"), Language.Current.GetValue("AcutianIndustryType_"+industry), TypeData.AcutianBaseCreditCosts[industry].ToString("#,##0") ) );
				}
			}

			if ( retString.GetLength() > 0 )
				retString.Add("\n");
			//this is a multistep process
			FinalizeEntries();

			if ( TypeData.IsEternalDispatch )
				retString.Add( "\n[#999999]" ).Add( Language.Current.GetValue( "EternalDispatchPredictionPrefix" ) );
			for ( int i = 0; i < LastCompletionLogicCall_Consequences.Count; i++ )
      			retString.Add( "\n[#999999]" ).Add( (i + 1).ToString() ).Add( ".[#ffffff] " ).Add( LastCompletionLogicCall_Consequences[i].GetPredictionString() );
			
            return retString.ToString();
        }
		finally
		{
			// The temporary buffer is released even if building the text throws, so the shared
			// buffer is not left held.
			ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
		}
	}
	#endregion

	#region Costs and rewards
	public int GetInfluenceRequired(RaceType ForRace)
	{
		int amount = TypeData.BaseRequiresInfluence;

		if ( ForRace != RaceType.None )
			switch ( TypeData.Type )
			{
				case ContractType.LearnTechnologyFromRace:
					amount = ForRace.GetData().InfluenceRequiredToLearnTechnologyFrom;
					break;
				case ContractType.CooperativeSpaceOutpostDevelopment:
					if ( ForRace.GetData().State.InfluenceFactors[InfluenceFactorType.CapturedOurOutposts] > 0 )
                        amount += Mathf.CeilToInt( ForRace.GetData().State.InfluenceFactors[InfluenceFactorType.CapturedOurOutposts] );
                    break;
			}
		
		if ( TypeData.IsDirectPlayerAction )
		{
			//add extra influence required based on the races already in the federation
			for ( int i=0; i<World.Instance.Races.Count; i++ )
			{
				if ( World.Instance.Races[i].CurrentAlliance == AllianceType.Federation ) //has joined the federation
					amount += ClientRace.GetData().InfluenceAdjustmentsToJoiningFedBasedOnOtherRacesInFed[ (int)(World.Instance.Races[i].TypeData.Type) ];
			}
		}

		// The category minimum acts as a floor; -1000000 makes it never win when the contract
		// ignores it.
		int categoryRequired = TypeData.IgnoresCategoryRequiredInfluence ? -1000000 : ParentNode.Owner.State.GetInfluenceRequiredToDoContractsOf(TypeData.Category);
		if ( categoryRequired > amount )
			amount = categoryRequired;

		return amount;
	}
	
	public int GetCreditCost()
    {
	    return GetCreditCost( null );
    }
	
	public int GetCreditCost(ZenmevelCharacterBuffer LogTarget)
	{
		return TypeData.GetCreditCost( ParentNode, RelatedFirstRace, RelatedSecondRace, RelatedNodeID, RelatedAndorParty, RelatedTechType, LogTarget );
	}

	public int GetCostInVotingProxies()
	{
		return TypeData.GetCostInVotingProxies( ParentNode, ClientRace, RaceToAnger );
	}

	public int GetCostInLeverage()
	{
		return TypeData.GetCostInLeverage( ParentNode, ClientRace, RaceToAnger );
	}
	
	public int GetCreditRewardAfterCommission()
	{
		float actualValue = CreditReward;
		return Mathf.RoundToInt( actualValue );
	}
	
	public static Consequence AddConsequence( ConsequenceType Type, bool IsOnlyForPrediction, params string[] FormatParameters )
	{
		Consequence generatedConsequence = Helper_AddConsequence_AddToList( Type, FormatParameters, LastCompletionLogicCall_Consequences, IsOnlyForPrediction );

		//mid-combat
		if ( World.Instance.CurrentCombat != null && !IsOnlyForPrediction ) //should never be added to predictions
			Helper_AddConsequence_AddToList( Type, FormatParameters, World.Instance.CurrentCombat.MidCombatConsequences, false );
		
		return generatedConsequence;
	}
	#endregion
}
