/*
 * Declares an unsafe delegate that takes a zone_info pointer and returns Feature8070.ZoneInfo.
 */
namespace d {
    using garlanix.hidppio;
    using garlanix.hidppio.feature_8070;
    using std;

    internal unsafe delegate Feature8070.ZoneInfo ZoneInfoHandler(zone_info* response);
}
