using System;

/// <summary>
/// Toggle set of save files: each item shows its file name and when the file was last written.
/// </summary>
public class ZenmevelButtonFileDataSet : ZenmevelButtonToggleSet<ZenmevelButtonFileDataSet.FileData>
{
    /// <summary>
    /// One file of the list: its name without folder or extension, and its last write time.
    /// </summary>
    public class FileData
    {
        public readonly string Filename;
        public readonly DateTime LastUpdated;

        public FileData( string Filename, DateTime LastUpdated )
        {
            this.Filename = Filename;
            this.LastUpdated = LastUpdated;
        }
    }

    public ZenmevelButtonFileDataSet()
    {
        this.SetItemToGUIContentDelegate( GetContentForFileData );
    }

    /// <summary>
    /// The name on the left, the write time as secondary text.
    /// </summary>
    private static ZenmevelGUIContent GetContentForFileData( FileData Item )
    {
        ZenmevelGUIContent content = ZenmevelGUIContent.GetNextFree( Item.Filename );
        content.TextOffset.X = 10;
        content.SecondaryText = Item.LastUpdated.ToString( "yyyy-MM-dd HH:mm" );
        content.SecondaryTextOffset.X = 400;
        return content;
    }
}
