using UnityEngine;
using Xunit;

/// <summary>
/// What the data of shots, debris, quests and evidence lets the rules do, in a quick-start game:
/// shots that stop the shots they meet, debris cleared past the edge of a fight, a won quest paying
/// its client's thanks, evidence giving leverage over a Burlust warlord.
/// </summary>
public class CombatAndQuestDataTests : IClassFixture<PoliticsTests.BackToMainMenu>
{
    /// <summary>
    /// In a practice fight against an Andor Suppressor, whose interceptor missiles hunt the player's
    /// shots, and a Velociter, whose sniper turret fires shots that destroy the shots they meet, a
    /// shot of the flagship's gun fired at either from 400 to 900 away is stopped on its way by the
    /// shot sent against it. The shots are fired as a ship's systems fire them and stepped as the
    /// fight steps them, a 60th of a second a step, with the fight's debris cleared out of their way.
    /// </summary>
    [Fact]
    public void InterceptorsAndShotDestroyingShotsStopTheShotsTheyMeet()
    {
        NewGame.InARunningGame();
        CombatEncounter combat = CombatTests.StartPractice( ( ShipType.AndorSuppressor, 1 ), ( ShipType.FlagshipVelociterB, 1 ) );
        ShipSystem gun = combat.PlayerShip.Systems.First( s => s.TypeData.Category == ShipSystemCategory.PlayerDirectedWeapon && !s.TypeData.ShotType.GetData().UsesInstaFireAnimation );
        // Asteroids or ice where the fight is held would stop the shots first.
        combat.DoForDebris( debris => debris.DoOnRemovalLogic() );
        combat.DebrisObjects.Clear();
        foreach ( ShipType defender in new[] { ShipType.AndorSuppressor, ShipType.FlagshipVelociterB } )
        {
            Ship enemy = combat.GetFirstShipMatching( ship => ship.Design.TypeData.Type == defender );
            ShipSystem defence = enemy.Systems.First( s => s.TypeData.InterceptsOtherShots || s.TypeData.ShotsDestroyOtherShots );
            Vector2 towardsPlayer = combat.PlayerShip.WorldLocation - enemy.WorldLocation;
            towardsPlayer /= Mathf.Sqrt( towardsPlayer.x * towardsPlayer.x + towardsPlayer.y * towardsPlayer.y );
            for ( int distance = 400; distance <= 900; distance += 100 )
            {
                Vector2 from = enemy.WorldLocation + towardsPlayer * distance;
                Shot shot = Fire( gun, from, enemy.WorldLocation );
                // The interceptor missile seeks the nearest hostile shot; the turret's shot flies at
                // the gun.
                Fire( defence, enemy.WorldLocation, defence.TypeData.InterceptsOtherShots ? enemy.WorldLocation : from );
                for ( int step = 0; step < 600 && combat.Shots.Contains( shot ); step++ )
                {
                    for ( int i = 0; i < combat.Shots.Count; i++ )
                        if ( combat.Shots[i].DoShotStepLogic( 1f / 60f ) )
                        {
                            combat.Shots[i].DoOnRemovalLogic();
                            combat.Shots.RemoveAt( i-- );
                        }
                }
                Assert.True( shot.HasBeenIntercepted, defence.TypeData.Type + " let a shot from " + distance + " away pass" );
                combat.Shots.Clear();
            }
        }
        NewGame.QuitToMainMenu();
    }

    /// <summary>
    /// In a practice fight, space junk and ice drifted past the despawn radius are cleared on the
    /// fight's next step (no longer counting towards the junk cap); an asteroid, which is never
    /// spawned again, stays.
    /// </summary>
    [Fact]
    public void JunkAndIcePastTheDespawnRadiusAreCleared()
    {
        NewGame.InARunningGame();
        CombatEncounter combat = CombatTests.StartPractice( ( ShipType.Claymore, 1 ) );
        ZenmevelPoint outside = Configuration.CombatCenter.Offset( combat.GetEffective_CombatDebrisDespawnSpawnEndRadius() + 100, 0 );
        Debris junk = Debris.Create( DebrisTypeData.SpaceJunks[0].Type, outside, null, false );
        Debris ice = Debris.Create( DebrisTypeData.IceChunks[0].Type, outside.Offset( 0, 600 ), null, false );
        Debris asteroid = Debris.Create( DebrisTypeData.Asteroids[0].Type, outside.Offset( 0, -600 ), null, false );
        for ( int i = 0; i < combat.DebrisObjects.Count; i++ )
            if ( combat.DebrisObjects[i].DoDebrisStepLogic( 1f / 60f ) )
            {
                combat.DebrisObjects[i].DoOnRemovalLogic();
                combat.DebrisObjects.RemoveAt( i-- );
            }
        Assert.DoesNotContain( junk, combat.DebrisObjects );
        Assert.DoesNotContain( ice, combat.DebrisObjects );
        Assert.Contains( asteroid, combat.DebrisObjects );
        NewGame.QuitToMainMenu();
    }

    /// <summary>
    /// A freighter's distress call, accepted as the quest's OK button does, and its fight won (the
    /// pirates destroyed as they come, once the fight has begun): the client race thanks the player
    /// with influence and Federation points, and the player is paid.
    /// </summary>
    [Fact]
    public void AWonQuestPaysItsClientsThanks()
    {
        NewGame.InARunningGame();
        Quest quest = null;
        for ( int i = 0; i < 20 && quest == null; i++ )
            quest = Quest.TryToBlindlyCreate( QuestType.FreighterDistressCall );
        Assert.NotNull( quest );
        World.Instance.CurrentQuests.Add( quest );
        RaceState client = quest.ClientRace.GetData().State;
        float thanks = Thanks( client );
        int points = client.CurrentFederationPoints;
        float credit = World.Instance.Credit;

        Assert.True( quest.StartCombatFromQuest() );
        for ( int i = 0; i < 3000 && World.Instance.CurrentCombat == null; i += GameSession.PopupGuardHolds() ? 0 : 1 )
        {
            NewGame.DismissWindows();
            GameSession.RunFrames( 1 );
        }
        CombatEncounter combat = World.Instance.CurrentCombat;
        Assert.NotNull( combat );
        Assert.Same( quest, combat.RelatedContract.RelatedQuest );
        ContractConclusionType conclusion = ContractConclusionType.NotConcluded;
        NewGame.PlayFirstBattle( () =>
        {
            if ( World.Instance.CurrentCombat == null || combat.CurrentTurn < 2 )
                return false;
            combat.DoForSides( side =>
            {
                if ( !side.GetIsHostileTowardsPlayer() )
                    return;
                side.DoForShips( ship => ship.TakeDamage( ship.GetCurrentHullStrength(), null, null, true, false ) );
                side.CheckForRemovedOrDestroyedObjects();
            } );
            conclusion = World.Instance.CurrentCombat.GetCombatConclusion();
            return false;
        } );
        Assert.Equal( ContractConclusionType.Won, conclusion );
        Assert.Null( World.Instance.CurrentCombat );

        QuestTypeData data = QuestType.FreighterDistressCall.GetData();
        Assert.True( Thanks( client ) > thanks, "thanks " + thanks + " to " + Thanks( client ) );
        Assert.True( client.CurrentFederationPoints >= points + data.FederationPointsToGainWithClientRace );
        Assert.True( World.Instance.Credit >= credit + data.CreditToGainOnWin );
    }

    /// <summary>
    /// At the Burlust homeworld, gossip bought from the Burlusts is used to blackmail their prime
    /// warlord through the deal the planet offers: the evidence is spent and the player's leverage
    /// over the warlord grows.
    /// </summary>
    [Fact]
    public void BlackmailWithBoughtGossipGivesLeverageOverTheWarlord()
    {
        NewGame.InARunningGame();
        MetaMapNode burlusts = PoliticsTests.SpacefaringAndDockedAt( RaceType.Burlust );
        World.Instance.Credit = 100000;
        PoliticsTests.Take( PoliticsTests.Offered( burlusts, ContractType.Burlust_BuyGossip ) );
        EvidenceType evidence = EvidenceType.None + 1;
        while ( World.Instance.PlayerEvidenceItems[evidence] <= 0 )
            evidence++;
        Alien warlord = burlusts.GetPrimeBurlustWarlord();
        int leverage = warlord.Leverage;

        PoliticsTests.Take( PoliticsTests.Offered( burlusts, ContractType.Burlust_BlackmailPrimaryWarlord ), use => use.RelatedEvidenceType = evidence );
        Assert.Equal( 0, World.Instance.PlayerEvidenceItems[evidence] );
        Assert.True( warlord.Leverage > leverage, evidence + " moved the leverage from " + leverage + " to " + warlord.Leverage );
    }

    /// <summary>
    /// A shot of the system from the point toward the other, as ShipSystem.ActuallyFireSalvo fires
    /// one aimed at a point; toward the point it starts from, the shot seeks its target itself.
    /// </summary>
    private static Shot Fire( ShipSystem System, Vector2 From, Vector2 Toward )
    {
        Shot shot = Shot.Create( System.TypeData.ShotType, System.ParentShip.Side );
        shot.SetWorldLocation( From );
        shot.Origin = System;
        if ( From != Toward )
            shot.CurrentAngleRadians = Mat.DegreesToRadiansD( From.ToZenmevelPoint().GetAngleToDegrees( Toward.ToZenmevelPoint() ) );
        shot.AttackPower = System.GetAttackPower( false );
        shot.RangeToLive = System.GetAttackRange( RangeCheckType.BulletLifespan, false ) * System.TypeData.RangeToLiveMultiplier;
        shot.RangeToNotCollideWithDebris = 100;
        World.Instance.CurrentCombat.Shots.Add( shot );
        return shot;
    }

    /// <summary>The influence a race gives for answering its call for help (or, in a hostile alliance, for help at all).</summary>
    private static float Thanks( RaceState Race )
    {
        return Race.InfluenceFactors[InfluenceFactorType.AnsweredOurCallForHelp] + Race.InfluenceFactors[InfluenceFactorType.HelpedUsDespiteOurBeingInAHostileAlliance];
    }
}
