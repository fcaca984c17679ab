using System;
using System.Linq;
using UnityEngine;
using System.Diagnostics;
using Debug=System.Diagnostics.Debug;
using Lidgren.Network;
using System.IO;
using Steamworks;

/**
 * This is the overall game class that manages nearly everything... In general, any game "Logic" function
 * should go in this class, whereas any things that are purely related to rendering and NOT related to
 * the actual game's state should typically be a macro in MacroGameMethods
 */
public partial class Game
{
    public void ProcessChangesFromDirectControls()
    {
        // The early returns run before the pan and selection code, so nothing below runs while the
        // game is starting, fast-forwarding outside combat, showing a settings or chat overlay, or
        // holding queued narrative pages.
        if (Instance.RunStatus == RunStatus.GameStart || this.LocalPlayerAccount == null) return;
        
        //block interacting if we are actually simming superfast
        if (World.Instance.GetIsInNonSimulationCombat() == false && World.Instance.RemainingMonthsToSuperFastForwardAfterContract > 0) return;

        //in this case, instead of setting the flag below, we just don't bother checking for changes at all
        if (SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame || InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame || EditInputBindingWindow.Instance.ShouldBeDrawnNextGUIFrame
            || EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame || ChatPopup.Instance.ShouldBeDrawnNextGUIFrame)
            return;
        if (World.Instance.QueuedNarrativePages.Count > 0) return;

        //Combat won't update the simulation and selection is frozen.
        if (World.Instance.CurrentCombat != null)
        {
            // During combat the player's ship is put back into the selection on every pass.
            TryAddingShipToSelection(World.Instance.CurrentCombat.PlayerShip);
        }

        //nothing that's going to intercept, go ahead
        if (Instance.GetBlockingWindowShowing() == null)
        {
            // World distance per screen pixel grows as zoom shrinks, so the pan speed is scaled by
            // 1/Zoom and rounded up, with a floor of 1. Example: BasePanSpeed 10 at Zoom 0.25
            // gives 40.
            int panSpeed = Mathf.CeilToInt(this.GameSettings.BasePanSpeed / this.Zoom);
            if (panSpeed < 1)
                panSpeed = 1;
            // Up wins over down, and right wins over left, when both keys of a pair are active.
            if (Instance.ActiveKeyBinds[(int)KeyAction.PanUp] != InputSource.None)
                viewportCenterYActual -= (panSpeed * World.Instance.GetGameDeltaTime(false));
            else if (Instance.ActiveKeyBinds[(int)KeyAction.PanDown] != InputSource.None)
                viewportCenterYActual += (panSpeed * World.Instance.GetGameDeltaTime(false));
            if (Instance.ActiveKeyBinds[(int)KeyAction.PanRight] != InputSource.None)
                viewportCenterXActual += (panSpeed * World.Instance.GetGameDeltaTime(false));
            else if (Instance.ActiveKeyBinds[(int)KeyAction.PanLeft] != InputSource.None)
                viewportCenterXActual -= (panSpeed * World.Instance.GetGameDeltaTime(false));

            //clear their flags
            Instance.ActiveKeyBinds[(int)KeyAction.PanUp] = InputSource.None;
            // The pan flags are cleared after every pass, so panning continues only while the
            // input keeps setting them each frame.
            Instance.ActiveKeyBinds[(int)KeyAction.PanDown] = InputSource.None;
            Instance.ActiveKeyBinds[(int)KeyAction.PanRight] = InputSource.None;
            Instance.ActiveKeyBinds[(int)KeyAction.PanLeft] = InputSource.None;
        }

        if (Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyAction.ToggleFreezePositionsOnScreen] != InputSource.None)
        {
            Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyAction.ToggleFreezePositionsOnScreen] = InputSource.None;
        }
    }

    public void MouseWheel(float MouseWheelDelta)
    {
        // An expanded dropdown takes the wheel before any window or the map zoom does.
        if (ZenmevelGUIManager.Instance.ExpandedDropdown != null)
        {
            ZenmevelGUIManager.Instance.ExpandedDropdown.HandleMouseWheel(MouseWheelDelta);
            return;
        }
        //we don't need to check for modal blockers because mouse wheel events only get created for mouse zones register for them
        AbstractZenmevelWindow window;
        for (int i = 0; i < ZenmevelGUIManager.Instance.AllWindows.Count; i++)
        {
            window = ZenmevelGUIManager.Instance.AllWindows[i];
            // The first drawn window that reports handling the wheel stops the search, so window
            // order decides which one wins.
            if (window.ShouldBeDrawnNextGUIFrame)
                if (window.TryHandleMouseWheelInternal(MouseWheelDelta))
                    return;
        }

        if (ZenmevelGUIManager.Instance.GetHasOpenWindow(false, true, true) == false)
        {

            // Wheel zoom applies only in a running or paused game. A negative delta zooms out by
            // one step, and a step held with the faster-zoom key counts as two.
            if (this.RunStatus != RunStatus.Running && this.RunStatus != RunStatus.Paused) return;
            this.DoZoom(1, MouseWheelDelta < 0, !this.GameSettings.MouseZoomInCenterOnCursor, this.GameSettings.WheelZoomSpeed);
        }
        else
        {
            // These windows are checked in a fixed order, and only the first one found drawn gets
            // the wheel.
            if (NotificationHistoryWindow.Instance.ShouldBeDrawnNextGUIFrame)
                NotificationHistoryWindow.Instance.HandleMouseWheel(MouseWheelDelta);
            else if (AlienBleatsWindow.Instance.ShouldBeDrawnNextGUIFrame)
                AlienBleatsWindow.Instance.HandleMouseWheel(MouseWheelDelta);
            else if (TipsWindow.Instance.ShouldBeDrawnNextGUIFrame)
                TipsWindow.Instance.HandleMouseWheel(MouseWheelDelta);
            else if (TechnologyWindow.Instance.ShouldBeDrawnNextGUIFrame)
                TechnologyWindow.Instance.HandleMouseWheel(MouseWheelDelta);
            else if (ShipTypeDetailsWindow.Instance.ShouldBeDrawnNextGUIFrame)
                ShipTypeDetailsWindow.Instance.HandleMouseWheel(MouseWheelDelta);
            else if (RaceAttitudeBarGraphWindow.Instance.ShouldBeDrawnNextGUIFrame)
                RaceAttitudeBarGraphWindow.Instance.HandleMouseWheel(MouseWheelDelta);
            else if (PostContractResultsWindow.Instance.ShouldBeDrawnNextGUIFrame)
                PostContractResultsWindow.Instance.HandleMouseWheel(MouseWheelDelta);
            else if (LogbookWindow.Instance.ShouldBeDrawnNextGUIFrame)
                LogbookWindow.Instance.HandleMouseWheel(MouseWheelDelta);
            else if (AdviserWindow.Instance.ShouldBeDrawnNextGUIFrame)
                AdviserWindow.Instance.HandleMouseWheel(MouseWheelDelta);
            else if (FederationWindow.Instance.ShouldBeDrawnNextGUIFrame)
                FederationWindow.Instance.HandleMouseWheel(MouseWheelDelta);
            else if (InventoryWindow.Instance.ShouldBeDrawnNextGUIFrame)
                InventoryWindow.Instance.HandleMouseWheel(MouseWheelDelta);
        }
    }

    private void DoZoom(int Ticks, bool ZoomOut, bool CenterZoom, float Speed)
    {

        //only precalculate the table on demand for most users
        //precalculate this table just once, since we can then easily look up where we need to go very easily
        if (this.zoomTable == null || this.lastZoomTableIncrements != Instance.GameSettings.ZoomIncrements)
        {
            this.zoomTable = new float[Instance.GameSettings.ZoomIncrements + 1];
            this.lastZoomTableIncrements = Instance.GameSettings.ZoomIncrements;
            //this will help split up the distance to zoom over the increments evenly;
            //first we dedicate the first sixth of the total table length, zoom goes from 1.0f->0.4f (0.6f)
            //then we dedicate the next third of the table; zoom goes 0.4f-0.15f, for .25f distance
            //finally we take the last half of the table, zoom goes from 0.15f->0.008f, or .142f distance
            int firstDif = this.zoomTable.Length / 6;
            int secondDif = firstDif + firstDif;
            int thirdDif = firstDif + firstDif + firstDif;
            // The table splits into three runs: the first sixth of the entries drops zoom from 1.0
            // to 0.4, the next two sixths drop it to 0.15, and the rest drop it to 0.008. Example:
            // with ZoomIncrements 59 the table has 60 entries, so firstDif is 10, secondDif 20 and
            // thirdDif 30. The steps are then 0.6/10 = 0.06, 0.25/20 = 0.0125 and 0.142/30, about
            // 0.0047.
            FInt firstDelta = ((FInt.FromParts(1, 0) - (FInt.FromParts(0, 400))) / firstDif);
            FInt secondDelta = ((FInt.FromParts(0, 400) - (FInt.FromParts(0, 150))) / secondDif);
            FInt thirdDelta = ((FInt.FromParts(0, 150) - (FInt.FromParts(0, 8))) / thirdDif);
            // If a step rounded down to zero in fixed point, the zoom would stall across a whole
            // run, so each step is at least FInt.Smallest.
            if (secondDelta < FInt.Smallest) secondDelta = FInt.Smallest;
            if (thirdDelta < FInt.Smallest) thirdDelta = FInt.Smallest;
            float currentZoom = 1.0f;
            for (int i = 0; i < this.zoomTable.Length; i++)
            {
                this.zoomTable[i] = currentZoom;
                // The middle run covers indexes firstDif up to thirdDif, which is secondDif
                // entries, matching the divisor used for secondDelta.
                if (i < firstDif)
                    currentZoom -= firstDelta.ToFloatNonSim();
                else if (i < thirdDif)
                    currentZoom -= secondDelta.ToFloatNonSim();
                else
                    currentZoom -= thirdDelta.ToFloatNonSim();
                // Each value is stored before it is decremented, so clamping at Length - 2 makes
                // the last entry always FullMaxZoom. No entry ever goes below FullMaxZoom.
                if (currentZoom < Game.FullMaxZoom || i >= this.zoomTable.Length - 2)
                    currentZoom = Game.FullMaxZoom;
            }
        }

        //find a place in the table where the current zoom is at, and then adjust our new zoom level based on table information
        float thisCurrentZoom = Instance.GetAdditiveZoom(!ZoomOut);
        int tableIndex = 0;
        // The table is descending, so this finds the first entry at or below the current zoom, and
        // zooming moves from that step.
        for (int i = 0; i < zoomTable.Length; i++)
        {
            if (zoomTable[i] == thisCurrentZoom)
            {
                tableIndex = i;
                break;
            }
            if (zoomTable[i] < thisCurrentZoom)
            {
                tableIndex = i;
                break;
            }
        }
        if (Instance.ActiveKeyBinds[(int)KeyAction.HoldKeyToZoomFaster] != InputSource.None)
            Ticks *= 2;
        // Zooming out moves toward higher indexes, which hold smaller zoom values. The index is
        // clamped to the table bounds, so extra ticks at either end stop at the limit.
        if (ZoomOut) tableIndex += Ticks;
        else tableIndex -= Ticks;
        if (tableIndex < 0) tableIndex = 0;
        else if (tableIndex >= zoomTable.Length) tableIndex = zoomTable.Length - 1;
        thisCurrentZoom = zoomTable[tableIndex];

        // SetZoomWithSpeed is skipped when the step lands on the current zoom, for example when
        // the index is already at a bound.
        if (thisCurrentZoom != this.Zoom)
            SetZoomWithSpeed(thisCurrentZoom, false, CenterZoom, Speed);
    }

    //note, I won't make other functions with the name PointFromCursor, because then I'd have to do
    //casts to avoid ambiguous calls
    public ZenmevelPoint PointFromCursor(ZenmevelPoint P) { return this.PointFromCursor(P.X, P.Y); }
    public ZenmevelPoint PointFromCursor(int X, int Y)
    {
        // Screen to world: divide by zoom, then add the viewport origin. Example: Zoom 0.5,
        // ViewportX 100 and screen X 30 give world X 160.
        return ZenmevelPoint.Create(GetWorldDistanceFromScreenDistance(X) + this.ViewportX,
                             GetWorldDistanceFromScreenDistance(Y) + this.ViewportY);
    }

    /// <summary>
    /// this only works with a distance from origin, not a viewport relative location! Used for converting mouse movements to world space
    /// </summary>
    public int GetWorldDistanceFromScreenDistance(int Distance) { return Mathf.RoundToInt(Distance / this.Zoom); }

    //note, I won't make other functions with the name PointToCursor, because then I'd have to do
    //casts to avoid ambiguous calls
    public ZenmevelPoint PointToCursor(ZenmevelPoint P) { return this.PointToCursor(P.X, P.Y); }
    public ZenmevelPoint PointToCursor(int X, int Y)
    {
        // World to screen is the inverse: subtract the viewport origin, then multiply by zoom.
        // World X 160 gives back 30 in the example above. Each direction rounds on its own, so a
        // round trip can be off by one.
        X -= this.ViewportX;
        /*always*/
        X = Mathf.RoundToInt(X * this.Zoom);

        Y -= this.ViewportY;
        /*always*/
        Y = Mathf.RoundToInt(Y * this.Zoom);

        return ZenmevelPoint.Create(X, Y);
    }

    public int XToCursor(int X)
    {
        X -= this.ViewportX;
        /*always*/
        X = Mathf.RoundToInt(X * this.Zoom);

        return X;
    }

    public int YToCursor(int Y)
    {
        Y -= this.ViewportY;
        /*always*/
        Y = Mathf.RoundToInt(Y * this.Zoom);

        return Y;
    }

    private void DoExportEventsSpreadsheet()
    {
        if (Instance.RunStatus == RunStatus.GameStart) return; //need to be loaded in a game

        ZenmevelCharacterBuffer buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
        try
        {
            buffer.Add("Planet");
            buffer.Add(",").Add("Race");
            // The CSV has two sections separated by a blank line. The first has one row per planet
            // with a column per RCI bar. The second has one row per planet and event type, listing
            // only likelihoods above zero.
            for (RCIBarType i = RCIBarType.Economic; (int)i < (int)RCIBarType.Length; i++)
                buffer.Add(",").Add(i.ToString());

            World.Instance.DoForPlanets((MetaMapNode node) => {
                buffer.Add(Environment.NewLine);
                buffer.Add(node.IndividualName);
                buffer.Add(",").Add(node.Owner.Type.ToString());
                for (RCIBarType i = RCIBarType.Economic; (int)i < (int)RCIBarType.Length; i++)
                    buffer.Add(",").Add(node.GetRCIImpact(i, RCIImpact.DisplayOnly_LiteralValue));
            });

            buffer.Add(Environment.NewLine);
            buffer.Add(Environment.NewLine);
            buffer.Add("Planet");
            buffer.Add(",").Add("Race");
            buffer.Add(",").Add("EventType");
            buffer.Add(",").Add("Likelihood");

            World.Instance.DoForPlanets((MetaMapNode node) => {
                for (NodeEventType k = NodeEventType.PatritotismRises; (int)k < (int)NodeEventType.Length; k++)
                {
                    int likelihood = k.GetData().GetLikelihoodFor(node);
                    if (likelihood <= 0) continue;
                    buffer.Add(Environment.NewLine);
                    buffer.Add(node.IndividualName);
                    buffer.Add(",").Add(node.Owner.Type.ToString());
                    buffer.Add(",").Add(k.ToString());
                    buffer.Add(",").Add(likelihood);
                }
            });

            // Any old error file of the same name is cleared before the export is written.
            ClearErrorFileIfExists("EventsExport.csv");
            Configuration.WriteToInfoFile("EventsExport.csv", buffer.ToString(), false, -1);
        }
        finally
        {
            ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
        }
    }

    public void DoPauseButtonLogic()
    {
        Instance.PlaySound("Pause", SoundType.Interface);
        // This is a toggle: any nonzero player speed is set to 0, and 0 goes back to the normal
        // speed. The change is queued like any other ability use rather than applied here.
        float newSpeed = World.Instance.GetIsInNonSimulationCombat() ? 1.0f : 1.0f; //they are currently the same, but keep them as constants in case we want to change them
        QueuedAbilityUse use = QueuedAbilityUse.Create(AbilityType.ChangeSimulationSpeed);
        use.FloatMagnitude = World.Instance.SimulationSpeedSetByPlayer != 0 ? 0 : newSpeed;
        /*always*/
        Instance.QueueAbilityUse(use);
    }

    public void DoFastForwardButtonLogic_SolarMap(bool TurnOn)
    {
        if (World.Instance.GetIsInNonSimulationCombat()) return; //we can't be fast forwarding in combat!
        // Speed changes on the solar map are allowed only in dispatch or with observer mode on.
        // Turning fast-forward off always sets 1x.
        if (World.Instance.PlayerIsInDispatch == false && World.Instance.EnabledConducts.Contains(ConductType.ObserverMode) == false)
        {
            return;
        }
        float newSpeed = 1.0f;
        float newSpeedIfOn = 5.0f;
        QueuedAbilityUse use = QueuedAbilityUse.Create(AbilityType.ChangeSimulationSpeed);
        use.FloatMagnitude = TurnOn ? newSpeedIfOn : newSpeed;
        /*always*/
        Instance.QueueAbilityUse(use);
    }
    public void DoSuperFastForwardButtonLogic_SolarMap(bool TurnOn)
    {
        if (World.Instance.GetIsInNonSimulationCombat()) return; //we can't be fast forwarding in combat!
        if (World.Instance.PlayerIsInDispatch == false && World.Instance.EnabledConducts.Contains(ConductType.ObserverMode) == false)
        {
            return;
        }
        float newSpeed = 1.0f;
        float newSpeedIfOn = 80.0f;
        QueuedAbilityUse use = QueuedAbilityUse.Create(AbilityType.ChangeSimulationSpeed);
        use.FloatMagnitude = TurnOn ? newSpeedIfOn : newSpeed;
        /*always*/
        Instance.QueueAbilityUse(use);
    }

    public void DoCombatSpeedIncrement()
    {
        if (World.Instance.GetIsInNonSimulationCombat() == false) return;
        // This assumes COMBAT_SPEED_INCREMENTS is ascending. It picks the first entry above the
        // current request, and at the top entry nothing is queued.
        for (int i = 0; i < Configuration.COMBAT_SPEED_INCREMENTS.Length; i++)
        {
            if (Configuration.COMBAT_SPEED_INCREMENTS[i] > World.Instance.CombatSpeedRequestedByPlayer)
            {
                //found it, set to THIS value
                QueuedAbilityUse use = QueuedAbilityUse.Create(AbilityType.ChangeCombatSimulationSpeed);
                use.FloatMagnitude = Configuration.COMBAT_SPEED_INCREMENTS[i];
                /*always*/
                Instance.QueueAbilityUse(use);
                return;
            }
        }
    }
    public void DoCombatSpeedDecrement()
    {
        if (World.Instance.GetIsInNonSimulationCombat() == false) return;
        // This walks the array downward and picks the highest entry below the current request. At
        // the bottom entry nothing is queued.
        for (int i = Configuration.COMBAT_SPEED_INCREMENTS.Length - 1; i >= 0; i--)
        {
            if (Configuration.COMBAT_SPEED_INCREMENTS[i] < World.Instance.CombatSpeedRequestedByPlayer)
            {
                //found it, set to THIS value
                QueuedAbilityUse use = QueuedAbilityUse.Create(AbilityType.ChangeCombatSimulationSpeed);
                use.FloatMagnitude = Configuration.COMBAT_SPEED_INCREMENTS[i];
                /*always*/
                Instance.QueueAbilityUse(use);
                return;
            }
        }
    }

    public void DoWithdrawButtonLogic()
    {
        if (World.Instance.CurrentCombat == null) return;

        // Withdrawal is queued only from the confirm callback, so cancelling the popup does
        // nothing.
        ConfirmPopup.Instance.Show(Language.Current.GetValue("ConfirmPopup_WithdrawHeader"), Language.Current.GetValue("ConfirmPopup_WithdrawBody"), delegate(bool byPlayerRequest)
        {
            QueuedAbilityUse use = QueuedAbilityUse.Create(AbilityType.StartWithdraw);
            /*always*/
            Instance.QueueAbilityUse(use);
        }, null);
    }

    public void EnableStandardCloseButton(UnityRenderer R, int Left, int Top, RawGUIMouseEventHandler ClickDelegate, RawGUIMouseEventHandler NonEventDelegate)
    {
        this.EnableStandardCloseButton(R, Left, Top, ClickDelegate, NonEventDelegate, DrawLayer.GUI_LowestFreestandingStuff);
    }
    public void EnableStandardCloseButton(UnityRenderer R, int Left, int Top, RawGUIMouseEventHandler ClickDelegate, RawGUIMouseEventHandler NonEventDelegate, DrawLayer Layer)
    {
        R.DrawImage(imgCloseButton, Left, Top, DrawFrom.UpperLeftScreen, Layer);
        if (this.ButtonImageToDrawTwice == imgCloseButton)
        {
            R.DrawImage(imgCloseButton, Left, Top, DrawFrom.UpperLeftScreen, Layer);
            R.DrawImage(imgCloseButton, Left, Top, DrawFrom.UpperLeftScreen, Layer);
            R.DrawImage(imgCloseButton, Left, Top, DrawFrom.UpperLeftScreen, Layer);
            R.DrawImage(imgCloseButton, Left, Top, DrawFrom.UpperLeftScreen, Layer);
        }
        // The clickable area is a 32x36 box centred on the sprite. Example: a 48x44 sprite gives
        // offsets of 8 and 4.
        int Offset = (imgCloseButton.SpriteWidth - 32) / 2;
        int OffsetY = (imgCloseButton.SpriteHeight - 36) / 2;
        // The mouse zone lasts one frame, so this must be called every frame the button is shown.
        Instance.AddMouseZone_ThisFrameOnly(new ZenmevelRectangle(Left + Offset, Top + OffsetY, 32, 36), ClickDelegate);
    }

    public void CheckForLogicWhenNoMouseButtonIsBeingHeld()
    {
    }
    
    public void DoNetworkHandling()
    {
    }

    public void ServerHasDisconnectedClient(int PlayerNumber, int ConnectionIndex)
    {
        // A disconnect that arrives after returning to the start screen is ignored.
        if (Instance.RunStatus == RunStatus.GameStart) return; //can be lingering stuff / race condition

        PlayerAccount account = World.Instance.GetPlayerAccountByConnectionIndex(ConnectionIndex);
        if (account != null)
            account.HandleAccountHasDisconnected();
    }

    public void ClientDisconnectedFromServer(string Message)
    {
        // This must be read before the run status and process mode are reset below. It separates a
        // dropped in-game connection from a failed attempt to join.
        bool wasClient = ProcessMode == ProcessMode.MultiplayerClient && RunStatus != RunStatus.GameStart;

        this.FreezeGameLoop = false;
        ClearAllTraceOfExistingGame();
        this.DisconnectedFromServer = true;
        Game.Instance.SetRunStatus(RunStatus.GameStart);
        Game.Instance.SetProcessMode(ProcessMode.SinglePlayerOrMultiplayerHost);

        NetworkClientWrapper.Instance.ShutDown(false);
        MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;

        if (!wasClient) //connection is when client is not in the game
        {
            Instance.ShowModelessPopup(Language.Current.GetValue("ConnectionFailedT"), Language.Current.GetValue("ConnectionFailed1") + "\n" + Message);
        }
        else
        {
            Instance.ShowModelessPopup(Language.Current.GetValue("DisconnectedT"), Language.Current.GetValue("Disconnected1") + "\n" + Message);
        }
    }

    public void ServerReceivingData(int ConnectionIndex, NetworkMessageType Type, string Message)
    {
        // Any message from an account counts as activity, even one that later fails to parse or
        // has an unknown type. That is all a heartbeat needs.
        PlayerAccount account = World.Instance.GetPlayerAccountByConnectionIndex(ConnectionIndex);
        if (account != null)
            account.ServerOnly_NoteJustReceivedMessageFromThisAccount();

        try
        {
            switch (Type)
            {
                case NetworkMessageType.S_ReceiveCustomerID:
                    {
                        if (World.Instance.GetIsLoaded() == false) return;
                        string CredentialsStr;
                        GameVersion GameVersionOfClient;
                        bool canReconnect = false;
                        ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                        try
                        {
                            // The fields are read in the order the client writes them: credentials
                            // string, game version as Int32, then the reconnect flag.
                            buffer.ClearAndSwitchTo(Message);
                            CredentialsStr = buffer.ReadString();
                            GameVersionOfClient = (GameVersion)buffer.ReadInt32();
                            canReconnect = buffer.ReadBool();

                            if (GameVersionOfClient != _GameVersion)
                            {
                                // The refusal carries the client's version and the host's version,
                                // separated by a comma.
                                NetworkServerWrapper.Instance.SendPerConnectionIndexMessage(false, NetworkMessageType.C_NotifyOfRefusedLoginDueToVersionMismatch, Configuration.GetStringForGameVersion(GameVersionOfClient) + "," + Game.GameVersionString, ConnectionIndex);
                                return;
                            }
                            if (CredentialsStr == Game.Instance.CurrentLocalPlayerProfile.ProfileName)
                            {
                                NetworkServerWrapper.Instance.SendPerConnectionIndexMessage(false, NetworkMessageType.C_NotifyOfRefusedLoginDueToSameProfileNameAsHost, "", ConnectionIndex);
                                return;
                            }
                        }
                        finally
                        {
                            // The shared buffer is released in finally, so the early refusals
                            // above still free it.
                            ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                        }

                        //see if it's a re-login by the same player
                        PlayerAccount existingAccount = World.Instance.FindPlayerAccountByCustomerIDAndUsername(CredentialsStr);
                        //see if the account holder is reported connected; if so, and this login was for a different
                        //account/ client process, then kick the old person out!
                        if (existingAccount != null)
                        {
                            // A login that matches an account still marked connected kicks the old
                            // connection first. The account is then reused on the new connection
                            // index.
                            if (existingAccount.DoNotReferenceOnClient_IsConnected)
                                existingAccount.KickPlayer(true);
                            existingAccount.CurrentConnectionIndex = ConnectionIndex;
                            existingAccount.ServerOnly_NoteJustReceivedMessageFromThisAccount();
                        }
                        // The capacity check runs only when the account is new or not marked
                        // connected at this point. The limit counts connected accounts against
                        // LastMaxConnectedPlayers.
                        if (existingAccount == null || existingAccount.DoNotReferenceOnClient_IsConnected == false)
                        {
                            //is the server full?
                            if (World.Instance.AllPlayerAccounts.Count(a => a.DoNotReferenceOnClient_IsConnected) >= Game.Instance.GameSettings.LastMaxConnectedPlayers)
                            {
                                NetworkServerWrapper.Instance.SendPerConnectionIndexMessage(false, NetworkMessageType.C_NotifyOfRefusedLoginDueToLackOfRoom, "", ConnectionIndex);
                                return;
                            }
                        }

                        //unfortunately, I can't include the username in the ReceiveCustomerID, or else it'd break the deserialization on the
                        //clients, because it attempts to find the datalist in the deserializer by the message type
                        if (existingAccount == null)
                        {
                            //okay, so we hadn't ever worked with this person before
                            existingAccount = PlayerAccount.CreateBrandNew(CredentialsStr);
                            existingAccount.CurrentConnectionIndex = ConnectionIndex;

                            //send all clients new data for the player account (send to everyone but this guy)
                            ZenmevelSerializationBuffer newAccountData = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                            try
                            {
                                existingAccount.SerializeTo(newAccountData, true);
                                // The new account's data goes to every other account, but not to
                                // the newcomer, who gets it with the full world data below.
                                for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
                                {
                                    PlayerAccount otherAccount = World.Instance.AllPlayerAccounts[i];

                                    if (otherAccount == existingAccount) continue; //don't send notice of his existence just to him; that'd be silly

                                    otherAccount.ServerOnlySendMessageToThisAccount(NetworkMessageType.C_NotifyOfNewPlayerAccount, newAccountData);
                                }
                            }
                            finally
                            {
                                ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                            }
                        }

                        //add the player to the data and be certain to tell them that along with all of the other happenings, so their data can get sent right away
                        if (existingAccount != null)
                        {
                            existingAccount.SetIsConnected(true);
                            // -1 means no slot yet. The loop takes the first of the eight slots (0
                            // to 7) that is empty or held by a disconnected account.
                            existingAccount.SlotOnServer = -1; //for now
                            for (int i = 0; i <= 7; i++) //there are eight slots, so this is what that ranges from
                            {
                                PlayerAccount existingAccountHere = World.Instance.GetPlayerAccountBySlotOnServer(i);
                                if (existingAccountHere == null || existingAccountHere.DoNotReferenceOnClient_IsConnected == false)
                                {
                                    existingAccount.SlotOnServer = i;
                                    break;
                                }
                            }
                            // With every slot taken, the account is marked disconnected again
                            // before bailing out, so it never counts as connected without a slot.
                            if (existingAccount.SlotOnServer == -1)
                            {
                                existingAccount.SetIsConnected(false);
                                ZenmevelDebugging.ProcessAssertionFailure("ServerReceivingData:S_SendCredentials: no available player slots!");
                                return;
                            }

                            Game.Instance.ComposeAndSendIngameChat(string.Format(Language.Current.GetValue("PlayerConnected"), existingAccount.GetNameForShowingToOtherPlayers()));
                            // World data is sent only after a slot is assigned, because
                            // CalculateWorldDataString writes SlotOnServer into it.
                            Game.Instance.SendWorldDataForFirstTime(existingAccount);
                        }
                    }
                    break;
                case NetworkMessageType.S_RequestAbilityUse:
                    {
                        QueuedAbilityUse use;
                        ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                        try
                        {
                            buffer.ClearAndSwitchTo(Message);
                            use = QueuedAbilityUse.DeserializeFrom(buffer);
                        }
                        finally
                        {
                            ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                        }

                        // This counts every request received, including ones that fail to parse.
                        Game.NumberAbilityUsesInMultiplayer++;

                        if (use == null || use.AbilityTypeData == null)
                        {
                            //we already will have put in an assertion error in the above call
                            return;
                        }

                        // Connection index -1 is the host's own request. It skips the queue here
                        // and is fed straight back as an ability notification using the same
                        // message.
                        if (ConnectionIndex == -1)
                        {
                            //this is from myself
                            Instance.ClientReceivingData(NetworkMessageType.C_NotifyOfAbilityUse, Message);
                            break;
                        }

                        // Requests from clients are tagged with their connection index before
                        // queueing, so later processing knows who sent them.
                        use.CameFromMultiplayerClientConnectionIndex = ConnectionIndex;

                        //do not do additional checking here; it pushes validation out too far; actual processing is handled in the function we
                        //call here; the very next thing that will happen
                        Instance.QueueAbilityUse(use);
                        break;
                    }
                case NetworkMessageType.S_ChatMessage:
                    {
                        ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                        try
                        {
                            // The chat payload is passed on unchanged to SendIngameChat. Pause
                            // reports below are relayed to everyone the same way.
                            buffer.AddRaw(Message);
                            Game.Instance.SendIngameChat(buffer);
                        }
                        finally
                        {
                            ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                        }
                    }
                    break;
                case NetworkMessageType.S_ReportPause:
                    {
                        NetworkServerWrapper.Instance.SendGlobalMessage(true, NetworkMessageType.C_ReportPause, Message);
                    }
                    break;
                case NetworkMessageType.S_Heartbeat:
                    {
                        //we don't describe the message here; the act of receiving it is
                        //enough to bump the connection up
                    }
                    break;
                default:
                    Configuration.WriteToErrorFile("ServerReceivingData.txt", "Unknown server message type", Type + "|" + Message);
                    break;
            }
        }
        catch (Exception e)
        {
            // Any exception while handling one message is logged per message instead of escaping
            // the network handler.
            Configuration.WriteToErrorFile("ServerReceivingData.txt", "Server Receiving Data", e.ToString());
        }
    }

    public void SendWorldDataToAllConnectedPlayers()
    {
        //this is called by the server; just drop the clients here
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) return;

        string dataString = "";
        for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
        {
            PlayerAccount account = World.Instance.AllPlayerAccounts[i];
            if (account == this.LocalPlayerAccount) continue;
            if (!account.DoNotReferenceOnClient_IsConnected) continue;

            // The shared world data string is built at most once, and only if there is at least
            // one connected remote account. It carries no player id or slot, so every recipient
            // gets the same string.
            if (dataString == "")
                dataString = CalculateWorldDataString(-1, -1, true);

            SendWorldDataInner(dataString, account);
        }
    }

    public void SendWorldDataForFirstTime(PlayerAccount playerAccount)
    {
        //this is called by the server; just drop the clients here
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) return;

        // A first-time send is built per player, carrying that player's primary key and server
        // slot.
        string dataString = CalculateWorldDataString(playerAccount.PlayerPrimaryKeyID, playerAccount.SlotOnServer, false);
        SendWorldDataInner(dataString, playerAccount);
    }

    private void SendWorldDataInner(string compressedWorldData, PlayerAccount playerAccount)
    {
        //this is called by the server; just drop the clients here
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) return;

        ZenmevelSerializationBuffer serBuffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
        try
        {
            serBuffer.AddItem(compressedWorldData);
            playerAccount.ServerOnlySendMessageToThisAccount(NetworkMessageType.C_SendWorldData, serBuffer);
            // The fatal-error notice follows the world data, so the client already has the world
            // when it is told.
            if (Instance.HasLoggedUnhandledException)
            {
                ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer();
                playerAccount.ServerOnlySendMessageToThisAccount(NetworkMessageType.C_NotifyOfServerHadFatalError, buffer);
            }
        }
        finally
        {
            ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
        }
    }

    public string CalculateWorldDataString(int PlayerPrimaryKeyID, int SlotOnServer, bool WasRunningSameWorld)
    {
        //this is called by the server; just drop the clients here
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient) return "";
        
        string compressedWorldData;
        ZenmevelSerializationBuffer serBuffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
        try
        {
            // Clients read these three header fields in this exact order, before the world
            // metadata. The whole string is then GZip-compressed.
            serBuffer.AddItem(PlayerPrimaryKeyID);
            serBuffer.AddItem(SlotOnServer);
            serBuffer.AddItem(WasRunningSameWorld);
            World.Instance.SerializeWorldMetadataTo(serBuffer, true);
            compressedWorldData = Compressor.CompressStringGZip(serBuffer.ToString(), false);
        }
        finally
        {
            ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
        }
        return compressedWorldData;
    }

    public void ClientReceivingEncodedData(string EncodedMessage)
    {
        // The expected form is "<number>|<payload>", such as "12|text". The split happens at the
        // first bar, so the payload may itself contain bars.
        if (EncodedMessage == "" || EncodedMessage.IndexOf("|") < 0) return;

        string encodedByte = EncodedMessage.Substring(0, EncodedMessage.IndexOf("|"));
        string realMessage = EncodedMessage.Substring(EncodedMessage.IndexOf("|") + 1);

        NetworkMessageType typeToDecode = NetworkMessageType.None;

        //this is slow but safe
        for (int i = 0; i < encodedByte.Length; i++)
            if (!Char.IsDigit(encodedByte[i])) return;

        int byteVal = Convert.ToInt32(encodedByte);
        // Message types fit in a byte, so values over 255 are dropped rather than wrapped.
        if (byteVal > byte.MaxValue) return;
        typeToDecode = (NetworkMessageType)(byte)byteVal;

        ClientReceivingData(typeToDecode, realMessage);
    }
}
