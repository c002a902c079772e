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

        public static ResolutionEx[] NativeBins()
        {
            ResolutionEx[] bins = new ResolutionEx[Bins];
            for (int i = 0; i < Bins; i++)
                bins[i] = new ResolutionEx((i + 1) * Res, Res);
            return bins;
        }
    }
}
