using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using garlanix.hidppio.errors;

namespace garlanix.hidppio
{
    /// <summary>
    /// A device that speaks HID++ over a stream of reports. Opening it reads its protocol version,
    /// its feature table and its type, so those members are synchronous afterwards. One request is
    /// in flight at a time; its reply is matched by feature index, function and software id.
    /// </summary>
    public class HidppDevice
    {
        /// <summary>
        /// A request that gets no reply within this time fails with a TimeoutException.
        /// </summary>
        public static TimeSpan ReplyTimeout = TimeSpan.FromSeconds(3);

        private readonly HidppChannel channel;
        private readonly SemaphoreSlim requestLock = new SemaphoreSlim(1, 1);
        private readonly Dictionary<int, FeatureDescr> featureTable = new Dictionary<int, FeatureDescr>();
        private readonly Dictionary<Type, Feature> features = new Dictionary<Type, Feature>();
        private readonly Dictionary<int, Feature> featuresByIndex = new Dictionary<int, Feature>();
        private readonly object notificationLock = new object();
        private Task notifications = Task.CompletedTask;
        private int softwareId;
        private byte[] pendingRequest;
        private TaskCompletionSource<byte[]> pendingReply;

        private HidppDevice(HidppChannel channel, HidppDeviceIndex index, string id, int productId)
        {
            this.channel = channel;
            Index = index;
            Id = id;
            ProductId = productId;
            IsConnected = true;
            channel.Add(this);
        }

        /// <summary>
        /// Raised with false when the device's stream ends or fails.
        /// </summary>
        public event Action<HidppDevice, bool> ConnectionChanged;

        public bool IsConnected { get; private set; }

        /// <summary>
        /// Unique per device and stable while it stays plugged in.
        /// </summary>
        public string Id { get; }

        public HidppDeviceIndex Index { get; }

        public HidppDeviceType DeviceType { get; private set; }

        /// <summary>
        /// The USB product id of the interface the device answers on.
        /// </summary>
        public int ProductId { get; }

        public Task<Version> ProtocolVersion { get; private set; }

        /// <summary>
        /// Opens the HID++ devices on one interface: the device at index 0xFF and, when that is a
        /// HID++ 1.0 receiver, each paired device that answers at 1..6. Requests go out on
        /// <paramref name="stream"/>; <paramref name="shortReports"/>, when the interface has one,
        /// is where its short reports come in.
        /// </summary>
        public static async Task<List<HidppDevice>> Open(Stream stream, string id, int productId, Stream shortReports = null)
        {
            var channel = new HidppChannel(stream, shortReports);
            var opened = new List<HidppDevice>();
            try
            {
                var first = new HidppDevice(channel, HidppDeviceIndex.RECEIVER, id, productId);
                await first.Init();
                opened.Add(first);
                if (first.DeviceType == HidppDeviceType.RECEIVER)
                {
                    for (int index = 1; index <= 6; index++)
                    {
                        var paired = new HidppDevice(channel, (HidppDeviceIndex)index, id + ":" + index, productId);
                        try
                        {
                            await paired.Init();
                            if ((await paired.ProtocolVersion).Major >= 2)
                            {
                                opened.Add(paired);
                                continue;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        channel.Remove(paired);
                    }
                }
            }
            catch (Exception)
            {
                channel.Close();
                throw;
            }
            return opened;
        }

        /// <summary>
        /// Closes the interface the device answers on, which disconnects every device on it.
        /// </summary>
        public void Close()
        {
            channel.Close();
        }

        private async Task Init()
        {
            Version version;
            try
            {
                var pong = await Request(0, 1, 0, 0, 0x5A);
                version = new Version(pong[0], pong[1]);
            }
            catch (ResponseError e) when (e.IsProtocol10 && e.ErrorCode == 1)
            {
                version = new Version(1, 0);
            }
            ProtocolVersion = Task.FromResult(version);
            featureTable[0x0000] = new FeatureDescr(0x0000, 0, FeatureOptions.NONE, 0);

            if (version.Major < 2)
            {
                if (Index == HidppDeviceIndex.RECEIVER)
                {
                    DeviceType = HidppDeviceType.RECEIVER;
                }
                return;
            }

            var featureSet = await Request(0, 0, 0x00, 0x01);
            if (featureSet[0] != 0)
            {
                int setIndex = featureSet[0];
                featureTable[0x0001] = new FeatureDescr(0x0001, setIndex, (FeatureOptions)featureSet[1], featureSet[2]);
                int count = (await Request(setIndex, 0))[0];
                for (int index = 1; index <= count; index++)
                {
                    var entry = await Request(setIndex, 1, (byte)index);
                    int featureId = (entry[0] << 8) | entry[1];
                    featureTable[featureId] = new FeatureDescr(featureId, index, (FeatureOptions)entry[2], entry[3]);
                }
            }

            var nameAndType = GetFeature<Feature0005>();
            if (nameAndType != null)
            {
                DeviceType = await nameAndType.GetDeviceType();
            }
        }

        /// <summary>
        /// The feature of type T, built once; null when the device lacks it. T states its id in a
        /// public static int FeatureId.
        /// </summary>
        public T GetFeature<T>() where T : Feature
        {
            lock (features)
            {
                Feature feature;
                if (features.TryGetValue(typeof(T), out feature))
                {
                    return (T)feature;
                }

                var idField = typeof(T).GetField("FeatureId", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                FeatureDescr descr;
                if (idField == null || !featureTable.TryGetValue((int)idField.GetValue(null), out descr))
                {
                    return null;
                }

                var withDevice = typeof(T).GetConstructor(new[] { typeof(HidppDevice) });
                feature = withDevice != null ? (Feature)withDevice.Invoke(new object[] { this }) : (Feature)Activator.CreateInstance(typeof(T));
                feature.Attach(this, descr);
                features[typeof(T)] = feature;
                featuresByIndex[descr.index] = feature;
                return (T)feature;
            }
        }

        public Task<bool> HasFeature(int featureId)
        {
            return Task.FromResult(featureTable.ContainsKey(featureId));
        }

        /// <summary>
        /// Sends a long request report and returns the 16 parameter bytes of its reply. An error
        /// reply throws ResponseError; no reply within ReplyTimeout throws TimeoutException.
        /// </summary>
        internal async Task<byte[]> Request(int featureIndex, int function, params byte[] parameters)
        {
            await requestLock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (!IsConnected)
                {
                    throw new IOException("Device not connected");
                }
                softwareId = softwareId % 15 + 1;
                var report = new byte[20];
                report[0] = 0x11;
                report[1] = (byte)Index;
                report[2] = (byte)featureIndex;
                report[3] = (byte)((function << 4) | softwareId);
                Array.Copy(parameters, 0, report, 4, Math.Min(parameters.Length, 16));

                var reply = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
                lock (notificationLock)
                {
                    pendingRequest = report;
                    pendingReply = reply;
                }
                channel.Write(report);

                if (await Task.WhenAny(reply.Task, Task.Delay(ReplyTimeout)).ConfigureAwait(false) != reply.Task)
                {
                    throw new TimeoutException(string.Format("No reply from device {0} to feature index {1} function {2}", Id, featureIndex, function));
                }
                return await reply.Task.ConfigureAwait(false);
            }
            finally
            {
                lock (notificationLock)
                {
                    pendingRequest = null;
                    pendingReply = null;
                }
                requestLock.Release();
            }
        }

        /// <summary>
        /// Called on the reader thread for each report carrying this device's index.
        /// </summary>
        internal void OnReport(byte[] report)
        {
            byte[] request;
            TaskCompletionSource<byte[]> reply;
            lock (notificationLock)
            {
                request = pendingRequest;
                reply = pendingReply;
            }

            bool error20 = report[0] == 0x11 && report[2] == 0xFF;
            bool error10 = report[0] == 0x10 && report[2] == 0x8F;
            if (error20 || error10)
            {
                if (request != null && report[3] == request[2] && report[4] == request[3])
                {
                    reply.TrySetException(new ResponseError(report[5], request, report));
                }
                return;
            }
            if (report[0] != 0x11 || report.Length < 20)
            {
                return;
            }

            var payload = new byte[16];
            Array.Copy(report, 4, payload, 0, 16);
            if ((report[3] & 0x0F) != 0)
            {
                if (request != null && report[2] == request[2] && report[3] == request[3])
                {
                    reply.TrySetResult(payload);
                }
                return;
            }

            // Software id 0: a notification. They are handed on in order, off the reader thread,
            // so a handler may make requests of its own.
            Feature feature;
            lock (features)
            {
                featuresByIndex.TryGetValue(report[2], out feature);
            }
            if (feature != null)
            {
                lock (notificationLock)
                {
                    notifications = notifications.ContinueWith(_ => feature.OnNotification(report[3] >> 4, payload), TaskScheduler.Default);
                }
            }
        }

        internal void OnDisconnected()
        {
            TaskCompletionSource<byte[]> reply;
            lock (notificationLock)
            {
                if (!IsConnected)
                {
                    return;
                }
                IsConnected = false;
                reply = pendingReply;
            }
            reply?.TrySetException(new IOException("Device not connected"));
            ConnectionChanged?.Invoke(this, false);
        }
    }
}
