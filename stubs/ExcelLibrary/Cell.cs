// Replacement of ExcelLibrary.SpreadSheet.Cell: one value of a worksheet, written as its text (the
// callers put text only).
using NPOI.SS.UserModel;

namespace ExcelLibrary.SpreadSheet
{
    public class Cell
    {
        internal object Value;

        public Cell( object value )
        {
            Value = value;
        }

        internal void WriteTo( ICell cell )
        {
            if ( Value != null )
                cell.SetCellValue( Value.ToString() );
        }
    }
}
