/*
 * Holds the shared state of the running game as one part of a partial class: static image and
 * animator handles, camera and viewport fields, input and key-bind arrays, debug switches, and two
 * lists of queued ability uses. Ability uses enter through QueueAbilityUse into the pending list,
 * and a second list holds uses that have been sent and are awaiting a response. The query methods
 * scan both lists, optionally filtering by sending account (resolved through World.Instance) and
 * by ability type. LoadFirstCriticalData runs once: it resolves the RuntimeData directory per
 * platform, prepares fonts, language and nine-part mesh definitions, detects expansions, loads
 * settings and applies vsync. DoFirstFixedUpdateInitialization reads the command line.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Ionic.Zip;
using Steamworks;

public partial class Game
{
	/// <summary>
	/// Static image handles shared by every Game instance; they have no initializers, so each stays
	/// null until something assigns it.
	/// </summary>
	public static GameImage imgPirateEmpireIcon;
	public static GameImage imgBackgroundObscura;
	public static GameImage imgBackgroundObscuraHalf;
	public static GameImage imgBackgroundBase;
	public static GameImage imgBackgroundBase_Attack;
	public static GameImage imgBackgroundBase_NoAbilities;
	public static GameImage imgRelationsAttack;
	public static GameImage imgRelationsNotAttack;
	public static GameImage imgPause;
	public static GameImage imgPause_Actve;
	public static GameImage imgFF;
	public static GameImage imgFF_Active;
	public static GameImage imgFF2;
	public static GameImage imgFF2_Active;
	public static GameImage imgCancelDispatch;
	public static GameImage imgDispatchingPopup;
	public static GameImage imgQuit;
	public static GameImage imgSettings;
	public static GameImage imgAchievements;
	public static GameImage imgChangelog;
	public static GameImage imgMultiplayer;
	public static GameImage imgLeftFrame;
	public static GameImage imgRightFrame;
	public static GameImage imgPanelLarge;
	public static GameImage imgPanelUpperMidsize;
	public static GameImage imgPanelSmallTall;
	public static GameImage imgPanelSmallShort;
	public static GameImage imgPanelUpperUpperMidsizeTall;
	public static GameImage imgOlderNotificationsButton;
	public static GameImage imgTab1;
	public static GameImage imgTab2;
	public static GameImage imgAutoResolve;
	public static GameImage imgMenuCombat;
	public static GameImage imgMenuMetamap;
	public static GameImage imgPausePopup;
	public static GameImage imgEndCombat;
	public static GameImage imgCloseButton;
	public static GameImage imgBoundingBox;
	public static GameImage imgBlowingDustFast;
	public static GameImage imgBlowingDustSlow;
	public static GameImage imgPlayerOwnedCrest;
	public static GameImage imgObscuraCrest;
	public static GameImage imgObscura;
	public static GameImage imgBarGraphPositive;
	public static GameImage imgBarGraphNegative;
	public static GameImage imgPlayerHalfBackground;
	public static GameImage imgPirateIcon;
	public static GameImage imgCheckMark;
	public static GameImage imgCheckMarkBlank;
	public static GameImage imgCheckMarkEmpty;
	public static GameImage imgCheckMarkEmptyOtherRace;
	public static GameImage imgPlayerFlagship;
	public static GameImage imgWithdraw;
	public static GameImage imgWithdraw_Active;
	public static GameImage imgWithdraw_Disabled;
	public static GameImage imgShipList;
	public static GameImage imgWithdrawingPopup;
	public static GameImage imgMinimap_Large;
	public static GameImage imgMinimap_Middle;
	public static GameImage imgMinimap_Small;
	public static GameImage imgMinimapBorder_Large;
	public static GameImage imgMinimapBorder_Middle;
	public static GameImage imgMinimapBorder_Small;
	public static GameImage imgMinimapEnlarge;
	public static GameImage imgMinimapShrink;
	public static GameImage imgMinimapViewByRaceColor;
	public static GameImage imgMinimapViewBySideColor;
	public static GameImage imgFlagshipFlockBlip;
	public static GameImage imgNormalFlockBlip;
	public static GameImage imgOutpostOrCivilianGoodieBlip;
	public static GameImage imgInfo;
	public static GameImage imgButtonCombatPractice;
	public static GameImage imgAttack_AutoFire;
	public static GameImage imgAttack_HoldFire;
	public static GameImage imgAttack_TargetPoint;
	public static GameImage imgAttack_TargetShip;
	public static GameImage imgOrders_SetMovementPopup;
	public static GameImage imgOrders_HoldFirePopup;
	public static GameImage imgOrders_TargetShipsPopup;
	public static GameImage imgOrders_AttackPointPopup;
	public static GameImage imgOrders_AutofirePopup;
	public static GameImage imgButtonAdvancedStart;
	public static GameImage imgButtonCancel;
	public static GameImage imgButtonVersionBeta;
	public static GameImage imgButtonVersionOfficial;
	public static GameImage imgButtonLoadGame;
	public static GameImage imgButtonProfile;
	public static GameImage imgButtonQuickLoad;
	public static GameImage imgButtonQuickStart;
	public static GameImage imgButtonStartNewGame;
	public static GameImage imgButtonCustomizeFlagship;
	public static GameImage imgButtonLogbook;
	public static GameImage imgButtonAdviser;
	public static GameImage imgButtonNegotiateWithMercenaries;
	public static GameImage imgButtonFriendlyActs;
	public static GameImage imgButtonHostileActs;
	public static GameImage imgButtonSkylaxianSenate;
	public static GameImage imgButtonAndorParliament;
	public static GameImage imgButtonAcutianCEOs;
	public static GameImage imgButtonBoarineRegent;
	public static GameImage imgButtonEvuckElders;
	public static GameImage imgButtonThoraxianQueen;
	public static GameImage imgButtonPeltianCollective;
	public static GameImage imgButtonBurlustWarlords;
	public static GameImage imgButtonInventory;
	public static GameImage imgButtonFederation;
	public static GameImage imgButtonObserveRaceActs;
	public static GameImage imgButtonPlanetDetails;
	public static GameImage imgButtonOutpostDetails;
	public static GameImage imgButtonEnablePlanetOverlays;
	public static GameImage imgButtonDisablePlanetOverlays;
	public static GameImage imgButtonDisablePlanetSidebar;
	public static GameImage imgButtonEnablePlanetSidebar;
	public static GameImage imgButtonEnableArmada;
	public static GameImage imgButtonDisableArmada;
	public static GameImage imgButtonEnableClickToAttack;
	public static GameImage imgButtonDisableClickToAttack;
	public static GameImage imgButtonPlanetInventories;
	public static GameImage imgArmadaAttack;
	public static GameImage imgArmadaDefense;
	public static GameImage imgArmadaPowerAttack;
	public static GameImage imgArmadaPowerDefense;
	public static GameImage imgPopulation;
	public static GameImage imgTimeTillSpaceFaring;
	public static GameImage imgInfluence;
	public static GameImage imgPlanetCompatibility;
	public static GameImage imgSoldiers;
	public static GameImage imgSoldiersAttack;
	public static GameImage imgBetrayalControlledArmada;
	public static GameImage imgObscuraArmada;
	public float WhiteoutSeconds;
	/// <summary>
	/// Static animators shared across instances, null until assigned.
	/// </summary>
	public static OtherAnimator HullPartial;
	public static OtherAnimator ShieldPartial;
	//this defines how far we'll allow our max viewport to go out.
	public const int MAX_XY_VIEWPORT = 999999999;
	//The initial viewport X and Y
	public int MainMenuViewportCenterX;
	public int MainMenuViewportCenterY;
	//The rectangles that tell us what's drawn, among other things
	public ZenmevelRectangle ViewportRectangle;
	private const int VIEWPORT_SCROLL_CUTOFF = 100;
	public const float FullMaxZoom = 0.075f;
	public ZenmevelPoint nonCenterZoomScreenPoint;
	public const int COMBAT_HUD_OFFSET_X = -100;
	public const int COMBAT_POPUP_BUTTON_OFFSET_X = 20;
	public const int COMBAT_POPUP_BUTTON_OFFSET_Y = -25;
	/// <summary>
	/// Highest KeyCode value the keyboard-state array must hold; ActiveKeyboardKeyCodes is sized
	/// one past it so that index 409 is valid.
	/// </summary>
	public const KeyCode KeyCode_MAX_VALUE = (KeyCode)409;
	/// <summary>
	/// These match Unity's mouse button indices: 0 is left, 1 is right and 2 is middle.
	/// </summary>
	public const int MOUSE_BUTTON_LEFT = 0;
	public const int MOUSE_BUTTON_RIGHT = 1;
	public const int MOUSE_BUTTON_MIDDLE = 2;
	public bool DisableGUI = false;
	public MetaMapNode MetaMapNodeBeingHoveredOver_Tooltip = null;
	public MetaMapNode MetaMapNodeBeingHoveredOver_DockableOnly = null;
	public bool InHueShiftingMode = false;
	public bool ShowInternalNumbers = false;
	public Ship ShipBeingHoveredOver = null;
	public Shot ShotBeingHoveredOver = null;
	public Debris DebrisBeingHoveredOver = null;
	public ShipSystem SystemBeingHoveredOver = null;
	public ZenmevelPoint BoxSelectFirstPoint;
	public bool HomeFleetMovedSinceLastRecalculateViewport = false;
	public bool DebugRanges = false;
	public DateTime MusicPausedUntil;
	/// <summary>
	/// A new instance starts as a single-player game or multiplayer host until SetProcessMode
	/// changes it.
	/// </summary>
	public ProcessMode ProcessMode = ProcessMode.SinglePlayerOrMultiplayerHost;
	public PlayerProfile CurrentLocalPlayerProfile = null;
	public MusicTypeData currentMusicTypeData = null;
	public GameMusic currentMusic = null;
	public GameAmbientTrack currentAmbientTrack = null;
	public long TotalQueuedAbilityUsesThisSession = 0;
	public GameSettings GameSettings = null;
	public const int MIN_HEIGHT = 720; // Minimum supported resolution
	public const int MAX_OPTIMAL_HEIGHT = 1200;
	public const int MIN_WIDTH = 1024; // Minimum supported resolution
	public const int MAX_OPTIMAL_WIDTH = 1920; // Max optimal resolution

	/// <summary>
	/// Layer numbers for GameObjects, kept inside Unity's valid 0 to 31 range; 31 is the highest
	/// layer Unity allows.
	/// </summary>
	public const int LAYER_NORMAL = 20;
	public const int LAYER_CLIPPED_TO_GAMEPLAY = 21;
	public const int LAYER_SECONDARY = 26;
	public const int LAYER_HIDDEN = 31;

	/// <summary>
	/// Shader slots start as null and must be assigned before anything draws with them.
	/// </summary>
	public UnityEngine.Shader ssNormal = null;
	public UnityEngine.Shader ssAdditive = null;
	public UnityEngine.Shader ssPartialBlend = null;
	public UnityEngine.Shader ssMultiplicative = null;
	public UnityEngine.Shader ssInverseAdditive = null;
	public UnityEngine.Shader ssInverseAdditiveWithAlpha = null;
	public UnityEngine.Shader ssInverseSubtractive = null;
	public UnityEngine.Shader ssExperimental = null;
	public UnityEngine.Shader ssExperimentalCutoff = null;
	public UnityEngine.Shader ssHSV = null;
	public UnityEngine.Shader ssHSVAdditive = null;

	public UnityEngine.GameObject musicObj = null;
	public UnityEngine.Camera MainCameraCamera = null;

	/// <summary>
	/// Recorded in LoadFirstCriticalData as whichever thread first calls it.
	/// </summary>
	public Thread MainThread = null;

	/// <summary>
	/// Ability uses waiting to be processed, in the order QueueAbilityUse appended them; duplicates
	/// are not filtered out.
	/// </summary>
	private readonly List<QueuedAbilityUse> queuedAbilityUses = new List<QueuedAbilityUse>();
	/// <summary>
	/// Ability uses this process has sent and still awaits a response for; the query methods check
	/// this list as well as the pending one.
	/// </summary>
	private readonly List<QueuedAbilityUse> queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse = new List<QueuedAbilityUse>();
	/// <summary>
	/// Assignment is skipped when the mode is unchanged; nothing else happens on a change, so the
	/// result is the same either way.
	/// </summary>
	public void SetProcessMode(ProcessMode ProcessMode)
	{
		if (this.ProcessMode == ProcessMode)
			return;
		this.ProcessMode = ProcessMode;
	}
	/// <summary>
	/// Empties both lists. TotalQueuedAbilityUsesThisSession is left as it is, so it still counts
	/// the cancelled uses.
	/// </summary>
	public void CancelAllQueuedAbilityUses()
	{
		queuedAbilityUses.Clear();
		queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Clear();
	}
	/// <summary>
	/// True when either list holds any entry, with no account lookup; this is cheaper than the
	/// filtered overloads.
	/// </summary>
	public bool GetHasQueuedAbilityUses()
	{
		if (queuedAbilityUses.Count > 0)
			return true;
		if (queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Count > 0)
			return true;
		return false;
	}
	/// <summary>
	/// Passes a null account, so entries from any sender match. An explicitly empty array rejects
	/// every entry and returns false; a call with no arguments binds to the parameterless overload
	/// instead.
	/// </summary>
	public bool GetHasQueuedAbilityUses(params AbilityType[] AbilityTypesToCheckFor)
	{
		return this.GetAreThereAnyPendingAbilityUsesForEntity(null, AbilityTypesToCheckFor);
	}
	/// <summary>
	/// Forwards with the flag set to false.
	/// </summary>
	public void QueueAbilityUse(QueuedAbilityUse QueuedAbilityUse)
	{
		this.QueueAbilityUse(QueuedAbilityUse, false);
	}
	/// <summary>
	/// One slot per expansion, indexed by (int)Expansion. LoadFirstCriticalData sets a slot to true
	/// only when that expansion's directory and version file exist.
	/// </summary>
	private readonly bool[] ExpansionsInstalled = new bool[3];
	/// <summary>
	/// Raises the session counter on every call, including uses that are later cancelled, then
	/// appends to the pending list.
	/// </summary>
	public void QueueAbilityUse(QueuedAbilityUse QueuedAbilityUse, bool IsToResolveBeingStuckInInvalidChunk)
	{
		this.TotalQueuedAbilityUsesThisSession++;
		this.queuedAbilityUses.Add(QueuedAbilityUse);
	}
	/// <summary>
	/// A null account returns false at once, rather than reaching the two-argument overload where
	/// null would mean any sender. The literal null passed next is taken as a null type array, so
	/// every ability type matches.
	/// </summary>
	public bool GetAreThereAnyPendingAbilityUsesForEntity(PlayerAccount Account)
	{
		if (Account == null)
			return false;
		
		return this.GetAreThereAnyPendingAbilityUsesForEntity(Account, null);
	}
	/// <summary>
	/// Checks the pending list first and then the sent list, returning true on the first entry that
	/// passes both filters. A null Account matches any sender, and a null type array matches any
	/// type. For example, with types {A, B}, an entry of type B from the given account returns
	/// true, and one of type C is skipped.
	/// </summary>
	public bool GetAreThereAnyPendingAbilityUsesForEntity(PlayerAccount Account, params AbilityType[] AbilityTypesToCheckFor)
	{
		PlayerAccount Account2;
		for (int i = 0; i < this.queuedAbilityUses.Count; i++)
		{
			// The sender is looked up by ID on every entry, even when no account filter applies,
			// and the match compares account references.
			Account2 = World.Instance.GetPlayerAccountByPrimaryID(this.queuedAbilityUses[i].SendingPlayerAccountID);
			if (Account != null)
			{
				if (Account2 != Account)
					continue;
			}
			if (AbilityTypesToCheckFor != null)
			{
				bool FoundItem = false;
				for (int x = 0; x < AbilityTypesToCheckFor.Length; x++)
				{
					if (AbilityTypesToCheckFor[x] == this.queuedAbilityUses[i].AbilityTypeData.Type)
					{
						FoundItem = true;
						break;
					}
				}
				if (!FoundItem)
					continue;
			}
			return true;
		}
		// Applies the same account and type rules to the uses that were already sent.
		for (int i = 0; i < this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Count; i++)
		{
			Account2 = World.Instance.GetPlayerAccountByPrimaryID(this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse[i].SendingPlayerAccountID);
			if (Account != null)
			{
				if (Account2 != Account)
					continue;
			}
			if (AbilityTypesToCheckFor != null)
			{
				bool FoundItem = false;
				for (int x = 0; x < AbilityTypesToCheckFor.Length; x++)
				{
					if (AbilityTypesToCheckFor[x] == this.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse[i].AbilityTypeData.Type)
					{
						FoundItem = true;
						break;
					}
				}
				if (!FoundItem)
					continue;
			}
			return true;
		}
		return false;
	}
	private PlayerAccount localPlayerAccount = null;
	public PlayerAccount LocalPlayerAccount
	{
		get
		{
			return this.localPlayerAccount;
		}
	}
	/// <summary>
	/// Asserts when the static Instance is still in RunStatus.GameStart, which is the starting
	/// value of RunStatus. Whether the assignment still runs after a failed assertion depends on
	/// ProcessAssertionFailure.
	/// </summary>
	public void SetLocalPlayerAccount(PlayerAccount PlayerAccount)
	{
		if (Instance.RunStatus == RunStatus.GameStart)
			ZenmevelDebugging.ProcessAssertionFailure("Error: attempt to get LocalPlayerAccount when RunStatus == GameStart!");
		if (this.localPlayerAccount == PlayerAccount)
			return;
		this.localPlayerAccount = PlayerAccount;
	}

	public const int MAX_INPROGRESS_WWW = 140;

	public int LocalPlayerNumber = 0;
	private bool hasLoadedFirstCriticalData = false;
	public bool IsApplicationExiting = false;
	/// <summary>
	/// The guard flag is set before any work, so a call that fails partway is not retried by later
	/// calls.
	/// </summary>
	public void LoadFirstCriticalData()
	{
		if (this.hasLoadedFirstCriticalData)
			return;
		this.hasLoadedFirstCriticalData = true;

		try
		{
			Instance.MainThread = Thread.CurrentThread;
			Configuration.CurrentDirectory = Application.dataPath;
			// Backslashes are turned into forward slashes so the EndsWith and LastIndexOf checks
			// below only deal with "/".
			Configuration.CurrentDirectory = Configuration.CurrentDirectory.Replace("\\", "/");
			bool FoundDirectoryToUse = false;
			if (!Configuration.CurrentDirectory.EndsWith("/"))
				Configuration.CurrentDirectory = Configuration.CurrentDirectory + "/";

			// Each known layout swaps the platform's data folder for its sibling RuntimeData
			// folder. For example, a Windows player path ".../Game/AVVW_Data/" becomes
			// ".../Game/RuntimeData/", and an editor path ".../Project/Assets/" becomes
			// ".../Project/RuntimeData/".
			switch (Configuration.GetApplicationPlatform())
			{
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.WindowsEditor:
					if (Configuration.CurrentDirectory.EndsWith("Assets/"))
					{
						Configuration.CurrentDirectory = Configuration.CurrentDirectory.Substring(0,
							Configuration.CurrentDirectory.LastIndexOf("Assets/"));
						Configuration.CurrentDirectory = Configuration.CurrentDirectory + "RuntimeData/";
						FoundDirectoryToUse = true;
					}
					break;
				case RuntimePlatform.WindowsPlayer:
					if (Configuration.CurrentDirectory.EndsWith("AVVW_Data/"))
					{
						Configuration.CurrentDirectory = Configuration.CurrentDirectory.Substring(0,
							Configuration.CurrentDirectory.LastIndexOf("AVVW_Data/"));
						Configuration.CurrentDirectory = Configuration.CurrentDirectory + "RuntimeData/";
						FoundDirectoryToUse = true;
					}
					break;
				case RuntimePlatform.OSXPlayer:
					if (Configuration.CurrentDirectory.EndsWith("AVVW.app/Contents/"))
					{
						Configuration.CurrentDirectory = Configuration.CurrentDirectory.Substring(0,
							Configuration.CurrentDirectory.LastIndexOf("AVVW.app/Contents/"));
						Configuration.CurrentDirectory = Configuration.CurrentDirectory + "RuntimeData/";
						FoundDirectoryToUse = true;
					}
					break;
				// Web and dashboard players leave the flag false, so they use the fallback below.
				case RuntimePlatform.OSXWebPlayer:
				case RuntimePlatform.OSXDashboardPlayer:
				case RuntimePlatform.WindowsWebPlayer:
					FoundDirectoryToUse = false; // no setting
					break;
				default:
					break;
			}
			if (!FoundDirectoryToUse)
			{
				// Fallback that resolves RuntimeData relative to the process working directory.
				Configuration.CurrentDirectory = Path.GetFullPath("RuntimeData/");
				Configuration.CurrentDirectory = Configuration.CurrentDirectory.Replace("\\", "/");
			}

			// If the directory is still missing, three cuts at the last "/" move RuntimeData up
			// one level: "/a/b/c/d/RuntimeData/" becomes "/a/b/c/RuntimeData/". The new path is
			// not checked again. A path with fewer than three slashes makes Substring throw, and
			// the catch below handles it.
			if (!Directory.Exists(Configuration.CurrentDirectory))
			{
				for (int i = 0; i < 3; i++)
					Configuration.CurrentDirectory = Configuration.CurrentDirectory.Substring(0, Configuration.CurrentDirectory.LastIndexOf("/"));
				Configuration.CurrentDirectory = Configuration.CurrentDirectory + "/RuntimeData/";
			}

			// Removes every "/RuntimeData" occurrence, so "/a/b/c/RuntimeData/" gives "/a/b/c/",
			// which keeps the trailing slash.
			Configuration.CurrentBaseDirectory = Configuration.CurrentDirectory.Replace("/RuntimeData", "");
		}
		catch (Exception e)
		{
			// The error is logged and loading continues, so later steps use whatever
			// CurrentDirectory held when the exception occurred.
			MainCameraLogic.Instance.LogWritten("Load error: " + e.ToString(), e.StackTrace, LogType.Error, e);
		}

		// These calls run whether or not the path resolution above succeeded.
		ClearErrorFileIfExists("LocalizationMissingErrors.txt");
		ClearErrorFileIfExists("MysteryErrors.txt");
		ClearErrorFileIfExists("DPS.txt");
		ClearErrorFileIfExists("AttackInfo.csv");
		ClearErrorFileIfExists("MonsterHealth.txt");

		NonWindowFadeDisplayTypeData.Initialize();
		SpriteFont.Initialize();
		Language.Initialize("en");

		// Nine-part mesh definitions for panels, buttons, tabs, scrollbars, sliders and text
		// boxes. Several share identical numbers but are still separate instances, and the button
		// variants chain Offsets and Padding onto the base values.
		defPanel = new Sprite9PartMeshDefinition(105, 24, 24, 38);
		defPanelDark = new Sprite9PartMeshDefinition(99, 14, 14, 29);
		defPanelTrans = new Sprite9PartMeshDefinition(105, 49, 49, 65);
		defPanelTextWhite = new Sprite9PartMeshDefinition(8, 8, 8, 8);
		defPanelTextWhiteFlatTop = new Sprite9PartMeshDefinition(8, 8, 8, 8);
		defPanelTextDarker = new Sprite9PartMeshDefinition(8, 8, 8, 8);
		defPanelTextRed = new Sprite9PartMeshDefinition(8, 8, 8, 8);
		defPanelDarkness = new Sprite9PartMeshDefinition(0, 0, 0, 0);
		defPanelBlack = new Sprite9PartMeshDefinition(0, 0, 0, 0);
		defPanelWhiteness = new Sprite9PartMeshDefinition(0, 0, 0, 0);
		defButton = new Sprite9PartMeshDefinition(15, 15, 22, 24).Offsets(0, 0).Padding(14, 15, 6, 14);
		defButtonLight = new Sprite9PartMeshDefinition(15, 15, 22, 24).Offsets(0, 0).Padding(14, 15, 6, 14);
		defButtonBlack = new Sprite9PartMeshDefinition(15, 15, 22, 24).Offsets(0, 0).Padding(14, 15, 6, 14);
		defButtonClear = new Sprite9PartMeshDefinition(15, 15, 22, 24).Offsets(0, 0).Padding(14, 15, 6, 14);
		defButtonDark = new Sprite9PartMeshDefinition(9, 12, 98, 26).Offsets(0, -2).Padding(9, 10, 10, 9);
		defButtonHighlighted = new Sprite9PartMeshDefinition(15, 15, 22, 24).Offsets(0, 0).Padding(14, 15, 6, 14);
		defMenuTab = new Sprite9PartMeshDefinition(7, 12, 90, 16).Padding(4, 8, 8, 8);
		defMenuTabHighlighted = new Sprite9PartMeshDefinition(7, 12, 90, 16).Padding(4, 8, 8, 8);
		defVerticalScrollbar = new Sprite9PartMeshDefinition(5, 5, 23, 19);
		defVerticalScrollbarThumb = new Sprite9PartMeshDefinition(4, 4, 10, 8);
		defHorizontalSlider = new Sprite9PartMeshDefinition(0, 4, 10, 0);
		defTextbox = new Sprite9PartMeshDefinition(8, 8, 19, 19);
		defSingleSelectLabel = new Sprite9PartMeshDefinition(8, 11, 28, 36).Padding(6, 12, 32, 6);
		defSingleSelectEntry = new Sprite9PartMeshDefinition(9, 12, 98, 26).Offsets(0, -2).Padding(9, 10, 10, 9);

		// Walks the Expansion values from BetrayedHope while their integer value is below 3,
		// looking in Expansions/<number>/. Only BetrayedHope and LostTechnologies name a version
		// file, so any other value skips ahead and its slot stays false.
		for (Expansion expansion = Expansion.BetrayedHope; (int)expansion < 3; expansion++)
		{
			string expansionDirectory = Configuration.CurrentDirectory + "Expansions/" + (int)expansion + "/";
			if (!Directory.Exists(expansionDirectory))
				continue;
			string versionFile = "";
			switch (expansion)
			{
				case Expansion.BetrayedHope:
					versionFile = "Version.txt";
					break;
				case Expansion.LostTechnologies:
					versionFile = "Version.txt";
					break;
			}
			if (versionFile == "")
				continue;
			// A directory without Version.txt does not count as installed. For example, if
			// LostTechnologies has a folder but no Version.txt, its slot stays false.
			if (!File.Exists(expansionDirectory + versionFile))
				continue;
			// Writes through the static Instance, not this.
			Instance.ExpansionsInstalled[(int)expansion] = true;
		}

		// Unity's vSyncCount of 1 waits for every vertical blank, and 0 turns vsync off. The
		// property is only written when it differs from the wanted value.
		this.GameSettings = GameSettings.LoadFromDisk();
		if (this.GameSettings.UseVSync)
		{
			if (QualitySettings.vSyncCount != 1)
				QualitySettings.vSyncCount = 1;
		}
		else
		{
			if (QualitySettings.vSyncCount != 0)
				QualitySettings.vSyncCount = 0;
		}

		// UI-less runs skip Steamworks and the audio check.
		if (!IsUILess)
		{
			SteamworksController.Initialize();
			Instance.CheckAudio(Instance.GameSettings.AudioCheck);
		}
	}
	private readonly ZenmevelCharacterDoubleBuffer versionMessageBufferTop = new ZenmevelCharacterDoubleBuffer();
	private readonly ZenmevelCharacterDoubleBuffer versionMessageBufferBottom = new ZenmevelCharacterDoubleBuffer();

	public List<GameObject> audioObjects = new List<GameObject>();

	/// <summary>
	/// Both start at 0, so the first size comparison against a real screen size sees a change.
	/// </summary>
	private int LastWidth = 0;
	private int LastHeight = 0;

	public int GameUnitsOffsetX = 0;
	public int GameUnitsOffsetY = 0;
	public int ActualWidth = 0;
	public int ActualHeight = 0;

	public bool ShowGameHUD = true;
	public bool ShowMainMenuHUD = true;

	public UnityRenderer renderer = new UnityRenderer();
	public bool MouseCursorWasOverClickableElementSinceLastCheck = false;

	public ZenmevelRectangle BoundsOfLastPlayerHealthPlateDraw = ZenmevelRectangle.AllZerosInstance;
	public ZenmevelRectangle BoundOfLastMinimapDraw = ZenmevelRectangle.AllZerosInstance;

	public readonly List<NonSimEffect> NonSimEffectsBackground = new List<NonSimEffect>();
	public readonly List<NonSimEffect> NonSimEffectsPreCentral = new List<NonSimEffect>();
	public readonly List<NonSimEffect> NonSimEffectsPreForeground = new List<NonSimEffect>();
	public readonly List<NonSimFloatingText> NonSimFloatingTexts = new List<NonSimFloatingText>();
	
	public readonly List<NonSimLargeDebris> NonSimDebris = new List<NonSimLargeDebris>();

	public List<RefPair<ZenmevelPoint, DateTime>> NonSimPointsLoggedRecently = new List<RefPair<ZenmevelPoint, DateTime>>();

	public bool LastFrameWasInGame = false;
	public bool LastFrameWasInCombat = false;

	public int relatedPlayer = 0;

	public string NextDebugText = "";

	public bool DebugOutputOn = false;
	public bool DebugStrongAgainstSims = false;
	public bool DebugShowAllMapTilesOn = false;
	public bool DebugShowCollisionBoxes = false;
	public bool DebugShowBaseTileLayerInfo = false;
	public bool DebugShowCTLTileLayerInfo = false;
	public bool DebugHideObserver = false;
	public bool NetworkOutputOn = false;
	public bool IsRendering = false;
	public bool TakeScreenshotNextFrame = false;

	public bool WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = false;
	public int WaitUntilAllAssetsAreLoadedBeforeTryingToDrawSuccessCount = 0;

	public List<CrossChunkEffect> QueuedCrossChunkEffects = new List<CrossChunkEffect>();

	/// <summary>
	/// Viewport center bounds, all zero until computed.
	/// </summary>
	public int MaxViewportCenterX = 0;
	public int MinViewportCenterX = 0;
	public int MaxViewportCenterY = 0;
	public int MinViewportCenterY = 0;

	private DateTime lastDebugTextTime = DateTime.Now;
	private string lastDebugText = "";

	/// <summary>
	/// Be aware: This is not the center in game units - see ViewportRectangle for that.
	/// </summary>
	private int viewportX = 0;
	/// <summary>
	/// Be aware: This is not the center in game units - see ViewportRectangle for that.
	/// </summary>
	private int viewportY = 0;
	/// <summary>
	/// Be aware: This is not the center in game units - see ViewportRectangle for that.
	/// </summary>
	private int viewportWidth = 0;
	/// <summary>
	/// Be aware: This is not the center in game units - see ViewportRectangle for that.
	/// </summary>
	private int viewportHeight = 0;
	/// <summary>
	/// Float positions paired with rounded integer copies.
	/// </summary>
	private float viewportCenterXActual = 0;
	private float viewportCenterYActual = 0;
	private int viewportCenterXRounded = 0;
	private int viewportCenterYRounded = 0;

	private float accumulatedCheckZoomTicks = 0;

	public float GameDeltaTime = 0;
	public bool LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall = false;

	public bool HasLoggedUnhandledException = false;
	public bool HasLoggedServerUnhandledException = false;

	public float StartingScenicZoom = 0.4f;
	private float targetZoom = 0;
	private float targetZoomSpeed = 0;
	private bool isTargetZooming = false;
	private bool isCenterZooming = false;
	public float zoom = 1.0f;

	private bool hasFinishedInitializingGUI = false;

	public SolarMapInfoPanel CurrentSolarMapInfoPanel_IfNotWideEnough = SolarMapInfoPanel.BasicInfo;

	public string SolarMapTooltipTextForStandardAnchoring = "";
	public int SolarMapTooltipX = 0;
	public int SolarMapTooltipY = 0;
	public int RelationsHoverIndex = -1;
	public int RaceIconHoverIndex = -1;

	public string GUIStringHeaderToDrawForTooltip = "";
	public string GUIStringToDrawForTooltip = "";

	//this for avoiding flickering when a follow-up image is drawn after the standard one
	public IGameImage ButtonImageToDrawTwice = null;
	public IGameImage ButtonImageToDrawTwiceExtra = null;
	public int ButtonImageToDrawTwice_X = -1000;
	public int ButtonImageToDrawTwice_Y = -1000;
	public int MaxLastSolarMapY = 0;
	public int LoadingItems = 0;
	public int LoadingHighPriorityItems = 0;
	public int LoadingImageCount = 0;

	public List<RefPair<double, string>> QueuedAmbientTracks = new List<RefPair<double, string>>();
	public int CurrentNonSimCycle;


	/// <summary>
	/// Cycles between full-alpha white and light red; the second cycle alternates a lighter dark
	/// gray and white.
	/// </summary>
	public ColorCycle LowHealthDiffuse = new ColorCycle(0.3f, new Color[] { ColorMath.FromAlphaAndColor(ColorMath.White, 1f), ColorMath.FromAlphaAndColor(ColorMath.LightRed, 1f) });
	public ColorCycle FadeInAndOutDiffuse = new ColorCycle(0.5f, new Color[] { ColorMath.LessDarkGray, ColorMath.White });


	private bool hasUpdatedCrossChunkEffects = false;

	public DateTime LastPingSent = DateTime.Now;
	public DateTime LastPingRecieved = DateTime.Now;
	public bool WasMusicJustEnabled = false;
	public bool DisconnectedFromServer = false;
	public DateTime LastTriedReconnect = DateTime.Now;
	public bool FreezeGameLoop = false;

	public float SecondsSinceThisHasSentHeartbeatMessage = 0.0f;

	/// <summary>
	/// Starts at GameStart, which is the state SetLocalPlayerAccount asserts against.
	/// </summary>
	public RunStatus RunStatus = RunStatus.GameStart;

	public bool IsRunningCycle = false;
	public bool IsPausing = false;
	/// <summary>
	/// Drawn from PermanentRandom between 3 and 15 when each Game instance is constructed.
	/// </summary>
	public float TimeRemainingUntilNextAmbientSound = Configuration.PermanentRandom.NextFloat(3f, 15f);

	public bool CanDoFullInputCheck = true;

	/// <summary>
	/// The three key bind arrays have one slot per KeyBind and are expected to be indexed the same way.
	/// </summary>
	public InputSource[] ActiveKeyBinds = new InputSource[(int)KeyBind.Length];
	/// <summary>
	/// Same length as ActiveKeyBinds, one slot per KeyBind.
	/// </summary>
	public InputSource[] KeyBindsActiveLastStep = new InputSource[(int)KeyBind.Length];
	public InputSource[] DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress = new InputSource[(int)KeyBind.Length];
	public List<KeyBind> KeyBindsActivatedByGUIAliasLastFrame = new List<KeyBind>();
	/// <summary>
	/// Sized (int)KeyCode_MAX_VALUE + 1, which is 410 entries indexed by KeyCode value.
	/// </summary>
	public bool[] ActiveKeyboardKeyCodes = new bool[(int)KeyCode_MAX_VALUE + 1];

	public int DebugKerningX = 0;
	public int DebugKerningY = 0;

	public readonly List<int> SelectedShipIDs = new List<int>();
	public bool DisplayingExtraSolarMapData = true;

	public readonly List<ZenmevelRawGUIActiveScreenZone> MouseZones_ThisFrameOnly = new List<ZenmevelRawGUIActiveScreenZone>();
	public readonly List<ZenmevelRawGUINextMouseUpListener> MouseUpListeners_ThisFrameOnly = new List<ZenmevelRawGUINextMouseUpListener>();
	public readonly List<ZenmevelRawGUIActiveScreenZone> MouseBlockingZones_ThisFrameOnly = new List<ZenmevelRawGUIActiveScreenZone>();

	private ZenmevelPoint lastMiddleDragPoint = ZenmevelPoint.Create(-9999, -9999);

	private KeyBind lastButtonDownFirstBind = KeyBind.None;
	private DateTime lastButtonDownFirstTime = DateTime.Now;
	private KeyBind nextToLastButtonDownFirstBind = KeyBind.None;
	private DateTime nextToLastButtonDownFirstTime = DateTime.Now;

	/// <summary>
	/// Set 100 seconds before construction time, so at startup a window appears to have opened well
	/// in the past.
	/// </summary>
	public DateTime LastTimeWindowOpened = DateTime.Now.AddSeconds(-100);
	public FourDirection MouseMovementCurrentDirection = FourDirection.North;

	public float[] zoomTable = null;
	public int lastZoomTableIncrements = -1;

	public List<string> ServerReceivingDataLog = new List<string>();

	public System.Text.StringBuilder ClientReceivingDataLog = new System.Text.StringBuilder();
	public System.Text.StringBuilder ClientServerReceivingDataLog = new System.Text.StringBuilder();
	public System.Text.StringBuilder ClientMessagesSentToServer = new System.Text.StringBuilder();

	/// <summary>
	/// The step index of -1 goes with None, meaning no multi-stage process is underway.
	/// </summary>
	public MultiStageProcessType CurrentMultiStageProcess = MultiStageProcessType.None;
	public int CurrentMultiStageProcessStep = -1;
	public string CurrentMultiStageProcessMessage = "";

	public MultiStageProcessType LastGUIMultiStageProcess = MultiStageProcessType.None;
	public int LastGUIMultiStageProcessStep = -1;

	public bool HasStartedInit = false;
	public bool HasFinishedInit = false;
	public bool IsSteamVersion = false;
	public bool IsTrialModeBaseGame = false;
	public bool IsDeveloperMode = false;
	public bool IsTestingMultiplayerSerializationEvenInSinglePlayer = false;
	public bool IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing = true;
	public QueuedAbilityUse IsInAbilityDeserializationOrProcessing = null;
	public int NumberOfQueuedAbilityUsesProcessedThisStep = 0;

	/// <summary>
	/// 0.0167 is about 1/60.
	/// </summary>
	public int NumberOfDebuggingStepsRemaining = -1;
	public float DebuggingStepGameDeltaTime = .0167f;

	public SpriteObjectList spriteObjectList = new SpriteObjectList();

	/// <summary>
	/// 120 slots, all null at construction.
	/// </summary>
	public GameObject[] soundObjs = new GameObject[120];

	public bool TestMode = false;
	public string DebugText = "";

	public Dictionary<string, RefPair<AudioClip, DateTime>> InstantSounds = new Dictionary<string, RefPair<AudioClip, DateTime>>();
	public bool IsMenuShowing = false;

	public bool ShowMenuRegardlessOfWindowState = false;

	public int inProgressWWWCount = 0;

	#region Constructor
	/// <summary>
	/// The constructor does nothing; every starting value comes from the field initializers above.
	/// </summary>
	public Game()
	{
	}
	#endregion Constructor

	/// <summary>
	/// Every command-line argument is compared exactly and case-sensitively with "steam", so
	/// "--steam" or "Steam" does not match. The first element returned by GetCommandLineArgs is the
	/// program itself.
	/// </summary>
	public void DoFirstFixedUpdateInitialization()
	{
		string[] commandLineArgs = System.Environment.GetCommandLineArgs();

		if (commandLineArgs.Length > 0)
		{
			foreach (string arg in commandLineArgs)
			{
				switch (arg)
				{
					case "steam":
						{
							// Sets IS_STEAM_VERSION, which is a different member from the
							// IsSteamVersion instance field.
							IS_STEAM_VERSION = true;
							break;
						}
				}
			}
		}
	}
}
