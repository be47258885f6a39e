/*
 * Declares an unsafe delegate that takes an nv_config pointer and returns Feature8070.NVConfig.
 */
namespace d {
    using garlanix.hidppio;
    using garlanix.hidppio.feature_8070;
    using std;

    internal unsafe delegate Feature8070.NVConfig NVConfigHandler(nv_config* response);
}
