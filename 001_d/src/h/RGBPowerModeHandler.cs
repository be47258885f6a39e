/*
 * Declares a delegate with a byte response code parameter and byte result.
 */
namespace h {
    internal delegate byte RGBPowerModeHandler(byte response_code);
}
