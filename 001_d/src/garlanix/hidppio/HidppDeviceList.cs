using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using HidSharp;

namespace garlanix.hidppio
{
    /// <summary>
    /// Finds the HID++ devices connected to this computer: the vendor-defined HID++ interfaces
    /// (those with a 20-byte output report, with their short-report collection where it is apart),
    /// each opened once and kept open while it stays in the system's device list.
    /// </summary>
    public static class HidppDeviceList
    {
        private static readonly SemaphoreSlim listLock = new SemaphoreSlim(1, 1);
        private static readonly Dictionary<string, List<HidppDevice>> opened = new Dictionary<string, List<HidppDevice>>();

        /// <summary>
        /// Raised when the system's list of devices changes; call GetDevices to look again.
        /// </summary>
        public static event EventHandler Changed;

        static HidppDeviceList()
        {
            DeviceList.Local.Changed += (sender, e) => Changed?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// The HID++ devices connected now: a corded device, or a receiver and the devices paired
        /// to it. A device already open is returned as the same object; an interface that left the
        /// system is closed, which disconnects its devices.
        /// </summary>
        public static async Task<List<HidppDevice>> GetDevices()
        {
            await listLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var devices = new List<HidppDevice>();
                var present = new HashSet<string>();
                foreach (var hid in DeviceList.Local.GetHidDevices())
                {
                    try
                    {
                        if (hid.GetMaxOutputReportLength() != 20)
                        {
                            continue;
                        }
                        present.Add(hid.DevicePath);

                        List<HidppDevice> onInterface;
                        if (!opened.TryGetValue(hid.DevicePath, out onInterface) || !onInterface.Any(d => d.IsConnected))
                        {
                            HidStream stream;
                            if (!hid.TryOpen(out stream))
                            {
                                continue;
                            }
                            stream.ReadTimeout = Timeout.Infinite;
                            HidStream shortStream = null;
                            var shortHid = ShortReportCollection(hid);
                            if (shortHid != null && shortHid.TryOpen(out shortStream))
                            {
                                shortStream.ReadTimeout = Timeout.Infinite;
                            }
                            onInterface = await HidppDevice.Open(stream, hid.DevicePath, hid.ProductID, shortStream).ConfigureAwait(false);
                            opened[hid.DevicePath] = onInterface;
                        }
                        devices.AddRange(onInterface.Where(d => d.IsConnected));
                    }
                    catch (Exception)
                    {
                        // An interface that cannot be read or does not answer HID++ is skipped.
                    }
                }

                foreach (var path in opened.Keys.Where(p => !present.Contains(p)).ToList())
                {
                    opened[path].ForEach(d => d.Close());
                    opened.Remove(path);
                }
                return devices;
            }
            finally
            {
                listLock.Release();
            }
        }

        /// <summary>
        /// Where the system lists an interface's collections apart (Windows), its short reports
        /// come on the collection with a 7-byte output report whose path matches up to its "&amp;col"
        /// part. Null where there is none.
        /// </summary>
        private static HidDevice ShortReportCollection(HidDevice hid)
        {
            int col = hid.DevicePath.IndexOf("&col", StringComparison.OrdinalIgnoreCase);
            if (col < 0)
            {
                return null;
            }
            var prefix = hid.DevicePath.Substring(0, col + 4);
            return DeviceList.Local.GetHidDevices(hid.VendorID, hid.ProductID)
                .FirstOrDefault(d => d.DevicePath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && d.GetMaxOutputReportLength() == 7);
        }
    }
}
