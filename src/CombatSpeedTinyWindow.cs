/*
 * A small overlay shown only during non-simulation combat, with a slider for the player's
 * requested combat speed. Moving the slider queues a ChangeCombatSimulationSpeed ability use
 * instead of changing the speed directly. Before each render the slider is set back to World's
 * CombatSpeedRequestedByPlayer, so it follows the processed value. PerformPreGUILogic decides
 * visibility every frame.
 */
using UnityEngine;

public class CombatSpeedTinyWindow : AbstractZenmevelWindow
{
  public static CombatSpeedTinyWindow Instance = new CombatSpeedTinyWindow();
  private ZenmevelHorizontalSlider<float> SpeedControl;
  /// <summary>
  /// A fixed colour for the speed caption text.
  /// </summary>
  private Color fontColor = ColorMath.FromARGB(255, 90, 251, 197);

  private CombatSpeedTinyWindow()
  {
    this.IsPaletteStyleWindow = true;
    this.AllowsDragging = false;
    this.DrawLayer = global::DrawLayer.PreGUI_LowerWorldMapPopups;
    this.CanBeAutoClosed = false;
    this.OverrideBackgroundStyle = Game.defPanelTextWhite;
    this.ShouldDrawUnderlyingBox = false;
  }

  protected override void SubclassReinitializeForNewGame()
  {
  }

  protected override void SubclassInit()
  {
    // The slider runs from 0 to COMBAT_SPEED_INCREMENTS, and its label formatter returns an empty
    // string, so the caption is drawn separately in DoNonGUIRenderStuff.
    this.SpeedControl = this.AddHorizontalSlider<float>(164, 20, 0, Configuration.COMBAT_SPEED_INCREMENTS, new ZenmevelHorizontalSliderSelectionChangedDelegate<float>((Item =>
    {
      QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create(AbilityType.ChangeCombatSimulationSpeed);
      queuedAbilityUse.FloatMagnitude = Item;
      Game.Instance.QueueAbilityUse(queuedAbilityUse);
    })), a => "");
    this.SpeedControl.SetMouseoverDelegate(() =>
    {
      if (World.Instance.CurrentCombat == null)
        return;
      Game.Instance.GUIStringHeaderToDrawForTooltip = string.Format(Language.Current.GetValue("CombatSpeedHeader"), World.Instance.CombatSpeedRequestedByPlayer.ToString("0.#"));
      Game.Instance.GUIStringToDrawForTooltip = Language.Current.GetValue("CombatSpeedText");
    });
    this.SetFromControls();
  }

  public override void PerformPreGUILogic()
  {
    // The window is hidden if any of these hold: game start, a HUD-suppressing window, no local
    // account, escape menu open, not in non-simulation combat, HUD off, expired trial, a blocking
    // window, or queued narrative pages.
    if (Game.Instance.RunStatus == RunStatus.GameStart || ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow() || (Game.Instance.LocalPlayerAccount == null || EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame) || (!World.Instance.GetIsInNonSimulationCombat() || !Game.Instance.ShowGameHUD) || (World.Instance.HasTrialExpiredForThisGame || Game.Instance.GetBlockingWindowShowing() != null || World.Instance.QueuedNarrativePages.Count > 0))
      this.ShouldBeDrawnNextGUIFrame = false;
    else
      this.ShouldBeDrawnNextGUIFrame = true;
    if (this.ShouldBeDrawnNextGUIFrame)
      return;
    // State is reset every frame the window is hidden.
    this.ReinitializeForNewGame();
  }

  protected override bool SubclassPreRender()
  {
    // The slider is updated only when it differs from the world value, which keeps it in step with
    // requests processed elsewhere.
    if (this.SpeedControl.GetSelectedItem() != World.Instance.CombatSpeedRequestedByPlayer)
      this.SpeedControl.SetSelectedItem(World.Instance.CombatSpeedRequestedByPlayer);
    this.CenterBottomLeftWindow(824, 14);
    return base.SubclassPreRender();
  }

  public override void DoNonGUIRenderStuff(UnityRenderer R)
  {
    if (!this.ShouldBeDrawnNextGUIFrame)
      return;
    if (World.Instance.QueuedNarrativePages.Count > 0)
      return;
    // The caption sits at a fixed x of 870 and 25 px above the screen bottom, showing one decimal
    // place.
    R.DrawSpriteText(string.Format(Language.Current.GetValue("CombatSpeed"), World.Instance.CombatSpeedRequestedByPlayer.ToString("0.#")), 870, Game.Instance.ActualHeight - 25, 10f, this.fontColor, BitmapFontType.UnispaceShadow, DrawIn.ScreenUnits, global::DrawLayer.GUI_LowestFreestandingStuff);
    R.DrawImage(Game.imgSpeedControlOverlay, 818, Game.Instance.ActualHeight - 64, DrawFrom.UpperLeftScreen, global::DrawLayer.GUI_LowestFreestandingStuff);
  }
}
