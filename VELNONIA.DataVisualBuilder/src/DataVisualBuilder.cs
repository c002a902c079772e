/*
 * Fans plot operations out over a fixed set of DataVisual objects matched by their int DataType;
 * visuals sharing a type all receive the same calls. Across calls it keeps only the deferral flag
 * and the latest mask noted under it.
 */
using System;
using System.Linq;
using LidarWare.Controls.WPF;
using LidarWare.Tools;

namespace VELNONIA.DataVisualBuilder
{
    /// <summary>
    /// Keeps the visuals of one plotter. MakeGraph puts on the plotter the visuals whose data type
    /// is among the given flags and takes the others off; AddData goes to the visual of the data
    /// type named. Between BegeinMakeGraph and EndMakeGraph, MakeGraph is only noted, and
    /// EndMakeGraph builds the graph once for the last data types noted.
    /// </summary>
    public class DataVisualBuilder
    {
        private Plotter2DEx _plot;
        private DataVisual[] _visuals;
        /// <summary>
        /// Set by BegeinMakeGraph and cleared by EndMakeGraph; the flag does not count, so nested
        /// pairs end at the first EndMakeGraph.
        /// </summary>
        private bool _making = false;
        /// <summary>
        /// Only the latest mask is kept; masks noted earlier in the same deferral are overwritten.
        /// </summary>
        private int? _pendingDataTypes = null;

        public DataVisualBuilder(Plotter2DEx plot, DataVisual[] visuals)
        {
            _plot = plot;
            _visuals = visuals;
        }

        public void BegeinMakeGraph()
        {
            _making = true;
        }

        public void EndMakeGraph()
        {
            _making = false;
            if (_pendingDataTypes.HasValue)
            {
                int dataTypes = _pendingDataTypes.Value;
                // Cleared before the call, which now builds at once because _making is already
                // false.
                _pendingDataTypes = null;
                MakeGraph(dataTypes);
            }
        }

        public void MakeGraph(int dataTypes)
        {
            if (_making)
            {
                _pendingDataTypes = dataTypes;
                return;
            }
            int[] types = dataTypes.GetDataTypesArray();
            // Removals run before inits; if the mask decodes to {1, 4} and visuals have types 1, 2
            // and 4, type 2 is removed and types 1 and 4 get InitGraph, whether already shown or
            // not.
            foreach (var v in _visuals.Where(v => !types.Contains(v.DataType)))
            {
                v.RemoveGraph(_plot);
            }
            foreach (var v in _visuals.Where(v => types.Contains(v.DataType)))
            {
                v.InitGraph(_plot);
            }
        }

        public void ClearData()
        {
            foreach (var v in _visuals)
            {
                v.ClearData();
            }
        }

        /// <summary>
        /// Reaches every visual, on the plot or not; pairing it with ResumeUpdate is left to the
        /// caller.
        /// </summary>
        public void SuspendUpdate()
        {
            foreach (var v in _visuals)
            {
                v.SuspendeUpdate();
            }
        }

        public void ResumeUpdate()
        {
            foreach (var v in _visuals)
            {
                v.ResumeUpdate();
            }
        }

        /// <summary>
        /// Only visuals of the named type get the data; if none matches, it is dropped without
        /// notice. A double resolution binds this overload.
        /// </summary>
        public void AddData(int dataType, System.Data.Linq.Binary data, double pitch, double heading, double resolution, DateTime accquiredAt, GraphProjection prj = GraphProjection.Horizontal)
        {
            foreach (var v in _visuals.Where(v => v.DataType == dataType))
            {
                v.AddData(dataType, data, pitch, heading, resolution, accquiredAt, prj);
            }
        }

        public void AddData(int dataType, System.Data.Linq.Binary data, double pitch, double heading, object resolutions, DateTime accquiredAt, GraphProjection prj = GraphProjection.Horizontal)
        {
            foreach (var v in _visuals.Where(v => v.DataType == dataType))
            {
                v.AddData(dataType, data, pitch, heading, resolutions, accquiredAt, prj);
            }
        }

        public void AddData(int dataType, object data, double pitch, double heading, object resolutions, DateTime accquiredAt, GraphProjection prj = GraphProjection.Horizontal)
        {
            foreach (var v in _visuals.Where(v => v.DataType == dataType))
            {
                v.AddData(dataType, data, pitch, heading, resolutions, accquiredAt, prj);
            }
        }
    }
}
