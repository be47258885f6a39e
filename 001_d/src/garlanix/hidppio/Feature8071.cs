/*
 * Wraps feature 0x8071, which deals in RGB clusters and their effects. Three async queries call
 * the inherited Request with a leading 0, a cluster byte and an effect byte, then unpack the reply
 * into DeviceInfo, RGBClusterInfo or EffectInfo, joining big-endian byte pairs into 16-bit values.
 * Effect settings sit in a 10-byte buffer held by EffectData, and each subclass reads and writes
 * its own byte layout in that one buffer without adding storage. Two events carry effect-sync and
 * user-activity broadcasts to subscribers, raised through protected methods.
 */
using garlanix.hidppio;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using std;

namespace garlanix.hidppio
{
		public sealed class Feature8071 : Feature
		{
			public static int FeatureId = 0x8071;

			/// <summary>
			/// Reads the number of RGB clusters and the capabilities of the feature: getInfo with no
			/// cluster and no effect (0xFF, 0xFF).
			/// </summary>
			public async System.Threading.Tasks.Task<DeviceInfo> GetDeviceInfo()
			{
				// The reply is read as byte 0 cluster index, byte 1 effect index, byte 2 cluster
				// count, then two 16-bit capability words in bytes 3–4 and 5–6.
				var reply = await Request(0, 0xFF, 0xFF, 0);
				var info = new DeviceInfo();
				info.rgb_cluster_index = reply[0];
				info.rgb_cluster_effect_index = reply[1];
				info.rgb_cluster_count = reply[2];
				// High byte first: reply[3] = 0x01 and reply[4] = 0x0A give (0x01 << 8) | 0x0A =
				// 0x010A = 266.
				info.nv_capabilities = (reply[3] << 8) | reply[4];
				info.ext_capabilities = (reply[5] << 8) | reply[6];
				info.type_of_info = TYPE_OF_INFO.GENERAL_INFO;
				return info;
			}

			/// <summary>
			/// Reads where cluster <paramref name="cluster"/> sits and how many effects it has: getInfo
			/// with the cluster and no effect (0xFF).
			/// </summary>
			public async System.Threading.Tasks.Task<RGBClusterInfo> GetRGBClusterInfo(int cluster)
			{
				// The (byte) cast keeps only the low 8 bits, so cluster 256 is sent as 0 and
				// cluster 255 goes out as the 0xFF value used for no cluster.
				var reply = await Request(0, (byte)cluster, 0xFF, 0);
				var info = new RGBClusterInfo();
				info.rgb_cluster_index = reply[0];
				info.rgb_cluster_effect_index = reply[1];
				// Bytes 2–3 are joined into one 16-bit int; the LOCATION_EFFECT enum names only
				// the values 1 and 2.
				info.location_effect = (reply[2] << 8) | reply[3];
				info.effects_number = reply[4];
				// Bytes 5–7 are cast straight to the byte enums, and a cast does not check the
				// value, so a byte with no named member is kept as it is.
				info.display_persistency_capabilities = (RGBClusterInfo.DISPLAY_PERSISTENCY_CAPABILITIES)reply[5];
				info.effect_persistency_capabilities = (RGBClusterInfo.EFFECT_PERSISTENCY_CAPABILITIES)reply[6];
				info.multiled_pattern_capabilities = (RGBClusterInfo.MULTILED_PATTERN_CAPABILITIES)reply[7];
				info.type_of_info = TYPE_OF_INFO.GENERAL_INFO;
				return info;
			}

			/// <summary>
			/// Reads effect <paramref name="effect"/> of cluster <paramref name="cluster"/>: its id,
			/// capabilities and period.
			/// </summary>
			public async System.Threading.Tasks.Task<EffectInfo> GetEffectInfo(int cluster, int effect)
			{
				// Both indices are cut to one byte each, as in GetRGBClusterInfo.
				var reply = await Request(0, (byte)cluster, (byte)effect, 0);
				var info = new EffectInfo();
				info.rgb_cluster_index = reply[0];
				info.rgb_cluster_effect_index = reply[1];
				// EFFECT_ID is byte-backed, so in an unchecked context this cast keeps only the
				// low byte reply[3]: 0x010C becomes 0x0C, CUSTOM_ONBOARD_STORED.
				info.effect_id = (EFFECT_ID)((reply[2] << 8) | reply[3]);
				info.effect_capabilities = (reply[4] << 8) | reply[5];
				// Big-endian from bytes 6–7, so the period ranges from 0 to 65535.
				info.effect_period = (reply[6] << 8) | reply[7];
				return info;
			}

			/// <summary>
			/// Filled by GetDeviceInfo; the two capability fields hold the raw 16-bit words as
			/// received, with no decoding into enum values.
			/// </summary>
			public class DeviceInfo
			{
				/// <summary>
				/// Each member is a single bit, so several can be present at once and be tested
				/// with a bitwise AND; all of them fit in the low byte of a 16-bit word.
				/// </summary>
				public enum EXT_CAPABILITIES : byte
				{
					GET_ZONE_EFFECT = 1,
					GET_EFFECT_SETTINGS_NOT_SUPPORTED = 2,
					SET_LED_BIN_INFO = 4,
					DEVICE_MONOCHROME = 8,
					SYNCHRONIZE_EFFECT_NOT_SUPPORTED = 0x10
				}

				public int rgb_cluster_index;

				public int rgb_cluster_effect_index;

				public int rgb_cluster_count;

				public int nv_capabilities;

				public int ext_capabilities;

				public TYPE_OF_INFO type_of_info;

				/// <summary>
				/// The constructor does not assign it, so it stays null unless a caller sets it;
				/// GetDeviceInfo does not set it.
				/// </summary>
				public ByteBuffer res_block_1;

				public DeviceInfo()
				{
					// 255 in both index fields matches the 0xFF no-cluster and no-effect values
					// that GetDeviceInfo sends.
					rgb_cluster_index = 255;
					rgb_cluster_effect_index = 255;
					rgb_cluster_count = 0;
					nv_capabilities = 0;
					ext_capabilities = 0;
					type_of_info = TYPE_OF_INFO.GENERAL_INFO;
				}
			}

			/// <summary>
			/// Filled by GetRGBClusterInfo; location_effect stays a plain int instead of the
			/// LOCATION_EFFECT enum type.
			/// </summary>
			public class RGBClusterInfo
			{
				/// <summary>
				/// Plain values 0–3 rather than bits; ON_THEN_OFF is its own value 3, not the sum
				/// of the other two.
				/// </summary>
				public enum DISPLAY_PERSISTENCY_CAPABILITIES : byte
				{
					DISPLAY_PERSISTENCY_NOT_SUPPORTED = 0,
					EVENT_DISPLAY_ALWAYS_ON = 1,
					EVENT_DISPLAY_ALWAYS_OFF = 2,
					EVENT_DISPLAY_ON_THEN_OFF = 3
				}

				public enum EFFECT_PERSISTENCY_CAPABILITIES : byte
				{
					EFFECT_PERSISTENCY_NOT_SUPPORTED = 0,
					EFFECT_PERSISTENCE_SUPPORTED_ON_NON_VOLATILE = 1
				}

				public enum LOCATION_EFFECT : byte
				{
					PRIMARY = 1,
					LOGO = 2
				}

				public enum MULTILED_PATTERN_CAPABILITIES : byte
				{
					MULTILED_PATTERNS_NOT_SUPPORTED = 0,
					MULTILED_PATTERNS_SUPPORTED = 1
				}

				public int rgb_cluster_index;

				public int rgb_cluster_effect_index;

				public int location_effect;

				public int effects_number;

				public DISPLAY_PERSISTENCY_CAPABILITIES display_persistency_capabilities;

				public EFFECT_PERSISTENCY_CAPABILITIES effect_persistency_capabilities;

				public MULTILED_PATTERN_CAPABILITIES multiled_pattern_capabilities;

				public TYPE_OF_INFO type_of_info;

				public ByteBuffer res_block_1;

				public RGBClusterInfo()
				{
					rgb_cluster_index = 0;
					// The cluster index starts at 0 but the effect index starts at 255, the
					// no-effect value that GetRGBClusterInfo sends.
					rgb_cluster_effect_index = 255;
					location_effect = 0;
					effects_number = 0;
					display_persistency_capabilities = DISPLAY_PERSISTENCY_CAPABILITIES.DISPLAY_PERSISTENCY_NOT_SUPPORTED;
					effect_persistency_capabilities = EFFECT_PERSISTENCY_CAPABILITIES.EFFECT_PERSISTENCY_NOT_SUPPORTED;
					multiled_pattern_capabilities = MULTILED_PATTERN_CAPABILITIES.MULTILED_PATTERNS_NOT_SUPPORTED;
					type_of_info = TYPE_OF_INFO.GENERAL_INFO;
				}
			}

			public class EffectInfo
			{
				public int rgb_cluster_index;

				public int rgb_cluster_effect_index;

				public EFFECT_ID effect_id;

				public int effect_capabilities;

				public int effect_period;

				public EffectInfo()
				{
					rgb_cluster_index = 0;
					rgb_cluster_effect_index = 0;
					// Disabled (0) stays the id until GetEffectInfo sets one from the reply.
					effect_id = EFFECT_ID.EFFECT_ID_DISABLED;
					effect_capabilities = 0;
					effect_period = 0;
				}
			}

			/// <summary>
			/// The constructor zeroes only the int fields; the four ByteBuffer blocks and the uuid
			/// and effect_name strings stay null until they are assigned.
			/// </summary>
			public class OnboardEffectInfo
			{
				public int rgb_cluster_index;

				public int rgb_cluster_effect_index;

				public int slot;

				public int data_validity;

				public int length_frames;

				public ByteBuffer res_block_1;

				public int init_frame;

				public int length_frames_to_play;

				public int frame_period_ms;

				public int intensity;

				public ByteBuffer res_block_2;

				public string uuid;

				public ByteBuffer res_block_3;

				public string effect_name;

				public ByteBuffer res_block_4;

				public OnboardEffectInfo()
				{
					rgb_cluster_index = 0;
					rgb_cluster_effect_index = 0;
					slot = 0;
					data_validity = 0;
					length_frames = 0;
					init_frame = 0;
					length_frames_to_play = 0;
					frame_period_ms = 0;
					intensity = 0;
				}
			}

			/// <summary>
			/// GET is 0, so config classes whose constructors leave access_mode unassigned, such as
			/// SWControlConfig and RGBPowerModeConfig, start out in GET mode.
			/// </summary>
			public enum ACCESS_MODE : byte
			{
				GET = 0,
				SET = 1,
				GET_BACKUP = 2
			}

			public enum PERSISTENCE : byte
			{
				VOLATILE = 1,
				/// <summary>
				/// Takes the value after VOLATILE, which is 2; no member is 0, so a
				/// default-initialised PERSISTENCE holds an unnamed value.
				/// </summary>
				NON_VOLATILE
			}

			public enum POWER_MODE : byte
			{
				FULL_POWER_MODE = 0,
				POWER_SAVE_MODE = 1
			}

			public enum SLOT_INFO_TYPE : byte
			{
				/// <summary>
				/// Sequential selectors 0–6, not bit flags.
				/// </summary>
				SLOT_STATE = 0,
				DEFAULTS = 1,
				UUID_0_10 = 2,
				UUID_11_16 = 3,
				EFCTNAME_0_10 = 4,
				EFCTNAME_11_21 = 5,
				EFCTNAME_21_31 = 6
			}

			public enum TYPE_OF_INFO : byte
			{
				GENERAL_INFO = 0,
				EFFECT_SPECIFIC_INFO = 1
			}

			/// <summary>
			/// Each member from 1 up is a single bit, and NOT_SUPPORTED is 0, meaning that no bit
			/// is set; the capability enums below follow the same pattern.
			/// </summary>
			public enum EFFECT_CAPABILITIES_FIXED_COLOR : byte
			{
				FIXED_COLOR_NOT_SUPPORTED = 0,
				FIXED_COLOR_SUPPORTED = 1,
				FIXED_COLOR_RAMP_UP_DOWN = 2,
				FIXED_COLOR_NO_EFFECT = 4
			}

			public enum EFFECT_CAPABILITIES_PULSING_BREATHING : byte
			{
				PULSING_BREATHING_NOT_SUPPORTED = 0,
				PULSING_BREATHING_SUPPORTED = 1,
				PULSING_BREATHING_SPEED = 2
			}

			/// <summary>
			/// ushort-backed because bit 14 (16384) and bit 15 (32768) lie above a byte; those two
			/// high bits recur with the same values in the wave and waveform sets.
			/// </summary>
			public enum EFFECT_CAPABILITIES_COLOR_CYCLING : ushort
			{
				COLOR_CYCLING_NOT_SUPPORTED = 0,
				COLOR_CYCLING_SUPPORTED = 1,
				COLOR_CYCLING_SPEED = 2,
				COLOR_CYCLING_INTENSITY = 4,
				COLOR_CYCLING_SYNC_EFFECT_CAPABLE = 16384,
				COLOR_CYCLING_PERIOD = 32768
			}

			/// <summary>
			/// The direction bits 0x20 through 0x1000 are capability flags, while
			/// EffectDataColorWave.ANIMATION numbers the same directions 1–8 as sequential values.
			/// </summary>
			public enum EFFECT_CAPABILITIES_COLOR_WAVE : ushort
			{
				COLOR_WAVE_NOT_SUPPORTED = 0,
				COLOR_WAVE_SUPPORTED = 1,
				COLOR_WAVE_START_COLOR = 2,
				COLOR_WAVE_STOP_COLOR = 4,
				COLOR_WAVE_SPEED = 8,
				COLOR_WAVE_INTENSITY = 0x10,
				COLOR_WAVE_HORIZONTAL_DIRECTION = 0x20,
				COLOR_WAVE_VERTICAL_DIRECTION = 0x40,
				COLOR_WAVE_CENTER_OUT_DIRECTION = 0x80,
				COLOR_WAVE_INWARD_DIRECTION = 0x100,
				COLOR_WAVE_OUTWARD_DIRECTION = 0x200,
				COLOR_WAVE_REVERSE_HORIZONTAL_DIRECTION = 0x400,
				COLOR_WAVE_REVERSE_VERTICAL_DIRECTION = 0x800,
				COLOR_WAVE_CENTER_IN_DIRECTION = 0x1000,
				COLOR_WAVE_SYNC_EFFECT_CAPABLE = 16384,
				COLOR_WAVE_PERIOD = 32768
			}

			public enum EFFECT_CAPABILITIES_PULSING_BREATHING_WAVEFORM : ushort
			{
				PULSING_BREATHING_WAVEFORM_NOT_SUPPORTED = 0,
				PULSING_BREATHING_WAVEFORM_SUPPORTED = 1,
				PULSING_BREATHING_WAVEFORM_SPEED = 2,
				PULSING_BREATHING_WAVEFORM_INTENSITY = 4,
				PULSING_BREATHING_WAVEFORM_SINE_WAVEFORM = 8,
				PULSING_BREATHING_WAVEFORM_SQUARE_WAVEFORM = 0x10,
				PULSING_BREATHING_WAVEFORM_TRIANGLE_WAVEFORM = 0x20,
				PULSING_BREATHING_WAVEFORM_SAW_TOOTH_WAVEFORM = 0x40,
				PULSING_BREATHING_WAVEFORM_SHARK_FIN_WAVEFORM = 0x80,
				PULSING_BREATHING_WAVEFORM_EXPONENTIAL = 0x100,
				PULSING_BREATHING_WAVEFORM_SYNC_EFFECT_CAPABLE = 16384,
				PULSING_BREATHING_WAVEFORM_PERIOD = 32768
			}

			/// <summary>
			/// Bit 14 is the sync bit here as well, but this set has no bit-15 member, unlike the
			/// three sets above.
			/// </summary>
			public enum EFFECT_CAPABILITIES_CUSTOM_ONBOARD_STORED : ushort
			{
				CUSTOM_ONBOARD_STORED_NOT_SUPPORTED = 0,
				CUSTOM_ONBOARD_STORED_SUPPORTED = 1,
				CUSTOM_ONBOARD_STORED_SEVERAL_SLOTS = 2,
				CUSTOM_ONBOARD_STORED_INTENSITY = 4,
				CUSTOM_ONBOARD_STORED_LOCATION_IN_SLOT = 8,
				CUSTOM_ONBOARD_STORED_FRAME_PERIOD = 0x10,
				CUSTOM_ONBOARD_STORED_EFFECT_CAN_BE_STARTED_AT_ANY_FRAME = 0x20,
				CUSTOM_ONBOARD_STORED_EFFECT_CAN_BE_STOPPED_AT_ANY_FRAME = 0x40,
				CUSTOM_ONBOARD_STORED_EFFECT_SYNC_CAPABLE = 16384
			}

			/// <summary>
			/// Byte-backed ids 0 through 0xC; each EffectData subclass below sets one of these ids
			/// in both of its constructors.
			/// </summary>
			public enum EFFECT_ID : byte
			{
				EFFECT_ID_DISABLED = 0,
				FIXED = 1,
				PULSING_BREATHING = 2,
				CYCLING = 3,
				COLOR_WAVE = 4,
				STARLIGHT = 5,
				LIGHT_ON_PRESS = 6,
				AUDIO_VISUALIZER = 7,
				BOOT_UP = 8,
				DEMO_MODE = 9,
				PULSING_BREATHING_WAVEFORM = 0xA,
				RIPPLE = 0xB,
				CUSTOM_ONBOARD_STORED = 0xC
			}

			/// <summary>
			/// Pairs an effect id with a 10-byte parameter buffer; the subclasses only give named
			/// views onto bytes of data, so an effect is re-read as another kind by passing it to
			/// that subclass's constructor.
			/// </summary>
			public class EffectData
			{
				public EFFECT_ID effect_id;

				public ByteBuffer data;

				public EffectData(EffectData copySource)
				{
					// This id is overwritten at once by set_data, which takes the source's id and
					// a clone of its buffer; a null source throws NullReferenceException there.
					effect_id = EFFECT_ID.EFFECT_ID_DISABLED;
					set_data(copySource);
				}

				public EffectData()
				{
					effect_id = EFFECT_ID.EFFECT_ID_DISABLED;
					data = new ByteBuffer(10);
				}

				internal unsafe ByteBuffer get_data()
				{
					return data;
				}

				/// <summary>
				/// Reads a native block: the 32-bit int at byte offset 4, cut to its low byte,
				/// gives the id, and the 10 parameter bytes start at offset 8, so the pointer must
				/// be non-null and cover at least 18 bytes.
				/// </summary>
				internal unsafe void set_data(NativeFeature.effect_data* effect_data)
				{
					effect_id = (EFFECT_ID)(byte)(*(int*)((byte*)effect_data + 4));
					data = new ByteBuffer((sbyte*)((byte*)effect_data + 8), 10u);
				}

				internal void set_data(EffectData effect_data)
				{
					// The source's id is copied here, but each subclass constructor that calls
					// this method overwrites it with its own id right after.
					effect_id = effect_data.effect_id;
					data = effect_data.data.Clone();
				}

				internal void set_effect_id(EFFECT_ID _effect_id)
				{
					effect_id = _effect_id;
				}
			}

			/// <summary>
			/// Layout: bytes 0–2 hold red, green and blue; byte 3 holds the color animation.
			/// </summary>
			public class EffectDataFixed : EffectData
			{
				public enum COLOR_ANIMATION : byte
				{
					DEFAULT = 0,
					RAMP_UP_DOWN = 1,
					NO_EFFECT = 2
				}

				public ValueType color
				{
					get
					{
						// Color.FromArgb with three arguments gives full alpha, and the result is
						// boxed as ValueType; with no setter, the color changes only through bytes
						// 0–2 of data.
						return Color.FromArgb(data[0], data[1], data[2]);
					}
				}

				public COLOR_ANIMATION color_animation
				{
					get
					{
						return (COLOR_ANIMATION)data[3];
					}
					set
					{
						data[3] = (byte)value;
					}
				}

				public EffectDataFixed(EffectData data)
				{
					// The base parameterless constructor has already run and allocated a fresh
					// 10-byte buffer, which set_data replaces; the source's id is then replaced by
					// FIXED.
					set_data(data);
					effect_id = EFFECT_ID.FIXED;
				}

				public EffectDataFixed()
				{
					// Leaves the buffer as new ByteBuffer(10) in the base constructor made it.
					effect_id = EFFECT_ID.FIXED;
				}
			}

			/// <summary>
			/// Layout: bytes 0–2 hold the color; byte 3 holds the speed.
			/// </summary>
			public class EffectDataPulsingBreathing : EffectData
			{
				public ValueType color
				{
					get
					{
						return Color.FromArgb(data[0], data[1], data[2]);
					}
				}

				public int speed
				{
					get
					{
						return data[3];
					}
					set
					{
						// The (byte) cast truncates, so speed 300 is stored as 44.
						data[3] = (byte)value;
					}
				}

				public EffectDataPulsingBreathing(EffectData data)
				{
					set_data(data);
					effect_id = EFFECT_ID.PULSING_BREATHING;
				}

				public EffectDataPulsingBreathing()
				{
					effect_id = EFFECT_ID.PULSING_BREATHING;
				}
			}

			/// <summary>
			/// Layout: the period is big-endian in bytes 5–6 and the intensity is in byte 7; the
			/// speed shares byte 6 with the period's low byte.
			/// </summary>
			public class EffectDataCycling : EffectData
			{
				public int period
				{
					get
					{
						return (data[5] << 8) | data[6];
					}
					set
					{
						// Period 1000 = 0x03E8 stores data[5] = 0x03 and data[6] = 0xE8, after
						// which speed reads 232; values above 65535 lose their high bits, so 70000
						// reads back as 4464.
						data[5] = (byte)(value >> 8);
						data[6] = (byte)value;
					}
				}

				public int speed
				{
					get
					{
						return data[6];
					}
					set
					{
						// Clearing the high byte makes period equal to the new speed afterwards:
						// setting speed 50 leaves period at 50.
						data[5] = 0;
						data[6] = (byte)value;
					}
				}

				public int intensity
				{
					get
					{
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
					effect_id = EFFECT_ID.CYCLING;
				}

				public EffectDataCycling()
				{
					effect_id = EFFECT_ID.CYCLING;
				}
			}

			/// <summary>
			/// Layout: start color in bytes 0–2, stop color in 3–5, intensity in 7 and animation in
			/// 8; the period's high byte is in 9 and its low byte in 6, the same byte the speed
			/// uses.
			/// </summary>
			public class EffectDataColorWave : EffectData
			{
				/// <summary>
				/// Selects one direction by number; the values are sequential, unlike the direction
				/// bits in EFFECT_CAPABILITIES_COLOR_WAVE.
				/// </summary>
				public enum ANIMATION : byte
				{
					DEFAULT = 0,
					HORIZONAL = 1,
					VERTICAL = 2,
					CENTER_OUT = 3,
					INWARD = 4,
					OUTWARD = 5,
					REVERSE_HORIZONTAL = 6,
					REVERSE_VERTICAL = 7,
					CENTER_IN = 8
				}

				public ValueType start_color
				{
					get
					{
						return Color.FromArgb(data[0], data[1], data[2]);
					}
				}

				public ValueType stop_color
				{
					get
					{
						return Color.FromArgb(data[3], data[4], data[5]);
					}
				}

				public int period
				{
					get
					{
						return (data[9] << 8) | data[6];
					}
					set
					{
						// Period 600 = 0x0258 stores data[9] = 0x02 and data[6] = 0x58, so speed
						// then reads 88.
						data[9] = (byte)(value >> 8);
						data[6] = (byte)value;
					}
				}

				public int speed
				{
					get
					{
						return data[6];
					}
					set
					{
						// Zeroing data[9] leaves period equal to the new speed.
						data[9] = 0;
						data[6] = (byte)value;
					}
				}

				public int intensity
				{
					get
					{
						return data[7];
					}
					set
					{
						data[7] = (byte)value;
					}
				}

				public ANIMATION animation
				{
					get
					{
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
					effect_id = EFFECT_ID.COLOR_WAVE;
				}

				public EffectDataColorWave()
				{
					effect_id = EFFECT_ID.COLOR_WAVE;
				}
			}

			/// <summary>
			/// Layout: sky color in bytes 0–2 and star color in bytes 3–5; bytes 6–9 have no
			/// accessor here.
			/// </summary>
			public class EffectDataStarlight : EffectData
			{
				public ValueType sky_color
				{
					get
					{
						return Color.FromArgb(data[0], data[1], data[2]);
					}
				}

				public ValueType star_Color
				{
					get
					{
						return Color.FromArgb(data[3], data[4], data[5]);
					}
				}

				public EffectDataStarlight(EffectData data)
				{
					set_data(data);
					effect_id = EFFECT_ID.STARLIGHT;
				}

				public EffectDataStarlight()
				{
					effect_id = EFFECT_ID.STARLIGHT;
				}
			}

			/// <summary>
			/// Layout: press color in bytes 0–2, release color in 3–5, and a big-endian delay in
			/// 6–7.
			/// </summary>
			public class EffectDataLightOnPress : EffectData
			{
				public ValueType press_color
				{
					get
					{
						return Color.FromArgb(data[0], data[1], data[2]);
					}
				}

				public ValueType release_Color
				{
					get
					{
						return Color.FromArgb(data[3], data[4], data[5]);
					}
				}

				public int delay
				{
					get
					{
						return (data[6] << 8) | data[7];
					}
					set
					{
						// A delay of 0x0120 = 288 is stored as data[6] = 0x01 and data[7] = 0x20.
						data[6] = (byte)(value >> 8);
						data[7] = (byte)value;
					}
				}

				public EffectDataLightOnPress(EffectData data)
				{
					set_data(data);
					effect_id = EFFECT_ID.LIGHT_ON_PRESS;
				}

				public EffectDataLightOnPress()
				{
					effect_id = EFFECT_ID.LIGHT_ON_PRESS;
				}
			}

			/// <summary>
			/// Layout: color in bytes 0–2, a big-endian period in 3–4 with the speed sharing byte
			/// 4, animation in byte 5 and intensity in byte 6.
			/// </summary>
			public class EffectDataPulsingBreathingWaveform : EffectData
			{
				public enum ANIMATION : byte
				{
					DEFAULT = 0,
					SINE = 1,
					SQUARE = 2,
					TRIANGLE = 3,
					SAW_TOOTH = 4,
					SHARK_FIN = 5,
					EXPONENTIAL = 6
				}

				public ValueType color
				{
					get
					{
						return Color.FromArgb(data[0], data[1], data[2]);
					}
				}

				public int period
				{
					get
					{
						return (data[3] << 8) | data[4];
					}
					set
					{
						data[3] = (byte)(value >> 8);
						data[4] = (byte)value;
					}
				}

				public int speed
				{
					get
					{
						return data[4];
					}
					set
					{
						// Clearing data[3] makes period read back as exactly the speed value.
						data[3] = 0;
						data[4] = (byte)value;
					}
				}

				public ANIMATION animation
				{
					get
					{
						return (ANIMATION)data[5];
					}
					set
					{
						data[5] = (byte)value;
					}
				}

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
					effect_id = EFFECT_ID.PULSING_BREATHING_WAVEFORM;
				}

				public EffectDataPulsingBreathingWaveform()
				{
					effect_id = EFFECT_ID.PULSING_BREATHING_WAVEFORM;
				}
			}

			/// <summary>
			/// Single bits 1, 2, 4 and 8, so they can be combined in one value.
			/// </summary>
			public enum NV_CAPABILITIES : byte
			{
				BOOTUP_EFFECT = 1,
				DEMO = 2,
				USER_DEMO_MODE = 4,
				EVENTS_DISPLAY = 8
			}

			/// <summary>
			/// The defaults ask for GET of BOOTUP_EFFECT with NO_CHANGE and a zero timeout;
			/// res_block_1 stays null.
			/// </summary>
			public class NVConfig
			{
				public ACCESS_MODE access_mode;

				public NV_CAPABILITIES capability;

				public NV_CAPABILITY_STATE capability_state;

				public int timeout_s;

				public ByteBuffer res_block_1;

				public NVConfig()
				{
					access_mode = ACCESS_MODE.GET;
					capability = NV_CAPABILITIES.BOOTUP_EFFECT;
					capability_state = NV_CAPABILITY_STATE.NO_CHANGE;
					timeout_s = 0;
				}
			}

			/// <summary>
			/// No member has the value 3; ENABLED_FOR_TIMEOUT is 4.
			/// </summary>
			public enum NV_CAPABILITY_STATE : byte
			{
				NO_CHANGE = 0,
				ENABLED = 1,
				DISABLED = 2,
				ENABLED_FOR_TIMEOUT = 4
			}

			public enum LED_BIN_INDEX : byte
			{
				BIN_VALUE_BRIGHTNESS = 0,
				BIN_VALUE_COLOR = 1,
				CALIBRATION_FACTORS = 2,
				BRIGHTNESS = 3,
				COLORIMETRIC_X = 4,
				COLORIMETRIC_Y = 5
			}

			/// <summary>
			/// A plain holder; the constructor's zeroing matches the defaults the runtime already
			/// gives int and enum fields, and no packing or range check is applied.
			/// </summary>
			public class LedBinInfo
			{
				public int rgb_cluster_index;

				public LED_BIN_INDEX led_bin_index;

				public ACCESS_MODE access_mode;

				public int combination1;

				public int combination2;

				public int combination3;

				public int combination4;

				public int combination5;

				public int bin_code_1;

				public int bin_code_2;

				public int cali_factor_r;

				public int cali_factor_g;

				public int cali_factor_b;

				public int r_intensity;

				public int g_intensity;

				public int b_intensity;

				public int r_cx;

				public int g_cx;

				public int b_cx;

				public int w_cx;

				public int r_cy;

				public int g_cy;

				public int b_cy;

				public int w_cy;

				public LedBinInfo()
				{
					rgb_cluster_index = 0;
					led_bin_index = LED_BIN_INDEX.BIN_VALUE_BRIGHTNESS;
					combination1 = 0;
					combination2 = 0;
					combination3 = 0;
					combination4 = 0;
					combination5 = 0;
					bin_code_1 = 0;
					bin_code_2 = 0;
					cali_factor_r = 0;
					cali_factor_g = 0;
					cali_factor_b = 0;
					r_intensity = 0;
					g_intensity = 0;
					b_intensity = 0;
					r_cx = 0;
					g_cx = 0;
					b_cx = 0;
					w_cx = 0;
					r_cy = 0;
					g_cy = 0;
					b_cy = 0;
					w_cy = 0;
				}
			}

			public class SWControlConfig
			{
				public enum SW_CONTROL_FLAGS : byte
				{
					ENABLE_SW_CONTROL_OF_ALL_RGB_CLUSTERS = 1,
					ENABLE_SW_CONTROL_OF_POWER_MODES = 2
				}

				public enum EVENT_NOTIFICATION_FLAGS : byte
				{
					ENABLE_EFFECTS_SYNC_NOTIF = 1,
					ENABLE_USER_ACTIVITY_NOTIF = 2,
					ENABLE_NO_USER_ACTIVITY_TIMEOUT_NOTIF = 4
				}

				public ACCESS_MODE access_mode;

				/// <summary>
				/// Plain bytes rather than the nested enum types, so combined SW_CONTROL_FLAGS or
				/// EVENT_NOTIFICATION_FLAGS values need a cast to byte to be stored.
				/// </summary>
				public byte sw_control_flags;

				public byte event_notification_flags;

				public ByteBuffer res_block_1;

				public SWControlConfig()
				{
					sw_control_flags = 0;
					event_notification_flags = 0;
				}
			}

			public class RGBPowerModeConfig
			{
				public ACCESS_MODE access_mode;

				public int rgb_power_mode_flags;

				public int rgb_no_act_timeout_to_p_save;

				public int rgb_no_act_timeout_to_off;

				public ByteBuffer res_block_1;

				public RGBPowerModeConfig()
				{
					rgb_power_mode_flags = 0;
					rgb_no_act_timeout_to_p_save = 0;
					rgb_no_act_timeout_to_off = 0;
				}
			}

			public class RGBPowerMode
			{
				public enum RGB_POWER_MODE : byte
				{
					FULL_RGB = 1,
					POWER_SAVE = 2,
					POWER_OFF = 3
				}

				public ACCESS_MODE access_mode;

				public ByteBuffer res_block_1;

				/// <summary>
				/// Starts explicitly at FULL_RGB because RGB_POWER_MODE has no member 0, which the
				/// field would otherwise hold.
				/// </summary>
				public RGB_POWER_MODE power_mode = RGB_POWER_MODE.FULL_RGB;
			}

			public class EffectSyncEvent
			{
				public int rgb_cluster_index;

				public int effect_counter;

				public EffectSyncEvent()
				{
					rgb_cluster_index = 0;
					effect_counter = 0;
				}
			}

			public class UserActivityEvent
			{
				public enum ACTIVITY_TYPE : byte
				{
					NO_ACTIVITY_TIMEOUT_REACHED = 0,
					USER_ACTIVITY_DETECTED = 1
				}

				public ACTIVITY_TYPE activity_type;

				public UserActivityEvent()
				{
					activity_type = ACTIVITY_TYPE.NO_ACTIVITY_TIMEOUT_REACHED;
				}
			}

			/// <summary>
			/// Pointer-taking handler shapes for the native notifications; subscribers of the
			/// public events receive the managed EffectSyncEvent and UserActivityEvent objects
			/// instead.
			/// </summary>
			private unsafe delegate void EffectSyncEventHandler(Sender* sender, NativeEffectSyncNotification* notification);

			private unsafe delegate void UserActivityEventHandler(Sender* sender, NativeUserActivityNotification* notification);

			/// <summary>
			/// Backing delegates of the two public events; each is null while nobody is subscribed.
			/// </summary>
			private Action<EffectSyncEvent> on_effect_sync_broadcast;

			private Action<UserActivityEvent> on_user_activity_broadcast;

			private unsafe EffectSyncEventHandler m_on_effect_sync_event;

			private unsafe UserActivityEventHandler m_on_user_activity_event;

			public event Action<EffectSyncEvent> OnEffectSyncBroadcast
			{
				// Synchronized locks the instance around add and remove, so two concurrent
				// subscribers cannot lose each other's handler in the read-combine-write step.
				[MethodImpl(MethodImplOptions.Synchronized)]
				add
				{
					on_effect_sync_broadcast = (Action<EffectSyncEvent>)Delegate.Combine(on_effect_sync_broadcast, value);
				}
				[MethodImpl(MethodImplOptions.Synchronized)]
				remove
				{
					on_effect_sync_broadcast = (Action<EffectSyncEvent>)Delegate.Remove(on_effect_sync_broadcast, value);
				}
			}

			protected void raise_OnEffectSyncBroadcast(EffectSyncEvent sync_event)
			{
				// Copying the field to a local first means that a concurrent remove setting it to
				// null between the check and the call cannot cause a NullReferenceException; the
				// handlers run on the caller's thread, and one that throws stops the rest.
				Action<EffectSyncEvent> action = on_effect_sync_broadcast;
				if (action != null)
				{
					action(sync_event);
				}
			}

			public event Action<UserActivityEvent> OnUserActivityBroadcast
			{
				[MethodImpl(MethodImplOptions.Synchronized)]
				add
				{
					on_user_activity_broadcast = (Action<UserActivityEvent>)Delegate.Combine(on_user_activity_broadcast, value);
				}
				[MethodImpl(MethodImplOptions.Synchronized)]
				remove
				{
					on_user_activity_broadcast = (Action<UserActivityEvent>)Delegate.Remove(on_user_activity_broadcast, value);
				}
			}

			protected void raise_OnUserActivityBroadcast(UserActivityEvent activity_event)
			{
				// Same local-copy pattern as raise_OnEffectSyncBroadcast, for the same reason.
				Action<UserActivityEvent> action = on_user_activity_broadcast;
				if (action != null)
				{
					action(activity_event);
				}
			}
		}
}
