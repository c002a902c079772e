/*
 * Runs a WPF dialog that exports a set of ozone raw data records. On load it shows the time span
 * and count of Datas and fills a checkbox list of algorithms. The file-type radio buttons switch
 * the panel between a CSV export to a directory and an export to a single binary .ozr file. The
 * Export button folds the checked algorithms into SelectedAlgorithms, makes sure a target is
 * chosen, then hands the export to DataLoader on a BackgroundWorker. Progress goes to the progress
 * bar, log lines are queued onto the UI thread, and the inputs stay disabled until the worker
 * completes. Datas, DataLoader and Sailing must be set before the window loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LidarWare.Tools;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Threading;
using VELNONIA.OzData;

namespace VELNONIA.OzVisual
{
    public partial class ExportDialog : System.Windows.Window
    {
        /// <summary>
        /// Every value of the enum with duplicates removed. Enum.GetValues returns one entry per
        /// declared name, so two names sharing a value would otherwise give two checkboxes with the
        /// same Tag.
        /// </summary>
        private  static OzAlgrithms[] TotalAlgorithms = ((OzAlgrithms[])Enum.GetValues(typeof(OzAlgrithms))).Distinct().ToArray();

        /// <summary>
        /// The reduced algorithm list offered when DataLoader.Dignostic is false; when it is true,
        /// TotalAlgorithms is offered instead.
        /// </summary>
        private static OzAlgrithms[] NoneDignostic = new OzAlgrithms[] { OzAlgrithms.TropopausePressure,OzAlgrithms.TropopauseTemperature,OzAlgrithms.TropopauseMixRatio,OzAlgrithms.CloudHeight,OzAlgrithms.CloudThickness,OzAlgrithms.CloudOpticalThickness, OzAlgrithms.TropopauseHeight  };

        /// <summary>
        /// Target directory for CSV export. It stays null until chosen in the folder browser and is
        /// cleared whenever UpdateUIByFileType rebuilds the layout.
        /// </summary>
        public static readonly DependencyProperty SavedPathProperty = DependencyProperty.Register("SavedPath", typeof(string), typeof(ExportDialog), new UIPropertyMetadata(null));
        /// <summary>
        /// Target .ozr file for binary export, chosen through the save dialog; switching file type
        /// does not clear it.
        /// </summary>
        public static readonly DependencyProperty SavedFileProperty = DependencyProperty.Register("SavedFile", typeof(string), typeof(ExportDialog), new UIPropertyMetadata(null));
        public static readonly DependencyProperty CommentProperty = DependencyProperty.Register("Comment", typeof(string), typeof(ExportDialog), new UIPropertyMetadata(null));
        /// <summary>
        /// Defaults to BIN. The change callback runs only when the value actually changes, so the
        /// default never triggers it and the Loaded handler applies the BIN layout itself.
        /// </summary>
        public static readonly DependencyProperty FileTypeProperty = DependencyProperty.Register("FileType", typeof(ExportFileType), typeof(ExportDialog), new UIPropertyMetadata(ExportFileType.BIN , new PropertyChangedCallback(OnFileTypePropertyChanged)));

        /// <summary>
        /// Accumulated export log. It is only appended to inside Dispatcher callbacks, so only the
        /// UI thread touches it, and its whole text is copied into _txtOutput after each entry.
        /// </summary>
        private StringBuilder _sbLog = new StringBuilder();

        public ExportDialog()
        {
            this.InitializeComponent();

            this.Loaded += new System.Windows.RoutedEventHandler(ExportDialog_Loaded);
        }

        /// <summary>
        /// Fills in the info text, the algorithm checkboxes and the title once the window has
        /// loaded, by which time the caller must have set Datas, DataLoader and Sailing.
        /// </summary>
        void ExportDialog_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Datas is treated as ordered, with the first and last records giving the span.
            // First() throws InvalidOperationException when Datas is empty.
            this.txtInfomation.Text = String.Format("从 {0} 到 {1} ， 共 {2} 组",
                                                         Datas.First().AcquiredAt.ToString() , Datas.Last().AcquiredAt.ToString() , Datas.Count());
            OzAlgrithms[] algorithms = null;
            if (DataLoader.Dignostic)
                algorithms = TotalAlgorithms;
            else
                algorithms = NoneDignostic;

            foreach (var algorithm in algorithms)
            {
                CheckBox cb = new CheckBox();
                cb.Content = OzAlgrithmNameConverter.GetNameByDataType(algorithm);
                cb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                cb.Tag = algorithm;
                // SelectedAlgorithms is a flag set, so a box starts checked when its bit is
                // present. For example, with CloudHeight|CloudThickness only those two boxes start
                // checked.
                cb.IsChecked = (algorithm & SelectedAlgorithms) != 0;
                this.ltvAlgorithems.Items.Add(cb);
            }

            // Applied explicitly because the FileType callback does not fire for the initial
            // value.
            this.UpdateUIByFileType(this.FileType);

            // With a Sailing, the title includes its start time in the full date/time pattern;
            // without one, a fixed title is used.
            if (Sailing != null)
            {
                this.txtTitle.Text = String.Format("导出臭氧走航数据: {0}", Sailing.StartAt.ToString("F"));
            }
            else
            {
                this.txtTitle.Text = String.Format("导出臭氧激光雷达数据");
            }
        }

        public System.Collections.Generic.IEnumerable<VELNONIA.OzData.OzRawData> Datas { get; set; }

        public DataLoaderEx DataLoader { get; set; }


        public LidarWare.Tools.Sailing Sailing { get; set; }

        public String LidarName { get; set; }

        public String SavedPath
        {
            get { return (String)this.GetValue(SavedPathProperty); }
            set { this.SetValue(SavedPathProperty, value); }
        }

        public String SavedFile
        {
            get { return (String)this.GetValue(SavedFileProperty); }
            set { this.SetValue(SavedFileProperty, value); }
        }

        /// <summary>
        /// Flag combination of the chosen algorithms. Loaded reads it to preset the checkboxes, and
        /// each export rebuilds it from them.
        /// </summary>
        public VELNONIA.OzData.OzAlgrithms SelectedAlgorithms { get; set; }

        public String Comment
        {
            get { return (String)this.GetValue(CommentProperty); }
            set { this.SetValue(CommentProperty, value); }
        }

        public ExportFileType FileType
        {
            get { return (ExportFileType)this.GetValue(FileTypeProperty); }
            set { this.SetValue(FileTypeProperty, value); }
        }

        /// <summary>
        /// Forwards to the instance so the layout follows every FileType change, whether it comes
        /// from the radio buttons or from a binding.
        /// </summary>
        private static void OnFileTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as ExportDialog).OnFileTypeChanged((ExportFileType)args.NewValue);
        }

        private void OnFileTypeChanged(ExportFileType fileType)
        {
            UpdateUIByFileType(fileType);
        }

        /// <summary>
        /// Builds the worker, locks the inputs, collects the selection and target, then starts the
        /// worker. Both the early returns and the finished worker end in
        /// bgWorker_RunWorkerCompleted, which unlocks the inputs again.
        /// </summary>
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
           var bgWorker = new System.ComponentModel.BackgroundWorker();
           bgWorker.WorkerSupportsCancellation = true;
           bgWorker.WorkerReportsProgress = true;
           // RunWorkerAsync captures the UI synchronization context and raises ProgressChanged
           // through it, so the handler can touch the progress bar directly.
           bgWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(bgWorker_ProgressChanged);
           bgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);

            //将按钮禁用
            this.btnSelectPath.IsEnabled = false;
            this.btnExport.IsEnabled = false;
            this.rbCSV.IsEnabled = false;
            this.rbSDF.IsEnabled = false;
            this.txtComment.IsEnabled = false;
            this.dataTypeList.IsEnabled = false;

            this.progressBar.Maximum = 100;
            this.progressBar.Minimum = 0;
            this.progressBar.Value = 0;

            // Resets the flags, then ORs in each checked box's Tag; for example, checking
            // CloudHeight and TropopauseHeight gives CloudHeight|TropopauseHeight. IsChecked is
            // bool?, so comparing with true skips both unchecked and indeterminate boxes.
            this.SelectedAlgorithms = 0;
            foreach (var item in this.ltvAlgorithems.Items)
            {
                if(((CheckBox)item).IsChecked == true)
                    this.SelectedAlgorithms |= (OzAlgrithms)((CheckBox)item).Tag;
            }

            switch(this.FileType)
            {
                case ExportFileType.ExcelCSV:
                    
                    // With no directory chosen yet, the folder browser opens. If it is cancelled,
                    // SavedPath is still empty, so the export is abandoned and the completion
                    // handler is called directly to re-enable the controls.
                    if (String.IsNullOrEmpty(this.SavedPath))
                    {
                        this.btnSelectPath_Click(null, null);
                    }

                    if (String.IsNullOrEmpty(this.SavedPath))
                    {
                        this.bgWorker_RunWorkerCompleted(null, null);
                        return;
                    }

                    // Copied into locals on the UI thread because dependency properties can be
                    // read only from the thread that owns the window; the worker lambda uses these
                    // copies.
                    var fileType = this.FileType;
                    var savedPath = this.SavedPath;

                    // Runs on a pool thread. Exceptions from the export are caught and logged, so
                    // the worker completes without an error. UI writes are queued with
                    // BeginInvoke, which keeps the start, error and completion entries in that
                    // order.
                    bgWorker.DoWork += (a, b) => 
                        {
                            //记录日志
                            this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    this._sbLog.AppendLine(String.Format("[{0}] 导出数据，文件类型：{1}，目录 \"{2}\"", DateTime.Now.ToString(), fileType, savedPath));
                                    this._txtOutput.Text = this._sbLog.ToString();
                                }));

                            try
                            {
                                // The range runs from the first record's AcquiredAt to the last
                                // one's, matching the span shown on load.
                                var range = new DateTimeRange();
                                range.StartTime = Datas.First().AcquiredAt;
                                range.EndTime = Datas.Last().AcquiredAt;

                                // bgWorker.ReportProgress is passed as the progress callback, so
                                // the export's percentages reach the UI through the worker.
                                this.DataLoader.ExportCalculateData(range,
                                      savedPath,
                                      this.SelectedAlgorithms,
                                      bgWorker.ReportProgress);
                            }
                            catch (Exception exp)
                            {
                               this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    this._sbLog.AppendLine(String.Format("[{0}] 导出操作异常：", DateTime.Now.ToString()));
                                    this._sbLog.AppendLine(exp.Message);
                                    this._txtOutput.Text = this._sbLog.ToString();
                                }));
                            }
                            finally
                            {
                                //记录日志
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        this._sbLog.AppendLine(String.Format("[{0}] -------- 导出操作完成 --------", DateTime.Now.ToString()));
                                        this._txtOutput.Text = this._sbLog.ToString();
                                    }));
                            }
                        };
                    break;
                case ExportFileType.BIN:
                      // Same flow as the CSV branch, but keyed on SavedFile and the save-file
                      // dialog.
                      if (String.IsNullOrEmpty(this.SavedFile))
                    {
                        this.btnSelectPath_Click(null, null);
                    }

                    if (String.IsNullOrEmpty(this.SavedFile))
                    {
                        this.bgWorker_RunWorkerCompleted(null, null);
                        return;
                    }

                    // Captured on the UI thread for the same reason as in the CSV branch.
                    var savedFileName = this.SavedFile;
                    var comment = this.Comment;

                    bgWorker.DoWork += (a, b) =>
                    {
                        //记录日志
                        this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this._sbLog.AppendLine(String.Format("[{0}] 导出数据，文件类型：二进制，文件 \"{1}\"", DateTime.Now.ToString(), savedFileName));
                                this._txtOutput.Text = this._sbLog.ToString();
                            }));

                        try
                        {
                            var range = new DateTimeRange();
                            range.StartTime = Datas.First().AcquiredAt;
                            range.EndTime = Datas.Last().AcquiredAt;

                            // Unlike the CSV export, this passes the Sailing, which may be null,
                            // and the comment instead of the algorithm selection.
                            this.DataLoader.ExportData(range,
                               Sailing,
                               savedFileName,
                               comment,
                               bgWorker.ReportProgress);
                        }
                        catch (Exception exp)
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this._sbLog.AppendLine(String.Format("[{0}] 导出操作异常：", DateTime.Now.ToString()));
                                this._sbLog.AppendLine(exp.Message);
                                this._txtOutput.Text = this._sbLog.ToString();
                            }));
                        }
                        finally
                        {
                            //记录日志
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this._sbLog.AppendLine(String.Format("[{0}] -------- 导出操作完成 --------", DateTime.Now.ToString()));
                                this._txtOutput.Text = this._sbLog.ToString();
                            }));
                        }
                    };
                    break;
                // No DoWork handler is attached here, so the started worker finishes at once and
                // its completion re-enables the controls.
                default:
                    break;
            }

            bgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Re-enables the inputs locked in Button_Click. It ignores its arguments, which is why
        /// Button_Click can call it with nulls.
        /// </summary>
        void bgWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.btnSelectPath.IsEnabled = true;
            this.btnExport.IsEnabled = true;
            this.rbCSV.IsEnabled = true;
            this.rbSDF.IsEnabled = true;
            this.txtComment.IsEnabled = true;
            this.dataTypeList.IsEnabled = true;
        }

        void bgWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            this.progressBar.Value = e.ProgressPercentage;
            // ProgressPercentage is an int, so F1 shows a zero decimal, e.g. 42 becomes 42.0%.
            this._txtProgress2.Text = String.Format("{0:F1}%", e.ProgressPercentage);
        }

        /// <summary>
        /// Opens the picker that matches FileType; a cancelled dialog leaves SavedFile or SavedPath
        /// unchanged. These are WinForms dialogs, so they return DialogResult rather than WPF's
        /// bool?.
        /// </summary>
        private void btnSelectPath_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            switch (this.FileType)
            {
                case ExportFileType.BIN:
                    var sdd = new System.Windows.Forms.SaveFileDialog();
                    sdd.AddExtension = true;
                    sdd.Filter = "臭氧BIN文件|*.ozr";
                    // With AddExtension and DefaultExt set, a name typed without an extension gets
                    // .ozr appended.
                    sdd.DefaultExt = "ozr";
                    if (sdd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        this.SavedFile = sdd.FileName;
                    break;
                case ExportFileType.ExcelCSV:

                    var sfb = new System.Windows.Forms.FolderBrowserDialog();
                    if (sfb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        this.SavedPath = sfb.SelectedPath;
                    break;
            }
        }

        /// <summary>
        /// The radio buttons only set FileType; the layout change happens through its
        /// property-changed callback.
        /// </summary>
        private void rbSDF_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.FileType = ExportFileType.BIN;
        }

        private void rbCSV_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
             this.FileType = ExportFileType.ExcelCSV;
        }

        /// <summary>
        /// Both branches clear SavedPath and the path text, so a directory chosen earlier has to be
        /// picked again. CSV shows the algorithm list and path box and hides the comment panel; BIN
        /// does the reverse and shows the file name box.
        /// </summary>
        private void UpdateUIByFileType(ExportFileType fileType)
        {
            switch (fileType)
            {
                case ExportFileType.ExcelCSV:
                    this.SavedPath = null;
                    this.txtPath.Text = null;
                    this.txtLocation.Text = "导出到目录";

                    dataTypeList.Visibility = System.Windows.Visibility.Visible;
                    commentPanel.Visibility = System.Windows.Visibility.Collapsed;

                    txtPath.Visibility = System.Windows.Visibility.Visible;
                    // Hidden rather than Collapsed keeps the element's layout space reserved.
                    txtFileName.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case ExportFileType.BIN:
                    this.SavedPath = null;
                    this.txtPath.Text = null;
                    this.txtLocation.Text = "导出到文件";

                    dataTypeList.Visibility = System.Windows.Visibility.Collapsed;
                    commentPanel.Visibility = System.Windows.Visibility.Visible;

                    txtPath.Visibility = System.Windows.Visibility.Hidden;
                    txtFileName.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
        }
    }
}
