using System.Threading.Tasks;

namespace garlanix.hidppio
{
    /// <summary>
    /// [0x0003] Device information
    /// </summary>
    public sealed class Feature0003 : Feature
    {
        public static int FeatureId = 0x0003;

        public async Task<DeviceInfo> GetDeviceInfo()
        {
            var reply = await Request(0);
            var info = new DeviceInfo();
            info.entity_count = reply[0];
            info.unit_id = (reply[1] << 24) | (reply[2] << 16) | (reply[3] << 8) | reply[4];
            info.transport = (reply[5] << 8) | reply[6];
            // The six model-id bytes fill the top six bytes of the long, so a first product id of
            // 0xC08B reads 0xC08B000000000000.
            for (int i = 7; i <= 12; i++)
            {
                info.model_id = (info.model_id << 8) | reply[i];
            }
            info.model_id <<= 16;
            info.extended_model_id = reply[13];
            info.capabilities = reply[14];
            return info;
        }
    }

    /// <summary>
    /// What feature 0x0003 reports about a device.
    /// </summary>
    public class DeviceInfo
    {
        public int entity_count;
        public int unit_id;
        /// <summary>
        /// Transport bits: which of USB, eQuad, Bluetooth and the like the model ids are for.
        /// </summary>
        public int transport;
        /// <summary>
        /// Up to three 16-bit product ids, in the top six bytes.
        /// </summary>
        public long model_id;
        public int extended_model_id;
        public int capabilities;
    }
}
