/*
 * Stores the player's options and last-used game choices, and saves and loads them as plain
 * "Key:Value" text files in the local application data folder. SaveToDisk moves settings.dat and
 * inputbindings.dat aside as .bak files, then writes new files from WriteStateToStringBuilder and
 * WriteInputBindingsStateToStringBuilder. LoadFromDisk works the other way: it parses
 * settings.dat, tries settings.bak when that gives nothing, and otherwise uses a default instance.
 * It then applies key bindings from the bindings file to the chosen object. The integer volume
 * properties keep float fraction fields in step, and the binding-description helpers turn stored
 * bindings into display text, with a localized fallback when nothing is bound.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Instances start from the field initializers plus the current screen resolution. A field keeps
/// its value across a save and reload only if it appears both in WriteStateToStringBuilder and in
/// the DeserializeFromLines switch; every other field goes back to the value set here.
/// </summary>
public class GameSettings {

	public bool AutomaticallyCheckForUpdates = true;
	public int WindowWidth = 1024;
	public int WindowHeight = 768;
	public bool DisableSound;
	public bool DisableMusic;
	public bool DisableVoice;
	public bool SizeWindow;
	public bool IsFullscreen = true;
	public int FullscreenWidth = 1024;
	public int FullscreenHeight = 768;
	/// <summary>
	/// The constructor fills this from the monitor's current refresh rate; a saved value replaces
	/// it on load.
	/// </summary>
	public int FullscreenPreferredRefreshRate;
	public int FogOfWarDimness = 100;
	public int TargetFramerate = 120;
	public bool UseVSync = true;
	public bool DisableContrails;
	public bool DisableExplosions;
	public bool ShowFPSInChatLog;
	public bool ShowImagesLoadingDuringGameplayInChatLog;
	public bool DarkenChatterScroll;
	public bool ShowRedGlowOnAllEnemies;
	public bool AllowToRunInBackground;
	public float CombatBackgroundBrightness = 1f;
	public bool UnitPlaybacks_PauseAfterEach;
	public bool ShowDamageNumbers;

	public bool ShowPlanetNames;
	public bool ShowAlertsOfNPCsAttackingEachOther;

	public MinimapSize MinimapSize = MinimapSize.Medium;

	public MinimapMode MinimapMode = MinimapMode.Normal;
	public string LastSavegame = "";
	public MetaMapType LastMapType = MetaMapType.Default;
	public StrategicDifficultyType LastStrategicDifficulty = StrategicDifficultyType.Normal;
	public CombatDifficultyType LastCombatDifficulty_MainGame = CombatDifficultyType.LowerNormal;
	public CombatDifficultyType LastCombatDifficulty_Practice = CombatDifficultyType.LowerNormal;
	public SolarMapBackgroundType LastSolarMapBackgroundType = SolarMapBackgroundType.Standard;
	public GameModeType LastGameModeType = GameModeType.Standard;
	public RaceType LastPlayerRace = RaceType.Acutian;
	/// <summary>
	/// The reference is read-only, so loading adds to this list instead of replacing it.
	/// DeserializeFromLines fills a new instance, so the list starts empty there.
	/// </summary>
	public readonly List<ConductType> LastConducts = new List<ConductType>();
	public bool LastIronman;
	public int LastStartingYearsIntoGame;
	public bool ReduceVisualStimulation;
	public bool LastShowSaveLoadByDate = true;
	/// <summary>
	/// Saved and read under the key NetworkPort2, not under the field name.
	/// </summary>
	public int NetworkPort = 32327;
	public int MaximumTransmissionUnit = 1400;
	public string LastManualServerIP = "";
	public string LastProfileNameSelected;
	#region texture audio check
	/// <summary>
	/// Written gzip-compressed only when non-empty. After every load it is passed to
	/// Game.Instance.CheckAudio.
	/// </summary>
	public string AudioCheck = "";
	public string CurrentTexturePack = "";
	#endregion
	/// <summary>
	/// Each instance builds its own default binding map, and ReadInputBindings later overwrites
	/// entries from disk.
	/// </summary>
	public InputBindings Bindings = InputBindings.CreateDefaultInputBindings();
	/// <summary>
	/// These backing values use a 0 to 100 scale. Assign them through the properties so the
	/// matching Effective fraction is updated too; the serializer writes these fields directly.
	/// </summary>
	private int musicVolume = 70;
	private int ambientTrackVolume = 20;
	private int soundVolume = 50;
	private int voiceTrackVolume = 90;

	/// <summary>
	/// Setting 50 stores 50 and sets EffectiveSoundVolume to 0.5. Nothing here clamps the value, so
	/// 150 would give 1.5.
	/// </summary>
	public int SoundVolume
	{
		get { return soundVolume; }
		set
		{
			soundVolume = value;
			EffectiveSoundVolume = soundVolume / 100f;
		}
	}

	/// <summary>
	/// Same pattern as SoundVolume: 70 gives an EffectiveMusicVolume of 0.7.
	/// </summary>
	public int MusicVolume
	{
		get { return musicVolume; }
		set
		{
			musicVolume = value;
			EffectiveMusicVolume = musicVolume / 100f;
		}
	}

	public int AmbientTrackVolume
	{
		get { return ambientTrackVolume; }
		set
		{
			ambientTrackVolume = value;
			EffectiveAmbientTrackVolume = ambientTrackVolume / 100f;
		}
	}

	public int VoiceTrackVolume
	{
		get { return voiceTrackVolume; }
		set
		{
			voiceTrackVolume = value;
			EffectiveVoiceTrackVolume = voiceTrackVolume / 100f;
		}
	}

	#region opt out
	/// <summary>
	/// One flag per OptOutType value, indexed by the enum's integer. The length comes from the
	/// enum's Length member, so a saved list shorter than the array leaves the remaining slots
	/// false.
	/// </summary>
	public bool[] OptOutStatuses = new bool[(int)OptOutType.Length];


	#endregion
	/// <summary>
	/// Saved and reloaded. DoubleClickMilliseconds below is not serialized, so it goes back to 500
	/// after a reload.
	/// </summary>
	public int DoubleTapMilliseconds = 200;
	public int DoubleClickMilliseconds = 500;

	public string LastServerName = "";
	/// <summary>
	/// Not written by the serializer. The reader recognises the LastMaxConnectedPlayers key but
	/// discards its value, so this stays 8 after loading.
	/// </summary>
	public int LastMaxConnectedPlayers = 8;
	public string AdminPassword = "";

	/// <summary>
	/// -1 marks the default. The writer leaves the key out while the value equals -1, and a missing
	/// key leaves -1 in place on load.
	/// </summary>
	private const int DEFAULT_NumberOfMinutesToAllowPlay = -1;
	public int NumberOfMinutesToAllowPlay = DEFAULT_NumberOfMinutesToAllowPlay;

	public bool EnableChatLogOffMode;
	public bool MouseZoomInCenterOnCursor = true;
	public bool KeyboardZoomInCenterOnCursor;
	public bool AllowEdgePanning = true;
	public bool AllowEdgePanningInFullscreenMode = true;
	public bool ShowBattlePopups = true;
	public bool ShowDetailedAttitudeEntries = false;
	public bool ShowDetailedInfluenceEntries = false;
	public bool SuppressMinorNotificationsOnSidebar = true;
	public bool ShowRCIValuesOnAllPlanetOverlays = true;
	/// <summary>
	/// Null until the serializer or the reader creates it. Both make sure a PerInstallation set
	/// exists before it is used.
	/// </summary>
	public StatisticSet AllTimeStatistics;
	public const int DEFAULT_ZOOM_INCREMENTS = 20;
	/// <summary>
	/// ZoomIncrements and the pan and zoom speeds below are not part of the saved text, so they
	/// keep these initial values after a reload.
	/// </summary>
	public int ZoomIncrements = 20;
	public int BasePanSpeed = 400;
	public float KeyboardDirectZoomSpeed = 1f;
	public float WheelZoomSpeed = 3f;
	public float ScenicZoomSpeed = 0.5f;
	
	public ControlMode CurrentControlMode = ControlMode.KeyboardAction;

	public bool DisableAdditiveBlending = false;
	public bool DestroyMaterialsBetweenFrames = false;
	public bool DestroySpriteObjectsBetweenFrames = false;
	/// <summary>
	/// Saved only while true: the writer skips the key when it is false, and a missing key leaves
	/// false on load.
	/// </summary>
	public bool SimulateLatency = false;

	public const string Default_UpdateCheckURLBase = "http://updates.example/";
	/// <summary>
	/// Neither the update-check location nor WebServiceTarget is serialized, so each loaded
	/// instance starts from the constants.
	/// </summary>
	public string UpdateCheckURLBase = Default_UpdateCheckURLBase;
	public const string Default_UpdateCheckFilenameWithoutExtension = "TLFUpdatesList";
	public string UpdateCheckFilenameWithoutExtension = Default_UpdateCheckFilenameWithoutExtension;
	public string WebServiceTarget = ZenmevelWebServices.ACTUAL_WEBSERVICE_TARGET;

	//working buffers
	public float EffectiveSoundVolume = 0f;
	/// <summary>
	/// Each Effective value is the matching volume divided by 100, so it runs from 0 to 1 for
	/// in-range volumes. The setters keep these in step, and the 0 initial value is replaced when
	/// the constructor assigns the defaults through the properties.
	/// </summary>
	public float EffectiveMusicVolume = 0f;
	public float EffectiveAmbientTrackVolume = 0f;
	public float EffectiveVoiceTrackVolume = 0f;

	private const double MIN_VOL = -5000f;
	public Dictionary<AchievementType, bool> CompletedAchievementsSteam = new Dictionary<AchievementType, bool>();

	/// <summary>
	/// The constructor applies these defaults through the volume properties; they match the
	/// backing-field initializers above.
	/// </summary>
	public const int AMBIENT_DEFAULT = 20;
	public const int MUSIC_DEFAULT = 70;
	public const int SOUND_DEFAULT = 50;
	public const int VOICE_DEFAULT = 90;

	/// <summary>
	/// Window and fullscreen sizes default to the monitor's current resolution, replacing the
	/// 1024x768 initializers. DeserializeFromLines also runs this constructor, so any key missing
	/// from a file keeps these screen-based values. Volumes are set through the properties, which
	/// sets the Effective fractions to 0.5, 0.7, 0.2 and 0.9.
	/// </summary>
	public GameSettings()
	{
		this.FullscreenWidth = Screen.currentResolution.width;
		this.FullscreenHeight = Screen.currentResolution.height;
		this.FullscreenPreferredRefreshRate = Screen.currentResolution.refreshRate;
		this.WindowWidth = Screen.currentResolution.width;
		this.WindowHeight = Screen.currentResolution.height;
		this.SoundVolume = SOUND_DEFAULT;
		this.MusicVolume = MUSIC_DEFAULT;
		this.AmbientTrackVolume = AMBIENT_DEFAULT;
		this.VoiceTrackVolume = VOICE_DEFAULT;
	}

	/// <summary>
	/// The null test checks this instance's binding map, while the text is taken from the game's
	/// active settings object through Game.Instance. A null or empty description is replaced by the
	/// localized "Unbound" string.
	/// </summary>
	public string GetHumanReadableBindingDescription(KeyBind Bind)
	{
		string ToReturn = "";
		if (Bindings.Bindings[Bind] != null)
			ToReturn = Game.Instance.GameSettings.Bindings.Bindings[Bind].
				GetHumanReadableDescription(true, false, BindingDisplayPurpose.None,
				true, ResponseType.Short);

		if (ToReturn == null || ToReturn == "") //empty string
			ToReturn = Language.Current.GetValue("Unbound");

		return ToReturn;
	}

	/// <summary>
	/// Same as the one-argument overload, except that it requests SecondaryKeyboardDisplay as the
	/// display purpose.
	/// </summary>
	public string GetSecondKeyboardHumanReadableBindingDescription(KeyBind Bind)
	{
		string ToReturn = "";
		if (Bindings.Bindings[Bind] != null)
			ToReturn = Game.Instance.GameSettings.Bindings.Bindings[Bind].
				GetHumanReadableDescription( true, false,
				BindingDisplayPurpose.SecondaryKeyboardDisplay, true,
				ResponseType.Short);

		if (ToReturn == null || ToReturn == "") //empty string
			ToReturn = Language.Current.GetValue("Unbound");

		return ToReturn;
	}

	/// <summary>
	/// Same as the one-argument overload, except that the caller chooses the ResponseType instead
	/// of Short; the "Unbound" fallback still applies.
	/// </summary>
	public string GetHumanReadableBindingDescription(KeyBind Bind,
		ResponseType ResponseType)
	{
		string ToReturn = "";
		if (Bindings.Bindings[Bind] != null)
			ToReturn = Game.Instance.GameSettings.Bindings.Bindings[Bind].
				GetHumanReadableDescription(true, false, BindingDisplayPurpose.None,
				true, ResponseType);

		if (ToReturn == null || ToReturn == "") //empty string
			ToReturn = Language.Current.GetValue("Unbound");

		return ToReturn;
	}

	/// <summary>
	/// Passes the caller's display purpose and different flag values to
	/// GetHumanReadableDescription. When the result is null or empty and
	/// ReturnEmptyStringForUnbound is true, that result is returned unchanged, so the caller can
	/// get null. Otherwise the localized "Unbound" is returned.
	/// </summary>
	public string GetHumanReadableMouseBindingDescription(KeyBind Bind,
		bool ReturnEmptyStringForUnbound, BindingDisplayPurpose BindingDisplayPurpose)
	{
		string ToReturn = "";
		if (Bindings.Bindings[Bind] != null)
			ToReturn = Game.Instance.GameSettings.Bindings.Bindings[Bind].
				GetHumanReadableDescription(true, true, BindingDisplayPurpose,
				false, ResponseType.Short);

		if (ToReturn == null || ToReturn == "") //empty string
		{
			if (!ReturnEmptyStringForUnbound)
				ToReturn = Language.Current.GetValue("Unbound");
		}

		return ToReturn;
	}

	/// <summary>
	/// Always returns an empty string, so every path built from it is just the data folder followed
	/// by the base file name.
	/// </summary>
	public static string FileAddendum
	{
		get
		{
			ProcessMode ProcessMode = Game.Instance.ProcessMode;
			return "";
		}
	}
	/// <summary>
	/// Each step has its own empty catch, so a failed backup, delete or write does not stop the
	/// later steps, and nothing is reported to the caller.
	/// </summary>
	public void SaveToDisk() 
	{
		string AddendumFilename = Configuration.GetLocalApplicationDataFolder() +
			FileAddendum + "settings.dat";
		string AddendumBackupFilename = Configuration.GetLocalApplicationDataFolder() +
			FileAddendum + "settings.bak";
		#region backup old file
		try
		{
			
			// File.Move will not overwrite an existing target, so any older .bak is deleted first.
			// After the move, the previous settings remain as settings.bak.
			if ( File.Exists( AddendumFilename ))
			{
				if (File.Exists(AddendumBackupFilename))
					File.Delete(AddendumBackupFilename);
				File.Move(AddendumFilename, AddendumBackupFilename);
			}
		}
		catch
		{
		}
		#endregion backup old file

		StringBuilder Builder = new StringBuilder();
		// The text is built in memory before any file is deleted.
		WriteStateToStringBuilder(Builder);
		#region Delete Existing DAT
		try 
		{
			// The move above has usually removed the file already. This delete matters when the
			// move failed, so the write below starts with no file present.
			if (File.Exists(AddendumFilename))
				File.Delete(AddendumFilename);
		}
		catch
		{

		}
		#endregion Delete Existing DAT

		try 
		{
			Configuration.AppendTextToFile(AddendumFilename, Builder.ToString());
		}
		catch
		{
		}

		#region input bindings filenames
		string InputBindingsAddendumFilename = Configuration.GetLocalApplicationDataFolder() +
			FileAddendum + "inputbindings.dat";
		string InputBindingsAddendumBackupFilename = Configuration.GetLocalApplicationDataFolder() +
			FileAddendum + "inputbindings.bak";
		#endregion input bindings filenames
		#region backup old input bindings file
		try
		{
			
			// Same rotation as for settings.dat: the old bindings file becomes inputbindings.bak.
			if ( File.Exists( InputBindingsAddendumFilename ))
			{
				if (File.Exists(InputBindingsAddendumBackupFilename))
					File.Delete(InputBindingsAddendumBackupFilename);
				File.Move(InputBindingsAddendumFilename, InputBindingsAddendumBackupFilename);
			}
		}
		catch
		{
		}
		#endregion backup old input bindings file
		#region write input bindings to .dat file
		StringBuilder InputBindingBuilder = new StringBuilder();
		// Serialized once; the same text is written to two files below.
		WriteInputBindingsStateToStringBuilder(InputBindingBuilder);
		#region Delete Existing
		try 
		{
			// This deletes the .bak that the move just created. The .bak is then rewritten with
			// the new bindings text, and the .dat is rewritten with the same text, so both files
			// end up identical.
			if (File.Exists(InputBindingsAddendumBackupFilename))
				File.Delete(InputBindingsAddendumBackupFilename);
		}
		catch
		{

		}
		#endregion Delete Existing
		try 
		{
			Configuration.AppendTextToFile(InputBindingsAddendumBackupFilename,
					InputBindingBuilder.ToString());
		}
		catch
		{
		}
		#endregion write to .dat file
		#region Save bindings to disk
		#region Delete Existing
		try 
		{
			// Deleted before writing, as with settings.dat, so the write starts with no file
			// present.
			if (File.Exists(InputBindingsAddendumFilename))
				File.Delete(InputBindingsAddendumFilename);
		}
		catch
		{

		}
		#endregion Delete Existing
		try 
		{
			Configuration.AppendTextToFile(InputBindingsAddendumFilename,
				InputBindingBuilder.ToString());
		}
		catch
		{
		}
		#endregion Save bindings to disk

	}

	/// <summary>
	/// Written as the first line of settings.dat.
	/// </summary>
	private const int SETTINGS_VERSION = 2;
	/// <summary>
	/// Writes one "Key:Value" line per setting. Each key must match a case in DeserializeFromLines
	/// exactly, and several differ from their field names (UseVSync2, AllowEdgePanningInMetaMap,
	/// DisplayDamageNumbers, NetworkPort2, TargetFramerate2), so renaming a field must not change
	/// its key. Enums are stored as integers, so reordering an enum changes how older files load.
	/// </summary>
	public void WriteStateToStringBuilder( StringBuilder Builder )
	{
		Builder.AppendLine("SettingsVersion:" + SETTINGS_VERSION);
		Builder.AppendLine("DisableSound:" + Configuration.WriteBool(DisableSound));
		Builder.AppendLine("DisableMusic:" + Configuration.WriteBool(DisableMusic));
		Builder.AppendLine("DisableVoice:" + Configuration.WriteBool(DisableVoice));
		Builder.AppendLine("UnitPlaybacks_PauseAfterEach:" + Configuration.WriteBool(UnitPlaybacks_PauseAfterEach));
		Builder.AppendLine("AutomaticallyCheckForUpdates:" + Configuration.WriteBool(AutomaticallyCheckForUpdates));
		Builder.AppendLine("SizeWindow:" + Configuration.WriteBool(SizeWindow));
		Builder.AppendLine("UseVSync2:" + Configuration.WriteBool(UseVSync));
		Builder.AppendLine("DisableContrails:" + Configuration.WriteBool(DisableContrails));
		Builder.AppendLine("DisableExplosions:" + Configuration.WriteBool(DisableExplosions));
		Builder.AppendLine("ShowFPSInChatLog:" + Configuration.WriteBool(ShowFPSInChatLog));
		Builder.AppendLine("ShowImagesLoadingDuringGameplayInChatLog:" + Configuration.WriteBool(ShowImagesLoadingDuringGameplayInChatLog));
		Builder.AppendLine("DarkenChatterScroll:" + Configuration.WriteBool(DarkenChatterScroll));
		Builder.AppendLine("ShowRedGlowOnAllEnemies:" + Configuration.WriteBool(ShowRedGlowOnAllEnemies));
		Builder.AppendLine("AllowToRunInBackground:" + Configuration.WriteBool(AllowToRunInBackground));
		Builder.AppendLine("LastShowSaveLoadByDate:" + Configuration.WriteBool(LastShowSaveLoadByDate));
		Builder.AppendLine("IsFullscreen:" + Configuration.WriteBool(this.IsFullscreen));
		Builder.AppendLine("ReduceVisualStimulation:" + Configuration.WriteBool(this.ReduceVisualStimulation));
		Builder.AppendLine("EnableChatLogOffMode:" + Configuration.WriteBool(this.EnableChatLogOffMode));
		Builder.AppendLine("KeyboardZoomInCenterOnCursor:" + Configuration.WriteBool(this.KeyboardZoomInCenterOnCursor));
		Builder.AppendLine("MouseZoomInCenterOnCursor:" + Configuration.WriteBool(this.MouseZoomInCenterOnCursor));
		Builder.AppendLine("AllowEdgePanningInMetaMap:" + Configuration.WriteBool(this.AllowEdgePanning));
		Builder.AppendLine("AllowEdgePanningInFullscreenMode:" + Configuration.WriteBool(this.AllowEdgePanningInFullscreenMode));
		Builder.AppendLine("ShowBattlePopups2:" + Configuration.WriteBool(this.ShowBattlePopups));
		Builder.AppendLine("ShowDetailedAttitudeEntries:" + Configuration.WriteBool(this.ShowDetailedAttitudeEntries));
		Builder.AppendLine("ShowDetailedInfluenceEntries:" + Configuration.WriteBool(this.ShowDetailedInfluenceEntries));
		Builder.AppendLine("SuppressMinorNotificationsOnSidebar2:" + Configuration.WriteBool(this.SuppressMinorNotificationsOnSidebar));
		Builder.AppendLine("ShowRCIValuesOnAllPlanetOverlays2:" + Configuration.WriteBool(this.ShowRCIValuesOnAllPlanetOverlays));
		Builder.AppendLine("DisableAdditiveBlending:" + Configuration.WriteBool(this.DisableAdditiveBlending));
		Builder.AppendLine("DestroyMaterialsBetweenFrames:" + Configuration.WriteBool(this.DestroyMaterialsBetweenFrames));
		Builder.AppendLine("DestroySpriteObjectsBetweenFrames:" + Configuration.WriteBool(this.DestroySpriteObjectsBetweenFrames));
		// Only the true value is written; when the key is missing, the reader leaves the default
		// false.
		if ( this.SimulateLatency )
			Builder.AppendLine("SimulateLatency:" + Configuration.WriteBool(this.SimulateLatency));
		Builder.AppendLine("LastIronman:" + Configuration.WriteBool(this.LastIronman));
		Builder.AppendLine("DisplayDamageNumbers:" + Configuration.WriteBool(this.ShowDamageNumbers));
		Builder.AppendLine("ShowPlanetNames:" + Configuration.WriteBool(this.ShowPlanetNames));
		Builder.AppendLine("ShowAlertsOfNPCsAttackingEachOther:" + Configuration.WriteBool(this.ShowAlertsOfNPCsAttackingEachOther));
		Builder.AppendLine("WindowWidth:" + WindowWidth);
		Builder.AppendLine("WindowHeight:" + WindowHeight);
		Builder.AppendLine("NetworkPort2:" + NetworkPort);
		Builder.AppendLine("MaximumTransmissionUnit:" + MaximumTransmissionUnit);
		// The backing fields are written directly; on load the reader assigns through the
		// properties, so the Effective fractions are recomputed.
		Builder.AppendLine("soundVolume:" + soundVolume.ToString());
		Builder.AppendLine("musicVolume:" + musicVolume);
		Builder.AppendLine("ambientTrackVolume:" + ambientTrackVolume);
		Builder.AppendLine("voiceTrackVolume:" + voiceTrackVolume );
		
		Builder.AppendLine("FullscreenWidth:" + FullscreenWidth);
		Builder.AppendLine("FullscreenHeight:" + FullscreenHeight);
		Builder.AppendLine("FogOfWarDimness:" + FogOfWarDimness);
		Builder.AppendLine("FullscreenPreferredRefreshRate:" + FullscreenPreferredRefreshRate);
		Builder.AppendLine("TargetFramerate2:" + TargetFramerate);
		Builder.AppendLine("DoubleTapMilliseconds:" + DoubleTapMilliseconds);
		Builder.AppendLine("LastMapType:" + (int)LastMapType);
		Builder.AppendLine("LastStrategicDifficulty:" + (int)LastStrategicDifficulty);
		Builder.AppendLine("LastCombatDifficulty_MainGame:" + (int)LastCombatDifficulty_MainGame);
		Builder.AppendLine("LastCombatDifficulty_Practice:" + (int)LastCombatDifficulty_Practice);
		Builder.AppendLine("LastSolarMapBackgroundType:" + (int)LastSolarMapBackgroundType);
		Builder.AppendLine("LastGameModeType:" + (int)LastGameModeType);
		Builder.AppendLine("LastPlayerRace:" + (int)LastPlayerRace);

		// The key is left out while the value is the -1 default.
		if (NumberOfMinutesToAllowPlay != DEFAULT_NumberOfMinutesToAllowPlay)
			Builder.AppendLine("NumberOfMinutesToAllowPlay:" + NumberOfMinutesToAllowPlay);

		Builder.AppendLine("LastStartingYearsIntoGame:" + LastStartingYearsIntoGame);
		Builder.AppendLine("MinimapSize:" + (int)MinimapSize);
		Builder.AppendLine("MinimapMode:" + (int)MinimapMode);
		// Written with the invariant culture and read back the same way, so 1.5 is stored as "1.5"
		// on every locale and never as "1,5".
		Builder.AppendLine("CombatBackgroundBrightness:" + CombatBackgroundBrightness.ToString(CultureInfo.InvariantCulture));
		Builder.AppendLine("LastManualServerIP:" + LastManualServerIP);
		Builder.AppendLine("LastSavegame:" + LastSavegame);
		Builder.AppendLine("LastServerName:" + LastServerName);
		Builder.AppendLine("AdminPassword:" + AdminPassword);
		// AudioCheck is compressed and written only when non-empty. The texture pack and profile
		// name are always compressed, and the reader decompresses all three.
		if (AudioCheck != null && AudioCheck != "")
			Builder.AppendLine("AudioCheck:" + Compressor.CompressStringGZip(AudioCheck));
		Builder.AppendLine("CurrentTexturePack:" + Compressor.CompressStringGZip(CurrentTexturePack));
		Builder.AppendLine("LastProfileNameSelected:" + Compressor.CompressStringGZip(LastProfileNameSelected));

		Builder.AppendLine("CurrentControlMode:" + (int)CurrentControlMode);
		// Comma-separated integers with no trailing comma; conduct values 3 and 7 give
		// "LastConducts:3,7". An empty list gives "LastConducts:", which the reader skips because
		// the value is empty.
		Builder.Append("LastConducts:");
		for (int index = 0; index < LastConducts.Count; index++)
		{
			if (index != 0)
				Builder.Append(",");
			Builder.Append((int)LastConducts[index]);
		}
		Builder.AppendLine();
		Builder.Append("OptOutStatuses:");
		// Each flag is written with bool.ToString, in OptOutType index order, separated by commas.
		bool IsFirst = true;
		for ( int i = 0; i < OptOutStatuses.Length; i++)
		{
			if ( IsFirst )
				IsFirst = false;
			else
				Builder.Append(',');
			Builder.Append(OptOutStatuses[i].ToString());
		}
		Builder.AppendLine();
		// Creating the set here also fills in the field on this instance. The statistics block is
		// written last, after all the single-line settings.
		if ( this.AllTimeStatistics == null )
			this.AllTimeStatistics = new StatisticSet(StatisticsSetType.PerInstallation);
		this.AllTimeStatistics.SerializeToStringBuilder(Builder, "AllTime");
	}

	/// <summary>
	/// Tries settings.dat first. It falls back to settings.bak when the first file is missing,
	/// fails to read, or is rejected by DeserializeFromLines (which returns null on any bad line).
	/// If both fail, a default instance is used. The audio check and key bindings are applied to
	/// whichever result was chosen.
	/// </summary>
	public static GameSettings LoadFromDisk()
	{
		GameSettings ToReturn = null;

		string AddendumFilename = Configuration.GetLocalApplicationDataFolder() +
			FileAddendum + "settings.dat";
		#region settings.dat normal
		if (File.Exists(AddendumFilename)) 
		{
			try 
			{
				string[] Lines = File.ReadAllLines(AddendumFilename);
				ToReturn = DeserializeFromLines(Lines);
			}
			catch (System.Exception e) 
			{
				ZenmevelDebugging.ZenmevelDebugLog( e );
			}
		}
		#endregion settings.dat normal
		#region settings.dat backup
		if ( ToReturn == null)
		{
			AddendumFilename = Configuration.GetLocalApplicationDataFolder() +
				FileAddendum + "settings.bak";
			if (File.Exists(AddendumFilename))
			{
				try 
				{
					string[] Lines = File.ReadAllLines(AddendumFilename);
					ToReturn = DeserializeFromLines(Lines);
				}
				catch (System.Exception e) 
				{
					ZenmevelDebugging.ZenmevelDebugLog( e );
				}
			}
		}
		#endregion settings.dat backup

		if (ToReturn == null)
			ToReturn = new GameSettings();

		// Runs on every load, including for a default instance whose AudioCheck is empty.
		Game.Instance.CheckAudio(ToReturn.AudioCheck);
		// In developer mode the binding map is replaced with a new default map before the bindings
		// file is applied on top of it.
		if ( Game.Instance.IsDeveloperMode )
			ToReturn.Bindings = InputBindings.CreateDefaultInputBindings();
		ToReturn.ReadInputBindings("", "inputbindings");
		return ToReturn;
	}

	/// <summary>
	/// Reads the data folder plus SubdirectoryName plus FilenameWithoutExtension plus ".dat";
	/// SubdirectoryName is joined directly, so it must carry its own trailing separator. Only when
	/// that file is absent does it fall back to inputbindings.bak at the folder root, ignoring both
	/// arguments. A file that exists but fails to read is logged, and no fallback is tried.
	/// </summary>
	public void ReadInputBindings(string SubdirectoryName, string FilenameWithoutExtension)
	{
		#region read off disk
		string AddendumFilename = Configuration.GetLocalApplicationDataFolder() +
			SubdirectoryName + FileAddendum + FilenameWithoutExtension + ".dat";

		if (File.Exists(AddendumFilename)) 
		{
			try 
			{
				string[] Lines = File.ReadAllLines(AddendumFilename);
				DeserializeInputBindingsStateFromLines( Lines );
			}
			catch (System.Exception e) 
			{
				ZenmevelDebugging.ZenmevelDebugLog( e );
			}
		}
		else //use the regular filename
		{
			AddendumFilename = Configuration.GetLocalApplicationDataFolder() +
				FileAddendum + "inputbindings.bak";
			if (File.Exists(AddendumFilename)) 
			{
				try 
				{
					string[] Lines = File.ReadAllLines(AddendumFilename);
					DeserializeInputBindingsStateFromLines( Lines );
				}
				catch (System.Exception e) 
				{
					ZenmevelDebugging.ZenmevelDebugLog( e );
				}
			}
		}
		#endregion read off disk
	}

	/// <summary>
	/// Starts from a default instance and overwrites only the fields whose keys appear, so missing
	/// or unknown keys keep their defaults. Any exception on a line, such as Convert.ToInt32 on
	/// non-numeric text, is logged with the prefix GS1. The whole result is then null, which makes
	/// LoadFromDisk try the backup.
	/// </summary>
	public static GameSettings DeserializeFromLines(string[] Lines)
	{
		GameSettings ToReturn = new GameSettings();
		int serializationVersion = -1;

		for (int i=0;i<Lines.Length;i++)
		{
			try 
			{
				string theLine = Lines[i];
				// Splits on every colon and keeps only parts[1], so "Key:a:b" gives the value "a".
				// Lines with no colon are skipped.
				string[] parts = theLine.Split(new char[]{':'});
				if ( parts.Length < 2 )
					continue;
				string keyName = parts[0];
				string keyValue = parts[1];
				switch ( keyName )
				{
					case "DisableSound":
						ToReturn.DisableSound = Configuration.ReadBool(keyValue);
						break;
					case "DisableMusic":
						ToReturn.DisableMusic = Configuration.ReadBool(keyValue);
						break;
					case "DisableVoice":
						ToReturn.DisableVoice = Configuration.ReadBool(keyValue);
						break;
					case "UnitPlaybacks_PauseAfterEach":
						ToReturn.UnitPlaybacks_PauseAfterEach = Configuration.ReadBool(keyValue);
						break;
					case "AutomaticallyCheckForUpdates":
						ToReturn.AutomaticallyCheckForUpdates = Configuration.ReadBool(keyValue);
						break;
					case "SizeWindow":
						ToReturn.SizeWindow = Configuration.ReadBool(keyValue);
						break;
					case "UseVSync2":
						ToReturn.UseVSync = Configuration.ReadBool(keyValue);
						break;
					case "DisableContrails":
						ToReturn.DisableContrails = Configuration.ReadBool(keyValue);
						break;
					case "DisableExplosions":
						ToReturn.DisableExplosions = Configuration.ReadBool(keyValue);
						break;
					case "ShowFPSInChatLog":
						ToReturn.ShowFPSInChatLog = Configuration.ReadBool(keyValue);
						break;
					case "ShowImagesLoadingDuringGameplayInChatLog":
						ToReturn.ShowImagesLoadingDuringGameplayInChatLog = Configuration.ReadBool(keyValue);
						break;
					case "DarkenChatterScroll":
						ToReturn.DarkenChatterScroll= Configuration.ReadBool(keyValue);
						break;
					case "ShowRedGlowOnAllEnemies":
						ToReturn.ShowRedGlowOnAllEnemies = Configuration.ReadBool(keyValue);
						break;
					case "AllowToRunInBackground":
						ToReturn.AllowToRunInBackground = Configuration.ReadBool(keyValue);
						break;
					case "LastShowSaveLoadByDate":
						ToReturn.LastShowSaveLoadByDate = Configuration.ReadBool(keyValue);
						break;
					case "IsFullscreen":
						ToReturn.IsFullscreen = Configuration.ReadBool(keyValue);
						break;
					case "ReduceVisualStimulation":
						ToReturn.ReduceVisualStimulation = Configuration.ReadBool(keyValue);
						break;
					case "EnableChatLogOffMode":
						ToReturn.EnableChatLogOffMode = Configuration.ReadBool(keyValue);
						break;
					case "KeyboardZoomInCenterOnCursor":
						ToReturn.KeyboardZoomInCenterOnCursor = Configuration.ReadBool(keyValue);
						break;
					case "MouseZoomInCenterOnCursor":
						ToReturn.MouseZoomInCenterOnCursor = Configuration.ReadBool(keyValue);
						break;
					case "AllowEdgePanningInMetaMap":
						ToReturn.AllowEdgePanning = Configuration.ReadBool(keyValue);
						break;
					case "AllowEdgePanningInFullscreenMode":
						ToReturn.AllowEdgePanningInFullscreenMode = Configuration.ReadBool(keyValue);
						break;
					case "ShowBattlePopups2":
						ToReturn.ShowBattlePopups = Configuration.ReadBool(keyValue);
						break;
					case "ShowDetailedAttitudeEntries":
						ToReturn.ShowDetailedAttitudeEntries = Configuration.ReadBool(keyValue);
						break;
					case "ShowDetailedInfluenceEntries":
						ToReturn.ShowDetailedInfluenceEntries = Configuration.ReadBool(keyValue);
						break;
					case "ShowRCIValuesOnAllPlanetOverlays2":
						ToReturn.ShowRCIValuesOnAllPlanetOverlays = Configuration.ReadBool(keyValue);
						break;
					case "SuppressMinorNotificationsOnSidebar2":
						ToReturn.SuppressMinorNotificationsOnSidebar = Configuration.ReadBool(keyValue);
						break;
					case "DisableAdditiveBlending":
						ToReturn.DisableAdditiveBlending = Configuration.ReadBool(keyValue);
						break;
					case "DestroyMaterialsBetweenFrames":
						ToReturn.DestroyMaterialsBetweenFrames = Configuration.ReadBool(keyValue);
						break;
					case "DestroySpriteObjectsBetweenFrames":
						ToReturn.DestroySpriteObjectsBetweenFrames = Configuration.ReadBool(keyValue);
						break;
					case "SimulateLatency":
						ToReturn.SimulateLatency = Configuration.ReadBool(keyValue);
						break;
					case "LastIronman":
						ToReturn.LastIronman = Configuration.ReadBool(keyValue);
						break;
					case "DisplayDamageNumbers":
						ToReturn.ShowDamageNumbers = Configuration.ReadBool(keyValue);
						break;
					case "ShowPlanetNames":
						ToReturn.ShowPlanetNames = Configuration.ReadBool(keyValue);
						break;
					case "ShowAlertsOfNPCsAttackingEachOther":
						ToReturn.ShowAlertsOfNPCsAttackingEachOther = Configuration.ReadBool(keyValue);
						break;
					case "SettingsVersion":
						serializationVersion = Convert.ToInt32(keyValue);
						break;
					case "WindowWidth":
						ToReturn.WindowWidth = Convert.ToInt32(keyValue);
						break;
					case "WindowHeight":
						ToReturn.WindowHeight = Convert.ToInt32(keyValue);
						break;
						
					case "NetworkPort2":
						ToReturn.NetworkPort = Convert.ToInt32(keyValue);
						break;
					case "MaximumTransmissionUnit":
						ToReturn.MaximumTransmissionUnit = Convert.ToInt32(keyValue);
						break;

					case "soundVolume":
						// Assigned through the property so EffectiveSoundVolume is recomputed; 50
						// becomes 0.5.
						ToReturn.SoundVolume = Convert.ToInt32(keyValue);
						break;
					case "musicVolume":
						ToReturn.MusicVolume = Convert.ToInt32(keyValue);
						break;
						
					case "ambientTrackVolume":
						ToReturn.AmbientTrackVolume = Convert.ToInt32(keyValue);
						break;
					case "voiceTrackVolume":
						ToReturn.VoiceTrackVolume = Convert.ToInt32(keyValue);
						break;
					case "FullscreenWidth":
						ToReturn.FullscreenWidth = Convert.ToInt32(keyValue);
						break;
					case "FullscreenHeight":
						ToReturn.FullscreenHeight = Convert.ToInt32(keyValue);
						break;
					case "FullscreenPreferredRefreshRate":
						ToReturn.FullscreenPreferredRefreshRate = Convert.ToInt32(keyValue);
						break;
					case "FogOfWarDimness":
						ToReturn.FogOfWarDimness = Convert.ToInt32(keyValue);
						break;
					case "TargetFramerate2":
						ToReturn.TargetFramerate = Convert.ToInt32(keyValue);
						break;
					case "DoubleTapMilliseconds":
						ToReturn.DoubleTapMilliseconds = Convert.ToInt32(keyValue);
						break;
					case "LastMaxConnectedPlayers":
						// The key is recognised but its value is discarded.
						break;
					case "NumberOfMinutesToAllowPlay":
						ToReturn.NumberOfMinutesToAllowPlay = Convert.ToInt32(keyValue);
						break;

					case "LastMapType":
						// The cast does no validation: an integer with no matching enum member is
						// accepted as it is.
						ToReturn.LastMapType = (MetaMapType)Convert.ToInt32(keyValue);
						break;
					case "LastStrategicDifficulty":
						ToReturn.LastStrategicDifficulty = (StrategicDifficultyType)Convert.ToInt32(keyValue);
						break;
					case "LastCombatDifficulty_MainGame":
						ToReturn.LastCombatDifficulty_MainGame = (CombatDifficultyType)Convert.ToInt32(keyValue);
						break;
					case "LastCombatDifficulty_Practice":
						ToReturn.LastCombatDifficulty_Practice = (CombatDifficultyType)Convert.ToInt32(keyValue);
						break;
					case "LastSolarMapBackgroundType":
						ToReturn.LastSolarMapBackgroundType = (SolarMapBackgroundType)Convert.ToInt32(keyValue);
						break;
					case "LastGameModeType":
						ToReturn.LastGameModeType = (GameModeType)Convert.ToInt32(keyValue);
						break;
					case "LastPlayerRace":
						ToReturn.LastPlayerRace = (RaceType)Convert.ToInt32(keyValue);
						break;
					case "LastConducts":
						// Values are added to the existing list, so two LastConducts lines would
						// collect the entries from both.
						if ( keyValue.Length > 0 )
						{
							string[] Conducts = keyValue.Split(',');
							for ( int j = 0; j < Conducts.Length; j++ )
							{
								ToReturn.LastConducts.Add( (ConductType)Convert.ToInt32(Conducts[j]));
							}
						}
						break;
					case "LastStartingYearsIntoGame":
						ToReturn.LastStartingYearsIntoGame = Convert.ToInt32(keyValue);
						break;
					case "MinimapSize":
						ToReturn.MinimapSize = (MinimapSize)Convert.ToInt32(keyValue);
						break;
						
					case "MinimapMode":
						ToReturn.MinimapMode = (MinimapMode)Convert.ToInt32(keyValue);
						break;
						
					case "CombatBackgroundBrightness":
						ToReturn.CombatBackgroundBrightness = Convert.ToSingle(keyValue, CultureInfo.InvariantCulture);
						break;
						
					case "LastManualServerIP":
						ToReturn.LastManualServerIP = keyValue;
						break;
						
					case "LastSavegame":
						ToReturn.LastSavegame = keyValue;
						break;
					case "LastServerName":
						ToReturn.LastServerName = keyValue;
						break;
					case "AdminPassword":
						ToReturn.AdminPassword = keyValue;
						break;
					case "CurrentControlMode":
						ToReturn.CurrentControlMode = (ControlMode)Convert.ToInt32(keyValue);
						break;
					case "AudioCheck":
						ToReturn.AudioCheck = Compressor.DecompressStringGZip(keyValue);
						break;
					case "CurrentTexturePack":
						ToReturn.CurrentTexturePack = Compressor.DecompressStringGZip(keyValue);
						break;
					case "LastProfileNameSelected":
						ToReturn.LastProfileNameSelected = Compressor.DecompressStringGZip(keyValue);
						break;

					#region OptOutStatuses
					case "OptOutStatuses":
						if ( keyValue.Length > 0 )
						{
							string[] OptOutStatuses = keyValue.Split(',');
							// Stops at the shorter of the saved list and the current array, so
							// extra saved entries are dropped and slots without a saved value stay
							// false.
							for ( int j = 0; j < OptOutStatuses.Length && j < ToReturn.OptOutStatuses.Length; j++ )
							{
								ToReturn.OptOutStatuses[j] = Configuration.ReadBool(OptOutStatuses[j]);
							}
						}
						break;
					#endregion
					case "BeginningOfStatisticSet":
						// i is passed by reference so the statistics reader can move the loop past
						// the lines it consumes. Statistic sets with labels other than AllTime are
						// ignored here.
						if (keyValue == "AllTime")
							ToReturn.AllTimeStatistics = StatisticSet.ReadFromStringArray(Lines, ref i,
								StatisticsSetType.PerInstallation);
						break;
					default:
						//nothing
						break;
				}
			}
			catch (System.Exception e) 
			{
				MainCameraLogic.Instance.LogWritten("GS1: " + e.ToString(), e.StackTrace, LogType.Error, e);
				return null;
			}
		}

		// Runs only after a successful parse, so default instances built by LoadFromDisk are not
		// clamped.
		ToReturn.ClampResolutionValues();

		// Ensures a PerInstallation statistics set exists even when the file had no AllTime block.
		if (ToReturn.AllTimeStatistics == null)
			ToReturn.AllTimeStatistics = new StatisticSet(StatisticsSetType.PerInstallation);
		return ToReturn;
	}

	/// <summary>
	/// Raises each dimension to its minimum separately: an 800x600 window becomes 1024x720, while
	/// 1920x600 becomes 1920x720. Larger values are left unchanged.
	/// </summary>
	public void ClampResolutionValues()
	{

		if ( WindowWidth < 1024 ) WindowWidth = 1024;
		if ( WindowHeight < 720 ) WindowHeight = 720;

		if ( FullscreenWidth < 1024 ) FullscreenWidth = 1024;
		if ( FullscreenHeight < 720 ) FullscreenHeight = 720;
	}

	#region write input bindings to disk etc.
	/// <summary>
	/// Writes one line per entry in the form
	/// "KeyBinding:Name|key1|key2|mod1|mod2|mouse|joystick|axis|noiseIndex", which gives nine
	/// pipe-separated fields after the colon. A null binding writes "None" for the seven enum
	/// fields and 0 for the index, so the line still parses.
	/// </summary>
	private void WriteInputBindingsStateToStringBuilder( StringBuilder Builder )
	{
		foreach ( KeyValuePair<KeyBind,InputBindings.InputKeyBinding> kvp in Bindings.Bindings )
		{
			Builder.Append("KeyBinding:");
			Builder.Append(kvp.Key.ToString());
			if ( kvp.Value != null )
			{
				Builder.Append("|").Append(kvp.Value.KeyboardKey1.ToString());
				Builder.Append("|").Append(kvp.Value.KeyboardKey2.ToString());
				Builder.Append("|").Append(kvp.Value.KeyboardModifierKey1.ToString());
				Builder.Append("|").Append(kvp.Value.KeyboardModifierKey2.ToString());
				Builder.Append("|").Append(kvp.Value.MouseKey.ToString());
				Builder.Append("|").Append(kvp.Value.JoystickKey.ToString());
				Builder.Append("|").Append(kvp.Value.Axis.ToString());
				Builder.Append("|").Append(kvp.Value.AxisNoiseCancelingIndex);
			}
			else
			{
				Builder.Append("|").Append("None");
				Builder.Append("|").Append("None");
				Builder.Append("|").Append("None");
				Builder.Append("|").Append("None");
				Builder.Append("|").Append("None");
				Builder.Append("|").Append("None");
				Builder.Append("|").Append("None");
				Builder.Append("|").Append("0");
			}
			Builder.AppendLine();
		}
	}

	/// <summary>
	/// Clears the shared InputBindings reassignment buffer once, then passes each valid KeyBinding
	/// line to ReassignBinding in file order. Lines with other keys are ignored. A line with no
	/// colon throws on parts[1]; the error is logged with the prefix IB1 and only that line is
	/// skipped, while the rest of the file is still applied.
	/// </summary>
	private void DeserializeInputBindingsStateFromLines(string[] Lines)
	{
		InputBindings.tempReassignBindingBuffer.Clear();
		for (int i=0;i<Lines.Length;i++)
		{
			try 
			{
				string theLine = Lines[i];
				string[] parts = theLine.Split(new char[]{':'});
				string keyName = parts[0];
				string keyValue = parts[1];
				switch ( keyName )
				{
					case "KeyBinding":
						try
						{
							string[] binding = keyValue.Split(new char[]{'|'});
							// Lines with fewer than seven fields are ignored. Seven is the minimum
							// because the axis and noise-cancel index have fallbacks.
							if ( binding.Length < 7 )
							{
								//invalid
							}
							else
							{
								// Names are parsed with Enum.Parse, so a renamed KeyBind or
								// KeyCode member throws, and the inner catch silently drops that
								// one binding.
								KeyBind bindingEnum = (KeyBind)Enum.Parse(typeof(KeyBind), binding[0]);
								KeyCode key1 = (KeyCode)Enum.Parse(typeof(KeyCode), binding[1]);
								KeyCode key2 = (KeyCode)Enum.Parse(typeof(KeyCode), binding[2]);
								KeyCode mod1 = (KeyCode)Enum.Parse(typeof(KeyCode), binding[3]);
								KeyCode mod2 = (KeyCode)Enum.Parse(typeof(KeyCode), binding[4]);
								KeyCode mouse = (KeyCode)Enum.Parse(typeof(KeyCode), binding[5]);
								KeyCode joystick = (KeyCode)Enum.Parse(typeof(KeyCode), binding[6]);
								CustomAxis customAxis = CustomAxis.None;
								// When field 8 or 9 is missing, the current axis and noise-cancel
								// index are taken from Bindings, so this initial 5 is always
								// overwritten.
								int customAxisNoiseCancelingIndex = 5;
								if ( binding.Length > 7 )
									customAxis = (CustomAxis)Enum.Parse(typeof(CustomAxis), binding[7]);
								else
									customAxis = Bindings.GetCustomAxisForBinding( bindingEnum );
								if ( binding.Length > 8 )
									customAxisNoiseCancelingIndex = Convert.ToInt32( binding[8] );
								else
									customAxisNoiseCancelingIndex = Bindings.GetCustomAxisNoiseCancelingIndexForBinding( bindingEnum );
								
								Bindings.ReassignBinding( bindingEnum, key1, key2, mod1, mod2, mouse,
									joystick, customAxis, customAxisNoiseCancelingIndex );
							}
						}
						catch
						{
							//do nothing
						}
						break;
					default:
						//nothing
						break;
				}
			}
			catch (System.Exception e) 
			{
				MainCameraLogic.Instance.LogWritten("IB1: " + e.ToString(), e.StackTrace, LogType.Error, e);
			}
		}
	}
	#endregion write input bindings to disk etc.
}
