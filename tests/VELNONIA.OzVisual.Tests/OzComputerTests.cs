using System;
using System.Linq;
using VELNONIA.OzAlgrithm;
using VELNONIA.OzData;
using Xunit;

namespace VELNONIA.OzVisual.Tests
{
    public class OzComputerTests
    {
        const float Interval = 150f;

        // J6: each product of the 289 channel against the retrieval steps called directly.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ChannelProductsFollowTheRetrievalSteps(bool rangeAvg)
        {
            OzRawData raw = Records.Make(new DateTime(2024, 1, 2, 3, 4, 5));
            OzComputeParam p = new OzComputeParam();
            OzChannelComputeParam c = p.Channel289;
            OzComputer computer = new OzComputer() { ComputeParam = p };

            float[] noise = new float[Records.Bins];
            OzDSP.C1(raw.CH289, noise, c.RoNMin, c.RoNMax, Records.Res);
            ResolutionEx[] bins = Records.NativeBins();
            float[] background = rangeAvg ? RangeAvgHelper.GetData(noise, Records.Res, p.RMin, p.RMax, Interval, ref bins) : noise;
            float[] pr2 = new float[background.Length];
            OzDSP.C3(background, 25f, 100, pr2, bins);
            float rMax, aod;
            OzDSP.C2(raw.CH289, noise, c.SNRhd, new float[Records.Bins], out rMax, c.RoNMin, c.RoNMax, Records.Res);
            float[] extM = new float[background.Length], bsM = new float[background.Length];
            float[] extA = new float[background.Length], extT = new float[background.Length];
            OzDSP.C62(pr2, 289f, raw.Temperature, raw.Baro, raw.Location.Altitude, 90f, c.Sa, out aod, extM, bsM, extA, extT, rMax, bins);
            float[] snr = new float[Records.Bins];
            OzDSP.C2SNR(raw.CH289, snr, c.RoNMin, c.RoNMax, Records.Res);

            ResolutionEx[] res = null;
            Check(background, bins, computer.ComputeRawByEaseNoise(raw, OzChannelType.VIS, rangeAvg, null, Interval, ref res), res);
            Check(pr2, bins, computer.ComputePR2(raw, OzChannelType.VIS, rangeAvg, null, Interval, ref res), res);
            Check(extA.Select(v => 1000 * v).ToArray(), bins, computer.ComputeExt(raw, OzChannelType.VIS, out aod, 0, rangeAvg, null, Interval, ref res), res);
            Check(extM.Select(v => 1000 * v).ToArray(), bins, computer.ComputeOzextM(raw, OzChannelType.VIS, out aod, 0, rangeAvg, null, Interval, ref res), res);
            Check(bsM.Select(v => 1000 * v).ToArray(), bins, computer.ComputeOzBsM(raw, OzChannelType.VIS, out aod, 0, rangeAvg, null, Interval, ref res), res);
            // SNR is never range-averaged.
            Check(snr, Records.NativeBins(), computer.ComputeSNR(raw, OzChannelType.VIS, rangeAvg, null, ref res), res);
        }

        // J6: ozone comes on the bins handed back, and in ppb as 22.4/48 of µg/m³.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OzoneMatchesItsHeightsAndUnit(bool rangeAvg)
        {
            OzRawData raw = Records.Make(new DateTime(2024, 1, 2, 3, 4, 5));
            OzComputer computer = new OzComputer() { ComputeParam = new OzComputeParam() };

            ResolutionEx[] res = null;
            float[] ug = computer.ComputeOz(raw, rangeAvg, null, OzDataUnit.ug_m3, ref res, Interval, true);
            Assert.Equal(rangeAvg ? 18 : Records.Bins, ug.Length);
            Assert.Equal(ug.Length, res.Length);
            float[] ppb = computer.ComputeOz(raw, rangeAvg, null, OzDataUnit.DU, ref res, Interval, true);
            Assert.Equal(ug.Select(v => 22.4f * v / 48.00f), ppb);
            Assert.Contains(ug, v => v != 0);
        }

        static void Check(float[] expected, ResolutionEx[] expectedBins, float[] actual, ResolutionEx[] actualBins)
        {
            Assert.Equal(actual.Length, actualBins.Length);
            Assert.Equal(expectedBins.Select(b => b.Height), actualBins.Select(b => b.Height));
            Assert.Equal(expected, actual);
        }
    }
}
