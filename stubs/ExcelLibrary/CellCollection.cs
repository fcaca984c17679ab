// Replacement of ExcelLibrary.SpreadSheet.CellCollection: the cells of a worksheet by row and column,
// with the column widths and the rows (for their heights).
using System.Collections.Generic;

namespace ExcelLibrary.SpreadSheet
{
    public class CellCollection
    {
        /// <summary>
        /// Rows that hold at least one cell, by row index; a row comes into being when a cell is set in it.
        /// </summary>
        public SortedDictionary<int, Row> Rows = new SortedDictionary<int, Row>();
        public ColumnWidth ColumnWidth = new ColumnWidth();

        public Cell this[int row, int column]
        {
            get
            {
                Row existingRow;
                Cell cell;
                if ( Rows.TryGetValue( row, out existingRow ) && existingRow.Cells.TryGetValue( column, out cell ) )
                    return cell;
                return null;
            }
            set
            {
                Row existingRow;
                if ( !Rows.TryGetValue( row, out existingRow ) )
                {
                    existingRow = new Row();
                    Rows[row] = existingRow;
                }
                existingRow.Cells[column] = value;
            }
        }
    }
}
