using System;

namespace LidarWare.Tools
{
    /// <summary>
    /// One mobile (sailing) measurement run: its time window and where it took place.
    /// </summary>
    public class Sailing
    {
        public DateTime StartAt { get; set; }
        public DateTime EndAt { get; set; }
        public GeoLocation Location { get; set; }
    }
}
