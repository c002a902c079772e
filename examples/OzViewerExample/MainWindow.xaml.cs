using System;
using System.Windows;
using VELNONIA.OzData;
using VELNONIA.OzVisual;

namespace OzViewerExample
{
    /// <summary>
    /// Hosts a DataViewI and feeds it a few synthetic records through a DataLoadingNotifier.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly DataLoadingNotifier _notifier = new DataLoadingNotifier();

        public MainWindow()
        {
            InitializeComponent();
            // The view takes the loader's parameters when it gets the loader, so they come first.
            _notifier.ComputeParam = new OzComputeParam();
            view.DataLoader = _notifier;
        }

        // By Loaded the view's template is applied, so it can draw what the loader hands it.
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DateTime start = DateTime.Now.AddMinutes(-10);
            _notifier.BeginLoadingRawData();
            for (int i = 0; i < 10; i++)
                _notifier.AddRawData(MakeRecord(start.AddMinutes(i)));
            _notifier.EndLoadingRawData();
        }

        // 2000 bins of 15 m, the calibration grid of a new OzComputeParam, at 20 °C and 1013 hPa
        // (the molecular terms need both). Ozone absorbs 266 nm most and 316 nm least, so the 266
        // channel falls off fastest.
        private static OzRawData MakeRecord(DateTime acquiredAt)
        {
            return new OzRawData()
            {
                AcquiredAt = acquiredAt,
                Resolution = 15f,
                AccCount = 1000,
                Temperature = 20f,
                Baro = 1013f,
                CH266 = Profile(2000, 15f, 6.0e-4),
                CH289 = Profile(2000, 15f, 2.5e-4),
                CH316 = Profile(2000, 15f, 1.0e-4),
            };
        }

        // Counts falling with the square of the range and with extinction ext (1/m), over a
        // background of 5 counts.
        private static float[] Profile(int bins, float resolution, double ext)
        {
            float[] counts = new float[bins];
            for (int i = 0; i < bins; i++)
            {
                double r = (i + 1) * resolution;
                counts[i] = (float)(1e8 * Math.Exp(-2 * ext * r) / (r * r) + 5);
            }
            return counts;
        }
    }
}
