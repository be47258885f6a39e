/*
 * Reads and writes a device's onboard profile memory through feature 0x8100, in fixed-size sectors
 * whose last two bytes hold a big-endian CRC. ReadSector gathers a sector with function 5 in
 * 16-byte pieces and checks the CRC. WriteSector stamps the CRC and sends function 6, then
 * function 7 for each 16 bytes, then function 8, all under one lock. The sector size comes from
 * GetOnboardProfilesInfo and is cached in info, so the first sector access makes that request if
 * it hasn't been made. Sector 0 holds the profile directory; a profile sector decodes into
 * OnboardProfile, which keeps its bytes so that WriteProfile re-encodes only edited fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace garlanix.hidppio
{
    /// <summary>
    /// [0x8100] Onboard profiles
    /// </summary>
    public sealed class Feature8100 : Feature
    {
        public static int FeatureId = 0x8100;

        /// <summary>
        /// A write is a sequence of memoryAddrWrite, memoryWrite and memoryWriteEnd; two sequences
        /// must never interleave.
        /// </summary>
        private readonly SemaphoreSlim writeLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Cached reply of the last GetOnboardProfilesInfo call. SectorSize reads sector_size from
        /// it and makes the request itself only while this is null; only another
        /// GetOnboardProfilesInfo call replaces it.
        /// </summary>
        private OnboardProfilesInfo info;

        /// <summary>
        /// Sector: the sector of the profile that became active on the device.
        /// </summary>
        public event Action<int> OnProfileActivateBroadcast;

        /// <summary>
        /// DPI index: the index into the active profile's DPI list that became active.
        /// </summary>
        public event Action<int> OnActiveResolutionChangeBroadcast;

        /// <summary>
        /// Event 0 carries the sector big-endian in the first two payload bytes, so 0x01,0x02
        /// raises OnProfileActivateBroadcast with 258. Event 1 passes the first byte as the DPI
        /// index. Any other event id is ignored. Handlers run synchronously on the thread that
        /// calls this method.
        /// </summary>
        protected internal override void OnNotification(int eventId, byte[] payload)
        {
            switch (eventId)
            {
                case 0:
                    OnProfileActivateBroadcast?.Invoke((payload[0] << 8) | payload[1]);
                    break;
                case 1:
                    OnActiveResolutionChangeBroadcast?.Invoke(payload[0]);
                    break;
            }
        }

        public async Task<OnboardProfilesInfo> GetOnboardProfilesInfo()
        {
            // Function 0. Each field is one reply byte except sector_size, which is big-endian in
            // bytes 7 and 8, so 0x01,0x00 gives 256.
            var reply = await Request(0).ConfigureAwait(false);
            var result = new OnboardProfilesInfo();
            result.memory_model = reply[0];
            result.profile_format = reply[1];
            result.macro_format = reply[2];
            result.profile_count = reply[3];
            result.profile_count_oob = reply[4];
            result.button_count = reply[5];
            result.sector_count = reply[6];
            result.sector_size = (reply[7] << 8) | reply[8];
            result.mechanical_layout = reply[9];
            result.various_info = reply[10];
            // Because of this store, every call refreshes the size that ReadSector and the write
            // paths use through SectorSize.
            info = result;
            return result;
        }

        public async Task<ONBOARD_MODE> GetOnboardMode()
        {
            // Function 2. A reply byte other than 1 or 2 is still cast, and it prints as its
            // number.
            return (ONBOARD_MODE)(await Request(2).ConfigureAwait(false))[0];
        }

        public async Task SetOnboardMode(ONBOARD_MODE mode)
        {
            // Function 1 takes the mode as its single parameter byte.
            await Request(1, (byte)mode).ConfigureAwait(false);
        }

        /// <summary>
        /// The sector of the active profile; 0 means none.
        /// </summary>
        public async Task<int> GetActiveProfile()
        {
            // Function 4 replies with the sector big-endian, so 0x01,0x01 is 0x101, the first
            // out-of-box profile.
            var reply = await Request(4).ConfigureAwait(false);
            return (reply[0] << 8) | reply[1];
        }

        public async Task SetActiveProfile(int sector)
        {
            // Function 3 takes the sector high byte first. Only the low 16 bits of the argument
            // are sent, so 0x10101 goes out as 0x0101.
            await Request(3, (byte)(sector >> 8), (byte)sector).ConfigureAwait(false);
        }

        public async Task<OnboardProfileDirectoryEntires> ReadProfileDirectory()
        {
            // The directory is sector 0, read whole and CRC-checked like a profile sector, so a
            // bad CRC throws before any entry is parsed.
            var bytes = await ReadSector(0).ConfigureAwait(false);
            var entries = new List<OnboardProfileDirectoryEntry>();
            // Entries are 4 bytes and must end before the 2 CRC bytes. With a 256-byte sector the
            // last start is 248, because 252 <= 254, so at most 63 entries are read.
            for (int i = 0; i + 4 <= bytes.Length - 2; i += 4)
            {
                int sector = (bytes[i] << 8) | bytes[i + 1];
                // A sector word of 0xFFFF ends the list; WriteProfileDirectory produces this by
                // leaving the bytes after its last entry at 0xFF.
                if (sector == 0xFFFF)
                {
                    break;
                }
                // Any nonzero third byte counts as enabled; the fourth byte is not read.
                entries.Add(new OnboardProfileDirectoryEntry { sector = sector, enabled = bytes[i + 2] != 0 });
            }
            return new OnboardProfileDirectoryEntires { values = entries.AsReadOnly() };
        }

        public async Task WriteProfileDirectory(List<OnboardProfileDirectoryEntry> entries)
        {
            // Starting from 0xFF bytes makes the slot after the last entry read 0xFFFF, so
            // ReadProfileDirectory stops there. The stored directory is neither read nor merged,
            // so the given list replaces it whole.
            var bytes = Blank(await SectorSize().ConfigureAwait(false));
            // The count is not checked. With 256-byte sectors, a 64th entry lands partly in the
            // CRC bytes, which WriteSector then overwrites, and a 65th throws
            // IndexOutOfRangeException.
            for (int i = 0; i < entries.Count; i++)
            {
                bytes[i * 4] = (byte)(entries[i].sector >> 8);
                bytes[i * 4 + 1] = (byte)entries[i].sector;
                bytes[i * 4 + 2] = (byte)(entries[i].enabled ? 1 : 0);
                bytes[i * 4 + 3] = 0;
            }
            await WriteSector(0, bytes).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads the profile in <paramref name="sector"/>; 256 + n is the out-of-box profile n.
        /// </summary>
        public async Task<OnboardProfile> ReadProfile(int sector)
        {
            var profile = new OnboardProfile();
            // Decode keeps the sector bytes in sector_data, so writing this object back with
            // WriteProfile changes only the fields that were edited.
            profile.Decode(await ReadSector(sector).ConfigureAwait(false));
            return profile;
        }

        /// <summary>
        /// Writes the profile to <paramref name="sector"/>. Over the sector bytes it was read from
        /// (0xFF bytes for a new profile) only the fields that differ from them are encoded.
        /// </summary>
        public async Task WriteProfile(int sector, OnboardProfile profile)
        {
            // Encode starts from sector_data when it has the current sector size, and from 0xFF
            // bytes otherwise.
            var bytes = profile.Encode(await SectorSize().ConfigureAwait(false));
            await WriteSector(sector, bytes).ConfigureAwait(false);
            // This is set only after WriteSector succeeds, so a failed write leaves the old bytes
            // as the base of the next diff. The array now also holds the CRC that WriteSector
            // stamped into it.
            profile.sector_data = bytes;
        }

        private async Task<int> SectorSize()
        {
            return (info ?? await GetOnboardProfilesInfo().ConfigureAwait(false)).sector_size;
        }

        /// <summary>
        /// The whole sector, in 16-byte reads; a wrong CRC throws "CRC Checksum Failed".
        /// </summary>
        private async Task<byte[]> ReadSector(int sector)
        {
            int size = await SectorSize().ConfigureAwait(false);
            var bytes = new byte[size];
            for (int offset = 0; offset < size; offset += 16)
            {
                // The last read is pulled back to size - 16 rather than running past the end. For
                // 255 bytes, the final offset 240 becomes 239 and byte 239 is read twice; sizes
                // that are multiples of 16 read without overlap.
                int at = Math.Min(offset, size - 16);
                // Function 5 takes the sector, then the byte offset, each big-endian; 16 bytes of
                // the reply are copied.
                var part = await Request(5, (byte)(sector >> 8), (byte)sector, (byte)(at >> 8), (byte)at).ConfigureAwait(false);
                Array.Copy(part, 0, bytes, at, 16);
            }
            // The CRC covers every byte except the last two, which hold it big-endian: stored
            // bytes 0x12,0x34 must match a computed 0x1234.
            if (Crc(bytes, size - 2) != ((bytes[size - 2] << 8) | bytes[size - 1]))
            {
                throw new Exception("CRC Checksum Failed");
            }
            return bytes;
        }

        /// <summary>
        /// Puts the CRC in the last two bytes and writes the whole sector.
        /// </summary>
        private async Task WriteSector(int sector, byte[] bytes)
        {
            int size = bytes.Length;
            // Stamping the CRC changes the caller's array, which WriteProfile then keeps as
            // sector_data.
            int crc = Crc(bytes, size - 2);
            bytes[size - 2] = (byte)(crc >> 8);
            bytes[size - 1] = (byte)crc;

            // The semaphore belongs to this Feature8100 object and covers the whole start, data
            // and end exchange. The finally block releases it even when a request or the end check
            // throws.
            await writeLock.WaitAsync().ConfigureAwait(false);
            try
            {
                // Function 6 opens the write with the sector big-endian, two zero bytes, then the
                // length big-endian; 256 is sent as 0x01,0x00.
                await Request(6, (byte)(sector >> 8), (byte)sector, 0, 0, (byte)(size >> 8), (byte)size).ConfigureAwait(false);
                for (int offset = 0; offset < size; offset += 16)
                {
                    var part = new byte[16];
                    // Each function 7 call carries 16 bytes, and a short last piece is padded with
                    // zeros, so for 255 bytes the final call sends 15 bytes and one 0.
                    Array.Copy(bytes, offset, part, 0, Math.Min(16, size - offset));
                    await Request(7, part).ConfigureAwait(false);
                }
                var end = await Request(8).ConfigureAwait(false);
                // A nonzero first byte from function 8 means the sector was not stored; its value
                // goes into the IOException message.
                if (end[0] != 0)
                {
                    throw new IOException(string.Format("Sector {0} was not stored (memoryWriteEnd {1})", sector, end[0]));
                }
            }
            finally
            {
                writeLock.Release();
            }
        }

        /// <summary>
        /// CRC-CCITT: polynomial 0x1021, initial value 0xFFFF.
        /// </summary>
        private static int Crc(byte[] bytes, int count)
        {
            // Bytes are fed most significant bit first. Each byte is XORed into the high byte and
            // shifted out over 8 steps, with 0x1021 XORed in whenever bit 15 was set and the mask
            // keeping 16 bits.
            int crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= bytes[i] << 8;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? ((crc << 1) ^ 0x1021) & 0xFFFF : (crc << 1) & 0xFFFF;
                }
            }
            return crc;
        }

        /// <summary>
        /// All 0xFF is the content of a fresh sector. Decode reads it as report rate 3, every DPI
        /// 65535, every button DISABLED and an empty name.
        /// </summary>
        private static byte[] Blank(int size)
        {
            var bytes = new byte[size];
            for (int i = 0; i < size; i++)
            {
                bytes[i] = 0xFF;
            }
            return bytes;
        }

        /// <summary>
        /// Holds reply bytes 0 to 10 of function 0, one byte per field except the two-byte
        /// sector_size.
        /// </summary>
        public class OnboardProfilesInfo
        {
            public int memory_model;
            public int profile_format;
            public int macro_format;
            public int profile_count;
            /// <summary>
            /// Out-of-box (factory, read-only) profiles, in sectors 0x101 onwards.
            /// </summary>
            public int profile_count_oob;
            public int button_count;
            public int sector_count;
            public int sector_size;
            public int mechanical_layout;
            public int various_info;
        }

        public class OnboardProfileDirectoryEntires
        {
            /// <summary>
            /// A read-only view in directory order; it is empty when the first entry is 0xFFFF.
            /// </summary>
            public ReadOnlyCollection<OnboardProfileDirectoryEntry> values;
        }

        /// <summary>
        /// One entry of the profile directory (sector 0). Compared by value.
        /// </summary>
        public class OnboardProfileDirectoryEntry
        {
            public int sector;
            public bool enabled;

            /// <summary>
            /// Value equality on sector and enabled; two nulls are equal, and a single null never
            /// is.
            /// </summary>
            public static bool operator ==(OnboardProfileDirectoryEntry a, OnboardProfileDirectoryEntry b)
            {
                if (ReferenceEquals(a, b))
                {
                    return true;
                }
                if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                {
                    return false;
                }
                return a.sector == b.sector && a.enabled == b.enabled;
            }

            public static bool operator !=(OnboardProfileDirectoryEntry a, OnboardProfileDirectoryEntry b)
            {
                return !(a == b);
            }

            public override bool Equals(object obj)
            {
                // Goes through the operator, so comparing with null or with an object of another
                // type gives false.
                return this == obj as OnboardProfileDirectoryEntry;
            }

            public override int GetHashCode()
            {
                // Consistent with ==, since equal entries give equal hashes; sector 1 enabled
                // gives 3.
                return sector * 2 + (enabled ? 1 : 0);
            }
        }

        /// <summary>
        /// A profile sector, decoded. Keeps the bytes it was read from, so that writing it back
        /// changes only the bytes of the fields that were edited.
        /// </summary>
        public class OnboardProfile
        {
            /// <summary>
            /// In Hz: 1000, 500, 250, 125.
            /// </summary>
            public int report_rate;
            public int default_dpi_index;
            public int shift_dpi_index;
            /// <summary>
            /// The five DPI slots; 0 is an unused slot.
            /// </summary>
            public List<int> dpis;
            /// <summary>
            /// All 16 button slots; the device uses the first button_count.
            /// </summary>
            public List<OnboardMacro> buttons;
            /// <summary>
            /// The second set of 16 button slots, stored at bytes 96 to 159 of the sector.
            /// </summary>
            public List<OnboardMacro> gshift_buttons;
            /// <summary>
            /// Up to 24 characters.
            /// </summary>
            public string name;
            /// <summary>
            /// The two LED effects, as the Feature8070.EffectData subclass of their id.
            /// </summary>
            public List<Feature8070.EffectData> effects;

            /// <summary>
            /// The sector bytes read or last written; null for a new profile.
            /// </summary>
            internal byte[] sector_data;

            /// <summary>
            /// A new profile: 1000 Hz, no DPI steps, all buttons disabled, no name, LEDs off.
            /// </summary>
            public OnboardProfile()
            {
                report_rate = 1000;
                // Decode assigns dpis[i], buttons[i] and effects[i] by index, so these lists must
                // already hold 5, 16 and 2 items.
                dpis = new List<int> { 0, 0, 0, 0, 0 };
                buttons = new List<OnboardMacro>();
                gshift_buttons = new List<OnboardMacro>();
                for (int i = 0; i < 16; i++)
                {
                    buttons.Add(new OnboardMacro { button_behavior = BUTTON_BEHAVIOR.DISABLED });
                    gshift_buttons.Add(new OnboardMacro { button_behavior = BUTTON_BEHAVIOR.DISABLED });
                }
                name = "";
                effects = new List<Feature8070.EffectData> { new Feature8070.EffectData(), new Feature8070.EffectData() };
            }

            /// <summary>
            /// The layout read here: byte 0 is the report-rate divisor, bytes 1 and 2 the DPI
            /// indices, 3 to 12 five DPIs, 32 to 95 and 96 to 159 the two button sets at 4 bytes
            /// each, 160 to 207 the name, and 208 to 229 two 11-byte effects. All other bytes are
            /// only kept in sector_data.
            /// </summary>
            internal void Decode(byte[] bytes)
            {
                sector_data = bytes;
                // The byte divides 1000: 1 gives 1000 Hz, 2 gives 500 and 8 gives 125. A 0 gives 0
                // instead of dividing by zero, and a blank 0xFF gives 3.
                report_rate = bytes[0] == 0 ? 0 : 1000 / bytes[0];
                default_dpi_index = bytes[1];
                shift_dpi_index = bytes[2];
                for (int i = 0; i < 5; i++)
                {
                    // DPIs are little-endian, unlike the sector numbers, so 0x40,0x06 is 1600.
                    dpis[i] = bytes[3 + i * 2] | (bytes[4 + i * 2] << 8);
                }
                for (int i = 0; i < 16; i++)
                {
                    buttons[i] = OnboardMacro.Decode(bytes, 32 + i * 4);
                    gshift_buttons[i] = OnboardMacro.Decode(bytes, 96 + i * 4);
                }
                // Encoding.Unicode is UTF-16 little-endian, so the 48 bytes hold 24 characters.
                name = Encoding.Unicode.GetString(bytes, 160, 48);
                // The name ends at the first NUL or at U+FFFF, which is what an erased 0xFF,0xFF
                // pair decodes to.
                int end = name.IndexOfAny(new[] { '\0', '\uFFFF' });
                if (end >= 0)
                {
                    name = name.Substring(0, end);
                }
                for (int i = 0; i < 2; i++)
                {
                    // The two effects start at bytes 208 and 219.
                    effects[i] = DecodeEffect(bytes, 208 + i * 11);
                }
            }

            /// <summary>
            /// The sector bytes to write (the CRC is left to the writer): the bytes kept, with each
            /// field that differs from what they hold encoded over them.
            /// </summary>
            internal byte[] Encode(int size)
            {
                // The bytes are cloned so that sector_data stays untouched until WriteProfile
                // stores the result. A length mismatch, or no sector_data at all, falls back to
                // 0xFF bytes.
                var bytes = sector_data != null && sector_data.Length == size ? (byte[])sector_data.Clone() : Blank(size);
                var stored = new OnboardProfile();
                // Decoding the base shows the values it already holds. Each field below is written
                // only when it differs, so bytes this class doesn't decode are kept.
                stored.Decode(bytes);

                if (report_rate != stored.report_rate)
                {
                    // This inverts the decode and clamps the result to 1..255. 500 Hz gives 2, 0
                    // Hz or less gives 255, and 300 Hz gives 3, which reads back as 333.
                    bytes[0] = (byte)Math.Max(1, Math.Min(255, 1000 / Math.Max(1, report_rate)));
                }
                if (default_dpi_index != stored.default_dpi_index)
                {
                    bytes[1] = (byte)default_dpi_index;
                }
                if (shift_dpi_index != stored.shift_dpi_index)
                {
                    bytes[2] = (byte)shift_dpi_index;
                }
                for (int i = 0; i < 5; i++)
                {
                    // Missing entries count as 0 and entries past the fifth are ignored. Each
                    // value is written low byte first, so only its low 16 bits are kept.
                    int dpi = i < dpis.Count ? dpis[i] : 0;
                    if (dpi != stored.dpis[i])
                    {
                        bytes[3 + i * 2] = (byte)dpi;
                        bytes[4 + i * 2] = (byte)(dpi >> 8);
                    }
                }
                for (int i = 0; i < 16; i++)
                {
                    // Slots compare by value, and Decode ignores bytes that a behaviour doesn't
                    // use. A slot equal in its decoded fields therefore keeps its stored bytes
                    // exactly, and so do null or missing slots.
                    if (i < buttons.Count && buttons[i] != null && buttons[i] != stored.buttons[i])
                    {
                        buttons[i].Encode(bytes, 32 + i * 4);
                    }
                    if (i < gshift_buttons.Count && gshift_buttons[i] != null && gshift_buttons[i] != stored.gshift_buttons[i])
                    {
                        gshift_buttons[i].Encode(bytes, 96 + i * 4);
                    }
                }
                // A null name counts as empty.
                if ((name ?? "") != stored.name)
                {
                    var text = Encoding.Unicode.GetBytes(name ?? "");
                    for (int i = 0; i < 48; i++)
                    {
                        // Text past 48 bytes is cut, and shorter text is padded with 0, which
                        // Decode treats as the end of the name.
                        bytes[160 + i] = i < text.Length ? text[i] : (byte)0;
                    }
                }
                for (int i = 0; i < 2 && i < effects.Count; i++)
                {
                    var effect = effects[i];
                    // A null effect keeps the stored bytes; SameEffect compares only the id and
                    // the 10 data bytes.
                    if (effect == null || SameEffect(effect, stored.effects[i]))
                    {
                        continue;
                    }
                    // Each effect is stored as its id byte followed by 10 data bytes.
                    bytes[208 + i * 11] = (byte)effect.effect_id;
                    for (int j = 0; j < 10; j++)
                    {
                        bytes[209 + i * 11 + j] = effect.data[j];
                    }
                }
                return bytes;
            }

            /// <summary>
            /// For the seven listed ids, the matching subclass is created and effect_id is not set
            /// here. Any other id, such as a blank 0xFF, gets a base EffectData holding the raw id.
            /// </summary>
            private static Feature8070.EffectData DecodeEffect(byte[] bytes, int at)
            {
                Feature8070.EffectData effect;
                switch ((Feature8070.EFFECT_ID)bytes[at])
                {
                    case Feature8070.EFFECT_ID.FIXED: effect = new Feature8070.EffectDataFixed(); break;
                    case Feature8070.EFFECT_ID.PULSING_BREATHING: effect = new Feature8070.EffectDataPulsingBreathing(); break;
                    case Feature8070.EFFECT_ID.CYCLING: effect = new Feature8070.EffectDataCycling(); break;
                    case Feature8070.EFFECT_ID.COLOR_WAVE: effect = new Feature8070.EffectDataColorWave(); break;
                    case Feature8070.EFFECT_ID.STARLIGHT: effect = new Feature8070.EffectDataStarlight(); break;
                    case Feature8070.EFFECT_ID.LIGHT_ON_PRESS: effect = new Feature8070.EffectDataLightOnPress(); break;
                    case Feature8070.EFFECT_ID.PULSING_BREATHING_WAVEFORM: effect = new Feature8070.EffectDataPulsingBreathingWaveform(); break;
                    default:
                        effect = new Feature8070.EffectData();
                        effect.effect_id = (Feature8070.EFFECT_ID)bytes[at];
                        break;
                }
                for (int j = 0; j < 10; j++)
                {
                    effect.data[j] = bytes[at + 1 + j];
                }
                return effect;
            }

            /// <summary>
            /// The subclass type is not compared; two effects match when their id and all 10 data
            /// bytes match.
            /// </summary>
            private static bool SameEffect(Feature8070.EffectData a, Feature8070.EffectData b)
            {
                if (a.effect_id != b.effect_id)
                {
                    return false;
                }
                for (int j = 0; j < 10; j++)
                {
                    if (a.data[j] != b.data[j])
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// What one button does: 4 bytes in a profile sector. Only the fields the behaviour and
        /// opcode use are set; the others stay 0. Compared by value.
        /// </summary>
        public class OnboardMacro
        {
            public BUTTON_BEHAVIOR button_behavior;
            public REMAPPING_OPCODES remapping_opcode;
            public FUNCTION_OPCODES function_opcode;
            /// <summary>
            /// Button bits, as in MouseButton.
            /// </summary>
            public int mouse_button;
            /// <summary>
            /// HID keyboard usage.
            /// </summary>
            public int key_code;
            public int consumer_key;
            /// <summary>
            /// Modifier bits: 0x01 left Ctrl, 0x02 left Shift, 0x04 left Alt, 0x08 left GUI, and
            /// the right ones in the high nibble.
            /// </summary>
            public int modifier;
            /// <summary>
            /// The profile number for ENABLED_PROFILE_SPECIFIC_NUMBER.
            /// </summary>
            public int enabled_profile;
            /// <summary>
            /// Where the macro is, for EXECUTE_MACRO (28 bits).
            /// </summary>
            public int macro_address;

            /// <summary>
            /// The high nibble of the first byte is the behaviour, so a blank 0xFF decodes as
            /// DISABLED. Only the fields that the behaviour and opcode use are set.
            /// </summary>
            internal static OnboardMacro Decode(byte[] bytes, int at)
            {
                var macro = new OnboardMacro();
                macro.button_behavior = (BUTTON_BEHAVIOR)(bytes[at] >> 4);
                switch (macro.button_behavior)
                {
                    case BUTTON_BEHAVIOR.EXECUTE_MACRO:
                        // The 28-bit address comes big-endian from the low nibble and the next
                        // three bytes, so 0x01,0x23,0x45,0x67 gives behaviour 0 and address
                        // 0x1234567.
                        macro.macro_address = ((bytes[at] & 0x0F) << 24) | (bytes[at + 1] << 16) | (bytes[at + 2] << 8) | bytes[at + 3];
                        break;
                    case BUTTON_BEHAVIOR.REMAPPING:
                        macro.remapping_opcode = (REMAPPING_OPCODES)bytes[at + 1];
                        switch (macro.remapping_opcode)
                        {
                            case REMAPPING_OPCODES.GENERIC_MOUSE_BUTTON:
                                // The button bits are a big-endian 16-bit value.
                                macro.mouse_button = (bytes[at + 2] << 8) | bytes[at + 3];
                                break;
                            case REMAPPING_OPCODES.MAPPED_TO_STANDARD_KEY:
                                macro.modifier = bytes[at + 2];
                                macro.key_code = bytes[at + 3];
                                break;
                            case REMAPPING_OPCODES.MAPPED_TO_CONSUMER_KEY:
                                macro.consumer_key = (bytes[at + 2] << 8) | bytes[at + 3];
                                break;
                        }
                        break;
                    case BUTTON_BEHAVIOR.FUNCTION_EXECUTION:
                        macro.function_opcode = (FUNCTION_OPCODES)bytes[at + 1];
                        if (macro.function_opcode == FUNCTION_OPCODES.ENABLED_PROFILE_SPECIFIC_NUMBER)
                        {
                            // Byte 2 is not read for this opcode; the profile number comes from
                            // byte 3.
                            macro.enabled_profile = bytes[at + 3];
                        }
                        break;
                }
                return macro;
            }

            internal void Encode(byte[] bytes, int at)
            {
                // Each value is cut to its low 8 bits when it is stored below.
                int b0 = (int)button_behavior << 4, b1 = 0, b2 = 0, b3 = 0;
                switch (button_behavior)
                {
                    case BUTTON_BEHAVIOR.EXECUTE_MACRO:
                        // This overwrites b0 with only the address's top nibble, which leaves the
                        // behaviour nibble correct because EXECUTE_MACRO is 0.
                        b0 = (macro_address >> 24) & 0x0F;
                        b1 = macro_address >> 16;
                        b2 = macro_address >> 8;
                        b3 = macro_address;
                        break;
                    case BUTTON_BEHAVIOR.REMAPPING:
                        b1 = (int)remapping_opcode;
                        switch (remapping_opcode)
                        {
                            case REMAPPING_OPCODES.GENERIC_MOUSE_BUTTON:
                                b2 = mouse_button >> 8;
                                b3 = mouse_button;
                                break;
                            case REMAPPING_OPCODES.MAPPED_TO_STANDARD_KEY:
                                b2 = modifier;
                                b3 = key_code;
                                break;
                            case REMAPPING_OPCODES.MAPPED_TO_CONSUMER_KEY:
                                b2 = consumer_key >> 8;
                                b3 = consumer_key;
                                break;
                        }
                        break;
                    case BUTTON_BEHAVIOR.FUNCTION_EXECUTION:
                        b1 = (int)function_opcode;
                        if (function_opcode == FUNCTION_OPCODES.ENABLED_PROFILE_SPECIFIC_NUMBER)
                        {
                            b3 = enabled_profile;
                        }
                        break;
                    case BUTTON_BEHAVIOR.DISABLED:
                        // All 0xFF, matching blank memory. STOP_MACRO and STOP_ALL_MACROS have no
                        // case, so they write their nibble followed by three zero bytes.
                        b0 = b1 = b2 = b3 = 0xFF;
                        break;
                }
                bytes[at] = (byte)b0;
                bytes[at + 1] = (byte)b1;
                bytes[at + 2] = (byte)b2;
                bytes[at + 3] = (byte)b3;
            }

            public static bool operator ==(OnboardMacro a, OnboardMacro b)
            {
                if (ReferenceEquals(a, b))
                {
                    return true;
                }
                if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                {
                    return false;
                }
                // Every field is compared, including ones the behaviour doesn't use; decoded
                // macros keep those at 0, so equal stored meaning gives equality.
                return a.button_behavior == b.button_behavior
                    && a.remapping_opcode == b.remapping_opcode
                    && a.function_opcode == b.function_opcode
                    && a.mouse_button == b.mouse_button
                    && a.key_code == b.key_code
                    && a.consumer_key == b.consumer_key
                    && a.modifier == b.modifier
                    && a.enabled_profile == b.enabled_profile
                    && a.macro_address == b.macro_address;
            }

            public static bool operator !=(OnboardMacro a, OnboardMacro b)
            {
                return !(a == b);
            }

            public override bool Equals(object obj)
            {
                return this == obj as OnboardMacro;
            }

            public override int GetHashCode()
            {
                // unchecked lets the multiply-by-31 chain wrap around instead of throwing in a
                // checked build.
                unchecked
                {
                    int hash = (int)button_behavior;
                    hash = hash * 31 + (int)remapping_opcode;
                    hash = hash * 31 + (int)function_opcode;
                    hash = hash * 31 + mouse_button;
                    hash = hash * 31 + key_code;
                    hash = hash * 31 + consumer_key;
                    hash = hash * 31 + modifier;
                    hash = hash * 31 + enabled_profile;
                    return hash * 31 + macro_address;
                }
            }
        }

        /// <summary>
        /// Sent and read as the single parameter byte of functions 1 and 2.
        /// </summary>
        public enum ONBOARD_MODE : byte
        {
            ONBOARD = 1,
            HOST = 2
        }

        /// <summary>
        /// The high nibble of a button's first byte.
        /// </summary>
        public enum BUTTON_BEHAVIOR : byte
        {
            /// <summary>
            /// Stored as the high nibble of a button's first byte; 0xF is what blank bytes decode
            /// to.
            /// </summary>
            EXECUTE_MACRO = 0x0,
            STOP_MACRO = 0x1,
            STOP_ALL_MACROS = 0x2,
            REMAPPING = 0x8,
            FUNCTION_EXECUTION = 0x9,
            DISABLED = 0xF
        }

        /// <summary>
        /// Stored in the second byte of a REMAPPING button; Decode and Encode fill opcode-specific
        /// fields only for these three values.
        /// </summary>
        public enum REMAPPING_OPCODES : byte
        {
            GENERIC_MOUSE_BUTTON = 1,
            MAPPED_TO_STANDARD_KEY = 2,
            MAPPED_TO_CONSUMER_KEY = 3
        }

        /// <summary>
        /// Stored in the second byte of a FUNCTION_EXECUTION button; an undefined byte such as 12
        /// still decodes and prints as its number.
        /// </summary>
        public enum FUNCTION_OPCODES : byte
        {
            TILT_LEFT = 1,
            TILT_RIGHT = 2,
            SELECT_NEXT_DPI = 3,
            SELECT_PREVIOUS_DPI = 4,
            CYCLE_DPIS = 5,
            DEFAULT_DPI = 6,
            DPI_SHIFT = 7,
            SELECT_NEXT_PROFILE = 8,
            SELECT_PREVIOUS_PROFILE = 9,
            CYCLE_PROFILES = 10,
            G_SHIFT = 11,
            ENABLED_PROFILE_SPECIFIC_NUMBER = 13,
            TOGGLE_PERFORMANCE_MODE = 14,
            HOST_BUTTON = 15,
            SCROLL_DOWN = 16,
            SCROLL_UP = 17
        }
    }
}
