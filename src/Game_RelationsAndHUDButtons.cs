/*
 * Draws the combat HUD's relation wheel, builds hotkey tooltips for the speed and menu buttons,
 * provides button-drawing helpers, and renders the bottom news ticker. The relation wheel draws up
 * to five non-player sides and registers two mouse zones for each: a race icon that builds a
 * relations tooltip, and an attack toggle that flips the player's stance. Mouse zones are added
 * for the current frame only, so every render pass must register them again. The handlers write
 * Game.Instance hover indices and tooltip strings, which later render passes read. The button
 * helpers draw their image at the centre of the clickable rectangle and draw it several more times
 * when it is the image held in ButtonImageToDrawTwice or ButtonImageToDrawTwiceExtra.
 */
using System.IO; using System.Xml; using Object = UnityEngine.Object; using UObject = UnityEngine.Object; using Behaviour = UnityEngine.Behaviour; using Behavior = UnityEngine.Behaviour; using Random = UnityEngine.Random; using GameObject = UnityEngine.GameObject; using Transform = UnityEngine.Transform; using Rect = UnityEngine.Rect; using Color = UnityEngine.Color; using Component = UnityEngine.Component; using Camera = UnityEngine.Camera; using Light = UnityEngine.Light; using Input = UnityEngine.Input; using Screen = UnityEngine.Screen; using Quaternion = UnityEngine.Quaternion; using Vector2 = UnityEngine.Vector2; using Vector3 = UnityEngine.Vector3; using Type = System.Type; using Mathf = UnityEngine.Mathf;


public partial class Game
{ 
/// <summary>
/// Slots are placed relative to the menu bar background origin passed in. The hover indices read
/// here are written by the handlers registered below, so a highlight shows the slot that a handler
/// last recorded.
/// </summary>
public void RenderRelations(UnityRenderer R,
int menuBarBGX,
int menuBarBGY,
DrawLayer Layer)
    {
// With no combat there are no sides, so the method returns before drawing anything or adding any
// mouse zone.
if ( World.Instance.CurrentCombat == null )
    return;


// These locals are shared by every invocation of the side delegate, and each invocation assigns
// all six in the switch before using them.
int relationCenterX,
    relationCenterY,
    iconOffsetX,
    iconOffsetY,
    attackOffsetX,
    attackOffsetY;
    // Counts only the sides that pass the two filters, so it is the wheel slot number and not the
    // side's index in Sides.
    int i = 0;
    World.Instance.CurrentCombat.DoForSides(delegate (CombatSide side)
    {
        // The player's own side and betrayal-controlled races get no slot and do not advance the
        // slot counter.
        if (side.SideType == CombatSideType.Player)
            return;
        if (side.Race.GetData().State 
                .IsBetrayalControlledRace)
            return;
    // Slot layout table: the centres run down and to the right, from (30,262) for slot 0 to
    // (120,356) for slot 4. The icon and attack offsets are measured from each slot's centre.
    switch ( i ) {
case 0:
relationCenterX = 30;
relationCenterY = 262;
iconOffsetX = -2;
iconOffsetY = -6;
attackOffsetX = 1;
attackOffsetY = -40;
break;
case 1:
relationCenterX = 67;
relationCenterY = 272;
iconOffsetX = -1;
iconOffsetY = -4;
attackOffsetX = 13;
attackOffsetY = -33;
break;
case 2:
relationCenterX = 94;
relationCenterY = 290;
iconOffsetX = 2;
iconOffsetY = 0;
attackOffsetX = 26;
attackOffsetY = -22;
break;
case 3:
relationCenterX = 110;
relationCenterY = 322;
iconOffsetX = 4;
iconOffsetY = 0;
attackOffsetX = 35;
attackOffsetY = -13;
break;
case 4:
relationCenterX = 120;
relationCenterY = 356;
iconOffsetX = 6;
iconOffsetY = 0;
attackOffsetX = 37;
attackOffsetY = -3;
break;
// A sixth side returns here before the increment at the end of the delegate, so i stays at 5 and
// every later side also returns here; at most five sides are drawn.
default:
return;
}//Switch
// Example: with menuBarBGX = 100 and menuBarBGY = 50, slot 0 is centred at (130, 312).
relationCenterX += menuBarBGX;
relationCenterY += menuBarBGY;
        // These flags are declared inside the delegate, so each side's attack-button handler
        // captures its own pair and uses them to choose its tooltip.
        bool isEnemyHostile = false;
        bool isEnemyAllied = false;
        // The background shows this side's stance toward the player, while the attack icon below
        // shows the player's stance toward this side, so the two can disagree.
        if (side.GetIsHostileTowards(World.Instance.CurrentCombat.GetPlayerSide()))
        {
            isEnemyHostile = true;
            // The three background arrays are indexed by slot, so each needs at least five
            // entries.
            R.DrawImage(imgRelationsEnemy[i], relationCenterX, relationCenterY, DrawFrom.CenterScreen, Layer);
        }
        else if (side.GetIsFriendlyTowards(World.Instance.CurrentCombat.GetPlayerSide())) {
            isEnemyAllied = true;
                R.DrawImage(imgRelationsAlly[i], relationCenterX, relationCenterY, DrawFrom.CenterScreen, Layer);
        }
        else
            R.DrawImage(imgRelationsNeutral[i], relationCenterX, relationCenterY, DrawFrom.CenterScreen, Layer);
// The handler needs its own copy of the slot number, because it would otherwise see i after later
// increments.
int indexForTooltip = i;
        R.DrawImage(
            side.Race.GetData().GetIcon_ForCombatContext(),
            relationCenterX + iconOffsetX,
            relationCenterY + iconOffsetY,
            DrawFrom.CenterScreen, Layer);
// The zone is 32x32 at (icon - 16, icon - 16) with zero offsets, so its centre is the race icon's
// centre.
Helper_AddNonSystemButton(R, relationCenterX + iconOffsetX - 16, relationCenterY + iconOffsetY - 16,
        0, 0, 32, 32, null, ColorMath.White,
        delegate(ZenmevelMouseInput input) {
    // Any event in the zone records the hover and rebuilds the tooltip; the handler returns true
    // on every path.
    Game.Instance.RaceIconHoverIndex = indexForTooltip;
            string enemies = "";
            string allies = "";
            string neutrals = "";
            CombatSide potentialEnemySide;
            // The loop covers every side in the combat, including the player's, and skips only the
            // hovered side itself. Each relation is judged from the hovered side's point of view.
            for ( int j = 0; j < World.Instance.CurrentCombat.Sides.Count; j++ ) {
                potentialEnemySide = World.Instance.CurrentCombat.Sides[j];
                if (potentialEnemySide == side)
                    continue;

                if (side.GetIsHostileTowards(potentialEnemySide)) {
                    // The separator is added only before the second and later names, giving for
                    // example "A" and then "A[#ffffff], B".
                    if (enemies != "")
                        enemies += "[#ffffff], ";
                    enemies += potentialEnemySide.GetSideName();
                } else if (side.GetIsFriendlyTowards(potentialEnemySide)) {
                    if (allies != "")
                        allies += "[#ffffff], ";
                    allies += potentialEnemySide.GetSideName();
                } else {
                    if (neutrals != "")
                        neutrals += "[#ffffff], ";
                    neutrals += potentialEnemySide.GetSideName();
                }
            } //Side index loop.
            // The body holds up to three sections (enemies, allies, neutrals) in that order. A
            // section appears only when it has names, and a line break is added only between
            // sections, so the body stays empty when no other side exists.
            Game.Instance.GUIStringHeaderToDrawForTooltip = side.GetSideName();
            Game.Instance.GUIStringToDrawForTooltip = "";
            if (enemies != "") {
                if (Game.Instance.GUIStringToDrawForTooltip != "")
                    Game.Instance.GUIStringToDrawForTooltip += "[#ffffff]\n";
                Game.Instance.GUIStringToDrawForTooltip += Language.Current.GetValue("EnemiesWith");
                Game.Instance.GUIStringToDrawForTooltip += enemies;
            }
            if (allies != "") {
                if (Game.Instance.GUIStringToDrawForTooltip != "")
                    Game.Instance.GUIStringToDrawForTooltip += "[#ffffff]\n";
                Game.Instance.GUIStringToDrawForTooltip += Language.Current.GetValue("AlliesWith");
                Game.Instance.GUIStringToDrawForTooltip += allies;
            }
            if (neutrals != "") {
                if (Game.Instance.GUIStringToDrawForTooltip != "")
                    Game.Instance.GUIStringToDrawForTooltip += "[#ffffff]\n";
                Game.Instance.GUIStringToDrawForTooltip += Language.Current.GetValue("NeutralWith");
                Game.Instance.GUIStringToDrawForTooltip += neutrals;
            }
            return true;
        }
, Layer);

        // While this slot is the recorded icon hover, the race icon is drawn four more times over
        // the first draw.
        if ( Instance.RaceIconHoverIndex == i ) {
R.DrawImage(
    side.Race.GetData().GetIcon_ForCombatContext(),
    relationCenterX + iconOffsetX,
    relationCenterY + iconOffsetY,
    DrawFrom.CenterScreen, Layer);
R.DrawImage(
    side.Race.GetData().GetIcon_ForCombatContext(),
    relationCenterX + iconOffsetX,
    relationCenterY + iconOffsetY,
    DrawFrom.CenterScreen, Layer);
R.DrawImage(
    side.Race.GetData().GetIcon_ForCombatContext(),
    relationCenterX + iconOffsetX,
    relationCenterY + iconOffsetY,
    DrawFrom.CenterScreen, Layer);
R.DrawImage(
    side.Race.GetData().GetIcon_ForCombatContext(),
    relationCenterX + iconOffsetX,
    relationCenterY + iconOffsetY,
    DrawFrom.CenterScreen, Layer);
        }

/*
 * Draw Attack Icons
 */
GameImage attackImage = imgRelationsNotAttack;
bool isHostile = false;
if (World.Instance.CurrentCombat.GetPlayerSide().GetIsHostileTowards(side)) {
    attackImage = imgRelationsAttack;
    isHostile = true;
}


// The same four extra draws apply to the attack icon while this slot is the recorded relations
// hover.
if ( Instance.RelationsHoverIndex == i ) {
R.DrawImage(attackImage, relationCenterX + attackOffsetX,
relationCenterY + attackOffsetY, DrawFrom.CenterScreen, Layer);
R.DrawImage(attackImage, relationCenterX + attackOffsetX,
relationCenterY + attackOffsetY, DrawFrom.CenterScreen, Layer);
R.DrawImage(attackImage, relationCenterX + attackOffsetX,
relationCenterY + attackOffsetY, DrawFrom.CenterScreen, Layer);
R.DrawImage(attackImage, relationCenterX + attackOffsetX,
relationCenterY + attackOffsetY, DrawFrom.CenterScreen, Layer);
}
// Frozen slot copy for the attack handler, for the same reason as indexForTooltip.
int actualIndexR = i;
// The zone starts at (centre - 24 + 11) = centre - 13 and is 26 wide, so its centre is the attack
// position, and the helper draws attackImage exactly there.
Helper_AddNonSystemButton(R, relationCenterX + attackOffsetX - 24, 
relationCenterY + attackOffsetY - 24, 11, 
11, 26, 26, attackImage, ColorMath.White,
delegate(ZenmevelMouseInput input) {
    Game.Instance.RelationsHoverIndex = actualIndexR;
// There are six stance combinations. Neutral toward the player and not hostile from the player
// keeps these defaults; the other five cases pick their own keys.
string tooltipS = "HUDTooltip_FullNeutral";
        string headerS = "HUDHeader_FullNeutral";
if (isEnemyHostile) {
    if (isHostile) {
        tooltipS = "HUDTooltip_FullEnemy";
        headerS = "HUDHeader_FullEnemy";
    } else {
        tooltipS = "HUDTooltip_EnemyHoldFire";
        headerS = "HUDHeader_EnemyHoldFire";
    }
} else if (isEnemyAllied) {
    if (isHostile) {
        tooltipS = "HUDTooltip_AllyGunsFree";
        headerS = "HUDHeader_AllyGunsFree";
    } else {
        tooltipS = "HUDTooltip_FullAlly";
        headerS = "HUDHeader_FullAlly";
    }
} else {
    if (isHostile) {
        tooltipS = "HUDTooltip_NeutralGunsFree";
        headerS = "HUDHeader_NeutralGunsFree";
    }
}
// The localized tooltip is a format string that receives the side's name as its single argument.
Game.Instance.GUIStringToDrawForTooltip = string.Format(Language.Current.GetValue(
    tooltipS)
    , 
side.GetSideName()
    );
Game.Instance.GUIStringHeaderToDrawForTooltip = 
Language.Current.GetValue(
    headerS);
// The tooltip updates on every event, but the stance changes only on the first unhandled left
// mouse-down, so merely hovering never changes allegiance.
if (!input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent)
    return true;
// isHostile was captured at render time. A click makes a hostile stance friendly and makes any
// other stance hostile, so a neutral side becomes hostile on the first click.
if (isHostile)
    World.Instance.CurrentCombat.GetPlayerSide().MakeFriendlyTo(side, SideAllegianceChangeReason.PlayerChoice);
else
    World.Instance.CurrentCombat.GetPlayerSide().MakeHostileTo(side, SideAllegianceChangeReason.PlayerChoice);
return true;
} ,
Layer); //End of btn add closure.
        // The slot advances only for sides that were actually drawn.
        i++;
    } //End coverall closure
); //End of RelationsList
} //End Render Relations Function
    /// <summary>
    /// Each tooltip helper puts the formatted hotkey line first, then a newline, then the localized
    /// description.
    /// </summary>
    static string GetButtonTooltip_Menu() {
        return string.Format(Language.Current.GetValue("HUDTooltip_HotKey"),
        Instance.GameSettings.GetHumanReadableBindingDescription
            (KeyBind.OpenMenu))
        + '\n' + Language.Current.GetValue("HUDTooltip_Menu");
    }

    /// <summary>
    /// IsForSolar only picks the description key prefix; for example, true gives
    /// "SolarTooltip_SlowMotion". The key binding is the same either way.
    /// </summary>
    static string GetButtonTooltip_SlowMotion(bool IsForSolar) {
        return string.Format(Language.Current.GetValue("HUDTooltip_HotKey"),
            Instance.GameSettings.GetHumanReadableBindingDescription
            (KeyBind.DecreaseSpeed_Combat_UKB2)) + '\n' + Language.Current.GetValue((IsForSolar ? "Solar" : "HUD") + "Tooltip_SlowMotion");
    }

    static string GetButtonTooltip_Pause(bool IsForSolar) {
        return string.Format(Language.Current.GetValue("HUDTooltip_HotKey"),
            Instance.GameSettings.GetHumanReadableBindingDescription
                (KeyBind.Pause_UKB3))
        + '\n' + Language.Current.GetValue((IsForSolar ? "Solar" : "HUD") + "Tooltip_Pause");
    }

    static string GetButtonTooltip_UltraFastForward(bool IsForSolar) {
        return string.Format(Language.Current.GetValue("HUDTooltip_HotKey"),
            Instance.GameSettings.GetHumanReadableBindingDescription
                (KeyBind.SuperFastForward_SolarMap_UKB1))
        + '\n' + Language.Current.GetValue((IsForSolar ? "Solar" : "HUD") + "Tooltip_SuperFastForward");
    }
    /// <summary>
    /// This is the only helper that also switches the key binding on IsForSolar: the solar-map
    /// fast-forward binding or the combat increase-speed binding.
    /// </summary>
    static string GetButtonTooltip_FastForward(bool IsForSolar) {
        return string.Format(Language.Current.GetValue("HUDTooltip_HotKey"),
            Instance.GameSettings.GetHumanReadableBindingDescription
            (IsForSolar ? KeyBind.FastForward_SolarMap_UKB1 : KeyBind.IncreaseSpeed_Combat_UKB2)
                )
        + '\n' + Language.Current.GetValue((IsForSolar ? "Solar" : "HUD") + "Tooltip_FastForward");
    }


    /// <summary>
    /// Passes a hue of -1, which fails the Hue &gt; 0 test, so the button draws with the normal
    /// shader and the renderer's hue shift is left unchanged.
    /// </summary>
    public void Helper_AddNonSystemButton(UnityRenderer R, int x, int y,
        int clickableAreaXOffset, int clickableAreaYOffset, int clickableAreaWidth, int clickableAreaHeight,
        IGameImage image, UnityEngine.Color Diffuse, RawGUIMouseEventHandler buttonDelegate,
        DrawLayer Layer) {
        Helper_AddNonSystemButton(R, x, y, clickableAreaXOffset, clickableAreaYOffset,
                clickableAreaWidth, clickableAreaHeight, image, Diffuse, buttonDelegate, -1f, Layer);
    }
        /// <summary>
        /// x and y are anchors. The clickable rectangle is the anchor plus the offsets, and the
        /// image is drawn at that rectangle's centre. The raw x and y are also compared with the
        /// ButtonImageToDrawTwice position.
        /// </summary>
        public void Helper_AddNonSystemButton(UnityRenderer R, int x, int y,
            int clickableAreaXOffset, int clickableAreaYOffset, int clickableAreaWidth, int clickableAreaHeight,
            IGameImage image, UnityEngine.Color Diffuse, RawGUIMouseEventHandler buttonDelegate,
            float Hue,
            DrawLayer Layer) {
        ShaderType shaderToUse = ShaderType.Normal;
        // A positive hue is written to the renderer before the draw and switches to the HSV
        // shader; zero or a negative hue keeps the normal shader.
        if (Hue > 0) {
            R.NextHueShift = Hue;
            shaderToUse = ShaderType.HSV;
        }
        ZenmevelRectangle ButtonArea;
        ButtonArea.X = x + clickableAreaXOffset;
        ButtonArea.Y = y + clickableAreaYOffset;
        ButtonArea.Width = clickableAreaWidth;
        ButtonArea.Height = clickableAreaHeight;
        AddMouseZone_ThisFrameOnly(ButtonArea, buttonDelegate);
        R.DrawImage(image, ButtonArea.CenterX, ButtonArea.CenterY, Diffuse, shaderToUse,
            0f, 0f, DrawFrom.CenterScreen, Layer);
        // Extra draws apply only when the very same image object is held in
        // ButtonImageToDrawTwice. An X or Y of -1000 matches any position; any other value must
        // equal the raw anchor. On a mismatch the method returns early and also skips the Extra
        // block below.
        if (Object.ReferenceEquals(this.ButtonImageToDrawTwice, image) ) {
            if (Instance.ButtonImageToDrawTwice_X != -1000
                    && Instance.ButtonImageToDrawTwice_X != x)
                return;
            if (Instance.ButtonImageToDrawTwice_Y != -1000
                    && Instance.ButtonImageToDrawTwice_Y != y)
                return;
            R.DrawImage(image, ButtonArea.CenterX, ButtonArea.CenterY, Diffuse, shaderToUse,
             0f, 0f, DrawFrom.CenterScreen, Layer);
            R.DrawImage(image, ButtonArea.CenterX, ButtonArea.CenterY, Diffuse, shaderToUse,
             0f, 0f, DrawFrom.CenterScreen, Layer);
            R.DrawImage(image, ButtonArea.CenterX, ButtonArea.CenterY, Diffuse, shaderToUse,
             0f, 0f, DrawFrom.CenterScreen, Layer);
            R.DrawImage(image, ButtonArea.CenterX, ButtonArea.CenterY, Diffuse, shaderToUse,
             0f, 0f, DrawFrom.CenterScreen, Layer);
        }
        // The Extra image has no position filter, so every button drawn with that image object
        // gets four more draws.
        if (Object.ReferenceEquals(this.ButtonImageToDrawTwiceExtra, image)) {
            R.DrawImage(image, ButtonArea.CenterX, ButtonArea.CenterY, Diffuse, shaderToUse,
             0f, 0f, DrawFrom.CenterScreen, Layer);
            R.DrawImage(image, ButtonArea.CenterX, ButtonArea.CenterY, Diffuse, shaderToUse,
             0f, 0f, DrawFrom.CenterScreen, Layer);
            
            R.DrawImage(image, ButtonArea.CenterX, ButtonArea.CenterY, Diffuse, shaderToUse,
             0f, 0f, DrawFrom.CenterScreen, Layer);
            R.DrawImage(image, ButtonArea.CenterX, ButtonArea.CenterY, Diffuse, shaderToUse,
             0f, 0f, DrawFrom.CenterScreen, Layer);
        }
    }
        /// <summary>
        /// The clickable zone is widened to the right by WidthForText, while the image stays
        /// centred on the unwidened area. Example: anchor x = 10, offset 0, width 32 and
        /// WidthForText = 100 give a zone from 10 to 142, with the image centred at 26.
        /// </summary>
        public void Helper_AddNonSystemButtonWithText(UnityRenderer R, int x, int y,
            int clickableAreaXOffset, int clickableAreaYOffset,
            int clickableAreaWidth, int clickableAreaHeight,
            IGameImage image, UnityEngine.Color Diffuse, RawGUIMouseEventHandler buttonDelegate,
        float Hue,
            int textOffsetX, int textOffsetY, 
            BitmapFontType FontType, 
            float CharacterSize,
            string Text,
             int WidthForText,
            DrawLayer Layer) {
        ShaderType shaderToUse = ShaderType.Normal;
        if (Hue > 0) {
            R.NextHueShift = Hue;
            shaderToUse = ShaderType.HSV;
        }
        ZenmevelRectangle ButtonArea;
        ButtonArea.X = x + clickableAreaXOffset;
        ButtonArea.Y = y + clickableAreaYOffset;
        ButtonArea.Width = clickableAreaWidth;
        ButtonArea.Height = clickableAreaHeight;
        ZenmevelRectangle btnArea2 = ButtonArea;
        btnArea2.Width += WidthForText;
        AddMouseZone_ThisFrameOnly(btnArea2, buttonDelegate);
        R.DrawImage(image, ButtonArea.CenterX, ButtonArea.CenterY, Diffuse, shaderToUse,
            0f, 0f, DrawFrom.CenterScreen, Layer);
        // Text starts at the clickable area's top-left plus the text offsets, not at the raw
        // anchor.
        int newX = ButtonArea.X + textOffsetX;
        int newY = ButtonArea.Y + textOffsetY;
        R.DrawSpriteText(Text,
            newX, newY,
            CharacterSize, Diffuse,
            FontType, DrawIn.ScreenUnits, Layer);
        // When highlighted, the image gets four extra draws and the text gets five.
        if (Object.ReferenceEquals(this.ButtonImageToDrawTwice, image)) {
            if (Instance.ButtonImageToDrawTwice_X != -1000
                    && Instance.ButtonImageToDrawTwice_X != x)
                return;
            if (Instance.ButtonImageToDrawTwice_Y != -1000
                    && Instance.ButtonImageToDrawTwice_Y != y)
                return;
            R.DrawImage(image, ButtonArea.CenterX, ButtonArea.CenterY, Diffuse, shaderToUse,
             0f, 0f, DrawFrom.CenterScreen, Layer);
            R.DrawImage(image, ButtonArea.CenterX, ButtonArea.CenterY, Diffuse, shaderToUse,
             0f, 0f, DrawFrom.CenterScreen, Layer);
            R.DrawImage(image, ButtonArea.CenterX, ButtonArea.CenterY, Diffuse, shaderToUse,
             0f, 0f, DrawFrom.CenterScreen, Layer);
            R.DrawImage(image, ButtonArea.CenterX, ButtonArea.CenterY, Diffuse, shaderToUse,
             0f, 0f, DrawFrom.CenterScreen, Layer);
            R.DrawSpriteText(Text,
                    newX, newY,
                    CharacterSize, Diffuse,
                    FontType, DrawIn.ScreenUnits, Layer);
            R.DrawSpriteText(Text,
                    newX, newY,
                    CharacterSize, Diffuse,
                    FontType, DrawIn.ScreenUnits, Layer);
            R.DrawSpriteText(Text,
                    newX, newY,
                    CharacterSize, Diffuse,
                    FontType, DrawIn.ScreenUnits, Layer);
            R.DrawSpriteText(Text,
                    newX, newY,
                    CharacterSize, Diffuse,
                    FontType, DrawIn.ScreenUnits, Layer);
            R.DrawSpriteText(Text,
                    newX, newY,
                    CharacterSize, Diffuse,
                    FontType, DrawIn.ScreenUnits, Layer);
        }
        if (Object.ReferenceEquals(this.ButtonImageToDrawTwiceExtra, image)) {
            R.DrawImage(image, ButtonArea.CenterX, ButtonArea.CenterY, Diffuse, shaderToUse,
             0f, 0f, DrawFrom.CenterScreen, Layer);
            R.DrawImage(image, ButtonArea.CenterX, ButtonArea.CenterY, Diffuse, shaderToUse,
             0f, 0f, DrawFrom.CenterScreen, Layer);
            R.DrawImage(image, ButtonArea.CenterX, ButtonArea.CenterY, Diffuse, shaderToUse,
             0f, 0f, DrawFrom.CenterScreen, Layer);
            R.DrawImage(image, ButtonArea.CenterX, ButtonArea.CenterY, Diffuse, shaderToUse,
             0f, 0f, DrawFrom.CenterScreen, Layer);
            R.DrawSpriteText(Text,
                             newX, newY,
                             CharacterSize, Diffuse,
                             FontType, DrawIn.ScreenUnits, Layer);
            R.DrawSpriteText(Text,
                             newX, newY,
                             CharacterSize, Diffuse,
                             FontType, DrawIn.ScreenUnits, Layer);
            R.DrawSpriteText(Text,
                             newX, newY,
                             CharacterSize, Diffuse,
                             FontType, DrawIn.ScreenUnits, Layer);
            R.DrawSpriteText(Text,
                             newX, newY,
                             CharacterSize, Diffuse,
                             FontType, DrawIn.ScreenUnits, Layer);
            R.DrawSpriteText(Text,
                             newX, newY,
                             CharacterSize, Diffuse,
                             FontType, DrawIn.ScreenUnits, Layer);
        }
    }

    /// <summary>
    /// Only draws; no mouse zone is added. The scaled image is drawn NumberOfTimesToDraw times, so
    /// zero or a negative count draws nothing.
    /// </summary>
    public void Helper_DrawScaledRectForSystemButton(UnityRenderer R, int x, int y,
            int clickableAreaXOffset, int clickableAreaYOffset, int clickableAreaWidth, int clickableAreaHeight,
            IGameImage image, UnityEngine.Color Diffuse,
        float Hue,
        DrawLayer Layer,
        float ScaleToDraw,
        int NumberOfTimesToDraw) {
        ShaderType shaderToUse = ShaderType.Normal;
        if (Hue > 0) {
            R.NextHueShift = Hue;
            shaderToUse = ShaderType.HSV;
        }
        ZenmevelRectangle rect;
        rect.X = x + clickableAreaXOffset;
        rect.Y = y + clickableAreaYOffset;
        rect.Width = clickableAreaWidth;
        rect.Height = clickableAreaHeight;


        for (int i = 0; i < NumberOfTimesToDraw; i++)
        R.DrawImageScaled(image, rect.CenterX, rect.CenterY, Diffuse, shaderToUse,
            0f, 0f, ScaleToDraw, DrawFrom.CenterScreen,  Layer);
    }


    /// <summary>
    /// Adds a zone at the given rectangle with no offsets and draws nothing.
    /// </summary>
    public void Helper_AddInvisibleButton(UnityRenderer R, int x, int y, int width, int height,
        RawGUIMouseEventHandler buttonDelegate) {
        ZenmevelRectangle ButtonArea;
        ButtonArea.X = x;
        ButtonArea.Y = y;
        ButtonArea.Width = width;
        ButtonArea.Height = height;
        AddMouseZone_ThisFrameOnly(ButtonArea, buttonDelegate);
    }

    

    /// <summary>
    /// Draws a 32-pixel bar across the bottom of the screen, makes the chatter icon clickable,
    /// seeds tips before the first game, and lays out the ticker items from left to right.
    /// </summary>
    public void RenderBleatTicker(UnityRenderer R)
    {
        int chatterMult = Instance.GameSettings.DarkenChatterScroll ? 3 : 1;
        //The multiple draws make the toolbar darker.
        for (int i = 0; i < chatterMult; i++)
        R.DrawImage(imgChatterBar,
            0, Game.Instance.ActualHeight - 32,
            ColorMath.White, ShaderType.Normal, 0, 0,
            false, false, 
            0, 0,
            Game.Instance.ActualWidth, 32, true,
            UVUseType.ExtendedStretched,
            DrawFrom.UpperLeftScreen, DrawLayer.GUI_TickerBG);
            // Registers a blocking zone the same size as the bar for this frame.
            AddMouseBlockingZone_ThisFrameOnly(0, Game.Instance.ActualHeight 
                    - 32,
                Game.Instance.ActualWidth, 32);

            // The icon zone is 24 pixels tall, spans the full screen width, and starts at x = -1.
            ZenmevelRectangle rect;
            rect.X = -1;
             rect.Y = Game.Instance.ActualHeight - 24;
             rect.Width = Game.Instance.ActualWidth;
             rect.Height = 24;

        R.DrawImage(imgChatter, rect.X, rect.Y, DrawFrom.UpperLeftScreen, DrawLayer.GUI_TickerIcon);
        // Before the first game, a click opens the tips window; otherwise it opens the bleats
        // window on the All tab.
        AddMouseZone_ThisFrameOnly(rect, delegate(ZenmevelMouseInput input) {
            if (input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent) {
                if (Instance.RunStatus == RunStatus.GameStart)
                    TipsWindow.Instance.Show();
                else
                    AlienBleatsWindow.Instance.Show(null, AliensWindow.AliensWindowTab.All);
            }
            return true;
        });

        //Tips of the day fill the ticker before the first game starts.
        if (Instance.RunStatus == RunStatus.GameStart) {
            // The tips file, always read from the en language folder, is read on every render pass
            // while AllBleatsEver is empty. Its lines are shuffled three times and only non-empty
            // lines become bleats.
            if (World.Instance.AllBleatsEver.Count == 0) {
                string[] tips = File.ReadAllLines(Configuration.CurrentDirectory + "Language/en/TipsOfTheDay.txt");
                Configuration.Randomize<string>(tips, Configuration.FrivolousRandom);
                Configuration.Randomize<string>(tips, Configuration.FrivolousRandom);
                Configuration.Randomize<string>(tips, Configuration.FrivolousRandom);
                for (int t = 0; t < tips.Length; t++) {
                    if (tips[t].Length > 0)
                        World.Instance.AddNewBleat(tips[t]);
                }
            }
        }

        //Bleats on screen.
        float xOffs = World.Instance.BleatNewsTickerXOffsetOfLeftmostItem;

        // xOffs starts at the world's stored offset of the leftmost item, and each item moves it
        // further right.
        for (int i = 0; i < World.Instance.BleatNewsTicker.Count; i++)
        {
            IBleat bleat = World.Instance.BleatNewsTicker[i];
            GameImage icon = bleat.GetIcon();

            // The icon is centred 15 pixels in from xOffs and 15 pixels above the bottom edge, and
            // the text then starts 34 pixels further right.
            if (icon != null)
            {
                R.DrawImage(icon, Mathf.RoundToInt(xOffs) + 15, Mathf.RoundToInt(Game.Instance.ActualHeight 
                            - 15), 
                            ColorMath.White, ShaderType.Normal,
                            0, 0, DrawFrom.CenterScreen, 
                            DrawLayer.GUI_TickerText);
                xOffs += 34;
            }

            // The half-alpha black shadow is drawn first, offset by (2,2), so that the coloured
            // text drawn next at the exact position sits on top of it.
            R.DrawSpriteText(bleat.GetUnwrappedText(), Mathf.RoundToInt(xOffs) + 2,
                Mathf.RoundToInt(Game.Instance.ActualHeight - 30) + 2,
                 17, ColorMath.BlackHalfA, BitmapFontType.EarthADNormal, DrawIn.ScreenUnits, DrawLayer.GUI_TickerText);
                

            R.DrawSpriteText(
                bleat.GetUnwrappedText(),
                Mathf.RoundToInt(xOffs),
                Mathf.RoundToInt(Game.Instance.ActualHeight - 30),
                17,
                BleatTypeData.BLEAT_COLOR, 
                BitmapFontType.EarthADNormal,
                DrawIn.ScreenUnits, DrawLayer.GUI_TickerText);
            // The next item starts after this text's width plus a 100 px gap.
            // For example, text 200 px wide with an icon moves the next item 34 + 200 + 100 px
            // further right.
            xOffs += bleat.GetUnwrappedWidthForTicker() + 100;
        }
    }
}
