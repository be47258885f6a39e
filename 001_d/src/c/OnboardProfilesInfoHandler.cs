/*
 * Declares an unsafe delegate that takes an xq pointer and returns
 * Feature8100.OnboardProfilesInfo.
 */
namespace c {
    using garlanix.hidppio;
    using garlanix.hidppio.feature_8100;
    using std;

    internal unsafe delegate Feature8100.OnboardProfilesInfo OnboardProfilesInfoHandler(xq* native_profiles_info);
}
