using System;

namespace VELNONIA.OzDCUData
{
    /// <summary>
    /// One sample of the device state that the data collection unit reports.
    /// </summary>
    public class LidarStateData
    {
        public DateTime AcquiredAt { get; set; }
        public float Temperature { get; set; }
        public float DeviceTemperature { get; set; }
        public float CoolerTemperature { get; set; }
        public float CrystalTemperature { get; set; }
        public float Humidity { get; set; }
        public float DeviceHumidity { get; set; }
        public float LaserEnergy { get; set; }
        public float Baro { get; set; }
    }
}
