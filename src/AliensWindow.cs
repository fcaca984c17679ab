/*
 * Lists every alien in a grid showing name, location, bleat count and whether it is alive,
 * filtered by a row of race tabs. SubclassInit builds one button per tab and a fixed header row. A
 * tab click calls SwitchToTab and then PopulateData, which clears every row below the header and
 * re-adds one row per alien of the selected race. Extra per-tab controls are kept in a dictionary
 * and shown or hidden as the tab changes. Clicking a row opens AlienBleatsWindow with the current
 * tab and hides this window, so the bleats window can reopen it on that tab.
 */
using UnityEngine;
using System.Collections.Generic;


public class AliensWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// The order must match GetRelatedRace and the tabButtons indices. Length is a count used to
    /// size the array and end the button loop, not a real tab. Button labels use the key
    /// "AliensWindowTab_" plus the enum name.
    /// </summary>
    public enum AliensWindowTab
    {
        All,
        Acutian,
        Andor,
        Boarine,
        Burlust,
        Evuck,
        Peltian,
        Skylaxian,
        Thoraxian,
        Length
    }
    public const AliensWindowTab DEFAULT_TAB = AliensWindowTab.All;

    private AliensWindowTab currentTab = AliensWindowTab.All;
    /// <summary>
    /// One button per tab, indexed by the tab's enum value.
    /// </summary>
    private readonly ZenmevelButton[] tabButtons = new ZenmevelButton[(int)AliensWindowTab.Length];
    /// <summary>
    /// Per-tab control lists, created on demand by StartAddingControlsToTab. A tab with no entry
    /// has no extra controls to show.
    /// </summary>
    private Dictionary<AliensWindowTab, List<AbstractZenmevelControl>> tabSpecificControls = new Dictionary<AliensWindowTab,List<AbstractZenmevelControl>>();
    /// <summary>
    /// Target list for AddControlToCurrentTab. It must be registered through
    /// StartAddingControlsToTab first, or the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    private AliensWindowTab tabCurrentlyAddingControlsTo = AliensWindowTab.All;

    //overview
    private ZenmevelGrid AliensGrid = null;
    private ZenmevelButton closeButton = null;

    private AliensWindow() : base()
    {
        this.AllowsDragging = false;
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.ToolbarTextCharacterSize = 14f;
        this.ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
        this.ShouldDrawUnderlyingBox = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    /// <summary>
    /// IsForPreShow forces the full hide, close and show sequence even when the tab is unchanged.
    /// </summary>
    private void SwitchToTab( AliensWindowTab NewTab, bool IsForPreShow )
    { 
        //don't redraw this if we're already on that particular tab
        if( this.currentTab == NewTab && !IsForPreShow )
            return;

		// The old button is reset before currentTab changes, and then the new one is highlighted
		// yellow.
		this.tabButtons[(int)this.currentTab].RevertTextColorToDefault();
		this.currentTab = NewTab;
		this.tabButtons[(int)this.currentTab].TextColor = ColorMath.Yellow;

        // Every tab's controls are hidden first and only the new tab's are shown again, so
        // controls from several tabs never stay visible together.
        this.HideAllTabSpecificElements();
        
        ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();

        this.ShowElementsForTab( this.currentTab );
    }

    private void StartAddingControlsToTab( AliensWindowTab Tab )
    {
        this.tabCurrentlyAddingControlsTo = Tab;
        if( !this.tabSpecificControls.ContainsKey( this.tabCurrentlyAddingControlsTo ) )
            this.tabSpecificControls.Add( this.tabCurrentlyAddingControlsTo, new List<AbstractZenmevelControl>() );

        this.StartNewAlternateContentForUnionedArea(); //Don't let them overlap
    }

    private void AddControlToCurrentTab( AbstractZenmevelControl Control )
    {
        this.tabSpecificControls[this.tabCurrentlyAddingControlsTo].Add( Control );
    }

    private void HideAllTabSpecificElements()
    {
        foreach( KeyValuePair<AliensWindowTab, List<AbstractZenmevelControl>> KVP in this.tabSpecificControls )
        {
            foreach( AbstractZenmevelControl control in KVP.Value )
            {
                control.IsVisible = false;
            }
        }
    }

    private void ShowElementsForTab( AliensWindowTab Tab )
    {
        // A tab with no registered controls shows nothing; the caller has already hidden the
        // others.
        if( !this.tabSpecificControls.ContainsKey( Tab ) )
            return;

        List<AbstractZenmevelControl> controls = this.tabSpecificControls[Tab];
        foreach( AbstractZenmevelControl control in controls )
        {
            control.IsVisible = true;
        }
    }

    protected override void SubclassInit()
    {
        this.BeginRow();
        for( AliensWindowTab tab = AliensWindowTab.All; tab < AliensWindowTab.Length; tab++ )
        {
            //need to pass to closure or it'll use the most recent reference basically every button will have the highest value in tab
            AliensWindowTab tabForDelegate = tab;

            this.tabButtons[(int)tab] = this.AddButton( 100, 26, Language.Current.GetValue( "AliensWindowTab_" + tab ),
                                                        delegate( bool forceActionNoMatterWhat )
            {
                this.SwitchToTab( tabForDelegate, false );
                // PopulateData runs after SwitchToTab because GetRelatedRace reads currentTab.
                // Clicking the current tab still repopulates, since only SwitchToTab returns
                // early.
                this.PopulateData();
            }
                                                      );
        }
        this.EndRow();

        //overview stuff
        this.EndLayoutHorizontalSectionAndStartAnother();

        const int NAME_WIDTH = 200;
        const int ALIVE_WIDTH = 50;
        const int BLEAT_WIDTH = 50;
        const int NODE_WIDTH = 200;
        // 200 + 2 + 200 + 2 + 50 + 2 + 50 = 506, leaving 2 units between each of the four columns.
        const int TOTAL_WIDTH = NAME_WIDTH + 2 + NODE_WIDTH + 2 + ALIVE_WIDTH + 2 + BLEAT_WIDTH;

        this.AliensGrid = AddZenmevelGrid( TOTAL_WIDTH, 500 );

        // Header row at index 0, which PopulateData keeps. Columns are added in the same order as
        // the cells: Name, Location, Bleats, Alive, each with a fixed width.
        ZenmevelGridRow row = this.AliensGrid.AddRow();
        row.MinimumHeight = 20;
        row.MaximumHeight = 60;
        ZenmevelGridCell cell;
        cell = row.AddCell( Language.Current.GetValue( "AliensGrid_Name" ), true );
        ZenmevelGridColumnDefinition column = this.AliensGrid.AddColumn();
        column.MinimumWidth = NAME_WIDTH;
        column.MaximumWidth = NAME_WIDTH;
        cell = row.AddCell( Language.Current.GetValue( "AliensGrid_Location" ), true );
        column = this.AliensGrid.AddColumn();
        column.MinimumWidth = NODE_WIDTH;
        column.MaximumWidth = NODE_WIDTH;
        cell = row.AddCell( Language.Current.GetValue( "AliensGrid_Bleats" ), true );
        column = this.AliensGrid.AddColumn();
        column.MinimumWidth = BLEAT_WIDTH;
        column.MaximumWidth = BLEAT_WIDTH;
        cell = row.AddCell( Language.Current.GetValue( "AliensGrid_Alive" ), true );
        column = this.AliensGrid.AddColumn();
        column.MinimumWidth = ALIVE_WIDTH;
        column.MaximumWidth = ALIVE_WIDTH;

        this.closeButton = this.AddButton( 200, 26, Language.Current.GetValue( "OK" ),
                                           delegate( bool forceActionNoMatterWhat )
        {
            // Only hides the window; currentTab stays as it was until Show sets it again.
            this.ShouldBeDrawnNextGUIFrame = false;
        }
                                         );

        this.SetFromControls();
    }

    protected override void SubclassPreShow()
    {
        // Pins the button to the bottom centre of the window. Example: a width of 600 and a button
        // 200 wide give x = 300 - 100 = 200.
        this.closeButton.childBounds.y = this.Bounds.height - this.closeButton.childBounds.height;
        this.closeButton.childBounds.x = (this.Bounds.width/2) - (this.closeButton.childBounds.width/2);

        this.CenterWindow();
    }

    protected override bool SubclassPreRender()
    {
        this.CenterWindow();
        return true;
    }

    public void Show( AliensWindowTab Tab = DEFAULT_TAB )
    {
        // Does nothing while the window is already visible, so calling Show with a different tab
        // then has no effect. PreShow runs only before the first initialization.
        if( this.ShouldBeDrawnNextGUIFrame == false )
        { 		
		    if( !this.HasInitialized )
                this.PreShow();

            this.ShouldBeDrawnNextGUIFrame = true;
            // The tab is set directly and its controls are shown here, without going through
            // SwitchToTab.
            this.currentTab = Tab;
            this.PopulateData();
            this.HideAllTabSpecificElements();
            this.ShowElementsForTab( this.currentTab );
        }
    }

    private void PopulateData()
    {
        this.AliensGrid.ClearRowCellContents( 1, true ); //Don't erase the header row

        RaceType relatedRace = GetRelatedRace();

        ZenmevelGridRow row;
        ZenmevelGridCell cell;
        // Reverse order puts the last entry of AllAliensEver at the top.
        for( int i = World.Instance.AllAliensEver.Count - 1; i >= 0; i-- )
        {
            Alien alien = World.Instance.AllAliensEver[i];
            // RaceType.None means the All tab, so no race filter applies.
            if( relatedRace != RaceType.None && relatedRace != alien.Race )
                continue;

            row = this.AliensGrid.AddRow();
            row.MinimumHeight = 20;
            row.MaximumHeight = 200;
            // alien is declared inside the loop body, so each row's delegate captures its own
            // alien. All four cells share one delegate, so a click anywhere in the row opens that
            // alien's bleats.
            ZenmevelButtonClickDelegate OnClick = delegate( bool ignoreRestrictions )
            {
                OpenAlienBleatsScreen( alien );
            };
            cell = row.AddCell( alien.Name, BitmapFontType.ZektonWhiteBold, 12f );
            cell.ClickDelegate = OnClick;
            MetaMapNode parentNode = World.Instance.FindMetaMapNodeByID( alien.ParentNodeID );
            // An alien whose parent node is not found shows the null-location text.
            cell = row.AddCell( parentNode == null ? Language.Current.GetValue( "AliensGrid_NullLocation" ) : parentNode.IndividualName, BitmapFontType.ZektonWhiteBold, 12f );
            cell.ClickDelegate = OnClick;
            cell = row.AddCell( alien.GetNumberOfBleats().ToString(), BitmapFontType.ZektonWhiteBold, 12f );
            cell.ClickDelegate = OnClick;
            // The Alive column shows "No" for a dead alien and "Yes" otherwise.
            cell = row.AddCell( alien.IsDead ? (Language.Current.GetValue( "No" )) : (Language.Current.GetValue( "Yes" )), BitmapFontType.ZektonWhiteBold, 12f );
            cell.ClickDelegate = OnClick;
        }
    }

    public void Close()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        switch( Bind )
        {
            case KeyBind.Cancel:
            {
                this.Close();
                return true;
            }
        }
        return false;
    }

    // Used to update values
    public void HandleNotificationOfChangesFromAbilityProcessing()
    {
        this.PopulateData();
    }

    /// <summary>
    /// All and any unmatched value, including Length, map to RaceType.None, which PopulateData
    /// treats as no filter.
    /// </summary>
    public RaceType GetRelatedRace()
    {
        switch( this.currentTab )
        {
            case AliensWindowTab.All:
                return RaceType.None;
            case AliensWindowTab.Acutian:
                return RaceType.Acutian;
            case AliensWindowTab.Andor:
                return RaceType.Andor;
            case AliensWindowTab.Boarine:
                return RaceType.Boarine;
            case AliensWindowTab.Burlust:
                return RaceType.Burlust;
            case AliensWindowTab.Evuck:
                return RaceType.Evuck;
            case AliensWindowTab.Peltian:
                return RaceType.Peltian;
            case AliensWindowTab.Skylaxian:
                return RaceType.Skylaxian;
            case AliensWindowTab.Thoraxian:
                return RaceType.Thoraxian;
            default:
                return RaceType.None;
        }
    }

    public void OpenAlienBleatsScreen( Alien Alien )
    {
        // The bleats window is shown first with currentTab, and then this one is hidden. Because
        // this window is hidden, AlienBleatsWindow.Close can later reopen it through Show, which
        // only acts when the window is not already drawn.
        AlienBleatsWindow.Instance.Show( Alien, this.currentTab );
        this.ShouldBeDrawnNextGUIFrame = false;
        this.ReinitializeForNewGame();
    }

    /// <summary>
    /// The single shared window, reached through Instance by AlienBleatsWindow and other callers.
    /// </summary>
    public static AliensWindow Instance = new AliensWindow();
}
