using System.Linq;
using System.Threading.Tasks;
using garlanix.hidppio;
using garlanix.hidppio.errors;
using StandIn;
using Xunit;

namespace OnboardMemoryManager.Tests
{
    public class Feature2201Tests
    {
        [Fact]
        public async Task Dpi_is_read_set_and_read_back()
        {
            using var mouse = new HidppMouse();
            var dpi = (await Mouse.Open(mouse)).GetFeature<Feature2201>();

            var before = await dpi.GetSensorDPI(0);
            // Before any set, sensor 0 reports 800 as both its current and its default DPI.
            Assert.Equal((800, 800), (before.dpi, before.default_dpi));

            await dpi.SetSensorDPI(0, 1600, 1);
            var after = await dpi.GetSensorDPI(0);
            // The set changes only the current value; the default still reads 800.
            Assert.Equal((1600, 800), (after.dpi, after.default_dpi));
        }

        [Fact]
        public async Task Dpi_list_becomes_a_stepped_range_and_single_values()
        {
            using var mouse = new HidppMouse();
            var dpi = (await Mouse.Open(mouse)).GetFeature<Feature2201>();

            var ranges = await dpi.GetSensorDPIList(0);

            // The list comes back as one stepped range, 200 to 3200 in steps of 50, followed by
            // single values written as ranges whose start equals their end with a step of 1.
            Assert.Equal(new[] { (200, 50, 3200), (4000, 1, 4000), (8000, 1, 8000), (12000, 1, 12000) },
                ranges.values.Select(r => (r.start, r.step, r.end)));
        }

        [Fact]
        public async Task Dpi_outside_the_list_is_refused_by_the_device()
        {
            using var mouse = new HidppMouse();
            var dpi = (await Mouse.Open(mouse)).GetFeature<Feature2201>();

            // 3225 lies above the 3200 top of the stepped range and matches none of the single
            // values, so the device answers with a ResponseError instead of a result.
            var error = await Assert.ThrowsAsync<ResponseError>(() => dpi.SetSensorDPI(0, 3225, 0));

            Assert.Equal(2, error.ErrorCode);
            // The refused set leaves the current DPI at its starting 800.
            Assert.Equal(800, (await dpi.GetSensorDPI(0)).dpi);
        }
    }
}
