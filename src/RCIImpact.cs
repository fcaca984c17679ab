/// <summary>
/// Thirty-eight impact kinds at 0 to 37, with Length at 38. There is no None member, so
/// default(RCIImpact) is DisplayOnly_LiteralValue. Some names end in _LiteralValue or
/// _CompatibilityValue. Related names sit together: ProvokesRegentPriority_ takes 16 to 18,
/// ProvokesSenateIssue_ takes 26 to 30, and TrendingPositive and TrendingNegative RateMultiplier
/// take 13 and 14. Because Length follows TechRaceSelfManagementNegative, a new member inserted
/// before Length must also raise Length for arrays sized by it to stay correct.
/// </summary>
public enum RCIImpact
{
    DisplayOnly_LiteralValue = 0,
    QuestEligibilityOnly_LiteralValue = 1,
    RedrashPublicOrderCap = 2,
    EventLikelihood = 3,
    TooNicheToCareAboutIndividuallyReporting_LiteralValue = 4,
    TooNicheToCareAboutIndividuallyReporting_CompatibilityValue = 5,
    RCIDispatchPermission = 6,
    BuildingAndTechBoostPermission = 7,
    AutomaticReductionPermission = 8,
    LowValueBoostFromBeingInFederation = 9,
    AFAGrowth = 10,
    ChanceToDamageOrbitingArmadas = 11,
    ReducesNeighborAttitude = 12,
    TrendingPositiveRateMultiplier = 13,
    TrendingNegativeRateMultiplier = 14,
    SmugglerGrowth = 15,
    ProvokesRegentPriority_Population = 16,
    ProvokesRegentPriority_Economy = 17,
    ProvokesRegentPriority_Infighting = 18,
    BirthRate = 19,
    DeathRateNatural = 20,
    DeathRateArtificial = 21,
    ManufacturingImprovement = 22,
    BuildingConstruction = 23,
    WellbeingMultiplier = 24,
    ProvokesHiveQueenMood_Defensive = 25,
    ProvokesSenateIssue_ProInfrastructure = 26,
    ProvokesSenateIssue_AntiTax = 27,
    ProvokesSenateIssue_AntiCrime = 28,
    ProvokesSenateIssue_ProEnvironment = 29,
    ProvokesSenateIssue_ProHealthcare = 30,
    SkirmisherProduction = 31,
    UnusableLandConversion = 32,
    Compatibility = 33,
    GroundCombat = 34,
    ScienceImprovement = 35,
    TechRaceSelfManagementPositive = 36,
    TechRaceSelfManagementNegative = 37,
    Length = 38
}
