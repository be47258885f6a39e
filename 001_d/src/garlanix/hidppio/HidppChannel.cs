using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace garlanix.hidppio
{
    /// <summary>
    /// One HID++ interface: the stream of reports and the devices that answer on it (a corded
    /// device, or a receiver and the devices paired to it). Where the interface's short reports
    /// come on a stream of their own, that one is read too. Each stream's reader thread hands each
    /// report to the device whose index it carries. When a stream ends or fails, every device on
    /// the interface is disconnected.
    /// </summary>
    internal sealed class HidppChannel
    {
        private readonly Stream stream;
        private readonly Stream shortReports;
        private readonly object writeLock = new object();
        private readonly Dictionary<int, HidppDevice> devices = new Dictionary<int, HidppDevice>();
        private bool closed;

        public HidppChannel(Stream stream, Stream shortReports)
        {
            this.stream = stream;
            this.shortReports = shortReports;
            foreach (var input in new[] { stream, shortReports })
            {
                if (input != null)
                {
                    new Thread(() => ReadLoop(input)) { IsBackground = true, Name = "HID++ reader" }.Start();
                }
            }
        }

        public void Add(HidppDevice device)
        {
            lock (devices)
            {
                devices[(int)device.Index] = device;
            }
        }

        public void Remove(HidppDevice device)
        {
            lock (devices)
            {
                devices.Remove((int)device.Index);
            }
        }

        public void Write(byte[] report)
        {
            lock (writeLock)
            {
                stream.Write(report, 0, report.Length);
            }
        }

        private void ReadLoop(Stream input)
        {
            var buffer = new byte[64];
            try
            {
                int count;
                while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Short reports (7 bytes) are the shortest HID++ reports; anything less is not
                    // one.
                    if (count < 7)
                    {
                        continue;
                    }
                    var report = new byte[count];
                    Array.Copy(buffer, report, count);

                    HidppDevice device;
                    lock (devices)
                    {
                        devices.TryGetValue(report[1], out device);
                    }
                    device?.OnReport(report);
                }
            }
            catch (Exception)
            {
                // A failing stream ends the channel as an ended one does.
            }
            Close();
        }

        /// <summary>
        /// Closes the streams and disconnects every device on them. Closing twice does nothing.
        /// </summary>
        public void Close()
        {
            List<HidppDevice> all;
            lock (devices)
            {
                if (closed)
                {
                    return;
                }
                closed = true;
                all = new List<HidppDevice>(devices.Values);
            }
            foreach (var input in new[] { stream, shortReports })
            {
                try
                {
                    input?.Dispose();
                }
                catch (Exception)
                {
                }
            }
            foreach (var device in all)
            {
                device.OnDisconnected();
            }
        }
    }
}
