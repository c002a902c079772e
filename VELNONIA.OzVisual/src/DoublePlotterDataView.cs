/*
 * Shows two side-by-side heatmap panes, each with its own algorithm selector, palette and
 * vertical-profile plot, over the same stream of calculated data. After the control template is
 * applied, OnApplyTemplate looks up both panes' parts and builds one DataVisualBuilder per pane;
 * until then _templated stays false and the update methods return at once. Data loads are
 * bracketed: the Begin hooks call SuspendUpdate, which clears both builders, and the End hooks
 * call ResumeUpdate, which redraws and re-centres the time cursor. Between them,
 * OnCaculatedDataLoaded routes each algorithm's data only to panes whose selector currently
 * includes that algorithm. One range restriction object is shared by all four plotters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LidarWare.Controls.WPF;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
using VELNONIA.OzData;
using System.Data.Linq;
using LidarWare.Tools;
using System.Windows.Resources;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System.Data.SqlServerCe;
using System.Windows.Ink;
using VELNONIA.DataVisualBuilder;

namespace VELNONIA.OzVisual
{
    /// <summary>
    /// Pane 1 and pane 2 are kept in parallel field sets ending in 1 and 2; every per-pane step
    /// below is done once for each set.
    /// </summary>
    public class DoublePlotterDataView : IDataView
    {
        #region Members

        /// <summary>
        /// A single instance is added to all four plotters, so replacing its Range in
        /// OnRangeLimitationChanged changes the value that every plotter holding it refers to. It
        /// starts at 0 to 3000 until a range limit is set.
        /// </summary>
        FixedVerticalRangeRestriction _plotRangeRestriction = new FixedVerticalRangeRestriction(0, 3000);
        /// <summary>
        /// Set only at the end of OnApplyTemplate; guards the methods that dereference template
        /// parts, which are null before then.
        /// </summary>
        bool _templated = false;

        DataTypeVisualSelector _dtSelector1;
        DataVisualBuilder.DataVisualBuilder _dvb1;
        Plotter2DEx _plotterMain1;
        Plotter2DEx _plotterProfile1;
        PalettePanel _palette1;
        LineGraphEx _lineProfile1;

        DataTypeVisualSelector _dtSelector2;
        DataVisualBuilder.DataVisualBuilder _dvb2;
        Plotter2DEx _plotterMain2;
        Plotter2DEx _plotterProfile2;
        PalettePanel _palette2;
        LineGraphEx _lineProfile2;

        /// <summary>
        /// Titles and unit names default to empty strings and are filled in by UpdateDataType
        /// whenever a selector changes.
        /// </summary>
        public static readonly DependencyProperty HeatmapTitle1Property =
            DependencyProperty.Register("HeatmapTitle1", typeof(string), typeof(DoublePlotterDataView), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty HeatmapUnitName1Property =
            DependencyProperty.Register("HeatmapUnitName1", typeof(string), typeof(DoublePlotterDataView), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty HeatmapTitle2Property =
            DependencyProperty.Register("HeatmapTitle2", typeof(string), typeof(DoublePlotterDataView), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty HeatmapUnitName2Property =
            DependencyProperty.Register("HeatmapUnitName2", typeof(string), typeof(DoublePlotterDataView), new PropertyMetadata(string.Empty));
        #endregion
        #region Constructors
        static DoublePlotterDataView()
        {
            // Points the default style key at this type so the theme style supplies the template
            // that holds the PART_ elements looked up in OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DoublePlotterDataView),
                new FrameworkPropertyMetadata(typeof(DoublePlotterDataView)));
        }
        #endregion

        public string HeatmapTitle1
        {
            get { return (string)GetValue(HeatmapTitle1Property); }
            set { SetValue(HeatmapTitle1Property, value); }
        }

        public string HeatmapUnitName1
        {
            get { return (string)GetValue(HeatmapUnitName1Property); }
            set { SetValue(HeatmapUnitName1Property, value); }
        }

        public string HeatmapTitle2
        {
            get { return (string)GetValue(HeatmapTitle2Property); }
            set { SetValue(HeatmapTitle2Property, value); }
        }

        public string HeatmapUnitName2
        {
            get { return (string)GetValue(HeatmapUnitName2Property); }
            set { SetValue(HeatmapUnitName2Property, value); }
        }

        #region Override Functions

        /// <summary>
        /// Looks up both plotters' parts, builds their heatmaps with BuildeDataVisual and offers
        /// the algorithms one at a time in each selector.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each lookup uses "as", so a missing or mistyped part gives null. The template must
            // provide all ten parts, because the lines below dereference them without checks.
            _plotterMain1 = Template.FindName("PART_plotterMain1", this) as Plotter2DEx;
            _plotterProfile1 = Template.FindName("PART_plotterProfile1", this) as Plotter2DEx;
            _palette1 = Template.FindName("PART_palette1", this) as PalettePanel;
            _lineProfile1 = Template.FindName("PART_lineProfile1", this) as LineGraphEx;
            _dtSelector1 = Template.FindName("PART_dtSelector1", this) as DataTypeVisualSelector;
            _plotterMain2 = Template.FindName("PART_plotterMain2", this) as Plotter2DEx;
            _plotterProfile2 = Template.FindName("PART_plotterProfile2", this) as Plotter2DEx;
            _palette2 = Template.FindName("PART_palette2", this) as PalettePanel;
            _lineProfile2 = Template.FindName("PART_lineProfile2", this) as LineGraphEx;
            _dtSelector2 = Template.FindName("PART_dtSelector2", this) as DataTypeVisualSelector;

            // Both main plotters format their vertical-axis ticks in metres or kilometres through
            // GetTickLableString.
            _plotterMain1.VerticalAxis.LabelProvider.CustomFormatter = GetTickLableString;
            _plotterMain2.VerticalAxis.LabelProvider.CustomFormatter = GetTickLableString;
            // Only the vertical-cursor callback is wired; it feeds pane 1's profile line. The
            // horizontal-cursor, data-initialized and data-removing callbacks are passed as null.
            _dvb1 = BuildeDataVisual(_plotterMain1, _palette1, OnVerticalCursor1ChangedDelegate, null, null, null);
            _dvb2 = BuildeDataVisual(_plotterMain2, _palette2, OnVerticalCursor2ChangedDelegate, null, null, null);

            // Takes every enum value except None. Distinct drops repeats, which Enum.GetValues
            // returns when two names share one value. Both selectors receive the same array.
            VisualDataType[] types = ((OzAlgrithms[])Enum.GetValues(typeof(OzAlgrithms))).Where(a => a != OzAlgrithms.None).Distinct()
                .Select(a => new VisualDataType((int)a, true)).ToArray();
            _dtSelector1.NameConvertor = new OzAlgrithmNameConverter();
            _dtSelector1.DataTypes = types;
            // Both selectors share one handler, which reads both selections each time, so it does
            // not matter which selector raised the event.
            _dtSelector1.SelectedDataTypeChanged += _dtSelector_SelectedDataTypeChanged;
            _dtSelector2.NameConvertor = new OzAlgrithmNameConverter();
            _dtSelector2.DataTypes = types;
            _dtSelector2.SelectedDataTypeChanged += _dtSelector_SelectedDataTypeChanged;

            // The flag is set before the range-limitation refresh. That refresh runs now because
            // any earlier call found the plotters null and skipped them.
            _templated = true;
            OnEnableRangeLimitationChanged();
        }


        protected override void OnLoadDataBegin()
        {
            // Dispatcher.Invoke runs synchronously on the UI thread, so the builders are cleared
            // before the loader carries on from a background thread.
            Dispatcher.Invoke(new Action(() => 
            { SuspendUpdate();
            }));
        }

        protected override void OnLoadDataEnd()
        {
            Dispatcher.Invoke(new Action(() =>
            { ResumeUpdate();
            }));
        }

        public override void OnStateDatasChanged()
        {
        }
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
        /// Runs once per calculated data block and marshals the work to the UI thread.
        /// </summary>
        protected override void OnCaculatedDataLoaded(OzAlgrithms algrithm, DateTime dt, Binary data, float pitch, float heading, float resolution, float[] resolutions, GraphProjection graphProjection)
        {
            Dispatcher.Invoke(new Action(() =>
                {
                    // A pane takes the block only if its selected type, ANDed bitwise with the
                    // algorithm, is nonzero. A pane whose selection shares no bits with the
                    // algorithm ignores the block. The data is stored under the selector's
                    // selected type.
                    if (_dvb1 != null && (_dtSelector1.SelectedDataType & (int)algrithm) != 0)
                    {
                        // A1 is added with its per-sample resolutions array; every other algorithm
                        // uses the single resolution value.
                        if (algrithm == OzAlgrithms.A1)
                            _dvb1.AddData(_dtSelector1.SelectedDataType, data, 90.0, 0.0, resolutions, dt, GraphProjection.Horizontal);
                        else
                            _dvb1.AddData(_dtSelector1.SelectedDataType, data, 90.0, 0.0, resolution, dt, GraphProjection.Horizontal);
                    }
                    if (_dvb2 != null && (_dtSelector2.SelectedDataType & (int)algrithm) != 0)
                    {
                        if (algrithm == OzAlgrithms.A1)
                            _dvb2.AddData(_dtSelector2.SelectedDataType, data, 90.0, 0.0, resolutions, dt, GraphProjection.Horizontal);
                        else
                            _dvb2.AddData(_dtSelector2.SelectedDataType, data, 90.0, 0.0, resolution, dt, GraphProjection.Horizontal);
                    }
                }));
        }

        /// <summary>
        /// Must be paired with ResumeUpdate. It opens a long operation on both main plotters and
        /// disables both selectors, so the selection cannot change mid-load. It then suspends,
        /// clears and begins a new graph on each builder, in that order.
        /// </summary>
        public void SuspendUpdate()
        {
            if (!_templated) return;

            _plotterMain1.BeginLongOperation();
            _plotterMain2.BeginLongOperation();
            _dtSelector1.IsEnabled = false;
            _dtSelector2.IsEnabled = false;
            _dvb1.SuspendUpdate();
            _dvb1.ClearData();
            _dvb1.BegeinMakeGraph();
            _dvb2.SuspendUpdate();
            _dvb2.ClearData();
            _dvb2.BegeinMakeGraph();
        }

        public void ResumeUpdate()
        {
            if (!_templated) return;

            // Reverses SuspendUpdate per builder: it ends graph building, draws the currently
            // selected type, then resumes updates.
            _dvb1.EndMakeGraph();
            _dvb1.MakeGraph(_dtSelector1.SelectedDataType);
            _dvb1.ResumeUpdate();
            _dvb2.EndMakeGraph();
            _dvb2.MakeGraph(_dtSelector2.SelectedDataType);
            _dvb2.ResumeUpdate();
            // This assumes the raw collection is ordered by acquisition time, taking the first
            // item as the start and the last as the end. With no raw data, the view and cursor are
            // left as they are.
            if (RawDatas.Collection.Count > 0)
            {
                DateTime d = RawDatas.Collection.FirstOrDefault().AcquiredAt;
                DateTime e = RawDatas.Collection.LastOrDefault().AcquiredAt;
                // Pane 1's visible rectangle spans the acquisition time range horizontally. Its Y
                // origin and height are kept. For example, a start of 10 and end of 25 in plot
                // units give X = 10 and width 15.
                _plotterMain1.Visible = new DataRect(
                    Helper.ToPlotValue(d),
                    _plotterMain1.Visible.YMin,
                    Helper.ToPlotValue(e) - Helper.ToPlotValue(d),
                    _plotterMain1.Visible.Height);
                // The value passes through 0.0 before e, so the final assignment differs from the
                // value just before it, even when SelectedDateTime already held e.
                SelectedDateTime = 0.0;
                SelectedDateTime = Helper.ToPlotValue(e);
            }
            // Only pane 1 gets PerformLoad and a profile refit here. Pane 2 only has its long
            // operation closed.
            _plotterMain1.PerformLoad();
            _plotterMain1.EndLongOperation();
            _plotterProfile1.FitToView();

            _plotterMain2.EndLongOperation();
            
            _dtSelector1.IsEnabled = true;
            _dtSelector2.IsEnabled = true;

            
        }

        /// <summary>
        /// Gives tick labels in metres below 1000 and in kilometres from 1000 up. For example, 0.5
        /// gives "0.5m", 250 gives "250m" and 1500 gives "1.5km". Any negative tick takes the first
        /// branch, so -20 gives "-20.0m".
        /// </summary>
        string GetTickLableString(LabelTickInfo<double> tick)
        {
            if (tick.Tick < 1) return string.Format("{0:F1}m", tick.Tick);
            else if (tick.Tick < 1000) return string.Format("{0:F0}m", tick.Tick);
            else return string.Format("{0:F1}km", tick.Tick / 1000.0);
        }

        private void _dtSelector_SelectedDataTypeChanged(object sender, SelectedDataTypeChangedEventArgs e)
        {
            // The combined selection is the bitwise OR of both selectors. UpdateDataType always
            // runs, but NotifySelectedAlgrithmsChanged runs only when the OR result differs from
            // the previous one.
            OzAlgrithms oldType = SelectedAlgrithms;
            SelectedAlgrithms = (OzAlgrithms)(_dtSelector1.SelectedDataType | _dtSelector2.SelectedDataType);
            UpdateDataType();

            if (oldType != SelectedAlgrithms)
                NotifySelectedAlgrithmsChanged();
        }
        private void UpdateDataType()
        {
            HeatmapTitle1 = OzAlgrithmNameConverter.GetNameByDataType(((OzAlgrithms)(_dtSelector1.SelectedDataType)));
            HeatmapUnitName1 = OzAlgrithmNameConverter.GetUnitByDataType((OzAlgrithms)_dtSelector1.SelectedDataType, OzUnit);

            HeatmapTitle2 = OzAlgrithmNameConverter.GetNameByDataType(((OzAlgrithms)(_dtSelector2.SelectedDataType)));
            HeatmapUnitName2 = OzAlgrithmNameConverter.GetUnitByDataType((OzAlgrithms)_dtSelector2.SelectedDataType, OzUnit);

            // The palette range comes from the first settings entry whose AlgMethod equals the
            // pane's selected type. If there is no match, the palette keeps its previous range.
            // The palette is shared by all heatmaps in the pane, so the new range applies to each
            // of them.
            var g = GraphSettings.Settings.FirstOrDefault(s => (int)s.AlgMethod == _dtSelector1.SelectedDataType);
            if (g != null)
            {
                _palette1.Palette.Range = new Microsoft.Research.DynamicDataDisplay.Charts.Range<double>(g.Min, g.Max);
            }
            var h = GraphSettings.Settings.FirstOrDefault(s => (int)s.AlgMethod == _dtSelector2.SelectedDataType);
            if (h != null)
            {
                _palette2.Palette.Range = new Microsoft.Research.DynamicDataDisplay.Charts.Range<double>(h.Min, h.Max);
            }
        }

        /// <summary>
        /// Called by pane 1's heatmaps with the points under the vertical cursor. It replaces the
        /// profile line's data and refits the profile plotter to them.
        /// </summary>
        private void OnVerticalCursor1ChangedDelegate(List<Point> datas)
        {
            _lineProfile1.DataSource = datas.AsDataSource();
            _plotterProfile1.FitToView();
        }

        private void OnVerticalCursor2ChangedDelegate(List<Point> datas)
        {
            _lineProfile2.DataSource = datas.AsDataSource();
            _plotterProfile2.FitToView();
        }
        /// <summary>
        /// A pane's unit name is refreshed only when its selection is exactly A1. Other selections
        /// keep their unit names. Listeners are notified on every call made after templating.
        /// </summary>
        public override void OzUnitChanged()
        {
            if (!_templated) return;
            if (_dtSelector1.SelectedDataType == (int)OzAlgrithms.A1)
                HeatmapUnitName1 = OzAlgrithmNameConverter.GetUnitByDataType((OzAlgrithms)_dtSelector1.SelectedDataType, OzUnit);
            if (_dtSelector2.SelectedDataType == (int)OzAlgrithms.A1)
                HeatmapUnitName2 = OzAlgrithmNameConverter.GetUnitByDataType((OzAlgrithms)_dtSelector2.SelectedDataType, OzUnit);
            NotifySelectedAlgrithmsChanged();
        }
        /// <summary>
        /// The null checks let this run before the template is applied. OnApplyTemplate calls it
        /// again once the parts exist. The same shared restriction object is added to or removed
        /// from all four plotters.
        /// </summary>
        public override void OnEnableRangeLimitationChanged()
        {
            if (EnableRangeLimit)
            {
                if (_plotterMain1 != null) _plotterMain1.Restrictions.Add(_plotRangeRestriction);
                if (_plotterProfile1 != null) _plotterProfile1.Restrictions.Add(_plotRangeRestriction);
                if (_plotterMain2 != null) _plotterMain2.Restrictions.Add(_plotRangeRestriction);
                if (_plotterProfile2 != null) _plotterProfile2.Restrictions.Add(_plotRangeRestriction);
            }
            else
            {
                if (_plotterMain1 != null) _plotterMain1.Restrictions.Remove(_plotRangeRestriction);
                if (_plotterProfile1 != null) _plotterProfile1.Restrictions.Remove(_plotRangeRestriction);
                if (_plotterMain2 != null) _plotterMain2.Restrictions.Remove(_plotRangeRestriction);
                if (_plotterProfile2 != null) _plotterProfile2.Restrictions.Remove(_plotRangeRestriction);
            }
        }
        protected override void OnRangeLimitationChanged()
        {
            // A limit of zero or below falls back to 0 to 1; otherwise the range is 0 to the
            // limit. For example, -5 gives 0 to 1 and 2000 gives 0 to 2000.
            if (RangeLimitation <= 0)
                _plotRangeRestriction.Range = new Microsoft.Research.DynamicDataDisplay.Charts.Range<double>(0, 1);
            else
                _plotRangeRestriction.Range = new Microsoft.Research.DynamicDataDisplay.Charts.Range<double>(0, RangeLimitation);
        }
        protected override void OnSelectedDateTimeChanged()
        {
            // Clamps the cursor to the first and last acquisition times, then selects the latest
            // raw item acquired at or before it. For example, with items at t1 < t2 < t3 and a
            // cursor between t2 and t3, the t2 item is chosen. With an empty collection, nothing
            // changes.
            if (RawDatas.Collection.Count > 0)
            {
                double min = Helper.ToPlotValue(RawDatas.Collection.FirstOrDefault().AcquiredAt);
                double max = Helper.ToPlotValue(RawDatas.Collection.LastOrDefault().AcquiredAt);
                if (SelectedDateTime <= min) SelectedDateTime = min;
                if (SelectedDateTime >= max) SelectedDateTime = max;
                DateTime dt = Helper.ToDateTime(SelectedDateTime);
                SelectedData = RawDatas.Collection.ToList().LastOrDefault(s => s.AcquiredAt <= dt);
            }
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Builds one heatmap visual for each algorithm from A1 to A22. All of them share the
        /// pane's palette and the given callbacks. The format string sets decimals: A1 and A11 to
        /// A19 use one, for example 12.345 gives "12.3", and the rest use none.
        /// </summary>
        DataVisualBuilder.DataVisualBuilder BuildeDataVisual(Plotter2DEx plot, PalettePanel palette, HeatmapDataVisual.OnCursorChangedDelegate onVerticalCursorChanged, HeatmapDataVisual.OnCursorChangedDelegate onHorizonCursorChanged, HeatmapDataVisual.OnHeatmapDataInitializedDelegate onHeatmapDataInitialized, HeatmapDataVisual.OnHeatmapDataRemovingDelegate onHeatmapDataRemoving)
        {
            return new DataVisualBuilder.DataVisualBuilder(plot
                  , new DataVisualBuilder.DataVisual[]{
                    new HeatmapDataVisual((int)OzAlgrithms.A1, "{0:F1}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A2, "{0:F0}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A3, "{0:F0}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A4, "{0:F0}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A5, "{0:F0}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A6, "{0:F0}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A7, "{0:F0}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A8, "{0:F0}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A9, "{0:F0}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A10, "{0:F0}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A11, "{0:F1}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A12, "{0:F1}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A13, "{0:F1}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A14, "{0:F1}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A15, "{0:F1}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A16, "{0:F1}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A17, "{0:F1}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A18, "{0:F1}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A19, "{0:F1}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A20, "{0:F0}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A21, "{0:F0}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                    new HeatmapDataVisual((int)OzAlgrithms.A22, "{0:F0}", palette.Palette,onVerticalCursorChanged,onHorizonCursorChanged,onHeatmapDataInitialized,onHeatmapDataRemoving),
                });
        }
        #endregion
    }
}
