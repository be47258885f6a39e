using System.Threading.Tasks;
using garlanix.hidppio;
using StandIn;
using Xunit;

namespace OnboardMemoryManager.Tests
{
    internal static class Mouse
    {
        /// <summary>
        /// Opens the stand-in mouse through the library, the way discovery opens an interface.
        /// </summary>
        internal static async Task<HidppDevice> Open(HidppMouse mouse)
        {
            var devices = await HidppDevice.Open(mouse, "stand-in", HidppMouse.ModelId);
            return Assert.Single(devices);
        }
    }
}
