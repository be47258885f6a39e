using System;
using System.Threading;
using System.Threading.Tasks;
using garlanix.hidppio;
using garlanix.hidppio.errors;
using StandIn;
using Xunit;

namespace OnboardMemoryManager.Tests
{
    public class HidppDeviceTests
    {
        [Fact]
        public async Task Opening_reads_version_type_and_feature_table()
        {
            // Feature 0x8070 is enabled with its lighting flagged as hidden, so the feature table
            // should mark it SOFTWARE_HIDDEN.
            var device = await Mouse.Open(new HidppMouse(0x8070, lightingHidden: true));

            Assert.True(device.IsConnected);
            Assert.Equal(new Version(4, 2), await device.ProtocolVersion);
            Assert.Equal(HidppDeviceType.MOUSE, device.DeviceType);
            Assert.Equal(HidppDeviceIndex.RECEIVER, device.Index);
            // Only 0x8070 lighting is present, so the table has no 0x8071 and GetFeature gives
            // null for it.
            Assert.True(await device.HasFeature(0x8100));
            Assert.False(await device.HasFeature(0x8071));
            Assert.Null(device.GetFeature<Feature8071>());

            var lighting = device.GetFeature<Feature8070>();
            // GetFeature returns the same instance on a second call instead of building a new one.
            Assert.Same(lighting, device.GetFeature<Feature8070>());
            Assert.True(lighting.Descr.Options.HasFlag(FeatureOptions.SOFTWARE_HIDDEN));
            Assert.Equal(0x8070, lighting.Descr.id);
            Assert.False(device.GetFeature<Feature0005>().Descr.Options.HasFlag(FeatureOptions.SOFTWARE_HIDDEN));
        }

        [Fact]
        public async Task Name_and_model_id()
        {
            var device = await Mouse.Open(new HidppMouse());

            Assert.Equal(HidppMouse.Name, await device.GetFeature<Feature0005>().GetDeviceName());
            // The model id constant is above long.MaxValue, so it is cast unchecked to the
            // negative long that the field holds.
            Assert.Equal(unchecked((long)0xC0AA000000000000), (await device.GetFeature<Feature0003>().GetDeviceInfo()).model_id);
        }

        [Fact]
        public async Task A_receiver_and_the_mouse_paired_to_it_open_over_two_streams()
        {
            var mouse = new HidppMouse(pairedToReceiver: true);
            // Opening over a mouse paired to a receiver yields two devices: the receiver first,
            // then the mouse at index 1. The mouse's features work through it, down to reading
            // onboard profile 1.
            var devices = await HidppDevice.Open(mouse, "receiver", 0xC5AA, mouse.ShortReports);

            Assert.Equal(2, devices.Count);
            Assert.Equal((HidppDeviceType.RECEIVER, new Version(1, 0)), (devices[0].DeviceType, await devices[0].ProtocolVersion));
            var paired = devices[1];
            Assert.Equal((HidppDeviceIndex)1, paired.Index);
            Assert.Equal(HidppDeviceType.MOUSE, paired.DeviceType);
            Assert.Equal(HidppMouse.Name, await paired.GetFeature<Feature0005>().GetDeviceName());
            Assert.Equal("Everyday", (await paired.GetFeature<Feature8100>().ReadProfile(1)).name);
        }

        [Fact]
        public async Task A_stream_that_ends_disconnects_the_device()
        {
            var mouse = new HidppMouse();
            var device = await Mouse.Open(mouse);
            var changed = new TaskCompletionSource<bool>();
            // ConnectionChanged passes the new state. Disposing the mouse ends its stream, which
            // must raise false within five seconds.
            device.ConnectionChanged += (d, connected) => changed.TrySetResult(connected);

            mouse.Dispose();

            Assert.False(await changed.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.False(device.IsConnected);
            // After the disconnect, a feature request fails with an IOException.
            await Assert.ThrowsAsync<System.IO.IOException>(() => device.GetFeature<Feature0005>().GetDeviceName());
        }
    }
}
