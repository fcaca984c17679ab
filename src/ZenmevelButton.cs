/*
 * A clickable screen button that draws a stack of optional images and one or two text labels, and
 * turns mouse presses, releases and keyboard confirm presses into queued calls to its delegates.
 * RenderNonGUI computes the screen bounds each frame, stores them in lastAdjustedScreenBounds and
 * registers the control for input on its draw layer; OnInput then hit-tests against those stored
 * bounds. Text measurement is cached in FontDrawOffset and OverlayFontDrawOffset and only redone
 * when SetText, SetFont or SetOverlayText put those offsets back to the -100000 sentinel.
 * IsMouseDown is shared by both methods' paths and links a press to its later release.
 */
using UnityEngine;

public class ZenmevelButton : AbstractZenmevelControl {
    /// <summary>
    /// Preset sizes and spacings for callers laying out buttons; none of these constants is read by
    /// this class's own methods.
    /// </summary>
    public const int DEFAULT_TAB_WIDTH = 140;

    public const int DEFAULT_TAB_HEIGHT = 26;
    public const int DEFAULT_LINE_HEIGHT = 26;
    public const int DEFAULT_PARTIAL_HEIGHT = 34;
    public const int DEFAULT_FULL_BUTTON_WIDTH = 190;
    public const int DEFAULT_FULL_BUTTON_HEIGHT = 40;

    public const int FREESTANDING_SPACER_X = 45;
    public const int FREESTANDING_SPACER_Y = 15;

    public const int FREESTANDING_LARGE_WIDTH = 200;
    public const int FREESTANDING_LARGE_HEIGHT = 60;
    public const int FREESTANDING_SMALL_WIDTH = 134;
    public const int FREESTANDING_SMALL_HEIGHT = 44;

    private string text;
    /// <summary>
    /// Cached line-broken form of text, filled only on the render pass that remeasures a
    /// word-wrapped button.
    /// </summary>
    private string wordWrappedText;

    public IGameImage UnderlayImage;
    public IGameImage UnderlayImageToUseWhenHighlighted;
    public IGameImage MiddleImage;
    public IGameImage MiddleImage2;
    public IGameImage MiddleImage3;
    public IGameImage MiddleImage4;
    public IGameImage OverlayImage;
    public IGameImage OverlayImage2;
    public IGameImage OverlayImageToUseWhenHighlighted;

    /// <summary>
    /// Bounds from the most recent RenderNonGUI pass, which OnInput hit-tests against. Until the
    /// first render it is a zero-size rect, whose Contains is false for every point, so no click
    /// can land.
    /// </summary>
    public Rect lastAdjustedScreenBounds;

    public bool OverlayTextUsesDrawColorAlso = true;
    private string overlayText = "";
    public Color OverlayTextColor = ColorMath.MenuTextColor;
    public ZenmevelPoint OverlayTextOffset = ZenmevelPoint.Create(0, 0);
    /// <summary>
    /// An X of -100000 marks the overlay text as not yet measured; RenderNonGUI measures and
    /// centres it on the next pass and stores the result here.
    /// </summary>
    private ZenmevelPoint OverlayFontDrawOffset = ZenmevelPoint.Create(-100000, -100000);
    private ZenmevelSize OverlayTextSize = ZenmevelSize.Create(0, 0);
    public BitmapFontType OverlayFontType = BitmapFontType.ZektonWhiteBold;
    public float OverlayCharacterSize = 14;

    public ZenmevelPoint UnderlayImageOffset = ZenmevelPoint.ZeroZeroPoint;
    public ZenmevelPoint UnderlayImageToUseWhenHighlightedOffset = ZenmevelPoint.ZeroZeroPoint;
    public bool IsMiddleImageCentered = true;
    public ZenmevelPoint MiddleImageOffset = ZenmevelPoint.ZeroZeroPoint;
    public bool IsMiddleImage2Centered = true;
    public ZenmevelPoint MiddleImage2Offset = ZenmevelPoint.ZeroZeroPoint;
    public bool IsMiddleImage3Centered = true;
    public ZenmevelPoint MiddleImage3Offset = ZenmevelPoint.ZeroZeroPoint;
    public bool IsMiddleImage4Centered = true;
    public ZenmevelPoint MiddleImage4Offset = ZenmevelPoint.ZeroZeroPoint;
    public ZenmevelPoint OverlayImageOffset = ZenmevelPoint.ZeroZeroPoint;
    public bool OverlayImageCenterBeforeOffset = false;
    public ZenmevelPoint OverlayImage2Offset = ZenmevelPoint.ZeroZeroPoint;
    public bool SkipAllDrawing = false;

    public bool IsMainTextWordWrapped = false;
    /// <summary>
    /// Any value above zero draws the chosen overlay image through the scaled draw call; the
    /// default -1 and any value at or below zero draw it at natural size.
    /// </summary>
    public float OverlayImageScale = -1;

    /// <summary>
    /// Multiplied into the incoming DrawColor at the start of each render, unless it is pure white,
    /// which would leave the colour unchanged.
    /// </summary>
    public Color DiffuseColor = Color.white;
    public Sprite9PartMeshDefinition SelectedStyle = Game.defButtonHighlighted;
    public Sprite9PartMeshDefinition UnselectedStyle = Game.defButton;
    public Color TextColor = ColorMath.MenuTextColor;
    public ZenmevelPoint TextOffset = ZenmevelPoint.Create(0, 0);
    public bool IsMainTextCentered = true;
    /// <summary>
    /// Same sentinel scheme as OverlayFontDrawOffset: the offset is worked out once and reused on
    /// every later frame until a setter resets it, so a change in bounds alone does not re-centre
    /// the text.
    /// </summary>
    private ZenmevelPoint FontDrawOffset = ZenmevelPoint.Create(-100000, -100000);
    /// <summary>
    /// When set, the main text is drawn at the top-left of the bounds plus TextOffset, ignoring the
    /// cached centring offset.
    /// </summary>
    public bool SuppressNormalFontDrawOffset = false;
    private ZenmevelSize TextSize = ZenmevelSize.Create(0, 0);
    public BitmapFontType FontType = BitmapFontType.ZektonWhiteBold;
    public float CharacterSize = 14;

    public bool IsRepeatButton = false;
    /// <summary>
    /// Set on an accepted press and cleared on release or OnPreShow; while it is set, further
    /// MouseDown events do not trigger again, and the non-repeat path keeps consuming mouse-down
    /// events.
    /// </summary>
    public bool IsMouseDown = false;
    /// <summary>
    /// Called with true when the triggering mouse event's button is 1, and false otherwise,
    /// including on keyboard confirm presses.
    /// </summary>
    private ZenmevelButtonClickDelegate clickDelegate = null;
    public ZenmevelButtonClickDelegate OnReleaseDelegate = null;
    public bool OmitMouseSupport = false;
    public bool OverridingIsHighlighted = false;

    public void SetFont(BitmapFontType NewFontType, float NewCharacterSize) {
        this.FontType = NewFontType;
        this.CharacterSize = NewCharacterSize;
        // A new font changes the text's measured size, so the cached offset is reset to force a
        // remeasure on the next render.
        this.FontDrawOffset = ZenmevelPoint.Create(-100000, -100000);
    }

    public string GetText() {
        return this.text;
    }

    public void SetText(string NewText) {
        this.text = NewText;
        // Resetting the offset also makes word-wrapped buttons re-wrap the new string on the next
        // render.
        this.FontDrawOffset = ZenmevelPoint.Create(-100000, -100000);
    }

    public void SetOverlayText(string NewText) {
        this.overlayText = NewText;
        this.OverlayFontDrawOffset = ZenmevelPoint.Create(-100000, -100000);
    }

    public void RevertTextColorToDefault() {
        this.TextColor = ColorMath.AlmostWhite;
    }

    public override void OnPreShow() {
        // Clears a press still recorded from before, so OnReleaseDelegate cannot fire for a
        // release that belongs to an earlier showing.
        this.IsMouseDown = false;
    }

    public override void OnInput(Vector3 MousePositionFromTopLeft) {
        // Repeat buttons queue the click delegate on the press itself, ignore keyboard confirm
        // presses and never call OnReleaseDelegate.
        if (this.IsRepeatButton) {
            bool hotInput = false;
            if (!this.OmitMouseSupport) {
                // Only a fresh MouseDown inside the last rendered bounds counts; while IsMouseDown
                // is still set, repeated down events are ignored until a MouseUp clears it.
                if (ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown && !this.IsMouseDown) {
                    hotInput = this.lastAdjustedScreenBounds.Contains(MousePositionFromTopLeft);
                }
            }
            hotInput = this.IsEnabled && this.CanReceiveMouseInput && hotInput;
            if (hotInput) {
                // The event is consumed so that other controls handling the same input do not also
                // react to the press.
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
                this.IsMouseDown = true;
                if (this.clickDelegate != null) {
                    ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled(this.clickDelegate, ZenmevelMouseInput.Instance.ExtendedUseEvent.button == 1);
                }
            }
            // A release lets go of the hold, so the next press counts again.
            if (ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp) {
                this.IsMouseDown = false;
            }
        } else {
            bool hotInput = false;
            if (!this.OmitMouseSupport) {
                if (ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown && !this.IsMouseDown) {
                    hotInput = this.lastAdjustedScreenBounds.Contains(MousePositionFromTopLeft);
                }
            }
            hotInput = this.CanReceiveMouseInput && hotInput;
            // A keyboard confirm aimed at this control counts as a press even with
            // OmitMouseSupport set or CanReceiveMouseInput false; the marker is cleared so it
            // fires once. IsEnabled is checked after, so a disabled button still swallows the
            // marker.
            if (ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress == this) {
                hotInput = true;
                ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = null;
            }
            hotInput = this.IsEnabled && hotInput;
            // While a press is held the down events keep being consumed, so the button owns the
            // mouse until release.
            if (hotInput || this.IsMouseDown)
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
            if (hotInput) {
                this.IsMouseDown = true;
                if (this.clickDelegate != null) {
                    // During a cutscene or narrative the delegate runs at once rather than being
                    // queued on the GUI manager.
                    if (Game.Instance.GetIsCutsceneOrNarrativeActive()) {
                        this.clickDelegate(ZenmevelMouseInput.Instance.ExtendedUseEvent.button == 1);
                    } else {
                        ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled(this.clickDelegate, ZenmevelMouseInput.Instance.ExtendedUseEvent.button == 1);
                    }
                }
            } else {
                // A release triggers OnReleaseDelegate only if this button recorded the press, so
                // releasing over a button pressed elsewhere does nothing here.
                if (ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp) {
                    if (this.IsMouseDown) {
                        if (this.OnReleaseDelegate != null) {
                            ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled(this.OnReleaseDelegate, ZenmevelMouseInput.Instance.ExtendedUseEvent.button == 1);
                        }
                        this.IsMouseDown = false;
                    }
                }
            }
        }
        // The mouseover call's last argument is true only when the button is enabled, accepts
        // mouse input and has a click delegate.
        if (!this.OmitMouseSupport) 
            this.TryMouseoverEvent(this.lastAdjustedScreenBounds, MousePositionFromTopLeft, (this.CanReceiveMouseInput && this.IsEnabled && this.clickDelegate != null));
    }

    public override void RenderNonGUI(UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft) {
        if (SkipAllDrawing)
            return;
        if (this.DiffuseColor != Color.white) {
            DrawColor *= this.DiffuseColor;
        }

        // Registering here, during drawing, is what puts the control in its layer's input
        // handling, so a button with SkipAllDrawing set returns before this step and is not
        // registered by this method.
        DelayedRenderer.RegisterControlForInputInLayer(DrawLayer, this);

        Rect adjustedScreenBounds = this.GetBounds(ParentBounds);
        lastAdjustedScreenBounds = adjustedScreenBounds;

        bool isSelected;
        // The button shows as selected when it holds keyboard focus or when
        // OverridingIsHighlighted forces it; that one flag picks the 9-part style, the underlay
        // variant and the overlay variant.
        if (ZenmevelGUIManager.Instance.GetDoesThisControlHaveKeyboardFocus(this)) {
            isSelected = true;
        } else {
            isSelected = false;
        }

        if (this.OverridingIsHighlighted) {
            isSelected = true;
        }
        Sprite9PartMeshDefinition toUse = isSelected ? this.SelectedStyle : this.UnselectedStyle;
        if (toUse != null) {
            R.Draw9PartSprite(toUse, Mathf.RoundToInt(adjustedScreenBounds.x), Mathf.RoundToInt(adjustedScreenBounds.y), Mathf.RoundToInt(adjustedScreenBounds.width), Mathf.RoundToInt(adjustedScreenBounds.height), true, DrawIn.ScreenUnits, DrawColor, DrawLayer);
        }

        // Drawing runs in this order: 9-part background, underlay, four middle images, main text,
        // overlay image, second overlay image, overlay text. The underlay and middle images are
        // drawn without DrawColor; the background, text and overlays take it.
        IGameImage imageToUse;
        ZenmevelPoint offsetToUse;
        if (isSelected) {
            // Unlike the overlay, the highlighted underlay does not fall back to UnderlayImage, so
            // a selected button with no highlighted underlay draws none.
            imageToUse = this.UnderlayImageToUseWhenHighlighted;
            offsetToUse = this.UnderlayImageToUseWhenHighlightedOffset;
        } else {
            imageToUse = this.UnderlayImage;
            offsetToUse = this.UnderlayImageOffset;
        }

        if (imageToUse != null) {
            float adjustmentToRenderXHere = offsetToUse.X;
            float adjustmentToRenderYHere = offsetToUse.Y;
            Game.Instance.renderer.DrawImage(imageToUse, Mathf.RoundToInt(adjustedScreenBounds.x + adjustmentToRenderXHere), Mathf.RoundToInt(adjustedScreenBounds.y + adjustmentToRenderYHere), DrawFrom.UpperLeftScreen, DrawLayer);
        }

        if (this.MiddleImage != null) {
            // Centring puts the sprite's middle on the middle of childBounds, then adds the
            // offset. For example, with width 140 and sprite width 40 the X shift is 70 - 20 = 50
            // before MiddleImageOffset.X.
            float adjustmentToRenderXHere = (this.IsMiddleImageCentered ? childBounds.width / 2 - this.MiddleImage.SpriteWidth / 2 : 0) + MiddleImageOffset.X;
            float adjustmentToRenderYHere = (this.IsMiddleImageCentered ? childBounds.height / 2 - this.MiddleImage.SpriteHeight / 2 : 0) + MiddleImageOffset.Y;
            Game.Instance.renderer.DrawImage(this.MiddleImage, Mathf.RoundToInt(adjustedScreenBounds.x + adjustmentToRenderXHere), Mathf.RoundToInt(adjustedScreenBounds.y + adjustmentToRenderYHere), DrawFrom.UpperLeftScreen, DrawLayer);
        
        }
        if (this.MiddleImage2 != null) {
            float adjustmentToRenderXHere = (this.IsMiddleImage2Centered ? childBounds.width / 2 - this.MiddleImage2.SpriteWidth / 2 : 0) + MiddleImage2Offset.X;
            float adjustmentToRenderYHere = (this.IsMiddleImage2Centered ? childBounds.height / 2 - this.MiddleImage2.SpriteHeight / 2 : 0) + MiddleImage2Offset.Y;
            Game.Instance.renderer.DrawImage(this.MiddleImage2, Mathf.RoundToInt(adjustedScreenBounds.x + adjustmentToRenderXHere), Mathf.RoundToInt(adjustedScreenBounds.y + adjustmentToRenderYHere), DrawFrom.UpperLeftScreen, DrawLayer);
        
        }
        if (this.MiddleImage3 != null) {
            float adjustmentToRenderXHere = (this.IsMiddleImage3Centered ? childBounds.width / 2 - this.MiddleImage3.SpriteWidth / 2 : 0) + MiddleImage3Offset.X;
            float adjustmentToRenderYHere = (this.IsMiddleImage3Centered ? childBounds.height / 2 - this.MiddleImage3.SpriteHeight / 2 : 0) + MiddleImage3Offset.Y;
            Game.Instance.renderer.DrawImage(this.MiddleImage3, Mathf.RoundToInt(adjustedScreenBounds.x + adjustmentToRenderXHere), Mathf.RoundToInt(adjustedScreenBounds.y + adjustmentToRenderYHere), DrawFrom.UpperLeftScreen, DrawLayer);
        
        }
        if (this.MiddleImage4 != null) {
            float adjustmentToRenderXHere = (this.IsMiddleImage4Centered ? childBounds.width / 2 - this.MiddleImage4.SpriteWidth / 2 : 0) + MiddleImage4Offset.X;
            float adjustmentToRenderYHere = (this.IsMiddleImage4Centered ? childBounds.height / 2 - this.MiddleImage4.SpriteHeight / 2 : 0) + MiddleImage4Offset.Y;
            Game.Instance.renderer.DrawImage(this.MiddleImage4, Mathf.RoundToInt(adjustedScreenBounds.x + adjustmentToRenderXHere), Mathf.RoundToInt(adjustedScreenBounds.y + adjustmentToRenderYHere), DrawFrom.UpperLeftScreen, DrawLayer);
        
        }

        if (this.text != null && this.text.Length > 0) {
            string textToRender = this.IsMainTextWordWrapped ? this.wordWrappedText : this.text;
            // Measurement happens only on the first render after a reset, so the size and centring
            // are fixed from the bounds at that moment.
            if (this.FontDrawOffset.X == -100000) {
                if (this.IsMainTextWordWrapped) {
                    textToRender = this.text;
                    // The wrap width is the rounded bounds width less 20, so a 140-wide button
                    // wraps at 120.
                    this.TextSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref textToRender, Mathf.RoundToInt(adjustedScreenBounds.width) - 20, this.FontType, this.CharacterSize);
                    this.wordWrappedText = textToRender;
                    this.FontDrawOffset = ZenmevelPoint.Create(
                        this.IsMainTextCentered ? (int)Mathf.Round((childBounds.width - this.TextOffset.X - this.TextSize.Width) / 2) : 0,
                        (int)Mathf.Round((childBounds.height - this.TextOffset.Y - this.TextSize.Height) / 2)
                    );
                } else {
                    this.TextSize = Game.Instance.renderer.MeasureSpriteText(textToRender, this.FontType, this.CharacterSize);
                    this.FontDrawOffset = ZenmevelPoint.Create(
                        this.IsMainTextCentered ? (int)Mathf.Round((childBounds.width - this.TextOffset.X - this.TextSize.Width) / 2) : 0,
                        (int)Mathf.Round((childBounds.height - this.TextOffset.Y - this.TextSize.Height) / 2)
                    );
                }
            }

            ZenmevelPoint fontDrawOffsetToUse = this.SuppressNormalFontDrawOffset ? ZenmevelPoint.ZeroZeroPoint : this.FontDrawOffset;
            // The text drops 2 extra units unless childBounds.height is exactly 26. It is tinted
            // by TextColor times DrawColor, which already includes DiffuseColor.
            Game.Instance.renderer.DrawSpriteText(textToRender, (int)Mathf.Round(adjustedScreenBounds.x + fontDrawOffsetToUse.X + this.TextOffset.X), (int)Mathf.Round(adjustedScreenBounds.y + fontDrawOffsetToUse.Y + TextOffset.Y + (childBounds.height == 26 ? 0 : 2)), this.CharacterSize, this.TextColor * DrawColor, this.FontType, DrawIn.ScreenUnits, DrawLayer);
        }

        imageToUse = this.OverlayImage;
        // The highlighted overlay is used only when the button is selected and that image exists;
        // otherwise OverlayImage is drawn, if set.
        if (isSelected && this.OverlayImageToUseWhenHighlighted != null)
            imageToUse = this.OverlayImageToUseWhenHighlighted;
        if (imageToUse != null) {
            float adjustmentToRenderXHere = this.OverlayImageOffset.X;
            float adjustmentToRenderYHere = this.OverlayImageOffset.Y;
            // Centring is added on top of OverlayImageOffset, so the offset shifts the image away
            // from the centre instead of from the top-left corner.
            if (this.OverlayImageCenterBeforeOffset) {
                adjustmentToRenderXHere += childBounds.width / 2 - imageToUse.SpriteWidth / 2;
                adjustmentToRenderYHere += childBounds.height / 2 - imageToUse.SpriteHeight / 2;
            }
            if (this.OverlayImageScale > 0)
                Game.Instance.renderer.DrawImageScaled(imageToUse, Mathf.RoundToInt(adjustedScreenBounds.x + adjustmentToRenderXHere), Mathf.RoundToInt(adjustedScreenBounds.y + adjustmentToRenderYHere), DrawColor, ShaderType.Normal, 0, 0, this.OverlayImageScale,  DrawFrom.UpperLeftScreen, DrawLayer);
            else
                Game.Instance.renderer.DrawImage(imageToUse, Mathf.RoundToInt(adjustedScreenBounds.x + adjustmentToRenderXHere), Mathf.RoundToInt(adjustedScreenBounds.y + adjustmentToRenderYHere), DrawColor, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer);
        }

        if (this.OverlayImage2 != null) {
            float adjustmentToRenderXHere = this.OverlayImage2Offset.X;
            float adjustmentToRenderYHere = this.OverlayImage2Offset.Y;
            // The second overlay has no highlighted variant and no centring; it sits at the
            // top-left of the bounds plus OverlayImage2Offset.
            Game.Instance.renderer.DrawImage(this.OverlayImage2, Mathf.RoundToInt(adjustedScreenBounds.x + adjustmentToRenderXHere), Mathf.RoundToInt(adjustedScreenBounds.y + adjustmentToRenderYHere), DrawColor, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer);
        }

        if (this.overlayText != null && this.overlayText.Length > 0) {
            if (this.OverlayFontDrawOffset.X == -100000) {
                
                // Overlay text is always centred in childBounds, with no wrapping; for width 140
                // and text width 60 the X offset is 40, before OverlayTextOffset is added.
                this.OverlayTextSize = Game.Instance.renderer.MeasureSpriteText(this.overlayText, this.OverlayFontType, this.OverlayCharacterSize);
                this.OverlayFontDrawOffset = ZenmevelPoint.Create(
                    (int)Mathf.Round((childBounds.width - this.OverlayTextSize.Width) / 2),
                    (int)Mathf.Round((childBounds.height - this.OverlayTextSize.Height) / 2)
                );
            }

            Game.Instance.renderer.DrawSpriteText(this.overlayText, 
                (int)Mathf.Round(adjustedScreenBounds.x + this.OverlayFontDrawOffset.X + this.OverlayTextOffset.X), 
                (int)Mathf.Round(adjustedScreenBounds.y + this.OverlayFontDrawOffset.Y + this.OverlayTextOffset.Y), 
                this.OverlayCharacterSize, this.OverlayTextUsesDrawColorAlso ? this.OverlayTextColor * DrawColor : this.OverlayTextColor, this.OverlayFontType, DrawIn.ScreenUnits, DrawLayer);
        }


    }

    public void SetClickDelegate(ZenmevelButtonClickDelegate NewClickDelegate) {
        // Replacing the delegate also changes whether the mouseover call in OnInput treats the
        // button as clickable, since it checks for a non-null delegate.
        this.clickDelegate = NewClickDelegate;
    }

    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft) {
        //do nothing, this should not use GUI renders!
    }
}
