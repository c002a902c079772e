// Stand-in for the DynamicDataDisplay chart library: keeps what it is handed, renders nothing.
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// The plotter's viewport: maps data to the plotter's screen area, and keeps the content
    /// bounds each element sets on itself.
    /// </summary>
    public class Viewport2D
    {
        private readonly Plotter2D _plotter;

        internal Viewport2D(Plotter2D plotter)
        {
            _plotter = plotter;
        }

        public CoordinateTransform Transform
        {
            get { return new CoordinateTransform(_plotter.Visible, new Rect(0, 0, _plotter.ActualWidth, _plotter.ActualHeight)); }
        }

        public static readonly DependencyProperty ContentBoundsProperty = DependencyProperty.RegisterAttached(
            "ContentBounds", typeof(DataRect), typeof(Viewport2D), new PropertyMetadata(new DataRect()));

        public static void SetContentBounds(DependencyObject obj, DataRect value)
        {
            obj.SetValue(ContentBoundsProperty, value);
        }
    }

    /// <summary>
    /// Linear map from the visible data rectangle to the screen rectangle; screen y grows downward.
    /// </summary>
    public class CoordinateTransform
    {
        public CoordinateTransform(DataRect visible, Rect screenRect)
        {
            Visible = visible;
            ScreenRect = screenRect;
        }

        public DataRect Visible { get; private set; }

        public Rect ScreenRect { get; private set; }
    }

    public static class CoordinateTransformExtensions
    {
        public static Point DataToScreen(this Point pt, CoordinateTransform transform)
        {
            DataRect v = transform.Visible;
            Rect s = transform.ScreenRect;
            return new Point(s.Left + (pt.X - v.XMin) / v.Width * s.Width,
                             s.Bottom - (pt.Y - v.YMin) / v.Height * s.Height);
        }
    }
}
