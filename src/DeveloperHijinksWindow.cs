/*
 * A developer cheat panel held in one static instance. SubclassInit lays out rows of buttons and
 * dropdowns once. Each button's delegate changes global World or Game state when clicked, and most
 * of them act on the node where the home fleet is docked, which is looked up again on every click.
 * Each dropdown is captured by the button beside it and is read only at click time. Show opens the
 * panel only in developer mode and never at game start, and SubclassPreRender refreshes the
 * observer-mode button's text before each draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DeveloperHijinksWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Created eagerly when the type is first used, and the constructor is private, so this is the
    /// only instance.
    /// </summary>
    public static DeveloperHijinksWindow Instance = new DeveloperHijinksWindow();
    /// <summary>
    /// Assigned in SubclassInit and dereferenced in SubclassPreRender, so pre-render depends on
    /// init having run first.
    /// </summary>
    public ZenmevelButton observerModeButton;

    private DeveloperHijinksWindow()
    {
        this.OverrideBackgroundStyle = Game.defPanelTextWhite; //this is used because we want buttons that use custom images in this window, and custom images by default draw with white tinting to full opacity
        this.IsPaletteStyleWindow = true;
        this.DrawLayer = DrawLayer.GUI_DevHijinksWindow;
    }
    protected override void SubclassReinitializeForNewGame() { }
    protected override void SubclassInit()
    {
        // The HUD toggle only appears in developer mode, and it starts a new layout column before
        // the cheat buttons.
        if (Game.Instance.IsDeveloperMode)
        {
            EndLayoutColumnAndStartAnother();
            AddButton(400, 26, "Toggle Game HUD", delegate(bool a) {
                Game.Instance.ShowGameHUD = !Game.Instance.ShowGameHUD;
            } );
        }
        AddButton(400, 26, "Combat: Kill All Enemy Ships", delegate(bool a)
        {
            // Only works inside a non-simulation combat, because CurrentCombat is read right after
            // this check.
            if (!World.Instance.GetIsInNonSimulationCombat()) return;
            World.Instance.CurrentCombat.GetPlayerSide().DoForShipsThatAreHostileToMe(
                delegate(Ship ship)
                {
                    // Ships that are already destroyed are skipped so they take no second hit; the
                    // rest take damage large enough to be lethal in practice.
                    if (ship.GetHasBeenDestroyed()) return;
                    ship.TakeDamage(999999999, null, true);
                });
        });

        AddButton(400, 26, "Max Docked Race's Influence", delegate (bool a)
        {
            MetaMapNode node = World.Instance.GetHomeFleetDockedNode(false, false);
            // The owner is read below, so a missing node or an owner of RaceType.None only logs
            // and exits.
            if (node == null || node.Owner.Type == RaceType.None)
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Nothing to do!", Verbosity.Displayed);
                return;
            }

            ZenmevelDebugging.ZenmevelDebugLogSingleLine("Maxed influence for " + node.Owner.NamePlural, Verbosity.Displayed);

            // Adds 100000 influence under the cheat factor; "maxed" relies on that amount being
            // far above normal play.
            node.Owner.State.ShiftInfluence(InfluenceFactorType.Cheat_Positive, 100000f, false);
        });

        AddButton(400, 26, "Add 100k of each resource to Docked", delegate(bool a)
        {
            // Like most node handlers below, this is a no-op during non-simulation combat or when
            // the fleet is not docked.
            if (World.Instance.GetIsInNonSimulationCombat()) return;
            MetaMapNode node = World.Instance.GetHomeFleetDockedNode(false, false);
            if (node == null) return;
            // This walks the enum from Cesium up to Length, so it relies on all raw
            // resources lying contiguously after None.
            for (PlanetRawResourceType resource = PlanetRawResourceType.Cesium; resource < PlanetRawResourceType.Length; resource++)
                node.AddToStoredResourceAmount(resource, 100000);
        });

        AddButton(400, 26, "Add 1 million Credit", delegate(bool a)
        {
            World.Instance.Credit += 1000000;
        });

        AddButton(400, 26, "Clear Node DefenseArmadas", delegate (bool a)
        {
            if (World.Instance.GetIsInNonSimulationCombat()) return;
            MetaMapNode node = World.Instance.GetHomeFleetDockedNode(false, false);
            if (node == null) return;
            for (int i = 0; i < node.DefenseArmadas.Count; i++)
            {
                Armada armada = node.DefenseArmadas[i];
                // Each defense armada loses power equal to its own BasePowerLevel.
                armada.LosePower(armada.BasePowerLevel);
            }
        });

        AddButton(400, 26, "Nuke Docked Node", delegate(bool a)
        {
            if (World.Instance.GetIsInNonSimulationCombat()) return;
            MetaMapNode node = World.Instance.GetHomeFleetDockedNode(false, false);
            if (node == null) return;
            // Planet destruction logic runs only for major dockable nodes, but every node is
            // flagged as destroyed by AOE.
            if (node.TypeData.IsMajorDockableNode)
                node.DoPlanetOnDestroyedLogic();
            node.HasBeenDestroyedByMetaMapAOE = true;
        });

        {
            BeginRow();
            List<RaceType> raceTypes = new List<RaceType>();
            // The race list spans every race from Acutian up to, but not including, Length.
            for (RaceType ra = RaceType.Acutian; ra < RaceType.Length; ra++) raceTypes.Add(ra);
            ZenmevelSingleSelectDropdown<RaceType> maxAttitudeSelect = AddSingleSelect<RaceType>(200, 26, raceTypes);
            // Gives the dropdown an initial item so the handler's GetSelectedItem call has
            // something to read on the first click.
            maxAttitudeSelect.SetSelectionToFirstItemIfCurrentlyNull();
            AddButton(250, 26, "+10 Attitude Towards Race", delegate (bool a)
            {
                if (World.Instance.GetIsInNonSimulationCombat()) return;
                MetaMapNode node = World.Instance.GetHomeFleetDockedNode(false, false);
                if (node == null) return;
                // Shifts the docked owner's attitude toward the race chosen at click time, then
                // reports the resulting attitude value.
                node.Owner.State.ShiftAttitude(maxAttitudeSelect.GetSelectedItem(), AttitudeFactorType.OriginalInherentLike, 10f, false);
                ZenmevelGUIManager.Instance.AddLocalMessage(node.Owner.Name + " attitude towards " + maxAttitudeSelect.GetSelectedItem().GetData().Name + " is now " + node.Owner.State.GetAttitude(maxAttitudeSelect.GetSelectedItem()), ColorMath.LightYellow);
            });
            EndRow();
        }

        {
            BeginRow();
            List<RaceType> raceTypes = new List<RaceType>();
            for (RaceType ra = RaceType.Acutian; ra < RaceType.Length; ra++) raceTypes.Add(ra);
            // This block creates a second dropdown separate from the +10 row, so each row keeps
            // its own selection.
            ZenmevelSingleSelectDropdown<RaceType> maxAttitudeSelect = AddSingleSelect<RaceType>(200, 26, raceTypes);
            maxAttitudeSelect.SetSelectionToFirstItemIfCurrentlyNull();
            AddButton(250, 26, "-10 Attitude Towards Race", delegate (bool a)
            {
                if (World.Instance.GetIsInNonSimulationCombat()) return;
                MetaMapNode node = World.Instance.GetHomeFleetDockedNode(false, false);
                if (node == null) return;
                // Passes the same positive 10 as the +10 row; only the factor type differs between
                // the two buttons.
                node.Owner.State.ShiftAttitude(maxAttitudeSelect.GetSelectedItem(), AttitudeFactorType.OriginalInherentDislike, 10f, false);
                ZenmevelGUIManager.Instance.AddLocalMessage(node.Owner.Name + " attitude towards " + maxAttitudeSelect.GetSelectedItem().GetData().Name + " is now " + node.Owner.State.GetAttitude(maxAttitudeSelect.GetSelectedItem()), ColorMath.LightYellow);
            });
            EndRow();
        }

        {
            BeginRow();
            List<RaceType> raceTypes = new List<RaceType>();
            for (RaceType ra = RaceType.Acutian; ra < RaceType.Length; ra++) raceTypes.Add(ra);
            ZenmevelSingleSelectDropdown<RaceType> switchDockedOwnerSelect = AddSingleSelect<RaceType>(200, 26, raceTypes);
            switchDockedOwnerSelect.SetSelectionToFirstItemIfCurrentlyNull();
            AddButton(250, 26, "Switch Docked Node Owner", delegate (bool a)
            {
                if (World.Instance.GetIsInNonSimulationCombat()) return;
                MetaMapNode node = World.Instance.GetHomeFleetDockedNode(false, false);
                if (node == null) return;
                // The new owner is whatever race the dropdown holds at click time.
                node.SwitchOwnerTo(switchDockedOwnerSelect.GetSelectedItem());
            });
            EndRow();

            BeginRow();
            List<NodeBuildingType> ntypes = new List<NodeBuildingType>();
            for (NodeBuildingType nt = NodeBuildingType.SolarShield; nt < NodeBuildingType.Length; nt++) ntypes.Add(nt);
            // Sorts by enum name so the dropdown is alphabetical rather than in declaration order,
            // for example "Alpha" before "Beta" whatever their numeric values.
            ntypes.Sort(
              delegate(NodeBuildingType Left, NodeBuildingType Right)
              {
                  return Left.ToString().CompareTo(Right.ToString());
              }
            );
            ZenmevelSingleSelectDropdown<NodeBuildingType> addBuildingSelect = AddSingleSelect<NodeBuildingType>(200, 26, ntypes);
            addBuildingSelect.SetSelectionToFirstItemIfCurrentlyNull();
            AddButton(250, 26, "Add Building To Docked Planet", delegate(bool a)
            {
                if (World.Instance.GetIsInNonSimulationCombat()) return;
                MetaMapNode node = World.Instance.GetHomeFleetDockedNode(true, false);
                if (node == null) return;
                // Each click raises the count for the chosen building type by one.
                node.Buildings[addBuildingSelect.GetSelectedItem()]++;
            });
            EndRow();

            BeginRow();
            List<NodeEventType> ntypes2 = new List<NodeEventType>();
            for (NodeEventType nt = NodeEventType.PatritotismRises; nt < NodeEventType.Length; nt++) ntypes2.Add(nt);
            ntypes2.Sort(
              delegate(NodeEventType Left, NodeEventType Right)
              {
                  return Left.ToString().CompareTo(Right.ToString());
              }
            );
            ZenmevelSingleSelectDropdown<NodeEventType> setEventSelect = AddSingleSelect<NodeEventType>(200, 26, ntypes2);
            setEventSelect.SetSelectionToFirstItemIfCurrentlyNull();
            AddButton(250, 26, "Set Event On Docked Node", delegate(bool a)
            {
                if (World.Instance.GetIsInNonSimulationCombat()) return;
                MetaMapNode node = World.Instance.GetHomeFleetDockedNode(false, false);
                if (node == null) return;
                // The event is stored on the node first, so the start logic and the notification
                // hook that follow act on this new event.
                node.CurrentEvent = NodeEvent.Create(setEventSelect.GetSelectedItem(), 10);
                node.CurrentEvent.Type.GetData().DoEventStartLogic(node);
                NotificationTypeData.Hook_EventStarted(node.CurrentEvent, node);
            });
            EndRow();

            BeginRow();
            List<DiseaseType> dtypes2 = new List<DiseaseType>();
            for (DiseaseType dt = DiseaseType.MaggotPox; dt < DiseaseType.Length; dt++) dtypes2.Add(dt);
            dtypes2.Sort(
              delegate(DiseaseType Left, DiseaseType Right)
              {
                  return Left.ToString().CompareTo(Right.ToString());
              }
            );
            ZenmevelSingleSelectDropdown<DiseaseType> setDiseaseSelect = AddSingleSelect<DiseaseType>(200, 26, dtypes2);
            setDiseaseSelect.SetSelectionToFirstItemIfCurrentlyNull();
            AddButton(250, 26, "Set Disease On Docked Planet", delegate(bool a)
            {
                if (World.Instance.GetIsInNonSimulationCombat()) return;
                MetaMapNode node = World.Instance.GetHomeFleetDockedNode(true, false);
                if (node == null) return;
                // Only the disease's start logic is run; nothing is assigned to the node here.
                setDiseaseSelect.GetSelectedItem().GetData().DoDiseaseStartLogic(node);
            });
            EndRow();

            AddButton(400, 26, "Add Random Trade Route To Docked Planet", delegate(bool a)
            {
                if (World.Instance.GetIsInNonSimulationCombat()) return;
                MetaMapNode dockedNode = World.Instance.GetHomeFleetDockedNode(true, false);
                if (dockedNode == null) return;
                bool foundIt = false;
                // DoForPlanets visits planets through a callback, so the foundIt flag makes every
                // later call return early and limits this to at most one new route per click.
                World.Instance.DoForPlanets(delegate(MetaMapNode node)
                {
                    if (foundIt) return;

                    PlanetRawResourceType result, sourceResult;
                    // A route is created only when the returned collection is empty, using the two
                    // resource types written to the out parameters.
                    if (dockedNode.GetMayFormTradeRouteWith(node, out result, out sourceResult).Count <= 0)
                    {
                        World.Instance.TradeRoutes.Add(TradeRoute.Create(dockedNode, sourceResult, node, result));
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine(dockedNode.IndividualName + " sending " + sourceResult.GetData().Name + " to " + node.IndividualName + " for " +  result.GetData().Name, Verbosity.Displayed);
                        foundIt = true;
                    }
                }
                );
            });


            // Created with empty text because SubclassPreRender sets the label before each draw.
            observerModeButton = AddButton(400, 26, "", delegate (bool a)
            {
                // Toggles membership of ObserverMode in EnabledConducts; the message then reports
                // World.Instance.ObserverMode as read after the toggle.
                if (World.Instance.EnabledConducts.Contains(ConductType.ObserverMode))
                    World.Instance.EnabledConducts.Remove(ConductType.ObserverMode);
                else
                    World.Instance.EnabledConducts.Add(ConductType.ObserverMode);

                ZenmevelGUIManager.Instance.AddLocalMessage("Observer mode status now: " + World.Instance.ObserverMode.ToString(), ColorMath.White);
            });

            AddButton(400, 26, "View Race Activity", delegate (bool a)
            {
                if (World.Instance.CurrentCombat == null) //if we're in our combat, none of this is recorded
                    CurrentActivityWindow.Instance.Show();
            });

            AddButton(400, 26, "Unlock One Achievement", delegate (bool a)
            {
                // Walks achievements in enum order and marks only the first incomplete one, then
                // returns, so each click unlocks exactly one until none remain.
                for (AchievementType achievement = AchievementType.OPCombatDifficulty; achievement < AchievementType.MaxValue; achievement++)
                {
                    if (!Achievement.GetIsAlreadyComplete(achievement))
                    {
                        Achievement.ImmediatelyMarkComplete(achievement);
                        return;
                    }
                }
            });


            AddButton(400, 26, "Fake Combat Success For Mechanics", delegate (bool a)
            {
                GameMechanicTypeData.DoAfterContractSucccessLogic(true, true);
            });
            
            AddButton(400, 26, "Trade Debug Info", delegate (bool a)
            {
                MetaMapNode selectedNode = World.Instance.GetHomeFleetDockedNode(true, false);
                if (selectedNode == null) return;
                ZenmevelCharacterBuffer logBuffer = new ZenmevelCharacterBuffer();
                logBuffer.Add(selectedNode.IndividualName);
                for (PlanetRawResourceType res = PlanetRawResourceType.Cesium;
                     res < PlanetRawResourceType.Length; res++)
                {
                    // Writes one line per resource as name:count:max; for example, a node with 2
                    // outgoing Cesium routes and a cap of 3 gives "Cesium:2:3".
                    logBuffer.Add("\n")
                        .Add(res.ToString()).Add(":")
                        .Add(selectedNode.GetOutgoingTradeRouteCount(res)).Add(":")
                        .Add(selectedNode.GetOutgoingTradeRouteMax(res));
                }
                ZenmevelDebugging.ZenmevelDebugLog(logBuffer.ToString());
            });

            AddButton(100, 26, "Close", delegate (bool a)
            {
                this.Close();
            });
        }
        // Runs after every control above has been added, and then the window is placed at (7, 7).
        this.SetFromControls();
        this.SetX(7);
        this.SetY(7);
    }

    protected override bool SubclassPreRender()
    {
        // Runs before each draw so the label follows the ObserverMode flag, however that flag was
        // changed.
        observerModeButton.SetText(World.Instance.ObserverMode ? "Observer Mode:On" : "Observer Mode:Off");

        return base.SubclassPreRender();
    }

    public void Show()
    {
        // The panel cannot be opened at game start or outside developer mode; the empty branch
        // below lets only developer mode reach the flag.
        if (Game.Instance.RunStatus == RunStatus.GameStart) return;
        if (Game.Instance.IsDeveloperMode) { }
        else return;
        this.ShouldBeDrawnNextGUIFrame = true;
    }
    public void Close()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
    }
}
