namespace VELNONIA.OzData
{
    /// <summary>
    /// Unit of the ozone concentration. The files name the same unit in several ways; the aliases
    /// share one value.
    /// </summary>
    public enum OzDataUnit
    {
        /// <summary>No unit.</summary>
        none = 0,
        ozuConcentrationNo = none,
        /// <summary>mg/m³.</summary>
        mg_m3 = 1,
        ozuConcentrationMg = mg_m3,
        /// <summary>µg/m³, the unit the retrieval itself gives.</summary>
        ug_m3 = 2,
        ozuConcentrationUg = ug_m3,
        Meter = ug_m3,
        DSU = ug_m3,
        /// <summary>Mixing ratio in ppb: µg/m³ times 22.4 / 48.</summary>
        ozuMixRatio = 3,
        Radio = ozuMixRatio,
        DU = ozuMixRatio,
    }
}
