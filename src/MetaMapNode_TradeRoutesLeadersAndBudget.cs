/*
 * Handles a planet node's trade routes, moon colonization, resource income, racial leader aliens,
 * gifts and budget split. Most trade queries walk the node's routes through DoForTradeRoutes with
 * a delegate that either tallies and returns Continue or returns Break once it finds a match.
 * Methods that take DoPredictionOnly still pass that flag to Contract.AddConsequence and
 * ShiftInfluence, but they change node or world state only when it is false. Several methods reuse
 * shared static temporary lists, so their results are only valid until the next call.
 * ReevaluateBudget turns each category's priority into a weight and then divides by the total to
 * get a share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zlib;
using UnityEngine;

public partial class MetaMapNode {
    /// <summary>
    /// Stops iterating at the first route whose incoming resource matches, because returning Break
    /// ends DoForTradeRoutes early.
    /// </summary>
    private bool GetAreThereAnyIncomingTradeRoutesOf(PlanetRawResourceType Resource) {
        bool foundIt = false;
        DoForTradeRoutes(delegate(TradeRoute Route, MetaMapNode Other, PlanetRawResourceType Incoming, PlanetRawResourceType Outgoing) {
            if (Incoming == Resource) {
                foundIt = true;
                return ProcessorDelegateReturnType.Break;
            }
            return ProcessorDelegateReturnType.Continue;
        });
        return foundIt;
    }

    /// <summary>
    /// In a real run, picks a random mineable resource, adds a colonized moon for it, uses up one
    /// uncolonized moon if one is stocked, records the consequence with the resource name and posts
    /// a bleat. A prediction only records the consequence with an empty argument array, because no
    /// resource has been rolled yet.
    /// </summary>
    public void DoColonizeMoon(bool DoPredictionOnly) {
        if (!DoPredictionOnly) {
            MetaMapNode.tempList_DoColonizeMoon.Clear();
            // The list is rebuilt on every call and holds every resource from Cesium up to, but
            // not including, Length.
            for (PlanetRawResourceType mineable = PlanetRawResourceType.Cesium; mineable < PlanetRawResourceType.Length; ++mineable) {
                MetaMapNode.tempList_DoColonizeMoon.Add(mineable);
            }
            // This guard only returns early if the Cesium-to-Length range is empty.
            if (MetaMapNode.tempList_DoColonizeMoon.Count <= 0) {
                return;
            }
            PlanetRawResourceType Resource = MetaMapNode.tempList_DoColonizeMoon[Configuration.PermanentRandom.Next(0, MetaMapNode.tempList_DoColonizeMoon.Count)];
            // The colonized count rises even when the stockpile holds no whole uncolonized moon,
            // because the decrement below is guarded on its own.
            this.ColonizedMoonsForResources[Resource]++;
            // The decrement happens only when at least one whole moon is stocked, so this step
            // never takes the stockpile below zero.
            if (this.Stockpile[StockpileItemType.UncolonizedMoons] >= 1f) {
                this.Stockpile[StockpileItemType.UncolonizedMoons]--;
            }
            Contract.AddConsequence(ConsequenceType.ColonizeMoon, DoPredictionOnly, new string[]{
                Resource.GetData().Name
            });
            RacialBleat bleat = RacialBleat.Create(BleatType.MoonColonizedAtPlanet, this.Owner.Type, this);
            bleat.RelatedResourceType = Resource;
            World.Instance.AddNewBleat(bleat);
        } else {
            Contract.AddConsequence(ConsequenceType.ColonizeMoon, DoPredictionOnly, new string[0]);
        }
    }

    /// <summary>
    /// Builds the raw figure from the base rate times one plus the colonized moon count, then adds
    /// 40 per refinery paired with a mine and 10 per unpaired mine, then scales by the owner's
    /// mining speed. Example: base 5 with 2 moons gives 15; 3 mines and 1 refinery add 40 and 2×10,
    /// for 75; a mining speed of 1.2 gives 90.
    /// </summary>
    public int GetMonthlyDirectResourceIncome(PlanetRawResourceType Resource) {
        // A race invaded by the Obscura produces no direct income at all.
        if (this.Owner.State.IsObscuraInvadedRace == true) {
            return 0;
        }
        int incomeBeforeOtherBoni = this.ResourceGenerationPerMonth[Resource];
        int moonsAddModifier = this.ColonizedMoonsForResources[Resource];
        // Each colonized moon adds one more multiple of the base rate, so 2 moons triple it.
        incomeBeforeOtherBoni *= 1 + moonsAddModifier;
        int mineCount = this.Buildings[NodeBuildingTypeData.ResourceMines[(int)Resource].Type];
        if (mineCount > 0) {
            // A refinery counts only when it is paired with a mine, so any refineries beyond the
            // mine count are ignored.
            int refineryCount = this.Buildings[NodeBuildingTypeData.ResourceProcessingPlants[(int)Resource].Type];
            if (refineryCount > 0) {
                if (refineryCount > mineCount) {
                    refineryCount = mineCount;
                }
                incomeBeforeOtherBoni += 40 * refineryCount;
                // A mine paired with a refinery is removed from the mine count, so the pair is
                // worth 40 in total rather than 50.
                mineCount -= refineryCount;
            }
            if (mineCount > 0) {
                incomeBeforeOtherBoni += 10 * mineCount;
            }
        }
        // Zero or negative raw income returns 0 before mining speed is applied, so the floor of 1
        // below applies only to positive raw income.
        if (incomeBeforeOtherBoni < 1) {
            return 0;
        }
        float retVal = (float)incomeBeforeOtherBoni * this.Owner.MiningSpeed;
        // Positive raw income never rounds down to zero, however small the mining speed.
        if (retVal < 1f) {
            retVal = 1f;
        }
        return Mathf.RoundToInt(retVal);
    }

    /// <summary>
    /// Integer division truncates toward zero, so income must reach 1000 before one slot opens.
    /// Examples: 1250 gives 450/200 = 2; 999 gives 0; 700 gives -100/200 = 0; 500 gives -1.
    /// </summary>
    public int GetOutgoingTradeRouteMax(PlanetRawResourceType Resource) {
        int retVal = this.GetMonthlyDirectResourceIncome(Resource);
        retVal -= 800;
        return retVal / 200;
    }

    /// <summary>
    /// Counts the routes on which this node sends the given resource away.
    /// </summary>
    public int GetOutgoingTradeRouteCount(PlanetRawResourceType Resource) {
        int result = 0;
        this.DoForTradeRoutes(delegate(TradeRoute Route, MetaMapNode Other, PlanetRawResourceType Incoming, PlanetRawResourceType Outgoing) {
            if (Outgoing == Resource) {
                ++result;
            }
            return ProcessorDelegateReturnType.Continue;
        });
        return result;
    }

    /// <summary>
    /// Counts the routes on which this node receives the given resource.
    /// </summary>
    public int GetIncomingTradeRouteCount(PlanetRawResourceType Resource) {
        int result = 0;
        this.DoForTradeRoutes(delegate(TradeRoute Route, MetaMapNode Other, PlanetRawResourceType Incoming, PlanetRawResourceType Outgoing) {
            if (Incoming == Resource) {
                ++result;
            }
            return ProcessorDelegateReturnType.Continue;
        });
        return result;
    }

    /// <summary>
    /// Adds up each matching route's GetOutgoingAmount, so the total follows whatever each route
    /// reports rather than this node's income.
    /// </summary>
    public int GetOutgoingTradeRouteIncome(PlanetRawResourceType Resource) {
        int result = 0;
        this.DoForTradeRoutes(delegate(TradeRoute Route, MetaMapNode Other, PlanetRawResourceType Incoming, PlanetRawResourceType Outgoing) {
            if (Outgoing == Resource) {
                result += Route.GetOutgoingAmount();
            }
            return ProcessorDelegateReturnType.Continue;
        });
        return result;
    }

    /// <summary>
    /// Adds up each matching route's GetIncomingAmount over every route that brings the resource
    /// in.
    /// </summary>
    public int GetIncomingTradeRouteIncome(PlanetRawResourceType Resource) {
        int result = 0;
        this.DoForTradeRoutes(delegate(TradeRoute Route, MetaMapNode Other, PlanetRawResourceType Incoming, PlanetRawResourceType Outgoing) {
            if (Incoming == Resource) {
                result += Route.GetIncomingAmount();
            }
            return ProcessorDelegateReturnType.Continue;
        });
        return result;
    }

    /// <summary>
    /// Counts every route with the partner, so a pair of planets linked by several resource routes
    /// counts more than once.
    /// </summary>
    public int GetNumberOfTradeRoutesWith(MetaMapNode OtherPlanet) {
        int result = 0;
        this.DoForTradeRoutes(delegate(TradeRoute Route, MetaMapNode Other, PlanetRawResourceType Incoming, PlanetRawResourceType Outgoing) {
            if (Other == OtherPlanet) {
                ++result;
            }
            return ProcessorDelegateReturnType.Continue;
        });
        return result;
    }

    /// <summary>
    /// Overload for callers that only need the reasons; the chosen resources are thrown away.
    /// </summary>
    public List<AbilityUseResultType> GetMayFormTradeRouteWith(MetaMapNode Other) {
        PlanetRawResourceType ignoreMe_incoming, ignoreMe_outgoing;
        return this.GetMayFormTradeRouteWith(Other, out ignoreMe_incoming, out ignoreMe_outgoing);
    }

    /// <summary>
    /// Every failing check adds its own reason instead of returning early, so the caller sees all
    /// reasons at once; an empty list means a route may be formed. The out parameters hold the
    /// valid pair with the lowest combined direct income, and they can be set even when a reason
    /// was added.
    /// </summary>
    public List<AbilityUseResultType> GetMayFormTradeRouteWith(MetaMapNode Other, out PlanetRawResourceType IncomingResource, out PlanetRawResourceType OutgoingResource) {
        // The returned list is a shared static instance that the next call clears, so a caller
        // must copy it before calling this method again.
        List<AbilityUseResultType> invalidityReasons = tempStatic_InvalidityReasons_GetMayFormTradeRouteWith;
        invalidityReasons.Clear();
        tempStatic_FirstSideResources.Clear();
        tempStatic_OtherSideResources.Clear();
        IncomingResource = PlanetRawResourceType.None;
        OutgoingResource = PlanetRawResourceType.None;
        // Planets of the same owner cannot trade with each other.
        if (this.Owner == Other.Owner) {
            invalidityReasons.Add(AbilityUseResultType.CV_Trade_CannotTradeWithSelf);
        }
        if (Other.Owner.State.IsObscuraInvadedRace == true || Other.TypeData.IsDestroyedPlanet) {
            invalidityReasons.Add(AbilityUseResultType.CV_Trade_CannotTradeWithDestroyedOrObscura);
        }
        if (this.Owner.IsAntiTrade) {
            invalidityReasons.Add(AbilityUseResultType.CV_Trade_FirstRaceAntiTrade);
        }
        if (Other.Owner.IsAntiTrade) {
            invalidityReasons.Add(AbilityUseResultType.CV_Trade_SecondRaceAntiTrade);
        }
        // War is checked in both directions, so mutual attacks add the same reason twice.
        if (this.Owner.State.GetIsAttacking(Other.Owner.State)) {
            invalidityReasons.Add(AbilityUseResultType.CV_Trade_RacesAreAtWar);
        }
        if (Other.Owner.State.GetIsAttacking(this.Owner.State)) {
            invalidityReasons.Add(AbilityUseResultType.CV_Trade_RacesAreAtWar);
        }
        for (PlanetRawResourceType resource = PlanetRawResourceType.Cesium; resource < PlanetRawResourceType.Length; ++resource) {
            // A resource can be offered only while its route maximum is above its current outgoing
            // count. With income under 1000 the maximum is 0 or less, so that resource never
            // qualifies.
            if (!(this.GetOutgoingTradeRouteMax(resource) > this.GetOutgoingTradeRouteCount(resource))) {
                continue;
            }
            tempStatic_FirstSideResources.Add(resource);
        }
        if (!(tempStatic_FirstSideResources.Count > 0)) {
            invalidityReasons.Add(AbilityUseResultType.CV_Trade_FirstPlanetNothingToTradeAway);
        }
        for (PlanetRawResourceType resource = PlanetRawResourceType.Cesium; resource < PlanetRawResourceType.Length; ++resource) {
            if (!(Other.GetOutgoingTradeRouteMax(resource) > Other.GetOutgoingTradeRouteCount(resource))) {
                continue;
            }
            tempStatic_OtherSideResources.Add(resource);
        }
        if (!(tempStatic_OtherSideResources.Count > 0)) {
            invalidityReasons.Add(AbilityUseResultType.CV_Trade_OtherPlanetNothingToTradeAway);
        }
        bool foundAny = false;
        int bestTotalIncome = 0;
        for (int first = 0; first < tempStatic_FirstSideResources.Count; ++first) {
            PlanetRawResourceType firstResource = tempStatic_FirstSideResources[first];
            for (int second = 0; second < tempStatic_OtherSideResources.Count; ++second) {
                PlanetRawResourceType secondResource = tempStatic_OtherSideResources[second];
                // The pair must also pass the world's own validity check, which receives both
                // planets, both resources and true.
                if (!World.Instance.GetIsTradeRouteValid(this, Other, firstResource, secondResource, true)) {
                    continue;
                }
                // The score is this node's own output of the resource it would receive plus the
                // partner's own output of the resource it would receive. A lower score means each
                // side gets what it makes least of.
                int income = this.GetMonthlyDirectResourceIncome(secondResource) + Other.GetMonthlyDirectResourceIncome(firstResource);
                // The strict less-than keeps the earliest pair on ties, in enum order from Cesium
                // upward on this side and then on the other side.
                if (!foundAny || income < bestTotalIncome) {
                    bestTotalIncome = income;
                    OutgoingResource = firstResource;
                    IncomingResource = secondResource;
                    foundAny = true;
                }
            }
        }
        // NoEligibleTrades is added only when no other reason exists, so it never appears next to
        // a more specific reason.
        if (!foundAny && !(invalidityReasons.Count > 0)) {
            invalidityReasons.Add(AbilityUseResultType.CV_Trade_NoEligibleTrades);
        }
        return invalidityReasons;
    }

    /// <summary>
    /// Stops at the first route with the partner, whatever resources that route carries.
    /// </summary>
    public bool GetHasTradeRouteWith(MetaMapNode Other) {
        bool foundIt = false;
        this.DoForTradeRoutes(delegate(TradeRoute Route, MetaMapNode Partner, PlanetRawResourceType Incoming, PlanetRawResourceType Outgoing) {
            if (Partner == Other) {
                foundIt = true;
                return ProcessorDelegateReturnType.Break;
            }
            return ProcessorDelegateReturnType.Continue;
        });
        return foundIt;
    }

    /// <summary>
    /// The result matches GetHasTradeRouteWith: a route with the partner can always be broken.
    /// </summary>
    public bool GetMayBreakTradeRouteWith(MetaMapNode Other) {
        if (!this.GetHasTradeRouteWith(Other)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// A tariff needs an existing route and must not already be in place. Tariffs are tracked by
    /// the partner's PrimaryKeyID.
    /// </summary>
    public bool GetMayAddTariffAgainst(MetaMapNode Other) {
        if (!this.GetHasTradeRouteWith(Other)) {
            return false;
        }
        if (this.TariffedPlanetIDs.Contains(Other.PrimaryKeyID)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// This is the mirror of GetMayAddTariffAgainst: lifting needs both a route and an existing
    /// tariff on the partner.
    /// </summary>
    public bool GetMayLiftTariffAgainst(MetaMapNode Other) {
        if (!this.GetHasTradeRouteWith(Other)) {
            return false;
        }
        if (!this.TariffedPlanetIDs.Contains(Other.PrimaryKeyID)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// A real run resets the queen's deal multipliers to 1, clears the mood and the swing timer,
    /// and then handles the queen herself. The consequence, and for an assassination the 400-point
    /// KillingOurQueens influence shift and the murderer logic, happen only if a queen exists. They
    /// receive the prediction flag, so a prediction records them without killing anyone.
    /// </summary>
    public void DoHiveQueenDeathLogic(bool FromAssassination, bool DoPredictionOnly) {
        if (!DoPredictionOnly) {
            for (ContractType mutateMe = ContractType.SurpriseAttackFleet; mutateMe < ContractType.Length; ++mutateMe) {
                this.HiveQueenDealCostMultipliers[mutateMe] = 1f;
            }
            this.HiveQueenMonthsUntilNextMoodSwing = 0;
            this.HiveQueenMood = ThoraxianHiveQueenMood.None;
        }
        if (this.HiveQueen != null) {
            Contract.AddConsequence(ConsequenceType.AlienDied, DoPredictionOnly, new string[]{
                this.HiveQueen.Name
            });
            if (FromAssassination) {
                this.Owner.State.ShiftInfluence(InfluenceFactorType.KillingOurQueens, 400f, DoPredictionOnly);
                World.Instance.DoScaryMurdererAndImpressiveMurdererLogic(RaceType.Thoraxian, DoPredictionOnly);
            }
            // Only a real run kills the queen and clears the reference, so a prediction leaves her
            // in place.
            if (!DoPredictionOnly) {
                this.HiveQueen.EnsureIsDead();
                this.HiveQueen = null;
            }
        }
        // This block runs even when no queen was present, so the counters and the timer still
        // change.
        if (!DoPredictionOnly) {
            if (FromAssassination) {
                // An assassination raises both the local and the world counts, delays the next
                // queen by 80 months and switches the owner's navy to raiding.
                // ReevaluateAllArmadaPriorities is then called so the armadas follow the new
                // priority.
                this.HiveQueenLocalAssassinations++;
                World.Instance.HiveQueenGlobalAssassinations++;
                this.MonthsUntilNextHiveQueen = 80;
                this.Owner.State.CurrentNavalPriority = NavyPriorityType.Raid;
                this.Owner.State.ReevaluateAllArmadaPriorities();
            } else {
                // A death that was not an assassination clears the local count and the waiting
                // time.
                this.HiveQueenLocalAssassinations = 0;
                this.MonthsUntilNextHiveQueen = 0;
            }
        }
    }

    /// <summary>
    /// Installs a queen only for a Thoraxian owner that is neither controlled through betrayal nor
    /// invaded by the Obscura, and only when no queen is present.
    /// </summary>
    public void DoHiveQueenInstallationLogic() {
        if (this.Owner.State.IsBetrayalControlledRace == true || this.Owner.State.IsObscuraInvadedRace == true) {
            return;
        }
        if (this.Owner.Type != RaceType.Thoraxian) {
            return;
        }
        if (this.HiveQueen != null) {
            return;
        }
        for (ContractType zeroMe = ContractType.SurpriseAttackFleet; zeroMe < ContractType.Length; ++zeroMe) {
            this.HiveQueenDealCostMultipliers[zeroMe] = 1f;
        }
        // Installing a queen resets the local assassination count that the mood weights below
        // depend on.
        this.HiveQueenLocalAssassinations = 0;
        this.HiveQueenMonthsUntilNextMoodSwing = Configuration.PermanentRandom.NextInclus(40, 80);
        // Neutral is set before the swing call so that the swing has a defined starting mood.
        // Because IsFromInitialInstallation is true, the swing is always logged as a swing even if
        // Neutral is rolled again.
        this.HiveQueenMood = ThoraxianHiveQueenMood.Neutral;
        this.HiveQueen = Alien.CreateNewOnServerOnly(RaceType.Thoraxian, this);
        this.MonthsUntilNextHiveQueen = 0;

        // The swing call rolls the swing timer again, so the value set a few lines above is
        // replaced.
        this.DoHiveQueenMoodSwingLogic(true);
        RacialBleat bleat = RacialBleat.Create(BleatType.NewThoraxianHiveQueen, RaceType.Thoraxian, this);
        World.Instance.AddNewBleat(bleat);
    }

    /// <summary>
    /// Creates a new Peltian alien for this node unless the owner is controlled through betrayal or
    /// invaded by the Obscura.
    /// </summary>
    public void DoSpokespeltianInstallationLogic() {
        if (this.Owner.State.IsBetrayalControlledRace == true || this.Owner.State.IsObscuraInvadedRace == true) {
            return;
        }
        this.Spokespeltian = Alien.CreateNewOnServerOnly(RaceType.Peltian, this);
    }

    /// <summary>
    /// Kills the alien if one is present and clears the reference; with no alien it does nothing.
    /// </summary>
    public void DoSpokespeltianDeathLogic() {
        if (this.Spokespeltian != null) {
            this.Spokespeltian.EnsureIsDead();
            this.Spokespeltian = null;
        }
    }

    /// <summary>
    /// A new Boarine regent always starts with Defense as its priority.
    /// </summary>
    public void DoBoarineRegentInstallationLogic() {
        if (this.Owner.State.IsBetrayalControlledRace == true || this.Owner.State.IsObscuraInvadedRace == true) {
            return;
        }
        this.BoarineRegent = Alien.CreateNewOnServerOnly(RaceType.Boarine, this);
        this.BoarineRegent.BoarinePriority = BoarineRegentPriority.Defense;
    }

    /// <summary>
    /// An assassination shifts the KillingOurRegents influence by 100 and runs the murderer logic
    /// in both modes. Only a real run raises the world count of assassinated regents and removes
    /// the regent.
    /// </summary>
    public void DoBoarineRegentDeathLogic(bool WasAssassination, bool DoPredictionOnly) {
        if (this.BoarineRegent != null) {
            Contract.AddConsequence(ConsequenceType.AlienDied, DoPredictionOnly, new string[]{
                this.BoarineRegent.Name
            });
            if (WasAssassination) {
                this.Owner.State.ShiftInfluence(InfluenceFactorType.KillingOurRegents, 100f, DoPredictionOnly);
                World.Instance.DoScaryMurdererAndImpressiveMurdererLogic(RaceType.Boarine, DoPredictionOnly);
            }
            if (!DoPredictionOnly) {
                if (WasAssassination) {
                    World.Instance.NumberOfAssassinatedBoarineRegents++;
                }
                this.BoarineRegent.EnsureIsDead();
                this.BoarineRegent = null;
            }
        }
    }

    /// <summary>
    /// Every member is killed before the list is cleared, so no live alien is left without a
    /// reference.
    /// </summary>
    public void DoAcutianCEOTrioDeathLogic() {
        for (int count = 0; count < this.AcutianCEOs.Count; ++count) {
            this.AcutianCEOs[count].EnsureIsDead();
        }
        this.AcutianCEOs.Clear();
    }

    /// <summary>
    /// Fills the trio up to three members without replacing anyone already present. A new member is
    /// made prime only if no current member is prime, so at most one prime is added in a single
    /// top-up.
    /// </summary>
    public void DoBurlustWarlordTrioInstallationLogic() {
        if (this.Owner.State.IsBetrayalControlledRace == true || this.Owner.State.IsObscuraInvadedRace == true) {
            return;
        }
        // The loop condition reads the current count, so a trio that already has three or more
        // members gets nothing.
        while (this.BurlustWarlords.Count < 3) {
            Alien alien = Alien.CreateNewOnServerOnly(RaceType.Burlust, this);
            bool hasPrime = false;
            for (int count = 0; count < this.BurlustWarlords.Count; ++count) {
                if (this.BurlustWarlords[count].BurlustIsPrimeWarlord == true) {
                    hasPrime = true;
                    break;
                }
            }
            if (!hasPrime) {
                alien.BurlustIsPrimeWarlord = true;
            }
            this.BurlustWarlords.Add(alien);
        }
    }

    /// <summary>
    /// Every warlord is killed before the list is cleared.
    /// </summary>
    public void DoBurlustWarlordTrioDeathLogic() {
        for (int count = 0; count < this.BurlustWarlords.Count; ++count) {
            this.BurlustWarlords[count].EnsureIsDead();
        }
        this.BurlustWarlords.Clear();
    }

    /// <summary>
    /// A gift of the resource a bounty event asks for shifts the Gifts influence and, in a real
    /// run, uses up one count of the event, ending it at zero. The resource is stored in every real
    /// run, whether or not such an event is active.
    /// </summary>
    public void DoGivenResourceLogic(PlanetRawResourceType Resource, int AmountGiven, bool DoPredictionOnly) {
        if (this.CurrentEvent != null) {
            if (this.CurrentEvent.Type == NodeEventType.BountyForResourceType) {
                if (this.CurrentEvent.RelatedResource == Resource) {
                    // The division is integer division, done before the float conversion: a gift
                    // of 30 gives 2, and any gift under 12 gives 0.
                    float influenceChange = AmountGiven / 12;
                    this.Owner.State.ShiftInfluence(InfluenceFactorType.Gifts, influenceChange, DoPredictionOnly);
                    if (!DoPredictionOnly) {
                        this.CurrentEvent.Counter--;
                        if (!(this.CurrentEvent.Counter > 0)) {
                            this.EndCurrentEvent(false);
                        }
                    }
                }
            }
        }
        if (!DoPredictionOnly) {
            this.AddToStoredResourceAmount(Resource, AmountGiven);
        }
    }

    /// <summary>
    /// Rolls the next swing timer, gives each mood a score from the inputs below, and then picks
    /// one among the moods whose score is positive. If no mood scores above zero, the current mood
    /// is kept. Afterwards it logs the result and sets the deal cost multipliers.
    /// </summary>
    public void DoHiveQueenMoodSwingLogic(bool IsFromInitialInstallation) {
        this.HiveQueenMonthsUntilNextMoodSwing = Configuration.PermanentRandom.NextInclus(40, 80);

        tempStatic_DoHiveQueenMoodSwingLogic.Clear();
        // The value held in compatibility is one minus the owner's compatibility for this node,
        // floored at zero, so it grows as the compatibility falls.
        float compatibility = 1f - this.Owner.State.GetCompatibilityFor(this);
        if (compatibility < 0f) {
            compatibility = 0f;
        }
        float totalNegativeAttitude = 0f;
        float totalPositiveAttitude = 0f;
        // Attitudes toward every other living race are summed separately into negative and
        // positive totals. Both totals are kept as positive magnitudes.
        World.Instance.DoForRacesMeeting(null, delegate(RaceState race) {
            if (race == this.Owner.State) {
                return;
            }
            if (!race.GetIsStillAlive(true)) {
                return;
            }
            float attitude = this.Owner.State.GetAttitude(race.TypeData.Type);
            if (attitude < 0f) {
                totalNegativeAttitude += -attitude;
            } else if (attitude > 0f) {
                totalPositiveAttitude += attitude;
            }
        });
        // Influence is split into a bonus that is never below zero and a penalty that is never
        // above zero.
        float influenceBonus = this.Owner.State.Influence;
        if (influenceBonus < 0f) {
            influenceBonus = 0f;
        }
        float influencePenalty = this.Owner.State.Influence;
        if (influencePenalty > 0f) {
            influencePenalty = 0f;
        }
        for (ThoraxianHiveQueenMood mood = ThoraxianHiveQueenMood.Warlike; mood < ThoraxianHiveQueenMood.Count; ++mood) {
            int amount = 0;
            switch (mood) {
                // Example: compatibility 0.3, negative total 20 and no local assassinations give
                // 10 + 30 + 5 − 2 = 43.
                case ThoraxianHiveQueenMood.Warlike:
                    amount += 10;
                    amount += Mathf.CeilToInt(compatibility * 100f);
                    amount += Mathf.CeilToInt(totalNegativeAttitude * 0.25f);
                    amount -= (this.HiveQueenLocalAssassinations + 1) * 2;
                    break;
                case ThoraxianHiveQueenMood.Neutral:
                    amount += 3;
                    amount += Mathf.CeilToInt(totalPositiveAttitude * 0.4f);
                    break;
                // Example: influence 50, compatibility 0.3 and no assassinations give 5 − 3 − 2 =
                // 0, so Cooperative is left out.
                case ThoraxianHiveQueenMood.Cooperative:
                    amount += Mathf.CeilToInt(influenceBonus * 0.1f);
                    amount -= Mathf.CeilToInt(compatibility * 10f);
                    amount -= (this.HiveQueenLocalAssassinations + 1) * 2;
                    break;
                case ThoraxianHiveQueenMood.Defensive:
                    amount += 1;
                    // Every planet the owner holds adds the rounded-up RCI impacts on the Economic
                    // and Environmental bars that provoke this mood.
                    this.Owner.State.DoForPlanets(delegate(MetaMapNode node) {
                        amount += Mathf.CeilToInt(node.GetRCIImpact(RCIBarType.Economic, RCIImpact.ProvokesHiveQueenMood_Defensive));
                        amount += Mathf.CeilToInt(node.GetRCIImpact(RCIBarType.Environmental, RCIImpact.ProvokesHiveQueenMood_Defensive));
                    });
                    amount += this.HiveQueenLocalAssassinations + 1;
                    break;
                case ThoraxianHiveQueenMood.Brooding:
                    amount += 10;
                    amount -= Mathf.CeilToInt(influenceBonus * 0.1f);
                    amount += this.HiveQueenLocalAssassinations + 1;
                    break;
                // The penalty is zero or negative, so it raises the score. Influence −35 gives
                // ceil(−3.5) = −3, so the score is 5 + 3 = 8.
                case ThoraxianHiveQueenMood.Contemplative:
                    amount += 5;
                    amount -= Mathf.CeilToInt(influencePenalty * 0.1f);
                    break;
            }
            if (amount > 0) {
                tempStatic_DoHiveQueenMoodSwingLogic.AddItem(mood, amount);
            }
        }
        ThoraxianHiveQueenMood oldMood = this.HiveQueenMood;
        if (tempStatic_DoHiveQueenMoodSwingLogic.GetHasItems() == true) {
            this.HiveQueenMood = tempStatic_DoHiveQueenMoodSwingLogic.PickRandomItemAndReplace(Configuration.PermanentRandom);
        }
        // The list is shared and static, so it is cleared again once the pick is done.
        tempStatic_DoHiveQueenMoodSwingLogic.Clear();

        // A mood kept after a later swing is logged as stable, while the first roll at
        // installation is always logged as a swing.
        if ((!IsFromInitialInstallation) && oldMood == this.HiveQueenMood) {
            RaceAction act = RaceAction.Create(this.Owner.State, RaceActionType.HiveQueenMoonRemainsStable);
            act.TargetNode = this;
            act.RelatedRaceType = act.TargetNode.Owner.Type;
            act.RelatedHiveQueenMood = this.HiveQueenMood;
            this.Owner.State.PassiveLogAction(act);
        } else {
            RaceAction act = RaceAction.Create(this.Owner.State, RaceActionType.HiveQueenMoodSwing);
            act.TargetNode = this;
            act.RelatedRaceType = act.TargetNode.Owner.Type;
            act.RelatedHiveQueenMood = this.HiveQueenMood;
            this.Owner.State.PassiveLogAction(act);
        }
        // While Brooding, each contract type gets its own roll: under 15 doubles its cost, 15 to
        // 47 halves it, and anything higher leaves it at 1. Every other mood resets all
        // multipliers to 1.
        if (this.HiveQueenMood == ThoraxianHiveQueenMood.Brooding) {
            for (ContractType zeroMe = ContractType.SurpriseAttackFleet; zeroMe < ContractType.Length; ++zeroMe) {
                int chance = Configuration.PermanentRandom.Next(0, 100);
                if (chance < 15) {
                    this.HiveQueenDealCostMultipliers[zeroMe] = 2f;
                } else if (chance < 48) {
                    this.HiveQueenDealCostMultipliers[zeroMe] = 0.5f;
                } else {
                    this.HiveQueenDealCostMultipliers[zeroMe] = 1f;
                }
            }
        } else {
            for (ContractType zeroMe = ContractType.SurpriseAttackFleet; zeroMe < ContractType.Length; ++zeroMe) {
                this.HiveQueenDealCostMultipliers[zeroMe] = 1f;
            }
        }
    }

    /// <summary>
    /// Each category's share is its priority weight divided by the sum of all weights. Example:
    /// weights 40, 20, 0, 10 and 20 sum to 90, so the category weighted 40 gets about 0.444.
    /// </summary>
    public void ReevaluateBudget(int Month) {
        RaceState raceData = this.Owner.State;
        for (PlanetaryBudgetCategory category = PlanetaryBudgetCategory.ArmadaImprovement; category < PlanetaryBudgetCategory.Length; ++category) {
            this.BudgetPriorities[category] = this.HelperGetBudgetPriority(category, raceData);
        }
        int sum = 0;
        for (PlanetaryBudgetCategory category = PlanetaryBudgetCategory.ArmadaImprovement; category < PlanetaryBudgetCategory.Length; ++category) {
            sum += this.HelperGetBudgetPriorityValue(this.BudgetPriorities[category]);
            // Zeroing every share in the summing loop means that a total of zero leaves all shares
            // at 0 instead of old values.
            this.BudgetPercentages[category] = 0f;
        }
        if (sum > 0) {
            for (PlanetaryBudgetCategory category = PlanetaryBudgetCategory.ArmadaImprovement; category < PlanetaryBudgetCategory.Length; ++category) {
                this.BudgetPercentages[category] = (float)this.HelperGetBudgetPriorityValue(this.BudgetPriorities[category]) / sum;
            }
        }
    }

    /// <summary>
    /// Unlisted priorities, including None, weigh 0 and so receive no share of the budget.
    /// </summary>
    private int HelperGetBudgetPriorityValue(PlanetaryBudgetPriority Priority) {
        switch (Priority) {
            case PlanetaryBudgetPriority.VeryVeryLow:
                return 2;
            case PlanetaryBudgetPriority.PrettyLow:
                return 10;
            case PlanetaryBudgetPriority.Normal:
                return 20;
            case PlanetaryBudgetPriority.High:
                return 40;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Within each category the checks run in order and the first match decides the result, so
    /// reordering them changes the outcome.
    /// </summary>
    private PlanetaryBudgetPriority HelperGetBudgetPriority(PlanetaryBudgetCategory Category, RaceState raceData) {
        switch (Category) {
            case PlanetaryBudgetCategory.ArmadaImprovement: {
                    if (this.Owner.State.IsSpacefaring == false) {
                        return PlanetaryBudgetPriority.None;
                    }
                    if (this.Owner.State.IsBetrayalControlledRace == true) {
                        return PlanetaryBudgetPriority.None;
                    }
                    if (!(this.DefenseArmadas.Count > 0)) {
                        return PlanetaryBudgetPriority.None;
                    }
                    // Blocked production, no defense armadas, a non-spacefaring owner or a
                    // betrayal-controlled owner all give nothing to armada improvement.
                    if (this.GetIsDefenseShipProductionCompletelyBlocked(false) == true) {
                        return PlanetaryBudgetPriority.None;
                    }
                    // A defensive force weaker than 200 gets only a small share, even during a
                    // war.
                    if (this.GetTotalBaseDefensiveArmadaPower() < 200) {
                        return PlanetaryBudgetPriority.PrettyLow;
                    }
                    if (raceData.GetIsAttackingAny() == true) {
                        return PlanetaryBudgetPriority.High;
                    }
                    if (raceData.GetIsUnderAttack() == true) {
                        return PlanetaryBudgetPriority.High;
                    }
                    if (World.Instance.PlayerMustFight_Contract != null && World.Instance.PlayerMustFight_Contract.TypeData.Type == ContractType.AssistWithArmadaConstruction && World.Instance.PlayerMustFight_Contract.ParentNode == this) {
                        return PlanetaryBudgetPriority.High;
                    }
                    // Any other race whose scariness score toward this owner reaches 100 makes
                    // improvement High.
                    for (int raceCount = 0; raceCount < World.Instance.Races.Count; ++raceCount) {
                        RaceState otherRace = World.Instance.Races[raceCount];
                        if (otherRace.TypeData.Type == this.Owner.Type) {
                            continue;
                        }
                        if (otherRace.GetScarinessScore(this.Owner.State) >= 100) {
                            return PlanetaryBudgetPriority.High;
                        }
                    }
                    int highestShipCount = 0;
                    // Skylaxians and the owner itself are left out when looking for the strongest
                    // base armada power among races met.
                    World.Instance.DoForRacesMeeting(null, delegate(RaceState race) {
                        if (race == raceData) {
                            return;
                        }
                        if (race.TypeData.Type == RaceType.Skylaxian) {
                            return;
                        }
                        if (race.GetTotalBaseArmadaPower() > highestShipCount) {
                            highestShipCount = race.GetTotalBaseArmadaPower();
                        }
                    });
                    // For Burlust, Acutian and Skylaxian owners the bar is raised by half, rounded
                    // down: 300 becomes 450, and 301 becomes 451.
                    if (raceData.TypeData.Type == RaceType.Burlust || raceData.TypeData.Type == RaceType.Acutian || raceData.TypeData.Type == RaceType.Skylaxian) {
                        highestShipCount = (highestShipCount * 3) / 2;
                    }
                    if (raceData.GetTotalBaseArmadaPower() > highestShipCount) {
                        return PlanetaryBudgetPriority.PrettyLow;
                    }
                    return PlanetaryBudgetPriority.Normal;
                }
            case PlanetaryBudgetCategory.ArmadaConstruction: {
                    if (this.Owner.State.IsSpacefaring == false) {
                        return PlanetaryBudgetPriority.None;
                    }
                    if (this.Owner.State.IsBetrayalControlledRace == true) {
                        return PlanetaryBudgetPriority.None;
                    }
                    if (this.Owner.State.GetMayBuildMoreArmadas() == false) {
                        return PlanetaryBudgetPriority.None;
                    }
                    if (this.GetIsDefenseShipProductionCompletelyBlocked(false) == true) {
                        return PlanetaryBudgetPriority.None;
                    }
                    if (this.GetMayBeReinforced(false) == false) {
                        return PlanetaryBudgetPriority.None;
                    }
                    // Fewer than 8 armadas in total, or fewer than 3 defending this node, makes
                    // construction High before any war or rival checks.
                    if (raceData.GetTotalArmadas() < 8 || this.DefenseArmadas.Count < 3) {
                        return PlanetaryBudgetPriority.High;
                    }
                    if (raceData.GetIsAttackingAny() == true) {
                        return PlanetaryBudgetPriority.High;
                    }
                    if (raceData.GetIsUnderAttack() == true) {
                        return PlanetaryBudgetPriority.High;
                    }
                    // Only these three contract types, and only when they belong to this node,
                    // force construction to High.
                    if (World.Instance.PlayerMustFight_Contract != null && World.Instance.PlayerMustFight_Contract.ParentNode == this) {
                        switch (World.Instance.PlayerMustFight_Contract.TypeData.Type) {
                            case ContractType.HarvestSpaceJunk_NotPlayerOwned:
                            case ContractType.AssistWithArmadaConstruction:
                            case ContractType.HarvestSpaceJunk_PlayerOwned:
                                return PlanetaryBudgetPriority.High;
                        }
                    }
                    for (int raceCount = 0; raceCount < World.Instance.Races.Count; ++raceCount) {
                        RaceState otherRace = World.Instance.Races[raceCount];
                        if (otherRace.TypeData.Type == this.Owner.Type) {
                            continue;
                        }
                        if (otherRace.GetScarinessScore(this.Owner.State) >= 100) {
                            return PlanetaryBudgetPriority.High;
                        }
                    }
                    int highestEffectivePower = 0;
                    int totalEffectivePower = 0;
                    int raceCnt = 0;
                    // The total, the count and the highest value use effective power and skip the
                    // owner and Skylaxians. The average is then found by integer division.
                    World.Instance.DoForRacesMeeting(null, delegate(RaceState race) {
                        if (race == raceData) {
                            return;
                        }
                        if (race.TypeData.Type == RaceType.Skylaxian) {
                            return;
                        }
                        totalEffectivePower += race.GetTotalEffectiveArmadaPower();
                        if (race.GetTotalEffectiveArmadaPower() > highestEffectivePower) {
                            highestEffectivePower = race.GetTotalEffectiveArmadaPower();
                        }
                        raceCnt++;
                    });
                    // For Burlust, Thoraxian and Boarine owners the highest rival power is raised
                    // by half, rounded down.
                    if (raceData.TypeData.Type == RaceType.Burlust || raceData.TypeData.Type == RaceType.Thoraxian || raceData.TypeData.Type == RaceType.Boarine) {
                        highestEffectivePower = (highestEffectivePower * 3) / 2;
                    }
                    if (raceData.GetTotalEffectiveArmadaPower() > highestEffectivePower) {
                        return PlanetaryBudgetPriority.PrettyLow;
                    }
                    // Example: rivals at 100, 200 and 400 average 233 with a highest of 400. Power
                    // 300 gives Normal, while power 200 gives High.
                    if (raceCnt > 0) {
                        int avgEffectivePower = totalEffectivePower / raceCnt;
                        {
                            if (raceData.GetTotalEffectiveArmadaPower() < avgEffectivePower) {
                                return PlanetaryBudgetPriority.High;
                            }
                        }
                    }
                    return PlanetaryBudgetPriority.Normal;
                }
            case PlanetaryBudgetCategory.PersonnelTransportConstruction: {
                    if (this.Owner.State.IsObscuraInvadedRace == true) {
                        return PlanetaryBudgetPriority.None;
                    }
                    // Andor owners spend on transports only when they are controlled through
                    // betrayal.
                    if (raceData.TypeData.Type == RaceType.Andor) {
                        if (!this.Owner.State.IsBetrayalControlledRace) {
                            return PlanetaryBudgetPriority.None;
                        }
                    }
                    if (raceData.GetIsPacifist() == true) {
                        return PlanetaryBudgetPriority.None;
                    }
                    if (World.Instance.PlayerMustFight_Contract != null && World.Instance.PlayerMustFight_Contract.TypeData.Type == ContractType.AssistWithArmadaConstruction && World.Instance.PlayerMustFight_Contract.ParentNode == this) {
                        return PlanetaryBudgetPriority.None;
                    }
                    // While more armadas can be built and a spacefaring node has no defense
                    // armadas, this category gets only the smallest share.
                    if (this.Owner.State.GetMayBuildMoreArmadas() == true) {
                        if (this.DefenseArmadas.Count <= 0 && this.Owner.State.IsSpacefaring == true) {
                            return PlanetaryBudgetPriority.VeryVeryLow;
                        }
                    }
                    if (raceData.GetIsAttackingAny() == true) {
                        return PlanetaryBudgetPriority.High;
                    }
                    if (raceData.GetIsUnderAttack() == true) {
                        return PlanetaryBudgetPriority.High;
                    }
                    // Once the transports stocked match the ground soldier population, no more are
                    // funded.
                    if (this.Stockpile[StockpileItemType.PersonnelTransports] >= this.Population[ProfessionType.GroundSoldiers]) {
                        return PlanetaryBudgetPriority.None;
                    }
                    if (this.Owner.State.IsSpacefaring == false) {
                        return PlanetaryBudgetPriority.PrettyLow;
                    }
                    return PlanetaryBudgetPriority.Normal;
                }
            // War gives this category the smallest share rather than a large one.
            case PlanetaryBudgetCategory.UsableLandAreaExpansion: {
                    if (this.UnusableLandArea <= 0) {
                        return PlanetaryBudgetPriority.None;
                    }
                    if (World.Instance.PlayerMustFight_Contract != null && World.Instance.PlayerMustFight_Contract.TypeData.Type == ContractType.AssistWithArmadaConstruction && World.Instance.PlayerMustFight_Contract.ParentNode == this) {
                        return PlanetaryBudgetPriority.None;
                    }
                    if (this.Owner.State.GetMayBuildMoreArmadas() == true) {
                        if (this.DefenseArmadas.Count <= 0 && this.Owner.State.IsSpacefaring == true) {
                            return PlanetaryBudgetPriority.VeryVeryLow;
                        }
                    }
                    if (raceData.GetIsAttackingAny() == true) {
                        return PlanetaryBudgetPriority.VeryVeryLow;
                    }
                    if (raceData.GetIsUnderAttack() == true) {
                        return PlanetaryBudgetPriority.VeryVeryLow;
                    }
                    // Example with an equilibrium of 1000: a population of 600 gives High unless
                    // the race is in internal war; 80 gives 800 < 1000, so PrettyLow; 15 gives 750
                    // < 1000, so VeryVeryLow; 200 gives Normal.
                    if (raceData.CurrentState != RaceStatus.InternalWar && this.GetTotalPopulation(true) * 2 > this.GetEquilibriumPopulation()) {
                        return PlanetaryBudgetPriority.High;
                    }
                    {
                        int totalPop = this.GetTotalPopulation(true);
                        if (totalPop * 50 < this.GetEquilibriumPopulation()) {
                            return PlanetaryBudgetPriority.VeryVeryLow;
                        }
                        if (totalPop * 10 < this.GetEquilibriumPopulation()) {
                            return PlanetaryBudgetPriority.PrettyLow;
                        }
                    }
                    return PlanetaryBudgetPriority.Normal;
                }
            case PlanetaryBudgetCategory.BuildingConstruction: {
                    if (this.Owner.State.IsObscuraInvadedRace == true) {
                        return PlanetaryBudgetPriority.None;
                    }
                    if (this.Owner.State.GetMayBuildMoreArmadas() == true) {
                        if (this.DefenseArmadas.Count <= 0 && this.Owner.State.IsSpacefaring == true) {
                            return PlanetaryBudgetPriority.VeryVeryLow;
                        }
                    }
                    bool foundIt = false;
                    BuildingPriority highestPriority = BuildingPriority.None;
                    // Every building type valid for this node is scanned for the highest priority,
                    // and the comparison relies on the order of the BuildingPriority enum.
                    for (NodeBuildingType building = NodeBuildingType.SolarShield; building < NodeBuildingType.Length; ++building) {
                        if (building.GetData().GetIsValidFor(this, true, false, false) == false) {
                            continue;
                        }
                        foundIt = true;
                        if (highestPriority < building.GetData().Priority) {
                            highestPriority = building.GetData().Priority;
                        }
                    }
                    if (foundIt == false) {
                        return PlanetaryBudgetPriority.None;
                    }
                    // A valid building of Bonus priority or above, or a non-spacefaring owner,
                    // makes construction High.
                    if (highestPriority >= BuildingPriority.Bonus) {
                        return PlanetaryBudgetPriority.High;
                    }
                    if (this.Owner.State.IsSpacefaring == false) {
                        return PlanetaryBudgetPriority.High;
                    }
                    return PlanetaryBudgetPriority.Normal;
                }
        }
        // A category without its own case gets a Normal priority.
        return PlanetaryBudgetPriority.Normal;
    }

    /// <summary>
    /// The node counts as invincible while at least one Boarine isolation shield stands on it.
    /// </summary>
    public bool GetIsInvincible() {
        return this.Buildings[NodeBuildingType.BoarineIsolationShield] > 0;
    }
}
