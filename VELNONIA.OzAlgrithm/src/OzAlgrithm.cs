/*
 * Denoises a float signal in two independent ways. C2_wavelet computes a table of per-level
 * lengths (msgLen) that drives every later step. WaveDec then decomposes the signal by calling DWT
 * once per level with fixed 12-tap tables. GetThr takes a threshold from the finest Hi_D band,
 * Wthresh shrinks the Hi_D coefficients, and WaveRec rebuilds the signal through IDWT. C2_eemd
 * picks a split bin from an SNR profile, copies the samples before it, and fills the rest with the
 * averaged last column of an Eemd decomposition, whose sifting uses Extrema and MathNet natural
 * cubic splines. Both methods write into a raw_afte array that the caller supplies.
 */
using System;

namespace VELNONIA.OzAlgrithm
{
    public class OzDSP_Filter_Wavelet
    {
        static int count = 0;
        static int count2 = 0;
        /// <summary>
        /// raw_afte must hold at least rawNoNoise.Length values, and exactly that many are written.
        /// decScale sets the number of levels, and factor scales the threshold linearly.
        /// </summary>
        public static void C2_wavelet(float[] rawNoNoise, ref float[] raw_afte, int decScale, float factor)
        {
            int rawlen = rawNoNoise.Length;            //函数的入口参数：数据数组的长度
            int rawlenTmp = rawNoNoise.Length;
            // 小波滤波算法参数
            double[] Lo_D ={ 0.0154041093270274, 0.0034907120842174702, -0.117990111148191, -0.0483117425856330, 0.491055941926747, 0.787641141030194, 0.337929421727622, -0.0726375227864625, -0.0210602925123006, 0.0447249017706658, 0.0017677118642428, -0.00780070832503415 };
            double[] Lo_R ={ -0.00780070832503415, 0.00176771186424280, 0.0447249017706658, -0.0210602925123006, -0.0726375227864625, 0.337929421727622, 0.787641141030194, 0.491055941926747, -0.0483117425856330, -0.117990111148191, 0.00349071208421747, 0.0154041093270274 };
            double[] Hi_D ={ 0.00780070832503415, 0.00176771186424280, -0.0447249017706658, -0.0210602925123006, 0.0726375227864625, 0.337929421727622, -0.787641141030194, 0.491055941926747, 0.0483117425856330, -0.117990111148191, -0.00349071208421747, 0.0154041093270274 };
            double[] Hi_R ={ 0.0154041093270274, -0.00349071208421747, -0.117990111148191, 0.0483117425856330, 0.491055941926747, -0.787641141030194, 0.337929421727622, 0.0726375227864625, -0.0210602925123006, -0.0447249017706658, 0.00176771186424280, 0.00780070832503415 };
            //小波滤波链的长度
            int filterLen = Lo_D.Length;
            //第decScale层小波分解后低频的长度
            int[] msgLen = new int[decScale + 2];
            msgLen[0] = rawlen;
            int msgLen_allsize = 0;
            //求分解后各层信号的长度
            for (int i = 1; i <= decScale; i++)
            {
                // Each level's length is (previous + filterLen - 1) / 2. With 100 samples and 12
                // taps this gives 55 after level 1 and 33 after level 2.
                rawlen = (rawlen + filterLen - 1) / 2;
                msgLen[i] = rawlen;
            }
            // The extra slot repeats the deepest length so that the sum below counts the deepest
            // Lo_D band as well as every Hi_D band. For 100 samples and decScale 2, msgLen is
            // {100, 55, 33, 33} and the total is 121.
            msgLen[decScale + 1] = rawlen;
            //求所有信号的总长度
            for (int level = 1; level < (decScale + 2); level++)
            {
                msgLen_allsize += msgLen[level];
            }
            //计算小波分解系数
            double[] pDstCoef = new double[msgLen_allsize];
            WaveDec(rawNoNoise, ref pDstCoef, msgLen, decScale, msgLen_allsize, filterLen, Lo_D, Hi_D);
            //最细层ad，求阈值，阈值处理
            int detLen = msgLen[1];
            // The finest Hi_D band sits at the very end of pDstCoef, at indices 66 to 120 in the
            // 121-entry example, so the copy takes the last detLen values.
            int gapDet = msgLen_allsize - detLen;
            double[] pDet1 = new double[detLen];
            for (int i = gapDet, j = 0; i < msgLen_allsize; i++, j++)
            {
                pDet1[j] = pDstCoef[i];
            }
            // Coefficients before gapApp, which are the deepest Lo_D band (33 values in the
            // example), are left out of thresholding.
            int gapApp = msgLen[decScale];
            // GetThr takes absolute values of pDet1 and sorts it in place, which is why it
            // receives this copy and not pDstCoef.
            double thr = GetThr(pDet1, detLen, msgLen, factor);
            //pDstCoef2为小波阈值处理后的系数
            double[] pDstCoef2 = new double[msgLen_allsize];
            // Wthresh also overwrites pDstCoef itself, so afterwards pDstCoef and pDstCoef2 hold
            // the same values.
            Wthresh(pDstCoef, thr, msgLen_allsize, gapApp, ref pDstCoef2);
            double[] pDstData = new double[rawNoNoise.Length];
            // The reconstruction buffer is sized to rawNoNoise.Length, so the output length
            // matches the input.
            WaveRec(pDstCoef2, ref pDstData, msgLen, decScale, msgLen_allsize, filterLen, Lo_R, Hi_R, rawNoNoise.Length);
            for (int i = 0; i < rawNoNoise.Length; i++)
            {
                raw_afte[i] = (float)pDstData[i];
            }
            pDstCoef = null;
            pDet1 = null;
            msgLen = null;
            pDstData = null;
        }

        /// <summary>
        /// Fills pDstCoef so that, from the start, it holds the deepest Lo_D band and then the Hi_D
        /// bands from deepest to finest. Each level writes its whole DWT output, Lo_D half then
        /// Hi_D half, at offset msgLen_allsize - gap. The next level writes further left and
        /// overwrites that Lo_D half.
        /// </summary>
        public static void WaveDec(float[] rawNoNoise, ref double[] pDstCoef, int[] msgLen, int scale, int msgLen_allsize, int filterLen, double[] Lo_D, double[] Hi_D)
        {
            int k = msgLen[0];
            double[] pTmpSrc = new double[k];//最初信号
            // Sized for level 1, the largest output; deeper levels use only its front part.
            double[] pTmpDst = new double[msgLen[1] * 2];//第一层分解结果
            for (int i = 0; i < k; i++)
            {
                pTmpSrc[i] = rawNoNoise[i];
            }
            int gap = msgLen[1] * 2;
            for (int level = 1; level <= scale; level++)
            //scale为1时，第一次开始分解，获得结果gap为数组中的最后片段（这种情况下是4200-2103-2103）；当为第二次时，求出来结果片段gap为4200-2103
            {
                int curSingleLen = msgLen[level - 1];
                DWT(pTmpSrc, curSingleLen, pTmpDst, filterLen, Lo_D, Hi_D);
                for (int i = 0; i < msgLen[level] * 2; i++)
                {
                    pDstCoef[msgLen_allsize - gap + i] = pTmpDst[i];
                }
                for (int i = 0; i < msgLen[level]; i++)
                {
                    // Only the Lo_D half feeds the next level, because the Hi_D half is already
                    // stored in pDstCoef.
                    pTmpSrc[i] = pTmpDst[i];
                }
                // Example with msgLen {100, 55, 33, 33} and a total of 121: level 1 writes at 121
                // - 110 = 11, then gap becomes 110 - 55 + 66 = 121, so level 2 writes at 0. At the
                // last level, msgLen[level + 1] reads the repeated slot, so the index stays in
                // range.
                gap = gap - msgLen[level];
                gap = gap + msgLen[level + 1] * 2;
            }
            pTmpDst = null;
            pTmpSrc = null;
        }

        /// <summary>
        /// Convolves the first curSingleLen samples with both tables and keeps every second result.
        /// It writes len = (curSingleLen + filterLen - 1) / 2 Lo_D values to pTmpDst[0..len) and
        /// Hi_D values to pTmpDst[len..2len), so pTmpDst must hold at least 2 * len values.
        /// </summary>
        public static void DWT(double[] pTmpSrc, int curSingleLen, double[] pTmpDst, int filterLen, double[] Lo_D, double[] Hi_D)
        {
            int len = (curSingleLen + filterLen - 1) / 2;
            double tmp = 0;
            int pos = 0;
            for (int i = 0; i < len; i++)
            {
                pTmpDst[i] = 0;
                pTmpDst[i + len] = 0;
                for (int j = 0; j < filterLen; j++)
                {
                    // For each tap, pos = 2i - j + 1 steps backwards over the input, and it can
                    // fall up to filterLen - 1 places before the start or past the end.
                    pos = 2 * i - j + 1;

                    if ((pos < 0) && (pos >= (-filterLen + 1)))
                    {
                        // Before the start the signal is mirrored with the edge sample repeated:
                        // pos -1 reads index 0 and pos -2 reads index 1.
                        tmp = pTmpSrc[-pos - 1];
                    }
                    else if ((pos > (curSingleLen - 1)) && (pos <= (curSingleLen + filterLen - 2)))
                    {
                        // Past the end the same mirror applies, so pos equal to curSingleLen reads
                        // index curSingleLen - 1.
                        tmp = pTmpSrc[2 * curSingleLen - pos - 1];
                    }
                    else if ((pos >= 0) && (pos <= (curSingleLen - 1)))
                    {
                        tmp = pTmpSrc[pos];
                    }
                    else
                    {
                        tmp = 0;
                    }
                    pTmpDst[i] += Lo_D[j] * tmp;
                    pTmpDst[i + len] += Hi_D[j] * tmp;
                }
            }
        }

        /// <summary>
        /// Returns factor * sigma * sqrt(2 ln N), where sigma is the median of |pDet1| divided by
        /// 0.6745 and N is msgLen[0], the input length. For N = 100, median 0.5 and factor 1: sigma
        /// ≈ 0.741, sqrt(2 ln 100) ≈ 3.035, and thr ≈ 2.25.
        /// </summary>
        public static double GetThr(double[] pDet1, int Det1Len, int[] msgLen, float factor)
        {
            double thr = 0;
            double sigma = 0;
            for (int i = 0; i < Det1Len; i++)
            {
                pDet1[i] = Math.Abs(pDet1[i]);
            }
            Array.Sort(pDet1);
            // Even counts average the two middle sorted values, and odd counts take the single
            // middle one.
            if (((Det1Len % 2) == 0) && Det1Len >= 2)
            {
                sigma = (pDet1[Det1Len / 2 - 1] + pDet1[Det1Len / 2]) / 2 / 0.67450;
            }
            else
            {
                sigma = pDet1[(Det1Len - 1) / 2] / 0.67450;
            }
            double rawlen = msgLen[0];
            thr = factor * sigma * Math.Sqrt(2 * Math.Log(rawlen));
            return thr;
        }

        /// <summary>
        /// Soft-thresholds entries from gapApp to the end: magnitudes below thr become 0, and the
        /// rest move toward zero by thr while keeping their sign. With thr 2, 1.5 becomes 0, 5
        /// becomes 3 and -3 becomes -1. It then copies the whole array, including the untouched
        /// front part, into pDstCoef2.
        /// </summary>
        public static void Wthresh(double[] pDstCoef, double thr, int msgLen_allsize, int gapApp, ref double[] pDstCoef2)
        {
            for (int i = gapApp; i < msgLen_allsize; i++)
            {
                if (Math.Abs(pDstCoef[i]) < thr)
                {
                    pDstCoef[i] = 0;
                }
                else
                {
                    if (pDstCoef[i] < 0)
                    {
                        pDstCoef[i] = thr - Math.Abs(pDstCoef[i]);
                    }
                    else
                    {
                        pDstCoef[i] = Math.Abs(pDstCoef[i]) - thr;
                    }
                }
            }
            for (int i = 0; i < msgLen_allsize; i++)
                pDstCoef2[i] = pDstCoef[i];
        }


        /// <summary>
        /// Reverses the WaveDec layout. It starts from the first 2 * msgLen[scale] coefficients
        /// (deepest Lo_D and Hi_D bands) and lets IDWT rebuild msgLen[level - 1] samples. It then
        /// pairs that result with the next finer Hi_D band read at gap. On return, pDstData holds
        /// the final msgLen[0] samples.
        /// </summary>
        public static void WaveRec(double[] pDstCoef, ref double[] pDstData, int[] msgLen, int scale, int msgLen_allsize, int filterLen, double[] Lo_R, double[] Hi_R, int srcLen0)
        {
            int k = msgLen[0];
            int l = msgLen[1];
            // Sized for the level-1 pair, the largest input IDWT reads.
            double[] pTmpSrcCoef = new double[l * 2];
            for (int i = 0; i < msgLen[scale] * 2; i++)
            {
                pTmpSrcCoef[i] = pDstCoef[i];
            }
            int gap = msgLen[scale] * 2;
            for (int level = scale; level >= 1; level--)
            {
                int curDstLEN = msgLen[level - 1];
                IDWT(pTmpSrcCoef, curDstLEN, ref pDstData, filterLen, srcLen0, Lo_R, Hi_R);
                // At level 1 the IDWT output is already the final signal, so nothing is copied
                // back.
                if (level != 1)
                {
                    for (int i = 0; i < curDstLEN; i++)
                    {
                        pTmpSrcCoef[i] = pDstData[i];
                    }
                    for (int i = 0; i < curDstLEN; i++)
                    {
                        // The Hi_D band of level - 1 has exactly curDstLEN values, so both halves
                        // have the equal length IDWT expects.
                        pTmpSrcCoef[i + curDstLEN] = pDstCoef[i + gap];
                    }
                    // Example with msgLen {100, 55, 33, 33}: gap starts at 66, level 2 rebuilds 55
                    // samples and pairs them with pDstCoef[66..121), and level 1 then rebuilds the
                    // 100 output samples.
                    gap = gap + msgLen[level - 1];
                }
            }
            pTmpSrcCoef = null;
        }

        /// <summary>
        /// Rebuilds curDstLEN samples from len Lo_D values in pTmpSrcCoef[0..len) and len Hi_D
        /// values after them. len matches the band length WaveDec produced for that level, for
        /// example (55 + 11) / 2 = 33.
        /// </summary>
        public static void IDWT(double[] pTmpSrcCoef, int curDstLEN, ref double[] pDstData, int filterLen, int srcLen0, double[] Lo_R, double[] Hi_R)
        {
            int len = (curDstLEN + filterLen - 1) / 2;
            int pos = 0;
            for (int i = 0; i < curDstLEN; i++)
            {
                pDstData[i] = 0;
                for (int j = 0; j < len; j++)
                {
                    // Output i gathers tap pos = i - 2j + filterLen - 2 of each coefficient j,
                    // which acts as an upsample-by-two convolution shifted by filterLen - 2. Only
                    // pos within 0..filterLen - 1 contributes.
                    pos = i - 2 * j + filterLen - 2;
                    if ((pos >= 0) && (pos < filterLen))
                    {
                        pDstData[i] += pTmpSrcCoef[j] * Lo_R[pos] + pTmpSrcCoef[j + len] * Hi_R[pos];
                    }
                }
            }
        }
    }

    /// <summary>
    /// 臭氧数据计算
    /// </summary>
    public class OzDSP_Filter_eemd
    {
        static int count = 0;
        /// <summary>
        /// Finds the first bin with resolutions * (i + 1) above 100 and SNR1 at most 10, returns
        /// that range as rMax and uses the bin as split point j. Samples before j are copied from
        /// rawNoNoise, and the rest come from Eemd. raw_afte must hold raw1.Length values, and
        /// rawNoNoise at least as many.
        /// </summary>
        public static void C2_eemd(float[] raw1, float[] raw2, float[] rawNoNoise, ref float[] raw_afte, float SNRhd1, float[] SNR1, float[] SNR2, out float rMax, float rmin, float rmax, float resolutions)
        {
            rMax = float.NaN;
            //算SNR1和阈值，RMax的值
            OzDSP.C2SNR(raw1, SNR1, rmin, rmax, resolutions);
            int rawLen = raw1.Length;
            // The incoming SNRhd1 is replaced by 10 here, so the argument has no effect on the
            // search.
            SNRhd1 = 10f;
            int j = 0; int a = 0; int b = 0;
            for (int i = 0; i < rawLen; i++)
            {
                if (SNR1[i] <= SNRhd1)
                {
                    // Example: resolutions 7.5 gives 7.5 * 14 = 105 at i = 13, so the search can
                    // only stop at i = 13 or later. If no bin qualifies, rMax stays NaN and j
                    // stays 0.
                    if (resolutions * (i + 1) > 100 && float.IsNaN(rMax))
                    {
                        rMax = resolutions * (i + 1);
                        j = i;
                        break;
                    }
                }
            }
            // The split never comes before sample 20, so at least the first 20 samples pass
            // through unchanged and raw1 needs more than 20 entries.
            if (j < 20)
            {
                j = 20;
            }
            int lenC = rawLen - j;
            float[] eemd_A1 = new float[lenC];
            float[] eemd_aft = new float[lenC];
            for (int i = 0; i < lenC; i++)
            {
                eemd_A1[i] = rawNoNoise[i + j];
            }
            float Nstd = 0;//加入噪声方差(Nstd等于噪声幅值除以数据幅值)
            float std1 = 0;
            float NE = 10;//经验模式分解个数
            Std(eemd_A1, out std1);
            Nstd = 0.2f * std1;//预设Nstd值为0.2 
            Eemd(eemd_A1, Nstd, NE, ref eemd_aft);

            //将去除噪声后的数据和原本数据合在一起
            for (int i = 0; i < j; i++)
            {
                raw_afte[i] = rawNoNoise[i];
            }
            for (int k = j; k < rawLen; k++)
            {
                // Indices shift back by j so that each Eemd output value lines up with its source
                // sample.
                raw_afte[k] = eemd_aft[k - j];
            }
    }

        /*求rr数组与均值偏差的平方和开方，结果由ss返回*/
        public static void Std(float[] rr, out float ss)
        {
            int num = rr.Length;
            float rr_sum = 0;
            float AC = 0;
            for (int i = 0; i < num; i++)
            {
                rr_sum = rr[i] + rr_sum;
            }
            for (int i = 0; i < num; i++)
            {
                // The result is the root of the summed squared deviations, not divided by the
                // count. Example {1, 3}: mean 2, AC = 2, ss ≈ 1.414. An empty array skips both
                // loops and gives 0.
                AC = (rr[i] - rr_sum / num) * (rr[i] - rr_sum / num) + AC;
            }
            ss = (float)System.Math.Sqrt(AC);
        }
        /*经验模式分解算法*/
        public static void Eemd(float[] raw_e, float Nstd, float NE, ref float[] eemd_aft)
        {
            // Normalises raw_e by its Std value, then in each of NE passes peels off Nmaxlayer
            // components by sifting and keeps the remainder as the last column. The columns are
            // summed over passes, divided by NE and scaled back by the Std value. Only column
            // Nlayer, the remainder, is written to eemd_aft.
            int num = raw_e.Length;
            float rawe_std = 0;
            Std(raw_e, out rawe_std);

            float[] raw_e1 = new float[num];
            for (int i = 0; i < num; i++)
            {
                // A constant input has a Std value of 0, and this division then gives NaN or
                // infinities.
                raw_e1[i] = raw_e[i] / rawe_std;
            }
            // Example: 1000 samples give floor(9.97) - 5 = 4 components. Column 0 holds the input,
            // columns 1 to 4 the components and column 5 the remainder. Exactly 32 samples give no
            // components, so the output equals the input. Input needs at least 32 samples for
            // column n + 1 to exist.
            int Nmaxlayer = ((int)System.Math.Floor(System.Math.Log(num, 2))) - 5;//EMD的最大分解层数
            int Nlayer = Nmaxlayer + 1;//包括残余部分在内的分解层数
            float[,] eemd_cell = new float[num, Nlayer + 1];
            float[,] eem_cell = new float[num, Nlayer + 1];//eem数组，用于接收EEMD分解的固有模态分量
            float[] raw_e2 = new float[num];//raw_e1数组的副本
            for (int j = 0; j < NE; j++)
            {
                for (int i = 0; i < num; i++)
                {
                    float noise = 0;
                    raw_e2[i] = raw_e1[i] + noise;
                }
                for (int s = 0; s < num; s++)//将raw_e1数组赋给eem数组，用于分解
                {
                    eem_cell[s, 0] = raw_e1[s];
                }
                float[] X = new float[num];//承接分解的数组
                float[] Xr = new float[num];
                for (int i = 0; i < num; i++)//拷贝raw_e2，得到X
                {
                    X[i] = raw_e2[i];
                    Xr[i] = X[i];
                }
                int n = 0;
                float[] Y1 = new float[num];
                double[] Y3 = new double[num];
                while (n < Nmaxlayer)
                {
                    for (int i = 0; i < num; i++)
                    {
                        Y1[i] = Xr[i];
                        Y3[i] = Y1[i];
                    }
                    // Sifting runs exactly 10 times with no stopping test. Each pass fits natural
                    // spline envelopes through the maxima and the minima of Y3 and subtracts their
                    // mean.
                    for (float l = 1; l <= 10; l++)
                    {
                        System.Collections.ArrayList spmax1 = new System.Collections.ArrayList();
                        System.Collections.ArrayList spmax2 = new System.Collections.ArrayList();
                        System.Collections.ArrayList spmin1 = new System.Collections.ArrayList();
                        System.Collections.ArrayList spmin2 = new System.Collections.ArrayList();
                        double flag = 0;
                        // Extrema returns indices and values boxed in ArrayLists, which are
                        // converted to double arrays below for the spline calls.
                        Extrema(Y3, ref spmax1, ref spmax2, ref spmin1, ref spmin2, ref flag);
                        double[] spmax1_1 = new double[spmax1.Count];
                        double[] spmax2_2 = new double[spmax2.Count];
                        double[] spmin1_3 = new double[spmin1.Count];
                        double[] spmin2_4 = new double[spmin2.Count];
                        for (int k = 0; k < spmax1.Count; k++)
                        {
                            spmax1_1[k] = Convert.ToDouble(spmax1[k]);
                        }
                        for (int k = 0; k < spmax2.Count; k++)
                        {
                            spmax2_2[k] = Convert.ToDouble(spmax2[k]);
                        }
                        for (int k = 0; k < spmin1.Count; k++)
                        {
                            spmin1_3[k] = Convert.ToDouble(spmin1[k]);
                        }
                        for (int k = 0; k < spmin2.Count; k++)
                        {
                            spmin2_4[k] = Convert.ToDouble(spmin2[k]);
                        }
                        double[] spmaxenvelope = new double[num];
                        double[] spminenvelope = new double[num];
                        double[] ss_mean = new double[num];
                        double[] num_double = new double[num];
                        for (int i = 0; i < num; i++)
                        {
                            num_double[i] = i;
                        }
                        // The natural cubic splines need strictly ascending abscissae with at
                        // least two points each. Extrema always puts the first and the last sample in.
                        MathNet.Numerics.Interpolation.CubicSpline y1 = MathNet.Numerics.Interpolation.CubicSpline.InterpolateNaturalSorted(spmax1_1, spmax2_2);//max插值
                        MathNet.Numerics.Interpolation.CubicSpline y2 = MathNet.Numerics.Interpolation.CubicSpline.InterpolateNaturalSorted(spmin1_3, spmin2_4);//min插值
                        for (int i = 0; i < num; i++)
                        {
                            spmaxenvelope[i] = y1.Interpolate(num_double[i]);
                            spminenvelope[i] = y2.Interpolate(num_double[i]);
                            ss_mean[i] = (spmaxenvelope[i] + spminenvelope[i]) / 2;
                            Y3[i] = Y3[i] - ss_mean[i];
                        }
                    }
                    for (int i = 0; i < num; i++)
                    {
                        Y1[i] = Convert.ToSingle(Y3[i]);
                    }
                    for (int k = 0; k < num; k++)
                    {
                        // The sifted component is removed from Xr, so the next layer sifts only
                        // what remains.
                        Xr[k] = Xr[k] - Y1[k];
                    }
                    ++n;
                    //将Y数组存储到eem二维矩阵中
                    for (int i = 0; i < num; i++)
                    {
                        // It is stored after the increment, so components land in columns 1
                        // through Nmaxlayer.
                        eem_cell[i, n] = Y1[i];
                    }
                }
                for (int i = 0; i < num; i++)//将X循环存储到eem二维矩阵中
                {
                    // Here n equals Nmaxlayer, so the remainder lands in column Nlayer, the one
                    // copied to eemd_aft.
                    eem_cell[i, n + 1] = Xr[i];
                }
                for (int embed = 0; embed < num; embed++)
                {
                    for (int j1 = 0; j1 < Nlayer + 1; j1++)
                    {
                        // Summed across passes; the average over NE is taken after the loop.
                        eemd_cell[embed, j1] = eemd_cell[embed, j1] + eem_cell[embed, j1];
                    }
                }
            }
            for (int eex = 0; eex < num; eex++)
            {
                for (int ss = 0; ss < Nlayer + 1; ss++)
                {
                    eemd_cell[eex, ss] = eemd_cell[eex, ss] / NE;
                    // Multiplying by rawe_std undoes the normalisation applied at the top.
                    eemd_cell[eex, ss] = eemd_cell[eex, ss] * rawe_std;
                }
            }
            for (int i = 0; i < num; i++)
            {
                eemd_aft[i] = eemd_cell[i, Nlayer];
            }
        }
        /*生成高斯白噪声函数*/
        public static void Rand(double u, double d, ref double x)
        {
            double U1, U2, Z;
            double Xi = 0;
            double Yi = 0;
            double SS = 0;
            // Box-Muller form: two uniform draws U1 and U2 give a standard normal Z, returned
            // through x as u + d * Z. Each draw creates a new Random seeded from a fresh Guid hash
            // code.
            U1 = new Random(System.Guid.NewGuid().GetHashCode()).NextDouble();
            U2 = new Random(System.Guid.NewGuid().GetHashCode()).NextDouble();
            Z = System.Math.Sqrt(-2 * System.Math.Log(U1)) * System.Math.Sin(2 * Math.PI * U2);
            x = u + d * Z;//期望为u，方差为d平方的高斯白噪声
        }
        /// <summary>
        /// Turns four bytes from the cryptographic generator into an Int32, so any value, negatives
        /// included, can be returned.
        /// </summary>
        private static int GetRandomSeed()
        {
            byte[] bytes = new byte[4];
            System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
            rng.GetBytes(bytes);
            return BitConverter.ToInt32(bytes, 0);
        }
        /*求极值算法*/
        public static void Extrema(double[] in_data, ref System.Collections.ArrayList spmax1, ref System.Collections.ArrayList spmax2, ref System.Collections.ArrayList spmin1, ref System.Collections.ArrayList spmin2, ref double flag)
        {
            //ArrayList数组
            flag = 1;        //赋值为1     返回值
            double spmax1_1 = 0;
            // Builds upper points (indices in spmax1, values in spmax2) and lower points (spmin1,
            // spmin2). Each interior sample at least as large as both neighbours counts as a
            // maximum, so a flat top adds every sample on it; minima work the same way.
            spmax1.Add(spmax1_1);//spmax1的数据为0            
            spmax2.Add(in_data[0]);//首个元素         4-16

            int max_cot = 1;
            int i = 1;
            // The last sample is added after the loop, so that the end correction acts on the
            // point at the end.
            while (i < in_data.Length - 1)
            {
                if (in_data[i - 1] <= in_data[i] && in_data[i] >= in_data[i + 1])
                {
                    spmax1.Add(i);      //将i添加到spmax1数组           4-14
                    spmax2.Add(in_data[i]); //将in_data中第i个数据添加到spmax2数组中  4-16
                    max_cot++;
                }
                i = i + 1;
            }
            spmax1.Add(in_data.Length - 1);
            spmax2.Add(in_data[in_data.Length - 1]);
            max_cot++;
            double[] b = new double[spmax1.Count];
            double[] a = new double[spmax1.Count];
            for (int i1 = 0; i1 < spmax1.Count; i1++)
            {
                b[i1] = Convert.ToDouble(spmax1[i1]);
            }
            for (int i2 = 0; i2 < spmax2.Count; i2++)
            {
                a[i2] = Convert.ToDouble(spmax2[i2]);
            }
            // With at least one interior maximum, the line through the next two listed points is
            // extended to index 0. The start value is raised to that line if the line is higher,
            // and the end is treated the same way. Example: maxima at indices 3 and 7 with values
            // 5 and 3 give slope -0.5 and 6.5 at index 0.
            if (max_cot >= 3)
            {
                double k1 = (a[1] - a[2]) / (b[1] - b[2]);
                double cZ = k1 * (b[0] - b[1]) + a[1];
                if (cZ > a[0]) a[0] = cZ;
                double k2 = (a[max_cot - 2] - a[max_cot - 3]) / (b[max_cot - 2] - b[max_cot - 3]);
                double cH = k2 * (b[max_cot - 1] - b[max_cot - 2]) + a[max_cot - 2];
                if (cH > a[max_cot - 1]) a[max_cot - 1] = cH;
            }
            else
            {
                flag = -1;
            }
            // Writes the corrected doubles back into the lists so the caller sees the adjusted end
            // values.
            for (int ss = 0; ss < spmax1.Count; ss++)
            {
                spmax1[ss] = b[ss];
            }
            for (int ee = 0; ee < spmax2.Count; ee++)
            {
                spmax2[ee] = a[ee];
            }
            spmin1.Add(spmax1_1);
            spmin2.Add(in_data[0]);
            int min_cot = 1;
            int j = 1;
            while (j < in_data.Length - 1)
            {
                if (in_data[j - 1] >= in_data[j] && in_data[j] <= in_data[j + 1])
                {
                    spmin1.Add(j);
                    spmin2.Add(in_data[j]);
                    ++min_cot;
                }
                ++j;
            }
            spmin1.Add(in_data.Length - 1);
            spmin2.Add(in_data[in_data.Length - 1]);
            ++min_cot;
            double[] d = new double[spmin1.Count];
            double[] c = new double[spmin1.Count];
            for (int j1 = 0; j1 < spmin1.Count; j1++)
            {
                d[j1] = Convert.ToDouble(spmin1[j1]);
            }
            for (int j2 = 0; j2 < spmin2.Count; j2++)
            {
                c[j2] = Convert.ToDouble(spmin2[j2]);
            }
            // Mirrors the maximum case, except that start and end values are only ever lowered to
            // the extended line.
            if (min_cot >= 3)
            {
                double k3 = (c[1] - c[2]) / (d[1] - d[2]);
                double k4 = (c[min_cot - 2] - c[min_cot - 3]) / (d[min_cot - 2] - d[min_cot - 3]);
                double k5 = k3 * (d[0] - d[1]) + c[1];
                if (k5 < c[0]) c[0] = k5;
                double k6 = k4 * (d[min_cot - 1] - d[min_cot - 2]) + c[min_cot - 2];
                if (k6 < c[min_cot - 1]) c[min_cot - 1] = k6;
            }
            else
            {
                flag = -1;
            }
            flag = 1;
            for (int s = 0; s < spmin1.Count; s++)
            {
                spmin1[s] = d[s];
            }
            for (int t = 0; t < spmin2.Count; t++)
            {
                spmin2[t] = c[t];
            }
        }
    }
}
