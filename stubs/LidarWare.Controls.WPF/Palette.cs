// Stand-in for the maker's WPF chart controls: keeps what it is handed, renders nothing.
using System;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace LidarWare.Controls.WPF
{
    /// <summary>
    /// A colour scale over a value range.
    /// </summary>
    public interface IRangePalette
    {
        Range<double> Range { get; set; }

        Color GetColorByRange(double value);

        event EventHandler Changed;
    }

    /// <summary>
    /// Blends linearly from blue at Range.Min to red at Range.Max, clamped outside the range.
    /// Changed is raised when the range is set.
    /// </summary>
    public class RangePalette : IRangePalette
    {
        private Range<double> _range = new Range<double>(0, 1);

        public Range<double> Range
        {
            get { return _range; }
            set
            {
                _range = value;
                if (Changed != null)
                {
                    Changed(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler Changed;

        public Color GetColorByRange(double value)
        {
            double t = Math.Max(0, Math.Min(1, (value - _range.Min) / (_range.Max - _range.Min)));
            return Color.FromRgb((byte)(255 * t), 0, (byte)(255 * (1 - t)));
        }
    }

    /// <summary>
    /// The panel showing a palette; it holds a RangePalette until another palette is set.
    /// </summary>
    public class PalettePanel : Control
    {
        public PalettePanel()
        {
            Palette = new RangePalette();
        }

        public IRangePalette Palette { get; set; }
    }
}
