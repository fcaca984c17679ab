/*
 * Offers an update screen with an explanation and three choices: download the update in-game,
 * launch the external updater, or cancel back to the main menu. SubclassPreShow rebuilds the whole
 * window on each show. It refreshes the updater variables first, so the updater button's hover
 * tooltip shows the current updater file and arguments. Cancel hides this window and shows the
 * main menu.
 */
using System;
using System.Runtime;

using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

public class UpdaterLaunchWindow : AbstractZenmevelWindow
{
  public static UpdaterLaunchWindow Instance = new UpdaterLaunchWindow();

  UpdaterLaunchWindow() : base()
  {
  }

  protected override void SubclassReinitializeForNewGame()
  {
  }

  protected override void SubclassInit()
  {
    this.ToolbarText = Language.Current.GetValue("UpdateLaunchWindowH");
  }

  protected override void SubclassPreShow()
  {
    // Clearing first keeps repeated shows from stacking duplicate labels and buttons.
    this.ClearAndResetWindowContent();

    // Filled before the controls are built, because the updater tooltip below reads UpdaterFile
    // and UpdaterArguments.
    ZenmevelAsyncFile.SetUpdaterVariables();
    this.AddLabel(450, 120, Language.Current.GetValue("UpdateLaunchWindowExplanation"), BitmapFontType.ZektonWhiteBoldForParagraphsTight, 13f);
    this.AddButton(450, 26, Language.Current.GetValue("UpdateLaunchDownload"), delegate(bool a)
    {
      ZenmevelAsyncFile.StartUpdateProcess();
    });
    this.AddButton(450, 26, Language.Current.GetValue("UpdateLaunchUpdater"), delegate(bool a)
    {
      // The variables are refreshed again just before launch, so the updater starts with current
      // values and not ones from when the window opened.
      ZenmevelAsyncFile.SetUpdaterVariables();
      ZenmevelAsyncFile.RunExternalUpdater(true);
    }).SetMouseoverDelegate(new ZenmevelControlMouseoverDelegate(delegate
    {
      // Builds the hover text from the updater path and arguments on every hover, so it always
      // shows their current values.
      ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("UpdatePackageMessage1") + ZenmevelAsyncFile.UpdaterFile + ZenmevelAsyncFile.UpdaterArguments + "\n\n" + Language.Current.GetValue("UpdatePackageMessage2"), TooltipLinePriorityType.Normal);
    }));
    this.AddButton(450, 26, Language.Current.GetValue("Cancel"), delegate(bool a)
    {
      // Hides this window and shows the main menu, so the player goes back there and is not left
      // with no screen.
      this.ShouldBeDrawnNextGUIFrame = false;
      MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
    });
    this.SetFromControls();
    this.CenterWindow();
  }
}
