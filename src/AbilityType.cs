/// <summary>
/// None is 0 and Length sizes AbilityTypeData.Lookup. Saved and sent as an int.
/// </summary>
public enum AbilityType
{
    None,
    ChangeSimulationSpeed,
    StartContract,
    EndCombat,
    SetHomeFleetDestination,
    AbandonContract,
    Bribe,
    RepopulateContracts,
    TriggerPlayerShipMoveAndAttack,
    StartWithdraw,
    ClearSpecialAbilities,
    AddSpecialAbility,
    UseDirectUseSystem,
    AuthorizeWeaponToFire,
    DeployDrone,
    SwitchPlayerDirectedWeapon,
    ChangeCombatSimulationSpeed,
    Betrayal_ImproveArmadaViaResources,
    Betrayal_ImproveArmadaViaCredit,
    Betrayal_CreateArmadaViaCredit,
    Betrayal_CreateArmadaViaResources,
    Betrayal_SetArmadaMission,
    ProcessDisconnectionOfPlayer,
    RenamePlayer,
    PlayExitCrossChunkEffectFromMainMenu,
    QuitGame,
    QuitGameAndExitToOS,
    /// <summary>
    /// Keep Length last and add new abilities just above it: each member's int is its position, so
    /// inserting one earlier renumbers every saved or sent value after it.
    /// </summary>
    Length
}
