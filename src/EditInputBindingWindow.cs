/*
 * Edits one input binding in place, in a single shared window. Show stores the binding and swaps
 * visibility with the bindings list. SubclassPreShow then builds the controls and snapshots every
 * field of the binding for Cancel. Each change button either starts a capture by pointing the
 * game-wide CurrentMapping and CurrentMappingType at this binding and slot, or ends its own active
 * capture, and a right click also clears that slot. FinishMappingSelection clears the shared
 * capture state and rebuilds the controls, while SubclassPreRender refreshes every label from the
 * binding each frame. Save writes the settings to disk, Cancel restores the snapshot, and both
 * return to the bindings list.
 */
using System;
using System.Linq;
using UnityEngine;

public class EditInputBindingWindow : AbstractZenmevelWindow
{
    #region Variables

    /// <summary>
    /// The binding is changed directly, not through a copy, which is why the temporary fields
    /// exist. Show sets it, and SetUpControls, SubclassPreShow and SubclassPreRender dereference it
    /// without a null check, so it must be set before the window is drawn.
    /// </summary>
    public InputBindings.InputKeyBinding bindingToEdit = null;

    /// <summary>
    /// The control fields below are replaced every time SetUpControls rebuilds the window content.
    /// </summary>
    private ZenmevelLabel bindingNameLabel = null;
    private ZenmevelLabel bindingDescriptionLabel = null;
    private ZenmevelButton primaryKeyboardChangeButton = null;
    private ZenmevelButton alternateKeyboardChangeButton = null;
    /// <summary>
    /// The two modifier buttons exist only for UtilityAnytime bindings and are null otherwise, so
    /// SubclassPreRender checks them before use.
    /// </summary>
    private ZenmevelButton keybordModifier1ChangeButton = null;
    private ZenmevelButton keybordModifier2ChangeButton = null;
    private ZenmevelButton mouseChangeButton = null;
    /// <summary>
    /// Only one of the joystick button and the axis button is built, chosen by whether the binding
    /// had an axis when the controls were last rebuilt.
    /// </summary>
    private ZenmevelButton joystickChangeButton = null;
    private ZenmevelButton axisChangeButton = null;
    private ZenmevelHorizontalSlider<int> axisNoiseCancelingIndexSlider = null;
    private ZenmevelLabel changingMessageLabel = null;

    #endregion

    #region temporary SaveVariables
    /// <summary>
    /// Snapshot of the binding taken in SubclassPreShow and written back by the Cancel button.
    /// </summary>
    KeyCode temporaryKeyboardModifier1 = KeyCode.None;
    KeyCode temporaryKeyboardModifier2 = KeyCode.None;
    KeyCode temporaryPrimaryKey = KeyCode.None;
    KeyCode temporaryAlternateKey = KeyCode.None;
    KeyCode temporaryMouseKey = KeyCode.None;
    KeyCode temporaryJoystickKey = KeyCode.None;
    CustomAxis temporaryAxis = CustomAxis.None;
    int temporaryAxisNoiseCancelingIndex = 0;
    #endregion

    /// <summary>
    /// Time the last capture ended. The mouse button ignores clicks within 500 ms of it: if a
    /// capture ends at t=0, a click at 300 ms does nothing and a click at 600 ms starts a mouse
    /// capture.
    /// </summary>
    DateTime LastMappingEnded = DateTime.Now;

    /// <summary>
    /// Private, so the static Instance is the only window of this type.
    /// </summary>
    private EditInputBindingWindow()
    {
        this.AllowsDragging = false;
        this.SuppressesGameHUD = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
    }

    /// <summary>
    /// Clears and rebuilds the whole layout so the rows match the binding's current state. It runs
    /// on every show and again after every finished capture, because the modifier and
    /// joystick-or-axis rows depend on the binding.
    /// </summary>
    private void SetUpControls()
    {
        this.ClearAndResetWindowContent();

        this.ToolbarText = Language.Current.GetValue("WindowHeader_EditInputBinding");

        this.bindingNameLabel = this.AddLabel(700, 20, "", BitmapFontType.ZektonWhiteBold, 14);
        this.bindingNameLabel.InnerColor = ColorMath.LightYellow;
        this.bindingDescriptionLabel = this.AddLabel(700, 180, "", BitmapFontType.ZektonWhiteBold, 12);

        this.AddLabel(20, 30, "");
        this.BeginRow();
        this.AddLabel(200, 20, Language.Current.GetValue("EditInputBinding_PrimaryKey"), BitmapFontType.ZektonWhiteBold, 14);
        // The first click makes this binding's Keyboard1 slot the active capture. A second click
        // while that capture is active ends it, and if that click is a right click it first sets
        // the key to None. Bindings with PreventNonMouseBinding ignore the button entirely.
        this.primaryKeyboardChangeButton = this.AddButton(200, 26, "", delegate(bool unused)
        {
            if (this.bindingToEdit == null || this.bindingToEdit.PreventNonMouseBinding) return;
            if (Game.Instance.GameSettings.Bindings.CurrentMapping == this.bindingToEdit && Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.Keyboard1)
            {
                if (ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right)
                {
                    this.bindingToEdit.KeyboardKey1 = KeyCode.None;
                }
                this.FinishMappingSelection();
            }
            else
            {
                Game.Instance.GameSettings.Bindings.CurrentMapping = this.bindingToEdit;
                Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.Keyboard1;
            }
        });
        this.EndRow();
        this.BeginRow();
        this.AddLabel(200, 20, Language.Current.GetValue("EditInputBinding_AlternateKey"), BitmapFontType.ZektonWhiteBold, 14);
        // Same toggle as the primary key, applied to the Keyboard2 slot and KeyboardKey2.
        this.alternateKeyboardChangeButton = this.AddButton(200, 26, "", delegate(bool unused)
        {
            if (this.bindingToEdit == null || this.bindingToEdit.PreventNonMouseBinding) return;
            if (Game.Instance.GameSettings.Bindings.CurrentMapping == this.bindingToEdit && Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.Keyboard2)
            {
                if (ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right)
                {
                    this.bindingToEdit.KeyboardKey2 = KeyCode.None;
                }
                this.FinishMappingSelection();
            }
            else
            {
                Game.Instance.GameSettings.Bindings.CurrentMapping = this.bindingToEdit;
                Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.Keyboard2;
            }
        });
        this.EndRow();


        // Modifier rows are offered only to bindings in the UtilityAnytime context.
        if (this.bindingToEdit.InputContext == InputContext.UtilityAnytime)
        {
            this.BeginRow();
            this.AddLabel(200, 20, Language.Current.GetValue("EditInputBinding_Modifier1"), BitmapFontType.ZektonWhiteBold, 14);
            // Same toggle as the primary key, applied to KeyboardModifierKey1. A right click only
            // clears the slot when it ends an active capture.
            this.keybordModifier1ChangeButton = this.AddButton(200, 26, "", delegate(bool unused)
            {
                if (this.bindingToEdit == null || this.bindingToEdit.PreventNonMouseBinding) return;
                if (Game.Instance.GameSettings.Bindings.CurrentMapping == this.bindingToEdit && Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.KeyboardModifier1)
                {
                    if (ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right)
                        this.bindingToEdit.KeyboardModifierKey1 = KeyCode.None;
                    this.FinishMappingSelection();
                }
                else
                {
                    Game.Instance.GameSettings.Bindings.CurrentMapping = this.bindingToEdit;
                    Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.KeyboardModifier1;
                }
            });
            this.EndRow();
            this.BeginRow();
            this.AddLabel(200, 20, Language.Current.GetValue("EditInputBinding_Modifier2"), BitmapFontType.ZektonWhiteBold, 14);
            // Same toggle as the primary key, applied to KeyboardModifierKey2.
            this.keybordModifier2ChangeButton = this.AddButton(200, 26, "", delegate(bool unused)
            {
                if (this.bindingToEdit == null || this.bindingToEdit.PreventNonMouseBinding) return;
                if (Game.Instance.GameSettings.Bindings.CurrentMapping == this.bindingToEdit && Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.KeyboardModifier2)
                {
                    if (ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right)
                    {
                        this.bindingToEdit.KeyboardModifierKey2 = KeyCode.None;
                    }
                    this.FinishMappingSelection();
                }
                else
                {
                    Game.Instance.GameSettings.Bindings.CurrentMapping = this.bindingToEdit;
                    Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.KeyboardModifier2;
                }
            });
            this.EndRow();
        }
        else
        {
            // Needed because the fields outlive a rebuild, and the buttons from an earlier build
            // would otherwise still be updated in SubclassPreRender.
            keybordModifier1ChangeButton = null;
            keybordModifier2ChangeButton = null;
        }

        this.BeginRow();
        this.AddLabel(200, 20, Language.Current.GetValue("EditInputBinding_MouseKey"), BitmapFontType.ZektonWhiteBold, 14);
        // Unlike the other buttons, this one is blocked by PreventMouseBinding and has no
        // right-click clear. Starting a capture also passes through the 500 ms gate on
        // LastMappingEnded.
        this.mouseChangeButton = this.AddButton(200, 26, "", delegate (bool unused)
        {
            if (this.bindingToEdit == null || this.bindingToEdit.PreventMouseBinding) return;
            if (Game.Instance.GameSettings.Bindings.CurrentMapping == this.bindingToEdit && Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.Mouse)
            {
                this.FinishMappingSelection();
            }
            else if ((DateTime.Now - this.LastMappingEnded).TotalMilliseconds > 500)
            {
                Game.Instance.GameSettings.Bindings.CurrentMapping = this.bindingToEdit;
                Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.Mouse;
            }
        });
        this.EndRow();
        // Chooses between the joystick row and the axis row. A right click that ends an axis
        // capture sets Axis to None, and the rebuild in FinishMappingSelection then shows the
        // joystick row instead.
        if (this.bindingToEdit.Axis == CustomAxis.None)
        {
            this.BeginRow();
            this.AddLabel(200, 20, Language.Current.GetValue("EditInputBinding_JoystickKey"), BitmapFontType.ZektonWhiteBold, 14);
            // Right click clears both the joystick key and the axis, since both share the
            // JoystickOrAxis slot.
            this.joystickChangeButton = this.AddButton(200, 26, "", delegate (bool unused)
            {
                if (this.bindingToEdit == null || this.bindingToEdit.PreventNonMouseBinding) return;
                if (Game.Instance.GameSettings.Bindings.CurrentMapping == this.bindingToEdit && Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.JoystickOrAxis)
                {
                    if (ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right)
                    {
                        this.bindingToEdit.JoystickKey = KeyCode.None;
                        this.bindingToEdit.Axis = CustomAxis.None;
                    }
                    this.FinishMappingSelection();
                }
                else
                {
                    Game.Instance.GameSettings.Bindings.CurrentMapping = this.bindingToEdit;
                    Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.JoystickOrAxis;
                }
            });
            this.EndRow();
        }
        else
        {
            this.BeginRow();
            this.AddLabel(200, 20, Language.Current.GetValue("EditInputBinding_Axis"), BitmapFontType.ZektonWhiteBold, 14);
            // Same toggle and clearing as the joystick button, shown while the binding has an
            // axis.
            this.axisChangeButton = this.AddButton(200, 26, "", delegate(bool unused) 
            {
                if (this.bindingToEdit == null || this.bindingToEdit.PreventNonMouseBinding) return;
                if (Game.Instance.GameSettings.Bindings.CurrentMapping == this.bindingToEdit && Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.JoystickOrAxis)
                {
                    if (ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right)
                    {
                        this.bindingToEdit.JoystickKey = KeyCode.None;
                        this.bindingToEdit.Axis = CustomAxis.None;
                    }
                    this.FinishMappingSelection();
                }
                else
                {
                    Game.Instance.GameSettings.Bindings.CurrentMapping = this.bindingToEdit;
                    Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.JoystickOrAxis;
                }
            });
            this.EndRow();
            this.BeginRow();
            this.AddLabel(200, 20, Language.Current.GetValue("EditInputBinding_AxisNoiseCanceling"), BitmapFontType.ZektonWhiteBold, 14);
            // Slider items are the indexes 0 to 19. The display delegate shows each index times
            // 0.05, so index 10 is labelled 0.5.
            int[] axisIndizes = new int[20];
            for(int i = 0; i < axisIndizes.Length; i++)
                axisIndizes[i] = i;
            // Moving the slider writes AxisNoiseCancelingIndex straight into the binding, so
            // Cancel restores it from the snapshot like the other fields.
            this.axisNoiseCancelingIndexSlider = this.AddHorizontalSlider<int>(300, 20, 50, axisIndizes, delegate(int value) 
            {
                if (this.bindingToEdit != null)
                    this.bindingToEdit.AxisNoiseCancelingIndex = value;
            }, delegate(int value) { return (value * 0.05f).ToString(); }
            );
            this.axisNoiseCancelingIndexSlider.SetMouseoverDelegate(delegate 
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("EditInputBinding_AxisNoiseCanceling_Tooltip"), TooltipLinePriorityType.Normal);
            });
            this.EndRow();
        }   
        this.AddLabel(20, 30, "");
        // Holds the prompt shown while a capture is active. Its visibility and text are set each
        // frame in SubclassPreRender.
        this.changingMessageLabel = this.AddLabel(350, 50, "");
        this.AddLabel(20, 30, "");
        this.BeginRow();
        this.AddButton(150, 26, Language.Current.GetValue("Cancel"), delegate(bool unused)
        {
            // Ends any active capture first, so the shared mapping state no longer points at this
            // binding, and only then copies every snapshot field back. If the binding forbids
            // mouse binding, MouseKey becomes None even when the snapshot held a value.
            FinishMappingSelection();
            this.bindingToEdit.KeyboardKey1 = temporaryPrimaryKey;
            this.bindingToEdit.KeyboardKey2 = temporaryAlternateKey;
            this.bindingToEdit.KeyboardModifierKey1 = temporaryKeyboardModifier1;
            this.bindingToEdit.KeyboardModifierKey2 = temporaryKeyboardModifier2;
            if (this.bindingToEdit.PreventMouseBinding)
                this.bindingToEdit.MouseKey = KeyCode.None;
            else
                this.bindingToEdit.MouseKey = temporaryMouseKey;
            this.bindingToEdit.JoystickKey = temporaryJoystickKey;
            this.bindingToEdit.Axis = temporaryAxis;
            this.bindingToEdit.AxisNoiseCancelingIndex = temporaryAxisNoiseCancelingIndex;
            this.ShouldBeDrawnNextGUIFrame = false;
            InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        });
        this.AddLabel(20, 20, "");
        this.AddButton(150, 26, Language.Current.GetValue("Save"), delegate(bool unused) 
        {
            // Ends any active capture before saving. If only the second modifier is set, it is
            // moved into the first slot: Mod1 None with Mod2 LeftShift becomes Mod1 LeftShift with
            // Mod2 None.
            FinishMappingSelection();
            if (this.bindingToEdit.KeyboardModifierKey1 == KeyCode.None && this.bindingToEdit.KeyboardModifierKey2 != KeyCode.None)
            {
                this.bindingToEdit.KeyboardModifierKey1 = this.bindingToEdit.KeyboardModifierKey2;
                this.bindingToEdit.KeyboardModifierKey2 = KeyCode.None;
            }
            // Persists the whole GameSettings, not just this binding.
            Game.Instance.GameSettings.SaveToDisk();
            this.ShouldBeDrawnNextGUIFrame = false;
            InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        });
        this.EndRow();

        this.SetFromControls();
    }

    protected override void SubclassPreShow()
    {
        // Builds the controls before taking the snapshot. The snapshot is taken once per show, not
        // after each capture, so Cancel reverts every change made while the window was open.
        this.DoPreShowOrMappingDoneLogic();
        //save inputs for later deciding to cancel or save
        temporaryPrimaryKey = this.bindingToEdit.KeyboardKey1;
        temporaryAlternateKey = this.bindingToEdit.KeyboardKey2;
        temporaryKeyboardModifier1 = this.bindingToEdit.KeyboardModifierKey1;
        temporaryKeyboardModifier2 = this.bindingToEdit.KeyboardModifierKey2;
        temporaryMouseKey = this.bindingToEdit.MouseKey;
        temporaryJoystickKey = this.bindingToEdit.JoystickKey;
        temporaryAxis = this.bindingToEdit.Axis;
        temporaryAxisNoiseCancelingIndex = this.bindingToEdit.AxisNoiseCancelingIndex;
    }

    private void DoPreShowOrMappingDoneLogic()
    {
        this.SetUpControls();
        // Must run after SetUpControls, because the name and description labels are recreated
        // there. The texts come from KeyBindData for the binding's Bind.
        KeyBindData dataForEdit = KeyBindData.GetDataForBind(bindingToEdit.Bind);
        this.bindingNameLabel.SetText(dataForEdit.Name);
        this.bindingDescriptionLabel.SetText(dataForEdit.Description);
    }

    protected override bool SubclassPreRender()
    {
        // Runs every frame and recenters the window, which is why dragging is turned off. All
        // button texts are re-read from the binding, so changes made during a capture appear
        // without a rebuild.
        this.CenterWindow();
        this.primaryKeyboardChangeButton.SetText(InputBindings.GetKeyCodeText(bindingToEdit.KeyboardKey1));
        this.alternateKeyboardChangeButton.SetText(InputBindings.GetKeyCodeText(bindingToEdit.KeyboardKey2));
        if(this.keybordModifier1ChangeButton != null) this.keybordModifier1ChangeButton.SetText(InputBindings.GetKeyCodeText(bindingToEdit.KeyboardModifierKey1));
        if(this.keybordModifier2ChangeButton != null) this.keybordModifier2ChangeButton.SetText(InputBindings.GetKeyCodeText(bindingToEdit.KeyboardModifierKey2));
        if(this.mouseChangeButton != null) this.mouseChangeButton.SetText(InputBindings.GetKeyCodeText(bindingToEdit.MouseKey));
        if (this.joystickChangeButton != null) this.joystickChangeButton.SetText(InputBindings.GetKeyCodeText(bindingToEdit.JoystickKey));
        // The axis name is found by using the enum's integer value as an index into
        // CustomAxisData.Lookup.
        if (this.axisChangeButton != null) this.axisChangeButton.SetText(CustomAxisData.Lookup[(int)bindingToEdit.Axis].GetName(ResponseType.Normal));
        if (this.axisNoiseCancelingIndexSlider != null) this.axisNoiseCancelingIndexSlider.SetSelectedItem(bindingToEdit.AxisNoiseCancelingIndex);
        // The prompt appears only while the game-wide capture points at this binding.
        // JoystickOrAxis and Mouse get their own texts, and every other type, including both
        // keyboard slots and both modifiers, gets the keyboard prompt.
        this.changingMessageLabel.IsVisible = Game.Instance.GameSettings.Bindings.CurrentMapping == this.bindingToEdit;
        if (this.changingMessageLabel.IsVisible)
        {
            if(Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.JoystickOrAxis)
                this.changingMessageLabel.SetText(Language.Current.GetValue("EditInputBinding_PressDesiredJoystickKey"));
            else if(Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.Mouse)
                this.changingMessageLabel.SetText(Language.Current.GetValue("EditInputBinding_PressDesiredMouseKey"));
            else
                this.changingMessageLabel.SetText(Language.Current.GetValue("EditInputBinding_PressDesiredKeyboardKey"));
            
        }

        return base.SubclassPreRender();
    }
    /// <summary>
    /// This only records the binding, hides the bindings list and requests drawing. Building the
    /// controls and taking the snapshot happen later in SubclassPreShow; Save and Cancel show the
    /// list again, which refreshes it.
    /// </summary>
    public void Show(InputBindings.InputKeyBinding BindingToEdit)
    {
        InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
        this.ShouldBeDrawnNextGUIFrame = true;
        this.bindingToEdit = BindingToEdit;
    }
    public void FinishMappingSelection()
    {
        // Sets the timestamp used by the 500 ms mouse gate, clears the shared capture state, then
        // rebuilds the controls so the layout matches any axis change.
        LastMappingEnded = DateTime.Now;
        Game.Instance.GameSettings.Bindings.CurrentMapping = null;
        Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.None;
        DoPreShowOrMappingDoneLogic();
    }
    /// <summary>
    /// Created once by the static initializer and used as the only instance.
    /// </summary>
    public static EditInputBindingWindow Instance = new EditInputBindingWindow();
}
