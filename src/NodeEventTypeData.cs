/*
 * Builds one rule record per node event type and runs each type's effects on a map node over the
 * event's life. Initialize constructs every record once into the static Lookup array, indexed by
 * the enum's integer value. Each constructor sets the category, eligibility lists, rate modifiers
 * and targeting flags in a switch, then loads the localized text and icons. GetLikelihoodFor turns
 * those rules and the node's RCI impacts into a selection weight, where 0 means the event cannot
 * start. The effects then run through DoEventStartLogic for one-off effects, DoEventStepLogic for
 * early-end checks, DoEventMonthLogic for monthly effects and DoEventEndLogic for expiry
 * penalties, each switching on Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


    /// <summary>
    /// One record per NodeEventType, holding its static rules and the code that applies them.
    /// Fields are readonly apart from SoundsOnStart and the static table, so a record's rules are
    /// fixed once its constructor finishes.
    /// </summary>
    public class NodeEventTypeData
    {
        /// <summary>
        /// Shared table read by event type, as in Lookup[(int)NodeEventType.Coup]. Its size is the
        /// enum's Length value, so every real type has a slot. Slots stay null until Initialize has
        /// run, so callers must not read it earlier.
        /// </summary>
        public static NodeEventTypeData[] Lookup = new NodeEventTypeData[(int)NodeEventType.Length];
        /// <summary>
        /// Guard that makes Initialize run its construction loop only once per process, however
        /// often it is called.
        /// </summary>
        private static bool HasInitialized = false;
        public readonly NodeEventType Type;
        /// <summary>
        /// Left empty for None and Length, which skip the localization load in the constructor.
        /// </summary>
        public readonly string Name = "";
        public readonly string Description = "";
        public readonly NodeEventCategory Category;
        /// <summary>
        /// An empty list means any owner race is allowed, because GetLikelihoodFor checks the list
        /// only when Count &gt; 0. The Set helpers fill it in enum order.
        /// </summary>
        public readonly List<RaceType> EligibleRaces = new List<RaceType>();
        /// <summary>
        /// Same rule as EligibleRaces: empty means any planet type, and a filled list restricts the
        /// event to the listed types.
        /// </summary>
        public readonly List<PlanetType> EligiblePlanetTypes = new List<PlanetType>();
        public readonly bool PreventAttitudeChanges;
        /// <summary>
        /// The multipliers below start at 1 and DeathRateAdditive at 0. Only the event types whose
        /// constructor case assigns them carry other values.
        /// </summary>
        public readonly float AFAEnrollmentMultiplier = 1f;
        public readonly float ManufacturingMultiplier = 1f;
        public readonly float BirthRateMultiplier = 1f;
        public readonly int DeathRateAdditive = 0;
        public readonly float DeathRateNaturalMultiplier = 1f;
        /// <summary>
        /// Assigned only by the LargeScaleBankingFailure case. Every other type keeps the enum's
        /// default value.
        /// </summary>
        public readonly RaceStatus ForcesRaceStatus;
        /// <summary>
        /// Splits events into two kinds for GetLikelihoodFor: outpost events may only hit nodes
        /// that are not major dockable and not player owned, and all other events only major
        /// dockable nodes.
        /// </summary>
        public readonly bool IsForOutposts;
        public readonly bool MakesOutpostHalfAsEffective;
        /// <summary>
        /// When it is anything other than NodeBuildingType.None, a node with at least one building
        /// of this type gets a likelihood of 0.
        /// </summary>
        public readonly NodeBuildingType PreventedBy;
        /// <summary>
        /// RCI bars this event holds against falling (PreventsDecline) or rising (PreventsRise).
        /// Both are filled in the constructor with Economic or Medical for a few types.
        /// </summary>
        public readonly List<RCIBarType> PreventsDecline = new List<RCIBarType>();
        public readonly List<RCIBarType> PreventsRise = new List<RCIBarType>();
        public readonly GameImage NotificationIcon;
        public readonly GameImage CategoryIcon;
        /// <summary>
        /// Defaults to false. The KesslerBomb and SpaceshipLostPower cases also set it to false
        /// explicitly.
        /// </summary>
        public readonly bool IsConsideredMinorEvent = false;
        /// <summary>
        /// When false, GetLikelihoodFor refuses nodes that are not player owned and whose owner is
        /// not spacefaring.
        /// </summary>
        public readonly bool CanHitNonSpacefaring = false;
        /// <summary>
        /// These two flags are checked by GetIsNotCurrentlyValid. An event without the matching
        /// flag is invalid on nodes whose owner is Obscura-invaded or Betrayal-controlled. That
        /// blocks it from starting and ends it on the next step check.
        /// </summary>
        public readonly bool CanHitObscuraRace = false;
        public readonly bool CanHitBetrayalRace = false;
        /// <summary>
        /// Not readonly, and it starts as the general new-event sound set. Explosive and
        /// outpost-destroyed cases swap in their own arrays in the constructor.
        /// </summary>
        public string[] SoundsOnStart = Configuration.EventSounds_GeneralNewEvent;

        /// <summary>
        /// Fills in the rules for one type through a switch. Fields a case does not touch keep
        /// their initializer values. After the switch, each real type loads its name, description
        /// and two icons, which needs Language.Current and Game.Instance to be ready first.
        /// </summary>
        public NodeEventTypeData( NodeEventType Type )
        {
            this.Type = Type;
            // Only None and Length clear this, so they get no text, no icons and no developer-mode
            // month pass.
            bool runExtraLoad = true;
            switch ( this.Type )
            {
                // Placeholders share a case that sets nothing. Initialize's loop stops before
                // Length, so only None arrives here that way.
                case NodeEventType.None:
                case NodeEventType.Length:
                    runExtraLoad = false;
                    break;
                #region Milit@ry Events
                case NodeEventType.PatritotismRises:
                    this.Category = NodeEventCategory.Military;
                    // Every race from Acutian upward except the four listed ends up in
                    // EligibleRaces, so those four can never roll this event.
                    SetEligibleRacesExcept( RaceType.Burlust, RaceType.Thoraxian, RaceType.Acutian, RaceType.Andor );
                    this.AFAEnrollmentMultiplier = 1.5f;
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.MilitaryProductionSlowDown:
                    this.Category = NodeEventCategory.Military;
                    SetEligibleRacesExcept( RaceType.Acutian, RaceType.Thoraxian );
                    this.ManufacturingMultiplier = .25f;
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.SoldiersStrike:
                    this.Category = NodeEventCategory.Military;
                    SetEligibleRacesExcept( RaceType.Burlust, RaceType.Thoraxian, RaceType.Acutian, RaceType.Andor );
                    this.ManufacturingMultiplier = .75f;
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.SplinterFactionsAttacking:
                    this.Category = NodeEventCategory.Military;
                    // No race list is set, so any owner race qualifies on the race check. The
                    // pirate-race requirement is enforced later in GetIsNotCurrentlyValid.
                    this.DeathRateAdditive = 24;
                    break;
                case NodeEventType.CitizensTurnAgainstSoldiers:
                    this.Category = NodeEventCategory.Military;
                    SetEligibleRacesExcept( RaceType.Thoraxian, RaceType.Andor, RaceType.Burlust );
                    break;
                case NodeEventType.Coup:
                    this.Category = NodeEventCategory.Military;
                    SetEligibleRacesExcept( RaceType.Thoraxian, RaceType.Andor, RaceType.Evuck );
                    this.PreventAttitudeChanges = true;
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.WorkersTurnAgainstTheQueen:
                    this.Category = NodeEventCategory.Military;
                    // The list holds just Thoraxian, so the event is limited to that race.
                    SetEligibleRaces( RaceType.Thoraxian );
                    this.BirthRateMultiplier = 0;
                    this.DeathRateAdditive = 40;
                    break;
                case NodeEventType.SoldierInfightingBrawl:
                    this.Category = NodeEventCategory.Military;
                    SetEligibleRaces( RaceType.Burlust );
                    this.DeathRateNaturalMultiplier = 6;
                    break;
                case NodeEventType.StockMarketBoom:
                    this.Category = NodeEventCategory.Commercial;
                    SetEligibleRacesExcept( RaceType.Andor, RaceType.Peltian, RaceType.Thoraxian, RaceType.Burlust );
                    // A boom blocks Economic from falling, and the matching crash cases below
                    // block it from rising instead.
                    this.PreventsDecline.Add( RCIBarType.Economic );
                    this.CanHitNonSpacefaring = true;
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.StockMarketCrash:
                    this.Category = NodeEventCategory.Commercial;
                    SetEligibleRacesExcept( RaceType.Andor, RaceType.Peltian, RaceType.Thoraxian, RaceType.Burlust );
                    this.PreventsRise.Add( RCIBarType.Economic );
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.AgroSharesBoom:
                    this.Category = NodeEventCategory.Commercial;
                    SetEligibleRaces( RaceType.Peltian );
                    this.PreventsDecline.Add( RCIBarType.Economic );
                    this.CanHitNonSpacefaring = true;
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.AgroSharesCrash:
                    this.Category = NodeEventCategory.Commercial;
                    SetEligibleRaces( RaceType.Peltian );
                    this.PreventsRise.Add( RCIBarType.Economic );
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.CasinoProfiteeringBoom:
                    this.Category = NodeEventCategory.Commercial;
                    SetEligibleRaces( RaceType.Burlust );
                    this.PreventsDecline.Add( RCIBarType.Economic );
                    this.CanHitNonSpacefaring = true;
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.BacklashAgainstCasinos:
                    this.Category = NodeEventCategory.Commercial;
                    SetEligibleRaces( RaceType.Burlust );
                    this.PreventsRise.Add( RCIBarType.Economic );
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.LargeScaleBankingFailure:
                    this.Category = NodeEventCategory.Commercial;
                    SetEligibleRacesExcept( RaceType.Andor, RaceType.Peltian, RaceType.Thoraxian, RaceType.Burlust );
                    this.PreventsRise.Add( RCIBarType.Economic );
                    // The only case that sets ForcesRaceStatus. It is paired with halved
                    // manufacturing.
                    this.ForcesRaceStatus = RaceStatus.InternalWar;
                    this.ManufacturingMultiplier = 0.5f;
                    break;
                case NodeEventType.BlueCollarWorkersWidespreadStrike:
                    this.Category = NodeEventCategory.Commercial;
                    SetEligibleRacesExcept( RaceType.Andor, RaceType.Thoraxian, RaceType.Skylaxian, RaceType.Evuck );
                    this.DeathRateAdditive = 2;
                    this.IsConsideredMinorEvent = true;
                    this.ManufacturingMultiplier = 0.1f;
                    break;
                case NodeEventType.PlagueOfLocusts:
                    this.Category = NodeEventCategory.Commercial;
                    SetEligibleRacesExcept( RaceType.Andor, RaceType.Acutian, RaceType.Peltian );
                    this.PreventsRise.Add( RCIBarType.Economic );
                    break;
                // No eligibility lists and all three targeting flags are set, so this can reach
                // any major node and owner state that passes the remaining checks.
                case NodeEventType.AncientArtifactFound:
                    this.Category = NodeEventCategory.Commercial;
                    this.CanHitNonSpacefaring = true;
                    this.CanHitObscuraRace = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.PlanetBecomesRecognizedAsTourismHotSpot:
                    this.Category = NodeEventCategory.Commercial;
                    this.PreventsDecline.Add( RCIBarType.Economic );
                    SetEligibleRacesExcept( RaceType.Burlust, RaceType.Thoraxian );
                    break;
                #endregion
            
                #region Residential Events
                case NodeEventType.HousingBoom:
                    this.Category = NodeEventCategory.Residential;
                    SetEligibleRacesExcept( RaceType.Acutian, RaceType.Andor );
                    this.DeathRateNaturalMultiplier = 0;
                    this.CanHitNonSpacefaring = true;
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.BabyBoom:
                    this.Category = NodeEventCategory.Residential;
                    SetEligibleRacesExcept( RaceType.Acutian, RaceType.Andor );
                    this.BirthRateMultiplier = 2;
                    this.CanHitNonSpacefaring = true;
                    this.IsConsideredMinorEvent = true;
                    this.CanHitObscuraRace = true;
                    break;
                case NodeEventType.SuddenDropInBirthRate:
                    this.Category = NodeEventCategory.Residential;
                    SetEligibleRacesExcept( RaceType.Acutian, RaceType.Andor );
                    this.BirthRateMultiplier = 0.5f;
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.GlobalFactoryMalfunction:
                    this.Category = NodeEventCategory.Residential;
                    SetEligibleRaces( RaceType.Acutian, RaceType.Andor );
                    this.BirthRateMultiplier = 0.5f;
                    this.IsConsideredMinorEvent = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.NuclearPlantAccident:
                    // Category, not the #region it sits in, decides the category icon path loaded
                    // after the switch. This case falls under Residential in source but is
                    // Industrial.
                    this.Category = NodeEventCategory.Industrial;
                    // Replaces the default start sound array with the explosive one for this type.
                    this.SoundsOnStart = Configuration.EventSounds_ExplosiveEvent;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.BiologicalWeaponTestGoneWrong:
                    this.Category = NodeEventCategory.Industrial;
                    this.SoundsOnStart = Configuration.EventSounds_ExplosiveEvent;
                    // Excludes four races. Its start logic later wipes minorities and kills half
                    // the population.
                    SetEligibleRacesExcept( RaceType.Acutian, RaceType.Andor, RaceType.Skylaxian, RaceType.Peltian );
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.RevoltAgainstTheAristocracy:
                    this.Category = NodeEventCategory.Residential;
                    SetEligibleRacesExcept( RaceType.Andor, RaceType.Thoraxian );
                    this.AFAEnrollmentMultiplier = 3f;
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.FarmersMassSuicide:
                    this.Category = NodeEventCategory.Industrial;
                    SetEligibleRacesExcept( RaceType.Acutian, RaceType.Andor, RaceType.Thoraxian, RaceType.Peltian );
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.PeltianFarmersMassSuicide:
                    this.Category = NodeEventCategory.Industrial;
                    SetEligibleRaces( RaceType.Peltian );
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.RepairPartsShortage:
                    this.Category = NodeEventCategory.Medical;
                    SetEligibleRaces( RaceType.Acutian, RaceType.Andor );
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.GeneralRiseInSuicideRate:
                    this.Category = NodeEventCategory.Medical;
                    SetEligibleRacesExcept( RaceType.Andor, RaceType.Acutian, RaceType.Thoraxian );
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.MassRiots:
                    this.Category = NodeEventCategory.Residential;
                    SetEligibleRacesExcept( RaceType.Acutian, RaceType.Thoraxian, RaceType.Burlust );
                    this.AFAEnrollmentMultiplier = 1.25f;
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.MassBrawls:
                    this.Category = NodeEventCategory.Residential;
                    SetEligibleRaces( RaceType.Burlust );
                    this.DeathRateAdditive = 8;
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.DiseaseAppears:
                    this.Category = NodeEventCategory.Medical;
                    break;
                case NodeEventType.PlanetGainsVaccineForDisease:
                    this.Category = NodeEventCategory.Medical;
                    break;
                case NodeEventType.MedicalDoctorsToTheRescue:
                    this.Category = NodeEventCategory.Medical;
                    SetEligibleRacesExcept( RaceType.Acutian, RaceType.Andor );
                    break;
                case NodeEventType.DiseaseRelapse:
                    this.Category = NodeEventCategory.Medical;
                    break;
                case NodeEventType.TechnologyResearchStagnation:
                    this.Category = NodeEventCategory.Industrial;
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.NavigationAccidentInstallationCrashesIntoMoon:
                    // Outpost-destroyed sounds go with the four space-installation outpost events
                    // that set IsForOutposts.
                    this.Category = NodeEventCategory.SpaceInstallationBased;
                    this.SoundsOnStart = Configuration.MetaMapOutpostDestroyed_Sounds;
                    this.IsForOutposts = true;
                    this.CanHitObscuraRace = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.SuddenCollisionWithSpaceJunk:
                    this.Category = NodeEventCategory.SpaceInstallationBased;
                    this.SoundsOnStart = Configuration.MetaMapOutpostDestroyed_Sounds;
                    this.IsForOutposts = true;
                    // Together with RadiationBurst, one of the outpost events that also halve
                    // outpost effectiveness.
                    this.MakesOutpostHalfAsEffective = true;
                    this.CanHitObscuraRace = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.IncomingAsteroid:
                    this.Category = NodeEventCategory.SpaceInstallationBased;
                    this.SoundsOnStart = Configuration.EventSounds_ExplosiveEvent;
                    this.IsForOutposts = true;
                    this.CanHitObscuraRace = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.DepressurizationEvent:
                    this.Category = NodeEventCategory.SpaceInstallationBased;
                    this.SoundsOnStart = Configuration.EventSounds_ExplosiveEvent;
                    this.IsForOutposts = true;
                    this.CanHitObscuraRace = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.RadiationBurst:
                    this.Category = NodeEventCategory.SpaceInstallationBased;
                    this.SoundsOnStart = Configuration.EventSounds_ExplosiveEvent;
                    this.IsForOutposts = true;
                    this.MakesOutpostHalfAsEffective = true;
                    this.CanHitObscuraRace = true;
                    this.CanHitBetrayalRace = true;
                    break;
                #endregion
                #region Environmental Events
                case NodeEventType.Wildfires:
                    this.Category = NodeEventCategory.Environmental;
                    // Planet eligibility is built by direct adds here, so the event is limited to
                    // these three planet types.
                    this.EligiblePlanetTypes.Add( PlanetType.Terrestrial );
                    this.EligiblePlanetTypes.Add( PlanetType.RingWorld );
                    this.EligiblePlanetTypes.Add( PlanetType.OverIndustrialized );
                    this.IsConsideredMinorEvent = true;
                    this.CanHitObscuraRace = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.SmallCreatureBeginsToOverReproduce:
                    this.Category = NodeEventCategory.Environmental;
                    this.EligiblePlanetTypes.Add( PlanetType.Terrestrial );
                    this.EligiblePlanetTypes.Add( PlanetType.RingWorld );
                    this.EligiblePlanetTypes.Add( PlanetType.OverIndustrialized );
                    this.IsConsideredMinorEvent = true;
                    this.CanHitObscuraRace = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.MeteorStrike:
                    this.Category = NodeEventCategory.Environmental;
                    this.SoundsOnStart = Configuration.EventSounds_ExplosiveEvent;
                    this.IsConsideredMinorEvent = true;
                    this.CanHitObscuraRace = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.SeaLevelDropping:
                    this.Category = NodeEventCategory.Environmental;
                    this.EligiblePlanetTypes.Add( PlanetType.Terrestrial );
                    this.EligiblePlanetTypes.Add( PlanetType.OverIndustrialized );
                    this.IsConsideredMinorEvent = true;
                    this.CanHitObscuraRace = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.PlantlifeIsSurging:
                    this.Category = NodeEventCategory.Environmental;
                    this.EligiblePlanetTypes.Add( PlanetType.Terrestrial );
                    this.EligiblePlanetTypes.Add( PlanetType.RingWorld );
                    this.EligiblePlanetTypes.Add( PlanetType.OverIndustrialized );
                    this.IsConsideredMinorEvent = true;
                    this.CanHitObscuraRace = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.DisappearingRainforest:
                    this.Category = NodeEventCategory.Environmental;
                    this.EligiblePlanetTypes.Add( PlanetType.Terrestrial );
                    this.IsConsideredMinorEvent = true;
                    this.CanHitObscuraRace = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.GlobalCooling:
                    this.Category = NodeEventCategory.Environmental;
                    this.IsConsideredMinorEvent = true;
                    this.CanHitObscuraRace = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.GlobalWarming:
                    this.Category = NodeEventCategory.Environmental;
                    this.IsConsideredMinorEvent = true;
                    this.CanHitObscuraRace = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.Typhoon:
                    this.Category = NodeEventCategory.Environmental;
                    this.IsConsideredMinorEvent = true;
                    this.CanHitObscuraRace = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.NewDangerousHallucinogenicDrugCraze:
                    this.Category = NodeEventCategory.Medical;
                    SetEligibleRacesExcept( RaceType.Acutian, RaceType.Andor );
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.MassInsanityHitsThePlanet:
                    this.Category = NodeEventCategory.Medical;
                    SetEligibleRacesExcept( RaceType.Acutian, RaceType.Andor );
                    this.IsConsideredMinorEvent = true;
                    this.ManufacturingMultiplier = 0.5f;
                    break;
                case NodeEventType.GeneticTestingLeadsToASuperBreed:
                    this.Category = NodeEventCategory.Medical;
                    SetEligibleRacesExcept( RaceType.Acutian, RaceType.Andor );
                    this.CanHitNonSpacefaring = true;
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.WidespreadFlooding:
                    this.Category = NodeEventCategory.Environmental;
                    // Every planet type from Terrestrial upward except the four listed becomes
                    // eligible.
                    SetEligiblePlanetsExcept( PlanetType.TransitionDesert, PlanetType.IceDwarf, PlanetType.HeliosalDesert, PlanetType.IronSilicate );
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.ScientificBreakthrough:
                    this.Category = NodeEventCategory.Industrial;
                    this.CanHitNonSpacefaring = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.ResourceMotherloadFound:
                    this.Category = NodeEventCategory.Industrial;
                    this.CanHitNonSpacefaring = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.RadiationEvent:
                    this.Category = NodeEventCategory.Industrial;
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.PollutionOvertakesPlanet:
                    this.Category = NodeEventCategory.Industrial;
                    SetEligibleRacesExcept( RaceType.Acutian, RaceType.Andor ); //Thoraxians like pollution :)
                    this.DeathRateNaturalMultiplier = 1.5f;
                    this.IsConsideredMinorEvent = true;
                    this.CanHitObscuraRace = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.SignificantMedicalBreakthrough:
                    this.Category = NodeEventCategory.Medical;
                    SetEligibleRacesExcept( RaceType.Acutian, RaceType.Andor );
                    this.PreventsDecline.Add( RCIBarType.Medical );
                    this.CanHitNonSpacefaring = true;
                    this.IsConsideredMinorEvent = true;
                    this.DeathRateNaturalMultiplier = 0;
                    break;
                case NodeEventType.IncreasedVolcanicActivity:
                    this.Category = NodeEventCategory.Environmental;
                    this.IsConsideredMinorEvent = true;
                    this.CanHitObscuraRace = true;
                    this.CanHitBetrayalRace = true;
                    break;
                case NodeEventType.ShortageOfDoctors:
                    this.Category = NodeEventCategory.Medical;
                    SetEligibleRacesExcept( RaceType.Acutian, RaceType.Andor );
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.DrugResearchGoneBadKillsMillions:
                    this.Category = NodeEventCategory.Medical;
                    SetEligibleRacesExcept( RaceType.Acutian, RaceType.Andor );
                    break;
                case NodeEventType.DrugResearchBreakthrough:
                    this.Category = NodeEventCategory.Medical;
                    SetEligibleRacesExcept( RaceType.Acutian, RaceType.Andor );
                    this.CanHitNonSpacefaring = true;
                    this.IsConsideredMinorEvent = true;
                    break;
                case NodeEventType.AncientArtifactFoundDiseaseSpreads:
                    this.Category = NodeEventCategory.Medical;
                    SetEligibleRacesExcept( RaceType.Acutian, RaceType.Andor );
                    break;
                case NodeEventType.AncientArtifactFoundVirusSpreads:
                    this.Category = NodeEventCategory.Medical;
                    SetEligibleRaces( RaceType.Acutian, RaceType.Andor );
                    break;
                case NodeEventType.BountyForResourceType:
                    this.Category = NodeEventCategory.Industrial;
                    break;
                case NodeEventType.DesperateNeedForResourceType:
                    this.Category = NodeEventCategory.Industrial;
                    break;
                case NodeEventType.Drought:
                    this.Category = NodeEventCategory.Environmental;
                    // Drought excludes five planet types, so gas giants and similar worlds are
                    // never picked.
                    SetEligiblePlanetsExcept( PlanetType.DenseTurbulent, PlanetType.GaussGasGiant, PlanetType.HypertonicGasGiant, PlanetType.IceDwarf, PlanetType.OverIndustrialized );
                    this.IsConsideredMinorEvent = true;
                    this.CanHitNonSpacefaring = true;
                    break;
                case NodeEventType.KesslerBomb:
                    this.Category = NodeEventCategory.SpaceInstallationBased;
                    this.CanHitBetrayalRace = true;
                    this.CanHitObscuraRace = true;
                    // With no exclusions this still fills the list with every race from Acutian
                    // upward. Unlike an empty list, that rejects any owner type outside that
                    // range.
                    SetEligibleRacesExcept();
                    this.IsConsideredMinorEvent = false;
                    this.MakesOutpostHalfAsEffective = true;
                    this.CanHitNonSpacefaring = true;
                    break;
                // Its likelihood comes only from the count of armadas attacking the node, and its
                // start logic always picks from the attackers list.
                case NodeEventType.SpaceshipLostPower:
                    this.Category = NodeEventCategory.SpaceInstallationBased;
                    this.CanHitBetrayalRace = true;
                    this.CanHitObscuraRace = true;
                    SetEligibleRacesExcept();
                    this.IsConsideredMinorEvent = false;
                    this.CanHitNonSpacefaring = true;
                    break;
                #endregion
                default:
                    // Any enum value without a case throws here during Initialize. A new event
                    // type therefore needs a constructor case before the game can build the table.
                    throw new Exception( "NodeEventTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
            }
            if ( runExtraLoad )
            {
                // Keys are built from the enum name, for example NodeEventType_Name_Coup and
                // NodeEventType_Desc_Coup.
                this.Name = Language.Current.GetValue( "NodeEventType_Name_" + this.Type );
                this.Description = Language.Current.GetValue( "NodeEventType_Desc_" + this.Type );
                // Per-type icon path Misc/Events/<Type> at 32 pixels. The category icon below is
                // Misc/Events/Categories/<Category> at 24.
                this.NotificationIcon = Game.Instance.LoadImage( "Misc/Events/" + this.Type, 32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                this.CategoryIcon = Game.Instance.LoadImage( "Misc/Events/Categories/" + this.Category, 24, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
                // The pass runs with a null node, month 0 and a null event. Every month case that
                // touches the node checks it for null first, and the default branch logs any type
                // that has no case.
                if ( Game.Instance.IsDeveloperMode )
                    this.DoEventMonthLogic( null, 0, null );//Force a pass to make sure that all of the switches are handled
            }
        }

        /// <summary>
        /// Builds every record from None up to Length. It must run before anything reads Lookup,
        /// and after localization and the game instance exist, since each constructor loads text
        /// and images.
        /// </summary>
        public static void Initialize()
        {
            if ( HasInitialized )
                return;
            // Set before the loop, so a second call returns straight away even if the first is
            // still filling the table.
            HasInitialized = true;
            for ( NodeEventType Type = NodeEventType.None; Type < NodeEventType.Length; Type = ( NodeEventType )( Type + 1 ) )
            {
                Lookup[( int )Type] = new NodeEventTypeData( Type );
            }
        }

        public void PreloadAllImages()
        {
        }

        /// <summary>
        /// Walks the race enum from Acutian up to Length and adds each race not in ExcludeList.
        /// With Burlust and Thoraxian excluded, for example, every other race lands in the list
        /// once, in enum order.
        /// </summary>
        private void SetEligibleRacesExcept( params RaceType[] ExcludeList )
        {
            for ( RaceType Race = RaceType.Acutian; Race < RaceType.Length; Race = ( RaceType )( Race + 1 ) )
            {
                if ( !Configuration.ArrayContains( ExcludeList, Race ) )
                    this.EligibleRaces.Add( Race );
            }
        }

        /// <summary>
        /// Walks the enum instead of copying the argument. Duplicates in List therefore collapse to
        /// one entry, the order follows the enum, and values outside Acutian..Length are dropped.
        /// </summary>
        private void SetEligibleRaces( params RaceType[] List )
        {
            for ( RaceType Race = RaceType.Acutian; Race < RaceType.Length; Race = ( RaceType )( Race + 1 ) )
            {
                if ( Configuration.ArrayContains( List, Race ) )
                    this.EligibleRaces.Add( Race );
            }
        }

        /// <summary>
        /// Adds every planet type from Terrestrial up to Length that ExcludeList does not name, in
        /// enum order.
        /// </summary>
        private void SetEligiblePlanetsExcept( params PlanetType[] ExcludeList )
        {
            for ( PlanetType Planet = PlanetType.Terrestrial; Planet < PlanetType.Length; Planet = ( PlanetType )( Planet + 1 ) )
            {
                if ( !Configuration.ArrayContains( ExcludeList, Planet ) )
                    this.EligiblePlanetTypes.Add( Planet );
            }
        }

        /// <summary>
        /// Returns this event's selection weight for a node, with 0 meaning impossible. Eligibility
        /// filters run first and each can zero the weight. The node's RCI impacts are then summed
        /// into Result, and a per-type switch either returns a fixed number, returns Result, or
        /// adjusts Result and falls through to the final return.
        /// </summary>
        public int GetLikelihoodFor( MetaMapNode Node )
        {
            // The chain checks, in order: outpost or major-node fit, outposts that are player
            // owned, planet-type list, owner-race list, a blocking building, non-spacefaring AI
            // owners, and the Obscura/Betrayal/pirate validity test. The first failure returns 0.
            if ( this.IsForOutposts && Node.TypeData.IsMajorDockableNode )
                return 0;
            else if ( this.IsForOutposts && Node.GetIsPlayerOwned( true ) )
                return 0;
            else if ( !this.IsForOutposts && !Node.TypeData.IsMajorDockableNode )
                return 0;
            else if ( this.EligiblePlanetTypes.Count > 0 && !this.EligiblePlanetTypes.Contains( Node.PlanetTypeData.Type ) )
                return 0;
            else if ( this.EligibleRaces.Count > 0 && !this.EligibleRaces.Contains( Node.Owner.Type ) )
                return 0;
            else if ( this.PreventedBy != NodeBuildingType.None && Node.Buildings[this.PreventedBy] > 0 )
                return 0;
            else if ( !this.CanHitNonSpacefaring && !Node.GetIsPlayerOwned( true ) && !Node.Owner.State.IsSpacefaring )
                return 0;
            else if ( this.GetIsNotCurrentlyValid( Node ) )
                return 0;

            // Starts at 0, so multiplicative or boolean impacts seen before any additive one act
            // on zero.
            int Result = 0;
            // Bars are visited in enum order from Economic, and the order matters. Additive 4 on
            // Economic followed by multiplicative 1.5 on a later bar gives ceil(6) = 6, while the
            // multiplier would yield 0 if it came first.
            for ( RCIBarType RCIType = RCIBarType.Economic; RCIType < RCIBarType.Length; RCIType++ )
            {
                RCIImpactResult ResultType;
                // Asks the node for each bar's event-likelihood impact on this type. ResultType
                // says how to apply the returned value.
                float Val = Node.GetRCIImpact( RCIType, RCIImpact.EventLikelihood, this.Type, out ResultType );
                switch ( ResultType )
                {
                    // Unknown result kinds are treated like None and ignored.
                    default:
                    case RCIImpactResult.None:
                        break;
                    case RCIImpactResult.Additive:
                        // Rounded up per bar, so an impact of 2.1 adds 3.
                        Result += Mathf.CeilToInt( Val );
                        break;
                    case RCIImpactResult.Multiplicative:
                        // Rounds the product up. A running total of 5 scaled by 0.5 gives
                        // ceil(2.5) = 3.
                        Result = Mathf.CeilToInt( Result * Val );
                        break;
                    case RCIImpactResult.Boolean:
                        // A boolean impact ends the calculation with 0 only when the running total
                        // is already 0. A positive total just continues to the next bar.
                        if ( Result == 0 )
                            return 0;//if we're cancelled, then the result is set to 0, as it should be
                        break;
                }
            }

            // Per-type adjustments. Cases that return a constant ignore the RCI total entirely,
            // while cases that break let the adjusted Result fall to the final return.
            switch ( this.Type )
            {
                case NodeEventType.PatritotismRises:
                    // Ignores the RCI total. The weight is 1% of demonstrators plus insurgents,
                    // rounded up: 150 + 50 gives 2, a single one gives 1, and none gives 0.
                    return Mathf.CeilToInt( 0.01f * ( Node.Stockpile[StockpileItemType.AntiFederationDemonstrators] +
                                                      Node.Stockpile[StockpileItemType.AntiFederationInsurgents] ) );
                case NodeEventType.MilitaryProductionSlowDown:
                    // Tenth of the owner's total base armada power, rounded up and capped at 10.
                    // Power 57 gives 6, and power 250 is capped to 10.
                    int GeneralLikelihood = Mathf.CeilToInt( 0.1f * Node.Owner.State.GetTotalBaseArmadaPower() );
                    if ( GeneralLikelihood > 10  )
                        GeneralLikelihood = 10;
                    return GeneralLikelihood;
                
                case NodeEventType.SplinterFactionsAttacking:
                    if ( World.Instance.GetRandomSpacefaringPotentialPiraticalRace( Node.Owner.Type ) == RaceType.None )
                        return 0;
                    return Result;

                //Expansion events
                case NodeEventType.CitizensTurnAgainstSoldiers:
                    // Integer halving when the owner has PassificationGas, so 7 becomes 3. The
                    // next two cases apply the same rule.
                    if ( Node.Owner.State.ResearchedTechs[TechType.PassificationGas] )
                        Result /= 2;
                    break;
                case NodeEventType.WorkersTurnAgainstTheQueen:
                    if ( Node.Owner.State.ResearchedTechs[TechType.PassificationGas] )
                        Result /= 2;
                    break;
                case NodeEventType.SoldierInfightingBrawl:
                    if ( Node.Owner.State.ResearchedTechs[TechType.PassificationGas] )
                        Result /= 2;
                    break;

                case NodeEventType.AncientArtifactFound:

                    // Fixed weight of 3 in any owner state except InternalWar or Warlike, which
                    // block it.
                    switch ( Node.Owner.State.CurrentState )
                    {
                        case RaceStatus.InternalWar:
                        case RaceStatus.Warlike:
                            return 0;
                        default:
                            return 3;
                    }
                // Peacetime-only events: the RCI total is returned unless the owner is at war
                // internally or externally.
                case NodeEventType.PlanetBecomesRecognizedAsTourismHotSpot:
                    switch ( Node.Owner.State.CurrentState )
                    {
                        case RaceStatus.InternalWar:
                        case RaceStatus.Warlike:
                            return 0;
                        default:
                            return Result;
                    }
                case NodeEventType.HousingBoom:
                    switch ( Node.Owner.State.CurrentState )
                    {
                        case RaceStatus.InternalWar:
                        case RaceStatus.Warlike:
                            return 0;
                        default:
                            // Ignores the RCI total. The weight is 24 with any CompactHousing
                            // building and 15 without.
                            if ( Node.Buildings[NodeBuildingType.CompactHousing] > 0 )
                                return 24;
                            return 15;
                    }
                case NodeEventType.BabyBoom:
                    switch ( Node.Owner.State.CurrentState )
                    {
                        case RaceStatus.InternalWar:
                        case RaceStatus.Warlike:
                            return 0;
                        default:
                            return Result;
                    }
                case NodeEventType.SuddenDropInBirthRate:
                    // Wartime-only: outside InternalWar or Warlike the weight is 0, whatever the
                    // RCI impacts.
                    switch ( Node.Owner.State.CurrentState )
                    {
                        case RaceStatus.InternalWar:
                        case RaceStatus.Warlike:
                            Result += 3;//will be ~30% more likely amid wartime
                            return Result;
                        default:
                            return 0;
                    }
                case NodeEventType.GlobalFactoryMalfunction:
                    switch ( Node.Owner.State.CurrentState )
                    {
                        // Unlike the previous case, peacetime keeps the RCI total. War only adds a
                        // bonus.
                        case RaceStatus.InternalWar:
                        case RaceStatus.Warlike:
                            Result += 3;//will be ~30% more likely amid wartime
                            break;
                    }
                    return Result;
                case NodeEventType.NuclearPlantAccident:
                    switch ( Node.Owner.State.CurrentState )
                    {
                        case RaceStatus.InternalWar:
                        case RaceStatus.Warlike:
                            Result += 7;//will be ~70% more likely amid wartime
                            break;
                    }

                    // Each safety tech raises the divisor by one, and the division is on integers.
                    // A total of 10 in wartime becomes 17, and with both techs 17 / 3 gives 5.
                    int Divider = 1;
                    if ( Node.Owner.State.ResearchedTechs[TechType.SaferNuclearPowerGeneration] )
                    {
                        Divider += 1;
                    }
                    if ( Node.Owner.State.ResearchedTechs[TechType.Exp2_Andor_RedundantSafety] )
                    {
                        Divider++;
                    }
                    Result /= Divider;
                    return Result;
                case NodeEventType.BiologicalWeaponTestGoneWrong:
                    switch ( Node.Owner.State.CurrentState )
                    {
                        case RaceStatus.InternalWar:
                        case RaceStatus.Warlike:
                            Result += 10;//will be ~100% more likely amid wartime
                            break;
                    }
                    return Result;
                case NodeEventType.RevoltAgainstTheAristocracy:
                    RaceStatus add = Node.Owner.State.CurrentState;

                    // Only Warlike blocks this. InternalWar still returns the RCI total.
                    if(  add == RaceStatus.Warlike  )
                        return 0;

                    return Result ;
                case NodeEventType.FarmersMassSuicide:

                    // When environmental compatibility is below 1, ceil(-10 × quarter
                    // compatibility) is added. A quarter value of -0.35 adds 4, while a positive
                    // 0.2 adds -2.
                    if ( Node.Owner.State.GetCompatibilityForEventWeightingOnly( RCIBarType.Environmental, Node, RCIImpact.TooNicheToCareAboutIndividuallyReporting_CompatibilityValue ) < 1f )
                        Result += Mathf.CeilToInt( -10f * Node.Owner.State.GetQuarterCompatibilityForEventWeightingOnly( RCIBarType.Environmental, Node, RCIImpact.TooNicheToCareAboutIndividuallyReporting_CompatibilityValue ) );

                    return Result;
                case NodeEventType.PeltianFarmersMassSuicide:

                    // Same compatibility adjustment as FarmersMassSuicide, for the Peltian
                    // variant.
                    if ( Node.Owner.State.GetCompatibilityForEventWeightingOnly( RCIBarType.Environmental, Node, RCIImpact.TooNicheToCareAboutIndividuallyReporting_CompatibilityValue ) < 1f )
                        Result += Mathf.CeilToInt( -10f * Node.Owner.State.GetQuarterCompatibilityForEventWeightingOnly( RCIBarType.Environmental, Node, RCIImpact.TooNicheToCareAboutIndividuallyReporting_CompatibilityValue ) );

                    return Result;

                //industrial events
                case NodeEventType.RepairPartsShortage:
                    // IndustrialAutomation gives full immunity. Otherwise the wartime bonus
                    // applies.
                    if ( Node.Owner.State.ResearchedTechs[TechType.IndustrialAutomation] )
                        return 0;//immunity

                    switch ( Node.Owner.State.CurrentState )
                    {
                        case RaceStatus.InternalWar:
                        case RaceStatus.Warlike:
                            Result += 3;//will be ~30% more likely amid wartime
                            break;
                    }
                    return Result;
                case NodeEventType.GeneralRiseInSuicideRate:
                    switch ( Node.Owner.State.CurrentState )
                    {
                        case RaceStatus.InternalWar:
                        case RaceStatus.Warlike:
                            Result += 4;//will be ~40% more likely amid wartime
                            break;
                    }
                    return Result;
                case NodeEventType.MassRiots:

                    //immunity
                    if ( Node.Buildings[NodeBuildingType.VirtualRealityCenters] > 0 )
                        return 0;

                    // The wartime bonus is added before the PassificationGas halving, so a total
                    // of 6 during war with the tech becomes (6 + 10) / 2 = 8.
                    switch ( Node.Owner.State.CurrentState )
                    {
                        case RaceStatus.InternalWar:
                        case RaceStatus.Warlike:
                            Result += 10;//will be ~100% more likely amid wartime
                            break;
                    }

                    if ( Node.Owner.State.ResearchedTechs[TechType.PassificationGas] )
                        Result /= 2;

                    return Result;
                case NodeEventType.MassBrawls:

                    // The halving is the only adjustment, and nothing blocks this event.
                    if ( Node.Owner.State.ResearchedTechs[TechType.PassificationGas] )
                        Result /= 2;

                    return Result;
                case NodeEventType.DiseaseAppears:
                    // Needs at least one disease the node could catch. If so, the RCI total is
                    // kept by falling to the final return.
                    if ( Node.GetEligibleDiseases( false ).Count <= 0 )
                        return 0;
                    break;
                case NodeEventType.PlanetGainsVaccineForDisease:
                    // Needs a current disease that has a preventing tech and is still eligible for
                    // the node. Any failed check gives 0.
                    if ( Node.CurrentDisease == DiseaseType.None )
                        return 0;
                    if ( Node.CurrentDisease.GetData().PreventedBy == TechType.None )
                        return 0;
                    if ( !Node.CurrentDisease.GetData().GetIsEligibleFor( Node, true ) )
                        return 0;
                    break;
                case NodeEventType.MedicalDoctorsToTheRescue:
                    // Doctors only arrive while the node has a disease.
                    if ( Node.CurrentDisease == DiseaseType.None )
                        return 0;
                    break;
                case NodeEventType.DiseaseRelapse:
                    // A relapse needs no current disease and a non-empty list from the relapse
                    // form of GetEligibleDiseases (argument true).
                    if ( Node.CurrentDisease != DiseaseType.None )
                        return 0;
                    if ( Node.GetEligibleDiseases( true ).Count <= 0 )
                        return 0;
                    break;
                case NodeEventType.TechnologyResearchStagnation:
                    // Impossible when the owner has no researchable tech. The wartime bonus is
                    // added after that check.
                    if ( Node.Owner.State.GetRandomResearchableTechAndTryAgainIfBlankInPriorityGroup( Node.Owner.State.GetEffectiveTechnologyPreference(), TechResearchCategory.None ) == TechType.None )
                        return 0;
                    switch ( Node.Owner.State.CurrentState )
                    {
                        case RaceStatus.InternalWar:
                        case RaceStatus.Warlike:
                            Result += 3;//will be ~30% more likely amid wartime
                            break;
                    }
                    return Result;

                //space installations
                case NodeEventType.NavigationAccidentInstallationCrashesIntoMoon:
                    // The space-installation events use fixed small weights and ignore the RCI
                    // total.
                    return 1;
                case NodeEventType.SuddenCollisionWithSpaceJunk:
                    return 1;
                case NodeEventType.IncomingAsteroid:
                    // AntiMeteorSystem removes this outpost event, and without it the weight is 2.
                    if ( Node.Owner.State.ResearchedTechs[TechType.AntiMeteorSystem] )
                        return 0;//immunity
                    return 2;
                case NodeEventType.DepressurizationEvent:
                    // PressureDoors lower the weight from 3 to 1 but do not prevent the event.
                    if ( Node.Owner.State.ResearchedTechs[TechType.PressureDoors] )
                        return 1;
                    return 3;
                case NodeEventType.RadiationBurst:

                    return 1;

                //environmental events
                case NodeEventType.SmallCreatureBeginsToOverReproduce:
                    // The presence of a named building gives immunity. Otherwise the RCI total
                    // stands, and the next few cases follow the same pattern.
                    if ( Node.Buildings[NodeBuildingType.EcologyStation] > 0 )
                        return 0;//immunity
                    break;
                case NodeEventType.MeteorStrike:
                    if ( Node.Owner.State.ResearchedTechs[TechType.AntiMeteorSystem] )
                        return 0;//immunity
                    // Shares the AntiMeteorSystem immunity with IncomingAsteroid. Otherwise the
                    // weight is a fixed 8.
                    return 8;
                case NodeEventType.GlobalCooling:
                    if ( Node.Buildings[NodeBuildingType.SolettaArray] > 0 )
                        return 0;//immunity
                    break;
                case NodeEventType.GlobalWarming:
                    if ( Node.Buildings[NodeBuildingType.SolarShield] > 0 )
                        return 0;//immunity
                    break;
                case NodeEventType.NewDangerousHallucinogenicDrugCraze:
                    // Fixed weight, unaffected by RCI impacts or techs.
                    return 5;
                case NodeEventType.GeneticTestingLeadsToASuperBreed:
                    // The bound is strict here, so a multiplier of exactly 0.5 passes.
                    // DrugResearchBreakthrough uses <= and rejects 0.5.
                    if ( Node.GetWellbeingMultiplier() < 0.5f )
                        return 0;//Min Well-Being Requirement: 50%
                    // Once both splicing techs are researched the event has nothing left to grant,
                    // so it is removed.
                    if ( Node.Owner.State.ResearchedTechs[TechType.GeneSplicing] && Node.Owner.State.ResearchedTechs[TechType.SuperSplicing] )
                        return 0;
                    break;
                case NodeEventType.ScientificBreakthrough:
                    // Needs a researchable tech and peace. Either missing gives 0.
                    if ( Node.Owner.State.GetRandomResearchableTechAndTryAgainIfBlankInPriorityGroup( Node.Owner.State.GetEffectiveTechnologyPreference(), TechResearchCategory.None ) == TechType.None )
                        return 0;
                    switch ( Node.Owner.State.CurrentState )
                    {
                        case RaceStatus.InternalWar:
                        case RaceStatus.Warlike:
                            return 0;

                        default:
                            return Result;
                    }
                case NodeEventType.RadiationEvent:
                    return 8;
                #region Environment events
                case NodeEventType.IncreasedVolcanicActivity:
                    if ( Node.Buildings[NodeBuildingType.CoreCoolers] > 0 )
                        return 0;//immunity
                    break;
                #endregion
                #region Medical events
                // Exactly 0.5 well-being is rejected here.
                case NodeEventType.DrugResearchBreakthrough:
                    if ( Node.GetWellbeingMultiplier() <= 0.5f )
                        return 0;//Min Well-Being Requirement: 50%
                    break;

                case NodeEventType.AncientArtifactFoundDiseaseSpreads:
                    if ( Node.GetEligibleDiseases( false ).Count <= 0 )
                        return 0;//as long as one of the diseases could naturally spread, we allow this to start

                    // Both artifact outbreaks use a fixed weight of 4 once some disease could
                    // spread.
                    return 4;

                case NodeEventType.AncientArtifactFoundVirusSpreads:
                    if ( Node.GetEligibleDiseases( false ).Count <= 0 )
                        return 0;//as long as one of the diseases could naturally spread, we allow this to start

                    return 4;

                #endregion
                #region Economic events
                // These two types always get 0 from this method, so weight-based selection never
                // picks them.
                case NodeEventType.BountyForResourceType:
                case NodeEventType.DesperateNeedForResourceType:
                #endregion
                    return 0;

                //cancellers
                case NodeEventType.StockMarketCrash:
                    // The listed tech cancels market crashes for its owner.
                    if ( Node.Owner.State.ResearchedTechs[TechType.Exp2_Acutian_BullMarket] )
                        return 0;
                    break;
                #region SpaceInstallation events
                case NodeEventType.KesslerBomb:
                    // Needs at least 150 junk. The weight is then junk / 75 rounded and capped at
                    // 25, so 1000 gives 13 and anything from 1875 upward gives 25.
                    if ( Node.SpaceJunkBuildup < 150 )
                        return 0;
                    return Mathf.Min( Mathf.RoundToInt( Node.SpaceJunkBuildup / 75 ), 25 );
                case NodeEventType.SpaceshipLostPower:
                    // The weight equals the number of armadas attacking the node, so it is 0 when
                    // none are.
                    return Node.GetNumberOfArmadasAttackingMe();
                #endregion

            }

            // Reached by types with no case above and by cases that only adjusted Result before
            // breaking.
            return Result;
        }

        /// <summary>
        /// Applies the one-off effect when an event begins on a node. Types without a case here
        /// have no start effect.
        /// </summary>
        public void DoEventStartLogic( MetaMapNode Node )
        {
            switch ( this.Type )
            {
                case NodeEventType.AncientArtifactFound:
                    //gain technology
                    TechType TechGained = Node.Owner.State.GetRandomResearchableTechAndTryAgainIfBlankInPriorityGroup( Node.Owner.State.GetEffectiveTechnologyPreference(), TechResearchCategory.None );
                    // A TechType.None draw means nothing is unlocked or logged.
                    if ( TechGained != TechType.None )
                    {
                        // The discovery is logged only when the tech is new, on the action log of
                        // the owner of the most compatible owned planet. The unlock below runs
                        // either way.
                        if ( !Node.Owner.State.ResearchedTechs[TechGained] )
                        {
                            MetaMapNode DiscoveryNode = Node.Owner.State.GetMostCompatibleOwnedPlanet();
                            if ( DiscoveryNode != null )
                            {
                                RaceAction newAction = RaceAction.Create( Node.Owner.State, RaceActionType.TechnologyHasBeenDiscoveredFromAncientArtifact );
                                newAction.RelatedTechType = TechGained;
                                DiscoveryNode.Owner.State.PassiveLogAction( newAction );
                            }
                        }
                        Node.Owner.State.UnlockTech( TechGained );
                    }
                    break;
                case NodeEventType.DiseaseAppears:
                    // The node itself picks the disease from its eligible list.
                    Node.InfectWithRandomEligibleDisease();
                    break;
                case NodeEventType.DiseaseRelapse:
                    // Uses the same relapse list that the likelihood check required to be
                    // non-empty, and leaves quietly if it has emptied since.
                    List<DiseaseType> EligibleList = Node.GetEligibleDiseases( true );

                    if ( EligibleList.Count <= 0 )
                        return;

                    // Next(0, Count) picks a uniform index below Count. That disease's own start
                    // logic then runs on this node.
                    EligibleList[Configuration.PermanentRandom.Next( 0, EligibleList.Count )].GetData().DoDiseaseStartLogic( Node );
                    break;
                case NodeEventType.PlanetGainsVaccineForDisease:
                    // Re-checks the disease state because it may have changed since the likelihood
                    // was computed.
                    if ( Node.CurrentDisease == DiseaseType.None )
                        return;
                    if ( Node.CurrentDisease.GetData().PreventedBy == TechType.None )
                        return;
                    // The breakthrough is logged only when the preventing tech is new. The unlock
                    // below runs regardless.
                    if ( !Node.Owner.State.ResearchedTechs[Node.CurrentDisease.GetData().PreventedBy] )
                    {
                        MetaMapNode DiscoveryNode = Node.Owner.State.GetMostCompatibleOwnedPlanet();
                        if ( DiscoveryNode != null )
                        {
                            RaceAction newAction = RaceAction.Create( Node.Owner.State, RaceActionType.TechnologyHasBeenDiscoveredInBreakthrough );
                            newAction.RelatedTechType = Node.CurrentDisease.GetData().PreventedBy;
                            DiscoveryNode.Owner.State.PassiveLogAction( newAction );
                        }
                    }
                    Node.Owner.State.UnlockTech( Node.CurrentDisease.GetData().PreventedBy );
                    break;
                case NodeEventType.NavigationAccidentInstallationCrashesIntoMoon:
                    // The node is only flagged as destroyed here. Handling the flag is left to
                    // code outside this method.
                    Node.HasBeenDestroyedByMetaMapAOE = true;
                    break;
                case NodeEventType.IncomingAsteroid:
                    // The outpost becomes derelict, and the owner re-ranks every armada's
                    // priorities so fleets stop treating it as before.
                    Node.IsDerelict = true;
                    Node.Owner.State.ReevaluateAllArmadaPriorities();
                    break;
                case NodeEventType.DepressurizationEvent:
                    Node.IsDerelict = true;
                    Node.Owner.State.ReevaluateAllArmadaPriorities();
                    break;
                case NodeEventType.MeteorStrike:
                    // Kills 10–45% of the population from GetTotalPopulation(false). For 1000
                    // people and a draw of 0.3, that is 300.
                    Node.KillPopulation( Mathf.CeilToInt( Node.GetTotalPopulation( false ) * Configuration.PermanentRandom.NextFloat( .1f, .45f ) ), false, true, false, false );
                    break;
                case NodeEventType.BiologicalWeaponTestGoneWrong:
                    // Every minority count for every race and minority type, starting from None,
                    // is zeroed first. Half of GetTotalPopulation(true), read after that reset, is
                    // then killed.
                    for ( RaceType Race = RaceType.None; Race < RaceType.Length; Race++ )
                    {
                        for ( MinorityPopulationType MinorityType = MinorityPopulationType.None; MinorityType < MinorityPopulationType.Length; MinorityType++ )
                        {
                            Node.MinorityPopulation[Race][MinorityType] = 0;
                        }
                    }
                    Node.KillPopulation( Node.GetTotalPopulation( true ) / 2, false, true, true, false );
                    break;
                case NodeEventType.GeneticTestingLeadsToASuperBreed:

                    // Each splicing tech is logged as a breakthrough only if it is still
                    // unresearched. Both unlocks below run unconditionally.
                    if ( !Node.Owner.State.ResearchedTechs[TechType.GeneSplicing] )
                    {
                        MetaMapNode DiscoveryNode = Node.Owner.State.GetMostCompatibleOwnedPlanet();
                        if ( DiscoveryNode != null )
                        {
                            RaceAction newAction = RaceAction.Create( Node.Owner.State, RaceActionType.TechnologyHasBeenDiscoveredInBreakthrough );
                            newAction.RelatedTechType = TechType.GeneSplicing;
                            DiscoveryNode.Owner.State.PassiveLogAction( newAction );
                        }
                    }

                    if ( !Node.Owner.State.ResearchedTechs[TechType.SuperSplicing] )
                    {
                        MetaMapNode DiscoveryNode = Node.Owner.State.GetMostCompatibleOwnedPlanet();
                        if ( DiscoveryNode != null )
                        {
                            RaceAction newAction = RaceAction.Create( Node.Owner.State, RaceActionType.TechnologyHasBeenDiscoveredInBreakthrough );
                            newAction.RelatedTechType = TechType.SuperSplicing;
                            DiscoveryNode.Owner.State.PassiveLogAction( newAction );
                        }
                    }

                    Node.Owner.State.UnlockTech( TechType.GeneSplicing );
                    Node.Owner.State.UnlockTech( TechType.SuperSplicing );
                    break;
                case NodeEventType.ScientificBreakthrough:
                    // Unlike the artifact case, the breakthrough is always logged, and on the node
                    // owner's own state rather than on the most compatible planet.
                    TechType BreakthroughTech = Node.Owner.State.GetRandomResearchableTechAndTryAgainIfBlankInPriorityGroup( Node.Owner.State.GetEffectiveTechnologyPreference(), TechResearchCategory.None );
                    Node.Owner.State.UnlockTech( BreakthroughTech );

                    RaceAction BreakthroughAction = RaceAction.Create( Node.Owner.State, RaceActionType.TechnologyHasBeenDiscoveredInBreakthrough );
                    BreakthroughAction.RelatedTechType = BreakthroughTech;
                    Node.Owner.State.PassiveLogAction( BreakthroughAction );
                    break;
                #region Environment events

                case NodeEventType.RadiationEvent:
                    // Robotic owners lose 5–15% of their people. Everyone else instead takes a
                    // flat -15 shift on Economic.
                    if ( Node.Owner.IsRobotic )
                        Node.KillPopulation( Mathf.CeilToInt( Node.GetTotalPopulation( false ) * Configuration.PermanentRandom.NextFloat( .05f, .15f ) ), false, true, false, false );
                    else
                        Node.ShiftRCIValue( RCIBarType.Economic, -15, false );
                    break;
                #endregion
                #region Medical events
                // Both artifact outbreaks infect the node and cut Medical by 20 at once.
                case NodeEventType.AncientArtifactFoundDiseaseSpreads:
                    Node.InfectWithRandomEligibleDisease();
                    Node.ShiftRCIValue( RCIBarType.Medical, -20, false );//2x
                    break;

                case NodeEventType.AncientArtifactFoundVirusSpreads:
                    Node.InfectWithRandomEligibleDisease();
                    Node.ShiftRCIValue( RCIBarType.Medical, -20, false );//2x
                    break;
                #endregion
                #region Economic events
                case NodeEventType.BountyForResourceType:
                    List<PlanetRawResourceType> BountyAbleResources = new List<PlanetRawResourceType>();
                    // Candidates are the raw resources, from Cesium upward, with less than 5000
                    // stored. One is picked at random as the event's resource, and the counter is
                    // set to 10 whether or not one was found.
                    for ( PlanetRawResourceType Type = PlanetRawResourceType.Cesium; Type < PlanetRawResourceType.Length; Type++ )
                    {
                        if ( Node.GetStoredResourceAmount( Type ) >= 5000 )
                            continue;
                        BountyAbleResources.Add( Type );
                    }
                    if ( BountyAbleResources.Count > 0 )
                        Node.CurrentEvent.RelatedResource = BountyAbleResources[Configuration.PermanentRandom.Next( 0, BountyAbleResources.Count )];
                    Node.CurrentEvent.Counter = 10;
                    break;
                case NodeEventType.DesperateNeedForResourceType:
                    // Candidates must have under 1000 stored and no incoming trade route. A
                    // candidate is kept only if some planet passes both skip tests in the scan. If
                    // several candidates are kept, one is picked at random.
                    List<PlanetRawResourceType> NeedyAbleResources = new List<PlanetRawResourceType>();
                    for ( PlanetRawResourceType Type = PlanetRawResourceType.Cesium; Type < PlanetRawResourceType.Length; Type++ )
                    {
                        if ( Node.GetStoredResourceAmount( Type ) >= 1000 )
                            continue;
                        if ( Node.GetIncomingTradeRouteCount( Type ) > 0 )
                            continue;

                        int Distance = 10 - Node.GetStoredResourceAmount( Type ) / 100;
                        Distance++;
                        bool foundOtherPlanet = false;
                        // Once foundOtherPlanet is set, the delegate returns at once for each
                        // remaining planet. A planet is skipped when its outgoing-route max is at
                        // least its outgoing count, or when the node's list of possible routes
                        // with it is non-empty.
                        World.Instance.DoForPlanets( delegate ( MetaMapNode planet )
                              {
                                  if ( foundOtherPlanet )
                                      return;
                                  if ( planet.GetOutgoingTradeRouteMax( Type ) >= planet.GetOutgoingTradeRouteCount( Type ) )
                                      return;
                                  if ( Node.GetMayFormTradeRouteWith( planet ).Count > 0 )
                                      return;
                                  foundOtherPlanet = true;
                              } );
                        if ( foundOtherPlanet )
                            NeedyAbleResources.Add( Type );
                    }
                    if ( NeedyAbleResources.Count > 0 )
                        Node.CurrentEvent.RelatedResource = NeedyAbleResources[Configuration.PermanentRandom.Next( 0, NeedyAbleResources.Count )];
                    break;
                #endregion
                #region SpaceInstallation events
                case NodeEventType.KesslerBomb:
                    // Adds 500 junk first. If there are defenders, the strongest one loses half
                    // its base power, rounded up, so base 7 loses 4.
                    Node.SpaceJunkBuildup += 500;
                    if ( Node.DefenseArmadas.Count > 0 )
                    {
                        Armada Strongest = Node.DefenseArmadas[Node.DefenseArmadas.Count - 1];
                        // The scan starts from the last armada and moves toward index 0. Because
                        // the test is strictly less-than, ties keep the armada with the higher
                        // index.
                        for ( int I = Node.DefenseArmadas.Count - 2; I >= 0; I-- ) //Search for the strongest armada
                        {
                            if ( Strongest.GetEffectivePowerLevel() < Node.DefenseArmadas[I].GetEffectivePowerLevel() )
                            {
                                Strongest = Node.DefenseArmadas[I];
                            }
                        }
                        Strongest.LosePower( Mathf.CeilToInt( (float)Strongest.BasePowerLevel / 2 ) );
                    }
                    break;
                case NodeEventType.SpaceshipLostPower:
                    // Finds the strongest attacker the same way as the KesslerBomb scan. Under the
                    // effect the power comparison compiles to a pick of the strongest, not the
                    // weakest.
                    Armada Strongest2 = Node.CurrentlyUnderAttackBy_Armadas[Node.CurrentlyUnderAttackBy_Armadas.Count - 1];
                    for ( int I = Node.CurrentlyUnderAttackBy_Armadas.Count - 2; I >= 0; I-- ) //Search for the strongest armada
                    {
                        if ( Strongest2.GetEffectivePowerLevel() < Node.CurrentlyUnderAttackBy_Armadas[I].GetEffectivePowerLevel() )
                        {
                            Strongest2 = Node.CurrentlyUnderAttackBy_Armadas[I];
                        }
                    }
                    // Population × attacker base power × a draw from 0.001 to 0.003, rounded up.
                    // For 2,000,000 people, power 50 and a draw of 0.002, that is 200,000, which a
                    // protection multiplier of 2 then halves to 100,000.
                    int CasualtiesFromSpaceship = Mathf.CeilToInt( Node.GetTotalPopulation( true ) * Strongest2.BasePowerLevel * Configuration.PermanentRandom.NextFloat( 0.001f, 0.003f ) );
                    CasualtiesFromSpaceship = Mathf.CeilToInt( CasualtiesFromSpaceship / Node.GetAntiBombingProtectionMultiplier_Population() );
                    // The kill is clamped to between 10,000 and 10,000,000, so even a tiny result
                    // kills 10,000. The attacker then loses all of its base power.
                    Node.KillPopulation( Mathf.Clamp( CasualtiesFromSpaceship, 10000, 10000000 ), true, true, true, true );
                    Strongest2.LosePower( Strongest2.BasePowerLevel );
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Checked every step. Returning true tells the caller to end the event now, which happens
        /// whenever it has become invalid for the node. Otherwise two types do per-step work and
        /// the method returns false.
        /// </summary>
        public bool DoEventStepLogic( MetaMapNode Node )
        {
            if ( this.GetIsNotCurrentlyValid( Node ) )
                return true; //End immediately.
            switch ( this.Type )
            {
                case NodeEventType.PlanetBecomesRecognizedAsTourismHotSpot:
                    //convert refugees to expatriates
                    if ( Node != null )
                    {
                        // Refugees of every race from Acutian upward are moved into the expatriate
                        // count. Races with no minority entry on this node are skipped.
                        for ( RaceType OtherRace = RaceType.Acutian; OtherRace < RaceType.Length; OtherRace++ )
                        {
                            if ( Node.MinorityPopulation[OtherRace] == null )
                                continue;

                            Node.MinorityPopulation[OtherRace][MinorityPopulationType.Expatriate] += Node.MinorityPopulation[OtherRace][MinorityPopulationType.Refugee];
                            Node.MinorityPopulation[OtherRace][MinorityPopulationType.Refugee] = 0;
                        }
                    }
                    break;
                case NodeEventType.DesperateNeedForResourceType:
                    if ( Node != null )
                    {
                        // When any incoming route carries the event's resource, the node ends the
                        // event with false and the scan stops. The method still returns false
                        // afterwards.
                        Node.DoForTradeRoutes( delegate( TradeRoute Route, MetaMapNode Partner, PlanetRawResourceType Incoming, PlanetRawResourceType Outgoing )
                        {
                            if ( Incoming == Node.CurrentEvent.RelatedResource )
                            {
                                Node.EndCurrentEvent( false );
                                return ProcessorDelegateReturnType.Break;
                            }
                            else
                                return ProcessorDelegateReturnType.Continue;
                        } );
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Shared by GetLikelihoodFor and DoEventStepLogic. It blocks events without the matching
        /// flag on Obscura-invaded or Betrayal-controlled owners, and SplinterFactionsAttacking
        /// when no pirate race can be drawn.
        /// </summary>
        private bool GetIsNotCurrentlyValid( MetaMapNode Node )
        {
            if ( !this.CanHitObscuraRace && Node.Owner.State.IsObscuraInvadedRace )
                return true;
            else if ( !this.CanHitBetrayalRace && Node.Owner.State.IsBetrayalControlledRace )
                return true;
            switch ( this.Type )
            {
                case NodeEventType.SplinterFactionsAttacking:
                    if ( World.Instance.GetRandomSpacefaringPotentialPiraticalRace( Node.Owner.Type ) == RaceType.None )
                        return true;
                    break;
            }
            return false;
        }

        /// <summary>
        /// Applies one month of an active event. Many cases end the event early by lowering
        /// Event.CurrentEventRemainingMonths. The developer-mode constructor pass calls this with a
        /// null node and event, which is why node work sits behind null checks.
        /// </summary>
        public void DoEventMonthLogic( MetaMapNode Node, int Month, NodeEvent Event )
        {
            switch ( this.Type )
            {
                case NodeEventType.PatritotismRises:
                    if ( Node != null )
                    {
                        // With no civilians left the event is ended, and conversion still runs
                        // with 0. Otherwise a fifth of civilians, rounded down, become ground
                        // soldiers, so 23 civilians move 4.
                        if ( Node.Population[ProfessionType.Civilians] == 0 )
                            Event.CurrentEventRemainingMonths = 0;

                        int AmountToConvert = Node.Population[ProfessionType.Civilians] / 5;
                        Node.Population[ProfessionType.Civilians] -= AmountToConvert;
                        Node.Population[ProfessionType.GroundSoldiers] += AmountToConvert;
                    }
                    break;
                case NodeEventType.SoldiersStrike:
                    if ( Node != null )
                    {
                        // A tenth of soldiers return to civilian life, rounded down but at least 1
                        // while any remain. So 7 soldiers move 1, and 0 soldiers end the event.
                        if ( Node.Population[ProfessionType.GroundSoldiers] == 0 )
                            Event.CurrentEventRemainingMonths = 0;

                        int AmountToConvert = Node.Population[ProfessionType.GroundSoldiers] / 10;
                        if ( AmountToConvert <= 0 && !( Node.Population[ProfessionType.GroundSoldiers] < 1 ) )//if not below 1
                            AmountToConvert = 1;                        

                        Node.Population[ProfessionType.GroundSoldiers] -= AmountToConvert;
                        Node.Population[ProfessionType.Civilians] += AmountToConvert;

                        if ( AmountToConvert <= 0 &&  Event != null )
                            Event.CurrentEventRemainingMonths = 0;

                    }
                    break;
                case NodeEventType.SplinterFactionsAttacking:
                    if ( Node != null )
                    {
                        // Looks for a pirate fleet that is scheduled to fight this node, docked at
                        // it and holding an armada. Only the first such fleet with base power
                        // below 97 gets +3, so power never passes 99. A fleet at 97 or more is
                        // skipped, and if nothing qualifies a new fleet spawns.
                        bool foundFleetToBuff = false;
                        World.Instance.DoForNodesMeeting( null, delegate ( MetaMapNode node )
                              {
                                  if ( foundFleetToBuff )
                                      return;
                                  if ( node.TypeData.Type != MetaMapNodeType.PirateFleet )
                                      return;
                                  if ( node.ScheduledAutoResolveCombatWithNodeID != Node.PrimaryKeyID )
                                      return;
                                  if ( node.GetNodeIsDockedAt( false, false ) != Node )
                                      return;
                                  if ( node.DefenseArmadas.Count <= 0 )
                                      return;//I think this should really never happen, but perhaps through save editing or something
                                  if ( node.DefenseArmadas[0].BasePowerLevel >= 97 )
                                      return;//don't pass max
                                  node.DefenseArmadas[0].AddPower( 3 );
                                  foundFleetToBuff = true;
                              } );
                        if ( !foundFleetToBuff )
                        {
                            // A new fleet from a random pirate-capable race appears at the node's
                            // location with 1 to 3 as its population arguments. Its combat against
                            // this node is scheduled at once.
                            RaceType PirateFaction = World.Instance.GetRandomSpacefaringPotentialPiraticalRace( Node.Owner.Type );//The race IS a spacefaring race
                            if ( PirateFaction != RaceType.None )
                            {
                                //Add a new fleet
                                MetaMapNode NewFleet = MetaMapNode.CreateNewOnServerOnly( MetaMapNodeType.PirateFleet, Node.Location, PirateFaction.GetData() );
                                NewFleet.PopulateAsPirateEsqueFleet( 1, 3 );
                                //show it's jumping to attack here
                                NewFleet.ScheduleAutoResolveCombatAgainst( Node );
                            }
                        }
                        // Next(0, 100) yields 0–99, so 10 of 100 values destroy a random building
                        // each month.
                        if ( Configuration.PermanentRandom.Next( 0, 100 ) < 10 )
                            Node.DestroyRandomBuilding();//no protection
                    }
                    break;

                case NodeEventType.HousingBoom:
                    if ( Node != null )
                    {
                        // Each month raises PublicOrder and lowers Environmental by small fixed
                        // amounts.
                        Node.ShiftRCIValue( RCIBarType.PublicOrder, 0.8f, false );//was 4
                        Node.ShiftRCIValue( RCIBarType.Environmental, -.264f, false );//was 1.32
                    }
                    break;
                case NodeEventType.RepairPartsShortage:
                    if ( Node != null )
                    {
                        // This event only affects robotic owners. Others have the event cut to one
                        // last month, while robotic owners lose 3 people and some Medical each
                        // month.
                        if ( !Node.Owner.IsRobotic )
                        {
                            if ( Event != null && Event.CurrentEventRemainingMonths > 1 )
                                Event.CurrentEventRemainingMonths = 1;//100% chance to end after this
                        }
                        else
                        {
                            Node.KillPopulation( 3, false, true, false, false );
                            Node.ShiftRCIValue( RCIBarType.Medical, -0.4f, false );//~3x
                        }
                    }
                    break;
                case NodeEventType.GeneralRiseInSuicideRate:
                    if ( Node != null )
                    {
                        // The reverse split: robotic owners see the event end, and others lose 1
                        // person and some Medical each month.
                        if ( Node.Owner.IsRobotic )
                        {
                            if ( Event != null && Event.CurrentEventRemainingMonths > 1 )
                                Event.CurrentEventRemainingMonths = 1;//100% chance to end after this
                        }
                        else
                        {
                            // DrugRehabilitationProgram takes an extra month off the remaining
                            // time, so the event ends sooner.
                            if ( Node.Owner.State.ResearchedTechs[TechType.DrugRehabilitationProgram] )
                                Event.CurrentEventRemainingMonths--;
                            Node.KillPopulation( 1, false, true, false, false );
                            Node.ShiftRCIValue( RCIBarType.Medical, -.24f, false );//~2x
                        }
                    }
                    break;
                case NodeEventType.MassRiots:
                    if ( Node != null )
                    {
                        // Riots lower only PublicOrder, by 1.6 each month.
                        Node.ShiftRCIValue( RCIBarType.PublicOrder, -1.6f, false );//was 6.4
                    }
                    break;
                case NodeEventType.MassBrawls:
                    if ( Node != null )
                    {
                        // Brawls lower PublicOrder twice as much as riots, by 3.2 a month.
                        Node.ShiftRCIValue( RCIBarType.PublicOrder, -3.2f, false );//was 12.8
                    }
                    break;
                case NodeEventType.MedicalDoctorsToTheRescue:
                    if ( Node != null )
                    {
                        if ( Node.Owner.IsRobotic )
                        {
                            if ( Event != null && Event.CurrentEventRemainingMonths > 1 )
                                Event.CurrentEventRemainingMonths = 1;//100% chance to end after this
                        }
                        else
                        {
                            // Cures a fifth of the node's literal Medical impact, rounded up. A
                            // value of 12 cures 3, and zero or negative values cure nobody.
                            int Result = Mathf.CeilToInt( Node.GetRCIImpact( RCIBarType.Medical, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue ) / 5 );
                            if ( Result > 0 )
                                Node.CureInfected( Result );
                        }
                    }
                    break;
                case NodeEventType.WidespreadFlooding:
                    if ( Node != null )
                    {
                        Node.ShiftRCIValue( RCIBarType.Environmental, -.80f, false );//was 3.2
                        // Either AntiGravSuit or PersonalJetPacks prevents the deaths. Without
                        // both, 0.8% die each month, 80 of 10,000.
                        if ( !Node.Owner.State.ResearchedTechs[TechType.AntiGravSuit] )
                        {
                            if ( !Node.Owner.State.ResearchedTechs[TechType.PersonalJetPacks] )
                                Node.KillPopulation( Mathf.CeilToInt( Node.GetTotalPopulation( false ) * .01f * .80f ), false, true, false, false );
                        }
                    }
                    break;
                #region Environment events
                case NodeEventType.IncreasedVolcanicActivity:
                    if ( Node != null )
                    {
                        Node.ShiftRCIValue( RCIBarType.Environmental, -.40f, false );
                        // Kills 3.2% a month, 320 of 10,000, with no tech or building protection
                        // here.
                        Node.KillPopulation( Mathf.CeilToInt( Node.GetTotalPopulation( false ) * .04f * .80f ), false, true, false, false );
                    }
                    break;

                #endregion
                #region Medical events
                case NodeEventType.DrugResearchBreakthrough:
                    if ( Node != null )
                    {
                        // Robotic owners end the event at once. Everyone else gains 1.6 Medical
                        // each month.
                        if ( Node.Owner.IsRobotic )
                        {
                            if ( Event != null && Event.CurrentEventRemainingMonths > 1 )
                                Event.CurrentEventRemainingMonths = 1;//100% chance to end after this
                        }
                        else
                            Node.ShiftRCIValue( RCIBarType.Medical, 1.6f, false );//was 6.4

                    }
                    break;
                case NodeEventType.SignificantMedicalBreakthrough:
                    if ( Node != null )
                    {
                        // Same robotic rule as the breakthrough above, but with a larger Medical
                        // gain of 4.
                        if ( Node.Owner.IsRobotic )
                        {
                            if ( Event != null && Event.CurrentEventRemainingMonths > 1 )
                                Event.CurrentEventRemainingMonths = 1;//100% chance to end after this
                        }
                        else
                            Node.ShiftRCIValue( RCIBarType.Medical, 4f, false );//was 16

                    }
                    break;
                case NodeEventType.DrugResearchGoneBadKillsMillions:
                    if ( Node != null )
                    {
                        if ( Node.Owner.IsRobotic )
                        {
                            if ( Event != null && Event.CurrentEventRemainingMonths > 1 )
                                Event.CurrentEventRemainingMonths = 1;//100% chance to end after this
                        }
                        else
                        {
                            Node.ShiftRCIValue( RCIBarType.Medical, -4f, false );//was 16
                            // Kills between 2.4% and 48% of the population each month: a draw from
                            // 0.03 to 0.6, scaled by 0.8.
                            Node.KillPopulation( Mathf.CeilToInt( Node.GetTotalPopulation( false ) * Configuration.PermanentRandom.NextFloat( 0.03f, 0.6f ) * 0.8f ), false, true, false, false );
                        }
                    }
                    break;
                #endregion
                #region Economic events
                case NodeEventType.ResourceMotherloadFound:
                    if ( Node != null )
                    {
                        // Only resources generating at least 200 a month qualify. One of them gets
                        // ceil(200 × 0.2) = 40 added to storage each month, and none qualifying
                        // means no effect.
                        List<PlanetRawResourceType> StockedResources = new List<PlanetRawResourceType>();
                        for ( PlanetRawResourceType Type = PlanetRawResourceType.Cesium; Type < PlanetRawResourceType.Length; Type++ )
                        {
                            if ( Node.ResourceGenerationPerMonth[Type] < 200 )
                                continue;
                            StockedResources.Add( Type );
                        }
                        if ( StockedResources.Count <= 0 )
                            return; //there's nothing to do here
                        Node.AddToStoredResourceAmount( StockedResources[Configuration.PermanentRandom.Next( 0, StockedResources.Count )], Mathf.CeilToInt( 200 * 0.2f ) );
                    }
                    break;
                case NodeEventType.SeaLevelDropping:
                    if ( Node != null )
                    {
                        Node.ShiftRCIValue( RCIBarType.Environmental, -1.6f, false ); //was 3.20f
                        // All owners lose Environmental, but only Boarine owners also lose 2.4% of
                        // their people.
                        if ( Node.Owner.Type == RaceType.Boarine )
                            Node.KillPopulation( Mathf.CeilToInt( Node.GetTotalPopulation( false ) * .03f * .80f ), false, true, false, false );
                    }
                    break;

                case NodeEventType.SmallCreatureBeginsToOverReproduce:
                    if ( Node != null )
                    {
                        Node.ShiftRCIValue( RCIBarType.Environmental, -1.6f, false );//was 0.8
                        // Acutian owners gain Economic while everyone else loses the same amount.
                        // Peltian owners also lose 2.4% of their people.
                        if ( Node.Owner.Type == RaceType.Acutian )
                            Node.ShiftRCIValue( RCIBarType.Economic, 0.8f, false );//was 3.2
                        else
                            Node.ShiftRCIValue( RCIBarType.Economic, -.8f, false );
                        if ( Node.Owner.Type == RaceType.Peltian )
                            Node.KillPopulation( Mathf.CeilToInt( Node.GetTotalPopulation( false ) * .03f * .80f ), false, true, false, false );
                    }
                    break;
                case NodeEventType.PlantlifeIsSurging:
                    if ( Node != null )
                    {
                        Node.ShiftRCIValue( RCIBarType.Environmental, 4f, false );//was 1.6
                        // Environmental always rises. Economic goes up 2.4 for Peltian owners and
                        // down 2.4 for everyone else.
                        if ( Node.Owner.Type == RaceType.Peltian )
                            Node.ShiftRCIValue( RCIBarType.Economic, 2.4f, false );
                        else
                            Node.ShiftRCIValue( RCIBarType.Economic, -2.4f, false );

                    }
                    break;
                case NodeEventType.DisappearingRainforest:
                    if ( Node != null )
                    {
                        Node.ShiftRCIValue( RCIBarType.Environmental, -4f, false ); //was 1.6
                        Node.ShiftRCIValue( RCIBarType.Economic, 0.8f, false );//was 3.2
                        // Robotic owners are spared the Medical loss but still take the
                        // Environmental and Economic shifts.
                        if ( !Node.Owner.IsRobotic )
                            Node.ShiftRCIValue( RCIBarType.Medical, -4f, false );//was 1.6
                    }
                    break;
                case NodeEventType.GlobalCooling:
                    if ( Node != null )
                    {
                        // Boarine owners gain Environmental and Medical from cooling, and every
                        // other race loses Environmental.
                        if ( Node.Owner.Type == RaceType.Boarine )
                        {
                            Node.ShiftRCIValue( RCIBarType.Environmental, 4f, false );
                            Node.ShiftRCIValue( RCIBarType.Medical, 4f, false );//was 1.6
                        }
                        else
                            Node.ShiftRCIValue( RCIBarType.Environmental, -2.4f, false );//was 0.8f
                    }
                    break;
                case NodeEventType.GlobalWarming:
                    if ( Node != null )
                    {
                        // The warming counterpart: Burlust owners benefit and everyone else loses
                        // Environmental.
                        if ( Node.Owner.Type == RaceType.Burlust )
                        {
                            Node.ShiftRCIValue( RCIBarType.Environmental, 4f, false );
                            Node.ShiftRCIValue( RCIBarType.Medical, 4f, false );//was 1.6
                        }
                        else
                            Node.ShiftRCIValue( RCIBarType.Environmental, -2.4f, false );//was 0.8f
                    }
                    break;
                case NodeEventType.NewDangerousHallucinogenicDrugCraze:
                    if ( Node != null )
                    {
                        if ( Node.Owner.IsRobotic )
                        {
                            if ( Event != null && Event.CurrentEventRemainingMonths > 1 )
                                Event.CurrentEventRemainingMonths = 1;//100% chance to end after this
                        }
                        else
                        {
                            // DrugRehabilitationProgram shortens the event by one extra month each
                            // month.
                            if ( Node.Owner.State.ResearchedTechs[TechType.DrugRehabilitationProgram] )
                                Event.CurrentEventRemainingMonths--;
                            // Next(6, 9) yields 6, 7 or 8, scaled to 4.8, 5.6 or 6.4. A coin flip
                            // sets the sign, and the same signed amount goes to both PublicOrder
                            // and Medical.
                            float Delta = Configuration.PermanentRandom.Next( 6, 9 ) * 0.8f; //was 18-27
                            if ( Configuration.PermanentRandom.NextBool() )
                                Delta = -Delta;
                            Node.ShiftRCIValue( RCIBarType.PublicOrder, Delta, false );//was 2.4x
                            Node.ShiftRCIValue( RCIBarType.Medical, Delta, false );//was 2.4x
                        }
                    }
                    break;
                case NodeEventType.MassInsanityHitsThePlanet:
                    if ( Node != null )
                    {
                        // Only PublicOrder is touched, at the same monthly rate as MassBrawls.
                        Node.ShiftRCIValue( RCIBarType.PublicOrder, -3.2f, false );//was 12.8
                    }
                    break;

                #endregion
                #region Economic events
                // Booms add 1.6 Economic a month and crashes take 1.6 away. The next six cases
                // form symmetric pairs.
                case NodeEventType.StockMarketBoom:
                    if ( Node != null )
                        Node.ShiftRCIValue( RCIBarType.Economic, 1.6f, false );//was 6.4
                    break;
                case NodeEventType.StockMarketCrash:
                    if ( Node != null )
                        Node.ShiftRCIValue( RCIBarType.Economic, -1.6f, false );
                    break;
                case NodeEventType.AgroSharesBoom:
                    if ( Node != null )
                        Node.ShiftRCIValue( RCIBarType.Economic, 1.6f, false );
                    break;
                case NodeEventType.AgroSharesCrash:
                    if ( Node != null )
                        Node.ShiftRCIValue( RCIBarType.Economic, -1.6f, false );
                    break;
                case NodeEventType.CasinoProfiteeringBoom:
                    if ( Node != null )
                        Node.ShiftRCIValue( RCIBarType.Economic, 1.6f, false );
                    break;
                case NodeEventType.BacklashAgainstCasinos:
                    if ( Node != null )
                        Node.ShiftRCIValue( RCIBarType.Economic, -1.6f, false );
                    break;
                case NodeEventType.LargeScaleBankingFailure:
                    // The harshest monthly Economic drop among the economic events.
                    if ( Node != null )
                        Node.ShiftRCIValue( RCIBarType.Economic, -8f, false );//was 32
                    break;
                case NodeEventType.BlueCollarWorkersWidespreadStrike:
                    if ( Node != null )
                        Node.ShiftRCIValue( RCIBarType.Economic, -5.6f, false );//was 22.4
                    break;
                case NodeEventType.PlagueOfLocusts:
                    if ( Node != null )
                    {
                        // Locusts cut three bars by the same amount each month.
                        Node.ShiftRCIValue( RCIBarType.Economic, -3.2f, false );//was 12.8
                        Node.ShiftRCIValue( RCIBarType.Medical, -3.2f, false );//was 12.8
                        Node.ShiftRCIValue( RCIBarType.Environmental, -3.2f, false );//was 12.8
                    }
                    break;
                case NodeEventType.PlanetBecomesRecognizedAsTourismHotSpot:
                    if ( Node != null )
                    {
                        //everyone gets a reduction in attitude changes for being welcoming of tourists
                        Node.Owner.State.DoForRaces( delegate( RaceState OtherRace )
                              {
                                  switch ( OtherRace.TypeData.Type )
                                  {
                                      case RaceType.Burlust:
                                      case RaceType.Thoraxian://vampires and super rabid dogs are unwelcoming toward tourists
                                          break;
                                      default:
                                          if ( OtherRace != Node.Owner.State && !OtherRace.GetIsAttacking( Node.Owner.State ) && !Node.Owner.State.GetIsAttacking( OtherRace ) )
                                              OtherRace.ShiftAttitude( Node.Owner.Type, AttitudeFactorType.LovesYourTourism, 0.8f, false );
                                          break;
                                  }
                              } );
                    }
                    break;
                #endregion
                #region Residential events
                case NodeEventType.NuclearPlantAccident:
                    if ( Node != null )
                    {
                        // A draw from NextInclus(5, 10) scaled by 0.8 and rounded, so a draw of 7
                        // gives 6 deaths, alongside a monthly Environmental loss.
                        int Casualties = Mathf.RoundToInt( Configuration.PermanentRandom.NextInclus( 5, 10 ) * 0.8f );//was 5,25
                        Node.KillPopulation( Casualties, true, true, true, false );
                        Node.ShiftRCIValue( RCIBarType.Environmental, -5.6f, false );//was 22.4
                    }
                    break;
                
                case NodeEventType.RevoltAgainstTheAristocracy:
                    if ( Node != null )
                        Node.KillPopulation( Mathf.CeilToInt( Node.GetTotalPopulation( true ) / 250 * 0.8f), false, true, true, false );//was 500
                    break;
                case NodeEventType.FarmersMassSuicide:
                    if ( Node != null )
                    {
                        // DrugRehabilitationProgram shortens this event by an extra month each
                        // month, like the suicide-rate event.
                        if ( Node.Owner.State.ResearchedTechs[TechType.DrugRehabilitationProgram] )
                            Event.CurrentEventRemainingMonths--;
                        Node.KillPopulation( Mathf.CeilToInt( Node.GetTotalPopulation( true ) / 250 * 0.8f), false, true, true, false );//was 500
                        Node.ShiftRCIValue( RCIBarType.Economic, -1.6f, false );//was 6.4f;
                    }
                    break;
                case NodeEventType.PeltianFarmersMassSuicide:
                    if ( Node != null )
                    {
                        if ( Node.Owner.State.ResearchedTechs[TechType.DrugRehabilitationProgram] )
                            Event.CurrentEventRemainingMonths--;
                        // The Peltian variant divides by 75 instead of 250, so 7,500 people lose
                        // 80 each month, and its Economic hit is three times larger.
                        Node.KillPopulation( Mathf.CeilToInt( Node.GetTotalPopulation( true ) / 75 * 0.8f ), false, true, true, false );//was 100
                        Node.ShiftRCIValue( RCIBarType.Economic, -4.8f, false );//was 19.2f;
                    }
                    break;
                #endregion
               
                //industrial events
                #region Environment events
                case NodeEventType.Wildfires:
                    if ( Node != null )
                    {
                        // Wildfires kill 1–5% of the population each month and change no RCI bar.
                        Node.KillPopulation( Mathf.CeilToInt( Node.GetTotalPopulation( false ) * Configuration.PermanentRandom.NextFloat( 0.01f, 0.05f ) ), false, true, false, false );
                    }
                    break;
                case NodeEventType.Typhoon:
                    if ( Node != null )
                    {
                        Node.ShiftRCIValue( RCIBarType.Environmental, -1.6f, false );//was 6.4
                        // A typhoon kills the same 1–5% as wildfires and also lowers
                        // Environmental.
                        Node.KillPopulation( Mathf.CeilToInt( Node.GetTotalPopulation( false ) * Configuration.PermanentRandom.NextFloat( 0.01f, 0.05f ) ), false, true, false, false );
                    }
                    break;
                #endregion
                #region Medical events
                case NodeEventType.ShortageOfDoctors:
                    if ( Node != null )
                    {
                        // A slow Medical drain that no tech or race check changes.
                        Node.ShiftRCIValue( RCIBarType.Medical, -.125f, false );//was 0.5
                    }
                    break;

                #endregion
                case NodeEventType.CitizensTurnAgainstSoldiers:
                    if ( Node != null )
                    {
                        // Removes one personnel transport if any are stocked. While more than one
                        // soldier remains, it also kills one soldier and one person from the
                        // general population.
                        if ( Node.Stockpile[StockpileItemType.PersonnelTransports] >= 1 )
                            Node.Stockpile[StockpileItemType.PersonnelTransports]--;
                        if ( Node.Population[ProfessionType.GroundSoldiers] > 1 )
                        {
                            Node.KillPopulation( ProfessionType.GroundSoldiers, 1, false, true, false, false );
                            Node.KillPopulation( 1, false, true, true, false );
                        }
                    }
                    break;
                case NodeEventType.Coup:
                    if ( Node != null )
                    {
                        // The upper bound is exclusive, so the shift is -5 to 4. A shift of zero
                        // or more uses the positive coup factor, and a negative shift uses the
                        // negative one.
                        int randomShift = Configuration.PermanentRandom.Next(-5, 5);
                        // The owner's attitude toward each race that DoForRacesMeeting visits is
                        // shifted by the same random amount. Each month the coup also kills one
                        // soldier and two other people.
                        World.Instance.DoForRacesMeeting( null, delegate ( RaceState Race )
                              {
                                  Node.Owner.State.ShiftAttitude( Race.TypeData.Type, ( randomShift >= 0 ) ? AttitudeFactorType.OurCoupPositive : AttitudeFactorType.OurCoupNegative, randomShift, false );//was 2.4% increments
                              } );
                        Node.KillPopulation( ProfessionType.GroundSoldiers, 1, false, true, false, false ); //was 500,1000
                        Node.KillPopulation( 2, false, true, true, false );//was 50,250
                    }
                    break;
                case NodeEventType.WorkersTurnAgainstTheQueen:
                    if ( Node != null )
                    {
                        // Runs the hive queen's death logic only while the node still has a queen.
                        if ( Node.HiveQueen != null )
                            Node.DoHiveQueenDeathLogic( false, false );
                    }
                    break;
                case NodeEventType.SoldierInfightingBrawl:
                    if ( Node != null )
                    {
                        // Kills 2 soldiers and 2 others each month. A 5% roll then threatens a
                        // warlord: 30% of those hit the prime warlord, and a coin flip picks
                        // between the two others. That is 1.5% a month for the prime and 1.75%
                        // each for the others.
                        Node.KillPopulation( ProfessionType.GroundSoldiers, 2, false, true, false, false );
                        Node.KillPopulation( 2, false, true, true, false );//was 15,150

                        if ( Configuration.PermanentRandom.Next(0, 100) < 5 )
                        {
                            if ( Configuration.PermanentRandom.Next( 0, 100 ) < 30 )
                                Node.DoBurlustWarlordDeathLogic( Node.GetPrimeBurlustWarlord(), false, false, true, false );
                            else if ( Configuration.PermanentRandom.NextBool() )
                                Node.DoBurlustWarlordDeathLogic( Node.GetFirstNonPrimeBurlustWarlord(), false, false, true, false );
                            else
                                Node.DoBurlustWarlordDeathLogic( Node.GetSecondNonPrimeBurlustWarlord(), false, false, true, false );
                        }
                    }
                    break;
                case NodeEventType.AncientArtifactFound:
                case NodeEventType.BiologicalWeaponTestGoneWrong:
                case NodeEventType.DiseaseAppears:
                case NodeEventType.PlanetGainsVaccineForDisease:
                case NodeEventType.DiseaseRelapse:
                case NodeEventType.NavigationAccidentInstallationCrashesIntoMoon:
                case NodeEventType.SuddenCollisionWithSpaceJunk:
                case NodeEventType.IncomingAsteroid:
                case NodeEventType.DepressurizationEvent:
                case NodeEventType.GeneticTestingLeadsToASuperBreed:
                case NodeEventType.ScientificBreakthrough:
                case NodeEventType.RadiationEvent:
                case NodeEventType.AncientArtifactFoundDiseaseSpreads:
                case NodeEventType.AncientArtifactFoundVirusSpreads:
                case NodeEventType.MeteorStrike:
                case NodeEventType.SpaceshipLostPower:
                    // One-shot events do all their work in DoEventStartLogic. Capping the
                    // remaining months at 1 makes them end after this month.
                    if ( Event != null )
                    {
                        if ( Event.CurrentEventRemainingMonths > 1 )
                            Event.CurrentEventRemainingMonths = 1;//100% chance to end after this
                    }
                    break;
                // Listed here so they skip the default branch's log line. Their effects come from
                // the rule fields or the start logic.
                case NodeEventType.MilitaryProductionSlowDown:
                case NodeEventType.BabyBoom:
                case NodeEventType.SuddenDropInBirthRate:
                case NodeEventType.GlobalFactoryMalfunction:
                case NodeEventType.TechnologyResearchStagnation:
                case NodeEventType.RadiationBurst:
                case NodeEventType.PollutionOvertakesPlanet:
                case NodeEventType.BountyForResourceType:
                case NodeEventType.DesperateNeedForResourceType:
                    //no automatic logic currently
                    break;
                case NodeEventType.KesslerBomb:
                    // With defenders present, one chosen at random loses 5 power each month.
                    // Without any, the junk field grows by 10 instead.
                    if ( Node == null ) return;
                    if ( Node.DefenseArmadas.Count > 0 ) //SHOOT!
                    {
                        Armada Defender = Node.DefenseArmadas[Configuration.PermanentRandom.Next( 0, Node.DefenseArmadas.Count )];
                        Defender.LosePower( 5 );
                    }
                    else //Expand that orbit garbage field!
                    {
                        Node.SpaceJunkBuildup += 10;
                    }
                    break;
                case NodeEventType.Drought:
                    if ( Node != null )
                    {
                        // Drought costs Environmental and kills 0.8% a month, 80 of 10,000.
                        Node.ShiftRCIValue( RCIBarType.Environmental, -.8f, false );
                        Node.KillPopulation( Mathf.CeilToInt( Node.GetTotalPopulation( false ) * .01f * .80f ), false, true, false, false );
                    }
                    break;
                default:
                    // Any type without a case logs a line every month it is active, and also
                    // during the developer-mode constructor pass.
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "No DoEventMonthLogic defined for " + this.Type, Verbosity.Displayed );
                    break;
            }
        }

        /// <summary>
        /// Only DesperateNeedForResourceType has an end effect. Expiring normally costs 50 Economic
        /// and 25 PublicOrder, and any other ending costs nothing.
        /// </summary>
        public void DoEventEndLogic( MetaMapNode Node, bool FromNormalExpiration )
        {
            switch ( this.Type )
            {
                case NodeEventType.DesperateNeedForResourceType:
                    if ( FromNormalExpiration )
                    {
                        Node.ShiftRCIValue( RCIBarType.Economic, -50, false );
                        Node.ShiftRCIValue( RCIBarType.PublicOrder, -25, false );
                    }
                    break;
            }
        }
    }
