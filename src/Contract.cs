/*
 * Contract records one offer between the player and a node, with its reward and influence terms,
 * its related game values and its dispatch outcome totals. New contracts get their ID on the
 * server through CreateNewOnServerOnly; copies received from saves or the network keep their ID
 * through CreateNewWithExistingID or DeserializeFrom. SerializeTo and DeserializeFrom share one
 * field order, and version checks let older saves skip or convert fields. FinalizeEntries rewrites
 * the shared list of completion consequences into display text. CheckForInvalidatingReasons and
 * CheckForBlockingReasons collect the reasons a contract cannot be run, and GetFirstAISideArmada
 * picks the armada that fights on the opposing side.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// A contract is a relationship between the player and some NPC space (or rarely a PC space). Those can include raid contracts, trade contracts, etc. Note that these are _not_ instances, but rather instances are possible enactions of a given Contract.
/// </summary>
public partial class Contract
{
    // These are all save-persisted things
    public readonly int PrimaryKeyID;
    /// <summary>
    /// This is the ID of the node that this contract is found at; this is not necessarily the node that will be attacked or otherwise Necessarily the target of actions
    /// </summary>
    public int RelatedNodeID = -1; // this is -1 if there isn't one, which should be more common than not!
    /// <summary>Like RelatedNodeID but if there are two of them who's not important enough to be RelatedNodeID</summary>
    public int SecondRelatedNodeID = -1;

    /// <summary>
    /// Set in the constructor from the ContractType's data. Only its Type is saved, as an int, and
    /// the rest is rebuilt from that type on load.
    /// </summary>
    public ContractTypeData TypeData;

    /// <summary>
    /// The Related* values in this group are saved as ints. A None value skips the matching
    /// selection check in CheckForInvalidatingReasons where one exists (tech, building).
    /// </summary>
    public TechType RelatedTechType;
    public NodeBuildingType RelatedBuildingType;
    public PlanetRawResourceType RelatedResourceType;
    public RaceType RelatedFirstRace;
    public RaceType RelatedSecondRace;
    public AcutianIndustryType RelatedAcutianIndustry;
    public AndorPartyType RelatedAndorParty;
    public DiseaseType RelatedDisease;
    public EvidenceType RelatedEvidenceType;
    public BribeType RelatedBribeType;
    /// <summary>
    /// If the result if text, this might be used
    /// </summary>
    public int RelatedNumber1;
    /// <summary>
    /// Third result text index
    /// </summary>
    public int RelatedNumber2;
    /// <summary>
    /// Saved after DispatchMonthsElapsed rather than next to the other Related* fields, so the
    /// reader must keep the same position. When not None it adds node-type validation results in
    /// CheckForInvalidatingReasons.
    /// </summary>
    public MetaMapNodeType RelatedNodeType;

    /// <summary>
    /// The Dispatch* totals are written in a fixed order in SerializeTo. Several of them were ints
    /// in saves older than Version_105_Ints_To_Floats and are converted to float when loaded.
    /// </summary>
    public float DispatchCreditGained;
    public float DispatchInfluenceGained;
    public InfluenceFactorType DispatchInfluenceFactor;
    public int DispatchClientResourcesGained;
    public int DispatchPlayerResourcesChange;
    public float DispatchMonthsElapsed;
    public int DispatchSpaceJunkRemoved;
    public int DispatchUnusableLandConverted;
    /// <summary>
    /// Read only from Version_15 saves onward; older saves leave it false.
    /// </summary>
    public bool DispatchHasBeenCancelled;
    public float DispatchMonthsAlreadyElapsedAtBeginningOfDispatch;
    public float DispatchRCIGained;
    /// <summary>
    /// Sized by RaceType.Length and indexed by race. SerializeTo writes a count followed by one
    /// float per race, and DeserializeFrom drops any stored entries past RaceType.Length.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_RaceType<float> DispatchInfluenceLostWithOtherRaces = new ZenmevelEnumIndexedArray_RaceType<float>(RaceType.Length);
    public InfluenceFactorType DispatchInfluenceLostWithOtherRacesFactor;
    public float DispatchAttitudeShiftFromClientToRelated;
    public float DispatchAttitudeShiftFromRelatedToClient;
    public float DispatchGoonsToSpend;
    public float DispatchPopulationKilled;
    /// <summary>
    /// Sparse map from building type to a count. It is saved as a pair count followed by key/value
    /// pairs, and only saves from Version_125 onward contain it.
    /// </summary>
    public readonly ZenmevelSparseLookup<NodeBuildingType, int> DispatchBuildingsDestroyed = new ZenmevelSparseLookup<NodeBuildingType, int>();

    /// <summary>
    /// This will only be non-null if this is a quest related Mission; things such as CurrentNextQuestContractFor, CurrentFurthestQuestContractIssuedFor, etc. will all no longer have an ID, so won't be able to be serialized. We don't want to serialize if it's not current, anyway.
    /// </summary>
    public Quest RelatedQuest;

    /// <summary>Can be null; if the armada related to this contract is taken from the source node, with an entirely new composition</summary>
    public Armada EnemyArmada;

    // -- once upon a time these were stored on the XML, and then we added multi-node missions and suddenly needed lightweight XML entries that didn't need quite so many fields, and it made much more sense to turn it into a combination of XML, DB, and PC runtime memory, because frankly runtime memory should not be trifle with early pre-serialized XML fields which we can't do anything with once it's serialized
    public int CreditReward;
    /// <summary>
    /// Passed to GetInfluenceRequired when checking for invalidating reasons. For vaccine-research
    /// contracts its researched techs are also checked against RelatedTechType.
    /// </summary>
    public RaceType ClientRace;
    /// <summary>
    /// the key to use for the InfluenceToGainWithClient table on the NodeLayout
    /// </summary>
    public InfluenceFactorType ClientRaceInfluenceType;
    /// <summary>
    /// InfluenceToGainWithClient through InfluenceToLoseWithHonorable are saved right after
    /// CreditReward and ClientRace, in declaration order.
    /// </summary>
    public int InfluenceToGainWithClient;
    public RaceType RaceToAnger;
    public InfluenceFactorType RaceToAngerInfluenceType;
    public int InfluenceToLoseWithAngered;
    public bool IsInfluenceLostWithAllSpacefaring = false;
    public int InfluenceToGainWithEnemiesOfAngered;
    public int InfluenceToLoseWithHonorable;
    /// <summary>
    /// The influence factor whose fear wanes when a contract that checks for intimidation is won.
    /// No line sets it, so it is None. Not saved.
    /// </summary>
    public InfluenceFactorType RelatedWinInfluenceFactor = InfluenceFactorType.None;
    // -- end once-upon-a-time fields

    public MetaMapNode ParentNode = null;
    #region constructors
    /// <summary>
    /// Private; instances come only from CreateNewWithExistingID or DeserializeFrom. The ParentNode
    /// and TypeData set here are needed before any other step can read them.
    /// </summary>
    private Contract( MetaMapNode ParentNode, int PrimaryKeyID, ContractType Type ) 
    {
        // Stores the node argument on the instance field of the same name.
        this.ParentNode = ParentNode;
        this.PrimaryKeyID = PrimaryKeyID; // we don't increment this here
        // Resolves the type's shared data once, so later checks read TypeData instead of looking
        // up the enum each time.
        this.TypeData = Type.GetData();
        this.PreloadAllImages(); // triggers a lazy pull if it is later needed
    }

    /// <summary>
    /// NEVER CALL CLIENT-SIDE
    /// </summary>
    public static Contract CreateNewOnServerOnly( MetaMapNode ParentNode, ContractType Type, Armada EnemyShip = null )
    {
        // Only the server hands out new primary keys. A multiplayer client gets its contracts with
        // their IDs already assigned, through CreateNewWithExistingID.
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient ) throw new Exception( "CreateNewOnServerOnly called on client!" );
        // Takes the next key from the world counter and then builds the contract the same way a
        // received contract is built.
        return CreateNewWithExistingID( ParentNode, World.Instance.GetNextContractPrimaryKeyID(), Type, EnemyShip );
    }
    /// <summary>
    /// you basically don't want to call this method; it is used by the deserialization method and the networking method when receiving packets
    /// </summary>
    public static Contract CreateNewWithExistingID( MetaMapNode ParentNode, int PrimaryKeyID, ContractType Type, Armada EnemyArmada )
    {
        // The optional enemy armada is attached after construction.
        Contract result = new Contract( ParentNode, PrimaryKeyID, Type );
        result.EnemyArmada = EnemyArmada;
        // Reassigns the armada to this contract's node, so an armada built elsewhere reports the
        // same ParentNode as the contract.
        if ( result.EnemyArmada != null ) result.EnemyArmada.ParentNode = ParentNode;
        return result;
    }
    #endregion
    #region serialization
    /// <summary>
    /// The write order here must match the read order in DeserializeFrom item for item. Adding a
    /// field means appending it on both sides and guarding the read with a new
    /// WorldSerializationVersion check.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        // Type and PrimaryKeyID come first because DeserializeFrom needs both before it can
        // construct the object. Enums are cast to int.
        Buffer.AddItem( (int)this.TypeData.Type )
                .AddItem( this.PrimaryKeyID )
                .AddItem( this.CreditReward )
                .AddItem( (int)this.ClientRace )
                .AddItem( (int)this.ClientRaceInfluenceType )
                .AddItem( this.InfluenceToGainWithClient )
                .AddItem( (int)this.RaceToAnger )
                .AddItem( (int)this.RaceToAngerInfluenceType )
                .AddItem( this.InfluenceToLoseWithAngered )
                .AddItem( this.IsInfluenceLostWithAllSpacefaring )
                .AddItem( this.InfluenceToGainWithEnemiesOfAngered )
                .AddItem( this.InfluenceToLoseWithHonorable )
                .AddItem( (int)this.RelatedTechType )
                .AddItem( (int)this.RelatedBuildingType )
                .AddItem( this.RelatedNodeID )
                .AddItem( (int)this.RelatedResourceType )
                .AddItem( (int)this.RelatedFirstRace )
                .AddItem( (int)this.RelatedSecondRace )
                .AddItem( (int)this.RelatedAcutianIndustry )
                .AddItem( (int)this.RelatedAndorParty )
                .AddItem( this.SecondRelatedNodeID )
                .AddItem( (int)this.RelatedDisease )
                .AddItem( (int)this.RelatedEvidenceType )
                .AddItem( (int)this.RelatedBribeType )
                .AddItem( this.RelatedNumber1 )
                .AddItem( this.RelatedNumber2 )
                .AddItem( this.DispatchCreditGained )
                .AddItem( this.DispatchInfluenceGained )
                .AddItem( (int)this.DispatchInfluenceFactor )
                .AddItem( this.DispatchClientResourcesGained )
                .AddItem( this.DispatchPlayerResourcesChange )
                .AddItem( this.DispatchMonthsElapsed )
                .AddItem( (int)this.RelatedNodeType )
                .AddItem( this.DispatchSpaceJunkRemoved )
                .AddItem( this.DispatchUnusableLandConverted )
                .AddItem( this.DispatchHasBeenCancelled )
                .AddItem( this.DispatchMonthsAlreadyElapsedAtBeginningOfDispatch )
                .AddItem( this.DispatchRCIGained )
                .AddItem( (int)this.DispatchInfluenceLostWithOtherRacesFactor )
                .AddItem( this.DispatchAttitudeShiftFromClientToRelated )
                .AddItem( this.DispatchAttitudeShiftFromRelatedToClient )
                .AddItem( this.DispatchGoonsToSpend )
                .AddItem( this.DispatchPopulationKilled )
                ;
        // A bool presence flag comes before each optional object, so the reader knows whether a
        // nested armada payload follows.
        Buffer.AddItem( this.EnemyArmada != null );
        if ( this.EnemyArmada != null ) this.EnemyArmada.SerializeTo( Buffer, IsForSendingOverNetwork );

        // Quest presence is written the same way. The reader only expects this flag in saves from
        // Version_53 onward.
        Buffer.AddItem( this.RelatedQuest != null );
        if ( this.RelatedQuest != null ) this.RelatedQuest.SerializeTo( Buffer, IsForSendingOverNetwork );
        // assumes no blanks inside of the influence lost array
        Buffer.AddItem( 9 );                
        for ( RaceType type = RaceType.None; (int)type < 9; type++ )
        {
            // Each race's lost-influence value is written as a float, which the reader expects for
            // Version_77 saves and later.
            Buffer.AddItem( this.DispatchInfluenceLostWithOtherRaces[ type ] );
        }
        // The pair count is written first so the reader knows how many key/value pairs to consume.
        Buffer.AddItem( this.DispatchBuildingsDestroyed.GetPairCount() );
        for (int i = 0; i < this.DispatchBuildingsDestroyed.GetPairCount(); i++)
        {
            // Each pair is written as the building type cast to int, followed by its int count.
            Buffer.AddItem((int)this.DispatchBuildingsDestroyed.GetPairByIndex(i).Key).AddItem(this.DispatchBuildingsDestroyed.GetPairByIndex(i).Value);
        }
    }
    /// <summary>
    /// Reads fields in the order SerializeTo writes them. For each field added after some
    /// WorldSerializationVersion, the read is skipped in older saves, leaving the default; a field
    /// that changed type is read in its old type and converted. Values the current code no longer
    /// uses are still read and discarded to keep the stream aligned.
    /// </summary>
    public static Contract DeserializeFrom( MetaMapNode ParentNode, ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
    {
        // Type and ID are read first because the private constructor needs both.
        ContractType Type = (ContractType)InputBuffer.ReadInt32();
        int PrimaryKeyID = InputBuffer.ReadInt32();

        // The constructor also sets ParentNode and TypeData, so the reads below only fill plain
        // fields.
        Contract result = new Contract( ParentNode, PrimaryKeyID, Type );

        result.CreditReward = InputBuffer.ReadInt32();
        result.ClientRace = (RaceType)InputBuffer.ReadInt32();
        result.ClientRaceInfluenceType = (InfluenceFactorType)InputBuffer.ReadInt32();
        result.InfluenceToGainWithClient = InputBuffer.ReadInt32();
        result.RaceToAnger = (RaceType)InputBuffer.ReadInt32();
        result.RaceToAngerInfluenceType = (InfluenceFactorType)InputBuffer.ReadInt32();
        result.InfluenceToLoseWithAngered = InputBuffer.ReadInt32();
        // Saves before Version_51 stored this flag as an int, where any value above zero counts as
        // true.
        if ( DeserializingWorldVersion < WorldSerializationVersion.Version_51_UnifiedContractTypeDataFields )
            result.IsInfluenceLostWithAllSpacefaring = InputBuffer.ReadInt32() > 0;
        else
            result.IsInfluenceLostWithAllSpacefaring = InputBuffer.ReadBool();
        result.InfluenceToGainWithEnemiesOfAngered = InputBuffer.ReadInt32();
        result.InfluenceToLoseWithHonorable = InputBuffer.ReadInt32();

        //This value was deprecated
        if ( DeserializingWorldVersion < WorldSerializationVersion.Version_28_PolishedBlockingReasons )
            InputBuffer.ReadInt32();

        // RelatedNodeID is read between the building and resource types, matching its position in
        // SerializeTo rather than its declaration order.
        result.RelatedTechType = (TechType)InputBuffer.ReadInt32();
        result.RelatedBuildingType = (NodeBuildingType)InputBuffer.ReadInt32();
        result.RelatedNodeID = InputBuffer.ReadInt32();
        result.RelatedResourceType = (PlanetRawResourceType)InputBuffer.ReadInt32();
        result.RelatedFirstRace = (RaceType)InputBuffer.ReadInt32();
        result.RelatedSecondRace = (RaceType)InputBuffer.ReadInt32();
        result.RelatedAcutianIndustry = (AcutianIndustryType)InputBuffer.ReadInt32();
        result.RelatedAndorParty = (AndorPartyType)InputBuffer.ReadInt32();
        result.SecondRelatedNodeID = InputBuffer.ReadInt32();
        result.RelatedDisease = (DiseaseType)InputBuffer.ReadInt32();
        result.RelatedEvidenceType = (EvidenceType)InputBuffer.ReadInt32();
        // A second value that was removed at Version_28 sits after RelatedEvidenceType in older
        // saves and is skipped here.
        if ( DeserializingWorldVersion < WorldSerializationVersion.Version_28_PolishedBlockingReasons )
            InputBuffer.ReadInt32();
        result.RelatedBribeType = (BribeType)InputBuffer.ReadInt32();
        // The version checks nest: RelatedNumber1 is present from Version_2, and RelatedNumber2
        // only from Version_66. A Version_2 save therefore yields RelatedNumber1 with
        // RelatedNumber2 left at 0.
        if ( !( DeserializingWorldVersion < WorldSerializationVersion.Version_2_AIWarIs_19945_20159 ) )
        {
            result.RelatedNumber1 = InputBuffer.ReadInt32();
            if ( !( DeserializingWorldVersion < WorldSerializationVersion.Version_66_ContractTextOverhaul ) )
            {
                result.RelatedNumber2 = InputBuffer.ReadInt32();
            }
        }

        // The first dispatch block exists from Version_3 onward. Within it, credit and months were
        // stored as ints before Version_105 and are widened to float here.
        if ( !( DeserializingWorldVersion < WorldSerializationVersion.Version_3_AIWarIs_20166_20168 ) )
        {
            if ( DeserializingWorldVersion < WorldSerializationVersion.Version_105_Ints_To_Floats )
                result.DispatchCreditGained = InputBuffer.ReadInt32();
            else
                result.DispatchCreditGained = InputBuffer.ReadFloat();
            // Influence gained became a float at Version_77, earlier than the Version_105 switch
            // used for the neighbouring fields.
            if ( !( DeserializingWorldVersion < WorldSerializationVersion.Version_77_TradeMissions ) )
                result.DispatchInfluenceGained = InputBuffer.ReadFloat();
            else
                result.DispatchInfluenceGained = InputBuffer.ReadInt32();
            result.DispatchInfluenceFactor = (InfluenceFactorType)InputBuffer.ReadInt32();
            result.DispatchClientResourcesGained = InputBuffer.ReadInt32();
            result.DispatchPlayerResourcesChange = InputBuffer.ReadInt32();
            if ( DeserializingWorldVersion < WorldSerializationVersion.Version_105_Ints_To_Floats )
                result.DispatchMonthsElapsed = InputBuffer.ReadInt32();
            else
                result.DispatchMonthsElapsed = InputBuffer.ReadFloat();
        }

        // Node type, space junk and land-conversion counts arrive together from Version_8 onward.
        if ( !( DeserializingWorldVersion < WorldSerializationVersion.Version_8_ParallelAutofighting_20587_20600 ) )
        {
            result.RelatedNodeType = (MetaMapNodeType)InputBuffer.ReadInt32();
            result.DispatchSpaceJunkRemoved = InputBuffer.ReadInt32();
            result.DispatchUnusableLandConverted = InputBuffer.ReadInt32();
        }

        if ( !( DeserializingWorldVersion < WorldSerializationVersion.Version_15_CombatAutoFixOnABLoad_20859_20289 ) )
            result.DispatchHasBeenCancelled = InputBuffer.ReadBool();

        // From Version_22 onward; int before Version_105, float after.
        if ( !( DeserializingWorldVersion < WorldSerializationVersion.Version_22_Multiplayer_v1_21559_21754 ) )
        {
            if ( DeserializingWorldVersion < WorldSerializationVersion.Version_105_Ints_To_Floats )
                result.DispatchMonthsAlreadyElapsedAtBeginningOfDispatch = InputBuffer.ReadInt32();
            else
                result.DispatchMonthsAlreadyElapsedAtBeginningOfDispatch = InputBuffer.ReadFloat();
        }
        // RCI gained and the lost-with-other-races factor were added together at Version_59. Both
        // are read here, but the matching per-race array is read further down.
        if ( !( DeserializingWorldVersion < WorldSerializationVersion.Version_59_ExtraCallToConflicts ) )
        {
            if ( DeserializingWorldVersion < WorldSerializationVersion.Version_105_Ints_To_Floats )
                result.DispatchRCIGained = InputBuffer.ReadInt32();
            else
                result.DispatchRCIGained = InputBuffer.ReadFloat();
            result.DispatchInfluenceLostWithOtherRacesFactor = (InfluenceFactorType)InputBuffer.ReadInt32();
        }
        // The attitude shifts exist from Version_65 onward. They were ints until Version_77 and
        // floats after.
        if ( !( DeserializingWorldVersion < WorldSerializationVersion.Version_65_BetrayalAmounts ) )
        {
            if ( !( DeserializingWorldVersion < WorldSerializationVersion.Version_77_TradeMissions ) )
            {
                result.DispatchAttitudeShiftFromClientToRelated = InputBuffer.ReadFloat();
                result.DispatchAttitudeShiftFromRelatedToClient = InputBuffer.ReadFloat();
            }
            else
            {
                result.DispatchAttitudeShiftFromClientToRelated = InputBuffer.ReadInt32();
                result.DispatchAttitudeShiftFromRelatedToClient = InputBuffer.ReadInt32();
            }
        }
        // Only saves from Version_96 up to, but not including, Version_105 carry an extra int
        // here, which is skipped.
        if ( DeserializingWorldVersion >= WorldSerializationVersion.Version_96_CrashFix &&
                    DeserializingWorldVersion < WorldSerializationVersion.Version_105_Ints_To_Floats )
            InputBuffer.ReadInt32();
        // Goons to spend appear only from Version_105 onward; older saves leave it at 0.
        if ( !( DeserializingWorldVersion < WorldSerializationVersion.Version_105_Ints_To_Floats ) )
            result.DispatchGoonsToSpend = InputBuffer.ReadFloat();
        // Population killed exists from Version_125. It was an int in that version and a float
        // from Version_126 onward.
        if ( !( DeserializingWorldVersion < WorldSerializationVersion.Version_125_PendingRelease ) )
        {
            if ( !( DeserializingWorldVersion < WorldSerializationVersion.Version_126_PendingRelease ) )
                result.DispatchPopulationKilled = InputBuffer.ReadFloat();
            else
                result.DispatchPopulationKilled = InputBuffer.ReadInt32();
        }

        // The armada presence flag is read for every version. The armada takes the same ParentNode
        // as the contract.
        if ( InputBuffer.ReadBool() )
            result.EnemyArmada = Armada.DeserializeFrom( ParentNode, InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion );

        // The quest flag and its payload only exist in Version_53 saves and later.
        if ( !( DeserializingWorldVersion < WorldSerializationVersion.Version_53_Missions ) )
        {
            if ( InputBuffer.ReadBool() )
                result.RelatedQuest = Quest.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion );
        }

        // don't have to worry about legacy data, this was always set-up to have two possible: none and actual
        if ( !( DeserializingWorldVersion < WorldSerializationVersion.Version_59_ExtraCallToConflicts ) )
        {
            // The stored count controls how many values are consumed. Any entries past
            // RaceType.Length are still read but discarded, so the stream stays aligned whether
            // the count is larger or smaller than the current race count.
            int arrayLength = InputBuffer.ReadInt32();
            // From Version_77 onward the values are floats; before that they are ints, which are
            // widened when assigned.
            if (!(DeserializingWorldVersion < WorldSerializationVersion.Version_77_TradeMissions)) //Floats
            {
                for (int i = 0; i < arrayLength; i++)
                {
                    float value = InputBuffer.ReadFloat();
                    if ( i < (int)RaceType.Length )
                        result.DispatchInfluenceLostWithOtherRaces[(RaceType)i] = value;
                }
            }
            else
            {
                for (int i = 0; i < arrayLength; i++)
                {
                    int value = InputBuffer.ReadInt32();
                    if ( i < (int)RaceType.Length )
                        result.DispatchInfluenceLostWithOtherRaces[(RaceType) i] = value;
                }
            }
        }
	    if ( !( DeserializingWorldVersion < WorldSerializationVersion.Version_125_PendingRelease ) )
        {
            // Reads the building-destroyed pair count and then that many key/value pairs. Within
            // one assignment, the key is read before the value because the indexer's argument is
            // evaluated first.
            int dictLength = InputBuffer.ReadInt32();
            for (int i = 0; i < dictLength; i++)
            {
                result.DispatchBuildingsDestroyed[(NodeBuildingType)InputBuffer.ReadInt32()] = InputBuffer.ReadInt32();
            }
        }

        // Raises the world's highest-seen contract ID to at least this ID, so the counter tracks
        // every contract that has been loaded.
        if ( result.PrimaryKeyID > World.Instance.GlobalLastContractPrimaryKeyID )
            World.Instance.GlobalLastContractPrimaryKeyID = result.PrimaryKeyID;

        // Called again after all fields are filled; the TypeData preload is the same one the
        // constructor already triggered.
        result.PreloadAllImages(); // triggers a lazy pull if it is later needed

        return result;
    }

    #endregion

    /// <summary>
    /// This method's the source of our evil... sorry, I mean clever... hacks to make the _Consequences work
    /// </summary>
    public static void FinalizeEntries()
    {
        // Goes backward through the shared list of consequences from the last completion call.
        // Each influence entry copies its parameters 3 and 4 onto every earlier influence entry
        // that has the same parameters 0 and 1, so the earlier entries end up showing the latest
        // values.
        for ( int i = LastCompletionLogicCall_Consequences.Count - 1; i >= 0; i-- )
        {
            Consequence thisC = LastCompletionLogicCall_Consequences[i];
            switch ( thisC.TypeData.Type )
            {
                case ConsequenceType.GainedInfluence:
                case ConsequenceType.LostInfluence:
                case ConsequenceType.PredictionOnly_LostInfluenceFromDisseminationOfSpacefaringTech:
                    // Searches only entries before i. For example, with matching influence entries
                    // at indexes 1 and 4, the one at 4 overwrites parameters 3 and 4 of the one at
                    // 1. Any match counts, even when the two entries are of different influence
                    // types within these three cases.
                    for ( int o = i - 1; o >= 0; o-- )
                    {
                        Consequence otherC = LastCompletionLogicCall_Consequences[o];
                        switch ( otherC.TypeData.Type )
                        {
                            case ConsequenceType.GainedInfluence:
                            case ConsequenceType.LostInfluence:
                            case ConsequenceType.PredictionOnly_LostInfluenceFromDisseminationOfSpacefaringTech:
                                // Parameters 0 and 1 are compared as strings, so they count as the
                                // same only when both texts are identical.
                                if ( thisC.FormatParameters[ 0 ] == otherC.FormatParameters[ 0 ] && thisC.FormatParameters[ 1 ] == otherC.FormatParameters[ 1 ] ) //if they're the same node and race, then we can condense it
                                {
                                    otherC.FormatParameters[ 3 ] = thisC.FormatParameters[ 3 ];
                                    otherC.FormatParameters[ 4 ] = thisC.FormatParameters[ 4 ];
                                    //we don't need to remove the this one, because this one has already been stuck into a chunk
                                }
                                break;
                        }
                    }
                    break;
            }
        }

        //Also, regardless, we do need to flip the attitude changes to the UI-facing ones; clearing where it is zero
        for ( int i = 0; i < LastCompletionLogicCall_Consequences.Count; i++ )
        {
            Consequence thisC = LastCompletionLogicCall_Consequences[ i ];
            switch ( thisC.TypeData.Type )
            {
                case ConsequenceType.AttitudeChanges:
                    // A '[' in parameter 2 means a colour tag has already been added. Skipping
                    // such entries stops a second call from wrapping the text again.
                    if ( thisC.FormatParameters[ 2 ].Contains("[") ) break;
                    // When the first change is 0, the entry switches to the second-only type.
                    // Otherwise, if the second change is 0, it switches to the first-only type.
                    // When both are nonzero the type stays the same.
                    if ( ParseDoubleAtIndex( thisC.FormatParameters, 2 ) == 0 )
                        thisC.TypeData = ConsequenceType.AttitudeChanges_SecondOnly.GetData();
                    else if ( ParseDoubleAtIndex( thisC.FormatParameters, 3 ) == 0 )
                        thisC.TypeData = ConsequenceType.AttitudeChanges_FirstOnly.GetData();
                    // A positive value gets one colour tag plus an explicit '+'. A negative value
                    // gets a different tag and keeps its own '-'. A text that fails to parse reads
                    // as -1 and therefore takes the negative branch.
                    if ( ParseDoubleAtIndex( thisC.FormatParameters, 2 ) > 0 )
                        thisC.FormatParameters[ 2 ] = "[#7fff94]+" + thisC.FormatParameters[ 2 ];
                    else if ( ParseDoubleAtIndex( thisC.FormatParameters, 2 ) < 0 )
                        thisC.FormatParameters[ 2 ] = "[#fa7fff]" + thisC.FormatParameters[ 2 ];
                    if ( ParseDoubleAtIndex( thisC.FormatParameters, 3 ) > 0 )
                        thisC.FormatParameters[ 3 ] = "[#7fff94]+" + thisC.FormatParameters[ 3 ];
                    else if ( ParseDoubleAtIndex( thisC.FormatParameters, 3 ) < 0 )
                        thisC.FormatParameters[ 3 ] = "[#fa7fff]" + thisC.FormatParameters[ 3 ];
                    // Parameters 4 through 7 are left uncoloured, but DimAfterPoint dims their
                    // decimal part.
                    thisC.FormatParameters[ 4 ] = DimAfterPoint( thisC.FormatParameters, 4 );
                    thisC.FormatParameters[ 5 ] = DimAfterPoint( thisC.FormatParameters, 5 );
                    thisC.FormatParameters[ 6 ] = DimAfterPoint( thisC.FormatParameters, 6 );
                    thisC.FormatParameters[ 7 ] = DimAfterPoint( thisC.FormatParameters, 7 );
                    break;
                // Influence changes are checked and coloured using parameter 1.
                case ConsequenceType.InfluenceChanges:
                    if ( thisC.FormatParameters[ 1 ].Contains( "[" ) ) break;
                    // Equal texts in parameters 4 and 5 switch the entry to the type that shows no
                    // range change.
                    if ( thisC.FormatParameters[ 4 ] == thisC.FormatParameters[ 5 ] )
                        thisC.TypeData = ConsequenceType.InfluenceChanges_NoRangeChange.GetData();
                    if ( ParseDoubleAtIndex( thisC.FormatParameters, 1 ) > 0 )
                        thisC.FormatParameters[ 1 ] = "[#7fff94]+" + thisC.FormatParameters[ 1 ];
                    else if ( ParseDoubleAtIndex( thisC.FormatParameters, 1 ) < 0 )
                        thisC.FormatParameters[ 1 ] = "[#fa7fff]" + thisC.FormatParameters[ 1 ];
                    thisC.FormatParameters[ 2 ] = DimAfterPoint( thisC.FormatParameters, 2 );
                    thisC.FormatParameters[ 3 ] = DimAfterPoint( thisC.FormatParameters, 3 );
                    break;
                // Betrayal uses the two colour tags the other way round from attitude and
                // influence. A rise in betrayal gets the tag that the other consequences use for
                // negative values, and a fall gets the positive one.
                case ConsequenceType.BetrayalAmountChange:
                    if ( thisC.FormatParameters[ 1 ].Contains( "[" ) ) break;
                    if ( ParseDoubleAtIndex( thisC.FormatParameters, 1 ) > 0 )
                        thisC.FormatParameters[ 1 ] = "[#fa7fff]+" + thisC.FormatParameters[ 1 ];
                    else if ( ParseDoubleAtIndex( thisC.FormatParameters, 1 ) < 0 )
                        thisC.FormatParameters[ 1 ] = "[#7fff94]" + thisC.FormatParameters[ 1 ];
                    thisC.FormatParameters[ 2 ] = DimAfterPoint( thisC.FormatParameters, 2 );
                    thisC.FormatParameters[ 3 ] = DimAfterPoint( thisC.FormatParameters, 3 );
                    break;
            }
        }
    }

    /// <summary>
    /// Wraps the decimal point and everything after it in a grey tag, then resets to white, but
    /// only when the point is at character index 2 or later. For example, "12.5" becomes
    /// "12[#999999].5[#ffffff]", while "1.5" and "15" stay unchanged.
    /// </summary>
    private static string DimAfterPoint( string[] Params, int Index )
    {        
        int pointIndex = Params[Index].IndexOf( '.' );
        if ( pointIndex > 1 )
            return Params[Index].Replace(".", "[#999999].") + "[#ffffff]";
        else
            return Params[Index];
    }
    /// <summary>
    /// Compares entries position by position, up to MaxParam or the length of Params1, whichever is
    /// smaller. Two nulls at the same position count as equal, a single null fails, and otherwise
    /// the strings must be exactly equal.
    /// </summary>
    private static bool DoParametersMatchBefore(string[] Params1, string[] Params2, int MaxParam)
    {
        for (int i = 0; i < Params1.Length && i < MaxParam; i++)
        {
            if ( Params1[ i ] == null && Params2[ i ] == null ) continue;
            else if ( Params1[ i ] == null || Params2[ i ] == null ) return false;
            if ( Params1[ i ] != Params2[ i ] ) return false;
        }
        return true;
    }
    /// <summary>
    /// Adds the integers at the same index of two parameter arrays. If either text fails to parse,
    /// Params1's text is returned unchanged. Otherwise the sum is grouped, so "900" and "300" give
    /// "1,200" with a comma group separator.
    /// </summary>
    private static string AddIntAtIndex( string[] Params1, string[] Params2, int IndexToAdd )
    {
        int value13;
        if ( !Int32.TryParse( Params1[ IndexToAdd ], out value13 ) ) return Params1[ IndexToAdd ];
        int value23;
        if ( !Int32.TryParse( Params2[ IndexToAdd ], out value23 ) ) return Params1[ IndexToAdd ];
        return ( value23 + value13 ).ToString( "#,##0" );
    }
    /// <summary>
    /// Adds two entries of one array. If the first entry fails to parse, that entry's text is
    /// returned; if only the second fails, the second entry's text is returned.
    /// </summary>
    private static string AddIntsAtIndexes( string[] Params, int Index1ToAdd, int Index2ToAdd )
    {
        int value13;
        if ( !Int32.TryParse( Params[ Index1ToAdd ], out value13 ) ) return Params[ Index1ToAdd ];
        int value23;
        if ( !Int32.TryParse( Params[ Index2ToAdd ], out value23 ) ) return Params[ Index2ToAdd ];
        return ( value23 + value13 ).ToString( "#,##0" );
    }
    /// <summary>
    /// Returns -1 when the text does not parse as an Int32.
    /// </summary>
    private static int ParseIntAtIndex( string[] Params, int Index )
    {
        int value13;
        if ( !Int32.TryParse( Params[ Index ], out value13 ) ) return -1;
        return value13;
    }
    /// <summary>
    /// Works like AddIntAtIndex but with doubles, keeping at most two decimals. For example, "1.5"
    /// and "2.25" give "3.75", and "0.333" and "0" give "0.33".
    /// </summary>
    private static string AddDoubleAtIndex( string[] Params1, string[] Params2, int IndexToAdd )
    {
        double value13;
        if ( !Double.TryParse( Params1[ IndexToAdd ], out value13 ) ) return Params1[ IndexToAdd ];
        double value23;
        if ( !Double.TryParse( Params2[ IndexToAdd ], out value23 ) ) return Params1[ IndexToAdd ];
        return ( value23 + value13 ).ToString( "#,##0.##" );
    }
    /// <summary>
    /// Works like AddIntsAtIndexes with doubles; a failed parse returns the text that failed.
    /// </summary>
    private static string AddDoublesAtIndexes( string[] Params, int Index1ToAdd, int Index2ToAdd )
    {
        double value13;
        if ( !Double.TryParse( Params[ Index1ToAdd ], out value13 ) ) return Params[ Index1ToAdd ];
        double value23;
        if ( !Double.TryParse( Params[ Index2ToAdd ], out value23 ) ) return Params[ Index2ToAdd ];
        return ( value23 + value13 ).ToString( "#,##0.##" );
    }
    /// <summary>
    /// Returns -1 when parsing fails, so FinalizeEntries treats any unreadable text as a negative
    /// value.
    /// </summary>
    private static double ParseDoubleAtIndex( string[] Params, int Index )
    {
        double value13;
        if ( !Double.TryParse( Params[ Index ], out value13 ) ) return -1;
        return value13;
    }

    /// <summary>
    /// Passes the preload on to the shared type data, which the constructor and DeserializeFrom
    /// both call.
    /// </summary>
    public void PreloadAllImages()
    {
        this.TypeData.PreloadAllImages();
    }

	/// <summary>
	/// Chooses the armada that fights for the AI side. It returns null for non-combat contract
	/// types and for types whose parent node ignores armadas. Otherwise it prefers the node's first
	/// defense armada where the type allows it, and falls back to EnemyArmada.
	/// </summary>
	public Armada GetFirstAISideArmada()
	{
        if ( this.TypeData.IsNonCombatMission || this.TypeData.ParentNodeIgnoresArmadas ) return null;
        // Types that launch emergency reserves use the node's first defense armada when one
        // exists. When there is none, the method goes on to the type-specific checks below.
        if ( this.TypeData.ParentNodeLaunchesEmergencyReserveSquadronsIfNoDefenseArmada && this.ParentNode.DefenseArmadas.Count > 0 )
            return this.ParentNode.DefenseArmadas[ 0 ];
        ContractType type = this.TypeData.Type;
        if ( type == ContractType.DefendYourselfFromAFAFleet ||
             type == ContractType.ActuallyAttackPirateBase ||
             type == ContractType.HelpDefendAgainstInvaderArmadas_NonPlayerPlanet ||
             type == ContractType.HelpInvaderArmadasWithAttack ||
             type == ContractType.DefendYourselfFromAssassinFleet ||
             type == ContractType.ActualFight_RaidPirateConvoyForLootWithHelp ||
             type == ContractType.SmuggleInResistanceFighters ||
             type == ContractType.ActualFight_SearchNearbyIceBeltForHydralTechnology ||
             type == ContractType.ActualFight_SearchNearbyAsteroidBeltForHydralTechnology ||
             type == ContractType.AssistOrbitalBombardment ||
             type == ContractType.ActualFight_AttackAFA ||
             type == ContractType.Quest_FreighterDistressCall ||
             type == ContractType.DefendOutpost ||
             type == ContractType.HelpDefendAgainstInvaderArmadas_PlayerPlanet ||
             type == ContractType.SearchHydralHomeworld ||
             type == ContractType.SearchHydralHomeworldFriendly )
        {
            // For these fight types, a defense armada already present at the node takes priority
            // over the armada attached to the contract.
            if ( this.ParentNode.DefenseArmadas.Count > 0 )
                return this.ParentNode.DefenseArmadas[ 0 ];
            return this.EnemyArmada;
        }
        else if (
            type == ContractType.AttackScienceOutpostDefensiveArmadas ||
            type == ContractType.AttackManufacturingOutpostDefensiveArmadas ||
            type == ContractType.AttackMilitaryOutpostArmadas ||
            type == ContractType.AttackPlanetaryDefensiveArmadasWithHelp ||
            type == ContractType.AttackPlanetaryDefensiveArmadasOnYourOwn )
    	{
            // For the outpost and planetary attack types, the node compares its defense armadas
            // with EnemyArmada. The choice happens inside the node's own method.
            return this.ParentNode.GetStrongestDefenseArmadaIfStrongerThan( this.EnemyArmada );
    	}
        return this.EnemyArmada;
	}

    /// <summary>
    /// Returns true as soon as any collected reason is one that the type data marks as hiding the
    /// contract entirely. Reasons that only make it unusable return false. With logging enabled,
    /// every reason is written to the debug log first, whether or not it blocks.
    /// </summary>
    public bool CheckForBlockingReasons( bool WriteReasonsIfInvalid )
    {
        // ContractCategory.None skips the Andor and Acutian category checks inside
        // CheckForInvalidatingReasons.
        List<AbilityUseResultType> invalidResults = this.CheckForInvalidatingReasons(ContractCategory.None);
        if ( WriteReasonsIfInvalid )
        {
            for ( int i = 0; i < invalidResults.Count; i++ )
                ZenmevelDebugging.ZenmevelDebugLog( invalidResults[ i ].ToString(), Verbosity.Displayed );
        }
        for ( int i = 0; i < invalidResults.Count; i++ )
            if ( this.TypeData.GetShouldInvalidatingReasonPreventDisplayAtAll( invalidResults[ i ] ) )
                return true;
        return false;
    }

	/// <summary>
	/// Builds the list of reasons this contract cannot be run. It starts from the type data's
	/// checks, then adds cost shortfalls, tech ownership and interface-category conflicts, then
	/// appends the tech, node-type and building selection results. An empty list means nothing was
	/// found against it.
	/// </summary>
	public List<AbilityUseResultType> CheckForInvalidatingReasons( ContractCategory InterfaceCategory )
	{
		List<AbilityUseResultType> result = TypeData.CheckForInvalidatingReasons(
			ParentNode,
			RelatedFirstRace,
			RelatedSecondRace,
			RelatedNodeID,
			RelatedAndorParty,
			GetInfluenceRequired( ClientRace ),
            RelatedBribeType,
            false //kept false so that no reason strings are allocated here
			);

		// Each cost check runs only when the cost is above zero, so free contracts never pick up a
		// shortfall reason. The credit check compares directly: a cost of 50 with 40 credit adds
		// CV_InsufficientCredit.
		if ( GetCostInVotingProxies() > 0 && ParentNode.PeltianVotingProxies < GetCostInVotingProxies() )
            result.Add( AbilityUseResultType.CV_InsufficientVotingProxies );
        // Leverage is read for this contract's own category on the parent node.
        if ( GetCostInLeverage() > 0 && ParentNode.GetLeverageForCategory( this.TypeData.Category ) < GetCostInLeverage() )
            result.Add( AbilityUseResultType.CV_InsufficientLeverage );
        
        if ( GetCreditCost() > World.Instance.Credit )
            result.Add( AbilityUseResultType.CV_InsufficientCredit );

        // Vaccine-research contracts are flagged when the client race has already researched the
        // related tech. The check uses BaseType, so it also covers types derived from
        // HelpResearchVaccine.
        if ( this.TypeData.BaseType == ContractType.HelpResearchVaccine &&
             this.RelatedTechType != TechType.None &&
             this.ClientRace.GetData().State.ResearchedTechs[ this.RelatedTechType ] )
            result.Add( AbilityUseResultType.CV_ClientRaceAlreadyHasTech );

		// Removes repeated reasons in place. After a removal, i2 is decremented so the next loop
		// step checks the item that shifted into the freed slot. For example, [A,B,A,A] becomes
		// [A,B].
		for ( int i = 0; i < result.Count; i++ ) //make sure we don't have a doubling, because our inheritance will tend to make that happen
		{
			for ( int i2 = i + 1; i2 < result.Count; i2++ )
				if ( result[ i ] == result[ i2 ] ) result.RemoveAt( i2-- ); //the simplest way to do this
		}

        // These two checks run only for a real interface category. Because they come after the
        // duplicate pass, each one uses Contains before adding its reason.
        if ( InterfaceCategory != ContractCategory.None )
        {
            if ( !World.Instance.GetCanAndorContractCategoryBeDone( InterfaceCategory ) )
            {
                if ( !result.Contains( AbilityUseResultType.CV_WrongAndorPoliticalParty ) )
                    result.Add( AbilityUseResultType.CV_WrongAndorPoliticalParty );
            }
            if ( !ParentNode.GetCanAcutianContractCategoryBeDone( InterfaceCategory ) )
            {
                if ( !result.Contains( AbilityUseResultType.CV_NoSuitableAcutianCEOInPowerOnPlanet ) )
                    result.Add( AbilityUseResultType.CV_NoSuitableAcutianCEOInPowerOnPlanet );
            }
        }
        // Each selection check appends its results only when its value is not None.
        if ( RelatedTechType != TechType.None )
            result.AddRange( this.TypeData.GetIsTechSelectionValidForExecution(this.ParentNode, RelatedTechType.GetData()) );
        if ( RelatedNodeType != MetaMapNodeType.None )
            result.AddRange( this.TypeData.GetIsNodeTypeSelectionValidForExecution( this.ParentNode, RelatedNodeType.GetData() ) );
        if ( RelatedBuildingType != NodeBuildingType.None )
            result.AddRange( this.TypeData.GetIsBuildingTypeSelectionValidForExecution( this.ParentNode, RelatedBuildingType.GetData() ) );

        return result;
	}
}
