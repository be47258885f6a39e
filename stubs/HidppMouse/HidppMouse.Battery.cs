// The unified-battery part (0x1004) of the stand-in mouse: its status, and the level moving.
namespace StandIn
{
    public partial class HidppMouse
    {
        private int batteryPercent = 80;
        private byte batteryLevel = 0x04;   // GOOD
        private byte batteryCharging = 0x00; // discharging

        partial void AddBattery()
        {
            AddFeature(0x1004, 0, UnifiedBattery);
        }

        /// <summary>
        /// The battery moves to <paramref name="percent"/>, level bit <paramref name="level"/> and
        /// charging status <paramref name="chargingStatus"/>; the mouse sends event 0 with it.
        /// </summary>
        public void ChangeBattery(int percent, byte level, byte chargingStatus)
        {
            lock (handlers)
            {
                batteryPercent = percent;
                batteryLevel = level;
                batteryCharging = chargingStatus;
                Notify(0x1004, 0, BatteryStatus());
            }
        }

        /// <summary>
        /// [0] percent, [1] level bit, [2] charging status, [3] external power (any status but
        /// discharging).
        /// </summary>
        private byte[] BatteryStatus()
        {
            return new byte[] { (byte)batteryPercent, batteryLevel, batteryCharging, (byte)(batteryCharging != 0 ? 1 : 0) };
        }

        private byte[] UnifiedBattery(int function, byte[] p)
        {
            switch (function)
            {
                case 1:
                    return BatteryStatus();
                default:
                    throw InvalidFunction;
            }
        }
    }
}
