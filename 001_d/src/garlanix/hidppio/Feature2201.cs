namespace garlanix.hidppio
{
    public class DpiBase : Feature
    {
        public DpiBase(HidppDevice device) : base(device)
        {
        }

        /// <summary>
        /// Read-only pointer to the native feature structure, set during construction.
        /// </summary>
        public unsafe feature_2201* NativeFeature
        {
            get;
        }

        public static int FeatureId = 0x2201;
    }

    /// <summary>
    /// [0x2201] Adjustable Dots per inch (DPI) Feature
    /// </summary>
    public sealed class Feature2201 : DpiBase
    {
        public Feature2201(HidppDevice device) : base(device)
        {
        }

        /// <summary>
        /// Reads the DPI values sensor <paramref name="sensor"/> accepts (function 1). The device
        /// lists 16-bit values ended by 0; a value 0xE000 + s between two values stands for every
        /// s from the value before to the value after, and any other value stands alone, as a
        /// range with start = end and step 1.
        /// </summary>
        public async System.Threading.Tasks.Task<DPIRanges> GetSensorDPIList(int sensor)
        {
            var reply = await Request(1, (byte)sensor);
            var ranges = new System.Collections.Generic.List<DPIRange>();
            for (int i = 1; i + 1 < reply.Length; i += 2)
            {
                int value = (reply[i] << 8) | reply[i + 1];
                if (value == 0)
                {
                    break;
                }
                int next = i + 3 < reply.Length ? (reply[i + 2] << 8) | reply[i + 3] : 0;
                if (value >= 0xE000)
                {
                    // A step needs a value on each side; one without them is skipped.
                    if (ranges.Count > 0 && next != 0 && next < 0xE000)
                    {
                        var before = ranges[ranges.Count - 1];
                        if (before.start == before.end)
                        {
                            ranges.RemoveAt(ranges.Count - 1);
                        }
                        ranges.Add(new DPIRange(before.end, value - 0xE000, next));
                        i += 2;
                    }
                    continue;
                }
                ranges.Add(new DPIRange(value, 1, value));
            }
            var list = new DPIRanges();
            list.values = ranges.AsReadOnly();
            return list;
        }

        /// <summary>
        /// Reads the current and the default DPI of sensor <paramref name="sensor"/> (function 2).
        /// </summary>
        public async System.Threading.Tasks.Task<DPIResolution> GetSensorDPI(int sensor)
        {
            var reply = await Request(2, (byte)sensor);
            return new DPIResolution((reply[1] << 8) | reply[2], (reply[3] << 8) | reply[4]);
        }

        /// <summary>
        /// Sets the DPI of sensor <paramref name="sensor"/> (function 3); the device answers a DPI
        /// it does not accept with an error, thrown as errors.ResponseError.
        /// </summary>
        public async System.Threading.Tasks.Task SetSensorDPI(int sensor, int dpi, int dpi_level)
        {
            await Request(3, (byte)sensor, (byte)(dpi >> 8), (byte)dpi, (byte)dpi_level);
        }

        /// <summary>
        /// A continuous range of DPI values (start, end inclusive) that can be specified for a sensor axis. Step size indicates whether it is continuous or discrete (in which case it is greater than one).
        /// </summary>
        public class DPIRange
        {
            /// <summary>
            ///  DPI range first value
            /// </summary>
            public int start;

            /// <summary>
            ///  DPI range step size, if greater than 1 then it is discrete list of values, otherwise continuous.
            /// </summary>
            public int step;

            /// <summary>
            ///  DPI range last value
            /// </summary>
            public int end;

            /// <summary>
            /// No check is made that start &lt;= end or that step &gt; 0. For example, (400, 50,
            /// 1600) describes the values 400, 450, …, 1600.
            /// </summary>
            public DPIRange(int start, int step, int end)
            {
                this.start = start;
                this.step = step;
                this.end = end;
            }
        }

        /// <summary>
        /// Array of arrays of valid DPI value ranges for each sensor axis supported by the mouse.
        /// </summary>
        public class DPIRanges
        {
            /// <summary>
            /// Array of arrays of valid DPI value ranges for each sensor axis supported by the mouse.
            /// </summary>
            public System.Collections.ObjectModel.ReadOnlyCollection<DPIRange> values;

            /// <summary>
            /// values stays null until it is filled in, so check it before iterating.
            /// </summary>
            public DPIRanges()
            {
            }
        }

        /// <summary>
        /// Close DPI resolution value for a sensor axis. It is fitted to the next DPI value accoroding to the resolutuion suppoted by the sensor axis.
        /// </summary>
        public class DPIResolution
        {
            /// <summary>
            /// Close DPI resolution value for a sensor axis. It is fitted to the next higher DPI value accoroding to the resolution suppoted by the sensor axis.
            /// </summary>
            public int dpi;

            /// <summary>
            /// Default DPI resolution value for a sensor axis, used to reset to factory settings.
            /// </summary>
            public int default_dpi;

            /// <summary>
            /// Both values are stored as given, with no fitting or range check here.
            /// </summary>
            public DPIResolution(int dpi, int default_dpi)
            {
                this.dpi = dpi;
                this.default_dpi = default_dpi;
            }
        }
    }
}
