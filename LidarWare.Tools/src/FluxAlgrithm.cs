/*
 * Twenty-nine product bits fitting a positive int; up to 0x100000 the names pair up one for one
 * with Algrithm's, and above that they name wind and flux products.
 */
using System;

namespace LidarWare.Tools
{
    /// <summary>
    /// Products of the particulate flux lidar. Each product is one bit, so a set of products is a
    /// mask.
    /// </summary>
    [Flags]
    public enum FluxAlgrithm
    {
        /// <summary>
        /// Zero selects nothing, and Enum.HasFlag(_NONE) is true for every value, so test for it by
        /// equality.
        /// </summary>
        _NONE = 0,
        RAW_A = 0x1,
        RAW_B = 0x2,
        GRID_AOD = 0x4,
        GRID_BOTTOM_NB = 0x8,
        PR2_A = 0x10,
        PR2_B = 0x20,
        GRID_DEPOL_RATIO = 0x40,
        GRID_PBL = 0x80,
        GRID_PM10 = 0x100,
        PM2_5 = 0x200,
        GRID_DUST_EXT = 0x400,
        GRID_SPHERE_EXT = 0x800,
        GRID_EXT_COEFF = 0x1000,
        GRID_AEROSOL_EXT_COEFF = 0x2000,
        GRID_BACK_COEFF = 0x4000,
        GRID_AEROSOL_BACK_COEFF = 0x8000,
        GRID_VISIBILITY = 0x10000,
        RAW_SNR_A = 0x20000,
        RAW_SNR_B = 0x40000,
        PR2_DP = 0x80000,
        PR2_TP_MAX = 0x100000,
        /// <summary>
        /// Algrithm uses this bit for LnPr2, so masks cast between the two enums differ from here
        /// up.
        /// </summary>
        GRID_SPHERE_WIND_DIRECTOR = 0x200000,
        GRID_SPHERE_WIND_SPEED = 0x400000,
        GRID_SPHERE_WIND_ANGLE = 0x800000,
        GRID_DUST_EMIT_MONITOR_COEFF = 0x1000000,
        PM10_FLUX = 0x2000000,
        GRID_DUST_DEPOSIT_NUM_FLUX = 0x4000000,
        PM2_5_FLUX = 0x8000000,
        GRID_SAHARA_SPHERE_WIND_SPEED = 0x10000000,
    }
}
