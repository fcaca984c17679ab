/*
 * Loads cutscenes from XML files in the Scenes folder and plays one at a time through the static
 * CurrentScene. Each scene is a list of segments, and each segment holds text displays and sprite
 * displays whose sprites follow timed phases. DoFixedTimingUpdates advances segment time, runs
 * auto-advance and eases the theme offset, while DrawCutscene draws text and then sprites each
 * frame; timing starts only after the first sprite render. TriggerNextSegment moves on once the
 * text allows it and lets a new sprite matching exactly one old sprite slide from the old sprite's
 * spot. Start swaps in the scene's theme; End restores the previous theme and fires the end
 * delegate.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

//Zenmevel

public partial class Cutscene
{
    #region Statics
    /// <summary>
    /// The running scene. StartCutscene, Start and End set it, and the static per-frame entry
    /// points do nothing while it is null.
    /// </summary>
    public static Cutscene CurrentScene = null;
    /// <summary>
    /// Start saves this theme and swaps in the first segment's theme, RenderFromInTheme follows
    /// each segment's theme, and End puts the saved theme back.
    /// </summary>
    public static GameTheme CurrentTheme = null;
    public static bool ThemeShouldUseStaticBackground = false; //initially false just so restart won't cause a problem
    /// <summary>
    /// DoFixedTimingUpdates eases these toward the current segment's offsets, one unit per fixed
    /// update, unless the segment jumps straight there.
    /// </summary>
    public static int ThemeOffsetX = 0;
    public static int ThemeOffsetY = 0;

    //Settings
    public static bool ReducedVisualStimulation = false;
    /// <summary>
    /// The Zenmevel classes, Game, World and the language helpers used in this file are shared
    /// across the game and not defined here.
    /// </summary>
    public static Shaker CurrentBackgroundShaker = null;

    //cross thread info
    public static bool RenderedAnySceneLastFrame = false;

    /// <summary>
    /// ResetInstanceCollections fills these, keyed by file name without extension. StartCutscene
    /// does not read them: it loads a fresh instance from disk on each call.
    /// </summary>
    public static Dictionary<string, Cutscene> Dictionary = new Dictionary<string, Cutscene>();
    public static List<Cutscene> List = new List<Cutscene>();
    public static List<string> ListOfNames = new List<string>();

    /// <summary>
    /// ResetInstanceCollections picks these by file-name prefix; each stays null when no matching
    /// file loads.
    /// </summary>
    public static Cutscene DefaultPlushyPileScene = null;
    public static Cutscene DefaultCreditsScene = null;

    /// <summary>
    /// CurrentScene is overwritten before the load result is checked, so a missing or unparseable
    /// file leaves it null, with the error logged by Load.
    /// </summary>
    public static void StartCutscene(string Name)
    {
        CurrentScene = Load(Name);
        if (CurrentScene != null)
            CurrentScene.Start();
    }

    /// <summary>
    /// Same as StartCutscene with the fixed name Testing; StartTeaserCutscene below does the same
    /// with Teaser.
    /// </summary>
    public static void StartTestCutscene()
    {
        CurrentScene = Load("Testing");
        if (CurrentScene != null)
            CurrentScene.Start();
    }

    public static void StartTeaserCutscene()
    {
        CurrentScene = Load("Teaser");
        if (CurrentScene != null)
            CurrentScene.Start();
    }

    /// <summary>
    /// Fixed-step entry point; the scene's timers only move once the scene has been rendered at
    /// least once.
    /// </summary>
    public static void ProcessSimForCurrentCutscene()
    {
        if (CurrentScene != null)
            CurrentScene.DoFixedTimingUpdates();
    }

    /// <summary>
    /// Text is drawn before sprites each frame. The sprite pass is also what sets HasRenderedYet
    /// and so enables timing.
    /// </summary>
    public static void DrawCutscene(UnityRenderer R)
    {
        if (CurrentScene != null)
        {
            CurrentScene.RenderGUI(R);
            CurrentScene.RenderFromInTheme(R);
        }
    }

    /// <summary>
    /// The flag depends only on whether CurrentScene is null, so callers must update CurrentScene
    /// first, as Start and End do.
    /// </summary>
    public static void RecalculateThemeShouldUseStaticBackground()
    {
        if (CurrentScene == null)
        {
            //don't have a scene
            ThemeShouldUseStaticBackground = true;
        }
        else
        {
            //we have a scene
            ThemeShouldUseStaticBackground = false;
        }
    }

    /// <summary>
    /// Loads a texture with no compression and the given wrap mode; sprites that tile pass Repeat.
    /// </summary>
    public static GameImage LoadImageRaw(string TextureLookupName, int SideLength, TextureWrapMode WrapMode)
    {
        return Game.Instance.LoadImage(TextureLookupName, SideLength, CompressionType.None, WrapMode);
    }
    #endregion

    #region Properties
    /// <summary>
    /// Returns null before Start, after End, and once the index has run past the last segment.
    /// </summary>
    public SceneSegment CurrentSegment
    {
        get
        {
            if (CurrentSegmentIndex < 0 || CurrentSegmentIndex >= Segments.Count)
                return null;
            else
                return Segments[CurrentSegmentIndex];
        }
    }
    public readonly List<SceneSegment> Segments = new List<SceneSegment>();

    public readonly string FileName;
    public readonly string StringData;
    #endregion

    #region Fields
    /// <summary>
    /// -1 means not running. Start sets it to 0 and TriggerNextSegment increments it, reaching
    /// Segments.Count when the scene is finished.
    /// </summary>
    private int CurrentSegmentIndex = -1;
    /// <summary>
    /// Time spent in the current segment. Every sprite phase lookup uses it, and it is reset on
    /// each segment change.
    /// </summary>
    private float CurrentSecondWithinSegment = -1f;
    /// <summary>
    /// Time since the last auto-advance attempt. It is compared with SecondsUntilAutoAdvance and
    /// zeroed after every attempt, whether or not the segment moved on.
    /// </summary>
    private float CurrentSecondWithinSubSegment = -1f;
    private GameTheme ThemeWhenSceneStarted = null;

    /// <summary>
    /// Invoked once with false when the scene ends, then cleared so a later End does not call it
    /// again.
    /// </summary>
    public ZenmevelButtonClickDelegate CallOnEndDelegate = null;

    /// <summary>
    /// Swallows the next manual trigger. An auto timeout consumes the flag but still advances.
    /// </summary>
    public bool IgnoreNextTriggerNextSegment = false;

    /// <summary>
    /// Timing waits for this flag, which the first RenderFromInTheme sets; Start does not clear it.
    /// </summary>
    public bool HasRenderedYet = false;
    #endregion

    /// <summary>
    /// Private: instances come only from LoadFromString, which fills Segments after construction.
    /// </summary>
    private Cutscene(string FileName, string StringData, bool ShowImmediately)
    {
        this.FileName = FileName;
        this.StringData = StringData;
    }

    /// <summary>
    /// Resets every segment with preloading, so theme and sprite images load before the first
    /// frame, and clears sprite transitions left over from a previous run.
    /// </summary>
    public void Start()
    {
        CurrentSegmentIndex = 0;
        CurrentSecondWithinSegment = 0f;
        CurrentSecondWithinSubSegment = 0f;
        CurrentScene = this;
        foreach (SceneSegment SS in Segments)
            SS.Reset(true);
        ClearTransitionalData();

        //update the actual game theme
        ThemeWhenSceneStarted = CurrentTheme;
        // The theme is cleared before the background flag is recomputed and is then set from the
        // first segment.
        CurrentTheme = null;
        RecalculateThemeShouldUseStaticBackground();

        // A scene with no segments ends at once, inside Start, which restores the theme and calls
        // CallOnEndDelegate.
        if (Segments.Count > 0)
            CurrentTheme = Segments[0].Theme;
        else
            End();
    }

    /// <summary>
    /// Order matters. CurrentScene is nulled before the background flag is recomputed so the flag
    /// becomes true, and the delegate runs last, after the scene's state has been reset.
    /// </summary>
    public void End()
    {
        CurrentScene = null;
        RecalculateThemeShouldUseStaticBackground();
        CurrentTheme = ThemeWhenSceneStarted;
        ThemeWhenSceneStarted = null;
        CurrentSegmentIndex = -1;
        CurrentSecondWithinSegment = -1f;
        CurrentSecondWithinSubSegment = -1f;
        foreach (SceneSegment SS in Segments)
            SS.Reset(false);

        if (CallOnEndDelegate != null)
        {
            CallOnEndDelegate(false);
            CallOnEndDelegate = null;
        }
    }

    /// <summary>
    /// The auto-advance timer passes true and manual triggers pass false. The segment only moves on
    /// when every text display in it agrees to advance.
    /// </summary>
    public void TriggerNextSegment(bool IsFromAutoTimeOut)
    {
        if (IgnoreNextTriggerNextSegment)
        {
            IgnoreNextTriggerNextSegment = false;
            if (!IsFromAutoTimeOut)
                return;
        }

        //first advance the current one
        SceneSegment oldSegment = null;
        // Past the end there is no segment to ask, so oldSegment stays null and the index just
        // grows; the new-segment block below is then skipped.
        if ( CurrentSegmentIndex < Segments.Count )
        {
            oldSegment = Segments[CurrentSegmentIndex];
            if (!oldSegment.TryAdvance())
            {
                return; //this is not yet done
            }
        }

        // Captured before the reset because the old sprite's average speed is looked up at the
        // time reached in its own segment.
        float oldSecondWithinSegment = CurrentSecondWithinSegment;

        CurrentSegmentIndex++;
        CurrentSecondWithinSegment = 0f;
        CurrentSecondWithinSubSegment = 0f;

        //then see if we are moving to a new one.  If so, find the image(s) that are the same,
        //and then make the new sprite display(s) transition from those to their real values
        if (CurrentSegmentIndex < Segments.Count)
        {
            SceneSegment newSegment = Segments[CurrentSegmentIndex];

            // Pairs each new sprite with old sprites using the same resource. Only a single
            // unambiguous match starts a transition: two identical old sprites give countFound 2,
            // and the new sprite simply appears at its own position.
            foreach (SceneSpriteDisplay newSSD in newSegment.SpriteDisplays)
            {
                int countFound = 0;
                SceneSpriteDisplay matchingOldSSDToUse = null;

                foreach (SceneSpriteDisplay oldSSD in oldSegment.SpriteDisplays)
                {
                    if (newSSD.GetUsesSameResourceAs(oldSSD))
                    {
                        matchingOldSSDToUse = oldSSD;
                        countFound++;
                        if ( countFound >= 2 )
                            break; //don't need to check any more after we see 2
                    }
                }

                // A zero average speed on either side means no transition is set up, since
                // RenderFromInTheme steps a transition by the new sprite's average speed.
                if ( countFound == 1 )
                {
                    //we want to facilitate a transition, but might not have a starting spot
                    if (matchingOldSSDToUse.GetAverageSpeed(oldSecondWithinSegment) == 0f ||
                        newSSD.GetAverageSpeed(CurrentSecondWithinSegment) == 0f)
                        continue; //can't do anything here

                    newSSD.InTransition = true;
                    // The slide starts from where the old sprite was last drawn, which
                    // RenderFromInTheme records every frame.
                    newSSD.TransitionalCoordinates = matchingOldSSDToUse.LastCoordinatesDrawnAt;
                }
            }
        }
    }

    /// <summary>
    /// Advances both timers by game delta time, runs the auto-advance check, updates the text, then
    /// moves the theme offsets.
    /// </summary>
    public void DoFixedTimingUpdates()
    {
        // Nothing advances until the first render, so time before the scene's first frame does not
        // count.
        if (!HasRenderedYet)
            return;
        // A manual trigger can push the index past the end without ending the scene; the next
        // fixed update ends it here.
        if (CurrentSegmentIndex >= Segments.Count)
            End();
        else
        {
            CurrentSecondWithinSegment += World.Instance.GetGameDeltaTime(false);
            CurrentSecondWithinSubSegment += World.Instance.GetGameDeltaTime(false);
            SceneSegment CurrentSegment = Segments[CurrentSegmentIndex];
            // A negative SecondsUntilAutoAdvance disables the timer. With 2.5, a trigger fires
            // after 2.5 s; if the text refuses to advance, the zeroing below makes it wait another
            // 2.5 s before retrying.
            if (CurrentSegment.SecondsUntilAutoAdvance >= 0f &&
                CurrentSecondWithinSubSegment >= CurrentSegment.SecondsUntilAutoAdvance)
            {
                //move to next
                TriggerNextSegment(true);
                CurrentSecondWithinSubSegment = 0f;
                // Ending here avoids indexing past the list when the timeout consumed the last
                // segment.
                if (CurrentSegmentIndex >= Segments.Count)
                {
                    End();
                    return;
                }
                //update to this for the rest of this frame
                CurrentSegment = Segments[CurrentSegmentIndex];
            }

            // Updates text in whichever segment is current after any auto-advance, so a new
            // segment starts its text in the same step.
            CurrentSegment.Update();

            // Without a jump, each axis moves one unit per fixed update; going from 0 to a target
            // of -3 takes three updates.
            if ( CurrentSegment.JumpToThemeOffset )
            {
                ThemeOffsetX = CurrentSegment.ThemeOffsetX;
                ThemeOffsetY = CurrentSegment.ThemeOffsetY;
            }
            else
            {
                if ( ThemeOffsetX > CurrentSegment.ThemeOffsetX )
                    ThemeOffsetX--;
                else if ( ThemeOffsetX < CurrentSegment.ThemeOffsetX )
                    ThemeOffsetX++;

                if ( ThemeOffsetY > CurrentSegment.ThemeOffsetY )
                    ThemeOffsetY--;
                else if ( ThemeOffsetY < CurrentSegment.ThemeOffsetY )
                    ThemeOffsetY++;
            }
        }
    }

    /// <summary>
    /// Draws every sprite of the current segment, marks the scene as rendered, and keeps
    /// CurrentTheme on the segment's theme.
    /// </summary>
    public void RenderFromInTheme(UnityRenderer R)
    {
        HasRenderedYet = true;

        if (CurrentSegmentIndex < Segments.Count)
        {
            RenderedAnySceneLastFrame = true;
            SceneSegment CurrentSegment = Segments[CurrentSegmentIndex];

            if ( CurrentTheme != CurrentSegment.Theme )
                CurrentTheme = CurrentSegment.Theme;

            foreach (SceneSpriteDisplay SSD in CurrentSegment.SpriteDisplays)
            {
                SSD.SetAnimationIfAny();

                //decide where we are at
                Vector2 coordinates = SSD.GetPosition(CurrentSecondWithinSegment);

                //but if we are in transition, do something a bit different
                if (SSD.InTransition)
                {
                    // Each call moves the transitional position toward the phase position by the
                    // sprite's average speed on each axis, snapping when the remaining gap is
                    // smaller. Example: x going from 100 toward 130 at speed 12 reads 112, then
                    // 124, then 130.
                    float diffX = coordinates.x - SSD.TransitionalCoordinates.x;
                    float diffY = coordinates.y - SSD.TransitionalCoordinates.y;
                    float averageSpeed = SSD.GetAverageSpeed(CurrentSecondWithinSegment);
                    if (diffX < 0)
                    {
                        if (-diffX < averageSpeed)
                            SSD.TransitionalCoordinates.x = coordinates.x; //snap over
                        else
                            SSD.TransitionalCoordinates.x -= averageSpeed; //slide
                    }
                    else if (diffX > 0)
                    {
                        if (diffX < averageSpeed)
                            SSD.TransitionalCoordinates.x = coordinates.x; //snap over
                        else
                            SSD.TransitionalCoordinates.x += averageSpeed; //slide
                    }

                    if (diffY < 0)
                    {
                        if (-diffY < averageSpeed)
                            SSD.TransitionalCoordinates.y = coordinates.y; //snap over
                        else
                            SSD.TransitionalCoordinates.y -= averageSpeed; //slide
                    }
                    else if (diffY > 0)
                    {
                        if (diffY < averageSpeed)
                            SSD.TransitionalCoordinates.y = coordinates.y; //snap over
                        else
                            SSD.TransitionalCoordinates.y += averageSpeed; //slide
                    }

                    if (SSD.TransitionalCoordinates.x == coordinates.x &&
                        SSD.TransitionalCoordinates.y == coordinates.y)
                        SSD.InTransition = false; //done!

                    coordinates = SSD.TransitionalCoordinates;
                }

                // Recorded after any transition so that a matching sprite in the next segment can
                // start sliding from this exact spot.
                SSD.LastCoordinatesDrawnAt = coordinates;

                //more info
                float alpha = SSD.GetAlpha(CurrentSecondWithinSegment);
                float angle = SSD.GetRotation(CurrentSecondWithinSegment);
                AnchorLocation rotationAnchor = SSD.GetRotationAnchor(CurrentSecondWithinSegment);
                bool flipHorizontally = SSD.GetFlipHorizontally(CurrentSecondWithinSegment);
                bool flipVertically = SSD.GetFlipVertically(CurrentSecondWithinSegment);
                float scaleHorizontally = SSD.GetHorizontalScale(CurrentSecondWithinSegment);
                float scaleVertically = SSD.GetVerticalScale(CurrentSecondWithinSegment);
                float UVWidth = SSD.GetUVWidth(CurrentSecondWithinSegment);
                float UVHeight = SSD.GetUVHeight(CurrentSecondWithinSegment);
                Vector2 UVStart = SSD.GetUVOffset(CurrentSecondWithinSegment);
                // ExtendedTiled wins whenever a UV size is set. Basic covers flips and UV offsets;
                // otherwise no UV handling is used.
                UVUseType UVShouldUse = UVUseType.None;
                if (UVWidth != 0f || UVHeight != 0f)
                    UVShouldUse = UVUseType.ExtendedTiled;
                else if (flipHorizontally || flipVertically || UVStart.x != 0f || UVStart.y != 0f)
                    UVShouldUse = UVUseType.Basic;

                // Positions are rounded to whole pixels and drawn from the screen's upper left,
                // tinted white with only alpha varying.
                R.DrawImage( (IGameImage)SSD.CurrentImage, Mathf.RoundToInt(coordinates.x), Mathf.RoundToInt(coordinates.y),
                    ColorMath.FromAlphaAndColor(ColorMath.White, alpha), ShaderType.Normal,
                    angle, 0f, scaleHorizontally, scaleVertically, flipHorizontally, flipVertically,
                    UVStart.x, UVStart.y, UVWidth, UVHeight, false, UVShouldUse,
                    DrawFrom.UpperLeftScreen, rotationAnchor, ZenmevelPoint.ZeroZeroPoint, null,
                    TileType.XY, DrawLayer.CutsceneGraphics );
            }
        }
    }

    /// <summary>
    /// Lays points out as a triangle: row r holds r + 1 points spaced DesiredDistanceBetweenPoints
    /// apart, and each row starts half a spacing further left and one spacing lower. With 4 points
    /// and spacing 10 this gives (0,0), (-5,10), (5,10), (-10,20). Each point gets a random
    /// rotation from 0 to 359, and both lists are appended to, not cleared.
    /// </summary>
    private void FillListsWithOffsetsAndRotationsForPlushies(List<ZenmevelPoint> OffsetListToFill, List<int> RotationListToFill, int PointsDesired, int DesiredDistanceBetweenPoints)
    {
        if (PointsDesired <= 0)
            return; //nothing to do

        int pointsRemainingDesired = PointsDesired;

        // Integer division, so an odd spacing such as 7 shifts each row left by 3, and the rows
        // drift half a unit right per row.
        int halfWidth = DesiredDistanceBetweenPoints / 2;

        int columnCounter = 0;

        int row = 0;
        int startingX = 0;

        while (pointsRemainingDesired > 0)
        {
            columnCounter++;

            for (int i = 0; i < columnCounter; i++)
            {
                OffsetListToFill.Add(ZenmevelPoint.Create(startingX + (i * DesiredDistanceBetweenPoints), row * DesiredDistanceBetweenPoints));
                RotationListToFill.Add(Configuration.PermanentRandom.Next(0, 360));
                pointsRemainingDesired--;
                if (pointsRemainingDesired <= 0)
                    return;
            }

            row++;
            startingX -= halfWidth;
        }
    }

    /// <summary>
    /// Draws the current segment's text displays; DrawCutscene calls this before RenderFromInTheme.
    /// </summary>
    public void RenderGUI(UnityRenderer R)
    {
        if (CurrentSegmentIndex < Segments.Count)
        {
            SceneSegment CurrentSegment = Segments[CurrentSegmentIndex];
            foreach (SceneTextDisplay STD in CurrentSegment.TextDisplays)
            {
                STD.Render(R);
            }
        }
    }

    /// <summary>
    /// Clears every sprite's transition state so that sprites do not resume a slide from an earlier
    /// run.
    /// </summary>
    public void ClearTransitionalData()
    {
        foreach (SceneSegment SS in Segments)
            SS.ClearTransitionalData();
    }

    #region Loading
    /// <summary>
    /// Rebuilds the catalogue from scratch. Everything is cleared first, so a missing Scenes folder
    /// leaves it empty.
    /// </summary>
    public static void ResetInstanceCollections()
    {
        Dictionary.Clear();
        List.Clear();
        ListOfNames.Clear();

        DefaultPlushyPileScene = null;
        DefaultCreditsScene = null;

        //some special load logic:
        //first verify we have the scenes folder
        string SubDirForScenes = "Scenes/";
        string CurrentFolderScenes = Configuration.CurrentDirectory + SubDirForScenes;
        if ( !Directory.Exists(CurrentFolderScenes) )
            return; //there are no scenes

        //then get the file names
        string[] loadedFileNames = Directory.GetFiles(CurrentFolderScenes, "*.xml");

        //load the scenes themselves
        foreach ( string loadedFileName in loadedFileNames )
        {
            // Load reads the file again from the same folder by name; a file that fails to load is
            // left out.
            Cutscene CS = Load(System.IO.Path.GetFileNameWithoutExtension(loadedFileName));
            if (CS == null)
                continue;
            List.Add(CS);
            ListOfNames.Add(CS.FileName);
            // Uses indexer assignment, so a repeated name replaces the earlier entry instead of
            // throwing.
            Dictionary[CS.FileName] = CS;
            // Prefix match, so any name starting with these words qualifies. With several matches
            // the one loaded last wins, in whatever order Directory.GetFiles returned.
            if ( CS.FileName.StartsWith("DefaultPlushyPileScene") )
                DefaultPlushyPileScene = CS;
            else if ( CS.FileName.StartsWith("DefaultCreditsScene"))
                DefaultCreditsScene = CS;
        }
    }

    /// <summary>
    /// The path is the current directory plus Scenes/name.xml; a missing file is logged and yields
    /// null.
    /// </summary>
    public static Cutscene Load(string FileName)
    {
        string Subpath = "Scenes/" + FileName + ".xml";
        string Path = Configuration.CurrentDirectory + Subpath;
        if (!File.Exists(Path))
        {
            LogError("Missing scene: " + FileName);
            return null;
        }
        string Text = File.ReadAllText(Path);
        return LoadFromString(FileName, Text);
    }
    /// <summary>
    /// Parses the XML and builds the segments. Errors inside a segment are caught per segment, so
    /// the rest of the scene still loads.
    /// </summary>
    public static Cutscene LoadFromString(string FileName, string StringData)
    {
        XmlDocument D = null;
        XmlElement root = null;
        try
        {
            D = new XmlDocument();
            // With no resolver, DTDs and external entities referenced by the file are not fetched.
            D.XmlResolver = null;
            using (TextReader r = new StringReader(StringData))
            {
                D.Load(r);
            }
            root = D.DocumentElement;
        }
        catch (Exception e)
        {
            LogError("Error opening scene: " + FileName + Environment.NewLine + e);
            return null;
        }

        // Guard for a document with no root element.
        if (root == null)
        {
            LogError("Blank scene: " + FileName);
            return null;
        }

        bool showImmediately = GetAttributeAsBool(root, "ShowImmediately", false);

        Cutscene CS = new Cutscene(FileName, StringData, showImmediately);

        // The segment, text display and text segment counters start at -1 and are bumped first,
        // giving zero-based indices for translation lookups.
        int sceneSegmentNumber = -1;
        // GetElementsByTagName matches all descendants with this name, not only direct children.
        foreach (XmlElement sceneSegment in root.GetElementsByTagName("SceneSegment"))
        {
            sceneSegmentNumber++;
            try
            {
                GameTheme Theme = null;

                string themeName = GetAttributeAsString(sceneSegment, "ThemeFolder", null);
                // An empty or unknown theme name leaves Theme null without any error.
                if (themeName != null && themeName != "")
                {
                    if (GameTheme.ThemeDictionary.ContainsKey(themeName))
                        Theme = GameTheme.ThemeDictionary[themeName];
                }

                string overrideMusicTrackName = GetAttributeAsString(sceneSegment, "OverrideMusicTrackPath", null);
                // Holds seconds: 2500 becomes 2.5, and the missing-attribute default of -1 becomes
                // -0.001, which DoFixedTimingUpdates treats as no auto-advance.
                float MillisecondsUntilAutoAdvance = GetAttributeAsInt(sceneSegment, "MillisecondsUntilAutoAdvance", -1) / 1000f;
                int themeOffsetX = GetAttributeAsInt(sceneSegment, "ThemeOffsetX", 0);
                int themeOffsetY = GetAttributeAsInt(sceneSegment, "ThemeOffsetY", 0);
                bool jumpToThemeOffset = GetAttributeAsBool(sceneSegment, "JumpToThemeOffset", false);

                SceneSegment CSS = new SceneSegment(Theme, overrideMusicTrackName, MillisecondsUntilAutoAdvance,
                    themeOffsetX, themeOffsetY, jumpToThemeOffset);
                // The segment is added before its contents are parsed, so if a later step throws,
                // it stays in the scene with whatever displays were added before the error.
                CS.Segments.Add(CSS);

                int textDisplayNumber = -1;
                foreach (XmlElement textDisplay in sceneSegment.GetElementsByTagName("TextDisplay"))
                {
                    textDisplayNumber++;
                    List<SceneTextDisplaySegment> segments = new List<SceneTextDisplaySegment>();

                    XmlNodeList subSegments = textDisplay.GetElementsByTagName("TextSegment");
                    // Without TextSegment children, the display's whole inner text becomes one
                    // segment with text index 0, not shown after a prior segment, and
                    // MaxDisplaySkip 1.
                    if (subSegments.Count == 0)
                    {
                        // A translation, when present, replaces the XML text; a null result falls
                        // back to the inner text.
                        string rawExplanationText = Language.GetTranslatedSceneTextIfAny( CS.FileName, sceneSegmentNumber, textDisplayNumber, 0 );
                        if ( rawExplanationText == null )
                            rawExplanationText = textDisplay.InnerText;
                        segments.Add(new SceneTextDisplaySegment(Language.FormatInnerText(rawExplanationText), false, 1, "", ""));
                    }
                    else
                    {
                        int textSegmentNumber = -1;
                        foreach (XmlElement textSegment in subSegments)
                        {
                            textSegmentNumber++;
                            string rawExplanationText = Language.GetTranslatedSceneTextIfAny( CS.FileName, sceneSegmentNumber, textDisplayNumber, textSegmentNumber );
                            if ( rawExplanationText == null )
                                rawExplanationText = textSegment.InnerText;

                            segments.Add(new SceneTextDisplaySegment(Language.FormatInnerText(rawExplanationText),
                                GetAttributeAsBool(textSegment, "ShowsImmediatelyAfterPrior", false),
                                GetAttributeAsInt(textSegment, "MaxDisplaySkip", 1),
                                GetAttributeAsString(textSegment, "BorderColor", ""),
                                GetAttributeAsString(textSegment, "SoundOnShow", "")));
                                
                        }
                    }

                    // Enum.Parse is case-sensitive and throws on an unknown name, which the
                    // per-segment catch turns into a logged error.
                    BitmapFontType textFont = GetAttributeAsEnum<BitmapFontType>(textDisplay, "FontName", BitmapFontType.ZektonWhiteBold);
                    int width = GetAttributeAsInt(textDisplay, "Width", 300);
                    int locationX = GetAttributeAsInt(textDisplay, "LocationX", 0);
                    int locationY = GetAttributeAsInt(textDisplay, "LocationY", 0);
                    bool showBackground = GetAttributeAsBool(textDisplay, "ShowBackground", true);

                    SceneTextDisplay STD = new SceneTextDisplay(segments, textFont, width,
                        locationX, locationY, showBackground);
                    CSS.TextDisplays.Add(STD);
                }

                foreach (XmlElement sceneSprite in sceneSegment.GetElementsByTagName("SpriteDisplay"))
                {
                    GameImageAnimator Animator = null;
                    GameImage Image = null;
                    // ImageSize is the frame size for animations, while raw images use
                    // ImageSideLength, which defaults to 0.
                    int imageSize = GetAttributeAsInt(sceneSprite, "ImageSize", 32);
                    bool imageTiles = GetAttributeAsBool(sceneSprite, "TilesImage", false);

                    string animatorPath = GetAttributeAsString(sceneSprite, "AnimatorPath", null);
                    // A sprite may carry both an animator and a raw image; TilesImage switches
                    // both to repeating wrap.
                    if (animatorPath != null)
                    {
                        List<GameImage> images = new List<GameImage>();
                        Game.Instance.FillAnimationList(images, animatorPath, imageSize, false,
                            CompressionType.None, imageTiles ? TextureWrapMode.Repeat : TextureWrapMode.Clamp);
                        Animator = LoadAnimator(animatorPath, images, false);
                    }

                    string imagePath = GetAttributeAsString(sceneSprite, "ImageRawPath", null);
                    int imageSideLength = GetAttributeAsInt(sceneSprite, "ImageSideLength", 0);
                    if (imagePath != null)
                        Image = LoadImageRaw(imagePath, imageSideLength, imageTiles ? TextureWrapMode.Repeat : TextureWrapMode.Clamp);

                    bool loopsMovement = GetAttributeAsBool(sceneSprite, "LoopsMovement", false );

                    SceneSpriteDisplay SSD = new SceneSpriteDisplay(Animator, Image, loopsMovement);
                    CSS.SpriteDisplays.Add(SSD);

                    SceneSpriteDisplayPhase previousPhase = null;

                    // Any absent phase attribute inherits the previous phase's value, so a phase
                    // may list only what changes; the first phase uses fixed defaults.
                    foreach (XmlElement phase in sceneSprite.GetElementsByTagName("Phase"))
                    {
                        // Given in milliseconds: 1500 becomes 1.5 seconds, and an absent attribute
                        // gives 0.
                        float durationSeconds = GetAttributeAsInt(phase, "DurationInMilliseconds", 0) / 1000f;
                        ZenmevelPoint startingLocation;
                        startingLocation.X = GetAttributeAsInt(phase, "StartingX", previousPhase == null ? 0 : previousPhase.StartingLocation.X);
                        startingLocation.Y = GetAttributeAsInt(phase, "StartingY", previousPhase == null ? 0 : previousPhase.StartingLocation.Y);
                        SceneSpriteMovementType movementType = GetAttributeAsEnum<SceneSpriteMovementType>(phase, "MovementType", previousPhase == null ? SceneSpriteMovementType.STRAIGHT_LINE : previousPhase.MovementType);
                        int specialMovementMaximumMagnitude = GetAttributeAsInt(phase, "SpecialMovementMaximumMagnitude", previousPhase == null ? 0 : previousPhase.SpecialMovementMaximumMagnitude );
                        // Percent attributes are divided by 100, so 50 gives 0.5. When inherited,
                        // the previous value is first turned back into a rounded percent, so 0.333
                        // is inherited as 33 and becomes 0.33.
                        float startingAlpha = GetAttributeAsInt(phase, "StartingAlphaPercent", previousPhase == null ? 100 : Mathf.RoundToInt(previousPhase.StartingAlpha * 100)) / 100f;
                        float startingRotation = GetAttributeAsInt(phase, "StartingRotationDegrees", previousPhase == null ? 0 : Mathf.RoundToInt(previousPhase.StartingRotationDegrees));
                        AnchorLocation rotationAnchor = GetAttributeAsEnum<AnchorLocation>(phase, "RotationAnchorType", previousPhase == null ? AnchorLocation.Center : previousPhase.RotationAnchorType);
                        float startingHorizontalScale = GetAttributeAsInt(phase, "StartingHorizontalScalePercent", previousPhase == null ? 100 : Mathf.RoundToInt(previousPhase.StartingHorizontalScale * 100)) / 100f;
                        float startingVerticalScale = GetAttributeAsInt(phase, "StartingVerticalScalePercent", previousPhase == null ? 100 : Mathf.RoundToInt(previousPhase.StartingVerticalScale * 100)) / 100f;
                        bool flipHorizontally = GetAttributeAsBool(phase, "FlipHorizontally", previousPhase == null ? false : previousPhase.FlipHorizontally);
                        bool flipVertically = GetAttributeAsBool(phase, "FlipVertically", previousPhase == null ? false : previousPhase.FlipVertically);
                        int startingUVWidth = GetAttributeAsInt(phase, "StartingUVWidth", previousPhase == null ? 0 : previousPhase.StartingUVWidth);
                        int startingUVHeight = GetAttributeAsInt(phase, "StartingUVHeight", previousPhase == null ? 0 : previousPhase.StartingUVHeight );
                        ZenmevelPoint startingUV;
                        startingUV.X = GetAttributeAsInt(phase, "StartingU", previousPhase == null ? 0 : previousPhase.StartingUV.X);
                        startingUV.Y = GetAttributeAsInt(phase, "StartingV", previousPhase == null ? 0 : previousPhase.StartingUV.Y);
                        SceneSpriteDisplayPhase SSDP = new SceneSpriteDisplayPhase(durationSeconds, startingLocation, movementType,
                            specialMovementMaximumMagnitude, startingAlpha, startingRotation, rotationAnchor, 
                            startingHorizontalScale, startingVerticalScale, flipHorizontally, flipVertically,
                            startingUVWidth, startingUVHeight, startingUV);
                        SSD.Phases.Add(SSDP);

                        previousPhase = SSDP;
                    }
                }
            }
            catch (Exception e)
            {
                LogError("Error loading scene: " + FileName + Environment.NewLine + e);
            }
        }
        // Returns the scene even when some segments failed, so a partly broken file still plays.
        return CS;
    }

    /// <summary>
    /// Shows the message in light red among the local GUI messages and also writes it to the debug
    /// log.
    /// </summary>
    public static void LogError(string Text)
    {
        ZenmevelGUIManager.Instance.AddLocalMessage(Text, ColorMath.LightRed);
        ZenmevelDebugging.ZenmevelDebugLog(Text, Verbosity.Silent);
    }

    #region Attribute Selectors
    /// <summary>
    /// Only exact lowercase true or false count; anything else, such as True or 1, yields the
    /// default.
    /// </summary>
    private static bool GetAttributeAsBool(XmlElement Element, string AttributeName, bool DefaultValue)
    {
        if (Element.HasAttribute(AttributeName))
        {
            if (Element.GetAttribute(AttributeName) == "false")
                return false;

            if (Element.GetAttribute(AttributeName) == "true")
                return true;
        }

        return DefaultValue;
    }

    /// <summary>
    /// A present but empty attribute returns an empty string, not the default.
    /// </summary>
    private static string GetAttributeAsString(XmlElement Element, string AttributeName, string DefaultValue)
    {
        if (Element.HasAttribute(AttributeName))
            return Element.GetAttribute(AttributeName);

        return DefaultValue;
    }

    /// <summary>
    /// Text that int.TryParse rejects, such as 1.5 or an empty value, yields the default.
    /// </summary>
    private static int GetAttributeAsInt(XmlElement Element, string AttributeName, int DefaultValue)
    {
        if (Element.HasAttribute(AttributeName))
        {
            int i;
            if (int.TryParse(Element.GetAttribute(AttributeName), out i))
                return i;
        }

        return DefaultValue;
    }

    /// <summary>
    /// Unlike the other selectors, this one throws on bad text instead of returning the default.
    /// </summary>
    private static T GetAttributeAsEnum<T>(XmlElement Element, string AttributeName, T DefaultValue)
    {
        if (Element.HasAttribute( AttributeName ))
        {
            return (T)Enum.Parse(typeof(T), Element.GetAttribute(AttributeName));
        }

        return DefaultValue;
    }
    #endregion
    #endregion
}
