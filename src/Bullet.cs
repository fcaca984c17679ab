/*
 * Loads bullet behaviour scripts from XML into a Bullet, which holds an ordered list of
 * BulletAction steps (wait, change, loop, die, spawn), and runs those steps against a Shot each
 * tick. The XML-built objects act as templates. GetMutableCopy makes per-shot copies that own
 * their countdowns and random rolls, with angles offset by the direction to the target, and only
 * these copies are meant to be stepped. Each DoShotStep passes the tick's delta time by reference
 * down the action list, so time left over when one action finishes flows into the next in the same
 * tick, and a persistent index keeps finished actions from rerunning. SerializeTo and
 * DeserializeFrom write and read the same fields in the same order, with each nested action behind
 * a type tag. BulletTemplateVar fills bracketed placeholders in a stored XML fragment.
 */
using System.Collections.Generic;
using System.Xml;


/// <summary>
/// One bullet script: launch settings plus the action list stepped in order. Templates come from
/// CreateFromXmlElement, and stepping state (CurrentActionIndex and the actions' countdowns)
/// advances only on copies from GetMutableCopy.
/// </summary>
public class Bullet
{
    /// <summary>
    /// Degrees. On a template this is the "angle" attribute passed through Mat.SafeAngleAddDegrees
    /// from 0; on a mutable copy the target angle has been added on.
    /// </summary>
    public float InitialAngle = 0f;
    /// <summary>
    /// From the "speed" attribute, 0 when absent; mutable copies take it unchanged.
    /// </summary>
    public float InitialSpeed = 0f;
    /// <summary>
    /// True only when the "dumbfire" attribute is exactly 1; any other integer, or no attribute,
    /// leaves it false.
    /// </summary>
    public bool InitialIsDumbfire = false;
    /// <summary>
    /// CreateFromXmlElement stores the None value here, and in OverrideDamageType, when shot_type
    /// or damage_type is absent.
    /// </summary>
    public ShotType OverrideShotType;
    public DamageType OverrideDamageType;
    /// <summary>
    /// Read from the "interval_mult" attribute, 0 when absent; this class only copies and
    /// serializes it.
    /// </summary>
    public int OnlyTriggerOnFiringsDivisibleBy = 0;
    /// <summary>
    /// From "damage_mult", 1 when absent, and set to 1 explicitly when loading worlds older than
    /// the Mod_111 version gate.
    /// </summary>
    public float DamageMultiplier;


    /// <summary>
    /// Executed front to back by DoShotStep. The reference is readonly, but the factory, copy and
    /// deserialize methods fill the contents after construction.
    /// </summary>
    public readonly List<BulletAction> Actions = new List<BulletAction>();

    /// <summary>
    /// Set by GetMutableCopy, or restored by DeserializeFrom; marks an instance whose state
    /// DoShotStep may advance.
    /// </summary>
    public bool IsMutable = false;
    /// <summary>
    /// Index of the first action not yet completed. It only grows, so once it reaches Actions.Count
    /// further DoShotStep calls do nothing.
    /// </summary>
    private int CurrentActionIndex = 0;

    /// <summary>
    /// Logs and returns null when the element is not named "bullet", so callers must handle a null
    /// result.
    /// </summary>
    public static Bullet CreateFromXmlElement( XmlElement Element )
    {
        if ( !Element.Name.Equals( "bullet" ) )
        {
            ZenmevelDebugging.ZenmevelDebugLog( "Bullet::CreateFromXmlElement called on element with Name " + Element.Name + ", expected bullet", Verbosity.Displayed );
            return null;
        }

        Bullet returnThis = new Bullet();
        // Adding to 0 runs the raw attribute value through Mat.SafeAngleAddDegrees, the same
        // helper used for every other angle sum here.
        returnThis.InitialAngle = (float)Mat.SafeAngleAddDegrees( 0, ZenmevelXML.ZenmevelGetAttributeAsFloat( Element, "angle", 0 ) );
        returnThis.InitialSpeed = ZenmevelXML.ZenmevelGetAttributeAsFloat( Element, "speed", 0 );
        returnThis.InitialIsDumbfire = ( ZenmevelXML.ZenmevelGetAttributeAsInt( Element, "dumbfire", 0 ) == 1 );

        returnThis.OverrideShotType = ZenmevelXML.ZenmevelGetAttributeAsEnum<ShotType>( Element, "shot_type", ShotType.None );
        returnThis.OverrideDamageType = ZenmevelXML.ZenmevelGetAttributeAsEnum<DamageType>( Element, "damage_type", DamageType.None );
        returnThis.OnlyTriggerOnFiringsDivisibleBy = ZenmevelXML.ZenmevelGetAttributeAsInt( Element, "interval_mult", 0 );
        returnThis.DamageMultiplier = ZenmevelXML.ZenmevelGetAttributeAsFloat( Element, "damage_mult", 1 );


        // A child with an unknown action name makes BulletAction.CreateFromXmlElement log and
        // return null. Such children are skipped, so the list keeps only recognised actions, in
        // document order.
        List<XmlElement> children = ZenmevelXML.ZenmevelGetChildren( Element );

        for ( int i = 0; i < children.Count; i++ )
        {
            BulletAction action = BulletAction.CreateFromXmlElement( children[i] );
            if ( action == null )
                continue;
            returnThis.Actions.Add( action );
        }

        return returnThis;
    }

    /// <summary>
    /// Builds the per-shot instance. AngleToShotTarget is added to the bullet's own angle and
    /// handed to every action copy, so XML angles are relative to the direction of the target; for
    /// example, angle 30 with the target at 90 gives the helper's sum of 30 and 90 as InitialAngle.
    /// </summary>
    public Bullet GetMutableCopy( float AngleToShotTarget )
    {
        Bullet returnThis = new Bullet();

        returnThis.IsMutable = true;

        returnThis.InitialAngle = (float)Mat.SafeAngleAddDegrees( InitialAngle, AngleToShotTarget );
        returnThis.InitialSpeed = InitialSpeed;
        returnThis.InitialIsDumbfire = InitialIsDumbfire;
        returnThis.OverrideShotType = OverrideShotType;
        returnThis.OverrideDamageType = OverrideDamageType;
        returnThis.OnlyTriggerOnFiringsDivisibleBy = OnlyTriggerOnFiringsDivisibleBy;
        returnThis.DamageMultiplier = DamageMultiplier;

        for ( int i = 0; i < this.Actions.Count; i++ )
        {
            BulletAction action = this.Actions[i].GetMutableCopy( AngleToShotTarget );
            returnThis.Actions.Add( action );
            // Resetting straight after copying arms each action: wait and change countdowns get
            // their full duration and loops get their iteration count, which
            // BulletAction_Loop.GetMutableCopy does not set itself.
            action.ResetForNewLoopIteration();
        }

        return returnThis;
    }
    /// <summary>
    /// The write order here is the read order in DeserializeFrom. Adding, removing or reordering an
    /// item needs the matching change there, plus a version gate so older data still reads.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        Buffer.AddItem( InitialAngle );
        Buffer.AddItem( InitialSpeed );
        Buffer.AddItem( IsMutable );
        // Saving the index lets a restored shot resume mid-script instead of repeating completed
        // actions.
        Buffer.AddItem( CurrentActionIndex );

        Buffer.AddItem( InitialIsDumbfire );
        Buffer.AddItem( (int)OverrideShotType );
        Buffer.AddItem( (int)OverrideDamageType );
        Buffer.AddItem( OnlyTriggerOnFiringsDivisibleBy );
        Buffer.AddItem( DamageMultiplier );

        // The count prefix tells DeserializeFrom how many nested action records follow.
        Buffer.AddItem( Actions.Count );
        for ( int i = 0; i < Actions.Count; i++ )
            Actions[i].SerializeTo( Buffer, IsForSendingOverNetwork );
    }
    /// <summary>
    /// Reads fields in SerializeTo's order. Worlds older than the version gates lack the later
    /// fields, so those keep their field defaults (not dumbfire, default enum values, interval 0),
    /// while DamageMultiplier is set to 1.
    /// </summary>
    public static Bullet DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
    {
        Bullet returnThis = new Bullet();

        returnThis.InitialAngle = InputBuffer.ReadFloat();
        returnThis.InitialSpeed = InputBuffer.ReadFloat();
        returnThis.IsMutable = InputBuffer.ReadBool();
        returnThis.CurrentActionIndex = InputBuffer.ReadInt32();

        // This block must be read before the action count because SerializeTo writes these four
        // values ahead of Actions.Count.
        if ( DeserializingWorldVersion >= WorldSerializationVersion.Mod_110_GameVersion_109_100 )
        {
            returnThis.InitialIsDumbfire = InputBuffer.ReadBool();
            returnThis.OverrideShotType = (ShotType)InputBuffer.ReadInt32();
            returnThis.OverrideDamageType = (DamageType)InputBuffer.ReadInt32();
            returnThis.OnlyTriggerOnFiringsDivisibleBy = InputBuffer.ReadInt32();
        }
        if ( DeserializingWorldVersion >= WorldSerializationVersion.Mod_111_GameVersion_109_106 )
            returnThis.DamageMultiplier = InputBuffer.ReadFloat();
        else
            returnThis.DamageMultiplier = 1f;


        // Each nested record begins with its type tag, which BulletAction.DeserializeFrom uses to
        // pick the subclass reader.
        int actionCount = InputBuffer.ReadInt32();
        for ( int i = 0; i < actionCount; i++ )
            returnThis.Actions.Add( BulletAction.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion ) );


        return returnThis;
    }

    /// <summary>
    /// Advances the script by one tick. Actions run from CurrentActionIndex onward and share
    /// EffectiveDeltaTime by reference, each consuming what it needs. Example with delta 0.5 and
    /// actions wait(0.2) then change(1.0): the wait uses 0.2 and returns true, and the index moves
    /// to the change. The change gets the remaining 0.3 in the same tick, uses all of it and
    /// returns false, which stops the loop.
    /// </summary>
    public void DoShotStep( Shot Shot, float EffectiveDeltaTime, out bool ShotShouldBeRemoved )
    {
        // Only logs; the step still runs on a non-mutable instance.
        if ( !IsMutable )
            ZenmevelDebugging.ZenmevelDebugLog( "Bullet.DoShotStep called with non-mutable Bullet object!", Verbosity.Displayed );
        ShotShouldBeRemoved = false;
        // Receives each action's own flag. ShotShouldBeRemoved only ever goes from false to true,
        // so a removal request from an earlier action in the tick is kept.
        bool shotShouldBeRemoved;

        for ( int i = this.CurrentActionIndex; i < Actions.Count; i++ )
        {

            bool continueExecutingThisTick = Actions[i].DoShotStep( Shot, ref EffectiveDeltaTime, out shotShouldBeRemoved );

            if ( shotShouldBeRemoved )
                ShotShouldBeRemoved = true;

            // A true return means the action is complete, so the saved index skips it on later
            // ticks. False means it still needs time, and nothing after it may run yet.
            if ( continueExecutingThisTick )
                CurrentActionIndex++;
            else
                break;
        }
    }
}














/// <summary>
/// Base for script steps. Subclasses supply the copy, reset, serialization body and per-tick step;
/// the base owns the type tag and mutable flag, which are written ahead of every subclass record.
/// </summary>
public abstract class BulletAction
{
    /// <summary>
    /// Fixed by each subclass constructor and written first by SerializeTo, so DeserializeFrom can
    /// choose the right subclass reader.
    /// </summary>
    public readonly BulletActionType Type;

    public bool IsMutable = false;

    public abstract BulletAction GetMutableCopy( float AngleToShotTarget );
    public abstract void SublclassSerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork );
    /// <summary>
    /// Contract shared by Bullet and BulletAction_Loop: consume part of EffectiveDeltaTime, return
    /// true when finished, and set ShotShouldBeRemoved when the shot should go.
    /// </summary>
    public abstract bool DoShotStep( Shot Shot, ref float EffectiveDeltaTime, out bool ShotShouldBeRemoved );
    /// <summary>
    /// Puts per-run state back to its starting values; called after copying and at the start of
    /// each new loop pass.
    /// </summary>
    public abstract void ResetForNewLoopIteration();

    protected BulletAction( BulletActionType Type )
    {
        this.Type = Type;
    }

    /// <summary>
    /// Dispatches on the element name; unknown names log and return null, and both Bullet and
    /// BulletAction_Loop skip a null result.
    /// </summary>
    public static BulletAction CreateFromXmlElement( XmlElement Element )
    {
        switch ( Element.Name )
        {
            case "wait":
                return BulletAction_Wait.SubclassCreateFromXmlElement( Element );
            case "die":
                return BulletAction_Die.SubclassCreateFromXmlElement( Element );
            case "change":
                return BulletAction_Change.SubclassCreateFromXmlElement( Element );
            case "spawn":
                return BulletAction_SpawnBulletPattern.SubclassCreateFromXmlElement( Element );
            case "loop":
                return BulletAction_Loop.SubclassCreateFromXmlElement( Element );

            default:
                ZenmevelDebugging.ZenmevelDebugLog( "BulletAction::CreateFromXmlElement called on element with Name " + Element.Name + ", expected one of the following:wait,die,change,spawn", Verbosity.Displayed );
                return null;
        }
    }

    /// <summary>
    /// A header of type tag then mutable flag, followed by the subclass body; DeserializeFrom reads
    /// the header before dispatching.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        Buffer.AddItem( (int)Type );
        Buffer.AddItem( IsMutable );

        this.SublclassSerializeTo( Buffer, IsForSendingOverNetwork );
    }
    public static BulletAction DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
    {
        BulletActionType type = (BulletActionType)InputBuffer.ReadInt32();
        // SerializeTo wrote this flag ahead of the subclass body, so reading it here keeps the
        // buffer aligned for the subclass reader.
        bool isMutable = InputBuffer.ReadBool();

        switch ( type )
        {
            case BulletActionType.Change:
                return BulletAction_Change.SubclassDeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion );
            case BulletActionType.Die:
                return BulletAction_Die.SubclassDeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion );
            case BulletActionType.Loop:
                return BulletAction_Loop.SubclassDeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion );
            case BulletActionType.Spawn:
                return BulletAction_SpawnBulletPattern.SubclassDeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion );
            case BulletActionType.Wait:
                return BulletAction_Wait.SubclassDeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion );

            default:
                // An unrecognised tag means the rest of the buffer cannot be interpreted, so this
                // throws instead of returning null.
                throw new System.Exception( "BulletAction::DeserializeFrom does not have case for BulletActionType." + type );
        }
    }
}








/// <summary>
/// Pauses the script for a fixed time; later actions are held back until its countdown reaches
/// zero.
/// </summary>
public class BulletAction_Wait : BulletAction
{
    public float InitialDuration = 0f;

    public float DurationRemaining;

    private BulletAction_Wait()
        : base( BulletActionType.Wait )
    {
    }

    public static BulletAction SubclassCreateFromXmlElement( XmlElement Element )
    {
        BulletAction_Wait returnThis = new BulletAction_Wait();

        // The "time" attribute, 0 when absent; a zero wait finishes on its first step without
        // consuming any time.
        returnThis.InitialDuration = ZenmevelXML.ZenmevelGetAttributeAsFloat( Element, "time", 0 );

        return returnThis;
    }

    public override BulletAction GetMutableCopy( float AngleToShotTarget )
    {
        BulletAction_Wait returnThis = new BulletAction_Wait();

        returnThis.IsMutable = true;
        returnThis.InitialDuration = InitialDuration;
        // Bullet.GetMutableCopy and BulletAction_Loop.GetMutableCopy also reset each copy, which
        // sets this same value again.
        returnThis.DurationRemaining = returnThis.InitialDuration;

        return returnThis;
    }

    public override void SublclassSerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        Buffer.AddItem( InitialDuration );
        Buffer.AddItem( DurationRemaining );
    }
    public static BulletAction_Wait SubclassDeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
    {
        BulletAction_Wait returnThis = new BulletAction_Wait();

        returnThis.InitialDuration = InputBuffer.ReadFloat();
        returnThis.DurationRemaining = InputBuffer.ReadFloat();

        return returnThis;
    }

    /// <summary>
    /// Consumes the smaller of the tick's time and the remaining duration. With DurationRemaining
    /// 0.3 and EffectiveDeltaTime 0.5, it uses 0.3, returns true and hands 0.2 back to the caller
    /// for the next action. With 1.0 remaining and delta 0.5, it leaves 0.5 remaining, sets delta
    /// to 0 and returns false.
    /// </summary>
    public override bool DoShotStep( Shot Shot, ref float EffectiveDeltaTime, out bool ShotShouldBeRemoved )
    {
        float timeUsed = EffectiveDeltaTime;
        if ( timeUsed > this.DurationRemaining )
            timeUsed = this.DurationRemaining;

        this.DurationRemaining -= timeUsed;
        EffectiveDeltaTime -= timeUsed;
        ShotShouldBeRemoved = false;
        return this.DurationRemaining <= 0;
    }

    public override void ResetForNewLoopIteration()
    {
        // Rearms the countdown so each loop pass waits the full time again.
        this.DurationRemaining = this.InitialDuration;
    }
}




/// <summary>
/// Moves the shot's speed, heading or both linearly over the action's duration, from their values
/// when the action began towards targets. Ranges read from XML are rolled into TotalDuration,
/// TargetSpeed and TargetAngle once per mutable copy.
/// </summary>
public class BulletAction_Change : BulletAction
{
    public float InitialDuration = 0f;
    /// <summary>
    /// Offsets from a two-number "time_rand" list; they are applied only when the minimum is less
    /// than the maximum, as with the speed and angle pairs below.
    /// </summary>
    public float DurationRandomOffsetMinimum = 0f;
    public float DurationRandomOffsetMaximum = 0f;

    public float InitialTargetSpeed = 0f;
    public float TargetSpeedRandomOffsetMinimum = 0f;
    public float TargetSpeedRandomOffsetMaximum = 0f;
    /// <summary>
    /// Set only when the element has a "speed" attribute; without it DoShotStep leaves the shot's
    /// speed alone, and HasAngleChange works the same way for heading.
    /// </summary>
    public bool HasSpeedChange = false;

    public float InitialTargetAngle = 0f;
    public float TargetAngleRandomOffsetMinimum = 0f;
    public float TargetAngleRandomOffsetMaximum = 0f;
    public bool HasAngleChange = false;


    /// <summary>
    /// Runtime fields, filled by GetMutableCopy, ResetForNewLoopIteration and DoShotStep. All of
    /// them are saved, so a restored shot continues mid-change.
    /// </summary>
    public float TotalDuration = 0f;
    public float ShotSpeedAtStartOfAction = 0f;
    public float ShotAngleAtStartOfAction = 0f;
    public float DurationRemaining;
    public float TargetSpeed;
    public float TargetAngle;

    private BulletAction_Change()
        : base( BulletActionType.Change )
    {
    }

    public static BulletAction SubclassCreateFromXmlElement( XmlElement Element )
    {
        BulletAction_Change returnThis = new BulletAction_Change();

        returnThis.InitialDuration = ZenmevelXML.ZenmevelGetAttributeAsFloat( Element, "time", 0 );
        // Keeps the base duration positive, since it becomes TotalDuration, which DoShotStep
        // divides by.
        if ( returnThis.InitialDuration <= 0.0f )
        {
            //if for whatever reason the duration is set to 0, just default it to basically no time passing at all
            returnThis.InitialDuration = 0.001f;
        }

        // Only the first two entries are read, so a "time_rand" list needs at least two numbers.
        float[] floats = ZenmevelXML.ZenmevelGetAttributeAsFloatList( Element, "time_rand" );
        if ( floats != null )
        {
            returnThis.DurationRandomOffsetMinimum = floats[0];
            returnThis.DurationRandomOffsetMaximum = floats[1];
        }

        if ( Element.HasAttribute( "speed" ) )
        {
            returnThis.HasSpeedChange = true;
            returnThis.InitialTargetSpeed = ZenmevelXML.ZenmevelGetAttributeAsFloat( Element, "speed", 0 );
            floats = ZenmevelXML.ZenmevelGetAttributeAsFloatList( Element, "speed_rand" );
            if ( floats != null )
            {
                returnThis.TargetSpeedRandomOffsetMinimum = floats[0];
                returnThis.TargetSpeedRandomOffsetMaximum = floats[1];
            }
        }

        if ( Element.HasAttribute( "angle" ) )
        {
            returnThis.HasAngleChange = true;
            // Stored in the same helper-processed degrees as Bullet.InitialAngle; the per-shot
            // target angle is added in GetMutableCopy.
            returnThis.InitialTargetAngle = (float)Mat.SafeAngleAddDegrees( 0, ZenmevelXML.ZenmevelGetAttributeAsFloat( Element, "angle", 0 ) );
            floats = ZenmevelXML.ZenmevelGetAttributeAsFloatList( Element, "angle_rand" );
            if ( floats != null )
            {
                returnThis.TargetAngleRandomOffsetMinimum = floats[0];
                returnThis.TargetAngleRandomOffsetMaximum = floats[1];
            }
        }

        return returnThis;
    }

    /// <summary>
    /// Copies the XML settings, then rolls this shot's values. With time 1 and time_rand
    /// "-0.5,0.5", TotalDuration is 1 plus what CombatRandom.NextFloat returns for that range.
    /// Speed 20 with no speed_rand gives TargetSpeed 20. TargetAngle is InitialTargetAngle plus
    /// AngleToShotTarget through the angle helper, plus any angle_rand roll.
    /// </summary>
    public override BulletAction GetMutableCopy( float AngleToShotTarget )
    {
        BulletAction_Change returnThis = new BulletAction_Change();

        returnThis.IsMutable = true;
        returnThis.InitialDuration = InitialDuration;
        returnThis.DurationRandomOffsetMinimum = DurationRandomOffsetMinimum;
        returnThis.DurationRandomOffsetMaximum = DurationRandomOffsetMaximum;

        returnThis.HasSpeedChange = HasSpeedChange;
        returnThis.InitialTargetSpeed = InitialTargetSpeed;
        returnThis.TargetSpeedRandomOffsetMinimum = TargetSpeedRandomOffsetMinimum;
        returnThis.TargetSpeedRandomOffsetMaximum = TargetSpeedRandomOffsetMaximum;

        returnThis.HasAngleChange = HasAngleChange;
        returnThis.InitialTargetAngle = InitialTargetAngle;
        returnThis.TargetAngleRandomOffsetMinimum = TargetAngleRandomOffsetMinimum;
        returnThis.TargetAngleRandomOffsetMaximum = TargetAngleRandomOffsetMaximum;

        returnThis.TotalDuration = returnThis.InitialDuration;
        // Rolls draw from the shared World.Instance.CombatRandom, so making copies advances that
        // generator. A pair that is equal or reversed makes no draw.
        if ( returnThis.DurationRandomOffsetMinimum < returnThis.DurationRandomOffsetMaximum )
            returnThis.TotalDuration += World.Instance.CombatRandom.NextFloat( returnThis.DurationRandomOffsetMinimum, returnThis.DurationRandomOffsetMaximum );

        // A negative random offset can push the total below zero; this floor keeps the divisor in
        // DoShotStep positive.
        if ( returnThis.TotalDuration < 0.001f )
            returnThis.TotalDuration = 0.001f;

        returnThis.TargetSpeed = returnThis.InitialTargetSpeed;
        if ( returnThis.TargetSpeedRandomOffsetMinimum < returnThis.TargetSpeedRandomOffsetMaximum )
            returnThis.TargetSpeed += World.Instance.CombatRandom.NextFloat( returnThis.TargetSpeedRandomOffsetMinimum, returnThis.TargetSpeedRandomOffsetMaximum );

        returnThis.TargetAngle = (float)Mat.SafeAngleAddDegrees( returnThis.InitialTargetAngle, AngleToShotTarget );
        if ( returnThis.TargetAngleRandomOffsetMinimum < returnThis.TargetAngleRandomOffsetMaximum )
            returnThis.TargetAngle = (float)Mat.SafeAngleAddDegrees( returnThis.TargetAngle, World.Instance.CombatRandom.NextFloat( returnThis.TargetAngleRandomOffsetMinimum, returnThis.TargetAngleRandomOffsetMaximum ) );
        return returnThis;
    }
    /// <summary>
    /// Rearms the countdown, so the next DoShotStep sees DurationRemaining equal to TotalDuration
    /// and captures the shot's current speed and angle again. The rolled targets and TotalDuration
    /// are kept, so each loop pass repeats the same change.
    /// </summary>
    public override void ResetForNewLoopIteration()
    {
        this.DurationRemaining = this.TotalDuration;
        this.ShotAngleAtStartOfAction = 0f;
        this.ShotSpeedAtStartOfAction = 0f;
    }

    /// <summary>
    /// Writes the settings first, then the runtime state; SubclassDeserializeFrom reads them back
    /// in exactly this order.
    /// </summary>
    public override void SublclassSerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        Buffer.AddItem( InitialDuration );
        Buffer.AddItem( DurationRandomOffsetMinimum );
        Buffer.AddItem( DurationRandomOffsetMaximum );

        Buffer.AddItem( HasSpeedChange );
        Buffer.AddItem( InitialTargetSpeed );
        Buffer.AddItem( TargetSpeedRandomOffsetMinimum );
        Buffer.AddItem( TargetSpeedRandomOffsetMaximum );

        Buffer.AddItem( HasAngleChange );
        Buffer.AddItem( InitialTargetAngle );
        Buffer.AddItem( TargetAngleRandomOffsetMinimum );
        Buffer.AddItem( TargetAngleRandomOffsetMaximum );

        Buffer.AddItem( TotalDuration );
        Buffer.AddItem( ShotSpeedAtStartOfAction );
        Buffer.AddItem( ShotAngleAtStartOfAction );
        Buffer.AddItem( DurationRemaining );
        Buffer.AddItem( TargetSpeed );
        Buffer.AddItem( TargetAngle );
    }
    public static BulletAction_Change SubclassDeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
    {
        BulletAction_Change returnThis = new BulletAction_Change();

        returnThis.InitialDuration = InputBuffer.ReadFloat();
        returnThis.DurationRandomOffsetMinimum = InputBuffer.ReadFloat();
        returnThis.DurationRandomOffsetMaximum = InputBuffer.ReadFloat();

        returnThis.HasSpeedChange = InputBuffer.ReadBool();
        returnThis.InitialTargetSpeed = InputBuffer.ReadFloat();
        returnThis.TargetSpeedRandomOffsetMinimum = InputBuffer.ReadFloat();
        returnThis.TargetSpeedRandomOffsetMaximum = InputBuffer.ReadFloat();

        returnThis.HasAngleChange = InputBuffer.ReadBool();
        returnThis.InitialTargetAngle = InputBuffer.ReadFloat();
        returnThis.TargetAngleRandomOffsetMinimum = InputBuffer.ReadFloat();
        returnThis.TargetAngleRandomOffsetMaximum = InputBuffer.ReadFloat();

        returnThis.TotalDuration = InputBuffer.ReadFloat();
        returnThis.ShotSpeedAtStartOfAction = InputBuffer.ReadFloat();
        returnThis.ShotAngleAtStartOfAction = InputBuffer.ReadFloat();
        returnThis.DurationRemaining = InputBuffer.ReadFloat();
        returnThis.TargetSpeed = InputBuffer.ReadFloat();
        returnThis.TargetAngle = InputBuffer.ReadFloat();

        return returnThis;
    }

    /// <summary>
    /// When DoShotStep is called, it will either return false, meaning "there is still more time to run down", or true, meaning "we have shifted everything to the next action, and/or the shot was removed"
    /// </summary>
    public override bool DoShotStep( Shot Shot, ref float EffectiveDeltaTime, out bool ShotShouldBeRemoved )
    {
        // DurationRemaining equals TotalDuration only before any time has been consumed, so this
        // detects the first step after a reset and records the starting speed and heading. A step
        // with zero delta leaves the two equal, so the capture simply repeats on the next step.
        if ( this.DurationRemaining >= this.TotalDuration )
        {
            //first time, set our original speed and angle
            this.ShotSpeedAtStartOfAction = Shot.SpecialBulletLogicSpeed;
            // The shot's heading is in radians; converting it allows comparison with TargetAngle,
            // which is in degrees.
            this.ShotAngleAtStartOfAction = Mat.RadiansToDegrees( (float)Shot.CurrentAngleRadians );
        }


        float timeUsed = EffectiveDeltaTime;
        if ( timeUsed > this.DurationRemaining )
            timeUsed = this.DurationRemaining;

        this.DurationRemaining -= timeUsed;
        EffectiveDeltaTime -= timeUsed;

        if ( this.TotalDuration > 0 )
        {
            // The fraction still to go runs from 1 at the start to 0 at the end, and speed is a
            // linear blend. With TotalDuration 2, start speed 10 and TargetSpeed 20, after 0.5 s
            // the remaining time is 1.5 and the proportion 0.75, so speed = 10×0.75 + 20×0.25 =
            // 12.5.
            float timeProportionDouble = this.DurationRemaining / this.TotalDuration;
            float reverseTimeProportionDouble = 1f - timeProportionDouble;
            if ( this.HasSpeedChange )
            {
                float newSpeed = ( this.ShotSpeedAtStartOfAction * ( timeProportionDouble ) ) + ( this.TargetSpeed * ( reverseTimeProportionDouble ) );
                Shot.SpecialBulletLogicSpeed = newSpeed;
            }

            if ( this.HasAngleChange )
            {
                float diffToTarget1 = 0;
                float diffToTarget2 = 0;
                // Works out turning distances both ways, treating both angles as degrees within
                // one 0–360 turn. diffToTarget1 turns upward (increasing, wrapping past 360) and
                // diffToTarget2 turns downward. Example: start 350, target 10 gives diffToTarget1
                // = 10 + 10 = 20 and diffToTarget2 = 340.
                if ( this.ShotAngleAtStartOfAction <= TargetAngle )
                {
                    diffToTarget1 = TargetAngle - this.ShotAngleAtStartOfAction;
                    diffToTarget2 = this.ShotAngleAtStartOfAction + ( 360 - TargetAngle );
                }
                else
                {
                    diffToTarget1 = TargetAngle + ( 360 - this.ShotAngleAtStartOfAction );
                    diffToTarget2 = this.ShotAngleAtStartOfAction - TargetAngle;
                }
                // Picks the shorter way and negates the downward one. Start 10, target 350 gives
                // 340 against 20, so the turn is -20; ties go upward.
                float angleToTurn = ( diffToTarget1 <= diffToTarget2 ? diffToTarget1 : -diffToTarget2 );

                // Scales the turn by the elapsed fraction: halfway through a 20-degree turn, the
                // offset from the start angle is 10.
                angleToTurn *= reverseTimeProportionDouble;

                //since our angle is an angle-to-some-target and not a float-we-should-add-to-our-current-angle, just set it equal to the starting angle plus the offset (basically the same thing)
                Shot.CurrentAngleRadians = Mat.DegreesToRadiansD( Mat.SafeAngleAddDegrees( this.ShotAngleAtStartOfAction, angleToTurn ) );
            }
        }

        ShotShouldBeRemoved = false;
        // Returns true once the countdown reaches zero. By then the full offset has been applied,
        // and any unused delta stays in EffectiveDeltaTime for the next action.
        return ( this.DurationRemaining <= 0 );
    }
}





/// <summary>
/// Runs its child actions in sequence for a set number of passes, keeping its own position so that
/// one pass can span many ticks.
/// </summary>
public class BulletAction_Loop : BulletAction
{
    /// <summary>
    /// From "iterations", 0 when absent. Both 0 and 1 give a single pass, because the count is
    /// decremented and checked only after a pass ends.
    /// </summary>
    public int InitialIterations = 0;

    /// <summary>
    /// CurrentActionIndex and IterationsRemaining are per-run state, set by
    /// ResetForNewLoopIteration and saved by SublclassSerializeTo.
    /// </summary>
    private int CurrentActionIndex = 0;
    private int IterationsRemaining = 0;

    public readonly List<BulletAction> Actions = new List<BulletAction>();

    private BulletAction_Loop()
        : base( BulletActionType.Loop )
    {
    }

    /// <summary>
    /// Child parsing matches Bullet.CreateFromXmlElement, so loops can nest and unknown children
    /// are dropped.
    /// </summary>
    public static BulletAction SubclassCreateFromXmlElement( XmlElement Element )
    {
        BulletAction_Loop returnThis = new BulletAction_Loop();

        returnThis.InitialIterations = ZenmevelXML.ZenmevelGetAttributeAsInt( Element, "iterations", 0 );

        List<XmlElement> children = ZenmevelXML.ZenmevelGetChildren( Element );

        for ( int i = 0; i < children.Count; i++ )
        {
            BulletAction action = BulletAction.CreateFromXmlElement( children[i] );
            if ( action == null )
                continue;
            returnThis.Actions.Add( action );
        }

        return returnThis;
    }

    /// <summary>
    /// Child copies get the same AngleToShotTarget and are reset at once. The loop's own
    /// IterationsRemaining stays 0 here until the owner calls ResetForNewLoopIteration, as
    /// Bullet.GetMutableCopy does.
    /// </summary>
    public override BulletAction GetMutableCopy( float AngleToShotTarget )
    {
        BulletAction_Loop returnThis = new BulletAction_Loop();

        returnThis.IsMutable = true;
        returnThis.InitialIterations = InitialIterations;

        for ( int i = 0; i < this.Actions.Count; i++ )
        {
            BulletAction action = this.Actions[i].GetMutableCopy( AngleToShotTarget );
            returnThis.Actions.Add( action );
            action.ResetForNewLoopIteration();
        }

        return returnThis;
    }

    public override void SublclassSerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        Buffer.AddItem( InitialIterations );
        Buffer.AddItem( CurrentActionIndex );
        Buffer.AddItem( IterationsRemaining );

        Buffer.AddItem( Actions.Count );
        for ( int i = 0; i < Actions.Count; i++ )
            Actions[i].SerializeTo( Buffer, IsForSendingOverNetwork );
    }
    public static BulletAction_Loop SubclassDeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
    {
        BulletAction_Loop returnThis = new BulletAction_Loop();

        returnThis.InitialIterations = InputBuffer.ReadInt32();
        returnThis.CurrentActionIndex = InputBuffer.ReadInt32();
        returnThis.IterationsRemaining = InputBuffer.ReadInt32();

        int actionCount = InputBuffer.ReadInt32();

        for ( int i = 0; i < actionCount; i++ )
            returnThis.Actions.Add( BulletAction.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion ) );

        return returnThis;
    }

    /// <summary>
    /// When DoShotStep is called, it will either return false, meaning "there is still more time to run down", or true, meaning "we have shifted everything to the next action, and/or the shot was removed"
    /// </summary>
    public override bool DoShotStep( Shot Shot, ref float EffectiveDeltaTime, out bool ShotShouldBeRemoved )
    {

        ShotShouldBeRemoved = false;

        // Steps children from CurrentActionIndex as Bullet.DoShotStep does, sharing the delta
        // time. Finishing the last child ends a pass: the count drops, and either the loop reports
        // done or every child is reset and stepping restarts at index 0 in the same tick with the
        // leftover time. Example, 2 iterations around wait(0.3) with delta 0.5: the wait ends with
        // 0.2 left, the count goes 2→1 and children reset; the wait then uses 0.2 of 0.3 and
        // returns false, so the loop returns false.
        for ( int i = CurrentActionIndex; i < Actions.Count; i++ )
        {
            BulletAction singleAction = Actions[ i ];

            bool shotShouldBeRemoved;

            bool continueExecutingThisTick = singleAction.DoShotStep( Shot, ref EffectiveDeltaTime, out shotShouldBeRemoved );

            if ( shotShouldBeRemoved )
                ShotShouldBeRemoved = true;

            if ( continueExecutingThisTick )
            {
                CurrentActionIndex++;
                if ( CurrentActionIndex >= Actions.Count )
                {
                    IterationsRemaining--;
                    if ( IterationsRemaining <= 0 )
                        return true; //all done, go on to the next bulletaction
                    else
                    {
                        //reset, and start again on the next, so that we keep the remaining time
                        CurrentActionIndex = 0;
                        // Set to -1 because the for statement's i++ runs before the next check,
                        // bringing i back to 0.
                        i = -1;
                        //also, fully reset all of the things that happened with various things so far
                        for ( int j = 0; j < Actions.Count; j++ )
                            Actions[j].ResetForNewLoopIteration();
                    }
                }
            }
            else
                break;
        }

        // Reached when a child still needs time; the loop keeps its index for the next tick.
        return false;
    }

    public override void ResetForNewLoopIteration()
    {
        this.CurrentActionIndex = 0;
        // Restores the full iteration count, so a loop nested in another loop runs all its passes
        // again on each outer pass.
        this.IterationsRemaining = InitialIterations;
        //also, fully reset all of the things that happened with various things so far
        for ( int j = 0; j < Actions.Count; j++ )
            Actions[j].ResetForNewLoopIteration();
    }
}







/// <summary>
/// Requests removal of the shot; it carries no data, so its serialized body is empty and reset does
/// nothing.
/// </summary>
public class BulletAction_Die : BulletAction
{
    private BulletAction_Die()
        : base( BulletActionType.Die )
    {
    }

    public static BulletAction SubclassCreateFromXmlElement( XmlElement Element )
    {
        BulletAction_Die returnThis = new BulletAction_Die();

        return returnThis;
    }

    public override BulletAction GetMutableCopy( float AngleToShotTarget )
    {
        BulletAction_Die returnThis = new BulletAction_Die();

        returnThis.IsMutable = true;

        return returnThis;
    }

    public override void SublclassSerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
    }
    public static BulletAction_Die SubclassDeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
    {
        BulletAction_Die returnThis = new BulletAction_Die();

        return returnThis;
    }

    /// <summary>
    /// When DoShotStep is called, it will either return false, meaning "there is still more time to run down", or true, meaning "we have shifted everything to the next action, and/or the shot was removed"
    /// </summary>
    public override bool DoShotStep( Shot Shot, ref float EffectiveDeltaTime, out bool ShotShouldBeRemoved )
    {
        // Takes no time and reports completion, so Bullet.DoShotStep goes on stepping any later
        // actions in the same tick with the removal flag already set.
        ShotShouldBeRemoved = true;
        return true;
    }

    public override void ResetForNewLoopIteration()
    {
    }
}




/// <summary>
/// Launches a bullet pattern from the shot's current position and heading, taking no time.
/// </summary>
public class BulletAction_SpawnBulletPattern : BulletAction
{
    public BulletPatternData PatternToSpawn = null;

    private BulletAction_SpawnBulletPattern()
        : base( BulletActionType.Spawn )
    {
    }

    public static BulletAction SubclassCreateFromXmlElement( XmlElement Element )
    {
        BulletAction_SpawnBulletPattern returnThis = new BulletAction_SpawnBulletPattern();


        List<XmlElement> children = ZenmevelXML.ZenmevelGetChildren( Element );

        // Only the first child element becomes the pattern; PatternToSpawn stays null when there
        // are no children.
        if ( children.Count > 0 )
            returnThis.PatternToSpawn = BulletPatternData.CreateFromXmlElement( children[0] );


        return returnThis;
    }

    public override BulletAction GetMutableCopy( float AngleToShotTarget )
    {
        BulletAction_SpawnBulletPattern returnThis = new BulletAction_SpawnBulletPattern();

        returnThis.IsMutable = true;
        returnThis.PatternToSpawn = this.PatternToSpawn;

        return returnThis;
    }

    public override void SublclassSerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        // The body is the pattern's own record, which SubclassDeserializeFrom reads back through
        // BulletPatternData.DeserializeFrom.
        PatternToSpawn.SerializeTo( Buffer, IsForSendingOverNetwork );
    }
    public static BulletAction_SpawnBulletPattern SubclassDeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
    {
        BulletAction_SpawnBulletPattern returnThis = new BulletAction_SpawnBulletPattern();

        returnThis.PatternToSpawn = BulletPatternData.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion );

        return returnThis;
    }

    /// <summary>
    /// When DoShotStep is called, it will either return false, meaning "there is still more time to run down", or true, meaning "we have shifted everything to the next action, and/or the shot was removed"
    /// </summary>
    public override bool DoShotStep( Shot Shot, ref float EffectiveDeltaTime, out bool ShotShouldBeRemoved )
    {
        //just spawn immediately
        PatternToSpawn.DoSpawn( Shot.Origin, Shot.WorldLocation, Mat.RadiansToDegrees( (float)Shot.CurrentAngleRadians ), false );
        // The DoSpawn call passes the shot's Origin, its WorldLocation and its heading converted
        // from radians to degrees. EffectiveDeltaTime is untouched, so all of the tick's time
        // passes on to the next action.
        ShotShouldBeRemoved = false;
        return true;
    }

    public override void ResetForNewLoopIteration()
    {
    }
}



/// <summary>
/// Holds a named XML fragment with [key] placeholders and fills them from the key=value parts of an
/// instance line.
/// </summary>
public class BulletTemplateVar
{
    public readonly string Name = "";
    public readonly string TemplateText = "";

    private BulletTemplateVar( XmlElement Element )
    {

        // The name comes from the "name" attribute, empty when absent; TemplateText is the
        // element's inner markup as a string.
        this.Name = ZenmevelXML.ZenmevelGetAttributeAsString( Element, "name", "" );
        TemplateText = Element.InnerXml;
    }

    public static BulletTemplateVar CreateFromXmlElement( XmlElement Element )
    {
        return new BulletTemplateVar( Element );
    }

    /// <summary>
    /// Skips index 0 of instanceLineParts; for every later part "key=value", it replaces each
    /// "[key]" in the text with value. Example: template speed=[speed] angle=[angle] with parts
    /// {"name", "speed=5", "angle"} gives speed=5 angle=, since a part without '=' replaces its
    /// placeholder with an empty string.
    /// </summary>
    public string GetTextForInstanceVar( string[] instanceLineParts )
    {
        string returnText = this.TemplateText;
        for ( int i = 1; i < instanceLineParts.Length; i++ )
        {
            string instancePart = instanceLineParts[i];
            string[] subParts = instancePart.Split( '=' );
            if ( subParts.Length == 0 )
                continue;

            string searchString = "[" + subParts[0] + "]";
            string replacementString = "";
            // For "a=b=c" only "b" is used; anything after a second '=' is dropped.
            if ( subParts.Length >= 2 )
                replacementString = subParts[1];

            // Replacements run in order on the accumulated text, so a value that contains a later
            // "[key]" gets replaced too; a key that does not appear in the template changes
            // nothing.
            returnText = returnText.Replace( searchString, replacementString );
        }

        return returnText;
    }
}
