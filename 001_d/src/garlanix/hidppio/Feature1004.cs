/*
 * Reads a device's battery status over feature 0x1004, both on request and from pushed
 * notifications. GetBatteryStatus sends function 1 through the inherited Request, and
 * OnNotification handles event 0. Both pass the bytes to ReadBatteryStatus, so replies and
 * broadcasts decode the same way. Only notifications reach subscribers of BatteryStatusBroadcast.
 */
namespace garlanix.hidppio
{
    /// <summary>
    /// [0x1004] Unified battery feature
    /// </summary>
    public sealed class Feature1004 : Feature
    {
        public static int FeatureId = 0x1004;

        private BatteryStatusEventHandler m_on_battery_status_event;

        /// <summary>
        /// Raised when the device reports a new battery status.
        /// </summary>
        public event System.Action<BatteryStatus> BatteryStatusBroadcast;

        protected void raise_BatteryStatusBroadcast(BatteryStatus status)
        {
            // Copies the event into a local first, so a subscriber removed between the null check
            // and the call cannot leave a null delegate to invoke.
            System.Action<BatteryStatus> handler = BatteryStatusBroadcast;
            if (handler != null)
            {
                handler(status);
            }
        }

        /// <summary>
        /// Reads the battery status (function 1).
        /// </summary>
        public async System.Threading.Tasks.Task<BatteryStatus> GetBatteryStatus()
        {
            return ReadBatteryStatus(await Request(1));
        }

        /// <summary>
        /// Event 0 carries the same bytes as GetBatteryStatus's reply and raises
        /// BatteryStatusBroadcast.
        /// </summary>
        protected internal override void OnNotification(int eventId, byte[] payload)
        {
            // Any other event id is ignored without error.
            if (eventId == 0)
            {
                raise_BatteryStatusBroadcast(ReadBatteryStatus(payload));
            }
        }

        /// <summary>
        /// Takes the first three bytes in order: state of charge, level, then charging status. A
        /// payload shorter than three bytes throws IndexOutOfRangeException.
        /// </summary>
        private static BatteryStatus ReadBatteryStatus(byte[] payload)
        {
            var status = new BatteryStatus();
            status.state_of_charge = payload[0];
            status.battery_level = payload[1];
            // A byte above 6 has no named CHARGING_STATUS member but is still stored as that
            // number.
            status.charging_status = (CHARGING_STATUS)payload[2];
            return status;
        }

        /// <summary>
        /// Battery capabilities of the device.
        /// </summary>
        public class Capabilities
        {
            public int supported_levels;
            public bool rechargeable_cap;
            public bool state_of_charge_cap;

            public Capabilities()
            {
                supported_levels = 0;
                rechargeable_cap = false;
                state_of_charge_cap = false;
            }
        }

        /// <summary>
        /// Current battery status.
        /// </summary>
        public class BatteryStatus
        {
            public int state_of_charge;
            public int battery_level;
            public CHARGING_STATUS charging_status;

            public BatteryStatus()
            {
                state_of_charge = 0;
                battery_level = 0;
                // INVALID marks a status that no payload has filled yet.
                charging_status = CHARGING_STATUS.INVALID;
            }
        }

        /// <summary>
        /// Each member is a single bit (1, 2, 4, 8), so values can be combined and tested with a
        /// mask.
        /// </summary>
        public enum BATTERY_LEVEL : byte
        {
            CRITICAL = 0x01,
            LOW = 0x02,
            GOOD = 0x04,
            FULL = 0x08
        }

        unsafe private delegate void BatteryStatusEventHandler(std.Sender* sender, std.BatteryStatusArgs* battery_status);

        public enum CHARGING_STATUS : byte
        {
            DISCHARING = 0x00,
            CHARGING = 0x01,
            CHARGING_SLOW = 0x02,
            CHARGE_COMPLETE = 0x03,
            CHARGE_ERROR = 0x04,
            WIRELESS_CHARGING = 0x05,
            INVALID = 0x06
        }
    }
}
