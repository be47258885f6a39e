/*
 * Declares a delegate type that maps a single byte to an int.
 */
namespace c {
    internal delegate int IntHandler(byte value);
}
