/*
 * Writes every record in RawDatas, together with the device identity and compute parameters, into
 * a new SQL Server Compact database file chosen by the user. The owner sets RawDatas, DevID,
 * DevName and ComputeParam. Pressing export runs a worker thread that recreates the file, inserts
 * one Oz_dev row and then one Oz_raw row per record, and posts progress and button state back
 * through the Dispatcher.
 */
using VELNONIA.OzData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Data.Linq.Mapping;
using System.Data.SqlServerCe;
using LidarWare.Tools;

namespace VELNONIA.OzVisual
{
	/// <summary>
	/// OzDataExportToBinDialog.xaml 的交互逻辑
	/// </summary>
	public partial class OzDataExportToBinDialog : Window
	{
        /// <summary>
        /// Set from the save dialog; export does nothing while it is empty.
        /// </summary>
        string _fileName;
		/// <summary>
		/// Set by Closing on the UI thread and read by the worker before each row.
		/// </summary>
		bool _bStop = false;
		Thread _thr;

		public OzDataExportToBinDialog()
		{			
			InitializeComponent();

			this.Closing += OzDataExportToBinDialog_Closing;
        }


		/// <summary>
		/// Blocks the UI thread until the worker ends; the worker reads the stop flag before each
		/// row, so closing waits for the current row only.
		/// </summary>
		void OzDataExportToBinDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			_bStop = true;
			if(_thr!=null)
				_thr.Join();
		}

		public List<OzRawData> RawDatas
		{
			get;set;
		}

        public Guid DevID
        {
            get;
            set;
        }

        public string DevName
        {
            get;
            set;
        }

        /// <summary>
        /// Serialized to XML and stored in the device row, so the file carries these parameters
        /// alongside the data.
        /// </summary>
        public OzComputeParam ComputeParam
        {
            get;set;
        }

		private void btnSelectFile_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.SaveFileDialog fd = new System.Windows.Forms.SaveFileDialog();
            // The save dialog offers only the .ozr type and adds that extension when the typed
            // name has none.
            fd.Filter = "臭氧BIN文件|*.ozr";
            fd.DefaultExt = "ozr";

			if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				tbxPath.Text = fd.FileName;
				_fileName = fd.FileName;
			}
		}

		private void btnExport_Click(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrEmpty(_fileName)) return;

			_thr = new Thread(new ParameterizedThreadStart((param) =>
			{                
                try
                {
                // Both size limits are raised to 1024 before the chosen path becomes the data
                // source.
                SqlCeConnectionStringBuilder cb = new SqlCeConnectionStringBuilder();
                cb.TempFileMaxSize = 1024;
                cb.MaxDatabaseSize = 1024;
                cb.DataSource = this._fileName;

                // An existing file is deleted because CreateDatabase needs a path with no
                // database, so choosing an existing file replaces its contents.
                if (File.Exists(_fileName))
                    File.Delete(_fileName);

                // The connection and the context are disposed both when the work ends and when it
                // throws.
                using (SqlCeConnection conn = new SqlCeConnection(cb.ConnectionString))
                {
                    using (OzRawDBFile db = new OzRawDBFile(conn))
                    {
                        db.CreateDatabase();
                        // The device row is written and committed before any measurement rows.
                        db.Oz_dev.InsertOnSubmit(new Oz_dev()
                        {
                            DevID = this.DevID,
                            ComputingParam = Serializer.ToXmlString(ComputeParam),
                            DevName = DevName,
                        });

                        db.SubmitChanges();

                        // SubmitChanges runs per row, so each measurement is committed on its own
                        // and a failure leaves the earlier rows in the file. Closing the dialog
                        // sets _bStop, which ends the loop after the current row.
                        for (int i = 0; i < RawDatas.Count && !_bStop; i++)
                        {
                            var table = db.Oz_raw;
                            var data = new Oz_raw();

                            data.AcquiredAt = RawDatas[i].AcquiredAt;
                            data.Acc_count = RawDatas[i].AccCount;
                            // A record without a location stores 0 for altitude, latitude and
                            // longitude.
                            data.Altitude = RawDatas[i].Location == null ? 0.0f : RawDatas[i].Location.Altitude;
                            data.Baro = RawDatas[i].Baro;
                            // The channel arrays are stored as binary columns through
                            // Helper.ToBinary.
                            data.Ch_266 = Helper.ToBinary(RawDatas[i].CH266);
                            data.Ch_289 = Helper.ToBinary(RawDatas[i].CH289);
                            data.Ch_316 = Helper.ToBinary(RawDatas[i].CH316);
                            // The photon columns are written as empty binaries, so the file holds
                            // none of the records' photon arrays.
                            data.Photon_266 = new System.Data.Linq.Binary(new byte[] { });
                            data.Photon_289 = new System.Data.Linq.Binary(new byte[] { });
                            data.Photon_316 = new System.Data.Linq.Binary(new byte[] { });
                            data.DevHumidity = RawDatas[i].DevHumidity;
                            data.DevTemperature = RawDatas[i].DevTemperature;
                            data.Energy_266 = RawDatas[i].Energy266;
                            data.Energy_289 = RawDatas[i].Energy289;
                            data.Energy_316 = RawDatas[i].Energy316;
                            data.Humidity = RawDatas[i].Humidity;
                            data.Latitude = RawDatas[i].Location == null ? 0.0f : RawDatas[i].Location.Latitude;
                            data.Longitude = RawDatas[i].Location == null ? 0.0f : RawDatas[i].Location.Longitude;
                            data.Temperature = RawDatas[i].Temperature;
                            data.Resolution = RawDatas[i].Resolution;
                            data.Wd = RawDatas[i].WindDirection;
                            data.Ws = RawDatas[i].WindSpeed;

                            table.InsertOnSubmit(data);
                            db.SubmitChanges();

                            // Progress is posted to the UI thread after each row is committed.
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.progressBar.Value = (i + 1) * 100.0f / RawDatas.Count;
                            }));
                        }
                    }
                    // Buttons are re-enabled here when the database work completes, and in the
                    // catch below when it fails.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        btnExport.IsEnabled = true;
                        btnSelectFile.IsEnabled = true;
                    }));
                }
                }
                catch (Exception ex)
                {
                    // A failed export is shown and the buttons come back, so another export can
                    // be started; rows written before the failure stay in the file.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MessageBox.Show(string.Format("导出操作异常：\n{0}", ex.Message));
                        btnExport.IsEnabled = true;
                        btnSelectFile.IsEnabled = true;
                    }));
                }
			}));

            // Disabled on the UI thread before the worker starts; the worker re-enables them
            // through the Dispatcher on success and on failure.
            btnExport.IsEnabled = false;
            btnSelectFile.IsEnabled = false;

			_thr.Start();
		}

    }
}
