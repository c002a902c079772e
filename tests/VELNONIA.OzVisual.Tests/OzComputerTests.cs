/*
 * Checks OzComputer's products against synthetic records from Records, each theory run with and
 * without range averaging. One builds a record from C61's own clear atmosphere plus an aerosol
 * layer and compares the 316 channel's products bin by bin; the other checks the ozone bin count
 * and unit ratio. Every compute call shares one ResolutionEx array by ref, whose heights index the
 * results.
 */
using System;
using System.Linq;
using VELNONIA.OzAlgrithm;
using VELNONIA.OzData;
using Xunit;

namespace VELNONIA.OzVisual.Tests
{
    public class OzComputerTests
    {
        /// <summary>
        /// Bin width in metres passed to every compute call; the 600 m cutoff below depends on it.
        /// </summary>
        const float Interval = 150f;

        // The 316 channel's products against the atmosphere that built the record: the
        // aerosol layer, C61's molecular values, and PR2 as signal times r² over 25 and 100 shots.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ChannelProductsMatchTheAtmosphere(bool rangeAvg)
        {
            OzRawData raw = Records.Atmosphere(new DateTime(2024, 1, 2, 3, 4, 5));
            OzComputer computer = new OzComputer() { ComputeParam = new OzComputeParam() };

            // Starts null; the calls fill it, and its length must match every product's.
            ResolutionEx[] res = null;
            // Overwritten by each call and never checked.
            float aod;
            float[] ext = computer.ComputeExt(raw, OzChannelType.UV, out aod, 0, rangeAvg, null, Interval, ref res);
            float[] extM = computer.ComputeOzextM(raw, OzChannelType.UV, out aod, 0, rangeAvg, null, Interval, ref res);
            float[] bsM = computer.ComputeOzBsM(raw, OzChannelType.UV, out aod, 0, rangeAvg, null, Interval, ref res);
            float[] pr2 = computer.ComputePR2(raw, OzChannelType.UV, rangeAvg, null, Interval, ref res);
            Assert.Equal(pr2.Length, res.Length);
            // From 600 m on, the 150 m bins' mean of 1/r² stays within 2 % of 1/r² at their height.
            for (int i = 0; i < res.Length && res[i].Height < 2000; i++)
            {
                float r = res[i].Height, e, b;
                if (r < 600)
                    continue;
                OzDSP.C61(20, 90, 1013, 0, r, 316, out e, out b);
                // The factor 1000 turns C61's per-metre values into per-kilometre ones.
                Assert.Equal(1000 * e, extM[i], 1e-7);
                Assert.Equal(1000 * b, bsM[i], 1e-8);
                Assert.Equal(1000 * Records.Aerosol(r), ext[i], 0.006);
                // Sums molecular plus aerosol extinction in 7.5 m steps up to r, e.g. 80 steps at
                // 600 m; ozone is left out because the 316 channel has zero cross-section.
                double tau = Enumerable.Range(1, (int)(r / Records.Res)).Sum(k => Records.Res * (Molecular(k * Records.Res) + Records.Aerosol(k * Records.Res)));
                Assert.InRange(pr2[i] / (5e15 * (b + Records.Aerosol(r) / 50) * Math.Exp(-2 * tau) / 2500 / 1e6), 0.98, 1.02);
            }
        }

        /// <summary>
        /// Same C61 arguments as Records uses, so τ matches the record's own.
        /// </summary>
        static double Molecular(float r)
        {
            float e, b;
            OzDSP.C61(20, 90, 1013, 0, r, 316, out e, out b);
            return e;
        }

        // Ozone comes on the bins handed back, and in ppb as 22.4/48 of µg/m³.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OzoneMatchesItsHeightsAndUnit(bool rangeAvg)
        {
            OzRawData raw = Records.Make(new DateTime(2024, 1, 2, 3, 4, 5));
            OzComputer computer = new OzComputer() { ComputeParam = new OzComputeParam() };

            ResolutionEx[] res = null;
            float[] ug = computer.ComputeOz(raw, rangeAvg, null, OzDataUnit.ug_m3, ref res, Interval, true);
            // 98 averaged bins, or all 2000 native ones.
            Assert.Equal(rangeAvg ? 98 : Records.Bins, ug.Length);
            Assert.Equal(ug.Length, res.Length);
            float[] ppb = computer.ComputeOz(raw, rangeAvg, null, OzDataUnit.DU, ref res, Interval, true);
            // So 48 µg/m³ gives 22.4.
            Assert.Equal(ug.Select(v => 22.4f * v / 48.00f), ppb);
            // Keeps an all-zero result from passing the ratio check trivially.
            Assert.Contains(ug, v => v != 0);
        }

    }
}
