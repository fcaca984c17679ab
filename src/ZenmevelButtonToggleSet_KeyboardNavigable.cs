using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A GUI element that holds a set of BUTTONS, with backend item types attached
/// This differs from the single item toggle in that it can do GetSelectedItems
/// as well as all of the keyboard navigative goodness.
/// </summary>
public class ZenmevelButtonToggleSet_KeyboardNavigable<ItemType> : AbstractZenmevelControl
{
    private float lastClicked;
    public readonly List<ZenmevelButtonToggle_KeyboardNavigable<ItemType>> SubControls = new List<ZenmevelButtonToggle_KeyboardNavigable<ItemType>>();
    /// <summary>
    /// The backing value for the size of each sub-button; use SetSizePerItem to set it
    /// </summary>
    private ZenmevelSize sizePerItem = ZenmevelSize.Create( 0, 0 );
    public bool AllowMultiSelect = true;
    private ZenmevelButtonSetItemClickedReversible<ItemType> itemClickedDelegate = null;
    private ZenmevelButtonSetItemToGUIContentDelegate<ItemType> itemToGUIContentDelegate = null;
    private ZenmevelButtonSetItemMouseoverDelegate<ItemType> itemMouseoverDelegate = null;

    /// <summary>
    /// The vertical offset of the first row; it is included in LastMaxInnerY
    /// </summary>
    public int TopOffsetY = 12;

    /// <summary>
    /// this value is calculated each frame and then represents the final y size of the control
    /// </summary>
    public float LastMaxInnerY = 0.0f;

    #region Abstract methods that must be implemented
    public override void OnPreShow() { }
    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        ZenmevelButtonToggle_KeyboardNavigable<ItemType> child;
        int i = 0;
        for ( ; i < SubControls.Count; i++ )
        {
            child = SubControls[i];
            bool isControlActivated = false;

            if ( ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress == child )
            {
                isControlActivated = true;
                ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = null;
            }

            // The delegate receives the state the item would switch to; IsSelected only changes
            // when it returns true. It is called without a null check, so it must be set before a
            // keyboard confirm can reach a child.
            if ( isControlActivated )
                isControlActivated = itemClickedDelegate( child.Item, !child.IsSelected );

            if ( isControlActivated )
            {
                // In single-select mode a keyboard selection clears the other items first.
                bool newState = !child.IsSelected;
                if ( newState && !this.AllowMultiSelect )
                    this.ClearSelection();
                child.IsSelected = newState;
            }
        }
    }//OnInput
    /// <summary>
    /// The button uses static bounds; this defaults to the pre-set value, and when we render it through the update loop
    /// it will be set to the actually-rendered bounds.  This ensures that regardless of when you request the bounds
    /// outside of an update, it'll be something close enough to right
    /// </summary>
    private Rect lastAdjustedScreenBounds;
    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor,
            Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );

        Rect bounds = GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = bounds;

        float maxWidth = bounds.width;
        // curRow holds the row top relative to the control, starting at TopOffsetY; LastMaxInnerY
        // is measured from these relative values before bounds.y is added.
        int curRow = TopOffsetY;
        float curX = 0;

        bool highlightText = false;
        ZenmevelGUIContent cont;

        Color highlightColor = ColorMath.Yellow;
        this.LastMaxInnerY = 0;

        // yOffset and maxY are computed but not used below.
        float yOffset = bounds.y + TopOffsetY;
        float maxY = bounds.yMax;

        Rect itemY;
        int i;
        Sprite9PartMeshDefinition highlightStyle = null;
        ItemType item;
        float innerPadding;
        for ( i = 0; i < SubControls.Count; i++ )
        {
            item = this.SubControls[i].Item;
            if ( itemToGUIContentDelegate == null )
                cont = ZenmevelGUIContent.GetNextFree( item.ToString() );
            else
                cont = itemToGUIContentDelegate( item );

            highlightText = ZenmevelGUIManager.Instance.GetDoesThisControlHaveKeyboardFocus( SubControls[i] );

            // A style from the content always wins, even over the keyboard highlight style.
            if ( cont.Style != null )
                highlightStyle = cont.Style;
            else if ( highlightText )
                highlightStyle = Game.defButtonHighlighted;
            else
                highlightStyle = Game.defButton;
            
            // Items flow left to right, sizePerItem.Width apart, wrapping when the next item would
            // pass the control width.
            itemY = new Rect( bounds.x + curX, curRow, sizePerItem.Width, sizePerItem.Height );
            if ( this.LastMaxInnerY < itemY.yMax )
                this.LastMaxInnerY = itemY.yMax;
            itemY.y += bounds.y;

            // innerPadding is half the item height capped at 18, e.g. 24 for height 48 becomes 18;
            // it is not used afterwards.
            innerPadding = itemY.height / 2f;
            if ( innerPadding > 18 )
                innerPadding = 18;

            if ( highlightStyle != null )
                R.Draw9PartSprite( highlightStyle, Mathf.RoundToInt( itemY.x ), Mathf.RoundToInt( itemY.y ), 
                    Mathf.RoundToInt( itemY.width ), Mathf.RoundToInt( itemY.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );
            
            if ( cont.BottomImage != null )
            {
                // Despite the names these hold the full sprite size, and the image is centred:
                // width 100 and sprite 40 give a left edge 30 units into the item.
                float halfSpriteWidth = cont.BottomImage.SpriteWidth;
                float imageLeft = itemY.x + ( ( itemY.width - halfSpriteWidth ) / 2f );
                float halfSpriteHeight = cont.BottomImage.SpriteHeight;
                float imageTop = itemY.y + ( ( itemY.height - halfSpriteHeight ) / 2f );

                if ( cont.BottomImageScale != 1.0f )
                {
                    Game.Instance.renderer.DrawImageScaled( cont.BottomImage,
                        Mathf.RoundToInt( imageLeft + cont.BottomImageOffset.X ), Mathf.RoundToInt( imageTop + cont.BottomImageOffset.Y ),
                        DrawColor, ShaderType.Normal, 0.0f, 0.0f, cont.BottomImageScale,
                        DrawFrom.UpperLeftScreen, DrawLayer );
                }
                else
                {
                    Game.Instance.renderer.DrawImage( cont.BottomImage,
                        Mathf.RoundToInt( imageLeft + cont.BottomImageOffset.X ), Mathf.RoundToInt( imageTop + cont.BottomImageOffset.Y ),
                        DrawColor, ShaderType.Normal, 0.0f, 0.0f,
                        DrawFrom.UpperLeftScreen, DrawLayer );
                }
            }

            if ( cont.Text != null && cont.Text != "" )
            {
                Rect textBox = itemY;
                textBox.x += cont.TextOffset.X;
                textBox.y += cont.TextOffset.Y;

                ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer( textBox, cont.Text,
                    cont.TextFont,
                    cont.TextSize, true, true,
                    cont.TextColor * (highlightText ? highlightColor : ColorMath.MenuTextColor) * DrawColor, DrawLayer );
            }//if text  

            if ( cont.SecondaryText != null && cont.SecondaryText != "" )
            {
                Rect textBox = itemY;
                textBox.x += cont.SecondaryTextOffset.X;
                textBox.y += cont.SecondaryTextOffset.Y;

                ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer( textBox, cont.SecondaryText,
                    cont.SecondaryTextFont,
                    cont.SecondaryTextSize, true, true,
                    cont.SecondaryTextColor * (highlightText ? highlightColor : ColorMath.MenuTextColor) * DrawColor, DrawLayer );
            }//secondary text  

            curX += sizePerItem.Width;
            // Wrap check: with width 300 and items 100 wide, three items fit per row, and the
            // fourth starts a new row 100 units lower.
            if ( curX + sizePerItem.Width > maxWidth )
            {
                curX = 0;
                curRow += sizePerItem.Height;
            }

        }//for each child

        // TopOffsetY is added a second time here, so the reported height includes both the top
        // offset and the same amount again below the last row.
        this.LastMaxInnerY += TopOffsetY;
    }//RenderNonGUI
    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        //do nothing;
    }//Render
    #endregion

    #region Setters and Getters
    public void SetItems( IEnumerable<ItemType> Items )
    {
        // Every child is first reset to default, which also clears all selections even for items
        // that are passed in again.
        for ( int i = 0; i < this.SubControls.Count; i++ )
            this.SubControls[i].SetItem( default( ItemType ) );

        // When Items is null, the children stay in the list holding default items rather than
        // being removed.
        if ( Items != null )
        {
            int count = 0;
            ZenmevelButtonToggle_KeyboardNavigable<ItemType> child;
            foreach ( ItemType item in Items )
            {
                // Existing children are reused in order and new ones are only created when the
                // list runs short.
                if ( count >= this.SubControls.Count )
                    this.SubControls.Add( new ZenmevelButtonToggle_KeyboardNavigable<ItemType>() );
                child = this.SubControls[count];
                child.SetItem( item );
                count++;
            }

            // Removes leftover children from the end backwards so the indices being removed stay
            // valid.
            for ( int i = this.SubControls.Count - 1; i >= count; i-- )
            {
                this.SubControls.RemoveAt( i );
            }//empty out the rest
        }//if it's not null
    }//SetItems
    public void AddSelectedItem( ItemType NewSelectedItem )
    {
        // In single-select mode adding a selection replaces the previous one.
        if ( !this.AllowMultiSelect )
            this.ClearSelection();
        
        // Items match by Equals, with two nulls counting as a match; every matching child is
        // selected, not only the first.
        for ( int i = 0; i < this.SubControls.Count; i++ )
            if ( (this.SubControls[i].Item == null && NewSelectedItem == null) ||
                (this.SubControls[i].Item != null && NewSelectedItem != null && this.SubControls[i].Item.Equals( NewSelectedItem) ) )
                this.SubControls[i].IsSelected = true;
    }//AddSelectedItem
    public void AddSelectedItems( IEnumerable<ItemType> NewSelectedItem )
    {
        // Throws when passed null; in single-select mode only the last matching item stays
        // selected.
        foreach ( ItemType item in NewSelectedItem )
            this.AddSelectedItem( item );
    }//AddSelectedItems
    public void RemoveSelectedItem( ItemType NewSelectedItem )
    {
       for ( int i = 0; i < this.SubControls.Count; i++ )
            if ( (this.SubControls[i].Item == null && NewSelectedItem == null) ||
                (this.SubControls[i].Item != null && NewSelectedItem != null && this.SubControls[i].Item.Equals( NewSelectedItem ) ) )
                this.SubControls[i].IsSelected = false;
    }//RemoveSelectedItem
    public void ClearSelection()
    {
        for ( int i = 0; i < this.SubControls.Count; i++ )
            this.SubControls[i].IsSelected = false;
    }//ClearSelection
    public void SetAllSelected()
    {
        for ( int i = 0; i < this.SubControls.Count; i++ )
            this.SubControls[i].IsSelected = true;
    }//SetAllSelected
    public void ClearItems()
    {
        for ( int i = 0; i < this.SubControls.Count; i++ )
            this.SubControls[i].SetItem( default( ItemType ) );

        this.SubControls.Clear();
    }//ClearItems
    public void AddItem( ItemType Item )
    {
        ZenmevelButtonToggle_KeyboardNavigable<ItemType> child = new ZenmevelButtonToggle_KeyboardNavigable<ItemType>();
        this.SubControls.Add( child );
        child.SetItem( Item );
    }//AddItem
    /// <summary>
    /// Use this to see if the given item is selected
    /// </summary>
    public bool GetIsItemSelected( ItemType Item )
    {
        // Returns the state of the first matching child only; later duplicates are ignored.
        for ( int i = 0; i < this.SubControls.Count; i++ )
            if ( (this.SubControls[i].Item == null && Item == null) ||
                (this.SubControls[i].Item != null && Item != null && this.SubControls[i].Item.Equals( Item ) ) )
                return this.SubControls[i].IsSelected;

        return false;
    }//GetIsItemSelected

    /// <summary>
    /// Use this if you just want the selected items held by this control!
    /// </summary>
    public IEnumerable<ItemType> GetSelectedItems()
    {
        // Lazy iterator: the selection is read while enumerating, so changes made before the
        // enumeration finishes show up in it.
        for ( int i = 0; i < this.SubControls.Count; i++ )
            if ( this.SubControls[i].IsSelected )
                yield return this.SubControls[i].Item;
    }//GetSelectedItems


    /// <summary>
    /// Use this if you just want the first selected item held by this control!
    /// If there's not one, this will be the default value for the item!
    /// </summary>
    public ItemType GetFirstSelectedItemOrNull()
    {
        for ( int i = 0; i < this.SubControls.Count; i++ )
            if ( this.SubControls[i].IsSelected )
                return this.SubControls[i].Item;

        // The default for a value-type ItemType is not null, so it cannot be told apart from a
        // selected default item.
        return default( ItemType );
    }//GetFirstSelectedItemOrNull

    /// <summary>
    /// how many items we have, which are currently selected
    /// </summary>
    public int SelectedItemCount
    {
        get
        {
            int tempTotal = 0;
            for ( int i = 0; i < this.SubControls.Count; i++ )
                if ( this.SubControls[i].IsSelected )
                    tempTotal++;
            return tempTotal;
        }
    }//SelectedItemCount
    /// <summary>
    /// how many items we have total
    /// </summary>
    public int TotalItemCount
    {
        get
        {
            return this.SubControls.Count;
        }
    }//TotalItemCount

    public void SetSizePerItem( ZenmevelSize SizePerItem )
    {
        this.sizePerItem = SizePerItem;
    }

    public void SetItemClickedDelegate( ZenmevelButtonSetItemClickedReversible<ItemType> NewItemClickedDelegate )
    {
        this.itemClickedDelegate = NewItemClickedDelegate;
    }

    /// <summary>
    /// If this is not set, the buttons show the item's ToString text
    /// </summary>
    public void SetItemToGUIContentDelegate( ZenmevelButtonSetItemToGUIContentDelegate<ItemType> NewItemToGUIContentDelegate )
    {
        this.itemToGUIContentDelegate = NewItemToGUIContentDelegate;
    }
    public void SetItemMouseoverDelegate( ZenmevelButtonSetItemMouseoverDelegate<ItemType> NewItemMouseoverDelegate )
    {
        this.itemMouseoverDelegate = NewItemMouseoverDelegate;
    }
    #endregion

}//ZenmevelButtonToggleSet_KeyboardNavigable
