/*
 * Declares an unsafe delegate that takes an info pointer and returns Feature8070.Info.
 */
namespace d {
    using garlanix.hidppio;
    using garlanix.hidppio.feature_8070;
    using std;

    internal unsafe delegate Feature8070.Info InfoHandler(info* response);
}
