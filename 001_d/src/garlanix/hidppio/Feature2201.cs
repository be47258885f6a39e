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
