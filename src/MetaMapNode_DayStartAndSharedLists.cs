/*
 * Runs a map node's recurring upkeep. Each step it assigns a name, moves the node's stores into
 * the player's cargo in Betrayal mode, and tidies race and stockpile data. At the start of each
 * day it resets the daily combat record, checks for ground attacks, advances defense improvement
 * and sends throttled attack notifications. Helpers answer contract, destruction-count,
 * autoresolve, bombing-chance and credit-income questions. Static scratch lists and draw bags are
 * shared by every node, so their contents belong only to the call that is using them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime;


/// <summary>
/// rule of thumb: if your member always/almost always refers back to metagame stuff
/// as opposed to battlelocal stuff, put it on MetaMapNode. Battle stuff goes on
/// BattleMapNode.
/// 
/// This is NOT part of the meta or battle db. It's referenced from them by ID.
/// </summary>
public partial class MetaMapNode {
    private static readonly ZenmevelCharacterBuffer loggingBuffer = new ZenmevelCharacterBuffer();
    /// <summary>
    /// Records an RCI bar change as a contract consequence, or only predicts it when
    /// DoPredictionOnly is set. The shown value is the bar's literal value as read back through
    /// GetRCIImpact, together with the range that value falls in.
    /// </summary>
    public void LogRCIShift(RCIBarType Bar, float Amount, bool DoPredictionOnly) {
        // An Amount of exactly 0 counts as a positive change.
        ConsequenceType consequenceType = (Amount >= 0) ? ConsequenceType.RCIBarChange_Positive : ConsequenceType.RCIBarChange_Negative;
        float newValue = this.GetRCIImpact(Bar, RCIImpact.DisplayOnly_LiteralValue);
        // "0.##" keeps at most two decimals, so 1.5 gives "1.5", 2 gives "2" and 0.123 gives
        // "0.12". The owner's color hex is joined directly in front of its plural name.
        Contract.AddConsequence(consequenceType, DoPredictionOnly,
            new[] { this.IndividualName, Bar.GetData().Name, Amount.ToString("0.##"), newValue.ToString("0.##"), RCIRangeTypeData.GetRangeFor(newValue).GetData().Name, this.Owner.ColorHex + this.Owner.NamePlural }
            );
    }

    // NODE OPERATION
    public void DoNodePerStep() {
        this.AssignNameIfHasNone();

        // Only applies in Betrayal mode, to a major dockable node that the player owns.
        if(World.Instance.GameMode == GameModeType.Betrayal_EXP1 && this.TypeData.IsMajorDockableNode &&
           this.GetIsPlayerOwned(true)) { // ADD RESOURCES TO PLAYER IN BETRAYAL POST CAPTURE
            // Walks every resource type from Cesium up to, but not including, Length.
            for(PlanetRawResourceType type = PlanetRawResourceType.Cesium; type < PlanetRawResourceType.Length; type++) {
                // Only positive stores are moved; each moved store is zeroed so the same resources
                // are not credited again next step.
                if(this.ResourceStoresInternal[type] > 0) {
                    World.Instance.PlayerResourceCargo[type] += this.ResourceStoresInternal[type];
                    this.ResourceStoresInternal[type] = 0;
                }
            }
        }
        // These cleanups run every step, whatever the game mode.
        this.CleanUpRaceStuff();
        this.CleanUpStockpileStuff();
    }
    /// <summary>
    /// Caps demonstrators plus insurgents at the adult population, taking the excess from
    /// demonstrators first and then from insurgents. Example: population 100, demonstrators 5 and
    /// insurgents 110 give an excess of 15, of which only 5 can come from demonstrators. The second
    /// pass then finds 110 &gt; 100 and cuts insurgents by 10 to 100.
    /// </summary>
    public void CleanUpStockpileStuff() {
        int population = this.GetTotalAdultPopulation();
        if(this.Stockpile[StockpileItemType.AntiFederationDemonstrators] +
           this.Stockpile[StockpileItemType.AntiFederationInsurgents] > population) {
            // The excess is rounded up, so a fractional overshoot still removes one whole unit.
            int diff = Mathf.CeilToInt(this.Stockpile[StockpileItemType.AntiFederationDemonstrators] +
                                        this.Stockpile[StockpileItemType.AntiFederationInsurgents]) - population;
            // The cut is limited to the rounded-up demonstrator count. With 2.5 demonstrators, 3
            // is subtracted and leaves -0.5, which the loop at the end clamps back to 0.
            if(diff > Mathf.CeilToInt(this.Stockpile[StockpileItemType.AntiFederationDemonstrators]))
                diff = Mathf.CeilToInt(this.Stockpile[StockpileItemType.AntiFederationDemonstrators]);
            this.Stockpile[StockpileItemType.AntiFederationDemonstrators] -= diff;
        }
        if(this.Stockpile[StockpileItemType.AntiFederationDemonstrators] +
           this.Stockpile[StockpileItemType.AntiFederationInsurgents] > population) {
            int diff = Mathf.CeilToInt(this.Stockpile[StockpileItemType.AntiFederationDemonstrators] +
                                        this.Stockpile[StockpileItemType.AntiFederationInsurgents]) - population;
            if(diff > Mathf.CeilToInt(this.Stockpile[StockpileItemType.AntiFederationInsurgents]))
                diff = Mathf.CeilToInt(this.Stockpile[StockpileItemType.AntiFederationInsurgents]);
            this.Stockpile[StockpileItemType.AntiFederationInsurgents] -= diff;
        }

        // Infected population is capped by GetTotalPopulation(true), not by the adult count used
        // above.
        int totalPopulation = this.GetTotalPopulation(true);
        if(this.Stockpile[StockpileItemType.InfectedPopulation] > totalPopulation) this.Stockpile[StockpileItemType.InfectedPopulation] = totalPopulation;
        // Clamps every entry, None included, to zero. This covers the negatives that the
        // rounded-up subtractions above can leave.
        for(StockpileItemType type = StockpileItemType.None; type < StockpileItemType.Length; type++) {
            if(this.Stockpile[type] < 0) this.Stockpile[type] = 0;
        }
    }
    /// <summary>
    /// Daily node logic. The combat record is cleared first so that the new day's entries start
    /// from zero.
    /// </summary>
    public void DoNodeDayStartLogic() {
        this.MostRecentDay_NPCCombatRecord.ClearForNewDay();
        if(this.TypeData.IsMajorDockableNode) {
            // Races are checked from Acutian onward. The loop stops at the first race for which
            // CheckForGroundAttackBy returns true.
            for(RaceType race = RaceType.Acutian; race < RaceType.Length; race++)
                if(this.CheckForGroundAttackBy(race)) break;
        }

        // Major dockable nodes are reset to non-derelict before the derelict test below reads the
        // flag.
        if(this.TypeData.IsMajorDockableNode) this.IsDerelict = false; // set not derelict, ever

        //defense ticker
        float militaryOutpostTicker = 0;

        // A non-derelict outpost not owned by the player gains 1/120 per day. A node failing this
        // test, including a derelict or player-owned outpost, falls to the 1/480 branch if it is
        // dockable and not a market.
        if(this.TypeData.Type == MetaMapNodeType.MilitaryOutpost && !this.IsDerelict && !this.GetIsPlayerOwned(true)) {
            militaryOutpostTicker = (1f / 120f);
        }
        //Dockable nodes that aren't outposts should make 1/4 the changes of a military outpost or 1/480 ticks per day
        else if(this.TypeData.IsDockableNode && !this.TypeData.IsMarketDockable) {
            militaryOutpostTicker = (1f / 480f);
        }

        if(militaryOutpostTicker > 0) {
            for(int i = 0; i < this.DefenseArmadas.Count; i++) this.DefenseArmadas[i].AddPartialProgressTowardsImprovementFromMilitaryOutpost(militaryOutpostTicker);
            for(int i = 0; i < this.CurrentlyDefendedByAllies_Armadas.Count; i++) {
                // Allied armadas gain progress only when the owner race of their parent node
                // matches this node's owner.
                if(this.CurrentlyDefendedByAllies_Armadas[i].ParentNode.Owner.Type != this.Owner.Type) continue;
                this.CurrentlyDefendedByAllies_Armadas[i].AddPartialProgressTowardsImprovementFromMilitaryOutpost(militaryOutpostTicker);
            }
        }

        if(this.TypeData.IsDockableNode && World.Instance.PlayerIsInDispatch && this.CurrentlyUnderAttackBy_Armadas.Count > 0) {
            // Sends a notification if none was ever sent (stored date <= 0) or if at least 20
            // solar months have passed. With the last notice at 100, month 115 sends nothing and
            // month 120 sends one. The notice names the owner race of the first attacking armada.
            if(this.LastDateOfAttackDuringDispatchNotification <= 0 || World.Instance.SolarMonths - this.LastDateOfAttackDuringDispatchNotification >= 20) {
                if(this.GetIsPlayerOwned(true)) NotificationTypeData.Hook_RaceAttackedPlayerNode(this.CurrentlyUnderAttackBy_Armadas[0].ParentNode.Owner.Type, this);
                else NotificationTypeData.Hook_RaceAttackedNonPlayerNode(this.CurrentlyUnderAttackBy_Armadas[0].ParentNode.Owner.Type, this);

                this.LastDateOfAttackDuringDispatchNotification = (float)World.Instance.SolarMonths;
            }
        }
    }
    /// <summary>
    /// Static, so one instance is shared by all nodes.
    /// </summary>
    private static float[] tempStatic_MaturationTargetByProfession = new float[(int)ProfessionType.Length];

    private static readonly List<ProfessionType> tempStatic_eligibleProfessions = new List<ProfessionType>();

    private static readonly List<MinorityPopulationType> tempStatic_eligibleMinorityTypes = new List<MinorityPopulationType>();
    private static readonly List<RaceType> tempStatic_eligibleRaces = new List<RaceType>();
    private static readonly List<NodeBuildingType> tempStatic_DestroyRandomBuilding = new List<NodeBuildingType>();
    private static readonly List<int> tempStatic_InnerGetNewFleetDestination = new List<int>();

    private static readonly List<DiseaseType> tempStatic_GetEligibleDiseases = new List<DiseaseType>();
    private static readonly List<NodeBuildingType> eligibleBuildingTypes = new List<NodeBuildingType>();

    private static readonly List<NodeBuildingType> tempStatic_GetAcutianIndustryBuildingToBuild = new List<NodeBuildingType>();
    public static readonly List<AcutianIndustryType> tempStatic_DoAcutianIndustryQuorum = new List<AcutianIndustryType>();
    /// <summary>
    /// Returns true when the category needs no Acutian industry, or when any CEO on this node runs
    /// the needed industry.
    /// </summary>
    public bool GetCanAcutianContractCategoryBeDone(ContractCategory Category) {
        AcutianIndustryType needed = World.Instance.GetAcutianIndustryTypeForContractCategory(Category);
        if(needed == AcutianIndustryType.None) return true; //this is fine

        for(int i = 0; i < this.AcutianCEOs.Count; i++) {
            Alien ceo = this.AcutianCEOs[i];
            if(ceo.AcutianCEOIndustry != needed) continue;
            return true;
        }
        return false;
    }

    private static readonly List<PlanetRawResourceType> tempList_DoColonizeMoon = new List<PlanetRawResourceType>();

    private static readonly List<AbilityUseResultType> tempStatic_InvalidityReasons_GetMayFormTradeRouteWith = new List<AbilityUseResultType>();
    private static readonly List<PlanetRawResourceType> tempStatic_FirstSideResources = new List<PlanetRawResourceType>();
    private static readonly List<PlanetRawResourceType> tempStatic_OtherSideResources = new List<PlanetRawResourceType>();

    public delegate void ProcessorDelegate(MetaMapNode Item);
    public delegate bool EvaluatorDelegate(MetaMapNode Item);
    #region DateOfLastRecentBuildingDestruction
    //Manage a list of "cached" buildings which have been attacked within the last two years
    public int GetRecentlyDestroyedBuildingCount(NodeBuildingType BuildingType) {
        // Entries older than 20 solar months are pruned during the count. At month 50 the cutoff
        // is 30, so an entry at 29 is removed and one at 30 is kept and counted.
        float minimumDate = (float)World.Instance.SolarMonths - 20; //20 solar months = 2 years
        int result = 0;
        for(int i = 0; i < this.RecentBuildingDestructions.Count; i++) {
            Pair<NodeBuildingType, float> item = this.RecentBuildingDestructions[i];
            if(item.RightItem < minimumDate) {
                // The post-decrement makes the loop revisit the index that now holds the next
                // entry.
                this.RecentBuildingDestructions.RemoveAt(i--);
                continue;
            }
            if(item.LeftItem == BuildingType) result++;
        }
        return result;
    }
    #endregion

    /// <summary>
    /// Scales BasePower by the owner race's multiplier for the ship group, then by the node type's
    /// multiplier. For example, 100 × 1.2 × 0.5 gives 60. Each step is appended to LogTarget when
    /// it is not null.
    /// </summary>
    public float GetAutoresolveStrengthForBasePowerStationedHere(ZenmevelCharacterBuffer LogTarget, float BasePower, ShipGroup ShipGroup) {
        #region Minor Race Stuff
        //Mods for Autoresolve Defense Power due to Race Modifiers
        BasePower *= this.Owner.State.GetShipAutoResolveMultiplier(ShipGroup, LogTarget);
        if(LogTarget != null) {
            LogTarget.Add(Environment.NewLine).Add("result *= this.ParentNode.Owner.State.GetShipAutoResolveMultiplier( this.IsConsideredShipGroup ) = ").Add(BasePower.ToString("0.##"));
        }
        #endregion


        //Mods for Autoresolve Defense Power due to Position on Map
        BasePower *= this.TypeData.AutoresolveStrengthMultiplier;
        if(LogTarget != null) {
            LogTarget.Add(Environment.NewLine).Add("result *= this.ParentNode.TypeData.AutoresolveStrengthMultiplier = ").Add(BasePower.ToString("0.##"));
        }
        return BasePower;
    }
    /// <summary>
    /// Computes floor(150 / protection multiplier), clamped to 1..100. A multiplier of 30 gives 5,
    /// 1 gives 150 capped to 100, and 200 gives 0 raised to 1.
    /// </summary>
    public int GetPercentChanceToBombBuilding() {
        //30 should be like 5%
        int result = Mathf.FloorToInt(150f / this.GetAntiBombingProtectionMultiplier_Buildings());

        //never under 1% chance
        if(result < 1) result = 1;

        //max is 100% chance
        if(result > 100) result = 100;
        return result;
    }


    /// <summary>
    /// One credit per 500 adult population, using integer division, clamped to 1..1000. A
    /// population of 1200 gives 2, 300 gives 0 raised to 1, and 600000 gives 1200 capped to 1000.
    /// Owners whose race is not Betrayal-controlled get 0.
    /// </summary>
    public int GetCreditIncomeForPlayer() {
        if(!this.Owner.State.IsBetrayalControlledRace) return 0; //no credits for non-player

        int income = this.GetTotalAdultPopulation() / 500;
        if (income < 1) income = 1;
        if (income > 1000) income = 1000;
        return income;

    }

    private static readonly ZenmevelRandomDrawBag<AcutianIndustryType> tempStatic_DoAcutianTakeoverLogic_Industries = new ZenmevelRandomDrawBag<AcutianIndustryType>();
    private static readonly ZenmevelRandomDrawBag<NodeBuildingType> tempStatic_DoAcutianTakeoverLogic_Buildings = new ZenmevelRandomDrawBag<NodeBuildingType>();
    private static readonly ZenmevelRandomDrawBag<ThoraxianHiveQueenMood> tempStatic_DoHiveQueenMoodSwingLogic = ZenmevelRandomDrawBag<ThoraxianHiveQueenMood>.Create();

    private static readonly List<MetaMapNode.PlanetFigures> tempStatic_CheckForRenderOverlayData = new List<MetaMapNode.PlanetFigures>();
    /// <summary>
    /// One overlay entry drawn on a planet: an icon, text in a given font and spacing, and a
    /// tooltip.
    /// </summary>
    public struct PlanetFigures {
        public GameImage Icon;
        public string Text;
        public BitmapFontType Font;
        public int TextSpacing;
        public string TooltipText;
        public ZenmevelControlMouseoverDelegate TooltipDelegate;

        public static MetaMapNode.PlanetFigures Create(GameImage Icon, string Text, BitmapFontType Font, int TextSpacing, string TooltipText) {
            MetaMapNode.PlanetFigures item = new MetaMapNode.PlanetFigures();
            item.Icon = Icon;
            item.Text = Text;
            item.Font = Font;
            item.TextSpacing = TextSpacing;
            item.TooltipText = TooltipText;
            return item;
        }
        /// <summary>
        /// Sets a mouseover delegate instead of tooltip text, so TooltipText keeps its default
        /// null. The other overload likewise leaves TooltipDelegate null.
        /// </summary>
        public static MetaMapNode.PlanetFigures Create(GameImage Icon, string Text, BitmapFontType Font, int TextSpacing, ZenmevelControlMouseoverDelegate TooltipDelegate) {
            MetaMapNode.PlanetFigures item = new MetaMapNode.PlanetFigures();
            item.Icon = Icon;
            item.Text = Text;
            item.Font = Font;
            item.TextSpacing = TextSpacing;
            item.TooltipDelegate = TooltipDelegate;
            return item;
        }
    }
}
