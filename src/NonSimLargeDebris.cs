/*
 * A single sprite piece of debris that moves, spins, fades and shrinks over time, then signals its
 * own end by setting RemainingTimeToLive to zero. It is built with the constructor and then
 * configured through chained setters that each return the same object. The owner calls
 * UpdateNonSim once per frame and Render to draw it; if an animator is set, it drives the image
 * and can end the debris.
 */
using UnityEngine;

public class NonSimLargeDebris {
    public OtherAnimator Animator;
    public IGameImage Img;
    /// <summary>
    /// Position is stored as floats so sub-pixel movement adds up between frames. It is rounded
    /// only when drawn.
    /// </summary>
    public float CenterX;
    public float CenterY;
    public int ForcedXOffset;
    public int ForcedWidth;
    public bool FlipX;
    public bool FlipY;
    public float RotationDegrees;
    public float RotationSpeed;
    public float RemainingTimeToLive;
    public float Opacity = 1f;
    public float OpacityDegradation = 0;
    /// <summary>
    /// Used as an equal gray level for red, green and blue when drawing, and clamped at 0 as it
    /// falls.
    /// </summary>
    public float Whiteness = 1f;
    public float WhitenessDegradation = 0;
    public float Scale = 1;
    public float ScaleDegradation = 0;
    public float GravityRate = 0;
    public float VelocityX = 0;
    public float VelocityY = 0;

    public NonSimLargeDebris(IGameImage Img, int CenterX, int CenterY, bool FlipX, bool FlipY, float StartingRotationDegrees,
        float RotationSpeed, float OpacityDegradation, float ScaleDegradation, float TimeToLive) {
        this.Img = Img;
        this.CenterX = CenterX;
        this.CenterY = CenterY;
        this.FlipX = FlipX;
        this.FlipY = FlipY;
        this.RotationDegrees = StartingRotationDegrees;
        this.RotationSpeed = RotationSpeed;
        this.OpacityDegradation = OpacityDegradation;
        this.ScaleDegradation = ScaleDegradation;
        this.RemainingTimeToLive = TimeToLive;
    }
    public NonSimLargeDebris SetScale(float Scale) {
        this.Scale = Scale;
        return this;
    }

    public NonSimLargeDebris ForceXOffsetAndWidth(int ForcedXOffset, int ForcedWidth) {
        this.ForcedXOffset = ForcedXOffset;
        this.ForcedWidth = ForcedWidth;
        return this;
    }
    public NonSimLargeDebris SetOpacity(float Opacity) {
        this.Opacity = Opacity;
        return this;
    }
    public NonSimLargeDebris SetWhiteness(float Whiteness, float WhitenessDegradation) {
        this.Whiteness = Whiteness;
        this.WhitenessDegradation = WhitenessDegradation;
        return this;
    }
    public NonSimLargeDebris SetOtherAnimator(OtherAnimator Anim) {
        // Stores the result of CreateCopy rather than the given animator, and takes its current
        // image at once.
        this.Animator = Anim.CreateCopy();
        this.Img = this.Animator.Image;
        return this;
    }
    public NonSimLargeDebris SetToFlyOffInAnyDirection(float MovementRate, float GravityRate) {
        float flyOffRads = (float)Mat.DegreesToRadiansD(Configuration.PermanentRandom.Next(0, 360));
        this.VelocityX = (float)(MovementRate * Mathf.Cos(flyOffRads));
        this.VelocityY = (float)(MovementRate * Mathf.Sin(flyOffRads));
        this.GravityRate = GravityRate;
        return this;
    }
    public NonSimLargeDebris SetToFlyOffInAnUpwardsDirection(float MovementRate, float GravityRate) {
        // Angles are in degrees where -90 points straight up, since negative Y is upward. The
        // random value between -60 and 60 tilts the direction up to 60 degrees either side of
        // vertical.
        float flyOffRads = (float)Mat.DegreesToRadiansD(Configuration.PermanentRandom.Next(-60, 60) - 90);
        this.VelocityX = (float)(MovementRate * Mathf.Cos(flyOffRads));
        this.VelocityY = (float)(MovementRate * Mathf.Sin(flyOffRads));
        this.GravityRate = GravityRate;
        return this;
    }
    public NonSimLargeDebris SetToFlyOffInAnUpwardsHalfDirection(float MovementRate, float GravityRate, bool IsLeft) {
        // The left side picks between -150 and -120 degrees, and the right side between -60 and
        // -30, so the debris leans up and outward.
        float flyOffRads = (float)Mat.DegreesToRadiansD(Configuration.PermanentRandom.Next(IsLeft ? -60 : 30, IsLeft ? -30 : 60) - 90);
        this.VelocityX = (float)(MovementRate * Mathf.Cos(flyOffRads));
        this.VelocityY = (float)(MovementRate * Mathf.Sin(flyOffRads));
        this.GravityRate = GravityRate;
        return this;
    }
    /// <summary>
    /// Starts moving upward. The negative gravity keeps adding upward speed, so the rise speeds up.
    /// </summary>
    public NonSimLargeDebris SetToRiseSlowly(float StartingMovementRate, float Acceleration) {
        this.VelocityX = 0;
        this.VelocityY = -StartingMovementRate;
        this.GravityRate = -Acceleration;
        return this;
    }

    public void UpdateNonSim(float EffectiveDeltaTime) {
        if(RotationSpeed != 0) RotationDegrees += RotationSpeed * EffectiveDeltaTime;
        if(OpacityDegradation != 0) Opacity -= OpacityDegradation * EffectiveDeltaTime;
        // An extra fade in the last quarter second gets stronger as the end nears. With 0.1
        // seconds left, the rate is (0.15 / 0.25) x 3 = 1.8 opacity per second.
        if(RemainingTimeToLive < 0.25f) Opacity -= ((0.25f - RemainingTimeToLive) / 0.25f) * 3f * EffectiveDeltaTime;

        if(WhitenessDegradation != 0) {
            Whiteness -= WhitenessDegradation * EffectiveDeltaTime;
            if(Whiteness < 0)
                Whiteness = 0;
        }
        if(ScaleDegradation != 0) Scale -= ScaleDegradation * EffectiveDeltaTime;
        if(VelocityX != 0) CenterX += VelocityX * EffectiveDeltaTime;
        // Gravity changes vertical speed before the position moves, so it takes effect in the same
        // frame.
        if(GravityRate != 0) VelocityY += GravityRate * EffectiveDeltaTime;
        if(VelocityY != 0) CenterY += VelocityY * EffectiveDeltaTime;
        RemainingTimeToLive -= EffectiveDeltaTime;
        // Opacity and scale are not clamped. Instead, reaching zero or below ends the lifetime at
        // once.
        if(Scale <= 0f) RemainingTimeToLive = 0f;
        if(Opacity <= 0f) RemainingTimeToLive = 0f;

        if(Animator != null) {
            Animator.UpdateNonSim(EffectiveDeltaTime);
            Img = Animator.Image;
            // When the animation reaches its end, the debris ends with it.
            if(Animator.Counter.HasHitEnd) RemainingTimeToLive = 0f;
        }
    }

    public void Render(UnityRenderer R) {
        // A forced width draws a horizontal slice of the image, tiled, starting at the forced
        // offset, and Scale is ignored. Otherwise the whole image is drawn at Scale.
        if(ForcedWidth != 0) {
            R.DrawImage(this.Img,
                Mathf.RoundToInt(CenterX), Mathf.RoundToInt(CenterY),
                new Color(Whiteness, Whiteness, Whiteness, Opacity), ShaderType.Normal, RotationDegrees, 0, this.FlipX, this.FlipY,
                (float)ForcedXOffset, 0f, (float)ForcedWidth, (float)Img.SpriteWidth, false, UVUseType.ExtendedTiled,
                DrawFrom.CenterGameUnits, AnchorLocation.Center, DrawLayer.WorldMap_LargeDebrisBySeries);
        } else {
            R.DrawImageScaled(this.Img,
                Mathf.RoundToInt(CenterX), Mathf.RoundToInt(CenterY),
                new Color(Whiteness, Whiteness, Whiteness, Opacity), ShaderType.Normal, RotationDegrees, 0f,
                Scale, this.FlipX, this.FlipY, false, DrawFrom.CenterGameUnits, AnchorLocation.Center,
                DrawLayer.WorldMap_LargeDebrisBySeries);
        }
    }
}
