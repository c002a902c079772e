/*
 * Shows a lidar's running parameters: a heatmap of the selected algorithm's calculated data on a
 * main plotter with a vertical profile beside it, plus time series of state values such as
 * temperatures, humidity, laser energy and pressure. Each load is wrapped by Begin and End hooks
 * that call SuspendUpdate and ResumeUpdate on the UI thread. Between them, a calculated record
 * reaches the DataVisualBuilder only if its algorithm bit is in the selected type. Most work waits
 * until OnApplyTemplate has found the template parts and set _templated, and hooks arriving before
 * that return early. Choosing a time clamps it to the raw data's span and picks the latest raw and
 * state records at or before it.
 */
using VELNONIA.OzDCUData;
using VELNONIA.OzData;
using VELNONIA.DataVisualBuilder;
using LidarWare.Controls.WPF;
using LidarWare.Tools;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VELNONIA.OzVisual
{
    public class RunningParamDataView : IDataView
    {
        #region Private variables
        /// <summary>
        /// The 0..3000 range is only the starting value, and OnRangeLimitationChanged replaces it.
        /// This one instance is added to both plotters, so changing its range moves both at once.
        /// </summary>
        private FixedVerticalRangeRestriction _plotRangeRestriction = new FixedVerticalRangeRestriction(0.0, 3000);
        /// <summary>
        /// Stays false until OnApplyTemplate has looked up the parts. Methods that use the parts
        /// check it first.
        /// </summary>
        private bool _templated = false;
        #endregion
        #region DependencyProperty
        /// <summary>
        /// OnSelectedDateTimeChanged sets this to the latest state record at or before the selected
        /// time.
        /// </summary>
        public static readonly DependencyProperty SelectedStateProperty = DependencyProperty.Register("SelectedState", typeof(LidarStateData), typeof(RunningParamDataView), new PropertyMetadata(null));
        /// <summary>
        /// UpdateDataType sets this from the selected algorithm's display name.
        /// </summary>
        public static readonly DependencyProperty HeatmapTitleProperty = DependencyProperty.Register("HeatmapTitle",
            typeof(string), typeof(RunningParamDataView), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Set from the selected algorithm and OzUnit, and refreshed for Raw when the unit changes.
        /// </summary>
        public static readonly DependencyProperty HeatmapUnitNameProperty = DependencyProperty.Register("HeatmapUnitName",
            typeof(string), typeof(RunningParamDataView), new PropertyMetadata(string.Empty));
        #endregion
        /// <summary>
        /// Its SelectedDataType is an int bitmask that is compared against algorithm values cast to
        /// int.
        /// </summary>
        private VELNONIA.DataVisualBuilder.DataTypeVisualSelector _dtSelector;
        /// <summary>
        /// Created in OnApplyTemplate with one heatmap visual per algorithm. It holds the loaded
        /// calculated data between SuspendUpdate and ResumeUpdate.
        /// </summary>
        private VELNONIA.DataVisualBuilder.DataVisualBuilder _dvb;
        private LidarWare.Controls.WPF.Plotter2DEx _plotterMain;
        private LidarWare.Controls.WPF.Plotter2DEx _plotterProfile;
        private LidarWare.Controls.WPF.PalettePanel _palette;
        /// <summary>
        /// Shows the profile points that the heatmap hands to OnVerticalCursorChangedDelegate.
        /// </summary>
        private LidarWare.Controls.WPF.LineGraphEx _lineProfile;
        private LidarWare.Controls.WPF.LineGraphEx _lineTemperature;
        private LidarWare.Controls.WPF.LineGraphEx _lineDevTemperature;
        private LidarWare.Controls.WPF.LineGraphEx _lineCoolerTemperature;
        private LidarWare.Controls.WPF.LineGraphEx _lineCrystalTemperature;
        private LidarWare.Controls.WPF.LineGraphEx _lineHumidity;
        private LidarWare.Controls.WPF.LineGraphEx _lineDevHumidity;
        private LidarWare.Controls.WPF.LineGraphEx _lineEnergy;
        private LidarWare.Controls.WPF.LineGraphEx _lineGasPressure;
        #region Properties
        public LidarStateData SelectedState
        {
            get { return (LidarStateData)GetValue(SelectedStateProperty); }
            set { SetValue(SelectedStateProperty, value); }
        }
        public string HeatmapTitle
        {
            get { return (string)GetValue(HeatmapTitleProperty); }
            set { SetValue(HeatmapTitleProperty, value); }
        }
        public string HeatmapUnitName
        {
            get { return (string)GetValue(HeatmapUnitNameProperty); }
            set { SetValue(HeatmapUnitNameProperty, value); }
        }
        #endregion
        #region Methods - IDataView
        /// <summary>
        /// Dispatcher.Invoke runs the action on the UI thread and blocks the caller until it
        /// finishes, so loading starts only after updates are suspended.
        /// </summary>
        protected override void OnLoadDataBegin()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                SuspendUpdate();
            }));
        }
        protected override void OnLoadDataEnd()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                ResumeUpdate();
            }));
        }

        /// <summary>
        /// Every source is cleared first, so a null or empty collection leaves the graphs empty
        /// instead of showing the previous data.
        /// </summary>
        public override void OnStateDatasChanged()
        {
            if (!_templated) return;
            _lineTemperature.DataSource = null;
            _lineDevTemperature.DataSource = null;
            _lineCoolerTemperature.DataSource = null;
            _lineCrystalTemperature.DataSource = null;
            _lineHumidity.DataSource = null;
            _lineDevHumidity.DataSource = null;
            _lineEnergy.DataSource = null;
            _lineGasPressure.DataSource = null;
            // Each graph gets its own ObservableDataSource over the same collection. X is the
            // acquisition time as a plot value and Y is that graph's field.
            if (StateDatas != null && StateDatas.Collection.Count != 0)
            {
                _lineTemperature.DataSource = new ObservableDataSource<LidarStateData>(StateDatas.Collection);
                (_lineTemperature.DataSource as ObservableDataSource<LidarStateData>).SetXYMapping((s) =>
                {
                    return new Point(s.AcquiredAt.ToPlotValue(), s.Temperature);
                });

                _lineDevTemperature.DataSource = new ObservableDataSource<LidarStateData>(StateDatas.Collection);
                (_lineDevTemperature.DataSource as ObservableDataSource<LidarStateData>).SetXYMapping((s) =>
                {
                    return new Point(s.AcquiredAt.ToPlotValue(), s.DeviceTemperature);
                });

                _lineCoolerTemperature.DataSource = new ObservableDataSource<LidarStateData>(StateDatas.Collection);
                (_lineCoolerTemperature.DataSource as ObservableDataSource<LidarStateData>).SetXYMapping((s) =>
                {
                    return new Point(s.AcquiredAt.ToPlotValue(), s.CoolerTemperature);
                });

                _lineCrystalTemperature.DataSource = new ObservableDataSource<LidarStateData>(StateDatas.Collection);
                (_lineCrystalTemperature.DataSource as ObservableDataSource<LidarStateData>).SetXYMapping((s) =>
                {
                    return new Point(s.AcquiredAt.ToPlotValue(), s.CrystalTemperature);
                });

                _lineHumidity.DataSource = new ObservableDataSource<LidarStateData>(StateDatas.Collection);
                (_lineHumidity.DataSource as ObservableDataSource<LidarStateData>).SetXYMapping((s) =>
                {
                    return new Point(s.AcquiredAt.ToPlotValue(), s.Humidity);
                });

                _lineDevHumidity.DataSource = new ObservableDataSource<LidarStateData>(StateDatas.Collection);
                (_lineDevHumidity.DataSource as ObservableDataSource<LidarStateData>).SetXYMapping((s) =>
                {
                    return new Point(s.AcquiredAt.ToPlotValue(), s.DeviceHumidity);
                });

                _lineEnergy.DataSource = new ObservableDataSource<LidarStateData>(StateDatas.Collection);
                (_lineEnergy.DataSource as ObservableDataSource<LidarStateData>).SetXYMapping((s) =>
                {
                    return new Point(s.AcquiredAt.ToPlotValue(), s.LaserEnergy);
                });

                _lineGasPressure.DataSource = new ObservableDataSource<LidarStateData>(StateDatas.Collection);
                (_lineGasPressure.DataSource as ObservableDataSource<LidarStateData>).SetXYMapping((s) =>
                {
                    return new Point(s.AcquiredAt.ToPlotValue(), s.Baro);
                });
            }
        }

        /// <summary>
        /// Calculated data loads are bracketed the same way as raw loads, so the heatmap is cleared
        /// and rebuilt around them.
        /// </summary>
        protected override void OnLoadingCaculatedDataBegin()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                SuspendUpdate();
            }));
        }

        protected override void OnLoadingCaculatedDataEnd()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                ResumeUpdate();
            }));
        }

        /// <summary>
        /// Runs once per calculated record. The record is added under the selected data type, not
        /// under its own algorithm. Raw passes its per-bin resolutions array and every other
        /// algorithm passes a single resolution, both with the same fixed 90 and 0 arguments.
        /// </summary>
        protected override void OnCaculatedDataLoaded(OzAlgrithms algrithm, DateTime dt,
                                                      System.Data.Linq.Binary data, float pitch, float heading, float resolution,
                                                      float[] resolutions, GraphProjection graphProjection)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // Bitwise test: if the selected type is 0x6 and the algorithm's value is 0x2, then
                // 0x6 & 0x2 = 0x2, which is nonzero, so the record is added. A value sharing no
                // bit with the selection gives 0 and the record is dropped.
                if (_dvb != null && (_dtSelector.SelectedDataType & (int)algrithm) != 0)
                {
                    if (algrithm == OzAlgrithms.Raw)
                        _dvb.AddData(_dtSelector.SelectedDataType, data, 90, 0, resolutions, dt);
                    else
                        _dvb.AddData(_dtSelector.SelectedDataType, data, 90, 0, resolution, dt);
                }
            }));
        }
        #endregion

        /// <summary>
        /// Must be paired with ResumeUpdate, which ends the long operation and re-enables the
        /// selector. The selector is disabled so the type cannot change during a load, and the old
        /// data is cleared before a new graph begins.
        /// </summary>
        public void SuspendUpdate()
        {
            if (!_templated) return;
            _plotterMain.BeginLongOperation();
            _dtSelector.IsEnabled = false;
            _dvb.SuspendUpdate();
            _dvb.ClearData();
            _dvb.BegeinMakeGraph();
        }

        /// <summary>
        /// The graph is finished and then built for the type selected now, before updates resume.
        /// </summary>
        public void ResumeUpdate()
        {
            if (!_templated) return;
            _dvb.EndMakeGraph();
            _dvb.MakeGraph(_dtSelector.SelectedDataType);
            _dvb.ResumeUpdate();
            // Takes the first and last raw records as the time bounds, so the collection is
            // expected to be in acquisition order. Only the horizontal range changes; the vertical
            // range is kept.
            if (RawDatas != null && RawDatas.Collection.Count > 0)
            {
                DateTime dtMin = RawDatas.Collection.FirstOrDefault().AcquiredAt;
                DateTime dtMax = RawDatas.Collection.LastOrDefault().AcquiredAt;
                _plotterMain.Visible = new DataRect(dtMin.ToPlotValue(), _plotterMain.Visible.YMin, dtMax.ToPlotValue() - dtMin.ToPlotValue(), _plotterMain.Visible.Height);
                // Setting 0 first means the next assignment is a change even when the time already
                // equals dtMax, so the selection is re-run for the newest record.
                SelectedDateTime = 0;
                SelectedDateTime = dtMax.ToPlotValue();
            }
            // Same reset-then-set pattern: assigning 0 first makes setting 90 a change every time.
            _plotterMain.HorizontalCursorValue = 0;
            _plotterMain.HorizontalCursorValue = 90;
            _plotterMain.PerformLoad();
            _plotterProfile.FitToView();
            _plotterMain.EndLongOperation();
            // The selector is re-enabled last, after the plotters have finished loading.
            _dtSelector.IsEnabled = true;
        }

        /// <summary>
        /// Keys the default style to this type, so WPF looks up its template in the theme styles.
        /// </summary>
        static RunningParamDataView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RunningParamDataView), new FrameworkPropertyMetadata(typeof(RunningParamDataView)));
        }

        /// <summary>
        /// Looks up the parts, builds one heatmap per algorithm on the main plotter, offers the
        /// algorithms one at a time and shows the state data set before the template existed.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Parts are found by name in the control template. A part that is missing or of
            // another type comes back null from the as cast.
            _plotterMain = Template.FindName("PART_plotterMain", this) as Plotter2DEx;
            _plotterProfile = Template.FindName("PART_plotterProfile", this) as Plotter2DEx;
            _palette = Template.FindName("PART_palette", this) as PalettePanel;
            _lineProfile = Template.FindName("PART_lineProfile", this) as LineGraphEx;
            _dtSelector = Template.FindName("PART_dtSelector", this) as DataTypeVisualSelector;
            _lineTemperature = Template.FindName("PART_lineTemperature", this) as LineGraphEx;
            _lineDevTemperature = Template.FindName("PART_lineDevTemperature", this) as LineGraphEx;
            _lineCoolerTemperature = Template.FindName("PART_lineCoolerTemperature", this) as LineGraphEx;
            _lineCrystalTemperature = Template.FindName("PART_lineCrystalTemperature", this) as LineGraphEx;
            _lineHumidity = Template.FindName("PART_lineHumidity", this) as LineGraphEx;
            _lineDevHumidity = Template.FindName("PART_lineDevHumidity", this) as LineGraphEx;
            _lineEnergy = Template.FindName("PART_lineEnergy", this) as LineGraphEx;
            _lineGasPressure = Template.FindName("PART_lineGasPressure", this) as LineGraphEx;

            // Vertical tick labels use GetTickLableString, which shows metres or kilometres.
            _plotterMain.VerticalAxis.LabelProvider.CustomFormatter = GetTickLableString;
            // GetValues returns aliased enum names as repeated values, so Distinct leaves one
            // VisualDataType per distinct algorithm value, with None excluded.
            VisualDataType[] types = ((OzAlgrithms[])Enum.GetValues(typeof(OzAlgrithms))).Where(a => a != OzAlgrithms.None).Distinct()
                .Select(a => new VisualDataType((int)a, true)).ToArray();
            // Every heatmap shares one palette and the same profile callback, so the palette range
            // set in UpdateDataType applies to whichever heatmap is shown.
            _dvb = new VELNONIA.DataVisualBuilder.DataVisualBuilder(_plotterMain, types.Select(t => new HeatmapDataVisual(t.DataType, "{0:F1}",
                _palette.Palette, OnVerticalCursorChangedDelegate)).ToArray());
            _dtSelector.NameConvertor = new OzAlgrithmNameConverter();
            _dtSelector.DataTypes = types;
            _dtSelector.SelectedDataTypeChanged += _dtSelector_SelectedDataTypeChanged;

            // The flag is set before the next two calls because OnStateDatasChanged returns early
            // without it. State data set before the template existed is shown here.
            _templated = true;
            OnEnableRangeLimitationChanged();
            OnStateDatasChanged();
        }
        #region Tick Marker
        /// <summary>
        /// Values below 1 keep one decimal in metres, values below 1000 are whole metres, and the
        /// rest are in kilometres. For example, 0.5 gives "0.5m", 250 gives "250m" and 1500 gives
        /// "1.5km".
        /// </summary>
        private string GetTickLableString(LabelTickInfo<double> tick)
        {
            if (tick.Tick < 1)
                return string.Format("{0:F1}m", tick.Tick);
            else if (tick.Tick < 1000)
                return string.Format("{0:F0}m", tick.Tick);
            else
                return string.Format("{0:F1}km", tick.Tick / 1000);
        }
        #endregion
        #region Events
        /// <summary>
        /// Replaces the profile line with the points the heatmap reports for the vertical cursor.
        /// </summary>
        private void OnVerticalCursorChangedDelegate(List<Point> datas)
        {
            _lineProfile.DataSource = datas.AsDataSource();
        }
        /// <summary>
        /// Records the old algorithm so NotifySelectedAlgrithmsChanged fires only when the
        /// selection actually changed. Title, unit and palette are refreshed in every case.
        /// </summary>
        private void _dtSelector_SelectedDataTypeChanged(object sender, SelectedDataTypeChangedEventArgs e)
        {
            var oldalg = SelectedAlgrithms;
            SelectedAlgrithms = (OzAlgrithms)_dtSelector.SelectedDataType;
            UpdateDataType();
            if (oldalg != SelectedAlgrithms)
                NotifySelectedAlgrithmsChanged();
        }

        /// <summary>
        /// The palette range comes from the first setting whose AlgMethod equals the selected type
        /// exactly. A selection of several bits, or a type with no entry, leaves the range
        /// unchanged.
        /// </summary>
        private void UpdateDataType()
        {
            HeatmapTitle = OzAlgrithmNameConverter.GetNameByDataType((OzAlgrithms)_dtSelector.SelectedDataType);
            HeatmapUnitName = OzAlgrithmNameConverter.GetUnitByDataType((OzAlgrithms)_dtSelector.SelectedDataType, OzUnit); ;
            var setting = GraphSettings.Settings.FirstOrDefault(s => (int)s.AlgMethod == _dtSelector.SelectedDataType);
            if (setting != null)
                _palette.Palette.Range = new Microsoft.Research.DynamicDataDisplay.Charts.Range<double>(setting.Min, setting.Max);
        }
        #endregion
        /// <summary>
        /// Passes the new unit to DataLoader. Only Raw's unit label is refreshed here. The
        /// notification is raised for every algorithm.
        /// </summary>
        public override void OzUnitChanged()
        {
            if (!_templated) return;
            DataLoader.OzUnit = OzUnit;
            if (_dtSelector.SelectedDataType == (int)OzAlgrithms.Raw)
                HeatmapUnitName = OzAlgrithmNameConverter.GetUnitByDataType((OzAlgrithms)_dtSelector.SelectedDataType, OzUnit); 
            NotifySelectedAlgrithmsChanged();
        }

        /// <summary>
        /// Adds the shared restriction to both plotters when limiting is on and removes it when it
        /// is off.
        /// </summary>
        public override void OnEnableRangeLimitationChanged()
        {
            // The null checks let this run before the template is applied. In that case
            // OnApplyTemplate runs it again once the plotters exist.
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

        /// <summary>
        /// A limit of zero or less falls back to 0..1. For example, RangeLimitation 0 gives 0..1
        /// and 5000 gives 0..5000.
        /// </summary>
        protected override void OnRangeLimitationChanged()
        {
            if (RangeLimitation <= 0) _plotRangeRestriction.Range = new Microsoft.Research.DynamicDataDisplay.Charts.Range<double>(0, 1);
            else _plotRangeRestriction.Range = new Microsoft.Research.DynamicDataDisplay.Charts.Range<double>(0, RangeLimitation);
        }

        /// <summary>
        /// Assigning SelectedDateTime inside this method calls it again. The nested call sees an
        /// in-range time and does no further clamping.
        /// </summary>
        protected override void OnSelectedDateTimeChanged()
        {
            DateTime dt = SelectedDateTime.ToDateTime();
            if (RawDatas != null && RawDatas.Collection.Count > 0)
            {
                double dtMin = RawDatas.Collection.FirstOrDefault().AcquiredAt.ToPlotValue();
                double dtMax = RawDatas.Collection.LastOrDefault().AcquiredAt.ToPlotValue();
                if (SelectedDateTime <= dtMin) SelectedDateTime = dtMin;
                if (SelectedDateTime >= dtMax) SelectedDateTime = dtMax;
                // Both lookups use the clamped time, so they select what the nested call selected.
                dt = SelectedDateTime.ToDateTime();
                // ToList takes a snapshot and LastOrDefault returns the last record at or before
                // dt, which is the latest one when the collection is in time order. It returns
                // null if every record is later than dt.
                SelectedData = RawDatas.Collection.ToList().LastOrDefault(s => s.AcquiredAt <= dt);
            }
            // This uses the clamped time only when raw data exists. Otherwise the unclamped
            // selected time is used.
            if (StateDatas != null && StateDatas.Collection.Count > 0)
                SelectedState = StateDatas.Collection.ToList().LastOrDefault(s => s.AcquiredAt <= dt);
        }
    }
}
