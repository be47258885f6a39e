/*
 * Declares an unsafe delegate turning a feature_0003 firmware_info pointer into a FirmwareInfo.
 */
namespace j {
    using garlanix.hidppio;
    using std;

    internal unsafe delegate FirmwareInfo FirmwareInfoHandler(garlanix.hidppio.feature_0003.firmware_info* value);
}
