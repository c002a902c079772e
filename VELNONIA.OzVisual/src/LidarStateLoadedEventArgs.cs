/*
 * Carries one lidar state record from the loader's LidarStateLoaded event to DataView, which adds
 * it to every state chart on the UI thread; Data may be null, which DataView ignores.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LidarWare.Tools;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using LidarWare.Controls.WPF;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
using LidarWare.Tools;
using System.Windows.Threading;
using VELNONIA.OzDCUData;
using VELNONIA.DataVisualBuilder;
using VELNONIA.OzData;

namespace VELNONIA.OzVisual
{
    public class LidarStateLoadedEventArgs : EventArgs
    {
        public LidarStateData Data { get; set; }
    }
}
