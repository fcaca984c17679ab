/*
 * Stores one glyph's UV rectangle, offsets and advance, and looks up its kerning by the previous
 * character's id.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteChar {
    public int id;
    public Rect UVs;
    public float xOffset;
    public float yOffset;
    public float xAdvance;
    public Dictionary<int, float> kernings;

    public Dictionary<int, float> origKernings;

    public float GetKerning( int prevChar ) {
        if ( kernings == null ) return 0f;

        float knum = 0f;
        // On a miss, TryGetValue sets knum to 0, so an unknown pair adds no kerning.
        kernings.TryGetValue( prevChar, out knum );
        return knum;
    }

}
