using System;
using System.Linq;
using VELNONIA.OzAlgrithm;
using VELNONIA.OzData;
using Xunit;

public class OzDSPTests
{
    const float Res = 7.5f;
    const double OzUg = 100; // µg/m³ of ozone in the synthetic atmosphere

    // Lidar signal of a clear atmosphere with the code's molecular model (C61) and ozone absorbing
    // with the code's cross sections (266 - 316 = 944e-20 cm², 289 - 316 = 159.5e-20 cm²); bin i at (i + 1) * Res.
    static float[] Profile(float l, double sigmaCm2, int n = 2000, double noise = 0, int seed = 0)
    {
        var rnd = new Random(seed);
        double nOz = OzUg / 7.9734e-11 * 1e6, tau = 0; // molecules per m³
        var p = new float[n];
        for (int i = 0; i < n; i++)
        {
            float r = (i + 1) * Res, ext, bs;
            OzDSP.C61(20, 90, 1013, 0, r, l, out ext, out bs);
            tau += (ext + sigmaCm2 * 1e-4 * nOz) * Res;
            p[i] = (float)(5e15 * bs / r / r * Math.Exp(-2 * tau) + noise * (rnd.NextDouble() - 0.5));
        }
        return p;
    }

    static ProcessResult Run(OzComputeParam param, bool rangeAvg, OzDataUnit unit = OzDataUnit.ug_m3, int n = 2000, float[] ch = null)
    {
        var result = ProcessResult.Create(n, true);
        OzDSP.C0(ch ?? Profile(266, 944e-20, n), ch ?? Profile(289, 159.5e-20, n), ch ?? Profile(316, 0, n), Res, 100, 25, 25, 25,
            0, 90, 20, 1013, rangeAvg, 30, true, unit, param, ref result, true);
        return result;
    }

    static void AssertOzone(ProcessResult r, OzComputeParam p, double expected)
    {
        var inside = Enumerable.Range(0, r.Oz.Length).Where(i => r.Resolutions[i] >= p.RMin && r.Resolutions[i] < p.RMax - 30).ToList();
        Assert.True(inside.Count > 50);
        foreach (int i in inside)
            Assert.InRange(r.Oz[i], 0.97 * expected, 1.03 * expected);
    }

    [Fact]
    public void C0_NativeGrid_RecoversOzone_DUIsPpb_DiagnosticFilled()
    {
        var p = new OzComputeParam();
        var ug = Run(p, false);
        AssertOzone(ug, p, OzUg);
        var du = Run(p, false, OzDataUnit.DU);
        for (int i = 0; i < ug.Oz.Length; i++)
            Assert.Equal(ug.Oz[i] * 22.4f / 48f, du.Oz[i], 3);
        foreach (var a in new[] { ug.CH266Raw, ug.CH289RawNoNoise, ug.CH316SNR, ug.CH266EXTAtom, ug.CH289BsMAtom, ug.CH316PR2, ug.CH266EXTAero })
            Assert.True(a.Length == 2000 && a.Any(v => v != 0));
    }

    [Fact]
    public void C0_RangeAveraged_RecoversOzoneOnIntervalGrid()
    {
        var p = new OzComputeParam();
        var r = Run(p, true);
        Assert.Equal(30f, r.Resolutions[1] - r.Resolutions[0], 3);
        Assert.Equal(14988.75f, r.Resolutions.Last());  // (14970, 15000] at the data's end
        AssertOzone(r, p, OzUg);
    }

    [Fact]
    public void Wavelet_FactorZeroReturnsInput_PositiveFactorLowersNoise()
    {
        float[] clean = Profile(316, 0), noisy = Profile(316, 0, noise: 2000, seed: 1);
        float[] same = new float[clean.Length], smooth = new float[clean.Length];
        OzDSP_Filter_Wavelet.C2_wavelet(clean, ref same, 5, 0);
        for (int i = 0; i < clean.Length; i++)
            Assert.Equal(clean[i], same[i], Math.Abs(clean[i]) * 1e-4 + 1e-3);
        OzDSP_Filter_Wavelet.C2_wavelet(noisy, ref smooth, 5, 1);
        Func<float[], double> err = a => Enumerable.Range(200, 1800).Sum(i => Math.Pow(a[i] - clean[i], 2));
        Assert.True(err(smooth) < 0.3 * err(noisy));
    }

    // Runs C2_eemd on input: the split lies inside the profile and the near range below it comes back unchanged.
    static float[] EemdKeepingNearRange(float[] input, out int split)
    {
        float[] result = new float[2000];
        float rMax;
        OzDSP_Filter_eemd.C2_eemd(input, null, input, ref result, 0, new float[2000], null, out rMax, 12000, 14000, Res);
        split = (int)(rMax / Res) - 1;
        Assert.True(split > 20 && split < 1900);
        Assert.Equal(input.Take(split), result.Take(split));
        return result;
    }

    [Fact]
    public void Eemd_KeepsNearRange_SmoothsFarRange()
    {
        int split;
        float[] noisy = Profile(316, 0, noise: 20, seed: 2), result = EemdKeepingNearRange(noisy, out split);
        Func<float[], double> rough = a => Enumerable.Range(split + 50, 1900 - split).Sum(i => Math.Pow(a[i + 1] - 2 * a[i] + a[i - 1], 2));
        Assert.True(rough(result) < 0.1 * rough(noisy));
    }

    [Fact]
    public void Eemd_FarRangeWithSlowTrend_Completes()
    {
        // Little noise on the signal's own decay: a sifted far range runs out of interior extrema.
        int split;
        float[] signal = Profile(316, 0, noise: 0.1, seed: 3), result = EemdKeepingNearRange(signal, out split);
        Assert.All(Enumerable.Range(split, 2000 - split), i => Assert.Equal(signal[i], result[i], 0.1f));
    }

    [Fact]
    public void Steps_MatchHandComputedValues()
    {
        float[] raw = { 1, 2, 3, 4, 10 }, bg = new float[5], snr = new float[5], pr = new float[2];
        OzDSP.C1(raw, bg, 1, 4, 1);               // window bins 0..3, mean 2.5
        Assert.Equal(new[] { -1.5f, -0.5f, 0.5f, 1.5f, 7.5f }, bg);
        OzDSP.C2SNR(raw, snr, 1, 4, 1);           // mean 2.5, spread sqrt(5 / 5)
        Assert.Equal(new[] { -1.5f, -0.5f, 0.5f, 1.5f, 7.5f }, snr);
        OzDSP.C3(new float[] { 2, 3 }, 2, 4, pr, new[] { new ResolutionEx(1000, 7.5f), new ResolutionEx(2000, 7.5f) });
        Assert.Equal(new[] { 0.25f, 1.5f }, pr);  // 2 * 1000² / 2 / 4 / 1e6, 3 * 2000² / 2 / 4 / 1e6
        float ext, bs;
        OzDSP.C61(20, 90, 1013, 0, 1000, 266, out ext, out bs);
        Assert.Equal(1.978824e-4, ext, 1e-9);
        Assert.Equal(2.362047e-5, bs, 1e-10);
    }

    [Theory]
    [InlineData(3f, 310f)]    // bin 30 is the first past 100 m at or below SNRhd (bin 5 at 60 m is skipped)
    [InlineData(-5f, 1000f)]  // none qualifies: the whole range
    public void C2_FirstBinPast100mBelowThreshold_ElseWholeRange(float snrHd, float expected)
    {
        var raw = new float[100];
        for (int i = 0; i < 100; i++)
            raw[i] = i >= 50 ? (i % 2 == 0 ? 1 : -1) : (i < 30 && i != 5 ? 100 : 0);
        float rMax;
        OzDSP.C2(raw, raw, snrHd, new float[100], out rMax, 510, 1000, 10);
        Assert.Equal(expected, rMax);
    }

    [Fact]
    public void C0_UnequalLengths_LeavesResultAsGiven()
    {
        var marker = new float[] { 42 };
        var result = new ProcessResult { Oz = marker, RMax266 = 7 };
        OzDSP.C0(new float[10], new float[9], new float[10], Res, 100, 25, 25, 25, 0, 90, 20, 1013, false, 30, true,
            OzDataUnit.ug_m3, new OzComputeParam(), ref result);
        Assert.Same(marker, result.Oz);
        Assert.Equal(7, result.RMax266);
    }

    [Fact]
    public void C62_NaNRMax_LeavesOutputs()
    {
        float[] extM = { 1, 1 }, bsM = { 2, 2 }, extA = { 3, 3 }, extT = { 4, 4 };
        float aod;
        OzDSP.C62(new float[] { 1, 1 }, 266, 20, 1013, 0, 90, 50, out aod, extM, bsM, extA, extT, float.NaN,
            new[] { new ResolutionEx(7.5f, 7.5f), new ResolutionEx(15, 7.5f) });
        Assert.Equal(new[] { 1f, 1f, 2f, 2f, 3f, 3f, 4f, 4f }, extM.Concat(bsM).Concat(extA).Concat(extT));
    }

    [Fact]
    public void C62_WithNoBinUnderTheRatioCap_StartsAtRMax()
    {
        // Signal to molecular backscatter stays far above 10000 in every bin: the inversion starts at
        // rMax (15 km), with half the negative log slope of the signal there, not at the 10 km bin.
        var bins = Enumerable.Range(1, 20).Select(k => new ResolutionEx(k * 1000f, 1000f)).ToArray();
        var pr = Enumerable.Range(0, 20).Select(i => 100f * (float)Math.Exp(-0.1 * i)).ToArray();
        float[] extA = new float[20];
        float aod;
        OzDSP.C62(pr, 316, 20, 1013, 0, 90, 50, out aod, new float[20], new float[20], extA, new float[20], 15000, bins);
        Assert.Equal(0.5 * 0.1 / 1000, extA[14], 1e-8);
    }

    [Fact]
    public void C0_OffsetShiftsByOffsetOverResolutionBins()
    {
        var shifted = Run(new OzComputeParam { Offset = 100 }, false).CH266RawNoNoise;  // 100 / 7.5 = 13 bins
        var plain = Run(new OzComputeParam(), false).CH266RawNoNoise;
        Assert.Equal(new float[13], shifted.Take(13));
        Assert.Equal(plain.Take(1987), shifted.Skip(13));
    }

    [Fact]
    public void GetData_AveragesNativeBinsIntoIntervalBins()
    {
        float[] data = Enumerable.Range(0, 100).Select(i => (float)i).ToArray();
        ResolutionEx[] bins = null;
        float[] avg = RangeAvgHelper.GetData(data, Res, 300, 400, 30, ref bins);
        // (300, 330] holds bins 40..43 at 307.5 .. 330 m; the grid runs past rMax to the data's
        // end at 750 m, (720, 750] holding bins 96..99
        Assert.Equal(new[] { 41.5f, 45.5f, 49.5f }, avg.Take(3));
        Assert.Equal(15, avg.Length);
        Assert.Equal(97.5f, avg.Last());
        Assert.Equal(new[] { 318.75f, 348.75f, 378.75f }, bins.Take(3).Select(b => b.Height));
        Assert.Equal(738.75f, bins.Last().Height);
        Assert.All(bins, b => Assert.Equal(30f, b.Res));
    }

    [Fact]
    public void C0_ResampledCalibration_AlignsAndHasNoInfiniteBins()
    {
        // 3000 bins: the 15 m curves are resampled. Afterpulse k is the height (k + 1) * 15, so a
        // signal equal to the height leaves minus the background mean in every bin above 15 m.
        var p = new OzComputeParam();
        foreach (var c in new[] { p.Channel266, p.Channel289, p.Channel316 })
            c.Afterpulse = Enumerable.Range(1, 2000).Select(k => k * 15f).ToArray();
        var height = Enumerable.Range(1, 3000).Select(i => i * Res).ToArray();
        var corrected = Run(p, false, n: 3000, ch: height).CH266RawNoNoise;
        Assert.All(corrected, v => Assert.False(float.IsInfinity(v) || float.IsNaN(v)));
        Assert.All(corrected.Skip(1), v => Assert.Equal(-12997.5f, v, 0.05f));
    }
}
