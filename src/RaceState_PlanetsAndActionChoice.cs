/*
 * Aggregates per-race figures from the world's planet and node lists and chooses the race's
 * actions each time ChooseActions is called. Most helpers walk World.Instance.AllPlanets, keep
 * only major dockable nodes whose owner type equals this race's type, and sum or compare one value
 * per node; several of these sums feed the decisions in ChooseActions. GetCompatibilityFor builds
 * a planet compatibility score from the race's raw value, the environmental RCI impact,
 * compatibility-adjusting buildings and the race's terraforming kit. ChooseActions runs forced
 * attack checks first, any of which may start an action and return early, then special disease and
 * probe actions, then fills civic and military slots by weighted random choice limited to the
 * highest priority tier, reusing tempStatic lists that are cleared before each use.
 */
using System;
using System.Linq;
using System.IO;

public partial class RaceState
{
    /// <summary>
    /// Returns this race's major dockable planet with the smallest autoresolve strength, or null if
    /// it owns none. The strict less-than keeps the earlier planet in AllPlanets order on ties, and
    /// destroyed planets are not skipped here.
    /// </summary>
    public MetaMapNode GetLeastDefendedPlanet()
    {
        MetaMapNode Result = null;
        for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
        {
            MetaMapNode Node = World.Instance.AllPlanets[i];
            if ( !Node.TypeData.IsMajorDockableNode )
                continue;
            // Ownership here and in the helpers below is matched by comparing race types, not
            // RaceState references.
            if ( Node.Owner.Type != this.TypeData.Type )
                continue;
            if ( Result == null ||
                 Node.GetTotalStrengthForAutoresolve() < Result.GetTotalStrengthForAutoresolve() )
                Result = Node;
        }
        return Result;
    }

    /// <summary>
    /// Counts this race's major dockable planets, with destroyed planets counted only when
    /// CanIncludeDestroyed is true. ChooseActions uses the true form to test whether the race has
    /// any planet left at all, and the false form for the armada-per-planet ratio.
    /// </summary>
    public int GetNumberOfOwnedPlanets( bool CanIncludeDestroyed = false )
    {
        int Result = 0;
        for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
        {
            MetaMapNode Node = World.Instance.AllPlanets[i];
            if ( !Node.TypeData.IsMajorDockableNode )
                continue;
            if ( Node.Owner.Type != this.TypeData.Type )
                continue;
            if ( !CanIncludeDestroyed &&
                 Node.TypeData.IsDestroyedPlanet )
                continue;
            Result++;
        }
        return Result;
    } //GetNumberOfOwnedPlanets

    /// <summary>
    /// True when at least one owned, non-destroyed major planet has no RCI bar below zero and at
    /// least one bar above 1000. Example: bars 1200, 50 and 0 qualify; bars 1200, -1 and 300 do
    /// not, because one bar is negative.
    /// </summary>
    public bool GetIfPlanetsUtopian()
    {
        int Result = 0;
        for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
        {
            MetaMapNode Node = World.Instance.AllPlanets[i];
            if ( !Node.TypeData.IsMajorDockableNode )
                continue;
            if ( Node.Owner.Type != this.TypeData.Type )
                continue;
            if ( Node.TypeData.IsDestroyedPlanet )
                continue;
            bool HasAnyBiggerThan1000 = false;
            bool HasAnyLessThan0 = false;
            // Walks every RCIBarType from Economic up to the Length sentinel, reading the literal
            // display value of each bar.
            for ( RCIBarType BarType = RCIBarType.Economic; BarType < RCIBarType.Length; BarType++ )
            {
                float RCIValue = Node.GetRCIImpact( BarType, RCIImpact.DisplayOnly_LiteralValue );
                if ( RCIValue > 1000f )
                    HasAnyBiggerThan1000 = true;
                if ( RCIValue < 0f )
                    HasAnyLessThan0 = true;
            }
            if ( HasAnyLessThan0 )
                continue;
            if ( !HasAnyBiggerThan1000 )
                continue;
            Result++;
        }
        // The count is only compared with zero, so one qualifying planet is enough.
        return ( Result > 0 );
    } //GetIfPlanetsUtopian

    /// <summary>
    /// Same scan as GetIfPlanetsUtopian with wider limits, so any planet that passes that check
    /// also passes this one.
    /// </summary>
    public bool GetIfStillUtopian()
    {
        int Result = 0;
        for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
        {
            MetaMapNode Node = World.Instance.AllPlanets[i];
            if ( !Node.TypeData.IsMajorDockableNode )
                continue;
            if ( Node.Owner.Type != this.TypeData.Type )
                continue;
            if ( Node.TypeData.IsDestroyedPlanet )
                continue;
            bool HasAnyBiggerThan500 = false;
            bool HasAnyLessThanMinus50 = false;
            for ( RCIBarType BarType = RCIBarType.Economic; BarType < RCIBarType.Length; BarType++ )
            {
                float RCIValue = Node.GetRCIImpact( BarType, RCIImpact.DisplayOnly_LiteralValue );
                // This check uses looser limits than GetIfPlanetsUtopian. It needs a bar above
                // 500 and no bar below -50.
                if ( RCIValue > 500f )
                    HasAnyBiggerThan500 = true;
                if ( RCIValue < -50f )
                    HasAnyLessThanMinus50 = true;
            }
            // Example: bars 600, -40 and 10 qualify here, though they fail GetIfPlanetsUtopian.
            if ( HasAnyLessThanMinus50 )
                continue;
            if ( !HasAnyBiggerThan500 )
                continue;
            Result++;
        }
        return ( Result > 0 );
    } //GetIfStillUtopian

    /// <summary>
    /// Counts outposts: dockable nodes from the full node list, not just AllPlanets, that are
    /// neither market dockables nor major dockable nodes.
    /// </summary>
    public int GetNumberOfOwnedOutposts()
    {
        int Result = 0;
        for ( int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++ )
        {
            MetaMapNode Node = World.Instance.AllMetaMapNodes[i];
            if ( !Node.TypeData.IsDockableNode )
                continue;
            if ( Node.TypeData.IsMarketDockable )
                continue;
            if ( Node.TypeData.IsMajorDockableNode )
                continue;
            // Player-owned outposts count only for a race of type None or for the
            // betrayal-controlled race, and the continue keeps them away from the owner-type test
            // below.
            if ( Node.GetIsPlayerOwned( true ) )
            {
                if ( this.TypeData.Type == RaceType.None )
                    Result++;
                else if ( this.IsBetrayalControlledRace )
                    Result++;
                continue;
            }
            // A race of type None counts player-owned outposts only.
            if ( this.TypeData.Type == RaceType.None )
                continue;
            if ( Node.Owner.Type != this.TypeData.Type )
                continue;
            Result++;
        }
        return Result;
    }

    /// <summary>
    /// Passes the event-weighting compatibility to Mat.AdjustSeverityAround1Float with 4;
    /// GetQuarterCompatibilityFor below does the same with plain compatibility.
    /// </summary>
    public float GetQuarterCompatibilityForEventWeightingOnly( RCIBarType BarType, MetaMapNode Node, RCIImpact Impact )
    {
        return Mat.AdjustSeverityAround1Float( this.GetCompatibilityForEventWeightingOnly( BarType, Node, Impact ), 4 );
    }

    /// <summary>
    /// Multiplies planet compatibility by the node's RCI impact for the given bar and impact mode.
    /// Example: compatibility 1.2 and impact 0.5 give 0.6, and a negative impact makes the weight
    /// negative.
    /// </summary>
    public float GetCompatibilityForEventWeightingOnly( RCIBarType BarType, MetaMapNode Node, RCIImpact Impact )
    {
        float Result = this.GetCompatibilityFor( Node );
        float RCIImpact = Node.GetRCIImpact( BarType, Impact );
        Result *= RCIImpact;
        return Result;
    }

    public float GetQuarterCompatibilityFor( MetaMapNode Node )
    {
        return Mat.AdjustSeverityAround1Float( this.GetCompatibilityFor( Node ), 4 );
    }

    public float GetCompatibilityFor( MetaMapNode Node )
    {
        return GetCompatibilityFor( Node, null );
    }
    /// <summary>
    /// Starts from the race's raw compatibility for the planet type, then applies the environmental
    /// impact, then the compatibility-adjusting buildings, then the terraforming kit. A node whose
    /// planet type is None returns 0 and writes no log. With a non-null LogTarget each step appends
    /// a line showing the running result to two decimals.
    /// </summary>
    public float GetCompatibilityFor( MetaMapNode Node, ZenmevelCharacterBuffer LogTarget )
    {
        if ( Node.PlanetTypeData.Type == PlanetType.None)
            return 0;

        float Result = this.TypeData.GetRawCompatibility( Node.PlanetTypeData.Type );
        if ( LogTarget != null )
        {
            LogTarget.Add( Environment.NewLine ).Add( "= GetCompatibilityFor" );
            LogTarget.Add( Environment.NewLine ).Add( "result = this.TypeData.Compatibility[Node.PlanetTypeData.Type] = " ).Add( Result.ToString( "0.##" ) );
        }

        // A positive environmental impact is added with no cap; a negative one is added and the
        // result is then raised to at least 0.1. Example: raw 0.5 with impact -0.8 gives -0.3,
        // which becomes 0.1.
        float RCIValue = Node.GetRCIImpact( RCIBarType.Environmental, RCIImpact.Compatibility );
        if ( RCIValue > 0 )
        {
            Result += RCIValue;
            if ( LogTarget != null )
            {
                LogTarget.Add( Environment.NewLine ).Add( "since Environment > 50, result += ( Node.GetRCIValue( RCIBarType.Environmental ) - 50f ) / 50f = " ).Add( Result.ToString( "0.##" ) );
            }
        }
        else if ( RCIValue < 0 )
        {
            Result += RCIValue;
            if ( LogTarget != null )
            {
                LogTarget.Add( Environment.NewLine ).Add( "since Environment < 0, result -= ( -Node.GetRCIValue( RCIBarType.Environmental ) / 50f ) = " ).Add( Result.ToString( "0.##" ) );
            }
            // Only this negative branch clamps, so a later building subtraction can still leave
            // the final result below 0.1.
            if ( Result < 0.1f )
            {
                Result = 0.1f;
                if ( LogTarget != null )
                {
                    LogTarget.Add( Environment.NewLine ).Add( "result = Max(0.1,result) = " ).Add( Result.ToString( "0.##" ) );
                }
            }
        }
        
        // Walks building types from SolarShield up to Length; each compatibility-adjusting type
        // present on the node counts once per building. If the raw compatibility, not the running
        // result, is below 1, each building adds 0.2; otherwise each subtracts 0.1. Example: raw
        // 0.8 with 3 such buildings adds 0.6, and raw 1.5 with 3 subtracts 0.3.
        for ( NodeBuildingType i = NodeBuildingType.SolarShield; i < NodeBuildingType.Length; i++ )
        {
            if ( Node.Buildings[i] <= 0 )
                continue;
            if ( !i.GetData().IsCompatibilityAdjuster )
                continue;
            if ( this.TypeData.GetRawCompatibility( Node.PlanetTypeData.Type ) < 1f )
            {
                Result += ( Node.Buildings[i] * 0.2f );
                if ( LogTarget != null )
                {
                    LogTarget.Add( Environment.NewLine ).Add( "since has " ).Add( Node.Buildings[i] ).Add( " " ).Add( i.ToString() ).Add( " and inherent compat < 1, result += ( Node.Buildings[i] * 0.2f ) = " ).Add( Result.ToString( "0.##" ) );
                }
            }
            else
            {
                Result -= ( Node.Buildings[i] * 0.1f );
                if ( LogTarget != null )
                {
                    LogTarget.Add( Environment.NewLine ).Add( "since has " ).Add( Node.Buildings[i] ).Add( " " ).Add( i.ToString() ).Add( " and inherent compat >= 1, result -= ( Node.Buildings[i] * 0.1f ) = " ).Add( Result.ToString( "0.##" ) );
                }
            }
        }

        // A race with its own terraforming kit gains 0.1 per kit building on the node whatever its
        // raw compatibility; if the kit type is also a compatibility adjuster, the loop above has
        // already counted it once.
        NodeBuildingType terraformingKitType = this.TypeData.TerraformingKit;
        if ( terraformingKitType != NodeBuildingType.None )
        {
            if ( Node.Buildings[terraformingKitType] > 0 )
            {
                Result += ( Node.Buildings[terraformingKitType] * 0.1f );
                if ( LogTarget != null )
                {
                    LogTarget.Add( Environment.NewLine ).Add( "result += ( Node.Buildings[terraformingKitType] * 0.1f ) = " ).Add( Result.ToString( "0.##" ) );
                }
            }
        }

        return Result;
    }

    /// <summary>
    /// Sums population over this race's major planets, destroyed ones included, passing
    /// IncludeRacialMinorities through to each node; the adult and equilibrium totals below use the
    /// same filter.
    /// </summary>
    public int GetSystemWideTotalPopulation( bool IncludeRacialMinorities )
    {
        int Result = 0;
        for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
        {
            MetaMapNode Node = World.Instance.AllPlanets[i];
            if ( !Node.TypeData.IsMajorDockableNode )
                continue;
            if ( Node.Owner.Type != this.TypeData.Type )
                continue;
            Result += Node.GetTotalPopulation( IncludeRacialMinorities );
        }
        return Result;
    } //GetSystemWideTotalPopulation
    public int GetSystemWideTotalAdultPopulation()
    {
        int Result = 0;
        for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
        {
            MetaMapNode Node = World.Instance.AllPlanets[i];
            if ( !Node.TypeData.IsMajorDockableNode )
                continue;
            if ( Node.Owner.Type != this.TypeData.Type )
                continue;
            Result += Node.GetTotalAdultPopulation();
        }
        return Result;
    } //GetSystemWideTotalAdultPopulation

    public int GetSystemWideEquilibriumPopulation()
    {
        int Result = 0;
        for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
        {
            MetaMapNode Node = World.Instance.AllPlanets[i];
            if ( !Node.TypeData.IsMajorDockableNode )
                continue;
            if ( Node.Owner.Type != this.TypeData.Type )
                continue;
            Result += Node.GetEquilibriumPopulation();
        }
        return Result;
    } //GetSystemWideEquilibriumPopulation

    /// <summary>
    /// Removes every queued action of the given type from all three slot lists by RemoveAt, without
    /// going through EndAction. Stepping i back after each removal re-examines the element that
    /// shifted into the freed index; without it, the second of two adjacent matches would be
    /// skipped.
    /// </summary>
    public void RemoveAllActionsOfTypeSilently( RaceActionType ActionType )
    {

        for ( int i = 0; i < CurrentCivicActions.Count; i++ )
        {
            if ( CurrentCivicActions[i].TypeData.Type == ActionType )
            {
                CurrentCivicActions.RemoveAt( i );
                i--;
            }
        }
        for ( int i = 0; i < CurrentMilitaryActions.Count; i++ )
        {
            if ( CurrentMilitaryActions[i].TypeData.Type == ActionType )
            {
                CurrentMilitaryActions.RemoveAt( i );
                i--;
            }
        }
        for ( int i = 0; i < CurrentSpecialActions.Count; i++ )
        {
            if ( CurrentSpecialActions[i].TypeData.Type == ActionType )
            {
                CurrentSpecialActions.RemoveAt( i );
                i--;
            }
        }
    } //RemoveAllActionsOfTypeSilently

    /// <summary>
    /// Adds every profession slot on each owned major planet by casting indexes 0 to
    /// Population.Length - 1 to ProfessionType, so child cohorts are included as well.
    /// </summary>
    public int GetTotalPopulationOfAllProfessions()
    {
        int Result = 0;
        for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
        {
            MetaMapNode Node = World.Instance.AllPlanets[i];
            if ( !Node.TypeData.IsMajorDockableNode )
                continue;
            if ( Node.Owner.Type != this.TypeData.Type )
                continue;
            for ( int j = 0; j < Node.Population.Length; j++ )
                Result += Node.Population[(ProfessionType)j];
        }
        return Result;
    } //GetTotalPopulationOfAllProfessions

    /// <summary>
    /// Owned planets add their local ground power, and every other major planet adds the power this
    /// race could attack with there, so the total mixes defensive and attacking strength across the
    /// whole map. ChooseActions requires at least 10 of it before preying on weak planets.
    /// </summary>
    public double GetEffectiveTotalGroundPower()
    {
        double Result = 0;
        World.Instance.DoForPlanets( delegate ( MetaMapNode Node )
        {
            if ( !Node.TypeData.IsMajorDockableNode )
                return;
            if ( Node.Owner.Type == this.TypeData.Type )
                Result += Node.GetEffectiveLocalGroundPower( false, false );
            else
                Result += Node.GetEffectiveAttackerGroundPowerForRace( this.TypeData.Type, false );
        } );
        return Result;
    } //GetEffectiveTotalGroundPower


    /// <summary>
    /// Returns the sum over owned major planets of each node's effective average growth; the total
    /// is not divided by the planet count.
    /// </summary>
    public double GetEffectiveAveragePopulationGrowth()
    {
        double Result = 0;
        World.Instance.DoForPlanets( delegate ( MetaMapNode Node )
        {
            if ( !Node.TypeData.IsMajorDockableNode )
                return;
            if ( Node.Owner.Type == this.TypeData.Type )
                Result += Node.GetEffectiveAveragePopulationGrowth( Node.Owner.Type );
        } );
        return Result;
    } //GetEffectiveAveragePopulationGrowth

    /// <summary>
    /// Starts from a 10,000,000 sentinel and keeps the smallest growth among owned major planets;
    /// if nothing lowered it, 0 is returned. Example: growths 3.5 and -1 give -1, and a race with
    /// no planets gets 0.
    /// </summary>
    public double GetLowestEffectiveAveragePopulationGrowth()
    {
        double LowestOne = 10000000;
        double ThisOne = 0;
        World.Instance.DoForPlanets( delegate ( MetaMapNode Node )
        {
            if ( !Node.TypeData.IsMajorDockableNode )
                return;
            if ( Node.Owner.Type == this.TypeData.Type )
            {
                ThisOne = Node.GetEffectiveAveragePopulationGrowth( Node.Owner.Type );
                if ( ThisOne < LowestOne )
                    LowestOne = ThisOne;
            }
        } );
        if ( LowestOne >= 10000000 )
            LowestOne = 0;
        return LowestOne;
    } //GetLowestEffectiveAveragePopulationGrowth

    /// <summary>
    /// A cached value of zero or below counts as not yet computed and triggers
    /// RecalculatePreCyclePerCycleStuff before the field is read and returned.
    /// </summary>
    public float GetGlobalGroundCombatMultiplier()
    {
        if ( this.PrecalculatedGlobalGroundCombatMultiplier <= 0 )
            this.RecalculatePreCyclePerCycleStuff();
        return this.PrecalculatedGlobalGroundCombatMultiplier;
    }

    public int GetTotalPopulationOfProfession( ProfessionType Profession )
    {
        int Result = 0;
        for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
        {
            MetaMapNode Node = World.Instance.AllPlanets[i];
            if ( !Node.TypeData.IsMajorDockableNode )
                continue;
            if ( Node.Owner.Type != this.TypeData.Type )
                continue;
            Result += Node.Population[Profession];
        }
        return Result;
    } //GetTotalPopulationOfProfession
    /// <summary>
    /// Adds the nine child cohorts Children1 to Children9 on each owned major planet.
    /// </summary>
    public int GetTotalPopulationOfChildren()
    {
        int Result = 0;
        for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
        {
            MetaMapNode Node = World.Instance.AllPlanets[i];
            if ( !Node.TypeData.IsMajorDockableNode )
                continue;
            if ( Node.Owner.Type != this.TypeData.Type )
                continue;
            Result += Node.Population[ProfessionType.Children1] + Node.Population[ProfessionType.Children2] + Node.Population[ProfessionType.Children3] + Node.Population[ProfessionType.Children4] + Node.Population[ProfessionType.Children5] + Node.Population[ProfessionType.Children6] + Node.Population[ProfessionType.Children7] + Node.Population[ProfessionType.Children8] + Node.Population[ProfessionType.Children9];
        }
        return Result;
    } //GetTotalPopulationOfChildren

    /// <summary>
    /// Totals the PersonnelTransports stockpile, not a population count, across owned major
    /// planets, returning a float.
    /// </summary>
    public float GetTotalPopulationOfPersonnelTransports()
    {
        float Result = 0;
        for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
        {
            MetaMapNode Node = World.Instance.AllPlanets[i];
            if ( !Node.TypeData.IsMajorDockableNode )
                continue;
            if ( Node.Owner.Type != this.TypeData.Type )
                continue;
            Result += Node.Stockpile[StockpileItemType.PersonnelTransports];
        }
        return Result;
    } //GetTotalPopulationOfPersonnelTransports

    public float GetTotalStockpileOfResource( StockpileItemType Resource )
    {
        float Result = 0;
        for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
        {
            MetaMapNode Node = World.Instance.AllPlanets[i];
            if ( !Node.TypeData.IsMajorDockableNode )
                continue;
            if ( Node.Owner.Type != this.TypeData.Type )
                continue;
            Result += Node.Stockpile[Resource];
        }
        return Result;
    } //GetTotalStockpileOfResource

    /// <summary>
    /// Returns the first owned major planet in AllPlanets order holding a positive amount of the
    /// resource, or null when none does.
    /// </summary>
    public MetaMapNode GetPlanetWithResource( StockpileItemType Resource )
    {
        for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
        {
            MetaMapNode Node = World.Instance.AllPlanets[i];
            if ( !Node.TypeData.IsMajorDockableNode )
                continue;
            if ( Node.Owner.Type != this.TypeData.Type )
                continue;
            if ( Node.Stockpile[Resource] <= 0 )
                continue;
            return Node;
        }
        return null;
    } //GetPlanetWithResource

    /// <summary>
    /// Betrayal-controlled races choose nothing here. A race without any planet, destroyed ones
    /// included, has all three action lists cleared. Otherwise the forced attack checks run in the
    /// order BurlustTurmoil, PreyOnCriticallyWeak, Marauders; the first that finds a target starts
    /// its action unless one already aims at that planet, reevaluates armada priorities and
    /// returns, so the later steps do not run on that call.
    /// </summary>
    public void ChooseActions()
    {
        // Read before the early return and used to skip the Evuck actions and civic slot filling.
        bool IsObscura = this.IsObscuraInvadedRace;
        if ( this.IsBetrayalControlledRace )
            return;
        
        if ( this.GetNumberOfOwnedPlanets( true ) <= 0 )
        {
            this.CurrentCivicActions.Clear();
            this.CurrentMilitaryActions.Clear();
            this.CurrentSpecialActions.Clear();
        }
        else
        {
            #region for a spacefaring race, see if we should start attacking or preying on a race
            if ( this.IsSpacefaring )
            {
                #region BurlustTurmoil
                // During turmoil months, targets the met race with the lowest armada power among
                // those that still own a planet and toward which this race need not stay friendly.
                // Because an equal power returns early, the first race found wins ties.
                if ( this.RemainingMonthsOfBurlustTurmoil > 0 )
                {
                    if ( RaceActionType.Attack_BurlustTurmoil.GetData().GetChoiceWeight( this, true, true ) > 0 )
                    {
                        RaceState BestTargetOfOpportunity = null;
                        int BestTargetPower = 0;
                        World.Instance.DoForRacesMeeting( null, delegate ( RaceState Race )
                        {
                            if ( Race == this )
                                return;
                            if ( Race.GetNumberOfOwnedPlanets( true ) <= 0 )
                                return;
                            if ( this.GetMustBeFriendlyTowards( Race.TypeData.Type ) )
                                return;

                            int ThisPower = Race.GetTotalEffectiveArmadaPower();
                            if ( BestTargetOfOpportunity != null &&
                                    BestTargetPower <= ThisPower )
                                return;

                            BestTargetOfOpportunity = Race;
                            BestTargetPower = ThisPower;
                        } );

                        if ( BestTargetOfOpportunity != null )
                        {
                            MetaMapNode LeastDefendedPlanet = BestTargetOfOpportunity.GetLeastDefendedPlanet();
                            if ( LeastDefendedPlanet != null )
                            {
                                // An existing Attack_BurlustTurmoil on the same planet is not
                                // duplicated, but the method still returns, skipping every later
                                // choice this call.
                                if ( !this.GetHasCurrentActionOfType( RaceActionType.Attack_BurlustTurmoil, LeastDefendedPlanet ) )
                                {
                                    RaceAction NewAction = RaceAction.Create( this, RaceActionType.Attack_BurlustTurmoil );
                                    NewAction.TargetNode = LeastDefendedPlanet;
                                    NewAction.RelatedRaceType = NewAction.TargetNode.Owner.Type;

                                    this.StartNewAction( NewAction, BleatType.None );
                                }
                                this.ReevaluateAllArmadaPriorities();
                                return;
                            }
                        }
                    }
                }
                #endregion
                // NotPlanetSpammingEnough is true when the race has at least three armadas per
                // owned non-destroyed planet, and both attack branches below require it. Example:
                // 2 planets with 6 armadas pass; 5 armadas do not.
                int WarsWithCount = this.GetCountOfWars( true );
                int NumberOfOwnedPlanetsMinusDestroyed = this.GetNumberOfOwnedPlanets( false );
                int ArmadasForNonSessile = this.GetTotalArmadas();
                bool NotPlanetSpammingEnough = ( ArmadasForNonSessile >= (3 * NumberOfOwnedPlanetsMinusDestroyed) );
                #region PreyOnCriticallyWeak
                // Preying needs the race type to allow it, a positive choice weight, total ground
                // power of at least 10, no Federation alliance and at most two wars.
                if ( ( this.TypeData.WillAttackCriticallyWeakPlanets &&
                         RaceActionType.Attack_PreyOnCriticallyWeakPlanet.GetData().GetChoiceWeight( this, true, true ) > 0 &&
                         this.GetEffectiveTotalGroundPower() >= 10d &&
                         (this.CurrentAlliance != AllianceType.Federation) &&
                         (WarsWithCount <= 2) ) &&
                     NotPlanetSpammingEnough )
                {
                    MetaMapNode TargetNode = null;
                    int ThisAttack = this.GetTotalEffectiveArmadaPower();
                    // Takes the first major planet in AllPlanets order that has at most 5
                    // population, an owner this race need not be friendly to with attitude below
                    // 10, and an owner whose armada power this race matches or exceeds.
                    for ( int i = 0; i < World.Instance.AllPlanets.Count; i++ )
                    {
                        MetaMapNode Node = World.Instance.AllPlanets[i];
                        if ( !Node.TypeData.IsMajorDockableNode )
                            continue;
                        if ( this.GetMustBeFriendlyTowards( Node.Owner.Type ) )
                            continue;
                        if ( this.GetAttitude( Node.Owner.Type ) >= 10 )
                            continue;
                        if ( Node.GetTotalPopulation( true ) > 5 )
                            continue;
                        int EnemyPower = Node.Owner.State.GetTotalEffectiveArmadaPower();
                        // Against the betrayal-controlled race, power is multiplied while
                        // HydralMaxPlanetsHeld is under 4: by 3 at 3, by 10 at 2, and by 20 at 1
                        // or lower. Example: power 50 with HydralMaxPlanetsHeld 2 counts as 500.
                        if ( Node.Owner.State.IsBetrayalControlledRace &&
                             World.Instance.HydralMaxPlanetsHeld < 4 )
                        {
                            switch ( World.Instance.HydralMaxPlanetsHeld )
                            {
                                case 3:
                                    EnemyPower *= 3;
                                    break;
                                case 2:
                                    EnemyPower *= 10;
                                    break;
                                default:
                                    EnemyPower *= 20;
                                    break;
                            }
                        }
                        if ( ThisAttack < EnemyPower )
                            continue;

                        TargetNode = Node;
                        break;
                    }
                    if ( TargetNode != null )
                    {
                        if ( !this.GetHasCurrentActionOfType( RaceActionType.Attack_PreyOnCriticallyWeakPlanet, TargetNode ) )
                        {
                            // Starting a new prey target clears every current military action
                            // first, which the other attack branches do not do.
                            this.CurrentMilitaryActions.Clear();

                            RaceAction NewAction = RaceAction.Create( this, RaceActionType.Attack_PreyOnCriticallyWeakPlanet );
                            NewAction.TargetNode = TargetNode;
                            NewAction.RelatedRaceType = NewAction.TargetNode.Owner.Type;
                            StartNewAction( NewAction, BleatType.None );
                        }
                        this.ReevaluateAllArmadaPriorities();
                        return;
                    }
                }
                #endregion
                #region Marauders
                // Marauding allows at most one war. The attitude ceiling starts from the race's
                // setting; FearEmpire lifts a negative ceiling to 0 or raises a positive one by
                // half, Federation quarters a positive one, then race status shifts it. Example:
                // 40 under FearEmpire becomes 60, and 160 when Warlike; 40 under Federation
                // becomes 10.
                if ( ( RaceActionType.Attack_TargetOfOpportunity.GetData().GetChoiceWeight( this, true, true ) > 0 &&
                       (WarsWithCount <= 1) ) &&
                     NotPlanetSpammingEnough )
                {
                    int AttitudeMustBeLessThanThis = this.TypeData.AttacksOfOpportunity_AttitudeCannotBeHigherThan;
                    if ( this.CurrentAlliance == AllianceType.FearEmpire )
                    {
                        //These guys are even worse, attack races they don't like even more often
                        if ( AttitudeMustBeLessThanThis < 0 )
                            AttitudeMustBeLessThanThis = 0;
                        else
                            AttitudeMustBeLessThanThis += ( AttitudeMustBeLessThanThis / 2 );
                    }
                    if ( this.CurrentAlliance == AllianceType.Federation )
                    {
                        //Federation races are better at tolerating people.
                        if ( AttitudeMustBeLessThanThis > 0 )
                            AttitudeMustBeLessThanThis /= 4;
                    }

                    switch ( this.CurrentState )
                    {
                        case RaceStatus.UneasyTruce:
                            AttitudeMustBeLessThanThis -= 100; break;
                        case RaceStatus.Truce:
                            AttitudeMustBeLessThanThis -= 300; break;
                        case RaceStatus.Warlike:
                            AttitudeMustBeLessThanThis += 100; break;
                        case RaceStatus.InternalWar:
                            AttitudeMustBeLessThanThis -= 200; break;
                    }

                    // A candidate is skipped when its power, after the same betrayal-race
                    // multiplier as above, exceeds own armada power times MustOutnumberBy.
                    // Example: own power 100 and a factor of 0.5 allow targets up to 50. Among the
                    // remaining races the weakest wins, the first found on ties.
                    float MyPowerMustBeMoreThanThis = this.GetTotalEffectiveArmadaPower() * this.TypeData.AttacksOfOpportunity_MustOutnumberBy;
                    RaceState BestTargetOfOpportunity = null;
                    int BestTargetPower = 0;
                    World.Instance.DoForRacesMeeting( null, delegate ( RaceState Race )
                    {
                        if ( Race == this )
                            return;
                        if ( Race.GetNumberOfOwnedPlanets( true ) <= 0 )
                            return;
                        if ( this.GetAttitude( Race.TypeData.Type ) >= AttitudeMustBeLessThanThis )
                            return;
                        if ( this.GetMustBeFriendlyTowards( Race.TypeData.Type ) )
                            return;

                        int OtherRacePower = Race.GetTotalEffectiveArmadaPower();
                        if ( Race.IsBetrayalControlledRace &&
                             World.Instance.HydralMaxPlanetsHeld < 4 )
                        {
                            switch ( World.Instance.HydralMaxPlanetsHeld )
                            {
                                case 3:
                                    OtherRacePower *= 3;
                                    break;
                                case 2:
                                    OtherRacePower *= 10;
                                    break;
                                default:
                                    OtherRacePower *= 20;
                                    break;
                            }
                        }
                        if ( MyPowerMustBeMoreThanThis < OtherRacePower ) //don't choose it as an enemy if we can't crush it
                            return;

                        if ( BestTargetOfOpportunity != null &&
                                BestTargetPower <= OtherRacePower )
                            return;

                        BestTargetOfOpportunity = Race;
                        BestTargetPower = OtherRacePower;
                    } );

                    if ( BestTargetOfOpportunity != null )
                    {
                        MetaMapNode LeastDefendedPlanet = BestTargetOfOpportunity.GetLeastDefendedPlanet();
                        if ( LeastDefendedPlanet != null )
                        {
                            if ( !this.GetHasCurrentActionOfType( RaceActionType.Attack_TargetOfOpportunity, LeastDefendedPlanet ) )
                            {
                                RaceAction NewAction = RaceAction.Create( this, RaceActionType.Attack_TargetOfOpportunity );
                                NewAction.TargetNode = LeastDefendedPlanet;
                                NewAction.RelatedRaceType = NewAction.TargetNode.Owner.Type;

                                this.StartNewAction( NewAction, BleatType.None );
                            }
                            this.ReevaluateAllArmadaPriorities();
                            return;
                        }
                    }
                }
                #endregion
            }
            #endregion
            #region special actions
            // Evuck actions are skipped for Obscura-invaded races. Each needs this race type in
            // the action's RequiresRace, fewer than two military actions, and no action of that
            // type already running.
            if ( !IsObscura )
            {
                #region Evuck infect
                RaceActionTypeData EvuckInfect = RaceActionType.EvuckInfectEnemyPlanet.GetData();
                if ( EvuckInfect.RequiresRace.Contains( this.TypeData.Type ) &&
                     !this.IsObscuraInvadedRace &&
                     !this.IsBetrayalControlledRace &&
                     ( this.CurrentMilitaryActions.Count < 2 ) &&
                     !this.GetHasCurrentActionOfType( EvuckInfect.Type ) )
                {
                    // Candidate node IDs go into the shared tempStatic_ChooseActionsTargets list,
                    // cleared first so entries left from an earlier use are not picked.
                    tempStatic_ChooseActionsTargets.Clear();
                    World.Instance.DoForRacesMeeting( null, delegate ( RaceState Race )
                    {
                        if ( Race == this )
                            return;

                        float Attitude = this.GetAttitude( Race.TypeData.Type );
                        if ( Attitude > -75 )
                            return; //need VERY bad attitude to get infected

                        // Only races at attitude -75 or below reach this roll, with a percent
                        // chance of 5 + (Attitude + 75) / -5. Example: attitude -75 gives 5
                        // percent and -200 gives 30 percent.
                        if ( Configuration.PermanentRandom.Next( 0, 100 ) >= 5f + ( Attitude + 75f ) / -5f )
                            return; //the worse the attitude, the more likely to infect

                        Race.DoForPlanets( delegate ( MetaMapNode Node )
                        {
                            // Every planet of a chosen race with at least one eligible disease
                            // becomes a candidate; one is picked uniformly at random, the action
                            // starts, and DoActionJustChosenLogic runs on it.
                            if ( Node.GetEligibleDiseases( false ).Count <= 0 )
                                return;
                            
                            tempStatic_ChooseActionsTargets.Add( Node.PrimaryKeyID );
                        } );
                    } );
                    if ( tempStatic_ChooseActionsTargets.Count > 0 )
                    {
                        int NodeID = tempStatic_ChooseActionsTargets[Configuration.PermanentRandom.Next( 0, tempStatic_ChooseActionsTargets.Count )];
                        MetaMapNode TargetNode = World.Instance.FindMetaMapNodeByID( NodeID );
                        
                        RaceAction NewAction = RaceAction.Create( this, EvuckInfect.Type );
                        NewAction.TargetNode = TargetNode;
                        NewAction.RelatedRaceType = NewAction.TargetNode.Owner.Type;
                        this.StartNewAction( NewAction, BleatType.None );
                        NewAction.DoActionJustChosenLogic();
                    }
                }
                #endregion
                #region Evuck steal technology
                RaceActionTypeData EvuckSteal = RaceActionType.EvuckTechnologySpyProbes.GetData();
                if ( EvuckSteal.RequiresRace.Contains( this.TypeData.Type ) &&
                     ( this.CurrentMilitaryActions.Count < 2 ) &&
                     !this.GetHasCurrentActionOfType( EvuckSteal.Type ) )
                {
                    tempStatic_ChooseActionsTargets.Clear();
                    // Only the living met race with the most stealable techs, at least 4, supplies
                    // candidates. The list is cleared each time a new leader is found, so earlier
                    // races' planets drop out, and a tie keeps the earlier race. Planets are kept
                    // by the same eligible-disease test as the infect branch.
                    int highestStealableTechsFoundYet = 0;
                    World.Instance.DoForRacesMeeting( null, delegate ( RaceState Race )
                    {
                        if ( Race == this )
                            return;

                        if ( Race.GetIsStillAlive( false ) == false )
                            return;

                        int stealableTechCount = this.GetTechsICouldStealFrom( Race ).Count;
                        if ( stealableTechCount <= highestStealableTechsFoundYet )
                            return;
                        if ( stealableTechCount < 4 ) //if it's not a really provocative amount, don't bother
                            return;
                        highestStealableTechsFoundYet = stealableTechCount;
                        tempStatic_ChooseActionsTargets.Clear();

                        Race.DoForPlanets( delegate ( MetaMapNode Node )
                        {
                            if ( Node.GetEligibleDiseases( false ).Count <= 0 )
                                return;

                            tempStatic_ChooseActionsTargets.Add( Node.PrimaryKeyID );
                        } );
                    } );
                    if ( tempStatic_ChooseActionsTargets.Count > 0 )
                    {
                        int NodeID = tempStatic_ChooseActionsTargets[Configuration.PermanentRandom.Next( 0, tempStatic_ChooseActionsTargets.Count )];
                        MetaMapNode TargetNode = World.Instance.FindMetaMapNodeByID( NodeID );

                        RaceAction NewAction = RaceAction.Create( this, EvuckSteal.Type );
                        NewAction.TargetNode = TargetNode;
                        NewAction.RelatedRaceType = NewAction.TargetNode.Owner.Type;
                        this.StartNewAction( NewAction, BleatType.None );
                        NewAction.DoActionJustChosenLogic();
                    }
                }
                #endregion
            }
            #region Robot/CCW Disease
            // Runs even for Obscura races. Robotic races use Antivirus, others Quarantine. Each
            // diseased planet visited by this.DoForPlanets adds 25 to a percent chance, and the
            // last one visited supplies the disease type. Example: two diseased planets give 50
            // percent; four or more make it certain.
            RaceActionTypeData CCWCWDisease = this.TypeData.IsRobotic ? RaceActionType.Antivirus.GetData() : RaceActionType.Quarantine.GetData();
            if ( !this.GetHasCurrentActionOfType( CCWCWDisease.Type ) )
            {
                DiseaseType FirstDiseaseFound = DiseaseType.None;
                int Counter = 0;
                this.DoForPlanets( delegate ( MetaMapNode planet )
                {
                   if ( planet.CurrentDisease == DiseaseType.None)
                       return;
                   FirstDiseaseFound = planet.CurrentDisease;
                   Counter +=  25;

                });
                if ( Counter > 0 )
                {
                    if ( Configuration.PermanentRandom.Next(0, 100) < Counter )
                    {
                        RaceAction NewAction = RaceAction.Create(this, CCWCWDisease.Type );
                        NewAction.RelatedDiseaseType = FirstDiseaseFound;
                        this.StartNewAction(NewAction, BleatType.None);
                        NewAction.DoActionJustChosenLogic();
                        
                    }
                }
            }
            #endregion
            #endregion
            #region standard weighted random selections
            // Gathers every action type from BuildManufacturingOutpost onward that may be picked
            // randomly and has positive weight into a civic or military pool, tracking the highest
            // PriorityTier seen in each pool; Special slot types are left out. The -999 start
            // stays only when a pool gets nothing.
            tempStatic_ChoosePeaceableActions.Clear();
            tempStatic_ChooseMilitaryActions.Clear();

            int HighestWeightedPeacefulActionsYet = -999;
            int HighestWeightedMilitaryActionsYet = -999;

            for ( RaceActionType RAT = RaceActionType.BuildManufacturingOutpost; RAT < RaceActionType.Length; RAT++ )
            {
                RaceActionTypeData RATD = RAT.GetData();
                if ( RATD.NeverPickRandomly )
                    continue;
                
                int Weight = RATD.GetChoiceWeight( this, false, false );
                if ( Weight <= 0 )
                    continue;

                switch ( RATD.Slot )
                {
                    case RaceActionSlot.Military:
                        tempStatic_ChooseMilitaryActions.AddItem( RAT, Weight );
                        if ( HighestWeightedMilitaryActionsYet < RATD.PriorityTier )
                            HighestWeightedMilitaryActionsYet = RATD.PriorityTier;
                        break;
                    case RaceActionSlot.Civic:
                        tempStatic_ChoosePeaceableActions.AddItem( RAT, Weight );
                        if ( HighestWeightedPeacefulActionsYet < RATD.PriorityTier )
                            HighestWeightedPeacefulActionsYet = RATD.PriorityTier;
                        break;
                    case RaceActionSlot.Special:
                        break;//we don't deal with any of these here
                }
            } //loop pick all possibilities

            // Types below the top tier are removed from each pool, so only the highest tier can be
            // chosen. Example: civic candidates at tiers 1 and 3 leave only the tier 3 ones.
            for ( RaceActionType RAT = RaceActionType.BuildManufacturingOutpost; RAT < RaceActionType.Length; RAT++ )
            {
                RaceActionTypeData RATD = RAT.GetData();
                if ( RATD.PriorityTier < HighestWeightedPeacefulActionsYet )
                    tempStatic_ChoosePeaceableActions.RemoveAnyItemsMatching( RAT );
            }
            for ( RaceActionType RAT = RaceActionType.BuildManufacturingOutpost; RAT < RaceActionType.Length; RAT++ )
            {
                RaceActionTypeData RATD = RAT.GetData();
                if ( RATD.PriorityTier < HighestWeightedMilitaryActionsYet )
                    tempStatic_ChooseMilitaryActions.RemoveAnyItemsMatching( RAT );
            }

            // Types already running in a slot are removed, so that slot never gets a second action
            // of the same type.
            for ( int i = 0; i < this.CurrentCivicActions.Count; i++ )
            {
                RaceAction Starter = this.CurrentCivicActions[i];
                tempStatic_ChoosePeaceableActions.RemoveAnyItemsMatching( Starter.TypeData.Type );
            }
            for ( int i = 0; i < this.CurrentMilitaryActions.Count; i++ )
            {
                RaceAction Starter = this.CurrentMilitaryActions[i];
                tempStatic_ChooseMilitaryActions.RemoveAnyItemsMatching( Starter.TypeData.Type );
            }

            // Civic filling is skipped for Obscura races. Running civic actions below the new top
            // tier are ended first, and i is stepped back only when EndAction returns true.
            if ( tempStatic_ChoosePeaceableActions.GetHasItems() && ! IsObscura )
            {
                for ( int i = 0; i < this.CurrentCivicActions.Count; i++ )
                {
                    RaceAction ActionToCheck = this.CurrentCivicActions[i];
                    if ( ( ActionToCheck.TypeData.PriorityTier < HighestWeightedPeacefulActionsYet ) &&
                        ( this.EndAction( i, RaceActionSlot.Civic, false ) ) )

                        i--;
                }

                // Fills up to two civic actions, removing each pick from the pool afterwards, so
                // the loop ends once two are running or the pool is empty, whatever
                // TryToAddNewAction does with a pick.
                while ( this.CurrentCivicActions.Count < 2 &&
                        tempStatic_ChoosePeaceableActions.GetHasItems() )
                {
                    RaceAction NewAction = RaceAction.Create( this, tempStatic_ChoosePeaceableActions.PickRandomItemAndReplace( Configuration.PermanentRandom ) );
                    this.TryToAddNewAction(NewAction, RaceType.None);
                    
                    tempStatic_ChoosePeaceableActions.RemoveAnyItemsMatching( NewAction.TypeData.Type );
                }
            }
            // Military slots follow the same steps as civic ones, without the Obscura exclusion.
            if ( tempStatic_ChooseMilitaryActions.GetHasItems() )
            {
                for ( int i = 0; i < this.CurrentMilitaryActions.Count; i++ )
                {
                    RaceAction ActionToCheck = this.CurrentMilitaryActions[i];
                    if ( ( ActionToCheck.TypeData.PriorityTier < HighestWeightedMilitaryActionsYet ) &&
                        ( this.EndAction( i, RaceActionSlot.Military, false ) ) )

                        i--;
                }

                while ( this.CurrentMilitaryActions.Count < 2 &&
                        tempStatic_ChooseMilitaryActions.GetHasItems() )
                {
                    RaceAction NewAction = RaceAction.Create( this, tempStatic_ChooseMilitaryActions.PickRandomItemAndReplace( Configuration.PermanentRandom ) );
                    this.TryToAddNewAction( NewAction, RaceType.None );
                    tempStatic_ChooseMilitaryActions.RemoveAnyItemsMatching( NewAction.TypeData.Type );
                }
            }
            #endregion
        }
    } //ChooseActions
}
