// Stand-in for the DynamicDataDisplay chart library: keeps what it is handed, renders nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    /// <summary>
    /// A source of points for a graph.
    /// </summary>
    public interface IPointDataSource
    {
    }

    /// <summary>
    /// Keeps its items in Collection and the XY mapping it is handed. DataChanged follows every
    /// change of Collection; between SuspendUpdate and ResumeUpdate it is held back and raised once
    /// on resuming.
    /// </summary>
    public class ObservableDataSource<T> : IPointDataSource
    {
        private Func<T, Point> _mapping;
        private bool _suspended = false;
        private bool _changedWhileSuspended = false;

        public ObservableDataSource()
            : this(new T[0])
        {
        }

        public ObservableDataSource(IEnumerable<T> data)
        {
            Collection = new ObservableCollection<T>(data);
            Collection.CollectionChanged += (s, e) => OnDataChanged();
        }

        public ObservableCollection<T> Collection { get; private set; }

        public event EventHandler DataChanged;

        public void SetXYMapping(Func<T, Point> mapping)
        {
            _mapping = mapping;
        }

        public void SuspendUpdate()
        {
            _suspended = true;
        }

        public void ResumeUpdate()
        {
            _suspended = false;
            if (_changedWhileSuspended)
            {
                _changedWhileSuspended = false;
                OnDataChanged();
            }
        }

        private void OnDataChanged()
        {
            if (_suspended)
            {
                _changedWhileSuspended = true;
            }
            else if (DataChanged != null)
            {
                DataChanged(this, EventArgs.Empty);
            }
        }
    }

    public static class DataSourceExtensions
    {
        /// <summary>
        /// A source holding a copy of the items as they are now.
        /// </summary>
        public static IPointDataSource AsDataSource<T>(this IEnumerable<T> data)
        {
            return new ObservableDataSource<T>(data);
        }
    }
}
