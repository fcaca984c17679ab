/*
 * Builds one descriptor per ExplanationType by reading the enum name. A trailing "_Betrayal",
 * "_Invasion" or "_TechRace" segment sets the game mode, and the name without that segment, if it
 * parses, becomes the base type. Initialize fills the static Lookup array once, indexed by enum
 * value. When shown, a descriptor first hands off to the variant that matches the world's current
 * game mode. That variant records itself as explained, stamps the solar month, and may then show a
 * popup whose text keys are built from AssetLoadingType.
 */
using System;
using System.Linq;

/// <summary>
/// ExplanationTypeData describes each ExplanationType
/// </summary>
public class ExplanationTypeData
{
    public readonly ExplanationType Type;
    public readonly GameModeType ForGameMode = GameModeType.Standard;
    public readonly ExplanationType BaseTypeIgnoringGameMode;

    public readonly ExplanationType AssetLoadingType;

    #region Construction-type things
    public ExplanationTypeData( ExplanationType Type )
    {
        this.Type = Type;
        string EnumName = this.Type.ToString();
        // Only the last '_' segment is tested, so "Foo_Betrayal" splits to ["Foo","Betrayal"] and
        // gets Betrayal_EXP1, while a name with no suffix stays Standard.
        string[] split = EnumName.Split( '_' );
        ForGameMode = GameModeType.Standard;
        string gameModeAppendage = "";
        if ( split.Length > 0 )
        {
            if ( split[split.Length - 1] == "Betrayal" )
            {
                ForGameMode = GameModeType.Betrayal_EXP1;
                gameModeAppendage = "_Betrayal";
            }
            else if ( split[split.Length - 1] == "Invasion" )
            {
                ForGameMode = GameModeType.Invasion_EXP1;
                gameModeAppendage = "_Invasion";
            }
            else if ( split[split.Length - 1] == "TechRace" )
            {
                ForGameMode = GameModeType.TechRace_EXP2;
                gameModeAppendage = "_TechRace";
            }
        }

        BaseTypeIgnoringGameMode = this.Type;
        if ( gameModeAppendage.Length > 0 )
        {
            //then remove the game mode id that was on the end
            string candidateID = EnumName.Substring( 0, EnumName.Length - gameModeAppendage.Length );
            // The candidate drops the suffix, so "Foo_Invasion" becomes "Foo". If no such enum
            // member exists, Enum.Parse throws, and the empty catch leaves the base type equal to
            // the type itself.
            try
            {
                BaseTypeIgnoringGameMode = (ExplanationType)Enum.Parse( typeof( ExplanationType ), candidateID );
            }
            catch
            {
                //leave it as the same
            }
        }

        // None and Length are sentinels, so their AssetLoadingType is left at its default.
        bool shouldSetSource = true;
        switch ( this.Type )
        {
            case ExplanationType.None:
            case ExplanationType.Length:
                shouldSetSource = false;
                break;
        }

        if ( shouldSetSource )
        {
            AssetLoadingType = this.Type;
            // If the language has no header for the mode variant, every text key uses the base
            // type instead. A variant therefore only needs its own strings where they differ.
            if ( !Language.Current.Contains( "ExplanationHeader_" + this.Type ) )
                AssetLoadingType = BaseTypeIgnoringGameMode;
        }
    }


    /// <summary>
    /// The array is sized to Length, so each member below Length gets exactly one slot at its
    /// integer value.
    /// </summary>
    public static ExplanationTypeData[] Lookup = new ExplanationTypeData[(int)ExplanationType.Length]; //Has to be accessed this way to avoid early static constructor issues

    private static bool HasInitialized = false;
    /// <summary>
    /// Called from within the data loader and should not be called elsewhere
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        ExplanationType eType = ExplanationType.None;
        for ( eType = ExplanationType.None; eType < ExplanationType.Length; eType++ )
        {
            ExplanationTypeData element = new ExplanationTypeData( eType );

            //Populate the lookup structure for fast access
            Lookup[(int)eType] = element;
        }
    }
    #endregion

    #region Solar Lifecycle
    /// <summary>
    /// The variant for the current mode is the one marked in AlreadyExplained, so a base type and
    /// its variant never both pop up in one game.
    /// </summary>
    public void ShowIfNoHasAlreadyBeenShown()
    {
        ExplanationTypeData correctData = GetCorrectTypeDataForCurrentGameMode();
        if ( correctData != this )
        {
            correctData.ShowIfNoHasAlreadyBeenShown();
        }
        else
        {
            // This returns before anything is recorded, so a later call can still show the
            // explanation.
            if ( Popup.Instance.ShouldBeDrawnNextGUIFrame )
                return; //do not do this too close to startup
            if ( World.Instance.AlreadyExplained.Contains( Type ) )
                return;
            // The type is marked and the month stamped before the conduct check, so silent
            // conducts still log the explanation without a popup.
            World.Instance.AlreadyExplained.Add( Type );
            World.Instance.ExplanationTypes_SolarMonthExplained[(int)Type] = (float)World.Instance.SolarMonths;

                if ( World.Instance.EnabledConducts.Contains( ConductType.AllGameMechanicsOnFromStart ) ||
                     World.Instance.EnabledConducts.Contains( ConductType.ObserverMode ) )
                    return;

            Game.Instance.ShowPopup( GetHeaderText(), GetBodyText() );
        }
    }

    
    /// <summary>
    /// The "_SilentAlt" key is used only when it exists; otherwise the normal header is used even
    /// under those conducts.
    /// </summary>
    public string GetHeaderText()
    {
        string key = "ExplanationHeader_" + AssetLoadingType;
        if ( ( World.Instance.EnabledConducts.Contains( ConductType.ObserverMode ) || World.Instance.EnabledConducts.Contains( ConductType.AllGameMechanicsOnFromStart ) )
            && Language.Current.Contains( key + "_SilentAlt" ) )
            key = key + "_SilentAlt";
        return Language.Current.GetValue( key );
    }
    public string GetBodyText()
    {
        string key = "ExplanationBody_" + AssetLoadingType;
        if ( ( World.Instance.EnabledConducts.Contains( ConductType.ObserverMode ) || World.Instance.EnabledConducts.Contains( ConductType.AllGameMechanicsOnFromStart ) )
            && Language.Current.Contains( key + "_SilentAlt" ) )
            key = key + "_SilentAlt";

        return Language.Current.GetValue( key );
    }
    #endregion

    #region Conditions
    /// <summary>
    /// Resolution runs in this order: a matching mode returns this; a mode variant resolves through
    /// its base; a base scans for a variant whose base is itself and whose mode matches; otherwise
    /// it returns this. For example, base Foo in an Invasion game returns Foo_Invasion. The scan
    /// starts at FirstClearingANotificationSidebarNode, so variants before it are never found.
    /// </summary>
    private ExplanationTypeData GetCorrectTypeDataForCurrentGameMode()
    {
        if ( ForGameMode == World.Instance.GameMode )
            return this;
        if ( BaseTypeIgnoringGameMode != Type )
            return BaseTypeIgnoringGameMode.GetData().GetCorrectTypeDataForCurrentGameMode();

        for ( ExplanationType i = ExplanationType.FirstClearingANotificationSidebarNode; i < ExplanationType.Length; i++ )
        {
            ExplanationTypeData current = i.GetData();
            if ( i == Type )
                continue;
            if ( current.BaseTypeIgnoringGameMode != Type )
                continue;
            if ( current.ForGameMode != World.Instance.GameMode )
                continue;
            return current;
        }

        return this; //cant find one for this gamemode, just use ourselves
    }
    #endregion
}
