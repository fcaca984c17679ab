using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Text;
using UnityEngine;


public class ZenmevelAsyncFile {
	/// <summary>
	/// Incremented by every constructor call and never reset, so AsyncIndex values differ between
	/// instances within a run; the index appears in the worker's failure log line.
	/// </summary>
	public static int CurrentAsyncIndex = 0;
	/// <summary>
	/// Set by ShutdownAllPermanently and never cleared in this class, so after that call
	/// GetNextFreeZenmevelAsyncFileOrNull returns null for the rest of the run.
	/// </summary>
	private static bool IsShuttingDown = false;
	/// <summary>
	/// Guards the one-time ThreadPool.SetMaxThreads call made inside
	/// GetNextFreeZenmevelAsyncFileOrNull.
	/// </summary>
	private static bool HasSetMax = false;
	/// <summary>
	/// Live instances handed out by GetNextFreeZenmevelAsyncFileOrNull; its Count enforces the
	/// 50-instance cap. CleanupCheck removes entries whose load has finished or been aborted, which
	/// frees slots.
	/// </summary>
	private static List<ZenmevelAsyncFile> FilesIndex = new List<ZenmevelAsyncFile>(MAX_SIMULTANEOUS_ASYNC_FILES);
	public const int MAX_SIMULTANEOUS_ASYNC_FILES = 50;
	/// <summary>
	/// Private, so instances come from the factory method, which registers each one in FilesIndex.
	/// </summary>
	private ZenmevelAsyncFile() {
		this.AsyncIndex = CurrentAsyncIndex++;
	}
	#region Data
	/// <summary>
	/// Fraction of the HTTP response read so far, written by the worker thread. LoadData's finally
	/// block sets it to 1 whether the load succeeded or threw, so 1 does not mean success.
	/// </summary>
	public float progress = 0f;
	private bool ReadString = false;
	private string Filename = "";
	public readonly int AsyncIndex;
	/// <summary>
	/// Filled only in byte mode. It stays null in string mode or when the load failed, and
	/// ContinueDownloadingNextUpdate_PerFrame treats null as a failed download.
	/// </summary>
	public byte[] ResultBytes = null;
	public string ResultString = "";
	public DateTime Started;
	/// <summary>
	/// Cleared by StartLoad and set by the worker's finally block or by Abort. GetIsRunning returns
	/// its negation, so a fresh instance reports running even before StartLoad is called.
	/// </summary>
	private bool IsComplete = false;
	#endregion
	#region Accessing Loaded File
	#endregion
	#region the static list
	#region Querying THe List
	/// <summary>
	/// Resets the result fields, queues LoadData on a pool thread and returns at once. The return
	/// value is always true and says nothing about the outcome. An exception escaping LoadData is
	/// logged with AsyncIndex and swallowed; LoadData's finally has already marked completion, so
	/// pollers still see the load end, with empty results.
	/// </summary>
	public bool StartLoad(bool ReadString, string Filename) {
		this.ReadString = ReadString;
		this.Filename = Filename;
		ResultBytes = null;
		ResultString = "";
		Started = DateTime.Now;
		IsComplete = false;
		progress = 0f;
		ThreadPool.QueueUserWorkItem(
			delegate(object a) {
				try {
                    LoadData();
                } catch (Exception e) {
                    UnityEngine.Debug.Log("ZenmevelAsyncFile " + AsyncIndex + " thread failed with exception:\n" + e.ToString() + "\n" + e.StackTrace);
                }
			}
		);
		return true;
	}
	public bool GetIsRunning() {
		return !IsComplete;
	}
	/// <summary>
	/// Only marks the instance complete; the worker thread keeps reading and writing progress and
	/// results until its read ends. ClearUpdateInProgress drops its reference right after calling
	/// this, so a late result goes unread.
	/// </summary>
	public void Abort() {
		IsComplete = true;
	}
	private void LoadData()
    {
        progress = 0f;
        try {
            //first, do we need to download the file?
            if (Filename.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase))
            {
                // GetResponse blocks this worker until the response arrives and throws on failure,
                // which jumps to the outer finally with results still in their cleared state.
                HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(Filename);
                HttpWebResponse resp = (HttpWebResponse)wr.GetResponse();
                try
                {
                    using (Stream s = resp.GetResponseStream())
                    {
                        if (this.ReadString)
                        {
                            //reads as string
                            string tempString = null;
                            int count;

                            // Reads 8192-byte chunks and decodes each chunk on its own. That works
                            // chunk by chunk because ASCII maps one byte to one character; bytes
                            // above 127 decode as '?'.
                            byte[] buf = new byte[8192];
                            StringBuilder sb = new StringBuilder();
                            long bytesSeen = 0;
                            do
                            {
                                // fill the buffer with data
                                count = s.Read(buf, 0, buf.Length);
                                bytesSeen += count;
                                // make sure we read some data
                                if (count != 0)
                                {
                                    // translate from bytes to ASCII text
                                    tempString = System.Text.Encoding.ASCII.GetString(buf, 0, count);
                                    // continue building the string
                                    sb.Append(tempString);
                                }

                                // With ContentLength 16384, the first full chunk makes bytesSeen
                                // 8192 and progress 0.5; the final zero-byte read ends the loop.
                                progress = (float)bytesSeen / (float)resp.ContentLength;
                            } while (count > 0);
                            this.ResultString = sb.ToString();
                            this.ResultBytes = null;
                        }
                        else
                        {
                            //reads as bytes
                            using (MemoryStream outStream = new MemoryStream(resp.ContentLength > 0 ? (int)resp.ContentLength : 0))
                            {
                                int n;

                                byte[] buf = new byte[8192];
                                do
                                {
                                    n = s.Read(buf, 0, buf.Length);
                                    if (n != 0)
                                        outStream.Write(buf, 0, n);
                                    progress = (float)outStream.Length / (float)resp.ContentLength;
                                } while (n > 0);

                                this.ResultBytes = outStream.ToArray();
                                this.ResultString = "";
                            }
                        }
                    }
                }
                finally
                {
                    // Closes the response even if reading throws, alongside the using block that
                    // disposes the stream.
                    resp.Close();
                }
            }
            else
            {
                if (this.ReadString)
                {
                    // Local reads finish in one call, so progress goes straight from 0 to 1 in the
                    // finally block.
                    this.ResultString = File.ReadAllText(Filename);
                    this.ResultBytes = null;
                }
                else
                {
                    this.ResultBytes = File.ReadAllBytes(Filename);
                    this.ResultString = "";
                }
            }
        } finally {
            // Runs on every exit path, so pollers see completion even after an exception.
            progress = 1f;
            IsComplete = true;
            Abort();
        }
	}
    #endregion
    #region Update
    #region Automatic Updating
    /// <summary>
    /// Filled by ParseUpdatesIntoList with versions newer than the running one; StartUpdateProcess
    /// prefers this list over BetaUpdates.
    /// </summary>
    public static List<VersionData> OfficialUpdates = new List<VersionData>();
    public static List<VersionData> BetaUpdates = new List<VersionData>();

	/// <summary>
	/// Becomes true once the fetched update list has been handled, or after an unexpected error,
	/// which stops further checks for the rest of the run.
	/// </summary>
	private static bool hasUpdateCheckCompleted;

    /// <summary>
    /// Holds the in-flight update-list load between frames; it is null before the load starts and
    /// again after it has been handled.
    /// </summary>
    private static ZenmevelAsyncFile UpdateAsync = null;


    /// <summary>
    /// Drives all per-frame work. It prunes finished loads, advances the update check once the game
    /// has finished init, then runs the download pipeline. With a download in flight it polls that
    /// download. Otherwise, pending versions start the next download; when only downloaded versions
    /// remain, it hides the progress display and lets StartDownloadingNextUpdate write the list and
    /// launch the updater.
    /// </summary>
    public static void PerFrame()
    {
        CleanupCheck();
        if (Game.Instance.HasFinishedInit)
        {
            CheckForUpdates_PerFrame();
        }
        if (UpdateAsyncFile != null)
        {
            ContinueDownloadingNextUpdate_PerFrame();

            if ( !UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame )
                UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame = true;
        }
        else
        {
            if ( UpdatesToDownload.Count > 0 )
            {
                if ( !UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame )
                    UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame = true;
                StartDownloadingNextUpdate();
            }
            else if ( DownloadedUpdates.Count > 0 )
            {
                UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame = false;
                StartDownloadingNextUpdate();
            }
            else
                UpdateProgress.Instance.ShouldBeDrawnNextGUIFrame = false;
        }
    }

    public static int GetCurrentAsyncCount()
    {
        return FilesIndex.Count;
    }
    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries not yet visited.
    /// </summary>
    private static void CleanupCheck()
    {
        ZenmevelAsyncFile asyncFile;
        for ( int i = FilesIndex.Count - 1; i >= 0; i-- )
        {
            asyncFile = FilesIndex[i];
            if ( !asyncFile.GetIsRunning() )
            {
                FilesIndex.RemoveAt( i );
            }
        }
    }
    /// <summary>
    /// Marks each instance complete and empties FilesIndex; workers already reading are not
    /// stopped, and IsShuttingDown blocks any later instance.
    /// </summary>
    public static void ShutdownAllPermanently()
    {
        IsShuttingDown = true;
        ZenmevelAsyncFile asyncFile;
        for ( int i = FilesIndex.Count - 1; i >= 0; i-- )
        {
            asyncFile = FilesIndex[i];
            asyncFile.Abort();
            FilesIndex.RemoveAt( i );
        }
    }
    /// <summary>
    /// Returns null instead of throwing in three cases: during shutdown, before MainCameraLogic has
    /// started, or when 50 instances are live. The update code retries on a later frame by leaving
    /// its field null.
    /// </summary>
    public static ZenmevelAsyncFile GetNextFreeZenmevelAsyncFileOrNull()
    {
        if (IsShuttingDown)
            return null;
        if (!MainCameraLogic.HasStarted)
            return null; //no asyncs before we've even started the GUI

        if (!HasSetMax) {
            // Limits the pool to 50 worker threads, matching the instance cap, and 100
            // completion-port threads.
            ThreadPool.SetMaxThreads(MAX_SIMULTANEOUS_ASYNC_FILES, 100);
            HasSetMax = true;
        }
        if ( FilesIndex.Count < ZenmevelAsyncFile.MAX_SIMULTANEOUS_ASYNC_FILES )
        {
            ZenmevelAsyncFile asyncFile = new ZenmevelAsyncFile();
            FilesIndex.Add( asyncFile );
            return asyncFile;
        }
        else
            return null;
    }

    /// <summary>
    /// Works as a state machine across frames. With UpdateAsync null, a call starts the XML load;
    /// later calls wait until the load stops running, then parse the result and mark the check
    /// done. If no instance is free, UpdateAsync stays null and the start is retried next frame.
    /// </summary>
    public static void CheckForUpdates_PerFrame()
    {
        if ( hasUpdateCheckCompleted == true ) //just leave as soon as we can if we've already done our check
            return;

        if ( Game.Instance.GameSettings != null && Game.Instance.GameSettings.AutomaticallyCheckForUpdates == false )
            return;

        //Below this point we're all downloading stuff!  That should only be done with permission, setting(s) given and honored
        //So, anything put below this point must also honor those settings

        try
        {
            if ( UpdateAsync == null )
            { //Start that file check and wait
                string filename = "TLFUpdatesList";
                if ( Game.Instance.GameSettings != null )
                    filename = Game.Instance.GameSettings.UpdateCheckFilenameWithoutExtension;
                // With null settings, the URL is GameSettings.Default_UpdateCheckURLBase followed
                // by TLFUpdatesList.xml; otherwise both the base and the name come from settings.
                string url = ( Game.Instance.GameSettings != null ? Game.Instance.GameSettings.UpdateCheckURLBase : GameSettings.Default_UpdateCheckURLBase )+filename+".xml";

                UpdateAsync = GetNextFreeZenmevelAsyncFileOrNull();
                if ( UpdateAsync != null )
                {
                    UpdateAsync.StartLoad(true, url);
                    // Counts started update-list loads; LoadedUpdateWWWErrors counts parse and
                    // download-write failures.
                    LoadedUpdateWWWs++;
                }
            }
            else // if we've started the download, but it hasn't completed yet
            {
                if ( !UpdateAsync.GetIsRunning() ) //got a response!  was it an error?
                {
                    try
                    {

                        // A failed HTTP load leaves ResultString empty. ParseUpdatesIntoList then
                        // clears both lists and returns quietly, so the check still completes with
                        // nothing offered.
                        ParseUpdatesIntoList( UpdateAsync.ResultString );

                    }
                    catch ( Exception e ) { LoadedUpdateWWWErrors++;
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "CheckForUpdates_PerFrame parse error:" + e.ToString()  + "\n\ndata was:\n" + UpdateAsync.ResultString, Verbosity.Displayed );
                    }
                    //don't check again
                    UpdateAsync = null;
                    hasUpdateCheckCompleted = true;
                }
            }
        }
        catch ( Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "CheckForUpdates_PerFrame:" + e.ToString(), Verbosity.Displayed );
            hasUpdateCheckCompleted = true; //don't check again
        }
    }



    static bool hasExternalBeenRun = false;
    public static bool UpdaterNoShell = false;
    public static string UpdateCacheFolder = "";
    public static string UpdaterFile = "";
    public static string UpdaterArguments = "";
    public static bool HasCanceledUpdate = false;
    public static List<VersionData> UpdatesToDownload = new List<VersionData>();
    public static List<VersionData> DownloadedUpdates = new List<VersionData>();
    public static ZenmevelAsyncFile UpdateAsyncFile = null;
    public static int LoadedUpdateWWWs = 0;
    public static int LoadedUpdateWWWErrors = 0;


    /// <summary>
    /// Rebuilds both lists from &lt;update&gt; elements whose text is version|location, where a
    /// leading B marks a beta, and keeps only versions above the running one. Elements are read in
    /// document order, so the beta filter compares against the newest official version seen so far.
    /// With current version 100, entries 110, B105, B120 keep 110 and B120 and drop B105, while
    /// B105 listed before 110 would be kept.
    /// </summary>
    private static void ParseUpdatesIntoList( string Data )
    {
        OfficialUpdates.Clear();
        BetaUpdates.Clear();
        XmlDocument xml = null;
        XmlElement xmlRoot = null;
        try {
            using ( StringReader strReader = new StringReader( Data ) )
            {
                xml = new XmlDocument();
                // With a null XmlResolver, no external resources are fetched while loading the
                // downloaded text.
                xml.XmlResolver = null;
                xml.Load( strReader );
                xmlRoot = xml.DocumentElement;
            }
        }
        catch { return; }

        // Any load failure, including empty input, returns here with both lists already cleared.
        if ( xmlRoot == null )
            return;

        int versionAsInt = Configuration.GetIntForGameVersion(Game._GameVersion);

        int newestOfficial = versionAsInt;
        int newestBeta = versionAsInt;
        bool isBeta = false;


        foreach ( XmlNode node in xmlRoot.GetElementsByTagName( "update" ) )
        {
            try {
                // An element with no | or a non-numeric version throws, and the empty catch skips
                // it without affecting the other elements.
                string[] components = node.InnerText.Split('|');
                isBeta = components[0].StartsWith("B");
                // Replace removes every B, not just the leading one, before the integer parse.
                int version = Convert.ToInt32( components[0].Replace("B","") );
                if ( version > versionAsInt )
                {
                    if ( isBeta )
                    {
                        if ( version < newestOfficial ) //a beta that is newer than what we have, but older than the newest official release
                        {
                            continue;
                        }
                        //otherwise, we're good
                        if ( version > newestBeta ) newestBeta = version;
                        BetaUpdates.Add( VersionData.Create( version, components[ 1 ] ) );
                    }
                    else
                    {
                        if ( version > newestOfficial ) newestOfficial = version;
                        OfficialUpdates.Add( VersionData.Create( version, components[ 1 ] ) );
                    }
                }
            }
            catch {
            }
        }

    }


    /// <summary>
    /// Points UpdaterFile at an updater under the base directory's UDA folder. On Windows it is an
    /// exe. On Linux it is a 64- or 32-bit binary, chosen by whether the command line contains
    /// .x86_64. On any other platform it is the open command with -a and -n arguments, and
    /// UpdaterNoShell is set. Afterwards the cache folder under the local application data folder
    /// is created if missing.
    /// </summary>
    public static void SetUpdaterVariables()
    {
        string curFolder = "";
        if (Configuration.GetApplicationPlatform() == RuntimePlatform.WindowsPlayer || Configuration.GetApplicationPlatform() == RuntimePlatform.WindowsEditor)
        {
            curFolder = Configuration.CurrentBaseDirectory;
            UpdaterFile = curFolder + "UDA/ZenmevelUpdater.exe";
            UpdaterArguments = "";
            UpdaterNoShell = false;
        }
        else if (Configuration.GetApplicationPlatform() == RuntimePlatform.LinuxPlayer)
        {
            curFolder = Configuration.CurrentBaseDirectory;
            if (Environment.CommandLine.Contains(".x86_64"))
            {
                UpdaterFile = curFolder + "UDA/ZenmevelUpdater_Linux.x86_64";
            }
            else
                UpdaterFile = curFolder + "UDA/ZenmevelUpdater_Linux.x86";
            UpdaterArguments = "";
            UpdaterNoShell = false;
        }
        else
        {
            curFolder = Configuration.CurrentBaseDirectory;
            UpdaterFile = "open";
            UpdaterArguments = "-a '" + curFolder + "UDA/ZenmevelUpdater.app' -n";
            UpdaterNoShell = true;
        }

        if ( UpdaterFile == "" )
        {
            Game.Instance.ShowInternalPopup( Language.Current.GetValue( "Err_GeneralH" ), Language.Current.GetValue( "Err_NoUpdater" ) );
        }
        else
        {
            //Cache folder is basically used for the intermediary stuff
            UpdateCacheFolder = Configuration.GetLocalApplicationDataFolder() + "updates/";
            if ( !Directory.Exists( UpdateCacheFolder ) )
                Directory.CreateDirectory( UpdateCacheFolder );
        }
    }

    /// <summary>
    /// Call after the update check has filled the lists. It re-derives the updater paths, clears
    /// the cancel flag and queues, in ascending order, every official version or, if there are
    /// none, every beta. It then deletes every file in the cache folder so no zip or list remains
    /// from an earlier run, and PerFrame starts downloading on the following frames.
    /// </summary>
    public static void StartUpdateProcess()
    {
        SetUpdaterVariables(); //make sure that all these are set, just in case
        
        HasCanceledUpdate = false;

        UpdatesToDownload.Clear();

        if ( OfficialUpdates.Count > 0 )
        {
            OfficialUpdates.Sort( delegate ( VersionData v1, VersionData v2 ) {
                return v1.VersionNumber.CompareTo( v2.VersionNumber );
            } );
            foreach ( VersionData data in OfficialUpdates )
                UpdatesToDownload.Add( data );
        }
        else if ( BetaUpdates.Count > 0 )
        {
            BetaUpdates.Sort( delegate ( VersionData v1, VersionData v2 ) {
                return v1.VersionNumber.CompareTo( v2.VersionNumber );
            } );
            foreach ( VersionData data in BetaUpdates )
                UpdatesToDownload.Add( data );
        }



        // The folder exists here because SetUpdaterVariables, called first, creates it.
        string[] oldFiles = Directory.GetFiles( UpdateCacheFolder );
        foreach ( string f in oldFiles )
        {
            File.Delete( f );
        }
    }

    /// <summary>
    /// Does nothing until the updater paths are set, or while the update is canceled. With versions
    /// pending, it hands off to the per-frame downloader. Once all versions are downloaded and no
    /// load is in flight, it writes their numbers ascending and space-separated to updatelist.txt
    /// (for example 105 110), clears the list and launches the updater.
    /// </summary>
    private static void StartDownloadingNextUpdate()
    {
        if ( UpdaterFile == "" || UpdateCacheFolder == "" || HasCanceledUpdate )
            return;

        if ( UpdatesToDownload.Count > 0 )
        {//keep going until we're out
            ContinueDownloadingNextUpdate_PerFrame();

        }
        else if ( DownloadedUpdates.Count > 0 && UpdateAsyncFile == null )
        {
            //write the updatelist.txt file
            DownloadedUpdates.Sort( delegate ( VersionData v1, VersionData v2 ) {
                return v1.VersionNumber.CompareTo( v2.VersionNumber );
            } );
            bool first = true;
            // Passing false overwrites any existing updatelist.txt instead of appending.
            using ( StreamWriter stream = new StreamWriter( UpdateCacheFolder + "updatelist.txt", false ) )
            {
                foreach ( VersionData v in DownloadedUpdates )
                {
                    if ( first )
                        first = false;
                    else
                        stream.Write( " " );
                    stream.Write( v.VersionNumber.ToString() );
                }
                stream.Close();
            }
            DownloadedUpdates.Clear();

            RunExternalUpdater( false );
        }
    }

    /// <summary>
    /// Unless ForceRun is true, this runs at most once per process. hasExternalBeenRun is set
    /// before the launch attempt, so a failed launch is not retried without forcing. The no-shell
    /// branch starts the open command with its arguments; the other branch launches UpdaterFile
    /// through the shell, with its folder as the working directory. ForceClose is reached only if
    /// Process.Start returns without throwing.
    /// </summary>
    public static void RunExternalUpdater( bool ForceRun )
    {
        if ( ForceRun == false )
        {
            if ( hasExternalBeenRun == true )
                return; //don't do it more than once!
        }
        hasExternalBeenRun = true;


        if ( UpdaterNoShell )
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo( UpdaterFile, UpdaterArguments );
                psi.UseShellExecute = false;
                Process.Start( psi );
                Game.Instance.ForceClose();
            }
            catch
            {
                // On failure, shows a popup naming the command and its arguments, and the game
                // keeps running.
                Game.Instance.ShowInternalPopup( Language.Current.GetValue( "Err_GeneralH" ), Language.Current.GetValue( "UpdatePackageFailed1" ) + UpdaterFile + UpdaterArguments + "\n\n" + Language.Current.GetValue( "UpdatePackageFailed2" ) );
            }
        }
        else
        {
            try
            {
                Process ps = new Process();
                ps.StartInfo.UseShellExecute = true;
                ps.StartInfo.WorkingDirectory = Path.GetDirectoryName(UpdaterFile);
                ps.StartInfo.FileName = UpdaterFile;
                ps.Start();
                Game.Instance.ForceClose();
            }
            catch ( Exception e )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( e.ToString(), Verbosity.Displayed );
            }
        }
    }

    /// <summary>
    /// Works on the head of UpdatesToDownload, one download at a time. With nothing in flight, it
    /// starts a byte load of the head's location. When that load stops, it writes the bytes to
    /// version.zip in the cache folder and moves the version to DownloadedUpdates. A null result
    /// empties the queue, so DownloadedUpdates keeps only the earlier successes.
    /// </summary>
    public static void ContinueDownloadingNextUpdate_PerFrame()
    {
        if ( UpdatesToDownload.Count <= 0 )
            return;
        VersionData v = UpdatesToDownload[0];

        if ( UpdateAsyncFile == null )
        { //start a new wwww
            UpdateAsyncFile = GetNextFreeZenmevelAsyncFileOrNull();
            if ( UpdateAsyncFile != null )
                UpdateAsyncFile.StartLoad(false, v.DownloadLocation);

        }
        else
        { //check the status, and maybe write the file to disk
            if ( !UpdateAsyncFile.GetIsRunning() )
            {
                try
                { //the result is present
                    bool shouldContinue = false;
                    if ( UpdateAsyncFile.ResultBytes == null )
                        UpdatesToDownload.Clear(); //don't try to download all the others, something is wrong!  Stop funny business!
                    else
                        shouldContinue = true;

                    if ( shouldContinue )
                    {//write it to disk
                        // If the update was canceled while this load ran, the bytes are dropped
                        // and the version stays at the head of the queue.
                        if ( !HasCanceledUpdate )
                        {
                            using ( FileStream stream = new FileStream( UpdateCacheFolder + v.VersionNumber + ".zip", FileMode.Create ) )
                            {
                                stream.Write( UpdateAsyncFile.ResultBytes, 0, UpdateAsyncFile.ResultBytes.Length );
                                stream.Close();
                            }
                            DownloadedUpdates.Add( v );
                            UpdatesToDownload.RemoveAt( 0 );
                        }
                    }
                }
                catch ( Exception e ) { LoadedUpdateWWWErrors++;
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "ContinueDownloadingNextUpdate_PerFrame error:" + e.ToString(), Verbosity.Displayed );
                }
                // Cleared after every finished load, success or failure. After a write error, the
                // version is still at the head, so the next call downloads it again.
                UpdateAsyncFile = null;
            }
        }
    }

    /// <summary>
    /// Cancels the update: empties both queues, sets HasCanceledUpdate so
    /// StartDownloadingNextUpdate stops, and abandons any in-flight load, whose result nothing will
    /// read. StartUpdateProcess clears the flag again.
    /// </summary>
    public static void ClearUpdateInProgress()
    {
        UpdatesToDownload.Clear();
        DownloadedUpdates.Clear();
        HasCanceledUpdate = true;
        if ( UpdateAsyncFile != null )
        {
            UpdateAsyncFile.Abort();
            UpdateAsyncFile = null;
        }
    }
    #endregion
    #endregion
    #endregion
}

/// <summary>
/// Pairs a numeric version with the location it is downloaded from; Create assigns both fields of
/// an uninitialized local, which C# allows once every field is set.
/// </summary>
public struct VersionData
{
    public int VersionNumber;
    public string DownloadLocation;

    public static VersionData Create( int VersionNumber, string DownloadLocation )
    {
        VersionData toReturn;
        toReturn.VersionNumber = VersionNumber;
        toReturn.DownloadLocation = DownloadLocation;
        return toReturn;
    }
}



/// <summary>
/// Adapts a Comparison delegate to IComparer so it can go to APIs that take one; SetComparison
/// swaps the delegate for later compares. Compare is implemented explicitly, so it is reachable
/// only through the IComparer&lt;T&gt; interface.
/// </summary>
public class ZenmevelComparer<T> : IComparer<T> {
    private Comparison<T> Comparison = null;
    public ZenmevelComparer(Comparison<T> Comparison) {
        this.Comparison = Comparison;
	}
	public void SetComparison(Comparison<T> Comparison) {
        this.Comparison = Comparison;
	}
	int IComparer<T>.Compare(T a, T b) {
        return Comparison(a, b);
	}
}

/// <summary>
/// Exposes only reading members over a private list: Contains, Count, a get-only indexer that
/// throws outside 0 to Count-1, and enumeration.
/// </summary>
public class Debugging_ZenmevelReadonlyList<T> : IEnumerable<T> {
	private readonly List<T> list = new List<T>();
	public bool Contains( T Item )
	{
		return this.list.Contains(Item);
	}
	public int Count
	{
		get
		{
			return this.list.Count;
		}
	}        
	public T this[Int32 index] {
        get {
            return this.list[index];
        }
    }
	public IEnumerator<T> GetEnumerator() {

		return this.list.GetEnumerator();
	}
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
		return this.list.GetEnumerator();
	}
}

/// <summary>
/// Fixed-length read-only view. The constructor fills the list with Size default values (Size 3 for
/// int gives 0, 0, 0), and Length reports that count. A negative Size throws in the List
/// constructor.
/// </summary>
public class Debugging_ZenmevelReadonlyArray<T> : IEnumerable<T> {
	private readonly List<T> list;
	public Debugging_ZenmevelReadonlyArray( Int32 Size ) {
		this.list = new List<T>( Size );
		for( int i = 0; i < Size; i++ )
			this.list.Add( default(T) );
	}

	public bool Contains( T Item )
	{
		return this.list.Contains(Item);
	}
	public Int32 Length
	{
		get
		{
			return this.list.Count;
		}
	}
	public T this[Int32 index] {
        get {
            return this.list[index];
        }
    }
	public IEnumerator<T> GetEnumerator() {

		return this.list.GetEnumerator();
	}
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
		return this.list.GetEnumerator();
	}
}
