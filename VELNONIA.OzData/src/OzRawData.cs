using System;
using LidarWare.Tools;

namespace VELNONIA.OzData
{
    /// <summary>
    /// One raw record of the three channels: the signal per range bin of Resolution metres (bin i
    /// ends at (i+1)*Resolution) and the conditions at acquisition.
    /// </summary>
    public class OzRawData
    {
        public DateTime AcquiredAt { get; set; }
        public float[] CH266 { get; set; }
        public float[] CH289 { get; set; }
        public float[] CH316 { get; set; }
        public float[] Photon266 { get; set; }
        public float[] Photon289 { get; set; }
        public float[] Photon316 { get; set; }
        /// <summary>Number of laser shots accumulated into the profiles.</summary>
        public int AccCount { get; set; }
        public float Resolution { get; set; }
        public float Energy266 { get; set; }
        public float Energy289 { get; set; }
        public float Energy316 { get; set; }
        public float Temperature { get; set; }
        public float Baro { get; set; }
        public float Humidity { get; set; }
        public float DevTemperature { get; set; }
        public float DevHumidity { get; set; }
        public float WindSpeed { get; set; }
        public float WindDirection { get; set; }
        public GeoLocation Location { get; set; }
    }
}
