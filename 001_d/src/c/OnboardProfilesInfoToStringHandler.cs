/*
 * Declares an unsafe delegate that produces a string from an xq pointer.
 */
namespace c {
    using std;

    internal unsafe delegate string OnboardProfilesInfoToStringHandler(xq* native_profiles_info);
}
