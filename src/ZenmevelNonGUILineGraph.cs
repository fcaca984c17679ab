/*
 * Draws a line graph in screen units. Axes sit inside Bounds minus Padding, with a text label and
 * a thin grid line for each X and Y label value, a legend row of icons and names, and each series
 * as joined line segments. Values map linearly from each axis's [Min, Max] range onto pixel
 * lengths, and datapoints outside the range are clamped to the edges. Each legend entry registers
 * a one-frame mouse zone whose callback writes HoveredLegendSeriesIndex. While that index is set,
 * only that series' lines are drawn, and Render resets it to -1 when it finishes.
 */
using UnityEngine;
public class ZenmevelNonGUILineGraph
{
    /// <summary>
    /// Outer rectangle in screen units. Padding insets it on every side.
    /// </summary>
    public ZenmevelRectangle Bounds;
    public int Padding;
    /// <summary>
    /// Sets the vertical axis length on its own, apart from the Bounds height. The horizontal
    /// length comes from Bounds.
    /// </summary>
    public int GraphAreaHeight;
    /// <summary>
    /// When Max is not above Min for an axis, that axis gets no labels. An empty X range draws no
    /// series lines at all. An empty Y range with a valid X range draws each series as a flat line
    /// on the X axis.
    /// </summary>
    public int XAxisMin;
    public int XAxisMax;
    public int YAxisMin;
    public int YAxisMax;
    public void Render(UnityRenderer R)
    {
        Rect rect = ZenmevelRectangle.UnityRect_FromZenmevelRectangle(this.Bounds);
        //the usable range we use for things
        Rect UsableArea = rect;
        UsableArea.x += this.Padding;
        UsableArea.y += this.Padding;
        UsableArea.width -= this.Padding * 2;
        UsableArea.height -= this.Padding * 2;

        //for X,Y: Y value is from the bottom of the graph area
        ZenmevelPoint OriginPoint;
        // Screen Y grows downward, so the origin is the bottom-left of the plot and the top is
        // above it. For example, Bounds Left 100 and Bottom 500, Padding 10, the default 60 and 30
        // label areas and GraphAreaHeight 200 give an origin of (170, 460) and a top at Y 260.
        OriginPoint.X = this.Bounds.Left + this.Padding + this.YAxisLabelAreaWidth;
        OriginPoint.Y = this.Bounds.Bottom - this.Padding - this.XAxisLabelAreaHeight;

        ZenmevelPoint TopPoint;
        TopPoint.X = OriginPoint.X;
        TopPoint.Y = OriginPoint.Y - this.GraphAreaHeight;

        R.DrawLineVertical(TopPoint.X, TopPoint.Y, OriginPoint.Y, ZenmevelLineType.Basic, 1, this.YAxisColor, DrawIn.ScreenUnits, DrawLayer.RaceRelations_LinesBySeries);

        int verticalLength = OriginPoint.Y - TopPoint.Y;

        ZenmevelPoint LeftmostPoint;
        LeftmostPoint.X = OriginPoint.X;
        LeftmostPoint.Y = OriginPoint.Y;

        ZenmevelPoint RightmostPoint;
        // Only Padding is kept at the right. No label area is reserved on that side.
        RightmostPoint.X = this.Bounds.Right - this.Padding; 
        RightmostPoint.Y = OriginPoint.Y;

        int horizontalLength = RightmostPoint.X - LeftmostPoint.X;

        R.DrawLineHorizontal(LeftmostPoint.X, RightmostPoint.X, LeftmostPoint.Y, ZenmevelLineType.Basic, 1, this.XAxisColor, DrawIn.ScreenUnits, DrawLayer.RaceRelations_LinesBySeries);

        ZenmevelPoint XAxisLabelPoint;
        XAxisLabelPoint.X = this.Bounds.X + this.YAxisLabelAreaWidth;
        XAxisLabelPoint.Y = OriginPoint.Y + 20;
        // The X axis name is drawn at the origin's X, 35 px below the axis (20 + 15).
        R.DrawSpriteText(this.XAxisName, LeftmostPoint.X, XAxisLabelPoint.Y + 15, this.AxisFontSize, this.XAxisNameColor, this.AxisFont, DrawIn.ScreenUnits, DrawLayer.RaceRelations_LinesBySeries);

        ZenmevelPoint YAxisLabelPoint;
        // Y label text is drawn from this X, the padded left edge inside the Y label area. The Y
        // axis name goes 15 px above Bounds.Y.
        YAxisLabelPoint.X = this.Bounds.X + this.Padding;
        YAxisLabelPoint.Y = this.Bounds.Y;
        R.DrawSpriteText(this.YAxisName, LeftmostPoint.X, YAxisLabelPoint.Y - 15, this.AxisFontSize, this.YAxisNameColor, this.AxisFont, DrawIn.ScreenUnits, DrawLayer.RaceRelations_LinesBySeries);

        if (this.XAxisMax > this.XAxisMin)
        {
            for (int i = 0; i < this.XAxisLabels.Count; i++)
            {
                RefPair<int, string> XLabelRef = this.XAxisLabels[i];
                float XPercentage = (float)(XLabelRef.LeftItem - this.XAxisMin) / (float)(this.XAxisMax - this.XAxisMin);

                ZenmevelPoint XLabelPoint;
                XLabelPoint.X = Mathf.RoundToInt(LeftmostPoint.X + (horizontalLength * XPercentage));
                XLabelPoint.Y = XAxisLabelPoint.Y - 10;
                R.DrawSpriteText(XLabelRef.RightItem, XLabelPoint.X, XLabelPoint.Y, this.AxisLabelFontSize, this.LabelLineColor, this.AxisLabelFont, DrawIn.ScreenUnits, DrawLayer.RaceRelations_LinesBySeries);

                R.DrawLineVertical(XLabelPoint.X, TopPoint.Y, OriginPoint.Y, ZenmevelLineType.Basic, 0.5f, this.LabelLineColor, DrawIn.ScreenUnits, DrawLayer.RaceRelations_LinesBySeries);
            }
        }
        if (this.YAxisMax > this.YAxisMin)
        {
            for (int i = 0; i < this.YAxisLabels.Count; i++)
            {
                RefPair<int, string> YLabelRef = this.YAxisLabels[i];

                // Y is inverted from the top. For example, an axis from 0 to 50, a value of 10 and
                // a vertical length of 200 give 0.2, so Y = TopY + 160, which is 40 px above the
                // origin.
                float YPercentage = (float)(YLabelRef.LeftItem - this.YAxisMin) / (float)(this.YAxisMax - this.YAxisMin);

                ZenmevelPoint YLabelPoint;
                YLabelPoint.X = YAxisLabelPoint.X;
                YLabelPoint.Y = Mathf.RoundToInt(TopPoint.Y + (verticalLength * (1f - YPercentage)));
                R.DrawSpriteText(YLabelRef.RightItem, YLabelPoint.X, YLabelPoint.Y - 5, this.AxisLabelFontSize, this.LabelLineColor, this.AxisLabelFont, DrawIn.ScreenUnits, DrawLayer.RaceRelations_LinesBySeries);

                R.DrawLineHorizontal(LeftmostPoint.X, RightmostPoint.X, YLabelPoint.Y, ZenmevelLineType.Basic, .5f, this.LabelLineColor, DrawIn.ScreenUnits, DrawLayer.RaceRelations_LinesBySeries);
            }
        }

        ZenmevelPoint LegendPoint;
        LegendPoint.X = this.Bounds.X + this.Padding;
        // With the defaults, the legend row starts 70 px below the X axis (20 + 30 + 20).
        LegendPoint.Y = XAxisLabelPoint.Y + XAxisLabelAreaHeight + 20;
        for (int seriesIndex = 0; seriesIndex < this.Series.Count; seriesIndex++)
        {
            LineGraphSeries series = this.Series[seriesIndex];

            //set up a mouse-over zone so that it's easier to see this line's data by itself
            ZenmevelRectangle LegendArea;
            // The hover zone is 30 px tall and starts with no width. It widens by half the icon
            // width plus the name width and the 20 px gap.
            LegendArea.X = LegendPoint.X;
            LegendArea.Y = LegendPoint.Y;
            LegendArea.Width = 0;
            LegendArea.Height = 30;

            if (series.Icon != null)
            {
                R.DrawImage(series.Icon, LegendPoint.X, LegendPoint.Y, DrawFrom.UpperLeftScreen, DrawLayer.RaceRelations_LinesBySeries);
                LegendPoint.X += series.Icon.SpriteWidth;
                LegendArea.Width += series.Icon.SpriteHalfWidth;
            }
            ZenmevelSize LegendSize = R.MeasureSpriteText(series.Name, this.LegendFont, this.LegendFontSize);
            R.DrawSpriteText(series.Name, LegendPoint.X, LegendPoint.Y + LegendSize.Height / 2, this.LegendFontSize, series.NameColor, this.LegendFont, DrawIn.ScreenUnits, DrawLayer.RaceRelations_LinesBySeries);
            LegendPoint.X += LegendSize.Width + 20;
            LegendArea.Width += LegendSize.Width + 20;
            // A per-iteration copy is needed because the for loop has one shared variable. A
            // delegate capturing seriesIndex would see its final value, Series.Count.
            int seriesIndexForDelegate = seriesIndex;
            Game.Instance.AddMouseZone_ThisFrameOnly(LegendArea, delegate(ZenmevelMouseInput mouseInput)
            {
                this.HoveredLegendSeriesIndex = seriesIndexForDelegate;
                return true;
            });

            // The legend entry and its zone are still drawn for every series. Only the lines are
            // skipped when another series is hovered.
            if (this.HoveredLegendSeriesIndex != -1 && this.HoveredLegendSeriesIndex != seriesIndex)
                continue;

            if (this.XAxisMax > this.XAxisMin)
            {
                if (this.YAxisMax > this.YAxisMin)
                {
                    ZenmevelPoint previousPoint = ZenmevelPoint.ZeroZeroPoint;
                    for (int i = 0; i < series.Datapoints.Count; i++)
                    {
                        ZenmevelPoint currentPoint = series.Datapoints[i];

                        //clamp it to the current edges
                        if (currentPoint.X < this.XAxisMin)
                            currentPoint.X = this.XAxisMin;
                        if (currentPoint.X > this.XAxisMax)
                            currentPoint.X = this.XAxisMax;

                        if (currentPoint.Y < this.YAxisMin)
                            currentPoint.Y = this.YAxisMin;
                        if (currentPoint.Y > this.YAxisMax)
                            currentPoint.Y = this.YAxisMax;

                        // The first point only seeds previousPoint. Each later point draws one
                        // segment, with both ends recomputed from axis units.
                        if (i > 0)
                        {
                            //first do our previous
                            float xPercPrev = (float)(previousPoint.X - this.XAxisMin) / (float)(this.XAxisMax - this.XAxisMin);
                            float yPercPrev = (float)(previousPoint.Y - this.YAxisMin) / (float)(this.YAxisMax - this.YAxisMin);

                            ZenmevelPoint pointPrev;
                            pointPrev.X = Mathf.RoundToInt(LeftmostPoint.X + (horizontalLength * xPercPrev));
                            pointPrev.Y = Mathf.RoundToInt(OriginPoint.Y - (verticalLength * yPercPrev));

                            float xPercCurr = (float)(currentPoint.X - this.XAxisMin) / (float)(this.XAxisMax - this.XAxisMin);
                            float yPercCurr = (float)(currentPoint.Y - this.YAxisMin) / (float)(this.YAxisMax - this.YAxisMin);

                            ZenmevelPoint pointCurr;
                            pointCurr.X = Mathf.RoundToInt(LeftmostPoint.X + (horizontalLength * xPercCurr));
                            pointCurr.Y = Mathf.RoundToInt(OriginPoint.Y - (verticalLength * yPercCurr));

                            //skip points too close horizontally to the last drawn one
                            if (pointCurr.X - pointPrev.X < 8)
                                continue;

                            R.DrawLineAngled(pointPrev.X, pointPrev.Y, pointCurr.X, pointCurr.Y, ZenmevelLineType.Basic, 1, series.NameColor, AnchorLocation.Center, DrawIn.ScreenUnits, DrawLayer.RaceRelations_LinesBySeries);
                        }

                        // This is reached only for the first point or after a drawn segment,
                        // because the 8 px skip bypasses it. So previousPoint stays at the last
                        // drawn end, and close points merge until one lies at least 8 px to the
                        // right. For example, pixel X values 100, 104 and 109 skip 104 and draw
                        // 100 to 109. Leftward steps give a negative gap and are skipped too.
                        previousPoint = currentPoint;
                    }
                }
                else
                {
                    // With an empty Y range, each series is drawn as a flat line along the X axis
                    // in its own colour.
                    R.DrawLineHorizontal(LeftmostPoint.X, RightmostPoint.X, LeftmostPoint.Y, ZenmevelLineType.Basic, 1, series.NameColor, DrawIn.ScreenUnits, DrawLayer.RaceRelations_LinesBySeries);
                }
            }
        }
        // The hover index is cleared after every render. A hover affects a render only if its
        // callback set the index again before that render.
        this.HoveredLegendSeriesIndex = -1;
    }

    /// <summary>
    /// Space reserved left of the origin for Y labels and below it for X labels.
    /// </summary>
    public int YAxisLabelAreaWidth = 60;
    public int XAxisLabelAreaHeight = 30;

    public Color XAxisColor = ColorMath.White;
    public Color YAxisColor = ColorMath.White;
    public string XAxisName = "";
    public string YAxisName = "";
    public Color XAxisNameColor = ColorMath.White;
    public Color YAxisNameColor = ColorMath.White;

    public BitmapFontType AxisFont = BitmapFontType.UnispaceWhite;
    public float AxisFontSize = 14f;
    public BitmapFontType AxisLabelFont = BitmapFontType.UnispaceWhite;
    public float AxisLabelFontSize = 12f;
    public BitmapFontType LegendFont = BitmapFontType.UnispaceWhite;
    public float LegendFontSize = 13f;

    /// <summary>
    /// Pairs of position in axis units and the text to show there. They are drawn in list order,
    /// each with a grid line.
    /// </summary>
    public readonly System.Collections.Generic.List<RefPair<int, string>> XAxisLabels = new System.Collections.Generic.List<RefPair<int, string>>();
    public readonly System.Collections.Generic.List<RefPair<int, string>> YAxisLabels = new System.Collections.Generic.List<RefPair<int, string>>();
    public void AddXAxisLabel(int Value, string Label)
    {
        this.XAxisLabels.Add(RefPair<int, string>.Create(Value, Label));
    }
    public void AddYAxisLabel(int Value, string Label)
    {
        this.YAxisLabels.Add(RefPair<int, string>.Create(Value, Label));
    }

    public Color LabelLineColor = ColorMath.White;

    public readonly System.Collections.Generic.List<LineGraphSeries> Series = new System.Collections.Generic.List<LineGraphSeries>();

    /// <summary>
    /// -1 means no legend entry is hovered.
    /// </summary>
    public int HoveredLegendSeriesIndex = -1;
}

/// <summary>
/// One plotted line. Datapoints are in axis units and joined in list order. Icon is optional.
/// </summary>
public class LineGraphSeries
{
    public IGameImage Icon;
    public string Name = "";
    public UnityEngine.Color NameColor = ColorMath.White;
    public readonly System.Collections.Generic.List<ZenmevelPoint> Datapoints = new System.Collections.Generic.List<ZenmevelPoint>();
}
