/*
 * Adds display, docking, contract and population logic to each map node.
 * WriteSpecificRCIImpactsToBuffer filters the RCI impacts that apply here, asks GetRCIImpact for
 * each value and appends localized lines, while RenderFiguresStuff draws a centred row of
 * icon-and-text figures and registers mouse zones whose callbacks write the highlight fields on
 * Game.Instance that later draws read back. Docking and autoresolve lookups scan World.Instance
 * nodes and cache their answer in lastResult_ fields, which they recheck on the next call.
 * Population lives in per-profession counts with nine child bands. SetValuesFromPlanetType sets
 * the land area that GetEquilibriumPopulation uses when SetInitialGameValuesFromOwningFaction
 * seeds Children9 and matures it. Maturation and killing walk large counts in chunks and share the
 * tempStatic_ buffers.
 */
using System;
using System.Linq;
using UnityEngine;

public partial class MetaMapNode
{
    /// <summary>
    /// Adds one line per node-specific impact that has a visible effect on Bar. The localized
    /// header is added only before the first such line, so nothing is appended when every impact is
    /// filtered out.
    /// </summary>
    public void WriteSpecificRCIImpactsToBuffer( RCIBarType Bar, ZenmevelCharacterBuffer Buffer )
    {
        bool first = true;
        // Walks every RCIImpact from DisplayOnly_LiteralValue up to, but not including, the Length
        // sentinel.
        for ( RCIImpact rcii = RCIImpact.DisplayOnly_LiteralValue; rcii < RCIImpact.Length; rcii++ )
        {
            // In this switch, continue drops the impact for this node and break moves on to
            // computing it. Impacts with no case here go straight to the computation.
            switch ( rcii )
            {
                //these are not specific to a given node
                case RCIImpact.DisplayOnly_LiteralValue:
                case RCIImpact.QuestEligibilityOnly_LiteralValue:
                case RCIImpact.RedrashPublicOrderCap:
                case RCIImpact.EventLikelihood:
                case RCIImpact.TooNicheToCareAboutIndividuallyReporting_LiteralValue:
                case RCIImpact.TooNicheToCareAboutIndividuallyReporting_CompatibilityValue:
                case RCIImpact.WellbeingMultiplier:
                    continue;

                // A trend multiplier only counts when this node is trending on the same bar and in
                // the matching direction: negative here, positive in the next case.
                case RCIImpact.TrendingNegativeRateMultiplier:
                    if ( TrendingRCIValue != Bar )
                        //different bar
                        continue;
                    if ( TrendingPositive )
                        //heading the wrong way
                        continue;
                    break;
                case RCIImpact.TrendingPositiveRateMultiplier:
                    if ( TrendingRCIValue != Bar )
                        //different bar
                        continue;
                    if ( !TrendingPositive )
                        //heading the wrong way
                        continue;
                    break;
                // All four tests must pass: a Thoraxian owner, a queen present, an owner that is
                // not Obscura-invaded, and a node that is not player owned.
                case RCIImpact.ProvokesHiveQueenMood_Defensive:
                    if ( Owner.Type != RaceType.Thoraxian )
                        //only the Thoraxian queen
                        continue;
                    if ( HiveQueen == null )
                        //no queen here
                        continue;
                    if ( Owner.State.IsObscuraInvadedRace )
                        //these planets are completely decoupled from the actual queen's mood
                        continue;
                    if ( this.GetIsPlayerOwned( true ) )
                        //don't bother this for player owned stuff
                        continue;
                    break;
                case RCIImpact.ProvokesRegentPriority_Population:
                case RCIImpact.ProvokesRegentPriority_Economy:
                case RCIImpact.ProvokesRegentPriority_Infighting:
                    if ( Owner.Type != RaceType.Boarine )
                        //only the Boarine
                        continue;
                    if ( Owner.State.IsObscuraInvadedRace )
                        //these planets are completely decoupled anyway
                        continue;
                    if ( this.GetIsPlayerOwned( true ) )
                        //don't bother this for player owned stuff
                        continue;
                    break;
                case RCIImpact.ProvokesSenateIssue_ProInfrastructure:
                case RCIImpact.ProvokesSenateIssue_AntiTax:
                case RCIImpact.ProvokesSenateIssue_AntiCrime:
                case RCIImpact.ProvokesSenateIssue_ProEnvironment:
                case RCIImpact.ProvokesSenateIssue_ProHealthcare:
                    if ( Owner.Type != RaceType.Skylaxian )
                        //only the Skylaxian
                        continue;
                    if ( Owner.State.IsObscuraInvadedRace )
                        //these planets are completely decoupled anyway
                        continue;
                    if ( this.GetIsPlayerOwned( true ) )
                        //don't bother this for player owned stuff
                        continue;
                    break;
                // Only shown while the owner's current alliance is the Federation.
                case RCIImpact.LowValueBoostFromBeingInFederation:
                    if ( Owner.State.CurrentAlliance != AllianceType.Federation )
                        //only in federation
                        continue;
                    break;
                // Needs both some unusable land left and a positive effective budget share for
                // land expansion.
                case RCIImpact.UnusableLandConversion:
                    if ( UnusableLandArea <= 0 )
                        //none left
                        continue;
                    if ( this.GetEffectiveBudgetPercentage( PlanetaryBudgetCategory.UsableLandAreaExpansion ) <= 0f )
                        continue;
                    break;
                case RCIImpact.AFAGrowth:
                    if ( !World.Instance.HasFederationFormed )
                        //only after federation
                        continue;
                    if ( Owner.ImmuneToAFA )
                        //can't AFA
                        continue;
                    break;
                case RCIImpact.BuildingConstruction:
                    // Skipped only when both armada budgets are zero or below. A positive share in
                    // either one keeps the impact.
                    if ( this.GetEffectiveBudgetPercentage( PlanetaryBudgetCategory.ArmadaConstruction ) <= 0f
                        && this.GetEffectiveBudgetPercentage( PlanetaryBudgetCategory.ArmadaImprovement ) <= 0f )
                        //not allowed to build ships and improve armada technology here
                        continue;
                    break;

                case RCIImpact.RCIDispatchPermission:
                    //This one never shows
                    continue;
            }

            RCIImpactResult result;
            // GetRCIImpact returns the value and reports through result how it combines. That kind
            // decides which value counts as neutral below.
            float amount = GetRCIImpact( Bar, rcii, NodeEventType.None, out result );
            // Uses thousands separators and at most two decimals in the current culture. For
            // example, 1234.567 becomes "1,234.57" and 0.004 becomes "0", which is why the text is
            // checked as well as the raw amount.
            string text = amount.ToString( "#,##0.##" );
            // Neutral values are dropped: 0 for additive, 1 for multiplicative, and the "normal"
            // state for booleans. A None result never shows.
            switch ( result )
            {
                case RCIImpactResult.None:
                    continue;
                case RCIImpactResult.Additive:
                    if ( amount == 0f )
                        continue;
                    // A tiny nonzero amount such as 0.003 still prints as "0", so it is skipped to
                    // avoid an empty-looking line.
                    if ( text == "0" )
                        continue;

                    //add the plus for aesthetics
                    if ( amount > 0f && rcii == RCIImpact.Compatibility ) //don't do this with other positive stuff, just this case only
                        text = "+" + text;
                    break;
                case RCIImpactResult.Multiplicative:
                    if ( amount == 1f )
                        continue;
                    // A value such as 1.001 formats as "1" and would read as no change, so it is
                    // skipped.
                    if ( text == "1" )
                        continue;
                    break;
                case RCIImpactResult.Boolean:
                    // BuildingAndTechBoostPermission shows only when its amount is not 1. Every
                    // other boolean shows only when its amount is not 0.
                    switch ( rcii )
                    {
                        //these ones you only care about when they're off
                        case RCIImpact.BuildingAndTechBoostPermission:
                            if ( amount == 1f )
                                continue;
                            break;
                        //these ones you only care about when they're on
                        default:
                            if ( amount == 0f )
                                continue;
                            break;
                    }
                    break;
            }

            // The header comes with a blank line before it and is written once per call, guarded
            // by first.
            if ( first )
            {
                Buffer.Add( "\n\n" ).Add( Language.Current.GetValue( "RCISpecificEffectsHeader" ) );
                first = false;
            }

            // The template key is "RCIImpact_Desc_" followed by the enum name. The formatted
            // amount fills its first placeholder.
            Buffer.Add( "\n" ).Add( string.Format(
                Language.Current.GetValue( "RCIImpact_Desc_" + rcii ),
                text ) );
        }
    }

    /// <summary>
    /// Draws the figures as one row centred on figsCenterX, with a dark panel behind them and a
    /// mouse zone per figure. Entries with TextSpacing 0 or no icon are skipped, and TextSpacing 1
    /// means "measure the text now". Returns the x just past the last drawn figure, or 0 when
    /// nothing is drawn.
    /// </summary>
    public int RenderFiguresStuff( UnityRenderer R, int figsCenterX, int figsIconY, DrawLayer DrawLayer, params PlanetFigures[] Figs )
    {
        if ( Figs == null || Figs.Length == 0 )
            return 0;

        int tallestIcon = 0;
        int totalWidth = 0;
        PlanetFigures fig;
        for ( int i = 0; i < Figs.Length; i++ )
        {
            fig = Figs[i];
            if ( fig.TextSpacing == 0 || fig.Icon == null )
                continue;

            if ( fig.TextSpacing == 1 )
            {
                // The spacing is the text width at size 14 plus 9 pixels, so text measuring 40
                // gives 49. Writing fig back into Figs lets the drawing pass use the measured
                // width instead of 1.
                fig.TextSpacing = R.MeasureSpriteText( fig.Text, fig.Font, 14 ).Width + 9;
                Figs[i] = fig;
            }
            // Each figure's icon width plus text spacing adds to the row width. The panel height
            // is the tallest icon.
            totalWidth += fig.Icon.SpriteWidth + fig.TextSpacing;
            if ( fig.Icon.SpriteHeight > tallestIcon )
                tallestIcon = fig.Icon.SpriteHeight;
        }

        //only draw if we have something to draw
        if ( totalWidth == 0 )
            return 0;

        // Integer halving centres the row. A centre of 500 with a total width of 120 starts the
        // row at 440.
        int startingX = figsCenterX - totalWidth / 2;

        //draw a filler behind the figures
        R.Draw9PartSprite( Game.defPanelTextDarker, startingX, figsIconY, Mathf.RoundToInt( (float)totalWidth ), Mathf.RoundToInt( (float)tallestIcon ), false, DrawIn.ScreenUnits, ColorMath.White, DrawLayer );

        int x = startingX;
        for ( int i = 0; i < Figs.Length; i++ )
        {
            fig = Figs[i];
            if ( fig.TextSpacing == 0 || fig.Icon == null )
                continue;

            GameImage icon = fig.Icon;

            // Each figure's bounds cover its icon and text spacing. The same width also advances x
            // for the next figure.
            ZenmevelRectangle figsBounds = ZenmevelRectangle.AllZerosInstance;
            figsBounds.X = x;
            figsBounds.Y = figsIconY;
            figsBounds.Width = icon.SpriteWidth + fig.TextSpacing;
            figsBounds.Height = icon.SpriteHeight;

            bool wasImageDoneTwice = false;
            // The highlight fields are written by the mouse zone callback below during an earlier
            // hover. A figure is highlighted only when both the icon and its top-left position
            // match what was recorded.
            if ( Game.Instance.ButtonImageToDrawTwice == icon )
            {
                if ( Game.Instance.ButtonImageToDrawTwice_X == figsBounds.X
                    && Game.Instance.ButtonImageToDrawTwice_Y == figsBounds.Y )
                    wasImageDoneTwice = true;
            }

            R.DrawImage( icon, x, figsIconY, DrawFrom.UpperLeftScreen, DrawLayer );
            if ( wasImageDoneTwice ) //hack to highlight it by drawing over itself
            {
                R.DrawImage( icon, x, figsIconY, DrawFrom.UpperLeftScreen, DrawLayer );
                R.DrawImage( icon, x, figsIconY, DrawFrom.UpperLeftScreen, DrawLayer );
                R.DrawImage( icon, x, figsIconY, DrawFrom.UpperLeftScreen, DrawLayer );
                R.DrawImage( icon, x, figsIconY, DrawFrom.UpperLeftScreen, DrawLayer );
            }

            //draw our text over the top of it
            R.DrawSpriteText( fig.Text, figsBounds.X + icon.SpriteWidth + 2, figsBounds.Y, 14, ColorMath.White, fig.Font, DrawIn.ScreenUnits, DrawLayer );
            // When highlighted, the text ends up drawn three times in total, on top of itself.
            if ( wasImageDoneTwice )
            {
                R.DrawSpriteText( fig.Text, figsBounds.X + icon.SpriteWidth + 2, figsBounds.Y, 14, ColorMath.White, fig.Font, DrawIn.ScreenUnits, DrawLayer );
                R.DrawSpriteText( fig.Text, figsBounds.X + icon.SpriteWidth + 2, figsBounds.Y, 14, ColorMath.White, fig.Font, DrawIn.ScreenUnits, DrawLayer );
            }

            // fig is declared outside the loop and reassigned on every pass. Copying these fields
            // into per-iteration locals makes the callback keep this figure's tooltip rather than
            // the last one's.
            string figTooltipText = fig.TooltipText;
            ZenmevelControlMouseoverDelegate figTooltipDelegate = fig.TooltipDelegate;
            // While hovered, the callback records this icon and position for the highlight check
            // above. On a plain hover, and not on the first left or right mouse-down, it shows the
            // tooltip through the delegate or through the solar map text and returns true. On
            // those mouse-downs it returns false.
            Game.Instance.AddMouseZone_ThisFrameOnly( figsBounds, delegate ( ZenmevelMouseInput input )
            {
                Game.Instance.ButtonImageToDrawTwice = icon;
                Game.Instance.ButtonImageToDrawTwice_X = figsBounds.X;
                Game.Instance.ButtonImageToDrawTwice_Y = figsBounds.Y;
                if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent
                    && !input.IsUnhandledRightMouseDownFirstEvent )
                {
                    if ( figTooltipDelegate != null )
                        figTooltipDelegate();
                    else
                        Game.Instance.SolarMapTooltipTextForStandardAnchoring = figTooltipText;
                    return true;
                }
                return false;
            } );

            // x moves by the same width used to build totalWidth, so the row ends at startingX
            // plus totalWidth.
            x += figsBounds.Width;
        }

        // A caller can place further content to the right using this right edge.
        return x;
    }

    /// <summary>
    /// OverrideImage, when set, replaces the type's image. The result can still be null if both are
    /// unset.
    /// </summary>
    public GameImage GetImage()
    {
        GameImage image = TypeData.Image;
        if ( OverrideImage != null )
            image = OverrideImage;

        return image;
    }

    /// <summary>
    /// The developer debug combination shows every node. Otherwise a node is hidden when the player
    /// doesn't know it, or when it is marked as defending an ally while no armada attacks it. It is
    /// also hidden when it has no image, unless its type is removed for lacking defence ships or is
    /// an HQ node.
    /// </summary>
    public bool CalculateShouldDraw()
    {
        if ( Game.Instance.DebugOutputOn && Game.Instance.IsDeveloperMode )
            return true;

        if ( !GetIsKnownToThePlayer() )
            return false;

        if ( CurrentlyMarkedAsDefendingAnAlly && CurrentlyUnderAttackBy_Armadas.Count <= 0 )
            return false;

        if ( GetImage() == null && !TypeData.ShouldBeRemovedIfNoDefenseShips && !TypeData.IsHQNode )
            return false;

        return true;
    }

    public void UpdateNonFixedAnimations()
    {
    }

    /// <summary>
    /// Converts the other node's Unity position and defers to the point overload.
    /// </summary>
    public int GetDistanceTo( MetaMapNode Other, bool ForbidApproximation )
    {
        return GetDistanceTo( ZenmevelPoint.FromUnityVector2( Other.Location ), ForbidApproximation );
    }
    /// <summary>
    /// By default this uses Mat's fast approximate distance. ForbidApproximation switches to the
    /// exact distance, so results can differ slightly between the two modes.
    /// </summary>
    public int GetDistanceTo( ZenmevelPoint OtherPoint, bool ForbidApproximation )
    {
        if ( !ForbidApproximation )
            return Mat.ApproxDistanceBetweenPointsFast( ZenmevelPoint.FromUnityVector2( Location ), OtherPoint, -1 );

        return Mat.DistanceBetweenPoints( ZenmevelPoint.FromUnityVector2( Location ), OtherPoint );
    }

    /// <summary>
    /// Only fleet nodes look for a dock. The method scans every node, ignoring non-dockable ones
    /// and itself. Under collision logic it returns the first dockable node it overlaps at once;
    /// otherwise it returns the nearest by approximate distance. Returns null when no dockable node
    /// exists.
    /// </summary>
    public MetaMapNode GetNearestDockableNode()
    {
        if ( !TypeData.IsFleetNode )
            return null;

        int bestDistance = 0;
        MetaMapNode bestOne = null;
        for ( int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++ )
        {
            MetaMapNode node = World.Instance.AllMetaMapNodes[i];
            if ( !node.TypeData.IsDockableNode )
                continue;

            if ( node == this )
                continue; //no self-linking

            if ( TypeData.UsesCollisionInsteadDockingLogic )
            {
                if ( !Mat.GetAreVector2sAtLeastOneApart( node.Location, this.Location ) )
                    return node; //exit if colliding
            }

            int thisDistance = GetDistanceTo( node, false );
            // The comparison is strict, so on equal distance the node found earlier in
            // AllMetaMapNodes is kept.
            if ( bestOne != null && thisDistance >= bestDistance )
                continue;

            bestDistance = thisDistance;
            bestOne = node;
        }

        return bestOne;
    }

    /// <summary>
    /// The cached dock is rechecked against the current Require flags and reused while it still
    /// qualifies, even if another node has since come closer. HQ nodes always rescan. The scan's
    /// result, including null, becomes the new cache.
    /// </summary>
    public MetaMapNode GetNodeIsDockedAt( bool RequireMajorNode, bool RequireMarketNode )
    {
        if ( !TypeData.IsFleetNode )
            return null;

        if ( lastResult_DockedNode != null )
        {
            int dist;
            if ( !TypeData.IsHQNode && GetIsDockedAt( lastResult_DockedNode, RequireMajorNode, RequireMarketNode, out dist ) )
                return lastResult_DockedNode;

            lastResult_DockedNode = null; //clear it if it's not still valid
        }

        int bestDistance = 0;
        MetaMapNode bestOne = null;
        for ( int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++ )
        {
            MetaMapNode node = World.Instance.AllMetaMapNodes[i];

            int thisDistance;
            if ( !GetIsDockedAt( node, RequireMajorNode, RequireMarketNode, out thisDistance ) )
                continue;

            // Under collision logic the first overlapping node in list order wins, without
            // comparing distances.
            if ( TypeData.UsesCollisionInsteadDockingLogic ) //exit if colliding
            {
                bestOne = node;
                break;
            }

            if ( bestOne != null && thisDistance >= bestDistance )
                continue;

            bestDistance = thisDistance;
            bestOne = node;
        }

        // A cached null makes the next call go straight to a full scan.
        lastResult_DockedNode = bestOne;
        return lastResult_DockedNode;
    }

    /// <summary>
    /// Docking requires a dockable node that meets the major and market requirements and is not
    /// this node. It also requires an overlapping position under collision logic, or an approximate
    /// distance below the node's effective radius plus 50. For example, a radius of 100 docks below
    /// a distance of 150. distance stays 0 on the collision path and on early rejections.
    /// </summary>
    private bool GetIsDockedAt( MetaMapNode node, bool RequireMajorNode, bool RequireMarketNode, out int distance )
    {
        distance = 0;
        if ( !node.TypeData.IsDockableNode )
            return false;

        if ( RequireMajorNode && !node.TypeData.IsMajorDockableNode )
            return false;
        
        if ( RequireMarketNode && !node.TypeData.IsMarketDockable )
            return false;

        if ( node == this )
            return false; //no self-linking

        if ( TypeData.UsesCollisionInsteadDockingLogic )
        {
            // Being at least one unit apart counts as not colliding, so only near-identical
            // positions dock.
            if ( Mat.GetAreVector2sAtLeastOneApart( node.Location, this.Location ) )
                return false; //not colliding at all
        }
        else
        {
            distance = GetDistanceTo( node, false );
            if ( distance >= node.GetEffectiveRadius() + 50 )
                return false;
        }

        return true;
    }

    /// <summary>
    /// A negative ScheduledAutoResolveCombatWithNodeID means no combat is scheduled, and the cache
    /// is cleared. The cached node is dropped when its PrimaryKeyID no longer matches the scheduled
    /// ID, and then it is looked up again by ID. A failed lookup leaves null, so the next call
    /// retries.
    /// </summary>
    public MetaMapNode GetNodeIsAutoresolvingAgainst()
    {
        if ( ScheduledAutoResolveCombatWithNodeID < 0 ) //nothing to find
        {
            lastResult_AutoresolveTargetNode = null;
            return null;
        }

        if ( lastResult_AutoresolveTargetNode != null
            && lastResult_AutoresolveTargetNode.PrimaryKeyID != ScheduledAutoResolveCombatWithNodeID )
        {
            lastResult_AutoresolveTargetNode = null;
        }

        if ( lastResult_AutoresolveTargetNode == null )
            lastResult_AutoresolveTargetNode = World.Instance.FindMetaMapNodeByID( ScheduledAutoResolveCombatWithNodeID );

        return lastResult_AutoresolveTargetNode;
    }

    public bool GetHasContractOfType( ContractType Type )
    {
        // RaceType.None as the client matches a contract for any client race.
        return GetHasContractOfType( Type, RaceType.None );
    }
    public bool GetHasContractOfType( ContractType Type, RaceType Client )
    {
        for ( int i = 0; i < Contracts.Count; i++ )
        {
            Contract element = Contracts[i];
            if ( element.TypeData.Type != Type )
                continue;

            // A contract matches when its type is Type and either no client was given or its
            // ClientRace equals that client.
            if ( Client != RaceType.None && element.ClientRace != Client )
                continue;

            return true;
        }
        return false;
    }

    public void RemoveAllContractsOfType( ContractType Type )
    {
        for ( int i = 0; i < Contracts.Count; i++ )
        {
            Contract element = Contracts[i];
            if ( element.TypeData.Type != Type )
                continue;

            // The post-decrement makes the next pass revisit this index, which now holds the
            // element that shifted down after the removal.
            Contracts.RemoveAt( i-- );
        }
    }

    /// <summary>
    /// Rolls the land area from the planet type's range. If the type doesn't start with unusable
    /// land, all of it is usable. A size of 200 or less keeps 60 to 70 percent usable, rounded up:
    /// 150 at 0.65 gives 98 usable and 52 unusable. Larger sizes get 180 to 230 usable, capped at
    /// the size, with the rest unusable. Also adds a rolled number of uncolonized moons to the
    /// stockpile.
    /// </summary>
    public void SetValuesFromPlanetType()
    {
        if ( PlanetTypeData.Type == PlanetType.None )
            return;

        int possibleSize = Configuration.PermanentRandom.NextInclus( PlanetTypeData.MinimumLandArea, PlanetTypeData.MaximumLandArea );

        if ( !PlanetTypeData.StartsWithUnusableLandArea )
            this.UsableLandArea = possibleSize;
        else if ( possibleSize <= 200 )
        {
            float percentage = Configuration.PermanentRandom.NextFloat( 0.6f, 0.7f );
            UsableLandArea = Mathf.CeilToInt( possibleSize * percentage );
            UnusableLandArea = possibleSize - UsableLandArea;
        }
        else
        {
            int usableToChooseBetween = 230;
            // This cap only matters for sizes from 201 to 229. A size of 210, for example, limits
            // the usable roll to 180 to 210.
            if ( usableToChooseBetween > possibleSize )
                usableToChooseBetween = possibleSize;

            UsableLandArea = Configuration.PermanentRandom.NextInclus( 180, usableToChooseBetween );
            UnusableLandArea = possibleSize - UsableLandArea;
        }

        Stockpile[StockpileItemType.UncolonizedMoons] += Configuration.PermanentRandom.NextInclus( PlanetTypeData.MinimumStartingMoons, PlanetTypeData.MaximumStartingMoons );
    }

    /// <summary>
    /// Nodes with no planet type or no owning race are left untouched.
    /// </summary>
    public void SetInitialGameValuesFromOwningFaction()
    {
        if ( PlanetTypeData.Type == PlanetType.None )
            return;
        if ( Owner.Type == RaceType.None )
            return;

        int possibleValue = Configuration.PermanentRandom.NextInclus( Owner.MinimumStartingPopulation, Owner.MaximumStartingPopulation );
        // The starting population is capped at half the equilibrium and floored at 1. A roll of
        // 5000 against an equilibrium of 6000 becomes 3000, and an equilibrium of 0 or 1 still
        // yields 1.
        int equil = GetEquilibriumPopulation() / 2; //we don't want to start out too high
        if ( possibleValue > equil )
            possibleValue = equil;
        if ( possibleValue < 1 )
            possibleValue = 1;
        // This overwrites Children9 rather than adding to it, so the roll replaces any earlier
        // value in that band.
        Population[ProfessionType.Children9] = possibleValue;

        // Asks to mature the whole node's total. Maturation stops once Children9 is empty, so in
        // effect every seeded child becomes an adult.
        MatureThisManyChildren9( GetTotalPopulation( false ) );
    }

    /// <summary>
    /// Moves each child band up one, working from the oldest band down so no group is moved twice.
    /// Children9 absorbs Children8 and Children1 ends at zero. Children9 itself is only emptied by
    /// MatureThisManyChildren9.
    /// </summary>
    public void AgeAllLowerChildren()
    {
        Population[ProfessionType.Children9] += Population[ProfessionType.Children8];
        Population[ProfessionType.Children8] = 0;
        Population[ProfessionType.Children8] += Population[ProfessionType.Children7];
        Population[ProfessionType.Children7] = 0;
        Population[ProfessionType.Children7] += Population[ProfessionType.Children6];
        Population[ProfessionType.Children6] = 0;
        Population[ProfessionType.Children6] += Population[ProfessionType.Children5];
        Population[ProfessionType.Children5] = 0;
        Population[ProfessionType.Children5] += Population[ProfessionType.Children4];
        Population[ProfessionType.Children4] = 0;
        Population[ProfessionType.Children4] += Population[ProfessionType.Children3];
        Population[ProfessionType.Children3] = 0;
        Population[ProfessionType.Children3] += Population[ProfessionType.Children2];
        Population[ProfessionType.Children2] = 0;
        Population[ProfessionType.Children2] += Population[ProfessionType.Children1];
        Population[ProfessionType.Children1] = 0;
    }

    public void MatureThisManyChildren9( int NumberToMature )
    {
        bool foundCivForcer = false;
        // If any of the owner's race actions blocks new soldiers for the owner's own race, all
        // maturing children become Civilians.
        Owner.State.DoForActions( ( RaceAction action ) =>
        {
            if ( action.TypeData.PreventsNewSoldiersFor.Contains( Owner.Type ) )
                foundCivForcer = true;
        } );
        if(foundCivForcer)
        {
            // Clamps the count to the range 0 to Children9 so neither band goes negative.
            if ( NumberToMature > Population[ProfessionType.Children9] )
                NumberToMature = Population[ProfessionType.Children9];
            if ( NumberToMature < 0 )
                NumberToMature = 0;
            Population[ProfessionType.Children9] -= NumberToMature;
            Population[ProfessionType.Civilians] += NumberToMature;
            return;
        }

        // Caches each profession's target share in the static array, indexed by enum value. Only
        // GroundSoldiers and Civilians can have a positive target, so only they can be chosen
        // below.
        for ( ProfessionType toFill = ProfessionType.Children1; toFill < ProfessionType.Length; toFill++ )
        {
            tempStatic_MaturationTargetByProfession[(int)toFill] = GetDesiredPortion( toFill );
        }

        // i counts people, not passes. Each pass moves one chunk and then skips i ahead.
        for ( int i = 0; i < NumberToMature; i++ )
        {
            if ( Population[ProfessionType.Children9] <= 0 )
                return;

            // The chunk grows with how many remain. 3000 remaining moves 25 at a time, 301 to 500
            // moves 3, and 300 or fewer moves one at a time. Large counts therefore finish in a
            // few thousand passes while the split stays close to the targets.
            int chunkSize = 1;
            if ( NumberToMature - i > 100000000 )
                chunkSize = 1000000;
            else if ( NumberToMature - i > 50000000 )
                chunkSize = 500000;
            else if ( NumberToMature - i > 25000000 )
                chunkSize = 250000;
            else if ( NumberToMature - i > 10000000 )
                chunkSize = 100000;
            else if ( NumberToMature - i > 5000000 )
                chunkSize = 50000;
            else if ( NumberToMature - i > 2500000 )
                chunkSize = 25000;
            else if ( NumberToMature - i > 1000000 )
                chunkSize = 10000;
            else if ( NumberToMature - i > 500000 )
                chunkSize = 5000;
            else if ( NumberToMature - i > 250000 )
                chunkSize = 2500;
            else if ( NumberToMature - i > 100000 )
                chunkSize = 1000;
            else if ( NumberToMature - i > 50000 )
                chunkSize = 500;
            else if ( NumberToMature - i > 25000 )
                chunkSize = 250;
            else if ( NumberToMature - i > 10000 )
                chunkSize = 100;
            else if ( NumberToMature - i > 5000 )
                chunkSize = 50;
            else if ( NumberToMature - i > 2500 )
                chunkSize = 25;
            else if ( NumberToMature - i > 1000 )
                chunkSize = 10;
            else if ( NumberToMature - i > 500 )
                chunkSize = 5;
            else if ( NumberToMature - i > 300 )
                chunkSize = 3;

            ProfessionType highestDeviation = ProfessionType.None;
            float highestDeviationValue = 0f;

            ProfessionType lowestCount = ProfessionType.None;
            int lowestCountValue = 0;

            for ( ProfessionType toFill = ProfessionType.Children1; toFill < ProfessionType.Length; toFill++ )
            {
                // Professions with no positive target are never filled, even through the
                // lowest-count fallback.
                float desired = tempStatic_MaturationTargetByProfession[(int)toFill];
                if ( desired <= 0f )
                    continue;

                int currentNumber = Population[toFill];

                if ( lowestCount == ProfessionType.None || lowestCountValue > currentNumber )
                {
                    lowestCount = toFill;
                    lowestCountValue = currentNumber;
                }

                //this is basically the percentage of what we want from this profession that we have
                float actual = GetActualPortionOfProfession( toFill );

                if ( actual >= desired )
                    continue;

                //the closer actual is to 0, the higher this value will be, so we'll deviate towards that
                //in this way, over time, things should come out in line with the target.
                float deviation = ( desired / actual );
                if ( highestDeviation == ProfessionType.None || highestDeviationValue < deviation )
                {
                    highestDeviation = toFill;
                    highestDeviationValue = deviation;
                }
            }

            // When every candidate already meets its target, the chunk goes to the candidate with
            // the smallest count. On a tie, the earlier enum value wins.
            if ( highestDeviation == ProfessionType.None )
                highestDeviation = lowestCount;

            if ( highestDeviation == ProfessionType.None )
                //defensive fallback, should never trigger
                highestDeviation = ProfessionType.GroundSoldiers;

            // Takes the chunk from Children9, capped to what is there, so this count never goes
            // below zero.
            if ( chunkSize > Population[ProfessionType.Children9] )
                chunkSize = Population[ProfessionType.Children9];
            Population[ProfessionType.Children9] -= chunkSize;
            Population[highestDeviation] += chunkSize;

            // Skipping i ahead by the chunk minus one accounts for every person moved. A cap on
            // Children9 stops the loop at the next check.
            int countCompleted = chunkSize;
            if ( countCompleted > 1 )
                i += countCompleted - 1; //so that we don't run out of pop prematurely when dealing with bigfraggin numbers
        }
    }
    /// <summary>
    /// Soldiers get the owner state's desired soldier percentage and civilians get the rest, so
    /// 0.25 soldiers gives 0.75 civilians. Every other profession, children included, gets 0.
    /// </summary>
    private float GetDesiredPortion( ProfessionType profession )
    {
        float desired;
        switch ( profession )
        {
            case ProfessionType.GroundSoldiers: desired = Owner.State.GetDesiredGroundSoldierPercentage(); break;
            case ProfessionType.Civilians: desired = 1f - Owner.State.GetDesiredGroundSoldierPercentage(); break;
            default: desired = 0f; break;
        }
        return desired;
    }

    /// <summary>
    /// The portion of this node's population that is in the given profession.
    /// </summary>
    public float GetActualPortionOfProfession( ProfessionType profession )
    {
        // With a total of zero this is float division by zero, which gives NaN or infinity rather
        // than an exception.
        float actual = ( (float)Population[profession] ) / ( (float)GetTotalPopulation( false ) );
        return actual;
    }

    /// <summary>
    /// The equilibrium is usable land times the owner's density. A disease that reduces equilibrium
    /// scales it down by the infection magnitude, then each building and researched tech multiplies
    /// it. For example, 200 land at density 10 gives 2000, an infection of 0.25 leaves 1500, two
    /// buildings at 1.1 give 1815, and a 1.2 tech gives 2178.
    /// </summary>
    public int GetEquilibriumPopulation()
    {
        float floatToReturn = ( (float)UsableLandArea ) * ( Owner.EquilibriumPopulationDensity );

        if ( CurrentDisease != DiseaseType.None && CurrentDisease.GetData().ReducesEquilibriumPopulation )
            floatToReturn *= 1f - GetInfectionMagnitude( true );

        // Only building types from SolarShield onward are checked. Multipliers of exactly 1 are
        // skipped as no-ops.
        for ( NodeBuildingType type = NodeBuildingType.SolarShield; type < NodeBuildingType.Length; type++ )
        {
            if ( Buildings[type] <= 0 )
                continue;
            if ( type.GetData().EquilibriumPopulationMultiplier == 1f )
                continue;

            // The multiplier compounds once per building, so two buildings at 1.1 multiply by
            // 1.21.
            for ( int i = 0; i < Buildings[type]; i++ )
                floatToReturn *= type.GetData().EquilibriumPopulationMultiplier;
        }

        float localBonus = 1f;
        // Tech modifiers from SolettaArray onward multiply together into a single factor, applied
        // after the building multipliers.
        for ( TechType type = TechType.SolettaArray; type < TechType.Length; type++ )
        {
            if ( !Owner.State.ResearchedTechs[type] )
                continue;
            if ( type.GetData().EquilibriumPopulationModifier == 1f )
                continue;

            localBonus *= type.GetData().EquilibriumPopulationModifier;
        }
        floatToReturn *= localBonus;

        return Mathf.RoundToInt( floatToReturn );
    }

    /// <summary>
    /// Sums every ProfessionType slot, the child bands included. Minority populations are added
    /// only when asked for.
    /// </summary>
    public int GetTotalPopulation( bool IncludeRacialMinorities )
    {
        int count = 0;

        for ( ProfessionType i = ProfessionType.None; i < ProfessionType.Length; i++ )
            count += Population[i];

        if ( IncludeRacialMinorities )
            count += GetTotalMinorityPopulation();
        return count;
    }

    /// <summary>
    /// Sums every minority type for each race from Acutian onward. Races with a null entry
    /// contribute nothing.
    /// </summary>
    public int GetTotalMinorityPopulation()
    {
        int count = 0;

        for ( RaceType race = RaceType.Acutian; race < RaceType.Length; race++ )
        {
            if ( MinorityPopulation[race] == null )
                continue;
            for ( MinorityPopulationType type = MinorityPopulationType.Expatriate; type < MinorityPopulationType.Length; type++ )
                count += MinorityPopulation[race][type];
        }

        return count;
    }
    /// <summary>
    /// Counts one minority type across all races that have an entry.
    /// </summary>
    public int GetTotalMinorityPopulation( MinorityPopulationType MinorityType )
    {
        int count = 0;

        for ( RaceType race = RaceType.Acutian; race < RaceType.Length; race++ )
        {
            if ( MinorityPopulation[race] == null )
                continue;
            count += MinorityPopulation[race][MinorityType];
        }

        return count;
    }

    public int GetTotalMinorityPopulation( RaceType Race )
    {
        int count = 0;

        if ( MinorityPopulation[Race] != null )
        {
            for ( MinorityPopulationType type = MinorityPopulationType.Expatriate; type < MinorityPopulationType.Length; type++ )
                count += MinorityPopulation[Race][type];
        }

        return count;
    }

    public int GetTotalMinorityPopulation( RaceType Race, MinorityPopulationType MinorityType )
    {
        int count = 0;

        if ( MinorityPopulation[Race] != null )
            count += MinorityPopulation[Race][MinorityType];

        return count;
    }

    /// <summary>
    /// Skips the nine child bands. Every other slot, including None through the default case,
    /// counts as adult.
    /// </summary>
    public int GetTotalAdultPopulation()
    {
        int count = 0;

        for ( ProfessionType i = ProfessionType.None; i < ProfessionType.Length; i++ )
        {
            switch( i )
            {
                case ProfessionType.Children1:
                case ProfessionType.Children2:
                case ProfessionType.Children3:
                case ProfessionType.Children4:
                case ProfessionType.Children5:
                case ProfessionType.Children6:
                case ProfessionType.Children7:
                case ProfessionType.Children8:
                case ProfessionType.Children9:
                    break; //not an adult
                case ProfessionType.GroundSoldiers:
                case ProfessionType.Civilians:
                default:
                    count += Population[i];
                    break;
            }
        }

        return count;
    }

    /// <summary>
    /// Kills with no forced profession, so minorities may also be chosen when CanKillMinorities
    /// allows it.
    /// </summary>
    public int KillPopulation(int Count, bool CanKillLastPopulation, bool CanReduceInfectedAndAFACounts, bool CanKillMinorities, bool FromExternalSource)
    {
        return KillPopulation( ProfessionType.None, Count, CanKillLastPopulation,
            CanReduceInfectedAndAFACounts, CanKillMinorities, FromExternalSource );
    }

    /// <summary>
    /// Removes up to Count people and returns how many actually died, which can be fewer. Nothing
    /// dies when the source is external and the node is invincible. Each pass removes one chunk,
    /// sized as in maturation, from either the minorities or the main population.
    /// </summary>
    public int KillPopulation( ProfessionType ForceTargetType, int Count, bool CanKillLastPopulation, bool CanReduceInfectedAndAFACounts, bool CanKillMinorities, bool FromExternalSource )
    {
        int killed = 0;
        if ( FromExternalSource && GetIsInvincible() )
            return killed;

        int killedThisChunk = 0;
        for ( int i = 0; i < Count; i++ )
        {
            killedThisChunk = killed;
            int amountToKill = 1;
            if ( Count - i > 100000000 )
                amountToKill = 1000000;
            else if ( Count - i > 50000000 )
                amountToKill = 500000;
            else if ( Count - i > 25000000 )
                amountToKill = 250000;
            else if ( Count - i > 10000000 )
                amountToKill = 100000;
            else if ( Count - i > 5000000 )
                amountToKill = 50000;
            else if ( Count - i > 2500000 )
                amountToKill = 25000;
            else if ( Count - i > 1000000 )
                amountToKill = 10000;
            else if ( Count - i > 500000 )
                amountToKill = 5000;
            else if ( Count - i > 250000 )
                amountToKill = 2500;
            else if ( Count - i > 100000 )
                amountToKill = 1000;
            else if ( Count - i > 50000 )
                amountToKill = 500;
            else if ( Count - i > 25000 )
                amountToKill = 250;
            else if ( Count - i > 10000 )
                amountToKill = 100;
            else if ( Count - i > 5000 )
                amountToKill = 50;
            else if ( Count - i > 2500 )
                amountToKill = 25;
            else if ( Count - i > 1000 )
                amountToKill = 10;
            else if ( Count - i > 500 )
                amountToKill = 5;
            else if ( Count - i > 300 )
                amountToKill = 3;

            int actualPopCount = GetTotalPopulation( false );
            int totalMinorityPopCount = GetTotalMinorityPopulation();
            bool killingThisOne;
            // Minorities are never chosen when disallowed or when a profession is forced. They are
            // always chosen when the main population is 1 or less and minorities remain. Otherwise
            // they are chosen in proportion to size: 100 minority against 900 main needs Next(0,
            // 1000) to fall below 100.
            if ( !CanKillMinorities || ForceTargetType != ProfessionType.None )
                killingThisOne = false;
            else if ( actualPopCount <= 1 && totalMinorityPopCount > 0 )
                killingThisOne = true;
            else
                killingThisOne = Configuration.PermanentRandom.Next( 0, totalMinorityPopCount + actualPopCount ) < totalMinorityPopCount;

            if ( killingThisOne )
            {
                tempStatic_eligibleMinorityTypes.Clear();
                tempStatic_eligibleRaces.Clear();

                // A race is picked uniformly among races with any minority, not weighted by size.
                // Then one of that race's nonzero minority types is picked uniformly.
                for ( RaceType eligibleRaceIndex = RaceType.Acutian; eligibleRaceIndex < RaceType.Length; eligibleRaceIndex++ )
                {
                    if ( GetTotalMinorityPopulation( eligibleRaceIndex ) <= 0 )
                        continue;
                    tempStatic_eligibleRaces.Add( eligibleRaceIndex );
                }

                if(tempStatic_eligibleRaces.Count > 0)
                {
                    RaceType race = tempStatic_eligibleRaces[Configuration.PermanentRandom.Next( 0, tempStatic_eligibleRaces.Count )];
                    for ( MinorityPopulationType eligblePopTypeIndex = MinorityPopulationType.Expatriate; eligblePopTypeIndex < MinorityPopulationType.Length; eligblePopTypeIndex++ )
                    {
                        if ( GetTotalMinorityPopulation( race, eligblePopTypeIndex ) <= 0 )
                            continue;

                        tempStatic_eligibleMinorityTypes.Add( eligblePopTypeIndex );
                    }
                    if ( tempStatic_eligibleMinorityTypes.Count > 0 )
                    {
                        MinorityPopulationType targetType = tempStatic_eligibleMinorityTypes[Configuration.PermanentRandom.Next( 0, tempStatic_eligibleMinorityTypes.Count )];

                        // The kill is capped at what that cell holds, and the rest of the chunk is
                        // not carried elsewhere. A short chunk therefore moves i forward less and
                        // leaves more passes to run.
                        int actualKillAmount = amountToKill;
                        if ( MinorityPopulation[race][targetType] < actualKillAmount )
                            actualKillAmount = MinorityPopulation[race][targetType];

                        MinorityPopulation[race][targetType] -= actualKillAmount;
                        killed += actualKillAmount;
                        amountToKill -= actualKillAmount;
                    }
                }
            }
            else
            {
                // Unlike the minority path, an empty main population, or a protected last person,
                // ends the whole loop through break.
                int actualTotalPop = GetTotalPopulation( false );
                if ( actualTotalPop <= 0 )
                    break;
                if ( !CanKillLastPopulation && actualTotalPop <= 1 )
                    break; //out of pop and it was requested that we don't kill the last pop in an entirely empty planet

                tempStatic_eligibleProfessions.Clear();
                // Eligible professions are the nonzero ones from Children1 onward, limited to
                // ForceTargetType when one is given. A forced profession that is empty ends the
                // loop.
                for ( ProfessionType eligibleIndex = ProfessionType.Children1; eligibleIndex < ProfessionType.Length; eligibleIndex++ )
                {
                    if ( Population[eligibleIndex] <= 0 )
                        continue;
                    if ( ForceTargetType != ProfessionType.None && ForceTargetType != eligibleIndex )
                        continue;

                    tempStatic_eligibleProfessions.Add( eligibleIndex );
                }

                if ( tempStatic_eligibleProfessions.Count <= 0 )
                    break; //no one left

                // Each pass, not each death, can lower the anti-Federation or infected stockpiles
                // by at most one.
                if ( CanReduceInfectedAndAFACounts )
                {
                    if ( Stockpile[StockpileItemType.AntiFederationInsurgents] >= 1f || Stockpile[StockpileItemType.AntiFederationDemonstrators] >= 1f )
                    {
                        // The chance equals the anti-Federation share of the population. 50
                        // insurgents plus 50 demonstrators in 1000 people gives a 10 percent
                        // chance per pass.
                        float percentageOfDeathTargetsToReduceInfectionRank = ( Stockpile[StockpileItemType.AntiFederationDemonstrators] + Stockpile[StockpileItemType.AntiFederationInsurgents] ) / ( actualTotalPop );
                        if ( Configuration.PermanentRandom.NextFloat( 0f, 1f ) < percentageOfDeathTargetsToReduceInfectionRank )
                        {
                            // Insurgents are reduced when fewer than one demonstrator remains.
                            // Otherwise a coin flip picks insurgents, provided at least one
                            // exists.
                            bool reduceInsurgents = Stockpile[StockpileItemType.AntiFederationDemonstrators] < 1f;
                            if ( !reduceInsurgents )
                                reduceInsurgents = Stockpile[StockpileItemType.AntiFederationInsurgents] >= 1f && Configuration.PermanentRandom.NextBool();

                            if ( reduceInsurgents )
                                Stockpile[StockpileItemType.AntiFederationInsurgents]--;
                            else
                                Stockpile[StockpileItemType.AntiFederationDemonstrators]--;
                        }
                    }
                    if ( Stockpile[StockpileItemType.InfectedPopulation] >= 1f )
                    {
                        float percentageOfDeathTargetsToReduceInfectionRank = ( Stockpile[StockpileItemType.InfectedPopulation] ) / ( actualTotalPop );
                        // Quarantine raises the chance to at least one half. For example, 100
                        // infected in 1000 people rises from 0.1 to 0.5.
                        if ( GetHasQuarantineInEffect() && percentageOfDeathTargetsToReduceInfectionRank < 0.5f )
                            percentageOfDeathTargetsToReduceInfectionRank = 0.5f;
                        if ( Configuration.PermanentRandom.NextFloat( 0f, 1f ) < percentageOfDeathTargetsToReduceInfectionRank )
                            Stockpile[StockpileItemType.InfectedPopulation]--;
                    }
                }

                ProfessionType targetType = tempStatic_eligibleProfessions[Configuration.PermanentRandom.Next( 0, tempStatic_eligibleProfessions.Count )];

                int actualKillAmount = amountToKill;
                if ( Population[targetType] < actualKillAmount )
                    actualKillAmount = Population[targetType];
                // Keeps one person alive when asked to. With 5 people in total and a profession
                // holding 5, a chunk of 10 is cut to 4.
                if ( !CanKillLastPopulation && actualKillAmount > actualTotalPop - 1 )
                    actualKillAmount = actualTotalPop - 1;

                Population[targetType] -= actualKillAmount;
                killed += actualKillAmount;
                amountToKill -= actualKillAmount;
            }

            // The pass's own deaths are the change in killed since the pass began. Only counts
            // above one skip i ahead, and a pass that kills nobody still uses up one iteration.
            killedThisChunk = killed - killedThisChunk;
            if ( killedThisChunk > 1 )
                i += killedThisChunk - 1; //so that we don't run out of pop prematurely when dealing with bigfraggin numbers
        }

        return killed;
    }
}
