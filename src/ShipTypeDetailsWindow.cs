/*
 * Shows a singleton popup that lists the ship types in the current combat as a grid, with one
 * header row and one row per grouped entry. Show runs PreShow on first use, sets the draw flag and
 * calls PopulateData. PopulateData clears the data rows and collects entries through
 * Helper_CheckForAddToList. It then sorts the entries and builds each row's cells, attaching
 * mouseover delegates that build tooltips when hovered. DoNonGUIRenderStuff draws the header, the
 * close button and a note around the window, choosing text by whether a combat is active. Close
 * only clears the draw flag, so the grid keeps its rows until the next rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

  public class ShipTypeDetailsWindow : AbstractZenmevelWindow
  {
    #region Data
    /// <summary>
    /// The constructor is private, so this field holds the only instance; creating it does not open
    /// the window.
    /// </summary>
    public static ShipTypeDetailsWindow Instance = new ShipTypeDetailsWindow();

    /// <summary>
    /// Stays null until initialization adds the grid; HandleMouseWheel checks HasInitialized for
    /// this reason.
    /// </summary>
    private ZenmevelGrid Grid = null;
    #endregion
    #region Initial Setup
    private ShipTypeDetailsWindow()
    {
      // Sets presentation only: fixed position, no dragging, a low world-map popup layer and a
      // white-text panel style.
      this.AllowsDragging = false;
      this.DrawLayer = global::DrawLayer.PreGUI_LowestWorldMapPopups; //create an instance, doesn't open it
      this.OverrideBackgroundStyle = Game.defPanelTextWhite;
      this.ToolbarTextCharacterSize = 14f;
      this.ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
      this.ShouldDrawUnderlyingBox = false;
    }
    /// <summary>
    /// Left empty; the rows are rebuilt from live game state whenever PopulateData runs.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
    }
    protected override void SubclassInit()
    {
      AddLabel(40, 40, "");//adding this in here because tehcnically in teh interests of play nicely, Zenmevel GridObjects are sub-components that need to be properly destroyed, and this ensures that happens instead of leaking memory on each game
      
      // Sums to 940: eleven column widths totalling 920, plus ten 2-pixel gaps. The widths must
      // match the Helper_AddColumn calls below.
      int width = 
        30+2+//scale
        40+2+//count
        150+2+//ship name
        100+2+//race name
        80+2+//max health
        50+2+//max shields
        50+2+//speed
        80+2+//dps
        50+2+//range
        90+2+//pilot name
        200;//weapons
      // The grid is 940 wide and 600 tall.
      Grid = AddZenmevelGrid(width, 600);
      Grid.BackgroundStyle = null;

      // This is row 0, the header row; Helper_AddColumn writes into Rows[0], so it must exist
      // before any column is added.
      ZenmevelGridRow row = Grid.AddRow();
      row.MinimumHeight = 20;
      row.MaximumHeight = 60;

      // Column order here must match the order in which PopulateData adds cells to each data row,
      // or values land under the wrong headers.
      this.Helper_AddColumn("ShipTypeDetailsGrid_Scale", 30, BitmapFontType.ZektonWhiteBold, 10f);
      this.Helper_AddColumn("ShipTypeDetailsGrid_Count", 40, BitmapFontType.ZektonWhiteBold, 11f);
      this.Helper_AddColumn("ShipTypeDetailsGrid_ShipName", 150, BitmapFontType.ZektonWhiteBold, 12f);
      this.Helper_AddColumn("ShipTypeDetailsGrid_HostRaceName", 100, BitmapFontType.ZektonWhiteBold, 11f);
      this.Helper_AddColumn("ShipTypeDetailsGrid_MaxHealth", 80, BitmapFontType.ZektonWhiteBold, 12f);
      this.Helper_AddColumn("ShipTypeDetailsGrid_MaxShields", 50, BitmapFontType.ZektonWhiteBold, 11f);
      this.Helper_AddColumn("ShipTypeDetailsGrid_MaxSpeed", 50, BitmapFontType.ZektonWhiteBold, 11f);
      this.Helper_AddColumn("ShipTypeDetailsGrid_DPS", 80, BitmapFontType.ZektonWhiteBold, 12f);
      this.Helper_AddColumn("ShipTypeDetailsGrid_AttackRange", 50, BitmapFontType.ZektonWhiteBold, 11f);
      this.Helper_AddColumn("ShipTypeDetailsGrid_PilotName", 90, BitmapFontType.ZektonWhiteBold, 12f);
      this.Helper_AddColumn("ShipTypeDetailsGrid_Weapons", 200, BitmapFontType.ZektonWhiteBold, 12f);

      this.SetFromControls();
    }
    /// <summary>
    /// Adds a localized header cell to row 0 and a column whose minimum and maximum width are both
    /// Width, so its width cannot vary.
    /// </summary>
    private void Helper_AddColumn(string LocaKey, int Width, BitmapFontType FontType, float FontSize)
    {
      ZenmevelGridCell cell = Grid.Rows[0].AddCell(Language.Current.GetValue(LocaKey), FontType, FontSize);
      ZenmevelGridColumnDefinition newColumn = Grid.AddColumn();
      newColumn.MinimumWidth = Width;
      newColumn.MaximumWidth = Width;
    }
    protected override void SubclassPreShow()
    {
      this.CenterWindow();
    }
    #endregion
    #region Runtime Functions
    /// <summary>
    /// Picks a light starfield background the first time an index is missing, then recenters the
    /// window on every frame.
    /// </summary>
    protected override bool SubclassPreRender()
    {
      #region Starfield Background
      // Next(0, Length) yields 0 to Length-1; once set, the index is non-negative, so this does
      // not re-roll on later frames.
      if (DrawLightBackgroundIndex < 0 && Game.LightStarfieldMenus != null) DrawLightBackgroundIndex = Configuration.FrivolousRandom.Next(0, Game.LightStarfieldMenus.Length); //random
      #endregion
      CenterWindow();
      return true;
    }
    /// <summary>
    /// Does nothing while the window is already flagged to draw, so repeated calls do not rebuild
    /// the rows. PreShow runs before PopulateData when the window has not yet initialized.
    /// </summary>
    public void Show()
    {
      if (this.ShouldBeDrawnNextGUIFrame == false)
      {
        if (this.HasInitialized == false)
          this.PreShow();
        this.ShouldBeDrawnNextGUIFrame = true;
        this.PopulateData();
      }
    }
    /// <summary>
    /// Rebuilds every data row from the current combat. Entries are merged by design, pilot and
    /// side, so each row stands for a group of ships.
    /// </summary>
    private void PopulateData()
    {
      // Starts at row 1, the first data row, so the header cells in row 0 survive.
      Grid.ClearRowCellContents(1, true);
      List<ShipDetailsEntry> list = new List<ShipDetailsEntry>();
      #region Fill List Data
      // Outside combat nothing is added, so only the header row remains.
      bool InCombat = World.Instance.CurrentCombat != null;
      if (InCombat)
      {
        //In combat, we check only for ships that can be generally seen
        Ship PlayerShip = World.Instance.CurrentCombat.PlayerShip;
        // The player's ship is added first; the callback below skips it so it is not counted
        // twice.
        this.Helper_CheckForAddToList(PlayerShip, PlayerShip.PilotType, list);
        World.Instance.CurrentCombat.DoForShips(delegate(Ship otherShip)
        {
          if (otherShip == World.Instance.CurrentCombat.PlayerShip)
            return;
          // Other ships whose type is deployable are skipped; only non-deployable types are
          // listed besides the player's own row.
          if (!otherShip.Design.TypeData.IsNonDeployable)
            return;//our ship can't get info about deployables
          // Only non-deployable types reach here; ships with the same design, pilot and side share
          // one entry and raise its counts.
          this.Helper_CheckForAddToList(otherShip, otherShip.PilotType, list);
        });
      }
      #endregion
      #region Sort list
      // The sort order is the home fleet's own type first, then larger scale, then flagship types,
      // then ship name A to Z, then race name A to Z. Right is compared to Left for descending
      // keys. For example, if Left has scale 3 and Right has scale 1, then 1.CompareTo(3) is
      // negative, so Left comes first.
      list.Sort(delegate(ShipDetailsEntry Left, ShipDetailsEntry Right)
      {
        int diff;
        // Each side maps to 1 when its race is None and its type equals HomeFleet.ShipType, else
        // 0; comparing Right to Left puts the 1s first.
        diff = ((Right.Design.CreatedByRace == RaceType.None && Right.Design.TypeData.Type == World.Instance.HomeFleet.ShipType) ? 1 : 0).CompareTo(Left.Design.CreatedByRace == RaceType.None && Left.Design.TypeData.Type == World.Instance.HomeFleet.ShipType ? 1 : 0);
        if (diff != 0) return diff;

        diff = Right.Design.TypeData.Scale.CompareTo(Left.Design.TypeData.Scale);
        if (diff != 0) return diff;

        // A bool true compares greater than false, so Right-to-Left places flagship types before
        // others.
        diff = Right.Design.TypeData.IsFlagshipType.CompareTo(Left.Design.TypeData.IsFlagshipType);
        if (diff != 0) return diff;

        diff = Left.Design.TypeData.Name.CompareTo(Right.Design.TypeData.Name);
        if (diff != 0) return diff;

        return Left.Design.CreatedByRace.GetData().Name.CompareTo(Right.Design.CreatedByRace.GetData().Name);
      });
      #endregion
      ZenmevelGridRow row;
      Color col;
      ZenmevelGridCell cell;
      for (int i = 0; i < list.Count; i++)
      {
        ShipDetailsEntry entry = list[i];
        row = Grid.AddRow();
        row.MinimumHeight = 20;
        row.MaximumHeight = 200;
        // The mouseover delegates below capture this variable and read it when the cell is
        // hovered, after the loop has finished.
        ShipDetailsEntry itemForTooltip = entry;//closure save
        bool InActualCombat = InCombat;//closure save

        // Row text colour: without a combat, blue for race None and red otherwise, and Side is
        // never read. In combat, yellow marks the player side, blue friendly, orange neutral and
        // red the rest.
        if (World.Instance.CurrentCombat == null)
          col = entry.Design.CreatedByRace == RaceType.None ? ColorMath.LightBlue : ColorMath.LightRed;
        else if (entry.Side.SideType == CombatSideType.Player)
          col = ColorMath.LightYellow;
        else if (entry.Side.GetIsFriendlyTowardsPlayer())
          col = ColorMath.LightBlue;
        else if (entry.Side.GetIsNeutralTowardsPlayer())
          col = ColorMath.LightOrange;
        else
          col = ColorMath.LightRed;

        // The localization key is "ShipScale_" followed by the scale value's string form.
        cell = row.AddCell(Language.Current.GetValue("ShipScale_" + entry.Design.TypeData.Scale), BitmapFontType.ZektonWhiteBold, 10f);
        // Shows a single number when every ship is visible, such as "1,234". Otherwise it shows
        // visible over total, such as "2 / 5". "#,##0" adds group separators and prints 0 for
        // zero.
        cell = row.AddCell(entry.CurrentAliveAndVisibleCount == entry.CurrentAliveOverallCount ? entry.CurrentAliveOverallCount.ToString("#,##0") :
          entry.CurrentAliveAndVisibleCount.ToString("#,##0") + " / " + entry.CurrentAliveOverallCount.ToString("#,##0"), BitmapFontType.ZektonWhiteBold, 12f);
        // Gray marks groups with no ship currently visible.
        if (entry.CurrentAliveAndVisibleCount == 0)
          cell.ForegoundColor = ColorMath.LightGray;
        else
          cell.ForegoundColor = ColorMath.White;
        // Builds the weapons cell text from the systems whose category is Weapon, joined by ", ".
        int WeaponCount = 0;
        string Weapons = "";
        for (int w = 0; w < entry.Design.GetWeaponCount(); w++ )
        {
          ShipSystemType weaponType = entry.Design.GetWeaponTypeByIndex(entry.Pilot, w);
          if (weaponType.GetData().Category == ShipSystemCategory.Weapon)
          {
            if (Weapons.Length > 0)
              Weapons += ", ";
            Weapons += weaponType.GetData().Name;
            WeaponCount++;
          }
        }
        cell = row.AddCell(entry.Design.TypeData.Name, BitmapFontType.ZektonWhiteBoldForParagraphsTight, 12f);
        cell.ForegoundColor = col;
        // Tooltip text: the type name, then the long description after a gray [#999999] colour
        // tag.
        cell.MouseoverDelegate = delegate()
        {
          ZenmevelGUIManager.Instance.AddLineToNextTooltip(itemForTooltip.Design.TypeData.Name + "\n[#999999]" + itemForTooltip.Design.TypeData.DescriptionLong, TooltipLinePriorityType.Normal, TooltipAnchoringType.Up);
        };

        cell = row.AddCell(entry.Design.CreatedByRace.GetData().NamePlural, BitmapFontType.ZektonWhiteBold, 11f);
        cell.ForegoundColor = col;

        // Immune types show the localized invincible text in place of hull strength and get no
        // hull tooltip.
        if (entry.Design.TypeData.ImmuneToAllDamage)
        {
          cell = row.AddCell(Language.Current.GetValue("ShipTooltip_Invincible"), BitmapFontType.ZektonWhiteBold, 12f);
          cell.ForegoundColor = col;
        }
        else
        {
          cell = row.AddCell(entry.Design.GetMaxHullStrength(entry.Side, entry.Pilot).ToString("#,##0"), BitmapFontType.ZektonWhiteBold, 12f);
          cell.ForegoundColor = col;
          // Built on each hover. Only IncomingDamage modifiers are listed, one per line, as "Type:
          // " followed by gray per-damage-type percentages. If none exist, a localized
          // no-modifiers line is shown.
          cell.MouseoverDelegate = delegate()
          {
            string modifiersTooltip = "";
            itemForTooltip.Design.DoForModifiers(itemForTooltip.Side, itemForTooltip.Pilot, delegate(ShipModifierTypeData modifier)
            {
              if (modifier.EffectType != ShipModifierEffectType.IncomingDamage)
                return;
              if (modifiersTooltip.Length > 0)
                modifiersTooltip += "\n";
              modifiersTooltip += modifier.Type.ToString() + ": [#999999]";
              ZenmevelSparseLookupPair<DamageType, float> pair;
              for (int j = 0; j < modifier.DamageModifierByShotType.GetPairCount(); j++)
              {
                if (j > 0)
                  modifiersTooltip += ", ";
                pair = modifier.DamageModifierByShotType.GetPairByIndex(j);
                // Multiplies the factor by 100 for display, so 0.5 for a damage type appears as
                // "50% " plus that type.
                modifiersTooltip += (pair.Value * 100f) + "% " + pair.Key;
              }
            });
            if (modifiersTooltip.Length <= 0)
              modifiersTooltip = "[#999999]" + Language.Current.GetValue("ShipSystemTooltip_NoHullModifiers");

            ZenmevelGUIManager.Instance.AddLineToNextTooltip(itemForTooltip.Design.TypeData.Name + "\n" + modifiersTooltip, TooltipLinePriorityType.Normal, 700);
          };
        }

        // Shield, speed, DPS and range are all computed for the entry's side and pilot, so
        // identical designs on different sides can show different values.
        cell = row.AddCell(entry.Design.GetMaxShieldStrength(entry.Side, entry.Pilot).ToString("#,##0"), BitmapFontType.ZektonWhiteBold, 11f);
        cell.ForegoundColor = col;

        cell = row.AddCell(entry.Design.GetBaseSpeed(entry.Side, entry.Pilot).ToString("#,##0"), BitmapFontType.ZektonWhiteBold, 12f);
        cell.ForegoundColor = col;

        cell = row.AddCell(entry.Design.GetDPS(entry.Side, entry.Pilot, null, false, false).ToString("#,##0"), BitmapFontType.ZektonWhiteBold, 12f);
        cell.ForegoundColor = col;

        cell = row.AddCell(entry.Design.GetAttackRange(entry.Side, entry.Pilot, RangeCheckType.Display, true).ToString("#,##0"), BitmapFontType.ZektonWhiteBold, 12f);
        cell.ForegoundColor = col;

        cell = row.AddCell(entry.Pilot.GetData().ShortName, BitmapFontType.ZektonWhiteBoldForParagraphsTight, 11f);
        cell.ForegoundColor = col;
        // The pilot tooltip is attached only when the pilot is not None and the design's per-pilot
        // table exists and has a non-None modifier for this pilot. Otherwise the cell has no
        // mouseover.
        if (itemForTooltip.Pilot != PilotType.None &&
            itemForTooltip.Design != null &&
            itemForTooltip.Design.TypeData.PilotModifierByPilotType != null &&
            itemForTooltip.Design.TypeData.PilotModifierByPilotType[itemForTooltip.Pilot] != PilotModifierType.None)
        {
          cell.MouseoverDelegate = delegate()
          {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(
              itemForTooltip.Pilot.GetData().Name + " - " + itemForTooltip.Design.TypeData.Name + "\n" +
              "[#999999]" + itemForTooltip.Design.TypeData.PilotModifierByPilotType[itemForTooltip.Pilot].GetData().Name
              , TooltipLinePriorityType.Normal, TooltipAnchoringType.Up);
          };
        }

        cell = row.AddCell(Weapons, BitmapFontType.ZektonWhiteBoldForParagraphsTight, 12f);
        cell.ForegoundColor = col;
        // Recomputed on each hover with the same Weapon filter as the cell text. It adds one stats
        // line per weapon, an ammo suffix only when base max ammo is above 0, and the localized
        // damage type name when it is non-empty.
        cell.MouseoverDelegate = delegate()
        {
          string tooltip = "";
          for (int w = 0; w < itemForTooltip.Design.GetWeaponCount(); w++)
          {
            ShipSystemType weaponType = itemForTooltip.Design.GetWeaponTypeByIndex(itemForTooltip.Pilot, w);
            if (weaponType.GetData().Category == ShipSystemCategory.Weapon)
            {
              // The player's ship is passed only when a combat exists; otherwise the argument is
              // null.
              float fireRate = weaponType.GetData().GetWeaponFireRate(World.Instance.CurrentCombat == null ? null : World.Instance.CurrentCombat.PlayerShip, itemForTooltip.Design, itemForTooltip.Pilot);
              string damageType = Language.Current.GetValue("DamageType_Name_" + weaponType.GetData().DamageType);
              if (tooltip.Length > 0)
                tooltip += "\n";
              // The last argument is 1 / fireRate formatted "0.#", so a fireRate of 0.5 gives "2"
              // and 3 gives "0.3". A fireRate of 0 or below shows "0" rather than dividing by
              // zero.
              tooltip += string.Format(Language.Current.GetValue("ShipSystemTooltip_WeaponStatsLine1"),
                weaponType.GetData().Name,
                weaponType.GetData().GetAttackPower(itemForTooltip.Side, World.Instance.CurrentCombat == null ? null : World.Instance.CurrentCombat.PlayerShip, itemForTooltip.Design, itemForTooltip.Pilot, false, false),
                weaponType.GetData().NumberOfShotsPerSalvo,
                fireRate <= 0f ? "0" : (1f / fireRate).ToString("0.#")
                );
              if (weaponType.GetData().BaseMaxAmmunition > 0)
              {
                tooltip += string.Format(Language.Current.GetValue("ShipSystemTooltip_WeaponStatsLine1_MaxAmmoSuffix"), weaponType.GetData().BaseMaxAmmunition);
              }
              if (damageType.Length > 0)
                tooltip += "  (" + damageType + ")";
            }
          }
          ZenmevelGUIManager.Instance.AddLineToNextTooltip(itemForTooltip.Design.TypeData.Name + "\n" + tooltip, TooltipLinePriorityType.Normal, 700);
        };

      }
    }
    /// <summary>
    /// Adds a design with no pilot or side, skipping designs that are never displayable. It merges
    /// only into an entry with the same design whose pilot is None and side is null. Both counts
    /// rise together, so such rows always show a single number.
    /// </summary>
    public void Helper_CheckForAddToList(ShipDesign Design, List<ShipDetailsEntry> List)
    {
      if (Design.GetShouldBeDisplayed() == false)
        return;//don't show it if it's not displayable ever

      for (int i = 0; i < List.Count; i++)
      {
        ShipDetailsEntry test = List[i];
        if (test.Design != Design)
          continue;
        if (test.Pilot != PilotType.None || test.Side != null)
          continue;//should be a cosmetic design, so no pilot nor side
        test.CurrentAliveAndVisibleCount++;
        test.CurrentAliveOverallCount++;
        return;
      }
      //add a new one if we didn't find one
      ShipDetailsEntry entry = new ShipDetailsEntry();
      entry.Design = Design;
      entry.Pilot = PilotType.None;
      entry.Side = null;
      entry.CurrentAliveAndVisibleCount = 1;
      entry.CurrentAliveOverallCount = 1;
      List.Add(entry);
    }
    /// <summary>
    /// Adds a live ship, skipping designs that are never displayable. It merges into an entry only
    /// when design, pilot and side all match. The overall count always rises, but the visible count
    /// rises only when the ship is not completely hidden and disabled. For example, three matching
    /// ships with one hidden give 2 visible of 3, shown as "2 / 3".
    /// </summary>
    public void Helper_CheckForAddToList(Ship RawShip, PilotType Pilot, List<ShipDetailsEntry> List)
    {
      if (RawShip.Design.GetShouldBeDisplayed() == false)
        return;//don't show it if it's not displayable ever

      for (int i = 0; i < List.Count; i++)
      {
        ShipDetailsEntry test = List[i];
        if (test.Design != RawShip.Design)
          continue;
        if (test.Pilot != Pilot)
          continue;
        if (test.Side != RawShip.Side)
          continue;

        if (RawShip.IsCompletelyHiddenAndDisabled == false)
          test.CurrentAliveAndVisibleCount++;
        test.CurrentAliveOverallCount++;
        return;
      }
      //add a new one if we didn't find one
      ShipDetailsEntry entry = new ShipDetailsEntry();
      entry.Design = RawShip.Design;
      entry.Pilot = Pilot;
      entry.Side = RawShip.Side;
      // The visible count starts at its default 0, so a hidden first ship yields 0 visible of 1.
      if (RawShip.IsCompletelyHiddenAndDisabled == false)
        entry.CurrentAliveAndVisibleCount++;
      entry.CurrentAliveOverallCount = 1;
      List.Add(entry);
    }
    /// <summary>
    /// Only stops drawing; the rows stay until PopulateData runs again.
    /// </summary>
    public void Close()
    {
      this.ShouldBeDrawnNextGUIFrame = false;
    }
    /// <summary>
    /// Returns true for Cancel to mark the key as handled by closing; every other bind returns
    /// false.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
      if (Bind == KeyBind.Cancel)
      {
        this.Close();
        return true;
      }
      return false;
    }
    /// <summary>
    /// Rebuilds the rows; PopulateData clears old data rows first, so repeated calls do not pile up
    /// duplicates.
    /// </summary>
    public void HandleNotificationOfChangesFromAbilityProcessing()
    {
      this.PopulateData();
    }
    public void HandleMouseWheel(float Delta)
    {
      if (this.HasInitialized == false)
        return;

      Grid.HandleMouseWheel(Delta);
    }
    #endregion
    /// <summary>
    /// Draws outside the window using positions on a 1024x720 reference layout: the header at (512,
    /// 5), the close button at (977, -1) and a note at (512, 690). Text keys switch on whether a
    /// combat is active.
    /// </summary>
    public override void DoNonGUIRenderStuff(UnityRenderer R)
    {
      ZenmevelPoint posHeader = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 5);
      if (World.Instance.CurrentCombat == null)
        R.DrawSpriteTextAutosized(Language.Current.GetValue("Header_ShipClassSolarSystem"), posHeader.X, posHeader.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.EarthADGradientColored, 18f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, global::DrawLayer.GUI_LowestFreestandingStuff);
      else
        R.DrawSpriteTextAutosized(Language.Current.GetValue("Header_ShipClassCombat"), posHeader.X, posHeader.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.EarthADGradientColored, 18f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, global::DrawLayer.GUI_LowestFreestandingStuff);


      ZenmevelPoint posClose = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(977, -1);
      // The first delegate handles the button itself and closes on the first unhandled left
      // mouse-down; the second closes on clicks far from the screen centre. Every path of both
      // returns true.
      Game.Instance.EnableStandardCloseButton(R, posClose.X, posClose.Y,
        delegate(ZenmevelMouseInput input)//On draw events
        {
          Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
          if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
          {
            this.Close();
            return true;
          }
          return true;
        },
        delegate(ZenmevelMouseInput input)//On click outside of window events
        {
          if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
          {
            // Uses actual screen pixels. For example, with a width of 1920 the centre is 960, and
            // a click at x 300 gives a deltaX of 660, which is over 512, so the window closes.
            int deltaX = Math.Abs(Game.Instance.ActualWidth / 2 - input.ScreenPoint.X);
            if (deltaX > 512)
            {
              this.Close();
              return true;
            }
            int deltaY = Math.Abs(Game.Instance.ActualHeight / 2 - input.ScreenPoint.Y);
            // Vertically, a click more than 360 pixels above or below the centre closes the
            // window.
            if (deltaY > 360)
            {
              this.Close();
              return true;
            }
          }
          return true;
        });


      ZenmevelPoint posExplanation = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 690);
      if (World.Instance.CurrentCombat == null)
        R.DrawSpriteTextAutosized(Language.Current.GetValue("Note_ShipClassSolarSystem"), posExplanation.X, posExplanation.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.ZektonWhiteBold, 13f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, global::DrawLayer.GUI_LowestFreestandingStuff);
      else
        R.DrawSpriteTextAutosized(Language.Current.GetValue("Note_ShipClassCombat"), posExplanation.X, posExplanation.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.ZektonWhiteBold, 13f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, global::DrawLayer.GUI_LowestFreestandingStuff);
    }
  }
