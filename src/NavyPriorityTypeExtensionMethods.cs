/*
 * Lets a NavyPriorityType fetch its data by indexing Lookup with its integer value.
 */
using System;
using UnityEngine;

public static class NavyPriorityTypeExtensionMethods {
    public static NavyPriorityTypeData GetData(this NavyPriorityType Type) { return NavyPriorityTypeData.Lookup[(int)Type]; }
}
