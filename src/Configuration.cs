using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Shared settings, random sources, file helpers and text formatting used all over the game.
/// Paths end in "/" so callers can append file names directly.
/// </summary>
public static class Configuration
{
    #region Folders
    /// <summary>
    /// The folder the game reads its data from (language files, images, saves). It is set at
    /// start-up by whoever starts the game; nothing here assumes a fixed location.
    /// </summary>
    public static string CurrentDirectory = "";
    /// <summary>
    /// The install folder that holds the data folder; set alongside CurrentDirectory.
    /// </summary>
    public static string CurrentBaseDirectory = "";

    /// <summary>
    /// Settings, profiles, logs, screenshots and the shipped name lists all live in the data
    /// folder, next to the saves (which callers put under CurrentDirectory + "Save/").
    /// </summary>
    public static string GetLocalApplicationDataFolder()
    {
        return CurrentDirectory;
    }

    public static RuntimePlatform GetApplicationPlatform()
    {
        return Application.platform;
    }
    #endregion

    #region Random
    /// <summary>
    /// For anything that affects the game state.
    /// </summary>
    public static MersenneTwister PermanentRandom = new MersenneTwister( Environment.TickCount );
    /// <summary>
    /// For cosmetic choices only (backgrounds, sounds, visual jitter), so drawing them never
    /// shifts the sequence that PermanentRandom gives the game logic.
    /// </summary>
    public static MersenneTwister FrivolousRandom = new MersenneTwister( Environment.TickCount ^ 0x5bd1e995 );

    /// <summary>
    /// Shuffles the list in place (Fisher-Yates), drawing from the given generator.
    /// </summary>
    public static void Randomize<T>( IList<T> List, MersenneTwister Random )
    {
        for ( int i = List.Count - 1; i > 0; i-- )
        {
            int j = Random.Next( 0, i + 1 );
            T temp = List[i];
            List[i] = List[j];
            List[j] = temp;
        }
    }
    #endregion

    #region Game constants
    /// <summary>
    /// Solar time: 20 seconds of map time make one solar month, and 20 months make one year.
    /// </summary>
    public const float SECONDS_PER_SOLAR_MONTH = 20f;
    public const int SOLAR_MONTHS_PER_YEAR = 20;

    /// <summary>
    /// The middle of the combat space; kept away from (0,0), which the code treats as an empty
    /// point.
    /// </summary>
    public static readonly ZenmevelPoint CombatCenter = ZenmevelPoint.Create( 32768, 32768 );

    /// <summary>
    /// Base hull strength for each ShipScale, indexed by (int)ShipScale.
    /// </summary>
    public static readonly float[] SpaceCombatBaseHullStrengths = new float[] { 4000f, 8000f, 12000f, 16000f, 16000f, 24000f };

    public const int CONTRACT_CREDIT_REWARD_FOR_DESTROYING_PIRATE_BASE = 10000;

    /// <summary>
    /// Combat speeds the player can step through, lowest first; 1 is normal speed.
    /// </summary>
    public static readonly float[] COMBAT_SPEED_INCREMENTS = new float[] { 0.2f, 0.4f, 0.6f, 0.8f, 1f, 1.2f, 1.5f, 2f };

    /// <summary>
    /// Volume slider steps, 0 to 100 percent.
    /// </summary>
    public static readonly int[] ValidVolumes = new int[] { 0, 5, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60, 65, 70, 75, 80, 85, 90, 95, 100 };
    #endregion

    #region Sounds and particles
    //sound names are looked up under Resources/InstantSounds; one is picked at random from each set
    public static readonly string[] EventSounds_GeneralNewEvent = new string[] { "ComputerSound", "ComputerSound2" };
    public static readonly string[] EventSounds_ExplosiveEvent = new string[] { "DistantExplosion" };
    public static readonly string[] ActionTypeSounds_AttackDeclared = new string[] { "Ominous" };
    public static readonly string[] ActionTypeSounds_ReallyBadThing = new string[] { "ScaryEnemy" };
    public static readonly string[] ActionTypeSounds_LostPlanet = new string[] { "Ominous" };
    public static readonly string[] ActionTypeSounds_RaceLostLastPlanet = new string[] { "DistantExplosion" };
    public static readonly string[] ActionTypeSounds_RaceBecomesSpacefaring = new string[] { "CivilizationLevelUp" };
    public static readonly string[] ActionTypeSounds_FederationHappiness = new string[] { "WinMission" };
    public static readonly string[] ActionTypeSounds_BadAlliance = new string[] { "Ominous" };
    public static readonly string[] InterfaceSounds_ChatterOpen = new string[] { "ComputerSound" };
    public static readonly string[] InterfaceSounds_ConfirmFlagshipCustomization = new string[] { "ComputerSound2" };
    public static readonly string[] CombatSounds_OurFlagshipTakesAnyDamage = new string[] { "SparksHit" };
    public static readonly string[] CombatSounds_OurFlagshipTakesHullSpecificDamage = new string[] { "TakeHit1", "TakeHit2", "TakeHit3", "TakeHit4" };
    public static readonly string[] PlayerBoostShieldsSounds = new string[] { "Electric1", "Electric2", "Electric3", "Electric4" };
    /// <summary>
    /// Null means enemies use the player's set.
    /// </summary>
    public static readonly string[] EnemyBoostShieldsSounds = null;

    public static readonly string[] MetaMapArmadaDeath_Sounds = new string[] { "Explosion", "Explosion2" };
    public static readonly string[] MetaMapArmadaAttackArmada_Sounds = new string[] { "LowShot1", "LowShot2" };
    public static readonly string[] MetaMapPlanetBombed_Sounds = new string[] { "Artillery" };
    public static readonly string[] MetaMapPlanetGroundAssault_Sounds = new string[] { "Gunshot", "Gunshot2" };
    public static readonly string[] MetaMapOutpostDestroyed_Sounds = new string[] { "Explosion2", "DistantExplosion" };

    public static readonly ParticlePattern[] MetaMapArmadaDeath_Particles = new ParticlePattern[] { ParticlePattern.ArmadaDeath1 };
    public static readonly ParticlePattern[] MetaMapArmadaAttackArmada_Particles = new ParticlePattern[] { ParticlePattern.ArmadaAttackArmada1 };
    public static readonly ParticlePattern[] MetaMapPlanetBombed_Particles = new ParticlePattern[] { ParticlePattern.PlanetBombed1 };
    public static readonly ParticlePattern[] MetaMapPlanetGroundAssault_Particles = new ParticlePattern[] { ParticlePattern.PlanetGroundAssault1 };
    public static readonly ParticlePattern[] MetaMapOutpostDestroyed_Particles = new ParticlePattern[] { ParticlePattern.OutpostDestroyed1 };
    #endregion

    #region Logging
    /// <summary>
    /// The LoggingType flags currently switched on; None by default.
    /// </summary>
    public static LoggingType EnabledLogging = LoggingType.None;

    public static bool GetShouldLog( LoggingType Type )
    {
        return ( EnabledLogging & Type ) != 0;
    }

    /// <summary>
    /// Shared scratch buffer for one-off logging computations; callers clear it before and after.
    /// </summary>
    public static readonly ZenmevelCharacterBuffer loggingBuffer = new ZenmevelCharacterBuffer();

    /// <summary>
    /// Appends a timestamped entry to the named file in the local application data folder (a full
    /// path is used as it is). Logging never throws back into the caller.
    /// </summary>
    public static void WriteToErrorFile( string ErrorFilename, string ErrorTitle, string ErrorDetails )
    {
        StringBuilder builder = new StringBuilder();
        builder.Append( "[" ).Append( DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" ) ).Append( "] " ).Append( ErrorTitle ).Append( "\r\n" );
        if ( ErrorDetails != null && ErrorDetails.Length > 0 )
            builder.Append( ErrorDetails ).Append( "\r\n" );
        builder.Append( "\r\n" );
        AppendToLogFile( ErrorFilename, builder.ToString(), -1 );
    }

    /// <summary>
    /// Same as WriteToErrorFile, but as one line with no timestamp, for long lists of small entries.
    /// </summary>
    public static void WriteToErrorFileSingleLine( string ErrorFilename, string ErrorTitle, string ErrorDetails )
    {
        AppendToLogFile( ErrorFilename, ErrorTitle + ": " + ErrorDetails + "\r\n", -1 );
    }

    /// <summary>
    /// Appends Text as a line to the named file in the local application data folder. When the
    /// file has grown past MaxFileSizeInBytes it is started afresh; -1 means no limit.
    /// </summary>
    public static void WriteToInfoFile( string InfoFilename, string Text, bool IncludeTimestamp, int MaxFileSizeInBytes )
    {
        string line = IncludeTimestamp ? "[" + DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" ) + "] " + Text : Text;
        AppendToLogFile( InfoFilename, line + "\r\n", MaxFileSizeInBytes );
    }

    private static void AppendToLogFile( string Filename, string Text, int MaxFileSizeInBytes )
    {
        try
        {
            string path = Path.Combine( GetLocalApplicationDataFolder(), Filename );
            AppendTextToFile( path, Text, MaxFileSizeInBytes );
        }
        catch
        {
        }
    }

    /// <summary>
    /// Appends the text to the file at the full path given, creating it if needed. Callers that
    /// want a fresh file delete the old one first. A MaxFileSizeInBytes above 0 starts the file
    /// afresh once it is already that large.
    /// </summary>
    public static void AppendTextToFile( string FilePath, string Text, int MaxFileSizeInBytes = -1 )
    {
        if ( MaxFileSizeInBytes > 0 && File.Exists( FilePath ) && new FileInfo( FilePath ).Length >= MaxFileSizeInBytes )
            File.Delete( FilePath );
        File.AppendAllText( FilePath, Text );
    }
    #endregion

    #region Text storage helpers
    public static string WriteBool( bool Value )
    {
        return Value ? "1" : "0";
    }

    /// <summary>
    /// Reads what WriteBool writes, and also "True"/"False" in any case.
    /// </summary>
    public static bool ReadBool( string Value )
    {
        if ( Value == null )
            return false;
        Value = Value.Trim();
        return Value == "1" || string.Equals( Value, "true", StringComparison.OrdinalIgnoreCase );
    }

    public static bool ArrayContains<T>( T[] Array, T Item )
    {
        if ( Array == null )
            return false;
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        for ( int i = 0; i < Array.Length; i++ )
            if ( comparer.Equals( Array[i], Item ) )
                return true;
        return false;
    }

    /// <summary>
    /// True when the name is not blank and has no character that a file name may not contain.
    /// </summary>
    public static bool ValidateFilename( string Filename )
    {
        if ( Filename == null || Filename.Trim().Length == 0 )
            return false;
        return Filename.IndexOfAny( GetInvalidFilenameChars() ) < 0;
    }

    /// <summary>
    /// Replaces each character a file name may not contain with '_'.
    /// </summary>
    public static string MakeValidFilename( string Filename )
    {
        if ( Filename == null )
            return "";
        char[] invalid = GetInvalidFilenameChars();
        StringBuilder builder = new StringBuilder( Filename.Length );
        for ( int i = 0; i < Filename.Length; i++ )
            builder.Append( Array.IndexOf( invalid, Filename[i] ) >= 0 ? '_' : Filename[i] );
        return builder.ToString();
    }

    private static char[] invalidFilenameChars = null;
    /// <summary>
    /// The characters that are invalid on any of the platforms the game runs on, so a name that
    /// is valid here is valid everywhere.
    /// </summary>
    private static char[] GetInvalidFilenameChars()
    {
        if ( invalidFilenameChars == null )
        {
            List<char> chars = new List<char>( Path.GetInvalidFileNameChars() );
            foreach ( char c in "<>:\"/\\|?*" )
                if ( !chars.Contains( c ) )
                    chars.Add( c );
            for ( char c = (char)0; c < (char)32; c++ )
                if ( !chars.Contains( c ) )
                    chars.Add( c );
            invalidFilenameChars = chars.ToArray();
        }
        return invalidFilenameChars;
    }
    #endregion

    #region Versions
    public static GameVersion GetCurrentGameVersion()
    {
        return GameVersion.Next - 1;
    }

    public static WorldSerializationVersion GetCurrentWorldVersion()
    {
        return (WorldSerializationVersion)GetHighestValueBelowNext( typeof( WorldSerializationVersion ) );
    }

    public static PlayerProfileSerializationVersion GetCurrentProfileVersion()
    {
        return PlayerProfileSerializationVersion.Next - 1;
    }

    /// <summary>
    /// The highest value of a version enum, not counting a trailing "Next" marker.
    /// </summary>
    private static int GetHighestValueBelowNext( Type EnumType )
    {
        int highest = 0;
        foreach ( object value in Enum.GetValues( EnumType ) )
        {
            if ( Enum.GetName( EnumType, value ) == "Next" )
                continue;
            int asInt = Convert.ToInt32( value );
            if ( asInt > highest )
                highest = asInt;
        }
        return highest;
    }

    /// <summary>
    /// The digits of the version name: _0811 gives 811, _2022 gives 2022. None gives 0.
    /// </summary>
    public static int GetIntForGameVersion( GameVersion Version )
    {
        int result;
        if ( int.TryParse( Version.ToString().TrimStart( '_' ), out result ) )
            return result;
        return 0;
    }

    /// <summary>
    /// The first digit is the major version: _0811 gives "0.811", _2022 gives "2.022".
    /// </summary>
    public static string GetStringForGameVersion( GameVersion Version )
    {
        string name = Version.ToString();
        if ( name.Length == 5 && name[0] == '_' )
            return name.Substring( 1, 1 ) + "." + name.Substring( 2 );
        return name;
    }
    #endregion

    #region Solar time
    public static float GetSecondsForSolarMonths( double SolarMonths )
    {
        return (float)( SolarMonths * SECONDS_PER_SOLAR_MONTH );
    }

    public static float GetYearsForSolarMonths( double SolarMonths )
    {
        return (float)( SolarMonths / SOLAR_MONTHS_PER_YEAR );
    }

    /// <summary>
    /// 0 at the start of a year, approaching 1 at its end.
    /// </summary>
    public static float GetPercentThroughTheYear( double SolarMonths )
    {
        double intoYear = SolarMonths % SOLAR_MONTHS_PER_YEAR;
        if ( intoYear < 0 )
            intoYear += SOLAR_MONTHS_PER_YEAR;
        return (float)( intoYear / SOLAR_MONTHS_PER_YEAR );
    }

    /// <summary>
    /// The year has five named months of four parts each; the HUD picks its calendar art by the
    /// month name in this text.
    /// </summary>
    private static readonly string[] SolarMonthNames = new string[] { "Helia", "Proto", "Pyran", "Thermo", "Ultra" };
    private const int PARTS_PER_SOLAR_MONTH_NAME = 4;

    public static string GetStringForSolarMonths( double SolarMonths )
    {
        return GetStringForSolarMonths( SolarMonths, false );
    }
    /// <summary>
    /// For example month 245 gives "Proto 2, Year 12", or "Proto 2, Y12" when Abbreviated.
    /// </summary>
    public static string GetStringForSolarMonths( double SolarMonths, bool Abbreviated )
    {
        if ( SolarMonths < 0 )
            SolarMonths = 0;
        int wholeMonths = (int)Math.Floor( SolarMonths );
        int year = wholeMonths / SOLAR_MONTHS_PER_YEAR;
        int monthOfYear = wholeMonths % SOLAR_MONTHS_PER_YEAR;
        string name = SolarMonthNames[monthOfYear / PARTS_PER_SOLAR_MONTH_NAME];
        int part = monthOfYear % PARTS_PER_SOLAR_MONTH_NAME + 1;
        if ( Abbreviated )
            return name + " " + part + ", Y" + year;
        return name + " " + part + ", Year " + year;
    }
    #endregion

    #region Time formatting
    /// <summary>
    /// "H:MM:SS", or "M:SS" under an hour: 3725 gives "1:02:05", 65 gives "1:05".
    /// </summary>
    public static string ToHoursAndMinutesString( int Seconds )
    {
        bool negative = Seconds < 0;
        if ( negative )
            Seconds = -Seconds;
        int hours = Seconds / 3600;
        int minutes = ( Seconds / 60 ) % 60;
        int seconds = Seconds % 60;
        string result;
        if ( hours > 0 )
            result = hours + ":" + minutes.ToString( "00" ) + ":" + seconds.ToString( "00" );
        else
            result = minutes + ":" + seconds.ToString( "00" );
        return negative ? "-" + result : result;
    }

    /// <summary>
    /// Compact text for short spans: "45s", "3m 5s", "2h 10m".
    /// </summary>
    public static string ToVerySmallTimespanString( int Seconds )
    {
        if ( Seconds < 0 )
            Seconds = 0;
        if ( Seconds < 60 )
            return Seconds + "s";
        if ( Seconds < 3600 )
            return ( Seconds / 60 ) + "m " + ( Seconds % 60 ) + "s";
        return ( Seconds / 3600 ) + "h " + ( ( Seconds / 60 ) % 60 ) + "m";
    }

    public static string ToTimeWithSecondsString( DateTime Time )
    {
        return Time.ToString( "HH:mm:ss" );
    }

    /// <summary>
    /// Safe for file names: "2024-05-01_13-45-09".
    /// </summary>
    public static string GetFormattedDateTimeStamp( DateTime Time )
    {
        return Time.ToString( "yyyy-MM-dd_HH-mm-ss" );
    }
    #endregion

    #region Number formatting
    /// <summary>
    /// Counts shortened with "m" and "b": 2500000 gives "2.5m" (or "3m" without decimals). Below a
    /// million the full number is shown. With Abbreviate false the full number is always shown.
    /// </summary>
    public static string GetNumberFormattedMillionsBillions( double Number, bool ShowDecimal, bool Abbreviate = true )
    {
        if ( !Abbreviate )
            return Number.ToString( "#,##0" );
        string format = ShowDecimal ? "#,##0.#" : "#,##0";
        double abs = Math.Abs( Number );
        if ( abs >= 1000000000d )
            return ( Number / 1000000000d ).ToString( format ) + "b";
        if ( abs >= 1000000d )
            return ( Number / 1000000d ).ToString( format ) + "m";
        return Number.ToString( "#,##0" );
    }

    /// <summary>
    /// As GetNumberFormattedMillionsBillions one step up: "b" and "t", full number below a billion.
    /// </summary>
    public static string GetNumberFormattedBillionsTrillions( double Number, bool ShowDecimal )
    {
        string format = ShowDecimal ? "#,##0.#" : "#,##0";
        double abs = Math.Abs( Number );
        if ( abs >= 1000000000000d )
            return ( Number / 1000000000000d ).ToString( format ) + "t";
        if ( abs >= 1000000000d )
            return ( Number / 1000000000d ).ToString( format ) + "b";
        return Number.ToString( "#,##0" );
    }

    /// <summary>
    /// A ToString format with up to DecimalPlaces decimals; values below 1 get enough extra
    /// places to show their first significant digit (0.004 with 0 places shows as "0.004").
    /// </summary>
    public static string GetStringFormatForMagnitude( double Value, int DecimalPlaces )
    {
        int places = DecimalPlaces < 0 ? 0 : DecimalPlaces;
        double abs = Math.Abs( Value );
        if ( abs > 0 && abs < 1 )
        {
            int needed = (int)Math.Ceiling( -Math.Log10( abs ) );
            if ( needed > places )
                places = needed;
        }
        if ( places == 0 )
            return "#,##0";
        return "#,##0." + new string( '#', places );
    }

    private static readonly int[] romanValues = new int[] { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
    private static readonly string[] romanNumerals = new string[] { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
    /// <summary>
    /// 4 gives "IV", 14 gives "XIV". Numbers below 1 have no numeral and come back as digits.
    /// </summary>
    public static string GetRomanNumeralStringForInteger( int Number )
    {
        if ( Number < 1 )
            return Number.ToString();
        StringBuilder builder = new StringBuilder();
        for ( int i = 0; i < romanValues.Length; i++ )
        {
            while ( Number >= romanValues[i] )
            {
                builder.Append( romanNumerals[i] );
                Number -= romanValues[i];
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// "st", "nd", "rd" or "th": 1st, 2nd, 3rd, 4th, 11th, 12th, 13th, 21st, 112th.
    /// </summary>
    public static string GetOrdinalSuffixForNumber( int Number )
    {
        int lastTwo = Math.Abs( Number ) % 100;
        if ( lastTwo >= 11 && lastTwo <= 13 )
            return "th";
        switch ( lastTwo % 10 )
        {
            case 1: return "st";
            case 2: return "nd";
            case 3: return "rd";
            default: return "th";
        }
    }

    /// <summary>
    /// A designation such as "KT-482"; callers draw again until the name is unused.
    /// </summary>
    public static string GetNewOutpostName()
    {
        char first = (char)( 'A' + PermanentRandom.Next( 0, 26 ) );
        char second = (char)( 'A' + PermanentRandom.Next( 0, 26 ) );
        return first.ToString() + second + "-" + PermanentRandom.Next( 100, 1000 );
    }
    #endregion
}
