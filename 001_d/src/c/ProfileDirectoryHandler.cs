/*
 * Declares an unsafe delegate that takes an xr pointer and returns
 * Feature8100.OnboardProfileDirectoryEntires.
 */
namespace c {
    using garlanix.hidppio;
    using garlanix.hidppio.feature_8100;
    using std;

    internal unsafe delegate Feature8100.OnboardProfileDirectoryEntires ProfileDirectoryHandler(xr* native_directory);
}
