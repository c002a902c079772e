// Stand-in for the maker's WPF chart controls: keeps what it is handed, renders nothing.
using System.Collections.Generic;
using System.Windows;

namespace LidarWare.Controls.WPF
{
    public enum HeatmapRenderMode
    {
        Grid2D
    }

    /// <summary>
    /// A heatmap of time columns. It keeps its palette and its data source and draws nothing.
    /// </summary>
    public class Heatmap : FrameworkElement
    {
        public Heatmap()
        {
            DataSource = new HeatmapDataSource();
        }

        public HeatmapRenderMode RenderMode { get; set; }

        public IRangePalette Palette { get; set; }

        public HeatmapDataSource DataSource { get; private set; }
    }

    /// <summary>
    /// One column of the heatmap: a value and its (time, height) point per row.
    /// </summary>
    public class GridColumn<T>
    {
        public T[] Values { get; set; }

        public Point[] Points { get; set; }
    }

    /// <summary>
    /// Keeps the columns in the order they were added. Width is the column count, Height the row
    /// count of the first column; Grid[x, y] and Data[x, y] give back point and value of row y of
    /// column x.
    /// </summary>
    public class HeatmapDataSource
    {
        private readonly List<GridColumn<double>> _columns = new List<GridColumn<double>>();

        public HeatmapDataSource()
        {
            Grid = new GridValues<Point>((x, y) => _columns[x].Points[y]);
            Data = new GridValues<double>((x, y) => _columns[x].Values[y]);
        }

        public int Width
        {
            get { return _columns.Count; }
        }

        public int Height
        {
            get { return _columns.Count == 0 ? 0 : _columns[0].Points.Length; }
        }

        public GridValues<Point> Grid { get; private set; }

        public GridValues<double> Data { get; private set; }

        public void AddColumn(GridColumn<double> column)
        {
            _columns.Add(column);
        }

        public void Clear()
        {
            _columns.Clear();
        }

        /// <summary>
        /// Redraws are a drawing matter; the columns are kept the same either way.
        /// </summary>
        public void SuspendUpdate()
        {
        }

        public void ResumeUpdate()
        {
        }
    }

    /// <summary>
    /// Read-only [column, row] view on the kept columns.
    /// </summary>
    public class GridValues<T>
    {
        private readonly System.Func<int, int, T> _get;

        internal GridValues(System.Func<int, int, T> get)
        {
            _get = get;
        }

        public T this[int x, int y]
        {
            get { return _get(x, y); }
        }
    }
}
