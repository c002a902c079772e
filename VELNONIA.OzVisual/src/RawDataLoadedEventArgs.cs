/*
 * Carries one raw ozone record from the loader's RawDataLoaded event to DataView, which stores it,
 * counts it for the loading message and computes it for the current channel and data type.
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
    public class RawDataLoadedEventArgs : EventArgs
    {
        public OzRawData Data { get; set; }
    }
}
