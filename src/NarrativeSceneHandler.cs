/*
 * Drives cutscene playback over World.Instance.QueuedNarrativePages, whose first entry is the page
 * on screen; playback counts as active whenever that list is non-empty. DoNarrativeStepLogic
 * advances that page's text reveal and RenderNarrative draws it, while AdvanceToNextPage,
 * ClearAllPagesOfCurrentGroup and End remove pages from the front or all of them, queuing each
 * removed page's images for unloading.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class NarrativeSceneHandler
{
    /// <summary>
    /// Filled by NarrativePage.QueueUnloadImages with the images of pages that left the queue.
    /// </summary>
    public static List<GameImage> ImagesToUnloadWhenNotInNarrativePlayback = new List<GameImage>();

    public static bool GetIsActive()
    {
        return World.Instance.QueuedNarrativePages.Count > 0;
    }

    public static void DoNarrativeStepLogic()
    {
        if ( World.Instance.QueuedNarrativePages.Count <= 0 )
            return;

        NarrativePage firstPage = World.Instance.QueuedNarrativePages[0];

        float effectiveDeltaTime = World.Instance.GetGameDeltaTime( false );

        firstPage.SecondsSinceLastCharacterAdded += effectiveDeltaTime;

        // Loops rather than adding one, so a long frame reveals several characters at once; only
        // the current page advances.
        while (firstPage.SecondsSinceLastCharacterAdded >= NarrativePage.SECONDS_PER_CHARACTER)
        {
            firstPage.SecondsSinceLastCharacterAdded -= NarrativePage.SECONDS_PER_CHARACTER;
            firstPage.NumberOfCharactersToShow++;
        }
    }

    public static void RenderNarrative( UnityRenderer R )
    {
        if (World.Instance.QueuedNarrativePages.Count <= 0)
            return;

        // Checks the background image of every queued page, including pages not yet shown;
        // top-center images are not checked here.
        for (int i = 0; i < World.Instance.QueuedNarrativePages.Count; i++)
        {
            if (World.Instance.QueuedNarrativePages[i].BackgroundImage != null)
                World.Instance.QueuedNarrativePages[i].BackgroundImage.CheckIfNeedsToLoad();
        }

        World.Instance.QueuedNarrativePages[0].RenderPage( R );
    }

    public static void End()
    {
        for (int i = 0; i < World.Instance.QueuedNarrativePages.Count; i++)
        {
            World.Instance.QueuedNarrativePages[i].QueueUnloadImages();
        }

        World.Instance.QueuedNarrativePages.Clear();
    }

    public static void AdvanceToNextPage()
    {
        if (World.Instance.QueuedNarrativePages.Count > 0)
        {
            World.Instance.QueuedNarrativePages[0].QueueUnloadImages();
            World.Instance.QueuedNarrativePages.RemoveAt( 0 );
        }
    }

    /// <summary>
    /// Removes the leading run of queued pages that share the first page's group.
    /// </summary>
    public static void ClearAllPagesOfCurrentGroup()
    {
        if (World.Instance.QueuedNarrativePages.Count > 0)
        {
            NarrativePageGroup group = World.Instance.QueuedNarrativePages[0].Group;
            for ( int i = 0; i < World.Instance.QueuedNarrativePages.Count; i++)
            {
                if ( World.Instance.QueuedNarrativePages[i].Group != group )
                    break;

                // After RemoveAt(i) the next page shifts into slot i, so i-- keeps checking the
                // same slot; the loop thus always inspects index 0 until a different group or an
                // empty list ends it.
                World.Instance.QueuedNarrativePages[i].QueueUnloadImages();
                World.Instance.QueuedNarrativePages.RemoveAt( i );
                i--;
            }
        }
    }
}
