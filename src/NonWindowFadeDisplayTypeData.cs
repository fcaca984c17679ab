/*
 * Fades in on-screen elements that are not windows, keeping one fade state for each display type
 * in a static lookup. Each frame, IncrementDrawCycle advances a cycle counter. Fade is called
 * while drawing: it marks a type as shown in this cycle and applies its current fade to a color.
 * UpdateAllNonSim raises the fade amount of each shown type toward 1. A type not drawn in the
 * current or previous cycle has its fade amount reset to 0, so it fades in again the next time it
 * appears.
 */
using System;
using UnityEngine;

public class NonWindowFadeDisplayTypeData
{
    public static int LastFrameDrawCycle = 0;
    public static int CurrentFrameDrawCycle = 0;
    public static NonWindowFadeDisplayTypeData[] Lookup = new NonWindowFadeDisplayTypeData[(int) NonWindowFadeDisplayType.Length];

    public NonWindowFadeDisplayType Type;
    public int MostRecentDisplayedFrameDrawCycle = 0;
    public float FadeInAmount = 0f;
    /// <summary>
    /// This is the fade amount gained per second of game time. The default of 3 reaches full in
    /// about a third of a second; the message and dialogue types set to 9 reach it in about a
    /// ninth.
    /// </summary>
    public float FadeSpeed = 3f;

    public NonWindowFadeDisplayTypeData(NonWindowFadeDisplayType Type)
    {
        this.Type = Type;

        switch ( this.Type )
        {
            case NonWindowFadeDisplayType.MessageNPC:
                this.FadeSpeed = 9f;
                break;
            case NonWindowFadeDisplayType.MessageDeadCharacter:
                this.FadeSpeed = 9f;
                break;
            case NonWindowFadeDisplayType.MessageFoundBag:
                this.FadeSpeed = 9f;
                break;
            case NonWindowFadeDisplayType.MessageEntrance:
                this.FadeSpeed = 9f;
                break;
            case NonWindowFadeDisplayType.DialogueNPC:
                this.FadeSpeed = 9f;
                break;
            case NonWindowFadeDisplayType.TextInterjection:
                this.FadeSpeed = 9f;
                break;
        }
    }

    public static Color Fade(NonWindowFadeDisplayType Type, Color Color)
    {
        // Length acts as a no-fade value and returns the color as given.
        if ( Type == NonWindowFadeDisplayType.Length ) return Color;

        NonWindowFadeDisplayTypeData data = Lookup[(int) Type];
        data.MostRecentDisplayedFrameDrawCycle = NonWindowFadeDisplayTypeData.CurrentFrameDrawCycle;
        // Once the type is fully faded in, the color passes through unchanged.
        if ( data.FadeInAmount < 1f ) return ColorMath.FromAlphaAndColor( Color, data.FadeInAmount );
        return Color;
    }

    public void UpdateNonSim()
    {
        // Two cycles are checked so that a type drawn last frame but not yet this frame keeps its
        // fade. The value -1 never matches a cycle, since the counter stays between 0 and 200.
        if ( this.MostRecentDisplayedFrameDrawCycle != NonWindowFadeDisplayTypeData.LastFrameDrawCycle
                && this.MostRecentDisplayedFrameDrawCycle != NonWindowFadeDisplayTypeData.CurrentFrameDrawCycle )
        {
            //reset it, as it wasn't displayed last frame or this frame
            this.MostRecentDisplayedFrameDrawCycle = -1;
            this.FadeInAmount = 0f;
            return;
        }

        if ( this.FadeInAmount < 1f )
        {
            // For example, at speed 9 and 0.05 seconds per update, the amount goes 0.45, 0.9, then
            // 1.35, which is clamped to 1.
            this.FadeInAmount += this.FadeSpeed * World.Instance.GetGameDeltaTime( false );
            if ( this.FadeInAmount > 1f ) this.FadeInAmount = 1f;
        }
    }

    public static void Initialize()
    {
        NonWindowFadeDisplayTypeData data;
        for ( NonWindowFadeDisplayType type = NonWindowFadeDisplayType.MessageNPC ; type < NonWindowFadeDisplayType.Length ; type++ )
        {
            data = new NonWindowFadeDisplayTypeData( type );
            NonWindowFadeDisplayTypeData.Lookup[(int)type] = data;
        }
    }

    public static void UpdateAllNonSim()
    {
        NonWindowFadeDisplayTypeData data;
        for ( NonWindowFadeDisplayType type = NonWindowFadeDisplayType.MessageNPC; type < NonWindowFadeDisplayType.Length; type++ )
        {
            data = NonWindowFadeDisplayTypeData.Lookup[(int) type];
            data.UpdateNonSim();
        }
    }

    public static void IncrementDrawCycle()
    {
        NonWindowFadeDisplayTypeData.LastFrameDrawCycle = NonWindowFadeDisplayTypeData.CurrentFrameDrawCycle;
        NonWindowFadeDisplayTypeData.CurrentFrameDrawCycle++;
        // The counter runs from 0 through 200 and then wraps to 0.
        if ( NonWindowFadeDisplayTypeData.CurrentFrameDrawCycle > 200 ) NonWindowFadeDisplayTypeData.CurrentFrameDrawCycle = 0;
    }
}
