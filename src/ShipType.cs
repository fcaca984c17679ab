/// <summary>
/// Lists every kind of ship, station, turret and meteor as consecutive integers from None at 0,
/// with Length as the count sentinel. GetData turns a value into its ShipTypeData by indexing
/// ShipTypeData.Lookup with that integer. The two generic wrappers are fixed arrays sized by a
/// sentinel value and indexed by ShipType or ShipScale instead of by int.
/// </summary>
public enum ShipType
{
    None,
    SpyProbe_Acutian,
    Interceptor,
    Cutter,
    Monitor,
    Predator,
    Claymore,
    FlagshipModelX,
    Freighter,
    TroopShip,
    PirateInterceptor,
    PirateCutter,
    PirateLancer,
    PirateSniper,
    PirateMonitor,
    OrbitalBomber,
    PirateFlagshipRaven,
    ThoraxianExterminator,
    AcutianExecutor,
    PeltianSolarFortress,
    SkylaxianBattleCarrier,
    BurlustLongship,
    BoarineTusker,
    EvuckHerald,
    AndorSuppressor,
    InvincibleFreighter,
    ManufacturingOutpost,
    ScienceOutpost,
    DropZone,
    MilitaryOutpost,
    PirateBase,
    InvincibleMilitaryOutpost,
    HypersonicPod,
    IonCannon,
    SpecialWeaponsFacility,
    PowerStation,
    Golem,
    EMPFacility,
    StealthShipyard,
    ShadowResearchFacility,
    WanderingHydralSentinel,
    MissileOutpost,
    FlagshipVelociter,
    FlagshipBountyHunterColossus,
    InvisibleSpot,
    SniperTurret,
    GravityLanceTurret,
    TaserTurret,
    AOETurret,
    MLRSTurret,
    HydralShipStorageHangar,
    CommunicationsSatellite,
    GPSSatellite,
    WeatherSatellite,
    MeteorSmall1,
    MeteorSmall2,
    MeteorMedium1,
    MeteorMedium2,
    MeteorMedium3,
    MeteorMedium4,
    MeteorLarge1,
    MeteorHuge1,
    MeteorHuge2,
    BurlustLongshipWarlord,
    CommercialCustomsDock,
    CommercialOrbitalShipyard,
    MilitaryOrbitalShipyard,
    MilitaryOrbitalBarracks,
    MilitaryNullGeeTrainingFacility,
    ChemicalStorage,
    PersonnelPodStorageHangar,
    RadialScanner,
    FlightSchool,
    CommercialCommunicationsRelay,
    EmergencyResponseHangar,
    LaserPod,
    Scattershot,
    MissileShield,
    MegaLance,
    HydralTechnologyLab,
    OrbitalScienceLab,
    Golem_NonPowerup,
    WanderingHydralSentinel_NonPowerup,
    MissileOutpost_NonPowerup,
    KamichiInterceptor,
    ZeroInterceptor,
    RaptorLancer,
    WolfPredator,
    Sharpshooter,
    ThoraxianExterminator_PlayerVersion,
    AcutianExecutor_PlayerVersion,
    PeltianSolarFortress_PlayerVersion,
    SkylaxianBattleCarrier_PlayerVersion,
    BurlustLongship_PlayerVersion,
    BoarineTusker_PlayerVersion,
    EvuckHerald_PlayerVersion,
    AndorSuppressor_PlayerVersion,
    SmugglerFreighter,
    WallTurret,
    SineTurret,
    ZeroGravHospital,
    SurveyPlatform,
    SecurityStation,
    DetentionFacility,
    FlagshipModelT,
    FlagshipVelociterB,
    AFAOrbitalBarracks,
    ObscuraDisc,
    ObscuraDuo,
    ObscuraWing,
    FlagshipModelX2,
    ObscuraAngle,
    ObscuraMite,
    ObscuraMothership,
    ObscuraRazor,
    ObscuraStingRay,
    Aegis,
    VDeck,
    Parasite,
    PirateBullhead,
    PirateFractal,
    Ram,
    Sacrifice,
    StickyBomber,
    ProtectorAegis,
    VVDeck,
    Leech,
    ForceRam,
    UltraSacrifice,
    MegaStickybomber,
    MegaClaymore,
    SwarmPirateInterceptor,
    Hurler,
    SpyProbe_Andor,
    SpyProbe_Boarine,
    SpyProbe_Burlust,
    SpyProbe_Evuck,
    SpyProbe_Peltian,
    SpyProbe_Skylaxian,
    SpyProbe_Thoraxian,
    HydralDefenseEmplacement,
    ArtilleryTurret,
    HydralDefenseEmplacement_PlayerVersion,
    /// <summary>
    /// None is 0 and HydralDefenseEmplacement_PlayerVersion is 142, so Length is 143. A wrapper
    /// built with ShipType.Length therefore holds 143 slots. Inserting a member anywhere but just
    /// before Length renumbers every later member, which matters wherever the integer form is
    /// stored or compared.
    /// </summary>
    Length
}

public static class ShipTypeExtensionMethods
{
    /// <summary>
    /// Indexes ShipTypeData.Lookup by the enum's integer, so that array must hold an entry at that
    /// position.
    /// </summary>
    public static ShipTypeData GetData(this ShipType Type)
    {
        return ShipTypeData.Lookup[(int)Type];
    }
}

//for ease of readability/confidence in code, this class is distinct
public class ZenmevelEnumIndexedArray_ShipType<T>
{
    /// <summary>
    /// Equals the integer of the sentinel passed to the constructor, for example 143 when built
    /// with ShipType.Length.
    /// </summary>
    public int Length
    {
        get
        {
            return internalArray.Length;
        }
    }
    private readonly T[] internalArray = null;

    public ZenmevelEnumIndexedArray_ShipType(ShipType Length)
    {
        internalArray = new T[(int)Length];
    }

    /// <summary>
    /// Lets code loop over plain ints from 0 to Length-1 without casting each index back to
    /// ShipType.
    /// </summary>
    public T GetByIndex( int i )
    {
        return this.internalArray[i];
    }

    /// <summary>
    /// The key is cast to its integer position; values outside the allocated size throw
    /// IndexOutOfRangeException.
    /// </summary>
    public T this[ShipType key]
    {
        get
        {
            return internalArray[(int)key];
        }
        set
        {
            internalArray[(int)key] = value;
        }
    }
}
//for ease of readability/confidence in code, this class is distinct
public class ZenmevelEnumIndexedArray_ShipScale<T>
{
    /// <summary>
    /// Same pattern keyed by ShipScale, but without the Length property or GetByIndex.
    /// </summary>
    private readonly T[] internalArray = null;

    public ZenmevelEnumIndexedArray_ShipScale(ShipScale Length)
    {
        internalArray = new T[(int)Length];
    }
    public T this[ShipScale key]
    {
        get
        {
            return internalArray[(int)key];
        }
        set
        {
            internalArray[(int)key] = value;
        }
    }
}
