/*
 * Wraps one OnboardMacro describing a button assignment and turns it into a display title for
 * selection lists. Each constructor builds a new macro for one kind of assignment: a remapped
 * mouse button, a standard key, a consumer key or a device function. One constructor instead
 * adopts a given macro. Each constructor also sets a foreground brush. The Title getter rebuilds
 * the text from the macro on every read, and reads the shared HIDConsumerDevice key table under a
 * lock for key assignments. Equality compares the wrapped macros with ==.
 */
using static garlanix.hidppio.Feature8100;
using System;
using System.Windows.Media;
using OnboardMemoryManager.Helpers;
using System.Windows;

namespace OnboardMemoryManager.Models
{
    public class HIDAction : Action
    {
        /// <summary>
        /// The value is cast to int and stored in the field the opcode selects; for any other
        /// opcode it is ignored, and only the behavior and opcode are set. Example:
        /// GENERIC_MOUSE_BUTTON with 4 sets mouse_button to 4, which getTitleFromMacro shows as the
        /// middle click.
        /// </summary>
        public HIDAction(garlanix.hidppio.Feature8100.REMAPPING_OPCODES opcode, uint value, Brush foreground = null) : base()
        {
            _macro = new OnboardMacro();
            _macro.button_behavior = BUTTON_BEHAVIOR.REMAPPING;
            _macro.remapping_opcode = opcode;
            switch (opcode)
            {
                case REMAPPING_OPCODES.GENERIC_MOUSE_BUTTON:
                    _macro.mouse_button = (int)value;
                    break;
                case REMAPPING_OPCODES.MAPPED_TO_STANDARD_KEY:
                    _macro.key_code = (int)value;
                    break;
                case REMAPPING_OPCODES.MAPPED_TO_CONSUMER_KEY:
                    _macro.consumer_key= (int)value;
                    break;
            }

            // A null foreground falls back to the application resource Color.WhiteBrush;
            // FindResource throws if that key cannot be found.
            this.Foreground = foreground == null ? (Brush)System.Windows.Application.Current.FindResource("Color.WhiteBrush") : foreground;
        }

        /// <summary>
        /// Shortcut for a consumer-key remap; the enum value is stored unchanged as consumer_key
        /// and later used directly as the HidCode lookup key.
        /// </summary>
        public HIDAction(CONSUMER_KEYS consumer_key, Brush foreground = null) : base()
        {
            _macro = new OnboardMacro();
            _macro.button_behavior = BUTTON_BEHAVIOR.REMAPPING;
            _macro.remapping_opcode = REMAPPING_OPCODES.MAPPED_TO_CONSUMER_KEY;
            _macro.consumer_key = (int)consumer_key;

            this.Foreground = foreground == null ? (Brush)System.Windows.Application.Current.FindResource("Color.WhiteBrush") : foreground;
        }

        /// <summary>
        /// Standard-key remap; modifier is a bit mask that getTitleFromMacro reads in left/right
        /// pairs, and 0 means no modifier.
        /// </summary>
        public HIDAction(int keycode, int modifier = 0, Brush foreground = null) : base()
        {
            _macro = new OnboardMacro();
            _macro.button_behavior = BUTTON_BEHAVIOR.REMAPPING;
            _macro.remapping_opcode = REMAPPING_OPCODES.MAPPED_TO_STANDARD_KEY;
            _macro.key_code = keycode;
            _macro.modifier = modifier;

            this.Foreground = foreground == null ? (Brush)System.Windows.Application.Current.FindResource("Color.WhiteBrush") : foreground;
        }

        /// <summary>
        /// enabled_profile is stored for every function, but it appears in the title only for
        /// ENABLED_PROFILE_SPECIFIC_NUMBER.
        /// </summary>
        public HIDAction(FUNCTION_OPCODES function, uint enabled_profile = 0, Brush foreground = null) : base()
        {
            _macro = new OnboardMacro();
            _macro.button_behavior = BUTTON_BEHAVIOR.FUNCTION_EXECUTION;
            _macro.function_opcode = function;
            _macro.enabled_profile = (int)enabled_profile;

            this.Foreground = foreground == null ? (Brush)System.Windows.Application.Current.FindResource("Color.WhiteBrush") : foreground;
        }

        /// <summary>
        /// Uses the given macro as is, without setting any of its fields.
        /// </summary>
        public HIDAction(OnboardMacro macro, Brush foreground = null) : base()
        {
            _macro = macro;

            this.Foreground = foreground == null ? (Brush)System.Windows.Application.Current.FindResource("Color.WhiteBrush") : foreground;
        }
        /// <summary>
        /// Any object that is not a HIDAction, null included, is unequal; otherwise the result is
        /// whatever == gives for the two Macro values.
        /// </summary>
        public override bool Equals(object obj)
        {
            HIDAction action = obj as HIDAction;

            if(action == null)
            {
                return false;
            }

            return Macro == action.Macro;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Values that the consumer-key constructor stores as consumer_key.
        /// </summary>
        public enum CONSUMER_KEYS
        {
            POWER = 0x0130,
            SLEEP = 0x0132,
            PLAY_PAUSE = 0x0CCD,
            PREVIOUS_TRACK = 0x0CB6,
            NEXT_TRACK = 0x0CB5,
            MUTE = 0x0CE2,
            VOLUME_UP = 0x0CE9,
            VOLUME_DOWN = 0x0CEA
        }
        
        private OnboardMacro _macro;

        public OnboardMacro Macro
        {
            get { return _macro; }
        }
        
        /// <summary>
        /// Writes the computed title through the setter inherited from Action; the Title getter
        /// here ignores that stored value and recomputes it, so reads stay current even without
        /// this call.
        /// </summary>
        public void RegenerateTitle()
        {
            Title = getTitleFromMacro();
        }

        public override string Title
        {
            get
            {
                return getTitleFromMacro();
            }
        }

        private string getTitleFromMacro()
        {
            // Unlisted behaviors, remapping opcodes and functions all yield the Action_Invalid
            // text.
            switch (_macro.button_behavior)
            {
                case BUTTON_BEHAVIOR.EXECUTE_MACRO:
                    return OnboardMemoryManager.Properties.Resources.Action_Macro_Unsupported;
                case BUTTON_BEHAVIOR.STOP_MACRO:
                    return OnboardMemoryManager.Properties.Resources.Action_Stop_Macro;
                case BUTTON_BEHAVIOR.STOP_ALL_MACROS:
                    return OnboardMemoryManager.Properties.Resources.Action_Stop_All_Macros;
                case BUTTON_BEHAVIOR.REMAPPING:
                    switch (_macro.remapping_opcode)
                    {
                        case REMAPPING_OPCODES.GENERIC_MOUSE_BUTTON:
                            // Mouse buttons are single bits: 1 primary, 2 secondary, 4 middle, 8
                            // back, 16 forward. 0 is invalid, and any other value, such as 32 or a
                            // combination like 3, is shown through the Click_Generic format with
                            // the raw number.
                            switch (_macro.mouse_button)
                            {
                                case 0: return OnboardMemoryManager.Properties.Resources.Action_Invalid;
                                case 1: return OnboardMemoryManager.Properties.Resources.Click_Primary;
                                case 4: return OnboardMemoryManager.Properties.Resources.Click_Middle;
                                case 2: return OnboardMemoryManager.Properties.Resources.Click_Secondary;
                                case 8: return OnboardMemoryManager.Properties.Resources.Click_Back;
                                case 16: return OnboardMemoryManager.Properties.Resources.Click_Forwards;
                                default:
                                    return string.Format(OnboardMemoryManager.Properties.Resources.Click_Generic, _macro.mouse_button);
                            }
                        case REMAPPING_OPCODES.MAPPED_TO_STANDARD_KEY:
                            // Locking the shared HIDConsumerDevice instance keeps these HidCode
                            // reads in step with other code that locks the same object.
                            lock (HIDConsumerDevice.Instance)
                            {
                                string mod = "";
                                // Each mask tests a pair of bits in the HID modifier byte, one for
                                // the left key and one for the right, so either side counts. Names
                                // are joined with spaces and, if any matched, followed by " + ".
                                // Example: modifier 0x21 hits the Ctrl (0x01) and Shift (0x20)
                                // masks, giving the Ctrl and Shift names, then " + ", then the key
                                // name.
                                if ((_macro.modifier & 0x11) > 0) { mod += (mod == "" ? "" : " ") + OnboardMemoryManager.Properties.Resources.Action_Modifier_Ctrl; }
                                if ((_macro.modifier & 0x44) > 0) { mod += (mod == "" ? "" : " ") + OnboardMemoryManager.Properties.Resources.Action_Modifier_Alt; }
                                if ((_macro.modifier & 0x88) > 0) { mod += (mod == "" ? "" : " ") + OnboardMemoryManager.Properties.Resources.Action_Modifier_Gui; }
                                if ((_macro.modifier & 0x22) > 0) { mod += (mod == "" ? "" : " ") + OnboardMemoryManager.Properties.Resources.Action_Modifier_Shift; }
                                mod = mod + (mod == "" ? "" : " + ");

                                // The key code is OR-ed with 0x0700 to form the table key, so
                                // key_code 0x04 is looked up as 0x0704; an unknown code returns an
                                // empty title without modifiers.
                                if(!HIDConsumerDevice.Instance.HidCode.ContainsKey(0x0700 | _macro.key_code))
                                {
                                    return "";
                                }

                                HIDConsumerDevice.HIDScanCode key = HIDConsumerDevice.Instance.HidCode[0x0700 | _macro.key_code];
                                mod += key.GetLocalizedKeyName();
                                // key_code 0 also yields an empty title, even when 0x0700 is
                                // present in the table.
                                return _macro.key_code == 0 ? "" : mod;
                            };
                        case REMAPPING_OPCODES.MAPPED_TO_CONSUMER_KEY:
                            lock (HIDConsumerDevice.Instance)
                            {
                                // Consumer keys are looked up with no prefix added, so the stored
                                // value must already match a table key.
                                if(!HIDConsumerDevice.Instance.HidCode.ContainsKey(_macro.consumer_key))
                                {
                                    return OnboardMemoryManager.Properties.Resources.Action_Consumer_Key_Unknown;
                                }

                                return HIDConsumerDevice.Instance.HidCode[_macro.consumer_key].GetLocalizedKeyName();
                            };
                        default:
                            return OnboardMemoryManager.Properties.Resources.Action_Invalid;
                    }
                case BUTTON_BEHAVIOR.FUNCTION_EXECUTION:
                    switch (_macro.function_opcode)
                    {
                        case FUNCTION_OPCODES.TILT_LEFT: return OnboardMemoryManager.Properties.Resources.Action_Tilt_Left;
                        case FUNCTION_OPCODES.TILT_RIGHT: return OnboardMemoryManager.Properties.Resources.Action_Tilt_Right;
                        case FUNCTION_OPCODES.SELECT_NEXT_DPI: return OnboardMemoryManager.Properties.Resources.Action_Next_DPI;
                        case FUNCTION_OPCODES.SELECT_PREVIOUS_DPI: return OnboardMemoryManager.Properties.Resources.Action_Previous_DPI;
                        case FUNCTION_OPCODES.CYCLE_DPIS: return OnboardMemoryManager.Properties.Resources.Action_Cycle_DPIs;
                        case FUNCTION_OPCODES.DEFAULT_DPI: return OnboardMemoryManager.Properties.Resources.Action_Default_DPI;
                        case FUNCTION_OPCODES.DPI_SHIFT: return OnboardMemoryManager.Properties.Resources.Action_DPI_Shift;
                        case FUNCTION_OPCODES.SELECT_NEXT_PROFILE: return OnboardMemoryManager.Properties.Resources.Action_Next_Profile;
                        case FUNCTION_OPCODES.SELECT_PREVIOUS_PROFILE: return OnboardMemoryManager.Properties.Resources.Action_Previous_Profile;
                        case FUNCTION_OPCODES.CYCLE_PROFILES: return OnboardMemoryManager.Properties.Resources.Action_Cycle_Profiles;
                        case FUNCTION_OPCODES.G_SHIFT: return OnboardMemoryManager.Properties.Resources.Action_G_Shift;
                        // The profile number is inserted into the Action_Enable_Profile format
                        // string.
                        case FUNCTION_OPCODES.ENABLED_PROFILE_SPECIFIC_NUMBER: return string.Format(OnboardMemoryManager.Properties.Resources.Action_Enable_Profile, _macro.enabled_profile);
                        case FUNCTION_OPCODES.TOGGLE_PERFORMANCE_MODE: return OnboardMemoryManager.Properties.Resources.Action_Toggle_Performance_Mode;
                        case FUNCTION_OPCODES.HOST_BUTTON: return OnboardMemoryManager.Properties.Resources.Action_Host_Button;
                        case FUNCTION_OPCODES.SCROLL_DOWN: return OnboardMemoryManager.Properties.Resources.Action_Scroll_Down;
                        case FUNCTION_OPCODES.SCROLL_UP: return OnboardMemoryManager.Properties.Resources.Action_Scroll_Up;
                        default:
                            return OnboardMemoryManager.Properties.Resources.Action_Invalid;
                    }
                default:
                    return OnboardMemoryManager.Properties.Resources.Action_Invalid;
            }
        }
    }
}
