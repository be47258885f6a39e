/*
 * Declares an awaitable delegate taking a Feature8100 context, profile index, profile and
 * cancellation token.
 */
namespace c {
    using System.Threading;
    using System.Threading.Tasks;

    using garlanix.hidppio;
    using std;

    internal delegate Task WriteProfileContinuationHandler(
        Feature8100 context, int index, Feature8100.OnboardProfile profile, CancellationToken Token );
}
