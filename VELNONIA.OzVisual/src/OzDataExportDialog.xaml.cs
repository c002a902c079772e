/*
 * Exports each OzRawData in RawDatas to its own CSV file in a chosen folder, after computing the
 * selected data type for the selected channel. The owner sets RawDatas, DataType, Channel,
 * ComputeParam and the range properties before the export starts. The private OzComputer holds
 * ComputeParam and runs the calculations. Pressing export starts a worker thread that calls
 * ChannelDataComputeAndSave for each record and posts progress and button state back through the
 * Dispatcher. Closing the window sets a stop flag and waits for the worker.
 */
using VELNONIA.DataVisualBuilder;
using VELNONIA.OzAlgrithm;
using VELNONIA.OzData;
using LidarWare.Tools;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using System.Runtime.InteropServices;

namespace VELNONIA.OzVisual
{
	/// <summary>
	/// OzDataExportDialog.xaml 的交互逻辑
	/// </summary>
	public partial class OzDataExportDialog : Window
	{
		/// <summary>
		/// Its ComputeParam is the one the ComputeParam property reads and writes, so setting that
		/// property configures every calculation and the correction arrays used below.
		/// </summary>
		OzComputer _computer = new OzComputer();

		string _filePath;
		/// <summary>
		/// Set by Closing on the UI thread and read by the worker after each record.
		/// </summary>
		bool _bStop = false;
		Thread _thr;

		public OzDataExportDialog()
		{			
			InitializeComponent();

			this.Loaded += new RoutedEventHandler(OzDataExportDialog_Loaded);
			this.Closing += OzDataExportDialog_Closing;
		}

        private void OzDataExportDialog_Loaded(object sender, EventArgs e)
        {
			// Shows the label of the DataType the owner set before the window loaded.
			txtDataType.Text = OzDataTypeNameConverter.GetNameByDataType(this.DataType);
        }

		void OzDataExportDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The worker checks the flag only after a record is saved, so Join waits for the
			// current record to finish before the window closes.
			_bStop = true;
			if(_thr!=null)
				_thr.Join();
		}

		public List<OzRawData> RawDatas
		{
			get;set;
		}

		public OzDataType DataType
		{
			get;
			set;
		}

        public OzChannelType Channel
        {
            get;
            set;
        }

		public OzComputeParam ComputeParam
		{
			get
			{
				return _computer.ComputeParam;
			}
			set
			{
				_computer.ComputeParam = value;
			}
		}

		public AverageType TimeAvgType
		{
			get;
			set;
		}

		public bool UseRangeInterval
		{
			get;
			set;
		}

		/// <summary>
		/// Ranges, UseRangeInterval and RangeAverageInterval1 are passed to the OzComputer calls in
		/// ChannelDataComputeAndSave. CorrectedSignal uses none of them, and ComputeSNR takes no
		/// RangeAverageInterval1.
		/// </summary>
		public RangeAvgItem[] Ranges
		{
			get;
			set;
		}

		public float RangeAverageInterval1
		{
			get;
			set;
		}

		private void btnSelectPath_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.FolderBrowserDialog fd = new System.Windows.Forms.FolderBrowserDialog();

			if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				tbxPath.Text = fd.SelectedPath;
				_filePath = fd.SelectedPath;
			}
		}

		private void btnExport_Click(object sender, RoutedEventArgs e)
		{
			// Without a chosen folder the click is ignored and no thread starts.
			if (string.IsNullOrEmpty(_filePath)) return;

			_thr = new Thread(new ParameterizedThreadStart((param) =>
			{
				try
				{
				// A missing folder is created; if creation fails, the error goes to the catch
				// below.
				if (!Directory.Exists(_filePath))
					Directory.CreateDirectory(_filePath);

				// A null RawDatas throws here, and the catch reports it in a message box.
				for (int i = 0; i < RawDatas.Count; i++)
				{
					ChannelDataComputeAndSave(Channel, DataType, RawDatas[i]);

					if (_bStop)
						break;

					// The progress bar belongs to the UI thread, so the worker posts the update
					// through the Dispatcher instead of setting it directly.
					Dispatcher.BeginInvoke(new Action(() =>
					{
						this.progressBar.Value = (i + 1) * 100.0f / RawDatas.Count;
					}));
				}
				}
				catch (Exception ex)
				{
					// Files written before the failure stay on disk.
					Dispatcher.BeginInvoke(new Action(() => MessageBox.Show(string.Format("导出操作异常：\n{0}", ex.Message))));
				}

				// Buttons are re-enabled whether the loop finished, was stopped or failed.
				Dispatcher.BeginInvoke(new Action(() =>
				{
                    btnExport.IsEnabled = true;
                    btnSelectPath.IsEnabled = true;
				}));
			}));

            // Disabled before the thread starts, so neither button can be pressed while the export
            // runs.
            btnExport.IsEnabled = false;
            btnSelectPath.IsEnabled = false;

			_thr.Start();
		}

		/// <summary>
		/// Computes one record and writes it to a CSV file named from its acquisition time, channel
		/// and data type. When no result is produced, no file is written.
		/// </summary>
		private void ChannelDataComputeAndSave(OzChannelType channel, OzDataType ozDataType, OzRawData rawData)
		{
			float[] channelSignal = null;

			float[] resultSignal = null;
            float ref_height = float.NaN;
            float ref_ext = float.NaN;
			ResolutionEx[] resItems = null;

			// The record is copied, so the corrected arrays below replace fields of the copy only.
			// The caller's OzRawData keeps its original channel arrays.
			OzRawData actualData = new OzRawData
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

			int rawCHLen = actualData.CH266.Length;
			int overlapLen = this._computer.ComputeParam.Channel266.Overlap.Length;

			// Correction runs only when the 266 channel has as many bins as its overlap array;
			// otherwise all channels stay uncorrected. The 289 and 316 channels and their
			// afterpulse and overlap arrays use the same index k, so each needs at least that many
			// bins.
			if (rawCHLen == overlapLen)
			{
				float[] tempch266 = new float[rawData.CH266.Length];
				float[] tempch289 = new float[rawData.CH289.Length];
				float[] tempch316 = new float[rawData.CH316.Length];

				for (int k = 0; k < actualData.CH266.Length; k++)
				{
					// Each bin has its afterpulse value subtracted and is then divided by the
					// overlap value. For example, 120 with afterpulse 20 and overlap 0.5 gives
					// 200.
					tempch266[k] = (actualData.CH266[k] - this._computer.ComputeParam.Channel266.Afterpulse[k]) / this._computer.ComputeParam.Channel266.Overlap[k];
					tempch289[k] = (actualData.CH289[k] - this._computer.ComputeParam.Channel289.Afterpulse[k]) / this._computer.ComputeParam.Channel289.Overlap[k];
					tempch316[k] = (actualData.CH316[k] - this._computer.ComputeParam.Channel316.Afterpulse[k]) / this._computer.ComputeParam.Channel316.Overlap[k];
				}
				actualData.CH266 = tempch266;
				actualData.CH289 = tempch289;
				actualData.CH316 = tempch316;
			}

			switch (ozDataType)
			{
				// The corrected channel array is exported as it is, with no OzComputer call.
				case OzDataType.CorrectedSignal:
				switch (channel)
				{
					case OzChannelType.CH266:
						resultSignal = actualData.CH266;
						break;
					case OzChannelType.CH289:
						resultSignal = actualData.CH289;
						break;
					case OzChannelType.CH316:
						resultSignal = actualData.CH316;
						break;
				}
				break;
				case OzDataType.BackgroundSignal:
				resultSignal = this._computer.ComputeRawByEaseNoise(actualData, channel, UseRangeInterval, Ranges, RangeAverageInterval1, ref resItems);
				break;
				case OzDataType.Extinction:
				resultSignal = this._computer.ComputeExt(actualData, channel, out ref_ext, ref_height, UseRangeInterval, Ranges, RangeAverageInterval1, ref resItems);
				break;
				case OzDataType.Backscatter:
				float lidarRatio = 15000.0f;
				float lambda = 0.0f;
				switch (channel)
				{
					case OzChannelType.CH266:
						lambda = 266.0f;
						channelSignal = actualData.CH266;
						break;
					case OzChannelType.CH289:
						lambda = 289.0f;
						channelSignal = actualData.CH289;
						break;
					case OzChannelType.CH316:
						lambda = 316.0f;
						channelSignal = actualData.CH316;
						break;
				}
				// channelSignal only guards the call, so a channel other than the three listed
				// gives a null result and no file.
				if (channelSignal != null)
				{
					resultSignal = this._computer.ComputeOzextM(actualData, channel, out ref_ext, ref_height, UseRangeInterval, Ranges, RangeAverageInterval1, ref resItems);
				}
				break;
				case OzDataType.NR:
				resultSignal = this._computer.ComputeOzBsM(actualData, channel, out ref_ext, ref_height, UseRangeInterval, Ranges, RangeAverageInterval1, ref resItems);
				break;
				case OzDataType.SquaredSignal:
				resultSignal = this._computer.ComputePR2(actualData, channel, UseRangeInterval, Ranges, RangeAverageInterval1, ref resItems);
				break;
				case OzDataType.SignaToNoise:
				resultSignal = this._computer.ComputeSNR(actualData, channel, UseRangeInterval, Ranges, ref resItems);
				break;
				case OzDataType.CO3:
				// The ozone result does not take the channel and is always requested in µg/m³.
				resultSignal = this._computer.ComputeOz(actualData, UseRangeInterval, Ranges, OzDataUnit.ozuConcentrationUg, ref resItems, RangeAverageInterval1);
				break;
			}

            if (resultSignal == null)
                return;

            // The name is the acquisition time down to the second, then the Channel and DataType
            // names, ending for example in _CH266Extinction.csv. A record with the same second and
            // the same settings overwrites an existing file of that name.
            string fname = System.IO.Path.Combine(_filePath, string.Format("{0}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}_{6}{7}.csv",
                                actualData.AcquiredAt.Year,
                                actualData.AcquiredAt.Month,
                                actualData.AcquiredAt.Day,
                                actualData.AcquiredAt.Hour,
                                actualData.AcquiredAt.Minute,
                                actualData.AcquiredAt.Second,
                                Channel.ToString(),
                                DataType.ToString()));

            using (StreamWriter sw = new StreamWriter(fname))
            {
                // Header line with the measurement metadata; altitude is 0 when there is no
                // location. Numbers are written with a decimal point in any culture, so they never
                // add a column; the time keeps the local format.
                sw.WriteLine("Datetime,Range Resolution,Temperature,Pressure,Altitude");
                sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4}", actualData.AcquiredAt.ToString(), actualData.Resolution,
                    actualData.Temperature, actualData.Baro, actualData.Location == null ? 0.0f : actualData.Location.Altitude));
                string heights = "";
                for (int i = 0; i < resultSignal.Length; i++)
                {
                    float w = (i + 1) * actualData.Resolution;
                    heights += w.ToString();
                    heights += ",";
                }

                // Each data row holds the bin height, (i + 1) times Resolution with no decimals,
                // and the value with two decimals. With Resolution 15 the heights run 15, 30, 45.
                sw.WriteLine("Height(Meter),Value");

                for (int i=0;i<resultSignal.Length;i++)
                {
                    sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:F0},{1:F2}", (i + 1) * actualData.Resolution, resultSignal[i]));
                }
            }
		}
	}
}
