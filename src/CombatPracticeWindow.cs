/*
 * A singleton palette window where the player picks up to ten rows of ship quantity and ship type,
 * then launches a practice combat. SubclassInit builds the dropdown rows once. PopulateData
 * restores their selections from World's LastCombatPractice lists, and OK writes the selections
 * back before creating a server-side contract on the docked node and starting a CombatEncounter.
 * Show refuses to run while the window is already visible, so the player's unsaved edits are kept.
 */
using System;
using System.Collections.Generic;

public class CombatPracticeWindow : AbstractZenmevelWindow
{
  public static CombatPracticeWindow Instance = new CombatPracticeWindow();
  public ZenmevelLabel PlayerCenterpieceLabel;
  private ZenmevelButton btnConfirm;
  private ZenmevelButton btnCancel;
  private const int numberOfDropdownRows = 10;
  /// <summary>
  /// The two lists run in parallel: entry i of each belongs to dropdown row i.
  /// </summary>
  public readonly List<ZenmevelSingleSelectDropdown<int>> QuantityDropdowns = new List<ZenmevelSingleSelectDropdown<int>>();
  public readonly List<ZenmevelSingleSelectDropdown<ShipType>> ShipTypeDropdowns = new List<ZenmevelSingleSelectDropdown<ShipType>>();

  private CombatPracticeWindow()
  {
    this.IsPaletteStyleWindow = true;
    this.AllowsDragging = false;
    this.ShouldDrawUnderlyingBox = true;
    this.OverrideBackgroundStyle = Game.defPanel;
  }

  protected override void SubclassReinitializeForNewGame()
  {
  }

  protected override void SubclassInit()
  {
    this.CanBeAutoClosed = false;
    this.ToolbarText = Language.Current.GetValue("CombatPractice_Header");
    List<int> intList = new List<int>();
    List<ShipType> shipTypeList = new List<ShipType>();
    // Quantities run from 0 to 200 inclusive, which gives 201 choices.
    for (int index = 0; index <= 200; ++index)
      intList.Add(index);
    for (ShipType shipType = ShipType.SpyProbe_Acutian; shipType < ShipType.Length; ++shipType)
    {
      ShipTypeData data = shipType.GetData();
      // A ship type is offered only if it has positive minimum speed, is allowed in combat
      // practice, is neither player-only nor a powerup, has a non-empty name, and either belongs
      // to no expansion or to one that is enabled.
      if (data.MinSpeedMultiplier > 0.0 && !data.IsInvalidForCombatPractice && (!data.CanOnlyBePlayerShip && !data.IsPowerup) && (!(data.Name == "") && data.Name != null) && (data.RelatedExpansion == Expansion.None || World.Instance.GetIsExpansionEnabled(data.RelatedExpansion)))
        shipTypeList.Add(shipType);
    }
    shipTypeList.Sort((Left, Right) => Left.GetData().Name.CompareTo(Right.GetData().Name));
    // None is inserted after sorting so it always stays first and serves as the empty-row choice.
    shipTypeList.Insert(0, ShipType.None);
    for (int index = 0; index < 10; ++index)
    {
      this.BeginRow();
      int row = index;
      this.QuantityDropdowns.Add(this.AddSingleSelect<int>(70, 26, intList, null, Item => Item.ToString()));
      this.QuantityDropdowns[row].SetSelectedItem(0);
      this.ShipTypeDropdowns.Add(this.AddSingleSelect<ShipType>(300, 26, shipTypeList, null, Item => Item == ShipType.None ? Language.Current.GetValue("None") : Item.GetData().Name));
      this.ShipTypeDropdowns[row].SetSelectedItem(ShipType.None);
      this.EndRow();
    }
    // The four empty labels add vertical space between the rows and the buttons.
    this.AddLabel(20, 20, "");
    this.AddLabel(20, 20, "");
    this.AddLabel(20, 20, "");
    this.AddLabel(20, 20, "");
    this.btnCancel = this.AddButton(120, 26, Language.Current.GetValue("Cancel"), new ZenmevelButtonClickDelegate(this.CombatPracticeWindow_Cancel));
    this.btnConfirm = this.AddButton(120, 26, Language.Current.GetValue("OK"), new ZenmevelButtonClickDelegate(this.CombatPracticeWindow_OK));
    this.SetFromControls();
    this.CenterWindow();
  }

  private void PopulateData(bool FromShow)
  {
    for (int index = 0; index < 10; ++index)
    {
      // Saved lists shorter than ten entries, such as empty ones before the first OK, fall back to
      // quantity 0 and None for the missing rows.
      if (index >= World.Instance.LastCombatPracticeQuantities.Count)
        this.QuantityDropdowns[index].SetSelectedItem(0);
      else
        this.QuantityDropdowns[index].SetSelectedItem(World.Instance.LastCombatPracticeQuantities[index]);
      if (index >= World.Instance.LastCombatPracticeShipTypes.Count)
        this.ShipTypeDropdowns[index].SetSelectedItem(ShipType.None);
      else
        this.ShipTypeDropdowns[index].SetSelectedItem(World.Instance.LastCombatPracticeShipTypes[index]);
    }
  }

  public void CombatPracticeWindow_Cancel(bool WasRightClick)
  {
    this.ShouldBeDrawnNextGUIFrame = false;
  }

  public void CombatPracticeWindow_OK(bool WasRightClick)
  {
    if (!this.HasInitialized)
      return;
    // Both lists are cleared and refilled with all ten rows, so after OK each one holds exactly
    // ten entries, one per row.
    World.Instance.LastCombatPracticeQuantities.Clear();
    World.Instance.LastCombatPracticeShipTypes.Clear();
    for (int index = 0; index < 10; ++index)
    {
      World.Instance.LastCombatPracticeQuantities.Add(this.QuantityDropdowns[index].GetSelectedItem());
      World.Instance.LastCombatPracticeShipTypes.Add(this.ShipTypeDropdowns[index].GetSelectedItem());
    }
    MetaMapNode dockedNodeLogged = World.Instance.GetHomeFleetDockedNode(false, false);
    ContractType contractType = ContractType.CombatPractice;
    ScenarioType combatPractice = ScenarioType.CombatPractice;
    // The contract is created with a pirate armada argument of 10 and added to the docked node's
    // contracts before the encounter starts.
    Contract newOnServerOnly = Contract.CreateNewOnServerOnly(dockedNodeLogged, contractType, World.Instance.CreateNewPirateArmada(10));
    dockedNodeLogged.Contracts.Add(newOnServerOnly);
    CombatLocationType Type = CombatLocationType.EmptySpace;
    // The combat location comes from the node's planet type when it defines one; otherwise the
    // fight uses EmptySpace.
    if (dockedNodeLogged.PlanetTypeData != null && dockedNodeLogged.PlanetTypeData.CombatLocationType != CombatLocationType.None)
      Type = dockedNodeLogged.PlanetTypeData.CombatLocationType;
    int FromThisIndexAfterTheRadars = 0;
    List<MetaMapNode> FriendliesToConvoyWithPlayer = null;
    // The background is picked at random by the location's gravity-well intensity.
    CombatEncounter.Create(World.Instance.GetRandomCombatBackgroundName(Type.GetData().GravWellIntensity), newOnServerOnly, combatPractice, combatPractice.GetData().FirstAISideType, FriendliesToConvoyWithPlayer, Type, FromThisIndexAfterTheRadars);
    this.Close();
  }

  public void Close()
  {
    this.ShouldBeDrawnNextGUIFrame = false;
  }

  protected override bool CustomHandleKeyboard(KeyBind Bind)
  {
    if (Bind != KeyBind.Cancel)
      return false;
    this.Close();
    return true;
  }

  public void HandleNotificationOfChangesFromAbilityProcessing()
  {
    this.PopulateData(false);
  }

  public GameImage GetImageForCustomizationWindow()
  {
    MetaMapNode dockedNodeLogged = World.Instance.GetHomeFleetDockedNode(false, false);
    GameImage gameImage = null;
    if (dockedNodeLogged != null)
    {
      if (dockedNodeLogged.PlanetTypeData != null)
        gameImage = dockedNodeLogged.PlanetTypeData.OrbitImage;
      else
        gameImage = dockedNodeLogged.TypeData.ExteriorImage;
    }
    // When the node has no image, or nothing is docked, the main-menu image is used as the
    // backdrop.
    if (gameImage == null)
      gameImage = Game.imgMainMenu;
    return gameImage;
  }

  public override bool DoBlockingWindowNonGUIRenderLogic(UnityRenderer R)
  {
    Game.Instance.DrawSingleWholeScreenBackgroundImage(R, this.GetImageForCustomizationWindow(), global::DrawLayer.PreGUI_FreestandingStuffBySeries);
    return true;
  }

  protected override void SubclassPreShow()
  {
    this.SetFromControls();
    // The OK button is moved to 5 px right of Cancel on the same row.
    this.btnConfirm.childBounds.x = this.btnCancel.childBounds.xMax + 5f;
    this.btnConfirm.childBounds.y = this.btnCancel.childBounds.y;
  }

  protected override bool SubclassPreRender()
  {
    this.CenterWindow();
    return base.SubclassPreRender();
  }

  public void Show()
  {
    if (this.ShouldBeDrawnNextGUIFrame)
      return;
    // First-time setup goes through PreShow, which builds the window before the selections are
    // restored.
    if (!this.HasInitialized)
      this.PreShow();
    this.ShouldBeDrawnNextGUIFrame = true;
    this.PopulateData(true);
    this.SetFocus();
  }
}
