/*
 * Models one DPI slot of a profile: the current value, the value it was created with, its order
 * and its selected, enabled, shift and default flags. Every setter that changes a value notifies
 * through both PropertyChanged and OnPropertyChange, and the second passes the DPI itself as
 * sender. IsDPIValid and FindNearestValid check a value against the supported ranges given at
 * construction or snap it to them. With no ranges, or with a value of 0, both accept the input as
 * it is.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using garlanix.hidppio;
using static garlanix.hidppio.Feature2201;
using OnboardMemoryManager.Helpers;

namespace OnboardMemoryManager.Models
{
    public class DPI : INotifyPropertyChanged
    {
        int dpivalue;
        int _savedValue;
        int order;
        bool selected;
        bool enabled;
        bool isDPIShift;
        bool isDefault;
        /// <summary>
        /// Null means no limit, and both checks then accept any value.
        /// </summary>
        ReadOnlyCollection<DPIRange> SupportedDPIRange;

        public int Value
        {
            get { return dpivalue; }
            set
            {
                if (value != dpivalue)
                {
                    dpivalue = value;
                    OnPropertyChanged("Value");
                }
            }
        }
        public int SavedValue
        {
            get { return _savedValue; }
            set
            {
                if (value != _savedValue)
                {
                    _savedValue = value;
                    OnPropertyChanged("SavedValue");
                }
            }
        }
        public int Order
        {
            get { return order; }
            set
            {
                if (value != order)
                {
                    order = value;
                    OnPropertyChanged("Order");
                }
            }
        }
        public bool Selected
        {
            get { return selected; }
            set
            {
                if (value != selected)
                {
                    selected = value;
                    OnPropertyChanged("Selected");
                }
            }
        }
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (value != enabled)
                {
                    enabled = value;
                    OnPropertyChanged("Enabled");
                }
            }
        }

        public bool IsDPIShift
        {
            get { return isDPIShift; }
            set
            {
                if (value != isDPIShift)
                {
                    isDPIShift = value;
                    OnPropertyChanged("IsDPIShift");
                }
            }
        }

        public bool IsDefault
        {
            get { return isDefault; }
            set
            {
                if (value != isDefault)
                {
                    isDefault = value;
                    OnPropertyChanged("IsDefault");
                }
            }
        }

        /// <summary>
        /// Value and SavedValue start equal, and only a later set of Value makes them differ. The
        /// setters raise events here, but no handler can be attached yet.
        /// </summary>
        public DPI(int dpi, int order, bool selected, bool enabled, bool isDPIShift, bool isDefault, ReadOnlyCollection<DPIRange> supported_dpi_range = null)
        {
            Value = dpi;
            SavedValue = dpi;
            Order = order;
            Selected = selected;
            Enabled = enabled;
            IsDPIShift = isDPIShift;
            IsDefault = isDefault;
            SupportedDPIRange = supported_dpi_range;
        }

        public override string ToString()
        {
            return string.Format("Value={0} Order/Index={1} Current DPI (Active profile only)={2} Enabled={3} GShift={4} Default={5}.", Value, Order, Selected, Enabled, IsDPIShift, IsDefault);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Carries the sender typed as DPI, so handlers need no cast; it is raised after
        /// PropertyChanged for the same name.
        /// </summary>
        public event Action<DPI, PropertyChangedEventArgs> OnPropertyChange;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (OnPropertyChange != null)
            {
                OnPropertyChange(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Check if a DPI value is valid
        /// </summary>
        /// <param name="dpi">DPI value</param>
        /// <returns>True if valid</returns>
        public bool IsDPIValid(int dpi)
        {
            // A value of 0 passes without any range check.
            if (SupportedDPIRange == null || dpi == 0) return true;
            foreach (DPIRange dpir in SupportedDPIRange)
            {
                // A value passes if any range holds it and it is a multiple of that range's step.
                // Example: a range of 200..8000 with step 50 accepts 1050 but not 1025, since 1025
                // % 50 is 25.
                if (dpir.start <= dpi && dpir.end >= dpi && dpi % dpir.step == 0)
                {
                    return true;
                }
            }
            return false;
        }

        public int FindNearestValid(int dpi)
        {
            if (SupportedDPIRange == null || dpi == 0) return dpi;
            // If the range list is empty, the loop never runs and 0 is returned.
            int nearest_valid = 0;
            int nearest_distance = int.MaxValue;
            foreach (DPIRange dpir in SupportedDPIRange)
            {
                // Rounds to the nearest multiple of step, then clamps into the range. Example:
                // 1025 with step 50 gives 20.5, which Math.Round rounds to even as 20, so the
                // result is 1000. Clamped to 200..8000 it stays 1000, at distance 25.
                int nearest = (int)Math.Round((float)dpi / dpir.step) * dpir.step;
                nearest = MathHelpers.Clamp(nearest, dpir.start, dpir.end);
                int nearest_dist = Math.Abs(nearest - dpi);

                // Strict less-than, so on equal distances the earlier range wins.
                if (nearest_dist < nearest_distance)
                {
                    nearest_distance = nearest_dist;
                    nearest_valid = nearest;
                }
            }
            return nearest_valid;
        }
    }
}
