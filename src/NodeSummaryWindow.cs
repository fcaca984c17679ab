using System;
using UnityEngine;

/// <summary>
/// Full-screen view of one node, opened by right-clicking it on the solar map or from the details
/// button of the docked node. The node's details are listed by AdvancedNodeDetailsSidebar, which
/// stays open at full height while this window shows; this window draws the node's backdrop, name
/// and RCI bars, and leads to the notification history of the node or of its owner.
/// </summary>
public class NodeSummaryWindow : AbstractCenteredWindow
{
    /// <summary>
    /// Single shared instance. The constructor is private.
    /// </summary>
    public static NodeSummaryWindow Instance = new NodeSummaryWindow();

    /// <summary>
    /// The node shown. Set by Show; it is kept after Close, until the next Show or a new game.
    /// </summary>
    public MetaMapNode RelatedNode = null;

    private NodeSummaryWindow()
    {
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.ShouldDrawUnderlyingBox = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        // A node of the previous world must not be shown in the next one.
        this.RelatedNode = null;
    }

    protected override void SubclassInit()
    {
        this.BeginRow();
        this.AddButton(240, 26, Language.Current.GetValue("NodeSummaryWindow_NodeNotifications"), delegate (bool WasRightClick)
        {
            // The history window reopens this node summary when it is closed (NodeView).
            MetaMapNode node = this.RelatedNode;
            this.Close();
            NotificationHistoryWindow.Instance.Show(RaceType.None, node.NodeID, NotificationHistoryWindow.CameFromType.NodeView);
        });
        this.AddLabel(20, 26, "");
        this.AddButton(240, 26, Language.Current.GetValue("NodeSummaryWindow_OwnerNotifications"), delegate (bool WasRightClick)
        {
            // A race view keeps no node, so the node to come back to is handed over first.
            MetaMapNode node = this.RelatedNode;
            this.Close();
            NotificationHistoryWindow.Instance.LastRaceNodeIDCameFrom = node.NodeID;
            NotificationHistoryWindow.Instance.Show(node.Owner.Type, "", NotificationHistoryWindow.CameFromType.RaceView);
        });
        this.EndRow();
        this.SetFromControls();
    }

    /// <summary>
    /// Shows the given node, replacing any node already shown. A node that no longer exists (null)
    /// opens nothing.
    /// </summary>
    public void Show(MetaMapNode Node)
    {
        if (Node == null)
            return;
        if (!this.HasInitialized)
            this.Init();
        this.RelatedNode = Node;
        this.ShouldBeDrawnNextGUIFrame = true;
    }

    protected override bool SubclassPreRender()
    {
        // The buttons sit centred near the bottom of the 1024x720 area, below the node's name and
        // RCI bars.
        base.SubclassPreRender();
        ZenmevelPoint point = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 660);
        this.SetY(point.Y);
        return true;
    }

    /// <summary>
    /// The planet's orbit image, or the node's exterior image when it has no planet, fills the
    /// screen behind the window; the main menu image stands in when the node has neither.
    /// </summary>
    public override bool DoBlockingWindowNonGUIRenderLogic(UnityRenderer R)
    {
        MetaMapNode node = this.RelatedNode;
        GameImage image = null;
        if (node.PlanetTypeData != null && node.PlanetTypeData.Type != PlanetType.None)
            image = node.PlanetTypeData.OrbitImage;
        else
            image = node.TypeData.ExteriorImage;
        if (image == null)
            image = Game.imgMainMenu;
        Game.Instance.DrawSingleWholeScreenBackgroundImage(R, (IGameImage)image, DrawLayer.PreGUI_FreestandingStuffBySeries);
        return true;
    }

    public override void DoNonGUIRenderStuff(UnityRenderer R)
    {
        MetaMapNode node = this.RelatedNode;
        {
            // A node without an individual name (null or empty) is named by its node type.
            string name = node.IndividualName == "" || node.IndividualName == null ? node.TypeData.NonRaceSpecificName : node.IndividualName;
            ZenmevelPoint point = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 5);
            R.DrawSpriteTextAutosized(name, point.X, point.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.EarthADGradientColored, 18f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff);
        }

        // The same condition as the map overlay: RCI bars only for major nodes of a spacefaring
        // owner. While this window shows, their tooltips go through the GUI manager.
        if (node.Owner.State.IsSpacefaring && node.TypeData.IsMajorDockableNode)
        {
            ZenmevelPoint point = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 40);
            node.RenderRCIStuff(R, point.X, point.Y, DrawLayer.GUI_LowestFreestandingStuff);
        }

        {
            ZenmevelPoint point = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(977, -1);
            Game.Instance.EnableStandardCloseButton(R, point.X, point.Y, delegate (ZenmevelMouseInput input)
            {
                Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
                if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
                    this.Close();
                return true;
            }, null);
        }
    }
}
