using garlanix.hidppio;
using System.Threading;
using System.Threading.Tasks;

namespace OnboardMemoryManager.Models
{
    /// <summary>
    /// A receiver: a HID++ 1.0 device with no name of its own to read, shown under a generic one.
    /// </summary>
    public class HIDReceiver : HIDDevice
    {
        public HIDReceiver(HidppDevice hidppDevice, CancellationTokenSource cancellation_token_origin) : base(hidppDevice, cancellation_token_origin)
        {
        }

        public override async Task InitAsync()
        {
            await base.InitAsync();
            if (DeviceName == "")
            {
                DeviceName = Properties.Resources.Receiver;
            }
        }
    }
}
