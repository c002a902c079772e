/*
 * Shows one layer's data as a WPF control: a time-height heatmap on the main plotter, a vertical
 * profile and a time series on two side plotters, and a selector that picks which algorithm's data
 * is drawn. The base class drives loading through begin and end hooks: each begin suspends drawing
 * and clears the builder, each calculated-data callback adds data for the selected algorithm, and
 * each end builds the graph and fits the views to the loaded time span. Nothing draws until
 * OnApplyTemplate has found the template parts and set _templated. The heatmap's cursors feed the
 * profile and time-series lines, and one shared range restriction caps the height shown on the
 * main and profile plotters.
 */
#region

using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using System.Windows;
using VELNONIA.DataVisualBuilder;
using VELNONIA.OzData;
using LidarWare.Controls.WPF;
using LidarWare.Tools;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
using Microsoft.Research.DynamicDataDisplay.DataSources;

#endregion

namespace VELNONIA.OzVisual
{
    /// <summary>
    /// 显示一个图层的数据影像
    /// </summary>
    public class LayerDataView : IDataView
    {
        #region Dependency Properiets

        /// <summary>
        /// Title shown over the heatmap; UpdateDataType sets it from the selected algorithm's name,
        /// and it is empty until then.
        /// </summary>
        public static readonly DependencyProperty HeatmapTitleProperty =
           DependencyProperty.Register(
           "HeatmapTitle",
           typeof(string),
           typeof(LayerDataView),
           new PropertyMetadata(string.Empty));

        public string HeatmapTitle
        {
            get { return (string)GetValue(HeatmapTitleProperty); }
            set { SetValue(HeatmapTitleProperty, value); }
        }

        /// <summary>
        /// Unit label for the heatmap; it follows both the selected algorithm and OzUnit, so
        /// OzUnitChanged refreshes it too.
        /// </summary>
        public static readonly DependencyProperty HeatmapUnitNameProperty =
           DependencyProperty.Register(
           "HeatmapUnitName",
           typeof(string),
           typeof(LayerDataView),
           new PropertyMetadata(string.Empty));

        public string HeatmapUnitName
        {
            get { return (string)GetValue(HeatmapUnitNameProperty); }
            set { SetValue(HeatmapUnitNameProperty, value); }
        }
        #endregion


        static LayerDataView()
        {
            // Makes WPF look up a style keyed to this type, so the control template (and the PART_
            // elements OnApplyTemplate needs) comes from that style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LayerDataView), new FrameworkPropertyMetadata(typeof(LayerDataView)));
        }


        #region IDataView
        protected override void OnLoadDataBegin()
        {
            // Dispatcher.Invoke runs the work on the UI thread and waits for it, because the hooks
            // may be raised from a loading thread while the plotters are UI objects.
            Dispatcher.Invoke(() =>
            {
                SuspendUpdate();
            });
        }

        protected override void OnLoadDataEnd()
        {
            Dispatcher.Invoke(() =>
            {
                ResumeUpdate();
            });
        }

        public override void OnStateDatasChanged()
        { 
        }

        protected override void OnLoadingCaculatedDataBegin()
        {
            Dispatcher.Invoke(() =>
            {
                SuspendUpdate();
            });
        }

        protected override void OnLoadingCaculatedDataEnd()
        {
            Dispatcher.Invoke(() =>
            {
                ResumeUpdate();
            });
        }

        /// <summary>
        /// Runs once per calculated record; the data is only added when the algorithm's bit is set
        /// in the selector's current type mask, so other algorithms' records are dropped.
        /// </summary>
        protected override void OnCaculatedDataLoaded(OzAlgrithms algrithm, DateTime dt, System.Data.Linq.Binary data, float pitch, float heading, float resolution, float[] resolutions, GraphProjection graphProjection)
        {
            Dispatcher.Invoke(() =>
            {
                if (_dvb != null && (_dtSelector.SelectedDataType & (int)algrithm) != 0)
                {
                    // Reflectivity passes the per-bin resolutions array, while every other
                    // algorithm passes the single resolution and is always drawn bird's-eye,
                    // whatever projection was passed in.
                    if (algrithm == OzAlgrithms.ReflectivityDBZ) _dvb.AddData(_dtSelector.SelectedDataType, data, 90, 0, resolutions, dt);
                    else _dvb.AddData(_dtSelector.SelectedDataType, data, 90, 0, resolution, dt, GraphProjection.BirdsEye);
                }
            });
        }

        public void SuspendUpdate()
        {
            // Called by load hooks that can run before the template is applied; until then there
            // are no parts to suspend.
            if (!_templated) return;
            if (_plotterMain != null)
                _plotterMain.BeginLongOperation();
            // The selector stays disabled until ResumeUpdate, so the selected type cannot change
            // between clearing the data and building the graph.
            _dtSelector.IsEnabled = false;
            if (_dvb != null)
            {
                _dvb.SuspendUpdate();
                // Clearing happens at the start of each load, so one load's data never mixes with
                // the previous one.
                _dvb.ClearData();
                _dvb.BegeinMakeGraph();
            }
        }

        public void ResumeUpdate()
        {
            if (!_templated) return;
            if (_dvb != null)
            {

                _dvb.EndMakeGraph();
                // The graph is built for the type selected now, which is the same type that
                // filtered the data in OnCaculatedDataLoaded.
                _dvb.MakeGraph(_dtSelector.SelectedDataType);
                _dvb.ResumeUpdate();
            }

            // The first and last items are taken as the time bounds, so the collection is expected
            // in acquisition order.
            if (RawDatas.Collection.Count > 0)
            {
                var dateTime1 = RawDatas.Collection.FirstOrDefault().AcquiredAt;
                var dateTime2 = RawDatas.Collection.LastOrDefault().AcquiredAt;

                // Only the horizontal span changes: it runs from the first to the last
                // acquisition, and the vertical position and height are kept.
                _plotterMain.Visible = new DataRect(
                     dateTime1.ToPlotValue(),
                   _plotterMain.Visible.YMin,
                     dateTime2.ToPlotValue() - dateTime1.ToPlotValue(),
                   _plotterMain.Visible.Height);
                // Setting 0 first means the next assignment is a change from 0, even when
                // SelectedDateTime already held the last time.
                SelectedDateTime = 0;
                SelectedDateTime = dateTime2.ToPlotValue();
            }

            // Same two-step pattern for the cursor: going through 0 makes the final value 300 a
            // change.
            _plotterMain.HorizontalCursorValue = 0;
            _plotterMain.HorizontalCursorValue = 300;
            _plotterMain.PerformLoad();
            _plotterProfile.FitToView();
            _plotterMain.EndLongOperation();
            _dtSelector.IsEnabled = true;
        }
        #endregion


        #region Methods

        /// <summary>
        /// Labels the vertical axis: 0.5 gives "0.5m", 250 gives "250m" and 1500 gives "1.5km".
        /// </summary>
        string GetTickLableString(LabelTickInfo<double> tick)
        {
            if (tick.Tick < 1.0)
                return string.Format("{0:F1}m", tick.Tick);
            else if (tick.Tick < 1000.0)
                return string.Format("{0:F0}m", tick.Tick);
            else
                return string.Format("{0:F1}km", tick.Tick / 1000.0);
        }

        /// <summary>
        /// One instance is added to both the main and profile plotters, so changing its Range in
        /// OnRangeLimitationChanged caps both; it starts at 0 to 3000.
        /// </summary>
        FixedVerticalRangeRestriction _plotRangeRestriction = new FixedVerticalRangeRestriction(0, 3000);

        bool _templated = false;

        DataTypeVisualSelector _dtSelector;
        DataVisualBuilder.DataVisualBuilder _dvb;

        Plotter2DEx _plotterMain;
        Plotter2DEx _plotterSec;
        Plotter2DEx _plotterProfile;

        PalettePanel _palette;

        LineGraphEx _lineProfile;
        LineGraphEx _lineTemporal;

        /// <summary>
        /// Looks up the parts, builds one heatmap per algorithm on the main plotter and offers the
        /// algorithms one at a time; the selector's first pick then sets SelectedAlgrithms.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Every part is cast with 'as', and the lines below use the main plotter, palette and
            // selector directly, so the template must supply them.
            base.OnApplyTemplate();
            _plotterMain = Template.FindName("PART_plotterMain", this) as Plotter2DEx;
            _plotterSec = Template.FindName("PART_plotterSec", this) as Plotter2DEx;
            _plotterProfile = Template.FindName("PART_plotterProfile", this) as Plotter2DEx;
            _palette = Template.FindName("PART_palette", this) as PalettePanel;
            _lineProfile = Template.FindName("PART_lineProfile", this) as LineGraphEx;
            _lineTemporal = Template.FindName("PART_lineTemporal", this) as LineGraphEx;
            _dtSelector = Template.FindName("PART_dtSelector", this) as DataTypeVisualSelector;

            _plotterMain.VerticalAxis.LabelProvider.CustomFormatter = GetTickLableString;
            // Distinct drops enum names that share a value, so each algorithm gets one heatmap and
            // one selector entry.
            VisualDataType[] types = ((OzAlgrithms[])Enum.GetValues(typeof(OzAlgrithms))).Where(a => a != OzAlgrithms.None).Distinct()
                .Select(a => new VisualDataType((int)a, true)).ToArray();
            // Every heatmap shares the palette and the two cursor callbacks, so whichever type is
            // shown drives the profile and time-series lines.
            _dvb = new DataVisualBuilder.DataVisualBuilder(_plotterMain, types.Select(t => new HeatmapDataVisual(t.DataType, "{0:F1}",
                _palette.Palette, OnVerticalCursorChangedDelegate, OnHorizonCursorChangedDelegate)).ToArray());
            _dtSelector.NameConvertor = new OzAlgrithmNameConverter();
            _dtSelector.DataTypes = types;
            _dtSelector.SelectedDataTypeChanged += _dtSelector_SelectedDataTypeChanged;

            _templated = true;
            // Applies the current range-limit flag now that the plotters exist; earlier calls
            // found them null and did nothing.
            OnEnableRangeLimitationChanged();
        }



        private void _dtSelector_SelectedDataTypeChanged(object sender, SelectedDataTypeChangedEventArgs e)
        {
            OzAlgrithms oldAlg = this.SelectedAlgrithms;
            this.SelectedAlgrithms = (OzAlgrithms)_dtSelector.SelectedDataType;
            // Title, unit and palette are refreshed before listeners are told, and the notice goes
            // out only when the algorithm really changed.
            UpdateDataType();
            if (oldAlg != this.SelectedAlgrithms)
                this.NotifySelectedAlgrithmsChanged();
        }



        private void UpdateDataType()
        {
            HeatmapTitle = OzAlgrithmNameConverter.GetNameByDataType((OzAlgrithms)_dtSelector.SelectedDataType);
            HeatmapUnitName = OzAlgrithmNameConverter.GetUnitByDataType((OzAlgrithms)_dtSelector.SelectedDataType, OzUnit);

            // Looks up the saved min/max for the selected algorithm; with no matching setting the
            // palette keeps its previous range.
            GraphSetting gs = GraphSettings.Settings.FirstOrDefault<GraphSetting>(s => (int)(s.AlgMethod) == _dtSelector.SelectedDataType);
            if (gs != null)
                _palette.Palette.Range = new Microsoft.Research.DynamicDataDisplay.Charts.Range<double>(gs.Min, gs.Max);
        }

        //Profile
        private void OnVerticalCursorChangedDelegate(List<Point> datas)
        {
            // The vertical cursor gives a profile across heights, shown on the profile plotter and
            // refitted on each move.
            _lineProfile.DataSource = datas.AsDataSource();
            _plotterProfile.FitToView();
        }

        private void OnHorizonCursorChangedDelegate(List<Point> datas)
        {
            // The horizontal cursor gives values over time at one height, shown on the secondary
            // plotter.
            _lineTemporal.DataSource = datas.AsDataSource();
            _plotterSec.FitToView();
        }

        #endregion

        public override void OzUnitChanged()
        {
            if (!_templated) return;
            // Only reflectivity's unit depends on OzUnit, but listeners are notified for every
            // type.
            if (_dtSelector.SelectedDataType == (int)OzAlgrithms.ReflectivityDBZ)
                HeatmapUnitName = OzAlgrithmNameConverter.GetUnitByDataType((OzAlgrithms)_dtSelector.SelectedDataType, OzUnit);
            NotifySelectedAlgrithmsChanged();
        }

        public override void OnEnableRangeLimitationChanged()
        {
            if (EnableRangeLimit)
            {
                if (_plotterMain != null) _plotterMain.Restrictions.Add(_plotRangeRestriction);
                if (_plotterProfile != null) _plotterProfile.Restrictions.Add(_plotRangeRestriction);
            }
            else
            {
                if (_plotterMain != null) _plotterMain.Restrictions.Remove(_plotRangeRestriction);
                if (_plotterProfile != null) _plotterProfile.Restrictions.Remove(_plotRangeRestriction);
            }

        }


        protected override void OnRangeLimitationChanged()
        {
            // A limit of zero or less becomes 0 to 1, so the range never goes empty or reversed; a
            // limit of 5000 gives 0 to 5000.
            if (RangeLimitation <= 0)
                _plotRangeRestriction.Range = new Microsoft.Research.DynamicDataDisplay.Charts.Range<double>(0, 1);
            else
                _plotRangeRestriction.Range = new Microsoft.Research.DynamicDataDisplay.Charts.Range<double>(0, RangeLimitation);
        }


        protected override void OnSelectedDateTimeChanged()
        {
            if (RawDatas.Collection.Count > 0)
            {
                double d1 = RawDatas.Collection.FirstOrDefault().AcquiredAt.ToPlotValue();
                double d2 = RawDatas.Collection.LastOrDefault().AcquiredAt.ToPlotValue();
                // Clamps the selection to the loaded span before looking up a record.
                if (SelectedDateTime <= d1) SelectedDateTime = d1;
                if (SelectedDateTime >= d2) SelectedDateTime = d2;
                DateTime dt = SelectedDateTime.ToDateTime();
                // Picks the latest record at or before the selected time: with records at 10:00,
                // 10:05 and 10:10, selecting 10:07 gives the 10:05 record.
                SelectedData = RawDatas.Collection.ToList().LastOrDefault(s => s.AcquiredAt <= dt);
            }
        }




    }


}
