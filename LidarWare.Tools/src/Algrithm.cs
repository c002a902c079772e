using System;

namespace LidarWare.Tools
{
    /// <summary>
    /// Products of the two-channel particulate lidar. Each product is one bit, so a set of products
    /// is a mask.
    /// </summary>
    [Flags]
    public enum Algrithm
    {
        None = 0,
        RawA = 0x1,
        RawB = 0x2,
        AerosolOpdeth = 0x4,
        Bottomnb = 0x8,
        ChA_PRTotal = 0x10,
        ChB_PRTotal = 0x20,
        DepolariztionRatio = 0x40,
        PBL = 0x80,
        PM10 = 0x100,
        PM2_5 = 0x200,
        ExtinctionOfDust = 0x400,
        ExtinctionOfSphere = 0x800,
        ExtCoeff = 0x1000,
        AerosolExtCoeff = 0x2000,
        BackCoeff = 0x4000,
        AerosolBackCoeff = 0x8000,
        Visibility = 0x10000,
        ChA_SNR = 0x20000,
        ChB_SNR = 0x40000,
        TotalPRDerivative = 0x80000,
        rMax = 0x100000,
        LnPr2 = 0x200000,
        AtmoTransmittance = 0x400000,
    }
}
