/*
 * Mirrors the settings and loading events of DataLoaderEx without holding data or computing
 * anything. AddRawData and AddLidarStateData only raise RawDataLoaded and LidarStateLoaded, so a
 * listener must keep the records itself. ComputeParam is stored and announced but not handed to
 * any computer. Each setting announces itself only when the new value differs, through
 * PropertyChanged, a dedicated event, or both.
 */
using VELNONIA.OzData;
using System;
using System.ComponentModel;
using VELNONIA.OzDCUData;

namespace VELNONIA.OzVisual
{
    public class DataLoadingNotifier : INotifyPropertyChanged
    {
        public event EventHandler DownloadingDataBegin;
        public event EventHandler DownloadingDataEnd;
        public event EventHandler<RawDataLoadedEventArgs> RawDataLoaded;
        public event EventHandler<LidarStateLoadedEventArgs> LidarStateLoaded;
        public event EventHandler ComputeParamChanged;
        public event EventHandler ClearDataRequested;
        public event EventHandler TimeAverageTypeChanged;
        public event EventHandler UseRangeAverageIntervalChanged;
        public event EventHandler RangeAverageIntervalChanged;
        public event EventHandler OzUnitChanged;
        public event EventHandler CorrectOzChanged;

        OzComputeParam _computeParam = null;
        AverageType _averageType = AverageType.None;
        bool _useRangeAverage = false;
        RangeAvgItem[] _ranges = null;

        #region RangeAverageInterval

        float _rangeAverageInterval = 200f;
        public float RangeAverageInterval
        {
            get { return _rangeAverageInterval; }
            set
            {
                if (_rangeAverageInterval != value)
                {
                    _rangeAverageInterval = value;
                    this.NotifyPropertyChanged("RangeAverageInterval");
                    // Unlike DataLoaderEx, the interval event fires only while UseRangeAverage is
                    // on, while PropertyChanged fires either way. Turning UseRangeAverage on later
                    // raises only UseRangeAverageIntervalChanged.
                    if(UseRangeAverage && null != RangeAverageIntervalChanged)
                        RangeAverageIntervalChanged(this, new EventArgs());
                }
            }
        }
        #endregion RangeAverageInterval

        bool _correctOz = true;

        public Guid DevID { get; set; }

        /// <summary>
        /// A different value raises ComputeParamChanged but not PropertyChanged.
        /// </summary>
        public OzComputeParam ComputeParam
        {
            get { return _computeParam; }
            set
            {
                if (_computeParam != value)
                {
                    _computeParam = value;
                    if (null != ComputeParamChanged)
                        ComputeParamChanged(this, new EventArgs());
                }
            }
        }

        public AverageType TimeAverageType
        {
            get { return _averageType; }
            set
            {
                if (_averageType != value)
                {
                    _averageType = value;
                    this.NotifyPropertyChanged("TimeAverageType");
                    if (null != TimeAverageTypeChanged)
                        TimeAverageTypeChanged(this, new EventArgs());
                }
            }
        }

        public bool UseRangeAverage
        {
            get { return _useRangeAverage; }
            set
            {
                if (_useRangeAverage != value)
                {
                    _useRangeAverage = value;
                    this.NotifyPropertyChanged("UseRangeAverage");
                    if (null != UseRangeAverageIntervalChanged)
                        UseRangeAverageIntervalChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Announced only through PropertyChanged; arrays are compared by reference.
        /// </summary>
        public RangeAvgItem[] Ranges
        {
            get { return _ranges; }
            set
            {
                if (_ranges != value)
                {
                    _ranges = value;
                    this.NotifyPropertyChanged("Ranges");
                }
            }
        }

        public bool CorrectOz
        {
            get { return _correctOz; }
            set
            {
                if (_correctOz != value)
                {
                    _correctOz = value;
                    this.NotifyPropertyChanged("CorrectOz");
                    if (null != CorrectOzChanged)
                        CorrectOzChanged(this, new EventArgs());
                }
            }
        }

        OzDataUnit _ozUnit = OzDataUnit.Radio;
        public OzDataUnit OzUnit
        {
            get { return _ozUnit; }
            set
            {
                if (_ozUnit != value)
                {
                    _ozUnit = value;
                    this.NotifyPropertyChanged("OzUnit");
                    if (null != OzUnitChanged)
                        OzUnitChanged(this, new EventArgs());
                }
            }
        }

        public string DevName { get; set; }

        /// <summary>
        /// The begin and end methods raise their events and do nothing else.
        /// </summary>
        public void BeginLoadingRawData()
        {
            if (null != this.DownloadingDataBegin)
                DownloadingDataBegin(this, new EventArgs());
        }

        public void EndLoadingRawData()
        {
            if (null != this.DownloadingDataEnd)
                DownloadingDataEnd(this, new EventArgs());
        }

        /// <summary>
        /// The record is not stored; without a RawDataLoaded handler it is dropped.
        /// </summary>
        public void AddRawData(OzRawData rawData)
        {
            if (null != this.RawDataLoaded)
                RawDataLoaded(this, new RawDataLoadedEventArgs() { Data = rawData });
        }

        public void AddLidarStateData(LidarStateData state)
        {
            if (null != this.LidarStateLoaded)
                LidarStateLoaded(this, new LidarStateLoadedEventArgs() { Data = state });
        }

        /// <summary>
        /// Only raises ClearDataRequested; this class holds no data to clear.
        /// </summary>
        public void ClearData()
        {
            if (null != this.ClearDataRequested)
                ClearDataRequested(this, new EventArgs());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
