/*
 * Shows update-download progress as a package count and the current file's percentage, with a
 * Cancel button. SubclassPreRender rebuilds the text from the download state every frame and
 * re-centres the window. It sets the label only when that text changes. Cancel clears the update
 * in progress and hides the window.
 */
using System;
using System.Runtime;

using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

public class UpdateProgress : AbstractZenmevelWindow
{
  public static UpdateProgress Instance = new UpdateProgress();

  ZenmevelLabel label;
  ZenmevelButton btnCancel;

  UpdateProgress() : base()
  {
    this.AllowsDragging = false;
  }
  protected override void SubclassReinitializeForNewGame()
  {
  }
  protected override void SubclassInit()
  {
    this.label = this.AddLabel(450, 75, "", BitmapFontType.ZektonWhiteBoldForParagraphsTight, 12f);
    this.CanBeAutoClosed = false;
    this.btnCancel = this.AddButton(200, 26, Language.Current.GetValue("Cancel"), delegate(bool a)
    {
      // Stops the update first, then hides the window, so closing it does not leave the download
      // running in the background.
      ZenmevelAsyncFile.ClearUpdateInProgress();
      this.ShouldBeDrawnNextGUIFrame = false;
    });
    this.SetFromControls();
    this.CenterWindow();
  }
  /// <summary>
  /// The text last sent to the label; it lets unchanged frames skip SetText.
  /// </summary>
  string lastLabelText = "";
  protected override void SubclassPreShow()
  {
    this.label.SetText("", BitmapFontType.ZektonWhiteSmall, 14f);
    this.btnCancel.childBounds.y = label.childBounds.yMax + 10f;
    this.btnCancel.childBounds.x = label.childBounds.x;
    this.SetFromControls();
    this.btnCancel.childBounds.x = (Bounds.width - btnCancel.childBounds.width) / 2f;
  }
  protected override bool SubclassPreRender()
  {
    // Total = finished + one if a file is downloading + queued; 2 done, 1 active and 3 queued give
    // "2 / 6".
    int totalUpdates = ZenmevelAsyncFile.DownloadedUpdates.Count + (ZenmevelAsyncFile.UpdateAsyncFile == null ? 0 : 1) + ZenmevelAsyncFile.UpdatesToDownload.Count;
    // The percent part appears only while a file is downloading; progress 0.457 formats with "##0"
    // as "46%".
    string newLabelText = Language.Current.GetValue("UpdatePackages")+ZenmevelAsyncFile.DownloadedUpdates.Count + " / " + totalUpdates+"\n" + Language.Current.GetValue("UpdatePackageDownload") + (ZenmevelAsyncFile.UpdateAsyncFile == null ? "" : (ZenmevelAsyncFile.UpdateAsyncFile.progress * 100f).ToString("##0") + "%");
    // The label is only set again when the text has changed, so frames with the same progress skip
    // that work.
    if ( this.lastLabelText != newLabelText )
    {
      this.lastLabelText = newLabelText;
      this.label.SetText(newLabelText, BitmapFontType.ZektonWhiteSmall, 14f);
    }
    this.CenterWindow();
    return true;
  }
}
