/*
 * Declares a delegate mapping a sensor_resolution value to a Feature2201.DPIResolution.
 */
namespace g {
    using garlanix.hidppio;
    using garlanix.hidppio.feature_2201;

    internal delegate Feature2201.DPIResolution SensorDPIHandler(sensor_resolution value);
}
