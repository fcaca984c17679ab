/*
 * Shows a list of text segments at a fixed screen spot, one group at a time. A group is a segment
 * plus the following segments flagged ShowsImmediatelyAfterPrior. Update reveals the current
 * group's segments in order, Render draws a background panel sized to that group and then stacks
 * the visible text downward, and TryAdvance reports whether every segment agrees to move on.
 * CurrentMinSegmentShow marks where the current group starts; segments before it are no longer
 * drawn.
 */
using System;
using System.Collections.Generic;

//Zenmevel

public class SceneTextDisplay
{
    public readonly List<SceneTextDisplaySegment> Segments;
    public readonly BitmapFontType TextFont;
    public readonly int Width;
    public readonly int LocationX;
    public readonly int LocationY;
    public readonly bool ShowBackground;

    /// <summary>
    /// Index of the first segment in the current group; Reset returns it to 0.
    /// </summary>
    public int CurrentMinSegmentShow = 0;

    public SceneTextDisplay(List<SceneTextDisplaySegment> Segments, BitmapFontType TextFont, int Width,
        int LocationX, int LocationY, bool ShowBackground )
    {
        this.Segments = Segments;
        this.TextFont = TextFont;
        this.Width = Width;
        this.LocationX = LocationX;
        this.LocationY = LocationY;
        this.ShowBackground = ShowBackground;
    }

    /// <summary>
    /// Walks from the group start, making the start segment and each following chained segment
    /// visible. The walk stops at a segment that would begin a new group or whose own Update
    /// returns false.
    /// </summary>
    public void Update()
    {
        int CurrentIndex = 0;
        foreach (SceneTextDisplaySegment STDS in Segments)
        {
            if (CurrentMinSegmentShow <= CurrentIndex)
            {
                if (!STDS.CurrentIsVisible)
                {
                    if (CurrentIndex <= CurrentMinSegmentShow || STDS.ShowsImmediatelyAfterPrior)
                        STDS.CurrentIsVisible = true;
                    else
                        break;
                }

                // A visible segment that starts its own group moves the group start forward to it,
                // which hides every segment before it.
                if ( STDS.CurrentIsVisible && ! STDS.ShowsImmediatelyAfterPrior && 
                    CurrentMinSegmentShow < CurrentIndex )
                    CurrentMinSegmentShow = CurrentIndex;

                if (!STDS.Update(TextFont, Width))
                    break;
            }
            CurrentIndex++;
        }
    }

    /// <summary>
    /// Stops at the first segment that refuses, so later segments are not asked on this call.
    /// </summary>
    public bool TryAdvance()
    {
        int CurrentIndex = 0;
        foreach ( SceneTextDisplaySegment STDS in Segments )
        {
            if (CurrentIndex > CurrentMinSegmentShow)
                CurrentIndex = CurrentMinSegmentShow;
            if (!STDS.TryAdvance())
                return false;
            CurrentIndex++;
        }
        return true;
    }

    public void Reset()
    {
        CurrentMinSegmentShow = 0;
        foreach (SceneTextDisplaySegment STDS in Segments)
            STDS.Reset();
    }

    public void Render(UnityRenderer R)
    {
        int X = LocationX;
        int Y = LocationY;
        int index;
        if (ShowBackground)
        {
            int innerWidth = 0;
            int innerHeight = 0;
            index = 0;
            while (index < Segments.Count)
            {
                SceneTextDisplaySegment STDS = Segments[index];
                if (CurrentMinSegmentShow <= index)
                {
                    // The panel covers only the current group: segments of 120 by 20 and 80 by 14
                    // give a panel of 130 by 34.
                    if (CurrentMinSegmentShow < index && !STDS.ShowsImmediatelyAfterPrior)
                    {
                        break;
                    }
                    STDS.EnsureHasSetSize(TextFont, Width);
                    if (STDS.TextSize.Width > innerWidth)
                        innerWidth = STDS.TextSize.Width;
                    innerHeight += STDS.TextSize.Height;
                }
                index++;
            }

            R.Draw9PartSprite(Game.defPanelTextWhite, X, Y, innerWidth + 10, innerHeight, true,
                DrawIn.ScreenUnits, ColorMath.White, DrawLayer.CutsceneGUIAndText);
        }

        index = 0;
        foreach ( SceneTextDisplaySegment STDS in Segments )
        {
            // Partly typed text is cut to CurrentCharactersDisplayed, and each drawn segment
            // pushes the next one down by its height.
            if (STDS.CurrentIsVisible && CurrentMinSegmentShow <= index && STDS.CurrentCharactersDisplayed > 0)
            {
                R.DrawSpriteText(STDS.CurrentCharactersDisplayed >= STDS.Text.Length ? STDS.Text : STDS.Text.Substring(0, STDS.CurrentCharactersDisplayed),
                    X, Y, 14f, STDS.TextInnerColor, TextFont, DrawIn.ScreenUnits, DrawLayer.CutsceneGUIAndText);
                Y += STDS.TextSize.Height;
            }

            index++;
        }
    }
}
