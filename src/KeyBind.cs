using UnityEngine;

/// <summary>
/// Bindings are numbered in declaration order from None = 0. Inserting one shifts every later
/// value, so new bindings go at the end, above Length.
/// </summary>
public enum KeyBind
{
    None,

    TakeScreenshot, //very, very special layer (see code), reserved for debugger
    MarkAllLocalMessagesAsNew, //very special layer (see code), reserved for debugger as well
    Debug,
    DebugNetwork,

    ToggleObserverMode,
    StartStopPerFrameDebugger,
    NextFrameInPerFrameDebugger,

    SmoothZoomIn,
    SmoothZoomOut,
    Ingame_MoveViewportLeft,
    Ingame_MoveViewportRight,
    Ingame_MoveViewportDown,
    Ingame_MoveViewportUp,
    HoldToPanViaMouse,
    Ingame_ConfirmOrAction,
    Cancel,
    OpenMenu,
    OpenChatPopup_UKB3,
    DebugReloadLanguageFiles,
    OpenDebugMenu,
    SwapLeftAndRightMouseButtons,
    DebugDoMemoryProfilingSample,
    Debug_RegenerateGameAndMission,
    DebugReloadParticlePatterns,
    DebugClearGraphicalEffects,
    ToggleHueShiftingMode,
    ExportEventsSpreadsheet,
    Debug_IncrementKerningX,
    Debug_IncrementKerningY,
    Debug_DecrementKerningX,
    Debug_DecrementKerningY,
    CenterOnFlagship,
    ShowShipDetailedStats,

    Pause_UKB3,
    DecreaseSpeed_Combat_UKB2,
    IncreaseSpeed_Combat_UKB2,
    PlayerAttackMode_SelectedTargets_Combat_UKB1,
    SelecteTargets_SelectMoreThanOne_Combat,
    SelectedTargets_ClearAll_Combat,
    SelectedTargets_SelectAllInRange_Combat,
    PlayerAttackMode_TargetPoint_Combat_UKB1,
    PlayerAttackMode_Autofire_Combat_UKB1,
    SkipMovementOrAttack_Combat,

    #region UseSpecialAbility
    /// <summary>
    /// The nine ability bindings are consecutive, so ability n is UseSpecialAbility1 + (n - 1).
    /// Keep them in order with nothing between them.
    /// </summary>
    UseSpecialAbility1_UKB1,
    UseSpecialAbility2_UKB1,
    UseSpecialAbility3_UKB1,
    UseSpecialAbility4_UKB1,
    UseSpecialAbility5_UKB1,
    UseSpecialAbility6_UKB1,
    UseSpecialAbility7,
    UseSpecialAbility8_UKB1,
    UseSpecialAbility9_UKB1,
    #endregion

    #region Flagship Power Points
    /// <summary>
    /// Each system has its Increase entry followed directly by its Decrease entry; keep the pairs
    /// adjacent and in this order.
    /// </summary>
    IncreaseWeaponSystemPower,
    DecreaseWeaponSystemPower,
    IncreaseShieldPower,
    DecreaseShieldPower,
    IncreaseEnginePower,
    DecreaseEnginePower,
    #endregion

    ShowRanges_UKB1,
    AddMovementWayPoints,
    ZoomAtDoubleSpeed,
    CycleWeaponLeft_UKB1,
    CycleWeaponRight_UKB1,

    SolarMap_TogglePlanetOverlays,
    SolarMap_TogglePlanetSidebar,

    ToggleGUI, //must wait it until next "end-context"...so don't try using it the same frame that you draw anything
               //this is because of its relationship to ingame zooming
               //and my code has left it truly global to not cause context-wide teardown

    ToggleMinimapSize,
    ToggleMinimapMode,
    FastForward_SolarMap_UKB1, //making this work for shift and control versions too with "InputScheme_WithModifier"
    SuperFastForward_SolarMap_UKB1,     //there are alternatives...but it just gets annoying when I don't want to use shift
                                        //since this is used in 1-axis mode

    Length
}
