using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grid of toggle buttons; items and selectionStates are parallel lists and every method that adds
/// or removes items keeps their counts equal.
/// </summary>
public class ZenmevelButtonToggleSet<ItemType> : AbstractZenmevelControl {
	//whether to show the text centered horizontally
	public bool IsPrimaryTextCenteredHorizontally = false;

	//whether to show the secondary text centered horizontally
	public bool IsSecondaryTextCenteredHorizontally = false;

	//whether to show the primary text centered vertically
	public bool IsPrimaryTextCenteredVertically = true;

	//whether to show the secondary text centered vertically
	public bool IsSecondaryTextCenteredVertically = true;

	//all of our items
	private List<ItemType> items = new List<ItemType>();

	//rect containing each item
	private List<Rect> itemLastRects = new List<Rect>();

	//items' slection states
	private List<bool> selectionStates = new List<bool>();

	//remembered selection states, used for MemorizeSelectionStates / RecallSelectionStates
	private Dictionary<ItemType, bool> rememberedSelectionStates;

	//the size of each item
	private ZenmevelSize sizePerItem = ZenmevelSize.Create( 0, 0 );

	//whether we allow multiselection
	public bool AllowMultiSelect = true;

	//our delegates
	private ZenmevelButtonSetItemClicked<ItemType> itemClickedDelegate = null;
	private ZenmevelButtonSetItemToGUIContentDelegate<ItemType> itemToGUIContentDelegate = null;
	private ZenmevelButtonSetItemMouseoverDelegate<ItemType> itemMouseoverDelegate = null;

	//offset from top
	public int TopOffsetY = 12;
	//the largest Y ever rendered as part of the inner data
	public float LastMaxInnerY = 0;

	//our scrollbar
	public ZenmevelScrollbarVertical Scrollbar;

	public ZenmevelButtonToggleSet() {
		Scrollbar = new ZenmevelScrollbarVertical();
	}
	
	/// <summary>
	/// Replaces everything and leaves all new items unselected; a null argument just empties the
	/// set.
	/// </summary>
	public void SetItems( IEnumerable<ItemType> Items ) {
		items.Clear();
		selectionStates.Clear();
		if ( Items != null ) {
			items.AddRange( Items );
			//each item should have a selection state
			while ( selectionStates.Count < items.Count )
				selectionStates.Add( false );
		}
	}

	//stores the current selection states of each item
	public void MemorizeSelectionStates() {
		if ( rememberedSelectionStates == null )
			rememberedSelectionStates = new Dictionary<ItemType, bool>();
		else
			rememberedSelectionStates.Clear();
		// Only selected items are stored, so duplicate items collapse to one key and any copy of a
		// remembered item comes back selected on recall.
		for ( int i = 0; i < selectionStates.Count; i++ ) {
			if ( this.selectionStates[i] )
				rememberedSelectionStates[items[i]] = true;
		}
	}

	//sets the state back... may not perfectly recall, you may want to call ClearSelection first if that would be an issue
	public void RecallSelectionStates() {
		// Only ever sets states to true, so items deselected since memorizing stay as they are
		// now; call ClearSelection first for an exact restore.
		if ( rememberedSelectionStates == null ) return;
		for ( int i = 0; i < items.Count; i++ ) {
			if ( rememberedSelectionStates.ContainsKey(items[i]) )
				selectionStates[i] = true;
		}			
	}

	/// <summary>
	/// With multiselect off the selection is cleared first, so only the matching items end up
	/// selected. Null matches null; every equal copy of the item is selected.
	/// </summary>
	public void AddSelectedItem( ItemType NewSelectedItem ) {
		if ( !AllowMultiSelect )
			ClearSelection();
		for ( int i = 0; i < items.Count; i++ )
			//some or all of these may trigger an un-select
			if ( items[i] == null && NewSelectedItem == null || items[i] != null && NewSelectedItem != null && items[i].Equals( NewSelectedItem ) )
				selectionStates[i] = true;
	}
	public void AddItems( IEnumerable<ItemType> NewItem ) {
		foreach ( ItemType t in NewItem )
			this.AddItem( t );
	}
	public void AddSelectedItems( IEnumerable<ItemType> NewSelectedItem ) {
		foreach( ItemType t in NewSelectedItem )
			this.AddSelectedItem( t );
	}

	/// <summary>
	/// Unlike AddSelectedItem, a null item in the list throws here because Equals is called on it.
	/// </summary>
	public void RemoveSelectedItem( ItemType NewSelectedItem ) {
		for ( int i = 0; i < items.Count; i++ )
			if ( items[i].Equals( NewSelectedItem ) )
				selectionStates[i] = false;
	}
	public void ClearSelection() {
		for ( int i = 0; i < items.Count; i++ )
			selectionStates[i] = false;
	}
	public void SetAllSelected() {
		for ( int i = 0; i < items.Count; i++ )
			selectionStates[i] = true;
	}
	/// <summary>
	/// Each item gets an independent coin flip, so with multiselect off this can still leave
	/// several items selected.
	/// </summary>
	public void RandomizeSelection() {
		for ( int i = 0; i < items.Count; i++ )
			selectionStates[i] = Configuration.PermanentRandom.NextBool();
	}

	/// <summary>
	/// Returns the live list; adding to it directly bypasses selectionStates and breaks the
	/// parallel count that the index lookups rely on.
	/// </summary>
	public List<ItemType> GetItems() {
		return items;
	}

	public void ClearItems() {
		items.Clear();
		selectionStates.Clear();
	}

	public void AddItem( ItemType Item ) {
		items.Add( Item );
		selectionStates.Add( false );
	}

	public IEnumerable<ItemType> GetSelectedItems() {
		for ( int i = 0; i < items.Count; i++ )
			if ( selectionStates[i] )
				yield return items[i];
	}

	/// <summary>
	/// With no selection this returns default(ItemType), which is null only for reference types;
	/// for value types it is indistinguishable from a real zero item.
	/// </summary>
	public ItemType GetFirstSelectedItemOrNull() {
		for ( int i = 0; i < items.Count; i++ )
			if ( selectionStates[i] ) return items[i];
		return default(ItemType);
	}

	public int SelectedItemCount {
		get{
			int count = 0;
			for ( int i = 0; i < items.Count; i++ )
				if ( selectionStates[i] )
					count++;
			return count;
		}
	}
	public int TotalItemCount {
		get{
			return items.Count;
		}
	}
	

	public void SetSizePerItem( ZenmevelSize SizePerItem ) {
		this.sizePerItem = SizePerItem;
	}
	public void SetItemClickedDelegate( ZenmevelButtonSetItemClicked<ItemType> NewItemClickedDelegate ) {
		this.itemClickedDelegate = NewItemClickedDelegate;
	}
	public void SetItemToGUIContentDelegate( ZenmevelButtonSetItemToGUIContentDelegate<ItemType> NewItemToGUIContentDelegate ) {
		this.itemToGUIContentDelegate = NewItemToGUIContentDelegate;
	}
	public void SetItemMouseoverDelegate( ZenmevelButtonSetItemMouseoverDelegate<ItemType> NewItemMouseoverDelegate ) {
		this.itemMouseoverDelegate = NewItemMouseoverDelegate;
	}


	//recorded by start of last render
	private Rect lastAdjustedScreenBounds;

	public override void OnPreShow() {
		Scrollbar.OnPreShow();
	}

	public override void OnInput( Vector3 MousePositionFromTopLeft ) {
		// The scrollbar sees the event before the item hit-test below.
		Scrollbar.OnInput( MousePositionFromTopLeft ); //order matters!

		if ( CanReceiveMouseInput && IsEnabled && ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown &&
			lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) ) {

			//this is for things like double clicking the destination
			bool isRapidMouseClick = false;
			// A click within 0.3 seconds of the previous click that hit an item is flagged as
			// rapid, e.g. for a double-click on a destination.
			if ( Time.time - lastClicked < 0.3f )
				isRapidMouseClick = true;
			bool hitButton = false;

			
			//Check our buttons
			for ( int i = 0; i < items.Count; i++ ) {
				ItemType v = items[i];
				
				//check exact position
				if ( itemLastRects.Count <= i ) continue;
				Rect lastRect = itemLastRects[i];
				if ( lastRect.Contains( MousePositionFromTopLeft ) ) { //just gonna assume inner items are not overlapping, because that would just be weird
					hitButton = true;
					//check the item itself
					if ( itemClickedDelegate != null )
						ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled<ItemType>( itemClickedDelegate, v, isRapidMouseClick,
							ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right );
					
					//toggle!
					if ( IsEnabled && CanReceiveMouseInput ) {
						bool oldState = selectionStates[i];
						// Old state is read before clearing, so with single select clicking the
						// selected item deselects it and clicking another selects only that one.
						if ( !AllowMultiSelect )
							ClearSelection();
						selectionStates[i] = !oldState;
					}
				}
			}

            if ( hitButton ) {
                lastClicked = Time.time;
            }
		}

		// Runs on every input pass, not just mouse-down, so the delegate fires for every frame the
		// pointer rests on an item.
		if ( itemMouseoverDelegate != null && 
			lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) ) {
			//Check our buttons
			for( int i = 0; i < items.Count; i++ ) {
				ItemType v = items[i];

				//check exact position
				if ( itemLastRects.Count <= i ) continue;
				Rect lastRect = itemLastRects[i];
				if ( lastRect.Contains( MousePositionFromTopLeft ) ) { //just gonna assume inner items are not overlapping, because that would just be weird
					//check the item itself
					itemMouseoverDelegate( v );
				}
			}
		}
	}

	//the time our player last clicked a button;
	private float lastClicked = 0;

	public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft ) {
		DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );

		Rect lastAdjustedScreenBounds = GetBounds( ParentBounds );
		this.lastAdjustedScreenBounds = lastAdjustedScreenBounds;

		// Uses the height measured on the previous render, because LastMaxInnerY is rebuilt
		// further down in this pass.
		this.Scrollbar.MaxScrollingOffset = LastMaxInnerY - this.childBounds.height;

		Scrollbar.RenderNonGUI( R, DrawLayer, DrawColor, lastAdjustedScreenBounds, EffectiveScrollPosition, MousePositionFromTopLeft );

		// 26 pixels of width are kept back for the scrollbar.
		float maxX = lastAdjustedScreenBounds.width - 26;
		float curX = 0;
		float curY = TopOffsetY;

		int i = 0;
		bool selected = false;
		Color colColor = ColorMath.Yellow;
		
		//we want to inherently know what the max height of our contained dataset is
		LastMaxInnerY = 0;

		//we want to do our own culling, but at the same time, it's fine
		//to do it from inside the scrollbar. But that culling logic is silly
		//since it just hides elements that are outside the scrollbar, or that are
		//too close to the outside. Meanwhile, if we do our own, itemized culling,
		//the data doesn't spill across the two, because we handle the culling per
		//item specifically, right here.
		float topOfScrollbarZone = lastAdjustedScreenBounds.y + TopOffsetY;
		float bottomOfScrollbarZone = lastAdjustedScreenBounds.yMax;

		ZenmevelGUIContent c;
		Color fadeColor = ColorMath.White;
		for ( int o = 0; o < items.Count; o++ ) {
			ItemType v = items[o];
			// Without a content delegate the item's ToString is shown, so a null item throws here.
			if ( itemToGUIContentDelegate == null )
				c = ZenmevelGUIContent.GetNextFree( v.ToString() );
			else
				c = itemToGUIContentDelegate( v );
			selected = selectionStates[i];
			
			//figure out what button to use
			Sprite9PartMeshDefinition b = null;
			// A per-item style overrides the selected/unselected button look.
			if ( c.Style != null )
				b = c.Style;
			else if ( selected )
				b = Game.defButtonHighlighted;
			else
				b = Game.defButton;

			//figure out positioning of text and button
			Rect currentRect = new Rect( lastAdjustedScreenBounds.x + curX,
				curY,
				sizePerItem.Width, sizePerItem.Height );
			// Measured before the screen and scroll offsets are applied, so this is content
			// height, not screen position.
			if ( LastMaxInnerY < currentRect.yMax )
				LastMaxInnerY = currentRect.yMax;
			currentRect.y += lastAdjustedScreenBounds.y;
			currentRect.y -= Scrollbar.CurrentScrollingOffset;

			//we also position our outsides, so that our scrollbar doesn't have to clone all this calculation
			if ( itemLastRects.Count <= o )
				itemLastRects.Add( currentRect );
			else
				itemLastRects[o] = currentRect;

			//the offset that activates the absolute most bleedover of the fade
			//the halfPoint part of this is the half-height of the element.
			//normally, it will be a double-height bleedover, but the halfPoint is capped
			//at 18 pixels. So. Either it's 1.5x the buffer, or 2x the buffer.
			float halfPointOrCapped = currentRect.height / 2;
			// E.g. a 60 pixel item gives 30, capped to 18; a 20 pixel item gives 10.
			if ( halfPointOrCapped > 18 )
				halfPointOrCapped = 18;
			if ( Scrollbar.CalculateShouldDrawElementAtAll( currentRect.y, halfPointOrCapped, topOfScrollbarZone, bottomOfScrollbarZone ) ) {
				fadeColor.a = Scrollbar.CalculateFadeColorAlpha( currentRect.y, halfPointOrCapped, topOfScrollbarZone, bottomOfScrollbarZone );
					
				//OK, NOW DRAW!
				if ( b != null )
					R.Draw9PartSprite( b, Mathf.RoundToInt( currentRect.x ), Mathf.RoundToInt( currentRect.y ), Mathf.RoundToInt( currentRect.width ), Mathf.RoundToInt( currentRect.height ), true, DrawIn.ScreenUnits,
						DrawColor * fadeColor, DrawLayer );
				
				//if we should also draw a secondary, do so
				if ( c.BottomImage != null ) {
					// Centres the image in the button, e.g. a 40-wide image on a 100-wide button
					// starts 30 pixels in.
					float x = currentRect.x + (currentRect.width - c.BottomImage.SpriteWidth)/2;
					float y = currentRect.y + (currentRect.height - c.BottomImage.SpriteHeight)/2;
					if ( c.BottomImageScale != 1.0f )
						Game.Instance.renderer.DrawImageScaled( c.BottomImage, Mathf.RoundToInt(x + c.BottomImageOffset.X), Mathf.RoundToInt(y+c.BottomImageOffset.Y), DrawColor * fadeColor,
							ShaderType.Normal, 0, 0, c.BottomImageScale, DrawFrom.UpperLeftScreen, DrawLayer );
					else 
						Game.Instance.renderer.DrawImage( c.BottomImage, Mathf.RoundToInt(x + c.BottomImageOffset.X), Mathf.RoundToInt(y + c.BottomImageOffset.Y), DrawColor * fadeColor, 
							ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer );
				}

				//OK NOW TEXT
				if ( c.Text != null && c.Text != "" ) {
					Rect textRect = currentRect;
					textRect.x += c.TextOffset.X;
					textRect.y += c.TextOffset.Y;
					ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer( textRect, c.Text, c.TextFont, c.TextSize, IsPrimaryTextCenteredHorizontally, IsPrimaryTextCenteredVertically,
						c.TextColor * (selected ? colColor : ColorMath.MenuTextColor) * DrawColor * fadeColor, DrawLayer );
				}

				//then secondary
				if ( c.SecondaryText != null && c.SecondaryText != "" ) {
					Rect textRect = currentRect;
					textRect.x += c.SecondaryTextOffset.X;
					textRect.y += c.SecondaryTextOffset.Y;
					ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer( textRect, c.SecondaryText, c.SecondaryTextFont, c.SecondaryTextSize,
						IsSecondaryTextCenteredHorizontally, IsSecondaryTextCenteredVertically, c.SecondaryTextColor * (selected ? colColor : ColorMath.MenuTextColor) * DrawColor * fadeColor, DrawLayer );
				}
			}

			//if we're close to, but NOT beyond, setting the next item on the next line, then BE beyond it
			curX += sizePerItem.Width;
			// Wraps when another item would not fit: with maxX 274 and width 100, items sit at 0
			// and 100, then 200+100 exceeds 274 and the row breaks.
			if ( curX + sizePerItem.Width > maxX ) {
				curX = 0;
				curY += sizePerItem.Height;
			}

			i++;
		}
		
		// Adds the top offset so the scroll range covers the gap above the first row too.
		LastMaxInnerY += TopOffsetY;
	}
	
	public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft ) {
		//no use
	}
	public override bool HandleMouseWheel( float MouseWheelDelta, Vector2 MousePositionFromTopLeftIncludingScrollOffsetCurrent ) {
		if ( !lastAdjustedScreenBounds.Contains( MousePositionFromTopLeftIncludingScrollOffsetCurrent ) ) return false;
		Scrollbar.HandleMouseWheel( MouseWheelDelta );
		return true;
	}

	public void EnsureItemWithThisIndexIsWithinScrollArea( int ItemIndex ) {
		if ( ItemIndex < 0 || items == null || ItemIndex >= items.Count ) return;

		// Assumes one item per row; with several columns per row this overestimates the position.
		int yPos = this.sizePerItem.Height * ItemIndex;
		// Smallest offset that still shows the item's bottom edge; the item's top is clamped
		// after, so top wins when the item is taller than the view.
		int maxY = yPos - (int)this.childBounds.height + this.sizePerItem.Height;

		if ( this.Scrollbar.CurrentScrollingOffset < maxY )
			this.Scrollbar.CurrentScrollingOffset = maxY;
		
		if ( this.Scrollbar.CurrentScrollingOffset > yPos )
			this.Scrollbar.CurrentScrollingOffset = yPos;
	}

	public bool GetIsItemSelected( ItemType i ) {
		int index = items.IndexOf( i );
		// IndexOf finds only the first equal item, so duplicates report the first copy's state.
		if ( index < 0 || index >= selectionStates.Count ) return false;
		return this.selectionStates[index];
	}
}
