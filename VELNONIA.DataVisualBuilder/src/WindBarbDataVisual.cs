/*
 * Plots a series of wind profiles as barbs in one WindBarbChart and reports the data under the
 * plotter's cursors. InitGraph comes first: it gives the chart a fresh data source, attaches the
 * chart to the plotter and subscribes both cursor handlers, and AddData drops data while the chart
 * has no source. The vertical cursor picks the profile nearest in time, and the horizontal one
 * picks the sample nearest in range within each profile; both fill a reused list and pass it to
 * their callbacks. RemoveGraph notifies, unsubscribes, detaches the chart and empties its data.
 */
using Flux.Data;
using LidarWare.Controls.WPF;
using LidarWare.Tools;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Linq;
using System.Linq;
using System.Windows;

namespace VELNONIA.DataVisualBuilder
{
    public class WindBarbDataVisual : DataVisual
    {
        /// <summary>
        /// Kept only for the ValueStringFormat getter; nothing here formats with it.
        /// </summary>
        private string _valueStringFormat;
        private WindBarbChart _graph;

        public delegate void OnCursorChangedDelegate(List<WindSimpleData> datas);
        /// <summary>
        /// Each cursor callback gets the same list object every time; it is cleared and refilled on
        /// the next move of that cursor, so its contents do not persist.
        /// </summary>
        public OnCursorChangedDelegate OnVerticalCursorChangedCallback;
        public OnCursorChangedDelegate OnHorizonCursorChangedCallback;

        public delegate void OnWindBarbDataInitializedDelegate(int dataType);
        /// <summary>
        /// Called at the end of every InitGraph with this visual's DataType.
        /// </summary>
        public OnWindBarbDataInitializedDelegate OnHeatmapDataInitializedCallback;

        public delegate void OnWindBarbDataRemovingDelegate(int dataType);
        /// <summary>
        /// Called first in RemoveGraph, while the chart is still attached and holds its data.
        /// </summary>
        public OnWindBarbDataRemovingDelegate OnHeatmapDataRemovingCallback;

        public WindBarbDataVisual(int dataType, string valueStringFormat, IRangePalette palette, OnCursorChangedDelegate cbOnVerticalCursorChanged = null, OnCursorChangedDelegate cbOnHorizonCursorChanged = null, OnWindBarbDataInitializedDelegate cbOnWindBarbDataInitialized = null, OnWindBarbDataRemovingDelegate cbOnWindBarbDataRemoving = null)
            : base(dataType)
        {
            _valueStringFormat = valueStringFormat;
            // One chart serves this visual's whole lifetime; only its data source is replaced on
            // each InitGraph.
            _graph = new WindBarbChart()
            {
                Palette = palette,
            };
            this.OnVerticalCursorChangedCallback = cbOnVerticalCursorChanged;
            this.OnHorizonCursorChangedCallback = cbOnHorizonCursorChanged;
            this.OnHeatmapDataInitializedCallback = cbOnWindBarbDataInitialized;
            this.OnHeatmapDataRemovingCallback = cbOnWindBarbDataRemoving;
        }

        /// <summary>
        /// Reused buffers for the two cursor callbacks.
        /// </summary>
        private List<WindSimpleData> _lstVerticalDatas = new List<WindSimpleData>();
        private List<WindSimpleData> _lstHorizonDatas = new List<WindSimpleData>();

        public string ValueStringFormat
        {
            get
            {
                return _valueStringFormat;
            }
        }

        public WindBarbChart Graph
        {
            get
            {
                return _graph;
            }
        }

        /// <summary>
        /// A non-null item of any type other than WindProfileData makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public override void AddData(object data)
        {
            if (Graph != null && Graph.DataSource != null)
            {
                Graph.DataSource.Collection.Add((WindProfileData)data);
            }
        }

        /// <summary>
        /// A WindProfileData carries its own time and ranges, so the other arguments are not used.
        /// Binary data holds no wind profile and is not supported.
        /// </summary>
        public override void AddData(int dataType, object data, double pitch, double heading, double resolution, DateTime accquiredAt, GraphProjection prj)
        {
            AddData(data);
        }

        public override void AddData(int dataType, object data, double pitch, double heading, object resolutions, DateTime accquiredAt, GraphProjection prj)
        {
            AddData(data);
        }

        public override void AddData(int dataType, Binary data, double pitch, double heading, double resolution, DateTime accquiredAt, GraphProjection prj)
        {
            throw new NotSupportedException();
        }

        public override void AddData(int dataType, Binary data, double pitch, double heading, object resolutions, DateTime accquiredAt, GraphProjection prj)
        {
            throw new NotSupportedException();
        }

        public override void InitGraph(Plotter2DEx plot)
        {
            // A new source on every call drops all profiles added before.
            Graph.DataSource = null;
            Graph.DataSource = new ObservableDataSource<WindProfileData>();

            // Subscribing only when the chart is first added keeps a repeated InitGraph on the
            // same plot from doubling the cursor handlers.
            if (!plot.Children.Contains(Graph))
            {
                plot.Children.Add(Graph);

                plot.VerticalCursor.ValueChanged += new EventHandler<CursorValueChangedEventArgs>(VerticalCursor_ValueChanged);
                plot.HorizontalCursor.ValueChanged += new EventHandler<CursorValueChangedEventArgs>(HorizontalCursor_ValueChanged);
            }

            if (OnHeatmapDataInitializedCallback != null)
            {
                OnHeatmapDataInitializedCallback(this.DataType);
            }

        }

        public override void RemoveGraph(Plotter2DEx plot)
        {
            if (OnHeatmapDataRemovingCallback != null)
            {
                OnHeatmapDataRemovingCallback(this.DataType);
            }

            // Removing new delegate instances works because delegates compare equal by target and
            // method.
            plot.VerticalCursor.ValueChanged -= new EventHandler<CursorValueChangedEventArgs>(VerticalCursor_ValueChanged);
            plot.HorizontalCursor.ValueChanged -= new EventHandler<CursorValueChangedEventArgs>(HorizontalCursor_ValueChanged);


            plot.Children.Remove(Graph);

            // The emptied source stays set, so AddData still appends until the next InitGraph
            // replaces it.
            if (Graph != null && Graph.DataSource != null)
            {
                Graph.DataSource.Collection.Clear();
            }
        }

        public override void ClearData()
        {
            if (Graph != null && Graph.DataSource != null)
            {
                Graph.DataSource.Collection.Clear();
            }
        }

        /// <summary>
        /// Forwarded to the data source, and does nothing while the chart has none.
        /// </summary>
        public override void SuspendeUpdate()
        {
            if (Graph != null && Graph.DataSource != null)
            {
                Graph.DataSource.SuspendUpdate();
            }
        }

        public override void ResumeUpdate()
        {
            if (Graph != null && Graph.DataSource != null)
            {
                Graph.DataSource.ResumeUpdate();
            }
        }

        /// <summary>
        /// Treats the collection as sorted by AcquiredAt and compares e.Value with
        /// Helper.ToPlotValue of each time. A cursor before the first profile or after the last
        /// gets that end profile; otherwise the nearer of the two neighbours wins and a tie goes to
        /// the earlier, so with times at plot values 10 and 20, a cursor at 15 picks the first
        /// profile and one at 16 picks the second.
        /// </summary>
        void VerticalCursor_ValueChanged(object sender, CursorValueChangedEventArgs e)
        {
            if (OnVerticalCursorChangedCallback == null)
            {
                return;
            }

            _lstVerticalDatas.Clear();

            if (Graph.DataSource != null)
            {
                // With fewer than two profiles, or no source, the callback gets an empty list.
                if (Graph.DataSource.Collection.Count >= 2)
                {
                    if (e.Value <= Helper.ToPlotValue(Graph.DataSource.Collection[0].AcquiredAt))
                    {
                        foreach (var data in Graph.DataSource.Collection[0].ProfileData)
                        {
                            _lstVerticalDatas.Add(data);
                        }
                    }
                    else if (e.Value >= Helper.ToPlotValue(Graph.DataSource.Collection[Graph.DataSource.Collection.Count - 1].AcquiredAt))
                    {
                        foreach (var data in Graph.DataSource.Collection[Graph.DataSource.Collection.Count - 1].ProfileData)
                        {
                            _lstVerticalDatas.Add(data);
                        }
                    }
                    else
                    {
                        for (int i = 1; i < Graph.DataSource.Collection.Count; i++)
                        {
                            if (e.Value <= Helper.ToPlotValue(Graph.DataSource.Collection[i].AcquiredAt))
                            {
                                WindProfileData theData = null;
                                if (e.Value - Helper.ToPlotValue(Graph.DataSource.Collection[i - 1].AcquiredAt) <= Helper.ToPlotValue(Graph.DataSource.Collection[i].AcquiredAt) - e.Value)
                                {
                                    theData = Graph.DataSource.Collection[i - 1];
                                }
                                else
                                {
                                    theData = Graph.DataSource.Collection[i];
                                }
                                foreach (var data in theData.ProfileData)
                                {
                                    _lstVerticalDatas.Add(data);
                                }
                                break;
                            }
                        }
                    }
                }
            }

            OnVerticalCursorChangedCallback(_lstVerticalDatas);
        }
        /// <summary>
        /// Adds one sample per profile, in collection order: the sample whose Range is nearest
        /// e.Value, clamped to the first or last sample, with ties going to the lower range.
        /// Example: ranges 100, 200 and 300 with a cursor at 240 give distances of 40 and 60, so
        /// the sample at 200 is taken.
        /// </summary>
        private void HorizontalCursor_ValueChanged(object sender, CursorValueChangedEventArgs e)
        {
            if (OnHorizonCursorChangedCallback == null)
            {
                return;
            }

            _lstHorizonDatas.Clear();

            for (int i = 0; i < Graph.DataSource.Collection.Count; i++)
            {
                var profile = Graph.DataSource.Collection[i].ProfileData;
                if (e.Value <= profile[0].Range)
                {
                    _lstHorizonDatas.Add(profile[0]);
                }
                else if (e.Value >= profile[profile.Length - 1].Range)
                {
                    _lstHorizonDatas.Add(profile[profile.Length - 1]);
                }
                else
                {
                    for (int j = 1; j < profile.Length; j++)
                    {
                        if (e.Value <= profile[j].Range)
                        {
                            WindSimpleData theData = null;
                            if (e.Value - profile[j - 1].Range <= profile[j].Range - e.Value)
                            {
                                theData = profile[j - 1];
                            }
                            else
                            {
                                theData = profile[j];
                            }

                            _lstHorizonDatas.Add(theData);
                            break;
                        }
                    }
                }
            }

            OnHorizonCursorChangedCallback(_lstHorizonDatas);
        }
    }

    /// <summary>
    /// Groups an array of chart elements under one X value.
    /// </summary>
    class WindBarElementList
    {
        public double X { get; set; }

        public WindBarbChartElement[] Elements { get; set; }
    }
}
