/*
 * Lists, saves, overwrites and deletes save files in the "Save/" folder under the configuration
 * directory, through one shared window instance. SubclassInit builds the file list, name box and
 * button row once; SubclassPreShow fills the list from disk and runs again after deleting or
 * changing the sort. The typed name and the other save paths all go through DoSave(string, bool,
 * bool), which checks the name and asks before overwriting. FinishSaving then writes the game,
 * records the last save name and, in ironman, queues the game to quit.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;

public class SaveGameWindow : AbstractZenmevelWindow
{
    public static SaveGameWindow Instance = new SaveGameWindow();

    private ZenmevelButtonFileDataSet saveGameToggleSet = null;
    private ZenmevelTextbox saveNameTextbox = null;

    /// <summary>
    /// One static scratch list is shared by the directory listing and the selection read in Delete;
    /// each user clears it before filling it.
    /// </summary>
    private static readonly List<ZenmevelButtonFileDataSet.FileData> tempFileDataList = new List<ZenmevelButtonFileDataSet.FileData>();

    private SaveGameWindow()
    {
        this.AllowsDragging = false;
    }

    /// <summary>
    /// Be sure to override this in any window that keeps a static instance around, and
    /// reinitialize all the dirty data.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue("EscapeMen_SaveGame");

        saveGameToggleSet = AddButtonFileDataSet(550, 500, ZenmevelSize.Create(540, 20),
        null,
        new ZenmevelButtonSetItemClicked<ZenmevelButtonFileDataSet.FileData>((item, isDoubleClick, isRightClick) =>
        {
            saveNameTextbox.SetText(item.Filename);

            // A left double-click saves at once under the clicked name. When more than one item is
            // selected, a click cuts the selection back to the clicked item.
            if (ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Left && isDoubleClick && saveGameToggleSet.SelectedItemCount <= 1)
            {
                saveGameToggleSet.AddSelectedItem(item);
                this.DoSave();
            }
            else if (saveGameToggleSet.SelectedItemCount > 1)
            {
                saveGameToggleSet.ClearSelection();
                saveGameToggleSet.AddSelectedItem(item);
            }
        }));

        saveNameTextbox = AddTextbox(550, 26, "");

        this.BeginRow();

        // This spacer takes the set's width minus 580, while the items after it add up to 560, so
        // the whole row comes to the set's width minus 20.
        AddLabel((int)saveGameToggleSet.childBounds.width - 20 - 100 - 20 - 100 - 20 - 140 - 20 - 20 - 140, 20, "");
        AddLabel(20, 20, "");

        AddButton(100, 26, Language.Current.GetValue("Cancel"), (a) =>
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        });

        AddLabel(20, 20, "");

        AddButton(100, 26, Language.Current.GetValue("Delete"), (a) =>
        {
            tempFileDataList.Clear();
            tempFileDataList.AddRange(saveGameToggleSet.GetSelectedItems());

            // Delete needs exactly one file selected; zero or several selected show a notice
            // instead.
            if (tempFileDataList.Count != 1)
            {
                Game.Instance.ShowModelessPopup(Language.Current.GetValue("NoSave"), Language.Current.GetValue("DeleteNoSaveSelected"));
                return;
            }

            // The name is copied out now because SubclassPreShow refills the shared list before
            // the confirm callback runs.
            string fileToDelete = tempFileDataList[0].Filename;

            ConfirmPopup.Instance.Show(
            "",
            string.Format("DeleteSave '{0}'?", fileToDelete),
            (b) =>
            {
                File.Delete(Configuration.CurrentDirectory + "Save/" + fileToDelete + ".save");
                // The list is rebuilt from disk so the deleted file no longer appears.
                this.SubclassPreShow();
            },
            null);
        });

        AddLabel(20, 20, "");

        AddButton(140, 26, Language.Current.GetValue("SortByDate"), (a) =>
        {
            Game.Instance.GameSettings.LastShowSaveLoadByDate = !Game.Instance.GameSettings.LastShowSaveLoadByDate;
            this.SubclassPreShow();
        });

        AddLabel(20, 20, "");

        AddButton(140, 26, Language.Current.GetValue("Save"), (a) =>
        {
            DoSave();
        });

        EndRow();

        SetFromControls();
    }

    protected override void SubclassPreShow()
    {
        try
        {
            string directory = Configuration.CurrentDirectory + "Save/";
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
            string[] filenames = Directory.GetFiles(directory, "*.save", SearchOption.TopDirectoryOnly);

            tempFileDataList.Clear();

            foreach (string file in filenames)
            {
                tempFileDataList.Add(new ZenmevelButtonFileDataSet.FileData(Path.GetFileNameWithoutExtension(file), File.GetLastWriteTime(file)));
            }

            // Newest files come first, and files with equal times are ordered by name. When this
            // setting is off, the order is whatever Directory.GetFiles returns.
            if (Game.Instance.GameSettings.LastShowSaveLoadByDate)
            {
                tempFileDataList.Sort((s1, s2) =>
                {
                    int result = s2.LastUpdated.CompareTo(s1.LastUpdated);
                    if (result != 0)
                        return result;
                    else
                        return s1.Filename.CompareTo(s2.Filename);
                });
            }

            saveGameToggleSet.SetItems(tempFileDataList);
        }
        catch (Exception)
        {
            //don't care, sometimes multiple threads can hit this function at the same time!
        }
    }

    protected override bool SubclassPreRender()
    {
        CenterWindow();
        return true;
    }

    private void DoSave()
    {
        string chosenFilename = saveNameTextbox.GetText();
        this.DoSave(chosenFilename, false, false);
    }

    public void DoSave(string fileName, bool IsAutomaticSave, bool IsSaveAndQuitSave)
    {
        // The 40-character limit applies only to typed saves. For example, a 45-character typed
        // name shows the message with 40 and 45, while the same name from an automatic save goes
        // through.
        if (fileName != null && fileName.Length > 40 && !IsAutomaticSave && !IsSaveAndQuitSave)
        {
            Popup.Instance.Show("", string.Format(Language.Current.GetValue("SavegameNameTooLong"), 40, fileName.Length), false, OptOutType.None);
            return;
        }

        // Empty names and names that fail validation are dropped without any message.
        if (fileName == null || fileName == "")
            return;

        if (!Configuration.ValidateFilename(fileName))
            return;

        // No save is made while the run status is GameStart.
        if (Game.Instance.RunStatus != RunStatus.GameStart)
        {
            string fullFileName = Configuration.CurrentDirectory + "Save/" + fileName + ".save";

            // Only typed saves ask before overwriting; automatic and save-and-quit saves replace
            // the file directly.
            if (File.Exists(fullFileName) && !IsAutomaticSave && !IsSaveAndQuitSave)
            {
                ConfirmPopup.Instance.Show(Language.Current.GetValue("SaveOverwrite_Header"),
                    string.Format(Language.Current.GetValue("SaveOverwrite_Text"), fileName),
                    (a) =>
                    {
                        this.FinishSaving(fileName, IsAutomaticSave);
                    },
                    null);
            }
            else
                this.FinishSaving(fileName, IsAutomaticSave);
        }
    }

    private void FinishSaving(string fileName, bool IsAutomaticSave)
    {
        // The window is hidden before writing, so it also closes when the save came from the
        // confirm popup.
        this.ShouldBeDrawnNextGUIFrame = false;

        World.Instance.SaveEverythingRightNow(fileName);

        // Automatic saves update the recorded last save only in ironman. The settings are written
        // only when the name actually changes.
        if (Game.Instance.GameSettings.LastSavegame != fileName && (!IsAutomaticSave || World.Instance.IsIronman))
        {
            Game.Instance.GameSettings.LastSavegame = fileName;
            Game.Instance.GameSettings.SaveToDisk();
        }

        //Force the game to quit here, if you are savequitting because it's an iron man!
        if (World.Instance.IsIronman && !IsAutomaticSave)
        {
            // Save-and-quit also passes IsAutomaticSave as false, so in ironman both typed saves
            // and save-and-quit end by queuing QuitGame once all other queued uses have been
            // cancelled.
            QueuedAbilityUse qau = QueuedAbilityUse.Create(AbilityType.QuitGame);

            Game.Instance.CancelAllQueuedAbilityUses();
            Game.Instance.QueueAbilityUse(qau);
        }
    }
}
