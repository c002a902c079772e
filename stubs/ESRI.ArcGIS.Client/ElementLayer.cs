// Stand-in for the ESRI ArcGIS map client: keeps what it is handed, renders nothing.
using System.Windows;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.Client
{
    /// <summary>
    /// The map layer that holds UI elements; each element keeps the envelope it is placed at.
    /// </summary>
    public class ElementLayer
    {
        public static readonly DependencyProperty EnvelopeProperty =
            DependencyProperty.RegisterAttached("Envelope", typeof(Envelope), typeof(ElementLayer), new PropertyMetadata(null));

        public static void SetEnvelope(UIElement element, Envelope envelope)
        {
            element.SetValue(EnvelopeProperty, envelope);
        }
    }
}
