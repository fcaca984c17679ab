using System;
using UnityEngine;

/// <summary>
/// A single button that you click and it does stuff.
/// It shows an optional image, main text, secondary text and error text.
/// </summary>
public class ZenmevelCraftingButton : AbstractZenmevelControl
{
    private Rect lastAdjustedScreenBounds;
    /// <summary>
    /// The text to show in the large white area
    /// </summary>
    public string MainText = "";
    /// <summary>
    /// If set, will be shown at the same position as the main text, offset by SecondaryTextXOffset
    /// </summary>
    public string SecondaryText = "";
    /// <summary>
    /// The text to show in the smaller red text
    /// </summary>
    public string ErrorText = "";
    /// <summary>
    /// The image to use
    /// </summary>
    public IGameImage Image = null;
    /// <summary>
    /// if set, this overrides the image size
    /// </summary>
    public float ImageScale = -1f;
    /// <summary>
    /// The style to use for the button when it's selected
    /// </summary>
    public Sprite9PartMeshDefinition SelectedStyle = Game.defButtonHighlighted;
    /// <summary>
    /// The style to use for the button when it's unselected
    /// </summary>
    public Sprite9PartMeshDefinition UnselectedStyle = Game.defButton;
    /// <summary>
    /// The font to use for the main text
    /// </summary>
    public BitmapFontType MainTextFont = BitmapFontType.ZektonWhiteBold;
    /// <summary>
    /// The size to use for the main text
    /// </summary>
    public float MainTextCharacterSize = 14.5f;
    /// <summary>
    /// An X offset to be used for the main text
    /// </summary>
    public int MainTextXOffset = 0;

    /// <summary>
    /// The color to use for the error text; this can be used to show you what you still need, etc
    /// </summary>
    public Color ErrorColor = ColorMath.LightRed;

    /// <summary>
    /// The font to use for the secondary text
    /// </summary>
    public BitmapFontType SecondaryTextFont = BitmapFontType.ZektonWhiteBold;
    /// <summary>
    /// The size to use for the secondary text
    /// </summary>
    public float SecondaryTextCharacterSize = 14.5f;
    /// <summary>
    /// An X offset to be used for the secondary text
    /// </summary>
    public int SecondaryTextXOffset = 0;

    /// <summary>
    /// If true, the button is down and will be released when the mouse is released
    /// </summary>
    public bool IsMouseDown=false;

    /// <summary>
    /// The delegate that is fired off when the button is clicked
    /// </summary>
    private ZenmevelButtonClickDelegate clickDelegate = null;

    public bool OmitMouseSupport = false;

    public void SetClickDelegate( ZenmevelButtonClickDelegate NewClickDelegate )
    {
        this.clickDelegate = NewClickDelegate;
    }

    public override void OnPreShow()
    {
        this.IsMouseDown = false;
    }//OnPreShow
    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        bool isControlActivated = false;
        if ( !this.OmitMouseSupport )
        {
            if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse &&
                ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown &&
                !this.IsMouseDown )
                isControlActivated = this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft );
        }

        isControlActivated = CanReceiveMouseInput && isControlActivated;

        if ( ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress == this )
        {
            isControlActivated = true;
            ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = null;
        }

        isControlActivated = IsEnabled && isControlActivated;

        if ( isControlActivated )
        {
            this.IsMouseDown = true;
            if ( this.clickDelegate != null )
            {
                // The click is handed to the GUI manager to be called later instead of being run
                // here; the flag is true only for a right mouse button.
                ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled(this.clickDelegate, ZenmevelMouseInput.Instance.ExtendedUseEvent.button == 1);
            }
            else
                Game.Instance.PlaySound( "Buzz", SoundType.Interface );
        }
        else if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp )
        {
            this.IsMouseDown = false;
        }

        // With OmitMouseSupport set, the button reacts only to keyboard confirm and raises no
        // mouseover events.
        if ( !this.OmitMouseSupport )
            TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft, CanReceiveMouseInput && IsEnabled && this.clickDelegate != null );
    }//OnInput
    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor,
            Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );

        Rect bounds = GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = bounds;

        bool drawSelected;
        if ( ZenmevelGUIManager.Instance.GetDoesThisControlHaveKeyboardFocus( this ) )
            drawSelected = true;
        else
            drawSelected = false;


        // Only keyboard focus selects the highlighted style; a null style means no background is
        // drawn.
        Sprite9PartMeshDefinition style = drawSelected ? this.SelectedStyle : this.UnselectedStyle;
        if ( style != null )
            R.Draw9PartSprite( style, Mathf.RoundToInt( bounds.x ), Mathf.RoundToInt( bounds.y ),
                    Mathf.RoundToInt( bounds.width ), Mathf.RoundToInt( bounds.height ), true, DrawIn.ScreenUnits,
                    DrawColor, DrawLayer );
        if ( this.Image != null )
        {
            if ( this.ImageScale > 0 )
            {
                // Vertical centring uses childBounds height, not the bounds just computed: height
                // 64 with a 32-high sprite at scale 0.5 gives y = 32 - 8 = 24.
                float y = this.childBounds.height / 2 - this.Image.SpriteHeight * this.ImageScale / 2;

                // The image is drawn 10 units in from the left and always white, ignoring
                // DrawColor.
                Game.Instance.renderer.DrawImageScaled( this.Image,
                Mathf.RoundToInt( bounds.x + 10 ), Mathf.RoundToInt( bounds.y + y ),
                ColorMath.White, ShaderType.Normal, 0.0f, 0.0f, this.ImageScale,
                DrawFrom.UpperLeftScreen, DrawLayer );
            }
            else
            {
                float y = this.childBounds.height / 2 - this.Image.SpriteHeight / 2;

                Game.Instance.renderer.DrawImage( this.Image,
                Mathf.RoundToInt( bounds.x + 10 ), Mathf.RoundToInt( bounds.y + y ),
                DrawFrom.UpperLeftScreen, DrawLayer );
            }
        }

        // Text starts 72 units in to leave room for the image and wraps at the width minus 82; a
        // null MainText is not equal to "" and would be passed on.
        if ( this.MainText != "" )
        {
            Game.Instance.renderer.DrawSpriteText( this.MainText, (int)Mathf.Round( bounds.x + 72f ) +this.MainTextXOffset, (int)Mathf.Round( bounds.y + 16f ),
                Mathf.RoundToInt( bounds.width - 82 ), 100000, this.MainTextCharacterSize,
                ColorMath.MenuTextColor, this.MainTextFont, DrawIn.ScreenUnits, DrawLayer );

            // Error text appears 30 units below the main text and only when main text is present.
            if ( this.ErrorText != "" )
            {
                Game.Instance.renderer.DrawSpriteText( this.ErrorText, (int)Mathf.Round( bounds.x + 72f ) + this.MainTextXOffset, (int)Mathf.Round( bounds.y + 46f ),
                    Mathf.RoundToInt( bounds.width - 82 ), 100000, 11.0f,
                    this.ErrorColor, BitmapFontType.ZektonWhiteBold, DrawIn.ScreenUnits, DrawLayer );
            }
        }

        if ( this.SecondaryText != "" )
        {
            // Secondary text shares the main text's top line, so different X offsets are needed to
            // keep the two from overlapping.
            Game.Instance.renderer.DrawSpriteText( this.SecondaryText, (int)Mathf.Round( bounds.x + 72f ) + this.SecondaryTextXOffset, (int)Mathf.Round( bounds.y + 16f ),
                Mathf.RoundToInt( bounds.width - 82 ), 100000, this.SecondaryTextCharacterSize,
                ColorMath.MenuTextColor, this.SecondaryTextFont, DrawIn.ScreenUnits, DrawLayer );
        }
    }//RenderNonGUI
    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        //do nothing;
    }//Render

}//ZenmevelCraftingButton
