using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using garlanix.hidppio;
using StandIn;
using Xunit;
using static garlanix.hidppio.Feature8100;

namespace OnboardMemoryManager.Tests
{
    /// <summary>
    /// Feature8100 through the library over the stand-in mouse's onboard memory: a directory with
    /// sectors 1 (enabled), 2 (disabled) and 3 (enabled), and the out-of-box profile 0x101.
    /// </summary>
    public class Feature8100Tests
    {
        /// <summary>
        /// Opens a fresh device over the given mouse and returns its Feature8100.
        /// </summary>
        private static async Task<Feature8100> Open(HidppMouse mouse)
        {
            return (await Mouse.Open(mouse)).GetFeature<Feature8100>();
        }

        /// <summary>
        /// Builds a directory entry from only its sector and enabled flag, the two fields the tests
        /// compare.
        /// </summary>
        private static OnboardProfileDirectoryEntry Entry(int sector, bool enabled)
        {
            return new OnboardProfileDirectoryEntry { sector = sector, enabled = enabled };
        }

        /// <summary>
        /// Builds a remapped button binding, and any argument not given stays 0.
        /// </summary>
        private static OnboardMacro Remap(REMAPPING_OPCODES opcode, int mouseButton = 0, int key = 0, int modifier = 0, int consumer = 0)
        {
            return new OnboardMacro { button_behavior = BUTTON_BEHAVIOR.REMAPPING, remapping_opcode = opcode, mouse_button = mouseButton, key_code = key, modifier = modifier, consumer_key = consumer };
        }

        /// <summary>
        /// Builds a function-execution binding, and the profile number defaults to 0.
        /// </summary>
        private static OnboardMacro Function(FUNCTION_OPCODES opcode, int profile = 0)
        {
            return new OnboardMacro { button_behavior = BUTTON_BEHAVIOR.FUNCTION_EXECUTION, function_opcode = opcode, enabled_profile = profile };
        }

        /// <summary>
        /// Turns an effect into its type name, its id and its first ten data bytes, so that effects
        /// read back as new objects can be compared by those values.
        /// </summary>
        private static string Effect(Feature8070.EffectData effect)
        {
            return effect.GetType().Name + " " + effect.effect_id + " " + string.Join(",", Enumerable.Range(0, 10).Select(i => effect.data[i]));
        }

        /// <summary>
        /// Compares the scalar fields as one tuple, the DPI and button arrays element by element,
        /// and the effects through their Effect strings.
        /// </summary>
        private static void AssertSameProfile(OnboardProfile expected, OnboardProfile actual)
        {
            Assert.Equal((expected.report_rate, expected.default_dpi_index, expected.shift_dpi_index, expected.name),
                (actual.report_rate, actual.default_dpi_index, actual.shift_dpi_index, actual.name));
            Assert.Equal(expected.dpis, actual.dpis);
            Assert.Equal(expected.buttons, actual.buttons);
            Assert.Equal(expected.gshift_buttons, actual.gshift_buttons);
            Assert.Equal(expected.effects.Select(Effect), actual.effects.Select(Effect));
        }

        [Fact]
        public async Task Info_gives_the_memory_geometry()
        {
            using var mouse = new HidppMouse();
            var info = await (await Open(mouse)).GetOnboardProfilesInfo();
            // The geometry is 5 profiles, 1 out-of-box profile, 8 buttons and 16 sectors of 256
            // bytes each.
            Assert.Equal((5, 1, 8, 16, 256), (info.profile_count, info.profile_count_oob, info.button_count, info.sector_count, info.sector_size));
        }

        [Fact]
        public async Task Directory_is_read_edited_written_and_read_back()
        {
            using var mouse = new HidppMouse();
            var onboard = await Open(mouse);
            var read = (await onboard.ReadProfileDirectory()).values;
            Assert.Equal(new[] { Entry(1, true), Entry(2, false), Entry(3, true) }, read);
            // The == and != operators on entries compare the sector and the enabled flag, so
            // flipping only the flag makes two entries unequal.
            Assert.True(read[1] == Entry(2, false) && read[1] != Entry(2, true));

            // The entries are copied to a list so the edits leave the array that was read
            // untouched. Dropping the first entry and adding sector 4 shows that the write
            // replaces the whole directory with exactly the given entries.
            var edited = read.ToList();
            edited[1] = Entry(2, true);
            edited.RemoveAt(0);
            edited.Add(Entry(4, false));
            await onboard.WriteProfileDirectory(edited);
            Assert.Equal(edited, (await onboard.ReadProfileDirectory()).values);
        }

        [Fact]
        public async Task Profile_is_decoded_field_by_field()
        {
            using var mouse = new HidppMouse();
            var profile = await (await Open(mouse)).ReadProfile(1);
            Assert.Equal((1000, 1, 0, "Everyday"), (profile.report_rate, profile.default_dpi_index, profile.shift_dpi_index, profile.name));
            Assert.Equal(new[] { 400, 800, 1600, 0, 0 }, profile.dpis);
            // This line checks the == operator on bindings, and the lines after it check Equals
            // through Assert.Equal.
            Assert.True(profile.buttons[0] == Remap(REMAPPING_OPCODES.GENERIC_MOUSE_BUTTON, mouseButton: 1));
            Assert.Equal(Remap(REMAPPING_OPCODES.MAPPED_TO_STANDARD_KEY, key: 0x06, modifier: 0x01), profile.buttons[3]);
            Assert.Equal(Remap(REMAPPING_OPCODES.MAPPED_TO_CONSUMER_KEY, consumer: 0x0CCD), profile.buttons[4]);
            Assert.Equal(Function(FUNCTION_OPCODES.SELECT_NEXT_DPI), profile.buttons[5]);
            Assert.Equal(Function(FUNCTION_OPCODES.ENABLED_PROFILE_SPECIFIC_NUMBER, 3), profile.buttons[6]);
            Assert.Equal(new OnboardMacro { button_behavior = BUTTON_BEHAVIOR.DISABLED }, profile.buttons[8]);
            // A G-shift button can carry a macro address; here it is 0x120.
            Assert.Equal(new OnboardMacro { button_behavior = BUTTON_BEHAVIOR.EXECUTE_MACRO, macro_address = 0x120 }, profile.gshift_buttons[2]);
            // The fixed effect's colour converts to a System.Drawing.Color and compares as pure
            // red.
            Assert.Equal(Color.FromArgb(255, 0, 0), (Color)Assert.IsType<Feature8070.EffectDataFixed>(profile.effects[0]).color);
            Assert.Equal(10000, Assert.IsType<Feature8070.EffectDataCycling>(profile.effects[1]).period);
        }

        [Fact]
        public async Task Edited_profiles_written_together_read_back_with_only_their_edits()
        {
            using var mouse = new HidppMouse();
            var onboard = await Open(mouse);
            var first = await onboard.ReadProfile(1);
            var third = await onboard.ReadProfile(3);
            first.report_rate = 500;
            first.dpis[3] = 2400;
            first.name = "Edited";
            // Profile 1 gets scalar, DPI, name and button edits, and profile 3 gets G-shift and
            // effect edits, so a read-back that shows any cross-talk between the two writes fails.
            first.buttons[7] = Function(FUNCTION_OPCODES.SELECT_PREVIOUS_DPI);
            first.buttons[2] = new OnboardMacro { button_behavior = BUTTON_BEHAVIOR.DISABLED };
            third.gshift_buttons[0] = Remap(REMAPPING_OPCODES.MAPPED_TO_STANDARD_KEY, key: 0x05, modifier: 0x02);
            third.effects[1] = new Feature8070.EffectDataFixed();
            third.effects[1].data[1] = 0x80;

            // The two writes run together. Each profile must still read back with only its own
            // edits.
            await Task.WhenAll(onboard.WriteProfile(1, first), onboard.WriteProfile(3, third));

            AssertSameProfile(first, await onboard.ReadProfile(1));
            // The test takes button slots as four bytes each from offset 32, so button 2 starts at
            // 32 + 2 * 4 = 40. A disabled button must be stored there as four 0xFF bytes.
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }, mouse.ReadSector(1).Skip(32 + 2 * 4).Take(4));
            AssertSameProfile(third, await onboard.ReadProfile(3));
        }

        [Fact]
        public async Task New_profile_writes_a_valid_sector()
        {
            using var mouse = new HidppMouse();
            var onboard = await Open(mouse);
            // A default-constructed profile with only one DPI and one button set must still
            // produce a sector that reads back equal to it.
            var fresh = new OnboardProfile();
            fresh.dpis[0] = 1000;
            fresh.buttons[0] = Remap(REMAPPING_OPCODES.GENERIC_MOUSE_BUTTON, mouseButton: 1);
            await onboard.WriteProfile(4, fresh);
            AssertSameProfile(fresh, await onboard.ReadProfile(4));
        }

        [Fact]
        public async Task Corrupted_sectors_fail_the_checksum()
        {
            using var mouse = new HidppMouse();
            var onboard = await Open(mouse);
            // The directory read and the profile 2 read both fail once sectors 0 and 2 are
            // corrupted. ThrowsAnyAsync pins only the message, not the exception type.
            mouse.CorruptSector(0);
            mouse.CorruptSector(2);
            Assert.Equal("CRC Checksum Failed", (await Assert.ThrowsAnyAsync<Exception>(() => onboard.ReadProfileDirectory())).Message);
            Assert.Equal("CRC Checksum Failed", (await Assert.ThrowsAnyAsync<Exception>(() => onboard.ReadProfile(2))).Message);
        }

        [Fact]
        public async Task Mode_and_active_profile_are_set_and_read()
        {
            using var mouse = new HidppMouse();
            var onboard = await Open(mouse);
            // The mouse starts in onboard mode with profile 1 active, and each setter is checked
            // by reading the value back.
            Assert.Equal(ONBOARD_MODE.ONBOARD, await onboard.GetOnboardMode());
            await onboard.SetOnboardMode(ONBOARD_MODE.HOST);
            Assert.Equal(ONBOARD_MODE.HOST, await onboard.GetOnboardMode());

            Assert.Equal(1, await onboard.GetActiveProfile());
            await onboard.SetActiveProfile(3);
            Assert.Equal(3, await onboard.GetActiveProfile());
        }

        [Fact]
        public async Task Profile_and_dpi_buttons_are_broadcast()
        {
            using var mouse = new HidppMouse();
            var onboard = await Open(mouse);
            // RunContinuationsAsynchronously keeps the awaiting test code from running inline
            // inside the handler that raises the broadcast.
            var profile = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
            var dpi = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
            // TrySetResult makes a repeated broadcast a no-op instead of an exception.
            onboard.OnProfileActivateBroadcast += sector => profile.TrySetResult(sector);
            onboard.OnActiveResolutionChangeBroadcast += index => dpi.TrySetResult(index);

            mouse.PressProfileButton();
            // The profile button activates sector 3 and the DPI button reports index 3. WaitAsync
            // turns a missing broadcast into a timeout after two seconds.
            Assert.Equal(3, await profile.Task.WaitAsync(TimeSpan.FromSeconds(2)));
            mouse.PressDpiButton();
            Assert.Equal(3, await dpi.Task.WaitAsync(TimeSpan.FromSeconds(2)));
        }
    }
}
