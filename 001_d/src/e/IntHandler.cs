/*
 * Declares a delegate type in namespace e mapping one byte to an int.
 */
namespace e {
    internal delegate int IntHandler(byte value);
}
