using System;
using System.Collections.Generic;
using UnityEngine;

public class SceneTextDisplaySegment
{
  #region PersistentData

  /// <summary>
  /// The text to display. May ultimately be modified over time as the string is fed onto screen
  /// </summary>
  public string Text;

  /// <summary>
  /// If this is true, then the runner will know that it can't break here. That way, multiple sentences can display one after the other, 
  /// and they will even show up at the same time as long as they fit
  /// </summary>
  public readonly bool ShowsImmediatelyAfterPrior;

  public readonly Color TextInnerColor;
  public readonly Color TextOuterColor;

  /// <summary>
  /// Controls the chattiness of the display. Lets you have some segments be slow, and others be fast
  /// Note that by design, this will NOT be modified -- the segment runs should be exact copies of this, along with a current skip
  /// </summary>
  public readonly int MaxDisplaySkip = 1;
  #endregion

  #region TransientData

  /// <summary>
  /// Called externally to handle wobbling/tweening of position, and running later segments after earlier ones run out of time
  /// </summary>
  public bool CurrentIsVisible = false;
  /// <summary>
  /// The current amount of characters displayed so far. May tween up to the Text.Length
  /// </summary>
  public int CurrentCharactersDisplayed = 0;
  /// <summary>
  /// Only goes up by one each time, and after getting to the maximum allowed skip amount, resets back to 0 and increments the CurrentCharactersDisplayed
  /// </summary>
  public int CurrentCharactersDisplaySkip = 0;
  public bool HasSetSize = false;
  public bool HasPlayedSound = false;
  public readonly string SoundOnShow;
  public ZenmevelSize TextSize;
  #endregion

  public SceneTextDisplaySegment( string Text, bool ShowsImmediatelyAfterPrior, int MaxDisplaySkip, string TextBorderColorName, string SoundOnShow )
  {
    this.Text = Text;
    this.ShowsImmediatelyAfterPrior = ShowsImmediatelyAfterPrior;
    this.MaxDisplaySkip = MaxDisplaySkip;
    this.SoundOnShow = SoundOnShow;

    // Any name other than "darkred", null included, falls back to the gray pair.
    switch ( TextBorderColorName )
    {
      case "darkred":
        this.TextInnerColor = ColorMath.LightestRed;
        this.TextOuterColor = ColorMath.DarkerRed;
        break;
      default:
        this.TextInnerColor = ColorMath.LightestGray;
        this.TextOuterColor = ColorMath.DarkerGray;
        break;
    }
  }

  /// <summary>
  /// Advances the typing by one step per call and returns true once every character of Text is
  /// showing.
  /// </summary>
  public bool Update( BitmapFontType TextFont, int Width )
  {
    // Sizing has to come first, because the word wrap can rewrite Text and the length check below
    // must see the wrapped string.
    this.EnsureHasSetSize( TextFont, Width );
    // The sound plays at most once per showing. An empty SoundOnShow only marks it as played.
    if ( !HasPlayedSound )
    {
      if ( this.SoundOnShow != "" )
        Game.Instance.PlaySound( this.SoundOnShow, SoundType.GeneralSound );
      HasPlayedSound = true;
    }

    // With MaxDisplaySkip 3, one character appears every 3 calls; any value of 1 or less adds a
    // character on every call.
    CurrentCharactersDisplaySkip++;
    if ( CurrentCharactersDisplaySkip >= MaxDisplaySkip )
    {
      CurrentCharactersDisplaySkip = 0;
      CurrentCharactersDisplayed++;
    }

    return this.CurrentCharactersDisplayed >= this.Text.Length;
  }

  public void EnsureHasSetSize( BitmapFontType TextFont, int Width )
  {
    if ( HasSetSize )
      return;
    HasSetSize = true;
    // Text is passed by ref so the wrapped string replaces it. HasSetSize makes sure this runs
    // only once until Reset.
    this.TextSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref Text, Width, TextFont, 14f );
  }

  /// <summary>
  /// Interface for player input. If the text is still in transition when advancing, then it will skip the transition upon advancing.
  /// Otherwise, it returns false, telling the runner that it's time to move on to the next batch of text
  /// </summary>
  public bool TryAdvance()
  {
    if ( !this.CurrentIsVisible )
    {
      this.CurrentIsVisible = true;
      return false;//can't close yet, we just started showing
    }
    else if ( this.CurrentCharactersDisplayed < this.Text.Length )
    {
      this.CurrentCharactersDisplayed = this.Text.Length;
      return false;//can't close yet, we just needed to skip ahead with this input
    }
    //otherwise, we're good to go!
    return true;
  }

  /// <summary>
  /// Clears everything needed to replay the segment, including the measured size, so the next
  /// Update measures again. Text keeps any wrapping already applied to it.
  /// </summary>
  public void Reset()
  {
    CurrentIsVisible = false;
    CurrentCharactersDisplayed = 0;
    CurrentCharactersDisplaySkip = 0;
    HasSetSize = false;
    HasPlayedSound = false;
  }


}
public class SceneSpriteDisplay
{
  #region PersistentData
  private readonly GameImageAnimator animator;
  /// <summary>
  /// An animator takes priority over the static image whenever one was given.
  /// </summary>
  public GameImage CurrentImage
  {
    get
    {
      if ( animator != null )
        return animator.CurrentImage;
      else
        return img;
    }
  }
  private readonly GameImage img;
  public readonly bool LoopsMovement;
  private GameImageAnimator[] animatorCopies = null;
  public void SetAnimationIfAny()
  {
    if ( animator != null )
      animator.SetAnimation();
    if( animatorCopies != null )
    {
      foreach ( GameImageAnimator AnimatorCopy in animatorCopies )
        AnimatorCopy.SetAnimation();
    }
  }
  /// <summary>
  /// Picks one of the randomized animator copies by index, wrapping indexes past the end. Example:
  /// with 3 copies, index 7 becomes 1. A negative index, or fewer than two copies, returns the
  /// static image instead.
  /// </summary>
  public GameImage GetCurrentRandomizedImage( int RandomizedImage )
  {
    if( animatorCopies != null && RandomizedImage >= 0 && animatorCopies.Length > 1 )
    {
      while ( RandomizedImage >= animatorCopies.Length )
        RandomizedImage -= animatorCopies.Length;
      return animatorCopies[RandomizedImage].CurrentImage;
    }
    else
      return img;
  }
  /// <summary>
  /// Runs only once and only when there is an animator. Later calls keep the first set of copies.
  /// </summary>
  public void CreateRandomizedAnimatorCopies( int NumberToCreate, float MaxStartOffsetBig, float MaxStartOffsetSmall )
  {
    if ( animator == null || animatorCopies != null )
      return;
    animatorCopies = new GameImageAnimator[NumberToCreate];
    GameImageAnimator AnimatorCopy;
    for ( int i = 0; i < animatorCopies.Length; i++ )
    {
      AnimatorCopy = animator.GetCopy( true );
      animatorCopies[i] = AnimatorCopy;
      // The offsets are applied only when both maximums are positive. A draw of 51 to 99 gives the
      // big offset to the start and the small one to the end; any other draw swaps them, so the
      // copies fall out of step with each other.
      if( MaxStartOffsetBig > 0 && MaxStartOffsetSmall > 0 )
      {
        if(Configuration.PermanentRandom.Next(0,100) > 50)
        {
          AnimatorCopy.MaxAnimationTimeAtStart += Configuration.PermanentRandom.NextFloat(0, MaxStartOffsetBig);
          AnimatorCopy.MaxAnimationTimeAtEnd += Configuration.PermanentRandom.NextFloat(0, MaxStartOffsetSmall);
        }
        else
        {
          AnimatorCopy.MaxAnimationTimeAtStart += Configuration.PermanentRandom.NextFloat(0, MaxStartOffsetSmall);
          AnimatorCopy.MaxAnimationTimeAtEnd += Configuration.PermanentRandom.NextFloat(0, MaxStartOffsetBig);
        }
      }
    }
  }

  #endregion

  #region TransientData
  //for the transition
  public Vector2 LastCoordinatesDrawnAt = ZenmevelPoint.ZeroZeroPoint.ToVector2();
  public Vector2 TransitionalCoordinates = ZenmevelPoint.ZeroZeroPoint.ToVector2();
  public bool InTransition = false;
  #endregion

  public readonly List<SceneSpriteDisplayPhase> Phases = new List<SceneSpriteDisplayPhase>();
  public SceneSpriteDisplay( GameImageAnimator Animator, GameImage Img, bool LoopsMovement )
  {
    this.animator = Animator;
    this.img = Img;
    this.LoopsMovement = LoopsMovement;
  }

  /// <summary>
  /// Marks every image this display can show as high priority, skipping null entries in the
  /// animator's list.
  /// </summary>
  public void PreloadImages()
  {
    if ( this.img != null )
    {
      this.img.IsHighPriorityLoad = true;
      this.img.QueueForLoading();
    }

    if ( this.animator != null )
    {
      foreach ( GameImage Img in this.animator.ImageList )
      {
        if ( Img == null )
          continue;

        Img.IsHighPriorityLoad = true;
        Img.QueueForLoading();
      }
    }
  }

  /// <summary>
  /// Resets only the transition state; phases and images stay as they are.
  /// </summary>
  public void ClearTransitionalData()
  {
    LastCoordinatesDrawnAt = ZenmevelPoint.ZeroZeroPoint.ToVector2();
    TransitionalCoordinates = ZenmevelPoint.ZeroZeroPoint.ToVector2();
    InTransition = false;
  }

  /// <summary>
  /// Displays with animators match on their image list. Otherwise they match on image filename, and
  /// a missing image on either side never counts as a match.
  /// </summary>
  public bool GetUsesSameResourceAs( SceneSpriteDisplay OtherSpriteDisplay )
  {
    if ( this.animator != null )
    {
      if ( OtherSpriteDisplay.animator == null
        || !this.animator.HasSameImageListAs( OtherSpriteDisplay.animator ) )
        return false;
      return true;
    }
    else
    {
      if ( this.img == null
        || OtherSpriteDisplay.img == null
        || this.img.Filename != OtherSpriteDisplay.img.Filename )
        return false;
      return true;
    }
  }

  /// <summary>
  /// Maps the overall elapsed seconds onto one phase and rewrites CurrentSegmentSecondsElapsed to
  /// the seconds inside that phase. It walks the phases forward, subtracting each duration until
  /// one is longer than what remains. Example: durations 2 and 3 with 4 seconds elapsed gives phase
  /// 1 with 2 seconds into it and next phase -1 when not looping.
  /// </summary>
  private void GetCurrentAndNextPhaseIndicesAndEffectiveSegmentSeconds( ref float CurrentSegmentSecondsElapsed, out int CurrentPhaseIndex, out int NextPhaseIndex )
  {
    // When looping, the outer loop alternates forward and backward passes and keeps subtracting,
    // so one full cycle lasts twice the summed durations. Example: durations 2 and 3 with 7
    // seconds elapsed uses up 5 forward, then the backward pass lands on phase 1 with next phase
    // 0.
    bool IsNowReverseMovingDueToLoop = false;
    while ( true )
    {
      //loop over this whole thing twice, in the case of a LoopReverse scenario. Because I don't wanna duplicate this code just for that  
      if ( !IsNowReverseMovingDueToLoop )
      {
        for ( int i = 0; i < this.Phases.Count; i++ )
        {
          if ( this.Phases[i].DurationInSeconds > CurrentSegmentSecondsElapsed )
          {
            CurrentPhaseIndex = i;
            //We are on the current one
            if ( CurrentPhaseIndex == this.Phases.Count - 1 )
            {
              //we're on the last one
              if ( this.LoopsMovement )
                NextPhaseIndex = 0;//we have to loop around
              else
                NextPhaseIndex = -1;//no next one; stop playing
            }
            else
              NextPhaseIndex = i + 1;//we aren't on the last one
            return;
          }
          CurrentSegmentSecondsElapsed -= this.Phases[i].DurationInSeconds;
        }
      }
      else
      {
        //do the same thing, but backwards
        for ( int i = this.Phases.Count - 1; i >= 0; i-- )
        {
          if ( this.Phases[i].DurationInSeconds > CurrentSegmentSecondsElapsed )
          {
            CurrentPhaseIndex = i;
            //We are on the current one
            if ( i == 0 )
            {
              //we're on the last one
              if ( this.LoopsMovement )
                NextPhaseIndex = this.Phases.Count - 1;//we have to loop around
              else
                NextPhaseIndex = -1;//no next one; stop playing
            }
            else
              NextPhaseIndex = i - 1;//we aren't on the last one
            // On a backward pass the phase-local seconds are flipped to the time left in the
            // phase, so the interpolation toward the lower-index phase runs in reverse.
            CurrentSegmentSecondsElapsed = this.Phases[i].DurationInSeconds - CurrentSegmentSecondsElapsed;
            return;
          }
          CurrentSegmentSecondsElapsed -= this.Phases[i].DurationInSeconds;
        }
      }
      if ( this.LoopsMovement && this.Phases.Exists( p => p.DurationInSeconds > 0 ) )
      {
        //flip the flag and do this whole thing again. 
        IsNowReverseMovingDueToLoop = !IsNowReverseMovingDueToLoop;
      }
      else
      {
        // Past the end without looping, or when no phase has any duration, this holds on the last
        // phase with no next one. With an empty Phases list this yields -1, which is what the -1
        // checks in the getters catch.
        CurrentPhaseIndex = this.Phases.Count - 1;
        NextPhaseIndex = -1;
        return;
      }
    }
  }

  /// <summary>
  /// Returns the current phase's travel in units per second, or 0 when there is no next phase to
  /// move toward.
  /// </summary>
  public float GetAverageSpeed( float CurrentSegmentSecondsElapsed )
  {
    int CurrentPhaseIndex;
    int NextPhaseIndex;
    this.GetCurrentAndNextPhaseIndicesAndEffectiveSegmentSeconds( ref CurrentSegmentSecondsElapsed, out CurrentPhaseIndex, out NextPhaseIndex );

    if ( CurrentPhaseIndex == -1 || NextPhaseIndex == -1 )
      return 0;//no movement


    return this.GetAverageSpeed( CurrentPhaseIndex, NextPhaseIndex );
  }

  private float GetAverageSpeed( int FromIndex, int ToIndex )
  {
    SceneSpriteDisplayPhase CurrentPhase = this.Phases[FromIndex];
    SceneSpriteDisplayPhase NextPhase = this.Phases[ToIndex];

    int HorizontalMagnitude = CurrentPhase.StartingLocation.X - NextPhase.StartingLocation.X;
    if ( HorizontalMagnitude < 0 )
      HorizontalMagnitude = -HorizontalMagnitude;
    int VerticalMagnitude = CurrentPhase.StartingLocation.Y - NextPhase.StartingLocation.Y;
    if ( VerticalMagnitude < 0 )
      VerticalMagnitude = -VerticalMagnitude;

    // This is the sum of the X and Y distances, not the straight-line length, and non-straight
    // movement adds its wave magnitude on top. Example: from (0,0) to (30,40) over 2 seconds gives
    // 70 / 2 = 35.
    int HorizontalDistance = HorizontalMagnitude + VerticalMagnitude;
    if ( CurrentPhase.MovementType != SceneSpriteMovementType.STRAIGHT_LINE )
      HorizontalDistance += CurrentPhase.SpecialMovementMaximumMagnitude;

    if ( HorizontalDistance == 0 )
      return 0;

    float Speed = ( (float)HorizontalDistance / CurrentPhase.DurationInSeconds );
    return Speed;
  }

  /// <summary>
  /// Moves linearly from this phase's start toward the next phase's start, then adds any sine wave
  /// offset.
  /// </summary>
  public Vector2 GetPosition( float CurrentSegmentSecondsElapsed )
  {
    int CurrentPhaseIndex;
    int NextPhaseIndex;
    this.GetCurrentAndNextPhaseIndicesAndEffectiveSegmentSeconds( ref CurrentSegmentSecondsElapsed, out CurrentPhaseIndex, out NextPhaseIndex );

    if ( CurrentPhaseIndex == -1 )
      return ZenmevelPoint.ZeroZeroPoint.ToVector2();//shouldn't happen

    SceneSpriteDisplayPhase CurrentPhase = this.Phases[CurrentPhaseIndex];
    if ( NextPhaseIndex == -1 )
      return CurrentPhase.StartingLocation.ToVector2();//if we are the last phase of the segment, yeah that'll be the destination

    SceneSpriteDisplayPhase NextPhase = this.Phases[NextPhaseIndex];

    float ProgressThroughCurrent = CurrentSegmentSecondsElapsed / CurrentPhase.DurationInSeconds;

    Vector2 ToReturn;
    ToReturn.x = 0;
    ToReturn.y = 0;

    float TempX = NextPhase.StartingLocation.X - CurrentPhase.StartingLocation.X;
    float TempXMovement = TempX * ProgressThroughCurrent;
    ToReturn.x = CurrentPhase.StartingLocation.X + TempXMovement;

    float TempY = NextPhase.StartingLocation.Y - CurrentPhase.StartingLocation.Y;
    float TempYMovement = TempY * ProgressThroughCurrent;
    ToReturn.y = CurrentPhase.StartingLocation.Y + TempYMovement;

    // The sine completes one full period per phase, so the wave offset is back to 0 at every phase
    // boundary and joins the next phase without a jump. Example: magnitude 10 at progress 0.25
    // adds 10.
    if ( CurrentPhase.MovementType == SceneSpriteMovementType.TRIGONOMETRIC_WAVE_X
      || CurrentPhase.MovementType == SceneSpriteMovementType.TRIGONOMETRIC_WAVE_BOTH )
      ToReturn.x += CurrentPhase.SpecialMovementMaximumMagnitude * (float)Math.Sin( 2f * Math.PI * ProgressThroughCurrent );

    if ( CurrentPhase.MovementType == SceneSpriteMovementType.TRIGONOMETRIC_WAVE_Y
      || CurrentPhase.MovementType == SceneSpriteMovementType.TRIGONOMETRIC_WAVE_BOTH )
      ToReturn.y += CurrentPhase.SpecialMovementMaximumMagnitude * (float)Math.Sin( 2f * Math.PI * ProgressThroughCurrent );

    return ToReturn;
  }

  public float GetAlpha( float CurrentSegmentSecondsElapsed )
  {
    int CurrentPhaseIndex;
    int NextPhaseIndex;
    this.GetCurrentAndNextPhaseIndicesAndEffectiveSegmentSeconds( ref CurrentSegmentSecondsElapsed, out CurrentPhaseIndex, out NextPhaseIndex );

    if ( CurrentPhaseIndex == -1 )
      return 1;//shouldn't happen

    SceneSpriteDisplayPhase CurrentPhase = this.Phases[CurrentPhaseIndex];
    if ( NextPhaseIndex == -1 )
      return CurrentPhase.StartingAlpha;//if we are the last phase of the segment, yeah that'll be the destination

    SceneSpriteDisplayPhase NextPhase = this.Phases[NextPhaseIndex];

    // Progress runs from 0 at the start of the phase toward 1 as it nears the next phase.
    float ProgressThroughCurrent = CurrentSegmentSecondsElapsed / CurrentPhase.DurationInSeconds;

    float DifferenceInAlpha_Amount = NextPhase.StartingAlpha - CurrentPhase.StartingAlpha;
    float ScaledAmountForThisPhase = DifferenceInAlpha_Amount * ProgressThroughCurrent;
    return CurrentPhase.StartingAlpha + ScaledAmountForThisPhase;
  }

  public float GetRotation( float CurrentSegmentSecondsElapsed )
  {
    int CurrentPhaseIndex;
    int NextPhaseIndex;
    this.GetCurrentAndNextPhaseIndicesAndEffectiveSegmentSeconds( ref CurrentSegmentSecondsElapsed, out CurrentPhaseIndex, out NextPhaseIndex );

    if ( CurrentPhaseIndex == -1 )
      return 1;//shouldn't happen

    SceneSpriteDisplayPhase CurrentPhase = this.Phases[CurrentPhaseIndex];
    if ( NextPhaseIndex == -1 )
      return CurrentPhase.StartingRotationDegrees;//if we are the last phase of the segment, yeah that'll be the destination

    SceneSpriteDisplayPhase NextPhase = this.Phases[NextPhaseIndex];

    float ProgressThroughCurrent = CurrentSegmentSecondsElapsed / CurrentPhase.DurationInSeconds;

    float DifferenceInRotationDegrees_Amount = NextPhase.StartingRotationDegrees - CurrentPhase.StartingRotationDegrees;
    float ScaledAmountForThisPhase = DifferenceInRotationDegrees_Amount * ProgressThroughCurrent;
    return CurrentPhase.StartingRotationDegrees + ScaledAmountForThisPhase;
  }
  /// <summary>
  /// Anchor and flip values are not interpolated; they switch at phase boundaries.
  /// </summary>
  public AnchorLocation GetRotationAnchor( float CurrentSegmentSecondsElapsed )
  {
    int CurrentPhaseIndex;
    int NextPhaseIndex;
    this.GetCurrentAndNextPhaseIndicesAndEffectiveSegmentSeconds( ref CurrentSegmentSecondsElapsed, out CurrentPhaseIndex, out NextPhaseIndex );

    if ( CurrentPhaseIndex == -1 )
      return AnchorLocation.Center;//shouldn't happen

    return this.Phases[CurrentPhaseIndex].RotationAnchorType;
  }
  public bool GetFlipHorizontally( float CurrentSegmentSecondsElapsed )
  {
    int CurrentPhaseIndex;
    int NextPhaseIndex;
    this.GetCurrentAndNextPhaseIndicesAndEffectiveSegmentSeconds( ref CurrentSegmentSecondsElapsed, out CurrentPhaseIndex, out NextPhaseIndex );

    if ( CurrentPhaseIndex == -1 )
      return false;
    return this.Phases[CurrentPhaseIndex].FlipHorizontally;
  }
  public bool GetFlipVertically( float CurrentSegmentSecondsElapsed )
  {
    int CurrentPhaseIndex;
    int NextPhaseIndex;
    this.GetCurrentAndNextPhaseIndicesAndEffectiveSegmentSeconds( ref CurrentSegmentSecondsElapsed, out CurrentPhaseIndex, out NextPhaseIndex );

    if ( CurrentPhaseIndex == -1 )
      return false;
    return this.Phases[CurrentPhaseIndex].FlipVertically;
  }
  public float GetHorizontalScale( float CurrentSegmentSecondsElapsed )
  {
    int CurrentPhaseIndex;
    int NextPhaseIndex;
    this.GetCurrentAndNextPhaseIndicesAndEffectiveSegmentSeconds( ref CurrentSegmentSecondsElapsed, out CurrentPhaseIndex, out NextPhaseIndex );

    if ( CurrentPhaseIndex == -1 )
      return 1;//shouldn't happen

    SceneSpriteDisplayPhase CurrentPhase = this.Phases[CurrentPhaseIndex];
    if ( NextPhaseIndex == -1 )
      return CurrentPhase.StartingHorizontalScale;//if we are the last phase of the segment, yeah that'll be the destination

    SceneSpriteDisplayPhase NextPhase = this.Phases[NextPhaseIndex];

    float ProgressThroughCurrent = CurrentSegmentSecondsElapsed / CurrentPhase.DurationInSeconds;

    float DifferenceInHorizontalScale_Amount = NextPhase.StartingHorizontalScale - CurrentPhase.StartingHorizontalScale;
    float ScaledAmountForThisPhase = DifferenceInHorizontalScale_Amount * ProgressThroughCurrent;
    return CurrentPhase.StartingHorizontalScale + ScaledAmountForThisPhase;
  }
  public float GetVerticalScale( float CurrentSegmentSecondsElapsed )
  {
    int CurrentPhaseIndex;
    int NextPhaseIndex;
    this.GetCurrentAndNextPhaseIndicesAndEffectiveSegmentSeconds( ref CurrentSegmentSecondsElapsed, out CurrentPhaseIndex, out NextPhaseIndex );

    if ( CurrentPhaseIndex == -1 )
      return 1;//shouldn't happen

    SceneSpriteDisplayPhase CurrentPhase = this.Phases[CurrentPhaseIndex];
    if ( NextPhaseIndex == -1 )
      return CurrentPhase.StartingVerticalScale;//if we are the last phase of the segment, yeah that'll be the destination

    SceneSpriteDisplayPhase NextPhase = this.Phases[NextPhaseIndex];

    float ProgressThroughCurrent = CurrentSegmentSecondsElapsed / CurrentPhase.DurationInSeconds;

    float DifferenceInVerticalScale_Amount = NextPhase.StartingVerticalScale - CurrentPhase.StartingVerticalScale;
    float ScaledAmountForThisPhase = DifferenceInVerticalScale_Amount * ProgressThroughCurrent;
    return CurrentPhase.StartingVerticalScale + ScaledAmountForThisPhase;
  }

  public float GetUVWidth( float CurrentSegmentSecondsElapsed )
  {
    int CurrentPhaseIndex;
    int NextPhaseIndex;
    this.GetCurrentAndNextPhaseIndicesAndEffectiveSegmentSeconds( ref CurrentSegmentSecondsElapsed, out CurrentPhaseIndex, out NextPhaseIndex );

    if ( CurrentPhaseIndex == -1 )
      return 1;//shouldn't happen

    SceneSpriteDisplayPhase CurrentPhase = this.Phases[CurrentPhaseIndex];
    if ( NextPhaseIndex == -1 )
      return CurrentPhase.StartingUVWidth;//if we are the last phase of the segment, yeah that'll be the destination

    SceneSpriteDisplayPhase NextPhase = this.Phases[NextPhaseIndex];

    float ProgressThroughCurrent = CurrentSegmentSecondsElapsed / CurrentPhase.DurationInSeconds;

    float DifferenceInVerticalScale_Amount = NextPhase.StartingUVWidth - CurrentPhase.StartingUVWidth;
    float ScaledAmountForThisPhase = DifferenceInVerticalScale_Amount * ProgressThroughCurrent;
    return (float)CurrentPhase.StartingUVWidth + ScaledAmountForThisPhase;
  }

  public float GetUVHeight( float CurrentSegmentSecondsElapsed )
  {
    int CurrentPhaseIndex;
    int NextPhaseIndex;
    this.GetCurrentAndNextPhaseIndicesAndEffectiveSegmentSeconds( ref CurrentSegmentSecondsElapsed, out CurrentPhaseIndex, out NextPhaseIndex );

    if ( CurrentPhaseIndex == -1 )
      return 1;//shouldn't happen

    SceneSpriteDisplayPhase CurrentPhase = this.Phases[CurrentPhaseIndex];
    if ( NextPhaseIndex == -1 )
      return CurrentPhase.StartingUVHeight;//if we are the last phase of the segment, yeah that'll be the destination

    SceneSpriteDisplayPhase NextPhase = this.Phases[NextPhaseIndex];

    float ProgressThroughCurrent = CurrentSegmentSecondsElapsed / CurrentPhase.DurationInSeconds;

    float DifferenceInVerticalScale_Amount = NextPhase.StartingUVHeight - CurrentPhase.StartingUVHeight;
    float ScaledAmountForThisPhase = DifferenceInVerticalScale_Amount * ProgressThroughCurrent;
    return (float)CurrentPhase.StartingUVHeight + ScaledAmountForThisPhase;
  }
  public Vector2 GetUVOffset( float CurrentSegmentSecondsElapsed )
  {
    int CurrentPhaseIndex;
    int NextPhaseIndex;
    this.GetCurrentAndNextPhaseIndicesAndEffectiveSegmentSeconds( ref CurrentSegmentSecondsElapsed, out CurrentPhaseIndex, out NextPhaseIndex );

    Vector2 ToReturn;
    ToReturn.x = 0;
    ToReturn.y = 0;

    if ( CurrentPhaseIndex == -1 )
      return ToReturn;//shouldn't happen

    SceneSpriteDisplayPhase CurrentPhase = this.Phases[CurrentPhaseIndex];
    if ( NextPhaseIndex == -1 )
      return CurrentPhase.StartingUV.ToVector2();//if we are the last phase of the segment, yeah that'll be the destination

    SceneSpriteDisplayPhase NextPhase = this.Phases[NextPhaseIndex];

    float ProgressThroughCurrent = CurrentSegmentSecondsElapsed / CurrentPhase.DurationInSeconds;

    float TempX = NextPhase.StartingUV.X - CurrentPhase.StartingUV.X;
    float TempXMovement = TempX * ProgressThroughCurrent;
    ToReturn.x = CurrentPhase.StartingUV.X + TempXMovement;

    float TempY = NextPhase.StartingUV.Y - CurrentPhase.StartingUV.Y;
    float TempYMovement = TempY * ProgressThroughCurrent;
    ToReturn.y = CurrentPhase.StartingUV.Y + TempYMovement;

    return ToReturn;
  }


}
/// <summary>
/// One timed step of a sprite's motion. Each Starting value is the state at the moment this phase
/// begins; during the phase it blends toward the next phase's Starting value, so the final phase's
/// values are reached only at its start.
/// </summary>
public class SceneSpriteDisplayPhase
{
  #region Persistent

  public readonly float DurationInSeconds;
  public readonly ZenmevelPoint StartingLocation;
  public readonly SceneSpriteMovementType MovementType;
  /// <summary>
  /// Added to the travel distance in GetAverageSpeed for non-straight movement, and used as the
  /// peak offset of the sine waves.
  /// </summary>
  public readonly int SpecialMovementMaximumMagnitude;
  public readonly float StartingAlpha;
  public readonly float StartingRotationDegrees;
  public readonly AnchorLocation RotationAnchorType;
  public readonly float StartingHorizontalScale;
  public readonly float StartingVerticalScale;

  public readonly bool FlipHorizontally;
  public readonly bool FlipVertically;
  public readonly int StartingUVWidth;
  public readonly int StartingUVHeight;
  public readonly ZenmevelPoint StartingUV;
  #endregion

  public SceneSpriteDisplayPhase( 
    float DurationInSeconds, ZenmevelPoint StartingLocationOffset,
    SceneSpriteMovementType MovementType, int SpecialMovementMaximumMagnitude,
    float StartingAlpha, float StartingRotationDegrees,
    AnchorLocation RotationAnchorType,
    float StartingHorizontalScale, float StartingVerticalScale,
    bool FlipHorizontally, bool FlipVertically,
    int StartingUVWidth, int StartingUVHeight, ZenmevelPoint StartingUV
    )
  {
    this.DurationInSeconds = DurationInSeconds;
    this.StartingLocation = StartingLocationOffset;
    this.MovementType = MovementType;
    this.SpecialMovementMaximumMagnitude = SpecialMovementMaximumMagnitude;
    this.StartingAlpha = StartingAlpha;
    this.StartingRotationDegrees = StartingRotationDegrees;
    this.RotationAnchorType = RotationAnchorType;
    this.StartingHorizontalScale = StartingHorizontalScale;
    this.StartingVerticalScale = StartingVerticalScale;
    this.FlipHorizontally = FlipHorizontally;
    this.FlipVertically = FlipVertically;
    this.StartingUVWidth = StartingUVWidth;
    this.StartingUVHeight = StartingUVHeight;
    this.StartingUV = StartingUV;
  }

}
