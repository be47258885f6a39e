/*
 * Declares feature 0x2110 as a base class with a device-taking constructor, a native pointer
 * property and the feature id, plus a sealed Feature2110 that only passes its device to that base.
 */
namespace garlanix.hidppio
{
    public class ModeFeatureBase : Feature
    {
        public ModeFeatureBase(HidppDevice device) : base(device)
        {
        }

        public unsafe ModeFeatureNative* NativeFeature
        {
            get;
        }

        public static int FeatureId = 0x2110;
    }

    /// <summary>
    /// [0x2110] feature
    /// </summary>
    public sealed class Feature2110 : ModeFeatureBase
    {
        public Feature2110(HidppDevice device) : base(device)
        {
        }
    }
}
