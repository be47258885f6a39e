using System;
using System.Threading.Tasks;
using garlanix.hidppio;
using StandIn;
using Xunit;

namespace OnboardMemoryManager.Tests
{
    public class BatteryTests
    {
        /// <summary>
        /// Another feature of the same device, which records every notification it is handed.
        /// </summary>
        public class Listener : Feature
        {
            public static int FeatureId = 0x2201;
            public int Notifications;

            protected override void OnNotification(int eventId, byte[] payload)
            {
                Notifications++;
            }
        }

        [Fact]
        public async Task Status_is_read()
        {
            using var mouse = new HidppMouse();
            var battery = (await Mouse.Open(mouse)).GetFeature<Feature1004>();

            var status = await battery.GetBatteryStatus();
            Assert.Equal((80, (int)Feature1004.BATTERY_LEVEL.GOOD, Feature1004.CHARGING_STATUS.DISCHARING), (status.state_of_charge, status.battery_level, status.charging_status));
        }

        [Fact]
        public async Task A_battery_change_is_broadcast_to_the_battery_feature_only()
        {
            using var mouse = new HidppMouse();
            var device = await Mouse.Open(mouse);
            var battery = device.GetFeature<Feature1004>();
            // Listener binds to 0x2201, a second feature of the same device, so it can show where
            // the battery event is routed.
            var other = device.GetFeature<Listener>();
            var broadcast = new TaskCompletionSource<Feature1004.BatteryStatus>();
            // TrySetResult, because a later broadcast must not throw on an already completed
            // source.
            battery.BatteryStatusBroadcast += s => broadcast.TrySetResult(s);

            mouse.ChangeBattery(15, (byte)Feature1004.BATTERY_LEVEL.LOW, (byte)Feature1004.CHARGING_STATUS.CHARGING);

            // The timeout makes a broadcast that never arrives fail the test instead of hanging
            // it.
            var status = await broadcast.Task.WaitAsync(TimeSpan.FromSeconds(3));
            Assert.Equal((15, (int)Feature1004.BATTERY_LEVEL.LOW, Feature1004.CHARGING_STATUS.CHARGING), (status.state_of_charge, status.battery_level, status.charging_status));
            // The battery event reaches only the feature it belongs to, not every feature of the
            // device.
            Assert.Equal(0, other.Notifications);
        }
    }
}
