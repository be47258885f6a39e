using Calbelia.ComponentModel;
using System;

namespace OnboardMemoryManager.Models
{
    /// <summary>
    /// One of a device's profiles, as the views show it.
    /// </summary>
    public abstract class Profile : ObservableObject, IDisposable
    {
        private bool _active;

        protected Profile(Device device)
        {
            Device = device;
        }

        public Device Device { get; }

        /// <summary>
        /// True for the profile the device is using now.
        /// </summary>
        public bool Active
        {
            get => _active;
            set
            {
                if (value != _active)
                {
                    _active = value;
                    OnPropertyChanged("Active");
                }
            }
        }

        public abstract void Dispose();
    }
}
