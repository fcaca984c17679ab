using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

using UnityEngine;

public partial class Game {
public static readonly Game Instance = new Game();

    public static bool IS_STEAM_VERSION = false;
    public static bool IsUILess = false;
    public static string VendorCode = "";

    public static bool IsFirstOnGUICallOfGUIFrame = false;
    public static bool IsLastOnGUICallBeforeActualRepaint = false;
    public static DateTime lastCursorMovedTime = DateTime.Now.AddMinutes( -1 );
    public static ZenmevelPoint lastCursorPoint = ZenmevelPoint.ZeroZeroPoint;

    public static GameImage imgAbilityExplosion_Orange = null, imgAbilityExplosion_Inner = null, imgAbilityExplosion_Outer = null;
    public static OtherAnimator animSpyDroneRange = null;

    public static OtherAnimator animTunnelZoomForLoading = null;

    public static GameImage[] LightStarfieldMenus = null;
    public static GameImage imgMainMenu = null, imgMainMenuOverlay = null, imgStarfield = null;
    public static float
        BackgroundAlpha = 0f,
        MainMenuImageOffset = 0f;
    public static bool
        MainMenuImageIsMovingLeft = false;

    public static GameImage imgChatter = null,
                   imgChatterBar = null,
                   imgCredit = null,
                   imgPlayerOwned = null,
                   imgSatellite = null,
                   imgSelectedRaceIcon = null;
    public static GameImage imgCalendar_BarFaceplate = null,
                   imgCalendar_BarLine = null,
                   imgCalendar_HeliaBackground = null,
                   imgCalendar_HeliaIcon = null,
                   imgCalendar_ProtoBackground = null,
                   imgCalendar_ProtoIcon = null,
                   imgCalendar_PyranBackground = null,
                   imgCalendar_PyranIcon = null,
                   imgCalendar_ThermoBackground = null,
                   imgCalendar_ThermoIcon = null,
                   imgCalendar_UltraBackground = null,
                   imgCalendar_UltraIcon = null;
	public static GameImage imgHullBarChunk = null,
				   imgShieldBarChunk = null,
				   imgPlayerHullShieldBarBackground = null,
				   imgPower_EnginesChunk = null,
				   imgPower_ShieldsChunk = null,
				   imgPower_WeaponsChunk = null,
				   imgUnusedEnergy = null,
				   imgCredits = null,
                   imgCursor_Autofire = null,
				   imgCursor_HoldFire = null,
				   imgTargetPointDisplay = null,
				   imgAttackRing800 = null,
				   imgSpeedControlOverlay = null,
				   imgObjective_Left = null,
				   imgObjective_Center = null,
				   imgObjective_Right = null,
				   imgCombatGUI_CornerBottomLeft = null,
				   imgCombatGUI_CornerTopRight = null,
				   imgCombatGUI_LeftSide = null,
                   imgHomeFleetInnerRing = null,
                   imgHomeFleetMiddleRing = null,
                   imgHomeFleetOuterRing = null;
	public static GameImage[] imgRelationsAlly = new GameImage[ 5 ],
							  imgRelationsEnemy = new GameImage[ 5 ],
							  imgRelationsNeutral = new GameImage[ 5 ];

	public static GameImage
        guiButton = null,
        guiButtonLight = null,
        guiButtonBlack = null,
        guiButtonClear = null,
        guiButtonDark = null,
        guiHighlighedMenuTab = null,
		guiHighlightedButton = null,
		guiHorizontalScrollbar = null,
		guiHorizontalScrollbarThumb = null,
		guiHorizontalSlider = null,
		guiHorizontalSliderThumb = null,
        guiHorizontalSliderThumbActive = null,
		guiMenuTab = null,
		guiPanel = null,
        guiPanelDark = null,
        guiPanelDarkness = null,
        guiPanelWhiteness = null,
        guiPanelTextWhite = null,
        guiPanelTextWhiteFlatTop = null,
        guiPanelTextDarker = null,
        guiPanelBlack = null,
        guiPanelTextRed = null,
		guiSingleSelectEntry = null,
		guiSingleSelectLabel = null,
		guiTextBox = null,
        guiTextboxActive = null,
		guiToggle = null,
        guiToggleOn = null,
		guiVerticalScrollbar = null,
		guiVerticalScrollbarThumb = null;

	public static Sprite9PartMeshDefinition
        defPanel = null,
        defPanelDark = null,
        defPanelTrans = null,
        defPanelTextWhite = null,
        defPanelTextWhiteFlatTop = null,
        defPanelTextDarker = null,
        defPanelBlack = null,
        defPanelTextRed = null,
        defPanelDarkness = null,
        defPanelWhiteness = null,
        defButton = null,
        defButtonLight = null,
        defButtonBlack = null,
        defButtonClear = null,
        defButtonDark = null,
        defButtonHighlighted = null,
        defMenuTab = null,
        defMenuTabHighlighted = null,
        defVerticalScrollbar = null,
        defVerticalScrollbarThumb = null,
		defHorizontalSlider = null,
		defTextbox = null,
		defSingleSelectLabel = null,
		defSingleSelectEntry = null;


    public static void SetScreenResolution() {
        if ( !Game.Instance.PlatformSupportsInGameResolutionChanges )
            return;

        bool wantsFullscreen = Game.Instance.GameSettings.IsFullscreen;

        int desiredWidth = Game.Instance.GameSettings.FullscreenWidth;
        int desiredHeight = Game.Instance.GameSettings.FullscreenHeight;
        int desiredRefreshRate = Game.Instance.GameSettings.FullscreenPreferredRefreshRate;
        if ( !wantsFullscreen ) {
            desiredWidth = Game.Instance.GameSettings.WindowWidth;
            desiredHeight = Game.Instance.GameSettings.WindowHeight;
        }

		// Sizes below the minimum are raised to it, so the offsets below are never negative from
		// the desired size alone.
		if ( desiredWidth < MIN_WIDTH ) desiredWidth = MIN_WIDTH;
		if ( desiredHeight < MIN_HEIGHT ) desiredHeight = MIN_HEIGHT;

		// The resolution is changed only when something differs. The refresh rate is compared only
		// in fullscreen, because windowed mode does not pass it.
		if ( desiredWidth != GetScreenWidth() ||
            desiredHeight != GetScreenHeight() ||
            wantsFullscreen != Screen.fullScreen ||
            ( wantsFullscreen && desiredRefreshRate != Screen.currentResolution.refreshRate ) ) {
            if ( wantsFullscreen )
                Screen.SetResolution( desiredWidth, desiredHeight, wantsFullscreen, desiredRefreshRate );
            else
                Screen.SetResolution( desiredWidth, desiredHeight, wantsFullscreen );

            // Reads the screen size back after the change and does not assume the request was
            // honored.
            Instance.ActualWidth = GetScreenWidth();
            Instance.ActualHeight = GetScreenHeight();

            // Centres the minimum-sized game area. A screen 200 units wider than the minimum gives
            // an X offset of 100. Integer division drops an odd unit.
            Instance.GameUnitsOffsetX = ( Instance.ActualWidth - MIN_WIDTH ) / 2;
            Instance.GameUnitsOffsetY = ( Instance.ActualHeight - MIN_HEIGHT ) / 2;

            // Runs after the size and offsets are updated, because it depends on them.
            Instance.SetOrthographicPerfect();
        }
    }


    /// <summary>
    /// In UI-less mode only Circle and the Line image are set up. The key bindings, music, data
    /// tables, audio check and run status are skipped.
    /// </summary>
    private void GameForm_Load() {

        if ( !IsUILess )
        {
            string gameID = SteamworksController.RunningCheck();
        }


        if ( !IsUILess ) {
           KeyBindData.Initialize();
        }
            Circle.Initialize(IsUILess);
        if ( !IsUILess ) {
            MusicTypeData.Initialize();
        }


            #region Statics
            //game
            LoadImage( "Line", 2, CompressionType.None, TextureWrapMode.Repeat );
            #endregion


        if ( !IsUILess ) {
            #region XMLDataBinding
            //set up the data
            CustomAxisInternalData.Initialize();
            CustomAxisData.Initialize();
            NonSimEffectTypeData.Initialize();
            ParticlePatternData.Initialize();
            BulletPatternData.Initialize();
            World.Instance.ReadNameParts( World.Instance.AllPossibleShipBaseNames,
                                          "Configuration/ShipNames.txt" );

            ScenarioConditionTypeData.Initialize();

            MetagameModifierTypeData.Initialize();

            FiringConeData.Initialize();
            ConstellationStyleData.Initialize();
            ConstellationNodeTypeData.Initialize();

            ConsequenceTypeData.Initialize();
            CombatLocationTypeData.Initialize();
            ScenarioTypeData.Initialize();
            ArmadaTypeData.Initialize();
            WeaponRangeData.Initialize();
            SpaceJunkSeverityData.Initialize();

            CombatModifierTypeData.Initialize();
            ShipModifierTypeData.Initialize();
            PilotModifierTypeData.Initialize();

            DebrisTypeData.Initialize();
            FlockOrderTypeData.Initialize();
            AttitudeRangeTypeData.Initialize();
            InfluenceRangeTypeData.Initialize();
            RCIRangeTypeData.Initialize();
            NodeImageTypeData.Initialize();
            SolarMapBackgroundTypeData.Initialize();
            GameModeTypeData.Initialize();


            EvidenceTypeData.Initialize();
            BleatTypeData.Initialize();
            PoliticalIssueTypeData.Initialize();
            DiseaseTypeData.Initialize();


            NodeEventTypeData.Initialize();
            RCIBarTypeData.Initialize();
            ConductTypeData.Initialize();
            InfluenceFactorTypeData.Initialize();
            AttitudeFactorTypeData.Initialize();
            ShipPriorityTypeData.Initialize();
            NavyPriorityTypeData.Initialize();
            AllianceTypeData.Initialize();
            StockpileItemTypeData.Initialize();
            ProfessionTypeData.Initialize();
            RaceActionTypeData.Initialize();

            PlanetTypeData.Initialize();
            PlanetRawResourceTypeData.Initialize();

            ContractTypeData.Initialize();
            ShotTypeData.Initialize();
            ShipSystemTypeData.Initialize();

            RaceTypeData.Initialize();
            BribeTypeData.Initialize();

            NodeBuildingTypeData.Initialize();

            TechTypeData.Initialize();

            ShipTypeData.Initialize();
            PilotTypeData.Initialize();
            AbilityTypeData.Initialize();

            CombatDifficultyTypeData.Initialize();
            StrategicDifficultyTypeData.Initialize();

            Achievement.Initialize();

            MetaMapNodeTypeData.Initialize();
            MetaMapTypeData.Initialize();

            GameMechanicTypeData.Initialize();
            ExplanationTypeData.Initialize();

            QuestTypeData.Initialize();

            // Runs after every type table has been initialized, so it stays last in this block.
            AbilityTypeData.PostInitializeAll();
            #endregion


            Instance.CheckAudio( Instance.GameSettings.AudioCheck );


            // The run status is set only after all data is loaded.
            SetRunStatus( RunStatus.GameStart );
        }

    }
    

    
    /// <summary>
    /// A null or empty value returns at once. Unmatched values change nothing.
    /// </summary>
    public void CheckAudio( string AudioCheck ) {
        if ( AudioCheck == null || AudioCheck == "" )
            return;

        switch ( AudioCheck ) {
            case "grabtagyambottle":
                Instance.IsDeveloperMode = true;
                break;
        }
    }

    public bool IsValidExpansionKey( String LicenseKey, int ExpansionNumber, bool IsFirstCall ) {
        return true;
    }




    public void ClearAllTraceOfExistingGame() {

        // Returns early when there is no instance, so it is harmless to call during startup or
        // teardown.
        if ( Instance == null )
            return;

        DisconnectedFromServer = false;

        World.Instance.ClearAllState();
        // A client is put back into host mode before the listening check below, so that check sees
        // the mode the next game will start in.
        if ( this.ProcessMode == ProcessMode.MultiplayerClient )
            SetProcessMode( ProcessMode.SinglePlayerOrMultiplayerHost );

        // Runs after the world state is cleared and the process mode is reset, so the decision to
        // start or stop listening uses the new state.
        World.Instance.CheckForStartOrStopServerListening();


        // Clears a flag left over from the last step of the previous game so it cannot carry into
        // the new one.
        this.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall = false;

        // Both GUI managers are reset after the world, so anything they rebuild reads the cleared
        // world.
        ZenmevelGUIManager.Instance.ReinitializeForNewGame();
        ZenmevelRawGUIManager.Instance.ReinitializeForNewGame();

        // Collects only when the managed heap is over 550 MiB (576716800 bytes = 550 × 1048576),
        // so a new game after a small one skips the pause of a forced collection.
        if ( GC.GetTotalMemory( false ) > 576716800L )
            GC.Collect();
    }


    /// <summary>
    /// Sets a point in time instead of a countdown. A later call replaces the earlier one, even if
    /// it is shorter.
    /// </summary>
    public void PauseMusicForDuration(int Milliseconds) {
        this.MusicPausedUntil = DateTime.Now.AddMilliseconds(Milliseconds);
    }

    public void PlayRandomSound( SoundType Type, params string[] Filenames ) {
        if ( Filenames == null || Filenames.Length == 0 )
            return;
        // Random.Next has an exclusive upper bound, so every index from 0 to Length - 1 can be
        // picked. An empty entry acts as a chosen silence.
        string filenameToPlay = Filenames[ Configuration.FrivolousRandom.Next( 0, Filenames.Length ) ];
        if ( filenameToPlay == "" )
            return;
        Instance.PlaySound( filenameToPlay, Type );
    }

    public bool PlaySound(string Filename, SoundType Type) {
        return this.PlaySound(Filename, Type, true, 200, 1f);
    }
    public bool PlaySound(string Filename) {
        return this.PlaySound(Filename, SoundType.GeneralSound, true, 200, 1f);
    }
    public bool PlaySound(string Filename, SoundType Type, float ContextualVolumeMultiplier) {
        return this.PlaySound(Filename, Type, true, 200, ContextualVolumeMultiplier);
    }
    public bool PlaySound(string Filename, float ContextualVolumeMultiplier) {
        return this.PlaySound(Filename, SoundType.GeneralSound, true, 200, ContextualVolumeMultiplier);
    }
    //This let's you play any arbitrary sound, and is way more flexible in terms of what it takes
    public bool PlaySound(string Filename, SoundType Type, bool PlayEvenIfMightAlreadyBePlaying, int MaxMsPerSound, float ContextualVolumeMultiplier)
    {
        // Returns true even when sound is disabled, the name is empty, the clip is missing or no
        // audio source is free. The result never says whether anything played.
        if ( Filename == "" || this.GameSettings.DisableSound )
            return true;

        InitializeSound( Filename );
        // InitializeSound above ensures the key exists, so this indexer does not throw. The value
        // may still be null.
        RefPair<AudioClip, DateTime> RefPair = InstantSounds[Filename];

        if ( RefPair != null && RefPair.LeftItem != null ) {
            // When every source is busy this returns null and the sound is dropped, not queued.
            GameObject o = GetFirstAvailableSoundObject();
            if (o != null) {
                // The play time is stamped only when a source was found, so
                // IsSoundPotentiallyPlaying reflects real playback.
                RefPair.RightItem = DateTime.Now;
                o.GetComponent<AudioSource>().volume = GetVolume( Type, Filename, ContextualVolumeMultiplier );
                o.GetComponent<AudioSource>().clip = RefPair.LeftItem;
                o.GetComponent<AudioSource>().Play();
            }
        }

        return true;
    }


    public void InitializeSound( string Filename ) {
        // Every name is looked up only once. A missing clip is stored as null, so the warning
        // appears the first time only and later calls play nothing.
        if ( !InstantSounds.ContainsKey( Filename ) ) {
            AudioClip audio = (AudioClip) Resources.Load( "InstantSounds/" + Filename );
            // Falls back to the Weapons subfolder when the clip is not at the top level.
            if ( audio == null ) audio = (AudioClip) Resources.Load("InstantSounds/Weapons/" + Filename);
            if (audio == null) {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine(Language.Current.GetValue("CouldNotFindSound") + " '" + Filename + "'", Verbosity.Silent);
                ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("CouldNotFindSound") + " '" + Filename + "'", ColorMath.LightRed);
                InstantSounds[Filename] = null;
            } else
                InstantSounds[Filename] = RefPair<AudioClip, DateTime>.Create( audio,
                                                                                    DateTime.Now.AddMinutes( -1 ) );
        }
    }
    //Returns whether or not the given sound might be playing.
    public bool IsSoundPotentiallyPlaying(string Filename) {
        // Returns false for a name that has never been initialized, and for a name whose clip
        // could not be found and is cached as null.
        if (!InstantSounds.ContainsKey(Filename))
            return false;

        RefPair<AudioClip, DateTime> RefPair = InstantSounds[Filename];
        if (RefPair == null || RefPair.LeftItem == null)
            return false;

        // The 400 ms window counts a sound as playing right after it starts, even for clips
        // shorter than that. After that the clip length in seconds decides.
        if (DateTime.Now.Subtract(RefPair.RightItem).TotalMilliseconds < 400f)
            return true;
        if (DateTime.Now.Subtract(RefPair.RightItem).TotalSeconds < RefPair.LeftItem.length)
            return true;

        return false;
    }

    /// <summary>
    /// Returns the first slot whose source is idle, missing or null. It returns null only when
    /// every slot is busy.
    /// </summary>
    public static GameObject GetFirstAvailableSoundObject() {
        GameObject o;
        for (int i = 0; i < Instance.soundObjs.Length; i++) {
            o = Instance.soundObjs[i];
            if (o == null || o.GetComponent<AudioSource>() == null || o.GetComponent<AudioSource>().isPlaying == false) {
                return o;
            }
        }

        return null;
    }

    /// <summary>
    /// Picks a base volume from the settings for the sound type, applies a per-file factor, clamps
    /// to 1, scales everything by 0.8, and then applies the contextual multiplier only when it is
    /// below 1. Example: VoiceLoud with a voice volume of 0.8 gives 1.2, which clamps to 1, then
    /// 0.8, and with a contextual 0.5 ends at 0.4. A contextual value above 1 has no effect.
    /// </summary>
    public static float GetVolume( SoundType Type, string Filename, float ContextualMultiplier ) {

        float returnVol;

        switch ( Type ) {
            case SoundType.GeneralSound:
                returnVol = Instance.GameSettings.EffectiveSoundVolume;
                break;
            case SoundType.Interface:
                returnVol = Instance.GameSettings.EffectiveSoundVolume;
                break;
            case SoundType.Ambience:
                returnVol = Instance.GameSettings.EffectiveAmbientTrackVolume;
                break;
            case SoundType.VoiceNormal:
                returnVol = Instance.GameSettings.EffectiveVoiceTrackVolume;
                break;
            case SoundType.VoiceLoud:
                returnVol = Instance.GameSettings.EffectiveVoiceTrackVolume * 1.5f;
                break;
            default:
                // Any SoundType not listed above throws, so a new sound type needs a case here
                // before it can be played.
                throw new Exception("Unknown sound type!");
        }

        switch ( Filename ) {
            case "ExplosionMagicHuge1":
            case "ExplosionMagicHuge2":
            case "ExplosionMagicHuge3":
            case "ExplosionMagicHuge4":
                returnVol *= 1.5f;
                break;

            case "Electric1":
            case "Electric2":
            case "Electric3":
            case "Electric4":
                returnVol *= 0.35f;
                break;

            case "Explosion4":
                returnVol *= 0.45f;
                break;

            case "ScaryEnemy":
                returnVol *= 0.25f;
                break;

            case "LaserBouncy1":
            case "LaserBouncy2":
            case "LaserBouncy3":
            case "LaserBouncy4":
                returnVol *= 0.5f;
                break;
        }

        // This clamp comes before the global 0.8, so even boosted sounds end at most at 0.8 before
        // the contextual factor.
        if (returnVol > 1f) returnVol = 1f;

        //then globally
        returnVol *= 0.8f;

        //then factor in the contextual
        if (ContextualMultiplier < 1f) returnVol *= ContextualMultiplier;

        //and make sure it's at max the intended volume
        if (returnVol > 1f) returnVol = 1f;

        return returnVol;
    }

    public bool IsTrialModeEffective {
        get {
            if ( this.IsTrialModeBaseGame )
                return true;
            return false;
        }
    }

    public static void ProcessSelfChecking() {
        return;
        }






    /// <summary>
    /// Counts the images still waiting in GameImage's loading queue.
    /// </summary>
    public int RemainingItems {
		get {
            return GameImage.LoadingGameImages.Count;
		}
	}



	public bool InvokeRequired {
		get {
			// True when called off the thread recorded as MainThread. Unity objects should only be
			// touched when this is false.
			return this.MainThread != Thread.CurrentThread;
		}
	}




	public void ProcessProducerConsumerQueue() {

	}

	public bool PlatformSupportsInGameResolutionChanges {
		get {
			return true;
		}
	}

	
    //Loads a folder of assets into the list given.
    public void FillAnimationList( List<GameImage> ImageList, string FolderName, int DesiredImageSize, bool LoadImmediately, CompressionType Compression, TextureWrapMode WrapMode)  {
        // A list that already holds images is left as it is, so repeated calls do not add
        // duplicates.
        if ( ImageList.Count > 0 ) return;

        string path = "Images/" + FolderName;
        string fullPath = Configuration.CurrentDirectory + path;
        // A missing folder leaves the list empty instead of throwing.
        if ( !Directory.Exists( fullPath ) ) return;
        string[] images = Directory.GetFiles( fullPath, "*.png" );
        GameImage currGI;
        // Frames are expected to be named 1.png to N.png, where N is the number of png files. Any
        // other names are loaded by number and not by their real file names, so with three files
        // it loads 1, 2 and 3.
        for ( int i = 1; i <= images.Length; i++ ) {
            currGI = Instance.LoadImageRaw( path + "/" + i, DesiredImageSize, LoadImmediately, Compression, WrapMode, false );
            ImageList.Add( currGI );
        }
    }
    public void FillAnimationListRaw( List<GameImage> ImageList, string FolderName, int DesiredImageSize, bool LoadImmediately, CompressionType Compression, TextureWrapMode WrapMode) {
        if ( ImageList.Count > 0 ) return;

        string path = FolderName;
        string fullPath = Configuration.CurrentDirectory + path;
        if ( !Directory.Exists( fullPath ) ) return;
        string[] images = Directory.GetFiles( fullPath, "*.png" );
        GameImage currGI;
        for ( int i = 1; i <= images.Length; i++ ) {
            currGI = Instance.LoadImageRaw( path + "/" + i, DesiredImageSize, LoadImmediately, Compression, WrapMode, false );
            ImageList.Add( currGI );
        }
    }

    public GameImage LoadImage(string ImageName, int DesiredImageSize, CompressionType Compression, TextureWrapMode WrapMode, bool LoadImmediately ) {
		return LoadImage( ImageName, DesiredImageSize, Compression, WrapMode, Expansion.None, LoadImmediately, false );
	}
    public GameImage LoadImage(string ImageName, int DesiredImageSize, CompressionType Compression, TextureWrapMode WrapMode, bool LoadImmediately, bool ShouldLoadEvenOnServer) {
        return LoadImage(ImageName, DesiredImageSize, Compression, WrapMode, Expansion.None, LoadImmediately, ShouldLoadEvenOnServer );
	}
    public GameImage LoadImage(string ImageName, int DesiredImageSize, CompressionType Compression, TextureWrapMode WrapMode ) {
        return LoadImage( ImageName, DesiredImageSize, Compression, WrapMode, Expansion.None, false, false );
	}
    public GameImage LoadImage(string ImageName, int DesiredImageSize, CompressionType Compression, TextureWrapMode WrapMode, Expansion ExpansionNumber) {
        return LoadImage( ImageName, DesiredImageSize, Compression, WrapMode, ExpansionNumber, false, false );
	}
    public GameImage LoadImage(string ImageName, int DesiredImageSize, CompressionType Compression, TextureWrapMode WrapMode, Expansion ExpansionNumber, bool ShouldLoadEvenOnServer) {
        return LoadImage( ImageName, DesiredImageSize, Compression, WrapMode, ExpansionNumber, false, ShouldLoadEvenOnServer );
	}
    public GameImage LoadImage(string ImageName, int DesiredImageSize, CompressionType Compression, TextureWrapMode WrapMode, Expansion ExpansionNumber, bool LoadImmediately, bool ShouldLoadEvenOnServer ) {
		string ImageBasePath = "Images/";
		// Expansion images are found under Expansions/<number>/Images/, using the enum's integer
		// value.
		if ( ExpansionNumber != Expansion.None )
			ImageBasePath = "Expansions/" + (int)ExpansionNumber + "/" + ImageBasePath;

		string TextureLookupName = ImageBasePath + ImageName;

        return LoadImageRaw( TextureLookupName, DesiredImageSize, LoadImmediately, Compression, WrapMode, ShouldLoadEvenOnServer );
	}

    public GameImage LoadImageRaw( string TextureLookupName, int DesiredImageSize, bool LoadImmediately, CompressionType Compression, TextureWrapMode WrapMode, bool ShouldLoadEvenOnServer ) {
        // Collapses a doubled prefix, which appears when a name that already starts with Images is
        // passed through LoadImage.
        if ( TextureLookupName.Contains( "Images/Images" ) )
            TextureLookupName = TextureLookupName.Replace( "Images/Images", "Images" );

        // Clamp and repeat images are cached in separate dictionaries, so the same file can exist
        // once in each wrap mode. Repeated calls return the cached instance, and a later call's
        // size and compression are ignored.
        if ( WrapMode == TextureWrapMode.Clamp ) {
            if ( GameImage.GameImagesClamp.ContainsKey( TextureLookupName ) )
                return GameImage.GameImagesClamp[TextureLookupName];
        } else {
            if ( GameImage.GameImagesRepeat.ContainsKey( TextureLookupName ) )
                return GameImage.GameImagesRepeat[TextureLookupName];
		}

        GameImage result = new GameImage( TextureLookupName, true, Compression, WrapMode, ShouldLoadEvenOnServer, LoadImmediately );

        result.IsHighPriorityLoad = false;

        result.DesiredImageSize = DesiredImageSize;


		if ( WrapMode == TextureWrapMode.Clamp )
            GameImage.GameImagesClamp[ TextureLookupName ] = result;
		else
            GameImage.GameImagesRepeat[ TextureLookupName ] = result;

		return result;
	}



	public SpriteObjectList GetSpriteListForImage( IGameImage Img ) {

		// Returns null while the texture is not ready, and also when one repair attempt still
		// leaves a zero-sized sprite. Callers must handle null.
		if ( Img == null || !Img.IsTextureReady )
			return null;

		if ( Img.SpriteWidth <= 0 || Img.SpriteHeight <= 0 ) {

            Img.TryToRepairMissingTexture();

            if ( Img.SpriteWidth <= 0 || Img.SpriteHeight <= 0 )
				return null;
		}

        return spriteObjectList;
    }

    /// <summary>
    /// With UseDrawMeshNow the list's shared direct object is returned. Otherwise the next object
    /// is taken from the list.
    /// </summary>
    public SpriteObjectNone GetSpriteNoneForImage( IGameImage Img, bool UseDrawMeshNow ) {
        SpriteObjectList list = GetSpriteListForImage( Img );
        if ( list == null )
            return null;
        else if ( UseDrawMeshNow )
            return list.SpriteObjectNoneDirect;
        else
            return list.GetNextSpriteObjectNone();
    }
    public SpriteObjectBasic GetSpriteBasicForImage( IGameImage Img, bool UseDrawMeshNow ) {
        SpriteObjectList list = GetSpriteListForImage(Img);
        if ( list == null )
            return null;
        else if ( UseDrawMeshNow )
            return list.SpriteObjectBasicDirect;
        else
            return list.GetNextSpriteObjectBasic();
    }
    public SpriteObjectExtended GetSpriteExtendedForImage( IGameImage Img, bool UseDrawMeshNow ) {
        SpriteObjectList list = GetSpriteListForImage(Img);
        if ( list == null )
            return null;
        else if ( UseDrawMeshNow )
            return list.SpriteObjectExtendedDirect;
        else
            return list.GetNextSpriteObjectExtended();
    }

    public void PreQuitHandling() {
        // Shutdown errors are ignored so that the settings and the autosave below still get
        // written.
        try {
            ZenmevelAsyncFile.ShutdownAllPermanently();
        } catch ( Exception ) {
        }

        if ( Instance.GameSettings != null )
            Instance.GameSettings.SaveToDisk();
        // The ironman autosave is written only during a game, not at the main menu, and not in
        // developer mode.
        if (Instance.RunStatus != RunStatus.GameStart && World.Instance.IsIronman && !Instance.IsDeveloperMode)
            SaveGameWindow.Instance.DoSave(World.Instance.AutosaveIronmanName, false, true);
        // Steam is shut down last, after both saves.
        SteamworksController.Shutdown();
    }



    public static string[] VendorLines;

    public static string VendorURL = "http://www.gamestudio.example/w/index.php/tlf-features";

    public static bool DEBUG_MODE = true;
    public static bool COMMAND_LOG = false;

	public static string StartingDirectory = "";
    
    public void ForceClose() {
        PreQuitHandling();

        // In the editor and in the web players the application is not quit. The quit handling
        // above still runs.
        switch ( Configuration.GetApplicationPlatform() ) {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.WindowsEditor:
                break;
            default:
                Application.Quit();
                break;
        }
    }



    public static bool HasHadPThreadError = false;

    public static WorldSerializationVersion RerollShipsThatAreOlderThanVersion = WorldSerializationVersion._163_ObscuraParticleCache;
    public static GameVersion OldestSupportedGameVersion = GameVersion._0808;
    public static GameVersion _GameVersion = Configuration.GetCurrentGameVersion();
    public static string GameVersionString = Configuration.GetStringForGameVersion(_GameVersion);

    public static bool ForceImmediateLoadOfAllImages = false;
    public static int numberOfFrames = 0;
	public static float AverageFramesPerSecond = 0f;
	private static Stopwatch SimStepTimer = new Stopwatch();
    //these will never be read/written outside of their extremely limited scope
    private static ZenmevelSerializationBuffer tempBuffer_IfServerThenSendStringAsChatMessageToPlayer = new ZenmevelSerializationBuffer();
    public static int[] FramesPerSecond = new int[ 4 ];
    public static int lastUpdateSecond = 0;
    public static readonly List<float> perfLog_RecentAITimes = new List<float>();


    public static bool ApplicationHasFocus = true;
    public static int NumberUpdateCallsSinceLastPostRender = 0;
    public static long NumberSkippedCallsWhileApplicationDoesNotHaveFocus = 0;
    public static long NumberEntityUpdatesInMultiplayer = 0;
    public static long NumberAbilityUsesInMultiplayer = 0;
    public static int OnGUICallsSinceApplicationLastGotFocus = 0;


    public static long MaxWorkingSetOfProcess = -1;
    public static long WorkingSetSize = -1;
    private static DateTime lastProcessSelfCheck = DateTime.Now.AddSeconds( -100 );



    
    public static GameImage[] mainMenuShipImages = null;
    public static GameImage mainMenuPortraitImage = null;
    public static GameImage emptySpacePortrait = null;



    #region Statics
    //game
    public static GameImage gameLogo = null;
    public static GameImage zenmevelLogo = null;
    public static GameImage[] expansionLogos = new GameImage[3];
    public static GameImage vendorLogo = null;
    public static GameImage aiwSequel = null;
    public static GameImage aiwSequeInGameHeader = null;

    private static int drawCycleNonSim = 0;

    #endregion


    private sealed partial class ToolbarButtonHandlers
    {
        public int tooltipX;
        public int tooltipY;

        internal bool HandleLogbookButton( ZenmevelMouseInput input )
        {
            Game.Instance.ButtonImageToDrawTwice = Game.imgButtonLogbook;
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "LogbookButtonTooltip" ), TooltipLinePriorityType.Normal, tooltipX, tooltipY, TooltipAnchoringType.BottomLeftAlign );
            // The window opens only on the first unhandled left mouse-down, so holding the button
            // does not reopen it. The tooltip is added on every call while hovering.
            if ( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                LogbookWindow.Instance.Show();
            // Always reports the input as handled.
            return true;
        }

        internal bool HandleAdviserButton( ZenmevelMouseInput input )
        {
            Game.Instance.ButtonImageToDrawTwice = Game.imgButtonAdviser;
            // Same pattern as the logbook button: tooltip on every call, window only on the first
            // unhandled left press.
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "AdviserButtonTooltip" ), TooltipLinePriorityType.Normal, tooltipX, tooltipY, TooltipAnchoringType.BottomLeftAlign );
            if ( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                AdviserWindow.Instance.Show();
            return true;
        }

        internal bool HandleFederationButton( ZenmevelMouseInput input )
        {
            Game.Instance.ButtonImageToDrawTwice = Game.imgButtonFederation;
            // Same pattern as the logbook button: tooltip on every call, window only on the first
            // unhandled left press.
            ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "FederationButtonTooltip" ), TooltipLinePriorityType.Normal, tooltipX, tooltipY, TooltipAnchoringType.BottomLeftAlign );
            if ( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                FederationWindow.Instance.Show();
            return true;
        }
    }

}
