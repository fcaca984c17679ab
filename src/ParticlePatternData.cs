/*
 * Loads particle spawning setups for each particle pattern from Particles.xml files into a static
 * table indexed by pattern. Initialize runs once: it creates the table entries, then reads the
 * base Configuration folder and after it the current texture pack's folder, if one is set. Each
 * <g> element picks a pattern, clears its entry and turns every <p> child into one
 * NonSimEffectSpawningProfile. That profile goes into the on-trigger, per-frame, on-death and
 * always-on lists as many times as the element's counts say. Bad values are shown on screen,
 * logged and replaced by defaults, while unknown element names throw.
 */
#pragma warning disable 0219, 0414 // disable private JUNK code messages
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using System.Globalization;


public class ParticlePatternData
{
    /// <summary>
    /// One entry per ParticlePattern value, indexed by the enum's int value; Initialize fills the
    /// slots from None up to index 15, and ProcessPattern skips any pattern whose slot is still
    /// null.
    /// </summary>
    public static readonly ParticlePatternData[] Lookup = new ParticlePatternData[(int)ParticlePattern.Length];
    /// <summary>
    /// Makes Initialize build the table and read the files only on its first call; the public
    /// ReadAllExternalConfigurationDataFromDisk re-reads without this guard.
    /// </summary>
    private static bool HasInitialized = false;
    /// <summary>
    /// Pattern and effect type of the particle element most recently read; ParseFloat and ParseInt
    /// put them into their error messages so a bad value can be traced to its element.
    /// </summary>
    private static ParticlePattern lastParticlePattern = ParticlePattern.None;
    private static NonSimEffectType lastNonSimEffectType = NonSimEffectType.None;

    public ParticlePattern Pattern;
    public List<NonSimEffectSpawningProfile> OnTriggerNonSimEffectSpawningProfiles = new List<NonSimEffectSpawningProfile>();
    public List<NonSimEffectSpawningProfile> PerFrameNonSimEffectSpawningProfiles = new List<NonSimEffectSpawningProfile>();
    public List<NonSimEffectSpawningProfile> OnDeathNonSimEffectSpawningProfiles = new List<NonSimEffectSpawningProfile>();
    public List<NonSimEffectSpawningProfile> AlwaysOnRepeatingNonSimEffectSpawningProfiles = new List<NonSimEffectSpawningProfile>();
    
    public ParticlePatternData( ParticlePattern Pattern )
    {
        this.Pattern = Pattern;
    }

    /// <summary>
    /// ProcessPattern calls this before reading a &lt;g&gt; element, so a later read of the same
    /// pattern replaces its lists rather than appending to them.
    /// </summary>
    public void Clear()
    {
        OnTriggerNonSimEffectSpawningProfiles.Clear();
        PerFrameNonSimEffectSpawningProfiles.Clear();
        OnDeathNonSimEffectSpawningProfiles.Clear();
        AlwaysOnRepeatingNonSimEffectSpawningProfiles.Clear();
    }

    /// <summary>
    /// Adds Profile TimesToAdd times, so a count of 3 puts three entries in the list; zero or
    /// negative counts add nothing. The next three methods do the same for their own lists.
    /// </summary>
    public void AddPerFrameNonSimEffectSpawningProfiles( NonSimEffectSpawningProfile Profile, int TimesToAdd )
    {
        if ( TimesToAdd <= 0 ) return;
        for (int i = 0; i < TimesToAdd; i++ )
            PerFrameNonSimEffectSpawningProfiles.Add( Profile );
    }
    public void AddOnDeathNonSimEffectSpawningProfiles( NonSimEffectSpawningProfile Profile, int TimesToAdd )
    {
        if ( TimesToAdd <= 0 ) return;
        for ( int i = 0; i < TimesToAdd; i++ )
            OnDeathNonSimEffectSpawningProfiles.Add( Profile );
    }
    public void AddOnTriggerNonSimEffectSpawningProfiles( NonSimEffectSpawningProfile Profile, int TimesToAdd )
    {
        if ( TimesToAdd <= 0 ) return;
        for ( int i = 0; i < TimesToAdd; i++ )
            OnTriggerNonSimEffectSpawningProfiles.Add( Profile );
    }
    public void AddAlwaysOnRepeatingNonSimEffectSpawningProfiles( NonSimEffectSpawningProfile Profile, int TimesToAdd )
    {
        if ( TimesToAdd <= 0 ) return;
        for ( int i = 0; i < TimesToAdd; i++ )
            AlwaysOnRepeatingNonSimEffectSpawningProfiles.Add( Profile );
    }
    #region Configuration and Problem Handling
    /// <summary>
    /// Enum.Parse here ignores letter case and also accepts numeric strings. Null, empty or unknown
    /// text throws; the exception is caught, shown as a red local message, logged, and turned into
    /// None, which ProcessPattern treats as a pattern to skip.
    /// </summary>
    public static ParticlePattern ParseFromString( string Value )
    {
        try
        {
            return (ParticlePattern)Enum.Parse( typeof( ParticlePattern ), Value, true );
        }
        catch
        {
            ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown ParticlePattern '" + Value + "'", ColorMath.LightRed );
            ZenmevelDebugging.ZenmevelDebugLog( "Unknown ParticlePattern '" + Value + "'", Verbosity.Displayed );
            return ParticlePattern.None;
        }
    }
    /// <summary>
    /// Same handling as ParseFromString, but a bad name falls back to ShaderType.Normal.
    /// </summary>
    public static ShaderType ParseShaderTypeFromString( string Value )
    {
        try
        {
            return (ShaderType)Enum.Parse( typeof( ShaderType ), Value, true );
        }
        catch
        {
            ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown ShaderType '" + Value + "'", ColorMath.LightRed );
            ZenmevelDebugging.ZenmevelDebugLog( "Unknown ShaderType '" + Value + "'", Verbosity.Displayed );
            return ShaderType.Normal;
        }
    }
    /// <summary>
    /// Same handling again, with NonSimEffectLevel.PreCentral as the fallback.
    /// </summary>
    public static NonSimEffectLevel ParseNonSimEffectLevelFromString( string Value )
    {
        try
        {
            return (NonSimEffectLevel)Enum.Parse( typeof( NonSimEffectLevel ), Value, true );
        }
        catch
        {
            ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown NonSimEffectLevel '" + Value + "'", ColorMath.LightRed );
            ZenmevelDebugging.ZenmevelDebugLog( "Unknown NonSimEffectLevel '" + Value + "'", Verbosity.Displayed );
            return NonSimEffectLevel.PreCentral;
        }
    }


    /// <summary>
    /// Entries must exist before the files are read, because ProcessPattern writes only into slots
    /// that are already filled.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized ) return;
        HasInitialized = true;

        ParticlePatternData newData;
        for ( ParticlePattern i = ParticlePattern.None; (int)i < 16; i++ )
        {
            newData = new ParticlePatternData( i );
            Lookup[(int)i] = newData;
        }

        ReadAllExternalConfigurationDataFromDisk();
    }

    #endregion
    #region Core XML Configuration Data Files Reading And Writing
    public static void ReadAllExternalConfigurationDataFromDisk()
    {
        // The base folder is read first and the texture pack folder second. A pattern defined in
        // both ends up with only the pack's profiles, because ProcessPattern clears the entry
        // before filling it; patterns found only in the base file keep their base profiles.
        ReadAllExternalConfigurationDataFromDiskInner( Configuration.CurrentDirectory + "Configuration/" );
        // The pack folder is read only when settings exist and name a non-empty pack.
        if ( Game.Instance.GameSettings != null &&
             Game.Instance.GameSettings.CurrentTexturePack != null &&
             Game.Instance.GameSettings.CurrentTexturePack != "" )
            ReadAllExternalConfigurationDataFromDiskInner( Configuration.CurrentDirectory + "TexturePacks/" + Game.Instance.GameSettings.CurrentTexturePack + "/Configuration/" );
    }

    /// <summary>
    /// Reads Particles.xml from the given configuration folder, if present.
    /// </summary>
    private static void ReadAllExternalConfigurationDataFromDiskInner( string DirectoryPath )
    {
        // A missing folder or a missing Particles.xml is not treated as an error; the method
        // returns and the entries keep what they already held.
        if ( !System.IO.Directory.Exists( DirectoryPath ) )
            return;

        string filePath = DirectoryPath + @"Particles.xml";
        if ( !System.IO.File.Exists( filePath ) )
            return;

        System.Xml.XmlDocument doc = null;
        System.Xml.XmlElement root = null;
        try
        {
            doc = new System.Xml.XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities that the file
            // refers to.
            doc.XmlResolver = null;
            doc.Load( filePath );
            root = doc.DocumentElement;
        }
        catch ( Exception e )
        {
            Configuration.WriteToErrorFile( "ParticleScriptErrors.txt", "Error Opening file: " + e, filePath );
            return;
        }
        if ( root == null )
        {
            Configuration.WriteToErrorFile( "ParticleScriptErrors.txt", "Missing root xml element in file", filePath );
        }
        else
            ProcessLoadedXml( root );
    }

    #region XML Parsing Helpers
    protected static void ProcessLoadedXml( System.Xml.XmlElement Root )
    {
        System.Xml.XmlNodeList nodes = Root.ChildNodes;
        System.Xml.XmlNode node;

        // Walks only the root's direct children: comments are skipped and each <g> is one pattern.
        // Any other node, text content included, throws and stops the rest of the file, while
        // patterns already processed keep their new data.
        for ( int i = 0; i < nodes.Count; i++ )
        {
            node = nodes[i];
            switch ( node.Name )
            {
                case "#comment":
                    break;
                case "g":
                    ProcessPattern( node );
                    break;
                default:
                    throw new Exception( "Unknown particle pattern node name '" + node.Name + "'" );
            }
        }
    }
    private static void ProcessPattern( System.Xml.XmlNode PatternNode )
    {
        // A missing pattern attribute leaves None, and an unknown name is reported and also yields
        // None; either way the whole <g> element is ignored and the existing entry stays as it
        // was.
        ParticlePattern pattern = ParticlePattern.None;
        if ( PatternNode.Attributes["pattern"] != null )
            pattern = ParticlePatternData.ParseFromString( PatternNode.Attributes["pattern"].Value );
        if ( pattern == ParticlePattern.None )
            return;
        ParticlePatternData data = Lookup[(int)pattern];
        if ( data == null )
            return;
        // Clearing happens only after the pattern resolves to an existing entry, so an element
        // with an unusable pattern never wipes data.
        data.Clear();

        System.Xml.XmlNodeList nodes = PatternNode.ChildNodes;
        System.Xml.XmlNode node;

        // Each <p> child adds at most one profile; a child with any other name than p or a comment
        // throws out of the whole load.
        for ( int i = 0; i < nodes.Count; i++ )
        {
            node = nodes[i];
            switch ( node.Name )
            {
                case "#comment":
                    break;
                case "p":
                    ProcessParticle( data, node );
                    break;
                default:
                    throw new Exception( "Unknown particle node name '" + node.Name + "'" );
            }
        }
    }

    private static void ProcessParticle( ParticlePatternData PatternData, System.Xml.XmlNode Node )
    {
        // Set first so that parse messages from this element name its pattern.
        lastParticlePattern = PatternData.Pattern;

        string[] parts = null;
        System.Xml.XmlAttribute attributeNode = null;

        NonSimEffectType type = NonSimEffectType.None;
        
        int yes = 0;
        int onDeath = 0;
        int perFrame = 0;
        int onTrigger = 0;
        int alwaysOn = 0;


        // The name attribute picks the effect type. lastNonSimEffectType is updated before the
        // check, and a missing or unparsable name makes the element add nothing.
        attributeNode = Node.Attributes["name"];
        if ( attributeNode != null )
            type = NonSimEffectTypeData.ParseFromString( attributeNode.Value );
        lastNonSimEffectType = type;
        if ( type == NonSimEffectType.None )
            return;


        // A missing y attribute, or one that fails to parse, passes 0 to
        // NonSimEffectSpawningProfile.Create.
        attributeNode = Node.Attributes["y"];
        if ( attributeNode != null )
            yes = ParseInt( attributeNode.Value );
        attributeNode = Node.Attributes["ondeath"];
        if ( attributeNode != null )
            onDeath = ParseInt( attributeNode.Value );
        attributeNode = Node.Attributes["perframe"];
        if ( attributeNode != null )
            perFrame = ParseInt( attributeNode.Value );
        attributeNode = Node.Attributes["ontrigger"];
        if ( attributeNode != null )
            onTrigger = ParseInt( attributeNode.Value );
        attributeNode = Node.Attributes["alwayson"];
        if ( attributeNode != null )
            alwaysOn = ParseInt( attributeNode.Value );


        // When all four counts are zero the element is dropped before a profile is made. A
        // negative count passes this check but the Add methods ignore it, so ondeath="-1" alone
        // creates a profile that lands in no list.
        if ( onDeath == 0 && perFrame == 0 && onTrigger == 0 && alwaysOn == 0 )
            return;



        // One profile is created and added to each list as many times as its count says. For
        // example, ondeath="2" perframe="1" gives two on-death entries and one per-frame entry.
        NonSimEffectSpawningProfile particle = NonSimEffectSpawningProfile.Create( type, yes );
        PatternData.AddOnDeathNonSimEffectSpawningProfiles( particle, onDeath );
        PatternData.AddPerFrameNonSimEffectSpawningProfiles( particle, perFrame );
        PatternData.AddOnTriggerNonSimEffectSpawningProfiles( particle, onTrigger );
        PatternData.AddAlwaysOnRepeatingNonSimEffectSpawningProfiles( particle, alwaysOn );

        // Looping is on exactly when the always-on count is positive.
        particle.LoopAnimation = alwaysOn > 0;

        attributeNode = Node.Attributes["offs"];
        if ( attributeNode != null )
        {
            // All whitespace is removed before splitting on commas, so "1, 2 ,3,4" gives four
            // parts; a part count other than the one expected makes the attribute be ignored with
            // no message.
            parts = Regex.Replace( attributeNode.Value, @"\s", "" ).Split( new char[] { ',' } );
            if ( parts.Length == 4 )
                particle.SetOffsets( ParseInt( parts[0] ), ParseInt( parts[1] ), ParseInt( parts[2] ), ParseInt( parts[3] ) );
        }

        attributeNode = Node.Attributes["mov"];
        if ( attributeNode != null )
        {
            // mov takes two floats, or two floats followed by two ints; any other part count is
            // ignored.
            parts = Regex.Replace( attributeNode.Value, @"\s", "" ).Split( new char[] { ',' } );
            if ( parts.Length == 2 )
                particle.SetMovement( ParseFloat( parts[0] ), ParseFloat( parts[1] ) );
            else if ( parts.Length == 4 )
                particle.SetMovement( ParseFloat( parts[0] ), ParseFloat( parts[1] ), ParseInt( parts[2] ), ParseInt( parts[3] ) );
        }

        attributeNode = Node.Attributes["rot"];
        if ( attributeNode != null )
        {
            parts = Regex.Replace( attributeNode.Value, @"\s", "" ).Split( new char[] { ',' } );
            if ( parts.Length == 4 )
                particle.SetRotations( ParseFloat( parts[0] ), ParseFloat( parts[1] ), ParseFloat( parts[2] ), ParseFloat( parts[3] ) );
        }

        attributeNode = Node.Attributes["sca"];
        if ( attributeNode != null )
        {
            parts = Regex.Replace( attributeNode.Value, @"\s", "" ).Split( new char[] { ',' } );
            if ( parts.Length == 5 )
                particle.SetScale( ParseFloat( parts[0] ), ParseFloat( parts[1] ), ParseFloat( parts[2] ), ParseFloat( parts[3] ), ParseFloat( parts[4] ) );
        }

        attributeNode = Node.Attributes["fade"];
        if ( attributeNode != null )
        {
            parts = Regex.Replace( attributeNode.Value, @"\s", "" ).Split( new char[] { ',' } );
            if ( parts.Length == 6 )
                particle.SetFades( ParseFloat( parts[0] ), ParseFloat( parts[1] ), ParseFloat( parts[2] ), ParseFloat( parts[3] ), ParseFloat( parts[4] ), ParseFloat( parts[5] ) );
        }

        attributeNode = Node.Attributes["delay"];
        if ( attributeNode != null )
        {
            parts = Regex.Replace( attributeNode.Value, @"\s", "" ).Split( new char[] { ',' } );
            if ( parts.Length == 2 )
                particle.SetDelay( ParseFloat( parts[0] ), ParseFloat( parts[1] ) );
        }

        attributeNode = Node.Attributes["anim"];
        // Single-value attributes go through ParseFloat or ParseInt, so an unparsable value is
        // reported and stored as 0 rather than skipped.
        if ( attributeNode != null )
            particle.AnimatorSpeed = ParseFloat( attributeNode.Value );
        attributeNode = Node.Attributes["infront"];
        if ( attributeNode != null )
            particle.OffsetInFrontOf = ParseInt( attributeNode.Value );
        attributeNode = Node.Attributes["infront_minspeed"];
        if ( attributeNode != null )
            particle.OffsetInFrontOfMinSpeed = ParseInt( attributeNode.Value );
        attributeNode = Node.Attributes["first_frame"];
        if ( attributeNode != null )
            particle.FirstFrameToUse = ParseInt( attributeNode.Value );


        attributeNode = Node.Attributes["emiss"];
        if ( attributeNode != null )
            particle.SecondsBetweenEmissions = ParseFloat( attributeNode.Value );

        attributeNode = Node.Attributes["shad"];
        // Unknown shader or level names are reported and replaced by the fallbacks of their parse
        // methods.
        if ( attributeNode != null )
            particle.Shader = ParseShaderTypeFromString( attributeNode.Value );
        attributeNode = Node.Attributes["level"];
        if ( attributeNode != null )
            particle.NonSimEffectLevel = ParseNonSimEffectLevelFromString( attributeNode.Value );


        attributeNode = Node.Attributes["stayrelative"];
        // Flags compare the raw text to lowercase "true" exactly, so "True", "1" or " true" set
        // the flag to false instead of leaving it unchanged.
        if ( attributeNode != null )
            particle.ShouldStayRelativeToEntity = attributeNode.Value == "true";
        attributeNode = Node.Attributes["allowmirrorx"];
        if ( attributeNode != null )
            particle.AllowMirrorOnXAxis = attributeNode.Value == "true";
        attributeNode = Node.Attributes["allowmirrory"];
        if ( attributeNode != null )
            particle.AllowMirrorOnYAxis = attributeNode.Value == "true";
        attributeNode = Node.Attributes["alwaysmirrorx"];
        if ( attributeNode != null )
            particle.AlwaysMirrorOnXAxis = attributeNode.Value == "true";
        attributeNode = Node.Attributes["alwaysmirrory"];
        if ( attributeNode != null )
            particle.AlwaysMirrorOnYAxis = attributeNode.Value == "true";
        attributeNode = Node.Attributes["hidewhenadditivedisabled"];
        if ( attributeNode != null )
            particle.ShouldHideWhenAdditiveBlendingDisabled = attributeNode.Value == "true";
        attributeNode = Node.Attributes["diffuse"];
        if ( attributeNode != null )
        {
            parts = Regex.Replace( attributeNode.Value, @"\s", "" ).Split( new char[] { ',' } );
            // Needs exactly three integer parts, passed to ColorMath.FromRGB in the order given.
            if ( parts.Length == 3 )
                particle.DiffuseColor = ColorMath.FromRGB( ParseInt( parts[0] ), ParseInt( parts[1] ), ParseInt( parts[2] ) );
        }

        attributeNode = Node.Attributes["spacing"];
        if ( attributeNode != null )
            particle.Spacing = ParseInt( attributeNode.Value );
        attributeNode = Node.Attributes["gravity"];
        if ( attributeNode != null )
            particle.GravityRate = ParseFloat( attributeNode.Value );
        attributeNode = Node.Attributes["hueshift"];
        if ( attributeNode != null )
            particle.HueShift = ParseFloat( attributeNode.Value );

        attributeNode = Node.Attributes["fillentitybounds"];
        if ( attributeNode != null )
            particle.FillBoundingBoxOfEntity = attributeNode.Value == "true";
        attributeNode = Node.Attributes["createextrasfromentitybounds"];
        if ( attributeNode != null )
            particle.CreateExtrasFromBoundingBoxOfEntity = ParseInt( attributeNode.Value );
        attributeNode = Node.Attributes["skipwarningsfromcreateextrasfromentitybounds"];
        if ( attributeNode != null )

            particle.SkipWarningsFromExtrasCreationOnBoundingBoxOfEntity = attributeNode.Value == "true";

    }

    /// <summary>
    /// A null value makes Convert return 0 without throwing. Text that fails to parse is logged and
    /// shown together with the last pattern and effect type, and 0 is returned in its place.
    /// </summary>
    private static float ParseFloat( string Value )
    {
        try
        {
            return Convert.ToSingle( Value, CultureInfo.InvariantCulture );//remember, we're on standard US Format for internal computer purposes, not whatever culture settings the user has
        }
        catch
        {
            ZenmevelDebugging.ZenmevelDebugLog( "Could not parse value '" + Value + "' as float. lastParticlePattern="+lastParticlePattern+", lastNonSimEffectType="+lastNonSimEffectType, Verbosity.Displayed );
            ZenmevelGUIManager.Instance.AddLocalMessage( "Could not parse value '" + Value + "' as float. lastParticlePattern=" + lastParticlePattern + ", lastNonSimEffectType=" + lastNonSimEffectType, ColorMath.LightRed );
        }

        return 0;
    }
    /// <summary>
    /// Convert.ToInt32 reads the text with the current culture's format. Null gives 0, and text
    /// that is not a whole number, such as "2.5", or that overflows Int32 is reported with the same
    /// context and returns 0.
    /// </summary>
    private static int ParseInt( string Value )
    {
        try
        {
            return Convert.ToInt32( Value );
        }
        catch
        {
            ZenmevelDebugging.ZenmevelDebugLog( "Could not parse value '" + Value + "' as int32. lastParticlePattern=" + lastParticlePattern + ", lastNonSimEffectType=" + lastNonSimEffectType, Verbosity.Displayed );
            ZenmevelGUIManager.Instance.AddLocalMessage( "Could not parse value '" + Value + "' as int32. lastParticlePattern=" + lastParticlePattern + ", lastNonSimEffectType=" + lastNonSimEffectType, ColorMath.LightRed );
        }

        return 0;
    }


    #endregion
    #endregion
}
