using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A batch of vector lines held as one mesh. Every batch in lineBatches is handed to its draw layer
/// each frame and drawn there with DrawMeshNow, offset by OffsetX and OffsetY.
/// </summary>
public class ZenmevelVectorLineBatch
{
    public static List<ZenmevelVectorLineBatch> lineBatches = new List<ZenmevelVectorLineBatch>();

    public DrawLayer DrawLayer;
    /// <summary>
    /// Holds the line mesh; a batch without one is skipped when drawing.
    /// </summary>
    public MeshFilter vectorsObject = null;
    public float OffsetX = 0f;
    public float OffsetY = 0f;
    /// <summary>
    /// Set by the draw layer when the batch is registered for the frame.
    /// </summary>
    public int ZIndexInLayer = 0;
}
