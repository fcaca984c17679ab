/*
 * Draws the race relations screen as a singleton popup window, re-rendered each time
 * DoNonGUIRenderStuff runs. Each call draws a background image, the player crest, and every living
 * race's portrait, name and alliance icon. It also draws lines for the player's influence,
 * race-to-race attitudes, wars and alliances, and registers one-frame mouse zones that build
 * tooltips. Show initializes the window if needed and flags it for drawing; Close (also reached
 * through Cancel, the close button or a click outside the panel) clears that flag and
 * reinitializes the window. The hover callbacks set HoverRace and HoveringOverSelf, and the line
 * drawing and the default tooltip read them; both are cleared at the end of every
 * DoNonGUIRenderStuff call.
 */
using System;

public class RaceRelationsWindow : AbstractZenmevelWindow
{
  /// <summary>
  /// The only instance, since the constructor is private; every caller reaches the window through
  /// this field.
  /// </summary>
  public static RaceRelationsWindow Instance = new RaceRelationsWindow();

  /// <summary>
  /// Shared by every tooltip callback below; each callback resets it before appending and empties
  /// it again with GetStringAndResetForNextUpdate, so text from one hover never leaks into another.
  /// </summary>
  private static readonly ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();

  /// <summary>
  /// Fixes the window's look for its whole lifetime: it cannot be dragged, is drawn on a low
  /// world-map popup layer and uses no underlying box.
  /// </summary>
  private RaceRelationsWindow()
  {
    this.AllowsDragging = false;
    this.DrawLayer = global::DrawLayer.PreGUI_LowestWorldMapPopups;
    this.OverrideBackgroundStyle = Game.defPanelTextWhite;
    this.ToolbarTextCharacterSize = 14f;
    this.ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
    this.ShouldDrawUnderlyingBox = false;
  }

  protected override void SubclassReinitializeForNewGame()
  {
  }

  protected override void SubclassInit()
  {
  }

  public void Close()
  {
    this.ShouldBeDrawnNextGUIFrame = false;
    this.ReinitializeForNewGame(); //reset it entirely. We do this rather than just hiding it so that when we reshow it next time, only the stuff we care about will be enabled.
  }

  protected override bool SubclassPreRender()
  {
    // Picks a random light starfield background only while the index is still negative and the
    // menu list exists; once chosen, the index is kept for later frames.
    if ( DrawLightBackgroundIndex < 0 && Game.LightStarfieldMenus != null )
      DrawLightBackgroundIndex = Configuration.FrivolousRandom.Next( 0, Game.LightStarfieldMenus.Length );
    return base.SubclassPreRender();
  }

  public void Show()
  {
    // Initialization is lazy, so the first Show pays for Init and later calls skip it.
    if ( !this.HasInitialized )
      this.Init();
    this.PopulateData();
    this.ShouldBeDrawnNextGUIFrame = true;
  }

  private void PopulateData()
  {
  }

  public void HandleNotificationOfChangeFromAbilityProcessing()
  {
    this.PopulateData();
  }

  /// <summary>
  /// Cancel closes the window and returns true to mark the key as handled; every other bind returns
  /// false so it can be handled elsewhere.
  /// </summary>
  protected override bool CustomHandleKeyboard(KeyBind Bind)
  {
    switch ( Bind )
    {
      case KeyBind.Cancel:
        this.Close();
        return true;
    }
    return false;
  }

  public override bool DoBlockingWindowNonGUIRenderLogic( UnityRenderer R )
  {
    return false;
  }

  /// <summary>
  /// Set by a race crest's hover callback and read by the line drawing to show only that race's
  /// lines; reset to null at the end of DoNonGUIRenderStuff.
  /// </summary>
  private RaceState HoverRace = null;
  /// <summary>
  /// Set by the player crest's hover callback; while true, race-to-race attitude lines and the
  /// default tooltip are skipped.
  /// </summary>
  private bool HoveringOverSelf = false;

  /// <summary>
  /// Loaded on the first draw and then reused, so the image is fetched from disk only once.
  /// </summary>
  private GameImage imgRaceRelationsMiddleGround = null;

  public override void DoNonGUIRenderStuff( UnityRenderer R )
  {
    // One anchor point, in 1024x720 inner-layout terms, shared by every tooltip raised this frame
    // so that all of them appear in the same place.
    ZenmevelPoint tooltipLocation = Game.Instance.GetOffsetBasedOn1024x720Display_Inner_ShiftLeft( 270, 680, 200 );
    if ( this.imgRaceRelationsMiddleGround == null )
      this.imgRaceRelationsMiddleGround = Game.Instance.LoadImage( "Misc/ExtraGUIParts/RaceRelations", 1920, CompressionType.AlwaysCompressed, UnityEngine.TextureWrapMode.Clamp );
    ZenmevelPoint offset = Game.Instance.GetOffsetBasedOn1920x1080Display_Outer( 0, 0 );
    // Alpha runs from 0.5 to 1: with BackgroundAlpha 0 the image is half transparent, and with
    // BackgroundAlpha 1 it is 0.5 + 0.5 = 1, fully opaque.
    R.DrawImage( this.imgRaceRelationsMiddleGround, offset.X, offset.Y, ColorMath.FromAlphaAndColor( ColorMath.White, 0.5f + Game.BackgroundAlpha / 2f ), ShaderType.Normal, 0f, 0f, DrawFrom.UpperLeftScreen, global::DrawLayer.RaceRelations_LinesBySeries );

    {
      ZenmevelPoint PlayerCrestOffset = GetOffsetForPlayerCrest();

      //this could screw up ToolTips, double drawing the crest? but it looks JUST so much nicer

      R.DrawImage( Game.imgPlayerOwnedCrest, PlayerCrestOffset.X, PlayerCrestOffset.Y, DrawFrom.CenterScreen, global::DrawLayer.RaceRelations_Crests );
      // When the hover callback has marked this crest as the button image, four extra draws stack
      // on top of it as a highlight.
      if ( Game.Instance.ButtonImageToDrawTwice == Game.imgPlayerOwnedCrest )
      {
        R.DrawImage( Game.imgPlayerOwnedCrest, PlayerCrestOffset.X, PlayerCrestOffset.Y, DrawFrom.CenterScreen, global::DrawLayer.RaceRelations_Crests );
        R.DrawImage( Game.imgPlayerOwnedCrest, PlayerCrestOffset.X, PlayerCrestOffset.Y, DrawFrom.CenterScreen, global::DrawLayer.RaceRelations_Crests );
        R.DrawImage( Game.imgPlayerOwnedCrest, PlayerCrestOffset.X, PlayerCrestOffset.Y, DrawFrom.CenterScreen, global::DrawLayer.RaceRelations_Crests );
        R.DrawImage( Game.imgPlayerOwnedCrest, PlayerCrestOffset.X, PlayerCrestOffset.Y, DrawFrom.CenterScreen, global::DrawLayer.RaceRelations_Crests );
      }

      // The zone is the crest sprite's full rectangle: its upper-left corner is the center minus
      // half the width and half the height.
      Game.Instance.AddMouseZone_ThisFrameOnly( PlayerCrestOffset.X - Game.imgPlayerOwnedCrest.SpriteHalfWidth, PlayerCrestOffset.Y - Game.imgPlayerOwnedCrest.SpriteHalfHeight, Game.imgPlayerOwnedCrest.SpriteWidth, Game.imgPlayerOwnedCrest.SpriteHeight, delegate( ZenmevelMouseInput input )
      {
        tooltipBuffer.EnsureResetForNextUpdate();

        tooltipBuffer.Add( Language.Current.GetValue( "RaceRelationsPlayerLine" ) ).Add( "\n" );

        tooltipBuffer.Add( Language.Current.GetValue( "RaceRelationsInfluencePrefix" ) );
        // Adds one influence line for each race DoForRacesMeeting yields, skipping races that are
        // no longer alive.
        World.Instance.DoForRacesMeeting( null, delegate( RaceState otherRace )
        {
          if ( !otherRace.GetIsStillAlive( true ) )
            return;

          string influenceString = otherRace.GetInfluenceString();
          tooltipBuffer.Add( "\n" ).Add( string.Format( Language.Current.GetValue( "RaceRelationsInfluenceLine" ), otherRace.TypeData.Name, influenceString ) );
        } );

        ZenmevelGUIManager.Instance.AddLineToNextTooltip( tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal, tooltipLocation.X, tooltipLocation.Y, TooltipAnchoringType.Up );

        // Marks the crest for the stacked highlight and flags the self-hover, which suppresses
        // race-to-race lines and the default tooltip.
        Game.Instance.ButtonImageToDrawTwice = Game.imgPlayerOwnedCrest;
        this.HoveringOverSelf = true;

        // The first unhandled left press swaps this window for the attitude bar graph, with
        // RaceType.None standing for the player.
        if ( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
        {
          this.Close();
          RaceAttitudeBarGraphWindow.Instance.Show( RaceType.None );
        }

        return true;
      } );

      // Draws player-to-race influence lines. Nothing is drawn once any race is hovered, and dead
      // races and those in the Neutral influence range are skipped.
      World.Instance.DoForRacesMeeting( null, delegate( RaceState otherRace )
      {
        if ( this.HoverRace != null )
          return;
        if ( !otherRace.GetIsStillAlive( true ) )
          return;
        InfluenceRangeType InfluenceRange = InfluenceRangeTypeData.GetRangeFor( otherRace.Influence );
        if ( InfluenceRange == InfluenceRangeType.Neutral )
          //don't even draw it
          return;
        ZenmevelPoint raceOffset = GetOffsetForRaceCrest( otherRace.TypeData.Type );

        ZenmevelPoint playerOffset = PlayerCrestOffset;

        // When both endpoints share a Y, the one further left gets 2 added to its Y, so the line
        // always has a slight tilt.
        if ( playerOffset.Y == raceOffset.Y )
        {
          if ( playerOffset.X < raceOffset.X )
            playerOffset.Y += 2;
          else
            raceOffset.Y += 2;
        }

        // Average of the two endpoints, where the stretched line image is centered; for crests at
        // X 966 and 732 the midpoint X is 849.
        ZenmevelPoint midPoint = playerOffset;
        midPoint.X += raceOffset.X;
        midPoint.Y += raceOffset.Y;
        midPoint.X /= 2;
        midPoint.Y /= 2;

        double Angle = Mat.AngleBetweenPointsDegreesDouble( playerOffset, raceOffset );
        // One image centered at the midpoint, rotated by the angle between the points and
        // stretched to their distance, with tiled UVs so the pattern repeats instead of smearing.
        R.DrawImage( InfluenceRange.GetData().RelationLineImage, midPoint.X, midPoint.Y, ColorMath.White, ShaderType.Normal, (float)Angle, 0, false, false, 0, 0, (float)Mat.ApproxDistanceBetweenPointsFast( playerOffset, raceOffset ), (float)InfluenceRange.GetData().RelationLineImage.SpriteHeight, false, UVUseType.ExtendedTiled, DrawFrom.CenterScreen, global::DrawLayer.RaceRelations_LinesBySeries );
      } );
      // For each living race: draws its portrait, name and alliance icon, adds its hover zone,
      // then draws its lines to the other races.
      World.Instance.DoForRacesMeeting( null, delegate( RaceState race )
      {
        if (!race.GetIsStillAlive(true))
          return;
        ZenmevelPoint raceOffset = GetOffsetForRaceCrest( race.TypeData.Type );
        R.DrawImage( race.TypeData.Portrait, raceOffset.X, raceOffset.Y, DrawFrom.CenterScreen, global::DrawLayer.RaceRelations_Crests );
        if ( Game.Instance.ButtonImageToDrawTwice == race.TypeData.Portrait )
        {
          R.DrawImage( race.TypeData.Portrait, raceOffset.X, raceOffset.Y, DrawFrom.CenterScreen, global::DrawLayer.RaceRelations_Crests );
          R.DrawImage( race.TypeData.Portrait, raceOffset.X, raceOffset.Y, DrawFrom.CenterScreen, global::DrawLayer.RaceRelations_Crests );
          R.DrawImage( race.TypeData.Portrait, raceOffset.X, raceOffset.Y, DrawFrom.CenterScreen, global::DrawLayer.RaceRelations_Crests );
          R.DrawImage( race.TypeData.Portrait, raceOffset.X, raceOffset.Y, DrawFrom.CenterScreen, global::DrawLayer.RaceRelations_Crests );
        }
        string nameString = race.TypeData.Name;
        BitmapFontType nameStringFont = BitmapFontType.EarthADGradientColored;
        float nameStringSize = 16;
        ZenmevelSize outputSize = R.MeasureSpriteText( nameString, nameStringFont, nameStringSize );
        // The name is centered horizontally on the crest, and its vertical center sits on the
        // portrait's bottom edge.
        R.DrawSpriteText( nameString,
          raceOffset.X - outputSize.Width / 2,
          raceOffset.Y + race.TypeData.Portrait.SpriteHalfHeight - outputSize.Height/2,
          nameStringSize, race.TypeData.Color, nameStringFont, DrawIn.ScreenUnits, global::DrawLayer.RaceRelations_RaceNames );
        if ( race.CurrentAlliance != AllianceType.None )
        {
          GameImage AllianceIcon = race.CurrentAlliance.GetData().Icon32;
          // Drawn from center at the portrait's upper-left corner, so the icon overlaps that
          // corner.
          R.DrawImage( AllianceIcon, raceOffset.X - race.TypeData.Portrait.SpriteWidth/2, raceOffset.Y - race.TypeData.Portrait.SpriteHeight/2, DrawFrom.CenterScreen, global::DrawLayer.RaceRelations_Crests );
        }
        ZenmevelRectangle rect = new ZenmevelRectangle();
        rect.X = raceOffset.X - race.TypeData.Portrait.SpriteHalfWidth;
        rect.Y = raceOffset.Y - race.TypeData.Portrait.SpriteHalfHeight;
        rect.Width = race.TypeData.Portrait.SpriteWidth;
        rect.Height = race.TypeData.Portrait.SpriteHeight;
        RaceState raceForDelegate = race;
        Game.Instance.AddMouseZone_ThisFrameOnly( rect, delegate( ZenmevelMouseInput input )
        {
          // The tooltip lists the name, then an alliance line (Federation in light green, any
          // other alliance in light purple, with white restored afterwards), then influence, then
          // this race's attitude toward every other living race except itself.
          tooltipBuffer.EnsureResetForNextUpdate();

          tooltipBuffer.Add( raceForDelegate.TypeData.Name );
          if ( raceForDelegate.CurrentAlliance != AllianceType.None )
          {
            string allianceColor;
            if ( raceForDelegate.CurrentAlliance == AllianceType.Federation )
              allianceColor = ColorMath.LightGreenStringForContracts;
            else
              allianceColor = ColorMath.LightPurpleString;
            tooltipBuffer.Add( "\n" ).Add( allianceColor ).Add( string.Format( Language.Current.GetValue( "RaceAlliance" ), raceForDelegate.CurrentAlliance.GetData().Name ) ).Add( ColorMath.WhiteString );
          }
          string influenceString = raceForDelegate.GetInfluenceString();
          tooltipBuffer.Add( "\n" ).Add( string.Format( Language.Current.GetValue( "RaceInfluence" ), influenceString ) );

          tooltipBuffer.Add( "\n" ).Add( Language.Current.GetValue( "AttitudesPrefix" ) );
          World.Instance.DoForRacesMeeting( null, delegate( RaceState otherRace )
          {
            if ( otherRace == raceForDelegate )
              return;
            if ( !otherRace.GetIsStillAlive( true ) )
              return;
            string attitudeString = raceForDelegate.GetAttitudeString( otherRace.TypeData.Type );
            tooltipBuffer.Add( "\n" ).Add( string.Format( Language.Current.GetValue( "AttitudesLine" ), otherRace.TypeData.Name, attitudeString ) );
          } );

          ZenmevelGUIManager.Instance.AddLineToNextTooltip( tooltipBuffer.GetStringAndResetForNextUpdate(), TooltipLinePriorityType.Normal, tooltipLocation.X, tooltipLocation.Y, TooltipAnchoringType.Up );

          // Highlights the hovered portrait and records the race so that only its lines are drawn.
          Game.Instance.ButtonImageToDrawTwice = race.TypeData.Portrait;
          this.HoverRace = raceForDelegate;

          if ( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
          {
            this.Close();
            // Opens the bar graph focused on this race's type.
            RaceAttitudeBarGraphWindow.Instance.Show( race.TypeData.Type );
          }

          return true;
        } );
        World.Instance.DoForRacesMeeting( null, delegate( RaceState otherRace )
        {
          // Self-hover draws only influence lines, which are handled in the loop above.
          if ( this.HoveringOverSelf )
            //we go to a different function for when we're drawing the lines from self
            return;
          // While a race is hovered, only pairs that include that race get lines.
          if ( this.HoverRace != null && this.HoverRace != race && this.HoverRace != otherRace )
            //late addition; we just don't care about it if we're hovering on something else
            return;
          // Enum order picks one direction per pair: for types A < B the pair is drawn only when
          // race is A, so each line is drawn once.
          if ( otherRace.TypeData.Type <= race.TypeData.Type )
            return; //only draw one of them
          if ( !otherRace.GetIsStillAlive( true ) )
            return;
          // Attitudes can differ by direction, so both sides are reduced to ranges separately.
          AttitudeRangeType attitudeFromThisRace = AttitudeRangeTypeData.GetRangeFor( race.GetAttitude( otherRace.TypeData.Type ) );
          AttitudeRangeType attitudeFromOtherRace = AttitudeRangeTypeData.GetRangeFor( otherRace.GetAttitude( race.TypeData.Type ) );

          ZenmevelPoint thisRaceOffset = GetOffsetForRaceCrest( race.TypeData.Type );
          ZenmevelPoint otherRaceOffset = GetOffsetForRaceCrest(otherRace.TypeData.Type);

          // Same tilt rule as the influence lines: on a shared Y, the left endpoint's Y grows by
          // 2.
          if (thisRaceOffset.Y == otherRaceOffset.Y)
          {
            if (thisRaceOffset.X < otherRaceOffset.X)
              thisRaceOffset.Y += 2;
            else
              otherRaceOffset.Y += 2;
          }

          ZenmevelPoint midPoint = thisRaceOffset;
          midPoint.X += otherRaceOffset.X;
          midPoint.Y += otherRaceOffset.Y;
          midPoint.X /= 2;
          midPoint.Y /= 2;

          double Angle = Mat.AngleBetweenPointsDegreesDouble(thisRaceOffset, otherRaceOffset);

          // War and alliance lines are drawn before the neutral check, so they appear even when
          // both attitudes are neutral. War is red and alliance is blue, both 5 wide; a pair can
          // get both.
          if (race.GetIsAttacking(otherRace) || otherRace.GetIsAttacking(race))
          {
            R.DrawLineAngled((float)thisRaceOffset.X, (float)thisRaceOffset.Y, (float)otherRaceOffset.X, (float)otherRaceOffset.Y, 5, ColorMath.LightRed, AnchorLocation.Length, DrawIn.ScreenUnits, global::DrawLayer.RaceRelations_LinesBySeries);
          }
          if (race.CurrentAlliance != AllianceType.None && race.CurrentAlliance == otherRace.CurrentAlliance)
          {
            R.DrawLineAngled((float)thisRaceOffset.X, (float)thisRaceOffset.Y, (float)otherRaceOffset.X, (float)otherRaceOffset.Y, 5, ColorMath.LightBlue, AnchorLocation.Length, DrawIn.ScreenUnits, global::DrawLayer.RaceRelations_LinesBySeries);
          }


          if (attitudeFromThisRace == AttitudeRangeType.Neutral && attitudeFromOtherRace == AttitudeRangeType.Neutral)
            // don't draw the line if there's no attitude there
            return;

          // Matching ranges need only one full-length line between the two crests.
          if ( attitudeFromThisRace == attitudeFromOtherRace )
            R.DrawImage( attitudeFromThisRace.GetData().RelationLineImage, midPoint.X, midPoint.Y, ColorMath.White, ShaderType.Normal, (float)Angle, 0, false, false, 0, 0, (float)Mat.ApproxDistanceBetweenPointsFast(thisRaceOffset, otherRaceOffset), (float)attitudeFromThisRace.GetData().RelationLineImage.SpriteHeight, false, UVUseType.ExtendedTiled, DrawFrom.CenterScreen, global::DrawLayer.RaceRelations_LinesBySeries );
          else
          {
            //need to render it as a combo line that we draw offset to both the left and right, to show the attitudes in a manner visually distinct from attitudes drawing the same way
            ZenmevelPoint halfway = thisRaceOffset;
            halfway.X += midPoint.X;
            halfway.Y += midPoint.Y;
            halfway.X /= 2;
            halfway.Y /= 2;
            ZenmevelPoint jointhalfway = midPoint;
            jointhalfway.X += otherRaceOffset.X;
            jointhalfway.Y += otherRaceOffset.Y;
            jointhalfway.X /= 2;
            jointhalfway.Y /= 2;
            int offsetX = 0;
            if ( otherRaceOffset.Y == thisRaceOffset.Y )
            {
              if ( otherRaceOffset.X > thisRaceOffset.X )
                offsetX += 5;
              else
                offsetX -= 5;
            }
            int offsetY = 0;
            if ( otherRaceOffset.X == thisRaceOffset.X )
            {
              if ( otherRaceOffset.Y > thisRaceOffset.Y )
                offsetY += 5;
              else
                offsetY -= 5;
            }
            // This race's half runs from its crest to the midpoint, using the same angle as the
            // full line.
            R.DrawImage( attitudeFromThisRace.GetData().RelationLineImage, halfway.X + offsetX, halfway.Y + offsetY, ColorMath.White, ShaderType.Normal, (float)Angle, 0, false, false, 0, 0, (float)Mat.ApproxDistanceBetweenPointsFast( thisRaceOffset, midPoint ), (float)attitudeFromThisRace.GetData().RelationLineImage.SpriteHeight, false, UVUseType.ExtendedTiled, DrawFrom.CenterScreen, global::DrawLayer.RaceRelations_LinesBySeries );
            // The other race's half runs from the midpoint to its crest and uses that race's
            // attitude image.
            R.DrawImage( attitudeFromOtherRace.GetData().RelationLineImage, jointhalfway.X - offsetX, jointhalfway.Y - offsetY, ColorMath.White, ShaderType.Normal, (float)Angle, 0, false, false, 0, 0, (float)Mat.ApproxDistanceBetweenPointsFast( midPoint, otherRaceOffset ), (float)attitudeFromOtherRace.GetData().RelationLineImage.SpriteHeight, false, UVUseType.ExtendedTiled, DrawFrom.CenterScreen, global::DrawLayer.RaceRelations_LinesBySeries );
          }
        } );
      } );

      // Centered near the top of the 1024x720 inner layout, autosized within a 1000-unit width.
      ZenmevelPoint titleTextOffset1 = Game.Instance.GetOffsetBasedOn1024x720Display_Inner( 512, 5 );
      R.DrawSpriteTextAutosized( Language.Current.GetValue("Header_RaceRelations"), titleTextOffset1.X, titleTextOffset1.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.EarthADGradientColored, 18, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, global::DrawLayer.GUI_LowestFreestandingStuff );

      ZenmevelPoint closeOffset = Game.Instance.GetOffsetBasedOn1024x720Display_Inner( 977, -1 );
      // The first handler highlights the close button and closes on the first unhandled left
      // press. The second closes on a press outside a 1024x720 box centered on the screen: with
      // ActualWidth 1920, a click at X 300 gives |960 - 300| = 660 > 512 and closes. Both handlers
      // always return true.
      Game.Instance.EnableStandardCloseButton( R, closeOffset.X, closeOffset.Y, delegate( ZenmevelMouseInput input )
      {
        Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
        if ( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
        {
          this.Close();
          return true;
        }
        else
          return true;
      }, delegate( ZenmevelMouseInput input )
      {
        if ( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
        {
          int xPos = Math.Abs( Game.Instance.ActualWidth / 2 - input.ScreenPoint.X );
          if ( xPos > 512 )
          {
            this.Close();
            return true;
          }
          int yPos = Math.Abs( Game.Instance.ActualHeight / 2 - input.ScreenPoint.Y );
          if ( yPos > 360 )
          {
            this.Close();
            return true;
          }
        }
        return true;
      } );
    }

    // The default tooltip appears only when no crest was hovered during this call.
    if (this.HoverRace == null && !this.HoveringOverSelf)
      ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("RaceRelations_DefaultTooltip"), TooltipLinePriorityType.Normal, tooltipLocation.X, tooltipLocation.Y, TooltipAnchoringType.Up, 130);
    // Clearing here means hover state never carries into the next call; the callbacks must set it
    // again each frame.
    this.HoverRace = null;
    this.HoveringOverSelf = false;
  }

  private ZenmevelPoint GetOffsetForPlayerCrest()
  {
    // Fixed position in the 1920x1080 outer layout, scaled by Game to the actual display.
    return Game.Instance.GetOffsetBasedOn1920x1080Display_Outer(966, 263);
  }

  /// <summary>
  /// Fixed crest positions for eight race types in 1920x1080 outer-layout terms; the influence and
  /// attitude lines use the same positions, so moving a crest moves its lines too.
  /// </summary>
  private ZenmevelPoint GetOffsetForRaceCrest( RaceType Race )
  {
    switch ( Race )
    {
      case RaceType.Skylaxian:
        return Game.Instance.GetOffsetBasedOn1920x1080Display_Outer( 732, 344 );

      case RaceType.Andor:
        return Game.Instance.GetOffsetBasedOn1920x1080Display_Outer( 1180, 344 );

      case RaceType.Boarine:
        return Game.Instance.GetOffsetBasedOn1920x1080Display_Outer( 612, 498 );

      case RaceType.Peltian:
        return Game.Instance.GetOffsetBasedOn1920x1080Display_Outer( 1312, 498 );

      case RaceType.Acutian:
        return Game.Instance.GetOffsetBasedOn1920x1080Display_Outer( 676, 690 );

      case RaceType.Evuck:
        return Game.Instance.GetOffsetBasedOn1920x1080Display_Outer( 1244, 690 );

      case RaceType.Thoraxian:
        return Game.Instance.GetOffsetBasedOn1920x1080Display_Outer( 860, 815 );

      case RaceType.Burlust:
        return Game.Instance.GetOffsetBasedOn1920x1080Display_Outer( 1060, 815 );

    }
    // Any other race type falls back to the zero point, so its crest and lines would be placed at
    // the origin.
    return ZenmevelPoint.ZeroZeroPoint;
  }
}
