// Replacement of ExcelLibrary.SpreadSheet.Workbook (the ExcelLibrary package, not served here):
// Save writes a real Excel 97-2003 .xls by handing on to NPOI's HSSFWorkbook.
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace ExcelLibrary.SpreadSheet
{
    public class Workbook
    {
        public List<Worksheet> Worksheets = new List<Worksheet>();

        /// <summary>
        /// Writes every worksheet, in order, to a new .xls file at FileName (an existing file is
        /// overwritten). Column widths are in 1/256 of a character, row heights in twips, as in BIFF.
        /// </summary>
        public void Save( string FileName )
        {
            HSSFWorkbook hssfWorkbook = new HSSFWorkbook();
            foreach ( Worksheet worksheet in Worksheets )
            {
                ISheet sheet = hssfWorkbook.CreateSheet( worksheet.Name );
                foreach ( KeyValuePair<ushort, ushort> width in worksheet.Cells.ColumnWidth.Widths )
                    sheet.SetColumnWidth( width.Key, width.Value );
                foreach ( KeyValuePair<int, Row> rowEntry in worksheet.Cells.Rows )
                {
                    IRow row = sheet.CreateRow( rowEntry.Key );
                    if ( rowEntry.Value.Height > 0 )
                        row.Height = (short)rowEntry.Value.Height;
                    foreach ( KeyValuePair<int, Cell> cellEntry in rowEntry.Value.Cells )
                        cellEntry.Value.WriteTo( row.CreateCell( cellEntry.Key ) );
                }
            }
            using ( FileStream stream = new FileStream( FileName, FileMode.Create, FileAccess.Write ) )
                hssfWorkbook.Write( stream );
        }
    }
}
