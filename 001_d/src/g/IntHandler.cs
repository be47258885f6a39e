/*
 * Declares a delegate type in namespace g mapping one byte to an int.
 */
namespace g {
    internal delegate int IntHandler(byte value);
}
