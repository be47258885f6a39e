/*
 * Declares an unsafe delegate that takes a uo pointer and returns Feature8071.DeviceInfo.
 */
namespace h {
    using garlanix.hidppio;
    using garlanix.hidppio.feature_8071;
    using std;

    internal unsafe delegate Feature8071.DeviceInfo DeviceInfoHandler(uo* response);
}
