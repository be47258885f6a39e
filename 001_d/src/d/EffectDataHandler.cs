/*
 * Declares an unsafe delegate that takes an effect_data pointer and returns
 * Feature8070.EffectData.
 */
namespace d {
    using garlanix.hidppio;
    using garlanix.hidppio.feature_8070;
    using std;

    internal unsafe delegate Feature8070.EffectData EffectDataHandler(effect_data* response);
}
