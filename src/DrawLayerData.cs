/*
 * Collects one frame's draw requests for a single draw layer so they can be rendered later in a
 * chosen order. Renderers and nine-part sprites come from pools held in static fields shared by
 * every layer, while texts come from a pool owned by this layer. Sprites are grouped into sprite
 * series by image, shader and hue. Each request takes the current MinZIndexInLayer and then lowers
 * it, so the order of submission becomes depth order. SortToOptimize runs over the collected
 * lists, and Reset rewinds the pool cursors and clears the per-frame lists so the pools can be
 * refilled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DrawLayerData : ISpriteDrawer
{
    public DrawLayer Layer;
    public List<DelayedRenderer> BaseRenderers = new List<DelayedRenderer>();
    public List<SpriteSeries> BaseSeries = new List<SpriteSeries>();
    public List<DelayedSpriteText> BaseTexts = new List<DelayedSpriteText>();
    public List<Delayed9PartSprite> Sprite9Parts = new List<Delayed9PartSprite>();
	public List<ZenmevelVectorLineBatch> LineBatches = new List<ZenmevelVectorLineBatch>();
	public List<AbstractZenmevelControl> ControlsForInput = new List<AbstractZenmevelControl>();
	public List<AbstractZenmevelWindow> WindowsForInput = new List<AbstractZenmevelWindow>();
    public SpriteSeriesList SeriesList = new SpriteSeriesList();
    /// <summary>
    /// Counts down from 0, so the first request gets 0, the second -1 and the third -2, and earlier
    /// requests carry the higher value.
    /// </summary>
    public int MinZIndexInLayer = 0;



    /// <summary>
    /// Because this cursor is static, it is shared by every DrawLayerData, so renderer indices keep
    /// running across layers until any layer's Reset sets it back to -1.
    /// </summary>
    static int lastUsedRendererIndex = -1;
    static List<DelayedRenderer> BaseGlobalRenderers = new List<DelayedRenderer>();

    static int lastUsed9PartSpriteIndex = -1;
    static List<Delayed9PartSprite> Base9PartSprites = new List<Delayed9PartSprite>();

    /// <summary>
    /// This cursor belongs to the instance and walks this layer's own BaseTexts list. Reset never
    /// clears that list, so text objects are reused from frame to frame.
    /// </summary>
    public int lastUsedTextIndex = -1;

    public bool SkipSorting = false;
    public bool SortBySeries = false;
    public bool BySeries = false;
    public bool UseDrawMeshNow = false;

    public DrawLayerData( DrawLayer Layer )
    {
        this.Layer = Layer;

        // Layers below the divisor, and layers whose enum name ends in Unsorted, keep their
        // submission order.
        if ( this.Layer < DrawLayer.DivisorBelowWhichSprite9PartsAndVectorBatchesCannotBeUsed )
            SkipSorting = true;
        else if ( this.Layer.ToString().EndsWith( "Unsorted" ) )
            SkipSorting = true;

        // A name ending in BySeries turns on series drawing without sorting. A name ending in
        // BySeriesSorted cannot match this test, so it reaches the next branch, which also sorts
        // the series.
        if ( this.Layer.ToString().EndsWith( "BySeries" ) )
        {
            BySeries = true;
            SkipSorting = true;
        }
        else if ( this.Layer.ToString().EndsWith( "BySeriesSorted" ) )
        {
            BySeries = true;
            SkipSorting = true;
            SortBySeries = true;
        }

        // Only layers at or above the divisor draw immediately with DrawMeshNow.
        UseDrawMeshNow = this.Layer >= DrawLayer.DivisorBelowWhichSprite9PartsAndVectorBatchesCannotBeUsed;
    }

    public DelayedRenderer GetNextFreeDelayedRenderer()
    {
        // The cursor is incremented first, so the first call after Reset uses slot 0, and the pool
        // grows by one object only when the cursor passes its end.
        lastUsedRendererIndex++;

        DelayedRenderer toReturn;
        if ( lastUsedRendererIndex >= BaseGlobalRenderers.Count )
        {
            //add a new one
            DelayedRenderer newDr = new DelayedRenderer();

            BaseGlobalRenderers.Add( newDr );
        }

        toReturn = BaseGlobalRenderers[lastUsedRendererIndex];

        // A pooled renderer still holds its old state, so it is cleared before reuse. DrawIndex
        // then records the pool slot, for example 4 for the fifth renderer taken since the last
        // Reset.
        toReturn.Reset();

        toReturn.DrawIndex = lastUsedRendererIndex;
        toReturn.ZIndexInLayer = this.MinZIndexInLayer;
        this.MinZIndexInLayer--;


        this.BaseRenderers.Add( toReturn );

        return toReturn;
	}

    public void SetUVUseTypeNone( int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Vector3 Position, Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, float HueShift )
    {
	    SpriteSeries ss;
	    SpriteSeriesItem ssi = this.GetBaseSpriteSeries( Image, FinalShaderType, HueShift, out ss );
	    ssi.SetUVUseTypeNone( Image, Position, Quaternion, Scale, DiffuseColor );
	    // Items.Count is 1 only when this call added the series' first item, so each series enters
	    // BaseSeries once, however many sprites it holds.
	    if ( ss.Items.Count == 1 )
		    this.BaseSeries.Add( ss );
    }

    public void SetUVUseTypeBasic( int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Vector3 Position, Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, bool FlipX, bool FlipY, IZenmevelSkews BasicSkews, float HueShift )
    {
	    SpriteSeries ss;
	    SpriteSeriesItem ssi = this.GetBaseSpriteSeries( Image, FinalShaderType, HueShift, out ss );
	    ssi.SetUVUseTypeBasic( Image, Position, Quaternion, Scale, DiffuseColor, FlipX, FlipY );
	    if ( ss.Items.Count == 1 )
		    this.BaseSeries.Add( ss );
    }

    public void SetUVUseTypeExtended( int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Vector3 Position, Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, bool FlipX, bool FlipY, IZenmevelSkews BasicSkews, float DrawWidth, float DrawHeight, float UVX, float UVY, float HueShift, TileType TileType )
    {
	    SpriteSeries ss;
	    SpriteSeriesItem ssi = this.GetBaseSpriteSeries( Image, FinalShaderType, HueShift, out ss);
	    ssi.SetUVUseTypeExtended( Image, Position, Quaternion, Scale, DiffuseColor, FlipX, FlipY, DrawWidth, DrawHeight, UVX, UVY, TileType );
	    if ( ss.Items.Count == 1 )
		    this.BaseSeries.Add( ss );
    }

    private SpriteSeriesItem GetBaseSpriteSeries( IGameImage Img, FinalShaderType Shader, float HueShift, out SpriteSeries Series )
    {
        GameImage img = null;
        // An indexer is unwrapped to its underlying GameImage. Any other IGameImage that is not a
        // GameImage fails the cast with an InvalidCastException.
        if ( Img is GameImageIndexer )
            img = ( (GameImageIndexer) Img ).Image;
        else
            img = (GameImage) Img;
        // Sprites with the same image, shader and hue shift share one series.
        Series = SeriesList.GetSpriteSeriesForImage( false, img, Shader, HueShift );
        SpriteSeriesItem toReturn = SpriteSeriesList.GetNextFreeSpriteSeriesItem();
        toReturn.ZIndexInLayer = this.MinZIndexInLayer;
        Series.Items.Add( toReturn );

        this.MinZIndexInLayer--;

        return toReturn;
    }

    public DelayedSpriteText GetNextFreeDelayedSpriteText()
    {
        lastUsedTextIndex++;

        DelayedSpriteText toReturn;
        if ( lastUsedTextIndex >= BaseTexts.Count )
        {
            //add a new one
            DelayedSpriteText newDr = new DelayedSpriteText( lastUsedRendererIndex );

            BaseTexts.Add( newDr );
        }

        toReturn = BaseTexts[lastUsedTextIndex];

        toReturn.Text = "";
        toReturn.ZIndexInLayer = this.MinZIndexInLayer;
        this.MinZIndexInLayer--;

        return toReturn;
    }

    public Delayed9PartSprite GetNextFreeDelayed9PartSprite()
    {
        lastUsed9PartSpriteIndex++;

        Delayed9PartSprite toReturn;
        if ( lastUsed9PartSpriteIndex >= Base9PartSprites.Count )
        {
            //add a new one
            Delayed9PartSprite newDr = new Delayed9PartSprite( lastUsed9PartSpriteIndex );

            Base9PartSprites.Add( newDr );
        }

        toReturn = Base9PartSprites[lastUsed9PartSpriteIndex];

        toReturn.Def = null;
        toReturn.ZIndexInLayer = this.MinZIndexInLayer;
        this.MinZIndexInLayer--;

        this.Sprite9Parts.Add( toReturn );


        return toReturn;
    }

	public void RegisterLineBatchForDrawing( ZenmevelVectorLineBatch lb )
	{
        this.LineBatches.Add( lb );
        lb.ZIndexInLayer = this.MinZIndexInLayer;
        this.MinZIndexInLayer--;
	}

    public void SortToOptimize()
    {
        if ( !this.SkipSorting )
        {//if we don't care about the order, then just don't do it at all, as it can be fairly intense, depending on number of items
            if ( this.BaseRenderers.Count > 0 )
                this.BaseRenderers.Sort( DelayedRenderer.DelayedRendererSorterNormal );
        }
        // Series sorting does not depend on SkipSorting, so BySeriesSorted layers sort their
        // series while leaving renderers in submission order.
        if ( this.SortBySeries )
        {
            if ( this.BaseSeries.Count > 0 )
                this.BaseSeries.Sort( DelayedRenderer.SpriteSeriesSorter );
        }
    }

    public void Reset()
    {
        // Two of these cursors are static, so resetting one layer also rewinds the shared renderer
        // and nine-part pools for every layer.
        lastUsedRendererIndex = -1;
        lastUsedTextIndex = -1;
        lastUsed9PartSpriteIndex = -1;

        this.MinZIndexInLayer = 0;

        this.BaseSeries.Clear();
        this.BaseRenderers.Clear();
        this.Sprite9Parts.Clear();
        this.LineBatches.Clear();
        this.ControlsForInput.Clear();
        this.WindowsForInput.Clear();
        this.SeriesList.Reset();
    }
}
