namespace Flux.Data
{
    /// <summary>
    /// Wind at one range: speed in m/s (NaN when not measured) and direction in degrees.
    /// </summary>
    public class WindSimpleData
    {
        public float Range { get; set; }

        public float WindSpeed { get; set; }

        public float WindDirection { get; set; }
    }
}
