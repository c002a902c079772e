// Stand-in for the maker's WPF chart controls: keeps what it is handed, renders nothing.
using System;
using System.Collections.ObjectModel;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

namespace LidarWare.Controls.WPF
{
    /// <summary>
    /// A plotter with a vertical (time) and a horizontal (height) cursor and a list of viewport
    /// restrictions. Long operations and loading draw nothing here.
    /// </summary>
    public class Plotter2DEx : Plotter2D
    {
        public Plotter2DEx()
        {
            VerticalCursor = new PlotterCursor();
            HorizontalCursor = new PlotterCursor();
            Restrictions = new ObservableCollection<ViewportRestriction>();
        }

        public PlotterCursor VerticalCursor { get; private set; }

        public PlotterCursor HorizontalCursor { get; private set; }

        public double HorizontalCursorValue
        {
            get { return HorizontalCursor.Value; }
            set { HorizontalCursor.Value = value; }
        }

        public ObservableCollection<ViewportRestriction> Restrictions { get; private set; }

        public void BeginLongOperation()
        {
        }

        public void EndLongOperation()
        {
        }

        public void PerformLoad()
        {
        }
    }

    /// <summary>
    /// A cursor line at a data value; ValueChanged is raised when a different value is set.
    /// </summary>
    public class PlotterCursor
    {
        private double _value;

        public double Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    if (ValueChanged != null)
                    {
                        ValueChanged(this, new CursorValueChangedEventArgs(value));
                    }
                }
            }
        }

        public event EventHandler<CursorValueChangedEventArgs> ValueChanged;
    }

    public class CursorValueChangedEventArgs : EventArgs
    {
        public CursorValueChangedEventArgs(double value)
        {
            Value = value;
        }

        public double Value { get; private set; }
    }
}
