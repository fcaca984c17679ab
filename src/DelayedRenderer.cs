/*
 * Records the parameters of each sprite draw and sends its mesh to Unity's Graphics API, either
 * drawn at once with DrawMeshNow or queued with DrawMesh. The static side holds per-layer
 * DrawLayerData lists, pools of reusable materials (one pool per shader kind), a shared depth
 * counter and per-pass statistics. ResetUsage must run before any layer is used, because it is
 * what creates the layer entries; it also rewinds every material cursor. RenderAll then walks the
 * layers in ascending order and draws nine-part sprites, line batches, sprite series, renderers
 * and texts. RunInputForAll walks the same layers from the top down to hand them the current mouse
 * position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Each instance holds one sprite's image, shader, transform, color and UV settings until Render is
/// called; the static members hold the state that all instances share.
/// </summary>
public class DelayedRenderer : ISpriteDrawer {

    /// <summary>
    /// Starting depth for the immediate pass of RenderAll; each layer that is visited then moves it
    /// by that layer's MinZIndexInLayer and by a further 10.
    /// </summary>
    public const int MaxZIndexNow = 50000;
    /// <summary>
    /// Starting depth for the delayed pass; it uses its own start value, separate from the
    /// immediate pass.
    /// </summary>
    public const int MaxZIndexDelayed = 100000;
    private const int PREFER_DR_1 = -1;
    private const int PREFER_DR_2 = 1;
    private const int PREFER_NEITHER_DR = 0;

    #region Statics
    /// <summary>
    /// One slot per DrawLayer value, indexed by casting the enum to int; slots stay null until the
    /// first ResetUsage creates them, so the Register and GetDrawLayer methods fail on a null slot
    /// before that.
    /// </summary>
    public static DrawLayerData[] listsByDrawLayer = new DrawLayerData[(int)DrawLayer.Length];
	/// <summary>
	/// Cursor into matNormalVectors: -1 means no vector material has been handed out since the last
	/// ResetUsage, and GetNextMatNormalVectors increments it before use, so the first call gets
	/// slot 0.
	/// </summary>
	public static int CurrentMatNormalVectorsIndex = -1;
    public static List<Material> matNormalVectors = new List<Material>();
    public static int CurrentMatNormalImmediateIndex = -1;
    /// <summary>
    /// Each pair holds the game image ID that the material was last bound to and the material
    /// itself; the ID is what the GetNext methods compare against to hand back a material that
    /// already carries that texture.
    /// </summary>
    public static List<RefPair<int, Material>> matNormalImmediates = new List<RefPair<int, Material>>();
    public static int CurrentMatNormalDelayedIndex = -1;
    public static List<RefPair<int, Material>> matNormalDelayeds = new List<RefPair<int, Material>>();
    public static int CurrentMatAdditiveIndex = -1;
    public static List<RefPair<int, Material>> matAdditives = new List<RefPair<int, Material>>();
    public static int CurrentMatExperimentalIndex = -1;
    public static List<RefPair<int, Material>> matExperimentals = new List<RefPair<int, Material>>();
    public static int CurrentMatExperimentalCutoffIndex = -1;
    public static List<RefPair<int, Material>> matExperimentalCutoffs = new List<RefPair<int, Material>>();
    public static int CurrentMatInverseAdditiveIndex = -1;
    public static List<RefPair<int, Material>> matInverseAdditives = new List<RefPair<int, Material>>();
    public static int CurrentMatInverseAdditiveWithAlphaIndex = -1;
    public static List<RefPair<int, Material>> matInverseAdditiveWithAlphas = new List<RefPair<int, Material>>();
    public static int CurrentMatInverseSubtractiveIndex = -1;
    public static List<RefPair<int, Material>> matInverseSubtractives = new List<RefPair<int, Material>>();
    public static int CurrentMatMultiplicativeIndex = -1;
    public static List<RefPair<int, Material>> matMultiplicatives = new List<RefPair<int, Material>>();
    public static int CurrentMatHSVIndex = -1;
    public static List<RefPair<int, Material>> matHSVs = new List<RefPair<int, Material>>();
    public static int CurrentMatHSVAdditiveIndex = -1;
    public static List<RefPair<int, Material>> matHSVAdditives = new List<RefPair<int, Material>>();
    public static int CurrentMatPartialBlendIndex = -1;
    public static List<RefPair<int, Material>> matPartialBlends = new List<RefPair<int, Material>>();

    /// <summary>
    /// Batch and item counts for the delayed (indirect) and immediate (direct) passes; RenderAll
    /// zeroes only the set that belongs to the pass it is running.
    /// </summary>
    public static int LastIndirect_Batches = 0;
    public static int LastIndirect_BatchItems = 0;
    public static int LastDirect_Batches = 0;
    public static int LastDirect_BatchItems = 0;

    /// <summary>
    /// Immediate-pass material switch count, kept up to date by Render each time it calls SetPass.
    /// </summary>
    public static int LastDirect_MaterialSetCount = 0;
    public static int LastDirect_RendererCount = 0;
    public static int LastIndirect_RendererCount = 0;
    public static int LastDirect_TextCount = 0;
    public static int LastIndirect_TextCount = 0;
    public static int LastExtraDrawCallCount = 0;

    /// <summary>
    /// Depth base shared by RenderAll, Render and RenderVectorLineBatchViaDrawMeshNow: each mesh is
    /// placed at this value plus its own ZIndexInLayer, and RenderAll moves the value after each
    /// layer.
    /// </summary>
    public static int OuterCurrentZIndex = 0;

    /// <summary>
    /// Per-frame reset: it clears or creates every layer, rewinds all material cursors to -1 so the
    /// pools are reused from slot 0, and resets the nine-part sprite and sprite object pools.
    /// </summary>
    public static void ResetUsage() {
        for (int i = 0; i < listsByDrawLayer.Length; i++) {
            DrawLayerData v = listsByDrawLayer[i];
            // The first call finds null slots and creates each DrawLayerData from its index; later
            // calls keep the objects and only Reset them.
            if (v == null)
                listsByDrawLayer[i] = v = new DrawLayerData((DrawLayer)i);
            else
                v.Reset();
        }

        CurrentMatNormalVectorsIndex = -1;
        CurrentMatNormalImmediateIndex = -1;
        CurrentMatNormalDelayedIndex = -1;
        CurrentMatAdditiveIndex = -1;
        CurrentMatExperimentalIndex = -1;
        CurrentMatExperimentalCutoffIndex = -1;
        CurrentMatInverseAdditiveIndex = -1;
        CurrentMatInverseAdditiveWithAlphaIndex = -1;
        CurrentMatInverseSubtractiveIndex = -1;
        CurrentMatMultiplicativeIndex = -1;
        CurrentMatHSVIndex = -1;
        CurrentMatHSVAdditiveIndex = -1;
        CurrentMatPartialBlendIndex = -1;

        Delayed9PartSprite.CurrentSprite9PartIndex = -1;

		SpriteObjectList.ResetAll();

		// When this setting is on, every pooled material is destroyed and its list is emptied, so
		// the GetNext methods build fresh materials from the shaders on the next frame instead of
		// reusing old ones.
		if (Game.Instance.GameSettings.DestroyMaterialsBetweenFrames) {
			DestroyMaterialsInListOldStyle(matNormalVectors);
            DestroyMaterialsInList(matNormalImmediates);
            DestroyMaterialsInList(matNormalDelayeds);
            DestroyMaterialsInList(matAdditives);
            DestroyMaterialsInList(matExperimentals);
            DestroyMaterialsInList(matExperimentalCutoffs);
            DestroyMaterialsInList(matInverseAdditives);
            DestroyMaterialsInList(matInverseAdditiveWithAlphas);
            DestroyMaterialsInList(matInverseSubtractives);
            DestroyMaterialsInList(matMultiplicatives);
            DestroyMaterialsInList(matHSVs);
            DestroyMaterialsInList(matHSVAdditives);
            DestroyMaterialsInList(matPartialBlends);
        }
    }

    /// <summary>
    /// Walks from the end so that RemoveAt always takes the last element, which leaves the earlier
    /// indices valid while the loop runs.
    /// </summary>
    private static void DestroyMaterialsInListOldStyle(List<Material> List) {
        for (int i = List.Count - 1; i >= 0; i--) {
            UnityEngine.Object.Destroy(List[i]);
            List.RemoveAt(i);
        }
    }

    /// <summary>
    /// Same backward destroy-and-remove as the list above, but it destroys the material held in
    /// each pair's RightItem.
    /// </summary>
    private static void DestroyMaterialsInList(List<RefPair<int, Material>> List) {
        for (int i = List.Count - 1; i >= 0; i--) {
            UnityEngine.Object.Destroy(List[i].RightItem);
            List.RemoveAt(i);
        }
    }

    /// <summary>
    /// Hands out vector materials in call order with no image key: the cursor moves one slot per
    /// call, reusing a pooled material where one exists and appending a new one from ssNormal once
    /// the pool runs out.
    /// </summary>
    public static Material GetNextMatNormalVectors() {
        if (Game.Instance.ssNormal == null) return null; //this restricts drawing in exactly the cases where GetNextNormal would not get its way
        CurrentMatNormalVectorsIndex++;
        if (CurrentMatNormalVectorsIndex < matNormalVectors.Count)
            return matNormalVectors[CurrentMatNormalVectorsIndex];
        Material Mat = new Material(Game.Instance.ssNormal);
        matNormalVectors.Add(Mat);
        return Mat;
    }
    /// <summary>
    /// Immediate-pass pool for normal-shader materials keyed by game image ID; it returns a
    /// material whose mainTexture is Tex, growing the pool from ssNormal when needed.
    /// </summary>
    public static Material GetNextMatNormalImmediate(int GameImageID, Texture2D Tex) {
        if (Game.Instance.ssNormal == null) return null; //this restricts drawing in exactly the cases where GetNextNormal would not get its way
        if (matNormalImmediates.Count > 0) {
            //we have a weird thing, that when they ask for the last used one, we can't find a cached match
            //so, just as an easy optimization, check the first... it naturally would come up empty, so something
            //else just got stored in the first place... just swap it!
			RefPair<int, Material> MRef = matNormalImmediates[0];
            MRef.RightItem.mainTexture = Tex;
            return MRef.RightItem;
        }
        for (int i = 0; i < matNormalImmediates.Count && i < CurrentMatNormalImmediateIndex; i++) {
			RefPair<int, Material> MRef = matNormalImmediates[i];
            if (MRef.LeftItem == GameImageID) {
                return MRef.RightItem;
            }
        }
        CurrentMatNormalImmediateIndex++;
        if (CurrentMatNormalImmediateIndex < matNormalImmediates.Count) {
			RefPair<int, Material> MRef = matNormalImmediates[CurrentMatNormalImmediateIndex];
            MRef.LeftItem = GameImageID;
            MRef.RightItem.mainTexture = Tex;
            return MRef.RightItem;
        }
        // Builds a new material from the normal shader, binds the texture and stores it with its
        // image ID so that later calls in this frame can look it up.
        Material Mat = new Material(Game.Instance.ssNormal);
        Mat.mainTexture = Tex;
        matNormalImmediates.Add(RefPair<int, Material>.Create(GameImageID, Mat));
        return Mat;
    }
    /// <summary>
    /// Returns a normal-shader material bound to Tex for the delayed pass. Example after
    /// ResetUsage: the first call with ID 7 skips the search (the cursor is -1), moves the cursor
    /// to 0, and either rebinds pooled slot 0 to ID 7 or creates it. A second call with ID 9 moves
    /// the cursor to 1. A third call with ID 7 searches slot 0 and returns that material without
    /// claiming a new slot.
    /// </summary>
    public static Material GetNextMatNormalDelayed(int GameImageID, Texture2D Tex) {
        if (Game.Instance.ssNormal == null) return null; //this restricts drawing in exactly the cases where GetNextNormal would not get its way
        // The search covers only slots 0 to cursor-1, meaning the slots already claimed earlier
        // this frame and not including the one at the cursor; the pairs left over from earlier
        // frames beyond that point are not matched by ID.
        for (int i = 0; i < matNormalDelayeds.Count && i < CurrentMatNormalDelayedIndex; i++) {
			RefPair<int, Material> MRef = matNormalDelayeds[i];
            if (MRef.LeftItem == GameImageID) {
                return MRef.RightItem;
            }
        }
        // No match was found, so the next slot is claimed; if it already exists in the pool, it is
        // rebound to the new image and texture rather than allocated.
        CurrentMatNormalDelayedIndex++;
        if (CurrentMatNormalDelayedIndex < matNormalDelayeds.Count) {
			RefPair<int, Material> MRef = matNormalDelayeds[CurrentMatNormalDelayedIndex];
            // Overwrites the stored ID so that later searches in this frame match the image this
            // slot now holds.
            MRef.LeftItem = GameImageID;
            MRef.RightItem.mainTexture = Tex;
            return MRef.RightItem;
        }
        // The pool is exhausted, so the list grows by one; the new slot's index equals the cursor
        // just incremented, which keeps cursor and list in step.
        Material Mat = new Material(Game.Instance.ssNormal);
        Mat.mainTexture = Tex;
        matNormalDelayeds.Add(RefPair<int, Material>.Create(GameImageID, Mat));
        return Mat;
    }
    /// <summary>
    /// Same lookup-then-claim pattern as GetNextMatNormalDelayed, with its own cursor and pool,
    /// creating any new material from ssAdditive.
    /// </summary>
    public static Material GetNextMatAdditive(int GameImageID, Texture2D Tex) {
        if (Game.Instance.ssNormal == null) return null; //this restricts drawing in exactly the cases where GetNextNormal would not get its way
        for (int i = 0; i < matAdditives.Count && i < CurrentMatAdditiveIndex; i++) {
			RefPair<int, Material> MRef = matAdditives[i];
            if (MRef.LeftItem == GameImageID) {
                return MRef.RightItem;
            }
        }
        CurrentMatAdditiveIndex++;
        if (CurrentMatAdditiveIndex < matAdditives.Count) {
			RefPair<int, Material> MRef = matAdditives[CurrentMatAdditiveIndex];
            MRef.LeftItem = GameImageID;
            MRef.RightItem.mainTexture = Tex;
            return MRef.RightItem;
        }
        Material Mat = new Material(Game.Instance.ssAdditive);
        Mat.mainTexture = Tex;
        matAdditives.Add(RefPair<int, Material>.Create(GameImageID, Mat));
        return Mat;
    }
    /// <summary>
    /// Same pattern as the other keyed pools; new materials come from ssExperimental.
    /// </summary>
    public static Material GetNextMatExperimental(int GameImageID, Texture2D Tex) {
        if (Game.Instance.ssNormal == null) return null; //this restricts drawing in exactly the cases where GetNextNormal would not get its way
        for (int i = 0; i < matExperimentals.Count && i < CurrentMatExperimentalIndex; i++) {
			RefPair<int, Material> MRef = matExperimentals[i];
            if (MRef.LeftItem == GameImageID) {
                return MRef.RightItem;
            }
        }
        CurrentMatExperimentalIndex++;
        if (CurrentMatExperimentalIndex < matExperimentals.Count) {
			RefPair<int, Material> MRef = matExperimentals[CurrentMatExperimentalIndex];
            MRef.LeftItem = GameImageID;
            MRef.RightItem.mainTexture = Tex;
            return MRef.RightItem;
        }
        Material Mat = new Material(Game.Instance.ssExperimental);
        Mat.mainTexture = Tex;
        matExperimentals.Add(RefPair<int, Material>.Create(GameImageID, Mat));
        return Mat;
    }
    /// <summary>
    /// Same pattern as the other keyed pools; new materials come from ssExperimentalCutoff.
    /// </summary>
    public static Material GetNextMatExperimentalCutoff(int GameImageID, Texture2D Tex) {
        if (Game.Instance.ssNormal == null) return null; //this restricts drawing in exactly the cases where GetNextNormal would not get its way
        for (int i = 0; i < matExperimentalCutoffs.Count && i < CurrentMatExperimentalCutoffIndex; i++) {
			RefPair<int, Material> MRef = matExperimentalCutoffs[i];
			if (MRef.LeftItem == GameImageID) {
				return MRef.RightItem;
			}
		}
        CurrentMatExperimentalCutoffIndex++;
        if (CurrentMatExperimentalCutoffIndex < matExperimentalCutoffs.Count) {
			RefPair<int, Material> MRef = matExperimentalCutoffs[CurrentMatExperimentalCutoffIndex];
            MRef.LeftItem = GameImageID;
            MRef.RightItem.mainTexture = Tex;
            return MRef.RightItem;
        }
        Material Mat = new Material(Game.Instance.ssExperimentalCutoff);
        Mat.mainTexture = Tex;
        matExperimentalCutoffs.Add(RefPair<int, Material>.Create(GameImageID, Mat));
        return Mat;
    }
    /// <summary>
    /// Same pattern as the other keyed pools; new materials come from ssInverseAdditive.
    /// </summary>
    public static Material GetNextMatInverseAdditive(int GameImageID, Texture2D Tex) {
        if (Game.Instance.ssNormal == null) return null; //this restricts drawing in exactly the cases where GetNextNormal would not get its way
        for (int i = 0; i < matInverseAdditives.Count && i < CurrentMatInverseAdditiveIndex; i++) {
			RefPair<int, Material> MRef = matInverseAdditives[i];
            if (MRef.LeftItem == GameImageID) {
                return MRef.RightItem;
            }
        }
        CurrentMatInverseAdditiveIndex++;
        if (CurrentMatInverseAdditiveIndex < matInverseAdditives.Count) {
			RefPair<int, Material> MRef = matInverseAdditives[CurrentMatInverseAdditiveIndex];
            MRef.LeftItem = GameImageID;
            MRef.RightItem.mainTexture = Tex;
            return MRef.RightItem;
        }
        Material Mat = new Material(Game.Instance.ssInverseAdditive);
        Mat.mainTexture = Tex;
        matInverseAdditives.Add(RefPair<int, Material>.Create(GameImageID, Mat));
        return Mat;
    }
    /// <summary>
    /// Same pattern as the other keyed pools; new materials come from ssInverseAdditiveWithAlpha.
    /// </summary>
    public static Material GetNextMatInverseAdditiveWithAlpha(int GameImageID, Texture2D Tex) {
        if (Game.Instance.ssNormal == null) return null; //this restricts drawing in exactly the cases where GetNextNormal would not get its way
        for (int i = 0; i < matInverseAdditiveWithAlphas.Count && i < CurrentMatInverseAdditiveWithAlphaIndex; i++) {
			RefPair<int, Material> MRef = matInverseAdditiveWithAlphas[i];
            if (MRef.LeftItem == GameImageID) {
                return MRef.RightItem;
            }
        }
        CurrentMatInverseAdditiveWithAlphaIndex++;
        if (CurrentMatInverseAdditiveWithAlphaIndex < matInverseAdditiveWithAlphas.Count) {
			RefPair<int, Material> MRef = matInverseAdditiveWithAlphas[CurrentMatInverseAdditiveWithAlphaIndex];
            MRef.LeftItem = GameImageID;
            MRef.RightItem.mainTexture = Tex;
            return MRef.RightItem;
        }
        Material Mat = new Material(Game.Instance.ssInverseAdditiveWithAlpha);
        Mat.mainTexture = Tex;
        matInverseAdditiveWithAlphas.Add(RefPair<int, Material>.Create(GameImageID, Mat));
        return Mat;
    }
    /// <summary>
    /// Same pattern as the other keyed pools; new materials come from ssInverseSubtractive.
    /// </summary>
    public static Material GetNextMatInverseSubtractive(int GameImageID, Texture2D Tex) {
        if (Game.Instance.ssNormal == null) return null; //this restricts drawing in exactly the cases where GetNextNormal would not get its way
        for (int i = 0; i < matInverseSubtractives.Count && i < CurrentMatInverseSubtractiveIndex; i++) {
			RefPair<int, Material> MRef = matInverseSubtractives[i];
            if (MRef.LeftItem == GameImageID) {
                return MRef.RightItem;
            }
        }
        CurrentMatInverseSubtractiveIndex++;
        if (CurrentMatInverseSubtractiveIndex < matInverseSubtractives.Count) {
			RefPair<int, Material> MRef = matInverseSubtractives[CurrentMatInverseSubtractiveIndex];
            MRef.LeftItem = GameImageID;
            MRef.RightItem.mainTexture = Tex;
            return MRef.RightItem;
        }
        Material Mat = new Material(Game.Instance.ssInverseSubtractive);
        Mat.mainTexture = Tex;
        matInverseSubtractives.Add(RefPair<int, Material>.Create(GameImageID, Mat));
        return Mat;
    }
    /// <summary>
    /// Same pattern as the other keyed pools; new materials come from ssMultiplicative.
    /// </summary>
    public static Material GetNextMatMultiplicative(int GameImageID, Texture2D Tex) {
        if (Game.Instance.ssNormal == null) return null; //this restricts drawing in exactly the cases where GetNextNormal would not get its way
        for (int i = 0; i < matMultiplicatives.Count && i < CurrentMatMultiplicativeIndex; i++) {
			RefPair<int, Material> MRef = matMultiplicatives[i];
            if (MRef.LeftItem == GameImageID) {
                return MRef.RightItem;
            }
        }
        CurrentMatMultiplicativeIndex++;
        if (CurrentMatMultiplicativeIndex < matMultiplicatives.Count) {
			RefPair<int, Material> MRef = matMultiplicatives[CurrentMatMultiplicativeIndex];
            MRef.LeftItem = GameImageID;
            MRef.RightItem.mainTexture = Tex;
            return MRef.RightItem;
        }
        Material Mat = new Material(Game.Instance.ssMultiplicative);
        Mat.mainTexture = Tex;
        matMultiplicatives.Add(RefPair<int, Material>.Create(GameImageID, Mat));
        return Mat;
    }
    /// <summary>
    /// Same pattern as the other keyed pools; new materials come from ssHSV.
    /// </summary>
    public static Material GetNextMatHSV(int GameImageID, Texture2D Tex) {
        if (Game.Instance.ssNormal == null) return null; //this restricts drawing in exactly the cases where GetNextNormal would not get its way
        for (int i = 0; i < matHSVs.Count && i < CurrentMatHSVIndex; i++) {
			RefPair<int, Material> MRef = matHSVs[i];
            if (MRef.LeftItem == GameImageID) {
                return MRef.RightItem;
            }
        }
        CurrentMatHSVIndex++;
        if (CurrentMatHSVIndex < matHSVs.Count) {
			RefPair<int, Material> MRef = matHSVs[CurrentMatHSVIndex];
            MRef.LeftItem = GameImageID;
            MRef.RightItem.mainTexture = Tex;
            return MRef.RightItem;
        }
        Material Mat = new Material(Game.Instance.ssHSV);
        Mat.mainTexture = Tex;
        matHSVs.Add(RefPair<int, Material>.Create(GameImageID, Mat));
        return Mat;
    }
    /// <summary>
    /// Same pattern as the other keyed pools; new materials come from ssHSVAdditive.
    /// </summary>
    public static Material GetNextMatHSVAdditive(int GameImageID, Texture2D Tex) {
        if (Game.Instance.ssNormal == null) return null; //this restricts drawing in exactly the cases where GetNextNormal would not get its way
        for (int i = 0; i < matHSVAdditives.Count && i < CurrentMatHSVAdditiveIndex; i++) {
			RefPair<int, Material> MRef = matHSVAdditives[i];
            if (MRef.LeftItem == GameImageID) {
                return MRef.RightItem;
            }
        }
        CurrentMatHSVAdditiveIndex++;
        if (CurrentMatHSVAdditiveIndex < matHSVAdditives.Count) {
			RefPair<int, Material> MRef = matHSVAdditives[CurrentMatHSVAdditiveIndex];
            MRef.LeftItem = GameImageID;
            MRef.RightItem.mainTexture = Tex;
            return MRef.RightItem;
        }
        Material Mat = new Material(Game.Instance.ssHSVAdditive);
        Mat.mainTexture = Tex;
        matHSVAdditives.Add(RefPair<int, Material>.Create(GameImageID, Mat));
        return Mat;
    }
    /// <summary>
    /// Same pattern as the other keyed pools; new materials come from ssPartialBlend.
    /// </summary>
    public static Material GetNextMatPartialBlend(int GameImageID, Texture2D Tex) {
        if (Game.Instance.ssNormal == null) return null; //this restricts drawing in exactly the cases where GetNextNormal would not get its way
        for (int i = 0; i < matPartialBlends.Count && i < CurrentMatPartialBlendIndex; i++) {
			RefPair<int, Material> MRef = matPartialBlends[i];
            if (MRef.LeftItem == GameImageID) {
                return MRef.RightItem;
            }
        }
        CurrentMatPartialBlendIndex++;
        if (CurrentMatPartialBlendIndex < matPartialBlends.Count) {
			RefPair<int, Material> MRef = matPartialBlends[CurrentMatPartialBlendIndex];
            MRef.LeftItem = GameImageID;
            MRef.RightItem.mainTexture = Tex;
            return MRef.RightItem;
        }
        Material Mat = new Material(Game.Instance.ssPartialBlend);
        Mat.mainTexture = Tex;
        matPartialBlends.Add(RefPair<int, Material>.Create(GameImageID, Mat));
        return Mat;
    }
    #endregion

    /// <summary>
    /// Besides its place in sorting, Render compares this against
    /// UnityRenderer.Debug_LastDebugDrawnIndex to pick out the one renderer to trace.
    /// </summary>
    public int DrawIndex = 1000000; //pretty high by default, so it gets rendered last
    /// <summary>
    /// Offset added to OuterCurrentZIndex when this renderer's transform is built.
    /// </summary>
    public int ZIndexInLayer = 0;
    /// <summary>
    /// Copied from the image by each SetUVUseType method; when either of the two renderers being
    /// compared has this set, the sorter ignores shader type.
    /// </summary>
    private bool ShouldSkipSortingBasedOnShader = false;
    private bool ShouldInvertSortingBasedOnDrawOrder = false;
    /// <summary>
    /// Selects which sprite object and mesh Render builds: None, Basic or ExtendedTiled.
    /// </summary>
    private UVUseType UVUseType = UVUseType.None;
    private TileType TileType = TileType.XY;
    private int GameImageID;
    private bool FlipX = false, FlipY = false;
    float DrawWidth = 0, DrawHeight = 0;
    private IGameImage Image;
    public GameImageIndexer Indexer;
    private FinalShaderType FinalShaderType;
    private Color DiffuseColor;
    IZenmevelSkews BasicSkews;
    private float UVX, UVY;
    private Vector3 BasePosition;
    private Quaternion BaseQuaternion;
    private Vector3 BaseScale;
    private float HueShift;
    /// <summary>
    /// Set by every SetUVUseType method, true only for the HSV and HSVAdditive shaders; Render then
    /// passes _HueShift and, in the immediate pass, always resets the material.
    /// </summary>
    private bool SetsHSV;

	public DelayedRenderer() {

	}
    /// <summary>
    /// Clears the image, indexer, skews and layer offset, and resets the shader and UV mode; the
    /// setters only assign Indexer and BasicSkews in some cases, so this is what keeps stale values
    /// from a previous use out.
    /// </summary>
    public void Reset() {
        GameImageID = 0;
        ZIndexInLayer = 0;
        Image = null;
        Indexer = null;
        FinalShaderType = FinalShaderType.Normal;
        BasicSkews = null;
        UVUseType = UVUseType.None;
    }
    /// <summary>
    /// Sets up a draw with no flips or skews; Image must be non-null because its sorting flags are
    /// read at once.
    /// </summary>
    public void SetUVUseTypeNone(int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Vector3 Position, Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, float HueShift) {
        UVUseType = UVUseType.None;
        this.GameImageID = GameImageID;
        this.Image = Image;
        this.ShouldSkipSortingBasedOnShader = this.Image.ShouldSkipSortingBasedOnShader;
        this.ShouldInvertSortingBasedOnDrawOrder = this.Image.ShouldInvertSortingBasedOnDrawOrder;
        this.FinalShaderType = FinalShaderType;
        this.BasePosition = Position;
        this.BaseQuaternion = Quaternion;
        this.BaseScale = Scale;
        this.DiffuseColor = DiffuseColor;
        this.FlipX = false;
        this.FlipY = false;
        this.HueShift = HueShift;
        // An indexed image needs UVs picked from its cells, so it is promoted to the Basic path
        // even though the None setup was asked for.
        if (Image is GameImageIndexer) {
            this.Indexer = (GameImageIndexer)Image;
            UVUseType = UVUseType.Basic;
        }
        switch (FinalShaderType) {
            case FinalShaderType.HSV:
            case FinalShaderType.HSVAdditive:
                SetsHSV = true;
            break;
            default:
                SetsHSV = false;
            break;
        }
    }
    /// <summary>
    /// Sets up a flipped and skewed draw that uses the Basic mesh, whose UVs Render rebuilds when
    /// flips or an indexer are involved.
    /// </summary>
    public void SetUVUseTypeBasic(int GameImageID, IGameImage Image, FinalShaderType FinalShaderType, Vector3 Position, Quaternion Quaternion, Vector3 Scale, Color DiffuseColor, bool FlipX, bool FlipY, IZenmevelSkews BasicSkews, float HueShift) {
        UVUseType = UVUseType.Basic;
        this.GameImageID = GameImageID;
        this.Image = Image;
        this.ShouldSkipSortingBasedOnShader = this.Image.ShouldSkipSortingBasedOnShader;
        this.ShouldInvertSortingBasedOnDrawOrder = this.Image.ShouldInvertSortingBasedOnDrawOrder;
        this.FinalShaderType = FinalShaderType;
        this.BasePosition = Position;
        this.BaseQuaternion = Quaternion;
        this.BaseScale = Scale;
        this.DiffuseColor = DiffuseColor;
        this.FlipX = FlipX;
        this.FlipY = FlipY;
        this.BasicSkews = BasicSkews;
        this.HueShift = HueShift;
        // Indexer is only assigned here, never cleared, so a renderer reused without Reset keeps
        // the indexer from its earlier image.
        if (Image is GameImageIndexer) this.Indexer = (GameImageIndexer)Image;
        switch (FinalShaderType) {
            case FinalShaderType.HSV:
            case FinalShaderType.HSVAdditive:
                SetsHSV = true;
            break;
            default:
                SetsHSV = false;
            break;
        }
    }
    /// <summary>
    /// Sets up a tiled draw with explicit draw size and UV offsets; Render forwards DrawWidth,
    /// DrawHeight, UVX, UVY and TileType to the extended sprite object.
    /// </summary>
    public void SetUVUseTypeExtended(
        int GameImageID, 
        IGameImage Image, FinalShaderType FinalShaderType, 
        Vector3 Position, Quaternion Quaternion, Vector3 Scale, 
        Color DiffuseColor, 
        bool FlipX, bool FlipY,
        IZenmevelSkews BasicSkews, 
        float DrawWidth, float DrawHeight,
        float UVX, float UVY,
        float HueShift,
        TileType TileType) {
        UVUseType = UVUseType.ExtendedTiled;
        this.GameImageID = GameImageID;
        this.Image = Image;
        this.ShouldSkipSortingBasedOnShader = this.Image.ShouldSkipSortingBasedOnShader;
        this.ShouldInvertSortingBasedOnDrawOrder = this.Image.ShouldInvertSortingBasedOnDrawOrder;
        this.FinalShaderType = FinalShaderType;
        this.BasePosition = Position;
        this.BaseQuaternion = Quaternion;
        this.BaseScale = Scale;
        this.DiffuseColor = DiffuseColor;
        this.FlipX = FlipX;
        this.FlipY = FlipY;
        this.BasicSkews = BasicSkews;
        this.DrawWidth = DrawWidth;
        this.DrawHeight = DrawHeight;
        this.UVX = UVX;
        this.UVY = UVY;
        this.HueShift = HueShift;
        this.TileType = TileType;
        if (Image is GameImageIndexer) {
            this.Indexer = (GameImageIndexer)Image;
        }
        switch (FinalShaderType) {
            case FinalShaderType.HSV:
            case FinalShaderType.HSVAdditive:
                SetsHSV = true;
            break;
            default:
                SetsHSV = false;
            break;
        }
    }

    /// <summary>
    /// Image ID and shader of the last material passed to SetPass in the immediate pass; Render
    /// skips the material setup while both still match, and RenderAll rewinds them at each group so
    /// the first draw of a group sets its own material.
    /// </summary>
    public static Int32 LastGameImageIDForDrawMeshNow = -1;
    public static FinalShaderType LastShaderTypeForDrawMeshNow = FinalShaderType.PartialBlend;
    /// <summary>
    /// One shared block for all delayed draws; Render clears it before adding this renderer's color
    /// or hue shift.
    /// </summary>
    public static MaterialPropertyBlock ReusablePropertyBlock = new MaterialPropertyBlock();

	/// <summary>
	/// Orders renderers so that draws with the same image, and then the same shader, sit next to
	/// each other. Example: two renderers with image ID 4, both Normal and with DrawIndex 10 and
	/// 20, return -1, so the first comes first; if dr1 has ShouldInvertSortingBasedOnDrawOrder set,
	/// the result is 1 and the order flips.
	/// </summary>
	public static int DelayedRendererSorterNormal(DelayedRenderer dr1, DelayedRenderer dr2) {
        if (dr1.GameImageID < dr2.GameImageID) return -1;
        if (dr1.GameImageID > dr2.GameImageID) return 1;
        if (!dr1.ShouldSkipSortingBasedOnShader && !dr2.ShouldSkipSortingBasedOnShader) {
            if (dr1.FinalShaderType < dr2.FinalShaderType) return -1;
            if (dr1.FinalShaderType > dr2.FinalShaderType) return 1;
        }
        // The direction is taken from dr1's flag alone; the DrawIndex comparison is reached only
        // after image ID, and shader where it applies, are equal.
        if (dr1.ShouldInvertSortingBasedOnDrawOrder) {
            if (dr1.DrawIndex < dr2.DrawIndex) return 1;
            if (dr1.DrawIndex > dr2.DrawIndex) return -1;
        } else {
            if (dr1.DrawIndex < dr2.DrawIndex) return -1;
            if (dr1.DrawIndex > dr2.DrawIndex) return 1;
        }
        return 0;
    }

	/// <summary>
	/// Groups sprite series by image ID and then by shader; it has no draw-order tie-breaker, so
	/// equal pairs return 0.
	/// </summary>
	public static int SpriteSeriesSorter(SpriteSeries dr1, SpriteSeries dr2) {
        if (dr1.Image.id < dr2.Image.id) return -1;
        if (dr1.Image.id > dr2.Image.id) return 1;
        if (dr1.Shader < dr2.Shader) return -1;
        if (dr1.Shader > dr2.Shader) return 1;
        return 0;
    }
    
    /// <summary>
    /// Adds the control to its layer's input list, which RunInputForAll walks from the end; the
    /// layer must already exist from ResetUsage.
    /// </summary>
    public static void RegisterControlForInputInLayer(DrawLayer Layer, AbstractZenmevelControl c) {
        listsByDrawLayer[(int)Layer].ControlsForInput.Add(c);
    }
    public static void RegisterControlForInputInLayer(DrawLayer Layer, AbstractZenmevelWindow c) {
        listsByDrawLayer[(int)Layer].WindowsForInput.Add(c);
    }
    /// <summary>
    /// Queues the line batch on its layer; RenderAll later draws it with DrawMeshNow.
    /// </summary>
    public static void RegisterLineBatchForDrawingInLayer(DrawLayer Layer, ZenmevelVectorLineBatch lb) {
        listsByDrawLayer[(int)Layer].RegisterLineBatchForDrawing(lb);
    }
    public static DrawLayerData GetDrawLayer(DrawLayer Layer) {
        return listsByDrawLayer[(int)Layer];
    }


    /// <summary>
    /// Passes the current mouse position to every registered control and window, and then reports
    /// first-press and no-button-held states to the game.
    /// </summary>
    public static void RunInputForAll() {

        // With no extended event there is no mouse position to pass on, so neither the layer input
        // nor the button handling below runs.
        if ((object)ZenmevelMouseInput.Instance.ExtendedUseEvent == null) return;

        Vector3 MousePos = ZenmevelMouseInput.Instance.ExtendedUseEvent.mousePosition;

        // Runs from the highest layer index down, and within each layer from the last registered
        // control to the first, so the latest and topmost items get the position before those
        // below them.
        for (int i = listsByDrawLayer.Length - 1; i >= 0; i--) {
            DrawLayerData dld = listsByDrawLayer[i];
            if (dld == null) continue;
            for (int j = dld.ControlsForInput.Count - 1; j >= 0; j--) {
                dld.ControlsForInput[j].OnInput(MousePos);
            }
            for (int j = dld.WindowsForInput.Count - 1; j >= 0; j--) {
                dld.WindowsForInput[j].OnInput(MousePos);
            }
        }

        // Records whether either first-press event fired, so that the no-button check below does
        // not run on the same frame as a press.
        bool MouseDown = false;

        if (ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownFirstEvent) {
            MouseDown = true;
            Game.Instance.OnLeftMouseDownFirst();
        }
        if (ZenmevelMouseInput.Instance.IsUnhandledRightMouseDownFirstEvent) {
            MouseDown = true;
            Game.Instance.OnRightMouseDownFirst();
        }

        // The game's idle check runs only when no first press fired and none of the three buttons
        // is held.
        if (!MouseDown && !ZenmevelMouseInput.Instance.LeftBeingHeldDown && !ZenmevelMouseInput.Instance.RightBeingHeldDown && !ZenmevelMouseInput.Instance.MiddleBeingHeldDown) {
            Game.Instance.CheckForLogicWhenNoMouseButtonIsBeingHeld();
        }

    }
    /// <summary>
    /// Lets each existing layer reorder its own contents; null slots are skipped.
    /// </summary>
    public static void SortToOptimize() {
        for (int i = 0; i < listsByDrawLayer.Length; i++) {
            DrawLayerData dld = listsByDrawLayer[i];
            if (dld == null) continue;

            dld.SortToOptimize();
        }
    }
    //This runs through all of our Renderers in a very efficient fashion
    public static void RenderAll(bool UseDrawMeshNow) {

        // Depth starts at 50000 for the immediate pass and at 100000 for the delayed pass, and
        // then shifts layer by layer.
        if (UseDrawMeshNow)
            OuterCurrentZIndex = MaxZIndexNow;
        else
            OuterCurrentZIndex = MaxZIndexDelayed;
        if (UseDrawMeshNow) {
            LastDirect_MaterialSetCount = 0;
            LastDirect_RendererCount = 0;
            LastDirect_TextCount = 0;
            LastDirect_Batches = 0;
            LastDirect_BatchItems = 0;
        } else {
            LastIndirect_Batches = 0;
            LastIndirect_BatchItems = 0;
            LastIndirect_RendererCount = 0;
            LastIndirect_TextCount = 0;
        }
        // Rewinds the immediate-pass material cache so the first draw of this pass sets its
        // material.
        LastGameImageIDForDrawMeshNow = -1;
        LastShaderTypeForDrawMeshNow = FinalShaderType.PartialBlend;
        // Starts at index 1, so the layer at index 0 is never drawn by either pass.
        for (int i = 1; i < listsByDrawLayer.Length; i++) {
            DrawLayerData dld = listsByDrawLayer[i];
            if (dld == null) continue;

            DrawLayer DL = (DrawLayer)i;
            // The immediate pass still draws the divisor layer itself, because only layers
            // past it are skipped.
            if (UseDrawMeshNow && DL > DrawLayer.DivisorBelowWhichSprite9PartsAndVectorBatchesCannotBeUsed) continue;
            // The delayed pass stops before the divisor layer. Since layers run in ascending
            // order, break ends the whole pass, and no later layer is visited.
            if (!UseDrawMeshNow && DL >= DrawLayer.DivisorBelowWhichSprite9PartsAndVectorBatchesCannotBeUsed) break; //no more left to render

            // Nine-part sprites are always drawn with DrawMeshNow, whatever the pass; any layer
            // below the divisor also writes its warning to Game.Instance.DebugText, where the
            // message from the last such layer is the one that stays.
            if (dld.Sprite9Parts.Count > 0) {
                LastShaderTypeForDrawMeshNow = FinalShaderType.PartialBlend;
                LastGameImageIDForDrawMeshNow = -1;
                for (int j = 0; j < dld.Sprite9Parts.Count; j++) {
                    Delayed9PartSprite r = dld.Sprite9Parts[j];
                    // This counts into the direct renderer total even when the delayed pass is
                    // running.
                    LastDirect_RendererCount++;
                    r.RenderUseDrawMeshNow(OuterCurrentZIndex);
                }
                if (DL < DrawLayer.DivisorBelowWhichSprite9PartsAndVectorBatchesCannotBeUsed)
                    Game.Instance.DebugText = "Sprite9Parts at layer " + DL + " -- these will flicker!";
            }

            // Line batches are also drawn with DrawMeshNow in either pass, each taking the next
            // pooled vector material.
            if (dld.LineBatches.Count > 0) {
                for (int j = 0; j < dld.LineBatches.Count; j++) {
                    ZenmevelVectorLineBatch Line = dld.LineBatches[j];
                    RenderVectorLineBatchViaDrawMeshNow(Line);
                }
                if (DL < DrawLayer.DivisorBelowWhichSprite9PartsAndVectorBatchesCannotBeUsed)
                    Game.Instance.DebugText = "LineBatches at layer " + DL + " -- these will flicker!";
            }

            // Each group starts with the cache rewound, so a material set by the previous group is
            // not reused by mistake.
            LastShaderTypeForDrawMeshNow = FinalShaderType.PartialBlend;
            LastGameImageIDForDrawMeshNow = -1;
            // Sprite series are counted into the statistics of the current pass before each one
            // renders itself.
            for (int j = 0; j < dld.BaseSeries.Count; j++) {
                SpriteSeries sb = dld.BaseSeries[j];
                if (UseDrawMeshNow) {
                    LastDirect_Batches++;
                    LastDirect_BatchItems += sb.Items.Count;
                }
                else {
                    LastIndirect_Batches++;
                    LastIndirect_BatchItems += sb.Items.Count;
                }
                sb.Render(UseDrawMeshNow);
            }
            LastShaderTypeForDrawMeshNow = FinalShaderType.PartialBlend;
            LastGameImageIDForDrawMeshNow = -1;
            for (int j = 0; j < dld.BaseRenderers.Count; j++) {
                DelayedRenderer r = (DelayedRenderer)dld.BaseRenderers[j];
                r.Render(UseDrawMeshNow);
            }
            // Texts are drawn only up to lastUsedTextIndex; when it is negative, no text on this
            // layer is drawn even if the list holds entries.
            if (dld.BaseTexts.Count > 0) {
                if (dld.lastUsedTextIndex >= 0) {
                    LastShaderTypeForDrawMeshNow = FinalShaderType.PartialBlend;
                    LastGameImageIDForDrawMeshNow = -1;
                    for (int j = 0; j < dld.BaseTexts.Count; j++) {
                        if (j > dld.lastUsedTextIndex) break;
                        DelayedSpriteText r = (DelayedSpriteText)dld.BaseTexts[j];
                        r.Render(OuterCurrentZIndex, UseDrawMeshNow);
                    }
                }
            }

            // After the lighting layer in the delayed pass, the material cache is rewound once
            // more before the next layer.
            if (DL == DrawLayer.Lighting) {
                if (UseDrawMeshNow) {
                    //nothing
                } else {
                    // reset these so lighting and 'the nebula' look nice
                    LastShaderTypeForDrawMeshNow = FinalShaderType.PartialBlend;
                    LastGameImageIDForDrawMeshNow = -1;
                }
            }

            // Moves the depth base for the next layer by this layer's MinZIndexInLayer and 10
            // more. Example: the delayed pass starts at 100000, and a layer with MinZIndexInLayer
            // -300 leaves 100000 - 300 - 10 = 99690 for the next one.
            OuterCurrentZIndex += dld.MinZIndexInLayer;
            OuterCurrentZIndex -= 10;
        }
    }



    /// <summary>
    /// Draws a line batch's mesh at its offset and at the current layer depth plus its
    /// ZIndexInLayer; it returns without drawing when the mesh is missing or no vector material can
    /// be had.
    /// </summary>
    public static void RenderVectorLineBatchViaDrawMeshNow(ZenmevelVectorLineBatch Line) {
        if (Line.vectorsObject == null || Line.vectorsObject.mesh == null) return;
        // Each call takes a new slot in the vector pool, so the pool grows to the number of
        // batches drawn in a frame.
        Material Mat = GetNextMatNormalVectors();
        if (Mat == null) return;
        Mat.SetPass(0);
        Graphics.DrawMeshNow(Line.vectorsObject.mesh, new Vector3(Line.OffsetX, Line.OffsetY, OuterCurrentZIndex + Line.ZIndexInLayer), Quaternion.identity);
    }
    /// <summary>
    /// Builds or updates the pooled sprite mesh for this renderer's UV mode and then draws it,
    /// either immediately with the material set through SetPass or queued through
    /// Graphics.DrawMesh.
    /// </summary>
    public void Render(bool UseDrawMeshNow) {
        // Only the renderer whose DrawIndex equals the debug index is traced; for it, the stored
        // DiffuseColor is overwritten with white, and that color then stays on the instance until
        // a setter runs again.
        bool DEBUG = DrawIndex == UnityRenderer.Debug_LastDebugDrawnIndex;
        if (DEBUG) DiffuseColor = ColorMath.White;
        if (DEBUG) ZenmevelDebugging.ZenmevelDebugLog("DelayedRenderer.Render:debug:2a", Verbosity.Silent);
        if (Image == null) return;
        if (DEBUG) ZenmevelDebugging.ZenmevelDebugLog("DelayedRenderer.Render:debug:2b", Verbosity.Silent);
		Material Mat = Image.GetMaterial(FinalShaderType, UseDrawMeshNow);
        if (Mat == null) return;
        // The image's single TextureScale is applied to both axes of the material.
        Mat.mainTextureScale = new Vector2(Image.TextureScale, Image.TextureScale);
        Color Diffuse = DiffuseColor;
        // For the inverse shaders, the vertex color is left white and the real color goes to the
        // material or property block below.
        switch (FinalShaderType) {
            case FinalShaderType.InverseAdditive:
            case FinalShaderType.InverseAdditiveWithAlpha:
                Diffuse = Color.white;
            break;
        }
        Mesh m = null;
        // Each case takes the sprite object the game keeps for this image and pass, sets it up,
        // and leaves its mesh in m.
        switch (UVUseType) {
            case UVUseType.None: {
                SpriteObjectNone sbg = Game.Instance.GetSpriteNoneForImage(Image, UseDrawMeshNow);
                sbg.InitMeshNone();
                m = sbg.MeshNone;
                sbg.SetColor(Diffuse);
				
				sbg.CalcSizeMeshNone(this.Image.SpriteWidth, this.Image.SpriteHeight);
            } break;
            case UVUseType.Basic: {
                SpriteObjectBasic sbg = Game.Instance.GetSpriteBasicForImage(Image, UseDrawMeshNow);
                sbg.InitMeshBasic();
                // UVs are rebuilt only when a flip changed or either side has an indexer; a plain
                // image with unchanged flips keeps its earlier UVs.
                if (sbg.BasicFlipX != FlipX || sbg.BasicFlipY != FlipY || sbg.BasicIndexer != null || this.Indexer != null) {
                    sbg.BasicFlipX = FlipX;
                    sbg.BasicFlipY = FlipY;
                    sbg.BasicIndexer = this.Indexer;
                    sbg.SetUVsMeshBasic();
                }
				
				sbg.BasicSkews = BasicSkews;
                sbg.CalcSizeMeshBasic(this.Image.SpriteWidth, this.Image.SpriteHeight);
                sbg.SetColor(Diffuse);
                m = sbg.MeshBasic;
            } break;
            case UVUseType.ExtendedTiled: {
                SpriteObjectExtended sbg = Game.Instance.GetSpriteExtendedForImage(Image, UseDrawMeshNow);
                sbg.InitMeshExtended();
				// The indexer is cleared first so that an earlier image's indexer on the same
				// sprite object does not carry into this draw.
				sbg.BasicIndexer = null;
				if (this.Indexer != null)
					sbg.BasicIndexer = this.Indexer;
                sbg.ExtendedDrawWidth = DrawWidth;
                sbg.ExtendedDrawHeight = DrawHeight;
                sbg.ExtendedUVX = UVX;
                sbg.ExtendedUVY = UVY;
                sbg.ExtendedFlipX = FlipX;
                sbg.ExtendedFlipY = FlipY;
                sbg.ExtendedTileType = this.TileType;
                sbg.SetUVsMeshExtended(this.Image.SpriteWidth, this.Image.SpriteHeight);
                sbg.SetColor(Diffuse);
                
                sbg.BasicSkews = BasicSkews;
                sbg.CalcSizeMeshExtended();
                m = sbg.MeshExtended;
            } break;
        }
        // A null mesh is logged at the Displayed level and the draw is skipped.
        if (m == null) {
            ZenmevelDebugging.ZenmevelDebugLog("null mesh!", Verbosity.Displayed);
            return;
        }
        if (DEBUG) ZenmevelDebugging.ZenmevelDebugLog("DelayedRenderer.Render:debug:2c", Verbosity.Silent);
        // Immediate pass: the material is set up again only when the image or shader differs from
        // the last SetPass, or when an HSV shader needs this renderer's own hue shift.
        if (UseDrawMeshNow) {
            if (GameImageID != LastGameImageIDForDrawMeshNow 
            || FinalShaderType != LastShaderTypeForDrawMeshNow
            //Don't want HSV to be confused
            || SetsHSV) {
                LastGameImageIDForDrawMeshNow = GameImageID;
                LastShaderTypeForDrawMeshNow = FinalShaderType;
                switch (FinalShaderType) {
                    case FinalShaderType.InverseAdditive:
                    case FinalShaderType.InverseAdditiveWithAlpha:
                        // For the inverse shaders the color is carried by the material, because
                        // the mesh was given white; for all others the material color is white.
                        Mat.color = DiffuseColor;
                    break;
                    default:
                        Mat.color = Color.white;
                    break;
                }
                if (SetsHSV)
                    Mat.SetFloat("_HueShift", HueShift);
                // SetPass uses the color set just above, and afterward the material's color goes
                // back to white so the stored value stays white for its other uses.
                Mat.SetPass(0);
                Mat.color = Color.white;
                LastDirect_MaterialSetCount++;
            }
            // Example: with OuterCurrentZIndex 100000 and ZIndexInLayer 5, the mesh is placed at
            // depth 100005, with this renderer's rotation and scale.
            Matrix4x4 Trans = Matrix4x4.TRS(new Vector3(BasePosition.x, BasePosition.y, OuterCurrentZIndex + ZIndexInLayer), BaseQuaternion, BaseScale);
            if (DEBUG) ZenmevelDebugging.ZenmevelDebugLog("DelayedRenderer.Render:debug:2d", Verbosity.Silent);
            Graphics.DrawMeshNow(m, Trans);
            LastDirect_RendererCount++;
        } else {
            // Delayed pass: per-draw values go in the shared property block, which is cleared once
            // at most before the first value is added.
            bool SetPropertyBlock = false;
            Matrix4x4 Trans = Matrix4x4.TRS(new Vector3(BasePosition.x, BasePosition.y, OuterCurrentZIndex + ZIndexInLayer), BaseQuaternion, BaseScale);
            switch (FinalShaderType) {
                case FinalShaderType.InverseAdditive:
                case FinalShaderType.InverseAdditiveWithAlpha:
                    if (!SetPropertyBlock) {
                        ReusablePropertyBlock.Clear();
                        SetPropertyBlock = true;
                    }
                    ReusablePropertyBlock.AddColor("_Color", DiffuseColor);
                    break;
            }
            if (SetsHSV) {
                if (!SetPropertyBlock) {
                    ReusablePropertyBlock.Clear();
                    SetPropertyBlock = true;
                }
                ReusablePropertyBlock.AddFloat("_HueShift", HueShift);
            }
            
            // A block is passed only when a color or hue shift was added; otherwise the mesh is
            // queued with the material alone, on layer 0.
            if (SetPropertyBlock) {
                if (DEBUG) ZenmevelDebugging.ZenmevelDebugLog("DelayedRenderer.Render:debug:2e:" + DiffuseColor 
                    + ":" + HueShift + ":" + Trans, Verbosity.Silent);
                Graphics.DrawMesh(m, Trans, Mat, 0, null, 0, ReusablePropertyBlock);
            } else {
                if (DEBUG) ZenmevelDebugging.ZenmevelDebugLog("DelayedRenderer.Render:debug:2e:" + DiffuseColor 
                    + ":" + HueShift + ":" + Trans, Verbosity.Silent);
                Graphics.DrawMesh(m, Trans, Mat, 0);
            }
            // Counts queued draws for the delayed-pass statistics.
            LastIndirect_RendererCount++;
        }
    }
}
