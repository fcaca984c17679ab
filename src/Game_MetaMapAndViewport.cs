/*
 * Draws the strategic metamap each frame and keeps the camera state that drawing and mouse
 * hit-testing depend on. RecalculateViewport is the hub: it may recenter on the player, soft-pan
 * during combat turns, clamp the center through ClampViewportCenter, derive the viewport size from
 * zoom, and then refresh the mouse world point. DrawMetaMap uses that world point to pick hovered
 * nodes. Zoom changes go through SetZoomWithSpeed and SetZoomInner, which clamp zoom between
 * MaxZoom and 1 before recalculating. The AddMouse* methods add screen zones and listeners to
 * per-frame lists on the Game instance, and DrawDebugText builds a throttled diagnostic overlay.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using System.Text;
using UnityEngine;

public partial class Game
{
    /// <summary>
    /// Draws the main context for the metamap, including the forces.
    /// </summary>
    /// <param name="hasOpenWindowOrMouseIsOverWindow"></param>
    private void DrawMetaMap(bool hasOpenWindowOrMouseIsOverWindow)
    {
      // The center limits are zeroed at the start of every metamap draw. ClampViewportCenter sets
      // them again from the current spot and reaches, except when it returns early in combat with
      // no player ship.
      this.MaxViewportCenterX = 0;
      this.MinViewportCenterX = 0;
      this.MaxViewportCenterY = 0;
      this.MinViewportCenterY = 0;

      ZenmevelRectangle beyondViewportRect = this.ViewportRectangle;
      beyondViewportRect.X -= 150;
      beyondViewportRect.Width += 300;
      beyondViewportRect.Y -= 150;
      beyondViewportRect.Height += 300;

      // Zoom is raised to at least MaxZoom, which is 0.35 while the metamap is drawn. Assigning
      // the field directly skips RecalculateViewport, so the viewport size follows the new zoom
      // only at the next recalculation.
      if (this.Zoom < Game.MaxZoom)
        this.zoom = Game.MaxZoom;

      if (!imgStarfield.CheckIfNeedsToLoad())
      {
        // The starfield is tiled across exactly the visible viewport. The negated viewport
        // position is passed as the UV offset, so the pattern stays fixed in world space as the
        // camera pans.
        this.renderer.DrawImage(imgStarfield,
          ViewportRectangle.X, ViewportRectangle.Y, ColorMath.White, ShaderType.Normal, 0f, 0f, false, false,
          -ViewportRectangle.X, -ViewportRectangle.Y,
          ViewportRectangle.Width, ViewportRectangle.Height,
          false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftGameUnits,
          DrawLayer.Skybox);
      }
      
      // HUD elements are drawn in screen space, so the zoom transform is lifted around them. It
      // must be reapplied before any world-space drawing below.
      this.ApplyNoZoomTransform();
        if (!Instance.GetIsMainGameInterfaceDisabled())
        {
            Instance.RenderMetamapHUD(renderer);
            Instance.RenderBleatTicker(renderer);
            Instance.RenderSolarMapQuestHeaderBar(renderer);
        }
        this.ApplyZoomTransform();

        World world = World.Instance;
      int x, y;

        // In observer mode, clicking to attack armadas is turned off. The first hotzone loop then
        // only picks dockable nodes.
        if (world.EnabledConducts.Contains(ConductType.ObserverMode))
            world.AllowClickToAttackArmadas = false;

      //METAMAP NODE HOTZONES
      if (!Instance.GetIsMouseBlocked())
      {
        //this is for the docks
        for ( int i = 0; i < world.AllMetaMapNodes.Count; i++ )
        {
          // In this loop a node qualifies if it is drawn, is not an HQ node, and is either
          // dockable or a fleet node while click-to-attack is allowed. The field is only assigned
          // on a match and never cleared here, and a later match in list order overwrites an
          // earlier one, so the last qualifying node wins.
          MetaMapNode MMN = world.AllMetaMapNodes[i];
          if ( MMN.CalculateShouldDraw() && !MMN.TypeData.IsHQNode )
          {
            if ( MMN.TypeData.IsDockableNode ||
                ( world.AllowClickToAttackArmadas &&
                MMN.TypeData.IsFleetNode ) )
            {
              // A positive radius means a circular hit test around the node's center, using the
              // fast approximate distance. A radius of zero or less falls back to the node's
              // bounds rectangle. For example, with radius 40 and the mouse 55 units from the
              // center, the node is skipped.
              Int32 effectiveRadius = MMN.GetEffectiveRadius();
              if ( effectiveRadius > 0 &&
                  Mat.ApproxDistanceBetweenPointsFast( MMN.Bounds.CalculateCenterPoint(), ZenmevelMouseInput.Instance.WorldPoint, effectiveRadius ) > effectiveRadius )
                continue;
              if ( effectiveRadius <= 0 &&
                  !MMN.Bounds.ContainsPoint( ZenmevelMouseInput.Instance.WorldPoint ) )
                continue;

              Instance.MetaMapNodeBeingHoveredOver_DockableOnly = MMN;
            }
          }
        }

        //in this case, it's important that we do the tooltips on top of this, so we can be prettier
        for ( int i = 0; i < world.AllMetaMapNodes.Count; i++ )
        {
          // This second pass chooses the tooltip node independently of the dock pass. Fleet nodes
          // are included only when AllowHoveringOverArmadas is set, and the last matching node in
          // list order wins.
          MetaMapNode MMN = world.AllMetaMapNodes[i];
          if ( MMN.CalculateShouldDraw() && !MMN.TypeData.IsHQNode )
          {
            if ( world.AllowHoveringOverArmadas ||
                !MMN.TypeData.IsFleetNode )
            {
              Int32 effectiveRadius = MMN.GetEffectiveRadius();
              if ( effectiveRadius > 0 &&
                  Mat.ApproxDistanceBetweenPointsFast( MMN.Bounds.CalculateCenterPoint(), ZenmevelMouseInput.Instance.WorldPoint, effectiveRadius ) > effectiveRadius )
                continue;
              if ( effectiveRadius <= 0 &&
                  !MMN.Bounds.ContainsPoint( ZenmevelMouseInput.Instance.WorldPoint ) )
                continue;

              //if it's in the middle of a fight, then we need to not
              //show the tooltip
              if ( MMN.TypeData.IsFleetNode &&
                  MMN.ScheduledAutoResolveCombatWithNodeID != -1 )
              {
                MetaMapNode opponent = MMN.GetNodeIsAutoresolvingAgainst();
                if ( opponent != null )
                  continue;
              }

              Instance.MetaMapNodeBeingHoveredOver_Tooltip = MMN;
            }
          }
        }
      }

      // The tooltip is rendered after both hotzone passes, so it reflects the final choice for
      // this frame. It may also be a node kept from earlier frames, because the passes never clear
      // the field.
      if ( Instance.MetaMapNodeBeingHoveredOver_Tooltip != null )
        Instance.MetaMapNodeBeingHoveredOver_Tooltip.RenderTooltipForThisNode();

      // The fast-forward notice is shown only when no other solar-map tooltip text was queued and
      // the mouse is not inside a GUI window. The second format argument is the month count times
      // 20. For example, 2.5 months formats as "2.5" and "50.0".
      if ( world.RemainingMonthsToSuperFastForwardAfterContract > 0f &&
          this.SolarMapTooltipTextForStandardAnchoring == "" &&
          !ZenmevelMouseInput.Instance.InsideGUIWindow )
      {
        this.SolarMapTooltipTextForStandardAnchoring =
            string.Format(
                Language.Current.GetValue(
                    "RemainingMonthsToSuperFastForwardAfterContract_Tooltip" ),
                    world.RemainingMonthsToSuperFastForwardAfterContract.ToString( "0.0" ),
                    (world.RemainingMonthsToSuperFastForwardAfterContract * 20f).ToString( "0.0" ) );
      }
      // Queued text is handed to the tooltip manager at the stored anchor point and then cleared.
      // Any caller that wants the tooltip to persist must set the text again every frame.
      if ( this.SolarMapTooltipTextForStandardAnchoring != "" )
      {
        ZenmevelGUIManager.Instance
            .AddLineToNextTooltip(
                this.SolarMapTooltipTextForStandardAnchoring,
                TooltipLinePriorityType.Normal, this.SolarMapTooltipX, this.SolarMapTooltipY,
                TooltipAnchoringType.BottomLeftAlign, 600 );
        this.SolarMapTooltipTextForStandardAnchoring = "";
      }

      // The background image is placed so that its center lands on point (1576, 640), the same
      // spot ClampViewportCenter uses on the map. For example, a 3552-wide sprite gives x = -(3552
      // - 3152) / 2 = -200.
      GameImage bgImage = world.SolarMapBackground.GetData().Image;
      if ( bgImage != null &&
          !bgImage.CheckIfNeedsToLoad() )
      {
        x = -( bgImage.SpriteWidth - 3152 ) / 2;
        y = -( bgImage.SpriteHeight - 1280 ) / 2;
        this.renderer.DrawImage( bgImage, x, y,
            DrawFrom.UpperLeftGameUnits, DrawLayer.MetaMapBackground );
      }

      if (world.AnimatingMetamapMovement_DistanceRemaining > 0f)
      {
        // The moving armada icon is placed on the line from the target back toward the origin, at
        // the remaining distance. It is found by flipping the origin-to-target angle by 180
        // degrees and stepping that far from the target. When the remaining distance reaches zero,
        // the icon is no longer drawn.
        float angle = world.AnimatingMetamapMovement_Origin.GetAngleToDegrees(world.AnimatingMetamapMovement_Target);
        float flipped = Mat.SafeAngleAddDegrees(angle, 180);
        ZenmevelPoint showAt = world.AnimatingMetamapMovement_Target
            .GetPointAtAngleAndDistance( flipped, world.AnimatingMetamapMovement_DistanceRemaining );
        // NextHueShift is set right before the HSV-shaded draw that consumes it. The sprite is
        // drawn at half scale and rotated by the travel angle plus 90 degrees.
        this.renderer.NextHueShift = .35f;
        this.renderer.DrawImageScaled(ArmadaType.Normal.GetData().ImagesByRace[RaceType.None],
            showAt.X, showAt.Y, ColorMath.White, ShaderType.HSV, (float)Mat.SafeAngleAddDegrees(90, angle), 0f, .5f,
            DrawFrom.CenterGameUnits, DrawLayer.MetaMapNodeDecorationsBySeries );
      }

      // The profiling sample wraps only the node render loop. Its start and stop labels must
      // match, and both are skipped below profiling level 1.
      if ((int)World.DoProfilingLevel >= 1)
        World.ProfilingStopwatchSet.StartRecordingAgainstSample( "DrawMetaMap:AllMetaMapNodes" );
      for ( int i = 0; i < world.AllMetaMapNodes.Count; i++ )
      {
        MetaMapNode MMN = world.AllMetaMapNodes[i];
        if ( !MMN.CalculateShouldDraw() )
          continue;

        MMN.RenderNode( this.renderer, hasOpenWindowOrMouseIsOverWindow );
      }
      if ((int)World.DoProfilingLevel >= 1)
        World.ProfilingStopwatchSet.StopRecordingAgainstCurrentSample( "DrawMetaMap:AllMetaMapNodes" );

      if ( Instance.DebugRanges )
      {
        // Collision ranges are drawn with the zoom transform lifted, and the transform is restored
        // afterwards. Any world drawing after this block still gets the zoom.
        this.ApplyNoZoomTransform();
        for ( int i = 0; i < world.AllMetaMapNodes.Count; i++ )
        {
          MetaMapNode MMN = world.AllMetaMapNodes[i];
          if ( !MMN.CalculateShouldDraw() )
            continue;

          MMN.DebugRenderCollisionRanges( this.renderer );
        }
        this.ApplyZoomTransform();
      }
    }

    public bool GetIsMainGameInterfaceDisabled()
    {
      // The main interface counts as disabled exactly when DisableGUI is set. DrawMetaMap uses
      // this to skip the HUD, bleat ticker and quest header bar.
      if (this.DisableGUI)
        return true;

      return false;
    }

    private void Helper_AddNavButton( UnityRenderer R, ref int x, int y, int spaceBetweenButtons,
      GameImage image, string debugText, bool isDim, RawGUIMouseEventHandler buttonDelegate, DrawLayer Layer )
    {
      // The clickable zone is offset 8 units right of x and is 85 by 40. A dim button passes a
      // null handler, which the doc comments describe as a zone that blocks the mouse without
      // acting.
      Instance
        .AddMouseZone_ThisFrameOnly( x + 8, y,
            85, 40, isDim ? null : buttonDelegate );
      // Dim buttons are drawn with half-alpha white, and active ones with full white.
      Color color = isDim ? ColorMath.WhiteHalfA : ColorMath.White;
      R.DrawImage( image,
        x - 23, y - 12, color,
        ShaderType.Normal, 0f, 0f,
        DrawFrom.UpperLeftScreen, Layer );
      R.DrawSpriteText( debugText, x + 2, y - 3, 13f, ColorMath.White,
        BitmapFontType.EarthADGradient, DrawIn.ScreenUnits,
        Layer );
      // x is passed by ref and advanced by the spacing, so consecutive calls lay buttons out left
      // to right without the caller tracking positions.
      x += spaceBetweenButtons;
    }

    #region Add Zones and Listeners
    /// <summary>
    /// Convenience overload for AddMouseBlockingZone_ThisFrameOnly
    /// </summary>
    /// <param name="Rect"></param>
    /// <returns></returns>
    public void AddMouseBlockingZone_ThisFrameOnly( ZenmevelRectangle Rect )
    {
      // The rectangle is unpacked into the integer overload.
      this.AddMouseBlockingZone_ThisFrameOnly( Rect.X, Rect.Y, Rect.Width, Rect.Height );
    }
    /// <summary>
    /// Use this if the area you are defining is currently blocked by null hotzones as defined
    /// by AddMouseZone_ThisFrameOnly but you still need it to block. You can otherwise just call AddMouseZone_ThisFrameOnly
    /// with the null as the Delegate, and you'll get the exact same thing as this function.
    /// </summary>
    /// <param name="X"></param>
    /// <param name="Y"></param>
    /// <param name="Width"></param>
    /// <param name="Height"></param>
    /// <returns></returns>
    public void AddMouseBlockingZone_ThisFrameOnly( Int32 X, Int32 Y, Int32 Width, Int32 Height )
    {
      // The zone name uses the list count plus one, so names are numbered 1, 2, 3 and so on in the
      // order of calls within a list. This overload has no handler and no
      // GetShouldBlockInteractionWithGame check, so it is added even while interaction with the
      // game is blocked.
      ZenmevelRawGUIActiveScreenZone activeZone = ZenmevelRawGUIActiveScreenZone
          .Create( "this_frame_only_Blocking_" + ( this.MouseBlockingZones_ThisFrameOnly.Count + 1 ), true );
      activeZone.ScreenRectangle.X = X;
      activeZone.ScreenRectangle.Y = Y;
      activeZone.ScreenRectangle.Width = Width;
      activeZone.ScreenRectangle.Height = Height;

      this.MouseBlockingZones_ThisFrameOnly.Add( activeZone );
    }

    /// <summary>
    /// Convenience overload for AddMouseZone_ThisFrameOnly
    /// </summary>
    /// <param name="Rect"></param>
    /// <param name="handler"></param>
    public void AddMouseZone_ThisFrameOnly( ZenmevelRectangle Rect, RawGUIMouseEventHandler handler )
    {
      // The rectangle is unpacked into the integer overload that carries the handler.
      this.AddMouseZone_ThisFrameOnly( Rect.X, Rect.Y, Rect.Width, Rect.Height, handler );
    }
    public void AddMouseZone_ThisFrameOnly(Int32 X, Int32 Y, IGameImage Image, DrawLayer DrawLayer, RawGUIMouseEventHandler handler)
        {
            // While the GUI manager blocks interaction with the game, this returns before drawing.
            // In that case the image is not drawn either, not just the zone omitted.
            if (ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame())
                return;

            Instance.renderer.DrawImage(Image, X, Y, DrawFrom.UpperLeftScreen, DrawLayer);

            ZenmevelRawGUIActiveScreenZone activeZone = ZenmevelRawGUIActiveScreenZone
              .Create("this_frame_only_" + (this.MouseZones_ThisFrameOnly.Count + 1), true);
            activeZone.HandleMouseEventDelegate = handler;
            activeZone.ScreenRectangle.X = X;
            activeZone.ScreenRectangle.Y = Y;
            // The zone takes the sprite's pixel size, so the clickable area always matches the
            // drawn image at (X, Y) in screen units.
            activeZone.ScreenRectangle.Width = Image.SpriteWidth;
            activeZone.ScreenRectangle.Height = Image.SpriteHeight;

            this.MouseZones_ThisFrameOnly.Add(activeZone);

            activeZone.Enable();
            return;
        }
    /// <summary>
    /// Updated every frame to have these active this frame only. Defining these is required
    /// if you want things to have mouse-over or the like.
    /// </summary>
    /// <param name="X"></param>
    /// <param name="Y"></param>
    /// <param name="Width"></param>
    /// <param name="Height"></param>
    /// <param name="handler"></param>
    /// <returns></returns>
    public void AddMouseZone_ThisFrameOnly( Int32 X, Int32 Y, Int32 Width, Int32 Height,
        RawGUIMouseEventHandler handler)
    {
      // When interaction with the game is blocked, no zone is registered, so nothing under it
      // reacts to the mouse this frame.
      if ( ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame() )
        return;

      ZenmevelRawGUIActiveScreenZone activeZone = ZenmevelRawGUIActiveScreenZone
          .Create( "this_frame_only_" + ( this.MouseZones_ThisFrameOnly.Count + 1 ), true );
      // A null handler is allowed. The doc comment on AddMouseBlockingZone_ThisFrameOnly describes
      // such a zone as purely blocking.
      activeZone.HandleMouseEventDelegate = handler;
      activeZone.ScreenRectangle.X = X;
      activeZone.ScreenRectangle.Y = Y;
      activeZone.ScreenRectangle.Width = Width;
      activeZone.ScreenRectangle.Height = Height;

      this.MouseZones_ThisFrameOnly.Add( activeZone );

      // The zone is enabled only after it has been added to the per-frame list.
      activeZone.Enable();
      return;
    }
    /// <summary>
    /// Updated every frame to have these active this frame only. When used, it'll have the next mouse up event 
    /// go to this listener on the very first frame. Note that if you use any of other types of mouse zones, those
    /// will block this.
    /// </summary>
    /// <param name="handler"></param>
    /// <returns></returns>
    private ZenmevelRawGUINextMouseUpListener AddMouseUpListener_ThisFrameOnly( RawGUIMouseEventHandler handler )
    {
      // A fresh listener is created, added to the per-frame list, then enabled, and returned so
      // the caller can keep a reference to it.
      ZenmevelRawGUINextMouseUpListener listener = new ZenmevelRawGUINextMouseUpListener();
      listener.Delegate = handler;
      this.MouseUpListeners_ThisFrameOnly.Add( listener );
      listener.Enable();
      return listener;
    }
    #endregion

    #region Debugging
    public void DrawDebugText()
    {
      // The overlay text is rebuilt at most once every 200 ms, which is about five times a second.
      // lastDebugText is still drawn on every call, so the overlay does not flicker between
      // rebuilds.
      if ((DateTime.Now - this.lastDebugTextTime).TotalMilliseconds >= 200)
      {
        this.lastDebugTextTime = DateTime.Now;
        String toShow;
        if (Instance.RunStatus != RunStatus.GameStart)
        {
          // Each race's non-empty debug text is gathered as "Name: text", one race per line. For
          // example, two races give "A: x\nB: y". An all-empty result leaves NextDebugText
          // untouched.
          String placeholderResult = "";
          for (Int32 i = 0; i < World.Instance.Races.Count; i++)
          {
            if (World.Instance.Races[i].DebugText != "")
            {
              if (placeholderResult.Length > 0)
                placeholderResult += "\n";
              placeholderResult += World.Instance.Races[i].TypeData.Name + ": "
                + World.Instance.Races[i].DebugText;
            }
          }

          if (placeholderResult != "")
            this.NextDebugText = placeholderResult;
        }

        // Pending text replaces the shown DebugText only while the game is Running. Otherwise it
        // stays queued until then.
        if (this.NextDebugText != "" &&
            this.RunStatus == RunStatus.Running)
        {
          this.DebugText = this.NextDebugText;
          this.NextDebugText = "";
        }

        toShow = this.DebugText;
        // Full diagnostics and the network report are mutually exclusive. When DebugOutputOn is
        // set, the network branch is never reached.
        if (this.DebugOutputOn)
        {
          Int32 unmanagedTotalCount, unmanagedCustomCount, unmanagedFromPermCount, unmanagedFromInactiveCount;
          // The out arguments are passed in the order total, inactive, custom, permanent. That
          // differs from the order of the local declarations, so it must match the method's
          // parameter order and not the line above.
          GameImage.CountImagesInUnmanagedMemory(out unmanagedTotalCount, out unmanagedFromInactiveCount, out unmanagedCustomCount, out unmanagedFromPermCount);

          StringBuilder result = new StringBuilder();
          result.AppendLine();
          result.AppendLine("------------- GAME SPEED -----------------");
          // Draw counts add renderer draws and text draws from the last indirect and direct passes
          // reported by DelayedRenderer.
          result.Append("FPS: ").Append(AverageFramesPerSecond.ToString("0.0"))
            .Append(" Delta Time: ").Append(Instance.GameDeltaTime.ToString("0.0000"))
            .Append(" Indirect Draws: ").Append((DelayedRenderer.LastIndirect_RendererCount + DelayedRenderer.LastIndirect_TextCount).ToString())
            .Append(" Direct Draws: ").Append((DelayedRenderer.LastDirect_RendererCount + DelayedRenderer.LastDirect_TextCount).ToString())
            .Append(" Direct Texture Swaps: ").AppendLine(DelayedRenderer.LastDirect_MaterialSetCount.ToString());
                    result.Append( "NonSimDebris:" ).Append( Instance.NonSimDebris.Count );
                    result.Append( ",NonSimEffectsBackground:" ).Append( Instance.NonSimEffectsBackground.Count );
                    result.Append( ",NonSimEffectsPreCentral:" ).Append( Instance.NonSimEffectsPreCentral.Count );
                    result.Append( ",NonSimEffectsPreForeground:" ).Append( Instance.NonSimEffectsPreForeground.Count );
                    result.Append( ",NonSimFloatingTexts:" ).Append( Instance.NonSimFloatingTexts.Count );
                    result.Append( ",NonSimPointsLoggedRecently:" ).Append( Instance.NonSimPointsLoggedRecently.Count );
                    result.AppendLine();

                    // The combat section is added only during combat. Ships and flocks are counted
                    // by visiting each one through the enumeration callbacks, because no count is
                    // read directly.
                    if (World.Instance.CurrentCombat != null)
                    {
                        Int32 shipCount = 0;
                        World.Instance.CurrentCombat.DoForShips((ship) =>
                        {
                            shipCount++;
                        });

                        Int32 flockCount = 0;
                        World.Instance.CurrentCombat.DoForFlocks((flock) =>
                        {
                            flockCount++;
                        });

                        Int32 shotCount = World.Instance.CurrentCombat.Shots.Count;
                        Int32 debrisCount = World.Instance.CurrentCombat.DebrisObjects.Count;

                        result.Append("Ships:").Append(shipCount);
                        result.Append(", Flocks:").Append(flockCount);
                        result.Append(", Shots:").Append(shotCount);
                        result.Append(", Debris:").Append(debrisCount);
                        result.AppendLine();

                        // The player ship's position is reported relative to the top-left of the
                        // overall partitioned world area, not in raw world coordinates.
                        result.Append("PlayerShip.PartitionedWorldLocation:")
                            .Append(World.Instance.CurrentCombat.PlayerShip.WorldLocation.ToZenmevelPoint().X - PartitionedSpace.OverallWorldAreaRectangle.Left)
                            .Append(",")
                            .Append(World.Instance.CurrentCombat.PlayerShip.WorldLocation.ToZenmevelPoint().Y - PartitionedSpace.OverallWorldAreaRectangle.Top)
                    .AppendLine();
                    }
      result.AppendLine();

          result.AppendLine("------------- MEMORY -----------------");
          // GetTotalMemory(false) reads the managed heap size without forcing a collection, so
          // building the overlay does not itself trigger a GC.
          result.Append("Managed Memory: ").Append(GC.GetTotalMemory(false).ToString("#,##0"))
            .Append(" / Max Gen: ").Append(GC.MaxGeneration.ToString()).Append(" / Collect0: ")
            .Append(GC.CollectionCount(0).ToString()).Append(" / CollectMax: ")
            .AppendLine(GC.CollectionCount(GC.MaxGeneration).ToString());
          result.Append("Active Images In Unmanaged Mem: ")
            .Append(unmanagedTotalCount.ToString("#,##0")).Append(" / Inactive: ")
            .Append(unmanagedFromInactiveCount.ToString("#,##0")).Append(" / Custom: ")
            .Append(unmanagedCustomCount.ToString("#,##0"))
            .Append(" / Permanent: ").Append(unmanagedFromPermCount.ToString("#,##0"))
            .Append(" / Texture Loads: ").AppendLine(GameImage.LoadedTextureCallCounts.ToString("#,##0"));
          // These are the current counts in each of DelayedRenderer's material lists, printed
          // under their short labels.
          result.Append("NV: ").Append(DelayedRenderer.matNormalVectors.Count.ToString("#,##0"))
                .Append(" ND: ").Append(DelayedRenderer.matNormalDelayeds.Count.ToString("#,##0"))
                .Append(" NI: ").Append(DelayedRenderer.matNormalImmediates.Count.ToString("#,##0"))
            .Append(" A: ").Append(DelayedRenderer.matAdditives.Count.ToString("#,##0"))
            .Append(" E: ").Append(DelayedRenderer.matExperimentals.Count.ToString("#,##0"))
            .Append(" H: ").Append(DelayedRenderer.matHSVs.Count.ToString("#,##0"))
            .Append(" HA: ").Append(DelayedRenderer.matHSVAdditives.Count.ToString("#,##0"))
            .Append(" IA: ").Append(DelayedRenderer.matInverseAdditives.Count.ToString("#,##0"))
            .Append(" IAA: ").Append(DelayedRenderer.matInverseAdditiveWithAlphas.Count.ToString("#,##0"))
            .Append(" IS: ").Append(DelayedRenderer.matInverseSubtractives.Count.ToString("#,##0"))
            .Append(" M: ").Append(DelayedRenderer.matMultiplicatives.Count.ToString("#,##0"))
            .Append(" PB: ").Append(DelayedRenderer.matPartialBlends.Count.ToString("#,##0")).AppendLine();

          result.AppendLine("------------- COMMANDS -----------------");
          result.Append("Total Ability Uses: ").Append(this.TotalQueuedAbilityUsesThisSession.ToString("#,##0"))
            .Append(" / Current Queue: ").Append(this.queuedAbilityUses.Count.ToString("#,##0"))
            .Append(" / Current Waiting-on-response: ").AppendLine(this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Count.ToString("#,##0"));

                    result.Append("Run status: ").AppendLine(this.RunStatus.ToString());

                    result.AppendLine("------------- MISC STATS -----------------");
          // The focus-skip line and the multiplayer line appear only when their counters are above
          // zero.
          if (NumberSkippedCallsWhileApplicationDoesNotHaveFocus > 0)
            result.Append("Skipped Frames While Application Did Not Have Focus: ")
              .AppendLine(NumberSkippedCallsWhileApplicationDoesNotHaveFocus.ToString("#,##0"));
          if (NumberEntityUpdatesInMultiplayer > 0 || NumberAbilityUsesInMultiplayer > 0)
            result.Append("MP Entity Updates: ").Append(NumberEntityUpdatesInMultiplayer.ToString("#,##0"))
              .Append(" MP Ability Uses: ").AppendLine(NumberAbilityUsesInMultiplayer.ToString("#,##0"));

          // When no music or ambient track is active, "None" is shown in its place.
          result.Append("Music: ").Append(currentMusic == null ? "None" : currentMusic.PartialFilename)
            .Append(" / Ambient: ").Append(currentAmbientTrack == null ? "None" : currentAmbientTrack.PartialFilename)
            .Append(" / WWWs: ").Append(this.inProgressWWWCount.ToString())
            .Append(" / Disk Threads: ").AppendLine(ZenmevelAsyncFile.GetCurrentAsyncCount().ToString());
          result.Append("Screen: ").Append(this.ActualWidth).Append("x").Append(this.ActualHeight)
            .Append(" / Viewport: ").Append(this.ViewportWidth).Append("x")
            .AppendLine(this.ViewportHeight.ToString());

          result.Append("Viewport Center: ").Append(this.ViewportCenterX.ToString()).Append("x")
            .Append(this.ViewportCenterY.ToString())
            .Append(" Fades Active: ").Append(this.QueuedCrossChunkEffects.Count.ToString())
            .Append(" Zoom: ").Append(this.Zoom.ToString())
            .Append(" Diffuse: ").Append(this.renderer.UseDiffuseOffset.ToString()).Append(",")
            .AppendLine(this.renderer.BaseUseDiffuseAlternative.ToString());

          // Hover state is listed only after the game has started, in the same order as the hover
          // fields are checked.
          if (Instance.RunStatus != RunStatus.GameStart)
          {
            result.AppendLine("------------- GAME STATE -----------------");
            result.Append("MetaMapNodeBeingHoveredOver_Tooltip: ");
            if (Instance.MetaMapNodeBeingHoveredOver_Tooltip == null)
              result.Append("null").AppendLine();
            else
              result.Append(Instance.MetaMapNodeBeingHoveredOver_Tooltip.TypeData.Type.ToString()).Append(",")
                .Append(Instance.MetaMapNodeBeingHoveredOver_Tooltip.PrimaryKeyID).Append(",")
                .Append(Instance.MetaMapNodeBeingHoveredOver_Tooltip.WorkingInt)
                .AppendLine();
            result.Append("ShipBeingHoveredOver: ");
            if (Instance.ShipBeingHoveredOver == null)
              result.Append("null").AppendLine();
            else
            {
              result.Append(Instance.ShipBeingHoveredOver.Design.TypeData.Type.ToString()).Append(",")
                .Append(Instance.ShipBeingHoveredOver.PrimaryKeyID);
                            // The distance from the player ship is appended only when both a
                            // combat and its player ship exist.
                            if (World.Instance.CurrentCombat != null && World.Instance.CurrentCombat.PlayerShip != null)
                                result.Append(",").Append(World.Instance.CurrentCombat.PlayerShip
                                    .GetDistanceTo(Instance.ShipBeingHoveredOver, false));

                            result.AppendLine();
            }
            result.Append("ShotBeingHoveredOver: ");
            if (Instance.ShotBeingHoveredOver == null)
              result.Append("null").AppendLine();
            else
              result.Append(Instance.ShotBeingHoveredOver.TypeData.Type.ToString()).AppendLine();
            result.Append("DebrisBeingHoveredOver: ");
            if (Instance.DebrisBeingHoveredOver == null)
              result.Append("null").AppendLine();
            else
              result.Append(Instance.DebrisBeingHoveredOver.TypeData.Type.ToString()).AppendLine();
            result.Append("SystemBeingHoveredOver: ");
            if (Instance.SystemBeingHoveredOver == null)
              result.Append("null").AppendLine();
            else
              result.Append(Instance.SystemBeingHoveredOver.TypeData.Type.ToString()).AppendLine();
            result.Append("DebugKerning: ");
            result.Append(Instance.DebugKerningX);
            result.Append(",");
            result.Append(Instance.DebugKerningY);
            result.AppendLine();
          }

          result.AppendLine();

          toShow += result.ToString();

        }
        else if ( this.NetworkOutputOn )
        {
          // The client report is followed by the server report, each under its own banner line.
          toShow +=
              "\n"
              + "\n**************CLIENT**************"
              + "\n" + NetworkClientWrapper.Instance.GetPerformanceString()
              + "\n**************SERVER**************"
              + "\n" + NetworkServerWrapper.Instance.GetPerformanceString();
        }
        this.lastDebugText = toShow;
      }
      // An empty text skips drawing entirely. Otherwise the text is anchored down-left at (10, 10)
      // and wraps at the screen width minus 10.
      if ( this.lastDebugText != "" )
      {
        this.renderer
            .DrawSpriteTextAutosized( this.lastDebugText,
                10, 10,
                Mathf.FloorToInt( this.ActualWidth - 10 ), 0, 0,
                AnchorLocation.DownLeft, ColorMath.LightGray,
                BitmapFontType.SommetBlackTinyPlain, 12f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.DebugText,
                false, defPanelTextWhite, DrawLayer.DebugText );
      }
    }

    private void WriteDebugBuildingProgessTo( StringBuilder debugStringBuilder )
    {
      
    }
    #endregion
    
    #region Viewport and Zooming

    public int ViewportX
    {
      get
      {
        // Returns the viewport's left edge in world units, as last set by RecalculateViewport.
        return this.viewportX;
      }
    }
    public int ViewportY
    {
      get
      {
        return this.viewportY;
      }
    }

    public int ViewportWidth
    {
      get
      {
        // Returns the visible world width, ActualWidth divided by zoom and rounded.
        return viewportWidth;
      }
    }
    public int ViewportHeight
    {
      get
      {
        return viewportHeight;
      }
    }
    public int ViewportCenterX
    {
      get
      {
        // Returns the rounded center, which updates only outside GameStart. The unrounded center
        // used for panning is kept separately.
        return viewportCenterXRounded;
      }
    }
    public int ViewportCenterY
    {
      get
      {
        return viewportCenterYRounded;
      }
    }
    #region Zoom w/ transitions
    /// <summary>
    /// A convenience function for moving the viewport center point around. 
    /// This does the exact same thing as setting the ViewportCenterX and Y variables directly,
    /// but recalculates the ViewportX and Y variables afterwards to account for those change.
    /// </summary>
    /// <param name="X"></param>
    /// <param name="Y"></param>
    public void CenterViewportOn( int X, int Y )
    {
      // The center is set first and then passed through RecalculateViewport, which clamps it. The
      // final center can therefore differ from the X and Y requested.
      this.viewportCenterXActual = X;
      this.viewportCenterYActual = Y;
      this.RecalculateViewport();
    }
    public void ClampViewportCenter()
    {
      ZenmevelPoint spot;
      int reachLeft;
            int reachRight;
            int reachUp;
            int reachDown;

            // Outside combat, the camera is bounded around the fixed map spot with uneven reaches.
            // In combat it is bounded around the player ship.
            if (World.Instance.CurrentCombat == null)
            {
                spot = ZenmevelPoint.Create(1576, 640);
                reachLeft = 1400;
                reachRight = 1600;
                reachUp = 700;
                reachDown = 500;
            }
            else
            {
                // In combat without a player ship, the method returns before clamping, so the
                // center is left free and the limits keep their previous values.
                if (World.Instance.CurrentCombat.PlayerShip == null)
                    return;
                spot = World.Instance.CurrentCombat.PlayerShip.WorldLocation.ToZenmevelPoint();
                // Both developer mode and debug output together widen the combat reach fivefold,
                // from 6000 by 4800 to 30000 by 24000.
                if (DebugOutputOn && this.IsDeveloperMode)
                {
                    reachLeft = 30000;
                    reachRight = 30000;
                    reachUp = 24000;
                    reachDown = 24000;
                }
                else
                {
                    reachLeft = 6000;
                    reachRight = 6000;
                    reachUp = 4800;
                    reachDown = 4800;
                }
            }
            // The centre may go each reach away from the spot; on the map this gives X in 176..3176
            // and Y in 140..1140 around point (1576, 640).
            this.MinViewportCenterX = spot.X - reachLeft;
            this.MaxViewportCenterX = spot.X + reachRight;
            this.MinViewportCenterY = spot.Y - reachUp;
            this.MaxViewportCenterY = spot.Y + reachDown;

      // X and Y are clamped independently, first against the maximum and then against the minimum.
      if ( this.viewportCenterXActual > this.MaxViewportCenterX )
        this.viewportCenterXActual = this.MaxViewportCenterX;
      if ( this.viewportCenterXActual < this.MinViewportCenterX )
        this.viewportCenterXActual = this.MinViewportCenterX;

      if ( this.viewportCenterYActual > this.MaxViewportCenterY )
        this.viewportCenterYActual = this.MaxViewportCenterY;
      if ( this.viewportCenterYActual < this.MinViewportCenterY )
        this.viewportCenterYActual = this.MinViewportCenterY;
    }

    /// <summary>
    /// Convenient when you just want to center on the player's personal ship, instead of necessarily
    /// caring about the world location of the flag ship of the fleet that the player is 
    /// currently guiding.
    /// </summary>
    public void CenterOnPlayerFlagship()
    {
      // In combat this follows the player's own ship, otherwise the home fleet node. If neither
      // exists, the center is left unchanged. RecalculateViewport is not called here, so the
      // visible rectangle updates at the next recalculation.
      if ( World.Instance.CurrentCombat != null )
      {
        if ( World.Instance.CurrentCombat.PlayerShip != null )
        {
          viewportCenterXActual = World.Instance.CurrentCombat.PlayerShip.WorldLocation.x;
          viewportCenterYActual = World.Instance.CurrentCombat.PlayerShip.WorldLocation.y;
        }
      }
      else
      {
        MetaMapNode playerFleet = World.Instance.GetHomeFleet();
        if ( playerFleet != null )
        {
          viewportCenterXActual = playerFleet.Location.x;
          viewportCenterYActual = playerFleet.Location.y;
        }
      }
    }

    public void RecalculateViewport()
    {
      bool isInGame = (Instance.RunStatus != RunStatus.GameStart);
      bool isInCombat = World.Instance.CurrentCombat != null;
      // Re-centres on the player's ship or home fleet when the in-game or in-combat state changed
      // since last frame; while the center-on-flagship key is held, this runs on every call, pinning
      // the view to the player.
      if ( ( Instance.ActiveKeyBinds[(int)KeyBind.CenterOnFlagship] == InputSource.None &&
            isInGame == Instance.LastFrameWasInGame ) == false ||
          isInCombat != Instance.LastFrameWasInCombat )
      {
        CenterOnPlayerFlagship();
        // The last-frame flags are updated only inside this branch. Without the key held, the
        // recentering therefore fires once per change of game or combat state instead of every
        // frame.
        Instance.LastFrameWasInGame = isInGame;
        Instance.LastFrameWasInCombat = isInCombat;
      }

      bool doOneWayRecentering = false;
      // The soft-lock rectangle starts as the full screen and is inset below. During the combat
      // turn display, it shrinks by 400 units on the left and right and by 200 on the top and
      // bottom.
      ZenmevelRectangle targetRectangle = new ZenmevelRectangle
      {
          X = 0,
          Y = 0,
          Width = Instance.ActualWidth,
          Height = Instance.ActualHeight
      };
      ZenmevelPoint cursorPos = ZenmevelPoint.ZeroZeroPoint;
      //if we're in combat, and the player is actively trying to move, we want to re-center in a soft-lock mode
      if ( World.Instance.CurrentCombat != null )
      {
        if ( World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn > 0 &&
            World.Instance.CurrentCombat.PlayerShip != null )
        {
          doOneWayRecentering = true;
          targetRectangle.X += 400;
          targetRectangle.Width -= 800;

          targetRectangle.Y += 200;
          targetRectangle.Height -= 400;
          // The player ship is converted to a screen point, so it can be compared against the
          // inset screen rectangle.
          cursorPos = Instance.PointToCursor( World.Instance.CurrentCombat.PlayerShip.WorldLocation.ToZenmevelPoint() );
        }
      }

      if ( doOneWayRecentering )
      {
        // Each edge is checked on its own, and the center moves only toward the side the ship has
        // left. For example, on a 1920-wide screen the box runs from 400 to 1520, so a ship at
        // screen x 1700 gives 180 and pans right.
        int amount = targetRectangle.X - cursorPos.X;
        if ( amount > 0 )
          this.viewportCenterXActual -= Helper_GetAmountForFastPan( amount );

        amount = targetRectangle.Y - cursorPos.Y;
        if ( amount > 0 )
          this.viewportCenterYActual -= Helper_GetAmountForFastPan( amount );

        amount = cursorPos.X - targetRectangle.Right;
        if ( amount > 0 )
          this.viewportCenterXActual += Helper_GetAmountForFastPan( amount );

        amount = cursorPos.Y - targetRectangle.Bottom;
        if ( amount > 0 )
          this.viewportCenterYActual += Helper_GetAmountForFastPan( amount );
      }

      // Clamping comes after any recentering or panning, so neither can push the camera past the
      // limits.
      this.ClampViewportCenter();

      // A higher zoom shows a smaller area. For example, 1920 wide at zoom 0.5 gives a 3840-unit
      // viewport, and at 0.35 it gives about 5486.
      this.viewportWidth = Mathf.RoundToInt( (float)this.ActualWidth / this.zoom );
      this.viewportHeight = Mathf.RoundToInt( (float)this.ActualHeight / this.zoom );

      // During GameStart the rounded center is not updated, so the viewport keeps the last rounded
      // position while the unrounded center may still change.
      if (this.RunStatus != RunStatus.GameStart)
      {
        this.viewportCenterXRounded = Mathf.RoundToInt( this.viewportCenterXActual );
        this.viewportCenterYRounded = Mathf.RoundToInt( this.viewportCenterYActual );
      }

      // if there is no zoom, these end up being the same numbers, but when we zoom,
      // we effectively zoom toward the center point
      this.ViewportRectangle = ZenmevelRectangle.Create(
          this.viewportCenterXRounded - (this.viewportWidth>>1),
          this.viewportCenterYRounded - (this.viewportHeight>>1),
          this.viewportWidth,
          this.viewportHeight );
      this.viewportX = this.ViewportRectangle.X;
      this.viewportY = this.ViewportRectangle.Y;
      
      // The mouse world point is refreshed last, so it matches the new viewport. The hover tests
      // in DrawMetaMap depend on this point.
      ZenmevelMouseInput.Instance.UpdateWorldPointFromScreenPoint();
    }

    private float Helper_GetAmountForFastPan(float TotalDesiredMovement)
    {
      // The desired distance divided by 0.33 gives a speed in units per second, with a floor of
      // 50. That speed is multiplied by the frame time and capped at the full distance, so a pan
      // never overshoots. For example, 180 units at 0.016 s moves about 8.7 units.
      double totalTimePerWorldUnit = TotalDesiredMovement / .33f;
      if ( totalTimePerWorldUnit < 50.0 )
        totalTimePerWorldUnit = 50.0;
      double seconds = totalTimePerWorldUnit * Instance.GameDeltaTime;
      if ( seconds > TotalDesiredMovement )
        seconds = TotalDesiredMovement;
      return (float)seconds;
    }

    public static float MaxZoom
    {
      get
      {
                // This is the lowest zoom allowed, which is the widest view: 0.35 while the
                // metamap is drawn and 0.15 otherwise. At 0.15, a 1920-wide screen shows 12800
                // world units.
                if (Instance.GetShouldDrawMetaMap())
                    return .35f;
        return .15f;
      }
    }

    public float Zoom
    {
      get
      {
        return this.zoom;
      }
    }
    /// <summary>
    /// Returns a "zoomed view" value, which is text for stuff like "if you zoom in or out".
    /// Primarily for the purpose of getting a sense of scale of stuff.
    /// </summary>
    /// <param name="IsForZoomIn"></param>
    /// <returns></returns>
    public float GetAdditiveZoom( bool IsForZoomIn )
    {
      if ( this.isTargetZooming )
      {
        // This compares whether zoom is below the target, which means zooming in, with the
        // direction asked about. The target is returned only when they agree. Otherwise the
        // current zoom is returned.
        if ( this.Zoom < this.targetZoom == IsForZoomIn )
          return this.targetZoom;
        else
          return this.zoom;
      }
      else
        return this.zoom;
    }

    /// <param name="value"></param>
    /// <param name="GoImmediately"></param>
    /// <param name="CenterZoom"></param>
    public void SetZoomWithSpeed( float value, bool GoImmediately, bool CenterZoom, float Speed)
    {
      // The mouse screen point is recorded on every call, whether or not the change is immediate
      // or centered.
      this.nonCenterZoomScreenPoint = ZenmevelMouseInput.Instance.ScreenPoint;
      if ( GoImmediately )
      {
        // An immediate change clears any pending target zoom and forces center zooming, then
        // applies the value through SetZoomInner, which clamps and recalculates.
        this.targetZoom = 0f;
        this.targetZoomSpeed = 0f;
        this.isTargetZooming = false;
        this.isCenterZooming = true;
        this.SetZoomInner( value );
      }
      else
      {
        // A gradual change only records the target, speed and mode. The current zoom and viewport
        // are left as they are by this call.
        this.targetZoom = value;
        this.targetZoomSpeed = Speed;
        this.isTargetZooming = true;
        this.isCenterZooming = CenterZoom;
      }
    }
    /// <summary>
    /// Inner creator/clamper of zoom --- outsiders use SetZoomWithSpeed
    /// </summary>
    /// <param name="value"></param>
    private void SetZoomInner( float value )
    {
      // The value is clamped to the range from MaxZoom to 1. For example, 1.4 becomes 1, and 0.1
      // becomes 0.35 on the metamap or 0.15 elsewhere. The viewport is then recalculated so that
      // its size follows at once.
      this.zoom = value;
      if ( this.zoom > 1f )
        this.zoom = 1f;
      if ( this.zoom < Game.MaxZoom )
        this.zoom = Game.MaxZoom;

      this.RecalculateViewport();
    }
    #endregion

    #endregion Viewport & Zoom
}
