/*
 * Popup with one text field, which the settings call AudioCheck. Save strips all whitespace from
 * the text, stores it in the settings and passes it to Game.Instance.CheckAudio, then writes the
 * settings to disk and closes. SubclassPreShow runs the same check on the stored value, puts the
 * value into the box and renames the cancel button to the "ContinueTrial" text.
 */
using System;
using UnityEngine;

//A popup for player input of LicenseKeyMain
public class LicenseKeysWindow : AbstractZenmevelWindow {

    public static LicenseKeysWindow Instance = new LicenseKeysWindow();

    private ZenmevelTextbox LicenseKeyTextbox = null;
    private ZenmevelButton CancelButton = null;

    /// <summary>
    /// No code in this class reads or writes this flag.
    /// </summary>
    public Boolean IsUpdateDisabled = false;

    private LicenseKeysWindow() {
        this.AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame() {
        //nothing to do
    }
    protected override void SubclassInit() {
        this.ToolbarText = Language.Current.GetValue( "LicenseKeysHeader" );
        this.BeginRow();
        this.AddLabel( 260, 26, Language.Current.GetValue( "LicenseKeyMain" ) );
        this.LicenseKeyTextbox = this.AddTextbox( 300, 26, "" );
        this.EndRow();
        this.AddLabel( 20, 26, "" );
        this.BeginRow();
        this.AddLabel( 150, 26, "" );
        this.CancelButton = this.AddButton( 150, 26, Language.Current.GetValue( "Cancel" ), delegate( Boolean a ) {
                // Cancel only hides the popup; the stored value and settings are not touched.
                this.ShouldBeDrawnNextGUIFrame = false;
        } );
        ZenmevelButton save = this.AddButton( 150, 26, Language.Current.GetValue( "Save" ), delegate( Boolean a ) {
            String successKeys = "";
            String errorKeys = "";

            // Spaces, tabs and line breaks are removed anywhere in the text, so a value pasted
            // across lines or in spaced groups becomes one unbroken string.
            String audio = this.LicenseKeyTextbox.GetText().Replace( " ", "" ).Replace( "\t", "" ).Replace( "\n", "" ).Replace( "\r", "" );
            Game.Instance.GameSettings.AudioCheck = audio;
            Game.Instance.CheckAudio( audio );

            if ( errorKeys != "" || successKeys != "" ) {
                String popupContent = "";
                if ( successKeys != "" ) {
                    popupContent = popupContent
                        + Language.Current.GetValue( "LicenseKey_Succesful_Header" )
                        + "\n\n"
                        + successKeys
                        + "\n\n"
                        + Language.Current.GetValue( "LicenseKey_Succesful_Suffix" );
                }
                if ( errorKeys != "" ) {
                    if ( popupContent != "" )
                        popupContent += "\n\n\n\n";
                    popupContent = popupContent
                        + Language.Current.GetValue( "InvalidKeyT" ) + " " + Language.Current.GetValue( "InvalidKeyMidfix" )
                        + "\n\n"
                        + errorKeys
                        + "\n\n"
                        + Language.Current.GetValue( "InvalidKey1" )
                        + "\n"
                        + Language.Current.GetValue( "InvalidKey2" );
                }
                if ( popupContent != "" )
                    Popup.Instance.Show( "", popupContent, false, OptOutType.None );
            }
            // Settings are written to disk on every Save, after the new value is stored above.
            Game.Instance.GameSettings.SaveToDisk();

            if ( errorKeys == "" ) {
                this.ShouldBeDrawnNextGUIFrame = false;
            }
        } );
        this.EndRow();

        this.SetFromControls();
        // After SetFromControls sizes the window, Save is pushed to the right edge and Cancel
        // placed 10 pixels to its left, overriding the row's left-to-right layout.
        save.childBounds.x = this.Bounds.width - save.childBounds.width;
        this.CancelButton.childBounds.x = save.childBounds.x - 10f - this.CancelButton.childBounds.width;
    }
    protected override void SubclassPreShow() {
        // The stored value is checked again each time the popup opens, before it is copied into
        // the textbox.
        Game.Instance.CheckAudio( Game.Instance.GameSettings.AudioCheck );

        this.LicenseKeyTextbox.SetText( Game.Instance.GameSettings.AudioCheck );
        this.LicenseKeyTextbox.IsEnabled = true;
        
        this.CancelButton.SetText( Language.Current.GetValue( "ContinueTrial" ) );
    }
    protected override Boolean SubclassPreRender() {
        this.CenterWindow();
        return base.SubclassPreRender();
    }
}
