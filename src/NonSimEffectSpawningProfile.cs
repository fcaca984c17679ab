/*
 * Holds one configured recipe for emitting non-simulation visual effects and turns it into
 * concrete effect instances. A profile is obtained through Create, then tuned through the Set
 * methods and the public fields. Each CreateEffect call first applies an emission timer, then
 * decides how many effects to make and calls CreateEffectInner once per effect. CreateEffectInner
 * picks each property at random between its minimum and maximum, builds the effect, and adds it to
 * one of three game-wide lists chosen by draw level. The effects made by the latest call are also
 * left in a static list shared by every profile.
 */
using System;
using System.Collections.Generic;

public class NonSimEffectSpawningProfile {
    public NonSimEffectTypeData TypeData;

    public int MinimumXOffset = 0;
    public int MaximumXOffset = 0;
    public int MinimumYOffset = 0;
    public int MaximumYOffset = 0;
    public float MinimumSpeed = 0;
    public float MaximumSpeed = 0;
    /// <summary>
    /// MinAngle and MaxAngle are not absolute headings: CreateEffectInner adds a random value in
    /// this range to the direction the emitter is moving. The default of 0 to 360 therefore allows
    /// any direction.
    /// </summary>
    public int MinAngle = 0;
    public int MaxAngle = 360;
    public void SetRotations(float MinimumRotation, float MaximumRotation, float MinimumRotationSpeed, float MaximumRotationSpeed) {
        this.MinimumRotation = MinimumRotation;
        this.MaximumRotation = MaximumRotation;
        this.MinimumRotationSpeed = MinimumRotationSpeed;
        this.MaximumRotationSpeed = MaximumRotationSpeed;
    }
    public void SetMovement(float MinimumSpeed, float MaximumSpeed) {
        this.MinimumSpeed = MinimumSpeed; this.MaximumSpeed = MaximumSpeed;
        // The fields are assigned before this check, so a rejected call still leaves the bad
        // values stored. The message reads TypeData, so the profile must come from Create.
        if (this.MinimumSpeed < 0 || this.MaximumSpeed < this.MinimumSpeed) throw new System.Exception("SetMovement invalid value for " + TypeData.Type);
    }
    /// <summary>
    /// Same speed check as the two-argument overload; the angle range is stored without any check.
    /// </summary>
    public void SetMovement(float MinimumSpeed, float MaximumSpeed, int MinAngle, int MaxAngle) {
        this.MinimumSpeed = MinimumSpeed; this.MaximumSpeed = MaximumSpeed;
        this.MinAngle = MinAngle; this.MaxAngle = MaxAngle;
        if (this.MinimumSpeed < 0 || this.MaximumSpeed < this.MinimumSpeed) throw new System.Exception("SetMovement invalid value for " + TypeData.Type);
    }
    public void SetOffsets(int MinimumXOffset, int MaximumXOffset, int MinimumYOffset, int MaximumYOffset) {
        this.MinimumXOffset = MinimumXOffset; this.MaximumXOffset = MaximumXOffset; this.MinimumYOffset = MinimumYOffset; this.MaximumYOffset = MaximumYOffset;
    }
    public void SetFades(float MinimumStartingAlpha, float MaximumStartingAlpha, float AlphaFadeInSpeed, float AlphaFadeOutSpeed, float MinimumFadeOutAlpha, float MaximumFadeInAlpha) {
        this.MinimumStartingAlpha = MinimumStartingAlpha; this.MaximumStartingAlpha = MaximumStartingAlpha;
        this.AlphaFadeInSpeed = AlphaFadeInSpeed; this.AlphaFadeOutSpeed = AlphaFadeOutSpeed;
        this.MinimumFadeOutAlpha = MinimumFadeOutAlpha; this.MaximumFadeInAlpha = MaximumFadeInAlpha;
    }
    public void SetDelay(float MinimumTimeToDelayBeforeShow, float MaximumTimeToDelayBeforeShow) {
        this.MinimumTimeToDelayBeforeShow = MinimumTimeToDelayBeforeShow; this.MaximumTimeToDelayBeforeShow = MaximumTimeToDelayBeforeShow;
    }
    public void SetScale(float MinimumStartingScale, float MaximumStartingScale, float MinimumEndingScale, float MaximumEndingScale, float ScaleChangeSpeed) {
        this.MinimumStartingScale = MinimumStartingScale; this.MaximumStartingScale = MaximumStartingScale;
        this.MinimumEndingScale = MinimumEndingScale; this.MaximumEndingScale = MaximumEndingScale;
        this.ScaleChangeSpeed = ScaleChangeSpeed;
    }
    public void SetHSVShifts(float HueShift) {
        this.HueShift = HueShift;
    }

    public int CreateExtrasFromBoundingBoxOfEntity = 0;
    public bool SkipWarningsFromExtrasCreationOnBoundingBoxOfEntity = false;
    public bool FillBoundingBoxOfEntity = false;
    public bool AllowMirrorOnXAxis = true;
    public bool AllowMirrorOnYAxis = true;
    public int Spacing = 0;
    public bool AlwaysMirrorOnXAxis = false;
    public bool AlwaysMirrorOnYAxis = false;
    public float MinimumRotation = 0f;
    public float MaximumRotation = 360f;
    public float MinimumRotationSpeed = 0;
    public float MaximumRotationSpeed = 0;
    public UnityEngine.Color DiffuseColor = UnityEngine.Color.white;
    public ShaderType Shader = ShaderType.Normal;
    public float AnimatorSpeed = 40;
    public int OffsetInFrontOfMinSpeed = 5;
    public int OffsetInFrontOf = 0;
    public int OffsetAboveForCenter = 0;
    public int FirstFrameToUse = 0;
    public bool LoopAnimation = false;

    public float MinimumStartingAlpha = 1f;
    public float MaximumStartingAlpha = 1f;
    public float AlphaFadeInSpeed = 0;
    public float AlphaFadeOutSpeed = 0;
    public float MinimumFadeOutAlpha = 0f;
    public float MaximumFadeInAlpha = 1f;
    public float MinimumTimeToDelayBeforeShow = 0;
    public float MaximumTimeToDelayBeforeShow = 0;
    public float MinimumStartingScale = 1;
    public float MaximumStartingScale = 1;
    public float MinimumEndingScale = 1;
    public float MaximumEndingScale = 1;
    public float ScaleChangeSpeed = 0;
    public bool ShouldStayRelativeToEntity = false;
    public bool ShouldHideWhenAdditiveBlendingDisabled = false;
    public float SecondsBetweenEmissions = 0;
    public float HueShift = 0;
    public float GravityRate = 0f;
    public NonSimEffectLevel NonSimEffectLevel = global::NonSimEffectLevel.PreCentral;
    public DrawFrom DrawFrom = global::DrawFrom.CenterGameUnits;
    /// <summary>
    /// Private, so Create is the only way to get a profile, and every profile has TypeData set.
    /// </summary>
    private NonSimEffectSpawningProfile() {
    }
    public static NonSimEffectSpawningProfile Create(NonSimEffectType TypeToSpawn, int OffsetAboveForCenter) {
        NonSimEffectSpawningProfile toReturn = new NonSimEffectSpawningProfile();
        // The enum's integer value is used as the index into the lookup table.
        toReturn.TypeData = NonSimEffectTypeData.Lookup[(int)TypeToSpawn];
        toReturn.OffsetAboveForCenter = OffsetAboveForCenter;
        return toReturn;
    }

    /// <summary>
    /// Static and shared by every profile; each CreateEffect call clears it first, so callers must
    /// read it right after the call and before any other profile emits. Every early return leaves
    /// it empty.
    /// </summary>
    public static List<NonSimEffect> NewlyCreatedNonSimEffects = new List<NonSimEffect>();
    public void CreateEffect(Ship EmittingShip, ZenmevelPoint Location, float EmitterMovementX, float EmitterMovementY, ref float AccumulatedSecondsSinceLastEmisson, bool SetRelativePositionFields, bool UseHSV, float NextHSV, float EffectiveDeltaTime) {
        NewlyCreatedNonSimEffects.Clear();
        // Effects flagged this way are skipped entirely when the player has additive blending
        // turned off.
        if(ShouldHideWhenAdditiveBlendingDisabled && Game.Instance.GameSettings.DisableAdditiveBlending) return;
        // The caller owns the timer through the ref parameter. For example, with a 0.5 second
        // interval and 0.2 seconds per frame, the timer reads 0.2, then 0.4 (no emission), then
        // 0.6, which emits and resets it to 0. The extra 0.1 is dropped, not carried over.
        if(SecondsBetweenEmissions > 0) {
            AccumulatedSecondsSinceLastEmisson += EffectiveDeltaTime;
            if (AccumulatedSecondsSinceLastEmisson >= SecondsBetweenEmissions) {
                AccumulatedSecondsSinceLastEmisson = 0;
            } else {
                return;
            }
        }
        int loops_to_make = 1;
        ZenmevelRectangle rect = ZenmevelRectangle.AllZerosInstance;
        // One effect is made per share of the ship sprite's area, clamped to the range 1 to 100. A
        // 64x64 sprite with a value of 50 gives 4096 / 50 = 81 effects after integer division.
        // With a value of 10 it gives 409, which logs a warning unless suppressed and is cut to
        // 100. Values of 0 or 1, or a null ship, give one effect.
        if(CreateExtrasFromBoundingBoxOfEntity > 1 && EmittingShip != null) {
            int sizeOfImage = EmittingShip.Design.TypeData.UnlitImage.SpriteWidth * EmittingShip.Design.TypeData.UnlitImage.SpriteHeight;
            sizeOfImage /= CreateExtrasFromBoundingBoxOfEntity;
            if(sizeOfImage < 1) sizeOfImage = 1;
            if(sizeOfImage > 100) {
                if(!SkipWarningsFromExtrasCreationOnBoundingBoxOfEntity) ZenmevelDebugging.TellTheDeveloper(sizeOfImage + " effects tried to spawn of type:" + TypeData.Type + "!");
                sizeOfImage = 100;
            }
            loops_to_make = sizeOfImage;
        }
        for(int q = 0; q < loops_to_make; q++) {
            NonSimEffect emittedEffect = CreateEffectInner(rect, Location, EmitterMovementX, EmitterMovementY, SetRelativePositionFields);
            // A value of -1 marks an effect that has no emitting ship.
            emittedEffect.EmittingShipID = (EmittingShip == null ? -1 : EmittingShip.PrimaryKeyID);
            // Hue coloring from the caller replaces the effect's own hue and shader setting.
            if(UseHSV) {
                emittedEffect.HueShift = NextHSV;
                emittedEffect.Shader = ShaderType.HSV;
            }
            NewlyCreatedNonSimEffects.Add(emittedEffect);
        }
    }

    /// <summary>
    /// Returns one effect that is already added to a game-wide list, so the caller only needs to
    /// annotate it. Location is moved by the chosen offsets before the effect is created.
    /// </summary>
    private NonSimEffect CreateEffectInner(ZenmevelRectangle EmittingEntityRect, ZenmevelPoint Location, float EmitterMovementX, float EmitterMovementY, bool SetRelativePositionFields) {
        int arbitraryXMovement = 0;
        int arbitraryYMovement = 0;
        float sizeScale = 1f;
        // Fill mode places the effect at a random point inside the emitter's rectangle and records
        // that point as an offset from Location. Otherwise the offset comes from the configured X
        // and Y ranges.
        if(FillBoundingBoxOfEntity && EmittingEntityRect.Width > 0 && EmittingEntityRect.Height > 0) {
            int xCoord = Configuration.PermanentRandom.NextInclus(EmittingEntityRect.Left, EmittingEntityRect.Right);
            int yCoord = Configuration.PermanentRandom.NextInclus(EmittingEntityRect.Top, EmittingEntityRect.Bottom);
            arbitraryXMovement = xCoord - Location.X;
            arbitraryYMovement = yCoord - Location.Y;
            if(TypeData.AnimatorSpriteSize > 0) {
                {
                    // Shrinks the sprite to fit small emitters, with a floor of 0.4. A 20x30
                    // rectangle with a 60 pixel sprite gives 30 / 60 = 0.5. A 10x5 rectangle gives
                    // about 0.17, which is raised to 0.4. Emitters at least as large as the sprite
                    // keep a scale of 1.
                    int maxEmittingEntityDimension = EmittingEntityRect.Width > EmittingEntityRect.Height ? EmittingEntityRect.Width : EmittingEntityRect.Height;
                    if(maxEmittingEntityDimension < TypeData.AnimatorSpriteSize)
                        sizeScale = (float)maxEmittingEntityDimension / TypeData.AnimatorSpriteSize;
                    if(sizeScale < 0.4f) sizeScale = 0.4f;
                }
            }
        } else {
            arbitraryXMovement = Configuration.PermanentRandom.Next(MinimumXOffset, MaximumXOffset);
            arbitraryYMovement = Configuration.PermanentRandom.Next(MinimumYOffset, MaximumYOffset);
        }
        Location.X += arbitraryXMovement;
        Location.Y += arbitraryYMovement;

        bool mirrorOnXAxis = false;
        bool mirrorOnYAxis = false;
        // Allowed axes are mirrored at random. An Always flag then forces mirroring even when the
        // matching Allow flag is off.
        if(AllowMirrorOnXAxis) mirrorOnXAxis = Configuration.PermanentRandom.NextBool();
        if(AllowMirrorOnYAxis) mirrorOnYAxis = Configuration.PermanentRandom.NextBool();
        if(AlwaysMirrorOnXAxis) mirrorOnXAxis = true;
        if(AlwaysMirrorOnYAxis) mirrorOnYAxis = true;

        bool emitterBarelyMoving = false;
        // The emitter counts as barely moving only when both speed components are under the
        // threshold. In that case the forward offset below is skipped.
        if(Math.Abs(EmitterMovementX) < OffsetInFrontOfMinSpeed && Math.Abs(EmitterMovementY) < OffsetInFrontOfMinSpeed) {
            emitterBarelyMoving = true;
        }
        // Taken from the caller's movement before the stationary substitution below, so the
        // forward offset follows the real heading.
        float movementDirectionRadians = (float)Mat.AngleBetweenPointsRadiansDouble(0, 0, EmitterMovementX, EmitterMovementY);
        float speed = Configuration.PermanentRandom.NextFloat(MinimumSpeed, MaximumSpeed);
        float angle = 0;
        if(speed > 0) {
            // A stationary emitter has no heading, so one of the four axis directions is picked at
            // random. This gives the angle spread below a base to add to.
            if(EmitterMovementX == 0 && EmitterMovementY == 0) {
                if(Configuration.PermanentRandom.NextBool()) {
                    if(Configuration.PermanentRandom.NextBool())
                        EmitterMovementX = -1;
                    else
                        EmitterMovementX = 1;
                } else {
                    if(Configuration.PermanentRandom.NextBool())
                        EmitterMovementY = -1;
                    else
                        EmitterMovementY = 1;
                }
            }
            angle = (float)Mat.AngleBetweenPointsDegreesDouble(0, 0, EmitterMovementX, EmitterMovementY);
            angle += Configuration.PermanentRandom.NextFloat((float)MinAngle, (float)MaxAngle);
            // Folds the angle back into the range 0 to 360 before converting to radians. A 270
            // degree heading plus a random 100 gives 370, which becomes 10.
            for(; angle < 0; angle = 360 + angle) { }
            while(angle > 360) angle -= 360;
            angle = (float)Mat.DegreesToRadiansD(angle);
        }
        // Pushes the spawn point OffsetInFrontOf units along the emitter's heading, rounded to
        // whole units.
        if(OffsetInFrontOf != 0 && !emitterBarelyMoving) {
            Location.X += (int)UnityEngine.Mathf.RoundToInt(OffsetInFrontOf * UnityEngine.Mathf.Cos(movementDirectionRadians));
            Location.Y += (int)UnityEngine.Mathf.RoundToInt(OffsetInFrontOf * UnityEngine.Mathf.Sin(movementDirectionRadians));
        }
        float neX = (float)(speed * Math.Cos(angle));
        float neY = (float)(speed * Math.Sin(angle));

        // When the rotation bounds are equal, that value is used directly and no random number is
        // drawn for it. Both scales are multiplied by the fit factor computed above.
        NonSimEffect newEffect = NonSimEffect.Create(TypeData.Type, OffsetAboveForCenter, Location, neX, neY, MinimumRotation == MaximumRotation ? MinimumRotation : Configuration.PermanentRandom.NextFloat(MinimumRotation, MaximumRotation),
            Configuration.PermanentRandom.NextFloat(MinimumRotationSpeed, MaximumRotationSpeed), DiffuseColor, AnimatorSpeed, LoopAnimation,
            Shader, mirrorOnXAxis, mirrorOnYAxis, Configuration.PermanentRandom.NextFloat(MinimumStartingAlpha, MaximumStartingAlpha), AlphaFadeInSpeed, AlphaFadeOutSpeed, MinimumFadeOutAlpha, MaximumFadeInAlpha,
            Configuration.PermanentRandom.NextFloat(MinimumTimeToDelayBeforeShow, MaximumTimeToDelayBeforeShow),
            Configuration.PermanentRandom.NextFloat(MinimumStartingScale, MaximumStartingScale) * sizeScale, Configuration.PermanentRandom.NextFloat(MinimumEndingScale, MaximumEndingScale) * sizeScale,
            ScaleChangeSpeed, HueShift, GravityRate
            );
        newEffect.DrawFrom = DrawFrom;
        // A start frame is applied only when it is positive and the effect has an animator with a
        // counter.
        if(FirstFrameToUse > 0 && newEffect.Animator != null && newEffect.Animator.Counter != null)
            newEffect.Animator.Counter.Count = FirstFrameToUse;
        // Stores only the random or fill offset, not the forward offset, relative to the emitter.
        if(SetRelativePositionFields) {
            newEffect.OffsetFromEntity.x = arbitraryXMovement;
            newEffect.OffsetFromEntity.y = arbitraryYMovement;
        }
        // A Background setting on either the type data or the profile wins, then PreForeground.
        // Everything else goes to PreCentral.
        if(TypeData.NonSimEffectLevel == global::NonSimEffectLevel.Background || this.NonSimEffectLevel == global::NonSimEffectLevel.Background)
            Game.Instance.NonSimEffectsBackground.Add(newEffect);
        else if(TypeData.NonSimEffectLevel == global::NonSimEffectLevel.PreForeground || this.NonSimEffectLevel == global::NonSimEffectLevel.PreForeground)
            Game.Instance.NonSimEffectsPreForeground.Add(newEffect);
        else
            Game.Instance.NonSimEffectsPreCentral.Add(newEffect);
        return newEffect;
    }
}
