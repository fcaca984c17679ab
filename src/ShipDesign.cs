/*
 * Holds the rolled stat multipliers of one ship type as built by one race, and turns them into the
 * combat and tooltip numbers. A design comes from Create, which rolls its multipliers through
 * DoRandomRolls, or from DeserializeFromOld, which reads saved values and may reroll them. The
 * hull, shield, speed, damage, range and shot-speed getters start from a base value and apply
 * those multipliers. Some also fold in modifier magnitudes that DoForModifiers gathers from the
 * pilot, the ship type and the combat side. Race and difficulty scaling come after that.
 * GetShouldBeDisplayed and GetStatsForTooltip build on the same getters for display.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShipDesign
{
    /// <summary>
    /// Set once by the private constructor. DoRandomRolls returns early when it is null, but the
    /// stat getters read it with no check.
    /// </summary>
    public readonly ShipTypeData TypeData;
    /// <summary>
    /// The ship type this design was made from; every design of a type shares it, whatever race
    /// built it.
    /// </summary>
    public ShipType InheritsFrom { get { return TypeData.Type; } }

    /// <summary>
    /// Race that built the design; RaceType.None gets the pirate treatment in the rolls, squadron
    /// sizes and display checks below.
    /// </summary>
    public RaceType CreatedByRace;

    /// <summary>
    /// These start at 0 and stay there until DoRandomRolls or deserialization fills them;
    /// GetMaxShieldStrength and GetBaseSpeed return 0 while their multiplier is 0 or below.
    /// </summary>
    public float SpeedMultiplier = 0;
    public float HullStrengthMultiplier = 0;
    public float ShieldStrengthMultiplier = 0;
    public float AttackMultiplier = 0;
    public int WorkingInt = 0; //useful when changing numbers of members of squadrons

    /// <summary>
    /// Per-design generator. The seed 0 given here is replaced in DoRandomRolls, which reseeds it
    /// so the same race seed and ship type always yield the same rolls.
    /// </summary>
    private MersenneTwister randomRoller = new MersenneTwister( 0 );

    /// <summary>
    /// Range for the attack multiplier roll of non-player ships; player-only types get a fixed 1.0
    /// instead.
    /// </summary>
    public const float MIN_ATTACK_MULT = 1.0f;
    public const float MAX_ATTACK_MULT = 1.3f;

    private static CombatEncounter Combat { get { return World.Instance.CurrentCombat; } }

    /// <summary>
    /// Shared by all designs, so GetMaxHullStrength clears it both before and after each logged
    /// call.
    /// </summary>
    static readonly ZenmevelCharacterBuffer loggingBuffer = new ZenmevelCharacterBuffer();
    static readonly List<ShipSystemType> tempList_EligibleCardTypes = new List<ShipSystemType>();

    public delegate bool EvaluatorDelegate( ShipDesign ItemToEvaluate );
    public delegate void ProcessorDelegate( ShipDesign Item );

    /// <summary>
    /// Private, so a design comes only from Create or DeserializeFromOld, each of which also sets
    /// the race and the multipliers.
    /// </summary>
    private ShipDesign( ShipTypeData ShipTypeData )
    {
        this.TypeData = ShipTypeData;
    }

    /// <summary>
    /// The race is assigned before DoRandomRolls because the rolls read that race's spawn seed.
    /// </summary>
    public static ShipDesign Create( ShipTypeData ShipTypeData, RaceType CreatingRace )
    {
        ShipDesign design = new ShipDesign( ShipTypeData );
        design.CreatedByRace = CreatingRace;
        design.DoRandomRolls(CreatingRace );
        return design;
    }

    /// <summary>
    /// Reads fields in a fixed order: type index, race, speed, then hull and shield. Older saves
    /// have an extra float before hull, and newer ones have attack plus four more floats after
    /// shield. The version branches must match what was written, or every later field is misread.
    /// </summary>
    public static ShipDesign DeserializeFromOld( ZenmevelDeserializationBuffer InputBuffer,
        bool IsLoadingFromNetwork,
        WorldSerializationVersion DeserializingWorldVersion )
    {
        ShipDesign design = new ShipDesign( ShipTypeData.Lookup[InputBuffer.ReadInt32()] );
        design.CreatedByRace = (RaceType)InputBuffer.ReadInt32();
        design.SpeedMultiplier = InputBuffer.ReadFloat();
        if ( DeserializingWorldVersion < WorldSerializationVersion.OverengineeredStarNamingSystemAndThenSomeOnesBecauseFuckIt )
            InputBuffer.ReadFloat();//no longer possible
        design.HullStrengthMultiplier = InputBuffer.ReadFloat();
        design.ShieldStrengthMultiplier = InputBuffer.ReadFloat();
        if ( !( DeserializingWorldVersion < WorldSerializationVersion.OverengineeredStarNamingSystemAndThenSomeOnesBecauseFuckIt ) )
        {
            design.AttackMultiplier = InputBuffer.ReadFloat();
            // These four values only advance the buffer and are discarded.
            InputBuffer.ReadFloat();
            InputBuffer.ReadFloat();
            InputBuffer.ReadFloat();
            InputBuffer.ReadFloat();
        }
        else
        {
            // Older saves have no attack multiplier, so one is drawn from the permanent generator.
            // The four draws after it are discarded but still advance that shared generator, so
            // later draws from it depend on them.
            design.AttackMultiplier = Configuration.PermanentRandom.NextFloat( MIN_ATTACK_MULT, MAX_ATTACK_MULT );
            Configuration.PermanentRandom.NextFloat( design.TypeData.MinSpeedMultiplier, design.TypeData.MaxSpeedMultiplier );
            Configuration.PermanentRandom.NextFloat( design.TypeData.MinSpeedMultiplier, design.TypeData.MaxSpeedMultiplier );
            Configuration.PermanentRandom.NextFloat( design.TypeData.MinHullStrengthMultiplier, design.TypeData.MaxHullStrengthMultiplier );
            Configuration.PermanentRandom.NextFloat( design.TypeData.MinShieldStrengthMultiplier, design.TypeData.MaxShieldStrengthMultiplier );
        }
        // Player-only types are always rerolled, which resets them to their fixed values. Other
        // types are rerolled only when the save predates Game.RerollShipsThatAreOlderThanVersion;
        // otherwise the loaded values stand.
        if ( design.TypeData.CanOnlyBePlayerShip )
            design.DoRandomRolls( design.CreatedByRace );
        else if ( DeserializingWorldVersion < Game.RerollShipsThatAreOlderThanVersion )
            design.DoRandomRolls( design.CreatedByRace ); //redo the random crap above, in case the formula changed some significant amount (which it has).  Hopefully this doesn't make ships change data mid combat :o

        return design;
    }

    public string GetName()
    {
        return this.TypeData.Name;
    }

    /// <summary>
    /// Assigns all four multipliers fresh and then applies fixed scalings, so calling it twice
    /// gives the same result. Example for a non-flagship of a real race whose rolls give shield
    /// 1.0, speed 1.0 and hull 1.0: shield becomes 1.0 × 4 × 2 = 8, speed 1.0 × 0.5 = 0.5, and hull
    /// 1.0 × 2 = 2.
    /// </summary>
    public void DoRandomRolls( RaceType Race)
    {
        if ( TypeData == null ) return;
        // Fallback seed when the race has no data or state. Otherwise the race's spawn seed is
        // used, so every design of one type for one race rolls alike.
        int Seed = 23435;
        if ( Race.GetData() != null && Race.GetData().State != null )
            Seed = Race.GetData().State.RandomSeedForShipSpawns;
        if ( TypeData.CanOnlyBePlayerShip )
        {
            //player ships use a fixed set of numbers, and don't scale
            AttackMultiplier = 1.0f;
            SpeedMultiplier = TypeData.MinSpeedMultiplier;
            HullStrengthMultiplier = TypeData.MinHullStrengthMultiplier;
            ShieldStrengthMultiplier = TypeData.MinShieldStrengthMultiplier;
        }
        else
        {
            // Adding the type's enum value gives each ship type its own sequence under one race
            // seed. The four draws below must keep this order, since each consumes the next
            // number.
            randomRoller.ReinitializeWithSeed( Seed + (int)this.TypeData.Type );

            AttackMultiplier = randomRoller.NextFloat( MIN_ATTACK_MULT, MAX_ATTACK_MULT );
            SpeedMultiplier = randomRoller.NextFloat( TypeData.MinSpeedMultiplier, TypeData.MaxSpeedMultiplier );
            HullStrengthMultiplier = randomRoller.NextFloat( TypeData.MinHullStrengthMultiplier, TypeData.MaxHullStrengthMultiplier );
            ShieldStrengthMultiplier = randomRoller.NextFloat( TypeData.MinShieldStrengthMultiplier, TypeData.MaxShieldStrengthMultiplier );
        }

        if ( Race == RaceType.None )
            ShieldStrengthMultiplier *= 2; //has to be doubled because the pirate AI uses health thresholds to determine a lot of things
        else
            ShieldStrengthMultiplier *= 4f;

        // Flagship types double shields again. For race None, speed goes ×2.5 here and then ×0.5
        // below, netting ×1.25.
        if ( this.TypeData.IsFlagshipType )
        {
            ShieldStrengthMultiplier *= 2f;
            if ( Race == RaceType.None ) //buff pirate flagship speeds a bit
                SpeedMultiplier *= 2.5f;
        }
        
        SpeedMultiplier *= 0.5f; // this has to be halved because the AI uses thresholds for csoordinating attacks, and all these ships are too close together
        
        HullStrengthMultiplier *= 2; //the Modifier Number is now a "math result mitigator" rather than multiplier, since it's hard to make any numbers other than 1.0f seem different
        ShieldStrengthMultiplier *= 2;

    }

    /// <summary>
    /// Race None squadrons scale with the difficulty multiplier; for example, base 3 with
    /// multiplier 2 gives 6. Other races use the type's base count unchanged.
    /// </summary>
    public int GetMaximumShipsInSquadron()
    {
        if ( this.CreatedByRace == RaceType.None ) // pirate squadron
            return TypeData.BaseShipsPerSquadron * World.Instance.DifficultyCombat.PlayerSquadronSizeMultiplier;
        return TypeData.BaseShipsPerSquadron;
    }

    /// <summary>
    /// Feeds each applicable modifier to Processor in this order: the pilot's modifiers for this
    /// type, the type's inherent modifiers, then the side's modifiers for this frame. Pilot None
    /// skips the first group and a null Side skips the last, which is how tooltips get side-free
    /// values. A modifier listed in several groups is processed once per listing.
    /// </summary>
    public void DoForModifiers( CombatSide Side, PilotType Pilot, ShipModifierTypeData.ProcessorDelegate Processor )
    {
        if ( Processor == null ) return;

        ShipTypeData Data = this.TypeData.Type.GetData();

        #region This Ship's Inherent Modifiers
        if ( Pilot != PilotType.None )
        {
            PilotModifierTypeData PilotData = Data.PilotModifierByPilotType[Pilot].GetData();
            if ( PilotData != null )
            {
                for ( int i = 0; i < PilotData.Modifiers.Count; i++ )
                    Processor( PilotData.Modifiers[i].GetData() );
            }
        }
        for ( int i = 0; i < Data.InherentModifiers.Count; i++ )
            Processor( Data.InherentModifiers[i].GetData() );
        #endregion

        #region Modifiers for This Side
        if ( Side != null )
        {
            for ( int i = 0; i < Side.ModifiersForThisFrame.Count; i++ )
                Processor( Side.ModifiersForThisFrame[i].GetData() );
        }
        #endregion

    }

    /// <summary>
    /// Sums the magnitude of every gathered modifier with the given effect type. Two modifiers of
    /// 0.1 and 0.2 give 0.3, which callers apply as a ×1.3 factor; with none it returns 0, and the
    /// 1 + result factor changes nothing.
    /// </summary>
    public float GetEffectMagnitude( CombatSide Side, PilotType Pilot, ShipModifierEffectType Effect )
    {
        float result = 0.0f;
        this.DoForModifiers( Side, Pilot, delegate( ShipModifierTypeData modifier )
        {
            if ( modifier.EffectType != Effect ) return;
            result += modifier.Magnitude;
        } );
        return result;
    }

    public int GetMaxHullStrength( CombatSide Side, PilotType Pilot )
    {
        // Logging runs only when enabled and only for designs sharing the hovered ship's type, so
        // the trace follows the hovered ship's hull formula step by step.
        bool IsLogging = Configuration.GetShouldLog( LoggingType.GetMaxHullStrength ) && Game.Instance.ShipBeingHoveredOver != null && this.TypeData.Type == Game.Instance.ShipBeingHoveredOver.Design.TypeData.Type;
        if ( IsLogging )
        {
            loggingBuffer.Clear();
            loggingBuffer.Add("GetMaxHullStrength:").Add(this.TypeData.Type.ToString());
        }

        // Base hull comes from a table indexed by the type's scale, and each factor below
        // multiplies it in turn; rounding happens once, at the end.
        float result = Configuration.SpaceCombatBaseHullStrengths[(int)TypeData.Scale];
        if ( IsLogging )
            loggingBuffer.Add(Environment.NewLine).Add("result = Configuration.SpaceCombatBaseHullStrengths[(int)this.TypeData.Scale] = ").Add(result);
        result *= HullStrengthMultiplier;
        if ( IsLogging )
            loggingBuffer.Add(Environment.NewLine).Add("result *= this.HullStrengthMultiplier = ").Add(result);

        //moved the enemy scaling here, so the tooltips display the difference
        result *= ( 1.0f + GetEffectMagnitude( Side, Pilot, ShipModifierEffectType.Hull ) );
        if ( IsLogging )
            loggingBuffer.Add(Environment.NewLine).Add("result *= ( 1f + this.GetEffectMagnitude( Side, Pilot, ShipModifierEffectType.Hull ) ) = ").Add(result);

        // Race-state scaling for this scale and group. The true argument asks for the hull
        // variant, while GetMaxShieldStrength passes false.
        result *= this.CreatedByRace.GetData().State.GetShipShieldAndHullMultiplier( this.TypeData.Scale, true, this.TypeData.ShipGroup );
        if ( IsLogging )
            loggingBuffer.Add(Environment.NewLine).Add("result *= this.CreatedByRace.GetData().State.GetShipShieldAndHullMultiplier( this.TypeData.Scale, true, this.TypeData.PirateSizeScale ) = ").Add(result);
        
        if ( TypeData.IsFlagshipType )
        {
            // A flagship on the player's side uses the player multiplier. A flagship with a null
            // side or any other side type uses the enemy one, and non-flagships skip both.
            if ( Side != null &&
                Side.SideType == CombatSideType.Player )
            {
                result *= World.Instance.DifficultyCombat.PlayerFlagshipHealthMultiplier;
                if ( IsLogging )
                    loggingBuffer.Add(Environment.NewLine).Add("result *= World.Instance.DifficultyCombat.PlayerFlagshipHealthMultiplier = ").Add(result);
            }
            else
            {
                result *= World.Instance.DifficultyCombat.EnemyFlagshipHealthMultiplier;
                if ( IsLogging )
                    loggingBuffer.Add(Environment.NewLine).Add("result *= World.Instance.DifficultyCombat.EnemyFlagshipHealthMultiplier = ").Add(result);
            }
        }

        result *= TypeData.FromBalanceMod_HullMultiplier;
        if ( IsLogging )
            loggingBuffer.Add(Environment.NewLine).Add("result *= this.FromBalanceMod_HullMultiplier = ").Add(result);

        // The shared buffer is emptied after writing, so the next logged call starts clean.
        if ( IsLogging )
        {
            ZenmevelDebugging.ZenmevelDebugLog(loggingBuffer.ToString(), Verbosity.Silent);
            loggingBuffer.Clear();
        }
        return Mathf.RoundToInt( result );
    }

    /// <summary>
    /// Unlike hull, it applies no modifier effects and never reads Pilot. The else branch below
    /// covers every case except a player-side flagship, including non-flagships on any side.
    /// Example for such a ship: multiplier 8, race scaling 1, enemy flagship multiplier 1 and
    /// balance 1 give 8000 × 8 × 3 = 192000.
    /// </summary>
    public int GetMaxShieldStrength( CombatSide Side, PilotType Pilot )
    {
        if ( ShieldStrengthMultiplier <= 0 ) return 0; // designs with no shield multiplier have no shields

        //NOTE: If you change the way this is calculated, also change the area in ShipHoverDetails.ShowDetailsFunc() where it works out what the right to left colors will be
        float result = 8000;
        result *= ShieldStrengthMultiplier;
        result *= this.CreatedByRace.GetData().State.GetShipShieldAndHullMultiplier( this.TypeData.Scale, false, this.TypeData.ShipGroup );
        if ( Side != null && Side.SideType == CombatSideType.Player && this.TypeData.IsFlagshipType )
            result *= World.Instance.DifficultyCombat.PlayerFlagshipHealthMultiplier;
        else
            result *= 3 * World.Instance.DifficultyCombat.EnemyFlagshipHealthMultiplier;

        result *= TypeData.FromBalanceMod_ShieldMultiplier;
        return Mathf.RoundToInt( result );
    }

    /// <summary>
    /// Example: speed multiplier 0.5, a +0.2 speed effect and balance 1 give 50 × 0.5 × 1.2 = 30.
    /// An effect total below -1 would make the product negative, and the clamp below turns that
    /// into 0.
    /// </summary>
    public int GetBaseSpeed( CombatSide Side, PilotType Pilot )
    {
        if ( SpeedMultiplier <= 0 ) return 0;

        float result = 50;
        result *= SpeedMultiplier;
        result *= ( 1f + GetEffectMagnitude( Side, Pilot, ShipModifierEffectType.Speed ) );
        result *= TypeData.FromBalanceMod_SpeedMultiplier;
        if ( result < 0 ) result = 0;
        return Mathf.RoundToInt( result );
    }

    /// <summary>
    /// Only slot 0 can be swapped. Modifiers are gathered without a side, so only pilot and
    /// inherent replacements count, and when several apply the last one processed wins. Other
    /// slots, and slot 0 without a replacement, read the type's inherent list directly.
    /// </summary>
    public ShipSystemType GetWeaponTypeByIndex( PilotType Pilot, int Index )
    {
        //first check to see if this ship has a weapon replacement
        if ( Index == 0 ) //only the first one can be replaced
        {
            ShipSystemType replacementWeapon = ShipSystemType.None;
            DoForModifiers( null, Pilot, delegate( ShipModifierTypeData modifier )
            {
                if ( modifier.EffectType != ShipModifierEffectType.WeaponReplacement ) return;
                replacementWeapon = modifier.ReplacementWeapon;
            } );
            if ( replacementWeapon != ShipSystemType.None )
                return replacementWeapon;
        }

        return TypeData.InherentSystems[Index];
    }

    public int GetWeaponCount()
    {
        return this.TypeData.InherentSystems.Count;
    }

    public int GetDPS( CombatSide Side, PilotType Pilot, Ship AgainstShip, bool IsForPlayerShip, bool IsForPrediction )
    {
        float result = 0;
        // Sums each slot's DPS after replacement, so a replaced slot 0 adds the replacement
        // weapon's value. Rounding happens once, on the total.
        for ( int i = 0; i < GetWeaponCount(); i++ )
        {
            ShipSystemType Type = GetWeaponTypeByIndex( Pilot, i );
            float partial = Type.GetData().GetDPS( this, Side, Pilot, AgainstShip, IsForPlayerShip, IsForPrediction );
            result += partial;
        }
        return Mathf.RoundToInt( result );
    }

    public int GetAttackRange( CombatSide Side, PilotType Pilot, RangeCheckType CheckType, bool IsForPrediction )
    {
        // Returning 0 for designs with no weapons also keeps the average below from dividing by
        // zero.
        if ( GetWeaponCount() <= 0 ) return 0;

        // The per-slot ranges are averaged; slots of 400 and 1000 give 700.
        float result = 0;
        for ( int i = 0; i < GetWeaponCount(); i++ )
        {
            ShipSystemType Type = GetWeaponTypeByIndex( Pilot, i );
            result += Type.GetData().GetAttackRange( Side, null, this, Pilot, CheckType, IsForPrediction );
        }
        return Mathf.RoundToInt( result / (float)GetWeaponCount() ); //averaging is bad if you have a triple gatling and a cruise missile, but I think the alternative is even weirder
    }

    public int GetShotSpeed( CombatSide Side, PilotType Pilot )
    {
        // Same averaging as GetAttackRange; the early return keeps a zero weapon count out of the
        // division.
        if ( GetWeaponCount() <= 0 ) return 0;

        float result = 0;
        for ( int i = 0; i < GetWeaponCount(); i++ )
        {
            ShipSystemType Type = GetWeaponTypeByIndex( Pilot, i );
            result += Type.GetData().GetShotSpeed( Side, null, this, Pilot );
        }
        return Mathf.RoundToInt( result / (float)GetWeaponCount() ); //averaging is bad if you have a triple gatling and a cruise missile, but I think the alternative is even weirder
    }

    /// <summary>
    /// Returns 1 whenever any of the damage is against shields. Otherwise it multiplies 1 + the
    /// damage-type value of each IncomingDamage modifier, skipping a modifier whose non-empty table
    /// lacks this damage type. Example: values of -0.25 and -0.5 give 0.75 × 0.5 = 0.375. The
    /// result is floored at 0.
    /// </summary>
    public float GetIncomingHullDamageMultiplier( CombatSide Side, PilotType Pilot, DamageType DamageType, float AgainstShieldsAmount )
    {
        if ( AgainstShieldsAmount > 0 )
            return 1.0f; //only the hull gets this benefit

        float result = 1.0f;

        DoForModifiers( Side, Pilot, delegate( ShipModifierTypeData modifier )
        {
            if ( modifier.EffectType != ShipModifierEffectType.IncomingDamage ) return;
            if ( modifier.DamageModifierByShotType.GetHasAnyKeys() )
            {
                if ( !modifier.DamageModifierByShotType.GetHasKey( DamageType ) ) return;
            }
            result *= modifier.DamageModifierByShotType[DamageType] + 1.0f;
        } );

        if ( result < 0f ) result = 0f;

        return result;
    }

    /// <summary>
    /// Checks run in order and the first match decides. Race None designs of the home fleet's type
    /// always show. Otherwise these are hidden: never-rendering and meteor types; designs whose
    /// required race doesn't fit the builder, or the player race for race None; player-only types
    /// built by a real race; race None flagships other than the home fleet's; and race None
    /// centerpieces. Outside combat, non-deployable non-flagships are hidden too.
    /// </summary>
    public bool GetShouldBeDisplayed()
    {
        if ( this.CreatedByRace == RaceType.None && World.Instance.HomeFleet.ShipType == this.TypeData.Type )
            return true;  //the home fleet render would protect too.  this is just there for max safety
        if ( this.TypeData.NeverRenders )
            return false;
        if ( this.TypeData.IsMeteor )
            return false;

        // A player-only type built by race None passes this check and is judged by the later
        // rules.
        if ( this.TypeData.RequiresRaceType != RaceType.None &&
            ( this.CreatedByRace != RaceType.None || !this.TypeData.CanOnlyBePlayerShip ) &&
            this.TypeData.RequiresRaceType != this.CreatedByRace )
            return false;
        if ( this.CreatedByRace != RaceType.None &&
            this.TypeData.CanOnlyBePlayerShip )
            return false;
        if ( this.TypeData.RequiresRaceType != RaceType.None &&
            this.CreatedByRace == RaceType.None &&
            !this.TypeData.CanOnlyBePlayerShip &&
            this.TypeData.RequiresRaceType != World.Instance.PlayerRace )
            return false;

        if ( this.TypeData.IsFlagshipType && this.CreatedByRace == RaceType.None &&
            this.TypeData.Type != World.Instance.HomeFleet.Design.TypeData.Type )
            return false; //these customizable flagship types should only relate to the player perma fleet, to prevent confusion

        if ( this.TypeData.IsCenterpieceForShipGroup != ShipGroup.Unknown && this.TypeData.IsCenterpieceForShipGroup != ShipGroup.Normal &&
            this.CreatedByRace == RaceType.None )
            return false; //pirates never have this

        if ( World.Instance.CurrentCombat == null )
        {
            if ( this.TypeData.IsNonDeployable && !this.TypeData.IsFlagshipType ) return false;
        }
        
        return true;
    }

    /// <summary>
    /// Builds the tooltip in a pooled temporary buffer that the finally block releases even if a
    /// lookup throws. Every stat is computed with a null side and no pilot, so only inherent
    /// modifiers apply. Invincible types show a label in place of health, and the weapon list puts
    /// commas only between names.
    /// </summary>
    public string GetStatsForTooltip()
    {
        ZenmevelCharacterBuffer Buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
        try
        {
            Buffer.Add( Language.Current.GetValue( "ShipDesignStatsForTooltip" ) );

            Buffer.Add( "\n" ).Add( Language.Current.GetValue( "ShipTypeDetailsGrid_Scale" ) ).Add( ": " ).Add( Language.Current.GetValue( "ShipScale_" + this.TypeData.Scale ) );
            Buffer.Add("\n").Add(Language.Current.GetValue("ShipTypeDetailsGrid_ShipName")).Add(": ").Add(this.TypeData.Name);
            if (this.TypeData.ImmuneToAllDamage)
            {
                Buffer.Add("\n").Add(Language.Current.GetValue("ShipTooltip_Invincible"));
            }
            else
            {
                Buffer.Add("\n").Add(Language.Current.GetValue("ShipTypeDetailsGrid_MaxHealth")).Add(": ").Add(this.GetMaxHullStrength(null, PilotType.None).ToString("#,##0"));
            }
            
            Buffer.Add( "\n" ).Add( Language.Current.GetValue( "ShipTypeDetailsGrid_MaxShields" ) ).Add( ": " ).Add( this.GetMaxShieldStrength( null, PilotType.None ).ToString( "#,##0" ) );
            Buffer.Add( "\n" ).Add( Language.Current.GetValue( "ShipTypeDetailsGrid_MaxSpeed" ) ).Add( ": " ).Add( this.GetBaseSpeed( null, PilotType.None ).ToString( "#,##0" ) );
            Buffer.Add( "\n" ).Add( Language.Current.GetValue( "ShipTypeDetailsGrid_DPS" ) ).Add( ": " ).Add( this.GetDPS( null, PilotType.None, null, false, false ).ToString( "#,##0" ) );
            Buffer.Add( "\n" ).Add( Language.Current.GetValue( "ShipTypeDetailsGrid_AttackRange" ) ).Add( ": " ).Add( this.GetAttackRange( null, PilotType.None, RangeCheckType.Display, true ).ToString( "#,##0" ) );
            Buffer.Add( "\n" ).Add( Language.Current.GetValue( "ShipTooltip_Weapons" ) );

            int count = 0;
            for ( int i = 0; i < GetWeaponCount(); i++ )
            {
                ShipSystemType Type = GetWeaponTypeByIndex( PilotType.None, i );
                if ( Type.GetData().Category != ShipSystemCategory.Weapon )
                    continue; //shields and repair systems are signified elsewhere

                if ( count > 0 )
                    Buffer.Add(", ");
                Buffer.Add( Type.GetData().Name );
                count++;
            }

            return Buffer.ToString();
        }
        finally
        {
            ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
        }
    }
}
