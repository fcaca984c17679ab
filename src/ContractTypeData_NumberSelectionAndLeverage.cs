/*
 * Decides which choices a contract's selection UI may show, and works out what a contract costs in
 * leverage at a map node. The quantity check handles buy and hire contracts one way: it multiplies
 * the quantity by a unit price and compares the total with the player's credit. Sell, gift,
 * prisoner and saboteur contracts instead compare the quantity with the stock held in the shared
 * World.Instance state or at the node. The leverage cost starts from CostInLeverage and multiplies
 * in factors from the node owner's state, each turned on by its own flag. It then raises the
 * result to LeverageCostMinimum and rounds up.
 */
using UnityEngine;

public partial class ContractTypeData {

    /// <summary>
    /// Item is the quantity being offered. The method returns false only when that quantity costs
    /// more credit than the player has, or exceeds the stock held. Contract types not listed fall
    /// through to true. Example: HireSecurity with Item 5 costs 2000, so it shows only while Credit
    /// is at least 2000.
    /// </summary>
    public bool GetIsNumberSelectionValidForDisplay(MetaMapNode ParentNode, int Item, RaceType RaceSelection, BribeType BribeSelection, PlanetRawResourceType ResourceSelection, NodeBuildingType BuildingSelection) {
        switch (BaseType) {

            case ContractType.BuyBribeItem_Acutians:
            case ContractType.BuyBribeItem_Boarines:
            case ContractType.BuyBribeItem_Burlusts:
            case ContractType.BuyBribeItem_Evucks:
            case ContractType.BuyBribeItem_Peltians:
            case ContractType.BuyBribeItem_Thoraxians:
            case ContractType.BuyBribeItem_Skylaxians: {

                    // The unit price comes from the selected bribe item's data. For example, a
                    // BuyPrice of 250 with Item 4 needs 1000 credit. The test is strictly
                    // greater-than, so credit exactly equal to the total still passes.
                    if (Item * BribeSelection.GetData().BuyPrice > World.Instance.Credit) {
                        return false;
                    }

                    return true;
                }

            case ContractType.BuyHydralTech: {

                    // Each of these contract types uses its own fixed unit price, with the same
                    // strict comparison against credit.
                    if (Item * 10000 > World.Instance.Credit) {
                        return false;
                    }

                    return true;
                }

            case ContractType.BuyHydralTech_Weapons: {

                    if (Item * 18000 > World.Instance.Credit) {
                        return false;
                    }

                    return true;
                }

            case ContractType.BuyHydralTech_Offensive: {

                    if (Item * 13500 > World.Instance.Credit) {
                        return false;
                    }

                    return true;
                }

            case ContractType.BuyHydralTech_Operations:
            case ContractType.BuyHydralTech_SpecialAbility: {

                    if (Item * 13500 > World.Instance.Credit) {
                        return false;
                    }

                    return true;
                }

            case ContractType.HireSecurity_AtBlackMarket:
            case ContractType.HireSecurity_AtMyOutpost: {

                    if (Item * 400 > World.Instance.Credit) {
                        return false;
                    }

                    return true;
                }

            case ContractType.HireScientists_AtBlackMarket:
            case ContractType.HireScientists_AtPlanet: {

                    if (Item * 1000 > World.Instance.Credit) {
                        return false;
                    }

                    return true;
                }

            case ContractType.HireConstructionWorkers_AtBlackMarket:
            case ContractType.HireConstructionWorkers_AtPlanet: {

                    if (Item * 600 > World.Instance.Credit) {
                        return false;
                    }

                    return true;
                }

            case ContractType.SellBribeItem: {

                    // While no bribe item is chosen, every quantity is shown, and the dictionary
                    // is never indexed with None.
                    if (BribeSelection == BribeType.None) {
                        return true;
                    }

                    if (World.Instance.PlayerBribeItems[BribeSelection] < Item) {
                        return false;
                    }

                    return true;
                }

            case ContractType.GiftRawResources:
            case ContractType.SellRawResources: {
                    if (ResourceSelection == PlanetRawResourceType.None) {
                        return true;
                    }

                    // The quantity may not exceed the cargo held of the chosen resource.
                    if (World.Instance.PlayerResourceCargo[ResourceSelection] < Item) {
                        return false;
                    }

                    return true;
                }

            case ContractType.SellPrisoners: {

                    if (RaceSelection == RaceType.None) {
                        return true;
                    }

                    // The cap is the number of prisoners held from the selected race.
                    if (World.Instance.HomeFleet.CurrentlyHeldPilotsByRace[RaceSelection] < Item) {
                        return false;
                    }

                    return true;
                }

            case ContractType.Skylaxian_PrisonerExchange:
            case ContractType.Skylaxian_ReleasePrisoners: {

                    // The race comes from the node owner's type rather than from a selection.
                    // ParentNode and its Owner must therefore be non-null for these contract
                    // types.
                    if (World.Instance.HomeFleet.CurrentlyHeldPilotsByRace[ParentNode.Owner.Type] < Item) {
                        return false;
                    }

                    return true;
                }

            case ContractType.HireSaboteurs: {

                    if (BuildingSelection == NodeBuildingType.None) {
                        return true;
                    }

                    // The node's count of the selected building caps how many saboteurs can be
                    // chosen.
                    if (ParentNode.Buildings[BuildingSelection] < Item) {
                        return false;
                    }

                    return true;
                }
        }

        return true;
    }

    /// <summary>
    /// Every pilot type is accepted, whatever the node or item.
    /// </summary>
    public bool GetIsPilotTypeSelectionValidForDisplay(MetaMapNode ParentNode, PilotType Item) {
        return true;
    }

    public bool GetIsIndustrySelectionValidForDisplay(MetaMapNode ParentNode, AcutianIndustryType Item) {
        return true;
    }

    public bool GetIsPartySelectionValidForDisplay(MetaMapNode ParentNode, AndorPartyType Item) {
        switch (BaseType) {

            case ContractType.MakeImpassionedSpeechForParty:
            case ContractType.MakeConvincingArgumentsAgainstParty: {

                    // For these two contracts, a party with zero or fewer seats is hidden. The
                    // break then falls through to true.
                    if (World.Instance.AndorParliament[Item] <= 0) {
                        return false;
                    }

                    break;
                }
        }

        return true;
    }

    public int GetCostInLeverage(MetaMapNode Node, RaceType ClientRace, RaceType RaceToAnger) {
        // Without a node or an owner there is no state to read multipliers from, so a fixed large
        // cost is returned instead.
        if (Node == null || Node.Owner == null) {
            return 10000000 + 16;
        }

        // Calculate full modified cost
        float BaseCost = CostInLeverage;
        var UsageState = Node.Owner.State;

        // The enabled factors compound by multiplication. For example, 40 * 1.5 * 0.8 gives 48.
        if (UsesInfluenceMultiplier) {

            BaseCost *= UsageState.GetInfluenceMultiplier();
        }

        if (UsesBadInfluenceMultiplier) {

            BaseCost *= UsageState.GetBadInfluenceMultiplier();
        }

        // This field is a numeric weight handed to the owner state. A value of zero or less, or a
        // RaceToAnger of None, skips this factor.
        if (UsesHappyAgainstRaceMultiplier > 0) {

            if (RaceToAnger != RaceType.None) {
                BaseCost *= Node.Owner.State.GetHappyMultiplierAgainstRace(RaceToAnger, UsesHappyAgainstRaceMultiplier);
            }
        }

        if (UsesMadAgainstRaceMultiplier > 0) {

            if (ClientRace != RaceType.None) {
                BaseCost *= Node.Owner.State.GetMadMultiplierAgainstRace(ClientRace, UsesMadAgainstRaceMultiplier);
            }
        }

        if (UsesRacialWellbeingMulitplier) {

            BaseCost *= Node.Owner.State.GetRacialWellbeingMultiplier();
        }

        // The minimum is applied after all the multipliers, so a small product cannot fall below
        // it.
        if (BaseCost < LeverageCostMinimum) {
            BaseCost = LeverageCostMinimum;
        }

        // The cost is rounded up, so 47.2 becomes 48.
        return Mathf.CeilToInt(BaseCost);
    }

    /// <summary>
    /// This overload passes false for the flag and discards the reason string that comes back.
    /// </summary>
    public bool GetShouldInvalidatingReasonPreventDisplayAtAll(AbilityUseResultType InvalidatingReason) {
        string DummyString;
        return GetShouldInvalidatingReasonPreventDisplayAtAll(InvalidatingReason, false, out DummyString);
    }

}
