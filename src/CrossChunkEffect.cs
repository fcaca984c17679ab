/*
 * Fades the scene's light level between dark (0) and full (1), one effect at a time, and keeps the
 * latest level, direction and finished flag in static fields that outlive each effect.
 * UpdateNonSim advances one effect and copies those values into the statics.
 * SetRenderVariablesFromLastCrossChunkEffect then turns the statics into the renderer's diffuse
 * tint and text alpha.
 */
using UnityEngine;




public class CrossChunkEffect
{
    public bool IsFadingOut = false;
    public float CurrentPercentLight = 0f;
    public bool HasFinished = false;

    public int InitialFramesSkipped = 0;

    public string SoundToPlayOnStart = "";

    public CrossChunkEffect(bool IsFadingOut)
    {
        this.IsFadingOut = IsFadingOut;
        // Starting from the shared last level keeps the light continuous when one effect follows
        // another; a fade-in created after a fade-out stopped at 0.3 starts at 0.3.
        this.CurrentPercentLight = LastPercentLight;
    }


    /// <summary>
    /// Returns a boolean to say if it is finished.  If this returns true, don't bother trying to use it
    /// </summary>
    public bool UpdateNonSim()
    {
        // A fade-in waits while Game.Instance.RemainingItems is above zero. This early return also
        // skips recording the statics, so the renderer keeps the previous effect's values.
        if ( !this.IsFadingOut && Game.Instance.RemainingItems > 0 )
            return false;
        // The first 10 calls past the wait only count, holding the level steady.
        if ( this.InitialFramesSkipped < 10 )
        {
            this.InitialFramesSkipped++;
        }
        else
        {
            if ( this.SoundToPlayOnStart != "" )
            {
                Game.Instance.PlaySound( this.SoundToPlayOnStart, SoundType.GeneralSound );
                this.SoundToPlayOnStart = "";
            }

            if ( this.IsFadingOut )
            {
                // At 8 units per second a full fade takes 0.125 s of game time; with a delta of
                // 0.02 each call moves 0.16, so the level reaches 0 on the seventh step and is
                // clamped there.
                this.CurrentPercentLight -= 8f * World.Instance.GetGameDeltaTime( false );
                if ( this.CurrentPercentLight <= 0f )
                {
                    this.CurrentPercentLight = 0f;
                    this.HasFinished = true;
                }
            }
            else
            {
                this.CurrentPercentLight += 8f * World.Instance.GetGameDeltaTime( false );
                if ( this.CurrentPercentLight >= 1f )
                {
                    this.CurrentPercentLight = 1f;
                    this.HasFinished = true;
                }
            }
        }
        LastPercentLight = this.CurrentPercentLight;
        LastWasFadingOut = this.IsFadingOut;
        LastHasFinished = this.HasFinished;
        return this.HasFinished;
    }

    public static void UpdateStaticNonSim()
    {
        if ( Game.Instance.QueuedCrossChunkEffects.Count > 0 )
        {
            TimeSinceWasLastFinished = 0f;
        }
        else
            TimeSinceWasLastFinished = 0f;
    }

    private static float LastPercentLight = 0f;
    public static bool LastWasFadingOut = true;
    private static bool LastHasFinished = false;

    public static float TimeSinceWasLastFinished = 0f;

    public static void SetRenderVariablesFromLastCrossChunkEffect()
    {
        // Only a finished fade-in restores normal rendering; every other state, including a
        // finished fade-out, keeps the gray tint at the last level.
        if ( LastHasFinished && !LastWasFadingOut )
        {
            LastPercentLight = 1f;
            Game.Instance.renderer.BaseUseDiffuseAlternative = false;
            Game.Instance.renderer.DiffuseAlternative = ColorMath.White;
            Game.Instance.renderer.TextAlpha = 1f;
        }
        else
        {
            if ( Game.Instance.QueuedCrossChunkEffects.Count == 0 )
                return;

            if ( Game.Instance.renderer == null )
                Game.Instance.renderer = new UnityRenderer();
            float Light = LastPercentLight;
            Game.Instance.renderer.BaseUseDiffuseAlternative = true;
            // The tint is a gray of the light level, so 0 gives black and 0.5 gives mid-gray.
            Game.Instance.renderer.DiffuseAlternative = new Color( Light, Light, Light );
        }
    }
}
