/*
 * Draws the combat HUD for the current combat on each call and returns at once when there is no
 * combat. Whether the turn is in attack mode picks the background, which ability slots appear and
 * whether the four attack-mode buttons are added. Every button goes through
 * Helper_AddNonSystemButton with a callback that writes the shared tooltip fields and acts only on
 * an unhandled first left-mouse-down. Callbacks and the ability loop also write shared highlight
 * state: ButtonImageToDrawTwice, ButtonImageToDrawTwiceExtra and SystemBeingHoveredOver. Clicks
 * either queue ability uses or are replayed as key binds through OnKeyDownFirst.
 */
using System;
using UnityEngine;
using System.IO;

public partial class Game {
  public void RenderCombatHUD( UnityRenderer R ) {
    if ( World.Instance.CurrentCombat == null )
      return;

    // Attack mode holds once the current turn's action display timer has run out and movement for
    // the next turn is already set. For example, a timer of 0 with movement set gives attack mode,
    // and a timer of 0.4 does not.
    bool isInAttackMode = World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0
      && World.Instance.CurrentCombat.NextTurn_HasSetMovement;
    // Special abilities are shown only when the game mechanic is enabled and the scenario does not
    // turn them off. In attack mode the attack slots are drawn even when this is false.
    bool renderSpecialAbilities = GameMechanicType.CombatSpecialAbilitiesAndFlagshipCustomization.GetData().GetIsEnabled();
    if ( World.Instance.CurrentCombat.Scenario.GetData().DisablesSpecialAbilities )
      renderSpecialAbilities = false;

    int backgroundX = 3;
    // The background is anchored to the bottom edge, so a 1080-pixel-high screen and a 150-pixel
    // sprite put its top at 930. All three background variants use the height of the base sprite.
    int backgroundY = Instance.ActualHeight - imgBackgroundBase.SpriteHeight;
    if ( isInAttackMode )
      R.DrawImage( imgBackgroundBase_Attack, backgroundX, backgroundY, DrawFrom.UpperLeftScreen, DrawLayer.Combat_MenuBackgroundCenter );
    else if ( renderSpecialAbilities )
      R.DrawImage( imgBackgroundBase, backgroundX, backgroundY, DrawFrom.UpperLeftScreen, DrawLayer.Combat_MenuBackgroundCenter );
    else
      R.DrawImage( imgBackgroundBase_NoAbilities, backgroundX, backgroundY, DrawFrom.UpperLeftScreen, DrawLayer.Combat_MenuBackgroundCenter );
    // The blocking zone is a fixed 711 by 143 area at the bottom left, whichever background was
    // drawn. It is added again on each call.
    AddMouseBlockingZone_ThisFrameOnly( 0, Instance.ActualHeight - 143, 711, 143 );

    // Relations are drawn from the same origin and on the same layer as the background.
    RenderRelations( R, backgroundX, backgroundY, DrawLayer.Combat_MenuBackgroundCenter );

    //menu
    Helper_AddNonSystemButton( R,
      -45, Instance.ActualHeight - 114, 52, 16, 24, 48, imgMenuCombat, ColorMath.White, delegate ( ZenmevelMouseInput input ) {
        // The tooltip is written on every callback, so it shows on hover. The escape menu opens
        // only on the first unhandled left mouse-down.
        Instance.GUIStringHeaderToDrawForTooltip = Language.Current.GetValue( "HUDTooltip_MenuHeader" );
        Instance.GUIStringToDrawForTooltip = GetButtonTooltip_Menu();
        if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
          return true;
        EscapeMenu.Instance.Show();
        return true;
      }, DrawLayer.Combat_ShipSystemButtons );

    // $NEW AUTORESOLVE buttom
    if ( World.Instance.CurrentCombat.Scenario != ScenarioType.CombatPractice ) {
      Helper_AddNonSystemButton( R,
        -20, Instance.ActualHeight - 68, 33, 28, 50, 34, imgAutoResolve, ColorMath.White, delegate ( ZenmevelMouseInput input ) {
          // Auto-resolve is not offered in the combat practice scenario, so this button exists
          // only outside it.
          Instance.GUIStringHeaderToDrawForTooltip = Language.Current.GetValue( "HUDTooltip_AutoResolveHeader" );
          Instance.GUIStringToDrawForTooltip = Language.Current.GetValue( "HUDTooltip_AutoResolve" );
          if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
            return true;

          // get the results
          bool canBeDone;
          // Passing true asks only for a preview, which returns the outcome text and reports
          // through canBeDone whether auto-resolve can be applied.
          string results = World.Instance.CurrentCombat.CalculateAutoResolveResultsNonSim( true, out canBeDone );

          // set up and display the possible outcomes
          if ( canBeDone ) {
            ConfirmPopup.Instance.Show( Language.Current.GetValue( "AutoResolve_Header" ), results,
                  delegate ( bool wasRightClick ) {
                    // Second call with false applies the result; the popup runs this only for its
                    // confirm button.
                    World.Instance.CurrentCombat.CalculateAutoResolveResultsNonSim( false, out canBeDone );
                  }, null,
                  Language.Current.GetValue( "AutoResolve_Yes" ),
                  Language.Current.GetValue( "AutoResolve_No" )
                );
          } else {
            // When auto-resolve cannot be applied, the same results text appears in a plain popup
            // with a different header and no confirm action.
            Popup.Instance.Show( Language.Current.GetValue( "AutoResolve_WouldTakeTooManyTurns_Header" ), results,
                  false, OptOutType.None );
          }
          return true;
        }, DrawLayer.Combat_ShipSystemButtons );
    }

    // The withdraw, pause and ship list buttons sit in a row 68 pixels apart, at x 585, 653 and
    // 721, all 63 pixels above the bottom.
    int defaultDistance = 68;
    int x = 585;
    int y = Instance.ActualHeight - 63;

    if ( World.Instance.CurrentCombat != null ) {
      bool isDisabled = !World.Instance.CurrentCombat.GetMayWithdraw();
      // The image shows disabled first, then active while the player is withdrawing, then the
      // normal state.
      GameImage imgForWithdraw = isDisabled ? imgWithdraw_Disabled : ( World.Instance.CurrentCombat.IsPlayerWithdrawing ? imgWithdraw_Active : imgWithdraw );
      Helper_AddNonSystemButton( R,
        x, y, 42, 20, 44, 30, imgForWithdraw, ColorMath.White, delegate ( ZenmevelMouseInput input ) {
        if ( isDisabled ) {
          //if they are disabled, just show that its disabled
          if ( World.Instance.CurrentCombat.Scenario.GetData().PreventsWithdrawForXTurns >= 1000 )
            Instance.GUIStringToDrawForTooltip = Language.Current.GetValue( "HUDTooltip_CannotWithdrawAtAll" );
          else {
            // The turns left are the scenario limit minus the current turn, so a limit of 5 on
            // turn 2 shows 3.
            int turnsLeft = World.Instance.CurrentCombat.Scenario.GetData().PreventsWithdrawForXTurns - World.Instance.CurrentCombat.CurrentTurn;
            Instance.GUIStringToDrawForTooltip = string.Format( Language.Current.GetValue( "HUDTooltip_CannotWithdraw" ), turnsLeft );
          }
        } else {
          // While a withdrawal is already under way, clicking does nothing and only the tooltip
          // changes.
          if ( World.Instance.CurrentCombat.IsPlayerWithdrawing ) {
            //they are already attempting to withdraw
            Instance.GUIStringToDrawForTooltip = Language.Current.GetValue( "HUDTooltip_AlreadyWithdrawing" );
          } else {
            //they are allowed to withdraw, so toggle on click
            if ( input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
              Instance.DoWithdrawButtonLogic();
            else {
              Instance.GUIStringToDrawForTooltip = Language.Current.GetValue( "HUDTooltip_Withdraw" );
            }
          }
        }
        return true;
      }, DrawLayer.Combat_ShipSystemButtons );
    }

    //===================
    // PAUSE BUTTON
    //-------------------
    int x_pause = x + defaultDistance;
    int y_pause = y;
    // The pause image reflects whether the simulation is paused when this frame is drawn.
    GameImage imgForPause = World.Instance.IsSimulationPaused ? imgPause_Actve : imgPause;
    Helper_AddNonSystemButton( R,
      x_pause, y_pause, 42, 20, 44, 30, imgForPause, ColorMath.White, delegate ( ZenmevelMouseInput input ) {
        Instance.GUIStringToDrawForTooltip = GetButtonTooltip_Pause( false );
        if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
          return true;
        Instance.DoPauseButtonLogic();
        return true;
      }, DrawLayer.Combat_ShipSystemButtons );

    // ===================
    // SHIP LIST BUTTON
    //-------------------
    if ( World.Instance.CurrentCombat != null ) {
      int x_shipList = x_pause + defaultDistance;
      int y_shipList = y;
      Helper_AddNonSystemButton( R,
        x_shipList, y_shipList, 42, 20, 44, 30, imgShipList, ColorMath.White, delegate ( ZenmevelMouseInput input ) {
          Instance.GUIStringHeaderToDrawForTooltip = Language.Current.GetValue( "HUDHeader_ShipList" );
          // The tooltip is the formatted hotkey line for the detailed ship stats bind, then a
          // newline, then the ship list description.
          Instance.GUIStringToDrawForTooltip = string.Format( Language.Current.GetValue( "HUDTooltip_HotKey" ), Instance.GameSettings.GetHumanReadableBindingDescription( KeyBind.ShowShipDetailedStats ) ) + "\n" + Language.Current.GetValue( "HUDTooltip_ShipList" );
          if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
            return true;
          ShipTypeDetailsWindow.Instance.Show();
          return true;
        }, DrawLayer.Combat_ShipSystemButtons );
    }

    // ==================================================
    // SHIP ACTIVE SPECIAL ABILITIES AND ATTACK MODES
    //--------------------------------------------------
    SystemBeingHoveredOver = null;
    // SystemBeingHoveredOver has just been cleared, so it stays null this frame unless a hovered
    // ability callback below sets it.
    if ( World.Instance.CurrentCombat != null && ( isInAttackMode || renderSpecialAbilities ) ) {
      int specialX = 632;
      int specialTempY = Instance.ActualHeight - 114;
      // Attack mode shows slots 0 to 2 and ability mode shows slots 3 to 8, since loopPast is
      // exclusive.
      int loopStart = isInAttackMode ? 0 : 3;
      int loopPast = isInAttackMode ? 3 : 9;
      // Empty slots still move specialX on by 62, so each slot keeps a fixed position, such as 632
      // for the first slot drawn and 694 for the next.
      for ( int i = loopStart; i < loopPast; i++ ) {
        ShipSystem system = World.Instance.CurrentCombat.PlayerShip.GetNthSpecialAbility( i );
        if ( system != null ) {
          int iForTooltip = i;
          // Drone bays count remaining drones and other systems count ammunition.
          int ammoRemaining = system.TypeData.Category == ShipSystemCategory.DroneBay ? system.GetCurrentDronesRemaining() : system.GetCurrentAmmunition();
          float chargeTimeRemaining = 0;
          // The remaining charge is set only while a shot is still charging. For example, a charge
          // time of 8 with 5.5 seconds spent leaves 2.5, and otherwise it stays 0.
          if ( system.GetWeaponChargeTime() > 0 && system.SecondsSpentChargingThisShot < system.GetWeaponChargeTime() ) {
            chargeTimeRemaining = system.GetWeaponChargeTime() - system.SecondsSpentChargingThisShot;
          }
          // Direct-fire weapons count as not using ammo, so running out never greys them or blocks
          // the hover highlight.
          bool weaponUsesAmmo = !( system.TypeData.FlagshipAbilityType == PlayerFlagshipAbilityType.DirectFireWeapon );

          bool isGenerallyDisabled = false;
          // Any result from the fire check other than Success greys the button out, whatever the
          // ammo or charge state.
          if ( system.GetCanBeFired( null, true ) != AbilityUseResultType.Success )
            isGenerallyDisabled = true;


          // An ammo value of -1 marks a system that is not valid for this scenario. It fails every
          // ammo-above-zero check and shows the disabled label further down.
          if ( !system.GetIsValidForThisScenario() )
            ammoRemaining = -1;

          // Direct-fire weapons hide their charge timer. The one whose slot index equals the
          // fleet's next direct-fire index gets the persistent extra highlight.
          if ( system.TypeData.FlagshipAbilityType == PlayerFlagshipAbilityType.DirectFireWeapon ) {
            chargeTimeRemaining = 0; //targeting weapons hide their timer, because they never have one and it's just confusing for the player
            if ( World.Instance.HomeFleet.NextDirectFireWeaponIndex == i )
              ButtonImageToDrawTwiceExtra = system.TypeData.SpecialAbilityIcon;
          }

          Helper_AddNonSystemButton( R,
            specialX, specialTempY, 10, 10, 38, 38, system.TypeData.SpecialAbilityIcon,
            isGenerallyDisabled ? ColorMath.Gray : ( weaponUsesAmmo && ammoRemaining <= 0 ) ? ColorMath.DarkerGray : chargeTimeRemaining > 0 ? ColorMath.LightGray : ColorMath.White,
            delegate ( ZenmevelMouseInput input ) {
              // The hover highlight is drawn only when the ability could be used right now.
              if ( ( ammoRemaining > 0 || !weaponUsesAmmo ) && chargeTimeRemaining <= 0 && !isGenerallyDisabled )
                ButtonImageToDrawTwice = system.TypeData.SpecialAbilityIcon;
              string tooltipHeader = "";
              // The temporary buffer is released in the finally block, so it is returned even if
              // building the tooltip throws.
              ZenmevelCharacterBuffer buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
              try {
                KeyBind kb;
                // The slot index maps to its hotkey bind, and the default case covers slot 8.
                switch ( iForTooltip ) {
                  case 0:
                    kb = KeyBind.UseSpecialAbility1_UKB1;
                    break;
                  case 1:
                    kb = KeyBind.UseSpecialAbility2_UKB1;
                    break;
                  case 2:
                    kb = KeyBind.UseSpecialAbility3_UKB1;
                    break;
                  case 3:
                    kb = KeyBind.UseSpecialAbility4_UKB1;
                    break;
                  case 4:
                    kb = KeyBind.UseSpecialAbility5_UKB1;
                    break;
                  case 5:
                    kb = KeyBind.UseSpecialAbility6_UKB1;
                    break;
                  case 6:
                    kb = KeyBind.UseSpecialAbility7;
                    break;
                  case 7:
                    kb = KeyBind.UseSpecialAbility8_UKB1;
                    break;
                  default:
                    kb = KeyBind.UseSpecialAbility9_UKB1;
                    break;
                }

                // The maximum shown is the drone capacity for drone bays and the maximum
                // ammunition for other systems.
                int maxAmmo = system.TypeData.Category == ShipSystemCategory.DroneBay ? system.TypeData.MaxDroneCapacity : system.GetMaxAmmunition();

                // With zero ammo the charge text is left empty. Otherwise it has one decimal, so
                // 2.5 shows "2.5" and no charge shows "0.0".
                string ammoDesc = ammoRemaining == 0 ? "" : chargeTimeRemaining.ToString( "0.0" );
                // The prefix appears only outside attack mode, and the name is coloured and
                // followed by five spaces and the formatted hotkey.
                tooltipHeader
                  = ( isInAttackMode ? "" : Language.Current.GetValue( "HUDTooltip_SpecialAbilityPrefix" ) ) + "[#00eddf]" + system.TypeData.Name + "     " + string.Format( Language.Current.GetValue( "HUDTooltip_HotKey" ), Instance.GameSettings.GetHumanReadableBindingDescription( kb ) );
                // A non-negative value means a replacement is pending, and 1000 or more uses the
                // no-replacement text. A negative value falls through to the normal ammo or weapon
                // description.
                int timeUntilReplacement = system.GetCurrentTurnsUntilSpecialAbilityReplacement( iForTooltip );
                if ( timeUntilReplacement >= 0 ) {
                  if ( timeUntilReplacement >= 1000 )
                    buffer.Add( Language.Current.GetValue( "HUDTooltip_SpecialAbilityReplacementNo" ) );
                  else
                    buffer.Add( string.Format( Language.Current.GetValue( "HUDTooltip_SpecialAbilityReplacementYes" ), timeUntilReplacement ) );
                } else {
                  if ( system.TypeData.FlagshipAbilityType == PlayerFlagshipAbilityType.DirectFireWeapon ) {
                    // The DPS passes whether the turn timer has run out as its last flag, and the
                    // damage type label key is built from the enum name.
                    buffer.Add( string.Format( Language.Current.GetValue( "HUDTooltip_SpecialAbilityWeapon" ), system.TypeData.GetDPS( null, null, PilotType.None, null, true, World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0 ).ToString( "#,##0" ), Language.Current.GetValue( "DamageType_Name_" + system.TypeData.DamageType.ToString() ) ) );
                  } else {
                    // The arguments are current ammo, maximum ammo, remaining charge text and
                    // total charge time rounded to whole seconds.
                    buffer.Add( string.Format( Language.Current.GetValue( "HUDTooltip_SpecialAbility" ), ammoRemaining, maxAmmo, ammoDesc, system.GetWeaponChargeTime().ToString( "0" ) ) );
                  }
                  // Only the Weapon category adds attack power, using the same timer-has-run-out
                  // flag as the DPS line.
                  if ( system.TypeData.Category == ShipSystemCategory.Weapon )
                    buffer.Add( " " ).Add( string.Format( Language.Current.GetValue( "HUDTooltip_SpecialAbilityAttack" ), system.GetAttackPower( World.Instance.CurrentCombat.TimeRemainingInCurrentTurnActionDisplayBeforeNextTurn <= 0 ).ToString( "#,##0" ) ) );
                  // The description is placed on a new line after a white colour tag.
                  buffer.Add( "\n[#ffffff]" ).Add( system.TypeData.SpecialAbilityDescription );
                }
                Instance.GUIStringHeaderToDrawForTooltip = tooltipHeader;
                Instance.GUIStringToDrawForTooltip = buffer.ToString();
              } finally {
                ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
              }
              // The hovered system is recorded before the click check, so hovering alone sets it.
              SystemBeingHoveredOver = system;
              if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
                return true;

              // The queued use carries the system's index in the ship's Systems list, but
              // player-directed weapons use their direct-fire weapon index instead.
              int playerSystemArrayIndex = World.Instance.CurrentCombat.PlayerShip.Systems.IndexOf( system );
              AbilityType abilityType = AbilityType.None;
              switch ( system.TypeData.Category ) {
                case ShipSystemCategory.Weapon:
                  abilityType = AbilityType.AuthorizeWeaponToFire;
                  break;
                case ShipSystemCategory.DirectUseSystem:
                  abilityType = AbilityType.UseDirectUseSystem;
                  break;
                case ShipSystemCategory.PlayerDirectedWeapon:
                  abilityType = AbilityType.SwitchPlayerDirectedWeapon;
                  playerSystemArrayIndex = World.Instance.CurrentCombat.PlayerShip.GetIndexOfDirectFireWeapon( system );
                  break;
                case ShipSystemCategory.DroneBay:
                  abilityType = AbilityType.DeployDrone;
                  break;
              }
              // Categories with no mapped ability queue nothing, and the callback returns false
              // instead of true.
              if ( abilityType == AbilityType.None )
                return false;
              QueuedAbilityUse use = QueuedAbilityUse.Create( abilityType );
              // The target index travels in OriginPoint.X of the queued use.
              use.OriginPoint.X = playerSystemArrayIndex;
              Instance.QueueAbilityUse( use );
              return true;
            }, DrawLayer.Combat_ShipSystemButtons );

          // During the replacement fade the icon is drawn again at a scale of 1 plus three times
          // the remaining time, so 0.5 gives 2.5.
          if ( system.NonSimReplacementFadeInTime > 0 ) {
            Helper_DrawScaledRectForSystemButton( R, specialX, specialTempY, 10, 10, 38, 38, system.TypeData.SpecialAbilityIcon,
              ColorMath.White, -1, DrawLayer.Combat_ShipSystemButtons, 1 + ( system.NonSimReplacementFadeInTime * 3 ), 3 );
            // The fade speeds up as it nears zero. For example, at 0.25 the speed is 3, and a
            // delta of 0.016 takes off 0.048. At 0.8 and above the speed stays 1.
            float speed = 1;
            if ( system.NonSimReplacementFadeInTime < 0.05f )
              speed = 6;
            else if ( system.NonSimReplacementFadeInTime < 0.1f )
              speed = 5;
            else if ( system.NonSimReplacementFadeInTime < 0.2f )
              speed = 4;
            else if ( system.NonSimReplacementFadeInTime < 0.3f )
              speed = 3;
            else if ( system.NonSimReplacementFadeInTime < 0.4f )
              speed = 2;
            else if ( system.NonSimReplacementFadeInTime < 0.5f )
              speed = 1.5f;
            else if ( system.NonSimReplacementFadeInTime < 0.6f )
              speed = 1.3f;
            else if ( system.NonSimReplacementFadeInTime < 0.7f )
              speed = 1.2f;
            else if ( system.NonSimReplacementFadeInTime < 0.8f )
              speed = 1.1f;
            // The countdown runs inside drawing, so it advances only while this slot is being
            // rendered.
            system.NonSimReplacementFadeInTime -= Instance.GameDeltaTime * speed;
          }

          if ( system.TypeData.FlagshipAbilityType == PlayerFlagshipAbilityType.DirectFireWeapon ) {
            // The weapons-mode fade scales the icon to 1 plus half the remaining time, and this
            // code does not count it down.
            if ( World.Instance.CurrentCombat.NonSimWeaponsModeFadeInTime > 0 ) {
              Helper_DrawScaledRectForSystemButton( R, specialX, specialTempY, 10, 10, 38, 38, system.TypeData.SpecialAbilityIcon,
                ColorMath.White, -1, DrawLayer.Combat_ShipSystemButtons, 1 + ( World.Instance.CurrentCombat.NonSimWeaponsModeFadeInTime * .5f ), 3 );
            }
          }

          string extraText = "";
          Color extraColor = ColorMath.White;
          if ( system.TypeData.FlagshipAbilityType == PlayerFlagshipAbilityType.DirectFireWeapon ) {
            // The active label compares the fleet index with the weapon's direct-fire index, not
            // the slot index used above.
            if ( World.Instance.HomeFleet.NextDirectFireWeaponIndex == system.ParentShip.GetIndexOfDirectFireWeapon( system ) )
              extraText = Language.Current.GetValue( "HUD_Active" );
          } else {
            // Other abilities show one label in this order: disabled when ammo is -1, then
            // recharge time when charging with ammo left, and otherwise the ammo count, shown in
            // red at zero.
            if ( ammoRemaining < 0 )
              extraText = Language.Current.GetValue( "HUD_Disabled" );
            else if ( chargeTimeRemaining > 0 && ammoRemaining > 0 ) {
              extraText = string.Format( Language.Current.GetValue( "HUD_Recharge" ), chargeTimeRemaining.ToString( "0.0" ) );
            } else {
              extraText = string.Format( Language.Current.GetValue( "HUD_Ammo" ), ammoRemaining );
              if ( ammoRemaining <= 0 )
                extraColor = ColorMath.Red;
            }
          }
          // The label is drawn 4 pixels right of and 52 pixels below the slot origin, and only
          // when it is not empty.
          if ( extraText != "" )
            ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( ( specialX + 4 ), ( specialTempY + 52 ), extraText, BitmapFontType.UnispaceColoredSmall, 12f, false, false, extraColor, DrawLayer.Combat_ShipSystemButtons );
        }
        specialX += 62;
      }
    }
    //--------------------------------------------------

    if ( isInAttackMode ) {
      // The four attack-mode buttons sit 60 pixels apart at x 197, 257, 317 and 377, and 191
      // pixels above the bottom.
      int x_attack = 197;
      int y_attack = Instance.ActualHeight - 165 - 26;
      int distance_attack = 60;
      GameImage imgForAttack_AutoFire = imgAttack_AutoFire;
      // The button for the currently chosen attack mode gets the persistent extra highlight.
      if ( World.Instance.CurrentCombat.NextTurn_PlayerAttackMode == PlayerAttackMode.Autofire )
        ButtonImageToDrawTwiceExtra = imgForAttack_AutoFire;
      Helper_AddNonSystemButton( R,
        x_attack, y_attack, 4, 4, 40, 40, imgForAttack_AutoFire, ColorMath.White, delegate ( ZenmevelMouseInput input ) {
          // Hovering highlights the button and asks the combat for that mode's tooltip. A click is
          // replayed as the mode's key bind with the mouse as source, so mouse and keyboard share
          // one path.
          ButtonImageToDrawTwice = imgForAttack_AutoFire;
          World.Instance.CurrentCombat.ShowTooltipForAttackMode( PlayerAttackMode.Autofire );
          if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
            return true;
          OnKeyDownFirst( KeyBind.PlayerAttackMode_Autofire_Combat_UKB1, InputSource.Mouse );
          return true;
        }, DrawLayer.Combat_ShipSystemButtons );
      if ( World.Instance.CurrentCombat.NonSimWeaponsModeFadeInTime > 0 ) {
        Helper_DrawScaledRectForSystemButton( R, x_attack, y_attack, 4, 4, 40, 40, imgForAttack_AutoFire,
          ColorMath.White, -1, DrawLayer.Combat_ShipSystemButtons, 1 + ( World.Instance.CurrentCombat.NonSimWeaponsModeFadeInTime * .5f ), 3 );
      }

      x_attack += distance_attack;
      GameImage imgForAttack_TargetShip = imgAttack_TargetShip;
      if ( World.Instance.CurrentCombat.NextTurn_PlayerAttackMode == PlayerAttackMode.SelectedTargets )
        ButtonImageToDrawTwiceExtra = imgForAttack_TargetShip;
      Helper_AddNonSystemButton( R,
        x_attack, y_attack, 4, 4, 40, 40, imgForAttack_TargetShip, ColorMath.White, delegate ( ZenmevelMouseInput input ) {
          ButtonImageToDrawTwice = imgForAttack_TargetShip;
          World.Instance.CurrentCombat.ShowTooltipForAttackMode( PlayerAttackMode.SelectedTargets );
          if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
            return true;
          OnKeyDownFirst( KeyBind.PlayerAttackMode_SelectedTargets_Combat_UKB1, InputSource.Mouse );
          return true;
        }, DrawLayer.Combat_ShipSystemButtons );
      if ( World.Instance.CurrentCombat.NonSimWeaponsModeFadeInTime > 0 ) {
        Helper_DrawScaledRectForSystemButton( R, x_attack, y_attack, 4, 4, 40, 40, imgForAttack_TargetShip,
          ColorMath.White, -1, DrawLayer.Combat_ShipSystemButtons, 1 + ( World.Instance.CurrentCombat.NonSimWeaponsModeFadeInTime * .5f ), 3 );
      }

      x_attack += distance_attack;
      GameImage imgForAttack_TargetPoint = imgAttack_TargetPoint;
      if ( World.Instance.CurrentCombat.NextTurn_PlayerAttackMode == PlayerAttackMode.TargetPoint )
        ButtonImageToDrawTwiceExtra = imgForAttack_TargetPoint;
      Helper_AddNonSystemButton( R,
        x_attack, y_attack, 4, 4, 40, 40, imgForAttack_TargetPoint, ColorMath.White, delegate ( ZenmevelMouseInput input ) {
          ButtonImageToDrawTwice = imgForAttack_TargetPoint;
          World.Instance.CurrentCombat.ShowTooltipForAttackMode( PlayerAttackMode.TargetPoint );
          if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
            return true;
          OnKeyDownFirst( KeyBind.PlayerAttackMode_TargetPoint_Combat_UKB1, InputSource.Mouse );
          return true;
        }, DrawLayer.Combat_ShipSystemButtons );
      if ( World.Instance.CurrentCombat.NonSimWeaponsModeFadeInTime > 0 ) {
        Helper_DrawScaledRectForSystemButton( R, x_attack, y_attack, 4, 4, 40, 40, imgForAttack_TargetPoint,
          ColorMath.White, -1, DrawLayer.Combat_ShipSystemButtons, 1 + ( World.Instance.CurrentCombat.NonSimWeaponsModeFadeInTime * .5f ), 3 );
      }

      x_attack += distance_attack;
      GameImage imgForAttack_HoldFire = imgAttack_HoldFire;
      if ( World.Instance.CurrentCombat.NextTurn_PlayerAttackMode == PlayerAttackMode.HoldFire )
        ButtonImageToDrawTwiceExtra = imgForAttack_HoldFire;
      Helper_AddNonSystemButton( R,
        x_attack, y_attack, 4, 4, 40, 40, imgForAttack_HoldFire, ColorMath.White, delegate ( ZenmevelMouseInput input ) {
          ButtonImageToDrawTwice = imgForAttack_HoldFire;
          World.Instance.CurrentCombat.ShowTooltipForAttackMode( PlayerAttackMode.HoldFire );
          if ( !input.RawZoneOnly_IsUnhandledLeftMouseDownFirstEvent )
            return true;
          // Hold fire is routed through the skip movement or attack bind, not a dedicated
          // attack-mode bind.
          OnKeyDownFirst( KeyBind.SkipMovementOrAttack_Combat, InputSource.Mouse );
          return true;
        }, DrawLayer.Combat_ShipSystemButtons );
      if ( World.Instance.CurrentCombat.NonSimWeaponsModeFadeInTime > 0 ) {
        Helper_DrawScaledRectForSystemButton( R, x_attack, y_attack, 4, 4, 40, 40, imgForAttack_HoldFire,
          ColorMath.White, -1, DrawLayer.Combat_ShipSystemButtons, 1 + ( World.Instance.CurrentCombat.NonSimWeaponsModeFadeInTime * .5f ), 3 );
      }
    }
  }
}
