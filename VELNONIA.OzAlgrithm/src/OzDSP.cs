using System;
using System.Linq;
using DaldaRen.Tools;
using VELNONIA.OzData;
using MathNet.Numerics.LinearAlgebra.Single.Solvers;

namespace VELNONIA.OzAlgrithm
{
    /// <summary>
    /// Runs the three-wavelength ozone retrieval. C0 drives it: background removal (C1), overlap
    /// and afterpulse correction, range offset, usable range by SNR (C2), range-squared scaling
    /// (C3), molecular and aerosol extinction (C61/C62), then the ozone pairs (ComputeOz).
    /// </summary>
    public class OzDSP
    {
        public static float DFR = 20;
        #region no use
        public static void C0_0(float[] raw, int noFreq,float r)
        {
            for (int i = 0; i < raw.Length;i++ )
            {
                raw[i] = raw[i] /(1- DFR*0.15f*raw[i]/noFreq/r);
            }
        }
        #endregion
        #region no use
        public static void Dz_ch(float[] raw, float[] raw_ch, float r0, float r)
        {
            int noRaw = raw.Length;
            int nBin = (int)(r / r0) + 1;
            int nLine = (int)(noRaw / nBin)+1;
            for (int i = 1; i <= nLine; i++)
            {
                for (int j = 1; j <= nBin; j++)
                    raw_ch[i] += raw_ch[i] + raw[i * j];
            }
            for (int i = 1; i <= nLine; i++) // average
                raw_ch[i] = raw_ch[i] / nBin;
        }
        #endregion
        /// <summary>
        /// compute ozone concentration by 3 raw profiles of the same period 
        /// </summary>
        /// <param name="ch266"> the raw profiles of channel 266 serial number </param>
        /// <param name="ch289"> the raw profiles of channel 289 serial number </param>
        /// <param name="ch316"> the raw profiles of channel 316 serial number</param>
        /// <param name="resolution"> the resolution of resolution </param>
        /// <param name="freqNo"> frequency number </param>
        /// <param name="energy266"> the energy of laser light(266 nm) </param>
        /// <param name="energy289"> the energy of laser light(289 nm) </param>
        /// <param name="energy316"> the energy of laser light(316 nm) </param>
        /// <param name="altitude"> altitude of the place when staring detection </param>
        /// <param name="anglePitch"> pitch angle between horizontal and laser beam </param>
        /// <param name="temperature">  the temperature around the place when staring detection </param>
        /// <param name="pressure"> the atmosphere pressure around the place when staring detection </param>
        public static void C0(float[] ch266, float[] ch289, float[] ch316, float resolution, int freqNo,
                              float energy266, float energy289, float energy316,
                              float altitude, float anglePitch, float temperature, float pressure, bool useRangeAvg,
                              int rangeAvgInterval, bool correctData, OzDataUnit ozUnit, OzComputeParam param, ref ProcessResult processResult,
                              bool dignostic = false)
        {
            // On null, empty or unequal-length input it returns silently, so processResult keeps
            // whatever the caller put in it.
            if (ch266 == null || ch289 == null || ch316 == null || ch266.Length == 0 || ch289.Length == 0 || ch316.Length == 0 ||
                ch266.Length != ch289.Length || ch266.Length != ch316.Length || ch289.Length != ch316.Length)
            {
                return;
            }
            int count = ch266.Length;
            float[] ch266RawNoNoise = new float[count];
            float[] ch289RawNoNoise = new float[count];
            float[] ch316RawNoNoise = new float[count];
            float[] ch266ExtTotal = new float[count];
            float[] ch289ExtTotal = new float[count];
            float[] ch316ExtTotal = new float[count];
            float[] ch266ExtSum = new float[count];
            float[] ch289ExtSum = new float[count];
            float[] ch316ExtSum = new float[count];
            float[] ch266BsM = new float[count];
            float[] ch289BsM = new float[count];
            float[] ch316BsM = new float[count];
            float[] ch266ExtM = new float[count];
            float[] ch289ExtM = new float[count];
            float[] ch316ExtM = new float[count];
            float[] ch266snr = new float[count];
            float[] ch289snr = new float[count];
            float[] ch316snr = new float[count];
            float[] ch266InterpolatedOverlap, ch289InterpolatedOverlap, ch316InterpolatedOverlap;
            float[] ch266InterpolatedAfterpulse, ch289InterpolatedAfterpulse, ch316InterpolatedAfterpulse;
            float rMax266_AOD, rMax289_AOD, rMax316_AOD;
            // Bin i sits at height (i + 1) * resolution, so bin 0 is one resolution out, not zero.
            // With resolution 7.5 the heights are 7.5, 15, 22.5, ...
            ResolutionEx[] avgResolutions = new ResolutionEx[count];
            for (int i = 0; i < avgResolutions.Length; i++)
            {
                avgResolutions[i] = new ResolutionEx(((i + 1) * resolution), resolution);
            }
            // rawLen is fixed at 2000. When count is 2000 the calibration arrays are used as they
            // are and must already be count long. Otherwise they are resampled from their 15 m
            // grid to 30000 / resolution bins, which must be at least count.
            BuildInterpolatedOverlapAndAfterPulse(param.Channel266.Overlap, param.Channel289.Overlap,
                param.Channel316.Overlap, param.Channel266.Afterpulse, param.Channel289.Afterpulse,
                param.Channel316.Afterpulse, resolution, 2000, count, out ch266InterpolatedOverlap,
                out ch289InterpolatedOverlap, out ch316InterpolatedOverlap, out ch266InterpolatedAfterpulse,
                out ch289InterpolatedAfterpulse, out ch316InterpolatedAfterpulse);
            // Background is removed before the afterpulse is subtracted and before dividing by
            // overlap, so both corrections act on signal with the offset already gone.
            C1(ch266, ch266RawNoNoise,param.Channel266.RoNMin,param.Channel266.RoNMax,resolution);
            C1(ch289, ch289RawNoNoise,param.Channel289.RoNMin,param.Channel289.RoNMax,resolution);
            C1(ch316, ch316RawNoNoise,param.Channel316.RoNMin,param.Channel316.RoNMax,resolution);
            for (int i = 0; i < count; i++)
            {
                // A zero overlap value gives an infinite or NaN bin here, and it carries through
                // every later step.
                ch266ExtTotal[i] = (ch266RawNoNoise[i] - ch266InterpolatedAfterpulse[i]) / ch266InterpolatedOverlap[i];
                ch289ExtTotal[i] = (ch289RawNoNoise[i] - ch289InterpolatedAfterpulse[i]) / ch289InterpolatedOverlap[i];
                ch316ExtTotal[i] = (ch316RawNoNoise[i] - ch316InterpolatedAfterpulse[i]) / ch316InterpolatedOverlap[i];


            }
            // The offset in bins is Offset / resolution, truncated: Offset 100 with resolution 7.5
            // gives 13 bins.
            int rangeOffset = (int)(param.Offset / resolution);
            // A positive offset shifts data toward larger range and zero-fills the first bins. If
            // |rangeOffset| is not below the length, the result is null.
            ch266ExtTotal=TranslationArray(ch266ExtTotal, rangeOffset);
            ch289ExtTotal = TranslationArray(ch289ExtTotal, rangeOffset);
            ch316ExtTotal = TranslationArray(ch316ExtTotal, rangeOffset);

            // The SNR comes from the corrected, shifted profile, but the loop length comes from
            // the raw array. The two lengths match because of the guard above.
            C2(ch266, ch266ExtTotal, param.Channel266.SNRhd, ch266snr,out processResult.RMax266, param.Channel266.RoNMin,param.Channel266.RoNMax,resolution);
            C2(ch289, ch289ExtTotal, param.Channel289.SNRhd, ch289snr,out processResult.RMax289, param.Channel289.RoNMin,param.Channel289.RoNMax,resolution);
            C2(ch316, ch316ExtTotal, param.Channel316.SNRhd, ch316snr,out processResult.RMax316, param.Channel316.RoNMin,param.Channel316.RoNMax,resolution);
            // C3 writes into the caller-allocated processResult PR2 arrays, which must hold at
            // least count elements.
            C3(ch266ExtTotal, energy266, freqNo,processResult.CH266PR2,avgResolutions);
            C3(ch289ExtTotal, energy289, freqNo,processResult.CH289PR2,avgResolutions);
            C3(ch316ExtTotal, energy316, freqNo,processResult.CH316PR2,avgResolutions);
            // Each channel gets its own usable range (RMax266, RMax289, RMax316) as the far limit
            // of its aerosol inversion.
            C62(processResult.CH266PR2, 266, temperature, pressure, altitude, anglePitch, param.Channel266.Sa, out rMax266_AOD, ch266ExtM, ch266BsM, processResult.CH266EXTAero, ch266ExtSum, processResult.RMax266,avgResolutions);
            C62(processResult.CH289PR2, 289, temperature, pressure, altitude, anglePitch, param.Channel289.Sa, out rMax289_AOD, ch289ExtM, ch289BsM, processResult.CH289EXTAero, ch289ExtSum, processResult.RMax289,avgResolutions);
            C62(processResult.CH316PR2, 316, temperature, pressure, altitude, anglePitch, param.Channel316.Sa, out rMax316_AOD, ch316ExtM, ch316BsM, processResult.CH316EXTAero, ch316ExtSum, processResult.RMax316,avgResolutions);
            if (dignostic)
            {
                processResult.CH266Raw = ch266;
                processResult.CH289Raw = ch289;
                processResult.CH316Raw = ch316;
                processResult.CH266RawNoNoise = ch266ExtTotal;
                processResult.CH289RawNoNoise = ch289ExtTotal;
                processResult.CH316RawNoNoise = ch316ExtTotal;
                processResult.CH266SNR = ch266snr;
                processResult.CH289SNR = ch289snr;
                processResult.CH316SNR = ch316snr;
                // transform m to km 
                processResult.CH266EXTAtom = ch266ExtM.Select(e => e * 1000).ToArray();
                processResult.CH289EXTAtom = ch289ExtM.Select(e => e * 1000).ToArray();
                processResult.CH316EXTAtom = ch316ExtM.Select(e => e * 1000).ToArray();
                processResult.CH266BsMAtom = ch266BsM.Select(b => b * 1000).ToArray();
                processResult.CH289BsMAtom = ch289BsM.Select(b => b * 1000).ToArray();
                processResult.CH316BsMAtom = ch316BsM.Select(b => b * 1000).ToArray();
            }
            // Without range averaging, Oz stays on the native grid of count bins.
            if (!useRangeAvg)
            {
                processResult.Oz = new float[count];
                ComputeOz(processResult.CH316PR2, ch316BsM, ch316ExtM, processResult.CH316EXTAero,
                    processResult.CH266PR2, ch266BsM, ch266ExtM, processResult.CH266EXTAero,
                    processResult.CH289PR2, ch289BsM, ch289ExtM, processResult.CH289EXTAero,
                    param.RMin, param.RMax, processResult.RMax266, processResult.Oz, avgResolutions, correctData, correctData, correctData);
                processResult.Resolutions = avgResolutions.Select(r => r.Height).ToArray();
            }
            else
            {
                #region range average 
                float[] ch266RawNoNoise_filter = new float[count];
                float[] ch289RawNoNoise_filter = new float[count];
                float[] ch316RawNoNoise_filter = new float[count];

                ResolutionEx[] avgResolutions_filter = null;
                // A zero setting means "use the default": decomposition scale 5 and threshold 0.5.
                int n = param.DecScale == 0 ? 5: param.DecScale;
                float threshold = param.DenoiseFactor == 0? 0.5f: param.DenoiseFactor;
                OzDSP_Filter_Wavelet.C2_wavelet(ch266ExtTotal, ref ch266RawNoNoise_filter, n, threshold);
                // avgResolutions_filter is replaced on every GetData call. The grid from the 316
                // call is the one used for all three channels, so the three calls are expected to
                // give the same grid.
                float[] ch266Range_avg = RangeAvgHelper.GetData(ch266RawNoNoise_filter, resolution, param.RMin, param.RMax, rangeAvgInterval, ref avgResolutions_filter);
                OzDSP_Filter_Wavelet.C2_wavelet(ch289ExtTotal, ref ch289RawNoNoise_filter, n, threshold);
                float[] ch289Range_avg = RangeAvgHelper.GetData(ch289RawNoNoise_filter, resolution, param.RMin, param.RMax, rangeAvgInterval, ref avgResolutions_filter);
                OzDSP_Filter_Wavelet.C2_wavelet(ch316ExtTotal,ref ch316RawNoNoise_filter, n, threshold);
                float[] ch316Range_avg = RangeAvgHelper.GetData(ch316RawNoNoise_filter, resolution, param.RMin, param.RMax, rangeAvgInterval, ref avgResolutions_filter);

                // The averaged length is taken from the 266 channel, and the other two channels
                // are assumed to have the same length.
                int length = ch266Range_avg.Length;
                processResult.Oz = new float[length];
                processResult.Resolutions = new float[length];
                float[] ch266_pr2 = new float[length];
                float[] ch289_pr2 = new float[length];
                float[] ch316_pr2 = new float[length];
                float[] ch266_bsM = new float[length];
                float[] ch289_bsM = new float[length];
                float[] ch316_bsM = new float[length];
                float[] ch266_extM = new float[length];
                float[] ch289_extM = new float[length];
                float[] ch316_extM = new float[length];
                float[] ch266_extA = new float[length];
                float[] ch289_extA = new float[length];
                float[] ch316_extA = new float[length];
                float[] ch266_extT = new float[length];
                float[] ch289_extT = new float[length];
                float[] ch316_extT = new float[length];
                C3(ch266Range_avg, energy266, freqNo,ch266_pr2,avgResolutions_filter);
                C3(ch289Range_avg, energy289, freqNo,ch289_pr2,avgResolutions_filter);
                C3(ch316Range_avg, energy316, freqNo,ch316_pr2,avgResolutions_filter);
                // The usable ranges still come from the full-resolution SNR step, not from the
                // averaged profiles.
                C62(ch266_pr2, 266, temperature, pressure, altitude, anglePitch, param.Channel266.Sa, out rMax266_AOD, ch266_extM, ch266_bsM, ch266_extA, ch266_extT, processResult.RMax266,avgResolutions_filter);
                C62(ch289_pr2, 289, temperature, pressure, altitude, anglePitch, param.Channel289.Sa, out rMax289_AOD, ch289_extM, ch289_bsM, ch289_extA, ch289_extT, processResult.RMax289,avgResolutions_filter);
                C62(ch316_pr2, 316, temperature, pressure, altitude, anglePitch, param.Channel316.Sa, out rMax316_AOD, ch316_extM, ch316_bsM, ch316_extA, ch316_extT, processResult.RMax316,avgResolutions_filter);
                // Every output channel passes the one correctData flag to all three correction
                // switches.
                ComputeOz(ch316_pr2, ch316_bsM, ch316_extM, ch316_extA,
                    ch266_pr2, ch266_bsM, ch266_extM, ch266_extA,
                    ch289_pr2, ch289_bsM, ch289_extM, ch289_extA, param.RMin,
                    param.RMax, processResult.RMax266, processResult.Oz, avgResolutions_filter, correctData, correctData, correctData);
                processResult.Resolutions = avgResolutions_filter.Select(r => r.Height).ToArray();
                #endregion
            }
            for (int i = 0; i < count; i++)
            {
                // The aerosol extinction is handed out per km; it is scaled only after the ozone
                // step, which works per metre.
                processResult.CH266EXTAero[i] = 1000.0f * processResult.CH266EXTAero[i];
                processResult.CH289EXTAero[i] = 1000.0f * processResult.CH289EXTAero[i];
                processResult.CH316EXTAero[i] = 1000.0f * processResult.CH316EXTAero[i];

            }
            if (ozUnit == OzDataUnit.DU)
            {
                for (int i = 0; i < processResult.Oz.Length; i++)
                    processResult.Oz[i] = 22.4f * processResult.Oz[i] / 48.0f;
            }

        }

        /// <summary>
        ///  compute average value of the noRoMin - noRoMax part of raw and subtract it from raw, the remainder is stored in rawNoNoise
        /// </summary>
        /// <param name="raw">the raw data</param>
        /// <param name="rawNoNoise"> the result after process</param>
        /// <param name="rMn"> start range of the part used for the average</param>
        /// <param name="rMax"> end range of the part used for the average</param>
        /// <param name="r"> resolution  </param>
        public static void C1(float[] raw, float[] rawNoNoise, float rMn, float rMax, float r)
        {
            // Subtracts the mean of a far-range window, taken as background, from every bin. The
            // result can go negative.
            float meanValue = 0;
            float sum = 0;
            int noRaw = raw.Length;
            // Range is turned into a bin index with bin i at (i + 1) * r. For example, rMax 15000
            // with r 7.5 gives index 1999. rMax / r must not exceed raw.Length.
            int noRoMax = (int)(rMax / r) - 1;
            int noRoMin = (int)(rMn / r) - 1;
            for (int i = noRoMin; i <= noRoMax; i++)
            {
                sum = sum + raw[i];
            }
            // The window is inclusive at both ends. If rMax is below rMn, the divisor is zero or
            // negative.
            meanValue = sum / (noRoMax - noRoMin + 1);
            for (int i = 0; i < noRaw; i++)
                rawNoNoise[i] = raw[i] -meanValue;
        }
        /// <summary>
        ///    compute SNR of raw
        /// </summary>
        /// <param name="raw"> </param>
        /// <param name="snr"></param>
        /// <param name="rMin"></param>
        /// <param name="rMax"></param>
        /// <param name="r"></param>
        public static void C2SNR(float[] raw, float[] snr, float rMin, float rMax, float r)
        {
            float deviation = 0;
            float average = 0;
            float s = 0;
            // The mean and spread are summed over bins noRoMin to noRoMax inclusive, as in C1.
            int noRoMax = (int)(rMax / r) - 1;  // the num  to compute average
            int noRoMin = (int)(rMin / r) - 1;
            float no = noRoMax - noRoMin + 1;
            for (int i = noRoMin; i <= noRoMax; i++)  // compute average
                average += raw[i];
            average = average / no;
            for (int i = noRoMin; i <= noRoMax; i++) // compute S
                s += (raw[i] - average) * (raw[i] - average);
            // SNR is each bin's deviation from the window mean divided by this spread. If the
            // window is flat, the spread is zero and the SNR becomes infinite or NaN.
            deviation = (float)Math.Sqrt(s / (no + 1));
            for (int i = 0; i < raw.Length; i++) // compute SNR
                snr[i] = (raw[i] - average) / deviation;
        }
        /// <summary>
        ///  compute SNR of rawNoNoise and return as rMax the first range above 100 where SNR is not above SNRhd
        /// </summary>
        /// <param name="raw"> </param>
        /// <param name="rawNoNoise">raw data has no noise</param>
        /// <param name="SNRhd"> </param>
        /// <param name="SNR"> snr of rawNoNoise</param>
        /// <param name="rMax"> first range above 100 where SNR is not above SNRhd, or the whole range</param>
        /// <param name="rmin"> for compute snr</param>
        /// <param name="rmax"> for compute snr</param>
        /// <param name="r"> resolution </param>
        public static void C2(float[] raw, float[] rawNoNoise, float SNRhd, float[] SNR, out float rMax,float rmin,float rmax,float r)
        {
            // NaN marks "not found yet". Downstream, C62 treats a NaN rMax as "skip inversion".
            rMax = float.NaN;
            C2SNR(rawNoNoise, SNR, rmin, rmax, r);
            int noRaw = raw.Length;
            for (int i = 0; i < noRaw; i++)
            {
                if (SNR[i] <= SNRhd)
                {
                    // Bins at 100 m or closer are ignored, because near-range SNR can be low for
                    // reasons other than range. With r = 7.5 the first candidate is i = 13, at 105
                    // m.
                    if (r * (i + 1) > 100 && float.IsNaN(rMax))
                    {
                        rMax = r * (i + 1);
                        break;
                    }
                }
            }
            if(float.IsNaN(rMax))
                rMax = r * noRaw;
        }
        /// <summary>
        ///  transform raw to length square and frequency  no leverage
        /// </summary>
        /// <param name="rawNoNoise"></param>
        /// <param name="e"> energy </param>
        /// <param name="noFreq"> frequency number </param>
        /// <param name="pr"></param>
        /// <param name="resolutions"> resolutions </param>
        public static void C3(float[] rawNoNoise, float e, int noFreq, float[] pr, ResolutionEx[] resolutions)
        {
            int noRaw = rawNoNoise.Length;
            for (int i = 0; i < noRaw; i++)
            {
                float l = resolutions[i].Height;
                // Signal times height squared, per unit energy and per shot, scaled down by 1e6.
                // For example, 2 counts at 1000 m with e = 1 and 1 shot gives 2 × 1e6 / 1e6 = 2.
                pr[i] = rawNoNoise[i] * l * l / e / noFreq / 1000000;
            }
        }
        /// <summary>
        /// just use for overlap & afterpulse
        /// </summary>
        /// <param name="pr"></param>
        /// <param name="overlap"></param>
        /// <param name="afterpulse"></param>
        public static void C5(float[] pr, float[] overlap, float[] afterpulse)
        {
            for (int i = 0; i < pr.Length; i++)
                pr[i] = (pr[i] - afterpulse[i]) / overlap[i];
        }

        #region http://en.wikipedia.org/wiki/Scale_height#Concentrations_of_atmospheric_gases
        /// <summary>
        /// Assume in same condition, air paticle density and pressure ,temperature comply with ,this function compute the air diffusion coefficient by Empirical formula 
        /// </summary>
        /// <param name="temperature"> temperature of the process place </param>
        /// <param name="pitch"> pitch angle between laser beam and vertical ground</param>
        /// <param name="pressure"> air pressure of the process place </param>
        /// <param name="altitude"> altitude of the process place </param>
        /// <param name="R"> distance between specific r height and 0 </param>
        /// <param name="l"> laser frequency wavelength</param>
        /// <param name="ext"> temp variable for computing each part for Ozone concentration</param>
        /// <param name="bs"> scatter coefficient later to compute AOD</param>
        public static void C61(float temperature, float pitch, float pressure, float altitude, float R, float l, out float ext, out float bs)
        {
            // pitch is in degrees; r_const converts it to radians. Height is the vertical
            // component of the slant range plus the site altitude.
            float height = R * (float)Math.Sin(pitch * r_const) + altitude;
            float temperature0 = 0;
            float pressure0 = 0;
            // A barometric pressure profile scaled from the ground pressure by height.
            pressure0 = pressure * (float)Math.Pow(1 - height / 44331d, 5.26317);
            // Temperature falls by 6.5 per km up to 11 km, is held at the ground value minus 71.5
            // up to 20 km, then rises 1 per km.
            if (height < 11000)
                temperature0 = temperature - 0.65f * height/100;
            else if (height < 20000)
                temperature0 = temperature - 71.5f;
            else
                temperature0 = temperature - 71.5f + (height - 20000) / 1000;
            // l is in nm, so 1e7 / l is the wavenumber in cm^-1. The extinction scales with its
            // 4.017th power and with density, taken as pressure over temperature.
            ext = (float)(9.801 * Math.Pow(10, -23) * Math.Pow(Math.Pow(10, 7) / l, 4.017) * (273d / (273d + temperature0)) * (pressure0 / 1013));
            // C61_Const equals 3 / (8π), so bs is the molecular backscatter for that extinction.
            // C62_Const1 equals 8π / 3, its reciprocal.
            bs = ext * C61_Const;// 0.119366206f;
        }

        /// <summary>
        /// Splits extinction into molecular and aerosol parts. Starting from a reference bin noA,
        /// it runs a two-component inversion backward to bin 0 and forward to the bin nearest rMax.
        /// Sa is the aerosol extinction-to-backscatter ratio.
        /// </summary>
        public static void C62(float[] pr, float l, float temperature, float pressure, float altitude, float pitch, float Sa, out float AOD, float[] extM, float[] bsM, float[] extAerosol, float[] extTotal, float rMax, ResolutionEx[] resolutions)
        {
            float r;
            int noRaw = pr.Length;
            float a = 10000;
            float rA = float.MaxValue;
            AOD = 0;
            int noA = 0;
            // With no usable range, every output array keeps the values it came in with.
            if (float.IsNaN(rMax))
                return;
            for (int i = 0; i < noRaw; i++)  // [0,..,n-1]
            {
                r = resolutions[i].Height;
                C61(temperature, pitch, pressure, altitude, r, l, out extM[i], out bsM[i]);
                // a is the smallest ratio of signal to molecular backscatter, taken past 100 m and
                // over bins with signal above 0.5, and rA the height of its bin. If no bin
                // qualifies, a stays 10000 and rA float.MaxValue.
                if (r > 100 && pr[i] > 0.5f)
                {
                    float A = pr[i] / bsM[i];
                    if (A < a)
                    {
                        a = A;
                        rA = r;
                    }
                }
            }
            // The bin of the smallest ratio becomes the reference when it lies below rMax;
            // otherwise the bin nearest rMax is used. The last bin is never chosen by these scans.
            if (rA < rMax)
            {
                for (int j = 0; j < noRaw - 1; j++)
                {
                    if (resolutions[j].Height == rA)
                    {
                        noA = j;
                    }
                    else if (resolutions[j].Height < rA && rA < resolutions[j + 1].Height)
                    {
                        if (rA - resolutions[j].Height < resolutions[j + 1].Height - rA)
                        {
                            noA = j;
                        }
                        else
                        {
                            noA = j + 1;
                        }
                    }
                }
            }
            else
            {
                for (int j = 0; j < noRaw - 1; j++)
                {
                    if (resolutions[j].Height == rMax)
                        noA = j;
                    else if (resolutions[j].Height < rMax && rMax < resolutions[j + 1].Height)
                    {
                        if (rMax - resolutions[j].Height < resolutions[j + 1].Height - rMax)
                        {
                            noA = j;
                        }
                        else
                        {
                            noA = j + 1;
                        }
                    }
                }
            }
            // noA is kept at 1 or more so that noA - 1 is a valid index in the slope start below.
            if (noA == 0) noA = 1;
            int rEndIdx = 0;
            for (int j = 0; j < noRaw - 1; j++)
            {
                if (resolutions[j].Height == rMax)
                {
                    rEndIdx = j;
                }
                if (resolutions[j].Height < rMax && rMax < resolutions[j + 1].Height)
                {
                    if (rMax - resolutions[j].Height < resolutions[j + 1].Height - rMax)
                    {
                        rEndIdx = j;
                    }
                    else
                    {
                        rEndIdx = j + 1;
                    }
                }
            }
            double F = 0;
            // The start value is half the negative log slope of the signal between bins noA - 1
            // and noA. Abs guards the log against non-positive signal.
            extAerosol[noA] = (float)(-0.5 * (Math.Log(Math.Abs(pr[noA])) - Math.Log(Math.Abs(pr[noA - 1]))) / resolutions[noA].Res);
            // Backward step: each bin's aerosol extinction is derived from the bin above it, with
            // molecular transmission weighted by Sa - 8π/3.
            for (int i = noA; i > 0; i--)
            {
                F = (Sa - C62_Const1) * (bsM[i - 1] + bsM[i]) * resolutions[i].Res;
                extAerosol[i - 1] = pr[i - 1] * (float)Math.Exp(F) / (pr[i] / (extAerosol[i] + extM[i] * Sa * C61_Const) + (pr[i] + pr[i - 1] * (float)Math.Exp(F)) * resolutions[i].Res) - Sa * C61_Const * extM[i - 1];
                // The result is forced non-negative.
                extAerosol[i - 1] = Math.Abs(extAerosol[i - 1]);
            }
            // Forward step up to rEndIdx. If rEndIdx is not above noA, nothing past noA is filled.
            for (int i = noA; i < rEndIdx; i++)
            {
                F = (Sa - C62_Const1) * (bsM[i + 1] + bsM[i]) * resolutions[i].Res;
                extAerosol[i + 1] = pr[i + 1] * (float)Math.Exp(-1.0 * F) / (pr[i] / (extAerosol[i] + extM[i] * Sa * C61_Const) - (pr[i] + pr[i + 1] * (float)Math.Exp(-1.0 * F)) * resolutions[i + 1].Res) - Sa * C61_Const * extM[i + 1];
                extAerosol[i + 1] = Math.Abs(extAerosol[i + 1]);
            }
            for (int i = 0; i < extAerosol.Length; i++)
            {
                extTotal[i] = extAerosol[i] + extM[i];
            }
        }

        /// <summary>
        /// Ozone from one on/off wavelength pair over the bins nearest rMin to rMax. dO is the
        /// pair's differential absorption cross section.
        /// </summary>
        private static void ComputeOzPart(float lOn, float lOff, float[] prOn, float[] prOff, float[] extMOn,
            float[] extMOff, float[] extAOn, float[] extAOff, float[] bsMOn, float[] bsMOff, ResolutionEx[] resolutions,
            double dO, float rMin, float rMax, float[] Oz, bool correctOz = true)
        {
            int len = resolutions.Length;
            int rMinIdx = 0;
            int rMaxIdx = 0;
            // d2OO = 200 * dO, which is twice dO scaled by 100.
            double d2OO = Math.Pow(10.0, 2) * dO * 2;
            for (int i = 0; i < len - 1; i++)
            {
                if (resolutions[i].Height == rMin)
                {
                    rMinIdx = i;
                    break;
                }
                else if (resolutions[i].Height < rMin && rMin < resolutions[i + 1].Height)
                {
                    if (rMin - resolutions[i].Height < resolutions[i + 1].Height - rMin)
                    {
                        rMinIdx = i;
                    }
                    else
                    {
                        rMinIdx = i + 1;
                    }
                }
            }
            for (int i = 0; i < len - 1; i++)
            {
                if (resolutions[i].Height == rMax)
                {
                    rMaxIdx = i;
                    break;
                }
                if (resolutions[i].Height < rMax && rMax < resolutions[i + 1].Height)
                {
                    // On a tie this picks the lower bin, while the rMin search picks the upper
                    // one.
                    if (rMax - resolutions[i].Height <= resolutions[i + 1].Height - rMax)
                    {
                        rMaxIdx = i;
                    }
                    else
                    {
                        rMaxIdx = i + 1;
                    }
                }
            }

            // An rMax beyond the grid is clamped to the last bin.
            if (rMax > resolutions[len - 1].Height)
            {
                rMaxIdx = len - 1;
            }
            // a is lOff / lOn.
            float a = (float)Math.Pow(lOn / lOff, -1);
            rMinIdx = rMinIdx < 0 ? 0 : rMinIdx;
            rMaxIdx = rMaxIdx > prOn.Length - 1 ? prOn.Length - 1 : rMaxIdx;
            // Bins below rMinIdx, and rMaxIdx itself, are left as they were: zero in a fresh
            // array.
            for (int i = rMinIdx; i < rMaxIdx; i++)
            {
                // The main term is the range derivative of the log ratio of on and off signals.
                // Only prOn[i + 1] is taken as Abs, so other sign mixes give NaN.
                double log1 = -1.0 * Math.Log((Math.Abs(prOn[i + 1]) * prOff[i] / prOff[i + 1] / prOn[i])) / (d2OO * resolutions[i + 1].Res);
                // log2 corrects for the change in molecular backscatter ratio between adjacent
                // bins.
                double log2 = Math.Log((bsMOn[i + 1] * bsMOff[i] / bsMOn[i] / bsMOff[i + 1])) / (d2OO * resolutions[i + 1].Res);
                double bsA = (extAOff[i] * a - extAOff[i]) / dO;
                double bsM = (extMOn[i] - extMOff[i]) / dO;
                bsA /= 100.0;
                bsM /= 100.0;
                if (correctOz)
                    Oz[i] = (float)((log1 + 1.0e-7 * log2 - bsA - bsM) * 7.9734 * Math.Pow(10, -11));
                else
                    Oz[i] = (float)((log1) * 7.9734 * Math.Pow(10, -11));
            }
        }
        /// <summary>
        /// Combines two pairs. 266/316 covers rangeMin to rMax266, and 289/316 covers rMax266 to
        /// rangeMax. dO266_289 is not used here.
        /// </summary>
        public static void ComputeOz(float[] pr316, float[] bsM316, float[] extM316, float[] extA316,
            float[] pr266, float[] bsM266, float[] extM266, float[] extA266,
            float[] pr289, float[] bsM289, float[] extM289, float[] extA289, float rangeMin, float rangeMax,
            float rMax266, float[] Oz, ResolutionEx[] avgResolutions, bool correctOz266 = true, bool correctOz289 = true, bool correctOz266_289 = true)
        {
            int len = pr316.Length;
            float[] Oz266_316 = new float[len];
            float[] Oz289_316 = new float[len];
            float[] Oz266_289 = new float[len];
            ComputeOzPart(266, 316, pr266, pr316, extM266, extM316, extA266, extA316,
                bsM266, bsM316, avgResolutions, dO266_316, rangeMin, rMax266, Oz266_316, correctOz266);
            ComputeOzPart(289, 316, pr289, pr316, extM289, extM316, extA289, extA316, bsM289
                , bsM316, avgResolutions, dO289_316, rMax266, rangeMax, Oz289_316, correctOz289);
            for (int i = 0; i < len; i++)
            {
                // A NaN in one pair falls back to the other. Each pair holds 0 outside its span, so
                // a bin keeps the 266/316 value inside that span and the 289/316 value elsewhere.
                if (float.IsNaN(Oz266_316[i]) || float.IsNaN(Oz289_316[i]))
                    Oz[i] = float.IsNaN(Oz266_316[i]) ? Oz289_316[i] : Oz266_316[i];
                else
                    Oz[i] = Oz266_316[i] != 0 ? Oz266_316[i] : Oz289_316[i];
            }
        }
        private static double dO266_316 = 944 * Math.Pow(10.0, -20);
        private static double dO289_316 = 159.5 * Math.Pow(10.0, -20);
        private static double dO266_289 = 784.5 * Math.Pow(10.0, -20);
        private static float C61_Const = 0.119366206f;
        private static float C62_Const0 = (float)Math.Pow(10.0, -7);
        private static float C62_Const1 = 8.377581f;
        private static float r_const = 0.017453292f;

        /// <summary>
        /// overlap & afterPulse data after interpolation is not the same interval as 
        /// original raw data this function build overlap & afterPulse data that same
        /// interval as raw data designated by param targetLen
        /// </summary>
        private static void BuildInterpolatedOverlapAndAfterPulse(float[] overlap266,
            float[] overlap289, float[] overlap316, float[] afterPulse266, float[] afterPulse289,
            float[] afterPulse316, float resolution, int rawLen, int targetLen,
            out float[] interpolatedOverlap266, out float[] interpolatedOverlap289, 
            out float[] interpolatedOverlap316, out float[] interpolatedAfterPulse266, 
            out float[] interpolatedAfterPulse289, out float[] interpolatedAfterPulse316) 
        {
            // if not equal we must interpolate
            if (rawLen == targetLen)
            {
                interpolatedOverlap266 = overlap266;
                interpolatedOverlap289 = overlap289;
                interpolatedOverlap316 = overlap316;
                interpolatedAfterPulse266 = afterPulse266;
                interpolatedAfterPulse289 = afterPulse289;
                interpolatedAfterPulse316 = afterPulse316;
                return;
            }
            // The resampled length comes from a 30 km span. For example, resolution 7.5 gives 4000
            // bins, independent of targetLen.
            int count =(int)(30000f / resolution);
            interpolatedOverlap266 = new float[count];
            interpolatedOverlap289 = new float[count];
            interpolatedOverlap316 = new float[count];
            interpolatedAfterPulse266 = new float[count];
            interpolatedAfterPulse289 = new float[count];
            interpolatedAfterPulse316 = new float[count];            
            for (int i = 0; i < count; i++)
            {
                interpolatedOverlap266[i] = 1.0f;
                interpolatedOverlap289[i] = 1.0f;
                interpolatedOverlap316[i] = 1.0f;
                interpolatedAfterPulse266[i] = 0.0f;
                interpolatedAfterPulse289[i] = 0.0f;
                interpolatedAfterPulse316[i] = 0.0f;

                float att = (i + 1) * resolution;
                // Heights below 15 m keep overlap 1 and afterpulse 0.
                if (att < 15) continue;
                // directly get correct value
                if (att % 15 == 0)
                {
                    // On an exact 15 m grid point, the calibration value at index att / 15 - 1 is
                    // used (index k holds the value at (k + 1) * 15 m).
                    int pos = (int)(att / 15.0f) - 1;
                    interpolatedOverlap266[i] = overlap266[pos];
                    interpolatedOverlap289[i] = overlap289[pos];
                    interpolatedOverlap316[i] = overlap316[pos];
                    interpolatedAfterPulse266[i] = afterPulse266[pos];
                    interpolatedAfterPulse289[i] = afterPulse289[pos];
                    interpolatedAfterPulse316[i] = afterPulse316[pos];
                    continue;
                }
                else
                {
                    float lastRangeKey = att - att % 15;
                    // Between grid points, the interpolation runs from index att / 15 - 1 to the
                    // next one, with the fraction measured from the lower 15 m multiple.
                    int idx = (int)(lastRangeKey / 15) - 1;
                    interpolatedOverlap266[i] = GetInterpolationByResolution15(lastRangeKey, overlap266[idx],
                        overlap266[idx + 1], att);
                    interpolatedOverlap289[i] = GetInterpolationByResolution15(lastRangeKey, overlap289[idx],
                        overlap289[idx + 1], att);
                    interpolatedOverlap316[i] = GetInterpolationByResolution15(lastRangeKey, overlap316[idx],
                        overlap316[idx + 1], att);
                    interpolatedAfterPulse266[i] = GetInterpolationByResolution15(lastRangeKey, afterPulse266[idx],
                        afterPulse266[idx + 1], att);
                    interpolatedAfterPulse289[i] = GetInterpolationByResolution15(lastRangeKey, afterPulse289[idx],
                        afterPulse289[idx + 1], att);
                    interpolatedAfterPulse316[i] = GetInterpolationByResolution15(lastRangeKey, afterPulse316[idx],
                        afterPulse316[idx + 1], att);
                }
            
            }
        }

        private static float GetInterpolationByResolution15(float x0, float value0, float value1, float pos)
        {
            // Linear interpolation with a fixed spacing of 15.
            return value0 + (value1 - value0) / 15.0f * (pos - x0);
        }
        #endregion
        /// <summary>
        /// move buffered data index left or right for idx count
        /// </summary>
        /// <param name="orign"></param>
        /// <param name="idx"></param>
        /// <returns></returns>
        private static float[] TranslationArray(float[] orign, int idx)
        {
            float[] retVal = null;
            // Returns null when the array is null or the shift is not smaller than its length. The
            // caller assigns the result back without checking.
            if (orign != null && orign.Length > Math.Abs(idx))
            {
                retVal = new float[orign.Length];
                Helper.Init(retVal, 0.0f);
                if (idx > 0)
                {
                    // A positive idx moves values to higher indices. The first idx entries keep
                    // the initial 0.
                    for (int i = idx; i < orign.Length; i++)
                        retVal[i] = orign[i - idx];
                }
                else
                {
                    // A negative idx moves values to lower indices, and the last |idx| entries
                    // stay 0.
                    for (int i = 0; i < orign.Length - Math.Abs(idx); i ++)
                    {
                        retVal[i] = orign[i + Math.Abs(idx)];
                    }
                }
            }
            return retVal;
        }
    }
}
