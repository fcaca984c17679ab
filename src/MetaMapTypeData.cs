/*
 * Holds per-map-type settings and builds the meta map for one type. Initialize fills the static
 * Lookup table once. GenerateMap first calls LoadXml, which reads the type's XML file and, through
 * ProcessLoadedXml and ProcessNode, creates a node or a pirate spawn point for each entry, giving
 * typed entries a random installed planet type and image. GenerateMap then pulls the named nodes
 * out of the world, picks up to eight spaced-out homeworlds from them, and prunes what lies near
 * each one. It then turns one leftover into a destroyed planet, assigns owners and places the
 * player's home fleet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class MetaMapTypeData
{

    #region Static Fields

    /// <summary>
    /// Indexed by the integer value of MetaMapType and sized to its Length member; only Initialize
    /// fills it.
    /// </summary>
    public static MetaMapTypeData[] Lookup = new MetaMapTypeData[(int)MetaMapType.Length];

    /// <summary>
    /// Each constructor call appends its map type here, so the list holds every entry built, in
    /// construction order.
    /// </summary>
    public static List<MetaMapType> MapTypeList = new List<MetaMapType>();

    /// <summary>
    /// Guards Initialize so the table is built a single time per process.
    /// </summary>
    private static bool HasInitialized;

    #endregion Static Fields

    #region Fields

    public string Description;

    public string Name;

    public MetaMapType MapType;

    /// <summary>
    /// Path to the XML layout read by LoadXml, built in the constructor from the configuration
    /// directory and the map type name.
    /// </summary>
    public string XmlFilename;

    #endregion Fields

    #region Constructors and Finalizers

    /// <summary>
    /// Only None, Length and Default pass the switch; any other value throws, so a new MetaMapType
    /// needs its own case here before Initialize can build it.
    /// </summary>
    public MetaMapTypeData(MetaMapType TileType)
    {
        this.MapType = TileType;
        switch (this.MapType)
        {
            case MetaMapType.None:
            case MetaMapType.Length:
                break;
            case MetaMapType.Default:
                break;
            default:
                throw new Exception("MetaMapTypeData.ctor: no switch case defined for '" + this.MapType + "'!");
        }

        MetaMapTypeData.MapTypeList.Add(this.MapType);

        // Name and description come from language keys made of a prefix plus the enum name, such
        // as MetaMapType_Name_Default.
        this.Name = Language.Current.GetValue("MetaMapType_Name_" + this.MapType);
        this.Description = Language.Current.GetValue("MetaMapType_Desc_" + this.MapType);

        this.XmlFilename = Configuration.CurrentDirectory + "Images/MetaMap/" + this.MapType + ".xml";
    }

    #endregion Constructors and Finalizers

    #region Public Methods and Operators

    /// <summary>
    /// Sets the flag before building, then creates one entry for each value from Default up to but
    /// not including Length; slots outside that range stay null.
    /// </summary>
    public static void Initialize()
    {
        if (MetaMapTypeData.HasInitialized)
        {
            return;
        }

        MetaMapTypeData.HasInitialized = true;
        for (MetaMapType mapType = MetaMapType.Default; mapType < MetaMapType.Length; mapType++)
        {
            MetaMapTypeData.Lookup[(int)mapType] = new MetaMapTypeData(mapType);
        }
    }

    /// <summary>
    /// Fleet nodes sit exactly on parentPoint. Other types get a random point 300 to 350 from it,
    /// retried until no major dockable node or destroyed planet lies within 300 of that point.
    /// </summary>
    public static void Helper_PlaceChildNode(MersenneTwister Random, MetaMapNodeType typeToPlace, Vector2 parentPoint, RaceType Faction)
    {
        int maxRadius = 350;
        int minRadius = 300;
        Vector2 location = ZenmevelPoint.ZeroZeroPoint.ToVector2();
        MetaMapNodeTypeData typeData = typeToPlace.GetData();

        if (typeData.IsFleetNode)
        {
            location = parentPoint;
        }
        else
        {
            int attempts = 0;
            while (true)
            {
                location = Mat.GetRandomPointFromCircleCenter(Random, ZenmevelPoint.FromUnityVector2(parentPoint), minRadius, maxRadius).ToVector2();
                bool tooClose = false;
                for (int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++)
                {
                    MetaMapNode node = World.Instance.AllMetaMapNodes[i];
                    // Only major dockable nodes and destroyed planets block a spot; all other node
                    // kinds are ignored by the spacing test.
                    if (!node.TypeData.IsMajorDockableNode && !node.TypeData.IsDestroyedPlanet)
                    {
                        continue;
                    }

                    int distance = node.GetDistanceTo(ZenmevelPoint.FromUnityVector2(location), true);
                    if (distance <= minRadius)
                    {
                        tooClose = true;
                        break;
                    }
                }

                if (!tooClose)
                {
                    break;
                }

                attempts++;
                // Every 100 failed tries widens the outer radius by 50 and resets the count, so
                // the ring grows from 350 to 400, 450 and so on while the inner radius stays 300.
                if (attempts >= 100)
                {
                    maxRadius += 50;
                    attempts = 0;
                }
            }
        }

        MetaMapTypeData.PlaceNode(location, typeToPlace, RaceTypeExtensionMethods.GetData(Faction));
    }

    /// <summary>
    /// Every node in this class, whether loaded or generated, is created through this server-side
    /// factory call.
    /// </summary>
    public static MetaMapNode PlaceNode(Vector2 Location, MetaMapNodeType NodeType, RaceTypeData Owner)
    {
        return MetaMapNode.CreateNewOnServerOnly(NodeType, Location, Owner);
    }

    public void PreloadAllImages()
    {
    }

    /// <summary>
    /// LoadXml must run first, because the selection below works on the nodes it adds to the world.
    /// </summary>
    public void GenerateMap(MersenneTwister Random)
    {
        this.LoadXml();

        List<MetaMapNode> homeworlds = new List<MetaMapNode>();
        List<MetaMapNode> namedNodes = new List<MetaMapNode>();
        // Named nodes move out of the world into namedNodes, while unnamed ones stay. The index
        // steps back after each removal so the element shifted into that slot is still checked.
        for (int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++)
        {
            MetaMapNode node = World.Instance.AllMetaMapNodes[i];
            if (node.IndividualName == "")
            {
                continue;
            }

            namedNodes.Add(node);
            World.Instance.RemoveNode(i--);
        }

        // Starting spacing between homeworlds; it drops by 50 in each round where no candidate
        // passes.
        int minimumDistance = 700;
        // Picks at most eight homeworlds and stops early if the named pool runs out.
        while (homeworlds.Count < 8 && namedNodes.Count > 0)
        {
            List<MetaMapNode> weightedCandidates = new List<MetaMapNode>();
            for (int i = 0; i < namedNodes.Count; i++)
            {
                MetaMapNode candidate = namedNodes[i];
                bool rejected = false;
                int sameOrdinalCount = 0;
                int sameTypeCount = 0;
                // A candidate is rejected at the first existing homeworld that trips one of three
                // limits: shared XML ordinal, shared planet type or distance.
                for (int j = 0; j < homeworlds.Count; j++)
                {
                    MetaMapNode homeworld = homeworlds[j];
                    if (homeworld.PlanetTypeData.AppliesToXMLOrdinal == candidate.PlanetTypeData.AppliesToXMLOrdinal)
                    {
                        sameOrdinalCount++;
                    }

                    // While fewer than four homeworlds exist, no candidate may share an ordinal
                    // with one; after that, up to two may. Example: with five homeworlds, a third
                    // match makes the count 3, which is above 2, so the candidate is rejected.
                    int maxSameOrdinal = homeworlds.Count < 4 ? 0 : 2;
                    if (sameOrdinalCount > maxSameOrdinal)
                    {
                        rejected = true;
                        break;
                    }

                    if (homeworld.PlanetTypeData.Type == candidate.PlanetTypeData.Type)
                    {
                        sameTypeCount++;
                    }

                    // At most one existing homeworld may share the candidate's planet type; a
                    // second match rejects.
                    if (sameTypeCount > 1)
                    {
                        rejected = true;
                        break;
                    }

                    if (Mat.ApproxDistanceBetweenPointsFast(candidate.Location, homeworld.Location, -1) < minimumDistance)
                    {
                        rejected = true;
                        break;
                    }
                }

                if (rejected)
                {
                    continue;
                }

                // Copies weight the draw below: ordinal 5 gets two entries and every other ordinal
                // three. With one node of each kind, the ordinal-5 node is drawn two times in
                // five.
                int weight = candidate.PlanetTypeData.AppliesToXMLOrdinal == 5 ? 2 : 3;
                for (int k = 0; k < weight; k++)
                {
                    weightedCandidates.Add(candidate);
                }
            }

            if (weightedCandidates.Count <= 0)
            {
                // If this spacing ever goes to zero or below, the distance test can no longer
                // reject anyone, so lowering it further cannot help and the search stops.
                if (minimumDistance <= 0)
                {
                    break;
                }

                minimumDistance -= 50;
                continue;
            }

            MetaMapNode chosen = weightedCandidates[Configuration.PermanentRandom.Next(0, weightedCandidates.Count)];
            // Set to RacialHomeworld here already; every homeworld gets it again further down.
            chosen.TypeData = MetaMapNodeTypeData.Lookup[(int)MetaMapNodeType.RacialHomeworld];
            homeworlds.Add(chosen);
            // Returns the chosen node to the world it was taken out of above.
            World.Instance.AddNode(chosen);
            namedNodes.Remove(chosen);

            ZenmevelRectangle pruneArea;
            // The prune area is a 290 by 100 rectangle. Its x starts 155 left of the homeworld and
            // its y starts one effective radius past the centre. Example: at (1000, 500) with
            // radius 60, it covers x 845 to 1135 from y 560.
            pruneArea.Y = Mathf.RoundToInt(chosen.Location.y + chosen.GetEffectiveRadius());
            pruneArea.X = Mathf.RoundToInt(chosen.Location.x - 155f);
            pruneArea.Width = 290;
            pruneArea.Height = 100;
            // Homeworlds are exempt from the world prune. The named pool and the pirate spawn
            // points are pruned with no exemptions, so pruned names can't be picked later.
            this.Helper_PruneNodesWithin(World.Instance.AllMetaMapNodes, pruneArea, homeworlds);
            this.Helper_PruneNodesWithin(namedNodes, pruneArea, null);
            this.Helper_PruneNodesWithin(World.Instance.PotentialPirateSpawnPoints, pruneArea);
        }

        // If any remaining named node has XML ordinal 2, one of them becomes a destroyed planet.
        // Its state is cleared before the type switch, and it rejoins the world.
        List<MetaMapNode> destroyableCandidates = new List<MetaMapNode>();
        for (int i = 0; i < namedNodes.Count; i++)
        {
            MetaMapNode node = namedNodes[i];
            if (node.PlanetTypeData.AppliesToXMLOrdinal == 2)
            {
                destroyableCandidates.Add(node);
            }
        }

        if (destroyableCandidates.Count > 0)
        {
            MetaMapNode destroyed = destroyableCandidates[Configuration.PermanentRandom.Next(0, destroyableCandidates.Count)];
            destroyed.DoPreTypeSwitchStateClear();
            destroyed.TypeData = MetaMapNodeType.DestroyedHydralPlanet.GetData();
            namedNodes.Remove(destroyed);
            World.Instance.AddNode(destroyed);
        }

        // Leftover named nodes return to the world only in developer mode with debug output on;
        // otherwise they stay off the map.
        if (Game.Instance.IsDeveloperMode && Game.Instance.DebugOutputOn)
        {
            for (int i = 0; i < namedNodes.Count; i++)
            {
                World.Instance.AddNode(namedNodes[i]);
            }
        }

        // Owners follow pick order: the first homeworld gets RaceTypeData.Lookup[1] and the eighth
        // gets Lookup[8], while index 0 is never given. The shuffle and sort below only reorder
        // the list, so owners stay with their nodes.
        for (int i = 0; i < homeworlds.Count; i++)
        {
            homeworlds[i].Owner = RaceTypeData.Lookup[i + 1];
            homeworlds[i].OriginalOwner = homeworlds[i].Owner.Type;
        }

        // After the shuffle a random homeworld sits first, and the sort orders the rest by their
        // distance to it.
        Configuration.Randomize<MetaMapNode>(homeworlds, Random);
        homeworlds.Sort(
            (Left, Right) =>
            {
                int leftDistance = Left.GetDistanceTo(homeworlds[0], true);
                int rightDistance = Right.GetDistanceTo(homeworlds[0], true);
                return leftDistance.CompareTo(rightDistance);
            });

        int homeworldCount = homeworlds.Count;
        for (int i = 0; i < homeworldCount; i++)
        {
            MetaMapNode homeworld = homeworlds[i];
            homeworld.TypeData = MetaMapNodeType.RacialHomeworld.GetData();
            // The player's homeworld also gets a home fleet node on the same spot, owned by no
            // race.
            if (homeworld.Owner.Type == World.Instance.PlayerRace)
            {
                MetaMapTypeData.PlaceNode(homeworld.Location, MetaMapNodeType.HomeFleet, RaceTypeExtensionMethods.GetData(RaceType.None));
            }
        }

        World.Instance.SeedBlackMarket(Random, true);
    }

    #endregion Public Methods and Operators

    #region Methods

    /// <summary>
    /// Walks the root's direct children in document order. Comments and con elements are skipped,
    /// node elements become nodes, and any other name throws. dictNodes lives for this one pass and
    /// catches repeated ids.
    /// </summary>
    protected void ProcessLoadedXml(XmlElement Root)
    {
        XmlNodeList children = Root.ChildNodes;
        Dictionary<string, MetaMapNode> dictNodes = new Dictionary<string, MetaMapNode>();
        for (int i = 0; i < children.Count; i++)
        {
            XmlNode child = children[i];
            switch (child.Name)
            {
                case "#comment":
                    break;
                case "node":
                    this.ProcessNode(dictNodes, child);
                    break;
                case "con":
                    break;
                default:
                    throw new Exception("Unknown xml node name '" + child.Name + "'");
            }
        }
    }

    /// <summary>
    /// Removes each node in ListToPrune that lies inside the rectangle, except those in
    /// NodesToNotRemove; a null list exempts nothing. The index steps back after RemoveAt so the
    /// element shifted into that slot is not skipped.
    /// </summary>
    private void Helper_PruneNodesWithin(List<MetaMapNode> ListToPrune, ZenmevelRectangle RectangleToPruneWithin, List<MetaMapNode> NodesToNotRemove)
    {
        for (int i = 0; i < ListToPrune.Count; i++)
        {
            MetaMapNode node = ListToPrune[i];
            if (NodesToNotRemove != null && NodesToNotRemove.Contains(node))
            {
                continue;
            }

            if (RectangleToPruneWithin.ContainsPoint(node.Location))
            {
                ListToPrune.RemoveAt(i--);
            }
        }
    }

    /// <summary>
    /// Same removal for plain points, with no exemption list.
    /// </summary>
    private void Helper_PruneNodesWithin(List<ZenmevelPoint> ListToPrune, ZenmevelRectangle RectangleToPruneWithin)
    {
        for (int i = 0; i < ListToPrune.Count; i++)
        {
            ZenmevelPoint point = ListToPrune[i];
            if (RectangleToPruneWithin.ContainsPoint(point))
            {
                ListToPrune.RemoveAt(i--);
            }
        }
    }

    /// <summary>
    /// A missing file returns silently and leaves the world with no loaded nodes. Open or parse
    /// failures and a missing root element are written to MetaMapScriptErrors.txt rather than
    /// thrown.
    /// </summary>
    private void LoadXml()
    {
        if (!File.Exists(this.XmlFilename))
        {
            return;
        }

        XmlDocument document = null;
        XmlElement root = null;
        try
        {
            document = new XmlDocument();
            // Clearing the resolver keeps Load from fetching external resources, such as DTDs,
            // that the file refers to.
            document.XmlResolver = null;
            document.Load(this.XmlFilename);
            root = document.DocumentElement;
        }
        catch (Exception ex)
        {
            Configuration.WriteToErrorFile("MetaMapScriptErrors.txt", "Error Opening file: " + ex, this.XmlFilename);
            return;
        }

        if (root == null)
        {
            Configuration.WriteToErrorFile("MetaMapScriptErrors.txt", "Missing root xml element in file", this.XmlFilename);
        }
        else
        {
            this.ProcessLoadedXml(root);
        }
    }

    /// <summary>
    /// The loc attribute holds x,y integers, and the type attribute (-1 if absent) decides the
    /// outcome. Type 3 adds only a pirate spawn point, type 6 makes a potential outpost, and all
    /// others make a node of type None.
    /// </summary>
    private void ProcessNode(Dictionary<string, MetaMapNode> dictNodes, XmlNode Node)
    {
        XmlElement element = Node as XmlElement;
        if (element == null)
        {
            return;
        }

        string[] locationParts = Node.Attributes["loc"].Value.Split(new[] { ',' });
        ZenmevelPoint location = ZenmevelPoint.Create(Convert.ToInt32(locationParts[0]), Convert.ToInt32(locationParts[1]));
        int xmlType = ZenmevelXML.ZenmevelGetAttributeAsInt(element, "type", -1);
        if (xmlType == 3)
        {
            World.Instance.PotentialPirateSpawnPoints.Add(location);
            return;
        }

        MetaMapNodeType nodeType = MetaMapNodeType.None;
        if (xmlType == 6)
        {
            nodeType = MetaMapNodeType.PotentialOutpostLocation;
        }

        MetaMapNode node = MetaMapTypeData.PlaceNode(location.ToVector2(), nodeType, RaceTypeExtensionMethods.GetData(RaceType.None));
        node.IndividualName = ZenmevelXML.ZenmevelGetAttributeAsString(element, "name", "");

        // Types 1, 2, 4 and 5 map to image widths; any other type keeps -1 and gets no planet type
        // or image.
        int imageWidth = -1;
        switch (xmlType)
        {
            case 1:
                imageWidth = 128;
                break;
            case 2:
                imageWidth = 146;
                break;
            case 4:
                imageWidth = 256;
                break;
            case 5:
                imageWidth = 96;
                break;
        }

        if (imageWidth > 0)
        {
            List<PlanetTypeData> planetTypes = new List<PlanetTypeData>();
            // Candidate planet types must match this XML type and belong to an installed
            // expansion; if none do, the node keeps no planet type.
            for (PlanetType planetType = PlanetType.Terrestrial; planetType < PlanetType.Length; planetType++)
            {
                PlanetTypeData planetTypeData = PlanetTypeExtensionMethods.GetData(planetType);
                if (planetTypeData.AppliesToXMLOrdinal != xmlType)
                {
                    continue;
                }

                if (Game.Instance.GetExpansionStatus(planetTypeData.associatedExpansion) != ExpansionsStatus.Installed)
                {
                    continue;
                }

                planetTypes.Add(planetTypeData);
            }

            if (planetTypes.Count > 0)
            {
                PlanetTypeData chosenPlanetType = planetTypes[Configuration.PermanentRandom.Next(0, planetTypes.Count)];
                node.PlanetTypeData = chosenPlanetType;
                node.SetValuesFromPlanetType();

                // Prefers images no other node already uses. Example: with images A, B and C where
                // A and B are taken, C is chosen; if all three are taken, the full list is used
                // again.
                List<NodeImageType> unusedImageTypes = new List<NodeImageType>();
                for (int i = 0; i < chosenPlanetType.ImageTypes.Count; i++)
                {
                    NodeImageType imageType = chosenPlanetType.ImageTypes[i];
                    bool alreadyUsed = false;
                    for (int j = 0; j < World.Instance.AllMetaMapNodes.Count; j++)
                    {
                        MetaMapNode otherNode = World.Instance.AllMetaMapNodes[j];
                        if (otherNode == node)
                        {
                            continue;
                        }

                        if (otherNode.OverrideImageType == imageType)
                        {
                            alreadyUsed = true;
                            break;
                        }
                    }

                    if (!alreadyUsed)
                    {
                        unusedImageTypes.Add(imageType);
                    }
                }

                if (unusedImageTypes.Count <= 0)
                {
                    unusedImageTypes.AddRange(chosenPlanetType.ImageTypes);
                }

                if (unusedImageTypes.Count > 0)
                {
                    node.OverrideImageType = unusedImageTypes[Configuration.PermanentRandom.Next(0, unusedImageTypes.Count)];
                    node.OverrideImageWidth = imageWidth;
                    node.OverrideImage = Game.Instance.LoadImage(
                        "Planets/" + NodeImageTypeExtensionMethods.GetData(node.OverrideImageType).ImageName,
                        node.OverrideImageWidth,
                        CompressionType.OptionalCompressed,
                        TextureWrapMode.Clamp,
                        node.PlanetTypeData.associatedExpansion,
                        false,
                        false);
                }
            }
        }

        // Dictionary.Add throws on a repeated id, and the id is rethrown in the message. By that
        // point the node has already been placed in the world.
        try
        {
            node.NodeID = Node.Attributes["id"].Value;
            dictNodes.Add(node.NodeID, node);
        }
        catch (Exception ex)
        {
            throw new Exception("Node " + Node.Attributes["id"].Value + " already in list.  " + ex);
        }
    }

    #endregion Methods
}
