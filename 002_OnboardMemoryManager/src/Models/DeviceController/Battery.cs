using garlanix.hidppio;
using OnboardMemoryManager.Controllers.Battery;
using System;

namespace OnboardMemoryManager.Models.DeviceController
{
    /// <summary>
    /// Reads a mouse's battery through feature 0x1004 and raises OnBatteryStatus with every status
    /// it gets: the one read when it is made and each one the device reports afterwards.
    /// </summary>
    public class Battery
    {
        public class OnBatteryStatusEventArgs : EventArgs
        {
            public BATTERY_LEVEL Level { get; set; }
            public CHARGE_STATE State { get; set; }
            public int Percent { get; set; }
        }

        private EventHandler<OnBatteryStatusEventArgs> _onBatteryStatus;
        private OnBatteryStatusEventArgs _lastStatus;

        /// <summary>
        /// A handler added after a status arrived gets that status at once, so the one read while
        /// constructing is not lost.
        /// </summary>
        public event EventHandler<OnBatteryStatusEventArgs> OnBatteryStatus
        {
            add
            {
                OnBatteryStatusEventArgs last;
                lock (this)
                {
                    _onBatteryStatus += value;
                    last = _lastStatus;
                }
                if (last != null)
                {
                    value(this, last);
                }
            }
            remove
            {
                lock (this)
                {
                    _onBatteryStatus -= value;
                }
            }
        }

        /// <summary>
        /// Reads the status synchronously; the mouse builds its battery controller on a pool
        /// thread. A mouse without the feature never raises a status.
        /// </summary>
        public Battery(HIDMouse mouse)
        {
            var feature = mouse.HidppDeviceHandle.GetFeature<Feature1004>();
            if (feature == null)
            {
                return;
            }
            feature.BatteryStatusBroadcast += onStatus;
            onStatus(feature.GetBatteryStatus().GetAwaiter().GetResult());
        }

        private void onStatus(Feature1004.BatteryStatus status)
        {
            var args = new OnBatteryStatusEventArgs { Level = level(status), State = state(status.charging_status), Percent = status.state_of_charge };
            EventHandler<OnBatteryStatusEventArgs> handler;
            lock (this)
            {
                _lastStatus = args;
                handler = _onBatteryStatus;
            }
            handler?.Invoke(this, args);
        }

        private static BATTERY_LEVEL level(Feature1004.BatteryStatus status)
        {
            if (status.charging_status == Feature1004.CHARGING_STATUS.INVALID)
            {
                return BATTERY_LEVEL.INVALID;
            }
            switch ((Feature1004.BATTERY_LEVEL)status.battery_level)
            {
                case Feature1004.BATTERY_LEVEL.FULL: return BATTERY_LEVEL.FULL;
                case Feature1004.BATTERY_LEVEL.GOOD: return BATTERY_LEVEL.GOOD;
                case Feature1004.BATTERY_LEVEL.LOW: return BATTERY_LEVEL.LOW;
                case Feature1004.BATTERY_LEVEL.CRITICAL: return BATTERY_LEVEL.EMPTY;
                default: return BATTERY_LEVEL.INVALID;
            }
        }

        private static CHARGE_STATE state(Feature1004.CHARGING_STATUS status)
        {
            switch (status)
            {
                case Feature1004.CHARGING_STATUS.CHARGING:
                case Feature1004.CHARGING_STATUS.CHARGING_SLOW:
                case Feature1004.CHARGING_STATUS.WIRELESS_CHARGING:
                    return CHARGE_STATE.CHARGING;
                case Feature1004.CHARGING_STATUS.CHARGE_COMPLETE: return CHARGE_STATE.CHARGE_COMPLETE;
                case Feature1004.CHARGING_STATUS.CHARGE_ERROR: return CHARGE_STATE.CHARGE_ERROR;
                default: return CHARGE_STATE.DISCHARGING;
            }
        }
    }
}
