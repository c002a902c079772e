/*
 * OzComputer turns one OzRawData record into per-range profiles for three channels (CH266, CH289
 * and CH316), using the channel settings and range limits held in ComputeParam. Most methods
 * follow the same path. They pick a channel array and its RoNMin/RoNMax, run OzDSP.C1 on it,
 * optionally pass the result through RangeAvgHelper.GetData, and then hand it, with a matching
 * ResolutionEx array, to further OzDSP steps. The ref resolution parameter is shared with the
 * caller: most methods rebuild it per raw bin when averaging is off and otherwise pass it through
 * GetData, and later steps consume whatever it holds afterwards. ComputeSNR skips C1 and GetData,
 * ComputeOz merges all three channels into one profile, and the other methods return a
 * single-channel array.
 */
using System.Data.SqlServerCe;
using System.Windows;

using VELNONIA.OzData;
using VELNONIA.OzAlgrithm;

namespace VELNONIA.OzVisual
{
    /// <summary>
    /// Holds no state besides ComputeParam, so each result depends only on the arguments and that
    /// object; ComputeParam must be set before any Compute method runs, because every method reads
    /// channel settings from it.
    /// </summary>
    public class OzComputer
    {
        /// <summary>
        /// 计算参数
        /// </summary>
        public OzComputeParam ComputeParam { get; set; }

        /// <summary>
        /// 计算Raw平均后的光子数
        /// </summary>
        /// <param name="rawData">原始数据</param>
        /// <param name="channel">通道</param>
        /// <param name="useRangeAvg">是否使用距离加权平均</param>
        /// <param name="ranges">距离加权平均的参数</param>
        /// <param name="RangeAverageInterval">平均数据点间衔</param>
        /// <param name="resolutions">加权平均后的分辨率</param>
        public float[] ComputeRawByEaseNoise(OzRawData rawData, OzChannelType channel, bool useRangeAvg, RangeAvgItem[] ranges, float RangeAverageInterval, ref ResolutionEx[] resolutions)
        {
            // N1 ends up referring to the selected raw channel array itself, while Noise1 is a new
            // buffer; with useRangeAvg false the returned array is that buffer, and with it true
            // it is GetData's result.
            float[] N1 = null; float[] Noise1 = null;
            float RoNMin = float.NaN; float RoNMax = float.NaN;
            // rawData and rawData.CH266 must be non-null here, because CH266.Length is read before
            // the null check below; CH266 sizes the per-bin resolution arrays whichever channel is
            // selected.
            var resolutionExAll = new ResolutionEx[rawData.CH266.Length];
            // The caller's resolutions array is replaced only when averaging is off, with one
            // entry per raw bin; when averaging is on, the caller's array goes into GetData by ref
            // instead.
            if (rawData != null && rawData.CH266 != null && !useRangeAvg)
            {
                resolutions = new VELNONIA.OzData.ResolutionEx[rawData.CH266.Length];
                for (int i = 0; i < resolutions.Length; i++)
                {
                    // Entry i gets (i + 1) * Resolution and Resolution, so the first value starts
                    // one step out rather than at zero; with Resolution 7.5 the entries are (7.5,
                    // 7.5), (15, 7.5), (22.5, 7.5) and so on.
                    resolutions[i] = new ResolutionEx((i + 1) * rawData.Resolution, rawData.Resolution);
                }
            }
            // resolutionExAll always holds the plain per-bin layout, whatever useRangeAvg is and
            // whatever the caller passed in.
            for (int i = 0; i < rawData.CH266.Length; i++)
            {
                resolutionExAll[i] = new ResolutionEx((i + 1) * rawData.Resolution, rawData.Resolution);
            }
            // IR reads Channel266 and CH266, VIS reads Channel289 and CH289, and UV reads
            // Channel316 and CH316; any other value leaves N1 null, so N1.Length below throws
            // NullReferenceException.
            switch (channel)
            {
                case OzChannelType.IR:
                    RoNMin = ComputeParam.Channel266.RoNMin;
                    RoNMax = ComputeParam.Channel266.RoNMax;
                    N1 = rawData.CH266;
                    break;
                case OzChannelType.VIS:
                    RoNMin = ComputeParam.Channel289.RoNMin;
                    RoNMax = ComputeParam.Channel289.RoNMax;
                    N1 = rawData.CH289;
                    break;
                case OzChannelType.UV:
                    RoNMin = ComputeParam.Channel316.RoNMin;
                    RoNMax = ComputeParam.Channel316.RoNMax;
                    N1 = rawData.CH316;
                    break;
            }
            Noise1 = new float[N1.Length];
            // C1 receives the raw counts, an output buffer of the same length, the channel's
            // RoNMin/RoNMax pair and the raw resolution; whatever it leaves in Noise1 is the input
            // to every later step.
            OzDSP.C1(N1, Noise1, RoNMin, RoNMax, rawData.Resolution);
            float[] preCoreData;
            // GetData receives the C1 output at raw resolution, ComputeParam.RMin and RMax and
            // RangeAverageInterval, and it can replace resolutions through the ref, so the
            // returned array and resolutions belong together.
            if (useRangeAvg)
                preCoreData = RangeAvgHelper.GetData(Noise1, rawData.Resolution, ComputeParam.RMin, ComputeParam.RMax, RangeAverageInterval, ref resolutions);
            else
                preCoreData = Noise1;

            return preCoreData;
        }

        /// <summary>
        /// Runs the same channel selection, C1 step and optional GetData step as
        /// ComputeRawByEaseNoise, then passes that profile through OzDSP.C3 into a new array and
        /// returns it.
        /// </summary>
        public float[] ComputePR2(OzRawData rawData, OzChannelType channel, bool useRangeAvg, RangeAvgItem[] ranges, float RangeAverageInterval, ref ResolutionEx[] resolutions)
        {
            float[] N1 = null; float[] Noise1 = null;
            float RoNMin = float.NaN; float RoNMax = float.NaN;
            var resolutionExAll = new ResolutionEx[rawData.CH266.Length];
            if (rawData != null && rawData.CH266 != null && !useRangeAvg)
            {
                resolutions = new VELNONIA.OzData.ResolutionEx[rawData.CH266.Length];
                for (int i = 0; i < resolutions.Length; i++)
                {
                    resolutions[i] = new ResolutionEx((i + 1) * rawData.Resolution, rawData.Resolution);
                }
            }
            for (int i = 0; i < rawData.CH266.Length; i++)
            {
                resolutionExAll[i] = new ResolutionEx((i + 1) * rawData.Resolution, rawData.Resolution);
            }
            switch (channel)
            {
                case OzChannelType.IR:
                    RoNMin = ComputeParam.Channel266.RoNMin;
                    RoNMax = ComputeParam.Channel266.RoNMax;
                    N1 = rawData.CH266;
                    break;
                case OzChannelType.VIS:
                    RoNMin = ComputeParam.Channel289.RoNMin;
                    RoNMax = ComputeParam.Channel289.RoNMax;
                    N1 = rawData.CH289;
                    break;
                case OzChannelType.UV:
                    RoNMin = ComputeParam.Channel316.RoNMin;
                    RoNMax = ComputeParam.Channel316.RoNMax;
                    N1 = rawData.CH316;
                    break;
            }
            Noise1 = new float[N1.Length];
            float[] PR2_Height_range_Mean = new float[N1.Length];
            OzDSP.C1(N1, Noise1, RoNMin, RoNMax, rawData.Resolution);
            float[] preCoreData;
            if (useRangeAvg)
                preCoreData = RangeAvgHelper.GetData(Noise1, rawData.Resolution, ComputeParam.RMin, ComputeParam.RMax, RangeAverageInterval, ref resolutions);
            else
                preCoreData = Noise1;
            // PR2 is sized from preCoreData rather than from the raw channel, so it follows
            // GetData's output length when averaging is on.
            float[] PR2 = new float[preCoreData.Length];
            // The resolution array given to C3 follows the data path: after averaging it is the
            // array GetData left in resolutions, otherwise it is resolutionExAll, which holds the
            // same per-bin values the non-averaging branch wrote into resolutions.
            if (useRangeAvg)
                OzDSP.C3(preCoreData, 25f, 100, PR2, resolutions);
            else
                OzDSP.C3(preCoreData, 25f, 100, PR2, resolutionExAll);
            return PR2;
        }

        /// <summary>
        /// Takes no averaging interval and calls neither C1 nor GetData; the raw channel goes
        /// straight to OzDSP.C2SNR, so the returned array always has the raw channel length, even
        /// when useRangeAvg is true.
        /// </summary>
        public float[] ComputeSNR(OzRawData rawData, OzChannelType channel, bool useRangeAvg, RangeAvgItem[] ranges, ref ResolutionEx[] resolutions)
        {
            float[] N1 = null; float[] Snr = null;
            float RoNMin = float.NaN; float RoNMax = float.NaN; float SNRhd = float.NaN;
            var resolutionExAll = new ResolutionEx[rawData.CH266.Length];
            // Here resolutions is rebuilt per raw bin whenever rawData and CH266 exist, regardless
            // of useRangeAvg, so a caller always gets the raw per-bin layout back through the ref.
            if (rawData != null && rawData.CH266 != null)
            {
                resolutions = new VELNONIA.OzData.ResolutionEx[rawData.CH266.Length];
                for (int i = 0; i < resolutions.Length; i++)
                {
                    resolutions[i] = new ResolutionEx((i + 1) * rawData.Resolution, rawData.Resolution);
                }
            }
            for (int i = 0; i < rawData.CH266.Length; i++)
            {
                resolutionExAll[i] = new ResolutionEx((i + 1) * rawData.Resolution, rawData.Resolution);
            }
            // Same channel mapping as the other methods; a value outside the three cases leaves N1
            // null, and the allocation below then throws.
            switch (channel)
            {
                case OzChannelType.IR:
                    RoNMin = ComputeParam.Channel266.RoNMin;
                    RoNMax = ComputeParam.Channel266.RoNMax;
                    SNRhd = ComputeParam.Channel266.SNRhd;
                    N1 = rawData.CH266;
                    break;
                case OzChannelType.VIS:
                    RoNMin = ComputeParam.Channel289.RoNMin;
                    RoNMax = ComputeParam.Channel289.RoNMax;
                    SNRhd = ComputeParam.Channel289.SNRhd;
                    N1 = rawData.CH289;
                    break;
                case OzChannelType.UV:
                    RoNMin = ComputeParam.Channel316.RoNMin;
                    RoNMax = ComputeParam.Channel316.RoNMax;
                    SNRhd = ComputeParam.Channel316.SNRhd;
                    N1 = rawData.CH316;
                    break;
            }
            float[] Noise1 = new float[N1.Length];
            // Snr is sized to the selected raw channel and is the buffer C2SNR writes into.
            Snr = new float[N1.Length];
            // Only the Snr array is returned, and RoNMin and RoNMax select the range C2SNR uses.
            OzDSP.C2SNR(N1, Snr, RoNMin, RoNMax, rawData.Resolution);
            return Snr;
        }

        /// <summary>
        /// Returns the Etaz buffer filled by OzDSP.C62, scaled by 1000, and reports C62's AOD
        /// through the out parameter. The caller's rMax does not reach C62, because C2's out value
        /// overwrites it first.
        /// </summary>
        public float[] ComputeExt(OzRawData rawData, OzChannelType channel, out float AOD, float rMax, bool useRangeAvg, RangeAvgItem[] ranges, float RangeAverageInterval, ref ResolutionEx[] resolutions)
        {
            float[] N1 = null;
            float RoNMin = float.NaN; float RoNMax = float.NaN; float SNRhd = float.NaN;
            float[] Overlap = null; float[] Afterpulse = null; float Energy = float.NaN; float Wo = float.NaN; float Sa = float.NaN;
            var resolutionExAll = new ResolutionEx[rawData.CH266.Length];
            if (rawData != null && rawData.CH266 != null && !useRangeAvg)
            {
                resolutions = new VELNONIA.OzData.ResolutionEx[rawData.CH266.Length];
                for (int i = 0; i < resolutions.Length; i++)
                {
                    resolutions[i] = new ResolutionEx((i + 1) * rawData.Resolution, rawData.Resolution);
                }
            }
            for (int i = 0; i < rawData.CH266.Length; i++)
            {
                resolutionExAll[i] = new ResolutionEx((i + 1) * rawData.Resolution, rawData.Resolution);
            }
            // Besides the RoN limits, each case fixes the Wo value passed to C62 (266, 289 or 316,
            // matching the channel array) and takes Sa from the same channel's settings.
            switch (channel)
            {
                case OzChannelType.IR:
                    RoNMin = ComputeParam.Channel266.RoNMin;
                    RoNMax = ComputeParam.Channel266.RoNMax;
                    SNRhd = ComputeParam.Channel266.SNRhd;
                    Overlap = ComputeParam.Channel266.Overlap;
                    Afterpulse = ComputeParam.Channel266.Afterpulse;
                    Energy = rawData.Energy266;
                    Wo = 266.0f;
                    Sa = ComputeParam.Channel266.Sa;
                    N1 = rawData.CH266;
                    break;
                case OzChannelType.VIS:
                    RoNMin = ComputeParam.Channel289.RoNMin;
                    RoNMax = ComputeParam.Channel289.RoNMax;
                    SNRhd = ComputeParam.Channel289.SNRhd;
                    Overlap = ComputeParam.Channel289.Overlap;
                    Afterpulse = ComputeParam.Channel289.Afterpulse;
                    Energy = rawData.Energy289;
                    Wo = 289.0f;
                    Sa = ComputeParam.Channel289.Sa;
                    N1 = rawData.CH289;
                    break;
                case OzChannelType.UV:
                    RoNMin = ComputeParam.Channel316.RoNMin;
                    RoNMax = ComputeParam.Channel316.RoNMax;
                    SNRhd = ComputeParam.Channel316.SNRhd;
                    Overlap = ComputeParam.Channel316.Overlap;
                    Afterpulse = ComputeParam.Channel316.Afterpulse;
                    Energy = rawData.Energy316;
                    Wo = 316.0f;
                    Sa = ComputeParam.Channel316.Sa;
                    N1 = rawData.CH316;
                    break;
            }
            float[] Noise = new float[N1.Length];
            float[] clearNoise = null;
            // The C1 output Noise is used twice below: as clearNoise (averaged or not) for C3, and
            // in its unaveraged form as C2's second argument.
            OzDSP.C1(N1, Noise, RoNMin, RoNMax, rawData.Resolution);
            // With averaging on, clearNoise takes GetData's length and resolutions becomes the
            // array GetData leaves; without it, clearNoise is the same array as Noise.
            if (useRangeAvg)
                clearNoise = RangeAvgHelper.GetData(Noise, rawData.Resolution, ComputeParam.RMin, ComputeParam.RMax, RangeAverageInterval, ref resolutions);
            else
                clearNoise = Noise;

            //ChN | 距离正则化后的数据
            float[] ChN = new float[clearNoise.Length];
            float[] FilterData = new float[N1.Length];
            #region
            // F1, F2, Etaz and Btaz are output buffers for C62 and are sized from clearNoise, so
            // they follow the averaged length and not the raw one.
            float[] F1 = new float[clearNoise.Length];
            float[] F2 = new float[clearNoise.Length];
            //Etaz| 消光系数
            float[] Etaz = new float[clearNoise.Length];
            //Btaz| 后向散射系数
            float[] Btaz = new float[clearNoise.Length];

            #endregion

            // C2 works on the raw N1 and the unaveraged Noise at raw resolution even when
            // averaging is on. It must run before C62, because its out value replaces the rMax
            // parameter and is what C62 receives.
            OzDSP.C2(N1, Noise, SNRhd, FilterData, out rMax, RoNMin, RoNMax, rawData.Resolution);
            // C3 must come before C62 because its output ChN is C62's first input; resolutions
            // here is the array from the per-bin rebuild or from GetData.
            OzDSP.C3(clearNoise, 25f, 100, ChN, resolutions);
            // C62 also receives rawData's Temperature and Baro, the Location altitude (0 when
            // Location is null), the fixed 90f, the channel's Sa and the resolution array, and it
            // fills F1, F2, Etaz, Btaz and AOD.
            OzDSP.C62(ChN, Wo, rawData.Temperature, rawData.Baro, rawData.Location == null ? 0f : rawData.Location.Altitude, 90f, Sa, out AOD, F1, F2, Etaz, Btaz, rMax, resolutions);
            // Scales Etaz in place; for example 0.0023 becomes 2.3. F1, F2 and Btaz stay as C62
            // left them.
            for (int j = 0; j < Etaz.Length; j++)
            {
                Etaz[j] = 1000 * Etaz[j];
            }

            return Etaz;
        }

        /// <summary>
        /// Merges all three channels into one O31 profile. Each channel goes through C1, then
        /// either C2_wavelet plus GetData or no further filtering, then C2 for its SR value, C3 and
        /// C62. The three sets of results feed OzDSP.ComputeOz, and with ozUnit DU the output is
        /// rescaled before it is returned. correctData is forwarded to three flags of ComputeOz.
        /// </summary>
        public float[] ComputeOz(OzRawData rawData, bool useRangeAvg, RangeAvgItem[] ranges, OzDataUnit ozUnit, ref ResolutionEx[] avgResolutions, float RangeAverageInterval, bool correctData = true)
        {
            float[] N1 = null;
            float[] N2 = null;
            float[] N3 = null; float[] Noise1 = null;

            int num = 0;

            var resolutions = new ResolutionEx[rawData.CH266.Length];

            // Without averaging, avgResolutions is replaced by one entry per raw CH266 bin; with
            // averaging, the caller's array enters the first GetData call, and C3, C62 and
            // ComputeOz receive whatever the GetData calls leave in it.
            if (rawData != null && rawData.CH266 != null && !useRangeAvg)
            {
                avgResolutions = new VELNONIA.OzData.ResolutionEx[rawData.CH266.Length];
                for (int i = 0; i < avgResolutions.Length; i++)
                {
                    avgResolutions[i] = new ResolutionEx((i + 1) * rawData.Resolution, rawData.Resolution);
                }
            }

            for (int i = 0; i < rawData.CH266.Length; i++)
            {
                resolutions[i] = new ResolutionEx((i + 1) * rawData.Resolution, rawData.Resolution);
            }

            float[] avgNoise1 = null;
            float[] avgNoise2 = null;
            float[] avgNoise3 = null;

            if (useRangeAvg)
            {
                // This GetData call on raw CH266 sets num and can already update avgResolutions
                // through the ref; num is reassigned after each channel below and ends as N3's
                // length.
                Noise1 = RangeAvgHelper.GetData(rawData.CH266, rawData.Resolution, this.ComputeParam.RMin, this.ComputeParam.RMax, RangeAverageInterval, ref avgResolutions);
                num = Noise1.Length;
            }
            else
            {
                num = rawData.CH266.Length;
            }
            // count is the raw CH266 length and sizes all three post-C1 buffers, which C1 and C2
            // then use at raw resolution for every channel.
            var count = rawData.CH266.Length;
            float[] Noise11 = new float[num];
            float[] Noise21 = new float[num];
            float[] Noise31 = new float[num];
            //去除电子学噪声后的数据
            float[] Noise1R = new float[count];
            float[] Noise2R = new float[count];
            float[] Noise3R = new float[count];

            // For each channel, C1 writes NoiseXR at raw resolution. With averaging on, C2_wavelet
            // (using ComputeParam.DecScale and DenoiseFactor) writes a raw-length buffer that
            // GetData then averages; without averaging, NoiseXR is used directly.
            OzDSP.C1(rawData.CH266, Noise1R, ComputeParam.Channel266.RoNMin, ComputeParam.Channel266.RoNMax, rawData.Resolution);
            if (useRangeAvg)
            {
                float[] wavelet1 = new float[rawData.CH266.Length];
                OzDSP_Filter_Wavelet.C2_wavelet(Noise1R, ref wavelet1, ComputeParam.DecScale, ComputeParam.DenoiseFactor);
                avgNoise1 = RangeAvgHelper.GetData(wavelet1, rawData.Resolution, ComputeParam.RMin, ComputeParam.RMax, RangeAverageInterval, ref avgResolutions);
                // The raw channel is also averaged into N1, so each channel makes two GetData
                // calls, and each call receives avgResolutions by ref.
                N1 = RangeAvgHelper.GetData(rawData.CH266, rawData.Resolution, ComputeParam.RMin, ComputeParam.RMax, RangeAverageInterval, ref avgResolutions);
                num = N1.Length;
            }
            else
            {
                avgNoise1 = Noise1R;
                N1 = rawData.CH266;
                num = N1.Length;
            }
            // Noise11 now refers to avgNoise1, which is the array C3 reads for CH266.
            Noise11 = avgNoise1;

            // The same steps for CH289, using Channel289's RoNMin/RoNMax.
            OzDSP.C1(rawData.CH289, Noise2R, ComputeParam.Channel289.RoNMin, ComputeParam.Channel289.RoNMax, rawData.Resolution);
            if (useRangeAvg)
            {
                float[] wavelet2 = new float[rawData.CH289.Length];
                OzDSP_Filter_Wavelet.C2_wavelet(Noise2R, ref wavelet2, ComputeParam.DecScale, ComputeParam.DenoiseFactor);
                avgNoise2 = RangeAvgHelper.GetData(wavelet2, rawData.Resolution, ComputeParam.RMin, ComputeParam.RMax, RangeAverageInterval, ref avgResolutions);
                N2 = RangeAvgHelper.GetData(rawData.CH289, rawData.Resolution, ComputeParam.RMin, ComputeParam.RMax, RangeAverageInterval, ref avgResolutions);
                num = N2.Length;
            }
            else
            {
                avgNoise2 = Noise2R;
                N2 = rawData.CH289;
                num = N2.Length;
            }
            Noise21 = avgNoise2;

            // The same steps for CH316; num is set here last, so the ChN, F, Etaz, Btaz and O31
            // buffers below all take N3's length, and all three channel profiles are used at that
            // one length.
            OzDSP.C1(rawData.CH316, Noise3R, ComputeParam.Channel316.RoNMin, ComputeParam.Channel316.RoNMax, rawData.Resolution);
            if (useRangeAvg)
            {
                float[] wavelet3 = new float[rawData.CH316.Length];
                OzDSP_Filter_Wavelet.C2_wavelet(Noise3R, ref wavelet3, ComputeParam.DecScale, ComputeParam.DenoiseFactor);
                avgNoise3 = RangeAvgHelper.GetData(wavelet3, rawData.Resolution, ComputeParam.RMin, ComputeParam.RMax, RangeAverageInterval, ref avgResolutions);
                N3 = RangeAvgHelper.GetData(rawData.CH316, rawData.Resolution, ComputeParam.RMin, ComputeParam.RMax, RangeAverageInterval, ref avgResolutions);
                num = N3.Length;
            }
            else
            {
                avgNoise3 = Noise3R;
                N3 = rawData.CH316;
                num = N3.Length;
            }
            Noise31 = avgNoise3;

            //ChN | 距离正则化后的数据
            float[] ChN1 = new float[num];
            float[] ChN2 = new float[num];
            float[] ChN3 = new float[num];

            float[] F1_1 = new float[num];
            float[] F1_2 = new float[num];
            float[] F1_3 = new float[num];
            float[] F2_1 = new float[num];
            float[] F2_2 = new float[num];
            float[] F2_3 = new float[num];
            float[] Emcal1 = new float[num];
            float[] Emcal2 = new float[num];
            float[] Emcal3 = new float[num];
            //AOD| 光学深度（无量纲）
            float AOD1 = 0f;
            float AOD2 = 0f;
            float AOD3 = 0f;

            //Etaz| 消光系数
            float[] Etaz1 = new float[num];
            float[] Etaz2 = new float[num];
            float[] Etaz3 = new float[num];
            //Btaz| 后向散射系数
            float[] Btaz1 = new float[num];
            float[] Btaz2 = new float[num];
            float[] Btaz3 = new float[num];
            // SR1 to SR3 come out of the C2 calls and go into the matching C62 call; SR1 is also
            // ComputeOz's SR argument.
            float SR1 = 0f;
            float SR2 = 0f;
            float SR3 = 0f;

            // Each channel's SNRhd is the third argument of that channel's C2 call.
            float sr1 = ComputeParam.Channel266.SNRhd;
            float sr2 = ComputeParam.Channel289.SNRhd;
            float sr3 = ComputeParam.Channel316.SNRhd;

            // The C2 output buffers have raw channel lengths, matching the unaveraged inputs C2
            // receives.
            float[] filterData1 = new float[rawData.CH266.Length];
            float[] filterData2 = new float[rawData.CH289.Length];
            float[] filterData3 = new float[rawData.CH316.Length];

            float[] O31 = new float[num];

            // C2 runs on each raw channel and its unaveraged NoiseXR at raw resolution, and it
            // must come before C62 because SR1 to SR3 are produced here.
            OzDSP.C2(rawData.CH266, Noise1R, sr1, filterData1, out SR1, ComputeParam.Channel266.RoNMin, ComputeParam.Channel266.RoNMax, rawData.Resolution);
            OzDSP.C2(rawData.CH289, Noise2R, sr2, filterData2, out SR2, ComputeParam.Channel289.RoNMin, ComputeParam.Channel289.RoNMax, rawData.Resolution);
            OzDSP.C2(rawData.CH316, Noise3R, sr3, filterData3, out SR3, ComputeParam.Channel316.RoNMin, ComputeParam.Channel316.RoNMax, rawData.Resolution);

            // C3 turns each channel's profile into its ChN buffer with avgResolutions, which
            // matches the profile length in both branches.
            OzDSP.C3(Noise11, 25f, 100, ChN1, avgResolutions);
            OzDSP.C3(Noise21, 25f, 100, ChN2, avgResolutions);
            OzDSP.C3(Noise31, 25f, 100, ChN3, avgResolutions);

            // Each C62 call gets its own channel's Wo (266, 289 or 316), Sa, ChN and SR value, and
            // fills that channel's F1, F2, Etaz and Btaz buffers.
            OzDSP.C62(ChN1, 266f, rawData.Temperature, rawData.Baro, rawData.Location == null ? 0f : rawData.Location.Altitude, 90f, ComputeParam.Channel266.Sa, out AOD1, F1_1, F2_1, Etaz1, Btaz1, SR1, avgResolutions);
            OzDSP.C62(ChN2, 289f, rawData.Temperature, rawData.Baro, rawData.Location == null ? 0f : rawData.Location.Altitude, 90f, ComputeParam.Channel289.Sa, out AOD2, F1_2, F2_2, Etaz2, Btaz2, SR2, avgResolutions);
            OzDSP.C62(ChN3, 316f, rawData.Temperature, rawData.Baro, rawData.Location == null ? 0f : rawData.Location.Altitude, 90f, ComputeParam.Channel316.Sa, out AOD3, F1_3, F2_3, Etaz3, Btaz3, SR3, avgResolutions);

            // ComputeOz receives the channels in the order 316, 266, 289, each as its ChN, F1 and
            // Etaz arrays, followed by RMin/RMax, SR1, the O31 output buffer, avgResolutions and
            // correctData.
            OzDSP.ComputeOz(ChN3, F1_3, F1_3, Etaz3, ChN1, F1_1, F1_1, Etaz1, ChN2, F1_2, F1_2, Etaz2, ComputeParam.RMin, ComputeParam.RMax, SR1, O31, avgResolutions, correctData, correctData, correctData);

            //单位的设置
            if (ozUnit == OzDataUnit.DU)
            {
                // DU scales every value by 22.4/48, about 0.4667; for example 96 becomes 44.8. Any
                // other unit returns O31 as ComputeOz left it.
                for (int i = 0; i < O31.Length; i++)
                    O31[i] = 22.4f * O31[i] / 48.00f;
            }
            return O31;
        }

        /// <summary>
        /// Follows the same steps as ComputeExt, including the caller's rMax being overwritten by
        /// C2, but returns C62's F2 buffer scaled by 1000 instead of Etaz.
        /// </summary>
        public float[] ComputeOzBsM(OzRawData rawData, OzChannelType channel, out float AOD, float rMax, bool useRangeAvg, RangeAvgItem[] ranges, float RangeAverageInterval, ref ResolutionEx[] resolutions)
        {
            float[] N1 = null;
            float RoNMin = float.NaN; float RoNMax = float.NaN; float SNRhd = float.NaN;
            float[] Overlap = null; float[] Afterpulse = null; float Energy = float.NaN; float Wo = float.NaN; float Sa = float.NaN;
            var resolutionExAll = new ResolutionEx[rawData.CH266.Length];
            if (rawData != null && rawData.CH266 != null && !useRangeAvg)
            {
                resolutions = new VELNONIA.OzData.ResolutionEx[rawData.CH266.Length];
                for (int i = 0; i < resolutions.Length; i++)
                {
                    resolutions[i] = new ResolutionEx((i + 1) * rawData.Resolution, rawData.Resolution);
                }
            }
            for (int i = 0; i < rawData.CH266.Length; i++)
            {
                resolutionExAll[i] = new ResolutionEx((i + 1) * rawData.Resolution, rawData.Resolution);
            }
            // Same channel mapping and Wo values as ComputeExt; a channel outside the three cases
            // leaves N1 null and throws below.
            switch (channel)
            {
                case OzChannelType.IR:
                    RoNMin = ComputeParam.Channel266.RoNMin;
                    RoNMax = ComputeParam.Channel266.RoNMax;
                    SNRhd = ComputeParam.Channel266.SNRhd;
                    Overlap = ComputeParam.Channel266.Overlap;
                    Afterpulse = ComputeParam.Channel266.Afterpulse;
                    Energy = rawData.Energy266;
                    Wo = 266.0f;
                    Sa = ComputeParam.Channel266.Sa;
                    N1 = rawData.CH266;
                    break;
                case OzChannelType.VIS:
                    RoNMin = ComputeParam.Channel289.RoNMin;
                    RoNMax = ComputeParam.Channel289.RoNMax;
                    SNRhd = ComputeParam.Channel289.SNRhd;
                    Overlap = ComputeParam.Channel289.Overlap;
                    Afterpulse = ComputeParam.Channel289.Afterpulse;
                    Energy = rawData.Energy289;
                    Wo = 289.0f;
                    Sa = ComputeParam.Channel289.Sa;
                    N1 = rawData.CH289;
                    break;
                case OzChannelType.UV:
                    RoNMin = ComputeParam.Channel316.RoNMin;
                    RoNMax = ComputeParam.Channel316.RoNMax;
                    SNRhd = ComputeParam.Channel316.SNRhd;
                    Overlap = ComputeParam.Channel316.Overlap;
                    Afterpulse = ComputeParam.Channel316.Afterpulse;
                    Energy = rawData.Energy316;
                    Wo = 316.0f;
                    Sa = ComputeParam.Channel316.Sa;
                    N1 = rawData.CH316;
                    break;
            }
            float[] Noise = new float[N1.Length];
            float[] clearNoise = null;
            // C1 works on the full raw channel, and its output later feeds both the optional
            // GetData step and C2.
            OzDSP.C1(N1, Noise, RoNMin, RoNMax, rawData.Resolution);
            if (useRangeAvg)
                clearNoise = RangeAvgHelper.GetData(Noise, rawData.Resolution, ComputeParam.RMin, ComputeParam.RMax, RangeAverageInterval, ref resolutions);
            else
                clearNoise = Noise;

            //ChN | 距离正则化后的数据
            float[] ChN = new float[clearNoise.Length];
            float[] FilterData = new float[N1.Length];
            #region
            float[] F1 = new float[clearNoise.Length];
            float[] F2 = new float[clearNoise.Length];
            //Etaz| 消光系数
            float[] Etaz = new float[clearNoise.Length];
            //Btaz| 后向散射系数
            float[] Btaz = new float[clearNoise.Length];

            #endregion

            // C2 must precede C62 here too: its out value replaces rMax before C62 reads it.
            OzDSP.C2(N1, Noise, SNRhd, FilterData, out rMax, RoNMin, RoNMax, rawData.Resolution);
            // ChN and the C62 buffers share clearNoise's length, which matches resolutions in both
            // branches.
            OzDSP.C3(clearNoise, 25f, 100, ChN, resolutions);
            OzDSP.C62(ChN, Wo, rawData.Temperature, rawData.Baro, rawData.Location == null ? 0f : rawData.Location.Altitude, 90f, Sa, out AOD, F1, F2, Etaz, Btaz, rMax, resolutions);
            // Scales F2 in place, and F2 is the returned array; for example 0.004 becomes 4.
            for (int j = 0; j < F2.Length; j++)
            {
                F2[j] = 1000 * F2[j];
            }

            return F2;
        }

        /// <summary>
        /// Follows the same steps as ComputeExt and ComputeOzBsM but returns C62's F1 buffer scaled
        /// by 1000; the C62 outputs are sized from clearNoise.
        /// </summary>
        public float[] ComputeOzextM(OzRawData rawData, OzChannelType channel, out float AOD, float rMax, bool useRangeAvg, RangeAvgItem[] ranges, float RangeAverageInterval, ref ResolutionEx[] resolutions)
        {
            float[] N1 = null;
            float RoNMin = float.NaN; float RoNMax = float.NaN; float SNRhd = float.NaN;
            float[] Overlap = null; float[] Afterpulse = null; float Energy = float.NaN; float Wo = float.NaN; float Sa = float.NaN;
            var resolutionExAll = new ResolutionEx[rawData.CH266.Length];
            if (rawData != null && rawData.CH266 != null && !useRangeAvg)
            {
                resolutions = new VELNONIA.OzData.ResolutionEx[rawData.CH266.Length];
                for (int i = 0; i < resolutions.Length; i++)
                {
                    resolutions[i] = new ResolutionEx((i + 1) * rawData.Resolution, rawData.Resolution);
                }
            }
            for (int i = 0; i < rawData.CH266.Length; i++)
            {
                resolutionExAll[i] = new ResolutionEx((i + 1) * rawData.Resolution, rawData.Resolution);
            }
            switch (channel)
            {
                case OzChannelType.IR:
                    RoNMin = ComputeParam.Channel266.RoNMin;
                    RoNMax = ComputeParam.Channel266.RoNMax;
                    SNRhd = ComputeParam.Channel266.SNRhd;
                    Overlap = ComputeParam.Channel266.Overlap;
                    Afterpulse = ComputeParam.Channel266.Afterpulse;
                    Energy = rawData.Energy266;
                    Wo = 266.0f;
                    Sa = ComputeParam.Channel266.Sa;
                    N1 = rawData.CH266;
                    break;
                case OzChannelType.VIS:
                    RoNMin = ComputeParam.Channel289.RoNMin;
                    RoNMax = ComputeParam.Channel289.RoNMax;
                    SNRhd = ComputeParam.Channel289.SNRhd;
                    Overlap = ComputeParam.Channel289.Overlap;
                    Afterpulse = ComputeParam.Channel289.Afterpulse;
                    Energy = rawData.Energy289;
                    Wo = 289.0f;
                    Sa = ComputeParam.Channel289.Sa;
                    N1 = rawData.CH289;
                    break;
                case OzChannelType.UV:
                    RoNMin = ComputeParam.Channel316.RoNMin;
                    RoNMax = ComputeParam.Channel316.RoNMax;
                    SNRhd = ComputeParam.Channel316.SNRhd;
                    Overlap = ComputeParam.Channel316.Overlap;
                    Afterpulse = ComputeParam.Channel316.Afterpulse;
                    Energy = rawData.Energy316;
                    Wo = 316.0f;
                    Sa = ComputeParam.Channel316.Sa;
                    N1 = rawData.CH316;
                    break;
            }
            float[] Noise = new float[N1.Length];
            float[] clearNoise = null;
            // Same C1 step on the raw channel; the unaveraged Noise also goes to C2 below.
            OzDSP.C1(N1, Noise, RoNMin, RoNMax, rawData.Resolution);
            if (useRangeAvg)
                clearNoise = RangeAvgHelper.GetData(Noise, rawData.Resolution, ComputeParam.RMin, ComputeParam.RMax, RangeAverageInterval, ref resolutions);
            else
                clearNoise = Noise;

            //ChN | 距离正则化后的数据
            float[] ChN = new float[clearNoise.Length];
            float[] FilterData = new float[N1.Length];
            #region
            float[] F1 = new float[clearNoise.Length];
            float[] F2 = new float[clearNoise.Length];
            //Etaz| 消光系数
            float[] Etaz = new float[clearNoise.Length];
            //Btaz| 后向散射系数
            float[] Btaz = new float[clearNoise.Length];

            #endregion

            // C2's out value overwrites the rMax parameter before C62 receives it, so this call
            // must stay ahead of C62.
            OzDSP.C2(N1, Noise, SNRhd, FilterData, out rMax, RoNMin, RoNMax, rawData.Resolution);
            // C3's output ChN is C62's input, so C3 has to run first.
            OzDSP.C3(clearNoise, 25f, 100, ChN, resolutions);
            OzDSP.C62(ChN, Wo, rawData.Temperature, rawData.Baro, rawData.Location == null ? 0f : rawData.Location.Altitude, 90f, Sa, out AOD, F1, F2, Etaz, Btaz, rMax, resolutions);
            // Scales F1 in place before it is returned; for example 0.0125 becomes 12.5.
            for (int j = 0; j < F1.Length; j++)
            {
                F1[j] = 1000 * F1[j];
            }

            return F1;
        }
    }
}
