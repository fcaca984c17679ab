/*
 * Describes how each ability type is handled in multiplayer, holds one queued use of an ability
 * with its parameters and outcome, and moves both across the network in a fixed field order.
 * AbilityTypeData.Initialize builds one entry per AbilityType into a static array that GetData
 * indexes, and the constructor picks a multiplayer model for each type. A QueuedAbilityUse is
 * created with a message ID and filled with parameters. TryExecute then runs it through
 * Ability.TryExecute and, depending on process mode and model, stores an AbilityUseResult and
 * sends the serialized use to clients or to the server. Receivers rebuild both objects with
 * DeserializeFrom, which must read fields in exactly the order SerializeTo writes them.
 */
#region using

using System;
using System.Collections.Generic;

using UnityEngine;

#endregion

public static class AbilityTypeExtensionMethods
{
  /// <summary>
  /// Indexes the static table by the enum's integer value, so it returns null for every type until
  /// AbilityTypeData.Initialize has filled Lookup.
  /// </summary>
  public static AbilityTypeData GetData( this AbilityType Type )
  {
    return AbilityTypeData.Lookup[(int) Type];
  }
}
/// <summary>
/// Static per-type description of an ability: its multiplayer model, flags that steer echoing in
/// QueuedAbilityUse.TryExecute, and optional icons and localized text. Instances can only be built
/// by Initialize through the private constructor.
/// </summary>
public class AbilityTypeData
{
  public AbilityType Type;

  public GameImage Icon_Selected;
  public GameImage Icon_Unselected;
  public GameImage Icon_Disabled;

  public string Name;
  public string Description;

  /// <summary>
  /// Starts as NotSet so the property setter can detect a second assignment or a missing one.
  /// </summary>
  private AbilityMultiplayerModelType multiplayerModelType = AbilityMultiplayerModelType.NotSet;
  public bool MustBeProcessedByAllClients = false; //some are weird, we need to allow for those (like toggle speed)
  /// <summary>
  /// Read by QueuedAbilityUse.TryExecute on the host: when true, the already-processed path skips
  /// echoing the use to other players.
  /// </summary>
  public bool ShouldNotBeSentToRemoteClients = false; //e.g. quit game
  /// <summary>
  /// Starts empty for every type; the constructor adds nothing to it.
  /// </summary>
  public List<AbilityUseResultType> ResultTypesThatDoNotRepresentBugsIfPlaybackReturnsThemInsteadOfWhatGenerationReturned = new List<AbilityUseResultType>();

  /// <summary>
  /// Sized by AbilityType.Length, so the entry for a value sits at that value's integer index;
  /// entries stay null until Initialize runs.
  /// </summary>
  public static AbilityTypeData[] Lookup = new AbilityTypeData[(int) AbilityType.Length];
  /// <summary>
  /// Makes Initialize run its body once; later calls return at once.
  /// </summary>
  private static bool HasInitialized = false;

  #region constructor
  /// <summary>
  /// Chooses the multiplayer model for one ability type, asserts on inconsistent settings, and
  /// optionally loads icons and localized name and description.
  /// </summary>
  private AbilityTypeData( AbilityType Type )
  {
    this.Type = Type;
    bool loadGraphics = false;
    string typeName = Type.ToString();
    // A type counts as deprecated when its enum name ends in "_Deprecated" or begins with
    // "Deprecated"; such types fall to the default branch and get NotApplicable instead of an
    // assertion.
    bool isOldDeprecatedAbility = Type.ToString().EndsWith( "_Deprecated" ) || Type.ToString().StartsWith( "Deprecated" );
    // Each listed type goes through the MultiplayerModelType setter, which asserts if a model was
    // already assigned or if NotSet is assigned.
    switch ( this.Type )
    {
      case AbilityType.None:
      case AbilityType.Length:
        this.MultiplayerModelType = AbilityMultiplayerModelType.NotApplicable;
        break;
      case AbilityType.ChangeSimulationSpeed:
      case AbilityType.StartContract:
      case AbilityType.EndCombat:
      case AbilityType.SetHomeFleetDestination:
      case AbilityType.AbandonContract:
      case AbilityType.Bribe:
      case AbilityType.RepopulateContracts:
      case AbilityType.TriggerPlayerShipMoveAndAttack:
      case AbilityType.StartWithdraw:
      case AbilityType.ClearSpecialAbilities:
      case AbilityType.AddSpecialAbility:
      case AbilityType.UseDirectUseSystem:
      case AbilityType.AuthorizeWeaponToFire:
      case AbilityType.DeployDrone:
      case AbilityType.SwitchPlayerDirectedWeapon:
      case AbilityType.ChangeCombatSimulationSpeed:
      case AbilityType.Betrayal_ImproveArmadaViaResources:
      case AbilityType.Betrayal_ImproveArmadaViaCredit:
      case AbilityType.Betrayal_CreateArmadaViaCredit:
      case AbilityType.Betrayal_CreateArmadaViaResources:
      case AbilityType.Betrayal_SetArmadaMission:
        this.MultiplayerModelType = AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients;
        break;
      case AbilityType.ProcessDisconnectionOfPlayer:
      case AbilityType.RenamePlayer:
        this.MultiplayerModelType = AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients;
        break;
      case AbilityType.PlayExitCrossChunkEffectFromMainMenu:
        this.MultiplayerModelType = AbilityMultiplayerModelType.ProcessOnClientOnly;
        break;
      case AbilityType.QuitGame:
      case AbilityType.QuitGameAndExitToOS:
        this.MultiplayerModelType = AbilityMultiplayerModelType.ProcessOnClientOnly;
        break;
      // Any type not listed above and not named as deprecated is reported through an assertion.
      default:
        if ( isOldDeprecatedAbility )
          this.MultiplayerModelType = AbilityMultiplayerModelType.NotApplicable;
        else
        {
          ZenmevelDebugging.ProcessAssertionFailure( "AbilityTypeData::ctor: no switch case defined for AbilityType '" + this.Type.ToString() + "'!" );
          // Returning here leaves the model at NotSet and skips the later checks and icon loading
          // for this type.
          return;
        }
        break;
    }

    // Catches a switch branch that ran without assigning a model.
    if ( this.MultiplayerModelType == AbilityMultiplayerModelType.NotSet )
      ZenmevelDebugging.ProcessAssertionFailure( "AbilityTypeData::ctor:MultiplayerModelType not set for AbilityType." + this.Type.ToString() );
    else
    {
      //now sanity-check
      if ( this.MustBeProcessedByAllClients )
      {
        // A type that every client must process is only accepted with one of the three models
        // whose names include ProcessOnServer; any other model triggers an assertion.
        switch ( this.MultiplayerModelType )
        {
          case AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients:
          case AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients:
          case AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients:
            break;
          default:
            ZenmevelDebugging.ProcessAssertionFailure( "AbilityTypeData::ctor: " + this.Type.ToString() + " has MustBeProcessedByAllClients but multiplayer model is not (prefix)ProcessOnServerEchoToClients." );
            break;
        }
      }

      if ( loadGraphics )
      {
        // All three icons share a base path built from the enum name, with "_Unselected" and
        // "_Disabled" suffixes on the second and third, each loaded at size 64.
        string iconPath = "EntitySystems/" + typeName;
        this.Icon_Selected = Game.Instance.LoadImage( iconPath, 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
        this.Icon_Unselected = Game.Instance.LoadImage( iconPath + "_Unselected", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
        this.Icon_Disabled = Game.Instance.LoadImage( iconPath + "_Disabled", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false );
        // Name and description come from language keys built as "AbilityType_" + enum name +
        // "_Name" or "_Desc".
        this.Name = Language.Current.GetValue( "AbilityType_" + this.Type.ToString() + "_Name" );
        this.Description = Language.Current.GetValue( "AbilityType_" + this.Type.ToString() + "_Desc" );
      }
    }
  }

  #endregion
  /// <summary>
  /// Meant to be set once per type: the setter asserts if a model is already present or if NotSet
  /// is given, but still stores the value after asserting.
  /// </summary>
  public AbilityMultiplayerModelType MultiplayerModelType
  {
    get
    {
      return multiplayerModelType;
    }
    set
    {
      if ( multiplayerModelType != AbilityMultiplayerModelType.NotSet )
        ZenmevelDebugging.ProcessAssertionFailure( "AbilityTypeData.MultiplayerModelType_set called while multiplayerModelType != AbilityMultiplayerModelType.NotSet!" );
      if ( value == AbilityMultiplayerModelType.NotSet )
        ZenmevelDebugging.ProcessAssertionFailure( "AbilityTypeData.MultiplayerModelType_set called with value == AbilityMultiplayerModelType.NotSet!" );
      multiplayerModelType = value;


    }
  }
  /// <summary>
  /// Fills Lookup with one entry per enum value from None up to, but not including, Length. GetData
  /// returns null for any type until this has run.
  /// </summary>
  public static void Initialize()
  {
    // The flag is set before the loop, so a repeat call returns without rebuilding even if an
    // earlier loop was cut short.
    if ( HasInitialized )
      return;
    HasInitialized = true;

    AbilityTypeData data;
    for ( AbilityType abilityType = AbilityType.None; abilityType < AbilityType.Length; abilityType++ )
    {
      data = new AbilityTypeData( abilityType );
      Lookup[(int)abilityType] = data;
    }
  }
  /// <summary>
  /// Has an empty body.
  /// </summary>
  public static void PostInitializeAll()
  {
  }
}

/// <summary>
/// Outcome of one ability execution: the result type, a queue of generated tile IDs, a related tile
/// ID, a connection flag and a pre-serialized string. It travels inside QueuedAbilityUse so clients
/// can replay what the generating process decided.
/// </summary>
public class AbilityUseResult
{
  /// <summary>
  /// Unknown means execution has not filled in a result; QueuedAbilityUse.TryExecute checks for it
  /// after calling Ability.TryExecute.
  /// </summary>
  private AbilityUseResultType resultType = AbilityUseResultType.Unknown;
  public AbilityUseResultType ResultType
  {
    get
    {
      // When the game sets this requirement, reads outside ability deserialization or processing
      // throw; the check is identical in every guarded member below.
      if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing )
      {
        if ( Game.Instance.IsInAbilityDeserializationOrProcessing == null )
          throw new Exception("Error: AbilityUseResult.ResultType_get called when not in ability processing");
      }
      return resultType;
    }
    set
    {
      if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing )
      {
        if ( Game.Instance.IsInAbilityDeserializationOrProcessing == null )
          throw new Exception("Error: AbilityUseResult.ResultType_set called when not in ability processing");
      }
      // Writes are allowed only on an instance created by CreateNew, or while DeserializeFrom is
      // filling one built with false.
      if ( ( !this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized ) )
        throw new Exception("Error: AbilityUseResult.ResultType_set called when !this.IsBeingGeneratedByThisProcess");
      resultType = value;
    }
  }
  /// <summary>
  /// Created lazily on the first add, so a result with no generated IDs keeps it null.
  /// </summary>
  private List<int> GeneratedTileIDs = null;
  /// <summary>
  /// Appends one value to the generated list under the same write guards as the property setters;
  /// DeserializeFrom refills the list through this method.
  /// </summary>
  public void AddGeneratedTileID( int RandomInt )
  {
    if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing )
    {
      if ( Game.Instance.IsInAbilityDeserializationOrProcessing == null )
        throw new Exception("Error: AbilityUseResult.AddGeneratedRandomInt called when not in ability processing");
    }
    if ( ( !this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized ) )
      throw new Exception("Error: AbilityUseResult.AddGeneratedRandomInt called when !this.IsBeingGeneratedByThisProcess");
    if ( GeneratedTileIDs == null )
      GeneratedTileIDs = new List<int>();
    GeneratedTileIDs.Add( RandomInt );
  }
  
  /// <summary>
  /// Read cursor for GetGeneratedTileID; it is not written by SerializeTo, so a deserialized copy
  /// starts reading from the first entry.
  /// </summary>
  private int notSerialized_index_GetGeneratedRandomInt = 0;
  /// <summary>
  /// Hands out the stored IDs in the order they were added, advancing the cursor on each call. With
  /// stored values 7 and 12, four calls return 7, 12, 0, 0: once the list is exhausted or was never
  /// created, it returns 0.
  /// </summary>
  public int GetGeneratedTileID()
  {
    if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing )
    {
      if ( Game.Instance.IsInAbilityDeserializationOrProcessing == null )
        throw new Exception("Error: AbilityUseResult.UnspecifiedMember called when not in ability processing");
    }
    if ( GeneratedTileIDs == null || GeneratedTileIDs.Count <= notSerialized_index_GetGeneratedRandomInt )
      return 0;
    int result = GeneratedTileIDs[notSerialized_index_GetGeneratedRandomInt];
    notSerialized_index_GetGeneratedRandomInt++;
    return result;
  }

  /// <summary>
  /// Defaults to 0 and is serialized even when never set.
  /// </summary>
  int relatedTileID = 0;
  public int RelatedTileID
  {
    get
    {
      if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing )
      {
        if ( Game.Instance.IsInAbilityDeserializationOrProcessing == null )
          throw new Exception("Error: AbilityUseResult.relatedTileID_get called when not in ability processing");
      }
      return relatedTileID;
    }
    set
    {
      if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing )
      {
        if ( Game.Instance.IsInAbilityDeserializationOrProcessing == null )
          throw new Exception("Error: AbilityUseResult.relatedTileID_set called when not in ability processing");
      }
      if ( ( !this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized ) )
        throw new Exception("Error: AbilityUseResult.relatedTileID_set called when !this.IsBeingGeneratedByThisProcess");
      relatedTileID = value;
    }
  }

  /// <summary>
  /// Defaults to false and is serialized even when never set.
  /// </summary>
  bool currentIsConnectedForRelatedPlayerAccount = false;
  public bool CurrentIsConnectedForRelatedPlayerAccount
  {
    get
    {
      if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing )
      {
        if ( Game.Instance.IsInAbilityDeserializationOrProcessing == null )
          throw new Exception("Error: AbilityUseResult.currentIsConnectedForRelatedPlayerAccount_get called when not in ability processing");
      }
      return currentIsConnectedForRelatedPlayerAccount;
    }
    set
    {
      if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing )
      {
        if ( Game.Instance.IsInAbilityDeserializationOrProcessing == null )
          throw new Exception("Error: AbilityUseResult.currentIsConnectedForRelatedPlayerAccount_set called when not in ability processing");
      }
      if ( (!this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized) )
        throw new Exception("Error: AbilityUseResult.currentIsConnectedForRelatedPlayerAccount_set called when !this.IsBeingGeneratedByThisProcess");
      currentIsConnectedForRelatedPlayerAccount = value;
    }
  }

  /// <summary>
  /// Starts as an empty string rather than null, so SerializeTo always has a string to write.
  /// </summary>
  private string preSerializedData = "";
  public string PreSerializedData
  {
    get
    {
      if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing )
      {
        if ( Game.Instance.IsInAbilityDeserializationOrProcessing == null )
          throw new Exception( "Error: AbilityUseResult.preSerializedData_get called when not in ability processing" );
      }
      return preSerializedData;
    }
    set
    {
      if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing )
      {
        if ( Game.Instance.IsInAbilityDeserializationOrProcessing == null )
          throw new Exception( "Error: AbilityUseResult.preSerializedData_set called when not in ability processing" );
      }
      if ( ( !this.IsBeingGeneratedByThisProcess && !isInTheMiddleOfBeingDeserialized ) )
        throw new Exception( "Error: AbilityUseResult.preSerializedData_set called when !this.IsBeingGeneratedByThisProcess" );
      preSerializedData = value;
    }
  }

  /// <summary>
  /// Fixed at construction: true only through CreateNew, false for instances built by
  /// DeserializeFrom.
  /// </summary>
  private readonly bool isBeingGeneratedByThisProcess = false;
  /// <summary>
  /// True only between the first and last field assignments in DeserializeFrom, letting the setters
  /// accept values on an instance this process did not generate.
  /// </summary>
  private bool isInTheMiddleOfBeingDeserialized = false;
  public bool IsBeingGeneratedByThisProcess
  {
    get
    {
      return isBeingGeneratedByThisProcess;
    }
  }

  /// <summary>
  /// Private so that instances come only from CreateNew (generating side) or DeserializeFrom
  /// (receiving side).
  /// </summary>
  private AbilityUseResult( bool isBeingGeneratedByThisProcess )
  {
    this.isBeingGeneratedByThisProcess = isBeingGeneratedByThisProcess;
  }

  /// <summary>
  /// Builds a result that this process may write to during execution.
  /// </summary>
  public static AbilityUseResult CreateNew()
  {
    return new AbilityUseResult( true );
  }
  
  /// <summary>
  /// Writes the result type, the count of generated IDs followed by each ID, then RelatedTileID,
  /// CurrentIsConnectedForRelatedPlayerAccount and PreSerializedData. Because it reads through the
  /// guarded getters, it throws when the game requires ability processing and none is active.
  /// </summary>
  public void SerializeTo( ZenmevelSerializationBuffer OutputBuffer )
  {
    OutputBuffer.AddItem( (int)this.ResultType );
    // A never-created list is written as a count of 0, which reads back identically to an empty
    // list.
    if ( GeneratedTileIDs == null )
      OutputBuffer.AddItem( 0 );
    else
    {
      OutputBuffer.AddItem( GeneratedTileIDs.Count );
      for ( int i = 0; i < GeneratedTileIDs.Count; i++ )
      {
        OutputBuffer.AddItem( GeneratedTileIDs[i] );
      }
    }
    OutputBuffer.AddItem( this.RelatedTileID );
    OutputBuffer.AddItem( this.CurrentIsConnectedForRelatedPlayerAccount );
    OutputBuffer.AddItem( this.PreSerializedData );
  }
  /// <summary>
  /// Reads the fields in the same order SerializeTo writes them. The caller must have set
  /// Game.Instance.IsInAbilityDeserializationOrProcessing when the game requires it, as
  /// QueuedAbilityUse.DeserializeFrom does, or the setters throw.
  /// </summary>
  public static AbilityUseResult DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer )
  {
    AbilityUseResult result = new AbilityUseResult( false );
    // Temporarily opens the write guard, since this instance was built with
    // isBeingGeneratedByThisProcess false.
    result.isInTheMiddleOfBeingDeserialized = true;
    result.ResultType = (AbilityUseResultType)InputBuffer.ReadInt32();
    int count = InputBuffer.ReadInt32();
    for ( int i = 0; i < count; i++ )
      result.AddGeneratedTileID( InputBuffer.ReadInt32() );
    result.RelatedTileID = InputBuffer.ReadInt32();
    result.CurrentIsConnectedForRelatedPlayerAccount = InputBuffer.ReadBool();
    result.PreSerializedData = InputBuffer.ReadString();
    // Closing the flag again makes the received result read-only for the rest of its life.
    result.isInTheMiddleOfBeingDeserialized = false;
    return result;
  }
  /// <summary>
  /// Has an empty body; QueuedAbilityUse.CleanupAfterUse calls it when a result exists.
  /// </summary>
  public void CleanupAfterUse()
  {
  }
}
/// <summary>
/// One requested use of an ability: its type, the sending account, a message ID, a broad set of
/// optional parameters and, once executed, the AbilityUseResult. TryExecute runs it and handles the
/// network side according to process mode and model.
/// </summary>
public class QueuedAbilityUse
{
  public AbilityTypeData AbilityTypeData;
  /// <summary>
  /// Stays -1 when no local player account exists at creation; DeserializeFrom overwrites it with
  /// the sender's value.
  /// </summary>
  public int SendingPlayerAccountID = -1;
  public int MessageID = -1;

  /// <summary>
  /// Shared counter for all uses created through Create(AbilityType); it is never reset except by
  /// the wraparound in that method.
  /// </summary>
  private static int NextMessageID = 1;

  public ZenmevelPoint OriginPoint;
  public ZenmevelPoint TargetPoint;
  public int IntMagnitude;
  public float FloatMagnitude;
  public bool UsingDevDebugOverride;
  public int TargetPlayerAccountID = -1;
  public AdminCommandType AdminCommandType;
  public string StringValueToActOn = "";
  public bool RelatedBool;
  public PlanetRawResourceType RelatedResource;
  public NodeBuildingType RelatedBuilding;
  public TechType RelatedTech;
  public RaceType RelatedFirstRace;
  public RaceType RelatedSecondRace;
  public AcutianIndustryType RelatedIndustry;
  public AndorPartyType RelatedParty;
  public DiseaseType RelatedDisease;
  public EvidenceType RelatedEvidenceType;
  public BribeType RelatedBribeType;
  public int RelatedContractQuantity;
  public MetaMapNodeType RelatedNodeType;

  public List<int> IntsList = new List<int>();
  public List<ZenmevelPoint> PointsList = new List<ZenmevelPoint>();

  public AbilityUseResult Result;

  /// <summary>
  /// Starts false.
  /// </summary>
  public bool hasTriggeredFadeOut = false;
  /// <summary>
  /// Selects which branch of TryExecute runs: the replay branch when true, the first-execution
  /// branch when false.
  /// </summary>
  public bool HasAlreadyBeenProcessed = false;
  /// <summary>
  /// Stays -1 unless set elsewhere; the host passes it to ServerOnlySendToAllPlayersExcept as the
  /// single excluded connection when echoing an already-processed use.
  /// </summary>
  public int CameFromMultiplayerClientConnectionIndex = -1;

  #region constructor
  private QueuedAbilityUse()
  {
  }

  /// <summary>
  /// Uses the given message ID without touching NextMessageID, so DeserializeFrom can keep the ID
  /// chosen by the sender.
  /// </summary>
  public static QueuedAbilityUse Create( AbilityType AbilityType, int MessageID )
  {
    QueuedAbilityUse result = new QueuedAbilityUse();
    result.AbilityTypeData = AbilityType.GetData();
    result.MessageID = MessageID;
    return result;
  }
  /// <summary>
  /// Assigns the next local message ID and records the local account as sender. The counter resets
  /// to 1 once it reaches int.MaxValue, so IDs issued run from 1 to int.MaxValue - 1 and then
  /// repeat.
  /// </summary>
  public static QueuedAbilityUse Create( AbilityType AbilityType )
  {
    QueuedAbilityUse result = Create( AbilityType, NextMessageID );
    if ( Game.Instance.LocalPlayerAccount != null )
      result.SendingPlayerAccountID = Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID;
    else
      result.SendingPlayerAccountID = -1;
    NextMessageID++;
    if ( !( NextMessageID < int.MaxValue ) )
      NextMessageID = 1;
    return result;
  }

  #endregion

  /// <summary>
  /// The field order here is the wire format that DeserializeFrom mirrors; RelatedBool is written
  /// between IntMagnitude and FloatMagnitude, not in declaration order. Any added field must be
  /// written and read at the same position on both sides.
  /// </summary>
  public void SerializeTo( ZenmevelSerializationBuffer OutputBuffer )
  {
    // The type is sent as its integer value, which DeserializeFrom range-checks against
    // AbilityType.Length.
    OutputBuffer.AddItem( (int)this.AbilityTypeData.Type );
    OutputBuffer.AddItem( this.SendingPlayerAccountID );
    OutputBuffer.AddItem( this.MessageID );
    OutputBuffer.AddItem( this.OriginPoint.X );
    OutputBuffer.AddItem( this.OriginPoint.Y );
    OutputBuffer.AddItem( this.TargetPoint.X );
    OutputBuffer.AddItem( this.TargetPoint.Y );
    OutputBuffer.AddItem( this.IntMagnitude );
    OutputBuffer.AddItem( this.RelatedBool );
    OutputBuffer.AddItem( this.FloatMagnitude );
    OutputBuffer.AddItem( this.UsingDevDebugOverride );
    OutputBuffer.AddItem( this.TargetPlayerAccountID );
    OutputBuffer.AddItem( (int)this.AdminCommandType );
    OutputBuffer.AddItem( this.StringValueToActOn );
    OutputBuffer.AddItem( (int)this.RelatedResource );
    OutputBuffer.AddItem( (int)this.RelatedBuilding );
    OutputBuffer.AddItem( (int)this.RelatedTech );
    OutputBuffer.AddItem( (int)this.RelatedFirstRace );
    OutputBuffer.AddItem( (int)this.RelatedSecondRace );
    OutputBuffer.AddItem( (int)this.RelatedIndustry );
    OutputBuffer.AddItem( (int)this.RelatedParty );
    OutputBuffer.AddItem( (int)this.RelatedDisease );
    OutputBuffer.AddItem( (int)this.RelatedEvidenceType );
    OutputBuffer.AddItem( (int)this.RelatedBribeType );
    OutputBuffer.AddItem( this.RelatedContractQuantity );
    OutputBuffer.AddItem( (int)this.RelatedNodeType );
    // Each list is written as a count followed by its items; a point takes two ints, X then Y.
    OutputBuffer.AddItem( this.IntsList.Count );
    for ( int i = 0; i < IntsList.Count; i++ )
    {
      OutputBuffer.AddItem( IntsList[i] );
    }
    OutputBuffer.AddItem( this.PointsList.Count );
    for ( int i = 0; i < PointsList.Count; i++ )
    {
      OutputBuffer.AddItem( PointsList[i].X );
      OutputBuffer.AddItem( PointsList[i].Y );
    }
    // A leading bool marks whether a result follows, so a use that has not been executed still
    // serializes.
    OutputBuffer.AddItem( this.Result != null );
    if ( this.Result != null )
      this.Result.SerializeTo( OutputBuffer );
  }
  /// <summary>
  /// Rebuilds a use from a buffer in SerializeTo's order and throws if the type is out of range.
  /// Apart from the type, enum fields are cast from their integers without range checks.
  /// </summary>
  public static QueuedAbilityUse DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer )
  {
    int rawType = InputBuffer.ReadInt32();
    // Checked before casting, because GetData indexes Lookup with this value and a bad value would
    // index outside the table.
    if ( rawType < 0 || rawType >= (int)AbilityType.Length )
      throw new Exception( "QueuedAbilityUse.DeserializeFrom: ability type " + rawType + " is out of range" );
    AbilityType type = (AbilityType)rawType;
    int SendingPlayerAccountID = InputBuffer.ReadInt32();
    int MessageID = InputBuffer.ReadInt32();
    // Goes through Create so AbilityTypeData is resolved from the table, while the sender's
    // message ID is kept.
    QueuedAbilityUse result = QueuedAbilityUse.Create( type, MessageID );
    result.SendingPlayerAccountID = SendingPlayerAccountID;
    result.OriginPoint.X = InputBuffer.ReadInt32();
    result.OriginPoint.Y = InputBuffer.ReadInt32();
    result.TargetPoint.X = InputBuffer.ReadInt32();
    result.TargetPoint.Y = InputBuffer.ReadInt32();
    result.IntMagnitude = InputBuffer.ReadInt32();
    result.RelatedBool = InputBuffer.ReadBool();
    result.FloatMagnitude = InputBuffer.ReadFloat();
    result.UsingDevDebugOverride = InputBuffer.ReadBool();
    if ( result.UsingDevDebugOverride && !Game.Instance.IsDeveloperMode )
      result.UsingDevDebugOverride = false; //don't let people steal that on multiplayer games
    result.TargetPlayerAccountID = InputBuffer.ReadInt32();
    result.AdminCommandType = (AdminCommandType)InputBuffer.ReadInt32();
    result.StringValueToActOn = InputBuffer.ReadString();
    result.RelatedResource = (PlanetRawResourceType)InputBuffer.ReadInt32();
    result.RelatedBuilding = (NodeBuildingType)InputBuffer.ReadInt32();
    result.RelatedTech = (TechType)InputBuffer.ReadInt32();
    result.RelatedFirstRace = (RaceType)InputBuffer.ReadInt32();
    result.RelatedSecondRace = (RaceType)InputBuffer.ReadInt32();
    result.RelatedIndustry = (AcutianIndustryType)InputBuffer.ReadInt32();
    result.RelatedParty = (AndorPartyType)InputBuffer.ReadInt32();
    result.RelatedDisease = (DiseaseType)InputBuffer.ReadInt32();
    result.RelatedEvidenceType = (EvidenceType)InputBuffer.ReadInt32();
    result.RelatedBribeType = (BribeType)InputBuffer.ReadInt32();
    result.RelatedContractQuantity = InputBuffer.ReadInt32();
    result.RelatedNodeType = (MetaMapNodeType)InputBuffer.ReadInt32();
    int count = InputBuffer.ReadInt32();
    for ( int i = 0; i < count; i++ )
      result.IntsList.Add( InputBuffer.ReadInt32() );
    count = InputBuffer.ReadInt32();
    for ( int i = 0; i < count; i++ )
    {
      result.PointsList.Add( ZenmevelPoint.Create( InputBuffer.ReadInt32(), InputBuffer.ReadInt32() ) );
    }
    // Reads the presence flag written by SerializeTo; when false, Result stays null.
    if ( InputBuffer.ReadBool() )
    {
      // A nested deserialization would overwrite the marker below, so it is rejected with an
      // exception.
      if ( Game.Instance.IsInAbilityDeserializationOrProcessing != null )
        throw new Exception( "AbilityUseResult.DeserializeFrom called from within ability deserialization or processing" );
      // Marks this use as the one being deserialized so the AbilityUseResult guards accept its
      // reads and writes; the finally block clears the marker even if reading throws.
      Game.Instance.IsInAbilityDeserializationOrProcessing = result;
      try
      {
        result.Result = AbilityUseResult.DeserializeFrom( InputBuffer );
      }
      finally
      {
        Game.Instance.IsInAbilityDeserializationOrProcessing = null;
      }
    }
    return result;
  }

  /// <summary>
  /// Runs or replays the ability and handles the network side; it returns false only when
  /// Ability.TryExecute reports DeferExecution, and true on every other path, including early exits
  /// after assertions or AbortSimulationImmediately.
  /// </summary>
  public bool TryExecute()
  {
    // Taken from Ability rather than from the stored AbilityTypeData reference; the model is read
    // the same way.
    AbilityTypeData typeData = Ability.GetTypeData( this.AbilityTypeData.Type );
    AbilityMultiplayerModelType modelType = AbilityMultiplayerModelType.NotSet;
    modelType = Ability.GetMultiplayerModelType( this.AbilityTypeData.Type ); //this is the reliable way
    // The replay branch: the use already ran somewhere else and now arrives here to be played
    // back.
    if ( this.HasAlreadyBeenProcessed )
    {
      // On the host, a replayed use whose model is ProcessOnClientOnly or one of the three
      // ProcessOnServer models stops here; only the remaining models go on to execute and echo.
      if ( Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost )
      {
        switch ( modelType )
        {
          case AbilityMultiplayerModelType.ProcessOnClientOnly:
            if ( Game.Instance.IsDeveloperMode )
              ZenmevelDebugging.ProcessAssertionFailure( "QueuedAbilityUse.TryExecute: ProcessMode==MultiplayerServer but Model==ProcessOnClientOnly! (" + this.AbilityTypeData.Type + ")" );
            return true;
          case AbilityMultiplayerModelType.MustBeRequestedByServerProcessOnServerPlaybackOnClients:
          case AbilityMultiplayerModelType.MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients:
          case AbilityMultiplayerModelType.MustBeRequestedByClientProcessOnServerPlaybackOnClients:
            if ( Game.Instance.IsDeveloperMode )
              ZenmevelDebugging.ProcessAssertionFailure( "QueuedAbilityUse.TryExecute: ProcessMode==MultiplayerServer, Model==(prefix)ProcessOnServerEchoToClients, but was already processed on client! (" + this.AbilityTypeData.Type + ")" );
            return true;
        }
      }

      // A client does not replay a client-only ability that has already been handled.
      if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient && modelType == AbilityMultiplayerModelType.ProcessOnClientOnly )
      {
        if ( Game.Instance.IsDeveloperMode )
          ZenmevelDebugging.ProcessAssertionFailure( "QueuedAbilityUse.TryExecute: ProcessMode==MultiplayerClient and Model==ProcessOnClientOnly but was already processed! (" + this.AbilityTypeData.Type + ")" );
        return true;
      }

      // A replay on the host needs a writable result; a result received from the network was built
      // read-only by DeserializeFrom.
      if ( Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost && this.Result == null )
        this.Result = AbilityUseResult.CreateNew();
      
      //Normally this is basically a no-op.
      //For minor things like speed changes (which need to happen immediately upon receipt), process these once more (just so the result can be read)
      AbilityUseResultType result = Ability.TryExecute( this, this.Result );
      if ( result == AbilityUseResultType.AbortSimulationImmediately )
        return true;
      else if ( result == AbilityUseResultType.DeferExecution )
        return false;
      // Execution must set a result type; in this branch a missing one throws, whereas the
      // first-execution branches only assert and return true.
      if ( this.Result.ResultType == AbilityUseResultType.Unknown )
        throw new Exception( "QueuedAbilityUse.Execute: SinglePlayer case: Ability.Execute (" + this.AbilityTypeData.Type + ") did not populate this.Result.ResultType!" );

      // After a replay on the host, the use is forwarded to the other players, excluding the
      // connection it came from.
      if ( Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost )
      {
        if ( !typeData.ShouldNotBeSentToRemoteClients ) //if the host running the game is not going to suicide, tell the other guys
        {
          // The temporary buffer is released in finally so an exception while serializing or
          // sending still frees it.
          ZenmevelSerializationBuffer temp = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
          try
          {
            this.SerializeTo( temp ); //let the clients know
            World.Instance.ServerOnlySendToAllPlayersExcept( NetworkMessageType.C_NotifyOfAbilityUse, temp, new int[] { this.CameFromMultiplayerClientConnectionIndex } );
          }
          finally
          {
            ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
          }
        }
      }
    }
    else
    {
      // The first-execution branch: the use was created locally and has not run yet.
      switch ( Game.Instance.ProcessMode )
      {
        case ProcessMode.SinglePlayerOrMultiplayerHost:
        {
          // The host runs every model itself with a new result and then sends the use, with that
          // result, to the clients.
          this.Result = AbilityUseResult.CreateNew();
          AbilityUseResultType result = Ability.TryExecute( this, this.Result );
          if ( result == AbilityUseResultType.AbortSimulationImmediately )
            return true;
          else if ( result == AbilityUseResultType.DeferExecution )
            return false;
          if ( this.Result.ResultType == AbilityUseResultType.Unknown )
          {
            if ( Game.Instance.IsDeveloperMode )
              ZenmevelDebugging.ProcessAssertionFailure( "QueuedAbilityUse.Execute: MultiplayerServer case: Ability.Execute (" + this.AbilityTypeData.Type + ") did not populate this.Result.ResultType!" );
            return true;
          }
          if ( this.Result.ResultType == AbilityUseResultType.ExceptionOccurredDoNotEchoUnderAnyCircumstances )
            return true; //clients need to crash out too, because this means someone is executing against a scenario where we can't agree on total world state - this is that assurance going poorly
          // The result type is known to be set here, so clients receive the host's outcome to
          // replay.
          ZenmevelSerializationBuffer tempBuffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
          try
          {
            this.SerializeTo( tempBuffer );
            // Accounts with a negative connection index are skipped as not connected, as is the
            // host's own account, which has already run the ability directly.
            for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
            {
              PlayerAccount account = World.Instance.AllPlayerAccounts[i];
              if ( account.CurrentConnectionIndex < 0 )
                continue;
              else if ( account.PlayerPrimaryKeyID == Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID )
                continue; //server doesn't need to talk to that same account, we can do it directly here
              else
                account.ServerOnlySendMessageToThisAccount( NetworkMessageType.C_NotifyOfAbilityUse, tempBuffer ); //let the clients know
            }
          }
          finally
          {
            ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
          }
        }
        break;
        case ProcessMode.MultiplayerClient:
        {
          // A client runs these three models locally first; every other model is left for the
          // server to process.
          switch ( modelType )
          {
            case AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients:
            case AbilityMultiplayerModelType.ProcessOnClientOnly:
            case AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients:
            {
              this.Result = AbilityUseResult.CreateNew();
              AbilityUseResultType result = Ability.TryExecute( this, this.Result );
              if ( result == AbilityUseResultType.AbortSimulationImmediately )
                return true;
              else if ( result == AbilityUseResultType.DeferExecution )
                return false;
              if ( this.Result.ResultType == AbilityUseResultType.Unknown )
              {
                if ( Game.Instance.IsDeveloperMode )
                  ZenmevelDebugging.ProcessAssertionFailure( "QueuedAbilityUse.Execute: MultiplayerClient process-on-client-first case: Ability.Execute (" + this.AbilityTypeData.Type + ") did not populate this.Result.ResultType!" );
                return true;
              }
              if ( this.Result.ResultType == AbilityUseResultType.ExceptionOccurredDoNotEchoUnderAnyCircumstances )
                return true; //clients need to crash out too, because this means someone is executing against a scenario where we can't agree on total world state - this is that assurance going poorly
            }
            break;
          }

          // Client-only abilities never reach the server; all other models are sent as a request.
          if ( modelType != AbilityMultiplayerModelType.ProcessOnClientOnly )
          {
            ZenmevelSerializationBuffer tempBuffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
            try
            {
              this.SerializeTo( tempBuffer );
              bool shouldWaitOnServer;
              // For the two Preprocess models the client already holds a result, so it does not
              // wait; for other models it waits only if the local account sent the request.
              switch ( modelType )
              {
                case AbilityMultiplayerModelType.PreprocessOnClientPlaybackOnServerAndRemoteClients:
                case AbilityMultiplayerModelType.PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients:
                  shouldWaitOnServer = false;
                  break;
                default:
                  // Compares against the local account without a null check, so this path assumes
                  // a local player account is present.
                  shouldWaitOnServer = this.SendingPlayerAccountID == Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID;
                  break;
              }
              // Only sets the flag; SecondsSinceSentToTheServer and the reaction to the server's
              // answer are handled elsewhere.
              if ( shouldWaitOnServer )
                this.IsWaitingOnResponseFromServer = true;
              NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_RequestAbilityUse, tempBuffer.ToString() );
            }
            finally
            {
              ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
            }
          }
        }
        break;
      }
    }
    // The message has been sent or the use has finished locally, so the caller treats it as done.
    return true;
  }
  public float SecondsSinceSentToTheServer = 0f;
  /// <summary>
  /// Set in TryExecute when a client's request needs the server's processed result before it can
  /// continue.
  /// </summary>
  public bool IsWaitingOnResponseFromServer = false;
  /// <summary>
  /// Passes cleanup on to the result when one is attached; a use without a result needs nothing.
  /// </summary>
  public void CleanupAfterUse()
  {
    if ( this.Result != null )
      this.Result.CleanupAfterUse();
  }
}
