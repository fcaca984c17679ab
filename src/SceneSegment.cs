/*
 * Groups one step of a cutscene: its theme, its theme offset target, an optional auto-advance
 * delay, and the text and sprite displays shown together. Cutscene asks it whether every text
 * display can advance, updates its text on each fixed step, and resets it on start and end.
 */
using System.Collections.Generic;

//Zenmevel

public class SceneSegment
{
    public readonly GameTheme Theme;
    public readonly string OverrideMusicTrackName;
    /// <summary>
    /// In seconds; a negative value turns off auto-advance.
    /// </summary>
    public readonly float SecondsUntilAutoAdvance;
    public readonly int ThemeOffsetX = 0;
    public readonly int ThemeOffsetY = 0;
    public readonly bool JumpToThemeOffset = false;
    public readonly List<SceneTextDisplay> TextDisplays = new List<SceneTextDisplay>();
    public readonly List<SceneSpriteDisplay> SpriteDisplays = new List<SceneSpriteDisplay>();

    public SceneSegment( GameTheme Theme, string OverrideMusicTrackName,
        float SecondsUntilAutoAdvance, int ThemeOffsetX, int ThemeOffsetY, bool JumpToThemeOffset )
    {
        this.Theme = Theme;
        this.OverrideMusicTrackName = OverrideMusicTrackName;
        this.SecondsUntilAutoAdvance = SecondsUntilAutoAdvance;
        this.ThemeOffsetX = ThemeOffsetX;
        this.ThemeOffsetY = ThemeOffsetY;
        this.JumpToThemeOffset = JumpToThemeOffset;
    }

    public void Update()
    {
        foreach (SceneTextDisplay STD in TextDisplays)
            STD.Update();
    }

    /// <summary>
    /// Asks every display even after one refuses, so each still gets its TryAdvance call; the
    /// result is true only when all agree.
    /// </summary>
    public bool TryAdvance()
    {
        bool returnValue = true;
        foreach (SceneTextDisplay STD in TextDisplays)
        {
            if (!STD.TryAdvance())
                returnValue = false;
        }
        return returnValue;
    }

    public void Reset(bool ShouldPreload)
    {
        foreach (SceneTextDisplay STD in TextDisplays)
            STD.Reset();

        // Cutscene.Start passes true to preload images; End passes false, which only resets the
        // text.
        if ( ShouldPreload )
        {
            if (Theme != null)
                Theme.LoadThemeImages(true);

            foreach (SceneSpriteDisplay SSD in SpriteDisplays)
                SSD.PreloadImages();
        }
    }

    public void ClearTransitionalData()
    {
        foreach ( SceneSpriteDisplay SSD in SpriteDisplays )
            SSD.ClearTransitionalData();
    }
}
