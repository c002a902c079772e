using System;

namespace LidarWare.Tools
{
    public static class GeoHelper
    {
        /// <summary>
        /// Degrees, minutes and seconds with the hemisphere letter, longitude first, then the
        /// altitude: 116.5, 39.75, 50 gives "E116°30'00" N39°45'00" 50m".
        /// </summary>
        public static string GetLocationStringFormat(GeoLocation location)
        {
            return string.Format("{0} {1} {2:F0}m",
                ToDms(location.Longitude, 'E', 'W'), ToDms(location.Latitude, 'N', 'S'), location.Altitude);
        }

        private static string ToDms(double degrees, char positive, char negative)
        {
            int seconds = (int)Math.Round(Math.Abs(degrees) * 3600);
            return string.Format("{0}{1}°{2:D2}'{3:D2}\"", degrees < 0 ? negative : positive,
                seconds / 3600, seconds / 60 % 60, seconds % 60);
        }
    }
}
