/*
 * Binds a slot to an onboard macro. It fills Actions from the default HID actions, taking either
 * the G-shift list or the normal one, and selects the entry whose macro matches. When no entry
 * matches, it appends a new HIDAction for the macro. It also keeps the slot's index and the
 * enabled state it started with.
 */
using static garlanix.hidppio.Feature8100;
using OnboardMemoryManager.Helpers;
using System.Linq;
using Action = OnboardMemoryManager.Models.Action;

namespace OnboardMemoryManager.Models
{
    public class HIDAssignment : Assignment
    {
        private int _index;

        private readonly bool _initializedEnabled;
        private readonly bool _isGshift;

        public HIDAssignment(OnboardMacro macro, int visible_index, int index, bool enabled, bool isGshift)
        {
            VisibleIndex = visible_index;
            _index = index;
            _initializedEnabled = enabled;
            _isGshift = isGshift;

            IsEnabled = enabled;

            // actionIndex stays -1 here, so assigning the collection picks nothing and the match
            // below chooses Action.
            Actions = new System.Collections.ObjectModel.ObservableCollection<Action>(
                _isGshift ? HIDActionsDefaults.GShiftItems.Cast<Action>().ToList() : HIDActionsDefaults.Items.Cast<Action>().ToList()
            );

            Action = Actions.FirstOrDefault(item => item != null && item is HIDAction && ((HIDAction)item).Macro == macro);
            if (Action == null)
            {
                //A user may create a HIDAssignment with a macro that does not exist in the collection of available macros.
                Action = new HIDAction(macro, null);
                Actions.Add(Action);
            }
        }

        public int Index => _index;

        /// <summary>
        /// Keeps the constructor's value even after IsEnabled changes.
        /// </summary>
        public bool InitializedEnabled => _initializedEnabled;

        public bool isGshift => _isGshift;


    }
}
