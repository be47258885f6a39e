/*
 * Describes feature 0x2121 for a high-resolution wheel: a base class holding the feature id and a
 * native pointer, and a sealed class that raises Movement and defines the wheel mode and movement
 * report types.
 */
namespace garlanix.hidppio
{
    public class HiResWheelBase : Feature
    {
        public unsafe feature_2121* NativeFeature
        {
            get;
        }

        public static int FeatureId = 0x2121;
    }

    /// <summary>
    /// [0x2121] Hi-Resolution wheel feature
    /// </summary>
    public sealed class Feature2121 : HiResWheelBase
    {
        private WheelMovementEventHandler m_on_wheel_movement;

        /// <summary>
        /// Raised when the device reports wheel movement.
        /// </summary>
        public event System.Action<WheelMovement> Movement;

        protected void raise_Movement(WheelMovement movement)
        {
            // The local copy guards against the last handler being removed between the check and
            // the call.
            System.Action<WheelMovement> handler = Movement;
            if (handler != null)
            {
                handler(movement);
            }
        }

        /// <summary>
        /// Wheel reporting mode.
        /// </summary>
        public class WheelMode
        {
            public bool is_hidpp;
            public bool is_hires;
            public bool is_inverted;
            public bool has_analytics;

            public WheelMode()
            {
                // All four mode flags start false until a reading sets them.
                is_hidpp = false;
                is_hires = false;
                is_inverted = false;
                has_analytics = false;
            }
        }

        /// <summary>
        /// Wheel movement report.
        /// </summary>
        public class WheelMovement
        {
            public bool hires;
            public byte periods;
            public short delta_v;

            public WheelMovement()
            {
                hires = false;
                // periods starts at 255, not 0, before any report fills it.
                periods = 255;
                // delta_v is a signed 16-bit value, from -32768 to 32767.
                delta_v = 0;
            }
        }

        /// <summary>
        /// The pointer parameters make this delegate usable only in unsafe code.
        /// </summary>
        unsafe private delegate void WheelMovementEventHandler(std.Sender* sender, std.WheelMovementArgs* movement);
    }
}
