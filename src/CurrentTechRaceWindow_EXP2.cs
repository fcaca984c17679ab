using System;
using System.Collections.Generic;

/// <summary>
/// Tech race mode only: the standing of the player and of every race still alive, closest to
/// knowing all the technologies it needs first. Each row is the same "TechRaceListItem" line as
/// the tech race button's tooltip.
/// </summary>
public class CurrentTechRaceWindow_EXP2 : AbstractCenteredWindow
{
    /// <summary>
    /// Single shared instance. The constructor is private.
    /// </summary>
    public static CurrentTechRaceWindow_EXP2 Instance = new CurrentTechRaceWindow_EXP2();

    private ZenmevelFlowButtons list = null;

    private CurrentTechRaceWindow_EXP2()
    {
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.ToolbarTextCharacterSize = 14;
        this.ToolbarTextFont = BitmapFontType.ZektonWhiteBold;
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue("Header_TechnologyProgress");
        // One row per race (at most the player and eight races), 26 high each.
        this.list = this.AddFlowButtons(600, 26 * (int)RaceType.Length, 600, 26, null, null, null);
        this.list.CenterTextHorizontally = false;
        this.list.TextOffset.X = 10;
        this.AddButton(200, 26, Language.Current.GetValue("Close"), delegate (bool WasRightClick)
        {
            this.Close();
        });
        this.SetFromControls();
    }

    /// <summary>
    /// Every call rebuilds the rows, so the counts are those of the moment the window opens.
    /// </summary>
    public void Show()
    {
        if (!this.HasInitialized)
            this.Init();
        this.PopulateData();
        this.ShouldBeDrawnNextGUIFrame = true;
    }

    private void PopulateData()
    {
        this.list.ClearItems();

        // The player (RaceType.None) always has a row; races no longer alive have none.
        List<RefPair<RaceType, RefPair<int, int>>> rows = new List<RefPair<RaceType, RefPair<int, int>>>();
        RaceState player = RaceType.None.GetData().State;
        rows.Add(RefPair<RaceType, RefPair<int, int>>.Create(RaceType.None, RefPair<int, int>.Create(player.GetTechnologyKnownCount_ForTechRace_EXP2(), player.GetTechnologyNeededCount_ForTechRace_EXP2())));
        for (int i = 0; i < World.Instance.Races.Count; i++)
        {
            RaceState race = World.Instance.Races[i];
            if (!race.GetIsStillAlive(true))
                continue;
            rows.Add(RefPair<RaceType, RefPair<int, int>>.Create(race.TypeData.Type, RefPair<int, int>.Create(race.GetTechnologyKnownCount_ForTechRace_EXP2(), race.GetTechnologyNeededCount_ForTechRace_EXP2())));
        }

        // Fewest technologies still missing (needed minus known) first; ties by plural name.
        rows.Sort(delegate (RefPair<RaceType, RefPair<int, int>> Left, RefPair<RaceType, RefPair<int, int>> Right)
        {
            int result = (Left.RightItem.RightItem - Left.RightItem.LeftItem).CompareTo(Right.RightItem.RightItem - Right.RightItem.LeftItem);
            if (result != 0)
                return result;
            return Left.LeftItem.GetData().NamePlural.CompareTo(Right.LeftItem.GetData().NamePlural);
        });

        for (int i = 0; i < rows.Count; i++)
        {
            RefPair<RaceType, RefPair<int, int>> row = rows[i];
            // Arguments: coloured name, known, needed, missing, and the percent still missing.
            string text = string.Format(Language.Current.GetValue("TechRaceListItem"),
                row.LeftItem.GetData().ColorHex + row.LeftItem.GetData().NamePlural,
                row.RightItem.LeftItem,
                row.RightItem.RightItem,
                row.RightItem.RightItem - row.RightItem.LeftItem,
                (100f - (float)row.RightItem.LeftItem / (float)row.RightItem.RightItem * 100f).ToString("0"));
            this.list.AddItem(new TextLine(text, BitmapFontType.ZektonWhiteBoldForParagraphsTight, 12.5f, ColorMath.White, -1));
        }
    }
}
