/*
 * Builds one read-only record per RaceActionType that holds the action's rules, duration, slot,
 * text, icon and sounds, and scores whether a given race may take the action and how strongly.
 * Initialize fills the static Lookup table by running the constructor once for every enum value
 * below Length. The constructor's switch sets the per-type fields, then loads localized text from
 * Language.Current and an icon through Game.Instance, so both must be ready before Initialize
 * runs. GetChoiceWeight first gathers every reason the action is blocked for a RaceState into one
 * static list shared by every instance, and returns 0 if that list is not empty. Otherwise a
 * second switch turns the race's current state into an integer weight, and the attitude-spreading
 * actions consult GetIsValid for their extra conditions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every field is readonly, so each per-type value has to be assigned inside the constructor's
/// switch. After construction an instance never changes and only answers questions about a
/// RaceState.
/// </summary>
public class RaceActionTypeData
{
    //can't do a clean initialize for this one way or the other, given how messilly it accesses Language and all
    public static RaceActionTypeData[] Lookup = new RaceActionTypeData[(int)RaceActionType.Length];
    /// <summary>
    /// Guards Initialize so the table is built once. A second call returns without rebuilding the
    /// entries or reloading their text and icons.
    /// </summary>
    private static bool HasInitialized = false;
    public static void Initialize()
    {
        if (HasInitialized)
            return;
        // The flag is raised before the loop runs. A later call therefore returns at once, even if
        // an earlier run stopped partway through because the constructor threw.
        HasInitialized = true;
        // Walks every enum value below Length, so each slot of Lookup (sized
        // (int)RaceActionType.Length) is filled. The slot for None also gets an instance, and that
        // instance is marked IsInvalid.
        for ( RaceActionType i = RaceActionType.None; i < RaceActionType.Length; i++ )
        {
            Lookup[(int)i] = new RaceActionTypeData(i);
        }
    }
    public void PreloadAllImages()
    {
    }

    /// <summary>
    /// Sets the type-specific fields through one large switch. Then, for valid types only, it loads
    /// the localized Name, Description and DescriptionOnStart plus a 32-pixel notification icon,
    /// and rewrites named placeholders in the text. A type with no case throws, so every new
    /// RaceActionType value needs a case here before Initialize runs.
    /// </summary>
    public RaceActionTypeData(RaceActionType Type)
    {
        this.Type = Type;
        // isValidAction gates the text and icon loading at the end of the constructor. Types
        // marked invalid here get neither, so their Name and descriptions keep their initial
        // values and NotificationIcon stays unassigned.
        bool isValidAction = true;
        // Any enum value whose name starts with Deprecated is marked invalid without going through
        // the switch. This keeps retired values away from the default case that throws.
        if (this.Type.ToString().StartsWith("Deprecated"))
        {
            IsInvalid = true;
            isValidAction = false;
        }
        else
            switch ( this.Type )
            {
                // None and Length return straight away, skipping even the month rounding below.
                // Length never reaches this point from Initialize, because its loop stops one
                // value short of it.
                case RaceActionType.None:
                case RaceActionType.Length:
                    isValidAction = false;
                    IsInvalid = true;
                    return;
                #region buildableMetaMapNodes
                case RaceActionType.BuildManufacturingOutpost:
                    // Outposts may only be started while the race is Normal, Crowded, or in one of
                    // the two truce states. GetChoiceWeight compares Race.CurrentState against
                    // this list.
                    this.SetRequiredRaceStatus(RaceStatus.Normal,RaceStatus.Crowded,RaceStatus.Truce,RaceStatus.UneasyTruce);
                    this.ConstructsThisType = MetaMapNodeType.ManufacturingOutpost;
                    // Build times differ by outpost kind: 45 months here, 135 for the military
                    // outpost and 90 for the science outpost.
                    this.BaseMonthsToComplete = 45;
                    LogType = RaceActionLogType.OnEnd;
                    // Keeps Obscura-invaded races from choosing to build outposts. GetChoiceWeight
                    // reports this case with the ExcludesRace reason code.
                    NeverDoneByObscura = true;
                    break;
                case RaceActionType.BuildMilitaryOutpost:
                    this.SetRequiredRaceStatus(RaceStatus.Normal, RaceStatus.Crowded, RaceStatus.Truce, RaceStatus.UneasyTruce);
                    this.ConstructsThisType = MetaMapNodeType.MilitaryOutpost;
                    this.BaseMonthsToComplete = 135;
                    LogType = RaceActionLogType.OnEnd;
                    NeverDoneByObscura = true;
                    break;
                case RaceActionType.BuildScienceOutpost:
                    this.SetRequiredRaceStatus(RaceStatus.Normal, RaceStatus.Crowded, RaceStatus.Truce, RaceStatus.UneasyTruce);
                    this.ConstructsThisType = MetaMapNodeType.ScienceOutpost;
                    this.BaseMonthsToComplete = 90;
                    LogType = RaceActionLogType.OnEnd;
                    NeverDoneByObscura = true;
                    break;
                #endregion
                #region technology
                case RaceActionType.ResearchNewShipTechnology:
                    this.BaseMonthsToComplete = 30;
                    LogType = RaceActionLogType.OnEnd;
                    break;
                case RaceActionType.DevelopSpacefaringTechnology:
                    // Setting RequiresSpacefaringTech to false makes GetChoiceWeight reject this
                    // action for races that are already spacefaring. The action is therefore
                    // offered only before a race reaches space.
                    this.RequiresSpacefaringTech  = false;
                    LogType = RaceActionLogType.OnEnd;
                    IsConsideredMinorAction = true;
                    break;
                case RaceActionType.SendSpyProbesToSpacefaringPlanets:
                    // Like the development action above, this one is limited to races that are not
                    // yet spacefaring. It also occupies the Military slot instead of the default
                    // Civic slot.
                    this.RequiresSpacefaringTech = false;
                    this.NeverProgresses = true;
                    LogType = RaceActionLogType.OnEnd;
                    IsConsideredMinorAction = true;
                    Slot = RaceActionSlot.Military;
                    break;
                #endregion
                #region attacks
                case RaceActionType.Old_InternalWar:
                    // Valid only while the race's status is InternalWar. The attack-declared sound
                    // set plays when the action starts.
                    this.SetRequiredRaceStatus(RaceStatus.InternalWar);
                    this.PriorityTier = 1;
                    LogType = RaceActionLogType.OnBegin;
                    SoundsOnStart = Configuration.ActionTypeSounds_AttackDeclared;
                    break;
                #endregion
                #region race-based
                // Each Spread action is limited to its own race through RequiresRace. The
                // remaining conditions (alliance, cooldown and attitudes) live in GetIsValid,
                // which GetChoiceWeight calls for these eight types.
                case RaceActionType.BurlustSpreadHate:
                    this.BaseMonthsToComplete = 30;
                    this.RequiresRace.Add(RaceType.Burlust);
                    LogType = RaceActionLogType.OnBegin;
                    Slot = RaceActionSlot.Military;
                    break;
                case RaceActionType.AndorSpreadLove:
                    this.BaseMonthsToComplete = 30;
                    this.RequiresRace.Add(RaceType.Andor);
                    LogType = RaceActionLogType.OnBegin;
                    break;
                case RaceActionType.EvuckSpreadMistrust:
                    this.BaseMonthsToComplete = 30;
                    this.RequiresRace.Add(RaceType.Evuck);
                    LogType = RaceActionLogType.OnBegin;
                    Slot = RaceActionSlot.Military;
                    break;
                case RaceActionType.ThoraxianSpreadFear:
                    this.BaseMonthsToComplete = 30;
                    this.RequiresRace.Add(RaceType.Thoraxian);
                    LogType = RaceActionLogType.OnBegin;
                    Slot = RaceActionSlot.Military;
                    break;
                case RaceActionType.PeltianSpreadCalm:
                    this.BaseMonthsToComplete = 30;
                    this.RequiresRace.Add(RaceType.Peltian);
                    LogType = RaceActionLogType.OnBegin;
                    break;
                case RaceActionType.SkylaxianSpreadScience:
                    this.BaseMonthsToComplete = 30;
                    this.RequiresRace.Add(RaceType.Skylaxian);
                    LogType = RaceActionLogType.OnBegin;
                    break;
                case RaceActionType.AcutianSpreadIndustry:
                    this.BaseMonthsToComplete = 30;
                    this.RequiresRace.Add(RaceType.Acutian);
                    LogType = RaceActionLogType.OnBegin;
                    break;
                case RaceActionType.BoarineSpreadDefenses:
                    this.BaseMonthsToComplete = 30;
                    this.RequiresRace.Add(RaceType.Boarine);
                    LogType = RaceActionLogType.OnBegin;
                    Slot = RaceActionSlot.Military;
                    break;
                #endregion
                #region Major
                case RaceActionType.EvuckGasGiantIgnition:
                    // 240 * 60 gives 14400. GetChoiceWeight blocks the action while
                    // World.Instance.GetGameSecond() is below that value.
                    this.InvalidUntilGameSecond = 240 * 60;
                    this.RequiresRace.Add(RaceType.Evuck);
                    // Any one of the four listed planet types is enough. GetChoiceWeight stops at
                    // the first listed type the race holds.
                    this.RequiresPlanetType.Add(PlanetType.DenseTurbulent);
                    this.RequiresPlanetType.Add(PlanetType.EquatorialRing);
                    this.RequiresPlanetType.Add(PlanetType.GaussGasGiant);
                    this.RequiresPlanetType.Add(PlanetType.HypertonicGasGiant);
                    // Together with RequiresOnlyOnePlanetHeld, this makes the action available
                    // only to a race that holds exactly one planet and is under attack from a far
                    // superior foe.
                    this.RequiresUnderAttackFromFarSuperiorFoe = true;
                    this.RequiresOnlyOnePlanetHeld = true;
                    this.BaseMonthsToComplete = 60;
                    // 100 * 8 evaluates to 800.
                    this.DoesMetaMapAOEOnCompletion = 100 * 8;
                    this.PriorityTier = 2;
                    IsDrasticAction = true;
                    NeverStopsUnlessLosesAllRequiredPlanetTypes = true;
                    CausesLossOfMembershipFromAllAlliances = true;
                    LogType = RaceActionLogType.OnBeginAndEnd;
                    SoundsOnStart = Configuration.ActionTypeSounds_ReallyBadThing;
                    Slot = RaceActionSlot.Military;
                    break;
                // Besides the Acutian and Warlike requirements, this is an attack action, so
                // Race.GetMayGoToWar must allow war. ConstructsOutOfMoon also makes
                // GetChoiceWeight demand an owned planet with uncolonized moons.
                case RaceActionType.BuildAcutianPlanetCracker:
                    this.InvalidUntilGameSecond = 240 * 60;
                    this.IsAttackAction = true;
                    this.RequiresRace.Add(RaceType.Acutian);
                    this.SetRequiredRaceStatus(RaceStatus.Warlike);
                    this.BaseMonthsToComplete = 60;
                    this.ConstructsOutOfMoon = MetaMapNodeType.PlanetCracker;
                    this.UsesPopulationToProduce = true;
                    this.NeedsTargetEnemyPlanet = true;
                    this.PriorityTier = 2;
                    IsDrasticAction = true;
                    NeverStopsUnlessHasNoMoons = true;
                    RequiresUnderAttackFromFarSuperiorFoe = true;
                    LogType = RaceActionLogType.OnBeginAndEnd;
                    SoundsOnStart = Configuration.ActionTypeSounds_ReallyBadThing;
                    Slot = RaceActionSlot.Military;
                    break;
                #endregion
                #region AI attacks
                // All of these attack kinds share one configuration. In GetChoiceWeight they weigh
                // 1 only when re-checking an action already under way, and 0 as a fresh choice.
                case RaceActionType.Old_AttackingPlanet:
                case RaceActionType.Old_PeltianSuicideBombers:
                case RaceActionType.Attack_BurlustTurmoil:
                case RaceActionType.Attack_BoarineBacklashAfterAssassination:
                case RaceActionType.Attack_PreyOnCriticallyWeakPlanet:
                case RaceActionType.Attack_TargetOfOpportunity:
                case RaceActionType.Attack_LowAttitude:
                case RaceActionType.Attack_UtterHatred:
                case RaceActionType.AttackPlanetV2:
                    this.IsAttackAction = true;
                    this.SetRequiredRaceStatus(RaceStatus.Warlike, RaceStatus.Crowded, RaceStatus.Normal, RaceStatus.UneasyTruce);
                    this.BaseMonthsToComplete = 30;
                    this.NeedsTargetEnemyPlanet = true;
                    this.SendsShipsAtTarget = true;
                    LogType = RaceActionLogType.OnBegin;
                    SoundsOnStart = Configuration.ActionTypeSounds_AttackDeclared;
                    Slot = RaceActionSlot.Military;
                    break;
                // These two differ from the group above only in IsAtBehestOfPlayerOrHonorResponse.
                // GetChoiceWeight passes that flag to Race.GetMayGoToWar when it asks whether the
                // race may go to war.
                case RaceActionType.Attack_HonorResponse:
                case RaceActionType.Attack_HydralRequest:
                    this.IsAttackAction = true;
                    this.IsAtBehestOfPlayerOrHonorResponse = true;
                    this.SetRequiredRaceStatus(RaceStatus.Warlike, RaceStatus.Crowded, RaceStatus.Normal, RaceStatus.UneasyTruce);
                    this.BaseMonthsToComplete = 30;
                    this.NeedsTargetEnemyPlanet = true;
                    this.SendsShipsAtTarget = true;
                    LogType = RaceActionLogType.OnBegin;
                    SoundsOnStart = Configuration.ActionTypeSounds_AttackDeclared;
                    Slot = RaceActionSlot.Military;
                    break;
                #endregion
                #region in-race
                // The three population actions need Normal status and must not be under attack
                // from a far superior foe. RequiresNonRobotic on cloning and breeding, and
                // RequiresRobotic on self-assembly, split them between organic and robotic races.
                case RaceActionType.CloningProgram:
                    this.SetRequiredRaceStatus(RaceStatus.Normal);
                    this.RequiresNotUnderAttack = true;
                    this.BaseMonthsToComplete = 30;
                    this.CloningRate = 5;
                    this.RequiresNonRobotic = true;
                    LogType = RaceActionLogType.OnEnd;
                    IsConsideredMinorAction = true;
                    break;
                case RaceActionType.BreedingFrenzy:
                    this.SetRequiredRaceStatus(RaceStatus.Normal);
                    this.RequiresNotUnderAttack = true;
                    this.BaseMonthsToComplete = 30;
                    this.BirthRateMultiplierDelta = 3f;
                    this.RequiresNonRobotic = true;
                    LogType = RaceActionLogType.OnEnd;
                    IsConsideredMinorAction = true;
                    break;
                case RaceActionType.SelfAssemblyProgram:
                    this.SetRequiredRaceStatus(RaceStatus.Normal);
                    this.RequiresNotUnderAttack = true;
                    this.BaseMonthsToComplete = 30;
                    this.BirthRateMultiplierDelta = 3f;
                    this.RequiresRobotic = true;
                    LogType = RaceActionLogType.OnEnd;
                    IsConsideredMinorAction = true;
                    break;
                case RaceActionType.PiteousPlight:
                    this.CausesPity = true;
                    this.PriorityTier = 1;
                    LogType = RaceActionLogType.OnBegin;
                    IsConsideredMinorAction = true;
                    break;
                case RaceActionType.PiraticalExodus:
                    // 60 * 60 gives 3600 game seconds before the action can be chosen.
                    InvalidUntilGameSecond = 60 * 60;
                    // Through the helper below, this requires any race from Acutian up to Length
                    // except Andor and Thoraxian.
                    this.SetRequiredRacesExcludes(RaceType.Andor, RaceType.Thoraxian);
                    this.PriorityTier = 1;
                    // Mathf.CeilToInt(300f) is simply 300.
                    AddsPirateBaseEveryXMonths = Mathf.CeilToInt ( 300f );
                    LogType = RaceActionLogType.OnBegin;
                    Slot = RaceActionSlot.Military;
                    break;
                #endregion
                #region passive/logging only
                // PassiveLoggedOnly types only record events for the log. GetChoiceWeight adds
                // CV_Action_PassiveLoggedOnly for them, so their weight as a choice is always 0.
                case RaceActionType.Andor_DestroyAssassins:
                    LogType = RaceActionLogType.PassiveLoggedOnly;
                    SoundsOnStart = Configuration.EventSounds_ExplosiveEvent;
                    break;
                case RaceActionType.SurrenderedPlanet:
                case RaceActionType.WentDownFightingOnPlanet:
                case RaceActionType.LostPlanetToResistanceFighters:
                    LogType = RaceActionLogType.PassiveLoggedOnly;
                    PlayAlternateSoundsIfNoMorePlanetsLeft = true;
                    SoundsOnStart = Configuration.ActionTypeSounds_LostPlanet;
                    break;
                case RaceActionType.BecomeSpacefaringViaSmuggling:
                case RaceActionType.RaceBecomesSpacefaringOnOwn:
                    LogType = RaceActionLogType.PassiveLoggedOnly;
                    SoundsOnStart = Configuration.ActionTypeSounds_RaceBecomesSpacefaring;
                    break;
                case RaceActionType.FormedFederation:
                case RaceActionType.JoinedFederation:
                    LogType = RaceActionLogType.PassiveLoggedOnly;
                    SoundsOnStart = Configuration.ActionTypeSounds_FederationHappiness;
                    break;
                case RaceActionType.FormedSolarAxisPact:
                case RaceActionType.FormedFearEmpire:
                case RaceActionType.FormedThoraxianProtectorate:
                case RaceActionType.FormedUnionOfIndependentStates:
                case RaceActionType.FormedTrifectaOfSuperiority:
                case RaceActionType.BetrayedAndLeftTheFederation:
                case RaceActionType.DevolvedIntoSmugglerEmpire:
                case RaceActionType.FormedSocietyOfGentlepersons:
                case RaceActionType.FormedPerfectUtopia:
                case RaceActionType.FormedTechnocracy:
                    LogType = RaceActionLogType.PassiveLoggedOnly;
                    SoundsOnStart = Configuration.ActionTypeSounds_BadAlliance;
                    break;
                case RaceActionType.AttackedPlayerNode:
                case RaceActionType.AttackedNonPlayerNode:
                    LogType = RaceActionLogType.PassiveLoggedOnly;
                    SoundsOnStart = Configuration.ActionTypeSounds_AttackDeclared;
                    break;
                case RaceActionType.TechnologyHasBeenResearched:
                case RaceActionType.ScouredPopulationAndCapturedPlanet:
                case RaceActionType.CapturedPlanet:
                case RaceActionType.RecapturedPlanetViaResistanceFighters:
                case RaceActionType.FailedAttackOnPlayerOutpsot:
                case RaceActionType.DestroyedOutpost:
                case RaceActionType.DestroyedPlayerOutpost:
                case RaceActionType.NewQuest:
                case RaceActionType.FailedQuest:
                case RaceActionType.QuestIgnored:
                case RaceActionType.NewHydralSignal:
                case RaceActionType.NewHomeworldSignal:
                case RaceActionType.NewPirateConvoySignal:
                case RaceActionType.LeftUnionOfIndependentStates:
                case RaceActionType.LeftSolarAxisPact:
                case RaceActionType.LeftTrifectaOfSuperiority:
                case RaceActionType.QuestCanceled:
                case RaceActionType.QuestRejected:
                case RaceActionType.TechnologyHasBeenGifted:
                case RaceActionType.TechnologyHasBeenStolen:
                case RaceActionType.TechnologyHasBeenDiscoveredInBreakthrough:
                case RaceActionType.TechnologyHasBeenLearnedViaRawResourceExpenditure:
                case RaceActionType.TechnologyGiftedFromPlayer:
                case RaceActionType.TechnologyHasBeenResearchedWithPlayer:
                case RaceActionType.TechnologyHasBeenDiscoveredFromAncientArtifact:
                case RaceActionType.TechnologyHasBeenGiftedBecauseOfAlliance:
                case RaceActionType.FearEmpireHasFallen:
                case RaceActionType.TheMireFound:
                case RaceActionType.TheMireLost:
                case RaceActionType.TheArkFound:
                case RaceActionType.TheArkLost:
                case RaceActionType.LostRuins:
                case RaceActionType.CapturedRuins:
                case RaceActionType.LostOutpost:
                case RaceActionType.CapturedOutpost:
                case RaceActionType.PirateBaseFormed_DyingRaceEscapesOutposts:
                case RaceActionType.PirateBaseFormed_DyingRace:
                case RaceActionType.PirateBaseFormed_PlanetEscapees:
                case RaceActionType.PirateBaseFormed_OutpostEscapees:
                case RaceActionType.PirateBaseFormed_PiraticalExodus:
                case RaceActionType.PirateBaseFormed_MartialLaw:
                case RaceActionType.PirateBaseFormed_SpacefaringAndDislikesHydral:
                case RaceActionType.PirateBaseFormed_500mAFA:
                case RaceActionType.PirateBaseFormed_PirateEmpire:
                case RaceActionType.PirateBaseFormed_TerriblePublicOrder:
                case RaceActionType.PirateBaseFormed_TerribleEconomy:
                case RaceActionType.PirateBaseFormed_TerribleMedical:
                case RaceActionType.PirateBaseFormed_TerribleEnvironmental:
                case RaceActionType.LeftSocietyOfGentlepersons:
                case RaceActionType.LeftPerfectUtopia:
                case RaceActionType.TechnocracyHasFallen:
                    LogType = RaceActionLogType.PassiveLoggedOnly;
                    break;
                case RaceActionType.CaughtDisease_MaggotPox:
                case RaceActionType.CaughtDisease_Teethworms:
                case RaceActionType.CaughtDisease_BlackBubbles:
                case RaceActionType.CaughtDisease_Redrash:
                case RaceActionType.CaughtDisease_PlumpingTubers:
                case RaceActionType.CaughtVirus_i42:
                case RaceActionType.CaughtVirus_LxA:
                case RaceActionType.CaughtVirus_Adai4870:
                case RaceActionType.CaughtDisease_TheFuzz:
                case RaceActionType.KillInformant:
                    SoundsOnStart = Configuration.ActionTypeSounds_ReallyBadThing;
                    LogType = RaceActionLogType.PassiveLoggedOnly;
                    break;
                #endregion
                #region passive minor
                case RaceActionType.SkylaxianElection:
                case RaceActionType.HiveQueenMoodSwing:
                case RaceActionType.HiveQueenMoonRemainsStable:
                case RaceActionType.BoarineRegentDiesFromOldAge:
                case RaceActionType.AndorElection:
                    LogType = RaceActionLogType.PassiveLoggedOnly;
                    // These minor passive events also set
                    // SkipsNotificationSidebarIfNotSpacefaring. Every field a case leaves unset
                    // keeps the default declared with it further down.
                    this.SkipsNotificationSidebarIfNotSpacefaring = true;
                    IsConsideredMinorAction = true;
                    break;
                #endregion
                #region DLC2
                // The DLC actions set NeverPickRandomly. GetChoiceWeight does not read that flag
                // itself and still weighs this type 1 once its 180-month cooldown has passed.
                case RaceActionType.EvuckInfectEnemyPlanet:
                    this.BaseMonthsToComplete = 30;
                    this.RequiresRace.Add(RaceType.Evuck);
                    this.NeverPickRandomly = true;
                    LogType = RaceActionLogType.OnEnd;
                    SoundsOnStart = Configuration.ActionTypeSounds_ReallyBadThing;
                    Slot = RaceActionSlot.Military;
                    break;
                case RaceActionType.EvuckTechnologySpyProbes:
                    this.BaseMonthsToComplete = 30;
                    this.RequiresRace.Add(RaceType.Evuck);
                    this.NeverPickRandomly = true;
                    LogType = RaceActionLogType.OnEnd;
                    Slot = RaceActionSlot.Military;
                    break;
                case RaceActionType.Quarantine:
                    this.BaseMonthsToComplete = 30;
                    this.RequiresNonRobotic = true;
                    this.NeverPickRandomly = true;
                    this.HasQuarantineEffect = true;
                    // The quarantine pair share identical values apart from the robotic
                    // requirement: a birth-rate factor of 0.3 and a science factor of 0.75. A
                    // diseased planet is what gives them weight.
                    this.BirthRateMultiplierDelta = 0.3f;
                    this.ScienceMultiplierDelta = 0.75f;
                    LogType = RaceActionLogType.OnBegin;
                    IsConsideredMinorAction = true;
                    Slot = RaceActionSlot.Special;
                    break;
                case RaceActionType.Antivirus:
                    this.BaseMonthsToComplete = 30;
                    this.RequiresRobotic = true;
                    this.NeverPickRandomly = true;
                    this.HasQuarantineEffect = true;
                    this.BirthRateMultiplierDelta = 0.3f;
                    this.ScienceMultiplierDelta = 0.75f;
                    LogType = RaceActionLogType.OnBegin;
                    IsConsideredMinorAction = true;
                    Slot = RaceActionSlot.Special;
                    break;
                #endregion
                #region materials
                // Each surplus action changes one multiplier by a positive factor. The multiplier
                // fields it does not set stay at their -1 default.
                case RaceActionType.SurplusMolybdenum_BioengineeringFoodBoost:
                    this.BaseMonthsToComplete = 30;
                    this.NeverPickRandomly = true;
                    this.BirthRateMultiplierDelta = 2f;
                    LogType = RaceActionLogType.OnBegin;
                    Slot = RaceActionSlot.Special;
                    break;
                case RaceActionType.SurplusCesium_MedicalMiracles:
                    this.BaseMonthsToComplete = 30;
                    this.NeverPickRandomly = true;
                    this.DeathRateMultiplier = 0.5f;
                    LogType = RaceActionLogType.OnBegin;
                    Slot = RaceActionSlot.Special;
                    break;
                case RaceActionType.SurplusXenotime_ManufacturingOverdrive:
                    this.BaseMonthsToComplete = 30;
                    this.NeverPickRandomly = true;
                    this.ManufacturingMultiplierDelta = 2f;
                    LogType = RaceActionLogType.OnBegin;
                    Slot = RaceActionSlot.Special;
                    break;
                case RaceActionType.SurplusPerovskite_EnhancedResearch:
                    this.BaseMonthsToComplete = 30;
                    this.NeverPickRandomly = true;
                    this.ScienceMultiplierDelta = 2f;
                    LogType = RaceActionLogType.OnBegin;
                    Slot = RaceActionSlot.Special;
                    break;
                case RaceActionType.SurplusTerbium_SuperchargedSpacePower:
                    this.BaseMonthsToComplete = 30;
                    this.NeverPickRandomly = true;
                    this.SpacePowerMultiplier = 1.5f;
                    LogType = RaceActionLogType.OnBegin;
                    Slot = RaceActionSlot.Special;
                    break;
                case RaceActionType.SurplusUranium_ExplosiveGroundFirepower:
                    this.BaseMonthsToComplete = 30;
                    this.NeverPickRandomly = true;
                    this.GroundPowerMultiplier = 2.5f;
                    LogType = RaceActionLogType.OnBegin;
                    Slot = RaceActionSlot.Special;
                    break;
                #endregion
                #region inter/private-race
                case RaceActionType.Privateering:
                    // Two checks apply here. The required-race list holds every race except Andor
                    // and Thoraxian, and ExcludesRace adds Andor and Skylaxian. GetChoiceWeight
                    // tests both, so both must pass.
                    this.SetRequiredRacesExcludes(RaceType.Andor, RaceType.Thoraxian);
                    this.BaseMonthsToComplete = 30;
                    this.ExcludesRace.Add(RaceType.Andor);
                    this.ExcludesRace.Add(RaceType.Skylaxian);
                    this.HaltsRCITrendsWith = AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow_Privateering;
                    LogType = RaceActionLogType.OnBegin;
                    IsConsideredMinorAction = true;
                    Slot = RaceActionSlot.Military;
                    break;
                case RaceActionType.ReinvestmentPeriod:
                    this.BaseMonthsToComplete = 30;
                    this.ExcludesRace.Add(RaceType.Burlust);
                    this.HaltsRCITrendsWith = AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow_ReinvestmentPeriod;
                    this.ManufacturingMultiplierDelta = 0.5f;
                    LogType = RaceActionLogType.OnBegin;
                    IsConsideredMinorAction = true;
                    break;
                case RaceActionType.HarvestSpaceJunk:
                    this.BaseMonthsToComplete = 30;
                    LogType = RaceActionLogType.OnBegin;
                    IsConsideredMinorAction = true;
                    break;
                case RaceActionType.MassDieOff:
                    this.BaseMonthsToComplete = 30;
                    RequiresNonRobotic = true;
                    HaltsRCITrendsWith = AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow_MassDieOff;
                    DeathRateMultiplier = 3f;
                    LogType = RaceActionLogType.OnBegin;
                    IsConsideredMinorAction = true;
                    break;
                case RaceActionType.ChopShopping:
                    this.BaseMonthsToComplete = 30;
                    RequiresRobotic = true;
                    HaltsRCITrendsWith = AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow_ChopShopping;
                    DeathRateMultiplier = 3f;
                    LogType = RaceActionLogType.OnBegin;
                    IsConsideredMinorAction = true;
                    break;
                case RaceActionType.SwordsToNeedles:
                    this.BaseMonthsToComplete = 30;
                    RequiresNonRobotic = true;
                    this.ExcludesRace.Add(RaceType.Burlust);
                    this.ExcludesRace.Add(RaceType.Thoraxian);
                    HaltsRCITrendsWith = AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow_SwordsToNeedles;
                    LogType = RaceActionLogType.OnBegin;
                    IsConsideredMinorAction = true;
                    break;
                case RaceActionType.GreenRevolution:
                    this.BaseMonthsToComplete = 30;
                    HaltsRCITrendsWith = AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow_GreenRevolution;
                    ManufacturingMultiplierDelta = 0.5f;
                    // GreenRevolution fills PreventsNewSoldiersFor with four races. That list
                    // stays empty for every other type.
                    this.PreventsNewSoldiersFor.Add(RaceType.Boarine);
                    this.PreventsNewSoldiersFor.Add(RaceType.Evuck);
                    this.PreventsNewSoldiersFor.Add(RaceType.Peltian);
                    this.PreventsNewSoldiersFor.Add(RaceType.Skylaxian);
                    LogType = RaceActionLogType.OnBegin;
                    IsConsideredMinorAction = true;
                    break;
                case RaceActionType.MartialLaw:
                    this.BaseMonthsToComplete = 30;
                    HaltsRCITrendsWith = AbilityUseResultType.CV_PlanetCannotHaveTrendsRightNow_MartialLaw;
                    LogType = RaceActionLogType.OnBegin;
                    IsConsideredMinorAction = true;
                    break;
                case RaceActionType.Andor_SendInAssistance:
                    this.BaseMonthsToComplete = 30;
                    this.RequiresRace.Add(RaceType.Andor);
                    LogType = RaceActionLogType.OnEnd;
                    IsConsideredMinorAction = true;
                    break;
                case RaceActionType.Andor_PacifyPirateBase:
                    this.BaseMonthsToComplete = 30;
                    this.RequiresRace.Add(RaceType.Andor);
                    this.RequiresInFederation = true;
                    LogType = RaceActionLogType.OnEnd;
                    Slot = RaceActionSlot.Military;
                    break;
                case RaceActionType.Andor_SpreadFederationPropaganda:
                    this.BaseMonthsToComplete = 30;
                    this.RequiresRace.Add(RaceType.Andor);
                    this.RequiresInFederation = true;
                    LogType = RaceActionLogType.OnEnd;
                    break;
                case RaceActionType.SabotageIntrusiveSpaceInstallation:
                    this.BaseMonthsToComplete = 30;
                    // RequiresRace holds two entries, so either a Boarine or an Evuck race passes
                    // the race check.
                    this.RequiresRace.Add(RaceType.Boarine);
                    this.RequiresRace.Add(RaceType.Evuck);
                    LogType = RaceActionLogType.OnEnd;
                    SoundsOnStart = Configuration.ActionTypeSounds_ReallyBadThing;
                    Slot = RaceActionSlot.Military;
                    break;
                case RaceActionType.GrumbleAboutHydral:
                case RaceActionType.CollaborateOnSelfImprovement:
                case RaceActionType.Embargo:
                case RaceActionType.WarmUpToHydral:
                    this.BaseMonthsToComplete = 30;
                    LogType = RaceActionLogType.OnBegin;
                    IsConsideredMinorAction = true;
                    break;
                #endregion
                #region inter-race
                case RaceActionType.ResearchScramble_TechRace:
                    // Takes 12 months, and 7f * 2f gives a flat science addition of 14. The plain
                    // ResearchScramble below uses a 1.5 science multiplier instead.
                    this.BaseMonthsToComplete = 12;
                    this.NeverPickRandomly = true;
                    this.ScienceAdditionDelta = 7f * 2f;
                    LogType = RaceActionLogType.OnBegin;
                    Slot = RaceActionSlot.Special;
                    break;
                case RaceActionType.ResearchScramble:
                    this.BaseMonthsToComplete = 12;
                    this.NeverPickRandomly = true;
                    this.ScienceMultiplierDelta = 1.5f;
                    LogType = RaceActionLogType.OnBegin;
                    Slot = RaceActionSlot.Special;
                    break;
                // Started only by the monthly logic, aimed at another race: the recovery after a war
                // is given up, and a truce.
                case RaceActionType.EndWar_RecoverAction:
                case RaceActionType.Truceek:
                    this.BaseMonthsToComplete = 12;
                    this.NeverPickRandomly = true;
                    LogType = RaceActionLogType.OnBegin;
                    Slot = RaceActionSlot.Special;
                    break;
#endregion
                // The four RaisingRCI actions take 1 month and fill the Civic slot, which is also
                // the default for Slot. GetChoiceWeight gives them weight only while the matching
                // bar is mildly negative.
                case RaceActionType.RaisingRCI_Environment:
                case RaceActionType.RaisingRCI_Economic:
                case RaceActionType.RaisingRCI_Medical:
                case RaceActionType.RaisingRCI_PublicOrder:
                    this.BaseMonthsToComplete = 1;
                    LogType = RaceActionLogType.OnBegin;
                    IsConsideredMinorAction = true;
                    Slot = RaceActionSlot.Civic;
                    break;
                default:
                    // Any enum value that is neither deprecated nor listed above stops
                    // construction here. The message names the type, and Initialize does not catch
                    // the exception.
                    throw new Exception( "RaceActionTypeData.ctor: no switch case defined for Type '" + this.Type.ToString () + "'!" );
            }
        // Rounds the month count through float. With the factor 1f the value is unchanged: 45
        // stays 45, and a type whose case sets no duration keeps 0.
        this.BaseMonthsToComplete = Mathf.RoundToInt ( BaseMonthsToComplete * 1f );
        if (isValidAction)
        {
            // A valid type that left LogType at Unknown is only reported through the debug log.
            // Construction carries on and loads text as for any other type.
            if (LogType == RaceActionLogType.Unknown)
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("No RaceActionLogType for " + this.Type, Verbosity.Displayed);
            // Text keys and the icon path are built from the enum name. For example,
            // CloningProgram reads RaceAction_Name_CloningProgram and loads
            // Misc/Actions/CloningProgram.
            this.Name = Language.Current.GetValue( "RaceAction_Name_" + this.Type );
            NotificationIcon = Game.Instance.LoadImage("Misc/Actions/" + this.Type,32, CompressionType.OptionalCompressed, TextureWrapMode.Clamp);
            // Only types logged on begin, or on begin and end, get a start description. If the
            // language has no plain description key for such a type, the start text is reused as
            // Description.
            switch (LogType)
            {
                case RaceActionLogType.OnBegin:
                case RaceActionLogType.OnBeginAndEnd:
                    DescriptionOnStart = Language.Current.GetValue("RaceAction_DescOnStart_" + this.Type);
                    if (!Language.Current.Contains("RaceAction_Desc_" + this.Type))
                        Description = DescriptionOnStart;
                    break;
            }
            // Description still holds its initial value for OnEnd and passive types, and for begin
            // types that have their own description key. In those cases the plain description key
            // is read here.
            if (Description == "")
                this.Description = Language.Current.GetValue("RaceAction_Desc_" + this.Type);
        
            // Placeholders are rewritten last, once every string source for all three texts has
            // been settled.
            Name = TranslateHumanReadableFormatParametersToMachineReadableOnes(Name);
            Description = TranslateHumanReadableFormatParametersToMachineReadableOnes(Description);
            DescriptionOnStart = TranslateHumanReadableFormatParametersToMachineReadableOnes(DescriptionOnStart);
        }
    }

    /// <summary>
    /// Turns named tokens into positional indices. For example, "{ActingRace} attacks {TargetNode}"
    /// becomes "{0} attacks {7}". Each token is matched together with its closing brace, so
    /// {RelatedInt} leaves {RelatedInt2} alone and {ActingRace} leaves {ActingRacePlur} alone,
    /// whatever order the replacements run in.
    /// </summary>
    private string TranslateHumanReadableFormatParametersToMachineReadableOnes ( string text )
    {
        // Empty text is returned as it is, without running any replacement.
        if ( text.Length <= 0 )
            return text;
        text = text.Replace ( "{ActingRace}", "{0}" );
        text = text.Replace ( "{RelatedDisease}", "{1}" );
        text = text.Replace ( "{RelatedHiveQueenMood}", "{2}" );
        text = text.Replace ( "{RelatedInt}", "{3}" );
        text = text.Replace ( "{RelatedRace}", "{4}" );
        text = text.Replace ( "{RelatedShipType}", "{5}" );
        text = text.Replace ( "{RelatedTech}", "{6}" );
        text = text.Replace ( "{TargetNode}", "{7}" );

        text = text.Replace("{RelatedInt2}", "{8}");

        text = text.Replace("{ActingRacePlur}", "{9}");
        text = text.Replace("{RelatedRacePlur}", "{10}");

        return text;
    }


    /// <summary>
    /// Adds every race from Acutian up to but not including Length, except the ones passed in.
    /// </summary>
    private void SetRequiredRacesExcludes ( params RaceType[] Races )
    {
        // Starts at Acutian, so enum values before it are never added. For example, passing Andor
        // and Thoraxian leaves every other race from Acutian up to Length in RequiresRace.
        for ( RaceType i = RaceType.Acutian; i < RaceType.Length; i++ )
            if ( !Configuration.ArrayContains ( Races, i ) )
                this.RequiresRace.Add ( i );
    }
    /// <summary>
    /// Appends the allowed statuses. An empty list means GetChoiceWeight applies no status check at
    /// all.
    /// </summary>
    private void SetRequiredRaceStatus ( params RaceStatus[] AllowedStatuses )
    {
        RequiredRaceStatus.AddRange ( AllowedStatuses );
    }

    public readonly RaceActionType Type;
    public readonly String Name = "";
    public readonly String Description = "";
    public readonly String DescriptionOnStart = "";
    /// <summary>
    /// Civic unless a case assigns Military or Special.
    /// </summary>
    public readonly RaceActionSlot Slot = RaceActionSlot.Civic;
    public readonly MetaMapNodeType ConstructsThisType;
    /// <summary>
    /// Stays 0 for types whose case sets no duration. The rounding step in the constructor keeps
    /// that 0.
    /// </summary>
    public readonly int BaseMonthsToComplete;
    public readonly bool NeverProgresses;
    public readonly bool UsesPopulationToProduce;
    /// <summary>
    /// -1 is kept by every type whose case does not set this field. Every value the constructor
    /// assigns to this field and to the other multiplier fields is positive, so -1 marks the field
    /// as unset.
    /// </summary>
    public readonly float BirthRateMultiplierDelta = -1f;
    public readonly StockpileItemType ProducesThis;
    public readonly float ProducerToProductRatio;
    public readonly bool NeedsTargetEnemyPlanet;
    public readonly bool NeverStopsUnlessLosesAllRequiredPlanetTypes;
    public readonly bool CausesLossOfMembershipFromAllAlliances;
    public readonly bool NeverStopsUnlessHasNoMoons;
    public readonly bool SendsShipsAtTarget;
    public readonly bool RequiresNonRobotic;
    public readonly bool RequiresRobotic;
    public readonly bool RequiresSpacefaringTech = true;
    /// <summary>
    /// An empty list means any status is allowed. The passive and event types never fill it.
    /// </summary>
    public readonly List<RaceStatus> RequiredRaceStatus = new List<RaceStatus> ();
    public readonly int CloningRate;
    public readonly StockpileItemType RequiresResource;
    /// <summary>
    /// Any listed race passes, and an empty list means no race requirement. Obscura-invaded and
    /// betrayal-controlled races still fail whenever the list is non-empty.
    /// </summary>
    public readonly List<RaceType> RequiresRace = new List<RaceType>();
    public readonly List<RaceType> ExcludesRace = new List<RaceType> ();
    public readonly List<PlanetType> RequiresPlanetType = new List<PlanetType>();
    public readonly int PriorityTier;
    public readonly bool RequiresUnderAttackFromFarSuperiorFoe;
    public readonly bool RequiresOnlyOnePlanetHeld;
    public readonly bool RequiresNotUnderAttack;
    public readonly AbilityUseResultType HaltsRCITrendsWith = AbilityUseResultType.Unknown;
    public readonly bool CausesPity;
    public readonly int AddsPirateBaseEveryXMonths;
    public readonly float ManufacturingMultiplierDelta = -1f;
    public readonly float ScienceMultiplierDelta = -1f;
    public readonly float SpacePowerMultiplier = -1f;
    public readonly float GroundPowerMultiplier = -1f;
    public readonly bool IsAttackAction;
    public readonly bool IsAtBehestOfPlayerOrHonorResponse;
    public readonly MetaMapNodeType ConstructsOutOfMoon;
    public readonly int DoesMetaMapAOEOnCompletion;
    public readonly float DeathRateMultiplier = -1f;
    public readonly bool NeverPickRandomly;

    public readonly bool HasQuarantineEffect;
    public readonly float ScienceAdditionDelta = 0f;
    public readonly List<RaceType> PreventsNewSoldiersFor = new List<RaceType>();
    public readonly RaceActionLogType LogType = RaceActionLogType.Unknown;
    public readonly bool IsConsideredMinorAction = false;
    public readonly string[] SoundsOnStart = Configuration.EventSounds_GeneralNewEvent;
    public readonly bool PlayAlternateSoundsIfNoMorePlanetsLeft = false;
    public readonly NodeEventType RequiresEventType;
    public readonly bool RequiresInFederation;
    public readonly GameImage NotificationIcon;
    public readonly bool IsInvalid;
    public readonly bool SkipsNotificationSidebarIfNotSpacefaring;
    public readonly bool IsDrasticAction;
    /// <summary>
    /// 0 means there is no time gate. GetChoiceWeight compares this value against game time only
    /// when it is positive.
    /// </summary>
    public readonly int InvalidUntilGameSecond;

    public readonly bool NeverDoneByObscura;

    /// <summary>
    /// Overload that discards the reason list. The shared static list behind it is still cleared
    /// and refilled on every call.
    /// </summary>
    public int GetChoiceWeight ( RaceState Race, bool IgnoreRequiredRaceStatus, bool IsSimplyCheckingForValidityOfExisting )
    {
        List<AbilityUseResultType> discard;
        return GetChoiceWeight(Race, IgnoreRequiredRaceStatus, IsSimplyCheckingForValidityOfExisting, out discard);
    }

    /// <summary>
    /// Shared by every instance of the class, not only by one action type. A call for any action
    /// therefore clears the reasons returned earlier for another.
    /// </summary>
    static readonly List<AbilityUseResultType> tempStatic_GetChoiceWeight = new List<AbilityUseResultType>();
    /// <summary>
    /// NOTE: Return WhyThisIsInvalidList is static / WILL BE DESTROYED when you call this again.
    /// </summary>
    public int GetChoiceWeight(RaceState Race, bool IgnoreRequiredRaceStatus, bool IsSimplyCheckingForValidityOfExisting, out List<AbilityUseResultType> WhyThisIsInvalidList)
    {
        // The method runs every applicable check without stopping at the first failure, so the
        // list names all reasons at once, and any reason yields weight 0. Only a race with a clean
        // list reaches the per-type switch. There, IsSimplyCheckingForValidityOfExisting lets an
        // action already in progress keep weight 1 where a fresh choice would get 0.
        tempStatic_GetChoiceWeight.Clear();
        WhyThisIsInvalidList = tempStatic_GetChoiceWeight;

        // IsInvalid covers None, Length and the deprecated types.
        if (IsInvalid)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_IsInvalid);

        MetaMapNode NodeToSetAs;
        if (LogType == RaceActionLogType.PassiveLoggedOnly)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_PassiveLoggedOnly);

        // The spacefaring requirement works in both directions. When true, a non-spacefaring race
        // is rejected; when false, a spacefaring race is rejected.
        if (RequiresSpacefaringTech && Race.IsNotSpacefaring)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_RequiresSpacefaring);
        if (!RequiresSpacefaringTech && Race.IsSpacefaring)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_RequiresNotSpacefaring);

        // Example: with InvalidUntilGameSecond at 3600, game second 3599 adds the reason and game
        // second 3600 does not.
        if (InvalidUntilGameSecond > 0 && World.Instance.GetGameSecond() < InvalidUntilGameSecond)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_InvalidUntilGameSecond);

        // IgnoreRequiredRaceStatus skips only this status test and leaves every other check in
        // place.
        if (!IgnoreRequiredRaceStatus && RequiredRaceStatus.Count > 0)
            if (!RequiredRaceStatus.Contains(Race.CurrentState))
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_RequiredRaceStatus);
        if (RequiresRobotic && !Race.TypeData.IsRobotic)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_RequiresRobotic);
        if (RequiresNonRobotic && Race.TypeData.IsRobotic)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_RequiredNonRobotic);
        if (this.RequiresResource != StockpileItemType.None && Race.GetTotalStockpileOfResource(this.RequiresResource) <= 0)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_RequiresResource);
        // GetIsUnderAttackFromFarSuperiorFoe is queried once and used for both opposite
        // requirements. RequiresNotUnderAttack therefore tests only for attacks by a far superior
        // foe.
        if (RequiresUnderAttackFromFarSuperiorFoe || RequiresNotUnderAttack)
        {
            bool isUnderAttack = Race.GetIsUnderAttackFromFarSuperiorFoe();
            if (RequiresUnderAttackFromFarSuperiorFoe && !isUnderAttack)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_RequiresUnderAttackFromFarSuperiorFoe);
            if (RequiresNotUnderAttack && isUnderAttack)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_RequiresNotUnderAttack);
        }
        // Passes only when the race owns exactly one planet, so both 0 and 2 owned planets fail.
        if (RequiresOnlyOnePlanetHeld && Race.GetNumberOfOwnedPlanets(false) != 1)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_RequiresOnlyOnePlanetHeld);
        // Even a listed race fails while it is Obscura-invaded or betrayal-controlled.
        if (RequiresRace.Count > 0 && (!RequiresRace.Contains(Race.TypeData.Type) || Race.IsObscuraInvadedRace || Race.IsBetrayalControlledRace))
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_RequiresRace);
        // The condition reduces to: the race is listed, or Obscura-invaded, or
        // betrayal-controlled. With a non-empty exclusion list, those two kinds of race are
        // therefore always rejected.
        if (ExcludesRace.Count > 0 && (!(!ExcludesRace.Contains(Race.TypeData.Type) && !Race.IsObscuraInvadedRace) || Race.IsBetrayalControlledRace))
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_ExcludesRace);
        // Reuses the ExcludesRace reason code instead of a separate one.
        if (NeverDoneByObscura && Race.IsObscuraInvadedRace)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_ExcludesRace);

        // Holding any one listed planet type is enough; the loop breaks at the first match.
        if (RequiresPlanetType.Count > 0)
        {
            bool found = false;
            for (int i = 0; i < RequiresPlanetType.Count; i++)
                if (Race.GetHasPlanetOfType(RequiresPlanetType[i]))
                {
                    found = true;
                    break;
                }
            if (!found)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_RequiresPlanetType);
        }

        // A race with no compatible owned planet gets the NoPlanets reason. That reason blocks
        // every action type, whatever its own requirements.
        NodeToSetAs = Race.GetMostCompatibleOwnedPlanet();
        if (NodeToSetAs == null)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_NoPlanets);

        if (RequiresEventType != NodeEventType.None)
        {
            bool foundRequiredEvent = false;
            // Scans the race's dockable nodes for a current event of the required type. One match
            // anywhere is enough.
            Race.DoForDockables(delegate(MetaMapNode node)
            {
                if (node.CurrentEvent != null && node.CurrentEvent.Type == RequiresEventType)
                    foundRequiredEvent = true;
            });
            if (!foundRequiredEvent)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_RequiresEventType);
        }

        if (IsAttackAction)
        {
            List<AbilityUseResultType> whyActionWouldFail;
            // The reasons from GetMayGoToWar are copied into the shared list only when war is
            // refused. The flag passed in separates requested or honor-bound attacks from ordinary
            // ones.
            bool canGoToWar = Race.GetMayGoToWar(out whyActionWouldFail, IsAtBehestOfPlayerOrHonorResponse);
            if (!canGoToWar)
                WhyThisIsInvalidList.AddRange ( whyActionWouldFail );
        }

        if (RequiresInFederation && Race.CurrentAlliance != AllianceType.Federation)
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_RequiresInFederation);

        if (ConstructsOutOfMoon != MetaMapNodeType.None)
        {
            // Needs some owned planet with an UncolonizedMoons stockpile. Only whether such a
            // planet exists is checked here.
            MetaMapNode moonHost = Race.GetPlanetWithResource(StockpileItemType.UncolonizedMoons);
            if (moonHost == null)
                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_Action_ConstructsOutOfMoon);
        }

        // Every check has been clear from this point on. Each case below returns its own weight,
        // and a type with no case reaches the throw at the end.
        if (WhyThisIsInvalidList.Count > 0)
            return 0;

        switch (Type)
        {
            case RaceActionType.Old_AttackingPlanet:
            case RaceActionType.Old_PeltianSuicideBombers:
            case RaceActionType.Attack_HonorResponse:
            case RaceActionType.Attack_HydralRequest:
            case RaceActionType.Attack_BurlustTurmoil:
            case RaceActionType.Attack_BoarineBacklashAfterAssassination:
            case RaceActionType.Attack_PreyOnCriticallyWeakPlanet:
            case RaceActionType.Attack_TargetOfOpportunity:
            case RaceActionType.Attack_LowAttitude:
            case RaceActionType.Attack_UtterHatred:
            case RaceActionType.AttackPlanetV2:
                // Attacks keep weight 1 only when re-checking one already under way. As a fresh
                // choice they weigh 0 in this method.
                if (IsSimplyCheckingForValidityOfExisting)
                    return 1;
                return 0;
            case RaceActionType.BuildAcutianPlanetCracker:
            case RaceActionType.EvuckGasGiantIgnition:
                // The drastic actions return a flat 1 once their many preconditions above have
                // held.
                return 1;
            case RaceActionType.CloningProgram:
            case RaceActionType.BreedingFrenzy:
            case RaceActionType.SelfAssemblyProgram:
                if (IsSimplyCheckingForValidityOfExisting)
                    return 1;
                else
                {
                    // Lower population growth raises the weight. Example: avg 10 gives 2, avg -50
                    // gives 50 and avg -150 gives 100. Exactly 300 still gives 1, because the
                    // first test is strictly greater than 300.
                    double avg = Race.GetLowestEffectiveAveragePopulationGrowth();
                    if (avg > 300)
                        return 0;
                    else if (avg > 20)
                        return 1;
                    else if (avg > 0)
                        return 2;
                    else if (avg > -20)
                        return 10;
                    else if (avg > -100)
                        return 50;
                    //no else, world-wide famine, get desperate
                    else
                        return 100;
                }
            case RaceActionType.BuildManufacturingOutpost:
                // Outpost weights come straight from the race's own priority for that outpost
                // kind.
                return Race.GetPriorityOfBuildingOutpostType(MetaMapNodeType.ManufacturingOutpost);
            case RaceActionType.BuildMilitaryOutpost:
                return Race.GetPriorityOfBuildingOutpostType(MetaMapNodeType.MilitaryOutpost);
            case RaceActionType.BuildScienceOutpost:
                return Race.GetPriorityOfBuildingOutpostType(MetaMapNodeType.ScienceOutpost);
            case RaceActionType.ResearchNewShipTechnology:
                // Always 0, so this type gets no weight as a choice even when every check passes.
                return 0;
            case RaceActionType.DevelopSpacefaringTechnology:
                return 1;
            case RaceActionType.Old_InternalWar:
                if (IsSimplyCheckingForValidityOfExisting)
                    return 1;
                else
                    return 0;
            case RaceActionType.SendSpyProbesToSpacefaringPlanets:
                return 1;
            case RaceActionType.PiteousPlight:
            case RaceActionType.PiraticalExodus:
                // A fresh choice needs at least 180 months since the action was last used, plus
                // non-positive growth. Example: avg2 -50 gives 2, and avg2 0 gives 1 because only
                // positive growth returns 0.
                if (IsSimplyCheckingForValidityOfExisting)
                    return 1;
                else if (Race.GetMonthsSinceActionLastUsed(Type) < 180)
                    return 0;
                double avg2 = Race.GetEffectiveAveragePopulationGrowth();
                if (avg2 > 0)
                    return 0;
                else if (avg2 > -20)
                    return 1;
                else if (avg2 > -100)
                    return 2;
                else
                    return 5;

            case RaceActionType.GrumbleAboutHydral:
                // Only for Federation members whose Influence is -100 or lower. Example: 12
                // Federation planets and Influence -250 give 12 + floor(2.5) = 14.
                if (Race.CurrentAlliance != AllianceType.Federation)
                    return 0;
                else if (Race.Influence > -100)
                    return 0;
                else
                {
                    //bigger federation means more influence loss per grumble, slower accumulation toward the breaking point
                    int ownedFedPlanets = World.Instance.GetNumberOfPlanetsInAlliance(AllianceType.Federation);
                    ownedFedPlanets += Mathf.FloorToInt((Race.Influence / -100f));
                    return ownedFedPlanets;
                }
            case RaceActionType.WarmUpToHydral:
                // Needs Influence of at least 50 and a grumble influence factor that is not
                // negative.
                if (Race.Influence < 50)
                    return 0;
                else if (Race.InfluenceFactors[InfluenceFactorType.BetrayalFromWithinFederation_GrumbleAboutHydral] < 0f)
                    return 0;
                else
                    return 1;
            case RaceActionType.CollaborateOnSelfImprovement:
                {
                    // The first pass over the race's own planets stops at the first planet with
                    // any RCI bar below -100. totalNegativeRCI sums the negative values met up to
                    // that point, so planets visited after the match add nothing.
                    bool foundValidPlanet = false;
                    float totalNegativeRCI = 0;
                    Race.DoForPlanets(delegate(MetaMapNode planet)
                    {
                        if (foundValidPlanet)
                            return;
                        for (RCIBarType rci = RCIBarType.Economic; rci < RCIBarType.Length; rci++)
                        {
                            float val = planet.GetRCIImpact(rci, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue);
                            if (val < 0)
                                totalNegativeRCI += -val;
                            if (val >= -100)
                                continue;
                            foundValidPlanet = true;
                            return;
                        }
                    });
                    if (!foundValidPlanet)
                        return 0;
                    int validTargetsFound = 0;
                    // Counts other races where attitude is not negative in either direction,
                    // neither side attacks the other, and at least one of their planets has an
                    // Economic-to-PublicOrder bar below -100.
                    World.Instance.DoForRacesMeeting(null, delegate(RaceState OtherRace)
                    {
                        if (OtherRace.TypeData.Type == Race.TypeData.Type)
                            return;
                        if (OtherRace.GetAttitude(Race.TypeData.Type) < 0)
                            return;
                        if (Race.GetAttitude(OtherRace.TypeData.Type) < 0)
                            return;
                        if (Race.GetIsAttacking(OtherRace))
                            return;
                        if (OtherRace.GetIsAttacking(Race))
                            return;

                        bool foundValidOtherPlanet = false;
                        OtherRace.DoForPlanets(delegate(MetaMapNode planet)
                        {
                            if (foundValidOtherPlanet)
                                return;
                            for (RCIBarType rci = RCIBarType.Economic; rci <= RCIBarType.PublicOrder; rci++)
                            {
                                if (planet.GetRCIImpact(rci, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) >= -100)
                                    continue;
                                foundValidOtherPlanet = true;
                                return;
                            }
                        });
                        if (!foundValidOtherPlanet)
                            return;

                        validTargetsFound++;
                    });
                    if (validTargetsFound <= 0)
                        return 0;
                    // Example: 2 valid partners and a totalNegativeRCI of 450 give 1 + 2 +
                    // floor(2.25) = 5.
                    int val2 = 1 + validTargetsFound;
                    val2 += Mathf.FloorToInt(totalNegativeRCI / 200);
                    return val2;
                }
            case RaceActionType.Embargo:
                {
                    int validTargetsFound = 0;
                    float totalNegativeAttitude = 0;
                    // Counts races this race dislikes (attitude below 0) that own at least one
                    // planet whose Economic impact exceeds 25, and sums how negative those
                    // attitudes are.
                    World.Instance.DoForRacesMeeting(null, delegate(RaceState OtherRace)
                    {
                        if (OtherRace.TypeData.Type == Race.TypeData.Type)
                            return;
                        float curAttitude = Race.GetAttitude(OtherRace.TypeData.Type);
                        if (curAttitude >= 0)
                            return;
                        bool foundValidOtherPlanet = false;
                        OtherRace.DoForPlanets(delegate(MetaMapNode planet)
                        {
                            if (foundValidOtherPlanet)
                                return;
                            if (planet.GetRCIImpact(RCIBarType.Economic, RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue) <= 25)
                                return;
                            foundValidOtherPlanet = true;
                        });
                        if (!foundValidOtherPlanet)
                            return;
                        totalNegativeAttitude += -curAttitude;
                        validTargetsFound++;
                    });
                    if (validTargetsFound <= 0)
                        return 0;
                    // Example: targets at attitudes -80 and -150 give 2 + floor(230 / 100) = 4.
                    int val = validTargetsFound;
                    val += Mathf.FloorToInt(totalNegativeAttitude / 100);
                    return val;
                }
            case RaceActionType.BurlustSpreadHate:
            case RaceActionType.AndorSpreadLove:
            case RaceActionType.EvuckSpreadMistrust:
            case RaceActionType.ThoraxianSpreadFear:
            case RaceActionType.PeltianSpreadCalm:
            case RaceActionType.SkylaxianSpreadScience:
            case RaceActionType.AcutianSpreadIndustry:
            case RaceActionType.BoarineSpreadDefenses:
                // All eight spread actions defer to GetIsValid and then weigh a flat 1.
                if (!GetIsValid(Race, IsSimplyCheckingForValidityOfExisting))
                    return 0;
                return 1;
            case RaceActionType.EvuckInfectEnemyPlanet:
                // A fresh choice needs 180 months since the action was last used. An existing one
                // is kept regardless of that.
                if (!IsSimplyCheckingForValidityOfExisting && Race.GetMonthsSinceActionLastUsed(Type) < 180)
                    return 0;
                return 1;
            case RaceActionType.EvuckTechnologySpyProbes:
                return 1;
            case RaceActionType.HarvestSpaceJunk:
                {
                    bool foundAnyEqualToOrGreaterThan100 = false;
                    int counter = 0;
                    // Sums space junk across all owned planets, but the action scores only if some
                    // single planet reaches 100 on its own.
                    Race.DoForPlanets(delegate(MetaMapNode planet)
                    {
                        if (planet.SpaceJunkBuildup >= 100)
                            foundAnyEqualToOrGreaterThan100 = true;
                        counter += planet.SpaceJunkBuildup;
                    });
                    if (!foundAnyEqualToOrGreaterThan100)
                        return 0;
                    // Integer division: buildups of 120, 50 and 40 total 210 and give 2.
                    return counter / 100;
                }
            case RaceActionType.Quarantine:
            case RaceActionType.Antivirus:
                {
                    bool foundAnyMatching = false;
                    // Any owned planet carrying a disease is enough for weight 1.
                    Race.DoForPlanets(delegate(MetaMapNode planet)
                    {
                        if (planet.CurrentDisease == DiseaseType.None)
                            return;
                        foundAnyMatching = true;
                    });
                    if (foundAnyMatching)
                        return 1;
                    return 0;
                }
            case RaceActionType.SurplusMolybdenum_BioengineeringFoodBoost:
            case RaceActionType.SurplusCesium_MedicalMiracles:
            case RaceActionType.SurplusXenotime_ManufacturingOverdrive:
            case RaceActionType.SurplusPerovskite_EnhancedResearch:
            case RaceActionType.SurplusTerbium_SuperchargedSpacePower:
            case RaceActionType.SurplusUranium_ExplosiveGroundFirepower:
                return 1;
            case RaceActionType.Privateering:
            case RaceActionType.ReinvestmentPeriod:
                {
                    // The weight grows by one for every 5 points the lowest Economic bar sits
                    // below -50. Example: -72 gives ceil(22 / 5) = 5, -51 gives 1, and -50 or
                    // above gives 0.
                    float val = Race.GetLowestOfAnyPlanet(RCIBarType.Economic);
                    if (val >= -50)
                        return 0;
                    return Mathf.CeilToInt((val + 50f) / -5f);
                }
            // The same -50 threshold and 5-point steps apply to the Medical bar for these three
            // types.
            case RaceActionType.MassDieOff:
            case RaceActionType.ChopShopping:
            case RaceActionType.SwordsToNeedles:
                {
                    float val = Race.GetLowestOfAnyPlanet(RCIBarType.Medical);
                    if (val >= -50)
                        return 0;
                    return Mathf.CeilToInt((val + 50f) / -5f);
                }
            // The same formula is applied to the Environmental bar here and, below, to the
            // PublicOrder bar for MartialLaw.
            case RaceActionType.GreenRevolution:
                {
                    float val = Race.GetLowestOfAnyPlanet(RCIBarType.Environmental);
                    if (val >= -50)
                        return 0;
                    return Mathf.CeilToInt((val + 50f) / -5f);
                }
            case RaceActionType.MartialLaw:
                {
                    float val = Race.GetLowestOfAnyPlanet(RCIBarType.PublicOrder);
                    if (val >= -50)
                        return 0;
                    return Mathf.CeilToInt((val + 50f) / -5f);
                }
            case RaceActionType.Andor_SendInAssistance:
                {
                    bool foundEligiblePlanet = false;
                    // Looks for any planet of another race that meets all of these: its owner is
                    // neither betrayal-controlled nor Obscura-invaded, is not attacking this race,
                    // and does not regard this race below 0. The planet's wellbeing multiplier
                    // must also be below 0.5, and this race must regard the owner at -50 or
                    // higher.
                    World.Instance.DoForPlanets(delegate(MetaMapNode node)
                    {
                        if (node.Owner.Type == Race.TypeData.Type)
                            return;
                        if (node.Owner.State.IsBetrayalControlledRace || node.Owner.State.IsObscuraInvadedRace)
                            return;
                        if (node.Owner.State.GetIsAttacking(Race))
                            return;
                        if (node.GetWellbeingMultiplier() >= 0.5f)
                            return;
                        if (node.Owner.State.GetAttitude(Race.TypeData.Type) < 0 || Race.GetAttitude(node.Owner.State.TypeData.Type) < -50f)
                            return;
                        foundEligiblePlanet = true;
                    });
                    if (!foundEligiblePlanet)
                        return 0;
                    return 1;
                }
            case RaceActionType.Andor_PacifyPirateBase:
                // Eligibility is decided entirely by RaceState.
                if (Race.GetCanDoPacifyPirateBase())
                    return 1;
                return 0;
            case RaceActionType.Andor_SpreadFederationPropaganda:
                {
                    bool foundEligiblePlanet = false;
                    // Needs any planet whose owner regards this race at 50 or higher and that
                    // holds anti-Federation demonstrators or insurgents.
                    World.Instance.DoForPlanets(delegate(MetaMapNode planet)
                    {
                        if (planet.Owner.State.GetAttitude(Race.TypeData.Type) < 50)
                            return;
                        if (planet.Stockpile[StockpileItemType.AntiFederationDemonstrators] <= 0 &&
                            planet.Stockpile[StockpileItemType.AntiFederationInsurgents] <= 0)
                            return;
                        foundEligiblePlanet = true;
                    });
                    if (!foundEligiblePlanet)
                        return 0;
                    return 1;
                }
            case RaceActionType.SabotageIntrusiveSpaceInstallation:
                // Needs both an intrusive installation to strike and a picket or raid armada to
                // send against it.
                if (Race.FindIntrusiveSpaceInstallation() == null)
                    return 0;
                if (Race.GetPicketOrRaidArmada() == null)
                    return 0;
                return 1;
            case RaceActionType.RaisingRCI_Economic:
                {
                    // Weight 2 applies only when the lowest bar lies in [-50, 0). Below -50 the
                    // cases using the 5-point formula score instead. Example: -30 gives 2 here,
                    // while -60 gives 0.
                    float val = Race.GetLowestOfAnyPlanet(RCIBarType.Economic);
                    if (val < -50 || val >= 0f)
                        return 0;
                    return 2;
                }
            case RaceActionType.RaisingRCI_Environment:
                {
                    float val = Race.GetLowestOfAnyPlanet(RCIBarType.Environmental);
                    if (val < -50 || val >= 0f)
                        return 0;
                    return 2;
                }
            case RaceActionType.RaisingRCI_Medical:
                {
                    float val = Race.GetLowestOfAnyPlanet(RCIBarType.Medical);
                    if (val < -50 || val >= 0f)
                        return 0;
                    return 2;
                }
            case RaceActionType.RaisingRCI_PublicOrder:
                {
                    float val = Race.GetLowestOfAnyPlanet(RCIBarType.PublicOrder);
                    if (val < -50 || val >= 0f)
                        return 0;
                    return 2;
                }
        }

        // Reached only by a type that passed every check above but has no case in the weight
        // switch.
        throw new Exception("Error! GetChoiceWeight has no case defined for " + this.Type);
    }

    /// <summary>
    /// Adds per-type conditions on top of the checks in GetChoiceWeight, which calls this for the
    /// eight spread actions. Types with no case here are valid unless they are attacks by a race
    /// that must stay friendly toward all.
    /// </summary>
    public bool GetIsValid(RaceState Race, bool IsSimplyCheckingForValidityOfExisting)
    {
        // Attack actions fail for a race that must be friendly toward all. This test runs before
        // the switch, for every type.
        if (IsAttackAction && Race.GetMustBeFriendlyTowardsAll())
            return false;

        switch (Type)
        {
            case RaceActionType.BurlustSpreadHate:
                {
                    if (Race.CurrentAlliance == AllianceType.Federation)
                        return false;
                    // The 80-month cooldown applies only to a fresh choice; re-checking an action
                    // in progress skips it. The same test appears in every spread case below.
                    if (!IsSimplyCheckingForValidityOfExisting && Race.GetMonthsSinceActionLastUsed(Type) < 80)
                        return false;
                    bool foundRaceTarget = false;
                    // Needs some other race that likes this race at 10 or more, and, in the next
                    // pass, some race that this race dislikes below -50.
                    Race.DoForRaces(TargetRace =>
                    {
                        if (foundRaceTarget)
                            return;
                        if (TargetRace == Race)
                            return;
                        if (TargetRace.GetAttitude(Race.TypeData.Type) >= 10f)
                            foundRaceTarget = true;
                    });
                    if (!foundRaceTarget)
                        return false;
                    bool foundRaceSource = false;
                    Race.DoForRaces(SourceRace =>
                    {
                        if (foundRaceSource)
                            return;
                        if (SourceRace == Race)
                            return;
                        if (Race.GetAttitude(SourceRace.TypeData.Type) < -50f)
                            foundRaceSource = true;
                    });
                    if (!foundRaceSource)
                        return false;
                    return true;
                }
            case RaceActionType.AndorSpreadLove:
                {
                    // Mirrors the Burlust case, but requires Federation membership, and the source
                    // must be a race this race likes above 50.
                    if (Race.CurrentAlliance != AllianceType.Federation)
                        return false;
                    if (!IsSimplyCheckingForValidityOfExisting && Race.GetMonthsSinceActionLastUsed(Type) < 80)
                        return false;
                    bool foundRaceTarget = false;
                    Race.DoForRaces(TargetRace =>
                    {
                        if (foundRaceTarget)
                            return;
                        if (TargetRace == Race)
                            return;
                        if (TargetRace.GetAttitude(Race.TypeData.Type) >= 10f)
                            foundRaceTarget = true;
                    });
                    if (!foundRaceTarget)
                        return false;
                    bool foundRaceSource = false;
                    Race.DoForRaces(SourceRace =>
                    {
                        if (foundRaceSource)
                            return;
                        if (SourceRace == Race)
                            return;
                        if (Race.GetAttitude(SourceRace.TypeData.Type) > 50f)
                            foundRaceSource = true;
                    });
                    if (!foundRaceSource)
                        return false;
                    return true;
                }
            case RaceActionType.EvuckSpreadMistrust:
                {
                    if (Race.CurrentAlliance == AllianceType.Federation)
                        return false;
                    if (!IsSimplyCheckingForValidityOfExisting && Race.GetMonthsSinceActionLastUsed(Type) < 80)
                        return false;
                    // Needs an existing Federation. A grudge comes from Influence at -50 or lower,
                    // or from disliking a Federation member at -50 or lower. The target must be a
                    // non-member that likes this race at 10 or more.
                    if (!World.Instance.HasFederationFormed)
                        return false;
                        bool doWeHaveAGrudge = Race.Influence <= -50f;
                        if (!doWeHaveAGrudge)
                        {
                            Race.DoForRaces(TargetRace =>
                            {
                                if (doWeHaveAGrudge)
                                    return;
                                if (TargetRace == Race)
                                    return;
                                if (TargetRace.CurrentAlliance == AllianceType.Federation && Race.GetAttitude(TargetRace.TypeData.Type) <= -50f)
                                    doWeHaveAGrudge = true;
                            });
                        }
                        if (!doWeHaveAGrudge)
                            return false;
                        bool foundRaceTarget = false;
                        Race.DoForRaces(TargetRace =>
                        {
                            if (foundRaceTarget)
                                return;
                            if (TargetRace == Race)
                                return;
                            if (TargetRace.CurrentAlliance != AllianceType.Federation && TargetRace.GetAttitude(Race.TypeData.Type) >= 10f)
                                foundRaceTarget = true;
                        });
                        if (!foundRaceTarget)
                            return false;
                    return true;
                }
            case RaceActionType.ThoraxianSpreadFear:
                {
                    // Thoraxian fear needs only Federation membership and the cooldown.
                    if (Race.CurrentAlliance != AllianceType.Federation)
                        return false;
                    if (!IsSimplyCheckingForValidityOfExisting && Race.GetMonthsSinceActionLastUsed(Type) < 80)
                        return false;
                    return true;
                }
            case RaceActionType.PeltianSpreadCalm:
                {
                    if (Race.CurrentAlliance == AllianceType.Federation)
                        return false;
                    if (!IsSimplyCheckingForValidityOfExisting && Race.GetMonthsSinceActionLastUsed(Type) < 80)
                        return false;
                    if (!World.Instance.HasFederationFormed)
                        return false;
                    // Mirror image of the Evuck case using trust: Influence of at least 10, or
                    // liking a Federation member at 10 or more. The target is again a non-member
                    // that likes this race at 10 or more.
                    bool doWeHaveATrust = Race.Influence >= 10f;
                    if (!doWeHaveATrust)
                    {
                        Race.DoForRaces(TargetRace =>
                        {
                            if (doWeHaveATrust)
                                return;
                            if (TargetRace == Race)
                                return;
                            if (TargetRace.CurrentAlliance == AllianceType.Federation && Race.GetAttitude(TargetRace.TypeData.Type) >= 10f)
                                doWeHaveATrust = true;
                        });
                    }
                    if (!doWeHaveATrust)
                        return false;
                    bool foundRaceTarget = false;
                    Race.DoForRaces(TargetRace =>
                    {
                        if (foundRaceTarget)
                            return;
                        if (TargetRace == Race)
                            return;
                        if (TargetRace.CurrentAlliance != AllianceType.Federation && TargetRace.GetAttitude(Race.TypeData.Type) >= 10f)
                            foundRaceTarget = true;
                    });
                    if (!foundRaceTarget)
                        return false;
                    return true;
                }
            case RaceActionType.SkylaxianSpreadScience:
            case RaceActionType.AcutianSpreadIndustry:
            case RaceActionType.BoarineSpreadDefenses:
                {
                    // Needs membership of an alliance that is not individualized, plus another
                    // member of that same alliance with mutual attitude of at least 10.
                    if (Race.CurrentAlliance == AllianceType.None)
                        return false;
                    if (Race.CurrentAlliance.GetData().IsIndividualizedAlliance)
                        return false;
                    if (!IsSimplyCheckingForValidityOfExisting && Race.GetMonthsSinceActionLastUsed(Type) < 80)
                        return false;
                    bool foundValidTarget = false;
                    Race.DoForRaces(OtherRace =>
                    {
                        if (foundValidTarget)
                            return;
                        if (OtherRace == Race)
                            return;
                        if (OtherRace.CurrentAlliance != Race.CurrentAlliance)
                            return;
                        if (Race.GetAttitude(OtherRace.TypeData.Type) < 10)
                            return;
                        if (OtherRace.GetAttitude(Race.TypeData.Type) < 10)
                            return;
                        foundValidTarget = true;
                    });
                    if (!foundValidTarget)
                        return false;
                    return true;
                }
        }

        // Types with no case here are valid once the attack test above has passed.
        return true;
    } //end GetIsValid
}
