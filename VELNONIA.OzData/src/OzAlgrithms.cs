using System;

namespace VELNONIA.OzData
{
    /// <summary>
    /// The products the views select, one bit each (A1 .. A22). The generic names keep the bits
    /// of DefaultGraphSettings; the ozone names take the bits in the order of
    /// OzAlgrithmNameConverter. Each per-channel bit names one channel and one OzDataType.
    /// </summary>
    [Flags]
    public enum OzAlgrithms
    {
        NoAlgrithm = 0,
        None = NoAlgrithm,

        A1 = 0x000001,
        A2 = 0x000002,
        A3 = 0x000004,
        A4 = 0x000008,
        A5 = 0x000010,
        A6 = 0x000020,
        A7 = 0x000040,
        A8 = 0x000080,
        A9 = 0x000100,
        A10 = 0x000200,
        A11 = 0x000400,
        A12 = 0x000800,
        A13 = 0x001000,
        A14 = 0x002000,
        A15 = 0x004000,
        A16 = 0x008000,
        A17 = 0x010000,
        A18 = 0x020000,
        A19 = 0x040000,
        A20 = 0x080000,
        A21 = 0x100000,
        A22 = 0x200000,

        Raw = A1,
        Denoising = A2,
        SignalFiltering = A3,
        MergingSeperated = A4,
        TP_Calibration = A5,
        RangeCorrection = A6,
        Normalization = A7,
        SigmoidNorm = A8,
        Scattering = A9,
        OpticalDepth = A10,
        AerosolParticle = A11,
        ExtinctionCoefficient = A12,
        Backscattering = A13,
        AngstromExponent = A14,
        SurfaceDetection = A15,
        BackscatteringRatio = A16,
        ColorRatio = A17,
        DepolarizationRatio = A18,
        DepolarizationRatio1 = A19,
        BackscatteringR = A20,
        BackscatteringT = A21,
        BackscatteringRT = A22,

        /// <summary>Ozone (OzDataType.CO3), from all three channels.</summary>
        CO3 = A1,
        ReflectivityDBZ = A1,
        CorrectedSignal266 = A2,
        CorrectedSignal289 = A3,
        CorrectedSignal316 = A4,
        BackgroundSignal266 = A5,
        BackgroundSignal289 = A6,
        BackgroundSignal316 = A7,
        Square266 = A8,
        Square289 = A9,
        Square316 = A10,
        Extinction266 = A11,
        Extinction289 = A12,
        Extinction316 = A13,
        /// <summary>Atmospheric (molecular) extinction: OzDataType.OZEXTM.</summary>
        NR266 = A14,
        NR289 = A15,
        NR316 = A16,
        /// <summary>Atmospheric (molecular) backscatter: OzDataType.OZBSM.</summary>
        Backscatter266 = A17,
        Backscatter289 = A18,
        Backscatter316 = A19,
        Snr266 = A20,
        Snr289 = A21,
        Snr316 = A22,

        // The names ExportDialog offers when diagnostic mode is off stand for the final products:
        // the ozone mixing ratio, the aerosol (cloud) extinction of each channel and the
        // atmospheric extinction, which follows pressure and temperature, of each channel.
        TropopauseMixRatio = CO3,
        CloudHeight = Extinction266,
        CloudThickness = Extinction289,
        CloudOpticalThickness = Extinction316,
        TropopausePressure = NR266,
        TropopauseTemperature = NR289,
        TropopauseHeight = NR316,
    }
}
