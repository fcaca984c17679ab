using System.Collections.Generic;
using UnityEngine;

public static class ZenmevelCPUProfiler {
    
    /// <summary>
    /// Forwards to Unity's profiler, which must be paired with EndSample on the same thread.
    /// </summary>
    public static void BeginSample(string SampleName) {
        Profiler.BeginSample( SampleName );
    }
    public static void EndSample(string SampleName) {
        // The name is ignored; Unity closes the most recently opened sample, so calls must nest
        // correctly.
        Profiler.EndSample();
    }

    private static readonly Stack<string> SampleNames = new Stack<string>();
    //============================
    //nothing below here is used any more: profiling stuff is all in Unity

    private static ZenmevelCharacterBuffer logSinceLastCleanup = new ZenmevelCharacterBuffer();
    public static void CheckForUnclosedSamples() {
    }
}
