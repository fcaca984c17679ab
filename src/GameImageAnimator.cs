using System.Collections.Generic;

/// <summary>
/// Plays a cutscene sprite's frames in a cycle: each frame shows for SecondsPerFrame, the first one
/// longer by MaxAnimationTimeAtStart and the last one longer by MaxAnimationTimeAtEnd, then the
/// cycle starts over. Time is the game's frame delta, taken each time SetAnimation is called.
/// </summary>
public class GameImageAnimator
{
    public readonly List<GameImage> ImageList;
    public float SecondsPerFrame;
    public float MaxAnimationTimeAtStart;
    public float MaxAnimationTimeAtEnd;
    public GameImage CurrentImage = null;

    private int currentFrameIndex = 0;
    private float secondsOnCurrentFrame = 0f;

    public GameImageAnimator( List<GameImage> ImageList, float SecondsPerFrame, float MaxAnimationTimeAtStart, float MaxAnimationTimeAtEnd )
    {
        this.ImageList = ImageList;
        this.SecondsPerFrame = SecondsPerFrame;
        this.MaxAnimationTimeAtStart = MaxAnimationTimeAtStart;
        this.MaxAnimationTimeAtEnd = MaxAnimationTimeAtEnd;
        if ( ImageList.Count > 0 )
            CurrentImage = ImageList[0];
    }

    /// <summary>
    /// Copies share the frames. StartFromFirstFrame puts the copy back at the start of its first
    /// hold; otherwise it continues from where this animator is.
    /// </summary>
    public GameImageAnimator GetCopy( bool StartFromFirstFrame )
    {
        GameImageAnimator copy = new GameImageAnimator( ImageList, SecondsPerFrame, MaxAnimationTimeAtStart, MaxAnimationTimeAtEnd );
        if ( !StartFromFirstFrame )
        {
            copy.currentFrameIndex = currentFrameIndex;
            copy.secondsOnCurrentFrame = secondsOnCurrentFrame;
            copy.CurrentImage = CurrentImage;
        }
        return copy;
    }

    /// <summary>
    /// True for the same list, or for lists holding the same images in the same order.
    /// </summary>
    public bool HasSameImageListAs( GameImageAnimator Other )
    {
        if ( Other.ImageList == ImageList )
            return true;
        if ( Other.ImageList.Count != ImageList.Count )
            return false;
        for ( int i = 0; i < ImageList.Count; i++ )
        {
            if ( Other.ImageList[i] != ImageList[i] )
                return false;
        }
        return true;
    }

    /// <summary>
    /// Advances by one frame delta and picks the image to show; a long delta can pass several frames
    /// at once. Every frame shows for SecondsPerFrame, the first and last also for their holds: with
    /// three frames at 0.1 seconds and holds of 1 and 2, one cycle is 1.1 + 0.1 + 2.1 = 3.3 seconds.
    /// </summary>
    public void SetAnimation()
    {
        if ( ImageList.Count == 0 )
            return;

        secondsOnCurrentFrame += Game.Instance.GameDeltaTime;
        float cycle = 0f;
        for ( int i = 0; i < ImageList.Count; i++ )
            cycle += GetDurationOfFrame( i );
        // Without any duration the first frame simply stays.
        if ( cycle > 0f )
        {
            while ( secondsOnCurrentFrame >= GetDurationOfFrame( currentFrameIndex ) )
            {
                secondsOnCurrentFrame -= GetDurationOfFrame( currentFrameIndex );
                currentFrameIndex++;
                if ( currentFrameIndex >= ImageList.Count )
                {
                    currentFrameIndex = 0;
                    // Whole cycles are skipped at once.
                    secondsOnCurrentFrame %= cycle;
                }
            }
        }
        CurrentImage = ImageList[currentFrameIndex];
    }

    private float GetDurationOfFrame( int FrameIndex )
    {
        float duration = SecondsPerFrame;
        if ( FrameIndex == 0 )
            duration += MaxAnimationTimeAtStart;
        if ( FrameIndex == ImageList.Count - 1 )
            duration += MaxAnimationTimeAtEnd;
        return duration;
    }
}
