/*
 * Declares an unsafe delegate turning a feature_0003 device_info pointer into a DeviceInfo.
 */
namespace j {
    using garlanix.hidppio;
    using std;

    internal unsafe delegate DeviceInfo DeviceInfoHandler(garlanix.hidppio.feature_0003.device_info* value);
}
