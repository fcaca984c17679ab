/*
 * Draws a centered line graph of each race's history for whichever data kind is picked in a
 * dropdown, with one series per race visited by `DoForRacesMeeting`. `Show` initializes the window
 * on first use and then calls `PopulateData`, which rebuilds the series and both axes' labels.
 * Picking another dropdown item or a notification from ability processing rebuilds them again.
 * Each frame `SubclassPreRender` centers the graph on screen and places the dropdown window just
 * above it, and `DoNonGUIRenderStuff` draws the graph, header, backdrop and close button. The
 * Cancel key, the close button or a click far from screen center closes the window.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PopulationGraphWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Created once. Its size is set in `SubclassInit`, and its position is recomputed from that
    /// size in every `SubclassPreRender`.
    /// </summary>
    public readonly ZenmevelNonGUILineGraph Graph = new ZenmevelNonGUILineGraph();
    public ZenmevelSingleSelectDropdown<PopulationGraphWindowDisplayType> DataSelect;
    /// <summary>
    /// Loaded on the first render that needs it and kept afterwards.
    /// </summary>
    public GameImage imgGraphMiddleGround = null;

    /// <summary>
    /// Private, so the static `Instance` is the only window of this type.
    /// </summary>
    private PopulationGraphWindow()
    {
        this.AllowsDragging = false;
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.ToolbarTextCharacterSize = 14;
        this.ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
        this.ShouldDrawUnderlyingBox = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        // The first delegate rebuilds the graph whenever the selection changes. The second gives
        // each item its text from the localized key "PopulationGraphData_" plus the enum name.
        this.DataSelect = this.AddSingleSelect<PopulationGraphWindowDisplayType>(200, 26, null, delegate (PopulationGraphWindowDisplayType Item)
        {
            this.PopulateData();
        }, delegate (PopulationGraphWindowDisplayType Item)
        {
            return Language.Current.GetValue("PopulationGraphData_" + Item);
        });
        // Adds every enum value below the `Length` sentinel, in declaration order.
        for (PopulationGraphWindowDisplayType i = 0; i < PopulationGraphWindowDisplayType.Length; i++)
            this.DataSelect.AddItem(i);
        this.DataSelect.SetSelectionToFirstItemIfCurrentlyNull();

        SetFromControls();

        // `SubclassPreRender` uses this 1024x550 size to center the graph.
        this.Graph.Bounds.Width = 1024;
        this.Graph.Bounds.Height = 550;
        this.Graph.Padding = 50;
        this.Graph.GraphAreaHeight = 450;
        this.Graph.YAxisLabelAreaWidth = 60;
        this.Graph.XAxisColor = ColorMath.White;
        this.Graph.XAxisName = Language.Current.GetValue("PopulationGraph_XAxis");
        this.Graph.XAxisNameColor = ColorMath.White;
        this.Graph.YAxisColor = ColorMath.White;
        // Set here for the first display. `PopulateData` sets it again on every rebuild.
        this.Graph.YAxisName = Language.Current.GetValue("PopulationGraphData_" + this.DataSelect.GetSelectedItem());
        this.Graph.YAxisNameColor = ColorMath.White;
        this.Graph.AxisFont = BitmapFontType.ZektonWhiteBold;
        this.Graph.AxisFontSize = 15f;
        this.Graph.LabelLineColor = ColorMath.Gray;
    }

    /// <summary>
    /// Shared by the Cancel key, the close button and the click-outside handler.
    /// </summary>
    public void Close()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
        this.ReinitializeForNewGame();
    }
    protected override bool SubclassPreRender()
    {
        // A negative index means no background has been picked yet, so one is chosen at random
        // once. This only happens if the starfield list exists.
        if (this.DrawLightBackgroundIndex < 0 && Game.LightStarfieldMenus != null)
            this.DrawLightBackgroundIndex = Configuration.FrivolousRandom.Next(0, Game.LightStarfieldMenus.Length);

        // Example: on a 1920x1080 screen, X = 960 - 512 = 448 and Y = 540 - 275 = 265.
        this.Graph.Bounds.X = (Game.Instance.ActualWidth / 2) - (this.Graph.Bounds.Width / 2);
        this.Graph.Bounds.Y = (Game.Instance.ActualHeight / 2) - (this.Graph.Bounds.Height / 2);

        this.SetX(Mathf.RoundToInt((Game.Instance.ActualWidth / 2) - (this.Bounds.width / 2)));
        // Puts the dropdown window's bottom edge 20 units above the graph's top. With the graph at
        // Y 265 and a window height of 26, this gives 265 - 46 = 219.
        this.SetY(Mathf.RoundToInt(this.Graph.Bounds.Y - (this.Bounds.height + 20)));

        return base.SubclassPreRender();
    }

    /// <summary>
    /// Data is rebuilt on every call, so the graph shows the current history each time it is
    /// opened.
    /// </summary>
    public void Show()
    {
        if (!this.HasInitialized)
            this.Init();

        this.DataSelect.SetSelectionToFirstItemIfCurrentlyNull();
        this.PopulateData();
        this.ShouldBeDrawnNextGUIFrame = true;
    }

    private void PopulateData()
    {
        // Everything is cleared first, so repeated rebuilds do not stack series or labels.
        this.Graph.Series.Clear();
        this.Graph.XAxisLabels.Clear();
        this.Graph.YAxisLabels.Clear();

        this.Graph.YAxisName = Language.Current.GetValue("PopulationGraphData_" + this.DataSelect.GetSelectedItem());
        List<int> allValues = new List<int>();
        List<int> allSolarMonths = new List<int>();

        PopulationGraphWindowDisplayType filter = this.DataSelect.GetSelectedItem();
        World.Instance.DoForRacesMeeting(null, (race) =>
        {
            LineGraphSeries newSeries = new LineGraphSeries();
            newSeries.Name = race.TypeData.Name;
            newSeries.NameColor = race.TypeData.Color;
            newSeries.Icon = race.TypeData.Icon;
            // Each history entry becomes one point, with X as the solar month and Y as the value.
            // Both numbers are also gathered into flat lists so the axis ranges cover all races
            // together.
            for (int i = 0; i < race.HistoricalPopulationGraphData[filter].Count; i++)
            {
                ZenmevelPoint newPoint = new ZenmevelPoint();
                newPoint.X = Mathf.RoundToInt(race.HistoricalPopulationGraphData[filter][i].SolarMonth);
                newPoint.Y = race.HistoricalPopulationGraphData[filter][i].Value;
                newSeries.Datapoints.Add(newPoint);
                allValues.Add(race.HistoricalPopulationGraphData[filter][i].Value);
                allSolarMonths.Add(race.HistoricalPopulationGraphData[filter][i].SolarMonth);
            }
            this.Graph.Series.Add(newSeries);
        });

        // After sorting, the first and last entries are the minimum and maximum.
        allValues.Sort();
        allSolarMonths.Sort();

        if (allSolarMonths.Count > 0)
        {
            this.Graph.XAxisMin = Mathf.RoundToInt(allSolarMonths[0]);
            this.Graph.XAxisMax = Mathf.RoundToInt(allSolarMonths[allSolarMonths.Count - 1]);
            // Counts points across all races, not distinct months. With more than five points,
            // there are five labels: 0, quarters of the largest month, and the largest month. For
            // example, a maximum of 100 gives 0, 25, 50, 75, 100. A maximum of 10 truncates the
            // slice to 2, giving 0, 2, 4, 6, 10.
            if (allSolarMonths.Count > 5)
            {
                int sliceSize = allSolarMonths[allSolarMonths.Count - 1] / 4;
                Helper_AddXLabel(0);
                Helper_AddXLabel(sliceSize);
                Helper_AddXLabel(sliceSize * 2);
                Helper_AddXLabel(sliceSize * 3);
                Helper_AddXLabel(allSolarMonths[allSolarMonths.Count - 1]);
            }
            else
            {
                // With five or fewer points, each month gets its own label, including repeats when
                // two races share a month.
                for (int i = 0; i < allSolarMonths.Count; i++)
                    Helper_AddXLabel(allSolarMonths[i]);
            }
        }
        if (allValues.Count > 0)
        {
            // Labels sit at the minimum, the three quarter points (using integer division) and the
            // maximum. For example, a range of 10 to 50 gives 10, 20, 30, 40, 50.
            this.Graph.YAxisMin = Mathf.RoundToInt(allValues[0]);
            this.Graph.YAxisMax = Mathf.RoundToInt(allValues[allValues.Count - 1]);
            Helper_AddYLabel(this.Graph.YAxisMin);
            Helper_AddYLabel(this.Graph.YAxisMin + ((this.Graph.YAxisMax - this.Graph.YAxisMin) / 4));
            Helper_AddYLabel(this.Graph.YAxisMin + (((this.Graph.YAxisMax - this.Graph.YAxisMin) * 2) / 4));
            Helper_AddYLabel(this.Graph.YAxisMin + (((this.Graph.YAxisMax - this.Graph.YAxisMin) * 3) / 4));
            Helper_AddYLabel(this.Graph.YAxisMax);
        }
    }

    private void Helper_AddXLabel(int value)
    {
        // The label shows the month converted to years, rounded, with "yrs" added.
        this.Graph.AddXAxisLabel(value, Mathf.RoundToInt(Configuration.GetYearsForSolarMonths(value)) + "yrs");
    }
    private void Helper_AddYLabel(int value)
    {
        // Only the listed data kinds get the "m" suffix. All others show a bare number.
        string tempUM = "";
        switch (this.DataSelect.GetSelectedItem())
        {
        case PopulationGraphWindowDisplayType.Population:
        case PopulationGraphWindowDisplayType.AFA_All:
        case PopulationGraphWindowDisplayType.AFA_Demonstrators:
        case PopulationGraphWindowDisplayType.AFA_Insurgents:
        case PopulationGraphWindowDisplayType.PersonnelTransports:
            tempUM = "m";
            break;
        }
        // The format groups thousands, so 12345 shows as "12,345m" in the listed kinds.
        this.Graph.AddYAxisLabel(value, value.ToString("#,##0") + tempUM);
    }
    
    /// <summary>
    /// Rebuilds the graph from current race history when ability processing reports a change.
    /// </summary>
    public void HandleNotificationOfChangeFromAbilityProcessing()
    {
        this.PopulateData();
    }
    /// <summary>
    /// Cancel closes the window and reports the key as handled. Any other bind returns false.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch (Bind)
        {
        case KeyBind.Cancel:
            this.Close();
            return true;
        }
        return false;
    }
    public override bool DoBlockingWindowNonGUIRenderLogic( UnityRenderer R )
    {
        return false;
    }
    public override void DoNonGUIRenderStuff(UnityRenderer R)
    {
        // The graph is drawn first, then the header, the backdrop image and the close button.
        this.Graph.Render(R);

        ZenmevelPoint headerPlace = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 5);
        R.DrawSpriteTextAutosized(Language.Current.GetValue("Header_PopulationGraphs"), headerPlace.X, headerPlace.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White,
            BitmapFontType.EarthADGradientColored, 18, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff);
        
        if (this.imgGraphMiddleGround == null)
            this.imgGraphMiddleGround = Game.Instance.LoadImage("Misc/ExtraGUIParts/GraphPopulationHealths", 1920, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp);
        
        ZenmevelPoint placePoint = Game.Instance.GetOffsetBasedOn1920x1080Display_Outer(0, 0);
        // Opacity is 0.5 plus half of `BackgroundAlpha`. A `BackgroundAlpha` of 1 gives full
        // opacity, and 0 gives half.
        R.DrawImage(this.imgGraphMiddleGround, placePoint.X, placePoint.Y, ColorMath.FromAlphaAndColor(ColorMath.White, 0.5f + (Game.BackgroundAlpha / 2)), ShaderType.Normal, 0,
            0, DrawFrom.UpperLeftScreen, DrawLayer.GUI_LowestFreestandingStuff);

        // Placed 465 units right of center near the top, in the 1024x720 layout.
        ZenmevelPoint closeButtonPlace = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512 + 465, -1);

        Game.Instance.EnableStandardCloseButton(R, closeButtonPlace.X, closeButtonPlace.Y, delegate (ZenmevelMouseInput input)
        {
            Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
            // Closes on the first unhandled left mouse-down. Every input returns true either way.
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                this.Close();
                return true;
            }
            return true;
        }, delegate (ZenmevelMouseInput input)
        {
            //If we clicked off the window entirely, then close the window
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                // The window counts as the 1024x720 box centered on screen. On a 1920-wide screen,
                // a click at X 400 is 560 away from center, which exceeds 512 and closes the
                // window.
                int xMove = Math.Abs(Game.Instance.ActualWidth / 2 - input.ScreenPoint.X);
                if (xMove > 512)
                {
                    this.Close();
                    return true;
                }
                int yMove = Math.Abs(Game.Instance.ActualHeight / 2 - input.ScreenPoint.Y);
                if (yMove > 360)
                {
                    this.Close();
                    return true;
                }
            }
            return true;
        });
    }
    /// <summary>
    /// Created when the class is first used. The window is reached only through this field.
    /// </summary>
    public static PopulationGraphWindow Instance = new PopulationGraphWindow();

    private static readonly ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();
}

/// <summary>
/// A fixed-size array indexed by values of `PopulationGraphWindowDisplayType`. Passing `Length` to
/// the constructor gives one slot per value. A key outside that range throws
/// `IndexOutOfRangeException`.
/// </summary>
public class ZenmevelEnumIndexedArray_PopulationGraphWindowDisplayType<T>
{
    private readonly T[] internalArray = null;

    public ZenmevelEnumIndexedArray_PopulationGraphWindowDisplayType(PopulationGraphWindowDisplayType Length)
    {
        this.internalArray = new T[(int)Length];
    }
    public T this[PopulationGraphWindowDisplayType key]
    {
        get
        {
            return this.internalArray[(int)key];
        }
        set
        {
            this.internalArray[(int)key] = value;
        }
    }
}
