/*
 * Declares an unsafe delegate that takes a feature_descr pointer and returns a FeatureDescr.
 */
namespace f {
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.ExceptionServices;

    using garlanix.hidppio;
    using std;

    internal unsafe delegate FeatureDescr FeatureDescrHandler(feature_descr* descr);
}
