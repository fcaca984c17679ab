/*
 * Lists the armada kinds, with None at 0 and Length as the count. GetData reads
 * ArmadaTypeData.Lookup at the enum's integer value, and the generic array holds one T per armada
 * type, indexed the same way.
 */
using System;

/// <summary>
/// This represents all of the armada types that can exist in the game.
/// </summary>
public enum ArmadaType : int
{
	None = 0,

    Jump,
    Artemis,
	Scout,
	TransportArgosy,
	TransportAnteroMini,

    TransportAntero,
    Titan,
    Normal,
    Pirate,
    AFA,
    Assassin,
    OutpostConstructorEscort,
    FreighterEscort,
    Skirmisher,
    Length
}

public static class ArmadaTypeExtensionMethods
{
	public static ArmadaTypeData GetData(this ArmadaType Type)
	{
		return ArmadaTypeData.Lookup[(int)Type];
	}
}

public class ZenmevelEnumIndexedArray_ArmadaType<T>
{
    private readonly T[] internalArray = null;
    public ZenmevelEnumIndexedArray_ArmadaType(ArmadaType Length)
    {
        internalArray = new T[(int)Length];
    }
    public T this[ArmadaType key]
    {
        get { return internalArray[(int)key]; }
        set { internalArray[(int)key] = value; }
    }
}
