using UnityEngine;

/// <summary>
/// A GUI element that holds a SINGLE item with its selection state.
/// You generally wouldn't use this outside of an ZenmevelButtonToggleSet_KeyboardNavigable,
/// which draws it and handles its input.
/// </summary>
public class ZenmevelButtonToggle_KeyboardNavigable<ItemType> : AbstractZenmevelControl
{
    public ItemType Item = default( ItemType );
    public bool IsSelected = false;

    #region Abstract methods that must be implemented
    public override void OnPreShow()
    {

    }//OnPreShow
    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {

    }//OnInput


    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor,
                                            Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
    }//RenderNonGUI
    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        //do nothing;
    }//Render
    #endregion

    #region Setters and Getters
    /// <summary>
    /// Assigning an item always clears its selection, so callers must reselect after replacing
    /// items.
    /// </summary>
    public void SetItem( ItemType Item )
    {
        this.Item = Item;
        this.IsSelected = false;
    }
    public void ClearSelection()
    {
        this.IsSelected = false;
    }//ClearSelection
    #endregion
}//ZenmevelButtonToggle_KeyboardNavigable
