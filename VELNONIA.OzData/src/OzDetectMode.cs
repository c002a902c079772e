namespace VELNONIA.OzData
{
    /// <summary>
    /// How the lidar is operated. Normal operation is the fixed, sustained one.
    /// </summary>
    public enum OzDetectMode
    {
        FixedSustained = 0,
        Normal = FixedSustained,
        FixedIntermittent = 1,
        Sailing = 2,
    }
}
