/*
 * Provides a text input that draws a static look while idle and becomes a live Unity
 * immediate-mode text field only while it is the GUI manager's active textbox. OnInput decides
 * activation from clicks. RenderNonGUI draws the idle frame and caches the bounds, and Render then
 * draws the live field in those bounds, so Render needs a prior RenderNonGUI. Each Render pass
 * runs the typed text through the chosen validation, keeps it only if it passes, and reports any
 * change to OnChangeDelegate with the old and new text. No textbox can become active while a
 * dropdown list is open.
 */
using System;
using System.Linq;
using UnityEngine;

public class ZenmevelTextbox : AbstractZenmevelControl {
#region Members
    private Rect lastAdjustedScreenBounds;
    /// <summary>
    /// Holds the accepted text only; rejected edits never reach it.
    /// </summary>
    private string content = "";
    /// <summary>
    /// 0 or less means no limit. Otherwise a value is accepted only if it is shorter than this, so
    /// with 10 the text holds at most 9 characters.
    /// </summary>
    public int MaxTextLength = 0;
    public bool IsPasswordField = false;
    public bool IsMultiline = false;
    private ZenmevelTextboxValidationType validationType = ZenmevelTextboxValidationType.NONE;
    /// <summary>
    /// When set, it is asked for the bound on each integer edit, and values outside it are
    /// rejected.
    /// </summary>
    private ZenmevelIntegerForTextboxDelegate minimumValueDelegate = null;
    private ZenmevelIntegerForTextboxDelegate maximumValueDelegate = null;
    public OnChangeDelegate OnChangeDelegate = null;

    private bool ShouldSetFocusOnNextRender = false;
    /// <summary>
    /// Counts down by one per active Render; while it is above zero the caret is moved to the end
    /// of the text.
    /// </summary>
    private int SetCursorToEndOfControlOnNextNumberOfRenders = 0;

    /// <summary>
    /// Static and shared by all instances; only the active textbox draws a live field, so the one
    /// name identifies it.
    /// </summary>
    private static string CurrentActiveTextboxName = "onlytextbox";
    /// <summary>
    /// When true, a click elsewhere does not deactivate the box, and Render reactivates it whenever
    /// it is idle and no popup is due.
    /// </summary>
    public bool ShouldAlwaysBecomeActiveTextboxWhenVisible = false;
#endregion
#region Constructor
    public ZenmevelTextbox () {
        }
#endregion
#region Public Methods
    /// <summary>
    /// Stored as given, bypassing validation and length limits, and without calling
    /// OnChangeDelegate.
    /// </summary>
    public void SetText(string NewText) {
        content = NewText;
        }
    public string GetText() {
        // For integer fields the text is parsed again: "007" returns "7", while "", "-" or any
        // unparsable text returns "0".
        if ( ValidationType == ZenmevelTextboxValidationType.INTEGER ) {
            int ret;
            if ( int.TryParse( content, out ret ) )
                return ret.ToString();
            return "0";
            }
        else if ( ValidationType == ZenmevelTextboxValidationType.SERIALIZATION_SAFE_TEXT ) {
            return content;
            }
        else
            return content;
        }

    public ZenmevelTextboxValidationType ValidationType {
        get { return validationType; }
        set { validationType = value; }
        }

    public ZenmevelIntegerForTextboxDelegate MinimumValueDelegate {
        get { return minimumValueDelegate; }
        set { minimumValueDelegate = value; }
        }

    public ZenmevelIntegerForTextboxDelegate MaximumValueDelegate {
        get { return maximumValueDelegate; }
        set { maximumValueDelegate = value; }
        }

#endregion
#region AbstractZenmevelControl Methods
    public void SetFocus() {
        SetAsActiveTextbox();
        }
    public override void OnPreShow () {
        }

    public override void OnInput ( Vector3 MousePositionFromTopLeft ) {
        // While a dropdown list is open, this box gives up active status and ignores clicks.
        if ( ZenmevelGUIManager.Instance.ExpandedDropdown != null ) {
            if ( ZenmevelGUIManager.Instance.ActiveTextbox == this )
                ZenmevelGUIManager.Instance.ActiveTextbox = null;
            }
        else {
            if ( lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) ) {
                // A press inside the bounds activates the box; SetAsActiveTextbox refuses if it is
                // already active.
                if(ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseDown && ZenmevelGUIManager.Instance.ActiveTextbox != this) 
                    SetAsActiveTextbox();
                }
            else {
                // A press outside deactivates the box, unless it is set to stay active.
                if ( !ShouldAlwaysBecomeActiveTextboxWhenVisible ) {
                    if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseDown && ZenmevelGUIManager.Instance.ActiveTextbox == this )
                        ZenmevelGUIManager.Instance.ActiveTextbox = null;
                    }
                }
            TryMouseoverEvent( lastAdjustedScreenBounds, MousePositionFromTopLeft, false );
            }
        }

    /// <summary>
    /// Does nothing if the box is already active or a dropdown is open; otherwise it becomes the
    /// manager's active textbox and arms 20 renders of caret-to-end.
    /// </summary>
    public void SetAsActiveTextbox() {
        if ( ZenmevelGUIManager.Instance.ActiveTextbox == this ) //already being textboxed
            return;
        if ( ZenmevelGUIManager.Instance.ExpandedDropdown != null ) //as long as dropdown is open, no.
            return;
        ZenmevelGUIManager.Instance.ActiveTextbox = this;
        ShouldSetFocusOnNextRender = true;
        SetCursorToEndOfControlOnNextNumberOfRenders = 20;
        }

    public override void RenderNonGUI(UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft ) {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedScreenBounds = GetBounds( ParentBounds );
        lastAdjustedScreenBounds = adjustedScreenBounds;

        // Only the idle box is drawn here; while active, Render's live field covers the same
        // bounds. The frame is inset 7 and 8 pixels, and a password shows one '*' per character.
        if ( ZenmevelGUIManager.Instance.ActiveTextbox != this ) {
			R.Draw9PartSprite(Game.defTextbox, Mathf.RoundToInt(adjustedScreenBounds.x + 7), Mathf.RoundToInt(adjustedScreenBounds.y + 8), Mathf.RoundToInt(adjustedScreenBounds.width - 16), Mathf.RoundToInt(adjustedScreenBounds.height - 16), true, DrawIn.ScreenUnits, DrawColor, DrawLayer);
			Game.Instance.renderer.DrawSpriteText( IsPasswordField ? new string( '*', content.Length ) : content, (int)Mathf.Round( adjustedScreenBounds.x + 6 ), (int)Mathf.Round( adjustedScreenBounds.y - 2 ), 14, ColorMath.MenuTextColor * DrawColor, BitmapFontType.ZektonWhiteSmall, DrawIn.ScreenUnits, DrawLayer );
            }
        }

    public override void Render ( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft ) {
        if ( ZenmevelGUIManager.Instance.ActiveTextbox == this ) {
            // The live field takes the shared name so focus can be checked and forced by name
            // below.
            GUI.SetNextControlName( CurrentActiveTextboxName );
            // Kept to tell whether this pass changed the accepted text.
            string oldContent = content;
               
            string val = "";
            if ( IsPasswordField )
                val = GUI.PasswordField( lastAdjustedScreenBounds, content, '*' );
            else if ( IsMultiline )
                val = GUI.TextArea( lastAdjustedScreenBounds, content );
            else
                val = GUI.TextField( lastAdjustedScreenBounds, content );

            string r = GUI.GetNameOfFocusedControl();
            // If keyboard focus is elsewhere, it is pulled back to this field and the caret
            // countdown restarts at 20.
            if ( r != CurrentActiveTextboxName ) {
                GUI.FocusControl( CurrentActiveTextboxName );
                SetCursorToEndOfControlOnNextNumberOfRenders = 20;
                }

            ShouldSetFocusOnNextRender = false;

            if ( SetCursorToEndOfControlOnNextNumberOfRenders > 0 ) {
                // Reads the TextEditor state for the keyboard-focused control and moves its caret
                // to the end; a null state is skipped but still uses up one count.
                TextEditor te = (TextEditor)GUIUtility.GetStateObject( typeof( TextEditor ), GUIUtility.keyboardControl );
                if ( te != null ) {
                    te.MoveTextEnd();
                    }
                SetCursorToEndOfControlOnNextNumberOfRenders--;
                }

            // When disabled, the field still shows, but typed text is never accepted.
            if ( IsEnabled ) {
                switch ( ValidationType ) {
                    case ZenmevelTextboxValidationType.NONE:
                        if ( MaxTextLength <= 0 || val.Length < MaxTextLength )
                            content = val;
                        break;
                    case ZenmevelTextboxValidationType.INTEGER:
                        // Empty and a lone "-" are stored as typed; neither parses, so the steps
                        // below leave them in place.
                        if ( val == "" )
                            content = "";
                        else if ( val == "-" ) //user may be in the middle of typing a negative number or clearing "0" to replace it with a digit
                            content = "-";
                        int num;
                        // A parsed value outside the bounds is dropped and the previous text
                        // stays; with a maximum of 100, typing 150 after 15 leaves 15. Accepted
                        // numbers are stored in normal form, so "+5" becomes "5".
                        if ( int.TryParse( val, out num ) ) {
                            if ( MinimumValueDelegate != null && num < MinimumValueDelegate( this ) ) {
                                break;
                                }
                            if ( MaximumValueDelegate != null && num > MaximumValueDelegate( this ) ) {
                                break;
                                }
                            content = num.ToString();
                            }
                        break;
                    case ZenmevelTextboxValidationType.SERIALIZATION_SAFE_TEXT:
                        // Letters and digits, including non-Latin ones as char.IsLetterOrDigit
                        // judges them, plus space, hyphen and underscore pass; any other character
                        // rejects the whole new value.
                        if ( MaxTextLength <= 0 || val.Length < MaxTextLength ) {
                            char theChar;
                            bool foundProblem = false;
                            for ( int i = 0; i < val.Length; i++ ) {
                                theChar = val[i];
                                if ( !char.IsLetterOrDigit( theChar ) ) {
                                    switch ( theChar ) {
                                        case ' ': //allow space
                                        case '-': //allow hyphen
                                        case '_': //allow underscore
                                            break;
                                        default:
                                            foundProblem = true;
                                            break;
                                        }
                                    }
                                if ( foundProblem )
                                    break;
                                }
                            if ( !foundProblem )
                                content = val;
                            }
                        break;
                    default:
                        break;
                    }
                }
            // Fires once per pass, and only when the accepted text actually changed.
            if ( oldContent != content && OnChangeDelegate != null )
                OnChangeDelegate( oldContent, content );

            }
        else {
            // Reactivation waits while Popup.Instance reports that it will be drawn on the next
            // GUI frame.
            if ( ShouldAlwaysBecomeActiveTextboxWhenVisible && !Popup.Instance.ShouldBeDrawnNextGUIFrame ) //if we're forcing it to be always active, clearly SHOW it always when we can
                SetAsActiveTextbox();
            }
        }

#endregion
    }
