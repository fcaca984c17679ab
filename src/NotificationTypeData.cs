/*
 * Turns game events into what the player sees and hears: story pages, sidebar notifications and
 * voice lines. The game calls one static hook per event. Most hooks queue pages straight onto
 * World.Instance with QueueNarrativePage, each using the shared STANDARD_RECT layout and a track
 * from MusicTypeData.Lookup. The flagship-loss and game-won hooks instead build a list and return
 * it to the caller. The race-action hooks wrap a RaceAction in a Notification and queue it,
 * passing the action's minor flag along. Other hooks log actions through a race's
 * State.PassiveLogAction. Text keys, image paths and page groups are built by joining strings with
 * enum names, so renaming an enum member means renaming the matching language keys and asset paths
 * too.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

/// <summary>
/// Holds only static members, so every hook reads and writes the global World.Instance and
/// Game.Instance state instead of any state of its own. Several hooks clear
/// World.Instance.QueuedNarrativePages for certain conducts right after queueing. That clear must
/// stay after the queue calls, and it drops everything in the queue, not just the pages added here.
/// </summary>
public class NotificationTypeData
{
    /// <summary>
    /// Shared layout rectangle passed to every page created in this class. It is a mutable public
    /// static, so reassigning it changes the layout of every page created afterward.
    /// </summary>
    public static ZenmevelRectangle STANDARD_RECT = ZenmevelRectangle.Create( 40, 40, 500, 150 );
    /// <summary>
    /// Differs from STANDARD_RECT only in its third argument (700 instead of 500). No hook in this
    /// class passes it to a page.
    /// </summary>
    public static ZenmevelRectangle WIDE_RECT = ZenmevelRectangle.Create( 40, 40, 700, 150 );

    /// <summary>
    /// Queues the opening story pages for the current game mode, then advances the solar month
    /// counter slightly and applies the SkipIntroStory conduct. The Betrayal and Invasion branches
    /// name the race given as StartingRace, while the Standard and TechRace branches name
    /// World.Instance.PlayerRace.
    /// </summary>
    public static void Hook_GameStart( RaceType StartingRace )
    {
        // Both guards end the whole hook, for every game mode. The Standard and TechRace branches
        // read HomeFleet.Design.TypeData.Name, so a missing fleet or design would otherwise throw
        // there. An early return also skips the SolarMonths bump and the conduct check below.
        if ( World.Instance.HomeFleet == null )
        {
            ZenmevelDebugging.ZenmevelDebugLog( "No home fleet, somehow!", Verbosity.Displayed );
            return;
        }
        // A fleet with no design would make the later Design.TypeData read fail, so this case is
        // logged and the hook stops before any page is queued.
        if ( World.Instance.HomeFleet.Design == null )
        {
            ZenmevelDebugging.ZenmevelDebugLog( "No home fleet design, somehow!", Verbosity.Displayed );
            return;
        }

        // Only these four GameModeType values queue pages. Any other mode falls through with
        // nothing queued, but still gets the SolarMonths increment and the SkipIntroStory check
        // after the switch.
        switch ( World.Instance.GameMode )
        {
            case GameModeType.Standard:
                // The four lettered intro pages share the Hydral and scene backgrounds with the
                // TechRace branch. They differ only in the text keys used.
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Aliens/Backgrounds/Hydral", Language.Current.GetValue( "Story_Intro_A" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/PersonnelPodLands", Language.Current.GetValue( "Story_Intro_B" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/FederationHasFormed", Language.Current.GetValue( "Story_Intro_C" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "PlanetPortraits/IceDwarfCity", Language.Current.GetValue( "Story_Intro_D" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                // The localized template receives three positional arguments: {0} is the
                // solar-month string, {1} is the player race's plural name and {2} is the home
                // fleet design's name. A template that uses a higher index than {2} would make
                // string.Format throw.
                string text = string.Format( Language.Current.GetValue( "Story_Intro" ), Configuration.GetStringForSolarMonths( World.Instance.SolarMonths, false ), RaceTypeExtensionMethods.GetData( World.Instance.PlayerRace ).NamePlural, World.Instance.HomeFleet.Design.TypeData.Name );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/RaceBecomesSpacefaring", text, NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );

                // The background path and the text key are both built from the PlayerRace enum
                // name. For PlayerRace Peltian the page uses "Aliens/Backgrounds/Peltian" and the
                // key "Story_Intro_Peltian", so each race needs both an asset and a language
                // entry.
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Aliens/Backgrounds/" + World.Instance.PlayerRace, Language.Current.GetValue( "Story_Intro_" + World.Instance.PlayerRace ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                // Default background for when the home fleet is not docked at a node, or is docked
                // at a node with no planet type data.
                string bloop = "BattleBackgrounds/Light/Omega";
                MetaMapNode node = World.Instance.GetHomeFleetDockedNode( false, false );
                // Builds the portrait path from the planet type's enum name. A planet type named X
                // gives "PlanetPortraits/XOrbit", so every planet type that can host the home
                // fleet needs a matching Orbit image.
                if ( node != null && node.PlanetTypeData != null )
                    bloop = "PlanetPortraits/" + node.PlanetTypeData.Type.ToString() + "Orbit";
                World.Instance.QueueNarrativePage( NarrativePage.Create( bloop, Language.Current.GetValue( "Story_Intro3" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                break;
            // The Betrayal intro is a fixed run of six pages. Its fourth page formats
            // StartingRace's BaseNamePlural into the template's {0}, so the text names the chosen
            // starting race rather than the player race.
            case GameModeType.Betrayal_EXP1:
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Aliens/Backgrounds/Hydral", Language.Current.GetValue( "Story_BetrayalIntro_A" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/PlanetcrackerStrikes", Language.Current.GetValue( "Story_BetrayalIntro_B" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/BadAllianceHasFormed", Language.Current.GetValue( "Story_BetrayalIntro_C" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                // The argument comes from StartingRace, the hook parameter, not from
                // World.Instance.PlayerRace.
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/PersonnelPodLands", string.Format( Language.Current.GetValue( "Story_BetrayalIntro_4" ), RaceTypeExtensionMethods.GetData( StartingRace ).BaseNamePlural ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/BetrayalMode", Language.Current.GetValue( "Story_BetrayalIntro_D" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/BetrayalMode", Language.Current.GetValue( "Story_BetrayalIntro_E" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                break;
            // The Invasion intro has eight numbered pages. Pages 5, 7 and 8 each receive
            // StartingRace's BaseNamePlural as {0}.
            case GameModeType.Invasion_EXP1:
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Aliens/Backgrounds/Hydral", Language.Current.GetValue( "Story_InvasionIntro_1" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/BetrayalMode", Language.Current.GetValue( "Story_InvasionIntro_2" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/BetrayalMode", Language.Current.GetValue( "Story_InvasionIntro_3" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/BetrayalMode", Language.Current.GetValue( "Story_InvasionIntro_4" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/PersonnelPodLands", string.Format( Language.Current.GetValue( "Story_InvasionIntro_5" ), RaceTypeExtensionMethods.GetData( StartingRace ).BaseNamePlural ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/PersonnelPodLands", Language.Current.GetValue( "Story_InvasionIntro_6" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/RaceBecomesSpacefaring", string.Format( Language.Current.GetValue( "Story_InvasionIntro_7" ), RaceTypeExtensionMethods.GetData( StartingRace ).BaseNamePlural ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/RaceBecomesSpacefaring", string.Format( Language.Current.GetValue( "Story_InvasionIntro_8" ), RaceTypeExtensionMethods.GetData( StartingRace ).BaseNamePlural ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                break;
            // Follows the Standard sequence page for page: same images, same HomeFleet guard
            // requirements, same docked-node fallback. The text keys carry a TechRace suffix,
            // except Story_Intro_A, the race's own page and Story_Intro3, which are shared.
            case GameModeType.TechRace_EXP2:
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Aliens/Backgrounds/Hydral", Language.Current.GetValue( "Story_Intro_A" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/PersonnelPodLands", Language.Current.GetValue( "Story_Intro_B_TechRace" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/FederationHasFormed", Language.Current.GetValue( "Story_Intro_C_TechRace" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "PlanetPortraits/IceDwarfCity", Language.Current.GetValue( "Story_Intro_D_TechRace" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );

                // Takes the same three format arguments, in the same order, as the Standard
                // branch's Story_Intro template.
                string techText = string.Format( Language.Current.GetValue( "Story_Intro_TechRace" ), Configuration.GetStringForSolarMonths( World.Instance.SolarMonths, false ), RaceTypeExtensionMethods.GetData( World.Instance.PlayerRace ).NamePlural, World.Instance.HomeFleet.Design.TypeData.Name );
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/RaceBecomesSpacefaring", techText, NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );

                World.Instance.QueueNarrativePage( NarrativePage.Create( "Aliens/Backgrounds/" + World.Instance.PlayerRace, Language.Current.GetValue( "Story_Intro_" + World.Instance.PlayerRace ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                string bloop1 = "BattleBackgrounds/Light/Omega";
                // Repeats the Standard branch's docked-node lookup, so both modes choose their
                // closing background the same way.
                MetaMapNode nodeTech = World.Instance.GetHomeFleetDockedNode( false, false );
                if ( nodeTech != null && nodeTech.PlanetTypeData != null )
                    bloop1 = "PlanetPortraits/" + nodeTech.PlanetTypeData.Type.ToString() + "Orbit";
                World.Instance.QueueNarrativePage( NarrativePage.Create( bloop1, Language.Current.GetValue( "Story_Intro3" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.TitleTheme], "", NarrativePageGroup.IntroStory ), true );
                break;

        }
        // Runs for every mode after the intro text has been formatted. The month string shown in
        // the Standard and TechRace intro pages therefore reflects the value before this 0.01
        // increase.
        World.Instance.SolarMonths += 0.01f;

        // Clear empties the whole queue, so any page queued before this hook is dropped along with
        // the intro pages, not just the IntroStory group.
        if ( World.Instance.EnabledConducts.Contains( ConductType.SkipIntroStory ) )
            World.Instance.QueuedNarrativePages.Clear();
    }


    /// <summary>
    /// Builds the single flagship-destroyed page and returns it instead of queueing it, so the
    /// caller decides how to show it. The text varies with real seconds played: up to 600 s uses
    /// the under-10-minutes text, up to 3600 s the under-an-hour text, and 18000 s or more the
    /// over-5-hours text. Anything between 3600 and 18000 s uses the plain text; for example, 7200
    /// s gives "Story_LostFlagship".
    /// </summary>
    public static List<NarrativePage> Hook_GameLostViaFlagshipDeath()
    {
        string subtext = "";
        // The comparisons are inclusive. Exactly 600 s still counts as under ten minutes, and
        // exactly 3600 s as under an hour.
        if ( World.Instance.CampaignRealSecondsPlayed <= 600 )
            subtext = Language.Current.GetValue( "Story_LostFlagship_Under10Min" );
        else if ( World.Instance.CampaignRealSecondsPlayed <= 3600 ) //1 hour
            subtext = Language.Current.GetValue( "Story_LostFlagship_UnderAnHour" );
        else if ( World.Instance.CampaignRealSecondsPlayed >= 18000 ) //5 hours
            subtext = Language.Current.GetValue( "Story_LostFlagship_Over5Hours" );
        else
            subtext = Language.Current.GetValue( "Story_LostFlagship" );

        List<NarrativePage> toReturn = new List<NarrativePage>();
        toReturn.Add( NarrativePage.Create( "Scenes/FlagshipDestroyed", subtext, STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.DefeatEntireGame], "", NarrativePageGroup.GameOverLoss ) );
        return toReturn;
    }

    /// <summary>
    /// Each loss hook from here down queues one GameOverLoss page with the defeat music. Each then
    /// asks Game.Instance to play one of the same three loss voice tracks, so changing the loss
    /// voice set means editing every one of these hooks.
    /// </summary>
    public static void Hook_GameLostViaChosenRaceDestroyed_BetrayalMode()
    {
        World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/FederationHasFallen", Language.Current.GetValue( "LostViaChosenRaceDestroyed_BetrayalMode" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.DefeatEntireGame], "", NarrativePageGroup.GameOverLoss ), true );
        Game.Instance.PlayRandomVoiceTrack( true, true, "106there", "107 plan", "108whoa" ); //loss
    }

    /// <summary>
    /// RaceType names the race that took every planet. Its NamePlural fills {0} in the loss text.
    /// </summary>
    public static void Hook_GameLostViaOneRaceTookAllPlanets_TechRaceMode( RaceType RaceType )
    {
        World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/BadAllianceHasFormed", string.Format( Language.Current.GetValue( "Story_LostViaOneRaceTookAllPlanets" ), RaceTypeExtensionMethods.GetData( RaceType ).NamePlural ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.DefeatEntireGame], "", NarrativePageGroup.GameOverLoss ), true );
        Game.Instance.PlayRandomVoiceTrack( true, true, "106there", "107 plan", "108whoa" ); //loss
    }

    /// <summary>
    /// Like the hook above, except the race named in {0} is the one that won the tech race.
    /// </summary>
    public static void Hook_GameLostViaAnotherRaceWinningTechRace_TechRaceMode( RaceType RaceType )
    {
        World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/BadAllianceHasFormed", string.Format( Language.Current.GetValue( "Story_LostViaAnotherRaceWinningTechRace" ), RaceTypeExtensionMethods.GetData( RaceType ).NamePlural ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.DefeatEntireGame], "", NarrativePageGroup.GameOverLoss ), true );
        Game.Instance.PlayRandomVoiceTrack( true, true, "106there", "107 plan", "108whoa" ); //loss
    }

    /// <summary>
    /// The Invasion-mode loss uses the BetrayalMode scene image, the same one the Invasion intro
    /// uses.
    /// </summary>
    public static void Hook_GameLostViaObscuraTookAllPlanets_InvasionMode()
    {
        World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/BetrayalMode", Language.Current.GetValue( "Story_LostViaObscuraTookAllPlanets" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.DefeatEntireGame], "", NarrativePageGroup.GameOverLoss ), true );
        Game.Instance.PlayRandomVoiceTrack( true, true, "106there", "107 plan", "108whoa" ); //loss
    }

    public static void Hook_GameLostViaFederationFall()
    {
        World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/FederationHasFallen", Language.Current.GetValue( "Story_LostFederation" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.DefeatEntireGame], "", NarrativePageGroup.GameOverLoss ), true );
        Game.Instance.PlayRandomVoiceTrack( true, true, "106there", "107 plan", "108whoa" ); //loss
    }

    /// <summary>
    /// Together with the next hook, reuses the flagship-destroyed scene for a loss that is not
    /// about the flagship; only the text key differs.
    /// </summary>
    public static void Hook_GameLostViaAllRacesInNonFederationAlliances()
    {
        World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/FlagshipDestroyed", Language.Current.GetValue( "Story_LostViaAllRacesInNonFederationAlliances" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.DefeatEntireGame], "", NarrativePageGroup.GameOverLoss ), true );
        Game.Instance.PlayRandomVoiceTrack( true, true, "106there", "107 plan", "108whoa" ); //loss
    }

    public static void Hook_GameLostViaAllPlanetsHeldBySingleNonFederationRace()
    {
        World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/FlagshipDestroyed", Language.Current.GetValue( "Story_LostViaAllPlanetsHeldBySingleNonFederationRace" ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.DefeatEntireGame], "", NarrativePageGroup.GameOverLoss ), true );
        Game.Instance.PlayRandomVoiceTrack( true, true, "106there", "107 plan", "108whoa" ); //loss
    }

    /// <summary>
    /// Works in two passes. The first switch logs an alliance-specific action for every founding
    /// race. The second switch picks a voice line. An alliance type missing from the first switch,
    /// such as TheBetrayed, logs nothing but still reaches the voice switch.
    /// </summary>
    public static void Hook_BadAllianceFormed( AllianceType Alliance, params RaceType[] FoundingRaces )
    {
        switch ( Alliance )
        {
            case AllianceType.SolarAxisPact:
                // Each founder logs the same action type through its own race State, so a
                // three-race pact produces three log entries.
                for ( int i = 0; i < FoundingRaces.Length; i++ )
                    RaceTypeExtensionMethods.GetData( FoundingRaces[i] ).State.PassiveLogAction( RaceActionType.FormedSolarAxisPact );
                break;
            case AllianceType.FearEmpire:
                for ( int i = 0; i < FoundingRaces.Length; i++ )
                    RaceTypeExtensionMethods.GetData( FoundingRaces[i] ).State.PassiveLogAction( RaceActionType.FormedFearEmpire );
                break;
            case AllianceType.SmugglerEmpire:
                for ( int i = 0; i < FoundingRaces.Length; i++ )
                    RaceTypeExtensionMethods.GetData( FoundingRaces[i] ).State.PassiveLogAction( RaceActionType.DevolvedIntoSmugglerEmpire );
                break;
            case AllianceType.UnionOfIndependentStates:
                string racesTogether = RaceTypeExtensionMethods.GetData( FoundingRaces[0] ).Name;
                if ( FoundingRaces.Length > 2 )
                    racesTogether += ", " + RaceTypeExtensionMethods.GetData( FoundingRaces[1] ).Name;
                string endRace = RaceTypeExtensionMethods.GetData( FoundingRaces[FoundingRaces.Length - 1] ).Name;

                for ( int i = 0; i < FoundingRaces.Length; i++ )
                    RaceTypeExtensionMethods.GetData( FoundingRaces[i] ).State.PassiveLogAction( RaceActionType.FormedUnionOfIndependentStates );

                break;
            case AllianceType.ThoraxianProtectorate:
                string endString = "";
                for ( int i = 0; i < FoundingRaces.Length; i++ )
                {
                    if ( endString.Length > 0 )
                        endString += ", ";
                    endString += RaceTypeExtensionMethods.GetData( FoundingRaces[i] ).Name;
                }
                for ( int i = 0; i < FoundingRaces.Length; i++ )
                    RaceTypeExtensionMethods.GetData( FoundingRaces[i] ).State.PassiveLogAction( RaceActionType.FormedThoraxianProtectorate );

                break;
            case AllianceType.TrifectaOfSuperiority:
                for ( int i = 0; i < FoundingRaces.Length; i++ )
                    RaceTypeExtensionMethods.GetData( FoundingRaces[i] ).State.PassiveLogAction( RaceActionType.FormedTrifectaOfSuperiority );

                break;
            case AllianceType.SocietyOfGentlepersons:
                for ( int i = 0; i < FoundingRaces.Length; i++ )
                    RaceTypeExtensionMethods.GetData( FoundingRaces[i] ).State.PassiveLogAction( RaceActionType.FormedSocietyOfGentlepersons );

                break;
            case AllianceType.PerfectUtopia:
                for ( int i = 0; i < FoundingRaces.Length; i++ )
                    RaceTypeExtensionMethods.GetData( FoundingRaces[i] ).State.PassiveLogAction( RaceActionType.FormedPerfectUtopia );

                break;
            case AllianceType.Technocracy:
                for ( int i = 0; i < FoundingRaces.Length; i++ )
                    RaceTypeExtensionMethods.GetData( FoundingRaces[i] ).State.PassiveLogAction( RaceActionType.FormedTechnocracy );

                break;
        }

        // Independent of the switch above. TheBetrayed always gets its fixed line, and every other
        // alliance type picks one of four tracks at random.
        switch ( Alliance )
        {
            case AllianceType.TheBetrayed:
                Game.Instance.PlayVoiceTrack( false, false, "042hey" );
                break;
            default:
                Game.Instance.PlayRandomVoiceTrack( false, false, "039good", "040alliance", "041looks", "042hey" );
                break;
        }
    }

    /// <summary>
    /// Builds the RaceAction object directly, rather than logging by type, so the attacked node can
    /// be attached before PassiveLogAction records it.
    /// </summary>
    public static void Hook_RaceAttackedPlayerNode( RaceType ActingRace, MetaMapNode TargetNode )
    {
        RaceAction action = RaceAction.Create( RaceTypeExtensionMethods.GetData( ActingRace ).State, RaceActionType.AttackedPlayerNode );
        action.TargetNode = TargetNode;
        RaceTypeExtensionMethods.GetData( ActingRace ).State.PassiveLogAction( action );
    }

    /// <summary>
    /// Attacks between non-player races are recorded only when the player has enabled the
    /// ShowAlertsOfNPCsAttackingEachOther setting. With it off, no action is logged at all, not
    /// merely hidden.
    /// </summary>
    public static void Hook_RaceAttackedNonPlayerNode( RaceType ActingRace, MetaMapNode TargetNode )
    {
        if ( !Game.Instance.GameSettings.ShowAlertsOfNPCsAttackingEachOther )
            return;

        RaceAction action = RaceAction.Create( RaceTypeExtensionMethods.GetData( ActingRace ).State, RaceActionType.AttackedNonPlayerNode );
        action.TargetNode = TargetNode;
        // Reads TargetNode.Owner.Type, so both the node and its owner must be non-null when this
        // hook runs with the setting on.
        action.RelatedRaceType = TargetNode.Owner.Type;
        RaceTypeExtensionMethods.GetData( ActingRace ).State.PassiveLogAction( action );
    }


    /// <summary>
    /// A race that reaches spaceflight with outside help logs nothing here. Only the on-its-own
    /// case creates an action.
    /// </summary>
    public static void Hook_RaceBecomesSpacefaring( RaceType Race, bool DidItOnTheirOwn )
    {
        if ( DidItOnTheirOwn )
            RaceTypeExtensionMethods.GetData( Race ).State.PassiveLogAction( RaceActionType.RaceBecomesSpacefaringOnOwn );
    }

    /// <summary>
    /// Each known disease logs its own caught-disease or caught-virus action for the afflicted race
    /// and plays a matching voice line. An unlisted disease only plays the fallback line and writes
    /// a debug message. It logs no action, so a new DiseaseType needs its own case to show up in
    /// the race's log.
    /// </summary>
    public static void Hook_DiseaseStarts( RaceType AfflictedRace, DiseaseType Disease, MetaMapNode AfflictedPlanet )
    {
        switch ( Disease )
        {
            case DiseaseType.MaggotPox:
                RaceTypeExtensionMethods.GetData( AfflictedRace ).State.PassiveLogAction( RaceActionType.CaughtDisease_MaggotPox );
                Game.Instance.PlayVoiceTrack( false, false, "045maggot" );
                break;
            case DiseaseType.Teethworms:
                RaceTypeExtensionMethods.GetData( AfflictedRace ).State.PassiveLogAction( RaceActionType.CaughtDisease_Teethworms );
                Game.Instance.PlayVoiceTrack( false, false, "046teethworms" );
                break;
            case DiseaseType.BlackBubbles:
                RaceTypeExtensionMethods.GetData( AfflictedRace ).State.PassiveLogAction( RaceActionType.CaughtDisease_BlackBubbles );
                Game.Instance.PlayVoiceTrack( false, false, "047bubbles" );
                break;
            case DiseaseType.Redrash:
                RaceTypeExtensionMethods.GetData( AfflictedRace ).State.PassiveLogAction( RaceActionType.CaughtDisease_Redrash );
                Game.Instance.PlayVoiceTrack( false, false, "048redrash" );
                break;
            case DiseaseType.PlumpingTubers:
                RaceTypeExtensionMethods.GetData( AfflictedRace ).State.PassiveLogAction( RaceActionType.CaughtDisease_PlumpingTubers );
                // PlumpingTubers shares its voice track with the default branch.
                Game.Instance.PlayVoiceTrack( false, false, "044great" );
                break;
            case DiseaseType.i42:
                RaceTypeExtensionMethods.GetData( AfflictedRace ).State.PassiveLogAction( RaceActionType.CaughtVirus_i42 );
                Game.Instance.PlayVoiceTrack( false, false, "049somebody" );
                break;
            case DiseaseType.LxA:
                RaceTypeExtensionMethods.GetData( AfflictedRace ).State.PassiveLogAction( RaceActionType.CaughtVirus_LxA );
                Game.Instance.PlayVoiceTrack( false, false, "050virus" );
                break;
            case DiseaseType.Adai4870:
                RaceTypeExtensionMethods.GetData( AfflictedRace ).State.PassiveLogAction( RaceActionType.CaughtVirus_Adai4870 );
                Game.Instance.PlayVoiceTrack( false, false, "051wrong" );
                break;
            case DiseaseType.TheFuzz:
                RaceTypeExtensionMethods.GetData( AfflictedRace ).State.PassiveLogAction( RaceActionType.CaughtDisease_TheFuzz );
                Game.Instance.PlayVoiceTrack( false, false, "052yes" );
                break;
            default:
                Game.Instance.PlayVoiceTrack( false, false, "044great" );
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "No notification for disease " + Disease, Verbosity.Displayed );
                break;
        }
    }

    /// <summary>
    /// Throttles war notices per aggressor race using the wall clock (DateTime.Now), not game time.
    /// A call within 15 minutes of the stored time returns without touching the stamp. For example,
    /// a call 10 minutes after the stamp is ignored, and one 16 minutes after replaces the stamp
    /// with the current time. The defender and target planet are not read.
    /// </summary>
    public static void Hook_DeclarationOfWar( RaceType AggressorRace, RaceType DefenderRace, MetaMapNode InitialTargetPlanet )
    {
        if ( RaceTypeExtensionMethods.GetData( AggressorRace ).State.TimeOfLastWarNotification > DateTime.Now.AddMinutes( -15 ) )
            return;

        RaceTypeExtensionMethods.GetData( AggressorRace ).State.TimeOfLastWarNotification = DateTime.Now;
    }

    public static void Hook_WarEnded( RaceType AggressorRace, RaceType DefenderRace )
    {
    }

    /// <summary>
    /// IsFormation picks between the two log entries. Founding races log FormedFederation, and
    /// later members log JoinedFederation.
    /// </summary>
    public static void Hook_RaceJoinsFederation( RaceType NewMemberRace, bool IsFormation )
    {
        RaceTypeExtensionMethods.GetData( NewMemberRace ).State.PassiveLogAction( IsFormation ? RaceActionType.FormedFederation : RaceActionType.JoinedFederation );
    }

    public static void Hook_FederationFormed( List<RaceState> FoundingRaces )
    {

    }

    /// <summary>
    /// Queues a race's one-time introduction page for the politics screen, then clears the queue
    /// under the observer or all-mechanics conducts. Races controlled in Betrayal mode or invaded
    /// in Invasion mode return before anything is queued.
    /// </summary>
    public static void Hook_FirstTimePoliticsScreenForRace( RaceType Race )
    {
        if ( RaceTypeExtensionMethods.GetData( Race ).State.IsBetrayalControlledRace || RaceTypeExtensionMethods.GetData(Race).State.IsObscuraInvadedRace) //do not show this for the Obscura rebels being controlled by the Hydral or the Union to not mess up the story
            return;

        // The key gains the mode name outside Standard mode. Peltian gives
        // "Story_Politics_Peltian" in Standard and "Story_Politics_Peltian_Betrayal_EXP1" in
        // Betrayal mode, so every race/mode pair needs its own language entry.
        string key = "Story_Politics_" + Race;
        if ( World.Instance.GameMode != GameModeType.Standard )
            key += "_" + World.Instance.GameMode;

        // The page group is found by name with a case-insensitive Enum.Parse on "Politics_" plus
        // the race name. A race with no matching NarrativePageGroup member makes Enum.Parse throw
        // an ArgumentException. Music comes from the race's own MusicType rather than the title
        // theme.
        World.Instance.QueueNarrativePage( NarrativePage.Create( "Aliens/Backgrounds/" + Race, Language.Current.GetValue( key ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)RaceTypeExtensionMethods.GetData( Race ).MusicType], "", (NarrativePageGroup)Enum.Parse( typeof( NarrativePageGroup ), "Politics_" + Race, true ) ), true );

        // Clears after queueing, so these two conducts drop the politics page just added together
        // with anything already waiting.
        if ( World.Instance.EnabledConducts.Contains( ConductType.ObserverMode ) || World.Instance.EnabledConducts.Contains( ConductType.AllGameMechanicsOnFromStart ) )
            World.Instance.QueuedNarrativePages.Clear();
    }

    /// <summary>
    /// Only the four listed divisions, and only with a non-null docked node, queue pages. The image
    /// and music depend on who owns the node. The text comes from every consecutively numbered key
    /// under a prefix chosen by division and game mode. The conduct clear at the end runs for every
    /// division, including those that queued nothing.
    /// </summary>
    public static void Hook_FirstTimeContractsScreen( MetaMapNode DockedNode, ContractDivision Division )
    {
        switch ( Division )
        {
            case ContractDivision.AssistLocals:
            case ContractDivision.HinderLocals:
            case ContractDivision.AssistLocals_HydralOwned_Betrayal:
            case ContractDivision.HinderLocals_ObscuraOwned_Invasion:
                if ( DockedNode != null )
                {
                    MusicType music = MusicType.Outpost;
                    string image = "OutpostPortraits/PirateBaseExterior";
                    // RaceType.None marks an unowned node, which keeps outpost music and an
                    // outpost image. When both flags are set, the Betrayal check runs last, so the
                    // Hydral image wins.
                    if ( DockedNode.Owner.Type != RaceType.None )
                    {
                        // An owned node replaces the outpost defaults with the owner's music and
                        // race portrait. The two flag checks below can then override only the
                        // image, never the music.
                        music = DockedNode.Owner.MusicType;
                        image = "Aliens/Backgrounds/" + DockedNode.Owner.Type;
                        if ( DockedNode.Owner.State.IsObscuraInvadedRace )
                            image = "Scenes/BetrayalMode";
                        if ( DockedNode.Owner.State.IsBetrayalControlledRace )
                            image = "Aliens/Backgrounds/Hydral";
                    }
                    else
                    {
                        // An unowned node keeps outpost music. Only manufacturing and science
                        // outposts change the image; any other node type keeps the pirate-base
                        // picture.
                        switch ( DockedNode.TypeData.Type )
                        {
                            case MetaMapNodeType.ManufacturingOutpost:
                                image = "OutpostPortraits/MilitaryOutpostExterior";
                                break;
                            case MetaMapNodeType.ScienceOutpost:
                                image = "OutpostPortraits/ScienceOutpostExterior";
                                break;
                        }
                    }

                    // Assist divisions file their pages under FriendlyActions and hinder divisions
                    // under HostileActions, via the reassignments below.
                    NarrativePageGroup tab = NarrativePageGroup.FriendlyActions;
                    string currentPrefix = "???";
                    switch ( Division )
                    {
                        case ContractDivision.AssistLocals:
                            currentPrefix = "Story_Contracts_AssistLocals_";
                            // Outside Standard mode the mode name is added after the division
                            // part. AssistLocals in Invasion_EXP1 reads keys like
                            // "Story_Contracts_AssistLocals_Invasion_EXP1_1".
                            if ( World.Instance.GameMode != GameModeType.Standard )
                                currentPrefix += World.Instance.GameMode + "_";
                            break;
                        // The mode-specific divisions already name their mode in the prefix, so
                        // they take no GameMode suffix.
                        case ContractDivision.AssistLocals_HydralOwned_Betrayal:
                            currentPrefix = "Story_Contracts_AssistLocals_HydralOwned_Betrayal_";
                            break;
                        case ContractDivision.HinderLocals:
                            tab = NarrativePageGroup.HostileActions;
                            currentPrefix = "Story_Contracts_HinderLocals_";
                            if ( World.Instance.GameMode != GameModeType.Standard )
                                currentPrefix += World.Instance.GameMode + "_";
                            break;
                        case ContractDivision.HinderLocals_ObscuraOwned_Invasion:
                            tab = NarrativePageGroup.HostileActions;
                            currentPrefix = "Story_Contracts_HinderLocals_ObscuraOwned_Invasion_";
                            break;
                    }
                    // Numbering starts at 1 and stops at the first missing key. With keys _1, _2
                    // and _3 present and _4 missing, three pages are queued and a _5 entry is
                    // never reached. If _1 is missing, no pages are queued at all.
                    int number = 1;
                    while ( Language.Current.Contains( currentPrefix + number ) )
                    {
                        World.Instance.QueueNarrativePage( NarrativePage.Create( image, Language.Current.GetValue( currentPrefix + number ), NotificationTypeData.STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)music], "", tab ), true );
                        number++;
                    }
                }
                    break;
        }

        // Sits outside the switch, so these conducts clear the queue even for divisions that
        // queued no pages here.
        if ( World.Instance.EnabledConducts.Contains( ConductType.ObserverMode ) || World.Instance.EnabledConducts.Contains( ConductType.AllGameMechanicsOnFromStart ) )
            World.Instance.QueuedNarrativePages.Clear();
    }

    public static void Hook_FirstTimeFlagshipCustomizationScreen()
    {
    }

    
    /// <summary>
    /// Turns an action already logged by a race into a sidebar notification with a title built from
    /// the action and the race. Extra title text goes right after the action's name. Extra
    /// description text is appended to the description built by Notification.CreateForRaceAction.
    /// </summary>
    public static void Hook_RaceActionPassiveLogged( RaceAction NewAction, RaceType ActingRace, string ExtraTitleText, string ExtraDescriptionText )
    {
        if ( NewAction == null )
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null NewAction in Hook_RaceActionPassiveLogged!", Verbosity.Displayed );
            return;
        }

        // Actions whose type data asks for it are dropped for races that are not spacefaring yet.
        // The check runs before the notification is built, so nothing is queued.
        if ( NewAction.TypeData.SkipsNotificationSidebarIfNotSpacefaring && RaceTypeExtensionMethods.GetData( ActingRace ).State.IsNotSpacefaring )
            return;
        
        // Null extras become empty strings, so the concatenations below work the same whether the
        // caller passes null or "".
        if ( ExtraTitleText == null )
            ExtraTitleText = "";

        if ( ExtraDescriptionText == null )
            ExtraDescriptionText = "";

        Notification notif = Notification.CreateForRaceAction( NewAction, ActingRace, false );
        // The title is the action's formatted name, then any extra title text, then " - ", then
        // the race's ColorHex before its plural name, then "[#ffffff] ". The color string sits
        // directly in front of the race name, and the white tag follows it.
        notif.Name = NewAction.GetFormattedName() + ExtraTitleText + " - " + RaceTypeExtensionMethods.GetData( ActingRace ).ColorHex + RaceTypeExtensionMethods.GetData( ActingRace ).NamePlural + "[#ffffff] ";
        notif.Description += ExtraDescriptionText;

        // The action type's IsConsideredMinorAction flag is passed as the second argument, so
        // minor and major actions are queued the same way and differ only by this flag.
        World.Instance.QueueNotification( notif, NewAction.TypeData.IsConsideredMinorAction );
    }

    /// <summary>
    /// Two action types (gas-giant ignition and planet-cracker construction) first queue a story
    /// page. Then a begin notification is queued when the action's LogType includes the start.
    /// Unlike the ended hook, this path does not check whether the acting race is spacefaring.
    /// </summary>
    public static void Hook_RaceActionStarted( RaceAction NewAction, RaceType ActingRace )
    {
        switch ( NewAction.TypeData.Type )
        {
            case RaceActionType.EvuckGasGiantIgnition:
                // Paired with Hook_GasGiantBoom, which queues the matching finish page with the
                // same image and Evuck music under a separate page group.
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/FlagshipDestroyed", Language.Current.GetValue( "Story_EvuckGasGiantIgnition_Start" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.Evucks], "", NarrativePageGroup.EvuckGasGiantIgnitionStart ), true );
                break;
            case RaceActionType.BuildAcutianPlanetCracker:
                // Paired with Hook_PlanetCrackerBoom in the same way, using the planet-cracker
                // image and Acutian music.
                World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/PlanetcrackerStrikes", Language.Current.GetValue( "Story_BuildAcutianPlanetCracker_Start" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.Acutians], "", NarrativePageGroup.BuildAcutianPlanetCrackerStart ), true );
                break;
        }


        // Actions logged as OnBegin or OnBeginAndEnd get a notification here. OnEnd-only actions
        // wait for Hook_RaceActionEnded.
        bool doBegin = false;
        switch ( NewAction.TypeData.LogType )
        {
            case RaceActionLogType.OnBegin:
            case RaceActionLogType.OnBeginAndEnd:
                doBegin = true;
                break;
        }

        if ( doBegin )
        {
            // The third argument is true here, and false when the same factory is called for
            // passive and ended actions.
            Notification notif = Notification.CreateForRaceAction( NewAction, ActingRace, true );
            World.Instance.QueueNotification( notif, NewAction.TypeData.IsConsideredMinorAction );
        }
    }

    /// <summary>
    /// Queues the end-of-action notification for OnEnd and OnBeginAndEnd actions. An OnBeginAndEnd
    /// action therefore produces two notifications, one from Hook_RaceActionStarted and one here.
    /// Any other LogType leaves this hook without doing anything.
    /// </summary>
    public static void Hook_RaceActionEnded( RaceAction EndedAction, RaceType ActingRace )
    {
        switch ( EndedAction.TypeData.LogType )
        {
            case RaceActionLogType.OnEnd:
            case RaceActionLogType.OnBeginAndEnd:
                // The spacefaring skip applies here as it does in the passive-log hook. It returns
                // from the whole method before a notification is built.
                if ( EndedAction.TypeData.SkipsNotificationSidebarIfNotSpacefaring && RaceTypeExtensionMethods.GetData( ActingRace ).State.IsNotSpacefaring )
                    return;
                Notification notif = Notification.CreateForRaceAction( EndedAction, ActingRace, false );
                World.Instance.QueueNotification( notif, EndedAction.TypeData.IsConsideredMinorAction );
                break;
        }
    }

    /// <summary>
    /// Finish page for the gas-giant ignition. The node argument is not read, so every ignition
    /// shows the same text.
    /// </summary>
    public static void Hook_GasGiantBoom( MetaMapNode GasGiant )
    {
        World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/FlagshipDestroyed", Language.Current.GetValue( "Story_EvuckGasGiantIgnition_End" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.Evucks], "", NarrativePageGroup.EvuckGasGiantIgnitionFinish ), true );
    }

    /// <summary>
    /// Finish page for the planet cracker. Like the gas-giant hook, it shows the same text whatever
    /// planet was cracked.
    /// </summary>
    public static void Hook_PlanetCrackerBoom( MetaMapNode CrackedPlanet )
    {
        World.Instance.QueueNarrativePage( NarrativePage.Create( "Scenes/PlanetcrackerStrikes", Language.Current.GetValue( "Story_BuildAcutianPlanetCracker_End" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.Acutians], "", NarrativePageGroup.BuildAcutianPlanetCrackerFinish ), true );
    }

    /// <summary>
    /// Builds a start notification for the event at its node. The minor flag comes from the event
    /// type's data, not from any race action.
    /// </summary>
    public static void Hook_EventStarted( NodeEvent NewEvent, MetaMapNode EventLocation )
    {
        Notification notif = Notification.CreateForNodeEventStart( NewEvent, EventLocation );
        World.Instance.QueueNotification( notif, NewEvent.Type.GetData().IsConsideredMinorEvent );
    }

    /// <summary>
    /// Returns the fixed Betrayal victory sequence, in list order, for the caller to present. Every
    /// page uses the GameOverWin group and the victory music.
    /// </summary>
    public static List<NarrativePage> Hook_GameWon_BetrayalMode()
    {
        List<NarrativePage> toReturn = new List<NarrativePage>();

        toReturn.Add( NarrativePage.Create( "Scenes/BetrayalMode", Language.Current.GetValue( "Story_GameWon_Betrayal_1" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/BetrayalMode", Language.Current.GetValue( "Story_GameWon_Betrayal_2" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/BetrayalMode", Language.Current.GetValue( "Story_GameWon_Betrayal_3" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/PersonnelPodLands", Language.Current.GetValue( "Story_GameWon_Betrayal_5" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/BadAllianceHasFormed", Language.Current.GetValue( "Story_GameWon_Betrayal_6" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/BadAllianceHasFormed", Language.Current.GetValue( "Story_GameWon_Betrayal_6a" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/BadAllianceHasFormed", Language.Current.GetValue( "Story_GameWon_Betrayal_7" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/BadAllianceHasFormed", Language.Current.GetValue( "Story_GameWon_Betrayal_8" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/BadAllianceHasFormed", Language.Current.GetValue( "Story_GameWon_Betrayal_9" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        
        return toReturn;
    }

    /// <summary>
    /// Returns the Invasion victory sequence. The fourth page varies with how many races are still
    /// alive and not Obscura-invaded. The buckets are: 1 or fewer, exactly 2, 3 to 4, 5 to 6, and 7
    /// or more. For example, 5 surviving races select "Story_GameWon_Invasion_4_LessThanSeven".
    /// Exactly one variant is added, because the final test covers every count above 6.
    /// </summary>
    public static List<NarrativePage> Hook_GameWon_InvasionMode()
    {
        List<NarrativePage> toReturn = new List<NarrativePage>();

        toReturn.Add( NarrativePage.Create( "Scenes/PersonnelPodLands", Language.Current.GetValue( "Story_GameWon_Invasion_1" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/PersonnelPodLands", Language.Current.GetValue( "Story_GameWon_Invasion_2" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/FederationHasFormed", Language.Current.GetValue( "Story_GameWon_Invasion_3" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        int remainingRaces = 0;
        RaceState state;
        for ( int i = 0; i < World.Instance.Races.Count; i++ )
        {
            state = World.Instance.Races[i];
            // Counts races for which GetIsStillAlive(true) holds and skips Obscura-invaded ones,
            // so invaded races never raise the count even while alive.
            if ( state.GetIsStillAlive( true ) && !state.IsObscuraInvadedRace )
                remainingRaces += 1;
        }
        if ( remainingRaces <= 1 )
        {
            toReturn.Add( NarrativePage.Create( "Scenes/FederationHasFormed", Language.Current.GetValue( "Story_GameWon_Invasion_4_OneRace" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        }
        else if ( remainingRaces <= 2 )
        {
            toReturn.Add( NarrativePage.Create( "Scenes/FederationHasFormed", Language.Current.GetValue( "Story_GameWon_Invasion_4_TwoRaces" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        }
        else if ( remainingRaces <= 4 )
        {
            toReturn.Add( NarrativePage.Create( "Scenes/FederationHasFormed", Language.Current.GetValue( "Story_GameWon_Invasion_4_FourOrFewer" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        }
        else if ( remainingRaces <= 6 )
        {
            toReturn.Add( NarrativePage.Create( "Scenes/FederationHasFormed", Language.Current.GetValue( "Story_GameWon_Invasion_4_LessThanSeven" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        }
        else if ( remainingRaces >= 7 )
        {
            toReturn.Add( NarrativePage.Create( "Scenes/FederationHasFormed", Language.Current.GetValue( "Story_GameWon_Invasion_4_SevenRaces" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        }
        toReturn.Add( NarrativePage.Create( "Scenes/FederationHasFormed", Language.Current.GetValue( "Story_GameWon_Invasion_5" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/VictoryFederationIsUniversal", Language.Current.GetValue( "Story_GameWon_Invasion_6" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/VictoryFederationIsUniversal", Language.Current.GetValue( "Story_GameWon_Invasion_7" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/VictoryFederationIsUniversal", Language.Current.GetValue( "Story_GameWon_Invasion_8" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/VictoryFederationIsUniversal", Language.Current.GetValue( "Story_GameWon_Invasion_9" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        return toReturn;
    }

    /// <summary>
    /// Always returns eight pages, for keys "Story_GameWon_TechRace_1" to "_8". Unlike the contract
    /// loop, it does not check whether each key exists.
    /// </summary>
    public static List<NarrativePage> Hook_GameWon_TechRaceMode()
    {
        List<NarrativePage> toReturn = new List<NarrativePage>();
        for ( int i = 1; i <= 8; i++ )
            toReturn.Add( NarrativePage.Create( "Scenes/RaceBecomesSpacefaring", Language.Current.GetValue( "Story_GameWon_TechRace_" + i ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        return toReturn;
    }
    /// <summary>
    /// Returns the Standard victory sequence. The fourth page varies with the number of races whose
    /// CurrentAlliance is Federation. The buckets are: 1 or fewer, exactly 2, 3 to 4, 5 to 7, and 8
    /// or more. For example, 6 members select "Story_GameWon_4_LessThanEight". The bounds differ
    /// from the Invasion hook, which breaks at 6/7.
    /// </summary>
    public static List<NarrativePage> Hook_GameWon()
    {
        List<NarrativePage> toReturn = new List<NarrativePage>();

        toReturn.Add( NarrativePage.Create( "Scenes/VictoryFederationIsUniversal", Language.Current.GetValue( "Story_GameWon_1" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/VictoryFederationIsUniversal", Language.Current.GetValue( "Story_GameWon_2" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/VictoryFederationIsUniversal", Language.Current.GetValue( "Story_GameWon_3" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        int remainingMembers = 0;
        RaceState state;
        for ( int i = 0; i < World.Instance.Races.Count; i++ )
        {
            state = World.Instance.Races[i];
            // Membership is read straight from CurrentAlliance with no alive check, unlike the
            // Invasion count above.
            if ( state.CurrentAlliance == AllianceType.Federation )
                remainingMembers += 1;
        }
        if ( remainingMembers <= 1 )
        {
            toReturn.Add( NarrativePage.Create( "Scenes/VictoryFederationIsUniversal", Language.Current.GetValue( "Story_GameWon_4_OneRace" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        }
        else if ( remainingMembers <= 2 )
        {
            toReturn.Add( NarrativePage.Create( "Scenes/VictoryFederationIsUniversal", Language.Current.GetValue( "Story_GameWon_4_TwoRaces" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        }
        else if ( remainingMembers <= 4 )
        {
            toReturn.Add( NarrativePage.Create( "Scenes/VictoryFederationIsUniversal", Language.Current.GetValue( "Story_GameWon_4_FourOrFewer" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        }
        else if ( remainingMembers <= 7 )
        {
            toReturn.Add( NarrativePage.Create( "Scenes/VictoryFederationIsUniversal", Language.Current.GetValue( "Story_GameWon_4_LessThanEight" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        }
        else if ( remainingMembers >= 8 )
        {
            toReturn.Add( NarrativePage.Create( "Scenes/VictoryFederationIsUniversal", Language.Current.GetValue( "Story_GameWon_4_EightRaces" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        }
        toReturn.Add( NarrativePage.Create( "Scenes/VictoryFederationIsUniversal", Language.Current.GetValue( "Story_GameWon_5" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/VictoryFederationIsUniversal", Language.Current.GetValue( "Story_GameWon_6" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/VictoryFederationIsUniversal", Language.Current.GetValue( "Story_GameWon_7" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/VictoryFederationIsUniversal", Language.Current.GetValue( "Story_GameWon_8" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );
        toReturn.Add( NarrativePage.Create( "Scenes/VictoryFederationIsUniversal", Language.Current.GetValue( "Story_GameWon_9" ), STANDARD_RECT, NarrativeBackgroundBoxStyle.Normal, OptOutType.None, NarrativeGUILayoutStyle.Normal, MusicTypeData.Lookup[(int)MusicType.VictoryEntireGame], "", NarrativePageGroup.GameOverWin ) );

        return toReturn;
    }

    /// <summary>
    /// Handles a planet changing hands when it is not the loser's last one. Destroyed planet types
    /// do nothing at all. Otherwise, a loser controlled in Betrayal or Invasion mode returns early,
    /// which also skips the capture voice for the gaining race. The remaining cases play the
    /// loser's voice line and then delegate to Hook_RaceCapturedPlanet.
    /// </summary>
    public static void Hook_RaceLostPlanet( RaceType RaceLosingPlanet, RaceType RaceGainingPlanet, MetaMapNode PlanetChangingHands )
    {
        switch ( PlanetChangingHands.TypeData.Type )
        {
            case MetaMapNodeType.DestroyedPlanet1:
            case MetaMapNodeType.DestroyedPlanet2:
            case MetaMapNodeType.DestroyedPlanet3:
            case MetaMapNodeType.DestroyedHydralPlanet:
                break;
            default:
                if ( RaceTypeExtensionMethods.GetData( RaceLosingPlanet ).State.IsBetrayalControlledRace )
                    return;
                if (RaceTypeExtensionMethods.GetData(RaceLosingPlanet).State.IsObscuraInvadedRace)
                    return;
                // Andor and any race not listed play no loss line, but still fall through to the
                // capture hook below.
                switch ( RaceLosingPlanet )
                {
                    case RaceType.Acutian:
                        Game.Instance.PlayRandomVoiceTrack( false, false, "77looks" ); //loss
                        break;
                    case RaceType.Andor:
                        break;
                    case RaceType.Boarine:
                        Game.Instance.PlayRandomVoiceTrack( false, false, "78boarines" ); //loss
                        break;
                    case RaceType.Burlust:
                        Game.Instance.PlayRandomVoiceTrack( false, false, "79burlusts" ); //loss
                        break;
                    case RaceType.Evuck:
                        Game.Instance.PlayRandomVoiceTrack( false, false, "80evucks" ); //loss
                        break;
                    case RaceType.Peltian:
                        Game.Instance.PlayRandomVoiceTrack( false, false, "81peltians" ); //loss
                        break;
                    case RaceType.Skylaxian:
                        Game.Instance.PlayRandomVoiceTrack( false, false, "83skylaxians" ); //loss
                        break;
                    case RaceType.Thoraxian:
                        Game.Instance.PlayRandomVoiceTrack( false, false, "82thoraxians" ); //loss
                        break;
                }
                // The capture hook repeats the destroyed-type check and applies the
                // controlled-race checks to the gaining race, so it can still stay silent after a
                // loss line has played.
                Hook_RaceCapturedPlanet( RaceGainingPlanet, PlanetChangingHands );
                break;
        }
    }

    /// <summary>
    /// Handles a race losing its final planet. It has no destroyed-type check of its own and relies
    /// on Hook_RaceCapturedPlanet for that. Controlled losers return before both voice lines. Each
    /// listed race picks one of two tracks, and the first argument to PlayRandomVoiceTrack is true
    /// here, where the ordinary planet-loss lines pass false.
    /// </summary>
    public static void Hook_RaceLostLastPlanet( RaceType RaceLosingPlanet, RaceType RaceGainingPlanet, MetaMapNode PlanetChangingHands )
    {
        if ( RaceTypeExtensionMethods.GetData( RaceLosingPlanet ).State.IsBetrayalControlledRace )
            return;
        if (RaceTypeExtensionMethods.GetData(RaceLosingPlanet).State.IsObscuraInvadedRace)
            return;

        switch ( RaceLosingPlanet )
        {
            case RaceType.Acutian:
                Game.Instance.PlayRandomVoiceTrack( true, false, "60whoops", "61ooh" ); //loss
                break;
            case RaceType.Andor:
                Game.Instance.PlayRandomVoiceTrack( true, false, "62andors", "63always" ); //loss
                break;
            case RaceType.Boarine:
                Game.Instance.PlayRandomVoiceTrack( true, false, "64boarines", "65friends" ); //loss
                break;
            case RaceType.Burlust:
                Game.Instance.PlayRandomVoiceTrack( true, false, "66hahaha", "67live" ); //loss
                break;
            case RaceType.Evuck:
                Game.Instance.PlayRandomVoiceTrack( true, false, "68laugh", "69evucks" ); //loss
                break;
            case RaceType.Peltian:
                Game.Instance.PlayRandomVoiceTrack( true, false, "70look", "71yeah" ); //loss
                break;
            case RaceType.Skylaxian:
                Game.Instance.PlayRandomVoiceTrack( true, false, "74gee", "75oops" ); //loss
                break;
            case RaceType.Thoraxian:
                Game.Instance.PlayRandomVoiceTrack( true, false, "72well", "73queen" ); //loss
                break;
        }
        // Runs after the loss line for every loser that passed the two checks above, including
        // races not listed in the switch.
        Hook_RaceCapturedPlanet( RaceGainingPlanet, PlanetChangingHands );
    }

    /// <summary>
    /// Plays a capture voice line for the gaining race. Destroyed planet types and gaining races
    /// under Betrayal or Invasion control stay silent. Andor and races outside the switch also get
    /// no line.
    /// </summary>
    public static void Hook_RaceCapturedPlanet( RaceType RaceGainingPlanet, MetaMapNode PlanetChangingHands )
    {
        switch ( PlanetChangingHands.TypeData.Type )
        {
            case MetaMapNodeType.DestroyedPlanet1:
            case MetaMapNodeType.DestroyedPlanet2:
            case MetaMapNodeType.DestroyedPlanet3:
            case MetaMapNodeType.DestroyedHydralPlanet:
                break;
            default:
                if ( RaceTypeExtensionMethods.GetData( RaceGainingPlanet ).State.IsBetrayalControlledRace )
                    return;
                if (RaceTypeExtensionMethods.GetData(RaceGainingPlanet).State.IsObscuraInvadedRace)
                    return;
                switch ( RaceGainingPlanet )
                {
                    case RaceType.Acutian:
                        Game.Instance.PlayRandomVoiceTrack( false, false, "085acutians" );
                        break;
                    case RaceType.Andor:
                        break;
                    case RaceType.Boarine:
                        Game.Instance.PlayRandomVoiceTrack( false, false, "086boarines" );
                        break;
                    case RaceType.Burlust:
                        Game.Instance.PlayRandomVoiceTrack( false, false, "087news", "088look" );
                        break;
                    case RaceType.Evuck:
                        Game.Instance.PlayRandomVoiceTrack( false, false, "089evucks" );
                        break;
                    case RaceType.Peltian:
                        Game.Instance.PlayRandomVoiceTrack( false, false, "090peltians" );
                        break;
                    case RaceType.Skylaxian:
                        Game.Instance.PlayRandomVoiceTrack( false, false, "094skylaxians" );
                        break;
                    case RaceType.Thoraxian:
                        // The Thoraxian case picks at random from three tracks; the others have
                        // one or two.
                        Game.Instance.PlayRandomVoiceTrack( false, false, "091thoraxians", "092captured", "093planet" );
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Runs right before combat. First, it shows the scenario's name and description as a popup for
    /// an AFA or assassin attack, but only when the contract is one of the two defend-yourself
    /// contracts; either contract passes for either scenario. Second, it may play a random voice
    /// line.
    /// </summary>
    public static void Hook_CombatJustAboutToStart(ScenarioType Scenario, ContractType Contract)
    {
        switch ( Scenario )
        {
            case ScenarioType.AttackedByAFA:
            case ScenarioType.AttackedByAssassins:
                switch ( Contract )
                {
                    case ContractType.DefendYourselfFromAFAFleet:
                    case ContractType.DefendYourselfFromAssassinFleet:
                        Popup.Instance.Show( Scenario.GetData().Name, Scenario.GetData().Description, false, OptOutType.None );
                        break;
                }
                break;
        }

        bool forceSomeRandomLowProbabilityVoiceHere = false;
        // A scenario that blocks withdrawal for one or more turns triggers the voice line, except
        // FirstEncounter and DuelingBurlustWarlord. Failing that, a scenario whose post-combat
        // cost scales with the surviving enemy flagship's health also triggers it.
        if ( Scenario.GetData().PreventsWithdrawForXTurns > 0 && Scenario.GetData().Type != ScenarioType.FirstEncounter && Scenario.GetData().Type != ScenarioType.DuelingBurlustWarlord )
            forceSomeRandomLowProbabilityVoiceHere = true;
        else if ( Scenario.GetData().PostCombatCostIncreasesBySurvivingEnemyFlagshipHealth )
            forceSomeRandomLowProbabilityVoiceHere = true;

        // Picks one of five tracks at random. Scenarios that meet neither condition above play
        // nothing here.
        if ( forceSomeRandomLowProbabilityVoiceHere )
            Game.Instance.PlayRandomVoiceTrack( false, false, "110hooboy", "111gah", "112visitors", "113think", "114friends" );
    }
}
