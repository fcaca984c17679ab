// Replacement of ExcelLibrary.SpreadSheet.Worksheet: a named sheet holding its cells until
// Workbook.Save writes them through NPOI.
namespace ExcelLibrary.SpreadSheet
{
    public class Worksheet
    {
        public string Name;
        public CellCollection Cells = new CellCollection();

        public Worksheet( string Name )
        {
            this.Name = Name;
        }
    }
}
