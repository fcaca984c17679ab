/// <summary>
/// Metagame modifiers after None, at values 1 to 6; Length equals 7.
/// </summary>
public enum MetagameModifierType
{
	None,
	BudgetEffectiveness_Penalty_10,
	ShutDownAllFunctions,
	ShipProductionSpeed_Penalty_50,
	GroundSoldierEffectiveness_Penalty_10,
	ShipAttackPower_Penalty_10,
	SquadronDeploymentSpeed_Penalty_10,
	Length
}
