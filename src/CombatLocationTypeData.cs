/*
 * Builds one record of battlefield traits per combat location kind (asteroid and ice chunk counts,
 * gravity well strength, outpost flag, localized name and an optional background image) and
 * indexes those records for lookup. Initialize must run before Lookup or any of the lists are
 * read; until then every Lookup slot is null and the lists are empty. Initialize constructs a
 * record for each enum value from None up to Length, stores it at the enum's integer index, and
 * sorts the types into All, PlanetaryLocations and OutpostLocations by their traits. The
 * constructor throws for any enum value without a case, so each new location kind needs one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class CombatLocationTypeData
{
  public readonly CombatLocationType Type;
  public readonly int Asteroids;
  public readonly int IceChunks;
  public readonly int GravWellIntensity;
  public readonly bool IsOutpostLocation;
  public readonly string Name = "";
  public string SpecialBackground = "";

  private static bool HasInitialized = false;

  /// <summary>
  /// Indexed by (int)CombatLocationType; sized by Length, so every value from None up to the last
  /// real type has a slot, and Length itself has none.
  /// </summary>
  public static readonly CombatLocationTypeData[] Lookup = new CombatLocationTypeData[(int)CombatLocationType.Length];
  public static readonly List<CombatLocationType> All = new List<CombatLocationType>();
  public static readonly List<CombatLocationType> PlanetaryLocations = new List<CombatLocationType>();
  public static readonly List<CombatLocationType> OutpostLocations = new List<CombatLocationType>();

  public CombatLocationTypeData( CombatLocationType Type )
  {
    this.Type = Type;
    // None and Length are sentinels: they skip the name lookup below, so their Name stays "".
    bool HasRealType = true;
    switch ( this.Type )
    {
      case CombatLocationType.None:
      case CombatLocationType.Length:
        HasRealType = false;
        break;

      case CombatLocationType.EmptySpace:
        this.Asteroids = 0;
        this.IceChunks = 0;
        this.GravWellIntensity = 0;
        break;

      case CombatLocationType.AsteroidBelt:
        this.Asteroids = 75;
        this.IceChunks = 0;
        this.GravWellIntensity = 0;
        break;

      case CombatLocationType.IceBelt:
        this.Asteroids = 0;
        this.IceChunks = 75;
        this.GravWellIntensity = 0;
        break;

      case CombatLocationType.NearMilitaryOutpost:
      case CombatLocationType.NearNonMilitaryOutpost:

        // Outposts get no gravity well, which keeps them out of PlanetaryLocations.
        this.IsOutpostLocation = true;
        this.Asteroids = 0;
        this.IceChunks = 0;
        this.GravWellIntensity = 0;
        break;

      case CombatLocationType.Orbit_Terrestrial:
      case CombatLocationType.Orbit_OverIndustrialized:
      case CombatLocationType.Orbit_TransitionDesert:
      case CombatLocationType.Orbit_IceDwarf:
      case CombatLocationType.Orbit_DenseTurbulent:
      case CombatLocationType.Orbit_HeliosalDesert:
      case CombatLocationType.Orbit_IronSilicate:
      case CombatLocationType.Orbit_Molten:
      case CombatLocationType.Orbit_HypertonicGasGiant:
      case CombatLocationType.Orbit_GaussGasGiant:
      case CombatLocationType.Orbit_EquatorialRing:
        this.Asteroids = 0;
        this.IceChunks = 0;

        // For example, Orbit_IceDwarf yields "Planets/IceDwarf". If CurrentDirectory +
        // "Images/BattleBackgrounds/Planets/IceDwarf.png" does not exist, the background falls
        // back to Planets/DenseTurbulent.
        this.SpecialBackground = "Planets/" + Type.ToString().Replace( "Orbit_", "" );
        if ( !File.Exists( Configuration.CurrentDirectory + "Images/BattleBackgrounds/" + this.SpecialBackground + ".png" ) )
          this.SpecialBackground = "Planets/DenseTurbulent";

        // Every orbit case sets a gravity well of at least 1, which is what places it in
        // PlanetaryLocations. IceDwarf and DenseTurbulent also override the ice chunk count to 75.
        switch ( Type )
        {
          case CombatLocationType.Orbit_Terrestrial:
            GravWellIntensity = 5;
            break;
          case CombatLocationType.Orbit_OverIndustrialized:
            GravWellIntensity = 5;
            break;
          case CombatLocationType.Orbit_TransitionDesert:
            GravWellIntensity = 4;
            break;
          case CombatLocationType.Orbit_IceDwarf:
            GravWellIntensity = 1;
            IceChunks = 75;
            break;
          case CombatLocationType.Orbit_DenseTurbulent:
            GravWellIntensity = 10;
            IceChunks = 75;
            break;
          case CombatLocationType.Orbit_HeliosalDesert:
            GravWellIntensity = 1;
            break;
          case CombatLocationType.Orbit_IronSilicate:
            GravWellIntensity = 3;
            break;
          case CombatLocationType.Orbit_Molten:
            GravWellIntensity = 1;
            break;
          case CombatLocationType.Orbit_HypertonicGasGiant:
            GravWellIntensity = 8;
            break;
          case CombatLocationType.Orbit_GaussGasGiant:
            GravWellIntensity = 9;
            break;
          case CombatLocationType.Orbit_EquatorialRing:
            GravWellIntensity = 7;
            break;
        }
        break;
      default:
        // Reached for any enum value without a case, which makes Initialize throw partway through
        // filling Lookup.
        throw new Exception( "CombatLocationTypeData.ctor: no switch case defined for Type '" + this.Type.ToString() + "'!" );
    }
    if ( HasRealType )
      this.Name = Language.Current.GetValueOnce( "CombatLocationType_Name_" + this.Type );
  }

  public static void Initialize()
  {
    // Repeat calls return here, so the lists are not filled a second time with duplicate entries.
    if ( HasInitialized )
      return;
    HasInitialized = true;

    // The loop starts at None, so Lookup[0] holds a record too; None is only left out of All.
    for ( CombatLocationType Type = CombatLocationType.None ; Type < CombatLocationType.Length ; Type++ )
    {
      CombatLocationTypeData Data = Lookup[(int)Type] = new CombatLocationTypeData( Type );
      if ( Type != CombatLocationType.None )
        All.Add( Type );
      // With the cases above, only orbit types have a positive gravity well.
      if ( Data.GravWellIntensity > 0 )
        PlanetaryLocations.Add( Type );
      if ( Data.IsOutpostLocation )
        OutpostLocations.Add( Type );
    }
  }
}
