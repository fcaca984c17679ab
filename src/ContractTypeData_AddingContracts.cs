/*
 * Builds new contracts for one map node from this contract type's data and appends them to
 * node.Contracts. CheckForAddingContracts first looks at the two standard influence settings,
 * GrantsStandardClientInfluence and GrantsStandardAngeredInfluence. Only when both are None does
 * it fall through to a switch on BaseType, which decides whether a contract is made and which
 * influence, credit and armada fields it gets. Every contract comes from
 * Contract.CreateNewOnServerOnly with this data's Type, so behaviour is chosen by BaseType while
 * the factory is given Type. Each call adds at most one contract. Some cases add none when a
 * game-mode, expansion or attacking-fleet check fails, and unlisted base types only log a warning.
 */
using UnityEngine;

public partial class ContractTypeData
{
    /// <summary>
    /// node.Owner is read on many paths below, both for the client and for the angered race, so the
    /// node is expected to have an owner. Nothing here checks node.Contracts for an existing
    /// contract of this type, so each call that reaches an Add appends one more.
    /// </summary>
    public void CheckForAddingContracts(MetaMapNode node)
    {
        // The standard grants take priority over BaseType. When GrantsStandardClientInfluence is
        // set, the switch below never runs. If both standard grants are set, only the client one
        // is applied, because the angered check is an else-if.
        if (GrantsStandardClientInfluence != InfluenceFactorType.None)
        {
            // The factory receives Type, while the switch further down branches on BaseType; both
            // are read from this same data object.
            Contract newContract = Contract.CreateNewOnServerOnly(node, Type);
            // The client is always the node's owner race on this path, and no angered fields are
            // set.
            newContract.ClientRace = node.Owner.Type;
            newContract.ClientRaceInfluenceType = GrantsStandardClientInfluence;
            // The standard client grant is a fixed 1 point of the configured influence type,
            // whatever that type is.
            newContract.InfluenceToGainWithClient = 1;
            node.Contracts.Add(newContract);
        }
        else if (GrantsStandardAngeredInfluence != InfluenceFactorType.None)
        {
            Contract newContract = Contract.CreateNewOnServerOnly(node, Type);
            // This mirrors the client branch: the node's owner becomes the race to anger, with the
            // standard angered influence type and a fixed loss of 1.
            newContract.RaceToAnger = node.Owner.Type;
            newContract.RaceToAngerInfluenceType = GrantsStandardAngeredInfluence;
            newContract.InfluenceToLoseWithAngered = 1;
            node.Contracts.Add(newContract);
        }
        else
        {
            // Reached only when neither standard grant is set. Every case body ends in return, so
            // exactly one body runs. Any BaseType not listed falls to the default warning.
            switch (BaseType)
            {
                // These base types all get a bare contract, just CreateNewOnServerOnly plus Add,
                // with no client, anger, credit or armada fields set in this method.
                case ContractType.GiftOutpost:
                case ContractType.AttackAFAOnFederationPlanet:
                case ContractType.AttackAFAOnNonFederationPlanet:
                case ContractType.Skylaxian_PacifyAFADemonstrators:
                case ContractType.RaidPlanetForShipDesign_DeprecatedDoNotRemove:
                case ContractType.BuyInformant:
                case ContractType.Skylaxian_ConvinceOtherRaceToJoinFederation:
                case ContractType.Skylaxian_SenatorialElectionRecall:
                case ContractType.Skylaxian_HugeTaxBreaks:
                case ContractType.Skylaxian_ShareTechWithOtherRace:
                case ContractType.RepairOutpost:
                case ContractType.Skylaxian_CreateFederationWithOtherRace:
                case ContractType.GiftRawResources:
                case ContractType.RaidPlanetForTechnology:
                case ContractType.PlantFalseEvidenceOfInternationalConspiracy:
                case ContractType.SpeakOnYourBehalf:
                case ContractType.Burlust_BlackmailPrimaryWarlord:
                case ContractType.Burlust_BlackmailFirstNonPrimeWarlord:
                case ContractType.Burlust_BlackmailSecondNonPrimeWarlord:
                case ContractType.Burlust_HandOverIncriminatingEvidenceToPrimeWarlord:
                case ContractType.Burlust_HandOverIncriminatingEvidenceToFirstNonPrimeWarlord:
                case ContractType.Burlust_HandOverIncriminatingEvidenceToSecondNonPrimeWarlord:
                case ContractType.Burlust_CreateStrongFederation:
                case ContractType.InciteResistance:
                case ContractType.PrisonBreak:
                case ContractType.Peltian_CreateFederationForSafety:
                case ContractType.SearchNearbyIceBeltForHydralTechnology:
                case ContractType.SearchNearbyAsteroidBeltForHydralTechnology:
                case ContractType.AssistOrbitalBombardment:
                case ContractType.BuyHydralTech:
                case ContractType.LaunchPlanetcrackerAtPlanet:
                case ContractType.BuyBribeItem_Acutians:
                case ContractType.SellBribeItem:
                case ContractType.SellRawResources:
                case ContractType.MineUncolonizedMoon_NotPlayerOwned:
                case ContractType.CooperativeResearchTechnology:
                case ContractType.CooperativeSpaceOutpostDevelopment:
                case ContractType.PropertyDevelopment_NotPlayerOwned:
                case ContractType.HarvestSpaceJunk_NotPlayerOwned:
                case ContractType.ExpandUsableLandArea_NotPlayerOwned:
                case ContractType.AssistWithArmadaConstruction:
                case ContractType.TacticalSupportForResistanceFighters:
                case ContractType.HireSecurity_AtBlackMarket:
                case ContractType.HireScientists_AtBlackMarket:
                case ContractType.HireConstructionWorkers_AtBlackMarket:
                case ContractType.BuyHydralTech_Weapons:
                case ContractType.BuyHydralTech_Offensive:
                case ContractType.BuyHydralTech_Operations:
                case ContractType.BuyHydralTech_SpecialAbility:
                case ContractType.SellPrisoners:
                case ContractType.Skylaxian_PrisonerExchange:
                case ContractType.Skylaxian_ReleasePrisoners:
                case ContractType.RCIDispatch_Economy_Positive:
                case ContractType.RCIDispatch_Environment_Positive:
                case ContractType.RCIDispatch_Medical_Positive:
                case ContractType.RCIDispatch_PublicOrder_Positive:
                case ContractType.AttitudeDispatch_Increase:
                case ContractType.AttitudeDispatch_Decrease:
                case ContractType.HireDiplomat:
                case ContractType.FireDiplomat:
                case ContractType.SupportGroundInvasion_NotPlayerTroops:
                case ContractType.PersonalResearchTechnology_BlackMarket:
                case ContractType.LearnTechnologyFromRace:
                case ContractType.HireScientists_AtPlanet:
                case ContractType.HireConstructionWorkers_AtPlanet:
                case ContractType.HireSecurity_AtMyOutpost:
                case ContractType.BuyBribeItem_Boarines:
                case ContractType.BuyBribeItem_Burlusts:
                case ContractType.BuyBribeItem_Evucks:
                case ContractType.BuyBribeItem_Peltians:
                case ContractType.BuyBribeItem_Thoraxians:
                case ContractType.BuyBribeItem_Skylaxians:
                case ContractType.PropertyDevelopment_PlayerOwned:
                case ContractType.HarvestSpaceJunk_PlayerOwned:
                case ContractType.ExpandUsableLandArea_PlayerOwned:
                case ContractType.PersonalSpaceOutpostDevelopment_AtMyPlanet:
                case ContractType.PersonalResearchTechnology_AtMyPlanet:
                case ContractType.MineUncolonizedMoon_AtMyPlanet:
                case ContractType.RCIDispatch_Economy_Negative:
                case ContractType.RCIDispatch_Environment_Negative:
                case ContractType.RCIDispatch_Medical_Negative:
                case ContractType.RCIDispatch_PublicOrder_Negative:
                case ContractType.DropOffExpatriates:
                case ContractType.DropOffResistanceFighters:
                case ContractType.PlaceAttackBeacon:
                case ContractType.RemoveAttackBeacon:
                case ContractType.OrbitalBombing:
                case ContractType.SupportGroundDefense:
                case ContractType.SupportGroundInvasion_PlayerTroops:
                    // newContract is declared in this first switch section. C# gives all sections
                    // of one switch a single declaration space, so later cases assign to this same
                    // variable without redeclaring it. Moving or deleting this declaration would
                    // stop those cases compiling.
                    Contract newContract = Contract.CreateNewOnServerOnly(node, Type);
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.PersonalSpaceOutpostDevelopment_BlackMarket:
                    // In the TechRace_EXP2 game mode the body is skipped but the return still
                    // runs, so in that mode this base type adds nothing.
                    if (World.Instance.GameMode != GameModeType.TechRace_EXP2)
                    {
                        newContract = Contract.CreateNewOnServerOnly(node, Type);
                        node.Contracts.Add(newContract);
                    }
                    return;
                case ContractType.SearchHydralHomeworld:
                case ContractType.SearchHydralHomeworldFriendly:
                    // Both homeworld-search variants are offered only when the LostTechnologies
                    // expansion is enabled; otherwise the call returns with no contract.
                    if (World.Instance.GetIsExpansionEnabled(Expansion.LostTechnologies))
                    {
                        newContract = Contract.CreateNewOnServerOnly(node, Type);
                        node.Contracts.Add(newContract);
                    }
                    return;
                case ContractType.DestroySpyProbes:
                case ContractType.AttackSmugglers:
                    // These pass a fresh pirate armada from World.Instance as the third factory
                    // argument. DefendPlanetFromSplinterFaction below uses the same call.
                    newContract = Contract.CreateNewOnServerOnly(node, Type, World.Instance.CreateNewPirateArmada(10));
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.HoldOffOverwhelmingAttack:
                    // attackingFleet is declared here and, like newContract, is shared by the
                    // later fleet-based cases. When GetFirstAttackingFleet returns null, no
                    // contract is made, so this type only appears on a node that currently has an
                    // attacking fleet.
                    MetaMapNode attackingFleet = node.GetFirstAttackingFleet();
                    if (attackingFleet != null)
                    {
                        newContract = Contract.CreateNewOnServerOnly(node, Type);
                        newContract.ClientRace = node.Owner.Type;
                        // Any attacker gives the node owner 15 points of CameToOurDefense, whether
                        // or not the anger fields below are added.
                        newContract.InfluenceToGainWithClient = 15;
                        newContract.ClientRaceInfluenceType = InfluenceFactorType.CameToOurDefense;
                        // Only an attacker that is neither pirate nor rogue adds the anger fields.
                        // For example, a rogue attacker yields a contract with just the 15-point
                        // gain with the node owner.
                        if (!attackingFleet.TypeData.IsPirateFleet && !attackingFleet.TypeData.IsRogueFleet)
                        {
                            newContract.InfluenceToGainWithEnemiesOfAngered = 10;
                            newContract.InfluenceToLoseWithAngered = 10;
                            // Here the angered race is the attacking fleet's owner, while the
                            // client is the defended node's owner. For a qualifying attacker the
                            // contract carries +15 with the defender, -10 with the attacker's
                            // owner and 10 in InfluenceToGainWithEnemiesOfAngered.
                            newContract.RaceToAnger = attackingFleet.Owner.Type;
                            newContract.RaceToAngerInfluenceType = InfluenceFactorType.OpposedUsInWar;
                        }
                        node.Contracts.Add(newContract);
                    }
                    return;
                case ContractType.RaidPirateConvoyForLootWithHelp:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    // Only the client race is set: the contract names the node owner, but no
                    // influence amount or type is assigned here.
                    newContract.ClientRace = node.Owner.Type;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.RaidTraderConvoy:
                    // The third argument is a new armada built from the node owner's race state
                    // with the Freighter ship type. The same owner then becomes the race to anger,
                    // by 14 points of StoleOurRawResources.
                    newContract = Contract.CreateNewOnServerOnly(node, Type, node.Owner.State.CreateNewRaceArmada(ShipType.Freighter));
                    newContract.RaceToAnger = node.Owner.Type;
                    newContract.RaceToAngerInfluenceType = InfluenceFactorType.StoleOurRawResources;
                    newContract.InfluenceToLoseWithAngered = 14;
                    node.Contracts.Add(newContract);
                    return;
                // The three outpost-armada attacks share one setup: anger the node owner by 20
                // with AttacksAgainstOurShips and set 10 in InfluenceToGainWithEnemiesOfAngered.
                case ContractType.AttackScienceOutpostDefensiveArmadas:
                case ContractType.AttackManufacturingOutpostDefensiveArmadas:
                case ContractType.AttackMilitaryOutpostArmadas:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.RaceToAnger = node.Owner.Type;
                    newContract.InfluenceToLoseWithAngered = 20;
                    newContract.RaceToAngerInfluenceType = InfluenceFactorType.AttacksAgainstOurShips;
                    newContract.InfluenceToGainWithEnemiesOfAngered = 10;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.AttackPlanetaryDefensiveArmadasWithHelp:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    // Unlike the outpost attacks, this case sets a random credit reward from
                    // Configuration.PermanentRandom.Next with bounds 460 and 620. It leaves
                    // InfluenceToGainWithEnemiesOfAngered unset.
                    newContract.CreditReward = Configuration.PermanentRandom.Next(460, 620);
                    newContract.RaceToAnger = node.Owner.Type;
                    newContract.InfluenceToLoseWithAngered = 20;
                    newContract.RaceToAngerInfluenceType = InfluenceFactorType.AttacksAgainstOurShips;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.AttackPlanetaryDefensiveArmadasOnYourOwn:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.RaceToAnger = node.Owner.Type;
                    // The on-your-own variant loses 30 with the node owner instead of the 20 used
                    // by the with-help variant above, and sets no credit reward here.
                    newContract.InfluenceToLoseWithAngered = 30;
                    newContract.RaceToAngerInfluenceType = InfluenceFactorType.AttacksAgainstOurShips;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.CaptureScienceOutpost:
                case ContractType.CaptureManufacturingOutpost:
                    // Both capture cases anger the node owner by 30 with CapturedOurOutposts.
                    // DestroyMilitaryOutpost below uses the same amount with a different influence
                    // type.
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.RaceToAnger = node.Owner.Type;
                    newContract.InfluenceToLoseWithAngered = 30;
                    newContract.RaceToAngerInfluenceType = InfluenceFactorType.CapturedOurOutposts;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.DestroyMilitaryOutpost:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.RaceToAnger = node.Owner.Type;
                    newContract.InfluenceToLoseWithAngered = 30;
                    newContract.RaceToAngerInfluenceType = InfluenceFactorType.DestroyingOurOrbitalMilitaryFacilities;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.DeliverSpacefaringTech:
                    // A DropZone armada is passed to the factory, and 10 power is then added to
                    // the contract's EnemyArmada. Since EnemyArmada is dereferenced right after
                    // creation, it must be non-null at this point.
                    newContract = Contract.CreateNewOnServerOnly(node, Type, Armada.Create(ShipType.DropZone));
                    newContract.EnemyArmada.AddPower(10);
                    newContract.ClientRace = node.Owner.Type;
                    newContract.InfluenceToGainWithClient = 50;
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.GiftOfSpacefaringTech;
                    // Besides the 50-point GiftOfSpacefaringTech gain with the node owner, this
                    // case sets IsInfluenceLostWithAllSpacefaring. Mathf.RoundToInt(14000)
                    // evaluates to a credit reward of 14000.
                    newContract.IsInfluenceLostWithAllSpacefaring = true;
                    newContract.CreditReward = Mathf.RoundToInt(14000);
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.FindAndDestroyPirateBaseWithHelp:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    // The reward is the configured pirate-base constant rather than a random draw.
                    // Only the client race is set, with no influence amount.
                    newContract.CreditReward = Configuration.CONTRACT_CREDIT_REWARD_FOR_DESTROYING_PIRATE_BASE;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.HelpDefendAgainstInvaderArmadas_NonPlayerPlanet:
                case ContractType.HelpDefendAgainstInvaderArmadas_PlayerPlanet:
                    // Both help-defend variants reuse attackingFleet. Unlike
                    // HoldOffOverwhelmingAttack, they never anger the attacker, and they give the
                    // node owner 15 CameToOurDefense only when an attacking fleet exists.
                    attackingFleet = node.GetFirstAttackingFleet();
                    if (attackingFleet != null)
                    {
                        newContract = Contract.CreateNewOnServerOnly(node, Type);
                        newContract.ClientRace = node.Owner.Type;
                        newContract.InfluenceToGainWithClient = 15;
                        newContract.ClientRaceInfluenceType = InfluenceFactorType.CameToOurDefense;
                        node.Contracts.Add(newContract);
                    }
                    return;
                case ContractType.HelpInvaderArmadasWithAttack:
                    attackingFleet = node.GetFirstAttackingFleet();
                    if (attackingFleet != null)
                    {
                        newContract = Contract.CreateNewOnServerOnly(node, Type);
                        // In this case the angered race is the node's owner rather than the
                        // attacking fleet's owner, and no client race is set. With a pirate or
                        // rogue attacker, the contract is added with no influence fields at all.
                        if (!attackingFleet.TypeData.IsPirateFleet && !attackingFleet.TypeData.IsRogueFleet)
                        {
                            newContract.InfluenceToGainWithEnemiesOfAngered = 10;
                            newContract.InfluenceToLoseWithAngered = 10;
                            newContract.RaceToAnger = node.Owner.Type;
                            newContract.RaceToAngerInfluenceType = InfluenceFactorType.OpposedUsInWar;
                        }
                        node.Contracts.Add(newContract);
                    }
                    return;
                case ContractType.DefendOutpost:
                    attackingFleet = node.GetFirstAttackingFleet();
                    if (attackingFleet != null)
                    {
                        newContract = Contract.CreateNewOnServerOnly(node, Type);
                        // Client and anger fields are set only when GetIsPlayerOwned(true) returns
                        // false; otherwise the contract is added bare. For a non-player node under
                        // a fleet that is neither pirate nor rogue, the result is +6
                        // CameToOurDefense with the node owner and -3 OpposedUsInWar with the
                        // attacker's owner.
                        if (!node.GetIsPlayerOwned(true))
                        {
                            newContract.ClientRace = node.Owner.Type;
                            newContract.InfluenceToGainWithClient = 6;
                            newContract.ClientRaceInfluenceType = InfluenceFactorType.CameToOurDefense;
                            if (!attackingFleet.TypeData.IsPirateFleet && !attackingFleet.TypeData.IsRogueFleet)
                            {
                                newContract.RaceToAnger = attackingFleet.Owner.Type;
                                newContract.InfluenceToLoseWithAngered = 3;
                                newContract.RaceToAngerInfluenceType = InfluenceFactorType.OpposedUsInWar;
                            }
                        }
                        node.Contracts.Add(newContract);
                    }
                    return;
                case ContractType.GiftShipDesign_DeprecatedDoNotRemove:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    // This case gives a flat 20 points of Gifts with the node owner.
                    newContract.InfluenceToGainWithClient = 20;
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.Gifts;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.HelpResearchVaccine:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    newContract.InfluenceToGainWithClient = 30;
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.OutsourcingHelp;
                    // RelatedTechType comes from the PreventedBy value of the node's current
                    // disease data, so this case reads node.CurrentDisease and expects it to be
                    // set.
                    newContract.RelatedTechType = node.CurrentDisease.GetData().PreventedBy;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.HireBioTerrorists:
                    // This case sets four amounts: -50 ActsOfTerrorism with the node owner, 10 in
                    // InfluenceToGainWithEnemiesOfAngered and 10 in InfluenceToLoseWithHonorable.
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.RaceToAnger = node.Owner.Type;
                    newContract.InfluenceToLoseWithAngered = 50;
                    newContract.RaceToAngerInfluenceType = InfluenceFactorType.ActsOfTerrorism;
                    newContract.InfluenceToGainWithEnemiesOfAngered = 10;
                    newContract.InfluenceToLoseWithHonorable = 10;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.DefendPlanetFromSplinterFaction:
                    // The enemy armada is a new pirate armada, and the node owner gains 30
                    // CameToOurDefense.
                    newContract = Contract.CreateNewOnServerOnly(node, Type, World.Instance.CreateNewPirateArmada(10));
                    newContract.ClientRace = node.Owner.Type;
                    newContract.InfluenceToGainWithClient = 30;
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.CameToOurDefense;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.BoostScientificResearch:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    // Smaller sibling of the construction and industrial-building boosts below: 5
                    // points of OutsourcingHelp with the node owner.
                    newContract.InfluenceToGainWithClient = 5;
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.OutsourcingHelp;
                    node.Contracts.Add(newContract);
                    return;
                // Every federation-join variant listed here gives the node owner 30 points of
                // BenevolentDiplomacy.
                case ContractType.Skylaxian_VoteToJoinExistingFederation:
                case ContractType.Burlust_ConvinceToJoinStrongFederation:
                case ContractType.Burlust_PressureToJoinFederation:
                case ContractType.Skylaxian_PressureToJoinFederationDueToOverwhelmingAttacks:
                case ContractType.Skylaxian_JoinFederationDueToDesperatePublicOrder:
                case ContractType.Acutian_JoinFederationDueToDesperateEconomy:
                case ContractType.Andor_JoinFederationDueToDesperateEnvironmental:
                case ContractType.Evuck_JoinFederationDueToDesperateMedical:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    newContract.InfluenceToGainWithClient = 30;
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.BenevolentDiplomacy;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Evuck_InviteIntoFederationWhenMilitarilySupreme:
                case ContractType.Acutian_InviteIntoFederationWhenMilitarilySupreme:
                case ContractType.Boarine_InviteIntoFederationWhenMilitarilySupreme:
                case ContractType.Skylaxian_InviteIntoFederationWhenMilitarilySupreme:
                case ContractType.Andor_InviteIntoFederationWhenMilitarilySupreme:
                case ContractType.Peltian_InviteIntoFederationWhenMilitarilySupreme:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    // The invitation variants name the node owner as client but set the gain to 0
                    // and assign no influence type.
                    newContract.InfluenceToGainWithClient = 0;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Skylaxian_AttackAnotherRace:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    newContract.InfluenceToGainWithClient = 20;
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.MyFavoriteWarmonger;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Skylaxian_StopAttacking:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    // RequiresRace[0], the first required race in this data, decides whether the
                    // 2-point PoliticalMeddler loss with the node owner is set. With any other
                    // first race, the contract is added with no influence fields. The index read
                    // expects RequiresRace to hold at least one entry.
                    if (RequiresRace[0] == RaceType.Thoraxian)
                    {
                        newContract.RaceToAnger = node.Owner.Type;
                        newContract.RaceToAngerInfluenceType = InfluenceFactorType.PoliticalMeddler;
                        newContract.InfluenceToLoseWithAngered = 2;
                    }
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Skylaxian_DestroyPirateBase:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    // This uses the same first-race test as above, but a Thoraxian first race
                    // yields a 2-point MyFavoriteWarmonger gain with the node owner instead of a
                    // loss.
                    if (RequiresRace[0] == RaceType.Thoraxian)
                    {
                        newContract.ClientRace = node.Owner.Type;
                        newContract.InfluenceToGainWithClient = 2;
                        newContract.ClientRaceInfluenceType = InfluenceFactorType.MyFavoriteWarmonger;
                    }
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Skylaxian_AccelerateWarshipMobilization:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    // In these advisory cases the client is fixed to RaceType.Peltian rather than
                    // the node's owner, and only when the first required race is Peltian. That
                    // contract then gains 1 point of GoodAdvisor; otherwise it is added with no
                    // influence fields.
                    if (RequiresRace[0] == RaceType.Peltian)
                    {
                        newContract.ClientRace = RaceType.Peltian;
                        newContract.InfluenceToGainWithClient = 1;
                        newContract.ClientRaceInfluenceType = InfluenceFactorType.GoodAdvisor;
                    }
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Skylaxian_PrioritizeTheEnvironment:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    // Same Peltian-only, 1-point GoodAdvisor setup as the warship case above. It
                    // repeats for the industry, medicine and crime cases that follow.
                    if (RequiresRace[0] == RaceType.Peltian)
                    {
                        newContract.ClientRace = RaceType.Peltian;
                        newContract.InfluenceToGainWithClient = 1;
                        newContract.ClientRaceInfluenceType = InfluenceFactorType.GoodAdvisor;
                    }
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Skylaxian_Industrialize:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    if (RequiresRace[0] == RaceType.Peltian)
                    {
                        newContract.ClientRace = RaceType.Peltian;
                        newContract.InfluenceToGainWithClient = 1;
                        newContract.ClientRaceInfluenceType = InfluenceFactorType.GoodAdvisor;
                    }
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Skylaxian_InvestInMedicine:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    if (RequiresRace[0] == RaceType.Peltian)
                    {
                        newContract.ClientRace = RaceType.Peltian;
                        newContract.InfluenceToGainWithClient = 1;
                        newContract.ClientRaceInfluenceType = InfluenceFactorType.GoodAdvisor;
                    }
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Skylaxian_CrackDownOnCrime:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    if (RequiresRace[0] == RaceType.Peltian)
                    {
                        newContract.ClientRace = RaceType.Peltian;
                        newContract.InfluenceToGainWithClient = 1;
                        newContract.ClientRaceInfluenceType = InfluenceFactorType.GoodAdvisor;
                    }
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.SmuggleInResistanceFighters:
                    // Smuggling resistance fighters costs 50 points with the node owner under
                    // AidedAResistanceAgainstUs.
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.RaceToAnger = node.Owner.Type;
                    newContract.InfluenceToLoseWithAngered = 50;
                    newContract.RaceToAngerInfluenceType = InfluenceFactorType.AidedAResistanceAgainstUs;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.BoostOutpostAndBuildingConstruction:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    newContract.InfluenceToGainWithClient = 5;
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.OutsourcingHelp;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.HelpConstructAcutianIndustrialBuilding:
                    // The industrial-building help gives 8 OutsourcingHelp, against 5 for the
                    // general construction boost above.
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    newContract.InfluenceToGainWithClient = 8;
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.OutsourcingHelp;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.HireSaboteurs:
                    // Both saboteur cases set the same -20 ActsOfTerrorism with the node owner;
                    // they differ only by the base type that reaches them.
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.RaceToAnger = node.Owner.Type;
                    newContract.InfluenceToLoseWithAngered = 20;
                    newContract.RaceToAngerInfluenceType = InfluenceFactorType.ActsOfTerrorism;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.HireSaboteursAgainstMoonColony:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.RaceToAnger = node.Owner.Type;
                    newContract.InfluenceToLoseWithAngered = 20;
                    newContract.RaceToAngerInfluenceType = InfluenceFactorType.ActsOfTerrorism;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Skylaxian_ColonizeMoon:
                    // The remaining Skylaxian advisory and trade cases each give the node owner 1
                    // point, differing only in the influence type: GoodAdvisor,
                    // BenevolentDiplomacy or TradeBroker.
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    newContract.InfluenceToGainWithClient = 1;
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.GoodAdvisor;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Skylaxian_BrokerTradeRoute:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    newContract.InfluenceToGainWithClient = 1;
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.BenevolentDiplomacy;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Skylaxian_BreakOffTradeRoute:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    newContract.InfluenceToGainWithClient = 1;
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.TradeBroker;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Skylaxian_ImposeTariffAgainstPlanet:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    // The first required race picks the direction. A Thoraxian first race gives +1
                    // TradeBroker with the node owner; any other race gives -2 PoliticalMeddler
                    // with that same owner.
                    if (RequiresRace[0] == RaceType.Thoraxian)
                    {
                        newContract.ClientRace = node.Owner.Type;
                        newContract.InfluenceToGainWithClient = 1;
                        newContract.ClientRaceInfluenceType = InfluenceFactorType.TradeBroker;
                    }
                    else
                    {
                        newContract.RaceToAnger = node.Owner.Type;
                        newContract.InfluenceToLoseWithAngered = 2;
                        newContract.RaceToAngerInfluenceType = InfluenceFactorType.PoliticalMeddler;
                    }
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Skylaxian_EliminateTariffAgainstPlanet:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    newContract.InfluenceToGainWithClient = 1;
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.TradeBroker;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Skylaxian_InvestInInfrastructure:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    newContract.InfluenceToGainWithClient = 1;
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.GoodAdvisor;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Skylaxian_DenounceRace:
                case ContractType.Skylaxian_LaudRace:
                    // Denounce and Laud only name the node owner as client; no amount or type is
                    // set here.
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.GiftTechnology:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    newContract.InfluenceToGainWithClient = 1;
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.Gifts;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.AssassinateHiveQueen:
                    // The node owner is set as the race to anger, but no amount or influence type
                    // is assigned.
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.RaceToAnger = node.Owner.Type;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Burlust_AssassinatePrimeWarlord:
                case ContractType.Burlust_AssassinateFirstNonPrimeWarlord:
                case ContractType.Burlust_AssassinateSecondNonPrimeWarlord:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.RaceToAnger = node.Owner.Type;
                    newContract.RaceToAngerInfluenceType = InfluenceFactorType.ActsOfTerrorism;
                    // The ternary tests Type while the case label matched BaseType, so only data
                    // whose Type is itself Burlust_AssassinatePrimeWarlord costs 30; the other two
                    // cost 10. All three also set 10 in InfluenceToLoseWithHonorable. For example,
                    // Burlust_AssassinateFirstNonPrimeWarlord yields -10 with the owner and 10
                    // honorable.
                    newContract.InfluenceToLoseWithAngered = Type == ContractType.Burlust_AssassinatePrimeWarlord ? 30 : 10;
                    newContract.InfluenceToLoseWithHonorable = 10;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.AttackSkylaxianSenate:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    // Only the honorable loss of 75 is set; no race is named as client or to
                    // anger. AttackAndorParliament below is set up the same way.
                    newContract.InfluenceToLoseWithHonorable = 75;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.AttackAndorParliament:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.InfluenceToLoseWithHonorable = 75;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.AssassinateBoarineRegent:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.RaceToAnger = node.Owner.Type;
                    newContract.RaceToAngerInfluenceType = InfluenceFactorType.ActsOfTerrorism;
                    // The Boarine regent costs 50 ActsOfTerrorism with the node owner, against 30
                    // for the Evuck council member below.
                    newContract.InfluenceToLoseWithAngered = 50;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.AssassinateEvuckCouncilMember:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.RaceToAnger = node.Owner.Type;
                    newContract.RaceToAngerInfluenceType = InfluenceFactorType.ActsOfTerrorism;
                    newContract.InfluenceToLoseWithAngered = 30;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Evuck_BuyBlackmailAgainstBurlusts:
                case ContractType.Burlust_BuyGossip:
                case ContractType.Burlust_HireBurlustSpies:
                    // These three purchase-style contracts are added bare, with no influence
                    // fields set here.
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Thoraxian_PrioritizeProductionOfWorkers:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    // Each of the following Thoraxian and relations cases changes influence by 1
                    // point with the node owner, as a gain or as a loss.
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.GoodAdvisor;
                    newContract.InfluenceToGainWithClient = 1;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Thoraxian_RecallRaidShips:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    // The recall angers the node owner by 2 PoliticalMeddler rather than granting
                    // a gain.
                    newContract.RaceToAnger = node.Owner.Type;
                    newContract.RaceToAngerInfluenceType = InfluenceFactorType.PoliticalMeddler;
                    newContract.InfluenceToLoseWithAngered = 2;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.SubvertRelationsBetweenRaces:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.BackhandedDiplomacy;
                    newContract.InfluenceToGainWithClient = 1;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.EncourageRelationsBetweenRaces:
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.BenevolentDiplomacy;
                    newContract.InfluenceToGainWithClient = 1;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.DumpToxicWasteOnPlanet:
                case ContractType.UndermineRivalEconomy:
                case ContractType.UseSpyProbesToEcologicallyDamagePlanet:
                case ContractType.UseSpyProbesToUnderminePlanetEconomy:
                case ContractType.UseSpyProbesToCausePlanetaryUnrest:
                case ContractType.UseSpyProbesToPoisonPopulation:
                case ContractType.UseSpyProbesToDisruptShipbuilding:
                    // All of these sabotage base types give the node owner as client 1 point of
                    // BackhandedDiplomacy, the same setup as SubvertRelationsBetweenRaces above.
                    newContract = Contract.CreateNewOnServerOnly(node, Type);
                    newContract.ClientRace = node.Owner.Type;
                    newContract.ClientRaceInfluenceType = InfluenceFactorType.BackhandedDiplomacy;
                    newContract.InfluenceToGainWithClient = 1;
                    node.Contracts.Add(newContract);
                    return;
                case ContractType.Burlust_ChallengePrimeWarlordToDuel:
                case ContractType.Burlust_ChallengeFirstNonPrimeWarlordToDuel:
                case ContractType.Burlust_ChallengeSecondNonPrimeWarlordToDuel:
                    // The duel variants pass an armada from the node owner's CreateNewRaceArmada
                    // with no ship type argument, unlike the Freighter armada used for
                    // RaidTraderConvoy. They set only the client race.
                    newContract = Contract.CreateNewOnServerOnly(node, Type, node.Owner.State.CreateNewRaceArmada());
                    newContract.ClientRace = node.Owner.Type;
                    node.Contracts.Add(newContract);
                    return;
                default:
                    // Unhandled base types add no contract. The warning names Type, not BaseType,
                    // and is logged at Verbosity.Displayed.
                    ZenmevelDebugging.ZenmevelDebugLog("Warning: CheckForAddingContracts called on " + Type + " but no logic is here to handle it!", Verbosity.Displayed);
                    return;
            }

        }
    }
}
