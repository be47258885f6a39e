using garlanix.hidppio;
using garlanix.hidppio.errors;
using OnboardMemoryManager.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace OnboardMemoryManager.Controllers
{
    /// <summary>
    /// Keeps the directory as read from the device in _entries and a user-editable copy in
    /// _mutableEntries.
    /// </summary>
    public class ProfileDirectory
    {
        private Models.ProfileDirectory _entries;
        private Models.ProfileDirectory _mutableEntries;

        private Feature8100.OnboardProfilesInfo _profilesInfo;

        private HIDMouse _device;
        public ProfileDirectory(HIDMouse hidMouse)
        {
            _device = hidMouse;

            var onboardProfiles = _device.HidppDeviceHandle.GetFeature<Feature8100>();

            // The constructor blocks until the read finishes. Cancelling the token throws
            // OperationCanceledException from Wait, and a fault inside surfaces as
            // AggregateException.
            Task.Run(async () =>
            {
                //Fetch profile directory synchronously
                _profilesInfo = await onboardProfiles.GetOnboardProfilesInfo();

                List<Feature8100.OnboardProfileDirectoryEntry> directory;

                try
                {
                    // Only the exact "CRC Checksum Failed" message is treated as an empty
                    // directory. Other errors propagate.
                    directory = new List<Feature8100.OnboardProfileDirectoryEntry>((await onboardProfiles.ReadProfileDirectory()).values);
                }
                catch (Exception ex) when (ex.Message == "CRC Checksum Failed")
                {
                    //Factory preset on some mice may fail checksum
                    //Simply ignore it
                    directory = new List<Feature8100.OnboardProfileDirectoryEntry>();
                }

                //Setup profile entries
                //These list can be modified by the user
                _entries = new Models.ProfileDirectory(_profilesInfo, directory);
                // The clone keeps _entries matching the device while the user edits the copy.
                _mutableEntries = _entries.Clone();

                // If no profile is enabled,  we will need to enable at least one profile
                if (_mutableEntries.Count() > 0 && _mutableEntries.Where(d => d.Enabled).Count() == 0)
                {
                    // The Count() > 0 guard prevents indexing an empty directory.
                    _mutableEntries[0].Enabled = true;
                }

                _mutableEntries.Controller = this;

            }, _device.CancellationTokenSrc.Token).Wait(_device.CancellationTokenSrc.Token);
        }

        public Models.ProfileDirectory Entries { get => _mutableEntries; }

        //Flush the profile directory to device
        public async Task Write()
        {
            // Nothing is sent to the device when the entries are unchanged.
            if (!_mutableEntries.IsModified)
            {
                return;
            }

            // If no profile is enabled, we will need to enable at least one profile
            if (_mutableEntries.Count() > 0 && _mutableEntries.Where(d => d.Enabled).Count() == 0)
            {
                _mutableEntries[0].Enabled = true;
            }

            //Validate all entries, check for virutal profiles and profiles collision
            _mutableEntries.Validate();

            //Get directory to write and commit the directory to device
            var directory = _mutableEntries.GetDirectory();

            try
            {
                var onboardProfiles = _device.HidppDeviceHandle.GetFeature<Feature8100>();
                await onboardProfiles.WriteProfileDirectory(new List<Feature8100.OnboardProfileDirectoryEntry>(directory));
            }
            catch (ResponseError e)
            {
                // The error is reported but not rethrown. The entries stay modified and unwritten.
                Console.WriteLine("Exception caught in profile directory write, {0}\nError code: {1}\nRequest: {2}\nResponse {3}", e.Message, e.ErrorCode, e.Request, e.Response);
                
                // The message box is shown on the UI thread, since Write may continue off it.
                Application.Current.Dispatcher.Invoke(() => 
                { 
                    MessageBox.Show($"Device raised an exception during profile directory write: {e.Message}\nError code: {e.ErrorCode}\nRequest: {e.Request}\nResponse {e.Response}", 
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                });
                return;
            }

            // Clear virtual flags to allow user to swap onboard mode
            foreach (Feature8100.OnboardProfileDirectoryEntry d in directory)
            {
                foreach (var e in _mutableEntries)
                {
                    // Only the first entry equal to the written one is cleared, because of the
                    // break.
                    if (d == e.GetEntry() && e.Virtual)
                    {
                        e.Virtual = false;
                        break;
                    }
                }
            }

            //Flush operation finished
            _mutableEntries.IsModified = false;
            // The written state becomes the new snapshot for later comparisons.
            _entries = _mutableEntries.Clone();
        }
    }
}
