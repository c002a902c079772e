/*
 * Plots one scalar series as a line against acquisition time and shows the value nearest the
 * vertical cursor in the line's legend entry. Each AddData call appends one (time, value) point to
 * an ObservableDataSource. The cursor handler searches that collection and updates the
 * ShowValueLengendItem attached as the graph's legend description.
 */
using LidarWare.Controls.WPF;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LidarWare.Tools;

namespace VELNONIA.DataVisualBuilder
{
    public class LineDataVisual : DataVisual
    {
        private LineGraphEx _graph;
        private string _valueStringFormat;

        public LineDataVisual(int dataType, Color lineColor, string stringFormat, string dataName)
            : base(dataType)
        {
            // The data source is always an ObservableDataSource<Point>; every other member casts
            // to it.
            _graph = new LineGraphEx() { LinePen = new Pen(new SolidColorBrush(lineColor), 1), 
                DataSource = new Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<Point>() };
            _valueStringFormat = stringFormat;
            var legendItem = new ShowValueLengendItem { DisplayName = dataName };
            Microsoft.Research.DynamicDataDisplay.Charts.NewLegend.SetDescription(_graph, legendItem);
            Panel.SetZIndex(_graph, 9);
        }

        public override void InitGraph(Plotter2DEx plot)
        {
            // The guard stops repeated calls from adding the line twice or subscribing twice,
            // while RemoveGraph unsubscribes without any check.
            if (!plot.Children.Contains(_graph))
            {
                plot.VerticalCursor.ValueChanged += VerticalCursor_ValueChanged;
                plot.Children.Add(_graph);
            }
        }

        public override void RemoveGraph(Plotter2DEx plot)
        {
            plot.VerticalCursor.ValueChanged -= VerticalCursor_ValueChanged; 
            plot.Children.Remove(_graph);
        }

        /// <summary>
        /// data must be a boxed Point and is appended unchanged.
        /// </summary>
        public override void AddData(object data)
        {
           (_graph.DataSource as ObservableDataSource<System.Windows.Point>).Collection.Add((System.Windows.Point)data);
        }

        /// <summary>
        /// Only the timestamp and the value are read; pitch, heading, resolution and projection do
        /// not affect a line point. ToFloat reads the binary as one float.
        /// </summary>
        public override void AddData(int dataType, System.Data.Linq.Binary data, double pitch, double heading, double resolution, System.DateTime accquiredAt, GraphProjection prj)
        {
             (_graph.DataSource as ObservableDataSource<System.Windows.Point>).Collection.Add(
                    new Point(accquiredAt.ToPlotValue(), data.ToFloat()));
        }

        /// <summary>
        /// data must box a float exactly; a boxed double or int fails the unboxing cast with
        /// InvalidCastException.
        /// </summary>
        public override void AddData(int dataType, object data, double pitch, double heading, double resolution, System.DateTime accquiredAt, LidarWare.Tools.GraphProjection prj)
        {
            (_graph.DataSource as ObservableDataSource<System.Windows.Point>).Collection.Add(
                    new Point(accquiredAt.ToPlotValue(), (float)data));
        }

        public override void AddData(int dataType, System.Data.Linq.Binary data, double pitch, double heading, object resolutions, System.DateTime accquiredAt, GraphProjection prj)
        {
            (_graph.DataSource as ObservableDataSource<System.Windows.Point>).Collection.Add(
                   new Point(accquiredAt.ToPlotValue(), data.ToFloat()));
        }

        public override void AddData(int dataType, object data, double pitch, double heading, object resolutions, System.DateTime accquiredAt, LidarWare.Tools.GraphProjection prj)
        {
            (_graph.DataSource as ObservableDataSource<System.Windows.Point>).Collection.Add(
                    new Point(accquiredAt.ToPlotValue(), (float)data));
        }

        public override void ClearData()
        {
            (_graph.DataSource as ObservableDataSource<Point>).Collection.Clear();
        }

        public override void SuspendeUpdate()
        {
            (_graph.DataSource as ObservableDataSource<Point>).SuspendUpdate();
        }

        public override void ResumeUpdate()
        {
            (_graph.DataSource as ObservableDataSource<Point>).ResumeUpdate();
        }

        /// <summary>
        /// Assumes points are in ascending X order, since it stops at the first point at or past
        /// the cursor. Example: points at X 10 and 20 with cursor 16 give 4 &lt; 6, so the value at
        /// 20 is shown. A cursor past the last point changes nothing, so the legend keeps its
        /// previous text.
        /// </summary>
        private void VerticalCursor_ValueChanged(object sender, CursorValueChangedEventArgs e)
        {
            var collection = ((ObservableDataSource<Point>)_graph.DataSource).Collection;
            for (int i = 0; i < collection.Count; i++)
            {
                
                if (collection[i].X >= e.Value)
                {
                    // At the first point no neighbour comparison is made. Otherwise a tie
                    // goes to the earlier point. A NaN value clears the legend text.
                    double nearestValue = (i == 0) ? collection[i].Y :
                                        (collection[i].X - e.Value) < (e.Value - collection[i-1].X) ? collection[i].Y : collection[i - 1].Y; 
                    ((ShowValueLengendItem)(Microsoft.Research.DynamicDataDisplay.Charts.NewLegend.GetDescription(_graph))).Value = Double.IsNaN(nearestValue) ? "" : string.Format(_valueStringFormat, nearestValue);
                    break;
                }
            }
        }
    }
}
