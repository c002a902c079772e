// Stand-in for the maker's WPF chart controls: keeps what it is handed, renders nothing.
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

namespace LidarWare.Controls.WPF
{
    /// <summary>
    /// A tab control whose tabs carry titles.
    /// </summary>
    public class TitledTabControl : TabControl
    {
    }

    /// <summary>
    /// Keeps the vertical (height) range a plotter may show.
    /// </summary>
    public class FixedVerticalRangeRestriction : ViewportRestriction
    {
        public FixedVerticalRangeRestriction(double min, double max)
        {
            Range = new Range<double>(min, max);
        }

        public Range<double> Range { get; set; }
    }
}

namespace LidarWare.Controls
{
    public class ListBoxEx : ListBox
    {
    }
}
