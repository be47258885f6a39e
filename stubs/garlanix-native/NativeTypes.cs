// Stand-in declarations of the native structures that the feature classes point at. The original
// assembly had a native half that held them; this source does not. They are opaque: nothing in the
// managed library sets or reads those pointers, they only let the feature files compile.
namespace garlanix.hidppio
{
    public struct ModeFeatureNative { }

    public struct feature_2121 { }

    public struct feature_2201 { }

    public struct ColorLightingNative
    {
        internal unsafe struct effect_data
        {
            public int effect_id;
            public fixed sbyte data[10];
        }
    }

    internal struct NativeFeature
    {
        internal struct effect_data { }
    }

    internal struct NativeEffectSyncNotification { }

    internal struct NativeUserActivityNotification { }
}

namespace std
{
    internal struct Sender { }

    internal struct BatteryStatusArgs { }

    internal struct WheelMovementArgs { }

    internal struct SyncNotificationArgs { }
}
