using System;
using System.Security.Cryptography;

/// <summary>
/// A player's identity in the world, with server-side tracking of connection, last message time and
/// slot.
/// </summary>
public class PlayerAccount
{
    public int PlayerPrimaryKeyID;
    public string Username = null;

    //this was the way we track if the player is fully in the game and has uploaded their portrait and 
    //received their list of ships and all that, due to order of operations type issues. we keep it for 
    //backward compatibility of world files and less restructuring of other code, but this is no longer reflecting the active connection status
    //from the CONNECTING PLAYERS perspective. Instead, it reflects only the status of the HOST. To get the connection status of YOU,
    //from the server perspective, you cannot reference StoredWorld (except for compatibility) and must instead ask the ServerNetworkState
    //(on the server, that is, server.  otherwise ask this)
    public bool DoNotReferenceOnClient_IsConnected
    {
        get
        {
            // Clients cannot see this status reliably, so reading it there is reported as an
            // assertion failure and returns false.
            if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
            {
                ZenmevelDebugging.ProcessAssertionFailure( "Unsupported use: PlayerAccount.IsConnected referenced when ProcessMode==MultiplayerClient" );
                return false;
            }

            if ( Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost )
            {
                if ( Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID == this.PlayerPrimaryKeyID )
                    return true; //in single player or hosting, treat host as always connected
                
                // In a single player world only the host counts as connected.
                if ( !World.Instance.IsMultiplayer )
                    return false;
            }

            return this.isConnected;
        }
    }
    private bool isConnected = false;
    /// <summary>
    /// Do not call this outside of the network receive methods.
    /// </summary>
    public void SetIsConnected( bool IsConnected )
    {
        // Skipped when unchanged so the host-only mirror below is written only on real
        // transitions.
        if ( this.isConnected == IsConnected )
            return;
        this.isConnected = IsConnected;
        
        // On the host the network-visible activity flag follows the connection state, and it is
        // sent to clients in SerializeTo.
        if ( Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost )
            this.ServerSaysThisPlayerAccountIsActiveNonSim = IsConnected;
    }

    //these are set by the network code when we get info over the network
    public bool ServerSaysThisPlayerAccountIsActiveNonSim = false;
    /// <summary>
    /// -1 means no live connection; it is reset to -1 on disconnect.
    /// </summary>
    public int CurrentConnectionIndex = -1;
    
    private DateTime serverOnly_TimeOfLastMessageReceivedFromThisAccount = DateTime.Now;
    private int numberOfChecksSinceTimeOfLastMessageWasInActiveRange = 0;

    public int SlotOnServer = -1;

    private PlayerAccount()
    {
    }


    public static PlayerAccount CreateBrandNew( string Username )
    {
        PlayerAccount Result = new PlayerAccount();
        // Takes a fresh key and registers the account in the world right away.
        Result.PlayerPrimaryKeyID = World.Instance.GetNextPlayerPrimaryKeyID();
        Result.Username = Username;

        World.Instance.AllPlayerAccounts.Add( Result );
        return Result;
    }

    public void SerializeTo( ZenmevelSerializationBuffer OutputBuffer, bool IsForSendingOverNetwork )
    {
        OutputBuffer.AddItem( this.PlayerPrimaryKeyID );
        OutputBuffer.AddItem( this.Username );
        // The activity flag is only sent over the network, so disk files and network streams have
        // different layouts and DeserializeFrom must be called with the matching flag.
        if ( IsForSendingOverNetwork )
        {
            OutputBuffer.AddItem( this.ServerSaysThisPlayerAccountIsActiveNonSim );
        }
    }

    public static PlayerAccount DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, WorldSerializationVersion WorldDeserializationVersion, bool IsLoadingFromNetwork, GameVersion GameVersionIfLoadingPlayerOrNPCFromDisk )
    {
        PlayerAccount Result = new PlayerAccount();
        Result.PlayerPrimaryKeyID = InputBuffer.ReadInt32();
        Result.Username = InputBuffer.ReadString();
        if ( IsLoadingFromNetwork )
        {
            Result.ServerSaysThisPlayerAccountIsActiveNonSim = InputBuffer.ReadBool();
        }
        // Moves the global key counter past every loaded ID so later CreateBrandNew calls do not
        // reuse a key.
        if ( World.Instance.GlobalLastPlayerPrimaryKeyID < Result.PlayerPrimaryKeyID )
            World.Instance.GlobalLastPlayerPrimaryKeyID = Result.PlayerPrimaryKeyID;

        return Result;
    }

    public void ServerOnly_NoteJustReceivedMessageFromThisAccount()
    {
        if ( Game.Instance.ProcessMode != ProcessMode.SinglePlayerOrMultiplayerHost )
            ZenmevelDebugging.TellTheDeveloper( "PlayerAccount.ServerOnly_NoteJustReceivedMessageFromThisAccount called when not on server!" );

        this.serverOnly_TimeOfLastMessageReceivedFromThisAccount = DateTime.Now;
        this.numberOfChecksSinceTimeOfLastMessageWasInActiveRange = 0;

        this.SetIsConnected( true );
    }

    /// <summary>
    /// Returns true only when the account has been silent for over 30 seconds and more than 100
    /// checks in a row have seen that; any received message resets the count. The host's own
    /// account is never disconnected.
    /// </summary>
    public bool ServerOnly_CheckForNeedToAutoDisconnectDueToInactivity()
    {
        if ( Game.Instance.ProcessMode != ProcessMode.SinglePlayerOrMultiplayerHost )
            ZenmevelDebugging.TellTheDeveloper( "PlayerAccount.ServerOnly_CheckForNeedToAutoDisconnectDueToInactivity called when not on server!" );

        if ( Game.Instance.LocalPlayerAccount == this )
            return false;

        if ( this.serverOnly_TimeOfLastMessageReceivedFromThisAccount.CompareTo( DateTime.Now.AddSeconds( -30 ) ) < 0 )
        {
            numberOfChecksSinceTimeOfLastMessageWasInActiveRange++;
            if ( this.numberOfChecksSinceTimeOfLastMessageWasInActiveRange > 100 )
            {
                return true; ;
            }
        }

        return false;
    }

    //this sends ONLY to the selected account
    public void ServerOnlySendMessageToThisAccount( NetworkMessageType NetworkMessageType, ZenmevelSerializationBuffer OutputBuffer )
    {
        // Sends with a connection index of -1 when the account is not connected.
        NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType, OutputBuffer.ToString(), this.CurrentConnectionIndex );
    }

    public void HandleAccountHasDisconnected()
    {
        this.SetIsConnected( false );
        this.CurrentConnectionIndex = -1;
        this.SlotOnServer = -1;
        this.numberOfChecksSinceTimeOfLastMessageWasInActiveRange = 0;
    }

    public string GetNameForShowingToOtherPlayers()
    {
        return this.Username + " (#" + this.PlayerPrimaryKeyID + ")";
    }

    public void KickPlayer( bool IsDueToSomeoneElseConnectingWithSameName )
    {
        // The same-name kick leaves local state alone, presumably because the new connection takes
        // over the account; the admin kick clears connection and slot.
        NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, IsDueToSomeoneElseConnectingWithSameName ? NetworkMessageType.C_NotifyOfAdminKickDueToSomeoneElseConnectingWithSameName : NetworkMessageType.C_NotifyOfAdminKick, "", this.CurrentConnectionIndex );
        if ( !IsDueToSomeoneElseConnectingWithSameName )
            this.HandleAccountHasDisconnected();
    }
}
