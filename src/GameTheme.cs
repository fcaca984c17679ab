/*
 * Holds one theme folder's backdrop: a three-by-two grid of background tiles, scrolling sprite
 * layers, a weather effect and music paths. It also keeps a static registry of the theme folders
 * found on disk. ResetThemesList scans the Themes directory and builds one GameTheme per folder.
 * Details are parsed lazily from theme.dat: the parse resets the theme, loads the tile images,
 * builds layers and sprites, then gathers every image into ThemeImages. Per frame, Update,
 * UpdateWeather, Render and RenderWeather animate and draw it, and Update stays idle while any
 * image is still pending. Save writes the same colon- and pipe-separated format the loader reads,
 * at version 3.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class GameTheme {
	/// <summary>
	/// Folders named here start with IsHiddenUntilFoundInAdventureMode set; the list copy below
	/// serves the Contains lookup in the constructor.
	/// </summary>
	private static readonly string[] ThemeFoldersThatShouldNotShowUnlessDiscoveredInAdventureMode_Array = new string[]{ "AIWar", "LavaFlat", "LastArea" };
	private static readonly List<string> ThemeFoldersThatShouldNotShowUnlessDiscoveredInAdventureMode = new List<string>( ThemeFoldersThatShouldNotShowUnlessDiscoveredInAdventureMode_Array );

	/// <summary>
	/// Bare folder name under Themes/, used to build every asset path and as the key in
	/// ThemeDictionary.
	/// </summary>
	public String ThemeFolder;

	
	/// <summary>
	/// Six tiles laid out three wide and two high; RenderBG places columns at 0, 512 and 1024 and
	/// rows at 0 and 512, relative to AlignX and AlignY. Any of them may be null and is then
	/// skipped when drawn.
	/// </summary>
	public GameImage BackgroundUpperLeft;
	public GameImage BackgroundUpperCenter;
	public GameImage BackgroundUpperRight;
	
	public GameImage BackgroundLowerLeft;
	public GameImage BackgroundLowerCenter;
	public GameImage BackgroundLowerRight;
	
	public GameImage Icon;
	
	/// <summary>
	/// Draw order follows list order, and Sprite lines in theme.dat refer to layers by their index
	/// in this list.
	/// </summary>
	public List<GameThemeLayer> Layers = new List<GameThemeLayer>();
	/// <summary>
	/// Alignment sets the backdrop offset in Render when no cutscene is active, and Weather selects
	/// the effect in UpdateWeather and RenderWeather. PrecipitationDirection and PrecipitationDrift
	/// come from Randomize, are cleared by Reset, and are never read from or written to theme.dat.
	/// </summary>
	public Alignment Alignment = Alignment.Center;
	public SceneWeatherType Weather = SceneWeatherType.None;
	public PrecipitationDirection PrecipitationDirection = PrecipitationDirection.Down;
	public int PrecipitationDrift = 0;

	public const int THEME_WIDTH = 1280;
	public const int THEME_HEIGHT = 768;
	public const int THEME_MIN_WIDTH = 800;
	public const int THEME_MIN_HEIGHT = 600;
	public const int THEME_ICON_WIDTH = 180;
	public const int THEME_ICON_HEIGHT = 48;
	
	/// <summary>
	/// False for folders without theme.dat and for the title menu folder; this decides whether a
	/// theme joins InGameThemeList or NonInGameThemeList.
	/// </summary>
	public bool IsIngame = true;
	public bool IsHiddenUntilFoundInAdventureMode = false;
	
	/// <summary>
	/// The constructor sets these to full paths. HasMusic and HasDireMusic stay false until
	/// LoadDetailsIfNotAlreadyLoaded checks that the files exist.
	/// </summary>
	public String MusicFilename = "";
	public String DireMusicFilename = "";
	public bool HasMusic = false;
	public bool HasDireMusic = false;
	
	/// <summary>
	/// Every image this theme needs: the six tile slots, possibly null, then each sprite's images.
	/// FillThemeImages rebuilds it, and it is used to judge loading progress and to queue and
	/// unload textures.
	/// </summary>
	public List<GameImage> ThemeImages = new List<GameImage>();
	
	/// <summary>
	/// hasLoadedDetails is set before theme.dat is read, so a missing file is never looked for
	/// again. loadedLines caches the file so LoadOrReload can reparse without reading disk.
	/// </summary>
	private bool hasLoadedDetails = false;
	private string[] loadedLines = null;
	
	//Used in rendering only
	public int AlignX = 0;
	/// <summary>
	/// Render overwrites these on every call before drawing, and RenderBG reads them, so they hold
	/// current values only during and after a Render call.
	/// </summary>
	public int AlignY = 0;
	/// <summary>
	/// Alpha and direction of the HeatGlow overlay. UpdateWeather keeps the alpha between 0.35 and
	/// 0.6; starting at 1.0 and rising, the first update clamps it to 0.6 and turns it downward.
	/// </summary>
	public float WeatherAlphaOffset = 1.0f;
	public bool WeatherOffsetIsUp = true;
	
	/// <summary>
	/// Only the icon is loaded eagerly; backgrounds, layers and sprites wait for
	/// LoadDetailsIfNotAlreadyLoaded. The constructor is private, so themes are created only by
	/// ResetThemesList.
	/// </summary>
	private GameTheme( String ThemeFolder ) {
		this.ThemeFolder = ThemeFolder;
		String dir = "Themes/" + ThemeFolder + "/";

		Icon = Cutscene.LoadImageRaw( dir + "Icon", 32, TextureWrapMode.Repeat );

		MusicFilename = Configuration.CurrentDirectory + dir + "Music.ogg";
		DireMusicFilename = Configuration.CurrentDirectory + dir + "MusicDire.ogg";

		IsHiddenUntilFoundInAdventureMode = ThemeFoldersThatShouldNotShowUnlessDiscoveredInAdventureMode.Contains( ThemeFolder );
	}

	/// <summary>
	/// Clears layers, images and precipitation settings before a reparse so nothing is added twice.
	/// The six tile fields are left alone and are reassigned by LoadDetailsFromLines.
	/// </summary>
	public void Reset() {
		Layers.Clear();
		PrecipitationDrift = 0;
		PrecipitationDirection = PrecipitationDirection.Down;
		Alignment = Alignment.Center;
		Weather = SceneWeatherType.None;

		ThemeImages.Clear();
	}

	/// <summary>
	/// Runs its body at most once per theme. If theme.dat is absent it returns with no tiles and no
	/// layers, so ThemeImages stays empty and GetIsLoadingThemeImages reports nothing pending.
	/// </summary>
	public void LoadDetailsIfNotAlreadyLoaded() {
		if ( hasLoadedDetails )
			return;

		hasLoadedDetails = true;
		HasMusic = File.Exists( MusicFilename );
		HasDireMusic = File.Exists( DireMusicFilename );
		
		String path = Configuration.CurrentDirectory + "Themes/" + ThemeFolder + "/theme.dat";
		if ( !File.Exists( path ) ) {
			return;
		}

		loadedLines = File.ReadAllLines( path );
		LoadDetailsFromLines( loadedLines );
	}
	
	/// <summary>
	/// When a file was read earlier, it reparses the cached lines without touching disk, which
	/// picks up a change to Cutscene.ThemeShouldUseStaticBackground. Otherwise it falls through to
	/// the first load, which does nothing if details were already attempted and no file existed.
	/// </summary>
	public void LoadOrReload() {
		if ( hasLoadedDetails && loadedLines != null )
			LoadDetailsFromLines( loadedLines );
		else
			LoadDetailsIfNotAlreadyLoaded();
	}
	
	/// <summary>
	/// Lines are handled in order, so a Version line affects only the Layer and Sprite lines after
	/// it; Save writes Version first. The value is the text between the first colon and any second
	/// colon, which is why Save replaces ':' and '|' in names with '-'. Unknown keys are ignored.
	/// </summary>
	public void LoadDetailsFromLines( String[] Lines ) {
		Reset();
		
		String[] data, info;
		String s1, s2;
		String dir = "Themes/" + ThemeFolder + "/";
				
		// Static mode loads the Static tile set and skips every Layer and Sprite line, leaving
		// only the fallback layer added at the end.
		if ( Cutscene.ThemeShouldUseStaticBackground ) {
			BackgroundUpperLeft = Cutscene.LoadImageRaw( dir + "StaticBackgroundUpperLeft", 32, TextureWrapMode.Repeat );
			BackgroundUpperCenter = Cutscene.LoadImageRaw( dir + "StaticBackgroundUpperCenter", 32, TextureWrapMode.Repeat );
			BackgroundUpperRight = Cutscene.LoadImageRaw( dir + "StaticBackgroundUpperRight", 32, TextureWrapMode.Repeat );
			
			BackgroundLowerLeft = Cutscene.LoadImageRaw( dir + "StaticBackgroundLowerLeft", 32, TextureWrapMode.Repeat );
			BackgroundLowerCenter = Cutscene.LoadImageRaw( dir + "StaticBackgroundLowerCenter", 32, TextureWrapMode.Repeat );
			BackgroundLowerRight = Cutscene.LoadImageRaw( dir + "StaticBackgroundLowerRight", 32, TextureWrapMode.Repeat );
		} else {
			BackgroundUpperLeft = Cutscene.LoadImageRaw( dir + "BackgroundUpperLeft", 32, TextureWrapMode.Repeat );
			BackgroundUpperCenter = Cutscene.LoadImageRaw( dir + "BackgroundUpperCenter", 32, TextureWrapMode.Repeat );
			BackgroundUpperRight = Cutscene.LoadImageRaw( dir + "BackgroundUpperRight", 32, TextureWrapMode.Repeat );
			
			BackgroundLowerLeft = Cutscene.LoadImageRaw( dir + "BackgroundLowerLeft", 32, TextureWrapMode.Repeat );
			BackgroundLowerCenter = Cutscene.LoadImageRaw( dir + "BackgroundLowerCenter", 32, TextureWrapMode.Repeat );
			BackgroundLowerRight = Cutscene.LoadImageRaw( dir + "BackgroundLowerRight", 32, TextureWrapMode.Repeat );
		}

		GameThemeLayer layer = null;
		GameThemeSprite sprite = null;
		SpecialSpriteType st = SpecialSpriteType.None;
		// Stays 0 until a Version line is seen, so a file without one is read as the oldest
		// format.
		int version = 0;

		foreach ( String line in Lines ) {
			data = line.Split( ':' );

			s1 = data[0];
			s2 = data[1];

			// Alignment and Weather are stored as the integer values of their enums.
			if ( s1 == "Version" )
				version = Convert.ToInt32( s2 );
			else if ( s1 == "Alignment" )
				Alignment = (Alignment)Convert.ToInt32( s2 );
			else if ( s1 == "Weather" )
				Weather = (SceneWeatherType)Convert.ToInt32( s2 );
			else if ( s1 == "Layer" && !Cutscene.ThemeShouldUseStaticBackground ) {
				// Layer fields by position: visible, drawn below background, name, scroll
				// direction, speed, cutscene drawn here, skipped during cutscene. The first three
				// are required and the rest are optional.
				info = s2.Split( '|' );
				layer = new GameThemeLayer( this );
				layer.IsVisible = Configuration.ReadBool( info[0] );
				layer.IsDrawnBelowBackground = Configuration.ReadBool( info[1] );
				layer.LayerName = info[2];
				if ( info.Length > 3 )
					layer.ScrollDirection = (ScrollingDirection)Convert.ToInt32( info[3] );
				else
					layer.ScrollDirection = ScrollingDirection.None;
				int speed = 0;
				if ( info.Length > 4 )
					speed = Convert.ToInt32( info[4] );
				// Files older than version 2 store speeds ten times smaller, so a speed of 5 in a
				// version 1 file becomes 50.
				if ( version < 2 )
					speed *= 10;
				layer.ScrollSpeedRaw = speed;
				if ( info.Length > 5 )
					layer.IsCutsceneDrawnHere = Configuration.ReadBool( info[5] );
				if ( info.Length > 6 )
					layer.IsSkippedDuringCutscene = Configuration.ReadBool( info[6] );
			} else if ( s1 == "Sprite" && !Cutscene.ThemeShouldUseStaticBackground ) {
				// Sprite fields by position: 0 image name, 2 and 3 location, 4 layer index, 5
				// name, 6 special type, 9 side length, 10 and 11 UV scroll direction and speed, 12
				// and 13 flips, 14 rotation, 15 keyframing, 16 alpha. Fields 1, 7 and 8 are not
				// read, and the line needs at least four fields.
				info = s2.Split( '|' );
			
				// The new layer is not stored here; the lookup below reads Layers by index, and a
				// sprite line without a layer index uses Layers[0].
				if (Layers.Count == 0)
					new GameThemeLayer( this );

				// The index counts Layer lines in parse order, so every Layer line must come
				// before the Sprite lines, as Save writes them. An index outside Layers makes the
				// list indexer throw.
				if ( info.Length > 4 )
					layer = Layers[Convert.ToInt32( info[4] )];
				else
					layer = Layers[0];
			
				if ( info.Length > 6 )
					st = (SpecialSpriteType)Convert.ToInt32( info[6] );
				else
					st = SpecialSpriteType.None;
			
				sprite = new GameThemeSprite( layer );
			
				// Special sprites take their type instead of an image, so field 0 is used only for
				// ordinary sprites.
				if ( st == SpecialSpriteType.None )
					sprite.SetImage( info[0] );
				else
					sprite.SpecialType = st;
			
				// Location is read as a whole number and converted to FInt; Save writes it back
				// through IntValue.
				sprite.LocationX = (FInt)Convert.ToInt32( info[2] );
				sprite.LocationY = (FInt)Convert.ToInt32( info[3] );
			
				if ( info.Length > 5 )
					sprite.SpriteName = info[5];
				
				if ( info.Length > 9)
					sprite.SideLength = Convert.ToInt32(info[9]);
				
				if ( info.Length > 10)
					sprite.UVScrollDirection = (ScrollingDirection)Convert.ToInt32(info[10]);
				else
					sprite.UVScrollDirection = ScrollingDirection.None;
				
				int speed = 0;
				if ( info.Length > 11 )
					speed = Convert.ToInt32( info[11] );
				// UV speed is scaled by ten for pre-version-2 files in the same way as layer
				// speed.
				if ( version < 2 )
					speed *= 10;
				sprite.UVScrollSpeedRaw = speed;
				
				if (info.Length > 12)
					sprite.FlipTextureX = Configuration.ReadBool(info[12]);
				else
					sprite.FlipTextureX = false;

				if (info.Length > 13)
					sprite.FlipTextureY = Configuration.ReadBool(info[13]);
				else
					sprite.FlipTextureY = false;

				if (info.Length > 14)
					sprite.Rotation = Convert.ToInt32(info[14]);
				else
					sprite.Rotation = 0;

				// An empty or missing field 15 means no keyframing. Version 3 and later files
				// store it through EncodeTo64, as Save does, while older files hold a
				// GZip-compressed string.
				if(info.Length > 15 && info[15].Length > 0) {
					if (version >= 3) {
						sprite.Keyframing = Compressor.DecodeFrom64(info[15]);
					}else{
						sprite.Keyframing = Compressor.DecompressStringGZip( info[15], false );
					}
				} else {
					sprite.Keyframing = "";
				}

				// Alpha defaults to 1000 when the field is absent.
				if (info.Length > 16)
					sprite.AlphaInt = Convert.ToInt32(info[16]);
				else
					sprite.AlphaInt = 1000;
			}
		}
		
		//In case theme is already able to be rendered, but layers were inadvertently not constructed
		if (Layers.Count == 0)
			new GameThemeLayer( this );
		
		// Must run after the layers and sprites exist, since it gathers their images.
		FillThemeImages();
	}
	
	/// <summary>
	/// Returns white. It serves as the tint for the tile grid, the sprites and the weather.
	/// </summary>
	public static Color GetBackgroundDiffuse() {
		return Color.white;
	}

	/// <summary>
	/// Rain gets the direction cast from 0, 1 or 2, water gets 3 or 4, AIWar always gets Right,
	/// Sparkle always gets Up, and any other weather gets Down. Drift is drawn from -4 to 4
	/// inclusive. Weather code picks an animator only for Down, DiagonalLeft and DiagonalRight with
	/// rain, and only for Left or Right with water and AIWar; any other direction shows no weather.
	/// </summary>
	public void Randomize() {
		switch ( Weather ) {
			case (SceneWeatherType.RainDark):
			case (SceneWeatherType.RainLight):
				PrecipitationDirection = (PrecipitationDirection)Configuration.PermanentRandom.Next( 0, 3 );
				break;
			case ( SceneWeatherType.Water ):
				PrecipitationDirection = (PrecipitationDirection)Configuration.PermanentRandom.Next( 3, 5 );
				break;
			case ( SceneWeatherType.AIWar ):
				PrecipitationDirection = PrecipitationDirection.Right;
				break;
			case ( SceneWeatherType.Sparkle ):
				PrecipitationDirection = PrecipitationDirection.Up;
				break;
			default:
				PrecipitationDirection = PrecipitationDirection.Down;
				break;
		}

		PrecipitationDrift = Configuration.PermanentRandom.Next( -4, 5 );
	}

	/// <summary>
	/// Animates visible layers only, and nothing while any theme image is still pending; that check
	/// also queues pending images for loading.
	/// </summary>
	public void Update() {
		//don't draw it unless its loaded
		if ( GetIsLoadingThemeImages() )
			return;
		
		foreach ( GameThemeLayer layer in Layers ) {
			if ( !layer.IsVisible )
				continue;
			layer.Update();
		}
	}
	
	/// <summary>
	/// Draws the layers marked below the background, then the tile grid, then the HeatGlow overlay,
	/// then the remaining layers. An active cutscene is drawn after each layer flagged
	/// IsCutsceneDrawnHere, or last if no layer drew it.
	/// </summary>
	public void Render(UnityRenderer R) {
		Color BackgroundDiffuse = GetBackgroundDiffuse();

		AlignX = 0;
		AlignY = 0;
		// During a cutscene its offsets position the backdrop. Otherwise the offsets come from
		// Alignment and the cutscene offsets are zeroed.
		if (Cutscene.CurrentScene != null) {
			AlignX = Cutscene.ThemeOffsetX;
			AlignY = Cutscene.ThemeOffsetY;
		}else{
			// Horizontal shift: Center, N and S move left by 1280/10 = 128, NE, SE and E by 256,
			// and the rest stay at 0. Vertical shift: Center, E and W move up by 768/32 = 24, S,
			// SE and SW by 48, and the rest stay at 0. Center thus gives (-128, -24).
			switch ( Alignment ) {
				case ( Alignment.Center ):
				case ( Alignment.N ):
				case ( Alignment.S ):
					AlignX = -THEME_WIDTH / 10;
					break;
				case ( Alignment.NE ):
				case ( Alignment.SE ):
				case ( Alignment.E ):
					AlignX = -THEME_WIDTH / 5;
					break;
			}

			switch ( Alignment ) {
				case ( Alignment.Center ):
				case ( Alignment.E ):
				case ( Alignment.W ):
					AlignY = -THEME_HEIGHT / 32;
					break;
				case ( Alignment.S ):
				case ( Alignment.SE ):
				case ( Alignment.SW ):
					AlignY = -THEME_HEIGHT / 16;
					break;
			}
			
			Cutscene.ThemeOffsetX = 0;
			Cutscene.ThemeOffsetY = 0;
		}


		GameThemeLayer CurrentHoverLayer = null;
		GameThemeSprite CurrentHoverSprite = null;
		
		bool ShownCutsceneUnderBackground = false;
		foreach ( GameThemeLayer layer in Layers ) {
			if ( !layer.IsVisible || !layer.IsDrawnBelowBackground )
				continue;
			// Layers flagged IsSkippedDuringCutscene are hidden only while a cutscene is active.
			bool skipDuringCutscene = layer.IsSkippedDuringCutscene && Cutscene.CurrentScene != null;
			if(skipDuringCutscene)
				continue;
			// Layers below the background ignore the shake offset; only the tile grid and the
			// upper layers move with it.
			foreach ( GameThemeSprite sprite in layer.Sprites )
				sprite.Render( R, AlignX, AlignY, sprite == CurrentHoverSprite ? Color.yellow : ( layer == CurrentHoverLayer ? ColorMath.Pink : BackgroundDiffuse ) );
						
			if (layer.IsCutsceneDrawnHere && Cutscene.CurrentScene != null) {
				Cutscene.CurrentScene.RenderFromInTheme(R);
				ShownCutsceneUnderBackground = true;
			}
		}
		
		// The shake offset applies only when reduced visual stimulation is off and a shaker
		// exists.
		int BackgroundOffset = 0;
		if (!Cutscene.ReducedVisualStimulation && Cutscene.CurrentBackgroundShaker != null)
			BackgroundOffset = Cutscene.CurrentBackgroundShaker.ShakeOffset;

		
		// Before the shifted grid is drawn, the column on the side it moves away from is drawn
		// unshifted, so the strip the shift uncovers stays filled. A positive offset repeats the
		// left column, and a negative one repeats the right column.
		if (BackgroundOffset > 0) {
			if ( BackgroundUpperLeft != null )
				R.DrawImage( BackgroundUpperLeft, AlignX, AlignY, BackgroundDiffuse, ShaderType.Normal, DrawLayer: DrawLayer.CutsceneGraphics );
			if ( BackgroundLowerLeft != null )
				R.DrawImage( BackgroundLowerLeft, AlignX, 512 + AlignY, BackgroundDiffuse, ShaderType.Normal, DrawLayer: DrawLayer.CutsceneGraphics );
		}else if (BackgroundOffset < 0) {
			if ( BackgroundUpperRight != null )
				R.DrawImage( BackgroundUpperRight, 1024 + AlignX, AlignY, BackgroundDiffuse, ShaderType.Normal, DrawLayer: DrawLayer.CutsceneGraphics );
			if ( BackgroundLowerRight != null )
				R.DrawImage( BackgroundLowerRight, 1024 + AlignX, 512 + AlignY, BackgroundDiffuse, ShaderType.Normal, DrawLayer: DrawLayer.CutsceneGraphics );
		}

		// The grid itself moves horizontally by the shake offset.
		RenderBG(R, BackgroundOffset, 0, ShaderType.Normal, BackgroundDiffuse);
		
		// HeatGlow redraws the whole grid additively in dark orange, unshaken, with alpha taken
		// from WeatherAlphaOffset.
		if (!Cutscene.ThemeShouldUseStaticBackground) {
			switch ( Weather ) {
				case	( SceneWeatherType.HeatGlow ):					
					RenderBG(R, 0, 0, ShaderType.Additive, new Color(ColorMath.DarkOrange.r, ColorMath.DarkOrange.g, ColorMath.DarkOrange.b, WeatherAlphaOffset));
					break;
			}
		}
		
		// The remaining visible layers get the shake offset added to their X position.
		foreach ( GameThemeLayer layer in Layers ) {
			if ( !layer.IsVisible || layer.IsDrawnBelowBackground )
				continue;
			bool skipDuringCutscene = layer.IsSkippedDuringCutscene && Cutscene.CurrentScene != null;
			if(skipDuringCutscene)
				continue;
			foreach ( GameThemeSprite sprite in layer.Sprites )
				sprite.Render( R, AlignX + BackgroundOffset, AlignY, sprite == CurrentHoverSprite ? Color.yellow : ( layer == CurrentHoverLayer ? ColorMath.Pink : BackgroundDiffuse ) );
			
			if (layer.IsCutsceneDrawnHere && Cutscene.CurrentScene != null) {
				Cutscene.CurrentScene.RenderFromInTheme(R);
				ShownCutsceneUnderBackground = true;
			}
		}
		
		// Ensures an active cutscene is drawn on top when no flagged layer drew it.
		if (!ShownCutsceneUnderBackground && Cutscene.CurrentScene != null)
			Cutscene.CurrentScene.RenderFromInTheme(R);
	}
	
	/// <summary>
	/// Draws each non-null tile at its grid cell: x at 0, 512 or 1024 and y at 0 or 512, each plus
	/// AlignX, AlignY and the given offset. One shader and one tint are used for all six tiles.
	/// </summary>
	private void RenderBG(UnityRenderer R, int OffsetX, int OffsetY, ShaderType ShaderType, Color BackgroundDiffuse) {
		if ( BackgroundUpperLeft != null )
			R.DrawImage( BackgroundUpperLeft, AlignX + OffsetX, AlignY + OffsetY, BackgroundDiffuse, ShaderType, DrawLayer: DrawLayer.CutsceneGraphics );
		if ( BackgroundUpperCenter != null )
			R.DrawImage( BackgroundUpperCenter, 512 + AlignX + OffsetX, AlignY + OffsetY, BackgroundDiffuse, ShaderType, DrawLayer: DrawLayer.CutsceneGraphics );
		if ( BackgroundUpperRight != null )
			R.DrawImage( BackgroundUpperRight, 1024 + AlignX + OffsetX, AlignY + OffsetY, BackgroundDiffuse, ShaderType, DrawLayer: DrawLayer.CutsceneGraphics );

		if ( BackgroundLowerLeft != null )
			R.DrawImage( BackgroundLowerLeft, AlignX + OffsetX, 512 + AlignY + OffsetY, BackgroundDiffuse, ShaderType, DrawLayer: DrawLayer.CutsceneGraphics );
		if ( BackgroundLowerCenter != null )
			R.DrawImage( BackgroundLowerCenter, 512 + AlignX + OffsetX, 512 + AlignY + OffsetY, BackgroundDiffuse, ShaderType, DrawLayer: DrawLayer.CutsceneGraphics );
		if ( BackgroundLowerRight != null )
			R.DrawImage( BackgroundLowerRight, 1024 + AlignX + OffsetX, 512 + AlignY + OffsetY, BackgroundDiffuse, ShaderType, DrawLayer: DrawLayer.CutsceneGraphics );
	}
	
	/// <summary>
	/// Animators are static, shared by every theme and created on first use, one per weather and
	/// direction, so they outlive a switch of theme.
	/// </summary>
	private static WeatherAnimator RainDarkAnimator = null;
	private static WeatherAnimator RainDarkDiagonalLeftAnimator = null;
	private static WeatherAnimator RainDarkDiagonalRightAnimator = null;
	private static WeatherAnimator SnowAnimator = null;
	private static WeatherAnimator SnowLightAnimator = null;
	private static WeatherAnimator SparkleAnimator = null;
	private static WeatherAnimator WaterAnimatorLeft = null;
	private static WeatherAnimator WaterAnimatorRight = null;
	private static WeatherAnimator RainLightAnimator = null;
	private static WeatherAnimator RainLightDiagonalLeftAnimator = null;
	private static WeatherAnimator RainLightDiagonalRightAnimator = null;
	private static WeatherAnimator AIWarAnimatorLeft = null;
	private static WeatherAnimator AIWarAnimatorRight = null;
	/// <summary>
	/// Advances the current weather one step and does nothing in static background mode. Rain
	/// passes zero drift, while snow, sparkle, water and AIWar pass PrecipitationDrift.
	/// </summary>
	public void UpdateWeather() {
		if (Cutscene.ThemeShouldUseStaticBackground)
			return;
		switch(Weather) {
			case	( SceneWeatherType.HeatGlow ):
				// The alpha rises by 0.004 per call up to 0.6 and falls by 0.006 down to 0.35. A
				// full cycle therefore takes about 63 rising calls and 42 falling calls.
				if(WeatherOffsetIsUp) {
					WeatherAlphaOffset += 0.004f;
										
					if(WeatherAlphaOffset > 0.6f) {
						WeatherAlphaOffset = 0.6f;
						WeatherOffsetIsUp = false;
					}
				}else{
					WeatherAlphaOffset -= 0.006f;
										
					if(WeatherAlphaOffset < 0.35f) {
						WeatherAlphaOffset = 0.35f;
						WeatherOffsetIsUp = true;
					}
				}
				break;
			case	( SceneWeatherType.RainDark ):
				WeatherAnimator RainDarkCurrentAnimator = null;
				if ( RainDarkAnimator == null )
					RainDarkAnimator = new WeatherAnimator( SceneWeatherType.RainDark, PrecipitationDirection.Down );
				if ( RainDarkDiagonalLeftAnimator == null )
					RainDarkDiagonalLeftAnimator = new WeatherAnimator( SceneWeatherType.RainDark, PrecipitationDirection.DiagonalLeft );
				if ( RainDarkDiagonalRightAnimator == null )
					RainDarkDiagonalRightAnimator = new WeatherAnimator( SceneWeatherType.RainDark, PrecipitationDirection.DiagonalRight );
				// All three rain animators are created together, but only the one matching the
				// current direction advances. Any other direction leaves the selection null, and
				// nothing updates.
				switch ( PrecipitationDirection ) {
					case ( PrecipitationDirection.Down ):
						RainDarkCurrentAnimator = RainDarkAnimator;
						break;
					case ( PrecipitationDirection.DiagonalLeft ):
						RainDarkCurrentAnimator = RainDarkDiagonalLeftAnimator;
						break;
					case ( PrecipitationDirection.DiagonalRight ):
						RainDarkCurrentAnimator = RainDarkDiagonalRightAnimator;
						break;
				}
				if ( RainDarkCurrentAnimator != null )
					RainDarkCurrentAnimator.UpdatePositions(0);
				break;
			case ( SceneWeatherType.RainLight ):
				WeatherAnimator RainLightCurrentAnimator = null;
				if ( RainLightAnimator == null )
					RainLightAnimator = new WeatherAnimator( SceneWeatherType.RainLight, PrecipitationDirection.Down );
				if ( RainLightDiagonalLeftAnimator == null )
					RainLightDiagonalLeftAnimator = new WeatherAnimator( SceneWeatherType.RainLight, PrecipitationDirection.DiagonalLeft );
				if ( RainLightDiagonalRightAnimator == null )
					RainLightDiagonalRightAnimator = new WeatherAnimator( SceneWeatherType.RainLight, PrecipitationDirection.DiagonalRight );
				switch ( PrecipitationDirection ) {
					case ( PrecipitationDirection.Down ):
						RainLightCurrentAnimator = RainLightAnimator;
						break;
					case ( PrecipitationDirection.DiagonalLeft ):
						RainLightCurrentAnimator = RainLightDiagonalLeftAnimator;
						break;
					case ( PrecipitationDirection.DiagonalRight ):
						RainLightCurrentAnimator = RainLightDiagonalRightAnimator;
						break;
				}
				if ( RainLightCurrentAnimator != null )
					RainLightCurrentAnimator.UpdatePositions(0);
				break;
			case ( SceneWeatherType.Snow ):
				if ( SnowAnimator == null )
					SnowAnimator = new WeatherAnimator( SceneWeatherType.Snow, PrecipitationDirection.Down );
				if ( SnowAnimator != null )
					SnowAnimator.UpdatePositions(PrecipitationDrift);
				break;
			case ( SceneWeatherType.SnowLight ):
				if ( SnowLightAnimator == null )
					SnowLightAnimator = new WeatherAnimator( SceneWeatherType.SnowLight, PrecipitationDirection.Down );
				if ( SnowLightAnimator != null )
					SnowLightAnimator.UpdatePositions(PrecipitationDrift);
				break;
			case ( SceneWeatherType.Sparkle ):
				if ( SparkleAnimator == null )
					SparkleAnimator = new WeatherAnimator( SceneWeatherType.Sparkle, PrecipitationDirection.Up );
				if ( SparkleAnimator != null )
					SparkleAnimator.UpdatePositions(PrecipitationDrift);
				break;
			case ( SceneWeatherType.Water ):
				WeatherAnimator WaterCurrentAnimator = null;
				if ( WaterAnimatorLeft == null )
					WaterAnimatorLeft = new WeatherAnimator( SceneWeatherType.Water, PrecipitationDirection.Left );
				if ( WaterAnimatorRight == null )
					WaterAnimatorRight = new WeatherAnimator( SceneWeatherType.Water, PrecipitationDirection.Right );
				switch ( PrecipitationDirection ) {
					case ( PrecipitationDirection.Left ):
						WaterCurrentAnimator = WaterAnimatorLeft;
						break;
					case ( PrecipitationDirection.Right ):
						WaterCurrentAnimator = WaterAnimatorRight;
						break;
				}
				if ( WaterCurrentAnimator != null )
					WaterCurrentAnimator.UpdatePositions(PrecipitationDrift);
				break;
			case ( SceneWeatherType.AIWar ):
				WeatherAnimator AIWarCurrentAnimator = null;
				if ( AIWarAnimatorLeft == null )
					AIWarAnimatorLeft = new WeatherAnimator( SceneWeatherType.AIWar, PrecipitationDirection.Left );
				if ( AIWarAnimatorRight == null )
					AIWarAnimatorRight = new WeatherAnimator( SceneWeatherType.AIWar, PrecipitationDirection.Right );
				switch ( PrecipitationDirection ) {
					case ( PrecipitationDirection.Left ):
						AIWarCurrentAnimator = AIWarAnimatorLeft;
						break;
					case ( PrecipitationDirection.Right ):
						AIWarCurrentAnimator = AIWarAnimatorRight;
						break;
				}
				if ( AIWarCurrentAnimator != null )
					AIWarCurrentAnimator.UpdatePositions(PrecipitationDrift);
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Mirrors UpdateWeather's lazy creation and selection, but draws instead of advancing.
	/// HeatGlow draws nothing here because Render handles it. FillThemeImages calls this with
	/// drawing switched off.
	/// </summary>
	public void RenderWeather(UnityRenderer R) {
		if (Cutscene.ThemeShouldUseStaticBackground)
			return;
		Color BackgroundDiffuse = GetBackgroundDiffuse();

		switch(Weather) {
			case	( SceneWeatherType.HeatGlow ):
				break;
			case	( SceneWeatherType.RainDark ):
				WeatherAnimator RainDarkCurrentAnimator = null;
				if ( RainDarkAnimator == null )
					RainDarkAnimator = new WeatherAnimator( SceneWeatherType.RainDark, PrecipitationDirection.Down );
				if ( RainDarkDiagonalLeftAnimator == null )
					RainDarkDiagonalLeftAnimator = new WeatherAnimator( SceneWeatherType.RainDark, PrecipitationDirection.DiagonalLeft );
				if ( RainDarkDiagonalRightAnimator == null )
					RainDarkDiagonalRightAnimator = new WeatherAnimator( SceneWeatherType.RainDark, PrecipitationDirection.DiagonalRight );
				switch ( PrecipitationDirection ) {
					case ( PrecipitationDirection.Down ):
						RainDarkCurrentAnimator = RainDarkAnimator;
						break;
					case ( PrecipitationDirection.DiagonalLeft ):
						RainDarkCurrentAnimator = RainDarkDiagonalLeftAnimator;
						break;
					case ( PrecipitationDirection.DiagonalRight ):
						RainDarkCurrentAnimator = RainDarkDiagonalRightAnimator;
						break;
				}
				if ( RainDarkCurrentAnimator != null )
					RainDarkCurrentAnimator.Render( R, BackgroundDiffuse );
				break;
			case ( SceneWeatherType.RainLight ):
				WeatherAnimator RainLightCurrentAnimator = null;
				if ( RainLightAnimator == null )
					RainLightAnimator = new WeatherAnimator( SceneWeatherType.RainLight, PrecipitationDirection.Down );
				if ( RainLightDiagonalLeftAnimator == null )
					RainLightDiagonalLeftAnimator = new WeatherAnimator( SceneWeatherType.RainLight, PrecipitationDirection.DiagonalLeft );
				if ( RainLightDiagonalRightAnimator == null )
					RainLightDiagonalRightAnimator = new WeatherAnimator( SceneWeatherType.RainLight, PrecipitationDirection.DiagonalRight );
				switch ( PrecipitationDirection ) {
					case ( PrecipitationDirection.Down ):
						RainLightCurrentAnimator = RainLightAnimator;
						break;
					case ( PrecipitationDirection.DiagonalLeft ):
						RainLightCurrentAnimator = RainLightDiagonalLeftAnimator;
						break;
					case ( PrecipitationDirection.DiagonalRight ):
						RainLightCurrentAnimator = RainLightDiagonalRightAnimator;
						break;
				}
				if ( RainLightCurrentAnimator != null )
					RainLightCurrentAnimator.Render( R, BackgroundDiffuse );
				break;
			case ( SceneWeatherType.Snow ):
				if ( SnowAnimator == null )
					SnowAnimator = new WeatherAnimator( SceneWeatherType.Snow, PrecipitationDirection.Down );
				if ( SnowAnimator != null )
					SnowAnimator.Render( R, BackgroundDiffuse );
				break;
			case ( SceneWeatherType.SnowLight ):
				if ( SnowLightAnimator == null )
					SnowLightAnimator = new WeatherAnimator( SceneWeatherType.SnowLight, PrecipitationDirection.Down );
				if ( SnowLightAnimator != null )
					SnowLightAnimator.Render( R, BackgroundDiffuse );
				break;
			case ( SceneWeatherType.Sparkle ):
				if ( SparkleAnimator == null )
					SparkleAnimator = new WeatherAnimator( SceneWeatherType.Sparkle, PrecipitationDirection.Up );
				if ( SparkleAnimator != null )
					SparkleAnimator.Render( R, BackgroundDiffuse );
				break;
			case ( SceneWeatherType.Water ):
				WeatherAnimator WaterCurrentAnimator = null;
				if ( WaterAnimatorLeft == null )
					WaterAnimatorLeft = new WeatherAnimator( SceneWeatherType.Water, PrecipitationDirection.Left );
				if ( WaterAnimatorRight == null )
					WaterAnimatorRight = new WeatherAnimator( SceneWeatherType.Water, PrecipitationDirection.Right );
				switch ( PrecipitationDirection ) {
					case ( PrecipitationDirection.Left ):
						WaterCurrentAnimator = WaterAnimatorLeft;
						break;
					case ( PrecipitationDirection.Right ):
						WaterCurrentAnimator = WaterAnimatorRight;
						break;
				}
				if ( WaterCurrentAnimator != null )
					WaterCurrentAnimator.Render( R, BackgroundDiffuse );
				break;
			case ( SceneWeatherType.AIWar ):
				WeatherAnimator AIWarCurrentAnimator = null;
				if ( AIWarAnimatorLeft == null )
					AIWarAnimatorLeft = new WeatherAnimator( SceneWeatherType.AIWar, PrecipitationDirection.Left );
				if ( AIWarAnimatorRight == null )
					AIWarAnimatorRight = new WeatherAnimator( SceneWeatherType.AIWar, PrecipitationDirection.Right );
				switch ( PrecipitationDirection ) {
					case ( PrecipitationDirection.Left ):
						AIWarCurrentAnimator = AIWarAnimatorLeft;
						break;
					case ( PrecipitationDirection.Right ):
						AIWarCurrentAnimator = AIWarAnimatorRight;
						break;
				}
				if ( AIWarCurrentAnimator != null )
					AIWarCurrentAnimator.Render( R, BackgroundDiffuse );
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Triggers the detail load if needed, then counts images that have neither a texture nor a
	/// failure. The count reaches zero once every image has loaded or failed.
	/// </summary>
	public int GetLoadingThemeImageCount() {
		LoadDetailsIfNotAlreadyLoaded();
		
		int ret = 0;
		foreach ( GameImage GI in ThemeImages )
			if ( GI.Texture == null && !GI.FailedToLoad )
				ret++;
		return ret;
	}

	/// <summary>
	/// On the first pending image it queues the whole set at normal priority and returns true, so a
	/// caller polling this each frame queues again until loading ends.
	/// </summary>
	public bool GetIsLoadingThemeImages() {
		LoadDetailsIfNotAlreadyLoaded();
		
		foreach ( GameImage GI in ThemeImages ) {
			if ( GI.Texture == null && !GI.FailedToLoad ) {
				LoadThemeImages( false );
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The six tile slots are always added, null or not, followed by up to two images per sprite.
	/// </summary>
	public void FillThemeImages() {
		ThemeImages.Clear();
		ThemeImages.Add( BackgroundUpperLeft );
		ThemeImages.Add( BackgroundUpperCenter );
		ThemeImages.Add( BackgroundUpperRight );
		ThemeImages.Add( BackgroundLowerLeft );
		ThemeImages.Add( BackgroundLowerCenter );
		ThemeImages.Add( BackgroundLowerRight );
		
		GameImage image;
		foreach ( GameThemeLayer layer in Layers ) {
			foreach ( GameThemeSprite sprite in layer.Sprites ) {
				image = sprite.GetImage1();
				if ( image != null )
					ThemeImages.Add( image );
				image = sprite.GetImage2();
				if ( image != null )
					ThemeImages.Add( image );
			}
		}
	
		// Runs the weather render pass with drawing turned off, so the static animators for this
		// theme's weather and current direction exist after loading. The shared renderer is
		// created first if it does not exist yet.
		if ( Game.Instance.renderer == null )
			Game.Instance.renderer = new UnityRenderer();
		Game.Instance.renderer.ActuallyDrawImages = false;
		RenderWeather( Game.Instance.renderer );
		Game.Instance.renderer.ActuallyDrawImages = true;
	}

	/// <summary>
	/// The title menu theme always loads at high priority. The flag is only ever set to true here,
	/// never cleared, so a high-priority request stays on those images.
	/// </summary>
	public void LoadThemeImages( bool IsHighPriority ) {
		LoadDetailsIfNotAlreadyLoaded();
		
		if ( this == GameTheme.TitleMenu )
			IsHighPriority = true;
		
		foreach ( GameImage GI in ThemeImages ) {
			if ( GI != null ) {
				if ( IsHighPriority )
					GI.IsHighPriorityLoad = true;
				GI.QueueForLoading();
			}
		}
	}

	/// <summary>
	/// Keeps the title menu textures, and keeps everything while a cutscene is active; otherwise it
	/// frees the texture of every non-null image.
	/// </summary>
	public void UnloadThemeImages() {
		if ( this == GameTheme.TitleMenu )
			return;
		if ( Cutscene.CurrentScene != null )
			return;

		foreach ( GameImage GI in ThemeImages ) {
			if ( GI != null )
				GI.UnloadTexture();
		}
	}

	public static GameTheme TitleMenu = null;

	public static Dictionary<string,GameTheme> ThemeDictionary = new Dictionary<string,GameTheme>();

	public static List<GameTheme> ThemeList = new List<GameTheme>();
	public static List<GameTheme> NonInGameThemeList = new List<GameTheme>();
	public static List<GameTheme> InGameThemeList = new List<GameTheme>();

	/// <summary>
	/// Rebuilds the registry from the folders under Themes/, skipping empty names and names
	/// starting with '.'. Any exception, such as a missing directory, is swallowed, leaving
	/// whatever was added before it.
	/// </summary>
	public static void ResetThemesList() {
		ThemeDictionary.Clear();
		ThemeList.Clear();
		NonInGameThemeList.Clear();
		InGameThemeList.Clear();
		
		TitleMenu = null;
		
		try{
			String[] themes = Directory.GetDirectories( Configuration.CurrentDirectory + "Themes/" );
			String name = "";
			foreach ( String theme in themes ) {
				name = Path.GetFileName( theme );
				if ( name.StartsWith( "." ) || name == "" ) {
					continue;
				}
				GameTheme GT = new GameTheme( name );
				ThemeList.Add( GT );
				ThemeDictionary[GT.ThemeFolder] = GT;
				// A theme counts as in-game only if it has theme.dat. A folder path ending in
				// titlemenu, in any letter case, becomes TitleMenu and is never in-game.
				GT.IsIngame = File.Exists( theme + "/theme.dat" );
				if(theme.ToLower().EndsWith("titlemenu")) {
					GT.IsIngame = false;
					TitleMenu = GT;
				}
				if ( GT.IsIngame )
					InGameThemeList.Add( GT );
				else
					NonInGameThemeList.Add( GT );
			}
		}catch(Exception){
		}
	}
	/// <summary>
	/// Rewrites theme.dat in full at version 3: header lines first, then every Layer line, then
	/// every Sprite line, which is the order the loader needs for its layer indexes. ShowPopup adds
	/// a localized confirmation message.
	/// </summary>
	public void Save( bool ShowPopup ) {
		String path = Configuration.CurrentDirectory + "Themes/" + ThemeFolder + "/theme.dat";
		StringBuilder sb = new StringBuilder();
		
		sb.AppendLine( "Version:3" );
		sb.AppendLine( "Alignment:" + (int)Alignment );
		sb.AppendLine( "Weather:" + (int)Weather );
		
		// Pipes and colons in names become '-' so the split on ':' and '|' still lines up on
		// reload.
		foreach ( GameThemeLayer layer in Layers )
			sb.AppendLine( "Layer:" + Configuration.WriteBool( layer.IsVisible ) + "|" + Configuration.WriteBool( layer.IsDrawnBelowBackground ) + "|" + layer.LayerName.Replace( "|", "-" ).Replace( ":", "-" ) + "|" + (int)layer.ScrollDirection + "|" + layer.ScrollSpeedRaw + "|" + layer.IsCutsceneDrawnHere.ToString() + "|" + layer.IsSkippedDuringCutscene.ToString() );
		
		
		// Field 4 holds the index of the enclosing layer, counted by i. Fields 1, 7 and 8 are
		// fixed values that the loader skips. Keyframing is written through EncodeTo64 to match
		// the loader's version 3 branch.
		int i = 0;
		foreach ( GameThemeLayer layer in Layers ) {
			foreach ( GameThemeSprite sprite in layer.Sprites ) {
				sb.AppendLine( "Sprite:" + sprite.ImageName + "|" + "0" + "|" + sprite.LocationX.IntValue + "|" + sprite.LocationY.IntValue + "|" + i + "|" + sprite.SpriteName.Replace( "|", "-" ).Replace( ":", "-" ) + "|" + (int)sprite.SpecialType + "|" + Configuration.WriteBool( false ) + "|" + "0" + "|" + sprite.SideLength + "|" + (int)sprite.UVScrollDirection + "|" + sprite.UVScrollSpeedRaw + "|" + Configuration.WriteBool( sprite.FlipTextureX ) + "|" + Configuration.WriteBool( sprite.FlipTextureY ) + "|" + sprite.Rotation + "|" + Compressor.EncodeTo64(sprite.Keyframing) + "|" + sprite.AlphaInt);
			}
			i++;
		}
	
		// Any old file is deleted first so the append starts a fresh copy.
		if ( File.Exists( path ) )
			File.Delete( path );
		Configuration.AppendTextToFile( path, sb.ToString(), 0 );
		if ( ShowPopup )
			ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "Theme_Saved" ), ColorMath.LightGreen );
	}
}
