/*
 * Lays out and draws a scrollable table of text and image cells, and routes mouse input to those
 * cells. Adding rows, columns, cells, text or images sets the grid's NeedsSizeRecheck flag, and
 * the next RenderNonGUI call runs the size pass: cells measure themselves, rows take the tallest
 * cell, and columns take the widest cell. RenderNonGUI then positions each visible row and cell
 * and records their screen rectangles. OnInput and the row and cell input methods hit-test against
 * those recorded rectangles, so input only lines up after at least one render, or after the
 * optional fake render that OnInput can trigger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The grid owns the rows and column definitions, and every size change from them comes back here
/// through NeedsSizeRecheck. The optional first row can be frozen as a header that does not scroll.
/// </summary>
public class ZenmevelGrid : AbstractZenmevelControl
{
    //We have two types of fonts: a bold one and a normal one.

    //The normal font is used for cells that are not created as bold.
    private BitmapFontType fontNormal = BitmapFontType.ZektonWhiteBold;
    private float fontNormalCharacterSize = 14f;
    public BitmapFontType FontNormal { get { return this.fontNormal; } }
    public float FontNormalCharacterSize { get { return this.fontNormalCharacterSize; } }
    //The bold font is used for cells that are created as bold.
    private BitmapFontType fontBold = BitmapFontType.ZektonWhiteBold;
    private float fontBoldCharacterSize = 14f;
    public BitmapFontType FontBold { get { return this.fontBold; } }
    public float FontBoldCharacterSize { get { return this.fontBoldCharacterSize; } }

    //By default, 1 pixel on each side, to give the border and columns room
    public const int GRID_BORDER_HALF_WIDTH = 1;
    //my borders represent all of the items for horiz and vert, half on each side
    public const int GRID_BORDER_WIDTH = GRID_BORDER_HALF_WIDTH * 2;
    /// <summary>
    /// Every column and every row adds one divider of this width to the size sums and to the
    /// divider coordinates, including the last one.
    /// </summary>
    public const int GRID_COLUMN_DIVIDER_WIDTH = 1;
    public const int GRID_ROW_DIVIDER_WIDTH = 1;


    /// <summary>
    /// The scrollbar is created by the constructor and gets its maximum offset from RenderNonGUI on
    /// every render. Its CurrentScrollingOffset shifts the body rows and the horizontal dividers.
    /// </summary>
    public ZenmevelScrollbarVertical VerticalScrollbar;

    /// <summary>
    /// Used by a cell only when that cell has no ClickDelegate of its own, and called with the row
    /// and column index. The mouseover delegate is called for every rendered cell under the mouse,
    /// before that cell's own input handling.
    /// </summary>
    public ZenmevelGridClickDelegate OverallClickDelegate = null;
    public ZenmevelGridMouseoverDelegate OverallMouseoverDelegate = null;

    public ZenmevelGrid()
    {
        this.VerticalScrollbar = new ZenmevelScrollbarVertical();
    }

    /// <summary>
    /// The last parent bounds and scroll position passed to RenderNonGUI are kept so that OnInput
    /// can repeat the same layout for its fake render.
    /// </summary>
    private Vector2 lastEffectiveScrollPosition = Vector2.zero;
    private Rect lastParentBounds;
    private ZenmevelSize lastOverallGridSize;
    /// <summary>
    /// Set to the narrowed drawing rectangle on each render, and used as the hit area for the mouse
    /// wheel and input, and by rows as the width of their background.
    /// </summary>
    public Rect lastAdjustedScreenBounds;
    private ZenmevelSize totalSize = ZenmevelSize.Create(0, 0);
    public bool FreezeFirstRow = true;
    public bool DisableDrawingOfDividers = false;
    public bool UseDefinedBoundsEvenIfActualContentIsSmaller = true;
    public bool NeverHideOrFadeOutRows = false;

    public Sprite9PartMeshDefinition BackgroundStyle = Game.defPanelDarkness;
    public Sprite9PartMeshDefinition BackgroundStyleHeader = Game.defPanelBlack;

    /// <summary>
    /// A column's position in this list must match its ColumnIndex, because each row finds a
    /// column's cell by that index in its Cells list.
    /// </summary>
    public readonly List<ZenmevelGridColumnDefinition> ColumnDefinitions = new List<ZenmevelGridColumnDefinition>();
    public int TopOffsetY = 12;
    public readonly List<ZenmevelGridRow> Rows = new List<ZenmevelGridRow>();

    public bool NeedsSizeRecheck = false;
    /// <summary>
    /// Both lists are cleared and rebuilt on every render. Each value is a cumulative offset, in
    /// ascending order, from the grid's top or left edge to a divider.
    /// </summary>
    private readonly List<float> rowDividerYCoordinates = new List<float>();
    private readonly List<float> columnDividerXCoordinates = new List<float>();

    /// <summary>
    /// The new definition's index is the current column count, so columns are numbered in the order
    /// they are added.
    /// </summary>
    public ZenmevelGridColumnDefinition AddColumn()
    {
        ZenmevelGridColumnDefinition toReturn = new ZenmevelGridColumnDefinition(ColumnDefinitions.Count, this);
        ColumnDefinitions.Add(toReturn);
        this.NeedsSizeRecheck = true;

        return toReturn;
    }
    /// <summary>
    /// The wheel is handled only when the mouse is inside the last drawn area. Returning true
    /// reports that the event was taken here.
    /// </summary>
    public override bool HandleMouseWheel(float MouseWheelDelta, Vector2 MousePositionFromTopLeftIncludingScrollOffsetCurrent)
    {
        if (!this.lastAdjustedScreenBounds.Contains(MousePositionFromTopLeftIncludingScrollOffsetCurrent))
            return false;

        this.VerticalScrollbar.HandleMouseWheel(MouseWheelDelta);
        return true;
    }

    /// <summary>
    /// When set, the first mouse event after each real Render call triggers a layout-only
    /// RenderNonGUI, so that cell rectangles are current before hit-testing. The flag below is
    /// cleared by Render.
    /// </summary>
    public bool DoFakeRendersForInputSizing = false;
    private bool hasDoneInputFakeRenderSinceRealRender;
    public ZenmevelGridRow AddRow()
    {
        ZenmevelGridRow toReturn = new ZenmevelGridRow(this);
        Rows.Add(toReturn);
        this.NeedsSizeRecheck = true;

        return toReturn;
    }
    /// <summary>
    /// Works from FirstRowToClear to the end. Either rows are removed, or each row is kept and its
    /// cells are blanked: text, images and both delegates, up to the column count.
    /// </summary>
    public void ClearRowCellContents(int FirstRowToClear, bool ActuallyRemoveClearedRows)
    {
        for (int i = FirstRowToClear; i < Rows.Count; i++)
        {
            if (ActuallyRemoveClearedRows)
            {
                // RemoveAt shifts later rows down one index, so i is decremented so that the next
                // loop step looks at the same index again.
                Rows.RemoveAt(i);
                i--;
            }
            else
            {
                ZenmevelGridRow r = this.Rows[i];
                for (int cell = 0; cell < this.ColumnDefinitions.Count; cell++)
                {
                    if (r.Cells.Count > cell)
                    {
                        ZenmevelGridCell c = Rows[i].Cells[cell];
                        c.Text = "";
                        c.ClearImages();
                        c.ClickDelegate = null;
                        c.MouseoverDelegate = null;
                    }

                }
            }
        }
        this.NeedsSizeRecheck = true;
    }
    /// <summary>
    /// Sums a total size from the border, then each row height or column width plus its divider,
    /// then the closing border. For example, columns of 40 and 60 give 2 + 41 + 61 + 2 = 106. Rows
    /// are measured first, because row measuring is what makes cells run RecalculateSize, and
    /// columns then read those cell widths.
    /// </summary>
    private void RecalculateSizes()
    {
        this.totalSize.Width = 0;
        this.totalSize.Height = 0;

        // With no rows, or a first row with no cells, the total stays 0 by 0 and no row, column or
        // cell is remeasured.
        if (this.Rows.Count == 0)
            return;
        if (Rows[0].Cells.Count == 0)
            return;

        this.totalSize.Height += GRID_BORDER_WIDTH;

        ZenmevelGridRow row;

        for (int i = 0; i < Rows.Count; i++)
        {
            row = Rows[i];
            row.RecalculateSizes(i);

            this.totalSize.Height += row.EffectiveHeight;
            this.totalSize.Height += GRID_ROW_DIVIDER_WIDTH;
        }
        this.totalSize.Height += GRID_BORDER_WIDTH;


        this.totalSize.Width += GRID_BORDER_WIDTH;

        ZenmevelGridColumnDefinition colDef;
        for (int i = 0; i < ColumnDefinitions.Count; i++)
        {
            colDef = ColumnDefinitions[i];
            colDef.RecalculateSizes();

            this.totalSize.Width += colDef.EffectiveWidth;
            this.totalSize.Width += GRID_COLUMN_DIVIDER_WIDTH;
        }
        this.totalSize.Width += GRID_BORDER_WIDTH;
    }

    public override void OnPreShow()
    {
        this.VerticalScrollbar.OnPreShow();
    }

    //Receives input here
    override public void OnInput(Vector3 MousePositionFromTopLeft)
    {
        // Input reaches the rows only while the mouse is inside the last drawn area. The scrollbar
        // below gets input in every case.
        if (this.lastAdjustedScreenBounds.Contains(MousePositionFromTopLeft))
        {
            // The fake render replays the last layout with SkipActualDrawing set, so positions are
            // recomputed without drawing. It runs at most once between two Render calls.
            if (this.DoFakeRendersForInputSizing &&
                ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse &&
                !this.hasDoneInputFakeRenderSinceRealRender)
            {
                this.SkipActualDrawing = true;
                this.RenderNonGUI(Game.Instance.renderer, DrawLayer.PreGUI_FreestandingStuffBySeries, ColorMath.White, this.lastParentBounds, this.lastEffectiveScrollPosition, MousePositionFromTopLeft);
                this.SkipActualDrawing = false;
                this.hasDoneInputFakeRenderSinceRealRender = true;
            }
            ZenmevelGridRow row;
            for (int i = 0; i < Rows.Count; i++)
            {
                row = Rows[i];
                // Rows are skipped if they lie wholly above or below the drawn area, using the Y
                // offset recorded by the last render.
                if (row.LastRowAdjustedY + row.EffectiveHeight < this.lastAdjustedScreenBounds.y || row.LastRowAdjustedY > this.lastAdjustedScreenBounds.yMax)
                    continue; //out of bounds

                row.OnInput(i, MousePositionFromTopLeft, this.lastAdjustedScreenBounds);
            }
        }

        this.VerticalScrollbar.OnInput(MousePositionFromTopLeft);
    }

    public bool SkipActualDrawing = false;

    //this is where you draw
    override public void RenderNonGUI(UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        if (this.NeedsSizeRecheck)
            this.RecalculateSizes();

        DelayedRenderer.RegisterControlForInputInLayer(DrawLayer, this);
        this.lastParentBounds = ParentBounds;
        this.lastEffectiveScrollPosition = EffectiveScrollPosition;

        Rect bounds = this.GetBounds(ParentBounds);
        Rect drawRect = bounds;

        float adjustedYOffset = 0f;
        float overallY;

        // The drawing area is narrowed by 26 units on the right. The scrollbar is given the full
        // bounds instead.
        drawRect.width -= 26;

        this.rowDividerYCoordinates.Clear();
        this.columnDividerXCoordinates.Clear();
        this.lastOverallGridSize = ZenmevelSize.Create(0, 0);
        this.lastAdjustedScreenBounds = drawRect;


        ZenmevelGridColumnDefinition colDef;
        ZenmevelGridRow row;
        if (this.ColumnDefinitions.Count > 0)
        {
            this.lastOverallGridSize.Width += GRID_BORDER_WIDTH;
            for (int i = 0; i < this.ColumnDefinitions.Count; i++)
            {
                colDef = this.ColumnDefinitions[i];
                this.lastOverallGridSize.Width += colDef.EffectiveWidth;
                columnDividerXCoordinates.Add(this.lastOverallGridSize.Width);
                this.lastOverallGridSize.Width += GRID_COLUMN_DIVIDER_WIDTH;
            }
            this.lastOverallGridSize.Width += GRID_BORDER_WIDTH;

            this.lastOverallGridSize.Height += GRID_BORDER_WIDTH;
            for (int i = 0; i < this.Rows.Count; i++)
            {
                row = this.Rows[i];
                this.lastOverallGridSize.Height += row.EffectiveHeight;
                // A row divider sits just below its row. For example, a first row 20 high gives a
                // divider at 2 + 20 = 22, counted from the grid's top edge including the border.
                rowDividerYCoordinates.Add(this.lastOverallGridSize.Height + 0);
                this.lastOverallGridSize.Height += GRID_ROW_DIVIDER_WIDTH;
            }
            this.lastOverallGridSize.Height += GRID_BORDER_WIDTH;
        }
        // Grows the content size to fill the drawn area minus 26 units when the rows and columns
        // are smaller. For example, bounds 326 wide give a drawRect of 300 and a floor of 274. A
        // content height of 150 in a drawRect 200 high becomes 174.
        if (this.UseDefinedBoundsEvenIfActualContentIsSmaller)
        {
            if (this.lastOverallGridSize.Width < this.lastAdjustedScreenBounds.width - 26)
                this.lastOverallGridSize.Width = Mathf.CeilToInt(this.lastAdjustedScreenBounds.width) - 26;
            if (this.lastOverallGridSize.Height < this.lastAdjustedScreenBounds.height - 26)
                this.lastOverallGridSize.Height = Mathf.CeilToInt(this.lastAdjustedScreenBounds.height) - 26;
        }


        if (this.BackgroundStyle != null && !this.SkipActualDrawing)
            R.Draw9PartSprite(this.BackgroundStyle, Mathf.RoundToInt(this.lastAdjustedScreenBounds.x), Mathf.RoundToInt(this.lastAdjustedScreenBounds.y), Mathf.RoundToInt(this.lastAdjustedScreenBounds.width), Mathf.RoundToInt(this.lastAdjustedScreenBounds.height), true, DrawIn.ScreenUnits, DrawColor, DrawLayer);



        // The scroll range is the content height minus the base control's childBounds height, so
        // larger content scrolls further.
        this.VerticalScrollbar.MaxScrollingOffset = (this.lastOverallGridSize.Height) - this.childBounds.height;


        if (!this.SkipActualDrawing)
            this.VerticalScrollbar.RenderNonGUI(R, DrawLayer, DrawColor, bounds, EffectiveScrollPosition, MousePositionFromTopLeft);







        #region Horizontal dividers
        if (!this.DisableDrawingOfDividers)
        {
            for (int rowIndex = 0; rowIndex < this.rowDividerYCoordinates.Count; rowIndex++)
            {
                overallY = this.rowDividerYCoordinates[rowIndex];
                // With a frozen first row, the divider below it stays fixed at the top and is
                // never culled. Every other divider moves up by the current scroll offset.
                if (this.FreezeFirstRow && rowIndex == 0)
                {
                    //don't scroll
                    adjustedYOffset = drawRect.y + overallY + 1;
                }
                else
                {
                    adjustedYOffset = drawRect.y + overallY + 1 - this.VerticalScrollbar.CurrentScrollingOffset;
                }

                if (this.FreezeFirstRow && rowIndex == 0)
                {
                }
                else
                {
                    // Dividers are in ascending order, so any found above the top are skipped, and
                    // the first one found below the bottom ends the loop.
                    if (adjustedYOffset + 1 < drawRect.y)
                        continue; //out of bounds
                    if (adjustedYOffset - 1 > drawRect.yMax)
                    {
                        break; //was out of bounds, and now we can just skip the rest
                    }
                }

                if (!this.SkipActualDrawing)
                    R.DrawLineHorizontal(
                        Mathf.RoundToInt(drawRect.x),
                        Mathf.RoundToInt(drawRect.xMax),
                        Mathf.RoundToInt(adjustedYOffset),
                        ZenmevelLineType.Dotted,
                        1f,
                        rowIndex % 2 == 0 ? ColorMath.GridLineGreen1 : ColorMath.GridLineGreen2,
                        DrawIn.ScreenUnits,
                        DrawLayer);
            }
        }
        #endregion
        #region Vertical dividers
        if (!this.DisableDrawingOfDividers)
        {
            for (int colIndex = 0; colIndex < this.columnDividerXCoordinates.Count; colIndex++)
            {
                // Vertical dividers do not scroll. The Y-named variables hold X values here: with
                // a column 40 wide, the first line is drawn at drawRect.x + 42 + 1.
                overallY = this.columnDividerXCoordinates[colIndex];

                adjustedYOffset = drawRect.x + overallY + 1;

                if (adjustedYOffset + 1 < drawRect.x)
                    continue; //out of bounds
                if (adjustedYOffset - 1 > drawRect.xMax)
                    break; //was out of bounds, and now we can just skip the rest

                if (!this.SkipActualDrawing)
                    R.DrawLineVertical(
                        Mathf.RoundToInt(adjustedYOffset),
                        Mathf.RoundToInt(drawRect.y),
                        Mathf.RoundToInt(drawRect.yMax),
                        ZenmevelLineType.Dotted,
                        1f,
                        ColorMath.GridLineGreen1,
                        DrawIn.ScreenUnits,
                        DrawLayer);
            }
        }
        #endregion

        #region Cells
        // Body rows start at the top minus the scroll offset. Each row advances by its height plus
        // one unit, which matches the row divider width.
        float adjYOffset = drawRect.y - this.VerticalScrollbar.CurrentScrollingOffset;
        Rect bodyRect = drawRect;
        // The frozen header's height is taken off the body's clipping rectangle, so body cells
        // that scroll under the header fail the containment test in the row's Render and are not
        // drawn.
        if (this.FreezeFirstRow && this.Rows.Count > 0)
        {
            row = Rows[0];
            adjYOffset += row.EffectiveHeight + 1;
            bodyRect.yMin += row.EffectiveHeight + 1;
        }
        for (int rowIndex = this.FreezeFirstRow ? 1 : 0; rowIndex < this.Rows.Count; rowIndex++)
        {
            row = Rows[rowIndex];
            // The Y offset is recorded even for rows that are skipped, so input hit-testing and
            // later passes see the offset that row was given.
            row.LastRowAdjustedY = adjYOffset;
            // Culling of rows lying wholly outside the area is turned off when
            // NeverHideOrFadeOutRows is set.
            if (!this.NeverHideOrFadeOutRows &&
                (row.LastRowAdjustedY + row.EffectiveHeight < drawRect.y || row.LastRowAdjustedY > drawRect.yMax))
            {
                adjYOffset += row.EffectiveHeight + 1;
                continue; //out of bounds
            }

            row.Render(R, rowIndex, bodyRect, DrawLayer, DrawColor);

            adjYOffset += row.EffectiveHeight + 1;
        }
        // The header is drawn last, one layer up, at the fixed top. Its black background extends 2
        // units above and below the row, so it covers body content that scrolls beneath it.
        if (this.FreezeFirstRow && this.Rows.Count > 0)
        {
            row = Rows[0];
            row.LastRowAdjustedY = drawRect.y;
            if (!this.SkipActualDrawing)
                R.Draw9PartSprite(this.BackgroundStyleHeader, Mathf.RoundToInt(drawRect.x), Mathf.RoundToInt(drawRect.y) - 2, Mathf.RoundToInt(drawRect.width), Mathf.RoundToInt(row.EffectiveHeight) + 4, true, DrawIn.ScreenUnits, DrawColor, DrawLayer + 1);
            row.Render(R, 0, drawRect, DrawLayer + 1, DrawColor);
        }
        #endregion

        // Clearing the flag here ends a fake render started by OnInput, even if drawing was
        // skipped before that point.
        this.SkipActualDrawing = false;
    }

    /// <summary>
    /// This method does no drawing here. It only re-arms the one fake input render for the next
    /// mouse event.
    /// </summary>
    override public void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        this.hasDoneInputFakeRenderSinceRealRender = false;
    }
}
#region MiniClasses
/// <summary>
/// Holds one column's sizing rules and its text and image alignment. Any change to minimum, maximum
/// or padding that alters the value flags the owning grid for remeasuring.
/// </summary>
public class ZenmevelGridColumnDefinition
{
    public readonly ZenmevelGrid Table;
    public readonly int ColumnIndex;

    public TextAlign Alignment = TextAlign.Center;

    private int minimumWidth = 0;
    public int MinimumWidth
    {
        get { return minimumWidth; }
        set
        {
            if (this.minimumWidth != value)
            {
                this.Table.NeedsSizeRecheck = true;
                this.minimumWidth = value;
            }
        }
    }
    private int maximumWidth = 0;
    public int MaximumWidth
    {
        get { return maximumWidth; }
        set
        {
            if (this.maximumWidth != value)
            {
                this.Table.NeedsSizeRecheck = true;
                this.maximumWidth = value;
            }
        }
    }

    /// <summary>
    /// Extra room given only to word wrapping: text wraps at MaximumWidth plus this value, while
    /// the cell's width is still capped at MaximumWidth.
    /// </summary>
    public int AddedWidthForTextWrapping = 0;

    private int paddingWidth = 0;
    public int PaddingWidth
    {
        get { return paddingWidth; }
        set
        {
            if (this.paddingWidth != value)
            {
                this.Table.NeedsSizeRecheck = true;
                this.paddingWidth = value;
            }
        }
    }
    public int EffectiveWidth { get { return this.effectiveWidth; } }
    private int effectiveWidth = 0;

    public ZenmevelGridColumnDefinition(int ColumnIndex, ZenmevelGrid Table)
    {
        this.Table = Table;
        this.ColumnIndex = ColumnIndex;
    }

    /// <summary>
    /// Takes the widest cell found at this column's index across all rows, raises it to the
    /// minimum, adds padding, then caps it at the maximum. For example, a widest cell of 50 with
    /// minimum 30, padding 6 and maximum 80 gives 56. A widest cell of 90 would give 96, capped to
    /// 80. It reads cell widths, so the cells must already have been remeasured.
    /// </summary>
    public void RecalculateSizes()
    {
        this.effectiveWidth = 0;
        ZenmevelGridCell cell;
        ZenmevelGridRow row;
        for (int rowIndex = 0; rowIndex < this.Table.Rows.Count; rowIndex++)
        {
            row = this.Table.Rows[rowIndex];
            // Rows with fewer cells than this column's index are left out of the measurement.
            if (row.Cells.Count > this.ColumnIndex)
            {
                cell = row.Cells[this.ColumnIndex];
                if (this.effectiveWidth < cell.EffectiveWidth)
                    this.effectiveWidth = cell.EffectiveWidth;
            }
        }
        if (this.effectiveWidth < this.minimumWidth)
            this.effectiveWidth = this.minimumWidth;
        this.effectiveWidth += this.paddingWidth;
        if (this.effectiveWidth > this.maximumWidth)
            this.effectiveWidth = this.maximumWidth;
    }
}
/// <summary>
/// A row holds its cells in column order. It takes the height of its tallest cell, limited by its
/// own minimum and maximum, and places and draws its cells across the columns.
/// </summary>
public class ZenmevelGridRow
{
    public readonly ZenmevelGrid Table;

    private int minimumHeight = 0;
    public int MinimumHeight
    {
        get { return minimumHeight; }
        set
        {
            if (this.minimumHeight != value)
            {
                this.Table.NeedsSizeRecheck = true;
                this.minimumHeight = value;
            }
        }
    }
    /// <summary>
    /// The default cap of 500 limits how tall any cell's content can make the row.
    /// </summary>
    private int maximumHeight = 500;
    public int MaximumHeight
    {
        get { return maximumHeight; }
        set
        {
            if (this.maximumHeight != value)
            {
                this.Table.NeedsSizeRecheck = true;
                this.maximumHeight = value;
            }
        }
    }

    private int effectiveHeight = 0;
    public int EffectiveHeight { get { return this.effectiveHeight; } }

    public readonly List<ZenmevelGridCell> Cells = new List<ZenmevelGridCell>();

    public Sprite9PartMeshDefinition BackgroundStyle = null;
    public Color BackgroundColor = ColorMath.White;
    /// <summary>
    /// Written by the grid during layout, and read for hit-testing rows and for placing cells and
    /// the row background.
    /// </summary>
    public float LastRowAdjustedY = 0f;

    public ZenmevelGridRow(ZenmevelGrid Table)
    {
        this.Table = Table;
    }


    public ZenmevelGridCell AddCell(string Text, BitmapFontType FontType, float FontSize)
    {
        this.Table.NeedsSizeRecheck = true;
        ZenmevelGridCell toReturn = new ZenmevelGridCell(this.Table, Text, FontType, FontSize);
        switch (FontType)
        {
            // Text in this font is drawn 3 units higher than the vertically centred position.
            case BitmapFontType.ZektonWhiteBoldForParagraphsTight:
                toReturn.TextOffsetY = -3;
                break;
        }
        Cells.Add(toReturn);
        return toReturn;
    }
    public ZenmevelGridCell AddCell(string Text, bool IsBold)
    {
        this.Table.NeedsSizeRecheck = true;
        ZenmevelGridCell toReturn = new ZenmevelGridCell(this.Table, Text, IsBold);
        Cells.Add(toReturn);
        return toReturn;
    }
    public ZenmevelGridCell AddCell(IGameImage Image)
    {
        this.Table.NeedsSizeRecheck = true;
        ZenmevelGridCell toReturn = new ZenmevelGridCell(this.Table, Image);
        Cells.Add(toReturn);
        return toReturn;
    }


    /// <summary>
    /// Each cell is remeasured first, and the row then keeps the largest cell height. For example,
    /// cells 20 and 35 high with the default limits give 35. The minimum is applied before the
    /// maximum, so when the two conflict the maximum wins.
    /// </summary>
    public void RecalculateSizes(int RowIndex)
    {
        this.effectiveHeight = 0;
        ZenmevelGridCell cell;
        for (int cellIndex = 0; cellIndex < this.Cells.Count; cellIndex++)
        {
            cell = this.Cells[cellIndex];
            cell.RecalculateSize(RowIndex, cellIndex);

            if (this.effectiveHeight < cell.EffectiveHeight)
                this.effectiveHeight = cell.EffectiveHeight;
        }
        if (this.effectiveHeight < this.minimumHeight)
            this.effectiveHeight = this.minimumHeight;
        if (this.effectiveHeight > this.maximumHeight)
            this.effectiveHeight = this.maximumHeight;


    }

    /// <summary>
    /// Only cells that exist for a column and were drawn in the last render are hit-tested against
    /// the rectangles recorded by Render.
    /// </summary>
    public void OnInput(int RowIndex, Vector3 MousePositionFromTopLeft, Rect TableBounds)
    {
        ZenmevelGridCell cell;
        for (int columnIndex = 0; columnIndex < this.Table.ColumnDefinitions.Count; columnIndex++)
        {
            if (columnIndex >= this.Cells.Count)
                continue;
            cell = this.Cells[columnIndex];
            if (!cell.LastDidRender)
                continue;

            // The grid-wide mouseover runs before the cell's own input, and it runs for each
            // matching cell.
            if (cell != null && cell.LastAdjustedRect.Contains(MousePositionFromTopLeft))
            {
                if (this.Table.OverallMouseoverDelegate != null)
                    this.Table.OverallMouseoverDelegate(RowIndex, columnIndex);

                cell.OnInput(RowIndex, columnIndex);
            }
        }
    }

    /// <summary>
    /// Walks the columns left to right, placing each cell one unit past the running offset, with
    /// the column's width and the row's height. The running offset advances by the column width
    /// plus the divider width.
    /// </summary>
    public void Render(UnityRenderer R, int RowIndex, Rect TableBounds, DrawLayer DrawLayer, Color DrawColor)
    {
        bool hasDrawnOwnBackground = false;

        float currentOffset = TableBounds.x;
        ZenmevelGridCell cell;

        for (int columnIndex = 0; columnIndex < this.Table.ColumnDefinitions.Count; columnIndex++)
        {
            ZenmevelGridColumnDefinition colDef = this.Table.ColumnDefinitions[columnIndex];
            if (columnIndex < this.Cells.Count)
            {
                cell = this.Cells[columnIndex];
                if (cell != null)
                {
                    cell.LastAdjustedRect.x = currentOffset + 1;
                    cell.LastAdjustedRect.y = LastRowAdjustedY;
                    cell.LastAdjustedRect.width = colDef.EffectiveWidth;
                    cell.LastAdjustedRect.height = this.EffectiveHeight;


                    // Unless NeverHideOrFadeOutRows is set, a cell is drawn only when its whole
                    // rectangle lies inside TableBounds. A cell that is partly cut off is marked
                    // as not rendered, so it also takes no input.
                    if (this.Table.NeverHideOrFadeOutRows ||
                        (cell.LastAdjustedRect.xMax <= TableBounds.xMax &&
                          cell.LastAdjustedRect.x >= TableBounds.x &&
                          cell.LastAdjustedRect.yMax <= TableBounds.yMax &&
                          cell.LastAdjustedRect.y >= TableBounds.y))
                    {
                        // The row background is drawn once, together with the first visible cell,
                        // across the whole grid width at the row's Y offset and height.
                        if (!hasDrawnOwnBackground)
                        {
                            hasDrawnOwnBackground = true;
                            if (this.BackgroundStyle != null && !this.Table.SkipActualDrawing)
                            {
                                R.Draw9PartSprite(this.BackgroundStyle, Mathf.RoundToInt(this.Table.lastAdjustedScreenBounds.x), Mathf.RoundToInt(LastRowAdjustedY), Mathf.RoundToInt(this.Table.lastAdjustedScreenBounds.width), Mathf.RoundToInt(this.EffectiveHeight), true, DrawIn.ScreenUnits, BackgroundColor * DrawColor, DrawLayer);
                            }
                        }
                        cell.LastDidRender = true;
                        cell.Render(R, RowIndex, columnIndex, DrawLayer, DrawColor);
                    }
                    else
                    {
                        cell.LastDidRender = false;
                    }
                }
            }


            currentOffset += colDef.EffectiveWidth + ZenmevelGrid.GRID_COLUMN_DIVIDER_WIDTH;

            // The loop ends once the offset reaches the right edge. Cells in later columns are
            // neither placed nor have their LastDidRender flag changed in that pass.
            if (currentOffset >= TableBounds.xMax)
                return;//we're out of bounds!
        }
    }

    /// <summary>
    /// Only cells already in the row are affected, so cells added later keep their own delegate.
    /// </summary>
    public void SetMouseoverDelegateForAllExistingCells(ZenmevelControlMouseoverDelegate Delegate)
    {
        for (int i = 0; i < this.Cells.Count; i++)
            this.Cells[i].MouseoverDelegate = Delegate;
    }
}
/// <summary>
/// A cell shows either wrapped text or a set of images laid out in rows. Its size comes from
/// RecalculateSize, and its last screen rectangle is used both for drawing and for hit-testing.
/// </summary>
public class ZenmevelGridCell
{
    public readonly ZenmevelGrid Table;

    public Rect LastAdjustedRect;
    public bool LastDidRender = false;
    public int TextOffsetY = 0;

    private string wrappedText = "";
    private string originalText = "";
    /// <summary>
    /// Setting new text resets wrappedText to the raw value and flags the grid. Wrapping is redone
    /// by RecalculateSize during the next size pass.
    /// </summary>
    public string Text
    {
        get { return originalText; }
        set
        {
            if (this.originalText != value)
            {
                this.Table.NeedsSizeRecheck = true;
                this.originalText = value;
                this.wrappedText = value;
            }
        }
    }


    private List<IGameImage> images = null;
    public IGameImage GetImage(int ImageIndex)
    {
        return this.images[ImageIndex];
    }
    public int GetImageCount()
    {
        if (this.images == null)
            return 0;
        return this.images.Count;
    }
    /// <summary>
    /// The image is asked to load before it is stored. The list is created on the first add.
    /// </summary>
    public void AddImage(IGameImage Image)
    {
        Image.CheckIfNeedsToLoad();
        if (this.images == null)
            this.images = new List<IGameImage>();
        this.images.Add(Image);
        this.Table.NeedsSizeRecheck = true;
    }
    public void ClearImages()
    {
        // With no list there is nothing to clear, and the grid is not flagged.
        if (this.images == null)
            return;
        this.images.Clear();
        this.Table.NeedsSizeRecheck = true;
    }

    /// <summary>
    /// These are the sizes reported until RecalculateSize first runs.
    /// </summary>
    private int effectiveWidth = 300;
    private int effectiveHeight = 50;

    public Color BackgroundColor = Color.blue;
    public Color ForegoundColor = Color.white;

    public bool CenterOnEntireRow = false;

    public ZenmevelButtonClickDelegate ClickDelegate = null;
    public ZenmevelControlMouseoverDelegate MouseoverDelegate = null;
    public bool ShouldDrawAsButton = false;

    public int EffectiveWidth { get { return this.effectiveWidth; } }
    public int EffectiveHeight { get { return this.effectiveHeight; } }

    private BitmapFontType fontType = BitmapFontType.ZektonWhiteBold;
    private float fontSize = 13f;

    /// <summary>
    /// Holds one layout rectangle per image, in the same order as the images, relative to the
    /// cell's top-left corner.
    /// </summary>
    private List<Rect> imageRectangles = null; //cached when we recalc the dimensions

    private int calculatedTextOffsetXForCenterOnEntireRow = 0;

    public ZenmevelGridCell(ZenmevelGrid Table, string Text, BitmapFontType FontType, float FontSize)
    {
        this.Table = Table;
        this.Text = Text;
        this.fontType = FontType;
        this.fontSize = FontSize;
        this.Table.NeedsSizeRecheck = true;
    }
    /// <summary>
    /// Bold and normal cells take their font and size from the grid's matching properties at
    /// creation time. Later changes are not picked up.
    /// </summary>
    public ZenmevelGridCell(ZenmevelGrid Table, string Text, bool IsBold)
    {
        this.Table = Table;
        this.Text = Text;
        if (IsBold)
            this.fontType = this.Table.FontBold;
        else
            this.fontType = this.Table.FontNormal;
        if (IsBold)
            this.fontSize = this.Table.FontBoldCharacterSize;
        else
            this.fontSize = this.Table.FontNormalCharacterSize;
        this.Table.NeedsSizeRecheck = true;
    }
    public ZenmevelGridCell(ZenmevelGrid Table, IGameImage Image)
    {
        this.Table = Table;
        if (Image != null)
            this.AddImage(Image);
        this.Table.NeedsSizeRecheck = true;
    }

    public BitmapFontType GetFont()
    {
        return this.fontType;
    }
    public float GetFontCharacterSize()
    {
        return this.fontSize;
    }

    /// <summary>
    /// Both sizes start at 4. Images take precedence over text: when the cell has any images, only
    /// the image layout sets its size. The result is then clamped to the column's minimum and
    /// maximum width and to the row's minimum and maximum height.
    /// </summary>
    public void RecalculateSize(int RowIndex, int ColumnIndex)
    {
        this.effectiveWidth = 4;
        this.effectiveHeight = 4;
        ZenmevelGridColumnDefinition colDef = this.Table.ColumnDefinitions[ColumnIndex];
        ZenmevelGridRow row = this.Table.Rows[RowIndex];

        if (this.images != null && this.images.Count > 0)
        {
            if (this.imageRectangles == null)
                this.imageRectangles = new List<Rect>();
            else
                this.imageRectangles.Clear();
            int xOffset = 0, largestHeightForLine = 0;

            IGameImage image;
            Rect imageRect = new Rect();
            for (int imageIndex = 0; imageIndex < this.images.Count; imageIndex++)
            {
                image = this.images[imageIndex];
                imageRect.width = image.SpriteWidth;
                imageRect.height = image.SpriteHeight;
                // An image starts a new line when it would pass the column's MaximumWidth, unless
                // it is the first image on its line. For example, with a maximum of 50 and images
                // 20 wide and 10, 15 and 10 high, the first two sit at x 0 and 21, and the third
                // moves to y 20. That gives a width of 42 and a height of 31.
                if (xOffset != 0 && xOffset + 1 + image.SpriteWidth > colDef.MaximumWidth)
                {
                    //new line
                    if (this.effectiveWidth < xOffset)
                        this.effectiveWidth = xOffset;
                    this.effectiveHeight += largestHeightForLine + 1;
                    xOffset = 0;
                    largestHeightForLine = 0;

                    imageRect.x = xOffset;
                    imageRect.y = this.effectiveHeight;

                    xOffset += image.SpriteWidth + 1;
                    largestHeightForLine = image.SpriteHeight;
                }
                else
                {
                    imageRect.x = xOffset;
                    imageRect.y = this.effectiveHeight;

                    xOffset += image.SpriteWidth + 1;
                    if (largestHeightForLine < image.SpriteHeight)
                        largestHeightForLine = image.SpriteHeight;
                }

                this.imageRectangles.Add(imageRect);
            }

            if (this.effectiveWidth < xOffset)
                this.effectiveWidth = xOffset;
            if (largestHeightForLine != 0)
                this.effectiveHeight += largestHeightForLine + 1;
        }
        else if (this.originalText != null)
        {
            this.wrappedText = this.originalText;
            // The text is wrapped in place to the column's MaximumWidth plus
            // AddedWidthForTextWrapping, and the measured width is then capped at MaximumWidth.
            ZenmevelSize textSize = ZenmevelGUIManager.Instance.MeasureAndWordWrapSpriteTextViaRenderer(ref wrappedText, this.GetFont(), this.GetFontCharacterSize(), colDef.MaximumWidth + colDef.AddedWidthForTextWrapping);
            this.effectiveWidth = textSize.Width;
            this.effectiveHeight = textSize.Height;
            if (this.effectiveWidth > colDef.MaximumWidth)
                this.effectiveWidth = colDef.MaximumWidth;
            // Clickable text cells get 8 extra units in each direction.
            if (this.ClickDelegate != null)
            {
                this.effectiveWidth += 8;
                this.effectiveHeight += 8;
            }

            if (this.CenterOnEntireRow)
            {
                //Word wrapping can change the text (for instance by dropping a space at the wrap point), so the centering
                //would differ from what was calculated. To avoid this, remeasure against the original text.
                this.wrappedText = this.originalText;
                textSize = ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer(wrappedText, this.GetFont(), this.GetFontCharacterSize());
                // The offset centres the unwrapped text across the grid's childBounds width. For
                // example, a width of 400 and text 100 wide give an offset of 150 from the cell's
                // left edge.
                this.calculatedTextOffsetXForCenterOnEntireRow = Mathf.RoundToInt((this.Table.childBounds.width - textSize.Width) / 2f);
            }
        }

        if (this.effectiveWidth < colDef.MinimumWidth)
            this.effectiveWidth = colDef.MinimumWidth;
        if (this.effectiveWidth > colDef.MaximumWidth)
            this.effectiveWidth = colDef.MaximumWidth;
        if (this.effectiveHeight < row.MinimumHeight)
            this.effectiveHeight = row.MinimumHeight;
        if (this.effectiveHeight > row.MaximumHeight)
            this.effectiveHeight = row.MaximumHeight;
    }

    private bool IsMouseDown = false;

    /// <summary>
    /// A mouse-down is consumed and fires a click once; IsMouseDown blocks repeats until a mouse-up
    /// arrives. The cell's own ClickDelegate is called with false and takes precedence over the
    /// grid-wide one. The mouseover delegate runs on every input call for this cell.
    /// </summary>
    public void OnInput(int RowIndex, int ColumnIndex)
    {
        if (this.ClickDelegate != null || this.Table.OverallClickDelegate != null)
        {
            if (ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown && !this.IsMouseDown)
            {
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
                this.IsMouseDown = true;
                if (this.ClickDelegate != null)
                    this.ClickDelegate(false);
                else if (this.Table.OverallClickDelegate != null)
                    this.Table.OverallClickDelegate(RowIndex, ColumnIndex);
            }
        }
        if (ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp)
        {
            if (this.IsMouseDown)
                this.IsMouseDown = false;
        }
        if (this.MouseoverDelegate != null)
            this.MouseoverDelegate();
    }

    /// <summary>
    /// Text takes precedence over images here. Images are drawn only when the wrapped text is null
    /// or empty.
    /// </summary>
    public void Render(UnityRenderer R, int RowIndex, int ColumnIndex, DrawLayer DrawLayer, Color DrawColor)
    {
        if (!String.IsNullOrEmpty(this.wrappedText))
        {
            BitmapFontType fontType = this.GetFont();
            float fontSize = this.GetFontCharacterSize();
            ZenmevelSize size = R.MeasureSpriteText(this.wrappedText, fontType, fontSize);
            int xOffSet = 0;
            int yOffSet = 0;
            TextAlign align = this.Table.ColumnDefinitions[ColumnIndex].Alignment;



            // Text is centred vertically in the cell. For example, a rectangle at y 200 that is 30
            // high, holding text 14 high, gives y 208. The alignment then chooses x: in a cell at
            // x 100 that is 80 wide, 40-wide text lands at 100 on the left, 120 in the centre and
            // 140 on the right.
            yOffSet = (int)Mathf.Round(this.LastAdjustedRect.y + (this.LastAdjustedRect.height - size.Height) / 2f);

            switch (align)
            {
                case TextAlign.Right:
                    xOffSet = (int)Mathf.Round(this.LastAdjustedRect.x + (this.LastAdjustedRect.width - size.Width));
                    break;
                case TextAlign.Left:
                    xOffSet = (int)Mathf.Round(this.LastAdjustedRect.x);
                    break;
                default: //center
                    xOffSet = (int)Mathf.Round(this.LastAdjustedRect.x + (this.LastAdjustedRect.width - size.Width) / 2f);
                    break;
            }

            #region Oversized text (overflow)
            // Text larger than the cell is pinned to the cell's top-left corner instead of
            // starting before it. For example, 100-wide centred text in an 80-wide cell would
            // start at 90, so it moves to 100.
            if (xOffSet < this.LastAdjustedRect.x)
                xOffSet = (int)Mathf.Round(this.LastAdjustedRect.x);
            if (yOffSet < this.LastAdjustedRect.y)
                yOffSet = (int)Mathf.Round(this.LastAdjustedRect.y);
            #endregion

            // Row-wide centring replaces the column alignment and the horizontal overflow clamp.
            if (this.CenterOnEntireRow)
                xOffSet = (int)Mathf.Round(this.LastAdjustedRect.x + this.calculatedTextOffsetXForCenterOnEntireRow);

            yOffSet += this.TextOffsetY;
            if (this.ShouldDrawAsButton)
            {
                if (!this.Table.SkipActualDrawing)
                    R.Draw9PartSprite(Game.defButton, Mathf.RoundToInt(this.LastAdjustedRect.x), Mathf.RoundToInt(this.LastAdjustedRect.y), Mathf.RoundToInt(this.LastAdjustedRect.width), Mathf.RoundToInt(this.LastAdjustedRect.height), true, DrawIn.ScreenUnits, DrawColor, DrawLayer);
            }
            if (!this.Table.SkipActualDrawing)
                R.DrawSpriteText(this.wrappedText, xOffSet, yOffSet, fontSize, this.ForegoundColor * DrawColor, fontType, DrawIn.ScreenUnits, DrawLayer);
        }
        else if (this.images != null && this.images.Count > 0)
        {
            // Drawing relies on RecalculateSize having stored one rectangle for each image.
            if (this.imageRectangles == null)
                this.imageRectangles = new List<Rect>();

            Rect source;
            IGameImage image;
            for (int imageIndex = 0; imageIndex < this.images.Count; imageIndex++)
            {
                image = this.images[imageIndex];
                // Images that are still loading are skipped for this frame.
                if (image.CheckIfNeedsToLoad())
                    continue;

                source = this.imageRectangles[imageIndex];

                // Right and centre alignment recompute each image's x from the cell's width,
                // replacing its laid-out x. Left alignment keeps the position from the line
                // layout.
                switch (this.Table.ColumnDefinitions[ColumnIndex].Alignment)
                {
                    case TextAlign.Right:
                        source.x = (int)Mathf.Round(this.LastAdjustedRect.width - image.SpriteWidth);
                        break;
                    case TextAlign.Center:
                        source.x = (int)Mathf.Round((this.LastAdjustedRect.width - image.SpriteWidth) / 2f);
                        break;
                }

                if (!this.Table.SkipActualDrawing)
                    R.DrawImage(image, Mathf.RoundToInt(this.LastAdjustedRect.x + source.x), Mathf.RoundToInt(this.LastAdjustedRect.y + source.y), DrawColor, ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer);
            }
        }
    }
}
#endregion
