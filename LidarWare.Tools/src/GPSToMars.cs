/*
 * Shifts a point in three steps: two polynomial-and-sine functions turn its distance from 105°E,
 * 35°N into north and east offsets, the ellipsoid's radii of curvature at its latitude turn those
 * into degrees, and the degrees are added.
 */
using System;

namespace LidarWare.Tools
{
    /// <summary>
    /// Shifts GPS positions (WGS-84) to the GCJ-02 datum that the maps of China are drawn in.
    /// </summary>
    public static class GPSToMars
    {
        const double A = 6378245.0;
        const double EE = 0.00669342162296594323;

        /// <summary>
        /// Returns a new location with the shifted longitude and latitude and the same altitude;
        /// outside China, where GCJ-02 is not used, the position is returned unshifted.
        /// </summary>
        public static GeoLocation ToMars(GeoLocation location)
        {
            double lon = location.Longitude;
            double lat = location.Latitude;
            // Both branches build a new GeoLocation, so the caller's object is left unchanged.
            if (lon < 72.004 || lon > 137.8347 || lat < 0.8293 || lat > 55.8271)
                return new GeoLocation() { Longitude = location.Longitude, Latitude = location.Latitude, Altitude = location.Altitude };

            // At exactly 105°E, 35°N, x = y = 0 and every sine vanishes, so TransformLat gives
            // -100 and TransformLon 300.
            double dLat = TransformLat(lon - 105.0, lat - 35.0);
            double dLon = TransformLon(lon - 105.0, lat - 35.0);
            double radLat = lat / 180.0 * Math.PI;
            double magic = Math.Sin(radLat);
            magic = 1 - EE * magic * magic;
            double sqrtMagic = Math.Sqrt(magic);
            // Dividing by the meridian radius A(1 - EE) / magic^1.5 times π/180 turns the offset
            // into degrees; at 35°N, -100 becomes about -0.0009°.
            dLat = (dLat * 180.0) / ((A * (1 - EE)) / (magic * sqrtMagic) * Math.PI);
            // The east step uses the parallel's radius A / √magic · cos(lat); at 35°N, 300 becomes
            // about +0.0033°, giving roughly (105.0033, 34.9991).
            dLon = (dLon * 180.0) / (A / sqrtMagic * Math.Cos(radLat) * Math.PI);
            return new GeoLocation() { Longitude = (float)(lon + dLon), Latitude = (float)(lat + dLat), Altitude = location.Altitude };
        }

        /// <summary>
        /// Math.Abs keeps Sqrt defined west of 105°E, where x is negative.
        /// </summary>
        static double TransformLat(double x, double y)
        {
            double ret = -100.0 + 2.0 * x + 3.0 * y + 0.2 * y * y + 0.1 * x * y + 0.2 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(y * Math.PI) + 40.0 * Math.Sin(y / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (160.0 * Math.Sin(y / 12.0 * Math.PI) + 320 * Math.Sin(y * Math.PI / 30.0)) * 2.0 / 3.0;
            return ret;
        }

        static double TransformLon(double x, double y)
        {
            double ret = 300.0 + x + 2.0 * y + 0.1 * x * x + 0.1 * x * y + 0.1 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(x * Math.PI) + 40.0 * Math.Sin(x / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (150.0 * Math.Sin(x / 12.0 * Math.PI) + 300.0 * Math.Sin(x / 30.0 * Math.PI)) * 2.0 / 3.0;
            return ret;
        }
    }
}
