/*
 * Immutable set of text, rise speed, lifetime and color, created only through Create.
 */
using UnityEngine;

public class NonSimFloatingTextTemplate {
    /// <summary>
    /// The fields are read-only, so one template can be reused for every floating text made from
    /// it.
    /// </summary>
    public readonly string TextToDisplayOnHit;
    public readonly float TextMovementSpeedY;
    public readonly float TextTimeToLive;
    public readonly Color TextColor;

    private NonSimFloatingTextTemplate(string TextToDisplayOnHit, float TextMovementSpeedY, float TextTimeToLive, Color TextColor) {
        this.TextToDisplayOnHit = TextToDisplayOnHit;
        this.TextMovementSpeedY = TextMovementSpeedY;
        this.TextTimeToLive = TextTimeToLive;
        this.TextColor = TextColor;
    }

    public static NonSimFloatingTextTemplate Create(string TextToDisplayOnHit, float TextMovementSpeedY, float TextTimeToLive, Color TextColor) {
        return new NonSimFloatingTextTemplate(TextToDisplayOnHit, TextMovementSpeedY, TextTimeToLive, TextColor);
    }
}
