using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using garlanix.hidppio;
using OnboardMemoryManager.Models;
using StandIn;
using Xunit;

namespace OnboardMemoryManager.Tests
{
    /// <summary>
    /// The program's DPI and ProfileDirectory models, compiled from its source files.
    /// </summary>
    public class ProgramModelTests
    {
        [Fact]
        public async Task Dpi_steps_are_checked_against_the_sensor_ranges()
        {
            var device = await Mouse.Open(new HidppMouse());
            var ranges = (await device.GetFeature<Feature2201>().GetSensorDPIList(0)).values;
            // The ranges come from the device, so the checks below run against 200 to 3200 in
            // steps of 50, plus 4000, 8000 and 12000.
            var dpi = new DPI(800, 0, false, true, false, true, ranges);

            // 450 is 200 + 5 × 50, so it is valid, and so are the listed 8000 and 0. 425 is off
            // the 50 step, and 5000 is in no range.
            Assert.True(dpi.IsDPIValid(450));
            Assert.True(dpi.IsDPIValid(8000));
            Assert.True(dpi.IsDPIValid(0));
            Assert.False(dpi.IsDPIValid(425));
            Assert.False(dpi.IsDPIValid(5000));

            // 1234 lies 1034 above 200, which is 20.68 steps and rounds to 21 steps, giving 1250.
            // 3400 is nearer 3200 than 4000, 4100 is nearer 4000, and 10 falls below the list and
            // rounds up to its start of 200.
            Assert.Equal(1250, dpi.FindNearestValid(1234));
            Assert.Equal(3200, dpi.FindNearestValid(3400));
            Assert.Equal(4000, dpi.FindNearestValid(4100));
            Assert.Equal(200, dpi.FindNearestValid(10));
        }

        /// <summary>
        /// Builds a directory with 5 profile slots over 16 sectors from plain (sector, enabled)
        /// pairs.
        /// </summary>
        private static ProfileDirectory Directory(params (int sector, bool enabled)[] entries)
        {
            var info = new Feature8100.OnboardProfilesInfo { profile_count = 5, sector_count = 16 };
            return new ProfileDirectory(info, entries.Select(e => new Feature8100.OnboardProfileDirectoryEntry { sector = e.sector, enabled = e.enabled }).ToList());
        }

        [Fact]
        public void Slots_the_device_lacks_are_virtual_and_stay_out_of_the_directory()
        {
            // The two real entries are padded to five slots. The virtual slots show sectors 3, 4
            // and 5, one more than their slot index, even where a real entry already holds sector
            // 3. GetDirectory returns only the real entries, and padding does not count as a
            // modification.
            var directory = Directory((1, true), (3, false));

            Assert.Equal(5, directory.Count());
            Assert.Equal(new[] { false, false, true, true, true }, directory.Select(e => e.Virtual));
            Assert.Equal(new[] { 1, 3, 3, 4, 5 }, directory.Select(e => e.Sector));
            Assert.Equal(new[] { 1, 3 }, directory.GetDirectory().Select(e => e.sector));
            Assert.False(directory.IsModified);
        }

        [Fact]
        public void Validate_gives_enabled_virtual_entries_free_sectors()
        {
            // Enabling virtual slots 2 and 4 and then validating gives them the lowest free
            // sectors: 1 and 3 are taken, so they get 2 and 4. They are appended after the real
            // entries in slot order.
            var directory = Directory((1, true), (3, true));
            directory[2].Enabled = true;
            directory[4].Enabled = true;

            directory.Validate();

            Assert.Equal(2, directory[2].Sector);
            Assert.Equal(4, directory[4].Sector);
            Assert.Equal(new[] { (1, true), (3, true), (2, true), (4, true) }, directory.GetDirectory().Select(e => (e.sector, e.enabled)));
        }

        [Fact]
        public void Validate_refuses_profiles_sharing_a_sector()
        {
            // Two entries on sector 2 are refused even though one of them is disabled.
            var directory = Directory((2, true), (2, false));

            Assert.Throws<InvalidOperationException>(() => directory.Validate());
        }

        [Fact]
        public void A_clone_is_not_changed_by_edits_to_its_source()
        {
            var directory = Directory((1, true), (2, false));
            // The clone is taken before the edit. Enabling slot 1 in the source turns its virtual
            // slot into a new entry on sector 2 in the source only, while the clone keeps its two
            // original entries and stays unmodified.
            var clone = directory.Clone();

            directory[1].Enabled = true;

            Assert.False(clone[1].Enabled);
            Assert.False(clone.IsModified);
            Assert.Equal(new[] { (1, true), (2, false) }, clone.GetDirectory().Select(e => (e.sector, e.enabled)));
            Assert.Equal(new[] { (1, true), (2, true) }, directory.GetDirectory().Select(e => (e.sector, e.enabled)));
        }
    }
}
