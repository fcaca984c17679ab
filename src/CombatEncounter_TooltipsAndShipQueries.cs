/*
 * Draws the combat tooltip box for whichever ship, debris piece, shot, squadron or HUD string
 * CurrentTooltipMode selects, and adds helpers that walk the ships, flocks and debris of every
 * side. SetTooltipMode picks the mode and arms a one-second hide timer. RenderTextboxStuff counts
 * that timer down by the game delta each frame, calls RenderTextbox_Tooltip, and drops the mode
 * back to None once the timer runs out, so a caller must keep calling SetTooltipMode to keep a
 * tooltip visible. ShowTooltipForAttackMode fills the shared Game header and body strings that the
 * HUDTooltip mode draws later. With debug output on, the ship tooltip shows flock AI state in
 * place of its stats.
 */
using System;


public partial class CombatEncounter
{
    /// <summary>
    /// Builds the header and body from the localized templates keyed by the attack mode's enum
    /// name, passing human-readable key bindings as positional format arguments. The empty string
    /// fills index 2, so later bindings keep indices 3 onward. The body gets two more bindings at
    /// indices 6 and 7 that the header never receives, so header templates must use only indices 0
    /// to 5 or string.Format throws. The strings show only while CurrentTooltipMode is HUDTooltip,
    /// and this method does not set the mode.
    /// </summary>
    public void ShowTooltipForAttackMode( PlayerAttackMode AttackMode )
    {
        Game.Instance.GUIStringHeaderToDrawForTooltip = $"{string.Format( Language.Current.GetValue( "PlayerAttackMode_" + AttackMode ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.PlayerAttackMode_Autofire_Combat_UKB1 ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.PlayerAttackMode_SelectedTargets_Combat_UKB1 ), "", Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.PlayerAttackMode_TargetPoint_Combat_UKB1 ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.SelecteTargets_SelectMoreThanOne_Combat ), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.SkipMovementOrAttack_Combat ) )}";
        Game.Instance.GUIStringToDrawForTooltip = $"{string.Format( Language.Current.GetValue( "PlayerAttackMode_Desc_" + AttackMode ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.PlayerAttackMode_Autofire_Combat_UKB1 ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.PlayerAttackMode_SelectedTargets_Combat_UKB1 ), "", Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.PlayerAttackMode_TargetPoint_Combat_UKB1 ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.SelecteTargets_SelectMoreThanOne_Combat ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.SkipMovementOrAttack_Combat), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.SelectedTargets_ClearAll_Combat ), Game.Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.SelectedTargets_SelectAllInRange_Combat ))}";

    }

    /// <summary>
    /// Called each frame. When a window is open or under the mouse, the timer is zeroed. The
    /// tooltip still draws once this frame, because drawing happens before the expiry check, and
    /// the mode then resets to None at the end of the call.
    /// </summary>
    public void RenderTextboxStuff( UnityRenderer R, bool HasOpenWindowOrMouseIsOverWindow )
    {
        if ( HasOpenWindowOrMouseIsOverWindow )
        {
            this.RealTimeRemainingBeforeHide = 0f;
        }
        if ( this.CurrentTooltipMode != TooltipMode.None )
        {
            // The delta is subtracted before drawing, so a timer set to 1 by SetTooltipMode lasts
            // about 62 frames at a delta of 0.016 unless it is refreshed.
            this.RealTimeRemainingBeforeHide -= Game.Instance.GameDeltaTime;
            // The full screen size is passed, so the tooltip is anchored to the whole screen and
            // not to any panel.
            RenderTextbox_Tooltip( R, 0, 0, Game.Instance.ActualWidth, Game.Instance.ActualHeight, DrawLayer.Combat_TextboxStuff );
            // Less than or equal also catches exactly zero, which covers the zeroed case from the
            // open-window branch.
            if ( this.RealTimeRemainingBeforeHide <= 0 )
            {
                this.CurrentTooltipMode = TooltipMode.None;
            }
        }
        else
            this.RealTimeRemainingBeforeHide = 0f;
    }

    /// <summary>
    /// Restarts the hide timer at 1 in GameDeltaTime units on every call, so calling this every
    /// frame while something stays relevant keeps the tooltip alive. Passing None sends
    /// RenderTextboxStuff into its else branch, which zeroes the timer.
    /// </summary>
    public void SetTooltipMode( TooltipMode Mode )
    {
        this.CurrentTooltipMode = Mode;
        this.RealTimeRemainingBeforeHide = 1f;
    }

    /// <summary>
    /// Each case draws a header 40 units right of and 20 above the cursor in a size-16 font, then
    /// body lines starting at the cursor. Only the Ship, Debris and Shot cases check their object
    /// for null and draw nothing when it is absent.
    /// </summary>
    public void RenderTextbox_Tooltip( UnityRenderer R, int LeftX, int TopY, int Width, int Height, DrawLayer Layer )
    {
        // With LeftX 0 this gives x = 78.
        int x = LeftX + 178 + -100; // appears to be 200 width but this ended up better somehow. magic stuff
        // With TopY 0 and Height 1080 this gives y = 968.
        int y = TopY + Height - 112; //112 height, this is that, so y is the bottom so it renders upwards from the bottom of the entire screen
        // left and top form the moving cursor. top grows by lineDistance, or by a measured height,
        // after each body line is drawn.
        int left = x;
        int top = y;
        switch ( this.CurrentTooltipMode )
        {
            case TooltipMode.Ship:
                {
                    if ( this.Tooltip_Ship != null )
                    {
                        string text = "";
                        int lineDistance = 18;
                        float fontSize = 13;
                        BitmapFontType font = BitmapFontType.ZektonWhiteBold;

                        bool includeSideDetails = true;
                        // Flagships and ships carrying squadrons leave side details out of the
                        // header. The non-debug branch below then draws them as a separate line,
                        // with the squadron count attached.
                        if ( this.Tooltip_Ship.Design.TypeData.IsFlagshipType || this.Tooltip_Ship.Squadrons.Count > 0 )
                        {
                            includeSideDetails = false;
                        }

                        // An uncaptured powerup is handled the same way. Its separate side line
                        // uses the inactive-technology label in place of an ally, enemy or neutral
                        // label.
                        if ( this.Tooltip_Ship.Design.TypeData.IsPowerup && !this.Tooltip_Ship.IsCaptured )
                        {
                            includeSideDetails = false;
                        }

                        // For the player's own ship, includeSideDetails becomes true, but this
                        // branch never appends side text. The separate side line below is skipped
                        // as well, so the player's ship shows no side or relation anywhere.
                        if ( this.Tooltip_Ship == this.PlayerShip )
                        {
                            //This is the player ship! Probably he purified himself, and is now a flagship, not a powerup
                            includeSideDetails = true;
                            // Both flagship templates take the type name as {0}. The permadeath
                            // conduct only selects different wording.
                            if ( World.Instance.EnabledConducts.Contains( ConductType.Permadeath ) )
                            {
                                text = string.Format( Language.Current.GetValue( "ShipTooltip_YourFlagship_Permadeath" ), this.Tooltip_Ship.Design.TypeData.Name );
                            }
                            else
                            {
                                text = string.Format( Language.Current.GetValue( "ShipTooltip_YourFlagship_Normal" ), this.Tooltip_Ship.Design.TypeData.Name );
                            }
                        }
                        else
                        {
                            // Not the player, then it's fine

                            if ( this.Tooltip_Ship.Name != "" && this.Tooltip_Ship.Name != null /* #moddability */ && this.Tooltip_Ship.Design.TypeData.IsFlagshipType )
                            {
                                // Only named flagships show name plus type. Everything else,
                                // including unnamed flagships, shows the type name alone.
                                text = string.Format( Language.Current.GetValue( "ShipTooltip_NameAndType" ), this.Tooltip_Ship.Name, this.Tooltip_Ship.Design.TypeData.Name );
                            }
                            else
                            {
                                text = this.Tooltip_Ship.Design.TypeData.Name;
                            }
                            if ( includeSideDetails )
                            {
                                // The race colour tag comes before the side name, and each
                                // relation suffix starts with [#ffffff] to switch the text back to
                                // white after it.
                                string sideName = Helper_GetSideNameForTooltip();
                                text += " - " + this.Tooltip_Ship.Side.Race.GetData().GetColorHex_ForCombatContext() + sideName;
                                // Friendly is tested first, so a side reporting both friendly and
                                // hostile is labelled allied. Neutral is the fallback when neither
                                // is reported.
                                if ( this.Tooltip_Ship.Side.GetIsFriendlyTowardsPlayer() )
                                {
                                    text += "[#ffffff] - " + Language.Current.GetValue( "ShipTooltip_AlliedShip" );
                                }
                                else if ( this.Tooltip_Ship.Side.GetIsHostileTowardsPlayer() )
                                {
                                    text += "[#ffffff] - " + Language.Current.GetValue( "ShipTooltip_EnemyShip" );

                                }
                                else
                                {
                                    text += "[#ffffff] - " + Language.Current.GetValue( "ShipTooltip_NeutralShip" );
                                }
                            }
                        }

                        // Every non-debug and debug ship header ends with a localized scale label,
                        // keyed by the enum name of the design's Scale.
                        text += "    " + Language.Current.GetValue( "ShipScale_" + Tooltip_Ship.Design.TypeData.Scale );

                        // top is not advanced here, because the header sits 20 units above the
                        // cursor, so the first body line starts at the anchor itself.
                        R.DrawSpriteText( text, left + 40, top - 20, 16, ColorMath.White, BitmapFontType.EarthADSmallCaps, DrawIn.ScreenUnits, Layer );

                        // Debug output replaces the whole stats, consequence and description block
                        // with three lines of flock AI state.
                        if ( Game.Instance.DebugOutputOn )
                        {// 3D DEBUG
                            // One buffer is reused for two lines and cleared after each ToString,
                            // so the second line does not repeat the first.
                            var buffer = new ZenmevelCharacterBuffer();

                            buffer.Add( "FlockAIType : " ).Add( this.Tooltip_Ship.Flock.Formation.ToString() );
                            buffer.Add( " " ).Add( "ShipAIType : " ).Add( this.Tooltip_Ship.Flock.Behavior.ToString() );
                            buffer.Add( " " ).Add( "Is lead ship : " );
                            // T or F records whether the flock's lead ship is this very ship,
                            // compared by reference.
                            if ( this.Tooltip_Ship.Flock.GetLeadShip() == this.Tooltip_Ship )
                                buffer.Add( "T" );
                            else
                                buffer.Add( "F" );

                            text = buffer.ToString();
                            buffer.Clear();
                            R.DrawSpriteText( text, left, top, fontSize, ColorMath.White, font, DrawIn.ScreenUnits, Layer );
                            top += lineDistance;

                            //  Order  //
                            FlockOrder order = this.Tooltip_Ship.Flock.GetCurrentValidOrder();
                            // When no valid order exists, only that message is written and no
                            // target lookup happens.
                            if ( order == null )
                                buffer.Add( "No currently valid order" );
                            else
                            {
                                buffer.Add( "Current order type : " ).Add( order.TypeData.Type.ToString() );
                                // Move orders print their point. Attack orders resolve the target
                                // by ID. Any other order type prints the type name alone.
                                if ( order.TypeData.Type == FlockOrderType.Move )
                                    buffer.Add( " " ).Add( "Order RelatedPoint" ).Add( order.RelatedPoint.ToString() );
                                else if ( order.TypeData.Type == FlockOrderType.Attack )
                                {
                                    // The lookup result is checked before it is used, so a target
                                    // ID that resolves to nothing prints a message and is never
                                    // dereferenced.
                                    Ship shipTarget = this.GetShipByID( order.RelatedShipID );
                                    if ( shipTarget == null )
                                        buffer.Add( " " ).Add( "Target is null" );
                                    else
                                        buffer.Add( " " )
                                              .Add( "Target is #" )
                                              .Add( shipTarget.PrimaryKeyID )
                                              .Add( " (" )
                                              .Add( shipTarget.Design.TypeData.Type.ToString() )
                                              .Add( ", created by " )
                                              .Add( shipTarget.Design.CreatedByRace.ToString() )
                                              .Add( ")" );
                                }
                            }
                            text = buffer.ToString();
                            buffer.Clear();
                            R.DrawSpriteText( text, left, top, fontSize, ColorMath.White, font, DrawIn.ScreenUnits, Layer );
                            top += lineDistance;

                            // Debug AI log info
                            text = this.Tooltip_Ship.Flock.debugAILog.ToString();
                            // The flock's AI log is drawn as a single line without word wrap, so a
                            // long log is not broken onto further lines.
                            R.DrawSpriteText( text, left, top, fontSize, ColorMath.White, font, DrawIn.ScreenUnits, Layer );
                            top += lineDistance;
                        }   // END DEBUG
                        else
                        {
                            // The side line is drawn only when the header left the side out, as
                            // decided by the flags set above.
                            if ( !includeSideDetails )
                            {
                                string sideTooltip = "";
                                // The uncaptured-powerup test comes first, so that label wins over
                                // any relation the powerup's side would report.
                                if ( this.Tooltip_Ship.Design.TypeData.IsPowerup && !this.Tooltip_Ship.IsCaptured )
                                {

                                    sideTooltip = Language.Current.GetValue( "ShipTooltip_InactiveHydralTechnology" );
                                }
                                else if ( this.Tooltip_Ship.Side.GetIsFriendlyTowardsPlayer() )
                                {
                                    sideTooltip = Language.Current.GetValue( "ShipTooltip_AlliedShip" );
                                }
                                else if ( this.Tooltip_Ship.Side.GetIsHostileTowardsPlayer() )
                                {
                                    sideTooltip = Language.Current.GetValue( "ShipTooltip_EnemyShip" );
                                }
                                else
                                {
                                    sideTooltip = Language.Current.GetValue( "ShipTooltip_NeutralShip" );
                                }

                                string sideName = Helper_GetSideNameForTooltip();

                                // The side line reads as race colour, side name, a white
                                // separator, then the relation label, and is the same layout as
                                // the header suffix with different spacing.
                                sideTooltip = this.Tooltip_Ship.Side.Race.GetData().GetColorHex_ForCombatContext() + sideName + "  [#ffffff] -   " + sideTooltip;
                                // The count includes squadrons that still have ships and are not
                                // already deployed. For example, 3 squadrons where one is empty
                                // and one is deployed give sq = 1, formatted together with the
                                // total of 3.
                                if ( this.Tooltip_Ship.Squadrons.Count > 0 )
                                {
                                    int sq = 0;
                                    for ( int j = 0; j < this.Tooltip_Ship.Squadrons.Count; j++ )
                                    {
                                        // The loop index j is passed because GetIsAlreadyDeployed
                                        // takes the squadron's position within the ship's list.
                                        if ( this.Tooltip_Ship.Squadrons[j].CurrentCount > 0 && !this.Tooltip_Ship.Squadrons[j].GetIsAlreadyDeployed( j, this.Tooltip_Ship ) )
                                            sq++;
                                    }
                                    sideTooltip += "    " + string.Format( Language.Current.GetValue( "ShipTooltip_Squadrons" ), sq, this.Tooltip_Ship.Squadrons.Count );
                                }
                                R.DrawSpriteText( sideTooltip, left, top, fontSize, ColorMath.White, font, DrawIn.ScreenUnits, Layer );
                                top += lineDistance;
                            }


                            // DPS is taken with no target (null). It notes whether this is the
                            // player's ship and whether the current turn's action display has
                            // counted down to zero or below.
                            int dps = this.Tooltip_Ship.Design.GetDPS( this.Tooltip_Ship.Side, this.Tooltip_Ship.PilotType, null, this.Tooltip_Ship == World.Instance.CurrentCombat.PlayerShip, World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0 );
                            string combinedDPSText = "";
                            // The DPS text and damage type appear only for a positive total, so
                            // unarmed ships show neither.
                            if ( dps > 0 )
                            {
                                combinedDPSText = " " + string.Format( Language.Current.GetValue( "ShipTooltip_DPS" ), dps.ToString( "#,##0" ) );
                                ShipSystem highestDPSSystem = null;
                                float highestDPS = 0;
                                int validSystemCount = 0;
                                // This finds the single system with the highest DPS. Systems with
                                // zero or negative DPS are skipped and never become the highest.
                                for ( int i = 0; i < this.Tooltip_Ship.Systems.Count; i++ )
                                {
                                    ShipSystem system = this.Tooltip_Ship.Systems[i];
                                    float systemDPS = system.TypeData.GetDPS( this.Tooltip_Ship.Design, this.Tooltip_Ship.Side, this.Tooltip_Ship.PilotType, null, this.Tooltip_Ship == World.Instance.CurrentCombat.PlayerShip, World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0 );
                                    if ( systemDPS <= 0 )
                                        continue; //it's a broken weapon system of some sort - don't count it

                                    validSystemCount += 1;
                                    // A system replaces the current best only when its DPS is
                                    // strictly higher. For DPS values 40, 60 and 60, the system at
                                    // index 1 is kept.
                                    if ( highestDPSSystem != null && highestDPS >= systemDPS )
                                        continue;  // it's a lower one - don't bother

                                    highestDPSSystem = system;
                                    highestDPS = systemDPS;
                                }
                                // Only the top system's damage type is named, even when other
                                // systems deal different types.
                                if ( highestDPSSystem != null )
                                {
                                    string damageTypeStr = Language.Current.GetValue( "DamageType_Name_" + highestDPSSystem.TypeData.DamageType );
                                    combinedDPSText += " " + string.Format( Language.Current.GetValue( "ShipTooltip_SingleDamageType" ), damageTypeStr );
                                }
                            }

                            // Ships immune to all damage show the invincible line with the DPS
                            // text in place of hull and shield values.
                            if ( !this.Tooltip_Ship.Design.TypeData.ImmuneToAllDamage )
                            {

                                // The shield part is appended only when maximum shields are above
                                // zero. The "#,##0" format rounds to whole numbers with group
                                // separators, for example 12345.6 shows as 12,346 in a culture
                                // that groups with commas.
                                R.DrawSpriteText( string.Format( Language.Current.GetValue( "ShipTooltip_HullHealth" ), this.Tooltip_Ship.GetCurrentHullStrength().ToString( "#,##0" ), this.Tooltip_Ship.GetMaxHullStrength().ToString( "#,##0" ) ) + (this.Tooltip_Ship.GetMaxShieldStrength() <= 0 ? "" : "  " + string.Format( Language.Current.GetValue( "ShipTooltip_ShieldHealth" ), this.Tooltip_Ship.GetCurrentShieldStrength().ToString( "#,##0" ), this.Tooltip_Ship.GetMaxShieldStrength().ToString( "#,##0" ) )) + combinedDPSText, left, top, fontSize, ColorMath.White, font, DrawIn.ScreenUnits, Layer );
                                top += lineDistance;
                            }
                            else
                            {
                                R.DrawSpriteText( string.Format( Language.Current.GetValue( "ShipTooltip_Invincible" ) ) + combinedDPSText, left, top, fontSize, ColorMath.White, font, DrawIn.ScreenUnits, Layer );
                                top += lineDistance;
                            }

                            BitmapFontType moreFont = BitmapFontType.ZektonWhiteBoldForParagraphsTight;
                            float moreFontSize = 12.5f;
                            ZenmevelCharacterBuffer consequenceBuffer = new ZenmevelCharacterBuffer();
                            // The shared static consequence list is cleared before the ship's
                            // on-death logic runs with null and true, and cleared again after
                            // reading. Only entries produced by this call are shown, and none are
                            // left behind for other code that uses the list.
                            Contract.LastCompletionLogicCall_Consequences.Clear();
                            this.Tooltip_Ship.DoOnDeathInCombatLogic( null, true );
                            Contract.FinalizeEntries();
                            for ( int i = 0; i < Contract.LastCompletionLogicCall_Consequences.Count; i++ )
                            {
                                Consequence consequence = Contract.LastCompletionLogicCall_Consequences[i];
                                // A comma goes before every entry except the first, because the
                                // buffer is still empty when the first entry is added.
                                if ( consequenceBuffer.GetLength() > 0 )
                                    consequenceBuffer.Add( ", " );
                                consequenceBuffer.Add( consequence.GetPredictionString() );
                            }
                            Contract.LastCompletionLogicCall_Consequences.Clear();
                            if ( consequenceBuffer.GetLength() > 0 )
                            {
                                string consequenceText = consequenceBuffer.ToString();
                                // The list is wrapped at width 500, and top advances by the
                                // measured height, because the wrapped text may span several
                                // lines.
                                ZenmevelSize measure = R.MeasureAndWordWrapSpriteText( ref consequenceText, 500, moreFont, moreFontSize );
                                R.DrawSpriteText( consequenceText, left, top, moreFontSize, ColorMath.White, moreFont, DrawIn.ScreenUnits, Layer );
                                top += measure.Height;
                            }

                            // The short description is the default body, tinted with a colour tag.
                            // The hostile branch below can replace it.
                            text = "[#a0ffeb]" + this.Tooltip_Ship.Design.TypeData.DescriptionShort;
                            // The weapon-effect list appears only for hostile ships that can take
                            // damage and are neither civilian goodies nor powerups.
                            if ( !this.Tooltip_Ship.Design.TypeData.ImmuneToAllDamage && !this.Tooltip_Ship.Design.TypeData.IsCivilianGoodie && !this.Tooltip_Ship.Design.TypeData.IsPowerup && this.Tooltip_Ship.Side.GetIsHostileTowardsPlayer() )
                            {
                                // workingDPSList is a shared field reused on every draw, so it
                                // must be emptied before this frame's entries are added.
                                this.workingDPSList.Clear();

                                //determine WHAT this ship is - a powerup, a special enemy ability goes in a second, etc?
                                if ( this.Tooltip_Ship.Design.TypeData.IsFlagshipType || !this.Tooltip_Ship.Design.TypeData.IsNonDeployable )
                                {
                                    // For flagships and deployable types, the special note
                                    // replaces the description. An empty note leaves text empty,
                                    // with no colour tag.
                                    text = this.Tooltip_Ship.Design.TypeData.SpecialNote;
                                    if ( text.Length > 0 )
                                        text = "[#a0ffeb]" + text;
                                }
                                // Special abilities are listed only when the mechanic is enabled
                                // and the current scenario does not disable them. Direct-fire
                                // weapons pass the filter below either way.
                                bool showSpecialAbilities = GameMechanicType.CombatSpecialAbilitiesAndFlagshipCustomization.GetData().GetIsEnabled();
                                if ( World.Instance.CurrentCombat.Scenario.GetData().DisablesSpecialAbilities )
                                    showSpecialAbilities = false;

                                if ( this.Tooltip_Ship.flagshipAbility != null )
                                {
                                    text += Language.Current.GetValue( "ChampionAbility" );
                                    text += this.Tooltip_Ship.flagshipAbility.TypeData.Name;
                                    text += "\n";
                                }


                                //special attack stuff
                                //go through and find the player's best ship to attack with, for objects in combat
                                //then reduce it by combat completion effects and various specials/skills
                                //then show the final results of that calc - note this is just for primary effects on the ship itself, because we can't really predict the effects on other ships
                                text += "[#cccccc]" + Language.Current.GetValue( "EffectsOfYourWeaponsOnThisShip" );
                                // This checks the player ship's special-ability slots 0 through 8.
                                // An empty slot returns null and is skipped.
                                for ( int i = 0; i < 9; i++ )
                                {
                                    ShipSystem system = World.Instance.CurrentCombat.PlayerShip.GetNthSpecialAbility( i );
                                    // Systems are skipped when they fire only on death, target
                                    // only the nearest flagship while this ship is not a flagship,
                                    // report any reason other than Unknown for being invalid here,
                                    // or need a damaged target while this ship has lost no hull.
                                    if ( system == null || system.TypeData.OnlyFiresOnDeath )
                                        continue;
                                    if ( system.TypeData.OnlyTargetsNearestFlagship && !this.Tooltip_Ship.Design.TypeData.IsFlagshipType )
                                        continue;
                                    if ( system.TypeData.GetReasonInvalidForCombatScenario( this, null ) != AbilityUseResultType.Unknown )
                                        continue;
                                    if ( system.TypeData.TargetsMustHaveLessThanFullHealth && this.Tooltip_Ship.HullStrengthLost <= 0 )
                                        continue;

                                    if ( !showSpecialAbilities && system.TypeData.FlagshipAbilityType != PlayerFlagshipAbilityType.DirectFireWeapon )
                                        continue;

                                    // Only direct-fire and offensive abilities reach the list.
                                    // Every other ability type falls into default and adds
                                    // nothing.
                                    switch ( system.TypeData.FlagshipAbilityType )
                                    {
                                        case PlayerFlagshipAbilityType.DirectFireWeapon:
                                        case PlayerFlagshipAbilityType.Offensive:
                                            {
                                                // Abilities with ShotType None deal no damage and
                                                // are left out.
                                                if ( system.TypeData.ShotType == ShotType.None )
                                                    break; //ignore anything that doesn't do damage

                                                // Entries are keyed by system type, so only the
                                                // first system of each type in slot order is listed.
                                                bool alreadyExists = false;
                                                for ( int j = 0; j < this.workingDPSList.Count; j++ )
                                                {
                                                    if ( this.workingDPSList[j].LeftItem != system.TypeData.Type )
                                                        continue;

                                                    alreadyExists = true;
                                                    break;
                                                }
                                                if ( alreadyExists )
                                                    break; //stop if it already has it, since we only need one weapon of each type

                                                // This ship is the target here, unlike the
                                                // untargeted DPS above, so the value reflects its
                                                // effect on this particular ship.
                                                float dpsAgainstSelectedTarget = system.TypeData.GetDPS( World.Instance.CurrentCombat.PlayerShip.Design, World.Instance.CurrentCombat.PlayerShip.Side, World.Instance.CurrentCombat.PlayerShip.PilotType, this.Tooltip_Ship, true, true );
                                                this.workingDPSList.Add( RefPair<ShipSystemType, float>.Create( system.TypeData.Type, dpsAgainstSelectedTarget ) );
                                                break; //we don't need to show the rest of this
                                            }
                                        default: //don't show anything else
                                            break;
                                    }
                                }

                                // Entries sort by DPS from highest to lowest, with ties ordered by
                                // system name ascending. For (A,50), (B,80), (C,50) the order is
                                // B, A, C.
                                this.workingDPSList.Sort( delegate ( RefPair<ShipSystemType, float> s1, RefPair<ShipSystemType, float> s2 )
                                {
                                    //across both sorts, arrange so the largest item is first
                                    int result = s2.RightItem.CompareTo( s1.RightItem );
                                    if ( result != 0 )
                                        return result;

                                    result = s1.LeftItem.GetData().Name.CompareTo( s2.LeftItem.GetData().Name );
                                    if ( result != 0 )
                                        return result;

                                    return result;
                                } );

                                //now we have it sorted as ship system types - so, determine which you've currently got selected
                                ShipSystemType selectedType = ShipSystemType.None;
                                // The home fleet's next direct-fire weapon index decides which
                                // entry is highlighted. If no weapon is found at that index,
                                // selectedType stays None and nothing is highlighted.
                                ShipSystem systemType = PlayerShip.GetDirectFireWeaponByIndex( World.Instance.HomeFleet.NextDirectFireWeaponIndex );
                                if ( systemType != null )
                                    selectedType = systemType.TypeData.Type;

                                //then go through and produce the text
                                for ( int i = 0; i < this.workingDPSList.Count; i++ )
                                {
                                    RefPair<ShipSystemType, float> kvPair = this.workingDPSList[i];
                                    // The selected weapon's entry starts in yellow and the others
                                    // in grey. Every entry after the first is preceded by a comma.
                                    if ( selectedType == kvPair.LeftItem )
                                    {
                                        if ( i > 0 )
                                            text += "[#feed7a], ";
                                        else
                                            text += " [#feed7a]";
                                    }
                                    else
                                    {
                                        if ( i > 0 )
                                            text += "[#cccccc], ";
                                        else
                                            text += " [#cccccc]";
                                    }
                                    // The rank is one-based, so the first entry gets 1 plus the
                                    // ordinal suffix that Configuration returns for 1.
                                    text += $"{(i + 1)}{Configuration.GetOrdinalSuffixForNumber( i + 1 )}: ";
                                    // DPS is printed as a rounded, grouped whole number, in a
                                    // brighter green for the selected weapon.
                                    text += kvPair.LeftItem.GetData().Name + ( selectedType == kvPair.LeftItem ? " [#70ff76]" : " [#a0ffa4]" ) + kvPair.RightItem.ToString( "#,##0" );
                                }
                            }
                            // The description and effect list are wrapped together at width 500
                            // and drawn as one block below the earlier lines.
                            R.MeasureAndWordWrapSpriteText( ref text, 500, moreFont, moreFontSize );
                            R.DrawSpriteText( text, left, top, moreFontSize, ColorMath.White, moreFont, DrawIn.ScreenUnits, Layer );
                        }
                    }
                    break;
                }
            // If none of the four debris flags is set, text stays empty and the header draws
            // nothing.
            case TooltipMode.Debris:
                {
                    if ( this.Tooltip_Debris != null )
                    {
                        string text = "";
                        float fontSize = 13;
                        BitmapFontType font = BitmapFontType.ZektonWhiteBoldForParagraphs;

                        if ( this.Tooltip_Debris.TypeData.IsAsteroid )
                            text = Language.Current.GetValue( "DebrisTooltip_Asteroid" );

                        else if ( this.Tooltip_Debris.TypeData.IsIceChunk )
                            text = Language.Current.GetValue( "DebrisTooltip_IceChunk" );

                        else if ( this.Tooltip_Debris.TypeData.IsSpaceJunk )
                            text = Language.Current.GetValue( "DebrisTooltip_SpaceJunk" );

                        else if ( this.Tooltip_Debris.TypeData.IsEscapePod )
                            text = string.Format( Language.Current.GetValue( "DebrisTooltip_EscapePod" ), this.Tooltip_Debris.TypeData.CountOfRelatedRace, this.Tooltip_Debris.TypeData.CountOfRelatedRace == 1 ? this.Tooltip_Debris.TypeData.RelatedRace.GetData().GetName_ForCombatContext() : this.Tooltip_Debris.TypeData.RelatedRace.GetData().GetNamePlural_ForCombatContext() );

                        // Escape pods use the singular race name for a count of exactly 1 and the
                        // plural otherwise.
                        R.DrawSpriteText( text, left + 40, top - 20, 16, ColorMath.White, BitmapFontType.EarthADSmallCaps, DrawIn.ScreenUnits, Layer );

                        // Escape pods show how many turns remain before they disappear, wrapped at
                        // 500. Other debris shows only its radius as a size.
                        if ( this.Tooltip_Debris.TypeData.IsEscapePod )
                        {
                            string escapePodDetails = string.Format( Language.Current.GetValue( "DebrisTooltip_EscapePodDetails" ), this.Tooltip_Debris.TurnsRemainingBeforeDisappear );
                            R.MeasureAndWordWrapSpriteText( ref escapePodDetails, 500, font, fontSize );
                            R.DrawSpriteText( escapePodDetails, left, top, fontSize, ColorMath.White, font, DrawIn.ScreenUnits, Layer );
                        }
                        else
                        {
                            R.DrawSpriteText( string.Format( Language.Current.GetValue( "DebrisTooltip_Size" ), this.Tooltip_Debris.TypeData.Radius ), left, top, fontSize, ColorMath.White, font, DrawIn.ScreenUnits, Layer );
                        }
                    }
                    break;
                }
            case TooltipMode.Shot:
                {
                    if ( this.Tooltip_Shot != null )
                    {
                        // not null
                        string text = "";
                        int lineDistance = 18;
                        float fontSize = 13;
                        BitmapFontType font = BitmapFontType.ZektonWhiteBold;

                        // The header names the system that fired the shot. The relation below
                        // comes from that system's parent ship.
                        text = string.Format( Language.Current.GetValue( "ShotTooltip_Header" ), this.Tooltip_Shot.Origin.TypeData.Name );

                        R.DrawSpriteText( text, left + 40, top - 20, 16, ColorMath.White, BitmapFontType.EarthADSmallCaps, DrawIn.ScreenUnits, Layer );

                        string sideTooltip = "";
                        if ( this.Tooltip_Shot.Origin.ParentShip.Side.GetIsFriendlyTowardsPlayer() )
                        {
                            sideTooltip = Language.Current.GetValue( "ShipTooltip_AlliedShip" );
                        }
                        else if ( this.Tooltip_Shot.Origin.ParentShip.Side.GetIsHostileTowardsPlayer() )
                        {
                            sideTooltip = Language.Current.GetValue( "ShipTooltip_EnemyShip" );
                        }

                        else
                        {
                            sideTooltip = Language.Current.GetValue( "ShipTooltip_NeutralShip" );
                        }

                        // Unlike the ship tooltip, this line uses the race's plural name with no
                        // colour tag.
                        sideTooltip = this.Tooltip_Shot.Origin.ParentShip.Side.Race.GetData().GetNamePlural_ForCombatContext() + "   -   " + sideTooltip;
                        R.DrawSpriteText( sideTooltip, left, top, fontSize, ColorMath.White, font, DrawIn.ScreenUnits, Layer );
                        top += lineDistance;
                        // The shot's attack power is shown exactly as its ToString produces it,
                        // with no number formatting.
                        R.DrawSpriteText( string.Format( Language.Current.GetValue( "ShotTooltip_Power" ), this.Tooltip_Shot.AttackPower.ToString() ), left, top, fontSize, ColorMath.White, font, DrawIn.ScreenUnits, Layer );
                    }
                    break;
                }
            case TooltipMode.Squadron:
                {
                    // The squadron's position in the player ship's list is what
                    // GetIsAlreadyDeployed expects.
                    int squadIndex = World.Instance.CurrentCombat.PlayerShip.Squadrons.IndexOf( this.Tooltip_Squadron );
                    bool squadIsAlreadyDeployed = this.Tooltip_Squadron.GetIsAlreadyDeployed( squadIndex, this.PlayerShip );
                    ShipDesign design = this.Tooltip_Squadron.GetDesignOrNull();
                    string text = string.Format( Language.Current.GetValue( "SquadronTooltip_Name" ), this.Tooltip_Squadron.Type.GetData().Name );
                    int lineDistance = 18;
                    float fontSize = 13;
                    BitmapFontType font = BitmapFontType.ZektonWhiteBold;
                    // The surviving template applies to deployed squadrons and the in-hangar
                    // template to the rest. Both show the current count and the maximum, and only
                    // squadrons still in the hangar also show their deploy tank cost.
                    text += string.Format( Language.Current.GetValue( squadIsAlreadyDeployed ? "SquadronTooltip_Surviving" : "SquadronTooltip_InHangar" ), this.Tooltip_Squadron.CurrentCount, this.Tooltip_Squadron.GetMaximumShipsInSquadron() );
                    if ( !squadIsAlreadyDeployed )
                        text += string.Format( Language.Current.GetValue( "SquadronTooltip_DeployTanks" ), this.Tooltip_Squadron.Type.GetData().DeployTanks );
                    text += "    " + Language.Current.GetValue( "ShipScale_" + this.Tooltip_Squadron.Type.GetData().Scale ); 
                    R.DrawSpriteText( text, left, top, fontSize, ColorMath.White, font, DrawIn.ScreenUnits, Layer );
                    top += lineDistance;

                    // A pilot line appears only when a pilot is assigned and the squadron type
                    // maps that pilot to a modifier with a non-empty name.
                    if ( this.Tooltip_Squadron.PilotType != PilotType.None )
                    {
                        PilotModifierType modifier = this.Tooltip_Squadron.Type.GetData().PilotModifierByPilotType[this.Tooltip_Squadron.PilotType];
                        if ( modifier != PilotModifierType.None && modifier.GetData().Name != "" && modifier.GetData().Name != null )
                        {
                            R.DrawSpriteText( string.Format( Language.Current.GetValue( "ShipTooltip_PilotType" ), this.Tooltip_Squadron.PilotType.GetData().Name, modifier.GetData().Name ), left, top, fontSize, ColorMath.White, font, DrawIn.ScreenUnits, Layer );
                            top += lineDistance;
                        }
                    }

                    BitmapFontType moreFont = BitmapFontType.ZektonWhiteBoldForParagraphsTight;
                    // Click instructions appear only for squadrons still in the hangar, on a
                    // separate line above the tinted description.
                    text = (!squadIsAlreadyDeployed ? Language.Current.GetValue( "SquadronTooltip_ClickInstructions" ) + "\n" : "") + "[#a0ffeb]" + this.Tooltip_Squadron.Type.GetData().DescriptionShort;
                    float moreFontSize = 12.5f;
                    R.MeasureAndWordWrapSpriteText( ref text, 500, moreFont, moreFontSize );
                    R.DrawSpriteText( text, left, top, moreFontSize, ColorMath.White, moreFont, DrawIn.ScreenUnits, Layer );
                    break;
                }
            // The body is drawn only when non-empty, and the header only together with a body. The
            // header is drawn after the body but sits above it.
            case TooltipMode.HUDTooltip:
                {
                    if(Game.Instance.GUIStringToDrawForTooltip != "")
                    {
                        float moreFontSize = 13;
                        BitmapFontType moreFont = BitmapFontType.ZektonWhiteBoldForParagraphsTight;
                        string tooltip = Game.Instance.GUIStringToDrawForTooltip;
                        R.MeasureAndWordWrapSpriteText( ref tooltip, 500, moreFont, moreFontSize );
                        R.DrawSpriteText( tooltip , left, top, moreFontSize, ColorMath.White, moreFont, DrawIn.ScreenUnits, Layer );
                        if( Game.Instance.GUIStringHeaderToDrawForTooltip != "" )
                        {
                            R.DrawSpriteText( Game.Instance.GUIStringHeaderToDrawForTooltip, left + 40, top - 20, 16, ColorMath.White, BitmapFontType.EarthADSmallCaps, DrawIn.ScreenUnits, Layer );
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// The player's side uses the race base name and other sides use the plural combat name. In
    /// combat practice every side, the player's included, is shown as the practice mercenaries
    /// label. Tooltip_Ship must be set before calling.
    /// </summary>
    private string Helper_GetSideNameForTooltip()
    {
        string CombatSideName;
        if ( this.Tooltip_Ship.Side.SideType == CombatSideType.Player )
            CombatSideName = this.Tooltip_Ship.Side.Race.GetData().BaseName;
        else
            CombatSideName = this.Tooltip_Ship.Side.Race.GetData().GetNamePlural_ForCombatContext();
        if ( this.Scenario == ScenarioType.CombatPractice)
            CombatSideName = Language.Current.GetValue( "CombatPracticeMercs" );

        return CombatSideName;
    }

    #region Helpers

    /// <summary>
    /// A null processor returns at once. Otherwise each side runs the processor over its own ships,
    /// in side order.
    /// </summary>
    public void DoForShips( Ship.ProcessorDelegate Processor )
    {
        if ( Processor == null )
            return;

        this.DoForSides( delegate ( CombatSide side )
        {
            side.DoForShips( Processor );
        } );
    }

    /// <summary>
    /// Sides are visited in order. Once a match is found, the callback for later sides returns
    /// immediately, so the first match in side order is kept.
    /// </summary>
    public Ship GetFirstShipMatching( Ship.EvaluatorDelegate Evaluator )
    {
        Ship retVal = null;
        this.DoForSides( delegate ( CombatSide side )
        {
            if ( retVal != null )
                return;

            retVal = side.GetFirstShipMatching( Evaluator );
        } );
        return retVal;
    }

    /// <summary>
    /// Adds up each side's match count. The result is 0 when no ship matches.
    /// </summary>
    public int GetCountOfShipsMatching( Ship.EvaluatorDelegate Evaluator )
    {
        int count = 0;
        this.DoForSides( delegate ( CombatSide side )
        {
            count += side.GetCountOfShipsMatching( Evaluator );
        } );
        return count;
    }

    /// <summary>
    /// Counts through World.Instance.CurrentCombat rather than this instance. A ship is counted
    /// when its design type appears in the given list, and an empty list counts nothing.
    /// </summary>
    public int GetCountOfShipsOfTypes( params ShipType[] RelatedShipTypes)
    {
        return World.Instance.CurrentCombat.GetCountOfShipsMatching( delegate ( Ship ship )
        {
            if ( !RelatedShipTypes.Contains( ship.Design.TypeData.Type ) )
                return false;
            return true;
        } );
    }

    /// <summary>
    /// A ship counts as a turret when its design's TurretWithSeedingFrequency is above zero.
    /// </summary>
    public int GetCountOfTurrets( )
    {
        return World.Instance.CurrentCombat.GetCountOfShipsMatching( delegate ( Ship ship )
        {
            if ( ship.Design.TypeData.TurretWithSeedingFrequency <= 0 )
                return false;
            return true;
        } );
    }
    /// <summary>
    /// This counts ships whose design type is flagged as a defensive goodie.
    /// </summary>
    public int GetCountOfDefensiveGoodies()
    {
        return World.Instance.CurrentCombat.GetCountOfShipsMatching( delegate ( Ship ship )
        {
            if ( !ship.Design.TypeData.IsDefensiveGoodie )
                return false;
            return true;
        } );
    }

    /// <summary>
    /// A null processor returns at once. Otherwise each side runs the processor over its own
    /// flocks.
    /// </summary>
    public void DoForFlocks( Flock.ProcessorDelegate Processor )
    {
        if ( Processor == null )
            return;

        this.DoForSides( delegate ( CombatSide side )
        {
            side.DoForFlocks( Processor );
        } );
    }

    /// <summary>
    /// Debris is not held per side, so this walks the encounter's own DebrisObjects list directly,
    /// reading Count again on each pass.
    /// </summary>
    public void DoForDebris( Debris.ProcessorDelegate Processor )
    {
        if ( Processor == null )
            return;

        for ( int i = 0; i < this.DebrisObjects.Count; i++ )
            Processor( this.DebrisObjects[i] );
    }
    #endregion
}
