/*
 * Loads bullet pattern definitions from XML into a static table indexed by BulletPattern, moves
 * pattern data through serialization buffers, and turns a pattern into live shots. Initialize
 * fills every table slot with an empty pattern. It then reads the base Configuration directory
 * and, when a texture pack is selected, that pack's Configuration directory, so pack definitions
 * replace base ones slot by slot. In each directory an optional BulletVars.xml supplies templates
 * that expand lines starting with $ in Bullets.xml before that text is parsed. DoSpawn creates one
 * shot per bullet entry and adds it to the current combat.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Instance data for a bullet pattern involved in a shot system
/// </summary>
public class BulletPatternData
{
  public const String BULLET_PATTERN_SCHEMA_NAME_bulletpattern = "bullet_pattern";
  public const String BULLET_PATTERN_SCHEMA_NAME_bullet = "bullet";
  public const String BULLET_PATTERN_SCHEMA_NAME_angle = "angle";
  public const String BULLET_PATTERN_SCHEMA_NAME_speed = "speed";
  public const String BULLET_PATTERN_SCHEMA_NAME_loop = "loop";
  public const String BULLET_PATTERN_SCHEMA_NAME_iterations = "iterations";
  public const String BULLET_PATTERN_SCHEMA_NAME_wait = "wait";
  public const String BULLET_PATTENR_SCHEMA_NAME_time = "time";
  public const String BULLET_PATTERN_SCHEMA_NAME_change = "change";

  public const String BULLET_PATTERN_SCHEMA_NAME_speedrand = "speed_rand";
  public const String BULLET_PATTERN_SCHEMA_NAME_anglerand = "angle_rand";
  public const String BULLET_PATTERN_SCHEMA_NAME_timerand = "time_rand";

  public const String BULLET_PATTERN_SCHEMA_NAME_die = "die";
  public const String BULLET_PATTERN_SCHEMA_NAME_spawnbulletpattern = "spawn";
  public const String BULLET_PATTERN_SCHEMA_NAME_dumbfire = "dumbfire";

  public const String BULLET_PATTERN_SCHEMA_NAME_shottype = "shot_type";
  public const String BULLET_PATTERN_SCHEMA_NAME_damagetype = "damage_type";
  public const String BULLET_PATTERN_SCHEMA_NAME_damagemult = "damage_mult";
  public const String BULLET_PATTERN_SCHEMA_NAME_intervalmultiplier = "interval_mult";

  public const String BULLET_PATTERN_SCHEMA_NAME_var = "var";
  public const String BULLET_PATTERN_SCHEMA_NAME_varname = "name";
  
  /// <summary>
  /// Bullet entries in document order; DoSpawn fires them and SerializeTo writes them in this
  /// order.
  /// </summary>
  public readonly List<Bullet> Bullets = new List<Bullet>();
  
  /// <summary>
  /// Templates from the most recently read BulletVars.xml, shared by every directory read
  /// afterwards, so a texture pack without its own vars file expands its $ lines with the base
  /// templates.
  /// </summary>
  private static readonly List<BulletTemplateVar> TemplateVars = new List<BulletTemplateVar>();
  /// <summary>
  /// One slot per BulletPattern value below Length, indexed by the enum's integer value; a slot is
  /// replaced as a whole whenever a later Bullets.xml defines the same pattern.
  /// </summary>
  public static readonly BulletPatternData[] Lookup = new BulletPatternData[(int)BulletPattern.Length];
  private static bool HasInitialized = false;
  public static void Initialize( )
	{
    // Only the first call builds the table; later calls return at once, so reloading the XML goes
    // through ReadAllExternalConfigurationDataFromDisk instead.
    if ( HasInitialized )
      return;
    HasInitialized = true;

    // Filling each slot with an empty pattern means a pattern no file defines has zero bullets and
    // spawns nothing, rather than leaving a null entry.
    for ( BulletPattern type = BulletPattern.None; type < BulletPattern.Length; type++ )
    {
      BulletPatternData data = new BulletPatternData(  );
      Lookup[(int)type] = data;
    }
    
    ReadAllExternalConfigurationDataFromDisk();
  }

  public static void ReadAllExternalConfigurationDataFromDisk()
  {
    // Base directory first, so a texture pack's pattern with the same name overwrites the base one
    // while patterns the pack doesn't define keep their base values.
    ReadAllExternalConfigurationDataFromDiskInner( Configuration.CurrentDirectory + "Configuration/" );

    if ( Game.Instance.GameSettings != null &&
        Game.Instance.GameSettings.CurrentTexturePack != null &&
        Game.Instance.GameSettings.CurrentTexturePack != "" )
    {
      //We do it a second time here, if this is a mod.
      ReadAllExternalConfigurationDataFromDiskInner( Configuration.CurrentDirectory + "TexturePacks/" + Game.Instance.GameSettings.CurrentTexturePack + "/Configuration/" );
    }
  }

  private static void ReadAllExternalConfigurationDataFromDiskInner( String DirectoryPath )
  {
    if(!System.IO.Directory.Exists( DirectoryPath ))
      return; //No such directory, so we aren't counting this as a problem. Sure, they might have typo'd the name of the directory, but is more likely they just don't have any special config

    //check for giant pile of vars first
    string varsFilePath = DirectoryPath + "BulletVars.xml";
    // The vars file is optional, but if it exists and fails to load or has no root element the
    // method returns, so this directory's Bullets.xml is not read either.
    if(System.IO.File.Exists(varsFilePath)) {
        XmlDocument varsDoc = null;
        XmlElement varsRoot = null;

        try
        {
            varsDoc = new XmlDocument();
            varsDoc.XmlResolver = null;
            varsDoc.Load(varsFilePath);
            varsRoot = varsDoc.DocumentElement;
        }
        catch(System.Exception e)
        {
            Configuration.WriteToErrorFile("BulletScriptErrors.txt", "Error Opening vars file: " + e, "" + varsFilePath);
            return;
        }

        if(varsRoot == null)
        {
            Configuration.WriteToErrorFile("BulletScriptErrors.txt", "Missing root xml element in vars file", "" + varsFilePath);
            return;
        }

        ProcessLoadedVarsXml(varsRoot);
    }

    string file = DirectoryPath + "Bullets.xml";
    if(!System.IO.File.Exists(file))
      return; //No such file, so we aren't counting this as a problem. Sure, they might have typo'd the name of the file, but is more likely they just don't have any special config

    string[] lines = System.IO.File.ReadAllLines(file);
    ZenmevelCharacterBuffer newFile = new ZenmevelCharacterBuffer();
    // Preprocessing pass: a line whose trimmed text starts with $ is a template instance and is
    // replaced by the template's text; every other line is copied unchanged with a newline
    // appended.
    for(int i = 0; i < lines.Length; i++)
    {
      string line = lines[i];
      string trimmed = line.Trim();
      if(!trimmed.StartsWith("$"))
      {
        newFile.Add( line ).Add( Environment.NewLine );
        continue;
      }
      
      // The first space-separated token minus its $ is the var name, and all tokens, including
      // that one, go to the template; for example '$spread 5 10' looks up 'spread' and hands over
      // three tokens.
      string[] splitLine = trimmed.Split( new char[] { ' ' } );
      if ( splitLine.Length == 0 )
        continue;

      string varName = splitLine[0].Substring(1);
      BulletTemplateVar templateVar = GetTemplateVarByName( varName );
      // An unknown var is logged and its line dropped; the rest of the file is still assembled and
      // parsed.
      if ( templateVar == null )
      {
          ZenmevelDebugging.ZenmevelDebugLog("Error reading Bullets.xml: var named '" + varName + "' encountered but no matching template was found in BulletVars.xml", Verbosity.Displayed);
          continue;
      }

      string translated = templateVar.GetTextForInstanceVar( splitLine );
      newFile.Add( translated ).Add( Environment.NewLine );
    }

    XmlDocument xmlDoc = null;
    XmlElement xmlRoot = null;

    try
    {
      xmlDoc = new XmlDocument();
      xmlDoc.XmlResolver = null;
      // The expanded text, not the file on disk, is parsed; any parse error is logged to
      // BulletScriptErrors.txt and nothing from this file reaches the table.
      xmlDoc.LoadXml( newFile.ToString() );
      xmlRoot = xmlDoc.DocumentElement;
    }
    catch ( System.Exception exc )
    {
      Configuration.WriteToErrorFile( "BulletScriptErrors.txt", "Error Opening file: " + exc, "" + file );
      return;
    }

    if(xmlRoot == null)
    {
      Configuration.WriteToErrorFile("BulletScriptErrors.txt", "Missing root xml element in file", "" + file);
      return;
    }

    ProcessLoadedXml( xmlRoot );
  }

  private static void ProcessLoadedVarsXml( XmlElement Root )
  {
    // Clearing first makes each vars file replace the earlier templates rather than add to them;
    // only var elements become templates.
    TemplateVars.Clear();
    List<XmlElement> children = ZenmevelXML.ZenmevelGetChildren( Root );

    for ( int i = 0; i < children.Count; i++ )
    {
      XmlElement element = children[i];
      switch ( element.Name )
      {
        case BULLET_PATTERN_SCHEMA_NAME_var:
          BulletTemplateVar templateVar = BulletTemplateVar.CreateFromXmlElement( element );
          TemplateVars.Add( templateVar );
          break;
        default:
          break;
      }
    }

  }

  /// <summary>
  /// Each child other than one named #comment is treated as a pattern; a non-null result is stored
  /// at the slot of the type it reports.
  /// </summary>
  public static void ProcessLoadedXml( XmlElement Root )
  {
    List<XmlElement> children = ZenmevelXML.ZenmevelGetChildren( Root );
    for ( int i = 0; i < children.Count; i++ )
    {
      XmlElement element = children[i];
      switch ( element.Name )
      {
        case "#comment":
          break;
        default:
          BulletPattern type;
          // If the name attribute doesn't parse, the type comes back as None, so the pattern is
          // stored in None's slot.
          BulletPatternData data = CreatePatternFromXmlElement( element, out type );
          if ( data != null )
            Lookup[(int)type] = data;
          break;
      }
    }
  }
  
  /// <summary>
  /// Linear search; the first template with a matching name wins, and null means no template has
  /// that name.
  /// </summary>
  private static BulletTemplateVar GetTemplateVarByName( String varName )
  {
    for ( int i = 0; i < TemplateVars.Count; i++ )
    {
      BulletTemplateVar templateVar = TemplateVars[i];

      if ( templateVar.Name != varName )
        continue;
      return templateVar;
    }
    return null;
  }

  public static BulletPatternData CreatePatternFromXmlElement( XmlElement Element, out BulletPattern patternType )
  {
    // Set before the name check so the out value is None on the early return as well.
    patternType = BulletPattern.None;
    if ( !Element.Name.Equals( BULLET_PATTERN_SCHEMA_NAME_bulletpattern ) )
    {
      ZenmevelDebugging.ZenmevelDebugLog( "BulletPattern::CreateFromXmlElement called on element with Name " + Element.Name + ", expected " + BULLET_PATTERN_SCHEMA_NAME_bulletpattern, Verbosity.Displayed );
      return null;
    }
    try
    {
      patternType = (BulletPattern)Enum.Parse( typeof( BulletPattern ), Element.GetAttribute( BULLET_PATTERN_SCHEMA_NAME_varname ) );
    }
    catch ( Exception exc )
    {
      ZenmevelDebugging.ZenmevelDebugLog( "BulletPattern::CreateFromXmlElement name not found! " + exc.ToString(), Verbosity.Displayed );
    }

    BulletPatternData retVal = new BulletPatternData();

    List<XmlElement> children = ZenmevelXML.ZenmevelGetChildren( Element );
    for ( int i = 0; i < children.Count; i++ )
    {
      // Children that Bullet.CreateFromXmlElement rejects with null are skipped, so a pattern can
      // end up with no bullets.
      Bullet newBullet = Bullet.CreateFromXmlElement( children[i] );
      if ( newBullet == null )
        continue;

      retVal.Bullets.Add( newBullet );
    }

    return retVal;
  }

  /// <summary>
  /// Builds a pattern the same way but never reads the name attribute, so the caller decides which
  /// slot, if any, it belongs to.
  /// </summary>
  public static BulletPatternData CreateFromXmlElement( XmlElement Element )
  {
    if ( !Element.Name.Equals( BULLET_PATTERN_SCHEMA_NAME_bulletpattern ) )
    {
      ZenmevelDebugging.ZenmevelDebugLog( "BulletPattern::CreateFromXmlElement called on element with Name " + Element.Name + ", expected " + BULLET_PATTERN_SCHEMA_NAME_bulletpattern, Verbosity.Displayed );
      return null;
    }

    BulletPatternData retVal = new BulletPatternData();

    List<XmlElement> children = ZenmevelXML.ZenmevelGetChildren( Element );
    for ( int i = 0; i < children.Count; i++ )
    {
      Bullet newBullet = Bullet.CreateFromXmlElement( children[i] );
      if ( newBullet == null )
        continue;
      
      retVal.Bullets.Add( newBullet );
    }

    return retVal;
  }

  public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
  {
    // Layout is the bullet count followed by each bullet; DeserializeFrom reads the count as an
    // Int32 and then that many bullets, so both sides must keep this order.
    Buffer.AddItem( this.Bullets.Count );
    for(int i = 0; i < this.Bullets.Count; i++)
      this.Bullets[i].SerializeTo( Buffer, IsForSendingOverNetwork );
  }

  public static BulletPatternData DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
  {
    BulletPatternData result = new BulletPatternData();
    int bulletCount = InputBuffer.ReadInt32();
    for ( int i = 0; i < bulletCount; i++ )
      result.Bullets.Add( Bullet.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion ) );

    return result;
  }

  public void DoSpawn( ShipSystem OriginShipSystem, Vector2 SpawnLocation, float AngleToShotTargetDegrees, bool IsInitialFiring )
  {
    // For a dumbfire system on its first firing, the aim angle passed in is replaced by the parent
    // ship's current heading, converted from radians to degrees.
    if ( OriginShipSystem != null && 
        OriginShipSystem.TypeData.IsDumbfire &&
        OriginShipSystem.ParentShip != null &&
        IsInitialFiring )
    { //we have to recalulcate this, because we just changed the value behind the angle's back!
      AngleToShotTargetDegrees = Mat.RadiansToDegrees( (float)OriginShipSystem.ParentShip.CurrentAngleRadians );
    }

    for ( int i = 0; i < this.Bullets.Count; i++ )
    {
      Bullet nextBullet = this.Bullets[i];

      // Applies only on initial firing with a positive divisor: with a divisor of 3, the 7th
      // firing gives 7 % 3 = 1 and skips this bullet, while the 9th gives 0 and fires it.
      if ( IsInitialFiring && 
          nextBullet.OnlyTriggerOnFiringsDivisibleBy > 0 && 
          OriginShipSystem != null &&
          OriginShipSystem.NumberOfTimesFired % nextBullet.OnlyTriggerOnFiringsDivisibleBy != 0 )
      { //If we are only supposed to fire every N times, then let's bail out now
        continue;
      }

      ShotType shotType = OriginShipSystem.TypeData.ShotType;
      if ( nextBullet.OverrideShotType != ShotType.None )
        shotType = nextBullet.OverrideShotType;

      Shot shot = Shot.Create( shotType, OriginShipSystem.ParentShip.Side );

      float updatedAngleToShotTargetDegrees = AngleToShotTargetDegrees;
      // A bullet marked dumbfire aims along the ship's heading on initial firing even when the
      // system itself isn't dumbfire; otherwise it keeps the angle worked out above.
      if ( nextBullet.InitialIsDumbfire )
      {
        if ( OriginShipSystem != null &&
            OriginShipSystem.ParentShip != null &&
            IsInitialFiring )
        {
          updatedAngleToShotTargetDegrees = Mat.RadiansToDegrees( (float)OriginShipSystem.ParentShip.CurrentAngleRadians );
        }
      }

      // The shot carries its own bullet logic from GetMutableCopy at the chosen angle, and its
      // heading is that copy's InitialAngle converted to radians.
      shot.SpecialBulletLogic = nextBullet.GetMutableCopy( updatedAngleToShotTargetDegrees );
      shot.SpecialBulletLogicSpeed = nextBullet.InitialSpeed;
      shot.SetWorldLocation( SpawnLocation );
      shot.Origin = OriginShipSystem;
      shot.CurrentAngleRadians = Mat.DegreesToRadiansD( shot.SpecialBulletLogic.InitialAngle );
      // Damage scales the system's attack power by the bullet's multiplier and rounds to an int;
      // for example a power of 40 with a multiplier of 1.5 gives 60.
      shot.AttackPower = Mathf.RoundToInt( OriginShipSystem.GetAttackPower( false ) * nextBullet.DamageMultiplier );
      shot.ToHitChance = 100;
      shot.RangeToLive = OriginShipSystem.GetAttackRange( RangeCheckType.BulletLifespan, false ) * OriginShipSystem.TypeData.RangeToLiveMultiplier;
      if ( IsInitialFiring )
        shot.RangeToNotCollideWithDebris = 100; //Don't have it immediately blow up on expldoers, even ones mounted on its own ship!

      World.Instance.CurrentCombat.Shots.Add( shot );
      if ( IsInitialFiring )
        shot.PlayJustFiredSound();
      shot.HasRolledToHit = true;

      // While sabotaged firing ports are in effect, each spawned shot costs the parent ship the
      // ceiling of 5% of its attack power: 60 costs 3, and any power from 1 to 20 costs 1.
      if ( World.Instance.CurrentCombat.GetIsCurrentlyInEffect( CombatModifierEffectType.SabotageFiringPorts ) )
      {
        int damage = Mathf.CeilToInt( shot.AttackPower * .05f );
        OriginShipSystem.ParentShip.TakeDamage( damage, OriginShipSystem, false );
      }
    }
  }
}//End bullet pattern data
