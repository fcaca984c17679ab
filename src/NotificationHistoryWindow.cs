/*
 * Shows world notifications as a list of clickable rows, newest first, and keeps a back-stack of
 * filter states in viewChain. Show clears that stack and pushes the first filter. Clicking a row's
 * icon or race column pushes a narrower filter, and PopulateData rebuilds the rows from
 * World.Instance.AllNotifications for whichever state is on top. Close pops one level, or at the
 * root may reopen the node summary window according to CameFrom, then hides. The Cancel key, the
 * close button and clicks outside the central 1024x720 area all call Close. DoNonGUIRenderStuff
 * draws a full-screen background chosen from the top state, plus the header, close button and
 * note.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class NotificationHistoryWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared instance; the constructor is private, so every caller goes through this field.
    /// </summary>
    static public NotificationHistoryWindow Instance = new NotificationHistoryWindow();
    #region Fields
    #region Initialize
    private NotificationHistoryWindow()
    {
        AllowsDragging = false;
        DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        OverrideBackgroundStyle = Game.defPanelTextWhite;
        ToolbarTextCharacterSize = 14f;
        ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
        ShouldDrawUnderlyingBox = false;
    }
    
    protected override void SubclassReinitializeForNewGame()
    {
        //nothing here presently
    }
    #endregion
    #region InternalClasses
    /// <summary>
    /// One filter state on viewChain. RaceType.None, an empty RelatedNodeID and a null Icon each
    /// mean "no filter on this field". CameFrom is read by Close only when this is the root state.
    /// </summary>
    public struct LastView
    {
        public RaceType RelatedRace;
        public string RelatedNodeID;
        public GameImage Icon;
        public CameFromType CameFrom;
        public static LastView Create(RaceType RelatedRace, string RelatedNodeID, GameImage Icon, CameFromType CameFrom)
        {
            LastView toReturn = new LastView();
            toReturn.RelatedRace = RelatedRace;
            toReturn.RelatedNodeID = RelatedNodeID;
            toReturn.Icon = Icon;
            toReturn.CameFrom = CameFrom;
            return toReturn;
        }
    }

    public enum CameFromType
    {
        SolarMap,
        NodeView,
        RaceView,
    }
    #endregion
    #endregion //Fields

    #region Instance methods
    #region Initialize
    /// <summary>
    /// Created in SubclassInit; PopulateData and HandleMouseWheel need it, so Init must run before
    /// either is used.
    /// </summary>
    private ZenmevelCustomDrawButtons<Notification> buttons;
    protected override void SubclassInit()
    {
        // Each row is 850x48 and the list area is 13 rows tall, so 48*13 = 624 pixels.
        int width = 850;
        int height = 48;
        buttons = AddCustomDrawButtons(width, height * 13, width, height, null,
            delegate (Notification ClickedItem, ZenmevelRectangle ScreenDrawRect, ZenmevelPoint ClickPoint, bool IsDoubleClick, bool IsRightClick)
            {
                // Click zones are measured from the row's left edge and match the draw layout.
                // Offsets below 65 hit the icon, drawn from +2. Offsets 65 to 109 hit the race
                // icon, drawn at +70. Anything further right, where the text starts at +115, opens
                // a popup with the full description.
                if (ClickPoint.X < ScreenDrawRect.X + 110)
                {
                    if (ClickPoint.X < ScreenDrawRect.X + 65)
                    {
                        if (ClickedItem.GetIcon() != null && viewChain.Count > 0)
                        {
                            // The icon filter is narrowed only when the top state has none yet.
                            // Repeated clicks therefore cannot stack identical states, and each
                            // field can be narrowed once per chain.
                            if (viewChain[viewChain.Count - 1].Icon == null)//to prevent loops
                                PopulateData(viewChain[viewChain.Count - 1].RelatedRace, viewChain[viewChain.Count - 1].RelatedNodeID, ClickedItem.GetIcon(), viewChain[viewChain.Count - 1].CameFrom, true);
                        }
                    }
                    else
                    {
                        // A race filter is pushed only when the row has a race and the top state
                        // has none; node, icon and CameFrom are carried over from the top state.
                        if (ClickedItem.RelatedRace != RaceType.None && viewChain.Count > 0)
                        {
                            if (viewChain[viewChain.Count - 1].RelatedRace == RaceType.None)//to prevent loops
                                PopulateData(ClickedItem.RelatedRace, viewChain[viewChain.Count - 1].RelatedNodeID, viewChain[viewChain.Count - 1].Icon, viewChain[viewChain.Count - 1].CameFrom, true);
                        }
                    }
                }
                else
                    Popup.Instance.Show(ClickedItem.Name, ClickedItem.Description + "\n\n[#999999]" + Configuration.GetStringForSolarMonths(ClickedItem.SolarMonth, true), false, OptOutType.None);
            },
            delegate (Notification Item) //mouse over
            {
            },
            delegate (Notification Item, UnityRenderer R, DrawLayer DrawLayer, ZenmevelRectangle ScreenDrawRect, float alpha)
            {
                Color c = ColorMath.FromAlphaAndColor(ColorMath.White, alpha);
                BitmapFontType font = BitmapFontType.ZektonWhiteBold;
                float size = 13f;

                ZenmevelPoint drawPoint = new ZenmevelPoint();
                drawPoint.X = ScreenDrawRect.X + 10;
                drawPoint.Y = ScreenDrawRect.Y;
                // A negative hue shift selects the normal shader, anything else the HSV shader.
                // NextHueShift is set before the draw call so the renderer applies it to this
                // icon.
                float hueShift = Item.HueShift;
                R.NextHueShift = hueShift;
                // The icon is drawn at 0.7 scale and lifted 18 pixels so it sits centred in the
                // 48-pixel row.
                R.DrawImageScaled(Item.GetIcon(), drawPoint.X - 8, drawPoint.Y - 18, c, (hueShift < 0f ? ShaderType.Normal : ShaderType.HSV), 0f, 0f, .7f, DrawFrom.UpperLeftScreen, DrawLayer);
                drawPoint.X += 60;
                // Rows without a race show the player-owned image in the race column.
                R.DrawImage(Item.RelatedRace == RaceType.None ? Game.imgPlayerOwned : Item.RelatedRace.GetData().Icon, drawPoint.X, drawPoint.Y + 8, c, ShaderType.Normal, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer);
                drawPoint.X += 45;
                // The description preview goes on the second text line (y+18), one point smaller
                // than the name.
                R.DrawSpriteText(Item.GetDescriptionPreview(), drawPoint.X, drawPoint.Y + 18, size - 1f, c, font, DrawIn.ScreenUnits, DrawLayer);

                string output = Item.Name;
                ZenmevelSize num = R.MeasureSpriteText(output, font, size);
                R.DrawSpriteText(output, drawPoint.X, drawPoint.Y, size, c, font, DrawIn.ScreenUnits, DrawLayer);
                // The date is placed after the name's measured width plus a 20-pixel gap, so long
                // names push it right rather than overlapping it.
                drawPoint.X += num.Width + 20;

                output = "[#999999]" + Configuration.GetStringForSolarMonths(Item.SolarMonth, true);
                num = R.MeasureSpriteText(output, font, size - 1);
                R.DrawSpriteText(output, drawPoint.X, drawPoint.Y, size - 1, c, font, DrawIn.ScreenUnits, DrawLayer);
                drawPoint.X += num.Width + 20;
            });

        buttons.CenterTextHorizontally = false;
        buttons.TextOffset.X = 20;
        buttons.SecondaryTextOffset.X = 40;
        buttons.SecondaryTextOffset.Y = 16;
        buttons.NonHighlightedItemStyle = Game.defButtonBlack;
        buttons.BackgroundStyle = null;

        // The window is sized to its controls first so that CenterWindow uses the final size.
        SetFromControls();

        CenterWindow();
    }

    /// <summary>
    /// Steps back through viewChain. With [A,B], B is removed and the rows are rebuilt from A
    /// without pushing, leaving [A]. With [A], A.CameFrom decides whether to reopen a node summary;
    /// the chain is then cleared and the window hidden. With an empty chain, it only hides.
    /// </summary>
    public void Close()
    {
        if (viewChain.Count > 1)
        {
            // The state below the top is read before the top is removed, while both indices are
            // still valid.
            LastView last = viewChain[viewChain.Count - 2];
            viewChain.RemoveAt(viewChain.Count - 1);
            PopulateData(last.RelatedRace, last.RelatedNodeID, last.Icon, last.CameFrom, false);
        }
        else
        {
            if (viewChain.Count == 1)
            {
                LastView last = viewChain[0];
                switch (last.CameFrom)
                {
                    case CameFromType.SolarMap:
                        break;
                    case CameFromType.RaceView:
                        // For RaceView the node comes from LastRaceNodeIDCameFrom, which outside
                        // code sets, not from the root state.
                        NodeSummaryWindow.Instance.Show(World.Instance.GetNodeByID(LastRaceNodeIDCameFrom));
                        break;
                    case CameFromType.NodeView:
                        NodeSummaryWindow.Instance.Show(World.Instance.GetNodeByID(viewChain[0].RelatedNodeID));
                        break;
                }
            }
            viewChain.Clear();
            ShouldBeDrawnNextGUIFrame = false;
            ReinitializeForNewGame();
        }
    }

    /// <summary>
    /// A random light starfield background is picked once, while the index is still negative. The
    /// window is recentred every frame so that screen size changes are followed.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        if (DrawLightBackgroundIndex < 0 && Game.LightStarfieldMenus != null)
            DrawLightBackgroundIndex = Configuration.FrivolousRandom.Next(0, Game.LightStarfieldMenus.Length);

        CenterWindow();

        return base.SubclassPreRender();
    }

    /// <summary>
    /// Public so the opener can record the node to return to. It is read only by Close when the
    /// root state came from RaceView.
    /// </summary>
    public string LastRaceNodeIDCameFrom = "";
    private List<LastView> viewChain = new List<LastView>();
    /// <summary>
    /// Always starts a fresh chain whose root has no icon filter, whatever was being shown before.
    /// </summary>
    public void Show(RaceType RelatedRace, string RelatedNodeID, CameFromType CameFrom)
    {
        if (!HasInitialized)
            Init();

        viewChain.Clear();

        PopulateData(RelatedRace, RelatedNodeID, null, CameFrom, true);

        //also ensure that we're now visible
        ShouldBeDrawnNextGUIFrame = true;
    }

    /// <summary>
    /// Filters are ANDed together. For example, race X with node "" and a null icon lists every
    /// notification whose race is X. The loop runs from the last entry to the first, so the most
    /// recently appended notifications come first.
    /// </summary>
    private void PopulateData(RaceType RelatedRace, string RelatedNodeID, GameImage Icon, CameFromType CameFrom, bool LogToViewChain)
    {
        if (LogToViewChain)
            viewChain.Add(LastView.Create(RelatedRace, RelatedNodeID, Icon, CameFrom));

        // Rows are cleared every time, so stepping back with Close rebuilds the list instead of
        // reusing it.
        buttons.ClearItems();
        for (int i = World.Instance.AllNotifications.Count - 1; i >= 0; i--)
        {
            Notification notification = World.Instance.AllNotifications[i];
            if (RelatedRace != RaceType.None)
                if (notification.RelatedRace != RelatedRace)
                    continue;

            // An empty string means no node filter; any other value must match exactly.
            if (RelatedNodeID != "")
                if (notification.RelatedNodeID != RelatedNodeID)
                    continue;

            if (Icon != null)
                if (notification.GetIcon() != Icon)
                    continue;

            buttons.AddItem(notification);
        }
    }
    #endregion
        
    #region BaseOverride - by default do nothing
    /// <summary>
    /// Cancel acts like the close button and reports the key as handled. Every other key returns
    /// false, leaving it to other handlers.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        #region Switch
        switch (Bind)
        {
            #region Cancel
            case KeyBind.Cancel:
                {
                    Close();
                    return true;
                }
            #endregion
        }
        #endregion
        return false;
    }

    public void HandleMouseWheel(float Delta)
    {
        // Before Init the buttons field is still null, so wheel input is ignored until then.
        if (!HasInitialized)
            return;

        buttons.HandleMouseWheel(Delta);
    }
    #endregion

    /// <summary>
    /// Returns true exactly when DoNonGUIRenderStuff will draw a full-screen background. That is a
    /// found node that is major dockable or not market dockable, or a race filter with no node
    /// filter. A node ID that matches no node gives false, and a race filter is ignored whenever a
    /// node filter is set.
    /// </summary>
    public override bool GetShouldSuppressBoundingBox()
    {
        if (viewChain.Count > 0)
        {
            LastView last = viewChain[viewChain.Count - 1];
            if (last.RelatedNodeID != "")
            {
                MetaMapNode node = World.Instance.GetNodeByID(last.RelatedNodeID);
                if (node != null)
                {
                    if (node.TypeData.IsMajorDockableNode)
                        return true;
                    else if (!node.TypeData.IsMarketDockable)
                        return true;
                }
            }
            else if (last.RelatedRace != RaceType.None)
                return true;
        }
        return false;
    }

    public override void DoNonGUIRenderStuff(UnityRenderer R)
    {
        if (viewChain.Count > 0)
        {
            LastView last = viewChain[viewChain.Count - 1];
            if (last.RelatedNodeID != "")
            {
                MetaMapNode node = World.Instance.GetNodeByID(last.RelatedNodeID);
                if (node != null)
                {
                    if (node.TypeData.IsMajorDockableNode)
                        Game.Instance.DrawSingleWholeScreenBackgroundImageDontMessWithAlpha(R, node.PlanetTypeData.OrbitImage, ColorMath.White, DrawLayer.PreGUI_Otherbackgrounds);
                    else if (!node.TypeData.IsMarketDockable)
                        Game.Instance.DrawSingleWholeScreenBackgroundImageDontMessWithAlpha(R, node.TypeData.ExteriorImage, ColorMath.White, DrawLayer.PreGUI_Otherbackgrounds);
                }
            }
            else if (last.RelatedRace != RaceType.None)
            {
                Game.Instance.DrawSingleWholeScreenBackgroundImageDontMessWithAlpha(R, last.RelatedRace.GetData().BackgroundImage, ColorMath.White, DrawLayer.PreGUI_Otherbackgrounds);
            }
        }

        // Positions are given in a 1024x720 layout and converted to screen space; (512,5) is top
        // centre.
        ZenmevelPoint offset = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 5);
        R.DrawSpriteTextAutosized(Language.Current.GetValue("NotificationHistoryWindow_Header"), offset.X, offset.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.EarthADGradientColored, 18f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff);

        ZenmevelPoint point = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(977, -1);
        // The close button handler always reports the input as handled and closes on the first
        // unhandled left mouse-down.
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
        delegate (ZenmevelMouseInput input)
        {//handle all kinds of occlusions for this
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
            {
                // A left click outside the central 1024x720 area closes the window. For example,
                // on a 1920-wide screen a click at x=300 gives |960-300| = 660 > 512.
                int xDelta = Math.Abs(Game.Instance.ActualWidth / 2 - input.ScreenPoint.X);
                if (xDelta > 512)
                {
                    Close();
                    return true;
                }

                int yDelta = Math.Abs(Game.Instance.ActualHeight / 2 - input.ScreenPoint.Y);
                if (yDelta > 360)
                {
                    Close();
                    return true;
                }
            }
            return true;
        });

        // The note sits centred near the bottom of the 1024x720 layout, at y=690.
        ZenmevelPoint note = Game.Instance.GetOffsetBasedOn1024x720Display_Inner(512, 690);
        R.DrawSpriteTextAutosized(Language.Current.GetValue("NotificationHistoryWindow_Note"), note.X, note.Y, 1000, 0, 0, AnchorLocation.Center, ColorMath.White, BitmapFontType.ZektonWhiteBold, 13f, DrawIn.ScreenUnits, NonWindowFadeDisplayType.Length, null, DrawLayer.GUI_LowestFreestandingStuff);
    }
    #endregion //Instance methods
}
