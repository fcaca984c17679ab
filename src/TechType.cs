/// <summary>
/// The technologies. None is 0; the real techs start at SolettaArray, which is where the loops
/// over all techs begin. The Exp2_ techs of one race sit next to each other, so a loop can walk
/// one race's group from its first to its last value. The loops over all techs run to 252, so
/// Length is 252; the values between the last named tech and Length are unused slots.
/// </summary>
public enum TechType
{
    None,
    SolettaArray,
    AntiGravSuit,
    AntiMeteorSystem,
    AnticipatoryCombat,
    AutomatedPersonalVehicles,
    BeamRifles,
    BombShelter,
    DrugRehabilitationProgram,
    EcologicalEngineering,
    Firebombs,
    GeneSplicing,
    GravitonGun,
    GravityManipulation,
    GroundShockBombs,
    HardenedHullArmor,
    HighAltitudeAreaExplosives,
    IndustrialAutomation,
    IndustrialTractorBeams,
    LabgrownMeat,
    MatterTransmission,
    MoreCompactLivingQuarters,
    NanoRepairBots,
    NonLinearMathematics,
    NuclearFusion,
    PassificationGas,
    PersonalJetPacks,
    PhotonMechanics,
    PlanetCoreCooling,
    PlanetaryIonCannon,
    PressureDoors,
    QuantumPower,
    RegionalBlastShield,
    SaferNuclearPowerGeneration,
    SolarShield,
    SpaceElevator,
    SpaceJunkCleaning,
    SuperSplicing,
    UndergroundTunnels,
    VirtualReality,
    WarzoneGroundWeaponry,
    WeldingDrones,
    Exp2_Acutian_BullMarket,
    Exp2_Acutian_FavorableTradeDeal,
    Exp2_Andor_AndorianEfficiency,
    Exp2_Andor_RedundantSafety,
    Exp2_Andor_ConsortiumIndustriousness,
    Exp2_Hydral_ContractNegotiation,
    Exp2_Hydral_EscapePod,
    Exp2_Hydral_Moxie,
    Exp2_Hydral_ResourceDiversion,
    Exp2_Skylaxian_Conviction,
    /// <summary>
    /// Length must stay last among the techs; it sizes every array indexed by tech.
    /// </summary>
    Length = 252
}
