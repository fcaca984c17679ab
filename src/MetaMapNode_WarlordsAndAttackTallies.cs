/*
 * Runs per-node simulation rules for one map node: Acutian industry scoring and CEO quorums,
 * Burlust warlord lookup and succession, prisoner escapes and deaths, defense armada bookkeeping,
 * budget weighting under attack, attack effects, and the home-fleet click action. Its central job
 * is a three-phase under-attack tally. DoUpdateUnderAttackCount_PreLoopLogic clears each node's
 * accumulators. DoUpdateUnderAttackCount_InLoopLogic lets each fleet node push its armadas'
 * strength onto the nodes it attacks or defends. DoUpdateUnderAttackCount_PostLoopLogic then
 * decides whether troops can land. The tempStatic_ collections are shared scratch storage, so each
 * method that uses one clears it before filling it.
 */
using UnityEngine;
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;

public partial class MetaMapNode {
    /// <summary>
    /// Sums benefit times count over every building type tied to the given industry. For example,
    /// two buildings of a type with benefit 3 plus one of a type with benefit 5 give 11. Types tied
    /// to other industries add nothing, so an industry with no buildings scores 0.
    /// </summary>
    public int GetAcutianIndustryValue( AcutianIndustryType Type ) {
        int valueSoFar = 0;
        for ( NodeBuildingType Building = NodeBuildingType.SolarShield; Building < NodeBuildingType.Length; Building++ ) {
            if ( Building.GetData().RelatedAcutianIndustry != Type )
                continue;
            valueSoFar += Building.GetData().AcutianIndustryBenefit * this.Buildings[Building];
        }
        return valueSoFar;
    }

    /// <summary>
    /// Nodes whose owner is betrayal-controlled or Obscura-invaded are left untouched. Otherwise
    /// the node gains three buildings, each of a random type belonging to a randomly chosen
    /// industry.
    /// </summary>
    public void DoAcutianTakeoverLogic() {
        if ( this.Owner.State.IsBetrayalControlledRace || this.Owner.State.IsObscuraInvadedRace )
            return;
        // The industry pool is shared static storage and is cleared before use. It is not refilled
        // between the three attempts, so pick-without-replacement gives three different
        // industries.
        tempStatic_DoAcutianTakeoverLogic_Industries.Clear();
        for ( AcutianIndustryType Industry = AcutianIndustryType.Transportation; Industry < AcutianIndustryType.Length; Industry++ )
            tempStatic_DoAcutianTakeoverLogic_Industries.AddItem( Industry, 1 );
        for ( int attempt = 0; attempt < 3; attempt++ ) {
            AcutianIndustryType randomIndustry = tempStatic_DoAcutianTakeoverLogic_Industries.PickRandomItemAndDoNotReplace( Configuration.PermanentRandom );

            // The building pool depends on the industry just drawn, so it is rebuilt on every
            // attempt.
            tempStatic_DoAcutianTakeoverLogic_Buildings.Clear();
            for ( NodeBuildingType Building = NodeBuildingType.SolarShield; Building < NodeBuildingType.Length; Building++ ) {
                if ( Building.GetData().RelatedAcutianIndustry == randomIndustry )
                    tempStatic_DoAcutianTakeoverLogic_Buildings.AddItem( Building, 1 );
            }
            this.Buildings[tempStatic_DoAcutianTakeoverLogic_Buildings.PickRandomItemAndDoNotReplace( Configuration.PermanentRandom )]++;
        }
    }

    /// <summary>
    /// Ranks every industry by GetAcutianIndustryValue and keeps CEOs only for the top three. A CEO
    /// whose industry falls out of the top three is killed and removed. A new CEO is created for
    /// each top-three industry that lacks one. The method then schedules the next quorum.
    /// </summary>
    public void DoAcutianIndustryQuorum() {
        if ( this.Owner.State.IsBetrayalControlledRace || this.Owner.State.IsObscuraInvadedRace )
            return;

        tempStatic_DoAcutianIndustryQuorum.Clear();
        AcutianIndustryType Industry = AcutianIndustryType.Transportation;
        for ( ; Industry < AcutianIndustryType.Length; Industry++ )
            tempStatic_DoAcutianIndustryQuorum.Add( Industry );

        // Right is compared to Left so the list sorts in descending value order. Both values are
        // recomputed on each comparison. List.Sort is not stable, so industries with equal value
        // may end up in either order.
        tempStatic_DoAcutianIndustryQuorum.Sort( delegate ( AcutianIndustryType Left, AcutianIndustryType Right ) {
            return this.GetAcutianIndustryValue( Right ).CompareTo( this.GetAcutianIndustryValue( Left ) );
        } );

        for ( int i = 0; i < this.AcutianCEOs.Count; i++ ) {
            Alien CEO = this.AcutianCEOs[i];
            // A CEO survives only if its industry sits at rank index 0, 1 or 2 after the sort.
            if ( !tempStatic_DoAcutianIndustryQuorum.Contains( CEO.AcutianCEOIndustry ) || 
                    tempStatic_DoAcutianIndustryQuorum.IndexOf( CEO.AcutianCEOIndustry ) > 2 ) {
                CEO.EnsureIsDead();
                // Stepping i back makes the loop re-examine the element that has shifted into the
                // removed slot.
                this.AcutianCEOs.RemoveAt( i-- );
            }
        }

        // Reads the three highest-ranked industries, so the node always ends with one CEO per
        // top-three industry.
        for ( int i = 0; i < 3; i++ ) {
            AcutianIndustryType topIndustry = tempStatic_DoAcutianIndustryQuorum[i];
            if ( !this.GetHasAcutianCEOForIndustry( topIndustry ) ) {
                Alien CEO = Alien.CreateNewOnServerOnly( RaceType.Acutian, this );
                CEO.AcutianCEOIndustry = topIndustry;
                this.AcutianCEOs.Add( CEO );
            }
        }

        // The delay is drawn from the 70 to 120 month range on every quorum.
        this.MonthsUntilNextAcutianIndustryQuorum = Configuration.PermanentRandom.NextInclus( 70, 120 );
    }

    /// <summary>
    /// Returns the first warlord flagged as prime, or null when none is flagged or the list is
    /// empty.
    /// </summary>
    public Alien GetPrimeBurlustWarlord() {
        for ( int i = 0; i < this.BurlustWarlords.Count; i++ ) {
            if ( this.BurlustWarlords[i].BurlustIsPrimeWarlord )
                return this.BurlustWarlords[i];
        }
        return null;
    }

    /// <summary>
    /// Returns the earliest non-prime warlord in list order, or null if every warlord is prime.
    /// </summary>
    public Alien GetFirstNonPrimeBurlustWarlord() {
        for ( int i = 0; i < this.BurlustWarlords.Count; i++ ) {
            if ( !this.BurlustWarlords[i].BurlustIsPrimeWarlord )
                return this.BurlustWarlords[i];
        }
        return null;
    }

    /// <summary>
    /// Found is set when the first non-prime warlord is met, and the next non-prime one is
    /// returned. For example, with [prime, A, B] the result is B; with [prime, A] it is null.
    /// </summary>
    public Alien GetSecondNonPrimeBurlustWarlord() {
        bool Found = false;
        for ( int i = 0; i < this.BurlustWarlords.Count; i++ ) {
            if ( !this.BurlustWarlords[i].BurlustIsPrimeWarlord ) {
                if ( Found )
                    return this.BurlustWarlords[i];
                Found = true;
            }
        }
        return null;
    }

    public bool GetHasAcutianCEOForIndustry( AcutianIndustryType Type ) {
        for ( int i = 0; i < this.AcutianCEOs.Count; i++ ) {
            if ( this.AcutianCEOs[i].AcutianCEOIndustry == Type )
                return true;
        }
        return false;
    }

    /// <summary>
    /// Always records the death consequence, including when only predicting. When predicting, the
    /// influence calls receive DoPredictionOnly, and the list, the alien and the turmoil are left
    /// untouched. For a real death of a listed warlord, the warlord is replaced so the warlord
    /// count stays the same. If the dead warlord was prime, prime status passes to a random
    /// survivor, or to the replacement when no survivors are left.
    /// </summary>
    public void DoBurlustWarlordDeathLogic( Alien Warlord, bool WasAssassination, bool WasDuel, bool WasFromInternalWar,
            bool DoPredictionOnly ) {
        Contract.AddConsequence( ConsequenceType.AlienDied, DoPredictionOnly, Warlord.Name );
        // Influence shifts and the murderer logic apply only when the warlord belongs to this
        // node's list. Killing and turmoil apply to any warlord passed in.
        if ( this.BurlustWarlords.Contains( Warlord ) ) {
            if ( !DoPredictionOnly ) {
                this.BurlustWarlords.Remove( Warlord );
                bool SpawnAsPrime = false;
                if ( Warlord.BurlustIsPrimeWarlord ) {
                    if ( this.BurlustWarlords.Count > 0 )
                        this.BurlustWarlords[Configuration.PermanentRandom.Next( 0, this.BurlustWarlords.Count )].BurlustIsPrimeWarlord = true;
                    else
                        SpawnAsPrime = true;
                }
                // A replacement spawns whether or not the dead warlord was prime.
                Alien NewWarlord = Alien.CreateNewOnServerOnly( RaceType.Burlust, this );
                if ( SpawnAsPrime )
                    NewWarlord.BurlustIsPrimeWarlord = true;
                this.BurlustWarlords.Add( NewWarlord );
            }
            if ( WasAssassination ) {
                this.Owner.State.ShiftInfluence( InfluenceFactorType.KillingOurWarlords, 50, DoPredictionOnly );
                World.Instance.DoScaryMurdererAndImpressiveMurdererLogic( RaceType.Burlust, DoPredictionOnly );
            } else if ( WasDuel )
                this.Owner.State.ShiftInfluence( InfluenceFactorType.DuellingOurWarlords, 50, DoPredictionOnly );
        }
        if ( !DoPredictionOnly ) {
            Warlord.EnsureIsDead();
            if ( !WasFromInternalWar ) {
                float turmoilFactor;
                if ( WasAssassination )
                    turmoilFactor = 4;
                else if ( WasDuel )
                    turmoilFactor = 3;
                else
                    turmoilFactor = 1;
                // The dead warlord keeps its prime flag, because only survivors or the newcomer
                // are promoted. This test therefore still reflects its rank.
                if ( !Warlord.BurlustIsPrimeWarlord )
                    turmoilFactor /= 2; //but it's only half as big a deal to those who don't serve directly under that warlord
                // Worked values: an assassinated prime gives 4 × 20 = 80 months, a non-prime
                // killed in a duel gives 1.5 × 20 = 30, and any other non-prime death gives 0.5 ×
                // 20 = 10.
                this.Owner.State.RemainingMonthsOfBurlustTurmoil += Mathf.FloorToInt( turmoilFactor * 20f );//no fracitional turmoil
                // Called after the turmoil months change, so the multipliers are recalculated with
                // the new turmoil value.
                this.Owner.State.RecalculateHullAndShieldMultipliers( false );
            }
        }
    }

    /// <summary>
    /// Converts one prisoner of Race into a resistance fighter. The method does nothing when that
    /// race has no prisoners left. Burlust owners are impressed by the escape, while every other
    /// owner is annoyed, each by 0.1 toward Race.
    /// </summary>
    public void DoOnePOWEscape( RaceType Race ) {
        if ( this.MinorityPopulation[Race][MinorityPopulationType.Prisoner] <= 0 )
            return;
        this.MinorityPopulation[Race][MinorityPopulationType.Prisoner]--;
        this.MinorityPopulation[Race][MinorityPopulationType.ResistanceFighter]++;

        if ( this.Owner.Type == RaceType.Burlust ) {
            this.Owner.State.ShiftAttitude( Race, AttitudeFactorType.ImpressedByEscapingPOWs, 0.1f, false );
        } else {
            this.Owner.State.ShiftAttitude( Race, AttitudeFactorType.AnnoyedAtEscapingPOWs, 0.1f, false );
        }
    }

    /// <summary>
    /// Removes one prisoner of Race. Race-level reactions happen only when the prisoner is not of
    /// the owner's own race. The victim race grows angry by 1. Andor and Skylaxian are disgusted by
    /// 0.1 unless the owner is Andor, Peltian or Skylaxian. Burlust is impressed by 0.1 unless it
    /// is the owner or the victim.
    /// </summary>
    public void DoOnePOWDeath( RaceType Race ) {
        if ( this.MinorityPopulation[Race][MinorityPopulationType.Prisoner] <= 0 )
            return;
        this.MinorityPopulation[Race][MinorityPopulationType.Prisoner]--;

        if ( Race != this.Owner.Type ) {
            RaceTypeExtensionMethods.GetData( Race ).State.ShiftAttitude( this.Owner.Type, AttitudeFactorType.AngryAtPOWDeaths, 1, false );
            switch ( this.Owner.Type ) {
                case RaceType.Andor:
                case RaceType.Peltian:
                case RaceType.Skylaxian:
                    break;
                default:
                    // A race that was the victim is skipped here because it already took the
                    // larger anger shift above. For example, with a Burlust owner and an Andor
                    // prisoner, Andor gets anger 1, Skylaxian gets disgust 0.1, and Andor gets no
                    // separate disgust.
                    if ( Race != RaceType.Andor )
                        RaceTypeExtensionMethods.GetData( RaceType.Andor ).State.ShiftAttitude( this.Owner.Type, AttitudeFactorType.DisgustedAtWarCrimes, 0.1f, false );
                    if ( Race != RaceType.Skylaxian )
                        RaceTypeExtensionMethods.GetData( RaceType.Skylaxian ).State.ShiftAttitude( this.Owner.Type, AttitudeFactorType.DisgustedAtWarCrimes, 0.1f, false );
                    break;
            }
            //not to rub it in, but burlust approves
            if ( this.Owner.Type != RaceType.Burlust && Race != RaceType.Burlust )
                RaceTypeExtensionMethods.GetData( RaceType.Burlust ).State.ShiftAttitude( this.Owner.Type, AttitudeFactorType.ImpressedByWarCrimes, 0.1f, false );
        }
    }

    /// <summary>
    /// Any category other than the two non-prime ones falls back to the prime warlord.
    /// </summary>
    public Alien GetWarlordForCategory( ContractCategory Category ) {
        switch ( Category ) {
            case ContractCategory.Political_PrimeWarlord:
                return this.GetPrimeBurlustWarlord();
            case ContractCategory.Political_FirstNonPrimeWarlord:
                return this.GetFirstNonPrimeBurlustWarlord();
            case ContractCategory.Political_SecondNonPrimeWarlord:
                return this.GetSecondNonPrimeBurlustWarlord();
            default:
                return this.GetPrimeBurlustWarlord();
        }
    }

    /// <summary>
    /// A missing warlord, such as no second non-prime, counts as 0 leverage.
    /// </summary>
    public int GetLeverageForCategory( ContractCategory Category ) {
        Alien AssociatedWarlord = this.GetWarlordForCategory( Category );
        if ( AssociatedWarlord == null )
            return 0;
        return AssociatedWarlord.Leverage;
    }

    /// <summary>
    /// Takes the maximum over the three warlord slots. The running value starts at 0, so
    /// all-negative or absent leverage returns 0.
    /// </summary>
    public int GetHighestLeverage() {
        int highest = 0;
        int thisLeverage = this.GetLeverageForCategory( ContractCategory.Political_PrimeWarlord );
        if ( thisLeverage > highest )
            highest = thisLeverage;

        thisLeverage = this.GetLeverageForCategory( ContractCategory.Political_FirstNonPrimeWarlord );
        if ( thisLeverage > highest )
            highest = thisLeverage;

        thisLeverage = this.GetLeverageForCategory( ContractCategory.Political_SecondNonPrimeWarlord );
        if ( thisLeverage > highest )
            highest = thisLeverage;

        return highest;
    }
    
    /// <summary>
    /// Checks image sources in a fixed priority order: the type's non-planet image, then the
    /// override image, then the special image. A destroyed planet without any of these uses 80, and
    /// anything else returns 0.
    /// </summary>
    public int GetEffectiveRadius() {
        if ( TypeData.NonPlanetNodeImageType != NodeImageType.None )
            return TypeData.NonPlanetNodeImageType.GetData().Radius;
        else if ( OverrideImageType != NodeImageType.None )
            return OverrideImageType.GetData().Radius;
        else if ( SpecialImageType != NodeImageType.None )
            return SpecialImageType.GetData().Radius;
        else if ( TypeData.IsDestroyedPlanet )
            return 80;
        else
            return 0;
    }

    public void SetDestinationOffset(float X, float Y) {
        this.DestinationOffset.x = X;
        this.DestinationOffset.y = Y;
    }
    public void SetDestinationOffsetX(float X) {
        this.DestinationOffset.x = X;
    }
    public void SetDestinationOffsetY(float Y) {
        this.DestinationOffset.y = Y;
    }

    /// <summary>
    /// Setting the same destination is a no-op. HQ nodes jump straight to the target's location and
    /// recompute their bounds without storing a Destination. Every other node stores the target,
    /// clears its offset, and picks a fresh random offset around it.
    /// </summary>
    public void SetDestination( MetaMapNode NewDestination ) {
        if ( NewDestination == this.Destination )
            return;
        if ( this.TypeData.IsHQNode ) {
            //special case, as this is a dispatch
            this.Location = NewDestination.Location;
            this.SetMetaMapBounds();
        } else {
            this.Destination = NewDestination;
            this.SetDestinationOffset( 0, 0 );
            this.PickRandomDestinationOffset();
        }
    }

    /// <summary>
    /// Only node types with on-movement profiles emit anything. The game-time delta is added to
    /// accumulatedOnMovementSeconds, which is passed by ref to each profile in turn. Profiles that
    /// stay relative to the entity get a position of just the offset. The others get the node's
    /// rounded world position.
    /// </summary>
    public void EmitOnMovementParticleEffects() {
        if ( this.TypeData.OnMovementNonSimEffectSpawningProfiles != null ) {
            int xOffset = 0;

            // Runs before the loop because useHSV and nextHueShift are passed into every
            // CreateEffect call.
            this.SetHueVariables();

            float gameDeltaTime = World.Instance.GetGameDeltaTime( true );
            this.accumulatedOnMovementSeconds += gameDeltaTime;

            NonSimEffectSpawningProfile Profile;
            for ( int i = 0; i < this.TypeData.OnMovementNonSimEffectSpawningProfiles.Count; i++ ) {
                Profile = this.TypeData.OnMovementNonSimEffectSpawningProfiles[i];
                if ( Profile.ShouldStayRelativeToEntity )
                    Profile.CreateEffect( null, ZenmevelPoint.Create( xOffset, 0 ), 0, 0f, ref this.accumulatedOnMovementSeconds, true, this.useHSV, this.nextHueShift, gameDeltaTime );
                else
                    Profile.CreateEffect( null, ZenmevelPoint.Create( Mathf.RoundToInt( this.Location.x ) + xOffset, Mathf.RoundToInt( this.Location.y ) ), 0, 0f, ref this.accumulatedOnMovementSeconds, false, this.useHSV, this.nextHueShift, gameDeltaTime );
            }
        }
    }

    /// <summary>
    /// Adds ArmadaCount pirate armadas, each created with the same ForcePower, through
    /// AddDefenseArmada so each one is parented and named.
    /// </summary>
    public void PopulateAsPirateEsqueFleet( int ArmadaCount, int ForcePower ) {
        for ( int i = 0; i < ArmadaCount; i++ )
            this.AddDefenseArmada( World.Instance.CreateNewPirateArmada( ForcePower ) );
    }

    /// <summary>
    /// Only real planets are sampled. Each RCI bar gets one point per call, and destroyed planets
    /// record -100 instead of a computed value. Each history keeps at most 3000 points, with the
    /// oldest dropped first.
    /// </summary>
    public void RecordHistoricalData() {
        if ( this.PlanetTypeData == null || this.PlanetTypeData.Type == PlanetType.None )
            return;

        for ( RCIBarType i = 0; i < RCIBarType.Length; i++ ) {
            if ( this.TypeData.IsDestroyedPlanet )
                this.HistoricalRCIData[i].Add( HistoricalDataPoint.Create( -100 ) );
            else
                this.HistoricalRCIData[i].Add( HistoricalDataPoint.Create( Mathf.RoundToInt( this.GetRCIImpact(i, RCIImpact.DisplayOnly_LiteralValue) ) ) );

            while ( this.HistoricalRCIData[i].Count > 3000 )
                this.HistoricalRCIData[i].RemoveAt( 0 );
        }
    }

    /// <summary>
    /// The Contains check keeps the list free of duplicates. Parenting and naming still run on
    /// every call, so re-adding an armada is harmless.
    /// </summary>
    public void AddDefenseArmada( Armada NewDefenseArmadas ) {
        if ( !this.DefenseArmadas.Contains( NewDefenseArmadas ) )
            this.DefenseArmadas.Add( NewDefenseArmadas );
        NewDefenseArmadas.ParentNode = this;
        NewDefenseArmadas.AssignNameIfHasNone();
    }
    public void AddDefenseShipRange( List<Armada> NewDefenseArmadas ) {
        for ( int i = 0; i < NewDefenseArmadas.Count; i++ )
            this.AddDefenseArmada( NewDefenseArmadas[i] );
    }
    
    public bool HasPlayerInformant {
        get {
            // Observer mode acts as having an informant at every node.
            return this._hasPlayerInformant || World.Instance.ObserverMode;
        }
    }

    /// <summary>
    /// Non-dockable nodes use radius 1, so they still show a tiny marker.
    /// </summary>
    public void DebugRenderCollisionRanges( UnityRenderer R) {
        int Radius = 1;
        if ( this.TypeData.IsDockableNode )
            Radius = this.GetEffectiveRadius();
        this.Helper_DrawDebugCollisionCircle( R, Radius, ColorMath.LightBlue );
    }

    private void Helper_DrawDebugCollisionCircle( UnityRenderer R, int Radius, Color color ) {
        // The circle image is drawn relative to a 150 base, so the ratio scales it to the
        // requested radius. For example, radius 75 at zoom 2 gives 0.5 × 2 = 1.0.
        float ratio = (float)Radius / 150f;
        ratio *= Game.Instance.Zoom;
        ZenmevelPoint point = Game.Instance.PointToCursor( this.Location.ToZenmevelPoint() );
        DrawLayer Layer = DrawLayer.MetaMapNodeOverlayData_Low_BySeries;
        if ( this.GetShouldRenderIconsHigh() )
            Layer = DrawLayer.MetaMapNodeOverlayData_High_BySeries;
        R.DrawImageScaled( Circle.Circle150.Image, point.X, point.Y, color, ShaderType.Normal, Circle.RotationDegreesFloatNonSim, 0, ratio, DrawFrom.CenterScreen, Layer );
    }
    /// <summary>
    /// Totals the armadas' base power. CalculateCanLandTroops compares this against its threshold
    /// of 50.
    /// </summary>
    public int GetTotalBaseDefensiveArmadaPower() {
        int ToReturn = 0;
        for ( int i = 0; i < this.DefenseArmadas.Count; i++ )
            ToReturn += this.DefenseArmadas[i].BasePowerLevel;
        return ToReturn;
    }
    /// <summary>
    /// Totals effective power, which CalculateCanLandTroops uses once base power reaches 50.
    /// </summary>
    public int GetTotalEffectiveDefensiveArmadaPower() {
        int ToReturn = 0;
        for ( int i = 0; i < this.DefenseArmadas.Count; i++ ) {
            ToReturn += this.DefenseArmadas[i].GetEffectivePowerLevel();
        }
        return ToReturn;
    }

    public float GetTotalStrengthForAutoresolve() {
        float ToReturn = 0;
        for ( int i = 0; i < this.DefenseArmadas.Count; i++ )
            ToReturn += this.DefenseArmadas[i].GetCurrentStrengthForAutoresolve();
        return ToReturn;
    }

    public int GetCountOfActiveModifiersOfType( MetagameModifierType Type ) {
        int Count = 0;
        for ( int i = 0; i < this.Modifiers.Count; i++ ) {
            if ( this.Modifiers[i].Modifier == Type )
                Count++;
        }
        return Count;
    }

    /// <summary>
    /// Starts from the stored share for the category. While under overwhelming attack and not
    /// betrayal-controlled, the stored shares are replaced by fixed values that favour rebuilding
    /// defenses. Otherwise a node with no armadas folds its improvement share into construction.
    /// Each BudgetEffectiveness_Penalty_10 modifier then multiplies the result by 0.9. For example,
    /// construction 0.2 plus improvement 0.1 with one penalty gives 0.3 × 0.9 = 0.27.
    /// </summary>
    public float GetEffectiveBudgetPercentage( PlanetaryBudgetCategory Category ) {
        float toReturn = this.BudgetPercentages[Category];


            if ( this.WasUnderOverwhelmingAttackOnLastCheck && !this.Owner.State.IsBetrayalControlledRace ) {
                switch ( Category ) {
                    case PlanetaryBudgetCategory.ArmadaConstruction:
                        //we concentrate on rebuilding our defenses if have none
                        if ( this.DefenseArmadas.Count > 0 )
                            toReturn = 0.5f;
                        else
                            toReturn = 1f;
                        break;
                    case PlanetaryBudgetCategory.ArmadaImprovement:
                        //and don't improve them until we're safer
                        if ( this.DefenseArmadas.Count > 0 )
                            toReturn = 0.5f;
                        else
                            toReturn = 0f;
                        break;
                    default:
                        // Every non-armada category is cut to zero while under overwhelming
                        // attack.
                        toReturn = 0f;
                        break;
                }
            } else {
                switch ( Category ) {
                    case PlanetaryBudgetCategory.ArmadaConstruction:
                        //but if we have no armadas, we want to let the improvement inject go to helping it build, no
                        //matter what the current budget split is
                        if ( this.DefenseArmadas.Count <= 0 )
                            toReturn += this.BudgetPercentages[PlanetaryBudgetCategory.ArmadaImprovement];
                        break;
                }
            }

        // Penalties stack multiplicatively, so two modifiers give 0.81 rather than 0.8.
        float penaltyMultiplierToUse = 1f;
        int count = this.GetCountOfActiveModifiersOfType( MetagameModifierType.BudgetEffectiveness_Penalty_10 );
        for ( int i = 0; i < count; i++ )
                penaltyMultiplierToUse *= 0.9f;

        return toReturn * penaltyMultiplierToUse;
    }


    /// <summary>
    /// Removes at most as many insurgents as the floored stockpile holds, with a negative stockpile
    /// treated as 0. The same number of people are killed. For example, a stockpile of 7.6 and
    /// Amount 10 remove 7, leave 0.6, and kill 7.
    /// </summary>
    public void KillInsurgents( int Amount ) {
        int Remainder = Amount;
        int CurrentValue = Mathf.FloorToInt( this.Stockpile[StockpileItemType.AntiFederationInsurgents] );
        if ( CurrentValue < 0 )
            CurrentValue = 0;
        if ( Remainder > CurrentValue )
            Remainder = CurrentValue;

        this.Stockpile[StockpileItemType.AntiFederationInsurgents] -= Remainder;
        this.KillPopulation( Remainder, false, false, false, false );
    }

    /// <summary>
    /// Picks the highest effective power among armadas not already in the list, and returns null if
    /// none remain. The strict less-than keeps the earlier armada on ties.
    /// </summary>
    public Armada GetStrongestDefenseArmadaNotIn( List<Armada> AlreadySeededList ) {
        Armada ToReturn = null;
        for ( int i = 0; i < this.DefenseArmadas.Count; i++ ) {
            Armada current = this.DefenseArmadas[i];
            if ( AlreadySeededList.Contains( current ) )
                continue;
            if ( ToReturn == null || ToReturn.GetEffectivePowerLevel() < current.GetEffectivePowerLevel() )
                ToReturn = current;
        }
        return ToReturn;
    }

    /// <summary>
    /// Works as a running maximum: pass in the best armada found so far, for example from other
    /// nodes, and get back either a stronger local armada or the same one. Ties keep the armada
    /// passed in. A null input takes the first armada.
    /// </summary>
    public Armada GetStrongestDefenseArmadaIfStrongerThan( Armada StrongestArmadaSoFar ) {
        for ( int i = 0; i < this.DefenseArmadas.Count; i++ ) {
            Armada current = this.DefenseArmadas[i];
            if ( StrongestArmadaSoFar != null && StrongestArmadaSoFar.GetEffectivePowerLevel() >= current.GetEffectivePowerLevel() )
                continue;
            StrongestArmadaSoFar = current;
        }
        return StrongestArmadaSoFar;
    }

    /// <summary>
    /// This value and the two below are reset in PreLoop and filled during other nodes' InLoop
    /// calls, so they are only complete after the loop phase.
    /// </summary>
    public int GetNumberOfArmadasAttackingMe() {
        return this.CurrentlyUnderAttackBy_Armadas.Count;
    }


    public int GetEffectivePowerLevelOfArmadasAttackingMe() {
        // Attacker power accumulates as a float and is rounded up here.
        return Mathf.CeilToInt( this.CurrentlyUnderAttackBy_ArmadaPower );
    }

    public int GetEffectiveGroundPowerAttackingMe() {
        return CurrentlyUnderAttackBy_GroundPower;
    }

    /// <summary>
    /// The check is symmetric. Two nodes are pulled together if either has scheduled autoresolve
    /// against the other, or either is docked at the other.
    /// </summary>
    public bool GetShouldBePulledIntoCombatInvolving( MetaMapNode Other ) {
        if ( this.ScheduledAutoResolveCombatWithNodeID == Other.PrimaryKeyID )
            return true;
        else if ( Other.ScheduledAutoResolveCombatWithNodeID == this.PrimaryKeyID )
            return true;
        else if ( Other.GetNodeIsDockedAt( false, false ) == this )
            return true;
        else if ( this.GetNodeIsDockedAt( false, false ) == Other )
            return true;
        else
            return false;
    }

    public int GetTotalLocalSpyProbes() {
        int Total = 0;
        for ( RaceType Race = 0; Race < RaceType.Length; Race += 1 ) 
            Total += this.SpyProbesByRace[Race];
        return Total;
    }



    /// <summary>
    /// Skipped during a live combat. The effect is throttled to one per 250 ms of real clock time,
    /// not game time. The effect spawns up to 10 units inside the effective radius, with a random
    /// particle and sound from the configured lists, and the node shakes for 0.2.
    /// </summary>
    public void DoOnBombedParticles() {
        if ( World.Instance.CurrentCombat != null )
            return;
        if ( this.TimeSinceLastBombed.AddMilliseconds( 250 ) >= DateTime.Now )
            return; //no spamming
        this.TimeSinceLastBombed = DateTime.Now;

        ZenmevelPoint spawnPoint = this.Location.GetRandomPointWithinDistance( Configuration.PermanentRandom, 0, this.GetEffectiveRadius() - 10 );

        ParticlePattern effect = Configuration.MetaMapPlanetBombed_Particles[Configuration.PermanentRandom.Next( 0, Configuration.MetaMapPlanetBombed_Particles.Length )];
        Game.Instance.DoSimpleMetamapParticle( effect, spawnPoint, true );
        string sound = Configuration.MetaMapPlanetBombed_Sounds[Configuration.PermanentRandom.Next( 0, Configuration.MetaMapPlanetBombed_Sounds.Length )];
        Game.Instance.PlaySound( sound, World.Instance.GetMetaMapContextualSoundMultiplier( spawnPoint.ToVector2(), MetamapSoundType.PlanetsBombing ) );
        this.RemainingShakeTime = 0.2f;
    }
    /// <summary>
    /// Same flow as the bombing effect, with its own throttle timestamp and the ground-assault
    /// particle, sound and sound category.
    /// </summary>
    public void DoOnGroundAttackedParticles() {
        if ( World.Instance.CurrentCombat != null )
            return;
        if ( this.TimeSinceLastGroundAttacked.AddMilliseconds( 250 ) >= DateTime.Now )
            return; //no spamming
        this.TimeSinceLastGroundAttacked = DateTime.Now;

        ZenmevelPoint spawnPoint = this.Location.GetRandomPointWithinDistance( Configuration.PermanentRandom, 0, this.GetEffectiveRadius() - 10 );

        ParticlePattern effect = Configuration.MetaMapPlanetGroundAssault_Particles[Configuration.PermanentRandom.Next( 0, Configuration.MetaMapPlanetGroundAssault_Particles.Length )];
        Game.Instance.DoSimpleMetamapParticle( effect, spawnPoint, true );
        string sound = Configuration.MetaMapPlanetGroundAssault_Sounds[Configuration.PermanentRandom.Next( 0, Configuration.MetaMapPlanetGroundAssault_Sounds.Length )];
        Game.Instance.PlaySound( sound, World.Instance.GetMetaMapContextualSoundMultiplier( spawnPoint.ToVector2(), MetamapSoundType.PlanetGroundFighting ) );
        this.RemainingShakeTime = 0.2f;
    }
    /// <summary>
    /// Not throttled. The explosion spawns at the node's centre and uses the major-explosion sound
    /// category.
    /// </summary>
    public void DoOnOutpostDeathParticles() {
        if ( World.Instance.CurrentCombat != null )
            return;
        ZenmevelPoint spawnPoint = this.Location.ToZenmevelPoint();

        ParticlePattern effect = Configuration.MetaMapOutpostDestroyed_Particles[Configuration.PermanentRandom.Next( 0, Configuration.MetaMapOutpostDestroyed_Particles.Length )];
        Game.Instance.DoSimpleMetamapParticle( effect, spawnPoint, false );
        string sound = Configuration.MetaMapOutpostDestroyed_Sounds[Configuration.PermanentRandom.Next( 0, Configuration.MetaMapOutpostDestroyed_Sounds.Length )];
        Game.Instance.PlaySound( sound, World.Instance.GetMetaMapContextualSoundMultiplier( spawnPoint.ToVector2(), MetamapSoundType.MajorExplosionEvents ) );
    }

    /// <summary>
    /// Must run on every node before any node's InLoop call, because InLoop adds onto other nodes'
    /// attack and ally fields. Without this reset, totals from the previous pass would accumulate.
    /// CanTroopsLandHere stays false until PostLoop recomputes it.
    /// </summary>
    public void DoUpdateUnderAttackCount_PreLoopLogic() {
        this.CurrentlyUnderAttackBy_ArmadaPower = 0;
        this.CurrentlyUnderAttackBy_Armadas.Clear();
        this.CurrentlyUnderAttackBy_GroundPower = 0;
        for ( int i = 0; i < this.DefenseArmadas.Count; i++ )
            this.DefenseArmadas[i].NumberOfNPCFleetAutoresolveRoundsAlreadyFoughtThisFrame = 0;

        for ( RaceType race = 0; race < RaceType.Length; race++ )
            this.CurrentlyUnderGroundInvasiontBy_ArmadaCount[race] = 0;
        this.CurrentlyDefendedByAllies_ArmadaBasePower = 0;
        this.CurrentlyDefendedByAllies_ArmadaEffectivePower = 0;
        this.CurrentlyDefendedByAllies_Armadas.Clear();
        this.CurrentlyMarkedAsDefendingAnAlly = false;
        this.CanTroopsLandHere = false;


    }

    /// <summary>
    /// Must run only after every InLoop call, since the landing decision reads the completed
    /// attacker and ally totals.
    /// </summary>
    public void DoUpdateUnderAttackCount_PostLoopLogic() {
        this.CalculateCanLandTroops();
    }

    /// <summary>
    /// Uses combined own plus allied defense. Troops can land when base power is under 50, or when
    /// effective power is zero or less. Otherwise they can land only if attacking power exceeds 50
    /// times the effective defense. For example, effective 10 against attack 600 gives 500 &lt;
    /// 600, so troops can land; attack 400 blocks landing.
    /// </summary>
    private void CalculateCanLandTroops() {
        float basePowerToUse = this.GetTotalBaseDefensiveArmadaPower() + this.CurrentlyDefendedByAllies_ArmadaBasePower;
        if ( basePowerToUse < 50 ) {
            //if we are at 49, then we are good to go
            this.CanTroopsLandHere = true;
        } else {
            float effectivePowerToUse = this.GetTotalEffectiveDefensiveArmadaPower() + this.CurrentlyDefendedByAllies_ArmadaEffectivePower;
            if ( effectivePowerToUse <= 0 ) {
                this.CanTroopsLandHere = true;
            } else if ( effectivePowerToUse * 50 < this.CurrentlyUnderAttackBy_ArmadaPower ) {
                this.CanTroopsLandHere = true;
            } else
                this.CanTroopsLandHere = false;
        }
    }

    /// <summary>
    /// In normal use all three arguments are null, and the method writes directly into target
    /// nodes' attack and ally fields. When an attacker or defender array is given, the strength is
    /// summed into that array by owner race and node type instead, and target nodes are left
    /// unchanged. The node argument limits counting to activity aimed at that one node.
    /// </summary>
    public void DoUpdateUnderAttackCount_InLoopLogic( ZenmevelEnumIndexedArray_RaceType<ZenmevelEnumIndexedArray_MetaMapNodeType<float>> AlternateUse_PopulateThisArrayForAttacker,
            ZenmevelEnumIndexedArray_RaceType<ZenmevelEnumIndexedArray_MetaMapNodeType<float>> AlternateUse_PopulateThisArrayForDefender,
            MetaMapNode AlternateUse_OnlyConsiderStuffTargetingThisNode ) {

        // Ground power is counted only on the node itself and only in normal use. Positive
        // resistance fighters and invading troops per race are scaled by that race's ground
        // multiplier and rounded up. For example, 10 troops at 1.25 give 13.
        if ( this.TypeData.IsMajorDockableNode && AlternateUse_PopulateThisArrayForAttacker == null && AlternateUse_PopulateThisArrayForDefender == null ) {
            int OurPopulation;
            for ( RaceType Race = 0; Race < RaceType.Length; Race++ ) {
                OurPopulation = 0;
                if ( this.MinorityPopulation[Race][MinorityPopulationType.ResistanceFighter] > 0 )
                    OurPopulation += this.MinorityPopulation[Race][MinorityPopulationType.ResistanceFighter];
                if ( this.MinorityPopulation[Race][MinorityPopulationType.InvadingGroundTroop] > 0 )
                    OurPopulation += this.MinorityPopulation[Race][MinorityPopulationType.InvadingGroundTroop];
                if ( OurPopulation > 0 )
                    this.CurrentlyUnderAttackBy_GroundPower += Mathf.CeilToInt( (float)OurPopulation * Race.GetData().State.GetGlobalGroundCombatMultiplier() );
            }
        }

        // Everything after this point concerns fleets, so non-fleet nodes and fleets with no
        // armadas stop here.
        if ( !this.TypeData.IsFleetNode )
            return;
        if ( this.DefenseArmadas.Count <= 0 ) {
            return;
        }

        MetaMapNode DockedAt = this.GetNodeIsDockedAt( false, false );
        if ( DockedAt != null && AlternateUse_OnlyConsiderStuffTargetingThisNode != null && DockedAt.PrimaryKeyID != AlternateUse_OnlyConsiderStuffTargetingThisNode.PrimaryKeyID )
            DockedAt = null; //wrong node -- assume we're not actually there


        // A scheduled autoresolve target, an ID of 0 or more, means this fleet is attacking.
        // Otherwise it can only act as a defender of the node it is docked at.
        if ( this.ScheduledAutoResolveCombatWithNodeID >= 0 ) {
            //attack mode

            if ( AlternateUse_PopulateThisArrayForDefender != null )
                return; //not our case -- we don't defend

            switch ( this.TypeData.Type ) {
                case MetaMapNodeType.AttackFleet:
                case MetaMapNodeType.PirateFleet:
                case MetaMapNodeType.SkirmisherFleet:
                    //fine
                    break;
                default:
                    return; //not offensive, can't be the attacker
            }

            MetaMapNode AttackTarget = this.GetNodeIsAutoresolvingAgainst();
            // The autoresolve target is counted only when no restriction applies or the
            // restriction matches that target's ID.
            if ( AlternateUse_OnlyConsiderStuffTargetingThisNode == null || AlternateUse_OnlyConsiderStuffTargetingThisNode.PrimaryKeyID == this.ScheduledAutoResolveCombatWithNodeID )
                this.Helper_ProcessAttacker( AlternateUse_PopulateThisArrayForAttacker, AttackTarget );

            // The node docked at is counted as a second target. Because Helper_ProcessAttacker
            // adds all of a fleet's armadas together, checking for the first armada is enough to
            // tell whether this fleet was already counted at a dockable target.
            if ( AttackTarget != null && DockedAt != null && DockedAt != AttackTarget ) { //equality handled by ProcessingAttacker check
                //skip it if what we are targeting is already being attacked by our armada -- then there'll be a double counting!
                if ( !AttackTarget.TypeData.IsDockableNode || !AttackTarget.CurrentlyUnderAttackBy_Armadas.Contains( this.DefenseArmadas[0] ) ) {
                    if ( AlternateUse_OnlyConsiderStuffTargetingThisNode == null || AlternateUse_OnlyConsiderStuffTargetingThisNode.PrimaryKeyID == DockedAt.PrimaryKeyID ) {
                        this.Helper_ProcessAttacker( AlternateUse_PopulateThisArrayForAttacker, DockedAt );
                    }
                }
            }
        } else {
            //defense mode

            if ( AlternateUse_PopulateThisArrayForAttacker != null )
                return; //not our case -- we don't attack
            // Only AttackFleet nodes contribute as allied defenders.
            switch ( this.TypeData.Type ) {
                case MetaMapNodeType.AttackFleet:
                    //fine
                    break;
                default:
                    return;
            }

            this.Helper_ProcessDefender( AlternateUse_PopulateThisArrayForDefender, DockedAt );
        }
    }

    /// <summary>
    /// Skips null, must-be-friendly and destroyed targets. In array mode, each armada's autoresolve
    /// strength is summed under this owner's race and this node's type, and the per-race array is
    /// created on first use. In normal mode, every armada is listed on the target and adds its
    /// strength there.
    /// </summary>
    private void Helper_ProcessAttacker( ZenmevelEnumIndexedArray_RaceType<ZenmevelEnumIndexedArray_MetaMapNodeType<float>> AlternateUse_PopulateThisArray, MetaMapNode targetNode ) {
        if ( targetNode == null )
            return;

        if ( this.GetMustBeFriendlyTowards( targetNode ) )
            return;
        if ( targetNode.GetHasBeenDestroyed() )
            return;

        if ( AlternateUse_PopulateThisArray != null ) {
            if ( AlternateUse_PopulateThisArray[this.Owner.Type] == null ) //we don't have it
                AlternateUse_PopulateThisArray[this.Owner.Type] = new ZenmevelEnumIndexedArray_MetaMapNodeType<float>( MetaMapNodeType.Length );

            ZenmevelEnumIndexedArray_MetaMapNodeType<float> ArrayForOwner = AlternateUse_PopulateThisArray[this.Owner.Type];
            for ( int i = 0; i < this.DefenseArmadas.Count; i++ )
                ArrayForOwner[this.TypeData.Type] += this.DefenseArmadas[i].GetCurrentStrengthForAutoresolve();
        } else {
            //only invading fleets are allowed to be considered for landing, and have the veto power
            if ( this.TypeData.Type == MetaMapNodeType.AttackFleet )
                targetNode.CurrentlyUnderGroundInvasiontBy_ArmadaCount[this.Owner.Type]++;

            for ( int i = 0; i < this.DefenseArmadas.Count; i++ ) {
                targetNode.CurrentlyUnderAttackBy_Armadas.Add( this.DefenseArmadas[i] );
                targetNode.CurrentlyUnderAttackBy_ArmadaPower += this.DefenseArmadas[i].GetCurrentStrengthForAutoresolve();
            }
        }
    }

    /// <summary>
    /// Counts this fleet as defending its docked node. Skipped cases are self, a destroyed node,
    /// and a node of another race unless both share the same alliance other than None. A
    /// player-owned node is also skipped, except in the Betrayal_EXP1 game mode. In normal mode,
    /// base power and autoresolve strength feed the target's allied totals used by
    /// CalculateCanLandTroops.
    /// </summary>
    private void Helper_ProcessDefender( ZenmevelEnumIndexedArray_RaceType<ZenmevelEnumIndexedArray_MetaMapNodeType<float>> AlternateUse_PopulateThisArray, MetaMapNode targetNode ) {
        if ( targetNode == null )
            return;
        if ( targetNode == this )
            return;
        if ( targetNode.GetIsPlayerOwned( true ) && World.Instance.GameMode != GameModeType.Betrayal_EXP1 )
            return;
        if ( targetNode.Owner.Type != this.Owner.Type )
            if ( targetNode.Owner.State.CurrentAlliance == AllianceType.None || targetNode.Owner.State.CurrentAlliance != this.Owner.State.CurrentAlliance )
                return;
        if ( targetNode.GetHasBeenDestroyed() )
            return;

        if ( AlternateUse_PopulateThisArray != null ) {
            if ( AlternateUse_PopulateThisArray[this.Owner.Type] == null ) //we don't have it
                AlternateUse_PopulateThisArray[this.Owner.Type] = new ZenmevelEnumIndexedArray_MetaMapNodeType<float>( MetaMapNodeType.Length );

            ZenmevelEnumIndexedArray_MetaMapNodeType<float> ArrayForOwner = AlternateUse_PopulateThisArray[this.Owner.Type];
            for ( int i = 0; i < this.DefenseArmadas.Count; i++ )
                ArrayForOwner[this.TypeData.Type] += this.DefenseArmadas[i].GetCurrentStrengthForAutoresolve();
        } else {
            this.CurrentlyMarkedAsDefendingAnAlly = true;
            for ( int i = 0; i < this.DefenseArmadas.Count; i++ ) {
                targetNode.CurrentlyDefendedByAllies_Armadas.Add( this.DefenseArmadas[i] );
                targetNode.CurrentlyDefendedByAllies_ArmadaBasePower += this.DefenseArmadas[i].BasePowerLevel;
                targetNode.CurrentlyDefendedByAllies_ArmadaEffectivePower += this.DefenseArmadas[i].GetCurrentStrengthForAutoresolve();
            }
        }
    }

    /// <summary>
    /// During a dispatch the method only offers the cancel option. If the home fleet is docked
    /// here, it opens the contracts window: black market deals for market docks, hinder-locals
    /// deals for Obscura-invaded owners, assist-locals deals otherwise, and nothing for destroyed
    /// planets. Any other node becomes the home fleet's new destination.
    /// </summary>
    public void CheckForMovingHomeFleetOrOpeningContractScreen() {
        if ( World.Instance.PlayerIsInDispatch )
            Game.Instance.HelperShowCancelDispatchOption();
        else {
            if ( this == World.Instance.GetHomeFleetDockedNode( false, false ) ) {
                if ( this.TypeData.IsMarketDockable )
                    ContractsOrPoliticalDealsWindow.Instance.Show( ContractCategory.Normal, ContractDivision.BlackMarket, true );
                else if ( !this.TypeData.IsDestroyedPlanet ) {
                    if ( this.Owner.State.IsObscuraInvadedRace )
                        ContractsOrPoliticalDealsWindow.Instance.Show( ContractCategory.Normal, ContractDivision.HinderLocals, true );
                    else
                        ContractsOrPoliticalDealsWindow.Instance.Show( ContractCategory.Normal, ContractDivision.AssistLocals, true );
                }
            } else {
                // Moving onto a fleet with armadas is a surprise attack, so the move runs from the
                // popup's callback instead of immediately.
                if ( this.TypeData.IsFleetNode && this.DefenseArmadas.Count > 0 ) {
                    MetaMapNode destinationForDelegate = this;
                    ConfirmPopup.Instance.Show( Language.Current.GetValue( "Confirm_SurpriseAttackFleet_Header" ), Language.Current.GetValue( "Confirm_SurpriseAttackFleet_Body" ), ( Y ) => {
                        Game.Instance.Inner_DoSetHomeFleetDestinationTo( destinationForDelegate );
                    }, null );
                } else
                    Game.Instance.Inner_DoSetHomeFleetDestinationTo( this );
            }
        }
    }
}
