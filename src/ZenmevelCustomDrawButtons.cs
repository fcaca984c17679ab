using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scrolling grid whose items are drawn by the caller's delegate; it handles layout, culling,
/// fading, clicks and mouse-over.
/// </summary>
public class ZenmevelCustomDrawButtons<ItemType> : AbstractZenmevelControl {
	public bool RightAlignSecondaryText;

	//all of our items
	private List<ItemType> items = new List<ItemType>();
	
	//our delegates
	private ZenmevelCustomDrawItemClicked<ItemType> itemClickedDelegate = null;
	private ZenmevelButtonSetItemMouseoverDelegate<ItemType> itemMouseoverDelegate = null;
	private ZenmevelCustomDrawItemDelegate<ItemType> itemDrawDelegate = null;
	private ZenmevelLackOfMouseoverActivityDelegate lackOfMouseoverActivityDelegate = null;
	
	//offset from top
	public int TopOffsetY = 12;
	//spacing between rows and columns
	public int SpacingBetweenRowsY = 0, SpacingBetweenColsX = 0;
	//the offset of the scrollbar on X, relative to width
	public int ScrollbarOffsetX = 0;
	//the largest Y ever rendered as part of the inner data
	public float LastMaxInnerY = 0;

	/// <summary>
	/// Not read anywhere in this class.
	/// </summary>
	public int OverridingHeightForEmptyLines = 0;

	public Sprite9PartMeshDefinition BackgroundStyle = Game.defPanelTextWhite;

	public Sprite9PartMeshDefinition HighlightedItemStyle = Game.defButtonClear;
	public Sprite9PartMeshDefinition NonHighlightedItemStyle = Game.defButtonClear;

	/// <summary>
	/// -1 means no item gets the highlighted style.
	/// </summary>
	public int HighlightedIndex = -1;
	
	//our scrollbar
	public ZenmevelScrollbarVertical Scrollbar;

	//some default settings for text offsets
	public ZenmevelPoint TextOffset = ZenmevelPoint.ZeroZeroPoint;
	public ZenmevelPoint SecondaryTextOffset = ZenmevelPoint.ZeroZeroPoint;
	public ZenmevelPoint ImageOffset = ZenmevelPoint.ZeroZeroPoint;
	public float ImageScale = 1f;
	
	public BitmapFontType SecondaryFontType = BitmapFontType.ZektonWhiteBold;
	public float SecondaryFontCharacterSize = 12.0f;

	public bool CenterTextHorizontally = true;
	public bool CenterTextVertically = false;

	
	public bool CenterSecondaryTextHorizontally = true;
	public bool CenterSecondaryTextVertically = true;
	
	//the size of each item
	public int ItemWidth = 64;
	public int ItemHeight = 64;

	public bool NeverShowScrollbar = false;

	public bool ScrollToBottomOnNextDraw = false;
	private bool resetScrollPositionNext = false;

	public ZenmevelCustomDrawButtons() {
		Scrollbar = new ZenmevelScrollbarVertical();
	}
	




	public void SetItems( IEnumerable<ItemType> Items ) {
		items.Clear();
		if ( Items != null )
			items.AddRange( Items );
	}

	public List<ItemType> GetItems() {
		return items;
	}

	public void AddItem( ItemType NewItem ) {
		items.Add( NewItem );
	}
	public void AddItems( List<ItemType> NewItems ) {
		items.AddRange( NewItems );
	}

	public void ClearItems() {
		items.Clear();
	}

	public void RemoveItem( ItemType ItemToRemove ) {
		if ( items.Contains( ItemToRemove ) )
			items.Remove( ItemToRemove );
	}

	public void SetItemClickedDelegate( ZenmevelCustomDrawItemClicked<ItemType> NewItemClickedDelegate ) {
		itemClickedDelegate = NewItemClickedDelegate;
	}
	public void SetItemMouseoverDelegate( ZenmevelButtonSetItemMouseoverDelegate<ItemType> NewItemMouseoverDelegate ) {
		itemMouseoverDelegate = NewItemMouseoverDelegate;
	}
	public void SetItemDrawDelegate( ZenmevelCustomDrawItemDelegate<ItemType> NewItemDrawDelegate ) {
		itemDrawDelegate = NewItemDrawDelegate;
	}

	public void SetLackOfMouseoverActivityDelegate( ZenmevelLackOfMouseoverActivityDelegate NewDelegate ) {
		lackOfMouseoverActivityDelegate = NewDelegate;
	}
	//causes the scrollbar to scroll to the top on next draw
	public void ResetScrollPosition() {
		this.resetScrollPositionNext = true;
	}


	//recorded by start of last render
	private Rect lastAdjustedScreenBounds;
	private List<Rect> lastAdjustedScreenBoundsPerItem = new List<Rect>();

	public override void OnPreShow() {
		Scrollbar.OnPreShow();
	}

	public override void OnInput( Vector3 MousePositionFromTopLeft ) {
		// A disabled control skips both item clicks and the scrollbar.
		if ( !IsEnabled ) return;

		//verify we're in the range, then start doing stuff!
		//the offsets UPTO were all calculcated at the last render, and are
		//simply the positioning of the various elements at the exact time of the draw function
		if ( CanReceiveMouseInput && ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && itemClickedDelegate != null &&
			ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown && lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) ) {

			//this is for things like double clicking the destination
			bool isRapidMouseClick = false;
			if ( Time.time - lastClicked < 0.3f )
				isRapidMouseClick = true;
			bool hitButton = false;


			//Check our buttons
			for ( int i = 0; i < items.Count; i++ ) {
				ItemType v = items[i];
				if ( lastAdjustedScreenBoundsPerItem.Count > i &&
					lastAdjustedScreenBoundsPerItem[i].Contains( MousePositionFromTopLeft ) ) {
					//just gonna assume inner items are not overlapping, because that would just be weird
					hitButton = true;
					//check the item itself
					ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled<ItemType>( itemClickedDelegate, v, ZenmevelRectangle.FromUnityRect( lastAdjustedScreenBoundsPerItem[i] ),
						ZenmevelPoint.FromUnityVector2(MousePositionFromTopLeft),
						isRapidMouseClick, ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right );
				}
			}

			if ( hitButton ) {
				lastClicked = Time.time;
			}
		}



		// Scrollbar input comes after the item hit test here, the reverse of the toggle set.
		if ( !NeverShowScrollbar )
			Scrollbar.OnInput( MousePositionFromTopLeft );
	}

	//the time our player last clicked a button;
	private float lastClicked = 0;

	public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft ) {
		bool hitButton = false;

		DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );

		Rect lastAdjustedScreenBounds = GetBounds( ParentBounds );
		this.lastAdjustedScreenBounds = lastAdjustedScreenBounds;
		// Rebuilt each render, so clicks always use positions from the latest draw.
		lastAdjustedScreenBoundsPerItem.Clear();
		bool hasMouse = lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft );

		float curX = 0;
		float curY = 0;

		//if we're setting "Scroll To Bottom On Next Draw", then set ourselves to that!
		if ( ScrollToBottomOnNextDraw ) {
			Scrollbar.CurrentScrollingOffset = Scrollbar.MaxScrollingOffset;
			ScrollToBottomOnNextDraw = false;
			ZenmevelDebugging.ZenmevelDebugLogSingleLine( "reset 1", Verbosity.Displayed );
		}
		if ( resetScrollPositionNext ) {
			Scrollbar.CurrentScrollingOffset = 0;
			resetScrollPositionNext = false;
			ZenmevelDebugging.ZenmevelDebugLogSingleLine( "reset 2" , Verbosity.Displayed );
		}
		
		if ( BackgroundStyle != null )
			R.Draw9PartSprite( this.BackgroundStyle, Mathf.RoundToInt( lastAdjustedScreenBounds.x ), Mathf.RoundToInt( lastAdjustedScreenBounds.y ),
				Mathf.RoundToInt( lastAdjustedScreenBounds.width ), Mathf.RoundToInt( lastAdjustedScreenBounds.height ), true, DrawIn.ScreenUnits,
				DrawColor, DrawLayer );

		// Based on last frame's content height; a negative value means the content fits without
		// scrolling.
		this.Scrollbar.MaxScrollingOffset = LastMaxInnerY - this.childBounds.height;

		Rect adjustedForScrollbarBounds = lastAdjustedScreenBounds;
		// ScrollbarOffsetX shifts only the scrollbar, not the item area.
		adjustedForScrollbarBounds.width += ScrollbarOffsetX;
		Scrollbar.RenderNonGUI( R, DrawLayer, DrawColor, adjustedForScrollbarBounds, EffectiveScrollPosition, MousePositionFromTopLeft );
		
		curX = 0;
		curY += TopOffsetY;
		
		float startX = curX;
		float startY = curY;


		float maxX = lastAdjustedScreenBounds.width - 26;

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

		int currentRow = 0;

		Rect currentRect;
		ItemType v;
		Color colColor = ColorMath.White;
		for ( int i = 0; i < items.Count; i++ ) {
			v = items[i];
			
			//figure out positioning of the button
			currentRect = new Rect( lastAdjustedScreenBounds.x + curX,
				lastAdjustedScreenBounds.y + curY,
				ItemWidth, ItemHeight );
			// Set to the current item's bottom rather than a maximum; the items run top to bottom,
			// so the last one is the lowest.
			LastMaxInnerY = curY + currentRect.height;
			if ( !NeverShowScrollbar )
				currentRect.y -= Scrollbar.CurrentScrollingOffset;

			//the offset that activates the absolute most bleedover of the fade
			//the halfPoint part of this is the half-height of the element.
			if ( lastAdjustedScreenBounds.y <= currentRect.yMax && lastAdjustedScreenBounds.yMax > currentRect.yMin ) {
				float halfPointOrCapped = currentRect.height / 2;
				if ( Scrollbar.CalculateShouldDrawElementAtAll( currentRect.y, halfPointOrCapped, topOfScrollbarZone, bottomOfScrollbarZone ) ) {
					colColor.a = Scrollbar.CalculateFadeColorAlpha( currentRect.y, halfPointOrCapped, topOfScrollbarZone, bottomOfScrollbarZone );

					//OK, NOW DRAW THE BACKGROUND!
					if ( HighlightedIndex == i && HighlightedItemStyle != null )
						R.Draw9PartSprite( HighlightedItemStyle, Mathf.RoundToInt( currentRect.x ), Mathf.RoundToInt( currentRect.y ), Mathf.RoundToInt( currentRect.width ), Mathf.RoundToInt( currentRect.height ), true, DrawIn.ScreenUnits,
							DrawColor * colColor, DrawLayer );
					else if ( NonHighlightedItemStyle != null )
						R.Draw9PartSprite( NonHighlightedItemStyle, Mathf.RoundToInt( currentRect.x ), Mathf.RoundToInt( currentRect.y ), Mathf.RoundToInt( currentRect.width ), Mathf.RoundToInt( currentRect.height ), true, DrawIn.ScreenUnits,
							DrawColor * colColor, DrawLayer );

					if ( itemDrawDelegate != null )
						itemDrawDelegate( v, R, DrawLayer, ZenmevelRectangle.FromUnityRect( currentRect ), colColor.a );
				}
			}

			//if we're close to, but NOT beyond, setting the next item on the next line, then BE beyond it
			curX += currentRect.width + SpacingBetweenColsX;
			// Uses >= where the toggle set uses >, so an item that would end exactly at maxX
			// starts a new row here.
			if ( curX + ( currentRect.width ) >= maxX ) {
				curX = startX;
				currentRow++;
				curY += currentRect.height;
				curY += SpacingBetweenRowsY;
			}


			// Rects are recorded even for culled items so indices stay aligned with items for
			// click tests.
			lastAdjustedScreenBoundsPerItem.Add( currentRect );
			// Non-short-circuit & only evaluates both sides; the result is the same as &&.
			if ( CanReceiveMouseInput & hasMouse && itemMouseoverDelegate != null && currentRect.Contains( MousePositionFromTopLeft ) ) {
				itemMouseoverDelegate( v );
				hitButton = true;
			}
		} //end of loop over all our individual buttons

		// Fires every render in which no item is under the mouse.
		if ( !hitButton && lackOfMouseoverActivityDelegate != null )
			lackOfMouseoverActivityDelegate();

		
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
	public override void HandleMouseWheel( float MouseWheelDelta ) {
		Scrollbar.HandleMouseWheel( MouseWheelDelta );
	}
}
