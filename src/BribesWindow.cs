/*
 * A singleton popup that lists the bribe items the player can give one alien, and queues a Bribe
 * ability use when a line is clicked. Show stores the alien and fills the list, but only while the
 * home fleet is docked at a node. PopulateData rebuilds the lines from the player's bribe stock
 * and the alien race's effectiveness values, and runs again when ability processing reports a
 * change. Each line carries its BribeType as its Tag, which the click and mouseover delegates read
 * back. Closing hides the window, reopens the politics window if this one was showing, and resets
 * the window's state.
 */
using System;
using System.Collections.Generic;

public class BribesWindow : AbstractZenmevelWindow
{
  /// <summary>
  /// The constructor is private, so this static field is the only instance and every caller reaches
  /// the window through it.
  /// </summary>
  public static BribesWindow Instance = new BribesWindow();
  private ZenmevelLabel TargetNameLabel = null;
  private ZenmevelButtonTextlineSet UsableBribeItems = null;
  /// <summary>
  /// Show sets this and SubclassReinitializeForNewGame clears it; the click delegate does nothing
  /// while it is null.
  /// </summary>
  private Alien RelatedAlien = null;
  private BribesWindow()
  {
    this.AllowsDragging = false;
    this.DrawLayer = global::DrawLayer.PreGUI_LowestWorldMapPopups;
    this.OverrideBackgroundStyle = Game.defPanelTextWhite;
    this.ToolbarTextCharacterSize = 14f;
    this.ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
    this.ShouldDrawUnderlyingBox = false;
  }

  protected override void SubclassReinitializeForNewGame()
  {
    this.RelatedAlien = null;
  }

  protected override void SubclassInit()
  {
    this.TargetNameLabel = this.AddLabel(300, 20, "", BitmapFontType.EarthADGradientColored, 17f);
    // A click does not apply the bribe directly. It packs the bribe type into OriginPoint.X and
    // the alien's PrimaryKeyID into TargetPoint.X, then queues an ability use for the game to
    // process later.
    this.UsableBribeItems = this.AddButtonTextlineSet(700, 460, null, (Item, Dummy1, Dummy2) =>
    {
      // Lines whose tag is null or not a BribeType are ignored, so only lines built by
      // PopulateData react.
      if (Item.Tag == null || !(Item.Tag is BribeType))
        return;
      BribeType tag = (BribeType) Item.Tag;
      if (this.RelatedAlien == null)
        return;
      QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create(AbilityType.Bribe);
      queuedAbilityUse.OriginPoint.X = (int) tag;
      queuedAbilityUse.TargetPoint.X = this.RelatedAlien.PrimaryKeyID;
      Game.Instance.QueueAbilityUse(queuedAbilityUse);
    });
    this.UsableBribeItems.SetItemMouseoverDelegate(Item =>
    {
      if (Item.Tag == null || !(Item.Tag is BribeType))
        return;
      BribeType tag = (BribeType) Item.Tag;
      // The tooltip joins the bribe's general description, a localized heading, and the text
      // DoBribeEffects returns for this alien and the current docked node.
      ZenmevelGUIManager.Instance.AddLineToNextTooltip(tag.GetData().GeneralizedDescription + "\n\n" + Language.Current.GetValue("BribeConcreteEffects") + "\n" + tag.GetData().DoBribeEffects(this.RelatedAlien, World.Instance.GetHomeFleetDockedNode(true, false), true), TooltipLinePriorityType.Normal);
    });
    this.UsableBribeItems.CenterTextHorizontally = false;
    this.UsableBribeItems.SpacingBetweenItems = 5;
    this.SetFromControls();
    this.CenterWindow();
  }

  public void Close()
  {
    // The politics window is reopened only when this window was actually being drawn, so calling
    // Close while hidden does not pop it up.
    if (this.ShouldBeDrawnNextGUIFrame)
      PoliticsWindow.Instance.Show();
    this.ShouldBeDrawnNextGUIFrame = false;
    this.ReinitializeForNewGame();
  }

  protected override bool SubclassPreRender()
  {
    // Without a docked home-fleet node there is no context for the list or the effect text, so
    // rendering is declined.
    if (World.Instance.GetHomeFleetDockedNode(true, false) == null)
      return false;
    this.CenterWindow();
    return base.SubclassPreRender();
  }

  public void Show(Alien RelatedAlien)
  {
    // Controls are built on first use even if the checks below then refuse to show the window.
    if (!this.HasInitialized)
      this.Init();
    if (World.Instance.GetHomeFleetDockedNode(true, false) == null || RelatedAlien == null)
      return;
    this.RelatedAlien = RelatedAlien;
    this.PopulateData();
    this.ShouldBeDrawnNextGUIFrame = true;
  }

  private void PopulateData()
  {
    if (this.RelatedAlien == null)
      return;
    MetaMapNode dockedNode = World.Instance.GetHomeFleetDockedNode(true, false);
    if (dockedNode == null)
      return;
    RaceState state = dockedNode.Owner.State;
    this.TargetNameLabel.SetText(string.Format(Language.Current.GetValue("BribesWindow_Target"), this.RelatedAlien.Name));
    this.UsableBribeItems.ClearItems();
    List<BribeType> bribeTypeList = new List<BribeType>();
    // Walks the enum range from RoboticPersonalAssistant up to but not including Length; a type
    // is listed only if the player owns at least one and it has positive effectiveness for this
    // race.
    for (BribeType index = BribeType.RoboticPersonalAssistant; index < BribeType.Length; ++index)
    {
      if (World.Instance.PlayerBribeItems[index] > 0 && index.GetData().Effectiveness[this.RelatedAlien.Race] > 0)
        bribeTypeList.Add(index);
    }
    // The sort puts higher effectiveness first (Right compared to Left) and breaks ties by name in
    // ascending order. For example, items with effectiveness 3, 5 and 5 come out as the two 5s in
    // alphabetical order, then the 3.
    bribeTypeList.Sort((Left, Right) =>
    {
      int comparison = Right.GetData().Effectiveness[this.RelatedAlien.Race].CompareTo(Left.GetData().Effectiveness[this.RelatedAlien.Race]);
      if (comparison != 0)
        return comparison;
      return Left.GetData().Name.CompareTo(Right.GetData().Name);
    });
    // Each line shows the name, the effectiveness for this race and the owned count, and keeps the
    // BribeType as its tag for the delegates.
    for (int index = 0; index < bribeTypeList.Count; ++index)
      this.UsableBribeItems.AddItem(new TextLine(string.Format(Language.Current.GetValue("BribeLineItem"), bribeTypeList[index].GetData().Name, bribeTypeList[index].GetData().Effectiveness[this.RelatedAlien.Race], World.Instance.PlayerBribeItems[bribeTypeList[index]]), BitmapFontType.ZektonWhiteBoldForParagraphs, 13f, ColorMath.White, bribeTypeList[index]));
  }

  /// <summary>
  /// Rebuilding refreshes the counts; an item whose owned count has dropped to zero no longer
  /// passes the filter and drops off the list.
  /// </summary>
  public void HandleNotificationOfChangeFromAbilityProcessing()
  {
    this.PopulateData();
  }

  protected override bool CustomHandleKeyboard(KeyBind Bind)
  {
    // Only Cancel is consumed; returning false for other binds leaves them for other handlers.
    if (Bind != KeyBind.Cancel)
      return false;
    this.Close();
    return true;
  }

  public override bool DoBlockingWindowNonGUIRenderLogic(UnityRenderer R)
  {
    // Blocking-window background logic is handed to the politics window, so whatever it draws
    // stays behind this popup.
    return PoliticsWindow.Instance.DoBlockingWindowNonGUIRenderLogic(R);
  }

  public override void DoNonGUIRenderStuff(UnityRenderer R)
  {
    ZenmevelPoint basedOn1920x1080DisplayOuter1 = Game.Instance.GetOffsetBasedOn1920x1080Display_Outer(0, 0);
    // The box alpha is 0.5 + BackgroundAlpha / 2, so a BackgroundAlpha of 0 gives 0.5 and a
    // BackgroundAlpha of 1 gives 1.0.
    R.DrawImage(Game.imgBoundingBox, basedOn1920x1080DisplayOuter1.X, basedOn1920x1080DisplayOuter1.Y, ColorMath.FromAlphaAndColor(ColorMath.White, 0.5f + Game.BackgroundAlpha / 2f), ShaderType.Normal, 0.0f, 0.0f, DrawFrom.UpperLeftScreen, global::DrawLayer.PreGUI_FreestandingStuffBySeries);
    ZenmevelPoint basedOn1024x720DisplayInner1 = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 15);
    R.DrawSpriteTextAutosized(Language.Current.GetValue("BribesWindow_Header"), basedOn1024x720DisplayInner1.X, basedOn1024x720DisplayInner1.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.EarthADGradient, 20f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, global::DrawLayer.GUI_LowestFreestandingStuff);
    ZenmevelPoint basedOn1024x720DisplayInner2 = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(977, -1);
    Game.Instance.EnableStandardCloseButton(R, basedOn1024x720DisplayInner2.X, basedOn1024x720DisplayInner2.Y, input =>
    {
      Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
      // The close button acts only on the first unhandled left mouse-down, and it claims the input
      // either way.
      if (!input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
        return true;
      this.Close();
      return true;
    }, input =>
    {
      // A click farther than 512 px horizontally or 360 px vertically from the screen centre
      // closes the window. For example, on a 1920-wide screen the centre is 960, and a click at
      // x=1500 is 540 away, which closes it.
      if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
      {
        int horizontalDistance = Math.Abs(Game.Instance.ActualWidth / 2 - input.ScreenPoint.X);
        if (horizontalDistance > 512)
        {
          this.Close();
          return true;
        }
        int verticalDistance = Math.Abs(Game.Instance.ActualHeight / 2 - input.ScreenPoint.Y);
        if (verticalDistance > 360)
        {
          this.Close();
          return true;
        }
      }
      return true;
    });
    ZenmevelPoint basedOn1024x720DisplayInner3 = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 690);
    R.DrawSpriteTextAutosized(Language.Current.GetValue("BribesWindow_Note"), basedOn1024x720DisplayInner3.X, basedOn1024x720DisplayInner3.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.ZektonWhiteBold, 13f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, global::DrawLayer.GUI_LowestFreestandingStuff);
  }
}
