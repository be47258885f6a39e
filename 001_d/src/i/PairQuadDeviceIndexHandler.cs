/*
 * Declares a delegate mapping a hidpp_device_index value to a HidppDeviceIndex.
 */
namespace i {
    using garlanix.hidppio;

    internal delegate HidppDeviceIndex PairQuadDeviceIndexHandler(hidpp_device_index index);
}
