/*
 * Shows a single-select dropdown: its closed face draws the selected item, and the list opens in a
 * companion popup control. The item list is one List instance shared with the popup, so SetItems,
 * AddItem and SortItems change it in place rather than replacing it. Selection is held only as an
 * index, with -1 meaning nothing is chosen. RenderNonGUI caches the screen bounds that OnInput and
 * the popup then read, so input and popup placement follow the most recent render. Opening and
 * closing go through ZenmevelGUIManager.ExpandedDropdown, and selection callbacks are handed to
 * the manager instead of being called directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZenmevelSingleSelectDropdown<ItemType> : AbstractZenmevelControl {
	#region Members
	/// <summary>
	/// Built once in the constructor and bound to this dropdown and its list; it only renders while
	/// this dropdown is the manager's expanded dropdown.
	/// </summary>
	private ZenmevelSingleSelectDropdownPopup<ItemType> Popup;
	private Vector3 lastMousePositionFromTopLeft;
	/// <summary>
	/// Bounds from the latest RenderNonGUI; OnInput hit-tests against them and the popup positions
	/// itself from them, so both depend on a render having happened first.
	/// </summary>
	internal Rect lastAdjustedScreenBounds;
	/// <summary>
	/// Never reassigned, only changed in place, because the popup holds a reference to this same
	/// list.
	/// </summary>
	private List<ItemType> items = new List<ItemType>();

    public int AmountToAddToPopupWidth = 0;
    public bool CenterHorizontally = false;
    public int NonCenteredLeftOffset = 8;
    /// <summary>
    /// Keyed by item index, not by item: the closed face looks up the selected index and the popup
    /// looks up each row's index.
    /// </summary>
    public Dictionary<int, Color> ItemTextColors = null;
    public string PrefixForNonPopup = "";

	/// <summary>
	/// -1 means nothing is selected. SetSelectedItemByIndex stores any value unchecked, so readers
	/// also guard against an index at or past Count.
	/// </summary>
	private int selectedIndex = -1;
	internal int heightPerItemMain = -1;
	/// <summary>
	/// Row height for the open list; the popup multiplies it by the item count to size itself, so
	/// it must be set before the dropdown opens.
	/// </summary>
	internal int heightPerItemPopup = -1;
	private bool autoSizesWidthToItems = false;
	public bool IncludeClearingButtonInDropdown = false;

	internal ZenmevelSingleSelectSelectionChangedDelegate<ItemType> selectionChangedDelegate = null;
	internal ZenmevelSingleSelectItemDelegate<ItemType> itemDelegateMain = null;
	internal ZenmevelSingleSelectItemDelegate<ItemType> itemDelegatePopup = null;
	internal ZenmevelSingleSelectItemMouseoverDelegate<ItemType> itemMouseoverDelegate = null;

	private bool IsMouseDown = false;

    public int InternalContentDrawingOffsetX = 0;
    public int InternalContentDrawingOffsetY = 0;
	#endregion
    public bool DebugThis = false;
    #region Constructor
    public ZenmevelSingleSelectDropdown () {
		// Passing the list itself, not a copy, keeps the popup's rows in step with later changes
		// made through this class.
		Popup = new ZenmevelSingleSelectDropdownPopup<ItemType>( this, items );
        IsDropdown = true;
		}
	#endregion
	#region Public Methods
	public void AddItem ( ItemType Item ) {
		items.Add( Item );
		}
	/// <summary>
	/// Replaces the contents and always drops any selection; a null argument leaves the list empty.
	/// </summary>
	public void SetItems ( IEnumerable<ItemType> Items ) {
		items.Clear();
		if ( Items != null )
			items.AddRange( Items );
		selectedIndex = -1;
		// With auto-sizing on, the control takes the largest width and the largest height found
		// among the items, measured separately, so the two may come from different items.
		if ( AutoSizesToItems ) {
			object obj;
			ZenmevelSize zenmevelSize;
			float maxX = 0;
			float maxY = 0;
			foreach ( ItemType item in items ) {
				// Each item becomes the same object the closed face would draw: the main
				// delegate's result, else ToString, with a null item giving nothing to measure.
				if ( itemDelegateMain != null )
					obj = itemDelegateMain(item);
				else if ( item == null )
					obj = null;
				else
					obj = item.ToString();
				if ( obj != null ) {
					if ( obj is Texture2D ) {
						Texture2D tex = (Texture2D)obj;
						if ( maxX < tex.width )
							maxX = tex.width;
						if ( maxY < tex.height )
							maxY = tex.height;
						}
					else if ( obj is GameImage ) {
						GameImage oneImage = (GameImage)obj;
						if ( oneImage.Texture != null ) {
							if ( maxX < oneImage.Texture.width )
								maxX = oneImage.Texture.width;
							if ( maxY < oneImage.Texture.height )
								maxY = oneImage.Texture.height;
							}
						}
					else if ( obj is GameImage[] ) {
						GameImage[] imgs = (GameImage[])obj;
						if ( imgs.Length > 0 && imgs[0].Texture != null ) {
							// Width assumes every image is as wide as the first; three images with
							// a 16-pixel-wide first texture count as 48.
							float totalWidth = imgs[0].Texture.width * imgs.Length;
							float totalHeight = imgs[0].Texture.height * imgs.Length;
							if ( maxX < totalWidth )
								maxX = totalWidth;
							if ( maxY < totalHeight )
								maxY = totalHeight;
							}
						}
					else if ( obj is string ) {
						zenmevelSize = Game.Instance.renderer.MeasureSpriteText( obj.ToString(), BitmapFontType.ZektonWhiteSmall, 14 );
						if ( maxX < zenmevelSize.Width )
							maxX = zenmevelSize.Width;
						if ( maxY < zenmevelSize.Height )
							maxY = zenmevelSize.Height;
						}
					}
				}
			// If the list is empty, or every item yields null or an unrecognised type, both sizes
			// become 0.
			SetWidth( maxX );
			SetHeight( maxY );
			}
		}
	public List<ItemType> GetItems () {
		return items;
		}
	/// <summary>
	/// Uses the list's default equality; with duplicates the first match wins, and an item not in
	/// the list clears the selection.
	/// </summary>
	public void SetSelectedItem ( ItemType NewSelectedItem ) {
		if ( items.Contains( NewSelectedItem ) )
			selectedIndex = items.IndexOf( NewSelectedItem );
		else
			selectedIndex = -1;
		}
	/// <summary>
	/// No range check here; an index past the end reads back as no item from GetSelectedItem and
	/// draws as none selected.
	/// </summary>
	public void SetSelectedItemByIndex ( int NewIndex ) {
		selectedIndex = NewIndex;
		}
	public void SetSelectedItemToRandom () {
		if ( items.Count == 0 )
			return;
		// The upper bound of Next is exclusive, so Count lets every item be picked. A
		// single-item list always gets index 0.
		selectedIndex = Configuration.PermanentRandom.Next( 0, items.Count );
		}
	/// <summary>
	/// Leaves an existing selection alone and does nothing on an empty list.
	/// </summary>
	public void SetSelectionToFirstItemIfCurrentlyNull () {
		if ( selectedIndex == -1 && items.Count > 0 )
			selectedIndex = 0;
		}
	public void ClearSelectedItem () {
		selectedIndex = -1;
		}
	/// <summary>
	/// Returns default, which is null for reference types, when nothing valid is selected.
	/// </summary>
	public ItemType GetSelectedItem () {
		if ( selectedIndex == -1 || selectedIndex >= items.Count )
			return default(ItemType);
		else
			return items[selectedIndex];
		}
	public int GetIndexOfSelection () {
		return selectedIndex;
		}
	public bool HasSelectedItem () {
		return ( selectedIndex != -1 );
		}
	public void SetHeightPerItemMain ( int HeightPerItemMain ) {
		heightPerItemMain = HeightPerItemMain;
		}
	public void SetHeightPerItemPopup ( int HeightPerItemPopup ) {
		heightPerItemPopup = HeightPerItemPopup;
		}
	public bool AutoSizesToItems {
		get { return autoSizesWidthToItems; }
		set { autoSizesWidthToItems = value; }
		}
	public void SetSelectionChangedDelegate ( ZenmevelSingleSelectSelectionChangedDelegate<ItemType> NewSelectionChangedDelegate ) {
		selectionChangedDelegate = NewSelectionChangedDelegate;
		}
	
	/// <summary>
	/// The delegate goes to the GUI manager rather than being invoked here, with the selected item,
	/// or default when the index is out of range; without a delegate nothing happens.
	/// </summary>
	public void FireSelectionChangedEvent () {
		if ( selectionChangedDelegate != null ) {
			if(selectedIndex >= 0 && selectedIndex < items.Count)
				ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled<ItemType>( selectionChangedDelegate, items[selectedIndex] );
			else 
				ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled<ItemType>( selectionChangedDelegate, default(ItemType) );
			}
		}

	public void SetItemDelegateMain ( ZenmevelSingleSelectItemDelegate<ItemType> NewItemDelegateMain ) {
		itemDelegateMain = NewItemDelegateMain;
		}
	public void SetItemDelegatePopup ( ZenmevelSingleSelectItemDelegate<ItemType> NewItemDelegatePopup ) {
		itemDelegatePopup = NewItemDelegatePopup;
		}
	public void SetItemMouseoverDelegate ( ZenmevelSingleSelectItemMouseoverDelegate<ItemType> NewItemMouseoverDelegate ) {
		itemMouseoverDelegate = NewItemMouseoverDelegate;
		}
	#endregion
	
	#region AbstractZenmevelControl Methods

	/// <summary>
	/// Resets press tracking and the popup's scrollbar each time the control is about to be shown.
	/// </summary>
	public override void OnPreShow () {
		IsMouseDown = false;
		Popup.OnPreShow();
		}

	/// <summary>
	/// Only a mouse-down that lands inside the last rendered bounds counts as a press on this
	/// control; that event is consumed so controls underneath do not also react.
	/// </summary>
	public override void OnInput ( Vector3 MousePositionFromTopLeft ) {
		bool isMouseDown = false;
		if(ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseDown && !IsMouseDown) 
			isMouseDown = lastAdjustedScreenBounds.Contains(MousePositionFromTopLeft);
		if(isMouseDown || IsMouseDown)
			ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
		if ( isMouseDown && IsEnabled ) {
			// A press closes the list if this dropdown is already open, or if any dropdown's
			// expanded state changed less than 200 ms ago; a second click 150 ms after opening
			// therefore closes it, and a click on another dropdown inside that window only closes.
			if ( ZenmevelGUIManager.Instance.ExpandedDropdown == this || ( DateTime.Now - ZenmevelGUIManager.Instance.LastDropdownExpandedChangedTime ).TotalMilliseconds < 200 ) {
				// User double-clicked the broken dropdown and it's not actually updating in time
				ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
				} else {
				// Otherwise this becomes the single expanded dropdown, and the change time is
				// stamped for the 200 ms check above.
				ZenmevelGUIManager.Instance.ExpandedDropdown = this;
				ZenmevelGUIManager.Instance.LastDropdownExpandedChangedTime = DateTime.Now;
				}
			}
		// Handle mouseups
		else if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseUp ) {
			IsMouseDown = false;
			}
		// The mouseover callback reports the selected item, and only while no list is open and the
		// pointer is inside the face.
		if ( TryMouseoverEvent( lastAdjustedScreenBounds, MousePositionFromTopLeft, CanReceiveMouseInput && IsEnabled ) ) {
			if ( itemMouseoverDelegate != null && lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) && selectedIndex > -1 && selectedIndex< items.Count && ZenmevelGUIManager.Instance.ExpandedDropdown == null )
				itemMouseoverDelegate( items[selectedIndex] );
			}
		}
    public override void RenderNonGUI(UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
			// Registering for input in this layer on each render is what lets OnInput reach this
			// control.
			DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
			Rect adjustedScreenBounds = GetBounds( ParentBounds );
			// This caching must come before the popup renders further down, since the popup
			// positions itself from these bounds.
			lastAdjustedScreenBounds = adjustedScreenBounds;
			lastMousePositionFromTopLeft = MousePositionFromTopLeft;
			R.Draw9PartSprite( Game.defSingleSelectLabel, Mathf.RoundToInt(adjustedScreenBounds.x), Mathf.RoundToInt(adjustedScreenBounds.y), Mathf.RoundToInt(adjustedScreenBounds.width), Mathf.RoundToInt(adjustedScreenBounds.height), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

			object obj = null;
			GameImage img = null;
			GameImage[] multipleImg = null;

			// When no item is set, set obj to "none selected"
			if ( selectedIndex == -1 || selectedIndex >= items.Count )
				obj = Language.NoneSelected;
			// When an item is set and no itemDelegate is set, set obj to the item's ToString
			else if ( itemDelegateMain == null )
				obj = items[selectedIndex].ToString();
			// When an item is set and an itemDelegate is set, set obj to itemDelegate for item
			else {
				obj = itemDelegateMain( items[selectedIndex] );
				if ( obj is GameImage )
					img = (GameImage)obj;
				else if ( obj is GameImage[] )
					multipleImg = (GameImage[])obj;
				}
            if(DebugThis) {
                Game.Instance.DebugText = (img == null).ToString();
            }
			if ( obj is string ) {
				Color textColor = ColorMath.DropdownTextColor;
                // With nothing selected, the lookup uses key -1.
                if (ItemTextColors != null && ItemTextColors.ContainsKey(selectedIndex))
                    textColor = ItemTextColors[selectedIndex];
                // Left-aligned text is shifted right by NonCenteredLeftOffset; centred text uses
                // the bounds as they are.
                Rect labelRect = adjustedScreenBounds;
                if (!CenterHorizontally)
                    labelRect.x += NonCenteredLeftOffset;
				ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( labelRect, PrefixForNonPopup + obj.ToString(), BitmapFontType.ZektonWhiteBold, 13, CenterHorizontally, true, textColor * DrawColor, DrawLayer );
				}
            // A single image sits 2 pixels in from the top-left corner, plus the internal drawing
            // offsets.
            if (img != null)
                Game.Instance.renderer.DrawImage(img, Mathf.RoundToInt(adjustedScreenBounds.xMin + 2 + InternalContentDrawingOffsetX), Mathf.RoundToInt(adjustedScreenBounds.yMin + 2 + InternalContentDrawingOffsetY), DrawFrom.UpperLeftScreen, DrawLayer);
            else if (multipleImg != null)
			{
				// Images are laid left to right, each advancing by its own texture width; an image
				// with no texture adds no advance, so the next one starts at the same x.
				float x = adjustedScreenBounds.xMin + 2;
				foreach ( GameImage oneImg in multipleImg )
				{
					Game.Instance.renderer.DrawImage(oneImg, Mathf.RoundToInt(x), Mathf.RoundToInt(adjustedScreenBounds.yMin + 2), DrawFrom.UpperLeftScreen, DrawLayer);
					if (oneImg.Texture != null)
						x += oneImg.Texture.width;
				}
			}
			// The open list is drawn in its own layer, using the same parent bounds and mouse
			// position as the face.
			if ( ZenmevelGUIManager.Instance.ExpandedDropdown == this ) {
				Popup.RenderNonGUI( R, DrawLayer.GUI_ExpandedDropdown, DrawColor, ParentBounds, EffectiveScrollPosition, MousePositionFromTopLeft );
				}
		}

	/// <summary>
	/// Empty: the dropdown draws nothing in the immediate-mode GUI pass.
	/// </summary>
	public override void Render ( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft ) {
		}

	#endregion

	#region Sorting
	/// <summary>
	/// Sorts the shared list in place, so the popup shows the new order; the stored selected index
	/// is not moved, so it may now point at a different item.
	/// </summary>
	public void SortItems ( Comparison<ItemType> Sorter ) {
		items.Sort( Sorter );
		}
	#endregion
	/// <summary>
	/// Wheel input scrolls the popup's list.
	/// </summary>
	public override void HandleMouseWheel ( float MouseWheelDelta ) {
		Popup.HandleMouseWheel( MouseWheelDelta );
		}
	}
