// Stand-in for the ESRI ArcGIS map client: keeps what it is handed, renders nothing.
using System;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.Client.Projection
{
    /// <summary>
    /// Spherical (web) Mercator on the WGS-84 semi-major axis.
    /// </summary>
    public class WebMercator
    {
        const double R = 6378137.0;

        /// <summary>
        /// Projects a point given in degrees (x longitude, y latitude) to metres.
        /// </summary>
        public Geometry.Geometry FromGeographic(Geometry.Geometry geographic)
        {
            MapPoint p = (MapPoint)geographic;
            double x = p.X * Math.PI / 180 * R;
            double y = Math.Log(Math.Tan(Math.PI / 4 + p.Y * Math.PI / 360)) * R;
            return new MapPoint(x, y);
        }
    }
}
