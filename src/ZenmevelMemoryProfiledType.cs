using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Every instance of a derived type registers itself here on construction, so each one shows up in
/// the next DoSample report until it has been seen dead twice.
/// </summary>
public abstract class ZenmevelMemoryProfiledType {
    protected ZenmevelMemoryProfiledType() {
        entries.Add( new ZenmevelMemoryProfilingEntry( this ) );
    }

    /// <summary>
    /// Entries are set to null in place during a sample rather than removed, so indices stay valid
    /// while iterating; DoSample compacts the list only once more than half of it is null.
    /// </summary>
    private static List<ZenmevelMemoryProfilingEntry> entries = new List<ZenmevelMemoryProfilingEntry>();

    private class ZenmevelMemoryProfilingEntry {
        public WeakReference WeakReference;
        public Type ReferencedObjectType;
        public bool WasAliveAtLastSample;

        public ZenmevelMemoryProfilingEntry( ZenmevelMemoryProfiledType Object ) {
            // A weak reference is held so that tracking never keeps the object alive by itself.
            WeakReference = new WeakReference( Object );
            // The type is captured now because it cannot be read from the object once it has been
            // collected.
            ReferencedObjectType = Object.GetType();
            WasAliveAtLastSample = false;
        }
    }
    
    /// <summary>
    /// Reused across calls and cleared at the start and end of each sample, so it holds nothing
    /// between samples.
    /// </summary>
    private static readonly List<ZenmevelMemoryProfilingSummaryItem> tempDebugSummaryItems = new List<ZenmevelMemoryProfilingSummaryItem>();
    private class ZenmevelMemoryProfilingSummaryItem {
        public Type SummaryItemType;
        public int CountOfWasAliveAndIsNoLonger;
        public int CountOfWasAliveAndIsStill;
        public int CountOfWasNotAliveAndNowIs;
        public ZenmevelMemoryProfilingSummaryItem( Type SummaryItemType ) {
            this.SummaryItemType = SummaryItemType;
            CountOfWasAliveAndIsNoLonger = 0;
            CountOfWasAliveAndIsStill = 0;
            CountOfWasNotAliveAndNowIs = 0;
        }
    }

    /// <summary>
    /// NOTE: When this is called with DoGarbageCollectionBeforeSample = true, the C# garbage collector will block the main thread for
    /// up to 1 second in many cases! USE THIS WITH CAUTION at STRICTLY CONTROLLED TIMES such as during the initial startup, or after
    /// a level is loaded.
    /// </summary>
    public static void DoSample( string OptionalSampleTitle, bool DoGarbageCollectionBeforeSample ) {
        // Each sample starts from an empty summary, so counts never carry over from a previous
        // report.
        tempDebugSummaryItems.Clear();

        // The report file is rewritten on every sample, so only the latest sample is ever on disk.
        string filepath = Configuration.GetLocalApplicationDataFolder() + "ZenmevelProfiling.txt";
        if ( File.Exists( filepath ) )
            File.Delete( filepath ); //delete the file so that we give the appearance of doing a fresh write; otherwise it just appends the new info to the old, which is more cluttery

        // STRICTLY CONTROLLED! :
        if ( DoGarbageCollectionBeforeSample )
            GC.Collect( GC.MaxGeneration, GCCollectionMode.Forced );

        // Counts slots already nulled by earlier samples; this only decides whether the list is
        // compacted at the end.
        int nullTrackers = 0;
        for ( int i = 0; i < entries.Count; i++ ) {
            ZenmevelMemoryProfilingEntry entry = entries[i];
            if ( entry == null ) {
                nullTrackers++;
                continue;
            }
            bool wasAliveAtLastSample = entry.WasAliveAtLastSample;
            bool isAliveAtThisSample;
            if ( entry.WeakReference.IsAlive ) {
                isAliveAtThisSample = true;
            } else {
                isAliveAtThisSample = false;
                // An object seen dead for the first time is still counted once as "was alive and
                // is no longer" before its slot is dropped on the next sample.
                if ( !wasAliveAtLastSample )
                    entries[i] = null; //we no longer need to worry about tracking this, as we've seen it dead two samples in a row
            }
            // The flag is written back onto the entry even when its slot was just nulled, because
            // the local reference is still used below for the type summary.
            entry.WasAliveAtLastSample = isAliveAtThisSample;

            //now clump them together according to type name
            ZenmevelMemoryProfilingSummaryItem summaryItem = null;
            // A linear search per entry, so the cost grows with entries times distinct types.
            for ( int s = 0; s < tempDebugSummaryItems.Count; s++ ) {
                ZenmevelMemoryProfilingSummaryItem sumItem = tempDebugSummaryItems[s];
                if ( sumItem.SummaryItemType != entry.ReferencedObjectType )
                    continue;
                summaryItem = sumItem;
                break;
            }
            if ( summaryItem == null ) {
                summaryItem = new ZenmevelMemoryProfilingSummaryItem( entry.ReferencedObjectType );
                tempDebugSummaryItems.Add( summaryItem );
            }
            // Dead-to-dead entries fall through all three checks and are never counted.
            if ( wasAliveAtLastSample && !isAliveAtThisSample )
                summaryItem.CountOfWasAliveAndIsNoLonger++;
            if ( wasAliveAtLastSample && isAliveAtThisSample )
                summaryItem.CountOfWasAliveAndIsStill++;
            if ( !wasAliveAtLastSample && isAliveAtThisSample )
                summaryItem.CountOfWasNotAliveAndNowIs++;            
        }

        // Types with the most live instances come first; ties are ordered by type name so the
        // report order is stable between runs.
        tempDebugSummaryItems.Sort( delegate( ZenmevelMemoryProfilingSummaryItem Left, ZenmevelMemoryProfilingSummaryItem Right ) {
            int count = ((Right.CountOfWasAliveAndIsStill + Right.CountOfWasNotAliveAndNowIs).CompareTo(Left.CountOfWasAliveAndIsStill + Left.CountOfWasNotAliveAndNowIs));
            if ( count != 0 )
                return count;
            return Left.SummaryItemType.Name.CompareTo( Right.SummaryItemType.Name );
        } );

        using ( StreamWriter sw = new StreamWriter( filepath ) ) {
            //debug summary
            sw.Write( DateTime.Now.ToString() );
            if ( OptionalSampleTitle != null && OptionalSampleTitle.Length > 0 ) {
                sw.Write( ' ' );
                sw.Write( OptionalSampleTitle );
            }
            sw.Write( Environment.NewLine );

            sw.Write( "TypeName" ); sw.Write( "\tWasAliveAndIsNoLonger" ); sw.Write( "\tWasAliveAndStillIs" ); sw.Write( "\tWasNotAliveAndNowIs" );
            sw.Write( Environment.NewLine );
            for ( int i = 0; i < tempDebugSummaryItems.Count; i++ ) {
                ZenmevelMemoryProfilingSummaryItem summaryItem = tempDebugSummaryItems[i];
                sw.Write( summaryItem.SummaryItemType.Name );
                sw.Write( '\t' );
                sw.Write( summaryItem.CountOfWasAliveAndIsNoLonger );
                sw.Write( '\t' );
                sw.Write( summaryItem.CountOfWasAliveAndIsStill );
                sw.Write( '\t' );
                sw.Write( summaryItem.CountOfWasNotAliveAndNowIs );
                sw.Write( Environment.NewLine );
            }

            sw.Close();
        }

        tempDebugSummaryItems.Clear();
                
        //clean out the null values
        if ( nullTrackers * 2 > entries.Count ) {
            List<ZenmevelMemoryProfilingEntry> oldEntries = entries;
            // A new list is built and the old one cleared, rather than removing items in place.
            entries = new List<ZenmevelMemoryProfilingEntry>();
            for ( int i = 0; i < oldEntries.Count; i++ ) {
                ZenmevelMemoryProfilingEntry entry = oldEntries[ i ];
                if ( entry == null )
                    continue;
                entries.Add( entry );
            }
            oldEntries.Clear(); //which would be dead, at this point
        }                
    }
}
