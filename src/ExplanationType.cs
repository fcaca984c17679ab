/*
 * Identifies each one-time explanation the game can show. A base block of fourteen entries is
 * repeated in the same order for the Invasion and Betrayal modes, three later entries follow, and
 * Length closes the list.
 */
using UnityEngine;

public enum ExplanationType
{
    None,

    //Internal, from 1.01 and earlier
    FirstClearingANotificationSidebarNode,
    /// <summary>
    /// Base entries run from 1 to 14, so WelcomeToCombat is 2.
    /// </summary>
    WelcomeToCombat,
    CombatFirstTimeAttackMode,
    FirstTimeToSolarMap,
    FirstTimeToDeliverTechnicalDocuments,
    FirstTimeToDisabledAbilitiesMission,
    FirstTimeInACaptureStyleMission,
    FirstTimeInBigGeneralBattleAgainstManyFoes,
    FirstTimeInAttackLocalSpyProbes,
    FirstTimeInAttackLocalSmugglers,
    FirstTimeWithMultipleSidesWithFlagships,
    FirstTimeOpeningYourLogbook,
    CombatFirstCombatObjectives,
    FirstTimeEnemyShieldsDown,

    //Invasion, beginning 1.07
    FirstClearingANotificationSidebarNode_Invasion,
    /// <summary>
    /// The Invasion block repeats the base order 14 higher: WelcomeToCombat_Invasion is 16.
    /// </summary>
    WelcomeToCombat_Invasion,
    CombatFirstTimeAttackMode_Invasion,
    FirstTimeToSolarMap_Invasion,
    FirstTimeToDeliverTechnicalDocuments_Invasion,
    FirstTimeToDisabledAbilitiesMission_Invasion,
    FirstTimeInACaptureStyleMission_Invasion,
    FirstTimeInBigGeneralBattleAgainstManyFoes_Invasion,
    FirstTimeInAttackLocalSpyProbes_Invasion,
    FirstTimeInAttackLocalSmugglers_Invasion,
    FirstTimeWithMultipleSidesWithFlagships_Invasion,
    FirstTimeOpeningYourLogbook_Invasion,
    CombatFirstCombatObjectives_Invasion,
    FirstTimeEnemyShieldsDown_Invasion,

    //Betrayal, beginning 1.07
    FirstClearingANotificationSidebarNode_Betrayal,
    /// <summary>
    /// The Betrayal block sits 28 above the base, so WelcomeToCombat_Betrayal is 30; inserting an
    /// entry in an earlier block would shift every number after it.
    /// </summary>
    WelcomeToCombat_Betrayal,
    CombatFirstTimeAttackMode_Betrayal,
    FirstTimeToSolarMap_Betrayal,
    FirstTimeToDeliverTechnicalDocuments_Betrayal,
    FirstTimeToDisabledAbilitiesMission_Betrayal,
    FirstTimeInACaptureStyleMission_Betrayal,
    FirstTimeInBigGeneralBattleAgainstManyFoes_Betrayal,
    FirstTimeInAttackLocalSpyProbes_Betrayal,
    FirstTimeInAttackLocalSmugglers_Betrayal,
    FirstTimeWithMultipleSidesWithFlagships_Betrayal,
    FirstTimeOpeningYourLogbook_Betrayal,
    CombatFirstCombatObjectives_Betrayal,
    FirstTimeEnemyShieldsDown_Betrayal,

    //Added later, beginning 1.12
    FirstTimeInArmadaManagementWindow,
    /// <summary>
    /// The later entries run from 43 to 45, so this one is 44.
    /// </summary>
    FirstTimeInTechWindowInBetrayalMode,
    FirstHydralPlanetCaptureInBetrayalMode,

    /// <summary>
    /// Length equals 46, the count of all members before it.
    /// </summary>
    Length
}
