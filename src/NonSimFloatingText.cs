/*
 * Text that drifts up the screen for a fixed lifetime and then expires. Create builds it,
 * UpdateNonSim advances it each frame and reports whether it is still alive, and Render draws it
 * centered on LocationCenter using a cached size.
 */
using UnityEngine;

public class NonSimFloatingText {
    public Vector2 LocationCenter;
    public readonly string Text;
    public readonly BitmapFontType FontType;
    public readonly float CharacterSize;
    public Color Color;
    private float MovementSpeedY;
    private float TimeToLive;
    private DrawLayer Layer;

    public DrawIn DrawIn = global::DrawIn.GameUnits;

    private NonSimFloatingText(string Text, BitmapFontType FontType, float CharacterSize, float MovementSpeedY, float TimeToLive, DrawLayer Layer) {
        this.Text = Text;
        this.FontType = FontType;
        this.CharacterSize = CharacterSize;
        this.MovementSpeedY = MovementSpeedY;
        this.TimeToLive = TimeToLive;
        this.Layer = Layer;
    }

    public static NonSimFloatingText Create(string Text, BitmapFontType FontType, float CharacterSize, float MovementSpeedY, float TimeToLive, DrawLayer Layer) {
        return new NonSimFloatingText(Text, FontType, CharacterSize, MovementSpeedY, TimeToLive, Layer);
    }


    private bool haveComputedSize = false;
    private ZenmevelSize computedSize = ZenmevelSize.ZeroZeroInstance;
    /// <summary>
    /// The size is measured once on the first call and reused afterwards. This holds because the
    /// text, font and character size are read-only.
    /// </summary>
    public ZenmevelSize GetSize(UnityRenderer R) {
        if(!haveComputedSize) {
            computedSize = R.MeasureSpriteText(Text, FontType, CharacterSize);
            haveComputedSize = true;
        }
        return computedSize;
    }

    /// <summary>
    /// Y decreases as the text moves, so a positive speed makes it rise. Returns false once the
    /// lifetime reaches zero or below, telling the owner the text has expired.
    /// </summary>
    public bool UpdateNonSim() {
        LocationCenter.y -= MovementSpeedY * World.Instance.GetGameDeltaTime(false);
        TimeToLive -= World.Instance.GetGameDeltaTime(false);
        if (TimeToLive <= 0) return false;
        return true;
    }

    public void Render(UnityRenderer R) {
        ZenmevelSize size = GetSize(R);
        // Converts the center point into a top-left corner using integer halving, so a width of 75
        // gives an offset of 37.
        R.DrawSpriteText(Text, Mathf.RoundToInt(LocationCenter.x - (size.Width >> 1)), Mathf.RoundToInt(LocationCenter.y - (size.Height >> 1)),
            CharacterSize, Color, FontType, SpriteText.Alignment_Type.Center, DrawIn, Layer);
    }
}
