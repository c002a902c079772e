using System;
using VELNONIA.OzAlgrithm;
using VELNONIA.OzData;

// Ozone profile from three synthetic channel signals (2000 bins of 7.5 m on a background of 50,
// 80 µg/m³ of ozone below 1.5 km and 120 above), with and without range averaging.
class Program
{
    const float Res = 7.5f;

    static float[] Channel(float wavelength, double sigmaCm2)
    {
        var noise = new Random((int)wavelength);
        var signal = new float[2000];
        double tau = 0;
        for (int i = 0; i < signal.Length; i++)
        {
            float r = (i + 1) * Res, ext, bs;
            OzDSP.C61(20, 90, 1013, 0, r, wavelength, out ext, out bs);
            double ozone = (r < 1500 ? 80 : 120) / 7.9734e-11 * 1e6; // molecules per m³
            tau += (ext + sigmaCm2 * 1e-4 * ozone) * Res;
            signal[i] = (float)(5e15 * bs / r / r * Math.Exp(-2 * tau) + 50 + noise.NextDouble() * 0.01);
        }
        return signal;
    }

    static void Main()
    {
        float[] ch266 = Channel(266, 944e-20), ch289 = Channel(289, 159.5e-20), ch316 = Channel(316, 0);
        var param = new OzComputeParam();
        foreach (bool rangeAvg in new[] { false, true })
        {
            var result = ProcessResult.Create(ch266.Length);
            OzDSP.C0(ch266, ch289, ch316, Res, 100, 25, 25, 25, 0, 90, 20, 1013, rangeAvg, 30, true,
                OzDataUnit.ug_m3, param, ref result);
            Console.WriteLine(rangeAvg ? "Range averaged (30 m):" : "Native grid (7.5 m):");
            Console.WriteLine("  height/m  ozone/(ug/m3)");
            int step = rangeAvg ? 10 : 40;
            for (int i = 0; i < result.Oz.Length; i += step)
                if (result.Resolutions[i] >= param.RMin && result.Resolutions[i] < param.RMax)
                    Console.WriteLine("  {0,8:F1}  {1,8:F2}", result.Resolutions[i], result.Oz[i]);
        }
    }
}
