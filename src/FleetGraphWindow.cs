/*
 * Shows a centred line graph with one series per race visited by World.DoForRacesMeeting. Each
 * series plots historical ship figures against solar month, for the scale chosen in a dropdown:
 * effective power, base power or armada count. Show and any dropdown change call PopulateData,
 * which rebuilds the series through Helper_PopulateSeriesFromData and Helper_AddToDatapoints,
 * gathers every plotted month and value, and derives axis ranges and labels from them.
 * SubclassPreRender positions the graph and window and sets the Y-axis name each frame;
 * DoNonGUIRenderStuff draws the graph, header, backdrop and close button.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System;

public class FleetGraphWindow : AbstractZenmevelWindow {
    public static FleetGraphWindow Instance = new FleetGraphWindow();
    private static readonly ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();

    public readonly ZenmevelNonGUILineGraph Graph = new ZenmevelNonGUILineGraph();
    public ZenmevelSingleSelectDropdown<FleetGraphWindowDisplayType> ScaleSelect;

	private FleetGraphWindow() {
        this.AllowsDragging = false;
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.ToolbarTextCharacterSize = 14;
        this.ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
        this.ShouldDrawUnderlyingBox = false;
    }
    protected override void SubclassReinitializeForNewGame() {
    }
    protected override void SubclassInit() {
        // Picking a scale rebuilds the graph at once. Item names come from localization keys
        // formed as "FleetGraphScale_" plus the enum name.
        this.ScaleSelect = this.AddSingleSelect<FleetGraphWindowDisplayType>( 200, 26, null,
            delegate( FleetGraphWindowDisplayType Item ) {
                this.PopulateData();
            },
            delegate( FleetGraphWindowDisplayType Item ) {
                return Language.Current.GetValue("FleetGraphScale_" + Item);
            }
        );
        // EffectivePower is added first, so it is the item Show selects when nothing is chosen
        // yet.
        this.ScaleSelect.AddItem( FleetGraphWindowDisplayType.EffectivePower );
        this.ScaleSelect.AddItem( FleetGraphWindowDisplayType.BasePower );
        this.ScaleSelect.AddItem( FleetGraphWindowDisplayType.ArmadaCount );
        this.SetFromControls();

        Graph.Bounds.Width = 1024;
        Graph.Bounds.Height = 550;
        Graph.Padding = 50;
        Graph.GraphAreaHeight = 450;
        Graph.YAxisLabelAreaWidth = 60;
        Graph.XAxisColor = ColorMath.White;
        Graph.XAxisName = Language.Current.GetValue( "FleetGraph_XAxis" );
        Graph.XAxisNameColor = ColorMath.White;
        Graph.YAxisColor = ColorMath.White;
        Graph.YAxisName = Language.Current.GetValue( "FleetGraph_YAxis_Armada" );
        Graph.YAxisNameColor = ColorMath.White;
        Graph.AxisFont = BitmapFontType.ZektonWhiteBold;
        Graph.AxisFontSize = 15;
        Graph.LabelLineColor = ColorMath.Gray;
	}
    public void Close() {
        this.ShouldBeDrawnNextGUIFrame = false;
        ReinitializeForNewGame();
    }
    protected override bool SubclassPreRender() {
        // Picks a random light starfield background once; the index keeps its value until
        // something sets it back below zero.
        if ( DrawLightBackgroundIndex < 0 )
            if ( Game.LightStarfieldMenus != null )
                DrawLightBackgroundIndex = Configuration.FrivolousRandom.Next( 0, Game.LightStarfieldMenus.Length );

        // Centres the graph, then places the window 20 px above it. On a 1920x1080 screen the
        // graph starts at x = 960 - 512 = 448 and y = 540 - 275 = 265, so the window's bottom edge
        // sits at y 245.
        Graph.Bounds.X = Game.Instance.ActualWidth / 2 - Graph.Bounds.Width / 2;
        Graph.Bounds.Y = Game.Instance.ActualHeight / 2 - Graph.Bounds.Height / 2;

        SetX( Mathf.RoundToInt( Game.Instance.ActualWidth / 2 - Bounds.width / 2 ) );
        SetY( Mathf.RoundToInt( Graph.Bounds.Y - Bounds.height - 20 ) );

        // The Y-axis title follows the selected scale every frame, so it matches after a dropdown
        // change without needing a rebuild.
        switch (ScaleSelect.GetSelectedItem()) {
            case FleetGraphWindowDisplayType.ArmadaCount:
                Graph.YAxisName = Language.Current.GetValue("FleetGraph_YAxis_Armada"); break;
            case FleetGraphWindowDisplayType.BasePower:
                Graph.YAxisName = Language.Current.GetValue("FleetGraph_YAxis_BasePower"); break;
            case FleetGraphWindowDisplayType.EffectivePower:
                Graph.YAxisName = Language.Current.GetValue("FleetGraph_YAxis_EffectivePower"); break;
        }
        return base.SubclassPreRender();
    }
    public void Show() {
	    if ( !HasInitialized )
            Init();

        ScaleSelect.SetSelectionToFirstItemIfCurrentlyNull();

        this.PopulateData();
        this.ShouldBeDrawnNextGUIFrame = true;
    }
    private void PopulateData() {
        Graph.Series.Clear();
        Graph.XAxisLabels.Clear();
        Graph.YAxisLabels.Clear();

        List<int> allValues = new List<int>(), allSolarMonths = new List<int>();

        // Each race visited becomes a series named, coloured and given an icon from its type data;
        // its merged points also feed the shared month and value lists.
        World.Instance.DoForRacesMeeting( null, delegate( RaceState race ) {
            LineGraphSeries series = new LineGraphSeries();
            series.Name = race.TypeData.Name;
            series.NameColor = race.TypeData.Color;
            series.Icon = race.TypeData.Icon;
            Helper_PopulateSeriesFromData( ScaleSelect.GetSelectedItem(), allValues, allSolarMonths, race.HistoricalShipsDataByScale, series);
            Graph.Series.Add( series );
        } );

        // The lists hold every point of every series, duplicates included, so after sorting their
        // first and last entries are the axis extremes.
        allValues.Sort();
        allSolarMonths.Sort();

        if ( allSolarMonths.Count > 0 ) {
            Graph.XAxisMin = Mathf.RoundToInt( allSolarMonths[0] );
            Graph.XAxisMax = Mathf.RoundToInt( allSolarMonths[allSolarMonths.Count-1] );

            // With five or fewer points, each point gets its own X label. With more, five labels
            // go at the sorted list's 0, 1/4, 1/2, 3/4 and last positions; for example, 12 points
            // give indices 0, 3, 6, 9 and 11. These positions count points, not months, so the
            // labels need not be evenly spaced in time.
            if ( allSolarMonths.Count <= 5 ) {
                for ( int x = 0; x < allSolarMonths.Count; x++ )
                    Helper_AddXLabel( allSolarMonths, x );
            } else {
                float dividedBy = ( allSolarMonths.Count / 4.0f );

                Helper_AddXLabel( allSolarMonths, 0 );
                Helper_AddXLabel( allSolarMonths, Mathf.RoundToInt( dividedBy ) );
                Helper_AddXLabel( allSolarMonths, Mathf.RoundToInt( dividedBy * 2.0f ) );
                Helper_AddXLabel( allSolarMonths, Mathf.RoundToInt( dividedBy * 3.0f ) );
                Helper_AddXLabel( allSolarMonths, allSolarMonths.Count - 1 );
            }
        }

        if ( allValues.Count > 0 ) {
            Graph.YAxisMin = Mathf.RoundToInt( allValues[0] );
            Graph.YAxisMax = Mathf.RoundToInt( allValues[allValues.Count-1] );

            // Places five Y labels at quarters of the range, using integer division: min 0 and max
            // 10 give 0, 2, 5, 7 and 10.
            Helper_AddYLabel( Graph.YAxisMin );
            Helper_AddYLabel( Graph.YAxisMin + (Graph.YAxisMax - Graph.YAxisMin) / 4 );
            Helper_AddYLabel( Graph.YAxisMin + (Graph.YAxisMax - Graph.YAxisMin) * 2 / 4 );
            Helper_AddYLabel( Graph.YAxisMin + (Graph.YAxisMax - Graph.YAxisMin) * 3 / 4 );
            Helper_AddYLabel( Graph.YAxisMax );
        }
    }

    private static void Helper_PopulateSeriesFromData( FleetGraphWindowDisplayType filter, List<int> allValues, List<int> allSolarMonths, ZenmevelEnumIndexedArray_FleetGraphWindowDisplayType<List<HistoricalDataPoint>> list, LineGraphSeries series ) {
        // Points are merged per month first and only then copied to the shared lists, so each
        // month appears once per series.
        for ( int i = 0; i < list[filter].Count; i++ )
            Helper_AddToDatapoints( list[filter][i], series );

        for ( int i = 0; i < series.Datapoints.Count; i++ ) {
            allSolarMonths.Add( series.Datapoints[i].X );
            allValues.Add( series.Datapoints[i].Y );
        }
    }
    private static void Helper_AddToDatapoints( HistoricalDataPoint data, LineGraphSeries series ) {
        // Scans linearly for a point at the same solar month. When one is found, the new value is
        // added to it, so several entries for one month sum into a single point.
        for ( int i = 0; i < series.Datapoints.Count; i++ ) {
            ZenmevelPoint point = series.Datapoints[i];
            if ( point.X != data.SolarMonth )
                continue;
            point.Y += data.Value;
            // ZenmevelPoint is written back because `point` is a copy, not a reference into the
            // list.
            series.Datapoints[i] = point;
            return;
        }

        ZenmevelPoint toAdd;
        toAdd.X = data.SolarMonth;
        toAdd.Y = data.Value;
        series.Datapoints.Add( toAdd );
    }
    private void Helper_AddXLabel( List<int> allSolarMonths, int i ) {
        // The label text is the month converted to years, rounded to a whole number, followed by
        // "yrs".
        Graph.AddXAxisLabel( allSolarMonths[i], Mathf.RoundToInt( Configuration.GetYearsForSolarMonths(allSolarMonths[i]) ) + "yrs" );
    }
    private void Helper_AddYLabel( int value ) {
        // Formats with grouped thousands and no decimals; for example, 12345 becomes "12,345"
        // under a culture that uses commas.
        Graph.AddYAxisLabel( value, value.ToString("#,##0") );
    }

    public void HandleNotificationOfChangeFromAbilityProcessing() {
        PopulateData();
    }

    protected override bool CustomHandleKeyboard( KeyBind Bind ) {
        switch ( Bind ) {
            case KeyBind.Cancel:
                Close();
                return true;
        }
        return false;
    }
    public override bool DoBlockingWindowNonGUIRenderLogic( UnityRenderer R ) {
        return false;
    }
    public override void DoNonGUIRenderStuff( UnityRenderer R ) {
        this.Graph.Render( R );

        // Positions are given in a 1024x720 reference layout and converted to screen points; x =
        // 512 is that layout's horizontal centre.
        ZenmevelPoint offset = Game.Instance.GetOffsetBasedOn1024x720Display_Inner( 512, 5 );
        R.DrawSpriteTextAutosized( Language.Current.GetValue("Header_RaceArmadaGraphs"), offset.X, offset.Y, 1000, 0, 0,
            AnchorLocation.Center, ColorMath.White, BitmapFontType.EarthADGradientColored,
            18, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff );

        // The backdrop image is loaded on first use and cached on PopulationGraphWindow's
        // instance, so both windows share a single load.
        if ( PopulationGraphWindow.Instance.imgGraphMiddleGround == null )
            PopulationGraphWindow.Instance.imgGraphMiddleGround = Game.Instance.LoadImage( "Misc/ExtraGUIParts/GraphPopulationHealths", 1920, CompressionType.AlwaysCompressed, TextureWrapMode.Clamp );
        offset = Game.Instance.GetOffsetBasedOn1920x1080Display_Outer( 0, 0 );
        // Opacity is 0.5 plus half of BackgroundAlpha: 0.5 when it is 0, and 1.0 when it is 1.
        R.DrawImage( PopulationGraphWindow.Instance.imgGraphMiddleGround, offset.X, offset.Y,
            ColorMath.FromAlphaAndColor( ColorMath.White, 0.5f + (Game.BackgroundAlpha / 2f) ), ShaderType.Normal, 0, 0,
            DrawFrom.UpperLeftScreen, DrawLayer.GUI_LowestFreestandingStuff );

        offset = Game.Instance.GetOffsetBasedOn1024x720Display_Inner( 977, -1 );
        // The first handler closes the window on a left mouse-down on the button. The second
        // closes it on a left mouse-down more than 512 px horizontally or 360 px vertically from
        // the screen centre, that is, outside a centred 1024x720 box. Both handlers return true in
        // every case.
        Game.Instance.EnableStandardCloseButton( R, offset.X, offset.Y, delegate( ZenmevelMouseInput input ) {
            Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
            if ( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent ) {
                Close();
                return true;
            }
            return true;
        }, delegate( ZenmevelMouseInput input ) {
            if ( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent ) {
                if ( Math.Abs( Game.Instance.ActualWidth/2 - input.ScreenPoint.X ) > 512) {
                    Close();
                    return true;
                }
                if ( Math.Abs( Game.Instance.ActualHeight/2 - input.ScreenPoint.Y ) > 360) {
                    Close();
                    return true;
                }
            }
            return true;
        } );
    }
}

/// <summary>
/// Fixed-size array indexed by FleetGraphWindowDisplayType. Its size is the constructor argument
/// cast to int, so passing Length gives one slot per value before it. Slots start as default(T),
/// which is null for lists, and a key whose int value falls outside the array throws
/// IndexOutOfRangeException.
/// </summary>
public class ZenmevelEnumIndexedArray_FleetGraphWindowDisplayType<T> {
    readonly T[] internalArray = null;

    public ZenmevelEnumIndexedArray_FleetGraphWindowDisplayType( FleetGraphWindowDisplayType Length ) {
        internalArray = new T[(int) Length];
    }

    public T this[FleetGraphWindowDisplayType key] {
        get {
            return internalArray[(int) key];
        }

        set {
            internalArray[(int) key] = value;
        }
    }
}
