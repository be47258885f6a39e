// Stand-in for the device: a System.IO.Stream that plays a HID++ 2.0 mouse, corded or behind a
// receiver (HidppMouse.Receiver.cs). Write takes a request report, Read returns the replies and
// notifications, answered from the mouse's own state (its features, onboard memory, DPI, battery,
// lighting). Calls on it stand for the user pressing a button or the battery level moving.
// It uses no class of the library.
using System;
using System.Collections.Generic;
using System.Text;

namespace StandIn
{
    public partial class HidppMouse : ReportStream
    {
        public const int ModelId = 0xC0AA;
        public const string Name = "HID++ Stand-in Gaming Mouse";

        private readonly List<int> featureIds = new List<int>();
        private readonly List<byte> featureTypes = new List<byte>();
        private readonly Dictionary<int, Func<int, byte[], byte[]>> handlers = new Dictionary<int, Func<int, byte[], byte[]>>();

        /// <summary>
        /// The sensor's current DPI: 0x2201 reads and sets it; the onboard profiles set it when a
        /// profile or one of its DPI steps becomes active.
        /// </summary>
        private int currentDpi = 800;

        /// <summary>
        /// A mouse with the lighting feature <paramref name="lightingFeatureId"/> (0x8070 or
        /// 0x8071), marked hidden from software when <paramref name="lightingHidden"/> is set;
        /// paired at index 1 behind a receiver when <paramref name="pairedToReceiver"/> is set.
        /// </summary>
        public HidppMouse(int lightingFeatureId = 0x8071, bool lightingHidden = false, bool pairedToReceiver = false)
        {
            if (pairedToReceiver)
            {
                deviceIndex = 1;
                ShortReports = new ShortReportStream();
            }
            AddFeature(0x0000, 0, Root);
            AddFeature(0x0001, 0, FeatureSet);
            AddFeature(0x0003, 0, DeviceInformation);
            AddFeature(0x0005, 0, NameAndType);
            AddOnboardProfiles();
            AddAdjustableDpi();
            AddBattery();
            AddLighting(lightingFeatureId, (byte)(lightingHidden ? 0x40 : 0));
        }

        partial void AddOnboardProfiles();

        partial void AddAdjustableDpi();

        partial void AddBattery();

        partial void AddLighting(int featureId, byte type);

        private void AddFeature(int id, byte type, Func<int, byte[], byte[]> handler)
        {
            featureIds.Add(id);
            featureTypes.Add(type);
            handlers[id] = handler;
        }

        /// <summary>
        /// The mouse refuses a request with this HID++ 2.0 error code.
        /// </summary>
        private sealed class HidppError : Exception
        {
            public readonly byte Code;

            public HidppError(byte code)
            {
                Code = code;
            }
        }

        private static readonly HidppError InvalidArgument = new HidppError(2);
        private static readonly HidppError InvalidFunction = new HidppError(7);

        public override void Write(byte[] buffer, int offset, int count)
        {
            // The mouse answers long reports at its own index; behind a receiver, the receiver
            // answers the others.
            if (count < 20 || buffer[offset] != 0x11)
            {
                return;
            }
            if (buffer[offset + 1] != deviceIndex)
            {
                AnswerAsReceiver(buffer[offset + 1], buffer[offset + 2], buffer[offset + 3]);
                return;
            }
            int index = buffer[offset + 2];
            byte fnSw = buffer[offset + 3];
            var parameters = new byte[16];
            Array.Copy(buffer, offset + 4, parameters, 0, 16);

            var reply = new byte[20];
            reply[0] = 0x11;
            reply[1] = deviceIndex;
            try
            {
                if (index >= featureIds.Count)
                {
                    throw new HidppError(6);
                }
                byte[] payload;
                lock (handlers)
                {
                    payload = handlers[featureIds[index]](fnSw >> 4, parameters);
                }
                reply[2] = (byte)index;
                reply[3] = fnSw;
                Array.Copy(payload, 0, reply, 4, Math.Min(payload.Length, 16));
            }
            catch (HidppError error)
            {
                reply[2] = 0xFF;
                reply[3] = (byte)index;
                reply[4] = fnSw;
                reply[5] = error.Code;
            }
            outgoing.Add(reply);
        }

        /// <summary>
        /// Sends event <paramref name="eventId"/> of a feature, as the mouse does when its state
        /// changes.
        /// </summary>
        private void Notify(int featureId, int eventId, params byte[] payload)
        {
            var report = new byte[20];
            report[0] = 0x11;
            report[1] = deviceIndex;
            report[2] = (byte)featureIds.IndexOf(featureId);
            report[3] = (byte)(eventId << 4);
            Array.Copy(payload, 0, report, 4, Math.Min(payload.Length, 16));
            outgoing.Add(report);
        }

        /// <summary>
        /// Unplugging ends the receiver's short-report stream too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            ShortReports?.Dispose();
            base.Dispose(disposing);
        }

        private byte[] Root(int function, byte[] p)
        {
            switch (function)
            {
                case 0:
                    int index = featureIds.IndexOf((p[0] << 8) | p[1]);
                    return index < 0 ? new byte[3] : new byte[] { (byte)index, featureTypes[index], 0 };
                case 1:
                    return new byte[] { 4, 2, p[2] };
                default:
                    throw InvalidFunction;
            }
        }

        private byte[] FeatureSet(int function, byte[] p)
        {
            switch (function)
            {
                case 0:
                    return new byte[] { (byte)(featureIds.Count - 1) };
                case 1:
                    if (p[0] == 0 || p[0] >= featureIds.Count)
                    {
                        throw InvalidArgument;
                    }
                    return new byte[] { (byte)(featureIds[p[0]] >> 8), (byte)featureIds[p[0]], featureTypes[p[0]], 0 };
                default:
                    throw InvalidFunction;
            }
        }

        private byte[] DeviceInformation(int function, byte[] p)
        {
            if (function != 0)
            {
                throw InvalidFunction;
            }
            // One entity, unit id 12345678, transport USB (bit 2), model id first product id.
            return new byte[] { 1, 0x12, 0x34, 0x56, 0x78, 0x00, 0x04, ModelId >> 8, ModelId & 0xFF, 0, 0, 0, 0, 0, 0x01 };
        }

        private byte[] NameAndType(int function, byte[] p)
        {
            var name = Encoding.UTF8.GetBytes(Name);
            switch (function)
            {
                case 0:
                    return new byte[] { (byte)name.Length };
                case 1:
                    if (p[0] >= name.Length)
                    {
                        throw InvalidArgument;
                    }
                    var part = new byte[16];
                    Array.Copy(name, p[0], part, 0, Math.Min(16, name.Length - p[0]));
                    return part;
                case 2:
                    return new byte[] { 3 };
                default:
                    throw InvalidFunction;
            }
        }

        public override bool CanWrite => true;
    }
}
