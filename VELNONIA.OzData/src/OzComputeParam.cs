namespace VELNONIA.OzData
{
    /// <summary>
    /// Parameters of the ozone retrieval, stored as XML (.ozcpf). A new instance holds a usable
    /// default set.
    /// </summary>
    public class OzComputeParam
    {
        /// <summary>Lower range of the ozone profile, in m.</summary>
        public float RMin { get; set; } = 300;
        /// <summary>Upper range of the ozone profile, in m.</summary>
        public float RMax { get; set; } = 3000;
        /// <summary>Range offset of the signal, in m.</summary>
        public float Offset { get; set; }
        /// <summary>Wavelet decomposition scale.</summary>
        public int DecScale { get; set; } = 5;
        /// <summary>Factor on the wavelet threshold.</summary>
        public float DenoiseFactor { get; set; } = 0.5f;
        public OzChannelComputeParam Channel266 { get; set; } = new OzChannelComputeParam();
        public OzChannelComputeParam Channel289 { get; set; } = new OzChannelComputeParam();
        public OzChannelComputeParam Channel316 { get; set; } = new OzChannelComputeParam();
    }

    /// <summary>
    /// Parameters of one channel. Overlap and Afterpulse are calibration curves on a 15 m grid
    /// (entry k at (k + 1) * 15 m), 2000 entries for 30 km.
    /// </summary>
    public class OzChannelComputeParam
    {
        /// <summary>Start of the background window, in m.</summary>
        public float RoNMin { get; set; } = 12000;
        /// <summary>End of the background window, in m.</summary>
        public float RoNMax { get; set; } = 14000;
        /// <summary>SNR threshold that ends the usable range.</summary>
        public float SNRhd { get; set; } = 3;
        /// <summary>Aerosol extinction-to-backscatter ratio, in sr.</summary>
        public float Sa { get; set; } = 50;
        public float[] Overlap { get; set; } = Filled(1f);
        public float[] Afterpulse { get; set; } = Filled(0f);

        private static float[] Filled(float value)
        {
            float[] values = new float[2000];
            for (int i = 0; i < values.Length; i++)
                values[i] = value;
            return values;
        }
    }
}
