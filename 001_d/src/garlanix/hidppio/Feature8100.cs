namespace garlanix.hidppio
{
    /// <summary>
    /// [0x8100] Onboard profiles
    /// </summary>
    public sealed class Feature8100 : Feature
    {
        public static int FeatureId = 0x8100;

        public class OnboardProfile
        {
        }
    }
}
