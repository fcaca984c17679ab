/*
 * Turns a template's node list into real ships and debris in the current combat. PlaceTemplate
 * first seeds each node at a jittered, origin-relative offset, choosing a concrete type per node
 * kind and growing the radius to the farthest node. It then picks a center that overlaps no
 * registered constellation, shifts everything onto it, spins the whole group by one random angle
 * and registers the result. AddNode fills the list beforehand.
 */
using System.Collections.Generic;

/// <summary>
/// A template for an entire constellation -- these get generated and placed when a certain kind of constellation appears in combat.
/// </summary>
public class ConstellationTemplate
{
  public readonly ConstellationStyle Style;
  public readonly List<ConstellationNode> Nodes = new List<ConstellationNode>();
  private ConstellationTemplate( ConstellationStyle Style )
  {
    this.Style = Style;
  }
  public static ConstellationTemplate Create( ConstellationStyle Style )
  {
    return new ConstellationTemplate( Style );
  }
  /// <summary>
  /// Draw bags shared by every call; each node case clears them before filling and again after
  /// drawing, so no entries carry over to the next node or call.
  /// </summary>
  private static readonly ZenmevelRandomDrawBag<ShipType> tempStatic_PlaceTemplate_ShipTypes = new ZenmevelRandomDrawBag<ShipType>();
  private static readonly ZenmevelRandomDrawBag<DebrisType> tempStatic_PlaceTemplate_DebrisTypes = new ZenmevelRandomDrawBag<DebrisType>();
  public void PlaceTemplate( CombatSide EnemySide, RaceType EnemyRace, PilotType OverrideEnemyPilotType, ZenmevelPoint OverrideCenterPoint, bool JustUseOverrideCenterPointAsCombatCenter )
  {
    Constellation constellation = Constellation.Create();
    // The radius starts at the style's MinimumRadius (800 as initialized) and is only ever raised
    // below, so it covers every node offset, even offsets whose node places nothing.
    constellation.OverallRadius = Style.GetData().MinimumRadius;


    EnemySide.IsConstellationSide = true;

    // Placed objects are held here because their positions are still origin-relative; they move
    // onto the real center and get rotated only once the center is chosen.
    List<Ship> seededShipsToApplyConstellationAngleTo = new List<Ship>();
    List<Debris> seededDebrisToApplyConstellationAngleTo = new List<Debris>();

    for ( int i = 0; i < Nodes.Count; i++ )
    {
      ConstellationNode loopNode = Nodes[i];
      // Each node offset is moved to a random nearby point (the call gets bounds 10 and 20), so
      // repeated placements of one template don't line up exactly.
      ZenmevelPoint loopPoint = loopNode.Offset.GetRandomPointWithinDistance( World.Instance.CombatRandom, 10, 20 );

      ShipType loopShipType = ShipType.None;
      DebrisType loopDebrisType = DebrisType.None;
      switch ( loopNode.TypeData.Type )
      {
        default:
          break;
        case ConstellationNodeType.Turret:
          {
            tempStatic_PlaceTemplate_ShipTypes.Clear();
            float years = Configuration.GetYearsForSolarMonths( World.Instance.SolarMonths );
            // Weighted pick: a type qualifies only with a positive TurretWithSeedingFrequency, a
            // design for the enemy race, and the current year inside its Min/MaxYearCanAppear; the
            // frequency is its weight, so weight 3 is drawn three times as often as weight 1. If
            // none qualify, loopShipType stays None and the node places nothing.
            for ( ShipType chosenType = ShipType.SpyProbe_Acutian; chosenType < ShipType.Length; chosenType++ )
            {
              if ( chosenType.GetData().TurretWithSeedingFrequency <= 0 )
                continue; //never occurs

              if ( World.Instance.GetDesignOrNull( chosenType, EnemyRace ) == null )
                continue; //not available for this player!

              if ( chosenType.GetData().MinYearCanAppear > years || chosenType.GetData().MaxYearCanAppear < years )
                continue; //out of the timeframe for it

              tempStatic_PlaceTemplate_ShipTypes.AddItem( chosenType, chosenType.GetData().TurretWithSeedingFrequency );
            }
            if ( tempStatic_PlaceTemplate_ShipTypes.GetHasItems() )
              loopShipType = tempStatic_PlaceTemplate_ShipTypes.PickRandomItemAndReplace( World.Instance.CombatRandom );
            tempStatic_PlaceTemplate_ShipTypes.Clear();
          }
          break;
        case ConstellationNodeType.Asteroid:
          {
            tempStatic_PlaceTemplate_DebrisTypes.Clear();
            // Every asteroid type gets equal weight 1.
            for ( int j = 0; j < DebrisTypeData.Asteroids.Count; j++ )
              tempStatic_PlaceTemplate_DebrisTypes.AddItem( DebrisTypeData.Asteroids[j].Type, 1 );
            if ( tempStatic_PlaceTemplate_DebrisTypes.GetHasItems() )
              loopDebrisType = tempStatic_PlaceTemplate_DebrisTypes.PickRandomItemAndReplace( World.Instance.CombatRandom );
            tempStatic_PlaceTemplate_DebrisTypes.Clear();
          }
          break;
        case ConstellationNodeType.ShipOfASpecificSort:
          loopShipType = loopNode.RelatedShipType;
          break;
        case ConstellationNodeType.Powerup:
          {
            tempStatic_PlaceTemplate_ShipTypes.Clear();
            // Equal-weight draw from types flagged IsPowerup and not NeverSeedsRandomly.
            for ( ShipType chosenType = ShipType.SpyProbe_Acutian; chosenType < ShipType.Length; chosenType++ )
            {
              if ( !chosenType.GetData().IsPowerup )
                continue; //not a powerup

              if ( chosenType.GetData().NeverSeedsRandomly )
                continue; //not allowed to seed randomly

              tempStatic_PlaceTemplate_ShipTypes.AddItem( chosenType, 1 );
            }
            if ( tempStatic_PlaceTemplate_ShipTypes.GetHasItems() )
              loopShipType = tempStatic_PlaceTemplate_ShipTypes.PickRandomItemAndReplace( World.Instance.CombatRandom );
            tempStatic_PlaceTemplate_ShipTypes.Clear();
          }
          break;
      }

      // Measured before checking whether anything was placed, so an empty node still widens the
      // radius; a node 915 from the origin raises 800 to 915.
      int offsetDistance = ZenmevelPoint.ZeroZeroPoint.GetDistanceTo( loopPoint, false );
      if ( constellation.OverallRadius < offsetDistance )
        constellation.OverallRadius = offsetDistance;

      
      if ( loopShipType != ShipType.None )
      {
        // Chosen per ship: the override wins unless it is None, in which case each ship draws its
        // own random pilot for the race.
        PilotType enemyPilotType = OverrideEnemyPilotType;
        if ( enemyPilotType == PilotType.None )
          enemyPilotType = PilotTypeData.GetRandomPilotTypeForRace( EnemyRace );

        CombatSide whichSideShouldShipBeOn;
        // Powerups are created on the player's side, all other ships on the enemy side, each in a
        // new flock.
        if ( loopShipType.GetData().IsPowerup )
          whichSideShouldShipBeOn = World.Instance.CurrentCombat.GetPlayerSide();
        else
          whichSideShouldShipBeOn = EnemySide;

        Ship loopShip = Ship.CreateNewOnServerOnly( whichSideShouldShipBeOn.GetNewFlock(), loopShipType, enemyPilotType, null );
        loopShip.SetWorldLocation( loopPoint.X, loopPoint.Y );
        // The node's own facing; the overall random rotation is added on top later.
        loopShip.CurrentAngleRadians = Mat.DegreesToRadiansD( loopNode.RotationAngleDegrees );
        //powerups need to be given their default behavior
        if ( loopShip.Design.TypeData.IsPowerup )
          loopShip.Flock.Behavior = loopShip.Design.TypeData.StartingBehavior;

        // Node 0 is the main node when the style seeded one, so its ship becomes the central ship;
        // if node 0 yields no ship, CentralShipID keeps its initial value. Later ships are listed
        // as turrets only when their type has a positive turret frequency.
        if ( i == 0 )
        {
          constellation.CentralShipID = loopShip.PrimaryKeyID;
        }
        else
        {
          if ( loopShip.Design.TypeData.TurretWithSeedingFrequency > 0 )
            constellation.TurretIDs.Add( loopShip.PrimaryKeyID );
        }

        seededShipsToApplyConstellationAngleTo.Add( loopShip );
      }
      else if ( loopDebrisType != DebrisType.None )
      {
        Debris loopDebris = Debris.Create( loopDebrisType, loopPoint, null, false );
        loopDebris.CurrentAngleRadians = Mat.DegreesToRadiansD( loopNode.RotationAngleDegrees );
        seededDebrisToApplyConstellationAngleTo.Add( loopDebris );
      }
    }

    int randomCenterDistanceFromOrigin = 300;

    // When JustUseOverrideCenterPointAsCombatCenter is false the override becomes the center
    // directly; when true, the override (if not ZeroZeroPoint) only seeds the random search,
    // otherwise CombatCenter does.
    if ( !JustUseOverrideCenterPointAsCombatCenter )
      constellation.CentralPoint = OverrideCenterPoint; //that way, things way out from origin are still out away from origin, but by a bit less
    ZenmevelPoint initialCenter =  (JustUseOverrideCenterPointAsCombatCenter && OverrideCenterPoint != ZenmevelPoint.ZeroZeroPoint) ? OverrideCenterPoint : Configuration.CombatCenter;
    // A random center is searched only while the center still equals ZeroZeroPoint.
    if ( constellation.CentralPoint == ZenmevelPoint.ZeroZeroPoint )
    {
      constellation.CentralPoint = initialCenter.GetRandomPointWithinDistance( World.Instance.CombatRandom, randomCenterDistanceFromOrigin - 900, randomCenterDistanceFromOrigin ); 
      //great, now lets make sure that we don't cause this new constellation to clip into another that exists

      int retryCountForCreatingNonClipping = 10;
      // Retries until nothing overlaps; two constellations overlap when their centers are closer
      // than the sum of their radii, so radii 915 and 800 at 1500 apart (1500 < 1715) forces a
      // redraw. Every 10 failures the distance bound grows by 100; the loop has no other exit.
      while ( true )
      {
        bool foundOne = false;
        for ( int i = 0; i < World.Instance.CurrentCombat.Constellations.Count; i++ )
        {
          Constellation loopConstellation = World.Instance.CurrentCombat.Constellations[i];
          if ( constellation.CentralPoint.GetDistanceTo( loopConstellation.CentralPoint, false ) < ( constellation.OverallRadius + loopConstellation.OverallRadius ) )
          {
            //ack!
            foundOne = true;
            break;
          }
        }

        if ( !foundOne )
          break;//yay!

        
        retryCountForCreatingNonClipping--;
        if ( retryCountForCreatingNonClipping <= 0 )
        {
          //hmm, tried 10 times and failed. increase the radius
          retryCountForCreatingNonClipping = 10;
          randomCenterDistanceFromOrigin += 100;
        }

        //redo with the new numbers
        constellation.CentralPoint = initialCenter.GetRandomPointWithinDistance( World.Instance.CombatRandom, randomCenterDistanceFromOrigin - 900, randomCenterDistanceFromOrigin );
      }

    }

    //distances set up. Lets actually set their locations to the center
    for ( int j = 0; j < seededShipsToApplyConstellationAngleTo.Count; j++ )
    {
      Ship loopShip = seededShipsToApplyConstellationAngleTo[j];
      // Adding the center to each origin-relative offset moves the whole group while keeping its
      // shape.
      loopShip.SetWorldLocation( loopShip.WorldLocation.x + constellation.CentralPoint.X, loopShip.WorldLocation.y + constellation.CentralPoint.Y );
    }
    for ( int j = 0; j < seededDebrisToApplyConstellationAngleTo.Count; j++ )
    {
      Debris loopDebris = seededDebrisToApplyConstellationAngleTo[j];
      // Debris keeps its node offset, now relative to the center.
      loopDebris.SetWorldLocation( loopDebris.WorldLocation.x + constellation.CentralPoint.X, loopDebris.WorldLocation.y + constellation.CentralPoint.Y );
    }

    // One angle for the whole constellation, so every object turns together.
    float overallRotationRadians = World.Instance.CombatRandom.NextFloat( 0, (float)ZenmevelMath.TWOPI );

    for ( int j = 0; j < seededShipsToApplyConstellationAngleTo.Count; j++ )
    {
      Ship loopShip = seededShipsToApplyConstellationAngleTo[j];
      // The facing gains the rotation, then the position is re-expressed as angle and distance
      // from the center, rotated, and set back at the same distance. This must follow the shift
      // above, because the center is the pivot.
      loopShip.CurrentAngleRadians = Mat.SafeAngleAddRadians( loopShip.CurrentAngleRadians, overallRotationRadians );
      double angleInRadians = Mat.DegreesToRadiansD( constellation.CentralPoint.GetAngleToDegrees( loopShip.WorldLocation ) );
      int distanceFromCenter = constellation.CentralPoint.GetDistanceTo( loopShip.WorldLocation, false );
      double newAngleInDegrees = Mat.RadiansToDegrees( (float)Mat.SafeAngleAddRadians( angleInRadians, overallRotationRadians ) );

      loopShip.SetWorldLocation( constellation.CentralPoint.GetPointAtAngleAndDistance( newAngleInDegrees, distanceFromCenter ).ToVector2() );
    }
    for ( int j = 0; j < seededDebrisToApplyConstellationAngleTo.Count; j++ )
    {
      Debris loopDebris = seededDebrisToApplyConstellationAngleTo[j];
      // Same rotation about the center, applied to debris.
      loopDebris.CurrentAngleRadians = Mat.SafeAngleAddRadians( loopDebris.CurrentAngleRadians, overallRotationRadians );
      double angleInRadians = Mat.DegreesToRadiansD( constellation.CentralPoint.GetAngleToDegrees( loopDebris.WorldLocation ) );
      int distanceFromCenter = constellation.CentralPoint.GetDistanceTo( loopDebris.WorldLocation, false );
      double newAngleInDegrees = Mat.RadiansToDegrees( (float)Mat.SafeAngleAddRadians( angleInRadians, overallRotationRadians ) );

      loopDebris.SetWorldLocation( constellation.CentralPoint.GetPointAtAngleAndDistance( newAngleInDegrees, distanceFromCenter ).ToVector2() );
    }

    // Registered last, so the overlap search above never compares this constellation with itself.
    World.Instance.CurrentCombat.Constellations.Add( constellation );
  }
  /// <summary>
  /// Nodes keep call order, and PlaceTemplate treats index 0 as the central ship's node.
  /// </summary>
  public ConstellationNode AddNode( ConstellationNodeType Type )
  {
    ConstellationNode result = ConstellationNode.Create( Type );
    Nodes.Add( result );
    return result;
  }
}
