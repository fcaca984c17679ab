/*
 * Holds the full state of one race and converts it to and from a flat serialization buffer. New
 * races come from Create, which fills the fields through the private constructor and random rolls.
 * Saved races come from DeserializeFrom, which reads back what SerializeTo wrote, in the same
 * order, and adjusts for older save formats. Most enum-indexed blocks are written with their enum
 * length first, so a reader whose enums are longer or shorter can still stay aligned in the
 * buffer. Both factory paths end by calling RecalculateHullAndShieldMultipliers(false) once the
 * other fields are set.
 */
using System.Collections.Generic;
using System;


public partial class RaceState
{
    /// <summary>
    /// Assigned only in the constructor. Its Type is the first value SerializeTo writes, and
    /// DeserializeFrom uses that value to look the data back up in RaceTypeData.Lookup.
    /// </summary>
    public readonly RaceTypeData TypeData;
    public bool IsSpacefaring;
    /// <summary>
    /// Private, but written and read as an int in the scalar header of the save.
    /// </summary>
    private RaceStatus _currentState = RaceStatus.Normal;
    /// <summary>
    /// Create overwrites this default with the result of its weighted random roll. DeserializeFrom
    /// restores it from the buffer.
    /// </summary>
    public RaceStatus EqulibriumConsequenceState = RaceStatus.Crowded;
    /// <summary>
    /// On load each entry is clamped to the range 0 to MAX_INFLUENCE_PER_FACTOR. A stored -5
    /// becomes 0, and a stored 12000 becomes 10000.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_InfluenceFactorType<float> InfluenceFactors = new ZenmevelEnumIndexedArray_InfluenceFactorType<float>(InfluenceFactorType.Length);
    public readonly List<RaceAction> CurrentCivicActions = new List<RaceAction>();
    public readonly List<RaceAction> CurrentMilitaryActions = new List<RaceAction>();
    public readonly List<RaceAction> CurrentSpecialActions = new List<RaceAction>();
    /// <summary>
    /// Two levels deep: the outer index is the other race and the inner index is the attitude
    /// factor. The constructor allocates an inner array for each race, so no outer slot starts out
    /// null.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_RaceType<ZenmevelEnumIndexedArray_AttitudeFactorType<float>> AttitudeFactors = new ZenmevelEnumIndexedArray_RaceType<ZenmevelEnumIndexedArray_AttitudeFactorType<float>>(RaceType.Length);
    public NavyPriorityType CurrentNavalPriority = NavyPriorityType.PreAgitated;
    public int NumberOfGroundCombatKills;
    public int NumberOfGroundCombatDeaths;
    /// <summary>
    /// Saved sparsely, as a count followed by the ids of the techs whose flag is true. On load, ids
    /// that are out of range, deprecated or not eligible for this race are dropped.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_TechType<bool> ResearchedTechs = new ZenmevelEnumIndexedArray_TechType<bool>(TechType.Length);
    public AllianceType _currentAlliance;
    public float TechnicalStartingSkill;
    public int ForcedIntoTruceForXMonths;
    public int ForcedIntoUneasyTruceForXMonths;
    public int SuppressRaidBehaviorForXMonths;
    public float InfluenceLostWithRacesIDislike;
    public float InfluenceLostWithRacesILike;
    public int CurrentHomeworldID;
    private const int MONTHS_SINCE_ACTION_INVERSE = 1000;
    /// <summary>
    /// Upper clamp applied to each influence value as it is loaded.
    /// </summary>
    public const int MAX_INFLUENCE_PER_FACTOR = 10000;
    /// <summary>
    /// Upper clamp applied to each attitude value as it is loaded. The matching lower clamp in
    /// DeserializeFrom is 0.
    /// </summary>
    public const int MAX_ATTITUDE_PER_FACTOR = 10000;
    public const int MIN_INFLUENCE_BELOW_WHICH_NEVER_INCREASES = -1000;
    public const int MIN_ATTITUDE_BELOW_WHICH_NEVER_INCREASES = -1000;
    /// <summary>
    /// Only entries greater than zero are saved, as disease and value pairs. Any zero or negative
    /// entry comes back as the default after a save and load.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_DiseaseType<int> TemporaryCures = new ZenmevelEnumIndexedArray_DiseaseType<int>(DiseaseType.Length);
    /// <summary>
    /// One bool array per power block, indexed by political issue. The list length varies and is
    /// saved as a count, with each block's issue count written before its values.
    /// </summary>
    public readonly List<ZenmevelEnumIndexedArray_PoliticalIssueType<bool>> PolitcalPowerBlockPositions = new
  List<ZenmevelEnumIndexedArray_PoliticalIssueType<bool>>();
    /// <summary>
    /// Inverted so that newly unflipped is 0
    /// </summary>
    public readonly int[] MonthsSinceActionLastUsedInvertedInternal = new int[(int)RaceActionType.Length];
    /// <summary>
    /// Saved as a count followed by each string, in list order.
    /// </summary>
    public List<string> PreviouslyGeneratedNames = new List<string>();
    /// <summary>
    /// Saved as key and value pairs, in the order GetPairByIndex returns them.
    /// </summary>
    public ZenmevelSparseLookup<string, int> CurrentSuffixIntegerByName = ZenmevelSparseLookup<string, int>.Create();
    /// <summary>
    /// New races start at 3000. Loading overwrites this with the saved value.
    /// </summary>
    public int CurrentSuffixItntegerForAllNames = 3000;
    /// <summary>
    /// The constructor creates one empty list per graph type. DeserializeFrom appends loaded points
    /// to those same lists.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_PopulationGraphWindowDisplayType<List<HistoricalDataPoint>> HistoricalPopulationGraphData = new ZenmevelEnumIndexedArray_PopulationGraphWindowDisplayType<List<HistoricalDataPoint>>(PopulationGraphWindowDisplayType.Length);
    /// <summary>
    /// Created and filled the same way as the population graphs. Loading also resets the BasePower
    /// values from older saves.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_FleetGraphWindowDisplayType<List<HistoricalDataPoint>> HistoricalShipsDataByScale = new ZenmevelEnumIndexedArray_FleetGraphWindowDisplayType<List<HistoricalDataPoint>>(FleetGraphWindowDisplayType.Length);
    public int CreditCostFromPriorMeddling;
    public readonly List<MetagameModifier> Modifiers = new List<MetagameModifier>();
    /// <summary>
    /// Holds one tech per research category and is paired index for index with
    /// ProgressTowardsCurrentTechnology. The load step can move an entry from Normal into a
    /// dedicated category.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_TechResearchCategory<TechType> TechnologyCurrentlyBeingResearched = new ZenmevelEnumIndexedArray_TechResearchCategory<TechType>(TechResearchCategory.Length);
    public readonly ZenmevelEnumIndexedArray_TechResearchCategory<float> ProgressTowardsCurrentTechnology = new ZenmevelEnumIndexedArray_TechResearchCategory<float>(TechResearchCategory.Length);
    public int NumberOfTimesLostAPlanet;
    public int CreditCostFromPriorTechThefts;
    public int RemainingMonthsOfBurlustTurmoil;
    public int CurrentFederationPoints;
    public float RageMomentum;
    public bool HasPlayerOpenedPoliticsScreenForThisRace;
    public RaceType RaceThatTookOurLastPlanet;
    public int MaxArmadas;
    public int MonthsSinceContractLastDoneForUs;
    /// <summary>
    /// Stored as one float month per race. Saves from before LongerForceTruces leave these at zero.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_RaceType<float> MonthTruceStartedTowardsRace = new ZenmevelEnumIndexedArray_RaceType<float>(RaceType.Length);
    /// <summary>
    /// Stored as floats. Saves from before FractionalNPOutposts held ints, which are converted as
    /// they are read.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_MetaMapNodeType<float> PartialOutpostDispatchProgress = new ZenmevelEnumIndexedArray_MetaMapNodeType<float>(MetaMapNodeType.Length);
    public readonly ZenmevelEnumIndexedArray_RaceType<float> MonthForcedWarStartedTowardsRace = new ZenmevelEnumIndexedArray_RaceType<float>(RaceType.Length);
    public float ReducedChanceOfFallingForFalseEvidenceOfConspiracies = 0;
    /// <summary>
    /// Create draws this once from the permanent random source. Saves from before
    /// RandomSeedForShipSpawns get a fresh draw during loading.
    /// </summary>
    public int RandomSeedForShipSpawns;
    public readonly ZenmevelEnumIndexedArray_RaceType<float> MonthMostRecentlyAtWarWithRace = new ZenmevelEnumIndexedArray_RaceType<float>(RaceType.Length);
    public readonly ZenmevelEnumIndexedArray_RaceType<bool> HasEverTakenPlanetFrom = new ZenmevelEnumIndexedArray_RaceType<bool>(RaceType.Length);
    public float ProgressTowardsNextSpyProbe;
    /// <summary>
    /// Stays None only until Create or DeserializeFrom assigns a real preference.
    /// </summary>
    public TechnologyPriorityType BaseTechnologyPreference = TechnologyPriorityType.None;
    public float MonthBecameSpacefaring;
    public int HasBoostedScienceRateForXMonthsOutOfFearOfHydral;

    /// <summary>
    /// Precalculated values for huge performance gains
    /// </summary>
    public float PrecalculatedAutoresolveAttackPowerMultiplier = 0;
    public float PrecalculatedShipAttackMultiplier = 0;
    public float PrecalculatedShipHullMultiplier = 0;
    public float PrecalculatedShipShieldMultiplier = 0;
    public float PrecalculatedGlobalGroundCombatMultiplier = 0;
    /// <summary>
    /// Unlike the fields around it, this flag is saved, for saves from TogglableFleetSettings
    /// onward.
    /// </summary>
    public bool WantsFleetPriorityRecalculation;
    public bool HasPlayerDiplomat;
    /// <summary>
    /// Based on the local wall clock and not saved, so each new or loaded instance starts with a
    /// time ten hours in the past.
    /// </summary>
    public DateTime TimeOfLastWarNotification = DateTime.Now.AddHours(-10); //just be far away from now
    /// <summary>
    /// These sort scores, along with the designs, the multiplier text and the debug text below, are
    /// not part of SerializeTo.
    /// </summary>
    public double WorkingScoreForSortOnlyD = 0;
    public int WorkingScoreForSortOnlyI = 0;
    /// <summary>
    /// Ship designs are not written here. Older saves that carried them have them read and thrown
    /// away during loading.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_ShipType<ShipDesign> Designs_DoNotDirectlyReference = new ZenmevelEnumIndexedArray_ShipType<ShipDesign>(ShipType.Length);
    public string GroundCombatMultiplierParts = "";
    public string HullAndShieldMultiplierParts = "";
    public string DebugText = "";
    private List<Armada> workingArmadas = new List<Armada>();
    /// <summary>
    /// Private, so instances are built only through Create or DeserializeFrom. It makes sure each
    /// graph list and each per-race attitude array exists before either caller starts filling
    /// fields.
    /// </summary>
    private RaceState(RaceTypeData RaceTypeData)
    {
        // Each loop below runs from the first named value of its enum up to Length, so every slot
        // those loops touch gets a fresh object.
        this.TypeData = RaceTypeData;
        for (FleetGraphWindowDisplayType scaleType = FleetGraphWindowDisplayType.EffectivePower; scaleType < FleetGraphWindowDisplayType.Length; scaleType++)
        {
            this.HistoricalShipsDataByScale[scaleType] = new List<HistoricalDataPoint>();
        }
        for (PopulationGraphWindowDisplayType graphType = PopulationGraphWindowDisplayType.Population; graphType < PopulationGraphWindowDisplayType.Length; graphType++)
        {
            this.HistoricalPopulationGraphData[graphType] = new List<HistoricalDataPoint>();
        }
        for (RaceType race = RaceType.None; race < RaceType.Length; race++)
        {
            AttitudeFactors[race] = new ZenmevelEnumIndexedArray_AttitudeFactorType<float>(AttitudeFactorType.Length);
        }
    }
    /// <summary>
    /// Builds a new race with rolled traits. One roll from 0 to 100 picks the equilibrium
    /// consequence using cumulative thresholds. For example, with ChanceToStayAtEquilibrium 60 and
    /// ChanceToInternalWar 25, a seed of 10 gives Crowded, 70 gives InternalWar and 90 gives
    /// Warlike.
    /// </summary>
    public static RaceState Create(RaceTypeData RaceTypeData)
    {
        RaceState toReturn = new RaceState(RaceTypeData);
        int seed = Configuration.PermanentRandom.Next(0, 100);
        if (seed < RaceTypeData.ChanceToStayAtEquilibrium)
            toReturn.EqulibriumConsequenceState = RaceStatus.Crowded;
        else if (seed < RaceTypeData.ChanceToStayAtEquilibrium + RaceTypeData.ChanceToInternalWar)
            toReturn.EqulibriumConsequenceState = RaceStatus.InternalWar;
        else
            toReturn.EqulibriumConsequenceState = RaceStatus.Warlike;

        // Drawn here so each race keeps its own ship spawn seed, which is saved and reloaded with
        // it.
        toReturn.RandomSeedForShipSpawns = Configuration.PermanentRandom.Next();

        // Picks one entry from the list of valid priorities, using a random index within the
        // list's count.
        List<TechnologyPriorityType> valid = TechnologyPriorityTypeData.GetValidPriorities();
        toReturn.BaseTechnologyPreference = valid[Configuration.PermanentRandom.Next(0, valid.Count)];
        // The starting skill and the armada cap are both rolled between the minimum and maximum
        // that this race type defines.
        toReturn.TechnicalStartingSkill = Configuration.PermanentRandom.NextFloat(RaceTypeData.MinTechnicalStartingSkill, RaceTypeData.MaxTechnicalStartingSkill);
        toReturn.MaxArmadas = Configuration.PermanentRandom.Next(RaceTypeData.MinimumMaxArmadas, RaceTypeData.MaximumMaxArmadas);

        // Runs after every other field is assigned, so whatever it reads sees the finished state.
        // DeserializeFrom ends the same way.
        toReturn.RecalculateHullAndShieldMultipliers(false);
        return toReturn;
    }






    /// <summary>
    /// Writes the race as a fixed header of scalars followed by length-prefixed blocks.
    /// DeserializeFrom must read these items back in exactly this order. Adding, removing or
    /// reordering a write without changing the reader, and gating it by version there, would
    /// misalign every value after it.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
    {
        // Enums are cast to int. The header order here must match the long run of reads at the
        // start of DeserializeFrom.
        Buffer.AddItem((int)this.TypeData.Type)
                .AddItem(this.IsSpacefaring)
                .AddItem((int)this._currentState)
                .AddItem((int)this.EqulibriumConsequenceState)
                .AddItem(this.NumberOfGroundCombatKills)
                .AddItem(this.NumberOfGroundCombatDeaths)
                .AddItem((int)this.CurrentAlliance)
                .AddItem((int)this.CurrentNavalPriority)
                .AddItem(this.TechnicalStartingSkill)
                .AddItem(this.ForcedIntoTruceForXMonths)
                .AddItem(this.ForcedIntoUneasyTruceForXMonths)
                .AddItem(this.CurrentSuffixItntegerForAllNames)
                .AddItem(this.SuppressRaidBehaviorForXMonths)
                .AddItem(this.InfluenceLostWithRacesIDislike)
                .AddItem(this.InfluenceLostWithRacesILike)
                .AddItem(this.CurrentHomeworldID)
                .AddItem(this.NumberOfTimesLostAPlanet)
                .AddItem(this.CreditCostFromPriorMeddling)
                .AddItem(this.CreditCostFromPriorTechThefts)
                .AddItem(this.RemainingMonthsOfBurlustTurmoil)
                .AddItem(this.RageMomentum)
                .AddItem(this.HasPlayerOpenedPoliticsScreenForThisRace)
                .AddItem((int)this.RaceThatTookOurLastPlanet)
                .AddItem(this.MaxArmadas)
                .AddItem(this.MonthsSinceContractLastDoneForUs)
                .AddItem(this.ProgressTowardsNextSpyProbe)
                .AddItem((int)this.BaseTechnologyPreference)
                .AddItem(this.MonthBecameSpacefaring)
                .AddItem(this.HasBoostedScienceRateForXMonthsOutOfFearOfHydral)
                .AddItem(this.CurrentFederationPoints)
                .AddItem(this.WantsFleetPriorityRecalculation)
                .AddItem(this.HasPlayerDiplomat)
                .AddItem(this.ReducedChanceOfFallingForFalseEvidenceOfConspiracies)
                .AddItem(this.RandomSeedForShipSpawns)
                ;
        // For each race, a presence flag and an inner length come before the factor values. The
        // reader skips a race whose flag is false and keeps the default array for it.
        Buffer.AddItem((int)RaceType.Length);
        for (RaceType race = RaceType.None; race < RaceType.Length; race++)
        {
            Buffer.AddItem(true); //this is a paranoid flag for if it is ever null
            Buffer.AddItem((int)AttitudeFactorType.Length);
            for (AttitudeFactorType attitudeType = AttitudeFactorType.None; attitudeType < AttitudeFactorType.Length; attitudeType++)
            {
                Buffer.AddItem(this.AttitudeFactors[race][attitudeType]);
            }   
        }
        Buffer.AddItem((int)InfluenceFactorType.Length);
        for (InfluenceFactorType factor = InfluenceFactorType.None; factor < InfluenceFactorType.Length; factor++)
        {
            Buffer.AddItem(this.InfluenceFactors[factor]);
        }
        // Writes the count first, then only the ids of the techs that are flagged as researched.
        Buffer.AddItem(this.GetNumberOfResearchedTechs());
        for (TechType tech = TechType.SolettaArray; tech < TechType.Length; tech++)
        {
            if (!this.ResearchedTechs[tech]) continue;
            Buffer.AddItem((int)tech);
        }
        // Writes the count first, then a disease id and cure value pair for each positive entry.
        Buffer.AddItem(this.GetNumberOfTemporaryCures());
        for (DiseaseType disease = DiseaseType.MaggotPox; disease < DiseaseType.Length; disease++)
        {
            if (this.TemporaryCures[disease] <= 0) continue;
            Buffer.AddItem((int)disease);
            Buffer.AddItem(this.TemporaryCures[disease]);
        }
        // Written raw, prefixed by the array length, so the reader can ignore extra entries.
        Buffer.AddItem(this.MonthsSinceActionLastUsedInvertedInternal.Length);
        for (int index = 0; index < this.MonthsSinceActionLastUsedInvertedInternal.Length; index++)
        {
            Buffer.AddItem(this.MonthsSinceActionLastUsedInvertedInternal[index]);
        }
        // Writes the block count, then for each block the issue count and one bool per issue.
        Buffer.AddItem(this.PolitcalPowerBlockPositions.Count);
        for (int index = 0; index < this.PolitcalPowerBlockPositions.Count; index++)
        {
            Buffer.AddItem((int)PoliticalIssueType.Length);
            for (PoliticalIssueType type = PoliticalIssueType.None; type < PoliticalIssueType.Length; type++)
            {
                Buffer.AddItem(this.PolitcalPowerBlockPositions[index][type]);
            }
        }
        Buffer.AddItem(this.PreviouslyGeneratedNames.Count);
        for (int index = 0; index < this.PreviouslyGeneratedNames.Count; index++)
        {
            Buffer.AddItem(this.PreviouslyGeneratedNames[index]);
        }
        // Each pair is written as the key followed by the value. The reader relies on that order.
        Buffer.AddItem(this.CurrentSuffixIntegerByName.GetPairCount());
        for (int index = 0; index < this.CurrentSuffixIntegerByName.GetPairCount(); index++)
        {
            Buffer.AddItem(this.CurrentSuffixIntegerByName.GetPairByIndex(index).Key);
            Buffer.AddItem(this.CurrentSuffixIntegerByName.GetPairByIndex(index).Value);
        }
        // For each graph type, writes the point count and then each point through its own
        // SerializeTo.
        Buffer.AddItem((int)PopulationGraphWindowDisplayType.Length);
        for (PopulationGraphWindowDisplayType graphType = PopulationGraphWindowDisplayType.Population; graphType < PopulationGraphWindowDisplayType.Length; graphType++)
        {
            List<HistoricalDataPoint> data = this.HistoricalPopulationGraphData[graphType];
            Buffer.AddItem(data.Count);
            for (int i = 0; i < data.Count; i++)
                data[i].SerializeTo(Buffer, IsForSendingOverNetwork);
        }

        Buffer.AddItem((int)FleetGraphWindowDisplayType.Length);
        for (FleetGraphWindowDisplayType scaleType = FleetGraphWindowDisplayType.EffectivePower; scaleType < FleetGraphWindowDisplayType.Length; scaleType++)
        {
            List<HistoricalDataPoint> data = this.HistoricalShipsDataByScale[scaleType];
            Buffer.AddItem(data.Count);
            for (int i = 0; i < data.Count; i++)
                data[i].SerializeTo(Buffer, IsForSendingOverNetwork);
        }
        // Writes the modifier count, then each modifier serializes itself.
        Buffer.AddItem(this.Modifiers.Count);
        for (int i = 0; i < this.Modifiers.Count; i++)
            this.Modifiers[i].SerializeTo(Buffer, IsForSendingOverNetwork);
        // Each of the per-race arrays below is prefixed with RaceType.Length, one value per race.
        Buffer.AddItem((int)RaceType.Length);
        for (RaceType race = RaceType.None; race < RaceType.Length; race++)
            Buffer.AddItem(this.MonthTruceStartedTowardsRace[race]);
        // Despite its name, the loop variable steps through MetaMapNodeType values.
        Buffer.AddItem((int)MetaMapNodeType.Length);
        for (MetaMapNodeType race = MetaMapNodeType.None; race < MetaMapNodeType.Length; race++)
            Buffer.AddItem(this.PartialOutpostDispatchProgress[race]);
        Buffer.AddItem((int)RaceType.Length);
        for (RaceType race = RaceType.None; race < RaceType.Length; race++)
            Buffer.AddItem(this.MonthForcedWarStartedTowardsRace[race]);
        Buffer.AddItem((int)RaceType.Length);
        for (RaceType race = RaceType.None; race < RaceType.Length; race++)
            Buffer.AddItem(this.MonthMostRecentlyAtWarWithRace[race]);
        Buffer.AddItem((int)RaceType.Length);
        for (RaceType race = RaceType.None; race < RaceType.Length; race++)
            Buffer.AddItem(this.HasEverTakenPlanetFrom[race]);
        // Writes the tech id for each research category. Progress follows as a separate
        // length-prefixed block.
        Buffer.AddItem((int)TechResearchCategory.Length);
        for (TechResearchCategory researchType = TechResearchCategory.None; researchType < TechResearchCategory.Length; researchType++)
        {
            Buffer.AddItem((int)this.TechnologyCurrentlyBeingResearched[researchType]);
        }
        Buffer.AddItem((int)TechResearchCategory.Length);
        for (TechResearchCategory researchType = TechResearchCategory.None; researchType < TechResearchCategory.Length; researchType++)
        {
            Buffer.AddItem(this.ProgressTowardsCurrentTechnology[researchType]);
        }
    }
    /// <summary>
    /// Rebuilds a race from the buffer in SerializeTo's order. DeserializingWorldVersion decides
    /// which items are present in the data and how they are stored. Items that a save lacks keep
    /// their constructor defaults or get fresh random values. Entries beyond the current enum
    /// lengths are still read, so the position in the buffer stays correct, but they are discarded.
    /// </summary>
    public static RaceState DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion)
    {
        // The first int is the race type, which selects the type data passed to the constructor.
        RaceState toReturn = new RaceState(RaceTypeData.Lookup[InputBuffer.ReadInt32()]);
        toReturn.IsSpacefaring = InputBuffer.ReadBool();
        toReturn._currentState = (RaceStatus)InputBuffer.ReadInt32();
        toReturn.EqulibriumConsequenceState = (RaceStatus)InputBuffer.ReadInt32();
        toReturn.NumberOfGroundCombatKills = InputBuffer.ReadInt32();
        toReturn.NumberOfGroundCombatDeaths = InputBuffer.ReadInt32();
        // Saves from before Race_Attributes_Unused carry an extra int here. It is read only to
        // move the buffer past it.
        if (DeserializingWorldVersion < WorldSerializationVersion.Race_Attributes_Unused) InputBuffer.ReadInt32(); //descending finite aggression, common ascending finite attitude, total attitude unused from then
        toReturn.CurrentAlliance = (AllianceType)InputBuffer.ReadInt32();
        toReturn.CurrentNavalPriority = (NavyPriorityType)InputBuffer.ReadInt32();
        toReturn.TechnicalStartingSkill = InputBuffer.ReadFloat();
        // The saved skill was already read, which keeps the buffer aligned. For saves from before
        // Race_GetNewSkillModel it is replaced with a fresh roll in the type's range.
        if (DeserializingWorldVersion < WorldSerializationVersion.Race_GetNewSkillModel) toReturn.TechnicalStartingSkill = Configuration.PermanentRandom.NextFloat(toReturn.TypeData.MinTechnicalStartingSkill, toReturn.TypeData.MaxTechnicalStartingSkill);
        toReturn.ForcedIntoTruceForXMonths = InputBuffer.ReadInt32();
        toReturn.ForcedIntoUneasyTruceForXMonths = InputBuffer.ReadInt32();
        toReturn.CurrentSuffixItntegerForAllNames = InputBuffer.ReadInt32();
        toReturn.SuppressRaidBehaviorForXMonths = InputBuffer.ReadInt32();
        toReturn.InfluenceLostWithRacesIDislike = InputBuffer.ReadFloat();
        toReturn.InfluenceLostWithRacesILike = InputBuffer.ReadFloat();
        toReturn.CurrentHomeworldID = InputBuffer.ReadInt32();
        toReturn.NumberOfTimesLostAPlanet = InputBuffer.ReadInt32();
        toReturn.CreditCostFromPriorMeddling = InputBuffer.ReadInt32();
        // These two items exist only from ThievesAndBurlust onward. Earlier saves leave both at 0.
        if (DeserializingWorldVersion >= WorldSerializationVersion.ThievesAndBurlust)
        {
            toReturn.CreditCostFromPriorTechThefts = InputBuffer.ReadInt32();
            toReturn.RemainingMonthsOfBurlustTurmoil = InputBuffer.ReadInt32();
        }
        toReturn.RageMomentum = InputBuffer.ReadFloat();
        toReturn.HasPlayerOpenedPoliticsScreenForThisRace = InputBuffer.ReadBool();
        toReturn.RaceThatTookOurLastPlanet = (RaceType)InputBuffer.ReadInt32();
        toReturn.MaxArmadas = InputBuffer.ReadInt32();
        toReturn.MonthsSinceContractLastDoneForUs = InputBuffer.ReadInt32();
        toReturn.ProgressTowardsNextSpyProbe = InputBuffer.ReadFloat();
        // When the save lacks a preference, one is drawn from the range 0 to the value of None.
        if (DeserializingWorldVersion >= WorldSerializationVersion.RaceTechPriorities)
            toReturn.BaseTechnologyPreference = (TechnologyPriorityType)InputBuffer.ReadInt32();
        else //if it predates this existing, just give them a random one
            toReturn.BaseTechnologyPreference = (TechnologyPriorityType)Configuration.PermanentRandom.Next(0, (int)TechnologyPriorityType.None);
        // These remaps run for every save, whatever its version, so retired preference values are
        // always replaced by their current counterparts.
        if (toReturn.BaseTechnologyPreference == TechnologyPriorityType.Manufacturing_Old) //1.26 change, do it here
            toReturn.BaseTechnologyPreference = TechnologyPriorityType.Manufacturing;
        if (toReturn.BaseTechnologyPreference == TechnologyPriorityType.SpaceMilitaryUpgradedShips_Old) //1.54 change, integrated into SpaceMilitaryPower
            toReturn.BaseTechnologyPreference = TechnologyPriorityType.SpaceMilitaryPower;
        // Saves in this version window stored one tech and its progress. That pair is placed in
        // the slot for the tech's own category. When the tech is None, or its category is None,
        // the values are read but discarded.
        if (DeserializingWorldVersion >= WorldSerializationVersion.PlayerRechargeTech && DeserializingWorldVersion < WorldSerializationVersion.TechResearchCategories)
        {
            TechType techType = (TechType)InputBuffer.ReadInt32();
            float percent = InputBuffer.ReadFloat();
            if (techType != TechType.None)
            {
                TechResearchCategory researchType = techType.GetData().ResearchCategory;
                if (researchType != TechResearchCategory.None)
                {
                    toReturn.TechnologyCurrentlyBeingResearched[researchType] = techType;
                    toReturn.ProgressTowardsCurrentTechnology[researchType] = percent;
                }
            }
        }
        if (DeserializingWorldVersion >= WorldSerializationVersion.RaceAgitationFormula)
            toReturn.MonthBecameSpacefaring = InputBuffer.ReadFloat();
        if (DeserializingWorldVersion >= WorldSerializationVersion.DisabledScienceVic)
            toReturn.HasBoostedScienceRateForXMonthsOutOfFearOfHydral = InputBuffer.ReadInt32();
        if (DeserializingWorldVersion >= WorldSerializationVersion.FederationPoints)
            toReturn.CurrentFederationPoints = InputBuffer.ReadInt32();
        if (DeserializingWorldVersion >= WorldSerializationVersion.TogglableFleetSettings)
            toReturn.WantsFleetPriorityRecalculation = InputBuffer.ReadBool();
        if (DeserializingWorldVersion >= WorldSerializationVersion.DiplomacyActions)
            toReturn.HasPlayerDiplomat = InputBuffer.ReadBool();
        if (DeserializingWorldVersion >= WorldSerializationVersion.BreakthroughsAndConspiracies)
            toReturn.ReducedChanceOfFallingForFalseEvidenceOfConspiracies = InputBuffer.ReadFloat();
        // Saves without a stored seed get a fresh random one. The same version test then decides
        // whether legacy ship designs follow in the buffer.
        if (DeserializingWorldVersion >= WorldSerializationVersion.RandomSeedForShipSpawns)
            toReturn.RandomSeedForShipSpawns = InputBuffer.ReadInt32();
        else
            toReturn.RandomSeedForShipSpawns = Configuration.PermanentRandom.Next();
        // Legacy design data is a count followed by a presence flag per entry. Each present design
        // is parsed only to advance the buffer.
        if (DeserializingWorldVersion < WorldSerializationVersion.RandomSeedForShipSpawns)
        {
            int typesLength = InputBuffer.ReadInt32();
            for (int index = 0; index < typesLength; index++)
            {
                if (!InputBuffer.ReadBool()) continue;
                ShipDesign.DeserializeFromOld(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion); //wasted
            }
        }

        // For each race index, a false flag keeps the constructor's array. A true flag installs a
        // new array, although an index beyond RaceType.Length fills a throwaway array. Each value
        // is clamped to 0 to MAX_ATTITUDE_PER_FACTOR, and factor indexes beyond the enum are
        // dropped.
        int length = InputBuffer.ReadInt32();
        for (int index = 0; index < length; index++)
        {
            if (!InputBuffer.ReadBool())
                continue;
            ZenmevelEnumIndexedArray_AttitudeFactorType<float> factors = new ZenmevelEnumIndexedArray_AttitudeFactorType<float>(AttitudeFactorType.Length);
            if (index < (int)RaceType.Length)
                toReturn.AttitudeFactors[(RaceType)index] = factors;
            int innerlength = InputBuffer.ReadInt32();
            // From DisplayAttitudesPropertly onward the values are floats. Earlier saves stored
            // ints, so a stored 250 becomes 250f and fractions only appear in newer data.
            if (DeserializingWorldVersion >= WorldSerializationVersion.DisplayAttitudesPropertly)
            {
                for (int i2 = 0; i2 < innerlength; i2++)
                {
                    float amount = InputBuffer.ReadFloat(); //set back to float so we can have things that are less than one
                    if (amount < 0) amount = 0;
                    if (amount > MAX_ATTITUDE_PER_FACTOR) amount = MAX_ATTITUDE_PER_FACTOR;
                    if (i2 < (int)AttitudeFactorType.Length)
                        factors[(AttitudeFactorType)i2] = amount;
                }
            }
            else
            {
                for (int i2 = 0; i2 < innerlength; i2++)
                {
                    float amount = (float)InputBuffer.ReadInt32(); //this used to be int
                    if (amount < 0) amount = 0;
                    if (amount > MAX_ATTITUDE_PER_FACTOR) amount = MAX_ATTITUDE_PER_FACTOR;
                    if (i2 < (int)AttitudeFactorType.Length)
                        factors[(AttitudeFactorType)i2] = amount;
                }
            }
        }

        // The influence block uses the same float-or-int split and clamping as attitudes, but
        // without per-entry presence flags.
        length = InputBuffer.ReadInt32();
        if (DeserializingWorldVersion >= WorldSerializationVersion.DisplayAttitudesPropertly)
        {
            for (int index = 0; index < length; index++)
            {
                float amount = InputBuffer.ReadFloat(); //set back to float so we can have things that are less than one
                if (amount < 0) amount = 0;
                if (amount > MAX_INFLUENCE_PER_FACTOR) amount = MAX_INFLUENCE_PER_FACTOR;
                if (index < (int)InfluenceFactorType.Length)
                    toReturn.InfluenceFactors[(InfluenceFactorType)index] = amount;
            }
        }
        else
        {
            for (int index = 0; index < length; index++)
            {
                float amount = (float)InputBuffer.ReadInt32(); //this used to be int
                if (amount < 0) amount = 0;
                if (amount > MAX_INFLUENCE_PER_FACTOR) amount = MAX_INFLUENCE_PER_FACTOR;
                if (index < (int)InfluenceFactorType.Length)
                    toReturn.InfluenceFactors[(InfluenceFactorType)index] = amount;
            }
        }

        // Every stored tech id is consumed, but only an id that is in range, not None, not
        // deprecated and eligible for this race sets its flag.
        length = InputBuffer.ReadInt32();
        for (int index = 0; index < length; index++)
        {
            TechType type = (TechType)InputBuffer.ReadInt32();
            if (type < TechType.None || type >= TechType.Length)
                continue;
            if (type.GetData().IsDeprecated || type == TechType.None)
                continue;
            if (!type.GetData().GetIsRaceEligible(toReturn.TypeData.Type))
                continue;
            toReturn.ResearchedTechs[type] = true;
        }
        // Each entry is a disease id followed by its value. The value is read even when the id is
        // out of range and ignored, so the pairs stay aligned.
        if (DeserializingWorldVersion >= WorldSerializationVersion.TemporaryCures)
        {
            length = InputBuffer.ReadInt32();
            for (int index = 0; index < length; index++)
            {
                DiseaseType disease = (DiseaseType)InputBuffer.ReadInt32();
                int cure = InputBuffer.ReadInt32();
                if ((int)disease >= 0 && disease < DiseaseType.Length)
                    toReturn.TemporaryCures[disease] = cure;
            }
        }
        // This runs after the researched techs have been loaded, so for such a race any loaded
        // flags are cleared as well.
        if(toReturn.IsObscuraInvadedRace)
        {
            for (TechType type = TechType.None; type < TechType.Length; type++ )
                toReturn.ResearchedTechs[type] = false; //entirely unique research tree :)
        }
        // Saves from before TypeDependentDiplomaticActions leave every counter at 0. Extra stored
        // entries are read and dropped.
        if (DeserializingWorldVersion >= WorldSerializationVersion.TypeDependentDiplomaticActions)
        {
            length = InputBuffer.ReadInt32();
            for (int index = 0; index < length; index++)
            {
                int months = InputBuffer.ReadInt32();
                if (index < toReturn.MonthsSinceActionLastUsedInvertedInternal.Length)
                    toReturn.MonthsSinceActionLastUsedInvertedInternal[index] = months;
            }
        }

        // The new block is appended before its issues are read, so the index used for writing the
        // issues points at that block.
        length = InputBuffer.ReadInt32();
        for (int index = 0; index < length; index++)
        {
            toReturn.PolitcalPowerBlockPositions.Add(new ZenmevelEnumIndexedArray_PoliticalIssueType<bool>(PoliticalIssueType.Length));
            int InnerLength = InputBuffer.ReadInt32();
            for (int innerIndex = 0; innerIndex < InnerLength; innerIndex++)
            {
                bool position = InputBuffer.ReadBool();
                if (innerIndex < (int)PoliticalIssueType.Length)
                    toReturn.PolitcalPowerBlockPositions[index][(PoliticalIssueType)innerIndex] = position;
            }
        }
        length = InputBuffer.ReadInt32();
        for (int index = 0; index < length; index++)
            toReturn.PreviouslyGeneratedNames.Add(InputBuffer.ReadString());
        // C# evaluates the indexer argument before the right-hand side, so the key string is read
        // before its int. That matches the write order.
        length = InputBuffer.ReadInt32();
        for (int index = 0; index < length; index++)
            toReturn.CurrentSuffixIntegerByName[InputBuffer.ReadString()] = InputBuffer.ReadInt32();
        // Points for a graph type beyond the current enum are read into a throwaway list, which
        // keeps the buffer aligned. Known types append to the lists the constructor made.
        length = InputBuffer.ReadInt32();
        for (int i = 0; i < length; i++)
        {
            PopulationGraphWindowDisplayType graphType = (PopulationGraphWindowDisplayType)i;
            List<HistoricalDataPoint> targetList = i < (int)PopulationGraphWindowDisplayType.Length ? toReturn.HistoricalPopulationGraphData[graphType] : new List<HistoricalDataPoint>();
            int innerLength = InputBuffer.ReadInt32();
            for (int innerIndex = 0; innerIndex < innerLength; innerIndex++)
                targetList.Add(HistoricalDataPoint.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion));
        }
        length = InputBuffer.ReadInt32();
        for (int i = 0; i < length; i++)
        {
            FleetGraphWindowDisplayType scaleType = (FleetGraphWindowDisplayType)i;
            List<HistoricalDataPoint> targetList = i < (int)FleetGraphWindowDisplayType.Length ? toReturn.HistoricalShipsDataByScale[scaleType] : new List<HistoricalDataPoint>();
            int innerLength = InputBuffer.ReadInt32();
            for (int innerIndex = 0; innerIndex < innerLength; innerIndex++)
                targetList.Add(HistoricalDataPoint.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion));
            // For older saves the BasePower points are kept but their values are set to 0.
            if (scaleType == FleetGraphWindowDisplayType.BasePower && DeserializingWorldVersion < WorldSerializationVersion.NormalizeBaseFleetPower)
            {
                for (int index = 0; index < targetList.Count; index++)
                    targetList[index].Value = 0;//this one needs to be regenerated to be set correctly
            }
        }

        // Each modifier reads itself, using the same version and network flags.
        length = InputBuffer.ReadInt32();
        for (int i = 0; i < length; i++)
            toReturn.Modifiers.Add(MetagameModifier.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion));
        // The four per-race and per-node arrays below are each present only from their own version
        // onward. Older saves leave them at zero.
        if (DeserializingWorldVersion >= WorldSerializationVersion.LongerForceTruces)
        {
            length = InputBuffer.ReadInt32();
            for (int index = 0; index < length; index++)
            {
                float month = InputBuffer.ReadFloat();
                if (index < (int)RaceType.Length)
                    toReturn.MonthTruceStartedTowardsRace[(RaceType)index] = month;
            }
        }
        if (DeserializingWorldVersion >= WorldSerializationVersion.RaceOutpostDispatchProgress)
        {
            length = InputBuffer.ReadInt32();
            for (int index = 0; index < length; index++)
            {
                float progress;
                if (DeserializingWorldVersion < WorldSerializationVersion.FractionalNPOutposts)
                    progress = InputBuffer.ReadInt32(); //switched from an int array to a float array
                else
                    progress = InputBuffer.ReadFloat();
                if (index < (int)MetaMapNodeType.Length)
                    toReturn.PartialOutpostDispatchProgress[(MetaMapNodeType)index] = progress;
            }
        }
        if (DeserializingWorldVersion >= WorldSerializationVersion.MonthForcedWarStartedTowardsRace)
        {
            length = InputBuffer.ReadInt32();
            for (int index = 0; index < length; index++)
            {
                float month = InputBuffer.ReadFloat();
                if (index < (int)RaceType.Length)
                    toReturn.MonthForcedWarStartedTowardsRace[(RaceType)index] = month;
            }
        }
        if (DeserializingWorldVersion >= WorldSerializationVersion.TruceWarMisgivingsAndCustomIcons)
        {
            length = InputBuffer.ReadInt32();
            for (int index = 0; index < length; index++)
            {
                float month = InputBuffer.ReadFloat();
                if (index < (int)RaceType.Length)
                    toReturn.MonthMostRecentlyAtWarWithRace[(RaceType)index] = month;
            }
        }
        if (DeserializingWorldVersion >= WorldSerializationVersion.FactionStuff)
        {
            length = InputBuffer.ReadInt32();
            for (int index = 0; index < length; index++)
            {
                bool hasTaken = InputBuffer.ReadBool();
                if (index < (int)RaceType.Length)
                    toReturn.HasEverTakenPlanetFrom[(RaceType)index] = hasTaken;
            }
        }
        // Each known category slot is first reset to None and then set only if the stored tech
        // passes the range, deprecation and eligibility checks. A category's progress is still
        // loaded when its tech is rejected.
        if (DeserializingWorldVersion >= WorldSerializationVersion.TechResearchCategories)
        {
            length = InputBuffer.ReadInt32();
            for (int index = 0; index < length; index++)
            {
                TechType type = (TechType)InputBuffer.ReadInt32();
                if (index >= (int)TechResearchCategory.Length)
                    continue;
                toReturn.TechnologyCurrentlyBeingResearched[(TechResearchCategory)index] = TechType.None;
                if (type < TechType.None || type >= TechType.Length)
                    continue;
                if (type.GetData().IsDeprecated)
                    continue;
                if (!type.GetData().GetIsRaceEligible(toReturn.TypeData.Type))
                    continue;
                toReturn.TechnologyCurrentlyBeingResearched[(TechResearchCategory)index] = type;
            }
            length = InputBuffer.ReadInt32();
            for (int index = 0; index < length; index++)
            {
                float progress = InputBuffer.ReadFloat();
                if (index < (int)TechResearchCategory.Length)
                    toReturn.ProgressTowardsCurrentTechnology[(TechResearchCategory)index] = progress;
            }
        }
        // This check is not gated by version. If the Normal slot holds a tech whose category is
        // SpaceCombat, that tech and its progress move to the SpaceCombat slot, and Normal is
        // reset to None with progress 0.
        if (toReturn.TechnologyCurrentlyBeingResearched[TechResearchCategory.Normal].GetData().ResearchCategory == TechResearchCategory.SpaceCombat)
        { //for 1.63, copy over old space combat research to new special category
            toReturn.TechnologyCurrentlyBeingResearched[TechResearchCategory.SpaceCombat] = toReturn.TechnologyCurrentlyBeingResearched[TechResearchCategory.Normal];
            toReturn.TechnologyCurrentlyBeingResearched[TechResearchCategory.Normal] = TechType.None;
            toReturn.ProgressTowardsCurrentTechnology[TechResearchCategory.SpaceCombat] = toReturn.ProgressTowardsCurrentTechnology[TechResearchCategory.Normal];
            toReturn.ProgressTowardsCurrentTechnology[TechResearchCategory.Normal] = 0;
        }
        // Same move for bombing upgrades. It sees the Normal slot after the step above, so it runs
        // only when that step left the tech in Normal.
        if (toReturn.TechnologyCurrentlyBeingResearched[TechResearchCategory.Normal].GetData().ResearchCategory == TechResearchCategory.BombingUpgrades)
        { //for 1.65, copy over old bombing upgrades to new special category
            toReturn.TechnologyCurrentlyBeingResearched[TechResearchCategory.BombingUpgrades] = toReturn.TechnologyCurrentlyBeingResearched[TechResearchCategory.Normal];
            toReturn.TechnologyCurrentlyBeingResearched[TechResearchCategory.Normal] = TechType.None;
            toReturn.ProgressTowardsCurrentTechnology[TechResearchCategory.BombingUpgrades] = toReturn.ProgressTowardsCurrentTechnology[TechResearchCategory.Normal];
            toReturn.ProgressTowardsCurrentTechnology[TechResearchCategory.Normal] = 0;
        }

        // Called after every migration has finished, matching the final step of Create.
        toReturn.RecalculateHullAndShieldMultipliers(false);
        return toReturn;
    }
}
