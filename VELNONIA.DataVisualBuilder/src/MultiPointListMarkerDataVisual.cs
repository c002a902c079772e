/*
 * Plots several parallel series from a single array of values per acquisition, with one
 * PointBasedSqareGraph per colour, and shows each series' value nearest the vertical cursor in its
 * own legend entry. Index j of every incoming array goes to graph j, so the array length, the
 * colour count and the name count must line up. The cursor handler runs the same nearest-point
 * search as the single-line visual, once per graph.
 */
using LidarWare.Controls.WPF;
using LidarWare.Tools;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Linq;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VELNONIA.DataVisualBuilder
{
    public class MultiPointListMarkerDataVisual : DataVisual
    {
        public MultiPointListMarkerDataVisual(int dataType, string valueStringFormat, Color[] lineColors, string[] dataNames)
            : base(dataType)
        {
            _valueStringFormat = valueStringFormat;
            // The colour array fixes the number of series, and dataNames must have at least that
            // many entries. Legend names get the index appended, so a name N at index 2 becomes "N
            // : [2]".
            _graphs = new PointBasedSqareGraph[lineColors.Length];
            for (int i = 0; i < lineColors.Length; i++)
            {
                _graphs[i] = new PointBasedSqareGraph()
                {
                    LinePen = new Pen(new SolidColorBrush(lineColors[i]), 1),
                    DataSource = new Microsoft.Research.DynamicDataDisplay.DataSources.ObservableDataSource<Point>()
                };
                Panel.SetZIndex(_graphs[i], 9);
                var legendItem = new ShowValueLengendItem { DisplayName = dataNames[i] + $" : [{i}]" };
                Microsoft.Research.DynamicDataDisplay.Charts.NewLegend.SetDescription(_graphs[i], legendItem);
            }
        }
        private PointBasedSqareGraph[] _graphs;
        private string _valueStringFormat;

        public override void InitGraph(Plotter2DEx plot)
        {
            for (int i = 0; i < _graphs.Length; i++)
            {
                // Only missing graphs are added, but the cursor subscription below is made on
                // every call, and each RemoveGraph takes away one subscription.
                if (!plot.Children.Contains(_graphs[i]))
                {
                    plot.Children.Add(_graphs[i]);
                }
            }
            plot.VerticalCursor.ValueChanged += VerticalCursor_ValueChanged;
        }

        public override void RemoveGraph(Plotter2DEx plot)
        {
            for (int i = 0; i < _graphs.Length; i++)
            {
                plot.Children.Remove(_graphs[i]);
            }
            plot.VerticalCursor.ValueChanged -= VerticalCursor_ValueChanged; 
        }

        private void VerticalCursor_ValueChanged(object sender, CursorValueChangedEventArgs e)
        {
            // Each graph is searched on its own, so series with different X values can show values
            // from different times. Points must be in ascending X; a cursor past a graph's last
            // point leaves that legend unchanged, ties go to the earlier point and NaN shows empty
            // text.
            for (int j = 0; j < _graphs.Length; j++)
            {
                var collection = ((ObservableDataSource<Point>)_graphs[j].DataSource).Collection;
                for (int i = 0; i < collection.Count; i++)
                {

                    if (collection[i].X >= e.Value)
                    {
                        double nearestValue = (i == 0) ? collection[i].Y :
                                            (collection[i].X - e.Value) < (e.Value - collection[i - 1].X) ? collection[i].Y : collection[i - 1].Y;
                        ((ShowValueLengendItem)(Microsoft.Research.DynamicDataDisplay.Charts.NewLegend.GetDescription(_graphs[j]))).Value = Double.IsNaN(nearestValue) ? "" : string.Format(_valueStringFormat, nearestValue);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// data must be a Point[] with at least one entry per graph; entry j goes to graph j
        /// unchanged.
        /// </summary>
        public override void AddData(object data)
        {
            for (int j = 0; j < _graphs.Length; j++)
            {
                (_graphs[j].DataSource as ObservableDataSource<System.Windows.Point>).Collection.Add(((Point[])data)[j]);
            }
        }

        /// <summary>
        /// All series get the same timestamp. The length check is a Debug.Assert, so it runs only
        /// in debug builds. In other builds a shorter array throws IndexOutOfRangeException and a
        /// longer one has its extra values ignored.
        /// </summary>
        public override void AddData(int dataType, Binary data, double pitch, double heading, double resolution2, DateTime accquiredAt, GraphProjection prj)
        {
            float[] vals = data.ToFloatArray();
            double nDate = accquiredAt.ToPlotValue();
            Debug.Assert(vals.Length == _graphs.Length);
            for (int j = 0; j < _graphs.Length; j++)
            {
                (_graphs[j].DataSource as ObservableDataSource<System.Windows.Point>).Collection.Add(
                    new Point(nDate, vals[j]));
            }
        }

        /// <summary>
        /// data must be a float[], or the cast throws; apart from that, this works like the binary
        /// overload.
        /// </summary>
        public override void AddData(int dataType, object data, double pitch, double heading, double resolution, DateTime accquiredAt, GraphProjection prj)
        {
            float[] vals = (float[])data;
            double nDate = accquiredAt.ToPlotValue();
            Debug.Assert(vals.Length == _graphs.Length);
            for (int j = 0; j < _graphs.Length; j++)
            {
                (_graphs[j].DataSource as ObservableDataSource<System.Windows.Point>).Collection.Add(
                    new Point(nDate, vals[j]));
            }
        }

        public override void ClearData()
        {
            for (int i = 0; i < _graphs.Length; i++)
            {
                (_graphs[i].DataSource as ObservableDataSource<Point>).Collection.Clear();
            }
        }

        /// <summary>
        /// Suspend and resume reach every graph's source, so a batch of AddData calls can be
        /// bracketed as one.
        /// </summary>
        public override void SuspendeUpdate()
        {
            for (int i = 0; i < _graphs.Length; i++)
            {
                (_graphs[i].DataSource as ObservableDataSource<Point>).SuspendUpdate();
            }
        }

        public override void ResumeUpdate()
        {
            for (int i = 0; i < _graphs.Length; i++)
            {
                (_graphs[i].DataSource as ObservableDataSource<Point>).ResumeUpdate();
            }
        }

        /// <summary>
        /// Per-cell ranges do not apply to point series, so these overloads forward with a
        /// resolution of 0.0, which the target does not read.
        /// </summary>
        public override void AddData(int dataType, Binary data, double pitch, double heading, object resolutions, DateTime accquiredAt, GraphProjection prj)
        {
            AddData(dataType, data, pitch, heading, 0.0, accquiredAt, prj);
        }

        public override void AddData(int dataType, object data, double pitch, double heading, object resolutions, DateTime accquiredAt, GraphProjection prj)
        {
            AddData(dataType, data, pitch, heading, 0.0, accquiredAt, prj);
        }
    }
}
