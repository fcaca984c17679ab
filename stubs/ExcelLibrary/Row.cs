// Replacement of ExcelLibrary.SpreadSheet.Row: one row of a worksheet. Height is in twips (1/20 pt);
// 0 leaves the default height.
using System.Collections.Generic;

namespace ExcelLibrary.SpreadSheet
{
    public class Row
    {
        public ushort Height;
        internal SortedDictionary<int, Cell> Cells = new SortedDictionary<int, Cell>();
    }
}
