/*
 * Presents an informational panel with a header image, wrapped body text and two image buttons:
 * one opens an external web page and one closes the panel. Show initializes the window on first
 * use, and SubclassPreShow refills the text and places the buttons at the bottom right.
 */
using System.Diagnostics;
using UnityEngine;

public class NewZenmevelProjectWindow : AbstractZenmevelWindow {
#region Fields
    public static NewZenmevelProjectWindow Instance = new NewZenmevelProjectWindow();
    private ZenmevelLabel header = null;
    private ZenmevelButtonTextlineSet textToShow = null;
    private ZenmevelButton backButton = null;
    private ZenmevelButton projectButton = null;
    private GameImage imgButtonBackToGame;
    private GameImage imgViewProject;
#endregion
#region Ctors
    private NewZenmevelProjectWindow() {
        AllowsDragging = false;
        SuppressesGameHUD = true;
    }
#endregion
#region Subclass
    protected override void SubclassReinitializeForNewGame() {
    }
    protected override void SubclassInit() {
        imgButtonBackToGame = Game.Instance.LoadImage("Sequel/BackToGame", 256, CompressionType.None, TextureWrapMode.Clamp);
        imgViewProject = Game.Instance.LoadImage("Sequel/ViewProject", 256, CompressionType.None, TextureWrapMode.Clamp);
        header = AddLabel(400, 256, string.Empty);
        header.Image = Game.aiwSequeInGameHeader;
        textToShow = AddButtonTextlineSet(850, 255, null, null);
        textToShow.CenterTextHorizontally = false;
        BeginRow();
        // Opens the page through the operating system's default handler, then hides the panel.
        projectButton = AddButton(180, 90, string.Empty, (bool a) => {
            Process.Start("https://sequel-project.example/projects/studio/sequel/");
            ShouldBeDrawnNextGUIFrame = false;
        });
        projectButton.OverlayImage = imgViewProject;
        projectButton.UnselectedStyle = null;

        backButton = AddButton(180, 90, string.Empty, (bool a) => {
            ShouldBeDrawnNextGUIFrame = false;
        });
        backButton.OverlayImage = imgButtonBackToGame;
        backButton.UnselectedStyle = null;
        EndRow();
        SetFromControls();
    }

    protected override void SubclassPreShow() {
        // The back button goes flush into the bottom-right corner and the project button 8 to its
        // left on the same row; the header is centred horizontally.
        backButton.childBounds.y = Bounds.height - backButton.childBounds.height;
        backButton.childBounds.x = Bounds.width - backButton.childBounds.width;
        projectButton.childBounds.y = backButton.childBounds.y;
        projectButton.childBounds.x = backButton.childBounds.x - projectButton.childBounds.width - 8;
        header.childBounds.x = (Bounds.width - header.childBounds.width) / 2;
        // Clearing items and scroll first keeps repeated shows from stacking the text or opening
        // partway down.
        textToShow.ClearItems();
        textToShow.ResetScrollPosition();
        textToShow.AddAndWrapTextAsIndependentItems(Language.Current.GetValue("SequelText"), 850f, BitmapFontType.ZektonWhiteBoldForParagraphs, 14f);
        CenterWindow();
    }

    protected override bool SubclassPreRender() {
        CenterWindow();
        return true;
    }

    public void Show() {
        // A call while already visible does nothing; PreShow runs only before the window has
        // initialized.
        if (!ShouldBeDrawnNextGUIFrame) {
            if (!HasInitialized)
                PreShow();
            ShouldBeDrawnNextGUIFrame = true;
        }
    }
#endregion
}
