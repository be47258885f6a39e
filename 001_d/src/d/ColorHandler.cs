/*
 * Declares an unsafe delegate that turns a color_data pointer into a System.Drawing Color.
 */
namespace d {
    using System.Drawing;

    using garlanix.hidppio;
    using garlanix.hidppio.feature_8070;
    using std;

    internal unsafe delegate Color ColorHandler(color_data* response);
}
