// The stand-in mouse paired behind a receiver: it answers at index 1, and the receiver answers
// the other indexes with HID++ 1.0 errors in short reports. Those come out through ShortReports,
// a second stream, as a receiver's short-report collection does on Windows.
using System;
using System.Collections.Concurrent;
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
            var reports = (ShortReports as ShortReportStream)?.Reports;
            reports?.Add(new byte[] { 0x10, index, 0x8F, subId, address, (byte)(index == 0xFF ? 1 : 8), 0 });
        }

        private sealed class ShortReportStream : Stream
        {
            internal readonly BlockingCollection<byte[]> Reports = new BlockingCollection<byte[]>();

            public override int Read(byte[] buffer, int offset, int count) => Take(Reports, buffer, offset, count);

            protected override void Dispose(bool disposing)
            {
                Reports.CompleteAdding();
                base.Dispose(disposing);
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }
    }
}
