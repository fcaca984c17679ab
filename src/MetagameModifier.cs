using System;
using UnityEngine;

/// <summary>
/// Indexes straight into Lookup, so it returns null until Initialize has run.
/// </summary>
public static class MetagameModifierTypeExtensionMethods {
    public static MetagameModifierTypeData GetData(this MetagameModifierType Type) { return MetagameModifierTypeData.Lookup[(int)Type]; }
}

/// <summary>
/// This type array is directly accessible via the Type defined on it. Ex: MetagameModifierType.BudgetEffectiveness_Penalty_10
/// </summary>
public class ZenmevelEnumIndexedArray_MetagameModifierType<T> {
    private readonly T[] internalArray = null;

    /// <summary>
    /// Should only be called once per instance. Creates a new array indexed by MetagameModifierType
    /// </summary>
    public ZenmevelEnumIndexedArray_MetagameModifierType(MetagameModifierType Length) {
        this.internalArray = new T[(int)Length];
    }

    public T this[MetagameModifierType key] {
        get {
            return this.internalArray[(int)key];
        }
        set {
            this.internalArray[(int)key] = value;
        }
    }
}
/// <summary>
/// Basically, this class forms our "Enum Of Classes". The index of a given MetagameModifierTypeData instance within the Lookup array may be
/// considered exactly equal to its MetagameModifier enum value, even though they are both separate
/// entities that simply agree with one another. A bit hackish, but the lesser of two evils IMO.
/// Note that the Lookup array can only be filled by calling MetagameModifierTypeData.Initialize() prior to its first use.
/// </summary>
public class MetagameModifierTypeData {
    public static MetagameModifierTypeData[] Lookup = new MetagameModifierTypeData[(int)MetagameModifierType.Length];

    public readonly MetagameModifierType Type;
    public readonly string Name = "";

    /// <summary>
    /// None and Length are placeholders and keep an empty Name. Every other type reads its
    /// localized name from a key built from the enum name.
    /// </summary>
    public MetagameModifierTypeData(MetagameModifierType Type) {
        this.Type = Type;
        bool shouldLoadDataForType = true;
        switch(this.Type) {
            case MetagameModifierType.None:
            case MetagameModifierType.Length:
                shouldLoadDataForType = false;
                break;
        }
        if(shouldLoadDataForType) {
            this.Name = Language.Current.GetValue("MetagameModifierType_Name_" + this.Type);
        }
    }

    private static bool HasInitialized = false;
    public static void Initialize() {
        // Initialize can be called more than once; only the first call fills Lookup.
        if(HasInitialized) return; HasInitialized = true;

        // The loop starts at BudgetEffectiveness_Penalty_10, so any enum values before it,
        // including None, keep a null Lookup slot.
        for(MetagameModifierType t = MetagameModifierType.BudgetEffectiveness_Penalty_10; t < MetagameModifierType.Length; t++) MetagameModifierTypeData.Lookup[(int)t] = new MetagameModifierTypeData(t);
    }
}

public class MetagameModifier {
    public MetagameModifierType Modifier;
    public int RemainingMonths;

    //empty cons put here to keep it private
    private MetagameModifier() { }

    public static MetagameModifier Create(MetagameModifierType Modifier, int Duration) {
        MetagameModifier result = new MetagameModifier();
        result.Modifier = Modifier;
        result.RemainingMonths = Duration;
        return result;
    }

    /// <summary>
    /// Writes the modifier, then the months, as two Int32 values. DeserializeFrom must read them in
    /// the same order.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork) {
        Buffer.AddItem((int)this.Modifier);
        Buffer.AddItem(this.RemainingMonths);
    }
    public static MetagameModifier DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion) {
        MetagameModifier result = new MetagameModifier();
        result.Modifier = (MetagameModifierType)InputBuffer.ReadInt32();
        result.RemainingMonths = InputBuffer.ReadInt32();
        return result;
    }
}
