/*
 * Draws one map node each frame and builds the tooltip text shown when its icon is hovered.
 * RenderNode takes one drawing path: armadas drawn over an auto-resolve opponent, fleet nodes
 * drawn from their first armada's image, HQ nodes that only print labels, or other nodes with
 * image, faction icon button, highlights, defenders, name and satellites. The icon button's
 * delegate calls RenderTooltipForThisRace, which may defer to RenderTooltipForThisNode. Both reset
 * and then append to Game.Instance.SolarMapTooltipTextForStandardAnchoring. The fields useHSV and
 * nextHueShift are shared by every armada draw, so a value set for one draw carries into the next
 * unless it is overwritten.
 */
using System;
using UnityEngine;

public partial class MetaMapNode //Non-simulated at the point of any logic in this class... or if it is, it had better do the deterministic bottlenecks for all effected things!  Note that data can be simulated, but not the node itself
{
    /// <summary>
    /// Several branches return early, and each of those returns also skips
    /// CheckForRenderOverlayData at the end, so a node hidden for any reason gets no overlay
    /// either.
    /// </summary>
    public void RenderNode( UnityRenderer R, bool HasOpenWindowOrMouseIsOverWindow )
    {
        // Nodes the player does not know about draw nothing at all.
        if ( !this.GetIsKnownToThePlayer() )
            return;

        // A node marked as defending an ally stays hidden until at least one armada is attacking
        // it.
        if ( this.CurrentlyMarkedAsDefendingAnAlly && !(this.CurrentlyUnderAttackBy_Armadas.Count > 0) )
            return;

        //we already know that the tick timer is unrelated to this
        if ( this.ScheduledAutoResolveCombatWithNodeID != -1 )
        {
            // If the opponent node resolves, this node's defenders are drawn around that node's
            // location and the method returns before this node's own image, icon and overlay are
            // drawn. If it returns null, rendering falls through to the normal paths below.
            MetaMapNode otherNode = this.GetNodeIsAutoresolvingAgainst();
            if ( otherNode != null )
            {
                // Same steps as Helper_RenderDefenseArmadaDecoration, except that the origin is
                // the other node and the hue comes from this node's owner, not the armada's parent
                // node.
                for ( int i = 0; i < DefenseArmadas.Count; i++ )
                {
                    Armada armada = DefenseArmadas[i];
                    NonSimNodeDecoration decoration = armada.Decoration;
                    // Decorations are set up lazily on their first draw.
                    if ( !decoration.hasDoneDecorationStep )
                        decoration.InitDecoration( true );

                    // For an unowned node the shared hue fields are left as the last draw set
                    // them.
                    if ( this.Owner.Type != RaceType.None )
                    {
                        useHSV = true;
                        nextHueShift = this.Owner.ShipHueShift;
                    }

                    // A negative hue shift turns HSV off even if the owner step above just turned
                    // it on, which is why this check must come after it.
                    if ( this.nextHueShift >= 0 )
                        R.NextHueShift = nextHueShift;
                    else
                        useHSV = false; //do this last!

                    // The sprite faces along the decoration's angle, which is converted from
                    // radians and turned by 90 degrees, and is drawn at half scale.
                    R.DrawImageScaled( armada.GetImage(),
                        Mathf.RoundToInt( otherNode.Location.x + decoration.CurrentOffset.x ),
                        Mathf.RoundToInt( otherNode.Location.y + decoration.CurrentOffset.y ),
                        ColorMath.White, useHSV ? ShaderType.HSV : ShaderType.Normal,
                        (float)Mat.SafeAngleAddDegrees( 90.0, Mat.RadiansToDegrees( (float)decoration.CurrentAngleRadians ) ),
                        0f, 0.5f, DrawFrom.CenterGameUnits, DrawLayer.MetaMapNodeDecorationsBySeries );

                    // Each armada's beam shots are drawn right after its sprite.
                    armada.RenderNonSimBeamShots();
                }

                return;
            }
        }


        Color color = ColorMath.White;
        // The shake offset stays zero unless a shake timer is running, so the draws below can
        // always add it.
        ZenmevelPoint shakeOffset = ZenmevelPoint.ZeroZeroPoint;
        if ( this.RemainingShakeTime > 0 )
        {
            // The offset oscillates on two frequencies. For example, with 0.05 seconds left,
            // sin(1.5) is about 0.997, so X rounds to 1.
            double x = Math.Sin( this.RemainingShakeTime * 30.0 );
            double y = Math.Sin( this.RemainingShakeTime * 9.0 );
            shakeOffset.X = Mathf.RoundToInt( (float)x * 1f );
            shakeOffset.Y = Mathf.RoundToInt( (float)y * 0.5f );
            // The timer counts down by game delta time once per rendered call and may go below
            // zero, which ends the shake.
            this.RemainingShakeTime -= Game.Instance.GameDeltaTime;
        }

        // Scale stays 1 on every path that reads it.
        float scale = 1;
        float angle = 0;
        // Collision-driven nodes with a destination face it. Fleet and HQ nodes use their own
        // stored angle. All other nodes stay at 0 unless overridden later.
        if ( this.TypeData.UsesCollisionInsteadDockingLogic && this.Destination != null )
            angle = 90f + (float)Mat.AngleBetweenPointsDegreesDouble( ZenmevelPoint.FromUnityVector2( this.Location ), ZenmevelPoint.FromUnityVector2( this.Destination.Location ) );
        else if ( this.TypeData.ShouldBeRemovedIfNoDefenseShips || this.TypeData.IsHQNode )
            angle = 90f + Mat.RadiansToDegrees( (float)this.CurrentAngleRadians );

        if ( this.TypeData.ShouldBeRemovedIfNoDefenseShips ) //fleet nodes
        {
            // A fleet node without armadas draws nothing, and its overlay is skipped as well.
            if ( DefenseArmadas.Count <= 0 )
                return; //we have to wait for the sim to come around and generate it, actually, then cull us
            GameImage image = DefenseArmadas[0].GetImage();
            // The hue fields are refreshed here and copied straight to the renderer, without the
            // sign check used for armadas.
            SetHueVariables();
            R.NextHueShift = this.nextHueShift;
            R.DrawImageScaled( image, this.Bounds.CenterX + shakeOffset.X, this.Bounds.CenterY + shakeOffset.Y, color, useHSV ? ShaderType.HSV : ShaderType.Normal, angle, 0, scale, false, false, false, DrawFrom.CenterGameUnits, AnchorLocation.Center, TypeData.IsFleetNode ? DrawLayer.MetaMapFleetNodeUnderlaysBySeries : DrawLayer.MetaMapNodeUnderlaysBySeries );
            if ( this.ScheduledAutoResolveCombatBlockingMovement )
            {
                const float bounceAmount = 0.2f;
                // The red pulse scales between 1.3 and 1.7 around a base of 1.5, at 8 radians per
                // second, so one cycle lasts about 0.79 seconds. It always goes on the node
                // underlay layer, even for fleet nodes.
                float bounceScale = 1.5f + Mathf.Sin( Time.time * 8 ) * bounceAmount;
                R.DrawImageScaled( image, this.Bounds.CenterX + shakeOffset.X, this.Bounds.CenterY + shakeOffset.Y, ColorMath.FromAlphaAndColor( ColorMath.Red, 0.5f ), ShaderType.Experimental, angle, 0, bounceScale, DrawFrom.CenterGameUnits, DrawLayer.MetaMapNodeUnderlaysBySeries );
            }
        }
        else if ( this.TypeData.IsHQNode ) //special icon and text rendering only
        {
            // The HQ node labels the node the home fleet is docked at, using that node's data but
            // this node's position.
            MetaMapNode parent = World.Instance.GetHomeFleetDockedNode( false, false );
            if ( parent == null )
                return; //if it truly exists, it's not our job to create it here

            // The generic type name is used unless the docked node is a real planet, in which case
            // its own name is shown.
            String name = parent.TypeData.NonRaceSpecificName;
            if ( parent.PlanetTypeData != null && parent.PlanetTypeData.Type != PlanetType.None )
                name = parent.IndividualName; //give the planet name, it's not some generic thing

            ZenmevelPoint renderPoint = Game.Instance.PointToCursor( this.Bounds.CenterX, this.Bounds.CenterY );
            renderPoint.Y -= 10;
            R.DrawSpriteTextAutosized( name, renderPoint.X, renderPoint.Y, 1000, 2, 2,
                AnchorLocation.Center, ColorMath.White, BitmapFontType.UnispaceGlow,
                14f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, false,
                null, SpriteText.Alignment_Type.Center, DrawLayer.NonSimFloatingText );

            renderPoint.Y += 13;
            R.DrawSpriteTextAutosized( Language.Current.GetValue( "YouAreHere" ), renderPoint.X, renderPoint.Y, 1000, 2, 2,
                AnchorLocation.Center, ColorMath.White, BitmapFontType.UnispaceGlowOrange,
                14f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, false,
                null, SpriteText.Alignment_Type.Center, DrawLayer.NonSimFloatingText );
        }
        else //non-fleet nodes
        {
            float effectiveAngle = 0;
            // Nodes with an override image face a fixed map point. Other nodes use the angle
            // chosen above.
            GameImage image = this.GetImage();
            if ( this.OverrideImage != null )
                effectiveAngle = 90 + (float)Mat.AngleBetweenPointsDegreesDouble( this.Location.x, this.Location.y, 1566f, 630f );
            else
                effectiveAngle = angle;

            // This check comes after the angle is worked out. A missing image skips the icon,
            // highlights, defenders, name, satellites and overlay.
            if ( image == null )
                return; //can't do anything if we don't have an image

            //we actually don't use the shader because we ALWAYS use the default gray until the player knows
            //draw the non-scaled version...
            R.DrawImage( image, this.Bounds.CenterX + shakeOffset.X, this.Bounds.CenterY + shakeOffset.Y, color, ShaderType.Normal, effectiveAngle, 0, DrawFrom.CenterGameUnits, TypeData.IsFleetNode ? DrawLayer.MetaMapFleetNodeUnderlaysBySeries : DrawLayer.MetaMapNodeUnderlaysBySeries );

            // Faction icons go only on nodes that are neither market-dockable nor
            // collision-driven, plus the black market in every case.
            if ( !(TypeData.IsMarketDockable || TypeData.UsesCollisionInsteadDockingLogic) || TypeData.Type == MetaMapNodeType.BlackMarket ) //not markets, not collisions, except the black market
            {
                // Icon precedence is the pirate icon for the black market, then the player-owned
                // icon, then the owner's icon. A null result draws no icon.
                IGameImage factionIcon = Owner.Icon;
                if ( TypeData.Type == MetaMapNodeType.BlackMarket )
                    factionIcon = Game.imgPirateIcon;
                else if ( this.GetIsPlayerOwned( true ) )
                    factionIcon = Game.imgPlayerOwned;
                if ( factionIcon != null )
                {
                    // The icon is anchored one effective radius above the node center in world
                    // units, then converted to screen space.
                    ZenmevelPoint screenPoint = Bounds.CalculateCenterPoint();
                    screenPoint.Y -= GetEffectiveRadius();
                    ZenmevelPoint iconScreenPoint = Game.Instance.PointToCursor( screenPoint );
                    // The no-zoom transform keeps the button at a fixed screen size.
                    // ApplyZoomTransform must restore the transform after the button is added, or
                    // later world drawing would be affected.
                    Game.Instance.ApplyNoZoomTransform();
                    int width = factionIcon.SpriteWidth;
                    iconScreenPoint.X -= (width / 2) - (factionIcon.SpriteWidth / 2);
                    DrawLayer layer = DrawLayer.MetaMapNodeFactionIcons_Low_BySeries;
                    if ( this.GetShouldRenderIconsHigh() )
                        layer = DrawLayer.MetaMapNodeFactionIcons_High_BySeries; //so that they are past the fleet nodes
                    // The button's top-left corner is the icon's screen center minus half its
                    // size. The delegate below handles the button's input.
                    Game.Instance.Helper_AddNonSystemButton( R, iconScreenPoint.X - factionIcon.SpriteHalfWidth, iconScreenPoint.Y - factionIcon.SpriteHalfHeight, 0, 0,
                        factionIcon.SpriteWidth, factionIcon.SpriteHeight, factionIcon, ColorMath.White, delegate ( ZenmevelMouseInput input )
                    {
                        // The delegate captures iconScreenPoint and factionIcon, so it uses this
                        // frame's values to draw the icon a second time and to rebuild the
                        // tooltip.
                        Game.Instance.ButtonImageToDrawTwice = factionIcon;
                        Game.Instance.ButtonImageToDrawTwice_X = iconScreenPoint.X - factionIcon.SpriteHalfWidth;
                        Game.Instance.ButtonImageToDrawTwice_Y = iconScreenPoint.Y - factionIcon.SpriteHalfHeight;
                        RenderTooltipForThisRace();
                        // Only the first mouse-down event counts as a click. Hover-only calls
                        // still set the tooltip, then return false so the input stays unhandled.
                        if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent &&
                            !input.RawZoneOnly_IsUnhandledRightMouseDownFirstEvent )
                            return false;
                        // An ongoing left-button press leads to the home fleet or contract check.
                        // Anything else, in effect the right button, opens the summary window for
                        // this node. Returning true marks the input as handled.
                        if ( input.IsUnhandledLeftMouseDownOngoingEvent )
                            this.CheckForMovingHomeFleetOrOpeningContractScreen();
                        else
                            NodeSummaryWindow.Instance.Show( this );
                        return true;
                    }, layer );
                    Game.Instance.ApplyZoomTransform();
                }
            }


            // Highlights are drawn before the defending armadas, so the ship sprites come out on
            // top of them.
            if ( TypeData.IsDockableNode )
            {
                //self highlight
                if ( Game.Instance.MetaMapNodeBeingHoveredOver_DockableOnly == this )
                {
                    const float bounceAmount = 0.05f;
                    // The hover pulse scales between 1.05 and 1.15 in yellow at half alpha.
                    float bounceScale = 1.1f + Mathf.Sin( Time.time * 8 ) * bounceAmount;
                    R.DrawImageScaled( image, this.Bounds.CenterX + shakeOffset.X, this.Bounds.CenterY + shakeOffset.Y, ColorMath.FromAlphaAndColor( ColorMath.Yellow, 0.5f ), ShaderType.Experimental, effectiveAngle, 0, bounceScale, DrawFrom.CenterGameUnits, DrawLayer.MetaMapNodeUnderlaysBySeries );
                }
                //and home fleet
                if ( this == World.Instance.GetHomeFleetDockedNode( false, false ) ) //count the defenses separately, and draw the highlight ahead of the defense ships
                {
                    // The home fleet highlight uses the same pulse as the hover highlight, but in
                    // half-transparent white.
                    const float bounceAmount = 0.05f;
                    float bounceScale = 1.1f + Mathf.Sin( Time.time * 8 ) * bounceAmount;
                    R.DrawImageScaled( image, this.Bounds.CenterX + shakeOffset.X, this.Bounds.CenterY + shakeOffset.Y, ColorMath.WhiteHalfA, ShaderType.Experimental, effectiveAngle, 0, bounceScale, DrawFrom.CenterGameUnits, DrawLayer.MetaMapNodeUnderlaysBySeries );
                }

                //and defense fleet
                for ( int i = 0; i < DefenseArmadas.Count; i++ )
                    Helper_RenderDefenseArmadaDecoration( R, DefenseArmadas[i] );
                // Allied defenders are drawn at this node's location, with their hue taken from
                // their own parent node's owner.
                for ( int i = 0; i < CurrentlyDefendedByAllies_Armadas.Count; i++ )
                    Helper_RenderDefenseArmadaDecoration( R, CurrentlyDefendedByAllies_Armadas[i] );
            }

            //then the name...
            if ( TypeData.IsMajorDockableNode )
            {
                // The home fleet's node is skipped because the HQ branch already prints its name
                // there.
                if ( Game.Instance.GameSettings.ShowPlanetNames && this != World.Instance.GetHomeFleetDockedNode( false, false ) )
                {
                    String name = this.IndividualName;
                    ZenmevelPoint renderPoint = Game.Instance.PointToCursor( this.Bounds.CenterX, this.Bounds.CenterY );
                    renderPoint.Y -= 10;
                    R.DrawSpriteTextAutosized( name, renderPoint.X, renderPoint.Y, 1000, 2, 2,
                        AnchorLocation.Center, ColorMath.White, BitmapFontType.UnispaceGlow,
                        14f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, false,
                        null, SpriteText.Alignment_Type.Center, DrawLayer.NonSimFloatingText );
                }

                //and if they're not spacefaring yet, then mark them as being observed or not


                float secondsRemainingUntilSpacefaring = this.Owner.State.GetSecondsRemainingUntilSpacefaringDisplayOnly();

                // The satellite count stands in for build progress. At 20 seconds or less, all 8
                // are shown. For example, 300 seconds is 5 minutes, which is under 9, so 5
                // satellites are shown. At 40 minutes or more, none are shown.
                int satellites = 8;
                if ( secondsRemainingUntilSpacefaring > 20 ) //give a buffer so that they're not always building when we start.  1 satellite == about 60seconds of build time... so we fake
                {
                    float minutesRemaining = secondsRemainingUntilSpacefaring / 60f;
                    if ( minutesRemaining < 1.5f )
                        satellites = 7; //2 on the ground, 6,5,4, and two in between those begins
                    else if ( minutesRemaining < 4f )
                        satellites = 6;
                    else if ( minutesRemaining < 9f )
                        satellites = 5;
                    else if ( minutesRemaining < 16f )
                        satellites = 4;
                    else if ( minutesRemaining < 21f )
                        satellites = 3;
                    else if ( minutesRemaining < 30f )
                        satellites = 2;
                    else if ( minutesRemaining < 40f )
                        satellites = 1;
                    else
                        satellites = 0;
                }

                // Because i climbs from 0, Count equals i exactly when index i is missing, so each
                // append lands at index i. The list never shrinks, and extra decorations are kept
                // when the count drops.
                for ( int i = 0; i < satellites; i++ )
                {
                    if ( this.SatelliteDecorations.Count == i )
                        this.SatelliteDecorations.Add( new NonSimNodeDecoration() );

                    NonSimNodeDecoration decoration = this.SatelliteDecorations[i];
                    if ( !decoration.hasDoneDecorationStep )
                        decoration.InitDecoration( true );

                    // Satellites are drawn unrotated, each offset from the node and scaled by its
                    // own decoration.
                    R.DrawImageScaled( Game.imgSatellite,
                        Mathf.RoundToInt( this.Location.x + decoration.CurrentOffset.x ),
                        Mathf.RoundToInt( this.Location.y + decoration.CurrentOffset.y ),
                        ColorMath.White, ShaderType.Normal,
                        0f,
                        0f, decoration.Scale,
                        DrawFrom.CenterGameUnits, DrawLayer.MetaMapNodeDecorationsBySeries );
                }
            }
        }

        // Only paths that did not return early reach the overlay.
        this.CheckForRenderOverlayData( R );
    }
    /// <summary>
    /// Draws one defending armada around this node. It changes the shared hue fields, which later
    /// draws inherit.
    /// </summary>
    private void Helper_RenderDefenseArmadaDecoration( UnityRenderer R, Armada armada )
    {
        NonSimNodeDecoration decoration = armada.Decoration;
        if ( !decoration.hasDoneDecorationStep )
            decoration.InitDecoration( true );

        // Owner hue comes from the armada's parent node, not from this node. An unowned parent
        // leaves the previous hue values in place.
        if ( armada.ParentNode.Owner.Type != RaceType.None )
        {
            useHSV = true;
            nextHueShift = armada.ParentNode.Owner.ShipHueShift;
        }

        // A negative shift switches HSV off after the owner step, so this check has to stay
        // second.
        if ( this.nextHueShift >= 0 )
            R.NextHueShift = nextHueShift;
        else
            useHSV = false; //do this last!

        R.DrawImageScaled( armada.GetImage(),
            Mathf.RoundToInt( this.Location.x + decoration.CurrentOffset.x ),
            Mathf.RoundToInt( this.Location.y + decoration.CurrentOffset.y ),
            ColorMath.White, useHSV ? ShaderType.HSV : ShaderType.Normal,
            (float)Mat.SafeAngleAddDegrees( 90.0, Mat.RadiansToDegrees( (float)decoration.CurrentAngleRadians ) ),
            0f, 0.5f, DrawFrom.CenterGameUnits, DrawLayer.MetaMapNodeDecorationsBySeries );

        armada.RenderNonSimBeamShots();
    }
    public void RenderTooltipForThisRace()
    {
        // Because && binds tighter than ||, this reads as (player-owned and not Betrayal_EXP1) or
        // black market. Either case gets the full node tooltip.
        if ( this.GetIsPlayerOwned( true ) && World.Instance.GameMode != GameModeType.Betrayal_EXP1 || TypeData.Type == MetaMapNodeType.BlackMarket )
        {
            this.RenderTooltipForThisNode();
            return;
        }

        // Plain assignment resets the tooltip. The owner's color tag starts the line and the white
        // tag ends the colored part.
        Game.Instance.SolarMapTooltipTextForStandardAnchoring = this.Owner.ColorHex + this.Owner.NamePlural + "[#ffffff]: ";
        // The alliance name follows on the same line, indented by four spaces.
        if ( this.Owner.State.CurrentAlliance != AllianceType.None )
            Game.Instance.SolarMapTooltipTextForStandardAnchoring += "    " + string.Format( Language.Current.GetValue( "NodeTooltip_Alliance" ), this.Owner.State.CurrentAlliance.GetData().Name );
        Game.Instance.SolarMapTooltipTextForStandardAnchoring += "\n";
        Game.Instance.SolarMapTooltipTextForStandardAnchoring += this.Owner.Description;
        // Betrayal-controlled races get no influence line.
        if ( !this.Owner.State.IsBetrayalControlledRace )
            Game.Instance.SolarMapTooltipTextForStandardAnchoring += "\n" + string.Format( Language.Current.GetValue( "InfluenceWithRace" ), this.Owner.State.GetInfluenceString() );
        // The right-click hint always ends the race tooltip.
        Game.Instance.SolarMapTooltipTextForStandardAnchoring += "\n" + Language.Current.GetValue( "SolarMap_RightClick" );
    }

    /// <summary>
    /// Resets the tooltip to a colored title, then appends sections in a fixed order: spacefaring
    /// countdown, description, owner line, collision target, fleet power, defense and security,
    /// population and RCI, right-click hint, and debug text.
    /// </summary>
    public void RenderTooltipForThisNode()
    {
        Game.Instance.SolarMapTooltipTextForStandardAnchoring = "[#ffcd21]" + this.GetEffectiveName() + "\n[#ffffff]";

        // The countdown is shown only for foreign, non-black-market nodes whose owner is not yet
        // spacefaring.
        if ( !this.Owner.State.IsSpacefaring && this.TypeData.Type != MetaMapNodeType.BlackMarket && !this.GetIsPlayerOwned( true ) )
            Game.Instance.SolarMapTooltipTextForStandardAnchoring += string.Format( Language.Current.GetValue( "MapData_NotYetSpacefaring" ), Configuration.ToHoursAndMinutesString( this.Owner.State.GetSecondsRemainingUntilSpacefaringDisplayOnly() ) ) + "\n";
        if ( this.TypeData.IsDockableNode )
        {
            // Dockable nodes pick one of three descriptions. Foreign ones format the description
            // with the original owner's colored plural name.
            if ( this.TypeData.Type == MetaMapNodeType.BlackMarket )
            {
                if ( World.Instance.GameMode == GameModeType.Betrayal_EXP1 )
                    Game.Instance.SolarMapTooltipTextForStandardAnchoring += Language.Current.GetValue( "MetaMapNode_Desc_BlackMarket_Betrayal_EXP1" );
                else
                    Game.Instance.SolarMapTooltipTextForStandardAnchoring += this.TypeData.Description;
            }
            else if ( this.GetIsPlayerOwned( true ) && World.Instance.GameMode != GameModeType.Betrayal_EXP1 )
            {
                // Player outposts outside Betrayal_EXP1 get an outpost header, and also the
                // outsourced contract and its remaining time when one is set.
                Game.Instance.SolarMapTooltipTextForStandardAnchoring += Language.Current.GetValue( "PlayerOwnedOutpost" ) + "\n" + this.TypeData.Description;
                if ( this.OutsourcedContract != null )
                    Game.Instance.SolarMapTooltipTextForStandardAnchoring += "\n" + string.Format( Language.Current.GetValue( "NodeSummaryWindow_Outsourced" ), this.OutsourcedContract.TypeData.Name, this.OutsourcedContractRemainingTime );
            }
            else
                Game.Instance.SolarMapTooltipTextForStandardAnchoring += string.Format( this.TypeData.Description, this.OriginalOwner.GetData().ColorHex + this.OriginalOwner.GetData().NamePlural + "[#ffffff]" );
        }
        else
            Game.Instance.SolarMapTooltipTextForStandardAnchoring += this.TypeData.Description;
        // The owner line is added only for foreign nodes whose owner has an icon. Alliance and
        // influence sit on one line, separated by four spaces.
        if ( this.Owner.Icon != null && !this.GetIsPlayerOwned( true ) && this.TypeData.Type != MetaMapNodeType.BlackMarket )
        {
            Game.Instance.SolarMapTooltipTextForStandardAnchoring += "\n" + this.Owner.ColorHex + this.Owner.NamePlural + "[#ffffff]: ";
            if ( this.Owner.State.CurrentAlliance != AllianceType.None )
                Game.Instance.SolarMapTooltipTextForStandardAnchoring += "    " + string.Format( Language.Current.GetValue( "NodeTooltip_Alliance" ), this.Owner.State.CurrentAlliance.GetData().Name );
            if ( !this.Owner.State.IsBetrayalControlledRace )
                Game.Instance.SolarMapTooltipTextForStandardAnchoring += "    " + string.Format( Language.Current.GetValue( "InfluenceWithRace" ), this.Owner.State.GetInfluenceString() );
        }
        if ( this.TypeData.UsesCollisionInsteadDockingLogic )
        {
            // With no destination the collision line is still appended, but with empty target
            // text.
            string text = "";
            if ( this.Destination != null )
            {
                if ( this.Destination.TypeData.IsMajorDockableNode )
                    text = this.Destination.IndividualName;
                else
                    text = MetaMapNodeTypeData.GetName( this.Destination, true, true );
            }
            Game.Instance.SolarMapTooltipTextForStandardAnchoring += "\n" + string.Format( Language.Current.GetValue( "NodeTooltip_CollisionTarget" ), text );
        }
        if ( this.TypeData.IsFleetNode && !this.TypeData.IsHQNode )
        {
            // Power sums run over all defense armadas, while the priority comes from the first
            // one. With no armadas the line shows 0 of 0 and the None priority.
            int numerator = 0;
            int denominator = 0;
            ShipPriorityType priority = ShipPriorityType.None;
            for ( int index = 0; index < this.DefenseArmadas.Count; ++index )
            {
                Armada defenseArmada = this.DefenseArmadas[index];
                numerator += defenseArmada.GetEffectivePowerLevel();
                denominator += defenseArmada.BasePowerLevel;
                if ( index == 0 )
                    priority = defenseArmada.CurrentPriority;
            }
            // For example, armadas at 1200 of 1500 and 800 of 1000 power display as 2,000 and
            // 2,500. Pirate fleets swap the priority and owner texts for pirate-specific strings.
            Game.Instance.SolarMapTooltipTextForStandardAnchoring += "\n" + string.Format( Language.Current.GetValue( "NodeTooltip_ArmadaInfo" ), numerator.ToString( "#,##0" ), denominator.ToString( "#,##0" ), this.TypeData.IsPirateFleet ? Language.Current.GetValue( "PsuedoShipPriorityType_Piracy" ) : Language.Current.GetValue( "ShipPriorityType_" + priority.ToString() ), this.TypeData.IsPirateFleet ? Language.Current.GetValue( "FleetGraph_Pirates" ) : this.Owner.Name );
            if ( this.ScheduledAutoResolveCombatBlockingMovement )
                Game.Instance.SolarMapTooltipTextForStandardAnchoring += "\n\n" + Language.Current.GetValue( "CurrentlyEngagedInCombat" );
        }
        if ( this.TypeData.IsDockableNode && this.TypeData.Type != MetaMapNodeType.BlackMarket && this.Owner.State.IsSpacefaring )
        {
            // When GetIsPlayerOwned(false) holds, only the security line is added, and only if
            // contracted security is positive. The other branch adds it under
            // GetIsPlayerOwned(true) without that check, then shows defense info.
            if ( this.GetIsPlayerOwned( false ) )
            {
                if ( World.Instance.PlayerContractedSecurity > 0 )
                    Game.Instance.SolarMapTooltipTextForStandardAnchoring += "\n\n" + string.Format( Language.Current.GetValue( "PlayerOutpostProtectedBy" ), World.Instance.PlayerContractedSecurity );
            }
            else
            {
                if ( this.GetIsPlayerOwned( true ) )
                    Game.Instance.SolarMapTooltipTextForStandardAnchoring += "\n\n" + string.Format( Language.Current.GetValue( "PlayerOutpostProtectedBy" ), World.Instance.PlayerContractedSecurity );
                // The power total is the sum of effective power over all defense armadas, or 0
                // when there are none.
                int defensePower = 0;
                if ( this.DefenseArmadas.Count > 0 )
                {
                    for ( int index = 0; index < this.DefenseArmadas.Count; ++index )
                        defensePower += this.DefenseArmadas[index].GetEffectivePowerLevel();
                }
                string str = string.Format( Language.Current.GetValue( "NodeTooltip_DefenseInfo" ), this.DefenseArmadas.Count, defensePower );
                // The attacker line is appended only when at least one armada is attacking.
                int armadasAttackingMe = this.GetNumberOfArmadasAttackingMe();
                if ( armadasAttackingMe > 0 )
                {
                    int attackingPower = armadasAttackingMe <= 0 ? 0 : this.GetEffectivePowerLevelOfArmadasAttackingMe();
                    str = str + "\n" + string.Format( Language.Current.GetValue( "NodeTooltip_AttackedByInfo" ), armadasAttackingMe, attackingPower );
                }
                Game.Instance.SolarMapTooltipTextForStandardAnchoring += "\n" + str;
            }
        }
        if ( this.TypeData.IsMajorDockableNode )
        {
            // Population is formatted in millions and billions.
            int totalPopulation = this.GetTotalPopulation( true );
            Game.Instance.SolarMapTooltipTextForStandardAnchoring += "\n[#999999]" + Language.Current.GetValue( "PlanetaryInventoryField_Population" ) + ":[#ffffff] " + Configuration.GetNumberFormattedMillionsBillions( totalPopulation, true );
            // The RCI breakdown needs the mechanic to be enabled and not disabled by an active
            // conduct.
            if ( GameMechanicType.RCIData.GetData().GetIsEnabled() && !World.Instance.EnabledConducts.Contains( ConductType.DisableRCICompletely ) )
            {
                // This walks the RCIBarType values from Economic up to Length.
                // It assumes the enum values are consecutive.
                for ( RCIBarType rciBarType = RCIBarType.Economic; rciBarType < RCIBarType.Length; ++rciBarType )
                {
                    // All bars go on the same line, separated by two spaces. The trending bar gets
                    // an up or down marker after its name.
                    Game.Instance.SolarMapTooltipTextForStandardAnchoring += "  [#999999]" + rciBarType.GetData().Name;
                    if ( this.TrendingRCIValue == rciBarType )
                        Game.Instance.SolarMapTooltipTextForStandardAnchoring += this.TrendingPositive ? Language.Current.GetValue( "OverlayDataRCITrendingUp" ) : Language.Current.GetValue( "OverlayDataRCITrendingDown" );
                    float rciImpact = this.GetRCIImpact( rciBarType, RCIImpact.DisplayOnly_LiteralValue );
                    // A value of 3.456 displays as 3.46 and 2 as 2, followed by the name of the
                    // range the value falls in.
                    Game.Instance.SolarMapTooltipTextForStandardAnchoring += ":[#ffffff] " + rciImpact.ToString( "0.##" ) + " (" + RCIRangeTypeData.GetRangeFor( rciImpact ).GetData().Name + ")";
                }
            }
        }
        // Foreign and player dockable nodes end with the right-click hint, but the black market
        // does not.
        if ( this.TypeData.Type != MetaMapNodeType.BlackMarket && this.TypeData.IsDockableNode )
            Game.Instance.SolarMapTooltipTextForStandardAnchoring += "\n" + Language.Current.GetValue( "SolarMap_RightClick" );
        // Debug text is appended only when it is non-empty and debug output is on.
        if ( this.DebugText.Length > 0 && Game.Instance.DebugOutputOn )
            Game.Instance.SolarMapTooltipTextForStandardAnchoring += "\n" + this.DebugText;
    }

    /// <summary>
    /// Sums the building counts across every building type in alphabetical order. Counts of zero or
    /// below are skipped, so a negative entry never lowers the total. For example, counts 2, 0, -1
    /// and 3 give 5.
    /// </summary>
    public int GetCountOfBuildings()
    {
        int building = 0;
        for ( int i = 0; i < NodeBuildingTypeData.ListByAlpha.Count; i++ )
        {
            NodeBuildingTypeData buildType = NodeBuildingTypeData.ListByAlpha[i];

            if ( this.Buildings[buildType.Type] <= 0 )
                continue;
            building += this.Buildings[buildType.Type];
        }
        return building;
    }
}
