/*
 * Draws the open list of a single-select dropdown and handles input on it, reading the owning
 * dropdown's cached bounds, row height, delegates and layout settings. RenderNonGUI sizes and
 * places the list on screen and tells the GUI manager the window area. It then lays out one row
 * per item under a vertical scrollbar and records each row's rectangle. OnInput hit-tests clicks
 * and hovers against those recorded rectangles, so it works from the layout of the previous
 * render. A click on a row or on the clear row updates the dropdown's selection, queues its
 * selection callback with the GUI manager and closes the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ZenmevelSingleSelectDropdownPopup<ItemType> : AbstractZenmevelControl {
    #region Members
    /// <summary>
    /// The same list instance the dropdown owns, so edits made through the dropdown show up here
    /// without copying.
    /// </summary>
    private List<ItemType> items;
    private ZenmevelSingleSelectDropdown<ItemType> Dropdown;
    private ZenmevelScrollbarVertical Scrollbar;
    /// <summary>
    /// Full height of all rows plus the optional clear row, before any clipping to the screen; the
    /// scrollbar range is measured against it.
    /// </summary>
    private int maxPossibleHeight;
    /// <summary>
    /// On-screen area of the list from the last render; OnInput ignores the mouse outside it.
    /// </summary>
    private Rect popupBounds;
    /// <summary>
    /// Assigned only while the clear row is rendered; until then it is an empty Rect that contains
    /// no point.
    /// </summary>
    private Rect clearButtonRect;
    /// <summary>
    /// Row rectangles indexed like items, grown as needed and never shrunk; loops stop at the item
    /// count, so entries left over from a longer list are not read.
    /// </summary>
    private List<Rect> itemLastRects = new List<Rect>();
    #endregion
    #region Constructor
    public ZenmevelSingleSelectDropdownPopup( ZenmevelSingleSelectDropdown<ItemType> Dropdown, List<ItemType> items ) {
        this.Dropdown = Dropdown;
        this.items = items;
        Scrollbar = new ZenmevelScrollbarVertical();
        }
    #endregion
    #region AbstractZenmevelControl Methods

    public override void OnPreShow () {
        Scrollbar.OnPreShow();
        }

    public override void OnInput ( Vector3 MousePositionFromTopLeft ) {
        // The scrollbar gets the input even when the pointer is outside the list; everything after
        // this applies only inside the list's bounds.
        Scrollbar.OnInput( MousePositionFromTopLeft );
        if ( !popupBounds.Contains( MousePositionFromTopLeft ) )
        {
            // Returning here leaves events outside the list unconsumed, so the dropdown face and
            // other controls can still handle them.
            return;
        }
        if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseDown ) {
            // The clear row is tested before the items: it empties the selection, queues the
            // callback with default, closes the list and consumes the press.
            if ( clearButtonRect.Contains( MousePositionFromTopLeft ) ) {
                Dropdown.ClearSelectedItem();
                if ( Dropdown.selectionChangedDelegate != null )
                    ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled<ItemType>( Dropdown.selectionChangedDelegate, default( ItemType ) );
                ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
                return;
                }
            // Rows are matched against the rectangles from the last render; an item with no
            // recorded rectangle yet cannot be clicked.
            for(int i=0; i<items.Count;i++)
            {
                ItemType item = items[i];
                if(itemLastRects.Count > i)
                {
					Rect itemRect = itemLastRects[i];
					if ( itemRect.Contains( MousePositionFromTopLeft ) ) {
						// Selection goes through SetSelectedItem, so with equal duplicate items
						// the first match is selected even if a later row was clicked.
						Dropdown.SetSelectedItem( item );
						if ( Dropdown.selectionChangedDelegate != null )
							ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled<ItemType>( Dropdown.selectionChangedDelegate, item );
						ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
                        ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
						return;
						}
                    }
                }
            }
        // Hover reporting runs on every input inside the list, not only on clicks, and calls back
        // for each row under the pointer.
        if ( Dropdown.itemMouseoverDelegate != null ) {
            for ( int i = 0; i < items.Count; i++ ) {
                ItemType item = items[i];
                if ( itemLastRects.Count <= i )
                    continue;
                Rect itemRect = itemLastRects[i];
                if ( itemRect.Contains( MousePositionFromTopLeft ) )
                    Dropdown.itemMouseoverDelegate( item );
                }
            
            }

        // Any other press inside the list, such as one on a gap, is consumed so nothing beneath
        // the list reacts.
        if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseDown )
            ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
        
        }

    public override void RenderNonGUI(UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft ) {
            DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
            // Gap in pixels kept between the dropdown face and the list, and between the list and
            // the screen edge when space runs short.
            int verticalHeightExtend = 12;
            // Example: 5 items at 20 pixels each with the clear row gives 120.
            maxPossibleHeight = (Dropdown.heightPerItemPopup * items.Count) + (Dropdown.IncludeClearingButtonInDropdown ? Dropdown.heightPerItemPopup : 0);
            popupBounds = Dropdown.lastAdjustedScreenBounds;
            popupBounds.height = maxPossibleHeight;
            // The list is 26 pixels wider than the face, plus AmountToAddToPopupWidth.
            popupBounds.width += 26 + Dropdown.AmountToAddToPopupWidth;
            // Caps the list at the screen height minus 30 before a side is chosen.
            if ( popupBounds.height > ( Game.Instance.ActualHeight - 30 ) ) {
                popupBounds.height = Game.Instance.ActualHeight - 30;
            }
            // idealYForTop holds the room below the face and idealYForBottom the room above it,
            // each less the 12-pixel gap. With a 600-pixel screen and a face ending at 400, the
            // room below is 188, so a 120-pixel list is placed at y 412.
            int idealYForTop = Game.Instance.ActualHeight - ( (int)Dropdown.lastAdjustedScreenBounds.yMax + verticalHeightExtend );
            int idealYForBottom = (int)Dropdown.lastAdjustedScreenBounds.yMin - verticalHeightExtend;

            if ( popupBounds.height < idealYForTop ) {
                popupBounds.y = Dropdown.lastAdjustedScreenBounds.yMax + verticalHeightExtend;
            } else {
                // Not enough room below: the list goes above when it fits there, its bottom 12
                // pixels over the face.
                if ( popupBounds.height < idealYForBottom ) {
                    popupBounds.y = Dropdown.lastAdjustedScreenBounds.yMin - verticalHeightExtend - popupBounds.height;
                }
                else {
                    // too tall to fit in either arrangement
                    // Which one has more space?
                    if ( idealYForTop > idealYForBottom ) {
                        popupBounds.y = Dropdown.lastAdjustedScreenBounds.yMax + verticalHeightExtend;
                        popupBounds.height = Game.Instance.ActualHeight - verticalHeightExtend - popupBounds.yMin;
                    } else {
                        popupBounds.y = verticalHeightExtend;
                        popupBounds.height = Dropdown.lastAdjustedScreenBounds.yMin - verticalHeightExtend;
                    }
                }
            }
            // Shifted left, not narrowed, so its right edge meets the screen's right edge.
            if ( popupBounds.xMax > Game.Instance.ActualWidth ) {
                popupBounds.x = Game.Instance.ActualWidth - popupBounds.width;
            }
            // -1 turns the limit off; otherwise the list is cut to end at that y.
            if(RestrictExpandedDropdownToBeAboveThisY != -1)
            {
                if(popupBounds.yMax > RestrictExpandedDropdownToBeAboveThisY)
                {
                    popupBounds.height = RestrictExpandedDropdownToBeAboveThisY - popupBounds.y;
                }
            }
            // The manager receives the list area widened by 6 pixels on every side.
            ZenmevelGUIManager.Instance.ExpandedDropdownWindowBounds = new Rect( popupBounds.x - 6, popupBounds.y - 6, popupBounds.width + 12, popupBounds.height + 12 );
            
            // Uses whether the scrollbar rendered on the previous pass: without it, the background
            // is 20 pixels narrower.
            R.Draw9PartSprite( Game.defPanelTextWhite, Mathf.RoundToInt( popupBounds.x ), Mathf.RoundToInt( popupBounds.y ), Mathf.RoundToInt( popupBounds.width - ( Scrollbar.DidRenderOnLastAttempt ? 0 : 20 ) ), Mathf.RoundToInt( popupBounds.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );
            // Assign a max offset to the scrollbar
            Scrollbar.MaxScrollingOffset = maxPossibleHeight - popupBounds.height;
            // Draw the scrollbar
            Scrollbar.RenderNonGUI( R, DrawLayer, DrawColor, popupBounds, Vector2.zero, MousePositionFromTopLeft );
            // The scroll range set above is the hidden content height, so 200 pixels of rows in a
            // 120-pixel list allow 80 pixels of scrolling. Rows are 20 pixels narrower than the
            // list, which leaves the scrollbar's strip.
            Rect initialRect = popupBounds;
            initialRect.width -= 20;
            
            float minYRender = popupBounds.y;
            float maxYRender = popupBounds.yMax;
            // Half a row height is passed to the scrollbar's visibility and fade checks for each
            // row.
            float myHalfHeight = Dropdown.heightPerItemPopup / 2f;
            // Running top of the next row within the full unscrolled content; each row is then
            // shifted up by the current scroll offset.
            float actualLocalCurrentYOffset = 0;
            
            // Declare vars in high level so they don't have to be declared in the loop
            object obj = null;
            GameImage img = null;
            GameImage[] imgs = null;
            Rect rect;
            // FADE COLOR SETTING
            Color FadeColor = ColorMath.White;
            if ( Dropdown.IncludeClearingButtonInDropdown ) {
                // The clear row always sits first, above every item, and scrolls with them.
                rect = new Rect( popupBounds.x, popupBounds.y + actualLocalCurrentYOffset - Scrollbar.CurrentScrollingOffset, initialRect.width, Dropdown.heightPerItemPopup );
                clearButtonRect = rect;
                // DRAW SETTING!
                if ( Scrollbar.CalculateShouldDrawElementAtAll( rect.y, myHalfHeight, minYRender, maxYRender ) ) {
                        // Rows the scrollbar judges visible are drawn with a fade alpha taken from
                        // their position; the clear row's label comes from the language table.
                        FadeColor.a = Scrollbar.CalculateFadeColorAlpha( rect.y, myHalfHeight, minYRender, maxYRender );
                        R.Draw9PartSprite( Game.defSingleSelectEntry, Mathf.RoundToInt( rect.x ), Mathf.RoundToInt( rect.y ), Mathf.RoundToInt( rect.width ), Mathf.RoundToInt( rect.height ), true, DrawIn.ScreenUnits, DrawColor * FadeColor, DrawLayer );
                        if ( !Dropdown.CenterHorizontally )
                            rect.x += Dropdown.NonCenteredLeftOffset;
                        ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( rect, Language.Current.GetValue( "ClearSelection" ), BitmapFontType.ZektonWhiteBold, 13, Dropdown.CenterHorizontally, true, DrawColor * FadeColor, DrawLayer );
                    }
                // The offset advances even when the row was not drawn, so later rows keep their
                // positions.
                actualLocalCurrentYOffset += rect.height;
                }
            // Starts at -1 and is incremented at the top of each pass, so inside the loop it
            // equals the item index and serves as the ItemTextColors key.
            int selectedItem = -1;
            for(int i2=0; i2<items.Count; i2++)
            {
                ItemType item = items[i2];
                #region Setup draw vars
                obj = null;
                img = null;
                imgs = null;
                selectedItem++;
                // Without a popup delegate the row shows the item's ToString; with one, the result
                // may be an image, an image array or a string.
                if ( Dropdown.itemDelegatePopup == null )
                    obj = item.ToString();
                else {
                    obj = Dropdown.itemDelegatePopup( item );
                    if ( obj is GameImage )
                        img = (GameImage)obj;
                    else if ( obj is GameImage[] )
                        imgs = (GameImage[])obj;
                    }

                // The rectangle is recorded for OnInput whether or not the row is visible; clicks
                // on hidden rows are still blocked because OnInput first requires the pointer
                // inside the list.
                rect = new Rect( popupBounds.x, popupBounds.y + actualLocalCurrentYOffset - Scrollbar.CurrentScrollingOffset, initialRect.width, Dropdown.heightPerItemPopup );
                if ( itemLastRects.Count <= i2 )
                    itemLastRects.Add( rect );
                else
                    itemLastRects[i2] = rect;
                // DRAW SETTING!
                if ( Scrollbar.CalculateShouldDrawElementAtAll( rect.y, myHalfHeight, minYRender, maxYRender ) ) {
                        FadeColor.a = Scrollbar.CalculateFadeColorAlpha( rect.y, myHalfHeight, minYRender, maxYRender );
                        R.Draw9PartSprite( Game.defSingleSelectEntry, Mathf.RoundToInt( rect.x ), Mathf.RoundToInt( rect.y ), Mathf.RoundToInt( rect.width ), Mathf.RoundToInt( rect.height ), true, DrawIn.ScreenUnits, DrawColor * FadeColor, DrawLayer );
                        if ( img != null )
                            Game.Instance.renderer.DrawImage(img, Mathf.RoundToInt(rect.xMin + 2 + Dropdown.InternalContentDrawingOffsetX), Mathf.RoundToInt(rect.yMin + 2 + Dropdown.InternalContentDrawingOffsetY), DrawColor * FadeColor, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer);
                        else if ( imgs != null ) {
                            // Several images run left to right, each advancing by its texture
                            // width; one without a texture adds nothing.
                            float x = rect.xMin + 2;
                            foreach ( GameImage smallImg in imgs ) {
                                Game.Instance.renderer.DrawImage(smallImg, Mathf.RoundToInt(x), Mathf.RoundToInt(rect.yMin + 2), DrawColor * FadeColor, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer);
                                if ( smallImg.Texture != null )
                                    x += smallImg.Texture.width;
                                }
                            }
                        if ( obj is string ) {
                            // Row text uses the menu colour unless ItemTextColors has an entry for
                            // this index, and is multiplied by the fade so it dims with its row.
                            Color textColor = ColorMath.MenuTextColor;
                            if ( Dropdown.ItemTextColors != null && Dropdown.ItemTextColors.ContainsKey( selectedItem ) )
                                textColor = Dropdown.ItemTextColors[selectedItem];
                            if ( !Dropdown.CenterHorizontally )
                                rect.x += Dropdown.NonCenteredLeftOffset;
                            ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( rect, obj.ToString(), BitmapFontType.ZektonWhiteBold, 13, Dropdown.CenterHorizontally, true, textColor * DrawColor * FadeColor, DrawLayer );
                            }
                        }
                #endregion
                #region Upon next loop, set vars
                // Each row advances by its own height, heightPerItemPopup, the same size used for
                // maxPossibleHeight.
                actualLocalCurrentYOffset += rect.height;
                #endregion
                }
        }

    /// <summary>
    /// Empty: the list draws nothing in the immediate-mode GUI pass.
    /// </summary>
    public override void Render ( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft ) {
        }

    #endregion
    /// <summary>
    /// The dropdown forwards wheel input here, and it scrolls the list.
    /// </summary>
    public override void HandleMouseWheel ( float MouseWheelDelta ) {
        Scrollbar.HandleMouseWheel( MouseWheelDelta );
        }
    }
