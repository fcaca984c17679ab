/*
 * Assembles a new CombatEncounter on World.Instance.CurrentCombat in a fixed order: the player
 * side and flagship, the first AI side, sides for other involved nodes, opportunistic races and
 * scenario extras, then layered allegiance passes, scenario set pieces, random constellations and
 * armadas. Once fleets exist, it moves roaming flagships, separates overlapping ships, places the
 * player ship, prunes turrets, pushes hostile ships out of weapon range and scatters debris.
 * Before most stages, World.Instance.CombatRandom is reseeded with one combat seed, so each
 * stage's draws start from a known state however many numbers earlier stages used. Later
 * allegiance steps overwrite earlier ones for the same pair of sides, so the order of blocks
 * decides the final stances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

    public partial class CombatEncounter
    {
        //Builds a new combat: the sides and their allegiances, the scenario's ships, constellations, armadas, player placement and debris.
        public static void Create( string BackgroundImageName, Contract RelatedContract,
                                   ScenarioType Scenario, CombatSideType FirstAISideType,
                                   List<MetaMapNode> OtherInvolvedNodes,
                                   CombatLocationType Location, int SpaceJunk )
        {
            ParseInBalanceStatChanges();

            // A non-empty balance-testing list puts the build in test mode. The scenario set
            // pieces, random constellations and node armadas are skipped, and the first AI side
            // gets one ship per listed type instead. A null list and an empty list both mean
            // normal play, and the null check keeps the later loop from ever touching a null list.
            List<ShipType> balanceTestingShipTypes = GetBalanceTestingShipTypeList();
            bool isPracticeOrBalanceTesting = balanceTestingShipTypes != null && balanceTestingShipTypes.Count > 0;

            World world = World.Instance;
            // The encounter becomes the world's current combat before any side or ship is added,
            // so it is already World.Instance.CurrentCombat during every later step of this
            // method.
            CombatEncounter result = new CombatEncounter();
            world.CurrentCombat = result;

            // Background, contract and scenario are stored first because many later steps read
            // them back through result rather than through the parameters.
            result.BackgroundImageName = BackgroundImageName;
            result.RelatedContract = RelatedContract;
            result.Scenario = Scenario;
            // Default seed for the whole build. It is replaced by the first AI armada's RandomSeed
            // below when that armada exists, and each later ReinitializeWithSeed call reuses
            // whatever value ends up here.
            int seed = World.Instance.NextCombatSeed;

            result.Location = Location;
            // Space junk severity is recorded only for locations with a positive gravity well
            // intensity. Otherwise the SpaceJunk argument is ignored and the field keeps its
            // default.
            if (result.Location.GetData().GravWellIntensity > 0) result.SpaceJunkSeverity = SpaceJunk;
            // A location's special background, when it is neither null nor empty, replaces the
            // background name the caller passed in.
            if (result.Location.GetData().SpecialBackground != null && result.Location.GetData().SpecialBackground != "") result.BackgroundImageName = result.Location.GetData().SpecialBackground;

            // The spawn radius is used twice: as both distance bounds when dropping the player
            // flagship around the combat center, and as the X offset of the first AI start point.
            int combatShipSpawnRadius = result.GetEffectiveCombatShipSpawnRadius();
            // Stays at the zero point unless a scenario pins the player. The positive-coordinate
            // check before player seeding decides whether it is used.
            Vector2 playerMustGoTo = ZenmevelPoint.ZeroZeroPoint.ToVector2();

            {
                // The player side is created with RaceType.None, so that race's hull and shield
                // multipliers are recalculated before the player flagship is built.
                RaceType.None.GetData().State.RecalculateHullAndShieldMultipliers( false );
                // The player side is added before any AI side. Later loops find it through
                // GetPlayerSide or by its Player side type.
                result.Sides.Add( CombatSide.Create( CombatSideType.Player, RaceType.None ) );
                // Creates the player flagship from the home fleet's ship type in a fresh player
                // flock. The lines that follow treat result.PlayerShip as that ship when they
                // carry over lost hull strength and abilities.
                Ship.CreateNewOnServerOnly( result.GetPlayerSide().GetNewFlock(), World.Instance.HomeFleet.ShipType, PilotType.None, null, true );
                result.PlayerShip.HullStrengthLost = World.Instance.HomeFleet.LostHullHealth;
                // Each home fleet special ability becomes a ship system. The system just added is
                // the last one in the list, so indexing Count - 1 restores the ammunition already
                // spent on that ability.
                for (int i = 0; i < World.Instance.HomeFleet.SpecialAbilities.Count; i++)
                {
                    result.PlayerShip.Systems.Add( ShipSystem.Create( result.PlayerShip, World.Instance.HomeFleet.SpecialAbilities[i].SystemType ) );
                    result.PlayerShip.Systems[result.PlayerShip.Systems.Count - 1].SpentAmmunition = World.Instance.HomeFleet.SpecialAbilities[i].LostAmmo;
                }
                result.PlayerShip.Side = result.GetPlayerSide();
                // The spawn radius is passed as both the minimum and maximum distance around the
                // combat center. This draw uses CombatRandom before it is reseeded from any
                // armada.
                result.PlayerShip.SetWorldLocation( Configuration.CombatCenter.GetRandomPointWithinDistance( World.Instance.CombatRandom, combatShipSpawnRadius, combatShipSpawnRadius ).ToVector2() );

                // Without a first AI armada, the opponent is the contract's client race and
                // NextCombatSeed stays in use. With one, its RandomSeed becomes the seed for
                // everything below, and the owner of its parent node becomes the first AI race.
                Armada firstAIArmada = RelatedContract.GetFirstAISideArmada();
                var firstAIRace = RelatedContract.ClientRace;
                if ( firstAIArmada != null )
                {
                    seed = firstAIArmada.RandomSeed;
                    World.Instance.CombatRandom.ReinitializeWithSeed( seed );
                    firstAIRace = firstAIArmada.ParentNode.Owner.Type;
                }

                CombatSideType defaultSideType;
                // Only an Unknown or MainGovernment request is refined, and only when the armada
                // has a parent node. The request takes the side type of that node's type unless it
                // is Unknown too. Example: a MainGovernment request against a node whose type
                // gives Pirates becomes a Pirates side. Any other requested type is left as
                // passed.
                if ( firstAIArmada != null && firstAIArmada.ParentNode != null )
                {
                    switch ( FirstAISideType )
                    {
                        case CombatSideType.Unknown:
                        case CombatSideType.MainGovernment:
                            defaultSideType = firstAIArmada.ParentNode.TypeData.CombatSideType;
                            if ( defaultSideType != CombatSideType.Unknown ) FirstAISideType = defaultSideType;
                            break;
                    }
                }

                // The freighter distress quest forces MainGovernment, even after the node-based
                // refinement above.
                if ( Scenario == ScenarioType.Quest_FreighterDistressCall )
                    FirstAISideType = CombatSideType.MainGovernment;

                //This part is really simple these days! Just one or the other, low effort.
                //The actual hostility and allegiance on the sides gets handled below where there's a lot more info handled
                result.Sides.Add( CombatSide.Create( FirstAISideType, firstAIRace ) );
                // Races under betrayal control are made friendly with the player in both
                // directions. Every other first AI side starts hostile both ways. Each side holds
                // its own stance toward the other, which is why every stance change in this method
                // is made twice.
                CombatSide firstAISide = result.Sides[result.Sides.Count - 1];
                if ( firstAISide.Race.GetData().State.IsBetrayalControlledRace )
                {
                    firstAISide.MakeFriendlyTo( result.GetPlayerSide(), SideAllegianceChangeReason.BetrayalControlledRaceMustAlwaysBeFriendlyWithPlayer );
                    result.GetPlayerSide().MakeFriendlyTo( firstAISide, SideAllegianceChangeReason.BetrayalControlledRaceMustAlwaysBeFriendlyWithPlayer );
                }
                else
                {
                    firstAISide.MakeHostileTo( result.GetPlayerSide(), SideAllegianceChangeReason.DefaultStanceOfFirstAISideToPlayerSide );
                    result.GetPlayerSide().MakeHostileTo( firstAISide, SideAllegianceChangeReason.DefaultStanceOfFirstAISideToPlayerSide );
                }


                // The first AI forces centre on the combat center shifted along X by the spawn
                // radius. Set pieces, test ships, node armadas and pirate armadas are all placed
                // relative to this point.
                ZenmevelPoint firstAIStartCenter = Configuration.CombatCenter;
                firstAIStartCenter.X += combatShipSpawnRadius;

                //other nodes possibly involved

                if (!Scenario.GetData().PreventsSidesAfterTheFirst )
                {
                    // This block is skipped for scenarios that allow only the first AI side.
                    // Otherwise each involved node's owner race gets a side, and the delegate
                    // below works out that side's stance toward every other side.
                    int otherNodesCount = 0;
                    if (OtherInvolvedNodes != null)
                        otherNodesCount = OtherInvolvedNodes.Count;
                    for ( int i = 0; i < otherNodesCount; i++ )
                    {
                        MetaMapNode node = OtherInvolvedNodes[i];
                        RaceType otherRace = node.Owner.Type;
                        int teamValue = 0;
                        CombatSideType combatSideType = node.TypeData.CombatSideType;
                        // Nodes whose type gives an Unknown side type are treated as
                        // MainGovernment if a new side has to be created for them.
                        if ( combatSideType == CombatSideType.Unknown ) combatSideType = CombatSideType.MainGovernment;
                        // Several nodes owned by one race share one side. If the owner is the
                        // first AI race, armadaSide is the first AI side itself. The loop below
                        // then recomputes that side's stance toward the player from influence,
                        // overwriting the default stance set above.
                        CombatSide armadaSide = result.GetSideForRace( otherRace );

                        if ( armadaSide == null )
                        {
                            result.Sides.Add( CombatSide.Create( combatSideType, otherRace ) );
                            armadaSide = result.Sides[result.Sides.Count - 1];
                        }

                        // Stance checks run in priority order. Same race is always friendly. A
                        // forced result for the two side types wins next, unless it is Whatever.
                        // Then the player side gets an influence-based stance, and other AI sides
                        // go by war and attitude.
                        result.DoForSides(delegate(CombatSide side)
                        {
                            // A side is never compared with itself. Every other side is visited,
                            // including the player side, the first AI side and sides added for
                            // earlier nodes.
                            if (side == armadaSide) return;

                            // The forced result depends only on the two side types and is read
                            // before any race data. It is used only when the two races differ.
                            CombatSideResult results = CombatSide.GetForcedCombatSideResultBetween( armadaSide.SideType, side.SideType );

                            if ( side.Race == armadaSide.Race )
                            {
                                armadaSide.MakeFriendlyTo( side, SideAllegianceChangeReason.SameRace );
                                side.MakeFriendlyTo( armadaSide, SideAllegianceChangeReason.SameRace );
                            }
                            else if ( results != CombatSideResult.Whatever )
                            {
                                switch ( results )
                                {
                                    case CombatSideResult.Friendly:
                                        armadaSide.MakeFriendlyTo( side, SideAllegianceChangeReason.GetForcedCombatSideResultBetween );
                                        side.MakeFriendlyTo( armadaSide, SideAllegianceChangeReason.GetForcedCombatSideResultBetween );
                                        break;
                                    case CombatSideResult.Hostile:
                                        armadaSide.MakeHostileTo( side, SideAllegianceChangeReason.GetForcedCombatSideResultBetween );
                                        side.MakeHostileTo( armadaSide, SideAllegianceChangeReason.GetForcedCombatSideResultBetween );
                                        break;
                                    case CombatSideResult.Neutral:
                                        armadaSide.MakeNeutralTo( side, SideAllegianceChangeReason.GetForcedCombatSideResultBetween );
                                        side.MakeNeutralTo( armadaSide, SideAllegianceChangeReason.GetForcedCombatSideResultBetween );
                                        break;
                                }
                            }
                            else if ( side.SideType == CombatSideType.Player )
                            {
                                if ( teamValue == 1 ) //internal faction
                                {
                                    armadaSide.MakeFriendlyTo( side, SideAllegianceChangeReason.SameTeam );
                                    side.MakeFriendlyTo( armadaSide, SideAllegianceChangeReason.SameTeam );
                                }
                                else
                                {
                                    // Influence thresholds toward the player: below -25 is
                                    // hostile; from -25 up to but not including 25 is neutral. At
                                    // 25 or more, the armada side turns friendly while the player
                                    // side only becomes neutral toward it. Example: influence 10
                                    // gives neutral both ways; influence 30 gives friendly one way
                                    // and neutral the other.
                                    if ( armadaSide.Race.GetData().State.Influence < -25 )
                                    {
                                        armadaSide.MakeHostileTo( side, SideAllegianceChangeReason.InfluenceBelowNegative25 ); side.MakeHostileTo( armadaSide, SideAllegianceChangeReason.InfluenceBelowNegative25 );
                                    }
                                    else if ( armadaSide.Race.GetData().State.Influence < 25 )
                                    {
                                        armadaSide.MakeNeutralTo( side, SideAllegianceChangeReason.InfluenceBelow25 ); side.MakeNeutralTo( armadaSide, SideAllegianceChangeReason.InfluenceBelow25 );
                                    }
                                    else
                                    {
                                        armadaSide.MakeFriendlyTo( side, SideAllegianceChangeReason.InfluenceGreaterThanOrEqualTo25 );
                                        side.MakeNeutralTo( armadaSide, SideAllegianceChangeReason.InfluenceGreaterThanOrEqualTo25 );
                                    }
                                }
                            }
                            else
                            {
                                int sideIndex = side.GetSideIndex();
                                int sideTeamValue = 0;
                                if ( teamValue != 0 && teamValue == sideTeamValue )
                                {
                                    armadaSide.MakeFriendlyTo( side, SideAllegianceChangeReason.SameTeam );
                                    side.MakeFriendlyTo( armadaSide, SideAllegianceChangeReason.SameTeam );
                                }
                                else
                                {
                                    // Either race attacking the other means hostile. Otherwise, an
                                    // attitude below -25 from either side without a shared
                                    // alliance gives neutral. An attitude below 25 from either
                                    // side also gives neutral. Only both attitudes at 25 or more
                                    // give friendly. Example: attitudes 40 and 20 give neutral;
                                    // attitudes -30 and 50 within one alliance also give neutral,
                                    // through the below-25 test.
                                    if ( armadaSide.Race.GetData().State.GetIsAttacking( side.Race.GetData().State ) || side.Race.GetData().State.GetIsAttacking( armadaSide.Race.GetData().State ) )
                                    {
                                        armadaSide.MakeHostileTo( side, SideAllegianceChangeReason.AtWar );
                                        side.MakeHostileTo( armadaSide, SideAllegianceChangeReason.AtWar );
                                    }
                                    else if ( ( armadaSide.Race.GetData().State.GetAttitude( side.Race ) < -25.0f
                                                || side.Race.GetData().State.GetAttitude( armadaSide.Race ) < -25.0f ) &&
                                                ( armadaSide.Race.GetData().State.CurrentAlliance == AllianceType.None
                                                || !( armadaSide.Race.GetData().State.CurrentAlliance == side.Race.GetData().State.CurrentAlliance ) ) )
                                    {
                                        armadaSide.MakeNeutralTo( side, SideAllegianceChangeReason.OneSideAttitudeBelowNegative25AndNotInSameAlliance );
                                        side.MakeNeutralTo( armadaSide, SideAllegianceChangeReason.OneSideAttitudeBelowNegative25AndNotInSameAlliance );
                                    }
                                    else if ( armadaSide.Race.GetData().State.GetAttitude( side.Race ) < 25.0f
                                              || side.Race.GetData().State.GetAttitude( armadaSide.Race ) < 25.0f )
                                    {
                                        armadaSide.MakeNeutralTo( side, SideAllegianceChangeReason.OneSideAttitudeBelow25 );
                                        side.MakeNeutralTo( armadaSide, SideAllegianceChangeReason.OneSideAttitudeBelow25 );
                                    }
                                    else
                                    {
                                        armadaSide.MakeFriendlyTo( side, SideAllegianceChangeReason.OneSideAttitudeGreaterThanOrEqualTo25 );
                                        side.MakeFriendlyTo( armadaSide, SideAllegianceChangeReason.OneSideAttitudeGreaterThanOrEqualTo25 );
                                    }
                                }
                            }
                        } );
                    }

                    // A second pass over the same nodes, once every side exists. A node that is
                    // scheduled to auto-resolve against the contract's parent node, or whose first
                    // defense armada is among those attacking it, becomes hostile to the first AI
                    // side. When the parent node is player-owned and the contract type asks for
                    // it, the player side takes that role instead.
                    if ( !Scenario.GetData().PreventsSidesAfterTheFirst )
                    {
                        for ( int i = 0; i < otherNodesCount; i++ )
                        {
                            MetaMapNode node = OtherInvolvedNodes[i];
                            RaceType otherRace = node.Owner.Type;
                            CombatSide armadaSide = result.GetSideForRace( otherRace );

                            if ( node.ScheduledAutoResolveCombatWithNodeID == RelatedContract.ParentNode.PrimaryKeyID
                                || ( node.DefenseArmadas.Count > 0 && RelatedContract.ParentNode.CurrentlyUnderAttackBy_Armadas.Contains( node.DefenseArmadas[0] ) ) )
                            {
                                //also enemies of the player
                                CombatSide givenSide;
                                if ( result.RelatedContract.ParentNode.GetIsPlayerOwned( true ) && result.RelatedContract.TypeData.TreatPlayerSideAsFirstAISideForAllegianceRulesIfParentNodeIsPlayerOwned )
                                    givenSide = result.GetPlayerSide();
                                else
                                    givenSide = firstAISide;
                                armadaSide.MakeHostileTo( givenSide, SideAllegianceChangeReason.ScheduledAutoResolveCombat );
                                givenSide.MakeHostileTo( armadaSide, SideAllegianceChangeReason.ScheduledAutoResolveCombat );
                            }
                        }
                    }
                }

                // Allied opportunists. A race qualifies only if it is not the first AI race and
                // its attitude toward that race is at least 0. Under 35 it must also share the
                // first AI race's alliance. If both races are in alliances, they must be the same
                // one. It also needs an unsuppressed ship producer. Example: attitude 20 in the
                // same alliance passes; attitude 50 with no alliance passes; attitude 50 in a
                // rival alliance fails.
                if ( result.Scenario.GetData().OpportunisticAlliedSides > 0 )
                {
                    ZenmevelRandomDrawBag<RaceType> raceBag = new ZenmevelRandomDrawBag<RaceType>();
                    World.Instance.DoForRacesMeeting( null, delegate( RaceState race )
                    {
                        if ( race.TypeData.Type == firstAIRace )
                            return;
                        if ( race.GetAttitude( firstAIRace ) < 0 )
                            return;
                        if ( race.GetAttitude( firstAIRace ) < 35 && ( race.CurrentAlliance == AllianceType.None
                                                                       || !( race.CurrentAlliance == firstAIRace.GetData().State.CurrentAlliance ) ) )
                            return;
                        if ( race.CurrentAlliance != AllianceType.None && firstAIRace.GetData().State.CurrentAlliance != AllianceType.None && !( race.CurrentAlliance == firstAIRace.GetData().State.CurrentAlliance ) )
                            return;
                        if ( !race.GetHasUnsuppressedShipProducer() )
                            return;
                        raceBag.AddItem( race.TypeData.Type, 1 );
                    } );
                    // Up to OpportunisticAlliedSides races are drawn without replacement, and the
                    // loop ends early when the bag empties. A race that already has a side uses up
                    // a draw without adding one. New sides are marked opportunistic, which later
                    // gives them a half-strength armada. Here they are linked only to the first AI
                    // side.
                    for ( int i = 0; i < result.Scenario.GetData().OpportunisticAlliedSides; i++ )
                    {
                        if ( !raceBag.GetHasItems() ) break;
                        RaceType type = raceBag.PickRandomItemAndDoNotReplace( World.Instance.CombatRandom );
                        if ( result.GetSideForRace( type ) == null ) //don't let us add duplicates
                        {
                            result.Sides.Add( CombatSide.Create( CombatSideType.MainGovernment, type ) );
                            CombatSide otherSide = result.Sides[result.Sides.Count - 1];
                            otherSide.IsOpportunisticSide = true;
                            firstAISide.MakeFriendlyTo( otherSide, SideAllegianceChangeReason.OpportunisticAlliedSide );
                            otherSide.MakeFriendlyTo( firstAISide, SideAllegianceChangeReason.OpportunisticAlliedSide );
                        }
                    }
                }

                if ( result.Scenario.GetData().OpportunisticEnemySides > 0 )
                {
                    ZenmevelRandomDrawBag<RaceType> raceBag = new ZenmevelRandomDrawBag<RaceType>();
                    World.Instance.DoForRacesMeeting( null, delegate( RaceState race )
                    {
                        if ( race.TypeData.Type == firstAIRace )
                            return;
                        // Enemy opportunists. Races that share the first AI race's alliance are
                        // excluded, and so are races where both are without one. A race with
                        // attitude above -35 must also be in an alliance while the first AI race
                        // is in another, so rival alliances qualify at any attitude. Example:
                        // attitude -50, race unallied, first AI race allied qualifies; attitude 0
                        // in that same setup does not.
                        if ( race.CurrentAlliance == AllianceType.None
                             && firstAIRace.GetData().State.CurrentAlliance == AllianceType.None
                             || race.CurrentAlliance == firstAIRace.GetData().State.CurrentAlliance ) return;
                        if ( race.GetAttitude( firstAIRace ) > -35 )
                        {
                            if ( race.CurrentAlliance == AllianceType.None || firstAIRace.GetData().State.CurrentAlliance == AllianceType.None )
                                return;
                        }
                        if ( !race.GetHasUnsuppressedShipProducer() )
                            return;
                        raceBag.AddItem( race.TypeData.Type, 1 );
                    } );
                    // Draws mirror the allied case: no replacement, an early exit on an empty bag,
                    // and races already present are skipped. Each new opportunistic side is made
                    // hostile to the first AI side in both directions.
                    for ( int i = 0; i < result.Scenario.GetData().OpportunisticEnemySides; i++ )
                    {
                        if ( !raceBag.GetHasItems() ) break;
                        RaceType type = raceBag.PickRandomItemAndDoNotReplace( World.Instance.CombatRandom );
                        if ( result.GetSideForRace( type ) != null ) continue; //don't let us add duplicates
                        result.Sides.Add( CombatSide.Create( CombatSideType.MainGovernment, type ) );
                        CombatSide otherSide = result.Sides[result.Sides.Count - 1];
                        otherSide.IsOpportunisticSide = true;
                        firstAISide.MakeHostileTo( otherSide, SideAllegianceChangeReason.OpportunisticEnemySide );
                        otherSide.MakeHostileTo( firstAISide, SideAllegianceChangeReason.OpportunisticEnemySide );
                    }
                }

                switch (Scenario)
                {
                    case ScenarioType.AttackPlanetaryDefensiveArmadas:
                        // The contract's related first race is added as a side allied with the
                        // player and hostile to the first AI side. If that race is None or already
                        // has a side, nothing happens here and no stance is changed.
                        if ( result.RelatedContract.RelatedFirstRace != RaceType.None
                             && result.GetSideForRace( result.RelatedContract.RelatedFirstRace ) == null ) //don't let us add duplicates
                        {
                            result.Sides.Add( CombatSide.Create( CombatSideType.MainGovernment, result.RelatedContract.RelatedFirstRace ) );
                            CombatSide otherSide = result.Sides[result.Sides.Count - 1];
                            result.GetPlayerSide().MakeFriendlyTo( otherSide, SideAllegianceChangeReason.ScenarioAttackPlanetaryDefensiveArmadas );
                            otherSide.MakeFriendlyTo( result.GetPlayerSide(), SideAllegianceChangeReason.ScenarioAttackPlanetaryDefensiveArmadas );

                            firstAISide.MakeHostileTo( otherSide, SideAllegianceChangeReason.ScenarioAttackPlanetaryDefensiveArmadas );
                            otherSide.MakeHostileTo( firstAISide, SideAllegianceChangeReason.ScenarioAttackPlanetaryDefensiveArmadas );
                        } 
                        break;
                }

                // Contract allegiance rules replace the scenario's rules entirely whenever the
                // contract list has any entry. Each rule visits every ordered pair of distinct
                // sides matching Source and Target and sets both directions. Later rules, and the
                // reverse order of a pair that matches both ways, overwrite earlier stances.
                List<AllegianceRule> rules = result.RelatedContract.TypeData.AllegianceRules_OverridesScenarioRules;
                if ( rules.Count <= 0 ) rules = result.Scenario.GetData().AllegianceRules;
                for ( int i = 0; i < rules.Count; i++ )
                {
                    AllegianceRule rule = rules[i];
                    result.DoForSides( delegate(CombatSide side)
                    {
                        // Sides not matching the rule's Source are skipped; each remaining side is
                        // then paired with every other side that matches Target. A side matching
                        // both can take part in either role.
                        if ( !result.Helper_GetIsSidePartOf( side, rule.Source ) ) return;
                        result.DoForSides( delegate(CombatSide otherSide)
                        {
                            if ( side == otherSide ) return;
                            if ( !result.Helper_GetIsSidePartOf( otherSide, rule.Target ) ) return;

                            // Conditional results are first turned into a plain ALLIED, NEUTRAL or
                            // HOSTILE by comparing both sides' relations values with a threshold;
                            // failing on either side is enough. Example: relations of 30 and 10
                            // under the at-least-25 allied rule give NEUTRAL. Relations of 0 and 5
                            // under the at-least-zero neutral rule give NEUTRAL, while -1 on
                            // either side gives HOSTILE.
                            AllegianceRuleResult tempResult = rule.Result;
                            switch ( tempResult )
                            {
                                case AllegianceRuleResult.ALLIED_IF_RELATIONS_AT_LEAST_25_NEUTRAL_OTHERWISE:
                                {
                                    int setting = 0;
                                    switch ( tempResult )
                                    {
                                        case AllegianceRuleResult.ALLIED_IF_RELATIONS_AT_LEAST_25_NEUTRAL_OTHERWISE:
                                            setting = 25;
                                            break;
                                    }
                                    if ( side.GetRelationsValueWith( otherSide ) < setting || otherSide.GetRelationsValueWith( side ) < setting )
                                        tempResult = AllegianceRuleResult.NEUTRAL;
                                    else
                                        tempResult = AllegianceRuleResult.ALLIED;
                                    break;
                                }
                                case AllegianceRuleResult.NEUTRAL_IF_RELATIONS_AT_LEAST_ZERO_HOSTILE_OTHERWISE:
                                case AllegianceRuleResult.NEUTRAL_IF_RELATIONS_AT_LEAST_25_HOSTILE_OTHERWISE:
                                {
                                    int setting = 0;
                                    switch ( tempResult )
                                    {
                                        case AllegianceRuleResult.NEUTRAL_IF_RELATIONS_AT_LEAST_ZERO_HOSTILE_OTHERWISE:
                                            setting = 0;
                                            break;
                                        case AllegianceRuleResult.NEUTRAL_IF_RELATIONS_AT_LEAST_25_HOSTILE_OTHERWISE:
                                            setting = 25;
                                            break;
                                    }
                                    if ( side.GetRelationsValueWith( otherSide ) < setting || otherSide.GetRelationsValueWith( side ) < setting )
                                        tempResult = AllegianceRuleResult.HOSTILE;
                                    else
                                        tempResult = AllegianceRuleResult.NEUTRAL;
                                    break;
                                }
                            }
                            // A result outside these three cases leaves the pair's stance as it
                            // was.
                            switch ( tempResult )
                            {
                                case AllegianceRuleResult.ALLIED:
                                    side.MakeFriendlyTo( otherSide, SideAllegianceChangeReason.ScenarioAllegianceRules ); otherSide.MakeFriendlyTo( side, SideAllegianceChangeReason.ScenarioAllegianceRules );
                                    break;
                                case AllegianceRuleResult.NEUTRAL:
                                    side.MakeNeutralTo( otherSide, SideAllegianceChangeReason.ScenarioAllegianceRules ); otherSide.MakeNeutralTo( side, SideAllegianceChangeReason.ScenarioAllegianceRules );
                                    break;
                                case AllegianceRuleResult.HOSTILE:
                                    side.MakeHostileTo( otherSide, SideAllegianceChangeReason.ScenarioAllegianceRules ); otherSide.MakeHostileTo( side, SideAllegianceChangeReason.ScenarioAllegianceRules );
                                    break;
                            }
                        } );
                    } );
                }



                //and now the flag-based rules
                for ( int i = 0; i < result.Scenario.GetData().SideFlagRules.Count; i++ )
                {
                    // Each flag rule writes its result into the named scenario flag of every side
                    // matching its target. A later rule for the same flag overwrites an earlier
                    // one.
                    SideFlagRule rule = result.Scenario.GetData().SideFlagRules[i];
                    result.DoForSides( delegate(CombatSide side)
                    {
                        if ( !result.Helper_GetIsSidePartOf( side, rule.Target ) ) return;
                        side.ScenarioFlags[rule.Flag] = rule.Result;
                    } );
                }

                {
                    // If any side belongs to an Obscura-invaded race, the stance between every
                    // pair of sides is rebuilt. This overrides all earlier allegiance work in this
                    // method, including betrayal, node-based and rule-based stances. Scenario code
                    // further down can still change stances afterwards.
                    bool foundObscura = false;
                    result.DoForSides(delegate(CombatSide side)
                    {
                        if (side.Race.GetData().State.IsObscuraInvadedRace )
                            foundObscura = true;
                    });

                    if ( foundObscura )
                    {
                        result.DoForSides( delegate(CombatSide side)
                        {
                            result.DoForSides( delegate(CombatSide otherSide)
                            {
                                if (side == otherSide ) return;

                                // The comparison is on the flag itself, so two sides that are both
                                // not invaded also become friendly to each other, just as two
                                // invaded sides do.
                                if ( side.Race.GetData().State.IsObscuraInvadedRace == otherSide.Race.GetData().State.IsObscuraInvadedRace )
                                {
                                    side.MakeFriendlyTo( otherSide, SideAllegianceChangeReason.Obscura );
                                    otherSide.MakeFriendlyTo( side, SideAllegianceChangeReason.Obscura );
                                }
                                else
                                {
                                    side.MakeHostileTo( otherSide, SideAllegianceChangeReason.Obscura );
                                    otherSide.MakeHostileTo( side, SideAllegianceChangeReason.Obscura );
                                }
                            } );
                        } );
                    }
                }



                //other movement logic
                ZenmevelPoint invaderPoint = ZenmevelPoint.ZeroZeroPoint;
                // Picks the first side that is neither the first AI side nor the player side. The
                // constellations can go to this side when the scenario gives them to the second
                // side. It is searched for again after the set pieces, because those can add such
                // a side.
                CombatSide otherFirstAllegianceRule = null; //used as sort of a fallback thing
                for ( int i = 0; i < result.Sides.Count; i++ )
                {
                    if ( result.Sides[i] == firstAISide || result.Sides[i].SideType == CombatSideType.Player ) continue;
                    otherFirstAllegianceRule = result.Sides[i];
                    break;
                }

                // Reseeding here makes the set pieces draw from the same stream however many
                // numbers the bag draws for side selection took above.
                World.Instance.CombatRandom.ReinitializeWithSeed( seed );

                // Scenario-specific set pieces; in balance testing none of these are seeded.
                if ( !isPracticeOrBalanceTesting )
                {
                    switch (result.Scenario)
                    {
                        case ScenarioType.SearchHydralHomeworldForTech:
                        {
                            // Places two or three technology labs evenly on a circle of radius
                            // 3000 around the first AI start point. Each lab has three defense
                            // emplacements in one shared patrolling flock, plus a single-ring
                            // constellation of emplacements around it.
                            int numMilitaryOutposts = World.Instance.CombatRandom.NextInclus( 2, 3 );

                            ShipType outpostType = ShipType.HydralTechnologyLab;
                            Flock outpostFlock = firstAISide.GetNewFlock();
                            outpostFlock.Behavior = FlockBehaviorType.None;
                            outpostFlock.Formation = FlockFormationType.None;

                            ShipType escortType = ShipType.HydralDefenseEmplacement;
                            Flock escortFlock = firstAISide.GetNewFlock();
                            escortFlock.Behavior = FlockBehaviorType.PatrolConstellations;
                            escortFlock.Formation = FlockFormationType.None;
                            float escortShipCount = 3;

                            ZenmevelPoint outpostSpacingPoint;
                            for ( int i = 0; i < numMilitaryOutposts; i++ )
                            {
                                // Spacing example: with two labs the angle step is 180, so the
                                // labs sit at 0 and 180 degrees. An escort count of 3 puts
                                // emplacements at 0, 120 and 240 degrees, 1000 from each lab.
                                outpostSpacingPoint = firstAIStartCenter.GetPointAtAngleAndDistance( ( 360.0f / numMilitaryOutposts ) * i, 3000 );
                                for ( int j = 0; j < escortShipCount; j++ )
                                {
                                    Ship member = Ship.CreateNewOnServerOnly( escortFlock, escortType );
                                    member.SetWorldLocation( outpostSpacingPoint.GetPointAtAngleAndDistance( ( 360.0f / escortShipCount ) * j, 1000 ).ToVector2() );
                                }

                                outpostFlock = firstAISide.GetNewFlock();
                                outpostFlock.Behavior = FlockBehaviorType.None;
                                outpostFlock.Formation = FlockFormationType.None;
                                // Each lab gets its own flock. A SingleRing template of defense
                                // emplacements is then placed around the lab's position for the
                                // first AI side and race.
                                Ship dock = Ship.CreateNewOnServerOnly( outpostFlock, outpostType );
                                dock.SetWorldLocation( outpostSpacingPoint.ToVector2() );
                                ConstellationStyle style = ConstellationStyle.SingleRing;
                                ConstellationStyleData data = style.GetData();
                                ConstellationTemplate template = data.GenerateTemplate( ShipType.HydralDefenseEmplacement, true );
                                template.PlaceTemplate( firstAISide, firstAIRace, PilotType.None, dock.WorldLocation.ToZenmevelPoint(), false );
                            }
                        }
                        break;
                        case ScenarioType.DestroyPirateBase:
                        case ScenarioType.CaptureCivilianOutpost:
                        case ScenarioType.DestroyMilitaryOutpost:
                        case ScenarioType.CaptureTechnology:
                        case ScenarioType.Quest_ScientistDefection:
                        case ScenarioType.Quest_AttackDetentionFacility:
                        case ScenarioType.CleaningUpAFA:
                        {
                            // Outpost type and count depend on the scenario. Cases that set no
                            // count seed exactly one outpost, and only CleaningUpAFA enforces a
                            // minimum distance between placements.
                            ShipType outpostType;
                            int outpostCount = 1;
                            int requiredDistanceBetweenEach = 0;
                            switch ( result.Scenario )
                            {
                                case ScenarioType.DestroyPirateBase:
                                    outpostType = ShipType.PirateBase;
                                    // Pirate bases here, and military outposts below, draw their
                                    // site count from CombatRandom with 3 and 5 as the bounds.
                                    outpostCount = World.Instance.CombatRandom.NextInclus( 3, 5 );
                                    break;
                                case ScenarioType.Quest_AttackDetentionFacility:
                                    outpostType = ShipType.DetentionFacility;
                                    // This count is drawn from Configuration.PermanentRandom
                                    // rather than the reseeded CombatRandom, so it does not follow
                                    // the combat seed.
                                    outpostCount = Configuration.PermanentRandom.Next( 2, 4 );
                                    break;
                                case ScenarioType.DestroyMilitaryOutpost:
                                    outpostType = ShipType.MilitaryOutpost;
                                    outpostCount = World.Instance.CombatRandom.NextInclus( 3, 5 );
                                    break;
                                case ScenarioType.CaptureTechnology:
                                case ScenarioType.Quest_ScientistDefection:
                                    outpostType = ShipType.OrbitalScienceLab;
                                    break;
                                case ScenarioType.CleaningUpAFA:
                                {
                                    outpostType = ShipType.AFAOrbitalBarracks;
                                    requiredDistanceBetweenEach = 3000;
                                    // The barracks count follows the insurgent stockpile of the
                                    // parent node, or of the node it is docked at when the parent
                                    // is not dockable. It is one per ten, rounded down and held
                                    // between 1 and 20. Example: 57 insurgents give 5; 4 give 0,
                                    // raised to 1; 350 give 35, capped at 20. With no stockpile
                                    // node the count stays 1.
                                    MetaMapNode stockpileNode = RelatedContract.ParentNode;
                                    if ( !stockpileNode.TypeData.IsDockableNode ) stockpileNode = stockpileNode.GetNodeIsDockedAt( false, false );
                                    if ( stockpileNode != null ) outpostCount = Mathf.FloorToInt( stockpileNode.Stockpile[StockpileItemType.AntiFederationInsurgents] / 10f );
                                    if ( outpostCount < 1 ) outpostCount = 1;
                                    if ( outpostCount > 20 ) outpostCount = 20; //do not risk too many slowdowns
                                }
                                    break;
                                case ScenarioType.CaptureCivilianOutpost:
                                    // Civilian outposts take their type and a count between 2 and
                                    // 4 from the contract type. An unrecognised contract picks
                                    // manufacturing or science at random, keeps the count at 1 and
                                    // logs the mismatch.
                                    switch ( RelatedContract.TypeData.Type )
                                    {
                                        case ContractType.CaptureManufacturingOutpost: outpostType = ShipType.ManufacturingOutpost; outpostCount = World.Instance.CombatRandom.NextInclus( 2, 4 ); break;
                                        case ContractType.CaptureScienceOutpost: outpostType = ShipType.ScienceOutpost; outpostCount = World.Instance.CombatRandom.NextInclus( 2, 4 ); break;
                                        default:
                                            outpostType = World.Instance.CombatRandom.NextBool() ? ShipType.ManufacturingOutpost : ShipType.ScienceOutpost;
                                            ZenmevelDebugging.ZenmevelDebugLogSingleLine(result.Scenario + " - " + RelatedContract.TypeData.Type + " : unknown outpost type!", Verbosity.Displayed );
                                            break;
                                    }
                                    break;
                                default:
                                    outpostType = World.Instance.CombatRandom.NextBool() ? ShipType.ManufacturingOutpost : ShipType.ScienceOutpost;
                                    ZenmevelDebugging.ZenmevelDebugLogSingleLine(result.Scenario + " : unknown outpost type!", Verbosity.Displayed );
                                    break;
                            }

                            int radius = 2000;
                            for ( int i = 0; i < outpostCount; i++ )
                            {
                                // Each outpost first gets a random point around the first AI start
                                // point, with the current radius passed as both distance bounds.
                                ZenmevelPoint seedingPoint = firstAIStartCenter.GetRandomPointWithinDistance( World.Instance.CombatRandom, radius, radius );
                                // With a required spacing, a point is rejected if any ship other
                                // than the player's is closer than the spacing, including earlier
                                // outposts and their constellation ships. After 30 rejected points
                                // the radius grows by 500, so tries 31 to 60 use 2500. The loop
                                // runs until a free point turns up, and the grown radius carries
                                // over to later outposts.
                                if ( requiredDistanceBetweenEach > 0 )
                                {
                                    int attemptsPerRadiusIncrease = 30;
                                    int attemptsRemaining = attemptsPerRadiusIncrease;
                                    while ( true )
                                    {
                                        bool foundCollision = false;
                                        result.DoForShips( delegate(Ship otherShip)
                                        {
                                            if ( foundCollision ) return;
                                            if ( otherShip == result.PlayerShip ) return;
                                            int distance = otherShip.WorldLocation.GetDistanceTo( seedingPoint, false );
                                            if ( requiredDistanceBetweenEach > distance )
                                                foundCollision = true;
                                        } );
                                        if ( !foundCollision ) break;

                                        attemptsRemaining--;
                                        if ( attemptsRemaining <= 0 )
                                        {
                                            radius += 500;
                                            attemptsRemaining = attemptsPerRadiusIncrease;
                                        }
                                        seedingPoint = firstAIStartCenter.GetRandomPointWithinDistance( World.Instance.CombatRandom, radius, radius );
                                    }
                                }

                                // Each outpost gets its own flock and is flagged as a target for
                                // AI guarding and attacking. A single-ring constellation with no
                                // forced ship type is then placed around it for the first AI side.
                                Flock outpostFlock = firstAISide.GetNewFlock();
                                outpostFlock.Behavior = FlockBehaviorType.None;
                                outpostFlock.Formation = FlockFormationType.None;
                                Ship dock = Ship.CreateNewOnServerOnly( outpostFlock, outpostType );
                                dock.SetWorldLocation( seedingPoint.ToVector2() );
                                dock.AIGuardTarget = true;
                                dock.AIAttackTarget = true;

                                ConstellationStyle style = ConstellationStyle.SingleRing;
                                ConstellationStyleData data = style.GetData();
                                ConstellationTemplate template = data.GenerateTemplate( ShipType.None, true );
                                template.PlaceTemplate( firstAISide, firstAIRace, PilotType.None, dock.WorldLocation.ToZenmevelPoint(), false );
                            }
                        }
                            break;
                        case ScenarioType.RaidHydralTechnologyLab: {
                            // Two or three labs share one flock, each placed 200 to 300 from the
                            // first AI start point.
                            int numMilitaryOutposts = World.Instance.CombatRandom.NextInclus( 2, 3 );
                            ShipType outpostType = ShipType.HydralTechnologyLab;
                            Flock outpostFlock = firstAISide.GetNewFlock();
                            outpostFlock.Behavior = FlockBehaviorType.None;
                            outpostFlock.Formation = FlockFormationType.None;
                            for ( int i = 0; i < numMilitaryOutposts; i++ ) {
                                    Ship member = Ship.CreateNewOnServerOnly( outpostFlock, outpostType );
                                    member.SetWorldLocation( firstAIStartCenter.GetRandomPointWithinDistance( World.Instance.CombatRandom, 200, 300 ).ToVector2() );
                            }
                        }
                            break;
                        case ScenarioType.SmuggleInResistanceFighters: {
                            CombatSide troopSide = null;

                            // The player is pinned at its current location. The drop zone goes on
                            // the far side of the combat center: the angle from the player to the
                            // center is reused from the center out to the spawn radius. Example: a
                            // player west of the center gives a drop zone east of it.
                            playerMustGoTo = result.PlayerShip.WorldLocation;
                            float angle = result.PlayerShip.WorldLocation.GetAngleToDegrees( Configuration.CombatCenter );
                            Vector2 troopPoint = Configuration.CombatCenter.GetPointAtAngleAndDistance( angle, combatShipSpawnRadius ).ToVector2();

                            Ship dropZone = Ship.CreateNewOnServerOnly( result.GetPlayerSide().GetNewFlock(), ShipType.DropZone );
                            dropZone.SetWorldLocation( troopPoint.GetRandomPointWithinDistance( World.Instance.CombatRandom, 200, 300 ).ToVector2() );
                            // The drop zone's position becomes invaderPoint, which is later passed
                            // to PlaceTemplate for every random constellation.
                            invaderPoint = ZenmevelPoint.FromUnityVector2( dropZone.WorldLocation );

                            // The troop side belongs to the contract's related first race; an
                            // existing side for that race is reused. It is flagged to get no
                            // armada and to suppress normal AI, and it is set hostile to every
                            // player side.
                            troopSide = result.GetSideForRace( result.RelatedContract.RelatedFirstRace );
                            if ( troopSide == null )
                            {
                                result.Sides.Add( CombatSide.Create( CombatSideType.MainGovernment, result.RelatedContract.RelatedFirstRace ) );
                                troopSide = result.Sides[result.Sides.Count - 1];
                            }
                            troopSide.ScenarioFlags[SideScenarioFlag.HasNoArmada] = true;
                            troopSide.ScenarioFlags[SideScenarioFlag.SuppressesAllNormalAI] = true;
                            result.DoForSides( delegate(CombatSide side)
                            {
                                if ( side.SideType != CombatSideType.Player )
                                    return;
                                troopSide.MakeHostileTo( side, SideAllegianceChangeReason.ScenarioSmuggleInResistanceFighters );
                                side.MakeHostileTo( troopSide, SideAllegianceChangeReason.ScenarioSmuggleInResistanceFighters );
                            } );

                            // One follow-the-leader flock of ten troop ships starts 200 to 300
                            // from the player, and is ordered to move to the drop zone.
                            int groupsCount = 1;
                            int shipsPerGroup = 10;
                            ShipType shipTypeForGroup = ShipType.TroopShip;
                            for ( int i = 0; i < groupsCount; i++ )
                            {
                                Flock troopFlock = troopSide.GetNewFlock();
                                troopFlock.Behavior = FlockBehaviorType.None;
                                troopFlock.Formation = FlockFormationType.FollowTheLeader;
                                for ( int j = 0; j < shipsPerGroup; j++ )
                                {
                                    Ship member = Ship.CreateNewOnServerOnly( troopFlock, shipTypeForGroup );
                                    member.SetWorldLocation( result.PlayerShip.WorldLocation.GetRandomPointWithinDistance( World.Instance.CombatRandom, 200, 300 ).ToVector2() );
                                    member.AIGuardTarget = true;
                                    member.AIAttackTarget = true;
                                }
                                troopFlock.QueueOrder( FlockOrder.Create_Move( FlockOrderType.Move, dropZone.WorldLocation.ToZenmevelPoint() ) );
                            }
                        }
                            break;
                        case ScenarioType.AssistOrbitalBombardment: {
                            CombatSide bomberSide = null;

                            // The bombers' side is found or created the same way, flagged to get
                            // no armada and made hostile to every player side. Five orbital
                            // bombers start near the player in a ring flock ordered to move to the
                            // player's location.
                            bomberSide = result.GetSideForRace( result.RelatedContract.RelatedFirstRace );
                            if ( bomberSide == null ) {
                                result.Sides.Add( CombatSide.Create( CombatSideType.MainGovernment, result.RelatedContract.RelatedFirstRace ) );
                                bomberSide = result.Sides[result.Sides.Count - 1];
                            }
                            bomberSide.ScenarioFlags[SideScenarioFlag.HasNoArmada] = true;
                            result.DoForSides( delegate(CombatSide side)
                            {
                                if ( side.SideType != CombatSideType.Player )
                                    return;
                                bomberSide.MakeHostileTo( side, SideAllegianceChangeReason.ScenarioSmuggleInResistanceFighters );
                                side.MakeHostileTo( bomberSide, SideAllegianceChangeReason.ScenarioSmuggleInResistanceFighters );
                            } );

                            int shipsPerGroup = 5;
                            ShipType shipTypeForGroup = ShipType.OrbitalBomber;
                            Flock troopFlock = bomberSide.GetNewFlock();
                            troopFlock.Behavior = FlockBehaviorType.None;
                            troopFlock.Formation = FlockFormationType.Ring;
                            FlockOrder order = FlockOrder.Create_Move( FlockOrderType.Move, result.PlayerShip.WorldLocation.ToZenmevelPoint() );
                            troopFlock.QueueOrder( order );
                            for ( int j = 0; j < shipsPerGroup; j++ )
                            {
                                Ship member = Ship.CreateNewOnServerOnly( troopFlock, shipTypeForGroup );
                                member.SetWorldLocation( result.PlayerShip.WorldLocation.GetRandomPointWithinDistance( World.Instance.CombatRandom, 200, 300 ).ToVector2() );
                                member.AIGuardTarget = true;
                                member.AIAttackTarget = true;
                            }
                        }
                            break;
                        case ScenarioType.AttackLocalSpyProbes: {
                            // For each race from Acutian up to Length, the parent node's spy probe
                            // count for that race sets how many probes are seeded; races at zero
                            // or below are skipped. A race without a side gets a new one, hostile
                            // to every existing side. In every case its side is made hostile to
                            // the player.
                            for ( RaceType race = RaceType.Acutian; race < RaceType.Length; race++ )
                            {
                                int degreesForSide = RelatedContract.ParentNode.SpyProbesByRace[race];
                                if ( degreesForSide <= 0 ) continue;
                                CombatSide spySide = result.GetSideForRace( race );
                                if ( spySide == null )
                                {
                                    result.Sides.Add( CombatSide.Create( CombatSideType.MainGovernment, race ) );
                                    spySide = result.Sides[result.Sides.Count - 1];
                                    result.DoForSides( delegate(CombatSide side)
                                    {
                                        if ( side == spySide ) return;
                                        spySide.MakeHostileTo( side, SideAllegianceChangeReason.ScenarioAttackLocalSpyProbes );
                                        side.MakeHostileTo( spySide, SideAllegianceChangeReason.ScenarioAttackLocalSpyProbes );
                                    } );
                                }
                                result.DoForSides( delegate(CombatSide side)
                                {
                                    if ( side.SideType != CombatSideType.Player ) return;
                                    spySide.MakeHostileTo( side, SideAllegianceChangeReason.ScenarioAttackLocalSpyProbes );
                                    side.MakeHostileTo( spySide, SideAllegianceChangeReason.ScenarioAttackLocalSpyProbes );
                                } );
                                // Each probe gets its own flock, uses its design's starting
                                // behavior, and is placed 5000 to 10000 from the player.
                                for ( int i = 0; i < degreesForSide; i++ )
                                {
                                    Flock spyFlock = spySide.GetNewFlock();
                                    Ship member = Ship.CreateNewOnServerOnly( spyFlock, spyFlock.Side.Race.GetData().SpyProbeType );
                                    member.Flock.Behavior = member.Design.TypeData.StartingBehavior;
                                    member.SetWorldLocation( result.PlayerShip.WorldLocation.GetRandomPointWithinDistance( World.Instance.CombatRandom, 5000, 10000 ).ToVector2() );
                                    member.AIGuardTarget = true;
                                    member.AIAttackTarget = true;
                                }
                            }
                        }
                            break;
                        case ScenarioType.AttackLocalSmugglers: {

                            // The smuggler count is the parent node's smuggler stockpile rounded
                            // down and held between 1 and 15. Example: 7.8 gives 7, 0.4 gives 1,
                            // 40 gives 15. The smugglers use the node owner's side, created as a
                            // Pirates side if missing. That side becomes hostile to every other
                            // side, even if it already existed.
                            int smugglerCount = Mathf.FloorToInt( RelatedContract.ParentNode.Stockpile[StockpileItemType.Smugglers] );
                            if ( smugglerCount > 15 ) smugglerCount = 15;
                            if ( smugglerCount < 1 ) smugglerCount = 1;
                            CombatSide smugglerSide = result.GetSideForRace( RelatedContract.ParentNode.Owner.Type );
                            if ( smugglerSide == null )
                            {
                                result.Sides.Add( CombatSide.Create( CombatSideType.Pirates, RelatedContract.ParentNode.Owner.Type ) );
                                smugglerSide = result.Sides[result.Sides.Count - 1];
                            }
                            result.DoForSides( delegate(CombatSide side)
                            {
                                if ( side == smugglerSide ) return;
                                smugglerSide.MakeHostileTo( side, SideAllegianceChangeReason.ScenarioAttackLocalSmugglers );
                                side.MakeHostileTo( smugglerSide, SideAllegianceChangeReason.ScenarioAttackLocalSmugglers );
                            } );
                            for ( int i = 0; i < smugglerCount; i++ )
                            {
                                Flock smugglerFlock = smugglerSide.GetNewFlock();
                                Ship member = Ship.CreateNewOnServerOnly( smugglerFlock, ShipType.SmugglerFreighter );
                                member.SetWorldLocation( result.PlayerShip.WorldLocation.GetRandomPointWithinDistance( World.Instance.CombatRandom, 1000, 3000 ).ToVector2() );
                                member.AIGuardTarget = true;
                                member.AIAttackTarget = true;
                            }
                        }
                            break;
                        case ScenarioType.DeliverSpacefaringTech:
                        case ScenarioType.Quest_DeliverTechnicalDocuments:
                        {
                            // This drop zone belongs to the player side and sits 200 to 300 from
                            // the first AI start point. Its location becomes invaderPoint.
                            Ship dropZone = Ship.CreateNewOnServerOnly( result.GetPlayerSide().GetNewFlock(), ShipType.DropZone );
                            dropZone.SetWorldLocation( firstAIStartCenter.GetRandomPointWithinDistance( World.Instance.CombatRandom, 200, 300 ).ToVector2() );
                            invaderPoint = ZenmevelPoint.FromUnityVector2( dropZone.WorldLocation );

                            // The candidates are every spacefaring race except None and the
                            // contract's client race. Up to five are drawn without replacement,
                            // and each gets a new MainGovernment side hostile to the player in
                            // both directions.
                            ZenmevelRandomDrawBag<RaceType> raceBag = new ZenmevelRandomDrawBag<RaceType>();
                            World.Instance.DoForRacesMeeting( null, delegate(RaceState state)
                            {
                                if ( state.TypeData.Type == RaceType.None
                                     || state.TypeData.Type == result.RelatedContract.ClientRace ) return;

                                if ( state.IsNotSpacefaring ) return;

                                raceBag.AddItem( state.TypeData.Type, 1 );
                            } );
                            for ( int i = 0; i < 5; i++ )
                            {
                                if ( !raceBag.GetHasItems() )
                                    break;
                                RaceType race = raceBag.PickRandomItemAndDoNotReplace( World.Instance.CombatRandom );
                                result.Sides.Add( CombatSide.Create( CombatSideType.MainGovernment, race ) );
                                CombatSide side = result.Sides[result.Sides.Count - 1];
                                side.MakeHostileTo( result.GetPlayerSide(), SideAllegianceChangeReason.ScenarioDelivery );
                                result.GetPlayerSide().MakeHostileTo( side, SideAllegianceChangeReason.ScenarioDelivery );

                                //work out to see, almost end to end of the total screen, each of these spawns having a decent chance of running
                                //quickly into the feds
                                int minDist = 2000;
                                int maxDist = 9000;
                                int minDistToFed = 1500;
                                // Spy drones per race are the difficulty setting times the
                                // scenario's multiplier, rounded to the nearest integer. The
                                // result is halved with integer division when all mechanics are on
                                // from the start and fewer than three races are spacefaring.
                                // Example: 6 times 1.5 gives 9, halved to 4.
                                int sevenBalance = UnityEngine.Mathf.RoundToInt( World.Instance.DifficultyCombat.NumberOfSpyDronesPerRaceForDeliverSpacefaring * Scenario.GetData().SpyProbeSeedingCountMultiplier );
                                if ( World.Instance.EnabledConducts.Contains( ConductType.AllGameMechanicsOnFromStart ) && World.Instance.GetNumberOfSpacefaringRaces() < 3 )
                                    sevenBalance = sevenBalance / 2; //don't make dozens of spy drones when there's really only 2 races in the game after a while in a 3 player; costing time
                                for ( int j = 0; j < sevenBalance; j++ )
                                {
                                    Flock flock = side.GetNewFlock();
                                    Ship member = Ship.CreateNewOnServerOnly( flock, race.GetData().SpyProbeType );
                                    member.Flock.Behavior = member.Design.TypeData.StartingBehavior;
                                    // Each drone is placed 2000 to 9000 from the first AI start
                                    // point and rerolled until it is more than 1500 from the
                                    // player. After 50 tries it keeps its last position, even if
                                    // that is closer.
                                    int iterations = 50;
                                    while ( iterations > 0 )
                                    {
                                        member.SetWorldLocation( firstAIStartCenter.GetRandomPointWithinDistance( World.Instance.CombatRandom, minDist, maxDist ).ToVector2() );
                                        if ( result.PlayerShip.WorldLocation.GetDistanceTo( member.WorldLocation, false ) > minDistToFed ) break;
                                        iterations--;
                                    }
                                }
                            }
                        }
                            break;
                        default:
                            //Nothing horridly special for these (likely just flagship stooging somewhere)
                            break;
                        case ScenarioType.RaidPirateConvoy:
                        {
                            // Two to four freighters in a ring flock near the first AI start
                            // point. Each is an AI guard and attack target, and the player can
                            // board any of them to steal a bribe item.
                            ShipType type1 = ShipType.Freighter;
                            int number = World.Instance.CombatRandom.NextInclus( 2, 4 );
                            Flock flock = firstAISide.GetNewFlock();
                            flock.Behavior = FlockBehaviorType.None;
                            flock.Formation = FlockFormationType.Ring;
                            for ( int i = 0; i < number; i++ )
                            {
                                Ship member = Ship.CreateNewOnServerOnly( flock, type1 );

                                member.SetWorldLocation( firstAIStartCenter.GetRandomPointWithinDistance( World.Instance.CombatRandom, 200, 300 ).ToVector2() );
                                member.AIGuardTarget = true;
                                member.AIAttackTarget = true;

                                member.PlayerMayBoardToStealBribeItem = true;
                            }
                        }
                            break;
                        case ScenarioType.Quest_FreighterDistressCall:
                        {
                            // Twenty freighters in one ring flock near the first AI start point,
                            // all flagged as AI guard and attack targets.
                            int number = 20;
                            ShipType type1 = ShipType.Freighter;
                            Flock flock = firstAISide.GetNewFlock();
                            flock.Behavior = FlockBehaviorType.None;
                            flock.Formation = FlockFormationType.Ring;
                            for ( int i = 0; i < number; i++ )
                            {
                                Ship member = Ship.CreateNewOnServerOnly( flock, type1 );

                                member.SetWorldLocation( firstAIStartCenter.GetRandomPointWithinDistance( World.Instance.CombatRandom, 200, 300 ).ToVector2() );
                                member.AIGuardTarget = true;
                                member.AIAttackTarget = true;
                            }
                        }
                            break;
                        case ScenarioType.FreighterConvoy:
                        {
                            // Three to six freighters in a ring flock near the first AI start
                            // point. The player can board each of them for raw resources.
                            int number = World.Instance.CombatRandom.NextInclus( 3, 6 );
                            ShipType type1 = ShipType.Freighter;
                            Flock flock = firstAISide.GetNewFlock();
                            flock.Behavior = FlockBehaviorType.None;
                            flock.Formation = FlockFormationType.Ring;
                            for ( int i = 0; i < number; i++ )
                            {
                                Ship member = Ship.CreateNewOnServerOnly( flock, type1 );

                                member.SetWorldLocation(firstAIStartCenter.GetRandomPointWithinDistance( World.Instance.CombatRandom, 200, 300 ).ToVector2() );
                                member.AIGuardTarget = true;
                                member.AIAttackTarget = true;

                                member.PlayerMayBoardToStealRawResources = true;
                            }
                        }
                        break;
                    }
                    //now that THAT'S over with...

                    World.Instance.CombatRandom.ReinitializeWithSeed( seed );
                }

                // The earlier search is repeated only when it found nothing, so a side added by a
                // set piece can now fill the role, such as a troop, bomber, spy or smuggler side.
                if ( otherFirstAllegianceRule == null )
                {
                    otherFirstAllegianceRule = null;
                    for ( int i = 0; i < result.Sides.Count; i++ )
                    {
                        if ( result.Sides[i] == firstAISide || result.Sides[i].SideType == CombatSideType.Player ) continue;
                        otherFirstAllegianceRule = result.Sides[i];
                        break;
                    }
                }



                //not for balance testing!
                if ( !isPracticeOrBalanceTesting )
                {
                    //now random constellations! These happen after we've already done whichever scenario we want to do

                    World.Instance.CombatRandom.ReinitializeWithSeed( seed );

                    // GetHourBasedArrayIndex picks which entry of each per-scenario min and max
                    // array is used, and the same index serves all four draws. The counts come in
                    // a fixed order from the reseeded stream, so reordering these lines changes
                    // every later draw.
                    int numConstellations = GetHourBasedArrayIndex();
                    int numDefensiveGoodies = World.Instance.CombatRandom.NextInclus( result.Scenario.GetData().DefensiveGoodiesMin[numConstellations], result.Scenario.GetData().DefensiveGoodiesMax[numConstellations] );
                    int numCivilianGoodies = World.Instance.CombatRandom.NextInclus( result.Scenario.GetData().CivilianGoodiesMin[numConstellations], result.Scenario.GetData().CivilianGoodiesMax[numConstellations] );
                    int numHydralTech = World.Instance.CombatRandom.NextInclus( result.Scenario.GetData().HydralTechMin[numConstellations], result.Scenario.GetData().HydralTechMax[numConstellations] );
                    int numConstellationsFinal = World.Instance.CombatRandom.NextInclus( result.Scenario.GetData().ConstellationMin[numConstellations], result.Scenario.GetData().ConstellationMax[numConstellations] );
                    if ( Game.Instance.IsDeveloperMode )
                    {
                        // In developer mode with the BetrayedHope expansion enabled, a
                        // FirstEncounter always gets exactly three Hydral tech goodies.
                        if ( World.Instance.GetIsExpansionEnabled( Expansion.BetrayedHope ) && Scenario == ScenarioType.FirstEncounter )
                        {
                            numHydralTech = 3;
                        }
                    }
                    // If more constellations were rolled than goodies, the shortfall is added to
                    // the defensive count. Example: 6 constellations against 2 defensive, 1
                    // civilian and 1 Hydral tech goodie raise the defensive count to 4.
                    if ( numConstellationsFinal > numDefensiveGoodies + numCivilianGoodies + numHydralTech ) numDefensiveGoodies += numConstellationsFinal - ( numDefensiveGoodies + numCivilianGoodies + numHydralTech );
                    List<ShipType> goodiesToUse = new List<ShipType>();

                    ZenmevelRandomDrawBag<ShipType> goodies = new ZenmevelRandomDrawBag<ShipType>();


                    for ( int i = 0; i < numDefensiveGoodies; i++ )
                    {
                        // The helper refills the bag before every pick and is given the goodies
                        // chosen so far; picks put their item back. An empty bag stops that
                        // category early, so the final list can be shorter than the counts.
                        Helper_PopulateGoodieBag( result, firstAIRace, goodiesToUse, goodies, ShipTypeData.DefensiveGoodieTypes );
                        if ( !goodies.GetHasItems() ) break;
                        goodiesToUse.Add( goodies.PickRandomItemAndReplace( World.Instance.CombatRandom ) );
                    }

                    for ( int i = 0; i < numCivilianGoodies; i++ )
                    {
                        Helper_PopulateGoodieBag( result, firstAIRace, goodiesToUse, goodies, ShipTypeData.CivilianGoodieTypes );
                        if ( !goodies.GetHasItems() ) break;
                        goodiesToUse.Add( goodies.PickRandomItemAndReplace( World.Instance.CombatRandom ) );
                    }

                    if ( numHydralTech > 0 )
                    {
                        // Hydral tech draws come from every powerup ship type from
                        // SpyProbe_Acutian up to Length that is not marked NeverSeedsRandomly. The
                        // bag is rebuilt for each draw, and picks put their item back.
                        for ( int i = 0; i < numHydralTech; i++ )
                        {
                            goodies.Clear();
                            for ( ShipType potentialPowerup = ShipType.SpyProbe_Acutian; potentialPowerup < ShipType.Length; potentialPowerup++ )
                            {
                                if ( !potentialPowerup.GetData().IsPowerup ) continue;
                                if ( potentialPowerup.GetData().NeverSeedsRandomly ) continue;
                                goodies.AddItem( potentialPowerup, 1 );
                            }
                            if ( !goodies.GetHasItems() ) break;
                            goodiesToUse.Add( goodies.PickRandomItemAndReplace( World.Instance.CombatRandom ) );
                        }
                    }
                    // Only the first numConstellationsFinal goodies get real styles, so the
                    // shuffle decides which categories end up in styled constellations.
                    Configuration.Randomize( goodiesToUse, World.Instance.CombatRandom );
                    ZenmevelRandomDrawBag<ConstellationStyle> styles = new ZenmevelRandomDrawBag<ConstellationStyle>();
                    // Only styles marked MayBeRandomlySelected join this bag, each with weight 1.
                    for ( ConstellationStyle style = ConstellationStyle.SingleRing; style < ConstellationStyle.Length; style++ )
                    {
                        if ( !style.GetData().MayBeRandomlySelected ) continue;
                        styles.AddItem( style, 1 );
                    }

                    List<ConstellationTemplate> templates = new List<ConstellationTemplate>();
                    // The first numConstellationsFinal goodies get a random selectable style, and
                    // any goodie past that count gets the Empty style. Example: 6 goodies and 4
                    // constellations give 4 styled templates and 2 Empty ones.
                    for ( int i = 0; i < goodiesToUse.Count; i++ )
                        templates.Add(
                                       ( i < numConstellationsFinal ? styles.PickRandomItemAndReplace( World.Instance.CombatRandom ) : ConstellationStyle.Empty )
                                       .GetData().GenerateTemplate( goodiesToUse[i], false ) );

                    // Constellations go to the first AI side unless the scenario hands them to the
                    // second side. If no such side exists, nothing is placed. Every template
                    // receives invaderPoint, which stays at the zero point unless a drop-zone
                    // scenario set it.
                    CombatSide constellationSide = firstAISide;
                    RaceType constellationRace = firstAIRace;
                    if ( Scenario.GetData().SecondSideHasTheConstellations )
                    {
                        constellationSide = otherFirstAllegianceRule;
                        if ( constellationSide != null )
                            constellationRace = constellationSide.Race;
                    }
                    if ( constellationSide != null )
                    {
                        for ( int i = 0; i < templates.Count; i++ )
                            templates[i].PlaceTemplate( constellationSide, constellationRace, PilotType.None, invaderPoint, true );
                    }

                    World.Instance.CombatRandom.ReinitializeWithSeed( seed );
                }

                // The stream is reseeded after the constellations and again here unconditionally,
                // so the fleet seeding below starts from the bare seed whether or not
                // constellations were drawn.
                World.Instance.CombatRandom.ReinitializeWithSeed( seed );

                // Test mode: one ship per listed type, each in its own first AI flock 1000 to 2000
                // from the start point. Non-outposts attack, or use their design's starting
                // behavior when it has one.
                if ( isPracticeOrBalanceTesting )
                {
                    World.Instance.CombatRandom.ReinitializeWithSeed( seed );
                    //balance testing
                    for ( int i = 0; i < balanceTestingShipTypes.Count; i++ )
                    {
                        Ship member = Ship.CreateNewOnServerOnly( firstAISide.GetNewFlock(), balanceTestingShipTypes[i] );
                        member.SetWorldLocation( firstAIStartCenter.GetRandomPointWithinDistance( World.Instance.CombatRandom, 1000, 2000 ).ToVector2() );
                        if ( !member.Design.TypeData.IsOutpostCategory )
                        {
                            member.Flock.Behavior = FlockBehaviorType.Attacker;
                            if ( member.Design.TypeData.StartingBehavior != FlockBehaviorType.None )
                                member.Flock.Behavior = member.Design.TypeData.StartingBehavior;
                        }
                    }
                    World.Instance.CombatRandom.ReinitializeWithSeed( seed );
                }
                else if ( result.Scenario == ScenarioType.CombatPractice )
                {
                    World.Instance.CombatRandom.ReinitializeWithSeed( seed );
                    // Practice ship types and quantities are parallel lists, read up to the
                    // shorter length; None entries are skipped. Ships locked to a behavior keep
                    // their flock's default behavior, and so do outposts.
                    for ( int i = 0; i < World.Instance.LastCombatPracticeShipTypes.Count && i < World.Instance.LastCombatPracticeQuantities.Count; i++ )
                    {
                        ShipType practiceShipType = World.Instance.LastCombatPracticeShipTypes[i];
                        if ( practiceShipType == ShipType.None ) continue;
                        int quantity = World.Instance.LastCombatPracticeQuantities[i];
                        for (int j = 0; j < quantity; j++)
                        {
                            Ship member = Ship.CreateNewOnServerOnly(firstAISide.GetNewFlock(), practiceShipType);
                            member.SetWorldLocation(firstAIStartCenter.GetRandomPointWithinDistance(World.Instance.CombatRandom, 1000, 2000).ToVector2());
                            if (!member.Design.TypeData.IsOutpostCategory && member.Design.TypeData.LockedToBehavior == FlockBehaviorType.None)
                            {
                                member.Flock.Behavior = FlockBehaviorType.Attacker;
                                if (member.Design.TypeData.StartingBehavior!= FlockBehaviorType.None)
                                    member.Flock.Behavior = member.Design.TypeData.StartingBehavior;
                            }
                        }
                    }
                    World.Instance.CombatRandom.ReinitializeWithSeed(seed);
                }
                else if ( result.Scenario.GetData().AlternateEnemyShipTypes.GetHasItems() )
                {
                    // Scenarios with alternate enemy types seed these instead of node armadas. The
                    // count is drawn between the hour-based min and max, and each ship's type is
                    // picked with replacement from the scenario's bag.
                    World.Instance.CombatRandom.ReinitializeWithSeed( seed );
                    int index = GetHourBasedArrayIndex();
                    int min = result.Scenario.GetData().AlternateShipsToSeedMin[index];
                    int max = result.Scenario.GetData().AlternateShipsToSeedMax[index];
                    for ( int i = World.Instance.CombatRandom.NextInclus( min, max); i > 0; i-- )
                    {
                        Ship member = Ship.CreateNewOnServerOnly( firstAISide.GetNewFlock(), result.Scenario.GetData().AlternateEnemyShipTypes.PickRandomItemAndReplace( World.Instance.CombatRandom ) );
                        member.SetWorldLocation( firstAIStartCenter.GetRandomPointWithinDistance( World.Instance.CombatRandom, 1000, 2000 ).ToVector2() );
                        if ( !member.Design.TypeData.IsOutpostCategory && member.Design.TypeData.LockedToBehavior == FlockBehaviorType.None )
                        {
                            member.Flock.Behavior = FlockBehaviorType.Attacker;
                            if ( member.Design.TypeData.StartingBehavior != FlockBehaviorType.None )
                                member.Flock.Behavior = member.Design.TypeData.StartingBehavior;
                        }
                    }

                    World.Instance.CombatRandom.ReinitializeWithSeed( seed );
                }
                else
                {
                    //here
                    //is the magic where we seed in some sort of enemies
                    List<Armada> armadasStartedWith = new List<Armada>();
                    // Index -1 stands for the contract's parent node, and 0 upward for the other
                    // involved nodes.
                    int otherNodesCount = 0;
                    if(OtherInvolvedNodes != null)
                        otherNodesCount = OtherInvolvedNodes.Count;

                    for ( int i = -1; i < otherNodesCount; i++ )
                    {
                        MetaMapNode metaNode;
                        if ( i == -1 ) metaNode = result.RelatedContract.ParentNode;
                        else
                        {
                            metaNode = OtherInvolvedNodes[i];
                            // When the scenario allows only the first side, the loop stops at the
                            // first other node before its ID is recorded. The parent node's own ID
                            // is never added to OtherInvolvedNodeIDs.
                            if ( result.Scenario.GetData().PreventsSidesAfterTheFirst ) break;
                            result.OtherInvolvedNodeIDs.Add( OtherInvolvedNodes[i].PrimaryKeyID );
                        }
                        // Nodes whose owner race has no side, or whose side is flagged
                        // HasNoArmada, seed nothing and are skipped.
                        CombatSide fleetSide = result.GetSideForRace( metaNode.Owner.Type );
                        if ( fleetSide == null ) continue;
                        if ( fleetSide.ScenarioFlags[SideScenarioFlag.HasNoArmada] ) continue;
                        // toSeed caps how many of the node's defense armadas join, and 99 means
                        // all of them after the clamp below. Most contract types set the value
                        // outright, while the default branch defers to the scenario. Conditions on
                        // i apply a value only to the parent node or only to the other nodes.
                        int toSeed = 1;
                        switch ( result.RelatedContract.TypeData.Type )
                        {
                            case ContractType.HoldOffOverwhelmingAttack:
                            case ContractType.HelpInvaderArmadasWithAttack:
                            case ContractType.HelpDefendAgainstInvaderArmadas_PlayerPlanet:
                            case ContractType.HelpDefendAgainstInvaderArmadas_NonPlayerPlanet:
                            case ContractType.DefendOutpost:
                            case ContractType.AttackManufacturingOutpostDefensiveArmadas:
                            case ContractType.AttackScienceOutpostDefensiveArmadas:
                            case ContractType.AttackMilitaryOutpostArmadas:
                                toSeed = 99;
                                break;
                            case ContractType.Quest_SpacefaringThroughDestruction:
                            case ContractType.Quest_ExamineHydralTechToGainNewTech:
                                if ( i != -1 ) toSeed = 1;
                                break;
                            case ContractType.DefendPlanetFromSplinterFaction:
                                if ( i == -1 ) toSeed = 3;
                                break;
                            case ContractType.SearchHydralHomeworld:
                            case ContractType.SearchHydralHomeworldFriendly:
                            case ContractType.ActualFight_SearchNearbyAsteroidBeltForHydralTechnology:
                            case ContractType.ActualFight_SearchNearbyIceBeltForHydralTechnology:
                                toSeed = 2;
                                break;
                            case ContractType.Quest_TransferRCI_Economic:
                            case ContractType.Quest_TransferRCI_Medical:
                            case ContractType.Quest_TransferRCI_Environmental:
                            case ContractType.Quest_TransferRCI_PublicOrder:
                                if ( i != -1 ) toSeed = 2;
                                break;
                            case ContractType.Quest_JointBombingRun:
                            case ContractType.Quest_JointGroundInvasion:
                                if ( i != -1 ) toSeed = 2;
                                break;
                            default:
                                switch (Scenario)
                                {
                                    case ScenarioType.AttackPlanetaryDefensiveArmadas:
                                    case ScenarioType.AttackPlanetaryDefensiveArmadasOnYourOwn:
                                        toSeed = 99;
                                        break;
                                    case ScenarioType.RaidPirateConvoy:
                                        // A pirate convoy seeds every parent-node armada but only
                                        // two from each other node, alongside the freighters
                                        // placed by the set piece above.
                                        if (i == -1)
                                            toSeed = 99;
                                        else
                                            toSeed = 2;
                                        //extra guys are already on the screen
                                        break;
                                    case ScenarioType.Quest_FreighterDistressCall:
                                        toSeed = 99; //the main armada isn't coming, the rest of this is just additive ships
                                        break;
                                    case ScenarioType.Quest_ScientistDefection:
                                        toSeed = 3;
                                        break;
                                    case ScenarioType.Quest_AttackDetentionFacility:
                                        toSeed = 5;
                                        break;
                                    case ScenarioType.ApproachingPirateBase:
                                        //extra guys are already on the screen
                                        toSeed = 2;
                                        break;
                                    case ScenarioType.AssistOrbitalBombardment:
                                        //extra guys are already on the screen
                                        if (i == -1)
                                            toSeed = 5;
                                        break;
                                }
                                break;
                        }

                        ZenmevelPoint toSeedPoint = firstAIStartCenter;
                        // Other involved nodes enter from offsets around the first AI start point:
                        // index 0 is 4000 along +Y, index 1 is 4000 along -X, index 2 is 4000
                        // along +X, and index 3 also 4000 along -X. Index 4 onward, like the
                        // parent node, uses the start point itself.
                        switch ( i )
                        {
                            case 0:
                                toSeedPoint.Y += 4000;
                                break;
                            case 1:
                                toSeedPoint.X -= 4000;
                                break;
                            case 2:
                                toSeedPoint.X += 4000;
                                break;
                            case 3:
                                toSeedPoint.X -= 4000;
                                break;
                        }
                        // The clamp turns 99 into the node's actual defense armada count. A node
                        // with no defense armadas seeds none of them.
                        if ( toSeed > metaNode.DefenseArmadas.Count ) toSeed = metaNode.DefenseArmadas.Count;
                        // When the first AI armada is not among the parent node's defense armadas,
                        // j starts at -1 so that armada is seeded first. Each armada reseeds with
                        // seed plus j + 1, so the one at j = -1 uses the bare seed. Example:
                        // toSeed 2 with three defense armadas seeds the first AI armada, then two
                        // from GetStrongestDefenseArmadaNotIn.
                        for ( int j = i == -1 && ( firstAIArmada == null || !metaNode.DefenseArmadas.Contains( firstAIArmada ) ) ? -1 : 0; j < toSeed; j++ )
                        {
                            World.Instance.CombatRandom.ReinitializeWithSeed( seed + ( j + 1 ) );
                            Armada armada;
                            if ( i == -1 && j == -1 )
                                armada = firstAIArmada;
                            else
                                armada = metaNode.GetStrongestDefenseArmadaNotIn( armadasStartedWith );

                            // Pilots are drawn per armada from the fleet side's race after the
                            // per-armada reseed. Each seeded armada is recorded, so later picks on
                            // this node or the next ones are given it to exclude.
                            PilotType usedPilot = PilotTypeData.GetRandomPilotTypeForRace( fleetSide.Race );
                            result.SeedArmada( toSeedPoint, armada, fleetSide, fleetSide.Race, usedPilot, true );
                            armadasStartedWith.Add( armada );
                        }
                    }

                    // Each opportunistic side gets a fresh armada from its race at half base
                    // power, by integer division and at least 1, seeded at the first AI start
                    // point. Example: base power 7 becomes 3, and 1 becomes 0, then is raised back
                    // to 1. Reseeding with seed plus the side index keeps each side's draws
                    // separate.
                    result.DoForSides( delegate(CombatSide side)
                    {
                        if ( !side.IsOpportunisticSide ) return;
                        World.Instance.CombatRandom.ReinitializeWithSeed( seed + side.GetSideIndex() );
                        Armada armada = side.Race.GetData().State.CreateNewRaceArmada();
                        armada.BasePowerLevel /= 2;
                        if ( armada.BasePowerLevel < 1 ) armada.BasePowerLevel = 1;
                        PilotType usedPilot = PilotTypeData.GetRandomPilotTypeForRace( side.Race );
                        ZenmevelPoint toSeedPoint = firstAIStartCenter;
                        result.SeedArmada( toSeedPoint, armada, side, side.Race, usedPilot, true );
                    } );

                    //Champions
                    if ( Game.Instance.GetExpansionStatus( Expansion.LostTechnologies ) == ExpansionsStatus.Installed )
                    {
                        // Champion chance is (years - 16) × 0.05 + 0.1, and nothing happens before
                        // year 18. Each enemy flagship rolls against that chance capped at 0.7,
                        // and the chance then drops by 0.7 whether or not it hit. At 20 years
                        // (0.3) only the first flagship rolls. At 40 years (1.3) the first rolls
                        // at 0.7, the second at 0.6, and the rest not at all.
                        float solarDate = Configuration.GetYearsForSolarMonths( World.Instance.SolarMonths );
                        float championActive = ( solarDate - 16f ) * .05f + .1f;
                        result.DoForShips( delegate(Ship ship)
                        {
                            TechType techType;
                            TechSpecial special;
                            if ( ship.Design.TypeData.IsFlagshipType && !ship.Design.TypeData.CanOnlyBePlayerShip ) //only enemy flagships get champions
                            {
                                if ( solarDate >= 18f && championActive > 0 )
                                {
                                    // These rolls use Configuration.PermanentRandom, so they do
                                    // not follow the combat seed. A champion gets a random ability
                                    // with its charge time pre-filled by a PermanentRandom factor
                                    // of up to 0.8. The ability is authorized to fire, and the
                                    // ship also gets a 15-turn attack bonus.
                                    float randomPercent = Configuration.PermanentRandom.NextFloat( 1f );
                                    if ( randomPercent <= Mathf.Min(championActive, .7f) )
                                    {
                                        ShipSystemType system = World.Instance.GetRandomAbilityForChampions( PlayerFlagshipAbilityType.None );
                                        ship.flagshipAbility = ShipSystem.Create( ship, system );
                                        ship.flagshipAbility.SecondsSpentChargingThisShot = ship.flagshipAbility.GetWeaponChargeTime() * Configuration.PermanentRandom.NextFloat( .8f );
                                        ship.flagshipAbility.IsAuthorizedToFire = true;
                                        ship.TemporaryModifiers.Add( TemporaryShipModifierEntry.CreateWithTurnDuration( ShipModifierType.AttackBonus50, 15 ) );
                                    }
                                    championActive -= .7f;
                                }
                            }


                            //AMS in base combat
                            techType = TechType.AntiMeteorSystem;
                            // Every ship present, flagship or not, whose race has researched the
                            // anti-meteor system starts with missile jamming for as many turns as
                            // the tech's special value. The anticipatory combat tech below adds a
                            // modifier to matching ships the same way.
                            special = techType.GetData().specialAbility;
                            if ( ship.Side.Race.GetData().State.ResearchedTechs[techType] )
                            {
                                ship.TemporaryModifiers.Add( TemporaryShipModifierEntry.CreateWithTurnDuration( ShipModifierType.MissileJamming, (int)special.value ) );
                            }

                            //anticipatory combat in base combat
                            techType = TechType.AnticipatoryCombat;
                            special = techType.GetData().specialAbility;
                            if ( ship.Side.Race.GetData().State.ResearchedTechs[techType] )
                            {
                                ship.TemporaryModifiers.Add( TemporaryShipModifierEntry.CreateWithTurnDuration( ShipModifierType.MissileJamming, (int)special.value ) );
                            }
                        } );
                    }

                    World.Instance.CombatRandom.ReinitializeWithSeed( seed );
                    switch ( result.RelatedContract.TypeData.Type )
                    {
                        case ContractType.DefendPlanetFromSplinterFaction:
                            //special faction for destroying
                            ZenmevelRandomDrawBag<RaceType> raceBag = new ZenmevelRandomDrawBag<RaceType>();
                            // Splinter faction candidates are races that are piratical,
                            // spacefaring and not the parent node's owner. Six pirate armadas are
                            // seeded, with races drawn round-robin: the copied bag refills
                            // whenever it empties. With two candidates, each race is drawn three
                            // times and keeps a single side.
                            for ( RaceType type = RaceType.Acutian; type < RaceType.Length; type++ )
                            {
                                if ( type.GetData().IsNotPiratical
                                     || type.GetData().State.IsNotSpacefaring
                                     || type == result.RelatedContract.ParentNode.Owner.Type ) continue;
                                raceBag.AddItem( type, 1 );
                            }
                            if ( raceBag.GetHasItems() )
                            {
                                ZenmevelRandomDrawBag<RaceType> roundRobin = new ZenmevelRandomDrawBag<RaceType>();
                                roundRobin.CopyFrom( raceBag );
                                List<CombatSide> options = new List<CombatSide>();
                                for ( int i = 0; i < 6; i++ )
                                {
                                    if ( !roundRobin.GetHasItems() )
                                        roundRobin.CopyFrom( raceBag );
                                    RaceType type = roundRobin.PickRandomItemAndDoNotReplace( World.Instance.CombatRandom );
                                    CombatSide side = result.GetSideForRace( type );

                                    // An existing side for the race is reused, even a non-pirate
                                    // one. Every side used here gets the UsesPirateShips flag.
                                    if ( side == null )
                                        result.Sides.Add( side = CombatSide.Create( CombatSideType.Pirates, type ) );
                                    if ( !options.Contains( side ) )
                                        options.Add( side );
                                    side.ScenarioFlags[SideScenarioFlag.UsesPirateShips] = true;

                                    // Pirate armada power is three quarters of the race's average
                                    // base armada power, by integer division, with a minimum of
                                    // 10. Example: 30 gives 22, while 12 gives 9 and is raised to
                                    // 10.
                                    int armadaPower = type.GetData().State.GetAverageBaseArmadaPower() * 3 / 4;
                                    if ( armadaPower < 10 ) armadaPower = 10;
                                    // Each pirate armada is placed 5000 to 7000 from the first AI
                                    // start point, with its own pilot drawn from the side's race.
                                    ZenmevelPoint seedingPoint = firstAIStartCenter.GetRandomPointWithinDistance( World.Instance.CombatRandom, 5000, 7000 );
                                    PilotType usedPilot = PilotTypeData.GetRandomPilotTypeForRace( side.Race );
                                    Armada armada = World.Instance.CreateNewPirateArmada( armadaPower );
                                    result.SeedArmada( seedingPoint, armada, side, side.Race, usedPilot, true );
                                }
                                // Each distinct splinter side, in the order first drawn, becomes
                                // hostile to the player and the first AI side and neutral to every
                                // other side, other splinters included. The third side instead has
                                // a 10 percent chance of turning hostile to all sides. Later sides
                                // then reset their own stance toward it to neutral.
                                for ( int i = 0; i < options.Count; i++ )
                                {
                                    CombatSide side = options[i];
                                    if ( i == 2 && World.Instance.CombatRandom.Next( 0, 100 ) < 10 )
                                    {
                                        result.DoForSides( delegate(CombatSide other)
                                        {
                                            if ( side == other ) return;
                                            side.MakeHostileTo( other, SideAllegianceChangeReason.ContractDefendPlanetFromSplinterFaction );
                                            other.MakeHostileTo( side, SideAllegianceChangeReason.ContractDefendPlanetFromSplinterFaction );
                                        } );
                                    }
                                    else
                                    {
                                        result.DoForSides( delegate(CombatSide other)
                                        {
                                            if ( side == other ) return;
                                            if ( other.SideType == CombatSideType.Player || other == firstAISide )
                                            {
                                                side.MakeHostileTo( other, SideAllegianceChangeReason.ContractDefendPlanetFromSplinterFaction );
                                                other.MakeHostileTo( side, SideAllegianceChangeReason.ContractDefendPlanetFromSplinterFaction );
                                            }
                                            else
                                            {
                                                side.MakeNeutralTo( other, SideAllegianceChangeReason.ContractDefendPlanetFromSplinterFaction );
                                                other.MakeNeutralTo( side, SideAllegianceChangeReason.ContractDefendPlanetFromSplinterFaction );
                                            }
                                        } );
                                    }
                                }
                            }
                            break;
                        default:
                            if ( result.Scenario == ScenarioType.AttackPlanetaryDefensiveArmadas )
                            {
                                //the Feds are the ones getting attacked
                                if ( result.RelatedContract.RelatedFirstRace == RaceType.None ) break;
                                CombatSide otherSide = result.GetSideForRace( result.RelatedContract.RelatedFirstRace );
                                if ( otherSide == null ) break;
                                int armadasToSpawn = 1;
                                // Nodes are visited until one owned by the related first race is
                                // found. The counter is checked only at the start of each node, so
                                // the first such node seeds all of its defense armadas. Example:
                                // three armadas there take the counter to -2, and no further node
                                // adds any. A node with no armadas leaves the counter at 1 and the
                                // search continues.
                                World.Instance.DoForNodesMeeting( null, delegate(MetaMapNode node)
                                {
                                    if ( armadasToSpawn <= 0 ) return;
                                    if ( node.Owner.Type != result.RelatedContract.RelatedFirstRace ) return;
                                    for ( int i = 0; i < node.DefenseArmadas.Count; i++ )
                                    {
                                        Armada armada = node.DefenseArmadas[i];
                                        ZenmevelPoint seedingPoint = firstAIStartCenter.GetRandomPointWithinDistance( World.Instance.CombatRandom, 5000, 7000 );
                                        PilotType usedPilot = PilotTypeData.GetRandomPilotTypeForRace( otherSide.Race );
                                        result.SeedArmada( seedingPoint, armada, otherSide, otherSide.Race, usedPilot, true );
                                        armadasToSpawn--;
                                    }
                                } );
                            }
                            break;
                    }

                    World.Instance.CombatRandom.ReinitializeWithSeed( seed );
                }

                World.Instance.CombatRandom.ReinitializeWithSeed( seed );
            }


            //okay, now fleet strength is placed
            {
                // Roaming flagships are non-player flocks led by a flagship that has no assigned
                // constellation. They are moved relative to the average lead position of the other
                // non-player flocks.
                List<Ship> stoogingFlagships = new List<Ship>();
                result.DoForFlocks( delegate(Flock flock)
                {
                    Ship ship = flock.GetLeadShip();
                    if ( ship == null || !ship.Design.TypeData.IsFlagshipType ) return;
                    if ( flock.Side.SideType == CombatSideType.Player ) return; //we want them either super close to the player when they find their friendlies, or super close to friendlies when they find the player
                    if ( ship.GetAssignedConstellation() != null ) return;
                    stoogingFlagships.Add( ship );
                } );

                // Averages the lead-ship positions of non-player flocks that are not roaming
                // flagships.
                Vector2 averageLocationOfOtherFlocks = ZenmevelPoint.ZeroZeroPoint.ToVector2();
                int flockCount = 0;
                result.DoForFlocks( delegate(Flock flock)
                {
                    if ( flock.Side.SideType == CombatSideType.Player ) return;
                    Ship ship = flock.GetLeadShip();
                    if ( ship == null || stoogingFlagships.Contains( ship ) ) return;
                    averageLocationOfOtherFlocks.x += ship.WorldLocation.x;
                    averageLocationOfOtherFlocks.y += ship.WorldLocation.y;
                    flockCount++;
                } );

                // With no such flocks, the combat center stands in and the divisor becomes 1, so
                // the division below never uses zero.
                if ( flockCount <= 0 )
                {
                    flockCount = 1;
                    averageLocationOfOtherFlocks = Configuration.CombatCenter.ToVector2();
                }

                averageLocationOfOtherFlocks.x /= flockCount;
                averageLocationOfOtherFlocks.y /= flockCount;

                // Stores 72 candidate points, one every 5 degrees, each 2000 from that average.
                for ( int i = 0; i < 360; i += 5 )
                    result.RoamingFlagshipStoogingPoints.Add( averageLocationOfOtherFlocks.ToZenmevelPoint().GetPointAtAngleAndDistance( i, 2000 ) );

                ZenmevelRandomDrawBag<ZenmevelPoint> bag = new ZenmevelRandomDrawBag<ZenmevelPoint>();
                for ( int i = 0; i < stoogingFlagships.Count; i++ )
                {
                    Ship ship = stoogingFlagships[i];

                    // Each flagship draws one of the points without replacement, and the bag
                    // refills once all 72 are used. Only the point's direction is kept: the ship
                    // goes along that bearing at a scenario distance. That distance depends on
                    // whether constellations exist and whether its side is friendly to the player
                    // or to the constellation side. The ship is then set to StoogeAround.
                    if ( !bag.GetHasItems() )
                    {
                        for ( int j = 0; j < result.RoamingFlagshipStoogingPoints.Count; j++ )
                            bag.AddItem( result.RoamingFlagshipStoogingPoints[j], 1 );
                    }

                    ZenmevelPoint stooge = bag.PickRandomItemAndDoNotReplace( World.Instance.CombatRandom );

                    float angleFromCenterToArmada = averageLocationOfOtherFlocks.GetAngleToDegrees( stooge );
                    int useDistance;
                    if ( result.Constellations.Count <= 0 )
                    {
                        if ( ship.Side.GetIsFriendlyTowardsPlayer() )
                            useDistance = result.Scenario.GetData().StoogingFlagshipDistanceWhenNoConstellations_FriendToPlayer;
                        else
                            useDistance = result.Scenario.GetData().StoogingFlagshipDistanceWhenNoConstellations_EnemyToPlayer;
                    }
                    else
                    {
                        if ( ship.Side.GetIsFriendlyTowardsConstellationSide() )
                            useDistance = result.Scenario.GetData().StoogingFlagshipDistanceWhenConstellations_FriendToConstellationSide;
                        else
                            useDistance = result.Scenario.GetData().StoogingFlagshipDistanceWhenConstellations_EnemyToConstellationSide;
                    }


                    ship.SetWorldLocation( averageLocationOfOtherFlocks.GetPointAtAngleAndDistance( angleFromCenterToArmada, useDistance ).ToVector2() );
                    ship.Flock.Behavior = FlockBehaviorType.StoogeAround;
                }
            }

            World.Instance.CombatRandom.ReinitializeWithSeed( seed );

            //now do the de-conflicting stuff for trying to make sure there's not two ships exactly on top of each other
            {
                // Every ship except the player and drop zones is checked against all other
                // non-player ships. While any collision is reported, new points are tried around
                // the original position. The ring starts at 500 to 1000 and moves out by 500 after
                // every 10 failures, for up to 10000 tries. Example: after 20 failures, points lie
                // 1500 to 2000 away.
                int collisionAttemptsPerRadiusIncrease = 10;
                int radiusIncreaseEachTime = 500;
                result.DoForShips( delegate(Ship ship)
                {
                    if ( ship == result.PlayerShip ) return; //don't move the player in here
                    if ( ship.Design.TypeData.Type == ShipType.DropZone ) return; //explicitly designed to stack

                    int collisionAttemptsRemainingForThisIteration = collisionAttemptsPerRadiusIncrease;
                    int radius = radiusIncreaseEachTime;

                    int totalAttempts = 10000;
                    Vector2 originalPoint = ship.WorldLocation;
                    Vector2 seedPoint = ship.WorldLocation;
                    while ( totalAttempts > 0 )
                    {
                        bool hasHadCollision = false;
                        result.DoForShips( delegate(Ship otherShip)
                        {
                            if ( otherShip == result.PlayerShip ) return;
                            // The helper receives the candidate point, the other ship, a required
                            // distance of zero, and the ship being placed; a true result counts as
                            // a collision. Once a collision is found, the or-expression stops
                            // calling the helper.
                            hasHadCollision = hasHadCollision || result.Helper_AdjustSeedingLocationForRequiredDistanceFrom( false, seedPoint, otherShip, 0, ship );
                        } );

                        if ( !hasHadCollision )
                        {
                            // The ship moves only when a clear point is found; if every try fails,
                            // it stays at its original location.
                            if ( seedPoint != originalPoint )
                                ship.SetWorldLocation( seedPoint );
                            break; //we're done with this ship
                        }

                        totalAttempts--;
                        collisionAttemptsRemainingForThisIteration--;
                        if ( collisionAttemptsRemainingForThisIteration <= 0 )
                        {
                            collisionAttemptsRemainingForThisIteration = collisionAttemptsPerRadiusIncrease;
                            radius += radiusIncreaseEachTime;
                        }
                        seedPoint = originalPoint.GetRandomPointWithinDistance( World.Instance.CombatRandom, radius, radius + radiusIncreaseEachTime ).ToVector2();
                    }
                } );
            }

            //now player seeding, in a way that hopefully avoids collisions...
            if ( playerMustGoTo.x > 0 && playerMustGoTo.y > 0 )
                result.PlayerShip.SetWorldLocation( playerMustGoTo );
            else
            {
                // Reached only when no scenario pinned the player; the search below avoids both
                // allied and hostile ships.
                World.Instance.CombatRandom.ReinitializeWithSeed( seed );
                // Spawn anchors are ships that deploy at positive speed, render, and are not
                // hidden or disabled. Hostile outposts are never anchors, other hostile ships are
                // fallbacks, and non-hostile ships are preferred. When the scenario does not allow
                // spawning near others, both lists stay empty and placement goes straight to the
                // failsafe.
                List<Ship> alliedOrNeutralNonInvisibleSpawners = new List<Ship>();
                List<Ship> enemyNonInvisibleSpawners = new List<Ship>();

                //get things we can spawn right next to
                if ( result.Scenario.GetData().IsAllowedToSpawnNearAlliesOrEnemies )
                {
                    result.DoForShips(delegate (Ship ship)
                    {
                        if ( ship.Design.TypeData.DeploySpeedMultiplier <= 0 ) return;
                        if ( ship == result.PlayerShip ) return;
                        if ( ship.Design.TypeData.NeverRenders || ship.IsCompletelyHiddenAndDisabled ) return;
                        if ( ship.Side.GetIsHostileTowardsPlayer() )
                        {
                            if ( ship.Design.TypeData.IsOutpostCategory ) return;
                            enemyNonInvisibleSpawners.Add( ship );
                        }
                        else
                            alliedOrNeutralNonInvisibleSpawners.Add( ship );
                    } );
                }
                
                //so the player is starting adjacent to an allied or neutral or friendly fleet, we want to keep him oriented and don't want him drifting off
                bool hasSeededAlready = false;
                if ( alliedOrNeutralNonInvisibleSpawners.Count > 0 )
                {
                    // Anchors are shuffled and tried in turn, with 100 points each. Points lie 560
                    // to 620 from the anchor at a random angle, with 550 clearance passed to the
                    // collision helper, and the first clear point places the player.
                    Configuration.Randomize( alliedOrNeutralNonInvisibleSpawners, World.Instance.CombatRandom );
                    Ship spawner = null;
                    for ( int i = 0; i < alliedOrNeutralNonInvisibleSpawners.Count; i++ )
                    {
                        spawner = alliedOrNeutralNonInvisibleSpawners[i];

                        int iterationsPerSpawner = 100;
                        while ( iterationsPerSpawner > 0 && !hasSeededAlready )
                        {
                            Vector2 seedPoint = Mat.GetPointFromCircleCenterV( spawner.WorldLocation, World.Instance.CombatRandom.Next( 560, 620 ), World.Instance.CombatRandom.Next( 0, 360 ) );

                            bool hasHadCollision = false;
                            result.DoForShips(delegate (Ship ship)
                            {
                                //this method also checks for the player's overlap
                                hasHadCollision = hasHadCollision || result.Helper_AdjustSeedingLocationForRequiredDistanceFrom( hasSeededAlready, seedPoint, ship, 550, result.PlayerShip );
                            } );

                            if ( !hasHadCollision )
                            {
                                hasSeededAlready = true;
                                result.PlayerShip.SetWorldLocation( seedPoint );
                            }

                            iterationsPerSpawner--;
                        }
                        // Once any anchor succeeds, the outer loop stops and no further anchors
                        // are tried.
                        if ( hasSeededAlready ) break;
                    }
                }

                //fallback on enemies
                if ( !hasSeededAlready && enemyNonInvisibleSpawners.Count > 0 )
                {
                    // Hostile anchors work the same way but farther out: 860 to 1220 from the
                    // ship, with 800 clearance.
                    Configuration.Randomize( enemyNonInvisibleSpawners, World.Instance.CombatRandom );
                    Ship spawner = null;
                    for ( int i = 0; i < enemyNonInvisibleSpawners.Count; i++ )
                    {
                        spawner = enemyNonInvisibleSpawners[i];

                        int iterationsPerSpawner = 100;
                        while ( iterationsPerSpawner > 0 && !hasSeededAlready )
                        {
                            Vector2 seedPoint = Mat.GetPointFromCircleCenterV( spawner.WorldLocation, World.Instance.CombatRandom.Next( 860, 1220 ), World.Instance.CombatRandom.Next( 0, 360 ) );

                            bool hasHadCollision = false;
                            result.DoForShips(delegate (Ship ship)
                            {
                                //this method also checks for the player's overlap
                                hasHadCollision = hasHadCollision || result.Helper_AdjustSeedingLocationForRequiredDistanceFrom( hasSeededAlready, seedPoint, ship, 800, result.PlayerShip );
                            } );

                            if ( !hasHadCollision )
                            {
                                hasSeededAlready = true;
                                result.PlayerShip.SetWorldLocation( seedPoint );
                            }

                            iterationsPerSpawner--;
                        }
                        if ( hasSeededAlready ) break;
                    }
                }

                //failsafe
                if ( hasSeededAlready )
                {
                    //nothing else to do
                }
                else
                {
                    // Failsafe with constellations: points are drawn around the first
                    // constellation's center, starting at the largest constellation radius, and
                    // the distance grows by 5 per failure. Example: a largest radius of 1500
                    // reaches 2000 after 100 failures. After 10000 loops the last point is used
                    // anyway.
                    if ( result.Constellations.Count > 0 )
                    {
                        ZenmevelPoint point = result.Constellations[0].CentralPoint;
                        int distance = 0;
                        for (int i = 0; i < result.Constellations.Count; i++) {
                            if ( distance < result.Constellations[i].OverallRadius )
                                distance = result.Constellations[i].OverallRadius;
                        }
                        Vector2 seedPoint = point.GetRandomPointWithinDistance( World.Instance.CombatRandom, distance, distance ).ToVector2();

                        int loops = 0;
                        int rerollLimit = 10000;
                        while ( loops < rerollLimit )
                        {
                            loops++;

                            bool hasHadCollision = false;
                            for (int i = 0; i < result.Constellations.Count; i++)
                            {
                                Constellation constellation = result.Constellations[i];
                                // A point strictly inside any constellation's overall radius is a
                                // collision. The ship check runs only when the point is clear of
                                // every constellation.
                                if ( seedPoint.GetDistanceTo( constellation.CentralPoint, false ) < constellation.OverallRadius )
                                {
                                    hasHadCollision = true;
                                    break;
                                }
                            }

                            if ( !hasHadCollision )
                            {
                                result.DoForShips(delegate (Ship ship)
                                {
                                    hasHadCollision = hasHadCollision || result.Helper_AdjustSeedingLocationForRequiredDistanceFrom( hasSeededAlready, seedPoint, ship, 0, result.PlayerShip );
                                } );

                                if ( !hasHadCollision )
                                {
                                    break;
                                }
                            }

                            distance += 5;
                            seedPoint = point.GetRandomPointWithinDistance( World.Instance.CombatRandom, distance, distance ).ToVector2();
                        }
                        //note that if we fail, we just seed at the point where we've failed after it reached the hard cap;
                        //no point in hanging out for potentially thousands of attempts more just to save it
                        result.PlayerShip.SetWorldLocation( seedPoint );
                    }
                    else
                    {
                        int distance;
                        Vector2 averageLocation;

                        // Without constellations, the search starts from the average position and
                        // overall radius of the non-player ships. A collision widens the distance
                        // by 5, while a clear point with a non-positive coordinate is redrawn at
                        // the same distance. After 10000 tries the last point is used.
                        result.GetAverageLocationAndOverallRadiusOfNonPlayerShips( out distance, out averageLocation );

                        Vector2 seedPoint = ZenmevelPoint.ZeroZeroPoint.ToVector2();

                        //now we try and move it away from the current identified closest thing...
                        {
                            int rerollLimit = 10000;
                            for ( int i = 0; i < rerollLimit; i++ )
                            {
                                seedPoint = averageLocation.GetRandomPointWithinDistance( World.Instance.CombatRandom, distance, distance ).ToVector2();

                                bool hasHadCollision = false;
                                result.DoForShips(delegate (Ship ship)
                                {
                                    hasHadCollision = hasHadCollision || result.Helper_AdjustSeedingLocationForRequiredDistanceFrom( hasSeededAlready, seedPoint, ship, 0, result.PlayerShip );
                                } );

                                if ( hasHadCollision )
                                {
                                    distance += 5;
                                    continue;
                                }
                                if ( seedPoint.x > 0 && seedPoint.y > 0 )
                                {
                                    break;
                                }
                            }
                            result.PlayerShip.SetWorldLocation( seedPoint );
                        }
                    }
                }
            }



            //pass 3: remove such items as are exactly collided with each other
            {
                // Only ships with a positive turret seeding frequency are removed here, when
                // within the sum of both collision radii of a ship not already marked. Example: if
                // turrets A and B overlap, A sees B and is marked, then B skips A. Only A is
                // removed, unless B also overlaps something else.
                List<Ship> shipsToRemove = new List<Ship>();
                result.DoForShips( delegate(Ship ship)
                {
                    if ( ship.Design.TypeData.TurretWithSeedingFrequency <= 0 ) return;
                    bool foundCollision = false;
                    result.DoForShips( delegate( Ship otherShip )
                    {
                        if ( foundCollision ) return;
                        if ( otherShip == ship ) return;
                        if ( shipsToRemove.Contains( otherShip ) ) return;
                        int combinedRadius = ship.Design.TypeData.CollisionRadiusPositioning + otherShip.Design.TypeData.CollisionRadiusPositioning;
                        int distance = ship.GetDistanceTo( otherShip, false );

                        if ( distance > combinedRadius ) return;

                        foundCollision = true;
                    } );
                    if ( foundCollision ) shipsToRemove.Add( ship );
                } );
                // Ships are only marked during the scan and removed afterwards, so each removal
                // cannot change which ships the scan itself sees.
                for ( int i = 0; i < shipsToRemove.Count; i++ )
                    shipsToRemove[i].RemoveFromGame();
            }

            //Pass 4: Remove such items as are too close to the player at the beginning of the battle
            {
                List<Ship> shipsToRemove = new List<Ship>();
                result.DoForShips( delegate(Ship ship)
                {
                    // Hostile turrets and defensive goodies are removed if they would start with
                    // the player inside their largest weapon range plus 100, unless their type
                    // allows starting with the player in range. Example: a range of 800 removes
                    // such a ship within 900 of the player.
                    if ( ship.Design.TypeData.TurretWithSeedingFrequency <= 0 && !ship.Design.TypeData.IsDefensiveGoodie ) return;
                    if ( !ship.Side.GetIsHostileTowardsPlayer() ) return;
                    if ( ship.Design.TypeData.canStartWithPlayerInRange ) return;
                    int weaponRange = ship.GetLargestWeaponAttackRange() + 100;
                    int distance = ship.GetDistanceTo( result.PlayerShip, false );
                    if ( distance > weaponRange ) return;
                    shipsToRemove.Add( ship );
                } );
                for ( int i = 0; i < shipsToRemove.Count; i++ )
                    shipsToRemove[i].RemoveFromGame();

                result.DoForShips( delegate(Ship ship)
                {
                    // Mobile hostile ships too close to the player are pushed straight back along
                    // the player-to-ship bearing to the edge of the range. The range is the
                    // largest weapon range plus 100, or 3000 for spy probes if that is larger.
                    // Example: a weapon range of 900 gives 1000, so a ship 600 away ends up 1000
                    // away on the same bearing.
                    if ( ship.Design.TypeData.MaxSpeedMultiplier <= 0 ) return;
                    if ( !ship.Side.GetIsHostileTowardsPlayer() ) return;

                    int range = ship.Design.TypeData.IsSpyProbe ? 3000 : 0;
                    int weaponRange = ship.GetLargestWeaponAttackRange() + 100;
                    range = range > weaponRange ? range : weaponRange;
                    int distance = ship.GetDistanceTo( result.PlayerShip, false );
                    int distanceToEnsureMove = range - distance;
                    if ( distance > range ) return;

                    float backwardsAngle = result.PlayerShip.WorldLocation.GetAngleToDegrees( ship.WorldLocation );

                    ship.SetWorldLocation( result.PlayerShip.WorldLocation.GetPointAtAngleAndDistance( backwardsAngle, range ).ToVector2() );
                } );

                World.Instance.CombatRandom.ReinitializeWithSeed( seed );

                // Ships that deploy squadrons instantly do so here, after every repositioning
                // above has finished.
                result.DoForShips( delegate(Ship ship)
                {
                    if ( ship.Squadrons.Count <= 0 ) return;
                    if ( !ship.Design.TypeData.InstantlyDeploysSquadrons ) return;
                    ship.DeploySquadrons();
                } );

                // The starting radius is the greatest distance of any ship from the combat center.
                // It starts at 2800 for protection missions and at 0 otherwise, so it never falls
                // below that floor.
                result.OverallRadiusAtStart = 0;
                if ( result.Scenario.GetData().IsProtecctionMission ) //base protection missions
                    result.OverallRadiusAtStart = 2800;
                result.DoForShips( delegate(Ship ship)
                {
                    int distance = ship.WorldLocation.GetDistanceTo( Configuration.CombatCenter, false );
                    if ( result.OverallRadiusAtStart < distance )
                        result.OverallRadiusAtStart = distance;
                } );
            }

            World.Instance.CombatRandom.ReinitializeWithSeed( seed );

            {
                // Asteroid and ice chunk counts come from the location data, and each piece draws
                // a random type from its list.
                for ( int i = 0; i < result.Location.GetData().Asteroids; i++ )
                {
                    var debrisToUse = DebrisTypeData.Asteroids[World.Instance.CombatRandom.Next( 0, DebrisTypeData.Asteroids.Count )];

                    result.Helper_SeedDebris( debrisToUse, true );
                }

                for ( int i = 0; i < result.Location.GetData().IceChunks; i++ )
                {
                    var debrisToUse = DebrisTypeData.IceChunks[World.Instance.CombatRandom.Next( 0, DebrisTypeData.IceChunks.Count )];
                    result.Helper_SeedDebris( debrisToUse, true );
                }
                // IceChunkLevel counts every debris object whose type is an ice chunk, read back
                // from DebrisObjects after seeding.
                result.IceChunkLevel = 0;
                for ( int i = 0; i < result.DebrisObjects.Count; i++ ) if ( result.DebrisObjects[i].TypeData.IsIceChunk ) result.IceChunkLevel++;
            }

            World.Instance.CombatRandom.ReinitializeWithSeed( seed );


            // Beginning-of-combat logic runs only once every side, ship and debris piece is in
            // place, right after a fresh reseed.
            result.DoBeginningOfCombatLogic();

            World.Instance.CombatRandom.ReinitializeWithSeed( seed );


            // BackgroundImageName may already have been replaced by the location's special
            // background near the top.
            result.SetBackgroundImage();
            result.PreloadAllImages();
        }
    }
