// Part of the stand-in mouse: a Stream that hands out the reports queued on it, one a Read, as a
// HID handle does. The mouse and its receiver's short-report stream are both one.
using System;
using System.Collections.Concurrent;
using System.IO;

namespace StandIn
{
    public abstract class ReportStream : Stream
    {
        protected readonly BlockingCollection<byte[]> outgoing = new BlockingCollection<byte[]>();

        public override int Read(byte[] buffer, int offset, int count)
        {
            byte[] report;
            if (!outgoing.TryTake(out report, System.Threading.Timeout.Infinite))
            {
                return 0;
            }
            int length = Math.Min(report.Length, count);
            Array.Copy(report, 0, buffer, offset, length);
            return length;
        }

        /// <summary>
        /// Unplugging: Read returns 0 once the reports already sent are read.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            outgoing.CompleteAdding();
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
