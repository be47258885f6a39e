/*
 * Discovers which lighting effects a HID++ device exposes and publishes them as bindable options.
 * Init first clears Options and skips three excluded product IDs. It then uses feature 8071 when
 * present: it queries every RGB cluster and keeps only the effect entries common to all clusters.
 * Otherwise it falls back to feature 8070, unless that feature is software-hidden, and offers a
 * fixed set of four effects when any zone sits at an adjustable location. IsSupported is set to
 * true only by effects other than "off", or by a qualifying zone.
 */
using garlanix.hidppio;
using Calbelia.ComponentModel;
using OnboardMemoryManager.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace OnboardMemoryManager.Controllers
{
    public sealed class Lighting : ObservableObject
    {
        private HIDDevice _hidDevice;
        /// <summary>
        /// Holds the zone indices Init found usable. On the 8071 path this is every cluster index,
        /// and on the 8070 path only zones at the listed locations, so a list position can differ
        /// from the device's zone number.
        /// </summary>
        private List<int> _zoneList;
        private bool _supports_lighting = false;

        /// <summary>
        /// Cleared at the start of each Init, so it stays empty for excluded products and for
        /// devices with neither feature.
        /// </summary>
        public ObservableCollection<LightingOption> Options = new ObservableCollection<LightingOption>();

        public Lighting(HIDDevice device)
        {
            _hidDevice = device;
        }

        public class LightingOption : ObservableObject
        {
            private int _effect_id;

            public String Title
            {
                // Reads the stored byte as a Feature8070 effect ID, whichever feature supplied it;
                // any ID other than these four yields an empty title.
                get => (garlanix.hidppio.Feature8070.EFFECT_ID)(byte)EffectID == garlanix.hidppio.Feature8070.EFFECT_ID.DISABLED ? 
                    Properties.Resources.Lighting_Effect_Off :
                    (garlanix.hidppio.Feature8070.EFFECT_ID)(byte)EffectID == garlanix.hidppio.Feature8070.EFFECT_ID.PULSING_BREATHING_WAVEFORM ?
                    Properties.Resources.Lighting_Effect_Breathing :
                    (garlanix.hidppio.Feature8070.EFFECT_ID)(byte)EffectID == garlanix.hidppio.Feature8070.EFFECT_ID.CYCLING ?
                    Properties.Resources.Lighting_Effect_Cycling :
                    (garlanix.hidppio.Feature8070.EFFECT_ID)(byte)EffectID == garlanix.hidppio.Feature8070.EFFECT_ID.FIXED ?
                    Properties.Resources.Lighting_Effect_Fixed : "";
            }
            public int EffectID
            {
                get => _effect_id; set
                {
                    // Raises EffectID's change notification only on a real change, so setting the
                    // same value again notifies nothing.
                    if (value != _effect_id)
                    {
                        _effect_id = value;
                        OnPropertyChanged("EffectID");
                    }
                }
            }
        }

        public async Task Init()
        {
            // Clearing first keeps a repeated Init from duplicating entries.
            Options.Clear();
            if (canSupportLighting())
            {
                // Feature 8071 takes precedence; 8070 is queried only when 8071 is absent.
                if(await _hidDevice.HidppDeviceHandle.HasFeature(Feature8071.FeatureId))
                {
                    var rgbEffects = _hidDevice.HidppDeviceHandle.GetFeature<garlanix.hidppio.Feature8071>();
                    var ledDeviceInfo = await rgbEffects.GetDeviceInfo();

                    //Zone ID must be re-mapped if a lighting zone is not supported
                    _zoneList = new List<int>();

                    //Lighting modes that that are supported by all zones
                    HashSet<Tuple<Feature8071.EFFECT_ID, int>> aggModes = new HashSet<Tuple<Feature8071.EFFECT_ID, int>>();

                    // Each set entry pairs the effect ID with its index within the cluster, so
                    // clusters agree only when both match. For example, cluster 0 with
                    // (FIXED,0),(CYCLING,1) and cluster 1 with (FIXED,0),(CYCLING,2) leave only
                    // (FIXED,0). A cluster count of zero leaves the set and Options empty.
                    for (int i = 0; i < ledDeviceInfo.rgb_cluster_count; i++)
                    {
                        HashSet<Tuple<Feature8071.EFFECT_ID, int>> modeList = new HashSet<Tuple<Feature8071.EFFECT_ID, int>>();

                        //For each zone, list effects
                        var clusterInfo = await rgbEffects.GetRGBClusterInfo(i);

                        for (int j = 0; j < clusterInfo.effects_number; j++)
                        {
                            var effectID = await rgbEffects.GetEffectInfo(i, j);
                            modeList.Add(new Tuple<Feature8071.EFFECT_ID, int>(effectID.effect_id, j));
                        }

                        // The first cluster seeds the set, because intersecting an empty set would
                        // always stay empty.
                        if (i == 0)
                        {
                            aggModes.UnionWith(modeList);
                        }
                        else
                        {
                            aggModes.IntersectWith(modeList);
                        }

                        _zoneList.Add(i);
                    }

                    // HashSet enumeration order is not defined, so Options order can vary; effects
                    // that match no case are dropped.
                    foreach (Tuple<Feature8071.EFFECT_ID, int> o in aggModes)
                    {
                        switch (o.Item1)
                        {
                            // "Off" is offered but does not mark lighting as supported, so a
                            // device whose only common effect is "off" keeps IsSupported false.
                            case Feature8071.EFFECT_ID.EFFECT_ID_DISABLED:
                                Options.Add(new LightingOption() { EffectID = (byte)o.Item1 });
                                break;
                            case Feature8071.EFFECT_ID.FIXED:
                                Options.Add(new LightingOption() { EffectID = (byte)o.Item1 });
                                IsSupported = true;
                                break;
                            case Feature8071.EFFECT_ID.CYCLING:
                                Options.Add(new LightingOption() { EffectID = (byte)o.Item1 });
                                IsSupported = true;
                                break;
                            case Feature8071.EFFECT_ID.PULSING_BREATHING_WAVEFORM:
                                Options.Add(new LightingOption() { EffectID = (byte)o.Item1 });
                                IsSupported = true;
                                break;
                            //Skip this mode due to strange behavior
                            case Feature8071.EFFECT_ID.PULSING_BREATHING:
                                break;
                        }
                    }
                }
                else if (await _hidDevice.HidppDeviceHandle.HasFeature(Feature8070.FeatureId))
                {
                    var rgbEffects = _hidDevice.HidppDeviceHandle.GetFeature<garlanix.hidppio.Feature8070>();

                    // A software-hidden 8070 feature is skipped entirely, leaving Options empty.
                    if (!rgbEffects.Descr.Options.HasFlag(FeatureOptions.SOFTWARE_HIDDEN))
                    {
                        var ledDeviceInfo = await rgbEffects.GetInfo();

                        //Zone ID must be re-mapped if a lighting zone is not supported
                        _zoneList = new List<int>();

                        for (int i = 0; i < ledDeviceInfo.zone_count; i++)
                        {
                            var zoneInfo = await rgbEffects.GetZoneInfo(i);

                            // Zones at any other location are ignored and never enter _zoneList.
                            if (zoneInfo.location_effect == Feature8070.LOCATION_EFFECT.PRIMARY || zoneInfo.location_effect == Feature8070.LOCATION_EFFECT.LOGO ||
                                zoneInfo.location_effect == Feature8070.LOCATION_EFFECT.LEFT_SIDE || zoneInfo.location_effect == Feature8070.LOCATION_EFFECT.RIGHT_SIDE ||
                                zoneInfo.location_effect == Feature8070.LOCATION_EFFECT.COMBINED)
                            {
                                //If we found a zone that the host software can adjust, we can support lighting
                                IsSupported = true;
                                _zoneList.Add(i);
                            }
                        }

                        // The four options are added once, not once per zone.
                        if (IsSupported)
                        {
                            Options.Add(new LightingOption() { EffectID = (byte)Feature8070.EFFECT_ID.DISABLED });
                            Options.Add(new LightingOption() { EffectID = (byte)Feature8070.EFFECT_ID.FIXED });
                            Options.Add(new LightingOption() { EffectID = (byte)Feature8070.EFFECT_ID.CYCLING });
                            Options.Add(new LightingOption() { EffectID = (byte)Feature8070.EFFECT_ID.PULSING_BREATHING_WAVEFORM });
                        }
                    }
                }
            }
        }

        public bool IsSupported {
            get => _supports_lighting; 
            set
            {
                if (value != _supports_lighting)
                {
                    _supports_lighting = value;
                    OnPropertyChanged("IsSupported");
                }
            }
        }

        /// <summary>
        /// Returns false for the three listed product IDs and true for every other device; a false
        /// result makes Init leave Options empty.
        /// </summary>
        private bool canSupportLighting()
        {
            switch (_hidDevice.ProductID)
            {
                case HIDDevice.Gen9Receiver:
                case HIDDevice.G900Chaos:
                case HIDDevice.G900wApp:
                    return false;
            }
            return true;
        }
    }
}
