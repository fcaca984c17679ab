/*
 * Gets a modifier type's data by indexing the lookup with the enum's integer value.
 */
using System;

public static class ShipModifierTypeExtensionMethods
{
    public static ShipModifierTypeData GetData( this ShipModifierType Type )
    {
        return ShipModifierTypeData.Lookup[(int)Type];
    }
}
