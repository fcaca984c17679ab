/*
 * Handles messages a multiplayer client receives from the server, routes in-game chat and
 * host-side admin commands, and steps a multi-stage initialization one call at a time.
 * ClientReceivingData decompresses each non-empty payload and switches on its type: login
 * handshake, refused logins, kicks, world load, new accounts, echoed ability uses, chat, pause and
 * reconnect. Chat goes from ComposeAndSendIngameChat into SendIngameChat, which on the host either
 * runs a "cmd:" command or shows the line and broadcasts it, and on a client forwards it to the
 * server. Every chat payload is an Int32 sender account ID followed by a string. The multi-stage
 * process advances one step per ContinueMultiStageProcess call, and only after
 * SetLastGUIMultiStageProcess has recorded that step.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

public partial class Game
{
    /// <summary>
    /// Sender ID written in place of a real account ID for lines from the server console;
    /// AddIngameChatMessageRaw maps it to the localized "ServerConsole" name.
    /// </summary>
    private const int ServerConsolePlayerAccountID = -57;

    #region Client                    

    /// <summary>
    /// Entry point for every server-to-client message; each case reads Message in its own format.
    /// Exceptions thrown inside the switch are logged to the error file and not rethrown.
    /// </summary>
    public void ClientReceivingData( NetworkMessageType Type, string Message )
    {
        // Empty payloads skip decompression and reach the switch as "".
        if ( Message != "" )
            Message = Compressor.DecompressStringGZip( Message, true );

        try
        {
            switch ( Type )
            {
                case NetworkMessageType.C_ReceiveRequestForCustomerID:
                    {
                        // The server's request for login details marks this process as a client
                        // and clears the disconnected flag before replying.
                        Instance.SetProcessMode( ProcessMode.MultiplayerClient );

                        Instance.DisconnectedFromServer = false;

                        string loginMessage;
                        // The temporary buffer must be released in the finally so an exception
                        // while building the reply still returns it.
                        ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                        try
                        {
                            // Login reply field order is profile name, game version as Int32, then
                            // the developer flag; the server reads them in this order.
                            buffer.AddItem( Instance.CurrentLocalPlayerProfile.ProfileName );
                            buffer.AddItem( (int)_GameVersion );
                            buffer.AddItem( IsDeveloperMode );
                            loginMessage = buffer.ToString();
                        }
                        finally
                        {
                            ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                        }
                        NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_ReceiveCustomerID, loginMessage );
                        break;
                    }
                case NetworkMessageType.C_NotifyOfRefusedLoginDueToPlayerAccountAlreadyInUse:
                    {
                        // The localized text is looked up by "MessageToShowFor_" plus the enum
                        // name, and the server's payload fills its {0} placeholder.
                        string error = String.Format( Language.Current.GetValue( "MessageToShowFor_" + Type ), Message );
                        ZenmevelGUIManager.Instance.AddLocalMessage( error, ColorMath.LightRed );
                        ConnectionStatusWindow.Instance.SetStatus( error );
                        // Each refusal puts the process back in host mode, marks it disconnected
                        // and shuts the client down, so a later connect attempt starts fresh.
                        Instance.SetProcessMode( ProcessMode.SinglePlayerOrMultiplayerHost );
                        DisconnectedFromServer = true;
                        NetworkClientWrapper.Instance.ShutDown( false );
                    }break;
                case NetworkMessageType.C_NotifyOfRefusedLoginDueToVersionMismatch:
                    {
                        // Payload is "serverVersion,clientVersion"; for "1.2,1.1" serverVer is
                        // "1.2" and yourVer "1.1", and a missing second field leaves "?.???".
                        string[] parts = Message.Split( ',' );
                        string serverVer = "?.???";
                        if ( parts.Length > 0 )
                            serverVer = parts[0];
                        string yourVer = "?.???";
                        if ( parts.Length > 1 )
                            yourVer = parts[1];
                        string error = String.Format( Language.Current.GetValue( "MessageToShowFor_" + NetworkMessageType.C_NotifyOfRefusedLoginDueToVersionMismatch ),
                            serverVer, yourVer );
                        ZenmevelGUIManager.Instance.AddLocalMessage( error, ColorMath.LightRed );
                        ConnectionStatusWindow.Instance.SetStatus( error );
                        Instance.SetProcessMode( ProcessMode.SinglePlayerOrMultiplayerHost );
                        DisconnectedFromServer = true;
                        NetworkClientWrapper.Instance.ShutDown( false );
                    }break;
                case NetworkMessageType.C_NotifyOfRefusedLoginDueToLackOfRoom:
                case NetworkMessageType.C_NotifyOfRefusedLoginDueToBan:
                case NetworkMessageType.C_NotifyOfRefusedLoginDueToTrialPlayer:
                case NetworkMessageType.C_NotifyOfRefusedLoginDueToSameProfileNameAsHost:
                    {
                        // These refusals carry no details, so the localized text is used as is,
                        // with no String.Format.
                        string error = Language.Current.GetValue( "MessageToShowFor_" + Type );
                        ZenmevelGUIManager.Instance.AddLocalMessage( error, ColorMath.LightRed );
                        ConnectionStatusWindow.Instance.SetStatus( error );
                        Instance.SetProcessMode( ProcessMode.SinglePlayerOrMultiplayerHost );
                        DisconnectedFromServer = true;
                        NetworkClientWrapper.Instance.ShutDown( false );
                    }break;

                case NetworkMessageType.C_NotifyOfAdminKick:
                case NetworkMessageType.C_NotifyOfAdminKickDueToSomeoneElseConnectingWithSameName:
                    {
                        // Set before quitting so the disconnect is recorded as coming from the
                        // server; the message is added after the quit sequence has run.
                        DisconnectedFromServer = true;
                        QuitGameAndTransitionToMainMenu();

                        string error = Language.Current.GetValue( "MessageToShowFor_" + Type );
                        ZenmevelGUIManager.Instance.AddLocalMessage(error, ColorMath.LightRed);
                    }break;

                case NetworkMessageType.C_SendWorldData:
                    {
                        // World data is wrapped twice: the outer buffer holds one string, which is
                        // itself GZip-compressed and holds the real world stream.
                        ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.Create( Message );
                        string compressedData = buffer.ReadString();

                        ZenmevelDeserializationBuffer deserializeBuffer = ZenmevelDeserializationBuffer.Create( Compressor.DecompressStringGZip( compressedData, false ) );
                        // Header order is account primary key, server slot, then the initial-intro
                        // flag, and it must be read before the world metadata that follows.
                        int playerPrimaryKeyID = deserializeBuffer.ReadInt32();
                        int slotOnServer = deserializeBuffer.ReadInt32();
                        bool wasInitialIntro = deserializeBuffer.ReadBool();

                        // A negative value means the server sent no account or slot, so the
                        // current local account's values are kept when one exists.
                        if ( playerPrimaryKeyID < 0 && Instance.LocalPlayerAccount != null )
                            playerPrimaryKeyID = Instance.LocalPlayerAccount.PlayerPrimaryKeyID;
                        if ( slotOnServer < 0 && Instance.LocalPlayerAccount != null )
                            slotOnServer = Instance.LocalPlayerAccount.SlotOnServer;

                        // Old world state is cleared before the new metadata is read into it.
                        World.Instance.ClearAllState();

                        // Forces a full collection once the managed heap exceeds 550 MiB, which is
                        // 576,716,800 bytes.
                        if ( GC.GetTotalMemory( false ) > 550 * 1024 * 1024 )
                            GC.Collect();

                        World.Instance.DeserializeWorldMetadataFrom( deserializeBuffer, true );

                        if ( Instance.RunStatus != RunStatus.Running )
                            Instance.SetRunStatus( RunStatus.Running );

                        // The account is looked up only after deserialization, because it must be
                        // found in the newly loaded world; the slot below is then written onto
                        // that account.
                        if ( playerPrimaryKeyID >= 0 )
                            SetLocalPlayerAccount( World.Instance.GetPlayerAccountByPrimaryID( playerPrimaryKeyID ) );
                        if ( slotOnServer >= 0 )
                            Instance.LocalPlayerAccount.SlotOnServer = slotOnServer;

                        //post patch
                        World.Instance.PerformPostWorldDeserializationDataPatchup();
                        if ( Instance.QueuedCrossChunkEffects.Count > 0 )
                            Instance.QueuedCrossChunkEffects.Clear();

                        // On the initial intro none of this runs: queued abilities are left alone
                        // and windows stay open.
                        if ( !wasInitialIntro )
                        {
                            //play the cross chunk effect
                            QueuedAbilityUse useChunkCrossEffect = QueuedAbilityUse.Create( AbilityType.PlayExitCrossChunkEffectFromMainMenu );
                            // Cancelling before queueing keeps the new cross-chunk effect from
                            // being cancelled along with older uses.
                            Instance.CancelAllQueuedAbilityUses(); //clear anything from before the intro
                            Instance.QueueAbilityUse( useChunkCrossEffect );

                            World.Instance.HandleLocalWorldStart();

                            Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true;
                            ZenmevelGUIManager.Instance.HideAllWindows();
                        }
                        break;
                    }
                case NetworkMessageType.C_NotifyOfNewPlayerAccount:
                    {
                        PlayerAccount account;
                        ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                        try
                        {
                            buffer.ClearAndSwitchTo( Message );
                            // The account is read with the current world and game versions; the
                            // result is appended with no check for an existing entry with the same
                            // ID.
                            account = PlayerAccount.DeserializeFrom( buffer, Configuration.GetCurrentWorldVersion(), true, Configuration.GetCurrentGameVersion() );
                        }
                        finally
                        {
                            ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                        }

                        World.Instance.AllPlayerAccounts.Add( account );
                    }break;
                case NetworkMessageType.C_NotifyOfAbilityUse:
                    {
                        QueuedAbilityUse queuedAbilityUse;
                        ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                        try
                        {
                            buffer.ClearAndSwitchTo( Message );
                            queuedAbilityUse = QueuedAbilityUse.DeserializeFrom( buffer );
                        }
                        finally
                        {
                            ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                        }

                        // A payload that yields null is dropped without queueing or counting
                        // anything.
                        if ( queuedAbilityUse == null )
                            break;

                        // Marked processed because the server has already handled it; this process
                        // only replays it locally.
                        queuedAbilityUse.HasAlreadyBeenProcessed = true;

                        NumberAbilityUsesInMultiplayer++;
                        Instance.QueueAbilityUse( queuedAbilityUse );

                        // Only an ability this client sent itself can match an entry in its own
                        // waiting list.
                        if ( Instance.ProcessMode == ProcessMode.MultiplayerClient && Instance.LocalPlayerAccount.PlayerPrimaryKeyID == queuedAbilityUse.SendingPlayerAccountID )
                        {
                            for ( int i = 0; i < Instance.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Count; i++ )
                            {
                                QueuedAbilityUse checkMe = Instance.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse[i];
                                if ( checkMe.MessageID == queuedAbilityUse.MessageID )
                                {
                                    Instance.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.RemoveAt( i );
                                    // Stepping i back after RemoveAt keeps the next element from
                                    // being skipped, so every entry with the same MessageID is
                                    // removed.
                                    i--;
                                    //The ability we used has been echoed back to us, cool.
                                }
                            }
                        }
                        break;
                    }

                case NetworkMessageType.C_ChatMessage:
                    {
                        ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                        try
                        {
                            buffer.ClearAndSwitchTo( Message );
                            // Payload layout is Int32 sender ID then the chat string.
                            AddIngameChatMessageRaw( buffer );
                        }
                        finally
                        {
                            ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                        }
                        break;
                    }
                case NetworkMessageType.C_ReportPause:
                    {
                        // Exactly "1" starts a pause; any other payload, including "", resumes
                        // running.
                        if ( Message == "1" )
                            IsPausing = true;
                        else
                            SetRunStatus(RunStatus.Running);
                        break;
                    }
                case NetworkMessageType.C_ReconnectPlayer:
                    {
                        // Only the first '|'-separated field is used; a non-numeric value throws
                        // FormatException, which the outer catch logs.
                        String[] parts = Message.Split( new Char[] { '|' } );
                        LocalPlayerNumber = System.Convert.ToInt32( parts[0] );
                        // A negative player number is stored but not echoed back to the server.
                        if(LocalPlayerNumber >= 0)
                        NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.C_ReconnectPlayer, "" + LocalPlayerNumber );

                        break;
                    }
                // Ping responses and heartbeats are accepted and ignored, so they are not logged
                // as unknown types.
                case NetworkMessageType.C_PingResponse:
                    break;
                case NetworkMessageType.C_NotifyOfServerHadFatalError:
                {
                    // Only sets a flag; nothing else in this method reads it.
                    Instance.HasLoggedServerUnhandledException = true;
                }break;
                    
                        
                case NetworkMessageType.C_Heartbeat:
                {
                }break;
                default:
                    // Unrecognized types are logged with the raw payload and otherwise ignored.
                    Configuration.WriteToErrorFile( "ClientReceivingData.txt", "Unknown client message type", Type + "|" + Message );

                    break;
            }
        }
        catch ( Exception e )
        {
            Configuration.WriteToErrorFile( "ClientReceivingData.txt", "Client Receiving Data:" + Type.ToString(), Message + "\n\n" + e.ToString() );
        }
    }


    /// <summary>
    /// Returns to the main menu from either role: clears game, narrative and notification state,
    /// drops client mode back to host mode, and shuts down both the client and the server wrapper.
    /// </summary>
    public static void QuitGameAndTransitionToMainMenu()
    {
        Instance.ClearAllTraceOfExistingGame();
        World.Instance.QueuedNarrativePages.Clear();
        World.Instance.SidebarNotifications.Clear();
        World.Instance.AllNotifications.Clear();
        NarrativeSceneHandler.End();

        // Run status is set to GameStart before the process mode changes; AddIngameChatMessageRaw
        // ignores chat while in GameStart.
        Instance.SetRunStatus( RunStatus.GameStart );
        if ( Instance.ProcessMode == ProcessMode.MultiplayerClient )
            Instance.SetProcessMode( ProcessMode.SinglePlayerOrMultiplayerHost );

        MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;

        NetworkClientWrapper.Instance.ShutDown( false );
        NetworkServerWrapper.Instance.ShutDown( false );
    }

    #endregion
    #region Chat    

    /// <summary>
    /// Reads the two fields in the same order ComposeAndSendIngameChat and
    /// IfServerThenSendStringAsChatMessageToPlayer write them.
    /// </summary>
    public void AddIngameChatMessageRaw(ZenmevelDeserializationBuffer InputBuffer)
    {
        int fromPlayerAccountID = InputBuffer.ReadInt32();
        String chatMessage = InputBuffer.ReadString();
        AddIngameChatMessageRaw( fromPlayerAccountID, chatMessage );
    }

    void AddIngameChatMessageRaw(int FromPlayerAccountID, string ChatMessage)
    {
        // Chat is dropped with no renderer or while at GameStart.
        if ( renderer == null
            || RunStatus == RunStatus.GameStart)
            return;

        // The lookup runs even for the server console ID; the branches below pick the console name
        // first, then "?" for an unknown ID, then the account's public name.
        PlayerAccount fromAccount = World.Instance.GetPlayerAccountByPrimaryID( FromPlayerAccountID );

        string name;
        if ( FromPlayerAccountID == ServerConsolePlayerAccountID )
            name = Language.Current.GetValue( "ServerConsole" );
        else if ( fromAccount == null )
            name = "?";
        else
            name = fromAccount.GetNameForShowingToOtherPlayers();

        // Built with [#rrggbb] color tags: grey time, green name, white text, for example
        // "[#999999]<time> [#26ff26]PlayerName: [#ffffff]hello".
        string completeMessage = "[#999999]" + Configuration.ToTimeWithSecondsString( DateTime.Now ) + " [#26ff26]" + name + ": [#ffffff]" + ChatMessage;

        TextLine combined = new TextLine(completeMessage, BitmapFontType.ZektonWhiteBoldForParagraphs, 14, ColorMath.White);

        combined.IsDisplayUntilSet = true;
        // The line stays on screen for 30 seconds from the time it was added.
        combined.DisplayUntil = DateTime.Now.AddSeconds( 30 );
        ZenmevelGUIManager.Instance.AddLocalMessage( combined );
    }


    /// <summary>
    /// Buffer must hold an Int32 sender ID then the message string. On the host it is either run as
    /// a command or shown and broadcast unchanged; on a client it is only forwarded to the server.
    /// </summary>
    public void SendIngameChat( ZenmevelSerializationBuffer Buffer )
    {
        switch ( ProcessMode )
        {
            case ProcessMode.SinglePlayerOrMultiplayerHost:
                {
                    // Set when the line is a command, so the command text is never broadcast to
                    // other players.
                    bool abortLocalOnly = false;
                    ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                    try
                    {
                        // The serialized buffer is re-read through a deserialization buffer so the
                        // sender and text can be inspected without changing Buffer, which may
                        // still be broadcast.
                        buffer.ClearAndSwitchTo( Buffer.ToString() );
                        int fromPlayerAccountID = buffer.ReadInt32();
                        String chatMessage = buffer.ReadString();

                        string cmdHeader = "cmd:";
                        // The match is case-sensitive and the prefix must be at the very start of
                        // the text.
                        if ( chatMessage.StartsWith( cmdHeader ) )
                        {
                            abortLocalOnly = true;

                            PlayerAccount sendingAccount = World.Instance.GetPlayerAccountByPrimaryID( fromPlayerAccountID );
                            // An unknown or disconnected sender gets no reply; this break leaves
                            // the whole ProcessMode switch, so the finally still runs and nothing
                            // is broadcast.
                            if(sendingAccount == null || !sendingAccount.DoNotReferenceOnClient_IsConnected)
                                break;
                            

                            string actualMessage = chatMessage.Substring( cmdHeader.Length );
                            // For "cmd:  kick_player   12" the split gives empty entries, and the
                            // loop below leaves ["kick_player", "12"].
                            string[] messageParts = actualMessage.Split( new char[] { ' ' } );
                            List<string> messageCleanParts = new List<string>();

                            // Strip out any empty bits because they had multiple spaces, tabs, etc
                            for ( int i = 0; i < messageParts.Length; i++ )
                            {
                                messageParts[i] = messageParts[i].Trim();
                                if ( messageParts[i].Length > 0 )
                                    messageCleanParts.Add( messageParts[i] );
                            }

                            if ( messageCleanParts.Count > 0 )
                            {
                                string commandName = messageCleanParts[0];
                                AdminCommandType commandType = AdminCommandType.None;

                                // The command name must equal an enum name exactly; an unmatched
                                // or empty name leaves None, which has no case and does nothing.
                                for ( AdminCommandType i = AdminCommandType.None; i < AdminCommandType.Count; i++ )
                                {
                                    if ( commandName.Equals( i.ToString() ) )
                                    {
                                        commandType = i;
                                        break;
                                    }
                                }

                                switch ( commandType )
                                {
                                    case AdminCommandType.kick_player:
                                        {
                                            // kick_player <target player account id>
                                            if ( messageCleanParts.Count < 2 )
                                            {
                                                IfServerThenSendStringAsChatMessageToPlayer(
                                                        sendingAccount,
                                                        Language.Current.GetValue( "CmdResponse_" + commandType + "_Failure_TargetParameterMissing" )
                                                    );
                                                break;
                                            }
                                            int targetPlayerAccountID;
                                            // "12" parses; "abc" or "12.5" fails and gets the
                                            // not-integer reply.
                                            if ( !Int32.TryParse( messageCleanParts[1], out targetPlayerAccountID ) )
                                            {
                                                IfServerThenSendStringAsChatMessageToPlayer(
                                                        sendingAccount,
                                                        Language.Current.GetValue( "CmdResponse_" + commandType + "_Failure_TargetParameterNotInteger" )
                                                    );
                                                break;
                                            }
                                            #region Is Process Mode Correct 
                                            if ( commandType == AdminCommandType.kick_player )
                                            {
                                                if ( !World.Instance.IsMultiplayer )
                                                {
                                                    IfServerThenSendStringAsChatMessageToPlayer(
                                                                sendingAccount,
                                                        Language.Current.GetValue( "CmdResponse_" + commandType + "_Failure_ProcessModeIsSinglePlayer" )
                                                    );
                                                    break;
                                                }
                                            }
                                            #endregion
                                            #region Locate Target Player Account                                            
                                            PlayerAccount targetPlayerAccount = World.Instance.GetPlayerAccountByPrimaryID( targetPlayerAccountID );
                                            if ( targetPlayerAccount == null )
                                            {
                                                IfServerThenSendStringAsChatMessageToPlayer(
                                                            sendingAccount,
                                                    Language.Current.GetValue( "CmdResponse_" + commandType + "_Failure_TargetPlayerAccountDoesNotExist" )
                                                );
                                                break;
                                            }
                                            #endregion
                                            // Set only by the not-connected branch, so the success
                                            // reply is sent only after KickPlayer has been called.
                                            bool kickFail = false;
                                            switch ( commandType )
                                            {
                                                case AdminCommandType.kick_player:
                                                    {
                                                        #region Target Player Account Is Actually Connected
                                                        if ( !targetPlayerAccount.DoNotReferenceOnClient_IsConnected)
                                                        {
                                                            IfServerThenSendStringAsChatMessageToPlayer(
                                                                        sendingAccount,
                                                            Language.Current.GetValue( "CmdResponse_" + commandType + "_Failure_TargetPlayerAccountIsNotConnected" )
                                                            );
                                                            kickFail = true;
                                                            break;
                                                        }
                                                        #endregion
                                                        // The target is kicked only after it was found and
                                                        // confirmed connected.
                                                        targetPlayerAccount.KickPlayer( false );
                                                        break;
                                                    }
                                            }
                                            if ( !kickFail )
                                                IfServerThenSendStringAsChatMessageToPlayer(
                                                            sendingAccount,
                                                            Language.Current.GetValue( "CmdResponse_" + commandType + "_Success" )
                                                        );
                                            break;
                                        }
                                    #region Cheat 
                                    // Clears the Steam achievement list and all statistics,
                                    // replaces the all-time statistics with a fresh
                                    // per-installation set, and saves settings. No reply is sent.
                                    case AdminCommandType.reset_all_achievements:
                                        Instance.GameSettings.CompletedAchievementsSteam.Clear();
                                        StatisticSet.ClearAllAchievements();
                                        Instance.GameSettings.AllTimeStatistics = new StatisticSet( StatisticsSetType.PerInstallation );
                                        Instance.GameSettings.SaveToDisk();
                                        break;
                                    #endregion
                                }
                            }
                        }
                        else
                        {
                            AddIngameChatMessageRaw( fromPlayerAccountID, chatMessage );
                        }
                    }
                    finally
                    {
                        ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                    }
                    // Non-command lines are broadcast in their original serialized form, so
                    // receivers read the same sender ID and text.
                    if ( ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost )
                    {
                        if ( !abortLocalOnly )
                            World.Instance.ServerOnlySendToAllPlayers( NetworkMessageType.C_ChatMessage, Buffer );
                    }
                }
                break;
            case ProcessMode.MultiplayerClient:
                // Clients never show or run the line themselves; it reaches the server as
                // S_ChatMessage.
                NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_ChatMessage, Buffer.ToString() );
                break;
        }
    }

    /// <summary>
    /// Host-only: sends Message to one player as server-console chat and shows it in the host's own
    /// chat; on a client it does nothing.
    /// </summary>
    public static void IfServerThenSendStringAsChatMessageToPlayer( PlayerAccount playerAccount, string Message )
    {
        if ( Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost )
        {
            // The static buffer is shared between calls, so it is cleared before each use to avoid
            // resending an earlier message.
            tempBuffer_IfServerThenSendStringAsChatMessageToPlayer.Clear();
            tempBuffer_IfServerThenSendStringAsChatMessageToPlayer.AddItem( ServerConsolePlayerAccountID ); // Server ID
            tempBuffer_IfServerThenSendStringAsChatMessageToPlayer.AddItem( Message );
            playerAccount.ServerOnlySendMessageToThisAccount( NetworkMessageType.C_ChatMessage, tempBuffer_IfServerThenSendStringAsChatMessageToPlayer );
            Instance.AddIngameChatMessageRaw( ServerConsolePlayerAccountID, Message );
        }
    }

    public void ComposeAndSendIngameChat( string InputText )
    {
        // Null or empty input is ignored, so no empty chat line is ever sent.
        if ( InputText != null && InputText != "" )
        {
            ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
            try
            {
                // At GameStart the sender is recorded as the server console; otherwise the local
                // account's ID is written.
                if ( Instance.RunStatus != RunStatus.GameStart )
                    buffer.AddItem( Instance.LocalPlayerAccount.PlayerPrimaryKeyID );
                else
                    buffer.AddItem( ServerConsolePlayerAccountID );
                buffer.AddItem( InputText );
                SendIngameChat( buffer );
            }
            finally
            {
                ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
            }
        }
    }

    #endregion
    #region StartMultiStageProcess

    /// <summary>
    /// Only one process runs at a time: a second start plays a buzz and leaves the running one
    /// unchanged.
    /// </summary>
    public void StartMultiStageProcess( MultiStageProcessType Process )
    {
        if ( CurrentMultiStageProcess != MultiStageProcessType.None )
        {
            Instance.PlaySound( "Buzz", SoundType.Interface );
        }
        else
        {
            CurrentMultiStageProcess = Process;
            CurrentMultiStageProcessStep = 0;
            LastGUIMultiStageProcess = MultiStageProcessType.None;
            // The GUI markers are reset to None and -1 so ContinueMultiStageProcess waits until
            // SetLastGUIMultiStageProcess records step 0.
            LastGUIMultiStageProcessStep = -1;
        }
    }

    /// <summary>
    /// Step -1 together with None marks that no process is running.
    /// </summary>
    public void StopMultiStageProcess()
    {
        CurrentMultiStageProcess = MultiStageProcessType.None;
        CurrentMultiStageProcessStep = -1;
    }

    /// <summary>
    /// Advances only when the GUI has recorded the current process and step, so each step needs one
    /// SetLastGUIMultiStageProcess call before it; with process None and step 0 the calls match and
    /// the default case throws.
    /// </summary>
    public void ContinueMultiStageProcess()
    {
        if ( LastGUIMultiStageProcess != CurrentMultiStageProcess )
            return;
        if ( LastGUIMultiStageProcessStep != CurrentMultiStageProcessStep )
            return;

        switch ( CurrentMultiStageProcess )
        {
            case MultiStageProcessType.GameInit:
                {
                    // ContinueInitializeGame returning false ends the process, and the step is
                    // then not advanced.
                    if ( !ContinueInitializeGame() )
                        StopMultiStageProcess();
                    break;
                }
            default: throw new System.Exception( CurrentMultiStageProcess + " not defined!" );
        }

        // Advances only while the process is still running, so a stopped process keeps step -1.
        if ( CurrentMultiStageProcess != MultiStageProcessType.None )
            CurrentMultiStageProcessStep++;

        // Above 576,716,800 bytes only generation 0 is collected here, unlike the full collection
        // used when world data loads.
        if ( System.GC.GetTotalMemory( false ) > 550 * 1024 * 1024 )
            System.GC.Collect( 0 );
    }

    /// <summary>
    /// Called from the GUI side to let the next ContinueMultiStageProcess call run.
    /// </summary>
    public void SetLastGUIMultiStageProcess()
    {
        LastGUIMultiStageProcess = CurrentMultiStageProcess;
        LastGUIMultiStageProcessStep = CurrentMultiStageProcessStep;
    }

    #endregion
    #region InitializeGame    
    /// <summary>
    /// Queues GameInit without running a step; the steps run through later
    /// ContinueMultiStageProcess calls. If a process is already running only the buzz plays, yet
    /// HasStartedInit is still set.
    /// </summary>
    public void InitializeGame()
    {
        StartMultiStageProcess( MultiStageProcessType.GameInit );
        HasStartedInit = true;
    }

    /// <summary>
    /// Allocates 1024 * MegabytesToAllocate byte arrays of 1 KB each (200 gives 204,800 arrays,
    /// about 200 MiB plus array overhead), drops them, and forces full collections before and
    /// after. Zero allocates nothing, and a negative value throws OverflowException at the array
    /// creation.
    /// </summary>
    public void StretchTheGC( int MegabytesToAllocate )
    {
        System.GC.Collect();

        object[] chunks = new object[1024 * MegabytesToAllocate];
        for ( int i = 0; i < chunks.Length; i++ )
            chunks[i] = new byte[1024];
        chunks = null;

        System.GC.Collect();
    }

    #endregion
}
