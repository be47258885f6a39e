/*
 * Models the color LED effects feature 0x8070. GetInfo and GetZoneInfo send functions 0 and 1
 * through the inherited Request and unpack the reply bytes, with 16-bit fields read big-endian,
 * into Info and ZoneInfo. Effect parameters live in EffectData as an effect id plus a buffer of
 * length 10. Each EffectData subclass reads and writes that one buffer at fixed offsets for its
 * own effect, and its copy constructor lets a generic EffectData be viewed as that effect. The
 * enums give effect ids, locations and capability bit masks, and sync events reach subscribers
 * through OnSyncEffectBroadcast.
 */
namespace garlanix.hidppio
{
    using System.Drawing;

    public class LightingBase : Feature
    {
        public unsafe ColorLightingNative* NativeFeature
        {
            get;
        }

        public static int FeatureId = 0x8070;
    }

    /// <summary>
    /// [0x8070] Color LED Effects
    /// </summary>
    public sealed class Feature8070 : LightingBase
    {
        /// <summary>
        /// Typed to the pointer-based SyncEffectEventHandler declared at the end of this class.
        /// </summary>
        private SyncEffectEventHandler m_on_sync_event;

        /// <summary>
        /// Raised when the device reports a synchronized effect event.
        /// </summary>
        public event System.Action<SyncEffectEvent> OnSyncEffectBroadcast;

        protected void raise_OnSyncEffectBroadcast(SyncEffectEvent sync_event)
        {
            // Reads the event into a local so a handler removed between the null check and the
            // call cannot cause a null invocation.
            System.Action<SyncEffectEvent> handler = OnSyncEffectBroadcast;
            if (handler != null)
            {
                handler(sync_event);
            }
        }

        /// <summary>
        /// Reads the number of zones and the capabilities of the feature (function 0).
        /// </summary>
        public async System.Threading.Tasks.Task<Info> GetInfo()
        {
            // The reply must hold at least five bytes, or the indexing below throws
            // IndexOutOfRangeException.
            var reply = await Request(0);
            var info = new Info();
            info.zone_count = reply[0];
            // Two bytes form one 16-bit value, high byte first: bytes 0x01 and 0x02 give 0x0102,
            // which is 258.
            info.nv_capabilities = (reply[1] << 8) | reply[2];
            info.ext_capabilities = (reply[3] << 8) | reply[4];
            return info;
        }

        /// <summary>
        /// Reads where zone <paramref name="zone"/> sits and how many effects it has (function 1).
        /// </summary>
        public async System.Threading.Tasks.Task<ZoneInfo> GetZoneInfo(int zone)
        {
            // The zone is cast to a byte, so only its low 8 bits are sent: zone 256 goes out as 0.
            var reply = await Request(1, (byte)zone);
            var info = new ZoneInfo();
            info.zone_index = reply[0];
            // The 16-bit value is cast to a byte-backed enum, which in the default unchecked
            // context keeps only the low byte. Bytes 0x01 and 0x02 give 0x0102, which becomes
            // 0x02, LOGO.
            info.location_effect = (LOCATION_EFFECT)((reply[1] << 8) | reply[2]);
            info.effects_number = reply[3];
            // The byte is taken as PERSISTENCY_CAPABILITIES, whose members are single bits, so a
            // reply can hold several at once.
            info.persistency_capabilities = (PERSISTENCY_CAPABILITIES)reply[4];
            return info;
        }

        /// <summary>
        /// General information about the color LED feature.
        /// </summary>
        public class Info
        {
            public int zone_count;
            public int nv_capabilities;
            public int ext_capabilities;
            public ByteBuffer res_block_1;

            public Info()
            {
                zone_count = 0;
                nv_capabilities = 0;
                ext_capabilities = 0;
            }

            /// <summary>
            /// One-bit masks. Test ext_capabilities with a bitwise AND against these values.
            /// </summary>
            public enum EXT_CAPABILITIES : byte
            {
                GET_ZONE_EFFECT = 0x01,
                GET_EFFECT_SETTINGS_NOT_SUPPORTED = 0x02,
                SET_LED_BIN_INFO = 0x04,
                DEVICE_MONOCHROME = 0x08
            }
        }

        /// <summary>
        /// Information about a zone.
        /// </summary>
        public class ZoneInfo
        {
            public int zone_index;
            public LOCATION_EFFECT location_effect;
            public int effects_number;
            public PERSISTENCY_CAPABILITIES persistency_capabilities;
            public ByteBuffer res_block_1;

            public ZoneInfo()
            {
                zone_index = 0;
                // The defaults are the zero members of each enum, so an unfilled ZoneInfo reads as
                // INVALID and NOT_SUPPORTED.
                location_effect = LOCATION_EFFECT.INVALID;
                effects_number = 0;
                persistency_capabilities = PERSISTENCY_CAPABILITIES.NOT_SUPPORTED;
            }
        }

        /// <summary>
        /// Information about an effect of a zone.
        /// </summary>
        public class ZoneEffectInfo
        {
            public int zone_index;
            public int zone_effect_index;
            public EFFECT_ID effect_id;
            public int effect_capabilities;
            public int effect_period;
            public ByteBuffer res_block_1;

            public ZoneEffectInfo()
            {
                zone_index = 0;
                zone_effect_index = 0;
                // An unfilled effect info reads as DISABLED with zero capabilities and period.
                effect_id = EFFECT_ID.DISABLED;
                effect_capabilities = 0;
                effect_period = 0;
            }
        }

        /// <summary>
        /// Generic effect information.
        /// </summary>
        public class EffectData
        {
            /// <summary>
            /// effect id the information belongs to
            /// </summary>
            public EFFECT_ID effect_id;
            /// <summary>
            /// data
            /// </summary>
            public ByteBuffer data;

            /// <summary>
            /// The effect id set here is overwritten by set_data, so the new object ends up with
            /// the source's id and its own clone of the source's buffer.
            /// </summary>
            public EffectData(EffectData copySource)
            {
                effect_id = EFFECT_ID.DISABLED;

                set_data(copySource);
            }

            /// <summary>
            /// A new EffectData carries DISABLED and its own buffer created with length 10.
            /// Subclass parameterless constructors rely on this buffer.
            /// </summary>
            public EffectData()
            {
                effect_id = EFFECT_ID.DISABLED;
                data = new ByteBuffer(10);
            }

            /// <summary>
            /// Returns the live buffer, not a copy, so a caller's edits change this effect.
            /// </summary>
            internal ByteBuffer get_data()
            {
                return data;
            }

            /// <summary>
            /// The native effect id is narrowed to a byte before becoming an EFFECT_ID. The buffer
            /// is built from 10 bytes at the native data pointer.
            /// </summary>
            unsafe internal void set_data(ColorLightingNative.effect_data* effect_data)
            {
                effect_id = (EFFECT_ID)(byte)effect_data->effect_id;
                data = new ByteBuffer(effect_data->data, 10u);
            }

            internal void set_data(EffectData effect_data)
            {
                effect_id = effect_data.effect_id;
                // Cloning keeps the two objects from sharing one buffer, so later edits to either
                // stay separate.
                data = effect_data.data.Clone();
            }

            internal void set_effect_id(EFFECT_ID _effect_id)
            {
                effect_id = _effect_id;
            }
        }

        /// <summary>
        /// Effect Data for Fixed Effect
        /// </summary>
        public class EffectDataFixed : EffectData
        {
            /// <summary>
            /// Fixed color.
            /// </summary>
            public System.ValueType color
            {
                get
                {
                    // Bytes 0, 1 and 2 are red, green and blue. The three-argument FromArgb gives
                    // an opaque color, returned boxed as ValueType. The property has no setter, so
                    // the color is changed by writing data directly.
                    return System.Drawing.Color.FromArgb(data[0], data[1], data[2]);
                }
            }

            public enum COLOR_ANIMATION : byte
            {
                DEFAULT = 0x00,
                RAMP_UP_DOWN = 0x01,
                NO_EFFECT = 0x02
            }

            /// <summary>
            /// Animation of color change.
            /// </summary>
            public COLOR_ANIMATION color_animation
            {
                get
                {
                    // Byte 3 holds the animation. The setter writes the enum's byte value there.
                    return (COLOR_ANIMATION)data[3];
                }
                set
                {
                    data[3] = (byte)value;
                }
            }

            public EffectDataFixed(EffectData data)
            {
                // The base constructor has already created a buffer. set_data replaces it with a
                // clone of the source's buffer, and then the id is forced to FIXED whatever the
                // source's id was, so the source's bytes are read with this layout.
                set_data(data);

                this.effect_id = EFFECT_ID.FIXED;
            }

            public EffectDataFixed()
            {
                effect_id = EFFECT_ID.FIXED;
            }
        }

        /// <summary>
        /// Effect Data for Pulsing Breathing effect
        /// </summary>
        public class EffectDataPulsingBreathing : EffectData
        {
            /// <summary>
            /// Breathing color
            /// </summary>
            public System.ValueType color
            {
                get
                {
                    // Same layout as the fixed effect: bytes 0 to 2 are red, green and blue.
                    return System.Drawing.Color.FromArgb(data[0], data[1], data[2]);
                }
            }
            /// <summary>
            /// speed/time
            /// </summary>
            public int speed
            {
                get
                {
                    // Speed is byte 3 alone. The setter keeps only the low 8 bits, so 300 is
                    // stored as 44.
                    return data[3];
                }
                set
                {
                    data[3] = (byte)value;
                }
            }

            public EffectDataPulsingBreathing(EffectData data)
            {
                // The copied bytes are kept and the id becomes PULSING_BREATHING.
                set_data(data);

                this.effect_id = EFFECT_ID.PULSING_BREATHING;
            }

            public EffectDataPulsingBreathing()
            {
                effect_id = EFFECT_ID.PULSING_BREATHING;
            }
        }

        /// <summary>
        /// Effect Data for Cycling effect
        /// </summary>
        public class EffectDataCycling : EffectData
        {
            /// <summary>
            /// Color cycling period in ms
            /// </summary>
            public int period
            {
                get
                {
                    // The period is bytes 5 (high) and 6 (low): 1000 ms is stored as 0x03 and
                    // 0xE8.
                    return data[5] << 8 | data[6];
                }
                set
                {
                    data[5] = (byte)(value >> 8);
                    data[6] = (byte)value;
                }
            }
            /// <summary>
            /// Speed
            /// </summary>
            public int speed
            {
                get
                {
                    // Speed shares byte 6 with the low half of period, so after setting period
                    // 1000, speed reads 0xE8, which is 232. Its setter clears byte 5, so setting
                    // speed 20 also makes period read 20.
                    return data[6];
                }
                set
                {
                    data[5] = 0;
                    data[6] = (byte)value;
                }
            }
            /// <summary>
            /// Intensity
            /// </summary>
            public int intensity
            {
                get
                {
                    // Byte 7 holds the intensity, cut to its low 8 bits on write.
                    return data[7];
                }
                set
                {
                    data[7] = (byte)value;
                }
            }

            public EffectDataCycling(EffectData data)
            {
                set_data(data);
                // The source's bytes are kept and the id becomes CYCLING.
                effect_id = EFFECT_ID.CYCLING;
            }

            public EffectDataCycling()
            {
                effect_id = EFFECT_ID.CYCLING;
            }
        }

        public enum CYCLING_DIRECTION : byte
        {
            CLOCKWISE = 0x00,
            ANTICLOCKWISE = 0x01,
        };

        /// <summary>
        /// Effect Data for Color Wave effect
        /// </summary>
        public class EffectDataColorWave : EffectData
        {
            /// <summary>
            /// Start color
            /// </summary>
            public System.ValueType start_color
            {
                get
                {
                    // Bytes 0 to 2 are the start color and bytes 3 to 5 the stop color. Both are
                    // read-only views of the buffer.
                    return System.Drawing.Color.FromArgb(data[0], data[1], data[2]);
                }
            }

            /// <summary>
            /// Stop color
            /// </summary>
            public System.ValueType stop_color
            {
                get
                {
                    return System.Drawing.Color.FromArgb(data[3], data[4], data[5]);
                }
            }

            /// <summary>
            /// speed/time for wave effect in ms
            /// </summary>
            public int period
            {
                get
                {
                    // The period's high byte is byte 9 and its low byte is byte 6, which are not
                    // next to each other: 400 ms is stored as data[9] = 0x01 and data[6] = 0x90.
                    return data[9] << 8 | data[6];
                }
                set
                {
                    data[9] = (byte)(value >> 8);
                    data[6] = (byte)value;
                }
            }
            /// <summary>
            /// Time or speed for waveform that starts with color1 and moves to color2
            /// </summary>
            public int speed
            {
                get
                {
                    // Speed reads only byte 6, the low half of period. Its setter zeroes byte 9,
                    // so period then equals speed.
                    return data[6];
                }
                set
                {
                    data[9] = 0;
                    data[6] = (byte)value;
                }
            }
            /// <summary>
            /// Brightness
            /// </summary>
            public int intensity
            {
                get
                {
                    // Layout for this effect: bytes 0 to 5 are the colors, 6 is the low period or
                    // speed, 7 is intensity, 8 is animation and 9 is the high period.
                    return data[7];
                }
                set
                {
                    data[7] = (byte)value;
                }
            }

            public enum ANIMATION : byte
            {
                DEFAULT = 0x00,
                HORIZONAL = 0x01,
                VERTICAL = 0x02,
                CENTER_OUT = 0x03,
                INWARD = 0x04,
                OUTWARD = 0x05,
                REVERSE_HORIZONTAL = 0x06,
                REVERSE_VERTICAL = 0x07,
                CENTER_IN = 0x08
            }
            /// <summary>
            /// Animation for color wave
            /// </summary>
            public ANIMATION animation
            {
                get
                {
                    // Byte 8 holds the wave animation. A byte with no named member is still
                    // returned as that number.
                    return (ANIMATION)data[8];
                }
                set
                {
                    data[8] = (byte)value;
                }
            }

            public EffectDataColorWave(EffectData data)
            {
                set_data(data);

                // The source's bytes are kept and the id becomes COLOR_WAVE.
                this.effect_id = EFFECT_ID.COLOR_WAVE;
            }

            public EffectDataColorWave()
            {
                effect_id = EFFECT_ID.COLOR_WAVE;
            }
        }

        /// <summary>
        /// Effect Data for Starlight effect
        /// </summary>
        public class EffectDataStarlight : EffectData
        {
            /// <summary>
            /// Sky color
            /// </summary>
            public System.ValueType sky_color
            {
                get
                {
                    // Bytes 0 to 2 are the sky color and bytes 3 to 5 the star color. This effect
                    // exposes no other fields.
                    return System.Drawing.Color.FromArgb(data[0], data[1], data[2]);
                }
            }

            /// <summary>
            /// Star color
            /// </summary>
            public System.ValueType star_Color
            {
                get
                {
                    return System.Drawing.Color.FromArgb(data[3], data[4], data[5]);
                }
            }

            public EffectDataStarlight(EffectData data)
            {
                set_data(data);

                this.effect_id = EFFECT_ID.STARLIGHT;
            }

            public EffectDataStarlight()
            {
                effect_id = EFFECT_ID.STARLIGHT;
            }
        }

        /// <summary>
        /// Effect Data for Light on Press effect
        /// </summary>
        public class EffectDataLightOnPress : EffectData
        {
            /// <summary>
            /// Color on Press
            /// </summary>
            public System.ValueType press_color
            {
                get
                {
                    // Bytes 0 to 2 are the press color and bytes 3 to 5 the release color.
                    return System.Drawing.Color.FromArgb(data[0], data[1], data[2]);
                }
            }

            /// <summary>
            /// Color on Release
            /// </summary>
            public System.ValueType release_Color
            {
                get
                {
                    return System.Drawing.Color.FromArgb(data[3], data[4], data[5]);
                }
            }

            /// <summary>
            /// Delay in ms while driving release color to 0
            /// </summary>
            public int delay
            {
                get
                {
                    // The delay is bytes 6 (high) and 7 (low). The setter keeps only the low 16
                    // bits, so 70000 is stored as 4464.
                    return data[6] << 8 | data[7];
                }
                set
                {
                    data[6] = (byte)(value >> 8);
                    data[7] = (byte)value;
                }
            }

            public EffectDataLightOnPress(EffectData data)
            {
                set_data(data);

                this.effect_id = EFFECT_ID.LIGHT_ON_PRESS;
            }

            public EffectDataLightOnPress()
            {
                effect_id = EFFECT_ID.LIGHT_ON_PRESS;
            }
        }

        /// <summary>
        /// Effect Data for Pulsing Breathing Waveform effect
        /// </summary>
        public class EffectDataPulsingBreathingWaveform : EffectData
        {
            /// <summary>
            /// Breathing color
            /// </summary>
            public System.ValueType color
            {
                get
                {
                    // Layout for this effect: bytes 0 to 2 are the color, 3 and 4 the period, 5
                    // the animation and 6 the intensity.
                    return System.Drawing.Color.FromArgb(data[0], data[1], data[2]);
                }
            }

            /// <summary>
            /// Period in ms when speed is 0.
            /// </summary>
            public int period
            {
                get
                {
                    // The period is bytes 3 (high) and 4 (low): 2000 ms is stored as 0x07 and
                    // 0xD0.
                    return data[3] << 8 | data[4];
                }
                set
                {
                    data[3] = (byte)(value >> 8);
                    data[4] = (byte)value;
                }
            }
            /// <summary>
            /// Speed.
            /// </summary>
            public int speed
            {
                get
                {
                    // Speed shares byte 4 with the low half of period. Its setter clears byte 3,
                    // so period then reads the same number as speed.
                    return data[4];
                }
                set
                {
                    data[3] = 0;
                    data[4] = (byte)value;
                }
            }

            public enum ANIMATION : byte
            {
                DEFAULT = 0x00,
                SINE = 0x01,
                SQUARE = 0x02,
                TRIANGLE = 0x03,
                SAW_TOOTH = 0x04,
                SHARK_FIN = 0x05,
                EXPONENTIAL = 0x06
            }

            /// <summary>
            /// Waveform animation
            /// </summary>
            public ANIMATION animation
            {
                get
                {
                    // Byte 5 holds the waveform, from SINE (1) to EXPONENTIAL (6). DEFAULT is 0.
                    return (ANIMATION)data[5];
                }
                set
                {
                    data[5] = (byte)value;
                }
            }
            /// <summary>
            /// Intensity
            /// </summary>
            public int intensity
            {
                get
                {
                    return data[6];
                }
                set
                {
                    data[6] = (byte)value;
                }
            }

            public EffectDataPulsingBreathingWaveform(EffectData data)
            {
                set_data(data);

                // The source's bytes are kept and the id becomes PULSING_BREATHING_WAVEFORM.
                this.effect_id = EFFECT_ID.PULSING_BREATHING_WAVEFORM;
            }

            public EffectDataPulsingBreathingWaveform()
            {
                effect_id = EFFECT_ID.PULSING_BREATHING_WAVEFORM;
            }
        }

        /// <summary>
        /// information about LED NVRAM settings
        /// </summary>
        public class NVConfig
        {
            /// <summary>
            /// NVRam setting identification
            /// </summary>
            public NV_CAPABILITIES nv_capability;
            /// <summary>
            /// NVRam setting state
            /// </summary>
            public CAPABILITY_STATE capability_state;
            public byte FirstParam;
            public byte SecondParam;
            public ByteBuffer res_block_1;

            public NVConfig()
            {
                // nv_capability is not set here, so it stays 0, which matches no named
                // NV_CAPABILITIES member.
                capability_state = CAPABILITY_STATE.NO_CHANGE;
                FirstParam = 0;
                SecondParam = 0;
            }
        }

        public class LEDBinning
        {
            /// <summary>
            /// zone index
            /// </summary>
            public byte zone_index;
            /// <summary>
            /// led bin parameter
            /// </summary>
            public LED_BIN_INDEX led_bin_index;
            /// <summary>
            /// red light intensity
            /// </summary>
            public ushort red;
            /// <summary>
            /// green light intensity
            /// </summary>
            public ushort green;
            /// <summary>
            /// blue light intensity
            /// </summary>
            public ushort blue;
            /// <summary>
            /// white light intensity
            /// </summary>
            public ushort white;
            public ByteBuffer res_block_1;

            public LEDBinning()
            {
                // led_bin_index is not set here, so it stays 0, which is BIN_VALUE_BRIGHTNESS.
                zone_index = 0;
                red = 0;
                green = 0;
                blue = 0;
                white = 0;
            }
        }

        /// <summary>
        /// Color LED effect settings
        /// </summary>
        public class EffectSettings
        {
            /// <summary>
            ///  zone index
            /// </summary>
            public byte zone_index;
            /// <summary>
            /// [0%..100%] color
            /// </summary>
            public System.ValueType color;
            /// <summary>
            /// speed/time in ms
            /// </summary>
            public ushort period;
            /// <summary>
            /// [0%..100%] brightness
            /// </summary>
            public byte brightness;
            /// <summary>
            /// parameter setting
            /// </summary>
            public byte param;
            public ByteBuffer res_block_1;

            public EffectSettings()
            {
                // color is not set here, so this ValueType field stays null until assigned.
                zone_index = 0;
                period = 0;
                brightness = 0;
                param = 0;
            }
        }

        public class SWControl
        {
            public enum SW_CONTROL : byte
            {
                FW = 0x00,
                SW = 0x01
            };
            /// <summary>
            /// determines whether static effects or display lights
            /// are to be controlled by FW or SW,
            /// Retained between power 
            /// cycles, but not guaranteed to be retained between
            /// devices used simultaneously
            /// </summary>
            public SW_CONTROL sw_control_flag;

            public enum SYNC_EVENTS : byte
            {
                DISABLED = 0x00,
                SYNCHRONIZATION_EVENTS = 0x01
            };
            /// <summary>
            /// Report synchronized effect events to SW
            /// Retained between power cycles, but not guaranteed to be
            /// retained between devices used simultaneously if the
            /// setting is different. Only retained if changed since
            /// the last SWControl setting is used until any other device
            /// changes the setting
            /// </summary>
            public SYNC_EVENTS sync_events;
            public ByteBuffer res_block_1;

            public SWControl()
            {
                // A new SWControl reads as firmware control with sync events disabled.
                sw_control_flag = SW_CONTROL.FW;
                sync_events = SYNC_EVENTS.DISABLED;
            }
        }

        /// <summary>
        /// State of NVRam setting
        /// </summary>
        public enum CAPABILITY_STATE : byte
        {
            NO_CHANGE = 0x00,
            CAPABILITY_ENABLED = 0x01,
            CAPABILITY_DISABLED = 0x02
        };

        /// <summary>
        /// Used to report that software has completed a set of color
        /// changes to synchronize effects with an event
        /// </summary>
        public class SyncEffectEvent
        {
            public enum ZONE_CONTROL : byte
            {
                ALL = 0x00,
                SINGLE = 0x01
            };
            /// <summary>
            /// single or All zones.  Retained between power cycles with LedControlSWFlag
            /// </summary>
            public ZONE_CONTROL zone_control;

            /// <summary>
            /// only valid if zone_control == 1
            /// </summary>
            public int zone_index;

            /// <summary>
            /// counter value being reported
            /// </summary>
            public int effect_counter;

            public SyncEffectEvent()
            {
                // The default is SINGLE with zone 0, not ALL.
                zone_control = ZONE_CONTROL.SINGLE;
                zone_index = 0;
                effect_counter = 0;
            }
        }

        /// <summary>
        /// Bit masks over a 16-bit capability word. Bit 0 marks support, and the top bits 0x4000
        /// and 0x8000 mark sync capability and period.
        /// </summary>
        public enum EFFECT_CAPABILITIES_COLOR_CYCLING : ushort
        {
            COLOR_CYCLING_NOT_SUPPORTED = 0x0000,
            COLOR_CYCLING_SUPPORTED = 0x0001,
            COLOR_CYCLING_SPEED = 0x0002,
            COLOR_CYCLING_INTENSITY = 0x0004,
            COLOR_CYCLING_SYNC_EFFECT_CAPABLE = 0x4000,
            COLOR_CYCLING_PERIOD = 0x8000
        }

        /// <summary>
        /// Each direction has its own bit. The bit for an EffectDataColorWave ANIMATION value a is
        /// 0x10 &lt;&lt; a, so HORIZONAL (1) is 0x20 and CENTER_IN (8) is 0x1000.
        /// </summary>
        public enum EFFECT_CAPABILITIES_COLOR_WAVE : ushort
        {
            COLOR_WAVE_NOT_SUPPORTED = 0x0000,
            COLOR_WAVE_SUPPORTED = 0x0001,
            COLOR_WAVE_START_COLOR = 0x0002,
            COLOR_WAVE_STOP_COLOR = 0x0004,
            COLOR_WAVE_SPEED = 0x0008,
            COLOR_WAVE_INTENSITY = 0x0010,
            COLOR_WAVE_HORIZONTAL_DIRECTION = 0x0020,
            COLOR_WAVE_VERTICAL_DIRECTION = 0x0040,
            COLOR_WAVE_CENTER_OUT_DIRECTION = 0x0080,
            COLOR_WAVE_INWARD_DIRECTION = 0x0100,
            COLOR_WAVE_OUTWARD_DIRECTION = 0x0200,
            COLOR_WAVE_REVERSE_HORIZONTAL_DIRECTION = 0x0400,
            COLOR_WAVE_REVERSE_VERTICAL_DIRECTION = 0x0800,
            COLOR_WAVE_CENTER_IN_DIRECTION = 0x1000,
            COLOR_WAVE_SYNC_EFFECT_CAPABLE = 0x4000,
            COLOR_WAVE_PERIOD = 0x8000
        }

        /// <summary>
        /// The bit for a COLOR_ANIMATION value a is 1 &lt;&lt; a: RAMP_UP_DOWN (1) is 0x02 and
        /// NO_EFFECT (2) is 0x04.
        /// </summary>
        public enum EFFECT_CAPABILITIES_FIXED_COLOR : byte
        {
            FIXED_COLOR_NOT_SUPPORTED = 0x00,
            FIXED_COLOR_SUPPORTED = 0x01,
            FIXED_COLOR_RAMP_UP_DOWN = 0x02,
            FIXED_COLOR_NO_EFFECT = 0x04
        }

        /// <summary>
        /// The bit for a waveform ANIMATION value a is 0x04 &lt;&lt; a: SINE (1) is 0x08 and
        /// EXPONENTIAL (6) is 0x100.
        /// </summary>
        public enum EFFECT_CAPABILITIES_PULSING_BREATHING_WAVEFORM : ushort
        {
            PULSING_BREATHING_WAVEFORM_NOT_SUPPORTED = 0x0000,
            PULSING_BREATHING_WAVEFORM_SUPPORTED = 0x0001,
            PULSING_BREATHING_WAVEFORM_SPEED = 0x0002,
            PULSING_BREATHING_WAVEFORM_INTENSITY = 0x0004,
            PULSING_BREATHING_WAVEFORM_SINE_WAVEFORM = 0x0008,
            PULSING_BREATHING_WAVEFORM_SQUARE_WAVEFORM = 0x0010,
            PULSING_BREATHING_WAVEFORM_TRIANGLE_WAVEFORM = 0x0020,
            PULSING_BREATHING_WAVEFORM_SAW_TOOTH_WAVEFORM = 0x0040,
            PULSING_BREATHING_WAVEFORM_SHARK_FIN_WAVEFORM = 0x0080,
            PULSING_BREATHING_WAVEFORM_EXPONENTIAL = 0x0100,
            PULSING_BREATHING_WAVEFORM_SYNC_EFFECT_CAPABLE = 0x4000,
            PULSING_BREATHING_WAVEFORM_PERIOD = 0x8000
        }

        /// <summary>
        /// Effect identification
        /// </summary>
        public enum EFFECT_ID : byte
        {
            /// <summary>
            /// FIXED through LIGHT_ON_PRESS and PULSING_BREATHING_WAVEFORM each have an EffectData
            /// subclass above. AUDIO_VISUALIZER, BOOT_UP and DEMO_MODE have none here.
            /// </summary>
            DISABLED = 0x00,
            FIXED = 0x01,
            PULSING_BREATHING = 0x02,
            CYCLING = 0x03,
            COLOR_WAVE = 0x04,
            STARLIGHT = 0x05,
            LIGHT_ON_PRESS = 0x06,
            AUDIO_VISUALIZER = 0x07,
            BOOT_UP = 0x08,
            DEMO_MODE = 0x09,
            PULSING_BREATHING_WAVEFORM = 0x0A
        }

        public enum LED_BIN_INDEX : byte
        {
            BIN_VALUE_BRIGHTNESS = 0x00,
            BIN_VALUE_COLOR = 0x01,
            CALIBRATION_FACTORS = 0x02,
            BRIGHTNESS = 0x03,
            COLORIMETRIC_X = 0x04,
            COLORIMETRIC_Y = 0x05
        }

        public enum LOCATION_EFFECT : byte
        {
            /// <summary>
            /// Sequential ids, not bits, so each location holds exactly one value.
            /// </summary>
            INVALID = 0x00,
            PRIMARY = 0x01,
            LOGO = 0x02,
            LEFT_SIDE = 0x03,
            RIGHT_SIDE = 0x04,
            COMBINED = 0x05,
            PRIMARY_1 = 0x06,
            PRIMARY_2 = 0x07,
            PRIMARY_3 = 0x08,
            PRIMARY_4 = 0x09,
            PRIMARY_5 = 0x0A,
            PRIMARY_6 = 0x0B
        }

        public enum NV_CAPABILITIES : byte
        {
            /// <summary>
            /// Single-bit members that can be combined in one byte.
            /// </summary>
            BOOT_UP_EFFECT = 0x01,
            DEMO = 0x02,
            USER_DEMO_MODE = 0x04
        }

        public enum PERSISTENCE : byte
        {
            /// <summary>
            /// Sequential choices, unlike the bit-mask PERSISTENCY_CAPABILITIES below, so only one
            /// value applies at a time.
            /// </summary>
            VOLATILE = 0x00,
            VOLATILE_AND_NONVOLATILE = 0x01,
            NON_VOLATILE_ONLY = 0x02
        }

        public enum PERSISTENCY_CAPABILITIES : byte
        {
            NOT_SUPPORTED = 0x00,
            ALWAYS_ON = 0x01,
            ALWAYS_OFF = 0x02,
            ON_THEN_OFF = 0x04
        }

        /// <summary>
        /// The pointer parameters tie this delegate to unsafe code and to the std argument
        /// structures.
        /// </summary>
        unsafe private delegate void SyncEffectEventHandler(std.Sender* sender, std.SyncNotificationArgs* notification);
    }
}
