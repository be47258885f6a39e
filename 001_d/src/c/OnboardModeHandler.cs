/*
 * Declares a delegate mapping a feature_8100 ONBOARD_MODE value to Feature8100.ONBOARD_MODE.
 */
namespace c {
    using garlanix.hidppio;
    using garlanix.hidppio.feature_8100;

    internal delegate Feature8100.ONBOARD_MODE OnboardModeHandler(garlanix.hidppio.feature_8100.ONBOARD_MODE onboard_mode);
}
