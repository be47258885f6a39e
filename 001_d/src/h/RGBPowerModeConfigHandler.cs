/*
 * Declares a delegate that takes a byte response code and returns a byte.
 */
namespace h {
    internal delegate byte RGBPowerModeConfigHandler(byte response_code);
}
