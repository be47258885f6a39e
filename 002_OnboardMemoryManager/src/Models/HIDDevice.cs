using garlanix.hidppio;
using OnboardMemoryManager.Helpers;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OnboardMemoryManager.Models
{
    /// <summary>
    /// A calbelia device that has a native HIDPP or XAL interface
    /// </summary>
    public class HIDDevice : Device
    {
        private HidppDevice _hidppDevice;
        private readonly CancellationTokenSource _cancellation_token_source;

        public event Action<HIDDevice, bool> ConnectionChanged;

        /// <summary>
        /// Product ids in model_id form (the first product id in the top 16 bits), as ProductID
        /// holds them; Lighting skips the lighting query for these.
        /// </summary>
        public const long Gen9Receiver = unchecked((long)0xC539000000000000);
        public const long G900Chaos = unchecked((long)0xC081000000000000);
        public const long G900wApp = unchecked((long)0xC091000000000000);

        /// <summary>
        /// Cancelling the passed-in source also cancels this linked one, while cancelling this one
        /// leaves the origin untouched.
        /// </summary>
        public HIDDevice(HidppDevice hidppDevice, CancellationTokenSource cancellation_token_origin = null)
        {
            _hidppDevice = hidppDevice;
            if (cancellation_token_origin != null) // If there is one passed in, create a linked one so we know when it is canceled.
                _cancellation_token_source = CancellationTokenSource.CreateLinkedTokenSource(cancellation_token_origin.Token);
            else // otherwise create a new one.
                _cancellation_token_source = new CancellationTokenSource();

            // A null handle is accepted here, but IsConnected, Id, Index and the Get methods
            // dereference it and would throw NullReferenceException.
            if (_hidppDevice != null)
            {
                _hidppDevice.ConnectionChanged += OnConnectionChanged;
            }

            _product_id_task = new TaskSingleShot<long>(getProductID, ProductID);
            _device_name_task = new TaskSingleShot<string>(getDeviceName, DeviceName);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the source created here is disposed; the origin source stays with
                // the caller.
                _cancellation_token_source.Dispose();
                if (_hidppDevice != null)
                {
                    _hidppDevice.ConnectionChanged -= OnConnectionChanged;
                }
            }

            base.Dispose(disposing);
        }


        /// <summary>
        /// Reads the product ID first, then the name. Both calls throw if the device is not
        /// connected.
        /// </summary>
        public virtual async Task InitAsync()
        {
            ProductID = await GetProductID();
            DeviceName = await GetDeviceName();
        }

        public bool IsConnected
        {
            get { return _hidppDevice.IsConnected; }
        }

        public override Task<bool> IsCompatible()
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Tells bindings that IsConnected changed, then re-raises the event with this wrapper as
        /// sender.
        /// </summary>
        private void OnConnectionChanged(HidppDevice device, bool is_connected)
        {
            OnPropertyChanged("IsConnected");
            if (ConnectionChanged != null)
                ConnectionChanged(this, is_connected);
        }
        public string Id
        {
            get { return _hidppDevice.Id; }
        }
        public HidppDevice HidppDeviceHandle
        {
            get { return _hidppDevice; }
        }

        public CancellationTokenSource CancellationTokenSrc
        {
            get
            {
                return _cancellation_token_source;
            }
        }

        public HidppDeviceIndex Index
        {
            get { return HidppDeviceHandle.Index; }
        }

        public bool IsWireless
        {
            // Wireless means a defined device index other than 0 and other than the receiver's own
            // index; an undefined index counts as not wireless.
            get { return Index != 0 && Index != HidppDeviceIndex.RECEIVER && Enum.IsDefined(typeof(HidppDeviceIndex), Index); }
        }

        public HidppDeviceType DeviceType
        {
            get { return HidppDeviceHandle.DeviceType; }
        }

        /// <summary>
        /// Parent to this device.  This might be a wired device this device that is 
        /// connected wirelessly is paired with, for example.
        /// </summary>
        private HIDDevice _parent;
        public HIDDevice Parent
        {
            get => _parent;
            set
            {
                if (value != _parent)
                {
                    _parent = value;
                    OnPropertyChanged("Parent");
                }
            }
        }

        #region Product ID

        /// <summary>
        /// Using a TaskSingleShot so this will only make the call to get the information 
        /// once. 
        /// </summary>
        private TaskSingleShot<long> _product_id_task;
        private async Task<long> getProductID()
        {
            // HID++ 2.0 and later report the model ID through Feature0003; older protocol versions
            // use the handle's ProductId.
            if ((await _hidppDevice.ProtocolVersion).Major >= 2)
            {
                return (await _hidppDevice.GetFeature<Feature0003>().GetDeviceInfo()).model_id;
            }

            return _hidppDevice.ProductId;

        }
        public Task<long> GetProductID()
        {
            // The connection check runs on every call, even once the value is cached, so a
            // disconnected device throws instead of returning the earlier ID.
            if (!_hidppDevice.IsConnected)
            {
                throw new Exception("Device not connected");
            }
            return _product_id_task.Get();
        }


        #endregion

        #region Device Name

        /// <summary>
        /// Using a TaskSingleShot so this will only make the call to get the information 
        /// once. 
        /// </summary>
        private TaskSingleShot<string> _device_name_task;
        private async Task<string> getDeviceName()
        {
            // A name that is already set is kept. On protocol versions below 2 an empty name stays
            // empty. Assigning DeviceName here also raises its change notification.
            if (DeviceName == "")
            {
                if ((await _hidppDevice.ProtocolVersion).Major >= 2)
                {
                    DeviceName = await _hidppDevice.GetFeature<Feature0005>().GetDeviceName();
                }
            }
            return DeviceName;
        }
        public virtual Task<string> GetDeviceName()
        {
            if (!_hidppDevice.IsConnected)
            {
                throw new Exception("Device not connected");
            }
            return _device_name_task.Get();
        }
        #endregion
    }
}
