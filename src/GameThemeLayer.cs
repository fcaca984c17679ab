using System.Collections.Generic;

/// <summary>
/// One layer of a theme's backdrop: a named group of sprites that can be hidden, drawn below the
/// background tiles, and scrolled as a whole. A new layer adds itself to its theme.
/// </summary>
public class GameThemeLayer
{
    public readonly GameTheme Theme;
    public readonly List<GameThemeSprite> Sprites = new List<GameThemeSprite>();
    public bool IsVisible = true;
    public bool IsDrawnBelowBackground = false;
    public string LayerName = "";
    public ScrollingDirection ScrollDirection = ScrollingDirection.None;
    /// <summary>
    /// Scroll speed in hundredths of a pixel per update: 50 moves the layer half a pixel each time.
    /// </summary>
    public int ScrollSpeedRaw = 0;
    public bool IsCutsceneDrawnHere = false;
    public bool IsSkippedDuringCutscene = false;

    /// <summary>
    /// How far the layer has scrolled, kept within one theme width and height; sprites wrap around
    /// with it.
    /// </summary>
    public float ScrollOffsetX = 0f;
    public float ScrollOffsetY = 0f;

    public GameThemeLayer( GameTheme Theme )
    {
        this.Theme = Theme;
        Theme.Layers.Add( this );
    }

    public void Update()
    {
        float step = ScrollSpeedRaw / 100f;
        switch ( ScrollDirection )
        {
            case ScrollingDirection.Up:
                ScrollOffsetY -= step;
                break;
            case ScrollingDirection.Down:
                ScrollOffsetY += step;
                break;
            case ScrollingDirection.Left:
                ScrollOffsetX -= step;
                break;
            case ScrollingDirection.Right:
                ScrollOffsetX += step;
                break;
        }
        ScrollOffsetX %= GameTheme.THEME_WIDTH;
        ScrollOffsetY %= GameTheme.THEME_HEIGHT;

        foreach ( GameThemeSprite sprite in Sprites )
            sprite.Update();
    }
}
