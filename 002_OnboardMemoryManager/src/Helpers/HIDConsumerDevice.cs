using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using OnboardMemoryManager.Properties;
using static OnboardMemoryManager.Models.HIDAction;

namespace OnboardMemoryManager.Helpers
{
    /// <summary>
    /// Names the keys a button can send. HidCode holds the keyboard page usages as 0x0700 | usage,
    /// each with its PS/2 set-1 scan code, and the consumer keys of HIDAction.CONSUMER_KEYS under
    /// their raw value. Callers lock Instance while they read it.
    /// </summary>
    public sealed class HIDConsumerDevice
    {
        public static readonly HIDConsumerDevice Instance = new HIDConsumerDevice();

        public readonly Dictionary<int, HIDScanCode> HidCode = new Dictionary<int, HIDScanCode>();

        public class HIDScanCode
        {
            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            private static extern int GetKeyNameText(int lParam, StringBuilder lpString, int cchSize);

            public int ScanCode { get; }
            public bool Extended { get; }
            private readonly Func<string> _resourceName;

            /// <summary>A keyboard key, named by the user's keyboard layout.</summary>
            public HIDScanCode(int scanCode, bool extended)
            {
                ScanCode = scanCode;
                Extended = extended;
            }

            /// <summary>A consumer key, named by a string resource.</summary>
            public HIDScanCode(Func<string> resourceName)
            {
                _resourceName = resourceName;
            }

            public string GetLocalizedKeyName()
            {
                if (_resourceName != null)
                {
                    return _resourceName();
                }

                // lParam: bits 16-23 scan code, bit 24 extended; bit 25 clear so left and right
                // keys keep their own names.
                int lParam = (ScanCode & 0xFF) << 16 | (Extended ? 1 << 24 : 0);
                var name = new StringBuilder(64);
                int length = GetKeyNameText(lParam, name, name.Capacity);
                return length > 0 ? name.ToString(0, length) : "";
            }
        }

        private HIDConsumerDevice()
        {
            // Keyboard page (0x07) usage, set-1 make code, E0 prefix. Usages without a set-1 code
            // (0x74-0x7E, 0x82-0x84, 0x86, 0x8D-0x8F, 0x95-0xDF) are left out. Pause and Num Lock
            // use Windows' numbering: Pause is 0x45, Num Lock is 0x45 extended.
            int[,] keys =
            {
                // A..Z
                { 0x04, 0x1E, 0 }, { 0x05, 0x30, 0 }, { 0x06, 0x2E, 0 }, { 0x07, 0x20, 0 },
                { 0x08, 0x12, 0 }, { 0x09, 0x21, 0 }, { 0x0A, 0x22, 0 }, { 0x0B, 0x23, 0 },
                { 0x0C, 0x17, 0 }, { 0x0D, 0x24, 0 }, { 0x0E, 0x25, 0 }, { 0x0F, 0x26, 0 },
                { 0x10, 0x32, 0 }, { 0x11, 0x31, 0 }, { 0x12, 0x18, 0 }, { 0x13, 0x19, 0 },
                { 0x14, 0x10, 0 }, { 0x15, 0x13, 0 }, { 0x16, 0x1F, 0 }, { 0x17, 0x14, 0 },
                { 0x18, 0x16, 0 }, { 0x19, 0x2F, 0 }, { 0x1A, 0x11, 0 }, { 0x1B, 0x2D, 0 },
                { 0x1C, 0x15, 0 }, { 0x1D, 0x2C, 0 },
                // 1..9, 0
                { 0x1E, 0x02, 0 }, { 0x1F, 0x03, 0 }, { 0x20, 0x04, 0 }, { 0x21, 0x05, 0 },
                { 0x22, 0x06, 0 }, { 0x23, 0x07, 0 }, { 0x24, 0x08, 0 }, { 0x25, 0x09, 0 },
                { 0x26, 0x0A, 0 }, { 0x27, 0x0B, 0 },
                // Enter, Esc, Backspace, Tab, Space, - = [ ] \ (non-US #) ; ' ` , . /, Caps Lock
                { 0x28, 0x1C, 0 }, { 0x29, 0x01, 0 }, { 0x2A, 0x0E, 0 }, { 0x2B, 0x0F, 0 },
                { 0x2C, 0x39, 0 }, { 0x2D, 0x0C, 0 }, { 0x2E, 0x0D, 0 }, { 0x2F, 0x1A, 0 },
                { 0x30, 0x1B, 0 }, { 0x31, 0x2B, 0 }, { 0x32, 0x2B, 0 }, { 0x33, 0x27, 0 },
                { 0x34, 0x28, 0 }, { 0x35, 0x29, 0 }, { 0x36, 0x33, 0 }, { 0x37, 0x34, 0 },
                { 0x38, 0x35, 0 }, { 0x39, 0x3A, 0 },
                // F1..F12
                { 0x3A, 0x3B, 0 }, { 0x3B, 0x3C, 0 }, { 0x3C, 0x3D, 0 }, { 0x3D, 0x3E, 0 },
                { 0x3E, 0x3F, 0 }, { 0x3F, 0x40, 0 }, { 0x40, 0x41, 0 }, { 0x41, 0x42, 0 },
                { 0x42, 0x43, 0 }, { 0x43, 0x44, 0 }, { 0x44, 0x57, 0 }, { 0x45, 0x58, 0 },
                // Print Screen, Scroll Lock, Pause, Insert, Home, Page Up, Delete, End, Page Down
                { 0x46, 0x37, 1 }, { 0x47, 0x46, 0 }, { 0x48, 0x45, 0 }, { 0x49, 0x52, 1 },
                { 0x4A, 0x47, 1 }, { 0x4B, 0x49, 1 }, { 0x4C, 0x53, 1 }, { 0x4D, 0x4F, 1 },
                { 0x4E, 0x51, 1 },
                // Right, Left, Down, Up
                { 0x4F, 0x4D, 1 }, { 0x50, 0x4B, 1 }, { 0x51, 0x50, 1 }, { 0x52, 0x48, 1 },
                // Num Lock, keypad / * - + Enter 1..9 0 .
                { 0x53, 0x45, 1 }, { 0x54, 0x35, 1 }, { 0x55, 0x37, 0 }, { 0x56, 0x4A, 0 },
                { 0x57, 0x4E, 0 }, { 0x58, 0x1C, 1 }, { 0x59, 0x4F, 0 }, { 0x5A, 0x50, 0 },
                { 0x5B, 0x51, 0 }, { 0x5C, 0x4B, 0 }, { 0x5D, 0x4C, 0 }, { 0x5E, 0x4D, 0 },
                { 0x5F, 0x47, 0 }, { 0x60, 0x48, 0 }, { 0x61, 0x49, 0 }, { 0x62, 0x52, 0 },
                { 0x63, 0x53, 0 },
                // Non-US \, Application, Power, keypad =
                { 0x64, 0x56, 0 }, { 0x65, 0x5D, 1 }, { 0x66, 0x5E, 1 }, { 0x67, 0x59, 0 },
                // F13..F24
                { 0x68, 0x64, 0 }, { 0x69, 0x65, 0 }, { 0x6A, 0x66, 0 }, { 0x6B, 0x67, 0 },
                { 0x6C, 0x68, 0 }, { 0x6D, 0x69, 0 }, { 0x6E, 0x6A, 0 }, { 0x6F, 0x6B, 0 },
                { 0x70, 0x6C, 0 }, { 0x71, 0x6D, 0 }, { 0x72, 0x6E, 0 }, { 0x73, 0x76, 0 },
                // Mute, Volume Up, Volume Down
                { 0x7F, 0x20, 1 }, { 0x80, 0x30, 1 }, { 0x81, 0x2E, 1 },
                // Keypad comma, International 1..6
                { 0x85, 0x7E, 0 }, { 0x87, 0x73, 0 }, { 0x88, 0x70, 0 }, { 0x89, 0x7D, 0 },
                { 0x8A, 0x79, 0 }, { 0x8B, 0x7B, 0 }, { 0x8C, 0x5C, 0 },
                // LANG1..LANG5
                { 0x90, 0xF2, 0 }, { 0x91, 0xF1, 0 }, { 0x92, 0x78, 0 }, { 0x93, 0x77, 0 },
                { 0x94, 0x76, 0 },
                // Left Ctrl, Shift, Alt, GUI, Right Ctrl, Shift, Alt, GUI
                { 0xE0, 0x1D, 0 }, { 0xE1, 0x2A, 0 }, { 0xE2, 0x38, 0 }, { 0xE3, 0x5B, 1 },
                { 0xE4, 0x1D, 1 }, { 0xE5, 0x36, 0 }, { 0xE6, 0x38, 1 }, { 0xE7, 0x5C, 1 },
            };

            for (int i = 0; i < keys.GetLength(0); i++)
            {
                HidCode.Add(0x0700 | keys[i, 0], new HIDScanCode(keys[i, 1], keys[i, 2] != 0));
            }

            // Consumer keys, under their raw HIDAction.CONSUMER_KEYS value.
            HidCode.Add((int)CONSUMER_KEYS.POWER, new HIDScanCode(() => Resources.Consumer_Power));
            HidCode.Add((int)CONSUMER_KEYS.SLEEP, new HIDScanCode(() => Resources.Consumer_Sleep));
            HidCode.Add((int)CONSUMER_KEYS.PLAY_PAUSE, new HIDScanCode(() => Resources.Consumer_Play_Pause));
            HidCode.Add((int)CONSUMER_KEYS.PREVIOUS_TRACK, new HIDScanCode(() => Resources.Consumer_Previous_Track));
            HidCode.Add((int)CONSUMER_KEYS.NEXT_TRACK, new HIDScanCode(() => Resources.Consumer_Next_Track));
            HidCode.Add((int)CONSUMER_KEYS.MUTE, new HIDScanCode(() => Resources.Consumer_Mute));
            HidCode.Add((int)CONSUMER_KEYS.VOLUME_UP, new HIDScanCode(() => Resources.Consumer_Volume_Up));
            HidCode.Add((int)CONSUMER_KEYS.VOLUME_DOWN, new HIDScanCode(() => Resources.Consumer_Volume_Down));
        }
    }
}
