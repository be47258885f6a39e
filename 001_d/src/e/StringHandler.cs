/*
 * Declares an unsafe delegate that produces a string from a cx pointer.
 */
namespace e {
    using std;

    internal unsafe delegate string StringHandler(cx* value);
}
