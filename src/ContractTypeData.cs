public partial class ContractTypeData {
    /// <summary>
    /// Every field in this class is readonly, so it can be assigned only in its declaration or in a
    /// constructor of this class, and each instance keeps these values for its whole lifetime.
    /// </summary>
    public readonly ContractType BaseType;
    public readonly ContractCategory Category;
    public readonly ContractDivision Division;
    public readonly bool IsDeprecated;

    /// <summary>
    /// The selection requirements are separate bools, and nothing in these declarations ties them
    /// together, so an instance may set any combination of them, including none.
    /// </summary>
    public readonly bool RequiresBuildingTypeSelection;
    public readonly bool RequiresTechSelection;
    public readonly bool RequiresResourceSelection;
    public readonly bool RequiresPlanetSelection;
    public readonly bool RequiresFirstRaceSelection;
    public readonly bool RequiresSecondRaceSelection;
    public readonly bool RequiresAcutianIndustrySelection;
    public readonly bool RequiresAndorPartySelection;
    public readonly bool RequiresDiseaseSelection;
    public readonly bool RequiresEvidenceSelection;
    public readonly bool RequiresBribeItemSelection;
    public readonly bool RequiresNumberSelection;
    public readonly bool RequiresNodeTypeSelection;
    public readonly bool IsNonCombatMission;
    public readonly bool IsNonCombatMissionIfNoDefenders;
    public readonly bool IsGoToDestinationAndThenFightMission;
    public readonly bool AllowsAbandonBeforeAttack;
    public readonly bool IsNeverOnContractsWindow;
    public readonly bool RequiresMajorDockableNode;
    public readonly bool RequiresMajorDockableOrDestroyedPlanetNode;
    public readonly bool RequiresOutpost;
    public readonly bool RequiresFederationNode;
    public readonly bool RequiresNonFederationNode;
    public readonly bool RequiresNonMajorDockableNode;
    /// <summary>
    /// Unlike the bool requirements around it, this requirement holds a MetaMapNodeType enum value
    /// rather than a true/false switch, so what it asks for depends on which member is stored.
    /// </summary>
    public readonly MetaMapNodeType RequiresMetaMapNodeType;
    /// <summary>
    /// RequiresAlly and RequiresNonAlly are independent fields, as are the defense-ship pair and
    /// the player-owned pair below, so these declarations let both fields of a pair be true or both
    /// be false.
    /// </summary>
    public readonly bool RequiresAlly;
    public readonly bool RequiresNonAlly;
    public readonly bool RequiresNonSpacefaring;
    public readonly bool RequiresPresenceOfDefenseShips;
    public readonly bool RequiresAbsenceOfDefenseShips;
    public readonly bool RequiresPlayerOwned;
    public readonly bool RequiresNotPlayerOwned;
    public readonly bool RequiresNotBetrayalMode_AndHides;
    public readonly bool RequiresNotBetrayalMode_ButShows;

    /// <summary>
    /// CreditCost and CreditMinimum are signed ints, so zero and negative amounts are representable
    /// here; the bool flags that follow sit beside them as separate switches.
    /// </summary>
    public readonly int CreditCost;
    public readonly int CreditMinimum;
    public readonly bool UsesInfluenceMultiplier;
    public readonly bool UsesBadInfluenceMultiplier;
    public readonly bool UsesRacialWellbeingMulitplier;
    public readonly bool IncreasesWithRageMomentum;
    public readonly bool DecreasesWithRageMomentum;
    public readonly bool AppliesBoarinePriorityAfterMin;
    public readonly int BaseOutsourcingDurationInMonths;
    public readonly bool IsOutsourcingDurationReducedByPlayerScience;
    public readonly bool IsOutsourcingDurationReducedByPlayerManufacturing;
    /// <summary>
    /// These two requirements are enum-typed like RequiresMetaMapNodeType, pairing an outsourcing
    /// node type and an event type with this contract type.
    /// </summary>
    public readonly MetaMapNodeType RequiresOutsourcingType;
    public readonly NodeEventType RequiresEventType;

    public readonly bool RequiresNonObscuraNonBetrayal;

    public readonly bool CostScalesUpWithLowInfluence;
    public readonly bool CreditCostOverridenByRelatedResource;
    public readonly bool InvertCreditCost;
    public readonly bool ScaleCreditCostByRelatedResourceAvailability;
    public readonly bool UsesCreditIncreasesFromPriorTechs;
    /// <summary>
    /// The costs in this group are ints, while the bool flags alongside them are stored separately
    /// and are not combined with the amounts in this class.
    /// </summary>
    public readonly int AddedCreditCostFromMeddling;
    public readonly int CostInVotingProxies;
    public readonly bool IgnoresAcutianIndustryAndBoarinePriorityRestrictions;
    public readonly InfluenceFactorType GrantsStandardClientInfluence;
    public readonly int CostInLeverage;
    public readonly int LeverageCostMinimum;
    public readonly InfluenceFactorType GrantsStandardAngeredInfluence;
    public readonly bool RequiresFlagship;
    public readonly ShipType ConsumesShipType;
    public readonly bool IsRaid;
    public readonly bool ChecksForDisgruntledAtLackOfAttention;
    public readonly bool ChecksForIntimidation;
    public readonly bool EnemyUsesMeteorsInsteadOfSquadrons;
    public readonly bool RequiresLocalOverwhelmingAttack;
    public readonly bool RequiresOverwhelmingAttackAnywhere;
    public readonly bool RequiresLocalInformant;
    public readonly bool BlockedByThoraxianHivemindsAndAndorUtopias;
    public readonly bool IsClearedWithAllStandardCombatContracts;
    public readonly int GainCreditHostileStyle;
    public readonly int GainCreditFriendlyStyle;
    public readonly bool RequiresLocalSpyProbes;
    public readonly bool RequiresLocalSmugglers;
    /// <summary>
    /// NumberSelectionMinimum and NumberSelectionMaximum are plain ints, and no ordering between
    /// them is enforced by these declarations.
    /// </summary>
    public readonly int NumberSelectionMinimum;
    public readonly int NumberSelectionMaximum;
    public readonly bool IsDispatch;
    public readonly bool IsEternalDispatch;
    /// <summary>
    /// Both month counts are ints, so a value of zero is representable for either.
    /// </summary>
    public readonly int NumberOfMonthsToSuperFastForwardAfterContractComplete;
    public readonly int NumberOfExtraMonthsToSuperFastForwardAfterIfWithdrawFromContract;
    /// <summary>
    /// The dispatch rates are floats, unlike the int credit fields above, so fractional per-day
    /// amounts can be stored; the influence rate is paired with the InfluenceFactorType on the next
    /// line.
    /// </summary>
    public readonly float Dispatch_InfluenceToGainPerDay;
    public readonly InfluenceFactorType Dispatch_InfluenceTypeToGain;
    /// <summary>
    /// The per-day credit range is held as two separate floats, and these declarations do not keep
    /// the minimum at or below the maximum.
    /// </summary>
    public readonly float Dispatch_CreditMinToGainPerDay;
    public readonly float Dispatch_CreditMaxToGainPerDay;
    public readonly bool ParentNodeLaunchesEmergencyReserveSquadronsIfNoDefenseArmada;
    public readonly bool ParentNodeIgnoresArmadas;
    public readonly bool IgnoresCategoryRequiredInfluence;
    /// <summary>
    /// RequiredGameMechanicType stores a single GameMechanicType value, so each contract type names
    /// at most one required mechanic.
    /// </summary>
    public readonly GameMechanicType RequiredGameMechanicType;

    public readonly bool IsFederationJoinExistingDeal;
    public readonly bool IsFederationCreateNewDeal;

    public readonly bool TreatPlayerSideAsFirstAISideForAllegianceRulesIfParentNodeIsPlayerOwned;
    public readonly RCIBarType RelatedRCIType;

    public readonly bool ShouldShowFirstRelatedRaceOptionsIfInvalidButNotBlocking;

    /// <summary>
    /// The federation point amounts are signed ints, which lets a single field hold either a gain
    /// or a loss.
    /// </summary>
    public readonly int FederationPointsToGainWithClientRace;
    public readonly int FederationPointsToGainOrLoseWithAllNonFederationSpacefaringRaces;
    public readonly int FederationPointsToLoseWithNodeOwnerRace;

    /// <summary>
    /// Like the other enum-typed requirements, RequiresOtherRaceStillAlive holds one RaceType
    /// member.
    /// </summary>
    public readonly RaceType RequiresOtherRaceStillAlive;

    public readonly PlanetRawResourceType SpendsResourceType;

    /// <summary>
    /// This flag is stored apart from the dispatch credit range fields, which hold no reference to
    /// it.
    /// </summary>
    public readonly bool DispatchCreditMagnitudeIncreasesWithDefenderBasePower;
}
