using System.Threading.Tasks;
using garlanix.hidppio;
using StandIn;
using Xunit;

namespace OnboardMemoryManager.Tests
{
    public class LightingTests
    {
        [Fact]
        public async Task Colour_led_effects_report_their_zones()
        {
            using var mouse = new HidppMouse(0x8070);
            var lighting = (await Mouse.Open(mouse)).GetFeature<Feature8070>();

            var info = await lighting.GetInfo();
            // Feature 8070 reports two zones, with 1 for both non-volatile and extended
            // capabilities.
            Assert.Equal((2, 1, 1), (info.zone_count, info.nv_capabilities, info.ext_capabilities));

            var primary = await lighting.GetZoneInfo(0);
            // Zone 0 is the primary zone with 4 effects and both always-on and always-off
            // persistency. Zone 1 is the logo zone with 3 effects.
            Assert.Equal((0, Feature8070.LOCATION_EFFECT.PRIMARY, 4), (primary.zone_index, primary.location_effect, primary.effects_number));
            Assert.Equal(Feature8070.PERSISTENCY_CAPABILITIES.ALWAYS_ON | Feature8070.PERSISTENCY_CAPABILITIES.ALWAYS_OFF, primary.persistency_capabilities);
            var logo = await lighting.GetZoneInfo(1);
            Assert.Equal((1, Feature8070.LOCATION_EFFECT.LOGO, 3), (logo.zone_index, logo.location_effect, logo.effects_number));
        }

        [Fact]
        public async Task Rgb_effects_report_device_cluster_and_effect_info()
        {
            using var mouse = new HidppMouse(0x8071);
            var lighting = (await Mouse.Open(mouse)).GetFeature<Feature8071>();

            var device = await lighting.GetDeviceInfo();
            // The device-level answer gives 255 in both index fields and reports 2 clusters.
            Assert.Equal((255, 255, 2, 1, 1), (device.rgb_cluster_index, device.rgb_cluster_effect_index, device.rgb_cluster_count, device.nv_capabilities, device.ext_capabilities));

            var logo = await lighting.GetRGBClusterInfo(1);
            // Cluster 1 is the logo with 4 effects, and its effect index field is also 255. Its
            // location is compared as an int.
            Assert.Equal((1, 255, (int)Feature8071.RGBClusterInfo.LOCATION_EFFECT.LOGO, 4), (logo.rgb_cluster_index, logo.rgb_cluster_effect_index, logo.location_effect, logo.effects_number));
            Assert.Equal(Feature8071.RGBClusterInfo.DISPLAY_PERSISTENCY_CAPABILITIES.EVENT_DISPLAY_ALWAYS_ON, logo.display_persistency_capabilities);
            Assert.Equal(Feature8071.RGBClusterInfo.EFFECT_PERSISTENCY_CAPABILITIES.EFFECT_PERSISTENCE_SUPPORTED_ON_NON_VOLATILE, logo.effect_persistency_capabilities);

            var cycling = await lighting.GetEffectInfo(0, 2);
            // Effect 2 of cluster 0 is cycling, with capabilities 0x8003 and a period of 10000.
            // The same effect index on cluster 1 is pulsing/breathing, so effect indexes are per
            // cluster.
            Assert.Equal((0, 2, Feature8071.EFFECT_ID.CYCLING, 0x8003, 10000), (cycling.rgb_cluster_index, cycling.rgb_cluster_effect_index, cycling.effect_id, cycling.effect_capabilities, cycling.effect_period));
            Assert.Equal(Feature8071.EFFECT_ID.PULSING_BREATHING, (await lighting.GetEffectInfo(1, 2)).effect_id);
        }
    }
}
