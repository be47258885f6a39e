/*
 * Keeps an observable list of the connected mice and receivers in step with the HID++ device list.
 * Each list change queues a refresh on the thread pool. The refresh compares the present handles
 * with the known devices, removes and disposes the devices that are gone, and initialises and adds
 * the new ones. All collection changes are marshalled onto the given dispatcher. Dispose unhooks
 * the list event, cancels the shared token and disposes every device.
 */
using garlanix.hidppio;
using OnboardMemoryManager.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace OnboardMemoryManager.Controllers
{
    /// <summary>
    /// The devices connected now: each mouse as an HIDMouse and each receiver as an HIDReceiver,
    /// added once its InitAsync has run off the UI thread, removed and disposed when it goes away.
    /// The collection changes on the dispatcher it is given, so its events reach the views there.
    /// </summary>
    public class DevicesController : ObservableCollection<Device>, IDisposable
    {
        private readonly Dispatcher _dispatcher;
        private readonly CancellationTokenSource _cancellation_token_source = new CancellationTokenSource();
        /// <summary>
        /// Lets one refresh run at a time, so two quick list changes cannot both see a handle as
        /// new and add it twice.
        /// </summary>
        private readonly SemaphoreSlim _refreshLock = new SemaphoreSlim(1, 1);
        private bool _started;

        public DevicesController(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Starts watching the device list; calling it again does nothing.
        /// </summary>
        public void Start()
        {
            if (_started)
            {
                return;
            }
            _started = true;
            HidppDeviceList.Changed += onDeviceListChanged;
            Task.Run(refresh);
        }

        private void onDeviceListChanged(object sender, EventArgs e)
        {
            Task.Run(refresh);
        }

        private async Task refresh()
        {
            await _refreshLock.WaitAsync();
            try
            {
                var present = await HidppDeviceList.GetDevices();
                // A refresh that was waiting when Dispose cancelled the token stops before it
                // touches the collection.
                if (_cancellation_token_source.IsCancellationRequested)
                {
                    return;
                }

                // Devices are matched by HidppDeviceHandle against a snapshot taken on the
                // dispatcher.
                var known = _dispatcher.Invoke(() => this.OfType<HIDDevice>().ToList());
                foreach (var gone in known.Where(d => !present.Contains(d.HidppDeviceHandle)))
                {
                    remove(gone);
                }

                foreach (var hidppDevice in present.Where(d => !known.Any(k => k.HidppDeviceHandle == d)))
                {
                    HIDDevice device;
                    switch (hidppDevice.DeviceType)
                    {
                        case HidppDeviceType.MOUSE:
                            device = new HIDMouse(hidppDevice, _cancellation_token_source);
                            break;
                        case HidppDeviceType.RECEIVER:
                            device = new HIDReceiver(hidppDevice, _cancellation_token_source);
                            break;
                        default:
                            // Device types other than mouse and receiver are not tracked.
                            continue;
                    }

                    try
                    {
                        await device.InitAsync();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Device {0} could not be read: {1}", hidppDevice.Id, ex);
                        // The failed device is not added, so its handle still counts as new on the
                        // next refresh, which tries it again.
                        device.Dispose();
                        continue;
                    }

                    // Removal on disconnect goes through remove, which disposes only a device
                    // still in the list, so a device dropped both here and by a refresh is
                    // disposed once.
                    device.ConnectionChanged += (d, connected) =>
                    {
                        if (!connected)
                        {
                            remove(d);
                        }
                    };
                    _dispatcher.Invoke(() => Add(device));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Device list could not be read: {0}", ex);
            }
            finally
            {
                // Released on every path, including errors, so later refreshes are not blocked.
                _refreshLock.Release();
            }
        }

        private void remove(HIDDevice device)
        {
            _dispatcher.Invoke(() =>
            {
                // Remove returns false when the device is already gone, which skips a second
                // Dispose.
                if (Remove(device))
                {
                    device.Dispose();
                }
            });
        }

        public void Dispose()
        {
            HidppDeviceList.Changed -= onDeviceListChanged;
            // Cancelling before the sweep makes a refresh that has not yet reached its
            // cancellation check stop without adding devices.
            _cancellation_token_source.Cancel();
            foreach (var device in this.ToList())
            {
                Remove(device);
                device.Dispose();
            }
        }
    }
}
