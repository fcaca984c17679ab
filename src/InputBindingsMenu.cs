/*
 * Shows the input bindings in four tabs, fifteen per page, and lets the player load a saved
 * binding set. SubclassInit builds the tab buttons, a fixed pool of rows, the paging controls and
 * the load controls once. SubclassPreShow normally resets to the first tab and rescans the saved
 * sets. After a row's edit button sets SkipReinitializationOnNextPreShow, it only redraws the
 * rows. A tab switch picks the matching list in the game settings, counts its pages and fills the
 * rows. The paging buttons only move the page index and refill. InputBindingLineItemControlSet is
 * one such row.
 */
using System;
using System.IO;
using System.Collections.Generic;

//A window to be shown either on its own, or incidentally from the Settings window
public class InputBindingsMenu : AbstractZenmevelWindow {

    /// <summary>
    /// Single shared window; the private constructor means every caller, including the row edit
    /// buttons, goes through this instance.
    /// </summary>
    public static InputBindingsMenu Instance = new InputBindingsMenu();

    private const InputBindingsWindowTab DefaultTab = InputBindingsWindowTab.InGameBasics;

    /// <summary>
    /// If true, then closing us does not bring the SettingsMenu back,
    /// because this window was opened from the MainMenu instead of the SettingsMenu.
    /// </summary>
    public bool WasNotOpenedFromSettingsThisTime = false;
    /// <summary>
    /// One-shot flag set by a row's edit button; the next SubclassPreShow clears it and keeps the
    /// current tab and page instead of resetting to the first tab.
    /// </summary>
    public bool SkipReinitializationOnNextPreShow = false;

    private enum InputBindingsWindowTab {
        InGameBasics,
        InGameSolarMap,
        InGameCombat,
        UtilityAnytime,
        /// <summary>
        /// Used as the tab count: it sizes tabButtons and bounds the tab-button loop in
        /// SubclassInit.
        /// </summary>
        Length //should always stay last
    }

    private InputBindingsWindowTab currentTab = InputBindingsWindowTab.InGameBasics;
    /// <summary>
    /// Indexed by the tab enum cast to int, one button per tab.
    /// </summary>
    private readonly ZenmevelButton[] tabButtons = new ZenmevelButton[(int)InputBindingsWindowTab.Length];
    /// <summary>
    /// SubclassInit registers all four tabs here, so the lookup in ShowElementsForTab always finds
    /// a list; the binding rows are not in these lists, so hiding tab elements leaves them alone.
    /// </summary>
    private Dictionary<InputBindingsWindowTab, List<AbstractZenmevelControl>> tabSpecificControls = new Dictionary<InputBindingsWindowTab, List<AbstractZenmevelControl>>();
    private InputBindingsWindowTab tabCurrentlyAddingControlsTo = InputBindingsWindowTab.InGameBasics;

    private const int MAX_BINDINGS_PER_PAGE = 15;

    /// <summary>
    /// Fixed pool of MAX_BINDINGS_PER_PAGE rows created once; paging refills or hides them rather
    /// than creating controls.
    /// </summary>
    private readonly List<InputBindingLineItemControlSet> visibleInputBindingControlSets = new List<InputBindingLineItemControlSet>();
    private ZenmevelSingleSelectDropdown<String> savedInputBindingSetSelect = null;

    private int currentPageOfInputBindings = 0;
    private ZenmevelButton previousBindingPageButton = null;
    private ZenmevelButton nextBindingPageButton = null;
    private ZenmevelLabel pagingDescriptionLabel = null;
    /// <summary>
    /// Holds the same List object stored in the settings' BindingsByVisibleContext for the current
    /// tab, not a separate list.
    /// </summary>
    private List<InputBindings.InputKeyBinding> keyBindsCurrentlyBeingWorkedWith = null;
    /// <summary>
    /// Ceiling of the list count over MAX_BINDINGS_PER_PAGE; zero when the list is empty.
    /// </summary>
    private Int32 numberOfPagesInCurrentKeyBindList = 0;

    private InputBindingsMenu() {
        this.AllowsDragging = false;
        this.SuppressesGameHUD = true;
    }

    protected override void SubclassReinitializeForNewGame() {
        //nothing to do
    }

    private void SwitchToTab( InputBindingsWindowTab NewTab, Boolean IsForPreShow ) {
        // Clicking the active tab does nothing, but SubclassPreShow passes true to force a full
        // refresh even when the first tab is already current.
        if ( this.currentTab == NewTab && !IsForPreShow )
            return;
        // The old button is restored to its default colour and style before currentTab moves, so
        // only one tab is highlighted at a time.
        this.tabButtons[(int)this.currentTab].RevertTextColorToDefault();
        this.tabButtons[(int)this.currentTab].UnselectedStyle = Game.defMenuTab;
        this.currentTab = NewTab;
        this.tabButtons[(int)this.currentTab].TextColor = ColorMath.Yellow;
        this.tabButtons[(int)this.currentTab].UnselectedStyle = Game.defMenuTabHighlighted;
        this.HideAllTabSpecificElements();
        // Closes any open dropdown or textbox so it doesn't stay over the newly shown tab.
        ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
        this.ShowElementsForTab( this.currentTab );
        // Resets to page 0 of the new tab's binding list.
        this.UpdatePagingAfterTabChange( NewTab );
    }
    private void StartAddingControlsToTab( InputBindingsWindowTab Tab ) {
        this.tabCurrentlyAddingControlsTo = Tab;
        // Adds the tab's list only once, so calling this again for the same tab keeps the controls
        // already collected.
        if ( !this.tabSpecificControls.ContainsKey( this.tabCurrentlyAddingControlsTo ) )
            this.tabSpecificControls.Add( this.tabCurrentlyAddingControlsTo, new List<AbstractZenmevelControl>() );
        this.StartNewAlternateContentForUnionedArea();
    }
    private void AddControlToCurrentTab( AbstractZenmevelControl Control ) {
        this.tabSpecificControls[this.tabCurrentlyAddingControlsTo].Add( Control );
    }
    private void HideAllTabSpecificElements() {
        foreach ( KeyValuePair<InputBindingsWindowTab, List<AbstractZenmevelControl>> kvp in this.tabSpecificControls ) {
            foreach ( AbstractZenmevelControl control in kvp.Value )
                control.IsVisible = false;
            }
    }
    private void ShowElementsForTab( InputBindingsWindowTab Tab ) {
        List<AbstractZenmevelControl> controls = this.tabSpecificControls[Tab];
        foreach ( AbstractZenmevelControl control in controls )
            control.IsVisible = true;
    }
    protected override void SubclassInit() {
        this.ToolbarText = Language.Current.GetValue( "WindowHeader_ViewInputBinding" );
        this.BeginRow();
        // The loop copies tab into tabForDelegate so each button's handler captures its own tab
        // instead of the shared loop variable.
        for ( InputBindingsWindowTab tab = InputBindingsWindowTab.InGameBasics; tab < InputBindingsWindowTab.Length; tab++ ) {
            InputBindingsWindowTab tabForDelegate = tab;
            // Button labels come from the language keys "InputBindingsWindowTab_Name_" plus the
            // enum name, e.g. "InputBindingsWindowTab_Name_InGameCombat".
            this.tabButtons[(int)tab] = this.AddButton( 140, 26, Language.Current.GetValue( "InputBindingsWindowTab_Name_" + tab.ToString() ), delegate( Boolean a ) {
                this.SwitchToTab( tabForDelegate, false );
            } );
            this.tabButtons[(int)tab].UnselectedStyle = Game.defMenuTab;
            this.tabButtons[(int)tab].TextColor = ColorMath.AlmostWhite;
        }
        this.EndRow();
        this.EndLayoutHorizontalSectionAndStartAnother();
        this.BeginUnionedArea();

        // Registers each tab's control list and starts an alternate content area for it in the
        // unioned area; the binding rows then go into one further area after these.
        StartAddingControlsToTab( InputBindingsWindowTab.InGameBasics );
        StartAddingControlsToTab( InputBindingsWindowTab.InGameSolarMap );
        StartAddingControlsToTab( InputBindingsWindowTab.InGameCombat );
        StartAddingControlsToTab( InputBindingsWindowTab.UtilityAnytime );
        StartNewAlternateContentForUnionedArea();
        AddLabel( 20, 28, "" );
        // Each row is added inside its own BeginRow/EndRow, so the row's button and two labels lay
        // out side by side.
        for ( Int32 i = 0; i < InputBindingsMenu.MAX_BINDINGS_PER_PAGE; i++ ) {
            this.BeginRow();
            this.visibleInputBindingControlSets.Add( new InputBindingLineItemControlSet( this ) );
            this.EndRow();
        }
        AddLabel( 20, 30, "" );
        this.BeginRow();
        this.previousBindingPageButton = this.AddButton(30, 26, "<", delegate(Boolean a ) {
            // Previous stops at page 0; in both directions the rows and label are refreshed even
            // when the index did not change.
            if ( this.currentPageOfInputBindings > 0 )
                this.currentPageOfInputBindings--;
            this.UpdatePagingAfterPageChange();
        } );
        AddLabel( 20, 5, "" );
        this.pagingDescriptionLabel = AddLabel( 100, 20, "" );
        this.nextBindingPageButton = this.AddButton( 30, 26, ">", delegate( Boolean a ) {
            // Next only advances while another page exists, e.g. with 3 pages it stops at index 2.
            if ( this.currentPageOfInputBindings + 1 < this.numberOfPagesInCurrentKeyBindList )
                this.currentPageOfInputBindings++;
            this.UpdatePagingAfterPageChange();
        } );
        this.EndRow();

        this.EndUnionedArea();


        this.AddLabel( 20, 30, "" );
        this.BeginRow();
        ZenmevelButton back = this.AddButton( 150, 26, Language.Current.GetValue( "Back" ), delegate( Boolean a ) {
            this.Close();
        } );
        this.AddLabel( 100, 20, "" );
        // Shows each saved set through the "SavedInputBindingSetsLocalization_" key for its name,
        // falling back to the raw file name when the language has no such key.
        this.savedInputBindingSetSelect = this.AddSingleSelect<String>( 250, 26, null, null, delegate( string Item  ) {
            String localization;
            String key = "SavedInputBindingSetsLocalization_" + Item;
            if ( Language.Current.Contains( key ) )
                localization = Language.Current.GetValue( key );
            else
                localization = Item;
            return localization;
        } );
        this.AddButton( 200, 26, Language.Current.GetValue( "LoadSavedBindings" ), delegate(Boolean a) {
            String configKey = this.savedInputBindingSetSelect.GetSelectedItem();
            // An empty or missing selection does nothing and no confirmation is shown.
            if ( configKey == null || configKey.Length <= 0 )
                return;
            ConfirmPopup.Instance.Show( Language.Current.GetValue( "LoadSavedBindings_Confirm_Header" ), Language.Current.GetValue( "LoadSavedBindings_Confirm_Content" ),
                delegate (Boolean b ) {
                    // The selection is read again inside the confirmation, because it could change
                    // while the popup is open.
                    String key = this.savedInputBindingSetSelect.GetSelectedItem();
                    if ( key == null || key.Length <= 0 )
                        return;
                    Game.Instance.GameSettings.ReadInputBindings( "SavedInputBindingSets/", key );
                    // Only the current page's rows are redrawn from the held list; the page count
                    // is not recomputed here.
                    this.UpdatePagingAfterPageChange();
                }, null );
        } );
        this.EndRow();

        this.SetFromControls();
        this.KeyboardNavigationMap = WindowKeyNavigationMap.Create();
    }
    protected override void SubclassPreShow() {
        // Return from the binding editor path: the flag is consumed so the following showing does
        // a full reset again.
        if ( this.SkipReinitializationOnNextPreShow ) {
            this.SkipReinitializationOnNextPreShow = false;
            this.UpdatePagingAfterPageChange();
        }
        else {
            this.SwitchToTab( InputBindingsWindowTab.InGameBasics, true );
            try {
                // SetItems(null) runs before the folder read; if GetFiles throws, for example
                // because the folder does not exist, the empty catch skips the rest.
                this.savedInputBindingSetSelect.SetItems( null );
                // Lists the .dat files directly inside SavedInputBindingSets under the local
                // application data folder, and strips them to bare names.
                String[] saves = Directory.GetFiles( Configuration.GetLocalApplicationDataFolder() + "SavedInputBindingSets/", "*.dat", SearchOption.TopDirectoryOnly );
                for ( Int32 i = 0; i < saves.Length; i++ )
                    saves[i] = Path.GetFileNameWithoutExtension( saves[i] );
                this.savedInputBindingSetSelect.SetItems( saves );
                // A set named "Default" is preselected when present; otherwise the first item is
                // picked only if nothing is selected yet.
                if ( ZenmevelArrayMethods.Contains<String>( saves, "Default" ) )
                    this.savedInputBindingSetSelect.SetSelectedItem( "Default" );
                else
                    this.savedInputBindingSetSelect.SetSelectionToFirstItemIfCurrentlyNull();
            } catch { }
        }
    }
    protected override Boolean SubclassPreRender() {
        this.CenterWindow();
        return base.SubclassPreRender();
    }

    public void Close() {
        this.ShouldBeDrawnNextGUIFrame = false;
        // WasNotOpenedFromSettingsThisTime is one-shot: closing clears it, so the next close
        // brings SettingsMenu back unless a caller sets it again.
        if ( this.WasNotOpenedFromSettingsThisTime )
            this.WasNotOpenedFromSettingsThisTime = false;
        else
            SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
    }

    protected override Boolean CustomHandleKeyboard( KeyBind Bind ) {
        // Cancel closes the window and reports the key as handled; any other bind returns false.
        if ( Bind == KeyBind.Cancel ) {
            this.Close();
            return true;
        }
        return false;
    }
    private void UpdatePagingAfterTabChange( InputBindingsWindowTab NewTab ) {
        this.previousBindingPageButton.IsVisible = true;
        this.nextBindingPageButton.IsVisible = true;
        this.pagingDescriptionLabel.IsVisible = true;
        InputVisibleContext newContext;
        switch ( NewTab ) {
            // Any tab value without its own case, such as Length, falls back to the basics
            // context.
            default:
            case InputBindingsWindowTab.InGameBasics:
                newContext = InputVisibleContext.InGameBasics;
                break;
            case InputBindingsWindowTab.InGameSolarMap:
                newContext = InputVisibleContext.InGameSolarMap;
                break;
            case InputBindingsWindowTab.InGameCombat:
                newContext = InputVisibleContext.InGameCombat;
                break;
            case InputBindingsWindowTab.UtilityAnytime:
                newContext = InputVisibleContext.UtilityAnytime;
                break;
        }
        // Creates and stores an empty list for a context with no bindings, so the lookup below and
        // later paging never miss.
        if ( !Game.Instance.GameSettings.Bindings.BindingsByVisibleContext.ContainsKey( newContext ) )
            Game.Instance.GameSettings.Bindings.BindingsByVisibleContext[newContext] = new List<InputBindings.InputKeyBinding>();
        this.keyBindsCurrentlyBeingWorkedWith = Game.Instance.GameSettings.Bindings.BindingsByVisibleContext[newContext];
        this.currentPageOfInputBindings = 0;
        // Page count is the ceiling of count over 15: 32 bindings give 32 / 15 = 2, remainder 2,
        // so 3 pages; exactly 30 gives 2.
        this.numberOfPagesInCurrentKeyBindList = this.keyBindsCurrentlyBeingWorkedWith.Count / MAX_BINDINGS_PER_PAGE;
        if ( this.keyBindsCurrentlyBeingWorkedWith.Count % MAX_BINDINGS_PER_PAGE > 0 )
            this.numberOfPagesInCurrentKeyBindList++;
        this.UpdatePagingAfterPageChange();
    }
    private void UpdatePagingAfterPageChange() {
        this.pagingDescriptionLabel.SetText( Language.Current.GetValue( "Page" ) + " " + (this.currentPageOfInputBindings + 1) + " " + Language.Current.GetValue( "Of" ) + " " + this.numberOfPagesInCurrentKeyBindList );
        // First binding on the page: page 2 (index 1) starts at list index 15.
        Int32 index = this.currentPageOfInputBindings * InputBindingsMenu.MAX_BINDINGS_PER_PAGE;
        for ( Int32 i = 0; i < InputBindingsMenu.MAX_BINDINGS_PER_PAGE; i++ ) {
            Int32 listIndex = index + i;
            // Rows past the end of the list are hidden, so a last page of 2 bindings shows rows 0
            // and 1 and hides the other 13.
            if ( this.keyBindsCurrentlyBeingWorkedWith.Count > listIndex )
                this.visibleInputBindingControlSets[i].InitializeFromKeyBind( this.keyBindsCurrentlyBeingWorkedWith[listIndex] );
            else
                this.visibleInputBindingControlSets[i].Hide();
        }
    }
}



/// <summary>
/// One visible row in the paged list. It holds an edit button and labels for the binding's name and
/// current keys, and can be filled again with any binding.
/// </summary>
public class InputBindingLineItemControlSet {

    public InputBindings.InputKeyBinding Binding = null;
    public ZenmevelLabel BindingNameLabel = null;
    public ZenmevelLabel CurrentBindDescriptionLabel = null;
    public ZenmevelButton OpenBindEditorWindowButton = null;
    /// <summary>
    /// Stays null until InitializeFromKeyBind, which also makes the row visible.
    /// </summary>
    KeyBindData bindData = null;

    public InputBindingLineItemControlSet( AbstractZenmevelWindow ParentWindow ) {
        // The controls are added to the parent window in this order: button, name label,
        // description label.
        this.OpenBindEditorWindowButton = ParentWindow.AddButton( 100, 26, Language.Current.GetValue( "EditInputBinding" ), BitmapFontType.ZektonWhiteBold,
            delegate( Boolean a ) {
                // Setting the flag first makes the menu keep its tab and page when it is next
                // shown after editing.
                InputBindingsMenu.Instance.SkipReinitializationOnNextPreShow = true;
                EditInputBindingWindow.Instance.Show( this.Binding );
            } );
        this.BindingNameLabel = ParentWindow.AddLabel( 400, 20, "", BitmapFontType.ZektonWhiteBold, 14 );
        this.BindingNameLabel.SetMouseoverDelegate( delegate() {
            // The tooltip reads bindData at hover time, so it follows whichever binding the row
            // currently holds.
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( this.bindData.Description, TooltipLinePriorityType.Normal );
        } );
        this.CurrentBindDescriptionLabel = ParentWindow.AddLabel( 300, 20, "", BitmapFontType.ZektonWhiteBold, 14 );
        this.CurrentBindDescriptionLabel.AllowedOverflowWidthBuffer = 0;
        // New rows start hidden until paging assigns them a binding.
        this.Hide();
    }
    public void InitializeFromKeyBind( InputBindings.InputKeyBinding Binding ) {
        this.Binding = Binding;
        this.bindData = KeyBindData.GetDataForBind( this.Binding.Bind );
        // The three leading spaces pad the name away from the edit button.
        this.BindingNameLabel.SetText( "   " + this.bindData.Name );
        this.CurrentBindDescriptionLabel.SetText( this.Binding.GetHumanReadableDescription( false, false, BindingDisplayPurpose.None, false, ResponseType.Normal ) );
        // Show is only reached from here, so a row is visible only while it holds a binding.
        this.Show();
    }
    public void Hide() {
        this.BindingNameLabel.IsVisible = false;
        this.CurrentBindDescriptionLabel.IsVisible = false;
        this.OpenBindEditorWindowButton.IsVisible = false;
    }
    private void Show() {
        this.BindingNameLabel.IsVisible = true;
        this.CurrentBindDescriptionLabel.IsVisible = true;
        this.OpenBindEditorWindowButton.IsVisible = true;
    }
}
