/*
 * Works out a race's science and manufacturing rate multipliers and turns them into effective
 * research and build times, alongside smaller world helpers: looking up or lazily creating ship
 * designs, adding pirate bases, converting solar months to game seconds, placing a black market,
 * forming the federation, granting bribe items and placing news ticker items. Both multiplier
 * methods first add up flat contributions from race data, techs, planets, outposts and buildings,
 * then multiply by penalties, events, actions and alliances. They walk the map through
 * DoForPlanets and DoForPlanetsAndOutposts, whose lambdas change the caller's running totals in
 * place. When WriteString is set they rebuild a breakdown string with one localized line per
 * contribution.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using System.Runtime.CompilerServices;

//it is not okay to remove these two lines.  They are necessary for the root Game object.

public partial class World
{
    #region methods
    /// <summary>
    /// Returns the science rate for Race as a sum of additions followed by multipliers, never below
    /// 0.001. For example, starting skill 2 with prowess 1.5 and one unlocked tech worth 1 research
    /// gives 2 + 1.5 = 3.5, and membership in Technocracy then makes it 4.2. UnlockedTechs may be
    /// null, which skips tech additions. LogTarget may be null, which turns off the debug trace.
    /// </summary>
    public float GetScienceMultiplier( ZenmevelEnumIndexedArray_TechType<bool> UnlockedTechs, RaceType Race, bool WriteString, ZenmevelCharacterBuffer LogTarget )
    {
        // Clears the previous breakdown so each call with WriteString builds it from scratch, each
        // part starting with a newline.
        if ( WriteString )
            this.ScienceMultiplierParts = "";

        // In Betrayal mode a None race is treated as the player's race, so the dynamic-crafting
        // defaults below are not used in that mode.
        if ( Instance.GameMode == GameModeType.Betrayal_EXP1 && Race == RaceType.None )
            Race = Instance.PlayerRace; //not sure about this, but should be fine...
        
        float finalResult = 0f;
        float workingResult = 0f;
        // Prowess scales the fear boost and every tech research addition. It stays 1 only if
        // neither branch below replaces it.
        float opponentProwess = 1f;

        if ( Race != RaceType.None )
        {
            // The race's starting technical skill is the flat base of the sum.
            workingResult = Race.GetData().State.TechnicalStartingSkill;
            finalResult += workingResult;
            if ( WriteString )
                this.ScienceMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_TechnicalStartingSkill" ), workingResult.ToString( "#,##0.##" ) );

            opponentProwess = Race.GetData().TechnicalProwessMultiplier;
            if ( Instance.GameMode == GameModeType.TechRace_EXP2 )
            {
                // Tech Race mode adds a full point to prowess, so every scaled tech addition below
                // grows too.
                opponentProwess += 1f;
            }
            if( WriteString )
                this.ScienceMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_OwnerTechnicalProwess" ), opponentProwess.ToString( "#,##0.##" ) );
            // The fear boost only applies while the race still has months of it left and is not
            // under Betrayal control, and it is scaled by prowess.
            if ( Race.GetData().State.HasBoostedScienceRateForXMonthsOutOfFearOfHydral > 0 && !Race.GetData().State.IsBetrayalControlledRace )
            {
                workingResult = Instance.DifficultyStrategic.TemporaryScienceBoostBetrayalAfterScienceCapture * opponentProwess;
                finalResult += workingResult;
                if ( WriteString )
                    this.ScienceMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_AdditionForMonthsOutOfFearOfGrowingHydralEmpire" ), workingResult.ToString( "#,##0.##" ), Race.GetData().State.HasBoostedScienceRateForXMonthsOutOfFearOfHydral );
            }
        }
        else
        {
            //ok, so this can only be used in dynamic crafting, but we'll want it to be reasonably balanced anyway
            workingResult = 9.6f;
            // A race of None gets a fixed base of 9.6 and a low prowess of 0.2, so unlocked tech
            // research additions count at one fifth of their value.
            finalResult += workingResult;
            if ( WriteString )
                this.ScienceMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_TechnicalStartingSkill" ), workingResult.ToString( "#,##0.##" ) );
            opponentProwess = 0.2f;
            if ( WriteString )
                this.ScienceMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_OwnerTechnicalProwess" ), opponentProwess.ToString( "#,##0.##" ) );
        }

        if( LogTarget != null )
        {
            // The log gets a header before the tech section, so a reader can tell which method
            // wrote the lines that follow.
            LogTarget.Add( Environment.NewLine ).Add( "= GetScienceMultiplier" );
        }

        //add techs
        float baseAdditionNonOutpost = 0f;
        // Per-outpost tech bonuses are collected here instead of being added to the total, because
        // they are applied once for each qualifying science outpost further down.
        float baseAdditionPerOutpost = 0f;

        if ( LogTarget != null )
        {
            LogTarget.Add( Environment.NewLine ).Add( "baseAdditionNonOutpost = " ).Add( baseAdditionNonOutpost );
            LogTarget.Add( Environment.NewLine ).Add( "baseAdditionPerOutpost = " ).Add( baseAdditionPerOutpost );
        }
        if( UnlockedTechs != null )
        {
            // Walks every tech type from None up to but not including Length, skipping the locked
            // ones.
            for( TechType type = TechType.None; type < TechType.Length; type++ )
            {
                if( UnlockedTechs[type] == false )
                {
                    continue;
                }
                TechTypeData data = type.GetData();
                // An outpost addition is not scaled by prowess, unlike the research addition just
                // below.
                if( data.ScienceOutpostBenefitAddition > 0 )
                {
                    workingResult = data.ScienceOutpostBenefitAddition;
                    baseAdditionPerOutpost += workingResult;
                    if( WriteString )
                        this.ScienceMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_TechOutpost"), workingResult.ToString("#,##0.##"), data.Name );
                }
                if( data.ScientificResearchAddition > 0 )
                {
                    workingResult = data.ScientificResearchAddition * opponentProwess;
                    baseAdditionNonOutpost += workingResult;
                    if( WriteString )
                        this.ScienceMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_Tech"), workingResult.ToString("#,##0.##"), data.Name );
                }
            }
        }
        // Only the non-outpost tech total joins the result now; baseAdditionPerOutpost is used
        // later, per outpost.
        finalResult += baseAdditionNonOutpost;

        // The lambda adds to the captured finalResult and workingResult, so DoForPlanets has to
        // finish before the next step reads them.
        Instance.DoForPlanets( node =>
        {
            // Only major dockable planets owned by Race count; a positive medical science impact
            // is added and a zero or negative one is ignored.
            if ( node.TypeData.IsMajorDockableNode && node.Owner.Type == Race )
            {
                workingResult = node.GetRCIImpact( RCIBarType.Medical, RCIImpact.ScienceImprovement );
                if ( workingResult > 0 )
                {
                    finalResult += workingResult;
                    if ( WriteString )
                        this.ScienceMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_Medical" ), workingResult.ToString( "#,##0.####" ), node.IndividualName, node.GetRCIImpact( RCIBarType.Medical, RCIImpact.DisplayOnly_LiteralValue ).ToString( "#,##0" ) );
                }
            }
        } );

        if( Race != RaceType.None )
        {
            if( LogTarget != null )
            {
                LogTarget.Add( Environment.NewLine ).Add( "finalMultiplier *= Race.GetData().State.TechnicalProwess = " ).Add( workingResult );
            }

            // A race that is not spacefaring gets half its starting skill added a second time, so
            // skill 4 adds another 2.
            if( Race.GetData().State.IsSpacefaring == false )
            {
                workingResult = Race.GetData().State.TechnicalStartingSkill / 2;
                finalResult += workingResult;
                if (WriteString)
                    this.ScienceMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_NonSpacefaring"), workingResult.ToString("#,##0.##"));
                if ( LogTarget != null )
                {
                    LogTarget.Add( Environment.NewLine ).Add( "race is not spacefaring, so finalMultiplier *= 2 = " ).Add( workingResult );
                }
            }
        }
        if( LogTarget != null )
        {
            LogTarget.Add( Environment.NewLine ).Add( "finalMultiplier = baseMultiplierNonOutpost = " ).Add( finalResult );
        }

        //outpost and building science boosts are added at the end, post round since they are really strong
        if ( Race != RaceType.None )
        {
            // Buildings and outsourced science outposts are processed after the flat sums, so
            // building penalty multipliers here also scale everything added so far.
            Instance.DoForPlanetsAndOutposts( node =>
            {
                if ( node.TypeData.IsMajorDockableNode && node.Owner.Type == Race )
                {
                    //building boosts
                    for ( int i = 0; i < NodeBuildingTypeData.ScienceBoosts.Count; i++ )
                    {
                        // Node.Buildings is indexed by building type and gives how many of that
                        // building the node holds; a count of zero or less skips the entry.
                        int count = node.Buildings[NodeBuildingTypeData.ScienceBoosts[i].Type];
                        if ( count <= 0 )
                            continue;
                        workingResult = count * NodeBuildingTypeData.ScienceBoosts[i].ScientificResearchAddition;
                        finalResult += workingResult;
                        if ( WriteString )
                            this.ScienceMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_Building" ), workingResult.ToString( "#,##0.##" ), NodeBuildingTypeData.ScienceBoosts[i].Name, count );
                    }
                    for ( int i = 0; i < NodeBuildingTypeData.SciencePenalties.Count; i++ )
                    {
                        int count = node.Buildings[NodeBuildingTypeData.SciencePenalties[i].Type];
                        if ( count <= 0 )
                            continue;
                        // The factor applied is the building count times that building's penalty
                        // multiplier, and it multiplies the whole running total.
                        workingResult = count * NodeBuildingTypeData.SciencePenalties[i].ScientificResearchPenalty_Multiplier;
                        finalResult *= workingResult;
                        if ( WriteString )
                            this.ScienceMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_Building_Mult" ), workingResult.ToString( "#,##0.##" ), NodeBuildingTypeData.SciencePenalties[i].Name, count );
                    }
                }
                else if ( node.TypeData.Type == MetaMapNodeType.ScienceOutpost )
                {
                    // An outsourced science outpost only counts for Race if its contract boosts
                    // scientific research and Race is the client.
                    if ( node.OutsourcedContract == null )
                        return;
                    if ( node.OutsourcedContract.TypeData.Type != ContractType.BoostScientificResearch )
                        return;
                    if ( node.OutsourcedContract.ClientRace != Race )
                        return;

                    //note: all science outposts are outsourced
                    workingResult = node.TypeData.AdditionToScience + baseAdditionPerOutpost;
                    if ( node.CurrentEvent != null && node.CurrentEvent.Type.GetData().MakesOutpostHalfAsEffective )
                        workingResult /= 2;
                    finalResult += workingResult;
                    if ( WriteString )
                        this.ScienceMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_Outsourcing" ), workingResult.ToString( "#,##0.##" ), node.TypeData.NonRaceSpecificName );
                }
            } );
        }

        // The stagnation event cuts the rate to a tenth, so a total of 12 becomes 1.2, and
        // additions made after this step are not reduced.
        if( Race.GetData().State != null && Race.GetData().State.GetHasEventAnywhere( NodeEventType.TechnologyResearchStagnation ) )
        {
            workingResult = 0.1f;
            finalResult *= workingResult;
            if (WriteString)
                this.ScienceMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_TechnologyResearchStagnation"), workingResult.ToString("#,##0.##"));
            if( LogTarget != null )
            {
                LogTarget.Add( Environment.NewLine ).Add( "race has TechnologyResearchStagnation, so finalMultiplier /= 10f = " ).Add( workingResult );
            }
        }

        // This pass counts outposts and planets that add science directly, apart from the
        // outsourced ones handled above.
        Instance.DoForPlanetsAndOutposts( node =>
        {
            if( node.TypeData.AdditionToScience <= 0 )
                return;
            // For a real race only its own nodes that are not player-owned count; for None only
            // player-owned nodes count.
            if ( Race != RaceType.None )
            {
                if ( node.Owner.Type != Race || node.GetIsPlayerOwned( true ) )
                    return;
            }
            else
            {
                if ( node.GetIsPlayerOwned( true ) == false )
                    return;
            }
            // With a real race, player-owned nodes have already returned above, so this skip only
            // matters in the None case.
            if ( node.OutsourcedContract != null && node.GetIsPlayerOwned( true ) )
                return; //we add these in the outposts section since they are way better there
            workingResult = node.TypeData.AdditionToScience;
            // The per-outpost tech bonus only goes to science outposts, and the event halving
            // applies after it has been added.
            if( node.TypeData.Type == MetaMapNodeType.ScienceOutpost )
                workingResult += baseAdditionPerOutpost;
            if( node.CurrentEvent != null && node.CurrentEvent.Type.GetData().MakesOutpostHalfAsEffective )
                workingResult /= 2;
            finalResult += workingResult;
            if ( WriteString )
                this.ScienceMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_Outpost"), workingResult.ToString( "#,##0.##" ), node.TypeData.NonRaceSpecificName );
        } );



        // Action additions and multipliers only apply to a real race.
        if( Race != RaceType.None )
        {
            RaceState state = Race.GetData().State;
            // All additive action deltas run in this first pass, so the multipliers in the second
            // pass scale them too.
            state.DoForActions( action =>
            {
                if ( action.TypeData.ScienceAdditionDelta > 0 )
                {
                    workingResult = action.TypeData.ScienceAdditionDelta;
                    finalResult += workingResult;
                    if ( WriteString )
                        this.ScienceMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "BirthDeath_AdditiveFromAction" ), workingResult.ToString( "+#,##0.###;-#,##0.###" ), action.TypeData.Name );
                }
            } );
            state.DoForActions( action => //another loop, so the multipliers are all done after the additions, just like in the os
            {
                // Only deltas above zero are applied, so an action cannot zero out or flip the
                // rate here.
                if ( action.TypeData.ScienceMultiplierDelta > 0 )
                {
                    workingResult = action.TypeData.ScienceMultiplierDelta;
                    finalResult *= workingResult;
                    if ( WriteString )
                        this.ScienceMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "BirthDeath_MultiplierFromAction" ), workingResult.ToString( "#,##0.###" ), action.TypeData.Name );
                }
            } );

            if ( state.CurrentAlliance == AllianceType.Technocracy )
            {
                // Technocracy multiplies by 1.2 after every action, so it also scales the action
                // additions.
                finalResult *= 1.2f;
                if ( LogTarget != null )
                {
                    LogTarget.Add(Environment.NewLine).Add("Race is technocracy, so finalResult *= 1.2f = ").Add(finalResult);
                }
                if (WriteString)
                    this.ScienceMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_Technocracy"), 1.2f.ToString("0.#"));
            }
            if ( Instance.GameMode == GameModeType.TechRace_EXP2 )
            {
                // This flat 40 comes after every multiplier, so no penalty or alliance changes it.
                finalResult += 40f; //super high starting science rate
                if ( LogTarget != null )
                {
                    LogTarget.Add(Environment.NewLine).Add("GameMode is tech race, so finalResult += 40f = ").Add(finalResult);
                }
                if (WriteString)
                    this.ScienceMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_TechRace"), 40f.ToString("0.#"));
            }
        }

        // The floor keeps callers that divide by the result finite; at 0.001 a 12 month project
        // takes 12000 months.
        if ( finalResult < 0.001f )
            finalResult = 0.001f; //don't allow a divide by zero

        return finalResult;
    }
    /// <summary>
    /// Returns the manufacturing rate for Race as a sum followed by multipliers, with the same
    /// 0.001 floor and the same WriteString breakdown as the science version. Unlike science, tech
    /// additions are not scaled by any prowess and there is no debug log.
    /// </summary>
    public float GetManufacturingMultiplier( ZenmevelEnumIndexedArray_TechType<bool> UnlockedTechs, RaceType Race, bool WriteString )
    {
        if ( WriteString )
            this.ManufacturingMultiplierParts = "";

        // Matches the science method: in Betrayal mode a None race is read as the player's race.
        if ( Instance.GameMode == GameModeType.Betrayal_EXP1 && Race == RaceType.None )
            Race = Instance.PlayerRace; //not sure about this, but should be fine...

        float finalResult = 0f;
        float workingResult = 0f;

        if ( Race != RaceType.None )
        {
            // The race's own manufacturing speed is the starting base.
            workingResult = Race.GetData().ManufacturingSpeed;
            finalResult += workingResult;
            if ( WriteString )
                this.ManufacturingMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_OwnerConstruction" ), workingResult.ToString( "#,##0.##" ) );
            switch ( Instance.GameMode )
            {
                case GameModeType.Invasion_EXP1:
                    // In Invasion mode an Obscura-invaded race gains the current Obscura power
                    // growth divided by 1.6, so a growth of 4 adds 2.5. The breakdown also shows
                    // the difficulty's monthly min and max divided the same way.
                    if ( Race.GetData().State.IsObscuraInvadedRace )
                    {
                        float divisor = 1.6f; //the individual civs are much worse than the planets overall, and it still averages out
                        workingResult = Instance.ObscuraPowerGrowth / divisor;
                        finalResult += workingResult;
                        if ( WriteString )
                            this.ManufacturingMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_ObscuraGrowth" ), workingResult.ToString( "#,##0.##" ), ( Instance.DifficultyStrategic.MonthlyObscuraPowerMin / divisor ).ToString( "#,##0.####" ), ( Instance.DifficultyStrategic.MonthlyObscuraPowerMax / divisor ).ToString( "#,##0.####" ) );
                    }
                    break;
            }
        }
        else
        {
            //just artificial for dynamic crafting
            workingResult = 1.2f;
            // A race of None gets an artificial base of 1.2.
            finalResult += workingResult;
            if ( WriteString )
                this.ManufacturingMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_OwnerConstruction" ), workingResult.ToString( "#,##0.##" ) );
        }

        //techs
        float baseAdditionNonOutpost = 1f; //+1 base for everyone
        if( UnlockedTechs != null )
        {
            // Tech scan starts at SolettaArray, so tech types declared before it in the enum never
            // add manufacturing speed.
            for( TechType type = TechType.SolettaArray; type < TechType.Length; type++ )
            {
                if( UnlockedTechs[type] == false )
                {
                    continue;
                }
                TechTypeData data = type.GetData();
                if( data.ManufacturingSpeedAddition > 0 )
                {
                    workingResult = data.ManufacturingSpeedAddition;
                    baseAdditionNonOutpost += workingResult;
                    if ( WriteString )
                        this.ManufacturingMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_Tech" ), workingResult.ToString( "#,##0.##" ), data.Name );
                }
            }
        }
        // When Race shares a non-None alliance with Andor, it borrows the manufacturing bonus of
        // Andor's alliance techs that Andor has researched.
        if ( Race.GetData().State.CurrentAlliance != AllianceType.None
            && Race.GetData().State.CurrentAlliance == RaceType.Andor.GetData().State.CurrentAlliance )
        {//didn't end up making this a network perk anymore, since it was out of the spirit of the andorian alliance ethos
            // The range is inclusive of both named techs and relies on the enum order between
            // them.
            for ( TechType type = TechType.Exp2_Andor_AndorianEfficiency; type <= TechType.Exp2_Andor_ConsortiumIndustriousness; type++ )
            {
                // Techs Race already has are skipped, since they were already counted in the loop
                // above.
                if ( UnlockedTechs[type] ) //we want ones the player does NOT have
                    continue;
                if ( RaceType.Andor.GetData().State.ResearchedTechs[type] == false )
                    continue;
                TechTypeData data = type.GetData();
                if ( data.ManufacturingSpeedAddition > 0 )
                {
                    workingResult = data.ManufacturingSpeedAddition;
                    baseAdditionNonOutpost += workingResult;
                    if ( WriteString )
                        this.ManufacturingMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_Tech" ) + " (From Alliance)", workingResult.ToString( "#,##0.##" ), data.Name );
                }
            }
        }
        // The flat base of 1 plus all tech additions join the total here.
        finalResult += baseAdditionNonOutpost;

        Instance.DoForPlanets( node =>
        {
            if ( node.TypeData.IsMajorDockableNode && node.Owner.Type == Race )
            {
                workingResult = node.GetRCIImpact( RCIBarType.Economic, RCIImpact.ManufacturingImprovement );
                // Economic impact can be negative, so any nonzero value is added and its sign is
                // shown in the breakdown.
                if ( workingResult != 0 )
                {
                    finalResult += workingResult;
                    if ( WriteString )
                        this.ManufacturingMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_Economy" ), ((workingResult>0?"+":"")+workingResult.ToString( "#,##0.#####" )), node.IndividualName, node.GetRCIImpact( RCIBarType.Economic, RCIImpact.DisplayOnly_LiteralValue ).ToString( "#,##0" ) );
                }
            }
        } );

        Instance.DoForPlanetsAndOutposts( node =>
        {
            // Same owner filter as the science outpost pass: Race's non-player nodes, or player
            // nodes when Race is None; outsourced player nodes are skipped.
            if ( node.TypeData.AdditionToManufacturing <= 0 )
                return;
            if ( Race != RaceType.None )
            {
                if ( node.Owner.Type != Race || node.GetIsPlayerOwned( true ) )
                    return;
            }
            else
            {
                if ( node.GetIsPlayerOwned( true ) == false )
                    return;
            }
            if ( node.OutsourcedContract != null && node.GetIsPlayerOwned( true ) )
                return;
            // An event that halves outpost output halves this direct addition, so 3 becomes 1.5.
            if ( node.CurrentEvent != null && node.CurrentEvent.Type.GetData().MakesOutpostHalfAsEffective )
                workingResult = node.TypeData.AdditionToManufacturing / 2;
            else
                workingResult = node.TypeData.AdditionToManufacturing;

            finalResult += workingResult;
            if ( WriteString )
                this.ManufacturingMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_Outpost"), workingResult.ToString( "#,##0.##" ), node.TypeData.NonRaceSpecificName );
        } );

        //add node manufacturing boost
        if ( Race != RaceType.None )
        {
            // Buildings, disease and outsourced manufacturing outposts come after the flat sums,
            // so their multipliers scale everything above.
            Instance.DoForPlanetsAndOutposts( node =>
            {
                if ( node.TypeData.IsMajorDockableNode && node.Owner.Type == Race )
                {
                    //building boosts
                    for ( int i = 0; i < NodeBuildingTypeData.ManufacturingSpeedBoosts.Count; i++ )
                    {
                        int count = node.Buildings[NodeBuildingTypeData.ManufacturingSpeedBoosts[i].Type];
                        if ( count <= 0 )
                            continue;
                        workingResult = count * NodeBuildingTypeData.ManufacturingSpeedBoosts[i].ManufacturingSpeedAddition;
                        finalResult += workingResult;
                        if ( WriteString )
                            this.ManufacturingMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_Building" ), workingResult.ToString( "#,##0.##" ), NodeBuildingTypeData.ManufacturingSpeedBoosts[i].Name, count );
                    }
                    for ( int i = 0; i < NodeBuildingTypeData.ManufacturingSpeedPenalties.Count; i++ )
                    {
                        int count = node.Buildings[NodeBuildingTypeData.ManufacturingSpeedPenalties[i].Type];
                        if ( count <= 0 )
                            continue;
                        // As with science, the penalty factor is the building count times the
                        // per-building multiplier.
                        workingResult = count * NodeBuildingTypeData.ManufacturingSpeedPenalties[i].ManufacturingSpeedPenalty_Multiplier;
                        finalResult *= workingResult;
                        if ( WriteString )
                            this.ManufacturingMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_Building_Mult" ), workingResult.ToString( "#,##0.##" ), NodeBuildingTypeData.ManufacturingSpeedPenalties[i].Name, count );
                    }
                    if ( node.CurrentDisease != DiseaseType.None && node.CurrentDisease.GetData().ReducesManufacturingRate )
                    {
                        // Disease scales output by one minus infection magnitude with a floor of
                        // 0.4. Magnitude 0.25 gives 0.75, while magnitude 0.75 would give 0.25 and
                        // is raised to 0.4.
                        float manufacturing = 1f - node.GetInfectionMagnitude(true);
                        if (manufacturing < 0.4f)
                            manufacturing = 0.4f;
                        workingResult = manufacturing;
                        finalResult *= workingResult;
                        if (WriteString)this.ManufacturingMultiplierParts += "\n" + string.Format(Language.Current.GetValue("ConstructionMultiplier_Disease"), workingResult.ToString("#,##0.##"), node.CurrentDisease.GetData().Name, node.IndividualName);
                    }
                }
                else if ( node.TypeData.Type == MetaMapNodeType.ManufacturingOutpost )
                {
                    if ( node.OutsourcedContract == null )
                        return;
                    // Only a construction-boost contract with Race as the client counts. It adds a
                    // flat 3, or 1.5 while the outpost's event halves it.
                    if ( node.OutsourcedContract.TypeData.Type != ContractType.BoostOutpostAndBuildingConstruction )
                        return;
                    if ( node.OutsourcedContract.ClientRace != Race )
                        return;
                    if ( node.CurrentEvent != null && node.CurrentEvent.Type.GetData().MakesOutpostHalfAsEffective )
                        workingResult = 1.5f;
                    else
                        workingResult = 3f;

                    finalResult += workingResult;
                    if ( WriteString )
                        this.ManufacturingMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_Outsourcing" ), workingResult.ToString( "#,##0.##" ), node.TypeData.NonRaceSpecificName );
                }
            } );
        }

        if ( Race != RaceType.None )
        {
            if ( Race.GetData().State.CurrentAlliance == AllianceType.ThoraxianProtectorate )
            {
                // In the Thoraxian Protectorate, Thoraxians gain 1.2 for each other member race
                // passed by DoForRacesMeeting, so two such members give 1.44. Every other member
                // takes a flat 0.8.
                if ( Race == RaceType.Thoraxian )
                {
                    Instance.DoForRacesMeeting( null, race =>
                    {
                        if ( race.TypeData.Type == Race )
                            return;
                        if ( race.TypeData.State.CurrentAlliance != AllianceType.ThoraxianProtectorate )
                            return; //they have to be an Alliance too
                        workingResult = 1.2f;
                        finalResult *= workingResult;
                        if ( WriteString )
                            this.ManufacturingMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_ThoraxianProtectorate" ), workingResult.ToString( "#,##0.##" ) );
                    } );
                }
                else
                {
                    workingResult = 0.8f;
                    finalResult *= workingResult;
                    if ( WriteString )
                        this.ManufacturingMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_ThoraxianProtectorate" ), workingResult.ToString( "#,##0.##" ) );
                }
            }

            RaceState state = Race.GetData().State;
            // Only action multipliers touch manufacturing; there is no additive action pass here,
            // and deltas of zero or below are ignored.
            state.DoForActions( action =>
            {
                if ( action.TypeData.ManufacturingMultiplierDelta > 0 )
                {
                    workingResult = action.TypeData.ManufacturingMultiplierDelta;
                    finalResult *= workingResult;
                    if ( WriteString )
                        this.ManufacturingMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "BirthDeath_MultiplierFromAction" ), workingResult.ToString( "#,##0.###" ), action.TypeData.Name );
                }
            } );
        }

        if ( finalResult < 0.001f )
            finalResult = 0.001f; //don't allow a divide by zero

        return finalResult;
    }

    /// <summary>
    /// Shortcut for the full overload with no debug log.
    /// </summary>
    public int GetScienceEffectiveMonths( int OriginalMonths, ZenmevelEnumIndexedArray_TechType<bool> UnlockedTechs, RaceType Race )
    {
        return GetScienceEffectiveMonths( OriginalMonths, UnlockedTechs, Race, null );
    }
    /// <summary>
    /// Divides the base duration by the science multiplier and rounds up, with a floor of 3 months.
    /// For example, 24 months at multiplier 5 gives 4.8, rounded up to 5, while multiplier 10 gives
    /// 2.4, rounded up to 3.
    /// </summary>
    public int GetScienceEffectiveMonths( int OriginalMonths, ZenmevelEnumIndexedArray_TechType<bool> UnlockedTechs, RaceType Race, ZenmevelCharacterBuffer LogTarget )
    {
        // WriteString is false here, so the science breakdown string is not rebuilt.
        float multiplier = GetScienceMultiplier( UnlockedTechs, Race, false, LogTarget );
        if ( LogTarget != null )
        {
            LogTarget.Add( Environment.NewLine ).Add( "= GetScienceEffectiveMonths" );
        }
        // OriginalMonths is converted to float for the division, so the fraction survives until
        // CeilToInt rounds it up.
        int months = Mathf.CeilToInt( OriginalMonths / multiplier );
        if ( LogTarget != null )
        {
            LogTarget.Add( Environment.NewLine ).Add( "months = Mathf.CeilToInt( (float)OriginalMonths / multiplier ) = " ).Add( months );
        }
        if ( months < 3 )
        {
            months = 3; //fastest speed is always 3 months
            if ( LogTarget != null )
            {
                LogTarget.Add( Environment.NewLine ).Add( "months = Max(3,months) = " ).Add( months );
            }
        }

        return months;
    }
    /// <summary>
    /// Same math as the science version: ceiling of months divided by the manufacturing multiplier,
    /// at least 3, and without a log.
    /// </summary>
    public int GetManufacturingEffectiveMonths( int OriginalMonths, ZenmevelEnumIndexedArray_TechType<bool> UnlockedTechs, RaceType Race )
    {
        float multiplier = GetManufacturingMultiplier( UnlockedTechs, Race, false );
        int months = Mathf.CeilToInt( OriginalMonths / multiplier );
        if ( months < 3 )
            months = 3; //fastest speed is always 3 months
        return months;
    }

    /// <summary>
    /// Expansion None counts as always enabled; any other value must be in EnabledExpansions.
    /// </summary>
    public bool GetIsExpansionEnabled( Expansion Expansion )
    {
        if ( Expansion == global::Expansion.None )
            return true;
        return EnabledExpansions.Contains( Expansion );
    }

    /// <summary>
    /// For a None race the design comes from the player design table, created and randomly rolled
    /// on first request. If the ship type's expansion is disabled, null is returned and nothing is
    /// stored. Any other race defers to its own race state.
    /// </summary>
    public ShipDesign GetDesignOrNull( ShipType Type, RaceType CreatingRace )
    {
        ShipTypeData data = Type.GetData();
        if ( CreatingRace == RaceType.None )
        {
            if ( PlayerDesigns_DoNotDirectlyReference[Type] != null )
                return PlayerDesigns_DoNotDirectlyReference[Type];
            else if ( !Instance.GetIsExpansionEnabled( Type.GetData().RelatedExpansion ) )
                return null; //do NOT create the ship if the expansion is disabled

            //create if not found
            ShipDesign result = PlayerDesigns_DoNotDirectlyReference[Type] = ShipDesign.Create( Type.GetData(), CreatingRace );
            // The random rolls run once when the design is created; later calls return the stored
            // design unchanged.
            result.DoRandomRolls( CreatingRace );
            return result;
        }
        else
            return CreatingRace.GetData().State.GetDesignOrNull( Type );
    }

    /// <summary>
    /// Adds a pirate base for the race unless the race is None, there are already 100 bases, or the
    /// race is not piratical or not spacefaring.
    /// </summary>
    public void AddNewPirateBase( RaceType BaseRaceType, RaceActionType LogType )
    {
        if ( BaseRaceType == RaceType.None )
            return;
        if ( PirateBases.Count >= 100 )
            return;
        if ( BaseRaceType.GetData().IsNotPiratical )
            return;
        if ( BaseRaceType.GetData().State.IsNotSpacefaring )
            return;
        this.PirateBases.Add( PirateBaseData.Create( BaseRaceType ) );
        // Zero means no first month has been recorded yet, so a base founded before month 1 floors
        // to 0 and leaves the value open for the next base.
        if ( this.FirstPirateBaseFoundedInMonth == 0 )
            this.FirstPirateBaseFoundedInMonth = Mathf.FloorToInt( (float)this.SolarMonths );
        // A log entry is only written when a LogType other than None is given; it goes on the base
        // race's own state.
        if ( LogType != RaceActionType.None )
        {
            RaceAction action = RaceAction.Create( BaseRaceType.GetData().State, LogType );
            action.RelatedRaceType = BaseRaceType;
            BaseRaceType.GetData().State.PassiveLogAction( action );
        }
    }

    public int GetGameSecond()
    {
        return GetGameSecond( (float)SolarMonths );
    }
    /// <summary>
    /// Game time runs at 20 seconds per solar month, rounded down, so 2.49 months gives 49 seconds.
    /// </summary>
    public int GetGameSecond( float SolarDate )
    {        
        float months = SolarDate;
        float seconds = months * 20; //amount of months * 20 (90(months) * 20 = 1800seconds(half an hour))
        return Mathf.FloorToInt( seconds );
    }

    /// <summary>
    /// Picks one major dockable planet, leaving out the player's race's planets if asked, and
    /// places a raceless black market child node at its location.
    /// </summary>
    public void SeedBlackMarket( MersenneTwister Random, bool ExcludePlayerRace )
    {
        List<MetaMapNode> nonPlayerNodes = new List<MetaMapNode>();
        for( int i = 0; i < Instance.AllPlanets.Count; i++ )
        {
            MetaMapNode node = Instance.AllPlanets[i];
            if ( !node.TypeData.IsMajorDockableNode )
                continue;

            if ( ExcludePlayerRace && node.Owner.Type == Instance.PlayerRace )
                continue;

            nonPlayerNodes.Add( node );
        }
        // With no candidate planet the method returns without touching Random, so no black market
        // is placed.
        if( nonPlayerNodes.Count <= 0 )
            return;
        MetaMapNode parent = nonPlayerNodes[Random.Next( 0, nonPlayerNodes.Count )];
        MetaMapTypeData.Helper_PlaceChildNode( Random, MetaMapNodeType.BlackMarket, parent.Location, RaceType.None );
    }

    /// <summary>
    /// True exactly when CurrentCombat is set.
    /// </summary>
    public bool GetIsInNonSimulationCombat()
    {
        if ( CurrentCombat == null )
            return false;
        return true;
    }

    /// <summary>
    /// Walks AllPlanets and calls processor only for major dockable nodes.
    /// </summary>
    public void DoForPlanets( MetaMapNode.ProcessorDelegate processor )
    {
        for ( int i = 0; i < Instance.AllPlanets.Count; i++ )
        {
            MetaMapNode node = Instance.AllPlanets[i];
            if ( !node.TypeData.IsMajorDockableNode )
                continue;

            processor( node );
        }
    }
    /// <summary>
    /// Walks every map node that is dockable but not market dockable, so black-market-style nodes
    /// are left out while both planets and outposts are visited.
    /// </summary>
    public void DoForPlanetsAndOutposts( MetaMapNode.ProcessorDelegate processor )
    {
        for ( int i = 0; i < Instance.AllMetaMapNodes.Count; i++ )
        {
            MetaMapNode node = Instance.AllMetaMapNodes[i];
            if ( !node.TypeData.IsDockableNode )
                continue;
            if ( node.TypeData.IsMarketDockable )
                continue; //excluded from this iteration

            processor( node );
        }
    }
    /// <summary>
    /// Walks every map node and calls processor only for fleet nodes owned by the given race.
    /// </summary>
    public void DoForArmadasOfRace( RaceType Type, MetaMapNode.ProcessorDelegate processor )
    {
        for( int i = 0; i < Instance.AllMetaMapNodes.Count; i++ )
        {
            MetaMapNode node = Instance.AllMetaMapNodes[i];
            if( !node.TypeData.IsFleetNode )
                continue;

            if( node.Owner.Type != Type )
                continue;

            processor( node );
        }
    }

    /// <summary>
    /// With DoPredictionOnly set, only the JoinFederation consequences are recorded and no state
    /// changes. Otherwise the federation is marked formed and each founder joins it, gains 50
    /// founding-partner influence and gets a notification.
    /// </summary>
    public void DoFederationFormationLogic( List<RaceState> FoundingRaces, bool DoPredictionOnly )
    {
        if( !DoPredictionOnly )
            HasFederationFormed = true;
        for( int i = 0; i < FoundingRaces.Count; i++ )
        {
            Contract.AddConsequence( ConsequenceType.JoinFederation, DoPredictionOnly, FoundingRaces[i].TypeData.Name );
            if( !DoPredictionOnly )
            {
                FoundingRaces[i].CurrentAlliance = AllianceType.Federation;
                FoundingRaces[i].ShiftInfluence( InfluenceFactorType.FoundingPartner, 50f, false );
                NotificationTypeData.Hook_RaceJoinsFederation( FoundingRaces[i].TypeData.Type, true );
            }
        }
        // The formation notification goes out once, after every founder has joined.
        if( !DoPredictionOnly )
            NotificationTypeData.Hook_FederationFormed( FoundingRaces );
    }

    /// <summary>
    /// Draws a bribe type from the shared draw bag, putting it back so it can be drawn again, and
    /// increments the player's count for it.
    /// </summary>
    public BribeType GrantBribeItem()
    {
        BribeType result = BribeTypeData.RandomBribesDrawBag.PickRandomItemAndReplace( Configuration.PermanentRandom ).Type;
        PlayerBribeItems[result]++;
        return result;
    }

    /// <summary>
    /// Gives the x position where a new ticker item would start. With an empty ticker that is 10
    /// past the screen width; otherwise it is the leftmost item's offset plus each item's width and
    /// a 100 gap. For example, offset -50 with widths 300 and 200 gives -50 + 400 + 300 = 650.
    /// </summary>
    public int GetHypotheticalXOffsetOfNextTickerItem()
    {
        if( BleatNewsTicker.Count <= 0 )
            return Game.Instance.ActualWidth + 10;
        float result = BleatNewsTickerXOffsetOfLeftmostItem;
        for( int i = 0; i < BleatNewsTicker.Count; i++ )
        {
            IBleat item = BleatNewsTicker[i];
            result += item.GetUnwrappedWidthForTicker() + 100;
        }
        return Mathf.RoundToInt( result );
    }
    #endregion
}
