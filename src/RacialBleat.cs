/*
 * Holds one news item written by an alien, with the in-game month it was made and a set of related
 * values that fill its text template. Create sets the type, node, author and month, and callers
 * fill any other Related fields afterwards. SerializeTo and DeserializeFrom write and read those
 * fields in one fixed order. GetUnwrappedText formats the template once and caches it, then wraps
 * it with the author name and date on every call. GetWrappedText, GetWrappedHeight and
 * GetUnwrappedWidthForTicker all build on it, and only the ticker width is cached.
 */
using System;

public class RacialBleat : IBleat {
    public BleatTypeData TypeData;
    public Alien Author;
    public float SolarMonth;
    public MetaMapNode RelatedNode;
    public RaceType RelatedRace;
    public TechType RelatedTechType;
    public NodeBuildingType RelatedBuildingType;
    public PlanetRawResourceType RelatedResourceType;
    public DiseaseType RelatedDiseaseType;
    public string RelatedShipName;
    public ShipType RelatedShipType;
    public RaceType RelatedShipRace;
    public string RelatedString;

    /// <summary>
    /// TypeData comes from BleatTypeData.Lookup, so BleatTypeData.Initialize must already have run
    /// or TypeData is null.
    /// </summary>
    private RacialBleat( BleatType Type ) { 
        TypeData = Type.GetData();
    }
    public static RacialBleat Create( BleatType Type, RaceType Race, MetaMapNode Node ) {
        RacialBleat Bleat = new RacialBleat( Type );
        Bleat.RelatedNode = Node;
        // The author is chosen by the world from race and node. The Race argument is not stored in
        // RelatedRace, so callers that need {RelatedRace} in the text set it themselves.
        Bleat.Author = World.Instance.GetBleaterFor( Race, Node );
        Bleat.SolarMonth = (float)World.Instance.SolarMonths;
        return Bleat;
    }
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork ) {
        // Field order here must match DeserializeFrom exactly. A null Author or RelatedNode is
        // written as the ID -1, and enums are written as their int values.
        Buffer.AddItem( (int)TypeData.Type )
            .AddItem( this.Author == null ? -1 : this.Author.PrimaryKeyID )
            .AddItem( this.SolarMonth )
            .AddItem( this.RelatedNode == null ? -1 : this.RelatedNode.PrimaryKeyID )
            .AddItem( (int)this.RelatedRace )
            .AddItem( (int)this.RelatedTechType )
            .AddItem( (int)this.RelatedBuildingType )
            .AddItem( (int)this.RelatedResourceType )
            .AddItem( (int)this.RelatedDiseaseType )
            .AddItem( this.RelatedShipName )
            .AddItem( (int)this.RelatedShipType )
            .AddItem( (int)this.RelatedShipRace )
            .AddItem( this.RelatedString );
    }
    public static RacialBleat DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion ) {
        // Reads in the same order SerializeTo writes. The type comes first because the constructor
        // needs it to fetch TypeData.
        BleatType Type = (BleatType)InputBuffer.ReadInt32();
        RacialBleat Bleat = new RacialBleat( Type );
        // IDs are looked up in the current world, including the -1 written for a missing author or
        // node.
        Bleat.Author = World.Instance.FindAlienByID( InputBuffer.ReadInt32() );
        Bleat.SolarMonth = InputBuffer.ReadFloat();
        Bleat.RelatedNode = World.Instance.FindMetaMapNodeByID( InputBuffer.ReadInt32() );
        Bleat.RelatedRace = (RaceType)InputBuffer.ReadInt32();
        Bleat.RelatedTechType = (TechType)InputBuffer.ReadInt32();
        Bleat.RelatedBuildingType = (NodeBuildingType)InputBuffer.ReadInt32();
        Bleat.RelatedResourceType = (PlanetRawResourceType)InputBuffer.ReadInt32();
        Bleat.RelatedDiseaseType = (DiseaseType)InputBuffer.ReadInt32();
        Bleat.RelatedShipName = InputBuffer.ReadString();
        Bleat.RelatedShipType = (ShipType)InputBuffer.ReadInt32();
        Bleat.RelatedShipRace = (RaceType)InputBuffer.ReadInt32();
        Bleat.RelatedString = InputBuffer.ReadString();
        return Bleat;
    }
    public GameImage GetIcon() {
        // Reads Author.Race with no null check, so it needs a bleat that has an author.
        return this.Author.Race.GetData().Icon;
    }
    private string savedUnwrappedTextInternal = null;
    public string GetUnwrappedText() {
        // Only the template body is cached. The race-specific template replaces the general one
        // when it is non-empty.
        if ( this.savedUnwrappedTextInternal == null ) {
            string TextTemplate = TypeData.GeneralTextTemplate;
            if ( this.Author != null && this.Author.Race != RaceType.None ) {
                string RaceText = TypeData.RaceSpecificTextTemplates[this.Author.Race];
                if ( RaceText != null && RaceText != "" )
                    TextTemplate = RaceText;
            }
            // Argument positions 0 to 8 match the numbers BleatTypeData assigns to each
            // placeholder. A template naming a higher number makes string.Format throw
            // FormatException.
            this.savedUnwrappedTextInternal = string.Format( TextTemplate,
                                            RelatedRace.GetData().Name, 
                                            RelatedBuildingType.GetData().Name, 
                                            RelatedNode == null ? "" : RelatedNode.IndividualName, 
                                            RelatedResourceType.GetData().Name, 
                                            RelatedShipType.GetData().Name, 
                                            RelatedShipName, 
                                            RelatedString,
                                            RelatedDiseaseType.GetData().Name,
                                            RelatedTechType.GetData().Name );
        }
        // Rebuilt from the cached body on every call, so the author colour, name and date text are
        // refreshed each time.
        this.workingUnwrappedText = string.Format( Language.Current.GetValue("Bleat"), this.Author.Race.GetData().ColorHex + this.Author.Name + "[#ffffff]", this.savedUnwrappedTextInternal, Configuration.GetStringForSolarMonths(this.SolarMonth, true) );
        return this.workingUnwrappedText;
    }
    public bool GetIsOutOfDate() {
        // Example: made at month 10 and now at 30.5, the gap of 20.5 exceeds 20 and the bleat is
        // out of date. At exactly 30 the gap is 20, and it is still current.
        if ( World.Instance.SolarMonths - SolarMonth > 20.0 )
            return true;
        return false;
    }

    private string workingUnwrappedText = null;
    private string workingWrappedText = null;
    public string GetWrappedText() {
        // Wraps a fresh copy of the unwrapped text in place, to width 740, on each call.
        this.workingWrappedText = GetUnwrappedText();
        ZenmevelGUIManager.Instance.MeasureAndWordWrapSpriteTextViaRenderer( ref this.workingWrappedText, BleatTypeData.BLEAT_FONT, BleatTypeData.BLEAT_FONT_SIZE, BleatTypeData.RACIAL_BLEAT_WRAPPED_WIDTH );
        return this.workingWrappedText;
    }
    private int savedWidthSoDoesNotJolt = -1;
    public int GetUnwrappedWidthForTicker() {
        // -1 marks the width as not yet measured. Once set, the width stays fixed even if later
        // text, such as the date, would measure differently. Example: text measuring 500 gives
        // 534.
        if ( this.savedWidthSoDoesNotJolt < 0 ) {
            string workingText = GetUnwrappedText();
            ZenmevelSize Size = ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer( workingText, BleatTypeData.BLEAT_FONT, BleatTypeData.BLEAT_FONT_SIZE );
            this.savedWidthSoDoesNotJolt = Size.Width + 34; //extra width to account for the surrounding image frames
        }
        return this.savedWidthSoDoesNotJolt;
    }
    private int workingHeight = -1;
    public int GetWrappedHeight() {
        // Measures the wrapped text anew on each call; workingHeight only keeps the last result.
        string workingText = GetWrappedText();
        ZenmevelSize Size = ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer( workingText, BleatTypeData.BLEAT_FONT, BleatTypeData.BLEAT_FONT_SIZE );
        this.workingHeight = Size.Height;
        return this.workingHeight;
    }
}
