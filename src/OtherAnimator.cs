using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A frame animation over the cells of one or more sprite sheets. The sheets are named by the
/// SpriteDict: d2048_2048 means two square sheets of 2048 pixels, loaded as BaseImageName + "_Dict"
/// and BaseImageName + "_Dict2". Frames fill the cells of SpriteSize pixels sheet by sheet, in the
/// cell order GameImageIndexer uses. The frame is advanced by a Counter at FramesPerSecond; copies
/// share the frames but keep their own counter.
/// </summary>
public class OtherAnimator
{
    public readonly string BaseImageName;
    public readonly IGameImage[] Images;
    public readonly bool Loops;
    public readonly float FramesPerSecond;
    /// <summary>
    /// The frame to draw now. UpdateNonSim sets it, and a caller may set it to a frame of its own.
    /// </summary>
    public IGameImage Image;
    public Counter Counter;

    private OtherAnimator( string BaseImageName, IGameImage[] Images, bool Loops, float FramesPerSecond )
    {
        this.BaseImageName = BaseImageName;
        this.Images = Images;
        this.Loops = Loops;
        this.FramesPerSecond = FramesPerSecond;
        this.Counter = new Counter( FramesPerSecond, 0, Images.Length, false );
        this.Image = Images.Length > 0 ? Images[0] : null;
    }

    #region creation
    /// <summary>
    /// A still set of frames that callers pick from by index: no looping and no frame rate.
    /// </summary>
    public static OtherAnimator Create( string BaseImageName, int Frames, CompressionType Compression, TextureWrapMode WrapMode, int SpriteSize, SpriteDict Dict )
    {
        return Create( BaseImageName, Frames, 0, false, 0f, Compression, WrapMode, SpriteSize, Dict, Expansion.None, false );
    }

    public static OtherAnimator Create( string BaseImageName, int Frames, bool Loops, float FramesPerSecond, CompressionType Compression, TextureWrapMode WrapMode, int SpriteSize, SpriteDict Dict, bool LoadImmediately )
    {
        return Create( BaseImageName, Frames, 0, Loops, FramesPerSecond, Compression, WrapMode, SpriteSize, Dict, Expansion.None, LoadImmediately );
    }

    public static OtherAnimator Create( string BaseImageName, int Frames, bool Loops, float FramesPerSecond, CompressionType Compression, TextureWrapMode WrapMode, int SpriteSize, SpriteDict Dict, Expansion ExpansionNumber, bool LoadImmediately )
    {
        return Create( BaseImageName, Frames, 0, Loops, FramesPerSecond, Compression, WrapMode, SpriteSize, Dict, ExpansionNumber, LoadImmediately );
    }

    /// <summary>
    /// NumberOfTimesToCopySingleFrame repeats each frame that many extra times, which slows the
    /// animation without changing its rate: 2 shows every frame three times.
    /// </summary>
    public static OtherAnimator Create( string BaseImageName, int Frames, int NumberOfTimesToCopySingleFrame, bool Loops, float FramesPerSecond, CompressionType Compression, TextureWrapMode WrapMode, int SpriteSize, SpriteDict Dict, bool LoadImmediately )
    {
        return Create( BaseImageName, Frames, NumberOfTimesToCopySingleFrame, Loops, FramesPerSecond, Compression, WrapMode, SpriteSize, Dict, Expansion.None, LoadImmediately );
    }

    /// <summary>
    /// A new animator over frames that already exist, starting on the first frame.
    /// </summary>
    public static OtherAnimator Create( string BaseImageName, IGameImage[] Images, bool Loops, float FramesPerSecond )
    {
        return new OtherAnimator( BaseImageName, Images, Loops, FramesPerSecond );
    }

    /// <summary>
    /// Frames beyond the cells the sheets hold are left out, so a too small SpriteDict gives a
    /// shorter animation rather than an error.
    /// </summary>
    private static OtherAnimator Create( string BaseImageName, int Frames, int NumberOfTimesToCopySingleFrame, bool Loops, float FramesPerSecond, CompressionType Compression, TextureWrapMode WrapMode, int SpriteSize, SpriteDict Dict, Expansion ExpansionNumber, bool LoadImmediately )
    {
        int[] sheetSizes = GetSheetSizes( Dict );
        List<IGameImage> frames = new List<IGameImage>();
        for ( int sheet = 0; sheet < sheetSizes.Length && frames.Count < Frames; sheet++ )
        {
            string sheetName = BaseImageName + "_Dict" + ( sheet == 0 ? "" : ( sheet + 1 ).ToString() );
            GameImage sheetImage = Game.Instance.LoadImage( sheetName, sheetSizes[sheet], Compression, WrapMode, ExpansionNumber, LoadImmediately, false );
            int cellsPerSide = SpriteSize > 0 ? sheetSizes[sheet] / SpriteSize : 0;
            int cells = cellsPerSide * cellsPerSide;
            for ( int cell = 0; cell < cells && frames.Count < Frames; cell++ )
                frames.Add( new GameImageIndexer( sheetImage, SpriteSize, cell ) );
        }

        IGameImage[] images = new IGameImage[frames.Count * ( 1 + NumberOfTimesToCopySingleFrame )];
        int index = 0;
        for ( int i = 0; i < frames.Count; i++ )
        {
            for ( int copy = 0; copy <= NumberOfTimesToCopySingleFrame; copy++ )
                images[index++] = frames[i];
        }
        return new OtherAnimator( BaseImageName, images, Loops, FramesPerSecond );
    }

    /// <summary>
    /// Reads the sheet sizes from the SpriteDict name: d1024_1024_512 gives 1024, 1024 and 512. None
    /// gives no sheets.
    /// </summary>
    private static int[] GetSheetSizes( SpriteDict Dict )
    {
        if ( Dict == SpriteDict.None )
            return new int[0];
        string[] parts = Dict.ToString().Substring( 1 ).Split( '_' );
        int[] sizes = new int[parts.Length];
        for ( int i = 0; i < parts.Length; i++ )
            sizes[i] = Convert.ToInt32( parts[i] );
        return sizes;
    }
    #endregion

    #region copies
    public OtherAnimator CreateCopy()
    {
        return new OtherAnimator( BaseImageName, Images, Loops, FramesPerSecond );
    }

    /// <summary>
    /// Copies start on a random frame so that many of them on screen do not animate in step.
    /// </summary>
    public OtherAnimator CreateCopyStartingOnRandomFrame()
    {
        OtherAnimator copy = CreateCopy();
        if ( Images.Length > 0 )
        {
            int frame = Configuration.PermanentRandom.Next( 0, Images.Length );
            copy.Counter.SetToValue( frame );
            copy.Image = Images[frame];
        }
        return copy;
    }
    #endregion

    /// <summary>
    /// Advances the frame by elapsed time. A looping animation starts over after its last frame; one
    /// that does not loop stays on its last frame once the counter has hit the end.
    /// </summary>
    public void UpdateNonSim( float EffectiveDeltaTime )
    {
        if ( Images.Length == 0 )
            return;
        if ( !Loops && Counter.HasHitEnd )
        {
            Image = Images[Images.Length - 1];
            return;
        }
        int frame = Counter.UpdateNormal( EffectiveDeltaTime );
        if ( !Loops && Counter.HasHitEnd )
            frame = Images.Length - 1;
        Image = Images[frame];
    }

    #region loading
    public void PreloadAllImages()
    {
        for ( int i = 0; i < Images.Length; i++ )
        {
            GameImage sheet = GetSheet( Images[i] );
            if ( sheet != null )
                sheet.QueueForLoading();
        }
    }

    public void UnloadAllImages()
    {
        for ( int i = 0; i < Images.Length; i++ )
        {
            GameImage sheet = GetSheet( Images[i] );
            if ( sheet != null )
                sheet.UnloadTexture();
        }
    }

    private static GameImage GetSheet( IGameImage Frame )
    {
        if ( Frame is GameImageIndexer )
            return ( (GameImageIndexer)Frame ).Image;
        return Frame as GameImage;
    }
    #endregion
}
