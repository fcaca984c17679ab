/*
 * Models one faction in a combat. It owns that faction's ships, spawners, protection objectives
 * and flocks, and records its one-way stance toward other factions as lists of indices into
 * World.Instance.CurrentCombat.Sides. Relation queries and the DoFor... iterators turn those
 * indices back into sides, so a side's position in Sides must stay fixed for the indices to keep
 * their meaning, and A being hostile to B says nothing about B's view of A. The player's flagship
 * is held by the combat rather than in Ships, so the ship walks and lookups add it by hand on the
 * Player side. SerializeTo and DeserializeFrom write and read the same fields in the same order.
 * The autoresolve section tallies ships into counters and strength multipliers, which
 * SetAutoResolveStartingValuesNonSim resets and refills on each call.
 */
using System;
using System.Collections.Generic;


public class CombatSide {
  
	/// <summary>
	/// Values are saved as ints by SerializeTo, so reordering them or inserting new values ahead of
	/// existing ones changes what saved data loads as. Length counts the real values.
	/// </summary>
	public enum CombatSideType : int {
		Unknown = 0,
		
		Player,
		MainGovernment,
		Assassins,
		AFA, //Anti-Federation Alliance
		Pirates,

        Obscura,
		Length
	}

	/// <summary>
	/// Create replaces Unknown with MainGovernment, so a side built through it never keeps Unknown.
	/// DeserializeFrom casts whatever int was saved.
	/// </summary>
	public CombatSideType SideType = CombatSideType.Unknown;

	/// <summary>
	/// Each entry is another side's index in CurrentCombat.Sides, as GetSideIndex returned it.
	/// MakeHostileTo, MakeFriendlyTo and MakeNeutralTo keep an index in at most one of the two
	/// lists, and an index in neither list means neutral.
	/// </summary>
	private readonly System.Collections.Generic.List<int> SideIndicesIAmHostileTo = new System.Collections.Generic.List<int>();
	private readonly System.Collections.Generic.List<int> SideIndicesIAmAlliedWith = new System.Collections.Generic.List<int>();
	
	/// <summary>
	/// Ordinary members of the side. AddShip keeps the player's flagship out of this list, and
	/// AddUninvolvedSpawner and AddProtectionObjective move ships out of it into their own lists.
	/// </summary>
	private readonly System.Collections.Generic.List<Ship> Ships = new System.Collections.Generic.List<Ship>();
	/// <summary>
	/// Reported by GetHasInvisibleSpawners and searched by GetShipByID, but not walked by
	/// DoForShips and not counted by GetHasShips.
	/// </summary>
	private readonly System.Collections.Generic.List<Ship> UninvolvedSpawners = new System.Collections.Generic.List<Ship>();
	private readonly System.Collections.Generic.List<Ship> ProtectionObjectives = new System.Collections.Generic.List<Ship>();
	
	public readonly System.Collections.Generic.List<ShipModifierType> ModifiersForThisFrame = new System.Collections.Generic.List<ShipModifierType>();

	public readonly System.Collections.Generic.List<Flock> Flocks = new System.Collections.Generic.List<Flock>();

	public bool AIStillRestrainingAttackers = true;
    
	/// <summary>
	/// Indexed by SideScenarioFlag. The save records how many flags it wrote, so the loader reads
	/// exactly that many.
	/// </summary>
	public readonly ZenmevelEnumIndexedArray_SideScenarioFlag<bool> ScenarioFlags = new ZenmevelEnumIndexedArray_SideScenarioFlag<bool>(SideScenarioFlag.Length);

  public int WorkingFlagshipsHasSeededForSide_PRE = 0;
  public int WorkingFlagshipsHasSeededForSide_ACTUAL = 0;

	public RaceType Race;
	public int AISquadronAttackThreshold;
  public bool DeploysRealArmadaAfterUninvolvedSpawnersAreExhausted;
  /// <summary>
  /// IsOpportunisticSide, IsConstellationSide and HasDoneAIForAtLeastOneLivingFlockThisFrame are
  /// not written by SerializeTo, so a loaded side keeps them false until they are set again.
  /// </summary>
  public bool IsOpportunisticSide;
  public bool IsConstellationSide;
  public bool HasDoneAIForAtLeastOneLivingFlockThisFrame;

	/// <summary>
	/// Private, so sides come only from Create or DeserializeFrom.
	/// </summary>
	private CombatSide() {}
	/// <summary>
	/// Create does not add the side to CurrentCombat.Sides. Until the caller adds it, GetSideIndex
	/// returns -1 and relation calls that name it as Other do nothing.
	/// </summary>
	public static CombatSide Create(CombatSideType SideType, RaceType Race) {
		CombatSide result = new CombatSide();
		if ( SideType == CombatSideType.Unknown )
			SideType = CombatSideType.MainGovernment;
		result.SideType = SideType;
		result.Race = Race;
		// Player sides keep a threshold of 0. Other sides draw an inclusive roll between the
		// race's minimum and maximum from CombatRandom, which advances that shared random stream.
		if ( result.SideType != CombatSideType.Player )
			result.AISquadronAttackThreshold = World.Instance.CombatRandom.NextInclus(result.Race.GetData().MinimumSquadronAttackThreshold, result.Race.GetData().MaximumSquadronAttackThreshold);
		return result;
	}

	#region Serialization and Deserialization
	
	/// <summary>
	/// The field order here is the file format: DeserializeFrom reads the same items in the same
	/// order, so any change here must be mirrored there. Each list is written as its count followed
	/// by its items.
	/// </summary>
	public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork ) {
		Buffer.AddItem( (int)this.SideType );
		Buffer.AddItem( (int)this.Race );
		Buffer.AddItem( this.AISquadronAttackThreshold );
		Buffer.AddItem( this.AIStillRestrainingAttackers );
    Buffer.AddItem( this.DeploysRealArmadaAfterUninvolvedSpawnersAreExhausted );

		Buffer.AddItem( SideIndicesIAmHostileTo.Count );
		for ( int i = 0; i < SideIndicesIAmHostileTo.Count; i++ ) {
			Buffer.AddItem( SideIndicesIAmHostileTo[i] );
		}

		Buffer.AddItem( SideIndicesIAmAlliedWith.Count );
		for ( int i = 0; i < SideIndicesIAmAlliedWith.Count; i++ ) {
			Buffer.AddItem( SideIndicesIAmAlliedWith[i] );
		}

		Buffer.AddItem( Ships.Count );
		for ( int i = 0; i < Ships.Count; i++ ) {
			Ships[i].SerializeTo( Buffer, IsForSendingOverNetwork );
		}

		Buffer.AddItem( UninvolvedSpawners.Count );
		for ( int i = 0; i < UninvolvedSpawners.Count; i++ ) {
			UninvolvedSpawners[i].SerializeTo( Buffer, IsForSendingOverNetwork );
		}

		Buffer.AddItem( ProtectionObjectives.Count );
		for ( int i = 0; i < ProtectionObjectives.Count; i++ ) {
			ProtectionObjectives[i].SerializeTo( Buffer, IsForSendingOverNetwork );
		}

		Buffer.AddItem( ModifiersForThisFrame.Count );
		for ( int i = 0; i < ModifiersForThisFrame.Count; i++ ) {
			Buffer.AddItem( (int)ModifiersForThisFrame[i] );
		}

		Buffer.AddItem( Flocks.Count );
		for ( int i = 0; i < Flocks.Count; i++ ) {
			Flocks[i].SerializeTo( Buffer, IsForSendingOverNetwork );
		}
    
		// Writing Length before the flags lets the reader loop over the count saved with the data
		// rather than over its own enum size.
		Buffer.AddItem( (int)SideScenarioFlag.Length );
		for ( SideScenarioFlag i = SideScenarioFlag.None; i < SideScenarioFlag.Length; i++ ) {
			Buffer.AddItem( ScenarioFlags[i] );
		}
	}

	/// <summary>
	/// Adds the new side to CurrentCombat.Sides before reading anything, so CurrentCombat must
	/// exist. GetSideIndex on the side already returns its position while Ship.DeserializeFrom and
	/// Flock.DeserializeFrom receive it. Relation indices are read back as raw numbers and keep
	/// their meaning only if sides are loaded in the order they were saved.
	/// </summary>
	public static CombatSide DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion ) {
		CombatSide result = new CombatSide();
		World.Instance.CurrentCombat.Sides.Add( result );

    // Data from world versions before 84 stored only whether the side was the player's, so every
    // non-player side loads as MainGovernment.
    if ( (int)DeserializingWorldVersion < 84 ) {
    //OLD VERSION
      result.SideType = InputBuffer.ReadBool() ? CombatSideType.Player : CombatSideType.MainGovernment;
    } else {
      //NEW VERSION
      result.SideType = (CombatSideType)InputBuffer.ReadInt32();
    }
		result.Race = (RaceType)InputBuffer.ReadInt32();

		result.AISquadronAttackThreshold = InputBuffer.ReadInt32();
		result.AIStillRestrainingAttackers = InputBuffer.ReadBool();
    result.DeploysRealArmadaAfterUninvolvedSpawnersAreExhausted = InputBuffer.ReadBool();

		int listCount = InputBuffer.ReadInt32();
		for ( int i = 0; i < listCount; i++ ) {
			result.SideIndicesIAmHostileTo.Add( InputBuffer.ReadInt32() );
		}

		listCount = InputBuffer.ReadInt32();
		for ( int i = 0; i < listCount; i++ ) {
			result.SideIndicesIAmAlliedWith.Add( InputBuffer.ReadInt32() );
		}

		listCount = InputBuffer.ReadInt32();
		for ( int i = 0; i < listCount; i++ ) {
			result.Ships.Add( Ship.DeserializeFrom( result, InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion ) );
		}

		listCount = InputBuffer.ReadInt32();
		for ( int i = 0; i < listCount; i++ ) {
			result.UninvolvedSpawners.Add( Ship.DeserializeFrom( result, InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion ) );
		}

		listCount = InputBuffer.ReadInt32();
		for ( int i = 0; i < listCount; i++ ) {
			result.ProtectionObjectives.Add( Ship.DeserializeFrom( result, InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion ) );
		}

		listCount = InputBuffer.ReadInt32();
		for ( int i = 0; i < listCount; i++ ) {
			result.ModifiersForThisFrame.Add( (ShipModifierType)InputBuffer.ReadInt32() );
		}

		listCount = InputBuffer.ReadInt32();
		for ( int i = 0; i < listCount; i++ ) {
			result.Flocks.Add( Flock.DeserializeFrom( result, InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion ) );
		}
    
		// The loop runs to the saved count, so a save with fewer flags leaves the remaining flags
		// at false.
		listCount = InputBuffer.ReadInt32();
		for ( int i = 0; i < listCount; i++ ) {
			result.ScenarioFlags[(SideScenarioFlag)i] = InputBuffer.ReadBool();
		}
		
		return result;
	}
	#endregion

	public delegate void ProcessorDelegate( CombatSide Item );

	/// <summary>
	/// Walks the sides named in this side's own hostile list, which is this side's opinion of them.
	/// Indices outside Sides are skipped rather than thrown on.
	/// </summary>
	public void DoForShipsIAmHostileTowards( Ship.ProcessorDelegate Processor ) {
		if ( World.Instance.CurrentCombat == null ) return;

		for ( int i = 0; i < SideIndicesIAmHostileTo.Count; i++ ) {
			int index = SideIndicesIAmHostileTo[i];
			if ( index < 0 || index >= World.Instance.CurrentCombat.Sides.Count ) continue;
      CombatSide side = World.Instance.CurrentCombat.Sides[index];
			side.DoForShips( Processor );
		}
	}

	/// <summary>
	/// This side's own ships are visited first, then each allied side in list order.
	/// </summary>
	public void DoForShipsIAmFriendlyTowards( Ship.ProcessorDelegate Processor ) {
		if ( World.Instance.CurrentCombat == null ) return;

		DoForShips( Processor ); //include me!

		for ( int i = 0; i < SideIndicesIAmAlliedWith.Count; i++ ) {
			int index = SideIndicesIAmAlliedWith[i];
			if ( index < 0 || index >= World.Instance.CurrentCombat.Sides.Count ) continue;
      CombatSide side = World.Instance.CurrentCombat.Sides[index];
			side.DoForShips( Processor );
		}
	}
	
	/// <summary>
	/// A side counts as neutral here when its index is in neither of this side's lists. That is
	/// this side's opinion, the mirror of DoForShipsThatAreNeutralToMe.
	/// </summary>
	public void DoForShipsIAmNeutralTowards( Ship.ProcessorDelegate Processor ) {
		if ( World.Instance.CurrentCombat == null ) return;
		World.Instance.CurrentCombat.DoForSides( delegate( CombatSide side ) {
			if ( side == this ) return; //skip myself
			int SideIndexIAmStupidlyDoingMultipleMethodCallsTo = side.GetSideIndex();
			if ( SideIndicesIAmAlliedWith.Contains(SideIndexIAmStupidlyDoingMultipleMethodCallsTo) ) return; //allied towards, skip
			if ( SideIndicesIAmHostileTo.Contains(SideIndexIAmStupidlyDoingMultipleMethodCallsTo) ) return; //hostile towards, skip
			//otherwise, do it for this side, since it's neutral!
			side.DoForShips( Processor ); 
		});
	}
	
	/// <summary>
	/// Unlike DoForShipsIAmHostileTowards, this asks each other side whether it holds this side
	/// hostile. Because relations are one-way, the two methods can visit different sides.
	/// </summary>
	public void DoForShipsThatAreHostileToMe( Ship.ProcessorDelegate Processor ) {
		if ( World.Instance.CurrentCombat == null ) return;
		int GetSideIndexISTUPID = this.GetSideIndex();
		World.Instance.CurrentCombat.DoForSides( delegate( CombatSide side ) {
			if ( !side.GetIsHostileTowards( this ) ) return; //not hostile to me, skip
			side.DoForShips( Processor );
		});
	}

	/// <summary>
	/// GetIsFriendlyTowards returns true for a side asked about itself, so this side's own ships
	/// are included.
	/// </summary>
	public void DoForShipsThatAreFriendlyToMe( Ship.ProcessorDelegate Processor ) {
		if ( World.Instance.CurrentCombat == null ) return;
		int GetSideIndexISTUPID = this.GetSideIndex();
		World.Instance.CurrentCombat.DoForSides( delegate( CombatSide side ) {
			if ( !side.GetIsFriendlyTowards( this ) ) return; //not friendly to me, skip
			side.DoForShips( Processor );
		});
	}

	/// <summary>
	/// No side is neutral toward itself, so this side's own ships are skipped.
	/// </summary>
	public void DoForShipsThatAreNeutralToMe( Ship.ProcessorDelegate Processor ) {
		if ( World.Instance.CurrentCombat == null ) return;
		int GetSideIndexISTUPID = this.GetSideIndex();
		World.Instance.CurrentCombat.DoForSides( delegate( CombatSide side ) {
			if ( !side.GetIsNeutralTowards( this ) ) return; //not neutral to me, skip
			side.DoForShips( Processor );
		});
	}

	/// <summary>
	/// No side can pass both the friendly and the neutral test, since they exclude each other, so
	/// no side's ships are visited twice.
	/// </summary>
	public void DoForShipsThatAreFriendlyOrNeutralToMe( Ship.ProcessorDelegate Processor ) {
		this.DoForShipsThatAreFriendlyToMe( Processor );
		this.DoForShipsThatAreNeutralToMe( Processor );
	}
  public void DoForSpawnersThatAreHostileToMe( Ship.ProcessorDelegate Processor ) {
		if ( World.Instance.CurrentCombat == null ) return;
		int myIndex = this.GetSideIndex();
		World.Instance.CurrentCombat.DoForSides( delegate( CombatSide side ) {
      //important to test the enemy's opinion of us, not the reverse, so this needs to be the inverse of the Hostile method above
		  if ( side == this ) return; //skip myself
			if ( !side.SideIndicesIAmHostileTo.Contains(myIndex) ) return; //not hostile to me, skip
			side.DoForSpawners( Processor );
		});
	}

	/// <summary>
	/// Counts only flocks whose lead ship is non-null; with CountFlagshipsOnly the lead must also
	/// be a flagship type. Unlike DoForFlocks, hidden or never-rendered leads are not skipped.
	/// Example: an enemy with three flocks, one without a lead and one led by a flagship, gives 2,
	/// or 1 with CountFlagshipsOnly.
	/// </summary>
	public int CountFlocksThatAreHostileToMe( bool CountFlagshipsOnly ) {
		if ( World.Instance.CurrentCombat == null ) return 0;
		int count = 0;
		int myIndex = this.GetSideIndex();
    World.Instance.CurrentCombat.DoForSides( delegate( CombatSide side ) {
      //important to test the enemy's opinion of us, not the reverse, so this needs to be the inverse of the Hostile method above
		  if ( side == this ) return; //skip myself
			if ( !side.SideIndicesIAmHostileTo.Contains(myIndex) ) return; //not hostile to me, skip
     	for ( int i = 0; i < side.Flocks.Count; i++ ) {
				Flock flock = side.Flocks[i];
        if ( flock == null ) continue;
				Ship ship = flock.GetLeadShip();
        if ( ship == null ) continue;
		    if ( !CountFlagshipsOnly ) count++;
        else if ( ship.Design.TypeData.IsFlagshipType ) count++;
		  }
		});
		return count;
  }

	/// <summary>
	/// The complement of CountFlocksThatAreHostileToMe over the other sides, judged by each other
	/// side's opinion, so neutral and allied sides both count.
	/// </summary>
	public int CountFlocksThatAreNotHostileToMe( bool CountFlagshipsOnly ) {
		if ( World.Instance.CurrentCombat == null ) return 0;
		int count = 0;
		int myIndex = this.GetSideIndex();
    World.Instance.CurrentCombat.DoForSides( delegate( CombatSide side ) {
      //important to test the enemy's opinion of us, not the reverse, so this needs to be the inverse of the Hostile method above
		  if ( side == this ) return; //skip myself
			if ( side.SideIndicesIAmHostileTo.Contains(myIndex) ) return; //hostile to me, skip
     	for ( int i = 0; i < side.Flocks.Count; i++ ) {
				Flock flock = side.Flocks[i];
        if ( flock == null ) continue;
				Ship ship = flock.GetLeadShip();
        if ( ship == null ) continue;
		    if ( !CountFlagshipsOnly ) count++;
        else if ( ship.Design.TypeData.IsFlagshipType ) count++;
		  }
		});
		return count;
	}

	/// <summary>
	/// On the Player side the combat's PlayerShip is passed first, since Ships never holds it. Null
	/// entries are removed during the walk, and i steps back so the entry that slides into slot i
	/// is not skipped. Changes the processor makes to Ships take effect within this same walk.
	/// </summary>
	public void DoForShips( Ship.ProcessorDelegate Processor ) {
		if ( SideType == CombatSideType.Player && World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.PlayerShip != null )
			Processor( World.Instance.CurrentCombat.PlayerShip );

		for ( int i = 0; i < Ships.Count; i++ ) {
			Ship ship = Ships[i];
			if ( ship != null )
				Processor( ship );
			else {
				Ships.RemoveAt(i);
				i--;
			}
		}
	}

	/// <summary>
	/// Ships at zero hull or below are passed over, the player's flagship included. A null
	/// evaluator matches the first living ship, and null is returned when nothing matches.
	/// </summary>
	public Ship GetFirstShipMatching( Ship.EvaluatorDelegate Evaluator ) {
		if ( SideType == CombatSideType.Player && World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.PlayerShip != null
        && World.Instance.CurrentCombat.PlayerShip.GetCurrentHullStrength() > 0 ) {
			if ( Evaluator == null || Evaluator( World.Instance.CurrentCombat.PlayerShip ) )
				return World.Instance.CurrentCombat.PlayerShip;
		}
		for ( int i = 0; i < Ships.Count; i++ ) {
      if ( Ships[i].GetCurrentHullStrength() <= 0 ) continue;
			if ( Evaluator == null || Evaluator( Ships[i] ) )
				return Ships[i];
		}
		return null;
	}

	/// <summary>
	/// Unlike GetFirstShipMatching, this counts ships whatever their hull strength. With a null
	/// evaluator it gives Ships.Count, plus one on the Player side when the flagship exists.
	/// </summary>
	public int GetCountOfShipsMatching( Ship.EvaluatorDelegate Evaluator ) {
		int count = 0;
		if ( SideType == CombatSideType.Player && World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.PlayerShip != null ) {
			if ( Evaluator == null || Evaluator( World.Instance.CurrentCombat.PlayerShip ) )
				count++;
		}
		for ( int i = 0; i < Ships.Count; i++ ) {
			if ( Evaluator == null || Evaluator( Ships[i] ) )
					count++;
		}
		return count;
	}

	public void DoForSpawners( Ship.ProcessorDelegate Processor ) {
		for ( int i = 0; i < UninvolvedSpawners.Count; i++ ) {
			Processor( UninvolvedSpawners[i] );
		}
	}

	public bool GetHasInvisibleSpawners() {
		return UninvolvedSpawners.Count > 0;
	}

	public void DoForProtectionObjectives( Ship.ProcessorDelegate Processor ) {
		for ( int i = 0; i < ProtectionObjectives.Count; i++ ) {
			Processor( ProtectionObjectives[i] );
		}
	}

	/// <summary>
	/// Needs an active CurrentCombat. The player's flagship only gets its Side set and is never
	/// stored in Ships. Adding a ship that is already present returns before its Side is touched.
	/// </summary>
	public void AddShip( Ship ship ) {
		if ( ship != World.Instance.CurrentCombat.PlayerShip ) {
			if ( Ships.Contains( ship ) ) return;
			Ships.Add( ship );
		}
		ship.Side = this;
	}

	/// <summary>
	/// Moves the ship out of Ships so it is no longer walked as an ordinary member. A repeat call
	/// returns early without resetting Side.
	/// </summary>
	public void AddUninvolvedSpawner( Ship Spawner ) {
		if ( Ships.Contains( Spawner ) )
			Ships.Remove( Spawner );
		if ( UninvolvedSpawners.Contains( Spawner ) ) return;
		UninvolvedSpawners.Add( Spawner );
		Spawner.Side = this;
	}

	/// <summary>
	/// Works like AddUninvolvedSpawner but files the ship under ProtectionObjectives, which
	/// GetHasShips counts and CheckForRemovedOrDestroyedObjects prunes.
	/// </summary>
	public void AddProtectionObjective( Ship Objective ) {
		if ( Ships.Contains( Objective ) )
			Ships.Remove( Objective );
		if ( ProtectionObjectives.Contains( Objective ) ) return;
		ProtectionObjectives.Add( Objective );
		Objective.Side = this;
	}

  /// <summary>
  /// True for the constellation side itself, or when any side in this side's allied list is one.
  /// The allied indices are used directly on Sides.
  /// </summary>
  public bool GetIsFriendlyTowardsConstellationSide() {
    if ( IsConstellationSide ) return true;
    for ( int i = 0; i < SideIndicesIAmAlliedWith.Count; i++ ) {
			CombatSide side = World.Instance.CurrentCombat.Sides[SideIndicesIAmAlliedWith[i]];
      if ( side.IsConstellationSide ) return true;
    }
    return false;
  }

	/// <summary>
	/// Reads only this side's allied list, so the answer can differ from
	/// Other.GetIsFriendlyTowards(this).
	/// </summary>
	public bool GetIsFriendlyTowards( CombatSide Other ) {
		if ( this == Other ) return true;
		int OtherIndex = Other.GetSideIndex();
		if ( SideIndicesIAmAlliedWith.Contains( OtherIndex ) )
			return true;
		return false;
	}

	public bool GetIsHostileTowards( CombatSide Other ) {
		if ( this == Other ) return false;
		int OtherIndex = Other.GetSideIndex();
		if ( SideIndicesIAmHostileTo.Contains( OtherIndex ) )
			return true;
		return false;
	}

	public bool GetIsNeutralTowards( CombatSide Other ) {
		if ( this == Other ) return false;
		int OtherIndex = Other.GetSideIndex();

		if ( SideIndicesIAmHostileTo.Contains( OtherIndex ) )
			return false;
		if ( SideIndicesIAmAlliedWith.Contains( OtherIndex ) )
			return false;
		return true;
	}

	/// <summary>
	/// These three methods need CurrentCombat with a PlayerShip whose Side is set. The Player side
	/// answers for itself without looking at relations.
	/// </summary>
	public bool GetIsFriendlyTowardsPlayer() {
		if ( SideType == CombatSideType.Player ) return true;
		return GetIsFriendlyTowards( World.Instance.CurrentCombat.PlayerShip.Side );
	}
	public bool GetIsHostileTowardsPlayer() {
		if ( SideType == CombatSideType.Player ) return false;
		return GetIsHostileTowards( World.Instance.CurrentCombat.PlayerShip.Side );
	}
	public bool GetIsNeutralTowardsPlayer() {
		if ( SideType == CombatSideType.Player ) return false;
		return GetIsNeutralTowards( World.Instance.CurrentCombat.PlayerShip.Side );
	}

	/// <summary>
	/// Asks the player side's opinion of this side, whereas GetIsHostileTowardsPlayer asks this
	/// side's opinion of the player.
	/// </summary>
	public bool GetIsPlayerHostileTowardsMe() {
		if ( SideType == CombatSideType.Player ) return false;
		return World.Instance.CurrentCombat.PlayerShip.Side.GetIsHostileTowards( this );
	}
	
	/// <summary>
	/// Found by a linear IndexOf on every call. Returns -1 when there is no combat or the side is
	/// not in Sides.
	/// </summary>
	public int GetSideIndex() {
		if ( World.Instance.CurrentCombat == null )	return -1;
		return World.Instance.CurrentCombat.Sides.IndexOf( this );
	}

	public bool GetIsProtectionObjective( Ship ship ) {
		return ProtectionObjectives.Contains( ship );
	}


	/// <summary>
	/// While any side's race is obscura-invaded, two sides with the same invaded status cannot be
	/// made hostile. An Other outside Sides is ignored. Any alliance is dropped before the hostile
	/// entry is added once. Only this side's view changes; Other's lists are untouched.
	/// </summary>
	public void MakeHostileTo( CombatSide Other, SideAllegianceChangeReason Reason ) {
		if ( GetCombatHasAnyObscura()) {
			if ( Race.GetData().State.IsObscuraInvadedRace == Other.Race.GetData().State.IsObscuraInvadedRace ) return;
		}

		int OtherSideIndex = Other.GetSideIndex();
		if ( OtherSideIndex < 0 ) return;
		CheckForLoggingSideAllegianceChange( this, Other, true, false, false, Reason );
		if ( SideIndicesIAmAlliedWith.Contains( OtherSideIndex ) )
			SideIndicesIAmAlliedWith.Remove( OtherSideIndex );
		if ( SideIndicesIAmHostileTo.Contains( OtherSideIndex ) ) return;
		SideIndicesIAmHostileTo.Add( OtherSideIndex );
	}
	
	/// <summary>
	/// The mirror rule applies here: while obscura is present, sides with differing invaded status
	/// cannot ally. Any hostile entry is removed and the allied entry is added once.
	/// </summary>
	public void MakeFriendlyTo( CombatSide Other, SideAllegianceChangeReason Reason ) {
		if ( GetCombatHasAnyObscura()) {
			if ( Race.GetData().State.IsObscuraInvadedRace != Other.Race.GetData().State.IsObscuraInvadedRace ) return;
		}

		int OtherSideIndex = Other.GetSideIndex();
		if ( OtherSideIndex < 0 ) return;
		CheckForLoggingSideAllegianceChange( this, Other, false, true, false, Reason );
		if ( SideIndicesIAmHostileTo.Contains( OtherSideIndex ) )
			SideIndicesIAmHostileTo.Remove( OtherSideIndex );
		if ( SideIndicesIAmAlliedWith.Contains( OtherSideIndex ) )
			return;
		SideIndicesIAmAlliedWith.Add( OtherSideIndex );
	}
	
	/// <summary>
	/// No obscura rule applies. Neutral here means only that Other is removed from both lists.
	/// </summary>
	public void MakeNeutralTo( CombatSide Other, SideAllegianceChangeReason Reason ) {
		int OtherSideIndex = Other.GetSideIndex();
		if ( OtherSideIndex < 0 ) return;
		CheckForLoggingSideAllegianceChange( this, Other, false, false, true, Reason );
		if ( SideIndicesIAmHostileTo.Contains( OtherSideIndex ) )
			SideIndicesIAmHostileTo.Remove( OtherSideIndex );
		if ( SideIndicesIAmAlliedWith.Contains( OtherSideIndex ) )
			SideIndicesIAmAlliedWith.Remove( OtherSideIndex );
	}
	
	private static void CheckForLoggingSideAllegianceChange( CombatSide Left, CombatSide Right, bool ToHostile, bool ToFriendly, bool ToNeutral, SideAllegianceChangeReason Reason ) {
	}

	public bool GetHasProtectionObjectives() {
		return ProtectionObjectives.Count > 0;
	}

	/// <summary>
	/// Uninvolved spawners do not count. The player's flagship counts only on the Player side, and
	/// only while it is not destroyed.
	/// </summary>
	public bool GetHasShips() {
		if ( Ships.Count > 0 ) return true;
		if ( ProtectionObjectives.Count > 0 ) return true;
		if ( SideType == CombatSideType.Player && World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.PlayerShip != null
        && World.Instance.CurrentCombat.PlayerShip.GetHasBeenDestroyed() == false )
			return true;

		return false;
	}

	/// <summary>
	/// Checks the player's flagship, then Ships, ProtectionObjectives and UninvolvedSpawners, and
	/// returns the first ship whose PrimaryKeyID matches. Only this side's ships are searched.
	/// </summary>
	public Ship GetShipByID( int ID ) {
		if ( SideType == CombatSideType.Player && World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.PlayerShip != null 
        && World.Instance.CurrentCombat.PlayerShip.PrimaryKeyID == ID )
			return World.Instance.CurrentCombat.PlayerShip;
		for ( int i = 0; i < Ships.Count; i++ ) {
			if ( Ships[i].PrimaryKeyID == ID ) 
				return Ships[i];
		}
		for ( int i = 0; i < ProtectionObjectives.Count; i++ ) {
			if ( ProtectionObjectives[i].PrimaryKeyID == ID )
				return ProtectionObjectives[i];
		}
		for ( int i = 0; i < UninvolvedSpawners.Count; i++ ) {
			if ( UninvolvedSpawners[i].PrimaryKeyID == ID ) 
				return UninvolvedSpawners[i];
		}
		return null;
	}

	public int GetShipCount() {
		return Ships.Count;
	}

	/// <summary>
	/// Indexes Ships only, valid from 0 to GetShipCount() - 1, so the player's flagship cannot be
	/// reached here.
	/// </summary>
	public Ship GetShipAtIndex( int Index ) {
		return Ships[Index];
	}

	/// <summary>
	/// Drone.Flock must be non-null. The ship is dropped from Ships and ProtectionObjectives but
	/// not from UninvolvedSpawners.
	/// </summary>
	public void RemoveShip( Ship Drone, bool WasDestroyed ) {
		if ( Ships.Contains( Drone ) )
			Ships.Remove ( Drone );
		if ( ProtectionObjectives.Contains( Drone ) )
			ProtectionObjectives.Remove ( Drone );

		Drone.Flock.RemoveShip ( Drone );

		if ( WasDestroyed ) {
			// The parent is looked up among this side's ships by DeployedByShipID. The squadron
			// count is lowered only when the index is in range and the count is above zero, so it
			// never goes negative.
			if ( Drone.SquadronIndex >= 0 ) {
				//if this drone died, and it was on a squadron, and that squadron still exists, let's refill it.
				Ship ParentShip = GetShipByID( Drone.DeployedByShipID );
				if ( ParentShip != null && Drone.SquadronIndex >= 0 && Drone.SquadronIndex < ParentShip.Squadrons.Count && ParentShip.Squadrons[Drone.SquadronIndex].CurrentCount > 0 )
					ParentShip.Squadrons[Drone.SquadronIndex].CurrentCount--;
      }
      // Each destroyed ship of the Player side adds a death to the local profile's stats. A
      // destroyed ship of any other side, allied or not, adds a kill.
      if ( SideType == CombatSideType.Player )
				Game.Instance.CurrentLocalPlayerProfile.RedStats.TotalDeaths++;
			else 
				Game.Instance.CurrentLocalPlayerProfile.RedStats.TotalKills++;
		}
	}

  /// <summary>
  /// Destroyed or flagged ships are handed to RemoveFromGame. The i-- expects that call to take the
  /// ship out of Ships, so that the entry sliding into slot i is checked next.
  /// </summary>
  public void CheckForRemovedOrDestroyedObjects() {
		for ( int i = 0; i < Ships.Count; i++ ) {
			Ship obj = Ships[i];
      if ( obj.GetHasBeenDestroyed() || obj.ToBeRemovedAtEndOfThisFrame ) {
				obj.RemoveFromGame();
				i--;
			}
		}

		// Protection objectives are only dropped from this list here; RemoveFromGame is not called
		// for them.
		for ( int i = 0; i < ProtectionObjectives.Count; i++ ) {
			Ship obj = ProtectionObjectives[i];
			if ( obj.GetHasBeenDestroyed() || obj.ToBeRemovedAtEndOfThisFrame ) {
				ProtectionObjectives.Remove( obj );
				i--;
			}
		}
  }

	/// <summary>
	/// Skips flocks with no lead ship and flocks whose lead never renders or is completely hidden
	/// and disabled. Entries in Flocks must themselves be non-null.
	/// </summary>
	public void DoForFlocks( Flock.ProcessorDelegate Processor ) {
		for ( int i = 0; i < Flocks.Count; i++ ) {
      Flock flock = Flocks[i];
      Ship lead = flock.GetLeadShip();

      if ( lead == null ) continue;
      if ( lead.Design.TypeData.NeverRenders || lead.IsCompletelyHiddenAndDisabled ) continue;
			Processor( Flocks[i] );
		}
  }

	/// <summary>
	/// The flock walks below pick sides with the same tests of the other side's opinion as the ship
	/// walks above, then apply DoForFlocks' visibility filter.
	/// </summary>
	public void DoForFlocksThatAreNeutralToMe( Flock.ProcessorDelegate Processor ) {
		if ( World.Instance.CurrentCombat == null ) return;
		int GetSideIndexISTUPID = this.GetSideIndex();
		World.Instance.CurrentCombat.DoForSides( delegate( CombatSide side ) {
			if ( !side.GetIsNeutralTowards( this ) ) return; //not neutral to me, skip
			side.DoForFlocks( Processor );
		});
	}
	public void DoForFlocksThatAreHostileToMe( Flock.ProcessorDelegate Processor ) {
		if ( World.Instance.CurrentCombat == null ) return;
		int GetSideIndexISTUPID = this.GetSideIndex();
		World.Instance.CurrentCombat.DoForSides( delegate( CombatSide side ) {
			if ( !side.GetIsHostileTowards( this ) ) return; //not hostile to me, skip
			side.DoForFlocks( Processor );
		});
	}
	public void DoForFlocksThatAreFriendlyToMe( Flock.ProcessorDelegate Processor ) {
		if ( World.Instance.CurrentCombat == null ) return;
		int GetSideIndexISTUPID = this.GetSideIndex();
		World.Instance.CurrentCombat.DoForSides( delegate( CombatSide side ) {
			if ( !side.GetIsFriendlyTowards( this ) ) return; //not friendly to me, skip
			side.DoForFlocks( Processor );
		});
	}

	public void DoForFlocksThatAreFriendlyOrNeutralToMe( Flock.ProcessorDelegate Processor ) {
		this.DoForFlocksThatAreFriendlyToMe( Processor );
		this.DoForFlocksThatAreNeutralToMe( Processor );
	}

	/// <summary>
	/// The same list instance is cleared, refilled and returned by every call. A result must be
	/// used or copied before the next call, including a call made from inside a loop over it.
	/// </summary>
	private readonly static System.Collections.Generic.List<Flock> tempStatic_GetFlocksIAmHostileTowards = new System.Collections.Generic.List<Flock>();
	/// <summary>
	/// Uses this side's own hostile list, unlike DoForFlocksThatAreHostileToMe, and applies the
	/// same lead-ship filter as DoForFlocks.
	/// </summary>
	public System.Collections.Generic.List<Flock> GetFlocksIAmHostileTowards() {
		System.Collections.Generic.List<Flock> result = tempStatic_GetFlocksIAmHostileTowards;
		result.Clear();
		if ( World.Instance.CurrentCombat == null )	return result;

		for ( int i = 0; i < SideIndicesIAmHostileTo.Count; i++ ) {
			int index = SideIndicesIAmHostileTo[i];
			if ( index < 0 || index >= World.Instance.CurrentCombat.Sides.Count ) continue;
      CombatSide side = World.Instance.CurrentCombat.Sides[index];
			for ( int j = 0; j < side.Flocks.Count; j++ ) {
        Flock flock = side.Flocks[j];
        Ship lead = flock.GetLeadShip();

        if ( lead == null ) continue;
        if ( lead.Design.TypeData.NeverRenders || lead.IsCompletelyHiddenAndDisabled ) continue;
				result.Add( flock );
			}
		}
		return result;
	}

	/// <summary>
	/// Flock.Create receives this side, and the new flock is registered in Flocks, so it is walked
	/// and serialized with the side.
	/// </summary>
	public Flock GetNewFlock() {
		Flock newFlock = Flock.Create( this );
		this.Flocks.Add(newFlock);
		return newFlock;
	}

  /// <summary>
  /// Opportunistic sides always use spawners. Otherwise scenario data can enable spawners for sides
  /// hostile to the side at index 1 of Sides, so the combat needs at least two sides when that flag
  /// is set.
  /// </summary>
  public bool GetUsesUninvolvedSpawnersInsteadOfFlagships() {
		if ( IsOpportunisticSide ) return true;
    if ( World.Instance.CurrentCombat.Scenario.GetData().EnemiesOfFirstSideUseUninvolvedSpawnersInsteadOfFlagships ) {
      if ( GetIsHostileTowards(World.Instance.CurrentCombat.Sides[1]) ) return true;
    }
    return false;
  }
  
  /// <summary>
  /// Indexed by (int)ShipScale, with six entries, so a scale value of six or more throws
  /// IndexOutOfRangeException. The autoresolve code adds these entries to this side's strength for
  /// its own deployable ships and squadron members.
  /// </summary>
  public static double[] AUTORESOLVE_ADD_PER_DEPLOYABLE_MINE = new double[] {
    0.0005,
    0.001,
    0.002,
    0.004,
    0.006,
    0.006
                                                                                    }; 
  public static double[] AUTORESOLVE_ADD_PER_DEPLOYABLE_ALLYORNEUTRAL = new double[] {
    0.00005,
    0.0001,
    0.0002,
    0.0004,
    0.0006,
    0.0006
  };
  /// <summary>
  /// Turns a type's MinYearCanAppear into a weight of 1 + year / 900, so year 450 gives 1.5 and
  /// year 0 gives 1.0.
  /// </summary>
  public const double AUTORESOLVE_RESEARCH_YEAR_DIVISOR = 900.0;
  public const double AUTORESOLVE_ADD_PER_TURRET_MINE = 0.0001;
  public const double AUTORESOLVE_ADD_PER_TURRET_ALLYORNEUTRAL = 0.00005;
  public const double AUTORESOLVE_ADD_PER_DEFENSIVEGOODIE_MINE = 0.001;
  public const double AUTORESOLVE_ADD_PER_DEFENSIVEGOODIE_ALLYORNEUTRAL = 0.0005;
  public const double AUTORESOLVE_ADD_PER_FLAGSHIP_ALLYORNEUTRAL = 0.0001;
  public const double AUTORESOLVE_ADD_PER_POWERUP_NOTENEMY = 0.05;
  public const double AUTORESOLVE_PILOT_MULTIPLIER = 0.05f;
  
	/// <summary>
	/// Classifies the side's visible flocks by lead ship. An armed lead has a positive
	/// DeploySpeedMultiplier and is not immune to all damage; any other deployable lead counts as
	/// incoming. Ten or more incoming leads return the floor value at once.
	/// </summary>
	public float CalculateSpawningMultiplierFromActiveFlocks() {
		int CountOfLiveArmedUpShips = 0, CountOfLiveIncomingShips = 0;

    for ( int i = 0; i < Flocks.Count; i++ ) {
      Flock flock = Flocks[i];
      Ship ship = flock.GetLeadShip();
      if ( ship == null ) continue;
      if ( ship.IsCompletelyHiddenAndDisabled ) continue;

      if ( (ship.Design.TypeData.DeploySpeedMultiplier > 0 && ship.Design.TypeData.ImmuneToAllDamage == false) ) //these are capturable drones, and we test for ImmuneToAllDamage for capturable but un-capture-state goodies
        CountOfLiveArmedUpShips++;
      else if ( !ship.Design.TypeData.IsNonDeployable ) //this catches drones still in their "deploying" period
        CountOfLiveIncomingShips++;
		}
    if ( CountOfLiveIncomingShips >= 10 ) {
      //if our body count alone is that high, throttle us down, just in case things got crazy
      return 0.0001f;
    }
    float result = 1f; //100% spawn rate

    // Incoming divided by armed plus one; the +1 keeps the division defined when nothing is armed.
    // Example: 0 incoming and 3 armed gives a ratio of 0, so the result is 1 × 5 = 5, then × 8
    // below for fewer than two incoming, which gives 40.
    float ratioOfTheirArmedToOurs = ((float)CountOfLiveIncomingShips / ((float)CountOfLiveArmedUpShips + 1.0f));
    // Example: 3 incoming and 1 armed gives 1.5, and the result becomes 2.1 − 1.5 = 0.6. A ratio
    // of 2 or more, such as 5 incoming with none armed, leaves the result at 1.
    if ( ratioOfTheirArmedToOurs < 1.0f ) {
      //If we have too many armed ships compared to their incoming ones, spawn them faster
      ratioOfTheirArmedToOurs = 1.0f - ratioOfTheirArmedToOurs;
      result *= ratioOfTheirArmedToOurs*5f;
    } else if ( ratioOfTheirArmedToOurs < 2.0f ) {
      //If we have more incoming ships than our armed, then throttle down spawning a bit
      ratioOfTheirArmedToOurs = 2.1f - ratioOfTheirArmedToOurs;
      result *= ratioOfTheirArmedToOurs;
    }
    for ( int i = CountOfLiveIncomingShips-10; i > 0; i-- ) {
      //if our body count alone is that high, throttle us down, just in case things got crazy
      result *= 0.4f;
    }
    if ( CountOfLiveIncomingShips < 2 ) {
      //if we're low on bodies, let's spawn them faster!
      result *= 8f;
    }
		return result;
	}
  
  /// <summary>
  /// SerializeTo does not write these totals. SetAutoResolveStartingValuesNonSim resets each one
  /// before filling it, so they hold only the figures of its latest call.
  /// </summary>
  public double AutoResolve_BaseStrengthMultiplier = 1.0;
  public double AutoResolve_FullStrengthMultiplier = 1.0;
  public int AutoResolve_CountOfOriginalFlagshipsOrCenterpieces = 0;
  public double AutoResolve_OriginalHealthinessOfFlagshipsOrCenterpieces = 0;
  public double AutoResolve_FightingStrengthRemaining = 0;
  public double AutoResolve_FightingStrengthAtStart = 0;
  public int AutoResolve_TotalInvolvedShips_Literal = 0;
  public double AutoResolve_TotalInvolvedShips_EffectiveForPilots = 0;
  public double AutoResolve_TotalInvolvedShips_EffectiveForShipKills = 0;
  public double AutoResolve_InfluenceLossFactor = 0;
  public double AutoResolve_ShipKillFactor = 0;
  public double AutoResolve_PilotGrantedEvery = 0.0;
  public double AutoResolve_TotalInfluencePlayerWouldLoseByShootingStuff = 0;
  public double AutoResolve_TotalInfluencePlayerHasLostViaAutoResolve = 0;
  public double AutoResolve_ProgressTowardGrantedPilot = 0;
  public double AutoResolve_TotalKillsByThisSide = 0;
  public int AutoResolve_CountOfRescuedPilots = 0;
  public double AutoResolve_CountOfShipsRemaining = 0;
  public int AutoResolve_FlagshipCount = 0;
  public System.Collections.Generic.List<Armada> AutoResolve_ReferencedArmadas = new System.Collections.Generic.List<Armada>();
  //This is just reference, since the collection of credit from autoresolve ticks over, since it needs to be fair to the player
  public double AutoResolve_Reference_CreditsWouldHaveIf100PercentKilledAll = 0.0;
  /// <summary>
  /// Without a combat and player ship it returns and leaves the previous values in place. Both
  /// lists are appended to and never cleared, so the caller owns them and can pass the same lists
  /// for several sides.
  /// </summary>
  public void SetAutoResolveStartingValuesNonSim( System.Collections.Generic.List<Ship> shipsToSlowlyDestroy, System.Collections.Generic.List<Ship> spyProbes ) {
    if ( World.Instance.CurrentCombat == null || World.Instance.CurrentCombat.PlayerShip == null ) return;
    AutoResolve_BaseStrengthMultiplier = 1.0;
    AutoResolve_FullStrengthMultiplier = 1.0;
    AutoResolve_CountOfOriginalFlagshipsOrCenterpieces = 0;
    AutoResolve_OriginalHealthinessOfFlagshipsOrCenterpieces = 0;
    AutoResolve_FightingStrengthRemaining = 0;
    AutoResolve_FightingStrengthAtStart = 0;
    AutoResolve_TotalInvolvedShips_Literal = 0;
    AutoResolve_TotalInvolvedShips_EffectiveForPilots = 0;
    AutoResolve_TotalInvolvedShips_EffectiveForShipKills = 0;
    AutoResolve_InfluenceLossFactor = 0;
    AutoResolve_ShipKillFactor = 0;
    AutoResolve_PilotGrantedEvery = 0.0;
    AutoResolve_TotalInfluencePlayerWouldLoseByShootingStuff = 0;
    AutoResolve_TotalInfluencePlayerHasLostViaAutoResolve = 0;
    AutoResolve_ProgressTowardGrantedPilot = 0;
    AutoResolve_TotalKillsByThisSide = 0;
    AutoResolve_CountOfRescuedPilots = 0;
    AutoResolve_CountOfShipsRemaining = 0;
    AutoResolve_FlagshipCount = 0;
    AutoResolve_ReferencedArmadas.Clear();
    AutoResolve_Reference_CreditsWouldHaveIf100PercentKilledAll = 0.0;
    
    // Assassins, AFA and Pirates share the Pirate group, Obscura has its own group, and every
    // other type uses Normal.
    ShipGroup group = ShipGroup.Normal;
    switch ( SideType ) {
      case CombatSideType.Assassins:
      case CombatSideType.AFA:
      case CombatSideType.Pirates:
        group = ShipGroup.Pirate;
        break;
      case CombatSideType.Obscura:
        group = ShipGroup.Obscura;
        break;
    }

    Race.GetData().State.RecalculateHullAndShieldMultipliers(false);
    AutoResolve_BaseStrengthMultiplier = Race.GetData().State.GetShipAutoResolveMultiplier( group );
    AutoResolve_FullStrengthMultiplier = AutoResolve_BaseStrengthMultiplier;

    // The player flagship lives outside Ships, so it is counted here by hand unless its type is a
    // flagship, in which case DoForShips in the loop below counts it through the flagship branch.
    if ( SideType == CombatSideType.Player && !World.Instance.CurrentCombat.PlayerShip.Design.TypeData.IsFlagshipType ) {
      AutoResolve_TotalInvolvedShips_Literal++;
      AutoResolve_TotalInvolvedShips_EffectiveForPilots += 5;
      AutoResolve_TotalInvolvedShips_EffectiveForShipKills++;

      AutoResolve_CountOfOriginalFlagshipsOrCenterpieces++;
      AutoResolve_OriginalHealthinessOfFlagshipsOrCenterpieces += AutoResolve_GetOriginalHealthinessForShip( World.Instance.CurrentCombat.PlayerShip, ref AutoResolve_TotalInvolvedShips_Literal, ref AutoResolve_TotalInvolvedShips_EffectiveForPilots, ref AutoResolve_TotalInvolvedShips_EffectiveForShipKills, ref AutoResolve_Reference_CreditsWouldHaveIf100PercentKilledAll, ref AutoResolve_TotalInfluencePlayerWouldLoseByShootingStuff );
    }
    DoForShips( delegate( Ship S ) {
      // Spy probes are collected before the skip test below, so a spy probe is listed even when
      // its type is left out of the tallies.
      if ( S.Design.TypeData.IsSpyProbe ) 
        spyProbes.Add( S );
      if ( S.Design.TypeData.ImmuneToAllDamage || (S.Design.TypeData.IsCapturable && !S.Design.TypeData.IsPowerup) || S.Design.TypeData.IsCivilianGoodie )
        return; //skip this type entirely for autoresolve stuff
      double MinYearMultiplier = 1.0 + (S.Design.TypeData.MinYearCanAppear/AUTORESOLVE_RESEARCH_YEAR_DIVISOR);

      // Each armada is recorded once, whichever branch the ship falls into afterwards.
      Armada armadaIfAny = S.GetArmadaIfAny();
      if ( armadaIfAny != null && !AutoResolve_ReferencedArmadas.Contains( armadaIfAny ) )
        AutoResolve_ReferencedArmadas.Add( armadaIfAny );
      
      // The branches are tried in order and a ship lands in the first that fits, so a
      // flagship-type turret is tallied only as a flagship. Each flagship-like ship counts 5
      // toward pilots and one toward kills, and adds its healthiness, credit and influence at full
      // value.
      if ( S.Design.TypeData.IsFlagshipType || S.Design.TypeData.MayBeCenterpiece || S.Design.TypeData.IsMinorFlagshipLikeThing ) {
        if ( S.Design.TypeData.IsFlagshipType ) {
          AutoResolve_FlagshipCount++;
        }
        // Minor flagship-like ships of a side hostile to the player are handed back for gradual
        // destruction. A type that is both minor and a flagship type adds two to FlagshipCount.
        if ( S.Design.TypeData.IsMinorFlagshipLikeThing && this.GetIsHostileTowardsPlayer() ) {
          shipsToSlowlyDestroy.Add( S );
          S.SetAutoResolveStartingValuesNonSim_OnlyForTargetShipsToDestroy();
          AutoResolve_FlagshipCount++; //yes, need to count this as a flagship on the player side whem it's destroyed
        }
        AutoResolve_TotalInvolvedShips_Literal++;
        AutoResolve_TotalInvolvedShips_EffectiveForPilots += 5;
        AutoResolve_TotalInvolvedShips_EffectiveForShipKills++;
        AutoResolve_CountOfOriginalFlagshipsOrCenterpieces++;
        AutoResolve_Reference_CreditsWouldHaveIf100PercentKilledAll += Ship.ApplyAmountOfCreditToGain( this, S.Design.TypeData.Type, 100,100, true );
        AutoResolve_TotalInfluencePlayerWouldLoseByShootingStuff += Ship.ApplyInfluenceLosses( this, S.GetArmadaIfAny(), S.Design.TypeData.Type, 100, 100, true);
        AutoResolve_OriginalHealthinessOfFlagshipsOrCenterpieces += AutoResolve_GetOriginalHealthinessForShip( S, 
            ref AutoResolve_TotalInvolvedShips_Literal, 
            ref AutoResolve_TotalInvolvedShips_EffectiveForPilots, 
            ref AutoResolve_TotalInvolvedShips_EffectiveForShipKills,
            ref AutoResolve_Reference_CreditsWouldHaveIf100PercentKilledAll,
            ref AutoResolve_TotalInfluencePlayerWouldLoseByShootingStuff );
      } else if ( S.Design.TypeData.TurretWithSeedingFrequency > 0 ) {
        // Turrets add strength and a literal count only, with no pilots, kills, credit or
        // influence.
        AutoResolve_FullStrengthMultiplier += AUTORESOLVE_ADD_PER_TURRET_MINE * MinYearMultiplier;
        AutoResolve_TotalInvolvedShips_Literal++;
        //no other autoresolve counting here
      } else if ( S.Design.TypeData.IsDefensiveGoodie ) {
        AutoResolve_FullStrengthMultiplier += AUTORESOLVE_ADD_PER_DEFENSIVEGOODIE_MINE * MinYearMultiplier;
        AutoResolve_TotalInvolvedShips_Literal++;
        AutoResolve_TotalInvolvedShips_EffectiveForShipKills++;
        AutoResolve_Reference_CreditsWouldHaveIf100PercentKilledAll += Ship.ApplyAmountOfCreditToGain( S.Side, S.Design.TypeData.Type, 100,100, true );
        AutoResolve_TotalInfluencePlayerWouldLoseByShootingStuff += Ship.ApplyInfluenceLosses( S.Side, S.GetArmadaIfAny(), S.Design.TypeData.Type, 100, 100, true);
      } else if ( S.Design.TypeData.IsNonDeployable == false ) {
        AutoResolve_TotalInvolvedShips_Literal++;
        AutoResolve_TotalInvolvedShips_EffectiveForShipKills++;
        AutoResolve_Reference_CreditsWouldHaveIf100PercentKilledAll += Ship.ApplyAmountOfCreditToGain( S.Side, S.Design.TypeData.Type, 100,100, true );
        AutoResolve_TotalInfluencePlayerWouldLoseByShootingStuff += Ship.ApplyInfluenceLosses( S.Side, S.GetArmadaIfAny(), S.Design.TypeData.Type, 100, 100, true);
        // Small ships and scales not listed add no pilot weight. Strength then grows by the
        // scale's entry times the year weight; for example, 0.002 × 1.5 = 0.003 for scale index 2
        // at year 450.
        switch ( S.Design.TypeData.Scale ) {
          case ShipScale.Medium: AutoResolve_TotalInvolvedShips_EffectiveForPilots += 0.15; break;
          case ShipScale.Large : AutoResolve_TotalInvolvedShips_EffectiveForPilots += 0.25; break;
          case ShipScale.Giant : case ShipScale.Unique: case ShipScale.Boss: AutoResolve_TotalInvolvedShips_EffectiveForPilots += 0.35; break;
        }
        AutoResolve_FullStrengthMultiplier += AUTORESOLVE_ADD_PER_DEPLOYABLE_MINE[(int)S.Design.TypeData.Scale] * MinYearMultiplier;
      } else if ( S.Design.TypeData.IsPowerup ) {
        // Powerups of a side not hostile to the player add 0.05 times the year weight to strength
        // and nothing to the counts.
        if ( !this.GetIsHostileTowardsPlayer() )
          AutoResolve_FullStrengthMultiplier += AUTORESOLVE_ADD_PER_POWERUP_NOTENEMY * MinYearMultiplier;
      } else if ( S.Design.TypeData.Scale == ShipScale.Unique || S.Design.TypeData.Scale == ShipScale.Boss ) { 
        AutoResolve_FullStrengthMultiplier += AUTORESOLVE_ADD_PER_DEFENSIVEGOODIE_MINE * MinYearMultiplier; //counted like one
        AutoResolve_TotalInvolvedShips_Literal++;
        AutoResolve_TotalInvolvedShips_EffectiveForShipKills++;
        AutoResolve_Reference_CreditsWouldHaveIf100PercentKilledAll += Ship.ApplyAmountOfCreditToGain( S.Side, S.Design.TypeData.Type, 100,100, true );
        AutoResolve_TotalInfluencePlayerWouldLoseByShootingStuff += Ship.ApplyInfluenceLosses( S.Side, S.GetArmadaIfAny(), S.Design.TypeData.Type, 100, 100, true);
      } else if ( S.Design.TypeData.Type == ShipType.HydralDefenseEmplacement || S.Design.TypeData.Type == ShipType.HydralDefenseEmplacement_PlayerVersion ) {
        AutoResolve_FullStrengthMultiplier += AUTORESOLVE_ADD_PER_DEFENSIVEGOODIE_ALLYORNEUTRAL * MinYearMultiplier; //counted like one
      } else {
        // Types that match no branch are logged and otherwise left out.
        ZenmevelDebugging.ZenmevelDebugLogSingleLine("No SetAutoResolveStartingValuesNonSim A entry defined for " + S.Design.TypeData.Type + "!", Verbosity.Displayed );
      }
    });
    if ( AutoResolve_FightingStrengthRemaining > 0 ) {
      double nonIgnorableAmount = (double)AutoResolve_FightingStrengthRemaining;
      
      DoForShipsThatAreFriendlyOrNeutralToMe( delegate( Ship S ) {
        if ( S.Side == this ) return; //skip my own ships
        if ( S.Design.TypeData.ImmuneToAllDamage || (S.Design.TypeData.IsCapturable && !S.Design.TypeData.IsPowerup) || S.Design.TypeData.IsCivilianGoodie )
          return; //skip this type entirely for autoresolve stuff
        double MinYearMultiplier = 1.0 + (S.Design.TypeData.MinYearCanAppear/AUTORESOLVE_RESEARCH_YEAR_DIVISOR);

        if ( S.Design.TypeData.IsFlagshipType || S.Design.TypeData.MayBeCenterpiece || S.Design.TypeData.IsMinorFlagshipLikeThing ) {
          AutoResolve_FullStrengthMultiplier += 0.0001 * MinYearMultiplier;
        } else if ( S.Design.TypeData.TurretWithSeedingFrequency > 0 ) {
          AutoResolve_FullStrengthMultiplier += AUTORESOLVE_ADD_PER_TURRET_ALLYORNEUTRAL * MinYearMultiplier;
          //no other autoresolve counting here
        } else if ( S.Design.TypeData.IsDefensiveGoodie ) {
          AutoResolve_FullStrengthMultiplier += AUTORESOLVE_ADD_PER_DEFENSIVEGOODIE_ALLYORNEUTRAL * MinYearMultiplier;
          //no other autoresolve counting here
        } else if ( S.Design.TypeData.IsNonDeployable == false ) {
          AutoResolve_FullStrengthMultiplier += AUTORESOLVE_ADD_PER_DEPLOYABLE_ALLYORNEUTRAL[(int)S.Design.TypeData.Scale] * MinYearMultiplier;
        } else if ( S.Design.TypeData.IsPowerup ) {
          if ( !this.GetIsHostileTowardsPlayer() )
            AutoResolve_FullStrengthMultiplier += AUTORESOLVE_ADD_PER_POWERUP_NOTENEMY * MinYearMultiplier;
          //no autoresolve counting here
        } else if ( S.Design.TypeData.Scale == ShipScale.Unique || S.Design.TypeData.Scale == ShipScale.Boss ) { 
          AutoResolve_FullStrengthMultiplier += AUTORESOLVE_ADD_PER_DEFENSIVEGOODIE_ALLYORNEUTRAL * MinYearMultiplier; //counted like one
          //no autoresolve counting here
        } else if ( S.Design.TypeData.Type == ShipType.HydralDefenseEmplacement || S.Design.TypeData.Type == ShipType.HydralDefenseEmplacement_PlayerVersion ) {
          AutoResolve_FullStrengthMultiplier += AUTORESOLVE_ADD_PER_DEFENSIVEGOODIE_ALLYORNEUTRAL * MinYearMultiplier; //counted like one
        } else {
          ZenmevelDebugging.ZenmevelDebugLogSingleLine("No SetAutoResolveStartingValuesNonSim B entry defined for " + S.Design.TypeData.Type + "!", Verbosity.Displayed );
        }
      });
      //this one we actually keep the cap on
      double minimumDifference = AutoResolve_FightingStrengthRemaining - nonIgnorableAmount;
      double cap = nonIgnorableAmount * AUTORESOLVE_ADD_PER_POWERUP_NOTENEMY;
      if ( minimumDifference > cap ) {
        AutoResolve_FightingStrengthRemaining = nonIgnorableAmount + cap;
      }
    }

    // Strength starts from the summed healthiness of flagship-like ships. A side with none still
    // gets 1.0 when its other ships raised the multiplier above the base, so it is not left at
    // zero strength. Example: healthiness 1.7 with multiplier 1.02 gives 1.734.
    AutoResolve_FightingStrengthRemaining = AutoResolve_OriginalHealthinessOfFlagshipsOrCenterpieces;
    if ( AutoResolve_FightingStrengthRemaining <= 0 && AutoResolve_FullStrengthMultiplier > AutoResolve_BaseStrengthMultiplier ) {
      AutoResolve_FightingStrengthRemaining = 1.0;
    }
    AutoResolve_FightingStrengthRemaining *= AutoResolve_FullStrengthMultiplier;

    // The Player side never earns pilots, because 999999 keeps the interval out of reach. For
    // other sides, 20 effective pilots, for example, give 20 × 0.05 = 1.0.
    if ( AutoResolve_TotalInvolvedShips_EffectiveForPilots <= 0 || this.SideType == CombatSideType.Player )
      AutoResolve_PilotGrantedEvery = 999999L;
    else
      AutoResolve_PilotGrantedEvery = AutoResolve_TotalInvolvedShips_EffectiveForPilots * AUTORESOLVE_PILOT_MULTIPLIER;
    // Influence loss per unit of strength, scaled by 0.737. It is zero for the Player side or for
    // a side with no strength.
    if ( AutoResolve_FightingStrengthRemaining <= 0 || this.SideType == CombatSideType.Player )
      AutoResolve_InfluenceLossFactor = 0;
    else
      AutoResolve_InfluenceLossFactor = AutoResolve_TotalInfluencePlayerWouldLoseByShootingStuff / AutoResolve_FightingStrengthRemaining * 0.737;
    // Ship kills per unit of strength. It is zero for the Player side or when no ships count
    // toward kills.
    if ( AutoResolve_TotalInvolvedShips_EffectiveForShipKills <= 0 || this.SideType == CombatSideType.Player  )
      AutoResolve_ShipKillFactor = 0;
    else
      AutoResolve_ShipKillFactor = AutoResolve_TotalInvolvedShips_EffectiveForShipKills / AutoResolve_FightingStrengthRemaining;
    // These snapshots record the opening strength and ship count so later progress can be measured
    // against them.
    AutoResolve_FightingStrengthAtStart = AutoResolve_FightingStrengthRemaining;
    AutoResolve_CountOfShipsRemaining = AutoResolve_TotalInvolvedShips_Literal;
  }

  /// <summary>
  /// Returns a ship's weighted health and adds its undeployed squadron members straight into the
  /// caller's counters through the ref parameters.
  /// </summary>
  public static double AutoResolve_GetOriginalHealthinessForShip( Ship S,
      ref int TotalInvolvedShips_Literal, 
      ref double TotalInvolvedShips_EffectiveForPilots, 
      ref double TotalInvolvedShips_EffectiveForShipKills,
      ref double Reference_CreditsWouldHaveIf100PercentKilledAll,
      ref double TotalInfluencePlayerWouldLoseByShootingStuff
      ) {
    double result = 1;
    // The player's flagship is scaled by twice the difficulty setting before any bonuses are
    // added, so the bonuses are not scaled by it.
    if ( S == World.Instance.CurrentCombat.PlayerShip )
      result *= World.Instance.DifficultyCombat.PlayerFlagshipHealthinessMultiplierForAutoresolve*2f;
    int maxShields = S.Design.GetMaxShieldStrength( S.Side, S.PilotType );
    int maxHull = S.Design.GetMaxHullStrength( S.Side, S.PilotType );
    // Shields weigh 0.2 and hull 0.8 of the health fraction. A zero maximum drops that part, so a
    // ship with no shields reaches at most 0.8.
    double shieldMultiplier = 0.2f;
    if ( maxShields <= 0 ) shieldMultiplier = 0.0;
    else shieldMultiplier *= ((double)(S.GetCurrentShieldStrength())/(double)(maxShields));
    double hullMultiplier = 0.8f;
    if ( maxHull <= 0 ) hullMultiplier = 0.0;
    else hullMultiplier *= ((double)(S.GetCurrentHullStrength())/(double)(maxHull));
    result += S.Design.TypeData.AddedDifficultyForAutoResolve/10f;

    if ( S.flagshipAbility != null ) {
      result += 0.2f;
    }
    // Bonuses are added before this multiply, so they shrink with damage as well. Example: a
    // non-player ship with AddedDifficultyForAutoResolve 5 and a flagship ability has 1 + 0.5 +
    // 0.2 = 1.7; at full shields and half hull the factor is 0.2 + 0.4 = 0.6, which gives 1.02.
    result *= shieldMultiplier+hullMultiplier;

    if ( S == World.Instance.CurrentCombat.PlayerShip ) {
      //do nothing
    } else {
      // Squadron members are added after the health multiply, so they count in full even on a
      // damaged carrier. Squadrons with a negative count or already deployed are skipped. Each
      // member adds its scale's entry, one literal ship, half a kill, and its credit and influence
      // values.
      for ( int i = 0; i < S.Squadrons.Count; i++ ) {
        Squadron squad = S.Squadrons[i];
        if ( squad.CurrentCount < 0 ) continue;
        if ( squad.GetIsAlreadyDeployed( i, S ) ) continue;
        result        += AUTORESOLVE_ADD_PER_DEPLOYABLE_MINE[(int)squad.Type.GetData().Scale] * squad.CurrentCount;
        TotalInvolvedShips_Literal += squad.CurrentCount;
        TotalInvolvedShips_EffectiveForShipKills += squad.CurrentCount * 0.5;
        Reference_CreditsWouldHaveIf100PercentKilledAll
          += squad.CurrentCount * Ship.ApplyAmountOfCreditToGain( S.Side, squad.Type, 100,100, true );
        TotalInfluencePlayerWouldLoseByShootingStuff
          +=  squad.CurrentCount * Ship.ApplyInfluenceLosses( S.Side, S.GetArmadaIfAny(), squad.Type, 100, 100, true);
        
        // Pilot weight per member is 0.1, 0.2 or 0.3 by scale, lighter than the 0.15, 0.25 or 0.35
        // given to a deployed ship; other scales add none.
        switch ( squad.Type.GetData().Scale ) {
          case ShipScale.Medium: TotalInvolvedShips_EffectiveForPilots += 0.1*squad.CurrentCount; break;
          case ShipScale.Large : TotalInvolvedShips_EffectiveForPilots += 0.2*squad.CurrentCount; break;
          case ShipScale.Giant : case ShipScale.Unique: case ShipScale.Boss: TotalInvolvedShips_EffectiveForPilots += 0.3*squad.CurrentCount; break;
        }
      }
    }
    return result;
  }
  
	/// <summary>
	/// Whatever means the table forces no stance.
	/// </summary>
	public enum CombatSideResult : int {
		Whatever = 0,
		Hostile,
		Friendly,
		Neutral
	}
	
	/// <summary>
	/// The result depends on argument order: MainGovernment then Assassins gives Hostile, while
	/// Assassins then MainGovernment falls to Whatever. Unknown or Length in the first position
	/// gives Whatever. Obscura in the first position is hostile to every type except Obscura,
	/// Unknown included.
	/// </summary>
	public static CombatSideResult GetForcedCombatSideResultBetween( CombatSideType Type1, CombatSideType Type2 ) {
		switch ( Type1 ) {
			case CombatSideType.Player :
			switch ( Type2 ) {
				case CombatSideType.Assassins :
				case CombatSideType.AFA :
				case CombatSideType.Pirates :
				case CombatSideType.Obscura:
					return CombatSideResult.Hostile;
        default : return CombatSideResult.Whatever;
			} break;
			case CombatSideType.MainGovernment :
			switch ( Type2 ) {
				case CombatSideType.Assassins :
				case CombatSideType.AFA :
				case CombatSideType.Pirates :
				case CombatSideType.Obscura:
					return CombatSideResult.Hostile;
        default : return CombatSideResult.Whatever;
			} break;
			case CombatSideType.Assassins :
			switch ( Type2 ) {
				case CombatSideType.Player :
      case CombatSideType.Obscura:
					return CombatSideResult.Hostile;
				case CombatSideType.Assassins :
					return CombatSideResult.Friendly;
				case CombatSideType.AFA :
				case CombatSideType.Pirates :
					return CombatSideResult.Neutral;
        default : return CombatSideResult.Whatever;
			} break;
			case CombatSideType.AFA :
			case CombatSideType.Pirates :
			switch ( Type2 ) {
				case CombatSideType.Player :
				case CombatSideType.MainGovernment :
      case CombatSideType.Obscura:
					return CombatSideResult.Hostile;
				case CombatSideType.Assassins :
				case CombatSideType.AFA :
				case CombatSideType.Pirates :
					return CombatSideResult.Neutral;
        default : return CombatSideResult.Whatever;
			} break;
      case CombatSideType.Obscura:
        switch ( Type2 ) {
				case CombatSideType.Obscura:
					return CombatSideResult.Friendly;
        default : return CombatSideResult.Hostile;
      }
      break;
		}
		return CombatSideResult.Whatever;
  }

  /// <summary>
  /// True when any side's race is obscura-invaded. This is judged from race state rather than
  /// SideType, so a side of any type can trigger the obscura rules in MakeHostileTo and
  /// MakeFriendlyTo.
  /// </summary>
  private bool GetCombatHasAnyObscura() {
    if ( World.Instance.CurrentCombat == null ) return false;
    bool result = false;
				World.Instance.CurrentCombat.DoForSides( delegate( CombatSide side ) {
          if ( side.Race.GetData().State.IsObscuraInvadedRace )
            result = true;
				});
    return result;
  }

  /// <summary>
  /// The Player side returns 100 toward everyone. A MainGovernment side uses its race's Influence
  /// toward the player and its attitude toward the race of a MainGovernment or Assassins side.
  /// Pairs with no case, such as MainGovernment toward AFA, Assassins toward Pirates, or any
  /// Unknown side, return 0.
  /// </summary>
  public float GetRelationsValueWith( CombatSide Other ) {
    switch ( SideType ) {
      case CombatSideType.Player:
        return 100f;
      case CombatSideType.Obscura:
        if ( Other.SideType == CombatSideType.Obscura ) return 100f;
        return -999f;
      case CombatSideType.MainGovernment:
        switch ( Other.SideType ) {
          case CombatSideType.Player:
            return Race.GetData().State.Influence;
          case CombatSideType.MainGovernment:
          case CombatSideType.Assassins:
            return Race.GetData().State.GetAttitude( Other.Race );
          case CombatSideType.Pirates:
            return -999f;
        }
        break;
      case CombatSideType.Assassins:
        switch ( Other.SideType ) {
          case CombatSideType.Player:
            return -999f;
          case CombatSideType.MainGovernment:
          case CombatSideType.Assassins:
            return Race.GetData().State.GetAttitude( Other.Race );
        }
        break;
      case CombatSideType.Pirates:
        switch ( Other.SideType ) {
          case CombatSideType.AFA:
          case CombatSideType.Pirates:
            return 999f;
          default:
            return -999f;
        }
      case CombatSideType.AFA:
        switch ( Other.SideType ) {
          case CombatSideType.AFA:
          case CombatSideType.Pirates:
            return 999f;
          default:
            return -999f;
        }
    }
    return 0f;
  }

  /// <summary>
  /// Needs a combat. Returns false unless this side is a constellation side or allied with one, and
  /// then true when any constellation in the combat has a turret ID.
  /// </summary>
  public bool GetHasAlliedTurrets() {
    if ( !GetIsFriendlyTowardsConstellationSide() ) return false;
    for ( int i = 0; i < World.Instance.CurrentCombat.Constellations.Count; i++ ) {
      Constellation constellation = World.Instance.CurrentCombat.Constellations[i];
      if ( constellation.TurretIDs.Count > 0 ) return true;
    }
    return false;
  }

	/// <summary>
	/// MainGovernment, Obscura and Unknown sides fall through to the race's colour code and plural
	/// name. The other named types fill their localized template with the colour code and singular
	/// name.
	/// </summary>
	public string GetSideName() {
		switch ( SideType ) {
			case CombatSideType.Player :
				return Language.Current.GetValue("Side_You");
			case CombatSideType.MainGovernment :
				//break and return the race name below
				break;
			case CombatSideType.Assassins :
				return string.Format( Language.Current.GetValue("Side_Assassins"), Race.GetData().GetColorHex_ForCombatContext() + Race.GetData().GetName_ForCombatContext() );
			case CombatSideType.AFA :
				return string.Format( Language.Current.GetValue("Side_AFA"), Race.GetData().GetColorHex_ForCombatContext() + Race.GetData().GetName_ForCombatContext() );
			case CombatSideType.Pirates :
				return string.Format( Language.Current.GetValue("Side_Pirates"), Race.GetData().GetColorHex_ForCombatContext() + Race.GetData().GetName_ForCombatContext() );
		}
		return Race.GetData().GetColorHex_ForCombatContext() + Race.GetData().GetNamePlural_ForCombatContext();
	}

  /// <summary>
  /// Hostility is checked first. The Player side itself reports Ally, since it is never hostile
  /// toward itself.
  /// </summary>
  public string GetAutoResolveStanceName() {
    if ( GetIsHostileTowardsPlayer() ) return Language.Current.GetValue("AutoResolve_Enemy");
    else if ( GetIsFriendlyTowardsPlayer() ) return Language.Current.GetValue("AutoResolve_Ally");
    else return Language.Current.GetValue("AutoResolve_Neutral");
  }
  
	/// <summary>
	/// Needs RelatedContract to be set. A contract with a hostile credit style grants credit for
	/// kills against any side. With only a friendly style, it needs at least two sides and grants
	/// credit only when this side and the side at index 1 are hostile in either direction, so that
	/// side itself never qualifies.
	/// </summary>
	public bool GetShouldShipKillsAgainsMeGrantCredit() {
    if ( World.Instance.CurrentCombat == null ) return false;
    bool result = false;
    
    if ( World.Instance.CurrentCombat.RelatedContract.TypeData.GainCreditHostileStyle > 0 )
      result = true;
    else if ( World.Instance.CurrentCombat.RelatedContract.TypeData.GainCreditFriendlyStyle > 0 && World.Instance.CurrentCombat.Sides.Count > 1 ) {
      CombatSide target = World.Instance.CurrentCombat.Sides[1];
      if ( target.GetIsHostileTowards( this ) || this.GetIsHostileTowards( target) ) result = true;
    }
    return result;
  }

}
