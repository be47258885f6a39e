/*
 * Declares an unsafe delegate that takes an effect_settings pointer and returns
 * Feature8070.EffectSettings.
 */
namespace d {
    using garlanix.hidppio;
    using garlanix.hidppio.feature_8070;
    using std;

    internal unsafe delegate Feature8070.EffectSettings EffectSettingsHandler(effect_settings* response);
}
