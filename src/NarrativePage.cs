/*
 * Holds one cutscene page: its images, text, text box placement, opt-out settings, music and
 * group, plus a typewriter-style reveal counter. Pages are built only through Create or
 * DeserializeFrom, and both end by calling SetBackgroundImage so the named images are loaded
 * before any render. NarrativeSceneHandler advances NumberOfCharactersToShow and calls RenderPage,
 * which draws the background, the optional top-center image and the text cut to that many
 * characters. SerializeTo and DeserializeFrom must keep the same field order, with two fields
 * gated by world version, and QueueUnloadImages hands the loaded images back to the handler when
 * the page leaves.
 */
using UnityEngine;
using System;

/// <summary>
/// A single page of a cutscene, as played back by NarrativeSceneHandler.
/// </summary>
public class NarrativePage
{
    public string BackgroundImageName = "";
    public string TopCenterImageName = "";
    public string Text = "";
    /// <summary>
    /// X and Y are measured from the screen's bottom-left corner; RenderPage flips Y into top-down
    /// coordinates before drawing.
    /// </summary>
    public ZenmevelRectangle TextAreaWithXYFromBottomLeft;
    public NarrativeBackgroundBoxStyle TextBackgroundBox;
    public OptOutType OptOutType;
    public string OptOutString = "";
    public NarrativeGUILayoutStyle GUILayout;
    public MusicTypeData Music;

    public NarrativePageGroup Group = NarrativePageGroup.None;

    public GameImage BackgroundImage;
    public GameImage TopCenterImage;
    /// <summary>
    /// Cached bounds of the top-center image's non-transparent pixels; the all-zero rectangle means
    /// not yet measured, so RenderPage measures on first draw.
    /// </summary>
    private ZenmevelRectangle topCenterNonTransparentBounds = ZenmevelRectangle.AllZerosInstance;

    /// <summary>
    /// Typewriter state, not serialized: time carried over toward the next revealed character, and
    /// how many characters of Text are currently shown.
    /// </summary>
    public float SecondsSinceLastCharacterAdded;
    public int NumberOfCharactersToShow;

    /// <summary>
    /// RenderPage sets this to true and then back to false whenever the shown text was cut short,
    /// so true means the whole text was drawn on the last render.
    /// </summary>
    public bool DrewFullTextLastFrame;

    /// <summary>
    /// At 0.03 seconds per character, a 0.1 second tick reveals three characters and carries about
    /// 0.01 seconds into the next tick.
    /// </summary>
    public const float SECONDS_PER_CHARACTER = .03f;

    public const float TextSize = 14f;
    public const BitmapFontType TextFont = BitmapFontType.ZektonWhiteBoldForParagraphs;

    /// <summary>
    /// Restarts the reveal from zero characters without touching the page's content.
    /// </summary>
    public void ResetNonsimStuff()
    {
        this.SecondsSinceLastCharacterAdded = 0f;
        this.NumberOfCharactersToShow = 0;
        this.DrewFullTextLastFrame = false;
    }

    /// <summary>
    /// Private so pages come only from Create or DeserializeFrom, both of which load images
    /// afterwards.
    /// </summary>
    private NarrativePage()
    {
    }

    public static NarrativePage Create( string BackgroundImageName, string Text,
            ZenmevelRectangle TextAreaWithXYFromBottomLeft, NarrativeBackgroundBoxStyle TextBackgroundBox,
            OptOutType OptOutType, NarrativeGUILayoutStyle GUILayout, MusicTypeData Music, string OptOutString,
            NarrativePageGroup Group )
    {
        NarrativePage page = new NarrativePage();
        page.BackgroundImageName = BackgroundImageName;
        page.Text = Text;
        page.TextAreaWithXYFromBottomLeft = TextAreaWithXYFromBottomLeft;
        page.TextBackgroundBox = TextBackgroundBox;
        page.OptOutType = OptOutType;
        page.GUILayout = GUILayout;
        page.Music = Music;
        page.OptOutString = OptOutString;
        page.Group = Group;

        page.SetBackgroundImage();

        return page;
    }
    /// <summary>
    /// Returns the page itself so the call can chain after Create; SetBackgroundImage runs again so
    /// the new top-center image is loaded, and the background image is loaded again too when its
    /// name is non-empty.
    /// </summary>
    public NarrativePage SetTopCenterImageName( string Value )
    {
        this.TopCenterImageName = Value;

        this.SetBackgroundImage();

        return this;
    }
    /// <summary>
    /// Writes fields in the exact order DeserializeFrom reads them; Music goes out as its Type
    /// number and comes back through MusicTypeData.Lookup, so that table must be indexed by the
    /// type value.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer,
        bool IsForSendingOverNetwork )
    {
        Buffer.AddItem( BackgroundImageName );
        Buffer.AddItem(this.TopCenterImageName);
        Buffer.AddItem( Text );
        Buffer.AddItem( TextAreaWithXYFromBottomLeft.X );
        Buffer.AddItem( TextAreaWithXYFromBottomLeft.Y );
        Buffer.AddItem( TextAreaWithXYFromBottomLeft.Width );
        Buffer.AddItem( TextAreaWithXYFromBottomLeft.Height );
        Buffer.AddItem( (int) TextBackgroundBox );
        Buffer.AddItem( (int) OptOutType );
        Buffer.AddItem( (int) GUILayout );
        Buffer.AddItem( (int) Music.Type );
        Buffer.AddItem( OptOutString );
        Buffer.AddItem( (int)Group );
    }
    public static NarrativePage DeserializeFrom(
        ZenmevelDeserializationBuffer InputBuffer,
        bool IsLoadingFromNetwork,
        WorldSerializationVersion DeserializingWorldVersion )
    {
        NarrativePage entry = new NarrativePage();
        entry.BackgroundImageName = InputBuffer.ReadString();
        // Saves older than NarrativePageTopCenterImageAdded lack this string, so the name stays
        // empty and no top-center image loads.
        if(DeserializingWorldVersion >= WorldSerializationVersion.NarrativePageTopCenterImageAdded)
            entry.TopCenterImageName = InputBuffer.ReadString();
        entry.Text = InputBuffer.ReadString();
        entry.TextAreaWithXYFromBottomLeft.X = InputBuffer.ReadInt32();
        entry.TextAreaWithXYFromBottomLeft.Y = InputBuffer.ReadInt32();
        entry.TextAreaWithXYFromBottomLeft.Width = InputBuffer.ReadInt32();
        entry.TextAreaWithXYFromBottomLeft.Height = InputBuffer.ReadInt32();
        entry.TextBackgroundBox = (NarrativeBackgroundBoxStyle)InputBuffer.ReadInt32();
        entry.OptOutType = (OptOutType)InputBuffer.ReadInt32();
        entry.GUILayout = (NarrativeGUILayoutStyle)InputBuffer.ReadInt32();
        entry.Music = MusicTypeData.Lookup[InputBuffer.ReadInt32()];
        entry.OptOutString = InputBuffer.ReadString();
        // Saves older than NarrativePagesList lack the group, leaving it at
        // NarrativePageGroup.None.
        if (DeserializingWorldVersion >= WorldSerializationVersion.NarrativePagesList )
            entry.Group = (NarrativePageGroup)InputBuffer.ReadInt32();

        entry.SetBackgroundImage();

        return entry;
    }


    /// <summary>
    /// Loads each image only when its name is non-empty, prefixing the Narrative/ folder; a page
    /// whose names are empty keeps null images, which RenderPage then skips.
    /// </summary>
    private void SetBackgroundImage()
    {
        if (BackgroundImageName != "")
        {
            const string BACKGROUND_IMAGE_FOLDER = "Narrative/";
            this.BackgroundImage = Game.Instance.LoadImage( BACKGROUND_IMAGE_FOLDER + BackgroundImageName, 1920,
                CompressionType.AlwaysCompressed, UnityEngine.TextureWrapMode.Clamp );
        }
        if (TopCenterImageName != "")
        {
            const string BACKGROUND_IMAGE_FOLDER = "Narrative/";
            this.TopCenterImage = Game.Instance.LoadImage(BACKGROUND_IMAGE_FOLDER + TopCenterImageName, 512,
                CompressionType.AlwaysCompressed, UnityEngine.TextureWrapMode.Clamp);
        }

    }

    public void RenderPage(UnityRenderer R)
    {
        DrewFullTextLastFrame = true;

        //draw background first
        if (BackgroundImage != null)
        {
            // A background smaller than 1920 by 1080 in either dimension is drawn centered on top
            // of Game.imgMainMenu, which is drawn first as the whole-screen background; larger
            // images are drawn as the whole-screen background themselves.
            if(BackgroundImage.SpriteWidth < 1920 || BackgroundImage.SpriteHeight < 1080){
                Game.Instance.DrawSingleWholeScreenBackgroundImage(R, Game.imgMainMenu,
                    DrawLayer.PreGUI_FreestandingStuffBySeries);
                Game.Instance.DrawSingleScreenBackgroundImageCentered(R, BackgroundImage, ColorMath.White,
                    DrawLayer.PreGUI_FreestandingStuffBySeries);
            }
            else
                Game.Instance.DrawSingleWholeScreenBackgroundImage( R, BackgroundImage, DrawLayer.PreGUI_FreestandingStuffBySeries );
        }

        if (TopCenterImage != null)
        {
            // Bounds are measured once; if the image has no opaque pixels the result stays
            // all-zero, so the measurement repeats each frame and the image is never drawn.
            if( topCenterNonTransparentBounds.Equals( ZenmevelRectangle.AllZerosInstance ) )
                topCenterNonTransparentBounds = ColorMath.FindBoundsOfNonTransparentPixels( TopCenterImage );

            if (!topCenterNonTransparentBounds.Equals( ZenmevelRectangle.AllZerosInstance ))
            {
                Game.Instance.DrawSingleScreenBackgroundImageCentered(R, 25, 220, TopCenterImage, ColorMath.White, topCenterNonTransparentBounds, Game.defPanelDark, DrawLayer.MetaMapNodeFactionIcons_High_BySeries);
            }
        }

        //then the text
        if (Text.Length > 0)
        {
            string textToDraw = Text;
            // NumberOfCharactersToShow may exceed the length once the reveal finishes; only a
            // smaller count truncates the text and clears DrewFullTextLastFrame.
            if (NumberOfCharactersToShow < textToDraw.Length)
            {
                textToDraw = textToDraw.Substring(0, NumberOfCharactersToShow);
                this.DrewFullTextLastFrame = false;
            }

            Sprite9PartMeshDefinition textBackgroundBoxMeshDef = null;
            // Styles other than Normal and Dark leave the mesh null, so no box is drawn behind the
            // text.
            switch (TextBackgroundBox)
            {
                case NarrativeBackgroundBoxStyle.Normal:
                    textBackgroundBoxMeshDef = Game.defPanel;
                    break;
                case NarrativeBackgroundBoxStyle.Dark:
                    textBackgroundBoxMeshDef = Game.defPanelDark;
                    break;
                default :
                    break;
            }
            int textX = this.TextAreaWithXYFromBottomLeft.X;
            switch (this.GUILayout)
            {
                case NarrativeGUILayoutStyle.Center:
                    // Center layout ignores the stored X: ActualWidth 1920 and Width 800 give
                    // textX 560.
                    textX = (Game.Instance.ActualWidth - this.TextAreaWithXYFromBottomLeft.Width) / 2;
                    break;
                default:
                    break;
            }
            // Converts the bottom-left-based Y to a top edge: ActualHeight 1080, Y 100 and Height
            // 200 give textY 780.
            int textY = Game.Instance.ActualHeight - this.TextAreaWithXYFromBottomLeft.Y - this.TextAreaWithXYFromBottomLeft.Height;
            int textWidth = this.TextAreaWithXYFromBottomLeft.Width;
            int textHeight = this.TextAreaWithXYFromBottomLeft.Height;

            if (textBackgroundBoxMeshDef != null)
                R.Draw9PartSprite(textBackgroundBoxMeshDef, textX, textY, textWidth, textHeight, true,
                    DrawIn.ScreenUnits, ColorMath.White, DrawLayer.CutsceneGUIAndText);

            // Wraps to Width minus 20, so with the text drawn 10 units in from the left edge, 10
            // units also remain free on the right.
            R.MeasureAndWordWrapSpriteText(ref textToDraw, textWidth - 20, TextFont, TextSize);
            R.DrawSpriteText(textToDraw, textX + 10, textY + 10, textWidth, textHeight, TextSize,
                ColorMath.White, TextFont, SpriteText.Alignment_Type.Left, DrawIn.ScreenUnits,
                DrawLayer.CutsceneGUIAndText);
        }
    }

    /// <summary>
    /// Unloads nothing itself; it adds each non-null image to NarrativeSceneHandler's shared list
    /// for later unloading.
    /// </summary>
    public void QueueUnloadImages()
    {
        if (this.BackgroundImage != null)
            NarrativeSceneHandler.ImagesToUnloadWhenNotInNarrativePlayback.Add(this.BackgroundImage);
        if (this.TopCenterImage != null)
            NarrativeSceneHandler.ImagesToUnloadWhenNotInNarrativePlayback.Add(this.TopCenterImage);
    }
}
