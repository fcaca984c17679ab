/*
 * Defines the shared base for every on-screen control in this window system: subclasses supply
 * input handling and drawing, and this class holds the common state. A control keeps its rectangle
 * relative to its parent window in childBounds and turns it into screen coordinates only when a
 * parent rectangle is passed in. Hover handling runs through TryMouseoverEvent. It asks the global
 * GUI manager whether an expanded dropdown covers the point, raises the game-wide clickable-cursor
 * flag, and then fires any mouseover callback set with SetMouseoverDelegate.
 */
using System;
using System.Runtime;

using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

public abstract class AbstractZenmevelControl
{
  public abstract void OnPreShow();
  public abstract void OnInput(Vector3 MousePositionFromTopLeft);
  public abstract void Render(Rect ParentZenmevelRectangle, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft);
  public abstract void RenderNonGUI(UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft);


  public AbstractZenmevelWindow LastDrawnInWindow = null;

  /// <summary>
  /// Position is relative to the parent window's top-left; width and height are used as they stand.
  /// </summary>
  public Rect childBounds = new Rect(0f, 0f, 0f, 0f);
  public int RestrictExpandedDropdownToBeAboveThisY = -1;
  public bool IsDropdown = false;
  public bool IsVisible = true;
  public bool IsEnabled = true;
  public bool CanReceiveMouseInput = true;

  private ZenmevelControlMouseoverDelegate mouseoverDelegate = null;

  protected AbstractZenmevelControl()
  {
  }


  public void SetBounds(Rect NewBounds)
  {
    this.childBounds = NewBounds;
  }

  public void SetWidth(float NewWidth)
  {
    // Changes only the width, so the x and y offset set earlier stay in place.
    this.childBounds.width = NewWidth;
  }
  public void SetHeight(float NewHeight)
  {
    this.childBounds.height = NewHeight;
  }

  /// <summary>
  /// Shifts the relative rectangle by the parent's origin; parent at (100,50) and childBounds
  /// (10,20,80,26) give (110,70,80,26).
  /// </summary>
  protected Rect GetBounds(Rect ParentZenmevelRectangle)
  {
    return new Rect(ParentZenmevelRectangle.xMin + this.childBounds.xMin, ParentZenmevelRectangle.yMin + this.childBounds.yMin, this.childBounds.width, this.childBounds.height);
  }

  public void SetMouseoverDelegate(ZenmevelControlMouseoverDelegate NewMouseoverDelegate)
  {
    this.mouseoverDelegate = NewMouseoverDelegate;
  }
  /// <summary>
  /// Returns true only when the point is over this control and not hidden under another control's
  /// open dropdown.
  /// </summary>
  protected bool TryMouseoverEvent(Rect AbsoluteControlBounds, Vector3 MousePositionFromTopLeft, bool CountAsClickableElement)
  {
    if (!AbsoluteControlBounds.Contains(MousePositionFromTopLeft))
      return false;

    // An expanded dropdown drawn over this control takes the hover, unless this control is that
    // dropdown.
    if ( ZenmevelGUIManager.Instance.ExpandedDropdown != null &&
         ZenmevelGUIManager.Instance.ExpandedDropdown != this &&
         ZenmevelGUIManager.Instance.ExpandedDropdownWindowBounds.Contains(MousePositionFromTopLeft)
        )
      return false;

    // This flag is set only after both hit tests pass, so hovering covered or outside areas never
    // marks the cursor as over something clickable.
    if ( CountAsClickableElement )
      Game.Instance.MouseCursorWasOverClickableElementSinceLastCheck = true;

    // With no delegate set, the hit still counts and true is returned.
    if (this.mouseoverDelegate == null)
      return true;

    this.mouseoverDelegate();
    return true;
  }
  public virtual void HandleMouseWheel(float MouseWheelDelta)
  {
  }
  /// <summary>
  /// The base returns false and does nothing; subclasses that scroll override it.
  /// </summary>
  public virtual bool HandleMouseWheel(float MouseWheelDelta, Vector2 MousePositionFromTopLeftIncludingScrollOffsetCurrent)
  {
    return false;
  }
}
