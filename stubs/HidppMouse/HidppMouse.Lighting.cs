// The lighting part (0x8070 colour LED effects or 0x8071 RGB effects) of the stand-in mouse: two
// zones or clusters, primary and logo.
using System;

namespace StandIn
{
    public partial class HidppMouse
    {
        private const int LocationPrimary = 1, LocationLogo = 2;

        /// <summary>
        /// 0x8070 zones: location, number of effects, persistency capabilities (always on and
        /// always off).
        /// </summary>
        private static readonly int[][] Zones =
        {
            new[] { LocationPrimary, 4, 0x03 },
            new[] { LocationLogo, 3, 0x03 },
        };

        /// <summary>
        /// 0x8071 clusters: location, then its effects as (effect id, capabilities, period). They
        /// agree at indices 0 and 1 (disabled, fixed) and differ at 2 and 3.
        /// </summary>
        private static readonly int[][][] Clusters =
        {
            new[]
            {
                new[] { LocationPrimary },
                new[] { 0x00, 0x0000, 0 },      // disabled
                new[] { 0x01, 0x0001, 0 },      // fixed
                new[] { 0x03, 0x8003, 10000 },  // cycling: supported, speed, period
                new[] { 0x0A, 0x800B, 4000 },   // pulsing/breathing waveform: supported, speed, sine, period
            },
            new[]
            {
                new[] { LocationLogo },
                new[] { 0x00, 0x0000, 0 },
                new[] { 0x01, 0x0001, 0 },
                new[] { 0x02, 0x0003, 0 },      // pulsing/breathing: supported, speed
                new[] { 0x03, 0x8003, 10000 },
            },
        };

        partial void AddLighting(int featureId, byte type)
        {
            if (featureId == 0x8070)
            {
                AddFeature(featureId, type, ColorLedEffects);
            }
            else if (featureId == 0x8071)
            {
                AddFeature(featureId, type, RgbEffects);
            }
            else
            {
                throw new ArgumentException("The lighting feature is 0x8070 or 0x8071.", nameof(featureId));
            }
        }

        private byte[] ColorLedEffects(int function, byte[] p)
        {
            switch (function)
            {
                case 0:
                    // Zone count, NV capabilities (boot-up effect), extended capabilities (zone effects).
                    return new byte[] { (byte)Zones.Length, 0x00, 0x01, 0x00, 0x01 };
                case 1:
                    if (p[0] >= Zones.Length)
                    {
                        throw InvalidArgument;
                    }
                    var zone = Zones[p[0]];
                    return new byte[] { p[0], (byte)(zone[0] >> 8), (byte)zone[0], (byte)zone[1], (byte)zone[2] };
                default:
                    throw InvalidFunction;
            }
        }

        private byte[] RgbEffects(int function, byte[] p)
        {
            if (function != 0)
            {
                throw InvalidFunction;
            }
            int cluster = p[0], effect = p[1];
            if (p[2] != 0)
            {
                throw InvalidArgument;
            }
            if (cluster == 0xFF && effect == 0xFF)
            {
                // Cluster count, NV capabilities (boot-up effect), extended capabilities (zone effects).
                return new byte[] { 0xFF, 0xFF, (byte)Clusters.Length, 0x00, 0x01, 0x00, 0x01 };
            }
            if (cluster >= Clusters.Length)
            {
                throw InvalidArgument;
            }
            var info = Clusters[cluster];
            int effects = info.Length - 1;
            if (effect == 0xFF)
            {
                // Location, number of effects, display persistency (always on), effect persistency
                // (non-volatile), no multi-LED patterns.
                return new byte[] { (byte)cluster, 0xFF, (byte)(info[0][0] >> 8), (byte)info[0][0], (byte)effects, 1, 1, 0 };
            }
            if (effect >= effects)
            {
                throw InvalidArgument;
            }
            var e = info[effect + 1];
            return new byte[] { (byte)cluster, (byte)effect, (byte)(e[0] >> 8), (byte)e[0], (byte)(e[1] >> 8), (byte)e[1], (byte)(e[2] >> 8), (byte)e[2] };
        }
    }
}
