/*
 * Builds sidebar notification records for race actions and node events, and turns them into
 * display text and icons. Instances are created by the two factory methods. Each one fills
 * colour-tagged name and description text, the solar month, hue shift, icon name and related race,
 * and may play an interface sound as a side effect. SerializeTo and DeserializeFrom write and read
 * the persisted fields in one fixed order, with branches that skip fields stored by older world
 * versions. The icon image and the description preview are built lazily and cached on the
 * instance, and neither cache is saved.
 */
using System;
using UnityEngine;

public class Notification
{
    public string Name = "";
    public string Description = "";
    public float SolarMonth;
    /// <summary>
    /// Stays -1 unless a factory method or a current-version load sets it, so saves older than
    /// REMOVED_UNUSED_STUFF_FROM_CLASSES keep this default.
    /// </summary>
    public float HueShift = -1;
    /// <summary>
    /// Filled lazily by GetIcon and never serialized, so a loaded notification loads its image
    /// again on first use.
    /// </summary>
    public GameImage IconImage;
    public string IconImageName = "";
    public RaceType RelatedRace = RaceType.None;
    /// <summary>
    /// Length cap for GetDescriptionPreview: text of exactly this many characters is already cut
    /// and gets '...'.
    /// </summary>
    private const int PREVIEW_CHAR_LENGTH = 100;
    /// <summary>
    /// Among the factory methods only CreateForNodeEventStart sets this, so race-action
    /// notifications keep the empty string.
    /// </summary>
    public string RelatedNodeID = "";

    #region Static Creation Methods
    /// <summary>
    /// Private, so instances come only from the factory methods or DeserializeFrom.
    /// </summary>
    private Notification() { }
    public static Notification CreateForRaceAction( RaceAction Action, RaceType ActingRace, bool IsLoggingOnStart )
    {
        //different behavior for the start vs the end
        if ( !IsLoggingOnStart && !Action.DidComplete )
        {
            // When logging the end of an action that did not complete, these actions return null
            // and no sound plays: constructing actions, moon constructions, actions with a
            // completion AOE, ship-technology research and the two Evuck actions. Callers must
            // accept a null result.
            if ( Action.TypeData.ConstructsThisType != MetaMapNodeType.None )
                return null;

            if ( Action.TypeData.ConstructsOutOfMoon != MetaMapNodeType.None )
                return null;

            if ( Action.TypeData.DoesMetaMapAOEOnCompletion > 0 ) return null;
            switch ( Action.TypeData.Type )
            {
                case RaceActionType.ResearchNewShipTechnology: return null;
            }

            if ( Action.TypeData.Type == RaceActionType.EvuckInfectEnemyPlanet )
                return null;
            if ( Action.TypeData.Type == RaceActionType.EvuckTechnologySpyProbes )
                return null;
        }

        Notification toReturn = new Notification();
        // The colour tag depends on whether the action is minor. For example, a major action reads
        // '[#ffcd21]', then the action name, then ' - ', then the race's colour hex and plural
        // name.
        toReturn.Name = ( Action.TypeData.IsConsideredMinorAction ? "[#d2c59a]" : "[#ffcd21]" ) + Action.GetFormattedName()
            + " - " + ActingRace.GetData().ColorHex + ActingRace.GetData().NamePlural;
        if ( IsLoggingOnStart )
        {
            toReturn.Name = Language.Current.GetValue( "ActionStart" ) + toReturn.Name;
            toReturn.Description = Action.GetFormattedDescriptionOnStart();
        }
        else
        {
            toReturn.Name = Language.Current.GetValue( "ActionEnd" ) + toReturn.Name;
            toReturn.Description = Action.GetFormattedDescription();
        }

        switch ( Action.TypeData.Type )
        {
            // Researched-technology notifications append the technology's own description on a new
            // line after the action text.
            case RaceActionType.TechnologyHasBeenResearched:
                toReturn.Description = toReturn.Description + "\n"
                    + Action.RelatedTechType.GetData().Description;
                break;
        }
        // Stamped with the current world solar month, converted to float for storage.
        toReturn.SolarMonth = (float)World.Instance.SolarMonths;

        toReturn.HueShift = ActingRace.GetData().ShipHueShift;
        toReturn.IconImageName = Action.TypeData.NotificationIcon.TextureLookupName;
        toReturn.RelatedRace = ActingRace;

        // At most one sound plays. The race-lost-last-planet set plays when both tests here pass.
        // Otherwise the action's start sounds play, but only if the action is not a suppressed
        // minor one and the sidebar mechanic is enabled.
        if ( Action.TypeData.PlayAlternateSoundsIfNoMorePlanetsLeft
          && ActingRace.GetData().State.GetIsStillAlive( true )
            )
            Game.Instance.PlayRandomSound( SoundType.Interface, Configuration.ActionTypeSounds_RaceLostLastPlanet );
        else if ( !Action.TypeData.IsConsideredMinorAction || !Game.Instance.GameSettings.SuppressMinorNotificationsOnSidebar )
            if ( GameMechanicType.NotificationsSidebar.GetData().GetIsEnabled() )
                Game.Instance.PlayRandomSound( SoundType.Interface, Action.TypeData.SoundsOnStart );
        return toReturn;
    }




    public static Notification CreateForNodeEventStart( NodeEvent Event, MetaMapNode EventLocation )
    {
        Notification toReturn = new Notification();
        // The location label is the node's individual name when it has a planet type other than
        // None. Otherwise it is the node type's non-race-specific name, and PlanetTypeData is
        // checked for null first.
        toReturn.Name = Language.Current.GetValue( "EventStart" ) + "[#21ff7a]" + Event.GetFormattedName()
            + "  -  " + ( ( EventLocation.PlanetTypeData != null && EventLocation.PlanetTypeData.Type != PlanetType.None ) ? EventLocation.IndividualName : EventLocation.TypeData.NonRaceSpecificName );
        // The first description line names the owner through the EventLocationOwner format string,
        // with the owner's colour hex in front of its plural name.
        toReturn.Description = string.Format( Language.Current.GetValue( "EventLocationOwner" ), EventLocation.Owner.ColorHex + EventLocation.Owner.NamePlural ) + "\n";
        toReturn.Description += Event.GetFormattedDescription();
        toReturn.SolarMonth = (float)World.Instance.SolarMonths;

        toReturn.HueShift = EventLocation.Owner.ShipHueShift;
        toReturn.IconImageName = Event.Type.GetData().NotificationIcon.TextureLookupName;
        toReturn.RelatedRace = EventLocation.Owner.Type;
        toReturn.RelatedNodeID = EventLocation.NodeID;

        // Uses the same gating as race actions: the event's start sounds play unless the event is
        // minor while suppression is on, and only when the notifications sidebar is enabled.
        if ( !Event.Type.GetData().IsConsideredMinorEvent || !Game.Instance.GameSettings.SuppressMinorNotificationsOnSidebar )
            if ( GameMechanicType.NotificationsSidebar.GetData().GetIsEnabled() )
                Game.Instance.PlayRandomSound( SoundType.Interface, Event.Type.GetData().SoundsOnStart );
        return toReturn;
    }
    #endregion

    #region Save and Load
    /// <summary>
    /// Writes seven fields in a fixed order that DeserializeFrom reads back. Any change to this
    /// order or set of fields must be matched there.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        Buffer.AddItem( Name );
        Buffer.AddItem( Description );
        Buffer.AddItem( SolarMonth );
        Buffer.AddItem( HueShift );
        Buffer.AddItem( IconImageName );
        Buffer.AddItem( (int)RelatedRace );
        Buffer.AddItem( RelatedNodeID );
    }
    public static Notification DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion )
    {
        #region Upgrade from older versions
        // Saves older than REMOVED_UNUSED_STUFF_FROM_CLASSES begin with one extra Int32 that is
        // read and discarded.
        if ( DeserializingWorldVersion < WorldSerializationVersion.REMOVED_UNUSED_STUFF_FROM_CLASSES )
            InputBuffer.ReadInt32();
        #endregion

        Notification toReturn = new Notification();
        toReturn.Name = InputBuffer.ReadString();
        toReturn.Description = InputBuffer.ReadString();
        #region Upgrade from older versions
        // Older saves then hold seven Int32s, five strings and a counted list of narrative pages,
        // all read only to advance the buffer. Such notifications keep SolarMonth 0, HueShift -1
        // and no icon.
        if ( DeserializingWorldVersion < WorldSerializationVersion.REMOVED_UNUSED_STUFF_FROM_CLASSES )
        {
            InputBuffer.ReadInt32();
            InputBuffer.ReadInt32();
            InputBuffer.ReadInt32();
            InputBuffer.ReadInt32();
            InputBuffer.ReadInt32();
            InputBuffer.ReadInt32();
            InputBuffer.ReadInt32();
            InputBuffer.ReadString();
            InputBuffer.ReadString();
            InputBuffer.ReadString();
            InputBuffer.ReadString();
            InputBuffer.ReadString();
            for ( int i = InputBuffer.ReadInt32(); i > 0; i-- )
                NarrativePage.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion );
        }
        else
        {
            toReturn.SolarMonth = InputBuffer.ReadFloat();
            toReturn.HueShift = InputBuffer.ReadFloat();
            toReturn.IconImageName = InputBuffer.ReadString();
            // Saves between the two versions lack the race and node fields, so those keep
            // RaceType.None and the empty string.
            if ( !( DeserializingWorldVersion < WorldSerializationVersion.RACE_ACTION_NOTIFICATIONS_ARE_BETTER ) )
            {
                toReturn.RelatedRace = (RaceType)InputBuffer.ReadInt32();
                toReturn.RelatedNodeID = InputBuffer.ReadString();
            }
        }
        #endregion

        return toReturn;
    }
    #endregion

    #region Generic Helpers
    /// <summary>
    /// Returns null when there is no icon name. Otherwise it loads the 64-sized clamped image once
    /// and reuses IconImage on later calls.
    /// </summary>
    public GameImage GetIcon()
    {
        if ( IconImageName == "" )
            return null;

        if ( IconImage == null )
        {
            string prefix = "";

            IconImage = Game.Instance.LoadImage( prefix + IconImageName, 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp );
        }
        return IconImage;
    }


    public float GetHueShift()
    {
	    return HueShift;
    }

    private string _workingDescriptionPreview = "";

    /// <summary>
    /// Built once and cached, so it reflects Description as it was at the first call. Newlines
    /// become four spaces and carriage returns are dropped before the length test. For example, a
    /// 250-character description gives its first 100 characters plus '...', while a 99-character
    /// one is kept whole. Either way the grey tag is put in front, so an empty Description still
    /// caches as just the tag.
    /// </summary>
    public string GetDescriptionPreview()
    {
        if ( _workingDescriptionPreview != "" )
            return _workingDescriptionPreview;

        string BaseDesc = Description.Replace( "\n", "    " ).Replace( "\r", "" );
        if ( BaseDesc.Length < PREVIEW_CHAR_LENGTH )
            _workingDescriptionPreview = BaseDesc;
        else
            _workingDescriptionPreview = BaseDesc.Substring( 0, PREVIEW_CHAR_LENGTH ) + "...";
        _workingDescriptionPreview = "[#666666]" + _workingDescriptionPreview;
        return _workingDescriptionPreview;
    }
    #endregion
    public delegate void ProcessorDelegate( Notification Item );
}
