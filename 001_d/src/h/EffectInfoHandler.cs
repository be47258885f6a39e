/*
 * Declares an unsafe delegate that takes a uq pointer and returns Feature8071.EffectInfo.
 */
namespace h {
    using garlanix.hidppio;
    using garlanix.hidppio.feature_8071;
    using std;

    internal unsafe delegate Feature8071.EffectInfo EffectInfoHandler(uq* response);
}
