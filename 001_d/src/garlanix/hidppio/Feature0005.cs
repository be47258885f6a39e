using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace garlanix.hidppio
{
    /// <summary>
    /// [0x0005] Device name and type
    /// </summary>
    public sealed class Feature0005 : Feature
    {
        public static int FeatureId = 0x0005;

        /// <summary>
        /// Reads the whole name, in as many calls as its length needs.
        /// </summary>
        public async Task<string> GetDeviceName()
        {
            int length = (await Request(0))[0];
            var name = new List<byte>();
            while (name.Count < length)
            {
                var part = await Request(1, (byte)name.Count);
                for (int i = 0; i < part.Length && name.Count < length; i++)
                {
                    name.Add(part[i]);
                }
            }
            return Encoding.UTF8.GetString(name.ToArray()).TrimEnd('\0');
        }

        public async Task<HidppDeviceType> GetDeviceType()
        {
            return (HidppDeviceType)(await Request(2))[0];
        }
    }
}
