/// <summary>
/// Seventeen quest kinds at 1 to 17, with None at 0 and Length at 18. The four TransferRCI_ quests
/// sit together at 7 to 10, and their suffixes match the RCIBarType member names. The five
/// Steal…FromObscuraHideout quests sit together at 13 to 17.
/// </summary>
public enum QuestType
{
    None = 0,
    FreighterDistressCall = 1,
    ExamineHydralTechToGainNewTech = 2,
    ScientistDefection = 3,
    BioTerroristPlottingEscapeAndAttack = 4,
    SpacefaringThroughDestruction = 5,
    DeliverTerraformingSpecs = 6,
    TransferRCI_Economic = 7,
    TransferRCI_Medical = 8,
    TransferRCI_Environmental = 9,
    TransferRCI_PublicOrder = 10,
    JointBombingRun = 11,
    JointGroundInvasion = 12,
    StealCureFromObscuraHideout = 13,
    StealGreatWealthFromObscuraHideout = 14,
    StealMedicalMarvelFromObscuraHideout = 15,
    StealEnvironmentalPurifierFromObscuraHideout = 16,
    StealEuphoriaSerumFromObscuraHideout = 17,
    Length = 18
}
