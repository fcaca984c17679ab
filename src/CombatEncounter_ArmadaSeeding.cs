/*
 * Seeds armadas into a combat encounter. SeedArmada picks which ship groups a side may use and
 * creates either invisible uninvolved spawners or weighted-random flagships near a seed point. It
 * then fills those ships with squadrons drawn from a second weighted bag, and deploys them when
 * the seeding happens mid-combat. Draws come from World.Instance.CombatRandom, which SeedArmada
 * reseeds from the armada's seed outside initial setup, while per-side counters and non-local boss
 * and Obscura disc flags carry limits across calls. The surrounding helpers test spawn spacing,
 * fill a goodie bag of seedable constellation pieces, add squadrons to a centerpiece, summarize
 * non-player flock positions, count sides and armadas, and map sides to allegiance rule groups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CombatEncounter
{
    #region SeedingLocationGet
    /// <summary>
    /// Returns true when seedPoint sits too close to ShipToKeepDistanceFrom and the caller must
    /// move it, and false when the point may stand. Each threshold applies only if it is positive:
    /// a player-only minimum, a hostile-to-player minimum, a minimum for every seeded ship, and the
    /// caller's IncludeBasicRangeCheckOfThis. Each threshold is also passed to the fast approximate
    /// distance call as its third argument. Example: with
    /// AllOtherShipsMustStartAtLeastThisFarFromHere at 1000 and an approximate distance of 800, the
    /// result is true.
    /// </summary>
    private bool Helper_AdjustSeedingLocationForRequiredDistanceFrom(bool hasSeededAlready, Vector2 seedPoint, Ship ShipToKeepDistanceFrom, int IncludeBasicRangeCheckOfThis, Ship ShipBeingSeeded)
    {
        // A ship that is already placed needs no further adjustment, so nothing below can ask to
        // move it.
        if (hasSeededAlready) return false;
        // A ship never keeps distance from itself.
        if (ShipToKeepDistanceFrom == ShipBeingSeeded) return false;
        // Ships that never render, or that are completely hidden and disabled, impose no spacing.
        if (ShipToKeepDistanceFrom.Design.TypeData.NeverRenders || ShipToKeepDistanceFrom.IsCompletelyHiddenAndDisabled) return false;
        // The two rules below are checked only when the ship being placed is the player's own
        // ship.
        if (ShipBeingSeeded == PlayerShip)
        {
            if (ShipToKeepDistanceFrom.Design.TypeData.AllPlayersMustStartAtLeastThisFarFromHere > 0)
            {
                if (Mat.ApproxDistanceBetweenPointsFast(seedPoint, ShipToKeepDistanceFrom.WorldLocation, ShipToKeepDistanceFrom.Design.TypeData.AllPlayersMustStartAtLeastThisFarFromHere) < ShipToKeepDistanceFrom.Design.TypeData.AllPlayersMustStartAtLeastThisFarFromHere)
                    return true;
            }
            // Applies only when the other ship's side is hostile toward the player; a friendly
            // side with the same setting imposes nothing.
            if (ShipToKeepDistanceFrom.Design.TypeData.EnemyPlayersMustStartAtLeastThisFarFromHere > 0 && ShipToKeepDistanceFrom.Side.GetIsHostileTowardsPlayer())
            {
                if (Mat.ApproxDistanceBetweenPointsFast(seedPoint, ShipToKeepDistanceFrom.WorldLocation, ShipToKeepDistanceFrom.Design.TypeData.EnemyPlayersMustStartAtLeastThisFarFromHere) < ShipToKeepDistanceFrom.Design.TypeData.EnemyPlayersMustStartAtLeastThisFarFromHere)
                    return true;
            }
        }
        // Applies to every ship being seeded, including the player's.
        if (ShipToKeepDistanceFrom.Design.TypeData.AllOtherShipsMustStartAtLeastThisFarFromHere > 0)
        {
            if (Mat.ApproxDistanceBetweenPointsFast(seedPoint, ShipToKeepDistanceFrom.WorldLocation, ShipToKeepDistanceFrom.Design.TypeData.AllOtherShipsMustStartAtLeastThisFarFromHere) < ShipToKeepDistanceFrom.Design.TypeData.AllOtherShipsMustStartAtLeastThisFarFromHere)
                return true;
        }
        // A caller-supplied spacing on top of the type data; zero or a negative value skips it.
        if (IncludeBasicRangeCheckOfThis > 0)
        {
            if (Mat.ApproxDistanceBetweenPointsFast(seedPoint, ShipToKeepDistanceFrom.WorldLocation, IncludeBasicRangeCheckOfThis) < IncludeBasicRangeCheckOfThis)
                return true;
        }
        return false;
    }
    #endregion

    #region Helpers

    /// <summary>
    /// Counts the armadas in List whose parent node's owner race maps to Side through
    /// GetSideForRace. Armadas with no parent node have no owner to map and are never counted, and
    /// an empty list gives 0.
    /// </summary>
    private int Helper_GetNumberOfArmadasInListFromSide(List<Armada> List, CombatSide Side)
    {
        int result = 0;
        for (int i = 0; i < List.Count; i++)
        {
            Armada A = List[i];
            if (A.ParentNode == null)
                continue;
            CombatSide sideForRace = GetSideForRace(A.ParentNode.Owner.Type);
            if (sideForRace == Side)
                result++;
        }
        return result;
    }
    #endregion
    /// <summary>
    /// Gives Centerpiece SquadronsToAdd full-strength squadrons built by its designing race. Each
    /// squadron is drawn with replacement from a weighted bag of ordinary deployable types that are
    /// allowed for the current year. usePirateStuff and useNormalStuff choose which ship groups
    /// enter the bag, and types of any other group are always left out. Each squadron takes the
    /// centerpiece's side after it is added.
    /// </summary>
    public static void AddSquadronsToCenterpiece(Ship Centerpiece, int SquadronsToAdd, PilotType Pilot, bool usePirateStuff, bool useNormalStuff)
    {
        // Obscura centerpieces get nothing, and nothing is added outside a running combat or in
        // combat practice.
        if (Centerpiece.Design.TypeData.ShipGroup == ShipGroup.Obscura || World.Instance.CurrentCombat == null
            || World.Instance.CurrentCombat.Scenario == ScenarioType.CombatPractice)
            return;

        // The year is derived from elapsed solar months and gates each type by its appearance
        // window below.
        float year = Configuration.GetYearsForSolarMonths(World.Instance.SolarMonths);

        ZenmevelRandomDrawBag<ShipType> seedingBag = new ZenmevelRandomDrawBag<ShipType>();
        // Walks every ship type from the first listed one up to the Length sentinel, keeping only
        // those that could serve as squadron members for the centerpiece's race.
        for (ShipType i = ShipType.SpyProbe_Acutian; i < ShipType.Length; i++)
        {
            if (i.GetData().MayBeCenterpiece)
                continue;
            if (i.GetData().IsNonDeployable)
                continue;
            if (!i.GetData().CanBeSpawnedViaUsualMeans)
                continue;
            if (i.GetData().MinYearCanAppear > year || i.GetData().MaxYearCanAppear < year) //for now having the whole range count as year
                continue;
            // The race must have a design for the type, because Squadron.Create is given that
            // race.
            if (Centerpiece.Design.CreatedByRace.GetData().State.GetDesignOrNull(i) == null)
                continue;
            if (i.GetData().RequiresRaceType != RaceType.None && i.GetData().RequiresRaceType != Centerpiece.Design.CreatedByRace)
                continue;
            if (i.GetData().CanOnlyBePlayerShip || i.GetData().CanNeverBeChosenForRandomSpawns)
                continue;

            switch (i.GetData().ShipGroup)
            {
                case ShipGroup.Pirate:
                    if (!usePirateStuff)
                        continue;
                    break;
                case ShipGroup.Normal:
                    if (!useNormalStuff)
                        continue;
                    break;
                default:
                    continue;
            }

            // Types below Large scale weigh 2 and the rest weigh 1, so small ships are drawn about
            // twice as often; with one small and one large type, the small one is drawn two times
            // in three.
            int weight = i.GetData().Scale < ShipScale.Large ? 2 : 1;

            seedingBag.AddItem(i, weight);
        }
        // If every type was filtered out, Interceptor is the fallback, so the draws below always
        // have something to pick.
        if (!seedingBag.GetHasItems())
            seedingBag.AddItem(ShipType.Interceptor, 1);
        for (int i = 0; i < SquadronsToAdd; i++)
        {
            // Draws with replacement, so the same type can fill several squadrons.
            ShipType shipType = seedingBag.PickRandomItemAndReplace(World.Instance.CombatRandom);
            Squadron S = Squadron.Create(shipType, Pilot, Centerpiece.Design.CreatedByRace);
            // Squadrons start full, at their maximum size.
            S.CurrentCount = S.GetMaximumShipsInSquadron();
            Centerpiece.AddSquadron(S);
            S.Side = Centerpiece.Side;
        }

    }
    /// <summary>
    /// Averages the lead-ship positions of every non-player flock, then takes the largest distance
    /// from that average to any of those lead ships as the radius. Flocks without a lead ship are
    /// ignored in both passes. Example: leads at (0,0) and (200,0) give an average of (100,0) and a
    /// radius of 100. With no qualifying flock, the outputs stay the zero point and 0.
    /// </summary>
    public void GetAverageLocationAndOverallRadiusOfNonPlayerShips(out int param_RadiusFromAverage, out Vector2 param_AverageLocation)
    {
        int radiusFromAverage = 0;
        Vector2 averageLocation = ZenmevelPoint.ZeroZeroPoint.ToVector2();
        int count = 0;
        // The first pass only sums positions, because the average must be complete before
        // distances can be measured from it.
        DoForFlocks(delegate(Flock flock)
        {
            if (flock.Side.SideType == CombatSideType.Player)
                return;

            Ship firstShip = flock.GetLeadShip();
            if (firstShip == null)
                return;

            averageLocation += firstShip.WorldLocation;

            count++;
        });

        // Guards the division; with a count of 0, both the division and the second pass are
        // skipped.
        if (count > 0)
        {
            averageLocation.x /= count;
            averageLocation.y /= count;

            DoForFlocks(delegate(Flock flock)
            {
                if (flock.Side.SideType == CombatSideType.Player)
                    return;

                Ship firstShip = flock.GetLeadShip();
                if (firstShip == null)
                    return;

                // The distance comes back as an int, so the radius is in whole units.
                int distance = firstShip.WorldLocation.GetDistanceTo(averageLocation, false);
                if (radiusFromAverage < distance)
                    radiusFromAverage = distance;
            });
        }

        param_RadiusFromAverage = radiusFromAverage;
        param_AverageLocation = averageLocation;
    }

    #region Helpers
    /// <summary>
    /// Counts the sides, as enumerated by DoForSides, for which GetIsHostileTowards reports
    /// hostility toward Side.
    /// </summary>
    private int Helper_GetNumberOfSidesHostileTo(CombatSide Side)
    {
        int result = 0;
        DoForSides(delegate(CombatSide other)
        {
            if (other.GetIsHostileTowards(Side))
            {
                result++;
            }
        });
        return result;
    }
    #endregion

    #region Helper_PopulateGoodieBag
    /// <summary>
    /// Clears constellationPieceBag and refills it, at weight 1 each, with the type of every entry
    /// in list that passes all seeding rules for this encounter. The rules cover the allowed count
    /// in constellationPieces, location, first AI race, scenario allow and forbid lists, the
    /// contract parent node's population and stockpile, radial scanner eligibility, and whether the
    /// type's expansion is enabled. A type that fails any rule is simply not added, so the bag can
    /// end up empty.
    /// </summary>
    private static void Helper_PopulateGoodieBag(CombatEncounter result, RaceType firstAIRace, List<ShipType> constellationPieces, ZenmevelRandomDrawBag<ShipType> constellationPieceBag, List<ShipTypeData> list)
    {
        constellationPieceBag.Clear();

        for (int i = 0; i < list.Count; i++)
        {
            ShipTypeData goodieType = list[i];
            // A type is skipped once its count has reached the allowed amount.
            if (goodieType.AllowedSeedingAmount > 0 && Helper_GetNumberAlreadyIn(goodieType.Type, constellationPieces) >= goodieType.AllowedSeedingAmount)
                continue;

            // An empty allow list means no restriction, while a non-empty list must contain the
            // value; the same pattern holds for races and scenarios below.
            if (goodieType.AllowedSeedingLocations.Count > 0 && !goodieType.AllowedSeedingLocations.Contains(result.Location))
                continue;

            if (goodieType.AllowedSeedingRaces.Count > 0 && !goodieType.AllowedSeedingRaces.Contains(firstAIRace))
                continue;

            // Civilian goodies are never seeded for a race that is Obscura-invaded or
            // betrayal-controlled.
            if (goodieType.IsCivilianGoodie && (firstAIRace.GetData().State.IsObscuraInvadedRace || firstAIRace.GetData().State.IsBetrayalControlledRace))
                continue;

            if (goodieType.CanNeverBeSeededForObscura && firstAIRace.GetData().State.IsObscuraInvadedRace)
                continue;

            // Some scenarios restrict civilian goodies to types that list that scenario
            // explicitly, even when the type's own allowed list is empty.
            if (goodieType.IsCivilianGoodie && result.Scenario.GetData().CanOnlySeedCivilianGoodiesRelatedToThisScenarioType &&
                !goodieType.AllowedSeedingScenarios.Contains(result.Scenario))
                continue;

            if (goodieType.AllowedSeedingScenarios.Count > 0 && !goodieType.AllowedSeedingScenarios.Contains(result.Scenario))
                continue;

            // A forbidden scenario excludes the type even after it has passed the allowed checks.
            if (goodieType.ForbiddenSeedingScenarios.Count > 0 && goodieType.ForbiddenSeedingScenarios.Contains(result.Scenario))
                continue;

            // Requires the contract's parent node to hold at least the stated quantity of the
            // given profession; for example, a requirement of 5 against a population of 3 skips
            // the type. This check and the stockpile check read RelatedContract.ParentNode only
            // when a requirement type is set.
            if (goodieType.AllowedSeedingPopulationRequirement_Type != ProfessionType.None && result.RelatedContract.ParentNode.Population[goodieType.AllowedSeedingPopulationRequirement_Type] < goodieType.AllowedSeedingPopulationRequirement_Quantity)
                continue;

            if (goodieType.AllowedSeedingStockpileRequirement_Type != StockpileItemType.None && result.RelatedContract.ParentNode.Stockpile[goodieType.AllowedSeedingStockpileRequirement_Type] < goodieType.AllowedSeedingStockpileRequirement_Quantity)
                continue;

            // A radial scanner is offered only while at least one race is eligible for its pirate
            // spawn.
            if (goodieType.Type == ShipType.RadialScanner && result.GetRacesEligibleForRadialScannerPirateSpawn().Count <= 0)
                continue;

            if (!World.Instance.GetIsExpansionEnabled(goodieType.RelatedExpansion))
                continue;

            constellationPieceBag.AddItem(goodieType.Type, 1);
        }
    }
    /// <summary>
    /// Counts with a linear scan how many entries in constellationPieces equal shipType; an empty
    /// list gives 0.
    /// </summary>
    private static int Helper_GetNumberAlreadyIn(ShipType shipType, List<ShipType> constellationPieces)
    {
        int count = 0;
        for (int i = 0; i < constellationPieces.Count; i++)
            if (constellationPieces[i] == shipType)
                count++;
        return count;
    }
    #endregion

    #region SeedArmada

    /// <summary>
    /// Turns elapsed game seconds into whole hours, clamped to 0 through 4 so the result can index
    /// a five-slot array. Example: 9000 seconds gives 9000 / 3600 = 2 under integer division, while
    /// 20000 seconds gives 5, which is clamped to 4.
    /// </summary>
    private static int GetHourBasedArrayIndex()
    {
        int hourIndex = World.Instance.GetGameSecond() / (60 * 60);
        if (hourIndex < 0)
            hourIndex = 0;
        if (hourIndex > 4)
            hourIndex = 4;
        return hourIndex;
    }

    /// <summary>
    /// Seeds one armada's ships for armadaSide around ArmadaSeedPoint. With no armada, it only
    /// adjusts the side's race and picks ship groups, because ships are created only when an armada
    /// is given. The armada becomes either invisible uninvolved spawners or a set of flagships
    /// drawn from a weighted bag, and qualifying ships then get squadrons. Flagship counts are
    /// tracked per side in WorkingFlagshipsHasSeededForSide_PRE and
    /// WorkingFlagshipsHasSeededForSide_ACTUAL.
    /// </summary>
    public void SeedArmada(ZenmevelPoint ArmadaSeedPoint, Armada armadaOrNull, CombatSide armadaSide, RaceType armadaRace, PilotType armadaPilot, bool IsInitialSetupSeed)
    {
        // A null side leaves nowhere to put ships, so nothing happens.
        if (armadaSide == null)
            return;

        // With no armada, a side that still lacks a race inherits the contract's client race.
        if (armadaOrNull == null && RelatedContract != null && armadaSide.Race == RaceType.None)
            armadaSide.Race = RelatedContract.ClientRace;

        // During the opening turns, seeding for a side stops once 12 flagships are counted, or
        // once the quest's per-side maximum is reached.
        if (CurrentTurn <= 1)
        {
            if (armadaSide.WorkingFlagshipsHasSeededForSide_PRE >= 12)
                return;

            if (RelatedContract != null && RelatedContract.RelatedQuest != null && armadaSide.WorkingFlagshipsHasSeededForSide_PRE >= RelatedContract.RelatedQuest.Type.GetData().MaxFlagshipsPerSide)
                return;
        }

        if (armadaOrNull != null)
        {
            // Counts this armada's flagships against the side before any are created; later calls
            // read this pre-count in the opening-turn checks above.
            armadaSide.WorkingFlagshipsHasSeededForSide_PRE += armadaOrNull.GetFlagshipsToSeed(RelatedContract.TypeData.Type);

            // On the opening turns, for a race not invaded by Obscura, the pre-count is raised to
            // the quest maximum, so the quest-maximum check above refuses further early seeding
            // for this side. Example: with a maximum of 3 and one armada counted as 1, the counter
            // becomes 3.
            if (CurrentTurn <= 1 && !armadaSide.Race.GetData().State.IsObscuraInvadedRace)
            {
                if (RelatedContract != null && RelatedContract.RelatedQuest != null && RelatedContract.RelatedQuest.Type.GetData().MaxFlagshipsPerSide > armadaSide.WorkingFlagshipsHasSeededForSide_PRE)
                    armadaSide.WorkingFlagshipsHasSeededForSide_PRE = RelatedContract.RelatedQuest.Type.GetData().MaxFlagshipsPerSide;
            }

            // Outside initial setup, the shared combat random is reseeded from the armada's seed,
            // so every draw below follows from that seed.
            if (!IsInitialSetupSeed)
                World.Instance.CombatRandom.ReinitializeWithSeed(armadaOrNull.RandomSeed);
        }

        // Exactly one group set is chosen, checked in priority order: Obscura race or flag, then
        // the pirate-and-normal flag, then the pirate flag, then the armada's own type. With no
        // armada and no flag, both pirate and normal ships are allowed.
        bool useNormalShips, usePirateShips, useObscuraShips;
        if (armadaRace.GetData().State.IsObscuraInvadedRace || armadaSide.ScenarioFlags[SideScenarioFlag.UsesObscuraShips])
        {
            useNormalShips = false;
            usePirateShips = false;
            useObscuraShips = true;
        }
        else
        if (armadaSide.ScenarioFlags[SideScenarioFlag.UsesPirateAndNormalShips])
        {
            useNormalShips = true;
            usePirateShips = true;
            useObscuraShips = false;
        }
        else
        if (armadaSide.ScenarioFlags[SideScenarioFlag.UsesPirateShips])
        {
            useNormalShips = false;
            usePirateShips = true;
            useObscuraShips = false;
        }
        else
        {
            if (armadaOrNull == null)
            {
                useNormalShips = true;
                usePirateShips = true;
                useObscuraShips = false;
            }
            else
            {
                // Pirate and AFA armadas use pirate ships; any other armada type falls through to
                // normal ships.
                switch (armadaOrNull.GetArmadaType())
                {
                    case ArmadaType.Pirate:
                    case ArmadaType.AFA:
                        useNormalShips = false;
                        usePirateShips = true;
                        useObscuraShips = false;
                        break;

                    default:
                    case ArmadaType.Normal:
                        useNormalShips = true;
                        usePirateShips = false;
                        useObscuraShips = false;
                        break;
                }
            }
        }

        // Every ship created below, spawner or flagship, is collected here for the squadron pass
        // at the end.
        List<Ship> cachedFlagshipsSeeded = new List<Ship>();

        if (armadaOrNull != null)
        {
            // For sides that use uninvolved spawners, initial setup places invisible spots instead
            // of flagships.
            if (IsInitialSetupSeed && armadaSide.GetUsesUninvolvedSpawnersInsteadOfFlagships())
            {
                int turnSpawnCoefficient;
                // More game time means more spawners: under 30 minutes the coefficient is 1, under
                // 75 minutes 2, under 135 minutes 3, under 240 minutes 4, and 5 after that.
                if (World.Instance.GetGameSecond() < 30 * 60)
                    turnSpawnCoefficient = 1;
                else if (World.Instance.GetGameSecond() < 75 * 60)
                    turnSpawnCoefficient = 2;
                else if (World.Instance.GetGameSecond() < 135 * 60)
                    turnSpawnCoefficient = 3;
                else if (World.Instance.GetGameSecond() < 240 * 60)
                    turnSpawnCoefficient = 4;
                else
                    turnSpawnCoefficient = 5;

                int passesEachDoing;
                // The number of passes is the coefficient plus one, with a floor of 3. Example:
                // 100 minutes gives coefficient 3 and 4 spawners, while 10 minutes gives
                // coefficient 1 and 3 spawners.
                if (turnSpawnCoefficient > 1)
                    passesEachDoing = turnSpawnCoefficient + 1;
                else
                    passesEachDoing = 3;

                for (int i = 0; i < passesEachDoing; i++)
                {
                    ZenmevelPoint seedPoint = ZenmevelPoint.ZeroZeroPoint;
                    //find a free spot
                    int maxTriesToFindASpot = 50;
                    // Tries up to 50 random points 2200 to 2600 units from the seed point and
                    // accepts the first one that does not fall within any existing ship's
                    // positioning radius plus the invisible spot's own. If all 50 points conflict,
                    // the last one tried is used anyway.
                    while (maxTriesToFindASpot > 0)
                    {
                        maxTriesToFindASpot--;

                        seedPoint = ArmadaSeedPoint.GetRandomPointWithinDistance(World.Instance.CombatRandom, 2200, 2600);
                        bool foundConflict = false;
                        DoForShips(delegate (Ship ship)
                        {
                            if (foundConflict)
                                return;

                            if (ship.WorldLocation.GetDistanceTo(seedPoint, false) > ship.Design.TypeData.CollisionRadiusPositioning + ShipType.InvisibleSpot.GetData().CollisionRadiusPositioning)
                                return;

                            foundConflict = true;
                        });
                        if (!foundConflict)
                            break;//found one
                    }

                    // Each spawner gets its own new flock and keeps the armada reference.
                    Ship S = Ship.CreateNewOnServerOnly(armadaSide.GetNewFlock(), ShipType.InvisibleSpot, PilotType.None, armadaOrNull);
                    cachedFlagshipsSeeded.Add(S);
                    S.SetWorldLocation(seedPoint.ToVector2());

                    // Registers the spot as one of the side's spawners; it is also in
                    // cachedFlagshipsSeeded, so the squadron pass below covers it too.
                    armadaSide.AddUninvolvedSpawner(S);
                }
            }
            else
            {
                // The armada may name a special centerpiece type, which is used for the first
                // flagship only.
                ShipType centerpieceType = armadaOrNull.SpecialCenterpieceType;
                int minShipScale = 1;
                // Assassin-fleet contracts enforce a minimum scale that grows with time: 3, then 4
                // after 180 minutes, then 5 after 300 minutes.
                if (RelatedContract.TypeData.Type == ContractType.DefendYourselfFromAssassinFleet)
                {
                    if (minShipScale < 3)
                        minShipScale = 3;

                    if (World.Instance.GetGameSecond() > 180 * 60 && minShipScale < 4)
                        minShipScale = 4;


                    if (World.Instance.GetGameSecond() > 300 * 60 && minShipScale < 5)
                        minShipScale = 5;
                }

                if (minShipScale > 5)
                    minShipScale = 5;

                // Power is raised to at least ten times the minimum scale. Example: scale 3 needs
                // 30, so a base of 25 receives 5 more.
                if (armadaOrNull.BasePowerLevel < minShipScale * 10)
                {
                    armadaOrNull.AddPower((minShipScale * 10) - armadaOrNull.BasePowerLevel);
                }

                // Builds the candidate flagship types. An invisible-spot centerpiece keeps only
                // invisible spots, the assassin scenario uses one fixed type, and otherwise the
                // bag holds every flagship type allowed for the race, year, scenario and chosen
                // ship groups.
                ZenmevelRandomDrawBag<ShipType> seedingPirateBag = new ZenmevelRandomDrawBag<ShipType>();
                if (centerpieceType == ShipType.InvisibleSpot)
                    seedingPirateBag.AddItem(ShipType.InvisibleSpot, 1);
                else
                {
                    if (Scenario == ScenarioType.AttackedByAssassins)
                        seedingPirateBag.AddItem(ShipType.FlagshipBountyHunterColossus, 1);//go directly to "The Man" for this one
                    else
                    {
                        float year = Configuration.GetYearsForSolarMonths(World.Instance.SolarMonths);

                        for (ShipType i = ShipType.SpyProbe_Acutian; i < ShipType.Length; i++)
                        {
                            if (!i.GetData().IsFlagshipType)
                                continue;
                            if (i.GetData().NeverSeedsRandomly)
                                continue;
                            if (armadaRace.GetData().State.GetDesignOrNull(i) == null)
                                continue;
                            if (i.GetData().RequiresRaceType != RaceType.None && i.GetData().RequiresRaceType != armadaRace)
                                continue;
                            if (i.GetData().RequiresRaceType != RaceType.None && !Scenario.GetData().AllowsRacialSpecialFlagships)
                                continue;
                            if (i.GetData().CanOnlyBePlayerShip || i.GetData().CanNeverBeChosenForRandomSpawns)
                                continue;
                            if (i.GetData().MinYearCanAppear > year || i.GetData().MaxYearCanAppear < year) //for now having the whole range count as year
                                continue;
                            // A boss or Obscura disc that was already seeded keeps that type out
                            // of the bag; these flags are not locals, so they outlast this call.
                            if (hasAlreadySeededBoss && i.GetData().Scale == ShipScale.Boss)
                                continue;
                            if (hasAlreadySeededObscuraDisc && i == ShipType.ObscuraDisc)
                                continue;
                            switch (i.GetData().IsCenterpieceForShipGroup)
                            {
                                case ShipGroup.Pirate:
                                    if (!usePirateShips)
                                        continue;
                                    break;
                                case ShipGroup.Normal:
                                    if (!useNormalShips)
                                        continue;
                                    break;
                                case ShipGroup.Obscura:
                                    if (!useObscuraShips)
                                        continue;
                                    break;
                                default:
                                    continue;
                            }

                            // Race-specific flagships weigh 3 against 1 for general ones, so with
                            // one of each, the racial type is drawn three times in four.
                            seedingPirateBag.AddItem(i, i.GetData().RequiresRaceType != RaceType.None ? 3 : 1);
                        }
                    }
                }

                // FlagshipModelX is the fallback when no type qualified.
                if (!seedingPirateBag.GetHasItems())
                    seedingPirateBag.AddItem(ShipType.FlagshipModelX, 1);

                // The flagship count comes from the armada, capped by what the quest maximum still
                // allows after the flagships actually seeded for this side. Example: a maximum of
                // 4, with 3 already seeded and 2 wanted, gives 1.
                int totalPirateFlagships = armadaOrNull.GetFlagshipsToSeed(RelatedContract.TypeData.Type);
                if (RelatedContract != null && RelatedContract.RelatedQuest != null && RelatedContract.RelatedQuest.Type.GetData().MaxFlagshipsPerSide > 0)
                {
                    int overrideMaxFlagshipPerSide = RelatedContract.RelatedQuest.Type.GetData().MaxFlagshipsPerSide;
                    overrideMaxFlagshipPerSide -= armadaSide.WorkingFlagshipsHasSeededForSide_ACTUAL;
                    if (totalPirateFlagships > overrideMaxFlagshipPerSide)
                        totalPirateFlagships = overrideMaxFlagshipPerSide;
                }

                if (Scenario == ScenarioType.DuelingBurlustWarlord)
                    totalPirateFlagships = 1;//always 1 on each side in this one

                // The actual counter grows by the capped number before the ships are created, and
                // the cap above reads it on the next call.
                armadaSide.WorkingFlagshipsHasSeededForSide_ACTUAL += totalPirateFlagships;

                for (int i = 0; i < totalPirateFlagships; i++)
                {
                    ShipType type = ShipType.None;
                    // The first flagship uses the centerpiece type; later ones, or a first whose
                    // centerpiece is None, draw from the bag.
                    if (i == 0)
                        type = centerpieceType;
                    //randomly pick a type if not a boss/center piece
                    int maxAttempt = 400;
                    // Allows up to 400 draws. A boss or disc drawn after one was seeded is removed
                    // from the bag and redrawn, and FlagshipModelX refills an emptied bag so
                    // drawing can continue.
                    while (type == ShipType.None && seedingPirateBag.GetHasItems() && maxAttempt-- > 0)
                    {
                        type = seedingPirateBag.PickRandomItemAndReplace(World.Instance.CombatRandom);
                        if (hasAlreadySeededBoss && type.GetData().Scale == ShipScale.Boss)
                        {//don't allow multiple bosses, that is no fun to fight
                            seedingPirateBag.RemoveAnyItemsMatching(type);
                            type = ShipType.None;
                        }
                        if (hasAlreadySeededObscuraDisc && type == ShipType.ObscuraDisc)
                        {//don't allow multiple disc, that is no fun to fight
                            seedingPirateBag.RemoveAnyItemsMatching(type);
                            type = ShipType.None;
                        }
                        if (!seedingPirateBag.GetHasItems())
                            seedingPirateBag.AddItem(ShipType.FlagshipModelX, 1);
                    }

                    Ship S = Ship.CreateNewOnServerOnly(armadaSide.GetNewFlock(), type, armadaPilot, armadaOrNull);
                    cachedFlagshipsSeeded.Add(S);
                    // Flagships start 100 to 200 units from the seed point and may be moved below
                    // for constellation patrol.
                    S.SetWorldLocation(ArmadaSeedPoint.GetRandomPointWithinDistance(World.Instance.CombatRandom, 100, 200).ToVector2());
                    // Setting the flags here makes later iterations and later calls skip further
                    // bosses and discs.
                    if (S.Design.TypeData.Scale == ShipScale.Boss)
                        hasAlreadySeededBoss = true;
                    if (S.Design.TypeData.Type == ShipType.ObscuraDisc)
                        hasAlreadySeededObscuraDisc = true;

                    // Ships that are not outposts and not locked to a behavior default to
                    // attacking, unless their type names a starting behavior; the others keep
                    // their existing behavior.
                    if (!S.Design.TypeData.IsOutpostCategory && S.Design.TypeData.LockedToBehavior == FlockBehaviorType.None)
                    {
                        S.Flock.Behavior = FlockBehaviorType.Attacker;
                        if (S.Design.TypeData.StartingBehavior != FlockBehaviorType.None)
                            S.Flock.Behavior = S.Design.TypeData.StartingBehavior;
                    }


                    // Sides friendly to the constellation side send each flagship to a randomly
                    // chosen constellation with no assigned flagship yet, place it 500 to 1000
                    // units from that constellation's central point, and set it to patrol.
                    if (Constellations.Count > 0)
                    {
                        if (armadaSide.GetIsFriendlyTowardsConstellationSide())
                        {
                            List<int> validConstellationIndexes = new List<int>();
                            for (int j = 0; j < Constellations.Count; j++)
                            {
                                if (Constellations[j].AssignedFlagshipIDs.Count > 0)
                                {
                                }
                                else
                                    validConstellationIndexes.Add(j);
                            }
                            if (validConstellationIndexes.Count > 0)
                            {
                                Constellation assignMe = Constellations[validConstellationIndexes[World.Instance.CombatRandom.Next(0, validConstellationIndexes.Count)]];
                                S.SwitchConstellationAssignmentTo(assignMe);
                                S.SetWorldLocation(assignMe.CentralPoint.GetRandomPointWithinDistance(World.Instance.CombatRandom, 500, 1000).ToVector2());
                                S.Flock.Behavior = FlockBehaviorType.PatrolConstellations;
                            }
                        }
                    }
                }
            }
        }
        // Squadrons are added only when ships were seeded, and never in the DuelingBurlustWarlord
        // scenario or for an Obscura-invaded race.
        if (cachedFlagshipsSeeded.Count > 0 && Scenario != ScenarioType.DuelingBurlustWarlord && !armadaRace.GetData().State.IsObscuraInvadedRace)
        {
            // Squadrons per flagship are 5 plus half the race's auto-resolve multiplier rounded
            // up, capped at 20. Example: a multiplier of 7 gives 5 + ceil(3.5) = 9.
            int squadronCount = 5 + Mathf.CeilToInt(armadaRace.GetData().State.GetShipAutoResolveMultiplier(useNormalShips ? ShipGroup.Normal : ShipGroup.Pirate) / 2f);
            if (squadronCount > 20)
                squadronCount = 20;

            float year = Configuration.GetYearsForSolarMonths(World.Instance.SolarMonths);

            //populate the bag for the squadrons
            ZenmevelRandomDrawBag<ShipType> seedingBag = new ZenmevelRandomDrawBag<ShipType>();
            // Uses the same filters as the squadron bag in AddSquadronsToCenterpiece, but for the
            // armada race, and it also admits Obscura types when useObscuraShips is set.
            for (ShipType i = ShipType.SpyProbe_Acutian; i < ShipType.Length; i++)
            {
                if (i.GetData().MayBeCenterpiece)
                    continue;
                if (i.GetData().IsNonDeployable)
                    continue;
                if (armadaRace.GetData().State.GetDesignOrNull(i) == null)
                    continue;
                if (i.GetData().RequiresRaceType != RaceType.None && i.GetData().RequiresRaceType != armadaRace)
                    continue;
                if (i.GetData().CanOnlyBePlayerShip || i.GetData().CanNeverBeChosenForRandomSpawns)
                    continue;
                if (!i.GetData().CanBeSpawnedViaUsualMeans)
                    continue;
                if (i.GetData().MinYearCanAppear > year || i.GetData().MaxYearCanAppear < year) //for now having the whole range count as year
                    continue;

                switch (i.GetData().ShipGroup)
                {
                    case ShipGroup.Pirate:
                        if (!usePirateShips)
                            continue;
                        break;
                    case ShipGroup.Normal:
                        if (!useNormalShips)
                            continue;
                        break;
                    case ShipGroup.Obscura:
                        if (!useObscuraShips)
                            continue;
                        break;
                    default:
                        continue;
                }

                int weight = i.GetData().Scale < ShipScale.Large ? 2 : 1;

                seedingBag.AddItem(i, weight);
            }
            if (!seedingBag.GetHasItems())
                seedingBag.AddItem(ShipType.Interceptor, 1);

            // Combat practice gets no squadrons, and Obscura-group ships are skipped inside the
            // loop.
            if (Scenario != ScenarioType.CombatPractice)
            {
                for (int flagIndex = 0; flagIndex < cachedFlagshipsSeeded.Count; flagIndex++)
                {
                    Ship flagship = cachedFlagshipsSeeded[flagIndex];
                    if (flagship.Design.TypeData.ShipGroup == ShipGroup.Obscura)
                        continue;

                    for (int i = 0; i < squadronCount; i++)
                    {
                        ShipType shipType = seedingBag.PickRandomItemAndReplace(World.Instance.CombatRandom);
                        Squadron S = Squadron.Create(shipType, armadaPilot, armadaRace);
                        S.CurrentCount = S.GetMaximumShipsInSquadron();
                        flagship.AddSquadron(S);
                        S.Side = flagship.Side;
                    }
                }
            }

            // Ships seeded mid-combat deploy their squadrons at once, while initial setup leaves
            // them aboard.
            if (!IsInitialSetupSeed)
            {
                for (int i = 0; i < cachedFlagshipsSeeded.Count; i++)
                {
                    Ship flagship = cachedFlagshipsSeeded[i];
                    flagship.DeploySquadrons();
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Tells whether Side belongs to an allegiance rule group. Sides are indexed with the player at
    /// 0, the first AI side at 1 and the second at 2. Groups that refer to an AI side return false
    /// when that many sides do not exist, and unknown groups also return false.
    /// </summary>
    public bool Helper_GetIsSidePartOf(CombatSide Side, AllegianceRuleGroup Group)
    {
        switch (Group)
        {
            case AllegianceRuleGroup.PLAYER_SIDE:
                return Side.SideType == CombatSideType.Player;
            case AllegianceRuleGroup.FIRST_AI_SIDE:
                // When the contract's parent node is player-owned and the contract type asks for
                // it, the player side stands in for the first AI side.
                if (RelatedContract.ParentNode.GetIsPlayerOwned(true) && RelatedContract.TypeData.TreatPlayerSideAsFirstAISideForAllegianceRulesIfParentNodeIsPlayerOwned)
                    return Side.SideType == CombatSideType.Player;
                else
                    return Side.GetSideIndex() == 1;
            case AllegianceRuleGroup.SECOND_AI_SIDE:
                return Side.GetSideIndex() == 2;
            // Membership here means being friendly toward Sides[1], as reported by
            // GetIsFriendlyTowards.
            case AllegianceRuleGroup.FIRST_AI_SIDE_AND_ALLIES:
                if (Sides.Count <= 1)
                    return false;
                CombatSide firstAISide = Sides[1];
                return Side.GetIsFriendlyTowards(firstAISide);
            case AllegianceRuleGroup.SECOND_AI_SIDE_AND_ALLIES:
                if (Sides.Count <= 2)
                    return false;
                CombatSide secondAISide = Sides[2];
                return Side.GetIsFriendlyTowards(secondAISide);
            // Matches non-player sides with an index above 1, that is, the second AI side onward.
            case AllegianceRuleGroup.AI_SIDES_BEYOND_THE_FIRST:
                if (Side.SideType == CombatSideType.Player)
                    return false;
                return Side.GetSideIndex() > 1;
            case AllegianceRuleGroup.ENEMIES_OF_FIRST_AI_SIDE:
                if (Sides.Count <= 1)
                    return false;
                CombatSide firstAISideEnemies = Sides[1];
                return Side.GetIsHostileTowards(firstAISideEnemies);
            case AllegianceRuleGroup.ALL_AI_SIDES:
                return Side.SideType != CombatSideType.Player;
            default:
                return false;
        }
    }

    /// <summary>
    /// The player's side is the first entry in Sides; the result is null when there are no sides.
    /// </summary>
    public CombatSide GetPlayerSide()
    {
        if (Sides.Count <= 0)
            return null;
        return Sides[0];
    }

    /// <summary>
    /// The spawn radius is 7200 units, halved to 3600 for SmuggleInResistanceFighters.
    /// </summary>
    private int GetEffectiveCombatShipSpawnRadius()
    {
        int effectiveRadius = 7200;
        switch (Scenario)
        {
            case ScenarioType.SmuggleInResistanceFighters:
                effectiveRadius /= 2;
                break;
        }
        return effectiveRadius;
    }

    /// <summary>
    /// Counts flagship-type ships in the encounter whose armada is A. Ships that are not flagship
    /// types are never counted, and a null A matches flagships for which GetArmadaIfAny returns
    /// null.
    /// </summary>
    public int GetCountOfFlagshipsRelatedToArmada(Armada A)
    {
        int count = 0;
        DoForShips(delegate(Ship S)
        {
            if (!S.Design.TypeData.IsFlagshipType)
                return;
            if (S.GetArmadaIfAny() != A)//if the flagship isn't part of this armada at all, skip
                return;

            count++;
        });
        return count;
    }
}
