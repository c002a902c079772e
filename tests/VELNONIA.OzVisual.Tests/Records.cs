using System;
using LidarWare.Tools;
using VELNONIA.OzData;

namespace VELNONIA.OzVisual.Tests
{
    /// <summary>
    /// Synthetic raw records: 2000 bins of 7.5 m per channel, a signal falling as exp(-2·ext·r)/r²
    /// over a background of 50 with ±0.5 of noise.
    /// </summary>
    static class Records
    {
        public const int Bins = 2000;
        public const float Res = 7.5f;

        public static OzRawData Make(DateTime at)
        {
            Random rnd = new Random(at.Second + 1);
            return new OzRawData()
            {
                AcquiredAt = at,
                Resolution = Res,
                Temperature = 15,
                Baro = 1013,
                AccCount = 100,
                Location = new GeoLocation() { Longitude = 116.4f, Latitude = 39.9f, Altitude = 50 },
                CH266 = Channel(3e-4, rnd),
                CH289 = Channel(2e-4, rnd),
                CH316 = Channel(1e-4, rnd),
            };
        }

        static float[] Channel(double ext, Random rnd)
        {
            float[] s = new float[Bins];
            for (int i = 0; i < Bins; i++)
            {
                double r = (i + 1) * Res;
                s[i] = (float)(1e8 * Math.Exp(-2 * ext * r) / (r * r) + 50 + rnd.NextDouble() - 0.5);
            }
            return s;
        }

        /// <summary>
        /// A record of the code's own clear atmosphere (C61 at 20 °C, 1013 hPa) with ozone
        /// (Ozone) and an aerosol layer (Aerosol, lidar ratio 50), over a background of 35 with
        /// ±0.05 of noise.
        /// </summary>
        public static OzRawData Atmosphere(DateTime at)
        {
            Random rnd = new Random(at.Second + 1);
            return new OzRawData()
            {
                AcquiredAt = at,
                Resolution = Res,
                Temperature = 20,
                Baro = 1013,
                AccCount = 100,
                Location = new GeoLocation(),
                CH266 = Channel(266, 944e-20, rnd),
                CH289 = Channel(289, 159.5e-20, rnd),
                CH316 = Channel(316, 0, rnd),
            };
        }

        /// <summary>Aerosol extinction per metre: 0.08 /km below 1 km, falling to 0 at 1.5 km.</summary>
        public static double Aerosol(double r)
        {
            return r < 1000 ? 8e-5 : r < 1500 ? 8e-5 * (1500 - r) / 500 : 0;
        }

        /// <summary>Ozone in µg/m³: 50 below 800 m, rising to 150 at 2.4 km.</summary>
        public static double Ozone(double r)
        {
            return r < 800 ? 50 : r < 2400 ? 50 + 100 * (r - 800) / 1600 : 150;
        }

        static float[] Channel(float l, double sigmaCm2, Random rnd)
        {
            float[] s = new float[Bins];
            double tau = 0;
            for (int i = 0; i < Bins; i++)
            {
                float r = (i + 1) * Res, ext, bs;
                VELNONIA.OzAlgrithm.OzDSP.C61(20, 90, 1013, 0, r, l, out ext, out bs);
                tau += (ext + Aerosol(r) + sigmaCm2 * 1e-4 * Ozone(r) / 7.9734e-11 * 1e6) * Res;
                s[i] = (float)(5e15 * (bs + Aerosol(r) / 50) / r / r * Math.Exp(-2 * tau) + 35 + 0.1 * (rnd.NextDouble() - 0.5));
            }
            return s;
        }

        public static ResolutionEx[] NativeBins()
        {
            ResolutionEx[] bins = new ResolutionEx[Bins];
            for (int i = 0; i < Bins; i++)
                bins[i] = new ResolutionEx((i + 1) * Res, Res);
            return bins;
        }
    }
}
