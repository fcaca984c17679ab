/*
 * Keeps one player's lifetime statistics and saves and loads them as a ".profile" text file under
 * the local application data Save folder. SaveToDisk first moves the existing file into
 * Save/Backup with a per-day name, then writes a fresh serialization at the possibly renamed path.
 * LoadFromDisk reads the file and passes it to DeserializePlayerProfileMetadataFrom. That method
 * refuses files written by a newer or unrecognised game version and reads fields in the same order
 * SerializePlayerProfileMetadataTo writes them. PopulateLabels and PopulateValues fill two
 * parallel lists for a statistics display.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zlib;
using Ionic.Zip;

public class PlayerProfile
{

    /// <summary>
    /// The name the file is currently stored under. SaveToDisk moves the file at this name into
    /// backup and, only after a successful write, sets it to ProfileName, so a rename leaves one
    /// live file rather than two.
    /// </summary>
    private string OriginalProfileName = "";

    public string ProfileName = "";

    public long TotalGameSecondsPlayed = 0;
    public int TopScore = 0;
    public FactionStats RedStats = null;
    public FactionStats BlueStats = null;
    public FactionStats YellowStats = null;

    public List<string> UniqueFullGameIdentifiersPlayed = new List<string>();
    public List<string> UniqueFullGameIdentifiersWon = new List<string>();
    public List<string> UniqueFullGameIdentifiersLost = new List<string>();

    /// <summary>
    /// Leaves the faction stats null; callers use CreateBrandNew or deserialization, which both
    /// fill them before serialization dereferences them.
    /// </summary>
    private PlayerProfile()
    {
    }

    /// <summary>
    /// Both names start equal, so the first save finds nothing to move and writes straight to the
    /// new name.
    /// </summary>
    public static PlayerProfile CreateBrandNew( string ProfileName )
    {
        PlayerProfile Result = new PlayerProfile();
        Result.OriginalProfileName = ProfileName;
        Result.ProfileName = ProfileName;
        Result.RedStats = new FactionStats();
        Result.BlueStats = new FactionStats();
        Result.YellowStats = new FactionStats();
        return Result;
    }

    public void SaveToDisk()
    {

        // An empty name is replaced by a new GUID string, so the file name is never empty.
        if ( this.ProfileName == "" ) ProfileName = System.Guid.NewGuid().ToString();

        // ProfileName itself is overwritten with the sanitized form, so callers see the changed
        // name afterwards.
        this.ProfileName = Configuration.MakeValidFilename( this.ProfileName );

        string SaveFolder = Configuration.GetLocalApplicationDataFolder() + "Save/";
        string BackupFolder = Configuration.GetLocalApplicationDataFolder() + "Save/Backup/";

        if ( !Directory.Exists( SaveFolder ) ) Directory.CreateDirectory( SaveFolder );
        if ( !Directory.Exists( BackupFolder ) ) Directory.CreateDirectory( BackupFolder );

        string CurrentLocation = SaveFolder + this.OriginalProfileName + ".profile";
        string FinalLocation = SaveFolder + this.ProfileName + ".profile";
        // The backup name uses the original name plus the current year, month and day, so there is
        // at most one backup per profile per day, and a later save that day deletes the earlier
        // backup first.
        string BackupProfileFile = BackupFolder + this.OriginalProfileName + "_" + System.DateTime.Now.Year + "_"
            + System.DateTime.Now.Month + "_" + System.DateTime.Now.Day + ".profile";
        //any exceptions here just cause it to be skipped anyway
        try
        {
            // The current file is moved, not copied. Any failure here is swallowed and saving
            // still goes on.
            if ( File.Exists( CurrentLocation ) )
            {
                if ( File.Exists( BackupProfileFile ) ) File.Delete( BackupProfileFile );
                File.Move( CurrentLocation, BackupProfileFile );
            }
        }
        catch
        {
        }

        ZenmevelSerializationBuffer OutputBuffer = new ZenmevelSerializationBuffer();
        this.SerializePlayerProfileMetadataTo( OutputBuffer );
        try
        {
            // Appends, so any old file still at the final location is removed first; if the move
            // above failed, the old contents are replaced rather than added to.
            if ( File.Exists( FinalLocation ) ) File.Delete( FinalLocation );
            Configuration.AppendTextToFile( FinalLocation, OutputBuffer.ToString() );
            // Updated only when the write succeeds; after a failure the next save still looks for
            // the file at the old name.
            this.OriginalProfileName = this.ProfileName;
        }
        catch ( Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLog( e );
            // A write failure is logged and shown to the player as a message, not rethrown to the
            // caller.
            ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "CouldNotSaveProfile" ), ColorMath.LightRed );
        }

    }

    /// <summary>
    /// Returns null when the file is missing (which is logged), when deserialization throws, or
    /// when the file is from a later or unreadable version.
    /// </summary>
    public static PlayerProfile LoadFromDisk( string ProfileName )
    {
        PlayerProfile Result = null;
        string ProfileFile = Configuration.GetLocalApplicationDataFolder() + "/Save/" + ProfileName + ".profile";
        if ( File.Exists( ProfileFile ) )
        {
            ZenmevelDeserializationBuffer InputBuffer = ZenmevelDeserializationBuffer.Create( File.ReadAllText( ProfileFile ) );
            try
            {
                Result = DeserializePlayerProfileMetadataFrom( InputBuffer, ProfileName );
            }
            catch ( Exception e )
            {
                ZenmevelDebugging.ZenmevelDebugLog( e );
            }
        }
        else
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( string.Format( Language.Current.GetValue( "MissingProfile" ), ProfileName ), Verbosity.Displayed );
        return Result;
    }

    /// <summary>
    /// The write order here is the file format. DeserializePlayerProfileMetadataFrom reads the same
    /// fields in the same order: version text, profile version int, seconds, top score, three
    /// faction blocks and three counted lists.
    /// </summary>
    public void SerializePlayerProfileMetadataTo( ZenmevelSerializationBuffer OutputBuffer )
    {
        OutputBuffer.AddItem( Game._GameVersion.ToString() );
        OutputBuffer.AddItem( (int)Configuration.GetCurrentProfileVersion() );

        OutputBuffer.AddItem( this.TotalGameSecondsPlayed );
        OutputBuffer.AddItem( this.TopScore );

        this.RedStats.SerializeMetadataTo( OutputBuffer );
        this.BlueStats.SerializeMetadataTo( OutputBuffer );
        this.YellowStats.SerializeMetadataTo( OutputBuffer );

        // Each list is written as its count followed by that many strings, for example 2 followed
        // by two identifiers.
        OutputBuffer.AddItem( this.UniqueFullGameIdentifiersPlayed.Count );
        for ( int i = 0; i < this.UniqueFullGameIdentifiersPlayed.Count; i++ )
            OutputBuffer.AddItem( this.UniqueFullGameIdentifiersPlayed[i] );

        OutputBuffer.AddItem( this.UniqueFullGameIdentifiersWon.Count );
        for ( int i = 0; i < this.UniqueFullGameIdentifiersWon.Count; i++ )
            OutputBuffer.AddItem( this.UniqueFullGameIdentifiersWon[i] );

        OutputBuffer.AddItem( this.UniqueFullGameIdentifiersLost.Count );
        for ( int i = 0; i < this.UniqueFullGameIdentifiersLost.Count; i++ )
            OutputBuffer.AddItem( this.UniqueFullGameIdentifiersLost[i] );
    }

    public static PlayerProfile DeserializePlayerProfileMetadataFrom( ZenmevelDeserializationBuffer InputBuffer, string OriginalProfileName )
    {
        PlayerProfile Result = new PlayerProfile();
        Result.OriginalProfileName = OriginalProfileName;
        Result.ProfileName = OriginalProfileName;
        string CreationVersionAsString = InputBuffer.ReadString();

        GameVersion FetchedPlayerProfileCreationGameVersion = GameVersion.None;
        // Starts true, so a version string that fails to parse is treated as coming from a later
        // version and the load is refused.
        bool PlayerProfileCreationIsFromALaterVersion = true;
        try
        {
            FetchedPlayerProfileCreationGameVersion = (GameVersion)System.Enum.Parse( typeof( GameVersion ), CreationVersionAsString );
            // A profile is accepted only when its parsed game version is not greater than the
            // running one.
            PlayerProfileCreationIsFromALaterVersion = FetchedPlayerProfileCreationGameVersion <= Game._GameVersion ? false : true;
            CreationVersionAsString = Configuration.GetStringForGameVersion( FetchedPlayerProfileCreationGameVersion );
        }
        catch
        { 
        }
        if ( PlayerProfileCreationIsFromALaterVersion )
        {
            // The localized text is used as a format string with the file's version and the
            // running version as its two arguments.
            Popup.Instance.Show( "", String.Format( Language.Current.GetValue( "CannotLoadLaterVersionProfile" ) + "\n\n" + CreationVersionAsString, CreationVersionAsString, Game.GameVersionString ), false, OptOutType.None );
            return null;
        }
        PlayerProfileSerializationVersion ProfileVersion = (PlayerProfileSerializationVersion)InputBuffer.ReadInt32();

        Result.TotalGameSecondsPlayed = InputBuffer.ReadInt64();
        Result.TopScore = InputBuffer.ReadInt32();

        Result.RedStats = FactionStats.DeserializeMetadataFrom(InputBuffer, ProfileVersion);
        Result.BlueStats = FactionStats.DeserializeMetadataFrom(InputBuffer, ProfileVersion);
        Result.YellowStats = FactionStats.DeserializeMetadataFrom( InputBuffer, ProfileVersion );

        int Count;
        // Files older than _2_GoodbyCombatPractice hold three extra counted string lists after the
        // faction stats. They are read and thrown away to keep the buffer position right.
        if ( ProfileVersion < PlayerProfileSerializationVersion._2_GoodbyCombatPractice )
        {
            Count = InputBuffer.ReadInt32();
            for ( int i = 0; i < Count; i++ )
                InputBuffer.ReadString();

            Count = InputBuffer.ReadInt32();
            for ( int i = 0; i < Count; i++ )
                InputBuffer.ReadString();

            Count = InputBuffer.ReadInt32();
            for ( int i = 0; i < Count; i++ )
                InputBuffer.ReadString();
        }

        // The identifier lists exist only in files written by _1016 or later; for older files the
        // three lists stay empty.
        if ( FetchedPlayerProfileCreationGameVersion >= GameVersion._1016 )
        {
            Count = InputBuffer.ReadInt32();
            for ( int i = 0; i < Count; i++ )
                Result.UniqueFullGameIdentifiersPlayed.Add( InputBuffer.ReadString() );

            Count = InputBuffer.ReadInt32();
            for ( int i = 0; i < Count; i++ )
                Result.UniqueFullGameIdentifiersWon.Add( InputBuffer.ReadString() );

            Count = InputBuffer.ReadInt32();
            for ( int i = 0; i < Count; i++ )
                Result.UniqueFullGameIdentifiersLost.Add( InputBuffer.ReadString() );
        }

        return Result;
    }

    /// <summary>
    /// Labels are added in the same order PopulateValues adds values (four general entries, then
    /// deaths and kills), so callers must pass matching flags to keep both lists aligned.
    /// </summary>
    public void PopulateLabels( List<string> ListToPopulate, bool IncludeNonFactionStats, bool IncludeFactionStats )
    {
        if ( IncludeNonFactionStats )
        {
            ListToPopulate.Add( Language.Current.GetValue( "Statistic_TimePlayed" ) );
            ListToPopulate.Add( Language.Current.GetValue( "Statistic_FullGamesPlayed" ) );
            ListToPopulate.Add( Language.Current.GetValue( "Statistic_FullGamesWon" ) );
            ListToPopulate.Add( Language.Current.GetValue( "Statistic_FullGamesLost" ) );
        }
        if ( IncludeFactionStats )
        {
            ListToPopulate.Add( Language.Current.GetValue( "Statistic_TotalDeaths" ) );
            ListToPopulate.Add( Language.Current.GetValue( "Statistic_TotalKills" ) );
        }
    }

    public void PopulateValues( List<string> ListToPopulate, bool IncludeNonFactionStats, bool IncludeBlueStats, bool IncludeRedStats, bool IncludeYellowStats )
    {
        if ( IncludeNonFactionStats )
        {
            // Seconds are cast from long to int before being formatted as hours and minutes.
            ListToPopulate.Add( Configuration.ToHoursAndMinutesString((int)this.TotalGameSecondsPlayed) );
            ListToPopulate.Add( this.UniqueFullGameIdentifiersPlayed.Count.ToString() );
            ListToPopulate.Add( this.UniqueFullGameIdentifiersWon.Count.ToString() );
            ListToPopulate.Add( this.UniqueFullGameIdentifiersLost.Count.ToString() );
        }
        // Only one faction is shown, chosen as blue, then red, then yellow; passing both blue and
        // red shows blue only.
        FactionStats FactionToUse = null;
        if (IncludeBlueStats)
            FactionToUse = this.BlueStats;
        else if (IncludeRedStats)
            FactionToUse = this.RedStats;
        else if (IncludeYellowStats)
            FactionToUse = this.YellowStats;
        if (FactionToUse != null)
        {
            ListToPopulate.Add(FactionToUse.TotalDeaths.ToString());
            ListToPopulate.Add(FactionToUse.TotalKills.ToString());
        }
    }

    /// <summary>
    /// Each faction block is always four ints on disk: deaths, kills and two unused slots.
    /// </summary>
    public class FactionStats
    {
        public int TotalDeaths = 0;
        public int TotalKills = 0;

        public FactionStats()
        {
        }

        public void SerializeMetadataTo( ZenmevelSerializationBuffer OutputBuffer )
        {
            OutputBuffer.AddItem( this.TotalDeaths );
            OutputBuffer.AddItem( this.TotalKills );
            OutputBuffer.AddItem( 0 ); //placeholders for backwards compatibility
            OutputBuffer.AddItem( 0 );
        }

        /// <summary>
        /// Always reads four ints whatever the profile version, matching SerializeMetadataTo.
        /// </summary>
        public static FactionStats DeserializeMetadataFrom( ZenmevelDeserializationBuffer InputBuffer, PlayerProfileSerializationVersion DeserializingPlayerProfileVersion )
        {
            FactionStats Result = new FactionStats();
            Result.TotalDeaths = InputBuffer.ReadInt32();
            Result.TotalKills = InputBuffer.ReadInt32();
            InputBuffer.ReadInt32(); //placeholders for backwards compatibility
            InputBuffer.ReadInt32();
            return Result;
        }
    }
}
