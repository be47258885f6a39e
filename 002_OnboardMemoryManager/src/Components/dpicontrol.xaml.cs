using OnboardMemoryManager.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace OnboardMemoryManager.Components
{
    /// <summary>
    /// The DPI steps of the profile in its DataContext: each step's value, which is the default
    /// and which the shift step. Choosing a step of the active profile sets the mouse's DPI.
    /// </summary>
    public partial class DPIControl : UserControl
    {
        public DPIControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The first problem with the shown profile's steps, as text, or "" when they are all
        /// valid. An invalid value is named with the nearest valid one.
        /// </summary>
        public string Validate()
        {
            return Validate(DataContext as HIDProfile);
        }

        public static string Validate(HIDProfile profile)
        {
            if (profile == null)
            {
                return "";
            }
            foreach (var dpi in profile.DPIs)
            {
                if (!dpi.IsDPIValid(dpi.Value))
                {
                    return string.Format(Properties.Resources.DPI_Invalid, dpi.Value, dpi.FindNearestValid(dpi.Value));
                }
            }
            return "";
        }

        private async void OnStepClick(object sender, RoutedEventArgs e)
        {
            var step = (sender as FrameworkElement).DataContext as DPI;
            var profile = DataContext as HIDProfile;
            if (profile != null && profile.Active && step.Value != 0 && step.IsDPIValid(step.Value) && profile.Device is HIDMouse mouse)
            {
                try
                {
                    await mouse.SetCurrentDPI(step.Value, step.Order);
                    return;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            // Only the device's DPI decides which step is shown as selected.
            (sender as ToggleButton).SetCurrentValue(ToggleButton.IsCheckedProperty, step.Selected);
        }
    }
}
