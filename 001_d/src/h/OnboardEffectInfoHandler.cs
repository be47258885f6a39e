/*
 * Declares an unsafe delegate that takes a ur pointer and returns Feature8071.OnboardEffectInfo.
 */
namespace h {
    using garlanix.hidppio;
    using garlanix.hidppio.feature_8071;
    using std;

    internal unsafe delegate Feature8071.OnboardEffectInfo OnboardEffectInfoHandler(ur* response);
}
