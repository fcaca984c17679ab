// Replacement of ExcelLibrary.SpreadSheet.ColumnWidth: the widths of a worksheet's columns, in 1/256
// of a character width; a column never set keeps the default width.
using System.Collections.Generic;

namespace ExcelLibrary.SpreadSheet
{
    public class ColumnWidth
    {
        internal SortedDictionary<ushort, ushort> Widths = new SortedDictionary<ushort, ushort>();

        public ushort this[ushort column]
        {
            get
            {
                ushort width;
                return Widths.TryGetValue( column, out width ) ? width : (ushort)0;
            }
            set
            {
                Widths[column] = value;
            }
        }
    }
}
