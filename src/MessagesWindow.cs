/*
 * Builds, every GUI frame, the list of alert and log lines shown in a small panel at the top right
 * that takes no mouse input, then sizes and places that panel before it draws. PerformPreGUILogic
 * clears the shared static list and adds alert lines in a fixed order: play-time limit, fatal
 * errors, missing images, latency simulation, then frame stats. It then appends local log messages
 * filtered by the effective log scale, and hides the window when the list ends up empty.
 * SubclassPreRender sizes the text set and header from that list and then hands it the items.
 * Alert lines live in static fields and are reused across frames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MessagesWindow : AbstractZenmevelWindow {
#region Fields
    public static MessagesWindow Instance = new MessagesWindow();
    private ZenmevelLabel header = null;
    private ZenmevelButtonTextlineSet buttonSet = null;
    private static int lastNumberOfMissingImages = 0;
    /// <summary>
    /// Shared item list, rebuilt from scratch on each PerformPreGUILogic and passed to the text set
    /// at the end of SubclassPreRender; it is also cleared on a new game.
    /// </summary>
    private static readonly List<TextLine> messageTextLines = new List<TextLine>();
    private static TextLine errorLine; //so that we aren't creating this over and over
    private static TextLine serverErrorLine;
    private static TextLine missingImagesLine1; //so that we aren't creating this over and over
    private static TextLine missingImagesLine2;
    private static TextLine latencySimLine;
    private static TextLine fpsDisplayLine;
    private static TextLine remainingTimeToPlayLine;
    private static TextLine trialExpiredLine;
#endregion
#region Ctors
    private MessagesWindow() {
        IsPaletteStyleWindow = true;
        AllowsDragging = false;
        IsTooltipStyleWindow = true;
        DoesNotImpactOtherWindows = true;
        CanReceiveMouseInput = false;
        ShowsEvenWhenHasInterruptWindow = true;
        CanBeAutoClosed = false;
        OverrideBackgroundStyle = Game.defPanelTextDarker;
        this.DrawLayer = DrawLayer.GUI_MessagesWindow;
        CanBeAutoClosed = false;
    }
#endregion
#region Subclass
    protected override void SubclassReinitializeForNewGame() {
        messageTextLines.Clear();
    }
    protected override void SubclassInit() {
        header = AddLabel(300, 12, "", BitmapFontType.ZektonWhiteBold, 11f);
        header.CenterHorizontally = true;
        header.InnerColor = ColorMath.White;
        // Starts 115 high, the same cap SubclassPreRender applies under the Normal and Disappears
        // scales.
        buttonSet = AddButtonTextlineSet(300, 100 + 15, null, null);
        buttonSet.CenterTextHorizontally = false;

        SetFromControls();
    }
    public void ResetScrollPosition() {
        if (buttonSet != null)
            buttonSet.ResetScrollPosition();
    }
    #region PerformPreGUILogic
    /// <summary>
    /// Forces the Full scale while the chat popup is due to draw next frame; otherwise the current
    /// scale from the GUI manager applies.
    /// </summary>
    public MessageLogScale EffectiveMessageLogScale {
        get {
            if (ChatPopup.Instance.ShouldBeDrawnNextGUIFrame)
                return MessageLogScale.Full;
            else
                return ZenmevelGUIManager.Instance.CurrentMessageLogScale;
        }
    }
    /// <summary>
    /// We precompute the text of our lines, so we can use PreChat to get the correct height
    /// </summary>
    public override void PerformPreGUILogic() {
        if (!Game.Instance.HasFinishedInit)
            return;
        messageTextLines.Clear();
        // In developer mode with the scale Off, the window hides at once and every alert line
        // below is skipped.
        if (Game.Instance.IsDeveloperMode && messageTextLines.Count == 0 && EffectiveMessageLogScale == MessageLogScale.Off) {
            ShouldBeDrawnNextGUIFrame = false;
            return;
        }

        if (Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost &&
            Game.Instance.RunStatus == RunStatus.Running &&
            Game.Instance.GameSettings.NumberOfMinutesToAllowPlay > 0
        ) {
            // Seconds left of the allowed play time. With 30 minutes allowed and play started 25
            // minutes ago this is 300; once the limit passes the value goes negative and is
            // clamped to 0 below.
            int numSeconds = Mathf.RoundToInt((float)(World.Instance.StartedPlayingAt.AddMinutes(Game.Instance.GameSettings.NumberOfMinutesToAllowPlay) - DateTime.Now).TotalSeconds);
            if (numSeconds < 0)
                numSeconds = 0;
            if (remainingTimeToPlayLine == null)
                remainingTimeToPlayLine = new TextLine("", BitmapFontType.ZektonWhiteBoldForParagraphs, 14.0f, ColorMath.White);
            // The same line object is reused and only its text is replaced, since the countdown
            // changes every frame.
            remainingTimeToPlayLine.SetDrawnText(string.Format(Language.Current.GetValue("RemainingTimeToPlay"), Configuration.ToHoursAndMinutesString(numSeconds)));
            messageTextLines.Add(remainingTimeToPlayLine);
        }
        #region FatalExceptionLogging
        if (Game.Instance.HasLoggedUnhandledException) {
            //we use statics to avoid constant recreating of these
            if (errorLine == null) {
                errorLine = new TextLine(Language.Current.GetValue("HasHadFatalError"),
                    BitmapFontType.ZektonWhiteBoldForParagraphs, 14.0f, ColorMath.LightRed);
            }
            messageTextLines.Add(errorLine);
        }
        if (Game.Instance.HasLoggedServerUnhandledException) {
            //we use statics to avoid constant recreating of these
            if (serverErrorLine == null) {
                serverErrorLine = new TextLine(Language.Current.GetValue("ServerHasHadAFatalError"),
                    BitmapFontType.ZektonWhiteBoldForParagraphs, 14.0f, ColorMath.LightRed);
            }
            messageTextLines.Add(serverErrorLine);
        }
        #endregion FatalExceptionLogging
        #region Report to user if images failed to load
        if (GameImage.NumberOfMissingImages > 0) {
            //we use statics to avoid constant recreating of these, unless the number of missing images changes
            if (missingImagesLine1 == null || lastNumberOfMissingImages != GameImage.NumberOfMissingImages) {
                lastNumberOfMissingImages = GameImage.NumberOfMissingImages;
                missingImagesLine1 = new TextLine(string.Format(Language.Current.GetValue("MissingImages1"), GameImage.NumberOfMissingImages),
                    BitmapFontType.ZektonWhiteBoldForParagraphs, 14.0f, ColorMath.LightRed);
            }
            messageTextLines.Add(missingImagesLine1);
            if (missingImagesLine2 == null)
                missingImagesLine2 = new TextLine(Language.Current.GetValue(SteamworksController.IsRunning ? "MissingImages2Steam" : "MissingImages2Normal"),
                    BitmapFontType.ZektonWhiteBoldForParagraphs, 14.0f, ColorMath.LightRed);
            messageTextLines.Add(missingImagesLine2);
        }
        #endregion

        #region NetworkLatencySimOn
        if (Game.Instance.GameSettings.SimulateLatency) {
            if (latencySimLine == null)
                latencySimLine = new TextLine("Network latency simulation is on!  If you're seeing this in a release build, the developers really messed up.",
                    BitmapFontType.ZektonWhiteBoldForParagraphs, 14.0f, ColorMath.LightRed);
            messageTextLines.Add(latencySimLine);
        }
        #endregion NetworkLatencySimOn
        #region FPS Counter
        {
            // Sums indirect and direct draw counters from the last render into one formatted line,
            // refreshed every frame.
            if (Game.Instance.GameSettings != null && Game.Instance.GameSettings.ShowFPSInChatLog) {
                if (fpsDisplayLine == null)
                    fpsDisplayLine = new TextLine("", BitmapFontType.ZektonWhiteSmall, 14.0f, ColorMath.White);
                fpsDisplayLine.SetDrawnText(string.Format(Language.FPS, Game.AverageFramesPerSecond.ToString("0.0"),
                    (DelayedRenderer.LastIndirect_RendererCount + DelayedRenderer.LastIndirect_TextCount + DelayedRenderer.LastExtraDrawCallCount),
                    (DelayedRenderer.LastDirect_RendererCount + DelayedRenderer.LastDirect_TextCount),
                    (DelayedRenderer.LastDirect_MaterialSetCount),
                    DelayedRenderer.LastIndirect_Batches,
                    DelayedRenderer.LastIndirect_BatchItems,
                    DelayedRenderer.LastDirect_Batches,
                    DelayedRenderer.LastDirect_BatchItems
                ));

                messageTextLines.Add(fpsDisplayLine);
            }
        }
        #endregion
        // With no alert lines and the log Off there is nothing to show, so the message loops are
        // skipped and the window hides.
        if (messageTextLines.Count == 0 && EffectiveMessageLogScale == MessageLogScale.Off) {
            ShouldBeDrawnNextGUIFrame = false;
            return;
        }

        #region Messages
        if (EffectiveMessageLogScale != MessageLogScale.Off) {
            DateTime Now = DateTime.Now;
            {
                TextLine line;
                // First pass: clears the new flag and gives each message a 10-second lifetime the
                // first time it is seen while the log is visible; later frames keep that deadline.
                for (int i = 0; i < ZenmevelGUIManager.Instance.LocalMessages.Count; i++) {
                    line = ZenmevelGUIManager.Instance.LocalMessages[i];
                    if (line.IsNew)
                        line.IsNew = false;
                    if (!line.IsDisplayUntilSet) {
                        line.DisplayUntil = DateTime.Now.AddSeconds(10);
                        line.IsDisplayUntilSet = true;
                    }
                }
            }
            {
                TextLine line = null;
                for (int i = 0; i < ZenmevelGUIManager.Instance.LocalMessages.Count; i++) {
                    line = ZenmevelGUIManager.Instance.LocalMessages[i];
                    // Expired messages are kept while any blocking window is up. This check
                    // comes before the Disappears check, so it keeps them whatever the scale.
                    if (line.DisplayUntil < Now &&
                        Game.Instance.GetBlockingWindowShowing() != null) {
                        //this is to prevent it going away while the pause window is up, say
                        messageTextLines.Add(line);
                        continue;
                    }
                    // Only the Disappears scale drops expired messages; under Full and Normal
                    // every local message stays in the list.
                    if (line.DisplayUntil < Now && EffectiveMessageLogScale == MessageLogScale.Disappears) {
                        continue;
                    }

                    messageTextLines.Add(line);
                }
            }
        }
        #endregion standard messages
        // Even with the log on, an empty list hides the window.
        if (messageTextLines.Count == 0) {
            ShouldBeDrawnNextGUIFrame = false;
            return;
        }
        ShouldBeDrawnNextGUIFrame = true;
    }
    #endregion PreGUILogic
    protected override bool SubclassPreRender() {
        // LastMaxInnerY reflects the items set on the previous frame, because SetItems runs at the
        // end of this method; the height is then capped per scale.
        float height = buttonSet.LastMaxInnerY;
        //arbitrary constants we picked
        switch (EffectiveMessageLogScale) {
            case MessageLogScale.Full:
                // Full lets the log grow to the screen height minus 40, e.g. 1040 on a 1080-high
                // screen.
                if (height > Game.Instance.ActualHeight - 40)
                    height = Game.Instance.ActualHeight - 40;
                header.SetText(string.Format(Language.Current.GetValue("FullMessageLog"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.MarkAllLocalMessagesAsNew)));
                break;
            case MessageLogScale.Normal:
                if (height > 100 + 15)
                    height = 100 + 15;
                header.SetText(string.Format(Language.Current.GetValue("NormalMessageLog"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.MarkAllLocalMessagesAsNew)));
                break;
            case MessageLogScale.Disappears:
                if (height > 100 + 15)
                    height = 100 + 15;
                header.SetText(string.Format(Language.Current.GetValue("DisappearsMessageLog"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.MarkAllLocalMessagesAsNew)));
                break;
            // Off leaves the height uncapped; the window only reaches here under Off when alert
            // lines exist.
            case MessageLogScale.Off:
                header.SetText(string.Format(Language.Current.GetValue("OffMessageLog"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.MarkAllLocalMessagesAsNew)));
                break;
        }
        buttonSet.SetHeight(height);
        // Width starts at 100 and grows to the widest of the header and every line, e.g. a
        // 230-wide line gives 230 before it is passed through Mat.RoundToMultiple with 40.
        int maxWidth = 100;
        int headerWidth = Game.Instance.renderer.MeasureSpriteText(header.GetText(), header.FontType, header.CharacterSize).Width;
        if (maxWidth < headerWidth)
            maxWidth = headerWidth;
        for (int i = 0; i < messageTextLines.Count; i++) {
            TextLine line = messageTextLines[i];
            if (line.TextSize.Width > maxWidth)
                maxWidth = line.TextSize.Width;
        }
        maxWidth = Mat.RoundToMultiple(maxWidth, 40);
        // The same extra 31 (26 + 5) goes to both the text set and the header, so they share one
        // width.
        buttonSet.SetWidth(maxWidth + 26 + 5);
        header.SetWidth(maxWidth + 26 + 5);
        // SetFromControls refits the window to its resized controls before SetPosition reads
        // Bounds.width to keep the right edge 12 from the screen edge.
        SetFromControls();
        const int y = 14;
        SetPosition(Game.Instance.ActualWidth - Bounds.width - 12, y);
        buttonSet.SetItems(messageTextLines);
        return true;
    }
#endregion
}
