/*
 * Gives each map node type one descriptor object and adds a small wandering-decoration helper for
 * drawing around nodes. The MetaMapNodeTypeData constructor switches on the type to set flags,
 * combat bonuses and construction costs, then loads localized text and images by names built from
 * the type. Initialize runs that constructor once per enum value, storing each result in Lookup
 * and the destroyed-planet variants in DestroyedTypes; it must run before Lookup is read, after
 * Language.Current and Game.Instance exist. The GetName overloads fill or replace the "{0}" slot
 * in the localized name, and the duration helpers turn MonthsRequiredForPaidConstruction_Player
 * into build times and reward ratios. NonSimNodeDecoration keeps per-instance offset, heading and
 * scale state that DoDecorationStep advances each frame.
 */
using System;

public class MetaMapNodeTypeData
{
    #region Data Declarations
    /// <summary>
    /// Indexed by (int)MetaMapNodeType; Initialize fills one slot per value below Length. Slots
    /// stay null until then, and a None entry holds an object with only Type set, because the
    /// constructor returns early for it.
    /// </summary>
    public static readonly MetaMapNodeTypeData[] Lookup = new MetaMapNodeTypeData[(int)MetaMapNodeType.Length];
    #endregion

    #region Data Instance Variables
        public readonly MetaMapNodeType Type;
        /// <summary>
        /// Localized template that may start with a "{0} " slot for a race possessive; the GetName
        /// overloads fill that slot.
        /// </summary>
        public readonly string NameInternal = ""; //not "Name" to avoid clashing with the 'name' variable we use internally to identify user-defined data within Excel files
        /// <summary>
        /// NameInternal with a leading "{0} " removed, or NameInternal unchanged when it has no
        /// such prefix; used when the owner name is prepended separately.
        /// </summary>
        public readonly string NonRaceSpecificName = ""; //not "Name" to avoid clashing with the 'name' variable we use internally to identify user-defined data within Excel files
        public readonly string Description = "";
        public readonly GameImage Image;
        public readonly GameImage SmallPortraitImage;
        /// <summary>
        /// Loaded only for types with IsOutpost set; otherwise it stays empty.
        /// </summary>
        public readonly string OutpostPrefix = ""; //this is a way to let mods have specific icons for these, in a general way
        public readonly bool IsHQNode;
        public readonly bool IsFleetNode;
        public readonly bool IsDockableNode;
        public readonly bool IsMajorDockableNode; //homeworlds are major, outposts aren't
        public readonly bool IsOutpost;
        public readonly bool IsMarketDockable;

        public readonly float DefenseShipSpeedAddition = 0f;
        public readonly float AdditionToScience = 0f; //only counts if field is true
        public readonly float AdditionToManufacturing = 0f; //only counts if field is true
        public readonly float AdditionToGroundCombatMultiplier = 0f; //only counts if field is true; warning, this is an addition to a multiplier, so 1.7 means add 1.7, so if combined with the base multipliers and tech you get maybe..  10x instead of 10.7x
        public readonly float AdditionToSpaceCombatMultiplier = 0f; //only counts if field is true; warning, this is an addition to a multiplier, so 1.7 means add 1.7, so if combined with the base multipliers and tech you get maybe..  10x instead of 10.7x
        public readonly bool CanProduceShips;
        public readonly int PreferredDefenseFleetSize;
        public readonly bool ShouldBeRemovedIfNoDefenseShips;
        public readonly bool ShouldBeRemovedIfNoDestination;
        public readonly bool AutomaticallyBombardsHostilePlanets;
        public readonly bool IsRogueFleet;
        public readonly bool IsPirateFleet;
        public readonly bool IsAssaultFleet; //fleets sent out to attack other races' nodes
        public readonly bool IsDestroyedPlanet;
        public readonly NodeImageType NonPlanetNodeImageType;
        /// <summary>
        /// Defaults to 1; the constructor raises it for homeworlds (2), military outposts (2.5) and
        /// science, manufacturing and destroyed-planet nodes (1.5).
        /// </summary>
        public readonly float AutoresolveStrengthMultiplier = 1f;
        public readonly bool UsesCollisionInsteadDockingLogic;
        public readonly GameImage ExteriorImage;
        /// <summary>
        /// Set only for HomeFleet, to the particle pattern's own per-frame list, which is assigned
        /// by reference. Null for every other type, which PreloadAllImages checks for.
        /// </summary>
        public System.Collections.Generic.List<NonSimEffectSpawningProfile> OnMovementNonSimEffectSpawningProfiles;//Art Spawning Profile

        public readonly bool IsCapturableOutpost;

        /// <summary>
        /// Set together with the three fields below only through
        /// SetResourcesRequiredForPaidConstruction; types that never call it keep 0 months and -1
        /// counts.
        /// </summary>
        public int MonthsRequiredForPaidConstruction_Player; //this is for single-ship players
        public int ResourceCountRequiredForPaidConstruction_AI = -1;
        public int ResourceCountRequiredForPaidConstruction_Player = -1;
        public PlanetRawResourceType ResourceTypeRequiredForPaidConstruction;
        public CombatSideType CombatSideType = CombatSideType.Unknown;
        
        /// <summary>
        /// Holds DestroyedPlanet1 to 3 but not DestroyedHydralPlanet, which Initialize filters out.
        /// </summary>
        public static readonly System.Collections.Generic.List<MetaMapNodeTypeData> DestroyedTypes = new System.Collections.Generic.List<MetaMapNodeTypeData>(); //for random destroyed galaxies, etc
    #endregion

    #region MetaMapNodeTypeData
    /// <summary>
    /// Makes Initialize a one-time operation; repeat calls return without rebuilding Lookup or
    /// adding duplicates to DestroyedTypes.
    /// </summary>
    private static bool HasInitialized = false;
    public MetaMapNodeTypeData(MetaMapNodeType Type)
    {
        this.Type = Type;
        // These locals pick which text and image steps run after the switch; TextType lets several
        // types share one set of localized keys.
        bool AddToLookup = true;
        bool IncludeName = true;
        bool IncludeImage = true;
        MetaMapNodeType TextType = this.Type;
        switch (this.Type)
        {
            // Returning here skips every text and image load, so these descriptors keep their
            // default field values.
            case MetaMapNodeType.None:
            case MetaMapNodeType.Length:
                AddToLookup = false;
                IncludeName = false;
                return;
            // Gets no name and no map image, but the small-portrait check below still runs for it.
            case MetaMapNodeType.PotentialOutpostLocation:
                IncludeImage = false;
                IncludeName = false;
                break;
            // The home fleet is flagged as the HQ and as a rogue fleet, and has no map image.
            case MetaMapNodeType.HomeFleet:
                IsHQNode = true;
                IncludeImage = false;
                IsFleetNode = true;
                IsRogueFleet = true;

                //add some fun particle exhausts
                AddOnMovementNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.FighterExhaust);
                break;
            case MetaMapNodeType.AttackFleet:
                IsFleetNode = true;
                IsAssaultFleet = true;
                ShouldBeRemovedIfNoDefenseShips = true;
                AutomaticallyBombardsHostilePlanets = true;
                CombatSideType = CombatSide.CombatSideType.MainGovernment;
                break;
            case MetaMapNodeType.SkirmisherFleet:
                IsFleetNode = true;
                ShouldBeRemovedIfNoDefenseShips = true;
                CombatSideType = CombatSide.CombatSideType.MainGovernment;
                break;
            case MetaMapNodeType.OutpostBuildingFleet:
                IsFleetNode = true;
                ShouldBeRemovedIfNoDefenseShips = true;
                CombatSideType = CombatSide.CombatSideType.MainGovernment;
                break;
            case MetaMapNodeType.TradeFleet:
                IsFleetNode = true;
                ShouldBeRemovedIfNoDefenseShips = true;
                ShouldBeRemovedIfNoDestination = true;
                CombatSideType = CombatSide.CombatSideType.MainGovernment;
                break;
            case MetaMapNodeType.PirateFleet:
                IsFleetNode = true;
                ShouldBeRemovedIfNoDefenseShips = true;
                IsRogueFleet = true;
                IsPirateFleet = true;
                CombatSideType = CombatSide.CombatSideType.Pirates;
                // All three pirate types load the same shared exterior image here instead of in
                // the dockable-node branch, since they are not dockable.
                this.ExteriorImage = Game.Instance.LoadImage("OutpostPortraits/PirateBaseExterior", 1920, CompressionType.AlwaysCompressed, UnityEngine.TextureWrapMode.Clamp);
                break;
            case MetaMapNodeType.PirateBaseFleet:
                IsFleetNode = true;
                ShouldBeRemovedIfNoDefenseShips = true;
                IsRogueFleet = true;
                IsPirateFleet = true;
                CombatSideType = CombatSide.CombatSideType.Pirates;
                this.ExteriorImage = Game.Instance.LoadImage("OutpostPortraits/PirateBaseExterior", 1920, CompressionType.AlwaysCompressed, UnityEngine.TextureWrapMode.Clamp);
                break;
            case MetaMapNodeType.PirateSalvageFleet:
                IsFleetNode = true;
                ShouldBeRemovedIfNoDefenseShips = true;
                IsRogueFleet = true;
                IsPirateFleet = true;
                CombatSideType = CombatSide.CombatSideType.Pirates;
                this.ExteriorImage = Game.Instance.LoadImage("OutpostPortraits/PirateBaseExterior", 1920, CompressionType.AlwaysCompressed, UnityEngine.TextureWrapMode.Clamp);
                break;
            // Planet crackers and rogue asteroids are fleet nodes that resolve arrival by
            // collision instead of docking.
            case MetaMapNodeType.PlanetCracker:
                IsFleetNode = true;
                UsesCollisionInsteadDockingLogic = true;
                break;
            case MetaMapNodeType.AFAFleet:
                IsFleetNode = true;
                ShouldBeRemovedIfNoDefenseShips = true;
                IsRogueFleet = true;
                CombatSideType = CombatSide.CombatSideType.AFA;
                break;
            case MetaMapNodeType.AssassinFleet:
                IsFleetNode = true;
                ShouldBeRemovedIfNoDefenseShips = true;
                IsRogueFleet = true;
                CombatSideType = CombatSide.CombatSideType.Assassins;
                break;
            case MetaMapNodeType.RacialHomeworld:
                IncludeImage = false;
                IsDockableNode = true;
                IsMajorDockableNode = true;
                CanProduceShips = true;
                PreferredDefenseFleetSize = 4;
                AutoresolveStrengthMultiplier = 2.0f;
                AdditionToScience = 0.9f;
                AdditionToManufacturing = 0.3f;
                break;
            // Warp gates keep every default flag but still get a name, description and map image.
            case MetaMapNodeType.WarpGate:
                break;
            case MetaMapNodeType.MilitaryOutpost:
                IsDockableNode = true;
                IsOutpost = true;
                PreferredDefenseFleetSize = 2;
                AdditionToGroundCombatMultiplier = 8.6f;
                AdditionToSpaceCombatMultiplier = 2.1f;
                NonPlanetNodeImageType = NodeImageType.MilitaryOutpost;
                // 120 months for the player, 60000 Xenotime for the AI, and the player count
                // becomes ceil(60000 / 2) = 30000.
                SetResourcesRequiredForPaidConstruction(120, PlanetRawResourceType.Xenotime, 60000);//out of 30 years * 3 ai multiplier * 12 months... some huge number
                AutoresolveStrengthMultiplier = 2.5f;
                break;
            case MetaMapNodeType.ScienceOutpost:
                IsDockableNode = true;
                IsOutpost = true;
                PreferredDefenseFleetSize = 2;
                AdditionToScience = 3.1f;
                NonPlanetNodeImageType = NodeImageType.ScienceOutpost;
                IsCapturableOutpost = true; //the rest aren't currently
                SetResourcesRequiredForPaidConstruction(80, PlanetRawResourceType.Terbium, 50000);//out of 20 years * 3 ai multiplier * 12 months... some huge number
                AutoresolveStrengthMultiplier = 1.5f;
                break;
            case MetaMapNodeType.ManufacturingOutpost:
                IsDockableNode = true;
                IsOutpost = true;
                PreferredDefenseFleetSize = 3;
                AdditionToManufacturing = 0.6f;
                NonPlanetNodeImageType = NodeImageType.ManufacturingOutpost;
                IsCapturableOutpost = true; //the rest aren't currently
                SetResourcesRequiredForPaidConstruction(80, PlanetRawResourceType.Cesium, 50000);
                AutoresolveStrengthMultiplier = 1.5f;
                break;
            case MetaMapNodeType.BlackMarket:
                IsDockableNode = true;
                IsMarketDockable = true;
                NonPlanetNodeImageType = NodeImageType.BlackMarket;
                this.ExteriorImage = Game.Instance.LoadImage("OutpostPortraits/BlackMarketExterior", 1920, CompressionType.AlwaysCompressed, UnityEngine.TextureWrapMode.Clamp);
                break;
            case MetaMapNodeType.DestroyedPlanet1:
            case MetaMapNodeType.DestroyedPlanet2:
            case MetaMapNodeType.DestroyedPlanet3:
            case MetaMapNodeType.DestroyedHydralPlanet:
                // DestroyedPlanet2 and 3 read DestroyedPlanet1's text keys; the Hydral variant
                // keeps its own.
                if (this.Type != MetaMapNodeType.DestroyedHydralPlanet)
                    TextType = MetaMapNodeType.DestroyedPlanet1; //since they all share the same text
                IsDestroyedPlanet = true;
                IsDockableNode = true;
                PreferredDefenseFleetSize = 2;
                AutoresolveStrengthMultiplier = 1.5f;
                AdditionToScience = 8.0f;
                AdditionToManufacturing = 1.5f;
                break;
            case MetaMapNodeType.RogueAsteroid:
                IsFleetNode = true;
                UsesCollisionInsteadDockingLogic = true;
                break;
            case MetaMapNodeType.ThoraxianHunterFleet:
                IsFleetNode = true;
                ShouldBeRemovedIfNoDefenseShips = true;
                IsRogueFleet = true;
                CombatSideType = CombatSide.CombatSideType.MainGovernment;
                break;
            default:
                // Any enum value without a case stops initialization, so new node types must be
                // added to this switch.
                throw new Exception("MetaMapNodeTypeData.ctor: no switch case defined for Type '" + this.Type + "'!");
        }

        // Every type removed when it has no defense ships loses its map image here, so Image stays
        // null for those fleets.
        if (this.ShouldBeRemovedIfNoDefenseShips)
            IncludeImage = false;

        if (AddToLookup)
        {
            if (IncludeName)
            {
                // Keys are built from TextType, not Type, so grouped types share one name and
                // description.
                this.NameInternal = Language.Current.GetValue("MetaMapNode_Name_" + TextType.ToString());
                const string MODIFIER_STRING = "{0} ";
                // For example a template "{0} Outpost" yields "Outpost"; a template without the
                // prefix is copied as is.
                if (NameInternal.StartsWith(MODIFIER_STRING))
                    this.NonRaceSpecificName = this.NameInternal.Substring(MODIFIER_STRING.Length);
                else
                    this.NonRaceSpecificName = this.NameInternal;
                this.Description = Language.Current.GetValue("MetaMapNode_Desc_" + TextType.ToString());
            }
            // The prefix key uses TextType too, so it is looked up only when IsOutpost is set.
            if (IsOutpost)
                this.OutpostPrefix = Language.Current.GetValue("MetaMapNode_OutpostPrefix_" + TextType.ToString());
            if (IncludeImage)
            {
                Image = Game.Instance.LoadImage("MetaMap/" + this.Type.ToString(), 64, CompressionType.None, UnityEngine.TextureWrapMode.Clamp, true);
            }

            // The small portrait is optional: it is loaded only when the PNG exists under the
            // current directory's Images folder, otherwise SmallPortraitImage stays null.
            string SmallImageName = "OutpostPortraits/" + this.Type.ToString() + "Small";
            string SmallFullImagePath = Configuration.CurrentDirectory + "Images/" + SmallImageName + ".png";
            if (System.IO.File.Exists(SmallFullImagePath))
            {
                SmallPortraitImage = Game.Instance.LoadImage(SmallImageName, 256, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Clamp);
            }

            // Reached only by outposts and destroyed planets; homeworlds have no exterior and the
            // black market loaded its own above.
            if (IsDockableNode && !IsMajorDockableNode && !IsMarketDockable)
            { //certain original types just use a fallback, generic one
                string ExteriorImageName = "OutpostPortraits/" + this.Type.ToString() + "Exterior";
                switch (Type)
                {
                    case MetaMapNodeType.DestroyedHydralPlanet:
                        ExteriorImageName = "Aliens/Backgrounds/Hydral";
                        break;
                    case MetaMapNodeType.DestroyedPlanet1:
                    case MetaMapNodeType.DestroyedPlanet2:
                    case MetaMapNodeType.DestroyedPlanet3:
                        ExteriorImageName = "Scenes/PersonnelPodLands"; //no real need for something huge
                        break;
                }

                string ExteriorFullImagePath = Configuration.CurrentDirectory + "Images/" + ExteriorImageName + ".png";
                // The fallback to the military outpost exterior is not checked for existence.
                if (!System.IO.File.Exists(ExteriorFullImagePath))
                    ExteriorImageName = "OutpostPortraits/" + MetaMapNodeType.MilitaryOutpost + "Exterior";
                ExteriorImage = Game.Instance.LoadImage(ExteriorImageName, 1920, CompressionType.AlwaysCompressed, UnityEngine.TextureWrapMode.Clamp);

            }

        }
    }
    /// <summary>
    /// Fills "{0}" with an empty string, so a template "{0} Outpost" returns " Outpost" with its
    /// leading space kept.
    /// </summary>
    public static string GetName(MetaMapNodeTypeData TypeData)
    {
        return string.Format(TypeData.NameInternal, "");
    }
    /// <summary>
    /// Puts the race's possessive name into the "{0}" slot of NameInternal.
    /// </summary>
    public static string GetName(MetaMapNodeTypeData TypeData, RaceType Race)
    {
        return string.Format(TypeData.NameInternal, Race.GetData().NamePosessive);
    }
    /// <summary>
    /// Prepends the owner's possessive name, coloured with ColorHex and reset to white when
    /// allowed. Player-owned nodes use RaceType.None's data in place of Node.Owner.
    /// </summary>
    public static string GetName(MetaMapNode Node, bool AllowUseOfIndividualName, bool AllowUseOfColor)
    {
        string TheFullName;
        if (AllowUseOfColor)
        {
            if (Node.GetIsPlayerOwned(true))
                TheFullName = RaceType.None.GetData().ColorHex + RaceType.None.GetData().NamePosessive + ColorMath.WhiteString + " ";
            else
                TheFullName = Node.Owner.ColorHex + Node.Owner.NamePosessive + ColorMath.WhiteString + " ";
        }
        else
        {
            if (Node.GetIsPlayerOwned(true))
                TheFullName = RaceType.None.GetData().NamePosessive + " ";
            else
                TheFullName = Node.Owner.NamePosessive + " ";
        }

        // The individual name wins only when allowed and non-empty. Otherwise the race-free type
        // name is used, without any "{0}" slot.
        if (AllowUseOfIndividualName && Node.IndividualName != null && Node.IndividualName.Length > 0)
            return TheFullName + Node.IndividualName;
        else
            return TheFullName + Node.TypeData.NonRaceSpecificName;
    }
    /// <summary>
    /// Like the overload above but always coloured; BaseColorString is the colour restored after
    /// the owner name, letting callers keep a non-white surrounding text colour.
    /// </summary>
    public static string GetName(MetaMapNode Node, bool AllowUseOfIndividualName, string BaseColorString)
    {
        string TheFullName;
        if (Node.GetIsPlayerOwned(true))
            TheFullName = RaceType.None.GetData().ColorHex + RaceType.None.GetData().NamePosessive + BaseColorString + " ";
        else
            TheFullName = Node.Owner.ColorHex + Node.Owner.NamePosessive + BaseColorString + " ";

        if (AllowUseOfIndividualName && Node.IndividualName != null && Node.IndividualName.Length > 0)
            return TheFullName + Node.IndividualName;
        else
            return TheFullName + Node.TypeData.NonRaceSpecificName;
    }

    /// <summary>
    /// Players pay half the AI count, rounded up: 50000 gives 25000 and an odd 5 would give 3.
    /// </summary>
    public void SetResourcesRequiredForPaidConstruction(int MonthsRequiredForPlayer, PlanetRawResourceType ResourceType, int Count)
    {
        MonthsRequiredForPaidConstruction_Player = MonthsRequiredForPlayer;
        ResourceTypeRequiredForPaidConstruction = ResourceType;
        ResourceCountRequiredForPaidConstruction_AI = Count;
        //this is just for players building these:
        ResourceCountRequiredForPaidConstruction_Player = UnityEngine.Mathf.CeilToInt(Count / 2.0F);
    }

    /// <summary>
    /// Leaves the list null when the pattern has no data entry.
    /// </summary>
    private void AddOnMovementNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern Pattern)
    {
        ParticlePatternData data = ParticlePatternData.Lookup[(int)Pattern];
        if (data == null)
            return;
        this.OnMovementNonSimEffectSpawningProfiles = data.PerFrameNonSimEffectSpawningProfiles;
    }

    public static void Initialize()
    {
        if (HasInitialized)
            return;
        HasInitialized = true;

        // Iterates every enum value from 0 up to but not including Length; each constructor call
        // loads text and images, so this needs Language.Current and Game.Instance ready.
        for (MetaMapNodeType i = 0; i < MetaMapNodeType.Length; i++)
        {
            MetaMapNodeTypeData newData = new MetaMapNodeTypeData(i);
            MetaMapNodeTypeData.Lookup[(int)i] = newData;

            if (newData.IsDestroyedPlanet && i != MetaMapNodeType.DestroyedHydralPlanet)
                DestroyedTypes.Add(newData);
        }
    }
    /// <summary>
    /// Forces the map image and the per-frame effect images of the movement profiles to load; small
    /// portrait and exterior images are not touched here.
    /// </summary>
    public void PreloadAllImages()
    {
        if (Image != null) //this can be null for ships and for destroyed planets, for instance
            Image.CheckIfNeedsToLoad();

        if (this.OnMovementNonSimEffectSpawningProfiles != null)
        {
            for (int i = 0; i < this.OnMovementNonSimEffectSpawningProfiles.Count; i++)
                this.OnMovementNonSimEffectSpawningProfiles[i].TypeData.PreloadAllImages();
        }
    }
    #endregion

    #region GetEffectiveDispatchDurationToBuild
    /// <summary>
    /// Tech-adjusted months from World.Instance.GetManufacturingEffectiveMonths, multiplied by 6
    /// when the player builds alone; an effective 20 months becomes 120.
    /// </summary>
    public int GetEffectiveDispatchDurationToBuild(bool IsForPlayerLoneConstruction)
    {
        return World.Instance.GetManufacturingEffectiveMonths(this.MonthsRequiredForPaidConstruction_Player, World.Instance.PlayerTechs, RaceType.None) * (IsForPlayerLoneConstruction ? 6 : 1);
    }
    public float GetExpectedBuildingDispatchDurationWithConstructionWorkers(MetaMapNode Node, bool IsForPlayerLoneConstruction)
    {
        float DurationRemaining;
        return GetExpectedBuildingDispatchDurationWithConstructionWorkers(Node, IsForPlayerLoneConstruction, out DurationRemaining);
    }
    public float GetExpectedBuildingDispatchDurationWithConstructionWorkers(MetaMapNode Node, bool IsForPlayerLoneConstruction, out float NumberOfWorkersThatWouldBeConsumed)
    {
        float MonthsThatWouldBeSaved;
        return GetExpectedBuildingDispatchDurationWithConstructionWorkers(Node, IsForPlayerLoneConstruction, out NumberOfWorkersThatWouldBeConsumed, out MonthsThatWouldBeSaved);
    }
    /// <summary>
    /// Subtracts the owner's saved progress for this type from the full duration, then spends
    /// contracted construction workers on everything above the last month.
    /// </summary>
    public float GetExpectedBuildingDispatchDurationWithConstructionWorkers(MetaMapNode Node, bool IsForPlayerLoneConstruction, out float NumberOfWorkersThatWouldBeConsumed, out float MonthsThatWouldBeSaved)
    {
        float DurationRemaining = this.GetEffectiveDispatchDurationToBuild(IsForPlayerLoneConstruction) - Node.Owner.State.PartialOutpostDispatchProgress[this.Type];
        // Workers can never cut the final month, so a remaining duration of 1 or less takes none.
        if (DurationRemaining > 1)
        {
            float ReducedDuration = DurationRemaining - 1;

            float MonthsSavedPerWorker = GetMonthsSavedPerConstructionWorker();
            // Example with 1 month saved per worker: 10 remaining gives 9 reducible; with 4
            // workers 4 are consumed and 6 remain; with 20 workers 9 are consumed and 1 remains.
            float WorkersRequiredToComplete = ReducedDuration / MonthsSavedPerWorker;
            NumberOfWorkersThatWouldBeConsumed = Math.Min(WorkersRequiredToComplete, World.Instance.PlayerContractedConstructionWorkers);
            //not like you're actually letting NumberOfWokersThatWouldBeConsumed go from 7.8 to 7 here, you treat it as 7.8
            MonthsThatWouldBeSaved = NumberOfWorkersThatWouldBeConsumed * MonthsSavedPerWorker;
            // Keeps the saving from going past the reducible part, so the result never drops below
            // 1 in this branch.
            if (MonthsThatWouldBeSaved > ReducedDuration)
                MonthsThatWouldBeSaved = ReducedDuration;

            DurationRemaining -= MonthsThatWouldBeSaved;
        }
        else
        {
            // Both outputs are zero when no worker can help.
            NumberOfWorkersThatWouldBeConsumed = 0;
            MonthsThatWouldBeSaved = 0;
        }
        return DurationRemaining;
    }
    /// <summary>
    /// Ratio of base months to tech-adjusted months; base 120 and effective 80 gives 1.5. A
    /// non-positive value on either side gives 1 to avoid dividing by zero.
    /// </summary>
    public float GetEffectiveRewardMultiplierPerMonth()
    {
        int EffectiveMonths = World.Instance.GetManufacturingEffectiveMonths(this.MonthsRequiredForPaidConstruction_Player, World.Instance.PlayerTechs, RaceType.None);
        if (EffectiveMonths <= 0 || this.MonthsRequiredForPaidConstruction_Player <= 0)
            return 1.0F;
        else if (EffectiveMonths == this.MonthsRequiredForPaidConstruction_Player)
            return 1.0F;
        else
            return ((float)this.MonthsRequiredForPaidConstruction_Player / (float)EffectiveMonths);
    }
    /// <summary>
    /// A fixed 1 month per worker, used by the duration estimate above.
    /// </summary>
    public static float GetMonthsSavedPerConstructionWorker()
    {
        return 1f;
    }
    #endregion
}
/// <summary>
/// Cosmetic state for a decoration that wanders around a node's centre while its scale pulses
/// between 0.5 and 1; each instance carries its own position, heading and timers.
/// </summary>
public class NonSimNodeDecoration
{
    /// <summary>
    /// Starts at a random scale between 0.5 and 1, with its own pulse speed, so decorations do not
    /// pulse in step.
    /// </summary>
    public float Scale = Configuration.FrivolousRandom.NextFloat(0.5f, 1f);
    public float ScaleSpeed = Configuration.FrivolousRandom.NextFloat(0.8f, 1.4f);

    public UnityEngine.Vector2 CurrentOffset;
    public UnityEngine.Vector2 DestinationOffset;

    public UnityEngine.Vector2 CurrentVector;
    public double CurrentAngleRadians;
    public float SecondsSinceGotCloserToDestination;
    public bool ScalingUp;

    /// <summary>
    /// Smallest distance to the current destination since it was chosen; DoDecorationStep compares
    /// against it to detect stalled movement.
    /// </summary>
    private double ClosestDistanceToDestinationSinceSet;

    /// <summary>
    /// Set on the first InitDecoration call so the random start heading and offset are chosen only
    /// once.
    /// </summary>
    public bool hasDoneDecorationStep = false;

    /// <summary>
    /// Dockable nodes use a radius of 90 to 110; other nodes use half of that, 45 to 55. The first
    /// call picks a random heading in whole degrees and a start offset anywhere within the maximum
    /// radius.
    /// </summary>
    public void InitDecoration(bool IsAroundDockableNode)
    {
        int MinDist = 90;
        int MaxDist = 110;
        if (!IsAroundDockableNode)
        {
            MinDist /= 2;
            MaxDist /= 2;
        }
        if (this.hasDoneDecorationStep == false)
        {
            this.hasDoneDecorationStep = true;
            CurrentAngleRadians = Mat.DegreesToRadiansD(Configuration.PermanentRandom.Next(0, 360));
            CurrentOffset = ZenmevelPoint.ZeroZeroPoint.GetRandomPointWithinDistance(Configuration.PermanentRandom, 0, MaxDist).ToVector2();
        }
    }
    /// <summary>
    /// Advances one frame: pulses the scale, picks a new destination when needed, turns toward it
    /// at a limited rate and moves forward, moving slower while turning.
    /// </summary>
    public void DoDecorationStep(float effectiveDeltaTime, float MaxVelocity, float MaxAngularVelocity, bool IsAroundDockableNode)
    {
        int MinDist = 90;
        int MaxDist = 110;
        if (!IsAroundDockableNode)
        {
            MinDist /= 2;
            MaxDist /= 2;
        }

        if (this.hasDoneDecorationStep == false)
            this.InitDecoration(IsAroundDockableNode);

        #region Scale up down
        // Scale bounces between 0.5 and 1 using Game.Instance.GameDeltaTime, not the
        // effectiveDeltaTime parameter.
        if (this.ScalingUp)
        {
            this.Scale += Game.Instance.GameDeltaTime * this.ScaleSpeed;
            if (this.Scale >= 1f)
            {
                this.Scale = 1f;
                ScalingUp = false;
            }
        }
        else
        {
            this.Scale -= Game.Instance.GameDeltaTime * this.ScaleSpeed;
            if (this.Scale <= 0.5f)
            {
                this.Scale = 0.5f;
                ScalingUp = true;
            }
        }
        #endregion


        UnityEngine.Vector2 LocalDestinationOffset = DestinationOffset;
        double LocalMaxVelocity = MaxVelocity;
        double DistanceForMove = LocalMaxVelocity * effectiveDeltaTime;

        double Distance = CurrentOffset.GetDistanceTo(LocalDestinationOffset, false);
        double Angle;
        double DestinationAngle;

        // Picks a new destination when this step would reach or pass it, or after a second without
        // getting closer. Up to 50 retries run if each new pick is still within one step. On the
        // first call the destination is still the zero vector.
        int loopPreventionCount = 50;
        while ((DistanceForMove >= Distance || SecondsSinceGotCloserToDestination >= 1) && loopPreventionCount > 0)
        {
            //keep rechoosing directions until we fail
            loopPreventionCount--;
            LocalDestinationOffset = this.DestinationOffset = ZenmevelPoint.ZeroZeroPoint.GetRandomPointWithinDistance(Configuration.PermanentRandom, MinDist, MaxDist).ToVector2();
            Distance = CurrentOffset.GetDistanceTo(LocalDestinationOffset, false);
            //reset this aspect too
            ClosestDistanceToDestinationSinceSet = Distance;
            SecondsSinceGotCloserToDestination = 0;
        }

        //disambiguate the destination angle from our angle
        DestinationAngle = Mat.AngleBetweenPointsRadiansDouble(CurrentOffset.x, CurrentOffset.y, LocalDestinationOffset.x, LocalDestinationOffset.y);
        // A negative heading makes the decoration face the destination immediately instead of
        // turning.
        if (this.CurrentAngleRadians < 0)
        {
            //if our angle hasn't done an update yet, just go there immediately
            Angle = Mat.SetAngleAndEnsureWithinRange(DestinationAngle, Mat.TwoPI);
        }
        else
        {
            double TwoPI = Mat.TwoPI;

            double clockwiseRotationAmount;
            // Computes the turn needed by increasing the angle and by decreasing it; for current
            // 0.1 and destination 6.0 these are 5.9 and about 0.38.
            if (this.CurrentAngleRadians <= DestinationAngle)
                clockwiseRotationAmount = DestinationAngle - this.CurrentAngleRadians;
            else
                clockwiseRotationAmount = TwoPI - this.CurrentAngleRadians + DestinationAngle;

            double clockwiseRotateRight;
            if (CurrentAngleRadians >= DestinationAngle)
                clockwiseRotateRight = this.CurrentAngleRadians - DestinationAngle;
            else
                clockwiseRotateRight = this.CurrentAngleRadians + (TwoPI - DestinationAngle);


            // Takes the shorter direction, preferring the increasing one on a tie.
            bool rotateClockwise = clockwiseRotationAmount <= clockwiseRotateRight;
            double rotationAmount = rotateClockwise ? clockwiseRotationAmount : clockwiseRotateRight;


            double maxRotation = MaxAngularVelocity * effectiveDeltaTime;


            double angularRotationToUse = rotationAmount;
            // Limits the turn this frame to MaxAngularVelocity times the frame time.
            if (angularRotationToUse >= 0)
            {
                if (angularRotationToUse > maxRotation)
                    angularRotationToUse = maxRotation;
            }
            else
            {
                if (-angularRotationToUse > maxRotation)
                    angularRotationToUse = -maxRotation;
            }


            // Turning the other way is applied as a negative change to the angle.
            if (!rotateClockwise)
                angularRotationToUse = -angularRotationToUse;


            //apply it!
            Angle = Mat.SetAngleAndEnsureWithinRange(CurrentAngleRadians + angularRotationToUse, TwoPI);


            //then modify DistanceForMove based on how much we rotated, so that we actually move slower while rotating.
            double angularDelta = Math.Abs(rotationAmount);
            double multiplyBy;
            // The slowdown uses the whole remaining turn, not this frame's clamped turn, so a
            // decoration still facing far from its target creeps until it lines up.
            if (angularDelta >= Mat.HalfPI)
                //we are walking backwards, so use the minimum value. note that we shouldn't hit this
                multiplyBy = 0.5f;
            else if (angularDelta <= 0)
                //let's not divide by 0 just in case!
                multiplyBy = 1.0f;
            else
                //otherwise, math: if both are .25, then speed is .75. if both are .5, then they're pointing perpendicular and speed is .5.
                multiplyBy = (float)(1.0f - (0.5f * (angularDelta / Mat.HalfPI)));

            DistanceForMove *= multiplyBy;
        }

        //then do math
        double distX = Math.Cos(Angle) * DistanceForMove;
        double distY = Math.Sin(Angle) * DistanceForMove;

        this.CurrentAngleRadians = Angle;
        UnityEngine.Vector2 OldOffset = CurrentOffset;
        CurrentOffset.x += (float)distX;
        CurrentOffset.y += (float)distY;


        // Any step that fails to beat the closest distance so far adds to the stall timer; getting
        // closer resets it and records the new closest distance.
        double NewDistance = CurrentOffset.GetDistanceTo(LocalDestinationOffset, false);
        if (NewDistance >= ClosestDistanceToDestinationSinceSet)
            SecondsSinceGotCloserToDestination += effectiveDeltaTime;
        else
        {
            SecondsSinceGotCloserToDestination = 0;
            ClosestDistanceToDestinationSinceSet = NewDistance;
        }
    }
}
