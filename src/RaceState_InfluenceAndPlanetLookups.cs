/*
 * Computes and applies changes to a race's influence factors, and provides per-race queries over
 * the world's planets, outposts, fleets and actions. ShiftInfluence is the central path: it
 * filters out races that cannot change, normalises and scales the amount through
 * ScaleInfluenceShiftAccordingToCircumstances, and spreads side effects to other races and owned
 * planets. It then clamps the factor, logs through LogInfluenceConsequence, and writes only when
 * not predicting. The Influence property sums the factors read back by the logging. The planet and
 * outpost helpers all filter World.Instance node lists by owner, and the two random pickers share
 * the workingNodes buffer.
 */
using System;
using UnityEngine;

public partial class RaceState
{
	#region Influence factor handling
	/// <summary>
	/// This may, in many cases, return a value that would normally only occur for a prediction
	/// </summary>
	public float ShiftInfluence( InfluenceFactorType Factor, float Amount, bool DoPredictionOnly, bool ShowTextAsIfWasNotPrediction = false )
	{
		// Races that cannot have influence change report 0 and record nothing, including in
		// prediction mode.
		if ( this.TypeData.Type == RaceType.None )
			return 0;
		if ( !this.GetIsStillAlive( true ) )
			return 0;
		if ( World.Instance.EnabledConducts.Contains( ConductType.ObserverMode ) )
			return 0;
		if ( this.IsBetrayalControlledRace || IsObscuraInvadedRace )
			return 0;

		// A gain is refused outright once influence is too low; the consequence still records the
		// blocked attempt, so predictions can show why nothing changed.
		if ( !Factor.GetData().IsNegative && this.GetIsInfluenceSoLowCannotBeIncreased() )
		{
			Contract.AddConsequence( ConsequenceType.UnableToImproveInfluence, DoPredictionOnly, this.TypeData.ColorHex + this.TypeData.NamePlural, MIN_INFLUENCE_BELOW_WHICH_NEVER_INCREASES.ToString( "#,##0" ) );
			return 0;
		}

		// Difficulty scaling happens before the cheat case and before the sign is dropped, so it
		// affects every later use of Amount.
		if ( Factor.GetData().IsNegative && Factor.GetData().IsMultipliedByDifficulty )
			Amount *= World.Instance.DifficultyStrategic.MultiplierOfNegativeInfluenceGains;
		
		//fixed ones
		switch ( Factor )
		{
			// The cheat factor is written directly, even when predicting, and skips clamping,
			// logging and ripple effects; the caller always gets 0 back.
			case InfluenceFactorType.Cheat_Positive:
				this.InfluenceFactors[Factor] += Amount;
				return 0;
		}

		//influence factors of ours I can change on the fly
		if ( Factor.GetData().AllowsSwappingToHelpedUsDespiteOurBeingInAHostileAlliance )
		{
			// In any alliance other than these four, the gain is credited to the
			// HelpedUsDespiteOurBeingInAHostileAlliance bucket instead of the requested factor,
			// and all later steps use that bucket.
			switch ( this.CurrentAlliance )
			{
				case AllianceType.None:
				case AllianceType.Federation:
				case AllianceType.TheBetrayed:
				case AllianceType.SmugglerEmpire:
					//fine
					break;
				default:
					//we use a different enum if we're banned from getting negative influence as well as positive
					Factor = InfluenceFactorType.HelpedUsDespiteOurBeingInAHostileAlliance;
					break;
			}
		}

		// A None factor is only logged; processing continues with it.
		if ( Factor == InfluenceFactorType.None )
			ZenmevelDebugging.ZenmevelDebugLog( "Error! ShiftInfluence called with Factor of None" );
		if ( World.Instance.DifficultyStrategic.Difficulty == StrategicDifficultyType.Easy && Factor.GetData().IsDisabledOnEasyMode )
			return 0;
		// From here Amount is a magnitude only; whether it adds or subtracts is decided by the
		// factor's IsNegative flag, so a negative Amount behaves the same as its positive value.
		if ( Amount == 0 ) return 0;
		if ( Amount < 0 ) Amount = -Amount;
		// Scaling can return 0 (for example when an alliance blocks gains), and that ends the call
		// before any side effect.
		Amount = ScaleInfluenceShiftAccordingToCircumstances( Factor.GetData().IsNegative, Amount );
		if ( Amount == 0 ) return 0;
		
		// The ripple and anti-federation effects below use Amount before the combat halving
		// further down, so only this race's own factor gets the halved value.
		if ( Factor.GetData().IsNegative )
		{	//calculate ripple effects due to other races
			if ( Factor.GetData().AllowsEnemyOfMyEnemy )
				World.Instance.DoForRacesMeeting( null, delegate( RaceState Race )
				                                 {
					if ( Race == this )
						return;
					// Only races that dislike us take part; their dislike is accumulated and paid
					// out in whole steps. Example: Amount 10 and attitude -50 add 5; once the
					// total reaches 10 (5 for Evuck or Burlust), one step is removed and that race
					// gets an EnemyOfMyEnemy shift of 0.5.
					float attitude = Race.GetAttitude( this.TypeData.Type );
					if ( attitude >= 0 )
						return;
					float originalLossCount = Race.InfluenceLostWithRacesIDislike;
					Race.InfluenceLostWithRacesIDislike += Amount * -attitude / 100f;
					float maxLoss = 10;
					int maxLosses = 1;
					if ( Race.TypeData.Type == RaceType.Evuck || Race.TypeData.Type == RaceType.Burlust )
					{
						maxLoss = 5;
						maxLosses = 2;
					}
					int losesSoFar = 0;
					// At most maxLosses steps fire per call, so any larger leftover carries over
					// to later calls.
					while ( Race.InfluenceLostWithRacesIDislike >= maxLoss && losesSoFar < maxLosses )
					{
						Race.InfluenceLostWithRacesIDislike -= maxLoss;
						// This is a recursive ShiftInfluence on the other race with the same
						// prediction flag, so its own ripples can fire too.
						Race.ShiftInfluence( InfluenceFactorType.EnemyOfMyEnemy, 0.5f, DoPredictionOnly );
						losesSoFar++;
					}
					// Predictions must not change the accumulator, so it is restored after the
					// simulated payouts.
					if ( DoPredictionOnly )
						Race.InfluenceLostWithRacesIDislike = originalLossCount;
				} );
			if ( Factor.GetData().AllowsHarmingMyFriends )
				World.Instance.DoForRacesMeeting( null, delegate( RaceState Race )
				{
					if ( Race == this )
						return;
					float attitude = Race.GetAttitude( this.TypeData.Type );
					if ( attitude <= 0 )
						return;
					float originalLossCount = Race.InfluenceLostWithRacesILike;
					// Mirrors the block above for races that like us. Example: Amount 40 and
					// attitude 75 add 30, which meets the 30 threshold once. Here there is no cap
					// on steps per call, and Skylaxian and Andor pay out every 10.
					Race.InfluenceLostWithRacesILike += Amount * attitude / 100f;
					float maxLoss = 30;
					if ( Race.TypeData.Type == RaceType.Skylaxian || Race.TypeData.Type == RaceType.Andor )
						maxLoss = 10;
					while ( Race.InfluenceLostWithRacesILike >= maxLoss )
					{
						Race.InfluenceLostWithRacesILike -= maxLoss;
						Race.ShiftInfluence( InfluenceFactorType.HarmingMyFriends, 0.5f, DoPredictionOnly );
					}
					if ( DoPredictionOnly )
						Race.InfluenceLostWithRacesILike = originalLossCount;
				} );

			// Anti-federation recruits are added on every owned major planet only after the
			// federation has formed and only for races not immune to it.
			if ( World.Instance.HasFederationFormed && !this.TypeData.ImmuneToAFA )
				//this is only put on majors right now, like rebel activity
				if ( this.CurrentAlliance == AllianceType.None ||
				   this.CurrentAlliance.GetData().IsHostileToPlayer ||
				   !World.Instance.PirateEmpireExists )
				{	//prevent AFA and spam when the pirate empire exists, because we'll be in fact at war
					//with the federation and will have that to care about instead
					for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
					{
						MetaMapNode curNode = World.Instance.AllPlanets[i];
						if ( !curNode.TypeData.IsMajorDockableNode )
							continue;
						if ( curNode.Owner != this.TypeData )
							continue;
						// Insurgents are twice the loss and demonstrators four times the loss,
						// each optionally scaled by the planet's current event and capped by room:
						// population minus 1 minus both existing counts. Example: population 20,
						// none existing, Amount 3 gives 6 insurgents, then demonstrators 12 capped
						// to the remaining room of 13.
						int amountToShiftInsurgent = Mathf.FloorToInt( Amount * 2f );
						if ( curNode.CurrentEvent != null )
							amountToShiftInsurgent = Mathf.RoundToInt( amountToShiftInsurgent * curNode.CurrentEvent.Type.GetData().AFAEnrollmentMultiplier );
						int insurgentRoom = Mathf.FloorToInt( curNode.GetTotalPopulation( false ) - 1 -
						                                     curNode.Stockpile[ StockpileItemType.AntiFederationInsurgents ]
						                                     - curNode.Stockpile[ StockpileItemType.AntiFederationDemonstrators ] );
						if ( insurgentRoom < 0 )
							insurgentRoom = 0;
						if ( amountToShiftInsurgent > insurgentRoom )
							amountToShiftInsurgent = insurgentRoom;
						if ( amountToShiftInsurgent > 0 )
						{
							if ( !DoPredictionOnly )
								curNode.Stockpile[ StockpileItemType.AntiFederationInsurgents ] += amountToShiftInsurgent;
						}

						int amountToShiftDemonstrator = Mathf.FloorToInt( Amount * 4f );
						if ( curNode.CurrentEvent != null )
							amountToShiftDemonstrator = Mathf.RoundToInt( amountToShiftDemonstrator * curNode.CurrentEvent.Type.GetData().AFAEnrollmentMultiplier );
						// Room is recomputed after insurgents are added, so demonstrators only
						// take what is left. In prediction mode nothing is added, so room is not
						// reduced.
						int demonstratorRoom = Mathf.FloorToInt( curNode.GetTotalPopulation( false ) - 1 -
																curNode.Stockpile[ StockpileItemType.AntiFederationInsurgents ] -
																curNode.Stockpile[ StockpileItemType.AntiFederationDemonstrators ] );
						if ( demonstratorRoom < 0 )
							demonstratorRoom = 0;
						if ( amountToShiftDemonstrator > demonstratorRoom )
							amountToShiftDemonstrator = demonstratorRoom;

						if ( amountToShiftDemonstrator > 0 )
						{
							if ( !DoPredictionOnly )
								curNode.Stockpile[ StockpileItemType.AntiFederationDemonstrators ] += amountToShiftDemonstrator;
						}
					}
				}
			// The halving applies only to the value written into this race's factor and reported;
			// the effects above have already used the full amount.
			if ( World.Instance.CurrentCombat != null )
			{	//if we're observing the current battle, half the lost influence 
				MetaMapNode observedNode = World.Instance.CurrentCombat.GetOrbitingNode();
				if ( observedNode != null && observedNode.GetIsPlayerOwned(true) )
					Amount /= 2f;
			}
		}
		else
		{
			//remove demonstrators when we propagate
			for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
			{
				MetaMapNode curNode = World.Instance.AllPlanets[i];
				if ( !curNode.TypeData.IsMajorDockableNode )
					continue;
				if ( curNode.Owner != this.TypeData )
					continue;
				// On a gain, up to eight demonstrators per point of Amount are removed from each
				// owned major planet, never going below zero.
				int amountToShiftDemonstrator = Mathf.FloorToInt( Amount * 8f );
				int demonstratorRoom = Mathf.FloorToInt( curNode.Stockpile[ StockpileItemType.AntiFederationDemonstrators ] );
				if ( demonstratorRoom < 0 )
					demonstratorRoom = 0;
				if ( amountToShiftDemonstrator > demonstratorRoom )
					amountToShiftDemonstrator = demonstratorRoom;
				if ( amountToShiftDemonstrator > 0 )
				{
					if ( !DoPredictionOnly )
						curNode.Stockpile[ StockpileItemType.AntiFederationDemonstrators ] -= amountToShiftDemonstrator;
				}
			}

			// Peltian gains also grant each owned planet a tenth of Amount in voting proxies; the
			// consequence is recorded per planet even when only predicting.
			if ( this.TypeData.Type == RaceType.Peltian )
				this.DoForPlanets( delegate( MetaMapNode planet )
				                  {
					float voteGain = Amount / 10f;
					if ( !DoPredictionOnly )
						planet.PeltianVotingProxies += voteGain;
					Contract.AddConsequence( ConsequenceType.PeltianVotingProxies, DoPredictionOnly, voteGain.ToString( "#,##0.##" ) );
				} );
		}

		// The total is captured before the write so the hatred threshold crossing below can be
		// detected.
		float originalInfluenceOfRace = this.Influence;

		float originalInfluence = this.InfluenceFactors[Factor];
		// The factor is clamped to the range 0 to MAX_INFLUENCE_PER_FACTOR, so reportedAmount is
		// the real change. For example, 3 below the cap with Amount 5 reports 3.
		float finalAmount = originalInfluence + Amount;
		if ( Amount > 0 && finalAmount < originalInfluence )
			finalAmount = originalInfluence;
		if ( finalAmount < 0 )
			finalAmount = 0;
		if ( finalAmount > MAX_INFLUENCE_PER_FACTOR )
			finalAmount = MAX_INFLUENCE_PER_FACTOR;

		float reportedAmount = finalAmount - originalInfluence;

		// Summary logging shows the current total and the total plus Amount, so it must run before
		// the factor is written; detailed logging shows the resulting total and so runs after the
		// write at 239.
		if ( !Game.Instance.GameSettings.ShowDetailedInfluenceEntries )
			this.LogInfluenceConsequence( Factor, reportedAmount, DoPredictionOnly && !ShowTextAsIfWasNotPrediction );

		if ( !DoPredictionOnly )
		{
			this.InfluenceFactors[Factor] = finalAmount;

			float influenceOfRace = this.Influence;
			
			//if we just crossed over to hatred
			if ( Factor.GetData().IsNegative && originalInfluenceOfRace >= -50 && influenceOfRace < -50 )
			{
				if ( !GetHasBleatedRecently( BleatType.RaceDoesntLikePlayer, 300 ) &&
					!GetWasMostRecentBleat( BleatType.RaceDoesntLikePlayer ) )
				{	//don't tell too close, don't tell the same thing twice
					var bleat = RacialBleat.Create( BleatType.RaceDoesntLikePlayer, this.TypeData.Type, null );
					World.Instance.AddNewBleat( bleat );
				}
			}
		}

		if ( Game.Instance.GameSettings.ShowDetailedInfluenceEntries )
			this.LogInfluenceConsequence( Factor, reportedAmount, DoPredictionOnly && !ShowTextAsIfWasNotPrediction );

		return reportedAmount;
	}

	/// <summary>
	/// Scales the magnitude for the race's circumstances. Losses double for the player race and
	/// double again during Burlust turmoil. Gains halve for each of those, are divided by the
	/// alliance divisor when it exceeds 1, and drop to 0 under a blocking alliance. Example: a gain
	/// of 12 for the player race in turmoil with divisor 3 becomes 6, 3, then 1.
	/// </summary>
	public float ScaleInfluenceShiftAccordingToCircumstances( bool IsNegativeFactor, float Amount )
	{
		if ( IsNegativeFactor )
		{
			//more loss for player
			if ( this.TypeData.Type == World.Instance.PlayerRace )
				Amount *= 2f;
			///Burlust can temporarily be rough on other races
			if ( this.RemainingMonthsOfBurlustTurmoil > 0 )
				Amount *= 2f;
		}
		else
		{
			//slower to gain influence
			if ( this.TypeData.Type == World.Instance.PlayerRace )
				Amount /= 2f;
			//slower to gain when races are disturbed by Burlust
			if ( this.RemainingMonthsOfBurlustTurmoil > 0 )
				Amount /= 2f;
			//slower to gain while in a non-unity alliance, work harder at home!
			if ( this.CurrentAlliance != AllianceType.None && this.CurrentAlliance.GetData().PositiveInfluenceShiftDivisor > 1 )
			{
				Amount /= this.CurrentAlliance.GetData().PositiveInfluenceShiftDivisor;
			}
			//cannot gain positive influence while in an alliance that says so
			if ( this.CurrentAlliance != AllianceType.None &&
			   this.CurrentAlliance.GetData().PreventsInfluenceGainWithOwnRaces )
				Amount = 0;
			else if ( World.Instance.GetDoesAnyRaceMeet( delegate( RaceState Race )
			{
				//You can't gain positive influence with other races currently when you're at war with them
				if ( Race.CurrentAlliance == AllianceType.None )
					return false; //independent
				if ( !Race.CurrentAlliance.GetData().PreventsInfluenceGainWithOtherRaces )
					return false; //like federation, assimilation, and betrayed. which all share across alliances
				if ( Race == this )
					return false; //us
				if ( !Race.GetIsStillAlive( false ) )
					return false; //destroyed alliances can do whatever
				return true;
			} ) )
				Amount = 0;
		}

		return Amount;
	}

	/// <summary>
	/// In detailed mode, or when forced for a Dissemination prediction, a per-factor line with
	/// rounded values is logged. Otherwise a summary line is logged with a signed Amount and the
	/// before and after totals and their ranges.
	/// </summary>
	public void LogInfluenceConsequence( InfluenceFactorType Factor, float Amount, bool IsForPrediction )
	{
		bool forceLog = false;
		if ( Factor == InfluenceFactorType.DisseminationOfSpacefaringTech & IsForPrediction )
			forceLog = true;

		if ( Game.Instance.GameSettings.ShowDetailedInfluenceEntries || forceLog )
		{
			ConsequenceType type;
			if ( !Factor.GetData().IsNegative )
				type = ConsequenceType.GainedInfluence;
			else
				type = ConsequenceType.LostInfluence;
			//detect case where we should use instead LCI
			if ( Factor == InfluenceFactorType.DisseminationOfSpacefaringTech & IsForPrediction )
				type = ConsequenceType.PredictionOnly_LostInfluenceFromDisseminationOfSpacefaringTech;
			Contract.AddConsequence( type, IsForPrediction, this.TypeData.ColorHex + this.TypeData.NamePlural, Math.Round( Amount ).ToString( "0.##" ), Factor.GetData().Name, Math.Round( this.Influence ).ToString( "0.##" ), InfluenceRangeTypeData.GetRangeFor( this.Influence ).GetData().Name );
		}
		else
		{
			// The summary line needs a signed change because the caller passes a magnitude.
			if ( Factor.GetData().IsNegative )
				Amount *= -1;

			//prediction might be altered... do color separately
			Contract.AddConsequence( ConsequenceType.InfluenceChanges, IsForPrediction, this.TypeData.ColorHex + this.TypeData.NamePlural, Amount.ToString( "0.##" ), this.Influence.ToString( "0.##" ), ( this.Influence + Amount ).ToString( "0.##" ), InfluenceRangeTypeData.GetRangeFor( this.Influence ).GetData().Name, InfluenceRangeTypeData.GetRangeFor( this.Influence + Amount ).GetData().Name );
		}

		// Betrayal fragments are also reported as a combined total against the difficulty's
		// defection threshold. This uses Amount after any sign flip made above.
		switch ( Factor )
		{
			case InfluenceFactorType.BetrayalFromWithinFederation_AttackingUs:
			case InfluenceFactorType.BetrayalFromWithinFederation_GrumbleAboutHydral:
			case InfluenceFactorType.BetrayalFromWithinFederation_HostileActsAgainstUs:
				//tally all of these together into the companion of the factor
				float originalBetrayalFragments = this.InfluenceFactors[ InfluenceFactorType.BetrayalFromWithinFederation_AttackingUs ] +
					this.InfluenceFactors[ InfluenceFactorType.BetrayalFromWithinFederation_GrumbleAboutHydral ] +
					this.InfluenceFactors[ InfluenceFactorType.BetrayalFromWithinFederation_HostileActsAgainstUs ];
				float betrayalThreshold = World.Instance.DifficultyStrategic.BetrayalFromWithinDefectionThreshold;
				float reportedAmount = -Amount;
				Contract.AddConsequence( ConsequenceType.BetrayalAmountChange, IsForPrediction, this.TypeData.ColorHex + this.TypeData.NamePlural, reportedAmount.ToString( "0.##" ), originalBetrayalFragments.ToString( "0.##" ), ( originalBetrayalFragments + reportedAmount ).ToString( "0.##" ), betrayalThreshold.ToString( "0.##" ) );
				break;
		}
	}


	/// <summary>
	/// Attitude toward one's own race is never logged. In summary mode the change is passed on as a
	/// one-sided bidirectional entry, with the sign taken from the factor and 0 for the other race.
	/// </summary>
	public void LogAttitudeConsequence( RaceType OtherType, AttitudeFactorType Factor, float Amount, bool IsForPrediction )
	{
		if ( this.TypeData.Type == OtherType )
			return;

		if ( Game.Instance.GameSettings.ShowDetailedAttitudeEntries )
		{
			ConsequenceType type;
			if ( !Factor.GetData().IsNegative )
				type = ConsequenceType.GainedAttitude;
			else
				type = ConsequenceType.LostAttitude;
			float newAttitude = this.GetAttitude( OtherType );
			Contract.AddConsequence( type, IsForPrediction, this.TypeData.ColorHex + this.TypeData.Name, RaceTypeExtensionMethods.GetData(OtherType).ColorHex+ RaceTypeExtensionMethods.GetData(OtherType).NamePlural, Math.Round( Amount ).ToString( "0.##" ), Factor.GetData().Name, Math.Round( newAttitude ).ToString( "0.##" ), AttitudeRangeTypeData.GetRangeFor( newAttitude ).GetData().Name );
		}
		else
			this.LogAttitudeConsequenceBidirectional( OtherType, Amount * ( Factor.GetData().IsNegative ? -1 : 1 ), 0, IsForPrediction );
	}
	public void LogAttitudeConsequenceBidirectional( RaceType OtherType, float AmountRace1, float AmountRace2, bool IsForPrediction )
	{
		if ( this.TypeData.Type == OtherType )
			return;

		// Each pair is always logged from the race with the lower enum value, with the amounts
		// swapped to match, so a pair's entries use the same layout whichever race starts.
		if ( this.TypeData.Type > OtherType )
		{
			//always do them in race order, to simplify our code
			OtherType.GetData().State.LogAttitudeConsequenceBidirectional( this.TypeData.Type, AmountRace2, AmountRace1, IsForPrediction );
		}
		else
		{
			// Both current attitudes are read, and the new ones shown are these plus the given
			// amounts.
			float newAttitude1 = this.GetAttitude( OtherType );
			float newAttitude2 = OtherType.GetData().State.GetAttitude( this.TypeData.Type );
			Contract.AddConsequence( ConsequenceType.AttitudeChanges, IsForPrediction, this.TypeData.ColorHex + this.TypeData.Name, OtherType.GetData().ColorHex+ OtherType.GetData().NamePlural, AmountRace1.ToString( "0.##" ), AmountRace2.ToString( "0.##" ), newAttitude1.ToString( "0.##" ), newAttitude2.ToString( "0.##" ), ( newAttitude1 + AmountRace1 ).ToString( "0.##" ), ( newAttitude2 + AmountRace2 ).ToString( "0.##" ), AttitudeRangeTypeData.GetRangeFor( newAttitude1 + AmountRace1 ).GetData().Name, AttitudeRangeTypeData.GetRangeFor( newAttitude2 + AmountRace2 ).GetData().Name, AttitudeRangeTypeData.GetRangeFor( newAttitude1 ).GetData().Name, AttitudeRangeTypeData.GetRangeFor( newAttitude2 ).GetData().Name );
		}
	}

	/// <summary>
	/// Total influence is the sum of all positive factor values, with negative factors subtracted;
	/// zero or negative stored values are ignored. Betrayal-controlled races bypass this and always
	/// report 10000.
	/// </summary>
	public float Influence
	{
		get
		{
			if ( this.IsBetrayalControlledRace )
				return 10000; //a fixed high influence for the betrayal-controlled race, so no specialization is needed elsewhere
			float result = 0;
			// Only factors from HatredFromFirstRace up to Length are counted.
			for ( InfluenceFactorType i = InfluenceFactorType.HatredFromFirstRace; i < InfluenceFactorType.Length; i++ )
			{
				float curFactor = this.InfluenceFactors[ i ];
				if ( curFactor <= 0 )
					continue;
				if ( i.GetData().IsNegative )
					result -= curFactor;
				else
					result += curFactor;
			}
			return result;
		}
	}

	public InfluenceFactorType GetMostSignificantInfluenceFactor()
	{
		// Looks only at factors of the same sign as the overall influence; zero counts as
		// positive. Ties keep the earliest factor, and None is returned only when no factor of
		// that sign is in range.
		bool wantNegative = this.Influence < 0;
		InfluenceFactorType result = InfluenceFactorType.None;
		for ( InfluenceFactorType i = InfluenceFactorType.HatredFromFirstRace; i < InfluenceFactorType.Length; i++ )
		{
			if ( i.GetData().IsNegative != wantNegative )
				continue;
			if ( result == InfluenceFactorType.None || this.InfluenceFactors[ i ] > this.InfluenceFactors[ result ] )
				result = i;
		}
		return result;
	}
	#endregion
	
	#region Special racial derivation
	/// <summary>
	/// Visits only major dockable nodes owned by this race; outposts and fleets have their own
	/// helpers below.
	/// </summary>
	public void DoForPlanets( MetaMapNode.ProcessorDelegate processor )
	{
		for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
		{
			MetaMapNode curNode = World.Instance.AllPlanets[i];
			if ( !curNode.TypeData.IsMajorDockableNode )
				continue;
			if ( curNode.Owner != this.TypeData )
				continue;
			processor( curNode );
		}
	}
	
	public MetaMapNode GetRandomPlanet()
	{
		// workingNodes is a shared scratch list; it is cleared before use and after picking, so it
		// holds nothing between calls.
		workingNodes.Clear();
		MetaMapNode result;
		for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
		{
			MetaMapNode curNode = World.Instance.AllPlanets[i];
			if ( !curNode.TypeData.IsMajorDockableNode )
				continue;
			if ( curNode.Owner != this.TypeData )
				continue;
			// Destroyed planets still count as owned nodes but are never picked.
			switch ( curNode.TypeData.Type )
			{
				case MetaMapNodeType.DestroyedPlanet1:
				case MetaMapNodeType.DestroyedPlanet2:
				case MetaMapNodeType.DestroyedPlanet3:
				case MetaMapNodeType.DestroyedHydralPlanet:
					continue;
			}
			workingNodes.Add( curNode );
		}
		if ( workingNodes.Count == 0 )
		{
			return null;
		}
		// Next has an exclusive upper bound, so any index from 0 to Count-1 can be chosen.
		result = workingNodes[Configuration.PermanentRandom.Next( 0, workingNodes.Count)];
		workingNodes.Clear();
		return result;
	}
	
	public float GetLowestOfAnyPlanet( RCIBarType BarType, RCIImpact Impact = RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue )
	{
		// If the race owns no major planets, this starting value of 100000 is returned.
		float lowest = 100000;
		for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
		{
			MetaMapNode curNode = World.Instance.AllPlanets[i];
			if ( !curNode.TypeData.IsMajorDockableNode )
				continue;
			if ( curNode.Owner != this.TypeData )
				continue;
			if ( lowest > curNode.GetRCIImpact( BarType, Impact ) )
				lowest = curNode.GetRCIImpact( BarType, Impact );
		}
		return lowest;
	}
	/// <summary>
	/// Returns null when no major planet is owned; on ties the earliest planet in AllPlanets is
	/// kept, and the helpers below follow the same rule.
	/// </summary>
	public MetaMapNode GetPlanetWithLowest( RCIBarType BarType, RCIImpact Impact )
	{
		MetaMapNode lowest = null;
		for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
		{
			MetaMapNode curNode = World.Instance.AllPlanets[i];
			if ( !curNode.TypeData.IsMajorDockableNode )
				continue;
			if ( curNode.Owner != this.TypeData )
				continue;
			if ( lowest == null )
				lowest = curNode;
			else
			{
				if ( lowest.GetRCIImpact( BarType, Impact ) > curNode.GetRCIImpact( BarType, Impact ) )
					lowest = curNode;
			}
		}
		return lowest;
	}
	public MetaMapNode GetPlanetWithLowestThatCanBeIncreased( RCIBarType BarType, RCIImpact Impact )
	{
		MetaMapNode lowest = null;
		for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
		{
			MetaMapNode curNode = World.Instance.AllPlanets[i];
			if ( !curNode.TypeData.IsMajorDockableNode )
				continue;
			if ( curNode.Owner != this.TypeData )
				continue;
			// Planets immune to positive changes on this bar are skipped, so the result is the
			// lowest one that can actually be raised.
			if ( curNode.GetImmuneToRCIPositive( BarType ) )
				continue;
			if ( lowest == null )
				lowest = curNode;
			else
			{
				if ( lowest.GetRCIImpact( BarType, Impact ) > curNode.GetRCIImpact( BarType, Impact ) )
					lowest = curNode;
			}
		}
		return lowest;
	}
	public MetaMapNode GetPlanetWithHighest( RCIBarType BarType, RCIImpact Impact )
	{
		MetaMapNode highest = null;
		for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
		{
			MetaMapNode curNode = World.Instance.AllPlanets[i];
			if ( !curNode.TypeData.IsMajorDockableNode )
				continue;
			if ( curNode.Owner != this.TypeData )
				continue;
			if ( highest == null )
				highest = curNode;
			else
			{
				if ( highest.GetRCIImpact( BarType, Impact ) < curNode.GetRCIImpact( BarType, Impact ) )
					highest = curNode;
			}
		}
		return highest;
	}
	public MetaMapNode GetPlanetWithHighestThatCanBeReduced( RCIBarType BarType, RCIImpact Impact )
	{
		MetaMapNode highest = null;
		for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
		{
			MetaMapNode curNode = World.Instance.AllPlanets[i];
			if ( !curNode.TypeData.IsMajorDockableNode )
				continue;
			if ( curNode.Owner != this.TypeData )
				continue;
			// Planets immune to negative changes on this bar are skipped.
			if ( curNode.GetImmuneToRCINegative( BarType ) )
				continue;
			if ( highest == null )
				highest = curNode;
			else
			{
				if ( highest.GetRCIImpact( BarType, Impact ) < curNode.GetRCIImpact( BarType, Impact ) )
					highest = curNode;
			}
		}
		return highest;
	}
	public MetaMapNode GetPlanetWithLowestPopulation()
	{
		MetaMapNode lowest = null;
		for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
		{
			MetaMapNode curNode = World.Instance.AllPlanets[i];
			if ( !curNode.TypeData.IsMajorDockableNode )
				continue;
			if ( curNode.Owner != this.TypeData )
				continue;
			if ( lowest == null )
				lowest = curNode;
			else
			{
				if ( lowest.GetTotalPopulation( false ) > curNode.GetTotalPopulation( false ) )
					lowest = curNode;
			}
		}
		return lowest;
	}
	public MetaMapNode GetPlanetWithMostSoldiers()
	{
		MetaMapNode highest = null;
		for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
		{
			MetaMapNode curNode = World.Instance.AllPlanets[i];
			if ( !curNode.TypeData.IsMajorDockableNode )
				continue;
			if ( curNode.Owner != this.TypeData )
				continue;
			if ( highest == null )
				highest = curNode;
			else
			{
				// Compares ground soldier counts only, not total population.
				if ( highest.Population[ ProfessionType.GroundSoldiers ] < curNode.Population[ ProfessionType.GroundSoldiers ] )
					highest = curNode;
			}
		}
		return highest;
	}
	public MetaMapNode GetPlanetWithMostEmergencyReserveSquadrons()
	{
		MetaMapNode most = null;
		for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
		{
			MetaMapNode curNode = World.Instance.AllPlanets[i];
			if ( !curNode.TypeData.IsMajorDockableNode )
				continue;
			if ( curNode.Owner != this.TypeData )
				continue;
			if ( most == null )
				most = curNode;
			else
			{
				if ( most.EmergencyReserveSquadrons < curNode.EmergencyReserveSquadrons )
					most = curNode;
			}
		}
		return most;
	}
	#endregion
	#region Outpost handling
	/// <summary>
	/// Outposts here are dockable nodes that are neither markets nor major planets. Player-owned
	/// ones are included only for the race None or a betrayal-controlled race; every other race
	/// needs to own the node.
	/// </summary>
	public MetaMapNode GetRandomOutpost()
	{
		workingNodes.Clear();
		MetaMapNode result;
		for ( int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++ )
		{
			MetaMapNode curNode = World.Instance.AllMetaMapNodes[i];
			if ( !curNode.TypeData.IsDockableNode )
				continue;
			if ( curNode.TypeData.IsMarketDockable )
				continue;
			if ( curNode.TypeData.IsMajorDockableNode )
				continue;
			if ( curNode.GetIsPlayerOwned(true) )
			{
				if ( this.TypeData.Type != RaceType.None && !this.IsBetrayalControlledRace )
					continue;
				//otherwise, fall through
			}
			else if ( curNode.Owner != this.TypeData )
				continue;
			workingNodes.Add( curNode );
		}
		if ( workingNodes.Count == 0 )
		{
			return null;
		}
		result = workingNodes[Configuration.PermanentRandom.Next( 0, workingNodes.Count)];
		workingNodes.Clear();
		return result;
	}
	/// <summary>
	/// Uses the same outpost filter as GetRandomOutpost, but visits every match instead of picking
	/// one.
	/// </summary>
	public void DoForOutposts( MetaMapNode.ProcessorDelegate processor )
	{
		for ( int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++ )
		{
			MetaMapNode curNode = World.Instance.AllMetaMapNodes[i];
			if ( !curNode.TypeData.IsDockableNode )
				continue;
			if ( curNode.TypeData.IsMarketDockable )
				continue;
			if ( curNode.TypeData.IsMajorDockableNode )
				continue;
			if ( curNode.GetIsPlayerOwned(true) )
			{
				if ( this.TypeData.Type != RaceType.None && !this.IsBetrayalControlledRace )
					continue;
				//otherwise, fall through
			}
			else if ( curNode.Owner != this.TypeData )
				continue;
			processor( curNode );
		}
	}
	
	/// <summary>
	/// Same ownership rules as the outpost helpers, but major planets are included.
	/// </summary>
	public void DoForDockables( MetaMapNode.ProcessorDelegate processor )
	{
		for ( int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++ )
		{
			MetaMapNode curNode = World.Instance.AllMetaMapNodes[i];
			if ( !curNode.TypeData.IsDockableNode )
				continue;
			if ( curNode.TypeData.IsMarketDockable )
				continue;
			if ( curNode.GetIsPlayerOwned( true ) )
			{
				if ( this.TypeData.Type != RaceType.None && !this.IsBetrayalControlledRace )
					continue;
				//otherwise, fall through
			}
			else if ( curNode.Owner != this.TypeData )
				continue;
			processor( curNode );
		}
	}

	/// <summary>
	/// Null entries in AllMetaMapNodes are skipped here, unlike in the other helpers.
	/// </summary>
	public void DoForAttackFleets( MetaMapNode.ProcessorDelegate processor )
	{
		for ( int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++ )
		{
			MetaMapNode curNode = World.Instance.AllMetaMapNodes[i];
			if ( curNode == null )
				continue;
			if ( curNode.TypeData.Type != MetaMapNodeType.AttackFleet )
				continue;
			if ( curNode.Owner != this.TypeData )
				continue;
			processor( curNode );
		}
	}

	/// <summary>
	/// Actions are visited in a fixed order: civic, then military, then special.
	/// </summary>
	public void DoForActions( RaceAction.ProcessorDelegate processor )
	{
		for ( int i = 0; i < this.CurrentCivicActions.Count; i++ )
		{
			RaceAction curAction = this.CurrentCivicActions[i];
			processor( curAction );
		}
		for ( int i = 0; i < this.CurrentMilitaryActions.Count; i++ )
		{
			RaceAction curAction = this.CurrentMilitaryActions[i];
			processor( curAction );
		}
		for ( int i = 0; i < this.CurrentSpecialActions.Count; i++ )
		{
			RaceAction curAction = this.CurrentSpecialActions[i];
			processor( curAction );
		}
	}
	#endregion
	#region Tech handling
	public TechType GetRandomResearchableTechAndTryAgainIfBlankInPriorityGroup( TechnologyPriorityType PriorityGroup, TechResearchCategory ResearchCategory )
	{
		// Obscura-invaded races never research.
		if ( IsObscuraInvadedRace )
			return TechType.None;

		TechType result = GetRandomResearchableTech( PriorityGroup, ResearchCategory );
		//we also want a fallback, in case the one we're in is now fast exhausted
		if ( PriorityGroup != TechnologyPriorityType.None && result == TechType.None )
			result = GetRandomResearchableTech( TechnologyPriorityType.None, ResearchCategory );
		return result;
	}
	#endregion
}
