/*
 * Records nested timings by name. Each set maps sample names to a stopwatch plus an optional child
 * set. A sample started while another is open at this level is passed down to the open sample's
 * child set, recursively, so timings form a tree. Starts and stops must pair innermost first with
 * matching names. A mismatch resets that set's stopwatches and throws. Samples are also mirrored
 * into the Unity profiler. GetSamplesAsString walks the tree into tab-separated lines and can
 * reset every stopwatch as it goes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
public class ZenmevelProfilingStopwatchSet
{
    /// <summary>
    /// LeftItem holds the stopwatch for the name. RightItem is the child set, created on the first
    /// nested start. A missing name reads as null.
    /// </summary>
    private readonly ZenmevelSparseLookup<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet>> Samples
        = ZenmevelSparseLookup<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet>>.Create();
    /// <summary>
    /// An empty string means no sample is open at this level.
    /// </summary>
    private string CurrentSample = "";
    /// <summary>
    /// Names in the order they were first started since the last clear. This sets the unsorted
    /// output order and filters which samples are printed.
    /// </summary>
    private readonly List<string> SamplesEncounteredSinceLastClear = new List<string>();

    private readonly bool LogInUnityToo = true;

    private ZenmevelProfilingStopwatchSet() { }
    public static ZenmevelProfilingStopwatchSet Create()
    {
        return new ZenmevelProfilingStopwatchSet();
    }
    /// <summary>
    /// Records how long this sample takes
    /// </summary>
    public void StartRecordingAgainstSample(string SampleName)
    {
        Game.Instance.DebugText = "PROFILING ON: " + SampleName;

        // Nesting example: Start("Frame") then Start("AI") records AI in Frame's child set. A
        // further Start("Path") lands one level deeper, under AI's entry inside that child.
        if (this.CurrentSample != "")
        {
            if (this.Samples[this.CurrentSample].RightItem == null)
                this.Samples[this.CurrentSample].RightItem = ZenmevelProfilingStopwatchSet.Create();

            this.Samples[this.CurrentSample].RightItem.StartRecordingAgainstSample(SampleName);
        }
        else
        {
            if (this.Samples[SampleName] == null)
                this.Samples[SampleName] = RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet>.Create(new ZenmevelProfilingStopwatch(), null);

            if (this.LogInUnityToo)
#pragma warning disable CS0618 // This is marked obsolete but that's just from them never removing it, and it functions 'just fine'
                UnityEngine.Profiler.BeginSample(SampleName);
#pragma warning restore CS0618

            // Stopwatch.Start resumes without resetting, so elapsed time and start counts add up
            // over repeated samples until Reset.
            this.Samples[SampleName].LeftItem.Start();

            this.CurrentSample = SampleName;
            if (!this.SamplesEncounteredSinceLastClear.Contains(SampleName))
                this.SamplesEncounteredSinceLastClear.Add(SampleName);
        }
    }
    /// <summary>
    /// Marks the end of the recorded sample
    /// </summary>
    public void StopRecordingAgainstCurrentSample(string SampleName)
    {
        Game.Instance.DebugText = "PROFILING OFF: " + SampleName;

        // Stopping descends to the deepest set whose child has no open sample, so the innermost
        // open sample is the one closed. In the example above, Stop("Path") closes Path inside
        // AI's child set.
        if (this.Samples[this.CurrentSample].RightItem != null
            && this.Samples[this.CurrentSample].RightItem.CurrentSample != "")
        {
            this.Samples[this.CurrentSample].RightItem.StopRecordingAgainstCurrentSample(SampleName);
        }
        else
        {
            // The name must match the innermost open sample. Otherwise this set's timings are
            // reset before the exception.
            if (this.CurrentSample != SampleName)
            {
                this.DiscardSamples();
                throw new Exception("ZenmevelProfilingStopwatchSet.StopRecordingAgainstCurrentSample: tried to stop sample \"" + SampleName + "\" but CurrentSample is \"" + this.CurrentSample + "\"");
            }

            if (this.LogInUnityToo)
#pragma warning disable CS0618 // This is marked obsolete but that's just from them never removing it, and it functions 'just fine'
                UnityEngine.Profiler.EndSample();
#pragma warning restore CS0618

            // Stop only pauses. The total elapsed time is kept for reporting.
            this.Samples[SampleName].LeftItem.Stop();
            this.CurrentSample = "";
        }
    }
    private class ZenmevelProfilingStopwatch
    {
        private readonly Stopwatch internalStopwatch = new Stopwatch();
        public void Reset()
        {
            this.internalStopwatch.Reset();

            // The start count is the divisor for the average column in the report.
            this.TimesStartedSinceReset = 0;
        }
        public void Start()
        {
            this.internalStopwatch.Start();
            this.TimesStartedSinceReset++;
        }
        public void Stop()
        {
            this.internalStopwatch.Stop();
        }

        public long ElapsedTicks
        {
            get { return this.internalStopwatch.ElapsedTicks; }
        }
        public long ElapsedMilliseconds
        {
            get { return this.internalStopwatch.ElapsedMilliseconds; }
        }

        public int TimesStartedSinceReset = 0;
    }

    /// <summary>
    /// One buffer is shared by every instance. It is cleared before and after each report.
    /// </summary>
    private static readonly ZenmevelCharacterBuffer tempBuffer = new ZenmevelCharacterBuffer();
    /// <summary>
    /// Returns the measured time for all samples, with sub-samples indented by depth. The format is tab-delimited.
    /// NOTE: samples below the given millisecond threshold, or not encountered since the last clear, are omitted.
    /// </summary>
    public string GetSamplesAsString(bool SortByMagnitudeDescending, int OmitIfFewerThanThisManyMilliseconds, bool ClearSamples)
    {
        tempBuffer.Clear();

        this.GetSamplesAsString_Inner(tempBuffer, SortByMagnitudeDescending, OmitIfFewerThanThisManyMilliseconds, ClearSamples, 0);

        string Result = tempBuffer.ToString();
        tempBuffer.Clear();

        return Result;
    }
    private void GetSamplesAsString_Inner(ZenmevelCharacterBuffer Buffer, bool SortByMagnitudeDescending, int OmitIfFewerThanThisManyMilliseconds, bool ClearSamples, int Depth)
    {
        // The sort is by total ticks, largest first, or else by first-start order. Names not in
        // the encountered list get IndexOf -1 and sort first, but the filter below drops them.
        if (SortByMagnitudeDescending)
        {
            this.Samples.Sort(delegate(ZenmevelSparseLookupPair<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet>> Left, ZenmevelSparseLookupPair<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet>> Right)
            {
                return Right.Value.LeftItem.ElapsedTicks.CompareTo(Left.Value.LeftItem.ElapsedTicks);
            });
        }
        else
        {
            this.Samples.Sort(delegate(ZenmevelSparseLookupPair<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet>> Left, ZenmevelSparseLookupPair<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet>> Right)
            {
                return this.SamplesEncounteredSinceLastClear.IndexOf(Left.Key).CompareTo(this.SamplesEncounteredSinceLastClear.IndexOf(Right.Key));
            });
        }

        for (int i = 0; i < this.Samples.GetPairCount(); i++)
        {
            ZenmevelSparseLookupPair<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet>> Sample = this.Samples.GetPairByIndex(i);

            // A sample is printed only if it meets the millisecond threshold and was started since
            // the last clear.
            if (Sample.Value.LeftItem.ElapsedMilliseconds >= OmitIfFewerThanThisManyMilliseconds
                && this.SamplesEncounteredSinceLastClear.Contains(Sample.Key))
            {
                // The depth prefix adds one asterisk per level and a space, so depth 2 gives "**
                // ".
                for (int j = 0; j < Depth; j++)
                    Buffer.Add("*");
                if (Depth > 0)
                    Buffer.Add(" ");

                Buffer.Add(Sample.Key);
                Buffer.Add('\t');
                Buffer.Add(Sample.Value.LeftItem.ElapsedMilliseconds.ToString());
                Buffer.Add('\t');
                Buffer.Add(Sample.Value.LeftItem.TimesStartedSinceReset);
                Buffer.Add('\t');
                // This column is average milliseconds per start, rounded to a whole number. For
                // example, 45 ms over 4 starts gives 11.25, shown as "11".
                Buffer.Add(((double)Sample.Value.LeftItem.ElapsedMilliseconds / (double)Sample.Value.LeftItem.TimesStartedSinceReset).ToString("0"));
                Buffer.Add(Environment.NewLine);
                // Children are printed only under a printed parent. With clearing on, an omitted
                // parent's whole subtree is discarded instead.
                if (Sample.Value.RightItem != null)
                    Sample.Value.RightItem.GetSamplesAsString_Inner(Buffer, SortByMagnitudeDescending, OmitIfFewerThanThisManyMilliseconds, ClearSamples, Depth + 1);
            }
            else if (ClearSamples && Sample.Value.RightItem != null)
                Sample.Value.RightItem.DiscardSamples();

            // The reset happens after the line is written, so the report shows the values from
            // before the reset.
            if (ClearSamples)
                Sample.Value.LeftItem.Reset();
        }
        if (ClearSamples)
            this.SamplesEncounteredSinceLastClear.Clear();
    }

    /// <summary>
    /// Recursively resets every stopwatch and clears the encountered lists. CurrentSample is left
    /// unchanged.
    /// </summary>
    public void DiscardSamples()
    {
        for (int i = 0; i < this.Samples.GetPairCount(); i++)
        {
            ZenmevelSparseLookupPair<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet>> Sample = this.Samples.GetPairByIndex(i);
            if (Sample.Value.RightItem != null)
                Sample.Value.RightItem.DiscardSamples();
            Sample.Value.LeftItem.Reset();
            this.SamplesEncounteredSinceLastClear.Clear();
        }
    }
}
