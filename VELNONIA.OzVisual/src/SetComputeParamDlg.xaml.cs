/*
 * Lets the user choose between the default inversion parameters and a custom .ozcpf parameter
 * file, and reports the choice through DialogResult and the UseDefaultParam, CPFFileName and
 * SyncParams properties. The caller sets DefaultComputeParam and EnableSyncParams before showing
 * the window, and the Loaded handler reads them to enable the create-from-default button and the
 * sync check box and to show or hide that box. The radio-button click handlers and the
 * UseDefaultParamChanged command both write UseDefaultParam, whose change callback switches the
 * layout between two visual states. Picking, creating and editing a file all end by storing a file
 * name in CPFFileName, which Apply requires in custom mode.
 */
using VELNONIA.OzData;
using LidarWare.Tools;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace VELNONIA.OzVisual
{
    /// <summary>
    /// SetComputeParamDlg.xaml 的交互逻辑
    /// </summary>
    public partial class SetComputeParamDlg : Window
    {
        /// <summary>
        /// Parameters used by the create-from-default button; when null at load time, both that
        /// button and the sync check box are disabled. It is read only in the Loaded handler, so it
        /// must be set before the window is shown.
        /// </summary>
        public OzComputeParam DefaultComputeParam { get; set; }

        /// <summary>
        /// Controls only whether the sync check box is visible or collapsed, and is read once when
        /// the window loads.
        /// </summary>
        public bool EnableSyncParams { get; set; }

        public SetComputeParamDlg()
        {
            InitializeComponent();
            // The command is created per instance and bound here, so executing it within this
            // window runs ChangeUseDefaultParamExcuted.
            UseDefaultParamChanged = new RoutedUICommand();
            this.CommandBindings.Add(new CommandBinding(UseDefaultParamChanged, ChangeUseDefaultParamExcuted));
            this.Loaded += new RoutedEventHandler(SetComputeParamDlg_Loaded);
        }

        private void SetComputeParamDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // The property-changed callback fires only when the value changes, so a
            // UseDefaultParam left at its default true would never apply a visual state; this call
            // applies the state for the current value.
            OnUseDefaultParamChanged(UseDefaultParam);
            // Brings the radio button in line with a value the caller may have set before showing
            // the window.
            disableDefaultParams.IsChecked = !UseDefaultParam;
            if (DefaultComputeParam == null)
            {
                btnCreateDefault.IsEnabled = false;
                cbSyncParams.IsEnabled = false;
            }
            else
            {
                btnCreateDefault.IsEnabled = true;
                cbSyncParams.IsEnabled = true;
            }
            if (EnableSyncParams)
                cbSyncParams.Visibility = Visibility.Visible;
            else
                cbSyncParams.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// 是否为默认指标
        /// </summary>
        public bool UseDefaultParam
        {
            get { return (bool)GetValue(UseDefaultParamProperty); }
            set { SetValue(UseDefaultParamProperty, value); }
        }
        /// <summary>
        /// Defaults to true, so the dialog starts in default-parameter mode unless the caller sets
        /// it to false first.
        /// </summary>
        public static readonly DependencyProperty UseDefaultParamProperty =
            DependencyProperty.Register("UseDefaultParam", typeof(bool), typeof(SetComputeParamDlg),
            new FrameworkPropertyMetadata(true, OnUseDefaultParamPropertyChanged));


        private static void OnUseDefaultParamPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((SetComputeParamDlg)sender).OnUseDefaultParamChanged((bool)args.NewValue);
        }

        /// <summary>
        /// Moves the element named layout to one of two visual states with transitions; what each
        /// state shows is defined in the XAML.
        /// </summary>
        private void OnUseDefaultParamChanged(bool useDefaultParam)
        {
            if (useDefaultParam)
                VisualStateManager.GoToElementState(layout, "UseDefaultParamState", true);
            else
                VisualStateManager.GoToElementState(layout, "UseCustomParamState", true);
        }

        public RoutedUICommand UseDefaultParamChanged
        {
            get { return (RoutedUICommand)GetValue(UseDefaultParamChangedProperty); }
            set { SetValue(UseDefaultParamChangedProperty, value); }
        }
        public static readonly DependencyProperty UseDefaultParamChangedProperty =
            DependencyProperty.Register("UseDefaultParamChanged", typeof(RoutedUICommand), typeof(SetComputeParamDlg),
            new FrameworkPropertyMetadata(null)); 


        /// <summary>
        /// Reads the choice from the radio buttons looked up by name; if either is not found,
        /// UseDefaultParam stays unchanged.
        /// </summary>
        private void ChangeUseDefaultParamExcuted(object sender, ExecutedRoutedEventArgs e)
        {
            //实现改变是否可用
            // The buttons are named in the window's content, not in its template.
            RadioButton enableDefaultParams = this.FindName("enableDefaultParams") as RadioButton;
            RadioButton disableDefaultParams = this.FindName("disableDefaultParams") as RadioButton;
            if (enableDefaultParams != null && disableDefaultParams != null)
            {                
                UseDefaultParam = enableDefaultParams.IsChecked.Value;
            }
        }

        public string CPFFileName
        {
            get { return (string)GetValue(CPFFileNameProperty); }
            set { SetValue(CPFFileNameProperty, value); }
        }
        public static readonly DependencyProperty CPFFileNameProperty =
            DependencyProperty.Register("CPFFileName", typeof(string), typeof(SetComputeParamDlg),
            new FrameworkPropertyMetadata(null));


        /// <summary>
        /// Mirrors the sync check box through its Checked and Unchecked handlers and starts as
        /// false.
        /// </summary>
        public bool SyncParams
        {
            get { return (bool)GetValue(SyncParamsProperty); }
            set { SetValue(SyncParamsProperty, value); }
        }
        public static readonly DependencyProperty SyncParamsProperty =
            DependencyProperty.Register("SyncParams", typeof(bool), typeof(SetComputeParamDlg),
            new PropertyMetadata(false));

                
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // A file name is required only in custom mode, so with defaults selected Apply
            // succeeds even when CPFFileName is null.
            if (!UseDefaultParam)
            {
                if (string.IsNullOrEmpty(CPFFileName))
                {
                    MessageBox.Show("请选择反演参数文件。");
                    return;
                }
            }

            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDlg = new OpenFileDialog();
            fileDlg.CheckFileExists = true;
            fileDlg.DefaultExt = "ozcpf";
            fileDlg.Filter = "OzLidar反演参数配置文件|*.ozcpf";
            if (fileDlg.ShowDialog() == true)
            {
                try
                {
                    // The deserialized object is not kept; the call only checks that the file
                    // parses as OzComputeParam, and any exception shows the error and leaves
                    // CPFFileName as it was.
                    Serializer.FromXMLFile<OzComputeParam>(fileDlg.FileName);
                }
                catch
                {
                    MessageBox.Show(string.Format("文件格式不正确，请检查\n{0}", fileDlg.FileName), "选取反演参数配置文件", MessageBoxButton.OK);
                    return;
                }
                this.CPFFileName = fileDlg.FileName;
            }
        }

        private void btnCreateBlank_Click(object sender, RoutedEventArgs e)
        {
            CreateOzCPFDialog window = new CreateOzCPFDialog();
            window.Owner = this;
            window.ShowDialog();
            // CPFFileName is replaced only when the creation dialog ends with a file name, so a
            // null name keeps the previous selection.
            if (window.FileName != null)
                this.CPFFileName = window.FileName;
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            CreateOzCPFDialog window = new CreateOzCPFDialog();
            // Passes the current file to the dialog so that file is the one being edited.
            window.FileName = CPFFileName;
            window.Owner = this;
            window.ShowDialog();
            if (window.FileName != null)
                this.CPFFileName = window.FileName;
        }

        private void btnCreateDefault_Click(object sender, RoutedEventArgs e)
        {
            CreateOzCPFDialog window = new CreateOzCPFDialog();
            // Seeds the new file with DefaultComputeParam; this button is disabled when that value
            // is null.
            window.ComputeParam = DefaultComputeParam;
            window.Owner = this;
            window.ShowDialog();
            if (window.FileName != null)
                this.CPFFileName = window.FileName;
        }

        private void enableDefaultParams_Click(object sender, RoutedEventArgs e)
        {
            UseDefaultParam = enableDefaultParams.IsChecked.Value;
        }

        private void disableDefaultParams_Click(object sender, RoutedEventArgs e)
        {
            // Reads the enable button, as the other handler does; with both buttons in one group,
            // clicking this one leaves enable unchecked, so UseDefaultParam becomes false.
            UseDefaultParam = enableDefaultParams.IsChecked.Value;
        }

        private void cbSyncParams_Checked(object sender, RoutedEventArgs e)
        {
            SyncParams = true;
        }

        private void cbSyncParams_Unchecked(object sender, RoutedEventArgs e)
        {
            SyncParams = false;
        }
    }
}
