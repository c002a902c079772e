/*
 * Shows a sequence of float profiles as a 2D heatmap grid, with one column per acquisition time,
 * and reports the row or column under the plotter cursors. MakeHeatmapData turns incoming data
 * into a GridColumn. It fits the column to the grid's current height and places each cell at a
 * height derived from the range step (or per-cell ranges) and the chosen projection; AddData then
 * appends that column to the data source. InitGraph attaches the heatmap and the cursor handlers,
 * which read the data source's Grid and Data to build point lists for the callbacks. RemoveGraph
 * detaches everything and empties the data source.
 */
using LidarWare.Controls.WPF;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Windows;
using LidarWare.Tools;

namespace VELNONIA.DataVisualBuilder
{
    public class HeatmapDataVisual : DataVisual
    {
        public delegate void OnCursorChangedDelegate(List<Point> datas);
        public delegate void OnHeatmapDataInitializedDelegate(int dataType);
        public delegate void OnHeatmapDataRemovingDelegate(int dataType);

        private Heatmap _graph;
        private string _valueStringFormat;
        /// <summary>
        /// These buffers are reused: the same list instance is passed to a cursor callback on every
        /// move and is cleared before the next one is built, so a receiver that keeps the list sees
        /// it change.
        /// </summary>
        private List<Point> _lstVerticalDatas = new List<Point>();
        private List<Point> _lstHorizonDatas = new List<Point>();

        public OnCursorChangedDelegate OnVerticalCursorChangedCallback;
        public OnCursorChangedDelegate OnHorizonCursorChangedCallback;
        /// <summary>
        /// The initialized callback gets DataType at the end of every InitGraph call. The removing
        /// callback gets it at the start of every RemoveGraph call, while the heatmap is still in
        /// the plot.
        /// </summary>
        public OnHeatmapDataInitializedDelegate OnHeatmapDataInitializedCallback;
        public OnHeatmapDataRemovingDelegate OnHeatmapDataRemovingCallback;

        public HeatmapDataVisual(int dataType, string valueStringFormat, IRangePalette palette, OnCursorChangedDelegate cbOnVerticalCursorChanged = null, OnCursorChangedDelegate cbOnHorizonCursorChanged = null, OnHeatmapDataInitializedDelegate cbOnHeatmapDataInitialized = null, OnHeatmapDataRemovingDelegate cbOnHeatmapDataRemoving = null)
            : base(dataType)
        {
            _valueStringFormat = valueStringFormat;
            _graph = new Heatmap() { RenderMode = HeatmapRenderMode.Grid2D };
            _graph.Palette = palette;
            OnVerticalCursorChangedCallback = cbOnVerticalCursorChanged;
            OnHorizonCursorChangedCallback = cbOnHorizonCursorChanged;
            OnHeatmapDataInitializedCallback = cbOnHeatmapDataInitialized;
            OnHeatmapDataRemovingCallback = cbOnHeatmapDataRemoving;
        }

        public Heatmap Graph
        {
            get { return _graph; }
        }

        public string ValueStringFormat
        {
            get { return _valueStringFormat; }
        }

        public override void InitGraph(Plotter2DEx plot)
        {
            // The containment check stops a repeated InitGraph from adding the heatmap twice or
            // subscribing the cursor handlers twice; the initialized callback still fires on every
            // call.
            if (!plot.Children.Contains(_graph))
            {
                plot.Children.Add(_graph);
                plot.VerticalCursor.ValueChanged += VerticalCursor_ValueChanged;
                plot.HorizontalCursor.ValueChanged += HorizontalCursor_ValueChanged;
            }
            if (OnHeatmapDataInitializedCallback != null)
            {
                OnHeatmapDataInitializedCallback(this.DataType);
            }
        }

        public override void RemoveGraph(Plotter2DEx plot)
        {
            // The removing callback runs first, so a receiver can still reach the heatmap in the
            // plot and its data.
            if (OnHeatmapDataRemovingCallback != null)
            {
                OnHeatmapDataRemovingCallback(this.DataType);
            }
            plot.VerticalCursor.ValueChanged -= VerticalCursor_ValueChanged; 
            plot.HorizontalCursor.ValueChanged -= HorizontalCursor_ValueChanged;
            plot.Children.Remove(_graph);
            // Removal also empties the data source, so a later InitGraph starts from an empty
            // grid.
            _graph.DataSource.Clear();
        }

        public override void ClearData()
        {
            if (Graph != null)
            { Graph.DataSource.Clear(); }
        }

        /// <summary>
        /// SuspendeUpdate and ResumeUpdate forward to the data source so a batch of AddData calls
        /// can be bracketed.
        /// </summary>
        public override void SuspendeUpdate()
        {
            if (Graph != null)
            { Graph.DataSource.SuspendUpdate(); }
        }

        public override void ResumeUpdate()
        {
            if (Graph != null)
            { Graph.DataSource.ResumeUpdate(); }
        }

        private void VerticalCursor_ValueChanged(object sender, CursorValueChangedEventArgs e)
        {
            if (OnVerticalCursorChangedCallback == null)
            {
                return;
            }
            
            // The buffer is cleared even when no column matches, so an empty list reaches the
            // callback when the cursor is outside the grid.
            _lstVerticalDatas.Clear();
            int i = -1;
            // The range test uses row 0 of the first and last columns, which assumes column X
            // grows with index. Passing it guarantees e.Value >= Grid[0,0].X, so the loop below
            // can never take the x - 1 branch at x = 0.
            if (Graph.DataSource.Width == 0 || e.Value > Graph.DataSource.Grid[Graph.DataSource.Width - 1, 0].X
                || e.Value < Graph.DataSource.Grid[0, 0].X)
            {
                i = -1; //do not found index;
            }
            else
            {
                
                for (int x = 0; x < Graph.DataSource.Width; x++)
                {
                    if (e.Value == Graph.DataSource.Grid[x, 0].X)
                    {
                        i = x;
                        break;
                    }
                    // At the first column past the cursor, the closer of it and the previous
                    // column wins, and a tie picks the later column. Example: columns at X 10 and
                    // 20 with cursor 14 give 6 > 4, so column 10; cursor 15 gives 5 > 5 false, so
                    // column 20.
                    if (e.Value < Graph.DataSource.Grid[x, 0].X)
                    {
                        i = Graph.DataSource.Grid[x, 0].X - e.Value > e.Value - Graph.DataSource.Grid[x - 1, 0].X ? x - 1 : x;
                        break;
                    }
                }
                
            }
            if (i != -1)
            {
                // Each point is (cell value, cell height), so the list describes the vertical
                // profile of the chosen column.
                for (int y = 0; y < Graph.DataSource.Height; y++)
                {
                    _lstVerticalDatas.Add(new Point(Graph.DataSource.Data[i, y], Graph.DataSource.Grid[i, y].Y));
                }
            }
          
            OnVerticalCursorChangedCallback(_lstVerticalDatas);
        }

        private void HorizontalCursor_ValueChanged(object sender, CursorValueChangedEventArgs e)
        {
            if (OnHorizonCursorChangedCallback == null)
            {
                return;
            }

            _lstHorizonDatas.Clear();
            int i = -1;
            // The range test uses only column 0's first and last row heights; the other columns
            // are searched without a bounds check of their own.
            if (Graph.DataSource.Height == 0 || e.Value > Graph.DataSource.Grid[0, Graph.DataSource.Height - 1].Y
                || e.Value < Graph.DataSource.Grid[0, 0].Y)
            {
                i = -1; //do not found index;
            }
            else
            {

                // For every column, the first row at or above the cursor height is compared with
                // the row below it. Each match adds (column time, cell value), giving the value
                // along time at that height, and a column with no such row adds nothing.
                for (int x = 0; x < Graph.DataSource.Width; x++)
                {                    
                    for (int y = 1; y < Graph.DataSource.Height; y++)
                    {
                        if (e.Value <= Graph.DataSource.Grid[x, y].Y)
                        {
                            // The closer row wins and a tie picks the upper one. Example: row
                            // heights 30 and 60 with cursor 40 give 20 > 10, so row 0 is used. Row
                            // 0 is only reached as the lower neighbour, since the scan starts at
                            // row 1.
                            i = Graph.DataSource.Grid[x, y].Y - e.Value > e.Value - Graph.DataSource.Grid[x, y - 1].Y ? y - 1 : y;
                            _lstHorizonDatas.Add(new Point(Graph.DataSource.Grid[x, i].X, Graph.DataSource.Data[x, i]));
                            break;
                        }
                    }
                }

            }        

            OnHorizonCursorChangedCallback(_lstHorizonDatas);
        }

        /// <summary>
        /// Expects a ready-made GridColumn&lt;double&gt;; any other non-null object throws
        /// InvalidCastException at the cast.
        /// </summary>
        public override void AddData(object data)
        {
            if (Graph != null)
            {
                Graph.DataSource.AddColumn((GridColumn<double>)data);
            }
        }

        /// <summary>
        /// Only the timestamp, values, range step, pitch and projection feed the column; dataType
        /// and heading are not read.
        /// </summary>
        public override void AddData(int dataType, System.Data.Linq.Binary data, double pitch, double heading, double resolution, System.DateTime accquiredAt, GraphProjection prj)
        {
            if (Graph != null)
            {
                Graph.DataSource.AddColumn(MakeHeatmapData(accquiredAt, data, resolution, pitch, prj));
            }
        }

        public override void AddData(int dataType, object data, double pitch, double heading, double resolution, System.DateTime accquiredAt, LidarWare.Tools.GraphProjection prj)
        {
            if (Graph != null)
            {
                Graph.DataSource.AddColumn(MakeHeatmapData(accquiredAt, data, resolution, pitch, prj));
            }
        }

        /// <summary>
        /// The object-resolution overloads pass per-cell ranges instead of one step to the matching
        /// MakeHeatmapData overload.
        /// </summary>
        public override void AddData(int dataType, System.Data.Linq.Binary data, double pitch, double heading, object resolutions, System.DateTime accquiredAt, LidarWare.Tools.GraphProjection prj)
        {
            if (Graph != null)
            {
                Graph.DataSource.AddColumn(MakeHeatmapData(accquiredAt, data, resolutions, pitch, prj));
            }
        }

        public override void AddData(int dataType, object data, double pitch, double heading, object resolutions, System.DateTime accquiredAt, LidarWare.Tools.GraphProjection prj)
        {
            if (Graph != null)
            {
                Graph.DataSource.AddColumn(MakeHeatmapData(accquiredAt, data, resolutions, pitch, prj));
            }
        }

        /// <summary>
        /// data must be a float[]. The first column added sets the grid height, and every later
        /// column is cut or zero-padded to that height.
        /// </summary>
        public GridColumn<double> MakeHeatmapData(System.DateTime dt, object data, double dz, double pitch, GraphProjection projection)
        {
            GridColumn<double> hData = new GridColumn<double>() { Values = ((float[])data).ToDoubleArray() };
            // Once the grid has rows, its row count wins; before that, the input length sets it.
            // Example: with grid height 100, an input of 120 values keeps the first 100, and an
            // input of 80 gets 20 zeros appended.
            hData.Points = Graph.DataSource != null && Graph.DataSource.Height != 0 ? new Point[Graph.DataSource.Height] : new Point[hData.Values.Length];                     
            if (hData.Values.Length != hData.Points.Length)
            {
                if(hData.Values.Length > hData.Points.Length)
                {
                    hData.Values = hData.Values.Take(hData.Points.Length).ToArray();
                }
                else
                {
                    double[] temp = new double[hData.Points.Length];
                    hData.Values.CopyTo(temp, 0);
                    hData.Values = temp;
                }
            }

            // Every cell in the column shares this X, which is the acquisition time converted to a
            // plot value.
            double nDate = dt.ToPlotValue();
            // Cell i sits at range (i + 1) * dz, so row 0 is one step out rather than at zero.
            // Vertical scales the step by sin(pitch) and HeightOverGroud by cos(pitch), with pitch
            // in degrees. Example: dz 30 and pitch 30 give heights 30, 60, 90 for Horizontal and
            // 15, 30, 45 for Vertical. Any other projection value leaves the points at (0, 0).
            switch (projection)
            {
                case GraphProjection.Horizontal:
                    for (int i = 0; i < hData.Points.Length; i++)
                    {
                        hData.Points[i] = new Point(nDate, (i + 1) * dz);
                    }
                    break;
                case GraphProjection.Vertical:
                    double dSine = dz * Math.Sin(pitch * Math.PI / 180.0);
                    for (int i = 0; i < hData.Points.Length; i++)
                    {
                        hData.Points[i] = new Point(nDate, (i + 1) * dSine);
                    }
                    break;
                case GraphProjection.HeightOverGroud:
                    double dCosine = dz * Math.Cos(pitch * Math.PI / 180.0);
                    for (int i = 0; i < hData.Points.Length; i++)
                    {
                        hData.Points[i] = new Point(nDate, (i + 1) * dCosine);
                    }
                    break;
            }
            return hData;
        }

        /// <summary>
        /// Converts the stored binary to floats and uses the fixed-step overload.
        /// </summary>
        public GridColumn<double> MakeHeatmapData(System.DateTime dt, System.Data.Linq.Binary bin, double dz, double pitch, GraphProjection projection)
        {
            return MakeHeatmapData(dt, bin.ToFloatArray(), dz, pitch, projection);
        }

        /// <summary>
        /// Works like the fixed-step overload, except that dzs is a float[] of per-cell ranges used
        /// directly as cell positions. It must have at least as many entries as the column height,
        /// or the indexing throws IndexOutOfRangeException.
        /// </summary>
        public GridColumn<double> MakeHeatmapData(System.DateTime dt, object data, object dzs, double pitch, GraphProjection projection)
        {
            GridColumn<double> hData = new GridColumn<double>() { Values = ((float[])data).ToDoubleArray() };
            
            double[] zs = ((float[])dzs).ToDoubleArray();
            hData.Points = Graph.DataSource != null && Graph.DataSource.Height != 0 ? new Point[Graph.DataSource.Height] : new Point[hData.Values.Length];
            if (hData.Values.Length != hData.Points.Length)
            {
                if (hData.Values.Length > hData.Points.Length)
                {
                    hData.Values = hData.Values.Take(hData.Points.Length).ToArray();
                }
                else
                {
                    double[] temp = new double[hData.Points.Length];
                    hData.Values.CopyTo(temp, 0);
                    hData.Values = temp;
                }
            }

            double nDate = dt.ToPlotValue();
            switch (projection)
            {
                case GraphProjection.Horizontal:
                    for (int i = 0; i < hData.Points.Length; i++)
                    {
                        hData.Points[i] = new Point(nDate, zs[i]);
                    }
                    break;
                case GraphProjection.Vertical:
                    // Here the sine and cosine are unit factors applied to each given range; for
                    // example, range 100 at pitch 30 gives height 50 for Vertical.
                    double dSine = Math.Sin(pitch * Math.PI / 180.0);
                    for (int i = 0; i < hData.Points.Length; i++)
                    {
                        hData.Points[i] = new Point(nDate, zs[i] * dSine);
                    }
                    break;
                case GraphProjection.HeightOverGroud:
                    double dCosine = Math.Cos(pitch * Math.PI / 180.0);
                    for (int i = 0; i < hData.Points.Length; i++)
                    {
                        hData.Points[i] = new Point(nDate, zs[i] * dCosine);
                    }
                    break;
            }
            return hData;
        }

        /// <summary>
        /// Binary counterpart of the per-cell-range overload.
        /// </summary>
        public GridColumn<double> MakeHeatmapData(System.DateTime dt, System.Data.Linq.Binary bin, object dzs, double pitch, GraphProjection projection)
        {
            return MakeHeatmapData(dt, bin.ToFloatArray(), dzs, pitch, projection);
        }
    }
}
