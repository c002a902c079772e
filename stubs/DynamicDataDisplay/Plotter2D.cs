// Stand-in for the DynamicDataDisplay chart library: keeps what it is handed, renders nothing.
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Markup;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// A plot area: keeps its children, the visible data rectangle and its vertical axis. It draws nothing.
    /// </summary>
    [ContentProperty("Children")]
    public class Plotter2D : Control
    {
        public Plotter2D()
        {
            Children = new PlotterChildrenCollection(this);
            Viewport = new Viewport2D(this);
            VerticalAxis = new NumericAxis();
        }

        public PlotterChildrenCollection Children { get; private set; }

        public Viewport2D Viewport { get; private set; }

        public DataRect Visible { get; set; }

        public NumericAxis VerticalAxis { get; private set; }

        /// <summary>
        /// Fitting the view is a drawing matter; nothing is drawn here, so nothing changes.
        /// </summary>
        public void FitToView()
        {
        }
    }

    /// <summary>
    /// The plotter's children. A viewport element added here learns its plotter, and loses it on
    /// removal.
    /// </summary>
    public class PlotterChildrenCollection : Collection<object>
    {
        private readonly Plotter2D _plotter;

        internal PlotterChildrenCollection(Plotter2D plotter)
        {
            _plotter = plotter;
        }

        protected override void InsertItem(int index, object item)
        {
            base.InsertItem(index, item);
            ViewportElement2D element = item as ViewportElement2D;
            if (element != null)
            {
                element.Plotter2D = _plotter;
            }
        }

        protected override void RemoveItem(int index)
        {
            ViewportElement2D element = this[index] as ViewportElement2D;
            if (element != null)
            {
                element.Plotter2D = null;
            }
            base.RemoveItem(index);
        }
    }
}
