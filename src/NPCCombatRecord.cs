/*
 * Tallies one day's combat results for a node, with one line item per attacking race and attacking
 * node type. Each Record method finds or creates the matching item and adds to one counter. Fleet
 * and planet records take the key from the attacker's parent node, while invasion records use the
 * race with the AttackFleet node type. ClearForNewDay zeroes the counters but keeps the items.
 * Serialization writes a count followed by each item, and deserialization reads them back in the
 * same order.
 */
using System.Collections.Generic;

public class NPCCombatRecord {
    /// <summary>
    /// Through GetLineItemFor, each race and node-type pair gets at most one entry, since a new
    /// entry is added only when no match exists.
    /// </summary>
    public readonly List<NPCCombatRecordLineItem> LineItems = new List<NPCCombatRecordLineItem>();
    private NPCCombatRecord() { }
    public static NPCCombatRecord Create() {
        return new NPCCombatRecord();
    }
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork ) {
        // The count comes first so that DeserializeFrom knows how many items to read.
        Buffer.AddItem( this.LineItems.Count );
        for ( int i = 0; i < this.LineItems.Count; i++ ) this.LineItems[i].SerializeTo( Buffer, IsForSendingOverNetwork );
    }
    public static NPCCombatRecord DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion ) {
        NPCCombatRecord result = new NPCCombatRecord();
        int loopMax = InputBuffer.ReadInt32();
        for( int i = 0; i < loopMax; i++ ) result.LineItems.Add( NPCCombatRecordLineItem.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion ) );
        return result;
    }
    /// <summary>
    /// Items are zeroed rather than removed, so the list keeps every pair ever seen.
    /// </summary>
    public void ClearForNewDay() {
        for( int i = 0; i < this.LineItems.Count; i++ ) this.LineItems[i].ClearForNewDay();
    }
    /// <summary>
    /// An armada is keyed by its parent node's owner race and node type.
    /// </summary>
    private NPCCombatRecordLineItem GetLineItemFor( Armada armada ) {
        return GetLineItemFor( armada.ParentNode );
    }
    private NPCCombatRecordLineItem GetLineItemFor( MetaMapNode node ) {
        RaceType raceType = node.Owner.Type;
        MetaMapNodeType metaMapNodeType = node.TypeData.Type;
        return GetLineItemFor( raceType, metaMapNodeType );
    }
    /// <summary>
    /// Linear search. When no item matches, a new zeroed item is appended and returned.
    /// </summary>
    public NPCCombatRecordLineItem GetLineItemFor(RaceType AttackingRace, MetaMapNodeType AttackingNodeType) {
        for( int i = 0; i < this.LineItems.Count; i++ ) {
            NPCCombatRecordLineItem item = this.LineItems[i];
            if ( item.AttackingRace != AttackingRace ) continue;
            if ( item.AttackingNodeType != AttackingNodeType ) continue;
            return item;
        }
        NPCCombatRecordLineItem result = NPCCombatRecordLineItem.Create( AttackingRace, AttackingNodeType );
        this.LineItems.Add( result );
        return result;
    }
    public void RecordDamageDoneToDefendingFleet(Armada Attacker, Armada Defender, double Damage) {
        NPCCombatRecordLineItem itemToUpdate = GetLineItemFor( Attacker );
        itemToUpdate.PowerDamageDoneToDefendingFleets += Damage;
    }
    public void RecordDamageTakenFromDefendingFleet(Armada Attacker, Armada Defender, double Damage) {
        NPCCombatRecordLineItem itemToUpdate = GetLineItemFor( Attacker );
        itemToUpdate.PowerDamageTakenFromDefendingFleets += Damage;
    }
    public void RecordDamageTakenFromDefendingPlanet(MetaMapNode Attacker, MetaMapNode Defender, double Damage) {
        NPCCombatRecordLineItem itemToUpdate = GetLineItemFor( Attacker );
        itemToUpdate.PowerDamageTakenFromPlanetaryDefenses += Damage;
    }
    public void RecordPopulationKilledByOrbitalBombardment(MetaMapNode Attacker, MetaMapNode Defender, double Damage) {
        NPCCombatRecordLineItem itemToUpdate = GetLineItemFor( Attacker );
        itemToUpdate.PopulationDamageDoneToPlanetByBombardment += Damage;
    }
    public void RecordHonorableAttackerRefrainedFromOrbitalBombardment(MetaMapNode Attacker, MetaMapNode Defender) {
        NPCCombatRecordLineItem itemToUpdate = GetLineItemFor( Attacker );
        // Sets the -1 sentinel described on the field, replacing any bombardment total recorded so
        // far today.
        itemToUpdate.PopulationDamageDoneToPlanetByBombardment = -1;
    }
    public void RecordPopulationKilledByInvasion(RaceType Attacker, MetaMapNode Defender, double Damage) {
        // Invasions are always filed under the race with AttackFleet, whatever node the attack
        // came from.
        NPCCombatRecordLineItem itemToUpdate = GetLineItemFor( Attacker, MetaMapNodeType.AttackFleet );
        itemToUpdate.PopulationDamageDoneToPlanetByInvasion += Damage;
    }
    public void RecordPopulationLostInInvasion(RaceType Attacker, MetaMapNode Defender, double Damage) {
        NPCCombatRecordLineItem itemToUpdate = GetLineItemFor( Attacker, MetaMapNodeType.AttackFleet );
        itemToUpdate.PopulationDamageTakenInInvasion += Damage;
    }
    public void RecordAndorAttackerRefrainedFromInvasion(RaceType Attacker, MetaMapNode Defender) {
        NPCCombatRecordLineItem itemToUpdate = GetLineItemFor( Attacker, MetaMapNodeType.AttackFleet );
        itemToUpdate.PopulationDamageDoneToPlanetByInvasion = -1;
    }
}
/// <summary>
/// One row of a daily combat record, keyed by AttackingRace and AttackingNodeType.
/// </summary>
public class NPCCombatRecordLineItem {
    public RaceType AttackingRace;
    public MetaMapNodeType AttackingNodeType;
    public double PowerDamageDoneToDefendingFleets;
    public double PowerDamageTakenFromDefendingFleets;
    public double PowerDamageTakenFromPlanetaryDefenses;
    public double PopulationDamageDoneToPlanetByBombardment; // If this is -1, it means the Attacker refrained from bombardment
    public double PopulationDamageDoneToPlanetByInvasion; // If this is -1, it means the Attacker refrained from invasion
    public double PopulationDamageTakenInInvasion;
    private NPCCombatRecordLineItem() { }
    public static NPCCombatRecordLineItem Create(RaceType AttackingRace, MetaMapNodeType AttackingArmadaType) {
        NPCCombatRecordLineItem result = new NPCCombatRecordLineItem();
        result.AttackingRace = AttackingRace;
        result.AttackingNodeType = AttackingArmadaType;
        return result;
    }
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork ) {
        Buffer.AddItem( (int)this.AttackingRace );
        Buffer.AddItem( (int)this.AttackingNodeType );
        // Doubles are narrowed to float here, so saved values keep only float precision. The write
        // order must match DeserializeFrom.
        Buffer.AddItem( (float)this.PowerDamageDoneToDefendingFleets );
        Buffer.AddItem( (float)this.PowerDamageTakenFromDefendingFleets );
        Buffer.AddItem( (float)this.PowerDamageTakenFromPlanetaryDefenses );
        Buffer.AddItem( (float)this.PopulationDamageDoneToPlanetByBombardment );
        Buffer.AddItem( (float)this.PopulationDamageDoneToPlanetByInvasion );
        Buffer.AddItem( (float)this.PopulationDamageTakenInInvasion );
    }
    public static NPCCombatRecordLineItem DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion ) {
        NPCCombatRecordLineItem result = new NPCCombatRecordLineItem();
        result.AttackingRace = (RaceType)InputBuffer.ReadInt32();
        result.AttackingNodeType = (MetaMapNodeType)InputBuffer.ReadInt32();
        result.PowerDamageDoneToDefendingFleets = InputBuffer.ReadFloat();
        result.PowerDamageTakenFromDefendingFleets = InputBuffer.ReadFloat();
        result.PowerDamageTakenFromPlanetaryDefenses = InputBuffer.ReadFloat();
        result.PopulationDamageDoneToPlanetByBombardment = InputBuffer.ReadFloat();
        result.PopulationDamageDoneToPlanetByInvasion = InputBuffer.ReadFloat();
        result.PopulationDamageTakenInInvasion = InputBuffer.ReadFloat();
        return result;
    }
    /// <summary>
    /// Race and node type are kept, and the -1 refrained markers go back to 0.
    /// </summary>
    public void ClearForNewDay() {
        this.PowerDamageDoneToDefendingFleets = 0;
        this.PowerDamageTakenFromDefendingFleets = 0;
        this.PowerDamageTakenFromPlanetaryDefenses = 0;
        this.PopulationDamageDoneToPlanetByBombardment = 0;
        this.PopulationDamageDoneToPlanetByInvasion = 0;
        this.PopulationDamageTakenInInvasion = 0;
    }
}
