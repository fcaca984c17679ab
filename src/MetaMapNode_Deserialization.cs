using UnityEngine;

public partial class MetaMapNode
{
	public static MetaMapNode DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion)
	{
		MetaMapNodeType type = (MetaMapNodeType)InputBuffer.ReadInt32();
		int num = InputBuffer.ReadInt32();
		MetaMapNode metaMapNode = new MetaMapNode(num, type);
		metaMapNode.IndividualName = InputBuffer.ReadString();
		metaMapNode.Location.x = InputBuffer.ReadFloat();
		metaMapNode.Location.y = InputBuffer.ReadFloat();
		metaMapNode.Owner = RaceTypeData.Lookup[InputBuffer.ReadInt32()];
		metaMapNode.OverrideImageType = (NodeImageType)InputBuffer.ReadInt32();
		metaMapNode.OverrideImageWidth = InputBuffer.ReadInt32();
		metaMapNode.NodeID = InputBuffer.ReadString();
		// A node aimed at itself (an HQ moving by offset, a planet whose armada docked back into
		// it) is not in the world's list yet, so the lookup alone would lose that aim.
		int destinationID = InputBuffer.ReadInt32();
		metaMapNode.Destination = destinationID == num ? metaMapNode : World.Instance.FindMetaMapNodeByID(destinationID);
		metaMapNode.DestinationOffset.x = InputBuffer.ReadFloat();
		metaMapNode.DestinationOffset.y = InputBuffer.ReadFloat();
		if (DeserializingWorldVersion < WorldSerializationVersion.ObscuraInvasion)
		{
			InputBuffer.ReadBool();
			InputBuffer.ReadBool();
		}
		metaMapNode.PlanetTypeData = PlanetTypeData.Lookup[InputBuffer.ReadInt32()];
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
			metaMapNode.AutoresolveProgressTowardsTakingPopulationDamage = (double)InputBuffer.ReadFloat();
		}
		if (DeserializingWorldVersion >= WorldSerializationVersion.FluffierBagData)
		{
			metaMapNode.GameSecondOfLastDefensiveBuildingFire = InputBuffer.ReadInt32();
		}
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
		int num6 = InputBuffer.ReadInt32();
		for (int i = 0; i < num6; i++)
		{
			metaMapNode.Contracts.Add(Contract.DeserializeFrom(metaMapNode, InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion));
		}
		num6 = InputBuffer.ReadInt32();
		for (int j = 0; j < num6; j++)
		{
			metaMapNode.DefenseArmadas.Add(Armada.DeserializeFrom(metaMapNode, InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion));
		}
		num6 = InputBuffer.ReadInt32();
		for (int k = 0; k < num6; k++)
		{
			metaMapNode.Population[(ProfessionType)k] = InputBuffer.ReadInt32();
		}
		num6 = InputBuffer.ReadInt32();
		for (int l = 0; l < num6; l++)
		{
			metaMapNode.Stockpile[(StockpileItemType)l] = InputBuffer.ReadFloat();
		}
		num6 = InputBuffer.ReadInt32();
		for (int m = 0; m < num6; m++)
		{
			if (!InputBuffer.ReadBool())
			{
				continue;
			}
			metaMapNode.MinorityPopulation[(RaceType)m] = new ZenmevelEnumIndexedArray_MinorityPopulationType<int>(MinorityPopulationType.Length);
			int num7 = InputBuffer.ReadInt32();
			for (int n = 0; n < num7; n++)
			{
				metaMapNode.MinorityPopulation[(RaceType)m][(MinorityPopulationType)n] = InputBuffer.ReadInt32();
			}
		}
		num6 = InputBuffer.ReadInt32();
		for (int num8 = 0; num8 < num6; num8++)
		{
			if (DeserializingWorldVersion >= WorldSerializationVersion.ExplorationPhase2)
			{
				metaMapNode.doNotDirectlyReference_RCIValues[(RCIBarType)num8] = InputBuffer.ReadFloat();
			}
			else
			{
				metaMapNode.doNotDirectlyReference_RCIValues[(RCIBarType)num8] = InputBuffer.ReadInt32();
			}
		}
		if (InputBuffer.ReadBool())
		{
			metaMapNode.CurrentEvent = NodeEvent.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion);
		}
		if (DeserializingWorldVersion < WorldSerializationVersion.Empathy)
		{
			num6 = InputBuffer.ReadInt32();
			for (int num9 = 0; num9 < num6; num9++)
			{
				NodeEvent.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion);
			}
		}
		num6 = InputBuffer.ReadInt32();
		for (int num10 = 0; num10 < num6; num10++)
		{
			metaMapNode.HasHadDiseases.Add((DiseaseType)InputBuffer.ReadInt32());
		}
		if (InputBuffer.ReadBool())
		{
			metaMapNode.OutsourcedContract = Contract.DeserializeFrom(metaMapNode, InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion);
		}
		num6 = InputBuffer.ReadInt32();
		for (int num11 = 0; num11 < num6; num11++)
		{
			metaMapNode.Buildings[(NodeBuildingType)num11] = InputBuffer.ReadInt32();
		}
		num6 = InputBuffer.ReadInt32();
		for (int num12 = 0; num12 < num6; num12++)
		{
			metaMapNode.ResourceStoresInternal[(PlanetRawResourceType)num12] = InputBuffer.ReadInt32();
		}
		num6 = InputBuffer.ReadInt32();
		for (int num13 = 0; num13 < num6; num13++)
		{
			metaMapNode.ResourceGenerationPerMonth[(PlanetRawResourceType)num13] = InputBuffer.ReadInt32();
		}
		num6 = InputBuffer.ReadInt32();
		for (int num14 = 0; num14 < num6; num14++)
		{
			metaMapNode.ColonizedMoonsForResources[(PlanetRawResourceType)num14] = InputBuffer.ReadInt32();
		}
		num6 = InputBuffer.ReadInt32();
		for (int num15 = 0; num15 < num6; num15++)
		{
			metaMapNode.TariffedPlanetIDs.Add(InputBuffer.ReadInt32());
		}
		num6 = InputBuffer.ReadInt32();
		for (int num16 = 0; num16 < num6; num16++)
		{
			metaMapNode.HiveQueenDealCostMultipliers[(ContractType)num16] = InputBuffer.ReadFloat();
		}
		num6 = InputBuffer.ReadInt32();
		for (int num17 = 0; num17 < num6; num17++)
		{
			metaMapNode.BudgetPriorities[(PlanetaryBudgetCategory)num17] = (PlanetaryBudgetPriority)InputBuffer.ReadInt32();
		}
		num6 = InputBuffer.ReadInt32();
		for (int num18 = 0; num18 < num6; num18++)
		{
			metaMapNode.BudgetPercentages[(PlanetaryBudgetCategory)num18] = InputBuffer.ReadFloat();
		}
		num6 = InputBuffer.ReadInt32();
		for (int num19 = 0; num19 < num6; num19++)
		{
			metaMapNode.AcutianCEOs.Add(World.Instance.FindAlienByID(InputBuffer.ReadInt32()));
		}
		num6 = InputBuffer.ReadInt32();
		for (int num20 = 0; num20 < num6; num20++)
		{
			metaMapNode.BurlustWarlords.Add(World.Instance.FindAlienByID(InputBuffer.ReadInt32()));
		}
		num6 = InputBuffer.ReadInt32();
		for (int num21 = 0; num21 < num6; num21++)
		{
			int num22 = InputBuffer.ReadInt32();
			for (int num23 = 0; num23 < num22; num23++)
			{
				metaMapNode.HistoricalRCIData[(RCIBarType)num21].Add(HistoricalDataPoint.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion));
			}
		}
		num6 = InputBuffer.ReadInt32();
		for (int num24 = 0; num24 < num6; num24++)
		{
			metaMapNode.Modifiers.Add(MetagameModifier.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion));
		}
		num6 = InputBuffer.ReadInt32();
		for (int num25 = 0; num25 < num6; num25++)
		{
			metaMapNode.SpyProbesByRace[(RaceType)num25] = InputBuffer.ReadInt32();
		}
		if (DeserializingWorldVersion >= WorldSerializationVersion.ExplorationPhase1)
		{
			num6 = InputBuffer.ReadInt32();
			for (int num26 = 0; num26 < num6; num26++)
			{
				if (DeserializingWorldVersion < WorldSerializationVersion.AverageVictory)
				{
					metaMapNode.PartialConstructionDispatchProgress[(NodeBuildingType)num26] = InputBuffer.ReadInt32();
				}
				else
				{
					metaMapNode.PartialConstructionDispatchProgress[(NodeBuildingType)num26] = InputBuffer.ReadFloat();
				}
			}
		}
		if (DeserializingWorldVersion >= WorldSerializationVersion.FamineImprovements)
		{
			metaMapNode.MostRecentDay_NPCCombatRecord = NPCCombatRecord.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion);
		}
		if (DeserializingWorldVersion >= WorldSerializationVersion.StalenessChance)
		{
			num6 = InputBuffer.ReadInt32();
			for (int num27 = 0; num27 < num6; num27++)
			{
				metaMapNode.AutoresolveProgressTowardsTakingResistanceFighterAndInvadingTroopDamage[(RaceType)num27] = (double)InputBuffer.ReadFloat();
			}
		}
		if (DeserializingWorldVersion >= WorldSerializationVersion.TwoForFive)
		{
			num6 = InputBuffer.ReadInt32();
			for (int num28 = 0; num28 < num6; num28++)
			{
				metaMapNode.RecentBuildingDestructions.Add(Pair<NodeBuildingType, float>.Create((NodeBuildingType)InputBuffer.ReadInt32(), InputBuffer.ReadFloat()));
			}
		}
		metaMapNode.SetMetaMapBounds();
		if (metaMapNode.PrimaryKeyID > World.Instance.GlobalLastMetaMapNodePrimaryKeyID)
		{
			World.Instance.GlobalLastMetaMapNodePrimaryKeyID = metaMapNode.PrimaryKeyID;
		}
		metaMapNode.CleanUpRaceStuff();
		metaMapNode.PreloadAllImages();
		metaMapNode.localGroundDefenseAddition = metaMapNode.GetGroundDefenseAdditionFromTech();
		return metaMapNode;
	}

	public void CleanUpRaceStuff()
	{
		bool flag = Owner.State.IsObscuraInvadedRace || Owner.State.IsBetrayalControlledRace;
		if (Owner.Type != RaceType.Thoraxian || flag)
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
		if (Owner.Type != RaceType.Acutian || flag)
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
			ExtraAcutianIndustrialBuildingMonthsRemaining = 0f;
			ExtraAcutianIndustrialBuildingTotalMonthsRequired = 0f;
			ExtraAcutianIndustrialBuildingUnderConstruction = NodeBuildingType.None;
		}
		if (Owner.Type != RaceType.Boarine || flag)
		{
			if (BoarineRegent != null)
			{
				BoarineRegent.IsDead = true;
				BoarineRegent = null;
			}
		}
		if (Owner.Type != RaceType.Burlust || flag)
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
		if (Owner.Type != RaceType.Peltian || flag)
		{
			PeltianVotingProxies = 0.0;
		}
		if (flag)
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
		if (Owner.ImmuneToAFA || flag)
		{
			Stockpile[StockpileItemType.AntiFederationDemonstrators] = 0f;
			Stockpile[StockpileItemType.AntiFederationInsurgents] = 0f;
		}
	}

	public void PreloadAllImages()
	{
		TypeData.PreloadAllImages();
		if (OverrideImage != null)
		{
			OverrideImage.CheckIfNeedsToLoad();
		}
	}

	public void SetMetaMapBounds()
	{
		Bounds.X = Mathf.RoundToInt(Location.x - 32f);
		Bounds.Y = Mathf.RoundToInt(Location.y - 32f);
		Bounds.Width = 64;
		Bounds.Height = 64;
	}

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

	public bool GetShouldRenderIconsHigh()
	{
		bool result = false;
		if (PlanetTypeData != null && (int)PlanetTypeData.Type != 0)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}
}
