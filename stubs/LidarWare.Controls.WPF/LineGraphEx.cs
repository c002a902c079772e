// Stand-in for the maker's WPF chart controls: keeps what it is handed, renders nothing.
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace LidarWare.Controls.WPF
{
    /// <summary>
    /// A line through the points of its data source, drawn with LinePen; here it only keeps both.
    /// </summary>
    public class LineGraphEx : FrameworkElement
    {
        public Pen LinePen { get; set; }

        public IPointDataSource DataSource { get; set; }
    }

    /// <summary>
    /// A line drawn in square steps between the points.
    /// </summary>
    public class PointBasedSqareGraph : LineGraphEx
    {
    }

    /// <summary>
    /// A legend entry showing a name and the value at the cursor.
    /// </summary>
    public class ShowValueLengendItem
    {
        public string DisplayName { get; set; }

        public string Value { get; set; }
    }
}
