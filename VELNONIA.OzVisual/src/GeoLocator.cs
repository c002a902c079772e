/*
 * Places this control on an ArcGIS ElementLayer at the point given by Location. Each change
 * converts Location with GPSToMars.ToMars, projects the result to Web Mercator and sets the
 * element's envelope there. The static constructor points the default style key at this type so
 * its theme template applies.
 */
using System.Windows.Controls;
using LidarWare.Tools;
using System.Windows;
using System.Windows.Threading;
using ESRI.ArcGIS.Client.Projection;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client;

namespace VELNONIA.OzVisual
{
    public class GeoLocator : Control
    {
        public static readonly DependencyProperty LocationProperty;

        static GeoLocator()
        {
            GeoLocator.LocationProperty = DependencyProperty.Register("Location", typeof(GeoLocation), typeof(GeoLocator), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnLocationPropertyChanged)));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GeoLocator), new FrameworkPropertyMetadata(typeof(GeoLocator)));
        }

        public GeoLocation Location
        {
            get { return (GeoLocation)GetValue(LocationProperty); }
            set { SetValue(LocationProperty, value); }
        }

        private static void OnLocationPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as GeoLocator).OnLocationChanged();
        }

        private void OnLocationChanged()
        {
            // A null Location leaves the last envelope in place.
            if (Location != null)
            {
                var mars = GPSToMars.ToMars(Location);
                // MapPoint takes x then y, so longitude goes first; the extent of a single point
                // is a zero-size envelope.
                Geometry g = prj.FromGeographic(new MapPoint(mars.Longitude, mars.Latitude));
                ElementLayer.SetEnvelope(this, g.Extent);
            }
        }

        private WebMercator prj = new WebMercator();
    }
}
