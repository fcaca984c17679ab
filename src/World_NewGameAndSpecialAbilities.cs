/*
 * Builds a fresh campaign world for the chosen map type and manages the player's pool of unlocked
 * flagship special abilities. GenerateNewGame runs one long ordered sequence: it creates race
 * states, generates the map, rolls planet resources and RCI values, seeds faction values and
 * racial governments, schedules spacefaring, rolls inherent attitudes, builds the player's home
 * fleet, applies mode-specific influence, pirates and contracts, takes history snapshots, hands
 * out starting techs and buildings, places the Ark and Mire, recalculates derived stats and, in
 * some modes, queues the opening battle. Most random draws come from
 * Configuration.PermanentRandom, so reordering steps changes which values each step receives. The
 * ability helpers all filter ShipSystemType values through GetUnlockableSpecialAbilitiesBag and
 * read or change the shared PlayerUnlockedSpecialAbilities list.
 */
using System;
using System.Collections.Generic;
using System.Linq;



/// <summary>
/// The game world, instanced as static 'Instance'.
/// </summary>
public partial class World
{
    #region NewGameStart
    /// <summary>
    /// Reads GameMode, PlayerRace, the difficulty settings and EnabledConducts, so these must be
    /// set before the call. Races and the other world lists are appended to, not cleared, so this
    /// expects a world that has not been generated yet.
    /// </summary>
    public void GenerateNewGame(MetaMapType MetaMapType)
    {
        // The offset is added to the existing SolarMonths rather than assigned. The year-limited
        // ability draws later in this method convert SolarMonths to years, so this offset also
        // changes which flagship abilities can be drawn at Betrayal start.
        if (this.GameMode == GameModeType.Betrayal_EXP1)
            this.SolarMonths += 200; //the game starts at 100 years, not 0 years.
        // Collects every non-player race so they can be added, in a stable order, to the
        // official-contact list after the player.
        List<RaceType> alienIntelligentRaces = new List<RaceType>();
        //first do the race setup
        for (RaceType race = RaceType.Acutian; race < RaceType.Length; race++)
        {
            // One RaceState is created and added to Races for each RaceType from Acutian up to
            // Length. Later steps index Races in parallel with this order.
            RaceState raceState = RaceState.Create(race.GetData());
            Races.Add(raceState);
            if (race != World.Instance.PlayerRace)
                alienIntelligentRaces.Add(race);
        }

        // Sorts alphabetically by display name, so the contact list below holds the player first
        // and then the other races in name order.
        alienIntelligentRaces.Sort(delegate(RaceType Left, RaceType Right) { return Left.GetData().Name.CompareTo(Right.GetData().Name); });

        // Every race, the player's included, starts out as officially contacted.
        World.Instance.RacesPlayerHasMadeOfficialContactWith.Add(World.Instance.PlayerRace);
        World.Instance.RacesPlayerHasMadeOfficialContactWith.AddRange(alienIntelligentRaces);

        MetaMapTypeData metaMapTypeData = MetaMapType.GetData();
        // The map gets its own MersenneTwister, seeded with one draw from PermanentRandom. The
        // layout therefore depends on how many permanent draws came before this point.
        metaMapTypeData.GenerateMap(new MersenneTwister(Configuration.PermanentRandom.Next(0, 1000000000)));

        //Setting up the resource frequency
        World.Instance.DoForPlanets(delegate(MetaMapNode node)
        {
            // For each planet and each raw resource, the monthly generation is 100 unless the
            // planet type lists a multiplier range for that resource. In that case it is ceil(100
            // * random float in the range). For example, bounds 0.5 to 1.5 with a draw of 0.734
            // give ceil(73.4) = 74.
            for (PlanetRawResourceType resource = PlanetRawResourceType.Cesium; resource < PlanetRawResourceType.Length; resource++)
            {
                bool resourceSet = false;
                // The loop does not stop at the first match. If a resource is listed twice, the
                // last matching entry's value stays.
                for (int i = 0; i < node.PlanetTypeData.ResourceFrequencyMultipliers.Count; i++)
                {
                    RefPair<PlanetRawResourceType, RefPair<float, float>> multiplierPair = node.PlanetTypeData.ResourceFrequencyMultipliers[i];
                    if (multiplierPair.LeftItem != resource)
                        continue;
                    resourceSet = true;
                    node.ResourceGenerationPerMonth[resource] = (int)Math.Ceiling(100 * Configuration.PermanentRandom.NextFloat(multiplierPair.RightItem.LeftItem, multiplierPair.RightItem.RightItem));
                }
                if (!resourceSet)
                {
                    node.ResourceGenerationPerMonth[resource] = 100;
                }
            }
        });

        for (int j = 0; j < World.Instance.AllPlanets.Count; j++)
        {
            MetaMapNode startNpcPlanet = World.Instance.AllPlanets[j];
            // Only major dockable nodes get starting RCI values. Each bar is set to a random
            // integer from -30 to 10.
            if (!startNpcPlanet.TypeData.IsMajorDockableNode)
                continue;
            for (RCIBarType RCIBarTypeIndex = RCIBarType.Economic; RCIBarTypeIndex < RCIBarType.Length; RCIBarTypeIndex++)
            {
                startNpcPlanet.SetRCIValue(RCIBarTypeIndex, Configuration.PermanentRandom.NextInclus(-30, 10), false);
            }
        }

        //Set up the initial values of the planets from their owning races
        for (int j = 0; j < World.Instance.AllPlanets.Count; j++)
        {
            MetaMapNode startPlanet = World.Instance.AllPlanets[j];
            //not a major node, so don't bother
            if (!startPlanet.TypeData.IsMajorDockableNode)
                continue;
            //no planet would mean a major node which doesn't have a planet at all. But still could be important in some way
            if (startPlanet.PlanetTypeData.Type == PlanetType.None)
                continue;

            // Runs after the RCI rolls above and only for major nodes that have an actual planet
            // type.
            startPlanet.SetInitialGameValuesFromOwningFaction();
        }

        World.Instance.DoForPlanets(delegate(MetaMapNode planet)
        {
            // Each planet runs the government or leadership setup that belongs to its owner race.
            // The Acutian branch runs a takeover step and then an industry quorum step, in that
            // order.
            if(planet.Owner.Type == RaceType.Thoraxian)
                planet.DoHiveQueenInstallationLogic();
            else if(planet.Owner.Type == RaceType.Peltian)
                planet.DoSpokespeltianInstallationLogic();
            else if(planet.Owner.Type == RaceType.Boarine)
                planet.DoBoarineRegentInstallationLogic();
            else if(planet.Owner.Type == RaceType.Burlust)
                planet.DoBurlustWarlordTrioInstallationLogic();
            else if(planet.Owner.Type == RaceType.Acutian)
            {
                planet.DoAcutianTakeoverLogic();
                planet.DoAcutianIndustryQuorum();
            }
        });
        // Race-wide political bodies are filled after the planet-level installs above. Skylaxian
        // and Andor then run their political-change check with 0.
        World.Instance.ElectNewSkylaxianSpeaker();
        World.Instance.RepopulateEvuckCouncilMembers();
        World.Instance.DoInitialAndorParliamentSetup();
        RaceType.Skylaxian.GetData().State.CheckForPoliticalChanges(0);
        RaceType.Andor.GetData().State.CheckForPoliticalChanges(0);



        // In Invasion mode, each race visited by DoForRacesMeeting(null, ...) becomes spacefaring
        // at once, and the staggered schedule below is skipped.
        if(World.Instance.GameMode == GameModeType.Invasion_EXP1)
        {
            Instance.DoForRacesMeeting(null, delegate(RaceState race)
            {
                race.DoGainedSpacefaringLogic(true, false, false);
            });
        }
        else
        {
            RaceState playerState = World.Instance.PlayerRace.GetData().State;
            playerState.DoGainedSpacefaringLogic(true, false, false);

            // Used only as the distance reference for ordering the other races. It may be null if
            // the player owns no planet.
            MetaMapNode playerHomeworld = playerState.GetMostCompatibleOwnedPlanet();

            List<RaceState> otherRaces = new List<RaceState>();
            for (int i = 0; i < Races.Count; i++)
            {
                RaceState race = Races[i];
                if (race.TypeData.Type == World.Instance.PlayerRace)
                    continue;
                otherRaces.Add(race);
            }
            // Orders the non-player races by the distance from their most compatible planet to the
            // player's homeworld, nearest first. A race with no planet counts as distance 1000, so
            // it sorts after any nearer race. If the player has no homeworld, every pair compares
            // equal and the order is whatever Sort leaves.
            otherRaces.Sort(delegate(RaceState Left, RaceState Right)
            {
                if (playerHomeworld == null)
                    return 0;

                MetaMapNode raceHome1 = Left.GetMostCompatibleOwnedPlanet();
                MetaMapNode raceHome2 = Right.GetMostCompatibleOwnedPlanet();
                int distance = raceHome1 == null ? 1000 : raceHome1.GetDistanceTo(playerHomeworld, false) ;
                int distance2 = raceHome2 == null ? 1000 : raceHome2.GetDistanceTo(playerHomeworld, false);
                return distance.CompareTo(distance2);
            });
            // Requires at least three non-player races, because the first element of otherRaces is
            // read and removed three times.
            if (GameMode == GameModeType.Betrayal_EXP1)
            {
                //if in betrayal mode, the three nearest races start out spacefaring
                for (int i = 0; i < 3; i++)
                {
                    otherRaces[0].DoGainedSpacefaringLogic(true, false, false);
                    otherRaces.RemoveAt(0);
                }
            }
            for (int i = 0; i < otherRaces.Count; i++)
            {
                RaceState race = otherRaces[i];
                RaceAction startSpacefaringAction = RaceAction.Create(race, RaceActionType.DevelopSpacefaringTechnology);
                // The position in the distance-sorted list sets the base delay, so nearer races
                // reach space sooner. Every position from 7 onward gets 291.
                switch (i)
                {
                    case 0: startSpacefaringAction.RemainingMonths = 2; break;
                    case 1: startSpacefaringAction.RemainingMonths = 45; break;
                    case 2: startSpacefaringAction.RemainingMonths = 78; break;
                    case 3: startSpacefaringAction.RemainingMonths = 93; break;
                    case 4: startSpacefaringAction.RemainingMonths = 162; break;
                    case 5: startSpacefaringAction.RemainingMonths = 174; break;
                    case 6: startSpacefaringAction.RemainingMonths = 264; break;
                    default: startSpacefaringAction.RemainingMonths = 291; break;
                }

                // Example for position 2: base 78, divisor 2 gives 39, and Betrayal doubles it to
                // 78. The floor of 2 is applied next, before the compatibility division, so a
                // compatibility above 1 can still bring the result below 2.
                startSpacefaringAction.RemainingMonths /= Instance.DifficultyStrategic.SpacefaringSpeedDivisor;

                if (Instance.GameMode == GameModeType.Betrayal_EXP1)
                    startSpacefaringAction.RemainingMonths *= 2;

                startSpacefaringAction.RemainingMonths = (int)Math.Round(startSpacefaringAction.RemainingMonths * 1.0f);
                if (startSpacefaringAction.RemainingMonths < 2)
                    startSpacefaringAction.RemainingMonths = 2;

                MetaMapNode raceHome = race.GetMostCompatibleOwnedPlanet();
                if (raceHome != null)
                {
                    float comp = race.GetQuarterCompatibilityFor(raceHome);
                    // The first two positions are only ever shortened, when compatibility is above
                    // 1. Later positions are also lengthened by low compatibility. For example, 78
                    // months with compatibility 1.3 gives round(60) = 60, and 78 with 0.5 gives
                    // 156.
                    if (i > 1 || comp > 1.0f) startSpacefaringAction.RemainingMonths = (int)Math.Round(startSpacefaringAction.RemainingMonths / comp);
                }

                // Every race in the list is given two actions: developing spacefaring technology
                // and then sending spy probes. The variable is reused for the second action.
                race.StartNewAction(startSpacefaringAction, BleatType.None);

                startSpacefaringAction = RaceAction.Create(race, RaceActionType.SendSpyProbesToSpacefaringPlanets);
                race.StartNewAction(startSpacefaringAction, BleatType.None);
            }
        }


        // Rolls each race's inherent likes and dislikes of the other races. Betrayal-controlled
        // races are skipped entirely and receive no attitude shifts here.
        for (int i = 0; i < Instance.Races.Count; i++)
        {
            RaceState race = Instance.Races[i];
            if (race.IsBetrayalControlledRace)
                continue;
            // The number of races to like comes from the race's own minimum and maximum settings.
            // If it exceeds the candidate count, every candidate is liked.
            int numToLike = Configuration.PermanentRandom.NextInclus(race.TypeData.MinimumRacesToLike, race.TypeData.MaximumRacesToLike);
            List<RaceType> raceTypes = new List<RaceType>();
            for (int j = 0; j < Instance.Races.Count; j++)
            {
                // Compares indices into Races, which excludes the race itself. Betrayal-controlled
                // and Obscura-invaded races are never candidates.
                if (i == j)
                    continue;
                if (Instance.Races[j].IsBetrayalControlledRace || Instance.Races[j].IsObscuraInvadedRace)
                    continue;
                raceTypes.Add(Instance.Races[j].TypeData.Type);
            }
            //three times
            Configuration.Randomize(raceTypes, Configuration.PermanentRandom);
            Configuration.Randomize(raceTypes, Configuration.PermanentRandom);
            Configuration.Randomize(raceTypes, Configuration.PermanentRandom);

            // Obscura-invaded races get hatred of 3000 toward every race type, including their
            // own. Every race type also gets hatred of 3000 toward them, so the feeling is mutual.
            if (race.IsObscuraInvadedRace)
            {
                race.InfluenceFactors[InfluenceFactorType.ObscuraHatred] = 3000;
                for (RaceType type = RaceType.Acutian; type < RaceType.Length; type++)
                {
                    race.AttitudeFactors[type][AttitudeFactorType.ObscuraHatred] = 3000;
                    type.GetData().State.AttitudeFactors[race.TypeData.Type][AttitudeFactorType.ObscuraHatred] = 3000;
                }
            }
            else
            {
                // After shuffling, the first numToLike candidates get a like shift and the rest
                // get a dislike shift. In Betrayal the like amount is scaled by a random 0.8 to 6
                // and the dislike amount by 1.2 to 3.
                for (int j = 0; j < numToLike && j < raceTypes.Count; j++)
                    race.ShiftAttitude(raceTypes[j], AttitudeFactorType.OriginalInherentLike,
                        Configuration.PermanentRandom.NextInclus(race.TypeData.MinimumStartingAttitudeTowardsLike, race.TypeData.MaximumStartingAttitudeTowardsLike) *
                        (GameMode != GameModeType.Betrayal_EXP1 ? 1 : Configuration.PermanentRandom.NextFloat(0.8f, 6)), false);
                for (int j = numToLike; j < raceTypes.Count; j++)
                    race.ShiftAttitude(raceTypes[j], AttitudeFactorType.OriginalInherentDislike,
                        Configuration.PermanentRandom.NextInclus(race.TypeData.MinimumStartingAttitudeTowardsDislike, race.TypeData.MaximumStartingAttitudeTowardsDislike) *
                        (GameMode != GameModeType.Betrayal_EXP1 ? 1 : Configuration.PermanentRandom.NextFloat(1.2f, 3)), false);
            }
        }

        // Set to zero for every mode. The Betrayal branch below replaces it with the difficulty's
        // starting credit.
        Instance.Credit = 0;

        ShipType playerFlagshipType = World.Instance.PlayerRace.GetData().GetRacialFlagshipTypeForPlayer();
        HomeFleet = PlayerShipMetaGameData.Create(playerFlagshipType);
        //give a player some basic abilities
        Instance.UnlockSpecialAbility(HomeFleet.Design.TypeData.StartingAbility1);
        HomeFleet.SpecialAbilities.Add(PlayerShipMetaGameData_SpecialAbility.Create(HomeFleet.Design.TypeData.StartingAbility1));
        Instance.UnlockSpecialAbility(HomeFleet.Design.TypeData.StartingAbility2);
        HomeFleet.SpecialAbilities.Add(PlayerShipMetaGameData_SpecialAbility.Create(HomeFleet.Design.TypeData.StartingAbility2));
        Instance.UnlockSpecialAbility(HomeFleet.Design.TypeData.StartingAbility3);
        HomeFleet.SpecialAbilities.Add(PlayerShipMetaGameData_SpecialAbility.Create(HomeFleet.Design.TypeData.StartingAbility3));

        // For each slot type from 4 to 9, two random abilities of that type are unlocked. Only the
        // first is equipped on the fleet. The bag excludes abilities that are already unlocked, so
        // the second draw differs from the first. If none remain, None is returned.
        ShipSystemType newAbility = Instance.UnlockRandomSpecialAbility(HomeFleet.Design.TypeData.AbilityType4, true);
        HomeFleet.SpecialAbilities.Add(PlayerShipMetaGameData_SpecialAbility.Create(newAbility));
        Instance.UnlockRandomSpecialAbility(HomeFleet.Design.TypeData.AbilityType4, true);
        newAbility = Instance.UnlockRandomSpecialAbility(HomeFleet.Design.TypeData.AbilityType5, true);
        HomeFleet.SpecialAbilities.Add(PlayerShipMetaGameData_SpecialAbility.Create(newAbility));
        Instance.UnlockRandomSpecialAbility(HomeFleet.Design.TypeData.AbilityType5, true);
        newAbility = Instance.UnlockRandomSpecialAbility(HomeFleet.Design.TypeData.AbilityType6, true);
        HomeFleet.SpecialAbilities.Add(PlayerShipMetaGameData_SpecialAbility.Create(newAbility));
        Instance.UnlockRandomSpecialAbility(HomeFleet.Design.TypeData.AbilityType6, true);
        newAbility = Instance.UnlockRandomSpecialAbility(HomeFleet.Design.TypeData.AbilityType7, true);
        HomeFleet.SpecialAbilities.Add(PlayerShipMetaGameData_SpecialAbility.Create(newAbility));
        Instance.UnlockRandomSpecialAbility(HomeFleet.Design.TypeData.AbilityType7, true);
        newAbility = Instance.UnlockRandomSpecialAbility(HomeFleet.Design.TypeData.AbilityType8, true);
        HomeFleet.SpecialAbilities.Add(PlayerShipMetaGameData_SpecialAbility.Create(newAbility));
        Instance.UnlockRandomSpecialAbility(HomeFleet.Design.TypeData.AbilityType8, true);
        newAbility = Instance.UnlockRandomSpecialAbility(HomeFleet.Design.TypeData.AbilityType9, true);
        HomeFleet.SpecialAbilities.Add(PlayerShipMetaGameData_SpecialAbility.Create(newAbility));
        Instance.UnlockRandomSpecialAbility(HomeFleet.Design.TypeData.AbilityType9, true);

        switch (this.GameMode)
        {
            // Every mode except Betrayal: the player's race gains 50 HatredFromFirstRace, and each
            // other race gains 10 to 20 HydralOppression.
            default:
                for (int i = 0; i < Instance.Races.Count; i++)
                {
                    RaceState raceState = Instance.Races[i];
                    if (raceState.TypeData.Type == Instance.PlayerRace)
                        raceState.ShiftInfluence(InfluenceFactorType.HatredFromFirstRace, 50, false);
                    else
                        raceState.ShiftInfluence(InfluenceFactorType.HydralOppression, Configuration.PermanentRandom.NextInclus(10, 20), false);
                }
                break;
            case GameModeType.Betrayal_EXP1:
                {
                    //do some level of random murder
                    List<RaceState> murderBag = new List<RaceState>();
                    for (int i = 0; i < Instance.Races.Count; i++)
                    {
                        RaceState raceState = Instance.Races[i];
                        if (raceState.TypeData.Type == Instance.PlayerRace)
                            continue; //don't let THEM die... they've made some mistakes but they aren't going to kill the player off like that.
                        murderBag.Add(raceState);
                    }
                    // The non-player races are shuffled and then split by position. The first four
                    // get shock at 40 to 90, the next two get amusement at 20 to 50, and the rest
                    // get the ordinary oppression roll.
                    Configuration.Randomize(murderBag, Configuration.PermanentRandom);
                    Configuration.Randomize(murderBag, Configuration.PermanentRandom);
                    Configuration.Randomize(murderBag, Configuration.PermanentRandom);

                    for (int i = 0; i < murderBag.Count; i++)
                    {
                        RaceState raceState = murderBag[i];
                        if (i < 4)
                            raceState.ShiftInfluence(InfluenceFactorType.ShockAtMurderOfFirstRace_Negative, Configuration.PermanentRandom.NextInclus(40, 90), false);
                        else if (i < 6)
                            raceState.ShiftInfluence(InfluenceFactorType.AmusementAtMurderOfFirstRace_Positive, Configuration.PermanentRandom.NextInclus(20, 50), false);
                        else
                            raceState.ShiftInfluence(InfluenceFactorType.HydralOppression, Configuration.PermanentRandom.NextInclus(10, 20), false);
                    }
                    Instance.Credit = Instance.DifficultyStrategic.PlayerStartingCredit_Betrayal;
                }
                break;
        }

        // -------------------------- Pirates
        int startingPirateBases = this.DifficultyStrategic.StartingPirateBases;
        // Betrayal triples the difficulty's pirate base count. The loop stops early as soon as no
        // pirate race can be picked.
        if (this.GameMode == GameModeType.Betrayal_EXP1)
            startingPirateBases *= 3;
        for (int i = 0; i < startingPirateBases; i++)
        {
            RaceType race = GetRandomPirateRace();
            if (race == RaceType.None)
            {
                break; //none available for us to go with, just drop out
            }
            this.AddNewPirateBase(race, RaceActionType.None);
        }

        // Runs after the pirate bases are added.
        RepopulateContracts();

        // Takes the first history snapshot of every planet and of the visited races, after the
        // setup values above are in place.
        World.Instance.DoForPlanets(delegate(MetaMapNode node)
        {
            node.RecordHistoricalData();
        });
        World.Instance.DoForRacesMeeting(null, delegate(RaceState race)
        {
            race.RecordHistoricalData();
        });

        // Gathers every tech any AI race unlocks. The player's random starting techs are drawn
        // from this pool further down.
        List<TechType> remainingTechs = new List<TechType>();

        #region base tech for AIs
        List<RaceState> candidatesForBonusTechs = new List<RaceState>();
        for (int j = 0; j < Instance.Races.Count; j++)
        {
            RaceState race = Instance.Races[j];
            if (race.IsObscuraInvadedRace)
                continue;
            // Obscura-invaded races get no starting techs. Each unlocked tech is added to the pool
            // once, and a None result is skipped.
            int numTechs = Configuration.PermanentRandom.Next(race.TypeData.MinStartingTechs, race.TypeData.MaxStartingTechs);
            for (int i = 0; i < numTechs; i++)
            {
                TechType newTech = race.GetRandomResearchableTechAndTryAgainIfBlankInPriorityGroup(TechnologyPriorityType.None, TechResearchCategory.None);
                if (newTech != TechType.None)
                {
                    race.UnlockTech(newTech);
                    if (!remainingTechs.Contains(newTech))
                        remainingTechs.Add(newTech);
                }
            }

            if (race.IsBetrayalControlledRace || race.IsObscuraInvadedRace)
                continue;

            // Races with at least three random techs become bonus candidates. Betrayal-controlled
            // and Obscura races were excluded just above.
            if (numTechs >= 3)
            {
                candidatesForBonusTechs.Add(race);
            }
            // The signature techs here match the racial buildings that are placed on the same
            // races' planets further down.
            switch (race.TypeData.Type)
            {
                case RaceType.Evuck:
                    race.UnlockTech(TechType.PlanetaryIonCannon);
                    break;
                case RaceType.Peltian:
                    race.UnlockTech(TechType.BombShelter);
                    race.UnlockTech(TechType.Firebombs);
                    break;
                case RaceType.Thoraxian:
                    race.UnlockTech(TechType.UndergroundTunnels);
                    break;
                case RaceType.Burlust:
                    race.UnlockTech(TechType.WarzoneGroundWeaponry);
                    break;
            }
        }

        // In Betrayal, every race in Races gets a second random tech round, including those
        // skipped in the first round, and these techs also join the player's pool.
        if (GameMode == GameModeType.Betrayal_EXP1)
        {
            //give reactionary races what they need
            //first figure out half our range
            int halfVarieties = candidatesForBonusTechs.Count / 2;
            if (halfVarieties < 1)
                halfVarieties = 1;
            //shuffle the races
            Configuration.Randomize(candidatesForBonusTechs, Configuration.PermanentRandom);
            Configuration.Randomize(candidatesForBonusTechs, Configuration.PermanentRandom);
            Configuration.Randomize(candidatesForBonusTechs, Configuration.PermanentRandom);
            //give each race another round of techs
            for (int i = 0; i < Instance.Races.Count; i++)
            {
                RaceState race = Instance.Races[i];
                int numTechs = Configuration.PermanentRandom.Next(race.TypeData.MinStartingTechs, race.TypeData.MaxStartingTechs);
                for (int j = 0; j < numTechs; j++)
                {
                    TechType newTech = race.GetRandomResearchableTechAndTryAgainIfBlankInPriorityGroup(TechnologyPriorityType.None, TechResearchCategory.None);
                    if (newTech != TechType.None)
                    {
                        race.UnlockTech(newTech);
                        if (!remainingTechs.Contains(newTech))
                            remainingTechs.Add(newTech);
                    }
                }
            }
        }
        #endregion

        // Collects major dockable planets of ordinary races as candidate sites for the Ark and the
        // Mire.
        List<MetaMapNode> planetsForArk = new List<MetaMapNode>();
        DoForPlanets(delegate(MetaMapNode node)
        {
            if (node.IsDerelict || node.TypeData.IsDestroyedPlanet)
                return; //derelict planets start off just without infrastructure; you cannot just take over their planet and have a slightly delayed version of that race's home world

            // Obscura-invaded planets get only a particle cache. Betrayal-controlled planets get
            // nothing. Both return before being considered for the Ark.
            if (node.Owner.State.IsObscuraInvadedRace)
            {
                //they get an obscura cache instead of anything else
                node.Buildings[NodeBuildingType.ObscuraParticleCache] = 1;
                return;
            }
            else if(node.Owner.State.IsBetrayalControlledRace)
            {
                return;
            }
            switch (node.Owner.Type)
            {
                case RaceType.Evuck:
                    // The building counts are the starting defences for each race's planets.
                    node.Buildings[NodeBuildingType.PlanetaryIonCannon] = 2;
                    break;
                case RaceType.Peltian:
                    node.Buildings[NodeBuildingType.BombShelter] = 4;
                    break;
                case RaceType.Thoraxian:
                    node.Buildings[NodeBuildingType.UndergroundTunnels] = 1;
                    break;
                case RaceType.Burlust:
                    node.Buildings[NodeBuildingType.WarzoneGroundWeaponry] = 1;
                    break;
            }

            if (node.TypeData.IsMajorDockableNode)
                planetsForArk.Add(node);
            if (GameMode == GameModeType.Betrayal_EXP1)
            {
                // Betrayal multiplies every profession from Children1 up to but not including
                // Length by 10 to 30.
                for (ProfessionType pt = ProfessionType.Children1; pt < ProfessionType.Length; pt++)
                    node.Population[pt] *= Configuration.PermanentRandom.NextInclus(10, 30);
            }
        });

        //Randomly unlock 3 starting technologies for the player.
        int unlockAmount = 3;
        // The player receives 3 techs from the AI pool, or 11 in Betrayal.
        if (GameMode == GameModeType.Betrayal_EXP1)
            unlockAmount += 8;
        // A pick the player already owns, or one whose prerequisites the player lacks, is removed
        // and does not count, because i is decremented. For example, with a quota of 3 and one
        // rejected pick, four draws are needed. The loop also ends when the pool runs out.
        for (int i = 0; i < unlockAmount && remainingTechs.Count > 0; i++)
        {
            int unlockChoice = Configuration.PermanentRandom.Next(0, remainingTechs.Count);
            if (PlayerTechs[remainingTechs[unlockChoice]] || !remainingTechs[unlockChoice].GetData().GetDoesPlayerHavePrerequisites())
            {
                remainingTechs.RemoveAt(unlockChoice);
                i--;
            }
            else
            {
                World.Instance.PlayerTechs[remainingTechs[unlockChoice]] = true;
                remainingTechs.RemoveAt(unlockChoice);
            }
        }

        //Give the ark to a random planet
        int index = Configuration.PermanentRandom.Next(0, planetsForArk.Count);
        if (this.GameMode != GameModeType.TechRace_EXP2)
            planetsForArk[index].Buildings[NodeBuildingType.TheArk] = 1;
        else
            planetsForArk[index].Buildings[NodeBuildingType.TheArk_TechRace] = 1;
        RaceAction arkAction = RaceAction.Create(planetsForArk[index].Owner.State, RaceActionType.TheArkFound);
        arkAction.RelatedRaceType = planetsForArk[index].Owner.Type;
        planetsForArk[index].Owner.State.PassiveLogAction(arkAction);
        planetsForArk.RemoveAt(index);

        // The Mire is placed only outside Betrayal and needs a second candidate planet left after
        // the Ark.
        if (this.GameMode != GameModeType.Betrayal_EXP1)
        {
            //As well as the mire.
            index = Configuration.PermanentRandom.Next(0, planetsForArk.Count);
            planetsForArk[index].Buildings[NodeBuildingType.TheMire] = 1;
            RaceAction mireAction = RaceAction.Create(planetsForArk[index].Owner.State, RaceActionType.TheMireFound);
            mireAction.RelatedRaceType = planetsForArk[index].Owner.Type;
            planetsForArk[index].Owner.State.PassiveLogAction(mireAction);
            planetsForArk.RemoveAt(index);

            //and a buffer of 8 techs for the player, if we aren't in Betrayal
            RaceState playerState = World.Instance.PlayerRace.GetData().State;
            List<TechType> newTechs = new List<TechType>();
            // Draws 8 techs by the player race's effective preference. Each draw is retried up to
            // 1000 times while the player already owns the tech, and then it is unlocked on the
            // player's race state.
            for (int i = 0; i < 8; i++)
            {
                TechType newTech = playerState.GetRandomResearchableTechAndTryAgainIfBlankInPriorityGroup(playerState.GetEffectiveTechnologyPreference(), TechResearchCategory.None);
                int tries = 0;
                while (World.Instance.PlayerTechs[newTech] && tries++ < 1000)
                    newTech = playerState.GetRandomResearchableTechAndTryAgainIfBlankInPriorityGroup(playerState.GetEffectiveTechnologyPreference(), TechResearchCategory.None);
                newTechs.Add(newTech);
                playerState.UnlockTech(newTech);
                if (!World.Instance.PlayerTechs[newTech] && !newTech.GetData().GetDoesPlayerHavePrerequisites())
                    World.Instance.PlayerTechs[newTech] = true;
            }

            for (int i = 0; i < newTechs.Count; i++)
            {  //handle the tech modifications globally, because we don't want one affecting the others...
                if (playerState.ResearchedTechs[newTechs[i]]) //plus we just want to hide the player's learned techs
                    playerState.ResearchedTechs[newTechs[i]] = false;
            }
        }

        // Hull and shield multipliers and per-cycle values are recomputed only now, after all
        // techs, buildings and populations are set.
        for (int i = 0; i < Races.Count; i++)
        {
            Races[i].RecalculateHullAndShieldMultipliers(false);
            Races[i].RecalculatePreCyclePerCycleStuff();
        }

        // Budgets are evaluated last, so they see the final state of each planet.
        World.Instance.DoForPlanets(delegate(MetaMapNode planet)
        {
            planet.ReevaluateBudget(0);
        });

        if (!World.Instance.EnabledConducts.Contains(ConductType.ObserverMode))
        {
            NotificationTypeData.Hook_GameStart(PlayerRace);
        }

        // The scripted first battle is skipped in observer mode, Betrayal and Invasion. It is
        // fought at the node where the home fleet is docked, against a pirate armada sized by the
        // combat difficulty.
        if (!World.Instance.EnabledConducts.Contains(ConductType.ObserverMode) && World.Instance.GameMode != GameModeType.Betrayal_EXP1
            && this.GameMode != GameModeType.Invasion_EXP1)
        {
            MetaMapNode node = World.Instance.GetHomeFleetDockedNode(false, false);

            ContractType type = ContractType.FirstBattle;
            ScenarioType scenario = ScenarioType.FirstEncounter;

            Contract toAdd = Contract.CreateNewOnServerOnly(node, type, World.Instance.CreateNewPirateArmada(DifficultyCombat.FirstBattlePower));
            node.Contracts.Add(toAdd);

            CombatLocationType location = CombatLocationType.EmptySpace;
            // The planet type's combat location is used when it has one. Otherwise the fight takes
            // place in empty space.
            if (node.PlanetTypeData != null && node.PlanetTypeData.CombatLocationType != CombatLocationType.None)
                location = node.PlanetTypeData.CombatLocationType;

            int advantage = 0;
            List<MetaMapNode> capitals = null;

            CombatEncounter.Create(World.Instance.GetRandomCombatBackgroundName(location.GetData().GravWellIntensity), toAdd, scenario, scenario.GetData().FirstAISideType, 
                capitals, location, advantage);
            // Relies on CombatEncounter.Create having set CurrentCombat. Every hostile non-Obscura
            // ship gets each squadron on the difficulty list, filled to its maximum size and
            // crewed by pilots of the ship's creating race.
            World.Instance.CurrentCombat.PlayerShip.DoForAllCenterpieceHostileTowardsMe(delegate(Ship ship)
            {
                if (ship.Design.TypeData.ShipGroup == ShipGroup.Obscura)
                    return;
                for (int i2 = 0; i2 < World.Instance.DifficultyCombat.FirstBattleEnemySqaudrons.Count; i2++)
                {
                    ShipType shipType = World.Instance.DifficultyCombat.FirstBattleEnemySqaudrons[i2];
                    Squadron squadron = Squadron.Create(shipType, PilotTypeData.GetRandomPilotTypeForRace(ship.Design.CreatedByRace), ship.Design.CreatedByRace);
                    squadron.CurrentCount = squadron.GetMaximumShipsInSquadron();
                    ship.AddSquadron(squadron);
                }
            });
        }
    }
    #endregion // NewGameStart

    #region FreemiumDLCandSpecialAbilities

    /// <summary>
    /// Returns None and changes nothing if the ability's expansion is disabled. Otherwise it adds
    /// the ability at most once, recalculates multipliers on the None race's state even when the
    /// ability was already present, and returns the same type.
    /// </summary>
    public ShipSystemType UnlockSpecialAbility(ShipSystemType SpecialAbilityType)
    {
        if (!Instance.GetIsExpansionEnabled(SpecialAbilityType.GetData().AssociatedExpansion))
            return ShipSystemType.None;

        if (!Instance.PlayerUnlockedSpecialAbilities.Contains(SpecialAbilityType))
            Instance.PlayerUnlockedSpecialAbilities.Add(SpecialAbilityType);

        RaceType.None.GetData().State.RecalculateHullAndShieldMultipliers(false);

        return SpecialAbilityType;
    }

    /// <summary>
    /// Counts unlocked abilities whose flagship ability type matches. Duplicates in the list are
    /// each counted.
    /// </summary>
    public int GetCountOfUnlockedSpecialAbilitiesOfType(PlayerFlagshipAbilityType Type)
    {
        int toReturn = 0;
        for (int i = 0; i < Instance.PlayerUnlockedSpecialAbilities.Count; i++)
        {
            if (Instance.PlayerUnlockedSpecialAbilities[i].GetData().FlagshipAbilityType == Type)
                toReturn++;
        }
        return toReturn;
    }
    public void ClearAllSpecialAbilitiesOfType(PlayerFlagshipAbilityType Type)
    {
        for (int i = 0; i < Instance.PlayerUnlockedSpecialAbilities.Count; i++)
        {
            if (Instance.PlayerUnlockedSpecialAbilities[i].GetData().FlagshipAbilityType == Type)
            {
                // Decrementing i after RemoveAt makes the next element, which has shifted into
                // slot i, get checked, so adjacent matches are not skipped.
                Instance.PlayerUnlockedSpecialAbilities.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Uses the player's filter, so it is true only when some ability not yet unlocked fits the
    /// type and the current year.
    /// </summary>
    public bool GetAreThereAnyUnlockableSpecialAbilities(PlayerFlagshipAbilityType LimitedToType, bool LimitedByYear)
    {
        return GetUnlockableSpecialAbilitiesBag(LimitedToType, LimitedByYear, true).GetHasItems();
    }

    /// <summary>
    /// Always applies the year limit and excludes abilities already unlocked, so repeated calls
    /// never unlock the same ability twice. Returns None without any change when nothing qualifies.
    /// </summary>
    public ShipSystemType UnlockRandomSpecialAbility(PlayerFlagshipAbilityType LimitedToType, bool FromGenerateNewGame)
    {
        ZenmevelRandomDrawBag<ShipSystemType> bag = GetUnlockableSpecialAbilitiesBag(LimitedToType, true, true);
        if (!bag.GetHasItems())
            return ShipSystemType.None;
        ShipSystemType returnThis = bag.PickRandomItemAndReplace(Configuration.PermanentRandom);

        Instance.PlayerUnlockedSpecialAbilities.Add(returnThis);

        // During new-game generation the unlock is not recorded in the statistics.
        if (!FromGenerateNewGame)
            StatisticSet.RecordUnlockedHydralTech(returnThis);

        return returnThis;
    }

    /// <summary>
    /// Draws a champion ability without changing any state. It applies the year limit, ignores the
    /// player's unlocks and admits only abilities marked valid for champions.
    /// </summary>
    public ShipSystemType GetRandomAbilityForChampions(PlayerFlagshipAbilityType LimitedToType)
    {
        ZenmevelRandomDrawBag<ShipSystemType> bag = GetUnlockableSpecialAbilitiesBag(LimitedToType, true, false);
        if (!bag.GetHasItems())
            return ShipSystemType.None;
        ShipSystemType returnThis = bag.PickRandomItemAndReplace(Configuration.PermanentRandom);

        return returnThis;
    }
    /// <summary>
    /// Every ShipSystemType that has a flagship ability type and an enabled expansion goes into the
    /// bag with weight 1, so each draw is uniform. LimitedToType None means any type. The year
    /// window is inclusive: with minimum 5, maximum 20 and a current year of 3, the ability is left
    /// out.
    /// </summary>
    private ZenmevelRandomDrawBag<ShipSystemType> GetUnlockableSpecialAbilitiesBag(PlayerFlagshipAbilityType LimitedToType, bool LimitedByYear, bool forPlayer)
    {
        ZenmevelRandomDrawBag<ShipSystemType> returnThis = new ZenmevelRandomDrawBag<ShipSystemType>();
        double years = Configuration.GetYearsForSolarMonths(Instance.SolarMonths);
        for (ShipSystemType type = ShipSystemType.SingleBulletWeak; type < ShipSystemType.Length; type++)
        {
            if (type.GetData().FlagshipAbilityType == PlayerFlagshipAbilityType.None)
                continue;
            if (!GetIsExpansionEnabled(type.GetData().AssociatedExpansion))
                continue;
            if (LimitedToType != PlayerFlagshipAbilityType.None && type.GetData().FlagshipAbilityType != LimitedToType)
                continue;
            if (LimitedByYear && type.GetData().FlagshipAbilityMinYearForUnlock > years)
                continue;
            if (LimitedByYear && type.GetData().FlagshipAbilityMaxYearForUnlock < years)
                continue;
            if (forPlayer && Instance.PlayerUnlockedSpecialAbilities.Contains(type))
                continue;
            if (!forPlayer && !type.GetData().IsValidChampionAbility)
                continue;
            returnThis.AddItem(type, 1);
        }
        return returnThis;
    }

    #endregion
}
