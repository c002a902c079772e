namespace VELNONIA.OzData
{
    /// <summary>
    /// The products a channel can be shown as, one bit each. The files name the same product
    /// differently; the names of one product share its value.
    /// </summary>
    public enum OzDataType
    {
        NoType = 0,
        None = NoType,

        /// <summary>Squared-range corrected signal (ComputePR2).</summary>
        SquaredSignal = 0x01,
        PR2 = SquaredSignal,
        Pr2 = SquaredSignal,

        /// <summary>Signal-to-noise ratio (ComputeSNR).</summary>
        SignaToNoise = 0x02,
        SNR = SignaToNoise,
        Snr = SignaToNoise,

        /// <summary>Aerosol extinction (ComputeExt).</summary>
        Extinction = 0x04,
        EXT = Extinction,
        Eu = Extinction,
        Ext = Extinction,

        /// <summary>Ozone (ComputeOz).</summary>
        CO3 = 0x08,
        OZ = CO3,
        O3 = CO3,
        Oz = CO3,

        /// <summary>Signal corrected for afterpulse and overlap.</summary>
        CorrectedSignal = 0x10,
        TC = CorrectedSignal,
        Photon = CorrectedSignal,
        ProfileView = CorrectedSignal,

        /// <summary>Signal with the background removed (ComputeRawByEaseNoise).</summary>
        BackgroundSignal = 0x20,
        RAW3 = BackgroundSignal,
        NoiseII = BackgroundSignal,
        Noise = BackgroundSignal,

        OzConcentration = 0x40,

        /// <summary>Molecular extinction (ComputeOzextM).</summary>
        Backscatter = 0x80,
        OZEXTM = Backscatter,
        O3ExtM = Backscatter,

        /// <summary>Molecular backscatter (ComputeOzBsM).</summary>
        NR = 0x100,
        OZBSM = NR,
        O3Dial = NR,

        /// <summary>Device state (laser, temperatures, humidity).</summary>
        LidarState = 0x200,
    }
}
