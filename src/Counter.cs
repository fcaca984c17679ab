
/// <summary>
/// Drives a value that grows from MinIntCount by Increment per unit of delta time and returns it
/// rounded, kept between MinIntCount and MaxIntCount - 1. On reaching MaxIntCount it either wraps
/// back to MinIntCount or, with CountsUpAndDown, turns at MaxIntCount - 1 and counts down before
/// climbing again. HasHitEnd records the first arrival at the top and stays set until Reset. Count
/// keeps the unrounded value so fractional steps add up across calls. Example: Increment 10, delta
/// 0.1, range 0 to 3 with bouncing returns 1, 2, 2, 1, 0, 0, 1.
/// </summary>
public class Counter
{
    public float Increment = 0f;
    public int MinIntCount = 0;
    public int MaxIntCount = 0;

    public float Count = 0f;
    public int IntCount = 0;
    public bool CountsUpAndDown = false; //otherwise it resets back to minintcount
    public bool IsCountingUp = true;
    public bool HasHitEnd = false;

    public Counter( float Increment, int MinIntCount, int MaxIntCount, bool CountsUpAndDown )
    {
        this.Increment = Increment;
        this.MinIntCount = MinIntCount;
        this.MaxIntCount = MaxIntCount;
        this.CountsUpAndDown = CountsUpAndDown;
        Reset();
    }

    public void Reset()
    {
        IsCountingUp = true;
        Count = MinIntCount;
        IntCount = MinIntCount;
        HasHitEnd = false;
    }

    /// <summary>
    /// Sets both values with no clamping and no change to direction or HasHitEnd, so an
    /// out-of-range value is only corrected by the next update's checks.
    /// </summary>
    public void SetToValue(int Value)
    {
        Count = Value;
        IntCount = Value;
    }

    public int UpdateNormal(float EffectiveDeltaTime)
    {
        if (IsCountingUp)
        {
            Count += Increment * EffectiveDeltaTime;
            IntCount = UnityEngine.Mathf.RoundToInt(Count);
            if (IntCount < MinIntCount)
                IntCount = MinIntCount;
            // Count is reset along with IntCount, so leftover fractional progress is dropped
            // rather than carried into the next cycle.
            if (IntCount >= MaxIntCount)
            {
                HasHitEnd = true;
                if (CountsUpAndDown)
                {
                    IntCount = MaxIntCount - 1;
                    Count = IntCount;
                    IsCountingUp = false;
                }
                else
                {
                    IntCount = MinIntCount;
                    Count = IntCount;
                }
            }
        }
        else
        {
            Count -= Increment * EffectiveDeltaTime;
            IntCount = UnityEngine.Mathf.RoundToInt(Count);
            // The rounded value is clamped while descending; Count itself is left unchanged.
            if (IntCount > MaxIntCount - 1)
                IntCount = MaxIntCount - 1;
            if (IntCount < MinIntCount)
            {
                IntCount = MinIntCount;
                Count = IntCount;
                IsCountingUp = true;
            }
        }

        return IntCount;
    }

    /// <summary>
    /// Same stepping and turning rules as UpdateNormal, with each step scaled by SpeedPercent, so
    /// 0.5 halves the rate and 2 doubles it.
    /// </summary>
    public int UpdateWithSpeed(float EffectiveDeltaTime, float SpeedPercent )
    {
        if (IsCountingUp)
        {
            Count += Increment * EffectiveDeltaTime * SpeedPercent;
            IntCount = UnityEngine.Mathf.RoundToInt(Count);
            if (IntCount < MinIntCount)
                IntCount = MinIntCount;
            if (IntCount >= MaxIntCount)
            {
                HasHitEnd = true;
                if (CountsUpAndDown)
                {
                    IntCount = MaxIntCount - 1;
                    Count = IntCount;
                    IsCountingUp = false;
                }
                else
                {
                    IntCount = MinIntCount;
                    Count = IntCount;
                }
            }
        }
        else
        {
            Count -= Increment * EffectiveDeltaTime * SpeedPercent;
            IntCount = UnityEngine.Mathf.RoundToInt(Count);
            if (IntCount > MaxIntCount - 1)
                IntCount = MaxIntCount - 1;
            if (IntCount < MinIntCount)
            {
                IntCount = MinIntCount;
                Count = IntCount;
                IsCountingUp = true;
            }
        }

        return IntCount;
    }
}
