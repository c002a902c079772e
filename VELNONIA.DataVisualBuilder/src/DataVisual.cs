/*
 * Defines the common contract for a plot layer tied to an integer DataType: InitGraph attaches it
 * to a Plotter2DEx, AddData appends acquisitions, ClearData empties it, SuspendeUpdate and
 * ResumeUpdate bracket batches of additions, and RemoveGraph detaches it.
 */
using System;
using LidarWare.Controls.WPF;
using System.Windows;
using System.Data.Linq;
using LidarWare.Tools;

namespace VELNONIA.DataVisualBuilder
{
    public abstract class DataVisual
    {
        public DataVisual(int dataType)
        {
            this.DataType = dataType;
        }

        public int DataType
        { get; set; }

        public abstract void InitGraph(Plotter2DEx plot);
        public abstract void RemoveGraph(Plotter2DEx plot);
        public abstract void AddData(object data);
        /// <summary>
        /// The four acquisition overloads differ in two ways: the payload is either a Binary or an
        /// object, and resolution is either one step or an object of per-cell values.
        /// </summary>
        public abstract void AddData(int dataType, System.Data.Linq.Binary data, double pitch, double heading, double resolution, System.DateTime accquiredAt, GraphProjection prj);
        public abstract void AddData(int dataType, object data, double pitch, double heading, double resolution, System.DateTime accquiredAt, GraphProjection prj);
        public abstract void AddData(int dataType, System.Data.Linq.Binary data, double pitch, double heading, object resolutions, System.DateTime accquiredAt, GraphProjection prj);
        public abstract void AddData(int dataType, object data, double pitch, double heading, object resolutions, System.DateTime accquiredAt, GraphProjection prj);
        public abstract void ClearData();
        public abstract void SuspendeUpdate();
        public abstract void ResumeUpdate();       
        
    }
}
