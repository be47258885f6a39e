namespace garlanix.hidppio
{
    /// <summary>
    /// One entry of a device's feature table.
    /// </summary>
    public class FeatureDescr
    {
        public int id;
        public int index;
        public FeatureOptions Options;
        public int version;

        public FeatureDescr(int id, int index, FeatureOptions options, int version)
        {
            this.id = id;
            this.index = index;
            Options = options;
            this.version = version;
        }
    }

    /// <summary>
    /// The feature type bits that the root and the feature set report for a feature.
    /// </summary>
    [System.Flags]
    public enum FeatureOptions : byte
    {
        NONE = 0x00,
        COMPLIANCE_DEACTIVATABLE = 0x08,
        MANUFACTURING_DEACTIVATABLE = 0x10,
        ENGINEERING = 0x20,
        SOFTWARE_HIDDEN = 0x40,
        OBSOLETE = 0x80
    }
}
