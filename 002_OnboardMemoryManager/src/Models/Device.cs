/*
 * Observable model of one device: its product id, type, name, battery level, charge state, battery
 * percent, active profile, host mode and lighting options. Each setter raises a change
 * notification only when the value differs. Profiles holds the device's profiles, and setting
 * ActiveProfile updates each profile's Active flag to match. Disposal follows the standard
 * pattern, with an empty Dispose(bool) hook and a finalizer. IsCompatible answers true unless a
 * subclass overrides it.
 */
using Calbelia.ComponentModel;
using OnboardMemoryManager.Controllers.Battery;
using static OnboardMemoryManager.Controllers.Lighting;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using garlanix.hidppio;

namespace OnboardMemoryManager.Models
{
    public class Device : ObservableObject, IDisposable
    {
        private long _product_id;
        private HidppDeviceType _device_type;
        private string _device_name = "";
        private BATTERY_LEVEL _battery_level;
        private CHARGE_STATE _charge_state;
        /// <summary>
        /// Starts at 50 until a value is set.
        /// </summary>
        private int _percent = 50;
        private Profile _active_profile;
        private bool _is_in_host_mode;
        private ObservableCollection<LightingOption> _lightingOptions;

        /// <summary>
        /// Readonly fixes only the instance: items can still be added or removed, and the
        /// collection raises its own change events.
        /// </summary>
        public readonly ObservableCollection<Profile> Profiles = new ObservableCollection<Profile>();

        /// <summary>
        /// Leaves every field at its initial value and is reachable only from subclasses and this
        /// assembly.
        /// </summary>
        protected internal Device()
        {
        }

        /// <summary>
        /// Charge state and percent keep their initial values.
        /// </summary>
        public Device(int product_id, HidppDeviceType device_type, string device_name, BATTERY_LEVEL battery_level)
        {
            _product_id = product_id;
            _device_type = device_type;
            _device_name = device_name;
            _battery_level = battery_level;
        }

        public void Dispose()
        {
            // Suppressing first means the finalizer cannot run Dispose(false) later, even if
            // Dispose(true) throws.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        ~Device()
        {
            Dispose(false);
        }

        /// <summary>
        /// Empty hook; subclasses release their resources here and call the base.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Returned as a completed task so that overrides can query the device asynchronously.
        /// </summary>
        public virtual Task<bool> IsCompatible()
        {
            return Task.FromResult(true);
        }

        public long ProductID
        {
            get => _product_id;
            set
            {
                if (value != _product_id)
                {
                    _product_id = value;
                    OnPropertyChanged("ProductID");
                }
            }
        }
        public HidppDeviceType DeviceType
        {
            get => _device_type;
            set
            {
                if (value != _device_type)
                {
                    _device_type = value;
                    OnPropertyChanged("DeviceType");
                }
            }
        }
        public string DeviceName
        {
            get => _device_name;
            set
            {
                if (value != _device_name)
                {
                    _device_name = value;
                    OnPropertyChanged("DeviceName");
                }
            }
        }
        public BATTERY_LEVEL BatteryLevel
        {
            get => _battery_level;
            set
            {
                if (value != _battery_level)
                {
                    _battery_level = value;
                    OnPropertyChanged("BatteryLevel");
                }
            }
        }
        public CHARGE_STATE ChargeState
        {
            get => _charge_state;
            set
            {
                if (value != _charge_state)
                {
                    _charge_state = value;
                    OnPropertyChanged("ChargeState");
                }
            }
        }
        public int Percent
        {
            get => _percent;
            set
            {
                if (value != _percent)
                {
                    _percent = value;
                    OnPropertyChanged("Percent");
                }
            }
        }
        public Profile ActiveProfile
        {
            get => _active_profile;
            set
            {
                if (value != _active_profile)
                {
                    _active_profile = value;
                    OnPropertyChanged("ActiveProfile");

                    // Update each profile to indicate if it is the newly-active one
                    foreach (var profile in Profiles)
                    {
                        // Runs after the notification, so a handler of "ActiveProfile" still sees
                        // the old Active flags. A value that is null or not in Profiles leaves
                        // every profile inactive.
                        profile.Active = (profile == ActiveProfile);
                    }
                }
            }
        }

        public bool IsInHostMode
        {
            get => _is_in_host_mode;
            // Only subclasses can change host mode and the lighting options.
            protected set
            {
                if (value != _is_in_host_mode)
                {
                    _is_in_host_mode = value;
                    OnPropertyChanged("IsInHostMode");
                }
            }
        }

        public ObservableCollection<LightingOption> LightingOptions
        {
            get => _lightingOptions;
            protected set
            {
                if (value != _lightingOptions)
                {
                    _lightingOptions = value;
                    OnPropertyChanged("LightingOptions");
                }
            }
        }
    }
}
