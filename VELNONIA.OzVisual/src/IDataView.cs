/*
 * Abstract WPF control that holds what a data view displays: data sources, selection and
 * processing options. It hands those options to an attached DataLoaderEx. The averaging,
 * range-average and Oz-correction properties copy their values into the current loader and then
 * raise SelectedAlgrithmsChanged. Changes to the state data source and the loader's begin, end and
 * data events are routed to abstract hooks that a derived view implements. Graph preferences are
 * read lazily from an XML file in the application folder, and that file is written with default
 * values when it does not exist.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Data.Linq;

using VELNONIA.OzData;
using LidarWare.Tools;
using VELNONIA.OzDCUData;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace VELNONIA.OzVisual
{
    #region 数据显示类
    /// <summary>
    /// 数据显示类
    /// </summary>
    public abstract class IDataView : Control
    {
        #region 属性、字段
        /// <summary>
        /// 是否开启诊断
        /// </summary>
        public Boolean Dignostic
        {
            // Plain auto-property, not a dependency property, so setting it runs no callback and
            // bindings get no change notification from this class.
            get;
            set;
        }

        /// <summary>
        /// 源数据
        /// </summary>
        public ObservableDataSource<OzRawData> RawDatas
        {
            // Registered without a change callback, so replacing the raw data source triggers
            // nothing in this class; derived views must read it when they need it.
            get { return (ObservableDataSource<OzRawData>)GetValue(RawDatasProperty); }
            set { SetValue(RawDatasProperty, value); }
        }
        public static readonly DependencyProperty RawDatasProperty =
            DependencyProperty.Register("RawDatas", typeof(ObservableDataSource<OzRawData>), typeof(IDataView), new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// 状态数据
        /// </summary>
        public ObservableDataSource<LidarStateData> StateDatas
        {
            get { return (ObservableDataSource<LidarStateData>)GetValue(StateDatasProperty); }
            set { SetValue(StateDatasProperty, value); }
        }
        public static readonly DependencyProperty StateDatasProperty =
            DependencyProperty.Register("StateDatas", typeof(ObservableDataSource<LidarStateData>), typeof(IDataView), new FrameworkPropertyMetadata(null,
                OnStateDatasPropertyChanged));
        /// <summary>
        /// Static WPF callback that only forwards the old and new sources to the instance method
        /// below.
        /// </summary>
        private static void OnStateDatasPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            IDataView me = (IDataView)sender;
            me.OnStateDatasChanged(args.OldValue as ObservableDataSource<LidarStateData>, args.NewValue as ObservableDataSource<LidarStateData>);
        }
        /// <summary>
        /// The handler is detached from the old source before it is attached to the new one, so a
        /// replaced source stops calling this view. The hook runs immediately, even when the new
        /// value is null, so the view can redraw or clear for the new source without waiting for a
        /// DataChanged event.
        /// </summary>
        private void OnStateDatasChanged(ObservableDataSource<LidarStateData> oldDatas, ObservableDataSource<LidarStateData> newDatas)
        {
            if (oldDatas != null)
                oldDatas.DataChanged -= StateDatas_DataChanged;
            if (newDatas != null)
                newDatas.DataChanged += StateDatas_DataChanged;
            OnStateDatasChanged();
        }
        /// <summary>
        /// BeginInvoke queues the refresh on this control's dispatcher, so a DataChanged raised on
        /// another thread still reaches OnStateDatasChanged on the UI thread. The call is
        /// asynchronous: the raising code does not wait for the refresh to finish.
        /// </summary>
        private void StateDatas_DataChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                OnStateDatasChanged();
            }));
        }

        /// <summary>
        /// 一些全局首选项
        /// </summary>
        public DefaultGraphSettings GraphSettings
        {
            // First read calls LoadGraphSettings and caches the result, and later reads return the
            // cached object even if the file changes. If loading returned null, every read would
            // try to load again.
            get
            {
                if (_graphSettings == null)
                    _graphSettings = LoadGraphSettings();
                return _graphSettings;
            }
        }
        private DefaultGraphSettings _graphSettings = null;

        #region SelectedAlgrithm

        /// <summary>
        /// 当前显示的算法
        /// </summary>
        public OzAlgrithms SelectedAlgrithms
        {
            get { return (OzAlgrithms)GetValue(SelectedAlgrithmsProperty); }
            set { SetValue(SelectedAlgrithmsProperty, value); }
        }
        /// <summary>
        /// Default is OzAlgrithms.None; any change goes through NotifySelectedAlgrithmsChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedAlgrithmsProperty =
            DependencyProperty.Register("SelectedAlgrithms", typeof(OzAlgrithms), typeof(IDataView), new FrameworkPropertyMetadata(OzAlgrithms.None,
                OnSelectedAlgrithmsPropertyChanged));
        private static void OnSelectedAlgrithmsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            IDataView me = (IDataView)sender;
            me.OnSelectedAlgrithmsChanged((OzAlgrithms)args.OldValue, (OzAlgrithms)args.NewValue);
        }
        private void OnSelectedAlgrithmsChanged(OzAlgrithms oldValue, OzAlgrithms newValue)
        {
            NotifySelectedAlgrithmsChanged();
        }
        /// <summary>
        /// Copies all five processing options into the loader in one pass before raising the event,
        /// so handlers of SelectedAlgrithmsChanged see a loader already set to the current values.
        /// With no loader the copy is skipped but the event is still raised.
        /// </summary>
        protected void NotifySelectedAlgrithmsChanged()
        {
            if (DataLoader != null)
            {
                DataLoader.TimeAverageType = SelectedAverageType;
                DataLoader.UseRangeAverage = UseRangeAverage;
                DataLoader.RangeAverageInterval = RangeAverageInterval;
                DataLoader.CorrectOz = IsCorrectOz;
                DataLoader.OzUnit = OzUnit;
            }
            // The event args carry the current SelectedAlgrithms, not the value that was replaced.
            if (SelectedAlgrithmsChanged != null)
                SelectedAlgrithmsChanged(this, new SelectedAlgrithmsChangedEventArgs() { SelectedValue = SelectedAlgrithms });
        }
        #endregion

        /// <summary>
        /// 当前显示的时间
        /// </summary>
        public Double SelectedDateTime
        {
            get { return (Double)GetValue(SelectedDateTimeProperty); }
            set { SetValue(SelectedDateTimeProperty, value); }
        }
        /// <summary>
        /// Stored as a Double with default 0.0; a change only calls the abstract
        /// OnSelectedDateTimeChanged hook.
        /// </summary>
        public static readonly DependencyProperty SelectedDateTimeProperty =
            DependencyProperty.Register("SelectedDateTime", typeof(Double), typeof(IDataView), new FrameworkPropertyMetadata(0.0, OnSelectedDateTimePropertyChanged));

        private static void OnSelectedDateTimePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            IDataView me = (IDataView)sender;
            me.OnSelectedDateTimeChanged();
        }

        /// <summary>
        /// 当前显示的数据
        /// </summary>
        public OzRawData SelectedData
        {
            get { return (OzRawData)GetValue(SelectedDataProperty); }
            set { SetValue(SelectedDataProperty, value); }
        }
        /// <summary>
        /// No change callback; a new value is just stored for derived views to read.
        /// </summary>
        public static readonly DependencyProperty SelectedDataProperty =
            DependencyProperty.Register("SelectedData", typeof(OzRawData), typeof(IDataView), new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// 当前选中的平均算法
        /// </summary>
        public AverageType SelectedAverageType
        {
            get { return (AverageType)GetValue(SelectedAverageTypeProperty); }
            set { SetValue(SelectedAverageTypeProperty, value); }
        }
        /// <summary>
        /// Default is AverageType.One, which is also what the loader receives until the property is
        /// changed.
        /// </summary>
        public static readonly DependencyProperty SelectedAverageTypeProperty =
            DependencyProperty.Register("SelectedAverageType", typeof(AverageType), typeof(IDataView), new PropertyMetadata(AverageType.One, OnSelectedAverageTypePropertyChanged));
        private static void OnSelectedAverageTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            IDataView me = (IDataView)sender;
            me.OnSelectedAverageTypeChanged((AverageType)args.NewValue);
        }
        /// <summary>
        /// Without a loader, the new type stays only in the property and no event is raised. It
        /// reaches a loader only when NotifySelectedAlgrithmsChanged later runs with a loader set.
        /// With a loader, TimeAverageType is set here and set again by the notify call, which does
        /// no harm.
        /// </summary>
        private void OnSelectedAverageTypeChanged(AverageType newType)
        {
            if (DataLoader != null)
            {
                DataLoader.TimeAverageType = newType;
                NotifySelectedAlgrithmsChanged();
            }
        }

        /// <summary>
        /// 启用距离向平均
        /// </summary>
        public bool UseRangeAverage
        {
            get { return (bool)GetValue(UseRangeAverageProperty); }
            set { SetValue(UseRangeAverageProperty, value); }
        }
        public static readonly DependencyProperty UseRangeAverageProperty =
            DependencyProperty.Register("UseRangeAverage", typeof(bool), typeof(IDataView), new PropertyMetadata(false, OnUseRangeAveragePropertyChanged));
        private static void OnUseRangeAveragePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            IDataView me = (IDataView)sender;
            me.OnUseRangeAverageChanged((bool)args.NewValue);
        }
        /// <summary>
        /// 距离向平均的间距
        /// </summary>
        public float RangeAverageInterval
        {
            get { return (float)GetValue(RangeAverageIntervalProperty); }
            set { SetValue(RangeAverageIntervalProperty, value); }
        }
        /// <summary>
        /// Default interval is 150f. The property is registered as float, so code calling SetValue
        /// directly must pass a float, not a double.
        /// </summary>
        public static readonly DependencyProperty RangeAverageIntervalProperty =
    DependencyProperty.Register("RangeAverageInterval", typeof(float), typeof(IDataView), new PropertyMetadata(150f, OnRangeAverageIntervalProperty));
        private static void OnRangeAverageIntervalProperty(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            IDataView me = (IDataView)sender;
            me.OnRangeAverageIntervalChanged((float)args.NewValue);
        }
        /// <summary>
        /// Same pattern as the average type: the value is pushed and the event raised only when a
        /// loader is attached.
        /// </summary>
        private void OnUseRangeAverageChanged(bool isEnable)
        {
            if (DataLoader != null)
            {
                DataLoader.UseRangeAverage = isEnable;
                NotifySelectedAlgrithmsChanged();
            }
        }
        /// <summary>
        /// Forwards the new interval to the loader and re-notifies; with no loader the value waits
        /// in the property.
        /// </summary>
        private void OnRangeAverageIntervalChanged(float interval)
        {
            if (DataLoader != null)
            {
                DataLoader.RangeAverageInterval = interval;
                NotifySelectedAlgrithmsChanged();
            }
        }

        /// <summary>
        /// 启用距离限制
        /// </summary>
        public bool EnableRangeLimit
        {
            get { return (bool)GetValue(EnableRangeLimitProperty); }
            set { SetValue(EnableRangeLimitProperty, value); }
        }
        /// <summary>
        /// Neither EnableRangeLimit nor RangeLimitation is copied into the loader. Their callbacks
        /// only call abstract hooks, so the derived view must apply the limit itself. The default
        /// limit is 3000.0.
        /// </summary>
        public static readonly DependencyProperty EnableRangeLimitProperty =
            DependencyProperty.Register("EnableRangeLimit", typeof(bool), typeof(IDataView), new FrameworkPropertyMetadata(false, OnEnableRangeLimitPropertyChanged));
        private static void OnEnableRangeLimitPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            IDataView me = (IDataView)sender;
            me.OnEnableRangeLimitationChanged();
        }

        /// <summary>
        /// 距离限制
        /// </summary>
        public double RangeLimitation
        {
            get { return (double)GetValue(RangeLimitationProperty); }
            set { SetValue(RangeLimitationProperty, value); }
        }
        public static readonly DependencyProperty RangeLimitationProperty =
            DependencyProperty.Register("RangeLimitation", typeof(double), typeof(IDataView), new FrameworkPropertyMetadata(3000.0, OnRangeLimitationPropertyChanged));
        private static void OnRangeLimitationPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            IDataView me = (IDataView)sender;
            me.OnRangeLimitationChanged();

        }

        /// <summary>
        /// 输出的数据单位
        /// </summary>
        public OzDataUnit OzUnit
        {
            get { return (OzDataUnit)GetValue(OzUnitProperty); }
            set { SetValue(OzUnitProperty, value); }
        }
        /// <summary>
        /// Default unit is Meter. The callback only calls OzUnitChanged; the unit reaches the
        /// loader only through NotifySelectedAlgrithmsChanged, which this callback does not call.
        /// </summary>
        public static readonly DependencyProperty OzUnitProperty =
            DependencyProperty.Register("OzUnit", typeof(OzDataUnit), typeof(IDataView), new FrameworkPropertyMetadata(OzDataUnit.Meter,
                OzUnitPropertyChanged));

        private static void OzUnitPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            IDataView me = (IDataView)sender;
            me.OzUnitChanged();
        }

        /// <summary>
        /// 是否修正OZ
        /// </summary>
        public bool IsCorrectOz
        {
            get { return (bool)GetValue(IsCorrectOzProperty); }
            set { SetValue(IsCorrectOzProperty, value); }
        }
        public static readonly DependencyProperty IsCorrectOzProperty =
            DependencyProperty.Register("IsCorrectOz", typeof(bool), typeof(IDataView), new PropertyMetadata(true, OnIsCorrectOzPropertyChanged));
        private static void OnIsCorrectOzPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            IDataView me = (IDataView)sender;
            me.OnIsCorrectOzChanged((bool)args.NewValue);
        }
        /// <summary>
        /// Unlike the other options, CorrectOz is not set here directly. When the callback runs,
        /// IsCorrectOz already returns the new value, and NotifySelectedAlgrithmsChanged copies it.
        /// </summary>
        private void OnIsCorrectOzChanged(bool isEnable)
        {
            if (DataLoader != null)
                NotifySelectedAlgrithmsChanged();
        }

        /// <summary>
        /// 是否使用默认的算法参数
        /// </summary>
        public bool UseDefaultAlgrithmParams
        {
            get { return (bool)GetValue(UseDefaultAlgrithmParamsProperty); }
            set { SetValue(UseDefaultAlgrithmParamsProperty, value); }
        }

        /// <summary>
        /// Defaults to true. It has no callback and is not read anywhere in this class.
        /// </summary>
        public static readonly DependencyProperty UseDefaultAlgrithmParamsProperty =
            DependencyProperty.Register("UseDefaultAlgrithmParams", typeof(bool), typeof(IDataView), new PropertyMetadata(true));

        private DataLoaderEx _dataLoader;
        /// <summary>
        /// Assigning the same instance does nothing. Only a real change calls OnDataLoaderChanged,
        /// and that call does not copy the current options into the new loader.
        /// </summary>
        public DataLoaderEx DataLoader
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
        /// Relative name; LoadGraphSettings joins it to the application base folder.
        /// </summary>
        private string GraphSettingsFileName = "GraphSettings.Setting";
        #endregion

        #region 虚方法
        /// <summary>
        /// Overrides should call this base method. Otherwise the old loader keeps calling this view
        /// and the new loader's events never reach the abstract hooks below.
        /// </summary>
        protected virtual void OnDataLoaderChanged(DataLoaderEx oldLoader, DataLoaderEx newLoader)
        {
            if (oldLoader != null)
            {
                oldLoader.DownloadingDataBegin -= OnLoadDataBegin;
                oldLoader.DownloadingDataEnd -= OnLoadDataEnd;
                oldLoader.LoadingCaculatedDataBegin -= OnLoadingCaculatedDataBegin;
                oldLoader.LoadingCaculatedDataEnd -= OnLoadingCaculatedDataEnd;
                oldLoader.CaculatedDataLoaded -= OnCaculatedDataLoaded;
            }
            if (newLoader != null)
            {
                newLoader.DownloadingDataBegin += OnLoadDataBegin;
                newLoader.DownloadingDataEnd += OnLoadDataEnd;
                newLoader.LoadingCaculatedDataBegin += OnLoadingCaculatedDataBegin;
                newLoader.LoadingCaculatedDataEnd += OnLoadingCaculatedDataEnd;
                newLoader.CaculatedDataLoaded += OnCaculatedDataLoaded;
            }
        }
        private void OnLoadDataBegin(object sender, EventArgs e)
        {
            OnLoadDataBegin();
        }
        private void OnLoadDataEnd(object sender, EventArgs e)
        {
            OnLoadDataEnd();
        }
        private void OnLoadingCaculatedDataBegin(object sender, EventArgs e)
        {
            OnLoadingCaculatedDataBegin();
        }
        private void OnLoadingCaculatedDataEnd(object sender, EventArgs e)
        {
            OnLoadingCaculatedDataEnd();
        }
        /// <summary>
        /// Projection is always GraphProjection.Polar for data that arrives from the loader; the
        /// other event fields are passed on unchanged.
        /// </summary>
        private void OnCaculatedDataLoaded(object sender, NotifyCaculatedDataEventArgs e)
        {
            OnCaculatedDataLoaded(e.Algrithm, e.AccquiredAt, e.Data, e.Pitch, e.Heading, e.Res, e.Resolutions, GraphProjection.Polar);
        }

        protected abstract void OnLoadDataBegin();
        protected abstract void OnLoadDataEnd();
        public abstract void OnStateDatasChanged();
        protected abstract void OnLoadingCaculatedDataBegin();
        protected abstract void OnLoadingCaculatedDataEnd();
        /// <summary>
        /// Receives one calculated result: algorithm, acquisition time, packed data, pitch,
        /// heading, the single and per-sample resolutions, and the projection to draw in.
        /// </summary>
        protected abstract void OnCaculatedDataLoaded(OzAlgrithms algrithm, DateTime dt, Binary data,
            Single pitch, Single heading, Single resolution, Single[] resolutions, GraphProjection graphProjection);



        #endregion


        #region 事件
        /// <summary>
        /// Raised only by NotifySelectedAlgrithmsChanged.
        /// </summary>
        public event EventHandler<SelectedAlgrithmsChangedEventArgs> SelectedAlgrithmsChanged;
        #endregion
        public abstract void OzUnitChanged();

        #region 事件处理函数
        public abstract void OnEnableRangeLimitationChanged();

        protected abstract void OnRangeLimitationChanged();

        /// <summary>
        /// The path is built with a backslash between the application base and the file name. On
        /// first use, the file is written from DefaultGraphSettings.Default and then read back, so
        /// the returned object always comes from the file. Edits to that file therefore take effect
        /// on the next uncached load.
        /// </summary>
        protected DefaultGraphSettings LoadGraphSettings()
        {
            string SpecFile = string.Format(@"{0}\{1}", AppDomain.CurrentDomain.SetupInformation.ApplicationBase, GraphSettingsFileName);
            if (!File.Exists(SpecFile))
            {
                Serializer.ToXMLFile<DefaultGraphSettings>(DefaultGraphSettings.Default, SpecFile);
            }
            return Serializer.FromXMLFile<DefaultGraphSettings>(SpecFile);
        }

        protected abstract void OnSelectedDateTimeChanged();

        #endregion
        #region 构造函数
        /// <summary>
        /// 保护构造函数
        /// </summary>
        protected IDataView()
        {
        }
        /// <summary>
        /// Overrides the default style key so the control looks for a style keyed by IDataView;
        /// derived classes inherit this key unless they override it themselves.
        /// </summary>
        static IDataView()
        {
            //设置显示的类型
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IDataView), new FrameworkPropertyMetadata(typeof(IDataView)));
        }
        #endregion
    }
    #endregion
    #region SelectedAlgrithmsChangedEventArgs类
    /// <summary>
    /// Carries only the newly selected algorithm value.
    /// </summary>
    public class SelectedAlgrithmsChangedEventArgs : EventArgs
    {
        public OzAlgrithms SelectedValue { get; set; }
    }
    #endregion
}
