/*
 * Shows ozone lidar records as heatmaps and lidar state as line charts in a templated WPF control.
 * A DataLoadingNotifier is attached through DataLoader. Its events are run on the UI thread
 * through Dispatcher.Invoke: drawing is suspended when a download begins, each record is stored in
 * RawDatas and computed for the current channel and data type, and drawing resumes and the view is
 * fitted when it ends. The tab control picks the channel or the laser state page, and the selector
 * picks the computed quantity; either change rebuilds the heatmap and replays every stored record.
 * _channelType and _dataType hold the current selection that every compute reads. The builder and
 * the state sources exist only after OnApplyTemplate, so data can be added only after the template
 * is applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using VELNONIA.DataVisualBuilder;
using VELNONIA.OzData;
using LidarWare.Tools;
using LidarWare.Controls.WPF;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using VELNONIA.OzDCUData;

namespace VELNONIA.OzVisual
{
    /// <summary>
    /// Follow steps 1a or 1b and then 2 to use this custom control in a XAML file.
    ///
    /// Step 1a) Using this custom control in a XAML file that exists in the current project.
    /// Add this XmlNamespace attribute to the root element of the markup file where it is 
    /// to be used:
    ///
    ///     xmlns:MyNamespace="clr-namespace:VELNONIA.OzVisual"
    ///
    ///
    /// Step 1b) Using this custom control in a XAML file that exists in a different project.
    /// Add this XmlNamespace attribute to the root element of the markup file where it is 
    /// to be used:
    ///
    ///     xmlns:MyNamespace="clr-namespace:VELNONIA.OzVisual;assembly=VELNONIA.OzVisual"
    ///
    /// You will also need to add a project reference from the project where the XAML file lives
    /// to this project and Rebuild to avoid compilation errors:
    ///
    ///     Right click on the target project in the Solution Explorer and
    ///     "Add Reference"->"Projects"->[Browse to and select this project]
    ///
    ///
    /// Step 2)
    /// Go ahead and use your control in the XAML file.
    ///
    ///     <MyNamespace:DataView/>
    ///
    /// </summary>
    public class DataView : Control
    {
        /// <summary>
        /// Every record received so far, kept in arrival order; Recompute replays this list
        /// whenever the channel or data type changes, so it is the only source of the heatmap's
        /// content.
        /// </summary>
        public List<VELNONIA.OzData.OzRawData> RawDatas { get { return _rawDatas; } }

        private List<VELNONIA.OzData.OzRawData> _rawDatas = new List<OzData.OzRawData>();

        /// <summary>
        /// 图形显示构建器。
        /// </summary>
        private VELNONIA.DataVisualBuilder.DataTypeVisualSelector _dtSelector;
        /// <summary>
        /// Owns the heatmap visuals on the main plotter; created in OnApplyTemplate with one
        /// HeatmapDataVisual per data type, keyed by the integer value of OzDataType.
        /// </summary>
        private VELNONIA.DataVisualBuilder.DataVisualBuilder _dvb;
        private LidarWare.Controls.WPF.Plotter2DEx _plotterMain;
        private Plotter2DEx _plotterProfile;
        private PalettePanel _palette;
        private LineGraphEx _lineProfile;
        private System.Windows.Controls.TextBlock _msgBox;

        /// <summary>
        /// 数据计算器。
        /// </summary>
        private OzComputer _computer = new OzComputer();

        /// <summary>
        /// 数据加载器。
        /// </summary>
        private DataLoadingNotifier _dataLoader;
        /// <summary>
        /// Assigning a different loader moves every event subscription from the old one to the new
        /// one; assigning the same instance again does nothing, so handlers are never attached
        /// twice.
        /// </summary>
        public DataLoadingNotifier DataLoader
        {
            get { return _dataLoader; }
            set
            {
                if (_dataLoader != value)
                {
                    DataLoadingNotifier old = _dataLoader;
                    _dataLoader = value;
                    OnDataLoaderChanged(old, _dataLoader);
                }
            }
        }
        bool _templated = false;
        int _loadedCount = 0;

        private TitledTabControl _tabControl;
        private LineGraphEx _lineTemperature;
        private LineGraphEx _lineDevTemperature;
        private LineGraphEx _lineCoolerTemperature;
        private LineGraphEx _lineCrystalTemperature;
        private LineGraphEx _lineHumidity;
        private LineGraphEx _lineDevHumidity;
        private LineGraphEx _lineEnergy;
        private LineGraphEx _lineGasPressure;

        static DataView()
        {
            // Makes WPF look up the default style keyed by the DataView type, which supplies the
            // template whose PART_ names OnApplyTemplate looks up.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataView), new FrameworkPropertyMetadata(typeof(DataView)));
        }

        /// <summary>
        /// Plot-axis value of the time of the newest record, set by AddNewData; 0.0 until the first
        /// record arrives.
        /// </summary>
        public static readonly DependencyProperty SelectedDateTimeProperty = DependencyProperty.Register(
            "SelectedDateTime", typeof(double), typeof(DataView), new UIPropertyMetadata(0.0));

        /// <summary>
        /// CLR wrapper over SelectedDateTimeProperty, so bindings and code read the same value.
        /// </summary>
        public double SelectedDateTime
        {
            get { return (double)GetValue(SelectedDateTimeProperty); }
            set { SetValue(SelectedDateTimeProperty, value); }
        }

        public static readonly DependencyProperty HeatmapTitleProperty = DependencyProperty.Register(
            "HeatmapTitle", typeof(string), typeof(DataView), new PropertyMetadata(string.Empty));

        // 最近一次增加的图形区域标题（通常包括图形区域标题和数据单位两部分）。
        public string HeatmapTitle
        {
            get { return (string)GetValue(HeatmapTitleProperty); }
            set { SetValue(HeatmapTitleProperty, value); }
        }

        public static readonly DependencyProperty HeatmapUnitNameProperty = DependencyProperty.Register(
            "HeatmapUnitName", typeof(string), typeof(DataView), new PropertyMetadata(string.Empty));

        // 最近一次增加的图形区域的数据单位。
        public string HeatmapUnitName
        {
            get { return (string)GetValue(HeatmapUnitNameProperty); }
            set { SetValue(HeatmapUnitNameProperty, value); }
        }

        /// <summary>
        /// Current channel, set only by UpdateDataType for tabs 1 to 3; the laser state tab leaves
        /// it at its last value (the enum's default before any channel tab was shown).
        /// </summary>
        private OzChannelType _channelType;
        /// <summary>
        /// Current data type; drives both what ChannelDataComputeAndDisplay computes and which
        /// heatmap visual receives the result.
        /// </summary>
        private OzDataType _dataType;

        /// <summary>
        /// The record is stored first so that a later Recompute includes it, then computed and
        /// drawn for the current selection.
        /// </summary>
        public void AddNewData(VELNONIA.OzData.OzRawData raw)
        {
            RawDatas.Add(raw);
            ChannelDataComputeAndDisplay(_channelType, _dataType, raw);
            // The time is set after drawing, so anything bound to SelectedDateTime sees a record
            // that is already in the heatmap.
            SelectedDateTime = raw.AcquiredAt.ToPlotValue();
        }

        /// <summary>
        /// The same state object goes into all eight sources; each source maps it to a different
        /// field through its own mapping from NewStateSource, so one record yields one point per
        /// chart at the same time.
        /// </summary>
        public void AddNewDevStateData(LidarStateData data)
        {
            // A null state record is ignored rather than added to the sources.
            if (data != null)
            {
                ((ObservableDataSource<LidarStateData>)_lineTemperature.DataSource).Collection.Add(data);
                ((ObservableDataSource<LidarStateData>)_lineDevTemperature.DataSource).Collection.Add(data);
                ((ObservableDataSource<LidarStateData>)_lineCoolerTemperature.DataSource).Collection.Add(data);
                ((ObservableDataSource<LidarStateData>)_lineCrystalTemperature.DataSource).Collection.Add(data);
                ((ObservableDataSource<LidarStateData>)_lineHumidity.DataSource).Collection.Add(data);
                ((ObservableDataSource<LidarStateData>)_lineDevHumidity.DataSource).Collection.Add(data);
                ((ObservableDataSource<LidarStateData>)_lineEnergy.DataSource).Collection.Add(data);
                ((ObservableDataSource<LidarStateData>)_lineGasPressure.DataSource).Collection.Add(data);
            }
        }

        /// <summary>
        /// Removing a new delegate instance still detaches the earlier one, because delegate
        /// equality compares target and method.
        /// </summary>
        private void OnDataLoaderChanged(DataLoadingNotifier oldLoader, DataLoadingNotifier newLoader)
        {
            if (oldLoader != null)
            {
                oldLoader.RawDataLoaded -= new EventHandler<RawDataLoadedEventArgs>(_dataLoader_RawDataLoaded);
                oldLoader.DownloadingDataBegin -= DataLoader_DownloadingDataBegin;
                oldLoader.DownloadingDataEnd -= DataLoader_DownloadingDataEnd;
                oldLoader.ComputeParamChanged -= DataLoader_ComputeParamChanged;
                oldLoader.ClearDataRequested -= DataLoader_ClearDataRequested;
                oldLoader.LidarStateLoaded -= DataLoader_LidarStateLoaded;
            }
            if (newLoader != null)
            {
                newLoader.RawDataLoaded += new EventHandler<RawDataLoadedEventArgs>(_dataLoader_RawDataLoaded);
                newLoader.DownloadingDataBegin += DataLoader_DownloadingDataBegin;
                newLoader.DownloadingDataEnd += DataLoader_DownloadingDataEnd;
                newLoader.ComputeParamChanged += DataLoader_ComputeParamChanged;
                newLoader.ClearDataRequested += DataLoader_ClearDataRequested;
                newLoader.LidarStateLoaded += DataLoader_LidarStateLoaded;

                // The loader's current parameters are copied at attach time; later changes reach
                // the computer only through ComputeParamChanged.
                _computer.ComputeParam = newLoader.ComputeParam;
            }
        }

        /// <summary>
        /// Loader events may be raised off the UI thread; Invoke runs the update on the dispatcher
        /// thread and waits for it, since the chart collections must be touched on that thread.
        /// </summary>
        private void DataLoader_LidarStateLoaded(object sender, LidarStateLoadedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                AddNewDevStateData(e.Data);
            }));
        }

        /// <summary>
        /// Clears both the record history and the state charts on the UI thread.
        /// </summary>
        private void DataLoader_ClearDataRequested(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                ClearData();
            }));
        }

        /// <summary>
        /// Only the parameters are replaced; data already drawn is not recomputed here.
        /// </summary>
        private void DataLoader_ComputeParamChanged(object sender, EventArgs e)
        {
            _computer.ComputeParam = DataLoader.ComputeParam;
        }

        private void DataLoader_DownloadingDataBegin(object sender, EventArgs e)
        {
            // The counter is reset on the raising thread before the UI update, so the first
            // RawDataLoaded shows 1.
            _loadedCount = 0;
            Dispatcher.Invoke(new Action(() =>
                {
                    _msgBox.Text = "正在加载 ... 0";
                    // Drawing stays suspended for the whole download until DownloadingDataEnd
                    // calls ResumeUpdate.
                    SuspendUpdate();
                }));
        }

        private void _dataLoader_RawDataLoaded(object sender, RawDataLoadedEventArgs e)
        {
            // Incremented outside the dispatcher call, on the thread that raises the event; the
            // label then shows the running count, such as "正在加载 ... 3" after the third record.
            _loadedCount++;
            Dispatcher.Invoke(new Action(() =>
                {
                    _msgBox.Text = string.Format("正在加载 ... {0}", _loadedCount);
                    // Each record is computed and added while updates are suspended, so the plot
                    // redraws once at the end instead of once per record.
                    AddNewData(e.Data);
                }));
        }

        private void DataLoader_DownloadingDataEnd(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
                {
                    // Resuming also fits the main plotter to all data, including the records just
                    // added.
                    ResumeUpdate();
                    // The count is for all stored records, not only this download, because
                    // RawDatas is not cleared when a download begins; with 12 records the text is
                    // "12," followed by the last record's time.
                    if (RawDatas.Count == 0)
                        _msgBox.Text = string.Format("没有新数据。");
                    else
                        _msgBox.Text = string.Format("{0},{1}。", RawDatas.Count, RawDatas.Last().AcquiredAt);
                }));
        }

        /// <summary>
        /// Empties the record history, the heatmap data and all eight state sources, leaving the
        /// selection and the graphs themselves in place.
        /// </summary>
        public void ClearData()
        {
            RawDatas.Clear();
            _dvb.ClearData();
            ((ObservableDataSource<LidarStateData>)_lineTemperature.DataSource).Collection.Clear();
            ((ObservableDataSource<LidarStateData>)_lineDevTemperature.DataSource).Collection.Clear();
            ((ObservableDataSource<LidarStateData>)_lineCoolerTemperature.DataSource).Collection.Clear();
            ((ObservableDataSource<LidarStateData>)_lineCrystalTemperature.DataSource).Collection.Clear();
            ((ObservableDataSource<LidarStateData>)_lineHumidity.DataSource).Collection.Clear();
            ((ObservableDataSource<LidarStateData>)_lineDevHumidity.DataSource).Collection.Clear();
            ((ObservableDataSource<LidarStateData>)_lineEnergy.DataSource).Collection.Clear();
            ((ObservableDataSource<LidarStateData>)_lineGasPressure.DataSource).Collection.Clear();
        }

        /// <summary>
        /// 删除早于指定时间的数据。
        /// </summary>
        /// <param name="dt"></param>
        public void RemoveEarlyData(DateTime dt)
        {
            SuspendUpdate();

            ResumeUpdate();
        }

        /// <summary>
        /// 暂时停止数据更新，直到再次调用 ResumeUpdate.
        /// </summary>
        public void SuspendUpdate() { _dvb.SuspendUpdate(); }

        /// <summary>
        /// 任何暂时挂起的数据更新。
        /// </summary>
        public void ResumeUpdate()
        {
            // Fitting comes after resuming so that the view bounds include the data held back
            // while suspended.
            _dvb.ResumeUpdate();
            _plotterMain.FitToView();
        }

        /// <summary>
        /// Formats main plotter height ticks in metres: 0.5 gives "0.5m", 250 gives "250m", 1500
        /// gives "1.5km"; any value below 1, including negatives, uses one decimal, so -200 gives
        /// "-200.0m".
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

        private void ClearData(VELNONIA.DataVisualBuilder.DataVisualBuilder dvb)
        {
            dvb.ClearData();
        }

        private void SuspendUpdate(VELNONIA.DataVisualBuilder.DataVisualBuilder dvb) { dvb.SuspendUpdate(); }

        private void ResumeUpdate(VELNONIA.DataVisualBuilder.DataVisualBuilder dvb) { dvb.ResumeUpdate(); }

        #region 图形构建器事件处理

        /// <summary>
        /// 通道类型或者显示数据类型发生改变时，触发的事件。
        /// 更新当前的通道类型、数据类型、以及图形标题。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _dtSelector_SelectedDataTypeChanged(object sender, SelectedDataTypeChangedEventArgs e)
        {
            // The channel is left as it is; only the quantity changes, then title and unit are
            // rebuilt for the pair and the heatmap is rebuilt and replayed.
            _dataType = (OzDataType)e.DataType;
            HeatmapTitle = OzDataTypeNameConverter.GetNameByDataAndChannelType(_channelType, _dataType);
            HeatmapUnitName = OzDataTypeNameConverter.GetUnitByDataType(_dataType, DataLoader.OzUnit);
            Recompute();
        }

        private void UpdateDataType()
        {
            // Tab order matters: index 0 is the laser state page and 1 to 3 are the channels; any
            // other index leaves channel and type unchanged but still refreshes the title and
            // unit.
            switch (_tabControl.SelectedIndex)
            {
                case 0:     // 激光
                    // The data type selector is hidden because the state page has one fixed type.
                    _dtSelector.Visibility = System.Windows.Visibility.Hidden;
                    _dataType = OzDataType.LidarState;
                    break;
                case 1:     // 266通道
                    _dtSelector.Visibility = System.Windows.Visibility.Visible;
                    _channelType = OzChannelType.Ch266;
                    // Channel tabs share the selector, so the quantity picked under one channel
                    // carries over to the next.
                    _dataType = (OzDataType)_dtSelector.SelectedDataType;
                    break;
                case 2:     // 289通道
                    _dtSelector.Visibility = System.Windows.Visibility.Visible;
                    _channelType = OzChannelType.Ch289;
                    _dataType = (OzDataType)_dtSelector.SelectedDataType;
                    break;
                case 3:     // 316通道
                    _dtSelector.Visibility = System.Windows.Visibility.Visible;
                    _channelType = OzChannelType.Ch316;
                    _dataType = (OzDataType)_dtSelector.SelectedDataType;
                    break;
            }
            // The unit depends on DataLoader.OzUnit, so DataLoader must not be null when this
            // runs.
            HeatmapTitle = OzDataTypeNameConverter.GetNameByDataAndChannelType(_channelType, _dataType);
            HeatmapUnitName = OzDataTypeNameConverter.GetUnitByDataType(_dataType, DataLoader.OzUnit);
        }

        /// <summary>
        /// 当 tab 控件选择项发生改变时，
        /// 更新 heatmap 数据类型，并且数据重算并绘图。
        /// Channel 266, 289, 316 类型时，依赖所选择的子项类型（如原始、信噪等），并且
        /// 单位使用DataLoader.OzUnit
        /// Channel 性能参数、激光（ozone and lidar engine status）类型时，数据类型固定，
        /// 单位固定。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The type must be updated before Recompute, which builds the graph for _dataType.
            UpdateDataType();
            Recompute();
        }

        /// <summary>
        /// 删除所有heatmapGraph数据，重新计算并绘图。
        /// </summary>
        private void Recompute()
        {
            // Order: drop old data, build the graph for the current type, then replay every stored
            // record with updates suspended and resume once, which also fits the view.
            _dvb.ClearData();
            _dvb.BegeinMakeGraph();
            // The builder is asked for the graph whose key is the integer value of the current
            // data type, the same key used in AddData.
            _dvb.MakeGraph((int)_dataType);
            _dvb.EndMakeGraph();
            SuspendUpdate();
            for (int i = 0; i < RawDatas.Count; i++)
                ChannelDataComputeAndDisplay(_channelType, _dataType, RawDatas[i]);
            ResumeUpdate();
        }
        #endregion //图形构建器事件处理
        #region 图形区域事件处理
        private void OnVerticalCursorChangedDelegate(List<Point> datas)
        {
            // The heatmap's vertical cursor hands over a list of points; the profile line is given
            // a new source built from them, replacing the previous profile.
            _lineProfile.DataSource = datas.AsDataSource();
        }
        #endregion //图形区域事件处理

        public DataView()
            : base()
        {
        }

        /// <summary>
        /// Looks up the parts, builds one heatmap per data type on the main plotter, gives the
        /// state line graphs their sources and then shows the selected tab. DataLoader must be set
        /// before this runs.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _plotterMain = Template.FindName("PART_plotterMain", this) as Plotter2DEx;
            _plotterProfile = Template.FindName("PART_plotterProfile", this) as Plotter2DEx;
            _palette = Template.FindName("PART_palette", this) as PalettePanel;
            _lineProfile = Template.FindName("PART_lineProfile", this) as LineGraphEx;
            _msgBox = Template.FindName("PART_msgBox", this) as TextBlock;
            _tabControl = Template.FindName("PART_tabControl", this) as TitledTabControl;
            _dtSelector = Template.FindName("PART_dtSelector", this) as DataTypeVisualSelector;
            _lineTemperature = Template.FindName("PART_lineTemperature", this) as LineGraphEx;
            _lineDevTemperature = Template.FindName("PART_lineDevTemperature", this) as LineGraphEx;
            _lineCoolerTemperature = Template.FindName("PART_lineCoolerTemperature", this) as LineGraphEx;
            _lineCrystalTemperature = Template.FindName("PART_lineCrystalTemperature", this) as LineGraphEx;
            _lineHumidity = Template.FindName("PART_lineHumidity", this) as LineGraphEx;
            _lineDevHumidity = Template.FindName("PART_lineDevHumidity", this) as LineGraphEx;
            _lineEnergy = Template.FindName("PART_lineEnergy", this) as LineGraphEx;
            _lineGasPressure = Template.FindName("PART_lineGasPressure", this) as LineGraphEx;

            _plotterMain.VerticalAxis.LabelProvider.CustomFormatter = GetTickLableString;
            _dvb = new VELNONIA.DataVisualBuilder.DataVisualBuilder(_plotterMain, new DataVisual[] {
                new HeatmapDataVisual((int)OzDataType.ProfileView, "{0:F0}", _palette.Palette, OnVerticalCursorChangedDelegate),
                new HeatmapDataVisual((int)OzDataType.Noise, "{0:F0}", _palette.Palette, OnVerticalCursorChangedDelegate),
                new HeatmapDataVisual((int)OzDataType.PR2, "{0:F0}", _palette.Palette, OnVerticalCursorChangedDelegate),
                new HeatmapDataVisual((int)OzDataType.Ext, "{0:F1}", _palette.Palette, OnVerticalCursorChangedDelegate),
                new HeatmapDataVisual((int)OzDataType.OzConcentration, "{0:F1}", _palette.Palette, OnVerticalCursorChangedDelegate),
                new HeatmapDataVisual((int)OzDataType.Oz, "{0:F1}", _palette.Palette, OnVerticalCursorChangedDelegate),
                new HeatmapDataVisual((int)OzDataType.SNR, "{0:F0}", _palette.Palette, OnVerticalCursorChangedDelegate),
            });

            // AddNewDevStateData adds to these sources: x is the acquisition time, y one state value.
            _lineTemperature.DataSource = NewStateSource(s => s.Temperature);
            _lineDevTemperature.DataSource = NewStateSource(s => s.DeviceTemperature);
            _lineCoolerTemperature.DataSource = NewStateSource(s => s.CoolerTemperature);
            _lineCrystalTemperature.DataSource = NewStateSource(s => s.CrystalTemperature);
            _lineHumidity.DataSource = NewStateSource(s => s.Humidity);
            _lineDevHumidity.DataSource = NewStateSource(s => s.DeviceHumidity);
            _lineEnergy.DataSource = NewStateSource(s => s.LaserEnergy);
            _lineGasPressure.DataSource = NewStateSource(s => s.Baro);

            _dtSelector.NameConvertor = new OzDataTypeNameConverter();
            _dtSelector.DataTypes = new VisualDataType[] {
                new VisualDataType((int)OzDataType.ProfileView, true),
                new VisualDataType((int)OzDataType.Noise, true),
                new VisualDataType((int)OzDataType.PR2, true),
                new VisualDataType((int)OzDataType.Ext, true),
                new VisualDataType((int)OzDataType.OzConcentration, true),
                new VisualDataType((int)OzDataType.Oz, true),
                new VisualDataType((int)OzDataType.SNR, true),
            };
            // The selector picks its first type now, before the handler is hooked, so that
            // selection does not replace the data type of the selected tab.
            _dtSelector.ApplyTemplate();
            // Hooked only after the selector has applied its template, as the comment above
            // explains.
            _dtSelector.SelectedDataTypeChanged += _dtSelector_SelectedDataTypeChanged;
            // From here on, every tab change updates the type and recomputes.
            _tabControl.SelectionChanged += TabControl_SelectionChanged;

            // Set once the template parts are in place.
            _templated = true;
            // Takes the selection from the tab that is already selected, then draws any records
            // stored before the template was applied.
            UpdateDataType();
            Recompute();
        }

        /// <summary>
        /// Builds an empty observable source whose points are computed from each state record when
        /// plotted: x is the acquisition time on the plot axis, y the value picked by the given
        /// function.
        /// </summary>
        private static ObservableDataSource<LidarStateData> NewStateSource(Func<LidarStateData, double> value)
        {
            var source = new ObservableDataSource<LidarStateData>(new List<LidarStateData>());
            source.SetXYMapping(s => new Point(s.AcquiredAt.ToPlotValue(), value(s)));
            return source;
        }

        /// <summary>
        /// Picks the per-height values for one record from the data type and channel, builds the
        /// matching bin heights, and adds them to the heatmap; a type with no case here, such as
        /// LidarState, or a channel with no match leaves heightData null and adds nothing.
        /// </summary>
        private void ChannelDataComputeAndDisplay(OzChannelType channel, OzDataType ozDataType, OzRawData rawData)
        {
            float[] data = null;
            float[] heightData = null;
            ResolutionEx[] resolutions = null;
            switch (ozDataType)
            {
                case OzDataType.ProfileView:    // 0x10，飞机
                    // 数值等于飞机高度向下到达的每个距离处的数据。
                    resolutions = new ResolutionEx[rawData.CH266.Length];
                    // Bin j is placed at (j + 1) times the resolution, so with a resolution of 7.5
                    // the first three heights are 7.5, 15 and 22.5; the number of bins is taken
                    // from CH266 for every channel.
                    for (int j = 0; j < resolutions.Length; j++)
                    {
                        resolutions[j] = new ResolutionEx((j + 1) * rawData.Resolution, rawData.Resolution);
                    }

                    switch (channel)
                    {
                        case OzChannelType.Ch266:
                            heightData = rawData.CH266;
                            break;
                        case OzChannelType.Ch289:
                            heightData = rawData.CH289;
                            break;
                        case OzChannelType.Ch316:
                            heightData = rawData.CH316;
                            break;
                    }
                    break;
                case OzDataType.Noise:                      // 0x20，噪声
                    // The computer returns the values and fills resolutions through ref; range
                    // averaging settings come from the loader at the time of each call.
                    heightData = _computer.ComputeRawByEaseNoise(rawData, channel,
                        DataLoader.UseRangeAverage, DataLoader.Ranges, DataLoader.RangeAverageInterval, ref resolutions);
                    break;
                case OzDataType.Ext:                      // 0x04 消光系数
                    float aod;
                    float rMax = 0;  
                    heightData = _computer.ComputeExt(rawData, channel, out aod, rMax,
                        DataLoader.UseRangeAverage, DataLoader.Ranges, DataLoader.RangeAverageInterval, ref resolutions);
                    break;
                case OzDataType.OzConcentration:        //0x40 臭氧浓度
                    float S = 1;   //m
                    float Ntop = 0;
                    float Nbottom = 0, ROverlap = 0, SNRhd = 0;
                    float[] Overlap = null;
                    float[] Afterpulse = null;
                    float LidarRatio = 0;
                    float Wavelength = 0;
                    // Selects the parameter set and raw array of the channel; the wavelength is
                    // fixed per channel.
                    switch (channel)
                    {
                        case OzChannelType.Ch266:      //266通道                                             
                            Nbottom = _computer.ComputeParam.Channel266.RoNMin;
                            Ntop = _computer.ComputeParam.Channel266.RoNMax;
                            SNRhd = _computer.ComputeParam.Channel266.SNRhd;
                            Overlap = _computer.ComputeParam.Channel266.Overlap;
                            Afterpulse = _computer.ComputeParam.Channel266.Afterpulse;
                            S = 1;
                            data = rawData.CH266;
                            Wavelength = 266;
                            LidarRatio = _computer.ComputeParam.Channel266.Sa;
                            break;
                        case OzChannelType.Ch289:      //289
                            Nbottom = _computer.ComputeParam.Channel289.RoNMin;
                            Ntop = _computer.ComputeParam.Channel289.RoNMax;
                            SNRhd = _computer.ComputeParam.Channel289.SNRhd;
                            Overlap = _computer.ComputeParam.Channel289.Overlap;
                            Afterpulse = _computer.ComputeParam.Channel289.Afterpulse;
                            S = 1;
                            data = rawData.CH289;
                            Wavelength = 289;
                            LidarRatio = _computer.ComputeParam.Channel289.Sa;
                            break;
                        case OzChannelType.Ch316:    //316
                            Nbottom = _computer.ComputeParam.Channel316.RoNMin;
                            Ntop = _computer.ComputeParam.Channel316.RoNMax;
                            SNRhd = _computer.ComputeParam.Channel316.SNRhd;
                            Overlap = _computer.ComputeParam.Channel316.Overlap;
                            Afterpulse = _computer.ComputeParam.Channel316.Afterpulse;
                            S = 1;
                            data = rawData.CH316;
                            Wavelength = 316;
                            LidarRatio = _computer.ComputeParam.Channel316.Sa;
                            break;
                    }
                    // A channel with no matching case leaves data null, so nothing is plotted for
                    // this record.
                    if (data != null)
                    {
                        float[] backscatter = new float[data.Length],
                                extvalue = new float[data.Length],
                                rayleightScatter = new float[data.Length],
                                aqNumber = new float[data.Length],
                                  sa = new float[data.Length];// 吸收截面积                
                        // The plotted array is newly allocated and all zeros, so this type shows a
                        // zero profile of the channel's length, at the record's bin heights.
                        heightData = extvalue;
                        resolutions = new ResolutionEx[data.Length];
                        for (int j = 0; j < resolutions.Length; j++)
                            resolutions[j] = new ResolutionEx((j + 1) * rawData.Resolution, rawData.Resolution);
                    }
                    else
                        heightData = null;
                        break;
                case OzDataType.PR2:    // 消光后向散射比
                    // Uses the same loader range averaging settings as the other computed types,
                    // with resolutions returned through ref.
                    heightData = _computer.ComputePR2(rawData, channel,
                        DataLoader.UseRangeAverage, DataLoader.Ranges, DataLoader.RangeAverageInterval, ref resolutions);
                    break;
                case OzDataType.SNR:        //信噪
                    // Unlike the other computed types, no range average interval is passed here.
                    heightData = _computer.ComputeSNR(rawData, channel,
                        DataLoader.UseRangeAverage, DataLoader.Ranges, ref resolutions);
                    break;
                case OzDataType.Oz:         // 0x08， 臭氧含量
                    // This call takes no channel argument, so the result does not depend on the
                    // selected tab; the loader's ozone unit is passed through.
                    heightData = _computer.ComputeOz(rawData,
                        DataLoader.UseRangeAverage, DataLoader.Ranges, DataLoader.OzUnit, ref resolutions, DataLoader.RangeAverageInterval, true);
                    break;
            }
            // A null result means this record adds nothing to the heatmap.
            if (heightData != null)
            {
                // Only the height of each resolution entry is passed on, one per value in
                // heightData.
                List<float> heights = new List<float>();
                foreach (var t in resolutions)
                {
                    heights.Add(t.Height);
                }
                // The record is filed under the field _dataType, which every caller in this class
                // also passes as ozDataType; the angle and offset arguments are fixed values and
                // the record's time is the column's time.
                _dvb.AddData((int)_dataType, heightData, 90d, 0, heights.ToArray(), rawData.AcquiredAt, default(GraphProjection));
            }
        }
    }
}
