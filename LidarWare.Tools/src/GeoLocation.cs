namespace LidarWare.Tools
{
    /// <summary>
    /// A position in degrees (longitude east positive, latitude north positive) with the altitude
    /// in metres.
    /// </summary>
    public class GeoLocation
    {
        public float Longitude { get; set; }
        public float Latitude { get; set; }
        public float Altitude { get; set; }
    }
}
