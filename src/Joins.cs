using UnityEngine;

/// <summary>
/// Fill is 0, so an unset join reads as closed.
/// </summary>
public enum Joins
{
    Fill, //closed
    Weld, //one is open facing at you
    None, //both are open facing at you
}
