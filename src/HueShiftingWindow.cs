/*
 * A debug view that previews a hue shift. While Game.Instance.InHueShiftingMode is set, it draws
 * the FlagshipModelX unlit image at (100, 100) with the HSV shader, using the hue typed into a
 * textbox. A label mirrors the textbox text, and the Close button clears the mode flag so the
 * window hides itself on the next pre-GUI pass.
 */
using System.Linq;
using UnityEngine;

public class HueShiftingWindow : AbstractZenmevelWindow
{
    public static HueShiftingWindow Instance = new HueShiftingWindow();
    private ZenmevelTextbox HueTextbox = null;
    private ZenmevelLabel HueLabel = null;
    private ZenmevelButton CloseButton = null;

    private HueShiftingWindow()
    {
        this.AllowsDragging = false;
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        this.CanBeAutoClosed = false;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite; //this is used because we want buttons that use custom images in this window, and custom images by default draw with white tinting to full opacity
        this.ShouldDrawUnderlyingBox = true;
    }
    protected override void SubclassReinitializeForNewGame() { }
    protected override void SubclassInit()
    {
        KerningAdjustNextRowOfControlsYMin(400);
        HueTextbox = AddTextbox(200, 26, "0.99");
        HueTextbox.ShouldAlwaysBecomeActiveTextboxWhenVisible = true;
        HueLabel = AddLabel(200, 20, "");
        CloseButton = AddButton(100, 26, "Close", delegate(bool a)
        {
            Game.Instance.InHueShiftingMode = false;
        } );
        this.SetFromControls();
        this.SetWidth(800);
        this.CenterWindow();
    }

    public override void PerformPreGUILogic()
    {
        // Visibility follows the game flag on every pass, so closing the window means clearing
        // that flag.
        ShouldBeDrawnNextGUIFrame = Game.Instance.InHueShiftingMode;
    }

    protected override bool SubclassPreRender()
    {
        HueLabel.SetText(HueTextbox.GetText());
        return base.SubclassPreRender();
    }
    public override void DoNonGUIRenderStuff(UnityRenderer R)
    {
        // Skipped until SubclassInit has created the textbox, which is null before then.
        if (!HasInitialized) return;

        ZenmevelPoint PositionPoint = ZenmevelPoint.ZeroZeroPoint;
        PositionPoint.X = 100;
        PositionPoint.Y = 100;
        IGameImage atlas = ShipTypeData.Lookup[(int)ShipType.FlagshipModelX].UnlitImage;
        float Hue = 0;
        // Text that does not parse falls back to a hue of 0; the default "0.99" parses to 0.99.
        if (!float.TryParse(HueTextbox.GetText(), out Hue)) Hue = 0;
        // Set immediately before DrawImage so this draw uses the hue.
        R.NextHueShift = Hue;
        R.DrawImage(atlas, PositionPoint.X, PositionPoint.Y, ColorMath.White, ShaderType.HSV, 0.0f, 0.0f, true, false, false, DrawFrom.UpperLeftScreen, DrawLayer);
    }
}
