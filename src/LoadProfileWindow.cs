/*
 * Lists the .profile files in the Save folder so the player can load, delete or create a profile.
 * There is also a button that opens the backup folder. Whenever no profile is loaded, the window
 * won't let the player leave. Cancel buzzes instead of closing, and cancelling the new-profile
 * prompt brings the prompt back. A refresh that finds no profiles at all opens the new-profile
 * flow by itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

//Windows for picking either a player profile, or a savegame to be loaded
public class LoadProfileWindow : AbstractZenmevelWindow {
    public static LoadProfileWindow Instance = new LoadProfileWindow();

    private ZenmevelButtonToggleSet<String> profileToggleSet = null;
    /// <summary>
    /// Static scratch list reused for listing, deleting and loading; each use clears it first.
    /// </summary>
    private static readonly List<String> tempProfileList = new List<String>();

    private LoadProfileWindow() {
        this.AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame() {
        //nothing to do
    }

    protected override void SubclassInit() {
        this.ToolbarText = Language.Current.GetValue( "WindowHeader_LoadProfile" );
        this.profileToggleSet = this.AddButtonToggleSet<String>( 550, 200, ZenmevelSize.Create( 540, 20 ), null, 
            delegate( String Item, Boolean IsDoubleClick, Boolean IsRightClick ) {
                // A left double click loads when at most one profile is selected; the window
                // closes only if the load succeeds.
                if ( ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Left && IsDoubleClick
                    && this.profileToggleSet.SelectedItemCount <= 1 ) {
                    this.profileToggleSet.AddSelectedItem( Item );
                    if ( this.HandleRequestToActuallyLoadProfile() )
                        this.ShouldBeDrawnNextGUIFrame = false;
                }
                else if ( this.profileToggleSet.SelectedItemCount > 1 ) {
                    this.profileToggleSet.ClearSelection();
                    this.profileToggleSet.AddSelectedItem( Item );
                }
            }, null );
        this.BeginRow();
        this.AddLabel( 10, 20, "" );
        this.AddButton( 300, 26, Language.Current.GetValue( "ViewProfileBackups" ), delegate( Boolean a ) {
            // The backup folder is created first, then opened through the shell, so the button
            // works even before any backups exist.
            if ( !Directory.Exists( Configuration.CurrentDirectory + "Save/Backup/" ) )
                Directory.CreateDirectory( Configuration.CurrentDirectory + "Save/Backup/" );
            Process.Start( new ProcessStartInfo( Configuration.CurrentDirectory + "Save/Backup/" ) { UseShellExecute = true } );
        } );
        this.EndRow();
        this.BeginRow();
        this.AddLabel( 10, 20, "" );
        this.AddButton( 100, 26, Language.Current.GetValue( "Cancel" ), delegate( Boolean a ) {
            if ( Game.Instance.CurrentLocalPlayerProfile == null) {
                //we don't currently have any profile at all as something to fall back on, so...
                //for now, we'll just not let them out
                Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                return;
            }
            this.ShouldBeDrawnNextGUIFrame = false;
            MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );
        this.AddLabel( 10, 20, "" );
        this.AddButton( 130, 26, Language.Current.GetValue( "Delete" ), delegate( Boolean a ) {
            tempProfileList.Clear();
            tempProfileList.AddRange( this.profileToggleSet.GetSelectedItems() );
            // Deleting needs exactly one selected profile; the confirmed file is
            // Save/<name>.profile, and the list is rebuilt afterward.
            if ( tempProfileList.Count != 1) {
                Game.Instance.ShowModelessPopup( Language.Current.GetValue( "NoProfile" ), Language.Current.GetValue( "DeleteNoProfileSelected" ) );
            }
            else {
                String fileToDelete = tempProfileList[0];
                ConfirmPopup.Instance.Show( "", "DeleteProfile '" + fileToDelete + "'?", delegate( Boolean b ) {
                    File.Delete( Configuration.CurrentDirectory + "Save/" + fileToDelete + ".profile" );
                    this.SubclassPreShow();
                }, null );
            }
        } );
        this.AddLabel( 10, 20, "" );
        this.AddButton( 140, 26, Language.Current.GetValue( "AddNew" ), delegate( Boolean a ) {
            this.HandleAddNewProfile();
        } );
        this.AddLabel( 10, 20, "" );
        this.AddButton( 140, 26, Language.Current.GetValue( "Load" ), delegate( Boolean a ) {
            if ( this.HandleRequestToActuallyLoadProfile() )
                this.ShouldBeDrawnNextGUIFrame = false;
        } );
        this.EndRow();
        SetFromControls();
    }
    public void HandleAddNewProfile() {
        // Returns early while the name prompt is already showing, so repeated clicks don't stack
        // prompts.
        if ( TextboxInputPopupDark.Instance.ShouldBeDrawnNextGUIFrame )
            return;
        this.ShouldBeDrawnNextGUIFrame = false;
        // The prompt offers "Hydral" as its starting text. Returning false from the check below
        // rejects the name, and returning true accepts it.
        TextboxInputPopupDark.Instance.Show( Language.Current.GetValue( "NameProfile_Header" ), "Hydral", delegate( String Value ) {
            // Checks run in order: blank, an existing .profile of the same name,
            // Configuration.ValidateFilename (rejected with no popup here), then length.
            if ( Value == null || Value == "" ) {
                Game.Instance.ShowPopup( "", Language.Current.GetValue( "InvalidProfile_Blank" ) );
                return false;
            }
            if ( File.Exists( Configuration.CurrentDirectory + "Save/" + Value + ".profile" ) ) {
                Game.Instance.ShowPopup( "", Language.Current.GetValue( "InvalidProfile_Duplicate" ) );
                return false;
            }
            if ( !Configuration.ValidateFilename( Value ) )
                return false;
            // Names longer than 20 characters fail; a 25-character name fills the "ProfileTooLong"
            // text with 25 and 20.
            if ( Value.Length > 20 ) {
                Game.Instance.ShowPopup("",
                        String.Format( Language.Current.GetValue( "ProfileTooLong" ), Value.Length, 20 ));
                return false;
            }
            // An accepted name creates and saves the profile at once and records it as the last
            // selected profile in the saved settings.
            Game.Instance.CurrentLocalPlayerProfile = PlayerProfile.CreateBrandNew( Value );
            Game.Instance.CurrentLocalPlayerProfile.SaveToDisk();
            Game.Instance.GameSettings.LastProfileNameSelected = Value;
            Game.Instance.GameSettings.SaveToDisk();
            return true;
        }, delegate( Boolean a ) {
            //we don't currently have any profile at all as something to fall back on, so...
            //for now, we'll just not let them out
            if ( Game.Instance.CurrentLocalPlayerProfile == null ) {
                Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                TextboxInputPopupDark.Instance.ShouldBeDrawnNextGUIFrame = true;
            }
            else
                this.ShouldBeDrawnNextGUIFrame = true;
        } );
    }
    protected override void SubclassPreShow() {
        try {
            String savePath = Configuration.CurrentDirectory + "Save/";
            if ( !Directory.Exists( savePath ) )
                Directory.CreateDirectory( savePath );
            String[] saves = Directory.GetFiles( savePath, "*.profile", SearchOption.TopDirectoryOnly );
            tempProfileList.Clear();
            foreach ( String file in saves ) {
                tempProfileList.Add( Path.GetFileNameWithoutExtension( file ) );
            }
            this.profileToggleSet.SetItems( tempProfileList );
            // With no profiles found, the new-profile prompt opens, and it hides this window.
            if ( tempProfileList.Count == 0 )
                this.HandleAddNewProfile();
        }
        catch ( Exception ) { }
    }
    protected override Boolean SubclassPreRender() {
        this.CenterWindow();
        return true;
    }
    private Boolean HandleRequestToActuallyLoadProfile() {
        tempProfileList.Clear();
        tempProfileList.AddRange( this.profileToggleSet.GetSelectedItems() );
        // Returns true only when exactly one profile is selected, RunStatus is GameStart and
        // LoadFromDisk returns a profile. One selection outside GameStart returns false with no
        // popup.
        if ( tempProfileList.Count == 1 ) {
            if ( Game.Instance.RunStatus == RunStatus.GameStart ) {
                // The window is hidden and the name saved to settings before loading, so a failed
                // load still leaves the window hidden and the name recorded.
                this.ShouldBeDrawnNextGUIFrame = false;
                Game.Instance.GameSettings.LastProfileNameSelected = tempProfileList[0];
                Game.Instance.GameSettings.SaveToDisk();
                Game.Instance.CurrentLocalPlayerProfile = PlayerProfile.LoadFromDisk( tempProfileList[0] );
                return Game.Instance.CurrentLocalPlayerProfile != null;
            }
        }
        else
            Game.Instance.ShowModelessPopup( Language.Current.GetValue( "NoProfile" ), Language.Current.GetValue( "SelectProfile" ) );
        return false;
    }
}
