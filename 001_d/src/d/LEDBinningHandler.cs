/*
 * Declares an unsafe delegate that takes a led_binning pointer and returns Feature8070.LEDBinning.
 */
namespace d {
    using garlanix.hidppio;
    using garlanix.hidppio.feature_8070;
    using std;

    internal unsafe delegate Feature8070.LEDBinning LEDBinningHandler(led_binning* response);
}
