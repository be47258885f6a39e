/*
 * Declares an unsafe delegate, unsafe because it takes a raw qe pointer, returning
 * Feature2201.DPIRanges.
 */
namespace g {
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.ExceptionServices;

    using garlanix.hidppio;
    using garlanix.hidppio.feature_2201;
    using std;

    internal unsafe delegate Feature2201.DPIRanges DPIListHandler(qe* value);
}
