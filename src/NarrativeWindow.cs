/*
 * Shows the front page of the world's queued narrative pages as a full-screen overlay with an OK
 * button and an optional opt-out toggle. Visibility follows NarrativeSceneHandler each frame.
 * SubclassPreRender reads the first queued page to set the button label and the toggle, and places
 * both next to the page's text area. An OK click either finishes revealing that page's text or
 * advances to the next page.
 */
using System;
using UnityEngine;

public class NarrativeWindow : AbstractZenmevelWindow {
#region Fields
    public static NarrativeWindow Instance = new NarrativeWindow();
    public ZenmevelButton OKButton;
    public ZenmevelToggle OptOutToggle;
#endregion
#region Ctors
    private NarrativeWindow() {
        AllowsDragging = false;
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        OverrideBackgroundStyle = Game.defPanelTextWhite;
        ToolbarTextCharacterSize = 14f;
        ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
        ShouldDrawUnderlyingBox = false;
        ShowEvenDuringCutscene = true;
        IsPaletteStyleWindow = true;
    }
#endregion
#region Subclass
    protected override void SubclassReinitializeForNewGame() {
    }
    protected override void SubclassInit() {
        OKButton = AddButton(100, 26, "", BitmapFontType.EarthADGradient, (bool WasRightClick) => {
            DoOKButtonClickBehavior();
        });
        OKButton.TextOffset.Y -= 12;
        // Flips the stored opt-out flag for the first page's OptOutType and saves settings at
        // once; with no page queued it returns false and changes nothing.
        OptOutToggle = AddToggle(200, 26, "", (bool IsNowOn) => {
            if (World.Instance.QueuedNarrativePages.Count <= 0)
                return false;
            Game.Instance.GameSettings.OptOutStatuses[(int)World.Instance.QueuedNarrativePages[0].OptOutType] = !Game.Instance.GameSettings.OptOutStatuses[(int)World.Instance.QueuedNarrativePages[0].OptOutType];//Imperative that we keep this line first
            Game.Instance.GameSettings.SaveToDisk();
            return true;
        });
        OptOutToggle.FontType = BitmapFontType.EarthADGradient;

    }

    public override void PerformPreGUILogic() {
        ShouldBeDrawnNextGUIFrame = NarrativeSceneHandler.GetIsActive();
    }
    protected override bool SubclassPreRender() {
        // Returns false to skip rendering while no page is queued, since every step below reads
        // page 0.
        if (!(World.Instance.QueuedNarrativePages.Count > 0))
            return false;
        SetX(20);
        SetY(20);
        SetWidth(Game.Instance.ActualWidth - 40);
        SetHeight(Game.Instance.ActualHeight - 40);
        CenterWindow();
        OptOutToggle.IsVisible = OptOutToggle.IsEnabled = World.Instance.QueuedNarrativePages[0].OptOutType != OptOutType.None;
        if (OptOutToggle.IsVisible) {
            OptOutToggle.SetLabelText(World.Instance.QueuedNarrativePages[0].OptOutString);
        }
        // HurryUp while the text is still being revealed, Next while more pages wait, and OK on
        // the last page.
        if (!World.Instance.QueuedNarrativePages[0].DrewFullTextLastFrame)
            OKButton.SetText(Language.Current.GetValue("HurryUp"));
        else if (World.Instance.QueuedNarrativePages.Count > 1)
            OKButton.SetText(Language.Current.GetValue("Next"));
        else
            OKButton.SetText(Language.Current.GetValue("OK"));
        ZenmevelRectangle rect = World.Instance.QueuedNarrativePages[0].TextAreaWithXYFromBottomLeft;
        int OKX = rect.X + rect.Width;
        // The text area is measured from the bottom left, so screen height minus its Y turns it
        // into a top-down coordinate for the button.
        int OKY = Game.Instance.ActualHeight - rect.Y;

        NarrativeGUILayoutStyle guiLayout = World.Instance.QueuedNarrativePages[0].GUILayout;
        switch (guiLayout) {
            case NarrativeGUILayoutStyle.Center:
                // Center layout recomputes X from a centred text area, e.g. 800 wide on a 1280
                // screen gives 240 + 800 = 1040, then 1035 after the padding below.
                OKX = (Game.Instance.ActualWidth - World.Instance.QueuedNarrativePages[0].TextAreaWithXYFromBottomLeft.Width) / 2;
                OKX += rect.Width;
                OKY -= 15;//Descender
                OKX -= 5;//Padding on the right side
                break;
            default:
                //leave the GUI layouts that are meant to be on the left alone
                break;
        }
        OKX -= 10;
        OKY += 5;
        // The button's bottom-right corner sits 4 inside the computed point, e.g. OKX 1025 and
        // width 100 put it at 921; the toggle goes 50 further left and 3 lower.
        OKButton.childBounds.x = OKX - OKButton.childBounds.width - 4;
        OKButton.childBounds.y = OKY - OKButton.childBounds.height - 4;
        OptOutToggle.childBounds.x = OKButton.childBounds.x - OptOutToggle.childBounds.width - 50;
        OptOutToggle.childBounds.y = OKButton.childBounds.y + 3;

        return base.SubclassPreRender();
    }

    public void DoOKButtonClickBehavior() {
        if (!(World.Instance.QueuedNarrativePages.Count > 0))
            return;
        // The first press only fills in the rest of the text; a press after the full text has
        // drawn moves to the next page.
        if (!World.Instance.QueuedNarrativePages[0].DrewFullTextLastFrame) {
            World.Instance.QueuedNarrativePages[0].NumberOfCharactersToShow = World.Instance.QueuedNarrativePages[0].Text.Length;
        } else {
            NarrativeSceneHandler.AdvanceToNextPage();
        }
    }
#endregion
}
