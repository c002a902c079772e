// Stand-in for the ESRI ArcGIS map client: keeps what it is handed, renders nothing.
namespace ESRI.ArcGIS.Client.Geometry
{
    /// <summary>
    /// Geometry here is bare coordinates with no spatial reference, unlike ArcGIS; an envelope is
    /// its own extent.
    /// </summary>
    public abstract class Geometry
    {
        public abstract Envelope Extent { get; }
    }

    public class MapPoint : Geometry
    {
        public MapPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }
        public double Y { get; private set; }

        /// <summary>A point's extent has no size.</summary>
        public override Envelope Extent
        {
            get { return new Envelope(X, Y, X, Y); }
        }
    }

    public class Envelope : Geometry
    {
        public Envelope(double xmin, double ymin, double xmax, double ymax)
        {
            XMin = xmin;
            YMin = ymin;
            XMax = xmax;
            YMax = ymax;
        }

        public double XMin { get; private set; }
        public double YMin { get; private set; }
        public double XMax { get; private set; }
        public double YMax { get; private set; }

        public override Envelope Extent
        {
            get { return this; }
        }
    }
}
