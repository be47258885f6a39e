using OnboardMemoryManager.Models;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OnboardMemoryManager.Components
{
    /// <summary>
    /// One row a button of the profile in its DataContext, with the actions to choose from; the
    /// G-shift layer instead while ShowGShift is set. While MouseButtonSpyActive, the next mouse
    /// button pressed in the window marks the row of the button that sends it and ends the spy.
    /// </summary>
    public partial class Assignments : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _mouseButtonSpyActive;
        private bool _showGShift;
        private HIDProfile _profile;
        private Window _window;

        public Assignments()
        {
            InitializeComponent();
            DataContextChanged += (sender, e) => showProfile(e.NewValue as HIDProfile);
            Loaded += (sender, e) =>
            {
                _window = Window.GetWindow(this);
                if (_window != null)
                {
                    _window.PreviewMouseDown += onWindowMouseDown;
                }
            };
            Unloaded += (sender, e) =>
            {
                if (_window != null)
                {
                    _window.PreviewMouseDown -= onWindowMouseDown;
                }
            };
        }

        /// <summary>
        /// A plain property, as it is set from a pool thread; PropertyChanged is raised only when
        /// it changes.
        /// </summary>
        public bool MouseButtonSpyActive
        {
            get => _mouseButtonSpyActive;
            set
            {
                if (value != _mouseButtonSpyActive)
                {
                    _mouseButtonSpyActive = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MouseButtonSpyActive)));
                }
            }
        }

        public bool ShowGShift
        {
            get => _showGShift;
            set
            {
                _showGShift = value;
                showAssignments();
            }
        }

        private void showProfile(HIDProfile profile)
        {
            if (_profile != null)
            {
                _profile.PropertyChanged -= onProfilePropertyChanged;
            }
            _profile = profile;
            if (_profile != null)
            {
                _profile.PropertyChanged += onProfilePropertyChanged;
            }
            showAssignments();
        }

        private void onProfilePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Assignments" || e.PropertyName == "GShiftAssignments")
            {
                showAssignments();
            }
        }

        private void showAssignments()
        {
            AssignmentList.ItemsSource = _profile == null ? null : (ShowGShift ? _profile.GShiftAssignments : _profile.Assignments);
        }

        private void onWindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!MouseButtonSpyActive)
            {
                return;
            }
            int button;
            switch (e.ChangedButton)
            {
                case MouseButton.Left: button = (int)garlanix.hidppio.MouseButton.PrimaryButton; break;
                case MouseButton.Right: button = (int)garlanix.hidppio.MouseButton.SecondaryButton; break;
                case MouseButton.Middle: button = (int)garlanix.hidppio.MouseButton.MiddleButton; break;
                case MouseButton.XButton1: button = (int)garlanix.hidppio.MouseButton.BackButton; break;
                default: button = (int)garlanix.hidppio.MouseButton.ForwardButton; break;
            }

            var row = AssignmentList.Items.OfType<HIDAssignment>().FirstOrDefault(assignment =>
                assignment.Action is HIDAction action
                && action.Macro.button_behavior == garlanix.hidppio.Feature8100.BUTTON_BEHAVIOR.REMAPPING
                && action.Macro.remapping_opcode == garlanix.hidppio.Feature8100.REMAPPING_OPCODES.GENERIC_MOUSE_BUTTON
                && action.Macro.mouse_button == button);
            if (row != null)
            {
                AssignmentList.SelectedItem = row;
                AssignmentList.ScrollIntoView(row);
            }
            // The press only finds the button; it does not reach the control under the pointer.
            e.Handled = true;
            MouseButtonSpyActive = false;
        }
    }
}
