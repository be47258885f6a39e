/*
 * Supplies the default sets of HIDActions offered for button assignment. Items and GShiftItems are
 * static and build new HIDAction objects on every read, so each caller gets its own list and can
 * change it without affecting later reads. Items holds 14 actions: the five mouse buttons, four
 * media keys and five device functions. GShiftItems holds the same list without DPI_SHIFT and
 * G_SHIFT, 12 in all. The instance Enabled flag is independent of both lists.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace OnboardMemoryManager.Models {
    public class HIDActionsDefaults
    {
        private bool _enabled = true;
        
        /// <summary>
        /// Plain flag with no change notification; the comparison only skips redundant writes.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                if(value != _enabled)
                {
                    _enabled = value;
                }
            }
        }
        /// <summary>
        /// Because the objects are new on each read, matching an entry against one from an earlier
        /// read relies on HIDAction.Equals.
        /// </summary>
        public static List<HIDAction> Items {
            get
            {
                var app = System.Windows.Application.Current;
                // Entries are built in this order: mouse buttons, media keys, then functions. Only
                // DPI_SHIFT and G_SHIFT get their own brushes, Color.YellowBrush and
                // Color.RedBrush; the rest take the white default from HIDAction.
                return new List<HIDAction>()
                {
                    new HIDAction(garlanix.hidppio.Feature8100.REMAPPING_OPCODES.GENERIC_MOUSE_BUTTON, (uint)garlanix.hidppio.MouseButton.PrimaryButton),
                    new HIDAction(garlanix.hidppio.Feature8100.REMAPPING_OPCODES.GENERIC_MOUSE_BUTTON, (uint)garlanix.hidppio.MouseButton.SecondaryButton),
                    new HIDAction(garlanix.hidppio.Feature8100.REMAPPING_OPCODES.GENERIC_MOUSE_BUTTON, (uint)garlanix.hidppio.MouseButton.MiddleButton),
                    new HIDAction(garlanix.hidppio.Feature8100.REMAPPING_OPCODES.GENERIC_MOUSE_BUTTON, (uint)garlanix.hidppio.MouseButton.BackButton),
                    new HIDAction(garlanix.hidppio.Feature8100.REMAPPING_OPCODES.GENERIC_MOUSE_BUTTON, (uint)garlanix.hidppio.MouseButton.ForwardButton),

                    new HIDAction(HIDAction.CONSUMER_KEYS.PLAY_PAUSE),
                    new HIDAction(HIDAction.CONSUMER_KEYS.NEXT_TRACK),
                    new HIDAction(HIDAction.CONSUMER_KEYS.PREVIOUS_TRACK),
                    new HIDAction(HIDAction.CONSUMER_KEYS.MUTE),
                    
                    new HIDAction(garlanix.hidppio.Feature8100.FUNCTION_OPCODES.SELECT_NEXT_DPI),
                    new HIDAction(garlanix.hidppio.Feature8100.FUNCTION_OPCODES.DPI_SHIFT, 0, (Brush)app.FindResource("Color.YellowBrush")),
                    new HIDAction(garlanix.hidppio.Feature8100.FUNCTION_OPCODES.G_SHIFT, 0, (Brush)app.FindResource("Color.RedBrush")),
                    new HIDAction(garlanix.hidppio.Feature8100.FUNCTION_OPCODES.SELECT_NEXT_PROFILE),
                    new HIDAction(garlanix.hidppio.Feature8100.FUNCTION_OPCODES.TOGGLE_PERFORMANCE_MODE)
                };
            }
        }
        /// <summary>
        /// Same entries and order as Items without DPI_SHIFT and G_SHIFT, so every entry here takes
        /// the default white foreground.
        /// </summary>
        public static List<HIDAction> GShiftItems
        {
            get
            {
                var app = System.Windows.Application.Current;
                return new List<HIDAction>()
                {
                    new HIDAction(garlanix.hidppio.Feature8100.REMAPPING_OPCODES.GENERIC_MOUSE_BUTTON, (uint)garlanix.hidppio.MouseButton.PrimaryButton),
                    new HIDAction(garlanix.hidppio.Feature8100.REMAPPING_OPCODES.GENERIC_MOUSE_BUTTON, (uint)garlanix.hidppio.MouseButton.SecondaryButton),
                    new HIDAction(garlanix.hidppio.Feature8100.REMAPPING_OPCODES.GENERIC_MOUSE_BUTTON, (uint)garlanix.hidppio.MouseButton.MiddleButton),
                    new HIDAction(garlanix.hidppio.Feature8100.REMAPPING_OPCODES.GENERIC_MOUSE_BUTTON, (uint)garlanix.hidppio.MouseButton.BackButton),
                    new HIDAction(garlanix.hidppio.Feature8100.REMAPPING_OPCODES.GENERIC_MOUSE_BUTTON, (uint)garlanix.hidppio.MouseButton.ForwardButton),

                    new HIDAction(HIDAction.CONSUMER_KEYS.PLAY_PAUSE),
                    new HIDAction(HIDAction.CONSUMER_KEYS.NEXT_TRACK),
                    new HIDAction(HIDAction.CONSUMER_KEYS.PREVIOUS_TRACK),
                    new HIDAction(HIDAction.CONSUMER_KEYS.MUTE),
                    
                    new HIDAction(garlanix.hidppio.Feature8100.FUNCTION_OPCODES.SELECT_NEXT_DPI),
                    new HIDAction(garlanix.hidppio.Feature8100.FUNCTION_OPCODES.SELECT_NEXT_PROFILE),
                    new HIDAction(garlanix.hidppio.Feature8100.FUNCTION_OPCODES.TOGGLE_PERFORMANCE_MODE)
                };
            }
        }
    }
}
