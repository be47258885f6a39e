using System.Threading.Tasks;

namespace garlanix.hidppio
{
    /// <summary>
    /// Base of every feature class. HidppDevice.GetFeature builds a feature once and attaches it
    /// to the device and to the feature's entry in the device's feature table; from then on the
    /// feature sends its requests at its index and receives the device's notifications for it.
    /// </summary>
    public class Feature
    {
        public Feature()
        {
        }

        public Feature(HidppDevice device)
        {
            Device = device;
        }

        public HidppDevice Device { get; private set; }

        /// <summary>
        /// The feature's entry in the device's feature table: id, index, options and version.
        /// </summary>
        public FeatureDescr Descr { get; private set; }

        internal void Attach(HidppDevice device, FeatureDescr descr)
        {
            Device = device;
            Descr = descr;
        }

        /// <summary>
        /// Sends a request to function <paramref name="function"/> of this feature and returns the
        /// 16 parameter bytes of the reply. An error reply throws errors.ResponseError.
        /// </summary>
        protected Task<byte[]> Request(int function, params byte[] parameters)
        {
            return Device.Request(Descr.index, function, parameters);
        }

        /// <summary>
        /// Called on the device's reader thread for each notification (software id 0) that the
        /// device sends at this feature's index; <paramref name="eventId"/> is the function nibble.
        /// </summary>
        protected internal virtual void OnNotification(int eventId, byte[] payload)
        {
        }
    }
}
