/// <summary>
/// Makes an integer offset walk one unit per Update between -MaxShakeOffset and +MaxShakeOffset,
/// moving right first, for ShakeCount updates and then resets it to zero. A turn at either limit
/// uses up an update without moving the offset.
/// </summary>
public class Shaker {

    public int ShakeCount = 0;
    public int MaxShakeOffset = 0;
    public int ShakeOffset = 0;
    public bool ShakeLeft = false;

    public Shaker( int ShakeCount, int MaxShakeOffset ) {
        this.ShakeCount = ShakeCount;
        this.MaxShakeOffset = MaxShakeOffset;
    }
    public void Update() {
        if ( ShakeCount > 0 ) {
            ShakeCount--;
            if ( ShakeLeft ) {
                if ( ShakeOffset <= -MaxShakeOffset ) ShakeLeft = false;
                else ShakeOffset--;
            } else {
                if ( ShakeOffset >= MaxShakeOffset ) ShakeLeft = true;
                else ShakeOffset++;
            }
        } else ShakeOffset = 0;
    }
}
