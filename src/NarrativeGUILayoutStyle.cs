/*
 * Narrative layout alignment: Normal (0) or Center (1).
 */
using UnityEngine;

public enum NarrativeGUILayoutStyle
{
    Normal,
    Center,
}
