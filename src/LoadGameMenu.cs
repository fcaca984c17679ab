/*
 * Lists the .save files in the Save folder and loads the one the player picks. The list is sorted
 * newest first when the date setting is on; otherwise it keeps the order Directory.GetFiles
 * returns. SubclassPreShow rebuilds the list, and Delete and the sort toggle call it again to
 * refresh. A double click or the Load button sends the single selected save to MainMenu.LoadGame
 * after recording it as LastSavegame.
 */
using System;
using System.IO;
using System.Collections.Generic;

//Windows for picking either a player profile, or a savegame to be loaded
public class LoadGameMenu : AbstractZenmevelWindow {
    public static LoadGameMenu Instance = new LoadGameMenu();

    private ZenmevelButtonFileDataSet saveGameToggleSet = null;
    /// <summary>
    /// Static scratch list shared by refresh, delete and load; each use clears it first.
    /// </summary>
    private static readonly List<ZenmevelButtonFileDataSet.FileData> tempFileDataList = new List<ZenmevelButtonFileDataSet.FileData>();

    private LoadGameMenu() {
        this.AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame() {
        //nothing to do
    }

    protected override void SubclassInit() {
        this.ToolbarText = Language.Current.GetValue( "WindowHeader_LoadGame" );
        this.saveGameToggleSet = this.AddButtonFileDataSet( 550, 500, ZenmevelSize.Create( 540, 20 ), null, 
            delegate( ZenmevelButtonFileDataSet.FileData Item, Boolean IsDoubleClick, Boolean IsRightClick ) {
                // Only a left double click with at most one item selected loads straight away.
                if ( ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Left && IsDoubleClick
                    && this.saveGameToggleSet.SelectedItemCount <= 1 ) {
                    this.saveGameToggleSet.AddSelectedItem( Item );
                    this.HandleRequestToActuallyLoadGame();
                }
                else if ( this.saveGameToggleSet.SelectedItemCount > 1 ) {
                    this.saveGameToggleSet.ClearSelection();
                    this.saveGameToggleSet.AddSelectedItem( Item );
                }
            } );
        this.BeginRow();
        // The spacer's width is the list width minus the widths of the buttons and gaps after it,
        // plus a margin, which pushes the buttons toward the right.
        AddLabel( (Int32)this.saveGameToggleSet.childBounds.width - 20 - 100 - 20 - 100 - 20 - 140 - 20 - 20 - 140, 20, "" );
        this.AddLabel( 20, 20, "" );
        this.AddButton( 100, 26, Language.Current.GetValue( "Cancel" ), delegate( Boolean a ) {
            this.ShouldBeDrawnNextGUIFrame = false;
            MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );
        this.AddLabel( 20, 20, "" );
        this.AddButton( 100, 26, Language.Current.GetValue( "Delete" ), delegate( Boolean a ) {
            tempFileDataList.Clear();
            tempFileDataList.AddRange( this.saveGameToggleSet.GetSelectedItems() );
            // Deleting needs exactly one selected save; zero or several show the same "NoSave"
            // popup.
            if ( tempFileDataList.Count != 1 ) {
                Game.Instance.ShowModelessPopup( Language.Current.GetValue( "NoSave" ), Language.Current.GetValue( "DeleteNoSaveSelected" ) );
            }
            else {
                String fileToDelete = tempFileDataList[0].Filename;
                ConfirmPopup.Instance.Show( "", "DeleteSave '" + fileToDelete + "'?", delegate( Boolean b ) {
                    // The file name is the stored name plus ".save" in the Save folder; the list
                    // is then rebuilt so the deleted entry disappears.
                    File.Delete( Configuration.CurrentDirectory + "Save/" + fileToDelete + ".save" );
                    this.SubclassPreShow();
                }, null );
            }
        } );
        this.AddLabel( 20, 20, "" );
        this.AddButton( 140, 26, Language.Current.GetValue( "SortByDate" ), delegate( Boolean a ) {
            // Flips the sort setting and rebuilds the list at once; the setting is not saved to
            // disk here.
            Game.Instance.GameSettings.LastShowSaveLoadByDate = !Game.Instance.GameSettings.LastShowSaveLoadByDate;
            this.SubclassPreShow();
        } );
        this.AddLabel( 20, 20, "" );
        this.AddButton( 140, 26, Language.Current.GetValue( "Load" ), delegate( Boolean a ) {
            this.HandleRequestToActuallyLoadGame();
        } );
        this.EndRow();
        SetFromControls();
    }
    protected override void SubclassPreShow() {
        try {
            String savePath = Configuration.CurrentDirectory + "Save/";
            // The Save folder is created if missing, so a first run shows an empty list instead of
            // failing.
            if ( !Directory.Exists( savePath ) )
                Directory.CreateDirectory( savePath );
            String[] saves = Directory.GetFiles( savePath, "*.save", SearchOption.TopDirectoryOnly );
            tempFileDataList.Clear();
            foreach ( String file in saves ) {
                tempFileDataList.Add( new ZenmevelButtonFileDataSet.FileData( Path.GetFileNameWithoutExtension( file ), File.GetLastWriteTime( file ) ) );
            }
            if ( Game.Instance.GameSettings.LastShowSaveLoadByDate ) {
                tempFileDataList.Sort( delegate( ZenmevelButtonFileDataSet.FileData s1, ZenmevelButtonFileDataSet.FileData s2 ) {
                    // s2 is compared to s1 so that newer write times come first; saves with equal
                    // times fall back to ascending file name.
                    int result = s2.LastUpdated.CompareTo( s1.LastUpdated );
                    if ( result != 0 )
                        return result;
                    else
                        return s1.Filename.CompareTo( s2.Filename );
                } );
            }
            this.saveGameToggleSet.SetItems( tempFileDataList );
        }
        catch ( Exception ) { }
    }
    protected override Boolean SubclassPreRender() {
        this.CenterWindow();
        return true;
    }
    private void HandleRequestToActuallyLoadGame() {
        tempFileDataList.Clear();
        tempFileDataList.AddRange( this.saveGameToggleSet.GetSelectedItems() );
        // Loading also requires exactly one selection; otherwise the window stays open and a popup
        // asks for one.
        if ( tempFileDataList.Count == 1 ) {
            this.ShouldBeDrawnNextGUIFrame = false;
            // The chosen save is recorded and the settings written to disk before the game is
            // loaded.
            Game.Instance.GameSettings.LastSavegame = tempFileDataList[0].Filename;
            Game.Instance.GameSettings.SaveToDisk();
            MainMenu.Instance.LoadGame( tempFileDataList[0].Filename );
        }
        else
            Game.Instance.ShowModelessPopup( Language.Current.GetValue( "NoSave" ), Language.Current.GetValue( "SelectSave" ) );
    }
}
