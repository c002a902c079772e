/*
 * Both runs share one set of channels: each is built once, then used for a direct profile on the
 * native grid, a 30 m averaged profile, and three loader records. The loader part blocks until the
 * asynchronous load signals its end, so the per-record lines print before the export starts.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using LidarWare.Tools;
using VELNONIA.OzAlgrithm;
using VELNONIA.OzData;
using VELNONIA.OzVisual;

// Ozone profile from three synthetic channel signals (2000 bins of 7.5 m on a background of 50,
// 80 µg/m³ of ozone below 1.5 km and 120 above), with and without range averaging; then the same
// signals as three records through DataLoaderEx: ozone loaded per record and exported as CSV.
class Program
{
    const float Res = 7.5f;

    static float[] Channel(float wavelength, double sigmaCm2)
    {
        // Seeding with the wavelength makes each channel's noise repeatable and different from the
        // other two; the noise adds 0 to 0.01 counts per bin.
        var noise = new Random((int)wavelength);
        var signal = new float[2000];
        // One-way optical depth summed up from the ground; each bin adds its total extinction
        // times 7.5 m.
        double tau = 0;
        for (int i = 0; i < signal.Length; i++)
        {
            float r = (i + 1) * Res, ext, bs;
            OzDSP.C61(20, 90, 1013, 0, r, wavelength, out ext, out bs);
            double ozone = (r < 1500 ? 80 : 120) / 7.9734e-11 * 1e6; // molecules per m³
            // sigmaCm2 * 1e-4 turns cm² into m², and m² times molecules per m³ gives 1/m, the unit
            // of ext. The 316 channel passes 0, so only the molecular term builds up there.
            tau += (ext + sigmaCm2 * 1e-4 * ozone) * Res;
            // Backscatter falls with r² and with the two-way transmission exp(-2 tau), over a
            // fixed background of 50.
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
            // Sized for the 2000 native bins, whether or not averaging is on.
            var result = ProcessResult.Create(ch266.Length);
            OzDSP.C0(ch266, ch289, ch316, Res, 100, 25, 25, 25, 0, 90, 20, 1013, rangeAvg, 30, true,
                OzDataUnit.ug_m3, param, ref result);
            Console.WriteLine(rangeAvg ? "Range averaged (30 m):" : "Native grid (7.5 m):");
            Console.WriteLine("  height/m  ozone/(ug/m3)");
            // Both steps print one line every 300 m: 40 × 7.5 m on the native grid, 10 × 30 m on
            // the averaged one.
            int step = rangeAvg ? 10 : 40;
            for (int i = 0; i < result.Oz.Length; i += step)
                if (result.Resolutions[i] >= param.RMin && result.Resolutions[i] < param.RMax)
                    Console.WriteLine("  {0,8:F1}  {1,8:F2}", result.Resolutions[i], result.Oz[i]);
        }
        LoadAndExport(ch266, ch289, ch316, param);
    }

    static void LoadAndExport(float[] ch266, float[] ch289, float[] ch316, OzComputeParam param)
    {
        var loader = new DataLoaderEx() { ComputeParam = param, OzUnit = OzDataUnit.ug_m3 };
        var t0 = new DateTime(2024, 6, 1, 12, 0, 0);
        // Three records one minute apart that all share the same three arrays.
        for (int k = 0; k < 3; k++)
            loader.AddRawData(new OzRawData()
            {
                AcquiredAt = t0.AddMinutes(k), CH266 = ch266, CH289 = ch289, CH316 = ch316, Resolution = Res,
                AccCount = 100, Temperature = 20, Baro = 1013, Location = new GeoLocation() { Longitude = 116.4f, Latitude = 39.9f },
            });
        var range = new DateTimeRange() { StartTime = t0, EndTime = t0.AddMinutes(2) };

        Console.WriteLine("DataLoaderEx, ozone per record (ug/m3):");
        var done = new ManualResetEvent(false);
        loader.CaculatedDataLoaded += (s, e) =>
        {
            float[] oz = e.Data.ToFloatArray();
            // The first bins at or above 1000 m and 2000 m.
            int at1000 = Array.FindIndex(e.Resolutions, h => h >= 1000), at2000 = Array.FindIndex(e.Resolutions, h => h >= 2000);
            Console.WriteLine("  {0:HH:mm:ss}  {1} bins  {2:F2} at {3:F1} m, {4:F2} at {5:F1} m", e.AccquiredAt, oz.Length,
                oz[at1000], e.Resolutions[at1000], oz[at2000], e.Resolutions[at2000]);
        };
        loader.LoadingCaculatedDataEnd += (s, e) => done.Set();
        loader.LoadCaculatedDataAsync(OzChannelType.CH266, OzDataType.CO3, range);
        // Waits for LoadingCaculatedDataEnd, which sets done.
        done.WaitOne();

        string dir = Path.Combine(Path.GetTempPath(), "OzExample");
        Directory.CreateDirectory(dir);
        loader.ExportCalculateData(range, dir, OzAlgrithms.CO3, null);
        string[] files = Directory.GetFiles(dir, "20240601*.csv").OrderBy(f => f).ToArray();
        Console.WriteLine("CSV export to {0}: {1}", dir, string.Join(", ", files.Select(Path.GetFileName)));
        // Prints the first three lines of the file, skips the next 133, then prints two more.
        foreach (string line in File.ReadLines(files[0]).Take(3).Concat(File.ReadLines(files[0]).Skip(3 + 133).Take(2)))
            Console.WriteLine("  " + line);
    }
}
