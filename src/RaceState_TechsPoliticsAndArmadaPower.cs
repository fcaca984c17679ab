using System;
using System.Collections.Generic;
using UnityEngine;

public partial class RaceState {
    /// <summary>
    /// Picks one tech uniformly at random from those this race could research right now, or None if
    /// there are none. A None PriorityGroup considers every tech; any other group adds its own
    /// valid techs plus any directly researchable prerequisites of techs it cannot yet reach.
    /// </summary>
    public TechType GetRandomResearchableTech( TechnologyPriorityType PriorityGroup, TechResearchCategory ResearchCategory ) {
        if ( this.IsObscuraInvadedRace )
            return TechType.None; //not researching anything, they are assimilated

        // The list is a shared static buffer, so it is cleared first and the result is read out
        // before returning. Another call while it is in use would overwrite it.
        tempStatic_GetRandomResearchableTechs.Clear();

        if ( PriorityGroup == TechnologyPriorityType.None ) {
            //in this case, just do all the possible ones
            for ( TechType TypeIndex = TechType.SolettaArray; TypeIndex < TechType.Length; TypeIndex++ ) {
                TechTypeData Data = TypeIndex.GetData();
                if ( Data.RacesWillNotChooseToResearchOnTheirOwn )
                    continue;
                if ( ResearchCategory != TechResearchCategory.None ) {
                    if ( ResearchCategory != Data.ResearchCategory ) {
                        continue;
                    }
                }
                //they should only do valid ones for direct research, and taking prereqs in account
                if ( Data.CheckForInvalidatingReasonsForDirectResearchBy( this, false, TechResearchKind.RaceAlone, true ).Count == 0 )
                    tempStatic_GetRandomResearchableTechs.Add( TypeIndex );
            }
        } else {
            //otherwise only look at the techs of the given priority group
            for ( TechType TypeIndex = TechType.SolettaArray; TypeIndex < TechType.Length; TypeIndex++ ) {
                TechTypeData Data = TypeIndex.GetData();
                if ( Data.PriorityGroup != PriorityGroup )
                    continue;

                // Skips a tech that is already in the list because it was added earlier as another
                // tech's prerequisite, so it is never listed twice.
                if (tempStatic_GetRandomResearchableTechs.Contains(TypeIndex))
                    continue;
                if (Data.RacesWillNotChooseToResearchOnTheirOwn)
                    continue;
                if (ResearchCategory != TechResearchCategory.None) {
                    if (ResearchCategory != Data.ResearchCategory) {
                        continue;
                    }
                }
                //they should only do valid ones for direct research, and taking prereqs in account
                if (Data.CheckForInvalidatingReasonsForDirectResearchBy(this, false, TechResearchKind.RaceAlone, true).Count == 0)
                    tempStatic_GetRandomResearchableTechs.Add(TypeIndex);
                //but if it's invalid, also check for prereqs
                else if (Data.AllPrerequisites != null) {
                    // A blocked tech in the priority group pulls its directly researchable
                    // prerequisites into the pool. The race then works toward it even when it
                    // cannot yet research the tech itself.
                    for (int k = 0; k < Data.AllPrerequisites.Count; k++) {
                        // Keeps a prerequisite shared by several blocked techs from being added
                        // again and so gaining extra weight in the random pick.
                        if (tempStatic_GetRandomResearchableTechs.Contains(Data.AllPrerequisites[k]))
                            continue;
                        if (Data.AllPrerequisites[k].GetData().CheckForInvalidatingReasonsForDirectResearchBy(this, false, TechResearchKind.RaceAlone, true).Count == 0)
                            tempStatic_GetRandomResearchableTechs.Add(Data.AllPrerequisites[k]);
                    }
                }
            }
        }

        //pick a random one if there are any
        if ( tempStatic_GetRandomResearchableTechs.Count > 0 )
            return tempStatic_GetRandomResearchableTechs[Configuration.PermanentRandom.Next(0, tempStatic_GetRandomResearchableTechs.Count)];
        else
            return TechType.None;
    }

    //will do any bleats as well
    public void UnlockTech( TechType Tech ) {
        if ( Tech == TechType.None )
            return;
        if ( this.IsObscuraInvadedRace )
            return; //not researching anything, they are assimilated
        // Returns early on an already-known tech, so the RCI refresh, vaccine bleats and
        // multiplier recalculation run only once per tech.
        if ( this.ResearchedTechs[Tech] )
            return;
        ResearchedTechs[Tech] = true;
        // A zero shift makes each owned planet recompute its RCI bars under the new tech set
        // without moving any value.
        DoForPlanets(delegate (MetaMapNode node) {
            for ( RCIBarType Type = RCIBarType.Economic; Type < RCIBarType.Length; Type++ ) {
                node.ShiftRCIValue( Type, 0, false );
            }
        });
        // Every disease this tech prevents gets its own vaccine bleat, so one tech can raise
        // several bleats.
        for ( DiseaseType i = DiseaseType.MaggotPox; i < DiseaseType.Length; i++ ) {
            if ( i.GetData().PreventedBy != Tech )
                continue;
            RacialBleat Bleat = RacialBleat.Create( BleatType.VaccineIsDiscovered, this.TypeData.Type, null );
            Bleat.RelatedDiseaseType = i;
            World.Instance.AddNewBleat( Bleat );
        }

        //recalculate on each tech for now, since it should be rare enough, and there are enough edge cases that this is safer
        RecalculateHullAndShieldMultipliers( false );
    }

    /// <summary>
    /// Multiplier from this race's attitude toward OtherRace. A positive attitude gives 1 plus
    /// attitude / 2 percent, the percent capped at Cap; for example 120 gives 1.6. A negative
    /// attitude gives 1 - |attitude| / 100, so -50 gives 0.5, floored at 0.01. Zero attitude or a
    /// None race gives 1.
    /// </summary>
    public float GetHappyMultiplierAgainstRace( RaceType OtherRace, int Cap ) {
        if ( OtherRace == RaceType.None )
            return 1;
        float attitude = this.GetAttitude( OtherRace );
        if ( attitude > 0 ) {
            //surprisingly pointy, with 200 attitude yielding 100% increase (200 / 2)
            float percentBonus = attitude / 2;
            // The positive branch returns 1 plus the half-attitude as a percent bonus, so a small
            // positive attitude never comes out below 1. For example, 1 gives 1.005.
            if ( percentBonus > Cap )
                percentBonus = Cap;
            return 1 + percentBonus / 100;
        } else if ( attitude < 0 ) {
            //in other words, it is increasingly hard to be populated by mad races while you're still actively mad at those races
            float ret = 1 - ( (-attitude) / 100 );
            if ( ret < 0.01f )
                ret = 0.01f; //should be no way to get below this, but this is just a soft floor regardless
            return ret;
        }
        return 1;
    }

    /// <summary>
    /// Mirror of GetHappyMultiplierAgainstRace. A negative attitude gives 1 plus -attitude / 2
    /// percent, the percent capped at Cap. A positive attitude gives 1 - attitude / 100, so 50
    /// gives 0.5, floored at 0.01.
    /// </summary>
    public float GetMadMultiplierAgainstRace( RaceType OtherRace, int Cap ) {
        if ( OtherRace == RaceType.None )
            return 1;
        float attitude = this.GetAttitude( OtherRace );
        if ( attitude < 0 ) {
            //surprisingly pointy, with -200 attitude yielding 100% increase (-200 / -2)
            float percentBonus = -attitude / 2;
            if (percentBonus > Cap)
                percentBonus = Cap;
            return 1 + percentBonus / 100;
        } else if ( attitude > 0 ) {
            float ret = 1 - ( attitude / 100 );
            if ( ret < 0.01f )
                ret = 0.01f; //should be no way to get below this, but this is just a soft floor regardless
            return ret;
        }
        return 1;
    }

    /// <summary>
    /// A negative influence leaves the multiplier at 1. Influence 0 gives about 0.7475, influence
    /// 100 gives 0.75, and the value would reach 0.5 only at influence 201, where the floor holds
    /// it.
    /// </summary>
    public float GetInfluenceMultiplier() {
        float influence = this.Influence;
        if ( influence < 0 ) {
            return 1;
        } else {
            //at the -1 to 100 point, the amount is .75.  at the max, it is a hard .50
            float result = 1 - ( ( influence + 1 ) / 101) * 0.25f;
            if ( result < 0.5f )
                result = 0.5f; //a hard floor for influence at the max, a 50% boost
            return result;
        }
    }

    /// <summary>
    /// Mean wellbeing multiplier over the race's planets. With no planets the count is zero, and
    /// 0.5 is returned instead of dividing by zero.
    /// </summary>
    public float GetRacialWellbeingMultiplier() {
        float total = 0;
        int count = 0;
        this.DoForPlanets(delegate (MetaMapNode node) {
            count++;
            total += node.GetWellbeingMultiplier();
        });
        if ( count <= 0 )
            return 0.5f; //only for any unmet races
        return total / (float)count;
    }

    /// <summary>
    /// FakeAddedAmount counts only while the race has a player diplomat; otherwise it is dropped.
    /// </summary>
    public float GetCombinedCompatibilityForAllPlanetsWithDiplomatFactor( float FakeAddedAmount ) {
        if ( this.HasPlayerDiplomat )
            return this.GetCombinedCompatibilityForAllPlanets( FakeAddedAmount );
        else
            return this.GetCombinedCompatibilityForAllPlanets( 0 ); //just don't take that factor in
    }

    public float GetCombinedCompatibilityForAllPlanets( float FakeAddedAmount ) {
        float total = 0;
        this.DoForPlanets(delegate (MetaMapNode node) {
             total += GetCompatibilityFor( node );
        });
        return total + FakeAddedAmount;
    }

    /// <summary>
    /// Month is expected to tick one at a time. Skylaxians hold an election when Month is a
    /// multiple of 30 and Andor when it is a multiple of 60, so month 0 triggers both.
    /// </summary>
    public void CheckForPoliticalChanges( int Month ) {
        if ( IsBetrayalControlledRace || this.IsObscuraInvadedRace ) return; //Betrayal doesn't have political changes!  Or rather, in -their- hands they don't

        switch ( TypeData.Type ) {
            case RaceType.Skylaxian:
                if ( (Month % 30) == 0 ) {
                    DoSkylaxianElection();
                }
                //these races automatically gain new parties on their own
                while ( this.PolitcalPowerBlockPositions.Count < 40 ) {
                    ZenmevelEnumIndexedArray_PoliticalIssueType<bool> NewSet = new ZenmevelEnumIndexedArray_PoliticalIssueType<bool>(PoliticalIssueType.Length);
                    this.PolitcalPowerBlockPositions.Add( NewSet );
                    for ( PoliticalIssueType i = PoliticalIssueType.ProWar; i < PoliticalIssueType.Length; i++ )
                        NewSet[i] = Configuration.PermanentRandom.Next(0, 100) < this.GetChanceOfFavoring(i);
                }
                break;
            case RaceType.Andor:
                if ( (Month % 60) == 0 ) {
                    World.Instance.CheckForAndorRulingPartyChange();
                    if ( this.GetIsStillAlive( true ) ) {
                        RaceAction Action = RaceAction.Create( this, RaceActionType.AndorElection );
                        PassiveLogAction(Action);
                    }
                }
                break;
            default:
                return; //this race doesn't track any politics dynamically
        }
    }

    /// <summary>
    /// Randomly removes blocs down to 26, so each election drops the excess at random. There is a
    /// one-in-three chance of a new speaker.
    /// </summary>
    public void DoSkylaxianElection() {
        if (!this.GetIsStillAlive(true))
            return;
        while ( this.PolitcalPowerBlockPositions.Count > 26 ) this.PolitcalPowerBlockPositions.RemoveAt( Configuration.PermanentRandom.Next(0, this.PolitcalPowerBlockPositions.Count) );
        if ( this.GetIsStillAlive( true ) ) {
            RaceAction Action = RaceAction.Create( this, RaceActionType.SkylaxianElection );
            PassiveLogAction(Action);
            RacialBleat Bleat = RacialBleat.Create( BleatType.SkylaxianElection, RaceType.Skylaxian, null );
            World.Instance.AddNewBleat( Bleat );
        }
        if ( Configuration.PermanentRandom.Next(0, 3) == 0 ) World.Instance.ElectNewSkylaxianSpeaker();
    }

    /// <summary>
    /// Percent chance, 0 to 100, that a new Skylaxian bloc favors the issue. It is compared against
    /// Next(0, 100). Races and issues not handled here return 0.
    /// </summary>
    public int GetChanceOfFavoring( PoliticalIssueType Issue ) {
        switch (this.TypeData.Type) {
            case RaceType.Skylaxian:
                switch ( Issue ) {
                    case PoliticalIssueType.ProWar:
                        int result = 10; //10% baseline for no reason
                        World.Instance.DoForRacesMeeting(null, delegate (RaceState Race) {
                            if (Race != this && Race.CurrentAlliance != AllianceType.Federation ) {
                                // Hostility counts as much as friendship here, because the
                                // absolute value is used. Only the influence and attitude of
                                // non-federation races add to the pro-war chance.
                                float attitudeMagnitude = Math.Abs(Race.GetAttitude(this.TypeData.Type));
                                int addedPoints = ZenmevelMath.ConvertZeroToOneToIntWithCap( Race.Influence / 100, 12 );
                                addedPoints += ZenmevelMath.ConvertZeroToOneToIntWithCap( attitudeMagnitude / 200, 3 );
                                result += addedPoints;
                            }
                        });
                        if ( result > 90 )
                            result = 90; //cap this out
                        return result;
                    case PoliticalIssueType.ProTechnologySpread:
                        int result2 = 30;
                        World.Instance.DoForRacesMeeting(null, delegate (RaceState Race) {
                            if ( Race != this && Race.CurrentAlliance == AllianceType.Federation ) {
                                float attitude = Race.GetAttitude(this.TypeData.Type);
                                int addedPoints = ZenmevelMath.ConvertZeroToOneToIntWithCap(attitude / 400, 15);
                                result2 += addedPoints;
                            }
                        });
                        if ( result2 > 80 )
                            result2 = 80; //cap this out
                        return result2;
                    case PoliticalIssueType.ProTrade:
                        int result3 = 50;
                        World.Instance.DoForRacesMeeting(null, delegate (RaceState Race) {
                            if ( Race != this && Race.CurrentAlliance == AllianceType.Federation ) {
                                float attitude = Race.GetAttitude(this.TypeData.Type);
                                int addedPoints = ZenmevelMath.ConvertZeroToOneToIntWithCap(attitude / 200, 15);
                                result3 += addedPoints;
                            }
                        });
                        if (result3 > 80)
                            result3 = 80; //cap this out
                        return result3;
                    case PoliticalIssueType.ProFederation:
                        int result4 = 1;
                        float influence = this.Influence;
                        // Half of positive influence is added; for example, influence 60 gives 1 +
                        // 30 = 31, capped at 90.
                        if ( influence > 0 ) result4 += Mathf.RoundToInt( influence / 2 );
                        if ( result4 > 90 )
                            result4 = 90; //cap this out
                        return result4;
                    case PoliticalIssueType.ProInfrastructure:
                        float result5 = 50;
                        this.DoForPlanets(delegate (MetaMapNode Node) {
                            int flat;
                            int happy;
                            int mad;
                            Node.GetWellbeingDetails(out flat, out happy, out mad);
                            // If a planet has all three details at zero, this divides by zero, and
                            // NaN would carry into the sum.
                            float weightedTotal = flat + happy + mad;
                            float percentFlat = ((float)flat) / weightedTotal;
                            // Clamped to plus or minus 1, so each planet adds at most 10 here.
                            // With one planet that is 60 in total, but many planets can still
                            // reach the cap of 80.
                            if (percentFlat > 1) percentFlat = 1; if (percentFlat < -1) percentFlat = -1;
                            result5 += 10 * self_power(percentFlat, 2);
                        });
                        if (result5 > 80)
                            result5 = 80; //cap this out
                        return Mathf.RoundToInt(result5);
                    case PoliticalIssueType.AntiTax:
                        float result6 = 20;
                        this.DoForPlanets(delegate (MetaMapNode Node) {
                            int flat;
                            int happy;
                            int mad;
                            Node.GetWellbeingDetails(out flat, out happy, out mad);
                            // This is not a ratio, so flat 450 adds 10 and a negative flat lowers
                            // the chance.
                            result6 += 10 * (flat / 450f);
                        });
                        if (result6 > 80)
                            result6 = 80; //cap this out
                        return Mathf.RoundToInt(result6);
                    case PoliticalIssueType.AntiCrime:
                        float result7 = 50;
                        this.DoForPlanets(delegate (MetaMapNode Node) {
                            int flat;
                            int happy;
                            int mad;
                            Node.GetWellbeingDetails(out flat, out happy, out mad);
                            float weightedTotal = flat + happy + mad;
                            float percentFlat = ((float)flat) / weightedTotal;
                            if (percentFlat > 1) percentFlat = 1; if (percentFlat < -1) percentFlat = -1;
                            // Mirrors ProInfrastructure in the other direction. Only the upper cap
                            // is checked, so many planets can push this below zero.
                            result7 -= 10 * self_power(percentFlat, 2);
                        });
                        if (result7 > 80)
                            result7 = 80; //cap this out
                        return Mathf.RoundToInt(result7);
                    case PoliticalIssueType.ProEnvironment:
                        float result8 = 50;
                        this.DoForPlanets(delegate (MetaMapNode Node) {
                            int flat;
                            int happy;
                            int mad;
                            Node.GetWellbeingDetails(out flat, out happy, out mad);
                            float weightedTotal = flat + happy + mad;
                            float percentMad = ((float)mad) / weightedTotal;
                            if (percentMad > 1) percentMad = 1; if (percentMad < -1) percentMad = -1;
                            result8 += 5 * self_power(percentMad, 2);
                        });
                        // The floor only takes effect if self_power can return a negative value.
                        // The 80 cap used by the other issues is not applied here.
                        if ( result8 < 1 )
                            result8 = 1; //cap this out
                        return Mathf.RoundToInt(result8);
                    case PoliticalIssueType.ProHealthcare:
                        float result9 = 50;
                        this.DoForPlanets(delegate (MetaMapNode Node) {
                            int flat;
                            int happy;
                            int mad;
                            Node.GetWellbeingDetails(out flat, out happy, out mad);
                            float weightedTotal = flat + happy + mad;
                            float percentFlat = ((float)flat) / weightedTotal;
                            if (percentFlat > 1) percentFlat = 1; if (percentFlat < -1) percentFlat = -1;
                            result9 += 5 * self_power(percentFlat, 2);
                        });
                        if (result9 > 80)
                            result9 = 80; //cap this out
                        return Mathf.RoundToInt(result9);
                }
                break;
        }

        return 0;
    }

    /// <summary>
    /// Influence a race needs before it offers contracts of a category. Categories a race does not
    /// list return -1000000, which any influence meets. Negative values are also always met in
    /// practice.
    /// </summary>
    public int GetInfluenceRequiredToDoContractsOf(ContractCategory Category) {
        switch (this.TypeData.Type) {
            case RaceType.Skylaxian:
                switch ( Category ) {
                    case ContractCategory.Political_LocalPlanetIssues: return 0; //always available
                    case ContractCategory.Political_Military: return 10;
                    case ContractCategory.Political_Trade: return 0; //always available
                    case ContractCategory.Political_Federation: return 25;
                }
                break;
            case RaceType.Thoraxian:
                switch (Category) {
                    case ContractCategory.Political_LocalPlanetIssues: return 0; //always available
                    case ContractCategory.Political_Military: return 0; //always available
                    case ContractCategory.Political_InterplanetaryRelations: return 20; //should force the player to do some political maneuvering if they want to use these, separate from Armistice
                }
                break;
            case RaceType.Evuck:
                switch (Category) {
                    // Each Evuck council member with a matching disposition lowers the bar by 3,
                    // or by 8 for Peaceable toward Federation. For example, 4 Peaceable members
                    // give 70 - 32 = 38.
                    case ContractCategory.Political_LocalPlanetIssues: return 30 - 3*( World.Instance.GetNumberOfEvuckCouncilMembersWithDisposition(EvuckCouncilMemberDisposition.Peaceable) + World.Instance.GetNumberOfEvuckCouncilMembersWithDisposition(EvuckCouncilMemberDisposition.Isolationist) );
                    case ContractCategory.Political_Military: return 50 - 3 * (World.Instance.GetNumberOfEvuckCouncilMembersWithDisposition(EvuckCouncilMemberDisposition.Warmonger) + World.Instance.GetNumberOfEvuckCouncilMembersWithDisposition(EvuckCouncilMemberDisposition.Defensive) );
                    case ContractCategory.Political_Trade: return 30 - 3 * (World.Instance.GetNumberOfEvuckCouncilMembersWithDisposition(EvuckCouncilMemberDisposition.Peaceable) + World.Instance.GetNumberOfEvuckCouncilMembersWithDisposition(EvuckCouncilMemberDisposition.BusinessMinded) );
                    case ContractCategory.Political_Federation: return 70 - 8 * World.Instance.GetNumberOfEvuckCouncilMembersWithDisposition(EvuckCouncilMemberDisposition.Peaceable);
                }
                break;
            case RaceType.Peltian:
                switch (Category) {
                    case ContractCategory.Political_LocalPlanetIssues: return -50; //always available
                    case ContractCategory.Political_Military: return -60; //always available
                    case ContractCategory.Political_Trade: return -75; //always available
                    case ContractCategory.Political_Federation: return -25; //always available
                }
                break;
            case RaceType.Boarine:
                switch (Category) {
                    case ContractCategory.Political_LocalPlanetIssues: return 0; //always available
                    case ContractCategory.Political_Military: return 60;
                    case ContractCategory.Political_InterplanetaryRelations: return 60; //can't use these until significant progress has been made
                }
                break;
            case RaceType.Acutian:
                switch ( Category ) {
                    case ContractCategory.Normal: return 0; //always available
                }
                break;
            case RaceType.Andor:
                switch (Category) {
                    case ContractCategory.Political_Speeches: return 0; //always available
                }
                break;
            case RaceType.Burlust:
                switch (Category) {
                    case ContractCategory.Political_MilitaryIndustrialComplex: return 0; //always available
                    case ContractCategory.Political_Federation: return 50;
                    case ContractCategory.Political_PrimeWarlord: return -75;
                    case ContractCategory.Political_FirstNonPrimeWarlord: return -75;
                    case ContractCategory.Political_SecondNonPrimeWarlord: return -75;
                }
                break;
        }

        return -1000000;
    }

    /// <summary>
    /// DOES NOT handle player-specific stuff, just the race as a whole; also, this should not be called on the main thread, when you know you could hit an alliance-specific restriction that is always checked on the main thread
    /// </summary>
    public bool GetCanDoContractsOf(ContractCategory Category, MetaMapNode ForNode ) {
        // The world-level and planet-level bans are checked before influence. Changing this order
        // changes which restriction is reported first.
        if ( !World.Instance.GetCanAndorContractCategoryBeDone( Category ) )
            return false;

        //have to tell the planet that it wants to not be able to do things that would hit it (-1000 == banned)
        bool canDo = ForNode.GetCanAcutianContractCategoryBeDone(Category);
        if ( !canDo ) return false;

        //but if the race left it open, then make sure we've got the influence - if this check is first, the UI looks wrong because no cap count gets sent
        return ( GetInfluenceRequiredToDoContractsOf( Category ) <= Influence );
    }

    /// <summary>
    /// Fraction 0 to 1 of political blocs favoring the issue. With no blocs it returns 0.
    /// </summary>
    public float GetPercentFavorFor( PoliticalIssueType issue ) {
        int amount = 0;
        for ( int i = 0; i < this.PolitcalPowerBlockPositions.Count; i++ )
            if ( this.PolitcalPowerBlockPositions[i][issue] )
                amount++;
        float result = 0;
        if ( this.PolitcalPowerBlockPositions.Count > 0 )
            result = (float)amount / (float)this.PolitcalPowerBlockPositions.Count;
        return result;
    }
    public bool GetCanDeclareWarOn( RaceState OtherRace, bool AtBehestOfPlayer ) {
        List<AbilityUseResultType> WhyThisIsInvalidList;
        return GetCanDeclareWarOn( OtherRace, AtBehestOfPlayer, out WhyThisIsInvalidList );
    }
    /// <summary>
    /// The returned list is a shared static buffer that the next call clears, so callers must copy
    /// it if they need it later. An empty list means war is allowed.
    /// </summary>
    public bool GetCanDeclareWarOn( RaceState OtherRace, bool AtBehestOfPlayer, out List<AbilityUseResultType> WhyThisIsInvalidList ) {
        tempStatic_GetCanDeclareWarOn.Clear();
        WhyThisIsInvalidList = tempStatic_GetCanDeclareWarOn;

        List<AbilityUseResultType> TempOutParam;
        if ( !GetMayGoToWar(out TempOutParam, AtBehestOfPlayer) ) 
            WhyThisIsInvalidList.AddRange( TempOutParam );

        // Only a player-driven war is blocked by the target's player-friendly alliance; an
        // AI-initiated war is not blocked here.
        if ( AtBehestOfPlayer && OtherRace.CurrentAlliance != AllianceType.None && !OtherRace.CurrentAlliance.GetData().IsHostileToPlayer )
            WhyThisIsInvalidList.Add( AbilityUseResultType.CV_CanDeclareWarOn_TargetIsInFederation );

        if (GetIsAttacking(OtherRace))
            WhyThisIsInvalidList.Add(AbilityUseResultType.CV_CanDeclareWarOn_AlreadyAttackingTarget);

        // A target that owns no planets has nothing to attack, and this check also keeps a dead
        // race from being declared on.
        if ( OtherRace.GetMostCompatibleOwnedPlanet() == null )
            WhyThisIsInvalidList.Add( AbilityUseResultType.CV_CanDeclareWarOn_TargetHasNoPlanets );

        List<AbilityUseResultType> WhyTempOutParamList;
        if (GetMustBeFriendlyTowards(OtherRace.TypeData.Type, out WhyTempOutParamList))
            WhyThisIsInvalidList.AddRange( WhyTempOutParamList );

        return WhyThisIsInvalidList.Count <= 0;
    }

    /// <summary>
    /// Only Normal and Skirmisher armadas count toward fleet totals. Other armada types are left
    /// out of every sum and count below.
    /// </summary>
    public int GetTotalBaseArmadaPower() {
        int power = 0;
        this.DoForArmadas(delegate(Armada ship) { 
            switch ( ship.GetArmadaType() ) {
                case ArmadaType.Normal:
                case ArmadaType.Skirmisher:
                    power += ship.BasePowerLevel;
                    break;
            }
        });
        return power;
    }

    public int GetAverageBaseArmadaPower() {
        int armada = 0;
        int power = 0;
        this.DoForArmadas(delegate(Armada ship) { 
            switch ( ship.GetArmadaType() ) {
                case ArmadaType.Normal:
                case ArmadaType.Skirmisher:
                    power += ship.BasePowerLevel;
                    armada++;
                    break;
            }
        });
        if ( armada == 0 )
            return 0;
        // Rounded mean base power. With no counted armadas it returns 0 instead of dividing by
        // zero.
        return Mathf.RoundToInt((float)power / (float)armada);
    }

    public int GetTotalEffectiveArmadaPower() {
        int power = 0;
        this.DoForArmadas(delegate(Armada ship) { 
            switch ( ship.GetArmadaType() ) {
                case ArmadaType.Normal:
                case ArmadaType.Skirmisher:
                    power += ship.GetEffectivePowerLevel();
                    break;
            }
        });
        return power;
    }

    public int GetTotalArmadas() {
        int amount = 0;
        this.DoForArmadas(delegate(Armada ship) { 
            switch ( ship.GetArmadaType() ) {
                case ArmadaType.Normal:
                case ArmadaType.Skirmisher:
                    amount++;
                    break;
            }
        });
        return amount;
    }

    /// <summary>
    /// Only Normal armadas can be picked, unlike the Normal-plus-Skirmisher filter used in the
    /// totals. It returns null if there are none.
    /// </summary>
    public Armada GetRandomArmada() {
        workingArmadas.Clear();
        this.DoForArmadas(delegate(Armada ship) { 
            if ( ship.GetArmadaType() != ArmadaType.Normal )
                return; //don't be a carrier, you big dummy
            workingArmadas.Add( ship );
        });
        if ( workingArmadas.Count == 0 )
            return null;
        Armada result = workingArmadas[Configuration.PermanentRandom.Next(0, workingArmadas.Count)];
        // The shared buffer is cleared after picking, so it does not keep armada references
        // between calls.
        workingArmadas.Clear();
        return result;
    }


    /// <summary>
    /// Visits armadas on owned nodes that are not fleets, plus owned AttackFleet nodes.
    /// </summary>
    public void DoForArmadas( Armada.ProcessorDelegate Processor) {
        for ( int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++ ) {
            MetaMapNode node = World.Instance.AllMetaMapNodes[i];
            if ( node.Owner != this.TypeData )
                continue;
            if ( node.TypeData.IsFleetNode && ( node.TypeData.Type != MetaMapNodeType.AttackFleet ) )
                continue; //raiding fleets and defensive fleets should not affect AI decisions, as they are kind of emergencies that the AIs in general don't care about so long as they can beat them
            foreach (Armada ship in node.DefenseArmadas) {
                Processor( ship );
            }
        }
    }

    /// <summary>
    /// Appends reasons to the caller's list and never clears it, so reasons already present are
    /// kept. Creation needs 100 attitude each way, and joining through another race needs 300 each
    /// way.
    /// </summary>
    public void GetCanInviteIntoFederationOrCreateWith( RaceState OtherRace, List<AbilityUseResultType> WhyThisIsInvalidList, int RequiredInfluence, FederationCheckKind CheckKind, bool IsDirectPlayerAction ) {
        if ( OtherRace.CurrentAlliance == AllianceType.Federation )
            WhyThisIsInvalidList.Add( AbilityUseResultType.CV_AlreadyInFederation );
        
        switch (CheckKind) {
            case FederationCheckKind.Creation:
                if ( OtherRace.TypeData.Type == RaceType.Thoraxian )
                    WhyThisIsInvalidList.Add( AbilityUseResultType.CV_ThoraxiansWillNotFormFederation ); //hard disqualifier, not even player only or anything else
                else {
                    if (GetAttitude(OtherRace.TypeData.Type) < 100)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RaceAttitudeTowardOtherTooLowForFederationCreation);
                    if (OtherRace.GetAttitude(TypeData.Type) < 100)
                        WhyThisIsInvalidList.Add(AbilityUseResultType.CV_OtherAttitudeTowardRaceTooLowForFederationCreation);
                }
                break;
            case FederationCheckKind.JoinByOtherRaceConvincing:
                if (GetAttitude(OtherRace.TypeData.Type) < 300)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RaceAttitudeTowardOtherTooLowForFederationInvitation);
                if (OtherRace.GetAttitude(TypeData.Type) < 300)
                    WhyThisIsInvalidList.Add(AbilityUseResultType.CV_OtherAttitudeTowardRaceTooLowForFederationInvitation);
                break;
            case FederationCheckKind.JoinByPlayerConvincing_Base:
            case FederationCheckKind.JoinByPlayerConvincing_Desperation:
            case FederationCheckKind.JoinByPlayerInviting_Smug:
                //can't be first race in the fed via the player's actions
                //they have to be open to at least one other race, though
                int count = 0;
                // Counts federation members other than OtherRace. If there are none, the
                // player-driven join checks add no attitude reason.
                for ( int i = 0; i < World.Instance.Races.Count; i++ ) {
                    RaceState OtherInFed = World.Instance.Races[i];
                    if ( OtherInFed.TypeData.Type == OtherRace.TypeData.Type || OtherInFed.CurrentAlliance != AllianceType.Federation )
                        continue;
                    count++;
                }
                if ( count > 0 ) {
                    float racialAttitude = OtherRace.GetAverageAttitudeTowardFederationRaces();
                    float racialOtherAttitude = OtherRace.GetAverageAttitudeFromFederationRaces();

                    switch ( CheckKind ) {
                        case FederationCheckKind.JoinByPlayerConvincing_Desperation:
                            if ( racialAttitude < 0 )
                                WhyThisIsInvalidList.Add( AbilityUseResultType.CV_RaceAverageAttitudeTowardOtherTooLowForFederationInvitation_Desperation );
                            if ( racialOtherAttitude < 0 )
                                WhyThisIsInvalidList.Add( AbilityUseResultType.CV_OtherAverageAttitudeTowardRaceTooLowForFederationInvitation_Desperation );
                            break;
                        case FederationCheckKind.JoinByPlayerInviting_Smug:
                            if ( racialAttitude < -100 )
                                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RaceAverageAttitudeTowardOtherTooLowForFederationInvitation_Smug );
                            if ( racialOtherAttitude < -100 )
                                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_OtherAverageAttitudeTowardRaceTooLowForFederationInvitation_Smug );
                            break;
                        default:
                            //the basic 100 attitude for invitation threshholds are_
                            if ( racialAttitude < 100 )
                                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_RaceAverageAttitudeTowardOtherTooLowForFederationInvitation_Base);
                            if ( racialOtherAttitude < 100 )
                                WhyThisIsInvalidList.Add(AbilityUseResultType.CV_OtherAverageAttitudeTowardRaceTooLowForFederationInvitation_Base);
                            break;
                    }
                }
                break;
        }

        //in case the worst happens, it does not hurt the AI to do recheck, and does fix some invalid situations for the player
        OtherRace.GetCanJoinFederation( WhyThisIsInvalidList, -10000, false );
    }

    /// <summary>
    /// The recipient must already have every prerequisite, so a gift never leaves it with a tech it
    /// could not have researched.
    /// </summary>
    public bool GetCanGiftTech( TechType Tech, RaceState Race ) {
        if ( !ResearchedTechs[Tech] ) return false; //can't gift something you don't have
        if ( Race.ResearchedTechs[Tech] ) return false; //no I'm not going to give someone something they already have
        if ( Tech.GetData().CheckForInvalidatingReasonsForDirectResearchBy( Race, true, TechResearchKind.RaceAlone, true ).Count > 0 )
            return false; //all prereqs needed
        return true;
    }

    public bool GetCanGiftAnyTech( RaceState OtherRace ) {
        for ( TechType i = TechType.SolettaArray; i < TechType.Length; i++ ) {
            if ( !ResearchedTechs[i] )
                continue; //can't gift something you don't have
            if ( GetCanGiftTech( i, OtherRace ) )
                return true;
        }
        return false;
    }

    public bool GetHasEventAnywhere( NodeEventType eventType ) {
        bool result = false;
        World.Instance.DoForPlanetsAndOutposts(delegate(MetaMapNode node) {
            if ( node.Owner.Type != this.TypeData.Type )
                return;
            if ( node.CurrentEvent == null )
                return;
            if ( node.CurrentEvent.Type != eventType )
                return;
            result = true;
        });
        return result;
    }

    public bool GetHasDiseaseAnywhere( DiseaseType diseaseType ) {
        bool result = false;
        this.DoForPlanets(delegate(MetaMapNode node) {
            if ( node.CurrentDisease != diseaseType )
                return;
            result = true;
        });
        return result;
    }

    public bool GetHasAnyDiseaseAnywhere( bool MustBeCurabale ) {
        bool result = false;
        this.DoForPlanets(delegate(MetaMapNode node) {
            if ( node.CurrentDisease == DiseaseType.None )
                return;
            if ( MustBeCurabale ) {
                if ( node.CurrentDisease.GetData().PreventedBy == TechType.None )
                    return;
            }
            result = true;
        });
        return result;
    }

    public bool GetImmuneToRCINegative( RCIBarType Bar ) {
        if ( World.Instance.EnabledConducts.Contains( ConductType.DisableRCICompletely ) )
            return true;
        if ( this.TypeData.BaseRCIImmuneToNegative.Contains( Bar ) )
            return true; //can't ever lose Laater awesomeness!
        if ( IsBetrayalControlledRace && Bar == RCIBarType.PublicOrder )
            return true; //they are cruel, and don't care about public order at all!
        if ( this.IsObscuraInvadedRace )
            return true; //assimilated and sedated
        return false; //not immune
    }
    public bool GetImmuneToRCIPositive( RCIBarType Bar ) {
        if ( World.Instance.EnabledConducts.Contains( ConductType.DisableRCICompletely ) )
            return true;
        if ( this.TypeData.BaseRCIImmuneToPositive.Contains( Bar ) )
            return true;
        if ( IsBetrayalControlledRace && Bar == RCIBarType.PublicOrder )
            return true; //they are cruel, and don't care about public order at all!
        return false; //not immune
    }

    public int GetRCIFloor(RCIBarType Bar) {
        int Floor = -100000;

        return Floor;
    }

    //This function and the associated AI functions here will be a serious convergence point if you want to ever reorder or otherwise tweak how scaryness is sorted
    //This is used for  a few things
    //A) how much do I benefit from raiding this player, in terms of scariness, if there are multiple options?
    //B) Will I betray the other person?  If I currently have higher scaryness to them, I will flip more often because I'm not afraid of them as much, and my greed will be more likely to take over
    //C) Diplomatic Assassinations are tighter on scariness range: -400 to +300.  If the race is more scary than that, they just flip it, because "duck you"
    public int GetScarinessScore( RaceState InEyesOf ) {
        //if another race is in our alliance, they are never going to be scary, because we want to be friends with them, no matter how strong we are
        if ( InEyesOf.CurrentAlliance != AllianceType.None && InEyesOf.CurrentAlliance == this.CurrentAlliance )
            return 0;

        // Both sides are measured with the same effective armada power. If this race is under half
        // the viewer's strength, the score is 0.
        int OurStrengthForThem = GetTotalEffectiveArmadaPower(); //think of it like "through their eyes" -- the perception of us is biased by their armaments etc
        int TheirStrengthForThemselves = InEyesOf.GetTotalEffectiveArmadaPower();
        if ( OurStrengthForThem < TheirStrengthForThemselves / 2 )
            return 0; //if we are not at least half their strength, they will never consider us particularly scary

        // The capital is excluded from the count. With no planets this gives -1, and the
        // difference between the two races is still consistent.
        int numOurPlanetsTheirSight = this.GetNumberOfOwnedPlanets( true ) - 1; //capital doesn't count
        int numTheirPlanetsTheirSight = InEyesOf.GetNumberOfOwnedPlanets( true ) - 1; //capital doesn't count

        int result = 0;

        //being betrayal or obscura controlled makes races thoroughly scary, intentionally
        if ( this.IsBetrayalControlledRace || this.IsObscuraInvadedRace )
            result += 40;

        //these races are really tough in their own right
        if ( this.TypeData.Type == RaceType.Thoraxian || this.TypeData.Type == RaceType.Burlust )
            result += 20;
        //this race is kind of scary, just for their powerful fleets
        if (this.TypeData.Type == RaceType.Acutian)
            result += 10;

        //while in a way this is not strictly speaking "strength", it's actually boosted by a nice planetary count
        if ( numOurPlanetsTheirSight > numTheirPlanetsTheirSight )
            result += 10 * (numOurPlanetsTheirSight - numTheirPlanetsTheirSight);

        //insanely important
        result += 10 * OurStrengthForThem; //they intentionally filtered for their own ships belive, so we don't need to repeat that here

        //in a way this is a weakness, having more balance, but we currently don't have a way to judge if the other races are ever going to come around
        if ( InEyesOf.CurrentAlliance == AllianceType.None && this.CurrentAlliance != AllianceType.None )
            result += 30;

        //hugely important.  try to betray someone larger than you or just as strong, and you are not going to get a good combat boost
        result -= 2 * TheirStrengthForThemselves;

        // This runs even when CurrentAlliance is None, so None must have data with
        // IsScaryNonSoloAlliance set.
        if ( this.CurrentAlliance.GetData().IsScaryNonSoloAlliance )
            result += 15;

        return result;
    }

    public bool GetCanPlayerSteal( TechType Tech ) {
        if ( !ResearchedTechs[Tech] ) return false; //no stealing what we don't have!
        if ( World.Instance.PlayerTechs[Tech] ) return false; //no stealing what the player has!
        // Stealing is refused unless the player already has every prerequisite.
        if ( !Tech.GetData().GetDoesPlayerHavePrerequisites() ) return false; //no good way to do this in the interface at the moment!
        if ( Tech.GetData().ResearchCategory == TechResearchCategory.RaceSpecials ) return false; //no stealing race specials either

        //no check for dependents or anything
        return true;
    }

    public bool GetCanPlayerGift( TechType Tech ) {
        if ( !World.Instance.PlayerTechs[Tech] ) return false; //no gifting what we don't have!
        if ( ResearchedTechs[Tech] ) return false; //no reason to gift something they already have!
        // Unlike GetCanGiftTech, this checks only whether the race may ever research the tech; its
        // current prerequisites are not required.
        if ( !Tech.GetData().GetMayEverBeResearchedBy(this, true) ) return false;
        return true;
    }
}
