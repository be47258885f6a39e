/*
 * Declares a delegate that maps a byte response code to a byte.
 */
namespace h {
    internal delegate byte LEDBinInfoHandler(byte response_code);
}
