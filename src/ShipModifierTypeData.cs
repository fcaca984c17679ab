/*
 * Turns each ShipModifierType into a read-only descriptor that says which kind of effect it has
 * and the numbers for that effect: a signed Magnitude, a replacement weapon, or per-damage-type
 * changes to incoming damage. The constructor's switch fills only the fields that matter for the
 * effect kind and leaves the rest at their defaults. Initialize builds one descriptor per type,
 * once, into the static Lookup array indexed by enum value. OptionallyAddToShipDescription lets
 * flagged modifiers append localized text to a ship's description.
 */
using UnityEngine;


public class ShipModifierTypeData
{
	public readonly ShipModifierType Type;

	/// <summary>
	/// Picks which of the fields below matter; flag cases such as DisableSteering or
	/// WeaponsCannotTrack set only this and leave Magnitude at 0.
	/// </summary>
	public readonly ShipModifierEffectType EffectType;
	/// <summary>
	/// Signed value stored as given per case, e.g. 0.25 for SpeedBoost25 and -0.2 for
	/// SpeedPenalty20; read the case rather than the name, since DeploymentSpeed175 stores 0.75 and
	/// SpeedBoost300 stores 4.
	/// </summary>
	public readonly float Magnitude;
	/// <summary>
	/// Set only by weapon-replacement cases; every other type keeps the enum's default value.
	/// </summary>
	public readonly ShipSystemType ReplacementWeapon;
	/// <summary>
	/// Maps a DamageType to a signed change; filled only by cases that call AddPair and left empty
	/// for all others.
	/// </summary>
	public readonly ZenmevelSparseLookup<DamageType, float> DamageModifierByShotType = ZenmevelSparseLookup<DamageType, float>.Create();

	/// <summary>
	/// True for ObstacleAvoidance and the cases in the ResistanceModifiers and Damage Resistances
	/// regions, false for the rest, including Invincible and TakesHalfDamage.
	/// </summary>
	private bool AddToShipDescriptions = false;

	#region ctor
	public ShipModifierTypeData( ShipModifierType Type )
	{
		this.Type = Type;
		// Each enum member from ObstacleAvoidance up needs a case here; one without a case reaches
		// default and throws as soon as Initialize builds it.
		switch ( this.Type )
		{
			/*REPLACE: NEW_MODIFIER_TYPE*/
			case ShipModifierType.None: break;
			// Length, like None above, leaves every field at its default.
			case ShipModifierType.Length: break;
			#region ObstacleAvoidance
			// Carries no magnitude; only the effect kind and the description flag are set.
			case ShipModifierType.ObstacleAvoidance:
				EffectType = ShipModifierEffectType.ObstacleEvasion;
				AddToShipDescriptions = true;
				break;
			#endregion ObstacleAvoidance
			#region SpeedModifiers
			// Speed cases store fractions, positive for boosts and negative for penalties, e.g.
			// SpeedPenalty80 stores -0.8.
			case ShipModifierType.SpeedBoost25:
				EffectType = ShipModifierEffectType.Speed;
				Magnitude = 0.25f;
				break;
			case ShipModifierType.SpeedBoost50:
				EffectType = ShipModifierEffectType.Speed;
				Magnitude = 0.5f;
				break;
			case ShipModifierType.SpeedBoost100:
				EffectType = ShipModifierEffectType.Speed;
				Magnitude = 1;
				break;
			case ShipModifierType.SpeedPenalty20:
				EffectType = ShipModifierEffectType.Speed;
				Magnitude = -0.2f;
				break;
			case ShipModifierType.SpeedPenalty50:
				EffectType = ShipModifierEffectType.Speed;
				Magnitude = -0.5f;
				break;
			case ShipModifierType.SpeedPenalty80:
				EffectType = ShipModifierEffectType.Speed;
				Magnitude = -0.8f;
				break;
			#endregion speedModifiers
			#region DeploymentSpeedModifiers
			// Same effect kind as DeploymentSpeedPenalty75 further down, which stores -0.75.
			case ShipModifierType.DeploymentSpeed175:
				EffectType = ShipModifierEffectType.DeploymentSpeed;
				Magnitude = 0.75f;
				break;
			#endregion DeploymentSpeedModifiers
			#region HealthModifiers
			// Hull cases follow the same signed pattern, with 0.25, 1 and -0.25.
			case ShipModifierType.HealthBoost25:
				EffectType = ShipModifierEffectType.Hull;
				Magnitude = 0.25f;
				break;
			case ShipModifierType.HealthBoost100:
				EffectType = ShipModifierEffectType.Hull;
				Magnitude = 1;
				break;
			case ShipModifierType.HealthPenalty25:
				EffectType = ShipModifierEffectType.Hull;
				Magnitude = -0.25f;
				break;
			#endregion healthModifiers
			#region AttackModifiers
			// Attack values here are -0.5, 1 and 0.5; BuffAllyAttack150 and AttackBoost300 below
			// use the same effect kind with 1.5 and 3.
			case ShipModifierType.AttackPenalty50:
				EffectType = ShipModifierEffectType.Attack;
				Magnitude = -0.5f;
				break;
			case ShipModifierType.AttackBonus100:
				EffectType = ShipModifierEffectType.Attack;
				Magnitude = 1f;
				break;
			case ShipModifierType.AttackBonus50:
				EffectType = ShipModifierEffectType.Attack;
				Magnitude = 0.5f;
				break;
			#endregion AttackModifiers
			#region RangeModifiers
			// Range bonuses store 0.5 and 2.
			case ShipModifierType.RangeBonus50:
				EffectType = ShipModifierEffectType.Range;
				Magnitude = 0.5f;
				break;
			case ShipModifierType.RangeBonus200:
				EffectType = ShipModifierEffectType.Range;
				Magnitude = 2f;
				break;
			#endregion RangeModifiers
			#region ShotSpeedModifiers
			case ShipModifierType.ShotSpeedBonus75:
				EffectType = ShipModifierEffectType.ShotSpeed;
				Magnitude = 0.75f;
				break;
			#endregion ShotSpeedModifiers
			#region WeaponReplacement
			// Each weapon-replacement case names one ShipSystemType; most match the modifier's
			// name, but ExplosiveHomingMissileWeak maps to HomingMissileWeakExplosive.
			case ShipModifierType.TripleBulletWeak:
				EffectType = ShipModifierEffectType.WeaponReplacement;
				ReplacementWeapon = ShipSystemType.TripleBulletWeak;
				break;
			case ShipModifierType.TripleBulletInterceptor:
				EffectType = ShipModifierEffectType.WeaponReplacement;
				ReplacementWeapon = ShipSystemType.TripleBulletInterceptor;
				break;
			case ShipModifierType.TripleMultigun:
				EffectType = ShipModifierEffectType.WeaponReplacement;
				ReplacementWeapon = ShipSystemType.TripleMultigun;
				break;
			case ShipModifierType.ExplosiveBulletWeak:
				EffectType = ShipModifierEffectType.WeaponReplacement;
				ReplacementWeapon = ShipSystemType.ExplosiveBulletWeak;
				break;
			case ShipModifierType.ExplosiveBulletInterceptor:
				EffectType = ShipModifierEffectType.WeaponReplacement;
				ReplacementWeapon = ShipSystemType.ExplosiveBulletInterceptor;
				break;
			case ShipModifierType.ExplosiveMultigun:
				EffectType = ShipModifierEffectType.WeaponReplacement;
				ReplacementWeapon = ShipSystemType.ExplosiveMultigun;
				break;
			case ShipModifierType.ExplosiveHomingMissileWeak:
				EffectType = ShipModifierEffectType.WeaponReplacement;
				ReplacementWeapon = ShipSystemType.HomingMissileWeakExplosive;
				break;
			case ShipModifierType.TripleSniperBullet:
				EffectType = ShipModifierEffectType.WeaponReplacement;
				ReplacementWeapon = ShipSystemType.TripleSniperBullet;
				break;
			#endregion WeaponReplacement
			#region ResistanceModifiers
			// One modifier can change several damage types at once: ArmoredHull adds -0.85 for
			// both Ballistic and Flak, so covering another type means one more AddPair here.
			case ShipModifierType.ArmoredHull:
				EffectType = ShipModifierEffectType.IncomingDamage;
				DamageModifierByShotType.AddPair( DamageType.Ballistic, -0.85f );
				DamageModifierByShotType.AddPair( DamageType.Flak, -0.85f );
				AddToShipDescriptions = true;
				break;
			// Vulnerabilities store positive values such as 2 for Flak, where resistances store
			// negative ones.
			case ShipModifierType.FlakVulnerability:
				EffectType = ShipModifierEffectType.IncomingDamage;
				DamageModifierByShotType.AddPair( DamageType.Flak, 2 );
				AddToShipDescriptions = true;
				break;
			// Two different values go into one lookup: -0.85 for Energy and -1 for Ion.
			case ShipModifierType.EnergyAbsorbers:
				EffectType = ShipModifierEffectType.IncomingDamage;
				DamageModifierByShotType.AddPair( DamageType.Energy, -0.85f );
				DamageModifierByShotType.AddPair( DamageType.Ion, -1f );
				AddToShipDescriptions = true;
				break;
			case ShipModifierType.EnergyVulnerableField:
				EffectType = ShipModifierEffectType.IncomingDamage;
				DamageModifierByShotType.AddPair( DamageType.Energy, 2 );
				AddToShipDescriptions = true;
				break;
			case ShipModifierType.ConcussiveVulnerabllity:
				EffectType = ShipModifierEffectType.IncomingDamage;
				DamageModifierByShotType.AddPair( DamageType.Concussive, 2 );
				AddToShipDescriptions = true;
				break;
			case ShipModifierType.GravityRepulsor:
				EffectType = ShipModifierEffectType.IncomingDamage;
				DamageModifierByShotType.AddPair( DamageType.Gravity, -0.85f );
				AddToShipDescriptions = true;
				break;
			case ShipModifierType.LaserRefractive:
				EffectType = ShipModifierEffectType.IncomingDamage;
				DamageModifierByShotType.AddPair( DamageType.Laser, -0.9f );
				AddToShipDescriptions = true;
				break;
			case ShipModifierType.BlastSheath:
				EffectType = ShipModifierEffectType.IncomingDamage;
				DamageModifierByShotType.AddPair( DamageType.Concussive, -0.85f );
				AddToShipDescriptions = true;
				break;
			case ShipModifierType.DodgesPiercing:
				EffectType = ShipModifierEffectType.IncomingDamage;
				DamageModifierByShotType.AddPair( DamageType.Piercing, -1 );
				AddToShipDescriptions = true;
				break;
			case ShipModifierType.MissileJamming:
				EffectType = ShipModifierEffectType.IncomingDamage;
				DamageModifierByShotType.AddPair( DamageType.Tracking, -1 );
				AddToShipDescriptions = true;
				break;
			case ShipModifierType.MissileResistance90:
				EffectType = ShipModifierEffectType.IncomingDamage;
				DamageModifierByShotType.AddPair( DamageType.Tracking, -0.9f );
				AddToShipDescriptions = true;
				break;
			#endregion ResistanceModifiers
			#region ModBoosters
			// Ally buffs reuse the plain Attack and Speed effect kinds with a magnitude of 1.5.
			case ShipModifierType.BuffAllyAttack150:
				EffectType = ShipModifierEffectType.Attack;
				Magnitude = 1.5f;
				break;
			case ShipModifierType.BuffAllySpeed150:
				EffectType = ShipModifierEffectType.Speed;
				Magnitude = 1.5f;
				break;
			#endregion ModBoosters
			#region movementSpecialRules
			// A Speed modifier with magnitude -100, far below the -0.8 of SpeedPenalty80.
			case ShipModifierType.Immobilize:
				EffectType = ShipModifierEffectType.Speed;
				Magnitude = -100;
				break;
			// Invincible, TakesHalfDamage and TakesOneFifthDamage key their values of -1, -0.5 and
			// -0.2 on DamageType.None rather than on a named type.
			case ShipModifierType.Invincible:
				EffectType = ShipModifierEffectType.IncomingDamage;
				DamageModifierByShotType.AddPair( DamageType.None, -1 );
				break;
			case ShipModifierType.TakesHalfDamage:
				EffectType = ShipModifierEffectType.IncomingDamage;
				DamageModifierByShotType.AddPair( DamageType.None, -0.5f );
				break;
			// DisableSteering, MustTravelAtMaxSpeed, WeaponsCannotTrack, ConsumesLasers,
			// ResistanceSuppressed and TeleportingManiac set only EffectType.
			case ShipModifierType.DisableSteering:
				EffectType = ShipModifierEffectType.DisableSteering;
				break;
			#endregion movementSpecialRules
			#region DeploymentSpeed
			case ShipModifierType.DeploymentSpeedPenalty75:
				EffectType = ShipModifierEffectType.DeploymentSpeed;
				Magnitude = -0.75f;
				break;
			#endregion DeploymentSpeed
			#region Attack
			case ShipModifierType.AttackBoost300:
				EffectType = ShipModifierEffectType.Attack;
				Magnitude = 3;
				break;
			case ShipModifierType.MustTravelAtMaxSpeed:
				EffectType = ShipModifierEffectType.MustTravelAtMaxSpeed;
				break;
			#endregion Attack
			#region Stupid
			case ShipModifierType.TakesOneFifthDamage:
				EffectType = ShipModifierEffectType.IncomingDamage;
				DamageModifierByShotType.AddPair( DamageType.None, -0.2f );
				break;
			case ShipModifierType.WeaponsCannotTrack:
				EffectType = ShipModifierEffectType.WeaponsCannotTrack;
				break;
			case ShipModifierType.SpeedBoost300:
				EffectType = ShipModifierEffectType.Speed;
				Magnitude = 4f;
				break;
			case ShipModifierType.ImmunityToEnergy:
				DamageModifierByShotType.AddPair( DamageType.Energy, -1 );
				break;
			// Stores 5000 as its magnitude.
			case ShipModifierType.BurstRadiationDOT:
				EffectType = ShipModifierEffectType.BurstRadiationDOT;
				Magnitude = 5000;
				break;
			case ShipModifierType.ConsumesLasers:
				EffectType = ShipModifierEffectType.ConsumesLasers;
				break;
			case ShipModifierType.ResistanceSuppressed:
				EffectType = ShipModifierEffectType.ResistanceSuppressed;
				break;
			case ShipModifierType.TeleportingManiac:
				EffectType = ShipModifierEffectType.TeleportingManiac;
				break;
			#endregion Stupid		
			#region PowerModifiers
			// PowerBoost stores a magnitude of 2.
			case ShipModifierType.EnergyBoost:
				EffectType = ShipModifierEffectType.PowerBoost;
				Magnitude = 2f;
				break;
			#endregion PowerModifiers
			#region Damage Resistances
			// LaserVulnerability stores 2, while GravityVulnerability below stores 1.
			case ShipModifierType.LaserVulnerability:
				EffectType = ShipModifierEffectType.IncomingDamage;
				DamageModifierByShotType.AddPair( DamageType.Laser, 2 );
				AddToShipDescriptions = true;
				break;
			case ShipModifierType.GravityVulnerability:
				EffectType = ShipModifierEffectType.IncomingDamage;
				DamageModifierByShotType.AddPair( DamageType.Gravity, 1 );
				AddToShipDescriptions = true;
				break;
			#endregion Damage Resistances			
			// The message names the failing enum member through ToString.
			default:
				throw new System.Exception( "ShipModifierTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );
		}
	}
	#endregion ctor

	/// <summary>
	/// Appends only when AddToShipDescriptions is set; otherwise the string passed by ref is left
	/// untouched.
	/// </summary>
	public void OptionallyAddToShipDescription( ref string ShipDescription )
	{
		// The text key is the fixed prefix plus the enum name, e.g.
		// ShipModifierType_Desc_ArmoredHull, and its value is added after a space and a bracketed
		// tag.
		if ( AddToShipDescriptions )
			ShipDescription = ShipDescription + " [#999999]" + Language.Current.GetValue( "ShipModifierType_Desc_" + this.Type );
	}


	#region StaticMethodsAndFields
	/// <summary>
	/// Sized by Length, one slot per enum value, indexed by the enum's int value.
	/// </summary>
	public static ShipModifierTypeData[] Lookup = new ShipModifierTypeData[ (int)ShipModifierType.Length ];

	private static bool HasInitialized = false;
	/// <summary>
	/// Runs once; later calls return at once because of HasInitialized.
	/// </summary>
	public static void Initialize()
	{
		if ( HasInitialized )
			return;
		HasInitialized = true;

		// The loop starts at ObstacleAvoidance, so any slot for a value below ObstacleAvoidance
		// stays null.
		for ( ShipModifierType type = ShipModifierType.ObstacleAvoidance; type < ShipModifierType.Length; type++ )
			Lookup[ (int)type ] = new ShipModifierTypeData( type );
	}

	public delegate void ProcessorDelegate( ShipModifierTypeData Item );
	#endregion StaticMethodsAndFields
}
