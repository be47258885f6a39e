using Calbelia.ComponentModel;
using garlanix.hidppio;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;

namespace OnboardMemoryManager.Models
{
    /// <summary>
    /// A profile of a mouse's onboard memory: its directory entry and the OnboardProfile read from
    /// its sector. The views edit its DPIs, report rate, lighting and button assignments; the
    /// OnboardProfile keeps the saved state until Save writes the edits to the sector.
    /// </summary>
    public class HIDProfile : Profile
    {
        public class OnModifiedStateChangedEventArgs : EventArgs
        {
            public bool IsModified { get; set; }
        }

        public event EventHandler<OnModifiedStateChangedEventArgs> OnModifiedStateChanged;

        /// <summary>
        /// A report rate to choose; checking one sets the profile's rate.
        /// </summary>
        public class ReportRateItem : ObservableObject
        {
            private readonly HIDProfile _owner;
            private bool _isChecked;

            public ReportRateItem(HIDProfile owner, int rate)
            {
                _owner = owner;
                Rate = rate;
            }

            public int Rate { get; }

            public bool IsChecked
            {
                get => _isChecked;
                set
                {
                    if (value != _isChecked)
                    {
                        _isChecked = value;
                        OnPropertyChanged("IsChecked");
                        if (value)
                        {
                            _owner.ReportRate = Rate;
                        }
                    }
                }
            }

            public override string ToString()
            {
                return string.Format(Properties.Resources.Report_Rate_Format, Rate);
            }
        }

        private readonly HIDMouse _mouse;
        private Feature8100.OnboardProfile _profile;
        private int _reportRate;
        private int _lightingEffectID;
        private Color _lightingColor;
        private bool _isModified;
        private ObservableCollection<HIDAssignment> _assignments = new ObservableCollection<HIDAssignment>();
        private ObservableCollection<HIDAssignment> _gshiftAssignments = new ObservableCollection<HIDAssignment>();

        public HIDProfile(HIDMouse device, ProfileDirectoryEntry entry, Feature8100.OnboardProfile profile) : base(device)
        {
            _mouse = device;
            _profile = profile;
            OnboardProfileDirectoryEntry = entry;
            ReportRateItems = new[] { 125, 250, 500, 1000 }.Select(rate => new ReportRateItem(this, rate)).ToList();
        }

        /// <summary>
        /// Reads the sensor's DPI ranges, then builds the editable state on the UI thread, where
        /// the actions' brushes are looked up.
        /// </summary>
        public async Task InitAsync()
        {
            ReadOnlyCollection<Feature2201.DPIRange> ranges = null;
            var feature2201 = _mouse.HidppDeviceHandle.GetFeature<Feature2201>();
            if (feature2201 != null)
            {
                ranges = (await feature2201.GetSensorDPIList(0)).values;
            }

            await Dispatcher.InvokeAsync(() =>
            {
                for (int i = 0; i < _profile.dpis.Count; i++)
                {
                    var dpi = new DPI(_profile.dpis[i], i, false, _profile.dpis[i] != 0, i == _profile.shift_dpi_index, i == _profile.default_dpi_index, ranges);
                    dpi.OnPropertyChange += onDPIChanged;
                    DPIs.Add(dpi);
                }
                loadSavedState();
            });
        }

        public ProfileDirectoryEntry OnboardProfileDirectoryEntry { get; }

        public int Sector => OnboardProfileDirectoryEntry.Sector;

        public string Name => string.IsNullOrEmpty(_profile.name) ? string.Format(Properties.Resources.Profile_Format, OnboardProfileDirectoryEntry.Index + 1) : _profile.name;

        /// <summary>
        /// Whether the mouse may switch to this profile; kept in its directory entry.
        /// </summary>
        public bool Enabled
        {
            get => OnboardProfileDirectoryEntry.Enabled;
            set
            {
                OnboardProfileDirectoryEntry.Enabled = value;
                OnPropertyChanged("Enabled");
                raiseModifiedState();
            }
        }

        public ObservableCollection<DPI> DPIs { get; } = new ObservableCollection<DPI>();

        /// <summary>
        /// The DPI step the device starts the profile with, as saved; null when it is unused.
        /// </summary>
        public DPI SavedDefaultDPI => DPIs.FirstOrDefault(dpi => dpi.Order == _profile.default_dpi_index && dpi.SavedValue != 0);

        public IEnumerable<ReportRateItem> ReportRateItems { get; }

        public int ReportRate
        {
            get => _reportRate;
            set
            {
                if (value != _reportRate)
                {
                    _reportRate = value;
                    foreach (var item in ReportRateItems)
                    {
                        item.IsChecked = item.Rate == value;
                    }
                    OnPropertyChanged("ReportRate");
                    updateModified();
                }
            }
        }

        public ObservableCollection<HIDAssignment> Assignments
        {
            get => _assignments;
            private set { _assignments = value; OnPropertyChanged("Assignments"); }
        }

        public ObservableCollection<HIDAssignment> GShiftAssignments
        {
            get => _gshiftAssignments;
            private set { _gshiftAssignments = value; OnPropertyChanged("GShiftAssignments"); }
        }

        /// <summary>
        /// The effect of the profile's LEDs, as a Feature8070.EFFECT_ID value; one effect for all
        /// of them, as Lighting offers only the effects every zone has.
        /// </summary>
        public int LightingEffectID
        {
            get => _lightingEffectID;
            set
            {
                if (value != _lightingEffectID)
                {
                    _lightingEffectID = value;
                    OnPropertyChanged("LightingEffectID");
                    updateModified();
                }
            }
        }

        public Color LightingColor
        {
            get => _lightingColor;
            set
            {
                if (value != _lightingColor)
                {
                    _lightingColor = value;
                    OnPropertyChanged("LightingColor");
                    updateModified();
                }
            }
        }

        public bool IsModified => _isModified;

        /// <summary>
        /// Marks the DPI step that the sensor reports as the selected one.
        /// </summary>
        public void SetKnownDPI(int dpi)
        {
            foreach (var step in DPIs)
            {
                step.Selected = step.Value == dpi;
            }
        }

        /// <summary>
        /// Writes the edits to the profile's sector; they become the saved state.
        /// </summary>
        public async Task Save()
        {
            _profile.report_rate = ReportRate;
            foreach (var dpi in DPIs)
            {
                _profile.dpis[dpi.Order] = dpi.Value;
            }
            _profile.default_dpi_index = DPIs.FirstOrDefault(dpi => dpi.IsDefault)?.Order ?? _profile.default_dpi_index;
            _profile.shift_dpi_index = DPIs.FirstOrDefault(dpi => dpi.IsDPIShift)?.Order ?? _profile.shift_dpi_index;
            foreach (var assignment in Assignments.Concat(GShiftAssignments))
            {
                (assignment.isGshift ? _profile.gshift_buttons : _profile.buttons)[assignment.Index] = macroOf(assignment);
            }
            if (lightingModified())
            {
                for (int i = 0; i < _profile.effects.Count; i++)
                {
                    var effect = new Feature8070.EffectData(_profile.effects[i]);
                    effect.effect_id = (Feature8070.EFFECT_ID)LightingEffectID;
                    // Fixed and breathing effects keep their colour in the first three bytes;
                    // cycling has none.
                    if (effect.effect_id != Feature8070.EFFECT_ID.CYCLING)
                    {
                        effect.data[0] = LightingColor.R;
                        effect.data[1] = LightingColor.G;
                        effect.data[2] = LightingColor.B;
                    }
                    _profile.effects[i] = effect;
                }
            }

            await _mouse.HidppDeviceHandle.GetFeature<Feature8100>().WriteProfile(Sector, _profile);

            await Dispatcher.InvokeAsync(() =>
            {
                foreach (var dpi in DPIs)
                {
                    dpi.SavedValue = dpi.Value;
                }
                loadSavedState();
            });
        }

        /// <summary>
        /// Rate, lighting and assignments from the saved OnboardProfile. The assignments are built
        /// anew, so that their initial state is the saved one.
        /// </summary>
        private void loadSavedState()
        {
            ReportRate = _profile.report_rate;
            var effect = _profile.effects.FirstOrDefault();
            if (effect != null)
            {
                _lightingEffectID = (int)effect.effect_id;
                _lightingColor = Color.FromRgb(effect.data[0], effect.data[1], effect.data[2]);
                OnPropertyChanged("LightingEffectID", "LightingColor");
            }

            int buttonCount = Math.Min(_mouse.OnboardProfilesInfo.button_count, _profile.buttons.Count);
            foreach (var assignment in Assignments.Concat(GShiftAssignments))
            {
                assignment.PropertyChanged -= onAssignmentChanged;
            }
            Assignments = buildAssignments(_profile.buttons, buttonCount, false);
            GShiftAssignments = buildAssignments(_profile.gshift_buttons, buttonCount, true);
            updateModified();
        }

        private ObservableCollection<HIDAssignment> buildAssignments(List<Feature8100.OnboardMacro> macros, int count, bool isGshift)
        {
            var assignments = new ObservableCollection<HIDAssignment>();
            for (int i = 0; i < count; i++)
            {
                var assignment = new HIDAssignment(macros[i], i + 1, i, macros[i].button_behavior != Feature8100.BUTTON_BEHAVIOR.DISABLED, isGshift);
                assignment.PropertyChanged += onAssignmentChanged;
                assignments.Add(assignment);
            }
            return assignments;
        }

        /// <summary>
        /// A button switched off is written disabled; one left as it was keeps its saved macro.
        /// </summary>
        private Feature8100.OnboardMacro macroOf(HIDAssignment assignment)
        {
            if (!assignment.IsEnabled)
            {
                return assignment.InitializedEnabled ? new Feature8100.OnboardMacro { button_behavior = Feature8100.BUTTON_BEHAVIOR.DISABLED } : savedMacro(assignment);
            }
            return (assignment.Action as HIDAction)?.Macro ?? savedMacro(assignment);
        }

        private Feature8100.OnboardMacro savedMacro(HIDAssignment assignment)
        {
            return (assignment.isGshift ? _profile.gshift_buttons : _profile.buttons)[assignment.Index];
        }

        private void onDPIChanged(DPI dpi, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                dpi.Enabled = dpi.Value != 0;
            }
            if (e.PropertyName == "Value" || e.PropertyName == "SavedValue" || e.PropertyName == "IsDefault" || e.PropertyName == "IsDPIShift")
            {
                updateModified();
            }
        }

        private void onAssignmentChanged(object sender, PropertyChangedEventArgs e)
        {
            updateModified();
        }

        private bool lightingModified()
        {
            var effect = _profile.effects.FirstOrDefault();
            return effect != null && (LightingEffectID != (int)effect.effect_id
                || LightingColor != Color.FromRgb(effect.data[0], effect.data[1], effect.data[2]));
        }

        private void updateModified()
        {
            bool modified = ReportRate != _profile.report_rate
                || DPIs.Any(dpi => dpi.Value != dpi.SavedValue
                    || dpi.IsDefault != (dpi.Order == _profile.default_dpi_index)
                    || dpi.IsDPIShift != (dpi.Order == _profile.shift_dpi_index))
                || lightingModified()
                || Assignments.Concat(GShiftAssignments).Any(assignment => assignment.IsEnabled != assignment.InitializedEnabled
                    || (assignment.IsEnabled && macroOf(assignment) != savedMacro(assignment)));
            if (modified != _isModified)
            {
                _isModified = modified;
                OnPropertyChanged("IsModified");
                raiseModifiedState();
            }
        }

        private void raiseModifiedState()
        {
            OnModifiedStateChanged?.Invoke(this, new OnModifiedStateChangedEventArgs { IsModified = _isModified });
        }

        public override void Dispose()
        {
            foreach (var dpi in DPIs)
            {
                dpi.OnPropertyChange -= onDPIChanged;
            }
            foreach (var assignment in Assignments.Concat(GShiftAssignments))
            {
                assignment.PropertyChanged -= onAssignmentChanged;
            }
        }
    }
}
