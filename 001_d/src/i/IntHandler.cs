/*
 * Declares a delegate type in namespace i mapping one byte to an int.
 */
namespace i {
    internal delegate int IntHandler(byte value);
}
