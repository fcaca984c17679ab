using System.Collections.Generic;

public partial class Cutscene
{
    #region Animators
    /// <summary>
    /// Scene sprite animations play their numbered frames at this rate.
    /// </summary>
    private const float ANIMATOR_SECONDS_PER_FRAME = 0.1f;
    /// <summary>
    /// How long the first and the last frame are held when an animator holds its end frames.
    /// </summary>
    private const float ANIMATOR_END_FRAME_HOLD_SECONDS = 1f;

    /// <summary>
    /// Builds the animator for a sprite from the frames already loaded from AnimatorPath. Without
    /// HoldsEndFrames it loops straight through the frames; with it, the first and last frames are
    /// held before it starts over. A folder with no frames is logged and gives null, so the sprite
    /// falls back to its static image.
    /// </summary>
    private static GameImageAnimator LoadAnimator(string AnimatorPath, List<GameImage> Images, bool HoldsEndFrames)
    {
        if (Images == null || Images.Count == 0)
        {
            LogError("No animation frames found in " + AnimatorPath);
            return null;
        }
        float endHold = HoldsEndFrames ? ANIMATOR_END_FRAME_HOLD_SECONDS : 0f;
        return new GameImageAnimator(Images, ANIMATOR_SECONDS_PER_FRAME, endHold, endHold);
    }
    #endregion
}
