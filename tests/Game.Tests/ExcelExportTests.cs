using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

public class ExcelExportTests
{
    [Fact]
    public void ExportWritesAnXlsWithTheTablesCellsWidthsAndHeaderHeight()
    {
        GameSession.StartToMainMenu();
        string file = Path.Combine( Configuration.CurrentDirectory, "ExportTest.xls" );
        // An earlier file of the same name is replaced, not appended to.
        File.WriteAllText( file, "not a workbook" );
        ExcelDataTable table = new ExcelDataTable { TableName = "Planets" };
        ExcelDataRow header = table.AddRow();
        header.AddCell( "Planet", "" );
        header.AddCell( "Population", "" );
        header.AddCell( "Race", "" );
        ExcelDataRow row = table.AddRow();
        // A non-ASCII letter, so the text is shown to survive the round trip through the workbook.
        row.AddCell( "Ürth", "" );
        row.AddCell( "1200", "" );

        ExcelExport.ExportExcel( file, table, 5000, 3000, 600 );

        using ( FileStream stream = File.OpenRead( file ) )
        {
            IWorkbook workbook = new HSSFWorkbook( stream );
            Assert.Equal( 1, workbook.NumberOfSheets );
            ISheet sheet = workbook.GetSheet( "Planets" );
            Assert.Equal( new[] { "Planet", "Population", "Race" }, sheet.GetRow( 0 ).Cells.Select( c => c.StringCellValue ) );
            Assert.Equal( new[] { "Ürth", "1200" }, sheet.GetRow( 1 ).Cells.Select( c => c.StringCellValue ) );
            // LastRowNum counts from zero, so 1 means exactly the two rows added.
            Assert.Equal( 1, sheet.LastRowNum );
            // The fourth argument sets every column after the first, so the third column gets 3000
            // even though no data row fills it.
            Assert.Equal( new[] { 5000.0, 3000.0, 3000.0 }, new[] { 0, 1, 2 }.Select( sheet.GetColumnWidth ) );
            Assert.Equal( 600, sheet.GetRow( 0 ).Height );
        }
    }

    [Fact]
    public void EmptyTableLeavesAnEarlierFileAlone()
    {
        GameSession.StartToMainMenu();
        string file = Path.Combine( Configuration.CurrentDirectory, "ExportEmptyTest.xls" );
        File.WriteAllText( file, "earlier" );

        ExcelExport.ExportExcel( file, new ExcelDataTable { TableName = "Empty" }, 5000, 3000, 600 );

        Assert.Equal( "earlier", File.ReadAllText( file ) );
    }
}
