/*
 * Bit flags selecting log categories; members combine with bitwise OR.
 */
using System;

[Flags]
public enum LoggingType
{
    /// <summary>
    /// Because None is 0, HasFlag(None) returns true for every value.
    /// </summary>
    None = 0,
    /// <summary>
    /// For example, ArmadaConstruction | TechResearchTimes gives 4097.
    /// </summary>
    ArmadaConstruction = 1,
    ShiftRCIValue = 2,
    GetMaxHullStrength = 4,
    DoShipStep_MovementLogic = 8,
    GroundCombatAndOrbitalBombardment = 16,
    BuildingConstruction = 32,
    NodeGetDestination = 64,
    NPCFleetCombat = 256,
    FlockOrdersGiven = 512,
    DefensiveArmadaAutoresolveStrengthComputation = 1024,
    CompatibilityComputation = 2048,
    TechResearchTimes = 4096,
}
