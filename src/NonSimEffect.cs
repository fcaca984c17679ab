/*
 * Plays one short animated visual effect that can be delayed, fade in and out, scale toward a
 * target, spin, drift and fall. Create sets up the starting state, UpdateNonSim advances that
 * state by a given delta time and returns false once the effect should be removed, and Render
 * draws the current animator frame at the current location. Position is held both as floats for
 * smooth motion and as a rounded integer point for drawing, and every movement also adds to
 * OffsetFromEntity, which is what the disappear-at-offset checks measure.
 */
using System;
using UnityEngine;

public class NonSimEffect
{
  public NonSimEffectTypeData TypeData;
  /// <summary>
  /// Rounded integer copy of currentLocationF; the location setters and adders below keep the two
  /// in step.
  /// </summary>
  private ZenmevelPoint currentLocation;
  private Vector2 currentLocationF;
  /// <summary>
  /// Subtracted from Y when drawing.
  /// </summary>
  public int OffsetAboveForCenter;
  public Vector2 OffsetFromEntity;
  public OtherAnimator Animator;
  public bool LoopAnimation;
  public bool MirrorOnXAxis;
  public bool MirrorOnYAxis;
  public float RotationDegrees;
  public float RotationSpeed;
  public float DisappearAtRotation;
  public bool UseDisappearAtRotation;
  public float DXPerSecond;
  public float DYPerSecond;
  public float AnimatorSpeed = 40f;
  public ShaderType Shader = ShaderType.NormalImmuneToDiffuseOffsets;
  public Color DiffuseColor = Color.white;
  public bool NeedsToDieImmediately;
  public float CurrentAlpha = 1f;
  public float AlphaFadeInSpeed;
  public float AlphaFadeOutSpeed;
  public float MinimumFadeOutAlpha;
  public float MaximumFadeInAlpha = 1f;
  public bool IsFadingIn = true;
  public float RemainingTimeToDelayBeforeShow;
  public float CurrentScale = 1f;
  public float TargetScale = 1f;
  public float ScaleChangeSpeed;
  public bool UseDisappearAtOffsetX;
  public float DisappearAtOffsetX;
  public bool UseDisappearAtOffsetY;
  public float DisappearAtOffsetY;
  public bool NeedsToSkipNextFrame;
  public float HueShift;
  public float GravityRate;
  public int EmittingShipID = -1;
  public DrawFrom DrawFrom = DrawFrom.CenterGameUnits;

  public ZenmevelPoint CurrentLocation
  {
    get
    {
      return this.currentLocation;
    }
  }

  private void SetCurrentLocation(ZenmevelPoint Location)
  {
    this.currentLocation = Location;
    this.currentLocationF.x = Location.X;
    this.currentLocationF.y = Location.Y;
  }

  /// <summary>
  /// Rounds each coordinate to the nearest integer for the point, so 10.6 becomes 11.
  /// </summary>
  private void SetCurrentLocation(float X, float Y)
  {
    this.currentLocationF.x = X;
    this.currentLocationF.y = Y;
    this.currentLocation = ZenmevelPoint.Create(Mathf.RoundToInt(this.currentLocationF.x), Mathf.RoundToInt(this.currentLocationF.y));
  }

  /// <summary>
  /// Moves both the location and OffsetFromEntity by the same amount, so offset-based disappearance
  /// follows the distance this effect has moved.
  /// </summary>
  private void AddToLocationXRelativeOrNormal(float XDiff)
  {
    this.currentLocationF.x += XDiff;
    this.OffsetFromEntity.x += XDiff;
    this.currentLocation.X = Mathf.RoundToInt(this.currentLocationF.x);
  }

  private void AddToLocationYRelativeOrNormal(float YDiff)
  {
    this.currentLocationF.y += YDiff;
    this.OffsetFromEntity.y += YDiff;
    this.currentLocation.Y = Mathf.RoundToInt(this.currentLocationF.y);
  }

  /// <summary>
  /// Type data comes from NonSimEffectTypeData.Lookup, so that table must be initialized and the
  /// type must have a reference animator; the effect gets its own animator built from the
  /// reference's base name and images.
  /// </summary>
  private NonSimEffect(NonSimEffectType Type, int OffsetAboveForCenter, float AnimatorSpeed, bool LoopAnimation)
  {
    this.AnimatorSpeed = AnimatorSpeed;
    this.TypeData = NonSimEffectTypeData.Lookup[(int) Type];
    this.LoopAnimation = LoopAnimation;
    this.OffsetAboveForCenter = OffsetAboveForCenter;
    this.Animator = OtherAnimator.Create(this.TypeData.ReferenceAnimator.BaseImageName, this.TypeData.ReferenceAnimator.Images, this.LoopAnimation, this.AnimatorSpeed);
    this.NeedsToSkipNextFrame = this.TypeData.SkipsFirstFrame;
  }

  /// <summary>
  /// Only changes the effect's flag, which UpdateNonSim reads, so the next time the animation
  /// reaches its end the effect ends.
  /// </summary>
  public void StopLooping()
  {
    this.LoopAnimation = false;
  }

  /// <summary>
  /// False means the effect should be removed; steps run in order: kill flag, delay, alpha, scale,
  /// rotation, movement, disappear checks, animation.
  /// </summary>
  public bool UpdateNonSim(float EffectiveDeltaTime)
  {
    if (this.NeedsToDieImmediately)
      return false;
    // While delayed nothing else changes, no fade, movement or animation, and the effect stays
    // alive.
    if (this.RemainingTimeToDelayBeforeShow > 0f)
    {
      this.RemainingTimeToDelayBeforeShow -= EffectiveDeltaTime;
      return true;
    }
    // Fade-out runs only after fade-in has ended, so an effect with IsFadingIn true and zero
    // fade-in speed never fades out; fade-out stops at MinimumFadeOutAlpha without removing the
    // effect.
    if (this.AlphaFadeInSpeed > 0f && this.IsFadingIn)
    {
      this.CurrentAlpha += this.AlphaFadeInSpeed * EffectiveDeltaTime;
      if (this.CurrentAlpha >= this.MaximumFadeInAlpha)
      {
        this.CurrentAlpha = this.MaximumFadeInAlpha;
        this.IsFadingIn = false;
      }
    }
    else if (this.AlphaFadeOutSpeed > 0f && !this.IsFadingIn)
    {
      this.CurrentAlpha -= this.AlphaFadeOutSpeed * EffectiveDeltaTime;
      if (this.CurrentAlpha <= this.MinimumFadeOutAlpha)
        this.CurrentAlpha = this.MinimumFadeOutAlpha;
    }
    // Moves toward TargetScale and snaps on overshoot: scale 1, target 2, speed 4 and delta 0.3
    // give 2.2, clamped to 2, and the speed is zeroed so scaling stops.
    if (this.ScaleChangeSpeed > 0f)
    {
      if (this.TargetScale < this.CurrentScale)
      {
        this.CurrentScale -= this.ScaleChangeSpeed * EffectiveDeltaTime;
        if (this.TargetScale >= this.CurrentScale)
        {
          this.CurrentScale = this.TargetScale;
          this.ScaleChangeSpeed = 0.0f;
        }
      }
      else if (this.TargetScale > this.CurrentScale)
      {
        this.CurrentScale += this.ScaleChangeSpeed * EffectiveDeltaTime;
        if (this.TargetScale <= this.CurrentScale)
        {
          this.CurrentScale = this.TargetScale;
          this.ScaleChangeSpeed = 0.0f;
        }
      }
      else
        this.ScaleChangeSpeed = 0.0f;
    }
    bool reachedDisappearRotation = false;
    if (this.RotationSpeed != 0f)
    {
      float rotationChange = this.RotationSpeed * EffectiveDeltaTime;
      if (this.UseDisappearAtRotation)
      {
        // Remaining angle is measured in the direction of spin across the 0/360 wrap: at 350
        // heading to 10 with positive speed it is 20, and at 10 heading to 350 with negative speed
        // it is also 20; a step at least that large ends the effect.
        float remainingRotation = 0.0f;
        if (this.RotationSpeed > 0f)
        {
          if (this.DisappearAtRotation < this.RotationDegrees)
            remainingRotation = 360f - this.RotationDegrees + this.DisappearAtRotation;
          else
            remainingRotation = this.DisappearAtRotation - this.RotationDegrees;
        }
        else if (this.DisappearAtRotation < this.RotationDegrees)
          remainingRotation = this.RotationDegrees - this.DisappearAtRotation;
        else
          remainingRotation = this.RotationDegrees + (360f - this.DisappearAtRotation);
        if (Mathf.Abs(rotationChange) >= Mathf.Abs(remainingRotation))
          reachedDisappearRotation = true;
      }
      this.RotationDegrees += rotationChange;
      // Wraps once per tick, which brings any step smaller than 360 back into range; exactly 360
      // is left as is.
      if (this.RotationDegrees < 0f)
        this.RotationDegrees = 360f + this.RotationDegrees;
      if (this.RotationDegrees > 360f)
        this.RotationDegrees -= 360f;
    }
    // Offsets from before movement are kept so the checks below can tell whether this tick's
    // movement crossed a threshold.
    float previousOffsetX = this.OffsetFromEntity.x;
    float previousOffsetY = this.OffsetFromEntity.y;
    if (this.DXPerSecond != 0f || this.DYPerSecond != 0f)
    {
      if (this.DXPerSecond != 0f)
      {
        float XDiff = this.DXPerSecond * EffectiveDeltaTime;
        this.AddToLocationXRelativeOrNormal(XDiff);
      }
      if (this.DYPerSecond != 0f)
      {
        float YDiff = this.DYPerSecond * EffectiveDeltaTime;
        this.AddToLocationYRelativeOrNormal(YDiff);
      }
    }
    // Gravity adds to Y at a constant rate every tick, on top of DYPerSecond.
    if (this.GravityRate != 0f)
      this.AddToLocationYRelativeOrNormal(this.GravityRate * EffectiveDeltaTime);
    bool passedDisappearOffset = false;
    // Crossing counts in either direction, and the comparisons include equality, so an offset
    // already sitting on the threshold counts as passed even without moving.
    if (this.UseDisappearAtOffsetX)
    {
      if (previousOffsetX <= this.DisappearAtOffsetX && this.OffsetFromEntity.x >= this.DisappearAtOffsetX)
        passedDisappearOffset = true;
      if (previousOffsetX >= this.DisappearAtOffsetX && this.OffsetFromEntity.x <= this.DisappearAtOffsetX)
        passedDisappearOffset = true;
    }
    if (this.UseDisappearAtOffsetY)
    {
      if (previousOffsetY <= this.DisappearAtOffsetY && this.OffsetFromEntity.y >= this.DisappearAtOffsetY)
        passedDisappearOffset = true;
      if (previousOffsetY >= this.DisappearAtOffsetY && this.OffsetFromEntity.y <= this.DisappearAtOffsetY)
        passedDisappearOffset = true;
    }
    this.Animator.UpdateNonSim(EffectiveDeltaTime);
    // With UseDisappearAtRotation set, the animation's end never removes the effect; only the
    // rotation or offset targets can.
    if (!this.UseDisappearAtRotation && this.Animator.Counter.HasHitEnd)
    {
      // Clearing HasHitEnd lets the next end of the animation be detected again.
      if (this.LoopAnimation)
        this.Animator.Counter.HasHitEnd = false;
      else
        return false;
    }
    if (reachedDisappearRotation || passedDisappearOffset)
      return false;
    return true;
  }

  public void Render(UnityRenderer R, DrawLayer Layer)
  {
    IGameImage image = this.Animator.Image;
    // A true result from CheckIfNeedsToLoad skips drawing this frame.
    if (image.CheckIfNeedsToLoad())
      return;
    if (this.RemainingTimeToDelayBeforeShow > 0f)
      return;
    // Skips drawing exactly once, on the first render after the delay, for types whose data sets
    // SkipsFirstFrame; the flag is then cleared.
    if (this.NeedsToSkipNextFrame)
    {
      this.NeedsToSkipNextFrame = false;
    }
    else
    {
      ShaderType mat = this.Shader;
      // Alpha is applied to the color only below 1; at 1 or above the diffuse color is used
      // unchanged.
      Color color = this.CurrentAlpha < 1f ? ColorMath.FromAlphaAndColor(this.DiffuseColor, this.CurrentAlpha) : this.DiffuseColor;
      switch (mat)
      {
        case ShaderType.HSV:
        case ShaderType.HSVAdditive:
          // The hue shift is handed to the renderer only for the two HSV shaders, just before the
          // draw that uses it.
          R.NextHueShift = this.HueShift;
          break;
      }
      // Below zoom 1 the drawing is enlarged: zoom 0.5 gives 1.5. This applies only at
      // CurrentScale 1; any other scale is drawn as is regardless of zoom.
      float DrawingMultiplier = 1f;
      if (Game.Instance.Zoom < 1f)
        DrawingMultiplier += (1f - Game.Instance.Zoom) * 1f;
      if (this.CurrentScale != 1f)
        R.DrawImageScaled(image, this.CurrentLocation.X, this.CurrentLocation.Y - this.OffsetAboveForCenter, color, mat, this.RotationDegrees, 0.0f, this.CurrentScale, this.MirrorOnXAxis, this.MirrorOnYAxis, false, this.DrawFrom, AnchorLocation.Center, Layer);
      else
        R.DrawImageScaled(image, this.CurrentLocation.X, this.CurrentLocation.Y - this.OffsetAboveForCenter, color, mat, this.RotationDegrees, 0.0f, DrawingMultiplier, this.MirrorOnXAxis, this.MirrorOnYAxis, false, this.DrawFrom, AnchorLocation.Center, Layer);
    }
  }

  /// <summary>
  /// Sets location through SetCurrentLocation so the float and integer copies start equal; fields
  /// not passed here keep their defaults, so OffsetFromEntity starts at zero and no disappear
  /// thresholds are active.
  /// </summary>
  public static NonSimEffect Create(NonSimEffectType Type, int OffsetAboveForCenter, ZenmevelPoint Location, float DXPerSecond, float DYPerSecond, float RotationDegrees, float RotationSpeed, Color DiffuseColor, float AnimatorSpeed, bool LoopAnimation, ShaderType Shader, bool MirrorOnXAxis, bool MirrorOnYAxis, float CurrentAlpha, float AlphaFadeInSpeed, float AlphaFadeOutSpeed, float MinimumFadeOutAlpha, float MaximumFadeInAlpha, float RemainingTimeToDelayBeforeShow, float CurrentScale, float TargetScale, float ScaleChangeSpeed, float HueShift, float GravityRate)
  {
    NonSimEffect nonSimEffect = new NonSimEffect(Type, OffsetAboveForCenter, AnimatorSpeed, LoopAnimation);
    nonSimEffect.SetCurrentLocation(Location);
    nonSimEffect.DXPerSecond = DXPerSecond;
    nonSimEffect.DYPerSecond = DYPerSecond;
    nonSimEffect.RotationDegrees = RotationDegrees;
    nonSimEffect.RotationSpeed = RotationSpeed;
    nonSimEffect.DiffuseColor = DiffuseColor;
    nonSimEffect.Shader = Shader;
    nonSimEffect.MirrorOnXAxis = MirrorOnXAxis;
    nonSimEffect.MirrorOnYAxis = MirrorOnYAxis;
    nonSimEffect.CurrentAlpha = CurrentAlpha;
    nonSimEffect.AlphaFadeInSpeed = AlphaFadeInSpeed;
    nonSimEffect.AlphaFadeOutSpeed = AlphaFadeOutSpeed;
    nonSimEffect.MinimumFadeOutAlpha = MinimumFadeOutAlpha;
    nonSimEffect.MaximumFadeInAlpha = MaximumFadeInAlpha;
    nonSimEffect.RemainingTimeToDelayBeforeShow = RemainingTimeToDelayBeforeShow;
    nonSimEffect.CurrentScale = CurrentScale;
    nonSimEffect.TargetScale = TargetScale;
    nonSimEffect.ScaleChangeSpeed = ScaleChangeSpeed;
    nonSimEffect.HueShift = HueShift;
    nonSimEffect.GravityRate = GravityRate;
    return nonSimEffect;
  }
}
