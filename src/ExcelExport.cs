/*
 * Writes a table of text cells to a spreadsheet file with ExcelLibrary. Callers build an
 * ExcelDataTable through AddRow and AddCell. ExportExcel then copies each cell's text into one
 * worksheet named after the table, sizes the columns from the first row and saves over any
 * existing file.
 */
using System.Collections.Generic;
using ExcelLibrary.SpreadSheet;

public class ExcelExport
{
    public static void ExportExcel( string FileName, ExcelDataTable Table, ushort WidthOfFirstColumn, ushort WidthOfAllOtherColumns, ushort HeightOfFirstRow )
    {
        // An empty table returns before anything is deleted, so an existing file at that path is
        // left as it was.
        if ( Table.Rows.Count == 0 ) return;
        if ( System.IO.File.Exists( FileName ) )
            System.IO.File.Delete( FileName );

        Workbook workbook = new Workbook();
        Worksheet worksheet = new Worksheet( Table.TableName );

        ushort currentRowIndex = 0;
        ushort currentColumnIndex = 0;

        foreach ( ExcelDataRow row in Table.Rows )
        {
            currentColumnIndex = 0;
            foreach ( ExcelDataCell dataCell in row.Cells )
            {
                worksheet.Cells[currentRowIndex, currentColumnIndex] = new Cell( dataCell.Text );
                // Widths are set only while writing row 0, so a later row with more cells than the
                // first leaves its extra columns at the default width.
                if ( currentRowIndex == 0 )
                {
                    if ( currentColumnIndex == 0 )
                        worksheet.Cells.ColumnWidth[currentColumnIndex] = WidthOfFirstColumn;
                    else
                        worksheet.Cells.ColumnWidth[currentColumnIndex] = WidthOfAllOtherColumns;
                }

                currentColumnIndex++;
            }
            // Only the first row gets a custom height. For example, a header row of 3 cells sets
            // the widths of columns 0, 1 and 2 and this height for row 0.
            if ( currentRowIndex == 0 )
                worksheet.Cells.Rows[0].Height = HeightOfFirstRow;

            currentRowIndex++;
        }

        workbook.Worksheets.Add( worksheet );

        workbook.Save( FileName );
    }
}

public class ExcelDataTable
{
    public string TableName;
    public List<ExcelDataRow> Rows = new List<ExcelDataRow>();

    public ExcelDataRow AddRow()
    {
        ExcelDataRow row = new ExcelDataRow();

        this.Rows.Add( row );

        return row;
    }
}

public class ExcelDataRow
{
    public List<ExcelDataCell> Cells = new List<ExcelDataCell>();

    public ExcelDataCell AddCell(string Text, string Style)
    {
        ExcelDataCell ExcelDataCell = new ExcelDataCell( Text, Style);
        this.Cells.Add( ExcelDataCell );

        return ExcelDataCell;
    }
}

public class ExcelDataCell
{
    public string Text;
    public string Style;

    public ExcelDataCell(string Text, string Style)
    {
        this.Text = Text;
        this.Style = Style;
    }
}
