/*
 * Lets the player pick the home fleet's flagship special abilities and choose which unlocked
 * abilities may be swapped in mid-combat, then applies those choices. SubclassInit builds the
 * layout: a centerpiece label, nine slot rows (each a label plus a dropdown), Cancel and OK
 * buttons, and a toggle set in a separate column. Show tops up the fleet's abilities and calls
 * PopulateData. PopulateData rebuilds each slot's choices through
 * Helper_PopulateNthSpecialAbilityDropdown and, only when the window opens, rebuilds the toggles.
 * OK runs InnerSaveLogic, which queues ability uses and writes swap-in flags straight onto the
 * fleet; Cancel only hides the window.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.IO;
using System;

public class FlagshipCustomizationWindow : AbstractZenmevelWindow {
    /// <summary>
    /// Single shared instance; the constructor is private, so every caller goes through this field.
    /// </summary>
    public static FlagshipCustomizationWindow Instance = new FlagshipCustomizationWindow();

    public ZenmevelLabel PlayerCenterpieceLabel;
    /// <summary>
    /// A selected toggle means the ability is allowed to swap in. PopulateData selects an item when
    /// DisallowedForSwapIn is false for it, and InnerSaveLogic sets the flag true only for listed
    /// items left unselected.
    /// </summary>
    public ZenmevelButtonToggleSet<ShipSystemType> DisallowedForSwapInToggles;
    private ZenmevelButton btnConfirm, btnCancel;
    /// <summary>
    /// Scratch list shared by every call of Helper_PopulateNthSpecialAbilityDropdown. It is cleared
    /// and refilled for each slot, so its contents describe only the slot built last.
    /// </summary>
    private static readonly List<ShipSystemType> specialAbilities = new List<ShipSystemType>();

    /// <summary>
    /// Index n in this list and in SpecialAbilityLabels is slot n; SubclassInit fills both
    /// together, nine entries each.
    /// </summary>
    public readonly List<ZenmevelSingleSelectDropdown<ShipSystemType>> SpecialAbilityDropdowns = new List<ZenmevelSingleSelectDropdown<ShipSystemType>>();
    public readonly List<ZenmevelLabel> SpecialAbilityLabels = new List<ZenmevelLabel>();

	private FlagshipCustomizationWindow() {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.ShouldDrawUnderlyingBox = true;
        this.OverrideBackgroundStyle = Game.defPanel;
	}

	protected override void SubclassReinitializeForNewGame() {
	}

	protected override void SubclassInit() {
        this.CanBeAutoClosed = false;
        this.ToolbarText = Language.Current.GetValue( "FlagshipCustomization_Header" );

        int firstColumnWidth = 160;
        int secondColumnWidth = 290;
        this.BeginRow();
        {
            this.AddLabel( firstColumnWidth, 26, Language.Current.GetValue( "FlagshipCustomization_PlayerCenterpiece" ), BitmapFontType.EarthADGradient, 16 );
            this.PlayerCenterpieceLabel = this.AddLabel( secondColumnWidth, 26, "???", BitmapFontType.EarthADGradient, 16 );
        }
        this.EndRow();
        this.AddLabel( 5, 5, "" );
        // Builds nine slot rows; row i owns SpecialAbilityLabels[i] and
        // SpecialAbilityDropdowns[i]. Their items and label text stay empty until PopulateData
        // fills them.
        for ( int i = 0; i < 9; i++ ) {
            this.BeginRow();
            {
                this.SpecialAbilityLabels.Add( AddLabel( firstColumnWidth, 20, "" ) );
                this.SpecialAbilityDropdowns.Add( this.AddSingleSelect<ShipSystemType>( secondColumnWidth, 26, null, null
                    , delegate(ShipSystemType Item)
                    {
                        return Item.GetData().Name;
                    }
                ));
                // Hovering an item shows its name and special ability description as a tooltip;
                // items with no data add nothing.
                this.SpecialAbilityDropdowns[i].SetItemMouseoverDelegate( delegate(ShipSystemType Item)
                    {
                        ShipSystemTypeData Data = Item.GetData();
                        if ( Data != null )
                            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Data.Name + "\n" + Data.SpecialAbilityDescription, TooltipLinePriorityType.DropdownItem );
                    }
                );
            }
            this.EndRow();
        }

        this.AddLabel( 20, 20, "" );

        this.AddLabel( 20, 20, "" );

        this.AddLabel( 20, 20, "" );
        this.AddLabel( 20, 20, "" );
        this.btnCancel = AddButton( 120, 26, Language.Current.GetValue("Cancel"), this.FlagshipCustomizationWindow_Cancel );
        this.btnConfirm = AddButton( 120, 26, Language.Current.GetValue("OK"), this.FlagshipCustomizationWindow_OK );

        this.EndLayoutColumnAndStartAnother();
        this.AddLabel( 20, 20, "" );
        this.EndLayoutColumnAndStartAnother();
        this.AddLabel( 320, 20, Language.Current.GetValue("AbilitiesAllowedToSwapInMidCombat") );

        // Lists abilities by name, with the text shifted 20 px right. Items are added each time
        // the window opens, in PopulateData, not here.
        this.DisallowedForSwapInToggles = this.AddButtonToggleSet<ShipSystemType>( 320, 312, ZenmevelSize.Create( 320, 26 ), null, null,
            delegate(ShipSystemType Item)
            {
                ZenmevelGUIContent toReturn = ZenmevelGUIContent.GetNextFree();
                toReturn.Text = Item.GetData().Name;
                toReturn.TextOffset.X += 20;
                return toReturn;
            }
        );

        this.SetFromControls();
        CenterWindow();
	}
    /// <summary>
    /// FromShow is true only when called from Show. The refresh after ability processing passes
    /// false, so the dropdowns are rebuilt but the toggles keep any changes the player has not yet
    /// saved.
    /// </summary>
    private void PopulateData(bool FromShow) {
        PlayerCenterpieceLabel.SetText( World.Instance.HomeFleet.Design.TypeData.Name );
        for ( int i = 0; i < this.SpecialAbilityDropdowns.Count; i++ ) {
            this.Helper_PopulateNthSpecialAbilityDropdown( i );
            // The fleet's current ability for slot i overrides the choice the helper kept. When
            // that ability is None, the kept choice stays selected, or failing that the first
            // item.
            ShipSystemType CurrentItem = World.Instance.HomeFleet.GetNthSpecialAbility( i );
            if ( CurrentItem != ShipSystemType.None )
                this.SpecialAbilityDropdowns[i].SetSelectedItem( CurrentItem );
            SpecialAbilityDropdowns[i].SetSelectionToFirstItemIfCurrentlyNull();
        }
        if ( FromShow ) {
            DisallowedForSwapInToggles.ClearItems();
            // Starts past None and skips abilities whose flagship ability type is None or
            // DirectFireWeapon, as well as any the player has not unlocked; every other ability
            // gets a toggle.
            for ( ShipSystemType shipType = ShipSystemType.SingleBulletWeak; shipType < ShipSystemType.Length; shipType++ ) {
                switch ( shipType.GetData().FlagshipAbilityType ) {
                    case PlayerFlagshipAbilityType.None:
                    case PlayerFlagshipAbilityType.DirectFireWeapon: continue; //Ignore these

                    default:
                        if ( !World.Instance.PlayerUnlockedSpecialAbilities.Contains( shipType ) )
                            continue;

                        DisallowedForSwapInToggles.AddItem( shipType );
                        if ( !World.Instance.HomeFleet.DisallowedForSwapIn[shipType] )
                            DisallowedForSwapInToggles.AddSelectedItem( shipType );
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Only hides the window. Nothing is queued or written, and the next Show reloads the controls
    /// from the fleet.
    /// </summary>
    public void FlagshipCustomizationWindow_Cancel( bool WasRightClick ) {
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    public void FlagshipCustomizationWindow_OK( bool WasRightClick ) {
        // Ignored until the window has been initialized, because InnerSaveLogic reads the controls
        // that SubclassInit builds.
        if ( !HasInitialized )
            return;
        this.InnerSaveLogic();

        Game.Instance.PlayRandomSound( SoundType.Interface, Configuration.InterfaceSounds_ConfirmFlagshipCustomization );
    }
    public void Close() {
        this.ShouldBeDrawnNextGUIFrame = false;
    }
    protected override bool CustomHandleKeyboard( KeyBind Bind ) {
        if ( Bind == KeyBind.Cancel ) {
            Close();
            return true;
        }
        return false;
    }

    public void HandleNotificationOfChangesFromAbilityProcessing() {
        PopulateData( false );
    }

    //Need to pick the right image for this fleet
    public GameImage GetImageForCustomizationWindow() {
        // Prefers the orbit image of the planet at the home fleet's docked node, then the node's
        // own exterior image. It falls back to the main menu image when there is no docked node or
        // the chosen image is null.
        MetaMapNode toDraw = World.Instance.GetHomeFleetDockedNode( false, false );
        GameImage img = null;
        if ( toDraw != null ) {
            //first do the planet image, as the most likely one
            if ( toDraw.PlanetTypeData != null )
                img = toDraw.PlanetTypeData.OrbitImage;
            else
                img = toDraw.TypeData.ExteriorImage;
        }
        if ( img == null )
            img = Game.imgMainMenu;
        return img;
    }
    public override bool DoBlockingWindowNonGUIRenderLogic( UnityRenderer R ) {
        // Draws the image chosen above as a whole-screen background behind the window, looked up
        // again each frame.
        Game.Instance.DrawSingleWholeScreenBackgroundImage( R, GetImageForCustomizationWindow(), DrawLayer.PreGUI_FreestandingStuffBySeries );
        return true;
    }

    private void InnerSaveLogic() {
        // The clear is queued ahead of the additions, so the queue holds one clear followed by one
        // add per non-None slot, in slot order. Each add carries its ability in IntMagnitude as
        // the integer enum value.
        QueuedAbilityUse toQueue = QueuedAbilityUse.Create( AbilityType.ClearSpecialAbilities );
        Game.Instance.QueueAbilityUse( toQueue );
        for ( int i = 0; i < this.SpecialAbilityDropdowns.Count; i++ ) {
            ZenmevelSingleSelectDropdown<ShipSystemType> dropdown = this.SpecialAbilityDropdowns[i];
            if ( dropdown.GetSelectedItem() != ShipSystemType.None ) {
                toQueue = QueuedAbilityUse.Create( AbilityType.AddSpecialAbility );
                toQueue.IntMagnitude = (int)dropdown.GetSelectedItem();
                Game.Instance.QueueAbilityUse( toQueue );
            }
        }

        World.Instance.HomeFleet.ReplaceWithProperSpecialAbilityOfTypeIfNotPresent( 0 );
        World.Instance.HomeFleet.ReplaceWithProperSpecialAbilityOfTypeIfNotPresent( 1 );
        World.Instance.HomeFleet.ReplaceWithProperSpecialAbilityOfTypeIfNotPresent( 2 );
        World.Instance.HomeFleet.ReplaceWithProperSpecialAbilityOfTypeIfNotPresent( 3 );
        World.Instance.HomeFleet.ReplaceWithProperSpecialAbilityOfTypeIfNotPresent( 4 );
        World.Instance.HomeFleet.ReplaceWithProperSpecialAbilityOfTypeIfNotPresent( 5 );
        World.Instance.HomeFleet.ReplaceWithProperSpecialAbilityOfTypeIfNotPresent( 6 );

        // Every ability from None up to Length is first reset to allowed. Abilities with no toggle
        // (locked, DirectFireWeapon, or with no flagship type) therefore always end up allowed,
        // and only listed abilities whose toggle is off are marked disallowed.
        for ( ShipSystemType toScan = ShipSystemType.None; toScan < ShipSystemType.Length; toScan++ ) {
            World.Instance.HomeFleet.DisallowedForSwapIn[toScan] = false;
            if ( !this.DisallowedForSwapInToggles.GetItems().Contains( toScan ) )
                continue;
            if ( this.DisallowedForSwapInToggles.GetIsItemSelected( toScan ) )
                continue; //Only want to handle the disallowed ones
            World.Instance.HomeFleet.DisallowedForSwapIn[toScan] = true;
        }

        this.ShouldBeDrawnNextGUIFrame = false;
    }

    protected override void SubclassPreShow() {
        this.SetFromControls();

        //Don't want to accidentally put X on top of 0, so move it over
        this.btnConfirm.childBounds.x = this.btnCancel.childBounds.xMax + 5;
        this.btnConfirm.childBounds.y = this.btnCancel.childBounds.y;
    }
	protected override bool SubclassPreRender() {
        // Recentred every frame, so the window stays centred if the screen size changes.
        CenterWindow();
        return base.SubclassPreRender();
    }
    public void Show() {
	    // Acts only when the window is hidden, so calling Show on an open window keeps any unsaved
	    // edits.
	    if ( !this.ShouldBeDrawnNextGUIFrame ) {
	        if ( !HasInitialized )
	            this.PreShow();

            // Runs before PopulateData so the dropdowns read the fleet's abilities after this
            // top-up of indices 0 through 6.
            World.Instance.HomeFleet.ReplaceWithProperSpecialAbilityOfTypeIfNotPresent( 0 );
            World.Instance.HomeFleet.ReplaceWithProperSpecialAbilityOfTypeIfNotPresent( 1 );
            World.Instance.HomeFleet.ReplaceWithProperSpecialAbilityOfTypeIfNotPresent( 2 );
            World.Instance.HomeFleet.ReplaceWithProperSpecialAbilityOfTypeIfNotPresent( 3 );
            World.Instance.HomeFleet.ReplaceWithProperSpecialAbilityOfTypeIfNotPresent( 4 );
            World.Instance.HomeFleet.ReplaceWithProperSpecialAbilityOfTypeIfNotPresent( 5 );
            World.Instance.HomeFleet.ReplaceWithProperSpecialAbilityOfTypeIfNotPresent( 6 );

            this.ShouldBeDrawnNextGUIFrame = true;

            this.PopulateData( true );
            SetFocus();

            // The flag stored on the world makes the first-time notification hook fire only once
            // while it stays set.
            if ( !World.Instance.HasPlayerOpenedBlackMarketMercScreen ) {
                World.Instance.HasPlayerOpenedBlackMarketMercScreen = true;
                NotificationTypeData.Hook_FirstTimeFlagshipCustomizationScreen();
            }
        }
    }

    private void Helper_PopulateNthSpecialAbilityDropdown( int n ) {
        ZenmevelSingleSelectDropdown<ShipSystemType> dropdown = SpecialAbilityDropdowns[n];
        // The selection is captured before the items are cleared so it can be restored afterwards;
        // SetSelectionToFirstItemIfCurrentlyNull then handles a selection left null.
        ShipSystemType prev = dropdown.GetSelectedItem();
        dropdown.SetItems( null );

        // Slots 0 to 2 keep DirectFireWeapon. Slots 3 to 8 read the design's AbilityType4 to
        // AbilityType9, so n = 4 reads AbilityType5 and its label starts with "5 - ".
        PlayerFlagshipAbilityType corresponding = PlayerFlagshipAbilityType.DirectFireWeapon;
        switch ( n ) {
            case 3: corresponding = World.Instance.HomeFleet.Design.TypeData.AbilityType4; break;
            case 4: corresponding = World.Instance.HomeFleet.Design.TypeData.AbilityType5; break;
            case 5: corresponding = World.Instance.HomeFleet.Design.TypeData.AbilityType6; break;
            case 6: corresponding = World.Instance.HomeFleet.Design.TypeData.AbilityType7; break;
            case 7: corresponding = World.Instance.HomeFleet.Design.TypeData.AbilityType8; break;
            case 8: corresponding = World.Instance.HomeFleet.Design.TypeData.AbilityType9; break;
        }
        this.SpecialAbilityLabels[n].SetText((n + 1) + " - " + Language.Current.GetValue( "Name_FlagshipAbility_" + corresponding ));

        //Didn't want to include None
        specialAbilities.Clear();
        for ( ShipSystemType shipType = ShipSystemType.SingleBulletWeak; shipType < ShipSystemType.Length; shipType++ ) {
            if ( shipType.GetData().FlagshipAbilityType != corresponding )
                continue;
            if ( !World.Instance.PlayerUnlockedSpecialAbilities.Contains( shipType ) )
                continue;
            specialAbilities.Add( shipType );
        }

        specialAbilities.Sort( delegate( ShipSystemType Left, ShipSystemType Right ) {
            return Left.GetData().Name.CompareTo( Right.GetData().Name );
        });

        // A slot with no unlocked ability gets a single None entry, which InnerSaveLogic skips
        // when queueing.
        if ( specialAbilities.Count == 0 )
            specialAbilities.Add( ShipSystemType.None );
        dropdown.SetItems( specialAbilities );
        dropdown.SetSelectedItem( prev );
        dropdown.SetSelectionToFirstItemIfCurrentlyNull();
    }
}
