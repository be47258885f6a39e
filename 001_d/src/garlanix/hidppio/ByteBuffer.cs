namespace garlanix.hidppio
{
    /// <summary>
    /// A managed buffer of raw parameter bytes. It always owns its bytes: the pointer constructor
    /// copies, and Clone gives a copy that shares nothing with its source.
    /// </summary>
    public class ByteBuffer
    {
        private readonly byte[] bytes;

        public ByteBuffer(int size)
        {
            bytes = new byte[size];
        }

        public unsafe ByteBuffer(sbyte* source, uint size)
        {
            bytes = new byte[size];
            for (int i = 0; i < size; i++)
            {
                bytes[i] = (byte)source[i];
            }
        }

        public byte this[int index]
        {
            get { return bytes[index]; }
            set { bytes[index] = value; }
        }

        public ByteBuffer Clone()
        {
            var copy = new ByteBuffer(bytes.Length);
            bytes.CopyTo(copy.bytes, 0);
            return copy;
        }
    }
}
