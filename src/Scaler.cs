/// <summary>
/// Animates a float from MinScale toward MaxScale at Increment units per second of game time, one
/// step per Update call. In one-way mode it jumps back to MinScale on reaching the top and keeps
/// climbing. In up-and-down mode it clamps at MaxScale, reverses, and clamps again at MinScale.
/// HasFinished latches true at the end of each cycle, and only Reset clears it.
/// </summary>
public class Scaler {

    public float Increment = 0;
    public float MinScale = 0;
    public float MaxScale = 0;
    public float Scale = 0;
    public bool CountsUpAndDown = false;
    public bool IsCountingUp = true;
    public bool HasFinished = false;

    public Scaler( float Increment, float MinScale, float MaxScale, bool CountsUpAndDown ) {
        this.Increment = Increment;
        this.MinScale = MinScale;
        this.MaxScale = MaxScale;
        this.CountsUpAndDown = CountsUpAndDown;
        Reset();
    }
    public void Reset() {
        IsCountingUp = true;
        Scale = MinScale;
        HasFinished = false;
    }
    public void Update() {
        if ( IsCountingUp ) {
            Scale += Increment * World.Instance.GetGameDeltaTime( false );
            if ( Scale >= MaxScale ) {
                if ( CountsUpAndDown ) {
                    Scale = MaxScale;
                    IsCountingUp = false;
                } else {
                    // For example, with Min 0, Max 1 and a step of 0.6 per update, the value reads
                    // 0.6 and then 1.2. The second step reaches the top, so the value returns to
                    // 0.
                    Scale = MinScale;
                    HasFinished = true;
                }
            }
        } else {
            Scale -= Increment * World.Instance.GetGameDeltaTime( false );
            if ( Scale <= MinScale ) {
                Scale = MinScale;
                IsCountingUp = true;
                HasFinished = true;
            }
        }
    }
}
