/*
 * Describes each GameMechanicType. The game mode comes from the enum name's suffix, while the base
 * type, prerequisites, unlock thresholds, music and background come from a per-family switch in
 * the constructor. Initialize builds Lookup and then expands each direct prerequisite list into
 * its full transitive set. After a successful contract, a first pass counts progress for the
 * current mode's mechanics and flags any that reach their thresholds. A second pass then writes
 * those flags into World.Mechanics_Enabled, so a mechanic unlocked this contract cannot satisfy
 * another's prerequisites in the same call. Unlocking queues narrative pages. Calls made on a
 * variant for another mode are redirected to the variant for the world's mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

/// <summary>
/// GameMechanicTypeData describes each GameMechanicType
/// </summary>
public class GameMechanicTypeData
{
    public readonly GameMechanicType Type;
    public readonly GameModeType ForGameMode = GameModeType.Standard;
    public readonly GameMechanicType BaseTypeIgnoringGameMode;

    /// <summary>
    /// These entries are mode-specific types such as TechnologyTree_Invasion. Each mode's chain is
    /// filled in by the constructor switch.
    /// </summary>
    public readonly List<GameMechanicType> DirectPrerequisites = new List<GameMechanicType>();
    /// <summary>
    /// This is the transitive closure of DirectPrerequisites, built by Initialize.
    /// GetAreAllPrerequisitesMet requires every entry to be enabled.
    /// </summary>
    public readonly List<GameMechanicType> AllPrerequisites = new List<GameMechanicType>();

    /// <summary>
    /// These are thresholds compared against World.Mechanics_CombatWins and
    /// Mechanics_ContractsDone. Those counters only advance once all prerequisites are enabled,
    /// which is why they count "after previous".
    /// </summary>
    public readonly int CombatWinsRequiredAfterPrevious = 0;
    public readonly int ContractsRequiredAfterPrevious = 0;

    /// <summary>
    /// MusicType.None and "" both mean no override. Otherwise QueueTextPagesForMechanic uses these
    /// instead of the docked node's music and portrait.
    /// </summary>
    public readonly MusicType SpecialMusic = MusicType.None;
    public readonly string SpecialBackground = "";

    /// <summary>
    /// Chooses the "City" or "Orbit" suffix of the planet portrait behind this mechanic's pages.
    /// </summary>
    public readonly bool ShowPlanetCity = true;

    /// <summary>
    /// GetIsEnabled reports true for this mechanic. On its first query it also marks it enabled and
    /// queues its pages.
    /// </summary>
    public readonly bool IsAlwaysConsideredUnlocked = false;

    /// <summary>
    /// GetIsEnabled returns false for this mechanic, and both the contract logic and ForceEnable
    /// skip it.
    /// </summary>
    public readonly bool IsNeverConsideredUnlocked = false;

    /// <summary>
    /// Makes QueueTextPagesForMechanic return at once, so the unlock shows no pages.
    /// </summary>
    public readonly bool LogNoMessagesWhenUnlocked = false;

    public readonly NarrativePageGroup NarrativePageGroup = NarrativePageGroup.None;

    /// <summary>
    /// Scratch flag for the two-pass unlock. The first pass sets it, and the second pass turns it
    /// into Mechanics_Enabled and resets it.
    /// </summary>
    private bool workingWillBeEnabled = false;

   #region Construction-type things
   public GameMechanicTypeData( GameMechanicType Type )
        {
            this.Type = Type;
        string EnumName = this.Type.ToString();
        // Suffix parsing works as in the explanation data; "BlackMarket_TechRace" gets
        // TechRace_EXP2.
        string[] split = EnumName.Split( '_' );
        ForGameMode = GameModeType.Standard;
        if ( split.Length > 0 )
        {
            if ( split[split.Length - 1] == "Betrayal" )
                ForGameMode = GameModeType.Betrayal_EXP1;
            else if ( split[split.Length - 1] == "Invasion" )
                ForGameMode = GameModeType.Invasion_EXP1;
            else if ( split[split.Length - 1] == "TechRace" )
                ForGameMode = GameModeType.TechRace_EXP2;
        }

        // Every other member must have a case below, or the default branch throws. Adding an enum
        // member therefore needs a case here.
        bool shouldSetSource = true;
        switch ( this.Type )
        {
            case GameMechanicType.None:
            case GameMechanicType.Length:
                shouldSetSource = false;
                break;


            #region TechnologyTree
            case GameMechanicType.TechnologyTree:
            case GameMechanicType.TechnologyTree_Invasion:
            case GameMechanicType.TechnologyTree_Betrayal:
            case GameMechanicType.TechnologyTree_TechRace:
                BaseTypeIgnoringGameMode = GameMechanicType.TechnologyTree;
                this.NarrativePageGroup = NarrativePageGroup.Mechanic_TechnologyTree;

                this.ContractsRequiredAfterPrevious = 3;
                // Betrayal and TechRace start with the tech tree always unlocked. Standard and
                // Invasion need 3 contracts with no prerequisite.
                switch ( ForGameMode )
                {
                    case GameModeType.Standard:
                        break;
                    case GameModeType.Betrayal_EXP1:
                        this.IsAlwaysConsideredUnlocked = true;
                        break;
                    case GameModeType.Invasion_EXP1:
                        break;
                    case GameModeType.TechRace_EXP2:
                        this.IsAlwaysConsideredUnlocked = true;
                        break;
                }
                break;

            #endregion
            #region CombatSpecialAbilitiesAndFlagshipCustomization

            case GameMechanicType.CombatSpecialAbilitiesAndFlagshipCustomization:
            case GameMechanicType.CombatSpecialAbilitiesAndFlagshipCustomization_Invasion:
            case GameMechanicType.CombatSpecialAbilitiesAndFlagshipCustomization_Betrayal:
            case GameMechanicType.CombatSpecialAbilitiesAndFlagshipCustomization_TechRace:
                BaseTypeIgnoringGameMode = GameMechanicType.CombatSpecialAbilitiesAndFlagshipCustomization;
                this.NarrativePageGroup = NarrativePageGroup.Mechanic_CombatSpecialAbilitiesAndFlagshipCustomization;

                this.CombatWinsRequiredAfterPrevious = 2;

                this.ShowPlanetCity = false;

                // Betrayal and TechRace need no prerequisite here, matching their always-unlocked
                // tech tree. Standard and Invasion wait for their own tech tree.
                switch ( ForGameMode )
                {
                    case GameModeType.Standard:
                        this.DirectPrerequisites.Add( GameMechanicType.TechnologyTree );
                        break;
                    case GameModeType.Betrayal_EXP1:
                    case GameModeType.TechRace_EXP2:
                        break;
                    case GameModeType.Invasion_EXP1:
                        this.DirectPrerequisites.Add( GameMechanicType.TechnologyTree_Invasion );
                        break;
                }
                break;

            #endregion
            #region FlagshipPowerManagement

            case GameMechanicType.FlagshipPowerManagement:
            case GameMechanicType.FlagshipPowerManagement_Invasion:
            case GameMechanicType.FlagshipPowerManagement_Betrayal:
            case GameMechanicType.FlagshipPowerManagement_TechRace:
                BaseTypeIgnoringGameMode = GameMechanicType.FlagshipPowerManagement;
                this.NarrativePageGroup = NarrativePageGroup.Mechanic_FlagshipPowerManagement;

                this.CombatWinsRequiredAfterPrevious = 2;

                this.ShowPlanetCity = false;

                switch ( ForGameMode )
                {
                    case GameModeType.Standard:
                        this.DirectPrerequisites.Add( GameMechanicType.CombatSpecialAbilitiesAndFlagshipCustomization );
                        break;
                    case GameModeType.Betrayal_EXP1:
                        this.DirectPrerequisites.Add( GameMechanicType.CombatSpecialAbilitiesAndFlagshipCustomization_Betrayal );
                        break;
                    case GameModeType.Invasion_EXP1:
                        this.DirectPrerequisites.Add( GameMechanicType.CombatSpecialAbilitiesAndFlagshipCustomization_Invasion );
                        break;
                    case GameModeType.TechRace_EXP2:
                        this.DirectPrerequisites.Add( GameMechanicType.CombatSpecialAbilitiesAndFlagshipCustomization_TechRace );
                        break;
                }
                break;

            #endregion
            #region BlackMarket

            case GameMechanicType.BlackMarket:
            case GameMechanicType.BlackMarket_Invasion:
            case GameMechanicType.BlackMarket_Betrayal:
            case GameMechanicType.BlackMarket_TechRace:
                BaseTypeIgnoringGameMode = GameMechanicType.BlackMarket;
                this.NarrativePageGroup = NarrativePageGroup.Mechanic_BlackMarket;

                this.ContractsRequiredAfterPrevious = 2;
                this.SpecialBackground = "OutpostPortraits/BlackMarketExterior";
                this.SpecialMusic = MusicType.BlackMarket;

                // Standard chain after the tech tree: BlackMarket, RCIData, NotificationsSidebar,
                // Graphs, AlliancesIncludingFederation, DetailedPlanetStats,
                // PlanetaryRawResources. Other modes reroute around the links that are always or
                // never unlocked there.
                switch ( ForGameMode )
                {
                    case GameModeType.Standard:
                        this.DirectPrerequisites.Add( GameMechanicType.TechnologyTree );
                        break;
                    case GameModeType.Betrayal_EXP1:
                        this.IsAlwaysConsideredUnlocked = true;
                        break;
                    case GameModeType.Invasion_EXP1:
                        this.DirectPrerequisites.Add( GameMechanicType.TechnologyTree_Invasion );
                        break;
                    case GameModeType.TechRace_EXP2:
                        // TechRace has no prerequisite for the black market, but it raises the
                        // contract count from 2 to 3.
                        this.ContractsRequiredAfterPrevious = 3;
                        break;
                }
                break;

            #endregion
            #region RCI

            case GameMechanicType.RCIData:
            case GameMechanicType.RCIData_Invasion:
            case GameMechanicType.RCIData_Betrayal:
            case GameMechanicType.RCIData_TechRace:
                BaseTypeIgnoringGameMode = GameMechanicType.RCIData;
                this.NarrativePageGroup = NarrativePageGroup.Mechanic_RCIData;

                this.ContractsRequiredAfterPrevious = 2;

                switch ( ForGameMode )
                {
                    case GameModeType.Standard:
                        this.DirectPrerequisites.Add( GameMechanicType.BlackMarket );
                        break;
                    case GameModeType.Betrayal_EXP1:
                        break;
                    case GameModeType.Invasion_EXP1:
                        this.DirectPrerequisites.Add( GameMechanicType.BlackMarket_Invasion );
                        break;
                    case GameModeType.TechRace_EXP2:
                        this.DirectPrerequisites.Add( GameMechanicType.BlackMarket_TechRace );
                        break;
                }
                break;

            #endregion
            #region NotificationsSidebar

            case GameMechanicType.NotificationsSidebar:
            case GameMechanicType.NotificationsSidebar_Invasion:
            case GameMechanicType.NotificationsSidebar_Betrayal:
            case GameMechanicType.NotificationsSidebar_TechRace:
                BaseTypeIgnoringGameMode = GameMechanicType.NotificationsSidebar;
                this.NarrativePageGroup = NarrativePageGroup.Mechanic_NotificationsSidebar;

                this.ContractsRequiredAfterPrevious = 3;

                switch ( ForGameMode )
                {
                    case GameModeType.Standard:
                        this.DirectPrerequisites.Add( GameMechanicType.RCIData );
                        break;
                    case GameModeType.Betrayal_EXP1:
                        this.IsAlwaysConsideredUnlocked = true;
                        break;
                    case GameModeType.Invasion_EXP1:
                        this.DirectPrerequisites.Add( GameMechanicType.RCIData_Invasion );
                        break;
                    case GameModeType.TechRace_EXP2:
                        this.DirectPrerequisites.Add( GameMechanicType.RCIData_TechRace );
                        break;
                }
                break;

            #endregion
            #region Graphs

            case GameMechanicType.Graphs:
            case GameMechanicType.Graphs_Invasion:
            case GameMechanicType.Graphs_Betrayal:
            case GameMechanicType.Graphs_TechRace:
                BaseTypeIgnoringGameMode = GameMechanicType.Graphs;
                this.NarrativePageGroup = NarrativePageGroup.Mechanic_Graphs;

                this.ContractsRequiredAfterPrevious = 2;

                switch ( ForGameMode )
                {
                    case GameModeType.Standard:
                        this.DirectPrerequisites.Add( GameMechanicType.NotificationsSidebar );
                        break;
                    case GameModeType.Betrayal_EXP1:
                        // Betrayal skips its always-unlocked sidebar and depends on
                        // RCIData_Betrayal directly.
                        this.DirectPrerequisites.Add( GameMechanicType.RCIData_Betrayal );
                        break;
                    case GameModeType.Invasion_EXP1:
                        this.DirectPrerequisites.Add( GameMechanicType.NotificationsSidebar_Invasion );
                        break;
                    case GameModeType.TechRace_EXP2:
                        this.DirectPrerequisites.Add( GameMechanicType.NotificationsSidebar_TechRace );
                        break;
                }
                break;

            #endregion
            #region AlliancesIncludingFederation

            case GameMechanicType.AlliancesIncludingFederation:
            case GameMechanicType.AlliancesIncludingFederation_Invasion:
            case GameMechanicType.AlliancesIncludingFederation_Betrayal:
            case GameMechanicType.AlliancesIncludingFederation_TechRace:
                BaseTypeIgnoringGameMode = GameMechanicType.AlliancesIncludingFederation;
                this.NarrativePageGroup = NarrativePageGroup.Mechanic_AlliancesIncludingFederation;

                this.ContractsRequiredAfterPrevious = 2;
                this.SpecialBackground = "Scenes/FederationHasFormed";
                this.SpecialMusic = MusicType.TitleTheme;

                switch ( ForGameMode )
                {
                    case GameModeType.Standard:
                        this.DirectPrerequisites.Add( GameMechanicType.Graphs );
                        break;
                    case GameModeType.Betrayal_EXP1:
                        // Alliances never unlock outside Standard. That is why Invasion and
                        // TechRace make DetailedPlanetStats depend on Graphs instead.
                        this.IsNeverConsideredUnlocked = true;
                        break;
                    case GameModeType.Invasion_EXP1:
                        this.IsNeverConsideredUnlocked = true;
                        break;
                    case GameModeType.TechRace_EXP2:
                        this.IsNeverConsideredUnlocked = true;
                        break;
                }
                break;

            #endregion
            #region DetailedPlanetStats

            case GameMechanicType.DetailedPlanetStats:
            case GameMechanicType.DetailedPlanetStats_Invasion:
            case GameMechanicType.DetailedPlanetStats_Betrayal:
            case GameMechanicType.DetailedPlanetStats_TechRace:
                BaseTypeIgnoringGameMode = GameMechanicType.DetailedPlanetStats;
                this.NarrativePageGroup = NarrativePageGroup.Mechanic_DetailedPlanetStats;

            this.ContractsRequiredAfterPrevious = 2;

            switch ( ForGameMode )
                {
                    case GameModeType.Standard:
                        this.DirectPrerequisites.Add( GameMechanicType.AlliancesIncludingFederation );
                        break;
                    case GameModeType.Betrayal_EXP1:
                        this.IsAlwaysConsideredUnlocked = true;
                        // In Betrayal the planet stats are on from the start and unlock without
                        // any pages.
                        this.LogNoMessagesWhenUnlocked = true;
                        break;
                    case GameModeType.Invasion_EXP1:
                        this.DirectPrerequisites.Add( GameMechanicType.Graphs_Invasion );
                        break;
                    case GameModeType.TechRace_EXP2:
                        this.DirectPrerequisites.Add( GameMechanicType.Graphs_TechRace );
                        break;
                }
                break;

            #endregion
            #region PlanetaryRawResources

            case GameMechanicType.PlanetaryRawResources:
            case GameMechanicType.PlanetaryRawResources_Invasion:
            case GameMechanicType.PlanetaryRawResources_Betrayal:
            case GameMechanicType.PlanetaryRawResources_TechRace:
                BaseTypeIgnoringGameMode = GameMechanicType.PlanetaryRawResources;
                this.NarrativePageGroup = NarrativePageGroup.Mechanic_PlanetaryRawResources;

                this.ContractsRequiredAfterPrevious = 4;

                switch ( ForGameMode )
                {
                    case GameModeType.Standard:
                        this.DirectPrerequisites.Add( GameMechanicType.DetailedPlanetStats );
                        break;
                    case GameModeType.Betrayal_EXP1:
                        this.IsAlwaysConsideredUnlocked = true;
                        break;
                    case GameModeType.Invasion_EXP1:
                        this.DirectPrerequisites.Add( GameMechanicType.DetailedPlanetStats_Invasion );
                        break;
                    case GameModeType.TechRace_EXP2:
                        this.DirectPrerequisites.Add( GameMechanicType.DetailedPlanetStats_TechRace );
                        break;
                }
                break;
                #endregion

            // Any member without a case above reaches this branch and aborts Initialize.
            default:
                throw new System.Exception( "GameMechanicTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!" );

        }

        if ( shouldSetSource )
        {
            // A missing page group is only logged; construction continues.
            if ( this.NarrativePageGroup == NarrativePageGroup.None )
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "NarrativePageGroup blank for " + Type, Verbosity.Displayed );
        }
    }


    public static GameMechanicTypeData[] Lookup = new GameMechanicTypeData[(int)GameMechanicType.Length]; //Has to be accessed this way to avoid early static constructor issues

    private static bool HasInitialized = false;
    /// <summary>
    /// Called from within the data loader and should not be called elsewhere
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;

        //First we go through every single game mechanic type and setup all our initial data about it
        GameMechanicType eType = GameMechanicType.None;
        GameMechanicTypeData element;
        // All data objects are built before any prerequisites are expanded, because the expansion
        // calls GetData on other types.
        for ( eType = GameMechanicType.None; eType < GameMechanicType.Length; eType++ )
        {
            element = new GameMechanicTypeData( eType );

            //Populate the lookup structure for fast access
            Lookup[(int)eType] = element;
        }

        //Next we go through all of these to find all the AllPrerequisites
        //AllPrerequisites = all of the things need for this mechanic, recursively
        for ( int i = 0; i < Lookup.Length; i++ )
        {
            // A null slot is skipped.
            GameMechanicTypeData data = Lookup[i];
            if ( data == null )
                continue;

            if ( data.DirectPrerequisites != null && data.DirectPrerequisites.Count > 0 )
                for ( int j = 0; j < data.DirectPrerequisites.Count; j++ )
                {
                    GameMechanicType prereq = data.DirectPrerequisites[j];
                    data.AllPrerequisites.Add( prereq );
                    {
                        //Next we find all the next levels of deps
                        int madeChange;
                        // This loop runs to a fixed point. Each scan appends any direct
                        // prerequisite of an entry that is not yet present, and it stops after a
                        // scan that adds nothing or after 100 scans. Count is re-read during the
                        // scan, so a chain resolves in one scan. For example,
                        // PlanetaryRawResources starts as [DetailedPlanetStats] and gains
                        // Alliances, Graphs, NotificationsSidebar, RCIData, BlackMarket and
                        // TechnologyTree. A second scan adds nothing, leaving 7 entries.
                        int safeLoopCounter = 100;
                        do
                        {
                            madeChange = 0;
                            for ( int k = 0; k < data.AllPrerequisites.Count; k++ )
                            {
                                GameMechanicType innerPrereq = data.AllPrerequisites[k];
                                // then the current one's direct deps
                                if ( innerPrereq.GetData().DirectPrerequisites != null )
                                {
                                    for ( int l = 0; l < innerPrereq.GetData().DirectPrerequisites.Count; l++ )
                                    {
                                        if ( !data.AllPrerequisites.Contains( innerPrereq.GetData().DirectPrerequisites[l] ) )
                                        {
                                            data.AllPrerequisites.Add( innerPrereq.GetData().DirectPrerequisites[l] );
                                            madeChange++;
                                        }
                                    }
                                }
                            }
                            safeLoopCounter--;
                        }
                        while ( madeChange > 0 && safeLoopCounter > 0 );
                    }
                }

        }
    }
    #endregion

    #region Solar Lifecycle
    /// <summary>
    /// The first pass only counts and flags, and the second pass enables. For example, if
    /// BlackMarket reaches 2 contracts, RCIData is not counted on that same contract, because
    /// GetAreAllPrerequisitesMet still sees BlackMarket as disabled.
    /// </summary>
    public static void DoAfterContractSucccessLogic( bool WasCombat, bool WasDispatch )
    {
        for ( int i = 0; i < Lookup.Length; i++ )
        {
            GameMechanicTypeData data = Lookup[i];
            if ( data == null )
                continue;
            if ( data.Type == GameMechanicType.None )
                continue;
            // Only the current mode's variants are processed, so each call to the inner method
            // resolves to the object itself.
            if ( data.ForGameMode != World.Instance.GameMode )
                continue;
            if ( data.IsNeverConsideredUnlocked )
                continue;

            data.workingWillBeEnabled = false;
            data.DoAfterContractSucccessLogic_Inner( WasCombat, WasDispatch, false );
        }

        for ( int i = 0; i < Lookup.Length; i++ )
        {
            GameMechanicTypeData data = Lookup[i];
            if ( data == null )
                continue;
            if ( data.Type == GameMechanicType.None )
                continue;
            if ( data.ForGameMode != World.Instance.GameMode )
                continue;
            if ( data.IsNeverConsideredUnlocked )
                continue;
            // Enabling happens here, after the first pass has finished for every mechanic.
            if ( data.workingWillBeEnabled )
                World.Instance.Mechanics_Enabled[(int)data.Type] = true;
            data.workingWillBeEnabled = false;
        }
    }
    /// <summary>
    /// Bypasses the counters but still respects IsNeverConsideredUnlocked and does nothing if the
    /// mechanic is already enabled.
    /// </summary>
    public void ForceEnableOfGameMechanicIfNotAlreadyEnabled()
    {
        GameMechanicTypeData correctData = GetCorrectTypeDataForCurrentGameMode();
        if ( correctData != this )
        {
            correctData.ForceEnableOfGameMechanicIfNotAlreadyEnabled();
        }
        else
        {
            if ( GetIsEnabled() )
                return;
            if ( IsNeverConsideredUnlocked )
                return;

            // The inner call must come before the flag is set. It returns early once GetIsEnabled
            // is true, so setting the flag first would skip the pages.
            DoAfterContractSucccessLogic_Inner( false, false, true );
            World.Instance.Mechanics_Enabled[(int)Type] = true;
        }
    }
    /// <summary>
    /// Advances this mechanic's counters and, once its thresholds are met, flags it and queues its
    /// pages. ForceOn skips all counting and checks.
    /// </summary>
    private void DoAfterContractSucccessLogic_Inner( bool WasCombat, bool WasDispatch, bool ForceOn )
    {
        GameMechanicTypeData correctData = GetCorrectTypeDataForCurrentGameMode();
        if ( correctData != this )
        {
            correctData.DoAfterContractSucccessLogic_Inner( WasCombat, WasDispatch, ForceOn );
        }
        else
        {
            if ( GetIsEnabled() )
                return;
            if ( this.Type.GetData().IsNeverConsideredUnlocked )
                return;
            if ( !ForceOn )
            {
                // Only combat or dispatch contracts count toward unlocking.
                if ( !WasCombat && !WasDispatch )
                    return; //only proceed if these flags are set
                // No progress is counted until every prerequisite is enabled.
                if ( !GetAreAllPrerequisitesMet() )
                    return; //only allow proceeding if the prereqs are all met

                // For example, CombatSpecialAbilitiesAndFlagshipCustomization in Standard needs 2
                // wins and 0 contracts. After the tech tree is on, the first combat win leaves 1 <
                // 2 and returns. The second reaches 2, so the mechanic is flagged.
                if ( WasCombat )
                    World.Instance.Mechanics_CombatWins[(int)Type]++;
                // Every counted contract adds here, whether or not it was combat.
                World.Instance.Mechanics_ContractsDone[(int)Type]++;

                if ( World.Instance.Mechanics_CombatWins[(int)Type] < CombatWinsRequiredAfterPrevious )
                    return; //only do this if we have met the requisite combat wins as well
                if ( World.Instance.Mechanics_ContractsDone[(int)Type] < ContractsRequiredAfterPrevious )
                    return; //only do this if we have met the requisite contracts
            }

            // The flag is picked up by the second pass in DoAfterContractSucccessLogic. Under
            // ForceOn the caller sets Mechanics_Enabled itself.
            this.workingWillBeEnabled = true;

            if ( World.Instance.GameMode == GameModeType.Betrayal_EXP1 &&
                 this.BaseTypeIgnoringGameMode == GameMechanicType.AlliancesIncludingFederation )
                return; //prevent a page showing up in betrayal

            QueueTextPagesForMechanic();
        }
    }

    /// <summary>
    /// Will place a bunch of narrative pages at the head of the queue
    /// </summary>
    public void QueueTextPagesForMechanic()
    {
        if ( LogNoMessagesWhenUnlocked )
            return;

        // The prefix is the variant's own type if it has a first page, and the base type
        // otherwise.
        GameMechanicType lookToUse = Type;
        if ( !Language.Current.Contains( "GameMechanicType_Page_" + lookToUse + "_1" ) )
            lookToUse = BaseTypeIgnoringGameMode;
        // A missing page is only logged; the loop below then queues nothing.
        if ( !Language.Current.Contains( "GameMechanicType_Page_" + lookToUse + "_1" ) )
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "No mechanic pages for " + lookToUse + "!", Verbosity.Displayed );

        MusicType musicType = MusicType.Outpost;
        string background = "OutpostPortraits/PirateBaseExterior";

        // Defaults are outpost music and a pirate-base portrait. A docked planet node switches to
        // the owner's music and that planet's portrait, and a manufacturing or science outpost
        // uses its own exterior.
        MetaMapNode addTo = World.Instance.GetHomeFleetDockedNode( false, false );
        if ( addTo != null )
        {
            if( addTo.PlanetTypeData != null && addTo.PlanetTypeData.Type != PlanetType.None )
            {
                if ( addTo.Owner.Type != RaceType.None )
                    musicType = addTo.Owner.MusicType;
                // With ShowPlanetCity false, this yields "PlanetPortraits/<planet type>Orbit".
                background = "PlanetPortraits/" + addTo.PlanetTypeData.Type + (ShowPlanetCity ? "City" : "Orbit");
            }
            else
            {
                switch ( addTo.TypeData.Type )
                {
                    case MetaMapNodeType.ManufacturingOutpost:
                        background = "OutpostPortraits/MilitaryOutpostExterior";
                        break;
                    case MetaMapNodeType.ScienceOutpost:
                        background = "OutpostPortraits/ScienceOutpostExterior";
                        break;
                }
            }
        }

        // These overrides win over anything taken from the docked node.
        if ( SpecialMusic != MusicType.None )
            musicType = SpecialMusic;
        if ( SpecialBackground != "" )
            background = SpecialBackground;

        // Always-unlocked mechanics count as silent, so they also use "_SilentAlt" text and
        // trigger the clearing step at the end.
        bool isObserverOrHardcoreMode = World.Instance.EnabledConducts.Contains( ConductType.ObserverMode ) ||
             World.Instance.EnabledConducts.Contains( ConductType.AllGameMechanicsOnFromStart ) ||
             this.IsAlwaysConsideredUnlocked;

        // Pages are numbered from 1 and read while either the variant or the base key exists. For
        // example, with _1 and _2 present, two pages are queued and the loop stops at 3; a gap in
        // the numbering ends it early.
        for ( int i = 1;
            Language.Current.Contains( "GameMechanicType_Page_" + this.Type + "_" + i ) ||
            Language.Current.Contains( "GameMechanicType_Page_" + lookToUse + "_" + i );
            i++ )
        {
            // each GameMechanicType page has its own image, falling back to the shared name, or none if neither exists
            string image = "Scenes/GameMechanicType/" + this.Type + "_" + i;
            // Images are looked up as .png files under the local application data Images folder.
            // The variant name is tried first, then the base name.
            if ( !File.Exists( Configuration.GetLocalApplicationDataFolder() + "Images/" + image + ".png" ) )
            {
                image = "Scenes/GameMechanicType/" + lookToUse + "_" + i;//try again with the shared name
                if ( !File.Exists( Configuration.GetLocalApplicationDataFolder() + "Images/" + image + ".png" ) )
                    image = "";
            }

            string newText;
            // The text key prefers the variant's page over the base's for each index.
            if ( Language.Current.Contains( "GameMechanicType_Page_" + this.Type + "_" + i ) )
                newText = "GameMechanicType_Page_" + this.Type + "_" + i;
            else
                newText = "GameMechanicType_Page_" + lookToUse + "_" + i;

            if ( isObserverOrHardcoreMode && Language.Current.Contains( newText + "_SilentAlt" ) )
                newText = newText + "_SilentAlt";

            World.Instance.QueueNarrativePage( NarrativePage.Create(
                                                    background,
                                                    Language.Current.GetValue( newText ),
                                                    NotificationTypeData.WIDE_RECT,
                                                    NarrativeBackgroundBoxStyle.Dark,
                                                    OptOutType.None,
                                                    NarrativeGUILayoutStyle.Center,
                                                    MusicTypeData.Lookup[(int)musicType],
                                                    "",
                this.NarrativePageGroup )
                    .SetTopCenterImageName( image ), true );
        }

        if ( isObserverOrHardcoreMode )
            World.Instance.QueuedNarrativePages.Clear(); //always toss all but the first message if we're just asking silently
    }

    #endregion

    #region Conditions
    /// <summary>
    /// This has side effects. For always-unlocked mechanics, or under the ObserverMode or
    /// AllGameMechanicsOnFromStart conducts, the first query marks the mechanic enabled and queues
    /// its pages. A check from GetAreAllPrerequisitesMet can therefore produce narrative pages.
    /// </summary>
    public bool GetIsEnabled()
    {
        GameMechanicTypeData correctData = GetCorrectTypeDataForCurrentGameMode();
        if ( correctData != this )
        {
            return correctData.GetIsEnabled();
        }
        else
        {
            // "Never" is checked before "always", so a never-unlocked mechanic stays off even
            // under the all-on conducts.
            if ( IsNeverConsideredUnlocked )
                return false;
            if ( this.IsAlwaysConsideredUnlocked )
            {
                if ( !World.Instance.Mechanics_Enabled[(int)Type] )
                {
                    World.Instance.Mechanics_Enabled[(int)Type] = true;
                    QueueTextPagesForMechanic();
                }
                return true;
            }

            if ( World.Instance.Mechanics_Enabled[(int)Type] )
                return true;
            if ( World.Instance.EnabledConducts.Contains( ConductType.AllGameMechanicsOnFromStart ) || World.Instance.EnabledConducts.Contains( ConductType.ObserverMode ) )
            {
                World.Instance.Mechanics_Enabled[(int)Type] = true;
                QueueTextPagesForMechanic();
                return true;
            }

            return false;
        }
    }
    /// <summary>
    /// An empty AllPrerequisites list returns true, so mechanics without prerequisites only wait on
    /// their counters.
    /// </summary>
    private bool GetAreAllPrerequisitesMet()
    {
        GameMechanicTypeData correctData = GetCorrectTypeDataForCurrentGameMode();
        if ( correctData != this )
            return correctData.GetAreAllPrerequisitesMet();

        for ( int i = 0; i < this.AllPrerequisites.Count; i++ )
        {
            if ( !this.AllPrerequisites[i].GetData().GetIsEnabled() )
                return false;
        }

        return true;
    }

    /// <summary>
    /// This follows the same resolution order as the explanation data, with the scan starting at
    /// TechnologyTree. For example, TechnologyTree queried in an Invasion game finds
    /// TechnologyTree_Invasion. BlackMarket_Betrayal queried in a Standard game resolves through
    /// its base BlackMarket, which matches Standard.
    /// </summary>
    private GameMechanicTypeData GetCorrectTypeDataForCurrentGameMode()
    {
        if ( ForGameMode == World.Instance.GameMode )
            return this;
        if ( BaseTypeIgnoringGameMode != Type )
            return BaseTypeIgnoringGameMode.GetData().GetCorrectTypeDataForCurrentGameMode();

        for ( GameMechanicType i = GameMechanicType.TechnologyTree; i < GameMechanicType.Length; i++ )
        {
            GameMechanicTypeData current = i.GetData();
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
