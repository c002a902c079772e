// Stand-in for the DynamicDataDisplay chart library: keeps what it is handed, renders nothing.
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>
    /// Keeps the legend description attached to a chart element.
    /// </summary>
    public static class NewLegend
    {
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.RegisterAttached(
            "Description", typeof(object), typeof(NewLegend), new PropertyMetadata(null));

        public static void SetDescription(DependencyObject obj, object value)
        {
            obj.SetValue(DescriptionProperty, value);
        }

        public static object GetDescription(DependencyObject obj)
        {
            return obj.GetValue(DescriptionProperty);
        }
    }
}
