/*
 * Declares an unsafe delegate, since it takes a raw xn pointer, returning
 * Feature8100.OnboardProfile.
 */
namespace c {
    using garlanix.hidppio;
    using garlanix.hidppio.feature_8100;
    using std;

    internal unsafe delegate Feature8100.OnboardProfile OnboardProfileHandler(xn* native_profile);
}
