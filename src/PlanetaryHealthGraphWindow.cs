/*
 * Lets the player pick a planet and plots the history of each RCI bar for it as a line graph. Show
 * fills the dropdown with destroyed planets and major dockable nodes, selects the given node or
 * else the first entry, then calls PopulateData. PopulateData rebuilds the series from the node's
 * HistoricalRCIData. It runs again when the selection changes and when
 * HandleNotificationOfChangeFromAbilityProcessing is called. SubclassPreRender centres the graph
 * each frame and places the dropdown window 20 pixels above it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class PlanetaryHealthGraphWindow : AbstractZenmevelWindow
{
    static public PlanetaryHealthGraphWindow Instance = new PlanetaryHealthGraphWindow();
    #region Fields
    #region Initialize
    private PlanetaryHealthGraphWindow()
    {
        AllowsDragging = false;
        DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        OverrideBackgroundStyle = Game.defPanelTextWhite;
        ToolbarTextCharacterSize = 14f;
        ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
        ShouldDrawUnderlyingBox = false;
    }
    
    protected override void SubclassReinitializeForNewGame()
    {
        //nothing here presently
    }
    #endregion
    #region InternalClasses
    #endregion
    #endregion //Fields

    #region Instance methods
    #region Initialize
    /// <summary>
    /// Items are node primary key IDs; the second delegate passed to AddSingleSelect builds each
    /// item's display text.
    /// </summary>
    public ZenmevelSingleSelectDropdown<int> PlanetSelect;
    public readonly ZenmevelNonGUILineGraph Graph = new ZenmevelNonGUILineGraph();
    protected override void SubclassInit()
    {
        PlanetSelect = AddSingleSelect(500, 26, null, delegate (int a)
        {
            PopulateData();
        }, delegate (int Item)
        {
            // Destroyed planets are greyed and say whose homeworld they were. A planet still held
            // by its original race names it in that race's colour. Otherwise the captured wording
            // names both the current owner and the original race. An ID that matches no node shows
            // as an empty string.
            MetaMapNode planet = World.Instance.FindMetaMapNodeByID(Item);
            if (planet != null)
            {
                string text = planet.IndividualName;
                if (planet.HasBeenDestroyedByMetaMapAOE)
                {
                    text = "[#999999]" + text;
                    text += string.Format(Language.Current.GetValue("PlanetaryHealthGraphWindow_Homeworld"), planet.OriginalOwner.GetData().Name);
                    text += Language.Current.GetValue("PlanetaryHealthGraphWindow_HasBeenDestroyed");
                }
                else
                {
                    if (planet.Owner.Type == planet.OriginalOwner)
                        text += string.Format(Language.Current.GetValue("PlanetaryHealthGraphWindow_Homeworld"), planet.OriginalOwner.GetData().ColorHex + planet.OriginalOwner.GetData().Name + "[#ffffff]");
                    else
                        text += string.Format(Language.Current.GetValue("PlanetaryHealthGraphWindow_CapturedHomeworld"), planet.Owner.ColorHex + planet.Owner.Name + "[#ffffff]", planet.OriginalOwner.GetData().Name);
                }
                return text;
            }
            return "";
        });


        SetFromControls();


        // The graph area is 1024x550 with 50 padding, of which 450 is plot height.
        Graph.Bounds.Width = 1024;
        Graph.Bounds.Height = 550;
        Graph.Padding = 50;
        Graph.GraphAreaHeight = 450;
        Graph.YAxisLabelAreaWidth = 60;
        Graph.XAxisColor = ColorMath.White;
        Graph.XAxisName = Language.Current.GetValue("PlanetaryHealthGraphWindow_XAxisName");
        Graph.XAxisNameColor = ColorMath.White;
        Graph.YAxisColor = ColorMath.White;
        Graph.YAxisName = Language.Current.GetValue("PlanetaryHealthGraphWindow_YAxisName");
        Graph.YAxisNameColor = ColorMath.White;
        Graph.AxisFont = BitmapFontType.ZektonWhiteBold;
        Graph.AxisFontSize = 15f;

        // Values are plotted from -100 to 100, with a labelled gridline every 25.
        Graph.YAxisMin = -100;
        Graph.YAxisMax = 100;
        Graph.LabelLineColor = ColorMath.Gray;
        Graph.AddYAxisLabel(100, "100");
        Graph.AddYAxisLabel(75, "75");
        Graph.AddYAxisLabel(50, "50");
        Graph.AddYAxisLabel(25, "25");
        Graph.AddYAxisLabel(0, "0");
        Graph.AddYAxisLabel(-25, "-25");
        Graph.AddYAxisLabel(-50, "-50");
        Graph.AddYAxisLabel(-75, "-75");
        Graph.AddYAxisLabel(-100, "-100");
    }

    public void Close()
    {
        ShouldBeDrawnNextGUIFrame = false;
        ReinitializeForNewGame();
    }

    protected override bool SubclassPreRender()
    {
        if (DrawLightBackgroundIndex < 0 && Game.LightStarfieldMenus != null)
            DrawLightBackgroundIndex = Configuration.FrivolousRandom.Next(0, Game.LightStarfieldMenus.Length);

        // The graph is centred on screen; for example, a 1920-wide screen gives X = 960 - 512 =
        // 448.
        Graph.Bounds.X = (Game.Instance.ActualWidth / 2) - (Graph.Bounds.Width / 2);
        Graph.Bounds.Y = (Game.Instance.ActualHeight / 2) - (Graph.Bounds.Height / 2);

        SetX( Mathf.RoundToInt( (Game.Instance.ActualWidth / 2) - (Bounds.width / 2) ) );
        // The dropdown window is centred horizontally and placed so its bottom edge sits 20 pixels
        // above the graph.
        SetY(Mathf.RoundToInt(Graph.Bounds.Y - Bounds.height - 20));

        return base.SubclassPreRender();
    }

    public void Show(MetaMapNode Node)
    {
        if (!HasInitialized)
            Init();

        // The list is reset with SetItems(null) and refilled on every Show, so planets destroyed
        // or added since the last Show appear.
        PlanetSelect.SetItems(null);
        World.Instance.DoForNodesMeeting(null,
            delegate (MetaMapNode node)
            {
                // This keep condition is the same one PopulateData checks, so every listed planet
                // can be graphed.
                if (!node.TypeData.IsDestroyedPlanet && !node.TypeData.IsMajorDockableNode)
                    return;

                PlanetSelect.AddItem(node.PrimaryKeyID);
            });

        if (Node != null)
            PlanetSelect.SetSelectedItem(Node.PrimaryKeyID);

        // When no node is given, the first listed planet is selected.
        PlanetSelect.SetSelectionToFirstItemIfCurrentlyNull();
        PopulateData();
        
        //also ensure that we're now visible
        ShouldBeDrawnNextGUIFrame = true;
    }

    /// <summary>
    /// Series are cleared first, so a missing or unsupported node leaves an empty graph. Each RCI
    /// bar from Economic up to but not including Length becomes one series of (solar month, value)
    /// points.
    /// </summary>
    private void PopulateData()
    {
        Graph.Series.Clear();
        MetaMapNode node = World.Instance.FindMetaMapNodeByID(PlanetSelect.GetSelectedItem());
        if (node == null || !node.TypeData.IsMajorDockableNode && !node.TypeData.IsDestroyedPlanet)
            return;

        // Months from all series are collected, duplicates included. Once sorted, they give the x
        // range and the label positions.
        List<int> allSolarMonths = new List<int>();

        for (RCIBarType i = RCIBarType.Economic; i < RCIBarType.Length; i++)
        {
            LineGraphSeries series = new LineGraphSeries();
            series.Name = i.GetData().Name;
            series.NameColor = i.GetData().Color;
            series.Icon = i.GetData().IconStable;
            for (int j = 0; j < node.HistoricalRCIData[i].Count; j++)
            {
                ZenmevelPoint point = new ZenmevelPoint();
                point.X = node.HistoricalRCIData[i][j].SolarMonth;
                point.Y = node.HistoricalRCIData[i][j].Value;
                series.Datapoints.Add(point);
                allSolarMonths.Add(node.HistoricalRCIData[i][j].SolarMonth);
            }
            Graph.Series.Add(series);
        }

        allSolarMonths.Sort();
        if (allSolarMonths.Count > 0)
        {
            Graph.XAxisMin = Mathf.RoundToInt(allSolarMonths[0]);
            Graph.XAxisMax = Mathf.RoundToInt(allSolarMonths[allSolarMonths.Count - 1]);
            // Up to 5 entries are each labelled. Otherwise five labels go at indices 0, n/4, n/2,
            // 3n/4 and n-1, rounded. For n=10, Mathf.RoundToInt rounds halves to even, giving
            // indices 0, 2, 5, 8 and 9.
            if (allSolarMonths.Count <= 5)
            {
                for (int i = 0; i < allSolarMonths.Count; i++)
                    Helper_AddXLabel(allSolarMonths, i);
            }
            else
            {
                float interval = allSolarMonths.Count / 4f;
                Helper_AddXLabel(allSolarMonths, 0);
                Helper_AddXLabel(allSolarMonths, Mathf.RoundToInt(interval));
                Helper_AddXLabel(allSolarMonths, Mathf.RoundToInt(interval * 2));
                Helper_AddXLabel(allSolarMonths, Mathf.RoundToInt(interval * 3));
                Helper_AddXLabel(allSolarMonths, allSolarMonths.Count - 1);
            }
        }
    }

    private void Helper_AddXLabel(List<int> allSolarMonths, int i)
    {
        // Labels show the month converted to years, rounded to a whole number, followed by "yrs".
        Graph.AddXAxisLabel(allSolarMonths[i], Mathf.RoundToInt(Configuration.GetYearsForSolarMonths(allSolarMonths[i])) + "yrs");
    }

    /// <summary>
    /// Public hook so outside code can refresh the graph when the selected planet's data changes.
    /// </summary>
    public void HandleNotificationOfChangeFromAbilityProcessing()
    {
        PopulateData();
    }
    #endregion
        
    #region BaseOverride - by default do nothing
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        #region Switch
        switch (Bind)
        {
            #region Cancel
            case KeyBind.Cancel:
                {
                    Close();
                    return true;
                }
            #endregion
        }
        #endregion
        return false;
    }
    #endregion

    public override bool DoBlockingWindowNonGUIRenderLogic(UnityRenderer R)
    {
        return false;
    }

    private static readonly ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();
    /// <summary>
    /// The graph is drawn before the header and close button in the same frame.
    /// </summary>
    public override void DoNonGUIRenderStuff(UnityRenderer R)
    {
        Graph.Render(R);

        ZenmevelPoint offset = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 5);
        R.DrawSpriteTextAutosized(Language.Current.GetValue("Header_PlanetaryHealth"), offset.X, offset.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.EarthADGradientColored, 18f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff);

        ZenmevelPoint point = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(977, -1);
        Game.Instance.EnableStandardCloseButton(R, point.X, point.Y, delegate (ZenmevelMouseInput input)
        {//handle the close button still being drawn, or not drawn, based on open sub-windows
            Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                Close();
                return true;
            }
            return true;
        },
        delegate (ZenmevelMouseInput input)
        {//handle all kinds of occlusions for this
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                // A left click outside the central 1024x720 area closes the window. For example,
                // on a 1080-high screen a click at y=950 gives |540-950| = 410 > 360.
                int xDelta = Math.Abs(Game.Instance.ActualWidth / 2 - input.ScreenPoint.X);
                if (xDelta > 512)
                {
                    Close();
                    return true;
                }

                int yDelta = Math.Abs(Game.Instance.ActualHeight / 2 - input.ScreenPoint.Y);
                if (yDelta > 360)
                {
                    Close();
                    return true;
                }
            }
            return true;
        });
    }
    #endregion //Instance methods
}
