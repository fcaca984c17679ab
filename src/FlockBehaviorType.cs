using UnityEngine;

public enum FlockBehaviorType
{
    None,
    Attacker,
    Buddy,
    Stationary,
    Wanderer,
    PatrolConstellations,
    StoogeAround, //this ship does not chase you, but stays around helping when needed.
                  //will go out of its way to defend planets/POW camps. Can get to 8 queues before it
                  //calls for backup
    PerimeterGuard, //stationary except for responding to hyperspace computer. It has 8 queues, and just waits for anyone
                    //to jump in by monitoring the hyperspace computer. Once full, calls for backup if undermanned
    CowardlyFlight,
    StayAwayFromThePlayer,
    /// <summary>
    /// Length stays last and equals 11, the behaviour count including None; new behaviours go above
    /// it.
    /// </summary>
    Length
}
