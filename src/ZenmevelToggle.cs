using UnityEngine;

/// <summary>
/// A checkbox that you can click to change, usually with some label text
/// </summary>
public class ZenmevelToggle : AbstractZenmevelControl
{
    /// <summary>
    /// The bounds this control was last rendered at; used for mouse hit testing
    /// </summary>
    private Rect lastAdjustedScreenBounds;
    /// <summary>
    /// The backing value; use GetIsOn to get it
    /// </summary>
    private bool isOn = false;
    public BitmapFontType FontType = BitmapFontType.ZektonWhiteBold;
    public float CharacterSize = 14.0f;
    public int CharacterYOffset = -5;

    /// <summary>
    /// The backing value for the label; set via SetLabelText
    /// </summary>
    private string labelText = "";
    /// <summary>
    /// Called with the new value after isOn has been flipped; returning false flips it back and
    /// plays the buzz sound, so the toggle never stays in a state the delegate refused.
    /// </summary>
    private ZenmevelToggleChangedDelegate changedDelegate = null;

    /// <summary>
    /// Sets the value without calling the changed delegate
    /// </summary>
    public void SetIsOn(bool NewValue)
    {
        this.isOn = NewValue;
    }

    /// <summary>
    /// use this to get the current value
    /// </summary>
    public bool GetIsOn()
    {
        return this.isOn;
    }

    /// <summary>
    /// set this to change the label text
    /// </summary>
    public void SetLabelText( string NewLabelText )
    {
        this.labelText = NewLabelText;
    }

    public void SetChangedDelegate( ZenmevelToggleChangedDelegate NewChangedDelegate )
    {
        this.changedDelegate = NewChangedDelegate;
    }

    /// <summary>
    /// Set on activation and cleared only on a mouse-up event, so holding the button down cannot
    /// toggle the value again on later input passes.
    /// </summary>
    private bool IsMouseDown = false;
    public override void OnPreShow()
    {
        // Reset before showing so a release that happened while hidden does not leave the control
        // locked out of clicks.
        this.IsMouseDown = false;
    }//OnPreShow
    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        if ( !IsVisible )
            return;

        bool isControlActivated = false;
        if (ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse &&
            ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown &&
            !this.IsMouseDown)
            isControlActivated = this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft );

        // Mouse activation needs CanReceiveMouseInput, but the keyboard confirm check below is
        // applied after this and bypasses it.
        isControlActivated = CanReceiveMouseInput && isControlActivated;

        if ( ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress == this )
        {
            isControlActivated = true;
            // Cleared here so the same confirm press is handled by this control only once.
            ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = null;
        }

        // A disabled control ignores both mouse and keyboard activation, and the keyboard confirm
        // is still consumed above.
        isControlActivated = IsEnabled && isControlActivated;

        // The mouse-down is also consumed while the button is held, so controls underneath do not
        // react to the same press.
        if ( isControlActivated || this.IsMouseDown )
            ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();

        if ( isControlActivated )
        {
            this.IsMouseDown = true;

            this.isOn = !this.isOn;
            if ( this.changedDelegate != null )
            {
                if ( !this.changedDelegate( this.isOn ) )
                {
                    this.isOn = !this.isOn;
                    Game.Instance.PlaySound( "Buzz", SoundType.Interface );
                }
            }
        }
        else if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp )
        {
            this.IsMouseDown = false;
        }

        if ( CanReceiveMouseInput )
            TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft, CanReceiveMouseInput && IsEnabled );
    }//OnInput
    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, 
            Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        // Registering here ties this control's input to the layer it was drawn in during this
        // frame.
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );

        Rect bounds = GetBounds( ParentBounds );
        // Hit testing in OnInput uses these bounds, so a click is tested against the position from
        // the last render.
        this.lastAdjustedScreenBounds = bounds;

        R.DrawImage( isOn ? Game.guiToggleOn : Game.guiToggle,
            (int)Mathf.RoundToInt( bounds.x ), (int)Mathf.RoundToInt( bounds.y ),
            DrawFrom.UpperLeftScreen, DrawLayer );

        if ( this.labelText != null && this.labelText != "" )
        {
            // The label starts 20 units right of the box image and is moved vertically by
            // CharacterYOffset.
            R.DrawSpriteText( this.labelText,
                Mathf.RoundToInt( bounds.x + 20 ), Mathf.RoundToInt( bounds.y ) + CharacterYOffset, 
                this.CharacterSize, ColorMath.MenuTextColor * DrawColor, this.FontType, DrawIn.ScreenUnits, DrawLayer );
        }
    }//RenderNonGUI
    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        //do nothing;
    }//Render

}//ZenmevelToggle
