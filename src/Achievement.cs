/*
 * Builds one Achievement per AchievementType value, working out from the enum name its expansion,
 * the game modes it counts in, its localized name and description, and its on and off images.
 * Initialize stores every built entry in static lookups and checks the valid ones against a fixed
 * GUI display order. When the player wins, CheckUpon_GameWin reads difficulty settings, race
 * survival and influence, map nodes and in-game statistics, and calls ImmediatelyMarkComplete for
 * each condition met. That call skips types the all-time statistics already hold. The private
 * MarkComplete then applies trial, observer and game-mode filters before recording the unlock,
 * playing a sound, reporting to Steamworks and posting a message. Initialize must run before any
 * completion call, because ImmediatelyMarkComplete indexes the Achievements dictionary directly.
 */
using System;
using System.Linq;

public class Achievement
{
    public AchievementType Type = AchievementType.None;
    /// <summary>
    /// Stays empty for Unused types. When the expansion is not installed it becomes the raw enum
    /// name plus an asterisk.
    /// </summary>
    public string Name = "";
    /// <summary>
    /// Filled only in the installed branch of the constructor, where the required game modes may be
    /// appended to it.
    /// </summary>
    public string Description = "";
    /// <summary>
    /// Both images stay null for Unused types and for uninstalled expansions, because only the
    /// installed branch loads them.
    /// </summary>
    public GameImage OnImage = null;
    public GameImage OffImage = null;
    public AchievementLevel Level = AchievementLevel.Bronze;
    /// <summary>
    /// Cleared only when the expansion is not installed. Unused types keep true and are filtered
    /// through IsValid instead.
    /// </summary>
    public bool IsToBeDisplayed = true;
    /// <summary>
    /// Parsed from an EXP-prefixed enum name and left as None otherwise.
    /// </summary>
    public Expansion AssociatedExpansion = Expansion.None;
    /// <summary>
    /// False only for enum names starting with Unused. Such entries still go into the Achievements
    /// dictionary but are left out of AllAchievements.
    /// </summary>
    public bool IsValid = true;
    /// <summary>
    /// Null means the achievement counts in any game mode. When it is set, MarkComplete ignores
    /// completions in unlisted modes, and the installed branch of the constructor appends the
    /// localized mode names to Description.
    /// </summary>
    public GameModeType[] RequiresGameModes = null;

    /// <summary>
    /// Reads Game.Instance and Language.Current, so both must be ready before any achievement is
    /// built.
    /// </summary>
    public Achievement( AchievementType Type )
    {
        this.Type = Type;

        // Every later step keys off this enum name text. Renaming an enum member changes its
        // Unused and EXP detection, its localization keys and its image paths.
        string type = this.Type.ToString();
        string imageName = type;

        // The early return leaves Name, Description, the images and RequiresGameModes at their
        // field defaults.
        if ( type.StartsWith( "Unused" ) )
        {
            IsValid = false;
            return;
        }

        // Example: a name such as EXP2_Something splits to EXP2, loses EXP to give 2, and is cast
        // to Expansion value 2. If the text left after removing EXP is not a whole number,
        // Convert.ToInt32 throws FormatException.
        if ( type.StartsWith( "EXP" ) )
            AssociatedExpansion = (Expansion)Convert.ToInt32( type.Split( '_' )[ 0 ].Replace( "EXP", "" ) );

        // Types without the EXP prefix look up the status of Expansion.None.
        ExpansionsStatus expansionStatus = Game.Instance.GetExpansionStatus( AssociatedExpansion );

        #region Game Mode determination
        // This switch runs before the installed check, so mode limits are set even for
        // achievements whose expansion is absent. Types not listed keep a null list and so count
        // in every mode.
        switch ( this.Type )
        {
            case AchievementType.EasyStrategyDifficulty:
            case AchievementType.MediumStrategyDifficulty:
            case AchievementType.HardestStrategyDifficulty:
            case AchievementType.FullFederationWin:
            case AchievementType.WinWithNoMoreThan4PlanetsIntact:
            case AchievementType.WinWithSkylaxiansAndorsPeltiansInFederation:
            case AchievementType.WinWithAcutiansBurlustsThoraxianInFederations:
            case AchievementType.PositiveInfluence:
            case AchievementType.NegativeInfluence:
            case AchievementType.NoAFASupression:
            case AchievementType.WinAfterBringingSpacefaringTo7Races:
            case AchievementType.WinWithAcutianPlanetCrackers:
            case AchievementType.NoPlanetExchanges:
            case AchievementType.TwoJoinedTheBetrayed:
                RequiresGameModes = new GameModeType[] { GameModeType.Standard };
                break;
            case AchievementType.AllOutposts:
            case AchievementType.WinWithOnlyOneLiving_Acutian:
            case AchievementType.WinWithOnlyOneLiving_Andor:
            case AchievementType.WinWithOnlyOneLiving_Boarine:
            case AchievementType.WinWithOnlyOneLiving_Burlust:
            case AchievementType.WinWithOnlyOneLiving_Evuck:
            case AchievementType.WinWithOnlyOneLiving_Peltian:
            case AchievementType.WinWithOnlyOneLiving_Skylaxian:
            case AchievementType.WinWithOnlyOneLiving_Thoraxian:
            case AchievementType.EightDiseasesIn1game:
            case AchievementType.NoFriendlyActions:
            case AchievementType.NoPlanetaryAdvice:
            case AchievementType.NoFailedContracts:
                // These count in both Standard and Invasion games, so a win in either mode can
                // unlock them.
                RequiresGameModes = new GameModeType[] { GameModeType.Standard, GameModeType.Invasion_EXP1 };
                break;
            case AchievementType.EasyStrategyDifficulty_Betrayal:
            case AchievementType.MediumStrategyDifficulty_Betrayal:
            case AchievementType.HardestStrategyDifficulty_Betrayal:
            case AchievementType.WinWithNoMoreThan4PlanetsIntact_Betrayal:
            case AchievementType.WinBetrayalWhileNotControllingMoreThanXArmadas_10:
            case AchievementType.WinBetrayalWhileNotControllingMoreThanXArmadas_8:
            case AchievementType.WinBetrayalWhileNotControllingMoreThanXArmadas_6:
            case AchievementType.WinBetrayalWhileNotControllingMoreThanXArmadas_4:
            case AchievementType.WinBetrayalWhileNotLosingAnyPlanets:
            case AchievementType.WinBetrayalWhileNotLosingAnyOutposts:
            case AchievementType.WinBetrayalWhileNotUsingCreditsToCreateOrUpgradeArmadas:
                RequiresGameModes = new GameModeType[] { GameModeType.Betrayal_EXP1 };
                break;
            case AchievementType.EasyStrategyDifficulty_Invasion:
            case AchievementType.MediumStrategyDifficulty_Invasion:
            case AchievementType.HardestStrategyDifficulty_Invasion:
            case AchievementType.WinWithNoMoreThan4PlanetsIntact_Invasion:
            case AchievementType.WinInvasionWithoutObscuraCapturingPlanet:
            case AchievementType.WinInvasionWithoutObscuraCapturingOutpost:
            case AchievementType.WinInvasionWhenObscuraHadReachedXPlanets_4:
            case AchievementType.WinInvasionWhenObscuraHadReachedXPlanets_6:
                RequiresGameModes = new GameModeType[] { GameModeType.Invasion_EXP1 };
                break;
            case AchievementType.WinTechRace:
            case AchievementType.WinTechRaceInTie:
            case AchievementType.WinTechRaceAllEightRaces:
                // The tech-race awards count only in TechRace games. CheckUpon_GameWin requests
                // WinTechRace on every win and relies on this list to filter it.
                RequiresGameModes = new GameModeType[] { GameModeType.TechRace_EXP2 };
                break;
        }
        #endregion
        string[] parts = type.Split( '_' );

        // Only installed expansions get localized text and images. Otherwise the entry is hidden
        // and named after its raw enum text.
        if ( expansionStatus == ExpansionsStatus.Installed )
        {
            String baseKey = type;
            // Keys take the form AchievementType_ plus the enum name for the title, and the same
            // key plus _Desc for the body.
            string baseString = "AchievementType_" + baseKey;

            this.Name = Language.Current.GetValue( baseString );
            this.Description = Language.Current.GetValue( baseString + "_Desc" );
            if ( this.RequiresGameModes != null
                 && this.RequiresGameModes.Length > 0 )
            {
                // Example: Standard and Invasion_EXP1 produce a blank line, the amendment text,
                // and then the two localized mode names joined by a comma and a space. A single
                // mode gets no separator.
                ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
                buffer.Add( "\n\n" );
                buffer.Add( Language.Current.GetValue( "AchievementAmendmentForRequiresGameModes" ) );
                // Keeps the separator off the front of the first name only.
                bool first = true;
                for ( int i = 0; i < this.RequiresGameModes.Length; i++ )
                {
                    if ( first )
                        first = false;
                    else
                        buffer.Add( ", " );
                    // The enum value is concatenated by name, giving keys such as
                    // GameModeType_Name_Standard.
                    buffer.Add( Language.Current.GetValue( "GameModeType_Name_" + this.RequiresGameModes[ i ] ) );
                }
                // Appended after the base description, so the mode note always appears last.
                this.Description += buffer.ToString();
            }
            // Image paths use the raw enum name with an _On or _Off suffix under the Achievements
            // folder.
            this.OnImage = Game.Instance.LoadImage( "Achievements/" + imageName + "_On", 64, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Clamp, false );
            this.OffImage = Game.Instance.LoadImage( "Achievements/" + imageName + "_Off", 64, CompressionType.OptionalCompressed, UnityEngine.TextureWrapMode.Clamp, false );
        }
        else
        {
            // The asterisk marks the raw-name fallback. Description stays empty and both images
            // stay null.
            this.Name = type + "*";
            this.IsToBeDisplayed = false;
        }
     }
     #region Achievement Structure
    /// <summary>
    /// Holds every built type, valid or not, keyed by type. ImmediatelyMarkComplete indexes it
    /// without checking for the key first.
    /// </summary>
    public static System.Collections.Generic.Dictionary<AchievementType, Achievement> Achievements = new System.Collections.Generic.Dictionary<AchievementType, Achievement>();
    /// <summary>
    /// Holds only entries with IsValid true, in enum order.
    /// </summary>
    public static System.Collections.Generic.List<Achievement> AllAchievements = new System.Collections.Generic.List<Achievement>();
    /// <summary>
    /// Initialize fills this in a fixed sequence and asserts that each valid achievement appears in
    /// it.
    /// </summary>
    public static System.Collections.Generic.List<AchievementType> AchievementTypesInDisplayOrder = new System.Collections.Generic.List<AchievementType>();
    #endregion
    /// <summary>
    /// Rebuilds the Achievements and AllAchievements lookups by constructing an entry for every
    /// enum value after None and before MaxValue. It then appends the display sequence and reports
    /// any valid type missing from it.
    /// </summary>
    public static void Initialize()
    {
        Achievements.Clear();
        AllAchievements.Clear();

        // MaxValue serves as an end marker and is never built. The loop increments through every
        // integer in between, so a gap in the enum numbering would build an entry for an undefined
        // value whose name is just its number.
        for ( AchievementType achievement = AchievementType.None + 1; achievement < AchievementType.MaxValue; achievement++ )
        {
            if ( achievement == AchievementType.None )
                continue;
            Achievement type = new Achievement( achievement );
            // Stored before the validity check, so lookups by type still succeed for Unused
            // entries.
            Achievements[ achievement ] = type;
            if ( !type.IsValid )
                continue;
            AllAchievements.Add( type );
        }
        #region this is the order in which the achievements will appear in the GUI
        // This sequence is independent of enum order and only decides how the GUI lists
        // achievements. Related mode variants are grouped together here.
        AchievementTypesInDisplayOrder.Add( AchievementType.EasyStrategyDifficulty );
        AchievementTypesInDisplayOrder.Add( AchievementType.MediumStrategyDifficulty );
        AchievementTypesInDisplayOrder.Add( AchievementType.HardestStrategyDifficulty );

        AchievementTypesInDisplayOrder.Add( AchievementType.OPCombatDifficulty );
        AchievementTypesInDisplayOrder.Add( AchievementType.EasyCombatDifficulty );
        AchievementTypesInDisplayOrder.Add( AchievementType.LowerNormalCombatDifficulty );
        AchievementTypesInDisplayOrder.Add( AchievementType.UpperNormalCombatDifficulty );
        AchievementTypesInDisplayOrder.Add( AchievementType.HardCombatDifficulty );

        AchievementTypesInDisplayOrder.Add( AchievementType.FullFederationWin );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinWithSkylaxiansAndorsPeltiansInFederation );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinWithAcutiansBurlustsThoraxianInFederations );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinWithNoMoreThan4PlanetsIntact );

        AchievementTypesInDisplayOrder.Add( AchievementType.AllOutposts );
        AchievementTypesInDisplayOrder.Add( AchievementType.PositiveInfluence );
        AchievementTypesInDisplayOrder.Add( AchievementType.NegativeInfluence );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinGameWithPirateEmpire );

        AchievementTypesInDisplayOrder.Add( AchievementType.WinWithOnlyOneLiving_Acutian );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinWithOnlyOneLiving_Andor );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinWithOnlyOneLiving_Boarine );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinWithOnlyOneLiving_Burlust );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinWithOnlyOneLiving_Evuck );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinWithOnlyOneLiving_Peltian );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinWithOnlyOneLiving_Skylaxian );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinWithOnlyOneLiving_Thoraxian );

        AchievementTypesInDisplayOrder.Add( AchievementType.EightDiseasesIn1game );
        AchievementTypesInDisplayOrder.Add( AchievementType.Defeat4Burlust );

        AchievementTypesInDisplayOrder.Add( AchievementType.NoFriendlyActions );
        AchievementTypesInDisplayOrder.Add( AchievementType.PreventGasPlanetIgnition );
        AchievementTypesInDisplayOrder.Add( AchievementType.NoUnlockingAblities );

        AchievementTypesInDisplayOrder.Add( AchievementType.TrifectaOfSuperiority );
        AchievementTypesInDisplayOrder.Add( AchievementType.ThoraxianProtectorate );
        AchievementTypesInDisplayOrder.Add( AchievementType.UnionOfIndependentStates );
        AchievementTypesInDisplayOrder.Add( AchievementType.FearEmpire );
        AchievementTypesInDisplayOrder.Add( AchievementType.SolarAxisPact );
        AchievementTypesInDisplayOrder.Add( AchievementType.TechnocracyFormed );
        AchievementTypesInDisplayOrder.Add( AchievementType.SOGPFormed );
        AchievementTypesInDisplayOrder.Add( AchievementType.PerfectUtopiaFormed );

        AchievementTypesInDisplayOrder.Add( AchievementType.NoAFASupression );
        AchievementTypesInDisplayOrder.Add( AchievementType.NoPlanetaryAdvice );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinAfterBringingSpacefaringTo7Races );
        AchievementTypesInDisplayOrder.Add( AchievementType.TenThousandCowards );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinWithAcutianPlanetCrackers );

        AchievementTypesInDisplayOrder.Add( AchievementType.WinGameWithoutDestroyingAnyPirateBases );
        AchievementTypesInDisplayOrder.Add( AchievementType.NoPlanetExchanges );
        AchievementTypesInDisplayOrder.Add( AchievementType.NoFailedContracts );
        AchievementTypesInDisplayOrder.Add( AchievementType.TwoJoinedTheBetrayed );
        AchievementTypesInDisplayOrder.Add( AchievementType.RingworldDestroyed );

        AchievementTypesInDisplayOrder.Add( AchievementType.WinAfterStartingWith_Acutian );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinAfterStartingWith_Andor );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinAfterStartingWith_Burlust );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinAfterStartingWith_Boarine );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinAfterStartingWith_Evuck );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinAfterStartingWith_Peltian );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinAfterStartingWith_Skylaxian );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinAfterStartingWith_Thoraxian );
        AchievementTypesInDisplayOrder.Add( AchievementType.Die );

        AchievementTypesInDisplayOrder.Add( AchievementType.EasyStrategyDifficulty_Betrayal );
        AchievementTypesInDisplayOrder.Add( AchievementType.MediumStrategyDifficulty_Betrayal );
        AchievementTypesInDisplayOrder.Add( AchievementType.HardestStrategyDifficulty_Betrayal );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinWithNoMoreThan4PlanetsIntact_Betrayal );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinBetrayalWhileNotControllingMoreThanXArmadas_10 );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinBetrayalWhileNotControllingMoreThanXArmadas_8 );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinBetrayalWhileNotControllingMoreThanXArmadas_6 );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinBetrayalWhileNotControllingMoreThanXArmadas_4 );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinBetrayalWhileNotLosingAnyPlanets );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinBetrayalWhileNotLosingAnyOutposts );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinBetrayalWhileNotUsingCreditsToCreateOrUpgradeArmadas );

        AchievementTypesInDisplayOrder.Add( AchievementType.EasyStrategyDifficulty_Invasion );
        AchievementTypesInDisplayOrder.Add( AchievementType.MediumStrategyDifficulty_Invasion );
        AchievementTypesInDisplayOrder.Add( AchievementType.HardestStrategyDifficulty_Invasion );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinWithNoMoreThan4PlanetsIntact_Invasion );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinInvasionWithoutObscuraCapturingPlanet );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinInvasionWithoutObscuraCapturingOutpost );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinInvasionWhenObscuraHadReachedXPlanets_4 );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinInvasionWhenObscuraHadReachedXPlanets_6 );

        AchievementTypesInDisplayOrder.Add( AchievementType.WinTechRace );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinTechRaceInTie );
        AchievementTypesInDisplayOrder.Add( AchievementType.WinTechRaceAllEightRaces );
        AchievementTypesInDisplayOrder.Add( AchievementType.FindEightHydralTechs );
        #endregion
        // Only valid achievements are checked, so Unused types need no display slot. A missing
        // valid type is reported through the debugging assertion hook.
        for ( int i = 0; i < AllAchievements.Count; i++ )
            if ( !AchievementTypesInDisplayOrder.Contains( AllAchievements[ i ].Type ) )
                ZenmevelDebugging.ProcessAssertionFailure( "Achievement::Initialize(): AchievementType." + AllAchievements[ i ].Type + " is not added to AchievementTypesInDisplayOrder!" );
    }

    /// <summary>
    /// Drops completions that must not count, then records the unlock, notifies Steamworks once per
    /// type, and shows an in-game message only for first-time unlocks.
    /// </summary>
    private void MarkComplete()
    {
        //do nothing if you are in Trial Mode, or in observer mode
        if ( Game.Instance.IsTrialModeEffective )
            return;

        // Observer games count only when developer mode is on.
        if ( World.Instance.ObserverMode && !Game.Instance.IsDeveloperMode )
            return;

        // Uses System.Linq Contains over the array. A null list always passes this check.
        if ( RequiresGameModes != null && !RequiresGameModes.Contains( World.Instance.GameMode ) )
            return; //this achievement is tagged to be inactive in this game mode, so don't count it!

        // Read before StatisticSet.AddAchievement runs, so it shows whether the type was already
        // in the all-time record before this call. On the ImmediatelyMarkComplete route that key
        // was just found absent, so it is false there.
        bool soundOnly = Game.Instance.GameSettings.AllTimeStatistics.Achievements.ContainsKey( Type );

        StatisticSet.AddAchievement( Type );

        // One of six interface sounds is picked at random. It plays even on the sound-only path,
        // because that early return comes later.
        Game.Instance.PlayRandomSound( SoundType.Interface, new string[] { "Achievement1", "Achievement2", "Achievement3", "Achievement4", "Achievement5", "Achievement6" } );

        if ( SteamworksController.IsRunningAchievements )
        {
			// CompletedAchievementsSteam records which types were already sent, so each type
			// reaches Steamworks once per settings record. FinishSetAchievements follows each
			// SetAchievement.
			if ( !Game.Instance.GameSettings.CompletedAchievementsSteam.ContainsKey( Type ) )
			{
				Game.Instance.GameSettings.CompletedAchievementsSteam[ Type ] = true;
				SteamworksController.SetAchievement( Type.ToString() );
				SteamworksController.FinishSetAchievements();
			}
        }

        // Types that were already recorded stop here and skip both the recent list and the
        // unlocked message.
        if ( soundOnly )
            return;

        // Entries are appended in the order they unlock during this pass.
        RecentlyUnlockedAchievements.Add( this );

        ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "AchievementUnlocked" ) + this.Name, ColorMath.LightYellow );
    }
    /// <summary>
    /// Main entry point for completions. It returns at once for any type the all-time statistics
    /// already contain. Otherwise it indexes Achievements, which throws KeyNotFoundException if
    /// Initialize has not stored that type.
    /// </summary>
    public static void ImmediatelyMarkComplete( AchievementType AchievementType )
    {
        if ( Game.Instance.GameSettings.AllTimeStatistics.Achievements.ContainsKey( AchievementType ) )
            return;

        Achievements[ AchievementType ].MarkComplete();
    }
    /// <summary>
    /// Checks only the all-time statistics, not the Steamworks record.
    /// </summary>
    public static bool GetIsAlreadyComplete( AchievementType AchievementType )
    {
        if ( Game.Instance.GameSettings.AllTimeStatistics.Achievements.ContainsKey( AchievementType ) )
            return true;
        return false;
    }


    #region Mark Game Completions
    /// <summary>
    /// Receives each achievement that MarkComplete unlocks for the first time. Being readonly fixes
    /// the list reference but not its contents.
    /// </summary>
    public static readonly System.Collections.Generic.List<Achievement> RecentlyUnlockedAchievements = new System.Collections.Generic.List<Achievement>();

    #region On a Win
    /// <summary>
    /// Runs on a player win and requests every achievement whose condition holds, leaving
    /// MarkComplete to drop those tied to other game modes. For that reason the mode variants, such
    /// as the Betrayal and Invasion difficulty tiers, are requested together. Variants filtered out
    /// stay incomplete and can unlock on a later win in the right mode.
    /// </summary>
    public static void CheckUpon_GameWin()
    {
        //difficulty
        #region combat
        switch ( World.Instance.DifficultyCombat.Difficulty )
        {
            // Combat tiers are cumulative: each case grants its own tier and every easier one. For
            // example, UpperNormal grants OP, Easy, LowerNormal and UpperNormal. Misery shares the
            // Hard list, and any value not listed grants nothing.
            case CombatDifficultyType.YouAreSoOP:
                Achievement.ImmediatelyMarkComplete( AchievementType.OPCombatDifficulty );
                break;
            case CombatDifficultyType.Easy:
                Achievement.ImmediatelyMarkComplete( AchievementType.OPCombatDifficulty );
                Achievement.ImmediatelyMarkComplete( AchievementType.EasyCombatDifficulty );
                break;
            case CombatDifficultyType.LowerNormal:
                Achievement.ImmediatelyMarkComplete( AchievementType.OPCombatDifficulty );
                Achievement.ImmediatelyMarkComplete( AchievementType.EasyCombatDifficulty );
                Achievement.ImmediatelyMarkComplete( AchievementType.LowerNormalCombatDifficulty );
                break;
            case CombatDifficultyType.UpperNormal:
                Achievement.ImmediatelyMarkComplete( AchievementType.OPCombatDifficulty );
                Achievement.ImmediatelyMarkComplete( AchievementType.EasyCombatDifficulty );
                Achievement.ImmediatelyMarkComplete( AchievementType.LowerNormalCombatDifficulty );
                Achievement.ImmediatelyMarkComplete( AchievementType.UpperNormalCombatDifficulty );
                break;
            case CombatDifficultyType.Hard:
            case CombatDifficultyType.Misery:
                Achievement.ImmediatelyMarkComplete( AchievementType.OPCombatDifficulty );
                Achievement.ImmediatelyMarkComplete( AchievementType.EasyCombatDifficulty );
                Achievement.ImmediatelyMarkComplete( AchievementType.LowerNormalCombatDifficulty );
                Achievement.ImmediatelyMarkComplete( AchievementType.UpperNormalCombatDifficulty );
                Achievement.ImmediatelyMarkComplete( AchievementType.HardCombatDifficulty );
                break;
        }
        #endregion
        #region strategic
        // Strategic tiers compare sort orders in separate checks, so a harder setting passes every
        // threshold it meets. Each passing tier requests its Standard, Betrayal and Invasion
        // variants.
        if ( World.Instance.DifficultyStrategic.SortOrder >=
              StrategicDifficultyType.Easy.GetData().SortOrder)
        {
            Achievement.ImmediatelyMarkComplete( AchievementType.EasyStrategyDifficulty );
            Achievement.ImmediatelyMarkComplete( AchievementType.EasyStrategyDifficulty_Betrayal );
            Achievement.ImmediatelyMarkComplete( AchievementType.EasyStrategyDifficulty_Invasion );
        }
        if ( World.Instance.DifficultyStrategic.SortOrder >=
              StrategicDifficultyType.Normal.GetData().SortOrder )
        {
            Achievement.ImmediatelyMarkComplete( AchievementType.MediumStrategyDifficulty );
            Achievement.ImmediatelyMarkComplete( AchievementType.MediumStrategyDifficulty_Betrayal );
            Achievement.ImmediatelyMarkComplete( AchievementType.MediumStrategyDifficulty_Invasion );
        }
        if ( World.Instance.DifficultyStrategic.SortOrder >=
              StrategicDifficultyType.Hardest.GetData().SortOrder )
        {
            Achievement.ImmediatelyMarkComplete( AchievementType.HardestStrategyDifficulty );
            Achievement.ImmediatelyMarkComplete( AchievementType.HardestStrategyDifficulty_Betrayal );
            Achievement.ImmediatelyMarkComplete( AchievementType.HardestStrategyDifficulty_Invasion );
        }
        #endregion

        #region badges / achievements

        #region determine race state
        // Counts races that pass GetIsStillAlive(true). The two friendly counts split those
        // survivors by the sign of Influence, and a race with zero influence is counted in
        // neither.
        int playerAliveCount = 0;

        int lowFriendlyCount = 0;
        int highFriendlyCount = 0;

        // lacksLow ends false only if no Acutian, Burlust or Thoraxian race is dead and every
        // living race is one of those three. lacksHigh applies the same test to Andor, Peltian and
        // Skylaxian.
        bool lacksLow = false;
        bool lacksHigh = false;
        for ( int i = 0; i < World.Instance.Races.Count; i++ )
        {
            RaceState race = World.Instance.Races[ i ];
            if ( !race.GetIsStillAlive( true ) )
            {
                // Dead races outside both groups, such as Boarine or Evuck, set neither flag.
                switch ( race.TypeData.Type )
                {
                    case RaceType.Acutian:
                    case RaceType.Burlust:
                    case RaceType.Thoraxian:
                        lacksLow = true;
                        break;
                    case RaceType.Andor:
                    case RaceType.Peltian:
                    case RaceType.Skylaxian:
                        lacksHigh = true;
                        break;
                }
            }
            else
            {
                playerAliveCount++;
                if ( race.Influence > 0 )
                    highFriendlyCount++;
                else if ( race.Influence < 0 )
                    lowFriendlyCount++;

                // A living race outside the group sets the flag, so each group award needs the
                // survivors to come from that group alone.
                switch ( race.TypeData.Type )
                {
                    case RaceType.Acutian:
                    case RaceType.Burlust:
                    case RaceType.Thoraxian:
                        break;
                    default:
                        lacksLow = true;
                        break;
                }
                switch ( race.TypeData.Type )
                {
                    case RaceType.Andor:
                    case RaceType.Peltian:
                    case RaceType.Skylaxian:
                        break;
                    default:
                        lacksHigh = true;
                        break;
                }
            }
        }
        // With exactly one survivor, this second pass grants the race award to the first race that
        // passes GetIsStillAlive(false), which is called with a different argument than the count
        // above. If no race passes, nothing is granted.
        if ( playerAliveCount == 1 )
        {
            for ( int i = 0; i < World.Instance.Races.Count; i++ )
            {
                RaceState race = World.Instance.Races[ i ];
                if ( race.GetIsStillAlive( false ) )
                {
                    switch ( race.TypeData.Type )
                    {
                        case RaceType.Acutian:
                            Achievement.ImmediatelyMarkComplete( AchievementType.WinWithOnlyOneLiving_Acutian );
                            break;
                        case RaceType.Andor:
                            Achievement.ImmediatelyMarkComplete( AchievementType.WinWithOnlyOneLiving_Andor );
                            break;
                        case RaceType.Boarine:
                            Achievement.ImmediatelyMarkComplete( AchievementType.WinWithOnlyOneLiving_Boarine );
                            break;
                        case RaceType.Burlust:
                            Achievement.ImmediatelyMarkComplete( AchievementType.WinWithOnlyOneLiving_Burlust );
                            break;
                        case RaceType.Evuck:
                            Achievement.ImmediatelyMarkComplete( AchievementType.WinWithOnlyOneLiving_Evuck );
                            break;
                        case RaceType.Peltian:
                            Achievement.ImmediatelyMarkComplete( AchievementType.WinWithOnlyOneLiving_Peltian );
                            break;
                        case RaceType.Skylaxian:
                            Achievement.ImmediatelyMarkComplete( AchievementType.WinWithOnlyOneLiving_Skylaxian );
                            break;
                        case RaceType.Thoraxian:
                            Achievement.ImmediatelyMarkComplete( AchievementType.WinWithOnlyOneLiving_Thoraxian );
                            break;
                    }
                    // Leaves the loop after the first match, so at most one race award is granted.
                    break;
                }
            }

        }

        if ( !lacksLow )
            Achievement.ImmediatelyMarkComplete( AchievementType.WinWithAcutiansBurlustsThoraxianInFederations );

        if ( !lacksHigh )
            Achievement.ImmediatelyMarkComplete( AchievementType.WinWithSkylaxiansAndorsPeltiansInFederation );

        // Eight or more survivors request both the federation award and the tech-race all-races
        // award. The tech-race award still needs a TechRace game to pass MarkComplete.
        if ( playerAliveCount >= 8 )
        {
            Achievement.ImmediatelyMarkComplete( AchievementType.FullFederationWin );
            Achievement.ImmediatelyMarkComplete( AchievementType.WinTechRaceAllEightRaces );
        }

        // Both influence checks compare against all survivors. Example: three survivors that all
        // have negative influence give lowFriendlyCount 3, which grants NegativeInfluence. A
        // single survivor with zero influence fails both checks, and with no survivors both counts
        // are zero, so both awards are requested.
        if ( playerAliveCount == lowFriendlyCount )
            Achievement.ImmediatelyMarkComplete( AchievementType.NegativeInfluence );

        if ( playerAliveCount == highFriendlyCount )
            Achievement.ImmediatelyMarkComplete( AchievementType.PositiveInfluence );
        #endregion

        #region count nodes
        int majorAlive = 0;
        int playerOutpost = 0;
        int aIOutpost = 0;
        // Derelict nodes are skipped entirely, so they count neither as intact planets nor as
        // outposts.
        for ( int i = 0; i < World.Instance.AllMetaMapNodes.Count; i++ )
        {
            MetaMapNode node = World.Instance.AllMetaMapNodes[ i ];
            if ( node.IsDerelict )
                continue;
            if ( node.TypeData.IsMajorDockableNode )
                majorAlive++;

            if ( node.TypeData.IsOutpost )
            {
                // Any outpost for which GetIsPlayerOwned(true) is false, owned or not, is counted
                // in aIOutpost.
                if ( node.GetIsPlayerOwned( true ) )
                    playerOutpost++;
                else
                    aIOutpost++;
            }
        }

        // Example: three non-derelict major dockable nodes give majorAlive 3, which requests all
        // three mode variants.
        if ( majorAlive <= 4 )
        {
            Achievement.ImmediatelyMarkComplete( AchievementType.WinWithNoMoreThan4PlanetsIntact );
            Achievement.ImmediatelyMarkComplete( AchievementType.WinWithNoMoreThan4PlanetsIntact_Betrayal );
            Achievement.ImmediatelyMarkComplete( AchievementType.WinWithNoMoreThan4PlanetsIntact_Invasion );
        }

        // Needs at least one player outpost, so a map with no outposts at all does not qualify.
        if ( playerOutpost > 0 && aIOutpost == 0 )
            Achievement.ImmediatelyMarkComplete( AchievementType.AllOutposts );

        // Both conditions are needed: the empire flag and at least one pirate base.
        if ( World.Instance.PirateEmpireExists && World.Instance.PirateBases.Count > 0 ) //these pirates are special base types, rather than portal types, if present
            Achievement.ImmediatelyMarkComplete( AchievementType.WinGameWithPirateEmpire );

        #endregion

        #region contract and options
        #region FPs
        // Each flag records whether any contract in its category was attempted at all. The
        // matching award is granted only when the flag stays false.
        bool attemptedFP_FriendlyActions = false;
        bool attemptedFP_PlanetaryAdvice = false;
        bool attemptedFP_AFA = false;

        //loop through the individual contract types
        for ( ContractType cont = ContractType.SurpriseAttackFleet; cont < ContractType.Length; cont++ )
        {
            // Types with no attempts cannot set a flag, so they are skipped. The loop starts at
            // SurpriseAttackFleet, so contract types ordered before it are never examined.
            if ( World.Instance.InGameStatistics.ContractsAttemptedByType[ cont ] <= 0 )
                continue; //no events, skip this

            //note that we do not check to see if the fp was won; just the attempt
            if ( cont.GetData().Division == ContractDivision.AssistLocals )
                attemptedFP_FriendlyActions = true;
            if ( cont.GetData().SortAndDisplay == ContractSortAndDisplayCategory.Political_PlanetaryAdvice )
                attemptedFP_PlanetaryAdvice = true;
            if ( cont.GetData().SortAndDisplay == ContractSortAndDisplayCategory.Political_AFA )
                attemptedFP_AFA = true;

            //attacks on the AFA also count
            switch ( cont )
            {
                // These three types count as AFA attempts whatever their display category is.
                case ContractType.AttackAFAOnFederationPlanet:
                case ContractType.AttackAFAOnNonFederationPlanet:
                case ContractType.ActualFight_AttackAFA:
                    attemptedFP_AFA = true;
                    break;
            }
        }

        if ( !attemptedFP_FriendlyActions )
            Achievement.ImmediatelyMarkComplete( AchievementType.NoFriendlyActions );
        if ( !attemptedFP_PlanetaryAdvice )
            Achievement.ImmediatelyMarkComplete( AchievementType.NoPlanetaryAdvice );
        if ( !attemptedFP_AFA )
            Achievement.ImmediatelyMarkComplete( AchievementType.NoAFASupression );

        // Wins of the two spacefaring contract types are summed. For example, 4 deliveries plus 3
        // quest completions reach 7.
        if ( World.Instance.InGameStatistics.ContractsWonByType[ ContractType.DeliverSpacefaringTech ] + World.Instance.InGameStatistics.ContractsWonByType[ ContractType.Quest_SpacefaringThroughDestruction ] >= 7 )
            Achievement.ImmediatelyMarkComplete( AchievementType.WinAfterBringingSpacefaringTo7Races );

        // Counts an attempt, not a success.
        if ( World.Instance.InGameStatistics.ContractsAttemptedByType[ ContractType.LaunchPlanetcrackerAtPlanet ] > 0 )
            Achievement.ImmediatelyMarkComplete( AchievementType.WinWithAcutianPlanetCrackers );
        #endregion

        // Granted only when the statistic shows no Hydral tech was unlocked after the game
        // started.
        if ( World.Instance.InGameStatistics.UnlockedHydralTechAfterGameStart == false )
            Achievement.ImmediatelyMarkComplete( AchievementType.NoUnlockingAblities );

        #region alliances
        // Skips Federation and walks every other alliance type below Length. TheBetrayed needs
        // at least two race pairs ever formed. The other listed alliances need one. Alliances
        // missing from the inner switch grant nothing.
        for ( AllianceType alliance = AllianceType.Federation + 1; alliance < AllianceType.Length; alliance++ )
        {
            if ( alliance == AllianceType.Federation )
                continue;

            switch ( alliance )
            {
                case AllianceType.TheBetrayed:
                    if ( World.Instance.InGameStatistics.AllianceRacePairsThatEverOccurred[ alliance ].Count >= 2 )
                    {
                        Achievement.ImmediatelyMarkComplete( AchievementType.TwoJoinedTheBetrayed );
                    }
                    break;
                default:
                    if ( World.Instance.InGameStatistics.AllianceRacePairsThatEverOccurred[ alliance ].Count > 0 )
                    {
                        // Alliance names and achievement names do not always match, for example
                        // SocietyOfGentlepersons maps to SOGPFormed, so each pairing is spelled
                        // out.
                        switch ( alliance )
                        {
                            case AllianceType.FearEmpire:
                                Achievement.ImmediatelyMarkComplete( AchievementType.FearEmpire );
                                break;
                            case AllianceType.SolarAxisPact:
                                Achievement.ImmediatelyMarkComplete( AchievementType.SolarAxisPact );
                                break;
                            case AllianceType.ThoraxianProtectorate:
                                Achievement.ImmediatelyMarkComplete( AchievementType.ThoraxianProtectorate );
                                break;
                            case AllianceType.TrifectaOfSuperiority:
                                Achievement.ImmediatelyMarkComplete( AchievementType.TrifectaOfSuperiority );
                                break;
                            case AllianceType.UnionOfIndependentStates:
                                Achievement.ImmediatelyMarkComplete( AchievementType.UnionOfIndependentStates );
                                break;
                            case AllianceType.PerfectUtopia:
                                Achievement.ImmediatelyMarkComplete( AchievementType.PerfectUtopiaFormed );
                                break;
                            case AllianceType.SocietyOfGentlepersons:
                                Achievement.ImmediatelyMarkComplete( AchievementType.SOGPFormed );
                                break;
                            case AllianceType.Technocracy:
                                Achievement.ImmediatelyMarkComplete( AchievementType.TechnocracyFormed );
                                break;
                        }
                        break;
                    }
                    break;
            }
        }
        #endregion
        // These statistics flags are read from the current game's statistics. Each award needs its
        // event never to have happened.
        if ( !World.Instance.InGameStatistics.PirateBaseWasDestroyed )
            Achievement.ImmediatelyMarkComplete( AchievementType.WinGameWithoutDestroyingAnyPirateBases );

        if ( !World.Instance.InGameStatistics.PlanetEverChangedHands )
            Achievement.ImmediatelyMarkComplete( AchievementType.NoPlanetExchanges );

        if ( !World.Instance.InGameStatistics.LostAContract )
            Achievement.ImmediatelyMarkComplete( AchievementType.NoFailedContracts );

        // Keyed on World.Instance.PlayerRace rather than on which races survived. A value outside
        // the eight listed races grants nothing.
        switch ( World.Instance.PlayerRace )
        {
            case RaceType.Acutian:
                Achievement.ImmediatelyMarkComplete( AchievementType.WinAfterStartingWith_Acutian );
                break;
            case RaceType.Andor:
                Achievement.ImmediatelyMarkComplete( AchievementType.WinAfterStartingWith_Andor );
                break;
            case RaceType.Boarine:
                Achievement.ImmediatelyMarkComplete( AchievementType.WinAfterStartingWith_Boarine );
                break;
            case RaceType.Burlust:
                Achievement.ImmediatelyMarkComplete( AchievementType.WinAfterStartingWith_Burlust );
                break;
            case RaceType.Evuck:
                Achievement.ImmediatelyMarkComplete( AchievementType.WinAfterStartingWith_Evuck );
                break;
            case RaceType.Peltian:
                Achievement.ImmediatelyMarkComplete( AchievementType.WinAfterStartingWith_Peltian );
                break;
            case RaceType.Skylaxian:
                Achievement.ImmediatelyMarkComplete( AchievementType.WinAfterStartingWith_Skylaxian );
                break;
            case RaceType.Thoraxian:
                Achievement.ImmediatelyMarkComplete( AchievementType.WinAfterStartingWith_Thoraxian );
                break;
        }

        #region exp 1
        // Each limit is checked separately, so a low peak grants every larger limit too. For
        // example, a peak of 5 armadas grants the 6, 8 and 10 awards but not the 4 award.
        if ( World.Instance.InGameStatistics.MostArmadasControlledByPlayer <= 4 )
            Achievement.ImmediatelyMarkComplete( AchievementType.WinBetrayalWhileNotControllingMoreThanXArmadas_4 );
        if ( World.Instance.InGameStatistics.MostArmadasControlledByPlayer <= 6 )
            Achievement.ImmediatelyMarkComplete( AchievementType.WinBetrayalWhileNotControllingMoreThanXArmadas_6 );
        if ( World.Instance.InGameStatistics.MostArmadasControlledByPlayer <= 8 )
            Achievement.ImmediatelyMarkComplete( AchievementType.WinBetrayalWhileNotControllingMoreThanXArmadas_8 );
        if ( World.Instance.InGameStatistics.MostArmadasControlledByPlayer <= 10 )
            Achievement.ImmediatelyMarkComplete( AchievementType.WinBetrayalWhileNotControllingMoreThanXArmadas_10 );
        if ( !World.Instance.InGameStatistics.DidPlayerLoseAnyPlanets )
            Achievement.ImmediatelyMarkComplete( AchievementType.WinBetrayalWhileNotLosingAnyPlanets );
        // The outposts award also requires no planet losses, so earning it implies the planets
        // award.
        if ( !World.Instance.InGameStatistics.DidPlayerLoseAnyPlanets && !World.Instance.InGameStatistics.DidPlayerLoseAnyOutposts )
            Achievement.ImmediatelyMarkComplete( AchievementType.WinBetrayalWhileNotLosingAnyOutposts );
        if ( !World.Instance.InGameStatistics.DidPlayerUseCreditsToCreateOrUpgradeArmadas )
            Achievement.ImmediatelyMarkComplete( AchievementType.WinBetrayalWhileNotUsingCreditsToCreateOrUpgradeArmadas );
        if ( !World.Instance.InGameStatistics.DidObscuraCapturePlanet )
            Achievement.ImmediatelyMarkComplete( AchievementType.WinInvasionWithoutObscuraCapturingPlanet );
        // Like the player-loss pair above, the outpost variant also requires that Obscura captured
        // no planet.
        if ( !World.Instance.InGameStatistics.DidObscuraCapturePlanet && !World.Instance.InGameStatistics.DidObscuraCaptureOutpost )
            Achievement.ImmediatelyMarkComplete( AchievementType.WinInvasionWithoutObscuraCapturingOutpost );
        // Obscura thresholds run the other way. A peak of 5 planets grants only the 4 award, and 6
        // or more grants both.
        if ( World.Instance.InGameStatistics.MostPlanetsControlledByObscura >= 4 )
            Achievement.ImmediatelyMarkComplete( AchievementType.WinInvasionWhenObscuraHadReachedXPlanets_4 );
        if ( World.Instance.InGameStatistics.MostPlanetsControlledByObscura >= 6 )
            Achievement.ImmediatelyMarkComplete( AchievementType.WinInvasionWhenObscuraHadReachedXPlanets_6 );

        #endregion
        #region exp 2
        // Eight or more Hydral tech items found in this game qualify.
        if ( World.Instance.InGameStatistics.HydralTechItemsFound >= 8 )
            Achievement.ImmediatelyMarkComplete( AchievementType.FindEightHydralTechs );

        #region exp 2 tech win
        // Requested on every win. Its mode list lets it count only in TechRace games.
        Achievement.ImmediatelyMarkComplete( AchievementType.WinTechRace );
        int techKnown = 0;
        int techNeeded = 0;
        for ( int i = 0; i < World.Instance.Races.Count; i++ )
        {
            RaceState race = World.Instance.Races[ i ];
            // Skips races of type None and races failing GetIsStillAlive(true). Any remaining race
            // whose known count reaches its needed count requests the tie award, for example 10
            // known of 10 needed. Both counts are overwritten on each pass.
            if ( race.TypeData.Type == RaceType.None )
                continue;
            if ( !race.GetIsStillAlive( true ) )
                continue;
            techKnown = race.GetTechnologyKnownCount_ForTechRace_EXP2();
            techNeeded = race.GetTechnologyNeededCount_ForTechRace_EXP2();
            if ( techKnown >= techNeeded )
            {
                Achievement.ImmediatelyMarkComplete( AchievementType.WinTechRaceInTie );
            }
        }

        #endregion

        #endregion

        #endregion

        #endregion

        //save it
        Game.Instance.GameSettings.SaveToDisk();
    }
    #endregion
    #endregion
}
