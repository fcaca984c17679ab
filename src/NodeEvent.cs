/*
 * Holds one timed event attached to a map node, with optional tech, resource and counter values,
 * and writes it to and reads it back from the game's serialization buffers in a fixed field order.
 * Its per-month behaviour and its display text come from the data object that its NodeEventType
 * looks up, so the event itself stores only state.
 */
using UnityEngine;
using System;

public class NodeEvent{
public NodeEventType Type;
public int CurrentEventRemainingMonths;
public TechType RelatedTech;
public float StartingDate;
public float EndingDate;
public PlanetRawResourceType RelatedResource;
public int Counter;
/// <summary>
/// Private, so instances come only from Create or DeserializeFrom.
/// </summary>
private NodeEvent(){}
/// <summary>
/// Duration seeds the remaining-month count, and the start date is the world's current SolarMonths
/// cast to float, so World.Instance must already exist; tech, resource, end date and counter stay
/// at their defaults until set elsewhere.
/// </summary>
public static NodeEvent Create(NodeEventType Type, int Duration){
NodeEvent toReturn = new NodeEvent();
toReturn.Type = Type;
toReturn.CurrentEventRemainingMonths = Duration;
toReturn.StartingDate = (float)World.Instance.SolarMonths;
return toReturn;
}

/// <summary>
/// The write order here must match the read order in DeserializeFrom exactly, since the buffer
/// carries no field names; enums go out as ints.
/// </summary>
public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork ){
Buffer.AddItem((int)Type);
Buffer.AddItem(CurrentEventRemainingMonths);
Buffer.AddItem((int)RelatedTech);
Buffer.AddItem(StartingDate);
Buffer.AddItem(EndingDate);
Buffer.AddItem((int)RelatedResource);
Buffer.AddItem(Counter);
}
public static NodeEvent DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork,
                                             WorldSerializationVersion DeserializingWorldVersion ){
NodeEvent toReturn = new NodeEvent();
				toReturn.Type = (NodeEventType)InputBuffer.ReadInt32();
				toReturn.CurrentEventRemainingMonths = InputBuffer.ReadInt32();
				toReturn.RelatedTech = (TechType)InputBuffer.ReadInt32();
				toReturn.StartingDate = InputBuffer.ReadFloat();
				toReturn.EndingDate = InputBuffer.ReadFloat();
				toReturn.RelatedResource = (PlanetRawResourceType)InputBuffer.ReadInt32();
				toReturn.Counter = InputBuffer.ReadInt32();
return toReturn;
}
public string GetFormattedName(){
// The type's Name is used as a format string, with the related resource's name as argument {0}.
return string.Format(Type.GetData().Name, RelatedResource.GetData().Name);
}

public string GetFormattedDescription(){
return string.Format(Type.GetData().Description, RelatedResource.GetData().Name);
}
/// <summary>
/// Passes this event along so the type's logic can read and change its fields, such as the
/// remaining months or the counter.
/// </summary>
public void DoEventMonthLogic(MetaMapNode Node, int Month){
Type.GetData().DoEventMonthLogic(Node, Month, this);
}
}
