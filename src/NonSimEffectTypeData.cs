/*
 * Builds a table of per-effect-type settings, one entry per NonSimEffectType, each holding a
 * reference animator that NonSimEffect draws its own animator from. Initialize fills Lookup once
 * by constructing each type in turn; the constructor picks frame count, sprite size, sprite
 * dictionary and unload policy from a switch and builds the animator from the path
 * Particles/<Type>/<Type>. PreloadImagesForAllEffects initializes first and then preloads every
 * entry, UnloadAllImages frees images except for types flagged to stay loaded, and ParseFromString
 * turns a name into a type, falling back to None.
 */
using System;

public class NonSimEffectTypeData
{
    /// <summary>
    /// Indexed by the enum's integer value with Length as the size, so every real type has a slot;
    /// entries stay null until Initialize runs.
    /// </summary>
    public static NonSimEffectTypeData[] Lookup = new NonSimEffectTypeData[(int)NonSimEffectType.Length];

    public NonSimEffectType Type;
    private string AnimatorCreationString;
    private int AnimatorFrames;
    public OtherAnimator ReferenceAnimator = null;
    public NonSimEffectLevel NonSimEffectLevel = NonSimEffectLevel.PreForeground;
    public AnchorLocation AnchorType = AnchorLocation.Center;
    public int ViewportCullingDistance = 256;
    private SpriteDict AnimatorCreationSpriteDict = SpriteDict.None;
    /// <summary>
    /// Readonly, so it can be assigned only in the constructor's switch.
    /// </summary>
    public readonly int AnimatorSpriteSize = 0;
    private int NumberOfTimesToCopySingleFrame = 0;
    public bool SkipsFirstFrame = false;
    /// <summary>
    /// When true, UnloadAllImages leaves this type's images loaded.
    /// </summary>
    public bool LoadImmediatelyAndNeverUnload = false;

    /// <summary>
    /// Guards Initialize so Lookup is filled only once; later calls return at once.
    /// </summary>
    private static bool HasInitialized = false;

    public NonSimEffectTypeData( NonSimEffectType Type )
    {
        this.Type = Type;

        bool shouldSkipSortingBasedOnShader = false;
        bool ShouldInvertSortingBasedOnDrawOrder = false;

        switch (this.Type)
        {
            // None and Length get no animator path, so their ReferenceAnimator stays null and
            // preload and unload skip them.
            case NonSimEffectType.None:
            case NonSimEffectType.Length:
                break;
            case NonSimEffectType.DustCloud:
                // For DustCloud this builds Particles/DustCloud/DustCloud; every case follows the
                // same pattern with the type's own name.
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 23;
                this.AnimatorSpriteSize = 32;
                this.AnimatorCreationSpriteDict = SpriteDict.d256;
                this.LoadImmediatelyAndNeverUnload = false;
                break;
            case NonSimEffectType.ShotHitShip:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 44;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d2048;
                this.LoadImmediatelyAndNeverUnload = true;
                break;
            case NonSimEffectType.ShotHitShield:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 48;
                this.AnimatorSpriteSize = 64;
                this.AnimatorCreationSpriteDict = SpriteDict.d512;
                this.LoadImmediatelyAndNeverUnload = true;
                break;
            case NonSimEffectType.ExplosionShipSmall:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 32;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d1024;
                this.LoadImmediatelyAndNeverUnload = true;
                break;
            case NonSimEffectType.ExplosionShipMedium:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 48;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d2048;
                this.LoadImmediatelyAndNeverUnload = true;
                break;
            case NonSimEffectType.ExplosionShipLarge:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 48;
                this.AnimatorSpriteSize = 256;
                this.AnimatorCreationSpriteDict = SpriteDict.d2048;
                this.LoadImmediatelyAndNeverUnload = true;
                break;
            case NonSimEffectType.ExplosionShipGiant:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 38;
                this.AnimatorSpriteSize = 512;
                this.AnimatorCreationSpriteDict = SpriteDict.d2048_2048_2048;
                this.LoadImmediatelyAndNeverUnload = true;
                break;
            case NonSimEffectType.Exhaust:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 1;
                this.AnimatorSpriteSize = 16;
                this.AnimatorCreationSpriteDict = SpriteDict.d16;
                this.LoadImmediatelyAndNeverUnload = false;
                break;
            case NonSimEffectType.Bombing:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 87;
                this.AnimatorSpriteSize = 128;
                this.AnimatorCreationSpriteDict = SpriteDict.d2048;
                this.LoadImmediatelyAndNeverUnload = false;
                break;
            case NonSimEffectType.ExplosionArmada:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 49;
                this.AnimatorSpriteSize = 64;
                this.AnimatorCreationSpriteDict = SpriteDict.d512;
                this.LoadImmediatelyAndNeverUnload = false;
                break;
            case NonSimEffectType.GroundFighting:
                this.AnimatorCreationString = "Particles/" + this.Type.ToString() + "/" + this.Type.ToString();
                this.AnimatorFrames = 60;
                this.AnimatorSpriteSize = 64;
                this.AnimatorCreationSpriteDict = SpriteDict.d512;
                this.LoadImmediatelyAndNeverUnload = false;
                break;
            // Any new enum value needs a case here, or Initialize throws when it reaches that
            // value.
            default:
                throw new Exception( "NonSimEffectTypeData.ctor: no switch case defined for NonSimEffectType '" + this.Type.ToString() + "'!" );
        }

        // Only types with a path get an animator; it is created with looping off and speed 40.
        if ( this.AnimatorCreationString != null)
        {
            this.ReferenceAnimator = OtherAnimator.Create(  this.AnimatorCreationString, this.AnimatorFrames,
                this.NumberOfTimesToCopySingleFrame, false, 40.0f, CompressionType.AlwaysCompressed,
                    UnityEngine.TextureWrapMode.Clamp, this.AnimatorSpriteSize, this.AnimatorCreationSpriteDict, false );

            if (shouldSkipSortingBasedOnShader && this.ReferenceAnimator.Images != null)
            {
                for (int i = 0; i < this.ReferenceAnimator.Images.Length; i++)
                    this.ReferenceAnimator.Images[i].ShouldSkipSortingBasedOnShader = shouldSkipSortingBasedOnShader;
            }

            if (ShouldInvertSortingBasedOnDrawOrder && this.ReferenceAnimator.Images != null)
            {
                for (int i = 0; i < this.ReferenceAnimator.Images.Length; i++)
                    this.ReferenceAnimator.Images[i].ShouldInvertSortingBasedOnDrawOrder = ShouldInvertSortingBasedOnDrawOrder;
            }
        }
    }

    public static void Initialize()
    {
        if (HasInitialized)
            return;
        HasInitialized = true;
        // Constructs every value from None up to, not including, Length, so Lookup has no null
        // slots afterwards, though None's entry has no animator.
        for (NonSimEffectType index = NonSimEffectType.None; index < NonSimEffectType.Length; ++index)
            Lookup[(int)index] = new NonSimEffectTypeData(index);
    }

    public void PreloadAllImages()
    {
        if (this.ReferenceAnimator != null)
        {
            try
            {
                this.ReferenceAnimator.PreloadAllImages();
            }
            catch
            {
                // Reports which type failed and rethrows, so the original exception still reaches
                // the caller.
                ZenmevelDebugging.ProcessAssertionFailure("NonSimEffectTypeData.PreloadAllImages:exception thrown for NonSimEffectType." + this.Type);
                throw;
            }
        }
    }

    public static void PreloadImagesForAllEffects()
    {
        // Initialize runs first so Lookup is filled before it is read; it returns at once if that
        // already happened.
        NonSimEffectTypeData.Initialize();
        for (NonSimEffectType index = NonSimEffectType.None; index < NonSimEffectType.Length; ++index)
            NonSimEffectTypeData.Lookup[(int)index].PreloadAllImages();
    }

    public void UnloadAllImages()
    {
        if (this.LoadImmediatelyAndNeverUnload)
            return;
        if (this.ReferenceAnimator != null)
            this.ReferenceAnimator.UnloadAllImages();
    }

    /// <summary>
    /// Matches names case-insensitively; an unknown name or null shows a local message, logs it and
    /// returns None instead of throwing. Enum.Parse also accepts numeric strings, so a number
    /// parses even when no enum value has it.
    /// </summary>
    public static NonSimEffectType ParseFromString(string Value)
    {
        try
        {
            return (NonSimEffectType)Enum.Parse(typeof(NonSimEffectType), Value, true);
        }
        catch
        {
            ZenmevelGUIManager.Instance.AddLocalMessage("Unknown NonSimEffectType '" + Value + "'", ColorMath.LightRed);
            ZenmevelDebugging.ZenmevelDebugLog("Unknown NonSimEffectType '" + Value + "'", Verbosity.Displayed);
            return NonSimEffectType.None;
        }
    }
}
