/*
 * Shows range-resolved readings from three channels as heatmaps in a templated WPF control. One
 * tab is for O3 and one tab is for each channel, where a selector picks the data type. Readings
 * arrive from a DataLoadingNotifier whose events are passed onto the control's dispatcher. Each
 * reading is kept in RawDatas, corrected for afterpulse and overlap, turned by OzComputer into the
 * selected data type and added to the DataVisualBuilder on the main plotter. A change of tab,
 * type, averaging, unit or compute parameters goes through Recompute, which rebuilds the heatmap
 * from every stored reading, optionally grouped into time buckets. DataLoader should be assigned
 * before the template is applied, because OnApplyTemplate and its callees read it.
 */
using VELNONIA.DataVisualBuilder;
using VELNONIA.OzData;
using LidarWare.Controls.WPF;
using LidarWare.Tools;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using System.IO;
using System.Windows.Threading;
using ESRI.ArcGIS.Client;
using LidarWare.Controls;

namespace VELNONIA.OzVisual
{
    /// <summary>
    /// The template must supply every part that OnApplyTemplate and UpdateDataType look up,
    /// including an element named OzConfigPanel that is not listed here. Parts fetched with "as"
    /// become null when missing and fail at first use. Buttons are cast directly, so a missing
    /// button fails inside OnApplyTemplate itself.
    /// </summary>
    [TemplatePart(Name = "PART_plotter1", Type = typeof(Plotter2DEx))] //主绘图板
    [TemplatePart(Name = "PART_plotter2", Type = typeof(Plotter2DEx))] //次绘图板
    [TemplatePart(Name = "PART_plotter3", Type = typeof(Plotter2DEx))] //垂直切片图
    [TemplatePart(Name = "PART_palette", Type = typeof(PalettePanel))] //颜色表
    [TemplatePart(Name = "PART_lineGraphProfile", Type = typeof(LineGraphEx))]
    [TemplatePart(Name = "PART_lineGraphTemporal", Type = typeof(LineGraphEx))]    
    [TemplatePart(Name = "PART_listXp", Type = typeof(ListBoxEx))] //光径选择
    [TemplatePart(Name = "PART_dataTypeSelector", Type = typeof(DataTypeVisualSelector))] //数据类型选择
    [TemplatePart(Name = "DataLoader", Type = typeof(DataLoadingNotifier))] //数据下载器
    [TemplatePart(Name = "PART_Tab", Type = typeof(TitledTabControl))]
    [TemplatePart(Name = "PART_btnConfigChange", Type = typeof(Button))] //配置文件变更
    [TemplatePart(Name = "PART_btnExportBIN", Type = typeof(Button))] //导出BIN
    [TemplatePart(Name = "PART_btnExport", Type = typeof(Button))] //导出
    [TemplatePart(Name = "PART_btnImport", Type = typeof(Button))] //导入
    [TemplatePart(Name = "PART_dgRetrievePara", Type = typeof(DataGrid))] //数据概览
    [TemplatePart(Name = "PART_StackPanelMain", Type = typeof(StackPanel))]
    public class DataViewI : Control
    {
        /// <summary>
        /// Set only at the end of OnApplyTemplate. Recompute and the SelectedDateTime callback
        /// check it, so they do nothing until the plotters and the builder exist.
        /// </summary>
        private bool _templated = false;
        private DataTypeVisualSelector _dtSelector;
        /// <summary>
        /// Owns the heatmap visuals on the main plotter, keyed by the int value of an OzDataType.
        /// AddData and MakeGraph must use the same key.
        /// </summary>
        private DataVisualBuilder.DataVisualBuilder _dvb;
        private Plotter2DEx _plotterMain;
        private Plotter2DEx _plotterSec;
        private Plotter2DEx _plotterProfile;
        private PalettePanel _palette;
        private LineGraphEx _lineProfile;
        private LineGraphEx _lineTemporal;
        private DataLoadingNotifier _dataLoader;
        private TitledTabControl _tabControl;
        /// <summary>
        /// Current channel and data type, set by UpdateDataType and the selector handler. On the O3
        /// tab, _channelType keeps whatever channel was last chosen.
        /// </summary>
        private OzChannelType _channelType;
        private OzDataType _dataType;
        /// <summary>
        /// Every reading received, in arrival order. Recompute replays the whole list, and its
        /// averaging branch takes the first and last items as the time span.
        /// </summary>
        private List<OzRawData> _rawDatas = new List<OzRawData>();
        /// <summary>
        /// Holds the ComputeParam whose Afterpulse and Overlap arrays drive the per-bin correction.
        /// It comes from the loader or from _customParamFile, depending on
        /// UseDefaultAlgorithmParam.
        /// </summary>
        private OzComputer _computer = new OzComputer();
        /// <summary>
        /// Path of the user's compute parameter file. It is chosen in the SetComputeParamDlg and
        /// read whenever UseDefaultAlgorithmParam is false.
        /// </summary>
        private string _customParamFile = string.Empty;
        /// <summary>
        /// A single instance is kept so that the same object can be added to and later removed from
        /// the main plotter's restrictions. Its initial 0 to 3000 matches the RangeLimitation
        /// default.
        /// </summary>
        private FixedVerticalRangeRestriction _plotRangeRestriction = new FixedVerticalRangeRestriction(0, 3000);
        /// <summary>
        /// Reset when a download begins and incremented once per reading loaded. The increment runs
        /// on the thread that raises the loader event, not inside the dispatcher call.
        /// </summary>
        private int _loadedCount = 0;
        /// <summary>
        /// A reading that fails to compute is reported once per Recompute, not once per reading.
        /// </summary>
        private bool _computeErrorShown = false;

        /// <summary>
        /// Makes WPF look up the theme style keyed by DataViewI, which supplies the template that
        /// OnApplyTemplate searches.
        /// </summary>
        static DataViewI()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DataViewI),
                new FrameworkPropertyMetadata(typeof(DataViewI)));
        }

        /// <summary>
        /// Returns the stored list itself, so export dialogs see the live data. Items added through
        /// it are displayed only on the next Recompute.
        /// </summary>
        public List<OzRawData> RawDatas
        {
            get { return _rawDatas; }
        }

        /// <summary>
        /// Handlers are moved from the old loader to the new one only when the reference actually
        /// changes, so setting the same loader twice does not double-subscribe.
        /// </summary>
        public DataLoadingNotifier DataLoader
        {
            get { return _dataLoader; }
            set
            {
                if (_dataLoader != value)
                {
                    var oldLoader = _dataLoader;
                    _dataLoader = value;
                    OnDataLoaderChanged(oldLoader, _dataLoader);
                }
            }
        }

        /// <summary>
        /// Holds a plot-axis value, as produced by Helper.ToPlotValue from a reading's AcquiredAt,
        /// not a DateTime.
        /// </summary>
        public static readonly DependencyProperty SelectedDateTimeProperty = DependencyProperty.Register(
            "SelectedDateTime", typeof(double), typeof(DataViewI), new UIPropertyMetadata(0.0d, OnSelectedDateTimePropertyChanged));

        /// <summary>
        /// 绘图板中显示中的垂直光标位置(文本显示在选中数据上方)，用于替代HeatmapBox中的VerticalCursor属性，外部使用此属性控制垂直光标位置
        /// ，当垂直光标位置发生移动时会自动更新画板上的状态条的文本为选中点的值
        /// </summary>
        public double SelectedDateTime
        {
            get { return (double)GetValue(SelectedDateTimeProperty); }
            set { SetValue(SelectedDateTimeProperty, value); }
        }

        /// <summary>
        /// Before the template is applied, the value is stored but the cursor is not moved, and
        /// OnApplyTemplate does not reapply it later.
        /// </summary>
        private static void OnSelectedDateTimePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            DataViewI viewI = (DataViewI)sender;
            if (viewI._templated)
                viewI._plotterMain.VerticalCursor.Value = (double)args.NewValue;
        }

        public static readonly DependencyProperty HeatmapTitleProperty = DependencyProperty.Register(
            "HeatmapTitle", typeof(string), typeof(DataViewI), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 热力图标题，当值发生变化时会在绘制坐标显示
        /// </summary>
        public string HeatmapTitle
        {
            get { return (string)GetValue(HeatmapTitleProperty); }
            set { SetValue(HeatmapTitleProperty, value); }
        }


        public static readonly DependencyProperty HeatmapUnitNameProperty = DependencyProperty.Register(
            "HeatmapUnitName", typeof(string), typeof(DataViewI), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 热力图的单位名称
        /// </summary>
        public string HeatmapUnitName
        {
            get { return (string)GetValue(HeatmapUnitNameProperty); }
            set { SetValue(HeatmapUnitNameProperty, value); }
        }


        /// <summary>
        /// The default is None. The change callback writes into _dataLoader, so this property
        /// should only change after a loader is assigned.
        /// </summary>
        public static readonly DependencyProperty SelectedAverageTypeProperty = DependencyProperty.Register(
            "SelectedAverageType", typeof(AverageType), typeof(DataViewI),
            new PropertyMetadata(AverageType.None, OnSelectedAverageTypePropertyChanged));

        /// <summary>
        /// 当前选择的平均类型
        /// </summary>
        public AverageType SelectedAverageType
        {
            get { return (AverageType)GetValue(SelectedAverageTypeProperty); }
            set { SetValue(SelectedAverageTypeProperty, value); }
        }

        private static void OnSelectedAverageTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            DataViewI viewI = (DataViewI)sender;
            viewI.OnSelectedAverageTypeChanged((AverageType)args.NewValue);
        }

        /// <summary>
        /// Only forwards the type to the loader. The graph is rebuilt by the handler of the
        /// loader's TimeAverageTypeChanged event, not here.
        /// </summary>
        private void OnSelectedAverageTypeChanged(AverageType newType)
        {
            _dataLoader.TimeAverageType = newType;
        }


        public static readonly DependencyProperty UseRangeAverageProperty = DependencyProperty.Register(
            "UseRangeAverage", typeof(bool), typeof(DataViewI), 
            new PropertyMetadata(false, OnUseRangeAveragePropertyChanged));

        /// <summary>
        /// 指定是否使用距离平均
        /// </summary>
        public bool UseRangeAverage
        {
            get { return (bool)GetValue(UseRangeAverageProperty); }
            set { SetValue(UseRangeAverageProperty, value); }
        }

        private static void OnUseRangeAveragePropertyChanged(DependencyObject sender,DependencyPropertyChangedEventArgs args)
        {
            DataViewI viewI = (DataViewI)sender;
            viewI.OnUseRangeAverageChanged((bool)args.NewValue);
        }

        /// <summary>
        /// The default is cast to float because a dependency property's default must match the
        /// registered type exactly. A plain int 200 would make Register throw.
        /// </summary>
        public static readonly DependencyProperty RangeAverageIntervalProperty = DependencyProperty.Register(
            "RangeAverageInterval", typeof(float), typeof(DataViewI),
            new PropertyMetadata((float)200, OnRangeAverageIntervalProperty));

        /// <summary>
        /// 指定距离平均的间隔距离
        /// </summary>
        public float RangeAverageInterval
        {
            get { return (float)GetValue(RangeAverageIntervalProperty); }
            set { SetValue(RangeAverageIntervalProperty, value); }
        }

        private static void OnRangeAverageIntervalProperty(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            DataViewI viewI = (DataViewI)sender;
            viewI.OnRangeAverageIntervalChanged((float)args.NewValue);
        }

        /// <summary>
        /// Like the other forwarding methods, this writes to the loader and relies on the loader's
        /// change events to trigger Recompute.
        /// </summary>
        private void OnUseRangeAverageChanged(bool isEnable)
        {
            DataLoader.UseRangeAverage = isEnable;
        }

        private void OnRangeAverageIntervalChanged(float interval)
        {
            DataLoader.RangeAverageInterval = interval;
        }

        public static readonly DependencyProperty EnableRangeLimitationProperty = DependencyProperty.Register(
            "EnableRangeLimitation", typeof(bool), typeof(DataViewI), new FrameworkPropertyMetadata(
                false, OnEnableRangeLimitationPropertyChanged));

        /// <summary>
        /// 是否启动距离限制
        /// </summary>
        public bool EnableRangeLimitation
        {
            get { return (bool)GetValue(EnableRangeLimitationProperty); }
            set { SetValue(EnableRangeLimitationProperty, value); }
        }

        private static void OnEnableRangeLimitationPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            DataViewI viewI = (DataViewI)sender;
            viewI.OnEnableRangeLimitationChanged();
        }

        /// <summary>
        /// Touches _plotterMain without checking _templated, so turning this on before the template
        /// is applied fails. Only the instance held in _plotRangeRestriction is ever added or
        /// removed.
        /// </summary>
        private void OnEnableRangeLimitationChanged()
        {
            if (EnableRangeLimitation)
            {
                _plotterMain.Restrictions.Add(_plotRangeRestriction);
            }
            else
            {
                _plotterMain.Restrictions.Remove(_plotRangeRestriction);
            }

        }

        /// <summary>
        /// The default of 3000 matches the initial range of _plotRangeRestriction. Note that the
        /// restriction is not updated from this default by a callback.
        /// </summary>
        public static readonly DependencyProperty RangeLimitationProperty = DependencyProperty.Register(
            "RangeLimitation", typeof(double), typeof(DataViewI), new FrameworkPropertyMetadata(
                3000.0d,OnRangeLimitationPropertyChanged));

        /// <summary>
        /// 距离限制
        /// </summary>
        public double RangeLimitation
        {
            get { return (double)GetValue(RangeLimitationProperty); }
            set { SetValue(RangeLimitationProperty, value); }
        }

        private static void OnRangeLimitationPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            DataViewI viewI = (DataViewI)sender;
            viewI.OnRangeLimitationChanged();
        }

        /// <summary>
        /// Zero or negative limits fall back to 0 to 1, so the vertical range is never empty or
        /// inverted. For example, -5 gives (0, 1) and 1500 gives (0, 1500).
        /// </summary>
        private void OnRangeLimitationChanged()
        {
            if (RangeLimitation <= 0)
            {
                _plotRangeRestriction.Range = new Range<double>(0, 1);
            }
            else
            {
                _plotRangeRestriction.Range = new Range<double>(0, RangeLimitation);
            }
        }

        /// <summary>
        /// Read when the loader is assigned, when its compute parameters change and in the
        /// configuration dialog. It has no change callback of its own.
        /// </summary>
        public static readonly DependencyProperty UseDefaultAlgorithmParamProperty = DependencyProperty.Register(
            "UseDefaultAlgorithmParam", typeof(bool), typeof(DataViewI), new UIPropertyMetadata(true));

        /// <summary>
        /// 指定是否用设备默认的算法反演参数文件
        /// </summary>
        public bool UseDefaultAlgorithmParam
        {
            get { return (bool)GetValue(UseDefaultAlgorithmParamProperty); }
            set { SetValue(UseDefaultAlgorithmParamProperty, value); }
        }

        public static readonly DependencyProperty OzUnitProperty = DependencyProperty.Register(
            "OzUnit", typeof(OzDataUnit), typeof(DataViewI), new PropertyMetadata(
                OzDataUnit.DSU, OnOzUnitPropertyChanged));

        /// <summary>
        /// 同DsVisual中OzUnit功能
        /// </summary>
        public OzDataUnit OzUnit
        {
            get { return (OzDataUnit)GetValue(OzUnitProperty); }
            set { SetValue(OzUnitProperty, value); }
        }

        private static void OnOzUnitPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            DataViewI viewI = (DataViewI)sender;
            viewI.OnOzUnitChanged((OzDataUnit)args.NewValue);
        }

        /// <summary>
        /// Pushes the unit to the loader, then rebuilds the title and unit label. The label uses
        /// the loader's unit, which now equals ozUnit.
        /// </summary>
        private void OnOzUnitChanged(OzDataUnit ozUnit)
        {
            DataLoader.OzUnit = ozUnit;
            HeatmapTitle = OzDataTypeNameConverter.GetNameByDataAndChannelType(_channelType, _dataType);
            HeatmapUnitName = OzDataTypeNameConverter.GetUnitByDataType(_dataType, DataLoader.OzUnit);
        }

        public static readonly DependencyProperty IsCorrectOzProperty = DependencyProperty.Register(
            "IsCorrectOz", typeof(bool), typeof(DataViewI), new PropertyMetadata(
                true, OnIsCorrectOzPropertyChanged));

        /// <summary>
        /// 是否校正OzO3光谱重叠校正
        /// </summary>
        public bool IsCorrectOz
        {
            get { return (bool)GetValue(IsCorrectOzProperty); }
            set { SetValue(IsCorrectOzProperty, value); }
        }

        private static void OnIsCorrectOzPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            DataViewI viewI = (DataViewI)sender;
            viewI.OnIsCorrectOzChanged((bool)args.NewValue);
        }

        /// <summary>
        /// Forwards the setting to the loader, whose CorrectOzChanged event leads back to Recompute
        /// through DataLoader_CorrectOzChanged.
        /// </summary>
        private void OnIsCorrectOzChanged(bool isEnable)
        {
            DataLoader.CorrectOz = isEnable;
        }

        /// <summary>
        /// Looks up the parts, builds one heatmap per data type on the main plotter, hooks the
        /// handlers and then shows the selected tab. DataLoader should be set before this runs.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Runs first so the control's own template is in place before FindName searches it.
            base.OnApplyTemplate();
            _plotterMain = Template.FindName("PART_plotter1", this) as Plotter2DEx;
            _plotterSec = Template.FindName("PART_plotter2", this) as Plotter2DEx;
            _plotterProfile = Template.FindName("PART_plotter3", this) as Plotter2DEx;
            _palette = Template.FindName("PART_palette", this) as PalettePanel;
            _lineProfile = Template.FindName("PART_lineGraphProfile", this) as LineGraphEx;
            _lineTemporal = Template.FindName("PART_lineGraphTemporal", this) as LineGraphEx;
            _dtSelector = Template.FindName("PART_dataTypeSelector", this) as DataTypeVisualSelector;
            _tabControl = Template.FindName("PART_Tab", this) as TitledTabControl;
            ((Button)Template.FindName("PART_btnConfigChange", this)).Click += BtnChange_Click;
            ((Button)Template.FindName("PART_btnExportBIN", this)).Click += BtnExportBIN_Click;
            ((Button)Template.FindName("PART_btnExport", this)).Click += BtnExport_Click;

            // Replaces the vertical axis labels with metre and kilometre text from
            // GetTickLableString.
            _plotterMain.VerticalAxis.LabelProvider.CustomFormatter = GetTickLableString;
            // One heatmap per data type, all sharing the palette's colours. Each gets a display
            // format and cursor callbacks that feed the profile and temporal line graphs. O3 is
            // included here even though the selector does not offer it.
            _dvb = new DataVisualBuilder.DataVisualBuilder(_plotterMain, new DataVisual[] {
                new HeatmapDataVisual((int)OzDataType.O3, "{0:F1}", _palette.Palette, OnVerticalCursorChangedDelegate, OnHorizonCursorChangedDelegate),
                new HeatmapDataVisual((int)OzDataType.Photon, "{0:F0}", _palette.Palette, OnVerticalCursorChangedDelegate, OnHorizonCursorChangedDelegate),
                new HeatmapDataVisual((int)OzDataType.NoiseII, "{0:F0}", _palette.Palette, OnVerticalCursorChangedDelegate, OnHorizonCursorChangedDelegate),
                new HeatmapDataVisual((int)OzDataType.Pr2, "{0:F0}", _palette.Palette, OnVerticalCursorChangedDelegate, OnHorizonCursorChangedDelegate),
                new HeatmapDataVisual((int)OzDataType.Eu, "{0:F1}", _palette.Palette, OnVerticalCursorChangedDelegate, OnHorizonCursorChangedDelegate),
                new HeatmapDataVisual((int)OzDataType.O3ExtM, "{0:F1}", _palette.Palette, OnVerticalCursorChangedDelegate, OnHorizonCursorChangedDelegate),
                new HeatmapDataVisual((int)OzDataType.O3Dial, "{0:F1}", _palette.Palette, OnVerticalCursorChangedDelegate, OnHorizonCursorChangedDelegate),
                new HeatmapDataVisual((int)OzDataType.Snr, "{0:F0}", _palette.Palette, OnVerticalCursorChangedDelegate, OnHorizonCursorChangedDelegate),
            });

            // The channel tabs offer the per-channel types one at a time; O3 has its own tab.
            _dtSelector.NameConvertor = new OzDataTypeNameConverter();
            // Each tab after the first shows one of these types for its channel. O3 is absent
            // because tab 0 fixes _dataType to O3.
            _dtSelector.DataTypes = new VisualDataType[] {
                new VisualDataType((int)OzDataType.Photon, true),
                new VisualDataType((int)OzDataType.NoiseII, true),
                new VisualDataType((int)OzDataType.Pr2, true),
                new VisualDataType((int)OzDataType.Eu, true),
                new VisualDataType((int)OzDataType.O3ExtM, true),
                new VisualDataType((int)OzDataType.O3Dial, true),
                new VisualDataType((int)OzDataType.Snr, true),
            };
            // The selector picks its first type now, before the handler is hooked, so that
            // selection does not replace the O3 of tab 0.
            _dtSelector.ApplyTemplate();
            // Hooked only after the selector has applied its template and made its initial pick,
            // so that pick does not overwrite the O3 type.
            _dtSelector.SelectedDataTypeChanged += _dtSelector_SelectedDataTypeChanged;
            // Any tab switch resets the type and channel and rebuilds the graph.
            _tabControl.SelectionChanged += TabControl_SelectionChanged;

            // The order matters here. _templated must be true before Recompute will run, and
            // UpdateDataType must set the type first, because it also reads DataLoader.OzUnit and
            // so needs a loader.
            _templated = true;
            UpdateDataType();
            Recompute();
        }

        #region Private Method

        /// <summary>
        /// Displays only the new reading with the current type, without rebuilding. When time
        /// averaging is on, the per-reading cells shown during a download are replaced by Recompute
        /// when the download ends.
        /// </summary>
        public void AddNewData(OzRawData raw)
        {
            RawDatas.Add(raw); 
            ChannelDataComputeAndDisplay(_channelType, _dataType, raw);
            SelectedDateTime = Helper.ToPlotValue(raw.AcquiredAt);
        }

        /// <summary>
        /// The old loader's handlers are removed first, so a replaced loader no longer drives this
        /// control. Then the new loader's settings are copied into the dependency properties.
        /// </summary>
        private void OnDataLoaderChanged(DataLoadingNotifier oldLoader, DataLoadingNotifier newLoader)
        {
            if (oldLoader != null)
            {
                oldLoader.RawDataLoaded -= this._dataLoader_RawDataLoaded;
                oldLoader.DownloadingDataBegin -= this.DataLoader_DownloadingDataBegin;
                oldLoader.DownloadingDataEnd -= this.DataLoader_DownloadingDataEnd;
                oldLoader.ComputeParamChanged -= this.DataLoader_ComputeParamChanged;
                oldLoader.ClearDataRequested -= this.DataLoader_ClearDataRequested;
                oldLoader.TimeAverageTypeChanged -= this.DataLoader_TimeAverageTypeChanged;
                oldLoader.UseRangeAverageIntervalChanged -= this.DataLoader_UseRangeAverageIntervalChanged;
                oldLoader.RangeAverageIntervalChanged -= this.DataLoader_RangeAverageIntervalChanged;
                oldLoader.OzUnitChanged -= this.DataLoader_OzUnitChanged;
                oldLoader.CorrectOzChanged -= this.DataLoader_CorrectOzChanged;

            }
            if (newLoader != null)
            {
                newLoader.RawDataLoaded += this._dataLoader_RawDataLoaded;
                newLoader.DownloadingDataBegin += this.DataLoader_DownloadingDataBegin;
                newLoader.DownloadingDataEnd += this.DataLoader_DownloadingDataEnd;
                newLoader.ComputeParamChanged += this.DataLoader_ComputeParamChanged;
                newLoader.ClearDataRequested += DataLoader_ClearDataRequested;
                newLoader.TimeAverageTypeChanged += this.DataLoader_TimeAverageTypeChanged;
                newLoader.UseRangeAverageIntervalChanged += this.DataLoader_UseRangeAverageIntervalChanged;
                newLoader.RangeAverageIntervalChanged += this.DataLoader_RangeAverageIntervalChanged;
                newLoader.OzUnitChanged += DataLoader_OzUnitChanged;
                newLoader.CorrectOzChanged += DataLoader_CorrectOzChanged;

                
                // With a custom file chosen earlier, the file is read here without a try block,
                // unlike in BtnChange_Click.
                if (UseDefaultAlgorithmParam)
                    _computer.ComputeParam = newLoader.ComputeParam;
                else
                    _computer.ComputeParam = Serializer.FromXMLFile<OzComputeParam>(_customParamFile);

                // _dataLoader is already the new loader here. Each property callback that fires
                // writes the same value straight back into it. Setting OzUnit also refreshes the
                // title and unit label.
                SelectedAverageType = _dataLoader.TimeAverageType;
                OzUnit = _dataLoader.OzUnit;
                RangeAverageInterval = _dataLoader.RangeAverageInterval;
                UseRangeAverage = _dataLoader.UseRangeAverage;
            }
        }

        private void DataLoader_CorrectOzChanged(object sender, EventArgs e)
        {
            Recompute();
        }

        private void DataLoader_OzUnitChanged(object sender, EventArgs e)
        {
            Recompute();
        }

        private void DataLoader_RangeAverageIntervalChanged(object sender, EventArgs e)
        {
            Recompute();
        }

        /// <summary>
        /// On enabling, the range table is loaded from the settings file and handed to the loader
        /// before the rebuild. The interval is then written to the loader again. On disabling, the
        /// graph is just rebuilt.
        /// </summary>
        private void DataLoader_UseRangeAverageIntervalChanged(object sender, EventArgs e)
        {
            if (UseRangeAverage)
            {
                OzRangeAvgParam param = LoadRangeAvgParamFile();
                DataLoader.Ranges = param.RangeAvgItems;

                Recompute();

                DataLoader.RangeAverageInterval = RangeAverageInterval; 
            }
            else
            {
                this.Recompute();
            }
        }

        private void DataLoader_TimeAverageTypeChanged(object sender, EventArgs e)
        {
            Recompute();
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the raising thread waits until the data is cleared
        /// on the UI thread. Note that the graph is not rebuilt afterwards.
        /// </summary>
        private void DataLoader_ClearDataRequested(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.ClearData();
            }));
        }

        /// <summary>
        /// Only the parameter source is swapped. Nothing is recomputed, so the new parameters apply
        /// from the next reading or rebuild onward.
        /// </summary>
        private void DataLoader_ComputeParamChanged(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (UseDefaultAlgorithmParam)
                    _computer.ComputeParam = DataLoader.ComputeParam;
                else
                    _computer.ComputeParam = Serializer.FromXMLFile<OzComputeParam>(_customParamFile);
            }));
        }

        /// <summary>
        /// Pauses drawing so that the readings arriving during the download do not redraw one by
        /// one.
        /// </summary>
        private void DataLoader_DownloadingDataBegin(object sender, EventArgs e)
        {
            _loadedCount = 0;
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.SuspendUpdate();
            }));
        }

        /// <summary>
        /// Each loaded reading is stored and drawn on the UI thread, one Invoke per reading.
        /// </summary>
        private void _dataLoader_RawDataLoaded(object sender, RawDataLoadedEventArgs e)
        {

            _loadedCount++;
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.AddNewData(e.Data);
            }));
        }

        /// <summary>
        /// Rebuilds everything, so averaging and the current type apply to the whole download. Then
        /// drawing resumes and the cursor moves to the last stored reading, if there is one.
        /// </summary>
        private void DataLoader_DownloadingDataEnd(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Recompute();
                this.ResumeUpdate();
                if (RawDatas.Count != 0)
                    SelectedDateTime = Helper.ToPlotValue(RawDatas.Last().AcquiredAt);
            }));
        }

        /// <summary>
        /// Empties the stored readings and the builder's data. The graph layout itself is left for
        /// the next Recompute.
        /// </summary>
        public void ClearData()
        {
            this.RawDatas.Clear();
            _dvb.ClearData();
        }

        public void RemoveEarlyData(DateTime dt)
        {
            SuspendUpdate();
            
            ResumeUpdate();
        }

        public void SuspendUpdate()
        {
            _dvb.SuspendUpdate();      
        }

        /// <summary>
        /// After drawing resumes, the main plotter is refitted to the data. This happens at the end
        /// of every Recompute and download.
        /// </summary>
        public void ResumeUpdate()
        {
            _dvb.ResumeUpdate();
            _plotterMain.FitToView();
            
        }

        #region Events Handle

        /// <summary>
        /// Passes the live reading list and the loader's device parameters, not the possibly custom
        /// ones held by _computer.
        /// </summary>
        private void BtnExportBIN_Click(object sender, RoutedEventArgs e)
        {     
            OzDataExportToBinDialog dlg = new OzDataExportToBinDialog();
            dlg.RawDatas = this.RawDatas;
            dlg.ComputeParam = DataLoader.ComputeParam;
            dlg.DevID = DataLoader.DevID;
            dlg.DevName = DataLoader.DevName;
            dlg.ShowDialog();
        }

        /// <summary>
        /// The dialog receives the current type and channel along with the loader's parameters, so
        /// it matches the visible tab.
        /// </summary>
        private void BtnExport_Click(object sender, RoutedEventArgs e)
        {
            OzDataExportDialog exportDlg = new OzDataExportDialog();
            exportDlg.RawDatas = this.RawDatas;
            exportDlg.DataType = this._dataType;
            exportDlg.Channel = this._channelType;
            exportDlg.ComputeParam = DataLoader.ComputeParam;
            
            exportDlg.ShowDialog();
            
        }

        /// <summary>
        /// On OK, the chosen parameter source is applied. A custom file that fails to load falls
        /// back to the loader's parameters and switches UseDefaultAlgorithmParam back on. Recompute
        /// runs even when the dialog is cancelled.
        /// </summary>
        private void BtnChange_Click(object sender, RoutedEventArgs e)
        {
            SetComputeParamDlg dlg = new SetComputeParamDlg();
            dlg.UseDefaultParam = UseDefaultAlgorithmParam;
            dlg.CPFFileName = _customParamFile;

            if (dlg.ShowDialog() == true)
            {
              
                UseDefaultAlgorithmParam = dlg.UseDefaultParam;
                if (UseDefaultAlgorithmParam)
                {
                    _computer.ComputeParam = _dataLoader.ComputeParam;
                }
                else
                {
                    _customParamFile = dlg.CPFFileName;
                    try
                    {
                        _computer.ComputeParam = Serializer.FromXMLFile<OzComputeParam>(_customParamFile);
                    }
                    catch
                    {
                        MessageBox.Show(string.Format("加载反演参数文件失败，使用设备默认的反演参数，请检查文件\n{0}", _customParamFile));
                        UseDefaultAlgorithmParam = true;
                        _computer.ComputeParam = _dataLoader.ComputeParam;
                    }
                }
            }

            Recompute();

            dlg = null;
        }
  
        /// <summary>
        /// Formats axis heights in metres. Ticks below 1, including negatives, keep one decimal:
        /// 0.5 gives "0.5m". Ticks below 1000 are whole metres: 250 gives "250m". Larger ticks are
        /// kilometres: 1500 gives "1.5km".
        /// </summary>
        private string GetTickLableString(LabelTickInfo<double> tick)
        {
            if (tick.Tick < 1)
            {
                return string.Format("{0:F1}m", tick.Tick);
            }
            else if (tick.Tick < 1000)
            {
                return string.Format("{0:F0}m", tick.Tick);
            }
            else
            {
                return string.Format("{0:F1}km", tick.Tick / 1000);
            }           
        }

        /// <summary>
        /// The selector is hidden on the O3 tab, so this normally fires on channel tabs. The new
        /// type is shown by a full rebuild.
        /// </summary>
        private void _dtSelector_SelectedDataTypeChanged(object sender, SelectedDataTypeChangedEventArgs e)
        {
            _dataType = (OzDataType)e.DataType;
            HeatmapTitle = OzDataTypeNameConverter.GetNameByDataAndChannelType(_channelType, _dataType);
            HeatmapUnitName = OzDataTypeNameConverter.GetUnitByDataType(_dataType, DataLoader.OzUnit); ;
            Recompute();
        }

        /// <summary>
        /// Tab 0 shows O3 and the O3 configuration panel but keeps the previous channel. Tabs 1 to
        /// 3 map to Ch266, Ch289 and Ch316 with the selector's current type. Any other index
        /// changes only the labels.
        /// </summary>
        private void UpdateDataType()
        {
            Border ozConfigPanel = Template.FindName("OzConfigPanel", this) as Border;
            
            switch (_tabControl.SelectedIndex)
            {
                case 0:
                    _dtSelector.Visibility = Visibility.Hidden;
                    _dataType = OzDataType.O3;
                    ozConfigPanel.Visibility = Visibility.Visible;
                    break;
                case 1:
                    ozConfigPanel.Visibility = Visibility.Hidden;
                    _dtSelector.Visibility = Visibility.Visible;
                    _channelType = OzChannelType.Ch266;
                    _dataType = (OzDataType)_dtSelector.SelectedDataType;
                    break;
                case 2:
                    ozConfigPanel.Visibility = Visibility.Hidden;
                    _dtSelector.Visibility = Visibility.Visible;
                    _channelType = OzChannelType.Ch289;
                    _dataType = (OzDataType)_dtSelector.SelectedDataType;
                    break;
                case 3:
                    ozConfigPanel.Visibility = Visibility.Hidden;
                    _dtSelector.Visibility = Visibility.Visible;
                    _channelType = OzChannelType.Ch316;
                    _dataType = (OzDataType)_dtSelector.SelectedDataType;
                    break;
            }
            HeatmapTitle = OzDataTypeNameConverter.GetNameByDataAndChannelType(_channelType, _dataType);
            HeatmapUnitName = OzDataTypeNameConverter.GetUnitByDataType(_dataType, DataLoader.OzUnit); ;
        }

        /// <summary>
        /// The type must be updated before Recompute, which builds the graph for _dataType.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateDataType();
            Recompute();
        }

        /// <summary>
        /// Rebuilds the heatmap from scratch. It clears the builder, creates the graph for the
        /// current type and replays every stored reading with drawing suspended. Time averaging, if
        /// any, is applied here rather than per reading.
        /// </summary>
        private void Recompute()
        {
            if (!_templated) return;
            if (DataLoader == null) return;
            // Reset per rebuild, so one failure message can appear for each Recompute. Failures
            // from AddNewData between rebuilds stay silent once shown.
            _computeErrorShown = false;

            _dvb.ClearData();
            _dvb.BegeinMakeGraph();
            _dvb.MakeGraph((int)_dataType);
            _dvb.EndMakeGraph();

            SuspendUpdate();
       
            // Without averaging, readings are replayed in list order, one column each.
            if (DataLoader.TimeAverageType == AverageType.None)
            {
                for (int i = 0; i < RawDatas.Count; i++)
                    ChannelDataComputeAndDisplay(_channelType, _dataType, RawDatas[i]);      
            }
            else
            {

                //量化时间
                if (RawDatas.Count > 0)
                {
                    OzDataAvgGennerator avgGenner = new OzDataAvgGennerator();

                    // Bucket boundaries come from the generator. StartTime is the first reading's
                    // time, which assumes RawDatas is in time order; earlier readings later in the
                    // list would fall in no bucket.
                    AvgTimeGennerator t = new AvgTimeGennerator();
                    t.AvgType = DataLoader.TimeAverageType;
                    t.StartTime = RawDatas[0].AcquiredAt;
                    var endTime = RawDatas.Last().AcquiredAt;
                    
                    DateTime dtLast = t.StartTime;
                    // The loop stops after the bucket that holds the last time, so the last
                    // reading is averaged and shown too.
                    for (var dt = t.Current; dtLast <= endTime; dt = t.Next)
                    {
                        //sum
                        avgGenner.BeginSum();
                            // Each bucket is the half-open span [dtLast, dt), so a reading exactly
                            // on a boundary goes to the later bucket. For example, with boundaries
                            // 10:00 and 11:00, a reading at 11:00 is averaged in the next bucket,
                            // not this one.
                            var tempDatas = from w in RawDatas
                                            where (w.AcquiredAt >= dtLast) && (w.AcquiredAt < dt)
                                            orderby w.AcquiredAt
                                            select w;
                            foreach (var rawData in tempDatas)
                                avgGenner.Sum(rawData);

                        // The averaged reading is stamped with the bucket's upper boundary dt. A
                        // null result is not drawn.
                        OzRawData endRes = avgGenner.AvgData(dt);
                        //display values
                        if (endRes != null)
                            ChannelDataComputeAndDisplay(_channelType, _dataType, endRes);

                        // Advancing dtLast to the boundary just used makes the buckets contiguous.
                        // The loop condition then ends the loop once a boundary has passed the
                        // last reading's time.
                        dtLast = dt;
                    }
                }
            }
       
            ResumeUpdate();
        }

        /// <summary>
        /// Receives the points of the profile under the vertical cursor and shows them in the
        /// profile line graph.
        /// </summary>
        private void OnVerticalCursorChangedDelegate(List<Point> datas)
        {
            _lineProfile.DataSource = datas.AsDataSource();
        }
        
        /// <summary>
        /// Receives the time series under the horizontal cursor and shows it in the temporal line
        /// graph.
        /// </summary>
        private void OnHorizonCursorChangedDelegate(List<Point> datas)
        {
            _lineTemporal.DataSource = datas.AsDataSource();
        }
        #endregion

        /// <summary>
        /// 按通道的原始数据计算出指定数据类型的结果(考虑Overlap和Afterpulse)
        /// ,并显示，显示更新时间必须大于数据对象的时间
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="ozDataType"></param>
        ///<param name="rawData">原始数据</param>
        private void ChannelDataComputeAndDisplay(OzChannelType channel, OzDataType ozDataType, OzRawData rawData)
        {
            // Any failure, including a zero-length parameter array that makes the bin-merge
            // division throw, is caught below. The reading is then skipped rather than stopping
            // the replay.
            try
            {
                float[] channelData = null;
                float[] res = null;
                ResolutionEx[] ranges = null;

                //修正原始数据
                OzRawData oDataChannel = new OzRawData()
                {
                    AcquiredAt = rawData.AcquiredAt,
                    CH266 = rawData.CH266,
                    CH289 = rawData.CH289,
                    CH316 = rawData.CH316,
                    Photon266 = rawData.Photon266,
                    Photon289 = rawData.Photon289,
                    Photon316 = rawData.Photon316,
                    AccCount = rawData.AccCount,
                    Baro = rawData.Baro,
                    DevHumidity = rawData.DevHumidity,
                    DevTemperature = rawData.DevTemperature,
                    Energy266 = rawData.Energy266,
                    Energy289 = rawData.Energy289,
                    Energy316 = rawData.Energy316,
                    Humidity = rawData.Humidity,
                    Temperature = rawData.Temperature,
                    Location = rawData.Location,
                    Resolution = rawData.Resolution,
                    WindDirection=rawData.WindDirection,
                    WindSpeed=rawData.WindSpeed
                };

                // Correction is driven by the 266 channel's length and parameter length. The 289
                // and 316 arrays and their parameters are assumed to have the same sizes.
                int length = oDataChannel.CH266.Length;
                int paramlength = _computer.ComputeParam.Channel266.Overlap.Length;
                // With equal lengths, each bin becomes (raw - afterpulse) / overlap. For example,
                // raw 120, afterpulse 20 and overlap 0.5 give 200. New arrays go on the copy, so
                // the stored reading keeps its raw values.
                if (length == paramlength)
                {
                    float[] corr266 = new float[rawData.CH266.Length];
                    float[] corr289 = new float[rawData.CH289.Length];
                    float[] corr316 = new float[rawData.CH316.Length];
                    for (int i = 0; i < oDataChannel.CH266.Length; i++)
                    {
                        corr266[i] = (oDataChannel.CH266[i] - _computer.ComputeParam.Channel266.Afterpulse[i]) / _computer.ComputeParam.Channel266.Overlap[i];
                        corr289[i] = (oDataChannel.CH289[i] - _computer.ComputeParam.Channel289.Afterpulse[i]) / _computer.ComputeParam.Channel289.Overlap[i];
                        corr316[i] = (oDataChannel.CH316[i] - _computer.ComputeParam.Channel316.Afterpulse[i]) / _computer.ComputeParam.Channel316.Overlap[i];
                    }
                    oDataChannel.CH266 = corr266;
                    oDataChannel.CH289 = corr289;
                    oDataChannel.CH316 = corr316;
                }
                else if (length > paramlength)
                {
                    // Longer data is merged into n-bin groups with integer division. For example,
                    // 2000 bins and 1000 parameters give n = 2, and bin i averages raw[2i] and
                    // raw[2i+1]. With 2500 bins, n is still 2 and the last 500 bins are dropped.
                    int n = length / paramlength;
                    float[] temp266 = new float[paramlength];
                    float[] temp289 = new float[paramlength];
                    float[] temp316 = new float[paramlength];

                    for (int i = 0; i < paramlength; i++)
                    {
                        float temp_266_sum = 0;
                        float temp_289_sum = 0;
                        float temp_316_sum = 0;
                        for (int j = 0; j < n; j++)
                        {
                            temp_266_sum = temp_266_sum + oDataChannel.CH266[i * n + j];
                            temp_289_sum = temp_289_sum + oDataChannel.CH289[i * n + j];
                            temp_316_sum = temp_316_sum + oDataChannel.CH316[i * n + j];
                        }
                        temp266[i] = (temp_266_sum / n - _computer.ComputeParam.Channel266.Afterpulse[i]) / _computer.ComputeParam.Channel266.Overlap[i];
                        temp289[i] = (temp_289_sum / n - _computer.ComputeParam.Channel289.Afterpulse[i]) / _computer.ComputeParam.Channel289.Overlap[i];
                        temp316[i] = (temp_316_sum / n - _computer.ComputeParam.Channel316.Afterpulse[i]) / _computer.ComputeParam.Channel316.Overlap[i];
                    }
                    // Each merged bin spans n raw bins, so the resolution grows by n. For example,
                    // 7.5 with n = 2 becomes 15.
                    oDataChannel.Resolution = rawData.Resolution * n;
                    oDataChannel.CH266 = temp266;
                    oDataChannel.CH289 = temp289;
                    oDataChannel.CH316 = temp316;
                }
                // Data shorter than the parameters is not corrected. In that case, the copy keeps
                // the raw arrays.
                switch (ozDataType)
                {
                    case OzDataType.Photon:
                        // Photon heights are built from the corrected arrays, so after the merge
                        // branch they follow its length and its n times wider resolution.
                        ranges = new ResolutionEx[oDataChannel.CH266.Length];
                        for (int i = 0; i < ranges.Length; i++)
                        {
                            // Heights are the upper edge of each bin. For example, resolution 15
                            // gives 15, 30, 45 and so on, matching the corrected array's length.
                            ranges[i] = new ResolutionEx((i + 1) * oDataChannel.Resolution, oDataChannel.Resolution);
                        }
                        switch (channel)
                        {
                            case OzChannelType.Ch266:
                                res = oDataChannel.CH266;
                                break;
                            case OzChannelType.Ch289:
                                res = oDataChannel.CH289;
                                break;
                            case OzChannelType.Ch316:
                                res = oDataChannel.CH316;
                                break;
                        }
                        break;
                    case OzDataType.NoiseII:
                        // The compute methods fill ranges through ref, one height per returned
                        // value. The remaining cases use this pattern too.
                        res = _computer.ComputeRawByEaseNoise(oDataChannel, channel, DataLoader.UseRangeAverage, DataLoader.Ranges, DataLoader.RangeAverageInterval, ref ranges);
                        break;
                    case OzDataType.Eu:
                        float aod;
                        float heightHigh = 0;
                        res = _computer.ComputeExt(oDataChannel, channel, out aod, heightHigh,
                            DataLoader.UseRangeAverage, DataLoader.Ranges, DataLoader.RangeAverageInterval, ref ranges);
                        break;
                    case OzDataType.O3ExtM:
                        float hd = 1;
                        float w = 0f;
                        float ronMin = 0f, ronMax = 0f, snrAdj = 0f;
                        float sa = 0f;
                        #region 初始化信噪率

                        // Only one of the three channels yields channelData. Any other channel
                        // leaves it null, so ComputeOzextM is skipped and nothing is drawn for
                        // this reading.
                        switch (channel)
                        {
                            case OzChannelType.Ch266:
                                ronMin = _computer.ComputeParam.Channel266.RoNMin;
                                ronMax = _computer.ComputeParam.Channel266.RoNMax;
                                snrAdj = _computer.ComputeParam.Channel266.SNRhd;
                                float[] overlap266 = _computer.ComputeParam.Channel266.Overlap;
                                float[] afterpulse266 = _computer.ComputeParam.Channel266.Afterpulse;
                                hd = 1;
                                channelData = oDataChannel.CH266;
                                w = 266f;
                                sa = _computer.ComputeParam.Channel266.Sa;
                                break;
                            case OzChannelType.Ch289:
                                ronMin = _computer.ComputeParam.Channel289.RoNMin;
                                ronMax = _computer.ComputeParam.Channel289.RoNMax;
                                snrAdj = _computer.ComputeParam.Channel289.SNRhd;
                                float[] overlap289 = _computer.ComputeParam.Channel289.Overlap;
                                float[] afterpulse289 = _computer.ComputeParam.Channel289.Afterpulse;
                                hd = 1;
                                channelData = oDataChannel.CH289;
                                w = 289f;
                                sa = _computer.ComputeParam.Channel289.Sa;
                                break;
                            case OzChannelType.Ch316:
                                ronMin = _computer.ComputeParam.Channel316.RoNMin;
                                ronMax = _computer.ComputeParam.Channel316.RoNMax;
                                snrAdj = _computer.ComputeParam.Channel316.SNRhd;
                                float[] overlap316 = _computer.ComputeParam.Channel316.Overlap;
                                float[] afterpulse316 = _computer.ComputeParam.Channel316.Afterpulse;
                                hd = 1;
                                channelData = oDataChannel.CH316;
                                w = 316f;
                                sa = _computer.ComputeParam.Channel316.Sa;
                                break;

                        }

                        if (channelData != null)
                        {
                            float[] Pr2d = new float[channelData.Length];
                            float[] channelDataCut = new float[channelData.Length];
                            float[] CoefSM = new float[channelData.Length];
                            float[] SNRSM = new float[channelData.Length];

                            #endregion 初始化信噪率
                            float aodM;
                            float heightHighM = 0f;
                            res = _computer.ComputeOzextM(oDataChannel, channel, out aodM, heightHighM,
                            DataLoader.UseRangeAverage, DataLoader.Ranges, DataLoader.RangeAverageInterval, ref ranges);
                        }
                        break;
                    case OzDataType.O3Dial:
                        float aod3;
                        float heightHigh3 = 0;
                        res = _computer.ComputeOzBsM(oDataChannel, channel, out aod3, heightHigh3, DataLoader.UseRangeAverage, DataLoader.Ranges, DataLoader.RangeAverageInterval, ref ranges);
                        break;
                    case OzDataType.Pr2:
                        res = _computer.ComputePR2(oDataChannel, channel, DataLoader.UseRangeAverage, DataLoader.Ranges, DataLoader.RangeAverageInterval, ref ranges);
                        break;
                    case OzDataType.Snr:
                        res = _computer.ComputeSNR(oDataChannel, channel, DataLoader.UseRangeAverage, DataLoader.Ranges, ref ranges);
                        break;
                    case OzDataType.O3:
                        // Unlike the other cases, no channel is passed, and the interval comes
                        // from this control's RangeAverageInterval rather than the loader's. The
                        // loader's unit and CorrectOz setting shape the result.
                        res = _computer.ComputeOz(oDataChannel, DataLoader.UseRangeAverage, DataLoader.Ranges, DataLoader.OzUnit, ref ranges, this.RangeAverageInterval, DataLoader.CorrectOz);
                        break;
                }

                // A null result, such as from an unmatched channel, adds nothing. The reading
                // simply has no column.
                if (res != null)
                {
                    List<float> resRange = new List<float>();
                    foreach (var item in ranges)
                    {
                        resRange.Add(item.Height);
                    }

                    // The key is the _dataType field, not the ozDataType parameter. This works
                    // because every caller passes _dataType. The column is placed at the reading's
                    // acquisition time.
                    _dvb.AddData((int)_dataType, res, 90, 0, resRange.ToArray(), oDataChannel.AcquiredAt , GraphProjection.OnTop);
                }
            }
            catch (Exception ex)
            {
                // Only the first failure per Recompute shows a message, so a bad batch does not
                // produce one dialog per reading.
                if (!_computeErrorShown)
                {
                    _computeErrorShown = true;
                    MessageBox.Show(string.Format("数据计算失败，该时刻不显示\n{0}\n{1}", rawData.AcquiredAt, ex.Message));
                }
            }
        }
        #endregion

        #region Helper Method

        /// <summary>
        /// Reads OzRangeAvgParam.settings from the application's base folder. If the file is
        /// missing or yields null, defaults are built and written there, so later calls find the
        /// file.
        /// </summary>
        private OzRangeAvgParam LoadRangeAvgParamFile()
        {
            OzRangeAvgParam param = null;
            string fileName = string.Format("{0}\\{1}",
               AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "OzRangeAvgParam.settings");
            if (File.Exists(fileName))
                param = Serializer.FromXMLFile<OzRangeAvgParam>(fileName);
            if (param == null)
            {
                param = new OzRangeAvgParam();
                // A write error, such as a folder that is not writable, is shown and the defaults
                // are used all the same.
                try
                {
                    Serializer.ToXMLFile<OzRangeAvgParam>(param, fileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format("保存文件失败\n{0}\n{1}", fileName, ex.Message));
                }
            }
            return param;
        }

        #endregion


    }
}
