/*
 * Shows World.Instance.SidebarNotifications as a column of icons at the top right. Clicking an
 * icon dismisses that notification, and hovering shows its details in a tooltip. The window and
 * World share the NotificationQueueChangedSinceLastDraw flag. A click removes the notification and
 * sets the flag, and SubclassPreRender rebuilds the buttons only while the flag is set, then
 * clears it. PerformPreGUILogic recomputes visibility every frame.
 */
using System.Collections.Generic;

using UnityEngine;

public class NotificationSidebar : AbstractZenmevelWindow
{
    static public NotificationSidebar Instance = new NotificationSidebar();
    #region Fields
    #region Initialize
    private NotificationSidebar()
    {
        IsPaletteStyleWindow = true;
        AllowsDragging = false;
        DrawLayer = DrawLayer.GUI_NotificationsSidebar;
        CanBeAutoClosed = false;
        OverrideBackgroundStyle = Game.defPanelTextWhite;
        ShouldDrawUnderlyingBox = false;
    }
    
    protected override void SubclassReinitializeForNewGame()
    {
        //nothing here presently
    }
    #endregion
    #region InternalClasses
    #endregion
    #endregion //Fields

    #region Instance methods
    #region Initialize
    /// <summary>
    /// Buttons are 64 wide with 64x70 items. The 400 height is only the starting value, since
    /// PositionForFrame resets it to fit the screen.
    /// </summary>
    public ZenmevelFlowButtons buttons;
    protected override void SubclassInit()
    {
        buttons = AddFlowButtons(64, 400, 64, 70, null, delegate (TextLine Item, bool WasDoubleClick, bool WasRightClick)
        {//on buttons clicked
            // Items whose tag is not a Notification are ignored.
            if (Item.Tag == null || !(Item.Tag is Notification))
                return;

            Notification notification = (Notification)Item.Tag;
            // The buttons are not edited here; setting the flag makes the next SubclassPreRender
            // rebuild the column from the updated list.
            World.Instance.SidebarNotifications.Remove(notification);
            World.Instance.NotificationQueueChangedSinceLastDraw = true;
            ExplanationType.FirstClearingANotificationSidebarNode.GetData().ShowIfNoHasAlreadyBeenShown();
        },
        delegate (TextLine Item)
        {//on buttons mouseover
            if (Item.Tag == null || !(Item.Tag is Notification))
                return;

            Notification notification = (Notification)Item.Tag;
            string description = "[#ffbe71] " + notification.Name + "[#ffffff]\n" + notification.Description + "\n\n[#999999]" + Configuration.GetStringForSolarMonths(notification.SolarMonth, true);
            // The tooltip is anchored top-right at the item's last screen position, shifted 14
            // left and 20 up, so it opens to the left of the sidebar.
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(description, TooltipLinePriorityType.Normal, Mathf.RoundToInt(Item.LastAdjustedScreenBounds.x) - 14, Mathf.RoundToInt(Item.LastAdjustedScreenBounds.y) - 20, TooltipAnchoringType.TopRightAlign);
        });
        buttons.CenterTextVertically = true;
        buttons.ImageOffset.Y = -12;

        buttons.BackgroundStyle = null;
        buttons.HighlightedItemStyle = null;
        buttons.NonHighlightedItemStyle = null;

        PositionForFrame();
    }

    public override void PerformPreGUILogic()
    {
        // The first condition that applies hides the sidebar; it is shown only when none of them
        // holds.
        if (Game.Instance.RunStatus == RunStatus.GameStart)
            ShouldBeDrawnNextGUIFrame = false;
        else if (ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow())
            ShouldBeDrawnNextGUIFrame = false;
        else if (Game.Instance.LocalPlayerAccount == null)
            ShouldBeDrawnNextGUIFrame = false;
        else if (EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame)
            ShouldBeDrawnNextGUIFrame = false;
        else if (World.Instance.GetIsInNonSimulationCombat())
            ShouldBeDrawnNextGUIFrame = false;
        else if (!Game.Instance.ShowGameHUD)
            ShouldBeDrawnNextGUIFrame = false;
        else if (World.Instance.HasTrialExpiredForThisGame)
            ShouldBeDrawnNextGUIFrame = false;
        else if (Game.Instance.GetBlockingWindowShowing() != null)
            ShouldBeDrawnNextGUIFrame = false;
        else if (World.Instance.QueuedNarrativePages.Count > 0)
            ShouldBeDrawnNextGUIFrame = false;
        else if (!GameMechanicType.NotificationsSidebar.GetData().GetIsEnabled())
            ShouldBeDrawnNextGUIFrame = false;
        else
            ShouldBeDrawnNextGUIFrame = true;


        // Whenever the sidebar is hidden, it is reset through ReinitializeForNewGame.
        if (!ShouldBeDrawnNextGUIFrame)
            ReinitializeForNewGame();
    }

    protected override bool SubclassPreRender()
    {
        // The rebuild runs only when the list has changed, so an unchanged list keeps its existing
        // buttons between frames.
        if (World.Instance.NotificationQueueChangedSinceLastDraw)
        {
            buttons.ClearItems();
            for(int i = 0; i < World.Instance.SidebarNotifications.Count; i++)
            {
                Notification notification = World.Instance.SidebarNotifications[i];
                TextLine buttonItem = new TextLine(notification.GetIcon(), notification);
                buttonItem.HueShift = notification.GetHueShift();
                buttons.AddItem(buttonItem);
            }
            World.Instance.NotificationQueueChangedSinceLastDraw = false;
        }

        PositionForFrame();
        return base.SubclassPreRender();
    }

    private void PositionForFrame()
    {
        // The height fills the screen minus 125 pixels, for example 1080 - 125 = 955.
        // SetFromControls then resizes the window before it is anchored 25 pixels from the top
        // right.
        buttons.SetHeight(Game.Instance.ActualHeight - 50 - 75);
        SetFromControls();
        CenterTopRightWindow(25, 0);
    }
    #endregion
    #endregion //Instance methods
}
