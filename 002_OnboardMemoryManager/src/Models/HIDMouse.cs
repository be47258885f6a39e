/*
 * Models a mouse over a HID++ device and loads its onboard-memory state into bindable properties.
 * InitAsync reads the onboard-profiles info and directory, loads each directory entry's profile in
 * parallel on the thread pool, then adds the profiles to Profiles on the dispatcher in
 * directory-index order. After that it reads the DPI, the onboard or host mode and the active
 * profile, subscribes to the device's activation and resolution broadcasts, initialises lighting,
 * and only then sets IsLoaded and raises Loaded. A dispatcher timer polls the mode every three
 * seconds and feeds IsInHostMode, whose setter re-reads the active profile and DPI through
 * RefreshActiveState.
 */
using Calbelia.ComponentModel;
using garlanix.hidppio;
using static garlanix.hidppio.Feature8100;
using OnboardMemoryManager.Controllers;
using OnboardMemoryManager.Helpers;
using OnboardMemoryManager.Models.DeviceController;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;

namespace OnboardMemoryManager.Models
{
    public class HIDMouse : HIDDevice
    {
        /// <summary>
        /// Carries one profile's modified flag when it is forwarded from a HIDProfile to
        /// OnProfileModifiedStateChanged.
        /// </summary>
        public class OnProfileModifiedStateChangedEventArgs : EventArgs
        {
            public bool IsModified { get; set; }
        }

        /// <summary>
        /// Raised with this as sender whenever any profile loaded by InitAsync reports a change in
        /// its modified state.
        /// </summary>
        public event EventHandler<OnProfileModifiedStateChangedEventArgs> OnProfileModifiedStateChanged;


        /// <summary>
        /// Raised once at the end of InitAsync with null args, but not when the onboard-profiles
        /// info could not be read.
        /// </summary>
        public event EventHandler Loaded;

        private readonly HidppDevice hidppDevice;
        protected Battery _batteryController;
        protected Lighting _lightingController;
        private Controllers.ProfileDirectory _profileDirectory;
        private OnboardProfilesInfo _onboard_profiles_info;
        private readonly TimeSpan HostModePollDelay = new TimeSpan(0, 0, 0, 3);

        private DispatcherTimer _host_mode_poll_timer;
        /// <summary>
        /// The timer is created only when a WPF Application exists, so without one the mode is
        /// never polled; it is started by InitAsync, not here.
        /// </summary>
        public HIDMouse(HidppDevice hidppDevice, System.Threading.CancellationTokenSource cancellation_token_origin = null):base(hidppDevice, cancellation_token_origin)
        {
            this.hidppDevice = hidppDevice;
            // GetDeviceName hands out this single-shot task, which runs getDeviceName.
            _device_name_task = new Helpers.TaskSingleShot<string>(getDeviceName, this.DeviceName);
            var App = System.Windows.Application.Current;
            if (App == null) { return;  }
            _host_mode_poll_timer = new DispatcherTimer(DispatcherPriority.Normal, App.Dispatcher);
            _host_mode_poll_timer.Tick += onHostModePollTick;
            _host_mode_poll_timer.Interval = HostModePollDelay;
        }

        public override async Task InitAsync()
        {
            await base.InitAsync();

            // A null info ends initialisation early: Profiles is not touched, no battery or
            // lighting controller is built, IsLoaded stays false and Loaded is not raised.
            var onboard_profiles_info = await GetOnboardProfilesInfo();
            if (onboard_profiles_info == null)
            {
                return;
            }

            _profileDirectory = new Controllers.ProfileDirectory(this);
            // Out-of-box copies of the profiles are only used as a fallback when this count is
            // above zero.
            _has_oob_profiles = onboard_profiles_info.profile_count_oob > 0;

			// Awaited, so the old profiles are gone before the sorted ones are added on the
			// dispatcher further down.
			await Dispatcher.InvokeAsync(
					() => { Profiles.Clear(); },
					System.Windows.Threading.DispatcherPriority.Normal,
					CancellationTokenSrc.Token);

			var profileTasks = new List<Task<HIDProfile>>();

            foreach (var profileDirectoryEntry in _profileDirectory.Entries)
            {
                var profileTask = Task.Run(async () =>
                {
                    Feature8100.OnboardProfile onboardProfile = null;
                    int profile_sector = profileDirectoryEntry.Sector;

                    try
                    {
                        // The device is read only for entries that are not virtual and whose
                        // sector lies in 1 to sector_count - 1; every other entry keeps a null
                        // profile and takes the fallback below.
                        if (!profileDirectoryEntry.Virtual && profile_sector > 0 &&
                            profile_sector < onboard_profiles_info.sector_count)
                        {
                            onboardProfile = await GetOnboardProfile(
                                profileDirectoryEntry.Sector);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A CRC failure is handled like an unreadable sector and falls through to
                        // the fallback; any other exception fails this task and makes the WhenAll
                        // below throw.
                        if (ex.Message != "CRC Checksum Failed")
                        {
                            throw ex;
                        }
                    }

                    if (onboardProfile == null)
                    {
                        if (_has_oob_profiles)
                        {
                            // With profile_count_oob = 3, sector 2 reads sector 258 and sector 5
                            // reads 257, since sectors beyond the out-of-box count fall back to
                            // the first copy.
                            int sector_index =
                                onboard_profiles_info.profile_count_oob >= profile_sector
                                    ? profile_sector
                                    : 1;

                            onboardProfile = await GetOnboardProfile(
                                sector_index + 256);
                        } else
                        {
                            // Without out-of-box copies, the entry gets an empty default profile
                            // so it still appears in Profiles.
                            onboardProfile = new Feature8100.OnboardProfile();
                        }
                    }

                    var profile = new HIDProfile(this, profileDirectoryEntry, onboardProfile);

                    // Relays each profile's change under this device's own event, reading the
                    // handler afresh on every change.
                    profile.OnModifiedStateChanged += (object o, HIDProfile.OnModifiedStateChangedEventArgs a) =>
                    {
                        EventHandler<OnProfileModifiedStateChangedEventArgs> handler = OnProfileModifiedStateChanged;
                        var modState = new OnProfileModifiedStateChangedEventArgs();
                        modState.IsModified = a.IsModified;
                        handler?.Invoke(this, modState);
                    };

                    await profile.InitAsync();

                    return profile;
                }, CancellationTokenSrc.Token);

                profileTasks.Add(profileTask);
            }

			// The battery controller is built on the thread pool and waited for synchronously
			// before the profile tasks are awaited; its handler copies level, state and percent
			// into this model.
			Task.Factory.StartNew(() => {
				_batteryController = new Battery(this);
				_batteryController.OnBatteryStatus += (object o, Battery.OnBatteryStatusEventArgs a) =>
				{
					System.Console.WriteLine("Battery Status Received");
					System.Console.WriteLine("Level: {0}", a.Level.ToString());
					System.Console.WriteLine("State: {0}", a.State.ToString());
					System.Console.WriteLine("Percent: {0}", a.Percent.ToString());
					BatteryLevel = a.Level;
					ChargeState = a.State;
					Percent = a.Percent;
				};

			}, this.CancellationTokenSrc.Token).Wait(this.CancellationTokenSrc.Token);

			// All profile tasks must complete before sorting, which lets the lambdas below read
			// Result without blocking.
			await Task.WhenAll(profileTasks);
			// OrderBy is deferred, so the ordering by directory Index is evaluated inside the
			// dispatcher callback that adds the profiles.
			var sortedTasks = profileTasks.OrderBy(profileTask => profileTask.Result.OnboardProfileDirectoryEntry.Index);

            await Task.Factory.StartNew(() =>
			{
				// Runs synchronously on the dispatcher thread, so the profiles are added there and
				// the outer task ends only after all have been added.
				Dispatcher.Invoke(
						() => {
							foreach (var profileTask in sortedTasks)
							{
								Profiles.Add(profileTask.Result);
                            }
                        }, 
                        System.Windows.Threading.DispatcherPriority.Normal, 
                        CancellationTokenSrc.Token);
			}, CancellationTokenSrc.Token);

			// StartNew with an async lambda returns a Task<Task>; Unwrap waits for the whole lambda,
			// so the DPI, mode and active profile are read before lighting starts and Loaded fires.
			await Task.Factory.StartNew(async () =>
            {
                // On a device without Feature2201, CurrentDPI keeps its earlier value, which is 0
                // on first load.
                Feature2201 feature2201 = hidppDevice.GetFeature<Feature2201>();

                if (feature2201 != null)
                {
                    Feature2201.DPIResolution info = await feature2201.GetSensorDPI(0);
                    CurrentDPI = info.dpi;
                }

                Feature8100 feature8100 = hidppDevice.GetFeature<Feature8100>();
                // _host_mode_poll_timer is null when no WPF Application existed at
                // construction, and is then not started. Feature8100 is used here without a
                // null check.
                base.IsInHostMode = await feature8100.GetOnboardMode() == Feature8100.ONBOARD_MODE.HOST;
                _host_mode_poll_timer?.Start();

                // The reported active profile is a sector number; getProfileForSector gives null
                // when no loaded profile has it.
                var index = await feature8100.GetActiveProfile();
                ActiveProfile = getProfileForSector(index);

                HIDProfile hid_profile = ActiveProfile as HIDProfile;
                if (hid_profile != null)
                {
                    // The profile is told the DPI just read from the sensor.
                    hid_profile.SetKnownDPI(CurrentDPI);
                }

                // From here on, device broadcasts move ActiveProfile and CurrentDPI through the
                // two handlers below.
                feature8100.OnProfileActivateBroadcast += onProfileActivated;
                feature8100.OnActiveResolutionChangeBroadcast += onActiveResolutionChanged;
            }, CancellationTokenSrc.Token).Unwrap();

            (await Task.Factory.StartNew(async () =>
            {
                // Lighting is initialised last and waited for, so LightingOptions is set before
                // IsLoaded and Loaded.
                _lightingController = new Lighting(this);
                await _lightingController.Init();
                LightingOptions = _lightingController.Options;
            }, CancellationTokenSrc.Token)).Wait(CancellationTokenSrc.Token);

			IsLoaded = true;
		    Loaded?.Invoke(this, null);
		}

        /// <summary>
        /// Stops polling, then disposes each profile on the dispatcher; an exception from one
        /// profile is swallowed so the rest are still disposed before the collection is cleared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _host_mode_poll_timer?.Stop();

                Dispatcher.Invoke(() => {
                    foreach (var profile in Profiles)
                    {
                        try { profile.Dispose(); }
                        catch (Exception ) { }
                    }
                    Profiles.Clear();
                });
            }
        }

        private bool _isLoaded;

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool IsLoaded {
            get { return _isLoaded; }
            set
            {
                if (value != _isLoaded)
                {
                    _isLoaded = value;
                    OnPropertyChanged("IsLoaded");
                }
            }
        }

        private int _currentDPI;

        /// <summary>
        /// Settable only inside this class; a change is logged and raises PropertyChanged, and
        /// repeating the same value does nothing.
        /// </summary>
        public int CurrentDPI
        {
            private set
            {
                if (_currentDPI != value)
                {
                    _currentDPI = value;
                    Console.WriteLine("Current DPI is {0}", _currentDPI);
                    OnPropertyChanged("CurrentDPI");
                }
            }
            get { return _currentDPI; }
        }


        /// <summary>
        /// After the device accepts the new profile, ActiveProfile is updated locally at once
        /// rather than waiting for the broadcast; the argument is treated as a sector, so 0 clears
        /// ActiveProfile.
        /// </summary>
        public async Task SetActiveProfile(int profile)
        {
            await hidppDevice.GetFeature<Feature8100>().SetActiveProfile(profile);
            onProfileActivated(profile);
        }

        /// <summary>
        /// Sets sensor 0, then marks as selected every DPI entry of the active profile whose value
        /// equals dpi, so none or several may end up selected.
        /// </summary>
        public async Task SetCurrentDPI(int dpi, int dpi_level = 0)
        {
            await hidppDevice.GetFeature<Feature2201>().SetSensorDPI(0, dpi, dpi_level);
            CurrentDPI = dpi;
            HIDProfile hid_profile = ActiveProfile as HIDProfile;
            if (hid_profile != null)
            {
                foreach(DPI dpiButton in hid_profile.DPIs)
                {
                    dpiButton.Selected = (dpiButton.Value == dpi);
                }
            }
        }

        private List<OnboardProfileDirectoryEntry> _device_profiles_directory;
        /// <summary>
        /// The setter compares list references, so assigning the same list instance raises no
        /// notification.
        /// </summary>
        public List<OnboardProfileDirectoryEntry> DeviceProfilesDirectory
        {
            set
            {
                if (value != _device_profiles_directory)
                {
                    _device_profiles_directory = value;
                    OnPropertyChanged("DeviceProfilesDirectory");
                }
            }
            get { return _device_profiles_directory; }
        }


        /// <summary>
        /// Also used as the cache behind GetOnboardProfilesInfo.
        /// </summary>
        public OnboardProfilesInfo OnboardProfilesInfo
        {
            set
            {
                if (value != _onboard_profiles_info)
                {
                    _onboard_profiles_info = value;
                    OnPropertyChanged("OnboardProfilesInfo");
                }
            }
            get { return _onboard_profiles_info; }
        }

        private bool _has_oob_profiles;
        public bool HasOOBProfiles
        {
            get { return _has_oob_profiles; }
        }

        public Lighting LightingController
        {
            get { return _lightingController; }
        }

        private Helpers.TaskSingleShot<string> _device_name_task;
        /// <summary>
        /// While DeviceName is empty, first tries the fixed product-ID table, skipped for ID 0,
        /// then falls back to the base lookup; storing the result in DeviceName lets later calls
        /// skip both lookups.
        /// </summary>
        async private Task<string> getDeviceName()
        {
            if (DeviceName == "")
            {
                long product_id = await GetProductID();
                if (product_id != 0L)
                {
                    string hardcoded_device_name = GetDeviceNameOverride(product_id);
                    if (hardcoded_device_name != "")
                    {
                        DeviceName = hardcoded_device_name;
                    }
                }
            }
            if (DeviceName == "")
            {
                DeviceName = await base.GetDeviceName();
            }
            return DeviceName;
        }

        /// <summary>
        /// Throws before touching the single-shot task when the device is not connected.
        /// </summary>
        public override Task<string> GetDeviceName()
        {
            if (!this.hidppDevice.IsConnected)
            {
                throw new Exception("Device not connected");
            }
            return _device_name_task.Get();
        }

        /// <summary>
        /// The info is read from the device once and cached; a null result is not cached, so the
        /// next call reads again.
        /// </summary>
        async private Task<OnboardProfilesInfo> GetOnboardProfilesInfo()
        {
            if (OnboardProfilesInfo == null)
            {
                OnboardProfilesInfo = await hidppDevice.GetFeature<Feature8100>().GetOnboardProfilesInfo();
            }

            return OnboardProfilesInfo;
        }


        /// <summary>
        /// The index is a sector number; InitAsync passes values above 256 to read out-of-box
        /// copies.
        /// </summary>
        async public Task<Feature8100.OnboardProfile> GetOnboardProfile(int index)
        {
            return await hidppDevice.GetFeature<Feature8100>().ReadProfile(index);
        }

        /// <summary>
        /// Returns the mode the device reports rather than a flag; callers compare it with
        /// ONBOARD_MODE.HOST.
        /// </summary>
        async public Task<Feature8100.ONBOARD_MODE> IsInOnboardMode()
        {
            return await hidppDevice.GetFeature<Feature8100>().GetOnboardMode();
        }

        public void ToggleProfileEnabled(HIDProfile profile)
        {
            profile.Enabled = !profile.Enabled;
        }

        /// <summary>
        /// Re-reads the active sector from the device and applies it as a broadcast would.
        /// </summary>
        public async Task RefreshActiveProfile()
        {
            Feature8100 feature8100 = HidppDeviceHandle.GetFeature<Feature8100>();
            onProfileActivated(await feature8100.GetActiveProfile());
        }

        /// <summary>
        /// Returns the first HIDProfile whose Sector matches; entries that are not HIDProfile never
        /// match, and no match gives null.
        /// </summary>
        private Profile getProfileForSector(int sector)
        {
            var activeProfiles = Profiles.Where(
                profile => 
                    {
                        HIDProfile hid_profile = profile as HIDProfile;
                        if (hid_profile == null)
                        {
                            return false;
                        }
                        return hid_profile.Sector == sector;
                    });

            if (activeProfiles.Count()>0)
            {
                return activeProfiles.First();
            }

            return null;
        }

        /// <summary>
        /// Does nothing when the device has no Feature8100.
        /// </summary>
        public async Task EnableHostMode()
        {
            Feature8100 onboard_profiles = hidppDevice.GetFeature<Feature8100>();
            if (onboard_profiles != null)
            {
                await onboard_profiles.SetOnboardMode(Feature8100.ONBOARD_MODE.HOST);
                // The poll timer later overwrites it with the mode the device reports.
                IsInHostMode = true;
            }
        }

        /// <summary>
        /// Does nothing when the device has no Feature8100; otherwise the local flag is cleared
        /// after the device accepts the mode.
        /// </summary>
        public async Task DisableHostMode()
        {
			Feature8100 onboard_profiles = hidppDevice.GetFeature<Feature8100>();
            if (onboard_profiles != null)
            {
                await onboard_profiles.SetOnboardMode(Feature8100.ONBOARD_MODE.ONBOARD);
                IsInHostMode = false;
            }
        }

        /// <summary>
        /// Hides the base property; a real change starts RefreshActiveState on the thread pool
        /// without waiting for it, and InitAsync sets the base value directly, which skips this
        /// refresh.
        /// </summary>
        new public bool IsInHostMode
        {
            protected set
            {
                if (value != IsInHostMode)
                {
                    base.IsInHostMode = value;
                    Task.Run(async () =>
                    {
                        await this.RefreshActiveState();
                    });
                }
            }
            get { return base.IsInHostMode; }
        }

        /// <summary>
        /// In host mode the active profile is cleared by passing sector 0; otherwise the active
        /// sector and the sensor-0 DPI are read and the DPI is passed to the active profile.
        /// </summary>
        public async Task RefreshActiveState()
        {
            Feature8100 onboard_profiles = hidppDevice.GetFeature<Feature8100>();
            if (onboard_profiles != null)
            {
                if (IsInHostMode)
                {
                    onProfileActivated(0);
                } else
                {
                    onProfileActivated(await onboard_profiles.GetActiveProfile());

                    var feature2201 = hidppDevice.GetFeature<Feature2201>();
                    if (feature2201 != null)
                    {
                        Feature2201.DPIResolution info = await feature2201.GetSensorDPI(0);
                        CurrentDPI = info.dpi;
                        var hid_profile = ActiveProfile as HIDProfile;
                        if (hid_profile != null)
                        {
                            hid_profile.SetKnownDPI(CurrentDPI);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sector 0 means no active profile; for other sectors the matching profile becomes active
        /// and, when it has a saved default DPI, CurrentDPI takes that value. Both paths run
        /// synchronously on the dispatcher.
        /// </summary>
        private void onProfileActivated(int sector)
        {
            if (sector == 0)
            {
				Dispatcher.Invoke(() => { ActiveProfile = null; });
			} else
            {
				Dispatcher.Invoke(() => { ActiveProfile = getProfileForSector(sector);
                    HIDProfile hidProfile = ActiveProfile as HIDProfile;
                    if (hidProfile != null && hidProfile.SavedDefaultDPI != null)
                    {
                        this.CurrentDPI = hidProfile.SavedDefaultDPI.SavedValue;
                    }
				}, System.Windows.Threading.DispatcherPriority.Normal, CancellationTokenSrc.Token);
            }
        }

        /// <summary>
        /// The broadcast index selects an entry in the active profile's DPI list, so it must be
        /// within that list; with no active HIDProfile the broadcast is ignored.
        /// </summary>
        private void onActiveResolutionChanged(int index)
        {
            HIDProfile hidProfile = ActiveProfile as HIDProfile;
            if (hidProfile != null)
            {
                this.CurrentDPI = hidProfile.DPIs[index].SavedValue;
            }
        }

        /// <summary>
        /// Any exception is caught and written to the console so none escapes this async void
        /// handler; IsInHostMode refreshes only when the polled mode differs from the stored one.
        /// </summary>
        private async void onHostModePollTick(object sender, EventArgs e)
        {
            try
            {
                var device = hidppDevice.GetFeature<Feature8100>();
                if (device != null)
                {
                    bool inHost = (await device.GetOnboardMode() == Feature8100.ONBOARD_MODE.HOST);
                    IsInHostMode = inHost;
                }
            } catch (Exception ex)
            {
                Console.WriteLine("Exception in host mode poll tick {0}", ex.ToString());
            }
        }
        
        /// <summary>
        /// Matches the product ID exactly after reinterpreting it as unsigned 64-bit, which lets
        /// constants above long.MaxValue match; an unknown ID returns an empty string, so
        /// getDeviceName falls back to the base lookup.
        /// </summary>
        protected static string GetDeviceNameOverride(long ProductId)
        {
            ulong productid_longlong = (ulong)ProductId;

            switch (productid_longlong)
            {
                case 0xC07F000000000000:	return "G302";
                case 0xC080000000000000:	return "G303";
                case 0x4074000000000000:	return "G305";
                case 0xC07E000000000000:	return "G402";
                case 0xC083000000000000:	return "G403";
                case 0xC082000000000000:	return "G403 Wireless";
                case 0xC08F000000000000:	return "G403 Wireless";
                case 0x407FC07D00000000:	return "G502";
                case 0x407FC08D00000000:	return "G502";
                case 0xC08B000000000000:	return "G502 Hero";
                case 0xC332000000000000:	return "G502 Spectrum";
                case 0xC08D000000000000:	return "G502 Wireless";
                case 0x406CC53900000000:	return "G603";
                case 0xB024408500000000:	return "G604";
                case 0xC087000000000000:	return "G703";
                case 0x4086C09000000000:	return "G703";
                case 0x4087C09100000000:	return "G903";
                case 0xC086000000000000:	return "G903 SE";

                case 0xC081000000000000:	return "G900";
                case 0xC091000000000000:	return "G900";

                case 0xC08E000000000000:	return "MX518";

                case 0xC085000000000000:	return "Pro Mouse";
                case 0x4079C08800000000:	return "Pro Wireless";

                case 0xC084000000000000:	return "G102 / G203";
                case 0xC092000000000000:	return "G102 / G203";

                default: return "";
            }
        }
    }
}
