/*
 * Shows the consequences recorded by a contract's last completion as a numbered list. `Show` hides
 * the window when there are none. For non-combat contracts it shows the list in a plain popup
 * instead. Otherwise it initializes this window once, then `PopulateData` fills a scrollable line
 * set that `AddResultLine` numbers from the current item count. `DoNonGUIRenderStuff` draws the
 * header (with the contract's description), a close button and a note line. The Cancel key, the
 * close button or a click outside the centered 1024x720 area closes the window.
 */
using UnityEngine;
using System;

public class PostContractResultsWindow : AbstractZenmevelWindow
{
    private ZenmevelButtonTextlineSet ResultLines;
    private string headerText = "";

    private PostContractResultsWindow()
    {
        this.AllowsDragging = false;
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        this.ToolbarTextCharacterSize = 14;
        this.ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
        this.ShouldDrawUnderlyingBox = false;
    }
    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        // A 900x600 scrollable set of lines, with no style and left-aligned text.
        this.ResultLines = this.AddButtonTextlineSet(900, 600, null, null);
        this.ResultLines.Style = null;
        this.ResultLines.CenterTextHorizontally = false;

        SetFromControls();

        // Centered at init and again in every `SubclassPreRender`, so the window stays centered
        // after screen size changes.
        CenterWindow();
    }

    public void Close()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
        this.ReinitializeForNewGame();
    }
    protected override bool SubclassPreRender()
    {
        if (this.DrawLightBackgroundIndex < 0 && Game.LightStarfieldMenus != null)
            this.DrawLightBackgroundIndex = Configuration.FrivolousRandom.Next(0, Game.LightStarfieldMenus.Length);

        CenterWindow();

        return base.SubclassPreRender();
    }

    public void Show(Contract Contract)
    {
        // With nothing to report, the window is hidden and no popup appears.
        if (Contract.LastCompletionLogicCall_Consequences.Count <= 0)
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            return;
        }
        if (Contract.TypeData.IsNonCombatMission)
        {
            string Label = Contract.GetPrimaryDescription();
            string Text = "";
            // Both paths call `FinalizeEntries` before reading any result string.
            Contract.FinalizeEntries();
            for (int i = 0; i < Contract.LastCompletionLogicCall_Consequences.Count; i++)
            {
                if (Text.Length > 0)
                    Text += "\n";
                // Lines are numbered from 1 in grey, with the text in white, and joined by
                // newlines only between lines. Two results A and B give "[#999999]1.[#ffffff]
                // A\n[#999999]2.[#ffffff]    B".
                Text += "[#999999]" + (i + 1) + ".[#ffffff]    " + Contract.LastCompletionLogicCall_Consequences[i].GetResultString();
            }
            Game.Instance.ShowPopup(Label, Text);
        }
        else
        {
            if (!this.HasInitialized)
                this.Init();

            this.PopulateData(Contract);
            this.ShouldBeDrawnNextGUIFrame = true;
        }
    }

    private void PopulateData(Contract Contract)
    {
        this.headerText = Contract.GetPrimaryDescription();
        // Clearing first restarts the numbering at 1, because `AddResultLine` derives each number
        // from the current item count.
        this.ResultLines.ClearItems();
        Contract.FinalizeEntries();
        for (int i = 0; i < Contract.LastCompletionLogicCall_Consequences.Count; i++)
        {
            this.AddResultLine(Contract.LastCompletionLogicCall_Consequences[i].GetResultString());
        }
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch (Bind)
        {
        case KeyBind.Cancel:
            this.Close();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Before `Init`, `ResultLines` is still null, so wheel input is ignored.
    /// </summary>
    public void HandleMouseWheel(float Delta)
    {
        if (!this.HasInitialized)
            return;

        this.ResultLines.HandleMouseWheel(Delta);
    }
    public void AddResultLine(string Text)
    {
        // The number is the existing item count plus one. Text wraps 50 units inside the line
        // set's child width.
        this.ResultLines.AddItem(new TextLine("[#999999]" + (this.ResultLines.GetItems().Count + 1) + ".[#ffffff]    " + Text, BitmapFontType.ZektonWhiteBoldForParagraphsTight, 14, ColorMath.White, Mathf.RoundToInt(this.ResultLines.childBounds.width - 50)));
    }
    public override void DoNonGUIRenderStuff(UnityRenderer R)
    {
        ZenmevelPoint headerPlace = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 5);
        // The localized header is a format string with the contract's description as its first
        // argument.
        R.DrawSpriteTextAutosized(string.Format( Language.Current.GetValue("Header_ContractComplete"), this.headerText), headerPlace.X, headerPlace.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White,
            BitmapFontType.EarthADGradientColored, 18, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff);
        
        ZenmevelPoint closeButtonPlace = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512 + 465, -1);

        Game.Instance.EnableStandardCloseButton(R, closeButtonPlace.X, closeButtonPlace.Y, delegate (ZenmevelMouseInput input)
        {
            // Closes on the first unhandled left mouse-down. All inputs return true.
            Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                this.Close();
                return true;
            }
            return true;
        }, delegate (ZenmevelMouseInput input)
        {
            //If we clicked off the window entirely, then close the window
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                // A click more than 512 units horizontally or 360 vertically from screen center
                // closes the window.
                int xMove = Math.Abs(Game.Instance.ActualWidth / 2 - input.ScreenPoint.X);
                if (xMove > 512)
                {
                    this.Close();
                    return true;
                }
                int yMove = Math.Abs(Game.Instance.ActualHeight / 2 - input.ScreenPoint.Y);
                if (yMove > 360)
                {
                    this.Close();
                    return true;
                }
            }
            return true;
        });
        
        // The note sits at the bottom of the 1024x720 layout, 690 units down, centered
        // horizontally.
        ZenmevelPoint noteLabelPlace = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 690);
        R.DrawSpriteTextAutosized(Language.Current.GetValue("Note_ContractComplete"), noteLabelPlace.X, noteLabelPlace.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White,
            BitmapFontType.ZektonWhiteBold, 13, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff);
    }

    /// <summary>
    /// Created when the class is first used. The private constructor makes this the only instance.
    /// </summary>
    public static PostContractResultsWindow Instance = new PostContractResultsWindow();
}
