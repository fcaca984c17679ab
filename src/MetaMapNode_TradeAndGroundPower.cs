using System;
using UnityEngine;

public partial class MetaMapNode {

    #region Simple lookups
    public bool IsBlackMarketPlanet {
        get { return this.TypeData.Type == MetaMapNodeType.BlackMarket; }
    }

    /// <summary>
    /// The state of the race that owns and runs this node.
    /// </summary>
    public RaceState PlayerRaceState {
        get { return this.Owner.State; }
    }

    /// <summary>
    /// A Thoraxian planet whose hive queen is dead and not yet replaced.
    /// </summary>
    public bool GetIsQueenless() {
        if ( !this.TypeData.IsMajorDockableNode ) return false;
        if ( this.Owner.Type != RaceType.Thoraxian ) return false;
        return this.HiveQueen == null;
    }

    public bool GetHasTariffAgainst( MetaMapNode Other ) {
        return this.TariffedPlanetIDs.Contains( Other.PrimaryKeyID );
    }

    /// <summary>
    /// True when a new trade route between this planet and Other would be allowed right now; the
    /// reasons it would not are the ones GetMayFormTradeRouteWith lists.
    /// </summary>
    public bool GetCanEstablishTradeRouteWith( MetaMapNode Other ) {
        if ( Other == null || Other == this ) return false;
        if ( !this.TypeData.IsMajorDockableNode || !Other.TypeData.IsMajorDockableNode ) return false;
        return this.GetMayFormTradeRouteWith( Other ).Count == 0;
    }

    /// <summary>
    /// The type of the player outpost that is running an outsourced contract for this node, or None.
    /// Outsourced contracts remember the node they were taken on for in RelatedNodeID.
    /// </summary>
    public MetaMapNodeType GetProtectingOutpostType() {
        for ( int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++ ) {
            MetaMapNode outpost = World.Instance.AllMetaMapNodes[i];
            if ( outpost.OutsourcedContract == null ) continue;
            if ( !outpost.GetIsPlayerOwned( true ) ) continue;
            if ( outpost.OutsourcedContract.RelatedNodeID != this.PrimaryKeyID ) continue;
            return outpost.TypeData.Type;
        }
        return MetaMapNodeType.None;
    }

    /// <summary>
    /// Whether this planet could be picked as the target planet of the given contract at all: a
    /// living, spacefaring planet. The rules that depend on the node the contract is taken at are
    /// checked by the contract when the player picks (GetIsPlanetSelectionValidForDisplay).
    /// </summary>
    public bool GetIsContractPlanetSelectionValid( ContractTypeData Contract ) {
        if ( Contract == null ) return false;
        if ( !this.TypeData.IsMajorDockableNode ) return false;
        if ( this.TypeData.IsDestroyedPlanet ) return false;
        if ( !this.Owner.State.IsSpacefaring ) return false;
        return true;
    }
    #endregion

    #region RCI
    /// <summary>
    /// Moves one RCI bar by Amount and returns how far it really moved. A rise is dropped while the
    /// node is immune to rises of that bar, and a fall while it is immune to falls. The bar never
    /// goes below the owner's floor for it, so a shift of 0 just pulls a bar that sits under a
    /// raised floor back up to it. With DoPredictionOnly the bar is left alone and only the amount
    /// it would have moved is returned.
    /// </summary>
    public float ShiftRCIValue( RCIBarType Bar, float Amount, bool DoPredictionOnly = false ) {
        if ( Amount > 0 && this.GetImmuneToRCIPositive( Bar ) ) Amount = 0;
        if ( Amount < 0 && this.GetImmuneToRCINegative( Bar ) ) Amount = 0;

        float oldValue = this.doNotDirectlyReference_RCIValues[Bar];
        float newValue = oldValue + Amount;
        int floor = this.Owner.State.GetRCIFloor( Bar );
        if ( newValue < floor ) newValue = floor;

        if ( !DoPredictionOnly )
            this.doNotDirectlyReference_RCIValues[Bar] = newValue;
        return newValue - oldValue;
    }

    /// <summary>
    /// The bar's value as an effectiveness factor: 1 at the neutral point, above 1 while the bar is
    /// positive and below 1 while it is negative, from the range table the bar's value falls in.
    /// UseStrongEffect picks the strong rather than the weak factor of that range.
    /// </summary>
    public float GetCurrentValueForRCIBar( bool UseStrongEffect, RCIBarType Bar ) {
        RCIImpactResult ignored;
        float value = this.GetRCIImpact( Bar, RCIImpact.DisplayOnly_LiteralValue, NodeEventType.None, out ignored );
        RCIRangeTypeData range = RCIRangeTypeData.GetRangeFor( value ).GetData();
        return UseStrongEffect ? range.EffectivenessMultiplier_Pos_Strong : range.EffectivenessMultiplier_Pos_Weak;
    }

    /// <summary>
    /// Splits the planet's population by mood from its wellbeing. At the neutral wellbeing of 0.5
    /// everyone is flat; each point of wellbeing above it makes twice that share happy, and each
    /// point below makes twice that share mad. For example, 1000 people at 0.7 give 400 happy and
    /// 600 flat. The three always add up to the population, so all three are 0 on an empty planet.
    /// </summary>
    public void GetWellbeingDetails( out int Flat, out int Happy, out int Mad ) {
        int population = this.GetTotalPopulation( false );
        float wellbeing = this.GetWellbeingMultiplier();
        float happyShare = Mathf.Clamp( ( wellbeing - 0.5f ) * 2f, 0f, 1f );
        float madShare = Mathf.Clamp( ( 0.5f - wellbeing ) * 2f, 0f, 1f );
        Happy = Mathf.RoundToInt( population * happyShare );
        Mad = Mathf.RoundToInt( population * madShare );
        Flat = population - Happy - Mad;
    }
    #endregion

    #region Ground combat
    /// <summary>
    /// The ground defence a player-held node gets from the player's own technology. Other owners
    /// already have their techs in their race-wide ground combat multiplier, so they get nothing
    /// here. Cached monthly in localGroundDefenseAddition.
    /// </summary>
    public float GetGroundDefenseAdditionFromTech() {
        if ( !this.TypeData.IsDockableNode ) return 0f;
        if ( !this.GetIsPlayerOwned( true ) ) return 0f;
        float result = 0f;
        for ( TechType tech = TechType.SolettaArray; tech < TechType.Length; tech++ ) {
            if ( !World.Instance.PlayerTechs[tech] ) continue;
            result += tech.GetData().GroundCombatAddition;
        }
        return result;
    }

    /// <summary>
    /// How hard the defenders of this node fight. It starts from the owner's race-wide multiplier
    /// (or 1 without IncludeOwnerMultiplier), adds the local ground combat of each building and the
    /// cached defence from tech, then multiplies in each local penalty building. It is capped at
    /// MAX_GROUND_POWER. With WriteString, each part is written to LocalGroundCombatMultiplierParts.
    /// </summary>
    public float GetLocalGroundCombatMultiplier( bool IncludeOwnerMultiplier, bool WriteString ) {
        if ( WriteString )
            this.LocalGroundCombatMultiplierParts = "";
        float result = 1f;
        float working;
        if ( IncludeOwnerMultiplier ) {
            result = this.Owner.State.GetGlobalGroundCombatMultiplier();
            if ( WriteString )
                this.LocalGroundCombatMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "LocalGroundCombat_OwnerMultiplier" ), result.ToString( "#,##0.##" ), this.Owner.NamePlural );
        }

        for ( int i = 0; i < NodeBuildingTypeData.LocalGroundCombatBoosts.Count; i++ ) {
            NodeBuildingTypeData building = NodeBuildingTypeData.LocalGroundCombatBoosts[i];
            int count = this.Buildings[building.Type];
            if ( count <= 0 ) continue;
            working = count * building.LocalGroundCombat_Addition;
            result += working;
            if ( WriteString )
                this.LocalGroundCombatMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_Building" ), working.ToString( "#,##0.##" ), building.Name, count );
        }

        if ( this.localGroundDefenseAddition > 0 ) {
            result += this.localGroundDefenseAddition;
            if ( WriteString )
                this.LocalGroundCombatMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "LocalGroundCombat_DefenseFromTech" ), this.localGroundDefenseAddition.ToString( "#,##0.##" ) );
        }

        // Each penalty building compounds, so two at 0.5 leave a quarter.
        for ( int i = 0; i < NodeBuildingTypeData.LocalGroundCombatPenalties.Count; i++ ) {
            NodeBuildingTypeData building = NodeBuildingTypeData.LocalGroundCombatPenalties[i];
            int count = this.Buildings[building.Type];
            if ( count <= 0 ) continue;
            working = (float)Math.Pow( building.LocalGroundCombatPenalty_Multiplier, count );
            result *= working;
            if ( WriteString )
                this.LocalGroundCombatMultiplierParts += "\n" + string.Format( Language.Current.GetValue( "ConstructionMultiplier_Building_Mult" ), working.ToString( "#,##0.##" ), building.Name, count );
        }

        if ( result > MAX_GROUND_POWER )
            result = MAX_GROUND_POWER;
        return result;
    }

    /// <summary>
    /// The ground power of the owner's soldiers here: soldiers times this node's local multiplier,
    /// or times only the owner's race-wide multiplier without IncludeLocalFactors. WriteString fills
    /// LocalGroundCombatMultiplierParts through the local multiplier.
    /// </summary>
    public double GetEffectiveLocalGroundPower( bool IncludeLocalFactors, bool WriteString ) {
        double soldiers = this.Population[ProfessionType.GroundSoldiers];
        if ( soldiers <= 0 ) return 0;
        float multiplier = IncludeLocalFactors ? this.GetLocalGroundCombatMultiplier( true, WriteString ) : this.Owner.State.GetGlobalGroundCombatMultiplier();
        return soldiers * multiplier;
    }

    /// <summary>
    /// The ground power another race has on this node: its landed troops and resistance fighters
    /// times its race-wide ground combat multiplier. The owner itself has none. With WriteString
    /// the sum is written to EffectiveAttackerGroundPowerForRaceParts.
    /// </summary>
    public double GetEffectiveAttackerGroundPowerForRace( RaceType Race, bool WriteString ) {
        if ( WriteString )
            this.EffectiveAttackerGroundPowerForRaceParts = "";
        if ( Race == RaceType.None || Race == this.Owner.Type ) return 0;
        if ( this.MinorityPopulation[Race] == null ) return 0;
        int troops = this.MinorityPopulation[Race][MinorityPopulationType.InvadingGroundTroop] +
            this.MinorityPopulation[Race][MinorityPopulationType.ResistanceFighter];
        if ( troops <= 0 ) return 0;
        float multiplier = Race.GetData().State.GetGlobalGroundCombatMultiplier();
        double result = troops * (double)multiplier;
        if ( WriteString )
            this.EffectiveAttackerGroundPowerForRaceParts += "\n" + string.Format( Language.Current.GetValue( "EffectiveAttackerGroundPower_Troops" ), troops.ToString( "#,##0" ), multiplier.ToString( "#,##0.##" ), result.ToString( "#,##0" ) );
        return result;
    }

    /// <summary>
    /// Orbital bombardment from Attacker kills people here. Fractions build up from day to day
    /// and only whole people die; bombing never kills the last one, which is how a planet bombed
    /// down to one person is left for capture.
    /// </summary>
    private void Autoresolve_TakePartialPopulationDamageFromOrbitalBombardment( double Strength, MetaMapNode Attacker ) {
        this.Inner_PartialPopDamage( (float)Strength, true, false, Attacker, Attacker.Owner.Type, true );
    }

    /// <summary>
    /// Races whose pods are their attack do not fight the garrison; their landing kills people
    /// outright, the last one included, so the planet falls once nobody is left.
    /// </summary>
    private void Autoresolve_TakePartialPopulationDamageFromPeltianQuoteInvasionUnquote( float Amount, RaceType Attacker ) {
        this.Inner_PartialPopDamage( Amount, true, true, null, Attacker, true );
    }

    /// <summary>
    /// Adds Amount to the planet's build-up of population damage and takes the whole people out of
    /// it, returning how many. With KillNow they are killed here (minorities included) and the
    /// number actually killed is returned; otherwise the caller removes them. The deaths go into
    /// the day's combat record, as bombardment when AttackingNode is given, else as invasion by
    /// AttackingRace.
    /// </summary>
    private int Inner_PartialPopDamage( float Amount, bool KillNow, bool CanKillLastPopulation, MetaMapNode AttackingNode, RaceType AttackingRace, bool FromExternalSource ) {
        if ( Amount <= 0 ) return 0;
        this.AutoresolveProgressTowardsTakingPopulationDamage += Amount;
        int whole = (int)Math.Floor( this.AutoresolveProgressTowardsTakingPopulationDamage );
        if ( whole <= 0 ) return 0;
        this.AutoresolveProgressTowardsTakingPopulationDamage -= whole;

        if ( KillNow )
            whole = this.KillPopulation( whole, CanKillLastPopulation, true, true, FromExternalSource );
        if ( whole <= 0 ) return 0;

        if ( AttackingNode != null )
            this.MostRecentDay_NPCCombatRecord.RecordPopulationKilledByOrbitalBombardment( AttackingNode, this, whole );
        else if ( AttackingRace != RaceType.None )
            this.MostRecentDay_NPCCombatRecord.RecordPopulationKilledByInvasion( AttackingRace, this, whole );
        return whole;
    }

    /// <summary>
    /// Adds Amount to Attacker's build-up of losses among its troops and resistance fighters here
    /// and returns the whole losses taken out of it; the caller removes them. With RecordLoss the
    /// losses the attacker can actually suffer go into the day's combat record.
    /// </summary>
    private int Inner_PartialResistanceFighterAndGroundTroopDamage( float Amount, bool RecordLoss, RaceType Attacker ) {
        if ( Amount <= 0 ) return 0;
        this.AutoresolveProgressTowardsTakingResistanceFighterAndInvadingTroopDamage[Attacker] += Amount;
        int whole = (int)Math.Floor( this.AutoresolveProgressTowardsTakingResistanceFighterAndInvadingTroopDamage[Attacker] );
        if ( whole <= 0 ) return 0;
        this.AutoresolveProgressTowardsTakingResistanceFighterAndInvadingTroopDamage[Attacker] -= whole;

        if ( RecordLoss && this.MinorityPopulation[Attacker] != null ) {
            int present = this.MinorityPopulation[Attacker][MinorityPopulationType.InvadingGroundTroop] +
                this.MinorityPopulation[Attacker][MinorityPopulationType.ResistanceFighter];
            int lost = whole < present ? whole : present;
            if ( lost > 0 )
                this.MostRecentDay_NPCCombatRecord.RecordPopulationLostInInvasion( Attacker, this, lost );
        }
        return whole;
    }

    /// <summary>
    /// Hands Target from LosingRace to CapturingRace. SwitchOwnerTo does the handover itself; the
    /// capturing race's landed troops then become the planet's garrison, and the damage build-ups
    /// of the fight for it are cleared.
    /// </summary>
    private static void DoActualPlanetTakeoverLogic( RaceType CapturingRace, RaceType LosingRace, MetaMapNode Target ) {
        if ( CapturingRace == LosingRace ) return;

        Target.SwitchOwnerTo( CapturingRace );

        if ( Target.MinorityPopulation[CapturingRace] != null ) {
            int landedTroops = Target.MinorityPopulation[CapturingRace][MinorityPopulationType.InvadingGroundTroop];
            Target.MinorityPopulation[CapturingRace][MinorityPopulationType.InvadingGroundTroop] = 0;
            if ( landedTroops > 0 )
                Target.Population[ProfessionType.GroundSoldiers] += landedTroops;
        }
        Target.AutoresolveProgressTowardsTakingResistanceFighterAndInvadingTroopDamage[CapturingRace] = 0;
        Target.AutoresolveProgressTowardsTakingPopulationDamage = 0;
        Target.RemainingCiviliansLeftToKillBeforePOW = 0;
    }
    #endregion
}
