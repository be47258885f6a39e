// The adjustable-DPI part (0x2201) of the stand-in mouse: one sensor, its DPI list, the current and
// the default DPI.
using System.Linq;

namespace StandIn
{
    public partial class HidppMouse
    {
        /// <summary>
        /// The sensor takes every 50 DPI from 200 to 3200, and 4000, 8000 and 12000.
        /// </summary>
        private const int DpiLow = 200, DpiStep = 50, DpiHigh = 3200;
        private static readonly int[] DpiSingles = { 4000, 8000, 12000 };
        private const int DefaultDpi = 800;

        partial void AddAdjustableDpi()
        {
            AddFeature(0x2201, 0, AdjustableDpi);
        }

        private static bool DpiListed(int dpi)
        {
            return (dpi >= DpiLow && dpi <= DpiHigh && dpi % DpiStep == 0) || System.Array.IndexOf(DpiSingles, dpi) >= 0;
        }

        private byte[] AdjustableDpi(int function, byte[] p)
        {
            if (function == 0)
            {
                return new byte[] { 1 };
            }
            if (function > 3)
            {
                throw InvalidFunction;
            }
            if (p[0] != 0)
            {
                throw InvalidArgument;
            }
            switch (function)
            {
                case 1:
                    // [0] sensor, then 16-bit values ended by 0: low, 0xE000 + step, high, the singles.
                    var list = new byte[16];
                    int at = 1;
                    foreach (int value in new[] { DpiLow, 0xE000 + DpiStep, DpiHigh }.Concat(DpiSingles))
                    {
                        list[at++] = (byte)(value >> 8);
                        list[at++] = (byte)value;
                    }
                    return list;
                case 2:
                    return new byte[] { 0, (byte)(currentDpi >> 8), (byte)currentDpi, DefaultDpi >> 8, DefaultDpi & 0xFF };
                default:
                    int dpi = (p[1] << 8) | p[2];
                    if (!DpiListed(dpi))
                    {
                        throw InvalidArgument;
                    }
                    currentDpi = dpi;
                    return p;
            }
        }
    }
}
