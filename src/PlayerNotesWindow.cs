/*
 * Edits World.Instance.PlayerNotes in a multiline textbox. Show loads the stored text and focuses
 * the box, OK writes the text back and hides the window, and Cancel hides it without saving.
 */
using UnityEngine;

public class PlayerNotesWindow : AbstractZenmevelWindow
{
    static public PlayerNotesWindow Instance = new PlayerNotesWindow();
    #region Fields
    #region Initialize
    private PlayerNotesWindow()
    {
        IsPaletteStyleWindow = true;
        AllowsDragging = false;
        DrawLayer = DrawLayer.GUI_LesserPopups;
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
    private ZenmevelTextbox txtInput;
    private ZenmevelButton btnConfirm;
    private ZenmevelButton btnCancel;
    protected override void SubclassInit()
    {
        CanBeAutoClosed = false;

        ToolbarText = Language.Current.GetValue("PlayerNotes_Header");

        // The 700x500 textbox becomes the active textbox whenever the window is visible.
        txtInput = AddTextbox(700, 500, "");
        txtInput.ShouldAlwaysBecomeActiveTextboxWhenVisible = true;
        txtInput.IsMultiline = true;
        // Cancel and OK share one row, with Cancel on the left.
        BeginRow();
        btnCancel = AddButton(200, 26, Language.Current.GetValue("Cancel"), PlayerNotesWindow_Cancel);
        btnConfirm = AddButton(200, 26, Language.Current.GetValue("OK"), PlayerNotesWindow_OK);
        EndRow();

        SetFromControls();
        CenterWindow();
    }

    /// <summary>
    /// Edits are discarded without being written anywhere; the next Show reloads the stored notes.
    /// </summary>
    public void PlayerNotesWindow_Cancel(bool WasRightClick)
    {
        ShouldBeDrawnNextGUIFrame = false;
    }

    public void PlayerNotesWindow_OK(bool WasRightClick)
    {
        World.Instance.PlayerNotes = txtInput.GetText();
        ShouldBeDrawnNextGUIFrame = false;
    }

    protected override void SubclassPreShow()
    {
    }
    
    protected override bool SubclassPreRender()
    {
        CenterWindow();
        
        return base.SubclassPreRender();
    }

    /// <summary>
    /// Does nothing if the window is already visible, so reopening it cannot overwrite unsaved
    /// edits. PreShow runs first when needed so that txtInput exists before SetText.
    /// </summary>
    public void Show()
    {
        if (!ShouldBeDrawnNextGUIFrame)
        {
            if (!HasInitialized)
                PreShow();

            ShouldBeDrawnNextGUIFrame = true;

            txtInput.SetText(World.Instance.PlayerNotes);
            txtInput.SetFocus();

            SetFocus();
        }
    }
    #endregion
    #endregion //Instance methods
}
