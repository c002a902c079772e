/*
 * Runs a window that creates or edits an OzComputeParam and writes it out as XML. On load it keeps
 * the caller's parameters, creates new ones, or reads them from FileName. Scalar values are then
 * copied into dependency properties for binding, while the overlap and afterpulse arrays go to the
 * model and to the grid columns as the same instances. Saving goes the other way: ApplyNewParam
 * copies the dependency properties back into the model before it is serialized. _computeParam is
 * the shared state, and everything after Loaded relies on it being set.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Xml.Serialization;
using VELNONIA.OzData;
using LidarWare.Tools;

namespace VELNONIA.OzVisual
{
	/// <summary>
	/// CreateOzCPFDialog.xaml 的交互逻辑
	/// </summary>
	public partial class CreateOzCPFDialog : Window
	{
        /// <summary>
        /// Model edited by the dialog: it is supplied by the caller, created in Loaded, or replaced
        /// by a file read in Loaded. Grid arrays are assigned into it directly, while scalar fields
        /// reach it only through ApplyNewParam.
        /// </summary>
        private OzComputeParam _computeParam;

        public CreateOzCPFDialog()
		{
			this.InitializeComponent();

            this.Loaded += new RoutedEventHandler(CreateOzCPFDialog_Loaded);
		}

        /// <summary>
        /// Assigning a different instance refreshes the dependency properties at once. Assigning
        /// the same reference does nothing, so changes made inside the current object are not shown
        /// until UpdateComputeParam runs again. Loaded writes the field directly rather than
        /// through this setter.
        /// </summary>
        public OzComputeParam ComputeParam
        {
            get
            {
                return _computeParam;
            }
            set
            {
                if (_computeParam != value)
                {
                    _computeParam = value;
                    UpdateComputeParam();
                }
            }
        }

        /// <summary>
        /// Each channel (266, 289, 316) has four float properties of this same shape, registered on
        /// the window so XAML can bind to them. The 0 defaults are replaced as soon as
        /// UpdateComputeParam runs with a non-null model.
        /// </summary>
        public static readonly DependencyProperty SNRhd266Property = DependencyProperty.Register("SNRhd266", typeof(float), typeof(CreateOzCPFDialog), new PropertyMetadata((float)0));
        public float SNRhd266
        {
            get { return (float)GetValue(SNRhd266Property); }
            set { SetValue(SNRhd266Property, value); }
        }

        public static readonly DependencyProperty RoNMin266Property = DependencyProperty.Register("RoNMin266", typeof(float), typeof(CreateOzCPFDialog), new PropertyMetadata((float)0));
        public float RoNMin266
        {
            get { return (float)GetValue(RoNMin266Property); }
            set { SetValue(RoNMin266Property, value); }
        }

        public static readonly DependencyProperty RoNMax266Property = DependencyProperty.Register("RoNMax266", typeof(float), typeof(CreateOzCPFDialog), new PropertyMetadata((float)0));
        public float RoNMax266
        {
            get { return (float)GetValue(RoNMax266Property); }
            set { SetValue(RoNMax266Property, value); }
        }

        public static readonly DependencyProperty Sa266Property = DependencyProperty.Register("Sa266", typeof(float), typeof(CreateOzCPFDialog), new PropertyMetadata((float)0));
        public float Sa266
        {
            get { return (float)GetValue(Sa266Property); }
            set { SetValue(Sa266Property, value); }
        }


        public static readonly DependencyProperty SNRhd289Property = DependencyProperty.Register("SNRhd289", typeof(float), typeof(CreateOzCPFDialog), new PropertyMetadata((float)0));
        public float SNRhd289
        {
            get { return (float)GetValue(SNRhd289Property); }
            set { SetValue(SNRhd289Property, value); }
        }

        public static readonly DependencyProperty RoNMin289Property = DependencyProperty.Register("RoNMin289", typeof(float), typeof(CreateOzCPFDialog), new PropertyMetadata((float)0));
        public float RoNMin289
        {
            get { return (float)GetValue(RoNMin289Property); }
            set { SetValue(RoNMin289Property, value); }
        }

        public static readonly DependencyProperty RoNMax289Property = DependencyProperty.Register("RoNMax289", typeof(float), typeof(CreateOzCPFDialog), new PropertyMetadata((float)0));
        public float RoNMax289
        {
            get { return (float)GetValue(RoNMax289Property); }
            set { SetValue(RoNMax289Property, value); }
        }

        public static readonly DependencyProperty Sa289Property = DependencyProperty.Register("Sa289", typeof(float), typeof(CreateOzCPFDialog), new PropertyMetadata((float)0));
        public float Sa289
        {
            get { return (float)GetValue(Sa289Property); }
            set { SetValue(Sa289Property, value); }
        }


        public static readonly DependencyProperty SNRhd316Property = DependencyProperty.Register("SNRhd316", typeof(float), typeof(CreateOzCPFDialog), new PropertyMetadata((float)0));
        public float SNRhd316
        {
            get { return (float)GetValue(SNRhd316Property); }
            set { SetValue(SNRhd316Property, value); }
        }

        public static readonly DependencyProperty RoNMin316Property = DependencyProperty.Register("RoNMin316", typeof(float), typeof(CreateOzCPFDialog), new PropertyMetadata((float)0));
        public float RoNMin316
        {
            get { return (float)GetValue(RoNMin316Property); }
            set { SetValue(RoNMin316Property, value); }
        }

        public static readonly DependencyProperty RoNMax316Property = DependencyProperty.Register("RoNMax316", typeof(float), typeof(CreateOzCPFDialog), new PropertyMetadata((float)0));
        public float RoNMax316
        {
            get { return (float)GetValue(RoNMax316Property); }
            set { SetValue(RoNMax316Property, value); }
        }

        public static readonly DependencyProperty Sa316Property = DependencyProperty.Register("Sa316", typeof(float), typeof(CreateOzCPFDialog), new PropertyMetadata((float)0));
        public float Sa316
        {
            get { return (float)GetValue(Sa316Property); }
            set { SetValue(Sa316Property, value); }
        }


        /// <summary>
        /// DecScale is the only int property and the only one with a non-zero default (5), which
        /// holds only until a model is copied in.
        /// </summary>
        public static readonly DependencyProperty DecScaleProperty = DependencyProperty.Register("DecScale", typeof(int), typeof(CreateOzCPFDialog), new PropertyMetadata(5));
        public int DecScale
        {
            get { return (int)GetValue(DecScaleProperty); }
            set { SetValue(DecScaleProperty, value); }
        }

        public static readonly DependencyProperty DenoiseFactorProperty = DependencyProperty.Register("DenoiseFactor", typeof(float), typeof(CreateOzCPFDialog), new PropertyMetadata((float)0));
        public float DenoiseFactor
        {
            get { return (float)GetValue(DenoiseFactorProperty); }
            set { SetValue(DenoiseFactorProperty, value); }
        }

        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset", typeof(float), typeof(CreateOzCPFDialog), new PropertyMetadata((float)0));
        public float Offset
        {
            get { return (float)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        public static readonly DependencyProperty RMinProperty = DependencyProperty.Register("RMin", typeof(float), typeof(CreateOzCPFDialog), new PropertyMetadata((float)0));
        public float RMin
        {
            get { return (float)GetValue(RMinProperty); }
            set { SetValue(RMinProperty, value); }
        }

        public static readonly DependencyProperty RMaxProperty = DependencyProperty.Register("RMax", typeof(float), typeof(CreateOzCPFDialog), new PropertyMetadata((float)0));
        public float RMax
        {
            get { return (float)GetValue(RMaxProperty); }
            set { SetValue(RMaxProperty, value); }
        }

        /// <summary>
        /// A null FileName puts Loaded into create mode. Save and Save As set it to the path they
        /// last wrote successfully.
        /// </summary>
        public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(CreateOzCPFDialog), new FrameworkPropertyMetadata(null));
        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        /// <summary>
        /// Copies model values into the view, the exact inverse of ApplyNewParam, so a field added
        /// to one must be added to the other. With a null model every property is left unchanged.
        /// Overlap and afterpulse arrays are not part of this copy.
        /// </summary>
        private void UpdateComputeParam()
        {
            if (ComputeParam != null)
            {
                SNRhd316 = ComputeParam.Channel316.SNRhd;
                Sa316 = ComputeParam.Channel316.Sa;
                RoNMin316 = ComputeParam.Channel316.RoNMin;
                RoNMax316 = ComputeParam.Channel316.RoNMax;

                SNRhd289 = ComputeParam.Channel289.SNRhd;
                Sa289 = ComputeParam.Channel289.Sa;
                RoNMin289 = ComputeParam.Channel289.RoNMin;
                RoNMax289 = ComputeParam.Channel289.RoNMax;

                SNRhd266 = ComputeParam.Channel266.SNRhd;
                Sa266 = ComputeParam.Channel266.Sa;
                RoNMin266 = ComputeParam.Channel266.RoNMin;
                RoNMax266 = ComputeParam.Channel266.RoNMax;

                RMin = ComputeParam.RMin;
                RMax = ComputeParam.RMax;

                DenoiseFactor = ComputeParam.DenoiseFactor;
                DecScale = ComputeParam.DecScale;
                Offset = ComputeParam.Offset;
            }
        }

        /// <summary>
        /// Copies view values into the model; both save handlers run it first. It dereferences
        /// ComputeParam without a check, so it relies on Loaded having set _computeParam. It writes
        /// into the existing channel objects, so a caller holding the same OzComputeParam sees the
        /// new values.
        /// </summary>
        private void ApplyNewParam()
        {
            ComputeParam.Channel316.SNRhd= SNRhd316;
            ComputeParam.Channel316.Sa= Sa316;
            ComputeParam.Channel316.RoNMin= RoNMin316;
            ComputeParam.Channel316.RoNMax= RoNMax316;

            ComputeParam.Channel289.SNRhd= SNRhd289;
            ComputeParam.Channel289.Sa= Sa289;
            ComputeParam.Channel289.RoNMin= RoNMin289;
            ComputeParam.Channel289.RoNMax= RoNMax289;


            ComputeParam.Channel266.SNRhd= SNRhd266;
            ComputeParam.Channel266.Sa= Sa266;
            ComputeParam.Channel266.RoNMin= RoNMin266;
            ComputeParam.Channel266.RoNMax= RoNMax266;

            ComputeParam.RMin = RMin;
            ComputeParam.RMax = RMax;

            ComputeParam.DenoiseFactor=DenoiseFactor;
            ComputeParam.DecScale= DecScale;
            ComputeParam.Offset = Offset;
        }

        private void CreateOzCPFDialog_Loaded(object sender, RoutedEventArgs e)
        {
            if (FileName == null)
            {
                this.Title = "创建反演参数配置文件";

                // A model passed in through ComputeParam before the window is shown is kept; only
                // a missing one is replaced with a fresh OzComputeParam.
                if(_computeParam == null)
                    _computeParam = new OzComputeParam();
            }
            else
            {
                this.Title = "编辑反演参数配置文件";
                if (File.Exists(FileName))
                {
                    try
                    {
                        // The file's content replaces any model the caller supplied. Because the
                        // setter is bypassed, the view is refreshed explicitly further down.
                        _computeParam = Serializer.FromXMLFile<OzComputeParam>(FileName);
                    }
                    catch
                    {
                        MessageBox.Show(string.Format("文件解析失败，错误的文件格式!\n{0}", FileName));
                        // The return after Close is required, because the rest of the handler
                        // would read a model that was never loaded.
                        Close();
                        return;
                    }

                }
                else{
                    MessageBox.Show(string.Format("文件不存在!\n{0}", FileName));
                    Close();
                    return;
                }
            }

            UpdateComputeParam();

            // The length of the index column follows channel 266. The overlap arrays of the other
            // channels are shown as they are, even if their lengths differ.
            float[] indexs = new float[_computeParam.Channel266.Overlap.Length];
            for (int i = 0; i < _computeParam.Channel266.Overlap.Length; i++)
            {
                // Index values step by 15 starting at 15, the calibration grid; for example entry
                // 0 is 15 and entry 3 is 60.
                indexs[i] = (i + 1) * 15f;
            }

            UpdateOverlap(indexs, _computeParam.Channel266.Overlap, _computeParam.Channel289.Overlap, _computeParam.Channel316.Overlap);

            // The afterpulse arrays are passed back unchanged; the call only binds them to their
            // grid columns.
            UpdateAfterpulse(_computeParam.Channel266.Afterpulse, _computeParam.Channel289.Afterpulse, _computeParam.Channel316.Afterpulse);
        }

        private void btnSelectOverlap_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
           
            // Any failure while reading or parsing, including IO errors, produces the same single
            // message. LoadOverlapFile parses the whole file before it calls UpdateOverlap, so a
            // bad file leaves the current overlap untouched.
            if (dialog.ShowDialog() == true)
            {
                try
                {
                    LoadOverlapFile(dialog.FileName);
                }
                catch
                {
                    MessageBox.Show("Overlap文件格式不正确。");
                }

            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            ApplyNewParam();

            string fileName = FileName;
            // With no file chosen, for example a new configuration opened without a FileName, the
            // save goes to OzComputeParam.ozcpf in the application base directory.
            if (string.IsNullOrEmpty(fileName))
                fileName = string.Format("{0}{1}", AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "OzComputeParam.ozcpf");

            // As in Save As, FileName is set only once the file is written; a write error is
            // shown and the dialog stays open with the edited parameters.
            try
            {
                Serializer.ToXMLFile<OzComputeParam>(_computeParam, fileName);
                FileName = fileName;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("保存文件失败，请重试。\n{0}", ex.Message));
                return;
            }
            // DialogResult true reports a successful save to the ShowDialog caller. Cancel and
            // Save As leave it unset.
            DialogResult = true;
            Close();
        }

        private void btnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            // The edited values are copied into the model before the file dialog opens, so they
            // stay in the model even if the user cancels that dialog.
            ApplyNewParam();
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Title = "保存文件";
            dialog.DefaultExt = "ozcpf";
            dialog.Filter = "OzLidar反演参数配置文件|*.ozcpf";
            dialog.CheckPathExists = true;
            dialog.AddExtension = true;
            dialog.OverwritePrompt = true;

            if (dialog.ShowDialog() == true)
            {
                try
                {
                    Serializer.ToXMLFile<OzComputeParam>(_computeParam, dialog.FileName);
                    // After a successful Save As the window stays open and FileName points at the
                    // new path, so a later Save writes there.
                    FileName = dialog.FileName;
                }
                catch
                {
                    MessageBox.Show("保存文件失败，请重试。");
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without running ApplyNewParam, so scalar edits are dropped. Overlap arrays
            // imported from a file were already assigned to the model by UpdateOverlap and remain
            // there.
            Close();
        }

        /// <summary>
        /// Reads one row per line as index, 266, 289 and 316, separated by commas. Empty fields are
        /// removed before indexing, so columns shift: "30,0.8,,0.9" yields three entries and str[3]
        /// throws. The index uses float.Parse, and a bad index, a blank line or fewer than four
        /// fields throw and end the load. A channel value that is not a number becomes 1; for
        /// example "30,0.8,n/a,0.9" gives 289 an overlap of 1. Numbers are parsed with the current
        /// culture.
        /// </summary>
        public void LoadOverlapFile(string fileName)
        {
            string line = null;
            char[] split = new char[] { ',' };

            List<float> overlap266 = new List<float>();
            List<float> overlap289 = new List<float>();
            List<float> overlap316 = new List<float>();
            List<float> indexs = new List<float>();

            using (StreamReader sr = new StreamReader(fileName))
            {
                float val = 0;
                while ((line = sr.ReadLine()) != null)
                {
                    string[] str = line.Split(split, StringSplitOptions.RemoveEmptyEntries);
                    indexs.Add(float.Parse(str[0]));

                    if (float.TryParse(str[1], out val))
                        overlap266.Add(float.Parse(str[1]));
                    else
                        overlap266.Add(1);

                    if (float.TryParse(str[2], out val))
                        overlap289.Add(float.Parse(str[2]));
                    else
                        overlap289.Add(1);

                    if (float.TryParse(str[3], out val))
                        overlap316.Add(float.Parse(str[3]));
                    else
                        overlap316.Add(1);

                }
                sr.Close();
            }

            // The imported index column is displayed only; it is not saved, and on the next load
            // it is rebuilt from the 15 step.
            UpdateOverlap(indexs.ToArray(), overlap266.ToArray(), overlap289.ToArray(), overlap316.ToArray());
        }

        /// <summary>
        /// The model and the grid columns receive the same array instances, and the previous arrays
        /// are dropped from both.
        /// </summary>
        private void UpdateOverlap(float[] indexs, float[] overlap266, float[] overlap289, float[] overlap316)
        {
            _computeParam.Channel266.Overlap = overlap266;
            _computeParam.Channel289.Overlap = overlap289;
            _computeParam.Channel316.Overlap = overlap316;

            overlapIndexCol.ItemsSource = indexs;
            overlap266Col.ItemsSource = overlap266;
            overlap289Col.ItemsSource = overlap289;
            overlap316Col.ItemsSource = overlap316;
        }

        /// <summary>
        /// As in UpdateOverlap, the model's afterpulse arrays and the afterpulse columns hold the
        /// same instances.
        /// </summary>
        private void UpdateAfterpulse(float[] afterpulse266, float[] afterpulse289, float[] afterpulse316)
        {
            _computeParam.Channel266.Afterpulse = afterpulse266;
            _computeParam.Channel289.Afterpulse = afterpulse289;
            _computeParam.Channel316.Afterpulse = afterpulse316;

            afterpulse266Col.ItemsSource = afterpulse266;
            afterpulse289Col.ItemsSource = afterpulse289;
            afterpulse316Col.ItemsSource = afterpulse316;
        }
	}
}
