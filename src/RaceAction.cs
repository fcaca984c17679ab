/*
 * Models one action that a race carries out over time: its type data, a countdown, an optional
 * target node, and several related values that feed game effects and the action's display text.
 * New actions come from Create, which records the current solar month as StartTime. Loaded actions
 * come from DeserializeFrom, which reads the fields in the exact order SerializeTo writes them.
 * DoActionMonthLogic counts RemainingMonths down and applies the per-month effects.
 * DoActionStepLogic reports the action finished and runs DoCompletionLogic once that count is zero
 * or below, so RemainingMonths is the progress state the two methods share. DoActionStartLogic
 * applies one-time effects when the action begins, and the formatting helpers fill the type's text
 * templates with this action's related values.
 */
using UnityEngine;
using System.Collections.Generic;
using Steamworks;
using System;
using System.Linq;

public class RaceAction
{
	/// <summary>
	/// Set by the constructor from the action type. The Type property and nearly every method read
	/// through it, so every instance built by Create or DeserializeFrom has it before any other
	/// member runs.
	/// </summary>
	public RaceActionTypeData TypeData = null;

	#region variables that only need to be stored on the server
	/// <summary>
	/// Holds tenths of a month, not whole months: SetStartingRemainingMonths multiplies the base
	/// duration by ten. DoActionMonthLogic subtracts one per call, or 40 when the spacefaring
	/// slowdown applies. DidComplete, Race, TypeData (written as its Type) and
	/// CounterActionPriority are the members of this region that SerializeTo does not write.
	/// </summary>
	public int RemainingMonths = 0;
    /// <summary>
    /// Saved as its PrimaryKeyID, with -1 standing for no target, and resolved back through
    /// FindMetaMapNodeByID on load. Attack, surplus, assistance and moon actions read it; several
    /// of those paths use it without a null test.
    /// </summary>
    public MetaMapNode TargetNode = null;
	/// <summary>
	/// Solar month at creation, or the saved value after loading. Month logic uses whole months
	/// elapsed since this value to space periodic effects, and GetNeedsToWaitMoreBeforeAttacking
	/// measures the attack delay from it.
	/// </summary>
	public float StartTime;
	public float EndTime;
	/// <summary>
	/// Makes DoCompletionLogic run its effects at most once per instance. It is not serialized, so
	/// a loaded action starts with false.
	/// </summary>
	public bool DidComplete = false;
	/// <summary>
	/// The owning race. On load it comes from the caller's argument rather than from the buffer.
	/// </summary>
	public RaceState Race = null;
    public ShipType RelatedShipType;
    public RaceType RelatedRaceType = RaceType.None;
    public TechType RelatedTechType;
	public NodeBuildingType RelatedBuildingType = NodeBuildingType.None;
	public DiseaseType RelatedDiseaseType = DiseaseType.None;
	/// <summary>
	/// Fills placeholder {3} of the formatted text. EvuckTechnologySpyProbes completion stores the
	/// stolen-tech percentage here.
	/// </summary>
	public int RelatedInt = 0;
	public ThoraxianHiveQueenMood RelatedHiveQueenMood = ThoraxianHiveQueenMood.None;
	/// <summary>
	/// Fills placeholder {8}. Saves older than the Thoraxian mood version never contain it, so
	/// those loads leave it at 0.
	/// </summary>
	public int RelatedInt2 = 0;
	/// <summary>
	/// How readily other races answer this action: 1 for every action, 0 for one to be left
	/// unanswered. It is not saved.
	/// </summary>
	public int CounterActionPriority = 1;
	#endregion

	public RaceActionType Type { get { return this.TypeData.Type; } }

	/// <summary>
	/// The other race this action is about, kept in RelatedRaceType (and saved with it); null
	/// when it names none.
	/// </summary>
	public RaceType? OtherType
	{
		// Maps the None sentinel to null and back, so OtherType and RelatedRaceType are one value
		// with two views.
		get { return this.RelatedRaceType == RaceType.None ? (RaceType?)null : this.RelatedRaceType; }
		set { this.RelatedRaceType = value ?? RaceType.None; }
	}

	

	#region constructor from prezero

	/// <summary>
	/// Race and TypeData must be assigned before SetStartingRemainingMonths, because that method
	/// reads both the race's researched techs and the type's base duration.
	/// </summary>
	private RaceAction( RaceState Race, RaceActionType Type ) : base()
	{
		this.Race = Race;
		this.TypeData = Type.GetData();

		//It's easier to have it as an exact number
		this.RemainingMonths = this.SetStartingRemainingMonths();
		// The type's images are preloaded as soon as an action exists, whether it was created
		// fresh or loaded.
		this.PreloadAllImages();
	}
	#endregion

	/// <summary>
	/// The only public way to build a fresh action. Unlike the constructor, it stamps StartTime
	/// with the current solar month, which the interval effects and the attack wait later measure
	/// against.
	/// </summary>
	public static RaceAction Create( RaceState Race, RaceActionType Type )
	{
		RaceAction toReturn = new RaceAction( Race, Type );
		toReturn.StartTime = (float)World.Instance.SolarMonths;
		return toReturn;
	}


	#region serialize
	/// <summary>
	/// Writes 13 values: every enum as an int, and the target as its ID or -1. DeserializeFrom must
	/// read them in the same order, so a field added here has to be read at the matching spot there
	/// and gated by a world version.
	/// </summary>
	public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
	{
		//note: at this point, we know already that this is a server-only object
		Buffer.AddItem( (int)TypeData.Type ).AddItem( RemainingMonths ).AddItem( TargetNode == null ? -1 : TargetNode.PrimaryKeyID ).AddItem( StartTime ).AddItem( EndTime ).AddItem( (int)RelatedShipType ).AddItem( (int)RelatedRaceType ).AddItem( (int)RelatedTechType ).AddItem( (int)RelatedBuildingType ).AddItem( (int)RelatedDiseaseType ).AddItem( RelatedInt ).AddItem( (int)RelatedHiveQueenMood ).AddItem( RelatedInt2 );
	}
	/// <summary>
	/// The constructor still computes a fresh RemainingMonths, but the saved value read next
	/// overwrites it, so a loaded action resumes its own countdown.
	/// </summary>
	public static RaceAction DeserializeFrom( RaceState Race, ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
	{
		RaceActionType type = (RaceActionType)InputBuffer.ReadInt32();
		RaceAction toReturn = new RaceAction( Race, type );
		toReturn.RemainingMonths = InputBuffer.ReadInt32();
		// A null target was written as -1, and that ID is handed to the lookup like any other.
		toReturn.TargetNode = World.Instance.FindMetaMapNodeByID( InputBuffer.ReadInt32() );
		toReturn.StartTime = InputBuffer.ReadFloat();
		toReturn.EndTime = InputBuffer.ReadFloat();
		toReturn.RelatedShipType = (ShipType)InputBuffer.ReadInt32();
		toReturn.RelatedRaceType = (RaceType)InputBuffer.ReadInt32();
		toReturn.RelatedTechType = (TechType)InputBuffer.ReadInt32();
		toReturn.RelatedBuildingType = (NodeBuildingType)InputBuffer.ReadInt32();
		toReturn.RelatedDiseaseType = (DiseaseType)InputBuffer.ReadInt32();
		toReturn.RelatedInt = InputBuffer.ReadInt32();
		toReturn.RelatedHiveQueenMood = (ThoraxianHiveQueenMood)InputBuffer.ReadInt32();
		// Only saves at or after this version contain RelatedInt2. Reading it from an older save
		// would shift every later read in the buffer.
		if ( DeserializingWorldVersion >= WorldSerializationVersion.Exp2_AddingMoreIdiomaticTexts_ThoraxianMood )
		    toReturn.RelatedInt2 = InputBuffer.ReadInt32();
		toReturn.PreloadAllImages();
		return toReturn;
	}
	#endregion

	public void PreloadAllImages()
	{
		TypeData.PreloadAllImages();
	}

	/// <summary>
	/// Produces the starting countdown in tenths of a month. Construction actions first round their
	/// base months and pass them, with the race's techs and type, through
	/// World.GetManufacturingEffectiveMonths. Dividing by 0.1 then scales the result by ten, and it
	/// is rounded up and floored at 3. For example, a non-construction base of 0.2 months gives
	/// about 2, which is raised to 3.
	/// </summary>
	private int SetStartingRemainingMonths()
	{
		float baseMonth = TypeData.BaseMonthsToComplete;
		if ( this.TypeData.ConstructsThisType != MetaMapNodeType.None )
			baseMonth = World.Instance.GetManufacturingEffectiveMonths( Mathf.RoundToInt(baseMonth), this.Race.ResearchedTechs, this.Race.TypeData.Type );
		//convert this to 10ths of months
		baseMonth /= 0.1f;
		int monthToComplete = Mathf.CeilToInt(baseMonth);
		// A floor of 3 means even a zero-length action lasts at least three decrements in
		// DoActionMonthLogic.
		if ( monthToComplete < 3 ) //all actions need a minimum of 3/10ths of a month
			monthToComplete = 3;
		return monthToComplete;
	}

	#region solar step logic

	/// <summary>
	/// Checks run from general to specific and each can return false early. IsAlreadyInProgress
	/// lets running actions that carry a never-stops flag return true before the choice-weight and
	/// per-type checks, so those actions are not cancelled by conditions meant only for picking new
	/// ones.
	/// </summary>
	public bool GetIsValid( bool IsAlreadyInProgress )
	{
		// A race that is not spacefaring can run only the seven listed types, and these return
		// true without any other validity check.
		if ( Race.IsSpacefaring == false )
		{
			//for non-spacefaring races, only these things work
			switch ( this.TypeData.Type )
			{
				case RaceActionType.DevelopSpacefaringTechnology:
				case RaceActionType.SendSpyProbesToSpacefaringPlanets:
				case RaceActionType.Quarantine:
				case RaceActionType.Antivirus:
				case RaceActionType.SurplusMolybdenum_BioengineeringFoodBoost:
				case RaceActionType.SurplusCesium_MedicalMiracles:
				case RaceActionType.SurplusPerovskite_EnhancedResearch:
					return true;
			}

			return false;
		}

		//Do early exits on the general case first, then special cases. Return true at the very end
		if ( TypeData.GetIsValid( Race, IsAlreadyInProgress ) == false )
			return false;

		// Races flagged IsObscuraInvadedRace may not run an attack aimed at an outpost.
		if ( this.TypeData.IsAttackAction && this.TargetNode != null && this.TargetNode.TypeData.IsOutpost )
		{
			if ( this.Race.IsObscuraInvadedRace )
				return false;
		}

		// For an in-progress action of this kind, the action stays valid while the race owns at
		// least one required planet type, or unconditionally when no types are listed. Every later
		// check is skipped.
		if ( IsAlreadyInProgress && this.TypeData.NeverStopsUnlessLosesAllRequiredPlanetTypes )
		{
			if ( this.TypeData.RequiresPlanetType.Count > 0 )
			{
				//at least one of these types must exist in order to keep the action going
				bool foundAny = false;
				for ( int i = 0; i < this.TypeData.RequiresPlanetType.Count; i++ )
				{
					if ( this.Race.GetHasPlanetOfType( this.TypeData.RequiresPlanetType[i] ) )
					{
						foundAny = true;
						break;
					}
				}
				if ( foundAny == false )
					return false; //the race is going to completely abort this action
			}

			return true;
		}

		// Any action that builds out of a moon needs the race to hold a planet stocking
		// uncolonized moons. This check comes before the in-progress shortcut below, so running
		// moon actions still end once no moons remain.
		if ( this.TypeData.ConstructsOutOfMoon != MetaMapNodeType.None )
		{
			//First off, do we have an uncolonized moon?
			MetaMapNode nodeUncolonizedMoon = this.Race.GetPlanetWithResource( StockpileItemType.UncolonizedMoons );
			if ( nodeUncolonizedMoon == null )
				return false;
		}

		if ( IsAlreadyInProgress && this.TypeData.NeverStopsUnlessHasNoMoons )
			return true;

		// Special-slot actions skip the choice-weight test, and any other action with weight zero
		// or less is invalid.
		if ( ( this.TypeData.Slot != RaceActionSlot.Special ) && ( this.TypeData.GetChoiceWeight( this.Race, true, true ) <= 0 ) )
			return false; //if even the player can't pick it, regardless of whether something else has told us "no" earlier, it just doesn't make sense to do it

		// An attack needs a target whose owner and owner state exist, and the race must not be
		// required to stay friendly toward that owner.
		if ( this.TypeData.IsAttackAction )
		{
			if ( this.TargetNode == null )
				return false;
			if ( this.TargetNode.Owner == null )
				return false;
			if ( this.TargetNode.Owner.State == null )
				return false;
			if ( this.Race.GetMustBeFriendlyTowards( this.TargetNode.Owner.Type ) )
				return false;
		}

		#region Universal Logic - Order doesn't matter
		switch ( this.TypeData.Type )
		{
			case RaceActionType.BuildScienceOutpost:
			case RaceActionType.BuildManufacturingOutpost:
			case RaceActionType.BuildMilitaryOutpost:
				{
					//Don't do this if there are problem planets
					bool foundProblemPlanet = false;
					// A planet blocks outpost building only when both its economic and its
					// public-order impact are at -100 or below. For example, -120 economic with
					// -90 public order does not block. The RemainingMonths test inside the
					// delegate means an outpost action with under 72 tenths (7.2 months) left is
					// never blocked.
					World.Instance.DoForPlanets(
						delegate( MetaMapNode planet )
						{
							if ( this.RemainingMonths < 72 ) //very close to done
								return;

							float valueEconomic = planet.GetRCIImpact( RCIBarType.Economic, 
								RCIImpact.DisplayOnly_LiteralValue );
							float valuePublic = planet.GetRCIImpact( RCIBarType.PublicOrder, 
								RCIImpact.DisplayOnly_LiteralValue );

							if ( valueEconomic > -100f )
								return;
							if ( valuePublic > -100f )
								return;

							foundProblemPlanet = true;
						} );
					if ( foundProblemPlanet )
						return false;
				}
				break;
			// These two types are refused here for every race that reaches this point, so they can
			// only pass while the race is not spacefaring and the type is in the list above.
			case RaceActionType.ResearchNewShipTechnology:
				return false;
			// A target that already carries a disease is refused, so only a disease-free planet
			// can be infected.
			case RaceActionType.EvuckInfectEnemyPlanet:
				if ( this.TargetNode == null )
					return false;
				if ( this.TargetNode.CurrentDisease != DiseaseType.None ) //we can only do one disease at a time. Pick weaker planets!
					return false;
				break;
			case RaceActionType.EvuckTechnologySpyProbes:
				//not currently needed, biome spreading instead
				return false;
			// Valid only while at least one of the race's planets has a negative economic value.
			// The medical, environmental and public-order cases below follow the same pattern with
			// their own bars.
			case RaceActionType.Privateering:
			case RaceActionType.ReinvestmentPeriod:
				{
					//Only valid if the player planets are suffering from low econons
					float amount = this.Race.GetLowestOfAnyPlanet( RCIBarType.Economic, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue );
					if ( amount >= 0 )
						return false;
				}
				break;
			case RaceActionType.MassDieOff:
			case RaceActionType.ChopShopping:
			case RaceActionType.SwordsToNeedles:
				{//Only valid if the player planets are suffering from low meds
					float amount = this.Race.GetLowestOfAnyPlanet( RCIBarType.Medical, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue );
					if ( amount >= 0 )
					{
						return false;
					}
				}
				break;
			case RaceActionType.GreenRevolution:
				{//Only valid if the player planets are suffering from low environ
					float amount = this.Race.GetLowestOfAnyPlanet( RCIBarType.Environmental, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue );
					if ( amount >= 0 )
					{
						return false;
					}
				}
				break;
			case RaceActionType.MartialLaw:
				{//Only valid if the player planets are suffering from low public order
					float amount = this.Race.GetLowestOfAnyPlanet( RCIBarType.PublicOrder, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue );
					if ( amount >= 0 )
					{
						return false;
					}
				}
				break;
			// The target must belong to this race and hold at least 4000 of the resource tied to
			// this surplus type. That is the amount DoActionMonthLogic consumes each month.
			case RaceActionType.SurplusMolybdenum_BioengineeringFoodBoost:
			case RaceActionType.SurplusCesium_MedicalMiracles:
			case RaceActionType.SurplusXenotime_ManufacturingOverdrive:
			case RaceActionType.SurplusPerovskite_EnhancedResearch:
			case RaceActionType.SurplusTerbium_SuperchargedSpacePower:
			case RaceActionType.SurplusUranium_ExplosiveGroundFirepower:
				{
					if ( this.TargetNode == null )
					{
						return false;
					}
					if ( this.TargetNode.Owner == null || this.TargetNode.Owner.Type != Race.TypeData.Type )
					{
						return false;
					}
					if ( this.TargetNode.Owner.State == null )
					{
						return false;
					}
					PlanetRawResourceType resource = PlanetRawResourceTypeData.GetResourceForSurplusAction( this.TypeData.Type );
					int amount = this.TargetNode.GetStoredResourceAmount( resource );
					//Only valid if the planet has a decent store of the resource - 4000 or more
					if ( amount < 4000 )
					{
						return false;
					}
				}
				break;
			case RaceActionType.HarvestSpaceJunk:
				break;
			// Valid only while the target's wellbeing multiplier is below 0.5.
			case RaceActionType.Andor_SendInAssistance:
				{
					//Only valid for planets that have crappy RCI ratings
					if ( this.TargetNode.GetWellbeingMultiplier() >= 0.5f )
					{
						return false;
					}
				}
				break;
			// These types, and any type not listed, add no checks of their own and reach the final
			// true.
			case RaceActionType.RaisingRCI_Environment:
			case RaceActionType.RaisingRCI_Economic:
			case RaceActionType.RaisingRCI_Medical:
			case RaceActionType.RaisingRCI_PublicOrder:
                break;
			case RaceActionType.AttackedPlayerNode:
				break;
			case RaceActionType.AttackedNonPlayerNode:
				break;
			case RaceActionType.FormedSocietyOfGentlepersons:
			case RaceActionType.LeftSocietyOfGentlepersons:
			case RaceActionType.FormedPerfectUtopia:
			case RaceActionType.LeftPerfectUtopia:
			case RaceActionType.FormedTechnocracy:
			case RaceActionType.TechnocracyHasFallen:
			case RaceActionType.ResearchScramble_TechRace:
				break;
			default:
				break;
		}
		#endregion



		//if all other things say that this is still valid, and they did not fail before now, then the final result is for this to be valid
		return true;
	}


	//returns true if the action is done
	public bool DoActionStepLogic( float effectiveDeltaTime )
	{
		#region Logic Updates
		//First off, any setup actions that are done on every single step
		if ( TypeData.IsAttackAction && TargetNode != null && ( TargetNode.Owner.Type != Race.TypeData.Type ) )
		{
			//note that we are at war indefinitely with each other, though
			//setting this makes it so we reset the War duration clock to keep it going, and that keeps it going forever
			Race.MonthMostRecentlyAtWarWithRace[TargetNode.Owner.Type] = (float)World.Instance.SolarMonths;
			// Both races get the current month as their most recent war with the other, so the war
			// timer restarts on every step for as long as the attack runs.
			TargetNode.Owner.State.MonthMostRecentlyAtWarWithRace[Race.TypeData.Type] = (float)World.Instance.SolarMonths;
		}

		// An action flagged NeverProgresses returns false here, before fleet dispatch and
		// completion, so this method never reports it finished.
		if ( TypeData.NeverProgresses )
			return false;

		#region Logic to make sure certain attack fleets are always auto-sent to attack targets
		// Fleets are sent only after GetNeedsToWaitMoreBeforeAttacking stops asking for a delay.
		// The first loop aims idle fleet nodes of this race whose lead armada may take attack
		// duty; nodes that already have a destination are left alone.
		if ( TypeData.SendsShipsAtTarget && GetNeedsToWaitMoreBeforeAttacking() == false )
		{
			for ( int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++ )
			{
				MetaMapNode otherNode = World.Instance.AllMetaMapNodes[i];
				if ( !otherNode.TypeData.IsFleetNode )
					continue;
				//If its already destined for something don't touch it
				if ( otherNode.Owner.Type != Race.TypeData.Type )
					continue;
				if ( otherNode.DefenseArmadas.Count <= 0 )
					continue;
				if ( otherNode.DefenseArmadas[0].GetPriority( otherNode ).GetData().AvailableForAttackDuty
					== false )
					continue;
				if ( otherNode.Destination != null )
					continue;
				otherNode.SetDestination( TargetNode );
			}
			// The second loop splits armadas off dockable nodes into new attack fleets aimed at
			// the target. Each armada moved is taken from index 0.
			for ( int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++ )
			{
				MetaMapNode otherNode = World.Instance.AllMetaMapNodes[i];
				if ( !otherNode.TypeData.IsDockableNode )
					continue;
				if ( otherNode.Owner.Type != Race.TypeData.Type )
					continue;
				// During Burlust turmoil the limit is 0, so every armada is split off. Otherwise,
				// with a limit of 3 and 4 armadas, two are sent (4 to 3 to 2) and two stay home.
				int preferredLimit = otherNode.TypeData.PreferredDefenseFleetSize;
				if ( Race.RemainingMonthsOfBurlustTurmoil > 0 )
					preferredLimit = 0;
				// A node holding fewer armadas than its limit keeps all of them.
				if ( otherNode.DefenseArmadas.Count <= 0 || otherNode.DefenseArmadas.Count < preferredLimit )
					continue;
				while ( otherNode.DefenseArmadas.Count > 0 && otherNode.DefenseArmadas.Count >= preferredLimit )
				{
					//split off the armadas from the larger fleet, and send it to the remote planet
					MetaMapNode newNode = MetaMapNode.CreateNewOnServerOnly( MetaMapNodeType.AttackFleet,
						otherNode.Location, otherNode.Owner );
					newNode.SetDestination( TargetNode );
					newNode.AddDefenseArmada( otherNode.DefenseArmadas[0] );
					otherNode.DefenseArmadas.RemoveAt( 0 );
				}
			}
		}
		#endregion
		#region race type specific logic
		//Then continue with the rest of the logic that's only relevant for certain race actions
		switch ( TypeData.Type )
		{
			// Each step re-finds the current intrusive installation and retargets to it. Returning
			// true here ends the action without reaching DoCompletionLogic below. A ship is
			// launched only when none is already being sent.
			case RaceActionType.SabotageIntrusiveSpaceInstallation:
				{
					MetaMapNode intrusive = Race.FindIntrusiveSpaceInstallation();
					if ( intrusive == null )
						return true;
					TargetNode = intrusive;
					RelatedRaceType = TargetNode.Owner.Type;
					//We need to find a nearby piracy or a strike fleet and then launch it at the target
					MetaMapNode sendingNode = Race.GetPicketOrRaidArmada();
					if ( sendingNode == null )
						return true;   //No more homicidal unemployed pirates, consider this to be a success
					if ( Race.GetAmSendingShipAfterIntrusiveSpaceInstallation() == false )
						Race.SendPicketOrRaidShipAfterIntrusiveSpaceInstallation();
					break;
				}
		}
		#endregion

		#endregion

		#region Completion Logic
		// Reaching zero finishes the action. DevelopSpacefaringTechnology grants spacefaring
		// status before the shared completion logic runs.
		if ( RemainingMonths <= 0 )
		{
			if ( TypeData.Type == RaceActionType.DevelopSpacefaringTechnology )
				Race.DoGainedSpacefaringLogic( false, true, false );
			DoCompletionLogic();
            return true;
        }
		#endregion

		return false;
	}


	//At completion of the action, as it is removed from the action queue
	//this is your chance to do a final logic step
	public void DoCompletionLogic()
	{
		// The flag is set before any effect runs, so a second call, for example from a caller that
		// ends the action separately, does nothing.
		if ( this.DidComplete )
			return; //just in case
		this.DidComplete = true; //just in case

        #region General Completion Logic
        //This is for actions that build stuff like outposts
        if ( this.TypeData.ConstructsThisType != MetaMapNodeType.None )
		{
			// Needs both a compatible owned planet and a nearby build site; if either lookup gives
			// null, no fleet is made. The fleet carries the outpost type to build and one fresh
			// armada of the race.
			MetaMapNode toSpawnFrom = this.Race.GetMostCompatibleOwnedPlanet();
			if ( toSpawnFrom != null )
			{
				MetaMapNode target = toSpawnFrom.GetNearbyNodeToBuildNewOutpost();
				if ( target != null )
				{
					MetaMapNode newFleet = MetaMapNode.CreateNewOnServerOnly( MetaMapNodeType.OutpostBuildingFleet,
						toSpawnFrom.Location, toSpawnFrom.Owner );
					newFleet.SetDestination( target );
					newFleet.OutpostTypeToConstruct = this.TypeData.ConstructsThisType;
					newFleet.AddDefenseArmada( this.Race.CreateNewRaceArmada() );
                }
			}
		}

		//Constructs an outpost from a moon
		if ( this.TypeData.ConstructsOutOfMoon != MetaMapNodeType.None )
		{
			// One uncolonized moon is used up from the stockpile, and a node of the
			// ConstructsOutOfMoon type starts at that planet, heading for TargetNode.
			MetaMapNode nodeUncolonizedMoon = this.Race.GetPlanetWithResource( StockpileItemType.UncolonizedMoons );
			if ( nodeUncolonizedMoon != null )
			{
				nodeUncolonizedMoon.Stockpile[ StockpileItemType.UncolonizedMoons ]--;

				MetaMapNode newFleet = MetaMapNode.CreateNewOnServerOnly( this.TypeData.ConstructsOutOfMoon, nodeUncolonizedMoon.Location, nodeUncolonizedMoon.Owner );
				newFleet.SetDestination( this.TargetNode );
			}
		}
		// The value is the radius handed to DestroyAllNodesWithin around the race's most
		// compatible planet. Gas giant ignition also raises its notification first.
		if ( this.TypeData.DoesMetaMapAOEOnCompletion > 0 )
		{
			//Generically do a meta node destroying type thing where it goes out and blows up metamap 
			//structures as it makes its way around a planet
			MetaMapNode toSpawnFrom = this.Race.GetMostCompatibleOwnedPlanet();
			if ( toSpawnFrom != null )
			{
                if(this.TypeData.Type == RaceActionType.EvuckGasGiantIgnition)
                    NotificationTypeData.Hook_GasGiantBoom(toSpawnFrom);
				toSpawnFrom.DestroyAllNodesWithin( this.TypeData.DoesMetaMapAOEOnCompletion );
			}
		}
		#endregion
		#region upon completion actions
		  //We got to the end - do stuff that happens at the conclusion
		switch ( this.TypeData.Type )
		{
			// The disease that was applied is stored so placeholder {1} can name it.
			case RaceActionType.EvuckInfectEnemyPlanet:
				if ( this.TargetNode != null )
					this.RelatedDiseaseType = this.TargetNode.InfectWithRandomEligibleDisease();
				break;
			// Steals between 25% and 50% of techs from the target owner and keeps the returned
			// percentage for placeholder {3}.
			case RaceActionType.EvuckTechnologySpyProbes:
				{
					int largestPercentage = Race.StealTechsFrom( TargetNode.Owner.Type, Configuration.PermanentRandom.NextFloat( 0.25f,
						0.5f ) );
					this.RelatedInt = largestPercentage;
				}
				break;
		}
		#endregion
	}

	#endregion

	#region monthly logic
	/// <summary>
	/// Does nothing once the countdown is at zero or below, so per-month effects stop as soon as
	/// the action can complete.
	/// </summary>
	public void DoActionMonthLogic( int Month )
	{
		if ( RemainingMonths <= 0 )
			return;

		//****Monthly Logic****
		bool slowedDownDueToSpacefaring = false;
		// Development is cut short when there is at most one spacefaring race and at least 1800
		// game seconds have passed, or when any race that DoForRacesMeeting visits owns four or
		// more planets.
		if ( TypeData.Type == RaceActionType.DevelopSpacefaringTechnology )
		{
			if ( World.Instance.GetNumberOfSpacefaringRaces() <= 1 && World.Instance.GetGameSecond() >= 1800 )
			{
				slowedDownDueToSpacefaring = true;
			}
            else
            {
                int highestNumberOfPlanetsOwned = 0;
                World.Instance.DoForRacesMeeting(null, (RaceState race) =>
                {
                    int planetCount = race.GetNumberOfOwnedPlanets(false);
                    if (planetCount > highestNumberOfPlanetsOwned)
                        highestNumberOfPlanetsOwned = planetCount;
                });
                if (highestNumberOfPlanetsOwned >= 4) 
                {
                    slowedDownDueToSpacefaring = true;
                }
            }
        }
		// A slowed action loses 40 tenths per call, clamped at zero. For example, 95 becomes 55,
		// then 15, then 0 over three calls.
		if ( slowedDownDueToSpacefaring )
		{
			//these months started long ago; the primitive no longer cares one way or the other about completing it
			this.RemainingMonths -= 40;
			if ( RemainingMonths < 0 )
				RemainingMonths = 0;
		}
		else
			RemainingMonths--;

		#region Cross-race Attitude effects
		// Every other race that owns planets shifts its attitude toward this race with the
		// gas-giant factor, unless this race's attitude toward it is -100 or lower. The inner
		// switch repeats the outer type test.
		if ( TypeData.Type == RaceActionType.EvuckGasGiantIgnition )
		{
			for ( int i = 0; i < World.Instance.Races.Count; i++ )
			{
				RaceState OtherRace = World.Instance.Races[i];
				if ( OtherRace.TypeData.Type == RaceType.None || OtherRace.TypeData.Type == Race.TypeData.Type )
					continue;
				//Only if the other race has planets
				if ( OtherRace.GetNumberOfOwnedPlanets( true ) <= 0 )
				{
					continue;
				}
				float myCurrentAttitude = Race.GetAttitude( OtherRace.TypeData.Type );
				//Don't do anything if we're at low levels of XP with them.
				if ( myCurrentAttitude <= -100f )
				{
					continue;
				}
				switch ( TypeData.Type )
				{
					case RaceActionType.EvuckGasGiantIgnition:
						OtherRace.ShiftAttitude( Race.TypeData.Type, AttitudeFactorType.GasGiantIgnitionAttempt, 2.2f, false );
						break;
				}
			}
		}
		#endregion
		#region One race to all other races attitude effects
		// Each other race shifts by 0.1 per month: races flagged InvertedPity use the inverted
		// factor, and the rest use ordinary pity unless this race is flagged NobodyPitiesMe.
		if ( TypeData.CausesPity == true )
		{
			for ( int i = 0; i < World.Instance.Races.Count; i++ )
			{
				RaceState otherRace = World.Instance.Races[i];
				if ( otherRace == Race )
					continue;
				if ( otherRace.TypeData.InvertedPity )
					otherRace.ShiftAttitude( Race.TypeData.Type, AttitudeFactorType.InvertedPity, 0.1f, false );
				else if ( !Race.TypeData.NobodyPitiesMe )
					otherRace.ShiftAttitude( Race.TypeData.Type, AttitudeFactorType.Pity, 0.1f, false );
			}
		}
		#endregion
		#region piracy
		// Runs on months divisible by the interval and once more when one tenth is left after this
		// call's decrement. For example, with an interval of 12, months 12, 24 and so on each add
		// a base.
		if ( this.TypeData.AddsPirateBaseEveryXMonths != 0 &&
			 ( Month % TypeData.AddsPirateBaseEveryXMonths == 0 || RemainingMonths == 1 ) )
		{
			//Add a new pirate base - unique because of this particular action!
			World.Instance.AddNewPirateBase( this.Race.TypeData.Type, RaceActionType.PirateBaseFormed_PiraticalExodus );
		}
		#endregion
		#region attack attitude equalization
		// While the attack runs, the target owner and this race each shift their attitude toward
		// the other with the War factor, by 0.1 per month.
		if ( this.TypeData.IsAttackAction && this.TargetNode != null && this.TargetNode.Owner != this.Race.TypeData && this.TargetNode.Owner.Type != RaceType.None )
		{
			this.TargetNode.Owner.State.ShiftAttitude( Race.TypeData.Type, AttitudeFactorType.War, 0.1f, false );
			Race.ShiftAttitude( TargetNode.Owner.Type, AttitudeFactorType.War, 0.1f, false );
		}
		#endregion
		switch ( this.TypeData.Type )
		{
			// The interval starts at 6 and drops by 1 for each dockable with a positive
			// construction multiplier, or by 0.5 when its event halves outposts, with a floor of
			// 1. For example, two normal docks and one halved give 3.5, rounded up to 4.
			case RaceActionType.ReinvestmentPeriod:
				{
					float monthInterval = 6;
					Race.DoForDockables( (node) =>
					{
						if ( node.GetDefenseShipConstructionMultiplier( false ) <= 0 )
						{
							//not going to really count, report non-impact instead
							return;
						}
						//Real build time
						if ( node.CurrentEvent != null && node.CurrentEvent.Type.GetData().MakesOutpostHalfAsEffective )
						{
							monthInterval -= 0.5f;
						}
						else
						{
							monthInterval -= 1;
						}
					} );
					if ( monthInterval < 1f )
						monthInterval = 1;
					//Remaidning time works out to this:
					int remaining = Mathf.FloorToInt((float)World.Instance.SolarMonths) - 
						Mathf.FloorToInt(StartTime);
					// Whole months elapsed since StartTime decide the payout: on multiples of the
					// interval, starting at 0, every planet gains 1 economic. In TechRace_EXP2
					// mode every other month gives 2.
					if ( ( remaining ) % Mathf.CeilToInt(monthInterval) == 0 )
					{
						Race.DoForPlanets( delegate ( MetaMapNode planet )
						{
							planet.ShiftRCIValue(RCIBarType.Economic, 1, false);
						});
					}
                    else if(World.Instance.GameMode == GameModeType.TechRace_EXP2)
                    {
                        Race.DoForPlanets(delegate (MetaMapNode planet)
                        {
                            planet.ShiftRCIValue(RCIBarType.Economic, 2, false);
                        });
                    }
				}
				break;
			// Each planet with at least 10 ground soldiers turns 10 of them into civilians and
			// gains 3 medical; planets with fewer are skipped.
			case RaceActionType.SwordsToNeedles:
				{
					int requiredAmount = 10;
					Race.DoForPlanets( delegate ( MetaMapNode planet )
					{
						if ( planet.Population[ProfessionType.GroundSoldiers] < requiredAmount )
						{
							return;
						}
						planet.Population[ProfessionType.GroundSoldiers] -= requiredAmount;
						planet.Population[ProfessionType.Civilians] += requiredAmount;
						planet.ShiftRCIValue(RCIBarType.Medical, 3, false);
					} );
				}
				break;
			case RaceActionType.MassDieOff:
			case RaceActionType.ChopShopping:
				{
					// MassDieOff pays medical every 3 elapsed months and ChopShopping every 4,
					// with the same TechRace_EXP2 fallback as the other interval effects.
					int shiftMonths = 4;
					if ( this.TypeData.Type == RaceActionType.MassDieOff )
						shiftMonths = 3;
					int remaining = Mathf.FloorToInt((float)World.Instance.SolarMonths) - 
						Mathf.FloorToInt(StartTime);
					if ( ( remaining ) % shiftMonths == 0 )
					{
						Race.DoForPlanets( delegate ( MetaMapNode planet )
						{
							planet.ShiftRCIValue(RCIBarType.Medical, 1, false);
						});
					}
                    else if (World.Instance.GameMode == GameModeType.TechRace_EXP2)
                    {
                        Race.DoForPlanets(delegate (MetaMapNode planet)
                        {
                            planet.ShiftRCIValue(RCIBarType.Medical, 2, false);
                        });
                    }
                }
				break;
			// Same interval rule as ReinvestmentPeriod, applied to the environmental bar.
			case RaceActionType.GreenRevolution:
				{
					float monthInterval = 6;
					Race.DoForDockables( (node) =>
					{
						if ( node.GetDefenseShipConstructionMultiplier( false ) <= 0 )
							return;
						//Real build time
						if ( node.CurrentEvent != null && node.CurrentEvent.Type.GetData().MakesOutpostHalfAsEffective )
						{
							monthInterval -= 0.5f;
						}
						else
						{
							monthInterval -= 1;
						}
					} );
					if ( monthInterval < 1f )
						monthInterval = 1;
					//Remaidning time works out to this:
					int remaining = Mathf.FloorToInt((float)World.Instance.SolarMonths) - 
						Mathf.FloorToInt(StartTime);
					if ( ( remaining ) % Mathf.CeilToInt(monthInterval) == 0 )
					{
						Race.DoForPlanets( delegate ( MetaMapNode planet )
						{
							planet.ShiftRCIValue(RCIBarType.Environmental, 1, false);
						});
					}
                    else if (World.Instance.GameMode == GameModeType.TechRace_EXP2)
                    {
                        Race.DoForPlanets(delegate (MetaMapNode planet)
                        {
                            planet.ShiftRCIValue(RCIBarType.Environmental, 2, false);
                        });
                    }
                }
				break;
			case RaceActionType.MartialLaw:
				{
					// A fixed 60-month interval. On those months each planet with negative public
					// order loses up to 20 ground soldiers, gains 20 public order, and adds a
					// pirate base when its owner is not flagged IsNotPiratical.
					int monthInterval = Mathf.CeilToInt( 60f );
					int remaining = Mathf.FloorToInt((float)World.Instance.SolarMonths) - 
						Mathf.FloorToInt(StartTime);
					if ( ( remaining ) % monthInterval == 0 )
					{
						Race.DoForPlanets( delegate ( MetaMapNode planet )
						{
							//do nothing if it's already going to be good
							if ( planet.GetRCIImpact( RCIBarType.PublicOrder,
								RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue ) >= 0 )
								return;
							int populationDies = planet.Population[ProfessionType.GroundSoldiers];
							if ( populationDies > 20 )
								populationDies = 20;
							planet.KillPopulation( ProfessionType.GroundSoldiers, populationDies, false, true, false, false );
							planet.ShiftRCIValue(RCIBarType.PublicOrder, 20, false);
							if ( !(planet.Owner.IsNotPiratical) )
								World.Instance.AddNewPirateBase( Race.TypeData.Type, RaceActionType.PirateBaseFormed_MartialLaw );
						});
					}
                    else if (World.Instance.GameMode == GameModeType.TechRace_EXP2)
                    {
                        Race.DoForPlanets(delegate (MetaMapNode planet)
                        {
                            //do nothing if it's already going to be good
                            if (planet.GetRCIImpact(RCIBarType.PublicOrder,
                                RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) >= 0)
                                return;
							planet.ShiftRCIValue(RCIBarType.PublicOrder, 2, false);
						});
                    }
                }
				break;
                case RaceActionType.TechnologyHasBeenResearched:
                case RaceActionType.SkylaxianElection:
                case RaceActionType.HiveQueenMoodSwing:
			case RaceActionType.HiveQueenMoonRemainsStable:
				case RaceActionType.EvuckTechnologySpyProbes:
			case RaceActionType.BoarineRegentDiesFromOldAge:
					break;
			// Scans the bars from Economic up to Length and keeps the lowest, with ties going to
			// the earlier bar, then raises it by 1. How the target owner answers depends on its
			// race: grateful by 2, resentful by 2, or grateful by 1 for all others.
			case RaceActionType.Andor_SendInAssistance:
				{
					RCIBarType lowest = RCIBarType.None;
					//find the lowest for the action race
					for ( RCIBarType checkBar = RCIBarType.Economic; checkBar < RCIBarType.Length; checkBar++ )
					{
						if ( lowest == RCIBarType.None ||
							this.TargetNode.GetRCIImpact( checkBar, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue ) < this.TargetNode.GetRCIImpact( lowest, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue ) )
							lowest = checkBar;
					}
					//Do the action
					this.TargetNode.ShiftRCIValue( lowest, 1, false );
					//Shift Attitudes
					Race.ShiftAttitude( this.TargetNode.Owner.Type, AttitudeFactorType.HappyToAssist, 2f, false );
					switch ( this.TargetNode.Owner.Type )
					{
						case RaceType.Peltian:
						case RaceType.Skylaxian:
						{
							this.TargetNode.Owner.State.ShiftAttitude(Race.TypeData.Type, AttitudeFactorType.GratefulForAssistance, 2f, false);
						}
							break;
						case RaceType.Boarine:
						case RaceType.Burlust:
						case RaceType.Evuck:
							this.TargetNode.Owner.State.ShiftAttitude( Race.TypeData.Type, AttitudeFactorType.ResentfulOfAssistance, 2f, false );
							break;
						default:
							this.TargetNode.Owner.State.ShiftAttitude( Race.TypeData.Type, AttitudeFactorType.GratefulForAssistance, 1f, false );
							break;
					}
				}
				break;
				case RaceActionType.Andor_PacifyPirateBase:
					break;
				// A planet is skipped only when its owner is not the related race and that owner's
				// attitude toward this race is under 50. Removing a demonstrator before converting
				// an insurgent keeps the converted one for at least a month.
				case RaceActionType.Andor_SpreadFederationPropaganda:
				{
					World.Instance.DoForPlanets( delegate( MetaMapNode planet )
					{
						if ( planet.Owner != RaceTypeExtensionMethods.GetData( this.RelatedRaceType ) && planet.Owner.State.GetAttitude( Race.TypeData.Type ) < 50 )
							return;
						//Count down Anti
						if ( planet.Stockpile[StockpileItemType.AntiFederationDemonstrators] >= 1 )
							planet.Stockpile[StockpileItemType.AntiFederationDemonstrators]--;
						//insurgents become demonstrators
						if ( planet.Stockpile[StockpileItemType.AntiFederationInsurgents] >= 1 )
						{
							planet.Stockpile[StockpileItemType.AntiFederationInsurgents]--;
							planet.Stockpile[StockpileItemType.AntiFederationDemonstrators]++;
						}
					} );
				}
					break;
				case RaceActionType.Andor_DestroyAssassins:
					break;
			// Each month this race resents the installation's owner by 0.1, unless the
			// installation is player-owned.
			case RaceActionType.SabotageIntrusiveSpaceInstallation:
				{
					//Find the intrusive space instalatlion
					MetaMapNode intrusive = Race.FindIntrusiveSpaceInstallation();

					if ( intrusive == null )
						return;
					if ( intrusive.GetIsPlayerOwned( true ) == false )
						Race.ShiftAttitude( intrusive.Owner.Type, AttitudeFactorType.ResentfulOfIntrusionIntoLocalSpace, 0.1f, false );
				}
					break;
			// Junk drops by 5 and is clamped at 0, so 3 becomes 0. Armada timers above zero drop
			// by one but stay at least 1, so a timer at 1 stays at 1.
			case RaceActionType.HarvestSpaceJunk:
				{
					Race.DoForPlanets( delegate( MetaMapNode planet )
					{
						if ( planet.SpaceJunkBuildup <= 0 )
							return;
						
						planet.SpaceJunkBuildup -= 5;
						if ( planet.SpaceJunkBuildup < 0 )
							planet.SpaceJunkBuildup = 0;

						//Add the bonus
						if ( planet.ArmadaImprovementMonthsRemaining > 0 )
						{
							planet.ArmadaImprovementMonthsRemaining--;
							// clamp to a minimum of 1
							if ( planet.ArmadaImprovementMonthsRemaining < 1 )
								planet.ArmadaImprovementMonthsRemaining = 1;
						}
						//Reduce improvementmonths time somethings as well
						if ( planet.ArmadaConstructionMonthsRemaining > 0 )
						{
							planet.ArmadaConstructionMonthsRemaining--;
							// clamp to a minimum of 1
							if ( planet.ArmadaConstructionMonthsRemaining < 1 )
								planet.ArmadaConstructionMonthsRemaining = 1;
						}
					} );
				}
				break;
				case RaceActionType.RaisingRCI_Environment:
				case RaceActionType.RaisingRCI_Economic:
				case RaceActionType.RaisingRCI_Medical:
				case RaceActionType.RaisingRCI_PublicOrder:
					// Each RaisingRCI type maps to its own bar and raises it on TargetNode by 0.5
					// per month.
					RCIBarType bar = RCIBarType.None;
					switch(TypeData.Type)
					{
						case RaceActionType.RaisingRCI_Economic:
							bar = RCIBarType.Economic;
							break;
						case RaceActionType.RaisingRCI_Environment:
							bar = RCIBarType.Environmental;
							break;
						case RaceActionType.RaisingRCI_Medical:
							bar = RCIBarType.Medical;
							break;
						case RaceActionType.RaisingRCI_PublicOrder:
							bar = RCIBarType.PublicOrder;
							break;
					}
					TargetNode.ShiftRCIValue( bar, 0.5f, false );
					break;
			// Consumes 4000 of the resource each month that enough is stored. Within this method
			// only Cesium gives something back, 3 medical; the other surplus types consume the
			// resource with no further effect here.
			case RaceActionType.SurplusMolybdenum_BioengineeringFoodBoost:
			case RaceActionType.SurplusCesium_MedicalMiracles:
			case RaceActionType.SurplusXenotime_ManufacturingOverdrive:
			case RaceActionType.SurplusPerovskite_EnhancedResearch:
			case RaceActionType.SurplusTerbium_SuperchargedSpacePower:
			case RaceActionType.SurplusUranium_ExplosiveGroundFirepower:
				{
					if ( TargetNode != null )
					{
						PlanetRawResourceType resource = PlanetRawResourceTypeData.GetResourceForSurplusAction( this.TypeData.Type );
						int amount = this.TargetNode.GetStoredResourceAmount( resource );
						if ( amount >= 4000 )
						{
							//consume it up to that limit
							TargetNode.AddToStoredResourceAmount( resource, -4000 );
							switch ( this.TypeData.Type )
							{
								case RaceActionType.SurplusCesium_MedicalMiracles:
									TargetNode.ShiftRCIValue( RCIBarType.Medical, 3, false );
									break;
								case RaceActionType.SurplusMolybdenum_BioengineeringFoodBoost:
								case RaceActionType.SurplusXenotime_ManufacturingOverdrive:
								case RaceActionType.SurplusPerovskite_EnhancedResearch:
								case RaceActionType.SurplusTerbium_SuperchargedSpacePower:
								case RaceActionType.SurplusUranium_ExplosiveGroundFirepower:
									break;

							}
						}
					}
				}
				break;
			// For each race with attitude of at least 10 toward this one, and each race this one
			// dislikes below -50, the friend shifts toward the disliked race by 0.1 per started
			// hundred. An attitude of -75 gives 0.1, and -150 gives 0.2.
			case RaceActionType.BurlustSpreadHate:
				{
					//For each ally, spread some hate around to the other race they aren't fond of
					Race.DoForRaces(
						delegate( RaceState OtherRace1 )
						{
							//If this is the first race, and they are allied to the second race
							if ( OtherRace1 != Race && OtherRace1.GetAttitude( Race.TypeData.Type ) >= 10 )
							{
								Race.DoForRaces(
									delegate( RaceState OtherRace2 )
									{
										if ( OtherRace2 != Race && OtherRace1 != Race
											&& Race.GetAttitude( OtherRace2.TypeData.Type ) < -50 )
										{
											float amountToGain = 0.1f * Mathf.CeilToInt( -Race.GetAttitude( OtherRace2.TypeData.Type ) / 100 );
											OtherRace1.ShiftAttitude( OtherRace2.TypeData.Type,
												AttitudeFactorType.HateSpreadFromBurlusts,
												amountToGain, false );
										}
									} );
							}
						} );
				}
				break;
			// Mirrors the hate spread for races this one likes above 50. An attitude of 80 gives
			// 0.1, and 180 gives 0.2.
			case RaceActionType.AndorSpreadLove:
				{
					//For each ally, spread some love around to the other race they are fond of
					Race.DoForRaces(
						delegate( RaceState OtherRace1 )
						{
							//If this is the first race, and they are allied to the second race
							if ( OtherRace1 != Race && OtherRace1.GetAttitude( Race.TypeData.Type ) >= 10 )
							{
								Race.DoForRaces(
									delegate( RaceState OtherRace2 )
									{
										if ( OtherRace2 != Race && OtherRace1 != Race
											&& Race.GetAttitude( OtherRace2.TypeData.Type ) > 50 )
										{
											float amountToGain = 0.1f * Mathf.CeilToInt( Race.GetAttitude( OtherRace2.TypeData.Type ) / 100 );
											OtherRace1.ShiftAttitude( OtherRace2.TypeData.Type,
												AttitudeFactorType.LoveSpreadFromAndors,
												amountToGain, false );
										}
									} );
							}
						} );
				}
				break;
			case RaceActionType.EvuckSpreadMistrust:
				{
					// Negative influence scales the amount by started hundreds, so an influence of
					// -200 gives 0.2. Zero or positive influence gives 0.1. The floor keeps the
					// amount at 0.1 or more.
					float amountToGain = 0.1f * ( ( Race.Influence < 0 ) ? Mathf.CeilToInt( -Race.Influence / 100 ) : 1 );
					if ( amountToGain < 0.1f )
						amountToGain = 0.1f;
					Race.DoForRaces(
						delegate( RaceState OtherRace1 )
						{
							// Each non-Federation race with attitude of at least 10 toward this
							// one gets the influence shift, then shifts its attitude toward each
							// Federation member.
							if ( OtherRace1 != Race && OtherRace1.CurrentAlliance != AllianceType.Federation && OtherRace1.GetAttitude( Race.TypeData.Type ) >= 10 )
							{
								OtherRace1.ShiftInfluence( InfluenceFactorType.MistrustSpreadFromEvucks, amountToGain, false );
								Race.DoForRaces(
									delegate( RaceState OtherRace2 )
									{
										if ( OtherRace2 != Race && OtherRace1 != Race
											&& OtherRace2.CurrentAlliance == AllianceType.Federation )
										{
											OtherRace1.ShiftAttitude( OtherRace2.TypeData.Type,
												AttitudeFactorType.MistrustSpreadFromEvucks,
												amountToGain, false );
										}
									} );
							}
						} );
				}
				break;
			case RaceActionType.ThoraxianSpreadFear:
				{
					Race.DoForRaces(
						delegate( RaceState OtherRace1 )
						{
							    // The amount is worked out separately for each race from its own
							    // attitude toward this race: 0.1 per started 50 below zero. For
							    // example, -120 gives 0.3.
							    float otherRace1XP = OtherRace1.GetAttitude( Race.TypeData.Type );
							float amountToGain = 0.1f * ( ( otherRace1XP < 0 ) ? Mathf.CeilToInt( ( -otherRace1XP ) / 50 ) : 1 );
							if ( amountToGain < 0.1f )
								amountToGain = 0.1f;
							// Applies to every other race outside the Federation except Burlust,
							// with no attitude threshold.
							if ( OtherRace1 != Race && OtherRace1.CurrentAlliance != AllianceType.Federation && OtherRace1.TypeData.Type != RaceType.Burlust )
							{
								OtherRace1.ShiftInfluence( InfluenceFactorType.FearSpreadFromThoraxians, amountToGain, false );
								Race.DoForRaces(
									delegate( RaceState OtherRace2 )
									{
										if ( OtherRace2 != Race && OtherRace1 != Race
											&& OtherRace2.CurrentAlliance == AllianceType.Federation )
										{
											OtherRace1.ShiftAttitude( OtherRace2.TypeData.Type,
												AttitudeFactorType.FearSpreadFromThoraxians,
												amountToGain, false );
										}
									} );
							}
						} );
				}
				break;
			case RaceActionType.PeltianSpreadCalm:
				{
					// Positive influence adds 0.05 per started 300, so an influence of 600 gives
					// 0.1. Otherwise the amount is 0.05.
					float amountToGain = 0.05f * ( ( Race.Influence > 0 ) ? Mathf.CeilToInt( (Race.Influence ) / 300 ) : 1 );
					if ( amountToGain < 0.05f )
						amountToGain = 0.05f;
					Race.DoForRaces(
						delegate( RaceState OtherRace1 )
						{
							if ( OtherRace1 != Race && OtherRace1.CurrentAlliance != AllianceType.Federation && OtherRace1.GetAttitude( Race.TypeData.Type ) >= 10 )
							{
								OtherRace1.ShiftInfluence( InfluenceFactorType.CalmSpreadFromPeltians, amountToGain, false );
								Race.DoForRaces(
									delegate( RaceState OtherRace2 )
									{
										if ( OtherRace2 != Race && OtherRace1 != Race
											&& OtherRace2.CurrentAlliance == AllianceType.Federation )
										{
											OtherRace1.ShiftAttitude( OtherRace2.TypeData.Type,
												AttitudeFactorType.CalmSpreadFromPeltians,
												amountToGain, false );
										}
									} );
							}
						} );
				}
				break;
			// Needs this race to be in an alliance. Each fellow member with mutual attitude of at
			// least 10 gets one building of the matching type on each of its planets, while built
			// plus recently destroyed buildings stay under the per-planet maximum. The owner's
			// stats are recalculated after each building added.
			case RaceActionType.SkylaxianSpreadScience:
			case RaceActionType.AcutianSpreadIndustry:
			case RaceActionType.BoarineSpreadDefenses:
                //For each other race in the same alliance that likes us (and we like), add a building on their planets
                if ( Race.CurrentAlliance != AllianceType.None )
				{
					Race.DoForRaces(
						delegate( RaceState OtherRace1 )
						{
							if ( OtherRace1 != Race && OtherRace1.CurrentAlliance == Race.CurrentAlliance
								&& Race.GetAttitude( OtherRace1.TypeData.Type) >= 10
								&& OtherRace1.GetAttitude( Race.TypeData.Type ) >= 10 )
							{
								NodeBuildingType buildingType = NodeBuildingType.None;
								switch ( TypeData.Type )
								{
									case RaceActionType.SkylaxianSpreadScience:
										buildingType = NodeBuildingType.SkylaxianMicroLab;
										break;
									case RaceActionType.AcutianSpreadIndustry:
										buildingType = NodeBuildingType.AcutianMicroFactory;
										break;
									case RaceActionType.BoarineSpreadDefenses:
										buildingType = NodeBuildingType.BoarineGroundDefenseTurret;
										break;
								}
								if ( buildingType != NodeBuildingType.None )
								{
									OtherRace1.DoForPlanets( delegate( MetaMapNode Planet )
									{
										if ( Planet.Buildings[buildingType] +
											Planet.GetRecentlyDestroyedBuildingCount( buildingType ) < buildingType.GetData().MaxPerPlanet )
										{
											Planet.Buildings[buildingType]++;
											Planet.Owner.State.RecalculatePreCyclePerCycleStuff();
											Planet.Owner.State.RecalculateHullAndShieldMultipliers( false );
										}
									} );
								}
							}
						} );
				}
				break;
			case RaceActionType.GrumbleAboutHydral:
				// Applies only below -100 influence, and grows with the distance below it: an
				// influence of -150 gives 50, scaled to a 0.5 shift.
				float influenceToGainFromGrumbling = - ( Race.Influence + 100f );
				if ( influenceToGainFromGrumbling <= 0 )
				{
					return;
				}
				Race.ShiftInfluence( InfluenceFactorType.BetrayalFromWithinFederation_GrumbleAboutHydral,
					influenceToGainFromGrumbling * 0.01f,
					false );
				break;
			// Needs at least 50 influence and a non-negative grumbling factor. The factor then
			// drops by 0.1 a month, clamped at zero, so 0.05 becomes 0.
			case RaceActionType.WarmUpToHydral:
				if ( Race.Influence < 50f )
				{
					return;
				}
				if (Race.InfluenceFactors[InfluenceFactorType.BetrayalFromWithinFederation_GrumbleAboutHydral] < 0)
				{
					return;
				}
				Race.InfluenceFactors[ InfluenceFactorType.BetrayalFromWithinFederation_GrumbleAboutHydral ] -= 0.1f;
				if ( Race.InfluenceFactors[InfluenceFactorType.BetrayalFromWithinFederation_GrumbleAboutHydral] < 0f )
				    Race.InfluenceFactors[ InfluenceFactorType.BetrayalFromWithinFederation_GrumbleAboutHydral ] = 0f;
				break;
            case RaceActionType.CollaborateOnSelfImprovement:
                // This race always qualifies. Another race qualifies when neither side has
                // negative attitude toward the other, neither is attacking the other, and it owns
                // a planet with some bar below -100. Every planet of each qualifying race then
                // gains 0.01 on every bar.
                World.Instance.DoForRacesMeeting(null, (OtherRace) =>
                {
                    bool isValid = false;
                    if (OtherRace.TypeData.Type == Race.TypeData.Type)
                        isValid = true;
                    else
                    {
                        if (OtherRace.GetAttitude(Race.TypeData.Type) < 0f)
                        {
                            //nope
                        }
                        else if (Race.GetAttitude(OtherRace.TypeData.Type) < 0f)
                        {
                            //nope
                        }
                        else if (Race.GetIsAttacking(OtherRace))
                        {
                            //nope
                        }
                        else if (OtherRace.GetIsAttacking(Race))
                        {
                            //nope
                        }
                        else
                        {
                            bool foundValidOtherPlanet = false;
                            OtherRace.DoForPlanets(delegate (MetaMapNode planet)
                            {
                                if (foundValidOtherPlanet) //don't bother looking
                                    return;
                                for (RCIBarType type = RCIBarType.Economic; type < RCIBarType.Length; type++)
                                {
                                    if (planet.GetRCIImpact(type, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) >= -100f)
                                    {
                                        continue;
                                    }
                                    foundValidOtherPlanet = true;
                                    break;
                                }
                            });

                            if (foundValidOtherPlanet)
                                isValid = true;
                        }
                    }

                    if (!isValid)
                        return;

                    OtherRace.DoForPlanets(delegate (MetaMapNode planet)
                    {
                        for (RCIBarType type = RCIBarType.Economic; type < RCIBarType.Length; type++)
                            planet.ShiftRCIValue(type, 0.01f, false);
                    });
                });
				break;
			case RaceActionType.Embargo:
				// Targets only races this one has negative attitude toward, and only when one of
				// their planets is above 25 economic. Every planet of such a race then loses 0.01
				// economic.
				World.Instance.DoForRacesMeeting(null, delegate( RaceState OtherRace )
				{
					if ( OtherRace.TypeData.Type == Race.TypeData.Type )
						return; //Nope..
					float attitudeWithHyrdal = Race.GetAttitude( OtherRace.TypeData.Type );
					//No weighting until hydral has negative attitude
					if ( attitudeWithHyrdal >= 0f )
						return;
					bool foundValidOtherPlanet = false;
					OtherRace.DoForPlanets( delegate( MetaMapNode planet )
					{
						if ( foundValidOtherPlanet ) //don't bother looking
							return;
						if (planet.GetRCIImpact(RCIBarType.Economic,
							RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) <= 25)
							return;
						foundValidOtherPlanet = true;
					} );
					if ( !foundValidOtherPlanet )
						return;
					OtherRace.DoForPlanets( delegate( MetaMapNode planet )
					{
						planet.ShiftRCIValue( RCIBarType.Economic, -0.01f, false );
					} );
				});
				break;
			default:
				break;
		}
	}
	#endregion
	#region just chosen logic

	//Ran once, immediately upon being chosen
	public void DoActionJustChosenLogic()
	{
	}
	#endregion
	#region action start logic
	//Performed once, the moment this action gets started
	public void DoActionStartLogic( BleatType OverrideBleatType )
	{
		// Starting an attack costs standing with every honorable race except the attacker, by 2
		// with the Warmonger factor. What follows may draw other races into the war, redirect
		// raiding fleets, and announce the war.
		if ( this.TypeData.IsAttackAction )
		{
			RacialBleat newBleat;

			World.Instance.DoForRacesMeeting(null, delegate( RaceState race )
			{
				if ( !race.TypeData.IsHonorable )
					return;
				//Skip ourselves
				if ( race == Race )
					return;
				race.ShiftAttitude( Race.TypeData.Type, AttitudeFactorType.Warmonger, 2f, false );
			});

			if ( TargetNode != null && TargetNode.Owner != null && TargetNode.Owner.State != null )
			{
				// A Skylaxian attacker or target with conviction researched gives each major
				// dockable it owns 10 economic and 10 public order. For example, if only the
				// attacker has conviction, only the attacker's planets gain.
				if ( Race.TypeData.Type == RaceType.Skylaxian || TargetNode.Owner.Type == RaceType.Skylaxian )
				{
					//Are either of these tech conviction
					bool Race1Conviction = Race.ResearchedTechs[TechType.Exp2_Skylaxian_Conviction];
					bool Race2Conviction = TargetNode.Owner.State.ResearchedTechs[TechType.Exp2_Skylaxian_Conviction];
					//If either one is convicted
					if ( Race2Conviction || Race1Conviction )
					{
						for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
						{
							MetaMapNode planet = World.Instance.AllPlanets[i];
							//Skip uinimportant planets
							if ( !planet.TypeData.IsMajorDockableNode )
								continue;
							//continue or short circut out if needed
							if ( Race1Conviction && !(planet.Owner ==  Race.TypeData )  )
								continue;
							if ( Race2Conviction && !( planet.Owner == TargetNode.Owner ) )
								continue;
							planet.ShiftRCIValue( RCIBarType.Economic, 10f,
								false );
							planet.ShiftRCIValue( RCIBarType.PublicOrder, 10f,
								false );
						}
					}
				}
				// The target owner takes a DeclarationOfWar shift of 8 toward the attacker.
				TargetNode.Owner.State.ShiftAttitude( Race.TypeData.Type,
					AttitudeFactorType.DeclarationOfWar,
					8f, false );
			}

			//variables sometimes not present, very unfortunately
			if ( TargetNode != null && TargetNode.Owner != null && TargetNode.Owner.State != null )
			{
				//Declaration of War by some other race?
				World.Instance.DoForRacesMeeting(null, delegate( RaceState race )
				{
					if ( !race.TypeData.IsHonorable )
						return;
					//Skip ourselves
					if ( race == Race )
						return;
					if ( race.GetIsUnderAttack() || race.GetIsAttackingAny() )
					{
						return; //PU's don't enter wars they're already not handling well, no matter what their planet targeting would dictate
					}
					if ( race.GetMayGoToWar( true ) == false )
						return; //PU's don't enter wars if the fed has already stopped allowing it
					if ( race.GetCanDeclareWarOn( Race, false ) == false )
						return; //PU's can still enter wars for reprisal, but not normally
					// Starts at 4, with bonuses for Thoraxian or Burlust attackers and for sharing
					// the target's alliance. Each attitude band toward the target adds or
					// subtracts, and each attacker planet beyond the first adds 20. Example: a
					// neutral responder, not allied, facing a non-Thoraxian attacker with 3
					// planets gets 4 + 40 = 44, so a 44% chance.
					int percentChance = 4;
					if ( Race.TypeData.Type == RaceType.Thoraxian ||
						Race.TypeData.Type == RaceType.Burlust  )
						percentChance += 20;
					if ( race.CurrentAlliance != AllianceType.None &&
						race.CurrentAlliance == TargetNode.Owner.State.CurrentAlliance )
						percentChance += 30;
					if ( race.GetAttitude( TargetNode.Owner.Type ) < -25 )
						percentChance -= 10;
					if ( race.GetAttitude( TargetNode.Owner.Type ) < -50 )
						percentChance -= 10;
					if ( race.GetAttitude( TargetNode.Owner.Type ) < -75 )
						percentChance -= 10;
					// Below -90 the chance becomes negative, so the roll can never pass.
					if ( race.GetAttitude( TargetNode.Owner.Type ) < -90 )
						percentChance -= 100;
					if ( race.GetAttitude( TargetNode.Owner.Type ) > 25 )
						percentChance += 6;
					if ( race.GetAttitude( TargetNode.Owner.Type ) > 50 )
						percentChance += 6;
					if ( race.GetAttitude( TargetNode.Owner.Type ) > 75 )
						percentChance += 6;
					if ( race.GetAttitude( TargetNode.Owner.Type ) > 90 )
						percentChance += 20;
					percentChance += 20 * ( Race.GetNumberOfOwnedPlanets( true ) - 1 );
					if ( Race.CurrentAlliance != AllianceType.None
						&& Race.CurrentAlliance.GetData().IsHostileToPlayer )
						percentChance += 10;
					if ( Configuration.PermanentRandom.Next( 0, 100 ) >= percentChance )
						return;
					// A race already running two military actions must first end the one at index
					// 0; if that fails, it does not respond.
					if ( race.CurrentMilitaryActions.Count >= 2 )
						if ( race.EndAction( 0, RaceActionSlot.Military, false ) == false )
							return;

					// The response action is built with no target, and the attacker's type is
					// passed to TryToAddNewAction with it.
					RaceAction newAction = Create( race, RaceActionType.Attack_HonorResponse );
					race.TryToAddNewAction( newAction, Race.TypeData.Type );
				} );
			}
			// A race that is under attack, not attacking anyone and not flagged InvertedPity looks
			// for the scariest race currently attacking. When that race's score is at least 100,
			// its raiding and picket attack fleets are redirected at a random node owned by this
			// action's race.
			World.Instance.DoForRacesMeeting(null, delegate( RaceState race )
			{
				if ( race.TypeData.InvertedPity )
					return;
				//Not on attack actions
				if ( race.GetIsAttackingAny() )
					return;
				if ( !race.GetIsUnderAttack() )
					return;

				RaceState scariestRace = null;
				int scariestRaceScore = 0;
				World.Instance.DoForRacesMeeting(null, delegate( RaceState thirdRace )
				{
					if ( !thirdRace.GetIsAttackingAny() )
					{
						return;
					}
					int scariness = thirdRace.GetScarinessScore( race );
					// The first attacker found is always taken; later ones replace it only with a
					// strictly higher score.
					if ( scariestRace != null && scariestRaceScore >= scariness )
						return;
					scariestRace = thirdRace;
					scariestRaceScore = scariness;
				});

				if ( scariestRace == null || scariestRaceScore < 100 )
					return;

				//And for all planets, enumerate a list of available targets

				List<MetaMapNode> eligibleNodes = new List<MetaMapNode>();
				World.Instance.DoForNodesMeeting(null, delegate( MetaMapNode otherNode )
				{
					if ( otherNode.Owner != Race.TypeData )
						return;
					eligibleNodes.Add( otherNode );
				});

				//Don't bother if there's no planets to switch to
				if ( eligibleNodes.Count <= 0 )
					return;
				//Snipe all raiding and picket armadas, sending them to a new target
				race.DoForAttackFleets((node) => {
					if ( node.DefenseArmadas.Count <= 0 )
						return;
					if ( node.DefenseArmadas[0].GetPriority( node ) != ShipPriorityType.Raiding
						 && node.DefenseArmadas[0].GetPriority( node ) != ShipPriorityType.Picket )
							return;
					// Fleets already heading for one of this race's nodes keep their destination.
					if ( node.Destination != null
						&& node.Destination.Owner == Race.TypeData )
						return;
					node.SetDestination( eligibleNodes[Configuration.PermanentRandom.Next( 0, eligibleNodes.Count )] );
				});



			} );


			// The aggression bleat is sent only when no override is given. The defense bleat
			// below, credited to the target's owner, is sent for every attack action.
			if ( OverrideBleatType == BleatType.None )
			{
				//send the bleat that we are declaring war of aggression
				newBleat = RacialBleat.Create( BleatType.RaceDeclaresWarOfAggression, Race.TypeData.Type, null );
				newBleat.RelatedRace = TargetNode.Owner.Type;
				World.Instance.AddNewBleat( newBleat );
			}

			//now send the bleat that we are declaring war of self-defense
			//always pop up
			newBleat = RacialBleat.Create(BleatType.RaceDeclaresWarOfDefense, TargetNode.Owner.Type, null);
			newBleat.RelatedRace = Race.TypeData.Type;
			World.Instance.AddNewBleat( newBleat );
		}

		// An override bleat is sent for any action type. It names the target's owner as related
		// race only when a target exists.
		if ( OverrideBleatType != BleatType.None )
		{
			RacialBleat bleatToUse = RacialBleat.Create( OverrideBleatType, Race.TypeData.Type, null );
			if ( TargetNode != null )
				bleatToUse.RelatedRace = TargetNode.Owner.Type;
			World.Instance.AddNewBleat( bleatToUse );
		}
	}
	#endregion
	#region narrative helpers
	public string GetFormattedName()
	{
		return Helper_GetFormattedActionString( TypeData.Name );
	}
	public string GetFormattedDescription()
	{
		return Helper_GetFormattedActionString( TypeData.Description );
	}
	public string GetFormattedDescriptionOnStart()
	{
		return Helper_GetFormattedActionString( TypeData.DescriptionOnStart );
	}

	/// <summary>
	/// Template placeholders map in this order: {0} race name, {1} disease, {2} hive queen mood,
	/// {3} RelatedInt, {4} related race, {5} ship, {6} tech, {7} target name, {8} RelatedInt2, {9}
	/// race plural, {10} related race plural. Any exception while formatting is logged, and an
	/// empty string is returned.
	/// </summary>
	private string Helper_GetFormattedActionString( string text )
	{
		string moodString = "";
		// The mood name is looked up only when a mood is set, and left empty otherwise.
		if ( RelatedHiveQueenMood != ThoraxianHiveQueenMood.None )
			moodString = Language.Current.GetValue( "ThoraxianQueenMood_Name_" + RelatedHiveQueenMood );
		string nodeName = "";
		// Major dockables use their individual name; other nodes use a name built from their type.
		if ( TargetNode != null )
			if ( TargetNode.TypeData.IsMajorDockableNode )
				nodeName = TargetNode.IndividualName;
			else
				nodeName = MetaMapNodeTypeData.GetName( TargetNode, true, true );
		string toReturn = "";
		//I figure try/catch pair is best to avoid any random exception crashes in the part of the game that may not matter anyway
		try
		{
			// The extension GetData lookups run inside the try as well, so a failing lookup is
			// also logged and yields empty text.
			toReturn = string.Format( text, Race.TypeData.Name, DiseaseTypeExtensionMethods.GetData( RelatedDiseaseType ).Name, moodString,
					RelatedInt, RaceTypeExtensionMethods.GetData(RelatedRaceType).Name, ShipTypeExtensionMethods.GetData(RelatedShipType).Name,
					TechTypeExtensionMethods.GetData(RelatedTechType).Name, nodeName,
					RelatedInt2, Race.TypeData.NamePlural, RaceTypeExtensionMethods.GetData( RelatedRaceType ).NamePlural );
		}
		catch ( Exception e )
		{
			ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Original text: " + text + "\n\n" + e, Verbosity.Displayed );
		}
		return toReturn;
	}
	/// <summary>
	/// This makes the player have to wait a bit before Fleets are Automatically sent to their targets
	/// This gives the player a preview of what will or will not be reached.
	/// </summary>
	/// <returns></returns>
	public bool GetNeedsToWaitMoreBeforeAttacking()
	{
		// Burlust turmoil removes the delay entirely. Otherwise fleets wait until the months
		// elapsed since StartTime reach the difficulty's threshold: with a threshold of 3 and a
		// start at month 10, month 12.5 still waits and month 13 does not.
		if ( Race.RemainingMonthsOfBurlustTurmoil > 0 )
			return false;
		if ( ( World.Instance.SolarMonths - this.StartTime ) < World.Instance.DifficultyStrategic.MonthsBeforeAttackActionInfluencesFleetBehavior )
			return true;
		return false;
	}
	#endregion

	public delegate void ProcessorDelegate( RaceAction Item );
}
