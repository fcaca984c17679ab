// Nested types that the code also names unqualified.
global using CombatSideType = CombatSide.CombatSideType;
global using CombatSideResult = CombatSide.CombatSideResult;
