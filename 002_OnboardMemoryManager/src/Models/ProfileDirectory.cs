using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using garlanix.hidppio;

namespace OnboardMemoryManager.Models
{
    /// <summary>
    /// The profile directory as the user edits it: one entry a profile slot. Slots the device's
    /// directory lacks are virtual entries; they get a sector of their own only when Validate runs
    /// before a write.
    /// </summary>
    public partial class ProfileDirectory : IEnumerable<ProfileDirectoryEntry>
    {
        private readonly Feature8100.OnboardProfilesInfo _info;
        private readonly List<ProfileDirectoryEntry> _entries = new List<ProfileDirectoryEntry>();

        /// <summary>
        /// A virtual entry starts with its slot number as its sector, which is where HIDMouse looks
        /// for an out-of-box profile to fill it.
        /// </summary>
        public ProfileDirectory(Feature8100.OnboardProfilesInfo info, List<Feature8100.OnboardProfileDirectoryEntry> directory)
        {
            _info = info;
            for (int i = 0; i < directory.Count; i++)
            {
                _entries.Add(new ProfileDirectoryEntry(this, i, directory[i].sector, directory[i].enabled, false));
            }
            for (int i = directory.Count; i < info.profile_count; i++)
            {
                _entries.Add(new ProfileDirectoryEntry(this, i, i + 1, false, true));
            }
        }

        private ProfileDirectory(Feature8100.OnboardProfilesInfo info)
        {
            _info = info;
        }

        /// <summary>
        /// Set when an entry is edited; cleared once the directory is written.
        /// </summary>
        public bool IsModified { get; set; }

        public ProfileDirectoryEntry this[int index] => _entries[index];

        public ProfileDirectory Clone()
        {
            var clone = new ProfileDirectory(_info) { IsModified = IsModified };
            foreach (var e in _entries)
            {
                clone._entries.Add(new ProfileDirectoryEntry(clone, e.Index, e.Sector, e.Enabled, e.Virtual));
            }
            return clone;
        }

        /// <summary>
        /// Gives each enabled virtual entry the lowest sector no other entry uses, and refuses a
        /// directory in which two profiles share a sector.
        /// </summary>
        public void Validate()
        {
            var stored = _entries.Where(e => !e.Virtual).ToList();
            var collision = stored.GroupBy(e => e.Sector).FirstOrDefault(g => g.Count() > 1);
            if (collision != null)
            {
                throw new InvalidOperationException(string.Format("Profiles collide at sector {0}", collision.Key));
            }

            var used = new HashSet<int>(stored.Select(e => e.Sector));
            foreach (var entry in _entries.Where(e => e.Virtual && e.Enabled))
            {
                int sector = 1;
                while (used.Contains(sector))
                {
                    sector++;
                }
                if (sector >= _info.sector_count)
                {
                    throw new InvalidOperationException("No free sector for a new profile");
                }
                entry.Sector = sector;
                used.Add(sector);
            }
        }

        /// <summary>
        /// The directory to store: the stored entries and the enabled virtual ones, in slot order.
        /// </summary>
        public IEnumerable<Feature8100.OnboardProfileDirectoryEntry> GetDirectory()
        {
            return _entries.Where(e => !e.Virtual || e.Enabled).Select(e => e.GetEntry()).ToList();
        }

        public IEnumerator<ProfileDirectoryEntry> GetEnumerator()
        {
            return _entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// One profile slot of a ProfileDirectory.
    /// </summary>
    public class ProfileDirectoryEntry
    {
        private bool _enabled;

        internal ProfileDirectoryEntry(ProfileDirectory directory, int index, int sector, bool enabled, bool isVirtual)
        {
            Directory = directory;
            Index = index;
            Sector = sector;
            _enabled = enabled;
            Virtual = isVirtual;
        }

        public ProfileDirectory Directory { get; }

        /// <summary>
        /// The slot's position in the directory.
        /// </summary>
        public int Index { get; }

        public int Sector { get; internal set; }

        /// <summary>
        /// True while the slot is not in the device's directory.
        /// </summary>
        public bool Virtual { get; set; }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (value == _enabled)
                {
                    return;
                }
                _enabled = value;
                Directory.IsModified = true;
            }
        }

        public Feature8100.OnboardProfileDirectoryEntry GetEntry()
        {
            return new Feature8100.OnboardProfileDirectoryEntry { sector = Sector, enabled = Enabled };
        }
    }
}
