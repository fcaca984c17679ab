/// <summary>
/// Scenario condition types, numbered from 0 in declaration order, with None as the default value.
/// Length, last, equals 13, the number of members before it, so new conditions must go before it to
/// keep that count right.
/// </summary>
public enum ScenarioConditionType
{
    None,
    AbsolutelyOnlyShipsRemainingAreAlliedOrNeutral,
    OnlyMainShipsRemainingAreAlliedOrNeutral,
    AbsenceOfShipType,
    AbsenceOfEnemiesToFirstShipOfType,
    PlayerWithdrew,
    AbsolutelyOnlyShipsRemainingAreAlliedOrNeutral_OrPlayerWithdrew,
    OnlyMainShipsRemainingAreAlliedOrNeutral_OrPlayerWithdrew,
    FirstShipOfTypeIsCaptured,
    DeliveriesMade,
    PlayerWithdrewWithoutDestroyingAtLeastOneMainEnemyShip,
    KillAsManyMainEnemyShipsAsPossible,
    AllShipsOfTypeAreCapturedConsideredPartsOfWhole,
    Length
}
