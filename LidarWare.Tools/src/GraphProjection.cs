namespace LidarWare.Tools
{
    /// <summary>
    /// How a profile's ranges become heights on a chart. Horizontal takes the ranges as they are,
    /// Vertical takes range * sin(pitch), HeightOverGroud range * cos(pitch). BirdsEye and OnTop
    /// look down on a beam pointing up and give its height, as Vertical does. Polar is a view of
    /// its own.
    /// </summary>
    public enum GraphProjection
    {
        Horizontal = 0,
        Vertical = 1,
        HeightOverGroud = 2,
        Polar = 3,
        BirdsEye = Vertical,
        OnTop = Vertical,
    }
}
