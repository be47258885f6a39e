using OnboardMemoryManager.Models;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace OnboardMemoryManager.Components
{
    /// <summary>
    /// The selected device: for a mouse its battery, its onboard/host mode, its profiles (which is
    /// active, which enabled; the chosen one is shown in a Profile) and the Save button while a
    /// profile or the directory is modified; for a receiver its name.
    /// </summary>
    public partial class Device : UserControl
    {
        public static readonly DependencyProperty SelectedDeviceProperty =
            DependencyProperty.Register(nameof(SelectedDevice), typeof(Models.Device), typeof(Device),
                                        new PropertyMetadata(null, (d, e) => ((Device)d).onSelectedDeviceChanged((Models.Device)e.OldValue, (Models.Device)e.NewValue)));

        public Device()
        {
            InitializeComponent();
        }

        public Models.Device SelectedDevice
        {
            get => (Models.Device)GetValue(SelectedDeviceProperty);
            set => SetValue(SelectedDeviceProperty, value);
        }

        private HIDMouse Mouse => SelectedDevice as HIDMouse;

        private void onSelectedDeviceChanged(Models.Device oldDevice, Models.Device device)
        {
            if (oldDevice != null)
            {
                oldDevice.PropertyChanged -= onDevicePropertyChanged;
            }
            if (oldDevice is HIDMouse oldMouse)
            {
                oldMouse.OnProfileModifiedStateChanged -= onProfileModifiedStateChanged;
            }

            DataContext = device;
            ProfileList.ItemsSource = device?.Profiles;
            MousePanel.Visibility = device is HIDMouse ? Visibility.Visible : Visibility.Collapsed;
            ReceiverName.Visibility = device is HIDReceiver ? Visibility.Visible : Visibility.Collapsed;

            if (device != null)
            {
                device.PropertyChanged += onDevicePropertyChanged;
            }
            if (Mouse != null)
            {
                Mouse.OnProfileModifiedStateChanged += onProfileModifiedStateChanged;
            }
            showDeviceState();
        }

        /// <summary>
        /// The battery's CLR setters are what redraw it, so the values are handed over here rather
        /// than bound.
        /// </summary>
        private void showDeviceState()
        {
            var device = SelectedDevice;
            if (device == null)
            {
                return;
            }
            Battery.BatteryLevel = device.BatteryLevel;
            Battery.ChargeState = device.ChargeState;
            Battery.Percent = device.Percent;
            OnboardModeSwitch.IsChecked = !device.IsInHostMode;
            if (Mouse != null && ProfileList.SelectedItem == null)
            {
                ProfileList.SelectedItem = Mouse.ActiveProfile ?? Mouse.Profiles.FirstOrDefault();
            }
            updateSaveButton();
        }

        private void onDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == SelectedDevice)
            {
                // The DPI that the mouse reports is marked in its active profile, also when a profile
                // switch keeps the same value.
                if ((e.PropertyName == "CurrentDPI" || e.PropertyName == "ActiveProfile") && Mouse?.ActiveProfile is HIDProfile active)
                {
                    active.SetKnownDPI(Mouse.CurrentDPI);
                }
                showDeviceState();
            }
        }

        private void onProfileModifiedStateChanged(object sender, HIDMouse.OnProfileModifiedStateChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Action(updateSaveButton));
        }

        private void updateSaveButton()
        {
            bool modified = Mouse != null && Mouse.Profiles.OfType<HIDProfile>().Any(profile => profile.IsModified || profile.OnboardProfileDirectoryEntry.Directory.IsModified);
            SaveButton.Visibility = modified ? Visibility.Visible : Visibility.Collapsed;
        }

        private async void OnOnboardModeClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (OnboardModeSwitch.IsChecked == true)
                {
                    await Mouse.DisableHostMode();
                }
                else
                {
                    await Mouse.EnableHostMode();
                }
            }
            catch (Exception ex)
            {
                showError(ex);
            }
        }

        private async void OnActivateClick(object sender, RoutedEventArgs e)
        {
            var profile = (sender as FrameworkElement).DataContext as HIDProfile;
            try
            {
                await Mouse.SetActiveProfile(profile.Sector);
            }
            catch (Exception ex)
            {
                (sender as ToggleButton).SetCurrentValue(ToggleButton.IsCheckedProperty, profile.Active);
                showError(ex);
            }
        }

        private void OnEnableClick(object sender, RoutedEventArgs e)
        {
            var profile = (sender as FrameworkElement).DataContext as HIDProfile;
            Mouse.ToggleProfileEnabled(profile);
            (sender as ToggleButton).SetCurrentValue(ToggleButton.IsCheckedProperty, profile.Enabled);
        }

        /// <summary>
        /// Writes the modified stored profiles, and the enabled virtual ones to the sectors the
        /// directory gives them, then the directory; nothing is written while the shown profile or
        /// one about to be written is invalid.
        /// </summary>
        private async void OnSaveClick(object sender, RoutedEventArgs e)
        {
            var profiles = Mouse.Profiles.OfType<HIDProfile>().ToList();
            var toWrite = profiles.Where(p => p.OnboardProfileDirectoryEntry.Virtual ? p.Enabled : p.IsModified).ToList();
            var message = ProfileView.LocalStateValid();
            if (message == "")
            {
                message = toWrite.Select(DPIControl.Validate).FirstOrDefault(m => m != "") ?? "";
            }
            if (message != "")
            {
                MessageBox.Show(message, Properties.Resources.Save, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var directory = profiles.FirstOrDefault()?.OnboardProfileDirectoryEntry.Directory;
            try
            {
                directory?.Validate();
                foreach (var profile in toWrite)
                {
                    await profile.Save();
                }
                if (directory != null)
                {
                    await directory.Controller.Write();
                }
                // Writing may enable the first entry, so each toggle shows what was written.
                profiles.ForEach(profile => profile.OnPropertyChanged("Enabled"));
            }
            catch (Exception ex)
            {
                showError(ex);
            }
            updateSaveButton();
        }

        private static void showError(Exception ex)
        {
            MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
