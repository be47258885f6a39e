// The stand-in mouse paired behind a receiver: it answers at index 1, and the receiver answers
// the other indexes with HID++ 1.0 errors in short reports. Those come out through ShortReports,
// a second stream, as a receiver's short-report collection does on Windows.
using System.IO;

namespace StandIn
{
    public partial class HidppMouse
    {
        private readonly byte deviceIndex = 0xFF;

        /// <summary>
        /// The receiver's short reports; null for a corded mouse.
        /// </summary>
        public Stream ShortReports { get; }

        /// <summary>
        /// The receiver at 0xFF takes no HID++ 2.0 request (error 1, invalid sub-id); no device is
        /// paired at another index (error 8, unknown device).
        /// </summary>
        private void AnswerAsReceiver(byte index, byte subId, byte address)
        {
            (ShortReports as ShortReportStream)?.Add(new byte[] { 0x10, index, 0x8F, subId, address, (byte)(index == 0xFF ? 1 : 8), 0 });
        }

        private sealed class ShortReportStream : ReportStream
        {
            internal void Add(byte[] report) => outgoing.Add(report);
        }
    }
}
