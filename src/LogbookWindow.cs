/*
 * Shows a single, centered logbook window listing past events as a scrolling list of custom-drawn
 * buttons, newest first. SubclassInit creates the list once, with a click handler and a draw
 * handler that each branch on the item's runtime type: LogBookPage, NarrativePageGroupEntry or
 * ExplanationTypeLogEntry. Show initializes on first use, makes the window visible, rebuilds the
 * list from World.Instance through PopulateData, shows a first-time explanation and takes focus.
 * The window closes on Cancel, on its close button, or on a click outside the central 1024x720
 * area.
 */
using System;
using System.Collections.Generic;

public class LogbookWindow : AbstractZenmevelWindow
{
    public static LogbookWindow Instance = new LogbookWindow();

    /// <summary>
    /// Null until SubclassInit; the new-game reset and HandleMouseWheel both guard against that.
    /// </summary>
    ZenmevelCustomDrawButtons<ILogBookLineItem> buttons;

    /// <summary>
    /// Scratch list reused by PopulateData and emptied after each use.
    /// </summary>
    List<ILogBookLineItem> workingItems = new List<ILogBookLineItem>();

    private LogbookWindow()
    {
        IsPaletteStyleWindow = true;
        AllowsDragging = false;
        ShouldDrawUnderlyingBox = false;
        OverrideBackgroundStyle = Game.defPanel;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        // A new game can start before the window was ever initialized, so the list may still be
        // null here.
        if (buttons != null)
            buttons.ClearItems();
    }

    protected override void SubclassInit()
    {
        int width = 850;
        int height = 32;
        // The visible area is 850 wide and 640 tall (20 rows of 32), and each row is 850 by 32.
        buttons = this.AddCustomDrawButtons<ILogBookLineItem>(width, height * 20, width, height, null, delegate (ILogBookLineItem BaseClickedItem, ZenmevelRectangle ScreenDrawRect, ZenmevelPoint ClickPoint, bool IsDoubleClick, bool IsRightClick) {
            // Clicks are dispatched on the item's runtime type; items of any other type do
            // nothing.
            if (BaseClickedItem is LogBookPage)
            {
                LogBookPage clicked = (LogBookPage)BaseClickedItem;
                ZenmevelCharacterBuffer text = new ZenmevelCharacterBuffer();
                for (int i = 0; i < clicked.ResultStrings.Count; i++)
                {
                    // Joins the result strings with newlines and puts none before the first, so
                    // ["A", "B"] becomes "A\nB".
                    if (i > 0)
                        text.Add('\n');
                    text.Add(clicked.ResultStrings[i]);
                }
                Popup.Instance.Show("",text.ToString(), false, OptOutType.None);
            }
            else if (BaseClickedItem is NarrativePageGroupEntry)
            {
                NarrativePageGroupEntry clicked = (NarrativePageGroupEntry)BaseClickedItem;
                // Queues every page of the group again, in stored order.
                for (int i = 0; i < clicked.Pages.Count; i++)
                    World.Instance.QueueNarrativePage(clicked.Pages[i], false);
            }
            else if (BaseClickedItem is ExplanationTypeLogEntry)
            {
                ExplanationTypeLogEntry clicked = (ExplanationTypeLogEntry)BaseClickedItem;
                Game.Instance.ShowPopup(clicked.Type.GetData().GetHeaderText(), clicked.Type.GetData().GetBodyText());
            }
        }, delegate (ILogBookLineItem Item) {

        }, delegate (ILogBookLineItem BaseItem, UnityRenderer R, DrawLayer DrawLayer, ZenmevelRectangle ScreenDrawRect, float Alpha) {

            // The row alpha is applied to white, so the text and icon fade together with the list.
            UnityEngine.Color color = ColorMath.FromAlphaAndColor(ColorMath.White, Alpha);
            BitmapFontType font = BitmapFontType.ZektonWhiteBold;
            float fontSize = 14;

            ZenmevelPoint point;
            // Elements are laid out left to right from 10 pixels in; each one moves X right by its
            // measured width plus a 20-pixel gap.
            point.X = ScreenDrawRect.X + 10;
            point.Y = ScreenDrawRect.Y;

            if (BaseItem is LogBookPage)
            {
                LogBookPage item = (LogBookPage)BaseItem;
                //icon
                GameImage image;
                // Pirate pages get the pirate icon, pages with no race get the player icon, and
                // all others get their race's icon.
                if (item.ForPirate)
                    image = Game.imgPirateIcon;
                else if (item.Race == RaceType.None)
                    image = Game.imgPlayerOwned;
                else
                    image = item.Race.GetData().Icon;
                R.DrawImage(image, point.X, point.Y, color, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer);
                point.X += image.SpriteWidth + 20;

                //name
                string text = item.Name;
                ZenmevelSize size = R.MeasureSpriteText(text, font, fontSize);
                R.DrawSpriteText(text, point.X, point.Y, fontSize, color, font, DrawIn.ScreenUnits, DrawLayer);
                point.X += size.Width + 20;

                //conclusion
                text = Language.Current.GetValue("Logbook_Conclusion_" + item.Conclusion);
                size = R.MeasureSpriteText(text, font, fontSize);
                R.DrawSpriteText(text, point.X, point.Y, fontSize, color, font, DrawIn.ScreenUnits, DrawLayer);
                point.X += size.Width + 20;

                //time since
                text = "[#999999]" + Configuration.GetStringForSolarMonths(item.SolarMonth, true);
                size = R.MeasureSpriteText(text, font, fontSize);
                R.DrawSpriteText(text, point.X, point.Y, fontSize, color, font, DrawIn.ScreenUnits, DrawLayer);
                point.X += size.Width + 20;
            }
            else if (BaseItem is NarrativePageGroupEntry)
            {
                NarrativePageGroupEntry item = (NarrativePageGroupEntry)BaseItem;
                // These entries have no icon, so only a further 10-pixel indent comes before the
                // name.
                point.X += 10;

                //name
                string text = Language.Current.GetValue("NarrativePageGroup_" + item.Group);
                ZenmevelSize size = R.MeasureSpriteText(text, font, fontSize);
                R.DrawSpriteText(text, point.X, point.Y, fontSize, color, font, DrawIn.ScreenUnits, DrawLayer);
                point.X += size.Width + 20;

                //time since
                text = "[#999999]" + Configuration.GetStringForSolarMonths(item.SolarMonth, true);
                size = R.MeasureSpriteText(text, font, fontSize);
                R.DrawSpriteText(text, point.X, point.Y, fontSize, color, font, DrawIn.ScreenUnits, DrawLayer);
                point.X += size.Width + 20;
            }
            else if (BaseItem is ExplanationTypeLogEntry)
            {
                ExplanationTypeLogEntry item = (ExplanationTypeLogEntry)BaseItem;
                point.X += 10;

                //name
                string text = Language.Current.GetValue("ExplanationLogPrefix") + item.Type.GetData().GetHeaderText();
                ZenmevelSize size = R.MeasureSpriteText(text, font, fontSize);
                R.DrawSpriteText(text, point.X, point.Y, fontSize, color, font, DrawIn.ScreenUnits, DrawLayer);
                point.X += size.Width + 20;

                //time since
                text = "[#999999]" + Configuration.GetStringForSolarMonths(item.SolarMonth, true);
                size = R.MeasureSpriteText(text, font, fontSize);
                R.DrawSpriteText(text, point.X, point.Y, fontSize, color, font, DrawIn.ScreenUnits, DrawLayer);
                point.X += size.Width + 20;
            }
        });
        // Left-aligned text with fixed offsets, default button style and no background behind the
        // list.
        buttons.CenterTextHorizontally = false;
        buttons.TextOffset.X = 20;
        buttons.SecondaryTextOffset.X = 40;
        buttons.SecondaryTextOffset.Y = 16;
        buttons.NonHighlightedItemStyle = Game.defButton;
        buttons.BackgroundStyle = null;

        SetFromControls();
        CenterWindow();
    }

    void PopulateData()
    {
        // Empties the list first so repeated Show calls do not duplicate entries.
        buttons.ClearItems();

        workingItems.Clear();

        // Merges three sources; explanation entries are wrapped in new ExplanationTypeLogEntry
        // objects on each rebuild.
        for (int i = 0; i < World.Instance.LogBookPages.Count; i++)
            workingItems.Add(World.Instance.LogBookPages[i]);
        for (int i = 0; i < World.Instance.NarrativePageLog.Count; i++)
            workingItems.Add(World.Instance.NarrativePageLog[i]);
        for(int i = 0; i < World.Instance.AlreadyExplained.Count; i++)
            workingItems.Add(new ExplanationTypeLogEntry(World.Instance.AlreadyExplained[i]));

        // Right is compared to Left, so the order is descending by solar month and the newest
        // entries come first. List.Sort is not stable, so entries from the same month may appear
        // in any order.
        workingItems.Sort(delegate (ILogBookLineItem Left, ILogBookLineItem Right) {
            return Right.GetSolarMonth().CompareTo(Left.GetSolarMonth());
        });

        for (int i = 0; i < workingItems.Count; i++)
        {
            buttons.AddItem(workingItems[i]);
        }

        // Cleared once the items are handed to the buttons, so the scratch list does not keep them
        // between openings.
        workingItems.Clear();
    }

    public void Close()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
    }
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        // Cancel closes the window and consumes the key; any other key falls through.
        if (Bind == KeyBind.Cancel)
        {
            Close();
            return true;
        }
        return false;
    }

    protected override void SubclassPreShow()
    {
        SetFromControls();
    }
    protected override bool SubclassPreRender()
    {
        // Picks a random background once, when none is set; the index is in 0..Length-1 and the
        // step is skipped while the array is null.
        if (this.DrawLightBackgroundIndex < 0 && Game.LightStarfieldMenus != null)
            this.DrawLightBackgroundIndex = Configuration.FrivolousRandom.Next(0, Game.LightStarfieldMenus.Length);

        CenterWindow();
        return base.SubclassPreRender();
    }

    public void Show()
    {
        // Calling Show again while the window is visible does nothing.
        if (!ShouldBeDrawnNextGUIFrame)
        {
            if (!HasInitialized)
                PreShow();
            this.ShouldBeDrawnNextGUIFrame = true;
            PopulateData();
            // Shows the logbook explanation only the first time; this runs after PopulateData, so
            // an explanation recorded now appears in the list only on a later opening.
            ExplanationType.FirstTimeOpeningYourLogbook.GetData().ShowIfNoHasAlreadyBeenShown();
            this.SetFocus();
        }
    }

    public void HandleMouseWheel(float Delta)
    {
        // buttons is null before initialization, so wheel input is ignored until then.
        if (!HasInitialized)
            return;

        buttons.HandleMouseWheel(Delta);
    }

    public override void DoNonGUIRenderStuff(UnityRenderer R)
    {
        // X 512 is the horizontal centre of the 1024x720 reference layout.
        ZenmevelPoint point = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 5);
        R.DrawSpriteTextAutosized(Language.Current.GetValue("Logbook_Header"), point.X, point.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.EarthADGradientColored, 18, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff);
        point = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(977, -1);
        Game.Instance.EnableStandardCloseButton(R, point.X, point.Y, delegate (ZenmevelMouseInput input)
        {
            Game.Instance.ButtonImageToDrawTwice = Game.imgCloseButton;
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                Close();
                return true;
            }
            return true;
        },
        delegate (ZenmevelMouseInput input) {
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                // A click farther than 512 horizontally or 360 vertically from the screen centre,
                // half of 1024x720, closes the window. For example, on a 1080-tall screen a click
                // at Y 100 is 440 from the centre, so the window closes.
                int halfWidth = Math.Abs(Game.Instance.ActualWidth / 2 - input.ScreenPoint.X);
                if (halfWidth > 512)
                {
                    Close();
                    return true;
                }
                int halfHeight = Math.Abs(Game.Instance.ActualHeight / 2 - input.ScreenPoint.Y);
                if (halfHeight > 360)
                {
                    Close();
                    return true;
                }
            }
            return true;
        });
    }
}
