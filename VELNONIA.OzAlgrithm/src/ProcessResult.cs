

/*
 * Holds one processing result for the three channels labelled 266, 289 and 316. For each channel
 * it has per-bin arrays of raw, denoised, PR2, EXTAero, EXTAtom, BsMAtom and SNR values, plus
 * shared Resolutions and Oz arrays and an RMax value. Create sizes every array it allocates to
 * rawLength.
 */
namespace VELNONIA.OzAlgrithm
{
    /// <summary>
    /// 旧的臭氧数据结构
    /// </summary>
    public struct ProcessResult
    {
        /// <summary>
        /// Because ProcessResult is a struct, copying it copies these array references, so writes
        /// through one copy are visible in the other.
        /// </summary>
        public float[] Resolutions;
        public float[] Oz;
        public float[] CH266Raw;
        public float[] CH289Raw;
        public float[] CH316Raw;
        public float[] CH266RawNoNoise;
        public float[] CH289RawNoNoise;
        public float[] CH316RawNoNoise;
        public float[] CH266PR2;
        public float[] CH289PR2;
        public float[] CH316PR2;
        public float[] CH266EXTAero;
        public float[] CH289EXTAero;
        public float[] CH316EXTAero;
        public float[] CH266EXTAtom;
        public float[] CH289EXTAtom;
        public float[] CH316EXTAtom;
        public float[] CH266BsMAtom;
        public float[] CH289BsMAtom;
        public float[] CH316BsMAtom;
        public float[] CH266SNR;
        public float[] CH289SNR;
        public float[] CH316SNR;
        public float RMax266;
        public float RMax289;
        public float RMax316;
        /// <summary>
        /// Always allocates the PR2 and EXTAero arrays. The raw, denoised, EXTAtom, BsMAtom and SNR
        /// arrays are allocated only when dignostic is true and otherwise stay null. Resolutions
        /// and Oz are never allocated here, and every RMax field starts at 0.
        /// </summary>
        public static ProcessResult Create(int rawLength,bool dignostic = false)
        {
            ProcessResult result = new ProcessResult();
            result.CH266PR2 = new float[rawLength];
            result.CH289PR2 = new float[rawLength];
            result.CH316PR2 = new float[rawLength];
            result.CH266EXTAero = new float[rawLength];
            result.CH289EXTAero = new float[rawLength];
            result.CH316EXTAero = new float[rawLength];
            if (dignostic)
            {
                result.CH266Raw = new float[rawLength];
                result.CH289Raw = new float[rawLength];
                result.CH316Raw = new float[rawLength];
                result.CH266RawNoNoise = new float[rawLength];
                result.CH289RawNoNoise = new float[rawLength];
                result.CH316RawNoNoise = new float[rawLength];
                result.CH266EXTAtom = new float[rawLength];
                result.CH289EXTAtom = new float[rawLength];
                result.CH316EXTAtom = new float[rawLength];
                result.CH266BsMAtom = new float[rawLength];
                result.CH289BsMAtom = new float[rawLength];
                result.CH316BsMAtom = new float[rawLength];
                result.CH266SNR = new float[rawLength];
                result.CH289SNR = new float[rawLength];
                result.CH316SNR = new float[rawLength];
            }
            return result;
        }
    }
}
