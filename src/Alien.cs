/*
 * Records one alien character: its race, name, home node, death schedule, the role fields for
 * several races, bribe points and leverage. New aliens are made only on the server by
 * CreateNewOnServerOnly, which takes the next ID, registers the object in
 * World.Instance.AllAliensEver through CreateNewWithExistingID and then fills in race-specific
 * values. SerializeTo and DeserializeFrom write and read the same fields in the same order, so a
 * change to one must be matched in the other. Leverage changes go through ShiftLeverage and
 * ClearLeverage. Both report a consequence to Contract and change the stored value only when the
 * call is not a prediction.
 */
using System;

public class Alien
{
    public readonly int PrimaryKeyID;

    public RaceType Race;

    public string Name;

    /// <summary>
    /// Set to -1 when the alien is created without a node.
    /// </summary>
    public int ParentNodeID;

    public float SolarMonthAdded;

    public bool IsDead;
    /// <summary>
    /// CreateNewOnServerOnly sets this only for Peltian and Boarine aliens. For other races it
    /// stays at its default of 0.
    /// </summary>
    public float SolarMonthWillDieOn;

    public EvuckCouncilMemberDisposition EvuckDisposition;

    /// <summary>
    /// Also feeds the Evuck disposition weights through integer division: 39 points add 1 to
    /// BusinessMinded (39 / 20) and 1 to Peaceable (39 / 25).
    /// </summary>
    public int BribePoints;

    public AndorPartyType AndorIsSpeakerFor;
    public AcutianIndustryType AcutianCEOIndustry;
    public bool BurlustIsPrimeWarlord;
    public BoarineRegentPriority BoarinePriority;

    #region Leverage
    private int _leverage;

    public int Leverage { get { return _leverage; } }

    /// <summary>
    /// Returns Amount whether or not it was applied, and a zero amount records nothing. A gain is
    /// reported with plain ToString, and a cost is reported as its magnitude with thousands
    /// separators, so -1500 becomes "1,500". In prediction mode the consequence is still reported
    /// but _leverage is left untouched.
    /// </summary>
    public int ShiftLeverage(int Amount, bool DoPredictionOnly)
    {
        if (Amount == 0) return 0;

        if (Amount > 0)
        {
            Contract.AddConsequence(ConsequenceType.GainLeverage, DoPredictionOnly, Name, Amount.ToString());
        }
        else
        {
            Contract.AddConsequence(ConsequenceType.LeverageCost, DoPredictionOnly, Name, (-Amount).ToString("#,##0"));
        }
        if (!DoPredictionOnly)
            _leverage += Amount;

        return Amount;
    }
    #region ClearLeverage
    /// <summary>
    /// Reports LostAllLeverage on every call, even when leverage is already 0.
    /// </summary>
    public void ClearLeverage(bool DoPredictionOnly)
    {
        Contract.AddConsequence(ConsequenceType.LostAllLeverage, DoPredictionOnly, Name);
        if (!DoPredictionOnly)
            _leverage = 0;
    }
    #endregion
    #endregion

    /// <summary>
    /// Private, so instances come only from the two factory methods or DeserializeFrom.
    /// </summary>
    private Alien(int PrimaryKeyID)
    {
        this.PrimaryKeyID = PrimaryKeyID;
    }

    /// <summary>
    /// Throws on a multiplayer client. The ID is taken and the object registered before any field
    /// is set.
    /// </summary>
    public static Alien CreateNewOnServerOnly(RaceType Race, MetaMapNode ForNode)
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
            throw new Exception("CreateNewOnServerOnly called on client!");

        Alien newAlien = CreateNewWithExistingID(World.Instance.GetNextAlienPrimaryKeyID());

        newAlien.Race = Race;
        newAlien.Name = Race.GetData().State.GenerateNewName();
        newAlien.ParentNodeID = ForNode == null ? -1 : ForNode.PrimaryKeyID;
        newAlien.SolarMonthAdded = (float)World.Instance.SolarMonths;
        if (Race == RaceType.Peltian)
        {
            // Lifespan is the month added plus a draw from Next(45, 55). Boarine uses Next(90,
            // 120) below.
            newAlien.SolarMonthWillDieOn = (float)(newAlien.SolarMonthAdded + Configuration.PermanentRandom.Next(45, 55));
        }
        if (Race == RaceType.Evuck)
        {
            // Runs after Race is set but while BribePoints is still 0, so the bribe terms add
            // nothing to this first pick.
            newAlien.EvuckDisposition = newAlien.EvuckPickNewDisposition();
        }
        if (Race == RaceType.Boarine)
        {
            newAlien.SolarMonthWillDieOn = (float)(newAlien.SolarMonthAdded + Configuration.PermanentRandom.Next(90, 120));
        }
        return newAlien;
    }

    /// <summary>
    /// Adds the alien to AllAliensEver and sets nothing but the ID.
    /// </summary>
    public static Alien CreateNewWithExistingID(int PrimaryKeyID)
    {
        Alien result = new Alien(PrimaryKeyID);

        World.Instance.AllAliensEver.Add(result);

        return result;
    }

    /// <summary>
    /// Enums are written as int. Leverage is written last and must stay last so it lines up with
    /// the read in DeserializeFrom.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
    {
        Buffer.AddItem(PrimaryKeyID);
        Buffer.AddItem((int)Race);
        Buffer.AddItem(Name);
        Buffer.AddItem(ParentNodeID);
        Buffer.AddItem(SolarMonthAdded);

        Buffer.AddItem(IsDead);
        Buffer.AddItem(SolarMonthWillDieOn);

        Buffer.AddItem((int)EvuckDisposition);

        Buffer.AddItem(BribePoints);

        Buffer.AddItem((int)AndorIsSpeakerFor);

        Buffer.AddItem((int)AcutianCEOIndustry);
        Buffer.AddItem(BurlustIsPrimeWarlord);
        Buffer.AddItem((int)BoarinePriority);

        Buffer.AddItem(Leverage);
    }
    public static Alien DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion)
    {
        int ID = InputBuffer.ReadInt32();
        Alien result = new Alien(ID);

        result.Race = (RaceType)InputBuffer.ReadInt32();
        result.Name = InputBuffer.ReadString();
        result.ParentNodeID = InputBuffer.ReadInt32();
        result.SolarMonthAdded = InputBuffer.ReadFloat();
        
        result.IsDead = InputBuffer.ReadBool();
        
        result.SolarMonthWillDieOn = InputBuffer.ReadFloat();

        result.EvuckDisposition = (EvuckCouncilMemberDisposition)InputBuffer.ReadInt32();

        result.BribePoints = InputBuffer.ReadInt32();

        result.AndorIsSpeakerFor = (AndorPartyType)InputBuffer.ReadInt32();

        result.AcutianCEOIndustry = (AcutianIndustryType)InputBuffer.ReadInt32();
        result.BurlustIsPrimeWarlord = InputBuffer.ReadBool();
        result.BoarinePriority = (BoarineRegentPriority)InputBuffer.ReadInt32();

        result._leverage = InputBuffer.ReadInt32();

        
        // Raises the global counter to the largest ID loaded. If it starts below 3 and IDs 3, 9
        // and 5 are loaded, it ends at 9.
        if (result.PrimaryKeyID > World.Instance.GlobalLastAlienPrimaryKeyID)
            World.Instance.GlobalLastAlienPrimaryKeyID = result.PrimaryKeyID;

        return result;
    }

    /// <summary>
    /// Scans every bleat ever made. It counts only RacialBleat entries whose Author is this exact
    /// instance.
    /// </summary>
    public int GetNumberOfBleats()
    {
        int result = 0;
        for ( int i = 0; i < World.Instance.AllBleatsEver.Count; i++ )
        {
            IBleat bleatInterface = World.Instance.AllBleatsEver[i];
            if ( !(bleatInterface is RacialBleat) )
                continue;
            RacialBleat bleat = (RacialBleat)bleatInterface;
            if ( bleat.Author != this )
                continue;
            result++;
        }
        return result;
    }

    /// <summary>
    /// One bag is shared by all aliens. It is cleared before filling and after the pick, so weights
    /// from one call never carry into the next.
    /// </summary>
    private static readonly ZenmevelRandomDrawBag<EvuckCouncilMemberDisposition> tempStatic_EvuckPickNewDisposition = ZenmevelRandomDrawBag<EvuckCouncilMemberDisposition>.Create();
    /// <summary>
    /// Returns None when there is no Evuck homeworld, or when every disposition weight comes out
    /// zero or below. Each signed factor is split into a xenophobic part and a xenophilic part, and
    /// the parts feed the five weights.
    /// </summary>
    public EvuckCouncilMemberDisposition EvuckPickNewDisposition()
    {
        MetaMapNode meetingNode = World.Instance.FindEvuckHomeworld_SettingItIfNecessary();
        if (meetingNode == null)
            return EvuckCouncilMemberDisposition.None;

        tempStatic_EvuckPickNewDisposition.Clear();

        RaceState evuckData = RaceType.Evuck.GetData().State;

        float xenophilicCompatibility;
        float xenophobicCompatibility;

        const float compatibilityToBeConsideredAsGood = 1f;
        float compatibility = evuckData.GetCompatibilityFor(meetingNode);
        // Compatibility is split around 1. A value of 0.5 gives xenophobic 0.5, which adds
        // CeilToInt(50) = 50 to Warmonger. A value of 1.5 gives xenophilic 0.5, which adds 25 to
        // BusinessMinded and 15 to Peaceable.
        if ( compatibility < compatibilityToBeConsideredAsGood )
        {
            xenophobicCompatibility = compatibilityToBeConsideredAsGood - compatibility; // i.e. Evuck will refuse others
            xenophilicCompatibility = 0;
        }
        else
        {
            xenophobicCompatibility = 0;
            xenophilicCompatibility = compatibility - compatibilityToBeConsideredAsGood; // i.e. Evuck will trust others
        }

        const float wellbeingToBeConsideredAsGood = 0.5f;
        float xenophobicWellbeing;
        float wellbeing = evuckData.GetRacialWellbeingMultiplier();
        // Low wellbeing only pushes toward Isolationist. A value of 0.25 gives 0.25, which adds
        // 25.
        if ( wellbeing < wellbeingToBeConsideredAsGood )
            xenophobicWellbeing = wellbeingToBeConsideredAsGood - wellbeing; // i.e. Evuck will refuse others
        else
            xenophobicWellbeing = 0;

        int numberOfTimesLostAPlanet = evuckData.NumberOfTimesLostAPlanet;
        int numberOfDeaths = World.Instance.NumberOfEvuckCouncilDeaths;

        float influence = evuckData.Influence;
        float xenophilicInfluence;
        float xenophobicInfluence;
        // Negative influence feeds Isolationist and positive influence feeds Peaceable, each
        // divided by 5 and rounded.
        if ( influence < 0 )
        {
            xenophobicInfluence = -influence;
            xenophilicInfluence = 0;
        }
        else
        {
            xenophobicInfluence = 0;
            xenophilicInfluence = influence;
        }

        float positiveFederationAttitude = 0;
        float negativeFederationAttitude = 0;
        // Sums Evuck attitude toward each Federation member that DoForRacesMeeting visits, leaving
        // out the Evuck themselves. Positive and negative attitudes are summed apart.
        World.Instance.DoForRacesMeeting(null, delegate (RaceState race)
        {
            if ( race.TypeData.Type == RaceType.Evuck )
                return;

            if ( race.CurrentAlliance != AllianceType.Federation )
                return;

            float attitude = evuckData.GetAttitude(race.TypeData.Type);
            if ( attitude == 0 )
                return;

            if ( attitude > 0 )
                positiveFederationAttitude += attitude;
            else
                negativeFederationAttitude += attitude;
        });

        // Walks every value from Warmonger up to, but not including, Length. A value with no case
        // keeps weight 0 and is skipped.
        for ( EvuckCouncilMemberDisposition type = EvuckCouncilMemberDisposition.Warmonger; type < EvuckCouncilMemberDisposition.Length; type++ )
        {
            int weight = 0;
            switch ( type )
            {
                case EvuckCouncilMemberDisposition.Warmonger:
                    weight = 1;
                    weight += UnityEngine.Mathf.CeilToInt(xenophobicCompatibility * 100);
                    weight += numberOfTimesLostAPlanet * 20;
                    weight += numberOfDeaths * 5;
                    break;
                case EvuckCouncilMemberDisposition.Defensive:
                    weight = 10;
                    weight += numberOfTimesLostAPlanet * 30;
                    weight += numberOfDeaths * 10;
                    break;
                case EvuckCouncilMemberDisposition.BusinessMinded:
                    weight = 2;
                    weight += UnityEngine.Mathf.CeilToInt(xenophilicCompatibility * 50);
                    weight -= numberOfTimesLostAPlanet * 5;
                    weight -= numberOfDeaths;
                    weight += BribePoints / 20;
                    break;
                case EvuckCouncilMemberDisposition.Peaceable:
                    weight = 1;
                    weight += UnityEngine.Mathf.CeilToInt(xenophilicCompatibility * 30);
                    weight -= numberOfTimesLostAPlanet * 10;
                    weight -= numberOfDeaths * 5;
                    weight += BribePoints / 25;
                    weight += UnityEngine.Mathf.RoundToInt(positiveFederationAttitude / 5);
                    weight -= UnityEngine.Mathf.RoundToInt(negativeFederationAttitude / 10);
                    weight += UnityEngine.Mathf.RoundToInt(xenophilicInfluence / 5);
                    break;
                case EvuckCouncilMemberDisposition.Isolationist:
                    weight = 10;
                    weight += UnityEngine.Mathf.RoundToInt(negativeFederationAttitude / 5);
                    weight += UnityEngine.Mathf.RoundToInt(xenophobicInfluence / 5);
                    weight += UnityEngine.Mathf.CeilToInt(xenophobicWellbeing * 100);
                    break;
            }

            // Zero or negative weights are dropped. For example, Peaceable with no other terms and
            // one lost planet gets 1 - 10 = -9.
            if ( weight <= 0 )
                continue;

            tempStatic_EvuckPickNewDisposition.AddItem(type, weight);
        }

        if ( !tempStatic_EvuckPickNewDisposition.GetHasItems() )
            return EvuckCouncilMemberDisposition.None;

        // Draws from the bag with PermanentRandom, then clears the bag.
        EvuckCouncilMemberDisposition disposition = tempStatic_EvuckPickNewDisposition.PickRandomItemAndReplace(Configuration.PermanentRandom);
        tempStatic_EvuckPickNewDisposition.Clear();
        return disposition;
    }
    
    /// <summary>
    /// Only the first call on a living alien changes anything, so each Evuck adds one council
    /// death. That count later raises the Warmonger and Defensive weights in
    /// EvuckPickNewDisposition.
    /// </summary>
    public void EnsureIsDead()
    {
        if ( !IsDead )
        {
            IsDead = true;
            if ( Race == RaceType.Evuck )
                World.Instance.NumberOfEvuckCouncilDeaths++;
        }
    }
}
