/*
 * Declares an unsafe delegate that takes a zone_effect_info pointer and returns
 * Feature8070.ZoneEffectInfo.
 */
namespace d {
    using garlanix.hidppio;
    using garlanix.hidppio.feature_8070;
    using std;

    internal unsafe delegate Feature8070.ZoneEffectInfo ZoneEffectInfoHandler(zone_effect_info* response);
}
