using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// This is the main game class; any method relating to the game as a whole probably goes in here
/// </summary>
public partial class Game {

    /// <summary>
    /// Static images are created once, when the class is first used, and shared by every rebuild of
    /// these buttons. The hover delegates compare against these same instances.
    /// </summary>
    public static GameImage imgTechRace = GameImage.Create( "TechRaceButton" );

    public static GameImage imgButtonRaceRelations = GameImage.Create( "RaceRelations" );
    public static GameImage imgButtonArmadaManagement = GameImage.Create( "ArmadaManagementButton" );
    public static GameImage imgButtonRacialPowerGrid = GameImage.Create( "RacialPowerGridButton" );

    public static GameImage imgButtonArmadaGraphs = GameImage.Create( "ArmadaGraphsButton" );
    public static GameImage imgButtonPopulationGraphs = GameImage.Create( "PopulationGraphsButton" );
    public static GameImage imgButtonPlanetHealthGraphs = GameImage.Create("PlanetHealthGraphsButton");

    public static GameImage imgButtonTechProgress = GameImage.Create( "TechProgressButton" );

    /// <summary>
    /// Builds the tech race button. Its hover delegate recomputes the whole ranking every time it
    /// runs, so the tooltip always reflects the current state of every race.
    /// </summary>
    private void RaceButtonsForHover( int tooltipX, int tooltipY )
    {


        var ButtonRaceStats = GUIElement.Create( this, "ButtonRaceStats", imgTechRace,
            delegate( ZenmevelMouseInput input )
            {
                // Records which image was hovered so it can be drawn a second time on top of the
                // standard one. Every hover delegate in this file sets it first.
                Game.Instance.ButtonImageToDrawTwice = imgTechRace;

                List<RefPair<RaceType,RefPair<int,int>>> list = new List<RefPair<RaceType,RefPair<int,int>>>();
                // RaceType.None goes into the list before the loop, so its row always appears,
                // even when no race is alive. It is sorted along with the other rows.
                list.Add( RefPair<RaceType,RefPair<int,int>>.Create( RaceType.None, RefPair<int,int>.Create( RaceType.None.GetData().State.GetTechnologyKnownCount_ForTechRace_EXP2(), RaceType.None.GetData().State.GetTechnologyNeededCount_ForTechRace_EXP2() ) ) );

                int TechKnown = 0;
                int TechsNeeded = 0;
                for ( int i = 0; i < World.Instance.Races.Count; i++ )
                {
                    var rState = World.Instance.Races[i];
                    // Races that are no longer alive are left out of the ranking entirely.
                    if ( !rState.GetIsStillAlive( true ) )
                        continue;
                    TechKnown = rState.GetTechnologyKnownCount_ForTechRace_EXP2();
                    TechsNeeded = rState.GetTechnologyNeededCount_ForTechRace_EXP2();
                    list.Add( RefPair<RaceType,RefPair<int,int>>.Create( rState.TypeData.Type, RefPair<int,int>.Create( TechKnown, TechsNeeded ) ) );
                }
                // Sorts ascending by techs still missing (needed minus known), so the race closest
                // to finishing comes first. Ties fall back to the plural name, so equal counts
                // always come out in the same order.
                list.Sort( delegate( RefPair<RaceType,RefPair<int,int>> Left, RefPair<RaceType,RefPair<int,int>> Right )
                {
                    // The sort key is RightItem (needed) minus LeftItem (known). For example, 40
                    // needed and 30 known gives 10 missing, which ranks ahead of 40 needed and 25
                    // known (15 missing).
                    int result = (Left.RightItem.RightItem - Left.RightItem.LeftItem).CompareTo( Right.RightItem.RightItem - Right.RightItem.LeftItem );
                    if ( result != 0 )
                        return result;
                    return Left.LeftItem.GetData().NamePlural.CompareTo( Right.LeftItem.GetData().NamePlural );
                } );
                var buffer = new ZenmevelCharacterBuffer();
                for ( int i = 0; i < list.Count; i++ )
                {
                    var refPair = list[i];
                    // A newline goes before every row except the first, so the tooltip has no
                    // leading or trailing blank line.
                    if ( i > 0 ) buffer.Add( "\n" );
                    // The format arguments are colored name, known, needed, missing, and the
                    // percent still missing. For example, 30 of 40 known gives 100 - 75 = "25". If
                    // needed is 0 the float division yields NaN or infinity, not an exception.
                    buffer.Add( 
                        string.Format( Language.Current.GetValue( "TechRaceListItem" ), 
                        refPair.LeftItem.GetData().ColorHex + refPair.LeftItem.GetData().NamePlural,
                        refPair.RightItem.LeftItem,
                        refPair.RightItem.RightItem,
                        refPair.RightItem.RightItem - refPair.RightItem.LeftItem,
                        (100f - (float)refPair.RightItem.LeftItem / (float)refPair.RightItem.RightItem * 100f).ToString( "0" ) ) );
                }

                // This button only shows a tooltip. It has no click handling, so it never opens a
                // window.
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( buffer.ToString(), TooltipLinePriorityType.Normal, tooltipX, tooltipY, TooltipAnchoringType.BottomLeftAlign );

                return true;
            } );
        ButtonRaceStats.FillColor = ColorMath.White;
        ButtonRaceStats.Width = 34;
        ButtonRaceStats.Height = 34;
        ButtonRaceStats.TextSize = btnTextSize;
        ButtonRaceStats.TextColor = ColorMath.White;
        ButtonRaceStats.AutoSizeTo = this;
        ButtonRaceStats.AutoSizeToHSide = ZenmevelScreenSide.Right;
        ButtonRaceStats.AutoSizeToVSide = ZenmevelScreenSide.Bottom;
        // All buttons are positioned in unscaled units from the bottom-right corner, because they
        // are sized to this element with the Right and Bottom sides and AnchorToCorner. When
        // adding a button, keep its UnscaledY clear of the others in the same column.
        ButtonRaceStats.UnscaledX = 32;
        ButtonRaceStats.UnscaledBufferX = 2;
        ButtonRaceStats.UnscaledY = 218;
        ButtonRaceStats.UnscaledBufferY = 2;
        ButtonRaceStats.AnchorToCorner = true;
    }
    /// <summary>
    /// Builds the buttons that open the management windows, then the graph buttons. If a world
    /// exists, it also builds the four map toggle buttons.
    /// </summary>
    private void GeneralControlButtonsForHover( int tooltipX, int tooltipY )
    {
        var ButtonArmadaManagement = GUIElement.Create( this, "ButtonArmadaManagement", imgButtonArmadaManagement,
            delegate( ZenmevelMouseInput input )
            {
                Game.Instance.ButtonImageToDrawTwice = imgButtonArmadaManagement;

                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue("ArmadaManagementButtonTooltip"), TooltipLinePriorityType.Normal, tooltipX, tooltipY, TooltipAnchoringType.BottomLeftAlign );

                // The tooltip is added on every hover pass, but the window opens only on the
                // first, unhandled left mouse down. Without this check the window would reopen on
                // every frame while the button is hovered or held.
                if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                    return true;
                ArmadaManagementWindow.Instance.Show();

                return true;
            } );
        ButtonArmadaManagement.FillColor = ColorMath.White;
        ButtonArmadaManagement.Width = 34;
        ButtonArmadaManagement.Height = 34;
        ButtonArmadaManagement.TextSize = btnTextSize;
        ButtonArmadaManagement.TextColor = ColorMath.White;
        ButtonArmadaManagement.AutoSizeTo = this;
        ButtonArmadaManagement.AutoSizeToHSide = ZenmevelScreenSide.Right;
        ButtonArmadaManagement.AutoSizeToVSide = ZenmevelScreenSide.Bottom;
        ButtonArmadaManagement.UnscaledX = 32;
        ButtonArmadaManagement.UnscaledBufferX = 2;
        ButtonArmadaManagement.UnscaledY = 117;
        ButtonArmadaManagement.UnscaledBufferY = 2;
        ButtonArmadaManagement.AnchorToCorner = true;



        var ButtonRacialPowerGrid = GUIElement.Create( this, "ButtonRacialPowerGrid", imgButtonRacialPowerGrid,
            delegate( ZenmevelMouseInput input )
            {
                Game.Instance.ButtonImageToDrawTwice = imgButtonRacialPowerGrid;

                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue("RacialPowerGridTooltip"), TooltipLinePriorityType.Normal, tooltipX, tooltipY, TooltipAnchoringType.BottomLeftAlign );

                if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                    return true;
                RacialPowerGridWindow.Instance.Show();

                return true;
            } );
        ButtonRacialPowerGrid.FillColor = ColorMath.White;
        ButtonRacialPowerGrid.Width = 34;
        ButtonRacialPowerGrid.Height = 34;
        ButtonRacialPowerGrid.TextSize = btnTextSize;
        ButtonRacialPowerGrid.TextColor = ColorMath.White;
        ButtonRacialPowerGrid.AutoSizeTo = this;
        ButtonRacialPowerGrid.AutoSizeToHSide = ZenmevelScreenSide.Right;
        ButtonRacialPowerGrid.AutoSizeToVSide = ZenmevelScreenSide.Bottom;
        ButtonRacialPowerGrid.UnscaledX = 32;
        ButtonRacialPowerGrid.UnscaledBufferX = 2;
        ButtonRacialPowerGrid.UnscaledY = 276;
        ButtonRacialPowerGrid.UnscaledBufferY = 2;
        ButtonRacialPowerGrid.AnchorToCorner = true;



        var ButtonRaceRelations = GUIElement.Create( this, "ButtonRaceRelations", imgButtonRaceRelations,
            delegate( ZenmevelMouseInput input )
            {
                Game.Instance.ButtonImageToDrawTwice = imgButtonRaceRelations;

                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue("RaceRelationsTooltip"), TooltipLinePriorityType.Normal, tooltipX, tooltipY, TooltipAnchoringType.BottomLeftAlign );

                if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                    return true;
                RaceRelationsWindow.Instance.Show();

                return true;
            } );
        ButtonRaceRelations.FillColor = ColorMath.White;
        ButtonRaceRelations.Width = 34;
        ButtonRaceRelations.Height = 34;
        ButtonRaceRelations.TextSize = btnTextSize;
        ButtonRaceRelations.TextColor = ColorMath.White;
        ButtonRaceRelations.AutoSizeTo = this;
        ButtonRaceRelations.AutoSizeToHSide = ZenmevelScreenSide.Right;
        ButtonRaceRelations.AutoSizeToVSide = ZenmevelScreenSide.Bottom;
        ButtonRaceRelations.UnscaledX = 32;
        ButtonRaceRelations.UnscaledBufferX = 2;
        ButtonRaceRelations.UnscaledY = 160;
        ButtonRaceRelations.UnscaledBufferY = 2;
        ButtonRaceRelations.AnchorToCorner = true;





        var ButtonTechProgress = GUIElement.Create( this, "ButtonTechProgress", imgButtonTechProgress,
            delegate( ZenmevelMouseInput input )
            {
                Game.Instance.ButtonImageToDrawTwice = imgButtonTechProgress;

                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "TechnologyGridTooltip" ), TooltipLinePriorityType.Normal, tooltipX, tooltipY, TooltipAnchoringType.BottomLeftAlign );

                if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                    return true;
                TechnologyWindow.Instance.Show();
                return true;
            } );
        ButtonTechProgress.FillColor = ColorMath.White;
        ButtonTechProgress.Width = 34;
        ButtonTechProgress.Height = 34;
        ButtonTechProgress.TextSize = btnTextSize;
        ButtonTechProgress.TextColor = ColorMath.White;
        ButtonTechProgress.AutoSizeTo = this;
        ButtonTechProgress.AutoSizeToHSide = ZenmevelScreenSide.Right;
        ButtonTechProgress.AutoSizeToVSide = ZenmevelScreenSide.Bottom;
        ButtonTechProgress.UnscaledX = 32;
        ButtonTechProgress.UnscaledBufferX = 2;
        ButtonTechProgress.UnscaledY = 189;
        ButtonTechProgress.UnscaledBufferY = 2;
        ButtonTechProgress.AnchorToCorner = true;


        GraphButtonsForHover( tooltipX, tooltipY );


        // The toggle buttons read and change World.Instance both here and inside their delegates.
        // They are therefore only created when a world exists.
        if ( World.Instance != null )
        {
            // The pressed or unpressed image is chosen once, when the button is built. The image
            // changes only after the buttons are created again.
            var imgTogglePlanetSidebar = World.Instance.CurrentOverlay == OverlayType.AdvancedNodeDetails ? GameImage.Create( "TogglePlanetSidebarButton_Pressed" ) : GameImage.Create( "TogglePlanetSidebarButton" );

            var ButtonTogglePlanetSidebar = GUIElement.Create( this, "ButtonTogglePlanetSidebar", imgTogglePlanetSidebar,
                delegate( ZenmevelMouseInput input )
                {
                    Game.Instance.ButtonImageToDrawTwice = imgTogglePlanetSidebar;

                    ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "PlanetSidebarTooltip" ), TooltipLinePriorityType.Normal, tooltipX, tooltipY, TooltipAnchoringType.BottomLeftAlign );

                    if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                        return true;
                    if ( World.Instance.CurrentOverlay == OverlayType.AdvancedNodeDetails )
                        World.Instance.CurrentOverlay = OverlayType.None;
                    else
                        World.Instance.CurrentOverlay = OverlayType.AdvancedNodeDetails;

                    return true;
                } );
            ButtonTogglePlanetSidebar.FillColor = ColorMath.White;
            ButtonTogglePlanetSidebar.Width = 34;
            ButtonTogglePlanetSidebar.Height = 34;
            ButtonTogglePlanetSidebar.TextSize = btnTextSize;
            ButtonTogglePlanetSidebar.TextColor = ColorMath.White;
            ButtonTogglePlanetSidebar.AutoSizeTo = this;
            ButtonTogglePlanetSidebar.AutoSizeToHSide = ZenmevelScreenSide.Right;
            ButtonTogglePlanetSidebar.AutoSizeToVSide = ZenmevelScreenSide.Bottom;
            // The toggles sit in a row to the left of the advanced node details button. Each step
            // moves left by one 34-wide button plus a 2 gap.
            ButtonTogglePlanetSidebar.UnscaledX = (int)UIWin.AdvancedNodeDetailsButtonElement.X - 4 - 34;
            ButtonTogglePlanetSidebar.UnscaledBufferX = 2;
            ButtonTogglePlanetSidebar.UnscaledY = 79;
            ButtonTogglePlanetSidebar.UnscaledBufferY = 2;
            ButtonTogglePlanetSidebar.AnchorToCorner = true;

            var imgTogglePlanetOverlay = Game.Instance.DisplayingExtraSolarMapData ? GameImage.Create( "TogglePlanetOverlayButton_Pressed" ) : GameImage.Create( "TogglePlanetOverlayButton" );

            var ButtonToggleExtraSolarData = GUIElement.Create( this, "ButtonToggleExtraSolarData", imgTogglePlanetOverlay,
                delegate( ZenmevelMouseInput input )
                {
                    Game.Instance.ButtonImageToDrawTwice = imgTogglePlanetOverlay;

                    ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "MapDataTooltip" ), TooltipLinePriorityType.Normal, tooltipX, tooltipY, TooltipAnchoringType.BottomLeftAlign );

                    if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                        return true;
                    Game.Instance.DisplayingExtraSolarMapData = !Game.Instance.DisplayingExtraSolarMapData;

                    return true;
                } );
            ButtonToggleExtraSolarData.FillColor = ColorMath.White;
            ButtonToggleExtraSolarData.Width = 34;
            ButtonToggleExtraSolarData.Height = 34;
            ButtonToggleExtraSolarData.TextSize = btnTextSize;
            ButtonToggleExtraSolarData.TextColor = ColorMath.White;
            ButtonToggleExtraSolarData.AutoSizeTo = this;
            ButtonToggleExtraSolarData.AutoSizeToHSide = ZenmevelScreenSide.Right;
            ButtonToggleExtraSolarData.AutoSizeToVSide = ZenmevelScreenSide.Bottom;
            ButtonToggleExtraSolarData.UnscaledX = (int)UIWin.AdvancedNodeDetailsButtonElement.X - 4 - 34 * 2 - 2;
            ButtonToggleExtraSolarData.UnscaledBufferX = 2;
            ButtonToggleExtraSolarData.UnscaledY = 79;
            ButtonToggleExtraSolarData.UnscaledBufferY = 2;
            ButtonToggleExtraSolarData.AnchorToCorner = true;



            var imgToggleArmada = World.Instance.AllowHoveringOverArmadas ? GameImage.Create( "ToggleArmadaButton_Pressed" ) : GameImage.Create( "ToggleArmadaButton" );

            var ButtonToggleArmada = GUIElement.Create( this, "ButtonToggleArmada", imgToggleArmada,
                delegate( ZenmevelMouseInput input )
                {
                    Game.Instance.ButtonImageToDrawTwice = imgToggleArmada;

                    ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "AllowArmadaTooltip" ), TooltipLinePriorityType.Normal, tooltipX, tooltipY, TooltipAnchoringType.BottomLeftAlign );

                    if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                        return true;
                    World.Instance.AllowHoveringOverArmadas = !World.Instance.AllowHoveringOverArmadas;

                    return true;
                } );
            ButtonToggleArmada.FillColor = ColorMath.White;
            ButtonToggleArmada.Width = 34;
            ButtonToggleArmada.Height = 34;
            ButtonToggleArmada.TextSize = btnTextSize;
            ButtonToggleArmada.TextColor = ColorMath.White;
            ButtonToggleArmada.AutoSizeTo = this;
            ButtonToggleArmada.AutoSizeToHSide = ZenmevelScreenSide.Right;
            ButtonToggleArmada.AutoSizeToVSide = ZenmevelScreenSide.Bottom;
            ButtonToggleArmada.UnscaledX = (int)UIWin.AdvancedNodeDetailsButtonElement.X - 4 - 34 * 3 - 4;
            ButtonToggleArmada.UnscaledBufferX = 2;
            ButtonToggleArmada.UnscaledY = 79;
            ButtonToggleArmada.UnscaledBufferY = 2;
            ButtonToggleArmada.AnchorToCorner = true;




            var imgToggleClickToAttack = World.Instance.AllowClickToAttackArmadas ? GameImage.Create( "ToggleClickToAttackButton_Pressed" ) : GameImage.Create( "ToggleClickToAttackButton" );

            var ButtonToggleAttackCommands = GUIElement.Create( this, "ButtonToggleAttackCommands", imgToggleClickToAttack,
                delegate( ZenmevelMouseInput input )
                {
                    Game.Instance.ButtonImageToDrawTwice = imgToggleClickToAttack;

                    ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "AllowClickToAttackTooltip" ), TooltipLinePriorityType.Normal, tooltipX, tooltipY, TooltipAnchoringType.BottomLeftAlign );

                    if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                        return true;
                    World.Instance.AllowClickToAttackArmadas = !World.Instance.AllowClickToAttackArmadas;

                    return true;
                } );
            ButtonToggleAttackCommands.FillColor = ColorMath.White;
            ButtonToggleAttackCommands.Width = 34;
            ButtonToggleAttackCommands.Height = 34;
            ButtonToggleAttackCommands.TextSize = btnTextSize;
            ButtonToggleAttackCommands.TextColor = ColorMath.White;
            ButtonToggleAttackCommands.AutoSizeTo = this;
            ButtonToggleAttackCommands.AutoSizeToHSide = ZenmevelScreenSide.Right;
            ButtonToggleAttackCommands.AutoSizeToVSide = ZenmevelScreenSide.Bottom;
            ButtonToggleAttackCommands.UnscaledX = (int)UIWin.AdvancedNodeDetailsButtonElement.X - 4 - 34 * 4 - 6;
            ButtonToggleAttackCommands.UnscaledBufferX = 2;
            ButtonToggleAttackCommands.UnscaledY = 79;
            ButtonToggleAttackCommands.UnscaledBufferY = 2;
            ButtonToggleAttackCommands.AnchorToCorner = true;


        }
    }

    /// <summary>
    /// Builds the second column (UnscaledX 74) of graph buttons. Their UnscaledY values are 239,
    /// 268 and 297, which are 29 apart.
    /// </summary>
    private void GraphButtonsForHover( int tooltipX, int tooltipY )
    {


        var ButtonArmadaGraphs = GUIElement.Create( this, "ButtonArmadaGraphs", imgButtonArmadaGraphs,
            delegate( ZenmevelMouseInput input )
            {
                Game.Instance.ButtonImageToDrawTwice = imgButtonArmadaGraphs;

                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue("FleetGraphTooltip"), TooltipLinePriorityType.Normal, tooltipX, tooltipY, TooltipAnchoringType.BottomLeftAlign );

                if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                    return true;
                FleetGraphWindow.Instance.Show();

                return true;
            } );
        ButtonArmadaGraphs.FillColor = ColorMath.White;
        ButtonArmadaGraphs.Width = 34;
        ButtonArmadaGraphs.Height = 34;
        ButtonArmadaGraphs.TextSize = btnTextSize;
        ButtonArmadaGraphs.TextColor = ColorMath.White;
        ButtonArmadaGraphs.AutoSizeTo = this;
        ButtonArmadaGraphs.AutoSizeToHSide = ZenmevelScreenSide.Right;
        ButtonArmadaGraphs.AutoSizeToVSide = ZenmevelScreenSide.Bottom;
        ButtonArmadaGraphs.UnscaledX = 74;
        ButtonArmadaGraphs.UnscaledBufferX = 2;
        ButtonArmadaGraphs.UnscaledY = 268;
        ButtonArmadaGraphs.UnscaledBufferY = 2;
        ButtonArmadaGraphs.AnchorToCorner = true;







        var ButtonPopulationGraphs = GUIElement.Create( this, "ButtonPopulationGraphs", imgButtonPopulationGraphs,
            delegate( ZenmevelMouseInput input )
            {
                Game.Instance.ButtonImageToDrawTwice = imgButtonPopulationGraphs;

                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue("PopulationGraphTooltip"), TooltipLinePriorityType.Normal, tooltipX, tooltipY, TooltipAnchoringType.BottomLeftAlign );

                if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                    return true;
                PopulationGraphWindow.Instance.Show();

                return true;
            } );
        ButtonPopulationGraphs.FillColor = ColorMath.White;
        ButtonPopulationGraphs.Width = 34;
        ButtonPopulationGraphs.Height = 34;
        ButtonPopulationGraphs.TextSize = btnTextSize;
        ButtonPopulationGraphs.TextColor = ColorMath.White;
        ButtonPopulationGraphs.AutoSizeTo = this;
        ButtonPopulationGraphs.AutoSizeToHSide = ZenmevelScreenSide.Right;
        ButtonPopulationGraphs.AutoSizeToVSide = ZenmevelScreenSide.Bottom;
        ButtonPopulationGraphs.UnscaledX = 74;
        ButtonPopulationGraphs.UnscaledBufferX = 2;
        ButtonPopulationGraphs.UnscaledY = 239;
        ButtonPopulationGraphs.UnscaledBufferY = 2;
        ButtonPopulationGraphs.AnchorToCorner = true;




        var ButtonPlanetHealthGraphs = GUIElement.Create( this, "ButtonPlanetHealthGraphs", imgButtonPlanetHealthGraphs,
			delegate( ZenmevelMouseInput input )
		{
			Game.Instance.ButtonImageToDrawTwice = imgButtonPlanetHealthGraphs;

			ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue("PlanetHealthGraphTooltip"), TooltipLinePriorityType.Normal, tooltipX, tooltipY, TooltipAnchoringType.BottomLeftAlign );

			if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
				return true;
            // This window's Show takes an argument, and null is passed from here.
            PlanetaryHealthGraphWindow.Instance.Show( null );

			return true;
		} );
        ButtonPlanetHealthGraphs.FillColor = ColorMath.White;
        ButtonPlanetHealthGraphs.Width = 34;
        ButtonPlanetHealthGraphs.Height = 34;
        ButtonPlanetHealthGraphs.TextSize = btnTextSize;
        ButtonPlanetHealthGraphs.TextColor = ColorMath.White;
        ButtonPlanetHealthGraphs.AutoSizeTo = this;
        ButtonPlanetHealthGraphs.AutoSizeToHSide = ZenmevelScreenSide.Right;
        ButtonPlanetHealthGraphs.AutoSizeToVSide = ZenmevelScreenSide.Bottom;
        ButtonPlanetHealthGraphs.UnscaledX = 74;
        ButtonPlanetHealthGraphs.UnscaledBufferX = 2;
        ButtonPlanetHealthGraphs.UnscaledY = 297;
        ButtonPlanetHealthGraphs.UnscaledBufferY = 2;
        ButtonPlanetHealthGraphs.AnchorToCorner = true;
	}
}
