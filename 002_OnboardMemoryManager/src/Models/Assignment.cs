/*
 * Holds one assignment slot: its position, the chosen Action, an enabled flag, a profile-cycle
 * warning flag and the actions it can choose from. Each setter raises PropertyChanged only when
 * the value really changes. An action index given at construction is resolved only when a
 * collection is later assigned to Actions, and once an Action is set, a new collection leaves it
 * alone.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace OnboardMemoryManager.Models
{
    public class Assignment : INotifyPropertyChanged
    {
        private int visibleIndex;
        private Action action;
        private bool _enabled = true;
        private ObservableCollection<Action> _actions;
        private bool _profileCycleWarning;
        /// <summary>
        /// -1 means no index was given; the Actions setter treats any value outside the
        /// collection's bounds as no pick.
        /// </summary>
        private int actionIndex = -1;

        public event PropertyChangedEventHandler PropertyChanged;

        public Assignment()
        {
            Actions = new ObservableCollection<Action>();
        }

        public Assignment(int visible_index, int action_index, bool enabled = true)
        {
            // Assigned before actionIndex is stored, so the setter still sees -1 and picks
            // nothing.
            Actions = new ObservableCollection<Action>();
            visibleIndex = visible_index;
            // The index picks Action once Actions holds it (see Actions). An index outside
            // 0..Actions.Count-1, including -1, leaves Action null rather than throwing.
            actionIndex = action_index;
            if (action_index > -1 && action_index < Actions.Count)
                action = Actions[action_index];
            _enabled = enabled;
        }

        public int VisibleIndex
        {
            get { return visibleIndex; }
            set
            {
                if (value != visibleIndex)
                {
                    visibleIndex = value;
                    OnPropertyChanged("VisibleIndex");
                }
            }
        }
        public Action Action
        {
            get { return action; }
            set
            {
                if (value != action)
                {
                    action = value;
                    OnPropertyChanged("Action");
                }
            }
        }

        public bool IsEnabled
        {
            get { return _enabled; }
            set
            {
                if (value != _enabled)
                {
                    _enabled = value;
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        public bool ProfileCycleWarning
        {
            get => _profileCycleWarning;
            set
            {
                if (value != _profileCycleWarning)
                {
                    _profileCycleWarning = value;
                    OnPropertyChanged("ProfileCycleWarning");
                }
            }
        }

        /// <summary>
        /// Replacing the whole collection raises "Actions"; adding or removing items is reported by
        /// the collection's own CollectionChanged. While Action is null, the collection's item at
        /// the constructor's action index becomes the Action.
        /// </summary>
        public ObservableCollection<Action> Actions
        {
            get => _actions;
            set
            {
                // Assigning the same collection instance again raises nothing and skips the pick.
                if (value != _actions)
                {
                    _actions = value;
                    // With _actions null the lifted comparison with Count is false, so no pick
                    // happens. Example: actionIndex 2 and a new collection of 3 items sets Action
                    // to the third item, raising "Action" before "Actions".
                    if (action == null && actionIndex > -1 && actionIndex < _actions?.Count)
                        Action = _actions[actionIndex];
                    OnPropertyChanged("Actions");
                }
            }
        }

        /// <summary>
        /// Protected so subclasses can raise notifications for their own properties.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
