/*
 * Holds the raw lidar records of one device, turns them into computed profiles and writes them
 * out. AddRawData appends each record to an in-memory list and raises RawDataLoaded.
 * LoadCaculatedDataAsync runs ProcessData on a BackgroundWorker. ProcessData picks the records in
 * a time range, optionally averages them into time bins, and passes each one through
 * CalculateChannelData and Calculate to the OzComputer, raising CaculatedDataLoaded for every
 * profile. Calculate reads ComputeParam and the averaging and unit settings as each record is
 * processed, so the setters only store values and announce changes. ExportData writes records to a
 * SQL Server Compact file, and ExportCalculateData writes one CSV file per record and product.
 */
using VELNONIA.OzData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Data.Linq;
using LidarWare.Tools;
using System.IO;
using System.Linq;
using System.Data.SqlServerCe;
using VELNONIA.OzDCUData;

namespace VELNONIA.OzVisual
{
    /// <summary>
    /// Events are raised on the thread that calls the method raising them. For a load started by
    /// LoadCaculatedDataAsync that is the worker thread, so handlers that update a user interface
    /// must marshal back to it.
    /// </summary>
    public class DataLoaderEx : INotifyPropertyChanged
    {
        public event EventHandler DownloadingDataBegin;
        public event EventHandler LoadingCaculatedDataBegin;
        public event EventHandler LoadingCaculatedDataEnd;
        public event EventHandler DownloadingDataEnd;
        public event EventHandler<RawDataLoadedEventArgs> RawDataLoaded;
        public event EventHandler<LidarStateLoadedEventArgs> LidarStateLoaded;
        public event EventHandler<NotifyCaculatedDataEventArgs> CaculatedDataLoaded;
        public event EventHandler ComputeParamChanged;
        public event EventHandler ClearDataRequested;
        public event EventHandler TimeAverageTypeChanged;
        public event EventHandler UseRangeAverageIntervalChanged;
        public event EventHandler RangeAverageIntervalChanged;
        public event EventHandler OzUnitChanged;
        public event EventHandler CorrectOzChanged;

        /// <summary>
        /// Does the profile computations. The ComputeParam setter keeps its ComputeParam equal to
        /// this object's, and Calculate reads each channel's Afterpulse, Overlap and other
        /// parameters from it.
        /// </summary>
        OzComputer _computer = new OzComputer();
        /// <summary>
        /// Every record passed to AddRawData, in arrival order; nothing here removes records.
        /// ProcessData sorts by time itself, and the exports filter this list by time on each call.
        /// </summary>
        List<OzRawData> _lstRawData = new List<OzData.OzRawData>();
        OzComputeParam _computeParam = null;
        AverageType _averageType = AverageType.None;
        bool _useRangeAverage = false;
        RangeAvgItem[] _ranges = null;

        #region RangeAverageInterval

        /// <summary>
        /// Range-averaging interval, starting at 200. It is handed to every OzComputer call in
        /// Calculate except ComputeSNR, whether or not UseRangeAverage is on.
        /// </summary>
        float _rangeAverageInterval = 200f;
        public float RangeAverageInterval
        {
            get { return _rangeAverageInterval; }
            set
            {
                // Float inequality: assigning the current value raises neither PropertyChanged nor
                // RangeAverageIntervalChanged, any different value raises both, and a NaN counts
                // as a change every time.
                if (_rangeAverageInterval != value)
                {
                    _rangeAverageInterval = value;
                    this.NotifyPropertyChanged("RangeAverageInterval");
                    if (null != RangeAverageIntervalChanged)
                        RangeAverageIntervalChanged(this, new EventArgs());
                }
            }
        }
        #endregion RangeAverageInterval

        OzDataUnit _ozUnit = OzDataUnit.Radio;
        bool _correctOz = true;

        /// <summary>
        /// DevID and DevName are written into the Oz_dev row of the database that ExportData
        /// creates.
        /// </summary>
        public Guid DevID { get; set; }

        /// <summary>
        /// A different value is also handed to _computer, so the next Calculate uses it.
        /// ComputeParamChanged fires, but unlike the other settings PropertyChanged does not.
        /// </summary>
        public OzComputeParam ComputeParam
        {
            get { return _computeParam; }
            set
            {
                if (_computeParam != value)
                {
                    _computeParam = value;
                    _computer.ComputeParam = value;
                    if (null != ComputeParamChanged)
                        ComputeParamChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// None sends every selected record through the computation on its own. Any other value
        /// makes ProcessData average records into time bins built by AvgTimeGennerator from this
        /// value.
        /// </summary>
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

        /// <summary>
        /// A change raises UseRangeAverageIntervalChanged. Calculate passes the flag together with
        /// Ranges to the computer.
        /// </summary>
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
        /// Announced only through PropertyChanged, with no dedicated event. Arrays are compared by
        /// reference, so changing elements of the same array raises nothing.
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

        /// <summary>
        /// Read only by the OZ case of Calculate, together with OzUnit.
        /// </summary>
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

        /// <summary>
        /// Only the OZ case of Calculate uses the unit; no other product reads it.
        /// </summary>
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
        /// Diagnostic mode: the export then offers every product, not only the final ones.
        /// </summary>
        public bool Dignostic { get; set; }
        /// <summary>
        /// Returns the live list, not a copy. Items added or removed through it change what
        /// processing and export see, and no RawDataLoaded is raised for them.
        /// </summary>
        public List<OzRawData> RawDatas { get { return _lstRawData; } }

        /// <summary>
        /// Only raises DownloadingDataBegin; it neither clears RawDatas nor starts any loading.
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

        protected void NotifyLoadingCaculatedDataBegin()
        {
            if (null != this.LoadingCaculatedDataBegin)
                LoadingCaculatedDataBegin(this, new EventArgs());
        }

        /// <summary>
        /// The end event carries an AsyncCompletedEventArgs whose Error is the exception of a
        /// failed load, or null on success. Cancelled is always false and UserState is null.
        /// </summary>
        protected void NotifyLoadingCaculatedDataEnd(Exception error)
        {
            if (null != this.LoadingCaculatedDataEnd)
                LoadingCaculatedDataEnd(this, new AsyncCompletedEventArgs(error, false, null));
        }

        /// <summary>
        /// Wraps one computed profile in event args. Here resolutions holds the bin heights
        /// produced by CalculateChannelData, from which the args derive Res.
        /// </summary>
        protected void NotifyCaculatedDataLoaded(OzChannelType channel, OzDataType dataType, DateTime accquiredAt, Binary data,
            float pitch, float heading, float[] resolutions, float longitude, float latitude, float altitude)
        {
            if (null != CaculatedDataLoaded)
                CaculatedDataLoaded(this, new NotifyCaculatedDataEventArgs()
                                            {
                                                AccquiredAt = accquiredAt,
                                                Channel = channel,
                                                DataType = dataType,
                                                Pitch = pitch,
                                                Data = data,
                                                Heading = heading,
                                                Resolutions = resolutions,
                                                Longitude = longitude,
                                                Latitude = latitude,
                                                Altitude = altitude,
                                            });
        }

        /// <summary>
        /// Appends first and raises RawDataLoaded after, so a handler already finds the record in
        /// RawDatas.
        /// </summary>
        public void AddRawData(OzRawData rawData)
        {
            _lstRawData.Add(rawData);
            if (null != this.RawDataLoaded)
                RawDataLoaded(this, new RawDataLoadedEventArgs() { Data = rawData });
        }

        /// <summary>
        /// State records are only relayed to listeners and never stored.
        /// </summary>
        public void AddLidarStateData(LidarStateData state)
        {
            if (null != this.LidarStateLoaded)
                LidarStateLoaded(this, new LidarStateLoadedEventArgs() { Data = state });
        }

        /// <summary>
        /// Non-null while a load runs; it is the only check that keeps loads from overlapping.
        /// </summary>
        BackgroundWorker _loadCaculatedDataThread = null;
        public void LoadCaculatedDataAsync(OzChannelType channel, OzDataType dataType, DateTimeRange range)
        {
            // A call made while another load is running, or with a null range, is dropped without
            // any event or error. Each load gets a new BackgroundWorker.
            if (_loadCaculatedDataThread == null && null != range)
            {
                _loadCaculatedDataThread = new BackgroundWorker();
                _loadCaculatedDataThread.DoWork += (sender, e) =>
                {
                    Exception error = null;
                    try
                    {
                        // Begin is raised on the worker thread inside the try, so an exception
                        // thrown by a Begin handler also ends the load and reaches the end event
                        // as its error.
                        NotifyLoadingCaculatedDataBegin();

                        // With OzDataType.None nothing is computed; listeners still get Begin,
                        // then End with no error and no data.
                        if (dataType != OzDataType.None)
                            OnRequestLoadCaculatedData(channel, dataType, range);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }

                    // The field is cleared from inside DoWork, before the end event, so a listener
                    // can start the next load from that event. A failed load ends too, and its end
                    // event carries the error.
                    _loadCaculatedDataThread = null;
                    NotifyLoadingCaculatedDataEnd(error);
                };
                // Returns at once; the profiles arrive through CaculatedDataLoaded on the worker
                // thread.
                _loadCaculatedDataThread.RunWorkerAsync();
            }

        }

        /// <summary>
        /// Writes the records whose AcquiredAt lies in the window to a new SQL Server Compact
        /// database at savedPath, replacing any file there. The window is the sailing's StartAt to
        /// EndAt, both ends included, when a sailing is given, and otherwise the range's, so range
        /// may be null only when a sailing is given. When RawDatas is empty nothing happens, not
        /// even the delete.
        /// </summary>
        public void ExportData(DateTimeRange range, Sailing sailing, string savedPath, string comment, ExportProgressCallback progressCallback)
        {
            if (null != _lstRawData && _lstRawData.Count > 0)
            {
                SqlCeConnectionStringBuilder sqlBuilder = new SqlCeConnectionStringBuilder();
                // Both limits are in megabytes, so the database and its temporary storage may each
                // reach 1024 MB.
                sqlBuilder.TempFileMaxSize = 1024;
                sqlBuilder.MaxDatabaseSize = 1024;
                sqlBuilder.DataSource = savedPath;
                if (File.Exists(savedPath))
                    File.Delete(savedPath);

                DateTime dtFrom;
                DateTime dtTo;
                if (null != sailing)
                {
                    dtFrom = sailing.StartAt;
                    dtTo = sailing.EndAt;
                }
                else
                {
                    dtFrom = range.StartTime;
                    dtTo = range.EndTime;
                }
                using (SqlCeConnection conn = new SqlCeConnection(sqlBuilder.ConnectionString))
                {
                    using (OzRawDBFile db = new OzRawDBFile(conn))
                    {
                        // CreateDatabase makes the file and its schema. The header rows go in
                        // first: one Oz_dev row holding the serialized ComputeParam, which must
                        // not be null here, then the sailing row when there is one.
                        db.CreateDatabase();

                        db.Oz_dev.InsertOnSubmit(new Oz_dev()
                        {
                            DevID = DevID,
                            ComputingParam = ComputeParam.ToXmlString(),
                            DevName = DevName,
                            Comment = comment,
                        });
                        db.SubmitChanges();

                        if (sailing != null)
                        {
                            db.Oz_sailing.InsertOnSubmit(new Oz_sailing()
                            {
                                Altitude = sailing.Location.Altitude,
                                Latitude = sailing.Location.Latitude,
                                Longitude = sailing.Location.Longitude,
                                StartAt = sailing.StartAt,
                                EndAt = sailing.EndAt,
                            });
                        }

                        // Commits the sailing row; with no sailing there is nothing to send.
                        db.SubmitChanges();

                        // Both bounds are inclusive. Records keep their list order, which is
                        // arrival order, not time order.
                        var rawDatas = (from raw in _lstRawData where raw.AcquiredAt <= dtTo && raw.AcquiredAt >= dtFrom select raw).ToArray();
                        int total = rawDatas.Length;
                        int i = 0;

                        for (int j = 0; j < total; j++)
                        {
                            // A record without a Location gets 0 for latitude, longitude and
                            // altitude. The photon columns are written as empty byte arrays
                            // whatever the record holds.
                            db.Oz_raw.InsertOnSubmit(new Oz_raw()
                            {
                                AcquiredAt = rawDatas[j].AcquiredAt,
                                Acc_count = rawDatas[j].AccCount,
                                Altitude = rawDatas[j].Location == null ? 0f : rawDatas[j].Location.Altitude,
                                Baro = rawDatas[j].Baro,
                                Ch_266 = rawDatas[j].CH266.ToBinary(),
                                Ch_289 = rawDatas[j].CH289.ToBinary(),
                                Ch_316 = rawDatas[j].CH316.ToBinary(),
                                Photon_266 = new Binary(new byte[0]),
                                Photon_289 = new Binary(new byte[0]),
                                Photon_316 = new Binary(new byte[0]),
                                DevHumidity = rawDatas[j].DevHumidity,
                                DevTemperature = rawDatas[j].DevTemperature,
                                Energy_266 = rawDatas[j].Energy266,
                                Energy_289 = rawDatas[j].Energy289,
                                Energy_316 = rawDatas[j].Energy316,
                                Humidity = rawDatas[j].Humidity,
                                Latitude = rawDatas[j].Location == null ? 0f : rawDatas[j].Location.Latitude,
                                Longitude = rawDatas[j].Location == null ? 0f : rawDatas[j].Location.Longitude,
                                Temperature = rawDatas[j].Temperature,
                                Resolution = rawDatas[j].Resolution,
                                Wd = rawDatas[j].WindDirection,
                                Ws = rawDatas[j].WindSpeed,
                            });
                            // Submitting once per record commits the rows one at a time, so a
                            // failure partway through leaves the earlier rows in the file.
                            db.SubmitChanges();

                            i++;
                            // Progress is the truncated percentage of records written: with 3
                            // records it reports 33, 66 and 100.
                            if (null != progressCallback)
                                progressCallback((int)(((float)i) / (float)total * 100f));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one CSV file per record in the window into the folder savedPath, using the same
        /// inclusive window rule as ExportData. Each file holds a header row with the record's
        /// time, resolution, temperature, pressure and altitude, then one height,value row per bin
        /// of the computed profile.
        /// </summary>
        public void ExportCalculateData(DateTimeRange range, Sailing sailing, string savedPath,
            OzChannelType channel, OzDataType dataType, ExportProgressCallback progressCallback)
        {
            if (null != _lstRawData && _lstRawData.Count > 0)
            {
                DateTime dtFrom;
                DateTime dtTo;
                if (null != sailing)
                {
                    dtFrom = sailing.StartAt;
                    dtTo = sailing.EndAt;
                }
                else
                {
                    dtFrom = range.StartTime;
                    dtTo = range.EndTime;
                }

                var rawDatas = (from raw in _lstRawData where raw.AcquiredAt <= dtTo && raw.AcquiredAt >= dtFrom select raw).ToArray();
                int total = rawDatas.Length;
                int i = 0;

                for (int j = 0; j < total; j++)
                {
                    ResolutionEx[] resolutions = null;
                    float[] ret = Calculate(channel, dataType, rawDatas[j], ref resolutions);
                    // A null profile stops the whole export at this record; files already written
                    // stay, and no further progress is reported.
                    if (null == ret)
                        return;
                    // The name is the year, then two-digit month, day, hour, minute and second, an
                    // underscore, and the channel and data-type names; a record taken at 14:05:09
                    // ends in 140509_ followed by those names and .csv. Two records in the same
                    // second get the same name, and StreamWriter replaces the earlier file with
                    // the later one.
                    string fileName = string.Format("{0}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}_{6}{7}.csv",
                        rawDatas[j].AcquiredAt.Year, rawDatas[j].AcquiredAt.Month, rawDatas[j].AcquiredAt.Day,
                        rawDatas[j].AcquiredAt.Hour, rawDatas[j].AcquiredAt.Minute, rawDatas[j].AcquiredAt.Second,
                        channel.ToString(), dataType.ToString());
                    string fullPath = Path.Combine(savedPath, fileName);

                    using (StreamWriter sw = new StreamWriter(fullPath))
                    {
                        sw.WriteLine("Datetime,Range Resolution,Temperature,Pressure,Altitude");
                        // Numbers are written with a decimal point in any culture, so they never add a
                        // column; the time keeps the local format.
                        sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4}", rawDatas[j].AcquiredAt.ToString(), rawDatas[j].Resolution, rawDatas[j].Temperature, rawDatas[j].Baro,
                            rawDatas[j].Location == null ? 0f : rawDatas[j].Location.Altitude));
                        sw.WriteLine("Height(Meter),Value");

                        // resolutions must have at least as many entries as ret. Heights are
                        // rounded to whole meters and values to two decimals, so 1237.4 and
                        // 0.12345 are written as 1237 and 0.12.
                        for (int k = 0; k < ret.Length; k++)
                        {
                            sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:F0},{1:F2}", resolutions[k].Height, ret[k]));
                        }
                    }

                    i++;
                    if (null != progressCallback)
                        progressCallback((int)(((float)i) / (float)total * 100f));
                }
            }
        }

        /// <summary>
        /// The data type that each channel bit of OzAlgrithms names: bit 1 + 3k + c is channel c of
        /// AlgrithmDataTypes[k], bit 0 is ozone. NR (atmospheric extinction) is OZEXTM and
        /// Backscatter (atmospheric backscatter) is OZBSM, as their display names say.
        /// </summary>
        static readonly OzDataType[] AlgrithmDataTypes = { OzDataType.CorrectedSignal, OzDataType.BackgroundSignal,
            OzDataType.SquaredSignal, OzDataType.Extinction, OzDataType.OZEXTM, OzDataType.OZBSM, OzDataType.SignaToNoise };

        /// <summary>
        /// The OzAlgrithms bit of one channel's product; ozone has one bit for all channels.
        /// </summary>
        internal static OzAlgrithms GetAlgrithm(OzChannelType channel, OzDataType dataType)
        {
            // Ozone is one product for all channels and owns bit 0, whatever channel is passed.
            if (dataType == OzDataType.CO3)
                return OzAlgrithms.CO3;
            // Worked case: Extinction is index 3, so on the channel whose enum value is 1 the
            // result is 0x2 << 10, which is bit 11. A type not in AlgrithmDataTypes gives
            // NoAlgrithm.
            int k = Array.IndexOf(AlgrithmDataTypes, dataType);
            return k < 0 ? OzAlgrithms.NoAlgrithm : (OzAlgrithms)(0x2 << (3 * k + (int)channel));
        }

        /// <summary>
        /// Writes the CSV files of every product selected in algrithms, one set per bit.
        /// </summary>
        public void ExportCalculateData(DateTimeRange range, string savedPath, OzAlgrithms algrithms, ExportProgressCallback progressCallback)
        {
            // There are 22 bits: bit 0 for ozone plus 3 channels times the 7 entries of
            // AlgrithmDataTypes. A bit b above 0 maps back to channel (b − 1) % 3 and type (b − 1)
            // / 3, so bit 11 gives channel value 1 and Extinction, the inverse of GetAlgrithm.
            // Each set bit is a full pass over the window with its own 0-to-100 progress. No
            // sailing is passed, so range sets the window.
            for (int bit = 0; bit < 22; bit++)
            {
                if (((int)algrithms & (1 << bit)) == 0)
                    continue;
                if (bit == 0)
                    ExportCalculateData(range, null, savedPath, OzChannelType.CH266, OzDataType.CO3, progressCallback);
                else
                    ExportCalculateData(range, null, savedPath, (OzChannelType)((bit - 1) % 3), AlgrithmDataTypes[(bit - 1) / 3], progressCallback);
            }
        }

        /// <summary>
        /// Receives one profile with its bin heights, the fixed pitch and heading, the record's
        /// location and the percentage of selected input consumed so far.
        /// </summary>
        private delegate void DataCaculatedCallback(float[] result, OzChannelType channel, OzDataType dataType,
            DateTime acquiredAt, float pitch, float heading, float[] resolutions, float longitude, float latitude, float altitude, int progress);

        /// <summary>
        /// Feeds the profiles from ProcessData to CaculatedDataLoaded, packing each float array
        /// into a Binary; the progress value is not forwarded.
        /// </summary>
        private void OnRequestLoadCaculatedData(OzChannelType channel, OzDataType dataType, DateTimeRange range)
        {
            ProcessData(channel, dataType, range, (result, channel2, dataType2, acquiredAt, pitch, heading, resolutions, longitude, latitude, altitude, progress) =>
            {
                NotifyCaculatedDataLoaded(channel2, dataType2, acquiredAt, result.ToBinary(), pitch, heading, resolutions, longitude, latitude, altitude);
            });
        }

        /// <summary>
        /// Only raises ClearDataRequested; RawDatas keeps its records.
        /// </summary>
        public void ClearData()
        {
            if (null != this.ClearDataRequested)
                ClearDataRequested(this, new EventArgs());
        }

        #region Processing
        /// <summary>
        /// Selects the records strictly inside the range widened by one second at each end: with a
        /// StartTime of 10:00:00, a record at 09:59:59.5 is taken and one at 09:59:59 is not.
        /// lstSorted is a deferred query, so Count(), the loops and every bin query below run it
        /// again over _lstRawData.
        /// </summary>
        private void ProcessData(OzChannelType channel, OzDataType type, DateTimeRange range, DataCaculatedCallback callback)
        {
            var lstSorted = from d in _lstRawData
                            where d.AcquiredAt < range.EndTime.AddSeconds(1) && d.AcquiredAt > range.StartTime.AddSeconds(-1)
                            orderby d.AcquiredAt
                            select d;
            // i counts the records consumed and total the records selected. Both are float, so i /
            // total divides without truncation, and progress is their truncated percentage.
            float i = 0;
            float total = lstSorted.Count();
            // Without time averaging, every selected record becomes one profile, in time order;
            // with nothing selected the loop does not run.
            if (TimeAverageType == AverageType.None)
            {
                foreach (OzRawData item in lstSorted)
                {
                    i++;
                    CalculateChannelData(channel, type, item, (int)((i / total) * 100), callback);
                }
            }
            else if (total>0)
            {
                // Averaging runs only when something was selected; with nothing selected, neither
                // branch calls the callback.
                OzDataAvgGennerator generator = new OzDataAvgGennerator();
                var avgTimer = new AvgTimeGennerator();
                avgTimer.AvgType = this.TimeAverageType;
                // Bins start at the AcquiredAt of RawDatas[0] and continue up to the bin that
                // contains the AcquiredAt of the list's last element.
                avgTimer.StartTime = RawDatas[0].AcquiredAt;
                DateTime total_dataTime = RawDatas.Last().AcquiredAt;
                DateTime dtLast = avgTimer.StartTime;

                // Each bin covers the interval [dtLast, dt). The loop ends after the bin that
                // holds total_dataTime, so the last record is averaged too.
                for (DateTime dt = avgTimer.Current; dtLast <= total_dataTime; dt = avgTimer.Next)
                {
                    // BeginSum resets the generator for this bin. Each record in [dtLast, dt) is
                    // summed once, and i advances per record, so progress tracks the input
                    // consumed.
                    generator.BeginSum();
                    var dlist = from w in lstSorted
                                where w.AcquiredAt >= dtLast && w.AcquiredAt < dt
                                orderby w.AcquiredAt
                                select w;
                    foreach (var item in dlist)
                    {
                        generator.Sum(item);
                        i++;
                    }
                    // A null average is skipped, so that bin yields no profile and progress jumps
                    // at the next bin.
                    OzRawData dataTemp = generator.AvgData(dt);
                    if (null != dataTemp)
                        CalculateChannelData(channel, type, dataTemp, (int)((i / total) * 100), callback);
                    // The next bin starts where this one ended, so bins touch without overlapping.
                    dtLast = dt;
                }
            }
        }

        /// <summary>
        /// Computes one profile and passes on only the heights of its bins. Pitch 90 and heading 0
        /// are fixed values sent with every profile, and a record without a Location reports 0 for
        /// longitude, latitude and altitude.
        /// </summary>
        private void CalculateChannelData(OzChannelType channel, OzDataType ozDataType, OzRawData rawData, int progress, DataCaculatedCallback callback)
        {
            ResolutionEx[] resolutions = null;
            float[] fts = Calculate(channel, ozDataType, rawData, ref resolutions);
            List<float> lstHeights = new List<float>();
            // resolutions was filled by Calculate through its ref parameter; the heights keep its
            // order.
            foreach (ResolutionEx resolution in resolutions)
            {
                lstHeights.Add(resolution.Height);
            }

            if (callback != null)
                callback(fts, channel, ozDataType, rawData.AcquiredAt, 90f, 0f, lstHeights.ToArray(), rawData.Location == null ? 0f : rawData.Location.Longitude,
                    rawData.Location == null ? 0f : rawData.Location.Latitude, rawData.Location == null ? 0f : rawData.Location.Altitude, progress);
        }

        /// <summary>
        /// Returns the profile of one product on one channel and sets resolutions to its bins. A
        /// type the switch has no case for leaves both null.
        /// </summary>
        private float[] Calculate(OzChannelType channel, OzDataType ozDataType, OzRawData rawData, ref ResolutionEx[] resolutions)
        {
            float[] fts = null;
            //Corrected over Afterpulse and Overlap
            OzRawData data = new OzRawData()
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
                WindDirection = rawData.WindDirection,
                WindSpeed = rawData.WindSpeed,
            };

            // The copy shares its arrays with rawData until these three new arrays replace the
            // channel arrays. The records in RawDatas therefore keep their uncorrected signals and
            // can be computed again with other parameters.
            float[] tmp266 = new float[rawData.CH266.Length];
            float[] tmp289 = new float[rawData.CH289.Length];
            float[] tmp316 = new float[rawData.CH316.Length];

            // Each bin becomes (signal − afterpulse) / overlap; for example, 120 with an
            // afterpulse of 20 and an overlap of 0.5 gives 200. The loop runs over the length of
            // CH266, so CH289, CH316 and every channel's Afterpulse and Overlap arrays must be at
            // least that long.
            for (int i = 0; i < data.CH266.Length; i++)
            {
                tmp266[i] = (data.CH266[i] - _computer.ComputeParam.Channel266.Afterpulse[i]) / _computer.ComputeParam.Channel266.Overlap[i];
                tmp289[i] = (data.CH289[i] - _computer.ComputeParam.Channel289.Afterpulse[i]) / _computer.ComputeParam.Channel289.Overlap[i];
                tmp316[i] = (data.CH316[i] - _computer.ComputeParam.Channel316.Afterpulse[i]) / _computer.ComputeParam.Channel316.Overlap[i];
            }

            data.CH266 = tmp266;
            data.CH289 = tmp289;
            data.CH316 = tmp316;

            // Each case hands the corrected copy to the OzComputer. The range flag and Ranges go
            // to every computed type, and the interval to all of them except SNR.
            switch (ozDataType)
            {
                // TC returns the corrected signal itself, without range averaging. The first
                // argument of each bin is (i + 1) × Resolution, which gives 7.5, 15, 22.5 and so
                // on for a Resolution of 7.5.
                case OzDataType.TC:
                    resolutions = new ResolutionEx[rawData.CH266.Length];
                    for (int i = 0; i < resolutions.Length; i++)
                    {
                        resolutions[i] = new ResolutionEx((i + 1) * rawData.Resolution, rawData.Resolution);
                    }
                    // A channel other than these three leaves fts null.
                    switch (channel)
                    {
                        case OzChannelType.CH266:
                            fts = data.CH266;
                            break;
                        case OzChannelType.CH289:
                            fts = data.CH289;
                            break;
                        case OzChannelType.CH316:
                            fts = data.CH316;
                            break;
                    }
                    break;
                case OzDataType.RAW3:
                    fts = _computer.ComputeRawByEaseNoise(data, channel, this.UseRangeAverage, this.Ranges, this.RangeAverageInterval, ref resolutions);
                    break;
                case OzDataType.EXT:
                    float ext_bsr;
                    float ext_fitBottomKm = 0;
                    fts = _computer.ComputeExt(data, channel, out ext_bsr, ext_fitBottomKm, this.UseRangeAverage, this.Ranges, this.RangeAverageInterval, ref resolutions);
                    break;
                case OzDataType.OZEXTM:
                    float Scale = 1f;
                    float Wavelth = 0f;
                    float roNMin = 0;
                    float roNMax = 0;
                    float SNRhd = 0;
                    float[] Overlap4 = null, Afterpulse4 = null;
                    float Sa = 0f;
                    switch (channel)
                    {
                        case OzChannelType.CH266:
                            roNMin = _computer.ComputeParam.Channel266.RoNMin;
                            roNMax = _computer.ComputeParam.Channel266.RoNMax;
                            SNRhd = _computer.ComputeParam.Channel266.SNRhd;
                            Overlap4 = _computer.ComputeParam.Channel266.Overlap;
                            Afterpulse4 = _computer.ComputeParam.Channel266.Afterpulse;
                            Scale = 1f;
                            fts = data.CH266;
                            Wavelth = 266f;
                            Sa = _computer.ComputeParam.Channel266.Sa;
                            break;
                        case OzChannelType.CH289:
                            roNMin = _computer.ComputeParam.Channel289.RoNMin;
                            roNMax = _computer.ComputeParam.Channel289.RoNMax;
                            SNRhd = _computer.ComputeParam.Channel289.SNRhd;
                            Overlap4 = _computer.ComputeParam.Channel289.Overlap;
                            Afterpulse4 = _computer.ComputeParam.Channel289.Afterpulse;
                            Scale = 1f;
                            fts = data.CH289;
                            Wavelth = 289f;
                            Sa = _computer.ComputeParam.Channel289.Sa;
                            break;
                        case OzChannelType.CH316:
                            roNMin = _computer.ComputeParam.Channel316.RoNMin;
                            roNMax = _computer.ComputeParam.Channel316.RoNMax;
                            SNRhd = _computer.ComputeParam.Channel316.SNRhd;
                            Overlap4 = _computer.ComputeParam.Channel316.Overlap;
                            Afterpulse4 = _computer.ComputeParam.Channel316.Afterpulse;
                            Scale = 1f;
                            fts = data.CH316;
                            Wavelth = 316f;
                            Sa = _computer.ComputeParam.Channel316.Sa;
                            break;
                    }
                    // For a channel other than the three above, fts stays null and so does the
                    // result; otherwise fts is replaced by the profile from ComputeOzextM.
                    if (null != fts)
                    {
                        float[] rawFts = new float[fts.Length];
                        float[] trans = new float[fts.Length];
                        float[] extft = new float[fts.Length];
                        float[] tmp3 = new float[fts.Length];
                        float[] ratio1 = new float[fts.Length];
                        float[] ratio_fit = new float[fts.Length];
                        float xi;
                        float ozbottom_const_taur = 0f;

                        fts = _computer.ComputeOzextM(data, channel, out xi, ozbottom_const_taur, this.UseRangeAverage, this.Ranges, this.RangeAverageInterval, ref resolutions);
                    }
                    break;
                case OzDataType.OZBSM:
                    float xi2;
                    float fitBottomKm2 = 0f;

                    fts = _computer.ComputeOzBsM(data, channel, out xi2, fitBottomKm2, this.UseRangeAverage, this.Ranges, this.RangeAverageInterval, ref resolutions);
                    break;
                case OzDataType.PR2:
                    fts = _computer.ComputePR2(data, channel, this.UseRangeAverage, this.Ranges, this.RangeAverageInterval, ref resolutions);
                    break;
                case OzDataType.SNR:
                    fts = _computer.ComputeSNR(data, channel, this.UseRangeAverage, this.Ranges, ref resolutions);
                    break;
                // Ozone combines the channels, so no channel is passed; it alone uses OzUnit and
                // CorrectOz.
                case OzDataType.OZ:
                    fts = _computer.ComputeOz(data, this.UseRangeAverage, this.Ranges, this.OzUnit, ref resolutions, this.RangeAverageInterval, this.CorrectOz);
                    break;
            }
            #endregion Processing
            // Under TC, fts is the corrected channel array itself, not a copy of it.
            return fts;
        }

        /// <summary>
        /// Receives the percentage done, from 0 to 100, after each record or file.
        /// </summary>
        public delegate void ExportProgressCallback(int progress);

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }

    /// <summary>
    /// Built by NotifyCaculatedDataLoaded. Data is the profile packed by ToBinary, and Resolutions
    /// holds bin heights, not widths.
    /// </summary>
    public class NotifyCaculatedDataEventArgs : EventArgs
    {
        public OzChannelType Channel { get; set; }
        public OzDataType DataType { get; set; }
        public DateTime AccquiredAt { get; set; }
        public Binary Data { get; set; }
        public float Pitch { get; set; }
        public float Heading { get; set; }
        public float[] Resolutions { get; set; }
        public float Longitude { get; set; }
        public float Latitude { get; set; }
        public float Altitude { get; set; }
        /// <summary>
        /// The OzAlgrithms bit of Channel and DataType.
        /// </summary>
        public OzAlgrithms Algrithm { get { return DataLoaderEx.GetAlgrithm(Channel, DataType); } }
        /// <summary>
        /// The bin width: the step between the heights in Resolutions.
        /// </summary>
        public float Res { get { return Resolutions.Length > 1 ? Resolutions[1] - Resolutions[0] : Resolutions[0]; } }
    }
}
