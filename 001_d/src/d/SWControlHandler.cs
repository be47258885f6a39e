/*
 * Declares an unsafe delegate that takes a sw_control pointer and returns Feature8070.SWControl.
 */
namespace d {
    using garlanix.hidppio;
    using garlanix.hidppio.feature_8070;
    using std;

    internal unsafe delegate Feature8070.SWControl SWControlHandler(sw_control* response);
}
