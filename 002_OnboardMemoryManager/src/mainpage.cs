/*
 * Shows the connected devices and keeps one of them selected as devices come and go. On load the
 * page binds the combo to the shared devices controller and starts it. It then restores the device
 * id remembered in MainPageSingleton, or else falls back to selectPreferredDevice, which favours a
 * mouse over a receiver. Device arrivals are ignored until a background task enables them one
 * second later. OnDeviceListChanged selects devices that arrive while the combo is enabled and
 * repairs an empty selection after removals, and MainWindow's lock and unlock routed events turn
 * the combo off and on.
 */
namespace OnboardMemoryManager
{
    using Calbelia.ComponentModel;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using MahApps.Metro.Controls;

    using OnboardMemoryManager.Controllers;
    using OnboardMemoryManager.Models;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Collections.Specialized;

    using OnboardMemoryManager.Properties;

    /// <summary>
    /// Holds the selected device id in one process-wide instance, so a later MainPage load can
    /// restore it.
    /// </summary>
    public sealed class MainPageSingleton
    {
        static readonly MainPageSingleton _instance = new MainPageSingleton();

        /// <summary>
        /// An explicit static constructor keeps the type from being marked beforefieldinit, so
        /// _instance is created on first use of the class.
        /// </summary>
        static MainPageSingleton() { }
        public static MainPageSingleton Instance
        {
            get
            {
                return _instance;
            }
        }
        public string CurrentSelection { get; set; }
    }

    // Extends Page and implements INotifyPropertyChanged to
    // give access to page select properties in xaml code
    public partial class MainPage: Page, INotifyPropertyChanged
    {
        private Device _lastDevice = null;
        private bool _shouldRespondToDeviceArrival = false;
        private bool _showGHUBWarning = false;

        public void Dispose()
        {
            _cancellation_token_source.Dispose();
            GC.SuppressFinalize(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        readonly CancellationTokenSource _cancellation_token_source = new CancellationTokenSource();

        public MainPage()
        {
            this.InitializeComponent();
            
            this.Loaded += this.OnPageLoaded;
            // Loaded adds the handler again when the page comes back.
            this.Unloaded += (sender, e) => (System.Windows.Application.Current as App).DevicesControllerInstance.CollectionChanged -= OnDeviceListChanged;

            // These handlers toggle the combo so that the device cannot be changed while
            // MainWindow has locked the interface.
            this.AddHandler(MainWindow.OnInterfaceShouldLockEvent, new RoutedEventHandler(this.onInterfaceShouldLock));
            this.AddHandler(MainWindow.OnInterfaceShouldUnlockEvent, new RoutedEventHandler(this.onInterfaceShouldUnlock));
        }

        private void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            var devices = (System.Windows.Application.Current as App).DevicesControllerInstance;

            var lastDeviceId = MainPageSingleton.Instance.CurrentSelection;

            // The controller itself is the enumerable the combo displays, so its collection
            // changes update the list directly.
            DeviceCombo.ItemsSource = devices;

            // Arrivals stay ignored until the delayed task sets this flag, so devices reported
            // while Start runs cannot override the restored selection.
            _shouldRespondToDeviceArrival = false;

            // Subscribing before Start means change events raised during start-up still reach the
            // handler; while the flag is off, these only refresh the panels.
            devices.CollectionChanged += OnDeviceListChanged;

            devices.Start();

            Device lastDevice = null;
            // Only HIDDevice items are compared by Id. If several match, the last one wins; with
            // no match the preferred device is picked, and with an empty list nothing is selected.
            if (devices.Count() > 0)
            {
                foreach (var device in devices)
                {
                    var tempDevice = device as HIDDevice;
                    if (tempDevice != null && tempDevice.Id == lastDeviceId)
                    {
                        lastDevice = device;
                    }
                }
                if (lastDevice != null)
                {
                    DeviceComponent.SelectedDevice = lastDevice;
                }
                else
                {
                    selectPreferredDevice();
                }
            }
            // This runs on a thread-pool thread. That is why selectPreferredDevice writes the
            // selection through Dispatcher.Invoke rather than directly. A restored selection is kept.
            Task.Factory.StartNew(async () =>
            {
                // After one second, arrivals are treated as plug-ins. If nothing was restored,
                // selection is retried, because devices may have appeared in the meantime.
                await Task.Delay(1000);
                this._shouldRespondToDeviceArrival = true;
                if (lastDevice == null)
                {
                    selectPreferredDevice();
                }
            });

            setPanelVisibility();
        }

        private void OnDeviceSelected(object sender, SelectionChangedEventArgs e)
        {
            var device = DeviceComponent.SelectedDevice as HIDDevice;

            // Saves the selection's Id for the next page load; a cleared selection, or one that is
            // not a HIDDevice, saves null.
            MainPageSingleton.Instance.CurrentSelection = device == null ? null : device.Id;
        }

        private void onInterfaceShouldLock(object sender, RoutedEventArgs e)
        {
            DeviceCombo.IsEnabled = false;
        }

        private void onInterfaceShouldUnlock(object sender, RoutedEventArgs e)
        {
            DeviceCombo.IsEnabled = true;
        }

        private void OnDeviceListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Additions take this branch; removals and resets carry no NewItems and take the else
            // branch.
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                if (this._shouldRespondToDeviceArrival)
                {
                    // Only the first added item is considered. An item that is not a HIDDevice
                    // becomes null here, and it is then stored and assigned.
                    var device = e.NewItems[0] as HIDDevice;

                    _lastDevice = device;

                    // If the device arrived from a previously removed state, select it in the UI automatically
                    if (DeviceCombo.IsEnabled || DeviceComponent.SelectedDevice == null)
                    {
                        if (_shouldRespondToDeviceArrival)
                        {
                            DeviceComponent.SelectedDevice = device;
                        }
                        else
                        {
                            this.selectPreferredDevice();
                        }
                    }
                }
            }
            else
            {
                var devicesController = (System.Windows.Application.Current as App).DevicesControllerInstance;
                // After a removal, the selection is repaired only when it has become empty and
                // devices remain; the last arrived device is preferred if it is still listed.
                if (DeviceComponent.SelectedDevice == null && devicesController.Count > 0)
                {
                    if (_lastDevice != null && devicesController.Contains(_lastDevice))
                    {
                        DeviceComponent.SelectedDevice = _lastDevice;
                    }
                    else
                    {
                        this.selectPreferredDevice();
                    }
                }
            }

            this.setPanelVisibility();
        }

        private void setPanelVisibility()
        {
            // The combo's items are the bound controller, so an empty device list shows
            // NoDevicesView instead.
            var isDeviceListVisible = DeviceCombo.Items.Count > 0;
            var isNoDevicesViewVisible = !isDeviceListVisible;

            if (this._showGHUBWarning)
            {
                isDeviceListVisible = false;
                isNoDevicesViewVisible = false;
            }

            DevicesView.Visibility = isDeviceListVisible ? Visibility.Visible : Visibility.Collapsed;

            // don't show anything while we're showing the G HUB warning
            NoDevicesView.Visibility = isNoDevicesViewVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        // Select the first available mouse, or the first available receiver if no mouse was detected
        private void selectPreferredDevice()
        {
            // The mouse pass runs before the receiver pass, so a mouse listed after a receiver is
            // still chosen. If neither type is present, the current selection is left as it is.
            var devicesController = (System.Windows.Application.Current as App).DevicesControllerInstance;

            foreach (var device in devicesController)
            {
                if (device is HIDMouse)
                {
                    // No one will select a non mouse device, select this immediately
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        DeviceComponent.SelectedDevice = device;
                    }));
                    return;
                }
            }

            // We got here if there is no mouse in the device list
            foreach (var device in devicesController)
            {
                if (device is HIDReceiver)
                {
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        DeviceComponent.SelectedDevice = device;
                    }));
                    return;
                }
            }

        }
    }//END class
}//END namespace
