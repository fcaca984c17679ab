/*
 * Rebuilds a meta-map node from a serialized buffer by reading every field in a fixed order, and
 * adapts to older world versions by discarding values they wrote or defaulting values they lacked.
 * References to other nodes and to aliens are resolved through World.Instance, so those must
 * already be loaded when a node is read. After reading, the node gets its map bounds, the world's
 * highest node key is raised if needed, race-specific state that no longer fits the owner is
 * stripped, images are preloaded and the tech-based ground defense is cached. The other methods
 * are small queries and setters for player visibility, hue tinting and icon placement.
 */
using UnityEngine;

public partial class MetaMapNode
{
	/// <summary>
	/// Each read advances the buffer, so the order here must match the writer exactly; one read too
	/// many or too few shifts every later field. A `&lt;` version gate reads and throws away a
	/// value only older saves contain, and a `&gt;=` gate reads a field only newer saves contain,
	/// otherwise leaving whatever the constructor set.
	/// </summary>
	public static MetaMapNode DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion)
	{
		// Type and primary key come first because the constructor needs both before any other
		// field can be assigned.
		MetaMapNodeType type = (MetaMapNodeType)InputBuffer.ReadInt32();
		int primaryKeyID = InputBuffer.ReadInt32();
		MetaMapNode metaMapNode = new MetaMapNode(primaryKeyID, type);
		metaMapNode.IndividualName = InputBuffer.ReadString();
		metaMapNode.Location.x = InputBuffer.ReadFloat();
		metaMapNode.Location.y = InputBuffer.ReadFloat();
		// The stored integer is used directly as the index into the race lookup, so it must be a
		// valid race index.
		metaMapNode.Owner = RaceTypeData.Lookup[InputBuffer.ReadInt32()];
		metaMapNode.OverrideImageType = (NodeImageType)InputBuffer.ReadInt32();
		metaMapNode.OverrideImageWidth = InputBuffer.ReadInt32();
		metaMapNode.NodeID = InputBuffer.ReadString();
		// A node aimed at itself (an HQ moving by offset, a planet whose armada docked back into
		// it) is not in the world's list yet, so the lookup alone would lose that aim.
		int destinationID = InputBuffer.ReadInt32();
		metaMapNode.Destination = destinationID == primaryKeyID ? metaMapNode : World.Instance.FindMetaMapNodeByID(destinationID);
		metaMapNode.DestinationOffset.x = InputBuffer.ReadFloat();
		metaMapNode.DestinationOffset.y = InputBuffer.ReadFloat();
		// Saves older than ObscuraInvasion wrote two extra booleans here; they are read only to
		// keep the stream aligned.
		if (DeserializingWorldVersion < WorldSerializationVersion.ObscuraInvasion)
		{
			InputBuffer.ReadBool();
			InputBuffer.ReadBool();
		}
		// This must be read before the override image is loaded below, because its
		// associatedExpansion is passed to LoadImage.
		metaMapNode.PlanetTypeData = PlanetTypeData.Lookup[InputBuffer.ReadInt32()];
		// The override image loads only when a type is set, that type has a non-empty image name
		// and the width is positive; otherwise OverrideImage keeps its constructed value.
		if (metaMapNode.OverrideImageType != NodeImageType.None && metaMapNode.OverrideImageType.GetData().ImageName != string.Empty && metaMapNode.OverrideImageWidth > 0)
		{
			metaMapNode.OverrideImage = Game.Instance.LoadImage("Planets/" + metaMapNode.OverrideImageType.GetData().ImageName, metaMapNode.OverrideImageWidth, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, metaMapNode.PlanetTypeData.associatedExpansion, false, false);
		}
		metaMapNode.BaseIsPlayerOwned = InputBuffer.ReadBool();
		metaMapNode.UsableLandArea = InputBuffer.ReadInt32();
		metaMapNode.UnusableLandArea = InputBuffer.ReadInt32();
		metaMapNode._hasPlayerInformant = InputBuffer.ReadBool();
		metaMapNode.HasBeenDestroyedByMetaMapAOE = InputBuffer.ReadBool();
		if (DeserializingWorldVersion < WorldSerializationVersion.AIPlanetHandlingRouting)
		{
			InputBuffer.ReadBool();
		}
		metaMapNode.OutpostTypeToConstruct = (MetaMapNodeType)InputBuffer.ReadInt32();
		metaMapNode.WasUnderOverwhelmingAttackOnLastCheck = InputBuffer.ReadBool();
		metaMapNode.CurrentAngleRadians = InputBuffer.ReadFloat();
		metaMapNode.TrendingRCIValue = (RCIBarType)InputBuffer.ReadInt32();
		metaMapNode.TrendingPositive = InputBuffer.ReadBool();
		metaMapNode.TrendRemainingMonths = InputBuffer.ReadInt32();
		metaMapNode.CurrentDisease = (DiseaseType)InputBuffer.ReadInt32();
		// Older saves stored a float in this slot; it is discarded rather than converted, and the
		// outsourced contract timer starts at zero.
		if (DeserializingWorldVersion < WorldSerializationVersion.DecayingObscuraRaces)
		{
			InputBuffer.ReadFloat();
			metaMapNode.OutsourcedContractRemainingTime = 0;
		}
		else
		{
			metaMapNode.OutsourcedContractRemainingTime = InputBuffer.ReadInt32();
		}
		metaMapNode.IsDerelict = InputBuffer.ReadBool();
		metaMapNode.HasDoubledShipConstructionRateForXMonths = InputBuffer.ReadInt32();
		// These ship-rate timers and the attack beacon exist only in newer saves; older loads keep
		// the constructor's values.
		if (DeserializingWorldVersion >= WorldSerializationVersion.SinglePlayerManifestDestinyBetrayal)
		{
			metaMapNode.HasTripledShipConstructionRateForXMonthsOutOfFearOfHydral = InputBuffer.ReadInt32();
		}
		if (DeserializingWorldVersion >= WorldSerializationVersion.BattleChatter)
		{
			metaMapNode.HasHaltedShipConstructionRateForXMonths = InputBuffer.ReadInt32();
		}
		metaMapNode.MonthsSinceDiseaseBegan = InputBuffer.ReadInt32();
		metaMapNode.DiseaseIsInRemission = InputBuffer.ReadBool();
		if (DeserializingWorldVersion >= WorldSerializationVersion.NonRandomFleetSpawns)
		{
			metaMapNode.HasPlayerAttackBeacon = InputBuffer.ReadBool();
		}
		metaMapNode.HiveQueenMood = (ThoraxianHiveQueenMood)InputBuffer.ReadInt32();
		metaMapNode.HiveQueenLocalAssassinations = InputBuffer.ReadInt32();
		metaMapNode.HiveQueenMonthsUntilNextMoodSwing = InputBuffer.ReadInt32();
		metaMapNode.MonthsUntilNextHiveQueen = InputBuffer.ReadInt32();
		metaMapNode.BirthRateDoubledForXMonths = InputBuffer.ReadInt32();
		metaMapNode.NormalConstructionProjectType = (NodeBuildingType)InputBuffer.ReadInt32();
		metaMapNode.NormalConstructionProjectMonthsRemaining = InputBuffer.ReadFloat();
		metaMapNode.ExtraConstructionProjectType = (NodeBuildingType)InputBuffer.ReadInt32();
		metaMapNode.ExtraConstructionProjectMonthsRemaining = InputBuffer.ReadFloat();
		metaMapNode.ArmadaImprovementMonthsRemaining = InputBuffer.ReadFloat();
		metaMapNode.ArmadaConstructionMonthsRemaining = InputBuffer.ReadFloat();
		metaMapNode.ProgressTowardsNextUnitOfUsableLand = InputBuffer.ReadFloat();
		// Alien references are stored as IDs and resolved against the aliens the world holds at
		// this moment.
		metaMapNode.HiveQueen = World.Instance.FindAlienByID(InputBuffer.ReadInt32());
		metaMapNode.Spokespeltian = World.Instance.FindAlienByID(InputBuffer.ReadInt32());
		metaMapNode.PeltianVotingProxies = InputBuffer.ReadFloat();
		metaMapNode.MonthsUntilNextRogueAsteroidOrThoraxianHunter = InputBuffer.ReadInt32();
		metaMapNode.LastDX = InputBuffer.ReadFloat();
		metaMapNode.LastDY = InputBuffer.ReadFloat();
		metaMapNode.BoarineRegent = World.Instance.FindAlienByID(InputBuffer.ReadInt32());
		metaMapNode.NormalAcutianIndustrialBuildingUnderConstruction = (NodeBuildingType)InputBuffer.ReadInt32();
		metaMapNode.NormalAcutianIndustrialBuildingMonthsRemaining = InputBuffer.ReadFloat();
		metaMapNode.ExtraAcutianIndustrialBuildingUnderConstruction = (NodeBuildingType)InputBuffer.ReadInt32();
		metaMapNode.ExtraAcutianIndustrialBuildingMonthsRemaining = InputBuffer.ReadFloat();
		metaMapNode.InfluenceChangeFromAcutianBuildingsDestroyed = InputBuffer.ReadInt32();
		metaMapNode.MonthsUntilNextAcutianIndustryQuorum = InputBuffer.ReadInt32();
		metaMapNode.AllShipProductionShutDownForXMonths = InputBuffer.ReadInt32();
		metaMapNode.ShipConstructionSpeedQuarteredForXMonths = InputBuffer.ReadInt32();
		metaMapNode.RemainingCiviliansLeftToKillBeforePOW = InputBuffer.ReadFloat();
		metaMapNode.SolarDateOfLastGroundAttack = InputBuffer.ReadFloat();
		metaMapNode.SpecialImageType = (NodeImageType)InputBuffer.ReadInt32();
		metaMapNode.SpaceJunkBuildup = InputBuffer.ReadInt32();
		if (DeserializingWorldVersion < WorldSerializationVersion.AIPlanetHandlingRouting)
		{
			InputBuffer.ReadFloat();
		}
		metaMapNode.OriginalOwner = (RaceType)InputBuffer.ReadInt32();
		metaMapNode.ScheduledAutoResolveCombatWithNodeID = InputBuffer.ReadInt32();
		// Before this version the slot held a float that is dropped; newer saves hold an integer
		// game second instead.
		if (DeserializingWorldVersion < WorldSerializationVersion.ScheduledAutoResolveCombatBlockingMovementAndSkirmishers)
		{
			InputBuffer.ReadFloat();
		}
		else
		{
			metaMapNode.ScheduledAutoResovleDoNextStepAfterGameSecond = InputBuffer.ReadInt32();
		}
		metaMapNode.ScheduledAutoResolveCombatBlockingMovement = InputBuffer.ReadBool();
		metaMapNode.SecondsUntilNextSkirmisherSpawn = InputBuffer.ReadFloat();
		metaMapNode.ShouldBeRemovedWhenContractIDNoLongerPresent = InputBuffer.ReadInt32();
		if (DeserializingWorldVersion >= WorldSerializationVersion.RemoveArchipelagoPeltia)
		{
			metaMapNode.EmergencyReserveSquadrons = InputBuffer.ReadFloat();
		}
		if (DeserializingWorldVersion >= WorldSerializationVersion.RangedDefenses)
		{
			metaMapNode.ScheduledAutoResovleStartedOnGameSecond = InputBuffer.ReadInt32();
			metaMapNode.PlayerOutpostsOnly_AutoresolveProgressTowardsTakingPowerDamage = InputBuffer.ReadFloat();
			metaMapNode.AutoresolveProgressTowardsTakingPopulationDamage = InputBuffer.ReadFloat();
		}
		if (DeserializingWorldVersion >= WorldSerializationVersion.FluffierBagData)
		{
			metaMapNode.GameSecondOfLastDefensiveBuildingFire = InputBuffer.ReadInt32();
		}
		// Older saves lacked totals, so each total is set to the months remaining; a project with
		// 3.5 months left then reads 3.5 of 3.5, showing no progress made yet.
		if (DeserializingWorldVersion >= WorldSerializationVersion.DidYouKnowTips)
		{
			metaMapNode.NormalConstructionProjectTotalMonthsRequired = InputBuffer.ReadFloat();
			metaMapNode.ExtraConstructionProjectTotalMonthsRequired = InputBuffer.ReadFloat();
			metaMapNode.NormalAcutianIndustrialBuildingTotalMonthsRequired = InputBuffer.ReadFloat();
			metaMapNode.ExtraAcutianIndustrialBuildingTotalMonthsRequired = InputBuffer.ReadFloat();
			metaMapNode.ArmadaConstructionMonthsTotalMonthsRequired = InputBuffer.ReadFloat();
			metaMapNode.ArmadaImprovementMonthsTotalMonthsRequired = InputBuffer.ReadFloat();
		}
		else
		{
			metaMapNode.NormalConstructionProjectTotalMonthsRequired = metaMapNode.NormalConstructionProjectMonthsRemaining;
			metaMapNode.ExtraConstructionProjectTotalMonthsRequired = metaMapNode.ExtraConstructionProjectMonthsRemaining;
			metaMapNode.NormalAcutianIndustrialBuildingTotalMonthsRequired = metaMapNode.NormalAcutianIndustrialBuildingMonthsRemaining;
			metaMapNode.ExtraAcutianIndustrialBuildingTotalMonthsRequired = metaMapNode.ExtraAcutianIndustrialBuildingMonthsRemaining;
			metaMapNode.ArmadaConstructionMonthsTotalMonthsRequired = metaMapNode.ArmadaConstructionMonthsRemaining;
			metaMapNode.ArmadaImprovementMonthsTotalMonthsRequired = metaMapNode.ArmadaImprovementMonthsRemaining;
		}
		if (DeserializingWorldVersion >= WorldSerializationVersion.Netherfluff)
		{
			metaMapNode.LastDateSuccessfullyAttackedByPlayer = InputBuffer.ReadFloat();
		}
		if (DeserializingWorldVersion >= WorldSerializationVersion.ChronaMeasures)
		{
			metaMapNode.LastDateSuccessfullyDefendedByPlayer = InputBuffer.ReadFloat();
		}
		if (DeserializingWorldVersion >= WorldSerializationVersion.OsileFamilyFarm)
		{
			metaMapNode.LastDateSabotaged = InputBuffer.ReadFloat();
		}
		if (DeserializingWorldVersion >= WorldSerializationVersion.IGObservatory)
		{
			metaMapNode.LastDateOfAttackDuringDispatchNotification = InputBuffer.ReadFloat();
		}
		// Every collection from here on is a count followed by that many entries; for enum-indexed
		// arrays the loop index becomes the enum value, so entry 0 of Population lands on
		// ProfessionType 0.
		int count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			metaMapNode.Contracts.Add(Contract.DeserializeFrom(metaMapNode, InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion));
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			metaMapNode.DefenseArmadas.Add(Armada.DeserializeFrom(metaMapNode, InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion));
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			metaMapNode.Population[(ProfessionType)i] = InputBuffer.ReadInt32();
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			metaMapNode.Stockpile[(StockpileItemType)i] = InputBuffer.ReadFloat();
		}
		// Each race slot is preceded by a flag; when false nothing more is read for that race and
		// its slot is left as constructed, when true a fresh array is built and filled from its
		// own count.
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			if (!InputBuffer.ReadBool())
			{
				continue;
			}
			metaMapNode.MinorityPopulation[(RaceType)i] = new ZenmevelEnumIndexedArray_MinorityPopulationType<int>(MinorityPopulationType.Length);
			int minorityTypeCount = InputBuffer.ReadInt32();
			for (int j = 0; j < minorityTypeCount; j++)
			{
				metaMapNode.MinorityPopulation[(RaceType)i][(MinorityPopulationType)j] = InputBuffer.ReadInt32();
			}
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			// Older saves stored each RCI value as an integer and newer ones as a float, so the
			// version chooses the read that matches the stream.
			if (DeserializingWorldVersion >= WorldSerializationVersion.ExplorationPhase2)
			{
				metaMapNode.doNotDirectlyReference_RCIValues[(RCIBarType)i] = InputBuffer.ReadFloat();
			}
			else
			{
				metaMapNode.doNotDirectlyReference_RCIValues[(RCIBarType)i] = InputBuffer.ReadInt32();
			}
		}
		// A presence flag precedes the current event; when it is false no event data follows.
		if (InputBuffer.ReadBool())
		{
			metaMapNode.CurrentEvent = NodeEvent.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion);
		}
		// Older saves carried a list of events here; they are deserialized only to advance the
		// buffer and the results are dropped.
		if (DeserializingWorldVersion < WorldSerializationVersion.Empathy)
		{
			count = InputBuffer.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				NodeEvent.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion);
			}
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			metaMapNode.HasHadDiseases.Add((DiseaseType)InputBuffer.ReadInt32());
		}
		// Same presence-flag pattern as the current event: the contract is read only when the flag
		// is true.
		if (InputBuffer.ReadBool())
		{
			metaMapNode.OutsourcedContract = Contract.DeserializeFrom(metaMapNode, InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion);
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			metaMapNode.Buildings[(NodeBuildingType)i] = InputBuffer.ReadInt32();
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			metaMapNode.ResourceStoresInternal[(PlanetRawResourceType)i] = InputBuffer.ReadInt32();
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			metaMapNode.ResourceGenerationPerMonth[(PlanetRawResourceType)i] = InputBuffer.ReadInt32();
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			metaMapNode.ColonizedMoonsForResources[(PlanetRawResourceType)i] = InputBuffer.ReadInt32();
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			metaMapNode.TariffedPlanetIDs.Add(InputBuffer.ReadInt32());
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			metaMapNode.HiveQueenDealCostMultipliers[(ContractType)i] = InputBuffer.ReadFloat();
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			metaMapNode.BudgetPriorities[(PlanetaryBudgetCategory)i] = (PlanetaryBudgetPriority)InputBuffer.ReadInt32();
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			metaMapNode.BudgetPercentages[(PlanetaryBudgetCategory)i] = InputBuffer.ReadFloat();
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			metaMapNode.AcutianCEOs.Add(World.Instance.FindAlienByID(InputBuffer.ReadInt32()));
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			metaMapNode.BurlustWarlords.Add(World.Instance.FindAlienByID(InputBuffer.ReadInt32()));
		}
		// Nested layout: the outer count runs over RCI bars, and each bar has its own point count;
		// points are appended to that bar's list in stored order.
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			int dataPointCount = InputBuffer.ReadInt32();
			for (int j = 0; j < dataPointCount; j++)
			{
				metaMapNode.HistoricalRCIData[(RCIBarType)i].Add(HistoricalDataPoint.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion));
			}
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			metaMapNode.Modifiers.Add(MetagameModifier.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion));
		}
		count = InputBuffer.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			metaMapNode.SpyProbesByRace[(RaceType)i] = InputBuffer.ReadInt32();
		}
		// The whole block is absent before ExplorationPhase1; within it, saves before
		// AverageVictory store integers and later ones floats.
		if (DeserializingWorldVersion >= WorldSerializationVersion.ExplorationPhase1)
		{
			count = InputBuffer.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				if (DeserializingWorldVersion < WorldSerializationVersion.AverageVictory)
				{
					metaMapNode.PartialConstructionDispatchProgress[(NodeBuildingType)i] = InputBuffer.ReadInt32();
				}
				else
				{
					metaMapNode.PartialConstructionDispatchProgress[(NodeBuildingType)i] = InputBuffer.ReadFloat();
				}
			}
		}
		if (DeserializingWorldVersion >= WorldSerializationVersion.FamineImprovements)
		{
			metaMapNode.MostRecentDay_NPCCombatRecord = NPCCombatRecord.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion);
		}
		if (DeserializingWorldVersion >= WorldSerializationVersion.StalenessChance)
		{
			count = InputBuffer.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				metaMapNode.AutoresolveProgressTowardsTakingResistanceFighterAndInvadingTroopDamage[(RaceType)i] = InputBuffer.ReadFloat();
			}
		}
		if (DeserializingWorldVersion >= WorldSerializationVersion.TwoForFive)
		{
			count = InputBuffer.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				// C# evaluates arguments left to right, so the building type integer is read
				// before the float, matching the stored pair order.
				metaMapNode.RecentBuildingDestructions.Add(Pair<NodeBuildingType, float>.Create((NodeBuildingType)InputBuffer.ReadInt32(), InputBuffer.ReadFloat()));
			}
		}
		// Bounds depend on Location, which is final only after all fields are read.
		metaMapNode.SetMetaMapBounds();
		// Keeps the world's record of the highest node key at least as large as every key that has
		// been loaded.
		if (metaMapNode.PrimaryKeyID > World.Instance.GlobalLastMetaMapNodePrimaryKeyID)
		{
			World.Instance.GlobalLastMetaMapNodePrimaryKeyID = metaMapNode.PrimaryKeyID;
		}
		// Must run after Owner and all race-specific leaders, lists and timers have been read,
		// since it inspects and clears them.
		metaMapNode.CleanUpRaceStuff();
		metaMapNode.PreloadAllImages();
		metaMapNode.localGroundDefenseAddition = metaMapNode.GetGroundDefenseAdditionFromTech();
		return metaMapNode;
	}

	/// <summary>
	/// Removes state that belongs to a race other than the owner, and removes it for every race
	/// when the owner is Obscura-invaded or betrayal-controlled. Leader aliens are marked dead
	/// before their references are dropped, so the world sees them as dead rather than merely
	/// detached. Countdown timers are reset only when positive; zero or negative values are left as
	/// they are.
	/// </summary>
	public void CleanUpRaceStuff()
	{
		bool isObscuraOrBetrayalControlled = Owner.State.IsObscuraInvadedRace || Owner.State.IsBetrayalControlledRace;
		if (Owner.Type != RaceType.Thoraxian || isObscuraOrBetrayalControlled)
		{
			if (MonthsUntilNextHiveQueen > 0)
			{
				MonthsUntilNextHiveQueen = 0;
			}
			if (HiveQueen != null)
			{
				HiveQueen.IsDead = true;
				HiveQueen = null;
			}
			if (HiveQueenMonthsUntilNextMoodSwing > 0)
			{
				HiveQueenMonthsUntilNextMoodSwing = 0;
			}
		}
		if (Owner.Type != RaceType.Acutian || isObscuraOrBetrayalControlled)
		{
			if (MonthsUntilNextAcutianIndustryQuorum > 0)
			{
				MonthsUntilNextAcutianIndustryQuorum = 0;
			}
			if (AcutianCEOs.Count > 0)
			{
				for (int i = 0; i < AcutianCEOs.Count; i++)
				{
					AcutianCEOs[i].IsDead = true;
				}
				AcutianCEOs.Clear();
			}
			// The extra Acutian industrial building slot is cleared outright, with no positivity
			// check, whenever the Acutian branch applies.
			ExtraAcutianIndustrialBuildingMonthsRemaining = 0f;
			ExtraAcutianIndustrialBuildingTotalMonthsRequired = 0f;
			ExtraAcutianIndustrialBuildingUnderConstruction = NodeBuildingType.None;
		}
		if (Owner.Type != RaceType.Boarine || isObscuraOrBetrayalControlled)
		{
			if (BoarineRegent != null)
			{
				BoarineRegent.IsDead = true;
				BoarineRegent = null;
			}
		}
		if (Owner.Type != RaceType.Burlust || isObscuraOrBetrayalControlled)
		{
			if (BurlustWarlords.Count > 0)
			{
				for (int j = 0; j < BurlustWarlords.Count; j++)
				{
					BurlustWarlords[j].IsDead = true;
				}
				BurlustWarlords.Clear();
			}
		}
		if (Owner.Type != RaceType.Peltian || isObscuraOrBetrayalControlled)
		{
			PeltianVotingProxies = 0.0;
		}
		// Controlled owners of any race lose the extra construction slot; betrayal-controlled
		// owners also lose the attack beacon and every ship-rate timer.
		if (isObscuraOrBetrayalControlled)
		{
			ExtraConstructionProjectMonthsRemaining = 0f;
			ExtraConstructionProjectTotalMonthsRequired = 0f;
			ExtraConstructionProjectType = NodeBuildingType.None;
			if (Owner.State.IsBetrayalControlledRace)
			{
				HasPlayerAttackBeacon = false;
				HasHaltedShipConstructionRateForXMonths = 0;
				HasDoubledShipConstructionRateForXMonths = 0;
				HasTripledShipConstructionRateForXMonthsOutOfFearOfHydral = 0;
			}
		}
		// Both anti-federation stockpile entries are zeroed when the owner is immune to them or is
		// under Obscura or betrayal control.
		if (Owner.ImmuneToAFA || isObscuraOrBetrayalControlled)
		{
			Stockpile[StockpileItemType.AntiFederationDemonstrators] = 0f;
			Stockpile[StockpileItemType.AntiFederationInsurgents] = 0f;
		}
	}

	/// <summary>
	/// Preloads the node type's images, then asks the override image, if there is one, to load when
	/// it still needs to.
	/// </summary>
	public void PreloadAllImages()
	{
		TypeData.PreloadAllImages();
		if (OverrideImage != null)
		{
			OverrideImage.CheckIfNeedsToLoad();
		}
	}

	/// <summary>
	/// Builds a 64 by 64 box centred on Location; for Location (100.4, 50.6), X rounds from 68.4 to
	/// 68 and Y from 18.6 to 19, spanning 68 to 132 and 19 to 83.
	/// </summary>
	public void SetMetaMapBounds()
	{
		Bounds.X = Mathf.RoundToInt(Location.x - 32f);
		Bounds.Y = Mathf.RoundToInt(Location.y - 32f);
		Bounds.Width = 64;
		Bounds.Height = 64;
	}

	/// <summary>
	/// Hidden when it is a black market node while that mechanic is disabled, or when its owner is
	/// a race the player has not officially contacted; unowned nodes pass the contact check.
	/// </summary>
	public bool GetIsKnownToThePlayer()
	{
		if (TypeData.Type == MetaMapNodeType.BlackMarket && !GameMechanicType.BlackMarket.GetData().GetIsEnabled())
		{
			return false;
		}
		if (Owner.Type != RaceType.None && !World.Instance.RacesPlayerHasMadeOfficialContactWith.Contains(Owner.Type))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// HQ nodes get a fixed shift of 0.35, nodes removed when they lack defense ships take the
	/// owner's ship hue or the Acutian hue when unowned, and all other nodes keep the previous
	/// nextHueShift. A negative resulting shift turns HSV tinting off, so a negative hue means no
	/// tint.
	/// </summary>
	public void SetHueVariables()
	{
		useHSV = true;
		if (TypeData.IsHQNode)
		{
			nextHueShift = 0.35f;
		}
		else if (TypeData.ShouldBeRemovedIfNoDefenseShips)
		{
			if (Owner.Type != RaceType.None)
			{
				nextHueShift = Owner.ShipHueShift;
			}
			else
			{
				nextHueShift = RaceType.Acutian.GetData().ShipHueShift;
			}
		}
		if (nextHueShift < 0f)
		{
			useHSV = false;
		}
	}

	/// <summary>
	/// True only when planet type data exists and its type is not None.
	/// </summary>
	public bool GetShouldRenderIconsHigh()
	{
		return PlanetTypeData != null && PlanetTypeData.Type != PlanetType.None;
	}
}
